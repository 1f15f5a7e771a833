using System;
using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002 (host), issue 42 case 6: a SILS_MODEL_PLANT run carries the request's tokens to
    /// their exit, the nested options act as the top-level ones, and asOfRevision answers the
    /// ledger as it stood then.
    /// </summary>
    public class HostProductionOptionsTests
    {
        private const string BoxLine = "ds2 v2;\nproject BoxLine {\n  active Line;\n  product Box { int32 weight = 5; }\n  system Line {\n" +
            "    flow Main {\n      work Load { duration 20ms; }\n      work Pack { duration 20ms; }\n      work Ship { duration 20ms; }\n" +
            "      Load => Pack => Ship => exit;\n    }\n    api Feed { command Main.Load; observe Main.Ship; product Box; }\n  }\n}\n";

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        private static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-production-options-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        [Fact]
        public void SilsModelPlantRunCarriesTheGivenTokenToItsExit()
        {
            var token = Call(NewState(), "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = BoxLine, ["executionMode"] = "SILS_MODEL_PLANT", ["initialTokens"] = new JsonObject { ["Load"] = 7 } })["result"]!["tokens"]![0]!;
            Assert.Equal(7, token["tokenRootId"]!.GetValue<int>());
            Assert.Equal("Box", token["productKind"]!.GetValue<string>());
            Assert.NotNull(token["exitMs"]);
        }

        [Fact]
        public void NestedOptionsPersistAndAnswerTheCsv()
        {
            var state = NewState();
            var result = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = BoxLine, ["options"] = new JsonObject { ["persist"] = true, ["includeCsv"] = true, ["maxScans"] = 40 } })["result"]!;
            Assert.True(result["ledgerCommitted"]!.GetValue<bool>());
            Assert.Contains("token,1,Box", result["csv"]!.GetValue<string>());
            Assert.Equal(40, Call(state, "melronor.production.status", new JsonObject())["result"]!["calculationRevision"]!.GetValue<int>());
        }

        [Fact]
        public void StatusAsOfAnEarlierRevisionAnswersTheLedgerThen()
        {
            var state = NewState();
            var first = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "ingest", ["source"] = BoxLine, ["maxScans"] = 30 })["result"]!;
            Call(state, "melronor.production.manage", new JsonObject { ["action"] = "ingest", ["source"] = BoxLine, ["maxScans"] = 20, ["initialTokens"] = new JsonObject { ["Load"] = 9 } });
            var asOf = Call(state, "melronor.production.status", new JsonObject { ["asOfRevision"] = 30 })["result"]!;
            Assert.Equal(30, asOf["calculationRevision"]!.GetValue<int>());
            Assert.Equal(first["stateHash"]!.GetValue<string>(), asOf["stateHash"]!.GetValue<string>());
        }
    }
}
