using System;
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
    /// <summary>Part 002 (host): the documents the tools name, and the /docs and /wiki pages.</summary>
    [Collection("Console")]
    public class HostDocsPagesTests
    {
        private static JsonObject Read(string docId, string section) =>
            new HostStateModule.HostState(HostDataTests.ProjectRoot, null).DispatchOperationWithContext("docs_read",
                FSharpOption<JsonObject>.Some(new JsonObject { ["document_id"] = docId, ["section"] = section }), "t-docs", false, false);

        // The documents melronor.start (ST-EXPR-SPEC) and ai.probe for ds2/v1 (AI-KIT) send a caller to.
        [Fact]
        public void TheNamedDocumentsAreRead()
        {
            Assert.Equal("2.4 ST expressions", Read("ST-EXPR-SPEC", "2.4")["result"]!["matchedSection"]!.GetValue<string>());
            Assert.Equal("6. Error codes → fixes", Read("AI-KIT", "6")["result"]!["matchedSection"]!.GetValue<string>());
        }

        [Fact]
        public async Task DocsAndWikiPagesAreRenderedIntoTheTemplate()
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
                http.DefaultRequestHeaders.Add("Accept", "text/html");
                var docs = await http.GetAsync("/docs?doc=SPEC-00");
                Assert.Equal(200, (int)docs.StatusCode);
                Assert.Contains("data-slug=\"home\"", await docs.Content.ReadAsStringAsync());
                string wiki = await (await http.GetAsync("/wiki")).Content.ReadAsStringAsync();
                Assert.Contains("<html lang=\"ko\"", wiki);
                Assert.Contains("404 — 문서를 찾을 수 없습니다", wiki);
                // The /docs page with no doc fetches what /docs answers.
                Assert.Contains(": \"/docs?raw=1\";", await http.GetStringAsync("/docs"));
                var fetched = await http.GetAsync("/docs?raw=1");
                Assert.Equal(200, (int)fetched.StatusCode);
                http.DefaultRequestHeaders.Accept.Clear();
                Assert.Equal(await http.GetStringAsync("/docs"), await fetched.Content.ReadAsStringAsync());
            }
            finally
            {
                await app.StopAsync();
            }
        }
    }
}
