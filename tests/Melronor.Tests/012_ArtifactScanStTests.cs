using System;
using System.Linq;
using Melronor.ArtifactScan;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 012: the ST artifact-scan runner that the artifact SILS (SilsArtifactClosedLoop,
    /// SilsArtifactExternalIec) and 016's vendor SILS drive through IArtifactScanRunner:
    /// set inputs, prepare a scan, commit it, read the state.
    /// </summary>
    public class ArtifactScanStTests
    {
        const string Counter =
            "PROGRAM T\n" +
            "VAR_INPUT\n" +
            "    IO_I_A : BOOL := FALSE;\n" +
            "END_VAR\n" +
            "VAR\n" +
            "    IO_V_A : BOOL := FALSE;\n" +
            "    CNT : DINT := 0;\n" +
            "    ZERO : DINT := 0;\n" +
            "    OUT : BOOL := FALSE;\n" +
            "END_VAR\n" +
            "(* [BARRIER B1] logic *)\n" +
            "IF IO_I_A THEN\n" +
            "    CNT := CNT + 1;\n" +
            "    OUT := TRUE;\n" +
            "ELSE\n" +
            "    OUT := FALSE;\n" +
            "END_IF;\n" +
            "END_PROGRAM\n";

        static FSharpMap<string, ScalarValue> Inputs(bool a) =>
            MapModule.OfList(ListModule.OfSeq(new[] { Tuple.Create("IO_I_A", ScalarValue.NewBooleanValue(a)) }));

        [Fact]
        public void PreparedScanIsCommittedOnlyOnCommit()
        {
            IArtifactScanRunner r = new ArtifactScanSt.StScanRunner(Counter);
            r.SetInputs(Inputs(true));
            PreparedArtifactScan prep = r.PrepareScan();
            Assert.Equal(ScalarValue.NewIntegerValue(1), prep.CandidateState["CNT"]);
            Assert.Equal(ScalarValue.NewIntegerValue(0), r.ReadState()["CNT"]);
            FSharpMap<string, ScalarValue> state = r.CommitPreparedScan(prep);
            Assert.Equal(ScalarValue.NewIntegerValue(1), state["CNT"]);
            Assert.Equal(ScalarValue.NewBooleanValue(true), state["OUT"]);
            // The validity flag of an input the caller set goes TRUE with it.
            Assert.Equal(ScalarValue.NewBooleanValue(true), state["IO_V_A"]);
            Assert.DoesNotContain(state, kv => kv.Key.StartsWith("PLC_BRANCH_", StringComparison.Ordinal));
            Assert.Equal(new[] { "CNT", "OUT" }, prep.Trace.WrittenSymbols.ToArray());
        }

        [Fact]
        public void ElseRunsOnlyWhenTheClauseIsFalse()
        {
            IArtifactScanRunner r = new ArtifactScanSt.StScanRunner(Counter);
            r.SetInputs(Inputs(true));
            r.CommitPreparedScan(r.PrepareScan());
            r.SetInputs(Inputs(false));
            FSharpMap<string, ScalarValue> state = r.CommitPreparedScan(r.PrepareScan());
            Assert.Equal(ScalarValue.NewIntegerValue(1), state["CNT"]);
            Assert.Equal(ScalarValue.NewBooleanValue(false), state["OUT"]);
        }

        [Fact]
        public void InternalSymbolCannotBeSetFromOutside()
        {
            IArtifactScanRunner r = new ArtifactScanSt.StScanRunner(Counter);
            var bad = MapModule.OfList(ListModule.OfSeq(new[] { Tuple.Create("CNT", ScalarValue.NewIntegerValue(5)) }));
            var ex = Assert.Throws<InvalidOperationException>(() => r.SetInputs(bad));
            Assert.StartsWith("ARTIFACT_SCAN_INPUT_NOT_WRITABLE", ex.Message);
            Assert.Equal(ScalarValue.NewIntegerValue(0), r.ReadState()["CNT"]);
        }

        [Fact]
        public void UndeclaredVariableIsRejectedAtLoad()
        {
            string st = Counter.Replace("CNT := CNT + 1;", "MISSING := 1;");
            var ex = Assert.Throws<InvalidOperationException>(() => new ArtifactScanSt.StScanRunner(st));
            Assert.StartsWith("PLC_PROGRAM_UNSUPPORTED", ex.Message);
        }

        [Fact]
        public void FaultingScanKeepsTheCommittedState()
        {
            string st = Counter.Replace("CNT := CNT + 1;", "CNT := CNT / ZERO;");
            IArtifactScanRunner r = new ArtifactScanSt.StScanRunner(st);
            r.SetInputs(Inputs(true));
            PreparedArtifactScan prep = r.PrepareScan();
            Assert.NotNull(prep.Trace.FaultOpt);
            Assert.True(prep.Trace.FaultOpt.Value.IsDivByZeroFault);
            Assert.Equal(ScalarValue.NewBooleanValue(false), prep.CandidateState["OUT"]);
        }

        [Fact]
        public void ObservedScanRecordsEveryInstructionOfTheNetwork()
        {
            var runner = new ArtifactScanSt.StScanRunner(Counter);
            ((IArtifactScanRunner)runner).SetInputs(Inputs(true));
            ObservedArtifactScan obs = ((IArtifactInstructionObserver)runner).PrepareObservedScan(16, 64);
            ArtifactInstructionTrace trace = obs.Observation;
            // IF with ELSE: branch reset, branch capture, two guarded writes, the ELSE write.
            Assert.Equal(5, trace.Records.Length);
            Assert.All(trace.Records, rec => Assert.Equal(1, rec.InstructionIndex));
            Assert.True(trace.Complete);
            Assert.Equal("NOT_EXECUTED", trace.Records.Last().ExecutionStatus.Value);
            Assert.Throws<ArgumentOutOfRangeException>(() => ((IArtifactInstructionObserver)runner).PrepareObservedScan(-1, 0));
        }

        // Vendor ST (the "logic" file of a vendor export): an FB instance keeps its own count
        // between scans and hands it out through "=>".
        const string VendorSt =
            "FUNCTION_BLOCK FB_CNT\n" +
            "VAR_INPUT\n    EN_IN : BOOL := FALSE;\nEND_VAR\n" +
            "VAR_OUTPUT\n    Q : DINT := 0;\nEND_VAR\n" +
            "VAR\n    N : DINT := 0;\nEND_VAR\n" +
            "IF EN_IN THEN\n    N := N + 1;\nEND_IF;\n" +
            "Q := N;\n" +
            "END_FUNCTION_BLOCK\n\n" +
            "PROGRAM MAIN\n" +
            "VAR_EXTERNAL\n    IO_I_A : BOOL;\n    TOTAL : DINT;\nEND_VAR\n" +
            "VAR\n    C1 : FB_CNT;\nEND_VAR\n" +
            "C1(EN_IN := IO_I_A, Q => TOTAL);\n" +
            "END_PROGRAM\n";

        [Fact]
        public void VendorStInstanceKeepsItsStateBetweenScans()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createVendorSt(VendorSt);
            Assert.Equal("MAIN", r.ProgramName);
            r.SetInputs(Inputs(true));
            r.CommitPreparedScan(r.PrepareScan());
            r.CommitPreparedScan(r.PrepareScan());
            r.SetInputs(Inputs(false));
            FSharpMap<string, ScalarValue> state = r.CommitPreparedScan(r.PrepareScan());
            Assert.Equal(ScalarValue.NewIntegerValue(2), state["TOTAL"]);
        }

        [Fact]
        public void VendorStPreparedScanIsNotCommittedWhenDropped()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createVendorSt(VendorSt);
            r.SetInputs(Inputs(true));
            r.PrepareScan();
            FSharpMap<string, ScalarValue> state = r.CommitPreparedScan(r.PrepareScan());
            // The first, uncommitted scan left the FB instance untouched.
            Assert.Equal(ScalarValue.NewIntegerValue(1), state["TOTAL"]);
        }

        [Fact]
        public void VendorStTypeMismatchIsRejectedAtLoad()
        {
            var ex = Assert.Throws<InvalidOperationException>(() => ArtifactScanVendor.createVendorSt(VendorSt.Replace("Q := N;", "Q := EN_IN;")));
            Assert.StartsWith("VENDOR_ST_TYPE_MISMATCH", ex.Message);
        }

        [Fact]
        public void VendorStProgramVariableCannotBeSetFromOutside()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createVendorSt(VendorSt);
            var bad = MapModule.OfList(ListModule.OfSeq(new[] { Tuple.Create("TOTAL", ScalarValue.NewIntegerValue(5)) }));
            var ex = Assert.Throws<InvalidOperationException>(() => r.SetInputs(bad));
            Assert.StartsWith("ARTIFACT_SCAN_INPUT_NOT_WRITABLE", ex.Message);
        }

        [Fact]
        public void VendorStTypedHexLiteralIsOneConstant()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createVendorSt(VendorSt.Replace("C1(EN_IN := IO_I_A, Q => TOTAL);", "TOTAL := DINT#16#FF;"));
            Assert.Equal(ScalarValue.NewIntegerValue(255), r.CommitPreparedScan(r.PrepareScan())["TOTAL"]);
        }

        [Fact]
        public void ExternalRunnerThatLogsMuchToStderrStillAnswers()
        {
            var psi = new System.Diagnostics.ProcessStartInfo("sh") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            psi.ArgumentList.Add("-c");
            psi.ArgumentList.Add("head -c 200000 /dev/zero >&2; read l; echo '{\"ok\":true}'");
            var proc = System.Diagnostics.Process.Start(psi);
            var runner = new ExternalProcessStRunner("T", proc, MapModule.Empty<string, ScalarValue>());
            try
            {
                var reply = System.Threading.Tasks.Task.Run(() => runner.sendAndRecv(new System.Text.Json.Nodes.JsonObject { ["op"] = "load" }));
                Assert.True(reply.Wait(TimeSpan.FromSeconds(30)));
                Assert.True(reply.Result["ok"].GetValue<bool>());
            }
            finally
            {
                ((IDisposable)runner).Dispose();
            }
        }
    }
}
