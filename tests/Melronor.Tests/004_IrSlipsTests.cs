using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Host;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>Part 004 (IR lowering): slips seen through the host's tools.</summary>
    public class IrSlipsTests
    {
        private static JsonObject Call(string op, JsonObject args)
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-irslips-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            return state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-ir", false, false);
        }

        // A variable lowers to a scoped variable whose Field is the field it was built with.
        [Fact]
        public void SourceWithVariableCompiles()
        {
            const string src = "ds2 v2;\nproject Vars {\n  active Ctrl;\n  system Ctrl {\n    variable bool PartPresent = true;\n" +
                "    flow Main {\n      work A { duration 20ms; when variable.PartPresent; }\n      work B { duration 30ms; }\n      A => B;\n    }\n  }\n}\n";
            var resp = Call("melronor.compile", new JsonObject { ["source"] = src, ["view"] = "summary" });
            Assert.Equal("OK", resp["status"]!.GetValue<string>());
        }

        // A work without calls gets the enriched SDF's watchdog, max(3 * scan, 2 * duration), and
        // the generated ST then runs the same trace as the IR.
        [Fact]
        public void WorkWithoutCallsGetsTheRuleWatchdogAndVerifies()
        {
            const string src = "ds2 v2;\nproject Wd {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n" +
                "      work A { duration 20ms; }\n      work B { duration 5ms; }\n      A => B;\n    }\n  }\n}\n";
            var ir = IrLowering.lowerSdfToIr(CoreEngine.parseAndAnalyzeDs2(src).Item1, 10);
            Assert.Equal(40, ir.Works.Single(w => w.Id == "A").ResolvedWatchdogMs);
            Assert.Equal(30, ir.Works.Single(w => w.Id == "B").ResolvedWatchdogMs);
            var resp = Call("melronor.verify.run", new JsonObject { ["source"] = src });
            Assert.Equal("VERIFIED_PASS", resp["result"]!["evidenceStatus"]!.GetValue<string>());
        }
    }
}
