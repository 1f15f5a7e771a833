/*
 * Runs nine fixed adversarial safety scenarios against a control project model and folds their
 * verdicts into one suite report. The small F# function objects below it serve as selectors,
 * mappers and filters in list pipelines for part traces and edge groups. runAdversarialSuite picks
 * one target work id and hands it to the scenario checks, along with an empty starting value map
 * and the shared derived strings. It runs each check through TryEvaluateGuarded, then counts pass,
 * detected and fail verdicts. TryGetObservedDurations looks up durations by id, then by qualified
 * id, and ScanInputPolicy is a two-case tagged value compared purely by tag.
 */
using System;
using System.Collections;
using System.Text.Json;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Melronor.Codegen;
using static Melronor.Codegen.CodegenEngine;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    /// <summary>
    /// Builds all nine scenario results in a fixed order and derives the overall status from their
    /// verdicts, so the report always has nine entries whatever the model contains.
    /// </summary>
    public static AdversarialSuiteReport runAdversarialSuite(ControlProjectIr ir)
    {
        // Work selection and the physical id list use this prepared project, while the checks and
        // the binding/pulse flags below read the raw ir.
        var project = projectForPlcCodegen(ir);
        // Ids, in project order, of the works that NotApiBoundaryFilter keeps; their presence
        // gates the S2 and S3 flags, and the first one is the last-resort target.
        var physicalStIds = ListModule.Map<IrWork, string>(
            WorkIdSelector6.Instance,
            ListModule.Filter<IrWork>(NotApiBoundaryFilter.Instance, project.Works));

        // Target work id, chosen in priority order: the first work matching
        // ActiveUnfinishedWorkFilter, else the first matching SecondWorkFinder, else the first
        // physical id, else the literal "W0".
        string cylId;
        var primary = ListModule.TryFind<IrWork>(ActiveUnfinishedWorkFilter.Instance, project.Works);
        if (primary != null)
        {
            cylId = primary.Value.Id;
        }
        else
        {
            var secondary = ListModule.TryFind<IrWork>(SecondWorkFinder.Instance, project.Works);
            if (secondary != null)
            {
                cylId = secondary.Value.Id;
            }
            else
            {
                // Reached only when neither finder matches; with no physical works either, the
                // literal "W0" is used so the checks still get an id.
                cylId = physicalStIds.IsEmpty ? "W0" : physicalStIds.Head;
            }
        }
        // Converted once and shared by every check that takes it, so all of them refer to the same
        // ST identifier.
        var cylStSafe = safeStId(cylId);
        // Generated once from the prepared project with a fixed target string and passed to six
        // checks, so they all inspect the same generated text.
        var cylSt5Zone = generateSt5Zone(project, "LS_XG5000_XGI_COMPACT/1");
        
        // Empty string-to-int map given to every check as its starting values.
        var emptyValues = MapModule.Empty<string, int>();
        // Map whose single key 0 holds a one-element set containing the target id, shared by every
        // check built with it.
        var fEmpty = new Microsoft.FSharp.Collections.FSharpMap<int, Microsoft.FSharp.Collections.FSharpSet<string>>(
            new[] { Tuple.Create(0, Microsoft.FSharp.Collections.SetModule.Singleton(cylId)) }
        );

        // Each check is an F# unit-to-bool closure. It is referenced only as an argument to
        // TryEvaluateGuarded below, where its result is taken for the matching scenario.
        FSharpFunc<Unit, bool> mutexCheck = new MutexConsistencyCheck(ir, emptyValues);
        FSharpFunc<Unit, bool> globalGateCheck = new GlobalGateDropCheck(ir, physicalStIds, cylId, emptyValues);
        FSharpFunc<Unit, bool> watchdogCheck = new FirstStimulusCheck(ir, cylId, emptyValues, fEmpty);
        FSharpFunc<Unit, bool> hs02Probe = new FaultHs02Probe(ir, cylId, cylStSafe, cylSt5Zone, emptyValues, fEmpty);
        FSharpFunc<Unit, bool> chatterCheck = new ChatterFilterCheck(ir, cylId, cylStSafe, cylSt5Zone, emptyValues, fEmpty);
        FSharpFunc<Unit, bool> hs01Probe = new FaultHs01Probe(ir, cylId, cylStSafe, cylSt5Zone, emptyValues, fEmpty);
        FSharpFunc<Unit, bool> dualSensorCheck = new DualSensorCheck(ir, project, cylId, cylStSafe, cylSt5Zone, emptyValues, fEmpty);
        FSharpFunc<Unit, bool> arrivalCheck = new ArrivalTimeoutCheck(ir, cylId, cylStSafe, cylSt5Zone, emptyValues, fEmpty);
        FSharpFunc<Unit, bool> hs04Check = new ChatterFaultHs04Check(ir, cylId, cylStSafe, cylSt5Zone, emptyValues, fEmpty);

        // TailOrNull is null only for an empty F# list, so each of these flags means "at least one
        // element".
        var hasMutexes = ir.Mutexes.TailOrNull != null || ir.ZoneMutexes.TailOrNull != null;
        var hasPhysical = physicalStIds.TailOrNull != null;
        // Scans ir.Works rather than project.Works, so these two flags reflect the raw model even
        // where the prepared project differs.
        var hasIoBindings = ListModule.Exists<IrWork>(HasIoOrCallBindingsPredicate.Instance, ir.Works);
        var hasPulseLatch = ListModule.Exists<IrWork>(PulseLatchPredicate.Instance, ir.Works);

        // 1. S1_MutexContention
        var s1 = BuildAdversarialResult(
            "S1_MutexContention",
            "Safety_Mutex",
            TryEvaluateGuarded(mutexCheck),
            "No simultaneous Going on <|> mutex peers",
            hasMutexes,
            hasMutexes
                ? "Model contains <|> or zone_mutex declarations."
                : "Model has no <|> or zone_mutex declarations; engine kernel self-check verified.");
        
        // 2. S2_GlobalGateDropMidGoing
        var s2 = BuildAdversarialResult(
            "S2_GlobalGateDropMidGoing",
            "Safety_EStop",
            TryEvaluateGuarded(globalGateCheck),
            "GlobalGate=false immediately clears all OutputIntent",
            hasPhysical,
            "Global gate emergency drop applies to all active works.");
        
        // 3. S3_WatchdogOverrunTrip
        var s3 = BuildAdversarialResult(
            "S3_WatchdogOverrunTrip",
            "Watchdog",
            TryEvaluateGuarded(watchdogCheck),
            "ElapsedMs > WatchdogMs latches W_FAULT_HS03 and cuts off OutputIntent",
            hasPhysical,
            "Watchdog overrun guard verified in SCAN-1 and 5-Zone ST kernel.");
        
        // 4. S4_SensorConflictTrip
        var s4 = BuildAdversarialResult(
            "S4_SensorConflictTrip",
            "Barrier_B0",
            TryEvaluateGuarded(hs02Probe),
            "AdvIn AND RetIn simultaneous high latches W_FAULT_HS02",
            hasIoBindings,
            hasIoBindings
                ? "Physical I/O bindings present."
                : "Model uses virtual/open-loop sensing without dual physical end-stop inputs; engine B0 fault injection verified.");
        
        // 5. S5_ChatterFilterRejection
        var s5 = BuildAdversarialResult(
            "S5_ChatterFilterRejection",
            "Barrier_B0",
            TryEvaluateGuarded(chatterCheck),
            "Transient pulse < SensingMs rejected without starting OutputIntent",
            hasIoBindings || hasPulseLatch,
            (hasIoBindings || hasPulseLatch) ? "Sensing filter policy active." : "No physical or pulse/latch sensing filter declared in model; engine B0 fault injection verified.");
        
        // 5b. S6_HS01_PreLitSensorShortTrip
        var s6 = BuildAdversarialResult(
            "S6_HS01_PreLitSensorShortTrip",
            "Barrier_B0_HS01",
            TryEvaluateGuarded(hs01Probe),
            "HS01 completion sensor ON before start (short) detected",
            hasIoBindings,
            hasIoBindings ? "Physical cylinder sensor bindings present." : "No physical cylinder end-stop sensors bound in model; engine B0 HS01 fault injection verified.");
        
        // 5c. S7_HS02_DualSensorShortTrip
        var s7 = BuildAdversarialResult(
            "S7_HS02_DualSensorShortTrip",
            "Barrier_B0_HS02",
            TryEvaluateGuarded(dualSensorCheck),
            "HS02 dual end-stop sensor short detected",
            hasIoBindings,
            hasIoBindings ? "Physical cylinder sensor bindings present." : "No physical cylinder end-stop sensors bound in model; engine B0 HS02 fault injection verified.");
        
        // 5d. S8_HS03_ArrivalTimeoutTrip
        var s8 = BuildAdversarialResult(
            "S8_HS03_ArrivalTimeoutTrip",
            "Barrier_B0_HS03",
            TryEvaluateGuarded(arrivalCheck),
            "HS03 target arrival timeout detected",
            hasIoBindings,
            hasIoBindings ? "Physical cylinder sensor bindings present." : "No physical cylinder end-stop sensors bound in model; engine B0 HS03 fault injection verified.");
        
        // 5e. S9_HS04_PositionLossTrip
        var s9 = BuildAdversarialResult(
            "S9_HS04_PositionLossTrip",
            "Barrier_B0_HS04",
            TryEvaluateGuarded(hs04Check),
            "HS04 post-Finish position loss / chatter > 3 detected",
            hasIoBindings,
            hasIoBindings ? "Physical cylinder sensor bindings present." : "No physical cylinder end-stop sensors bound in model; engine B0 HS04 fault injection verified.");
        
        // Order here fixes the order of results in the report.
        var results = ListModule.OfArray(new[] { s1, s2, s3, s4, s5, s6, s7, s8, s9 });
        var passCount = ListModule.Filter<AdversarialScenarioResult>(PassVerdictPredicate.Instance, results).Length;
        var detectedCount = ListModule.Filter<AdversarialScenarioResult>(DetectedFlagPredicate.Instance, results).Length;
        // ADVERSARIAL_PASS needs every result to pass. Otherwise any failing verdict gives
        // ADVERSARIAL_FAIL, and the rest is ADVERSARIAL_PARTIAL. For example, seven passes plus
        // two results that neither pass nor fail gives PARTIAL.
        var overallStatus = passCount == results.Length ? "ADVERSARIAL_PASS" : (ListModule.Exists<AdversarialScenarioResult>(FailVerdictPredicate.Instance, results) ? "ADVERSARIAL_FAIL" : "ADVERSARIAL_PARTIAL");
        // Passes the total, pass and detected counts together with the full result list.
        return new AdversarialSuiteReport(overallStatus, "engine", true, results.Length, passCount, detectedCount, results);
    }

    /// <summary>
    /// Returns Some with the durations stored under the work's Id if that list is non-empty, else
    /// those under its QualifiedId if non-empty, else None. An empty list under Id therefore falls
    /// through. For example, with {"A": [], "L.A": [120]}, a work with Id "A" and QualifiedId "L.A"
    /// yields Some [120].
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<int>> TryGetObservedDurations(
        Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<int>> observedDurationsMs,
        IrWork w)
    {
        var byId = Microsoft.FSharp.Collections.MapModule.TryFind(w.Id, observedDurationsMs);
        if (byId != null && byId.Value.TailOrNull != null)
        {
            return byId;
        }
        var byQualified = Microsoft.FSharp.Collections.MapModule.TryFind(w.QualifiedId, observedDurationsMs);
        if (byQualified != null && byQualified.Value.TailOrNull != null)
        {
            return byQualified;
        }
        // A null FSharpOption is F#'s None.
        return null;
    }

    /// <summary>
    /// Two-case tagged value where tag 0 is ModelInputPolicy and tag 1 is SensorInputPolicy. Each
    /// case is a shared singleton, and equality, hashing and ordering all depend on the tag alone.
    /// </summary>
    [Serializable]
    internal sealed class ScanInputPolicy : IEquatable<ScanInputPolicy>, IStructuralEquatable, IComparable<ScanInputPolicy>, IComparable, IStructuralComparable
    {
        internal readonly int _tag;
        internal static readonly ScanInputPolicy _unique_ModelInputPolicy = new ScanInputPolicy(0);
        internal static readonly ScanInputPolicy _unique_SensorInputPolicy = new ScanInputPolicy(1);

        internal ScanInputPolicy(int tag)
        {
            _tag = tag;
        }

        internal static ScanInputPolicy ModelInputPolicy => _unique_ModelInputPolicy;
        internal bool IsModelInputPolicy => Tag == 0;
        internal static ScanInputPolicy SensorInputPolicy => _unique_SensorInputPolicy;
        internal bool IsSensorInputPolicy => Tag == 1;
        internal int Tag => _tag;

        public override string ToString() => _tag == 0 ? "ModelInputPolicy" : "SensorInputPolicy";

        /// <summary>
        /// Orders by tag, so ModelInputPolicy sorts before SensorInputPolicy, and any instance
        /// sorts after null.
        /// </summary>
        public int CompareTo(ScanInputPolicy obj) => obj == null ? 1 : _tag - obj._tag;

        /// <summary>
        /// The cast throws InvalidCastException when obj is not a ScanInputPolicy. The comparer in
        /// the next overload is ignored.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((ScanInputPolicy)obj);

        public int CompareTo(object obj, IComparer comp) => CompareTo((ScanInputPolicy)obj);

        /// <summary>
        /// The supplied comparer plays no part, so both hash overloads agree and return the tag.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => _tag;

        public override int GetHashCode() => _tag;

        internal bool Equals(ScanInputPolicy obj, IEqualityComparer comp) => obj != null && _tag == obj._tag;

        public bool Equals(object obj, IEqualityComparer comp) => obj is ScanInputPolicy other && Equals(other, comp);

        public bool Equals(ScanInputPolicy obj) => obj != null && _tag == obj._tag;

        public override bool Equals(object obj) => obj is ScanInputPolicy other && Equals(other);
    }

    /// <summary>
    /// Takes the name half of a (name, int) pair.
    /// </summary>
    internal sealed class FirstItemSelector : FSharpFunc<Tuple<string, int>, string>
    {
        public override string Invoke(Tuple<string, int> tupledArg) => tupledArg.Item1;

        internal static readonly FirstItemSelector Instance = new FirstItemSelector();
    }

    /// <summary>
    /// Turns one (root, entries) group into a trace token state. The state holds the entry names
    /// sorted ascending and the descendant roots that descendantRoots finds in the lineage map held
    /// by this instance.
    /// </summary>
    internal sealed class PartTokenStateMapper : FSharpFunc<Tuple<int, FSharpList<Tuple<string, int>>>, PartTraceTokenState>
    {
        /// <summary>
        /// Lineage map fixed at construction and read on every Invoke; this is the only mapper here
        /// that carries state and so has no shared Instance.
        /// </summary>
        public FSharpMap<int, FSharpList<int>> lineage;

        internal PartTokenStateMapper(FSharpMap<int, FSharpList<int>> lineage)
        {
            this.lineage = lineage;
        }

        public override PartTraceTokenState Invoke(Tuple<int, FSharpList<Tuple<string, int>>> tupledArg)
        {
            var root = tupledArg.Item1;
            var entries = tupledArg.Item2;
            // Sorting does not remove duplicates, so a name appearing twice in the group appears
            // twice in the result.
            var names = ListModule.Sort<string>(ListModule.Map<Tuple<string, int>, string>(FirstItemSelector.Instance, entries));
            return new PartTraceTokenState(root, names, descendantRoots(lineage, root));
        }
    }

    /// <summary>
    /// Takes the integer key of a (root, entries) group.
    /// </summary>
    internal sealed class FirstIntSelector : FSharpFunc<Tuple<int, FSharpList<Tuple<string, int>>>, int>
    {
        public override int Invoke(Tuple<int, FSharpList<Tuple<string, int>>> tupledArg) => tupledArg.Item1;

        internal static readonly FirstIntSelector Instance = new FirstIntSelector();
    }

    /// <summary>
    /// Takes the integer half of a (name, int) pair, the value that keys the (root, entries) groups
    /// PartTokenStateMapper receives.
    /// </summary>
    internal sealed class PartTokenGroupKey : FSharpFunc<Tuple<string, int>, int>
    {
        public override int Invoke(Tuple<string, int> tupledArg) => tupledArg.Item2;

        internal static readonly PartTokenGroupKey Instance = new PartTokenGroupKey();
    }

    /// <summary>
    /// Keeps pairs whose count is strictly positive; zero and negative counts are dropped.
    /// </summary>
    internal sealed class PositiveCountFilter : FSharpFunc<Tuple<string, int>, bool>
    {
        public override bool Invoke(Tuple<string, int> tupledArg) => tupledArg.Item2 > 0;

        internal static readonly PositiveCountFilter Instance = new PositiveCountFilter();
    }

    internal sealed class PartAssemblyMapper : FSharpFunc<Tuple<int, FSharpList<int>>, PartTraceAssembly>
    {
        public override PartTraceAssembly Invoke(Tuple<int, FSharpList<int>> tupledArg)
        {
            // Removes duplicates, then sorts ascending, so (4, [7, 2, 7]) becomes (4, [2, 7]).
            return new PartTraceAssembly(tupledArg.Item1, ListModule.Sort<int>(ListModule.Distinct<int>(tupledArg.Item2)));
        }

        internal static readonly PartAssemblyMapper Instance = new PartAssemblyMapper();
    }

    internal sealed class SecondStringSelector : FSharpFunc<Tuple<string, string>, string>
    {
        public override string Invoke(Tuple<string, string> tupledArg) => tupledArg.Item2;

        internal static readonly SecondStringSelector Instance = new SecondStringSelector();
    }

    /// <summary>
    /// Reduces a name group to the name plus the second strings of its pairs, in their original
    /// order. For example, ("X", [("X","a"), ("X","b")]) becomes ("X", ["a", "b"]).
    /// </summary>
    internal sealed class NameWithValuesMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
    {
        public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
        {
            return new Tuple<string, FSharpList<string>>(
                tupledArg.Item1,
                ListModule.Map<Tuple<string, string>, string>(SecondStringSelector.Instance, tupledArg.Item2));
        }

        internal static readonly NameWithValuesMapper Instance = new NameWithValuesMapper();
    }

    /// <summary>
    /// Keys an edge pair by its source ref.
    /// </summary>
    internal sealed class EdgeSourceKey : FSharpFunc<Tuple<string, string>, string>
    {
        public override string Invoke(Tuple<string, string> tupledArg) => tupledArg.Item1;

        internal static readonly EdgeSourceKey Instance = new EdgeSourceKey();
    }

    internal sealed partial class EdgeCollector : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
    {
        /// <summary>
        /// Stateless, so one shared instance serves all callers.
        /// </summary>
        internal static readonly EdgeCollector Instance = new EdgeCollector();
        /// <summary>Every source of the group paired with every target that is not an exit.</summary>
        public override global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> Invoke(global::Melronor.Ir.IrEdgeGroup ed)
        {
            // Sources form the outer loop and targets the inner loop, and duplicate pairs are
            // kept. For example, sources [a, b] with targets [c, d], where IsExitFilter accepts d,
            // give [(a, c), (b, c)].
            var pairs = new global::System.Collections.Generic.List<global::System.Tuple<string, string>>();
            foreach (global::Melronor.Core.EndpointItem s in ed.Sources)
                foreach (global::Melronor.Core.EndpointItem t in ed.Targets)
                    if (!RuntimeEngine.IsExitFilter.Shared.Invoke(t)) pairs.Add(global::System.Tuple.Create(s.Ref, t.Ref));
            return global::Microsoft.FSharp.Collections.ListModule.OfSeq(pairs);
        }
    }

    /// <summary>
    /// Keeps edge groups that are neither explicit resets nor self-cycles; either flag alone
    /// excludes the group.
    /// </summary>
    internal sealed class EdgeGroupFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        public override bool Invoke(IrEdgeGroup e) => !e.IsExplicitReset && !e.IsSelfCycle;

        internal static readonly EdgeGroupFilter Instance = new EdgeGroupFilter();
    }
}
