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
    public class AasTests
    {
        // Two systems: Line calls Gun.Clamp, so the package holds a shell per system.
        private const string SmallDs2 =
            "ds2 v2;\nproject SmallCell {\n    active Line;\n" +
            "    system Line {\n        flow F {\n            work W { Gun.Clamp; }\n            work R;\n            W =|> R;\n        }\n        api Start = F.W;\n    }\n" +
            "    system Gun {\n        flow F {\n            work W { duration 10ms; }\n            work R;\n            W =|> R;\n        }\n        api Clamp = F.W;\n    }\n}\n";

        private static AasxBuildResult Build(string source)
        {
            // Same call shape as the host: no twin binding, no target profile, no report, no sealed SDF.
            FSharpResult<AasxBuildResult, Tuple<string, string>> r =
                AasxPackageEngine.buildPackage(source, null, null, 10, null, null);
            Assert.True(r.IsOk, r.IsOk ? "" : r.ErrorValue.Item1 + ": " + r.ErrorValue.Item2);
            return r.ResultValue;
        }

        private static byte[] ReadEntry(byte[] zip, string name)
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
}
