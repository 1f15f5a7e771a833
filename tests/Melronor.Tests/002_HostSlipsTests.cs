using System;
using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>Part 002 (host): slips in the dispatcher, melronor.start and production.</summary>
    public class HostSlipsTests
    {
        private const string Source = "ds2 v2;\nproject Slips {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n" +
            "      work A { duration 10ms; }\n      work B { duration 10ms; }\n      work C { duration 10ms; }\n      A => B =|> C;\n    }\n" +
            "    api Run { command Main.A; observe Main.C; }\n  }\n}\n";

        private static JsonObject Call(string op, string argsJson)
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-hostslips-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            return state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(JsonNode.Parse(argsJson)!.AsObject()), "t-host", false, false);
        }

        private static string SourceArgs(string extra) =>
            "{\"source\":" + JsonValue.Create(Source)!.ToJsonString() + extra + "}";

        // Exceptions that carry their own code are answered with it, not HOST-E500.
        [Fact]
        public void CodedExceptionsKeepTheirCode()
        {
            var empty = Call("melronor.lint", "{\"source\":\"\"}");
            Assert.Equal("HOST-E422_SOURCE_REQUIRED", empty["error"]!["code"]!.GetValue<string>());
            var badStimulus = Call("melronor.verify.run", SourceArgs(",\"externalStimulus\":{\"0\":[\"Nope\"]}"));
            Assert.Equal("HOST-E422_INVALID_RUN_INPUT", badStimulus["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void StartGivesASourceOfTheAskedProfile()
        {
            var v2 = Call("melronor.start", "{}");
            Assert.StartsWith("ds2 v2;", v2["result"]!["example"]!["source"]!.GetValue<string>());
            var v1 = Call("melronor.start", "{\"languageVersion\":\"ds2/v1\"}");
            Assert.StartsWith("ds2 v1;", v1["result"]!["example"]!["source"]!.GetValue<string>());
        }

        // Without a systemId, the SILS closed loop plays the source's active system.
        [Fact]
        public void SilsModelPlantWithoutSystemIdUsesTheActiveSystem()
        {
            var resp = Call("melronor.production.manage", SourceArgs(",\"action\":\"evaluate\",\"executionMode\":\"SILS_MODEL_PLANT\",\"maxScans\":40"));
            Assert.Equal("OK", resp["status"]!.GetValue<string>());
            Assert.Equal("SILS", resp["result"]!["evaluationEngine"]!.GetValue<string>());
        }
    }
}
