/*
 * Turns a VendorUserFbProgram into four text artifacts and one content hash: an IEC 61131-10 ST
 * project XML, a companion ST file, a label-import CSV and an HMI tag CSV. renderBundle drives
 * everything in a fixed order. It builds one device-address map and copies the program with
 * rewritten global comments. It then feeds that copy to each artifact writer in turn. The
 * type-mapping helpers, TryFindAddress, EscapeCdata and WriteVariable are the pieces shared across
 * artifacts. The address map is the state they share, and it keeps the XML, both CSVs and the
 * config's address callback in agreement. The hash is computed last, so it has to follow every
 * artifact that feeds it.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Codegen;
using static Melronor.Codegen.Tc6UserFbCore;
using static Melronor.Codegen.VendorUserFbIr;

namespace Melronor.Export.PlcVendors.MitsubishiGxw3;

// =============================================================================
// Mitsubishi (MELSEC iQ-R / GX Works3 IEC 61131-10) target emitter.
//
// Deliverables:
//   (1) The GX Works3 IEC61131-10 ST project XML (ContentHeader +
//       Types/GlobalNamespace with the user FBs and the main Program +
//       Configuration/Resource/Task/ProgramInstance).
//   (2) The companion ST, rendered by the shared Tc6 core.
//   (3) The Global Label CSV (GX Works3 Global Label Setting import format), with
//       the gxw3LabelDataType mapping.
//   (4) The GOT2000 tag CSV, with the got2000DataType mapping.
//
// A SHA-256 over all four artifacts is the content identity of the bundle.
// =============================================================================
public static class MitsubishiGxw3Emitter
{
    /// <summary>
    /// Maps an IEC data type name to the label-CSV type text, ignoring case. For example, "dint"
    /// upper-cases to "DINT" and yields "Double Word [Signed]". Types outside the four cases, such
    /// as "int", come back upper-cased as "INT".
    /// </summary>
    internal static string gxw3LabelDataType(string dt)
    {
        string upper = dt.ToUpperInvariant();
        return upper switch
        {
            "BOOL"   => "Bit",
            "DINT"   => "Double Word [Signed]",
            "REAL"   => "Single Precision",
            "STRING" => "String(32)",
            _        => upper,
        };
    }

    /// <summary>
    /// Same scheme as gxw3LabelDataType, but with the HMI tag CSV's type vocabulary. For example,
    /// "real" yields "Real(32bit)", while "WORD" passes through unchanged.
    /// </summary>
    internal static string got2000DataType(string dt)
    {
        string upper = dt.ToUpperInvariant();
        return upper switch
        {
            "BOOL"   => "Bit",
            "DINT"   => "Signed BIN32",
            "REAL"   => "Real(32bit)",
            "STRING" => "ASCII(32)",
            _        => upper,
        };
    }

    // Bound device address for a VendorGlobalSym, or None when it has no
    // non-blank binding in the map. Drives the address attribute of the resource
    // globals, the Global Label CSV and the GOT2000 CSV.
    internal static FSharpOption<string> TryFindAddress(
        FSharpMap<string, string> addrByName,
        Melronor.Codegen.VendorGlobalSym g)
    {
        // A missing key comes back as null, which is how F# represents None from C#.
        var hit = MapModule.TryFind<string, string>(g.Name, addrByName);
        // A key bound to an empty or whitespace string counts as unbound, so no caller ever emits
        // a blank address from the map.
        if (hit is not null) { var v = hit.Value; if (!string.IsNullOrWhiteSpace(v)) return FSharpOption<string>.Some(v); }
        return null;
    }

    // Makes content safe inside a CDATA section by splitting any literal `]]>`.
    internal static string EscapeCdata(string s)
    {
        if (string.IsNullOrEmpty(s)) return "";
        // For example, "a]]>b" becomes "a]]]]><![CDATA[>b". The section closes after "]]" and a
        // new one opens with ">", so a reader joining both sections gets "a]]>b" back. Null and
        // empty input both give "".
        return s.Replace("]]>", "]]]]><![CDATA[>");
    }

    // Renders one GX Works3 <Variable> element. 'addrOpt' (the bound device
    // address), 'initOpt' and 'commentOpt' are emitted only when non-blank.
    internal static void WriteVariable(System.Text.StringBuilder sb, string indent, string name, string typeName, FSharpOption<string> addrOpt, FSharpOption<string> initOpt, FSharpOption<string> commentOpt)
    {
        string addrAttr;
        // None (null) and a blank string are handled alike: both leave out the address attribute
        // entirely.
        if (addrOpt is not null)
        {
            string x = addrOpt.Value;
            addrAttr = !string.IsNullOrWhiteSpace(x) ? $" address=\"{xmlEscape(x)}\"" : "";
        }
        else addrAttr = "";

        // Name and type are always written. Initial value, then documentation, follow in this
        // fixed order only when non-blank, and every value goes through xmlEscape.
        sb.Append($"{indent}<Variable name=\"{xmlEscape(name)}\"{addrAttr}>\n");
        sb.Append($"{indent}  <Type><TypeName>{xmlEscape(typeName)}</TypeName></Type>\n");

        if (initOpt is not null)
        {
            string x = initOpt.Value;
            if (!string.IsNullOrWhiteSpace(x)) sb.Append($"{indent}  <InitialValue><SimpleValue value=\"{xmlEscape(x)}\"/></InitialValue>\n");
        }
        if (commentOpt is not null)
        {
            string x = commentOpt.Value;
            if (!string.IsNullOrWhiteSpace(x)) sb.Append($"{indent}  <Documentation><SimpleText>{xmlEscape(x)}</SimpleText></Documentation>\n");
        }

        sb.Append($"{indent}</Variable>\n");
    }

    // Renders the GX Works3 ST project XML, the companion ST, the Global Label CSV
    // and the GOT2000 CSV into one bundle with a content hash.
    public static Gxw3UserFbBundle renderBundle(
        VendorUserFbProgram prog,
        int    scanPeriodMs,
        string projectName)
    {
        // A blank or whitespace projectName falls back to the program's own ProjectName.
        string projName = string.IsNullOrWhiteSpace(projectName) ? prog.ProjectName : projectName;
        // Built once and reused by the config's address callback, the resource globals, the label
        // CSV and the HMI CSV. This is what keeps all artifacts on the same device addresses.
        FSharpMap<string, string> addrByName = VendorAddressAllocation.buildMelsecAddressMap(true, prog);
        // Periods below 1, including zero and negatives, clamp to 1. For example, 0 gives the task
        // name "SCAN_1MS", and 10 gives "SCAN_10MS".
        int period = scanPeriodMs > 1 ? scanPeriodMs : 1;
        string taskName = $"SCAN_{period}MS";

        // Here the config feeds renderCompanionSt, and its AlwaysOnAddressOpt also supplies the
        // XML's SYS_ALWAYS_ON address. The program, configuration and resource names are repeated
        // as literals in the XML below, so a change to one needs the matching change in both
        // places.
        var cfg = new Tc6RenderConfig(
            "MITSUBISHI_GXW3_USERFB_MINRUNG/1",   // spine id
            "MITSUBISHI_ELECTRIC",                // vendor id
            "MELRONOR GX Works3 Exporter",            // toolchain name
            "1.2",                                // toolchain version
            "MELSEC iQ-R R08CPU",                 // target device
            "DS2_GXW3_MAIN",                      // program
            "MELSEC_IQR_CFG",                     // configuration
            "R08CPU",                             // resource
            taskName,
            period,
            // Give each VAR_GLOBAL its real MELSEC device address (the same
            // allocation the Global Label CSV and the GOT2000 CSV use).
            FSharpFunc<VendorGlobalSym, FSharpOption<string>>.FromConverter(g => TryFindAddress(addrByName, g)),
            // The known-true System Always-ON Tag reads the MELSEC system special
            // relay SM400 ("Relay that remains ON during RUN").
            "SYS_ALWAYS_ON",
            FSharpOption<string>.Some("SM400")
        );

        // Copies the program, replacing each global's comment with formatChannelComment applied to
        // its binding and comment, and using the clamped period. Every later artifact reads this
        // copy, and UserFbs is passed through unchanged.
        var stdProg = new VendorUserFbProgram(
            projName,
            period,
            ListModule.Map(FSharpFunc<VendorGlobalSym, VendorGlobalSym>.FromConverter(g => new VendorGlobalSym(g.Name, g.DataType, g.Binding, g.InitValue, FSharpFunc<VendorAddressBinding, string>.InvokeFast<string>(AddressCollisionValidator.formatChannelComment, g.Binding, g.Comment), g.IsHmiTag, g.HmiAccess, g.HmiCategory, g.IsPhysicalOutput)), prog.Globals),
            prog.ExternalsUsed,
            prog.UserFbs,
            prog.FbInstances,
            prog.MainStmts,
            prog.FlatRungCount,
            prog.MinimizedRungCount,
            prog.UserFbBodyRungCount,
            prog.RungReductionPct);

        // userFbMap needed by renderStLines.
        FSharpMap<string, VendorUserFbSpec> userFbMap =
            MapModule.OfList(ListModule.Map(FSharpFunc<VendorUserFbSpec, Tuple<string, VendorUserFbSpec>>.FromConverter(fb => new Tuple<string, VendorUserFbSpec>(fb.Name, fb)), stdProg.UserFbs));

        // Both string mappers are identity functions, so names in the main body come out exactly
        // as stored.
        FSharpList<string> mainStLines = renderStLines(
            userFbMap,
            FSharpFunc<string, string>.FromConverter(x => x),
            FSharpFunc<string, string>.FromConverter(x => x),
            stdProg.MainStmts);

        // Globals the main program actually references become its ExternalVars.
        FSharpList<VendorGlobalSym> externals =
            ListModule.Filter(FSharpFunc<VendorGlobalSym, bool>.FromConverter(g => SetModule.Contains(g.Name, stdProg.ExternalsUsed)), stdProg.Globals);

        // ------------------------------------------------------------------
        // (1) ST project XML.
        // ------------------------------------------------------------------
        var pouSb = new System.Text.StringBuilder();
        pouSb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
        pouSb.Append("<Project xmlns=\"http://www.iec.ch/61131-10/ed1\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n");
        pouSb.Append("  <FileHeader companyName=\"ValleZo MELRONOR\" productName=\"MELRONOR GX Works3 Exporter\" productVersion=\"1.2\" creationDateTime=\"2026-01-01T00:00:00Z\"/>\n");
        pouSb.Append($"  <ContentHeader name=\"{xmlEscape(projName)}\" modificationDateTime=\"2026-01-01T00:00:00Z\">\n");
        pouSb.Append("    <Comment>[PLC-VENDOR-SPINE-1] MITSUBISHI_GXW3_USERFB_MINRUNG/1 | MELSEC iQ-R R08CPU</Comment>\n");
        pouSb.Append("  </ContentHeader>\n");
        pouSb.Append("  <Types>\n");
        pouSb.Append("    <GlobalNamespace>\n");

        // Each user function block is written into GlobalNamespace ahead of the Program that
        // declares instances of it.
        foreach (var fb in stdProg.UserFbs)
        {
            pouSb.Append($"      <FunctionBlock name=\"{xmlEscape(fb.Name)}\">\n");
            if (!string.IsNullOrWhiteSpace(fb.Comment))
                pouSb.Append($"        <Documentation><SimpleText>{xmlEscape(fb.Comment)}</SimpleText></Documentation>\n");
            pouSb.Append("        <Parameters>\n");
            pouSb.Append("          <InputVars>\n");
            // Parameters never get an address. Init value and comment are always wrapped in Some,
            // but WriteVariable still drops them when blank.
            foreach (var p in fb.Inputs)  { WriteVariable(pouSb, "            ", p.Name, p.DataType, null, FSharpOption<string>.Some(p.InitValue), FSharpOption<string>.Some(p.Comment)); }
            pouSb.Append("          </InputVars>\n");
            pouSb.Append("          <OutputVars>\n");
            foreach (var p in fb.Outputs) { WriteVariable(pouSb, "            ", p.Name, p.DataType, null, FSharpOption<string>.Some(p.InitValue), FSharpOption<string>.Some(p.Comment)); }
            pouSb.Append("          </OutputVars>\n");
            pouSb.Append("        </Parameters>\n");
            pouSb.Append("        <Vars>\n");
            // Each function block declares its own local SYS_ALWAYS_ON, initialised to TRUE,
            // before its internals.
            WriteVariable(pouSb, "          ", "SYS_ALWAYS_ON", "BOOL", null, FSharpOption<string>.Some("TRUE"), FSharpOption<string>.Some("System Always-True Flag"));
            foreach (var l in fb.Internals) { WriteVariable(pouSb, "          ", l.Name, l.DataType, null, FSharpOption<string>.Some(l.InitValue), FSharpOption<string>.Some(l.Comment)); }
            pouSb.Append("        </Vars>\n");
            string fbBody = string.Join("\n", fb.StBodyLines);
            pouSb.Append("        <MainBody>\n");
            pouSb.Append("          <BodyContent xsi:type=\"ST\">\n");
            // The body lines are joined with newlines and passed through EscapeCdata, so a literal
            // "]]>" in the ST text cannot close the CDATA section early.
            pouSb.Append($"            <ST><![CDATA[{EscapeCdata(fbBody)}]]></ST>\n");
            pouSb.Append("          </BodyContent>\n");
            pouSb.Append("        </MainBody>\n");
            pouSb.Append("      </FunctionBlock>\n");
        }

        pouSb.Append($"      <Program name=\"{xmlEscape("DS2_GXW3_MAIN")}\">\n");
        pouSb.Append("        <ExternalVars>\n");
        // The main program takes SYS_ALWAYS_ON as an external with no address or initial value.
        // Only globals named in ExternalsUsed follow, and those carry no address either.
        WriteVariable(pouSb, "          ", "SYS_ALWAYS_ON", "BOOL", null, null, FSharpOption<string>.Some("System Always-True Contact"));
        foreach (var g in externals)
            WriteVariable(pouSb, "          ", g.Name, g.DataType, null, null, FSharpOption<string>.Some(g.Comment));
        pouSb.Append("        </ExternalVars>\n");
        pouSb.Append("        <Vars>\n");
        // Each instance is declared with its function block's name as the type, which ties it to a
        // FunctionBlock written above.
        foreach (var fb_inst in stdProg.FbInstances)
            WriteVariable(pouSb, "          ", fb_inst.InstanceName, fb_inst.FbName, null, null, FSharpOption<string>.Some(fb_inst.Comment));
        pouSb.Append("        </Vars>\n");
        string mainBody = string.Join("\n", mainStLines);
        pouSb.Append("        <MainBody>\n");
        pouSb.Append("          <BodyContent xsi:type=\"ST\">\n");
        pouSb.Append($"            <ST><![CDATA[{EscapeCdata(mainBody)}]]></ST>\n");
        pouSb.Append("          </BodyContent>\n");
        pouSb.Append("        </MainBody>\n");
        pouSb.Append("      </Program>\n");
        pouSb.Append("    </GlobalNamespace>\n");
        pouSb.Append("  </Types>\n");

        pouSb.Append("  <Instances>\n");
        pouSb.Append("    <Configurations>\n");
        pouSb.Append($"      <Configuration name=\"{xmlEscape("MELSEC_IQR_CFG")}\">\n");
        pouSb.Append("        <Resources>\n");
        pouSb.Append($"          <Resource name=\"{xmlEscape("R08CPU")}\" resourceTypeName=\"{xmlEscape("R08CPU")}\">\n");
        pouSb.Append("            <GlobalVars name=\"GVL_MELRONOR\">\n");
        // This resource global is the only place SYS_ALWAYS_ON receives a device address, taken
        // from cfg.AlwaysOnAddressOpt.
        WriteVariable(pouSb, "              ", "SYS_ALWAYS_ON", "BOOL", cfg.AlwaysOnAddressOpt, FSharpOption<string>.Some("TRUE"), FSharpOption<string>.Some("System Always-True Flag"));
        // Every global is declared here, whether or not the main program uses it, with its address
        // only when the map holds a non-blank binding.
        foreach (var g in stdProg.Globals)
            WriteVariable(pouSb, "              ", g.Name, g.DataType, TryFindAddress(addrByName, g), FSharpOption<string>.Some(g.InitValue), FSharpOption<string>.Some(g.Comment));
        pouSb.Append("            </GlobalVars>\n");
        // The interval uses the same clamped period as the task name, so a period of 10 gives
        // "T#10ms". The ProgramInstance type must match the Program name written above.
        pouSb.Append($"            <Task xsi:type=\"PeriodicTask\" name=\"{xmlEscape(taskName)}\" interval=\"T#{period}ms\" priority=\"1\">\n");
        pouSb.Append($"              <ProgramInstance name=\"INST_{xmlEscape("DS2_GXW3_MAIN")}\" typeName=\"{xmlEscape("DS2_GXW3_MAIN")}\"/>\n");
        pouSb.Append("            </Task>\n");
        pouSb.Append("          </Resource>\n");
        pouSb.Append("        </Resources>\n");
        pouSb.Append("      </Configuration>\n");
        pouSb.Append("    </Configurations>\n");
        pouSb.Append("  </Instances>\n");
        pouSb.Append("</Project>\n");

        string stXml = pouSb.ToString();

        // ------------------------------------------------------------------
        // (2) Companion ST from the shared Tc6 core.
        // ------------------------------------------------------------------
        string stCompanion = renderCompanionSt(cfg, stdProg);

        // ------------------------------------------------------------------
        // (3) Global Label CSV: the SM400 Always-ON relay first, then every
        //     global with its bound device address (blank when unbound).
        // ------------------------------------------------------------------
        var labelSb = new System.Text.StringBuilder();
        // The header defines seven columns, so every row below supplies exactly seven fields, with
        // the Constant column left empty.
        labelSb.Append("Class,Label Name,Data Type,Constant,Assign (Device/Label),Initial Value,Comment\n");
        // The fixed always-on row comes first, even when the program has no globals.
        labelSb.Append("VAR_GLOBAL,SYS_ALWAYS_ON,Bit,,SM400,TRUE,MELSEC Always-ON Special Relay (SM400)\n");
        foreach (var g in stdProg.Globals)
        {
            var addrOpt = TryFindAddress(addrByName, g);
            // An unbound global still gets a row, with an empty Assign cell instead of being
            // skipped.
            string addr = addrOpt is null ? "" : addrOpt.Value;
            // Every field except the literal class goes through csvEscape, so commas or quotes in
            // names or comments cannot shift columns.
            labelSb.Append($"VAR_GLOBAL,{csvEscape(g.Name)},{csvEscape(gxw3LabelDataType(g.DataType))},,{csvEscape(addr)},{csvEscape(g.InitValue)},{csvEscape(g.Comment)}\n");
        }
        string labelCsv = labelSb.ToString();

        // ------------------------------------------------------------------
        // (4) GOT2000 tag CSV: HMI tags that are not physical outputs. Tags bound
        //     to a Y device are counted.
        // ------------------------------------------------------------------
        var gotSb = new System.Text.StringBuilder();
        gotSb.Append("TagName,Device,DataType,Access,Category,Comment\n");
        int yUserCount = 0;
        foreach (var g in stdProg.Globals)
        {
            // Only HMI tags that are not physical outputs get a row, so a global with
            // IsPhysicalOutput set never appears here, even when flagged as an HMI tag.
            if (g.IsHmiTag && !g.IsPhysicalOutput)
            {
                var addrOpt = TryFindAddress(addrByName, g);
                string addr = addrOpt is null ? "" : addrOpt.Value;
                // The count uses a case-insensitive "Y" prefix, so "Y10" and "y10" count and "M0"
                // does not. An unbound tag has an empty address and is never counted.
                if (addr.StartsWith("Y", StringComparison.OrdinalIgnoreCase)) yUserCount++;
                gotSb.Append($"{csvEscape(g.Name)},{csvEscape(addr)},{csvEscape(got2000DataType(g.DataType))},{csvEscape(g.HmiAccess)},{csvEscape(g.HmiCategory)},{csvEscape(g.Comment)}\n");
            }
        }
        string gotCsv = gotSb.ToString();

        // Stable hash over all emitted artifacts; byte-identical input gives a
        // byte-identical hash.
        string hashInput = string.Concat(new[] { stXml, "\n---\n", stCompanion, "\n---\n", labelCsv, "\n---\n", gotCsv });
        // The artifacts are joined with "\n---\n" separators and encoded as UTF-8. A change to any
        // byte in any artifact changes the digest.
        byte[] hashBytes = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(hashInput));
        // Gives "sha256:" followed by 64 lowercase hex characters.
        string hashHex = string.Concat("sha256:", Convert.ToHexString(hashBytes).ToLowerInvariant());

        // The clamped period is passed twice and yUserCount comes from the HMI pass. The function
        // block names and counts are read from prog rather than stdProg, but both hold the same
        // UserFbs list, so the values agree.
        return new Gxw3UserFbBundle(
            "MITSUBISHI_GXW3_USERFB_MINRUNG/1",
            "MITSUBISHI_ELECTRIC",
            "MELSEC iQ-R (R08CPU)",
            "GX Works3 (IEC 61131-10 Ed 1.0 ST XML + Companion ST + Global Label CSV + GOT2000 CSV)",
            "DS2_GXW3_MAIN",
            period,
            "IEC61131_10_PERIODIC_TASK",
            period,
            ListModule.Map(FSharpFunc<VendorUserFbSpec, string>.FromConverter(fb => fb.Name), prog.UserFbs),
            prog.UserFbs.Length,
            prog.UserFbBodyRungCount,
            prog.FlatRungCount,
            prog.MinimizedRungCount,
            0,
            prog.RungReductionPct,
            yUserCount,
            stXml,
            stCompanion,
            labelCsv,
            gotCsv,
            hashHex
        );
    }
}
