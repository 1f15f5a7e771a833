using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// melronor.lint runs the first commit's checks of guards, token assignments,
    /// observes, variables and I/O, and a call to an undeclared api is a diagnostic.
    /// </summary>
    public class CoreLintChecksTests
    {
        private static string[] ErrorCodes(string work, string system = "", string dims = "", string flow = "", string robot = "") =>
            Errors(work, system, dims, flow, robot).Select(d => d["code"]!.GetValue<string>()).ToArray();

        private static JsonNode[] Errors(string work, string system = "", string dims = "", string flow = "", string robot = "") =>
            Ok(Call(NewState(), "melronor.lint", new JsonObject
            {
                ["source"] = "ds2 v2;\nproject P {\n  active Main;\n  product Part { int32 Model = 0; }\n" +
                    $"  system Robot {{\n    api Pick = F.Go;\n    flow F {{ work Go {{ duration 10ms; {robot} }} }}\n  }}\n" +
                    $"  system Main{dims} {{\n    variable int32 Count = 0;\n    variable bool Flag = false;\n{system}" +
                    $"    flow F {{\n      work A {{ duration 10ms; }}\n      work B {{ duration 10ms; {work} }}\n      A => B;\n{flow}    }}\n  }}\n}}\n",
                ["includeSealedSdf"] = false,
            }))["diagnostics"]!.AsArray().Where(d => d!["severity"]!.GetValue<string>() == "error").ToArray()!;

        [Theory]
        [InlineData("while token.Model = 101;", "DS2-E019")]
        [InlineData("interlock (token.Model = 101);", "DS2-E019")]
        [InlineData("when Main.F.A;", "DS2-E019")]
        [InlineData("skip when variable.Count > 10;", "DS2-E019")]
        [InlineData("when variable.Count = true;", "DS2-E020")]
        [InlineData("when variable.Count;", "DS2-E020")]
        [InlineData("when Nowhere;", "DS2-E005")]
        [InlineData("when Flag;", "DS2-E005")]
        [InlineData("token.Foo = 1;", "DS2-E005")]
        [InlineData("token.Model = true;", "DS2-E020")]
        [InlineData("output bool at \"%IX0.0\" = true;", "DS2-E020")]
        [InlineData("output bool at \"%QX0.0\" = true; output int32 at \"%QX0.0\" = 1;", "DS2-E020")]
        [InlineData("Robot.Nope;", "DS2-E005")]
        public void WorkLinesAreChecked(string work, string code)
        {
            Assert.Equal(new[] { code }, ErrorCodes(work));
        }

        [Theory]
        [InlineData("    observe Done = Main.Nope;\n", "DS2-E005")]
        [InlineData("    observe X: int32 = variable.Flag;\n", "DS2-E020")]
        [InlineData("    variable int32 N = 3000000000;\n", "DS2-E009")]
        [InlineData("    variable int32 N = 50 { min 0; max 10; }\n", "DS2-E009")]
        public void SystemDeclarationsAreChecked(string system, string code)
        {
            Assert.Equal(new[] { code }, ErrorCodes("", system));
        }

        [Fact]
        public void FixedAddressInAnArrayedSystemIsRefused()
        {
            Assert.Equal(new[] { "DS2-E013" }, ErrorCodes("output bool at \"%QX0.0\" = true;", "", "[2]"));
        }

        [Fact]
        public void PassiveSystemDeclaresNoAddress()
        {
            Assert.Equal(new[] { "DS2-E026" }, ErrorCodes("", "", "", "", "output bool at \"%QX0.0\" = true;"));
        }

        [Fact]
        public void StandaloneReferenceMustResolve()
        {
            Assert.Equal(new[] { "DS2-E005" }, ErrorCodes("", "", "", "      Nope;\n"));
        }

        [Fact]
        public void CStyleGuardOperatorsGetTheirStRepair()
        {
            var errors = Errors("Robot.Pick { when variable.Flag == true && !(variable.Count % 2 == 1); }");
            Assert.Equal(new[] { "AND", "NOT ", "MOD" }, errors.Select(d => d["quickFix"]!["to"]!.GetValue<string>()).ToArray());
            Assert.All(errors, d => Assert.Equal("DS2-E001", d["code"]!.GetValue<string>()));
        }

        [Fact]
        public void CheckedLinesThatHoldPass()
        {
            Assert.Empty(ErrorCodes("when variable.Flag AND variable.Count >= 0; token.Model = 1; output bool at \"%QX0.1\" = true; Robot.Pick;",
                "    observe Done: bool = variable.Flag;\n    variable int32 N = 5 { min 0; max 10; }\n"));
        }
    }
}
