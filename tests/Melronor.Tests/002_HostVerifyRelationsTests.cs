using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// verify.run passes a source with two relations from one source (the IR claims the
    /// source for one transfer a scan, as the ST and the RT, and the RT ties them by EdgeIndex)
    /// and a device's work that calls another device (the PLC cut's stub takes the scan its nested
    /// call finishes in), and a stall names only the works of the round that have not finished in
    /// it; each through the host's dispatch.
    /// </summary>
    public class HostVerifyRelationsTests
    {
        private static JsonObject Verify(string source, JsonObject args = null)
        {
            args ??= new JsonObject();
            args["source"] = "ds2 v2; " + source;
            return Ok(Call(NewState(), "melronor.verify.run", args));
        }

        [Theory]
        [InlineData("work Start { duration 10ms; } work Red { duration 30ms; } work Green { duration 20ms; } Start => Red; Start => Green;")]
        // The RT ties the relations of one source by EdgeIndex, as the ST and the IR.
        [InlineData("work Feed { duration 10ms; } work Left { duration 10ms; } work Mid { duration 20ms; } work Right { duration 30ms; } Feed => Left; Feed => Mid; Feed => Right;")]
        public void TwoRelationsFromOneSourceVerify(string flow)
        {
            JsonObject r = Verify("project P { active S; system S { flow Main { " + flow + " } } }", new JsonObject { ["rtScans"] = 60 });
            Assert.Equal("VERIFIED_PASS", r["evidenceStatus"]!.GetValue<string>());
        }

        [Fact]
        public void ADevicesWorkThatCallsAnotherDeviceVerifies()
        {
            JsonObject r = Verify("project P { active Ctl; system Ctl { flow Main { work Go { Arm.Pick; } work Rest { duration 10ms; } Go => Rest; } } system Arm { flow A { work PickW { Vac.On; } work DropW { duration 10ms; } PickW <|> DropW; } api Pick = A.PickW; api Drop = A.DropW; } system Vac { flow V { work OnW { duration 10ms; } work OffW { duration 10ms; } OnW <|> OffW; } api On = V.OnW; api Off = V.OffW; } }", new JsonObject { ["rtScans"] = 60 });
            Assert.Equal("VERIFIED_PASS", r["evidenceStatus"]!.GetValue<string>());
        }

        [Fact]
        public void AStallNamesOnlyTheWorksNotFinishedInTheRound()
        {
            JsonObject a = Verify("project P { active S; system S { variable Ok: bool = false; flow Main { work S1 { duration 10ms; } work S2 { duration 10ms; } work S3 { duration 10ms; } work S4 { duration 10ms; } work S5 { duration 10ms; when variable.Ok; } S1 => S2 => S3 => S4 => S5; } api Go { command Main.S1; observe Main.S5; } } }", new JsonObject { ["scans"] = 60 })["apiAdmission"]!.AsObject();
            Assert.Equal("WATCHDOG_EXCEEDED: S5", a["stallReason"]!.GetValue<string>());
        }
    }
}
