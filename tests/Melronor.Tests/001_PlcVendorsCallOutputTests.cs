using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// An output written false stays off in the vendor code, the waiting caller's output
    /// stays off while the device runs for another caller, the running call's sensor alone
    /// finishes the device, and an uncalled work waits for its own sensor in the vendor code.
    /// </summary>
    [Collection("Console")]
    public class PlcVendorsCallOutputTests
    {
        private const string FreeCell =
            "ds2 v2;\nproject FreeCell {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n" +
            "      work Free { Brake.Release { output bool at \"%QX0.5.0\" = false; input bool at \"%IX0.4.0\" == true; } Lamp.On { output bool at \"%QX0.5.1\" = true; input bool at \"%IX0.4.1\" == true; } }\n" +
            "      work Rest { duration 20ms; output bool at \"%QX0.5.2\" = false; }\n      Free => Rest;\n    }\n  }\n" +
            "  system Brake { flow M { work Release; } api Release = M.Release; }\n  system Lamp { flow M { work On; } api On = M.On; }\n}\n";

        private const string LiftCell =
            "ds2 v2;\nproject LiftCell {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work Go { duration 10ms; }\n" +
            "      work UpA { Lift.Up { output bool at \"%QX0.6.0\" = true; input bool at \"%IX0.5.0\" == true; } }\n" +
            "      work UpB { Lift.Up { output bool at \"%QX0.6.1\" = true; input bool at \"%IX0.5.1\" == true; } }\n" +
            "      work Down { Lift.Down { output bool at \"%QX0.6.2\" = true; input bool at \"%IX0.5.2\" == true; } }\n      Go => (UpA, UpB, Down);\n    }\n  }\n" +
            "  system Lift { flow F { work Up; work Down finished; Up <|> Down; } api Up = F.Up; api Down = F.Down; }\n}\n";

        private const string GateCell =
            "ds2 v2;\nproject GateCell {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n" +
            "      work Open { input bool at \"%IX0.1.3\" == true; output bool at \"%QX0.2.5\" = true; }\n      work Pass { duration 40ms; }\n" +
            "      work Close { input bool at \"%IX0.1.4\" == true; output bool at \"%QX0.2.6\" = true; }\n      Open => Pass => Close;\n    }\n  }\n}\n";

        /// <summary>Runs the lift in a HILS session against the stand-in PLC: the device runs for UpA for some scans.</summary>
        private static void WithLiftRunningForUpA(Action<DsRealControlRuntime.RealControlSession, Func<string, bool>, Action<string>> body)
        {
            var server = new XgtFieldbus.MockXgtPlcServer(0);
            try
            {
                var cfg = new DsRealControlRuntime.RealSessionStartConfig(
                    null, "t", DsRealControlRuntime.RealControlMode.RealControl, DsRealControlRuntime.RealClockMode.ClockManualStep, LiftCell, server.TcpEndpoint, null, 10, null, 1000,
                    MapModule.Empty<string, string>(), false, false, false, false, false, false, false, null, null);
                var r = DsRealControlRuntime.RealControlSession.StartLan(cfg);
                Assert.True(r.IsOk, r.IsError ? r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2 : "");
                var s = r.ResultValue;
                using var plc = new XgtFieldbus.XgtDualClient(XgtFieldbus.parseEndpoint(server.TcpEndpoint, 1000).ResultValue, null);
                bool Output(string a) => plc.ReadScalars(new[] { Tuple.Create(XgtFieldbus.tryParseAddress(a).ResultValue, false) }).ResultValue[0] is XgtFieldbus.XgtScalarValue.XgtBoolVal b && b.Item;
                void Set(string a) => Assert.True(plc.WriteScalars(new[] { Tuple.Create(XgtFieldbus.tryParseAddress(a).ResultValue, XgtFieldbus.XgtScalarValue.NewXgtBoolVal(true)) }).IsOk);
                Assert.True(s.TryEnqueueHmiCommand("PULSE_ENTRY:Ctrl.Main.Go").IsOk);
                s.StepManualScans(6);
                body(s, Output, Set);
                ((IDisposable)s).Dispose();
            }
            finally
            {
                ((IDisposable)server).Dispose();
            }
        }

        private static string Phase(JsonNode works, string id) =>
            works.AsArray().First(w => (string)w!["id"] == id)!["phase"]!.GetValue<string>();

        [Fact]
        public void VendorCodeDrivesNoOutputWrittenFalse()
        {
            string l5x = CodegenVariableGuardTests.Exported("l5x", "l5x", FreeCell);
            Assert.Contains("OTE(OUT_QX0_5_1);", l5x);
            Assert.DoesNotContain("OTE(OUT_QX0_5_0);", l5x);
            Assert.DoesNotContain("OTE(OUT_QX0_5_2);", l5x);
        }

        [Fact]
        public void WaitingCallersOutputStaysOffWhileTheDeviceRunsForAnother()
        {
            Assert.Contains("[[XIC(C_Ctrl_Main_UpB_0_ACTIVE) ,XIC(C_Ctrl_Main_UpB_0_GRANT) ]", CodegenVariableGuardTests.Exported("l5x", "l5x", LiftCell));
            WithLiftRunningForUpA((s, output, set) =>
            {
                Assert.True(output("%QX0.6.0"));
                Assert.False(output("%QX0.6.1"));
            });
        }

        [Fact]
        public void RunningCallsSensorAloneFinishesTheDevice()
        {
            WithLiftRunningForUpA((s, output, set) =>
            {
                set("%IX0.5.0");
                Assert.Equal("Finish", Phase(s.StepManualScans(3)["works"]!, "Ctrl.Main.UpA"));
            });
        }

        [Fact]
        public void VendorCodeWaitsForAnUncalledWorksOwnSensor()
        {
            Assert.Contains("XIC(IN_IX0_1_3)OTE(W_Open_COMPLETE);", CodegenVariableGuardTests.Exported("l5x", "l5x", GateCell));
        }
    }
}
