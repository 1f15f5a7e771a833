using System;
using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // Persist syncs the ledger's summary into the project's AAS SM-05
    // (OperationalAndMaintenanceKPI).
    public class HostProductionSyncTests
    {
        private const string Source =
            "ds2 v1;\nproject TwoStation {\n    system Cell active {\n        flow Main {\n" +
            "            work Load { duration 50ms; }\n            work Press { duration 100ms; }\n" +
            "            Load => Press;\n        }\n    }\n}\n";

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-sync", false, false);

        [Fact]
        public void PersistSyncsTheLedgerSummaryIntoTheProjectsKpiSubmodel()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-sync-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            Call(state, "melronor.aas.sync", new JsonObject { ["source"] = Source });
            const string smId = "urn:melronor:aas:sm:TwoStation:OperationalAndMaintenanceKPI";
            string Value(string idShort) => state.aasRepo.TryGetSubmodelElementJson(smId, idShort, false).Value["value"]!.GetValue<string>();

            JsonObject Evaluate(bool persist) => new JsonObject
            {
                ["action"] = "evaluate", ["source"] = Source, ["maxScans"] = 30, ["persist"] = persist,
                ["faultInjections"] = new JsonArray(new JsonObject { ["fromScan"] = 2, ["toScan"] = 5, ["kind"] = "MECHANICAL_JAM_HS02", ["targetWorkId"] = "Press" }),
            };
            Call(state, "melronor.production.manage", Evaluate(false));
            Assert.Equal("0", Value("FailureCount"));
            var persisted = Call(state, "melronor.production.manage", Evaluate(true))["result"]!;
            Assert.Equal("1", Value("FailureCount"));
            Assert.Equal(persisted["repairTimeMs"]!.GetValue<long>().ToString(), Value("RepairTimeMs"));
        }
    }
}
