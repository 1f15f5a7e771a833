using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 014: the vendor user-FB lowering resolves a `when` that names a variable (the v2
    /// starter) through the symbol table it builds from the IR, as melronor.artifact.export runs it.
    /// </summary>
    public class CodegenVariableGuardTests
    {
        // The guard of the v2 starter (examples/st-expression/st-conditions-v2.ds2).
        const string Source =
            "ds2 v2;\nproject StConditions {\n  active Press;\n  system Press {\n    variable Auto: bool = true;\n    variable Count: int32 = 0;\n" +
            "    flow Main {\n      work Clamp { duration 100ms; when Auto AND NOT (Count >= 100); }\n      work Release { duration 100ms; }\n      Clamp => Release;\n    }\n  }\n}\n";

        [Fact]
        public void V2StarterExportsWithItsVariableGuardInTheRungs()
        {
            string root = Path.Combine(Path.GetTempPath(), "melronor-varguard-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            JsonObject Call(string op, JsonObject args) => state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t-" + op, false, false);

            var env = Call("melronor.artifact.export", new JsonObject { ["source"] = Source, ["targets"] = new JsonArray("codesys") });
            Assert.True("OK" == env["status"]!.GetValue<string>(), env.ToJsonString());
            var got = Call("melronor.artifact.get", new JsonObject { ["name"] = "codesys", ["sourceSha256"] = env["result"]!["sourceSha256"]!.GetValue<string>() });
            Assert.Contains("<variable>VAR_Press_Auto</variable>", got["result"]!["content"]!.GetValue<string>());
        }
    }
}
