using System;
using System.Collections.Generic;
using System.Text;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia;

public static partial class TiaUserFbEmitter
{
    /// <summary>
    /// Builds the LAD networks (FlgNet v4) of one block. Every Emit… call makes one compile unit;
    /// the parts, accesses and wires of that network are collected through the four callbacks
    /// handed to the network helpers (allocUid, addAccess, addPart, addWire). UIds come from one
    /// counter of the builder; comments added with AddComment go to the next network.
    /// </summary>
    internal sealed class FlgNetRoutineBuilder
    {
        internal readonly bool isLocalBlock;

        internal readonly string alwaysOnSym;

        internal readonly FSharpFunc<string, TiaStorageKind> resolveStorage;

        internal readonly List<CompileUnitSpec> units = new List<CompileUnitSpec>();

        internal readonly List<string> pendingComments = new List<string>();

        internal int nextUid = 21;

        private readonly List<string> parts = new List<string>();

        private readonly List<Tuple<NetSource, NetSink>> wires = new List<Tuple<NetSource, NetSink>>();

        internal FlgNetRoutineBuilder(bool isLocalBlock, string alwaysOnSym, FSharpFunc<string, TiaStorageKind> resolveStorage)
        {
            this.isLocalBlock = isLocalBlock;
            this.alwaysOnSym = alwaysOnSym;
            this.resolveStorage = resolveStorage;
        }

        internal void AddComment(string text) => pendingComments.Add(text);

        /// <summary>Series contacts from the power rail; TRUE/FALSE go through the always-on symbol.</summary>
        internal NetSource emitEnableChain(FSharpFunc<Unit, int> allocUid, FSharpFunc<string, FSharpFunc<string, int>> addAccess, FSharpFunc<string, Unit> addPart, FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>> addWire, FSharpList<Tuple<bool, string>> enableContacts)
        {
            NetSource src = NetSource.PowerrailSrc;
            foreach (var ch in enableContacts)
                src = WireBoolTreeToNet(this, allocUid, addAccess, addPart, addWire, src, VendorBoolTree.NewVBAtom(ch.Item1, ch.Item2));
            return src;
        }

        internal void EmitBoolTreeCoil(VendorBoolTree tree, string coilSym) =>
            emitNetwork(coilSym, new BoolTreeCoilPopulator(this, tree, coilSym));

        internal void EmitSysFunc1(FSharpList<Tuple<bool, string>> enableContacts, string fnName, string inDt, string inVal, string outDt, string outSym) =>
            emitNetwork(fnName + " " + outSym, new MoveBlockEmitter(this, enableContacts, inDt, inVal, outDt, outSym));

        internal void EmitSysFunc2(FSharpList<Tuple<bool, string>> enableContacts, string fnName, string inDt, string in1, string in2, string outDt, string outSym) =>
            emitNetwork(fnName + " " + outSym, new CompareBlockEmitter(this, enableContacts, fnName, inDt, in1, in2, outDt, outSym));

