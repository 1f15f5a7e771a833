using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using AddressValidation;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.LsXgi;

/// <summary>
/// LS XGI I/O parameter (ls_xgi_io_param.xml): CPU, XGL-EFMTB Ethernet endpoint and one I/O module
/// per base/slot that the user-FB bundle's global variables address (%IX/%QX/%ID/%QD b.s.p).
/// </summary>
public static class XgiHardwareParamEmitter
{
    public static FSharpList<string> allowedCpuModels => XgiRowComparers.CpuModelNames;

    public static bool isIpv4(string text) => XgiRowComparers.Ipv4Pattern.IsMatch((text ?? "").Trim());

    /// <summary>(kind, module, points) of the module a channel of this area and size needs.</summary>
    internal static Tuple<string, string, int> moduleOf(string area, string size)
    {
        bool bit = string.Equals(size, "X");
        if (string.Equals(area, "I"))
            return bit ? Tuple.Create("DI", "XGI-D28A", 64) : Tuple.Create("AI", "XGF-AV8A", 8);
        return bit ? Tuple.Create("DO", "XGQ-TR8A", 64) : Tuple.Create("AO", "XGF-DV4A", 4);
    }

    internal static string attr(XElement e, string name) => (string)e.Attribute(name) ?? "";

    public static XgiHardwareParam build(string cpuModel, string ethernetIp, int xgtServerPort, XgiUserFbBundle bundle)
    {
        // An unknown CPU falls back to the first allowed model, as the option default does.
        string cpu = ListModule.Contains((cpuModel ?? "").Trim().ToUpperInvariant(), allowedCpuModels) ? cpuModel.Trim().ToUpperInvariant() : allowedCpuModels.Head;
        var fixedSlots = ListModule.OfArray(new[] { Tuple.Create(0, "POWER", "XGP-ACF2"), Tuple.Create(1, "CPU", cpu), Tuple.Create(2, "ETHERNET", "XGL-EFMTB") });

        var placed = new List<Tuple<Tuple<int, int, string, string, int>, XgiChannelRow>>();
        var unbound = new List<IoChannelPlan.IoChannelRow>();
        var findings = new List<VendorAddressFinding>();
        var symbols = XDocument.Parse(bundle.XgiNativeXml).Descendants("GlobalVariables").Elements("Symbol");
        foreach (var s in symbols)
        {
            string name = attr(s, "Name"), address = attr(s, "Address").Trim().ToUpperInvariant(), dataType = attr(s, "Type"), comment = attr(s, "Comment");
            var m = XgiRowComparers.AddressPattern.Match(address);
            // Only %I/%Q base.slot.point addresses are hardware channels; memory and unaddressed
            // globals need no module.
            if (!m.Success) continue;
            var module = moduleOf(m.Groups[1].Value, m.Groups[2].Value);
            string direction = string.Equals(m.Groups[1].Value, "I") ? "INPUT" : "OUTPUT";
            // Auto-placed template I/O is logical only (zero procurement): it is listed, not racked.
            if (comment.StartsWith("AutoTemplateIo (LOGICAL_UNBOUND", StringComparison.OrdinalIgnoreCase))
            {
                unbound.Add(new IoChannelPlan.IoChannelRow(name, module.Item1, name, address, dataType, FSharpList<string>.Empty, "", false, name, "", direction, "", attr(s, "InitValue"), "LS_XGI", 1.0, 0.0, ""));
                continue;
            }
            int b = int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture), slot = int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture), point = int.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture);
            if (point >= module.Item3)
                findings.Add(new VendorAddressFinding("XGI_POINT_OUT_OF_MODULE", AddressCollisionValidator.errorSeverity, name, address,
                    $"Point {point} of {address} exceeds the {module.Item3} points of {module.Item2} in base {b} slot {slot}."));
            placed.Add(Tuple.Create(Tuple.Create(b, slot, module.Item1, module.Item2, module.Item3),
                new XgiChannelRow(point, address, name, name, dataType, direction, "DECLARED_ADDRESS")));
        }

        var ioSlots = placed.GroupBy(p => p.Item1).OrderBy(g => g.Key.Item1).ThenBy(g => g.Key.Item2).ThenBy(g => g.Key.Item3, StringComparer.Ordinal)
            .Select(g => new XgiIoModuleSlot(g.Key.Item1, g.Key.Item2, g.Key.Item3, g.Key.Item4, g.Key.Item5, g.Count(), ListModule.OfSeq(g.Select(p => p.Item2).OrderBy(r => r)))).ToList();
        // One slot takes one module, so two kinds addressed into the same base/slot collide.
        foreach (var clash in ioSlots.GroupBy(x => Tuple.Create(x.Base, x.Slot)).Where(g => g.Count() > 1))
            findings.Add(new VendorAddressFinding("XGI_SLOT_KIND_CONFLICT", AddressCollisionValidator.errorSeverity, string.Join("+", clash.Select(x => x.Kind)), $"{clash.Key.Item1}.{clash.Key.Item2}",
                $"Base {clash.Key.Item1} slot {clash.Key.Item2} is addressed as {string.Join(" and ", clash.Select(x => x.Kind))}."));
        unbound.Sort((x, y) => string.CompareOrdinal(x.Id, y.Id));

        var channel = new Func<XgiChannelRow, XElement>(r => new XElement("Channel", new XAttribute("Point", r.Point), new XAttribute("Address", r.Address),
            new XAttribute("Symbol", r.Symbol), new XAttribute("DataType", r.DataType), new XAttribute("Direction", r.Direction)));
        var doc = new XElement("XgiIoParameter",
            new XAttribute("Schema", "melronor-ls-xgi-io-param/1"), new XAttribute("Project", bundle.ProgramName ?? ""),
            new XElement("Base", new XAttribute("Index", 0),
                fixedSlots.Select(f => new XElement("FixedModule", new XAttribute("Slot", f.Item1), new XAttribute("Kind", f.Item2), new XAttribute("Model", f.Item3))),
                new XElement("Ethernet", new XAttribute("Module", "XGL-EFMTB"), new XAttribute("IpAddress", ethernetIp ?? ""), new XAttribute("XgtServerPort", xgtServerPort))),
            new XElement("IoModules", ioSlots.Select(x => new XElement("IoModule", new XAttribute("Base", x.Base), new XAttribute("Slot", x.Slot), new XAttribute("Kind", x.Kind),
                new XAttribute("Model", x.Module), new XAttribute("Points", x.Points), new XAttribute("Used", x.Used), x.Channels.Select(channel)))),
            new XElement("LogicalUnbound", unbound.Select(r => new XElement("Channel", new XAttribute("Symbol", r.Symbol), new XAttribute("Address", r.Address),
                new XAttribute("DataType", r.DataType), new XAttribute("Direction", r.Direction)))),
            new XElement("Status", new XAttribute("vendorIdeImport", "NOT_RUN"), new XAttribute("physicalAcceptance", "NOT_RUN")));
        string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + doc.ToString().Replace("\r\n", "\n") + "\n";
        string sha = "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(xml))).ToLowerInvariant();
        return new XgiHardwareParam(cpu, ethernetIp, xgtServerPort, fixedSlots, ListModule.OfSeq(ioSlots), ListModule.OfSeq(unbound), ListModule.OfSeq(findings), xml, sha);
    }

    public static FSharpResult<Unit, FSharpList<string>> verify(byte[] xmlBytes) =>
        XmlSchemaVerifier.requireElements(xmlBytes, ListModule.OfArray(new[] { "XgiIoParameter", "Base", "FixedModule", "Ethernet", "IoModules" }));

    public static VerificationProvenance provenanceOf(byte[] xmlBytes) =>
        verify(xmlBytes).IsError ? ExportProvenance.notRun : ExportProvenance.structural("LS-XGI-IO-PARAM-1");
}
