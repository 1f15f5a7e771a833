using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002: a run given an externalStimulus runs its round as verify.run does,
    /// verify.run projects the fields its options write, job.status reads the runtime's progress
    /// pair, service.run builds SVC-11 / SVC-12, and optimize.propose diffs the canonical base and
    /// checks expected_revision; each through the host's dispatch.
    /// </summary>
    public class HostRunsStimulusTests
    {
        private const string Chain =
            "ds2 v1;\n\nproject P2 {\n    system S active {\n        flow F {\n            work A { duration 20ms; }\n" +
            "            work B { duration 30ms; }\n            work C { duration 50ms; }\n            A => B => C;\n        }\n    }\n}\n";

        private const string WithApi =
            "ds2 v2;\nproject OpSmall {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 20ms; }\n" +
            "      work B { duration 30ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";

        /// <summary>The trace frames at which each work entered Finish, by its last id segment.</summary>
        private static string[] FinishScans(JsonObject trace) =>
            trace["frames"]!.AsArray().SelectMany(f => f!["works"]!.AsArray()
                .Where(w => w!["phase"]!.GetValue<string>() == "Finish" && f["full"]!.GetValue<bool>() == false)
                .Select(w => w!["workId"]!.GetValue<string>().Split('.').Last() + "@" + f["scan"]!.GetValue<int>())).ToArray();

        [Fact]
        public void AStimulusRunsItsRoundsAsVerifyRunDoes()
        {
            var state = HostRunsJobsTests.NewState();
            JsonObject chain = HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.trace.read", new JsonObject { ["source"] = Chain, ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("A") }, ["scans"] = 30 }));
            Assert.Equal(new[] { "A@3", "B@7", "C@13" }, FinishScans(chain));
            JsonObject twice = HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.trace.read", new JsonObject { ["source"] = WithApi, ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("A"), ["12"] = new JsonArray("A") }, ["scans"] = 30 }));
            Assert.Equal(new[] { "A@3", "B@7", "A@15", "B@19" }, FinishScans(twice));
        }

        [Fact]
        public void VerifyRunProjectsTheFieldsItsOptionsWrite()
        {
            var state = HostRunsJobsTests.NewState();
            JsonObject projected = HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.verify.run", new JsonObject { ["source"] = Chain, ["targetCtMs"] = 40, ["rtScans"] = 100, ["fields"] = new JsonArray("verdict", "cycleTime", "rtZeroAllocGate", "traceSummary.workFinishScans") }));
            Assert.Equal(new[] { "verdict", "cycleTime", "rtZeroAllocGate", "traceSummary" }, projected.Select(kv => kv.Key).ToArray());
            Assert.Equal("MISSED", projected["cycleTime"]!["verdict"]!.GetValue<string>());
            Assert.NotNull(projected["traceSummary"]!["workFinishScans"]);
        }

        [Fact]
        public void JobStatusShowsTheScansVerifiedSoFar()
        {
            var state = HostRunsJobsTests.NewState();
            string jobId = HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.verify.run", new JsonObject { ["source"] = Chain, ["async"] = true, ["scans"] = 100000 }))["jobId"]!.GetValue<string>();
            var clock = Stopwatch.StartNew();
            JsonObject job;
            do
            {
                Thread.Sleep(5);
                job = HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.job.status", new JsonObject { ["jobId"] = jobId }));
            }
            while (job["progressPct"]!.GetValue<int>() == 0 && job["state"]!.GetValue<string>() != "COMPLETED" && clock.ElapsedMilliseconds < 20000);
            HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.job.cancel", new JsonObject { ["jobId"] = jobId, ["idempotency_key"] = "k1" }));
            Assert.InRange(job["progressPct"]!.GetValue<int>(), 1, 49);
            Assert.InRange(job["scansVerified"]!.GetValue<int>(), 1, 99999);
        }

        [Fact]
        public void ServiceRunBuildsTheHmiScadaReport()
        {
            var state = HostRunsJobsTests.NewState();
            JsonObject report = HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.service.run", new JsonObject { ["source"] = Chain, ["services"] = new JsonArray("SVC-11", "SVC-12"), ["verbosity"] = "summary" }));
            JsonNode row = Assert.Single(report["reports"]!.AsArray())!;
            Assert.Equal("READY", row["status"]!.GetValue<string>());
            Assert.Contains(row["artifacts"]!.AsArray(), a => a!["name"]!.GetValue<string>() == "scada_engineering_report.pdf");
        }

        [Fact]
        public void OptimizeProposeDiffsTheChangedLinesAndChecksTheRevision()
        {
            var state = HostRunsJobsTests.NewState();
            string diff = HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.optimize.propose", new JsonObject { ["source"] = Chain, ["targetCtMs"] = 30 }))["diff"]!.GetValue<string>();
            Assert.Equal(3, diff.Split('\n').Count(l => l.StartsWith("-") && !l.StartsWith("---")));
            JsonObject stale = HostRunsJobsTests.Call(state, "melronor.optimize.propose", new JsonObject { ["source"] = Chain, ["targetCtMs"] = 30, ["expected_revision"] = "rev-stale" });
            Assert.Equal("HOST-E409_REVISION_CONFLICT", stale["error"]!["code"]!.GetValue<string>());
        }
    }
}
