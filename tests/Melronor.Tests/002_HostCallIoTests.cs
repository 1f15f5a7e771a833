using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // I/O declared on a call drives its output while the call goes, and its
    // sensor finishes the call, in a HILS session and in the PLC sandbox.
    [Collection("Console")]
    public class HostCallIoTests
    {
        private const string ClampCell =
            "ds2 v2;\nproject ClampCell {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n" +
            "      work Clamp { Cyl.Adv { output bool at \"%QX0.2.0\" = true; input bool at \"%IX0.1.0\" == true; contact no; sensing normal; } }\n" +
            "    }\n  }\n  system Cyl {\n    flow Motion { work Adv; }\n    api Adv = Motion.Adv;\n  }\n}\n";

        // Two calls of one work, each with its own output and sensor.
        private const string TwoCallCell =
            "ds2 v2;\nproject TwoCallCell {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work Clamp {\n" +
            "        Cyl.Adv { output bool at \"%QX0.2.0\" = true; input bool at \"%IX0.1.0\" == true; }\n" +
            "        Cyl.Push { output bool at \"%QX0.2.2\" = true; input bool at \"%IX0.1.2\" == true; }\n      }\n    }\n  }\n" +
            "  system Cyl {\n    flow Motion { work Adv; work Push; }\n    api Adv = Motion.Adv;\n    api Push = Motion.Push;\n  }\n}\n";

        private static string Phase(JsonNode works, string idKey, string id) =>
            works.AsArray().First(w => (string)w![idKey] == id)!["phase"]!.GetValue<string>();

        [Fact]
        public void HilsCallKeepsGoingWithItsOutputOnUntilItsSensorIsSet()
        {
            var server = new XgtFieldbus.MockXgtPlcServer(0);
            try
            {
                var cfg = new DsRealControlRuntime.RealSessionStartConfig(
                    null, "t", DsRealControlRuntime.RealControlMode.RealControl, DsRealControlRuntime.RealClockMode.ClockManualStep, ClampCell, server.TcpEndpoint, null, 10, null, 1000,
                    MapModule.Empty<string, string>(), false, false, false, false, false, false, false, null, null);
                var r = DsRealControlRuntime.RealControlSession.StartLan(cfg);
                Assert.True(r.IsOk, r.IsError ? r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2 : "");
                var s = r.ResultValue;
                using var plc = new XgtFieldbus.XgtDualClient(XgtFieldbus.parseEndpoint(server.TcpEndpoint, 1000).ResultValue, null);
                var output = XgtFieldbus.tryParseAddress("%QX0.2.0").ResultValue;
                bool Output() => plc.ReadScalars(new[] { Tuple.Create(output, false) }).ResultValue[0] is XgtFieldbus.XgtScalarValue.XgtBoolVal b && b.Item;

                Assert.True(s.TryEnqueueHmiCommand("PULSE_ENTRY:Ctrl.Main.Clamp").IsOk);
                var going = s.StepManualScans(10);
                Assert.Equal("Going", Phase(going["works"]!, "id", "Cyl.Motion.Adv"));
                Assert.True(Output());
                Assert.True(plc.WriteScalars(new[] { Tuple.Create(XgtFieldbus.tryParseAddress("%IX0.1.0").ResultValue, XgtFieldbus.XgtScalarValue.NewXgtBoolVal(true)) }).IsOk);
                Assert.Equal("Finish", Phase(s.StepManualScans(5)["works"]!, "id", "Ctrl.Main.Clamp"));
                Assert.False(Output());
                ((IDisposable)s).Dispose();
            }
            finally
            {
                ((IDisposable)server).Dispose();
            }
        }

        [Fact]
        public void HilsCallOutputDropsOnceItsCallFinishesWhileTheCallerStillGoes()
        {
            var server = new XgtFieldbus.MockXgtPlcServer(0);
            try
            {
                var cfg = new DsRealControlRuntime.RealSessionStartConfig(
                    null, "t", DsRealControlRuntime.RealControlMode.RealControl, DsRealControlRuntime.RealClockMode.ClockManualStep, TwoCallCell, server.TcpEndpoint, null, 10, null, 1000,
                    MapModule.Empty<string, string>(), false, false, false, false, false, false, false, null, null);
                var r = DsRealControlRuntime.RealControlSession.StartLan(cfg);
                Assert.True(r.IsOk, r.IsError ? r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2 : "");
                var s = r.ResultValue;
                using var plc = new XgtFieldbus.XgtDualClient(XgtFieldbus.parseEndpoint(server.TcpEndpoint, 1000).ResultValue, null);
                bool Output(string a) => plc.ReadScalars(new[] { Tuple.Create(XgtFieldbus.tryParseAddress(a).ResultValue, false) }).ResultValue[0] is XgtFieldbus.XgtScalarValue.XgtBoolVal b && b.Item;

                Assert.True(s.TryEnqueueHmiCommand("PULSE_ENTRY:Ctrl.Main.Clamp").IsOk);
                s.StepManualScans(10);
                Assert.True(Output("%QX0.2.0"));
                Assert.True(plc.WriteScalars(new[] { Tuple.Create(XgtFieldbus.tryParseAddress("%IX0.1.0").ResultValue, XgtFieldbus.XgtScalarValue.NewXgtBoolVal(true)) }).IsOk);
                var works = s.StepManualScans(5)["works"]!;
                Assert.Equal("Finish", Phase(works, "id", "Cyl.Motion.Adv"));
                Assert.Equal("Going", Phase(works, "id", "Ctrl.Main.Clamp"));
                Assert.False(Output("%QX0.2.0"));
                ((IDisposable)s).Dispose();
            }
            finally
            {
                ((IDisposable)server).Dispose();
            }
        }

        [Fact]
        public void SandboxCallOutputReadsTrueWhileItGoesAndItsSensorFinishesIt()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-callio-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            JsonObject Call(string op, JsonObject args) => state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t", false, false);
            const string ep = "sils://127.0.0.1:5020/XGI-CPUU";
            Call("melronor.plc.connect", new JsonObject { ["endpoint"] = ep });
            Assert.Equal("OK", Call("melronor.plc.deploy", new JsonObject { ["source"] = ClampCell, ["endpoint"] = ep })["status"]!.GetValue<string>());
            JsonObject Read() => Call("melronor.plc.read", new JsonObject { ["addresses"] = new JsonArray("%QX0.2.0") })["result"]!.AsObject();

            Call("melronor.plc.write", new JsonObject { ["address"] = "%MX0.0.0", ["value"] = true });
            var before = Read();
            Assert.Equal("Going", Phase(before["works"]!, "workId", "Cyl.Motion.Adv"));
            Assert.True(before["values"]![0]!["value"]!.GetValue<bool>());
            Call("melronor.plc.write", new JsonObject { ["address"] = "%IX0.1.0", ["value"] = true });
            var after = Read();
            Assert.Equal("Finish", Phase(after["works"]!, "workId", "Cyl.Motion.Adv"));
            Assert.False(after["values"]![0]!["value"]!.GetValue<bool>());
        }
    }
}
