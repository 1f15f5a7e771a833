/*
 * Lowers PLC program content into the IR. tryDecodeStProgram pulls Structured Text out of a base64
 * blob inside an XML element, then turns IF/ELSIF/ELSE guards, boolean assignments and timer-style
 * FB calls into rungs plus a parallel IL list, adding a warning for anything it cannot lower.
 * RebindCondition rewrites every variable name in a condition tree through ResolveTagSymbol2, so
 * conditions use resolved tag names. decodeSyntheticProgramData scans a byte array for markers
 * followed by strings, checks the 15-byte header before each marker with TryReadRecordHeader, and
 * passes the records it gathers to bry. SimplifyAndCondition flattens, deduplicates and collapses
 * a list of conjuncts.
 */
#nullable enable
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion;

public static partial class XgwxDirectParser
{
  /// <summary>
  /// Builds a new condition tree of the same shape, with each leaf name replaced by the result of
  /// ResolveTagSymbol2. Not, And and Or are rebuilt by recursing into their operands. For example,
  /// And[Var a; NegVar b] becomes And[Var r(a); NegVar r(b)], where r is ResolveTagSymbol2.
  /// </summary>
  internal static CoilCondition RebindCondition(
    Dictionary<string, NormalizedTag> tagBySymbol,
    CoilCondition c)
  {
    switch (c.Tag)
    {
      case CoilCondition.Tags.Var:
        CoilCondition coilCondition = c;
        string name = ((CoilCondition.Var) coilCondition)._name;
        return CoilCondition.NewVar(XgwxDirectParser.ResolveTagSymbol2(tagBySymbol, name));
      case CoilCondition.Tags.NegVar:
        CoilCondition coilCondition1 = c;
        string name1 = ((CoilCondition.NegVar) coilCondition1)._name;
        return CoilCondition.NewNegVar(XgwxDirectParser.ResolveTagSymbol2(tagBySymbol, name1));
      case CoilCondition.Tags.Rising:
        CoilCondition coilCondition2 = c;
        string name2 = ((CoilCondition.Rising) coilCondition2)._name;
        return CoilCondition.NewRising(XgwxDirectParser.ResolveTagSymbol2(tagBySymbol, name2));
      case CoilCondition.Tags.Falling:
        CoilCondition coilCondition3 = c;
        string name3 = ((CoilCondition.Falling) coilCondition3)._name;
        return CoilCondition.NewFalling(XgwxDirectParser.ResolveTagSymbol2(tagBySymbol, name3));
      case CoilCondition.Tags.Not:
        CoilCondition coilCondition4 = c;
        CoilCondition operand = ((CoilCondition.Not) coilCondition4)._operand;
        return CoilCondition.NewNot(XgwxDirectParser.RebindCondition(tagBySymbol, operand));
      case CoilCondition.Tags.And:
        CoilCondition coilCondition5 = c;
        CoilCondition[] operands = ((CoilCondition.And) coilCondition5)._operands;
        // Operand arrays are copied element by element into a fresh array, so the input tree is
        // never mutated.
        if (operands == null)
          throw new ArgumentNullException("array");
        CoilCondition[] objArray = new CoilCondition[operands.Length];
        for (int index = 0; index < objArray.Length; ++index)
          objArray[index] = XgwxDirectParser.RebindCondition(tagBySymbol, operands[index]);
        return CoilCondition.NewAnd(objArray);
      case CoilCondition.Tags.Or:
        CoilCondition coilCondition6 = c;
        CoilCondition[] operands1 = ((CoilCondition.Or) coilCondition6)._operands;
        if (operands1 == null)
          throw new ArgumentNullException("array");
        CoilCondition[] objArray1 = new CoilCondition[operands1.Length];
        for (int index = 0; index < objArray1.Length; ++index)
          objArray1[index] = XgwxDirectParser.RebindCondition(tagBySymbol, operands1[index]);
        return CoilCondition.NewOr(objArray1);
      // Any other case, such as a constant, carries no name and is returned as the same instance.
      default:
        return c;
    }
  }

