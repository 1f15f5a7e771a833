using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    [Collection("Console")]
    public class HostTests
    {
        private const string SmallDs2 =
            "ds2 v1;\n\nproject MinimalTwoStep {\n    system Station1 active {\n        flow MainFlow {\n" +
            "            work Step1 { duration 20ms; }\n            work Step2 { duration 20ms; }\n" +
            "            Step1 => Step2;\n        }\n    }\n}\n";

        private static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-host-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        private static JsonObject Rpc(int id, string method, JsonObject parameters) =>
            new JsonObject
            {
                ["jsonrpc"] = "2.0",
                ["id"] = id,
                ["method"] = method,
                ["params"] = parameters
            };

        // The job: MCP tools/list, then tools/call of melronor.compile, through the host's dispatch.
        [Fact]
        public void ToolsListThenCompileThroughMcpDispatch()
        {
            var state = NewState();

            var list = state.HandleMcpJsonRpc(Rpc(1, "tools/list", new JsonObject()), "stable", false);
            var names = list["result"]!["tools"]!.AsArray().Select(t => t!["name"]!.GetValue<string>()).ToList();
            Assert.Contains("melronor.ping", names);
            Assert.Contains("melronor.compile", names);

            var call = state.HandleMcpJsonRpc(Rpc(2, "tools/call", new JsonObject
            {
                ["name"] = "melronor.compile",
                ["arguments"] = new JsonObject { ["source"] = SmallDs2 }
            }), "stable", false);
            var result = call["result"]!.AsObject();
            Assert.False(result["isError"]!.GetValue<bool>());
            var structured = result["structuredContent"]!.AsObject();
            Assert.Equal("OK", structured["status"]!.GetValue<string>());
            Assert.Equal(2, structured["result"]!["works"]!.GetValue<int>());
        }

        [Fact]
        public void UnknownToolGivesMcpErrorResultNotThrow()
        {
            var state = NewState();
            var call = state.HandleMcpJsonRpc(Rpc(3, "tools/call", new JsonObject
            {
                ["name"] = "melronor.no.such.tool",
                ["arguments"] = new JsonObject()
            }), "stable", false);
            var result = call["result"]!.AsObject();
            Assert.True(result["isError"]!.GetValue<bool>());
            Assert.Equal("HOST-E404_UNKNOWN_OPERATION",
                result["structuredContent"]!["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void CompileWithoutSourceIsInvalidParams()
        {
            var state = NewState();
            var call = state.HandleMcpJsonRpc(Rpc(4, "tools/call", new JsonObject
            {
                ["name"] = "melronor.compile",
                ["arguments"] = new JsonObject()
            }), "stable", false);
            Assert.Null(call["result"]);
            Assert.Equal(-32602, call["error"]!["code"]!.GetValue<int>());
        }

        [Fact]
        public void CompileOfBrokenSourceIsRejectedWithDiagnostics()
        {
            var state = NewState();
            var call = state.HandleMcpJsonRpc(Rpc(5, "tools/call", new JsonObject
            {
                ["name"] = "melronor.compile",
                ["arguments"] = new JsonObject { ["source"] = "ds2 v1;\nproject {" }
            }), "stable", false);
            var result = call["result"]!.AsObject();
            Assert.True(result["isError"]!.GetValue<bool>());
            Assert.Equal("HOST-E422_STATIC_VALIDATION_FAILED",
                result["structuredContent"]!["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void UnparseableMcpInputIsParseError()
        {
            var parsed = HostMcpSpecs.parseMcpInput("{not json");
            Assert.Null(parsed.Item1);
            Assert.Equal(-32700, parsed.Item2.Value["error"]!["code"]!.GetValue<int>());
        }

        [Fact]
        public void UsageErrorWinsOverHelpAndExitsTwo()
        {
            Assert.Equal(2, HostProgram.main(new[] { "--help", "--bogus" }));
            Assert.Equal(2, HostProgram.main(new[] { "--port", "70000" }));
            Assert.Equal(2, HostProgram.main(new[] { "--host" }));
            Assert.Equal(0, HostProgram.main(new[] { "--help" }));
        }
        // The catalog: the 28 Host operations, their aliases and the owner gate.
        [Fact]
        public void CatalogHoldsTheHostOperationsAndGatesOwnerTools()
        {
            Assert.Equal(28, HostMcpSpecs.canonical28Operations.Length);
            foreach (var op in HostMcpSpecs.canonical28Operations)
                Assert.True(HostMcpSpecs.isKnownOperation(op.Item1), op.Item1);
            Assert.Equal("melronor.ping", HostMcpSpecs.toolSpecMap["melronor.capabilities.get"].AliasOf.Value);
            Assert.Equal("docs_search", HostMcpSpecs.toolSpecMap["melronor.docs.search"].AliasOf.Value);
            Assert.Equal("melronor.start", HostMcpSpecs.allExposedMcpToolSpecs.Head.Name);
            Assert.False(HostMcpSpecs.requestRequiresOwner("melronor.ping", null));
            Assert.True(HostMcpSpecs.requestRequiresOwner("melronor.plc.write", null));
            Assert.False(HostMcpSpecs.isKnownOperation("melronor.no.such.tool"));
        }

        [Fact]
        public void StudioDemoServiceReadsTheFirstExistingCandidate()
        {
            var dir = Path.Combine(Path.GetTempPath(), "melronor-demo-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "b.txt"), new byte[] { 7 });
            var service = new StudioDemoService(dir);
            var bytes = service.readFirst(Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "a.txt", "b.txt" }));
            Assert.Equal(new byte[] { 7 }, bytes);
            Assert.Throws<InvalidOperationException>(() =>
                service.readFirst(Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "missing.txt" })));
        }

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, args == null ? null : FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        // Dispatch: lint answers a broken source with its diagnostics instead of rejecting it.
        [Fact]
        public void LintReportsErrorsOfABrokenSourceAsInvalid()
        {
            var state = NewState();
            var bad = Call(state, "melronor.lint", new JsonObject { ["source"] = "ds2 v1;\nproject {" });
            Assert.Equal("OK", bad["status"]!.GetValue<string>());
            Assert.False(bad["result"]!["valid"]!.GetValue<bool>());
            Assert.True(bad["result"]!["errorCount"]!.GetValue<int>() > 0);
            var good = Call(state, "melronor.validate", new JsonObject { ["source"] = SmallDs2, ["view"] = "summary" });
            Assert.True(good["result"]!["valid"]!.GetValue<bool>());
            Assert.Null(good["result"]!["sdf"]);
        }

        [Fact]
        public void FormatPrintsASourceThatCompilesAgain()
        {
            var state = NewState();
            var env = Call(state, "melronor.format", new JsonObject { ["source"] = SmallDs2 });
            Assert.Equal("OK", env["status"]!.GetValue<string>());
            string formatted = env["result"]!["formattedSource"]!.GetValue<string>();
            var again = Call(state, "melronor.compile", new JsonObject { ["source"] = formatted });
            Assert.Equal("OK", again["status"]!.GetValue<string>());
            Assert.Equal(2, again["result"]!["works"]!.GetValue<int>());
        }

        [Fact]
        public void MigrateMovesAV1SourceToV2()
        {
            var state = NewState();
            var env = Call(state, "melronor.migrate", new JsonObject { ["source"] = SmallDs2, ["targetLanguageVersion"] = "ds2/v2" });
            Assert.Equal("OK", env["status"]!.GetValue<string>());
            Assert.StartsWith("ds2 v2;", env["result"]!["migratedSource"]!.GetValue<string>());
            var bad = Call(state, "melronor.migrate", new JsonObject { ["source"] = SmallDs2, ["targetLanguageVersion"] = "ds2/v9" });
            Assert.Equal("HOST-E422_INVALID_ARGUMENT", bad["error"]!["code"]!.GetValue<string>());
        }

        // Format and migrate print an arrayed system's relations as written
        // (not qualified onto its instances), so the output lints and formats to itself.
        [Fact]
        public void FormatAndMigrateOfAnArrayedSystemPrintItsRelationsAsWritten()
        {
            var state = NewState();
            const string v1 = "ds2 v1;\nproject Feed {\n  system Feeder[2] passive { flow F { work PushW { duration 30ms; } work BackW { duration 30ms; } PushW <|> BackW; } api Push = F.PushW; }\n" +
                "  system Line active { flow Main { work Go { Feeder[2].Push > Feeder[1].Push; } } }\n}\n";
            string formatted = Call(state, "melronor.format", new JsonObject { ["source"] = v1 })["result"]!["formattedSource"]!.GetValue<string>();
            string migrated = Call(state, "melronor.migrate", new JsonObject { ["source"] = v1, ["targetLanguageVersion"] = "ds2/v2" })["result"]!["migratedSource"]!.GetValue<string>();
            foreach (string text in new[] { formatted, migrated })
            {
                Assert.Contains("      PushW <|> BackW;\n", text);
                Assert.True(Call(state, "melronor.lint", new JsonObject { ["source"] = text })["result"]!["valid"]!.GetValue<bool>());
                Assert.Equal(text, Call(state, "melronor.format", new JsonObject { ["source"] = text })["result"]!["formattedSource"]!.GetValue<string>());
            }
        }

        // Migrate refuses a source with a syntax error as format does.
        [Fact]
        public void MigrateRefusesASyntaxErrorWithItsDiagnostic()
        {
            var state = NewState();
            var env = Call(state, "melronor.migrate", new JsonObject { ["source"] = "ds2 v2;\nproject P {\n  active S;\n  system S { flow F { work A { duration 10sec; } } }\n}\n", ["targetLanguageVersion"] = "ds2/v1" });
            Assert.Equal("HOST-E422_STATIC_VALIDATION_FAILED", env["error"]!["code"]!.GetValue<string>());
            Assert.Equal("DS2-E001", env["error"]!["diagCode"]!.GetValue<string>());
            Assert.Equal(4, env["error"]!["line"]!.GetValue<int>());
        }

        [Fact]
        public void ExamplesAreListedAndFetchedByNameWithoutExtension()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-examples-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "examples"));
            File.WriteAllText(Path.Combine(root, "examples", "two-step.ds2"), SmallDs2);
            var state = new HostStateModule.HostState(root, null);
            var list = Call(state, "melronor.examples.list", new JsonObject { ["languageVersion"] = "ds2/v1" });
            Assert.Equal(1, list["result"]!["count"]!.GetValue<int>());
            var got = Call(state, "melronor.examples.get", new JsonObject { ["id"] = "two-step" });
            Assert.Equal(SmallDs2, got["result"]!["source"]!.GetValue<string>());
            var missing = Call(state, "melronor.examples.get", new JsonObject { ["id"] = "nope" });
            Assert.Equal("HOST-E404_EXAMPLE_NOT_FOUND", missing["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void ProjectGetAnswersTheActiveRevisionAndRefusesAnUnknownOne()
        {
            var state = NewState();
            var env = Call(state, "melronor.project.get", null);
            Assert.Equal(env["revision"]!.GetValue<string>(), env["result"]!["revision"]!.GetValue<string>());
            var unknown = Call(state, "melronor.model.get", new JsonObject { ["revision"] = "rev-nope" });
            Assert.Equal("HOST-E404_REVISION_NOT_FOUND", unknown["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void ArtifactExportNeedsTargets()
        {
            var state = NewState();
            var env = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = SmallDs2 });
            Assert.Equal("HOST-E422_MISSING_ARGUMENT", env["error"]!["code"]!.GetValue<string>());
        }

        // artifact.get / publish_link / revoke_link over one cached text artifact of the active project.
        [Fact]
        public void ArtifactIsReadPublishedAndRevoked()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-artifacts-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            var project = Call(state, "melronor.project.get", new JsonObject { ["view"] = "summary" });
            string hex = project["result"]!["sourceSha256"]!.GetValue<string>().Replace("sha256:", "");
            Directory.CreateDirectory(Path.Combine(root, "obj", "artifacts", hex));
            File.WriteAllText(Path.Combine(root, "obj", "artifacts", hex, "notes.txt"), "hello");

            var got = Call(state, "melronor.artifact.get", new JsonObject { ["name"] = "notes.txt" });
            Assert.Equal("hello", got["result"]!["content"]!.GetValue<string>());
            var link = Call(state, "melronor.artifact.publish_link", new JsonObject { ["name"] = "notes.txt", ["ttlSeconds"] = 60 });
            Assert.True(link["result"]!["published"]!.GetValue<bool>());
            string linkId = link["result"]!["linkId"]!.GetValue<string>();
            Assert.True(state.TryGetPublicArtifactByLinkForCaller(linkId, "notes.txt", "peer").IsOk);

            Call(state, "melronor.artifact.revoke_link", new JsonObject { ["name"] = "notes.txt" });
            Assert.Equal(410, state.TryGetPublicArtifactByLinkForCaller(linkId, "notes.txt", "peer").ErrorValue.Item1);
        }

        [Fact]
        public void SelfTestOnARootWithoutDocsFailsWithExitOne()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-selftest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Assert.Equal(1, HostProgram.RunSelfTestCommand(root, null));
        }
    }
    // --stdio / --mcp: one JSON-RPC message per line in, one answer per line out; a notification
    // gets no answer.
    [Collection("Console")]
    public class HostStdioTests
    {
        [Fact]
        public void StdioAnswersInitializeAndToolsList()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-stdio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            string input =
                "{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"initialize\",\"params\":{\"protocolVersion\":\"2025-06-18\"}}\n" +
                "{\"jsonrpc\":\"2.0\",\"method\":\"notifications/initialized\"}\n" +
                "{\"jsonrpc\":\"2.0\",\"id\":2,\"method\":\"tools/list\",\"params\":{}}\n";
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            var output = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(input));
                Console.SetOut(output);
                Assert.Equal(0, HostProgram.runStdioMcp(root, "stable"));
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            string[] lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.NotNull(JsonNode.Parse(lines[0])!["result"]!["serverInfo"]);
            var names = JsonNode.Parse(lines[1])!["result"]!["tools"]!.AsArray().Select(t => t!["name"]!.GetValue<string>());
            Assert.Contains("melronor.start", names);
        }
    }

    // Wiring of the host (002-core): melronor.ai.probe and the production tools through the
    // dispatcher, and the HTTP routes runHttpServer maps.
    public class HostWiringTests
    {
        private static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-wiring-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        [Fact]
        public void AiProbeAnswersTheCompactGuideThroughDispatch()
        {
            var state = NewState();
            var env = state.DispatchOperationWithContext("melronor.ai.probe", FSharpOption<JsonObject>.Some(new JsonObject { ["guidanceProfile"] = "compact" }), "t-probe", false, false);
            Assert.Equal("OK", env["status"]!.GetValue<string>());
            Assert.Equal("compact", env["result"]!["guidanceProfile"]!.GetValue<string>());
            Assert.NotNull(env["result"]!["quickCard"]!["syntaxTemplates"]);
            Assert.False(env["result"]!["guide"]!.AsObject().ContainsKey("content"));
        }

        [Fact]
        public void AiProbeAnswersAnUnreadableIntakeWithItsRejection()
        {
            var state = NewState();
            var env = state.DispatchOperationWithContext("melronor.ai.probe", FSharpOption<JsonObject>.Some(new JsonObject { ["intake"] = new JsonArray() }), "t-probe-bad", false, false);
            Assert.Equal("REJECTED", env["status"]!.GetValue<string>());
            Assert.NotNull(env["error"]);
        }

        [Fact]
        public void ProductionManageNeedsAnActionAndStatusAnswers()
        {
            var state = NewState();
            var manage = state.DispatchOperationWithContext("melronor.production.manage", FSharpOption<JsonObject>.Some(new JsonObject()), "t-prod", false, false);
            Assert.Equal("REJECTED", manage["status"]!.GetValue<string>());
            Assert.Equal("PRODUCTION_ACTION_REQUIRED", manage["error"]!["code"]!.GetValue<string>());
            var status = state.DispatchOperationWithContext("melronor.production.status", null, "t-prod-status", false, false);
            Assert.Equal("OK", status["status"]!.GetValue<string>());
        }

        [Fact]
        public void ScadaRenderRouteIsMappedAndAnswersJson()
        {
            var state = NewState();
            var app = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder().Build();
            HostProgram.MapHostApiRoutes(app, state.repoRoot, state, "stable", "http://127.0.0.1:1", "");
            var endpoint = ((Microsoft.AspNetCore.Routing.IEndpointRouteBuilder)app).DataSources
                .SelectMany(d => d.Endpoints).OfType<Microsoft.AspNetCore.Routing.RouteEndpoint>()
                .Single(e => e.RoutePattern.RawText == "/api/scada/render");
            var ctx = new Microsoft.AspNetCore.Http.DefaultHttpContext { RequestServices = app.Services };
            ctx.Request.Method = "POST";
            ctx.Request.Body = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("{\"source\":\"ds2 v2; project Broken {\"}"));
            var body = new MemoryStream();
            ctx.Response.Body = body;
            endpoint.RequestDelegate!(ctx).GetAwaiter().GetResult();
            Assert.Equal(200, ctx.Response.StatusCode);
            Assert.NotNull(JsonNode.Parse(System.Text.Encoding.UTF8.GetString(body.ToArray()))!["status"]);
        }
    }
}
