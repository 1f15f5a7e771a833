using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Host;
using Melronor.PlcReverse.Ingestion;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // The program's own xgi export read back by plc.analyze: its LD POUs lower to coil rungs with
    // the contact conditions that were written.
    public class Issue59XgiReadBackTests
    {
        private const string Ds2 =
            "project P { active Main; system Main { flow F { work A { duration 20ms; } work B { duration 10ms; } A => B; } api X { command F.A; observe F.B; } } }";

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        [Fact]
        public void XgiExportReadsBackAsPousAndCoilRungs()
        {
            string root = Path.Combine(Path.GetTempPath(), "melronor-i59-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            var export = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray("xgi") });
            string sha = export["result"]!["sourceSha256"]!.GetValue<string>();
            string xml = Call(state, "melronor.artifact.get", new JsonObject { ["name"] = "xgi", ["sourceSha256"] = sha })["result"]!["content"]!.GetValue<string>();

            var analyzed = Call(state, "melronor.plc.analyze", new JsonObject { ["contentText"] = xml, ["fileName"] = "p.xgwx" });
            Assert.True(analyzed["result"]!["pouCount"]!.GetValue<int>() >= 2, analyzed.ToJsonString());
            Assert.True(analyzed["result"]!["rungCount"]!.GetValue<int>() > 0);

            var parsed = XgwxDirectParser.parseBytesDetailed("p.xgwx", Encoding.UTF8.GetBytes(xml)).ResultValue;
            var main = parsed.DirectRungsByPou.Single(p => p.Item1 == "DS2_XGI_MAIN").Item2.OfType<Rung.CoilRung>().ToList();
            Assert.Equal(CoilCondition.NewNegVar("HMI_PB_ESTOP"), main.Single(r => r.bit == "GLOBAL_GATE_SNAP").cond);
            Assert.Equal(CoilCondition.NewVar("E_0_FIRE"), main.Single(r => r.bit == "B_START").cond);
        }
    }
}
