using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// verify.run passes a source whose part goes from one work to another work while
    /// an exit relation stands beside it (the IR and the RT fire a transfer only from a source
    /// holding its part in a product flow, as the ST), through the host's dispatch.
    /// </summary>
    public class HostVerifyReworkRouteTests
    {
        [Fact]
        public void APartSentToReworkBesideAnExitVerifies()
        {
            JsonObject r = Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = "ds2 v2; project Rj { active Cell; product Part { bool ok = false; } system Cell { flow Main { work Load { duration 10ms; } work Check { duration 10ms; } work Rework { when NOT token.ok; duration 20ms; } Load => Check; Check => Rework; Check => exit; } api Feed { command Main.Load; observe Main.Check; product Part; } } }", ["scans"] = 40, ["rtScans"] = 60 }));
            Assert.Equal(("VERIFIED_PASS", 1), (r["evidenceStatus"]!.GetValue<string>(), r["traceSummary"]!["workNormalCompletions"]!["Rework"]!.GetValue<int>()));
        }
    }
}
