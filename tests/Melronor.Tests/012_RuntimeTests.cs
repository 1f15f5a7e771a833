using System;
using System.Threading;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 012 (Melronor.Runtime): the SILS closed-loop simulation that melronor.sim.step,
    /// melronor.verify.run and the production tools drive — a DS2 source compiled to its IR and
    /// run for a bounded number of scans through DsRtSilsRuntime.
    /// NOTE for the lead: written before 012 builds; the DS2 text uses the ds2 v2 project form
    /// that the 017 tests use.
    /// </summary>
    public class RuntimeTests
    {
        const string TwoWorks =
            "ds2 v2;\n" +
            "project App {\n" +
            "  active AppControl;\n" +
            "  system AppControl {\n" +
            "    flow Main {\n" +
            "      work W1 { duration 20ms; }\n" +
            "      work W2 { duration 20ms; }\n" +
            "    }\n" +
            "  }\n" +
            "}\n";

        static DsRtSilsRuntime.DsRtSilsRunSummary Run(string runId, string src, FSharpList<PlantProgram> plants, int maxScans) =>
            DsRtSilsRuntime.runClosedLoopCustom(runId, "doc-" + runId, src, plants, "W1", "W2", 10, maxScans, DsRtSilsRuntime.emptyInjection, 64);

        [Fact]
        public void BoundedRunReportsWorkStateChangesInOrder()
        {
            var s = Run("t-order", TwoWorks, FSharpList<PlantProgram>.Empty, 200);
            Assert.True(s.TotalScans <= 200);
            // The sampled frames carry each work's phase per scan; W1 must go before it finishes.
            int going = -1, finished = -1, i = 0;
            foreach (JsonNode frame in s.SampledFramesJson)
            {
                string text = frame.ToJsonString();
                if (going < 0 && text.Contains("W1") && text.Contains("Going")) going = i;
                if (finished < 0 && text.Contains("W1") && text.Contains("Finish")) finished = i;
                i++;
            }
            if (finished >= 0) Assert.True(going >= 0 && going <= finished);
        }

        [Fact]
        public void UnexecutableModelIsReportedNotThrown()
        {
            // No plant is bound for a model that needs plant I/O: the runtime must answer with a
            // verdict instead of throwing, and must not fall back to the model step.
            var s = Run("t-unbound", TwoWorks, FSharpList<PlantProgram>.Empty, 50);
            Assert.NotNull(s.Verdict);
            Assert.Equal(0, s.UsesModelStep);
        }

        [Fact]
        public void BrokenSourceIsReportedAsVerdict()
        {
            var s = Run("t-broken", "system {", FSharpList<PlantProgram>.Empty, 10);
            Assert.NotEqual("PASS", s.Verdict);
            Assert.False(s.Completed);
        }

        [Fact]
        public void ZeroScanBudgetRunsNoScan()
        {
            var s = Run("t-zero", TwoWorks, FSharpList<PlantProgram>.Empty, 0);
            Assert.Equal(0L, s.TotalScans);
            Assert.False(s.Completed);
        }

        // --- The SILS scan kernel (RuntimeEngine.stepScan1 / runScans), which the host's
        // melronor.sim.step and verify.run and 008 simulate rest on. (012 kernel helper)
        static ControlProjectIr Linked() =>
            IrLowering.lowerSdfToIr(Melronor.Core.CoreEngine.parseDs2ToSdf(
                TwoWorks.Replace("      work W2 { duration 20ms; }\n", "      work W2 { duration 20ms; }\n      W1 > W2;\n")), 10);

        static string PhaseOf(ScanSnapshot s, string suffix)
        {
            foreach (var kv in s.phaseMap) if (kv.Key.EndsWith(suffix)) return kv.Value;
            return null;
        }

        [Fact]
        public void ScanRunGoesThroughTheEdgeInOrder()
        {
            ControlProjectIr ir = Linked();
            string w1 = null;
            foreach (IrWork w in ir.Works) if (w.Id.EndsWith("W1")) w1 = w.Id;
            var stim = MapModule.OfList(FSharpList<Tuple<int, FSharpSet<string>>>.Cons(Tuple.Create(0, SetModule.Singleton(w1)), FSharpList<Tuple<int, FSharpSet<string>>>.Empty));
            var snaps = RuntimeEngine.runScans(ir, 12, stim, MapModule.Empty<string, int>());
            Assert.Equal(12, snaps.Length);
            int w1Going = -1, w1Done = -1, w2Going = -1, i = 0;
            foreach (ScanSnapshot s in snaps)
            {
                if (w1Going < 0 && PhaseOf(s, "W1") == "Going") w1Going = i;
                if (w1Done < 0 && PhaseOf(s, "W1") == "Finish") w1Done = i;
                if (w2Going < 0 && PhaseOf(s, "W2") == "Going") w2Going = i;
                i++;
            }
            Assert.Equal(0, w1Going);
            Assert.True(w1Done > w1Going);
            Assert.True(w2Going > w1Done);
        }

        [Fact]
        public void EdgeFiresOncePerSourceExecution()
        {
            var consumed = MapModule.Empty<int, FSharpList<int>>().Add(3, ListModule.OfSeq(new[] { 1, 2 }));
            Assert.False(RuntimeEngine.isEdgeUnconsumed(consumed, 3, ListModule.OfSeq(new[] { 1, 2 })));
            Assert.True(RuntimeEngine.isEdgeUnconsumed(consumed, 3, ListModule.OfSeq(new[] { 1, 3 })));
            Assert.True(RuntimeEngine.isEdgeUnconsumed(consumed, 4, ListModule.OfSeq(new[] { 1, 2 })));
        }

        [Fact]
        public void WithoutStimulusNothingStarts()
        {
            ControlProjectIr ir = Linked();
            var snaps = RuntimeEngine.runScans(ir, 5, MapModule.Empty<int, FSharpSet<string>>(), MapModule.Empty<string, int>());
            foreach (ScanSnapshot s in snaps)
                foreach (var kv in s.outputFlags) Assert.False(kv.Value);
        }

        // Candidate ordering rests on EligStampKey: an earlier eligibility stamp goes first, also
        // across the counter wrap, and a work with no stamp (not eligible) goes last.
        [Fact]
        public void EligibilityStampsOrderAcrossTheWrapAndNoStampLast()
        {
            var early = RuntimeEngine.EligStampKey.NewEligStampKey(10);
            var later = RuntimeEngine.EligStampKey.NewEligStampKey(20);
            var beforeWrap = RuntimeEngine.EligStampKey.NewEligStampKey(2147483600);
            var afterWrap = RuntimeEngine.EligStampKey.NewEligStampKey(5);
            var none = RuntimeEngine.EligStampKey.NewEligStampKey(-1);
            Assert.True(early.CompareTo(later) < 0);
            Assert.True(beforeWrap.CompareTo(afterWrap) < 0);
            Assert.True(none.CompareTo(early) > 0);
            Assert.Equal(0, none.CompareTo(RuntimeEngine.EligStampKey.NewEligStampKey(2147483646)));
        }

        // A guard that cannot be evaluated gives the admission check's fallback; any other fault
        // still propagates.
        [Fact]
        public void UnevaluableGuardFallsBackOtherFaultsPropagate()
        {
            var faulting = Microsoft.FSharp.Core.FuncConvert.FromFunc<Microsoft.FSharp.Core.Unit, bool>(_ => throw new TokenWriteMaskConflictException("conflict", "f", "fork", "w1", "1", "w2", "2"));
            Assert.True(RuntimeEngine.EvaluateOrDefault(true, faulting));
            Assert.False(RuntimeEngine.EvaluateOrDefault(false, faulting));
            var broken = Microsoft.FSharp.Core.FuncConvert.FromFunc<Microsoft.FSharp.Core.Unit, bool>(_ => throw new InvalidOperationException());
            Assert.Throws<InvalidOperationException>(() => RuntimeEngine.EvaluateOrDefault(true, broken));
        }

        // --- SILS control (SilsControl.evaluateObservedWithLatchResumes through SilsRuntime.Machine) ---
        // NOTE for the lead: needs SilsIrCompiler.compileWithOptions (004) to exist.
        const string SilsTwoWorks =
            "ds2 v2;\nproject SilsSmall {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A;\n      work B;\n      A => B;\n    }\n  }\n}\n";

        static SilsProgram SilsProgramOf(string src)
        {
            // The program's callers (HostSils, XilsEquivalenceRuntime) hand on at least one compiled Plant program.
            var profile = JsonNode.Parse("{\"modelId\":\"idle\",\"ports\":[],\"axes\":[],\"couplings\":[],\"sensors\":[]}").AsObject();
            var instance = JsonNode.Parse("{\"instanceId\":\"idle1\",\"modelSha256\":\"" + PlantIrCompiler.modelSha256(profile) + "\",\"periodNs\":10000000,\"maxEventsPerStep\":16,\"channels\":{},\"initialState\":{},\"parameterOverrides\":{}}").AsObject();
            var plants = FSharpList<PlantProgram>.Cons(PlantIrCompiler.compile(profile, instance), FSharpList<PlantProgram>.Empty);
            // Like HostSelfTest/HostWorkbench, give the run a watchdog budget of its own.
            return SilsIrCompiler.compileWithOptions(src, plants, "A", new SilsExecutionOptions(Microsoft.FSharp.Core.FSharpOption<int>.Some(10000), FSharpList<SilsSensorSequence>.Empty));
        }

        [Fact]
        public void SilsStepBootsEntryOnceAndRunsTheEdgeInOrder()
        {
            SilsProgram program = SilsProgramOf(SilsTwoWorks);
            var machine = SilsRuntime.create(program, "run-1", "doc-1");
            machine.Command("c1", "g1", "START");
            var empty = MapModule.Empty<string, FSharpMap<string, FSharpList<PlantDisturbance>>>();
            int aGoing = -1, aDone = -1, bGoing = -1, aStarts = 0, lastExec = 0;
            for (int i = 0; i < 20; i++)
            {
                SilsFrame f = machine.Step(empty);
                Assert.Null(f.frameFault);
                foreach (var kv in f.frameControl.KernelState.works)
                {
                    if (kv.Key.EndsWith("A"))
                    {
                        if (aGoing < 0 && !kv.Value.phaseValue.IsReady) aGoing = i;
                        if (aDone < 0 && kv.Value.phaseValue.IsFinish) aDone = i;
                        if (kv.Value.execIdValue != lastExec) { aStarts++; lastExec = kv.Value.execIdValue; }
                    }
                    if (kv.Key.EndsWith("B") && bGoing < 0 && !kv.Value.phaseValue.IsReady) bGoing = i;
                }
            }
            Assert.Equal(0, aGoing);
            // A work without duration finishes in its start scan (TryCompleteWork).
            Assert.True(aDone >= aGoing);
            Assert.True(bGoing > aDone);
            Assert.Equal(1, aStarts);
        }

        [Fact]
        public void SilsClosedGateStartsNothing()
        {
            SilsProgram program = SilsProgramOf(SilsTwoWorks);
            SilsControlState state = SilsControl.initialize(program);
            var image = new SilsInputImage("run-1", program.ManifestSha256, 0L, MapModule.Empty<string, PlantValue>());
            SilsControlCommit c = SilsControl.evaluateObservedWithLatchResumes(null, program, "run-1", state, image, MapModule.Empty<string, int>(), false);
            foreach (var kv in c.ControlState.KernelState.works) Assert.False(kv.Value.phaseValue.IsGoing);
            Assert.Equal(0, c.ControlState.KernelState.originBootStage);
        }

        [Fact]
        public void GuardObservationReportsOutcomeAndEvaluationErrors()
        {
            var seen = new System.Collections.Generic.List<ControlRuntimeDecision>();
            var observer = Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, Microsoft.FSharp.Core.Unit>>.Some(
                Microsoft.FSharp.Core.FuncConvert.FromFunc<ControlRuntimeDecision, Microsoft.FSharp.Core.Unit>(d => { seen.Add(d); return null; }));
            var env = MapModule.Empty<string, ScalarValue>();
            Assert.True(SilsControlObservation.guard(observer, 3, "W1", Microsoft.FSharp.Core.FSharpOption<string>.Some("x"), env,
                Microsoft.FSharp.Core.FuncConvert.FromFunc<Microsoft.FSharp.Core.Unit, bool>(_ => true)));
            Assert.Equal("GUARD_TRUE", seen[0].ReasonText);
            Assert.Throws<InvalidOperationException>(() => SilsControlObservation.guard(observer, 3, "W1", null, env,
                Microsoft.FSharp.Core.FuncConvert.FromFunc<Microsoft.FSharp.Core.Unit, bool>(_ => throw new InvalidOperationException("boom"))));
            Assert.Equal("INPUT_EVALUATION_ERROR", seen[1].ReasonText);
            Assert.Null(seen[1].ResultFlag);
        }
        // --- The plant transport kernel the SILS device step runs (PlantTransportRuntime.step):
        // cylinder motion and its sensor edges, conveyor chains, photoeyes and closed gates. (012 runtime helper)
        static PlantProgram PlantWithPeriod(long periodNs) =>
            new PlantProgram("s", "c", "m", "i", periodNs, FSharpList<PlantPort>.Empty, FSharpList<PlantAxis>.Empty, FSharpList<PlantCoupling>.Empty,
                FSharpList<string>.Empty, FSharpList<PlantWindowSensor>.Empty, null, 64, "{}", "{}", "", "", "");

        static PlantPort BoolIn(string id) => new PlantPort(id, PlantPortDirection.ActuatorInput, PlantPortType.PlantBoolType, PlantUnit.Unitless, "ch." + id, "Sys", null);

        static System.Collections.Generic.List<PlantFeatureEvent> Advance(bool extend, bool air, double from, out PlantPneumaticState next)
        {
            var ports = ListModule.OfArray(new[] { BoolIn("ext"), BoolIn("ret"), BoolIn("air") });
            var pmap = MapModule.OfSeq(System.Linq.Enumerable.Select(ports, p => Tuple.Create(p.Id, p)));
            var roles = MapModule.OfArray(new[] { Tuple.Create("extend", "ext"), Tuple.Create("retract", "ret"), Tuple.Create("airSupply", "air") });
            var cyl = new PlantPneumatic("C1", "C1.joint", new PlantSolverRef("PNEUMATIC_VALVE_STROKE", "1"), "5_2_BISTABLE", 0.05, 0.0, 1.0, 1.0, 0L, roles, 0.005);
            var image = new PlantOutputImage("r", "h", 0L, MapModule.OfArray(new[] {
                Tuple.Create("ch.ext", PlantValue.NewPlantBool(extend)), Tuple.Create("ch.ret", PlantValue.NewPlantBool(!extend)), Tuple.Create("ch.air", PlantValue.NewPlantBool(air)) }));
            var old = new PlantPneumaticState(from, 0.0, extend ? 1 : -1, extend ? 1 : -1, 0L, true, null);
            var events = new System.Collections.Generic.List<PlantFeatureEvent>();
            next = PlantTransportRuntime.advancePneumatic(PlantWithPeriod(100_000_000L), pmap, image, cyl, old, FSharpList<PlantDisturbance>.Empty, events);
            return events;
        }

        [Fact]
        public void CylinderStopsAtTheStrokeAndTimesItsSensorEdgesOnTheRealPath()
        {
            var events = Advance(true, true, 0.0, out var next);
            Assert.Equal(0.05, next.Position, 9);
            Assert.Equal(0.0, next.Velocity);
            // 1 m/s: the retracted window (0.005) is left at 5 ms, the extended one (0.045) entered at 45 ms,
            // although the 100 ms period runs on after the end stop.
            Assert.Contains(events, e => e.Kind == "SENSOR_WINDOW_EXIT" && e.SubjectId == "C1.retracted" && e.OffsetNs == 5_000_000L);
            Assert.Contains(events, e => e.Kind == "SENSOR_WINDOW_ENTER" && e.SubjectId == "C1.extended" && e.OffsetNs == 45_000_000L);
        }

        [Fact]
        public void CylinderWithoutAirHoldsAndReportsPressureLoss()
        {
            var events = Advance(true, false, 0.02, out var next);
            Assert.Equal(0.02, next.Position);
            Assert.Contains(events, e => e.Kind == "PNEUMATIC_PRESSURE_LOST");
        }

        static PlantConveyor Belt(string id, double length, string next, params PlantPhotoeye[] eyes) =>
            new PlantConveyor(id, id + ".axis", new PlantSolverRef("COULOMB_BELT", "1"), length, next == null ? null : Microsoft.FSharp.Core.FSharpOption<string>.Some(next),
                id + ".gate", id + ".count", id + ".blocked", 0.5, 1_000_000L, FSharpList<PlantInitialProduct>.Empty, ListModule.OfArray(eyes));

        [Fact]
        public void ChainedBeltsShareOneChainAndPhotoeyesSeeTheBodyBetweenHeadAndTail()
        {
            var belts = ListModule.OfArray(new[] { Belt("A", 2.0, "B"), Belt("B", 3.0, null, new PlantPhotoeye("B.eye1", 0.4, "p1"), new PlantPhotoeye("B.eye2", 0.7, "p2")) });
            var origins = PlantTransportRuntime.topology(belts).Item2;
            Assert.Equal(Tuple.Create("A", 2.0), origins["B"]);
            var body = new PlantProductState("P1", Microsoft.FSharp.Core.FSharpOption<string>.Some("B"), 0.5, 0.0, 0.2, 1.0);
            var eyes = PlantTransportRuntime.eyes(belts, origins, MapModule.OfArray(new[] { Tuple.Create("P1", body) }));
            Assert.True(eyes["B.eye1"]);
            Assert.False(eyes["B.eye2"]);
        }

        [Fact]
        public void ClosedGateHoldsTheBodyAndTheOneBehindStopsAtItsTail()
        {
            var front = new PlantTransportRuntime.Body(new PlantProductState("F", Microsoft.FSharp.Core.FSharpOption<string>.Some("A"), 1.95, 0.3, 0.2, 1.0), "A", 1.95, 2.05, 0.3);
            var back = new PlantTransportRuntime.Body(new PlantProductState("K", Microsoft.FSharp.Core.FSharpOption<string>.Some("A"), 1.70, 0.3, 0.2, 1.0), "A", 1.70, 1.85, 0.3);
            var gate = new PlantTransportRuntime.Barrier("A", 2.0, "A");
            var contacts = new System.Collections.Generic.List<PlantContactState>();
            var solved = PlantTransportRuntime.solveContacts(ListModule.OfArray(new[] { back, front }), ListModule.OfArray(new[] { gate }), contacts, new System.Collections.Generic.List<PlantFeatureEvent>(), 1_000_000L);
            var f = System.Linq.Enumerable.Single(solved, b => b.productState.Id == "F");
            var k = System.Linq.Enumerable.Single(solved, b => b.productState.Id == "K");
            Assert.Equal(2.0, f.candidatePosition, 9);
            Assert.Equal(0.0, f.speedValue);
            Assert.Equal(1.80, k.candidatePosition, 9);
            Assert.Contains(contacts, c => c.ProductId == "F" && c.OtherId == "A");
            Assert.Contains(contacts, c => c.ProductId == "K" && c.OtherId == "F");
        }
    }

    /// <summary>
    /// Part 012, the verification job (melronor.verify.run -> RuntimeEngine.verifyIrAndStEquivalence):
    /// the IR of a small DS2 source run scan by scan against the project's generated ST run on the
    /// zero-AST register interpreter. (012-B helper)
    /// </summary>
    public class RuntimeVerificationTests
    {
        const string Linked =
            "ds2 v2;\n" +
            "project App {\n" +
            "  active AppControl;\n" +
            "  system AppControl {\n" +
            "    flow Main {\n" +
            "      work W1 { duration 20ms; }\n" +
            "      work W2 { duration 20ms; }\n" +
            "      W1 > W2;\n" +
            "    }\n" +
            "  }\n" +
            "}\n";

        static ControlProjectIr Ir() => IrLowering.lowerSdfToIr(Melronor.Core.CoreEngine.parseDs2ToSdf(Linked), 10);

        static string WorkId(ControlProjectIr ir, string suffix)
        {
            foreach (IrWork w in ir.Works) if (w.Id.EndsWith(suffix)) return w.Id;
            return null;
        }

        static FSharpMap<int, FSharpSet<string>> StartAt0(string wid) =>
            MapModule.OfList(FSharpList<Tuple<int, FSharpSet<string>>>.Cons(Tuple.Create(0, SetModule.Singleton(wid)), FSharpList<Tuple<int, FSharpSet<string>>>.Empty));

        static string St(ControlProjectIr ir) => Melronor.Codegen.CodegenEngine.generateSt5Zone(ir, "LS_XG5000_XGI_COMPACT/1");

        [Fact]
        public void IrRunAndStRunAgree()
        {
            ControlProjectIr ir = Ir();
            VerificationReport report = RuntimeEngine.verifyIrAndStEquivalence(ir, 8, MapModule.Empty<string, int>(), true);
            Assert.Equal("VERIFIED_PASS", report.EvidenceStatus);
            Assert.Null(report.FirstDivergence);
            Assert.Equal(8, report.StTrace.Length);
            string w2 = WorkId(ir, "W2");
            int i = 0;
            foreach (ScanSnapshot st in report.StTrace)
            {
                Assert.Equal(report.IrTrace[i].phaseMap[w2], st.phaseMap[w2]);
                i++;
            }
            Assert.Equal("Finish", report.StTrace[7].phaseMap[w2]);
        }

        // The ST run takes its timing from the program text, not from the IR: a longer duration in
        // the ST finishes later than the IR run, which is what the comparison must catch.
        [Fact]
        public void StRunFollowsTheProgramNotTheIr()
        {
            ControlProjectIr ir = Ir();
            string w1 = WorkId(ir, "W1");
            string slow = St(ir).Replace("W_W1_DURATION_MS : DINT := 20;", "W_W1_DURATION_MS : DINT := 40;");
            var st = RuntimeEngine.runZeroAstStVerifierWithCancellation(slow, ir, 6, StartAt0(w1), MapModule.Empty<string, int>(), CancellationToken.None);
            var irRun = RuntimeEngine.runScans(ir, 6, StartAt0(w1), MapModule.Empty<string, int>());
            Assert.Equal("Finish", irRun[2].phaseMap[w1]);
            Assert.Equal("Going", st[2].phaseMap[w1]);
            Assert.Equal("Finish", st[4].phaseMap[w1]);
        }

        // The program resets every start signal at scan start; only the scan's stimulus may start a work.
        [Fact]
        public void StRunWithoutStimulusStartsNothing()
        {
            ControlProjectIr ir = Ir();
            var st = RuntimeEngine.runZeroAstStVerifierWithCancellation(St(ir), ir, 5, MapModule.Empty<int, FSharpSet<string>>(), MapModule.Empty<string, int>(), CancellationToken.None);
            Assert.Equal(5, st.Length);
            foreach (ScanSnapshot s in st)
                foreach (var kv in s.phaseMap) Assert.Equal("Ready", kv.Value);
        }

        [Fact]
        public void StRunStopsAtTheFirstAcceptedSnapshotAndKeepsIt()
        {
            ControlProjectIr ir = Ir();
            string w2 = WorkId(ir, "W2");
            var st = RuntimeEngine.runZeroAstStUntil(St(ir), ir, 20, StartAt0(WorkId(ir, "W1")), MapModule.Empty<string, int>(), CancellationToken.None,
                Microsoft.FSharp.Core.FuncConvert.FromFunc<ScanSnapshot, bool>(s => s.phaseMap[w2] == "Going"));
            Assert.Equal(4, st.Length);
            Assert.Equal("Going", st[3].phaseMap[w2]);
        }

        [Fact]
        public void InitialTokensSeedTheTokenRegisters()
        {
            ControlProjectIr ir = Ir();
            string w1 = WorkId(ir, "W1");
            var st = RuntimeEngine.runZeroAstStVerifierWithCancellation(St(ir), ir, 1, MapModule.Empty<int, FSharpSet<string>>(), MapModule.Empty<string, int>().Add(w1, 7), CancellationToken.None);
            Assert.Equal(7, st[0].tokenCounts[w1]);
        }

        [Fact]
        public void CancelledVerificationIsReportedNotThrown()
        {
            var cts = new CancellationTokenSource();
            cts.Cancel();
            VerificationReport report = RuntimeEngine.verifyIrAndStEquivalenceWithCancellation(Ir(), 8, MapModule.Empty<string, int>(), MapModule.Empty<int, FSharpSet<string>>(), true, cts.Token,
                Microsoft.FSharp.Core.FuncConvert.FromAction<Tuple<int, int>>(_ => { }));
            Assert.Equal("CANCELLED", report.EvidenceStatus);
        }
    }
}

