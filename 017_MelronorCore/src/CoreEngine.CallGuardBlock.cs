/*
 * Parses the body of a Call guard block from the shared token array, moving the shared cursor
 * `pos` forward until it reaches `}` or the end of the tokens. Each statement is read by its
 * keyword. `when` and `while` expressions go through dgb, `interlock` goes through dge, and the
 * remaining properties are read up to a semicolon and handed to dgj as a token payload. Each
 * accepted statement is rebuilt as normalized text in `calls`. When `captureCalls` is set, the
 * statement's source text and spans are also recorded. Errors are reported into `syntaxDiags`
 * rather than thrown, so parsing continues after a bad statement.
 */
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;

namespace Melronor.Core {
  public static partial class CoreEngine {
    /// <summary>
    /// Returns, in order: the normalized statement texts, the captured member sources, the `when`
    /// and `while` expressions, the interlock declarations, the action and sensing policies, and a
    /// nested pair holding the output transaction target and the unmanaged action output keys.
    /// </summary>
    internal static Tuple<FSharpList<string>, FSharpList<CallMemberSource>, FSharpOption<string>, FSharpOption<string>, FSharpList<InterlockDecl>, FSharpOption<ActionPolicy>, FSharpOption<SensingPolicy>, Tuple<FSharpOption<string>, FSharpList<string>>> dgk(string source, bool recoverOnError, bool captureCalls, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, List<ExpressionOrigin> expressionOrigins, List<IoAddressOrigin> ioAddressOrigins, Dictionary<Tuple<IoAddressOwner, string>, int> ioAddressOrdinals, List<Tuple<Tuple<IoAddressOwner, int>, Tok[]>> outputExprOrigins, FSharpSet<string> ioScalarTypes, HashSet<Tuple<int, int>> invalidStExpressions, int[] originalStarts, List<Tuple<int, FSharpOption<int>, int, FSharpOption<int>, string, string, FSharpList<string>, Tuple<Tok[]>>> guardArithmeticOrigins, Dictionary<Tuple<int, int>, List<Tuple<Diagnostic, string>>> deferredGuardOperators, List<Tuple<string, FSharpList<string>>> systemIndexNames, Tuple<int, FSharpOption<int>> scopeKey, int declOrder, string wPath, List<DimensionDecl> dims, List<CallBindingDecl> callBindings, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, FSharpRef<bool> hasGuardDurationSyntaxError, FSharpRef<bool> hasGuardParenRhsSyntaxError, Unit unitVar0) {
      var calls = new List<string>();
      var callMemberSources = new List<CallMemberSource>();
      FSharpOption<string> whenExpr = null;
      FSharpOption<string> whileExpr = null;
      var interlockDecls = new List<InterlockDecl>();
      // These three references are filled only through dgj, which receives them as arguments, and
      // their final contents go straight into the result.
      var guardActionPolicy = new FSharpRef<FSharpOption<ActionPolicy>>(null);
      var guardSensingPolicy = new FSharpRef<FSharpOption<SensingPolicy>>(null);
      var guardOutputTransactionTarget = new FSharpRef<FSharpOption<string>>(null);
      var unmanagedActionOutputKeys = new List<string>();
      // Tracks which keys have been seen so repeats of single-slot properties can be reported.
      var guardProps = new HashSet<string>();
      var outputRestrictedSingleSlots = new HashSet<string>(StringComparer.Ordinal);
      // The eight keys accepted inside the block; any other leading token is reported as DS2-E001.
      var singleSlotProps = new FSharpSet<string>(FSharpList<string>.Cons("when", FSharpList<string>.Cons("while", FSharpList<string>.Cons("interlock", FSharpList<string>.Cons("output", FSharpList<string>.Cons("input", FSharpList<string>.Cons("contact", FSharpList<string>.Cons("action", FSharpList<string>.Cons("sensing", FSharpList<string>.Empty)))))))));
      var innerIndex = tryPeekToken(toks, pos, null);
      // An empty block such as `{ }` is reported, but the loop below still runs, so the closing
      // brace is handled in the normal way.
      if (innerIndex != null && String.Equals(innerIndex.Value.dup, "}", StringComparison.Ordinal)) {
        addError(recoverOnError, syntaxDiags, wPath, "DS2-E001", OptionModule.GetValue(tryPeekToken(toks, pos, null)), "Call guard block must contain at least one CallGuardStmt");
      }
      // The loop stops when `}` is matched or the cursor runs past the tokens, so an unterminated
      // block ends at the end of the input instead of looping forever.
      while (!tryExpectQuiet(toks, pos, "}") && pos.contents < toks.Length) {
        // Remembered so the span capture below can tell whether this statement consumed any
        // tokens.
        var startPos = pos.contents;
        var dupCheck = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
        var key = dupCheck.dup;
        if (!(singleSlotProps.Contains(key))) {
          addError(recoverOnError, syntaxDiags, wPath, "DS2-E001", dupCheck, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Unexpected '%s' inside Call guard block; only CallGuardStmt properties are allowed")).Invoke(dupCheck.dup));
          dev(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
        }
        else {
          // `output`, `input` and `interlock` may appear any number of times and skip the
          // duplicate check. A repeated `when`, `while`, `contact`, `action` or `sensing` gets
          // DS2-E003 but is still parsed, and a later `when` or `while` replaces the stored
          // expression.
          if (!(String.Equals(dupCheck.dup, "output", StringComparison.Ordinal) || String.Equals(dupCheck.dup, "input", StringComparison.Ordinal) || String.Equals(dupCheck.dup, "interlock", StringComparison.Ordinal)) && !(guardProps.Add(dupCheck.dup))) {
            addError(recoverOnError, syntaxDiags, wPath, "DS2-E003", dupCheck, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Duplicate single-slot property '%s' in Call guard block")).Invoke(dupCheck.dup));
          }
          string utf8str;
          if (String.Equals(dupCheck.dup, "when", StringComparison.Ordinal) || String.Equals(dupCheck.dup, "while", StringComparison.Ordinal)) {
            // The current number of call bindings is passed along with the property name.
            utf8str = dgb(recoverOnError, syntaxDiags, toks, sourceLines, expressionOrigins, invalidStExpressions, guardArithmeticOrigins, deferredGuardOperators, systemIndexNames, scopeKey, declOrder, wPath, dims, sourceLanguageVersion, pos, hasGuardDurationSyntaxError, hasGuardParenRhsSyntaxError, dupCheck.dup, Microsoft.FSharp.Core.FSharpOption<int>.Some(callBindings.Count));
            if (String.Equals(dupCheck.dup, "when", StringComparison.Ordinal)) {
              whenExpr = FSharpOption<string>.Some(utf8str);
            }
            else {
              whileExpr = FSharpOption<string>.Some(utf8str);
            }
            // For example, `when` with expression `x > 0` is stored as `when x > 0;`.
            calls.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s %s;")), dupCheck.dup, utf8str));
          }
          else {
            if (String.Equals(dupCheck.dup, "interlock", StringComparison.Ordinal)) {
              var brace = dge(recoverOnError, syntaxDiags, toks, sourceLines, expressionOrigins, invalidStExpressions, systemIndexNames, scopeKey, declOrder, wPath, dims, sourceLanguageVersion, pos, dupCheck, FSharpOption<int>.Some(callBindings.Count), interlockDecls.Count);
              // When dge yields no declaration, nothing is added to either `interlockDecls` or
              // `calls` for this statement.
              if (brace != null) {
                var braceSomeVar = brace.Value;
                interlockDecls.Add(braceSomeVar);
                FSharpOption<string> timeout = braceSomeVar.ReasonOpt;
                string timeoutSuffix;
                // If the declaration has a `ReasonOpt`, it is appended as an encoded string
                // literal after a space. For expression `A` and reason `r` the stored text is
                // `interlock A` followed by the encoded `r` and `;`, and without a reason it is
                // `interlock A;`.
                if (timeout != null) {
                  timeoutSuffix = String.Concat(" ", encodeDs2StringLiteral(timeout.Value));
                }
                else {
                  timeoutSuffix = "";
                }
                string utf8str_1 = timeoutSuffix;
                calls.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("interlock %s%s;")), braceSomeVar.Expr, utf8str_1));
              }
            }
            else {
              // Marks the first payload token so that the tokens consumed by the parse can be
              // sliced out afterwards.
              var beforeProp = pos.contents;
              utf8str = parseUntilSemicolonOrBrace(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, null);
              // extract payload tokens (strip trailing ';')
              var payloadEnd = ((pos.contents > beforeProp && String.Equals(toks[pos.contents - 1].dup, ";", StringComparison.Ordinal)) ? (pos.contents - 2) : (pos.contents - 1));
              Tok[] payload;
              if (payloadEnd < beforeProp) {
                payload = Array.Empty<Tok>();
              }
              else {
                var sliceStart = Math.Max(beforeProp, 0);
                // The end is clamped to the array bounds so the copy stays within `toks`.
                var sliceEnd = Math.Min(payloadEnd, toks.Length - 1);
                payload = new Tok[Math.Max(sliceEnd - sliceStart + 1, 0)];
                Array.Copy(toks, sliceStart, payload, 0, payload.Length);
              }
              dgj(recoverOnError, syntaxDiags, sourceLines, ioAddressOrigins, ioAddressOrdinals, outputExprOrigins, ioScalarTypes, scopeKey, declOrder, wPath, callBindings, unmanagedActionOutputKeys, outputRestrictedSingleSlots, sourceLanguageVersion, guardActionPolicy, guardSensingPolicy, guardOutputTransactionTarget, dupCheck, payload);
              // The text stored here is the one returned by the parse, not a text rebuilt from the
              // payload slice.
              calls.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s %s;")), dupCheck.dup, utf8str));
            }
          }
          // Spans are captured only when the statement consumed at least one token and ended on
          // `;`. A statement cut short by `}` or by the end of the tokens gets no entry in
          // `callMemberSources`.
          if (captureCalls && pos.contents > startPos && String.Equals(toks[pos.contents - 1].dup, ";", StringComparison.Ordinal)) {
            var semicolonTok = toks[pos.contents - 1];

            tokenSpan(originalStarts, dupCheck, semicolonTok);
            // Each offset is `originalStarts` at index `dus - 1` (or `duq - 1`) plus `dut - 1` (or
            // `dur - 1`). For example, with `dus` 3, `dut` 5 and `originalStarts[2]` equal to 40,
            // the start offset is 44.
            var fullSpan = new CallSourceSpan(originalStarts[dupCheck.dus - 1] + dupCheck.dut - 1, originalStarts[semicolonTok.duq - 1] + semicolonTok.dur - 1, dupCheck.dus, dupCheck.dut, semicolonTok.duq, semicolonTok.dur);

            // `propSpan` is built from the token range from `startPos` to the current cursor,
            // while `fullSpan` is built from the key token and the semicolon token. Each span's
            // text is taken from `source` through ddq.
            var propSpan = tokenRangeSpan(toks, originalStarts, startPos, pos.contents);
            callMemberSources.Add(new CallMemberSource(dupCheck.dup, ddq(source, propSpan), ddq(source, fullSpan), propSpan, fullSpan));
          }
        }
      }
      // The lists are converted to immutable F# lists in the order in which the statements
      // appeared.
      return new Tuple<FSharpList<string>, FSharpList<CallMemberSource>, FSharpOption<string>, FSharpOption<string>, FSharpList<InterlockDecl>, FSharpOption<ActionPolicy>, FSharpOption<SensingPolicy>, Tuple<FSharpOption<string>, FSharpList<string>>>(SeqModule.ToList<string>((IEnumerable<string>)calls), SeqModule.ToList<CallMemberSource>((IEnumerable<CallMemberSource>)callMemberSources), whenExpr, whileExpr, SeqModule.ToList<InterlockDecl>((IEnumerable<InterlockDecl>)interlockDecls), guardActionPolicy.contents, guardSensingPolicy.contents, new Tuple<FSharpOption<string>, FSharpList<string>>(guardOutputTransactionTarget.contents, SeqModule.ToList<string>((IEnumerable<string>)unmanagedActionOutputKeys)));
    }
  }
}
