using Melronor.Export.Abstractions;
using Melronor.Export.CadTwinMedia;
using Microsoft.FSharp.Core;
using System.Text.Json.Nodes;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>Part 017 (Core): the cycle time of the sealed metadata, as the SOP (009) reads it.</summary>
    public class CoreSopCycleTimeTests
    {
        private const string TwoFlows =
            "ds2 v1;\nproject TwoFlows {\n  system Line active {\n    flow Feed {\n" +
            "      work Load { duration 100ms; }\n      work Press { duration 200ms; }\n      work Eject { duration 100ms; }\n      work Stack { duration 50ms; }\n" +
            "      Load => Press => Eject => Stack;\n    }\n    flow Wash {\n" +
            "      work Rinse { duration 150ms; }\n      work Dry { duration 150ms; }\n      Rinse => Dry;\n    }\n  }\n}\n";

        // The flows run side by side: the critical path is Feed (450 ms), one 10 ms scan hop a Work.
        [Fact]
        public void Sop_cycle_time_is_the_scan_quantized_critical_path()
        {
            var built = SnapshotBuilder.build(new SnapshotBuilder.SnapshotInput(TwoFlows, FSharpOption<string>.Some("sop"), 10, "", "", FSharpOption<JsonObject>.None));
            var ct = AssemblySopEmitter.cycleTimes(built.ResultValue);
            Assert.Equal(450, ct.Item1);
            Assert.Equal(490, ct.Item2);
            Assert.Equal(40, ct.Item3);
        }

        // As the timing report: Pick lasts as its Call (150 ms); one scan hop for Pick, two for the Call.
        [Fact]
        public void Sop_cycle_time_counts_a_Works_Call_chain()
        {
            const string calls = "ds2 v2;\nproject Calls {\n  active Line;\n  system Line {\n    flow Main {\n      work Pick { Robot.Grip; duration 100ms; }\n    }\n  }\n" +
                "  system Robot {\n    flow Main {\n      work GripW { duration 150ms; }\n    }\n    api Grip = Main.GripW;\n  }\n}\n";
            var built = SnapshotBuilder.build(new SnapshotBuilder.SnapshotInput(calls, FSharpOption<string>.Some("sop"), 10, "", "", FSharpOption<JsonObject>.None));
            var ct = AssemblySopEmitter.cycleTimes(built.ResultValue);
            Assert.Equal(150, ct.Item1);
            Assert.Equal(180, ct.Item2);
        }
    }
}