namespace Melronor.Tests
{
    using System.Linq;
    using Melronor.Core;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// Part 012, the HMI operator job (002 HostHmi applyOperatorStep): OperatorSession.Step runs one
    /// operator scan (admission, start, settle) and Command applies the panel commands. (012-A helper)
    /// </summary>
    public class OperatorSessionTests
    {
        const string Src =
            "ds2 v2;\nproject OpSmall {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";

        static OperatorSession Session(string mode)
        {
            AuthoringResult analysis = AuthoringEngine.analyze(Src);
            SdfDocument doc = CoreEngine.parseDs2ToSdf(Src);
            ControlProjectIr ir = IrLowering.lowerSdfToIr(doc, 10);
            HmiBindingPlan plan = HmiBinding.lower(analysis, doc, ir);
            FSharpMap<string, IrWork> byAuthoring = MapModule.Empty<string, IrWork>();
            foreach (AuthoringWork aw in analysis.works)
                byAuthoring = byAuthoring.Add(aw.id, ir.Works.First(w => w.SourceName == aw.name && w.FlowName == aw.flowName));
            FSharpMap<string, int> durations = MapModule.OfSeq(ir.Works.Select(w => Tuple.Create(w.Id, ClosedInitialGuard.effectiveClosedDurationMs(w))));
            FSharpSet<string> scope = new FSharpSet<string>(ir.Works.Select(w => w.Id));
            var mils = new MilsEngine.MilsSession(ir, durations, FSharpList<MilsCall>.Empty, MapModule.Empty<string, string>(), ir.EntryWorkIds, scope, null, MilsFrameRetention.RetainAll);
            return new OperatorSession(plan, mils, byAuthoring, MapModule.Empty<string, string>(), 10, mode);
        }

