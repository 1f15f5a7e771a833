/*
 * Turns guard and value expression text into vendor boolean trees or value text, and builds the
 * input-change and input-sampling trees. Each compile entry point packs its whole context into a
 * closure object and runs it through CaptureTrapMessages with activeTrapBucketOpt, which returns
 * the result paired with a list of messages. The alias entry points first test whether the text is
 * a single quoted reference and pick either an alias compiler or the general compiler. The
 * sampling helpers share caches keyed by input symbol and a list of deferred scan-end updates with
 * the callers. Symbol tables, statement lists and FSharpRef counters are mutated in place, so
 * their state carries across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Wraps the full bool-compilation context in a BoolExprCompiler closure and runs it under
        /// CaptureTrapMessages. Item1 of the result is the compiled tree and Item2 is the message
        /// list collected while it ran. Any globals, statements or counter changes the compiler
        /// makes land in the shared collections and refs that were passed in.
        /// </summary>
        internal static Tuple<VendorBoolTree, FSharpList<string>> CompileBoolExpression(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string scope, string exprText)
        {
            return CaptureTrapMessages<VendorBoolTree>(activeTrapBucketOpt, new VendorUserFbIr.BoolExprCompiler(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, exprText));
        }

        /// <summary>
        /// Value counterpart of CompileBoolExpression. It builds a GuardLiteralTextFunction closure
        /// that also receives targetKind and yields text instead of a tree. It takes a narrower
        /// context: there is no obsValidTreeBySnapSym, effMeasByWorkField or resolveTokenMeasAtom,
        /// so those lookups are not available on the value path.
        /// </summary>
        internal static Tuple<string, FSharpList<string>> CompileValueExpression(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string scope, ScalarKind targetKind, string exprText)
        {
            return CaptureTrapMessages<string>(activeTrapBucketOpt, new VendorUserFbIr.GuardLiteralTextFunction(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, targetKind, exprText));
        }

        /// <summary>
        /// Compiles a boolean guard that may be a single quoted alias. An alias is resolved through
        /// AliasBoolCompiler. Anything else goes through CompileBoolExpression.
        /// </summary>
        internal static Tuple<VendorBoolTree, FSharpList<string>> CompileAliasBoolExpression(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string scope, string aliasExpr)
        {
            // A None result is represented as null for an F# option, so the null test below is the
            // "did it parse as a qualified reference" check. Text that fails to parse goes
            // straight to the general compiler at the end.
            FSharpOption<GuardExpressions.Reference> maybeRef = GuardExpressions.tryParseQualifiedReference(aliasExpr);
            if (maybeRef != null)
            {
                GuardExpressions.Reference r = maybeRef.Value;
                // Only a reference with exactly one segment whose token kind is "STR" counts as an
                // alias. For example, a lone quoted name qualifies, while a dotted path or an
                // unquoted identifier falls through with the original text.
                if (r.Segments.Length == 1 && string.Equals(r.Segments[0].Token.Kind, "STR"))
                {
                    GuardExpressions.Reference aliasRef = maybeRef.Value;
                    // The alias compiler receives the parsed reference rather than the raw text,
                    // together with the same shared context as the general bool path.
                    Tuple<VendorBoolTree, FSharpList<string>> patternInput = CaptureTrapMessages<VendorBoolTree>(activeTrapBucketOpt, new VendorUserFbIr.AliasBoolCompiler(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, aliasRef));
                    VendorBoolTree aliasTree = patternInput.Item1;
                    FSharpList<string> trapMessages = patternInput.Item2;
                    // With no messages, the alias tree is returned unchanged with an empty list.
                    // Otherwise each message is mapped to a tree by AliasMapHelpers, and those
                    // trees are folded from VBTrue by AliasFoldHelpers. The result is joined to
                    // the alias tree with vbAnd, and the messages are still returned. For example,
                    // messages [m1; m2] give vbAnd(aliasTree, fold(VBTrue, [map m1; map m2])).
                    return trapMessages.IsEmpty ? new Tuple<VendorBoolTree, FSharpList<string>>(aliasTree, FSharpList<string>.Empty) : new Tuple<VendorBoolTree, FSharpList<string>>(vbAnd(aliasTree, ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.AliasFoldHelpers.Instance, VendorBoolTree.VBTrue, ListModule.Map<string, VendorBoolTree>(VendorUserFbIr.AliasMapHelpers.Instance, trapMessages))), trapMessages);
                }
            }
            // The fallback passes aliasExpr unchanged as the expression text. A non-alias
            // reference or unparseable text is therefore compiled as an ordinary guard expression.
            return CompileBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, aliasExpr);
        }

        /// <summary>
        /// Uses the same single "STR" segment test as the bool variant to decide between
        /// AliasValueCompiler and CompileValueExpression. Unlike the bool variant, the alias result
        /// is returned exactly as captured, with no extra combination of the message list into the
        /// value.
        /// </summary>
        internal static Tuple<string, FSharpList<string>> CompileAliasValueExpression(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string scope, ScalarKind targetKind, string aliasExpr)
        {
            FSharpOption<GuardExpressions.Reference> maybeRef = GuardExpressions.tryParseQualifiedReference(aliasExpr);
            if (maybeRef != null)
            {
                GuardExpressions.Reference r = maybeRef.Value;
                if (r.Segments.Length == 1 && string.Equals(r.Segments[0].Token.Kind, "STR"))
                {
                    GuardExpressions.Reference aliasRef = maybeRef.Value;
                    // The captured text and messages go back to the caller as they are. targetKind
                    // is not passed to the alias compiler here, only on the fallback path.
                    return CaptureTrapMessages<string>(activeTrapBucketOpt, new VendorUserFbIr.AliasValueCompiler(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, aliasRef));
                }
            }
            // Non-alias text goes to the general value compiler, which also receives targetKind.
            return CompileValueExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, targetKind, aliasExpr);
        }

        /// <summary>
        /// Produces "sample was valid AND input differs from its previous raw value" for one input
        /// symbol. The previous-value symbol and its scan-end update are created once per inSym and
        /// cached in prevRawValByInSym, so repeated calls for the same input reuse them. iDt
        /// selects the change test: BOOL, REAL or LREAL, or any other type.
        /// </summary>
        internal static VendorBoolTree BuildInputChangeTree(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> prevSampleValidByInSym, Dictionary<string, string> prevRawValByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string inSym, string svSym, ScalarKind iKind, string iDt)
        {
            // Fetches or creates the previous-sample-valid symbol for this input.
            // prevSampleValidByInSym and deferredScanEndUpdates are shared with the sampling fold,
            // so both paths end up with the same symbol.
            string vSampleValid = GetOrCreatePrevSampleValid(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, prevSampleValidByInSym, deferredScanEndUpdates, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, inSym, svSym);
            string prevInIndirect;
            // Reuses an existing previous-raw symbol. Without this check, a second change tree for
            // the same input would declare a second PREV_RAW_ global and queue a duplicate
            // scan-end copy.
            if (prevRawValByInSym.TryGetValue(inSym, out string prevInOut))
            {
                prevInIndirect = prevInOut;
            }
            else
            {
                string cPin = InputSymbolStem(policy, inSym);
                // Declares an internal, unbound global of the input's data type. Its name is
                // composed from "PREV_RAW_" and the input stem, and its initial value is formatted
                // from iKind through the IO plan's string table. The name goes through usedNames,
                // so collisions are handled by DeclareGlobalSymbol.
                string pIn = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, ComposeBoundedName("PREV_RAW_", cPin), iDt, TypedPlcIr.formatInitial(ioPlan.StringTable, iKind, null), FSharpOption<VendorAddressBinding>.Some(VendorAddressBinding.UnboundInternal), "Prev Raw Input " + inSym, false, "RO", "WORK_INTERNAL", false);
                // The cache entry is written before the update is queued, so any later lookup for
                // inSym finds pIn even within the same build pass.
                prevRawValByInSym[inSym] = pIn;
                // Queues the copy of the current input into pIn as a deferred action instead of
                // emitting it now. It runs when the caller executes deferredScanEndUpdates, after
                // the comparison below has read the old value.
                deferredScanEndUpdates.Add(new VendorUserFbIr.DeferredPrevRawUpdate(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, inSym, iDt, pIn));
                prevInIndirect = pIn;
            }
            string pIn2 = prevInIndirect;
            // A true flag gives the plain atom. The BOOL branch below uses the same constructor
            // with false for the negated reading of a symbol.
            VendorBoolTree transitionGuard = VendorBoolTree.NewVBAtom(true, vSampleValid);
            VendorBoolTree inChanged;
            if (string.Equals(iDt, "BOOL"))
            {
                // Boolean change is built as exclusive-or. For example, in=TRUE and prev=FALSE
                // satisfy the first term, in=FALSE and prev=TRUE satisfy the second, and equal
                // values satisfy neither.
                inChanged = OrTrees(vbAnd(VendorBoolTree.NewVBAtom(true, inSym), VendorBoolTree.NewVBAtom(false, pIn2)), vbAnd(VendorBoolTree.NewVBAtom(false, inSym), VendorBoolTree.NewVBAtom(true, pIn2)));
            }
            else
            {
                // REAL and LREAL inputs detect change as "less than OR greater than" using two
                // lowered comparisons. Every other non-BOOL type uses a single "!=" comparison.
                // Each LowerComparison call receives the same shared context and may itself
                // declare symbols or add statements through it.
                inChanged = (string.Equals(iDt, "REAL") || string.Equals(iDt, "LREAL")) ? OrTrees(LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, "<", iDt, inSym, pIn2), LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, ">", iDt, inSym, pIn2)) : LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, "!=", iDt, inSym, pIn2);
            }
            // The change term counts only when the sample-valid atom holds, so an input that
            // differs from a stale or uninitialised previous value does not trigger on its own.
            return vbAnd(transitionGuard, inChanged);
        }

        /// <summary>
        /// Builds five results for a list of inputs: the dequeue trigger guard, the AND-style
        /// combination of per-input sample guards, two deferred tree builders (one for init and one
        /// for scan end), and the captured message list. The two builders are functions of Unit.
        /// They read deferredInits only when invoked, so the caller must call them after this
        /// method has returned.
        /// </summary>
        internal static Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>> BuildInputSampling(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> inputChannelSyms, Dictionary<string, string> sampleValidByInSym, Dictionary<string, string> sampleValidVarByInSym, List<Tuple<string, string>> sampleValidDeferredInit, Dictionary<string, string> prevSampleValidByInSym, Dictionary<string, string> prevRawValByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string evalScope, FSharpFunc<int, FSharpFunc<ScalarKind, FSharpFunc<string, string>>> allocFallbackSym, FSharpList<AstInputSpec> inputs)
        {
            // Both lists are filled as a side effect of InputFoldClosure. The guard list feeds the
            // combined sample guard, and the tuple list feeds the two deferred builders.
            var inputSampleGuards = new List<VendorBoolTree>();
            var deferredInits = new List<Tuple<string, string, ScalarKind, string>>();
            // Folds over inputs and returns the dequeue trigger as Item1. Along the way it fills
            // the two local lists, the per-input sample-valid dictionaries and
            // sampleValidDeferredInit. It uses allocFallbackSym when an input needs a fallback
            // symbol.
            var guardRes = CaptureTrapMessages<VendorBoolTree>(activeTrapBucketOpt, new InputFoldClosure(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, inputChannelSyms, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, evalScope, allocFallbackSym, inputs, inputSampleGuards, deferredInits));
            // Item2 holds the messages captured during the fold, which are returned as the last
            // tuple element.
            FSharpList<string> emptyRes = guardRes.Item2;
            VendorBoolTree dequeueTriggerGuard = guardRes.Item1;
            // Combines the per-input sample guards by folding AndCombiner3.AndInstance from
            // VBTrue. With no inputs, the fold leaves VBTrue.
            VendorBoolTree allInputSampleValidGuard = ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.AndCombiner3.AndInstance, VendorBoolTree.VBTrue, SeqModule.ToList<VendorBoolTree>(inputSampleGuards));
            // Each deferred builder gets its own ref cell, starting at None, alongside the
            // deferredInits list that the fold has already filled.
            var inputSampleInitForwardRef = new FSharpRef<FSharpOption<VendorBoolTree>>(null);
            // The init builder receives the prev-raw and prev-sample-valid caches and the scan-end
            // update list. It can therefore share symbols with BuildInputChangeTree for the same
            // inputs.
            FSharpFunc<Unit, VendorBoolTree> inputSampleInit = new CachedRawChangeFold(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, deferredInits, inputSampleInitForwardRef);
            var inputSampleScanEndForwardRef = new FSharpRef<FSharpOption<VendorBoolTree>>(null);
            // The scan-end builder takes only the symbol-declaration context, the
            // prev-sample-valid cache and the deferred update list. It has no comparison context,
            // unlike the init builder.
            FSharpFunc<Unit, VendorBoolTree> inputSampleScanEnd = new CachedPrevValidFold(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, prevSampleValidByInSym, deferredScanEndUpdates, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, deferredInits, inputSampleScanEndForwardRef);
            // The five elements are in the order the caller destructures them, with the captured
            // message list last.
            return new Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>(dequeueTriggerGuard, allInputSampleValidGuard, inputSampleInit, inputSampleScanEnd, emptyRes);
        }
    }
}
