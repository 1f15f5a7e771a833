using System;
using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // The production ledger's actions, settings and
    // restart, evdaza.production, the EVDAZA recovery families through the worker, and the import
    // tools through the preselect sidecar; the EVDAZA service is the stand-in in stubs/evdaza.
    public class HostProductionEvdazaTests
    {
        private const string Source =
            "ds2 v1;\n\nproject MinimalTwoStep {\n    system Station1 active {\n        flow MainFlow {\n" +
            "            work Step1 { duration 20ms; }\n            work Step2 { duration 20ms; }\n" +
            "            Step1 => Step2;\n        }\n    }\n}\n";

        private static string NewRoot()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-evdaza-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return root;
        }

        /// <summary>The host runs the EVDAZA service through MELRONOR_EVDAZA_PYTHON, set to the stand-in.</summary>
        private static void UseServiceStandIn()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "stubs", "evdaza", "melronor_evdaza_service.py")))
                dir = dir.Parent;
            Assert.NotNull(dir);
            Environment.SetEnvironmentVariable("MELRONOR_EVDAZA_PYTHON", Path.Combine(dir.FullName, "stubs", "evdaza", "melronor_evdaza_service.py"));
        }

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        private static string Status(JsonObject env) => env["status"]!.GetValue<string>();

        [Fact]
        public void ManageStatusExportCsvAndRecordRepairAnswerFromTheLedgerAndEvdazaProductionIsItsAlias()
        {
            var state = new HostStateModule.HostState(NewRoot(), null);
            var ingest = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "ingest", ["source"] = Source, ["maxScans"] = 20 });
            Assert.Equal("OK", Status(ingest));
            int revision = ingest["result"]!["calculationRevision"]!.GetValue<int>();
            Assert.True(revision > 0);

            var status = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "status" });
            Assert.Equal(revision, status["result"]!["calculationRevision"]!.GetValue<int>());
            var alias = Call(state, "melronor.evdaza.production", new JsonObject { ["action"] = "status" });
            Assert.Equal(status["result"]!["stateHash"]!.GetValue<string>(), alias["result"]!["stateHash"]!.GetValue<string>());

            var csv = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "export_csv" });
            Assert.StartsWith("record,id,kind,unit,startMs,endMs,workMs,waitMs,detail\n", csv["result"]!["csv"]!.GetValue<string>());

            var repair = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "record_repair", ["repairSessionId"] = "RS-1", ["technicianCount"] = 2 });
            Assert.Equal("REPAIR_SESSION", repair["result"]!["recorded"]!["kind"]!.GetValue<string>());
            Assert.Equal("RS-1", repair["result"]!["recorded"]!["body"]!["repairSessionId"]!.GetValue<string>());

            // A status that asks for a revision the ledger has not reached is refused.
            var ahead = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "status", ["asOfRevision"] = revision + 1 });
            Assert.Equal("PRODUCTION_REVISION_NOT_REACHED", ahead["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void EvaluateAndResetTakeTheTrackerSettingsGiven()
        {
            var state = new HostStateModule.HostState(NewRoot(), null);
            var byDefault = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = Source, ["maxScans"] = 20, ["includeFrames"] = true });
            var raised = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = Source, ["maxScans"] = 20, ["softOmegaFaultThreshold"] = 2.0, ["includeCsv"] = true });
            Assert.Equal(0, byDefault["result"]!["failureCount"]!.GetValue<int>());
            Assert.True(raised["result"]!["failureCount"]!.GetValue<int>() > 0);
            Assert.Contains("\nfault,", raised["result"]!["csv"]!.GetValue<string>());
            Assert.Equal(byDefault["result"]!["scans"]!.GetValue<int>(), byDefault["result"]!["frames"]!.AsArray().Count);

            var reset = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "reset", ["recoveryStabilityMs"] = 50 });
            Assert.Equal("OK", Status(reset));
            var status = Call(state, "melronor.production.status", new JsonObject());
            Assert.Equal(50L, status["result"]!["trackerConfig"]!["recoveryStabilityMs"]!.GetValue<long>());
        }

        [Fact]
        public void LedgerStatusSurvivesARestart()
        {
            var root = NewRoot();
            var first = new HostStateModule.HostState(root, null);
            Call(first, "melronor.production.manage", new JsonObject { ["action"] = "ingest", ["source"] = Source, ["maxScans"] = 20 });
            var before = Call(first, "melronor.production.status", new JsonObject())["result"]!;

            var after = Call(new HostStateModule.HostState(root, null), "melronor.production.status", new JsonObject())["result"]!;
            Assert.Equal(before["calculationRevision"]!.GetValue<int>(), after["calculationRevision"]!.GetValue<int>());
            Assert.Equal(before["latestCursor"]!.GetValue<long>(), after["latestCursor"]!.GetValue<long>());
            Assert.Equal(before["stateHash"]!.GetValue<string>(), after["stateHash"]!.GetValue<string>());
        }

        [Fact]
        public void RecoveryFamiliesKeepRecordsInTheWorkerStoreAndRefuseInTheContractErrorShape()
        {
            UseServiceStandIn();
            var root = NewRoot();
            var state = new HostStateModule.HostState(root, null);
            var a = Call(state, "melronor.evdaza.hypothesis", new JsonObject { ["operation"] = "create", ["requestId"] = "h-1", ["record"] = new JsonObject { ["title"] = "clamp sensor late" } });
            var b = Call(state, "melronor.evdaza.hypothesis", new JsonObject { ["operation"] = "create", ["requestId"] = "h-2", ["record"] = new JsonObject { ["title"] = "valve sticks" } });
            Assert.Equal("OK", Status(a));
            Assert.Equal("hypothesis", a["result"]!["family"]!.GetValue<string>());
            string id = b["result"]!["record"]!["id"]!.GetValue<string>();

            var list = Call(state, "melronor.evdaza.hypothesis", new JsonObject { ["operation"] = "list", ["requestId"] = "h-3" });
            Assert.Equal(2, list["result"]!["count"]!.GetValue<int>());
            var got = Call(state, "melronor.evdaza.hypothesis", new JsonObject { ["operation"] = "get", ["requestId"] = "h-4", ["id"] = id });
            Assert.Equal("valve sticks", got["result"]!["record"]!["content"]!["title"]!.GetValue<string>());
            Assert.True(File.Exists(Path.Combine(root, "obj", "evdaza-recovery", "hypothesis", id + ".json")));

            var unknown = Call(state, "melronor.evdaza.hypothesis", new JsonObject { ["operation"] = "delete", ["requestId"] = "h-5" });
            Assert.Equal("REJECTED", Status(unknown));
            Assert.Equal("ERROR", unknown["result"]!["kind"]!.GetValue<string>());
            Assert.Equal("EVDAZA_OPERATION_UNSUPPORTED", unknown["result"]!["code"]!.GetValue<string>());
            var noId = Call(state, "melronor.evdaza.trace", new JsonObject { ["operation"] = "list" });
            Assert.Equal("EVDAZA_REQUEST_ID_REQUIRED", noId["result"]!["code"]!.GetValue<string>());
            Assert.Equal("requestId", noId["result"]!["missingEvidence"]![0]!.GetValue<string>());
        }

        [Fact]
        public void ModelImportPreselectsFromTheGivenTraceAndTags()
        {
            UseServiceStandIn();
            var state = new HostStateModule.HostState(NewRoot(), null);
            var trace = "{\"events\":[{\"tag\":\"ClampFwd\",\"timeMs\":0,\"value\":1},{\"tag\":\"ClampFwdSns\",\"timeMs\":80,\"value\":1},{\"tag\":\"ClampFwd\",\"timeMs\":300,\"value\":0}]}";
            var tags = new JsonArray(
                new JsonObject { ["name"] = "ClampFwd", ["address"] = "%QX0.0.0", ["dataType"] = "BOOL" },
                new JsonObject { ["name"] = "ClampFwdSns", ["address"] = "%IX0.0.0", ["dataType"] = "BOOL" });
            var env = Call(state, "melronor.model.import", new JsonObject { ["traceJson"] = trace, ["tags"] = tags });
            Assert.Equal("OK", Status(env));
            var result = env["result"]!;
            Assert.Equal("SIDECAR_REQUEST_INPUT_PROCESSED", result["executionStatus"]!.GetValue<string>());
            Assert.True(result["traceInputApplied"]!.GetValue<bool>());
            var candidate = result["requestPreselect"]!["workCandidates"]![0]!;
            Assert.Equal("ClampFwdSns", candidate["sensor"]!.GetValue<string>());
            Assert.Equal(1.0, candidate["omega"]!["omega"]!.GetValue<double>());

            var broken = Call(state, "melronor.import.lift", new JsonObject { ["traceJson"] = "{not json" });
            Assert.Equal("SIDECAR_INPUT_UNCONFIRMED", broken["result"]!["executionStatus"]!.GetValue<string>());
        }
    }
}
