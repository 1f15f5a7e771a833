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
    public class PlcVendorsXgiReadBackTests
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

        // The MOVE boxes (a token write) and the snapshot block call read back as FB call rungs.
        [Fact]
        public void XgiExportBoxesReadBackAsFbCallRungs()
        {
            const string src = "project P { active Main; product Part { int32 n = 0; } system Main { flow F { work A { duration 10ms; token.n = 5; } work B { duration 10ms; } A => B; } api X { product Part; command F.A; observe F.B; } } }";
            var state = new HostStateModule.HostState(Path.Combine(Path.GetTempPath(), "melronor-i59b-" + Guid.NewGuid().ToString("N")), null);
            string sha = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = src, ["targets"] = new JsonArray("xgi") })["result"]!["sourceSha256"]!.GetValue<string>();
            string xml = Call(state, "melronor.artifact.get", new JsonObject { ["name"] = "xgi", ["sourceSha256"] = sha })["result"]!["content"]!.GetValue<string>();
            var analyzed = Call(state, "melronor.plc.analyze", new JsonObject { ["contentText"] = xml, ["fileName"] = "p.xgwx" });
            Assert.DoesNotContain("FB 박스", analyzed.ToJsonString());

            var calls = XgwxDirectParser.parseBytesDetailed("p.xgwx", Encoding.UTF8.GetBytes(xml)).ResultValue
                .DirectRungsByPou.Single(p => p.Item1 == "DS2_XGI_MAIN").Item2.OfType<Rung.FbCallRung>().Select(r => r.Item).ToList();
            var write = calls.Single(c => c.FbType == "MOVE" && c.OutputBindings.Contains(Tuple.Create("OUT", "TOK_n")));
            Assert.Equal(Tuple.Create("IN", "5"), write.InputBindings.Single());
            Assert.Equal(CoilCondition.NewVar("A_COMPLETE"), write.InputExpressions["EN"]);
            Assert.Contains(Tuple.Create("GIN_01", "A_GOING"), calls.Single(c => c.InstanceName == "SNAP16_1").InputBindings);
        }
    }
}
