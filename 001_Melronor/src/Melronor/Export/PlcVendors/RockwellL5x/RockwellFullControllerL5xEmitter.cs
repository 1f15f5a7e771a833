using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.RockwellL5x;

/// <summary>
/// Full Studio 5000 controller package around the AOI bundle: the controller project L5X, one
/// AOI-only L5X per Add-On Instruction, the local chassis I/O modules the Logix I/O point map
/// uses, Logix tag renames and name findings.
/// </summary>
public static class RockwellFullControllerL5xEmitter
{
    internal static readonly Regex localPoint = new Regex(@"^Local:(\d+):([IO])\.(?:Data\.(\d+)|Ch(\d+)Data)$", RegexOptions.CultureInvariant);

    /// <summary>(kind, catalog number, capacity) of the chassis module a point of this form needs.</summary>
    internal static Tuple<string, string, int> moduleOf(bool isOutput, bool isDiscrete)
    {
        if (!isOutput) return isDiscrete ? Tuple.Create("DI", "1756-IB32", 32) : Tuple.Create("AI", "1756-IF16", 16);
        return isDiscrete ? Tuple.Create("DO", "1756-OB32", 32) : Tuple.Create("AO", "1756-OF8", 8);
    }

    public static RockwellFullControllerPackage generate(RockwellL5xAoiBundle aoiBundle, VendorUserFbProgram prog, int scanPeriodMs, string projectName)
    {
        string projectL5x = aoiBundle.Studio5000L5xXml;
        XDocument doc = XDocument.Parse(projectL5x);
        XElement controller = doc.Root.Element("Controller");
        string controllerName = (string)controller?.Attribute("Name") ?? VendorUserFbIr.cleanVendorSlug(projectName ?? "");

        // AOI-only exports carry the definition as Target inside a context controller.
        var aoiOnly = new List<Tuple<string, string>>();
        foreach (XElement aoi in doc.Descendants("AddOnInstructionDefinition"))
        {
            string name = (string)aoi.Attribute("Name") ?? "";
            var def = new XElement(aoi);
            def.SetAttributeValue("Use", "Target");
            var single = new XElement("RSLogix5000Content",
                new XAttribute("SchemaRevision", "1.0"), new XAttribute("SoftwareRevision", "33.00"), new XAttribute("TargetName", name),
                new XAttribute("TargetType", "AddOnInstructionDefinition"), new XAttribute("ContainsContext", "true"),
                new XElement("Controller", new XAttribute("Use", "Context"), new XAttribute("Name", controllerName),
                    new XElement("AddOnInstructionDefinitions", def)));
            aoiOnly.Add(Tuple.Create(name + ".L5X", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n" + single.ToString().Replace("\r\n", "\n") + "\n"));
        }

        FSharpMap<string, string> pointMap = RockwellL5xAoiEmitter.buildLogixIoPointMap(prog.Globals);
        var placed = new List<Tuple<Tuple<int, string, string, int>, LogixIoPoint>>();
        foreach (VendorGlobalSym g in prog.Globals)
        {
            FSharpOption<string> point = MapModule.TryFind(g.Name, pointMap);
            if (point == null) continue;
            Match m = localPoint.Match(point.Value);
            if (!m.Success) continue;
            bool isOutput = string.Equals(m.Groups[2].Value, "O");
            var module = moduleOf(isOutput, m.Groups[3].Success);
            string declared = g.Binding is VendorAddressBinding.ExplicitHardware hw ? hw.rawAddr.Trim() : "";
            int slot = int.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            placed.Add(Tuple.Create(Tuple.Create(slot, module.Item1, module.Item2, module.Item3),
                new LogixIoPoint(g.Name, point.Value, slot, isOutput ? "OUTPUT" : "INPUT", g.DataType, declared)));
        }
        var modules = placed.GroupBy(p => p.Item1).OrderBy(grp => grp.Key.Item1)
            .Select(grp => new LogixModule(grp.Key.Item1, grp.Key.Item2 + "_Slot" + grp.Key.Item1, grp.Key.Item3, grp.Key.Item2, grp.Key.Item4, grp.Count(),
                ListModule.OfSeq(grp.Select(p => p.Item2)))).ToList();

        var renames = new List<Tuple<string, string>>();
        foreach (VendorGlobalSym g in prog.Globals)
        {
            Tuple<string, bool> renamed = VendorAddressValidation.logixTagRename(g.Name);
            if (renamed.Item2) renames.Add(Tuple.Create(g.Name, renamed.Item1));
        }
        int unbound = prog.Globals.Count(g => g.Binding.IsUnboundInternal);
        FSharpList<VendorAddressFinding> findings = VendorAddressValidation.logixNameFindings(ListModule.Map(FSharpFunc<VendorGlobalSym, string>.FromConverter(g => g.Name), prog.Globals));

        string hashInput = string.Concat(projectL5x, "\n---\n", string.Join("\n---\n", aoiOnly.Select(p => p.Item2)));
        string sha = "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(hashInput))).ToLowerInvariant();
        return new RockwellFullControllerPackage(controllerName, projectL5x, ListModule.OfSeq(aoiOnly), ListModule.OfSeq(modules), ListModule.OfSeq(renames),
            placed.Count, unbound, findings, sha);
    }

    public static FSharpResult<Unit, FSharpList<string>> verifyAoiOnly(byte[] xmlBytes) =>
        XmlSchemaVerifier.requireElements(xmlBytes, ListModule.OfArray(new[] { "RSLogix5000Content", "Controller", "AddOnInstructionDefinitions", "AddOnInstructionDefinition" }));

    public static FSharpResult<Unit, FSharpList<string>> verifyProject(byte[] xmlBytes) =>
        XmlSchemaVerifier.requireElements(xmlBytes, ListModule.OfArray(new[] { "RSLogix5000Content", "Controller", "Modules", "Tags", "Programs", "Tasks" }));

    public static VerificationProvenance provenanceOf(FSharpFunc<byte[], FSharpResult<Unit, FSharpList<string>>> verifier, byte[] xmlBytes) =>
        verifier.Invoke(xmlBytes).IsError ? ExportProvenance.notRun : ExportProvenance.structural("ROCKWELL-L5X-STRUCT-1");
}
