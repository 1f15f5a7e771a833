using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002 (host): the melronor.artifact.export arguments that were dropped (dppOptions,
    /// sealDigest, revision, twinBinding), a failed async export and publish_link of a binary artifact.
    /// </summary>
    public class HostExportResultsTests
    {
        // Commits change the active project only outside zero-retention, as on the local agent.
        static HostExportResultsTests() => HostPrivacy.setLocalAgentMode(true);

        private const string Ds2 =
            "ds2 v1;\nproject ArgsCell {\n  system Line active {\n    flow Main {\n      work Load { duration 100ms; }\n" +
            "      work Press { duration 200ms; }\n      Load => Press;\n    }\n  }\n}\n";

        private static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-export-args-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        private static JsonObject Export(HostStateModule.HostState state, string target, JsonObject extra)
        {
            var args = new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray(target) };
            foreach (var kv in extra.ToList()) { extra.Remove(kv.Key); args[kv.Key] = kv.Value; }
            return Call(state, "melronor.artifact.export", args);
        }

        private static string Code(JsonObject env) => env["error"]?["code"]?.GetValue<string>() ?? env["status"]!.GetValue<string>();

        [Fact]
        public void DppOptionsReachTheDppPackage()
        {
            var state = NewState();
            string plain = Export(state, "dpp-aasx", new JsonObject())["result"]!["artifacts"]![0]!["sha256"]!.GetValue<string>();
            var named = Export(state, "dpp-aasx", new JsonObject { ["dppOptions"] = new JsonObject { ["manufacturerName"] = "ACME" } });
            Assert.NotEqual(plain, named["result"]!["artifacts"]![0]!["sha256"]!.GetValue<string>());
            Assert.Equal("EXPORT-E400_INVALID_OPTIONS", Code(Export(state, "dpp-aasx", new JsonObject { ["dppOptions"] = new JsonObject { ["noSuchOption"] = 1 } })));
        }

        [Fact]
        public void ASealDigestOfAnotherSourceIsRefused()
        {
            var state = NewState();
            string seal = Export(state, "st", new JsonObject())["result"]!["sealDigest"]!.GetValue<string>();
            Assert.Equal("OK", Code(Export(state, "st", new JsonObject { ["sealDigest"] = seal })));
            Assert.Equal("HOST-E409_SEAL_DIGEST_MISMATCH", Code(Export(state, "st", new JsonObject { ["sealDigest"] = "sha256:0000" })));
        }

        [Fact]
        public void ARevisionIsExportedFromItsOwnSourceAndAnUnknownOneIsRefused()
        {
            var state = NewState();
            string rev = Call(state, "melronor.project.commit", new JsonObject { ["source"] = Ds2 })["result"]!["revision"]!.GetValue<string>();
            Call(state, "melronor.project.commit", new JsonObject { ["source"] = Ds2.Replace("ArgsCell", "Later") });
            var old = Call(state, "melronor.artifact.export", new JsonObject { ["targets"] = new JsonArray("st"), ["revision"] = rev });
            Assert.Equal("ArgsCell.st", old["result"]!["artifacts"]![0]!["fileName"]!.GetValue<string>());
            var unknown = Call(state, "melronor.artifact.export", new JsonObject { ["targets"] = new JsonArray("st"), ["revision"] = "rev-doesnotexist" });
            Assert.Equal("HOST-E404_REVISION_NOT_FOUND", Code(unknown));
        }

        // The top-level twinBinding reaches the scene3d-html page (EnsureTwinBindingDefaults).
        [Fact]
        public void TwinBindingPlacesTheStationsOfTheScenePage()
        {
            var twin = JsonNode.Parse("{\"schema\":\"melronor-twin-binding/1.1\",\"coordinateProfile\":\"lib3d-world/1\",\"instances\":[" +
                "{\"instanceId\":\"ST-LOAD\",\"workId\":\"Line.Main.Load\",\"assetTypeId\":\"lib3d.station.workcell\",\"position\":[0,0,0]}]}")!;
            var env = Export(NewState(), "scene3d-html", new JsonObject { ["includeHtml"] = true, ["twinBinding"] = twin });
            Assert.Contains("ST-LOAD", env["result"]!["artifacts"]![0]!["content"]!.GetValue<string>());
        }

        [Fact]
        public void AFailedAsyncExportEndsFailedWithItsCode()
        {
            var state = NewState();
            var started = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray("st", "not-a-target"), ["async"] = true });
            string jobId = started["result"]!["jobId"]!.GetValue<string>();
            JsonObject job;
            var clock = Stopwatch.StartNew();
            do { Thread.Sleep(20); job = Call(state, "melronor.job.get", new JsonObject { ["jobId"] = jobId })["result"]!.AsObject(); }
            while (job["state"]!.GetValue<string>() is "QUEUED" or "RUNNING" && clock.ElapsedMilliseconds < 20000);
            Assert.Equal("FAILED", job["state"]!.GetValue<string>());
            Assert.Equal("EXPORT-E400_UNKNOWN_FORMAT", job["resultSummary"]!["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void PublishLinkOfABinaryArtifactGivesItsBytesDigest()
        {
            var state = NewState();
            var file = Export(state, "sop-xlsx", new JsonObject())["result"]!;
            var args = new JsonObject { ["sourceSha256"] = file["sourceSha256"]!.GetValue<string>(), ["name"] = file["artifacts"]![0]!["fileName"]!.GetValue<string>() };
            var got = Call(state, "melronor.artifact.get", args.DeepClone().AsObject())["result"]!;
            var link = Call(state, "melronor.artifact.publish_link", args)["result"]!;
            Assert.Equal(got["sha256"]!.GetValue<string>(), link["sha256"]!.GetValue<string>());
            Assert.Equal(Convert.FromBase64String(got["contentBase64"]!.GetValue<string>()).Length, link["sizeBytes"]!.GetValue<int>());
        }
    }
}
