using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Melronor.Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Xunit;

namespace Melronor.Tests
{
    // The pages the sitemap links, as MapHostApiRoutes maps them for --serve.
    [Collection("Console")]
    public class HostPageRoutesTests
    {
        [Fact]
        public async Task WikiAndMcpGuidePages_AnswerFromTheRepositoryAndTheGuide()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-pages-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "wiki"));
            File.WriteAllText(Path.Combine(root, "wiki", "home.md"), "# Wiki Home\n\nStart page.\n");
            var state = new HostStateModule.HostState(root, null);
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            var app = builder.Build();
            HostProgram.MapHostApiRoutes(app, root, state, "stable", "http://127.0.0.1", "");
            await app.StartAsync();
            try
            {
                using var http = new HttpClient { BaseAddress = new Uri(app.Urls.First()) };
                var wiki = await http.GetAsync("/wiki");
                Assert.Equal(200, (int)wiki.StatusCode);
                Assert.Contains("Wiki Home", await wiki.Content.ReadAsStringAsync());
                Assert.Equal(404, (int)(await http.GetAsync("/wiki/no-such-page")).StatusCode);

                var guide = await http.GetAsync("/mcp-guide");
                Assert.Equal(200, (int)guide.StatusCode);
                Assert.Equal("text/markdown", guide.Content.Headers.ContentType!.MediaType);
                Assert.True(guide.Headers.Contains("X-Tools-Hash"));
            }
            finally
            {
                await app.StopAsync();
            }
        }
    }
}
