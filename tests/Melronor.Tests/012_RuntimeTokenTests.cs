using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// Products and tokens in the IR and the runs: a product api's round, declared field
    /// values, token writes merged at a join (and a conflicting write, or a fork branch reading a
    /// field a parallel branch writes, refused), a join of different
    /// products stalled (VERIFIED_INCONCLUSIVE), token writes across tokenless rounds, at
    /// melronor.plc.deploy and in a passive work the PLC cut drops refused, a called passive work's
    /// token write handed back to its caller and its read of the caller's field,
    /// a variable and an observe of one name keyed System.variable.Name / System.observe.Name.
    /// </summary>
    public class RuntimeTokenTests
    {
        private static string Line(string product, string works, string edges, string api) =>
            "ds2 v2;\nproject P {\n  active Line;\n  " + product + "\n  system Line {\n    flow Main {\n" + works + edges + "    }\n" + (api == null ? "" : "    api Feed { " + api + " }\n") + "  }\n}\n";

        private static JsonObject Verify(string source) =>
            Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["fields"] = new JsonArray("guardInputs", "traceSummary", "roundSummary", "evidenceStatus") });

        private static int Completions(JsonObject result, string work) => result["traceSummary"]!["workNormalCompletions"]![work]!.GetValue<int>();

        [Fact]
        public void ProductRoundCountsAndDeclaredFieldValueHolds()
        {
            JsonObject round = Ok(Verify(Line("product Box { int32 weight = 5; }",
                "      work Load { duration 20ms; }\n      work Pack { duration 20ms; }\n      work Ship { duration 20ms; }\n",
                "      Load => Pack => Ship => exit;\n", "command Main.Load; observe Main.Ship; product Box;")));
            Assert.Equal(1, round["roundSummary"]!["roundsCompleted"]!.GetValue<int>());
            Assert.Equal("VERIFIED_PASS", round["evidenceStatus"]!.GetValue<string>());
            JsonObject mark = Ok(Verify(Line("product Part { int32 Mark = 7; }",
                "      work Load { duration 20ms; }\n      work Check { duration 20ms; when token.Mark = 7; }\n",
                "      Load => Check => exit;\n", "command Main.Load; observe Main.Check; product Part;")));
            Assert.Equal(7, mark["guardInputs"]!["tokenFieldInitial"]!["Mark"]!.GetValue<int>());
            Assert.Equal(1, Completions(mark, "Check"));
            Assert.Equal("VERIFIED_PASS", mark["evidenceStatus"]!.GetValue<string>());
        }

        [Fact]
        public void ASecondProductRoundTakesANewPart()
        {
            string source = Line("product Box { int32 weight = 5; }",
                "      work Load { duration 20ms; }\n      work Pack { duration 20ms; }\n      work Ship { duration 20ms; }\n",
                "      Load => Pack => Ship => exit;\n", "command Main.Load; observe Main.Ship; product Box;");
            JsonObject run = Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["externalStimulus"] = new JsonObject { ["1"] = new JsonArray("Load") }, ["fields"] = new JsonArray("roundSummary", "evidenceStatus") }));
            Assert.Equal((2, "VERIFIED_PASS"), (run["roundSummary"]!["roundsCompleted"]!.GetValue<int>(), run["evidenceStatus"]!.GetValue<string>()));
        }

        [Fact]
        public void JoinMergesTokenWritesAndRefusesAConflict()
        {
            string Fork(string cWrite, string dGuard) => Line("product Part { int32 x = 0; int32 y = 0; }",
                "      work A { duration 20ms; }\n      work B { duration 20ms; token.x = 1; }\n      work C { duration 20ms; " + cWrite + " }\n      work D { duration 20ms; when " + dGuard + "; }\n",
                "      A => (B, C);\n      (B, C) => D => exit;\n", "command Main.A; observe Main.D; product Part;");
            Assert.Equal(1, Completions(Ok(Verify(Fork("token.y = 2;", "token.x = 1 AND token.y = 2"))), "D"));
            JsonObject conflict = Verify(Fork("token.x = 2;", "token.x = 1"));
            Assert.Equal("DS2-R501_WRITE_MASK_CONFLICT", conflict["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void ForkBranchReadingAParallelWriteIsRefused()
        {
            JsonObject refused = Verify(Line("product Part { int32 x = 0; }",
                "      work A { duration 20ms; }\n      work B { duration 20ms; token.x = 1; }\n      work C { duration 20ms; when token.x = 1; }\n      work D { duration 20ms; }\n",
                "      A => (B, C);\n      (B, C) => D => exit;\n", "command Main.A; observe Main.D; product Part;"));
            Assert.Equal("TOKEN_FORK_BRANCH_READ_UNSUPPORTED", refused["error"]!["guardReason"]!.GetValue<string>());
        }

        [Fact]
        public void JoinOfDifferentProductsStalls()
        {
            string source = "ds2 v2;\nproject P {\n  active Line;\n  product Body { int32 model = 1; }\n  product Door { int32 model = 2; }\n  system Line {\n    flow Main {\n" +
                "      work LoadBody { duration 20ms; }\n      work LoadDoor { duration 20ms; }\n      work Mount { duration 20ms; }\n      (LoadBody, LoadDoor) => Mount => exit;\n    }\n" +
                "    api FeedBody { command Main.LoadBody; observe Main.Mount; product Body; }\n    api FeedDoor { command Main.LoadDoor; observe Main.Mount; product Door; }\n  }\n}\n";
            JsonObject run = Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("LoadBody", "LoadDoor") }, ["fields"] = new JsonArray("traceSummary", "apiAdmission", "evidenceStatus") }));
            Assert.Equal("HETERO_ASSEMBLY_MISMATCH", run["apiAdmission"]!["stallReason"]!.GetValue<string>());
            Assert.Null(run["traceSummary"]!["workGoingEntries"]!["Mount"]);
            Assert.Equal("VERIFIED_INCONCLUSIVE", run["evidenceStatus"]!.GetValue<string>());
        }

        [Fact]
        public void VariableAndObserveOfOneNameTakeScopedKeys()
        {
            string source = "ds2 v2;\nproject P {\n  active Line;\n  system Line {\n    variable bool Done = false;\n    observe Done: bool at \"%IX0.0.0\";\n    flow Main {\n" +
                "      work A { duration 20ms; when variable.Done; }\n      work B { duration 20ms; when Done; }\n      A => B;\n    }\n  }\n}\n";
            JsonObject run = Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["inputSnapshot"] = new JsonObject { ["Line.variable.Done"] = true, ["Line.observe.Done"] = true }, ["fields"] = new JsonArray("traceSummary") }));
            Assert.Equal(1, Completions(run, "B"));
            JsonObject bare = Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["inputSnapshot"] = new JsonObject { ["Line.Done"] = true } });
            Assert.Equal("TYPED_INPUT_AMBIGUOUS_REFERENCE", bare["error"]!["code"]!.GetValue<string>());
        }

        [Fact]
        public void TokenProfileChecksRefuseTokenWrites()
        {
            string tokenless = Line("product Part { int32 x = 0; }", "      work A { duration 20ms; when token.x = 0; }\n      work B { duration 20ms; token.x = 1; }\n", "      A => B;\n", "command Main.A; observe Main.B;");
            JsonObject twoRounds = Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = tokenless, ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("A"), ["20"] = new JsonArray("A") } });
            Assert.Contains("TOKEN_FIELD_STORE_SINGLE_PRODUCT", twoRounds["error"]!["message"]!.GetValue<string>());
            var state = NewState();
            Ok(Call(state, "melronor.plc.connect", new JsonObject { ["endpoint"] = "sils://127.0.0.1:5020/XGI-CPUU" }));
            JsonObject refused = Call(state, "melronor.plc.deploy", new JsonObject { ["source"] = Line("product Part { int32 Mark = 0; }",
                "      work A { duration 20ms; token.Mark = 1; }\n      work B { duration 20ms; }\n", "      A => B;\n", null) });
            Assert.Equal("TOKEN_ASSIGNMENT_EXECUTION_UNSUPPORTED", refused["error"]!["guardReason"]!.GetValue<string>());
        }

        [Fact]
        public void PassiveTokenWriteThePlcCutDropsIsRefused()
        {
            string source = Line("product Part { int32 x = 0; }", "      work Load { duration 20ms; }\n      work Fill { Valve.Open; }\n      work Check { duration 20ms; when token.x = 1; }\n",
                "      Load => Fill => Check => exit;\n", "command Main.Load; observe Main.Check; product Part;").Replace("  }\n}\n", "  }\n  system Valve {\n    variable bool Ok = true;\n" +
                "    flow Flow { work Open { Coil.On; when variable.Ok; token.x = 1; } }\n    api Open = Flow.Open;\n  }\n  system Coil {\n    flow F { work On { duration 10ms; } }\n    api On = F.On;\n  }\n}\n");
            JsonObject refused = Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source });
            Assert.Equal("TOKEN_ASSIGN_PASSIVE_SYSTEM_UNSUPPORTED", refused["error"]!["guardReason"]!.GetValue<string>());
        }

        [Fact]
        public void PassiveCalleeTokenWriteReachesTheCaller()
        {
            JsonObject run = Ok(Verify(Line("product Part { int32 x = 0; }", "      work Load { duration 20ms; }\n      work Use { Valve.Open; }\n      work Check { duration 20ms; when token.x = 1; }\n",
                "      Load => Use => Check => exit;\n", "command Main.Load; observe Main.Check; product Part;").Replace("  }\n}\n", "  }\n  system Valve {\n    flow Flow { work Open { duration 20ms; token.x = 1; } }\n    api Open = Flow.Open;\n  }\n}\n")));
            Assert.Equal(1, Completions(run, "Line.Main.Check"));
            Assert.Equal("VERIFIED_PASS", run["evidenceStatus"]!.GetValue<string>());
        }

        [Fact]
        public void PassiveCalleeReadsTheCallersTokenField()
        {
            JsonObject run = Ok(Verify(Line("product Part { int32 x = 3; int32 y = 0; }", "      work Load { duration 20ms; }\n      work Use { Valve.Open; }\n      work Check { duration 20ms; when token.y = 5; }\n",
                "      Load => Use => Check => exit;\n", "command Main.Load; observe Main.Check; product Part;").Replace("  }\n}\n", "  }\n  system Valve {\n    flow Flow { work Open { duration 20ms; token.y = token.x + 2; } }\n    api Open = Flow.Open;\n  }\n}\n")));
            Assert.Equal((1, "VERIFIED_PASS"), (Completions(run, "Line.Main.Check"), run["evidenceStatus"]!.GetValue<string>()));
        }
    }
}
