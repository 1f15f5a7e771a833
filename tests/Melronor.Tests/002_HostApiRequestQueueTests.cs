using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// A queued api request starts once its command work is ready again (its finish
    /// handed on), in verify.run and in runs, and a request that finds a device away from its
    /// origin while no round runs is run, as verify.run runs it, and a call's target waits while
    /// its mutex peer runs in the ST and the RT as in the IR; through the host's dispatch.
    /// </summary>
    public class HostApiRequestQueueTests
    {
        private static JsonObject Run(string op, string source, JsonObject stimulus) =>
            Ok(Call(NewState(), op, new JsonObject { ["source"] = "ds2 v2;\n" + source, ["externalStimulus"] = stimulus, ["scans"] = 40 }));

        /// <summary>The works that entered Finish in a trace, by their last id segment.</summary>
        private static string[] Finished(JsonObject trace) =>
            trace["frames"]!.AsArray().Where(f => !f!["full"]!.GetValue<bool>()).SelectMany(f => f!["works"]!.AsArray()
                .Where(w => w!["phase"]!.GetValue<string>() == "Finish").Select(w => w!["workId"]!.GetValue<string>().Split('.').Last())).ToArray();

        [Fact]
        public void VerifyRunStartsAQueuedRoundOnceItsCommandWorkHandedOn()
        {
            JsonObject r = Run("melronor.verify.run", "project Oven { active Line; system Line { flow F { work Heat { duration 30ms; } work Cool { duration 20ms; } Heat => Cool; } api Bake = F.Heat; } }",
                new JsonObject { ["0"] = new JsonArray("Heat"), ["2"] = new JsonArray("Heat") });
            Assert.Equal(new[] { 0, 5 }, r["apiAdmission"]!["rounds"]!.AsArray().Select(x => x!["acceptedScan"]!.GetValue<int>()).ToArray());
            Assert.Equal((1, "VERIFIED_PASS"), (r["traceSummary"]!["workNormalCompletions"]!["Cool"]!.GetValue<int>(), r["evidenceStatus"]!.GetValue<string>()));
        }

        [Fact]
        public void ARunStartsAQueuedRequestAfterTheHandOnAndItsCallOnceTheDeviceIsFree()
        {
            JsonObject trace = Run("melronor.trace.read", "project GrabCell { active Cell;\n  system Grip { flow G { work CloseW { duration 20ms; } work OpenW finished { duration 20ms; } CloseW <|> OpenW; } api Close = G.CloseW; api Open = G.OpenW; }\n" +
                "  system Cell { flow Main { work Grab { Grip.Close; duration 10ms; } work Drop { Grip.Open; duration 10ms; } Grab => Drop; } api Take = Main.Grab; } }",
                new JsonObject { ["0"] = new JsonArray("Grab"), ["2"] = new JsonArray("Grab") });
            Assert.Equal(new[] { "CloseW", "Grab", "OpenW", "Drop", "CloseW", "Grab" }, Finished(trace));
        }

        [Fact]
        public void VerifyRunHoldsACalledWorkWhileItsMutexPeerRuns()
        {
            JsonObject r = Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = "ds2 v2;\nproject GateCell { active Cell;\n  system Gate { flow G { work OpenW { duration 30ms; } work ShutW { duration 20ms; } OpenW <|> ShutW; } api Open = G.OpenW; api Shut = G.ShutW; }\n" +
                "  system Cell { flow Main { work Go { duration 10ms; } work Pass { Gate.Open; duration 10ms; } work Lock { Gate.Shut; duration 10ms; } Go => (Pass, Lock); } api Run = Main.Go; } }", ["scans"] = 60, ["rtScans"] = 60 }));
            Assert.Equal(("VERIFIED_PASS", "PASS"), (r["evidenceStatus"]!.GetValue<string>(), r["rtZeroAllocGate"]!["rtShadowStatus"]!.GetValue<string>()));
        }

        [Fact]
        public void ARunRunsARequestAwayFromOriginWhileNoRoundRuns()
        {
            JsonObject trace = Run("melronor.trace.read", "project Lift { active Feeder;\n  system Table { flow T { work UpW { duration 40ms; } work DownW finished { } UpW <|> DownW; } api Up = T.UpW; api Down = T.DownW; }\n" +
                "  system Feeder { flow F { work Lift { Table.Up; duration 10ms; } work Park { Table.Down; duration 10ms; } } api Raise = F.Lift; api Lower = F.Park; } }",
                new JsonObject { ["0"] = new JsonArray("Lift"), ["10"] = new JsonArray("Park") });
            Assert.Equal(new[] { "UpW", "Lift", "DownW", "Park" }, Finished(trace));
        }
    }
}