  /// <summary>
  /// Returns empty rung and IL lists when no matching element or no non-empty decoded blob exists.
  /// Otherwise each statement is processed in order against two stacks that hold one entry per open
  /// IF. The guard stack holds the condition currently in force for that IF's active branch. The
  /// branch stack holds every IF/ELSIF condition seen so far in that IF, and bru combines them when
  /// ELSIF or ELSE is reached.
  /// </summary>
  internal static Tuple<FSharpList<Rung>, FSharpList<IlInstruction>> tryDecodeStProgram(
    XElement stEl,
    Dictionary<string, NormalizedTag> tagBySymbol,
    Dictionary<string, string> fbInstanceTypes,
    List<string> warnings)
  {
    // Only the first descendant accepted by ElementFilter is decoded; any later matches are
    // ignored.
    FSharpOption<XElement> noneValueIfNone = SeqModule.TryFind<XElement>((FSharpFunc<XElement, bool>) ElementFilter.Instance, stEl.Descendants());
    if (noneValueIfNone == null)
      return new Tuple<FSharpList<Rung>, FSharpList<IlInstruction>>(FSharpList<Rung>.Empty, FSharpList<IlInstruction>.Empty);
    FSharpOption<XElement> fsharpOption = noneValueIfNone;
    XElement xelement = fsharpOption.Value;
    FSharpOption<byte[]> fsharpOption1 = XgwxDirectParser.decodeBase64Blob(xelement);
    if (fsharpOption1 == null || fsharpOption1.Value.Length == 0)
      return new Tuple<FSharpList<Rung>, FSharpList<IlInstruction>>(FSharpList<Rung>.Empty, FSharpList<IlInstruction>.Empty);
    FSharpOption<byte[]> xraw = fsharpOption1;
    byte[] numArray = xraw.Value;
    string text;
    // Picks a text encoding. A leading FF FE byte-order mark means UTF-16LE, and those two bytes
    // are skipped. With no mark, a zero second byte is taken to mean UTF-16LE text whose first
    // character is ASCII. Everything else is read as UTF-8.
    if (numArray.Length >= 2 && (int) numArray[0] == (int) byte.MaxValue && (int) numArray[1] == 254)
      text = Encoding.Unicode.GetString(numArray, 2, numArray.Length - 2);
    else if (numArray.Length >= 2 && (int) numArray[1] == 0)
      text = Encoding.Unicode.GetString(numArray);
    else
      text = Encoding.UTF8.GetString(numArray);
    // Block comments are replaced with a space before line comments are stripped, so tokens on
    // either side of a block comment stay separated.
    FSharpList<string> fsharpList = XgwxDirectParser.splitStStatements(XgwxDirectParser.s_stLineCommentRx.Replace(XgwxDirectParser.s_stBlockCommentRx.Replace(text, " "), ""));
    List<Rung> rungList = new List<Rung>();
    List<IlInstruction> ilInstructionList = new List<IlInstruction>();
    List<CoilCondition> coilConditionList = new List<CoilCondition>();
    List<List<CoilCondition>> condConditionListList = new List<List<CoilCondition>>();
    // Each emitted assignment gets one IL address, shared by its LOAD and its SET/RST/OUT pair.
    int ilAddr = 0;
    for (FSharpList<string> taggedLines = fsharpList; !(taggedLines.TailOrNull == (FSharpList<string>) null); taggedLines = taggedLines.TailOrNull)
    {
      string x = taggedLines.HeadOrDefault.Trim();
      // Whitespace runs are collapsed to single spaces, so the keyword checks below (such as the
      // exact "ELSE" and "END_IF") and the regexes see normalized text.
      string s = Regex.Replace(x, "\\s+", " ");
      if (!string.IsNullOrWhiteSpace(s))
      {
        Match match1 = XgwxDirectParser.IfRegex.Match(s);
        Match match2 = XgwxDirectParser.s_stElsifRx.Match(s);
        CoilCondition brwCond;
        List<CoilCondition> coilConditionList1;
        if (match1.Success)
        {
          brwCond = XgwxDirectParser.RebindCondition(tagBySymbol, XgwxDirectParser.parseSimpleStExpr(match1.Groups[1].Value));
          if (XgwxDirectParser.condContainsRaw(brwCond))
            warnings.Add("CAPABILITY_UNSUPPORTED: ST IF condition '" + match1.Groups[1].Value.Trim() + "' cannot be lowered cleanly.");
          coilConditionList1 = new List<CoilCondition>();
          coilConditionList1.Add(brwCond);
          condConditionListList.Add(coilConditionList1);
          coilConditionList.Add(brwCond);
        }
        else if (match2.Success)
        {
          brwCond = XgwxDirectParser.RebindCondition(tagBySymbol, XgwxDirectParser.parseSimpleStExpr(match2.Groups[1].Value));
          if (XgwxDirectParser.condContainsRaw(brwCond))
            warnings.Add("CAPABILITY_UNSUPPORTED: ST ELSIF condition '" + match2.Groups[1].Value.Trim() + "' cannot be lowered cleanly.");
          // ELSIF inside an open IF replaces that IF's guard with bru of the earlier branch
          // conditions ANDed with the new condition, then records the new condition as a further
          // branch.
          if (condConditionListList.Count > 0 && coilConditionList.Count > 0)
          {
            List<CoilCondition> activeBranch = condConditionListList[condConditionListList.Count - 1];
            int index = coilConditionList.Count - 1;
            CoilCondition[] items = new CoilCondition[2]
            {
              XgwxDirectParser.bru(activeBranch),
              brwCond
            };
            coilConditionList[index] = CoilConditionModule.simplify(CoilCondition.NewAnd(items));
            activeBranch.Add(brwCond);
          }
          else
          {
            // An ELSIF with no open IF is handled like an IF. A leftover guard with no matching
            // branch list is dropped first, so the two stacks stay the same depth.
            if (coilConditionList.Count > 0)
              coilConditionList.RemoveAt(coilConditionList.Count - 1);
            coilConditionList1 = new List<CoilCondition>();
            coilConditionList1.Add(brwCond);
            condConditionListList.Add(coilConditionList1);
            coilConditionList.Add(brwCond);
          }
        }
        else if (s.Equals("ELSE", StringComparison.OrdinalIgnoreCase))
        {
          // ELSE replaces the guard with bru of every branch seen. The condition itself is not
          // added to the branch list, because no later ELSIF may follow an ELSE.
          if (condConditionListList.Count > 0 && coilConditionList.Count > 0)
          {
            List<CoilCondition> activeBranch = condConditionListList[condConditionListList.Count - 1];
            int index = coilConditionList.Count - 1;
            coilConditionList[index] = CoilConditionModule.simplify(XgwxDirectParser.bru(activeBranch));
          }
          else if (coilConditionList.Count > 0)
          {
            // With guards but no branch list, ELSE simply negates the innermost guard.
            CoilCondition brwCond1 = coilConditionList[coilConditionList.Count - 1];
            int index = coilConditionList.Count - 1;
            coilConditionList[index] = CoilConditionModule.simplify(CoilCondition.NewNot(brwCond1));
          }
        }
        else if (s.Equals("END_IF", StringComparison.OrdinalIgnoreCase))
        {
          // END_IF pops each stack independently, so an unmatched END_IF on empty stacks is a
          // no-op.
          if (coilConditionList.Count > 0)
            coilConditionList.RemoveAt(coilConditionList.Count - 1);
          if (condConditionListList.Count > 0)
            condConditionListList.RemoveAt(condConditionListList.Count - 1);
        }
        else if (XgwxDirectParser.s_stUnsupportedCtrlRx.IsMatch(s))
        {
          warnings.Add("CAPABILITY_UNSUPPORTED: ST control statement '" + s + "' is not supported by ds2/v2 lowering.");
        }
        else
        {
          // Assignment target: an identifier that may contain Hangul, '%' and dots. The right side
          // is matched lazily to the end of the statement.
          Match match3 = Regex.Match(s, "^([A-Za-z_가-힣%][A-Za-z0-9_가-힣\\.%]*)\\s*:=\\s*(.+?)$");
          if (match3.Success)
          {
            string result = XgwxDirectParser.ResolveTagSymbol2(tagBySymbol, match3.Groups[1].Value);
            string str = match3.Groups[2].Value.Trim();
            // A constant TRUE or 1 becomes a set coil guarded by the AND of all open guards, or by
            // AlwaysTrue at top level. For example, inside IF A THEN, the statement Q := TRUE
            // yields a coil for Q with condition simplify(And[A]).
            if (str.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || string.Equals(str, "1"))
            {
              CoilCondition coilCondition = coilConditionList.Count == 0 ? CoilCondition.AlwaysTrue : CoilConditionModule.simplify(CoilCondition.NewAnd(coilConditionList.ToArray()));
              CoilCondition coilCondition1 = coilCondition;
              rungList.Add(Rung.NewCoilRung(result, coilCondition1, FSharpOption<string>.Some("[ST]")));
              ilInstructionList.Add(new IlInstruction(ilAddr, "LOAD", FSharpList<string>.Cons(result, FSharpList<string>.Empty)));
              ilInstructionList.Add(new IlInstruction(ilAddr, "SET", FSharpList<string>.Cons(result, FSharpList<string>.Empty)));
              ++ilAddr;
            }
            else if (str.Equals("FALSE", StringComparison.OrdinalIgnoreCase) || string.Equals(str, "0"))
            {
              CoilCondition coilCondition = coilConditionList.Count == 0 ? CoilCondition.AlwaysTrue : CoilConditionModule.simplify(CoilCondition.NewAnd(coilConditionList.ToArray()));
              CoilCondition coilCondition2 = coilCondition;
              rungList.Add(Rung.NewCoilRung(result, coilCondition2, FSharpOption<string>.Some("[ST:RST]")));
              ilInstructionList.Add(new IlInstruction(ilAddr, "LOAD", FSharpList<string>.Cons(result, FSharpList<string>.Empty)));
              ilInstructionList.Add(new IlInstruction(ilAddr, "RST", FSharpList<string>.Cons(result, FSharpList<string>.Empty)));
              ++ilAddr;
            }
            else if (!XgwxDirectParser.isNumericOrTimeLiteral(str) && !str.Contains("+") && !str.Contains("-") && !str.Contains("*") && !str.Contains("/"))
            {
              brwCond = XgwxDirectParser.RebindCondition(tagBySymbol, XgwxDirectParser.parseSimpleStExpr(str));
              if (XgwxDirectParser.condContainsRaw(brwCond))
                warnings.Add("CAPABILITY_UNSUPPORTED: ST assignment '" + s + "' contains non-boolean expression.");
              // At top level the expression alone drives the coil. Inside IFs it is appended as
              // the last conjunct after all guards.
              CoilCondition coilCondition = coilConditionList.Count == 0 ? brwCond : CoilConditionModule.simplify(CoilCondition.NewAnd(ArrayModule.Append<CoilCondition>(coilConditionList.ToArray(), new CoilCondition[1]
              {
                brwCond
              })));
              CoilCondition coilCondition3 = coilCondition;
              rungList.Add(Rung.NewCoilRung(result, coilCondition3, FSharpOption<string>.Some("[ST]")));
              ilInstructionList.Add(new IlInstruction(ilAddr, "LOAD", FSharpList<string>.Cons(result, FSharpList<string>.Empty)));
              ilInstructionList.Add(new IlInstruction(ilAddr, "OUT", FSharpList<string>.Cons(result, FSharpList<string>.Empty)));
              ++ilAddr;
            }
            else
              warnings.Add("CAPABILITY_UNSUPPORTED: ST arithmetic/numeric assignment '" + s + "' cannot be lowered.");
          }
          else
          {
            // A statement that is neither a control word nor an assignment is tried as an FB call.
            // Only calls with a parseable preset time become a rung, and FB calls add no IL
            // entries and do not advance the IL address.
            Match match4 = XgwxDirectParser.s_stFbCallRx.Match(s);
            if (match4.Success)
            {
              string key = match4.Groups[1].Value.Trim();
              string result1 = XgwxDirectParser.ResolveTagSymbol2(tagBySymbol, key);
              string str = "";
              // Looks up the instance type by the raw name first, then by the resolved name. A
              // blank or missing entry falls through, and the default is "TON".
              string fbType = !fbInstanceTypes.TryGetValue(key, out str) || string.IsNullOrWhiteSpace(str) ? (!fbInstanceTypes.TryGetValue(result1, out str) || string.IsNullOrWhiteSpace(str) ? "TON" : XgwxDirectParser.normalizeStTimerType(str)) : XgwxDirectParser.normalizeStTimerType(str);
              FSharpList<string> fsharpList1 = XgwxDirectParser.splitTopLevelCommaArgs(match4.Groups[2].Value);
              string? inTag = (string?) null;
              string? ptLiteral = (string?) null;
              List<Tuple<string, string>> values = new List<Tuple<string, string>>();
              // Walks arguments with their positions. "x => y" is an output binding to a resolved
              // tag. "IN :=" and "PT :=" are captured, and other named inputs are dropped. An
              // unnamed first argument becomes IN, and an unnamed second argument, or any unnamed
              // argument that parses as a time, becomes PT, each only if not already set.
              for (FSharpList<Tuple<int, string>> fsharpList2 = ListModule.Indexed<string>(fsharpList1); !(fsharpList2.TailOrNull == (FSharpList<Tuple<int, string>>) null); fsharpList2 = fsharpList2.TailOrNull)
              {
                Tuple<int, string> headOrDefault = fsharpList2.HeadOrDefault;
                int num = headOrDefault.Item1;
                string input = headOrDefault.Item2;
                // Named-argument patterns accept only ASCII identifiers, unlike the assignment
                // target pattern above.
                Match match5 = Regex.Match(input, "^([A-Za-z_][A-Za-z0-9_]*)\\s*=>\\s*(.+)$");
                Match match6 = Regex.Match(input, "^([A-Za-z_][A-Za-z0-9_]*)\\s*:=\\s*([\\s\\S]+)$");
                if (match5.Success)
                  values.Add(new Tuple<string, string>(match5.Groups[1].Value.Trim(), XgwxDirectParser.ResolveTagSymbol2(tagBySymbol, match5.Groups[2].Value)));
                else if (match6.Success)
                {
                  string str1 = match6.Groups[1].Value.Trim();
                  string str2 = match6.Groups[2].Value.Trim();
                  if (str1.Equals("IN", StringComparison.OrdinalIgnoreCase))
                    inTag = str2;
                  else if (str1.Equals("PT", StringComparison.OrdinalIgnoreCase))
                    ptLiteral = str2;
                }
                else if (num == 0 && inTag == null)
                  inTag = input;
                else if ((num == 1 || XgwxDirectParser.tryParseIecTimeMs(input) != null) && ptLiteral == null)
                  ptLiteral = input;
              }
              // Without a PT, or with one tryParseIecTimeMs rejects, the call is reported and
              // produces no rung.
              FSharpOption<int>? nullableValue = ptLiteral != null ? XgwxDirectParser.tryParseIecTimeMs(ptLiteral) : null;
              if (nullableValue == null)
              {
                warnings.Add("CAPABILITY_UNSUPPORTED: ST FB call '" + s + "' cannot be lowered to timer/control semantics.");
              }
              else
              {
                int num1 = nullableValue.Value;
                FSharpMap<string, CoilCondition> fsharpMap;
                FSharpList<Tuple<string, string>> fsharpList3;
                if (inTag != null)
                {
                  string inExpr = inTag;
                  CoilCondition brwCond2 = XgwxDirectParser.RebindCondition(tagBySymbol, XgwxDirectParser.parseSimpleStExpr(inExpr));
                  CoilCondition.Var? varCond = brwCond2 as CoilCondition.Var;
                  // A plain parameter IN=name is emitted only when IN parses to a single variable.
                  // The full condition is always kept in the map under "IN".
                  FSharpOption<string>? inVarName = varCond != null ? FSharpOption<string>.Some(varCond._name) : (FSharpOption<string>?) null;
                  List<Tuple<string, string>> tupleList1 = new List<Tuple<string, string>>();
                  if (inVarName != null)
                    tupleList1.Add(Tuple.Create<string, string>("IN", inVarName.Value));
                  // XmlConvert formats the milliseconds with invariant culture. If
                  // tryParseIecTimeMs returns 5000 for PT, the parameter is PT_MS=5000 and the
                  // comment reads [TIMER:TON:PT=5000] for a TON instance.
                  tupleList1.Add(Tuple.Create<string, string>("PT_MS", XmlConvert.ToString(num1)));
                  fsharpMap = MapModule.OfList<string, CoilCondition>(FSharpList<Tuple<string, CoilCondition>>.Cons(Tuple.Create<string, CoilCondition>("IN", brwCond2), FSharpList<Tuple<string, CoilCondition>>.Empty));
                  fsharpList3 = SeqModule.ToList<Tuple<string, string>>(tupleList1);
                }
                else
                {
                  fsharpMap = MapModule.Empty<string, CoilCondition>();
                  fsharpList3 = FSharpList<Tuple<string, string>>.Cons(Tuple.Create<string, string>("PT_MS", XmlConvert.ToString(num1)), FSharpList<Tuple<string, string>>.Empty);
                }
                rungList.Add(Rung.NewFbCallRung(new PlcReverse.Ir.FbCall(result1, fbType, fsharpList3, fsharpMap, SeqModule.ToList<Tuple<string, string>>((IEnumerable<Tuple<string, string>>) values), null, SetModule.Empty<string>(), FSharpOption<string>.Some("[TIMER:" + fbType + ":PT=" + XmlConvert.ToString(num1) + "]"))));
              }
            }
            else
              warnings.Add("CAPABILITY_UNSUPPORTED: ST statement '" + s + "' is not supported by ds2/v2 lowering.");
          }
        }
      }
    }
    return new Tuple<FSharpList<Rung>, FSharpList<IlInstruction>>(SeqModule.ToList<Rung>((IEnumerable<Rung>) rungList), SeqModule.ToList<IlInstruction>((IEnumerable<IlInstruction>) ilInstructionList));
  }