        [Fact]
        public void RequestedRoundRunsToDoneThroughTheScans()
        {
            OperatorSession s = Session("auto");
            var (request, existing) = s.Invoke("Run", "r1", "", "panel");
            Assert.False(existing);
            Assert.Equal("REQUESTED", request.Status);
            s.Step();
            Assert.Equal("RUNNING", request.Status);
            for (int i = 0; i < 10 && request.Status != "DONE"; i++) s.Step();
            Assert.Equal("DONE", request.Status);
            Assert.Contains(s.Ledger, e => e.RequestId == "r1" && e.State == "ACCEPTED");
            Assert.Equal(1, s.Lamps().Apis.Single().DoneCount);
        }

        [Fact]
        public void EmergencyStopLatchesUntilTheSwitchIsOffAndReleased()
        {
            OperatorSession s = Session("auto");
            Assert.Equal("ACCEPTED", s.Command("e1", "SAFETY_INVALIDATE", "", true).Status);
            Assert.True(s.EstopLatched);
            OperatorReceipt blocked = s.Command("e2", "RELEASE", "", false);
            Assert.Equal("REJECTED", blocked.Status);
            Assert.Equal("ESTOP", blocked.Code);
            s.Command("e3", "SAFETY_INVALIDATE", "", false);
            Assert.True(s.EstopLatched);
            Assert.Equal("ACCEPTED", s.Command("e4", "RELEASE", "", false).Status);
            Assert.False(s.EstopLatched);
        }

