using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests
{
    // A DS-HILS session on a source with declared I/O (TypedPlcIr.lowerProject declares
    // the I/O plan's channels) reads the mock XGT PLC's inputs and writes its outputs, and the
    // edge's target starts once its source has finished.
    [Collection("Console")]
    public class HilsIoTests
    {
        private const string PressCell =
            "ds2 v1;\nproject PressCell {\n    system Cell active {\n        flow Main {\n" +
            "            work Clamp { input bool at \"%IX0.1.0\" == true; output bool at \"%QX0.2.0\" = true; }\n" +
            "            work Press { duration 50ms; }\n            Clamp => Press;\n        }\n    }\n}\n";

        [Fact]
        public void LanSession_ASetInputFinishesTheWorkItsOutputDropsAndTheSuccessorRuns()
        {
            var server = new XgtFieldbus.MockXgtPlcServer(0);
            try
            {
                var cfg = new DsRealControlRuntime.RealSessionStartConfig(
                    null, "t", DsRealControlRuntime.RealControlMode.RealControl, DsRealControlRuntime.RealClockMode.ClockManualStep, PressCell, server.TcpEndpoint, null, 10, null, 1000,
                    MapModule.Empty<string, string>(), false, false, false, false, false, false, false, null, null);
                var r = DsRealControlRuntime.RealControlSession.StartLan(cfg);
                Assert.True(r.IsOk, r.IsError ? r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2 : "");
                var s = r.ResultValue;
                using var plc = new XgtFieldbus.XgtDualClient(XgtFieldbus.parseEndpoint(server.TcpEndpoint, 1000).ResultValue, null);
                var input = XgtFieldbus.tryParseAddress("%IX0.1.0").ResultValue;
                var output = XgtFieldbus.tryParseAddress("%QX0.2.0").ResultValue;
                bool Output() => plc.ReadScalars(new[] { Tuple.Create(output, false) }).ResultValue[0] is XgtFieldbus.XgtScalarValue.XgtBoolVal b && b.Item;
                string Phase(JsonObject snap, string id) => snap["works"]!.AsArray().First(w => (string)w!["id"] == id)!["phase"]!.GetValue<string>();
                string Clamp(JsonObject snap) => Phase(snap, "Clamp");

                Assert.True(s.TryEnqueueHmiCommand("PULSE_ENTRY:Clamp").IsOk);
                Assert.Equal("Going", Clamp(s.StepManualScans(3)));
                Assert.True(Output());
                Assert.True(plc.WriteScalars(new[] { Tuple.Create(input, XgtFieldbus.XgtScalarValue.NewXgtBoolVal(true)) }).IsOk);
                var snap = s.StepManualScans(3);
                // Clamp finished and handed its completion on to Press over the =>, so it is Ready again.
                Assert.Equal("Ready", Clamp(snap));
                Assert.False(Output());
                Assert.True((long)snap["framesAccepted"]! >= 6);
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
