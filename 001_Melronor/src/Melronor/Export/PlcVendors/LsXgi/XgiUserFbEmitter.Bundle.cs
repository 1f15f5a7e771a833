using System;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Export.Abstractions;

namespace Melronor.Export.PlcVendors.LsXgi;

// =============================================================================
// LS ELECTRIC XGI (XG5000) user-FB bundle.
//
// Deliverables:
//   (1) The XG5000 native project XML: global variables, one UserFunctionBlock per user FB with
//       its LD routine, and the main program (boot writes, then the main LD rungs) on a cyclic
//       task. Rungs are the <Rung>/<Element> cells of LdRoutineBuilder.
//   (2) The companion ST.
//   (3) The local variable TSV (the XG5000 variable grid paste format).
//   (4) The XP-Builder HMI tag CSV.
// A SHA-256 over all four artifacts is the content identity of the bundle.
// =============================================================================
public static partial class XgiUserFbEmitter
{
    internal partial class LdRoutineBuilder
    {
        internal LdRoutineBuilder()
        {
            rungs = new System.Collections.Generic.List<string>();
            cursorY = 0;
            logicRungs = 0;
        }

        /// <summary>
        /// Adds a one-row comment rung (element type 62 at column 0). It moves the cursor by one
        /// row and is not counted as a logic rung.
        /// </summary>
        internal void AddComment(string text)
        {
            int startY = cursorY;
            rungs.Add(XgiUserFbEmitter.renderRungTag(FSharpList<XmlElem>.Cons(new XmlElem(startY * 1024 + 1, 62, null, SanitizeInlineText(text)), FSharpList<XmlElem>.Empty)));
            cursorY = startY + 1;
        }
    }

    /// <summary>
    /// Renders one rung: the cells deduplicated and sorted by (coordinate, element type), each as
    /// an &lt;Element&gt; with its attribute block in Param (line breaks kept as &amp;#10;).
    /// </summary>
    internal static string renderRungTag(FSharpList<XmlElem> elems)
    {
        var cells = ListModule.SortBy(XmlElemCoordTypePairSelector.Instance, ListModule.DistinctBy(XmlElemCoordTypeSelector.Instance, elems));
        var sb = new StringBuilder();
        sb.Append("<Rung BlockMask=\"0\">\n");
        foreach (var e in cells)
        {
            string param = e.ParamOpt is null ? "" : $" Param=\"{VendorUserFbIr.xmlEscape(e.ParamOpt.Value).Replace("\n", "&#10;")}\"";
            sb.Append($"  <Element ElementType=\"{e.ElementType}\" Coordinate=\"{e.Coordinate}\"{param}>{VendorUserFbIr.xmlEscape(e.InnerText)}</Element>\n");
        }
        sb.Append("</Rung>");
        return sb.ToString();
    }

    /// <summary>
    /// Instance size of a user FB in bits: EN and ENO, then every input, output and internal at
    /// its XGI type size.
    /// </summary>
    internal static int computeUserFbBitSize(VendorUserFbSpec fb)
    {
        int bits = 2;
        foreach (var p in fb.Inputs) bits += xgiTypeBitSize(p.DataType);
        foreach (var p in fb.Outputs) bits += xgiTypeBitSize(p.DataType);
        foreach (var l in fb.Internals) bits += xgiTypeBitSize(l.DataType);
        return bits;
    }

    /// <summary>
    /// One Symbol element. User-FB variables carry the numeric kind the scan reader takes
    /// (3 input, 4 output, 1 internal or FB instance) and their declaration position as OrderIndex.
    /// </summary>
    internal static void AppendXgiSymbol(StringBuilder sb, string indent, string kind, string name, string dataType, string address, string initValue, string comment, int orderIndex = -1)
    {
        string order = orderIndex < 0 ? "" : $" OrderIndex=\"{orderIndex}\"";
        sb.Append($"{indent}<Symbol Kind=\"{kind}\" Name=\"{VendorUserFbIr.xmlEscape(name)}\" Type=\"{VendorUserFbIr.xmlEscape(dataType)}\" Address=\"{VendorUserFbIr.xmlEscape(address)}\" InitValue=\"{VendorUserFbIr.xmlEscape(initValue)}\" Comment=\"{VendorUserFbIr.xmlEscape(comment)}\"{order}/>\n");
    }

