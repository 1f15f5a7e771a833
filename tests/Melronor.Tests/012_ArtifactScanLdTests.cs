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

        // ---- Vendor ladder runners (016 vendor SILS) ----

        const string TiaLad =
            "<Document><SW.Blocks.FB ID=\"0\"><AttributeList><Interface><Sections><Section Name=\"Input\"/><Section Name=\"Output\"/><Section Name=\"Static\"/></Sections></Interface>" +
            "<Name>FB_MELRONOR_MAIN</Name></AttributeList><ObjectList><SW.Blocks.CompileUnit ID=\"1\"><AttributeList><NetworkSource>" +
            "<FlgNet xmlns=\"http://www.siemens.com/automation/Openness/SW/NetworkSource/FlgNet/v4\"><Parts>" +
            "<Access Scope=\"GlobalVariable\" UId=\"21\"><Symbol><Component Name=\"IO_I_A\"/></Symbol></Access>" +
            "<Access Scope=\"GlobalVariable\" UId=\"22\"><Symbol><Component Name=\"DB_DS2_STATE\"/><Component Name=\"OUT\"/></Symbol></Access>" +
            "<Part Name=\"Contact\" UId=\"23\"NEG/><Part Name=\"Coil\" UId=\"24\"/></Parts><Wires>" +
            "<Wire UId=\"25\"><Powerrail/><NameCon UId=\"23\" Name=\"in\"/></Wire>" +
            "<Wire UId=\"26\"><IdentCon UId=\"21\"/><NameCon UId=\"23\" Name=\"operand\"/></Wire>" +
            "<Wire UId=\"27\"><NameCon UId=\"23\" Name=\"out\"/><NameCon UId=\"24\" Name=\"in\"/></Wire>" +
            "<Wire UId=\"28\"><IdentCon UId=\"22\"/><NameCon UId=\"24\" Name=\"operand\"/></Wire>" +
            "</Wires></FlgNet></NetworkSource></AttributeList></SW.Blocks.CompileUnit></ObjectList></SW.Blocks.FB></Document>";

        const string TiaDb =
            "<Document><SW.Blocks.GlobalDB ID=\"0\"><AttributeList><Interface><Sections><Section Name=\"Static\">" +
            "<Member Name=\"OUT\" Datatype=\"Bool\"><StartValue>FALSE</StartValue></Member></Section></Sections></Interface>" +
            "<Name>DB_DS2_STATE</Name></AttributeList></SW.Blocks.GlobalDB></Document>";

        const string TiaTags =
            "<Document><SW.Tags.PlcTagTable ID=\"0\"><ObjectList><SW.Tags.PlcTag ID=\"1\"><AttributeList><DataTypeName>Bool</DataTypeName>" +
            "<LogicalAddress>%I0.0</LogicalAddress><Name>IO_I_A</Name></AttributeList></SW.Tags.PlcTag></ObjectList></SW.Tags.PlcTagTable></Document>";

        static FSharpMap<string, ScalarValue> Bools(params (string, bool)[] xs) =>
            MapModule.OfList(ListModule.OfSeq(Array.ConvertAll(xs, x => Tuple.Create(x.Item1, ScalarValue.NewBooleanValue(x.Item2)))));

        static FSharpMap<string, ScalarValue> Scan(IArtifactScanRunner r, FSharpMap<string, ScalarValue> inputs)
        {
            r.SetInputs(inputs);
            return r.CommitPreparedScan(r.PrepareScan());
        }

        [Fact]
        public void TiaContactDrivesCoilIntoTheGlobalDb()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createTiaFlgNet(TiaLad.Replace("NEG", ""), TiaDb, TiaTags);
            Assert.Equal("FB_MELRONOR_MAIN", r.ProgramName);
            Assert.Equal(ScalarValue.NewBooleanValue(true), Scan(r, Bools(("IO_I_A", true)))["OUT"]);
            Assert.Equal(ScalarValue.NewBooleanValue(false), Scan(r, Bools(("IO_I_A", false)))["OUT"]);
        }

        [Fact]
        public void TiaNegatedContactInvertsItsOperand()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createTiaFlgNet(TiaLad.Replace("NEG/>", "><Negated Name=\"operand\"/></Part>"), TiaDb, TiaTags);
            Assert.Equal(ScalarValue.NewBooleanValue(false), Scan(r, Bools(("IO_I_A", true)))["OUT"]);
            Assert.Equal(ScalarValue.NewBooleanValue(true), Scan(r, Bools(("IO_I_A", false)))["OUT"]);
        }

        [Fact]
        public void TiaDbMemberIsNotAnExternalInput()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createTiaFlgNet(TiaLad.Replace("NEG", ""), TiaDb, TiaTags);
            var ex = Assert.Throws<InvalidOperationException>(() => r.SetInputs(Bools(("OUT", true))));
            Assert.StartsWith("ARTIFACT_SCAN_INPUT_NOT_WRITABLE", ex.Message);
        }

        // A multi-instance call: FB_T copies its input IN to its output Q; the program calls
        // instance I1 with IN from IO_I_A and Q to OUT.
        const string TiaLadCall =
            "<Document><SW.Blocks.FB ID=\"0\"><AttributeList><Interface><Sections><Section Name=\"Input\"><Member Name=\"IN\" Datatype=\"Bool\"><StartValue>FALSE</StartValue></Member></Section>" +
            "<Section Name=\"Output\"><Member Name=\"Q\" Datatype=\"Bool\"><StartValue>FALSE</StartValue></Member></Section><Section Name=\"Static\"/></Sections></Interface>" +
            "<Name>FB_T</Name></AttributeList><ObjectList><SW.Blocks.CompileUnit ID=\"1\"><AttributeList><NetworkSource><FlgNet><Parts>" +
            "<Access Scope=\"LocalVariable\" UId=\"21\"><Symbol><Component Name=\"IN\"/></Symbol></Access>" +
            "<Access Scope=\"LocalVariable\" UId=\"22\"><Symbol><Component Name=\"Q\"/></Symbol></Access>" +
            "<Part Name=\"Contact\" UId=\"23\"/><Part Name=\"Coil\" UId=\"24\"/></Parts><Wires>" +
            "<Wire UId=\"25\"><Powerrail/><NameCon UId=\"23\" Name=\"in\"/></Wire>" +
            "<Wire UId=\"26\"><IdentCon UId=\"21\"/><NameCon UId=\"23\" Name=\"operand\"/></Wire>" +
            "<Wire UId=\"27\"><NameCon UId=\"23\" Name=\"out\"/><NameCon UId=\"24\" Name=\"in\"/></Wire>" +
            "<Wire UId=\"28\"><IdentCon UId=\"22\"/><NameCon UId=\"24\" Name=\"operand\"/></Wire>" +
            "</Wires></FlgNet></NetworkSource></AttributeList></SW.Blocks.CompileUnit></ObjectList></SW.Blocks.FB>" +
            "<SW.Blocks.FB ID=\"2\"><AttributeList><Interface><Sections><Section Name=\"Static\"><Member Name=\"I1\" Datatype=\"&quot;FB_T&quot;\"/></Section></Sections></Interface>" +
            "<Name>FB_MELRONOR_MAIN</Name></AttributeList><ObjectList><SW.Blocks.CompileUnit ID=\"3\"><AttributeList><NetworkSource><FlgNet><Parts>" +
            "<Access Scope=\"GlobalVariable\" UId=\"21\"><Symbol><Component Name=\"IO_I_A\"/></Symbol></Access>" +
            "<Access Scope=\"GlobalVariable\" UId=\"22\"><Symbol><Component Name=\"DB_DS2_STATE\"/><Component Name=\"OUT\"/></Symbol></Access>" +
            "<Call UId=\"23\"><CallInfo Name=\"FB_T\" BlockType=\"FB\"><Instance Scope=\"LocalVariable\" UId=\"24\"><Component Name=\"I1\"/></Instance></CallInfo></Call>" +
            "</Parts><Wires>" +
            "<Wire UId=\"25\"><Powerrail/><NameCon UId=\"23\" Name=\"en\"/></Wire>" +
            "<Wire UId=\"26\"><IdentCon UId=\"21\"/><NameCon UId=\"23\" Name=\"IN\"/></Wire>" +
            "<Wire UId=\"27\"><NameCon UId=\"23\" Name=\"Q\"/><IdentCon UId=\"22\"/></Wire>" +
            "</Wires></FlgNet></NetworkSource></AttributeList></SW.Blocks.CompileUnit></ObjectList></SW.Blocks.FB></Document>";

        [Fact]
        public void TiaMultiInstanceCallPassesInputsAndOutputs()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createTiaFlgNet(TiaLadCall, TiaDb, TiaTags);
            Assert.Equal("FB_MELRONOR_MAIN", r.ProgramName);
            Assert.Equal(ScalarValue.NewBooleanValue(true), Scan(r, Bools(("IO_I_A", true)))["OUT"]);
            Assert.Equal(ScalarValue.NewBooleanValue(false), Scan(r, Bools(("IO_I_A", false)))["OUT"]);
        }

        const string L5x =
            "<RSLogix5000Content><Controller Name=\"C\"><AddOnInstructionDefinitions/><Tags>" +
            "<Tag Name=\"IO_IN_A\" DataType=\"BOOL\"/><Tag Name=\"IO_IN_B\" DataType=\"BOOL\"/><Tag Name=\"OUT\" DataType=\"BOOL\"/>" +
            "<Tag Name=\"CNT\" DataType=\"DINT\"/><Tag Name=\"EDGE\" DataType=\"BOOL\"/></Tags>" +
            "<Programs><Program Name=\"P\" MainRoutineName=\"MainRoutine\"><Tags/><Routines><Routine Name=\"MainRoutine\" Type=\"RLL\"><RLLContent>" +
            "<Rung Number=\"0\"><Text>[XIC(IO_IN_A) ,XIC(IO_IN_B) ]OTE(OUT);</Text></Rung>" +
            "<Rung Number=\"1\"><Text>XIC(IO_IN_A)ONS(EDGE)ADD(CNT,1,CNT);</Text></Rung>" +
            "</RLLContent></Routine></Routines></Program></Programs></Controller></RSLogix5000Content>";

        [Fact]
        public void RockwellBranchOrsAndOneShotCountsOnlyTheRisingEdge()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createRockwellL5x(L5x);
            FSharpMap<string, ScalarValue> s1 = Scan(r, Bools(("IO_IN_A", false), ("IO_IN_B", true)));
            Assert.Equal(ScalarValue.NewBooleanValue(true), s1["OUT"]);
            Scan(r, Bools(("IO_IN_A", true), ("IO_IN_B", false)));
            FSharpMap<string, ScalarValue> s3 = Scan(r, Bools(("IO_IN_A", true), ("IO_IN_B", false)));
            Assert.Equal(ScalarValue.NewIntegerValue(1), s3["CNT"]);
            Assert.Equal(ScalarValue.NewBooleanValue(false), Scan(r, Bools(("IO_IN_A", false), ("IO_IN_B", false)))["OUT"]);
        }

        [Fact]
        public void RockwellUnknownInstructionFaultsTheScan()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createRockwellL5x(L5x.Replace("OTE(OUT)", "ZZZ(OUT)"));
            PreparedArtifactScan prep = r.PrepareScan();
            Assert.NotNull(prep.Trace.FaultOpt);
            Assert.Equal(r.ReadState(), prep.CandidateState);
        }

        // XGI 2D ladder: A (row 0) and B (row 1) in parallel, joined by a vertical link at column 0,
        // wired along row 0 to the coil in column 31.
        static string Xgwx()
        {
            var rung = new System.Text.StringBuilder();
            rung.Append("<Element ElementType=\"6\" Coordinate=\"1\">IO_I_A</Element>");
            rung.Append("<Element ElementType=\"6\" Coordinate=\"1025\">IO_I_B</Element>");
            rung.Append("<Element ElementType=\"0\" Coordinate=\"3\"></Element>");
            for (int c = 1; c <= 30; c++) rung.Append("<Element ElementType=\"1\" Coordinate=\"" + (c * 3 + 1) + "\"></Element>");
            rung.Append("<Element ElementType=\"14\" Coordinate=\"94\">OUT</Element>");
            return "<Project><Configurations><Configuration><GlobalVariables>" +
                "<Symbol Kind=\"VAR_GLOBAL\" Name=\"IO_I_A\" Type=\"BOOL\" Address=\"%IX0.0.0\" InitValue=\"\"/>" +
                "<Symbol Kind=\"VAR_GLOBAL\" Name=\"IO_I_B\" Type=\"BOOL\" Address=\"%IX0.0.1\" InitValue=\"\"/>" +
                "<Symbol Kind=\"VAR_GLOBAL\" Name=\"OUT\" Type=\"BOOL\" Address=\"\" InitValue=\"FALSE\"/>" +
                "</GlobalVariables><POUs><Programs><Program Name=\"MAIN\"><LocalVariables/><LDRoutine><Rung>" + rung +
                "</Rung></LDRoutine></Program></Programs></POUs></Configuration></Configurations></Project>";
        }

        [Fact]
        public void XgiParallelContactsJoinAtTheVerticalLink()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createXgiXgwx(Xgwx());
            Assert.Equal(ScalarValue.NewBooleanValue(true), Scan(r, Bools(("IO_I_A", false), ("IO_I_B", true)))["OUT"]);
            Assert.Equal(ScalarValue.NewBooleanValue(false), Scan(r, Bools(("IO_I_A", false), ("IO_I_B", false)))["OUT"]);
        }

        [Fact]
        public void XgiMissingWireCutsThePower()
        {
            IArtifactScanRunner r = ArtifactScanVendor.createXgiXgwx(Xgwx().Replace("<Element ElementType=\"1\" Coordinate=\"16\"></Element>", ""));
            Assert.Equal(ScalarValue.NewBooleanValue(false), Scan(r, Bools(("IO_I_A", true), ("IO_I_B", true)))["OUT"]);
        }
    }
}
