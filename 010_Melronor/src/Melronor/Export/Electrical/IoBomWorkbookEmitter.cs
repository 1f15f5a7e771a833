/*
 * Builds the typed I/O and hardware bill-of-materials export for a control project. It takes
 * channel rows and module sizing from IoChannelPlan and records them in JSON metadata. It then
 * walks the sized modules in order to fill three outputs at once: an EPLAN parts XML, an
 * AutomationML rack hierarchy, and a device sheet. A slot counter and the device-row list are
 * shared across all modules in that walk, so module order decides slot numbers and row order. The
 * results come back as HTML, CSV, Markdown, JSON, XML, AML and xlsx artifacts inside one
 * EngineeringExport.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Export.Abstractions.IoChannelPlan;

namespace Melronor.Export.Electrical;

public static partial class IoBomWorkbookEmitter
{
    /// <summary>
    /// Returns the metadata object together with seven artifacts. The HTML, Markdown, CSV and
    /// workbook contents all come from the same ioHeaders/ioRows and parts/sizeRows lists, so the
    /// formats agree with each other.
    /// </summary>
    public static EngineeringExport ioBomLegacy(ControlProjectIr ir, JsonObject options)
    {
        // Checks the options against the common report keys plus the three keys this export reads:
        // sparePercent, vendor and partsOverrides.
        ReportHelpers.allowedKeys(options,
            ListModule.Append(ReportHelpers.commonKeys, ListModule.OfArray(new[] { "sparePercent", "vendor", "partsOverrides" })));

        var rows = IoChannelPlan.channels(ir);
        // The sizing tuple holds the spare percent, the vendor and the per-kind module sizings.
        // The spare percent is numeric, as its "0.###" formatting below shows.
        var sizingPlan = IoChannelPlan.makeSizing(options, rows);
        var vendor = sizingPlan.Item2;
        var spare = sizingPlan.Item1;
        var modules = sizingPlan.Item3;
        var metadata = ReportHelpers.metadata(ir, options, "iobom");
        metadata["sparePercent"] = JsonValue.Create(spare);
        // Only the policy text is recorded here; this method does no arithmetic on it. As a worked
        // case of the stated rule, 10 used channels at sparePercent 20 give ceil(10 × 1.2) = 12
        // target channels.
        metadata["sparePolicy"] = JsonValue.Create("ceil(used * (1 + sparePercent/100)); unused capacity reported separately");
        metadata["vendor"] = JsonValue.Create(vendor);
        metadata["procurementStatus"] = JsonValue.Create("ENGINEERING_SELECTION_REQUIRED");
        metadata["importValidation"] = JsonValue.Create("NOT_RUN: EPLAN application import requires target-version review");
        // Rows picked by this filter are listed separately as unallocated, but they still appear
        // in the full channels array below.
        var unallocated = ListModule.Filter<IoChannelRow>(UnsupportedTextRowFilter.Instance, rows);
        metadata["unallocatedChannels"] = EngineeringCommon.array(SeqModule.Map<IoChannelRow, JsonNode>(ChannelRowJsonMapper.Instance, unallocated));
        metadata["channels"] = EngineeringCommon.array(SeqModule.Map<IoChannelRow, JsonNode>(ChannelRowJsonFunction.Instance, rows));
        metadata["sizing"] = EngineeringCommon.array(SeqModule.Map<IoModuleSizing, JsonNode>(SizingToJsonMapper.Instance, modules));
        var ioHeaders = ListModule.OfArray(new[] { "Channel ID", "Type", "Logical path", "Address", "Data type", "PLC symbol", "Polarity", "Writers", "Safe value", "Release value", "Hardware bound" });
        var ioRows = ListModule.Map<IoChannelRow, FSharpList<string>>(RowToCellsMapper.Instance, rows);
        var parts = ListModule.OfArray(new[] { "Type", "Used", "Target", "Channels/module", "Modules", "Capacity", "Spare", "Part number", "Manufacturer" });
        var sizeRows = ListModule.Map<IoModuleSizing, FSharpList<string>>(SizingToCellsMapper.Instance, modules);
        // Gathers the device-sheet rows in visiting order: one MODULE row per module instance,
        // followed by one row per channel position of that instance.
        var partRows = new List<FSharpList<string>>();
        var parsRoot = new XElement("partsmanagement",
            new XAttribute("project", ir.ProjectName),
            new XAttribute("generator", "DS Studio"),
            new XAttribute("version", "1.0"));
        var amlRoot = new XElement("CAEXFile",
            new XAttribute("SchemaVersion", "2.15"),
            new XAttribute("FileName", "artifact.eplan.aml"));
        amlRoot.Add(new XAttribute(XNamespace.Xmlns + "xs", "http://www.w3.org/2001/XMLSchema"));
        var hierarchy = new XElement("InstanceHierarchy", new XAttribute("Name", ir.ProjectName));
        // The rack ID is the lowercase hex SHA-256 of ProjectUid, so the same UID always yields
        // the same rack ID.
        var rack = new XElement("InternalElement",
            new XAttribute("Name", "Rack-1"),
            new XAttribute("ID", "rack-" + Convert.ToHexString(SHA256.HashData(EngineeringCommon.utf8.GetBytes(ir.ProjectUid))).ToLowerInvariant()));
        // One slot counter runs across all module kinds and is never reset, so the first module
        // instance gets slot 1.
        int slot = 0;
        foreach (var module in modules)
        {
            // A kind sized at zero modules adds no part entry, and the loop below also skips it.
            if (module.Count > 0)
            {
                var part = new XElement("part",
                    new XAttribute("P_ARTICLE_PARTNR", module.Part),
                    new XAttribute("P_ARTICLE_MANUFACTURER", module.Manufacturer),
                    new XAttribute("P_ARTICLE_DESCR1", module.Kind + " module (engineering selection)"),
                    new XAttribute("P_ARTICLE_ORDERQTY", module.Count.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new XAttribute("P_ARTICLE_UNIT", "pcs"),
                    new XAttribute("P_ARTICLE_PRODUCTGROUP", "PLC"));
                part.Add(new XElement("variant", new XAttribute("P_ARTICLE_VARIANT", "1"), new XAttribute("P_ARTICLE_PLCTYPE", module.Manufacturer + " " + module.Kind))); parsRoot.Add(part);
            }
            // These are the rows this module's matcher accepts, kept in the original row order.
            // They are turned into an array so channel positions can index into them.
            var assigned = ListModule.ToArray(ListModule.Filter<IoChannelRow>(new BoundRowMatcher(module), rows));
            for (int mod = 0; mod < module.Count; mod++)
            {
                slot++;
                // Slot 3 gives "=CTRL+R1-A03"; the "00" format only pads, so slot 100 prints three
                // digits. moduleId numbers instances within their own kind, so two kinds can each
                // have a "-1".
                var moduleName = "=CTRL+R1-A" + slot.ToString("00", System.Globalization.CultureInfo.InvariantCulture); var moduleId = $"module-{module.Kind}-{mod + 1}";
                var mdl = new XElement("InternalElement", new XAttribute("Name", moduleName), new XAttribute("ID", moduleId));
                mdl.Add(new object[] { EplanAmlAndPartsEmitter.amlAttr("Rack", "xs:integer", "1"), EplanAmlAndPartsEmitter.amlAttr("Slot", "xs:integer", slot.ToString(System.Globalization.CultureInfo.InvariantCulture)), EplanAmlAndPartsEmitter.amlAttr("PartNumber", "xs:string", module.Part), EplanAmlAndPartsEmitter.amlAttr("ChannelType", "xs:string", module.Kind) });
                partRows.Add(ListModule.OfArray(new[] { moduleName, module.Part, module.Manufacturer, module.Kind, "1", slot.ToString(System.Globalization.CultureInfo.InvariantCulture), "", "", "MODULE" }));
                for (int ch = 0; ch < module.Width; ch++)
                {
                    // Rows fill module instances in sequence. With Width 8, instance 1 at channel
                    // 2 takes row 10. Positions past the end of assigned become spares, and rows
                    // beyond Count × Width get no position.
                    var rowIndex = mod * module.Width + ch;
                    // A null reference stands for an F# None option here, which is why the check
                    // below is a plain null test.
                    var channel = rowIndex < assigned.Length ? FSharpOption<IoChannelRow>.Some(assigned[rowIndex]) : null;
                    var tag = $"{moduleName}:{ch + 1}";
                    var ch2 = new XElement("InternalElement",
                        new XAttribute("Name", "CH" + (ch + 1).ToString("00", System.Globalization.CultureInfo.InvariantCulture)),
                        new XAttribute("ID", moduleId + "-ch-" + (ch + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    // IsSpare is true exactly when no row was placed on this position.
                    ch2.Add(new object[] { EplanAmlAndPartsEmitter.amlAttr("ChannelIndex", "xs:integer", (ch + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)), EplanAmlAndPartsEmitter.amlAttr("IsSpare", "xs:boolean", channel is null ? "true" : "false") });
                    if (channel is not null)
                    {
                        var item = channel.Value; ch2.Add(new object[] { EplanAmlAndPartsEmitter.amlAttr("Address", "xs:string", item.Address), EplanAmlAndPartsEmitter.amlAttr("LogicalPath", "xs:string", item.Logical), EplanAmlAndPartsEmitter.amlAttr("DataType", "xs:string", item.DataType) });
                        // Channel rows leave the part-number column empty; only the MODULE row
                        // carries it. The last two columns hold the row's address and logical
                        // path.
                        partRows.Add(ListModule.OfArray(new[] { tag, "", module.Manufacturer, module.Kind, "1", slot.ToString(System.Globalization.CultureInfo.InvariantCulture), (ch+1).ToString(System.Globalization.CultureInfo.InvariantCulture), item.Address, item.Logical }));
                    }
                    else partRows.Add(ListModule.OfArray(new[] { tag, "", module.Manufacturer, module.Kind, "1", slot.ToString(System.Globalization.CultureInfo.InvariantCulture), (ch+1).ToString(System.Globalization.CultureInfo.InvariantCulture), "", "SPARE" }));
                    mdl.Add(ch2);
                }
                rack.Add(mdl);
            }
        }
        hierarchy.Add(rack);
        amlRoot.Add(hierarchy);
        // Puts the header row in front of the accumulated rows to form the Devices sheet.
        var deviceSheet = FSharpList<FSharpList<string>>.Cons(ListModule.OfArray(new[] { "Device tag","P_ARTICLE_PARTNR","Manufacturer","I/O type","Rack","Slot","Channel","Address","Function" }), SeqModule.ToList(partRows));
        // The fixed explanation text is HTML-encoded before insertion. The spare percent is
        // printed with at most three decimals in the invariant culture.
        var html = ReportHelpers.sourcePanel(options) + "<section class=\"panel\"><p>" + WebUtility.HtmlEncode("Hardware allocation is derived from actual bound typed channels. Logical/unbound ports and text transport are scheduled but excluded from procurement. No actuator, valve, cylinder, CPU or power supply is inferred from a Work name. Parts are engineering selections; EPLAN import and electrical design acceptance are NOT_RUN.") + "</p><p>Spare policy: " + spare.ToString("0.###", ReportHelpers.inv) + "% of used channels, rounded up before module rounding.</p></section><section class=\"panel\"><h2>Module sizing</h2>" + ReportHelpers.table(parts, sizeRows) + "</section><section class=\"panel\"><h2>Typed I/O schedule</h2>" + ReportHelpers.table(ioHeaders, ioRows) + "</section>";
        var md = "# I/O and hardware BOM\n\n" + ReportHelpers.sourceMarkdown(options) + "Hardware allocation is derived from actual bound typed channels. Logical/unbound ports and text transport are scheduled but excluded from procurement. No actuator, valve, cylinder, CPU or power supply is inferred from a Work name. Parts are engineering selections; EPLAN import and electrical design acceptance are NOT_RUN.\n\n" + ReportHelpers.mdTable(parts, sizeRows) + "\n\n" + ReportHelpers.mdTable(ioHeaders, ioRows) + "\n";
        // Every text artifact has CRLF replaced with LF before UTF-8 encoding, so the bytes do not
        // depend on platform line endings. The xlsx artifact receives three sheets, each with its
        // header row consed on.
        return new EngineeringExport(metadata, ListModule.OfArray(new[]
        {
            new EngineeringArtifact("artifact.iobom.html", "text/html;charset=utf-8", EngineeringCommon.utf8.GetBytes(EngineeringCommon.htmlDocument("Typed I/O and hardware BOM", html, string.Empty).Replace("\r\n","\n"))),
            new EngineeringArtifact("artifact.iobom.csv", "text/csv;charset=utf-8", EngineeringCommon.utf8.GetBytes(ReportHelpers.csv(FSharpList<FSharpList<string>>.Cons(ioHeaders, ioRows)).Replace("\r\n","\n"))),
            new EngineeringArtifact("artifact.iobom.md", "text/markdown;charset=utf-8", EngineeringCommon.utf8.GetBytes(md.Replace("\r\n","\n"))),
            EngineeringCommon.jsonArtifact("artifact.iobom.json", metadata),
            new EngineeringArtifact("artifact.eplan.parts.xml", "application/xml;charset=utf-8", EngineeringCommon.utf8.GetBytes(ReportHelpers.xmlText(parsRoot).Replace("\r\n","\n"))),
            new EngineeringArtifact("artifact.eplan.aml", "application/automationml-aml+xml", EngineeringCommon.utf8.GetBytes(ReportHelpers.xmlText(amlRoot).Replace("\r\n","\n"))),
            new EngineeringArtifact("artifact.eplan.devices.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", workbook(ListModule.OfArray(new[]
            {
                Tuple.Create("Devices", deviceSheet),
                Tuple.Create("I-O Schedule", FSharpList<FSharpList<string>>.Cons(ioHeaders, ioRows)),
                Tuple.Create("Module sizing", FSharpList<FSharpList<string>>.Cons(parts, sizeRows))
            })))
        }));
    }
}
