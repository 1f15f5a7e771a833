/*
 * Supplies small predicate, selector and key functions, each an F# function object, which
 * CodegenEngine hands to F# List, Set and Map operations while working out a cut and its call
 * bindings. Values such as the kept-system set, the project IR, the work list pWorks and the
 * original-works map are stored in fields at construction and read on each Invoke. A call is keyed
 * by a pair of system instance id and API name. CallTargetKey builds that pair, CallMatchesApiKey
 * tests a call against one, and ApiCallResolver uses that test to group the active calls for each
 * key and pick their target and observed works. The remaining classes mostly forward to engine
 * helpers such as roleInCutOf, parseGuardExprRefs and the cut-admission checks.
 */
using System;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Codegen;
public static partial class CodegenEngine
{
    internal sealed partial class WorkHasMatchingCall : FSharpFunc<IrWork, bool>
    {
        /// <summary>
        /// True when at least one of the work's call bindings passes CallIoTest.SharedInstance; a
        /// work with no call bindings yields false, since Exists on an empty list is false.
        /// </summary>
        public override bool Invoke(IrWork pw) =>
            ListModule.Exists(CallIoTest.SharedInstance, pw.CallBindings);
        /// <summary>
        /// Holds no state, so this single instance can be reused instead of allocating one per
        /// call.
        /// </summary>
        internal static readonly WorkHasMatchingCall Instance = new WorkHasMatchingCall();
    }

    /// <summary>
    /// Tests whether a call's TargetSystemName is a member of the captured set, using exact string
    /// membership in the F# set.
    /// </summary>
    internal sealed class CallTargetsKeptSystem : FSharpFunc<IrCallSpec, bool>
    {
        public FSharpSet<string> keptSystemSet;
        internal CallTargetsKeptSystem(FSharpSet<string> keptSystemSet) {
            this.keptSystemSet = keptSystemSet;
        }
        public override bool Invoke(IrCallSpec cb) =>
            SetModule.Contains(cb.TargetSystemName, keptSystemSet);
    }

    internal sealed class AllCallsTargetKeptSystems : FSharpFunc<IrWork, bool>
    {
        public FSharpSet<string> keptSystemSet;
        internal AllCallsTargetKeptSystems(FSharpSet<string> keptSystemSet) {
            this.keptSystemSet = keptSystemSet;
        }
        /// <summary>
        /// True when every call binding targets a kept system; a work with no call bindings passes,
        /// because ForAll on an empty list is true. A fresh CallTargetsKeptSystem is built for each
        /// work tested.
        /// </summary>
        public override bool Invoke(IrWork pw) =>
            ListModule.ForAll(new CallTargetsKeptSystem(keptSystemSet), pw.CallBindings);
    }

    internal sealed class InterlockWorkPredicate : FSharpFunc<IrWork, bool>
    {
        public FSharpSet<string> interlockReferencedWorkIds;
        internal InterlockWorkPredicate(FSharpSet<string> interlockReferencedWorkIds) {
            this.interlockReferencedWorkIds = interlockReferencedWorkIds;
        }
        /// <summary>
        /// Looks up the work's short Id, not its QualifiedId, in the set of work ids that
        /// interlocks reference.
        /// </summary>
        public override bool Invoke(IrWork pw) =>
            SetModule.Contains(pw.Id, interlockReferencedWorkIds);
    }

    internal sealed class WorkIsCallTarget : FSharpFunc<IrWork, bool>
    {
        public IrCallSpec callSpec;
        internal WorkIsCallTarget(IrCallSpec callSpec) {
            this.callSpec = callSpec;
        }
        /// <summary>
        /// Compares only the short Id with the call's TargetWorkId, unlike WorkMatchesObservedId,
        /// which also accepts the QualifiedId.
        /// </summary>
        public override bool Invoke(IrWork w) =>
            string.Equals(w.Id, callSpec.TargetWorkId);
    }

    internal sealed class WorkMatchesObservedId : FSharpFunc<IrWork, bool>
    {
        public string obsId;
        internal WorkMatchesObservedId(string obsId) {
            this.obsId = obsId;
        }
        /// <summary>
        /// Accepts either the short Id or the QualifiedId, so an observed reference written in
        /// either form finds the work.
        /// </summary>
        public override bool Invoke(IrWork w) =>
            string.Equals(w.Id, obsId) || string.Equals(w.QualifiedId, obsId);
    }

