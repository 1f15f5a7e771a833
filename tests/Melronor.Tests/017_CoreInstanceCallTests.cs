using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// Index 0 (or a leading zero) on an arrayed system is DS2-E014 at the call, and an
    /// instance whose work calls another system lowers through the instance.
    /// </summary>
    public class CoreInstanceCallTests
    {
        private const string Clamps = "ds2 v2; project P { active Line; system Line { flow Main { work Load { Clamp[1].Close > Clamp[2].Close; } work I { duration 10ms; } Load => I; } } " +
            "system Clamp[2] { flow Jaw { work CloseW { duration 40ms; } work OpenW { duration 20ms; } CloseW <|> OpenW; } api Close = Jaw.CloseW; api Open = Jaw.OpenW; } }";

        [Theory]
        [InlineData("Clamp[0].Close")]
        [InlineData("Clamp[01].Close")]
        public void IndexZeroOnAnArrayedSystemIsOutOfBounds(string call)
        {
            JsonNode d = Ok(Call(NewState(), "melronor.lint", new JsonObject { ["source"] = Clamps.Replace("Clamp[1].Close", call), ["includeSealedSdf"] = false }))["diagnostics"]!.AsArray()
                .Single(x => x!["severity"]!.GetValue<string>() == "error")!;
            Assert.Equal("DS2-E014", d["code"]!.GetValue<string>());
            Assert.Equal(72, d["column"]!.GetValue<int>());
        }

        [Fact]
        public void AnInstanceWhoseWorkCallsAnotherSystemVerifies()
        {
            string arms = "ds2 v2; project P { active Line; system Line { flow Main { work Go { Arm[2].Pick > Arm[1].Drop; } work I { duration 10ms; } Go => I; } } " +
                "system Arm[2] { flow A { work PickW { duration 20ms; Vac.On; } work DropW { duration 10ms; } PickW <|> DropW; } api Pick = A.PickW; api Drop = A.DropW; } " +
                "system Vac { flow V { work OnW { duration 10ms; } work OffW { duration 10ms; } OnW <|> OffW; } api On = V.OnW; api Off = V.OffW; } }";
            var state = NewState();
            Assert.Equal(8, Ok(Call(state, "melronor.compile", new JsonObject { ["source"] = arms }))["works"]!.GetValue<int>());
            Assert.Equal("VERIFIED_PASS", Ok(Call(state, "melronor.verify.run", new JsonObject { ["source"] = arms }))["evidenceStatus"]!.GetValue<string>());
            // Called from its own system, the work is the caller's instance.
            Assert.Equal(8, Ok(Call(state, "melronor.compile", new JsonObject { ["source"] = arms.Replace("work DropW { duration 10ms; }", "work DropW { duration 10ms; Pick; }") }))["works"]!.GetValue<int>());
        }
    }
}
