using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>Part 002 (host), issue 42: artifact.get by the alias of a grafcet export, and the /docs page with no doc.</summary>
    [Collection("Console")]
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

        // The page /docs renders with no doc fetches what /docs answers.
        [Fact]
        public async Task TheDocsPageWithNoDocFetchesWhatDocsAnswers()
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            var app = builder.Build();
            string root = HostDataTests.ProjectRoot;
            HostProgram.MapHostApiRoutes(app, root, new HostStateModule.HostState(root, null), "stable", "http://127.0.0.1", "");
            await app.StartAsync();
            try
            {
                using var http = new HttpClient { BaseAddress = new Uri(app.Urls.First()) };
                string page = await (await http.SendAsync(new HttpRequestMessage(HttpMethod.Get, "/docs") { Headers = { { "Accept", "text/html" } } })).Content.ReadAsStringAsync();
                Assert.Contains(": \"/docs?raw=1\";", page);
                var fetched = await http.GetAsync("/docs?raw=1");
                Assert.Equal(200, (int)fetched.StatusCode);
                Assert.Equal(await http.GetStringAsync("/docs"), await fetched.Content.ReadAsStringAsync());
            }
            finally
            {
                await app.StopAsync();
            }
        }
    }
}
