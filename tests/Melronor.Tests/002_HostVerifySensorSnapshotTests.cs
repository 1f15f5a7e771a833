using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// verify.run takes a work's own sensor by address in its inputSnapshot, as a
    /// run does, and feeds the IR and the ST the same value.
    /// </summary>
    public class HostVerifySensorSnapshotTests
    {
        [Fact]
        public void SensorInputSnapshotVerifies()
        {
            const string src = "ds2 v2;\nproject P { active Main; system Main { flow F { work A { duration 50ms; input bool at \"%IX0.3.2\" == true; } work B { duration 10ms; } A => B; } } }\n";
            var args = new JsonObject { ["source"] = src, ["inputSnapshot"] = new JsonObject { ["%IX0.3.2"] = true }, ["fields"] = new JsonArray("evidenceStatus") };
            Assert.Equal("VERIFIED_PASS", Ok(Call(NewState(), "melronor.verify.run", args))["evidenceStatus"]!.GetValue<string>());
        }
    }
}
