using System;
using System.Linq;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;
using static Melronor.Rt.RtHils;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 003 (Melronor.Rt): the HILS runtime engine as the SILS/HILS runtimes drive it — an exec
    /// plan encoded to bytes, loaded with RtHilsEngine.FromPlanBytes, fed plant frames and scanned.
    /// </summary>
    public class RtTests
    {
        const ulong IoHash = 0x1122334455667788UL;
        const int InSlot = 0, OutSlot = 1, GateSlot = 2;

        // One bool input copied to one bool output by a single rung; bool slot 2 is the global gate.
        static RtExecPlanV2 CopyPlan(int exprLen = 1, int inputSlot = InSlot) =>
            new RtExecPlanV2(
                IoHash, 10_000_000L, 20_000_000L,
                new byte[] { 0, 0, 1 }, new int[0], new float[0], new double[0], new double[0],
                GateSlot, -1,
                new[] { new RtRpnInstr(RtOpCode.PushBoolVar, InSlot, 0f) },
                new[] { new RtCompiledRung(RtSlotKind.RtBoolSlot, OutSlot, 0, 0, 0, 0, exprLen) },
                new int[0], new int[0],
                new[] { new RtWireSlotMap(RtSlotKind.RtBoolSlot, inputSlot, 0, 0, 0, 0, 0f) },
                new[] { new RtWireSlotMap(RtSlotKind.RtBoolSlot, OutSlot, 0, 0, 0, 0, 0f) },
                createWireLayout(0, 0, 1), createWireLayout(0, 0, 1));

        static RtHilsEngine Load(RtExecPlanV2 plan)
        {
            var r = RtHilsEngine.FromPlanBytes(encodeExecPlanV2(plan));
            Assert.True(r.IsOk, r.IsOk ? "" : r.ErrorValue);
            return r.ResultValue;
        }

        static byte[] PlantFrame(ulong seq, bool value)
        {
            var layout = createWireLayout(0, 0, 1);
            var buf = new byte[layout.TotalFrameBytes];
            int n = encodePdoFrame(layout, MsgPlantToCtrl, 0, IoHash, seq, 0L,
                new byte[] { 1 }, new float[0], new int[0], new byte[] { (byte)(value ? 1 : 0) }, buf);
            Assert.Equal(buf.Length, n);
            return buf;
        }

        static byte[] Scan(RtHilsEngine engine, long nowNs)
        {
            var tx = new byte[engine.Plan.OutputWireLayout.TotalFrameBytes];
            Assert.Equal(tx.Length, engine.StepScanAndEncodeOutput(nowNs, tx));
            return tx;
        }

        // Output frame: 36-byte header (flags at 7), 1 valid-mask byte, then the packed bools.
        static bool OutputBit(byte[] tx) => (tx[37] & 1) != 0;

        [Fact]
        public void PlantInputIsScannedIntoTheControllerFrame()
        {
            var engine = Load(CopyPlan());
            Assert.True(engine.IngestPlantFrame(PlantFrame(1, true), 1_000_000L).IsWireOk);
            var tx = Scan(engine, 2_000_000L);
            Assert.True(engine.ReadBoolSlot(OutSlot));
            Assert.True(OutputBit(tx));
            Assert.Equal(FlagGlobalGate, tx[7]);
            Assert.Equal(1L, engine.ScanCount);

            Assert.True(engine.IngestPlantFrame(PlantFrame(2, false), 3_000_000L).IsWireOk);
            Assert.False(OutputBit(Scan(engine, 4_000_000L)));
        }

        [Fact]
        public void ScanWithoutAnyPlantFrameForcesSafeOutputs()
        {
            var engine = Load(CopyPlan());
            engine.WriteBoolSlot(InSlot, true);
            var tx = Scan(engine, 1_000_000L);
            Assert.False(OutputBit(tx));
            Assert.Equal(FlagSafeFallback | FlagStaleSample, tx[7]);
            Assert.True(engine.StaleActive);
            Assert.False(engine.ReadBoolSlot(GateSlot));
        }

        [Fact]
        public void SampleOlderThanMaxAgeIsStale()
        {
            var engine = Load(CopyPlan());
            Assert.True(engine.IngestPlantFrame(PlantFrame(1, true), 0L).IsWireOk);
            var tx = Scan(engine, 25_000_000L);
            Assert.True(engine.IsSafeFallbackActive);
            Assert.Equal(1L, engine.StaleTripCount);
            Assert.False(OutputBit(tx));
        }

        [Fact]
        public void CorruptedPlantFrameIsRejectedByCrc()
        {
            var engine = Load(CopyPlan());
            var frame = PlantFrame(1, true);
            frame[37] ^= 0x01;
            Assert.True(engine.IngestPlantFrame(frame, 1_000_000L).IsWireCrcMismatch);
            Assert.Equal(1L, engine.CrcRejectCount);
            Assert.False(engine.AreInputsValid);
            Assert.False(engine.ReadInputValid(0));
        }

        [Fact]
        public void RepeatedSequenceAndForeignHashAreRejected()
        {
            var engine = Load(CopyPlan());
            Assert.True(engine.IngestPlantFrame(PlantFrame(1, true), 1_000_000L).IsWireOk);
            Assert.True(engine.IngestPlantFrame(PlantFrame(1, true), 2_000_000L).IsWireStaleSeq);

            var layout = createWireLayout(0, 0, 1);
            var other = new byte[layout.TotalFrameBytes];
            encodePdoFrame(layout, MsgPlantToCtrl, 0, IoHash + 1, 5, 0L, new byte[] { 1 }, new float[0], new int[0], new byte[] { 1 }, other);
            Assert.True(engine.IngestPlantFrame(other, 3_000_000L).IsWireHashMismatch);
            Assert.Equal(2L, engine.WireRejectCount);
        }

        [Fact]
        public void ExecPlanRoundTripsThroughItsBytes()
        {
            var plan = CopyPlan();
            var decoded = decodeExecPlanV2(encodeExecPlanV2(plan));
            Assert.True(decoded.IsOk, decoded.IsOk ? "" : decoded.ErrorValue);
            Assert.Equal(plan, decoded.ResultValue);
            var core = extractCorePlanV2Bytes(encodeExecPlanV2(plan));
            Assert.True(core.IsOk);
            Assert.Equal(encodeCorePlanV2(plan), core.ResultValue);
        }

        [Fact]
        public void DamagedOrInconsistentPlansAreRefused()
        {
            var bytes = encodeExecPlanV2(CopyPlan());
            bytes[bytes.Length / 2] ^= 0xFF;
            Assert.Equal("RT_EXEC_PLAN_CRC_MISMATCH", RtHilsEngine.FromPlanBytes(bytes).ErrorValue);

            Assert.Equal("RT_CORE_PLAN_RUNG_SLICE_OUT_OF_RANGE", RtHilsEngine.FromPlanBytes(encodeExecPlanV2(CopyPlan(exprLen: 2))).ErrorValue);
            Assert.Equal("RT_EXEC_PLAN_WIRE_MAP_SLOT_OUT_OF_RANGE:IN", RtHilsEngine.FromPlanBytes(encodeExecPlanV2(CopyPlan(inputSlot: 7))).ErrorValue);
        }

        // The job the host and the AASX packager call: IR of a DS2 source -> exec plan -> kernel scans.
        private const string Ds2 =
            "ds2 v2;\nproject RtSmall {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";

        [Fact]
        public void ExecPlanOfADs2SourceRunsInTheZeroAllocGate()
        {
            ControlProjectIr ir = IrLowering.lowerSdfToIr(CoreEngine.parseDs2ToSdf(Ds2), 10);
            ExecPlan plan = RtEngine.compileIrToExecPlan(ir, MapModule.Empty<string, int>(), null);

            Assert.Equal(ir.Works.Select(w => w.Id).ToArray(), plan.WorkIds);
            Assert.Equal(1, plan.EdgeCount);
            Assert.Equal(10_000_000L, plan.ScanPeriodNs);
            Assert.Equal(RtLimits.OP_B6_EPILOGUE, plan.Code[plan.Code.Length - 1].Op);

            ZeroAllocGateReport gate = RtEngine.runZeroAllocGate(ir, MapModule.Empty<string, int>(), FSharpOption<string>.Some(plan.WorkIds[0]), 5, 5);
            Assert.Equal(5, gate.TotalScans);
            Assert.Equal(plan.Code.Length, gate.ExecPlanInstrCount);
            Assert.True(gate.ShadowEquivalencePass);
        }
    }
}
