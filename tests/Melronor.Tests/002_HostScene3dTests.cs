using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Core;
using Melronor.Export.CadTwinMedia;
using Melronor.Host;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>Part 002 (host) with 009: the 3D jobs (Build Show demo, example binding, scene.render, library licences).</summary>
    [Collection("Console")]
    public class HostScene3dTests
    {
        private static readonly string Root = HostDataTests.ProjectRoot;
        private static readonly Lazy<HostStateModule.HostState> State =
            new Lazy<HostStateModule.HostState>(() => new HostStateModule.HostState(Root, null));

        private static JsonObject Ok(string op, JsonObject args)
        {
            var env = State.Value.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);
            Assert.True(env["status"]!.GetValue<string>() == "OK", env.ToJsonString());
            return env["result"]!.AsObject();
        }

        private static string ExampleFile(string name) => Path.Combine(Root, "examples", "st-expression", name);

        private static string BuildShowPage(JsonObject args) =>
            Ok("melronor.scene.build_show_demo", args)["artifacts"]![0]!["content"]!.GetValue<string>();

        private static JsonObject Bundle(string page) =>
            JsonNode.Parse(Regex.Match(page, "const bundle=(.*?);\n", RegexOptions.Singleline).Groups[1].Value)!.AsObject();

        // Case 1: build_show_demo maps its arguments and loads the example's twin binding.
        [Fact]
        public void BuildShowDemoTakesItsArgumentsAndTheExampleBinding()
        {
            string page = BuildShowPage(new JsonObject { ["id"] = "robot-assembly-cell-v2", ["durationSeconds"] = 12, ["language"] = "en", ["includeHtml"] = true });
            Assert.Contains("<html lang=\"en\">", page);
            var bundle = Bundle(page);
            Assert.Equal(12.0, bundle["buildShow"]!["durationSeconds"]!.GetValue<double>());
            Assert.Contains("inst_RobotA_Main_Load", bundle["stations"]!.AsArray().Select(s => s!["id"]!.GetValue<string>()));
        }

        // Case 2: the shipped binding of the robot-assembly example places its stations.
        [Fact]
        public void ExampleTwinBindingPlacesItsStations()
        {
            var ir = IrLowering.lowerSdfToIr(CoreEngine.parseAndAnalyzeDs2(File.ReadAllText(ExampleFile("robot-assembly-cell-v2.ds2"))).Item1, 10);
            var binding = JsonNode.Parse(File.ReadAllText(ExampleFile("robot-assembly-cell-v2.twin.binding.json")))!.AsObject();
            Assert.Equal(4, SceneCoordinateProjector.placed(SceneCoordinateProjector.build(ir, FSharpOption<JsonObject>.Some(binding))).Length);
        }

        // Case 3: scene.render builds the scene of the call's own twinBinding.
        [Fact]
        public void SceneRenderUsesTheCallsTwinBinding()
        {
            var binding = new JsonObject
            {
                ["schema"] = "melronor-twin-binding/1.1",
                ["instances"] = new JsonArray(new JsonObject { ["instanceId"] = "lamp", ["workId"] = "Cell.Main.Run", ["position"] = new JsonArray(0.5, 0, 2) }),
            };
            var result = Ok("melronor.scene.render", new JsonObject { ["source"] = File.ReadAllText(ExampleFile("status-indicator-cell-v2.ds2")), ["twinBinding"] = binding });
            Assert.Equal(1, result["objectCount"]!.GetValue<int>());
            Assert.Equal("lamp", result["objects"]![0]!["id"]!.GetValue<string>());
        }

        // Case 5: the library's model pages read each placeholder's licences from its metadata.
        [Fact]
        public void LibraryModelPageHasItsLicences()
        {
            var model = HostLibrary.tryGetSeoModel("a01-01-six-axis-robot").Value.Item1;
            Assert.Equal("CC0-1.0", model.dataLicenseValue);
            Assert.Equal("CC0-1.0", model.codeLicenseValue);
        }
    }
}
