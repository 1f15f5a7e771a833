/*
 * Parses the call targets of a Work statement into call bindings and canonical text, and reports
 * diagnostics located on a recorded call. dgm reads either one target or a parenthesized,
 * comma-separated group and hands each target to dgl. dgl advances the shared pos cursor and
 * appends to calls, callKeys, callRanges and callBindings in one step. dgn later takes a call
 * index and turns its stored token range into a diagnostic span. The errors raised here are first
 * added to syntaxDiags; when recoverOnError is false they are then thrown as Ds2SyntaxException,
 * and otherwise parsing continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Returns a copy of toks from first to last inclusive, with first raised to zero and last
    /// lowered to the final token. An inverted span gives an empty array instead of a negative
    /// count. Example: with 5 tokens, (3, 10) yields tokens 3 and 4, and (4, 2) yields none.
    /// </summary>
    private static CoreEngine.Tok[] sliceTokens(CoreEngine.Tok[] toks, int first, int last)
    {
      int start = Math.Max(first, 0);
      int finish = Math.Min(last, toks.Length - 1);
      int count = Math.Max(0, finish - start + 1);
      CoreEngine.Tok[] slice = new CoreEngine.Tok[count];
      Array.Copy(toks, start, slice, 0, count);
      return slice;
    }

    /// <summary>
    /// Parses one call target at pos and registers it. It returns (binding index, reference name,
    /// canonical text, the same canonical text, whether a '{' body followed).
    /// </summary>
    internal static System.Tuple<int, string, string, string, bool> dgl(string source, bool recoverOnError, bool captureCalls, List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, List<CoreEngine.ExpressionOrigin> expressionOrigins, List<CoreEngine.IoAddressOrigin> ioAddressOrigins, Dictionary<System.Tuple<CoreEngine.IoAddressOwner, string>, int> ioAddressOrdinals, List<System.Tuple<System.Tuple<CoreEngine.IoAddressOwner, int>, CoreEngine.Tok[]>> outputExprOrigins, FSharpSet<string> ioScalarTypes, HashSet<System.Tuple<int, int>> invalidStExpressions, int[] originalStarts, List<System.Tuple<int, FSharpOption<int>, int, FSharpOption<int>, string, string, FSharpList<string>, System.Tuple<CoreEngine.Tok[]>>> guardArithmeticOrigins, Dictionary<System.Tuple<int, int>, List<System.Tuple<Diagnostic, string>>> deferredGuardOperators, List<System.Tuple<System.Tuple<System.Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins, List<System.Tuple<string, FSharpList<string>>> systemIndexNames, System.Tuple<int, FSharpOption<int>> scopeKey, int declOrder, string wPath, List<DimensionDecl> dims, List<string> calls, List<CallBindingDecl> callBindings, List<FSharpList<System.Tuple<string, string>>> callKeys, List<System.Tuple<int, int>> callRanges, HashSet<int> explicitCallDeclarations, List<System.Tuple<string, int, int>> references, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<bool> hasGuardDurationSyntaxError, FSharpRef<bool> hasGuardParenRhsSyntaxError, FSharpRef<System.Tuple<string, FSharpOption<string>>> referenceOwner, FSharpRef<bool> hasReuse, FSharpRef<bool> hasBody, FSharpRef<FSharpList<CallMemberSource>> memberSources, FSharpList<string> predTargets, FSharpList<int> predIndices)
    {
      FSharpOption<CoreEngine.Tok> fSharpOption = tryPeekToken(toks, pos, null);
      if (fSharpOption != null)
      {
        FSharpOption<CoreEngine.Tok> fSharpOption2 = fSharpOption;
        CoreEngine.Tok value = fSharpOption2.Value;
        // A leading 'call' is singled out only when a known name other than 'reuse' follows it. It
        // is reported as DS2-E001 with a suggested repair and then consumed, so the target after
        // it still parses normally.
        if (string.Equals(value.duo, "IDENT") && string.Equals(value.dup, "call") && pos.contents + 1 < toks.Length && isKnownNameToken(toks[pos.contents + 1]) && !string.Equals(toks[pos.contents + 1].dup, "reuse"))
        {
          value = fSharpOption2.Value;
          CoreEngine.Tok firstTok = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
          int num = pos.contents;
          // Moves num across '.'-separated known names so that it ends on the last name of the
          // dotted target. Example: with call Cyl . Fwd at positions 0-3, pos is 1 after readToken
          // and num goes from 1 to 3.
          while (num + 2 < toks.Length && string.Equals(toks[num + 1].dup, ".") && isKnownNameToken(toks[num + 2]))
          {
            num += 2;
          }
          string text = sourceLineAt(sourceLines, value.duq);
          // When the target ends on the same line as 'call' and its columns fit that line, both
          // repair texts are cut from the source line, which keeps the original spacing. Otherwise
          // they are rebuilt from token texts, with text3 prefixed by "call ". Columns are used
          // 1-based: dur - 1 is the substring start and dut - dur is its length.
          bool flag = toks[num].duq == value.duq && toks[num].dut - 1 <= text.Length && toks[pos.contents].dur >= 1;
          string text2 = (!flag ? string.Concat(sliceTokens(toks, pos.contents, num).Select(a => a.dup)) : text.Substring(toks[pos.contents].dur - 1, toks[num].dut - toks[pos.contents].dur));
          string text3 = (flag ? text.Substring(value.dur - 1, toks[num].dut - value.dur) : string.Concat("call ", text2));
          System.Tuple<string, string> tuple = repairForToken(text, value.dur, text3, text2);
          string item = tuple.Item1;
          string item2 = tuple.Item2;
          // The message is a fixed explanatory sentence followed by whatever repairSentence builds
          // from the repaired line and the replacement text.
          string text4 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("호출문은 키워드 없이 '장치.api;' 다('call' 은 DS2 키워드가 아니다). %s")).Invoke(repairSentence(value.duq, item, item2));
          syntaxDiags.Add(new Diagnostic("DS2-E001", CoreEngine.defaultSpecCodeFor("DS2-E001"), "error", wPath, value.duq, value.dur, value.dus, value.dut, text4, "Work 본문의 호출은 '실린더.전진;' 또는 순서 사슬 '실린더.전진 > 실린더.후진;' 으로 쓴다."));
          if (!recoverOnError)
          {
            throw new Ds2SyntaxException("DS2-E001", text4);
          }
        }
      }
      // dew reads the reference name and advances pos. num2 and num4 bracket the tokens it
      // consumed as the half-open span [num2, num4), which feeds the key, the canonical text, the
      // reference record and callRanges.
      int num2 = pos.contents;
      string text5 = dew(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null);
      int num4 = pos.contents;
      FSharpList<System.Tuple<string, string>> callKey = callReferenceTokenKey(ArrayModule.ToList<System.Tuple<string, string>>(sliceTokens(toks, num2, num4 - 1).Select(tok => new System.Tuple<string, string>(tok.duo, tok.dup)).ToArray()));
      List<string> quotedParts = new List<string>();
      // Builds the canonical text token by token. Outside '[' ']', IDENT and STR tokens are
      // written bare when they form a valid, non-reserved identifier and are double-quoted
      // otherwise. Tokens inside brackets pass through unchanged. num3 is the bracket depth, and a
      // stray ']' cannot push it below zero. Example: a STR token holding my dev becomes "my dev"
      // with quotes, while a STR holding Cyl becomes bare Cyl.
      int num3 = 0;
      CoreEngine.Tok[] array = sliceTokens(toks, num2, num4 - 1);
      CoreEngine.Tok[] array2 = array;
      for (int i = 0; i < array2.Length; i++)
      {
        CoreEngine.Tok tok2 = array2[i];
        if (string.Equals(tok2.dup, "["))
        {
          num3++;
          quotedParts.Add(tok2.dup);
        }
        else if (string.Equals(tok2.dup, "]"))
        {
          num3 = Math.Max(0, num3 - 1);
          quotedParts.Add(tok2.dup);
        }
        else if (num3 == 0 && (string.Equals(tok2.duo, "IDENT") || string.Equals(tok2.duo, "STR")))
        {
          // Strips the first and last character of a STR token only when it has at least two
          // characters; shorter ones are used as they are.
          string text6 = (string.Equals(tok2.duo, "STR") && tok2.dup.Length >= 2 ? tok2.dup.Substring(1, tok2.dup.Length - 2) : tok2.dup);
          quotedParts.Add((GuardExpressions.isValidUnquotedIdent(text6) && !isReservedKeyword(sourceLanguageVersion.contents, text6)) ? text6 : PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("\"%s\"")).Invoke(text6));
        }
        else
        {
          quotedParts.Add(tok2.dup);
        }
      }
      string text8 = normalizeExprText(quotedParts);
      if (captureCalls)
      {
        // pos still equals num4 here because nothing has been consumed since dew, so the recorded
        // span matches callRanges.
        references.Add(new System.Tuple<string, int, int>(text5, num2, pos.contents));
      }
      bool hasReuse2 = false;
      bool value2 = false;
      // The hasReuse ref is set for either form, hasReuse2 only for 'reuse completed', and value2
      // only for a bare 'reuse'. In recovery mode a bare 'reuse' is still recorded: the binding is
      // marked explicit and the canonical text keeps " reuse". tok3 is the 'reuse' token, which
      // locates the diagnostic.
      if (tryExpectQuiet(toks, pos, "reuse"))
      {
        CoreEngine.Tok tok3 = toks[pos.contents - 1];
        hasReuse.contents = true;
        if (tryExpectQuiet(toks, pos, "completed"))
        {
          hasReuse2 = true;
        }
        else
        {
          value2 = true;
          syntaxDiags.Add(new Diagnostic("DS2-E001", CoreEngine.defaultSpecCodeFor("DS2-E001"), "error", wPath, tok3.duq, tok3.dur, tok3.dus, tok3.dut, "'reuse' modifier in Call statement must be 'reuse completed'", "Use 'reuse completed' or remove bare 'reuse'."));
          if (!recoverOnError)
          {
            throw new Ds2SyntaxException("DS2-E001", "'reuse' modifier in Call statement must be 'reuse completed'");
          }
        }
      }
      FSharpOption<string> item3 = null;
      FSharpOption<string> item4 = null;
      FSharpList<InterlockDecl> item5 = FSharpList<InterlockDecl>.Empty;
      FSharpOption<ActionPolicy> item6 = null;
      FSharpOption<SensingPolicy> item7 = null;
      FSharpOption<string> item8 = null;
      FSharpList<string> rest = FSharpList<string>.Empty;
      FSharpList<string> item9 = FSharpList<string>.Empty;
      bool flag2 = false;
      // A '{' opens a body parsed by dgk, and its results replace the defaults above; without a
      // body the binding keeps empty lists and None fields. The hasBody and memberSources refs are
      // written only in this branch, so without a body they keep whatever earlier targets left in
      // them.
      if (tryExpectQuiet(toks, pos, "{"))
      {
        flag2 = true;
        hasBody.contents = true;
        System.Tuple<FSharpList<string>, FSharpList<CallMemberSource>, FSharpOption<string>, FSharpOption<string>, FSharpList<InterlockDecl>, FSharpOption<ActionPolicy>, FSharpOption<SensingPolicy>, System.Tuple<FSharpOption<string>, FSharpList<string>>> tuple2 = dgk(source, recoverOnError, captureCalls, syntaxDiags, toks, sourceLines, expressionOrigins, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, invalidStExpressions, originalStarts, guardArithmeticOrigins, deferredGuardOperators, systemIndexNames, scopeKey, declOrder, wPath, dims, callBindings, sourceLanguageVersion, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, null);
        FSharpList<string> item10 = tuple2.Item1;
        FSharpList<CallMemberSource> item11 = tuple2.Item2;
        FSharpOption<string> item12 = tuple2.Item3;
        FSharpOption<string> item13 = tuple2.Item4;
        FSharpList<InterlockDecl> item14 = tuple2.Item5;
        FSharpOption<ActionPolicy> item15 = tuple2.Item6;
        FSharpOption<SensingPolicy> item16 = tuple2.Item7;
        System.Tuple<FSharpOption<string>, FSharpList<string>> tuple3 = tuple2.Rest;
        FSharpOption<string> item17 = tuple3.Item1;
        FSharpList<string> item18 = tuple3.Item2;
        item3 = item12;
        memberSources.contents = item11;
        item4 = item13;
        item5 = item14;
        item6 = item15;
        item7 = item16;
        item8 = item17;
        rest = item18;
        item9 = item10;
      }
      // count is the index that the binding appended below receives in callBindings, and it is the
      // value returned as the call's index.
      int count = callBindings.Count;
      calls.Add(text5);
      callKeys.Add(callKey);
      callRanges.Add(new System.Tuple<int, int>(num2, num4));
      // A call with a body or with either reuse form counts as an explicit declaration, keyed by
      // that binding index.
      if (flag2 || hasReuse2 || value2)
      {
        explicitCallDeclarations.Add(count);
      }
      callBindings.Add(new CallBindingDecl(count, text5, predTargets, predIndices, hasReuse2, item3, item4, item5, item6, item7, item8, rest));
      // The canonical text gets the reuse suffix and then the body: member texts joined by spaces
      // inside braces, " { }" for an empty body, and nothing when there is no body. Example:
      // Cyl.Fwd reuse completed with members a and b becomes "Cyl.Fwd reuse completed { a b }".
      string text9 = (hasReuse2 ? " reuse completed" : (value2 ? " reuse" : ""));
      string text10 = ((!item9.IsEmpty) ? PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(" { %s }")).Invoke(string.Join(" ", item9)) : ((!flag2) ? "" : " { }"));
      // The third and fourth items carry the same string.
      return new System.Tuple<int, string, string, string, bool>(count, text5, text8 + text9 + text10, text8 + text9 + text10, flag2);
    }

    /// <summary>
    /// Parses one call endpoint, either a parenthesized group or a single target. It returns
    /// (binding indices, names, canonical text, the same canonical text, body flag, the opening '('
    /// token or None).
    /// </summary>
    internal static System.Tuple<FSharpList<int>, FSharpList<string>, string, string, bool, FSharpOption<CoreEngine.Tok>> dgm(string source, bool recoverOnError, bool captureCalls, List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, List<CoreEngine.ExpressionOrigin> expressionOrigins, List<CoreEngine.IoAddressOrigin> ioAddressOrigins, Dictionary<System.Tuple<CoreEngine.IoAddressOwner, string>, int> ioAddressOrdinals, List<System.Tuple<System.Tuple<CoreEngine.IoAddressOwner, int>, CoreEngine.Tok[]>> outputExprOrigins, FSharpSet<string> ioScalarTypes, HashSet<System.Tuple<int, int>> invalidStExpressions, int[] originalStarts, List<System.Tuple<int, FSharpOption<int>, int, FSharpOption<int>, string, string, FSharpList<string>, System.Tuple<CoreEngine.Tok[]>>> guardArithmeticOrigins, Dictionary<System.Tuple<int, int>, List<System.Tuple<Diagnostic, string>>> deferredGuardOperators, List<System.Tuple<System.Tuple<System.Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins, List<System.Tuple<string, FSharpList<string>>> systemIndexNames, System.Tuple<int, FSharpOption<int>> scopeKey, int declOrder, string wPath, List<DimensionDecl> dims, List<string> calls, List<CallBindingDecl> callBindings, List<FSharpList<System.Tuple<string, string>>> callKeys, List<System.Tuple<int, int>> callRanges, HashSet<int> explicitCallDeclarations, List<System.Tuple<string, int, int>> references, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<bool> hasGuardDurationSyntaxError, FSharpRef<bool> hasGuardParenRhsSyntaxError, FSharpRef<System.Tuple<string, FSharpOption<string>>> referenceOwner, FSharpRef<bool> hasGroup, FSharpRef<bool> hasReuse, FSharpRef<bool> hasBody, FSharpRef<FSharpList<CallMemberSource>> memberSources, FSharpList<string> predTargets, FSharpList<int> predIndices)
    {
      if (tryExpectQuiet(toks, pos, "("))
      {
        // firstTok is the '(' just consumed; it locates the too-few-targets diagnostic and is
        // returned to the caller.
        CoreEngine.Tok firstTok = toks[pos.contents - 1];
        hasGroup.contents = true;
        List<System.Tuple<int, string, string, string, bool>> groupNodes = new List<System.Tuple<int, string, string, string, bool>>();
        bool flag = true;
        // Each pass parses one target and continues only while a ',' follows; the loop also stops
        // at the end of the tokens. A missing ')' is handled by tryExpect under the same
        // recoverOnError setting.
        while (flag && pos.contents < toks.Length)
        {
          groupNodes.Add(CoreEngine.dgl(source, recoverOnError, captureCalls, syntaxDiags, toks, sourceLines, expressionOrigins, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, invalidStExpressions, originalStarts, guardArithmeticOrigins, deferredGuardOperators, referenceOrigins, systemIndexNames, scopeKey, declOrder, wPath, dims, calls, callBindings, callKeys, callRanges, explicitCallDeclarations, references, sourceLanguageVersion, knownNameSources, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, referenceOwner, hasReuse, hasBody, memberSources, predTargets, predIndices));
          flag = tryExpectQuiet(toks, pos, ",");
        }
        CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ")");
        FSharpList<System.Tuple<int, string, string, string, bool>> nodes = SeqModule.ToList<System.Tuple<int, string, string, string, bool>>(groupNodes);
        // A group with fewer than two targets is DS2-E001, including the empty case where '(' is
        // the last token. In recovery mode the short group is still returned.
        if (nodes.Length < 2)
        {
          syntaxDiags.Add(new Diagnostic("DS2-E001", CoreEngine.defaultSpecCodeFor("DS2-E001"), "error", wPath, firstTok.duq, firstTok.dur, firstTok.dus, firstTok.dut, "Parenthesized CallEndpoint group requires at least 2 call targets separated by ',' (e.g. '(A.x, B.y)'); remove '(' ')' for a single call", "Write a single call without parentheses (e.g. 'A.x > B.y;') or group two or more calls '(A.x, B.y)' inside a '>' chain."));
          if (!recoverOnError)
          {
            throw new Ds2SyntaxException("DS2-E001", "Parenthesized CallEndpoint group requires at least 2 call targets separated by ',' (e.g. '(A.x, B.y)'); remove '(' ')' for a single call");
          }
        }
        // The group text joins the members' canonical texts, for example "(A.x, B.y)". The body
        // flag is false for a group even if a member had a body, and the '(' token is returned as
        // Some.
        return new System.Tuple<FSharpList<int>, FSharpList<string>, string, string, bool, FSharpOption<CoreEngine.Tok>>(ListModule.Map<System.Tuple<int, string, string, string, bool>, int>(FSharpFunc<System.Tuple<int, string, string, string, bool>, int>.FromConverter(node => node.Item1), nodes), ListModule.Map<System.Tuple<int, string, string, string, bool>, string>(FSharpFunc<System.Tuple<int, string, string, string, bool>, string>.FromConverter(node => node.Item2), nodes), "(" + string.Join(", ", ListModule.Map<System.Tuple<int, string, string, string, bool>, string>(FSharpFunc<System.Tuple<int, string, string, string, bool>, string>.FromConverter(node => node.Item3), nodes)) + ")", "(" + string.Join(", ", ListModule.Map<System.Tuple<int, string, string, string, bool>, string>(FSharpFunc<System.Tuple<int, string, string, string, bool>, string>.FromConverter(node => node.Item4), nodes)) + ")", false, FSharpOption<CoreEngine.Tok>.Some(firstTok));
      }
      // A single target: dgl's result is wrapped in one-element lists, its body flag passes
      // through, and the token slot is None.
      System.Tuple<int, string, string, string, bool> tuple = dgl(source, recoverOnError, captureCalls, syntaxDiags, toks, sourceLines, expressionOrigins, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, invalidStExpressions, originalStarts, guardArithmeticOrigins, deferredGuardOperators, referenceOrigins, systemIndexNames, scopeKey, declOrder, wPath, dims, calls, callBindings, callKeys, callRanges, explicitCallDeclarations, references, sourceLanguageVersion, knownNameSources, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, referenceOwner, hasReuse, hasBody, memberSources, predTargets, predIndices);
      string item = tuple.Item3;
      string item2 = tuple.Item2;
      string item3 = tuple.Item4;
      int item4 = tuple.Item1;
      return new System.Tuple<FSharpList<int>, FSharpList<string>, string, string, bool, FSharpOption<CoreEngine.Tok>>(FSharpList<int>.Cons(item4, FSharpList<int>.Empty), FSharpList<string>.Cons(item2, FSharpList<string>.Empty), item, item3, tuple.Item5, null);
    }

    /// <summary>
    /// Adds an error diagnostic that spans the tokens of the call at index in callRanges, with a
    /// hint chosen by code. index must be a valid position in callRanges, or the indexer throws.
    /// </summary>
    internal static void dgn(List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string wPath, List<System.Tuple<int, int>> callRanges, FSharpRef<string> sourceLanguageVersion, string code, string specCode, int index, string message)
    {
      System.Tuple<int, int> tuple = callRanges[index];
      int item = tuple.Item1;
      int item2 = tuple.Item2;
      // The stored end is exclusive, so the last token is item2 - 1. Both ends are clamped to the
      // final token, and the end never falls before the start. Example: with 10 tokens, (4, 7)
      // spans tokens 4-6, (12, 15) collapses to token 9, and (5, 5) gives token 5 alone.
      int num = Math.Max(0, Math.Min(item, Enumerable.Count(toks) - 1));
      int num2 = Math.Max(num, Math.Min(item2 - 1, Enumerable.Count(toks) - 1));
      CoreEngine.Tok tok = toks[num];
      CoreEngine.Tok tok2 = toks[num2];
      string text;
      // DS2-E017 and DS2-E018 get fixed hints; any other code takes its hint from recoveryHintFor
      // for the current language version.
      switch (code)
      {
        case "DS2-E017":
          text = "Keep one standalone or body Call execution declaration per API in this Work; relation endpoints may reference it repeatedly.";
          break;

        case "DS2-E018":
          text = "Remove the self edge or break an actual cross-statement Call precedence cycle; changing target duration does not remove a cycle.";
          break;

        default:
          text = CoreEngine.recoveryHintFor(sourceLanguageVersion, code);
          break;
      }
      string hints = text;
      // The span starts at the first token's duq and dur and ends at the last token's dus and dut.
      syntaxDiags.Add(new Diagnostic(code, specCode, "error", wPath, tok.duq, tok.dur, tok2.dus, tok2.dut, message, hints));
    }
}