  /// <summary>
  /// Checks the 15 bytes immediately before position at against a fixed byte pattern and returns
  /// three raw fields on a match, or null otherwise. The caller must ensure at &gt;= 15 and at
  /// &lt;= raw.Length, or indexing throws. unitVar is not read.
  /// </summary>
  internal static FSharpOption<Tuple<byte, int, int>>? TryReadRecordHeader(
    byte[] raw,
    int at,
    Unit unitVar)
  {
    int num1 = at - 15;
    // Fixed bytes relative to the header start: offset 0 must be FF, offsets 2–4, 8, 10 and 12–14
    // must be 0, offset 9 must be 1, and offset 11 may be 0 or 0x20.
    if ((int) raw[num1] != (int) byte.MaxValue || (int) raw[num1 + 2] != 0 || ((int) raw[num1 + 3] != 0 || (int) raw[num1 + 4] != 0) || ((int) raw[num1 + 8] != 0 || (int) raw[num1 + 9] != 1 || ((int) raw[num1 + 10] != 0 || (int) raw[num1 + 12] != 0) || ((int) raw[num1 + 13] != 0 || (int) raw[num1 + 14] != 0)) || ((int) raw[num1 + 11] != 0 && (int) raw[num1 + 11] != 32))
      return (FSharpOption<Tuple<byte, int, int>>?) null;
    // Returned fields: the byte at offset 1, the byte at offset 5, and a little-endian 16-bit
    // value at offsets 6–7. For example, bytes 10 00 there give 16.
    byte num2 = raw[num1 + 1];
    int num3 = (int) raw[num1 + 5];
    int int32_1 = (int) BinaryPrimitives.ReadUInt16LittleEndian(new ReadOnlySpan<byte>(raw, num1 + 6, 2));
    return FSharpOption<Tuple<byte, int, int>>.Some(new Tuple<byte, int, int>(num2, num3, int32_1));
  }

