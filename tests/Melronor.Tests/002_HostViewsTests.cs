using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Xunit;

namespace Melronor.Tests
{
    // 002-views group: tool catalog pieces behind tools/list, EVDAZA schema merge, docs metadata.
    [Collection("Console")]
    public class HostViewsTests
    {
        [Fact]
        public void DrawingToolIsListedAsReadOnlyQueryWithDrawingArguments()
        {
            var spec = HostMcpSpecs.toolSpecMap["melronor.scene.from_drawing"];
            Assert.Equal("query", spec.Effect);
            Assert.True(spec.ReadOnlyHint);
            Assert.Contains(spec.AllowedArgs, a => a.Item1 == "drawingText");
            Assert.Contains(spec.AllowedArgs, a => a.Item1 == "unit");
        }

        [Fact]
        public void LocalCallerSeesTheWholeCatalog()
        {
            var visible = HostMcpSpecs.visibleMcpToolSpecs(false, false);
            Assert.Equal(HostMcpSpecs.allExposedMcpToolSpecs.Length, visible.Length);
            Assert.Contains(visible, s => s.Name == "melronor.ping");
            Assert.Contains(visible, s => s.Name == "melronor.compile");
        }

        [Fact]
        public void InputSchemaCopiesReferencedDefinitionsAndMergesOneOfProperties()
        {
            var doc = JsonNode.Parse(
                "{\"$defs\":{" +
                "\"RunArguments\":{\"oneOf\":[{\"$ref\":\"#/$defs/A\"},{\"properties\":{\"b\":{\"type\":\"array\"}}}]}," +
                "\"A\":{\"properties\":{\"a\":{\"$ref\":\"#/$defs/Text\"}}}," +
                "\"Text\":{\"type\":\"string\",\"maxLength\":5}," +
                "\"Unused\":{\"type\":\"integer\"}}}").AsObject();
            var schema = HostEvdazaContracts.inputSchema(doc, "melronor.evdaza.run");
            var defs = schema["$defs"].AsObject();
            Assert.True(defs.ContainsKey("A"));
            Assert.True(defs.ContainsKey("Text"));
            Assert.False(defs.ContainsKey("Unused"));
            var props = schema["properties"].AsObject();
            Assert.Equal("string", props["a"]["type"].GetValue<string>());
            Assert.Equal("string", props["b"]["items"]["type"].GetValue<string>());
        }

        [Fact]
        public void DocumentMetadataFollowsTheDocumentAndPublicAnswersLoseRepoPaths()
        {
            var root = JsonNode.Parse(
                "{\"documents\":[{\"repoPath\":\"examples/st-expression/a.ds2\",\"languageVersion\":\"ds2/v1\"}," +
                "{\"repoPath\":\"docs/legacy.md\"}]}").AsObject();
            HostDocsEngine.setDocumentMetadata(root);
            var docs = root["documents"].AsArray();
            Assert.Equal("ds2/v2", docs[0]["languageVersion"].GetValue<string>());
            Assert.Equal("ds2/v1", docs[1]["languageVersion"].GetValue<string>());
            HostDocsEngine.stripRepoPathsForPublic(root);
            Assert.DoesNotContain("repoPath", root.ToJsonString());
        }

        [Fact]
        public void OnlyRejectedSentinelToolNamesCountAsProbes()
        {
            var rejected = JsonNode.Parse("{\"error\":{\"code\":-32602}}").AsObject();
            var accepted = JsonNode.Parse("{\"result\":{\"isError\":false}}").AsObject();
            Assert.True(HostVisitBeacon.isSyntheticNegativeToolProbe("__cleanup_probe__", rejected));
            Assert.False(HostVisitBeacon.isSyntheticNegativeToolProbe("__cleanup_probe__", accepted));
            Assert.False(HostVisitBeacon.isSyntheticNegativeToolProbe("melronor.ping", rejected));
        }
            static JsonObject PhotoPayload(byte[] bytes) =>
            new JsonObject { ["imageBase64"] = System.Convert.ToBase64String(bytes) };

