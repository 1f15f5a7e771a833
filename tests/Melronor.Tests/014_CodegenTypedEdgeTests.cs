using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests
{
    // Issue 33: the typed PLC lowering (TypedPlcIr.lowerProject, which plc, st, plcopen-xml and a
    // HILS session run) starts an edge's target once its source has finished.
    public class CodegenTypedEdgeTests
    {
        private const string PressCell =
            "ds2 v1;\nproject PressCell {\n    system Cell active {\n        flow Main {\n" +
            "            work Clamp { input bool at \"%IX0.1.0\" == true; output bool at \"%QX0.2.0\" = true; }\n" +
            "            work Press { duration 50ms; }\n            Clamp => Press;\n        }\n    }\n}\n";

        [Fact]
        public void LanSession_TheSuccessorStartsAndFinishesAfterItsSource()
        {
            var server = new XgtFieldbus.MockXgtPlcServer(0);
            try
            {
                var cfg = new DsRealControlRuntime.RealSessionStartConfig(
                    null, "t", DsRealControlRuntime.RealControlMode.RealControl, DsRealControlRuntime.RealClockMode.ClockManualStep, PressCell, server.TcpEndpoint, null, 10, null, 1000,
                    MapModule.Empty<string, string>(), false, false, false, false, false, false, false, null, null);
                var s = DsRealControlRuntime.RealControlSession.StartLan(cfg).ResultValue;
                using var plc = new XgtFieldbus.XgtDualClient(XgtFieldbus.parseEndpoint(server.TcpEndpoint, 1000).ResultValue, null);
                string Phase(JsonObject snap, string id) => snap["works"]!.AsArray().First(w => (string)w!["id"] == id)!["phase"]!.GetValue<string>();

                Assert.True(s.TryEnqueueHmiCommand("PULSE_ENTRY:Clamp").IsOk);
                Assert.Equal("Ready", Phase(s.StepManualScans(3), "Press"));
                Assert.True(plc.WriteScalars(new[] { Tuple.Create(XgtFieldbus.tryParseAddress("%IX0.1.0").ResultValue, XgtFieldbus.XgtScalarValue.NewXgtBoolVal(true)) }).IsOk);
                var snap = s.StepManualScans(3);
                Assert.Equal("Finish", Phase(snap, "Clamp"));
                Assert.Equal("Going", Phase(snap, "Press"));
                Assert.Equal("Finish", Phase(s.StepManualScans(10), "Press"));
                ((IDisposable)s).Dispose();
            }
            finally
            {
                ((IDisposable)server).Dispose();
            }
        }
    }
}
