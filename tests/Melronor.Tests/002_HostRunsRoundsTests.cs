using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002: a run finishes a work that calls a device, a command given while its
    /// round runs is queued for the next round (verify.run and runs), a round past its watchdog is
    /// the stall (a blocked join's, the api of its part), the origin flow (and the device it moved) is done before a round is accepted (in runs too), a product api's round in a run goes through its api, token writes the rounds do not reach refuse no rounds, default rounds run each api in turn (a repeated round of a self-repeating cycle too), a cycle closed by =|> repeats, and the run slips (scans, reset, the active run's own source); each through the
    /// host's dispatch.
    /// </summary>
    [Collection("RtMeasurement")]
    public class HostRunsRoundsTests
    {
        private const string WithApi =
            "ds2 v2;\nproject OpSmall {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 20ms; }\n" +
            "      work B { duration 30ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";

        private static string Steps(string step2) =>
            "ds2 v2;\nproject Q {\n  active Ctrl;\n  system Ctrl {\n    variable Go: bool = false;\n    flow Main {\n      work Step1 { duration 20ms; }\n" +
            $"      work Step2 {{ {step2}duration 30ms; }}\n      work Step3 {{ duration 20ms; }}\n      Step1 => Step2 =|> Step3;\n    }}\n" +
            "    api Start { command Main.Step1; observe Main.Step3; }\n  }\n}\n";

        /// <summary>The works that entered Finish in a trace, by their last id segment, with repeats.</summary>
        private static string[] Finished(JsonObject trace) =>
            trace["frames"]!.AsArray().Where(f => !f!["full"]!.GetValue<bool>()).SelectMany(f => f!["works"]!.AsArray()
                .Where(w => w!["phase"]!.GetValue<string>() == "Finish").Select(w => w!["workId"]!.GetValue<string>().Split('.').Last())).ToArray();

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) => HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, op, args));

        [Fact]
        public void ARunFinishesAWorkThatCallsADevice()
        {
            const string valve =
                "ds2 v1;\nproject Tank {\n    system Cell active {\n        flow Main {\n            work Fill { Valve.Open; }\n" +
                "            work Stir { duration 45ms; }\n            work Drain { Valve.Close; }\n            Fill => Stir => Drain;\n        }\n    }\n" +
                "    system Valve passive {\n        flow Flow {\n            work Open { duration 10ms; }\n            work Close finished;\n" +
                "            Open <|> Close;\n        }\n        api Open = Flow.Open;\n        api Close = Flow.Close;\n    }\n}\n";
            JsonObject trace = Call(HostRunsJobsTests.NewState(), "melronor.trace.read", new JsonObject { ["source"] = valve, ["scans"] = 40 });
            Assert.Equal(new[] { "Open", "Fill", "Stir", "Close", "Drain" }, Finished(trace));
            // verify.run finishes Fill at scan 2 and Drain at 11; frame N is the state after scan N-1.
            Assert.Equal(new[] { 3, 12 }, trace["frames"]!.AsArray().Where(f => f!["works"]!.AsArray().Any(w => w!["workId"]!.GetValue<string>() is "Cell.Main.Fill" or "Cell.Main.Drain" && w["phase"]!.GetValue<string>() == "Finish")).Select(f => f!["scan"]!.GetValue<int>()).Take(2).ToArray());
            // The work after a single-work api's round runs on as in verify.run (fractal's Index).
            string fractal = System.IO.File.ReadAllText(System.IO.Path.Combine(HostDataTests.ProjectRoot, "examples", "st-expression", "fractal-cell-v2.ds2"));
            Assert.Contains("Index", Finished(Call(HostRunsJobsTests.NewState(), "melronor.trace.read", new JsonObject { ["source"] = fractal, ["scans"] = 40 })));
        }

        [Fact]
        public void ACommandGivenWhileItsRoundRunsIsQueued()
        {
            var state = HostRunsJobsTests.NewState();
            JsonObject admission = Call(state, "melronor.verify.run", new JsonObject { ["source"] = Steps(""), ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("Step1"), ["2"] = new JsonArray("Step1") }, ["scans"] = 60 })["apiAdmission"]!.AsObject();
            Assert.Equal("QUEUED", Assert.Single(admission["receipts"]!.AsArray())!["status"]!.GetValue<string>());
            Assert.Equal(new[] { 0, 10 }, admission["rounds"]!.AsArray().Select(r => r!["acceptedScan"]!.GetValue<int>()).ToArray());
            Call(state, "melronor.run.create", new JsonObject { ["source"] = WithApi, ["externalStimulus"] = new JsonObject { ["3"] = new JsonArray("A"), ["25"] = new JsonArray("A") }, ["idempotency_key"] = "c1" });
            JsonObject run = Call(state, "melronor.sim.step", new JsonObject { ["scans"] = 60 });
            JsonNode lamp = run["lamps"]!["apis"]!.AsArray().Single()!;
            Assert.Equal(("DONE", 3), (lamp["state"]!.GetValue<string>(), lamp["done_count"]!.GetValue<int>()));
        }

        [Fact]
        public void ARoundPastItsWatchdogIsTheStall()
        {
            JsonObject admission = Call(HostRunsJobsTests.NewState(), "melronor.verify.run", new JsonObject { ["source"] = Steps("when variable.Go; "), ["scans"] = 80 })["apiAdmission"]!.AsObject();
            Assert.Equal("Start", admission["stallApi"]!.GetValue<string>());
            Assert.StartsWith("WATCHDOG_EXCEEDED: Step2", admission["stallReason"]!.GetValue<string>());
        }

        [Fact]
        public void TheStallIsTheRoundPastItsOwnWatchdog()
        {
            string two = Steps("when variable.Go; ").Replace("      Step1 => Step2 =|> Step3;\n", "      work S1 { duration 20ms; }\n      work S2 { when variable.Go; duration 30ms; }\n      Step1 => Step2 =|> Step3;\n      S1 => S2;\n")
                .Replace("    api Start", "    api Slow { command Main.S1; observe Main.S2; }\n    api Start");
            JsonObject admission = Call(HostRunsJobsTests.NewState(), "melronor.verify.run", new JsonObject { ["source"] = two, ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("Step1"), ["5"] = new JsonArray("S1") }, ["scans"] = 80 })["apiAdmission"]!.AsObject();
            Assert.Equal(("Start", "WATCHDOG_EXCEEDED: Step2, Step3"), (admission["stallApi"]!.GetValue<string>(), admission["stallReason"]!.GetValue<string>()));
        }

        [Fact]
        public void AJoinOfDifferentPartsStallsTheApiOfItsPart()
        {
            const string source = "ds2 v2;\nproject P {\n  active Line;\n  product Body { int32 model = 1; }\n  product Door { int32 model = 2; }\n  system Line {\n    flow Main {\n" +
                "      work LoadBody { duration 20ms; }\n      work PrepBody { duration 20ms; }\n      work LoadDoor { duration 20ms; }\n      work PrepDoor { duration 20ms; }\n      work Mount { duration 20ms; }\n      work Long { duration 5000ms; }\n" +
                "      LoadBody => PrepBody;\n      LoadDoor => PrepDoor;\n      (PrepBody, PrepDoor) => Mount => exit;\n    }\n    api Aux { command Main.Long; observe Main.Long; }\n" +
                "    api FeedBody { command Main.LoadBody; observe Main.Mount; product Body; }\n    api FeedDoor { command Main.LoadDoor; observe Main.Mount; product Door; }\n  }\n}\n";
            JsonObject admission = Call(HostRunsJobsTests.NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("Long", "LoadBody", "LoadDoor") }, ["scans"] = 60 })["apiAdmission"]!.AsObject();
            Assert.Equal(("FeedBody", "HETERO_ASSEMBLY_MISMATCH"), (admission["stallApi"]!.GetValue<string>(), admission["stallReason"]!.GetValue<string>()));
        }

        [Fact]
        public void TheOriginFlowIsDoneBeforeTheFirstRound()
        {
            string Origin(string ret) =>
                "ds2 v2;\nproject O {\n  active Ctrl;\n  system Ctrl {\n    variable Home: bool = false;\n    origin flow Home {\n" +
                $"      work Return {{ {ret}duration 50ms; }}\n    }}\n    flow Main {{\n      work Step1 {{ duration 20ms; }}\n      work Step2 {{ duration 30ms; }}\n" +
                "      Step1 =|> Step2;\n    }\n    api Start { command Main.Step1; observe Main.Step2; }\n  }\n}\n";
            var state = HostRunsJobsTests.NewState();
            JsonObject homed = Call(state, "melronor.verify.run", new JsonObject { ["source"] = Origin(""), ["scans"] = 60 });
            Assert.Equal(6, homed["apiAdmission"]!["rounds"]!.AsArray().Single()!["acceptedScan"]!.GetValue<int>());
            JsonObject stuck = Call(state, "melronor.verify.run", new JsonObject { ["source"] = Origin("when variable.Home; "), ["scans"] = 60 });
            Assert.Equal(("VERIFIED_FAIL_ORIGIN", "ORIGIN_FLOW_NOT_READY_FOR_AUTO"), (stuck["evidenceStatus"]!.GetValue<string>(), stuck["apiAdmission"]!["stallReason"]!.GetValue<string>()));
        }

        [Fact]
        public void ARunDoesTheOriginFlowFirst()
        {
            string source = Steps("").Replace("    flow Main", "    origin flow Home {\n      work Return { duration 50ms; }\n    }\n    flow Main");
            Assert.Equal(new[] { "Return", "Step1", "Step2", "Step3" }, Finished(Call(HostRunsJobsTests.NewState(), "melronor.trace.read", new JsonObject { ["source"] = source, ["scans"] = 25 })));
        }

        [Fact]
        public void AProductApiRoundRunsThroughItsApi()
        {
            string box = WithApi.Replace("  system Ctrl", "  product Box { int32 weight = 5; }\n  system Ctrl").Replace("observe Main.B;", "observe Main.B; product Box;");
            var state = HostRunsJobsTests.NewState();
            Call(state, "melronor.run.create", new JsonObject { ["source"] = box, ["externalStimulus"] = new JsonObject { ["1"] = new JsonArray("A") }, ["idempotency_key"] = "p1" });
            JsonNode lamp = Call(state, "melronor.sim.step", new JsonObject { ["scans"] = 30 })["lamps"]!["apis"]!.AsArray().Single()!;
            Assert.Equal(("DONE", 2), (lamp["state"]!.GetValue<string>(), lamp["done_count"]!.GetValue<int>()));
        }

        [Fact]
        public void TheOriginFlowIsDoneOnceTheDeviceItMovedSettles()
        {
            const string source = "ds2 v2;\nproject O {\n  active Ctrl;\n  system Ctrl {\n    origin flow Home {\n      work Return { Valve.Open; }\n    }\n    flow Main {\n" +
                "      work Step1 { duration 20ms; }\n      work Step2 { duration 30ms; }\n      Step1 =|> Step2;\n    }\n    api Start { command Main.Step1; observe Main.Step2; }\n  }\n" +
                "  system Valve {\n    flow Flow {\n      work OpenW { duration 10ms; }\n      work Settle { duration 100ms; }\n      work CloseW { duration 10ms; }\n" +
                "      OpenW => Settle;\n      OpenW <|> CloseW;\n    }\n    api Open = Flow.OpenW;\n    api Close = Flow.CloseW;\n  }\n}\n";
            JsonObject admission = Call(HostRunsJobsTests.NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["scans"] = 60 })["apiAdmission"]!.AsObject();
            Assert.Equal(13, admission["rounds"]!.AsArray().Single()!["acceptedScan"]!.GetValue<int>());
        }

        [Fact]
        public void TokenWritesTheRoundsDoNotReachRefuseNoRounds()
        {
            const string source = "ds2 v2;\nproject P {\n  active Line;\n  product Part { int32 x = 0; }\n  system Line {\n    flow Main {\n" +
                "      work A { duration 20ms; }\n      work B { duration 20ms; }\n      A => B;\n    }\n    flow Side {\n      work C { duration 20ms; token.x = 1; }\n" +
                "      work D { duration 20ms; when token.x = 1; }\n      C => D;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";
            JsonObject admission = Call(HostRunsJobsTests.NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("A"), ["20"] = new JsonArray("A") }, ["scans"] = 60 })["apiAdmission"]!.AsObject();
            Assert.Equal(2, admission["rounds"]!.AsArray().Count);
        }

        [Fact]
        public void DefaultRoundsRunEachApiInTurn()
        {
            string two = WithApi.Replace("      A => B;\n", "      work C { duration 20ms; }\n      work D { duration 20ms; }\n      A => B;\n      C => D;\n")
                .Replace("  }\n}\n", "    api Back { command Main.C; observe Main.D; }\n  }\n}\n");
            JsonObject admission = Call(HostRunsJobsTests.NewState(), "melronor.verify.run", new JsonObject { ["source"] = two, ["scans"] = 60 })["apiAdmission"]!.AsObject();
            Assert.Equal((2, 1), (admission["defaultRounds"]!.GetValue<int>(), admission["plannedDefaultRoundsByApi"]!["Back"]!.GetValue<int>()));
            Assert.Equal("Run@0 Back@7", string.Join(" ", admission["rounds"]!.AsArray().Select(r => $"{r!["api"]}@{r["acceptedScan"]}")));
            // A run without a stimulus runs each default round too, one after the other.
            Assert.Equal(new[] { "A", "B", "C", "D" }, Finished(Call(HostRunsJobsTests.NewState(), "melronor.trace.read", new JsonObject { ["source"] = two, ["scans"] = 60 })));
        }

        [Fact]
        public void ASelfRepeatingCycleRepeats()
        {
            string Cycle(string rel) => "ds2 v2;\nproject Cyc {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 20ms; }\n" +
                $"      work B {{ duration 20ms; }}\n{(rel.Contains('C') ? "      work C { duration 20ms; }\n" : "")}      {rel}\n    }}\n  }}\n}}\n";
            var state = HostRunsJobsTests.NewState();
            string[] finished = Finished(Call(state, "melronor.trace.read", new JsonObject { ["source"] = Cycle("A => B; B =|> A;"), ["scans"] = 20 }));
            Assert.Equal("A B A B A B", string.Join(" ", finished.Take(6)));
            JsonObject r = Call(state, "melronor.verify.run", new JsonObject { ["source"] = Cycle("A => B => C; C =|> A;"), ["scans"] = 40, ["rtScans"] = 40, ["fields"] = new JsonArray("evidenceStatus", "traceSummary", "rtZeroAllocGate") });
            Assert.Equal(("VERIFIED_PASS", 4), (r["evidenceStatus"]!.GetValue<string>(), r["traceSummary"]!["workNormalCompletions"]!["C"]!.GetValue<int>()));
            Assert.Equal("PASS", r["rtZeroAllocGate"]!["rtShadowStatus"]!.GetValue<string>());
        }

        [Fact]
        public void ARepeatedDefaultRoundOfACycleCompletes()
        {
            string cycle = WithApi.Replace("      A => B;\n", "      A => B;\n      B =|> A;\n");
            JsonObject r = Call(HostRunsJobsTests.NewState(), "melronor.verify.run", new JsonObject { ["source"] = cycle });
            Assert.Equal(("VERIFIED_PASS", 2), (r["evidenceStatus"]!.GetValue<string>(), r["roundSummary"]!["roundsCompleted"]!.GetValue<int>()));
        }

        [Fact]
        public void RunsKeepTheirScansSnapshotAndSource()
        {
            const string gated =
                "ds2 v2;\nproject Gate {\n  active Line;\n  system Line {\n    variable bool Ready = false;\n    flow Main {\n" +
                "      work A { duration 20ms; }\n      work B { duration 30ms; when variable.Ready; }\n      A => B;\n    }\n  }\n}\n";
            var state = HostRunsJobsTests.NewState();
            Assert.Equal(15, Call(state, "melronor.trace.read", new JsonObject { ["source"] = gated, ["scans"] = 15 })["scan"]!.GetValue<int>());
            Call(state, "melronor.run.create", new JsonObject { ["source"] = gated, ["inputSnapshot"] = new JsonObject { ["Line.Ready"] = true }, ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("A") }, ["idempotency_key"] = "c1" });
            Call(state, "melronor.sim.step", new JsonObject { ["scans"] = 3 });
            Call(state, "melronor.sim.reset", new JsonObject());
            Call(state, "melronor.sim.step", new JsonObject { ["scans"] = 20 });
            Assert.Contains("B", Finished(Call(state, "melronor.trace.read", new JsonObject())));
            JsonObject own = Call(state, "melronor.trace.read", new JsonObject { ["source"] = gated, ["scans"] = 20 });
            Assert.Equal(("STATELESS", 20), (own["status"]!.GetValue<string>(), own["scan"]!.GetValue<int>()));
            Assert.DoesNotContain("B", Finished(own));
        }
    }
}
