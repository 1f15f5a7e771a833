using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// verify.run dispatches a call as the run does: the target's own
    /// guards hold it (the IR, the ST and the RT alike), calls into passive peers go by
    /// eligibility then target (CallArbitration.order), and under rtScans the RT plan holds the
    /// passive peers (PassiveSystemResources.pairs).
    /// </summary>
    [Collection("RtMeasurement")]
    public class HostVerifyCallDispatchTests
    {
        private const string Peers =
            "ds2 v1;\nproject P {\n system Ctl active {\n  flow Main {\n   work G1 { Cyl.Ext; }\n   work G2 { Cyl.Ret; }\n   work G3 { Cyl.Hold; }\n  }\n }\n" +
            " system Cyl passive {\n  flow F {\n   work ExtW { duration 30ms; }\n   work RetW { duration 30ms; }\n   work HoldW { duration 30ms; }\n  }\n  api Ext = F.ExtW;\n  api Ret = F.RetW;\n  api Hold = F.HoldW;\n }\n}\n";

        private static JsonObject Verify(string source, JsonNode? stimulus, int? rtScans)
        {
            var args = new JsonObject { ["source"] = source, ["scans"] = 30, ["fields"] = new JsonArray("evidenceStatus", "traceSummary") };
            if (stimulus != null) args["externalStimulus"] = stimulus;
            if (rtScans != null) args["rtScans"] = rtScans.Value;
            return Ok(Call(NewState(), "melronor.verify.run", args));
        }

        // Item 3: a device work guarded false is not started by its caller's call.
        [Fact]
        public void CalleeGuardHoldsTheCall()
        {
            const string src = "ds2 v2;\nproject P {\n active Ctrl;\n system Cyl {\n  variable Auto: bool = false;\n  flow F {\n   work AdvW { duration 20ms; when variable.Auto; }\n   work RetW { duration 20ms; }\n   AdvW <|> RetW;\n  }\n  api Adv = F.AdvW;\n  api Ret = F.RetW;\n }\n" +
                " system Ctrl {\n  flow Main {\n   work Go { Cyl.Adv; }\n   work Done { duration 10ms; }\n   Go => Done;\n  }\n  api Run { command Main.Go; observe Main.Done; }\n }\n}\n";
            JsonObject r = Verify(src, null, 40);
            Assert.Equal("VERIFIED_INCONCLUSIVE_IN_FLIGHT", r["evidenceStatus"]!.GetValue<string>());
            Assert.Null(r["traceSummary"]!["workGoingEntries"]!["Cyl.F.AdvW"]);
        }

        // Item 4: the three peers run by target uid (RetW, ExtW, HoldW), as the run runs them.
        [Fact]
        public void PassivePeerCallsGoByTarget()
        {
            JsonObject r = Verify(Peers, JsonNode.Parse("{\"0\":[\"G1\",\"G2\",\"G3\"]}"), null);
            Assert.Equal("VERIFIED_PASS", r["evidenceStatus"]!.GetValue<string>());
            JsonNode finished = r["traceSummary"]!["workFinishScans"]!;
            Assert.True(finished["RetW"]!.GetValue<int>() > finished["ExtW"]!.GetValue<int>() && finished["ExtW"]!.GetValue<int>() > finished["HoldW"]!.GetValue<int>());
        }

        // Item 5: under rtScans the RT holds the passive peers as the IR does.
        [Fact]
        public void RtHoldsPassivePeers()
        {
            Assert.Equal("VERIFIED_PASS", Verify(Peers, JsonNode.Parse("{\"0\":[\"G1\",\"G2\",\"G3\"]}"), 40)["evidenceStatus"]!.GetValue<string>());
        }
    }
}
