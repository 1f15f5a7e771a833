/*
 * Holds small function objects that GrafcetDisplayNotation passes to list and option functions to
 * filter, translate and label the comments and notes on steps, transitions and actions. Some
 * capture state, such as a chart, a set of step ids, a language code or a lookup dictionary, and
 * hand it to other methods of the class with each element. Stateless ones are shared through a
 * static Instance field and either read one field of a record or parse a comment by its prefix.
 * The remaining classes wrap curried formatters: applying one argument returns a new wrapper that
 * waits for the next, so the final call reaches the inner function with every argument in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetDisplayNotation
{
  /// <summary>
  /// Captures a chart and its step id set so cleanDesignTerm can be applied to one term at a time;
  /// the option result is returned unchanged, so cleanDesignTerm alone decides the outcome for each
  /// term.
  /// </summary>
  [Serializable]
  internal sealed class TermCleaner : FSharpFunc<GrafcetTerm, FSharpOption<GrafcetTerm>>
  {
    /// <summary>
    /// Passed unchanged to cleanDesignTerm on every Invoke; the object never replaces it.
    /// </summary>
    public GrafcetPartialChart chart;

    /// <summary>
    /// Set of step ids for the same chart, handed to cleanDesignTerm alongside it.
    /// </summary>
    public FSharpSet<string> chartStepIds;

    [DebuggerNonUserCode]
    internal TermCleaner(GrafcetPartialChart chart, FSharpSet<string> chartStepIds)
    {
      this.chart = chart;
      this.chartStepIds = chartStepIds;
    }

    public override FSharpOption<GrafcetTerm> Invoke(GrafcetTerm term)
    {
      return cleanDesignTerm(chart, chartStepIds, term);
    }
  }

  /// <summary>
  /// Final link of the int-then-string chain: it receives the string and forwards it to the
  /// function already bound to the int.
  /// </summary>
  [Serializable]
  internal sealed class StringMapper : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> innerFunc;

    [DebuggerNonUserCode]
    internal StringMapper(FSharpFunc<string, string> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override string Invoke(string arg20)
    {
      return innerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Applies the int argument first, then wraps the partly applied result. For a formatter taking 3
  /// and then "x", Invoke(3) returns a StringMapper whose Invoke("x") yields inner(3)("x").
  /// </summary>
  [Serializable]
  internal sealed class CurriedIntStringMapper : FSharpFunc<int, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> innerFunc;

    [DebuggerNonUserCode]
    internal CurriedIntStringMapper(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    /// <summary>
    /// A new wrapper is created on every call, and nothing is cached between calls.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(int arg10)
    {
      FSharpFunc<string, string> arg20 = innerFunc.Invoke(arg10);
      return new StringMapper(arg20);
    }
  }

  /// <summary>
  /// Innermost link of the int, string, string chain built by CurriedIntStringPairMapper, and it
  /// receives the last string.
  /// </summary>
  [Serializable]
  internal sealed class StringMapperWrapper : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> innerFunc;

    [DebuggerNonUserCode]
    internal StringMapperWrapper(FSharpFunc<string, string> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override string Invoke(string arg30)
    {
      return innerFunc.Invoke(arg30);
    }
  }

  /// <summary>
  /// Middle link: it binds the first string and returns a StringMapperWrapper for the second.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringMapper : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

    [DebuggerNonUserCode]
    internal CurriedStringMapper(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg20)
    {
      FSharpFunc<string, string> arg30 = innerFunc.Invoke(arg20);
      return new StringMapperWrapper(arg30);
    }
  }

  /// <summary>
  /// Three-argument entry point. Invoke(2) returns a CurriedStringMapper, its Invoke("a") returns a
  /// StringMapperWrapper, and that wrapper's Invoke("b") evaluates inner(2)("a")("b").
  /// </summary>
  [Serializable]
  internal sealed class CurriedIntStringPairMapper : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;

    [DebuggerNonUserCode]
    internal CurriedIntStringPairMapper(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg10)
    {
      FSharpFunc<string, FSharpFunc<string, string>> arg20 = innerFunc.Invoke(arg10);
      return new CurriedStringMapper(arg20);
    }
  }

  /// <summary>
  /// Extracts a display duration from a step comment, or returns an empty option when the comment
  /// carries none. It is stateless, so the single Instance is shared.
  /// </summary>
  [Serializable]
  internal sealed class DurationLabelParser : FSharpFunc<string, FSharpOption<string>>
  {
    internal static readonly DurationLabelParser Instance = new DurationLabelParser();

    [DebuggerNonUserCode]
    internal DurationLabelParser()
    {
    }

    /// <summary>
    /// The comment must not be null, because StartsWith is called on it directly. The "nominal "
    /// form is tested before the "target_dur_ms:" form.
    /// </summary>
    public override FSharpOption<string> Invoke(string c)
    {
      if (c.StartsWith("nominal ", StringComparison.Ordinal))
      {
        // Skips the eight characters of "nominal ". For "nominal 2s · wd 5s" the separator is
        // found and "2s" is returned.
        string b = c.Substring(8);
        int num = b.IndexOf(" · wd ", StringComparison.Ordinal);
        string value;
        if (num >= 0)
        {
          value = b.Substring(0, num);
          return FSharpOption<string>.Some(value);
        }

        // With no separator, the rest of the text is returned as is, so a bare "nominal " yields
        // Some of an empty string rather than None.
        value = b;
        return FSharpOption<string>.Some(value);
      }

      if (c.StartsWith("target_dur_ms:", StringComparison.Ordinal))
      {
        // Skips the fourteen-character prefix and appends "ms" without checking the digits:
        // "target_dur_ms:1500" gives "1500ms", and "target_dur_ms:x" gives "xms".
        return FSharpOption<string>.Some(c.Substring(14) + "ms");
      }

      // Null is how an empty F# option is represented here.
      return null;
    }
  }

  /// <summary>
  /// Second link of a two-string chain, and it forwards the last argument to the function bound by
  /// CurriedStringMapperAdapter.
  /// </summary>
  [Serializable]
  internal sealed class StringMapperAdapter : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> innerFunc;

    [DebuggerNonUserCode]
    internal StringMapperAdapter(FSharpFunc<string, string> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override string Invoke(string arg20)
    {
      return innerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Binds the first string and wraps the result, so Invoke("a").Invoke("b") evaluates
  /// inner("a")("b").
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringMapperAdapter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

    [DebuggerNonUserCode]
    internal CurriedStringMapperAdapter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> arg20 = innerFunc.Invoke(arg10);
      return new StringMapperAdapter(arg20);
    }
  }

  /// <summary>
  /// Second link of a two-string chain, and it forwards the remaining argument to the bound
  /// function.
  /// </summary>
  [Serializable]
  internal sealed class StringMapperForward : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> innerFunc;

    [DebuggerNonUserCode]
    internal StringMapperForward(FSharpFunc<string, string> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override string Invoke(string arg20)
    {
      return innerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Binds the first string and returns a StringMapperForward for the second.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringMapperForward : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

    [DebuggerNonUserCode]
    internal CurriedStringMapperForward(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> arg20 = innerFunc.Invoke(arg10);
      return new StringMapperForward(arg20);
    }
  }

  /// <summary>
  /// Second link of a two-string chain, paired with CurriedStringMapperChain.
  /// </summary>
  [Serializable]
  internal sealed class StringMapperChain : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> innerFunc;

    [DebuggerNonUserCode]
    internal StringMapperChain(FSharpFunc<string, string> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override string Invoke(string arg20)
    {
      return innerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Binds the first string and returns a StringMapperChain that takes the second.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringMapperChain : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

    [DebuggerNonUserCode]
    internal CurriedStringMapperChain(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> arg20 = innerFunc.Invoke(arg10);
      return new StringMapperChain(arg20);
    }
  }

  /// <summary>
  /// Keeps only the free-text comments of a step. Comments ending in " (Going)" or " (Finish)", or
  /// starting with any of the six listed prefixes, are dropped; they include the "nominal " and
  /// "target_dur_ms:" forms that DurationLabelParser reads.
  /// </summary>
  [Serializable]
  internal sealed class StepCommentFilter : FSharpFunc<string, FSharpOption<string>>
  {
    public GrafcetStep step;

    [DebuggerNonUserCode]
    internal StepCommentFilter(GrafcetStep step)
    {
      this.step = step;
    }

    public override FSharpOption<string> Invoke(string c)
    {
      if (!c.EndsWith(" (Going)", StringComparison.Ordinal) && !c.EndsWith(" (Finish)", StringComparison.Ordinal) && !c.StartsWith("nominal ", StringComparison.Ordinal) && !c.StartsWith("target_dur_ms:", StringComparison.Ordinal) && !c.StartsWith("target: ", StringComparison.Ordinal) && !c.StartsWith("seed: ", StringComparison.Ordinal) && !c.StartsWith("entry of M", StringComparison.Ordinal) && !c.StartsWith("exit of M", StringComparison.Ordinal))
      {
        // On the chart with id "G_Mode", comments mentioning "GEMMA " get a second test.
        // Comparisons are ordinal and case-sensitive, so a null chartId just fails the test.
        if (string.Equals(step.chartId, "G_Mode") && c.Contains("GEMMA ", StringComparison.Ordinal))
        {
          // "GEMMA A1 ET_Dur" is kept on G_Mode, while plain "GEMMA A1" is dropped there but kept
          // on any other chart.
          if (c.Contains("ET_Dur", StringComparison.Ordinal) || c.Contains("ESTOP clears", StringComparison.Ordinal) || c.Contains("1-scan", StringComparison.Ordinal))
          {
            return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(c);
          }

          return null;
        }

        return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(c);
      }

      return null;
    }
  }

  /// <summary>
  /// A static helper for a regex evaluator that rewrites a captured step number as "(Step n)" text.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal static class StepNumberFormatter
  {
    internal static string Invoke(Match m)
    {
      // Group 1 is parsed with the invariant culture. If that group did not match, its value is
      // empty and parsing fails, and the same happens on overflow.
      if (int.TryParse(m.Groups[1].Value, NumberStyles.Integer, InvariantCulture, out var result))
      {
        // Numbers from 100 to 8999 that end in 1 are lowered by one: 101 becomes "(Step 100)" and
        // 8991 becomes "(Step 8990)", but 91 and 9001 are printed unchanged.
        if (result >= 100 && result < 9000 && result % 10 == 1)
        {
          return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("(Step %d)")).Invoke(result - 1);
        }

        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("(Step %d)")).Invoke(result);
      }

      // When parsing fails, the whole matched text is put back unchanged, so the replacement never
      // loses input.
      return m.Value;
    }
  }

  /// <summary>
  /// Replaces three recognised note kinds with fixed text in the captured language and returns an
  /// empty option for any other note.
  /// </summary>
  [Serializable]
  internal sealed class LocalizedNoteTranslator : FSharpFunc<string, FSharpOption<string>>
  {
    public string lang;

    [DebuggerNonUserCode]
    internal LocalizedNoteTranslator(string lang)
    {
      this.lang = lang;
    }

    /// <summary>
    /// Prefixes are matched without regard to case, but the language code is compared exactly, so
    /// "KO" or any unknown code gets the English text.
    /// </summary>
    public override FSharpOption<string> Invoke(string c)
    {
      if (c.StartsWith("cross-flow handoff", StringComparison.OrdinalIgnoreCase))
      {
        // Only this case passes the whole note on, with an empty option as the third argument; the
        // two other cases below discard everything after the prefix.
        return GetHandoffNoteText(lang, c, null);
      }

      if (c.StartsWith("skip when bypass", StringComparison.OrdinalIgnoreCase))
      {
        string value;
        if (string.Equals(lang, "ko"))
        {
          value = "skip when 조건 우회";
          return FSharpOption<string>.Some(value);
        }

        if (string.Equals(lang, "de"))
        {
          value = "skip when Übersprung";
          return FSharpOption<string>.Some(value);
        }

        // "ja" is the last localised choice, and any other language, null included, falls back to
        // the English wording.
        value = (string.Equals(lang, "ja") ? "skip when 条件バイパス" : "skip when bypass");
        return FSharpOption<string>.Some(value);
      }

      if (c.StartsWith("STOP clears", StringComparison.OrdinalIgnoreCase))
      {
        string value2;
        if (string.Equals(lang, "ko"))
        {
          value2 = "STOP 시 진행 공정 초기화";
          return FSharpOption<string>.Some(value2);
        }

        if (string.Equals(lang, "de"))
        {
          value2 = "STOP setzt Abläufe zurück";
          return FSharpOption<string>.Some(value2);
        }

        // Same fallback order as above: ko, de, ja, then English.
        value2 = (string.Equals(lang, "ja") ? "STOP時に進行工程を初期化" : "STOP clears non-seed Works");
        return FSharpOption<string>.Some(value2);
      }

      return null;
    }
  }

  /// <summary>
  /// True when a step's role is exactly "CALL_BODY" or "MACRO_BODY", compared ordinally and
  /// case-sensitively. A null role gives false.
  /// </summary>
  [Serializable]
  internal sealed class CallOrMacroStepTest : FSharpFunc<GrafcetStep, bool>
  {
    internal static readonly CallOrMacroStepTest Instance = new CallOrMacroStepTest();

    [DebuggerNonUserCode]
    internal CallOrMacroStepTest()
    {
    }

    public override bool Invoke(GrafcetStep s)
    {
      if (!string.Equals(s.role, "CALL_BODY"))
      {
        return string.Equals(s.role, "MACRO_BODY");
      }

      return true;
    }
  }

  /// <summary>
  /// Returns an action's optional text unchanged, so a choose-style caller skips actions that have
  /// no text.
  /// </summary>
  [Serializable]
  internal sealed class ActionTextSelector : FSharpFunc<GrafcetAction, FSharpOption<string>>
  {
    internal static readonly ActionTextSelector Instance = new ActionTextSelector();

    [DebuggerNonUserCode]
    internal ActionTextSelector()
    {
    }

    public override FSharpOption<string> Invoke(GrafcetAction a)
    {
      return a.text;
    }
  }

  /// <summary>
  /// Reads a positive millisecond count from a "target_dur_ms:" comment and returns an empty option
  /// for every other comment.
  /// </summary>
  [Serializable]
  internal sealed class MacroAddressLookup : FSharpFunc<string, FSharpOption<int>>
  {
    internal static readonly MacroAddressLookup Instance = new MacroAddressLookup();

    [DebuggerNonUserCode]
    internal MacroAddressLookup()
    {
    }

    public override FSharpOption<int> Invoke(string c)
    {
      if (c.StartsWith("target_dur_ms:", StringComparison.Ordinal))
      {
        int result = 0;
        // "target_dur_ms:1500" gives Some 1500. Zero, negative values, non-digits and numbers
        // beyond int range all give an empty option, unlike DurationLabelParser, which accepts any
        // text.
        if (int.TryParse(c.Substring(14), NumberStyles.Integer, InvariantCulture, out result) && result > 0)
        {
          return FSharpOption<int>.Some(result);
        }

        return null;
      }

      return null;
    }
  }

  /// <summary>
  /// Returns the step's quotedComments list as is, for collecting or flattening comments across
  /// steps.
  /// </summary>
  [Serializable]
  internal sealed class StepMessagesSelector : FSharpFunc<GrafcetStep, FSharpList<string>>
  {
    internal static readonly StepMessagesSelector Instance = new StepMessagesSelector();

    [DebuggerNonUserCode]
    internal StepMessagesSelector()
    {
    }

    public override FSharpList<string> Invoke(GrafcetStep s)
    {
      return s.quotedComments;
    }
  }

  /// <summary>
  /// Returns a transition's notes list unchanged.
  /// </summary>
  [Serializable]
  internal sealed class TransitionNotesSelector : FSharpFunc<GrafcetTransition, FSharpList<string>>
  {
    internal static readonly TransitionNotesSelector Instance = new TransitionNotesSelector();

    [DebuggerNonUserCode]
    internal TransitionNotesSelector()
    {
    }

    public override FSharpList<string> Invoke(GrafcetTransition t)
    {
      return t.notes;
    }
  }

  /// <summary>
  /// Second link of a two-string chain, paired with CurriedStringMapperLink.
  /// </summary>
  [Serializable]
  internal sealed class StringMapperLink : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> innerFunc;

    [DebuggerNonUserCode]
    internal StringMapperLink(FSharpFunc<string, string> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override string Invoke(string arg20)
    {
      return innerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Binds the first string and returns a StringMapperLink for the second.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringMapperLink : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

    [DebuggerNonUserCode]
    internal CurriedStringMapperLink(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> arg20 = innerFunc.Invoke(arg10);
      return new StringMapperLink(arg20);
    }
  }

  /// <summary>
  /// A three-argument function object built on OptimizedClosures, so a caller holding all three
  /// arguments can invoke it at once without building intermediate functions.
  /// </summary>
  [Serializable]
  internal sealed class FinishStepTermRewriter : OptimizedClosures.FSharpFunc<GrafcetPartialChart, FSharpSet<string>, GrafcetTerm, GrafcetTerm>
  {
    /// <summary>
    /// Language code handed to ResolveFinishStepTerm on each call.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string normLang;

    /// <summary>
    /// Lookup keyed by step id whose values pair an optional string with a string; it is shared by
    /// reference, not copied.
    /// </summary>
    public Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById;

    [DebuggerNonUserCode]
    internal FinishStepTermRewriter(string normLang, Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById)
    {
      this.normLang = normLang;
      this.finishStepInfoById = finishStepInfoById;
    }

    /// <summary>
    /// Captured state goes first, followed by the caller's chart, its local step ids and the term
    /// being rewritten.
    /// </summary>
    public override GrafcetTerm Invoke(GrafcetPartialChart callerChart, FSharpSet<string> localStepIds, GrafcetTerm term)
    {
      return ResolveFinishStepTerm(normLang, finishStepInfoById, callerChart, localStepIds, term);
    }
  }

  /// <summary>
  /// Second link of a two-string chain, paired with CurriedStringMapperStage.
  /// </summary>
  [Serializable]
  internal sealed class StringMapperStage : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> innerFunc;

    [DebuggerNonUserCode]
    internal StringMapperStage(FSharpFunc<string, string> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override string Invoke(string arg20)
    {
      return innerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Binds the first string and returns a StringMapperStage for the second.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringMapperStage : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

    [DebuggerNonUserCode]
    internal CurriedStringMapperStage(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> arg20 = innerFunc.Invoke(arg10);
      return new StringMapperStage(arg20);
    }
  }

  /// <summary>
  /// Last link of a string-then-int chain, and it forwards the int to the function bound by
  /// StringToIntStringMapper.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringMapper : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> innerFunc;

    [DebuggerNonUserCode]
    internal IntToStringMapper(FSharpFunc<int, string> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override string Invoke(int arg20)
    {
      return innerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// The argument order is reversed from CurriedIntStringMapper: the string is applied first, and
  /// Invoke("s").Invoke(4) evaluates inner("s")(4).
  /// </summary>
  [Serializable]
  internal sealed class StringToIntStringMapper : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> innerFunc;

    [DebuggerNonUserCode]
    internal StringToIntStringMapper(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override FSharpFunc<int, string> Invoke(string arg10)
    {
      FSharpFunc<int, string> arg20 = innerFunc.Invoke(arg10);
      return new IntToStringMapper(arg20);
    }
  }

  /// <summary>
  /// Labels a step by passing it together with the captured per-step tuple lookup (optional string,
  /// optional int, term) to FormatMacroStepLabel.
  /// </summary>
  [Serializable]
  internal sealed class MacroStepLabeler : FSharpFunc<GrafcetStep, string>
  {
    /// <summary>
    /// Keyed by step id and read by FormatMacroStepLabel, and this object holds it only by
    /// reference.
    /// </summary>
    public Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId;

    [DebuggerNonUserCode]
    internal MacroStepLabeler(Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId)
    {
      this.macroInfoByStepId = macroInfoByStepId;
    }

    public override string Invoke(GrafcetStep mStep)
    {
      return FormatMacroStepLabel(macroInfoByStepId, mStep);
    }
  }

  /// <summary>
  /// Second link of a two-string chain, paired with CurriedStringMapperStep.
  /// </summary>
  [Serializable]
  internal sealed class StringMapperStep : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> innerFunc;

    [DebuggerNonUserCode]
    internal StringMapperStep(FSharpFunc<string, string> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override string Invoke(string arg20)
    {
      return innerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Binds the first string and returns a StringMapperStep for the second.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringMapperStep : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

    [DebuggerNonUserCode]
    internal CurriedStringMapperStep(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
      this.innerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> arg20 = innerFunc.Invoke(arg10);
      return new StringMapperStep(arg20);
    }
  }

  [Serializable]
  internal sealed partial class StringFuncClosure : FSharpFunc<string, string>
  {
    /// <summary>
    /// Inner is a public field and is not set here, so it must be assigned before Invoke is called.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    /// <summary>
    /// Forwards the value to Inner unchanged, with no check of its own.
    /// </summary>
    public override string Invoke(string value) => this.Inner.Invoke(value);
  }
}
