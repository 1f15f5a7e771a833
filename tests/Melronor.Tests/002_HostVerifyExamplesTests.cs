using System.IO;
using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// verify.run passes the project's shipped examples: the fractal and robot cells
    /// (their device flows re-armed by &lt;|&gt;, the ST compared on its PLC cut, a work outlasting
    /// its calls not timed out) and the examples with `action pulse` (the IR output pulses as the
    /// ST output does).
    /// </summary>
    public class HostVerifyExamplesTests
    {
        private static JsonObject Verify(string example) =>
            Ok(Call(NewState(), "melronor.verify.run", new JsonObject
            {
                ["source"] = File.ReadAllText(Path.Combine(HostDataTests.ProjectRoot, "examples", example)),
                ["fields"] = new JsonArray("evidenceStatus", "traceSummary"),
            }));

        [Fact]
        public void CallCellExamplesVerify()
        {
            JsonObject fractal = Verify(Path.Combine("st-expression", "fractal-cell-v2.ds2"));
            Assert.Equal("VERIFIED_PASS", fractal["evidenceStatus"]!.GetValue<string>());
            Assert.Equal(1, fractal["traceSummary"]!["workNormalCompletions"]!["Line.Main.Index"]!.GetValue<int>());
            Assert.Equal("VERIFIED_PASS", Verify(Path.Combine("st-expression", "robot-assembly-cell-v2.ds2"))["evidenceStatus"]!.GetValue<string>());
        }

        [Fact]
        public void PulseActionExampleVerifies()
        {
            Assert.Equal("VERIFIED_PASS", Verify("핵심단어.ds2")["evidenceStatus"]!.GetValue<string>());
        }

        // A v1 token guard (`skip when token.번호 > 10`) of a product no api names: the ST is
        // generated with the token field bound, as the IR's guard inputs have it.
        [Fact]
        public void FullWordExampleVerifies()
        {
            Assert.Equal("VERIFIED_PASS", Verify("풀단어.ds2")["evidenceStatus"]!.GetValue<string>());
        }
    }
}
