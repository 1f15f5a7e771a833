using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // The data the program reads from the project root (grammar/, examples/, docs/), read through
    // the host on the project root as the start joins it.
    [Collection("Console")]
    public class HostDataTests
    {
        // The project root: the first folder above the test binaries that holds grammar/ds2-v1.ebnf.
        internal static readonly string ProjectRoot = FindProjectRoot();

        private static string FindProjectRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "grammar", "ds2-v1.ebnf")))
                dir = dir.Parent;
            if (dir == null)
                throw new InvalidOperationException("No folder above " + AppContext.BaseDirectory + " holds grammar/ds2-v1.ebnf.");
            return dir.FullName;
        }

        private static readonly Lazy<HostStateModule.HostState> SharedState =
            new Lazy<HostStateModule.HostState>(() => new HostStateModule.HostState(ProjectRoot, null));

        private static JsonObject Call(string op, JsonObject args) =>
            SharedState.Value.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        [Fact]
        public void SelfTestPassesOnTheProjectRoot()
        {
            Assert.Equal(0, HostProgram.RunSelfTestCommand(ProjectRoot, null));
        }

        // Every example file is listed, returned with its own source, and lints with no error.
        [Fact]
        public void EveryExampleIsListedFetchedAndLintsClean()
        {
            string[] files = Directory.GetFiles(Path.Combine(ProjectRoot, "examples"), "*.ds2", SearchOption.AllDirectories);
            var list = Call("melronor.examples.list", new JsonObject());
            Assert.Equal(files.Length, list["result"]!["count"]!.GetValue<int>());
            foreach (string file in files)
            {
                string id = Path.GetFileNameWithoutExtension(file);
                var got = Call("melronor.examples.get", new JsonObject { ["id"] = id });
                string source = got["result"]!["source"]!.GetValue<string>();
                Assert.Equal(File.ReadAllText(file), source);
                var lint = Call("melronor.lint", new JsonObject { ["source"] = source, ["includeSealedSdf"] = false });
                Assert.True(0 == lint["result"]!["errorCount"]!.GetValue<int>(), id + ": " + lint["result"]!["diagnostics"]!.ToJsonString());
            }
        }

        // Each .ds2 example the docs catalog names and the Build Show demo's default are there.
        [Fact]
        public void ExamplesTheCodeNamesExist()
        {
            var named = HostDocsEngine.getDiataxisCatalogDescriptors()
                .Select(d => d.Item5)
                .Where(p => p.StartsWith("examples/", StringComparison.Ordinal) && p.EndsWith(".ds2", StringComparison.Ordinal))
                .Select(p => Path.GetFileNameWithoutExtension(p))
                .Append("status-indicator-cell-v2")
                .ToList();
            foreach (string id in named)
                Assert.Equal("OK", Call("melronor.examples.get", new JsonObject { ["id"] = id })["status"]!.GetValue<string>());
        }

        [Fact]
        public void DocsSearchFindsTheMutexExample()
        {
            var found = Call("docs_search", new JsonObject { ["query"] = "mutex" });
            var paths = found["result"]!["matches"]!.AsArray().Select(m => m!["repoPath"]?.GetValue<string>()).ToList();
            Assert.Contains("examples/05_mutex.ds2", paths);
        }

        // docs_read answers the written documents by sections and a catalog document that is not
        // in the project with its own missing-file error.
        [Fact]
        public void DocsReadGivesSectionsOrTheMissingFileError()
        {
            var spec = Call("docs_read", new JsonObject { ["document_id"] = "SPEC-00", ["section"] = "1.3" });
            Assert.Equal("1.3 Single source of truth", spec["result"]!["matchedSection"]!.GetValue<string>());
            Assert.True(spec["result"]!["toc"]!.AsArray().Count > 3);
            var grammar = Call("docs_read", new JsonObject { ["document_id"] = "grammar/ds2-v2.ebnf" });
            Assert.Equal("ds2/v2", grammar["result"]!["languageVersion"]!.GetValue<string>());
            Assert.Contains("\"ds2\" \"v2\" \";\"", grammar["result"]!["content"]!.GetValue<string>());
            var missing = Call("docs_read", new JsonObject { ["document_id"] = "SPEC-04" });
            Assert.Equal("DOCS-E404_FILE_MISSING", missing["error"]!["code"]!.GetValue<string>());
        }

        // melronor.start and ai.probe list the examples and give the ds2 v2 examples as syntax templates
        // (keyed by file name) and no ds2 v1 one.
        [Fact]
        public void StartAndProbeCarryExamplesAndSyntaxTemplates()
        {
            var start = Call("melronor.start", new JsonObject());
            Assert.Contains(start["result"]!["examples"]!.AsArray(), e => e!["id"]!.GetValue<string>() == "01_chain.ds2");
            Assert.True(start["result"]!["syntaxTemplates"]!.AsObject().ContainsKey("commandDrivenCycle"));
            var probe = Call("melronor.ai.probe", new JsonObject { ["guidanceProfile"] = "compact" });
            var templates = probe["result"]!["quickCard"]!["syntaxTemplates"]!.AsObject();
            Assert.StartsWith("ds2 v2;", templates["commandDrivenCycle"]!.GetValue<string>());
            Assert.True(templates.ContainsKey("st-conditions-v2"));
            Assert.False(templates.ContainsKey("01_chain"));
            var v1 = Call("melronor.ai.probe", new JsonObject { ["guidanceProfile"] = "compact", ["languageVersion"] = "ds2/v1" });
            Assert.True(v1["result"]!["quickCard"]!["syntaxTemplates"]!.AsObject().ContainsKey("01_chain"));
        }

        // The grammar files are served as the MCP resources the host advertises.
        [Fact]
        public void GrammarResourcesAreRead()
        {
            foreach (string uri in new[] { "urn:melronor:grammar:ds2-v1", "urn:melronor:grammar:ds2-v2" })
            {
                var answer = SharedState.Value.HandleMcpJsonRpc(new JsonObject
                {
                    ["jsonrpc"] = "2.0", ["id"] = 1, ["method"] = "resources/read", ["params"] = new JsonObject { ["uri"] = uri }
                }, "stable", false);
                Assert.Contains("Project", answer["result"]!["contents"]![0]!["text"]!.GetValue<string>());
            }
        }

        // A studio save package (lean: source only) ingested into the repository gives the hot HMI
        // tags of its model; a package the verifier refuses leaves the hot slot empty.
        [Fact]
        public void IngestOfALeanSavePackageFillsTheHotHmiTags()
        {
            string source = File.ReadAllText(Path.Combine(ProjectRoot, "examples", "st-expression", "commandDrivenCycle.ds2"));
            var save = AasxPackageEngine.buildStudioSavePackage(source, FSharpOption<string>.Some("Cycle.aasx"), null, null, null, 10);
            var repo = new TriPlaneAasRepository(null);
            Assert.True(repo.IngestAasx(save.AasxBytes).IsOk);
            var hot = repo.ReadHotHmiTagsJson();
            Assert.NotNull(hot);
            var tags = JsonNode.Parse(hot.Value)!;
            Assert.Equal("CommandDrivenCycle", tags["projectName"]!.GetValue<string>());
            Assert.Equal(0, tags["directPhysicalOutputWriteTags"]!.GetValue<int>());

            var refused = new TriPlaneAasRepository(null);
            Assert.True(refused.IngestAasx(new byte[] { 1, 2, 3 }).IsError);
            Assert.Null(refused.ReadHotHmiTagsJson());
        }
    }

    // The authoring loop's probe on standard input, with the project root as its asset root.
    [Collection("Console")]
    public class AuthoringProbeDataTests
    {
        [Fact]
        public void ProbeAnswersExamplesAndSyntaxTemplates()
        {
            string line = JsonSerializer.Serialize(new { id = 1, method = "probe", source = "", assetRoot = HostDataTests.ProjectRoot });
            TextWriter oldOut = Console.Out;
            TextWriter oldErr = Console.Error;
            TextReader oldIn = Console.In;
            var output = new StringWriter();
            try
            {
                Console.SetOut(output);
                Console.SetError(new StringWriter());
                Console.SetIn(new StringReader(line + "\n"));
                Assert.Equal(0, global::Program.main(Array.Empty<string>()));
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
                Console.SetIn(oldIn);
            }
            var answer = JsonNode.Parse(output.ToString().Trim())!;
            var result = answer["result"]!["result"]!;
            Assert.True(result["examples"]!.AsArray().Count > 0);
            Assert.NotNull(result["quickCard"]!["syntaxTemplates"]!["commandDrivenCycle"]);
        }
    }
}
