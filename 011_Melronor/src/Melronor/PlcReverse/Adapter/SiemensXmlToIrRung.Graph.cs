using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Melronor.PlcReverse.Ingestion;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Adapter;

public static partial class SiemensXmlToIrRung
{
    /// <summary>The attribute's value, or "" when the element does not carry it.</summary>
    internal static string attrValue(XElement el, string name)
    {
        XAttribute a = el.Attribute(XName.Get(name));
        return a == null ? "" : a.Value;
    }

    /// <summary>A part pin that receives power flow or an operand, not one that drives a wire.</summary>
    private static bool isInputPin(string pin) =>
        pin.StartsWith("in", StringComparison.OrdinalIgnoreCase) || pin.Equals("pre", StringComparison.OrdinalIgnoreCase) || pin.Equals("operand", StringComparison.OrdinalIgnoreCase) || pin.Equals("en", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The condition on one pin from the wires that reach it: the power rail is always true, a
    /// driving pin of another part gives that part's condition (condFromPart), a variable gives
    /// its contact; several sources are ORed. An unwired pin is neutral (always true).
    /// </summary>
    internal static CoilCondition TraceWireCondition(NetGraph g, FSharpSet<Tuple<string, string>> visited, Tuple<string, string> key, Unit unitVar)
    {
        FSharpSet<Tuple<string, string>> path = visited.Add(key);
        if (!g.pinWiresByPin.TryGetValue(key, out FSharpList<FSharpList<WireEndpoint>> wires))
            return CoilCondition.AlwaysTrue;
        var alternatives = new List<CoilCondition>();
        foreach (FSharpList<WireEndpoint> wire in wires)
            foreach (WireEndpoint ep in wire)
            {
                if (ep.IsEpPowerrail)
                    alternatives.Add(CoilCondition.AlwaysTrue);
                else if (ep is WireEndpoint.EpPartPin pp && !isInputPin(pp._pin))
                    alternatives.Add(condFromPart(g, path, pp._uid, pp._pin));
                else if (ep is WireEndpoint.EpAccess acc && g.accessNames.TryGetValue(acc._uid, out string name))
                    alternatives.Add(CoilCondition.NewVar(name));
            }
        if (alternatives.Count == 0 || alternatives.Any(c => c.IsAlwaysTrue))
            return CoilCondition.AlwaysTrue;
        CoilCondition[] distinct = alternatives.Distinct().ToArray();
        return distinct.Length == 1 ? distinct[0] : CoilCondition.NewOr(distinct);
    }

    private static string accessText(XElement access)
    {
        XElement symbol = access.Elements().FirstOrDefault(e => e.Name.LocalName == "Symbol");
        if (symbol != null)
            return string.Join(".", symbol.Elements().Where(e => e.Name.LocalName == "Component").Select(c => attrValue(c, "Name")));
        XElement constant = access.Descendants().FirstOrDefault(e => e.Name.LocalName == "ConstantValue");
        return constant == null ? "" : constant.Value.Trim();
    }

    /// <summary>
    /// The wiring graph of one FlgNet: parts by UId (kind, negated operand, instance name),
    /// access names by UId, for every named pin the other endpoints of each wire touching it,
    /// each part's pin names, and the coils (Coil, SCoil, RCoil) in document order.
    /// </summary>
    internal static NetGraph buildGraph(XElement flgNet)
    {
        var parts = new Dictionary<string, Tuple<string, bool, FSharpOption<string>>>();
        var accesses = new Dictionary<string, string>();
        var coils = new List<Tuple<string, string>>();
        foreach (XElement e in flgNet.Descendants())
        {
            if (e.Name.LocalName == "Part")
            {
                string uid = attrValue(e, "UId");
                string kind = attrValue(e, "Name");
                bool negated = e.Elements().Any(x => x.Name.LocalName == "Negated");
                XElement inst = e.Elements().FirstOrDefault(x => x.Name.LocalName == "Instance");
                parts[uid] = Tuple.Create(kind, negated, inst == null ? null : FSharpOption<string>.Some(accessText(inst)));
                if (kind == "Coil" || kind == "SCoil" || kind == "RCoil")
                    coils.Add(Tuple.Create(uid, kind));
            }
            else if (e.Name.LocalName == "Access")
            {
                accesses[attrValue(e, "UId")] = accessText(e);
            }
        }
        var pinWires = new Dictionary<Tuple<string, string>, List<FSharpList<WireEndpoint>>>();
        var pinsByUid = new Dictionary<string, List<string>>();
        foreach (XElement wire in flgNet.Descendants().Where(x => x.Name.LocalName == "Wire"))
        {
            WireEndpoint[] eps = wire.Elements().Select(parseEndpoint).ToArray();
            for (int i = 0; i < eps.Length; i++)
            {
                if (!(eps[i] is WireEndpoint.EpPartPin pin))
                    continue;
                var key = Tuple.Create(pin._uid, pin._pin);
                if (!pinWires.TryGetValue(key, out List<FSharpList<WireEndpoint>> list))
                    pinWires[key] = list = new List<FSharpList<WireEndpoint>>();
                list.Add(ListModule.OfSeq(eps.Where((_, j) => j != i)));
                if (!pinsByUid.TryGetValue(pin._uid, out List<string> pins))
                    pinsByUid[pin._uid] = pins = new List<string>();
                if (!pins.Contains(pin._pin))
                    pins.Add(pin._pin);
            }
        }
        return new NetGraph(parts, accesses, pinWires.ToDictionary(kv => kv.Key, kv => ListModule.OfSeq(kv.Value)), pinsByUid.ToDictionary(kv => kv.Key, kv => kv.Value.ToArray()), coils.ToArray(), new List<string>());
    }

    /// <summary>
    /// The text of a structured-text network: tokens and accesses appended in order, blanks as
    /// spaces, each NewLine flushing the current line; comments are left out.
    /// </summary>
    internal static void CollectTextLines(List<string> lines, StringBuilder sb, XElement node)
    {
        foreach (XElement e in node.Elements())
        {
            switch (e.Name.LocalName)
            {
                case "Token":
                    sb.Append(attrValue(e, "Text"));
                    break;
                case "Blank":
                    sb.Append(' ', int.TryParse(attrValue(e, "Num"), out int n) && n > 0 ? n : 1);
                    break;
                case "NewLine":
                    int count = int.TryParse(attrValue(e, "Num"), out int m) && m > 0 ? m : 1;
                    for (int i = 0; i < count; i++)
                    {
                        string line = sb.ToString().TrimEnd();
                        if (line.Length > 0)
                            lines.Add(line);
                        sb.Clear();
                    }
                    break;
                case "Access":
                    sb.Append(accessText(e));
                    break;
                case "Text":
                    sb.Append(e.Value);
                    break;
                case "LineComment":
                case "Comment":
                    break;
                default:
                    CollectTextLines(lines, sb, e);
                    break;
            }
        }
    }

    /// <summary>
    /// Every block export (*.xml) under "Program blocks": its ladder networks (FlgNet) through
    /// flgNetToRungs and its structured-text networks as assignment rungs, under the block name;
    /// a file that cannot be read is reported and skipped.
    /// </summary>
    internal static Tuple<string, FSharpList<Rung>>[] ConvertProgramBlocks(List<string> warnings, string programBlocks, Unit unitVar)
    {
        var result = new List<Tuple<string, FSharpList<Rung>>>();
        foreach (string file in Directory.EnumerateFiles(programBlocks, "*.xml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
        {
            XDocument doc;
            try
            {
                doc = XDocument.Load(file);
            }
            catch (Exception ex)
            {
                warnings.Add("[SiemensXmlToIrRung] XML 로드 실패 (" + Path.GetFileName(file) + "): " + ex.Message);
                continue;
            }
            XElement block = doc.Descendants().FirstOrDefault(e => e.Name.LocalName.StartsWith("SW.Blocks.", StringComparison.Ordinal));
            XElement nameEl = block?.Descendants().FirstOrDefault(e => e.Name.LocalName == "Name" && e.Parent != null && e.Parent.Name.LocalName == "AttributeList");
            string blockName = nameEl != null ? nameEl.Value.Trim() : Path.GetFileNameWithoutExtension(file);
            var rungs = new List<Rung>();
            foreach (XElement flgNet in doc.Descendants().Where(e => e.Name.LocalName == "FlgNet"))
                rungs.AddRange(flgNetToRungs(flgNet, warnings));
            foreach (XElement st in doc.Descendants().Where(e => e.Name.LocalName == "StructuredText"))
                rungs.AddRange(PlcOpenToIrRung.foldRungInsts(PlcOpenXmlAdapter.parseStBodyIntoIl(string.Join("\n", extractTextLines(st)), 0)));
            result.Add(Tuple.Create(blockName, ListModule.OfSeq(rungs)));
        }
        return result.ToArray();
    }
}