    internal sealed class InterlockExprSelector : FSharpFunc<IrInterlockSpec, string>
    {
        public override string Invoke(IrInterlockSpec x) => x.Expr;
        internal static readonly InterlockExprSelector Instance = new InterlockExprSelector();
    }

    internal sealed class InterlockExprSet : FSharpFunc<IrWork, FSharpSet<string>>
    {
        /// <summary>
        /// Collects a work's interlock Expr strings into an F# set, so duplicate expressions
        /// collapse and list order stops mattering; two works then compare equal under Distinct
        /// when their sets hold the same strings.
        /// </summary>
        public override FSharpSet<string> Invoke(IrWork rw) =>
            new FSharpSet<string>(ListModule.Map(InterlockExprSelector.Instance, rw.Interlocks));
        internal static readonly InterlockExprSet Instance = new InterlockExprSet();
    }

    /// <summary>
    /// True when a call observes a different work than it targets and the works that rangePathWorks
    /// returns for those two ends do not all carry the same set of interlock expressions.
    /// </summary>
    internal sealed class CallSpansDivergentPaths : FSharpFunc<IrCallSpec, bool>
    {
        public ControlProjectIr ir;
        public FSharpList<IrWork> pWorks;
        public FSharpSet<string> pWorkIdSet;
        internal CallSpansDivergentPaths(ControlProjectIr ir, FSharpList<IrWork> pWorks,
            FSharpSet<string> pWorkIdSet) {
            this.ir = ir;
            this.pWorks = pWorks;
            this.pWorkIdSet = pWorkIdSet;
        }
        public override bool Invoke(IrCallSpec cb) {
            FSharpOption<string> observeOpt = cb.ObserveWorkIdOpt;
            // A null option is F# None; a call with no observe id, or one observing its own
            // target, is never treated as spanning divergent paths.
            if (observeOpt != null && !string.Equals(observeOpt.Value, cb.TargetWorkId)) {
                string oid = observeOpt.Value;
                // Both ends are looked up in pWorks; if either is absent the method falls through
                // to false.
                var targetOpt = ListModule.TryFind(new WorkIsCallTarget(cb), pWorks);
                var observedOpt = ListModule.TryFind(new WorkMatchesObservedId(oid), pWorks);
                if (targetOpt != null && observedOpt != null) {
                    var rng = rangePathWorks(ir, pWorkIdSet, targetOpt.Value, observedOpt.Value);
                    // A range of zero or one works has nothing to compare, so it cannot diverge.
                    if (rng.Length <= 1) return false;
                    var h = ListModule.Map(InterlockExprSet.Instance, rng);
                    // Example: three works with interlock sets {a}, {a}, {a,b} give two distinct
                    // sets and true, while {a}, {a}, {a} give one set and false.
                    return ListModule.Distinct(h).Length > 1;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Tests whether a call resolves to one (instance id, API key) pair, deriving the pair the same
    /// way as CallTargetKey. If the two derivations drift apart, keys built by one would match no
    /// calls in the other.
    /// </summary>
    internal sealed class CallMatchesApiKey : FSharpFunc<IrCallSpec, bool>
    {
        public FSharpMap<string, IrWork> origWorksById;
        public string defaultInstId;
        public string targetInstId;
        public string apiKey;
        internal CallMatchesApiKey(FSharpMap<string, IrWork> origWorksById, string defaultInstId,
            string targetInstId, string apiKey) {
            this.origWorksById = origWorksById;
            this.defaultInstId = defaultInstId;
            this.targetInstId = targetInstId;
            this.apiKey = apiKey;
        }
        public override bool Invoke(IrCallSpec cb) {
            var targetOpt = MapModule.TryFind(cb.TargetWorkId, origWorksById);
            // The instance id comes from the original target work's SystemInstanceId, falling back
            // to defaultInstId when the target is not in the map or its id is null, empty or
            // whitespace.
            string instId =
                targetOpt != null && !string.IsNullOrWhiteSpace(targetOpt.Value.SystemInstanceId)
                    ? targetOpt.Value.SystemInstanceId
                    : defaultInstId;
            // The instance is checked first, and the API name is compared only when the instances
            // agree.
            if (!string.Equals(instId, targetInstId)) return false;
            FSharpOption<string> apiNameOpt = cb.TargetApiNameOpt;
            // Without an explicit API name the target work id serves as the key; a call to W1 with
            // no API name, whose target has a blank SystemInstanceId, matches (defaultInstId,
            // "W1").
            string apiName = apiNameOpt != null ? apiNameOpt.Value : cb.TargetWorkId;
            return string.Equals(apiName, apiKey);
        }
    }

    internal sealed class WorkIsFirstCallTarget : FSharpFunc<IrWork, bool>
    {
        public FSharpList<IrCallSpec> callsForApi;
        internal WorkIsFirstCallTarget(FSharpList<IrCallSpec> callsForApi) {
            this.callsForApi = callsForApi;
        }
        /// <summary>
        /// Compares with the TargetWorkId of the first call in the captured list, which is read on
        /// every invocation.
        /// </summary>
        public override bool Invoke(IrWork w) =>
            string.Equals(w.Id, callsForApi.Head.TargetWorkId);
    }

    internal sealed class CallObserveWorkId : FSharpFunc<IrCallSpec, FSharpOption<string>>
    {
        /// <summary>
        /// Meant for TryPick, which returns the first call whose ObserveWorkIdOpt is Some.
        /// </summary>
        public override FSharpOption<string> Invoke(IrCallSpec cb) => cb.ObserveWorkIdOpt;
        internal static readonly CallObserveWorkId Instance = new CallObserveWorkId();
    }

    internal sealed class WorkMatchesObservedIdentity : FSharpFunc<IrWork, bool>
    {
        public string observedId;
        internal WorkMatchesObservedIdentity(string observedId) {
            this.observedId = observedId;
        }
        /// <summary>
        /// Applies the same Id-or-QualifiedId test as WorkMatchesObservedId.
        /// </summary>
        public override bool Invoke(IrWork w) =>
            string.Equals(w.Id, observedId) || string.Equals(w.QualifiedId, observedId);
    }

    internal sealed class CallHasInput : FSharpFunc<IrCallSpec, bool>
    {
        public override bool Invoke(IrCallSpec cb) => callSpecHasInput(cb);
        internal static readonly CallHasInput Instance = new CallHasInput();
    }

    /// <summary>
    /// Takes an API index and an (instance id, API key) pair as two arguments. Returns a 7-tuple of
    /// the index, instance id, key, the matching active calls, the target work, the observed work
    /// and an all-have-input flag.
    /// </summary>
    internal sealed class ApiCallResolver : OptimizedClosures.FSharpFunc<int, Tuple<string, string>,
        Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool>>
    {
        public FSharpMap<string, IrWork> origWorksById;
        public FSharpList<IrWork> pWorks;
        public FSharpList<IrCallSpec> activeCallsToP;
        public string defaultInstId;
        internal ApiCallResolver(FSharpMap<string, IrWork> origWorksById, FSharpList<IrWork> pWorks,
            FSharpList<IrCallSpec> activeCallsToP, string defaultInstId) {
            this.origWorksById = origWorksById;
            this.pWorks = pWorks;
            this.activeCallsToP = activeCallsToP;
            this.defaultInstId = defaultInstId;
        }
        public override Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool> Invoke(
            int apiIdx, Tuple<string, string> tupledArg) {
            string instId = tupledArg.Item1;
            string apiKey = tupledArg.Item2;
            var callsForApi = ListModule.Filter(
                new CallMatchesApiKey(origWorksById, defaultInstId, instId, apiKey), activeCallsToP);
            var targetOpt = ListModule.TryFind(new WorkIsFirstCallTarget(callsForApi), pWorks);
            // The target is the pWorks entry whose Id equals the first matched call's target id;
            // when none matches, the first work in pWorks is used.
            IrWork targetWork = targetOpt != null ? targetOpt.Value : pWorks.Head;
            // Only the first call that carries an observe id decides the observed work, and
            // observe ids on later calls are ignored.
            var observeOpt = ListModule.TryPick(CallObserveWorkId.Instance, callsForApi);
            FSharpOption<IrWork> observedOpt = observeOpt != null
                ? ListModule.TryFind(new WorkMatchesObservedIdentity(observeOpt.Value), pWorks)
                : null;
            // With no observe id, or one that matches no work in pWorks, the observed work
            // defaults to the target work.
            IrWork observedWork = observedOpt != null ? observedOpt.Value : targetWork;
            // The IsEmpty guard is needed because ForAll on an empty list is true; without it an
            // API with no matching calls would report that all its calls have input.
            bool allHaveInput = !callsForApi.IsEmpty
                && ListModule.ForAll(CallHasInput.Instance, callsForApi);
            return new Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool>(
                apiIdx, instId, apiKey, callsForApi, targetWork, observedWork, allHaveInput);
        }
    }

    internal sealed class CallTargetKey : FSharpFunc<IrCallSpec, Tuple<string, string>>
    {
        public FSharpMap<string, IrWork> origWorksById;
        public string defaultInstId;
        internal CallTargetKey(FSharpMap<string, IrWork> origWorksById, string defaultInstId) {
            this.origWorksById = origWorksById;
            this.defaultInstId = defaultInstId;
        }
        /// <summary>
        /// Builds the grouping key for a call with the same instance-id and API-name fallbacks as
        /// CallMatchesApiKey, so each key produced here selects at least the call it came from.
        /// </summary>
        public override Tuple<string, string> Invoke(IrCallSpec cb) {
            var targetOpt = MapModule.TryFind(cb.TargetWorkId, origWorksById);
            string instId =
                targetOpt != null && !string.IsNullOrWhiteSpace(targetOpt.Value.SystemInstanceId)
                    ? targetOpt.Value.SystemInstanceId
                    : defaultInstId;
            FSharpOption<string> apiNameOpt = cb.TargetApiNameOpt;
            string apiName = apiNameOpt != null ? apiNameOpt.Value : cb.TargetWorkId;
            return new Tuple<string, string>(instId, apiName);
        }
    }

    internal sealed class SystemRoleInCut : FSharpFunc<string, RelativeSystemRole>
    {
        public ControlProjectIr ir;
        internal SystemRoleInCut(ControlProjectIr ir) {
            this.ir = ir;
        }
        /// <summary>
        /// Forwards to roleInCutOf with the captured IR, giving a one-argument role lookup for the
        /// predicates below.
        /// </summary>
        public override RelativeSystemRole Invoke(string sysName) =>
            roleInCutOf(ir, sysName);
    }

    internal sealed class IsActiveTargetWork : FSharpFunc<IrWork, bool>
    {
        public FSharpFunc<string, RelativeSystemRole> roleOf;
        internal IsActiveTargetWork(FSharpFunc<string, RelativeSystemRole> roleOf) {
            this.roleOf = roleOf;
        }
        /// <summary>
        /// Compares the system's role with the ActiveTarget union case using F# generic equality.
        /// </summary>
        public override bool Invoke(IrWork w) =>
            roleOf.Invoke(w.SystemName).Equals(RelativeSystemRole.ActiveTarget,
                LanguagePrimitives.GenericEqualityComparer);
    }

    internal sealed class IsPassiveSubordinateSystem : FSharpFunc<string, bool>
    {
        public FSharpFunc<string, RelativeSystemRole> roleOf;
        internal IsPassiveSubordinateSystem(FSharpFunc<string, RelativeSystemRole> roleOf) {
            this.roleOf = roleOf;
        }
        /// <summary>
        /// Compares the system's role with the PassiveSubordinate case in the same way as
        /// IsActiveTargetWork.
        /// </summary>
        public override bool Invoke(string s) =>
            roleOf.Invoke(s).Equals(RelativeSystemRole.PassiveSubordinate,
                LanguagePrimitives.GenericEqualityComparer);
    }

    internal sealed class WorkSystemName : FSharpFunc<IrWork, string>
    {
        public override string Invoke(IrWork w) => w.SystemName;
        internal static readonly WorkSystemName Instance = new WorkSystemName();
    }

    internal sealed class WorkByIdTuple : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        /// <summary>
        /// Pairs each work with its short Id, in the shape used to build a map or dictionary keyed
        /// by Id.
        /// </summary>
        public override Tuple<string, IrWork> Invoke(IrWork w) =>
            new Tuple<string, IrWork>(w.Id, w);
        internal static readonly WorkByIdTuple Instance = new WorkByIdTuple();
    }

    internal sealed class GuardExprRefParser : FSharpFunc<string, FSharpList<string>>
    {
        public bool isVersion1;
        internal GuardExprRefParser(bool isVersion1) {
            this.isVersion1 = isVersion1;
        }
        /// <summary>
        /// Forwards to parseGuardExprRefs with the captured isVersion1 flag fixed, leaving only the
        /// expression text as argument.
        /// </summary>
        public override FSharpList<string> Invoke(string exprText) =>
            parseGuardExprRefs(isVersion1, exprText);
    }

    internal sealed class RefAllowedInCut : OptimizedClosures.FSharpFunc<string, string, bool>
    {
        public ControlProjectIr ir;
        public FSharpSet<string> keptSystemSet;
        internal RefAllowedInCut(ControlProjectIr ir, FSharpSet<string> keptSystemSet) {
            this.ir = ir;
            this.keptSystemSet = keptSystemSet;
        }
        /// <summary>
        /// Two-argument form of refAllowedInCutWith, with the IR and kept-system set fixed.
        /// </summary>
        public override bool Invoke(string sysScope, string refTxt) =>
            refAllowedInCutWith(ir, keptSystemSet, sysScope, refTxt);
    }

    internal sealed class ExprAllowedInCut : OptimizedClosures.FSharpFunc<string, FSharpOption<string>, bool>
    {
        public ControlProjectIr ir;
        public FSharpSet<string> keptSystemSet;
        internal ExprAllowedInCut(ControlProjectIr ir, FSharpSet<string> keptSystemSet) {
            this.ir = ir;
            this.keptSystemSet = keptSystemSet;
        }
        /// <summary>
        /// Two-argument form of exprAllowedInCutWith; the expression is passed as an option, so
        /// None is handed through unchanged.
        /// </summary>
        public override bool Invoke(string sysScope, FSharpOption<string> exprOpt) =>
            exprAllowedInCutWith(ir, keptSystemSet, sysScope, exprOpt);
    }

    internal sealed class WorkInSystem : FSharpFunc<IrWork, bool>
    {
        public string systemName;
        internal WorkInSystem(string systemName) {
            this.systemName = systemName;
        }
        /// <summary>
        /// Exact, ordinal match of the work's SystemName with the captured system name.
        /// </summary>
        public override bool Invoke(IrWork w) =>
            string.Equals(w.SystemName, systemName);
    }

    internal sealed class WorkIdProjection : FSharpFunc<IrWork, string>
    {
        public override string Invoke(IrWork w) => w.Id;
        internal static readonly WorkIdProjection Instance = new WorkIdProjection();
    }

    internal sealed class CountMatchingSpecs : FSharpFunc<int, int>
    {
        public FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> cSpecs;
        public int[] finArr;
        public string targetWorkId;
        internal CountMatchingSpecs(FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> cSpecs,
            int[] finArr, string targetWorkId) {
            this.cSpecs = cSpecs;
            this.finArr = finArr;
            this.targetWorkId = targetWorkId;
        }
        /// <summary>
        /// Returns the count stored in finArr at pIdx, plus one when the spec at that index targets
        /// targetWorkId; finArr[2] = 3 with cSpecs[2] targeting it gives 4. Indexing an F# list
        /// walks it from the head, so each call costs time linear in pIdx.
        /// </summary>
        public override int Invoke(int pIdx) {
            string specTargetId = cSpecs[pIdx].Item2;
            return finArr[pIdx] + (string.Equals(specTargetId, targetWorkId) ? 1 : 0);
        }
    }

    internal sealed class WorkMatchesQualifiedId : FSharpFunc<IrWork, bool>
    {
        public string targetQualifiedId;
        internal WorkMatchesQualifiedId(string targetQualifiedId) {
            this.targetQualifiedId = targetQualifiedId;
        }
        /// <summary>
        /// Matches only on QualifiedId, so a work named by its short Id alone is not found here.
        /// </summary>
        public override bool Invoke(IrWork x) =>
            string.Equals(x.QualifiedId, targetQualifiedId);
    }

    internal sealed class SharesSystemWithEntry : FSharpFunc<IrWork, bool>
    {
        public IrWork entryW;
        internal SharesSystemWithEntry(IrWork entryW) {
            this.entryW = entryW;
        }
        /// <summary>
        /// True for works in the same system as the captured entry work, compared by exact system
        /// name.
        /// </summary>
        public override bool Invoke(IrWork w) =>
            string.Equals(w.SystemName, entryW.SystemName);
    }

    internal sealed class WorkIdKeySelector : FSharpFunc<IrWork, string>
    {
        public override string Invoke(IrWork w) => w.Id;
        internal static readonly WorkIdKeySelector Instance = new WorkIdKeySelector();
    }

    internal sealed class WorkByIdPair : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        public override Tuple<string, IrWork> Invoke(IrWork w) =>
            new Tuple<string, IrWork>(w.Id, w);
        internal static readonly WorkByIdPair Instance = new WorkByIdPair();
    }

    internal sealed class EndpointRefInSet : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> sSet;
        internal EndpointRefInSet(FSharpSet<string> sSet) {
            this.sSet = sSet;
        }
        /// <summary>
        /// Tests whether the endpoint's Ref is a member of the captured set.
        /// </summary>
        public override bool Invoke(EndpointItem s) =>
            SetModule.Contains(s.Ref, sSet);
    }
}