        [Fact]
        public void PhotoWithoutDetectionsGivesTheGuideWithThePngSize()
        {
            var png = new byte[] { 137, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 2, 128, 0, 0, 1, 224 };
            var res = HostSceneFromMedia.executeFromPhoto(false, null, PhotoPayload(png));
            Assert.True(res.IsOk);
            var guide = res.ResultValue;
            Assert.Equal("guide", (string)guide["mode"]);
            Assert.Equal("PNG", (string)guide["photoMeta"]["format"]);
            Assert.Equal(640, (int)guide["photoMeta"]["widthPx"]);
            Assert.Equal(480, (int)guide["photoMeta"]["heightPx"]);
            Assert.Contains(guide["supportedLib3dAssets"].AsArray(), n => (string)n == "b01-01-belt-conveyor");
        }

        [Fact]
        public void PhotoBytesThatAreNoImageAreRejected()
        {
            var res = HostSceneFromMedia.executeFromPhoto(false, null, PhotoPayload(new byte[] { 1, 2, 3, 4, 5, 6 }));
            Assert.True(res.IsError);
            Assert.Equal("SCENE-E400_UNSUPPORTED_IMAGE", res.ErrorValue.Item1);
        }

        [Fact]
        public void LibrarySitemapWithoutInstalledLibraryIsAnEmptyUrlSet()
        {
            var old = System.Environment.GetEnvironmentVariable("MELRONOR_LIBRARY_ROOT");
            System.Environment.SetEnvironmentVariable("MELRONOR_LIBRARY_ROOT", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melronor-no-library-" + System.Guid.NewGuid().ToString("N")));
            try
            {
                var xml = HostSeo.buildLibrarySitemapXml("https://origin.example/");
                Assert.Contains("<urlset", xml);
                Assert.DoesNotContain("<url>", xml);
                Assert.Null(HostLibrary.tryGetSeoModel("b01-01-belt-conveyor"));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("MELRONOR_LIBRARY_ROOT", old);
            }
        }

        [Fact]
        public void MilsPreparationRefusesSourceOverTwoMebibytes()
        {
            var res = HostMils.prepareSession(new string('a', 2097153), "S", 10);
            Assert.True(res.IsError);
            Assert.Equal("MILS-ELIMIT", res.ErrorValue.Item1);
        }

        // Library bundle loader: every listed file must match its byte length and sha256 pin.
        private static string WriteLibrary(bool breakPin)
        {
            string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mlib-" + System.Guid.NewGuid().ToString("N"));
            var docs = new System.Collections.Generic.Dictionary<string, string>
            {
                ["catalog.json"] = "{\"items\":[{\"id\":\"b01-01-belt-conveyor\",\"category\":\"conveyor\"},{\"id\":\"p02-01-pump\",\"category\":\" \"}]}",
                ["open-assets/index.json"] = "{\"assets\":[]}",
                ["thumbnail-manifest.json"] = "{}",
                ["dsl/library-ds2-manifest.json"] = "{}",
                ["dsl/library-ds2-validation.json"] = "{}",
            };
            var files = new JsonArray();
            foreach (var kv in docs)
            {
                string full = System.IO.Path.Combine(root, kv.Key);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(kv.Value);
                System.IO.File.WriteAllBytes(full, bytes);
                string sha = System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(bytes)).ToLowerInvariant();
                files.Add(new JsonObject { ["path"] = kv.Key, ["bytes"] = bytes.Length + (breakPin && kv.Key == "catalog.json" ? 1 : 0), ["sha256"] = "sha256:" + sha });
            }
            System.IO.File.WriteAllText(System.IO.Path.Combine(root, "library-manifest.json"), new JsonObject { ["files"] = files }.ToJsonString());
            return root;
        }

