/*
 * Resolves IEC-style references to typed global symbols and emits guarded DINT arithmetic for a
 * vendor user function block. ResolveSymbolRef turns a raw reference into a symbol name and scalar
 * kind: "token." fields become product-field globals, and other references are searched by
 * candidate name through the symbol entries and then the works. Several boolean hits are merged
 * into one OR'd symbol, which is cached. EmitNegation picks a trap condition and hands it to
 * EmitMathTrapGuard, which writes the trap and zeroing statements before calling the caller's
 * step-B emitter with the guards it must run under. The methods share usedNames, globals,
 * externalsUsed, mainStmts and the FSharpRef counters, and append to mainStmts in call order, so
 * the emitted statement order follows the order of calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Returns the symbol and kind that rawRef stands for in scope. It may declare globals,
        /// append statements to mainStmts, and add entries to the shared dictionaries and cache as
        /// side effects. If nothing matches, it throws VendorUserFbUnsupportedException.
        /// </summary>
        internal static Tuple<string, ScalarKind> ResolveSymbolRef(
            VendorSymbolPolicy policy,
            ControlProjectIr ir,
            bool isXgiReadable,
            HashSet<string> usedNames,
            List<VendorGlobalSym> globals,
            HashSet<string> externalsUsed,
            List<VendorNetStmt> mainStmts,
            Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName,
            Dictionary<string, string> tokMeasByName,
            HashSet<string> notApplicableOrUnmeasuredFields,
            Dictionary<string, string> tokValSymToMeasSym,
            Dictionary<string, string> wFinishSnap,
            FSharpList<SymRefEntry> allEntries,
            Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache,
            Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField,
            Dictionary<Tuple<string, string>, string> effTokByWorkField,
            FSharpRef<int> nextHmiBoolIdx,
            FSharpRef<int> nextHmiWordIdx,
            FSharpRef<int> scratchIdx,
            FSharpRef<bool> snap16Emitted,
            FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt,
            FSharpRef<bool> useCmdTokenView,
            string scope,
            string rawRef)
        {
            if (rawRef.StartsWith("token.", StringComparison.Ordinal))
            {
                // Drops the six-character "token." prefix, so "token.Weight" gives field "Weight".
                string field = rawRef.Substring(6);
                FSharpOption<string> currentWorkIdOpt = currentTokenWorkIdOpt.contents;
                FSharpOption<string> preferredEffSym = null;
                // While a token work is current, a per-work effective token symbol replaces the
                // plain field symbol. The command-token view is tried first, and only when
                // useCmdTokenView is set.
                if (currentWorkIdOpt != null)
                {
                    string currentWorkId = currentWorkIdOpt.Value;
                    Tuple<string, string> workFieldKey = Tuple.Create(currentWorkId, field);
                    string sym;
                    if (useCmdTokenView.contents && cmdEffTokByWorkField.TryGetValue(workFieldKey, out sym))
                        preferredEffSym = FSharpOption<string>.Some(sym);
                    else if (effTokByWorkField.TryGetValue(workFieldKey, out sym))
                        preferredEffSym = FSharpOption<string>.Some(sym);
                }

                Tuple<ScalarKind, string> knownField;
                // A field resolved before returns its stored kind, with the effective symbol still
                // taking priority over the stored one.
                if (productFieldsByName.TryGetValue(field, out knownField))
                    return Tuple.Create(Operators.DefaultArg(preferredEffSym, knownField.Item2), knownField.Item1);

                string tokExtSym = cleanSlugByPolicy(policy, field);
                // The first use of a field declares a read-only DINT global TOK_<slug>,
                // initialised to 0, for its value.
                string tokValSym =
                    DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "TOK_" + tokExtSym, "DINT", "0", null, "Product Field " + field, true, "RO", "PRODUCT", false);

                // The measured flag's name uses a readable slug compacted to 24 characters in
                // XGI-readable mode, and the policy slug otherwise.
                string tokMeasSym =
                    isXgiReadable ? "TKM_" + compactReadableSlug(24, cleanXgiReadableSlug(field))
                    : "TKM_" + tokExtSym;

                string tokMeas = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, tokMeasSym, "BOOL", "FALSE", null, "Product Field Measured " + field, false, "RO", "PRODUCT", false);
                bool added = notApplicableOrUnmeasuredFields.Add(field);

                // Registering the field here makes later references hit the lookup above. Mapping
                // value symbol to measured symbol lets EmitNegation find the measured gate for
                // this operand.
                productFieldsByName[field] = Tuple.Create(ScalarKind.IntegerKind, tokValSym);
                tokMeasByName[field] = tokMeas;
                tokValSymToMeasSym[tokValSym] = tokMeas;
                return Tuple.Create(Operators.DefaultArg(preferredEffSym, tokValSym), ScalarKind.IntegerKind);
            }

            // Strips bracketed indices, so scope "Line[2].Cell" gives "Line.Cell". Contexts from
            // both forms are searched, indexed ones first.
            string scopeOnly = Regex.Replace(scope, @"\[[^\]]+\]", "");
            FSharpList<string> scoped =
                !string.Equals(scopeOnly, scope, StringComparison.Ordinal)
                    ? ListModule.Append(contexts(scope), contexts(scopeOnly))
                    : contexts(scope);
            // Each scope context is turned into candidate references by RefCandidateBuilder.
            FSharpList<string> contextRefs = ListModule.Collect<string, string>(new TypedPlcIr.RefCandidateBuilder(rawRef), scoped);
            string classRoot = TypedPlcIr.NormalizeReference(rawRef);
            // The raw reference comes first, then its normalized form if that differs. Distinct
            // keeps the first occurrence, so these outrank the context-derived candidates.
            FSharpList<string> leadingRefs =
                !string.Equals(classRoot, rawRef, StringComparison.Ordinal)
                    ? ListModule.OfArray(new[] { rawRef, classRoot })
                    : ListModule.OfArray(new[] { rawRef });
            FSharpList<string> candidates = ListModule.Distinct(ListModule.Append(leadingRefs, contextRefs));

            FSharpOption<SymRefEntry> exactHit;
            // For an undotted reference, entry kinds are tried in a fixed order: "observe" against
            // the scope root, then "work" against the full scope. "variable" against the root
            // follows only when the language version is not "ds2/v2". For scope "Line[2].Cell" the
            // root is "Line[2]" and its unindexed form is "Line".
            if (!rawRef.Contains('.'))
            {
                int dotIdx = scope.IndexOf('.');
                string scopeRootDot = dotIdx > 0 ? scope.Substring(0, dotIdx) : scope;
                string scopeRootDotOnly = Regex.Replace(scopeRootDot, @"\[[^\]]+\]", "");
                exactHit = FindSymRefEntry(allEntries, rawRef, classRoot, "observe", ListModule.OfArray(new[] { scopeRootDot, scopeRootDotOnly }));
                if (exactHit == null)
                    exactHit = FindSymRefEntry(allEntries, rawRef, classRoot, "work", ListModule.OfArray(new[] { scope, scopeOnly }));
                if (exactHit == null && !string.Equals(ir.LanguageVersion, "ds2/v2", StringComparison.Ordinal))
                    exactHit = FindSymRefEntry(allEntries, rawRef, classRoot, "variable", ListModule.OfArray(new[] { scopeRootDot, scopeRootDotOnly }));
            }
            else
            {
                // For a dotted reference, TryPick returns the match for the earliest candidate in
                // list order.
                exactHit = ListModule.TryPick<string, SymRefEntry>(new AllEntriesFirstMatch(allEntries), candidates);
                if (exactHit == null && !string.Equals(ir.LanguageVersion, "ds2/v2", StringComparison.Ordinal))
                    exactHit = ListModule.TryPick<string, SymRefEntry>(new VariableCandidateLookup(allEntries), candidates);
            }

            if (exactHit != null)
            {
                SymRefEntry hit = exactHit.Value;
                return Tuple.Create(hit.Value, hit.Kind);
            }

            // No exact hit, so candidates are reduced to base names and matching entries are
            // collected, keeping one entry per key.
            FSharpList<string> candidateVarRefs = ListModule.Distinct(ListModule.Map<string, string>(RefBaseNameSelector.Instance, candidates));
            FSharpList<SymRefEntry> matchedEntries =
                ListModule.DistinctBy<SymRefEntry, string>(
                    EntryKeySelector.Instance,
                    ListModule.Collect<string, SymRefEntry>(new EntryCollector(ir, allEntries), candidateVarRefs));

            FSharpList<IrWork> matchedWorks;
            // Works are consulted only when no entry matched. Their hits come from the work finish
            // snapshots in wFinishSnap.
            if (matchedEntries.IsEmpty)
            {
                // Unlike the scope stripping above, this pattern also removes empty brackets such
                // as "[]".
                string rawRefOnly = Regex.Replace(rawRef, @"\[[^\]]*\]", "");
                matchedWorks = ListModule.Filter<IrWork>(new WorkRefFilter(rawRef, candidateVarRefs, rawRefOnly), ir.Works);
            }
            else
            {
                matchedWorks = FSharpList<IrWork>.Empty;
            }

            FSharpList<Tuple<string, ScalarKind>> hits =
                !matchedEntries.IsEmpty
                    ? ListModule.Map<SymRefEntry, Tuple<string, ScalarKind>>(EntryKeyKindTupler.Instance, matchedEntries)
                    : ListModule.Map<IrWork, Tuple<string, ScalarKind>>(new FinishSnapshotMapper(wFinishSnap), matchedWorks);

            if (hits.IsEmpty)
                throw new VendorUserFbUnsupportedException($"VENDOR_USERFB_UNRESOLVED_REF: '{rawRef}' in scope '{scope}'");

            // A single hit is returned as is.
            if (hits.Tail.IsEmpty)
                return hits.Head;

            // Several boolean hits, for example one per array element, are ORed into a single
            // OBS_ARR_ symbol. The cache key includes snap16Emitted, so the same hit set resolves
            // again after that flag changes.
            if (hits.Length >= 2 && ListModule.ForAll<Tuple<string, ScalarKind>>(AllBooleanSymbolsCheck.Instance, hits))
            {
                string hitNames = string.Join("|", ListModule.Map<Tuple<string, ScalarKind>, string>(SymbolNameSelector.Instance, hits));
                Tuple<bool, string> cacheKey = Tuple.Create(snap16Emitted.contents, hitNames);
                Tuple<string, ScalarKind> cached;
                if (obsArrCache.TryGetValue(cacheKey, out cached))
                    return cached;

                // The first six characters of the uid keep two different references with similar
                // slugs from colliding on the same symbol name.
                string hash = CoreEngine.computeUid("obs", rawRef + "|" + hitNames).Substring(0, 6);
                string symName = isXgiReadable
                    ? "OBS_ARR_" + cleanXgiReadableSlug(compactReadableSlug(12, rawRef) + "_" + hash)
                    : "OBS_ARR_" + cleanSlugByPolicy(policy, rawRef) + "_" + hash;
                string sym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, symName, "BOOL", "FALSE", null, "Array Observe Union " + rawRef, false, "RO", "OBS_SNAP", false);
                // Folding from VBFalse builds false OR h1 OR h2 ..., which is true when any hit is
                // true.
                VendorBoolTree unionTree =
                    ListModule.Fold<VendorBoolTree, VendorBoolTree>(
                        BoolOrPair.Instance,
                        VendorBoolTree.VBFalse,
                        ListModule.Map<Tuple<string, ScalarKind>, VendorBoolTree>(BoolAtomFactory3.Instance, hits));
                // The OR network is appended to mainStmts now, so the union symbol is computed
                // before the statements that later read it.
                EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, unionTree, sym);
                Tuple<string, ScalarKind> res = Tuple.Create(sym, ScalarKind.BooleanKind);
                obsArrCache[cacheKey] = res;
                return res;
            }

            // When the hits have mixed kinds or are not all boolean, the first hit wins.
            return hits.Head;
        }

        /// <summary>
        /// Uses the round-trip "R" format with invariant culture, so the decimal separator is
        /// always '.'. Integral values gain ".0" to stay REAL literals: 3f gives "3" and then
        /// "3.0", while "1.5" and "1E+10" are returned unchanged.
        /// </summary>
        internal static string FormatRealLiteral(float r)
        {
            string s = r.ToString("R", CultureInfo.InvariantCulture);
            if (s.Contains('.') || s.Contains('E') || s.Contains('e')) return s;
            return s + ".0";
        }

        /// <summary>
        /// Installs a fresh bucket as the active trap bucket while fn runs and returns fn's result
        /// with the bucket's contents. The previous bucket is restored in finally even if fn
        /// throws, so nested captures each see only their own traps.
        /// </summary>
        internal static Tuple<T, FSharpList<string>> CaptureTrapMessages<T>(FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, FSharpFunc<Unit, T> fn)
        {
            FSharpOption<List<string>> prev = activeTrapBucketOpt.contents;
            List<string> bucket = new List<string>();
            activeTrapBucketOpt.contents = FSharpOption<List<string>>.Some(bucket);
            try
            {
                T res = fn.Invoke(null);
                return Tuple.Create(res, SeqModule.ToList(bucket));
            }
            finally
            {
                activeTrapBucketOpt.contents = prev;
            }
        }

        /// <summary>
        /// Invariant-culture parse that accepts an optional sign and surrounding whitespace.
        /// Overflow or non-numeric text yields None instead of throwing.
        /// </summary>
        internal static FSharpOption<int> TryParseIntLiteral(string tok)
        {
            int v = 0;
            if (int.TryParse(tok, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return FSharpOption<int>.Some(v);
            return null;
        }

        /// <summary>
        /// Merges two optional measured-flag symbols into one gate. Equal symbols are reused
        /// unchanged, and two different ones are ANDed into a new temporary boolean. With only one
        /// present it is returned, and with neither the result is None.
        /// </summary>
        internal static FSharpOption<string> CombineMeasuredGate(
            VendorSymbolPolicy policy,
            bool isXgiReadable,
            HashSet<string> usedNames,
            List<VendorGlobalSym> globals,
            HashSet<string> externalsUsed,
            List<VendorNetStmt> mainStmts,
            FSharpRef<int> nextHmiBoolIdx,
            FSharpRef<int> nextHmiWordIdx,
            FSharpRef<int> scratchIdx,
            FSharpOption<string> m1,
            FSharpOption<string> m2)
        {
            if (m1 != null && m2 != null)
            {
                string a = m1.Value;
                string b = m2.Value;
                if (string.Equals(a, b, StringComparison.Ordinal)) return FSharpOption<string>.Some(a);
                return FSharpOption<string>.Some(ResolveBoolTreeToSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, (isXgiReadable ? "TOK_MEAS_BOTH" : "TMP_MEAS_BOTH"), "Combined Token Measured Gate", vbAnd(VendorBoolTree.NewVBAtom(true, a), VendorBoolTree.NewVBAtom(true, b))));
            }
            if (m2 != null) return FSharpOption<string>.Some(m2.Value);
            if (m1 != null) return FSharpOption<string>.Some(m1.Value);
            return null;
        }

        /// <summary>
        /// Declares a temporary BOOL named from "CHK_" plus opWord. It emits an unguarded DINT
        /// comparison of lOp and rOp into it and returns the temporary's name.
        /// </summary>
        internal static string EmitComparisonCheck(
            VendorSymbolPolicy policy,
            bool isXgiReadable,
            HashSet<string> usedNames,
            List<VendorGlobalSym> globals,
            HashSet<string> externalsUsed,
            List<VendorNetStmt> mainStmts,
            FSharpRef<int> nextHmiBoolIdx,
            FSharpRef<int> nextHmiWordIdx,
            FSharpRef<int> scratchIdx,
            VendorSysOp2 op,
            string opWord,
            string lOp,
            string rOp)
        {
            string diagSym = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "CHK_" + opWord, "BOOL");
            EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Empty, op, "DINT", lOp, rOp, "BOOL", diagSym);
            return diagSym;
        }

        /// <summary>
        /// Guards one DINT result against a math trap and the token-measured state. It emits
        /// zeroing moves into outSym and then calls emitStepB with the guard list under which the
        /// real operation must run.
        /// </summary>
        internal static void EmitMathTrapGuard(
            VendorSymbolPolicy policy,
            bool isXgiReadable,
            HashSet<string> usedNames,
            List<VendorGlobalSym> globals,
            HashSet<string> externalsUsed,
            List<VendorNetStmt> mainStmts,
            Dictionary<string, string> tokValSymToMeasSym,
            List<VendorBoolTree> b1ImmediateFaultTerms,
            FSharpRef<int> nextHmiBoolIdx,
            FSharpRef<int> nextHmiWordIdx,
            FSharpRef<int> scratchIdx,
            FSharpRef<int> totalMathTrapCount,
            FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt,
            VendorBoolTree rawErrTree,
            FSharpOption<string> measOpt,
            string outSym,
            FSharpFunc<FSharpList<Tuple<bool, string>>, Unit> emitStepB)
        {
            // Records that outSym inherits the operand's measured flag, so later operations on
            // outSym are gated the same way.
            if (measOpt != null)
                tokValSymToMeasSym[outSym] = measOpt.Value;

            // No trap is possible here. Without a measured flag step B runs unguarded; with one,
            // outSym is zeroed under the opposite flag polarity of the guard that step B receives.
            if (rawErrTree.IsVBFalse)
            {
                if (measOpt != null)
                {
                    string measSym = measOpt.Value;
                    EmitGuardedMove(externalsUsed, mainStmts, ListModule.OfArray(new[] { Tuple.Create(false, measSym) }), "DINT", "0", outSym);
                    emitStepB.Invoke(ListModule.OfArray(new[] { Tuple.Create(true, measSym) }));
                    return;
                }
                emitStepB.Invoke(FSharpList<Tuple<bool, string>>.Empty);
                return;
            }

            // The trap fires only when the operand is measured and the error condition holds.
            VendorBoolTree combinedCondTree =
                measOpt != null
                    ? vbAnd(VendorBoolTree.NewVBAtom(true, measOpt.Value), rawErrTree)
                    : rawErrTree;

            // The counter is bumped before naming, so the first trap symbol is MATH_ERR_1 and each
            // later one gets the next number.
            totalMathTrapCount.contents = totalMathTrapCount.contents + 1;

            string trapSym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "MATH_ERR_" + totalMathTrapCount.contents.ToString(CultureInfo.InvariantCulture), "BOOL", "FALSE", null, "Hardware Math Trap Guard", false, "RO", "INTERNAL", false);

            EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, combinedCondTree, trapSym);

            // The trap symbol goes to RegisterMathTrap together with the fault-term list and the
            // active bucket from CaptureTrapMessages.
            RegisterMathTrap(b1ImmediateFaultTerms, activeTrapBucketOpt, trapSym);

            // outSym is zeroed when the trap bit is set. Step B gets the same bit with the
            // opposite flag, so the zeroing and the real operation are gated by opposite states of
            // that bit.
            EmitGuardedMove(externalsUsed, mainStmts, ListModule.OfArray(new[] { Tuple.Create(true, trapSym) }), "DINT", "0", outSym);

            if (measOpt != null)
            {
                string measSym = measOpt.Value;
                EmitGuardedMove(externalsUsed, mainStmts, ListModule.OfArray(new[] { Tuple.Create(false, measSym) }), "DINT", "0", outSym);
                emitStepB.Invoke(ListModule.OfArray(new[] { Tuple.Create(false, trapSym), Tuple.Create(true, measSym) }));
                return;
            }
            emitStepB.Invoke(ListModule.OfArray(new[] { Tuple.Create(false, trapSym) }));
        }

        /// <summary>
        /// Emits outSym := -opnd for DINT values. Negating the DINT minimum has no DINT result, so
        /// that case is routed through a math trap.
        /// </summary>
        internal static void EmitNegation(
            VendorSymbolPolicy policy,
            bool isXgiReadable,
            HashSet<string> usedNames,
            List<VendorGlobalSym> globals,
            HashSet<string> externalsUsed,
            List<VendorNetStmt> mainStmts,
            Dictionary<string, string> tokValSymToMeasSym,
            List<VendorBoolTree> b1ImmediateFaultTerms,
            FSharpRef<int> nextHmiBoolIdx,
            FSharpRef<int> nextHmiWordIdx,
            FSharpRef<int> scratchIdx,
            FSharpRef<int> totalMathTrapCount,
            FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt,
            string opnd,
            string outSym)
        {
            // An operand that is a token value symbol carries its measured flag into the guard and
            // is recorded as an external.
            string foundMeasSym;
            FSharpOption<string> measOpt =
                tokValSymToMeasSym.TryGetValue(opnd, out foundMeasSym)
                    ? FSharpOption<string>.Some(foundMeasSym)
                    : null;

            if (measOpt != null)
                RecordExternalSymbol(externalsUsed, measOpt.Value);

            // Literal operands are resolved at generation time. "5" gives "-5" with no trap
            // (VBFalse), while int.MinValue gets a constant-true trap because its negation would
            // overflow.
            FSharpOption<int> literal = TryParseIntLiteral(opnd);
            if (literal != null)
            {
                int rawMin = literal.Value;
                if (rawMin == int.MinValue)
                {
                    EmitMathTrapGuard(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorBoolTree.VBTrue, measOpt, outSym, new MinValueNegationEmitter(externalsUsed, mainStmts, outSym));
                    return;
                }
                int posMin = -rawMin;
                string posMinStr = posMin.ToString(CultureInfo.InvariantCulture);
                EmitMathTrapGuard(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorBoolTree.VBFalse, measOpt, outSym, new LiteralDintAssignClosure(externalsUsed, mainStmts, outSym, posMinStr));
                return;
            }

            // For a non-literal operand a runtime check opnd = DintMinLiteral is emitted into
            // CHK_NEG_MIN. Its result becomes the trap condition for the negation.
            string diagSym = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.Equal, "NEG_MIN", opnd, DintMinLiteral);
            EmitMathTrapGuard(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorBoolTree.NewVBAtom(true, diagSym), measOpt, outSym, new NegateDintAssignClosure(externalsUsed, mainStmts, opnd, outSym));
        }
    }
}
