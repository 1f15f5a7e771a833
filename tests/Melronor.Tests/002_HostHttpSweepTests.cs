using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace Melronor.Tests
{
    // The HTTP sweep of the host routes (POST /mcp as runHttpServer maps it).
    [Collection("Console")]
    public class HostHttpSweepTests
    {
        [Fact]
        public async Task McpBatchOfNotificationsOnlyIsAccepted_ABatchWithARequestIsAnswered()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-http-sweep-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            var app = builder.Build();
            app.MapPost("/mcp", new Func<HttpContext, Task>(ctx => HostProgram.ServeMcpPost(state, "stable", ctx)));
            await app.StartAsync();
            try
            {
                using var http = new HttpClient { BaseAddress = new Uri(app.Urls.First()) };
                const string notification = "{\"jsonrpc\":\"2.0\",\"method\":\"notifications/initialized\"}";
                var onlyNotifications = await http.PostAsync("/mcp", new StringContent("[" + notification + "," + notification + "]", Encoding.UTF8, "application/json"));
                Assert.Equal(202, (int)onlyNotifications.StatusCode);
                Assert.Equal("", await onlyNotifications.Content.ReadAsStringAsync());

                var mixed = await http.PostAsync("/mcp", new StringContent("[" + notification + ",{\"jsonrpc\":\"2.0\",\"id\":7,\"method\":\"ping\"}]", Encoding.UTF8, "application/json"));
                Assert.Equal(200, (int)mixed.StatusCode);
                var answers = JsonNode.Parse(await mixed.Content.ReadAsStringAsync())!.AsArray();
                Assert.Equal(7, Assert.Single(answers)!["id"]!.GetValue<int>());
            }
            finally
            {
                await app.StopAsync();
            }
        }
    }
}
