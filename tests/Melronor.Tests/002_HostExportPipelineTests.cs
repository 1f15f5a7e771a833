using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // melronor.artifact.export through the host's export pipeline, artifact.get of binary
    // artifacts, revoke_link by linkId and the published-link HTTP route, and the caller and
    // revocation checks of the preview/download routes.
    public class HostExportPipelineTests
    {
        private const string Ds2 =
            "ds2 v2;\nproject ExportPipe {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work Pick { duration 20ms; }\n" +
            "      work Place { duration 30ms; }\n      Pick => Place;\n    }\n  }\n}\n";

        private static HostStateModule.HostState NewState(out string root)
        {
            root = Path.Combine(Path.GetTempPath(), "melronor-export-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        // A vendor target is computed by the host pipeline, lands in the artifact store and is read
        // back by its short name; an unknown target still answers EXPORT-E400_UNKNOWN_FORMAT.
        [Fact]
        public void VendorTargetExportsThroughDispatchAndIsReadByItsShortName()
        {
            var state = NewState(out _);
            var env = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray("tia") });
            Assert.True("OK" == env["status"]!.GetValue<string>(), env.ToJsonString());
            var artifact = env["result"]!["artifacts"]!.AsArray().Single()!;
            Assert.Equal("siemens_tia_blocks_lad.xml", artifact["fileName"]!.GetValue<string>());
            Assert.NotNull(env["result"]!["tiaUserFbSummary"]);
            string sha = env["result"]!["sourceSha256"]!.GetValue<string>();

            var got = Call(state, "melronor.artifact.get", new JsonObject { ["name"] = "tia", ["sourceSha256"] = sha });
            Assert.Equal("OK", got["status"]!.GetValue<string>());
            Assert.Contains("<", got["result"]!["content"]!.GetValue<string>());

            var unknown = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray("no-such-target") });
            Assert.Equal("EXPORT-E400_UNKNOWN_FORMAT", unknown["error"]!["code"]!.GetValue<string>());
        }

        // artifact.get returns a zip as its bytes, not as decoded text.
        [Fact]
        public void ZipArtifactIsReadAsBytes()
        {
            var state = NewState(out string root);
            var project = Call(state, "melronor.project.get", new JsonObject { ["view"] = "summary" });
            string hex = project["result"]!["sourceSha256"]!.GetValue<string>().Replace("sha256:", "");
            Directory.CreateDirectory(Path.Combine(root, "obj", "artifacts", hex));
            byte[] zip = { 0x50, 0x4B, 0x03, 0x04, 0xFF, 0x00, 0x80, 0xC3 };
            File.WriteAllBytes(Path.Combine(root, "obj", "artifacts", hex, "bundle.zip"), zip);

            var got = Call(state, "melronor.artifact.get", new JsonObject { ["name"] = "bundle.zip" });
            Assert.Equal("OK", got["status"]!.GetValue<string>());
            Assert.Equal(zip, Convert.FromBase64String(got["result"]!["contentBase64"]!.GetValue<string>()));
        }

        // revoke_link takes the linkId its schema requires; an unknown linkId is not found.
        [Fact]
        public void RevokeLinkByLinkIdOnly()
        {
            var state = NewState(out string root);
            string linkId = PublishNotes(state, root);

            var revoked = Call(state, "melronor.artifact.revoke_link", new JsonObject { ["linkId"] = linkId });
            Assert.Equal("OK", revoked["status"]!.GetValue<string>());
            Assert.Equal(410, state.TryGetPublicArtifactByLinkForCaller(linkId, "notes.txt", "peer").ErrorValue.Item1);

            var unknown = Call(state, "melronor.artifact.revoke_link", new JsonObject { ["linkId"] = "no-such-link" });
            Assert.Equal("HOST-E404_ARTIFACT_NOT_FOUND", unknown["error"]!["code"]!.GetValue<string>());
        }

        // The published link the code builds (/api/artifact/public/{linkId}/{name}) is served, and
        // answers 410 once revoked.
        [Fact]
        public void PublishedLinkRouteServesThenAnswersGoneWhenRevoked()
        {
            var state = NewState(out string root);
            string linkId = PublishNotes(state, root);
            var app = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder().Build();
            HostProgram.MapHostApiRoutes(app, state.repoRoot, state, "stable", "http://127.0.0.1:1", "");
            var endpoint = ((Microsoft.AspNetCore.Routing.IEndpointRouteBuilder)app).DataSources
                .SelectMany(d => d.Endpoints).OfType<Microsoft.AspNetCore.Routing.RouteEndpoint>()
                .Single(e => e.RoutePattern.RawText == "/api/artifact/public/{linkId}/{name}");

            int Get(out string text)
            {
                var ctx = new Microsoft.AspNetCore.Http.DefaultHttpContext { RequestServices = app.Services };
                ctx.Request.Method = "GET";
                ctx.Request.RouteValues["linkId"] = linkId;
                ctx.Request.RouteValues["name"] = "notes.txt";
                var body = new MemoryStream();
                ctx.Response.Body = body;
                endpoint.RequestDelegate!(ctx).GetAwaiter().GetResult();
                text = System.Text.Encoding.UTF8.GetString(body.ToArray());
                return ctx.Response.StatusCode;
            }

            Assert.Equal(200, Get(out string served));
            Assert.Contains("hello", served);
            Call(state, "melronor.artifact.revoke_link", new JsonObject { ["linkId"] = linkId });
            Assert.Equal(410, Get(out _));
        }

        // Revoked by its alias, the artifact is revoked under the alias too.
        [Fact]
        public void RevokedByItsAliasTheArtifactIsGoneUnderTheAlias()
        {
            var state = NewState(out _);
            string sha = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray("grafcet") })["result"]!["sourceSha256"]!.GetValue<string>();
            Call(state, "melronor.artifact.revoke_link", new JsonObject { ["name"] = "grafcet", ["sourceSha256"] = sha });
            Assert.Equal(410, RouteStatus(state, "/api/artifact/preview/{sha}/{name}", sha, "grafcet"));
        }

        // An anonymous caller gets no internal binary artifact.
        [Fact]
        public void AnInternalBinaryArtifactIsRefusedToAnAnonymousCaller()
        {
            var state = NewState(out _);
            string sha = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray("aasx") })["result"]!["sourceSha256"]!.GetValue<string>();
            Assert.Equal(403, RouteStatus(state, "/api/artifact/download/{sha}/{name}", sha, "project.aasx"));
        }

        // Revoked by its alias, the artifact is gone under the export's own file
        // name too, downloaded or previewed.
        [Fact]
        public void RevokedByItsAliasTheArtifactIsGoneUnderItsOwnFileName()
        {
            var state = NewState(out _);
            var result = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray("grafcet") })["result"]!;
            string sha = result["sourceSha256"]!.GetValue<string>();
            string own = result["artifacts"]!.AsArray().Select(a => a!["fileName"]!.GetValue<string>()).Single(n => n.EndsWith(".zip"));
            Assert.Equal(200, RouteStatus(state, "/api/artifact/download/{sha}/{name}", sha, own));
            Call(state, "melronor.artifact.revoke_link", new JsonObject { ["name"] = "grafcet", ["sourceSha256"] = sha });
            Assert.Equal(410, RouteStatus(state, "/api/artifact/download/{sha}/{name}", sha, own));
            Assert.Equal(410, RouteStatus(state, "/api/artifact/preview/{sha}/{name}", sha, own));
        }

        // The internal project.aasx is refused under the export's own file name,
        // to an anonymous caller and to publish_link.
        [Fact]
        public void AnInternalArtifactIsRefusedUnderItsOwnFileName()
        {
            var state = NewState(out _);
            var result = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray("aasx") })["result"]!;
            string sha = result["sourceSha256"]!.GetValue<string>();
            string own = result["artifacts"]!.AsArray().Single()!["fileName"]!.GetValue<string>();
            Assert.Equal(403, RouteStatus(state, "/api/artifact/download/{sha}/{name}", sha, own));
            var link = Call(state, "melronor.artifact.publish_link", new JsonObject { ["name"] = own, ["sourceSha256"] = sha, ["ttlSeconds"] = 60 });
            Assert.Equal("HOST-E403_SDF_READONLY_SEALED", link["error"]!["code"]!.GetValue<string>());
        }

        private static int RouteStatus(HostStateModule.HostState state, string route, string sha, string name)
        {
            var app = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder().Build();
            HostProgram.MapHostApiRoutes(app, state.repoRoot, state, "stable", "http://127.0.0.1:1", "");
            var endpoint = ((Microsoft.AspNetCore.Routing.IEndpointRouteBuilder)app).DataSources
                .SelectMany(d => d.Endpoints).OfType<Microsoft.AspNetCore.Routing.RouteEndpoint>().Single(e => e.RoutePattern.RawText == route);
            var ctx = new Microsoft.AspNetCore.Http.DefaultHttpContext { RequestServices = app.Services };
            ctx.Request.Method = "GET";
            ctx.Request.RouteValues["sha"] = sha;
            ctx.Request.RouteValues["name"] = name;
            ctx.Response.Body = new MemoryStream();
            endpoint.RequestDelegate!(ctx).GetAwaiter().GetResult();
            return ctx.Response.StatusCode;
        }

        private static string PublishNotes(HostStateModule.HostState state, string root)
        {
            var project = Call(state, "melronor.project.get", new JsonObject { ["view"] = "summary" });
            string hex = project["result"]!["sourceSha256"]!.GetValue<string>().Replace("sha256:", "");
            Directory.CreateDirectory(Path.Combine(root, "obj", "artifacts", hex));
            File.WriteAllText(Path.Combine(root, "obj", "artifacts", hex, "notes.txt"), "hello");
            var link = Call(state, "melronor.artifact.publish_link", new JsonObject { ["name"] = "notes.txt", ["ttlSeconds"] = 60 });
            return link["result"]!["linkId"]!.GetValue<string>();
        }
    }
}
