using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// verify.run keeps a command given while another is queued out of
    /// the running round, finds a stall after the command work's first edge, tells where IR and ST
    /// part on a VERIFIED_FAIL, and counts product rounds; each through the host's dispatch.
    /// </summary>
    public class HostVerifyQueueAndStallTests
    {
        private static JsonObject Verify(string source, JsonObject args = null)
        {
            args ??= new JsonObject();
            args["source"] = "ds2 v2; " + source;
            return Ok(Call(NewState(), "melronor.verify.run", args));
        }

        [Fact]
        public void ACommandWhileOneIsQueuedStaysOutOfTheRunningRound()
        {
            JsonObject r = Verify("project QCell { active Cell; system Cell { flow Main { work Load { duration 20ms; } work Press { duration 30ms; } work Eject { duration 20ms; } Load => Press => Eject; } api Cycle { command Main.Load; observe Main.Eject; } } }",
                new JsonObject { ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("Load"), ["3"] = new JsonArray("Load"), ["5"] = new JsonArray("Load") }, ["scans"] = 40 });
            Assert.Equal(2, r["traceSummary"]!["workNormalCompletions"]!["Load"]!.GetValue<int>());
            Assert.Equal(new[] { 9, 19 }, r["apiAdmission"]!["rounds"]!.AsArray().Select(x => x!["completedScan"]!.GetValue<int>()).ToArray());
        }

        [Fact]
        public void AStallAfterTheCommandWorksFirstEdgeIsFound()
        {
            JsonObject a = Verify("project Bake { active Oven; system Oven { variable Hot: bool = false; flow Main { work Prep { duration 20ms; } work Heat { duration 40ms; } work Cool { when variable.Hot; duration 20ms; } Prep => Heat => Cool; } api Bake { command Main.Prep; observe Main.Cool; } } }")["apiAdmission"]!.AsObject();
            Assert.Equal("WATCHDOG_EXCEEDED: Cool", a["stallReason"]!.GetValue<string>());
        }

        [Fact]
        public void AFailTellsWhereIrAndStPart()
        {
            JsonObject d = Verify("project P { active Ctl; system Ctl { flow Main { work Go { Arm.Pick; } work Rest { Vac.Off; } Go => Rest; } } system Arm { flow A { work PickW { Vac.On; } work DropW { duration 10ms; } PickW <|> DropW; } api Pick = A.PickW; api Drop = A.DropW; } system Vac { flow V { work OnW { duration 10ms; } work OffW { duration 10ms; } OnW <|> OffW; } api On = V.OnW; api Off = V.OffW; } }")["diagnosticSummary"]!["firstDivergence"]!.AsObject();
            Assert.Equal((0, "Vac.V.OnW", "Going", "Ready"), (d["scan"]!.GetValue<int>(), d["workId"]!.GetValue<string>(), d["irValue"]!.GetValue<string>(), d["stValue"]!.GetValue<string>()));
        }

        [Fact]
        public void ProductRoundsCompletedCountsRounds()
        {
            JsonObject r = Verify(HostProductionRunsStatusTests.BoxLine.Substring("ds2 v2;".Length),
                new JsonObject { ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("Load"), ["12"] = new JsonArray("Load") }, ["scans"] = 40 });
            Assert.Equal(2, r["roundSummary"]!["productRoundsCompleted"]!.GetValue<int>());
        }
    }
}