        [Fact]
        public void LibraryLoaderVerifiesPinsAndIndexesTheCatalog()
        {
            var release = HostLibrary.loadFromRoot(WriteLibrary(false));
            Assert.Equal(2, release.ModelCount);
            Assert.True(release.ModelIds.Contains("b01-01-belt-conveyor"));
            Assert.True(release.CatalogById.ContainsKey("p02-01-pump"));
            // Named categories first, the blank (trimmed) category last.
            Assert.Equal("conveyor", release.CategoryCounts.Head.Item1);
            Assert.Equal("", release.CategoryCounts.Tail.Head.Item1);
        }

        [Fact]
        public void LibraryWithAChangedPinIsReportedNotInstalled()
        {
            var result = HostLibrary.LazyBundleFactory.Invoke(WriteLibrary(true)).Value;
            Assert.True(result.IsError);
        }
            // Scene from a drawing: DXF header units, inserts as stations about the layout centre, FLOW lines as links.
        [Fact]
        public void DxfInsertsBecomeStationsInMetresAndFlowLinesLinkThem()
        {
            string dxf = string.Join("\n", new[] {
                "0", "SECTION", "2", "HEADER", "9", "$INSUNITS", "70", "4", "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
                "0", "INSERT", "2", "PRESS", "8", "EQUIP", "10", "1000", "20", "0",
                "0", "INSERT", "2", "ROBOT", "8", "EQUIP", "10", "3000", "20", "0",
                "0", "LINE", "8", "FLOW", "10", "1000", "20", "0", "11", "3000", "21", "0",
                "0", "ENDSEC", "0", "EOF" });
            var parsed = HostSceneFromMedia.parseDxfDocument(dxf, "auto");
            Assert.Equal("INSUNITS=4(mm)", parsed.Item1);
            var stations = parsed.Item2;
            Assert.Equal(2, stations.Length);
            Assert.Equal("PRESS", stations.Head.Item1);
            Assert.Equal(-1.0, stations.Head.Item4, 6);
            Assert.Equal(1.0, stations.Tail.Head.Item4, 6);
            Assert.Equal(System.Tuple.Create(0, 1), parsed.Item4.Head);
        }

        [Fact]
        public void DrawingOfUnknownFormatIsRefused()
        {
            var p = new JsonObject { ["drawingText"] = "hello, not a drawing" };
            var res = HostSceneFromMedia.executeMcpOperation("melronor.scene.from_drawing", false, null, Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(p));
            Assert.True(res.IsError);
            Assert.Equal("SCENE-E415_UNSUPPORTED_DRAWING", res.ErrorValue.Item1);
        }

        // Camera relay: fragmented MP4 boxes and the target guard.
        [Fact]
        public void Fmp4InitCarriesTheCodecAndTheFragmentPointsAtItsSample()
        {
            var init = HostRtspRelay.buildFmp4InitSegment(new byte[] { 0x67, 0x42, 0xE0, 0x1F, 0x95 }, new byte[] { 0x68, 0xCE, 0x38, 0x80 }, 640, 480);
            Assert.Equal("avc1.42E01F", init.Item2);
            Assert.Equal("ftyp", System.Text.Encoding.ASCII.GetString(init.Item1, 4, 4));
            Assert.Contains("moov", System.Text.Encoding.ASCII.GetString(init.Item1));
            var sample = new byte[] { 0, 0, 0, 2, 0x65, 0x88 };
            var seg = HostRtspRelay.buildFmp4MediaSegment(1, 0, 3000, true, sample);
            int moofLen = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(seg.AsSpan(0, 4));
            int trun = System.Text.Encoding.ASCII.GetString(seg).IndexOf("trun");
            int dataOffset = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(seg.AsSpan(trun + 12, 4));
            Assert.Equal(moofLen + 8, dataOffset);
            Assert.Equal(sample, seg.AsSpan(dataOffset).ToArray());
        }

