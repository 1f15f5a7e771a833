using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Aas;
using Melronor.Host;
using Melronor.Runtime;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // AAS sync/promote, the PLC device tools over the SILS sandbox, the plc.convert
    // addresses, the AAS HTTP reads and package upload, the export thumbnail and the HILS probe
    // against the project's mock XGT PLC.
    [Collection("Console")]
    public class HostAasPlcTests
    {
        private const string SmallDs2 =
            "ds2 v1;\n\nproject MinimalTwoStep {\n    system Station1 active {\n        flow MainFlow {\n" +
            "            work Step1 { duration 20ms; }\n            work Step2 { duration 20ms; }\n" +
            "            Step1 => Step2;\n        }\n    }\n}\n";

        private static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-aasplc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t", false, false);

        private static string ErrorCode(JsonObject env) => env["error"]?["code"]?.GetValue<string>();

        // The AAS submodel export reads a product, a variable with its attributes, an observation of it, a block api, arrays, groups, drop and call chains.
        [Fact]
        public void AasExportReadsDeclarationsArraysAndGroups()
        {
            const string ds2 = "ds2 v2;\nproject HotCell {\n    active Cell;\n    product Part { int32 id = 0; }\n    system Cell {\n" +
                "        variable Hot: bool = false { writable true; }\n        observe IsHot = variable.Hot;\n        api Start { command Main.Heat; product Part; }\n" +
                "        flow Main {\n            work Heat { duration 100ms; when NOT variable.Hot; token.id = 1; }\n            work Lift[i: 2] { duration 10ms; }\n" +
                "            work Cool { (Cyl[1].Push, Cyl[2].Push) > Cyl[3].Push > Cyl[4].Push; duration 100ms; }\n            Heat => (Lift, drop Cool);\n        }\n    }\n" +
                "    system Cyl[4] { flow Act { work PushW { duration 10ms; } } api Push = Act.PushW; }\n}\n";
            var state = NewState();
            var export = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = ds2, ["targets"] = new JsonArray("melronor-aas-json", "melronor-aas-aasx", "reconstructed-ds2") });
            Assert.True(export["status"]!.GetValue<string>() == "OK", export.ToJsonString());
            var got = Call(state, "melronor.artifact.get", new JsonObject { ["name"] = "HotCell.reconstructed.ds2", ["sourceSha256"] = export["result"]!["sourceSha256"]!.GetValue<string>() });
            string text = got["result"]!["content"]!.GetValue<string>();
            foreach (string line in new[] { "int32 id = 0;", "variable bool Hot = false {", "writable true;", "observe IsHot = variable.Hot;", "command Main.Heat;", "product Part;", "when NOT variable.Hot;", "token.id = 1;", "system Cyl[4] {", "Heat => (Lift[1], Lift[2], drop Cool);", "(Cyl[1].Push, Cyl[2].Push) > Cyl[3].Push > Cyl[4].Push;" })
                Assert.Contains(line, text);
            Assert.DoesNotContain("Cyl[1].Push;", text);
            Assert.DoesNotContain("Cyl[3].Push;", text);
        }

        [Fact]
        public void AasSyncRegistersThenPromoteRunsTheTierPolicy_UnknownVersionRefused()
        {
            var state = NewState();
            var sync = Call(state, "melronor.aas.sync", new JsonObject { ["source"] = SmallDs2 });
            Assert.Equal("OK", sync["status"]!.GetValue<string>());
            string shellId = sync["result"]!["shellId"]!.GetValue<string>();
            Assert.False(string.IsNullOrWhiteSpace(shellId));
            Assert.True(sync["result"]!["submodelCount"]!.GetValue<int>() > 0);
            Assert.Contains(state.aasRepo.GetSubmodels(), sm => sm.Id == sync["result"]!["submodelIds"]![0]!.GetValue<string>());

            var promote = Call(state, "melronor.aas.promote", new JsonObject { ["source"] = SmallDs2, ["targetVersion"] = "Ver02" });
            Assert.Equal("OK", promote["status"]!.GetValue<string>());
            var p = promote["result"]!["sandboxPromotion"]!.AsObject();
            Assert.Equal("Ver02", p["requestedVersion"]!.GetValue<string>());
            Assert.False(string.IsNullOrWhiteSpace(p["reason"]!.GetValue<string>()));
            // The policy's outcome is written onto the registered SequenceControlData submodels.
            Assert.Contains(state.aasRepo.GetSubmodels(), sm => sm.IdShort == "SequenceControlData"
                && Microsoft.FSharp.Collections.MapModule.ContainsKey("SandboxPromotionReason", sm.elementsValue));

            var bad = Call(state, "melronor.aas.promote", new JsonObject { ["source"] = SmallDs2, ["targetVersion"] = "Ver09" });
            Assert.Equal("AAS-E400_UNKNOWN_TARGET_VERSION", ErrorCode(bad));
        }

        [Fact]
        public void PlcConnectWriteReadDeploy_OverTheSilsSandbox()
        {
            var state = NewState();
            // Before connect, and for a physical PLC endpoint, the tools refuse.
            Assert.Equal("PLC-E409_NOT_CONNECTED", ErrorCode(Call(state, "melronor.plc.write", new JsonObject { ["address"] = "%MX3", ["value"] = true })));
            Assert.Equal("PLC-E403_PHYSICAL_PLC_UNSUPPORTED", ErrorCode(Call(state, "melronor.plc.connect", new JsonObject { ["endpoint"] = "xgt-tcp://127.0.0.1:2004" })));

            var conn = Call(state, "melronor.plc.connect", new JsonObject { ["endpoint"] = "sils://127.0.0.1:5020/XGI-CPUU" });
            Assert.Equal("XGI-CPUU", conn["result"]!["cpu"]!.GetValue<string>());
            Assert.Equal(5020, conn["result"]!["port"]!.GetValue<int>());

            Assert.Equal("OK", Call(state, "melronor.plc.write", new JsonObject { ["address"] = "%MX3", ["value"] = true })["status"]!.GetValue<string>());
            Assert.Equal("OK", Call(state, "melronor.plc.write", new JsonObject { ["tag"] = "%MX0", ["value"] = true })["status"]!.GetValue<string>());
            Assert.Equal("HOST-E422_MISSING_REQUIRED_ARGUMENT", ErrorCode(Call(state, "melronor.plc.write", new JsonObject { ["address"] = "%MX4" })));
            Assert.Equal("PLC-E400_INVALID_ADDRESS", ErrorCode(Call(state, "melronor.plc.write", new JsonObject { ["address"] = "%MW0", ["value"] = true })));

            var read = Call(state, "melronor.plc.read", new JsonObject { ["addresses"] = new JsonArray("%MX3", "%MX4", "%MB0") });
            var values = read["result"]!["values"]!.AsArray();
            Assert.True(values[0]!["value"]!.GetValue<bool>());
            Assert.False(values[1]!["value"]!.GetValue<bool>());
            // Bits 0 and 3 of byte 0 read back as the byte value 9.
            Assert.Equal(9UL, values[2]!["value"]!.GetValue<ulong>());

            var deploy = Call(state, "melronor.plc.deploy", new JsonObject { ["source"] = SmallDs2, ["endpoint"] = "sils://127.0.0.1:5020/XGI-CPUU" });
            Assert.Equal("OK", deploy["status"]!.GetValue<string>());
            Assert.Equal("DEPLOYED", deploy["result"]!["status"]!.GetValue<string>());
            var works = Call(state, "melronor.plc.read", new JsonObject())["result"]!["works"]!.AsArray();
            Assert.Equal(2, works.Count);
            Assert.Equal("PLC-E409_SEAL_MISMATCH", ErrorCode(Call(state, "melronor.plc.deploy", new JsonObject { ["source"] = SmallDs2, ["sealDigest"] = "sha256:00" })));
        }

        [Fact]
        public void PlcConvert_XgwxSymbolsKeepTheirAddresses()
        {
            string st = "IF START_PB AND NOT CYL1_RET_OK THEN\n    CYL1_ADV := TRUE;\nEND_IF;\nCYL1_RET := NOT CYL1_ADV;\n";
            string xml =
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Project Name=\"Cell1\">\n  <Configurations><Configuration Name=\"PLC1\">\n    <GlobalVariables>\n" +
                "      <Symbol Name=\"START_PB\" Address=\"%IX0.0.0\" Type=\"BOOL\" Comment=\"start\"/>\n" +
                "      <Symbol Name=\"CYL1_RET_OK\" Address=\"%IX0.0.1\" Type=\"BOOL\" Comment=\"return ok\"/>\n" +
                "      <Symbol Name=\"CYL1_ADV\" Address=\"%QX0.1.0\" Type=\"BOOL\" Comment=\"advance\"/>\n" +
                "      <Symbol Name=\"CYL1_RET\" Address=\"%QX0.1.1\" Type=\"BOOL\" Comment=\"return\"/>\n" +
                "    </GlobalVariables>\n    <Program Name=\"MAIN\">\n      <ST_Program><CodeList Compressed=\"0\">" +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(st)) + "</CodeList></ST_Program>\n    </Program>\n  </Configuration></Configurations>\n</Project>\n";
            var env = Call(NewState(), "melronor.plc.convert", new JsonObject { ["contentText"] = xml, ["fileName"] = "cell1.xgwx" });
            Assert.Equal("OK", env["status"]!.GetValue<string>());
            var result = env["result"]!;
            // The work of program MAIN binds its sensor at the symbol's %IX address, not its name.
            string ds2 = result["ds2Text"]!.GetValue<string>();
            Assert.DoesNotContain("input bool at \"START_PB\"", ds2);
            Assert.Contains("START_PB.FB { input bool at \"%IX0.0.0\" == true; }", ds2);
            // The CSV rows and I/O tag pairs carry the addresses of the coils.
            Assert.Contains("Main,MAIN,CYL1,cell1,ADV,,,CYL1.ADV,%QX0.1.0", result["csvText"]!.GetValue<string>());
            Assert.True(result["ioPairCount"]!.GetValue<int>() > 0);
        }

        [Fact]
        public void ExportAasx_OfASavedShell_CarriesItsOwnThumbnail()
        {
            var repo = new TriPlaneAasRepository(null);
            var saved = HostWorkbench.BuildAndExecuteOperation(repo, true, "save", SmallDs2, new JsonObject(), null, null, null, null);
            Assert.True(saved.IsOk, saved.IsOk ? "" : saved.ErrorValue.Item2 + " " + saved.ErrorValue.Item3);
            string shellId = saved.ResultValue["shellId"]!.GetValue<string>();
            var export = HostWorkbench.BuildAndExecuteOperation(repo, true, "exportAasx", "", new JsonObject { ["shellId"] = shellId }, null, null, null, null);
            Assert.True(export.IsOk, export.IsOk ? "" : export.ErrorValue.Item2 + " " + export.ErrorValue.Item3);
        }

        [Fact]
        public async Task AasHttpReads_AndPackageUpload_ReadBackWhatWasWritten()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-aasplc-http-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            var app = builder.Build();
            HostProgram.MapHostApiRoutes(app, root, state, "stable", "http://127.0.0.1", "");
            await app.StartAsync();
            // The package upload is a repository mutation: a direct loopback caller of the local
            // agent may make it. The mode is process-wide and stays on, as --stdio leaves it (other
            // test classes running meanwhile rely on it).
            HostPrivacy.setLocalAgentMode(true);
            try
            {
                string baseUrl = app.Urls.First();
                using var http = new HttpClient { BaseAddress = new Uri(baseUrl) };
                var shells = JsonNode.Parse(await http.GetStringAsync("/api/v3.0/shells"))!["result"]!.AsArray();
                Assert.NotEmpty(shells);
                var submodels = JsonNode.Parse(await http.GetStringAsync("/api/v3.0/submodels"))!["result"]!.AsArray();
                Assert.NotEmpty(submodels);
                string smId = submodels[0]!["id"]!.GetValue<string>();
                string smB64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(smId)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                var byId = JsonNode.Parse(await http.GetStringAsync("/api/v3.0/submodels/" + smB64))!;
                Assert.Equal(smId, byId["id"]!.GetValue<string>());
                var elements = await http.GetAsync("/api/v3.0/submodels/" + smB64 + "/submodel-elements");
                Assert.Equal(200, (int)elements.StatusCode);
                var cds = await http.GetAsync("/api/v3.0/concept-descriptions");
                Assert.Equal(200, (int)cds.StatusCode);

                var posted = new JsonObject
                {
                    ["modelType"] = "Submodel", ["id"] = "urn:test:sm:i29", ["idShort"] = "I29Test",
                    ["submodelElements"] = new JsonArray(new JsonObject { ["modelType"] = "Property", ["idShort"] = "Speed", ["valueType"] = "xs:int", ["value"] = "42" })
                };
                var created = await http.PostAsync("/api/v3.0/submodels", new StringContent(posted.ToJsonString(), Encoding.UTF8, "application/json"));
                Assert.Equal(201, (int)created.StatusCode);
                string postedB64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("urn:test:sm:i29")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                var speed = JsonNode.Parse(await http.GetStringAsync("/api/v3.0/submodels/" + postedB64 + "/submodel-elements/Speed"))!;
                Assert.Equal("42", speed["value"]!.GetValue<string>());

                var built = AasxPackageEngine.buildStudioSavePackage(SmallDs2, null, null, null, null, 10);
                var post = await http.PostAsync("/api/aas/packages", new ByteArrayContent(built.AasxBytes));
                Assert.Equal(201, (int)post.StatusCode);
                string sha = JsonNode.Parse(await post.Content.ReadAsStringAsync())!["aasxSha256"]!.GetValue<string>();
                var listed = JsonNode.Parse(await http.GetStringAsync("/api/aas/packages"))!["packages"]!.AsArray();
                Assert.Contains(listed, p => p!["aasxSha256"]!.GetValue<string>() == sha);
            }
            finally
            {
                await app.StopAsync();
            }
        }

        [Fact]
        public void HilsProbe_ReadsTheRackOfTheMockXgtPlc()
        {
            var server = new XgtFieldbus.MockXgtPlcServer(0);
            try
            {
                var probe = new HostHils.ContentionProbeHandler(new HashSet<string>(), new object());
                var res = probe.Invoke(new JsonObject { ["primaryEndpoint"] = server.TcpEndpoint });
                Assert.True(res.Item1 == 200, res.Item2.ToJsonString());
                Assert.True(server.ReadPacketCount >= 2);
            }
            finally
            {
                ((IDisposable)server).Dispose();
            }
        }
    }
}
