using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// A later token write in one work reads the fields the writes
    /// before it left, in the IR as in the verification ST, the RT and the PLC program.
    /// </summary>
    [Collection("RtMeasurement")]
    public class RuntimeTokenSequenceTests
    {
        [Fact]
        public void ALaterWriteReadsTheFieldsAnEarlierWriteLeft()
        {
            string source = "ds2 v2;\nproject P { active Main; product Sheet { int32 w = 3; int32 h = 4; int32 s = 0; } system Main { flow F { work Calc { duration 10ms; token.w = 5; token.h = 6; token.s = token.w + token.h; } work Check { duration 10ms; when token.s = 11; } Calc => Check => exit; } api Make { command F.Calc; observe F.Check; product Sheet; } } }";
            JsonObject run = Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["rtScans"] = 200 }));
            Assert.Equal(("VERIFIED_PASS", "PASS"), (run["evidenceStatus"]!.GetValue<string>(), run["rtZeroAllocGate"]!["rtShadowStatus"]!.GetValue<string>()));
        }
    }
}
