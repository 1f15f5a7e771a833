using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// A join whose branches write one field fires on every branch's fields
    /// (a conflicting value refused DS2-R501), * in a token assignment refused GUARD-E422 before
    /// the finite targets run it, MOD/AND/&lt;&gt;/NOT in a token assignment executed, and two token
    /// writes in one work.
    /// </summary>
    public class RuntimeTokenJoinTests
    {
        private static string Line(string product, string works, string edges, string first, string last) =>
            "ds2 v2;\nproject P {\n  active Main;\n  " + product + "\n  system Main {\n    flow Main {\n" + works + edges + "    }\n    api Make { command Main." + first + "; observe Main." + last + "; product " + product.Split(' ')[1] + "; }\n  }\n}\n";

        private static JsonObject Verify(string source) =>
            Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["fields"] = new JsonArray("traceSummary", "evidenceStatus") });

        private static void Passes(string source, string work)
        {
            JsonObject run = Ok(Verify(source));
            Assert.Equal((1, "VERIFIED_PASS"), (run["traceSummary"]!["workNormalCompletions"]![work]!.GetValue<int>(), run["evidenceStatus"]!.GetValue<string>()));
        }

        [Fact]
        public void ThreeWayJoinWritingOneFieldFiresAndAConflictIsRefused()
        {
            string Join(string a3) => Line("product Kit { int32 p = 0; int32 q = 0; }",
                "      work Start { duration 10ms; }\n      work A1 { duration 10ms; token.p = 1; }\n      work A2 { duration 20ms; token.q = 2; }\n      work A3 { duration 30ms; token.p = " + a3 + "; }\n      work Fin { duration 10ms; when token.p = 1 AND token.q = 2; }\n",
                "      Start => (A1, A2, A3);\n      (A1, A2, A3) => Fin => exit;\n", "Start", "Fin");
            Passes(Join("1"), "Fin");
            Assert.Equal("DS2-R501_WRITE_MASK_CONFLICT", Verify(Join("9"))["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void MultiplyInATokenAssignmentIsRefused()
        {
            JsonObject refused = Verify(Line("product Sheet { int32 w = 3; int32 h = 4; int32 area = 0; }",
                "      work Measure { duration 20ms; token.area = token.w * token.h; }\n      work Check { duration 10ms; when token.area = 12; }\n",
                "      Measure => Check => exit;\n", "Measure", "Check"));
            Assert.Equal(("GUARD-E422_UNSUPPORTED_OR_UNMEASURED", "GUARD_EXPRESSION_UNSUPPORTED"), (refused["error"]!["code"]!.GetValue<string>(), refused["error"]!["guardReason"]!.GetValue<string>()));
        }

        [Fact]
        public void ModNotEqualAndNotInATokenAssignmentRun() =>
            Passes(Line("product Sheet { int32 w = 3; bool flag = false; bool ok = false; }",
                "      work Measure { duration 20ms; token.ok = token.w MOD 2 <> 0 AND NOT token.flag; }\n      work Check { duration 10ms; when token.ok; }\n",
                "      Measure => Check => exit;\n", "Measure", "Check"), "Check");

        [Fact]
        public void TwoTokenWritesInOneWork() =>
            Passes(Line("product Sheet { int32 w = 3; int32 h = 4; }",
                "      work Wrap { duration 10ms; token.w = 5; token.h = 6; }\n      work Check { duration 10ms; when token.w = 5 AND token.h = 6; }\n",
                "      Wrap => Check => exit;\n", "Wrap", "Check"), "Check");
    }
}
