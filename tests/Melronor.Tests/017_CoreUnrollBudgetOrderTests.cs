using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// The DS2 parse unrolls array works, keeps the work budget, checks the call order
    /// inside a work and reads the tokenizer's and the work block's own diagnostics, through
    /// melronor.lint and melronor.verify.run.
    /// </summary>
    public class CoreUnrollBudgetOrderTests
    {
        private static string Flow(string body) =>
            "ds2 v2;\nproject P {\n  active S;\n  system S {\n    flow Main {\n" + body + "\n    }\n  }\n}\n";

        private static string Robot(string calls) =>
            "ds2 v2;\nproject P {\n  active S;\n  system Robot {\n    flow F {\n      work Pick;\n      work Place;\n    }\n" +
            "    api Pick = F.Pick;\n    api Place = F.Place;\n  }\n  system S {\n    flow Main {\n      work W { " + calls + " }\n    }\n  }\n}\n";

        private static string[] Codes(string source) =>
            Ok(Call(NewState(), "melronor.lint", new JsonObject { ["source"] = source, ["includeSealedSdf"] = false }))["diagnostics"]!.AsArray()
                .Where(d => d!["severity"]!.GetValue<string>() == "error").Select(d => d!["code"]!.GetValue<string>()).ToArray();

        [Fact]
        public void ArrayWorkRunsAsItsInstances()
        {
            var verified = Ok(Call(NewState(), "melronor.verify.run", new JsonObject
            {
                ["source"] = File.ReadAllText(Path.Combine(HostDataTests.ProjectRoot, "examples", "st-expression", "array-hoist-v2.ds2")),
                ["fields"] = new JsonArray("evidenceStatus", "traceSummary"),
            }));
            Assert.Equal("VERIFIED_PASS", verified["evidenceStatus"]!.GetValue<string>());
            var done = verified["traceSummary"]!["workNormalCompletions"]!.AsObject();
            Assert.Equal(new[] { "Lift[1]", "Lift[2]", "Lift[3]", "Load", "Unload" }, done.Select(kv => kv.Key).OrderBy(k => k, System.StringComparer.Ordinal));
        }

        [Fact]
        public void ArrayedSystemCallNeedsAnInstanceSelector()
        {
            string cyl = "ds2 v2;\nproject P {\n  active S;\n  system Cyl[2] {\n    flow F {\n      work Push { duration 20ms; }\n    }\n    api Push = F.Push;\n  }\n" +
                "  system S {\n    flow Main {\n      work W { Cyl.Push; }\n    }\n  }\n}\n";
            Assert.Equal(new[] { "CALL-E422_UNSUPPORTED" }, Codes(cyl));
            Assert.Empty(Codes(cyl.Replace("Cyl.Push;", "Cyl[2].Push;")));
        }

        [Fact]
        public void WorkBudgetStopsAtTheThousandAndFirstWork()
        {
            Assert.Empty(Codes(Flow("      work W[i: 1000] { duration 10ms; }")));
            Assert.Equal(new[] { "DS2-E013" }, Codes(Flow("      work W[i: 1002] { duration 10ms; }")));
        }

        [Fact]
        public void CallOrderInsideAWork()
        {
            Assert.Empty(Codes(Robot("Robot.Pick > Robot.Place;")));
            Assert.Equal(new[] { "DS2-E018" }, Codes(Robot("Robot.Pick > Robot.Place; Robot.Place > Robot.Pick;")));
            Assert.Equal(new[] { "DS2-E018" }, Codes(Robot("Robot.Pick > Robot.Pick;")));
            Assert.Equal(new[] { "DS2-E017" }, Codes(Robot("Robot.Pick; Robot.Pick;")));
        }

        // A scope holding an array work keeps its exit link an exit, so format and migrate print 'exit', not '(exit)'.
        [Fact]
        public void ArrayWorkScopePrintsExitAsDeclared()
        {
            string source = Flow("      work Load { duration 10ms; }\n      work Cut[k: 2] { duration 10ms; }\n      work Out { duration 10ms; }\n      Load => Cut => Out => exit;");
            string formatted = Ok(Call(NewState(), "melronor.format", new JsonObject { ["source"] = source }))["formattedSource"]!.GetValue<string>();
            Assert.Contains("      Out => exit;\n", formatted);
            Assert.Empty(Codes(formatted));
            string v1 = source.Replace("ds2 v2;", "ds2 v1;").Replace("  active S;\n", "").Replace("system S {", "system S active {");
            Assert.Equal(formatted, Melronor.Core.CoreEngine.migrateDs2SourceTo("ds2/v2", Microsoft.FSharp.Collections.FSharpList<Melronor.Core.GuardEdgeBinding>.Empty, v1).Item1.MigratedSource);
        }

        [Fact]
        public void NameStartingWithADigitIsOneDiagnostic()
        {
            Assert.Equal(new[] { "DS2-E001" }, Codes(Flow("      work 1st { duration 10ms; }")));
        }

        [Fact]
        public void WorkBlockReadsSensingAsTheCallBlock()
        {
            Assert.Empty(Codes(Flow("      work W { sensing latch 100ms; action pulse 50ms; }")));
            Assert.Equal(new[] { "DS2-E004" }, Codes(Flow("      work W { sensing latch; }")));
        }
    }
}
