using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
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
        public void CatalogToolWithoutHandlerAnswersUnknownOperation()
        {
            var state = NewState();
            var env = state.DispatchOperationWithContext("melronor.audit.query", null, "t-audit", false, false);
            Assert.Equal("REJECTED", env["status"]!.GetValue<string>());
            Assert.Equal("HOST-E404_UNKNOWN_OPERATION", env["error"]!["code"]!.GetValue<string>());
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

        [Fact]
        public void SelfTestOnARootWithoutDocsFailsWithExitOne()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-selftest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Assert.Equal(1, HostProgram.RunSelfTestCommand(root, null));
        }
    }
}