        [Fact]
        public void RequestUnderEmergencyStopIsRefusedAtAdmission()
        {
            OperatorSession s = Session("auto");
            s.Command("e1", "SAFETY_INVALIDATE", "", true);
            var (request, _) = s.Invoke("Run", "r1", "", "panel");
            s.Step();
            Assert.Equal("REJECTED", request.Status);
            Assert.Equal(0, s.Lamps().Apis.Single().DoneCount);
        }

        [Fact]
        public void BadModeAndUnknownLatchTargetAreRejected()
        {
            OperatorSession s = Session("auto");
            Assert.Equal("INVALID", s.Command("m1", "SET_MODE", "turbo", false).Code);
            Assert.Equal("auto", s.Mode);
            OperatorReceipt latch = s.Command("l1", "LATCH_RESUME", "", false, "NoSuchWork", null);
            Assert.Equal("REJECTED", latch.Status);
            Assert.Equal("UNDECLARED", latch.Code);
        }

        [Fact]
        public void GeneratedReceiptIdsStayUniquePastTheReceiptCap()
        {
            OperatorSession s = Session("auto");
            for (int i = 0; i < 4097; i++) s.Command("", "SET_MODE", "turbo", false);
            OperatorReceipt next = s.Command("", "SET_MODE", "turbo", false);
            Assert.Single(s.Receipts, r => r.Id == next.Id);
        }
    }

