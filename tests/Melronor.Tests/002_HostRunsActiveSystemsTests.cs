using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// A run goes on after a zero-duration work, runs the rounds of every
    /// active system (by default and when a stimulus names them, queued while a round runs), reads a product's declared token
    /// values in its guards, and says why when the kernel refuses its scan; through the host's
    /// dispatch (trace.read), as verify.run runs them.
    /// </summary>
    public class HostRunsActiveSystemsTests
    {
        private static JsonObject Trace(string source, JsonObject extra = null)
        {
            var args = new JsonObject { ["source"] = source, ["scans"] = 30 };
            foreach (var kv in extra ?? new JsonObject()) args[kv.Key] = kv.Value!.DeepClone();
            return HostRunsJobsTests.Ok(HostRunsJobsTests.Call(HostRunsJobsTests.NewState(), "melronor.trace.read", args));
        }

        /// <summary>The works that entered Finish in a trace, by their last id segment.</summary>
        private static string[] Finished(JsonObject trace) =>
            trace["frames"]!.AsArray().Where(f => !f!["full"]!.GetValue<bool>()).SelectMany(f => f!["works"]!.AsArray()
                .Where(w => w!["phase"]!.GetValue<string>() == "Finish").Select(w => w!["workId"]!.GetValue<string>().Split('.').Last())).ToArray();

        [Fact]
        public void ARunGoesOnAfterAZeroDurationWork()
        {
            const string line = "ds2 v2;\nproject P { active Main; system Main { flow F { work Load { duration 30ms; } work Check { } work Mark { } work Pack { duration 20ms; } Load => Check => Mark => Pack; } } }\n";
            Assert.Equal(new[] { "Load", "Check", "Mark", "Pack" }, Finished(Trace(line)));
        }

        [Fact]
        public void ARunRunsTheOtherActiveSystemsRounds()
        {
            const string two =
                "ds2 v2;\nproject T { active Left, Right;\n  system Left { flow L { work Pick { duration 20ms; } work Place { duration 20ms; } Pick => Place; } api Move { command L.Pick; observe L.Place; } }\n" +
                "  system Right { flow R { work Grab { duration 30ms; } work Stow { duration 10ms; } Grab => Stow; } api Take { command R.Grab; observe R.Stow; } } }\n";
            // verify.run accepts Take's default round at scan 6, after Move's (0-5).
            JsonObject trace = Trace(two);
            Assert.Equal(new[] { "Pick", "Place", "Grab", "Stow" }, Finished(trace));
            Assert.Equal(7, trace["frames"]!.AsArray().First(f => f!["works"]!.AsArray().Any(w => w!["workId"]!.GetValue<string>().EndsWith(".Grab") && w["phase"]!.GetValue<string>() == "Going"))!["scan"]!.GetValue<int>());
            // A stimulus naming Right's command work requests its api.
            Assert.Equal(new[] { "Grab", "Stow" }, Finished(Trace(two, new JsonObject { ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray(), ["5"] = new JsonArray("Grab") } })));
        }

        [Fact]
        public void ARequestWhileItsRoundRunsWaitsForTheNextRound()
        {
            const string cyl =
                "ds2 v2;\nproject P { active Main;\n  system Main { flow F { work Load { Cyl.Adv; duration 20ms; } work Eject { Cyl.Ret; duration 10ms; } Load => Eject; } api Cycle { command F.Load; observe F.Eject; } }\n" +
                "  system Cyl { flow M { work AdvW { duration 20ms; } work RetW { duration 20ms; } AdvW <|> RetW; } api Adv = M.AdvW; api Ret = M.RetW; } }\n";
            // verify.run queues the stimulus at scan 3 (its device away from origin) and accepts it at 8.
            JsonObject trace = Trace(cyl, new JsonObject { ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("Load"), ["3"] = new JsonArray("Load") } });
            Assert.Equal(new[] { "AdvW", "Load", "RetW", "Eject", "AdvW", "Load", "RetW", "Eject" }, Finished(trace));
        }

        [Fact]
        public void AGuardReadsTheDeclaredTokenValueAndABlockedRunSaysWhy()
        {
            const string tray =
                "ds2 v2;\nproject P { active Main; product Tray { int32 Slots = 4; }\n  system Main { flow F { work Load { duration 20ms; } work Fill { duration 20ms; when token.Slots == 4; } Load => Fill; }\n" +
                "    api Feed { command F.Load; observe F.Fill; product Tray; } } }\n";
            JsonObject trace = Trace(tray);
            Assert.Equal(new[] { "Load", "Fill" }, Finished(trace));
            Assert.Null(trace["blocked"]);
            const string unmeasured = "ds2 v2;\nproject P { active Main; system Main { observe Level: int32 at \"%IW0.0\"; flow F { work A { duration 20ms; } work B { duration 10ms; when Level > 3; } A => B; } } }\n";
            JsonObject blocked = Trace(unmeasured)["blocked"]!.AsObject();
            Assert.Equal((3, "TYPED_INPUT_UNMEASURED [Main.observe.Level] Value is unmeasured"), (blocked["scan"]!.GetValue<int>(), blocked["message"]!.GetValue<string>()));
        }
    }
}
