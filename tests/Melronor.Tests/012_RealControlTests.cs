using System;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 012: the PLC_SILS virtual-kit session (DsRealControlRuntime.RealControlSession.StartVirtual,
    /// as the host's workbench starts it) and the static shadow diagnostics that the host's compile
    /// path (HostSerializers.sdfToEnrichedJsonNode) asks RuntimeEngine for.
    /// NOTE for the lead: written before 012 builds; the virtual session also needs
    /// compileRealControlBundle (012) and the XgtHeaderDiag constructor (012 XgtFieldbus).
    /// </summary>
    public class RealControlTests
    {
        const string TwoWorks =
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

        static DsRealControlRuntime.RealSessionStartConfig Cfg(DsRealControlRuntime.RealClockMode clock, bool autoStart, bool headless) =>
            new DsRealControlRuntime.RealSessionStartConfig(
                null, "t", DsRealControlRuntime.RealControlMode.RealControl, clock, TwoWorks, "virtual", null, 10, null, 1000,
                MapModule.Empty<string, string>(), false, false, true, false, false, autoStart, headless, null, null);

        static DsRealControlRuntime.RealControlSession Start(bool autoStart)
        {
            var r = DsRealControlRuntime.RealControlSession.StartVirtual(Cfg(DsRealControlRuntime.RealClockMode.ClockManualStep, autoStart, false));
            Assert.True(r.IsOk, r.IsError ? r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2 : "");
            return r.ResultValue;
        }

        [Fact]
        public void VirtualSessionStepsScansAndSealsOneReceipt()
        {
            var s = Start(true);
            Assert.StartsWith("vk-", s.RunId);
            Assert.True(s.IsVirtualKit);
            // StartVirtual steps one scan before returning.
            Assert.Equal(1L, (long)s.GetSnapshotJson()["scanCount"]);
            var snap = s.StepManualScans(5);
            Assert.Equal(6L, (long)snap["scanCount"]);
            Assert.Equal("PLC_SILS", (string)s.GetVirtualSnapshotJson()["mode"]);
            var receipt = s.StopAndSealReceipt();
            Assert.True(s.IsStopped);
            // Stopping again hands back the same sealed receipt and runs no further scan.
            Assert.Same(receipt, s.StopAndSealReceipt());
            Assert.Equal(6L, (long)s.StepManualScans(3)["scanCount"]);
        }

        [Fact]
        public void StoppedSessionRefusesHmiCommands()
        {
            var s = Start(false);
            Assert.True(s.TryEnqueueHmiCommand("AUTO").IsOk);
            Assert.True(s.TryEnqueueHmiCommand("NOT_A_COMMAND").IsError);
            ((IDisposable)s).Dispose();
            var r = s.TryEnqueueHmiCommand("START");
            Assert.True(r.IsError);
            Assert.Equal("HILS_SESSION_STOPPED", r.ErrorValue.Item1);
        }

        [Fact]
        public void LanSessionRejectsAnUnparsableEndpointBeforeConnecting()
        {
            // An unsupported scheme fails on the config: nothing is compiled or dialled.
            var cfg = new DsRealControlRuntime.RealSessionStartConfig(
                null, "t", DsRealControlRuntime.RealControlMode.RealControl, DsRealControlRuntime.RealClockMode.ClockManualStep, TwoWorks, "serial://plc", null, 10, null, 1000,
                MapModule.Empty<string, string>(), true, false, false, false, false, false, false, null, null);
            var r = DsRealControlRuntime.RealControlSession.StartLan(cfg);
            Assert.True(r.IsError);
            Assert.Equal("HILS_INVALID_PRIMARY_ENDPOINT", r.ErrorValue.Item1);
        }

        [Fact]
        public void HeadlessBypassNeedsManualStepClock()
        {
            var r = DsRealControlRuntime.RealControlSession.StartVirtual(Cfg(DsRealControlRuntime.RealClockMode.ClockPeriodicBackground, false, true));
            Assert.True(r.IsError);
            Assert.Equal("VIRTUAL_KIT_HEADLESS_BYPASS_FORBIDDEN", r.ErrorValue.Item1);
        }

        [Fact]
        public void ShadowDiagnosticsFloorShortDurationsAndProposeAPatch()
        {
            ControlProjectIr ir = IrLowering.lowerSdfToIr(Melronor.Core.CoreEngine.parseDs2ToSdf(TwoWorks), 10);
            var d = RuntimeEngine.evaluateShadowDiagnostics(ir);
            Assert.Equal(2, d.Works.Length);
            Assert.Equal(2, d.SampleCount);
            // Both works declare 20 ms, at or below the 100 ms floor.
            Assert.True(d.DurationFloorApplied);
            Assert.Contains("W1", d.CalibratedDs2Patch);
            Assert.Contains("W2", d.CalibratedDs2Patch);
            Assert.True(d.ChargeConservationPass);
            Assert.Equal(d.ChargeConservationPass && d.DiagonalIdentityMatrixPass && d.DynamicWeightDominancePass, d.BGate4Pass);
        }
    }

    /// <summary>
    /// Part 012, the real-control plan inspection (002 HostWorkbench RealControlPlanInspector,
    /// HostHils LAN plan): DsRealControlRuntime.inspectRealControlPlan. (012-A helper)
    /// </summary>
    public class RealControlPlanTests
    {
        const string Source = "ds2 v2;\nproject App {\n  active AppControl;\n  system AppControl {\n    flow Main {\n      work W1 { duration 20ms; }\n      work W2 { duration 20ms; }\n      W1 > W2;\n    }\n  }\n}\n";

        [Fact]
        public void PeriodOutOfRangeIsAnError()
        {
            var r = DsRealControlRuntime.inspectRealControlPlan(Source, 0, DsRealControlRuntime.RealControlMode.RealControl, MapModule.Empty<string, string>());
            Assert.True(r.IsError);
            Assert.Equal("HILS_INVALID_PERIOD", r.ErrorValue.Item1);
        }
    }
}
