using System;
using Melronor.ArtifactScan;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 012: the LD (PLCopen TC6 XML) artifact-scan runner that SilsArtifactClosedLoop and
    /// SilsArtifactExternalIec drive through IArtifactScanRunner.
    /// </summary>
    public class ArtifactScanLdTests
    {
        const string Ns = "http://www.plcopen.org/xml/tc6_0201";

        // Net 1: IO_I_A -| |- rising edge -(S) LATCH ; Net 2: IO_I_A -|/|- ( ) OFF
        static string Xml(string contactEdge) =>
            "<project xmlns=\"" + Ns + "\"><types><pous>" +
            "<pou name=\"MAIN\" pouType=\"program\"><interface>" +
            "<inputVars><variable name=\"IO_I_A\"><type><BOOL/></type></variable></inputVars>" +
            "<localVars><variable name=\"LATCH\"><type><BOOL/></type></variable>" +
            "<variable name=\"OFF\"><type><BOOL/></type></variable></localVars>" +
            "</interface><body><LD>" +
            "<leftPowerRail localId=\"1\"/>" +
            "<contact localId=\"2\" negated=\"false\" edge=\"" + contactEdge + "\"><connectionPointIn><connection refLocalId=\"1\"/></connectionPointIn><variable>IO_I_A</variable></contact>" +
            "<coil localId=\"3\" negated=\"false\" storage=\"set\"><connectionPointIn><connection refLocalId=\"2\"/></connectionPointIn><variable>LATCH</variable></coil>" +
            "<leftPowerRail localId=\"10\"/>" +
            "<coil localId=\"12\" negated=\"false\"><connectionPointIn><connection refLocalId=\"11\"/></connectionPointIn><variable>OFF</variable></coil>" +
            "<contact localId=\"11\" negated=\"true\"><connectionPointIn><connection refLocalId=\"10\"/></connectionPointIn><variable>IO_I_A</variable></contact>" +
            "</LD></body></pou></pous></types>" +
            "<instances><configurations><configuration name=\"C\"><resource name=\"R\"><task name=\"T\">" +
            "<pouInstance name=\"INST_MAIN\" typeName=\"MAIN\"/></task></resource></configuration></configurations></instances></project>";

        static FSharpMap<string, ScalarValue> Inputs(bool a) =>
            MapModule.OfList(ListModule.OfSeq(new[] { Tuple.Create("IO_I_A", ScalarValue.NewBooleanValue(a)) }));

        [Fact]
        public void ScanRunsNetworksAndCommitsOnlyOnCommit()
        {
            IArtifactScanRunner r = new ArtifactScanLd.LdXmlScanRunner(Xml("none"));
            Assert.Equal("MAIN", r.ProgramName);
            r.SetInputs(Inputs(true));
            PreparedArtifactScan prep = r.PrepareScan();
            Assert.Equal(ScalarValue.NewBooleanValue(true), prep.CandidateState["LATCH"]);
            Assert.Equal(ScalarValue.NewBooleanValue(false), r.ReadState()["LATCH"]);
            FSharpMap<string, ScalarValue> state = r.CommitPreparedScan(prep);
            Assert.Equal(ScalarValue.NewBooleanValue(true), state["LATCH"]);
            // The coil listed before its contact still sees the contact's result (dependency order).
            Assert.Equal(ScalarValue.NewBooleanValue(false), state["OFF"]);
            // A set coil latches when its input drops.
            r.SetInputs(Inputs(false));
            state = r.CommitPreparedScan(r.PrepareScan());
            Assert.Equal(ScalarValue.NewBooleanValue(true), state["LATCH"]);
            Assert.Equal(ScalarValue.NewBooleanValue(true), state["OFF"]);
        }

        [Fact]
        public void RisingEdgeFiresOncePerEdge()
        {
            IArtifactScanRunner r = new ArtifactScanLd.LdXmlScanRunner(Xml("rising"));
            r.SetInputs(Inputs(true));
            Assert.Contains("LATCH", r.PrepareScan().Trace.WrittenSymbols);
            IArtifactScanRunner r2 = new ArtifactScanLd.LdXmlScanRunner(Xml("rising"));
            r2.SetInputs(Inputs(true));
            r2.CommitPreparedScan(r2.PrepareScan());
            // Edge memory was committed: the second scan with the input still TRUE writes no LATCH.
            Assert.DoesNotContain("LATCH", r2.PrepareScan().Trace.WrittenSymbols);
        }

        [Fact]
        public void InputsAreCheckedBeforeAnyWrite()
        {
            IArtifactScanRunner r = new ArtifactScanLd.LdXmlScanRunner(Xml("none"));
            var bad = MapModule.OfList(ListModule.OfSeq(new[] {
                Tuple.Create("IO_I_A", ScalarValue.NewBooleanValue(true)),
                Tuple.Create("LATCH", ScalarValue.NewBooleanValue(true)) }));
            var ex = Assert.Throws<InvalidOperationException>(() => r.SetInputs(bad));
            Assert.StartsWith("ARTIFACT_SCAN_INPUT_NOT_WRITABLE", ex.Message);
            Assert.Equal(ScalarValue.NewBooleanValue(false), r.ReadState()["IO_I_A"]);
            Assert.Throws<InvalidOperationException>(() => r.SetInputs(MapModule.OfList(ListModule.OfSeq(new[] { Tuple.Create("IO_I_A", ScalarValue.NewIntegerValue(1)) }))));
        }

        [Fact]
        public void UnknownContactVariableIsAFaultNotAThrow()
        {
            IArtifactScanRunner r = new ArtifactScanLd.LdXmlScanRunner(Xml("none").Replace("<variable>IO_I_A</variable></contact><coil localId=\"3\"", "<variable>NOPE</variable></contact><coil localId=\"3\""));
            PreparedArtifactScan prep = r.PrepareScan();
            Assert.NotNull(prep.Trace.FaultOpt);
            Assert.Equal(r.ReadState(), prep.CandidateState);
        }
    }
}