    /// <summary>
    /// Part 012, the SILS call lifecycle (SilsRuntime machine with a CallLifecycle policy): the
    /// planner turns a scan boundary into a plan, and SilsLifecycleControl runs the scan on it. (012-A helper)
    /// </summary>
    public class SilsLifecycleTests
    {
        const string SilsTwoWorks =
            "ds2 v2;\nproject SilsSmall {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A;\n      work B;\n      A => B;\n    }\n  }\n}\n";

        static SilsCallLifecycle.State Empty(int maxPending) =>
            new SilsCallLifecycle.State("run-1", maxPending, MapModule.Empty<string, SilsCallLifecycle.Entry>(), MapModule.Empty<string, string>(),
                MapModule.Empty<string, Tuple<SilsCallLifecycle.Command, SilsCallLifecycle.CommandReceipt>>(), 0L, 0L, null);

        static SilsCallLifecycle.Request Req(string callId, string device) =>
            new SilsCallLifecycle.Request(callId, "Caller", 1, "T." + callId, device, 0L, true, SetModule.Empty<string>());

        static SilsCallLifecycle.Boundary At(long scan, FSharpList<SilsCallLifecycle.Request> requests, FSharpSet<string> eligible, bool deviceReady) =>
            new SilsCallLifecycle.Boundary("run-1", scan,
                MapModule.Empty<string, SilsCallLifecycle.DeviceObservation>().Add("dev", new SilsCallLifecycle.DeviceObservation("dev", 0L, null, deviceReady, true, true, true, true)),
                requests, eligible, FSharpList<SilsCallLifecycle.Command>.Empty, FSharpList<SilsCallLifecycle.ResultReceipt>.Empty);