        /// <summary>Multi-instance call of a user FB: power rail to EN, inputs from their accesses, bound outputs to theirs.</summary>
        internal void EmitUserFbCall(VendorUserFbSpec spec, string instName, string comment, FSharpList<Tuple<string, string>> inBindings, FSharpList<Tuple<string, FSharpOption<string>>> outBindings)
        {
            if (!string.IsNullOrEmpty(comment)) pendingComments.Add(comment);
            emitNetwork(spec.Name + " " + instName, FuncConvert.FromFunc<FSharpFunc<Unit, int>, FSharpFunc<string, FSharpFunc<string, int>>, FSharpFunc<string, Unit>, FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>>, Unit>((allocUid, addAccess, addPart, addWire) =>
            {
                var ins = ListModule.Map(new PinInitResolver(addAccess, MapModule.OfList(inBindings)), spec.Inputs);
                var outs = ListModule.Map(new PinOutputResolver(addAccess, MapModule.OfList(outBindings)), spec.Outputs);
                int callUid = allocUid.Invoke(null);
                int instUid = allocUid.Invoke(null);
                var call = new StringBuilder();
                call.Append("                <Call UId=\"" + callUid + "\">\n");
                call.Append("                  <CallInfo Name=\"" + VendorUserFbIr.xmlEscape(spec.Name) + "\" BlockType=\"FB\">\n");
                call.Append("                    <Instance Scope=\"LocalVariable\" UId=\"" + instUid + "\">\n");
                call.Append("                      <Component Name=\"" + VendorUserFbIr.xmlEscape(instName) + "\"/>\n");
                call.Append("                    </Instance>\n");
                foreach (var p in spec.Inputs)
                    call.Append("                    <Parameter Name=\"" + VendorUserFbIr.xmlEscape(p.Name) + "\" Section=\"Input\" Type=\"" + tiaTypeName(p.DataType) + "\"/>\n");
                foreach (var p in spec.Outputs)
                    call.Append("                    <Parameter Name=\"" + VendorUserFbIr.xmlEscape(p.Name) + "\" Section=\"Output\" Type=\"" + tiaTypeName(p.DataType) + "\"/>\n");
                call.Append("                  </CallInfo>\n");
                call.Append("                </Call>");
                addPart.Invoke(call.ToString());
                FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, NetSource.PowerrailSrc, NetSink.NewPinSink(callUid, "en"));
                foreach (var pin in ins)
                    FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, NetSource.NewIdentSrc(pin.Item2), NetSink.NewPinSink(callUid, pin.Item1.Name));
                foreach (var pin in outs)
                    if (pin.Item2 != null)
                        FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, NetSource.NewPinSrc(callUid, pin.Item1.Name), NetSink.NewIdentSink(pin.Item2.Value));
                return FSharpFunc<NetSource, NetSink>.InvokeFast(addWire, NetSource.NewPinSrc(callUid, "eno"), NetSink.OpenSink);
            }));
        }

        /// <summary>
        /// An operand: a literal becomes a constant, any other name a variable. In a user FB every
        /// variable is local; in the main FB the storage kind picks the PLC tag or the data block.
        /// </summary>
        private int addAccess(string sym, string dt)
        {
            int uid = nextUid++;
            string head = "                <Access Scope=\"";
            string value = string.IsNullOrWhiteSpace(sym)
                ? (string.Equals(dt, "BOOL") ? "FALSE" : (string.Equals(dt, "REAL") ? "0.0" : "0"))
                : sym.Trim();
            if (VendorUserFbIr.isLiteralToken(value))
            {
                bool typed = value.IndexOf('#') > 0;
                parts.Add(head + (typed ? "TypedConstant" : "LiteralConstant") + "\" UId=\"" + uid + "\">\n"
                    + "                  <Constant>\n"
                    + (typed ? "" : "                    <ConstantType>" + tiaTypeName(dt) + "</ConstantType>\n")
                    + "                    <ConstantValue>" + VendorUserFbIr.xmlEscape(value) + "</ConstantValue>\n"
                    + "                  </Constant>\n"
                    + "                </Access>");
                return uid;
            }
            var components = new List<string>();
            string scope = "LocalVariable";
            if (!isLocalBlock)
            {
                scope = "GlobalVariable";
                int tag = resolveStorage.Invoke(value).Tag;
                if (tag == 2) components.Add("DB_MELRONOR_HMI");
                else if (tag == 3) components.Add("DB_DS2_STATE");
            }
            components.AddRange(value.Split('.'));
            var sb = new StringBuilder();
            sb.Append(head + scope + "\" UId=\"" + uid + "\">\n");
            sb.Append("                  <Symbol>\n");
            foreach (var c in components)
                sb.Append("                    <Component Name=\"" + VendorUserFbIr.xmlEscape(c) + "\"/>\n");
            sb.Append("                  </Symbol>\n");
            sb.Append("                </Access>");
            parts.Add(sb.ToString());
            return uid;
        }

        /// <summary>
        /// Runs one network helper and adds its network as a compile unit. Wires that leave the
        /// same source are joined into one Wire, as the FlgNet schema wants one source per wire.
        /// </summary>
        private void emitNetwork(string title, FSharpFunc<FSharpFunc<Unit, int>, FSharpFunc<FSharpFunc<string, FSharpFunc<string, int>>, FSharpFunc<FSharpFunc<string, Unit>, FSharpFunc<FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>>, Unit>>>> populate)
        {
            parts.Clear();
            wires.Clear();
            var allocUid = FuncConvert.FromFunc<Unit, int>(_ => nextUid++);
            var addAccessF = FuncConvert.FromFunc<string, string, int>(addAccess);
            var addPart = FuncConvert.FromAction<string>(parts.Add);
            var addWire = FuncConvert.FromAction<NetSource, NetSink>((src, sink) => wires.Add(Tuple.Create(src, sink)));
            FSharpFunc<FSharpFunc<Unit, int>, FSharpFunc<string, FSharpFunc<string, int>>>.InvokeFast(populate, allocUid, addAccessF, addPart, addWire);

            var sources = new List<NetSource>();
            var sinksBySource = new Dictionary<NetSource, List<NetSink>>();
            foreach (var w in wires)
            {
                if (!sinksBySource.TryGetValue(w.Item1, out var sinks))
                {
                    sinks = new List<NetSink>();
                    sinksBySource[w.Item1] = sinks;
                    sources.Add(w.Item1);
                }
                sinks.Add(w.Item2);
            }
            var xml = new StringBuilder();
            xml.Append("            <FlgNet xmlns=\"http://www.siemens.com/automation/Openness/SW/NetworkSource/FlgNet/v4\">\n");
            xml.Append("              <Parts>\n");
            foreach (var p in parts) xml.Append(p).Append('\n');
            xml.Append("              </Parts>\n");
            xml.Append("              <Wires>\n");
            foreach (var src in sources)
            {
                xml.Append("                <Wire UId=\"" + (nextUid++) + "\">\n");
                xml.Append("                  " + (src.Tag == 0 ? "<Powerrail/>" : src.Tag == 1 ? "<IdentCon UId=\"" + src.identUid + "\"/>" : "<NameCon UId=\"" + src.partUid + "\" Name=\"" + src.portName + "\"/>") + "\n");
                foreach (var sink in sinksBySource[src])
                {
                    string con = sink is NetSink.PinSink pin ? "<NameCon UId=\"" + pin.partUid + "\" Name=\"" + VendorUserFbIr.xmlEscape(pin.portName) + "\"/>"
                        : sink is NetSink.IdentSink ident ? "<IdentCon UId=\"" + ident.identUid + "\"/>"
                        : "<OpenCon UId=\"" + (nextUid++) + "\"/>";
                    xml.Append("                  " + con + "\n");
                }
                xml.Append("                </Wire>\n");
            }
            xml.Append("              </Wires>\n");
            xml.Append("            </FlgNet>");
            string comment = string.Join("\n", pendingComments);
            pendingComments.Clear();
            units.Add(new CompileUnitSpec(title, comment, xml.ToString()));
        }
    }

    /// <summary>
    /// Appends one network as a SW.Blocks.CompileUnit with its comment and title texts. The unit
    /// and each text take the next IDs of the document-wide counter.
    /// </summary>
    internal static void emitXmlFlgNet(FSharpRef<int> objCounter, StringBuilder sb, CompileUnitSpec unit)
    {
        int NextId()
        {
            int id = objCounter.contents;
            objCounter.contents = id + 1;
            return id;
        }
        void Text(string compositionName, string text)
        {
            sb.Append("          <MultilingualText ID=\"" + NextId() + "\" CompositionName=\"" + compositionName + "\">\n");
            sb.Append("            <ObjectList>\n");
            sb.Append("              <MultilingualTextItem ID=\"" + NextId() + "\" CompositionName=\"Items\">\n");
            sb.Append("                <AttributeList>\n");
            sb.Append("                  <Culture>en-US</Culture>\n");
            sb.Append("                  <Text>" + VendorUserFbIr.xmlEscape(text ?? "") + "</Text>\n");
            sb.Append("                </AttributeList>\n");
            sb.Append("              </MultilingualTextItem>\n");
            sb.Append("            </ObjectList>\n");
            sb.Append("          </MultilingualText>\n");
        }
        sb.Append("      <SW.Blocks.CompileUnit ID=\"" + NextId() + "\" CompositionName=\"CompileUnits\">\n");
        sb.Append("        <AttributeList>\n");
        sb.Append("          <NetworkSource>\n");
        sb.Append(unit.FlgNetXml).Append('\n');
        sb.Append("          </NetworkSource>\n");
        sb.Append("          <ProgrammingLanguage>LAD</ProgrammingLanguage>\n");
        sb.Append("        </AttributeList>\n");
        sb.Append("        <ObjectList>\n");
        Text("Comment", unit.Comment);
        Text("Title", FlattenLineBreaks(unit.Title));
        sb.Append("        </ObjectList>\n");
        sb.Append("      </SW.Blocks.CompileUnit>\n");
    }
}
