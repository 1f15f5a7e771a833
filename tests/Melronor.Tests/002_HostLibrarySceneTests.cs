using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // The 3D library package shipped beside the binaries (library-public) and the tools over it:
    // library.search/get/download, the catalog and scene tools, through the host's dispatch.
    [Collection("Console")]
    public class HostLibrarySceneTests
    {
        private const string Cell =
            "ds2 v2;\nproject Cell {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n" +
            "      work Load { duration 100ms; }\n      work Press { duration 200ms; }\n      work Eject { duration 100ms; }\n" +
            "      Load > Press > Eject;\n    }\n  }\n}\n";

        private static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-lib-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        private static JsonObject Ok(JsonObject env)
        {
            Assert.True(env["status"]!.GetValue<string>() == "OK", env.ToJsonString());
            return env["result"]!.AsObject();
        }

        private static string ErrorCode(JsonObject env) => env["error"]!["code"]!.GetValue<string>();

        // The job: the package is found beside the binary, searched, and its files handed out.
        [Fact]
        public void Library_package_is_searched_and_its_ds2_and_glb_downloaded()
        {
            var state = NewState();

            var found = Ok(Call(state, "melronor.library.search", new JsonObject { ["q"] = "conveyor" }));
            Assert.Equal("b01-01-belt-conveyor", found["items"]![0]!["id"]!.GetValue<string>());

            var ds2 = Ok(Call(state, "melronor.library.download", new JsonObject { ["id"] = "b01-01-belt-conveyor", ["format"] = "ds2" }));
            Assert.StartsWith("ds2 v2;", ds2["content"]!.GetValue<string>());
            var glb = Ok(Call(state, "melronor.library.download", new JsonObject { ["id"] = "a01-01-six-axis-robot", ["format"] = "glb" }));
            Assert.Equal("model/gltf-binary", glb["contentType"]!.GetValue<string>());
        }

        // The job: library.get goes through mcpGet, with its views and the starter/closest fallback.
        [Fact]
        public void Library_get_gives_views_and_falls_back_to_the_starter()
        {
            var state = NewState();

            var starter = Ok(Call(state, "melronor.library.get", new JsonObject()));
            Assert.Equal("b01-01-belt-conveyor", starter["id"]!.GetValue<string>());
            Assert.True(starter["fallback"]!.GetValue<bool>());
            Assert.StartsWith("ds2 v2;", starter["ds2Source"]!.GetValue<string>());

            var summary = Ok(Call(state, "melronor.library.get", new JsonObject { ["id"] = "a01-01-six-axis-robot", ["view"] = "summary" }));
            Assert.Null(summary["fallback"]);
            Assert.Null(summary["ds2"]);
            Assert.Null(summary["ds2Source"]);
            Assert.Equal(6, summary["joints"]!.AsArray().Count);

            var unknown = Ok(Call(state, "melronor.library.get", new JsonObject { ["id"] = "zz-unknown" }));
            Assert.True(unknown["fallback"]!.GetValue<bool>());
            Assert.Equal("zz-unknown", unknown["requestedId"]!.GetValue<string>());

            Assert.Equal("INVALID_ASSET_QUERY", ErrorCode(Call(state, "melronor.library.get", new JsonObject { ["id"] = "b01-01-belt-conveyor", ["view"] = "sideways" })));
        }

        // The job: catalog.lookup lists the model's Works with their minted ids, filtered.
        [Fact]
        public void Catalog_lookup_lists_the_works_of_the_source_and_filters_them()
        {
            var state = NewState();

            var all = Ok(Call(state, "melronor.catalog.lookup", new JsonObject { ["source"] = Cell }));
            Assert.Equal(3, all["total"]!.GetValue<int>());
            var pressed = Ok(Call(state, "melronor.catalog.list", new JsonObject { ["source"] = Cell, ["filter"] = "press" }));
            Assert.Equal("Cell.Ctrl.Main.Press", pressed["items"]!.AsArray().Single()!["workId"]!.GetValue<string>());
            var other = Ok(Call(state, "melronor.catalog.lookup", new JsonObject { ["source"] = Cell, ["providerId"] = "other-provider" }));
            Assert.Equal(0, other["total"]!.GetValue<int>());
        }

        // The job: scene.catalog resolves a pinned package and refuses a digest that differs.
        [Fact]
        public void Scene_catalog_searches_resolves_and_refuses_a_wrong_pin()
        {
            var state = NewState();

            var robots = Ok(Call(state, "melronor.scene.catalog", new JsonObject { ["query"] = "robot" }));
            Assert.Equal("a01-01-six-axis-robot", robots["items"]!.AsArray().Single()!["asset_type_id"]!.GetValue<string>());

            var pin = new JsonObject { ["action"] = "resolve", ["providerId"] = "local-airgapped", ["assetTypeId"] = "b01-01-belt-conveyor", ["releaseVersion"] = "2026.12.13" };
            var resolved = Ok(Call(state, "melronor.scene.catalog", pin));
            Assert.StartsWith("sha256:", resolved["package_id"]!.GetValue<string>());

            pin["expectedSourceSha256"] = "sha256:00";
            Assert.Equal("SCENE-E409_PACKAGE_REVISION_MISMATCH", ErrorCode(Call(state, "melronor.scene.catalog", pin)));
            Assert.Equal("HOST-E422_MISSING_ARGUMENT", ErrorCode(Call(state, "melronor.scene.catalog", new JsonObject { ["action"] = "manifest", ["providerId"] = "local-airgapped" })));
        }

        // The job: scene.layout applies operations to the workspace, checks the revision, undoes.
        [Fact]
        public void Scene_layout_applies_checks_the_revision_and_undoes()
        {
            var state = NewState();
            var add = new JsonObject
            {
                ["expectedRevision"] = 0,
                ["operations"] = new JsonArray(new JsonObject
                {
                    ["op"] = "add",
                    ["instance"] = new JsonObject { ["instance_id"] = "conv1", ["asset_type_id"] = "b01-01-belt-conveyor", ["position"] = new JsonArray(1.0, 0.0, 0.0) }
                })
            };

            var applied = Ok(Call(state, "melronor.scene.layout", add));
            Assert.Equal(1, applied["revision"]!.GetValue<int>());
            Assert.Equal("local-airgapped", applied["instances"]![0]!["provider_id"]!.GetValue<string>());

            Assert.Equal("SCENE-E409_LAYOUT_REVISION_CONFLICT", ErrorCode(Call(state, "melronor.scene.layout", (JsonObject)add.DeepClone())));
            var unknownAsset = new JsonObject { ["operations"] = new JsonArray(new JsonObject { ["op"] = "add", ["instance"] = new JsonObject { ["instance_id"] = "x", ["asset_type_id"] = "zz-none" } }) };
            Assert.Equal("SCENE-E422_LAYOUT_OPERATION", ErrorCode(Call(state, "melronor.scene.layout", unknownAsset)));

            var undone = Ok(Call(state, "melronor.scene.layout", new JsonObject { ["action"] = "undo" }));
            Assert.Empty(undone["instances"]!.AsArray());
            Assert.Single(Ok(Call(state, "melronor.scene.layout", new JsonObject { ["action"] = "redo" }))["instances"]!.AsArray());
        }

        // The job: scene.from_photo builds a scene whose Build Show page runs the packaged player
        // (the tool's options reach the export as its scene3d-build-html section).
        [Fact]
        public void Scene_from_photo_with_detections_gives_the_build_show_page()
        {
            var state = NewState();
            var detections = new JsonArray(
                new JsonObject { ["id"] = "c1", ["tag"] = "conveyor", ["equipmentClass"] = "conveyor" },
                new JsonObject { ["id"] = "r1", ["tag"] = "robot", ["equipmentClass"] = "robot" });

            var built = Ok(Call(state, "melronor.scene.from_photo", new JsonObject { ["detections"] = detections, ["includeHtml"] = true }));
            var page = built["artifacts"]!.AsArray().Single(a => a!["fileName"]!.GetValue<string>() == "artifact.3d.build-show.html")!;
            Assert.Contains("const bundle={\"schema\":\"melronor-build-show/1.0\"", page["content"]!.GetValue<string>());
        }

        // The job: scene.render (and its alias scene.inspect) gives the scene and the MILS frames of the run.
        [Fact]
        public void Scene_render_gives_the_frames_of_the_run_and_checks_the_seal()
        {
            var state = NewState();

            var full = Ok(Call(state, "melronor.scene.render", new JsonObject { ["source"] = Cell, ["scans"] = 5 }));
            Assert.Equal(5, full["frameCount"]!.GetValue<int>());
            Assert.Equal("Going", full["frames"]![0]!["phases"]!["Load"]!.GetValue<string>());

            var summary = Ok(Call(state, "melronor.scene.inspect", new JsonObject { ["source"] = Cell, ["view"] = "summary" }));
            Assert.Equal(20, summary["frameCount"]!.GetValue<int>());
            Assert.Null(summary["frames"]);
            Assert.Equal(full["sceneRevision"]!.GetValue<string>(), summary["sceneRevision"]!.GetValue<string>());

            Assert.Equal("SCENE-E409_PACKAGE_REVISION_MISMATCH", ErrorCode(Call(state, "melronor.scene.render", new JsonObject { ["source"] = Cell, ["expectedSealDigest"] = "sha256:00" })));
        }
    }
}