        [Fact]
        public void PlannerAdmitsOnePendingPerDeviceAndIssuesTheEligibleOne()
        {
            var first = Req("c1", "dev");
            var second = Req("c2", "dev");
            string id1 = SilsCallLifecycle.callExecId("run-1", first);
            SilsCallLifecycle.Plan plan = SilsCallLifecycle.plan(Empty(1), At(0L, ListModule.OfArray(new[] { first, second }), SetModule.Singleton(id1), true));
            Assert.True(plan.CurrentState.entries.ContainsKey(id1));
            Assert.Single(plan.CurrentState.admissionRejections);
            Assert.Equal(id1, plan.Entries2.Single().callExecId4);
        }

        [Fact]
        public void PlannerHoldsAPendingCallWhileTheDeviceIsNotReady()
        {
            var first = Req("c1", "dev");
            string id1 = SilsCallLifecycle.callExecId("run-1", first);
            SilsCallLifecycle.Plan plan = SilsCallLifecycle.plan(Empty(1), At(0L, ListModule.OfArray(new[] { first }), SetModule.Singleton(id1), false));
            Assert.Empty(plan.Entries2);
            Assert.Contains(id1, plan.RunIds);
        }

        [Fact]
        public void CancelOfAnUnknownCallIsRejectedAndAPendingOneClosesAtOnce()
        {
            var first = Req("c1", "dev");
            string id1 = SilsCallLifecycle.callExecId("run-1", first);
            SilsCallLifecycle.Plan admitted = SilsCallLifecycle.plan(Empty(1), At(0L, ListModule.OfArray(new[] { first }), SetModule.Empty<string>(), true));
            var cancels = ListModule.OfArray(new[]
            {
                new SilsCallLifecycle.Command("x1", "run-1", "call/none", 0L, null, null, SilsCallLifecycle.CommandKind.CancelCall),
                new SilsCallLifecycle.Command("x2", "run-1", id1, 0L, null, null, SilsCallLifecycle.CommandKind.CancelCall)
            });
            var boundary = new SilsCallLifecycle.Boundary("run-1", 1L, MapModule.Empty<string, SilsCallLifecycle.DeviceObservation>(), FSharpList<SilsCallLifecycle.Request>.Empty, SetModule.Empty<string>(), cancels, FSharpList<SilsCallLifecycle.ResultReceipt>.Empty);
            SilsCallLifecycle.Plan plan = SilsCallLifecycle.plan(admitted.CurrentState, boundary);
            Assert.Equal("REJECTED", plan.ReceiptList.Single(r => r.receiptId == "x1").receiptStatus);
            Assert.Equal("ACCEPTED", plan.ReceiptList.Single(r => r.receiptId == "x2").receiptStatus);
            Assert.Equal(SilsCallLifecycle.Phase.Cancelled, plan.CurrentState.entries[id1].phase);
        }
    }
}
