using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 014: the typed PLC lowering (st, plc, plcopen-xml) compiles a work's `when` that names
    /// a variable (the v2 starter) and starts the work on it, as melronor.artifact.export runs it.
    /// </summary>
    public class CodegenTypedGuardTests
    {
        // The guard of the v2 starter (examples/st-expression/st-conditions-v2.ds2).
        const string Source =
            "ds2 v2;\nproject StConditions {\n  active Press;\n  system Press {\n    variable Auto: bool = true;\n    variable Count: int32 = 0;\n" +
            "    flow Main {\n      work Clamp { duration 100ms; when Auto AND NOT (Count >= 100); }\n      work Release { duration 100ms; }\n      Clamp => Release;\n    }\n  }\n}\n";

        [Fact]
        public void V2StarterExportsToStWithItsVariableGuardOnTheStart()
        {
            string root = Path.Combine(Path.GetTempPath(), "melronor-typedguard-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            JsonObject Call(string op, JsonObject args) => state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

            var env = Call("melronor.artifact.export", new JsonObject { ["source"] = Source, ["targets"] = new JsonArray("st") });
            Assert.True("OK" == env["status"]!.GetValue<string>(), env.ToJsonString());
            var got = Call("melronor.artifact.get", new JsonObject { ["name"] = "StConditions.st", ["sourceSha256"] = env["result"]!["sourceSha256"]!.GetValue<string>() });
            string st = got["result"]!["content"]!.GetValue<string>();
            Assert.Contains("W_Clamp_WHEN_OK := (VAR_Press_Auto AND (VAR_Press_Count < 100));", st);
            Assert.Contains("(W_Clamp_WHEN_OK AND W_Clamp_WHILE_OK)", st);
        }
    }
}
