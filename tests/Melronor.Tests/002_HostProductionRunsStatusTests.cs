using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002 (host): model runs take the request's tokens and report exits and product
    /// kinds, production.status reads its filters, and a SILS_MODEL_PLANT run plays the whole line.
    /// </summary>
    public class HostProductionRunsStatusTests
    {
        internal const string BoxLine = "ds2 v2;\nproject BoxLine {\n  active Line;\n  product Box { int32 weight = 5; }\n  system Line {\n" +
            "    flow Main {\n      work Load { duration 20ms; }\n      work Pack { duration 20ms; }\n      work Ship { duration 20ms; }\n" +
            "      Load => Pack => Ship => exit;\n    }\n    api Feed { command Main.Load; observe Main.Ship; product Box; }\n  }\n}\n";

        internal static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        internal static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-production-runs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        [Fact]
        public void ModelRunTakesInitialTokensAndReportsExitAndProductKind()
        {
            var state = NewState();
            var byDefault = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = BoxLine, ["maxScans"] = 40 })["result"]!["tokens"]![0]!;
            Assert.Equal("Box", byDefault["productKind"]!.GetValue<string>());
            Assert.NotNull(byDefault["exitMs"]);
            var given = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = BoxLine, ["maxScans"] = 40, ["initialTokens"] = new JsonObject { ["Load"] = 7 } });
            Assert.Equal(7, given["result"]!["tokens"]![0]!["tokenRootId"]!.GetValue<int>());
        }

        [Fact]
        public void ProductionStatusRefusesARevisionNotReached()
        {
            var state = NewState();
            Call(state, "melronor.production.manage", new JsonObject { ["action"] = "ingest", ["source"] = BoxLine, ["maxScans"] = 20 });
            var ahead = Call(state, "melronor.production.status", new JsonObject { ["asOfRevision"] = 100000 });
            Assert.Equal("PRODUCTION_REVISION_NOT_REACHED", ahead["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void SilsModelPlantRunPlaysEveryWorkOfTheLine()
        {
            var resp = Call(NewState(), "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = BoxLine, ["executionMode"] = "SILS_MODEL_PLANT", ["includeFrames"] = true });
            var last = resp["result"]!["frames"]!.AsArray().Last()!;
            Assert.All(last["works"]!.AsArray(), w => Assert.Equal("Finish", w!["phase"]!.GetValue<string>()));
        }
    }
}
