using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // A package build differs while another test of this part runs (shared process state), so these classes run one after another.
    [Collection("Aas")]
    public class AasTests
    {
        // Two systems: Line calls Gun.Clamp, so the package holds a shell per system.
        internal const string SmallDs2 =
            "ds2 v2;\nproject SmallCell {\n    active Line;\n" +
            "    system Line {\n        flow F {\n            work W { Gun.Clamp; }\n            work R;\n            W =|> R;\n        }\n        api Start = F.W;\n    }\n" +
            "    system Gun {\n        flow F {\n            work W { duration 10ms; }\n            work R;\n            W =|> R;\n        }\n        api Clamp = F.W;\n    }\n}\n";

        internal static AasxBuildResult Build(string source)
        {
            // The engineering-artifact provider registers once per process on the first export; register it
            // first, so every build here sees the same provider whichever test runs beside it.
            _ = Melronor.Export.AasxBundle.AasxEngineeringArtifacts.registered.Value;
            // Same call shape as the host: no twin binding, no target profile, no report, no sealed SDF.
            FSharpResult<AasxBuildResult, Tuple<string, string>> r =
                AasxPackageEngine.buildPackage(source, null, null, 10, null, null);
            Assert.True(r.IsOk, r.IsOk ? "" : r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2);
            return r.ResultValue;
        }

        internal static byte[] ReadEntry(byte[] zip, string name)
        {
            using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
            var entry = archive.GetEntry(name);
            Assert.NotNull(entry);
            using var s = entry.Open();
            using var ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }

        private static string Hex(string sha) =>
            sha.StartsWith("sha256:", StringComparison.Ordinal) ? sha.Substring(7) : sha;

        [Fact]
        public void BuildPackage_GivesZipWithEnvironmentOfTheSystems_AndRepositoryReadsItBack()
        {
            AasxBuildResult built = Build(SmallDs2);

            using (var archive = new ZipArchive(new MemoryStream(built.AasxBytes), ZipArchiveMode.Read))
            {
                var names = archive.Entries.Select(e => e.FullName).ToList();
                Assert.Contains("[Content_Types].xml", names);
                Assert.Contains("aasx/aasx-origin", names);
                Assert.Contains("aasx/data.json", names);
            }

            var env = JsonNode.Parse(Encoding.UTF8.GetString(ReadEntry(built.AasxBytes, "aasx/data.json"))).AsObject();
            string shells = env["assetAdministrationShells"].AsArray().ToJsonString();
            Assert.Contains("Line", shells);
            Assert.Contains("Gun", shells);
            Assert.NotEmpty(env["submodels"].AsArray());

            var repo = new TriPlaneAasRepository(null);
            var ingest = repo.IngestAasx(built.AasxBytes);
            Assert.True(ingest.IsOk, ingest.IsOk ? "" : ingest.ErrorValue.Item1 + ": " + ingest.ErrorValue.Item2);
            Assert.Equal(Hex(built.AasxSha256), Hex(ingest.ResultValue.AasxSha256));
            Assert.NotEmpty(ingest.ResultValue.Submodels);

            var readBack = repo.TryReadEmbeddedFile(FSharpOption<string>.Some(Hex(built.AasxSha256)), "aasx/data.json");
            Assert.NotNull(readBack);
            Assert.Equal(ReadEntry(built.AasxBytes, "aasx/data.json"), readBack.Value.Item1);
        }

        [Fact]
        public void BuildPackage_IsDeterministicForTheSameSource()
        {
            // The zip is written deterministically, so the same source gives the same bytes and hash.
            Assert.Equal(Build(SmallDs2).AasxSha256, Build(SmallDs2).AasxSha256);
        }

        [Fact]
        public void Repository_RejectsBytesThatAreNoAasxPackage()
        {
            var repo = new TriPlaneAasRepository(null);
            Assert.True(repo.IngestAasx(Encoding.UTF8.GetBytes("not a zip")).IsError);
        }

        [Fact]
        public void Repository_RefusesEmbeddedPathsThatLeaveThePackage()
        {
            var repo = new TriPlaneAasRepository(null);
            Assert.True(repo.IngestAasx(Build(SmallDs2).AasxBytes).IsOk);
            Assert.Null(repo.TryReadEmbeddedFile(null, "../aasx/data.json"));
            Assert.Null(repo.TryReadEmbeddedFile(null, ""));
        }

        [Fact]
        public void Repository_KeepsStudioFilesPerShell_AndReadsThemAcrossShells()
        {
            var repo = new TriPlaneAasRepository(null);
            var pdf = new byte[] { 1, 2, 3 };
            Assert.True(repo.StoreStudioForeignFiles("urn:shell:a", FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("/docs\\a.pdf", pdf), FSharpList<Tuple<string, byte[]>>.Empty)).IsOk);
            // The path is normalised on store, and a read through a list of shells finds it in any of them.
            var read = repo.ReadStudioForeignFilesAcrossShells(ListModule.OfArray(new[] { "urn:shell:b", "urn:shell:a" }), ListModule.OfArray(new[] { "docs/a.pdf" }));
            Assert.True(read.IsOk);
            Assert.Equal(pdf, read.ResultValue.Head.Item2);
            // A path no shell holds is a 404, and a path leaving the package is refused on store.
            Assert.Equal(404, repo.ReadStudioForeignFiles("urn:shell:a", ListModule.OfArray(new[] { "docs/b.pdf" })).ErrorValue.Item1);
            Assert.True(repo.StoreStudioForeignFiles("urn:shell:a", FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("../x.bin", pdf), FSharpList<Tuple<string, byte[]>>.Empty)).IsError);
        }

        [Fact]
        public void PatchSubmodelElement_WithStaleIfMatch_Is412()
        {
            var repo = new TriPlaneAasRepository(null);
            var ingest = repo.IngestAasx(Build(SmallDs2).AasxBytes);
            string smId = ingest.ResultValue.Submodels.Head.Id;
            var r = repo.PatchSubmodelElementJson(smId, "AnyElement", JsonValue.Create("x"), true, FSharpOption<string>.Some("\"sha256:00\""));
            Assert.True(r.IsError);
            Assert.Equal(412, r.ErrorValue.Item1);
            Assert.Equal("AAS-E412_ETAG_MISMATCH", r.ErrorValue.Item2);
        }

        [Fact]
        public void PostSubmodelElement_WithNonStringModelType_IsA400()
        {
            var repo = new TriPlaneAasRepository(null);
            var ingest = repo.IngestAasx(Build(SmallDs2).AasxBytes);
            string smId = ingest.ResultValue.Submodels.First(s => !s.IdShort.Contains("SequenceControl", StringComparison.OrdinalIgnoreCase)).Id;
            // A modelType that is no JSON string is reported as an invalid element, not thrown.
            var r = repo.PostSubmodelElementJson(smId, null, JsonNode.Parse("{\"idShort\":\"Extra\",\"modelType\":5}"), null);
            Assert.True(r.IsError);
            Assert.Equal(400, r.ErrorValue.Item1);
            Assert.Equal("AAS-E400_INVALID_ELEMENT_MODEL_TYPE", r.ErrorValue.Item2);
        }

        [Fact]
        public void Ds2Writer_QuotesOnlyNamesThatAreNoPlainIdentifiers()
        {
            Assert.Equal("Line1", Ds2AasSubmodel1.formatIdent("Line1"));
            Assert.Equal("\"Weld Gun\"", Ds2AasSubmodel1.formatIdent("Weld Gun"));
            Assert.Equal("\"1st\"", Ds2AasSubmodel1.formatIdent("1st"));
            Assert.Equal("\"a\\\"b\"", Ds2AasSubmodel1.formatIdent("a\"b"));
        }

        [Fact]
        public void ValueTypeText_FollowsTheConceptCatalogue()
        {
            // WorkCount is an INTEGER_COUNT concept, SourceSha256 a STRING one, unknown keys fall back to xs:string.
            Assert.Equal("xs:int", AasxSemantics.expectedValueTypeForConceptKey("WorkCount").AsString);
            Assert.Equal("xs:string", AasxSemantics.expectedValueTypeForConceptKey("SourceSha256").AsString);
            Assert.Equal("xs:string", AasxSemantics.expectedValueTypeForConceptKey("NoSuchConceptKey").AsString);
        }
    }
    // A package build differs while another test of this part runs (shared process state), so these classes run one after another.
    [Collection("Aas")]
    public class AasRepositoryTests
    {
        private const string Ds2 =
            "ds2 v2;\nproject RepoCell {\n    active Line;\n" +
            "    system Line {\n        flow F {\n            work W { duration 10ms; }\n            work R;\n            W =|> R;\n        }\n        api Start = F.W;\n    }\n}\n";

        private static AasRepoConnectionConfig Builtin() =>
            new AasRepoConnectionConfig("builtin", null, null, null, null, false);

        private static JsonObject Args(string key, string value) => new JsonObject { [key] = value };

        private static byte[] Package()
        {
            var r = AasxPackageEngine.buildPackage(Ds2, null, null, 10, null, null);
            Assert.True(r.IsOk, r.IsOk ? "" : r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2);
            return r.ResultValue.AasxBytes;
        }

        [Fact]
        public void Save_Open_List_Delete_ThroughTheBuiltinRepository()
        {
            var repo = new TriPlaneAasRepository(null);
            var saved = AasRepoEngine.executeOperation(repo, Builtin(), "save", Ds2, Args("name", "RepoCell"));
            Assert.True(saved.IsOk, saved.IsOk ? "" : saved.ErrorValue.Item2 + ": " + saved.ErrorValue.Item3);
            string shellId = (string)saved.ResultValue["shellId"];
            Assert.False(string.IsNullOrWhiteSpace(shellId));

            var opened = AasRepoEngine.executeOperation(repo, Builtin(), "open", "", Args("shellId", shellId));
            Assert.True(opened.IsOk);
            Assert.Contains("system Line", (string)opened.ResultValue["source"]);

            var listed = AasRepoEngine.executeOperation(repo, Builtin(), "list", "", new JsonObject());
            Assert.True(listed.IsOk);
            Assert.Contains(shellId, listed.ResultValue.ToJsonString());

            Assert.True(AasRepoEngine.executeOperation(repo, Builtin(), "delete", "", Args("shellId", shellId)).IsOk);
            var gone = AasRepoEngine.executeOperation(repo, Builtin(), "open", "", Args("shellId", shellId));
            Assert.True(gone.IsError);
            Assert.Equal(404, gone.ErrorValue.Item1);
        }

        [Fact]
        public void Part2_DeleteShell_HonoursIfMatch()
        {
            var repo = new TriPlaneAasRepository(null);
            Assert.True(repo.IngestAasx(Package()).IsOk);
            var first = repo.ListShellsIdtaWithEtag().Head;
            string id = (string)first.Item1["id"];
            var stale = repo.DeleteShellById(id, FSharpOption<string>.Some("\"sha256:00\""));
            Assert.True(stale.IsError);
            Assert.Equal(412, stale.ErrorValue.Item1);
            Assert.NotNull(repo.TryGetShellIdtaWithEtag(id));
            var ok = repo.DeleteShellById(id, FSharpOption<string>.Some(first.Item2));
            Assert.True(ok.IsOk && ok.ResultValue);
            Assert.Null(repo.TryGetShellIdtaWithEtag(id));
        }

        [Fact]
        public void Staging_CommitsOnce_AndKeepsTheTransaction()
        {
            var repo = new TriPlaneAasRepository(null);
            Assert.True(repo.StageAasxTransaction(Package(), FSharpOption<string>.Some("tx-1")).IsOk);
            Assert.Equal("STAGED", (string)repo.TryGetStagingTransactionJson("tx-1").Value["status"]);
            Assert.NotNull(repo.TryGetStagingAasxBytes("tx-1"));

            var commit = repo.CommitStagingTransaction("tx-1");
            Assert.True(commit.IsOk, commit.IsOk ? "" : commit.ErrorValue.Item3);
            Assert.Equal("COMMITTED", (string)repo.TryGetStagingTransactionJson("tx-1").Value["status"]);
            Assert.NotEmpty(repo.GetShells());
            // A committed transaction can be neither committed again nor discarded.
            Assert.Equal(409, repo.CommitStagingTransaction("tx-1").ErrorValue.Item1);
            Assert.Equal(409, repo.DeleteStagingTransaction("tx-1").ErrorValue.Item1);
            Assert.Equal(404, repo.CommitStagingTransaction("no-such-tx").ErrorValue.Item1);
            Assert.Null(repo.TryGetStagingTransactionJson("no-such-tx"));
        }

        [Fact]
        public void ExternalRepository_IsReachedAtTheConfiguredUrl_UnderTheApiPrefix()
        {
            int port;
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string baseUrl = $"http://localhost:{port}";
            using var listener = new System.Net.HttpListener();
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            var server = System.Threading.Tasks.Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    System.Net.HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch (Exception) { return; }
                    string path = ctx.Request.Url.AbsolutePath;
                    string body = path == "/api/v3.0/shells"
                        ? "{\"result\":[{\"modelType\":\"AssetAdministrationShell\",\"id\":\"urn:test:shell:1\",\"idShort\":\"S1\",\"assetInformation\":{\"assetKind\":\"Instance\",\"globalAssetId\":\"urn:test:asset:1\"}}],\"paging_metadata\":{}}"
                        : path == "/api/v3.0/submodels" ? "{\"result\":[],\"paging_metadata\":{}}" : null;
                    ctx.Response.StatusCode = body == null ? 404 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
            try
            {
                var cfg = new AasRepoConnectionConfig("external", FSharpOption<string>.Some(baseUrl), null, null, null, true);
                var status = AasRepoEngine.executeOperation(new TriPlaneAasRepository(null), cfg, "status", "", new JsonObject());
                Assert.True(status.IsOk, status.IsOk ? "" : status.ErrorValue.Item2 + ": " + status.ErrorValue.Item3);
                Assert.Equal(1, (int)status.ResultValue["totalShellCount"]);
                Assert.Equal(0, (int)status.ResultValue["submodelCount"]);
                Assert.EndsWith("/api/v3.0", (string)status.ResultValue["description"]["resolvedAasEndpoint"]);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ExternalRepository_NeedsAUrl_AndModeMustBeKnown()
        {
            var repo = new TriPlaneAasRepository(null);
            var noUrl = AasRepoEngine.executeOperation(repo, new AasRepoConnectionConfig("external", null, null, null, null, true), "status", "", new JsonObject());
            Assert.Equal("AAS-REPO-E400_EMPTY_URL", noUrl.ErrorValue.Item2);
            var badMode = AasRepoEngine.executeOperation(repo, new AasRepoConnectionConfig("ftp", null, null, null, null, true), "status", "", new JsonObject());
            Assert.Equal("AAS-REPO-E400_INVALID_MODE", badMode.ErrorValue.Item2);
        }

        [Fact]
        public void SubmodelJson_RepeatedQualifierOrExtension_IsRefused()
        {
            var repo = new TriPlaneAasRepository(null);
            JsonObject Sm(string extra) => JsonNode.Parse("{\"modelType\":\"Submodel\",\"id\":\"urn:test:sm:1\",\"idShort\":\"T\"" + extra + "}").AsObject();
            const string q = "{\"type\":\"q\",\"valueType\":\"xs:string\",\"value\":\"1\"}";
            const string e = "{\"name\":\"x\"}";
            var dupQualifier = repo.UpsertSubmodelJson(Sm(",\"qualifiers\":[" + q + "," + q + "]"), null);
            Assert.Equal("AAS-E400_AASd_021_DUPLICATE_QUALIFIER_TYPE", dupQualifier.ErrorValue.Item2);
            var dupExtension = repo.UpsertSubmodelJson(Sm(",\"extensions\":[" + e + "," + e + "]"), null);
            Assert.Equal("AAS-E400_AASd_077_DUPLICATE_EXTENSION_NAME", dupExtension.ErrorValue.Item2);
            Assert.True(repo.UpsertSubmodelJson(Sm(",\"qualifiers\":[" + q + "],\"extensions\":[" + e + "]"), null).IsOk);
        }

        [Fact]
        public void LifecycleOptions_DefaultWhenEmpty_AndRefuseBadEntries()
        {
            var mi = EquipmentLifecycleSubmodels.parseMaintenanceInstructionsOptions(FSharpOption<JsonNode>.Some(new JsonObject())).Value;
            Assert.True(mi.IncludeModelDerivedSteps);
            Assert.True(mi.CustomIntervals.IsEmpty);
            Assert.Null(EquipmentLifecycleSubmodels.parseMaintenanceInstructionsOptions(FSharpOption<JsonNode>.None));
            Assert.Throws<ArgumentException>(() => EquipmentLifecycleSubmodels.parseMaintenanceInstructionsOptions(
                FSharpOption<JsonNode>.Some(JsonNode.Parse("{\"customIntervals\":[{\"maintenanceId\":\"M1\",\"titleEn\":\"Oil\"}]}"))));

            var pm = EquipmentLifecycleSubmodels.parsePredictiveMaintenanceOptions(FSharpOption<JsonNode>.Some(new JsonObject()), FSharpOption<JsonObject>.None).Value;
            Assert.Equal(0.15, pm.DriftThreshold);
            Assert.False(pm.HasAnalyticsInputs);
            Assert.Throws<ArgumentException>(() => EquipmentLifecycleSubmodels.parsePredictiveMaintenanceOptions(
                FSharpOption<JsonNode>.Some(JsonNode.Parse("{\"preFaultRatio\":2}")), FSharpOption<JsonObject>.None));
        }

        private static byte[] WithEntry(byte[] zip, string name, byte[] content)
        {
            using var ms = new MemoryStream();
            ms.Write(zip, 0, zip.Length);
            using (var archive = new ZipArchive(ms, ZipArchiveMode.Update, true))
            {
                archive.GetEntry(name)?.Delete();
                using var s = archive.CreateEntry(name).Open();
                s.Write(content, 0, content.Length);
            }
            return ms.ToArray();
        }

        [Fact]
        public void Repository_RejectsASealedPackageWhoseEntryWasChanged()
        {
            // model.ds2 is listed in the package manifest with its sha256, so changing it is tampering.
            byte[] tampered = WithEntry(AasTests.Build(AasTests.SmallDs2).AasxBytes, "aasx/files/00_source/model.ds2", Encoding.UTF8.GetBytes(AasTests.SmallDs2 + "\n// edited\n"));
            var r = new TriPlaneAasRepository(null).IngestAasx(tampered);
            Assert.True(r.IsError);
            Assert.Equal("AAS-E403_PACKAGE_TAMPERED", r.ErrorValue.Item1);
        }

        [Fact]
        public void CallTargetShellRefs_MustNameAShellOfTheEnvironment()
        {
            JsonObject Env(string target) => JsonNode.Parse(
                "{\"assetAdministrationShells\":[{\"id\":\"urn:s:a\"}],\"submodels\":[{\"id\":\"urn:sm:1\",\"submodelElements\":[" +
                "{\"modelType\":\"SubmodelElementCollection\",\"idShort\":\"Call_0\",\"value\":[{\"modelType\":\"ReferenceElement\",\"idShort\":\"TargetShellRef\"," +
                "\"value\":{\"type\":\"ModelReference\",\"keys\":[{\"type\":\"AssetAdministrationShell\",\"value\":\"" + target + "\"}]}}]}]}]}").AsObject();
            Assert.True(AasxPackageEngine.verifyCallTargetShellRefsInJson(MapModule.Empty<string, FSharpSet<string>>(), Env("urn:s:a")).IsOk);
            Assert.True(AasxPackageEngine.verifyCallTargetShellRefsInJson(MapModule.Empty<string, FSharpSet<string>>(), Env("urn:s:missing")).IsError);
            // A shell known outside the environment (another system of the repository) is accepted.
            var known = MapModule.OfList(ListModule.OfArray(new[] { Tuple.Create("Gun", SetModule.Singleton("urn:s:missing")) }));
            Assert.True(AasxPackageEngine.verifyCallTargetShellRefsInJson(known, Env("urn:s:missing")).IsOk);
        }

        [Fact]
        public void SequenceControlDataNaming_ReportsAFlowNameUsedTwice()
        {
            var env = JsonNode.Parse(Encoding.UTF8.GetString(AasTests.ReadEntry(AasTests.Build(AasTests.SmallDs2).AasxBytes, "aasx/data.json"))).AsObject();
            Assert.True(AasxPackageEngine.validateSequenceControlDataNaming(env).IsOk);
            JsonArray flows = env["submodels"].AsArray().OfType<JsonObject>()
                .SelectMany(sm => sm["submodelElements"] is JsonArray a ? a.OfType<JsonObject>() : Enumerable.Empty<JsonObject>())
                .First(e => (string)e["idShort"] == "Flows")["value"].AsArray();
            flows.Add(flows[0].DeepClone());
            var r = AasxPackageEngine.validateSequenceControlDataNaming(env);
            Assert.True(r.IsError);
            Assert.Contains(r.ErrorValue, e => e.Item1 == "SMT-E003");
        }

        [Fact]
        public void StudioSave_CarriesForeignFilesOfTheBasePackage_AndReturnsTheBuildWhenThereAreNone()
        {
            var fresh = AasxPackageEngine.buildStudioSavePackageWithBase(AasTests.SmallDs2, null, null, null, null, 10, null);
            byte[] plainBase = fresh.AasxBytes;
            var plain = AasxPackageEngine.buildStudioSavePackageWithBase(AasTests.SmallDs2, null, null, null, null, 10, FSharpOption<byte[]>.Some(plainBase));
            // The base's own nameplate is taken over (re-linked after the system's other submodels), so the
            // bytes may differ from the fresh build, but the package holds the same files and submodels.
            Func<byte[], string[]> entries = z => { using var a = new ZipArchive(new MemoryStream(z), ZipArchiveMode.Read); return a.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal).ToArray(); };
            Func<byte[], string[]> smIds = z => JsonNode.Parse(Encoding.UTF8.GetString(AasTests.ReadEntry(z, "aasx/data.json")))["submodels"].AsArray().Select(sm => (string)sm["id"]).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            Assert.Equal(entries(fresh.AasxBytes), entries(plain.AasxBytes));
            Assert.Equal(smIds(fresh.AasxBytes), smIds(plain.AasxBytes));

            byte[] note = Encoding.UTF8.GetBytes("user note");
            byte[] withForeign = WithEntry(plainBase, "aasx/files/user/notes.txt", note);
            var merged = AasxPackageEngine.buildStudioSavePackageWithBase(AasTests.SmallDs2, null, null, null, null, 10, FSharpOption<byte[]>.Some(withForeign));
            Assert.Equal(note, AasTests.ReadEntry(merged.AasxBytes, "aasx/files/user/notes.txt"));
        }

        [Fact]
        public void BuiltinPart2Backend_WritesAndReadsASubmodel_AndRefusesAStaleIfMatch()
        {
            var repo = new TriPlaneAasRepository(null);
            var cfg = new AasRepoConnectionConfig("builtin", null, null, null, null, false);
            var backend = AasRepoEngine.createBackend(repo, cfg).ResultValue.Item1;
            var sm = JsonNode.Parse("{\"modelType\":\"Submodel\",\"id\":\"urn:test:sm:1\",\"idShort\":\"Notes\",\"submodelElements\":[{\"modelType\":\"Property\",\"idShort\":\"Text\",\"valueType\":\"xs:string\",\"value\":\"a\"}]}").AsObject();
            var put = backend.UpsertSubmodel(sm, true, null);
            Assert.True(put.IsOk, put.IsOk ? "" : put.ErrorValue.Item3);
            var read = backend.TryGetSubmodel("urn:test:sm:1");
            Assert.True(read.IsOk);
            Assert.Equal("a", (string)read.ResultValue.Value.Item1["submodelElements"][0]["value"]);
            Assert.Equal(put.ResultValue.Item2.Value, read.ResultValue.Value.Item2.Value);
            var stale = backend.UpsertSubmodel(sm, false, FSharpOption<string>.Some("\"sha256:00\""));
            Assert.Equal(412, stale.ErrorValue.Item1);
        }

        [Fact]
        public void HttpPart2Backend_ReadsIdtaAndLegacyCollectionPages()
        {
            // No request is sent: only the page parser of a configured (unreachable) server is used.
            var http = new AasRepoEngine.HttpPart2Backend("http://repo.invalid", "http://repo.invalid", null);
            var page = http.parseCollectionPage("{\"result\":[{\"id\":\"a\"},{\"id\":\"b\"}],\"paging_metadata\":{\"cursor\":\"c2\"}}", "shells");
            Assert.Equal(2, page.ResultValue.Item1.Length);
            Assert.Equal("c2", page.ResultValue.Item2.Value);
            var legacy = http.parseCollectionPage("{\"shells\":[{\"id\":\"a\"}]}", "shells");
            Assert.Null(legacy.ResultValue.Item2);
            Assert.Equal(502, http.parseCollectionPage("not json", "shells").ErrorValue.Item1);
        }
    }

    // A package build differs while another test of this part runs (shared process state), so these classes run one after another.
    [Collection("Aas")]
    public class AasSubmodel1Tests
    {
        // Line calls Gun.Clamp, so the projection carries a call and an api reference.
        private const string Ds2 =
            "ds2 v2;\nproject SmallCell {\n    active Line;\n" +
            "    system Line {\n        flow F {\n            work W { Gun.Clamp; }\n            work R;\n            W =|> R;\n        }\n        api Start = F.W;\n    }\n" +
            "    system Gun {\n        flow F {\n            work W { duration 10ms; }\n            work R;\n            W =|> R;\n        }\n        api Clamp = F.W;\n    }\n}\n";

        private static string Shape(Ds2AasSubmodel1.ModelNode model) =>
            string.Join(";", Ds2AasSubmodel1.getNodeListField("Systems", model).Select(s =>
                Ds2AasSubmodel1.getStringField("OriginalName", s) + ":" + string.Join(",", Ds2AasSubmodel1.getNodeListField("Flows", s).Select(f =>
                    Ds2AasSubmodel1.getStringField("OriginalName", f) + "[" + string.Join(",", Ds2AasSubmodel1.getNodeListField("Works", f).Select(w => Ds2AasSubmodel1.getStringField("OriginalName", w))) + "]"))));

        [Fact]
        public void BuildFromDs2Source_PackageReadsBackToTheSameWorksAndFlows()
        {
            var bundle = Ds2AasSubmodel1.buildFromDs2Source(Ds2, FSharpOption<string>.Some("cell.ds2"), null, null);
            Assert.True(bundle.L0CoreAstEqual && bundle.FullIrEqual);
            Assert.Equal(1, bundle.CallCount);

            // The AASX carries the same environment JSON, and the part's decoder reads it back.
            using var zip = new ZipArchive(new MemoryStream(bundle.AasxBytes));
            string dataJson = new StreamReader(zip.GetEntry("aasx/data.json").Open()).ReadToEnd();
            Assert.Equal(bundle.EnvironmentJson, dataJson);
            Assert.NotNull(zip.GetEntry("aasx/files/cell.ds2"));
            var decoded = Ds2AasSubmodel1.decodeEnvironment(Ds2AasSubmodel1.parseJVal(dataJson));
            Assert.Equal("Line:F[W,R];Gun:F[W,R]", Shape(decoded));
        }

        [Fact]
        public void PackageChecks_RefuseAForeignSourceAndAMissingConceptDescription()
        {
            var bundle = Ds2AasSubmodel1.buildFromDs2Source(Ds2, FSharpOption<string>.Some("cell.ds2"), null, null);
            var env = bundle.EnvironmentJVal;
            Ds2AasSubmodel1.checkDictionary(env);
            var wrongSource = Assert.Throws<InvalidOperationException>(() => Ds2AasSubmodel1.checkEngineeringDocuments(env, Encoding.UTF8.GetBytes(Ds2 + " ")));
            Assert.StartsWith("MELRONOR-C005", wrongSource.Message);
            var trimmed = Ds2AasSubmodel1.setJProp("conceptDescriptions",
                Ds2AasSubmodel1.JVal.NewJArr(ListModule.Tail(Ds2AasSubmodel1.jArr("conceptDescriptions", env))), env);
            Assert.Equal("MELRONOR-C005 ConceptDescriptions mismatch",
                Assert.Throws<InvalidOperationException>(() => Ds2AasSubmodel1.checkDictionary(trimmed)).Message);
        }
    }

    // A package build differs while another test of this part runs (shared process state), so these classes run one after another.
    [Collection("Aas")]
    public class AasDppAndReconstructTests
    {
        // Two systems, no product and no observations: the correlation gives one model-template passport.
        private const string Ds2 =
            "ds2 v2;\nproject SmallCell {\n    active Line;\n" +
            "    system Line {\n        flow F {\n            work W { Gun.Clamp; }\n            work R;\n            W =|> R;\n        }\n        api Start = F.W;\n    }\n" +
            "    system Gun {\n        flow F {\n            work W { duration 10ms; }\n            work R;\n            W =|> R;\n        }\n        api Clamp = F.W;\n    }\n}\n";

        private static JsonObject DataJson(byte[] zip)
        {
            using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
            return JsonNode.Parse(new StreamReader(archive.GetEntry("aasx/data.json").Open()).ReadToEnd()).AsObject();
        }

        [Fact]
        public void BuildDppPackage_GivesOneProductShellWithItsSubmodels()
        {
            // As the AASX bundle export calls it: document stem, scan period, options, source hash, commits.
            var r = DppTraceabilityEngine.buildDppAasxPackageWithProvenance(Ds2, FSharpOption<string>.Some("cell"), 10, new JsonObject(), null, "", "");
            Assert.True(r.IsOk, r.IsOk ? "" : r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2);
            var built = r.ResultValue;
            Assert.Equal(0, built.EquipmentShellCount);
            Assert.Equal(1, built.ProductPassportShellCount);
            Assert.Equal(5, built.SubmodelCount);

            var env = DataJson(built.AasxBytes);
            var shell = env["assetAdministrationShells"].AsArray().Single().AsObject();
            Assert.StartsWith("urn:melronor:aas:shell:dpp:SmallCell:", shell["id"].GetValue<string>());
            Assert.Equal(5, env["submodels"].AsArray().Count);
            Assert.StartsWith("sha256:", built.AasxSha256);
        }

        [Fact]
        public void BuildDppPackage_RefusesAProductTokenThatMatchesNoPassport()
        {
            var opts = new JsonObject { ["productTokenId"] = "NoSuchToken" };
            var ex = Assert.Throws<ArgumentException>(() =>
                DppTraceabilityEngine.buildDppAasxPackageWithProvenance(Ds2, null, 10, opts, null, "", ""));
            Assert.Equal("productTokenId", ex.ParamName);
        }

        [Fact]
        public void ReconstructDs2_FromThePackageEnvironment_GivesTheSameSystems()
        {
            var bundle = Ds2AasSubmodel1.buildFromDs2Source(Ds2, FSharpOption<string>.Some("cell.ds2"), null, null);
            var env = DataJson(bundle.AasxBytes);

            var r = AasxPackageEngine.reconstructDs2FromSequenceControlDataJson(env);
            Assert.True(r.IsOk, r.IsOk ? "" : r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2);
            var doc = Melronor.Core.CoreEngine.parseAndAnalyzeDs2(r.ResultValue).Item1;
            Assert.Equal("SmallCell", doc.Project.Name);
            Assert.Equal(new[] { "Line", "Gun" }, doc.Project.Systems.Select(s => s.Name).ToArray());

            var renamed = AasxPackageEngine.reconstructDs2FromSequenceControlDataJsonWithProjectName(FSharpOption<string>.Some("Renamed"), env);
            Assert.Equal("Renamed", Melronor.Core.CoreEngine.parseAndAnalyzeDs2(renamed.ResultValue).Item1.Project.Name);
            Assert.True(AasxPackageEngine.reconstructDs2FromSequenceControlDataJson(new JsonObject()).IsError);
        }
    }
}
