using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>Part 002 (host): artifact.get by the alias of a grafcet export.</summary>
    public class HostAliasDocsTests
    {
        private const string Ds2 =
            "ds2 v1;\nproject AliasCell {\n  system Line active {\n    flow Main {\n      work Load { duration 100ms; }\n" +
            "      work Press { duration 200ms; }\n      Load => Press;\n    }\n  }\n}\n";

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        // The alias gives the bytes of the export it names: the grafcet zip, and the grafcet-svg text.
        [Fact]
        public void TheGrafcetAliasGivesTheExportsOwnBytes()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-alias-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            foreach (var (target, alias) in new[] { ("grafcet", "grafcet"), ("grafcet-svg", "grafcet-svg") })
            {
                var exported = Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Ds2, ["targets"] = new JsonArray(target) })["result"]!;
                var got = Call(state, "melronor.artifact.get", new JsonObject { ["name"] = alias, ["sourceSha256"] = exported["sourceSha256"]!.GetValue<string>() })["result"]!;
                Assert.Equal(exported["artifacts"]![0]!["sha256"]!.GetValue<string>(), got["sha256"]!.GetValue<string>());
                if (got["contentBase64"] is JsonNode b64)
                    Assert.NotEmpty(new ZipArchive(new MemoryStream(Convert.FromBase64String(b64.GetValue<string>()))).Entries);
            }
        }
    }
}
