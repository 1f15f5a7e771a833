// 002-state: wiki page rendering, the static-validation error reply, verification evidence,
// run inputs and the production API.
using System.Linq;
using Melronor.Core;
using Melronor.Host;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests
{
    public class HostStateTests
    {
        [Fact]
        public void WikiMarkdownRendersEncodedBlocksAndClosesOpenList()
        {
            string html = HostSeo.renderMarkdownToSafeHtml("# Title <x>\n- **bold** item\n- [link](https://example.org/a)\n> quote");
            Assert.Contains("<h2>Title &lt;x&gt;</h2>", html);
            Assert.Contains("<li><strong>bold</strong> item</li>", html);
            Assert.Contains("<a href=\"https://example.org/a\">link</a>", html);
            Assert.Contains("</ul>\n<blockquote>", html);
            Assert.EndsWith("</blockquote>\n", html);
        }

        [Fact]
        public void WikiMarkdownDoesNotLinkScriptTargets()
        {
            string html = HostSeo.renderMarkdownToSafeHtml("[x](javascript:alert(1))");
            Assert.DoesNotContain("href=\"javascript:", html);
        }

        [Fact]
        public void SitemapIndexEscapesOrigin()
        {
            string xml = HostSeo.buildSitemapIndexXml("https://a.example/?q=1&b=2/");
            Assert.Contains("<loc>https://a.example/?q=1&amp;b=2/sitemap-core.xml</loc>", xml);
        }

        [Fact]
        public void StaticErrorObjectLeadsWithTheFirstError()
        {
            var parsed = CoreEngine.parseAndAnalyzeDs2("ds2 v9;\nproject P { }");
            var errors = ListModule.OfSeq(parsed.Item2.Where(d => d.Severity == "error"));
            Assert.False(errors.IsEmpty);
            var obj = HostSerializers.buildStaticErrorObject(errors, parsed.Item2);
            Assert.Equal("HOST-E422_STATIC_VALIDATION_FAILED", (string)obj["code"]);
            Assert.Equal(errors.Length, (int)obj["errorCount"]);
            Assert.Equal(errors.Head.Code, (string)obj["diagCode"]);
        }

        private static System.Text.Json.Nodes.JsonObject Rpc(string method, string paramsJson)
        {
            var rpc = new System.Text.Json.Nodes.JsonObject { ["jsonrpc"] = "2.0", ["id"] = 1, ["method"] = method };
            if (paramsJson != null) rpc["params"] = System.Text.Json.Nodes.JsonNode.Parse(paramsJson);
            return rpc;
        }

        private static HostStateModule.HostState NewState() =>
            new HostStateModule.HostState(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melronor-state-" + System.Guid.NewGuid().ToString("N")), null);

        [Fact]
        public void ToolsListGivesEveryArraySchemaItems()
        {
            var resp = NewState().HandleMcpJsonRpc(Rpc("tools/list", "{}"), "stable", false);
            foreach (var tool in resp["result"]["tools"].AsArray())
            {
                var props = tool["inputSchema"]?["properties"] as System.Text.Json.Nodes.JsonObject;
                if (props == null) continue;
                foreach (var kv in props)
                {
                    if (kv.Value?["type"]?.ToString() == "array")
                        Assert.True(kv.Value.AsObject().ContainsKey("items"), tool["name"] + "." + kv.Key);
                }
            }
        }

        [Fact]
        public void RemoteResourceListHidesSdfContractAndReadRefusesIt()
        {
            var state = NewState();
            var list = state.HandleMcpJsonRpc(Rpc("resources/list", "{}"), "stable", true);
            var uris = list["result"]["resources"].AsArray().Select(r => r["uri"].GetValue<string>()).ToList();
            Assert.Contains("urn:melronor:grammar:ds2-v2", uris);
            Assert.DoesNotContain("urn:melronor:contract:sdf", uris);
            var read = state.HandleMcpJsonRpc(Rpc("resources/read", "{\"uri\":\"urn:melronor:contract:sdf\"}"), "stable", true);
            Assert.Equal(-32002, read["error"]["code"].GetValue<int>());
        }

        [Fact]
        public void CompileCallWithoutSourceIsInvalidParams()
        {
            var resp = NewState().HandleMcpJsonRpc(Rpc("tools/call", "{\"name\":\"melronor.compile\",\"arguments\":{\"view\":\"summary\"}}"), "stable", false);
            Assert.Equal(-32602, resp["error"]["code"].GetValue<int>());
        }

        [Fact]
        public void ExampleDetailsFilterByFileNameAndOmitSourceByDefault()
        {
            var map = new System.Collections.Generic.Dictionary<string, string>
            {
                ["examples/a.ds2"] = "ds2 v2;\nproject A { }",
                ["examples/b.ds2"] = "project B { }",
            };
            var all = HostSerializers.buildExampleDetailsArray(map, false, null);
            Assert.Equal(2, all.Count);
            Assert.Null(all[0]["source"]);
            var one = HostSerializers.buildExampleDetailsArray(map, true, Microsoft.FSharp.Core.FSharpOption<string>.Some("b.ds2"));
            Assert.Single(one);
            Assert.Equal("ds2/v1", one[0]["languageVersion"].GetValue<string>());
            Assert.Equal("project B { }", one[0]["source"].GetValue<string>());
        }

        private const string CycleSource = "ds2 v2;\nproject CycleCountSelfTest {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      work C { duration 10ms; }\n      A => B =|> C;\n    }\n    api Run { command Main.A; observe Main.C; }\n  }\n}\n";

        [Fact]
        public void VerifyRunCountsEachStimulatedCycleInTheTraceSummary()
        {
            var args = System.Text.Json.Nodes.JsonNode.Parse("{\"scans\":30,\"initialTokens\":{\"A\":0,\"B\":0,\"C\":0},\"externalStimulus\":{\"0\":[\"A\"],\"10\":[\"A\"],\"20\":[\"A\"]}}").AsObject();
            args["source"] = CycleSource;
            var resp = NewState().DispatchOperationWithContext("melronor.verify.run", Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>.Some(args), "t-verify", false, false);
            Assert.Equal("OK", resp["status"].GetValue<string>());
            Assert.Equal(3, resp["result"]["traceSummary"]["workGoingEntries"]["A"].GetValue<int>());
            Assert.Equal(3, resp["result"]["traceSummary"]["workFinishEntries"]["C"].GetValue<int>());
        }

        [Fact]
        public void ExternalStimulusNamingNoWorkOrNoScanIsRefused()
        {
            var ir = Melronor.Ir.IrLowering.lowerSdfToIr(CoreEngine.parseAndAnalyzeDs2(CycleSource).Item1, 10);
            var unknown = HostStateModule.resolveExternalStimulus(ir, Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>.Some(System.Text.Json.Nodes.JsonNode.Parse("{\"externalStimulus\":{\"0\":[\"Nope\"]}}").AsObject()));
            Assert.True(unknown.IsError);
            var badScan = HostStateModule.resolveExternalStimulus(ir, Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>.Some(System.Text.Json.Nodes.JsonNode.Parse("{\"externalStimulus\":{\"x\":[\"A\"]}}").AsObject()));
            Assert.True(badScan.IsError);
            var ok = HostStateModule.resolveExternalStimulus(ir, Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>.Some(System.Text.Json.Nodes.JsonNode.Parse("{\"externalStimulus\":{\"5\":[\"A\"]}}").AsObject()));
            Assert.True(ok.ResultValue.Item1[5].Contains("A"));
        }

        private static Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> ProductionArgs(string extraJson)
        {
            var o = System.Text.Json.Nodes.JsonNode.Parse(extraJson).AsObject();
            o["source"] = CycleSource;
            return Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>.Some(o);
        }

        [Fact]
        public void ProductionEvaluateRunsTheModelWithoutCommittingToTheLedger()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melronor-ledger-" + System.Guid.NewGuid().ToString("N"));
            var ledger = new HostProduction.ProductionLedgerStore(dir);
            var r = HostProduction.executeOperation(ledger, null, dir, false, ProductionArgs("{\"executionMode\":\"MILS_MODEL\",\"maxScans\":40,\"externalStimulus\":{\"0\":[\"A\"]}}"), "evaluate");
            Assert.True(r.IsOk);
            Assert.Equal("MILS_MODEL", r.ResultValue["evaluationEngine"].GetValue<string>());
            Assert.False(r.ResultValue["ledgerCommitted"].GetValue<bool>());
            Assert.Equal(0, ledger.BuildStatusJson(null, null, null, null).ResultValue["calculationRevision"].GetValue<int>());
        }

        [Fact]
        public void ProductionLedgerChangesNeedTheOwnerAndLiveModesAreRefused()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melronor-ledger-" + System.Guid.NewGuid().ToString("N"));
            var ledger = new HostProduction.ProductionLedgerStore(dir);
            var notOwner = HostProduction.executeOperation(ledger, null, dir, false, ProductionArgs("{}"), "ingest");
            Assert.Equal(401, notOwner.ErrorValue.Item1);
            var live = HostProduction.executeOperation(ledger, null, dir, false, ProductionArgs("{\"executionMode\":\"HILS\"}"), "evaluate");
            Assert.Equal("EXECUTION_MODE_BACKEND_UNSUPPORTED", live.ErrorValue.Item2);
            var noAction = HostProduction.executeOperation(ledger, null, dir, true, ProductionArgs("{}"), "manage");
            Assert.Equal(400, noAction.ErrorValue.Item1);
        }

        [Fact]
        public void ThinGateRefusesUnknownFieldAndFlagsBadVersion()
        {
            var unknown = HostPrivacy.validateThinGatePayload(System.Text.Json.Nodes.JsonNode.Parse("{\"clientVersion\":\"1.0.0\",\"nickname\":\"x\"}"));
            Assert.True(unknown.IsError);
            Assert.Equal(400, unknown.ErrorValue.Item1);
            var bad = HostPrivacy.validateThinGatePayload(System.Text.Json.Nodes.JsonNode.Parse("{\"clientVersion\":\"0.0.0\"}"));
            Assert.True(bad.IsOk);
            Assert.False(bad.ResultValue.Item2);
            Assert.Contains("UNSUPPORTED_CLIENT_VERSION", bad.ResultValue.Item3);
        }
    }
}