    internal static string tsvCell(string s) => (s ?? "").Replace("\t", " ").Replace("\r", " ").Replace("\n", " ");

    public static XgiUserFbBundle renderBundle(VendorUserFbProgram prog, string projectName)
    {
        string projName = string.IsNullOrWhiteSpace(projectName) ? prog.ProjectName : projectName;
        int period = prog.ScanPeriodMs > 1 ? prog.ScanPeriodMs : 1;
        string taskName = $"SCAN_{period}MS";

        // Calls resolve by FB name; the list position is the FB's INDEX in the box attributes.
        FSharpMap<string, VendorUserFbSpec> fbSpecMap = MapModule.OfList(ListModule.Map(FbNameSpecPairer.Instance, prog.UserFbs));
        FSharpMap<string, int> fbIndexMap = MapModule.OfList(ListModule.MapIndexed(FbNameIndexPairer.Instance, prog.UserFbs));
        FSharpMap<string, int> fbBitSizes = MapModule.OfList(ListModule.Map(FbNameBitSizePairer.Instance, prog.UserFbs));

        // "_ON" is the XGI always-on system flag that constant contacts read; it is declared first
        // and carries no address of its own.
        var sysOn = new VendorGlobalSym("_ON", "BOOL", VendorAddressBinding.UnboundInternal, "TRUE", "XGI Always-On System Flag", false, "RO", "SYSTEM", false);
        FSharpList<VendorGlobalSym> allGlobals = FSharpList<VendorGlobalSym>.Cons(sysOn, prog.Globals);
        FSharpMap<string, string> baseAddrByName = VendorAddressAllocation.buildXgiAddressMap(allGlobals);
        string addrOf(string name) { var hit = MapModule.TryFind(name, baseAddrByName); return hit is null ? "" : hit.Value; }

        // Addressed outputs with a truthy initial value get a first-scan write in the main
        // program, because an addressed XGI variable does not take its initial value.
        FSharpList<VendorGlobalSym> bootSyms = ListModule.Filter(new OutputSymbolFilter(baseAddrByName), allGlobals);
        var bootExternals = new FSharpRef<FSharpSet<string>>(prog.ExternalsUsed);
        bootExternals.contents = ListModule.Fold(SymbolNameAccumulator.Instance, bootExternals.contents, bootSyms);
        FSharpList<VendorGlobalSym> externals = ListModule.Filter(new BootExternalSymbolPredicate(bootExternals), allGlobals);

        FSharpList<Tuple<string, FSharpList<string>>> fbRoutines = ListModule.Map(new LdRoutineRenderer(fbSpecMap, fbIndexMap), prog.UserFbs);

        // The boot writes follow the main rungs in the same routine: each is a MOVE of the
        // initial value enabled by the first-scan flag "_1ON".
        LdRoutineBuilder mainLd = renderLdRoutine(fbSpecMap, fbIndexMap, prog.MainStmts);
        if (bootSyms.TailOrNull is not null) mainLd.AddComment("First-scan writes of addressed outputs");
        FSharpList<Tuple<bool, string>> firstScan = FSharpList<Tuple<bool, string>>.Cons(Tuple.Create(true, "_1ON"), FSharpList<Tuple<bool, string>>.Empty);
        foreach (var g in bootSyms)
            mainLd.EmitSysFunc1(firstScan, "MOVE", g.DataType, g.InitValue, g.DataType, g.Name);

        // ------------------------------------------------------------------
        // (1) XG5000 native project XML.
        // ------------------------------------------------------------------
        var xml = new StringBuilder();
        xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
        xml.Append($"<Project Version=\"1.0\" Name=\"{VendorUserFbIr.xmlEscape(projName)}\">\n");
        xml.Append("  <Comment>[PLC-VENDOR-SPINE-1] LS_XGI_USERFB_MINRUNG/1 | XGI-CPUUN</Comment>\n");
        xml.Append("  <Configurations>\n");
        xml.Append("    <Configuration Type=\"XGI\" Name=\"NewPLC\">\n");
        xml.Append("      <GlobalVariables>\n");
        foreach (var g in allGlobals)
            AppendXgiSymbol(xml, "        ", "VAR_GLOBAL", g.Name, g.DataType, addrOf(g.Name), g.InitValue, FSharpFunc<VendorAddressBinding, string>.InvokeFast<string>(AddressCollisionValidator.formatChannelComment, g.Binding, g.Comment));
        xml.Append("      </GlobalVariables>\n");
        xml.Append("      <POUs>\n");
        xml.Append("        <UserFunctionBlocks>\n");
        foreach (var fb in prog.UserFbs)
        {
            // The block's name is its first text node.
            xml.Append($"          <UserFunctionBlock Index=\"{fbIndexMap[fb.Name]}\" Size=\"{fbBitSizes[fb.Name]}\" Comment=\"{VendorUserFbIr.xmlEscape(fb.Comment)}\">{VendorUserFbIr.xmlEscape(fb.Name)}\n");
            xml.Append("            <UserFunctionBlockVar>\n");
            int order = 0;
            foreach (var p in fb.Inputs) AppendXgiSymbol(xml, "              ", "3", p.Name, p.DataType, "", p.InitValue, p.Comment, order++);
            foreach (var p in fb.Outputs) AppendXgiSymbol(xml, "              ", "4", p.Name, p.DataType, "", p.InitValue, p.Comment, order++);
            foreach (var l in fb.Internals) AppendXgiSymbol(xml, "              ", "1", l.Name, l.DataType, "", l.InitValue, l.Comment, order++);
            xml.Append("            </UserFunctionBlockVar>\n");
            xml.Append("            <LDRoutine>\n");
            var routine = ListModule.Find(FSharpFunc<Tuple<string, FSharpList<string>>, bool>.FromConverter(t => string.Equals(t.Item1, fb.Name)), fbRoutines);
            foreach (var rung in routine.Item2) xml.Append(rung).Append('\n');
            xml.Append("            </LDRoutine>\n");
            xml.Append("          </UserFunctionBlock>\n");
        }
        xml.Append("        </UserFunctionBlocks>\n");
        xml.Append("        <Programs>\n");
        xml.Append($"          <Task Name=\"{taskName}\" Kind=\"CYCLIC\" Interval=\"{period}\" Priority=\"1\"/>\n");
        xml.Append($"          <Program Name=\"DS2_XGI_MAIN\" Task=\"{taskName}\">\n");
        xml.Append("            <LocalVariables>\n");
        foreach (var g in externals) AppendXgiSymbol(xml, "              ", "VAR_EXTERNAL", g.Name, g.DataType, "", "", g.Comment);
        foreach (var inst in prog.FbInstances) AppendXgiSymbol(xml, "              ", "1", inst.InstanceName, inst.FbName, "", "", inst.Comment);
        xml.Append("            </LocalVariables>\n");
        xml.Append("            <LDRoutine>\n");
        foreach (var rung in mainLd.rungs) xml.Append(rung).Append('\n');
        xml.Append("            </LDRoutine>\n");
        xml.Append("          </Program>\n");
        xml.Append("        </Programs>\n");
        xml.Append("      </POUs>\n");
        xml.Append("    </Configuration>\n");
        xml.Append("  </Configurations>\n");
        xml.Append("</Project>\n");
        string nativeXml = xml.ToString();

        // ------------------------------------------------------------------
        // (2) Companion ST.
        // ------------------------------------------------------------------
        var st = new StringBuilder();
        st.Append($"(* [LS-XGI-USERFB-MINRUNG-1] Profile: LS_XGI_USERFB_MINRUNG/1 | CPU: XGI-CPUUN | Project: {SanitizeInlineText(projName)} *)\n\n");
        void stDecl(string name, string dt, string init, string comment) =>
            st.Append($"    {name} : {dt}{(string.IsNullOrWhiteSpace(init) ? "" : " := " + init)};{(string.IsNullOrWhiteSpace(comment) ? "" : " (* " + SanitizeInlineText(comment) + " *)")}\n");
        foreach (var fb in prog.UserFbs)
        {
            st.Append($"FUNCTION_BLOCK {fb.Name}\n");
            st.Append("VAR_INPUT\n"); foreach (var p in fb.Inputs) stDecl(p.Name, p.DataType, p.InitValue, p.Comment); st.Append("END_VAR\n");
            st.Append("VAR_OUTPUT\n"); foreach (var p in fb.Outputs) stDecl(p.Name, p.DataType, p.InitValue, p.Comment); st.Append("END_VAR\n");
            st.Append("VAR\n"); foreach (var l in fb.Internals) stDecl(l.Name, l.DataType, l.InitValue, l.Comment); st.Append("END_VAR\n");
            foreach (var line in fb.StBodyLines) st.Append(line).Append('\n');
            st.Append("END_FUNCTION_BLOCK\n\n");
        }
        st.Append("PROGRAM DS2_XGI_MAIN\n");
        st.Append("VAR_EXTERNAL\n"); foreach (var g in externals) stDecl(g.Name, g.DataType, "", g.Comment); st.Append("END_VAR\n");
        st.Append("VAR\n"); foreach (var inst in prog.FbInstances) stDecl(inst.InstanceName, inst.FbName, "", inst.Comment); st.Append("END_VAR\n");
        foreach (var line in VendorUserFbIr.renderStLines(fbSpecMap, IdentityStringFunc.Instance, IdentityStringFuncAlt.Instance, prog.MainStmts)) st.Append(line).Append('\n');
        st.Append("END_PROGRAM\n");
        string stCompanion = st.ToString();

        // ------------------------------------------------------------------
        // (3) Local variable TSV, globals in ordinal name order.
        // ------------------------------------------------------------------
        var tsv = new StringBuilder();
        tsv.Append("Variable Kind\tVariable Name\tType\tMemory Allocation\tInitial Value\n");
        foreach (var g in ListModule.SortWith(SymbolNameOrdinalComparer.Instance, allGlobals))
            tsv.Append($"VAR_GLOBAL\t{tsvCell(g.Name)}\t{tsvCell(g.DataType)}\t{tsvCell(addrOf(g.Name))}\t{tsvCell(g.InitValue)}\n");
        string localTsv = tsv.ToString();

        // ------------------------------------------------------------------
        // (4) XP-Builder tag CSV: HMI tags that are not physical outputs; tags on a %Q address
        //     are counted as direct physical output writes.
        // ------------------------------------------------------------------
        var hmiRows = ListModule.Map(
            FSharpFunc<VendorGlobalSym, Tuple<string, string>>.FromConverter(g => Tuple.Create(g.Name, $"{VendorUserFbIr.csvEscape(g.Name)},{VendorUserFbIr.csvEscape(addrOf(g.Name))},{VendorUserFbIr.csvEscape(g.DataType)},{VendorUserFbIr.csvEscape(g.HmiAccess)},{VendorUserFbIr.csvEscape(g.HmiCategory)},{VendorUserFbIr.csvEscape(g.Comment)}\n")),
            ListModule.Filter(FSharpFunc<VendorGlobalSym, bool>.FromConverter(g => g.IsHmiTag && !g.IsPhysicalOutput), prog.Globals));
        var csv = new StringBuilder();
        csv.Append("TagName,Address,DataType,Access,Category,Comment\n");
        foreach (var row in ListModule.SortWith(OrdinalTupleComparerFactory.Instance, hmiRows)) csv.Append(row.Item2);
        string xpCsv = csv.ToString();
        int qWrites = prog.Globals.Count(g => g.IsHmiTag && !g.IsPhysicalOutput && addrOf(g.Name).StartsWith("%Q", StringComparison.OrdinalIgnoreCase));

        string hashInput = string.Concat(new[] { nativeXml, "\n---\n", stCompanion, "\n---\n", localTsv, "\n---\n", xpCsv });
        byte[] hashBytes = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(hashInput));
        string hashHex = string.Concat("sha256:", Convert.ToHexString(hashBytes).ToLowerInvariant());

        return new XgiUserFbBundle(
            "LS_XGI_USERFB_MINRUNG/1",
            "LS ELECTRIC",
            "XGI (XGI-CPUUN)",
            "XG5000 (Native LD XML + Companion ST + Local Variable TSV + XP-Builder CSV)",
            "DS2_XGI_MAIN",
            period,
            "XGI_CYCLIC_TASK",
            period,
            ListModule.Map(FbNameSelector.Instance, prog.UserFbs),
            prog.UserFbs.Length,
            prog.UserFbBodyRungCount,
            prog.FlatRungCount,
            prog.MinimizedRungCount,
            mainLd.rungs.Count,
            prog.RungReductionPct,
            qWrites,
            nativeXml,
            stCompanion,
            localTsv,
            xpCsv,
            hashHex);
    }
}
