using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // The authoring tools through the host's dispatch: workspace patch, commit and
    // reset over revisions, proposals and their adoption, agent plan and apply, work and flow
    // views, compile's view modes and examples.list filters.
    public class HostAuthoringTests
    {
        private const string Line3 =
            "ds2 v1;\n\nproject Line3 {\n    system Cell active {\n        flow Load {\n" +
            "            work Pick { duration 300ms; }\n            work Place { duration 200ms; }\n            work Check { duration 100ms; }\n" +
            "            Pick => Place;\n            Place => Check;\n        }\n        flow Weld {\n" +
            "            work Clamp { duration 50ms; }\n            work Spot { duration 400ms; }\n            Clamp => Spot;\n        }\n    }\n}\n";

        // The workspace tools act on the active project as under --stdio, which runs the host in
        // local agent mode (outside it, Zero-Retention keeps every request from changing it).
        static HostAuthoringTests() => HostPrivacy.setLocalAgentMode(true);

        private static HostStateModule.HostState NewState(string root = null)
        {
            root ??= Path.Combine(Path.GetTempPath(), "melronor-authoring-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, args == null ? null : FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

        private static string Str(JsonNode node, string key) => node[key]!.GetValue<string>();

        private static string ErrorCode(JsonObject env) => env["error"]?["code"]?.GetValue<string>();

        private static string ActiveRevision(HostStateModule.HostState state) =>
            Str(Call(state, "melronor.project.get", new JsonObject { ["view"] = "summary" })["result"]!, "revision");

        // Job: compile switches the active revision; patch stages a diff and a pending revision,
        // commit makes it active (a stale expected_revision refused), get shows it, reset undoes it.
        [Fact]
        public void PatchCommitGetResetShowEachRevision()
        {
            var state = NewState();
            Call(state, "melronor.compile", new JsonObject { ["source"] = Line3 });
            string before = ActiveRevision(state);
            Assert.Equal(before, Str(Call(state, "melronor.compile", new JsonObject { ["source"] = Line3 }), "revision"));

            int at = Line3.IndexOf("300ms", StringComparison.Ordinal);
            var patch = Call(state, "melronor.project.patch", new JsonObject
            {
                ["expected_revision"] = before, ["idempotency_key"] = "p1",
                ["textEdits"] = new JsonArray(new JsonObject { ["start"] = at, ["deleteCount"] = 3, ["text"] = "250" }),
            });
            Assert.Equal("OK", Str(patch, "status"));
            string pending = Str(patch["result"]!, "pendingRevision");
            Assert.NotEqual(before, pending);
            Assert.Contains("+            work Pick { duration 250ms; }", Str(patch["result"]!, "diff"));
            Assert.Equal(before, ActiveRevision(state));

            var commit = Call(state, "melronor.project.commit", new JsonObject { ["expected_revision"] = before, ["idempotency_key"] = "c1" });
            Assert.Equal(pending, Str(commit["result"]!, "revision"));
            Assert.Equal(pending, ActiveRevision(state));
            var stale = Call(state, "melronor.project.commit", new JsonObject { ["expected_revision"] = before, ["idempotency_key"] = "c2" });
            Assert.Equal("HOST-E409_REVISION_CONFLICT", ErrorCode(stale));
            var old = Call(state, "melronor.project.get", new JsonObject { ["revision"] = before });
            Assert.Contains("300ms", Str(old["result"]!, "source"));

            var reset = Call(state, "melronor.project.reset", new JsonObject { ["reason"] = "undo" });
            Assert.Equal(before, Str(reset["result"]!, "revision"));
            Assert.Equal(before, ActiveRevision(state));
        }

        // The idempotency key replays the same payload and refuses another one.
        [Fact]
        public void IdempotencyKeyReplaysTheSamePatchAndRefusesAnother()
        {
            var state = NewState();
            var args = new JsonObject { ["idempotency_key"] = "k", ["source"] = Line3 };
            Assert.Equal("OK", Str(Call(state, "melronor.project.patch", args), "status"));
            Assert.True(Call(state, "melronor.project.patch", (JsonObject)args.DeepClone())["result"]!["idempotentReplay"]!.GetValue<bool>());
            var other = Call(state, "melronor.project.patch", new JsonObject { ["idempotency_key"] = "k", ["source"] = Line3.Replace("300ms", "310ms") });
            Assert.Equal("HOST-E409_IDEMPOTENCY_CONFLICT", ErrorCode(other));
        }

        // Job: propose computes a proposal for the goal and source; an unsupported goal and a stale
        // revision are refused.
        [Fact]
        public void ProposeComputesTheGoalOverTheSource()
        {
            var state = NewState();
            string rev = ActiveRevision(state);
            var env = Call(state, "melronor.propose", new JsonObject { ["expected_revision"] = rev, ["source"] = Line3, ["goal"] = "Spot 300ms" });
            var change = env["result"]!["changes"]!.AsArray().Single()!;
            Assert.Equal(400, change["fromMs"]!.GetValue<int>());
            Assert.Equal(300, change["toMs"]!.GetValue<int>());
            Assert.Contains("300ms", Str(env["result"]!, "proposedSource"));
            Assert.Equal(rev, ActiveRevision(state));

            var optimize = Call(state, "melronor.propose", new JsonObject { ["expected_revision"] = rev, ["source"] = Line3, ["goal"] = "optimize bottleneck" });
            Assert.Equal("Line3.Cell.Weld.Spot", Str(optimize["result"]!["changes"]!, "bottleneckWork"));
            Assert.Contains("320ms", Str(optimize["result"]!, "proposedSource"));

            Assert.Equal("HOST-E422_UNSUPPORTED_GOAL_INTENT", ErrorCode(Call(state, "melronor.propose", new JsonObject { ["expected_revision"] = rev, ["source"] = Line3, ["goal"] = "make it nicer" })));
            Assert.Equal("HOST-E409_REVISION_CONFLICT", ErrorCode(Call(state, "melronor.propose", new JsonObject { ["expected_revision"] = "rev-00000000", ["goal"] = "Step1 10ms" })));
        }

        // Job: model.propose keeps a candidate, model.adopt stages it, model.accept commits it.
        [Fact]
        public void ModelProposeAdoptAcceptAppliesTheCandidate()
        {
            var state = NewState();
            Call(state, "melronor.compile", new JsonObject { ["source"] = Line3 });
            string rev = ActiveRevision(state);
            var proposed = Call(state, "melronor.model.propose", new JsonObject { ["expected_revision"] = rev, ["idempotency_key"] = "mp", ["goal"] = "Pick 150ms" });
            string candidate = Str(proposed["result"]!, "candidateId");
            string target = Str(proposed["result"]!, "proposedRevision");
            var adopted = Call(state, "melronor.model.adopt", new JsonObject { ["expected_revision"] = rev, ["idempotency_key"] = "ma", ["candidateId"] = candidate });
            Assert.Equal(target, Str(adopted["result"]!, "pendingRevision"));
            Assert.Equal(rev, ActiveRevision(state));
            var accepted = Call(state, "melronor.model.accept", new JsonObject { ["expected_revision"] = rev, ["idempotency_key"] = "mc" });
            Assert.Equal(target, Str(accepted["result"]!, "revision"));
            Assert.Contains("150ms", Str(Call(state, "melronor.project.get", null)["result"]!, "source"));
        }

        // Job: agent.plan plans an edit that agent.apply makes active; apply without a plan is refused.
        [Fact]
        public void AgentPlanThenApplyChangesTheActiveRevision()
        {
            var state = NewState();
            Call(state, "melronor.compile", new JsonObject { ["source"] = Line3 });
            string rev = ActiveRevision(state);
            var plan = Call(state, "melronor.agent.plan", new JsonObject { ["expected_revision"] = rev, ["goal"] = "Clamp 30ms" });
            Assert.Equal("melronor.agent.apply", Str(plan["result"]!, "nextOperation"));
            Assert.Equal(rev, ActiveRevision(state));
            var apply = Call(state, "melronor.agent.apply", new JsonObject { ["expected_revision"] = rev, ["idempotency_key"] = "a1", ["candidateId"] = Str(plan["result"]!, "candidateId") });
            Assert.Equal(Str(plan["result"]!, "proposedRevision"), ActiveRevision(state));
            Assert.Equal(rev, Str(apply["result"]!, "previousRevision"));
            Assert.Equal("HOST-E422_MISSING_ARGUMENT", ErrorCode(Call(state, "melronor.agent.apply", new JsonObject { ["idempotency_key"] = "a2" })));
        }

        // Job: work.inspect / model.inspect describe the named Work with its neighbours; an unknown Work is refused.
        [Fact]
        public void WorkInspectDescribesTheNamedWork()
        {
            var state = NewState();
            var env = Call(state, "melronor.model.inspect", new JsonObject { ["source"] = Line3, ["workId"] = "Place" });
            var r = env["result"]!;
            Assert.Equal("Line3.Cell.Load.Place", Str(r, "qualifiedId"));
            Assert.Equal(200, r["durationMs"]!.GetValue<int>());
            Assert.Equal("Pick", Str(r["predecessors"]![0]!, "work"));
            Assert.Equal("Check", Str(r["successors"]![0]!, "work"));
            Assert.Equal("HOST-E404_WORK_NOT_FOUND", ErrorCode(Call(state, "melronor.work.inspect", new JsonObject { ["source"] = Line3, ["workId"] = "Nope" })));
        }

        // Job: flow.layout places each Work of a flow in the column of its longest link path; an unknown flow is refused.
        [Fact]
        public void FlowLayoutPlacesWorksAlongTheirLinks()
        {
            var state = NewState();
            var env = Call(state, "melronor.flow.layout", new JsonObject { ["source"] = Line3, ["flowName"] = "Load" });
            var flow = env["result"]!["flows"]!.AsArray().Single()!;
            Assert.Equal(3, flow["columns"]!.GetValue<int>());
            var columns = flow["nodes"]!.AsArray().ToDictionary(n => Str(n!, "name"), n => n!["column"]!.GetValue<int>());
            Assert.Equal(0, columns["Pick"]);
            Assert.Equal(1, columns["Place"]);
            Assert.Equal(2, columns["Check"]);
            Assert.Equal("HOST-E404_FLOW_NOT_FOUND", ErrorCode(Call(state, "melronor.flow.layout", new JsonObject { ["source"] = Line3, ["flowName"] = "Paint" })));
        }

        // Job: compile's summary, delta and full views differ, and activate: false keeps the active project.
        [Fact]
        public void CompileViewsDifferAndActivateFalseKeepsTheActiveProject()
        {
            var state = NewState();
            string starter = ActiveRevision(state);
            var delta = Call(state, "melronor.compile", new JsonObject { ["source"] = Line3, ["view"] = "delta", ["activate"] = false });
            Assert.Equal(starter, Str(delta["result"]!["delta"]!, "baseRevision"));
            Assert.Null(delta["result"]!["sdf"]);
            Assert.Equal(starter, ActiveRevision(state));
            var summary = Call(state, "melronor.compile", new JsonObject { ["source"] = Line3, ["view"] = "summary" });
            Assert.Null(summary["result"]!["sdf"]);
            Assert.Null(summary["result"]!["delta"]);
            Assert.NotEqual(starter, ActiveRevision(state));
            Assert.NotNull(Call(state, "melronor.compile", new JsonObject { ["source"] = Line3 })["result"]!["sdf"]);
        }

        // Job: examples.list filters by category (st-expression in its own folder, legacy for ds2/v1) and shows each in the language asked.
        [Fact]
        public void ExamplesListHonoursCategoryAndLang()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-authoring-ex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "examples", "st-expression"));
            File.WriteAllText(Path.Combine(root, "examples", "line3-v1.ds2"), Line3);
            File.WriteAllText(Path.Combine(root, "examples", "st-expression", "line3-st.ds2"), Line3.Replace("ds2 v1;", "ds2 v2;"));
            File.WriteAllText(Path.Combine(root, "examples", "robot-assembly-cell-v2.ds2"), Line3.Replace("ds2 v1;", "ds2 v2;"));
            var state = NewState(root);
            var st = Call(state, "melronor.examples.list", new JsonObject { ["category"] = "st-expression" })["result"]!;
            Assert.Equal("line3-st.ds2", Str(st["examples"]!.AsArray().Single()!, "name"));
            var legacy = Call(state, "melronor.examples.list", new JsonObject { ["category"] = "legacy" })["result"]!;
            Assert.Equal("line3-v1.ds2", Str(legacy["examples"]!.AsArray().Single()!, "name"));
            var en = Call(state, "melronor.examples.list", new JsonObject { ["lang"] = "en" })["result"]!["examples"]!.AsArray();
            Assert.Equal("en", Str(en.Single(e => Str(e!, "name") == "robot-assembly-cell-v2.ds2")!, "lang"));
            Assert.Equal("ko", Str(en.Single(e => Str(e!, "name") == "line3-v1.ds2")!, "lang"));
        }
    }
}
