/*
 * Turns a VendorUserFbProgram into a CODESYS V3 bundle: project XML and companion Structured Text
 * come from Tc6UserFbCore, and a Symbol Configuration XML and a WebVisu tag CSV are built here.
 * renderBundle first assigns IEC addresses in two passes over the globals, explicit hardware
 * addresses first, then auto-template slots and mailbox bits, through buildCodesysIecBinding and
 * the reserve/allocate helpers. Those helpers share one set of used bit numbers per direction,
 * where single bit n and dword d (bits d*32 upward) use the same numbering, so bit and dword
 * claims can collide. The assigned addresses feed the TC6 render config and the CSV, and a SHA-256
 * over all four text outputs becomes the extraction key.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Export.PlcVendors.IecAddressOffsets;

namespace Melronor.Export.PlcVendors.CodesysV3;

/// <summary>
/// CODESYS V3 user-FB emitter.
/// Outputs:
///   PLCopenXML project (rendered by the TC6 core)
///   companion Structured Text source
///   Symbol Configuration XML for the HMI globals of GVL_MELRONOR
///   WebVisu tag CSV
/// </summary>
public static partial class CodesysUserFbEmitter
{
    // ------------------------------------------------------------------
    // CODESYS DataType naming.
    // ------------------------------------------------------------------

    internal static string codesysDataType(string dt)
    {
        // Matching is case-insensitive; only STRING is widened to the fixed STRING(32), and any
        // other name passes through upper-cased, so "real" gives "REAL" and "lreal" gives "LREAL".
        switch (dt.ToUpperInvariant())
        {
            case "BOOL":
                return "BOOL";
            case "DINT":
                return "DINT";
            case "REAL":
                return "REAL";
            case "STRING":
                return "STRING(32)";
            default:
                return dt.ToUpperInvariant();
        }
    }

    /// <summary>
    /// Builds the symbol type reference by prefixing "T_" to the upper-cased name; the four fixed
    /// ids match the TypeSimple names written into the Symbol Configuration TypeList in
    /// renderBundle.
    /// </summary>
    internal static string codesysTypeRefId(string dt)
    {
        switch (dt.ToUpperInvariant())
        {
            case "BOOL":
                return "T_BOOL";
            case "DINT":
                return "T_DINT";
            case "REAL":
                return "T_REAL";
            case "STRING":
                return "T_STRING";
            default:
                return $"T_{dt.ToUpperInvariant()}";
        }
    }

    // ------------------------------------------------------------------
    // Address binding: explicit hardware addresses, auto-template slots
    // and HMI mailbox bits.
    // ------------------------------------------------------------------

    /// <summary>
    /// Explicit single-bit address: reserve the bit, raise EXPORT-E422 when it is already taken.
    /// </summary>
    internal static int ReserveBitAddress(VendorGlobalSym g, HashSet<int> usedBits, string rawAddr, int bitIdx)
    {
        // A negative index is clamped to bit 0 rather than rejected.
        var start = bitIdx >= 0 ? bitIdx : 0;
        // The set holds every bit already claimed in this direction, including bits covered by
        // dword reservations, so a BOOL at bit 70 collides with a dword at index 2 (bits 64..95).
        if (usedBits.Contains(start))
            throw new ArgumentException(
                $"EXPORT-E422_ADDRESS_COLLISION: Explicit address '{rawAddr}' on '{g.Name}' collides on CODESYS bit index {start}.",
                "EXPORT-E422_ADDRESS_COLLISION");
        usedBits.Add(start);
        return start;
    }

    /// <summary>Explicit address for wider types: reserve a whole dword bit range.</summary>
    internal static int ReserveDwordBitRange(VendorGlobalSym g, HashSet<int> usedBits, string rawAddr, int widthBits, int dwIdx)
    {
        // Negative dword indices are clamped to 0; the reserved span is at least 32 bits, so a
        // 64-bit type at dword 2 takes bits 64..127.
        var start = dwIdx >= 0 ? dwIdx : 0;
        var span = widthBits < 32 ? 32 : widthBits;
        var baseBit = start * 32;
        // Every bit is checked before any is added, so a collision throws without leaving a
        // partial reservation in the set.
        for (int k = 0; k < span; k++)
            if (usedBits.Contains(baseBit + k))
                throw new ArgumentException(
                    $"EXPORT-E422_ADDRESS_COLLISION: Explicit address '{rawAddr}' on '{g.Name}' collides on CODESYS dword {start} bit range [{baseBit + 0}..{baseBit + span}).",
                    "EXPORT-E422_ADDRESS_COLLISION");
        for (int k = 0; k < span; k++) usedBits.Add(baseBit + k);
        return start;
    }

    /// <summary>Auto placement: first free single bit from the start bit on.</summary>
    internal static int AllocateFreeBit(HashSet<int> usedBits, int startBit)
    {
        // Linear search upward from the start bit; the first unused bit is claimed, so startBit 67
        // with 67 and 68 taken returns 69.
        var bit = startBit >= 0 ? startBit : 0;
        while (usedBits.Contains(bit)) bit++;
        usedBits.Add(bit);
        return bit;
    }

    /// <summary>True when the bit span of the candidate dword is still free.</summary>
    internal static bool IsDwordFree(HashSet<int> usedBits, int spanBits, int dwCandidate)
    {
        var baseBit = dwCandidate * 32;
        var ok = true;
        // The loop stops at the first used bit; the candidate is free only if all spanBits bits
        // from dwCandidate*32 are unused.
        for (int k = 0; ok && k < spanBits; k++)
            if (usedBits.Contains(baseBit + k)) ok = false;
        return ok;
    }

    /// <summary>
    /// Finds the first dword index from startDw whose whole span is free, then claims that span;
    /// for a 32-bit type starting at 16 with bits 512..543 taken, dword 17 (bits 544..575) is
    /// returned.
    /// </summary>
    internal static int AllocateFreeDword(HashSet<int> usedBits, int widthBits, int startDw)
    {
        var span = widthBits < 32 ? 32 : widthBits;
        var dw = startDw >= 0 ? startDw : 0;
        while (!IsDwordFree(usedBits, span, dw)) dw++;
        var baseBit = dw * 32;
        for (int k = 0; k < span; k++) usedBits.Add(baseBit + k);
        return dw;
    }

    /// <summary>
    /// Bit numbers become byte.bit form, eight bits per byte: bit 70 gives %IX8.6, so dword 2 (bits
    /// 64..95) spans %IX8.0 to %IX11.7.
    /// </summary>
    internal static CodesysIecBinding MakeInputBitBinding(int bitIdx) =>
        new CodesysIecBinding($"%IX{bitIdx / 8}.{bitIdx % 8}", IsPhysicalOutput: false);

    internal static CodesysIecBinding MakeOutputBitBinding(int bitIdx) =>
        new CodesysIecBinding($"%QX{bitIdx / 8}.{bitIdx % 8}", IsPhysicalOutput: true);

    internal static CodesysIecBinding MakeInputDwordBinding(int dwIdx) =>
        new CodesysIecBinding($"%ID{dwIdx}", IsPhysicalOutput: false);

    internal static CodesysIecBinding MakeOutputDwordBinding(int dwIdx) =>
        new CodesysIecBinding($"%QD{dwIdx}", IsPhysicalOutput: true);

    /// <summary>CODESYS IEC address (if any) and physical-output flag of a global.</summary>
    internal sealed record CodesysIecBinding(string? IecAddressOpt, bool IsPhysicalOutput);

    /// <summary>
    /// Build the CODESYS IEC address of a global from its VendorAddressBinding and the bit usage so far.
    /// %I / %Q for I/O, %M for HMI mailbox bits.
    /// </summary>
    internal static CodesysIecBinding? buildCodesysIecBinding(
        HashSet<int> usedInputBits, HashSet<int> usedOutputBits,
        bool isExplicitPass, VendorGlobalSym g)
    {
        // Width comes from the global's DataType, while the BOOL/dword choice below uses the
        // binding's own dataType field.
        var spanBits = AddressCollisionValidator.dataTypeBits.Invoke(g.DataType);
        var b = g.Binding;
        // In the explicit pass only explicit hardware bindings are handled and everything else
        // returns null; the second pass does the reverse, so each binding kind is placed in
        // exactly one pass.
        if (isExplicitPass)
        {
            if (!b.IsExplicitHardware) return null;
            var eh = (VendorAddressBinding.ExplicitHardware)b;
            var isOut = eh.isOutput;
            var raw = eh.rawAddr;
            // BOOL claims a single bit from the parsed bit offset; any other type claims a whole
            // dword span from the parsed dword offset, throwing E422 on overlap either way.
            if (string.Equals(eh.dataType, "BOOL", StringComparison.Ordinal))
            {
                if (isOut)
                {
                    return MakeOutputBitBinding(ReserveBitAddress(g, usedOutputBits, raw, parseBitOffset(raw)));
                }
                else
                {
                    return MakeInputBitBinding(ReserveBitAddress(g, usedInputBits, raw, parseBitOffset(raw)));
                }
            }
            else
            {
                if (isOut)
                {
                    return MakeOutputDwordBinding(ReserveDwordBitRange(g, usedOutputBits, raw, spanBits, parseDwordOffset(raw)));
                }
                else
                {
                    return MakeInputDwordBinding(ReserveDwordBitRange(g, usedInputBits, raw, spanBits, parseDwordOffset(raw)));
                }
            }
        }

        // Explicit bindings were already placed in the first pass, so they get null here and
        // renderBundle keeps the earlier result.
        if (b.IsExplicitHardware) return null;

        if (b.IsAutoTemplateIo)
        {
            var io = (VendorAddressBinding.AutoTemplateIo)b;
            if (io.isOutput)
            {
                if (string.Equals(io.dataType, "BOOL", StringComparison.Ordinal))
                {
                    // Auto BOOL slots search from bit 64 plus the slot index, so slot 3 lands at
                    // bit 67 (%QX8.3) if free, else the next free bit above it.
                    return MakeOutputBitBinding(AllocateFreeBit(usedOutputBits, 64 + (io.slotIdx >= 0 ? io.slotIdx : 0))); // loop from 64
                }
                else
                {
                    // Auto dword slots search from dword 16 plus the slot index, so slot 0 tries
                    // %QD16, which is bits 512..543.
                    return MakeOutputDwordBinding(AllocateFreeDword(usedOutputBits, spanBits, 16 + (io.slotIdx >= 0 ? io.slotIdx : 0))); // loop from 16
                }
            }
            else
            {
                if (string.Equals(io.dataType, "BOOL", StringComparison.Ordinal))
                {
                    return MakeInputBitBinding(AllocateFreeBit(usedInputBits, 64 + (io.slotIdx >= 0 ? io.slotIdx : 0)));
                }
                else
                {
                    return MakeInputDwordBinding(AllocateFreeDword(usedInputBits, spanBits, 16 + (io.slotIdx >= 0 ? io.slotIdx : 0)));
                }
            }
        }

        if (b.IsHmiMailboxSlot)
        {
            var hm = (VendorAddressBinding.HmiMailboxSlot)b;
            // Only BOOL mailbox slots in the PHYS_IN_VALID category get a marker address; it is
            // computed straight from the index and recorded in no bit set.
            if (string.Equals(hm.dataType, "BOOL", StringComparison.Ordinal) && string.Equals(g.HmiCategory, "PHYS_IN_VALID", StringComparison.Ordinal))
            {
                var idx = hm.hmiIdx >= 0 ? hm.hmiIdx : 0;
                // Marker bytes start at 200: index 13 gives %MX201.5.
                return new CodesysIecBinding($"%MX{200 + idx / 8}.{idx % 8}", IsPhysicalOutput: false);
            }
        }

        // Every other non-explicit global still gets a binding, only without an address, so the
        // second pass records an entry for each of them.
        return new CodesysIecBinding(null, IsPhysicalOutput: false);
    }

    // ------------------------------------------------------------------
    // render — public entry point
    // ------------------------------------------------------------------

    /// <summary>
    /// Render CODESYS project XML + companion ST + Symbol Config + WebVisu CSV.
    /// </summary>
    public static CodesysUserFbBundle renderBundle(
        VendorUserFbProgram prog,
        int scanPeriodMs,
        string projectName)
    {
        // A blank or whitespace-only name falls back to the program's own project name.
        var projName = string.IsNullOrWhiteSpace(projectName) ? prog.ProjectName : projectName;

        // Inputs and outputs use separate sets, so %IX0.0 and %QX0.0 never collide with each
        // other.
        var usedInBits = new HashSet<int>();
        var usedOutBits = new HashSet<int>();
        var infoByName = new Dictionary<string, CodesysIecBinding>(StringComparer.Ordinal);
        // Keyed by data type and trimmed address, so two explicit inputs on the same address share
        // one binding instead of raising E422.
        var infoByExplicitKey = new Dictionary<string, CodesysIecBinding>(StringComparer.OrdinalIgnoreCase);

        // Pass 1: explicit hardware addresses (E422 detection)
        foreach (var g in prog.Globals)
        {
            if (!g.Binding.IsExplicitHardware) continue;
            var eh = (VendorAddressBinding.ExplicitHardware)g.Binding;
            // Explicit outputs skip the sharing key and always reserve, so two outputs on the same
            // address collide and throw.
            if (eh.isOutput)
            {
                infoByName[g.Name] = buildCodesysIecBinding(usedInBits, usedOutBits, true, g)!;
                continue;
            }
            // Example key: a BOOL on " %ix0.1 " becomes "BOOL:%IX0.1".
            var keyNorm = $"{eh.dataType.ToUpperInvariant()}:{eh.rawAddr.Trim().ToUpperInvariant()}";
            if (infoByExplicitKey.TryGetValue(keyNorm, out var existing))
            {
                infoByName[g.Name] = existing;
                continue;
            }
            var info = buildCodesysIecBinding(usedInBits, usedOutBits, true, g);
            if (info is not null)
            {
                infoByExplicitKey[keyNorm] = info;
                infoByName[g.Name] = info;
            }
        }

        // Pass 2: auto-slot and mailbox placement
        foreach (var g in prog.Globals)
        {
            // Explicit globals were bound in the first pass; running it first lets fixed addresses
            // claim their bits before the auto search skips past them, and after both passes every
            // global has an entry.
            if (infoByName.ContainsKey(g.Name)) continue;
            var info = buildCodesysIecBinding(usedInBits, usedOutBits, false, g);
            if (info is not null) infoByName[g.Name] = info;
        }

        // Root globals with the channel comment of their binding
        static VendorGlobalSym withPhysComment(VendorGlobalSym g)
        {
            // Rebuilds the global with its comment replaced by formatChannelComment applied to the
            // binding and the old comment; all other fields are copied as they are.
            return new VendorGlobalSym(
                g.Name, g.DataType, g.Binding, g.InitValue,
                FSharpFunc<VendorAddressBinding, string>.InvokeFast(AddressCollisionValidator.formatChannelComment, g.Binding, g.Comment),
                g.IsHmiTag, g.HmiAccess, g.HmiCategory, g.IsPhysicalOutput);
        }

        // Render configuration for the TC6 core
        var cfg = new Tc6UserFbCore.Tc6RenderConfig(
            "CODESYS_V3_USERFB_MINRUNG/1",
            "3S-Smart Software Solutions (CODESYS)",
            "MELRONOR CODESYS V3 Exporter",
            "1.2",
            "CODESYS Control Win V3 / RTE V3 (V3.5 SP19+)",
            "DS2_CODESYS_MAIN",
            "CODESYS_V3_CFG",
            "CODESYS_Control_Win_V3",
            "MainTask",
            scanPeriodMs < 1 ? 1 : scanPeriodMs,
            FuncConvert.FromFunc<VendorGlobalSym, FSharpOption<string>>(g =>
                infoByName.TryGetValue(g.Name, out var iecInfo) && iecInfo.IecAddressOpt is not null
                    ? FSharpOption<string>.Some(iecInfo.IecAddressOpt)
                    : null),
            "SYS_ALWAYS_ON",
            null);

        // Clone with channel comments + render via TC6 core
        var progWithComments = new VendorUserFbProgram(
            projName,
            prog.ScanPeriodMs,
            ListModule.Map(FuncConvert.FromFunc<VendorGlobalSym, VendorGlobalSym>(withPhysComment), prog.Globals),
            prog.ExternalsUsed,
            prog.UserFbs,
            prog.FbInstances,
            prog.MainStmts,
            prog.FlatRungCount,
            prog.MinimizedRungCount,
            prog.UserFbBodyRungCount,
            prog.RungReductionPct);

        // The rung count returned by the renderer is what goes into the bundle beside the
        // program's own counts.
        var (projectXmlUf, uf_rung_count) = Tc6UserFbCore.renderTc6ProjectXml(cfg, progWithComments);
        // Uses the same config and commented program as the XML, so both see the same addresses
        // and comments.
        var userFbSt = Tc6UserFbCore.renderCompanionSt(cfg, progWithComments);

        // ------------------------- Symbol Configuration XML -------------------------
        var symBuf = new StringBuilder();
        symBuf.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
        symBuf.Append("<Symbolconfiguration xmlns=\"http://www.3s-software.com/schemas/Symbolconfiguration.xsd\">\n");
        symBuf.Append("  <Header>\n");
        symBuf.Append("    <Version>3.5.19.0</Version>\n");
        symBuf.Append("    <SymbolConfigObject version=\"4.4.0.0\" runtimeid=\"3.5.19.0\" libversion=\"4.4.0.0\" compiler=\"3.5.19.0\" lmm=\"3.5.19.0\" profile=\"CODESYS V3.5 SP19+\" settings=\"SupportOPCUA, LayoutCalculator=OptimizedClientSideLayoutCalculator\"/>\n");
        symBuf.Append($"    <ProjectInfo name=\"{VendorUserFbIr.xmlEscape(projName)}\" devicename=\"CODESYS_Control_Win_V3\" appname=\"Application\"/>\n");
        symBuf.Append("  </Header>\n");
        symBuf.Append("  <TypeList>\n");
        symBuf.Append("    <TypeSimple name=\"T_BOOL\" size=\"1\" swapsize=\"0\" typeclass=\"Bool\" iecname=\"BOOL\"/>\n");
        symBuf.Append("    <TypeSimple name=\"T_DINT\" size=\"4\" swapsize=\"4\" typeclass=\"DInt\" iecname=\"DINT\"/>\n");
        symBuf.Append("    <TypeSimple name=\"T_REAL\" size=\"4\" swapsize=\"4\" typeclass=\"Real\" iecname=\"REAL\"/>\n");
        // STRING(32) takes 33 bytes, the 32 characters plus a terminator.
        symBuf.Append("    <TypeSimple name=\"T_STRING\" size=\"33\" swapsize=\"0\" typeclass=\"String\" iecname=\"STRING(32)\"/>\n");
        symBuf.Append("  </TypeList>\n");
        symBuf.Append("  <NodeList>\n");
        symBuf.Append("    <Node name=\"Application\">\n");
        // These two nodes stay open while the loop appends one child per HMI tag and are closed
        // after it.
        symBuf.Append("      <Node name=\"GVL_MELRONOR\">\n");

        // ------------------------- WebVisu tag CSV -------------------------
        var csvBilder = new StringBuilder();
        csvBilder.Append("WebVisuTagName,ApplicationPath,OpcUaNodeId,DataType,AccessRight,IecAddress,Category,Comment\n");
        var outputBoundTagCount = 0;

        foreach (var g in progWithComments.Globals)
        {
            // Non-HMI globals and globals flagged as physical outputs get neither a symbol node
            // nor a CSV row.
            if (!g.IsHmiTag || g.IsPhysicalOutput) continue;
            // Both passes leave an entry for every global name, so this lookup finds the name; a
            // global with no address gets an empty IecAddress cell.
            var (iecOpt, iecOut) = infoByName[g.Name];
            var iecAddr = iecOpt ?? "";
            // Counts exported tags bound to an output, either by the binding flag or by a %Q
            // address.
            if (iecOut || iecAddr.StartsWith("%Q", StringComparison.OrdinalIgnoreCase)) outputBoundTagCount++;
            // The XML also grants ReadWrite to PHYS_IN_VALID tags, while the CSV follows HmiAccess
            // alone: access "R" with that category gives ReadWrite in the XML but Read in the CSV.
            var accessXml = string.Equals(g.HmiAccess, "RW", StringComparison.Ordinal) || string.Equals(g.HmiCategory, "PHYS_IN_VALID", StringComparison.Ordinal) ? "ReadWrite" : "Read";
            var monAccessCsv = string.Equals(g.HmiAccess, "RW", StringComparison.Ordinal) ? "ReadWrite" : "Read";
            var typeRef = codesysTypeRefId(g.DataType);
            symBuf.Append($"        <Node name=\"{VendorUserFbIr.xmlEscape(g.Name)}\" type=\"{VendorUserFbIr.xmlEscape(typeRef)}\" access=\"{accessXml}\" comment=\"{VendorUserFbIr.xmlEscape(g.Comment)}\"/>\n");

            // WebVisu CSV row
            var tagPath = $"VISU_{g.Name}";
            // The application path also forms the string part of the OPC UA node id on the next
            // line.
            var appPath = $"Application.GVL_MELRONOR.{g.Name}";
            var opcNodeId = $"ns=4;s=|var|CODESYS Control Win V3.{appPath}";
            // The doubled braces leave literal {0}..{7} placeholders for AppendFormat; the access
            // value is a fixed word and is not escaped, while the other seven fields go through
            // csvEscape.
            _ = csvBilder.AppendFormat($"{{0}},{{1}},{{2}},{{3}},{{4}},{{5}},{{6}},{{7}}\n",
                VendorUserFbIr.csvEscape(tagPath), VendorUserFbIr.csvEscape(appPath), VendorUserFbIr.csvEscape(opcNodeId),
                VendorUserFbIr.csvEscape(codesysDataType(g.DataType)), monAccessCsv,
                VendorUserFbIr.csvEscape(iecAddr), VendorUserFbIr.csvEscape(g.HmiCategory), VendorUserFbIr.csvEscape(g.Comment));
        }

        // These close the Application and GVL_MELRONOR nodes opened before the loop.
        symBuf.Append("      </Node>\n");
        // Closes the Application node after the GVL node above, restoring the nesting opened
        // before the loop.
        symBuf.Append("    </Node>\n");
        symBuf.Append("  </NodeList>\n");
        symBuf.Append("</Symbolconfiguration>\n");

        var projectXml = projectXmlUf;
        var symbolConfigXml = symBuf.ToString();
        var webvisuTagsCsv = csvBilder.ToString();
        // Hashes the four outputs as UTF-8, joined by "\n---\n", into lowercase hex behind
        // "sha256:"; the same outputs always give the same key, and any changed character,
        // whitespace included, changes it.
        var userfbExtractionKey = $"sha256:{Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Concat(projectXml, "\n---\n", userFbSt, "\n---\n", symbolConfigXml, "\n---\n", webvisuTagsCsv)))).ToLowerInvariant()}";

        // Function-block names and count come from the input program, and the separately rendered
        // rung count sits next to the program's flat, minimized and body counts.
        return new CodesysUserFbBundle(
            "CODESYS_V3_USERFB_MINRUNG/1",
            "3S-Smart Software Solutions (CODESYS)",
            "CODESYS Control Win V3 / RTE V3 (V3.5 SP19+)",
            "CODESYS Development System V3.5 (PLCopenXML + Symbol Configuration + WebVisu CSV)",
            "DS2_CODESYS_MAIN",
            ListModule.Map(FuncConvert.FromFunc<VendorUserFbSpec, string>(fb => fb.Name), prog.UserFbs),
            prog.UserFbs.Length,
            prog.UserFbBodyRungCount,
            prog.FlatRungCount,
            prog.MinimizedRungCount,
            uf_rung_count,
            prog.RungReductionPct,
            outputBoundTagCount,
            projectXml,
            userFbSt,
            symbolConfigXml,
            webvisuTagsCsv,
            userfbExtractionKey);
    }
}