  /// <summary>
  /// Scans raw from the start for markers and records each non-blank string whose preceding header
  /// passes TryReadRecordHeader. Records are (16-bit field, offset-5 byte, offset-1 byte, symbol),
  /// and bry turns them into IL only when at least one was found.
  /// </summary>
  internal static FSharpList<IlInstruction> decodeSyntheticProgramData(
    byte[] raw,
    Dictionary<string, NormalizedTag> tagBySymbol)
  {
    List<IlInstruction> ilInstructionList = new List<IlInstruction>();
    List<Tuple<int, int, byte, string>> tupleList = new List<Tuple<int, int, byte, string>>();
    int num1 = 0;
    while (num1 >= 0 && num1 < raw.Length)
    {
      // A negative result means no further marker, and setting the cursor to -1 ends the loop.
      int num2 = XgwxDirectParser.findMarkerRange(raw, num1, raw.Length);
      if (num2 < 0)
        num1 = -1;
      else if (!(XgwxDirectParser.readCArchiveUnicodeStringBounded(raw, num2, raw.Length) is FSharpOption<Tuple<string, int>> noneValueIfNone1))
      {
        // When no string can be read at the marker, scanning resumes 3 bytes past it.
        num1 = num2 + 3;
      }
      else
      {
        FSharpOption<Tuple<string, int>> fsharpOption = noneValueIfNone1;
        string str = fsharpOption.Value.Item1;
        int item2 = fsharpOption.Value.Item2;
        // Markers closer than 15 bytes to the start cannot have a full header before them, so they
        // are skipped without a header check, but their strings are still consumed.
        FSharpOption<Tuple<byte, int, int>> noneValueIfNone2 = (num2 >= 15 ? XgwxDirectParser.TryReadRecordHeader(raw, num2, null) : null);
        if (noneValueIfNone2 != null)
        {
          FSharpOption<Tuple<byte, int, int>> fsharpOption1 = noneValueIfNone2;
          if (!string.IsNullOrWhiteSpace(str))
          {
            int int32 = fsharpOption1.Value.Item3;
            byte letter = fsharpOption1.Value.Item1;
            int item1 = fsharpOption1.Value.Item2;
            NormalizedTag? xtag;
            // A symbol known in tagBySymbol is recorded with its originalSymbol; an unknown one is
            // recorded trimmed.
            string str2 = tagBySymbol.TryGetValue(str, out xtag) ? xtag.originalSymbol : str.Trim();
            tupleList.Add(new Tuple<int, int, byte, string>(int32, item1, letter, str2));
          }
        }
        // Scanning continues at the end position returned by the string reader, whether or not a
        // record was kept.
        num1 = item2;
      }
    }
    if (tupleList.Count > 0)
      XgwxDirectParser.bry(ilInstructionList, tupleList, null);
    return SeqModule.ToList<IlInstruction>((IEnumerable<IlInstruction>) ilInstructionList);
  }

