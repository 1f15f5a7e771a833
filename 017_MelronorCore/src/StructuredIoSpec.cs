/*
 * Parses textual I/O declaration lines into a summary of output specs, input specs, a contact mode
 * and a sensing policy. parseObserveBlock splits a brace-delimited body into semicolon-terminated
 * lines and hands them to parseSpecs. parseSpecs dispatches each line by its leading keyword to
 * tryParseOutput, tryParseInput or inline regexes. buildInputSpec turns an already-matched input
 * header into a typed condition, and durationMatchToMs turns a number-and-unit match into
 * milliseconds. The nested function objects are shared singletons used as map and filter steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class StructuredIoSpec
{
  /// <summary>
  /// Group 1 is the type name, group 2 is optional and group 3 is the condition text; the patterns
  /// are tried in order and the first that matches picks the condition kind.
  /// </summary>
  internal static FSharpOption<AstInputSpec> buildInputSpec(string rawSpec, Match mHead, Unit unitVar)
  {
    string value = mHead.Groups[1].Value;
    FSharpOption<string> value2 = !mHead.Groups[2].Success ? null : FSharpOption<string>.Some(mHead.Groups[2].Value);
    string item = mHead.Groups[3].Value.Trim();
    Match groups = Regex.Match(item, "^in\\s*\\[\\s*([+-]?\\d+(?:\\.\\d+)?)\\s*,\\s*([+-]?\\d+(?:\\.\\d+)?)\\s*\\]$");
    Match groups2 = Regex.Match(item, "^in\\s*\\{\\s*(.+)\\s*\\}$");
    // The lookaheads stop "<" from matching "<>", "< =" or "< >" and stop ">" from matching ">=",
    // so two-character operators are never split.
    Match groups3 = Regex.Match(item, "^(==|!=|<=|>=|<(?!\\s*[>=])|>(?!=))\\s*(.+)$");
    FSharpOption<AstInputCondition> value3;
    // A bare bool input with no condition means "== true".
    if (string.IsNullOrEmpty(item) && string.Equals(value, "bool"))
    {
      value3 = FSharpOption<AstInputCondition>.Some(AstInputCondition.NewInputCompare("==", "true"));
    }
    else
    if (groups.Success)
    {
      value3 = FSharpOption<AstInputCondition>.Some(AstInputCondition.NewInputRange(groups.Groups[1].Value, groups.Groups[2].Value));
    }
    else
    if (groups2.Success)
    {
      NonEmptyFilter nonEmpty = NonEmptyFilter.Instance;
      SetItemNormalizer normalizer = SetItemNormalizer.Instance;
      // Each item is either a quoted string with backslash escapes or a run of non-comma
      // characters, so commas inside quotes survive. For example, a, "x,y", - 2 gives a, "x,y" and
      // -2 after normalizing.
      MatchCollection obj = Regex.Matches(groups2.Groups[1].Value, "\\s*\"(?:\\\\.|[^\"\\\\])*\"|[^,]+");
      FSharpList<string> list = SeqModule.ToList<string>(SeqModule.Filter<string>(nonEmpty, SeqModule.Map<Match, string>(normalizer, SeqModule.Cast<Match>((IEnumerable)obj))));
      value3 = FSharpOption<AstInputCondition>.Some(AstInputCondition.NewInputSet(list));
    }
    else
    if (groups3.Success)
    {
      string op_ = groups3.Groups[1].Value;
      // Collapses a sign separated from a plain number, so "- 5" becomes "-5"; non-numeric values
      // are only trimmed.
      string item2 = Regex.Replace(groups3.Groups[2].Value.Trim(), "^([+-])\\s+(?=\\d+(?:\\.\\d+)?(?:[eE][+-]?\\d+)?$)", "$1");
      value3 = FSharpOption<AstInputCondition>.Some(AstInputCondition.NewInputCompare(op_, item2));
    }
    else
    {
      value3 = null;
    }

    FSharpOption<AstInputCondition> fSharpOption = value3;
    // Returns None when no condition form matched; otherwise it also keeps the trimmed raw spec
    // text.
    return fSharpOption == null ? null : FSharpOption<AstInputSpec>.Some(new AstInputSpec(value, value2, fSharpOption.Value, rawSpec.Trim()));
  }

  /// <summary>
  /// Group 1 is the number and group 2 the unit. For example, 1.5s gives 1500 and 2m gives 120000.
  /// </summary>
  internal static FSharpOption<int> durationMatchToMs(Match m, Unit unitVar)
  {
    double result = default(double);
    if (!double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) || !double.IsFinite(result))
    {
      return null;
    }

    string value = m.Groups[2].Value;
    // An unrecognised unit falls back to milliseconds. Math.Round uses banker's rounding here, so
    // 2.5ms becomes 2.
    double num = ((!(value == "ms")) ? ((!(value == "s")) ? ((!(value == "m")) ? ((!(value == "h")) ? Math.Round(result) : Math.Round(result * 3600000.0)) : Math.Round(result * 60000.0)) : Math.Round(result * 1000.0)) : Math.Round(result));
    // Negative values and values above int.MaxValue (about 596.5 hours) give None instead of
    // overflowing the cast.
    return double.IsFinite(num) && !(num < 0.0) && !(num > (double)int.MaxValue) ? FSharpOption<int>.Some((int)num) : null;
  }

  /// <summary>
  /// Lines that match no keyword, or that fail to parse, are dropped silently. Outputs and inputs
  /// keep their line order, while a later contact or sensing line overwrites an earlier one.
  /// </summary>
  public static ParsedIoSummary parseSpecs(FSharpList<string> ioSpecs)
  {
    List<AstOutputSpec> list = new List<AstOutputSpec>();
    List<AstInputSpec> list2 = new List<AstInputSpec>();
    FSharpOption<string> fSharpOption = null;
    FSharpOption<SensingPolicy> fSharpOption2 = null;
    FSharpList<string> fSharpList = ioSpecs;
    FSharpList<string> fSharpList2 = fSharpList.TailOrNull;
    // The loop visits every element: an empty F# list is the only node whose TailOrNull is null.
    while (fSharpList2 != null)
    {
      string headOrDefault = fSharpList.HeadOrDefault;
      string item = headOrDefault.Trim();
      // The keyword must be followed by a space, so a keyword followed by a tab or at the end of
      // the line is not recognised.
      if (item.StartsWith("output ", StringComparison.Ordinal))
      {
        FSharpOption<AstOutputSpec> fSharpOption3 = tryParseOutput(item);
        if (fSharpOption3 != null)
        {
          list.Add(fSharpOption3.Value);
        }
      }
      else if (item.StartsWith("input ", StringComparison.Ordinal))
      {
        FSharpOption<AstInputSpec> fSharpOption4 = tryParseInput(item);
        if (fSharpOption4 != null)
        {
          list2.Add(fSharpOption4.Value);
        }
      }
      else if (item.StartsWith("contact ", StringComparison.Ordinal))
      {
        // The trailing semicolon is optional, which matches the lines that parseObserveBlock
        // builds.
        Match match = Regex.Match(item, "^contact\\s+(no|nc|rise|fall)\\s*;?$");
        if (match.Success)
        {
          fSharpOption = FSharpOption<string>.Some(match.Groups[1].Value);
        }
      }
      else
      if (item.StartsWith("sensing ", StringComparison.Ordinal))
      {
        Match match2 = Regex.Match(item, "^sensing\\s+(normal|latch|virtual)(?:\\s+([0-9]+(?:\\.[0-9]+)?(?:ms|s|m|h)))?\\s*;?$");
        if (match2.Success)
        {
          FSharpOption<int> fSharpOption5 = (!match2.Groups[2].Success ? null : parseDurationMsSimple(match2.Groups[2].Value));
          string value = match2.Groups[1].Value;
          // Latch defaults a missing duration to 0, while normal and virtual keep it optional.
          fSharpOption2 = ((!(value == "normal")) ? ((!(value == "latch")) ? ((!(value == "virtual")) ? null : FSharpOption<SensingPolicy>.Some(SensingPolicy.NewSensingVirtual(fSharpOption5))) : FSharpOption<SensingPolicy>.Some(SensingPolicy.NewSensingLatch(Operators.DefaultArg<int>(fSharpOption5, 0)))) : FSharpOption<SensingPolicy>.Some(SensingPolicy.NewSensingNormal(fSharpOption5)));
        }
      }

      fSharpList = fSharpList2;
      fSharpList2 = fSharpList.TailOrNull;
    }
    return new ParsedIoSummary(SeqModule.ToList<AstOutputSpec>(list), SeqModule.ToList<AstInputSpec>(list2), fSharpOption, fSharpOption2);
  }

  /// <summary>
  /// Returns None unless the source expression exists and begins with "{" after whitespace.
  /// </summary>
  public static FSharpOption<ParsedIoSummary> parseObserveBlock(ObserveDecl obs)
  {
    FSharpOption<string> body = obs.SourceExprOpt;
    if (body != null)
    {
      FSharpOption<string> fSharpOption = body;
      string value = fSharpOption.Value;
      if (value.TrimStart().StartsWith("{", StringComparison.Ordinal))
      {
        value = fSharpOption.Value;
        string text = value.Trim();
        string text2;
        if (text.StartsWith("{") && text.EndsWith("}"))
        {
          // The braces are stripped only when they are both the first and the last character.
          text2 = text.Substring(1, text.Length - 2);
        }
        else
        {
          text2 = text;
        }
        // For example, "{ output a; contact no }" gives "output a;" and "contact no;". A
        // whitespace-only segment becomes a bare ";" that parseSpecs ignores.
        string[] array = text2.Split(';', StringSplitOptions.RemoveEmptyEntries);
        string[] array2 = new string[array.Length];
        for (int i = 0; i < array2.Length; i++)
        {
          string text3 = array[i];
          array2[i] = text3.Trim() + ";";
        }

        FSharpList<string> ioSpecs = ArrayModule.ToList<string>(array2);
        return FSharpOption<ParsedIoSummary>.Some(parseSpecs(ioSpecs));
      }
    }
    return null;
  }

  [CompilationMapping(SourceConstructFlags.Value)]
  public static FSharpFunc<string, string> _keepUnquote => UnquoteFunc.Instance;

  [Serializable]
  internal sealed class NonEmptyFilter : FSharpFunc<string, bool>
  {
    [DebuggerNonUserCode]
    internal NonEmptyFilter()
    {
    }

    public override bool Invoke(string x)
    {
      // Drops set items that were whitespace only before trimming.
      return x.Length > 0;
    }

    internal static readonly NonEmptyFilter Instance = new NonEmptyFilter();
  }

  [Serializable]
  internal sealed class SetItemNormalizer : FSharpFunc<Match, string>
  {
    [DebuggerNonUserCode]
    internal SetItemNormalizer()
    {
    }

    public override string Invoke(Match m)
    {
      string item = m.Value;
      return Regex.Replace(item.Trim(), "^([+-])\\s+(?=\\d+(?:\\.\\d+)?(?:[eE][+-]?\\d+)?$)", "$1");
    }

    internal static readonly SetItemNormalizer Instance = new SetItemNormalizer();
  }

  [Serializable]
  internal sealed class UnquoteFunc : FSharpFunc<string, string>
  {
    [DebuggerNonUserCode]
    internal UnquoteFunc()
    {
    }

    public override string Invoke(string item)
    {
      return StructuredIoSpec.unquote(item);
    }

    internal static readonly UnquoteFunc Instance = new UnquoteFunc();
  }
}
