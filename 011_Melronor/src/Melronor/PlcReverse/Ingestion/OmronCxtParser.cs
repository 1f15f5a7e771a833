/*
 * Turns the text of a project export, built from nested Name:= / BEGIN … END; blocks, into pieces
 * for parsing. The static properties return the shared regexes and separator arrays held in
 * PatternTable, so every caller uses the same compiled instances. FindBlockRange measures a block,
 * parseSl and parseIlLine turn a section's SL text into IlInstruction values tagged with a rung,
 * and parseSymbolFields splits one variable-list row. ParseAliasComment, SplitApiSuffix and
 * virtualSymbol derive alias, API suffix and symbol names from comments, and the filter classes
 * keep a HashSet across calls to drop or pick out repeated tags.
 */
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using Melronor.PlcReverse.Classifier;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Melronor.PlcReverse.Ingestion
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class OmronCxtParser
  {
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxBegin
    {
      get
      {
        return Patterns.PatternTable.BeginLineRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxProjName
    {
      get
      {
        return Patterns.PatternTable.ProjectNameRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static char[] ilLineSeps
    {
      get
      {
        return Patterns.PatternTable.IlLineSeparators;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static char[] s_nlChar
    {
      get
      {
        return Patterns.PatternTable.NewlineChars;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static char[] s_crlfChars
    {
      get
      {
        return Patterns.PatternTable.CrLfChars;
      }
    }

    /// <summary>
    /// Returns the span from the match start to the end of the line holding the END; that closes
    /// the block, or None if the text runs out first. Depth starts at 1 for the matched BEGIN. Each
    /// line is compared whole after trimming, so only lines that are exactly BEGIN or END; change
    /// the depth, and BEGIN_LIST_ markers do not count.
    /// </summary>
    internal static FSharpOption<Tuple<int, int>> FindBlockRange(string text, Match m, Unit unitVar)
    {
      int num = m.Index;
      int num2 = 1;
      // Skips the match and one more character, taken as its line break. Example: for
      // "X:=\nBEGIN\nA\nEND;\n" with BEGIN matched at 4, length 5, scanning starts at 10. The END;
      // line brings the depth to 0 and the result is (4, 16), where 16 is the index of its
      // newline.
      int num3 = m.Index + m.Length + 1;
      int num4 = -1;
      int length = text.Length;
      while (num4 < 0 && num3 < length)
      {
        int num5 = text.IndexOf('\n', num3);
        int num6 = (num5 < 0) ? length : num5;
        string text2 = ((num6 - num3 <= 0) ? string.Empty : text.Substring(num3, num6 - num3)).Trim();
        if (string.Equals(text2, "BEGIN"))
        {
          checked { num2++; }
        }
        else if (string.Equals(text2, "END;"))
        {
          checked { num2 += -1; }
          if (num2 == 0)
          {
            // The end is exclusive, so Substring(start, end - start) gives the block through END;
            // without the newline.
            num4 = num6;
          }
        }
        checked { num3 = ((num5 < 0) ? length : (num5 + 1)); }
      }

      if (num4 < 0)
      {
        return null;
      }
      return FSharpOption<Tuple<int, int>>.Some(new Tuple<int, int>(num, num4));
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static ConcurrentDictionary<string, Regex> stringValueRxCache
    {
      get
      {
        return Patterns.PatternTable.StringValueRxCache;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxVarList
    {
      get
      {
        return Patterns.PatternTable.VarListRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxMlComment
    {
      get
      {
        return Patterns.PatternTable.MlCommentRx;
      }
    }

    /// <summary>
    /// Splits one variable-list row on commas that are outside double quotes, after dropping one
    /// trailing ';'. A quote opens a quoted run, a doubled quote inside that run adds one literal
    /// quote, and whitespace is kept. Example: "A","0.01","BOOL"; gives A, 0.01 and BOOL. An empty
    /// string gives one empty field, and a trailing comma adds an empty last field.
    /// </summary>
    internal static string[] parseSymbolFields(string raw)
    {
      string s = (raw.EndsWith(";")) ? raw.Substring(0, raw.Length - 1) : raw;
      int length = s.Length;
      // A row of n characters holds at most n commas, so n + 1 slots always suffice; the result is
      // cut to the slots filled.
      string[] array = ArrayModule.ZeroCreate<string>(length + 1);
      int num = 0;
      StringBuilder utf16 = new StringBuilder(length);
      bool flag = false;
      int num2 = 0;
      while (num2 < length)
      {
        char c = s[num2];
        if (flag)
        {
          // The bounds check comes before the look-ahead, so a quote at the very end just closes
          // the run.
          if (c == '"' && checked(num2 + 1) < length && s[checked(num2 + 1)] == '"')
          {
            utf16.Append('"');
            checked { num2 += 2; }
          }
          else if (c == '"')
          {
            flag = false;
            checked { num2++; }
          }
          else
          {
            utf16.Append(c);
            checked { num2++; }
          }
        }
        else if (c == ',')
        {
          array[num] = utf16.ToString();
          checked { num++; }
          utf16.Clear();
          checked { num2++; }
        }
        else if (c == '"')
        {
          flag = true;
          checked { num2++; }
        }
        else
        {
          utf16.Append(c);
          checked { num2++; }
        }
      }

      checked
      {
        array[num] = utf16.ToString();
        num++;
        return array[..num];
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxSlBlock
    {
      get
      {
        return Patterns.PatternTable.SlBlockRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxEmptySl
    {
      get
      {
        return Patterns.PatternTable.EmptySlRx;
      }
    }

    /// <summary>
    /// Returns the instruction lines of a section's SL value. It returns none for the literal
    /// SL:=""; or when no marker-delimited block matches; otherwise it returns the text between the
    /// two markers, split on '\n'.
    /// </summary>
    internal static string[] parseSl(string block)
    {
      if (rxEmptySl.IsMatch(block))
      {
        return Array.Empty<string>();
      }
      Match match = rxSlBlock.Match(block);
      if (!match.Success)
      {
        return Array.Empty<string>();
      }
      string[] array = match.Groups["il"].Value.Split(s_nlChar);
      checked
      {
        for (int i = 0; i < array.Length; i++)
        {
          // Only line ends are trimmed ('\r', space, tab), which removes the CR of CRLF text;
          // leading indentation is left for parseIlLine.
          array[i] = array[i].TrimEnd(s_crlfChars);
        }

        return array;
      }
    }

    /// <summary>
    /// Trims the line and gives None for blank lines, lines starting with ' or //, and an A whose
    /// only operand is F0. Any other line is split on runs of spaces and tabs into a mnemonic
    /// followed by its operands in order. Example: rung 3 and "  LD   0.01 " give IlInstruction(3,
    /// "LD", ["0.01"]).
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpOption<IlInstruction> parseIlLine(int rung, string line)
    {
      string text = line.Trim();
      if (string.Equals(text, "") || text.StartsWith("'") || text.StartsWith("//") || (text.StartsWith("A ") && string.Equals(text.Substring(2).Trim(), "F0")))
      {
        return null;
      }
      string[] array = text.Split(ilLineSeps, StringSplitOptions.RemoveEmptyEntries);
      if (ArrayModule.IsEmpty(array))
      {
        return null;
      }
      ListCollector<string> operands = default;
      for (int i = 1; i < array.Length; i++)
      {
        operands.Add(array[i]);
      }

      return FSharpOption<IlInstruction>.Some(new IlInstruction(rung, array[0], operands.Close()));
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxPrograms
    {
      get
      {
        return Patterns.PatternTable.ProgramsRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxProgram
    {
      get
      {
        return Patterns.PatternTable.ProgramRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxSec
    {
      get
      {
        return Patterns.PatternTable.SecRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxRung
    {
      get
      {
        return Patterns.PatternTable.RungRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxGlobals
    {
      get
      {
        return Patterns.PatternTable.GlobalsRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxLocals
    {
      get
      {
        return Patterns.PatternTable.LocalsRx;
      }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxVarCount
    {
      get
      {
        return Patterns.PatternTable.VarCountRx;
      }
    }

    /// <summary>
    /// When SuffixDictionary.tryMatch reports an API kind other than NoApi, drops the last
    /// Item3.Length characters of the name and pairs the rest with apiToString of that kind.
    /// Example: a 10-character name whose matched text has 4 characters keeps its first 6. With no
    /// match, a NoApi kind, or an empty or blank prefix, the name comes back whole with an empty
    /// API.
    /// </summary>
    internal static Tuple<string, string> SplitApiSuffix(string norm, Unit unitVar)
    {
      FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> fSharpOption = SuffixDictionary.tryMatch(norm);
      if (fSharpOption != null)
      {
        FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> fSharpOption2 = fSharpOption;
        SuffixDictionary.ApiKind item = fSharpOption2.Value.Item1;
        SuffixDictionary.ApiKind x = SuffixDictionary.ApiKind.NoApi;
        if (!item.Equals(x, LanguagePrimitives.GenericEqualityComparer))
        {
          string item2 = fSharpOption2.Value.Item3;
          SuffixDictionary.ApiKind item3 = fSharpOption2.Value.Item1;
          int num = checked(Math.Min(norm.Length - item2.Length - 1, norm.Length - 1) + 1);
          string text2 = ((num <= 0) ? string.Empty : norm.Substring(0, num));
          if (string.IsNullOrWhiteSpace(text2))
          {
            return new Tuple<string, string>(norm, "");
          }
          return new Tuple<string, string>(text2, SuffixDictionary.apiToString(item3));
        }
      }
      return new Tuple<string, string>(norm, "");
    }

    /// <summary>
    /// Segments the comment through AdapterCommon, then branches on the last underscore. For an
    /// underscore after index 0, an all-digit tail keeps the whole text as the alias ("Motor_12"
    /// gives ("Motor_12", "")), and any other tail, empty included, goes to SplitApiSuffix. An
    /// underscore only at index 0 gives an empty alias with the rest as the second value, blanked
    /// if all digits ("_Start" gives ("", "Start"), "_12" gives ("", "")). With no underscore, the
    /// text is the alias.
    /// </summary>
    internal static Tuple<string, string> ParseAliasComment(string comment, Unit unitVar)
    {
      string text = AdapterCommon.segmentMelsecComment(comment);
      int num = text.LastIndexOf('_');
      string text2;
      checked
      {
        if (num > 0)
        {
          int num2 = num + 1;
          int length = text.Length;
          int num3 = ((num2 >= 0) ? num2 : 0);
          int i = 0 + length - 1;
          int num4 = i - num3 + 1;
          string text3 = ((num4 <= 0) ? string.Empty : text.Substring(num3, num4));
          text2 = text3;
          if (text2.Length > 0 && SeqModule.ForAll((FSharpFunc<char, bool>)DigitPredicate.Instance, text2))
          {
            return new Tuple<string, string>(text, "");
          }
          return SplitApiSuffix(text, null);
        }
      }

      if (num == 0)
      {
        int length2 = text.Length;
        int i2 = 0 + length2 - 1;
        int num5 = checked(i2 - 1 + 1);
        string text4 = ((num5 <= 0) ? string.Empty : text.Substring(1, num5));
        text2 = text4;
        string item = "";
        string item2 = ((text2.Length > 0 && SeqModule.ForAll((FSharpFunc<char, bool>)AliasDigitPredicate.Instance, text2)) ? "" : text2);
        return new Tuple<string, string>(item, item2);
      }
      return new Tuple<string, string>(text, "");
    }

    internal static Tuple<string, string> splitAliasApi(string comment)
    {
      if (string.Equals(comment, ""))
      {
        return new Tuple<string, string>("", "");
      }
      return ParseAliasComment(comment, null);
    }

    /// <summary>
    /// A non-empty name always wins; otherwise the symbol comes from the comment, and an empty
    /// comment gives "".
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static string virtualSymbol(string name, string comment)
    {
      if (!string.Equals(name, ""))
      {
        return name;
      }
      if (string.Equals(comment, ""))
      {
        return "";
      }
      string text = AdapterCommon.segmentMelsecComment(comment);
      // If the raw comment began with '_' but the segmented text does not, the underscore is put
      // back in front. An empty segment stays empty.
      return (!string.Equals(text, "") && comment.StartsWith("_") && !text.StartsWith("_")) ? ("_" + text) : text;
    }

    /// <summary>
    /// Wraps one local variable (address 0.01, the given data type) in a minimal Programs block
    /// with one empty section and runs parseText on it. It returns the apiName of the first tag in
    /// GlobalTagList whose deviceAlias or originalSymbol equals varName, or NOT_FOUND. The three
    /// values go between quotes as given, with no quote doubling.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static string parseLocalVarApiNameTest(string varName, string dt, string programName)
    {
      string text = "Programs:=\nBEGIN\nProgram[0]:=\nBEGIN\nName:=\"" + programName + "\";\nLocalVariables:=\nBEGIN\nVariableList:=\nBEGIN_LIST_$#[1]\n\"" + varName + "\",\"0.01\",\"" + dt + "\",\"\",\"\",\"\",\"\";\nEND_LIST_$#[1]\nEND;\nSec[0]:=\nBEGIN\nSecName:=\"Sec0\";\nSL:=\"\";\nEND;\nEND;\nEND;";
      LsplcParseResult lsplcParseResult = parseText(text, "test.cxt");
      string text2 = "NOT_FOUND";
      FSharpList<NormalizedTag> tags = lsplcParseResult.GlobalTagList;
      // Stops at the first hit, so later tags with the same name are not checked.
      while (!tags.Equals(FSharpList<NormalizedTag>.Empty, LanguagePrimitives.GenericEqualityComparer) && string.Equals(text2, "NOT_FOUND"))
      {
        NormalizedTag head = tags.Head;
        if (string.Equals(head.deviceAlias, varName) || string.Equals(head.originalSymbol, varName))
        {
          text2 = head.apiName;
        }
        tags = tags.Tail;
      }
      return text2;
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class NameValueRegexFactory
    {
      /// <summary>
      /// Builds a pattern for Key:="value"; with the key escaped. Group 1 is the raw value, with
      /// doubled quotes left doubled.
      /// </summary>
      internal static Regex Invoke(string k)
      {
        return new Regex(Regex.Escape(k) + ":=\"((?:[^\"]|\"\")*)\";", RegexOptions.Compiled);
      }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class ValueCommentFormatter
    {
      /// <summary>
      /// Flattens group 2 (for an MlCommentRx match, the comment body) to one line by turning CRLF
      /// and LF into spaces and trimming. Example: "On\r\nOff " gives ",,On Off", and an empty
      /// result gives "".
      /// </summary>
      internal static string Invoke(Match ma)
      {
        string message = ma.Groups[2].Value.Replace("\r\n", "\n").Replace("\n", " ").Trim();
        if (string.Equals(message, ""))
        {
          return "";
        }
        return ",," + message;
      }
    }

    [Serializable]
    internal sealed class DigitPredicate : FSharpFunc<char, bool>
    {
      internal static readonly DigitPredicate Instance = new DigitPredicate();

      [DebuggerNonUserCode]
      internal DigitPredicate()
      {
      }

      /// <summary>
      /// char.IsDigit accepts any Unicode decimal digit, not only 0-9.
      /// </summary>
      public override bool Invoke(char c)
      {
        return char.IsDigit(c);
      }
    }

    [Serializable]
    internal sealed class AliasDigitPredicate : FSharpFunc<char, bool>
    {
      internal static readonly AliasDigitPredicate Instance = new AliasDigitPredicate();

      [DebuggerNonUserCode]
      internal AliasDigitPredicate()
      {
      }

      public override bool Invoke(char c)
      {
        return char.IsDigit(c);
      }
    }

    [Serializable]
    internal sealed class SeenKeyFilter : FSharpFunc<NormalizedTag, bool>
    {
      public HashSet<ValueTuple<string, string>> seenKey;

      [DebuggerNonUserCode]
      internal SeenKeyFilter(HashSet<ValueTuple<string, string>> seenKey)
      {
        this.seenKey = seenKey;
      }

      /// <summary>
      /// Keeps tags that have no symbol, plus the first tag for each (symbol, address) pair;
      /// HashSet.Add returns false for a repeat, which drops it. The set persists across calls, so
      /// one instance serves one pass.
      /// </summary>
      public override bool Invoke(NormalizedTag t)
      {
        if (string.Equals(t.originalSymbol, ""))
        {
          return true;
        }
        return seenKey.Add(new ValueTuple<string, string>(t.originalSymbol, t.address));
      }
    }

    [Serializable]
    internal sealed class SeenSymbolFilter : FSharpFunc<NormalizedTag, bool>
    {
      public HashSet<string> seenSymOld;

      [DebuggerNonUserCode]
      internal SeenSymbolFilter(HashSet<string> seenSymOld)
      {
        this.seenSymOld = seenSymOld;
      }

      /// <summary>
      /// Selects repeats, not first sightings: the first tag with a given symbol is recorded and
      /// rejected, later tags with that symbol pass, and tags without a symbol never pass. Example:
      /// A, A, B, A gives false, true, false, true.
      /// </summary>
      public override bool Invoke(NormalizedTag t)
      {
        if (!string.Equals(t.originalSymbol, ""))
        {
          return !seenSymOld.Add(t.originalSymbol);
        }
        return false;
      }
    }
  }
}