  /// <summary>
  /// Expands each item with flattenAndCond and concatenates the results. Any element accepted by a
  /// CoilConditionMatcher built from AlwaysFalse makes the whole result AlwaysFalse.
  /// </summary>
  internal static CoilCondition SimplifyAndCondition(
    FSharpFunc<CoilCondition, FSharpList<CoilCondition>> flattenAndCond,
    FSharpList<CoilCondition> items)
  {
    FSharpList<CoilCondition> xs = ListModule.Collect<CoilCondition, CoilCondition>(flattenAndCond, items);
    CoilCondition alwaysFalse = CoilCondition.AlwaysFalse;
    if (ListModule.Exists<CoilCondition>((FSharpFunc<CoilCondition, bool>) new XgwxDirectParser.CoilConditionMatcher(alwaysFalse), xs))
      return CoilCondition.AlwaysFalse;
    // Duplicates are removed, keeping first occurrences in order. If flattenAndCond splits And
    // nodes, then [A; And[A;B]] gives [A;A;B], which becomes [A;B] and returns And[A;B].
    FSharpList<CoilCondition> list = ListModule.Distinct<CoilCondition>(xs);
    // An empty list yields AlwaysTrue, and a single item is returned unwrapped rather than as a
    // one-element And.
    if (list.TailOrNull == (FSharpList<CoilCondition>) null)
      return CoilCondition.AlwaysTrue;
    FSharpList<CoilCondition> fsharpList = list;
    if (fsharpList.TailOrNull.TailOrNull == (FSharpList<CoilCondition>) null)
      return fsharpList.HeadOrDefault;
    FSharpList<CoilCondition> items1 = list;
    return CoilCondition.NewAnd(ArrayModule.OfList<CoilCondition>(items1));
  }
}
