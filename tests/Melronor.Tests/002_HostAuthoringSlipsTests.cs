using System;
using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>Part 002 (host): authoring slips (ai.probe, patch/adopt, model.propose, project.get).</summary>
    public class HostAuthoringSlipsTests
    {
        private static HostStateModule.HostState NewState()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-authslips-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return new HostStateModule.HostState(root, null);
        }

        private static JsonObject Call(HostStateModule.HostState state, string op, string argsJson) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(JsonNode.Parse(argsJson)!.AsObject()), "t-authslips", false, false);

        // With a source, the guide follows the source's header, not the languageVersion default.
        [Fact]
        public void ProbeFollowsTheHeaderOfTheSource()
        {
            var probe = Call(NewState(), "melronor.ai.probe", "{\"source\":\"ds2 v1;\\nproject P {\\n  system L active {\\n    flow Main {\\n      work A { duration 10ms; }\\n    }\\n  }\\n}\\n\",\"runVerify\":false}");
            Assert.Equal("ds2/v1", probe["result"]!["languageVersion"]!.GetValue<string>());
            Assert.Equal("AI-KIT", probe["result"]!["guide"]!["document_id"]!.GetValue<string>());
        }

        [Fact]
        public void PatchRefusesAnUnknownCandidate()
        {
            var patch = Call(NewState(), "melronor.project.patch", "{\"candidateId\":\"cand-doesnotexist\"}");
            Assert.Equal("HOST-E422_MISSING_ARGUMENT", patch["error"]!["code"]!.GetValue<string>());
        }

        // model.propose diffs against the canonical base, as propose does: one changed line.
        [Fact]
        public void ModelProposeDiffIsTheProposeDiff()
        {
            var state = NewState();
            string propose = Call(state, "melronor.propose", "{\"goal\":\"Step1 10ms\"}")["result"]!["diff"]!.GetValue<string>();
            string model = Call(state, "melronor.model.propose", "{\"goal\":\"Step1 10ms\"}")["result"]!["diff"]!.GetValue<string>();
            Assert.Equal(propose, model);
        }

        [Fact]
        public void ProjectGetAnswersTheDeltaView()
        {
            var get = Call(NewState(), "melronor.project.get", "{\"view\":\"delta\"}")["result"]!;
            Assert.False(get["delta"]!["changed"]!.GetValue<bool>());
            Assert.Null(get["source"]);
        }
    }
}
