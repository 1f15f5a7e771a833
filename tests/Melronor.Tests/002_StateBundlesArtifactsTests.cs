using System;
using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Xunit;

namespace Melronor.Tests
{
    public class StateBundlesArtifactsTests
    {
        private static HostStateModule.HostState NewState(out string root)
        {
            root = Path.Combine(Path.GetTempPath(), "melronor-state-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        [Fact]
        public void SealedBundle_ReadBackFromFolder_ByBundleIdWithArtifactPin()
        {
            var state = NewState(out string root);
            string dir = Path.Combine(root, "obj", "artifacts", "sils-bundles", "b1");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "sils_bundle_manifest.json"), "{\"bundleId\":\"b1\",\"scanPeriodMs\":20}");
            var r = state.TryResolveSealedPlcBundleWithPeriod(JsonNode.Parse("{\"bundleId\":\"B1\",\"expectedArtifactSha256\":\"sha256:ab\"}"), null);
            Assert.True(r.IsOk);
            Assert.Equal("b1", r.ResultValue.Item1.bundleId);
            Assert.Equal(20, r.ResultValue.Item1.scanPeriodMs);
            Assert.Equal("sha256:ab", r.ResultValue.Item2.Value);
        }

        [Fact]
        public void SealedBundle_UnknownAndInvalidRefsAreRejected()
        {
            var state = NewState(out _);
            Assert.Equal(404, state.TryResolveSealedPlcBundleWithPeriod(JsonValue.Create("nope"), null).ErrorValue.Item1);
            Assert.Equal(400, state.TryResolveSealedPlcBundleWithPeriod(new JsonObject(), null).ErrorValue.Item1);
        }

        [Fact]
        public void Artifact_StoredFileIsServed_OtherwiseNotFound()
        {
            var state = NewState(out string root);
            string hex = new string('a', 64);
            Directory.CreateDirectory(Path.Combine(root, "obj", "artifacts", hex));
            File.WriteAllText(Path.Combine(root, "obj", "artifacts", hex, "hmi_panel.html"), "<html/>");
            var ok = state.TryGetArtifactForCaller("sha256:" + hex, "hmi", false, "peer");
            Assert.True(ok.IsOk);
            Assert.Equal("<html/>", ok.ResultValue.Item4);
            Assert.Equal(404, state.TryGetArtifactForCaller(hex, "missing.html", false, "peer").ErrorValue.Item1);
            Assert.Equal(422, state.TryGetArtifactForCaller("xyz", "hmi", false, "peer").ErrorValue.Item1);
        }

        [Fact]
        public void ProductionLedger_IngestPersistsAndStatusRefusesCursorsNotReached()
        {
            string dir = Path.Combine(Path.GetTempPath(), "melronor-ledger-" + Guid.NewGuid().ToString("N"));
            var ledger = new HostProduction.ProductionLedgerStore(dir);
            var args = JsonNode.Parse("{\"executionMode\":\"MILS_MODEL\",\"maxScans\":40,\"externalStimulus\":{\"0\":[\"A\"]}}").AsObject();
            args["source"] = "ds2 v2;\nproject P {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      A => B;\n    }\n  }\n}\n";
            var ingested = HostProduction.executeOperation(ledger, null, dir, true, Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(args), "ingest");
            Assert.True(ingested.IsOk);
            int frames = ingested.ResultValue["ingestedFrames"].GetValue<int>();
            Assert.True(frames > 0);
            Assert.True(File.Exists(Path.Combine(dir, "production_summary.json")));
            var status = ledger.BuildStatusJson(null, null, null, null).ResultValue;
            Assert.Equal(frames, status["latestCursor"].GetValue<long>());
            var ahead = ledger.BuildStatusJson(null, null, null, Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Core.FSharpOption<long>>.Some(Microsoft.FSharp.Core.FSharpOption<long>.Some(frames + 1)));
            Assert.Equal(416, ahead.ErrorValue.Item1);
            Assert.StartsWith("record,id,kind,unit", ledger.ExportCsv());
            var reopened = new HostProduction.ProductionLedgerStore(dir);
            Assert.Equal("P", reopened.BuildStatusJson(null, null, null, null).ResultValue["projectName"].GetValue<string>());
        }

        [Fact]
        public void AasPart2_ListsTheRegisteredShellAndDecodesBase64UrlIds()
        {
            var state = NewState(out _);
            Assert.NotEmpty(state.GetPart2ShellsJson()["result"].AsArray());
            string encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("urn:melronor:test:shell")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            Assert.Equal("urn:melronor:test:shell", state.DecodeIdtaIdentifier(encoded));
            Assert.Null(state.TryGetPart2ShellWithEtag(encoded));
        }

        [Fact]
        public void PublicLink_UnknownIsNotFound_RevokedIsGone()
        {
            var state = NewState(out _);
            string hex = new string('b', 64);
            Assert.Equal(404, state.TryGetPublicArtifactBinaryByLink("x", "grafcet.pdf").ErrorValue.Item1);
            state.publishedArtifactLinks["l1"] = Tuple.Create(hex, "grafcet.pdf", DateTimeOffset.UtcNow.AddHours(1));
            state.revokedArtifacts[hex + "/grafcet.pdf"] = true;
            Assert.True(state.IsArtifactRevoked(hex, "grafcet.pdf"));
            Assert.Equal(410, state.TryGetPublicArtifactBinaryByLink("l1", "grafcet.pdf").ErrorValue.Item1);
        }
    }
}
