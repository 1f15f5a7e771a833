/*
 * Builds two export documents from an ElectricalPlan: a CAEX 2.15 AutomationML file that nests a
 * PLC, one rack, its infrastructure modules, its I/O modules and their channels, and a
 * parts-management XML listing module and infrastructure articles. renderAml and renderPartsXml
 * produce the text. amlFile and partsFile turn that text into LF-only UTF-8 bytes and check the
 * bytes. They either throw InvalidOperationException with an error code or wrap the bytes as a
 * GeneratedFile. Every element ID comes from idOf, which hashes the project UID with a per-element
 * suffix, so the same plan yields the same IDs. The AML points to the parts file by its fixed file
 * name through an ExternalReference.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using App.Reporting;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical;

public static partial class EplanAmlAndPartsEmitter
{
    /// <summary>
    /// Names written as RoleClass entries by renderAml; any name passed to role must appear here,
    /// otherwise validateAmlStructure reports the requirement as an unresolved role class path.
    /// </summary>
    public static FSharpList<string> roleClasses => ExportConstants.PlcXmlNames.HierarchyNames;

    internal static XNamespace XsiNamespace => ExportConstants.PlcXmlNames.XsiNamespace;

    /// <summary>
    /// The path prefix equals the RoleClassLib name written in renderAml, which is what lets
    /// validateAmlStructure match "AutomationProjectConfigurationRoleClassLib/PLC" against the
    /// declared library/class pairs.
    /// </summary>
    internal static XElement role(string name) =>
        new XElement(XName.Get("RoleRequirements"),
            new XAttribute(XName.Get("RefBaseRoleClassPath"), $"AutomationProjectConfigurationRoleClassLib/{name}"));

    /// <summary>
    /// A CAEX attribute: its name, XML Schema data type and value.
    /// </summary>
    internal static XElement amlAttr(string name, string dataType, string value) =>
        new XElement(XName.Get("Attribute"),
            new XAttribute(XName.Get("Name"), name),
            new XAttribute(XName.Get("AttributeDataType"), dataType),
            new XElement(XName.Get("Value"), value ?? ""));

    /// <summary>
    /// Hashes "ProjectUid|suffix" with SHA-256 and keeps the first 24 lowercase hex digits, so the
    /// suffix "plc" always gives "melronor-" plus 24 hex characters, 33 characters in all.
    /// Identical suffixes give identical IDs, which the uniqueness check then rejects.
    /// </summary>
    internal static string idOf(ControlProjectIr ir, string suffix)
    {
        byte[] bytes = EngineeringCommon.utf8.GetBytes($"{ir.ProjectUid}|{suffix}");
        byte[] hash = SHA256.HashData(bytes);
        return "melronor-" + Convert.ToHexString(hash).ToLowerInvariant()[..24];
    }

    /// <summary>
    /// Only the role decides the tag, and any role other than the three listed shares
    /// "=CTRL+R1-N1"; element names are checked only for being non-empty, so shared tags pass
    /// validation.
    /// </summary>
    internal static string infrastructureTag(InfrastructureModule item) => item.roleValue switch
    {
        "PSU" => "=CTRL+R1-G1",
        "CPU" => "=CTRL+R1-K1",
        "BASE" => "=CTRL+R1-U1",
        _ => "=CTRL+R1-N1"
    };

    /// <summary>
    /// Builds one channel InternalElement under a module; its ID suffix
    /// "{designation}-ch-{channel}" is unique only while designations are unique across the rack.
    /// </summary>
    internal static XElement channelElement(
        ControlProjectIr ir,
        ElectricalPlan plan,
        ModuleAllocation m,
        ChannelPosition c)
    {
        string channelId = idOf(ir, $"{m.designationValue}-ch-{c.channelValue.ToString(CultureInfo.InvariantCulture)}");
        XElement element = new XElement(XName.Get("InternalElement"),
            new XAttribute(XName.Get("Name"), $"CH{c.channelValue:00}"),
            new XAttribute(XName.Get("ID"), channelId));
        // Only DI and AI count as inputs; every other kind text, including unrecognised ones, is
        // written as Output.
        string direction = c.kindValue is "DI" or "AI" ? "Input" : "Output";
        element.Add(
            amlAttr("ChannelIndex", "xs:integer", c.channelValue.ToString(CultureInfo.InvariantCulture)),
            amlAttr("Pin", "xs:integer", c.pinValue.ToString(CultureInfo.InvariantCulture)),
            amlAttr("IsSpare", "xs:boolean", c.rowValue is null ? "true" : "false"),
            amlAttr("Status", "xs:string", c.statusValue),
            amlAttr("LayoutConfirmed", "xs:boolean", c.layoutConfirmedValue ? "true" : "false"),
            amlAttr("Direction", "xs:string", direction),
            amlAttr("TerminalStrip", "xs:string", c.terminalStripValue),
            amlAttr("Terminal", "xs:string", c.terminalValue),
            amlAttr("WireNumber", "xs:string", c.wireNumberValue),
            amlAttr("WireSpec", "xs:string", c.wireSpecValue));
        // These optional values are F# options, where None is represented as null, so a null test
        // means "absent".
        if (!(c.diagnosticCodeOptValue is null))
            element.Add(amlAttr("LayoutDiagnostic", "xs:string", c.diagnosticCodeOptValue.Value));
        // Only assigned channels carry address, data type and safe-state attributes, because all
        // of them come from the row.
        if (!(c.rowValue is null))
        {
            IoChannelPlan.IoChannelRow row = c.rowValue.Value;
            element.Add(
                amlAttr("SymbolicAddress", "xs:string", row.Symbol),
                amlAttr("PLCAddress", "xs:string", row.Address),
                amlAttr("AddressBasis", "xs:string", c.addressBasisValue),
                amlAttr("LogicalPath", "xs:string", row.Logical),
                amlAttr("DataType", "xs:string", row.DataType),
                amlAttr("FunctionText", "xs:string",
                    $"{row.Logical}{(row.Owners.TailOrNull is null ? "" : $" <- {String.Join(";", row.Owners)}")}"),
                amlAttr("SafeState", "xs:string", IoBomWorkbookEmitter.safeStateOf(plan, row)));
        }
        else
        {
            // Spare channels still get a FunctionText, marked so that a pairing gap can be told
            // apart from an ordinary spare.
            string fn = c.statusValue == "PAIRING_GAP" ? "PAIRING_GAP (SPARE)" : "SPARE";
            element.Add(amlAttr("FunctionText", "xs:string", fn));
        }
        if (!(c.relayTagValue is null))
            element.Add(amlAttr("InterposingRelay", "xs:string", c.relayTagValue.Value));
        if (!(c.pairIdValue is null))
            element.Add(amlAttr("DoublePairId", "xs:string", c.pairIdValue.Value));
        // The role requirement is appended after all attributes, so it follows them in document
        // order.
        element.Add(role("PLCChannel"));
        return element;
    }

    /// <summary>
    /// Builds the CAEX tree CAEXFile &gt; InstanceHierarchy &gt; PLC "=CTRL" &gt; rack &gt;
    /// infrastructure and I/O modules &gt; channels, then the role class library, and serialises it
    /// with ReportHelpers.xmlText.
    /// </summary>
    public static string renderAml(ElectricalPlan plan)
    {
        ControlProjectIr ir = plan.Ir;
        RackAllocation rack = plan.Allocation;
        XElement root = new XElement(XName.Get("CAEXFile"),
            new XAttribute(XName.Get("SchemaVersion"), "2.15"),
            new XAttribute(XName.Get("FileName"), "artifact.eplan.aml"));
        // Declaring the prefixes on the root makes the schema-location attribute and xs: data
        // types come out with the xsi and xs prefixes.
        root.Add(new XAttribute(XNamespace.Xmlns + "xsi", XsiNamespace.NamespaceName));
        root.Add(new XAttribute(XNamespace.Xmlns + "xs", "http://www.w3.org/2001/XMLSchema"));
        root.Add(new XAttribute(XsiNamespace + "noNamespaceSchemaLocation", "CAEX_ClassModel_V2.15.xsd"));

        root.Add(new XElement(XName.Get("AdditionalInformation"),
            new XAttribute(XName.Get("AutomationMLVersion"), "2.0")));
        // Import and physical acceptance are always written as NOT_RUN, while procurement and
        // layout status and the diagnostic count come from the rack allocation.
        root.Add(new XElement(XName.Get("AdditionalInformation"),
            new XAttribute(XName.Get("Generator"), "DS Studio Melronor.Export.Electrical"),
            new XAttribute(XName.Get("Vendor"), plan.Vendor),
            new XAttribute(XName.Get("ProcurementStatus"), rack.procurementStatusText),
            new XAttribute(XName.Get("LayoutStatus"), rack.layoutStatusText),
            new XAttribute(XName.Get("DiagnosticCount"), rack.diagnosticList.Length.ToString(CultureInfo.InvariantCulture)),
            new XAttribute(XName.Get("VendorIdeImport"), "NOT_RUN"),
            new XAttribute(XName.Get("PhysicalAcceptance"), "NOT_RUN")));
        // The path matches the file name given by partsFile, tying the AML to the parts document.
        root.Add(new XElement(XName.Get("ExternalReference"),
            new XAttribute(XName.Get("Path"), "artifact.eplan.parts.xml"),
            new XAttribute(XName.Get("Alias"), "EplanParts")));

        XElement hierarchy = new XElement(XName.Get("InstanceHierarchy"),
            new XAttribute(XName.Get("Name"), ir.ProjectName));
        hierarchy.Add(new XElement(XName.Get("Version"), "1.0"));
        // The PLC and rack use fixed suffixes, so their IDs depend only on the project UID; the
        // rack suffix stays "rack-1" whatever the rack number.
        string plcId = idOf(ir, "plc");
        XElement plc = new XElement(XName.Get("InternalElement"),
            new XAttribute(XName.Get("Name"), "=CTRL"),
            new XAttribute(XName.Get("ID"), plcId));
        plc.Add(
            amlAttr("ProjectUid", "xs:string", ir.ProjectUid),
            amlAttr("Vendor", "xs:string", plan.Vendor),
            amlAttr("SparePercent", "xs:double", plan.SparePercent.ToString("0.###", ReportHelpers.inv)),
            amlAttr("UseInterposingRelay", "xs:boolean", plan.UseInterposingRelay ? "true" : "false"));

        // A rack number of 1 gives the name "=CTRL+R1".
        string rackTag = $"=CTRL+R{rack.rackNumber}";
        string rackId = idOf(ir, "rack-1");
        XElement rackElement = new XElement(XName.Get("InternalElement"),
            new XAttribute(XName.Get("Name"), rackTag),
            new XAttribute(XName.Get("ID"), rackId));
        rackElement.Add(amlAttr("Rack", "xs:integer", rack.rackNumber.ToString(CultureInfo.InvariantCulture)));
        // Infrastructure modules are added before I/O modules; their IDs use "infra-{role}", so
        // two items with the same role collide and amlFile then throws.
        foreach (InfrastructureModule item in plan.Infrastructure)
        {
            string tag = infrastructureTag(item);
            string id = idOf(ir, $"infra-{item.roleValue}");
            XElement infrastructure = new XElement(XName.Get("InternalElement"),
                new XAttribute(XName.Get("Name"), tag),
                new XAttribute(XName.Get("ID"), id));
            infrastructure.Add(
                amlAttr("Role", "xs:string", item.roleValue),
                amlAttr("PartNumber", "xs:string", item.partNumberValue),
                amlAttr("Manufacturer", "xs:string", item.manufacturerValue),
                amlAttr("OrderNumber", "xs:string", item.orderNumberValue),
                amlAttr("SelectionBasis", "xs:string", "CATALOG_PRESET"));
            infrastructure.Add(role("PLCModule"));
            rackElement.Add(infrastructure);
        }

        // Module IDs use the designation, so a duplicated designation produces duplicate module
        // and channel IDs and fails verification.
        foreach (ModuleAllocation module in rack.moduleAllocationList)
        {
            string moduleTag = module.designationValue;
            string moduleId = idOf(ir, $"module-{module.designationValue}");
            XElement moduleElement = new XElement(XName.Get("InternalElement"),
                new XAttribute(XName.Get("Name"), moduleTag),
                new XAttribute(XName.Get("ID"), moduleId));
            moduleElement.Add(
                amlAttr("Rack", "xs:integer", module.rackValue.ToString(CultureInfo.InvariantCulture)),
                amlAttr("Slot", "xs:integer", module.slotValue.ToString(CultureInfo.InvariantCulture)),
                amlAttr("PartNumber", "xs:string", module.moduleValue.PartNumber),
                amlAttr("Manufacturer", "xs:string", module.moduleValue.Manufacturer),
                amlAttr("OrderNumber", "xs:string", module.moduleValue.OrderNumber),
                amlAttr("ChannelType", "xs:string", module.kindValue),
                amlAttr("ChannelsPerModule", "xs:integer", module.moduleValue.ChannelsPerModule.ToString(CultureInfo.InvariantCulture)),
                amlAttr("SelectionBasis", "xs:string", module.moduleValue.SelectionBasis),
                amlAttr("TerminalStrip", "xs:string", RackSlotChannelAllocator.terminalStrip(module.kindValue)));
            foreach (ChannelPosition channel in module.channelsValue)
            {
                moduleElement.Add(channelElement(ir, plan, module, channel));
            }
            moduleElement.Add(role("PLCModule"));
            rackElement.Add(moduleElement);
        }
        // The rack's role requirement is added after its modules, and the PLC's after the rack,
        // keeping roles last within each element.
        rackElement.Add(role("Rack"));
        plc.Add(rackElement);

        plc.Add(role("PLC"));
        hierarchy.Add(plc);
        root.Add(hierarchy);

        XElement roleClassLibrary = new XElement(XName.Get("RoleClassLib"),
            new XAttribute(XName.Get("Name"), "AutomationProjectConfigurationRoleClassLib"));
        roleClassLibrary.Add(new XElement(XName.Get("Version"), "1.2.0"));
        // Each name becomes one RoleClass; together with the library name these form the only
        // paths role requirements can resolve to.
        foreach (string name in roleClasses)
        {
            roleClassLibrary.Add(new XElement(XName.Get("RoleClass"), new XAttribute(XName.Get("Name"), name)));
        }
        root.Add(roleClassLibrary);
        return ReportHelpers.xmlText(root);
    }

    /// <summary>
    /// Writes one part per module kind with a positive count, ordered by the given quantity,
    /// followed by one part per infrastructure item ordered as quantity 1.
    /// </summary>
    public static string renderPartsXml(ElectricalPlan plan)
    {
        ControlProjectIr ir = plan.Ir;
        XElement parts = new XElement(XName.Get("partsmanagement"),
            new XAttribute(XName.Get("project"), ir.ProjectName),
            new XAttribute(XName.Get("generator"), "DS Studio"),
            new XAttribute(XName.Get("version"), "1.1"),
            new XAttribute(XName.Get("vendor"), plan.Vendor),
            new XAttribute(XName.Get("procurementStatus"), plan.Allocation.procurementStatusText),
            new XAttribute(XName.Get("layoutStatus"), plan.Allocation.layoutStatusText),
            new XAttribute(XName.Get("importValidation"), "NOT_RUN"));
        foreach (KindSizing item in plan.Allocation.kindSizingList)
        {
            // Kinds with zero or negative counts get no article, so unused module types are left
            // out of the parts list.
            if (item.countValue <= 0) continue;
            XElement part = new XElement(XName.Get("part"),
                new XAttribute(XName.Get("P_ARTICLE_PARTNR"), item.moduleSelection.PartNumber),
                new XAttribute(XName.Get("P_ARTICLE_MANUFACTURER"), item.moduleSelection.Manufacturer),
                new XAttribute(XName.Get("P_ARTICLE_DESCR1"), $"{item.kindText} module ({item.moduleSelection.SelectionBasis})"),
                new XAttribute(XName.Get("P_ARTICLE_ORDERQTY"), item.countValue.ToString(CultureInfo.InvariantCulture)),
                new XAttribute(XName.Get("P_ARTICLE_UNIT"), "pcs"),
                new XAttribute(XName.Get("P_ARTICLE_PRODUCTGROUP"), "PLC"),
                new XAttribute(XName.Get("P_ARTICLE_ORDERNR"), item.moduleSelection.OrderNumber),
                new XAttribute(XName.Get("P_ARTICLE_SELECTIONBASIS"), item.moduleSelection.SelectionBasis));
            part.Add(new XElement(XName.Get("variant"),
                new XAttribute(XName.Get("P_ARTICLE_VARIANT"), "1"),
                new XAttribute(XName.Get("P_ARTICLE_PLCTYPE"), $"{item.moduleSelection.Manufacturer} {item.kindText}"),
                new XAttribute(XName.Get("P_ARTICLE_CHANNELS"), item.widthValue.ToString(CultureInfo.InvariantCulture))));
            parts.Add(part);
        }
        foreach (InfrastructureModule item in plan.Infrastructure)
        {
            XElement part = new XElement(XName.Get("part"),
                new XAttribute(XName.Get("P_ARTICLE_PARTNR"), item.partNumberValue),
                new XAttribute(XName.Get("P_ARTICLE_MANUFACTURER"), item.manufacturerValue),
                new XAttribute(XName.Get("P_ARTICLE_DESCR1"), $"{item.roleValue} preset (CATALOG_PRESET)"),
                new XAttribute(XName.Get("P_ARTICLE_ORDERQTY"), "1"),
                new XAttribute(XName.Get("P_ARTICLE_UNIT"), "pcs"),
                new XAttribute(XName.Get("P_ARTICLE_PRODUCTGROUP"), "PLC"),
                new XAttribute(XName.Get("P_ARTICLE_ORDERNR"), item.orderNumberValue),
                new XAttribute(XName.Get("P_ARTICLE_SELECTIONBASIS"), "CATALOG_PRESET"));
            part.Add(new XElement(XName.Get("variant"),
                new XAttribute(XName.Get("P_ARTICLE_VARIANT"), "1"),
                new XAttribute(XName.Get("P_ARTICLE_PLCTYPE"), $"{item.manufacturerValue} {item.roleValue}")));
            parts.Add(part);
        }
        return ReportHelpers.xmlText(parts);
    }

    /// <summary>
    /// Flattens every error list in input order and returns Ok when none remain; for example Ok,
    /// Error [a] and Error [b; c] give Error [a; b; c].
    /// </summary>
    internal static FSharpResult<Unit, FSharpList<string>> collect(
        FSharpList<FSharpResult<Unit, FSharpList<string>>> results)
    {
        FSharpList<string> errors = ListModule.OfSeq(
            results.SelectMany(result => result.IsError ? result.ErrorValue : FSharpList<string>.Empty));
        return errors.IsEmpty
            ? FSharpResult<Unit, FSharpList<string>>.NewOk(null!)
            : FSharpResult<Unit, FSharpList<string>>.NewError(errors);
    }

    /// <summary>
    /// CAEX structure of a well-formed document: a CAEXFile 2.15 root with an instance
    /// hierarchy, every internal element named and carrying an ID of its own, and every role
    /// requirement pointing at a role class that the document declares.
    /// </summary>
    internal static FSharpResult<Unit, FSharpList<string>> validateAmlStructure(byte[] bytes, Unit unitVar)
    {
        // Parse throws on malformed XML, which is why verifyAml checks well-formedness before
        // calling this.
        XDocument doc = XDocument.Parse(EngineeringCommon.utf8.GetString(bytes));
        XElement root = doc.Root;
        // Wraps one rule as a Result so that all rules can be combined by collect.
        FSharpResult<Unit, FSharpList<string>> check(bool ok, string message) => ok
            ? FSharpResult<Unit, FSharpList<string>>.NewOk(null!)
            : FSharpResult<Unit, FSharpList<string>>.NewError(FSharpList<string>.Cons(message, FSharpList<string>.Empty));
        var elements = root.Descendants(XName.Get("InternalElement")).ToList();
        // A missing ID becomes "", so two elements without IDs fail both the missing-ID and the
        // uniqueness checks.
        var ids = elements.Select(e => (string)e.Attribute(XName.Get("ID")) ?? "").ToList();
        // Declared paths are "LibraryName/RoleClassName", taken only from RoleClassLib elements
        // directly under the root and their direct RoleClass children.
        var declaredRoles = root.Elements(XName.Get("RoleClassLib"))
            .SelectMany(lib => lib.Elements(XName.Get("RoleClass")).Select(rc => $"{(string)lib.Attribute(XName.Get("Name"))}/{(string)rc.Attribute(XName.Get("Name"))}"))
            .ToHashSet(StringComparer.Ordinal);
        // A missing path becomes "", which never matches a declared path because those always
        // contain a slash; Distinct lists each unresolved path once.
        var unresolved = root.Descendants(XName.Get("RoleRequirements"))
            .Select(r => (string)r.Attribute(XName.Get("RefBaseRoleClassPath")) ?? "")
            .Where(path => !declaredRoles.Contains(path)).Distinct().ToList();
        // Every rule is evaluated even after one fails, so a single run reports all broken rules
        // together.
        return collect(ListModule.OfArray(new[]
        {
            check(root.Name.LocalName == "CAEXFile", $"root element is {root.Name.LocalName}, not CAEXFile"),
            check((string)root.Attribute(XName.Get("SchemaVersion")) == "2.15", "CAEXFile SchemaVersion is not 2.15"),
            check(root.Elements(XName.Get("InstanceHierarchy")).Any(), "no InstanceHierarchy"),
            check(elements.All(e => !string.IsNullOrEmpty((string)e.Attribute(XName.Get("Name")))), "an InternalElement has no Name"),
            check(ids.All(id => id != ""), "an InternalElement has no ID"),
            check(ids.Distinct(StringComparer.Ordinal).Count() == ids.Count, "InternalElement IDs are not unique"),
            check(unresolved.Count == 0, "unresolved role class path(s): " + string.Join(", ", unresolved))
        }));
    }

    /// <summary>
    /// A well-formedness failure returns at once as a one-message error list; only well-formed
    /// bytes reach the structural checks.
    /// </summary>
    public static FSharpResult<Unit, FSharpList<string>> verifyAml(byte[] bytes)
    {
        FSharpResult<Unit, string> fw = XmlSchemaVerifier.wellFormed(bytes);
        if (fw.IsError)
            return FSharpResult<Unit, FSharpList<string>>.NewError(
                FSharpList<string>.Cons(fw.ErrorValue, FSharpList<string>.Empty));
        return validateAmlStructure(bytes, null);
    }

    public static GeneratedFile amlFile(ElectricalPlan plan)
    {
        string documentText = renderAml(plan);
        // CRLF is turned into LF before encoding, so the checked and returned bytes do not depend
        // on the platform's newline.
        byte[] bytes = EngineeringCommon.utf8.GetBytes(documentText.Replace("\r\n", "\n"));
        FSharpResult<Unit, FSharpList<string>> check = verifyAml(bytes);
        // Any structural error aborts the export with EXPORT-E500_AML_STRUCTURE and every message
        // joined by "; ".
        return check.IsError
            ? throw new InvalidOperationException(
                $"EXPORT-E500_AML_STRUCTURE: {String.Join("; ", check.ErrorValue)}")
            : GeneratedFiles.ofBytes("artifact.eplan.aml", "application/automationml-aml+xml",
                ExportProvenance.structural("CAEX-215-STRUCT-1"), bytes);
    }

    public static GeneratedFile partsFile(ElectricalPlan plan)
    {
        string documentText = renderPartsXml(plan);
        byte[] bytes = EngineeringCommon.utf8.GetBytes(documentText.Replace("\r\n", "\n"));
        // The parts document is only checked for well-formedness, with no structural rules, before
        // being wrapped.
        FSharpResult<Unit, string> wf = XmlSchemaVerifier.wellFormed(bytes);
        return wf.IsError
            ? throw new InvalidOperationException($"EXPORT-E500_PARTS_XML: {wf.ErrorValue}")
            : GeneratedFiles.ofBytes("artifact.eplan.parts.xml", "application/xml;charset=utf-8",
                ExportProvenance.structural("EPLAN-PARTS-WELLFORMED-1"), bytes);
    }
}
