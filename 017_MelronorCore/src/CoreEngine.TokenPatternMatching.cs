/*
 * Recognizes the token shapes of guarded signal statements (output, input, contact, action,
 * sensing) and reports a fixable comparison-operator mistake in input lines, alongside helpers for
 * call-like keyword checks, owner-identity capture and implicit-multiply operands. The small
 * matchers share an FSharpRef<int> cursor: each tests the token at the cursor and moves it forward
 * only on success. Compound matchers chain them with short-circuit && and never rewind, so a
 * failed chain can leave the cursor partly advanced. parseGuardedSignalLine picks a grammar by
 * keyword and returns whether the whole body was consumed, plus the token where matching stopped.
 * The input diagnostics swap the bad operator for the good one, reparse through
 * parseGuardedSignalLine, and report only when that corrected line matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  public static partial class CoreEngine
  {
    /// <summary>
    /// Needs at least two tokens from startIdx. The second token's dup must pass dff, be "reuse" or
    /// be "{". A "properties {" pair is decided here by the third token alone. Every other accepted
    /// pair, including a "{" after any word but "properties", is handed to dfg.
    /// </summary>
    internal static bool callLikeKeywordAt(CoreEngine.Tok[] toks, global::Microsoft.FSharp.Collections.FSharpSet<string> callGuardStartKeywords, int startIdx)
    {
      if (startIdx + 1 >= toks.Length)
      {
        return false;
      }
      string d = toks[startIdx].dup;
      string d2 = toks[startIdx + 1].dup;
      if (!dff(d2) && !string.Equals(d2, "reuse"))
      {
        if (!string.Equals(d2, "{"))
        {
          return false;
        }
      }
      if (string.Equals(d2, "{") && string.Equals(d, "properties"))
      {
        // "properties {" at the very end of the array has no third token to test, so it is
        // rejected rather than indexed past the end.
        if (startIdx + 2 < toks.Length)
        {
          return SetModule.Contains<string>(toks[startIdx + 2].dup, callGuardStartKeywords);
        }
        return false;
      }
      return dfg(toks, startIdx, null);
    }

    /// <summary>
    /// Compares only the dup text, not the token kind, so a STR token whose dup equals value also
    /// matches. The cursor moves by exactly one token on a match and stays put otherwise.
    /// </summary>
    internal static bool matchOp(CoreEngine.Tok[] body, FSharpRef<int> index, string value)
    {
      if (index.contents < body.Length && string.Equals(body[index.contents].dup, value))
      {
        index.contents = index.contents + 1;
        return true;
      }
      return false;
    }

    /// <summary>
    /// General form of matchOp. The predicate sees the whole Tok, and the cursor advances one step
    /// only when it returns true.
    /// </summary>
    internal static bool matchToken(CoreEngine.Tok[] body, FSharpRef<int> index, FSharpFunc<CoreEngine.Tok, bool> predicate)
    {
      if (index.contents < body.Length && predicate.Invoke(body[index.contents]))
      {
        index.contents += 1;
        return true;
      }
      return false;
    }

    internal static bool matchWorkCoord(bool allowWorkCoords, FSharpSet<string> boundCoords, CoreEngine.Tok[] body, FSharpRef<int> index, Unit unitVar0)
    {
      return matchToken(body, index, new CoreEngine.WorkCoordTokenPredicate(allowWorkCoords, boundCoords));
    }

    /// <summary>
    /// String literals (duo "STR") and the words true and false are taken here as one-token values.
    /// Everything else is left to matchCoordValue with the same work-coordinate settings.
    /// </summary>
    internal static bool matchBoundedCoord(bool allowWorkCoords, FSharpSet<string> boundCoords, CoreEngine.Tok[] body, FSharpRef<int> index, Unit unitVar0)
    {
      if (index.contents < body.Length && (string.Equals(body[index.contents].duo, "STR") || string.Equals(body[index.contents].dup, "true") || string.Equals(body[index.contents].dup, "false")))
      {
        index.contents = index.contents + 1;
        return true;
      }
      return matchCoordValue(allowWorkCoords, boundCoords, body, index, null);
    }

    /// <summary>
    /// Never fails when required is false, so it works as an optional trailing name. The cursor
    /// moves only if a name token was actually consumed.
    /// </summary>
    internal static bool matchOptionalSignalName(CoreEngine.Tok[] body, FSharpRef<int> index, bool required)
    {
      if (matchToken(body, index, CoreEngine.SignalNameTokenPredicate.Instance))
      {
        return true;
      }
      return !(required);
    }

    /// <summary>
    /// The "at" part is optional: a lone typed scalar token succeeds with only that token consumed.
    /// Once "at" has been consumed, an address string must follow, or the whole match fails with
    /// the cursor already past "at".
    /// </summary>
    internal static bool matchQuotedTypedAddress(FSharpSet<string> ioScalarTypes, CoreEngine.Tok[] body, FSharpRef<int> index, Unit unitVar0)
    {
      if (matchToken(body, index, new CoreEngine.TypedScalarTokenPredicate(ioScalarTypes)))
      {
        if (matchOp(body, index, "at"))
        {
        }
        else
        {
          return true;
        }
        return matchToken(body, index, CoreEngine.AddressStringTokenPredicate.Instance);
      }
      return false;
    }

    /// <summary>
    /// Accepts either a two-value range "[a, b]" or a brace list "{v1, v2, ...}" with at least one
    /// bounded value. In the list, the loop stops at the first element that fails, and the closing
    /// "}" is checked only if every element matched. Any other opening token fails without moving
    /// the cursor.
    /// </summary>
    internal static bool matchSendValueTail(bool allowWorkCoords, FSharpSet<string> boundCoords, CoreEngine.Tok[] body, FSharpRef<int> index, Unit unitVar0)
    {
      if (matchOp(body, index, "["))
      {
        if (matchCoordValue(allowWorkCoords, boundCoords, body, index, null) && matchOp(body, index, ",") && matchCoordValue(allowWorkCoords, boundCoords, body, index, null))
        {
          return matchOp(body, index, "]");
        }
        return false;
      }
      if (matchOp(body, index, "{"))
      {
        bool b = matchBoundedCoord(allowWorkCoords, boundCoords, body, index, null);
        while (b && matchOp(body, index, ","))
        {
          b = matchBoundedCoord(allowWorkCoords, boundCoords, body, index, null);
        }
        if (b)
        {
          return matchOp(body, index, "}");
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// True when dup at i is "&lt;" and at i+1 is "&gt;", and the first token's dus and dut equal
    /// the second's duq and dur. Two such tokens are treated as one "&lt;&gt;" written without a
    /// gap.
    /// </summary>
    internal static bool arrowIndexBefore(CoreEngine.Tok[] body, int i)
    {
      if (i + 1 < body.Length && string.Equals(body[i].dup, "<") && string.Equals(body[i + 1].dup, ">") && body[i].dus == body[i + 1].duq)
      {
        return body[i].dut == body[i + 1].dur;
      }
      return false;
    }

    /// <summary>
    /// Walks the F# list one cell at a time. The empty list is the cell whose TailOrNull is null,
    /// so reaching it means value was not found. The comparison is ordinal and case-sensitive.
    /// </summary>
    internal static bool inList2<a>(string value, a e, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<string> fSharpList = xs1;
        FSharpList<string> tailOrNull = fSharpList.TailOrNull;
        string headOrDefault = fSharpList.HeadOrDefault;
        if (string.Equals(value, headOrDefault))
        {
          return true;
        }
        string value2 = value;
        a e2 = e;
        xs1 = tailOrNull;
        e = e2;
        value = value2;
      }
    }

    /// <summary>
    /// Refuses to take a "&lt;" that directly touches a following "&gt;". That way "input ... &lt;
    /// &gt; x" is not accepted as a "&lt;" comparison, and the input diagnostics can report it as
    /// "&lt;&gt;".
    /// </summary>
    internal static bool matchValueTail(CoreEngine.Tok[] body, FSharpRef<int> index, Unit unitVar0)
    {
      if (arrowIndexBefore(body, index.contents))
      {
        return false;
      }
      return matchToken(body, index, CoreEngine.ValueTailTokenPredicate.Instance);
    }

    internal static bool inList3<a>(string value, a e, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<string> fSharpList = xs1;
        FSharpList<string> tailOrNull = fSharpList.TailOrNull;
        string headOrDefault = fSharpList.HeadOrDefault;
        if (string.Equals(value, headOrDefault))
        {
          return true;
        }
        string value2 = value;
        a e2 = e;
        xs1 = tailOrNull;
        e = e2;
        value = value2;
      }
    }

    /// <summary>
    /// Matching starts at body[0] with a fresh cursor. The returned bool is true only when the
    /// chosen grammar matched and consumed every token. An unknown keyword fails at once. The
    /// returned Tok is the first unconsumed token, or keyword itself when the cursor reached the
    /// end, so callers can point at where parsing stopped.
    /// </summary>
    internal static Tuple<bool, CoreEngine.Tok> parseGuardedSignalLine(FSharpSet<string> ioScalarTypes, FSharpRef<string> sourceLanguageVersion, bool allowSymbolicOutput, bool allowWorkCoords, FSharpSet<string> boundCoords, CoreEngine.Tok keyword, CoreEngine.Tok[] body)
    {
      FSharpRef<int> index = new FSharpRef<int>(0);
      string value = keyword.dup;
      bool matched;
      if (string.Equals(value, "output"))
      {
        // With allowSymbolicOutput false, only a typed address can start an output line.
        bool target = matchQuotedTypedAddress(ioScalarTypes, body, index, null) || (allowSymbolicOutput && matchToken(body, index, CoreEngine.SymbolicOutputTokenPredicate.Instance));
        if (target && matchOp(body, index, "="))
        {
          // Every position from the cursor to the end is a candidate. The guard expression ends at
          // the earliest "release" or "safe" keyword, or at the end of the body when neither
          // occurs. Example: "bool at A = x > 1 release 0" with "=" at 4 puts the cursor at 5, and
          // "release" at 8 gives finish 8, so the guard is tokens 5..7.
          FSharpList<int> candidates = ListModule.OfSeq<int>(Enumerable.Range(index.contents, Math.Max(0, body.Length - index.contents)));
          FSharpOption<int> releaseAt = ListModule.TryFind<int>(new CoreEngine.IsReleaseKeywordAt(body), candidates);
          FSharpOption<int> safeAt = ListModule.TryFind<int>(new CoreEngine.IsSafeKeywordAt(body), candidates);
          int finish;
          if (releaseAt != null && safeAt != null)
          {
            finish = Math.Min(releaseAt.Value, safeAt.Value);
          }
          else if (releaseAt != null)
          {
            finish = releaseAt.Value;
          }
          else if (safeAt != null)
          {
            finish = safeAt.Value;
          }
          else
          {
            finish = body.Length;
          }
          // An empty guard, as in "... = release 0", is rejected before any expression parsing.
          if (finish <= index.contents)
          {
            matched = false;
          }
          else
          {
            bool guardOk;
            // Under "ds2/v2" the guard slice is converted and parsed as a full expression. A
            // Bounds problem still counts as acceptable, and so does a Type problem whose message
            // mentions Float32. Any other problem fails the line.
            if (string.Equals(sourceLanguageVersion.contents, "ds2/v2"))
            {
              CoreEngine.Tok[] guardToks = body[index.contents..finish];
              GuardExpressions.Token[] array = Array.ConvertAll(guardToks, expressionToken);
              FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> fSharpResult = GuardExpressions.parseTokens(false, array);
              if (fSharpResult.IsError)
              {
                GuardExpressions.Problem errorValue = fSharpResult.ErrorValue;
                GuardExpressions.ProblemKind kind = errorValue.kind;
                GuardExpressions.ProblemKind bounds = GuardExpressions.ProblemKind.Bounds;
                if (kind.Equals(bounds, LanguagePrimitives.GenericEqualityComparer))
                {
                  guardOk = true;
                }
                else
                {
                  kind = errorValue.kind;
                  bounds = GuardExpressions.ProblemKind.Type;
                  guardOk = ((!kind.Equals(bounds, LanguagePrimitives.GenericEqualityComparer)) ? false : errorValue.Message.Contains("Float32"));
                }
              }
              else
              {
                guardOk = true;
              }
            }
            else
            {
              // Outside "ds2/v2" the guard must be one bounded value that matchBoundedCoord
              // consumes through to the end of the body.
              guardOk = (matchBoundedCoord(allowWorkCoords, boundCoords, body, index, null) && index.contents == body.Length);
            }
            if (!guardOk)
            {
              matched = false;
            }
            else if (string.Equals(sourceLanguageVersion.contents, "ds2/v2"))
            {
              // The cursor skips the already-checked guard and lands on the boundary keyword. The
              // optional tails are tried as "release <value>" and then "safe <value>", in that
              // order. A "safe" that comes before "release" leaves "release" unconsumed, and the
              // final length check then fails.
              index.contents = finish;
              matched = (matchOp(body, index, "release") ? matchBoundedCoord(allowWorkCoords, boundCoords, body, index, null) : true) && (matchOp(body, index, "safe") ? matchBoundedCoord(allowWorkCoords, boundCoords, body, index, null) : true);
            }
            else
            {
              matched = true;
            }
          }
        }
        else
        {
          matched = false;
        }
      }
      else if (string.Equals(value, "input"))
      {
        // An input line is a typed address followed either by "in" with a range or brace list, or
        // by a single value-tail token and then one bounded value.
        if (matchQuotedTypedAddress(ioScalarTypes, body, index, null))
        {
          if (matchOp(body, index, "in"))
          {
            matched = matchSendValueTail(allowWorkCoords, boundCoords, body, index, null);
          }
          else if (matchValueTail(body, index, null))
          {
            matched = matchBoundedCoord(allowWorkCoords, boundCoords, body, index, null);
          }
          else
          {
            matched = false;
          }
        }
        else
        {
          matched = false;
        }
      }
      else if (string.Equals(value, "contact"))
      {
        matched = matchToken(body, index, CoreEngine.BarePortTokenPredicate.Instance);
      }
      else if (string.Equals(value, "action"))
      {
        // "normal" and "pulse" take an optional signal name. "latch" must stand alone, because any
        // name after it is left unconsumed and fails the length check.
        matched = (matchOp(body, index, "normal") || matchOp(body, index, "pulse")) ? matchOptionalSignalName(body, index, false) : matchOp(body, index, "latch");
      }
      else if (string.Equals(value, "sensing"))
      {
        // Same as action, except "virtual" replaces "pulse" and "latch" requires a signal name.
        matched = (matchOp(body, index, "normal") || matchOp(body, index, "virtual")) ? matchOptionalSignalName(body, index, false) : (matchOp(body, index, "latch") && matchOptionalSignalName(body, index, true));
      }
      else
      {
        matched = false;
      }
      // A grammar match that stops early still counts as a failure. For example, "contact P extra"
      // consumes only P, so item2 is false and item3 is the "extra" token.
      bool item2 = matched && index.contents == body.Length;
      CoreEngine.Tok item3 = (index.contents < body.Length) ? body[index.contents] : keyword;
      return new Tuple<bool, CoreEngine.Tok>(item2, item3);
    }

    /// <summary>
    /// Returns the operator token, the bad text, the replacement "!=" and the index just past the
    /// bad operator, or None when opTok is neither form of "&lt;&gt;". For a split "&lt;" "&gt;"
    /// pair, the returned token keeps the "&lt;" token's duo, dup, duq and dur but takes dus and
    /// dut from "&gt;". Its span then covers both characters, and the next index is opIdx + 2.
    /// </summary>
    internal static FSharpOption<Tuple<CoreEngine.Tok, string, string, int>> inputComparisonFixup(CoreEngine.Tok[] body, int opIdx, CoreEngine.Tok opTok, Unit unitVar)
    {
      if (string.Equals(opTok.dup, "<>"))
      {
        return FSharpOption<Tuple<CoreEngine.Tok, string, string, int>>.Some(new Tuple<CoreEngine.Tok, string, string, int>(opTok, "<>", "!=", opIdx + 1));
      }
      if (opIdx + 1 < body.Length && string.Equals(opTok.dup, "<") && string.Equals(body[opIdx + 1].dup, ">") && opTok.dus == body[opIdx + 1].duq && opTok.dut == body[opIdx + 1].dur)
      {
        CoreEngine.Tok tok = body[opIdx + 1];
        return FSharpOption<Tuple<CoreEngine.Tok, string, string, int>>.Some(new Tuple<CoreEngine.Tok, string, string, int>(new CoreEngine.Tok(opTok.duo, opTok.dup, opTok.duq, opTok.dur, tok.dus, tok.dut), "<>", "!=", opIdx + 2));
      }
      return null;
    }

    /// <summary>
    /// badOpOpt must be Some, since its Value is read without a check. A diagnostic is produced
    /// only when the body parses as a complete input line after the fix. Lines that are wrong in
    /// other ways get nothing here.
    /// </summary>
    internal static FSharpOption<Diagnostic> inputComparisonFixupDiagnostic(string[] sourceLines, FSharpSet<string> ioScalarTypes, string path, string ownerLabel, bool allowWorkCoords, FSharpSet<string> boundCoords, CoreEngine.Tok[] body, int opIdx, FSharpOption<Tuple<CoreEngine.Tok, string, string, int>> badOpOpt, FSharpRef<string> sourceLanguageVersion, Unit unitVar)
    {
      int nextIdx = badOpOpt.Value.Item4;
      string badOp = badOpOpt.Value.Item2;
      CoreEngine.Tok opTok = badOpOpt.Value.Item1;
      string goodOp = badOpOpt.Value.Item3;
      // The corrected body is the prefix before opIdx, one token carrying goodOp, and the rest
      // from nextIdx on. This collapses a two-token "<" ">" into a single "!=". Example: "int32 at
      // S <> 0" with opIdx 3 and nextIdx 4 becomes "int32 at S != 0".
      CoreEngine.Tok[] rest = (nextIdx < body.Length) ? body[Math.Max(nextIdx, 0)..] : Array.Empty<CoreEngine.Tok>();
      CoreEngine.Tok[] prefix = body[..Math.Clamp(opIdx, 0, body.Length)];
      CoreEngine.Tok[] fixedBody = ArrayModule.Concat<CoreEngine.Tok>(new CoreEngine.Tok[][] { prefix, new CoreEngine.Tok[] { new CoreEngine.Tok(opTok.duo, goodOp, opTok.duq, opTok.dur, opTok.dus, opTok.dut) }, rest });
      // A synthetic "input" keyword is built so parseGuardedSignalLine chooses the input grammar.
      // Its position is copied from the operator.
      CoreEngine.Tok keyword = new CoreEngine.Tok("IDENT", "input", opTok.duq, opTok.dur, opTok.dus, opTok.dut);
      Tuple<bool, CoreEngine.Tok> tuple = parseGuardedSignalLine(ioScalarTypes, sourceLanguageVersion, false, allowWorkCoords, boundCoords, keyword, fixedBody);
      if (tuple.Item1)
      {
        Tuple<string, string> repair = repairForToken(sourceLineAt(sourceLines, opTok.duq), opTok.dur, badOp, goodOp);
        string repaired = repair.Item2;
        string original = repair.Item1;
        // The repair sentence is added only when repairForToken found source text and the
        // replacement actually changes it. Otherwise the message ends at the operator explanation.
        string data = (!string.Equals(original, "") && !string.Equals(original, repaired)) ? (" " + repairSentence(opTok.duq, original, repaired)) : "";
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> messageFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("Invalid 'input' comparison operator '%s' inside %s; 'input' statements require '==' or '!=' (or '<', '<=', '>', '>=').%s"));
        string message = FSharpFunc<string, string>.InvokeFast<string, string>(messageFormat, badOp, ownerLabel, data);
        FSharpFunc<string, FSharpFunc<string, string>> hintFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("물리 input 문장의 비교 연산자는 '%s' 대신 '%s' 를 쓴다(예: 'input bool at \"%%IX0.0.0\" == true;', 'input int32 at \"%%IW0\" != 0;')."));
        string hint = FSharpFunc<string, string>.InvokeFast<string>(hintFormat, badOp, goodOp);
        return FSharpOption<Diagnostic>.Some(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", path, opTok.duq, opTok.dur, opTok.dus, opTok.dut, message, hint));
      }
      return null;
    }

    internal static FSharpOption<Diagnostic> inputComparisonDiagnostic(string[] sourceLines, FSharpSet<string> ioScalarTypes, FSharpRef<string> sourceLanguageVersion, string path, string ownerLabel, bool allowWorkCoords, FSharpSet<string> boundCoords, CoreEngine.Tok[] body)
    {
      // Only bodies whose first token is an I/O scalar type are checked. The operator is expected
      // at index 3 after "type at STR" and at index 1 otherwise. Example: "bool at S = true" puts
      // opIdx at 3, and the "=" there becomes a candidate fix to "==".
      if (body.Length > 0 && SetModule.Contains<string>(body[0].dup, ioScalarTypes))
      {
        int opIdx = (body.Length >= 3 && string.Equals(body[1].dup, "at") && string.Equals(body[2].duo, "STR")) ? 3 : 1;
        FSharpOption<Tuple<CoreEngine.Tok, string, string, int>> badOpOpt;
        if (opIdx < body.Length)
        {
          CoreEngine.Tok tok = body[opIdx];
          if (string.Equals(tok.dup, "="))
          {
            badOpOpt = new FSharpOption<Tuple<CoreEngine.Tok, string, string, int>>(new Tuple<CoreEngine.Tok, string, string, int>(tok, "=", "==", opIdx + 1));
          }
          else
          {
            badOpOpt = inputComparisonFixup(body, opIdx, tok, null);
          }
        }
        else
        {
          badOpOpt = null;
        }
        if (badOpOpt != null)
        {
          return inputComparisonFixupDiagnostic(sourceLines, ioScalarTypes, path, ownerLabel, allowWorkCoords, boundCoords, body, opIdx, badOpOpt, sourceLanguageVersion, null);
        }
        return null;
      }
      return null;
    }

    /// <summary>
    /// The first identity recorded under a key stays in the dictionary. A later call with the same
    /// key and an equal tuple changes nothing. One with a different tuple adds an issue, with a
    /// span only when a name token was given, and does not replace the entry.
    /// </summary>
    internal static void recordCapturedCallOwnerIdentity(int[] originalStarts, List<CallCaptureIssue> callCaptureIssues, Dictionary<string, Tuple<string, string, FSharpOption<string>, string>> capturedOwnerIdentities, string projName, string sysName, FSharpOption<string> flowOpt, FSharpOption<CoreEngine.Tok> nameToken, string wName, Unit unitVar)
    {
      // The owner key is the qualified work path; two different owners that print the same path collide.
      string uiKey = flowOpt == null ? $"{projName}.{sysName}.{wName}" : $"{projName}.{sysName}.{flowOpt.Value}.{wName}";
      Tuple<string, string, FSharpOption<string>, string> value = new Tuple<string, string, FSharpOption<string>, string>(projName, sysName, flowOpt, wName);
      Tuple<string, string, FSharpOption<string>, string> existing;
      if (capturedOwnerIdentities.TryGetValue(uiKey, out existing))
      {
        Tuple<string, string, FSharpOption<string>, string> val = existing;
        string item = val.Item1;
        string item2 = val.Item2;
        FSharpOption<string> item3 = val.Item3;
        string item4 = val.Item4;
        if (string.Equals(item, projName) && string.Equals(item2, sysName) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericEqualityComparer, item3, flowOpt) && string.Equals(item4, wName))
        {
          return;
        }
        FSharpOption<CallSourceSpan> sourceSpan;
        if (nameToken != null)
        {
          CoreEngine.Tok value2 = nameToken.Value;
          sourceSpan = new FSharpOption<CallSourceSpan>(tokenSpan(originalStarts, value2, value2));
        }
        else
        {
          sourceSpan = null;
        }
        FSharpOption<CallSourceSpan> sourceSpan2 = sourceSpan;
        callCaptureIssues.Add(new CallCaptureIssue("CALL_STRUCTURE_AMBIGUOUS_OWNER_IDENTITY_UNSUPPORTED", "Distinct lexical Work owners share the same legacy Work UID; CB-00 cannot assign unambiguous source identity.", sourceSpan2));
      }
      else
      {
        capturedOwnerIdentities[uiKey] = value;
      }
    }

    internal static bool inList<a>(string value, a e, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<string> fSharpList = xs1;
        FSharpList<string> tailOrNull = fSharpList.TailOrNull;
        string headOrDefault = fSharpList.HeadOrDefault;
        if (string.Equals(value, headOrDefault))
        {
          return true;
        }
        string value2 = value;
        a e2 = e;
        xs1 = tailOrNull;
        e = e2;
        value = value2;
      }
    }

    internal static bool inList1<a>(string value, a e, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<string> fSharpList = xs1;
        FSharpList<string> tailOrNull = fSharpList.TailOrNull;
        string headOrDefault = fSharpList.HeadOrDefault;
        if (string.Equals(value, headOrDefault))
        {
          return true;
        }
        string value2 = value;
        a e2 = e;
        xs1 = tailOrNull;
        e = e2;
        value = value2;
      }
    }

    internal static bool inList4<a>(string value, a e, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<string> fSharpList = xs1;
        FSharpList<string> tailOrNull = fSharpList.TailOrNull;
        string headOrDefault = fSharpList.HeadOrDefault;
        if (string.Equals(value, headOrDefault))
        {
          return true;
        }
        string value2 = value;
        a e2 = e;
        xs1 = tailOrNull;
        e = e2;
        value = value2;
      }
    }

    /// <summary>
    /// INT and STR tokens qualify, and so do OP tokens that are ")", "]" or match the
    /// digits-dot-digits text, as in "3.14". Identifiers qualify unless their invariant uppercase
    /// form is AND, OR, NOT or MOD. For example, "mod" becomes "MOD" and is excluded, while "x" is
    /// accepted. All other token kinds return false.
    /// </summary>
    internal static bool tokIsImplicitMultiplyOperand(CoreEngine.Tok tk)
    {
      if (string.Equals(tk.duo, "INT") || string.Equals(tk.duo, "STR"))
      {
        return true;
      }
      if (string.Equals(tk.duo, "OP") && (string.Equals(tk.dup, ")") || string.Equals(tk.dup, "]") || Regex.IsMatch(tk.dup, "^\\d+\\.\\d+$")))
      {
        return true;
      }
      if (string.Equals(tk.duo, "IDENT"))
      {
        string x = tk.dup.ToUpperInvariant();
        FSharpList<string> xs = FSharpList<string>.Cons("AND", FSharpList<string>.Cons("OR", FSharpList<string>.Cons("NOT", FSharpList<string>.Cons("MOD", FSharpList<string>.Empty))));
        return !inList4<string>(x, x, xs);
      }
      return false;
    }
  }
}
