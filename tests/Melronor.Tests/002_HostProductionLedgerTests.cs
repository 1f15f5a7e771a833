using System;
using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // Corrections and repair sessions change the ledger, the
    // persistence, revision guard and sidecar options of production.manage are read, and the
    // snake-case idempotency key replays.
    public class HostProductionLedgerTests
    {
        private const string Source =
            "ds2 v1;\nproject TwoStation {\n    system Cell active {\n        flow Main {\n" +
            "            work Load { duration 50ms; }\n            work Press { duration 100ms; }\n" +
            "            Load => Press;\n        }\n    }\n}\n";

        private static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-ledger-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        private static JsonObject Manage(HostStateModule.HostState state, string json) =>
            state.DispatchOperationWithContext("melronor.production.manage", FSharpOption<JsonObject>.Some(JsonNode.Parse(json)!.AsObject()), "t-ledger", false, false);

        private static string Ingest(string extra) =>
            "{\"action\":\"ingest\",\"maxScans\":30,\"source\":" + JsonValue.Create(Source).ToJsonString() + extra + "}";

        private const string Jam = ",\"faultInjections\":[{\"fromScan\":2,\"toScan\":5,\"kind\":\"MECHANICAL_JAM_HS02\",\"targetWorkId\":\"Press\"}]";

        [Fact]
        public void CorrectAndRecordRepairChangeTheEpisodesAndACorrectNeedsItsReason()
        {
            var state = NewState();
            Manage(state, Ingest(Jam));
            Assert.Equal("REJECTED", Manage(state, "{\"action\":\"correct\",\"episodeId\":\"EP-1\",\"restoredAtMs\":120}")["status"]!.GetValue<string>());

            var corrected = Manage(state, "{\"action\":\"correct\",\"episodeId\":\"EP-1\",\"restoredAtMs\":120,\"reason\":\"seen on the HMI\"}")["result"]!;
            Assert.Equal(120L, corrected["faultEpisodes"]![0]!["restoredMs"]!.GetValue<long>());
            Manage(state, "{\"action\":\"record_repair\",\"repairSessionId\":\"RS-7\",\"episodeIds\":[\"EP-1\"],\"intervals\":[[100,150]]}");
            var status = Manage(state, "{\"action\":\"status\"}")["result"]!;
            Assert.Equal(120L, status["faultEpisodes"]![0]!["restoredMs"]!.GetValue<long>());
            Assert.Equal(50L, status["repairTimeMs"]!.GetValue<long>());
        }

        [Fact]
        public void EvaluatePersistsUnderTheRevisionGuardAndVerifiesAgainstTheSidecar()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "stubs", "evdaza", "melronor_evdaza_service.py")))
                dir = dir.Parent;
            Environment.SetEnvironmentVariable("MELRONOR_EVDAZA_PYTHON", Path.Combine(dir!.FullName, "stubs", "evdaza", "melronor_evdaza_service.py"));
            var state = NewState();
            string evaluate = Ingest(Jam + ",\"persist\":true,\"verifyPythonSidecar\":true").Replace("\"ingest\"", "\"evaluate\"");

            var first = Manage(state, evaluate)["result"]!;
            Assert.True(first["ledgerCommitted"]!.GetValue<bool>());
            Assert.True(first["pythonSidecarParityPass"]!.GetValue<bool>());
            Assert.Equal(30, Manage(state, "{\"action\":\"status\"}")["result"]!["calculationRevision"]!.GetValue<int>());
            var stale = Manage(state, evaluate.Replace("\"persist\":true", "\"persist\":true,\"expectedRevision\":0"));
            Assert.Equal("PRODUCTION_REVISION_CONFLICT", stale["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void TheSnakeCaseIdempotencyKeyReplaysTheFirstIngest()
        {
            var state = NewState();
            var first = Manage(state, Ingest(",\"idempotency_key\":\"k-1\""))["result"]!;
            var again = Manage(state, Ingest(",\"idempotency_key\":\"k-1\""))["result"]!;
            Assert.True(again["idempotentReplay"]!.GetValue<bool>());
            Assert.Equal(first["calculationRevision"]!.GetValue<int>(), again["calculationRevision"]!.GetValue<int>());
        }
    }
}