        [Fact]
        public async System.Threading.Tasks.Task RelayRefusesALoopbackCamera()
        {
            var ctx = new Microsoft.AspNetCore.Http.DefaultHttpContext();
            ctx.Request.Method = "POST";
            ctx.Request.Body = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("{\"url\":\"rtsp://127.0.0.1:554/stream\"}"));
            var body = new System.IO.MemoryStream();
            ctx.Response.Body = body;
            await HostRtspRelay.handleRtspStream(true, ctx);
            Assert.Equal(403, ctx.Response.StatusCode);
            Assert.Contains("RELAY-E403_TARGET", System.Text.Encoding.UTF8.GetString(body.ToArray()));
        }

        [Fact]
        public void HmiWriteValuesMustHaveTheDeclaredType()
        {
            var boolKind = Microsoft.FSharp.Core.FSharpOption<Melronor.Ir.ScalarKind>.Some(Melronor.Ir.ScalarKind.BooleanKind);
            var intKind = Microsoft.FSharp.Core.FSharpOption<Melronor.Ir.ScalarKind>.Some(Melronor.Ir.ScalarKind.IntegerKind);
            Assert.Null(HostHmi.typedScalar(boolKind, JsonValue.Create(1)));
            Assert.Null(HostHmi.typedScalar(intKind, JsonValue.Create(1.5)));
            Assert.True(HostHmi.typedScalar(intKind, JsonValue.Create(7)).Value.IsIntegerValue);
            Assert.Null(HostHmi.typedScalar(null, JsonValue.Create(true)));
        }
            [Fact]
        public void RtspDigestAnswerFollowsRfc2617WithoutQop()
        {
            var scheme = HostRtspRelay.parseAuthChallenge(new[] { "Digest realm=\"cam\", nonce=\"abc123\"" });
            string header = HostRtspRelay.authorizationHeader(scheme, "admin", "pw", "DESCRIBE", "rtsp://cam.local/stream", 1);
            static string Md5(string t) => System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(t))).ToLowerInvariant();
            string expected = Md5(Md5("admin:cam:pw") + ":abc123:" + Md5("DESCRIBE:rtsp://cam.local/stream"));
            Assert.StartsWith("Digest username=\"admin\"", header);
            Assert.Contains("response=\"" + expected + "\"", header);
            Assert.DoesNotContain("qop=", header);
        }

        [Fact]
        public void ScadaLabelsWrapAtSeparatorsAndStepsKeepTheirMinimumHeight()
        {
            var lines = HostScada.textLines(8, "Clamp.Advance_Slow");
            Assert.Equal(new[] { "Clamp.", "Advance_", "Slow" }, lines);
            var layout = HostScada.stepLayout("S1", Microsoft.FSharp.Collections.FSharpList<string>.Empty);
            Assert.Equal(HostScada.stepH, layout.Item2);
            Assert.True(layout.Item5.IsEmpty);
        }

        [Fact]
        public void ArtifactExportRefusesASourceWithAByteOrderMark()
        {
            var e = Assert.Throws<HostWorkbench.InputError>(() => HostWorkbench.buildArtifactExportNode("\uFEFFds2 v2;", new JsonObject { ["format"] = "st" }));
            Assert.Equal(422, e.status);
            Assert.Equal("DS2-E001", e.code);
        }

        [Fact]
        public void Ipv4MappedLoopbackCountsAsLoopback()
        {
            Assert.True(HostWorkbench.addressIsLoopback(System.Net.IPAddress.Parse("::ffff:127.0.0.1")));
            Assert.False(HostWorkbench.addressIsLoopback(System.Net.IPAddress.Parse("192.168.1.10")));
        }
    }
    // 002-web group: the studio 3D plan adoption against the loopback engine, and the wiki page route.
    public class StudioWebTests
    {
        private sealed class FakeEngine : System.Net.Http.HttpMessageHandler
        {
            internal readonly System.Collections.Generic.List<System.Tuple<string, JsonObject>> Calls = new();
            private readonly System.Func<string, JsonObject, JsonObject> answer;
            internal FakeEngine(System.Func<string, JsonObject, JsonObject> answer) { this.answer = answer; }

            protected override async System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request, System.Threading.CancellationToken token)
            {
                await System.Threading.Tasks.Task.Delay(5, token); // answer later, so every engine step suspends
                var body = JsonNode.Parse(await request.Content.ReadAsStringAsync(token)).AsObject();
                Calls.Add(System.Tuple.Create(request.RequestUri.AbsolutePath, body));
                return new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.OK)
                {
                    Content = new System.Net.Http.StringContent(answer(request.RequestUri.AbsolutePath, body).ToJsonString(), System.Text.Encoding.UTF8, "application/json")
                };
            }
        }

        private static readonly Microsoft.FSharp.Core.FSharpOption<System.Uri> Engine =
            Microsoft.FSharp.Core.FSharpOption<System.Uri>.Some(new System.Uri("http://127.0.0.1:5199/"));

        private static JsonObject Baseline() => JsonNode.Parse(
            "{\"scene\":{\"parent\":{\"id\":\"cell\"},\"instances\":[{\"instance_id\":\"R1\",\"source_work\":\"stale\",\"display_mapping\":\"stale\"}]}," +
            "\"projection\":{\"instances\":[{\"instance_id\":\"R1\",\"source_work\":\"Line.Robot\",\"display_mapping\":\"m1\"},{\"instance_id\":\"X\",\"source_work\":\"Other\"}]}}").AsObject();

        [Fact]
        public async System.Threading.Tasks.Task PlanIsAdoptedIntoAPreviewCloneOfTheWorkspace()
        {
            var engine = new FakeEngine((path, body) =>
                body["action"].GetValue<string>() == "get" ? JsonNode.Parse("{\"revision\":7}").AsObject()
                : body["requestId"].GetValue<string>().StartsWith("studio-clone-") ? JsonNode.Parse("{\"revision\":1}").AsObject()
                : JsonNode.Parse("{\"revision\":2,\"instances\":[]}").AsObject());
            var intent = JsonNode.Parse("{\"projectId\":\"P1\",\"workspaceId\":\"\"}").AsObject();
            var plan = JsonNode.Parse("{\"operations\":[{\"op\":\"add\",\"instance\":{\"instance_id\":\"C1\"}}],\"warnings\":[\"w\"]}");

            JsonObject result = await StudioWeb.RunPlanRequestAsync(Engine, new System.Net.Http.HttpClient(engine), intent, Baseline(), new JsonObject(), plan, "req-1", default);

            Assert.Equal(3, engine.Calls.Count);
            Assert.All(engine.Calls, c => Assert.Equal("/api/layout", c.Item1));
            Assert.Equal("default", engine.Calls[0].Item2["workspaceId"].GetValue<string>());
            var clone = engine.Calls[1].Item2;
            string previewId = clone["workspaceId"].GetValue<string>();
            Assert.StartsWith("studio-preview-", previewId);
            Assert.Equal(0, clone["expectedRevision"].GetValue<int>());
            var cloneOps = clone["operations"].AsArray();
            Assert.Equal("parent", cloneOps[0]["op"].GetValue<string>());
            Assert.Equal("Line.Robot", cloneOps[1]["instance"]["source_work"].GetValue<string>());
            var apply = engine.Calls[2].Item2;
            Assert.Equal(previewId, apply["workspaceId"].GetValue<string>());
            Assert.Equal(1, apply["expectedRevision"].GetValue<int>());
            Assert.Equal("C1", apply["operations"][0]["instance"]["instance_id"].GetValue<string>());
            Assert.Equal("DISPLAY_PREVIEW", result["scope"].GetValue<string>());
            Assert.False(result["physical_execution_eligible"].GetValue<bool>());
            Assert.Equal(previewId, result["previewWorkspaceId"].GetValue<string>());
            Assert.Equal("w", result["warnings"][0].GetValue<string>());
        }

        [Fact]
        public async System.Threading.Tasks.Task PlanWithoutCatalogOperationsKeepsTheSceneAndCallsNoEngine()
        {
            var engine = new FakeEngine((path, body) => new JsonObject());
            var plan = JsonNode.Parse("{\"operations\":[\"robot?\"]}");

            JsonObject result = await StudioWeb.RunPlanRequestAsync(Engine, new System.Net.Http.HttpClient(engine), new JsonObject(), Baseline(), new JsonObject(), plan, "req-2", default);

            Assert.Empty(engine.Calls);
            Assert.Equal("STUDIO_SCENE_ASSET_UNAVAILABLE", result["code"].GetValue<string>());
            Assert.Equal("robot?", result["unresolved"][0].GetValue<string>());
        }

        [Fact]
        public async System.Threading.Tasks.Task WikiPageIsServedAsMarkdownInTheAskedLanguageOr404()
        {
            string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melronor-wiki-" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "wiki", "en"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(root, "wiki", "home.md"), "# 홈");
            System.IO.File.WriteAllText(System.IO.Path.Combine(root, "wiki", "en", "home.md"), "# Home");
            try
            {
                async System.Threading.Tasks.Task<(int, string)> Get(string slug, string query)
                {
                    var ctx = new Microsoft.AspNetCore.Http.DefaultHttpContext();
                    ctx.Request.QueryString = new Microsoft.AspNetCore.Http.QueryString(query);
                    ctx.Response.Body = new System.IO.MemoryStream();
                    await StudioWeb.ServeWikiPageAsync(root, "", true, slug, ctx);
                    ctx.Response.Body.Position = 0;
                    return (ctx.Response.StatusCode, new System.IO.StreamReader(ctx.Response.Body).ReadToEnd());
                }

                Assert.Equal((200, "# Home"), await Get("", "?raw=1&lang=en-US"));
                Assert.Equal((200, "# 홈"), await Get("home", "?raw=1&lang=de"));
                Assert.Equal(404, (await Get("missing", "?raw=1")).Item1);
                Assert.Equal(404, (await Get("../home", "?raw=1")).Item1);
                Assert.Equal("# Home", StudioWeb.resolveWikiMarkdownForRepoWithLang(root, "en", "home").Value);
            }
            finally
            {
                System.IO.Directory.Delete(root, true);
            }
        }
    }

    // 002-views2 group: the workbench jobs (MILS run, SCADA stage, virtual kit), the relation
    // edit of the propose engine, the SVG safety check, the Twin Binding plan and PLC downloads.
    public class HostViewsJobsTests
    {
        private const string Line =
            "ds2 v2;\n" +
            "project App {\n" +
            "  active AppControl;\n" +
            "  system AppControl {\n" +
            "    flow Main {\n" +
            "      work W1 { duration 100ms; }\n" +
            "      work W2 { duration 250ms; }\n" +
            "      W1 > W2;\n" +
            "    }\n" +
            "  }\n" +
            "}\n";

        private static async System.Threading.Tasks.Task<(int, JsonObject)> Workbench(string method, string body)
        {
            var ctx = new Microsoft.AspNetCore.Http.DefaultHttpContext();
            ctx.Request.Method = method;
            ctx.Request.Body = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(body));
            ctx.Response.Body = new System.IO.MemoryStream();
            System.Threading.SemaphoreSlim Slots() => new System.Threading.SemaphoreSlim(2, 2);
            await HostWorkbench.handleWorkbenchRequest("", null, null, null, null, Slots(), Slots(), Slots(), Slots(), Slots(), ctx);
            ctx.Response.Body.Position = 0;
            string text = new System.IO.StreamReader(ctx.Response.Body).ReadToEnd();
            return (ctx.Response.StatusCode, JsonNode.Parse(text).AsObject());
        }

        [Fact]
        public async System.Threading.Tasks.Task WorkbenchMilsMethodRunsTheActiveSystem()
        {
            var body = new JsonObject { ["method"] = "mils", ["source"] = Line, ["settings"] = new JsonObject { ["maxScans"] = 200 } };
            var (status, result) = await Workbench("POST", body.ToJsonString());
            Assert.Equal(200, status);
            Assert.Equal("melronor-mils/1", (string)result["schema"]);
            Assert.Equal("OK", (string)result["status"]);
            Assert.Equal("AppControl", (string)result["systemId"]);
            Assert.NotEmpty(result["frames"].AsArray());
        }

        [Fact]
        public async System.Threading.Tasks.Task WorkbenchRefusesAnythingButPost()
        {
            var (status, result) = await Workbench("GET", "");
            Assert.Equal(405, status);
            Assert.Equal("STUDIO_METHOD_NOT_ALLOWED", (string)result["error"]["code"]);
        }

        // The run goes on past a finished work while its successor's edge is pending; a work
        // that handed its completion on over a => is Ready again.
        [Fact]
        public void MilsRunPlaysEveryWorkOfTheChain()
        {
            JsonObject run = HostMils.runFromSource(System.IO.File.ReadAllText(System.IO.Path.Combine(HostDataTests.ProjectRoot, "examples", "01_chain.ds2")), new JsonObject());
            var last = run["frames"].AsArray()[^1]["works"].AsArray();
            Assert.Equal(new[] { "Ready", "Ready", "Finish" }, last.Select(w => (string)w["phase"]).ToArray());
        }

        [Fact]
        public void MilsAnswersUnknownSystemAndBadOptionsAsUnsupported()
        {
            JsonObject noSystem = HostMils.runFromSource(Line, new JsonObject { ["systemId"] = "Nope" });
            Assert.Equal("unsupported", (string)noSystem["status"]);
            Assert.Equal("MILS-EENTRY", (string)noSystem["code"]);
            JsonObject badScans = HostMils.runFromSource(Line, new JsonObject { ["maxScans"] = 0 });
            Assert.Equal("MILS-EOPTION", (string)badScans["code"]);
        }

        [Fact]
        public void ScadaStageKeepsHeuristicKindsAndWarnsAboutUnknownDevices()
        {
            var kinds = Microsoft.FSharp.Collections.ListModule.OfArray(new[] { System.Tuple.Create("NoSuchDevice", "robot") });
            JsonObject stage = HostScada.stageFromSource(Line, null, kinds);
            Assert.Equal("OK", (string)stage["status"]);
            Assert.Contains(stage["warnings"].AsArray(), w => (string)w["device"] == "NoSuchDevice");
            Assert.Equal("REJECTED", (string)HostScada.stageFromSource("ds2 v2; project {", null, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Empty)["status"]);
        }

        [Fact]
        public void VirtualKitAttachNeedsAVirtualRunIdAndAKnownSession()
        {
            var ctx = new Microsoft.AspNetCore.Http.DefaultHttpContext();
            var sessions = new System.Collections.Generic.Dictionary<string, HostWorkbench.VirtualSessionEntry>();
            var receipts = new System.Collections.Generic.Dictionary<string, System.Tuple<Microsoft.FSharp.Core.FSharpOption<string>, JsonObject>>();
            var notVirtual = HostWorkbench.AttachVirtualSession(System.TimeSpan.FromMinutes(5), new object(), sessions, new System.Collections.Generic.List<string>(), receipts, new System.Collections.Generic.List<string>(), ctx, "plc-1");
            Assert.Equal(400, notVirtual.ErrorValue.Item1);
            var unknown = HostWorkbench.AttachVirtualSession(System.TimeSpan.FromMinutes(5), new object(), sessions, new System.Collections.Generic.List<string>(), receipts, new System.Collections.Generic.List<string>(), ctx, "vk-unknown");
            Assert.Equal("VIRTUAL_SESSION_NOT_FOUND", unknown.ErrorValue.Item2);
        }

        [Fact]
        public void RelationStatementAddsTheLinkAndRefusesUnknownWorks()
        {
            var sdf = Melronor.Core.CoreEngine.parseDs2ToSdf(Line);
            var added = HostProposeEngine.tryApplyRelationGoal(sdf, Microsoft.FSharp.Core.FSharpOption<string>.Some("W2 |> W1 추가"));
            Assert.True(added.IsOk);
            Assert.Contains("W2 |> W1", added.ResultValue.Value.Item2);
            var unknown = HostProposeEngine.tryApplyRelationGoal(sdf, Microsoft.FSharp.Core.FSharpOption<string>.Some("Ghost > W1 추가"));
            Assert.Equal("HOST-E422_INVALID_RELATION_EDIT", unknown.ErrorValue.Item1);
        }

        [Fact]
        public void SvgCheckRejectsScriptsAndUnknownWorkGroups()
        {
            var devices = Microsoft.FSharp.Collections.FSharpList<string>.Empty;
            var works = Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "W1" });
            Microsoft.FSharp.Core.FSharpResult<StudioScadaSvg.Accepted, Microsoft.FSharp.Collections.FSharpList<StudioScadaSvg.Check>> Check(string svg) =>
                StudioScadaSvg.ValidateSvgDocument(devices, works, new System.Collections.Generic.List<StudioScadaSvg.Check>(), new System.Collections.Generic.List<StudioScadaSvg.Check>(),
                    Microsoft.FSharp.Core.FSharpOption<System.Xml.Linq.XDocument>.Some(System.Xml.Linq.XDocument.Parse(svg)), null);
            Assert.Contains(Check("<svg xmlns=\"http://www.w3.org/2000/svg\"><script/></svg>").ErrorValue, c => c.Code == "SCADA_SVG_ELEMENT");
            Assert.Contains(Check("<svg xmlns=\"http://www.w3.org/2000/svg\"><g data-work-id=\"W9\"><rect/></g></svg>").ErrorValue, c => c.Code == "SCADA_SVG_UNKNOWN_WORK");
            Assert.True(Check("<svg xmlns=\"http://www.w3.org/2000/svg\"><g data-work-id=\"W1\"><rect/></g></svg>").IsOk);
        }

        [Fact]
        public void TwinBindingPlanChecksTheSystemOfEachInstance()
        {
            var ir = Melronor.Ir.IrLowering.lowerSdfToIr(Melronor.Core.CoreEngine.parseDs2ToSdf(Line), 10);
            var noAssets = Microsoft.FSharp.Core.FuncConvert.FromFunc<string, Microsoft.FSharp.Core.FSharpOption<JsonObject>>(_ => null);
            var ok = HostTwinBindingPreview.prepare(ir, Microsoft.FSharp.Core.FSharpOption<string>.Some("{\"instances\":[{\"instanceId\":\"ctl\",\"system\":\"AppControl\",\"logical\":true}]}"), noAssets);
            Assert.Single(ok.ResultValue.Value.Instances);
            var bad = HostTwinBindingPreview.prepare(ir, Microsoft.FSharp.Core.FSharpOption<string>.Some("{\"instances\":[{\"instanceId\":\"x\",\"system\":\"Nope\",\"logical\":true}]}"), noAssets);
            Assert.Equal("TWIN_BINDING_INVALID", (string)bad.ErrorValue["code"]);
        }

        [Fact]
        public void PlcArtifactDownloadOfAnUnknownIdIsNone()
        {
            Assert.Null(HostPlcReverse.resolveArtifactDownload("no-such-artifact", "aasx"));
        }
    }
}
