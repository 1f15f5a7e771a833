/*
 * Builds vendor boolean fault trees for call sites and derives per-work facts for code generation:
 * which works get a latch-hold symbol, a divide-by-zero gate, call-depth ranks, product-flow
 * activity and mutual exclusion. BuildCallFaultTree combines an enable tree and a contact tree
 * taken from cached or freshly built call checks. HasFaultPath walks from a work to the calls that
 * target it, and ComputeWorkRank walks from a work to the calls it makes; each keeps a memo
 * dictionary and a visiting set that are shared across recursive calls. In MarkLatchHoldWorks, the
 * first loop fills the fault-path memo that the second loop hands to GuardedCallPredicate. Several
 * small helpers do ordinal linear lookups in string lists.
 */
namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    /// <summary>
    /// Returns null (F# None) for rising or falling contacts and delegates input-less calls to
    /// BuildContactCondition on obsWork. Otherwise it returns Some of enable AND contact, with the
    /// contact negated for "nc". The mutable collections and FSharpRef counters are passed straight
    /// on to the builders, so this call shares that state with them.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<VendorBoolTree> BuildCallFaultTree(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, System.Collections.Generic.HashSet<string> usedNames, System.Collections.Generic.List<VendorGlobalSym> globals, System.Collections.Generic.HashSet<string> externalsUsed, System.Collections.Generic.List<VendorNetStmt> mainStmts, System.Collections.Generic.Dictionary<string, string> workSid, System.Collections.Generic.Dictionary<string, System.Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, System.Collections.Generic.Dictionary<string, string> tokMeasByName, System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, System.Collections.Generic.Dictionary<string, string> wFinishSnap, System.Collections.Generic.Dictionary<string, string> inputChannelSyms, System.Collections.Generic.Dictionary<string, string> sampleValidByInSym, System.Collections.Generic.Dictionary<string, string> sampleValidVarByInSym, System.Collections.Generic.List<System.Tuple<string, string>> sampleValidDeferredInit, System.Collections.Generic.Dictionary<string, string> prevSampleValidByInSym, System.Collections.Generic.Dictionary<string, string> prevRawValByInSym, System.Collections.Generic.List<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>> deferredScanEndUpdates, Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, System.Collections.Generic.Dictionary<System.Tuple<bool, string>, System.Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache, System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> cmdEffTokByWorkField, System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> effTokByWorkField, System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms, System.Collections.Generic.Dictionary<string, string> edgeMemMap, System.Collections.Generic.Dictionary<System.Tuple<string, int>, string> callStemBySite, Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>>> callsByTargetAll, System.Collections.Generic.Dictionary<string, System.Tuple<VendorBoolTree, VendorBoolTree, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, VendorBoolTree>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, VendorBoolTree>, Microsoft.FSharp.Collections.FSharpList<string>>> precompiledWorkInChecks, System.Collections.Generic.Dictionary<string, System.Tuple<VendorBoolTree, VendorBoolTree, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, VendorBoolTree>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, VendorBoolTree>, Microsoft.FSharp.Collections.FSharpList<string>>> precompiledCallInChecks, Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, Microsoft.FSharp.Core.FSharpRef<int> nextAutoInBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextAutoInWordIdx, Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutWordIdx, Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Collections.Generic.List<string>>> activeTrapBucketOpt, Melronor.Ir.IrWork cw, Melronor.Ir.IrCallSpec cb, Melronor.Ir.IrWork targetCmd, Melronor.Ir.IrWork obsWork) {
        Melronor.Core.ParsedIoSummary parsedIo = Melronor.Core.StructuredIoSpec.parseSpecs(cb.IoSpecs);
        // A call whose IoSpecs declare no inputs takes its condition from the observed work
        // instead, so the edge and "nc" handling below never applies to it.
        if (parsedIo.Inputs.IsEmpty) {
            return BuildContactCondition(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, workSid, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, inputChannelSyms, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, precompiledWorkInChecks, nextHmiBoolIdx, nextHmiWordIdx, nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, obsWork);
        }

        // A contact set on the call spec wins; the one parsed from IoSpecs is used only when the
        // call spec has none (null is F# None).
        Microsoft.FSharp.Core.FSharpOption<string> contactOpt = cb.ContactOpt ?? parsedIo.ContactOpt;
        // Rising and falling contacts get no fault tree: null is returned, which callers see as
        // None.
        if (contactOpt != null && (string.Equals(contactOpt.Value, "rise") || string.Equals(contactOpt.Value, "fall"))) {
            return null;
        }

        // Throws KeyNotFoundException if no stem was assigned to this (caller id, call index)
        // site.
        string callStem = callStemBySite[new System.Tuple<string, int>(cw.Id, cb.CallIndex)];
        var targetCallers = Microsoft.FSharp.Collections.MapModule.TryFind(targetCmd.Id, callsByTargetAll);
        // The number of call entries in the project that target the same command; zero when the
        // map has no entry for it.
        int targetCallerCount = targetCallers == null ? 0 : targetCallers.Value.Length;
        bool targetHasNoInputs = Melronor.Core.StructuredIoSpec.parseSpecs(targetCmd.IoSpecs).Inputs.IsEmpty;
        // Held in FSharpRef cells so the builder receives references whose contents are filled in
        // just below.
        Microsoft.FSharp.Core.FSharpRef<string> symbolBase = new Microsoft.FSharp.Core.FSharpRef<string>((string)null);
        Microsoft.FSharp.Core.FSharpRef<string> labelBase = new Microsoft.FSharp.Core.FSharpRef<string>((string)null);
        // Only a target called from exactly one site and taking no inputs names its checks after
        // itself (its sid and SourceName). Otherwise the names are per site: for example, a caller
        // with SourceName "Press" and a target "Clamp" give the label "Press_Clamp", and the
        // symbol base is the site's call stem.
        if (targetCallerCount == 1 && targetHasNoInputs) {
            symbolBase.contents = workSid[targetCmd.Id];
            labelBase.contents = targetCmd.SourceName;
        }
        else {
            symbolBase.contents = callStem;
            labelBase.contents = string.Concat(cw.SourceName, "_", targetCmd.SourceName);
        }

        System.Tuple<VendorBoolTree, VendorBoolTree, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, VendorBoolTree>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, VendorBoolTree>, Microsoft.FSharp.Collections.FSharpList<string>> checks;
        // Checks are keyed by CallId; a precompiled entry skips building entirely.
        if (!precompiledCallInChecks.TryGetValue(cb.CallId, out checks)) {
            // RunWithPlainTokenView is handed the shared token-view refs and Some(cw.Id) together
            // with a CallCheckBuilder that captures the parsed inputs and both name bases.
            checks = RunWithPlainTokenView<System.Tuple<VendorBoolTree, VendorBoolTree, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, VendorBoolTree>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, VendorBoolTree>, Microsoft.FSharp.Collections.FSharpList<string>>>(currentTokenWorkIdOpt, useCmdTokenView, Microsoft.FSharp.Core.FSharpOption<string>.Some(cw.Id), new VendorUserFbIr.CallCheckBuilder(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, inputChannelSyms, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, cw, parsedIo, symbolBase, labelBase));
            // Results for targets that have inputs are not stored, so they are rebuilt each time
            // the same CallId comes through here.
            if (targetHasNoInputs) {
                precompiledCallInChecks[cb.CallId] = checks;
            }
        }

        // Item2 serves as the enable part and Item1 as the contact part; the remaining tuple
        // members are not read here.
        VendorBoolTree enableTree = checks.Item2;
        VendorBoolTree contactTree = checks.Item1;
        // Structural equality on the option: only Some("nc") negates the contact, while None or
        // any other value keeps it as it is.
        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(contactOpt, Microsoft.FSharp.Core.FSharpOption<string>.Some("nc"))) {
            return Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>.Some(vbAnd(enableTree, vbNot(contactTree)));
        }

        return Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>.Some(vbAnd(enableTree, contactTree));
    }

    /// <summary>
    /// A work has a fault path if HasDirectFault is true for it, or if any entry calling it passes
    /// CycleReachabilityTest, which is given the same memo and visiting set. The visiting set holds
    /// the ids on the current recursion path, and meeting one of them again yields false instead of
    /// recursing further.
    /// </summary>
    internal static bool HasFaultPath(Melronor.Ir.ControlProjectIr ir, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> workById, Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>>> callsByTargetAll, System.Collections.Generic.Dictionary<string, bool> memo, System.Collections.Generic.HashSet<string> visiting, string wid) {
        bool cached;
        if (memo.TryGetValue(wid, out cached)) {
            return cached;
        }

        // This FSharpMap indexer throws KeyNotFoundException for an id that is not in workById.
        Melronor.Ir.IrWork work = workById[wid];
        bool result;
        if (HasDirectFault(ir, work)) {
            result = true;
        }
        else if (!visiting.Add(wid)) {
            result = false;
        }
        else {
            // A work that nothing calls (no map entry) cannot inherit a fault path from callers.
            var callers = Microsoft.FSharp.Collections.MapModule.TryFind(wid, callsByTargetAll);
            result = callers != null && Microsoft.FSharp.Collections.ListModule.Exists(new VendorUserFbIr.CycleReachabilityTest(ir, workById, callsByTargetAll, memo, visiting), callers.Value);
            // Removed after the test, so the same work can be entered again from a different path.
            visiting.Remove(wid);
        }

        // Records the outcome so later lookups of this id return at the top without walking again.
        memo[wid] = result;
        return result;
    }

    internal static void MarkLatchHoldWorks(VendorSymbolPolicy policy, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, System.Collections.Generic.HashSet<string> usedNames, System.Collections.Generic.List<VendorGlobalSym> globals, System.Collections.Generic.HashSet<string> externalsUsed, System.Collections.Generic.Dictionary<string, string> workSid, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> workById, Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>>> callsByTargetAll, Microsoft.FSharp.Collections.FSharpSet<string> reuseObservedWorkIds, System.Collections.Generic.Dictionary<string, string> wLatchHold, Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, Microsoft.FSharp.Core.Unit unitVar) {
        // Ordinal comparers, matching the ordinal string.Equals comparisons used on ids elsewhere
        // in this class.
        System.Collections.Generic.Dictionary<string, bool> memo = new System.Collections.Generic.Dictionary<string, bool>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
        System.Collections.Generic.HashSet<string> visiting = new System.Collections.Generic.HashSet<string>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
        // The first pass fills memo for every work, so the memo is complete before any caller is
        // tested in the loop below.
        foreach (Melronor.Ir.IrWork work in ir.Works) {
            HasFaultPath(ir, workById, callsByTargetAll, memo, visiting, work.Id);
        }

        foreach (Melronor.Ir.IrWork work in ir.Works) {
            var callers = Microsoft.FSharp.Collections.MapModule.TryFind(work.Id, callsByTargetAll);
            bool hasGuardedCaller = callers != null && Microsoft.FSharp.Collections.ListModule.Exists(new VendorUserFbIr.GuardedCallPredicate(ir, memo), callers.Value);
            bool needsHold;
            // A work under the action-latch policy needs a hold if any one of four things applies:
            // it has a guarded caller, it is in reuseObservedWorkIds, it has a while condition, or
            // an effective interlock passes InterlockExprPresence.
            if (ResolveActionPolicy(ir, callsByTargetAll, work).IsActionLatch
                && (hasGuardedCaller
                    || Microsoft.FSharp.Collections.SetModule.Contains<string>(work.Id, reuseObservedWorkIds)
                    || HasWhileCondition(work.WhileExpr)
                    || Microsoft.FSharp.Collections.ListModule.Exists<System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrInterlockSpec>>(VendorUserFbIr.InterlockExprPresence.Instance, Melronor.Ir.IrSafetyInterlock.effectiveWorkInterlocks(ir, work)))) {
                needsHold = true;
            }
            else {
                // Without the latch policy, a hold is still needed when a guarded caller exists
                // and HasLatchingCaller is true for the work.
                needsHold = hasGuardedCaller && HasLatchingCaller(ir, callsByTargetAll, work);
            }

            if (needsHold) {
                string sid = workSid[work.Id];
                // Declares one BOOL global per chosen work, initialised to FALSE, with access "RO"
                // and category "WORK_INTERNAL". Its name is built from the work's sid plus
                // "LATCH_HOLD" and its label is "<SourceName> Latch Hold"; the symbol that
                // DeclareGlobalSymbol returns is stored in wLatchHold under the work id.
                wLatchHold[work.Id] = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, ComposeWorkSymbolName(isXgiReadable, sid, "LATCH_HOLD"), "BOOL", "FALSE", null, string.Concat(work.SourceName, " Latch Hold"), false, "RO", "WORK_INTERNAL", false);
            }
        }
    }

    internal static void EmitMathDivZeroGate(VendorSymbolPolicy policy, bool isXgiReadable, System.Collections.Generic.HashSet<string> usedNames, System.Collections.Generic.List<VendorGlobalSym> globals, System.Collections.Generic.HashSet<string> externalsUsed, System.Collections.Generic.List<VendorNetStmt> mainStmts, string globalGateSym, Microsoft.FSharp.Core.FSharpOption<string> errMathDiv0SymOpt, Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, Microsoft.FSharp.Collections.FSharpList<VendorBoolTree> terms) {
        // Nothing is emitted when there is no error symbol or the term list is empty.
        if (errMathDiv0SymOpt != null && !terms.IsEmpty) {
            string errSym = errMathDiv0SymOpt.Value;
            // The error symbol is assigned the OR of itself and all terms folded from VBFalse.
            // Because the symbol ORs in its own value, once it is true this statement keeps it
            // true, even after every term has gone false.
            EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, OrTrees(VendorBoolTree.NewVBAtom(true, errSym), Microsoft.FSharp.Collections.ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolTreeOrPairFolder.Instance, VendorBoolTree.VBFalse, terms)), errSym);
            // The gate is assigned its own value ANDed with the error atom built with flag false,
            // so this statement can clear the gate but never set it. It is emitted after the error
            // update, so it reads the updated error symbol.
            EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, vbAnd(VendorBoolTree.NewVBAtom(true, globalGateSym), VendorBoolTree.NewVBAtom(false, errSym)), globalGateSym);
        }
    }

    /// <summary>
    /// Memoized call depth over callees. A work with no callees has rank 0; otherwise its rank is
    /// one more than the highest value CallerRankMapper yields for its callees, so mapped values
    /// [0, 2] give 3. A work met again while still on the visiting path returns 0 and is not
    /// cached.
    /// </summary>
    internal static int ComputeWorkRank(Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>>> callsByCallerAll, System.Collections.Generic.Dictionary<string, int> rankByWid, System.Collections.Generic.HashSet<string> visiting, string wid) {
        int cached;
        if (rankByWid.TryGetValue(wid, out cached)) {
            return cached;
        }

        if (!visiting.Add(wid)) {
            return 0;
        }

        var callees = Microsoft.FSharp.Collections.MapModule.TryFind(wid, callsByCallerAll);
        int rank;
        if (callees == null || callees.Value.IsEmpty) {
            rank = 0;
        }
        else {
            Microsoft.FSharp.Collections.FSharpList<int> calleeRanks = Microsoft.FSharp.Collections.ListModule.Map(new VendorUserFbIr.CallerRankMapper(callsByCallerAll, rankByWid, visiting), callees.Value);
            // Max is only reached with a non-empty list, which it requires.
            rank = Microsoft.FSharp.Collections.ListModule.Max(calleeRanks) + 1;
        }

        // Taken off the path before caching, so later lookups hit the memo at the top.
        visiting.Remove(wid);
        rankByWid[wid] = rank;
        return rank;
    }

    /// <summary>
    /// A flow counts as active when its (system, flow) pair is in productFlows. Failing that, it is
    /// active if any work passes FlowWorkPredicate built from the token-reachable ids and the two
    /// names.
    /// </summary>
    internal static bool IsProductFlowActive(Melronor.Ir.ControlProjectIr ir, Microsoft.FSharp.Collections.FSharpSet<System.Tuple<string, string>> productFlows, Microsoft.FSharp.Collections.FSharpSet<string> tokenReachableWorkIds, string sysName, string flowName) {
        if (Microsoft.FSharp.Collections.SetModule.Contains<System.Tuple<string, string>>(new System.Tuple<string, string>(sysName, flowName), productFlows)) {
            return true;
        }

        return Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Ir.IrWork>(new VendorUserFbIr.FlowWorkPredicate(tokenReachableWorkIds, sysName, flowName), ir.Works);
    }

    /// <summary>
    /// Linear ordinal search that ignores its generic second argument. An empty list gives false,
    /// and a null key matches a null item.
    /// </summary>
    internal static bool ListContainsKey<T>(string key, T unused, Microsoft.FSharp.Collections.FSharpList<string> items) {
        foreach (string item in items) {
            if (string.Equals(key, item)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The same ordinal linear search as ListContainsKey, applied to tags; the T argument is
    /// ignored.
    /// </summary>
    internal static bool ListContainsTag<T>(string tag, T unused, Microsoft.FSharp.Collections.FSharpList<string> items) {
        foreach (string item in items) {
            if (string.Equals(tag, item)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when any zone mutex in the project passes MutexContainsPair for the two ids.
    /// </summary>
    internal static bool HasZoneMutex(Melronor.Ir.ControlProjectIr ir, string firstWorkId, string secondWorkId) {
        return Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Ir.IrZoneMutex>(new VendorUserFbIr.MutexContainsPair(firstWorkId, secondWorkId), ir.ZoneMutexes);
    }

    /// <summary>
    /// The same ordinal linear search again; AreMutuallyExclusive uses it on peer lists, and the T
    /// argument is ignored.
    /// </summary>
    internal static bool ListContainsEntry<T>(string value, T unused, Microsoft.FSharp.Collections.FSharpList<string> items) {
        foreach (string item in items) {
            if (string.Equals(value, item)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A work is never exclusive with itself. Otherwise the peer list of first is checked, then the
    /// zone mutexes. Only first's peer list is looked up, and a missing entry for first.Id throws
    /// KeyNotFoundException.
    /// </summary>
    internal static bool AreMutuallyExclusive(Melronor.Ir.ControlProjectIr ir, System.Collections.Generic.Dictionary<string, Microsoft.FSharp.Collections.FSharpList<string>> mutexPeersByWork, Melronor.Ir.IrWork first, Melronor.Ir.IrWork second) {
        if (string.Equals(first.Id, second.Id)) {
            return false;
        }

        if (ListContainsEntry<string>(second.Id, second.Id, mutexPeersByWork[first.Id])) {
            return true;
        }

        return HasZoneMutex(ir, first.Id, second.Id);
    }

    /// <summary>
    /// Another ordinal linear search with an ignored T argument; an empty list returns false.
    /// </summary>
    internal static bool ListContainsItem<T>(string value, T unused, Microsoft.FSharp.Collections.FSharpList<string> items) {
        foreach (string item in items) {
            if (string.Equals(value, item)) {
                return true;
            }
        }

        return false;
    }
}
