using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia;

public static partial class TiaHardwareAmlAndOpennessEmitter
{
    /// <summary>V18, V19 or V20, compared after trimming and upper-casing; null is not allowed.</summary>
    internal static bool isAllowedTiaVersion(string tiaVersion)
    {
        if (tiaVersion == null) return false;
        string v = tiaVersion.Trim().ToUpperInvariant();
        return ContainsString(v, v, allowedTiaVersions);
    }

    /// <summary>(Name, DataTypeName, LogicalAddress) of every PlcTag in a SimaticML tag table.</summary>
    internal static FSharpList<Tuple<string, string, string>> readPlcTags(string plcTagsXml)
    {
        XDocument doc = XDocument.Parse(plcTagsXml ?? "");
        string text(XElement attrs, string name) => attrs?.Element(XName.Get(name))?.Value ?? "";
        return ListModule.OfSeq(doc.Descendants(XName.Get("SW.Tags.PlcTag")).Select(tag =>
        {
            XElement attrs = tag.Element(XName.Get("AttributeList"));
            return Tuple.Create(text(attrs, "Name"), text(attrs, "DataTypeName"), text(attrs, "LogicalAddress"));
        }));
    }

    /// <summary>A CAEX attribute: its name, XML Schema data type and value.</summary>
    internal static XElement attribute(string name, string dataType, string value) =>
        new XElement(XName.Get("Attribute"),
            new XAttribute(XName.Get("Name"), name),
            new XAttribute(XName.Get("AttributeDataType"), dataType),
            new XElement(XName.Get("Value"), value ?? ""));

    /// <summary>A CAEX InternalElement with its name, ID and child nodes.</summary>
    internal static XElement element(string name, string id, FSharpList<object> children) =>
        new XElement(XName.Get("InternalElement"),
            new XAttribute(XName.Get("Name"), name),
            new XAttribute(XName.Get("ID"), id),
            children.ToArray());

    /// <summary>
    /// The CAx import document: one S7-1500 station with rail, CPU and the signal modules holding
    /// their tags, and the symbols without a physical address listed under the PLC tag table.
    /// </summary>
    internal static string renderAml(string tiaVersion, string projectName, FSharpList<TiaIoModule> modules, FSharpList<string> unbound)
    {
        string project = string.IsNullOrWhiteSpace(projectName) ? "MELRONOR_PROJECT" : projectName;
        string id(string seed) => VendorUserFbIr.deterministicGuid("melronor-tia-aml:", project + ":" + seed);
        string num(int n) => n.ToString(CultureInfo.InvariantCulture);

        XElement cpu = element("PLC_1", id("cpu"), ListModule.OfArray(new object[]
        {
            attribute("TypeName", "xs:string", "CPU 1515-2 PN"),
            attribute("TypeIdentifier", "xs:string", "OrderNumber:6ES7 515-2AM02-0AB0"),
            attribute("PositionNumber", "xs:integer", "1"),
            attribute("TiaVersion", "xs:string", tiaVersion),
            role("DeviceItem")
        }));
        XElement rail = element("Rail_0", id("rail"), ListModule.OfArray(new object[] { attribute("TypeName", "xs:string", "Rail"), role("DeviceItem") }));
        rail.Add(cpu);
        foreach (TiaIoModule m in modules)
        {
            XElement module = element(m.NameValue, id("module:" + m.NameValue), ListModule.OfArray(new object[]
            {
                attribute("TypeName", "xs:string", m.TypeNameValue),
                attribute("TypeIdentifier", "xs:string", "OrderNumber:" + m.OrderNumberValue),
                attribute("PositionNumber", "xs:integer", num(m.PositionValue)),
                attribute("Kind", "xs:string", m.KindValue),
                attribute("StartAddress", "xs:integer", num(m.StartByteValue)),
                role("DeviceItem")
            }));
            foreach (object channel in ListModule.Map(ChannelElementFactory(m.NameValue), m.ChannelsValue))
                module.Add(channel);
            rail.Add(module);
        }
        XElement station = element("S7-1500_Station", id("station"), ListModule.OfArray(new object[] { role("Device") }));
        station.Add(rail);

        XElement tagTable = element("MELRONOR_IO_Tags", id("tag-table"), ListModule.OfArray(new object[] { role("TagTable") }));
        foreach (string name in unbound)
            tagTable.Add(element(name, id("unbound:" + name), ListModule.OfArray(new object[]
            {
                attribute("LogicalAddress", "xs:string", ""),
                attribute("Comment", "xs:string", "No physical address; kept in the PLC data blocks."),
                role("Tag")
            })));

        XElement hierarchy = new XElement(XName.Get("InstanceHierarchy"), new XAttribute(XName.Get("Name"), project));
        hierarchy.Add(new XElement(XName.Get("Version"), "1.0"), station, tagTable);

        XElement root = new XElement(XName.Get("CAEXFile"),
            new XAttribute(XName.Get("SchemaVersion"), "2.15"),
            new XAttribute(XName.Get("FileName"), "siemens_tia_hw_config.aml"),
            new XAttribute(XNamespace.Xmlns + "xs", "http://www.w3.org/2001/XMLSchema"),
            new XElement(XName.Get("AdditionalInformation"), new XAttribute(XName.Get("AutomationMLVersion"), "2.0")),
            new XElement(XName.Get("AdditionalInformation"),
                new XAttribute(XName.Get("Generator"), "DS Studio Melronor.Export.PlcVendors"),
                new XAttribute(XName.Get("TiaVersion"), tiaVersion),
                new XAttribute(XName.Get("VendorIdeImport"), "NOT_RUN")),
            hierarchy);
        return new XDocument(new XDeclaration("1.0", "utf-8", null), root).Declaration + "\n" + root.ToString() + "\n";
    }
}
