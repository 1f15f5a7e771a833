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
    /// Part 002: the simulation run (run.create / run.command / run.get, sim.step /
    /// sim.reset, trace.read, telemetry.subscribe), the background job table (verify.run async,
    /// job.get / cancel / resume, verify.status of a job), the verify.run cycle-time target and
    /// fields, plan.invoke, report.generate / service.run, optimize.propose and audit.query,
    /// each through the host's dispatch.
    /// </summary>
    public class HostRunsJobsTests
    {
        private const string TwoStep =
            "ds2 v1;\n\nproject MinimalTwoStep {\n    system Station1 active {\n        flow MainFlow {\n" +
            "            work Step1 { duration 20ms; }\n            work Step2 { duration 20ms; }\n" +
            "            Step1 => Step2;\n        }\n    }\n}\n";

        private const string WithApi =
            "ds2 v2;\nproject OpSmall {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n" +
            "      work B { duration 10ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";

        internal static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-runs-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        internal static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        internal static JsonObject Ok(JsonObject env)
        {
            Assert.True(env["status"]!.GetValue<string>() == "OK", env.ToJsonString());
            return env["result"]!.AsObject();
        }

        private static string ErrorCode(JsonObject env)
        {
            Assert.Equal("REJECTED", env["status"]!.GetValue<string>());
            return env["error"]!["code"]!.GetValue<string>();
        }

        /// <summary>Polls job.get until the job leaves QUEUED / RUNNING (at most 20 s).</summary>
        private static JsonObject WaitJob(HostStateModule.HostState state, string jobId)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                JsonObject job = Ok(Call(state, "melronor.job.get", new JsonObject { ["jobId"] = jobId }));
                string s = job["state"]!.GetValue<string>();
                if ((s != "QUEUED" && s != "RUNNING") || clock.ElapsedMilliseconds > 20000) return job;
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void RunCreateCommandAndGetMoveTheRunsState()
        {
            var state = NewState();
            JsonObject created = Ok(Call(state, "melronor.run.create", new JsonObject { ["source"] = WithApi, ["idempotency_key"] = "c1" }));
            Assert.Equal(0, created["scan"]!.GetValue<int>());
            JsonObject started = Ok(Call(state, "melronor.run.command", new JsonObject { ["command"] = "start", ["idempotency_key"] = "s1" }));
            Assert.Equal("RUNNING", started["status"]!.GetValue<string>());
            Assert.Equal("REQUESTED", started["receipts"]![0]!["status"]!.GetValue<string>());
            Ok(Call(state, "melronor.run.command", new JsonObject { ["command"] = "pause", ["idempotency_key"] = "p1" }));
            JsonObject stepped = Ok(Call(state, "melronor.run.command", new JsonObject { ["command"] = "step", ["scans"] = 5, ["idempotency_key"] = "st1" }));
            JsonObject got = Ok(Call(state, "melronor.run.get", new JsonObject()));
            Assert.Equal("PAUSED", got["status"]!.GetValue<string>());
            Assert.Equal(stepped["scan"]!.GetValue<int>(), got["scan"]!.GetValue<int>());
            Assert.True(got["scan"]!.GetValue<int>() >= 5);
            Assert.Contains(got["frame"]!["works"]!.AsArray(), w => w!["phase"]!.GetValue<string>() != "Ready");
        }

        [Fact]
        public void SimStepAdvancesTheScanAndSimResetReturnsToScanZero()
        {
            var state = NewState();
            Assert.Equal(3, Ok(Call(state, "melronor.sim.step", new JsonObject { ["source"] = TwoStep, ["scans"] = 3 }))["scan"]!.GetValue<int>());
            Assert.Equal(4, Ok(Call(state, "melronor.sim.step", new JsonObject()))["scan"]!.GetValue<int>());
            Assert.Equal(0, Ok(Call(state, "melronor.sim.reset", new JsonObject { ["reason"] = "test" }))["scan"]!.GetValue<int>());
            Assert.Equal("HOST-E422_INVALID_ARGUMENT", ErrorCode(Call(state, "melronor.sim.step", new JsonObject { ["command"] = "jump" })));
        }

        [Fact]
        public void RunCommandStartsTheWorksOfItsExternalStimulusAtTheirScan()
        {
            var state = NewState();
            string Step1Phase(JsonObject run) => run["frame"]!["works"]!.AsArray().First(w => w!["workId"]!.GetValue<string>().EndsWith("Step1"))!["phase"]!.GetValue<string>();
            Ok(Call(state, "melronor.run.create", new JsonObject { ["source"] = TwoStep, ["idempotency_key"] = "c1" }));
            Assert.Equal("Ready", Step1Phase(Ok(Call(state, "melronor.run.command", new JsonObject { ["command"] = "step", ["scans"] = 2, ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray(), ["3"] = new JsonArray("Step1") }, ["idempotency_key"] = "s1" }))));
            Assert.NotEqual("Ready", Step1Phase(Ok(Call(state, "melronor.run.command", new JsonObject { ["command"] = "step", ["scans"] = 2, ["idempotency_key"] = "s2" }))));
            Assert.Equal("HOST-E422_INVALID_RUN_INPUT", ErrorCode(Call(state, "melronor.run.command", new JsonObject { ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("Nowhere") }, ["idempotency_key"] = "s3" })));
        }

        [Fact]
        public void TraceReadAndTelemetryReadTheRun()
        {
            var state = NewState();
            Ok(Call(state, "melronor.sim.step", new JsonObject { ["source"] = TwoStep, ["command"] = "start" }));
            Ok(Call(state, "melronor.sim.step", new JsonObject { ["command"] = "pause" }));
            Ok(Call(state, "melronor.sim.step", new JsonObject { ["scans"] = 5 }));
            JsonObject trace = Ok(Call(state, "melronor.trace.read", new JsonObject { ["workIds"] = new JsonArray("Step1") }));
            var frames = trace["frames"]!.AsArray();
            Assert.Contains(frames, f => f!["works"]!.AsArray().Any(w => w!["workId"]!.GetValue<string>().EndsWith("Step1") && w["phase"]!.GetValue<string>() == "Going"));
            Assert.All(frames, f => Assert.All(f!["works"]!.AsArray(), w => Assert.EndsWith("Step1", w!["workId"]!.GetValue<string>())));
            JsonObject telemetry = Ok(Call(state, "melronor.telemetry.subscribe", new JsonObject { ["topicFilter"] = "work." }));
            Assert.Contains(telemetry["samples"]!.AsArray(), s => s!["topic"]!.GetValue<string>().EndsWith("Step2.phase") && s["value"]!.GetValue<string>() == "Finish");
            Assert.DoesNotContain(telemetry["samples"]!.AsArray(), s => s!["topic"]!.GetValue<string>().StartsWith("run."));
        }

        [Fact]
        public void AsyncVerifyRunsAsAJobToItsEnd()
        {
            var state = NewState();
            JsonObject queued = Ok(Call(state, "melronor.verify.run", new JsonObject { ["source"] = WithApi, ["async"] = true }));
            string jobId = queued["jobId"]!.GetValue<string>();
            JsonObject done = WaitJob(state, jobId);
            Assert.Equal("SUCCEEDED", done["status"]!.GetValue<string>());
            Assert.Equal("VERIFIED_PASS", done["resultSummary"]!["evidenceStatus"]!.GetValue<string>());
            JsonObject status = Ok(Call(state, "melronor.verify.status", new JsonObject { ["jobId"] = jobId }));
            Assert.Equal(jobId, status["jobId"]!.GetValue<string>());
            Assert.Equal("COMPLETED", status["state"]!.GetValue<string>());
            Assert.Equal("PASS", status["resultSummary"]!["verdict"]!.GetValue<string>());
            string missedId = Ok(Call(state, "melronor.verify.run", new JsonObject { ["source"] = TwoStep, ["async"] = true, ["targetCtMs"] = 5, ["fields"] = new JsonArray("verdict", "evidenceStatus") }))["jobId"]!.GetValue<string>();
            JsonObject missed = WaitJob(state, missedId)["resultSummary"]!.AsObject();
            Assert.Equal(new[] { "verdict", "evidenceStatus" }, missed.Select(kv => kv.Key).ToArray());
            Assert.Equal("VERIFIED_FAIL_CT", missed["evidenceStatus"]!.GetValue<string>());
            Assert.Equal("FAIL", missed["verdict"]!.GetValue<string>());
        }

        [Fact]
        public void JobCancelStopsAndJobResumeRunsItAgain()
        {
            var state = NewState();
            string jobId = Ok(Call(state, "melronor.verify.run", new JsonObject { ["source"] = TwoStep, ["async"] = true, ["scans"] = 360000 }))["jobId"]!.GetValue<string>();
            JsonObject cancelled = Ok(Call(state, "melronor.job.cancel", new JsonObject { ["jobId"] = jobId, ["idempotency_key"] = "k1" }));
            Assert.Equal("CANCELLED", cancelled["status"]!.GetValue<string>());
            JsonObject resumed = Ok(Call(state, "melronor.job.resume", new JsonObject { ["jobId"] = jobId, ["idempotency_key"] = "r1", ["async"] = true }));
            Assert.True(resumed["resumed"]!.GetValue<bool>());
            Assert.Contains(resumed["state"]!.GetValue<string>(), new[] { "QUEUED", "RUNNING", "COMPLETED" });
            Assert.Equal("CANCELLED", Ok(Call(state, "melronor.job.cancel", new JsonObject { ["jobId"] = jobId, ["idempotency_key"] = "k2" }))["status"]!.GetValue<string>());
        }

        [Fact]
        public void JobToolsRefuseAnUnknownJobAndAMissingIdempotencyKey()
        {
            var state = NewState();
            Assert.Equal("HOST-E404_JOB_NOT_FOUND", ErrorCode(Call(state, "melronor.job.get", new JsonObject { ["jobId"] = "job-9999" })));
            Assert.Equal("HOST-E404_JOB_NOT_FOUND", ErrorCode(Call(state, "melronor.verify.status", new JsonObject { ["jobId"] = "job-9999" })));
            Assert.Equal("HOST-E422_MISSING_ARGUMENT", ErrorCode(Call(state, "melronor.job.cancel", new JsonObject { ["jobId"] = "job-0001" })));
            Assert.Equal("HOST-E422_MISSING_ARGUMENT", ErrorCode(Call(state, "melronor.run.create", new JsonObject { ["source"] = TwoStep })));
        }

        [Fact]
        public void VerifyRunFailsACycleTimeTargetBelowTheCriticalPathAndProjectsFields()
        {
            var state = NewState();
            JsonObject missed = Ok(Call(state, "melronor.verify.run", new JsonObject { ["source"] = TwoStep, ["targetCtMs"] = 5 }));
            Assert.Equal("VERIFIED_FAIL_CT", missed["evidenceStatus"]!.GetValue<string>());
            Assert.Equal("FAIL", missed["verdict"]!.GetValue<string>());
            JsonObject measured = Ok(Call(state, "melronor.verify.run", new JsonObject { ["source"] = TwoStep, ["targetCtMs"] = 5, ["rtScans"] = 200 }));
            Assert.Equal("MISSED", measured["runtimeMeasurement"]!["cycleTimeVerdict"]!.GetValue<string>());
            Assert.Equal(200, measured["rtZeroAllocGate"]!["totalScans"]!.GetValue<int>());
            JsonObject met = Ok(Call(state, "melronor.verify.run", new JsonObject { ["source"] = TwoStep, ["taktMs"] = 5000, ["fields"] = new JsonArray("verdict", "evidenceStatus") }));
            Assert.Equal(new[] { "verdict", "evidenceStatus" }, met.Select(kv => kv.Key).ToArray());
            Assert.Equal("PASS", met["verdict"]!.GetValue<string>());
            Assert.Equal("HOST-E422_INVALID_ARGUMENT", ErrorCode(Call(state, "melronor.verify.run", new JsonObject { ["source"] = TwoStep, ["fields"] = new JsonArray("nope") })));
        }

        [Fact]
        public void InputSnapshotNamesADeclaredInputOfItsDeclaredType()
        {
            const string withVariable =
                "ds2 v2;\nproject VarSmall {\n  active Ctrl;\n  system Ctrl {\n    variable bool PartPresent = true;\n    flow Main {\n" +
                "      work A { duration 10ms; when variable.PartPresent; }\n      work B { duration 10ms; }\n      A => B;\n    }\n  }\n}\n";
            var state = NewState();
            JsonObject Verify(JsonObject snapshot) => Call(state, "melronor.verify.run", new JsonObject { ["source"] = withVariable, ["inputSnapshot"] = snapshot, ["fields"] = new JsonArray("guardInputs") });
            Assert.Equal("TYPED_INPUT_UNKNOWN_REFERENCE", ErrorCode(Verify(new JsonObject { ["Ctrl.nothing"] = true })));
            Assert.Equal("TYPED_INPUT_TYPE", ErrorCode(Verify(new JsonObject { ["Ctrl.PartPresent"] = 3 })));
            JsonObject applied = Ok(Verify(new JsonObject { ["Ctrl.variable.PartPresent"] = false }));
            Assert.False(applied["guardInputs"]!["snapshotInputs"]![0]!["value"]!.GetValue<bool>());
        }

        [Fact]
        public void PlanInvokeReportsTheScanStateOfTheSource()
        {
            var state = NewState();
            JsonObject plan = Ok(Call(state, "melronor.plan.invoke", new JsonObject { ["source"] = WithApi, ["scan"] = 3, ["idempotency_key"] = "p1" }));
            Assert.Equal("PLANNED", plan["planStatus"]!.GetValue<string>());
            Assert.Equal("Finish", plan["scanState"]!["phases"]!["B"]!.GetValue<string>());
            JsonObject replay = Ok(Call(state, "melronor.plan.invoke", new JsonObject { ["source"] = WithApi, ["scan"] = 3, ["idempotency_key"] = "p1" }));
            Assert.True(replay["idempotentReplay"]!.GetValue<bool>());
            Assert.Equal("HOST-E409_IDEMPOTENCY_CONFLICT", ErrorCode(Call(state, "melronor.plan.invoke", new JsonObject { ["source"] = TwoStep, ["idempotency_key"] = "p1" })));
        }

        [Fact]
        public void ReportGenerateBuildsTheAskedServiceReportsAndRefusesACategory()
        {
            var state = NewState();
            JsonObject report = Ok(Call(state, "melronor.report.generate", new JsonObject { ["source"] = TwoStep, ["services"] = new JsonArray("SVC-14", "optimizer"), ["verbosity"] = "summary" }));
            var rows = report["reports"]!.AsArray();
            Assert.Equal(new[] { "timing", "optimizer" }, rows.Select(r => r!["family"]!.GetValue<string>()).ToArray());
            Assert.All(rows, r => Assert.Equal("READY", r!["status"]!.GetValue<string>()));
            Assert.Equal("CAPABILITY_UNSUPPORTED", ErrorCode(Call(state, "melronor.service.run", new JsonObject { ["source"] = TwoStep, ["services"] = new JsonArray("SVC-20") })));
        }

        [Fact]
        public void ServiceRunAsyncRunsAsAJob()
        {
            var state = NewState();
            string jobId = Ok(Call(state, "melronor.service.run", new JsonObject { ["source"] = TwoStep, ["services"] = new JsonArray("SVC-17"), ["verbosity"] = "summary", ["async"] = true }))["jobId"]!.GetValue<string>();
            JsonObject done = WaitJob(state, jobId);
            Assert.Equal("SUCCEEDED", done["status"]!.GetValue<string>());
            Assert.Equal("safety", done["resultSummary"]!["reports"]![0]!["family"]!.GetValue<string>());
        }

        [Fact]
        public void OptimizeProposeScalesTheBottleneckTowardTheTarget()
        {
            var state = NewState();
            JsonObject proposal = Ok(Call(state, "melronor.optimize.propose", new JsonObject { ["source"] = TwoStep, ["targetCtMs"] = 15 }));
            Assert.Equal(40, proposal["criticalPathMs"]!.GetValue<int>());
            Assert.False(proposal["targetMet"]!.GetValue<bool>());
            Assert.Equal(15.0, proposal["optimizer"]!["goalCtMs"]!.GetValue<double>());
            Assert.Equal("PROPOSED", proposal["proposalStatus"]!.GetValue<string>());
            Assert.DoesNotContain("duration 20ms", proposal["proposedSource"]!.GetValue<string>());
        }

        [Fact]
        public void AuditQueryListsTheOperationsJustRun()
        {
            var state = NewState();
            Ok(Call(state, "melronor.ping", new JsonObject()));
            Call(state, "melronor.job.get", new JsonObject { ["jobId"] = "job-9999" });
            JsonObject audit = Ok(Call(state, "melronor.audit.query", new JsonObject { ["limit"] = 5 }));
            var entries = audit["entries"]!.AsArray();
            Assert.Equal("melronor.job.get", entries[0]!["operation"]!.GetValue<string>());
            Assert.Equal("HOST-E404_JOB_NOT_FOUND", entries[0]!["errorCode"]!.GetValue<string>());
            Assert.Equal("melronor.ping", entries[1]!["operation"]!.GetValue<string>());
            Assert.Single(Ok(Call(state, "melronor.audit.query", new JsonObject { ["operationFilter"] = "ping" }))["entries"]!.AsArray());
        }
    }
}
