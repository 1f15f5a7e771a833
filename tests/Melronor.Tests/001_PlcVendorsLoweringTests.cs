using System.Text.Json.Nodes;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 001 with the vendor user-FB lowering of part 014, as melronor.artifact.export runs it:
    /// a work an edge starts gets its start after its predecessor, a work with a duration
    /// completes after a timer over that duration, a call is done only after its callee has run
    /// for it, and a call grant waits for the callee's mutex peer.
    /// A call's output follows the call's hold of its callee, its sensor completes the
    /// callee, a started work resets its mutex peers, and two bits of one byte bind apart.
    /// </summary>
    public class PlcVendorsLoweringTests
    {
        const string Source =
            "ds2 v2;\nproject Seq3 {\n  active Cell;\n  system Cell {\n    flow Main {\n      work Alpha { duration 20ms; }\n" +
            "      work Bravo { duration 30ms; }\n      work Charlie { duration 40ms; }\n      Alpha => Bravo => Charlie;\n    }\n  }\n}\n";

        const string ValveSource =
            "ds2 v2;\nproject ValveCell {\n  active Cell;\n  system Cell {\n    flow Main {\n      work Fill { Valve.Open; }\n      work Stir { duration 45ms; }\n" +
            "      work Drain { Valve.Close; }\n      Fill => Stir => Drain;\n    }\n  }\n  system Valve {\n    flow Flow {\n      work Open;\n      work Close finished;\n" +
            "      Open <|> Close;\n    }\n    api Open = Flow.Open;\n    api Close = Flow.Close;\n  }\n}\n";

        // Two calls of one device's mutex peers, each with its own output and sensor.
        const string GateSource =
            "ds2 v2;\nproject GateCell {\n  active Cell;\n  system Cell {\n    flow Main {\n      work Begin;\n" +
            "      work LiftA { Gate.Raise { output bool at \"%QX0.2.0\" = true; input bool at \"%IX0.1.0\" == true; } }\n" +
            "      work Drop { Gate.Lower { output bool at \"%QX0.2.1\" = true; input bool at \"%IX0.1.1\" == true; } }\n      Begin => (LiftA, Drop);\n    }\n  }\n" +
            "  system Gate {\n    flow Motion {\n      work Raise;\n      work Lower;\n      Raise <|> Lower;\n    }\n    api Raise = Motion.Raise;\n    api Lower = Motion.Lower;\n  }\n}\n";

        /// <summary>The exported vendor file's content, through artifact.export and artifact.get.</summary>
        static string Exported(string target, string source = Source) => CodegenVariableGuardTests.Exported(target, target, source);

        [Fact]
        public void EdgeStartsItsTargetOnceThePredecessorHasFinished()
        {
            string l5x = Exported("l5x");
            Assert.Contains("XIC(W_Alpha_FINISH_SNAP)XIO(E_0_CONSUMED_0)XIO(W_Bravo_GOING_SNAP)XIO(W_Bravo_FINISH_SNAP)", l5x);
            Assert.Contains("XIC(E_1_FIRE)OTE(W_Charlie_START);", l5x);
            Assert.Contains("[XIC(W_Bravo_START)XIC(SYS_ALWAYS_ON) ,XIO(W_Bravo_START)XIC(W_Bravo_GOING) ]OTE(W_Bravo_GOING);", l5x);
        }

        [Fact]
        public void ApiCommandWorkStartsOnItsInboundCommand()
        {
            string l5x = Exported("l5x", Source.Replace("    }\n  }\n}\n", "    }\n    api Run { command Main.Alpha; observe Main.Charlie; }\n  }\n}\n"));
            Assert.Matches(@"XIC\(API_Cell_Run_CMD_IN\)XIO\(W_Alpha_GOING_SNAP\)[^;]*OTE\(W_Alpha_START\);", l5x);
        }

        [Fact]
        public void WorkWithDurationCompletesWhenItsTimerRunsOut()
        {
            string l5x = Exported("l5x");
            Assert.Contains("XIC(W_Bravo_GOING_SNAP)ADD(W_Bravo_ELAPSED_MS,10,W_Bravo_ELAPSED_MS);", l5x);
            Assert.Contains("GEQ(W_Bravo_ELAPSED_MS,30)OTE(W_Bravo_TIME_UP);", l5x);
            Assert.Contains("XIC(W_Bravo_GOING_SNAP)XIC(W_Bravo_TIME_UP)OTE(W_Bravo_COMPLETE);", l5x);
        }

        [Fact]
        public void CallToAWorkThatStartsFinishedIsDoneOnlyOnceItHasRunAgain()
        {
            string l5x = Exported("l5x", ValveSource);
            Assert.Contains("[XIC(C_Cell_Main_Drain_0_DONE)XIC(W_Cell_Main_Drain_GOING_SNAP) ,XIC(C_Cell_Main_Drain_0_ACTIVE)XIO(C_Cell_Main_Drain_0_GRANT)XIC(W_Valve_Flow_Close_FINISH_SNAP) ]OTE(C_Cell_Main_Drain_0_DONE);", l5x);
        }

        [Fact]
        public void CallOutputIsDrivenWhileTheCallHoldsItsCallee()
        {
            string l5x = Exported("l5x", GateSource);
            Assert.Contains("XIC(W_Cell_Main_Drop_GOING)XIC(CALL_C_Cell_Main_Drop_0_OUT_HOLD)XIO(HMI_PB_ESTOP)OTE(OUT_QX0_2_1);", l5x);
            Assert.Contains("[XIC(W_Gate_Motion_Lower_GOING) ,XIC(W_Gate_Motion_Lower_START) ] ,XIC(CALL_C_Cell_Main_Drop_0_OUT_HOLD)XIC(W_Gate_Motion_Lower_GOING)", l5x);
        }

        [Fact]
        public void CalledWorkCompletesOnTheSensorOfItsCall()
        {
            string l5x = Exported("l5x", GateSource);
            Assert.Contains("XIC(W_Gate_Motion_Raise_GOING_SNAP)XIC(C_Cell_Main_LiftA_0_ACTIVE)XIC(SAMPLE_VALID_IN_IX0_1_0)XIC(IN_IX0_1_0)OTE(W_Gate_Motion_Raise_COMPLETE);", l5x);
            Assert.Contains("XIC(IO_V_IN_IX0_1_0)OTE(SAMPLE_VALID_IN_IX0_1_0);", l5x);
        }

        [Fact]
        public void CodesysBindsTwoBitsOfOneByteToTwoAddresses()
        {
            string xml = CodegenVariableGuardTests.Exported("codesys", "codesys", GateSource);
            Assert.Contains("<variable name=\"IN_IX0_1_0\" address=\"%IX72.0\">", xml);
            Assert.Contains("<variable name=\"IN_IX0_1_1\" address=\"%IX72.1\">", xml);
        }

        [Fact]
        public void StartedWorkResetsItsMutexPeerAndOneCallerIsGrantedAScan()
        {
            string l5x = Exported("l5x", GateSource.Replace("      Begin => (LiftA, Drop);", "      work LiftB { Gate.Raise; }\n      Begin => (LiftA, LiftB, Drop);"));
            Assert.Contains("[XIC(C_Cell_Main_Drop_0_GRANT)XIO(SYS_ALWAYS_ON) ,XIO(C_Cell_Main_Drop_0_GRANT)XIC(W_Gate_Motion_Raise_FINISH) ]OTE(W_Gate_Motion_Raise_FINISH);", l5x);
            Assert.Contains("XIO(C_Cell_Main_LiftA_0_GRANT)XIC(C_Cell_Main_LiftB_0_REQ)XIO(W_Gate_Motion_Raise_GOING_SNAP)XIO(W_Gate_Motion_Raise_FINISH_SNAP)", l5x);
        }

        [Fact]
        public void CallGrantWaitsForItsMutexPeer()
        {
            string l5x = Exported("l5x", ValveSource);
            Assert.Contains("XIO(W_Valve_Flow_Open_GOING_SNAP)XIO(C_Cell_Main_Fill_0_GRANT)OTE(C_Cell_Main_Drain_0_GRANT);", l5x);
        }
    }
}
