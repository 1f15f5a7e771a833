using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 014: a `when` that names a variable (the v2 starter) stands in the PLC code of both
    /// lowerings, as melronor.artifact.export runs them: the vendor user-FB lowering resolves it
    /// through the symbol table it builds from the IR, and the typed lowering (st, plc,
    /// plcopen-xml) compiles it and starts the work on it.
    /// </summary>
    public class CodegenVariableGuardTests
    {
        // The guard of the v2 starter (examples/st-expression/st-conditions-v2.ds2).
        const string Source =
            "ds2 v2;\nproject StConditions {\n  active Press;\n  system Press {\n    variable Auto: bool = true;\n    variable Count: int32 = 0;\n" +
            "    flow Main {\n      work Clamp { duration 100ms; when variable.Auto AND NOT (variable.Count >= 100); }\n      work Release { duration 100ms; }\n      Clamp => Release;\n    }\n  }\n}\n";

        /// <summary>The exported file's content, through artifact.export and artifact.get.</summary>
        internal static string Exported(string target, string name, string source = Source)
        {
            string root = Path.Combine(Path.GetTempPath(), "melronor-varguard-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            JsonObject Call(string op, JsonObject args) => state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

            var env = Call("melronor.artifact.export", new JsonObject { ["source"] = source, ["targets"] = new JsonArray(target) });
            Assert.True("OK" == env["status"]!.GetValue<string>(), env.ToJsonString());
            var got = Call("melronor.artifact.get", new JsonObject { ["name"] = name, ["sourceSha256"] = env["result"]!["sourceSha256"]!.GetValue<string>() });
            return got["result"]!["content"]!.GetValue<string>();
        }

        [Fact]
        public void V2StarterExportsWithItsVariableGuardInTheRungs()
        {
            Assert.Contains("<variable>VAR_Press_Auto</variable>", Exported("codesys", "codesys"));
        }

        [Fact]
        public void V2StarterExportsToStWithItsVariableGuardOnTheStart()
        {
            string st = Exported("st", "StConditions.st");
            Assert.Contains("W_Clamp_WHEN_OK := (VAR_Press_Auto AND (VAR_Press_Count < 100));", st);
            Assert.Contains("(W_Clamp_WHEN_OK AND W_Clamp_WHILE_OK)", st);
        }
    }
}
