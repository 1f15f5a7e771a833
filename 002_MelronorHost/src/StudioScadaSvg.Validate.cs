using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class StudioScadaSvg
{
    static void Error(List<Check> errors, string code, string message) => errors.Add(new Check(code, "error", message));

    /// <summary>
    /// The structural pass of the SVG safety check over one element and its subtree: the element
    /// and each attribute must be on the allow-lists (SVG namespace, no event handlers, safe style,
    /// local-only href / url(#id) references), ids are unique and bounded, text carries no unsafe
    /// markup, and the element count and depth stay within maxElements / maxDepth. It collects the
    /// ids, the references, the device and work groups, the definitions and symbols that
    /// CheckBindings then checks.
    /// </summary>
    internal static void WalkSvgTree(List<Check> errors, HashSet<string> ids, List<Tuple<string, string>> allowedRefs, Dictionary<string, int> deviceGroups, HashSet<string> referencedWorks, HashSet<string> workGroups, Dictionary<string, XElement> definitions, List<XElement> symbols, HashSet<string> animations, FSharpRef<int> count, XElement el, int depth, string parent, bool inDefs)
    {
        count.contents = count.contents + 1;
        if (count.contents > maxElements) { if (count.contents == maxElements + 1) Error(errors, "SCADA_SVG_TOO_MANY_ELEMENTS", $"SVG 요소는 최대 {maxElements}개입니다."); return; }
        if (depth > maxDepth) { Error(errors, "SCADA_SVG_TOO_DEEP", $"SVG 중첩 깊이는 최대 {maxDepth}입니다."); return; }
        string local = el.Name.LocalName;
        if (el.Name.Namespace != svgNs || !allowedElements.Contains(local))
        {
            Error(errors, "SCADA_SVG_ELEMENT", $"허용되지 않는 요소 <{local}> (부모 {parent}).");
            return;
        }
        FSharpOption<FSharpSet<string>> perElement = MapModule.TryFind(local, elementAttributes);
        foreach (XAttribute attr in el.Attributes())
        {
            if (attr.IsNamespaceDeclaration) continue;
            string name = attr.Name.LocalName;
            string value = attr.Value ?? "";
            if (attr.Name.Namespace == xmlNs) { if (name != "lang" && name != "space") Error(errors, "SCADA_SVG_ATTRIBUTE", $"허용되지 않는 속성 xml:{name}."); continue; }
            if (attr.Name.Namespace != XNamespace.None || name.StartsWith("on", StringComparison.OrdinalIgnoreCase)
                || !(globalAttributes.Contains(name) || (perElement != null && perElement.Value.Contains(name))))
            {
                Error(errors, "SCADA_SVG_ATTRIBUTE", $"<{local}>에 허용되지 않는 속성 {attr.Name}.");
                continue;
            }
            if (forbiddenText.IsMatch(value) || (name == "style" && unsafeStyle.IsMatch(value)))
            {
                Error(errors, "SCADA_SVG_UNSAFE_VALUE", $"<{local}> {name} 값이 안전하지 않습니다.");
                continue;
            }
            if (name == "href")
            {
                if (!localHref.IsMatch(value)) Error(errors, "SCADA_SVG_EXTERNAL_REF", $"<{local}> href는 문서 안의 #id만 가리킬 수 있습니다.");
                else allowedRefs.Add(Tuple.Create(local, value.Substring(1)));
            }
            else if (value.TrimStart().StartsWith("url", StringComparison.OrdinalIgnoreCase))
            {
                Match m = localUrl.Match(value.Trim());
                if (!m.Success) Error(errors, "SCADA_SVG_EXTERNAL_REF", $"<{local}> {name}의 url()은 문서 안의 #id만 가리킬 수 있습니다.");
                else allowedRefs.Add(Tuple.Create(name, m.Groups[1].Value));
            }
            if (name == "id")
            {
                if (!ids.Add(value)) Error(errors, "SCADA_SVG_DUPLICATE_ID", $"id '{value}'가 중복됩니다.");
                else if (ids.Count > maxIds) Error(errors, "SCADA_SVG_TOO_MANY_IDS", $"id는 최대 {maxIds}개입니다.");
                if (inDefs || unrenderedContainers.Contains(local)) definitions[value] = el;
            }
            else if (name == "data-device-id")
                deviceGroups[value] = deviceGroups.TryGetValue(value, out int n) ? n + 1 : 1;
            else if (name == "data-work-id")
            {
                workGroups.Add(value);
                referencedWorks.Add(value);
            }
        }
        if (local == "symbol") symbols.Add(el);
        foreach (XText t in el.Nodes().OfType<XText>())
            if (forbiddenText.IsMatch(t.Value)) Error(errors, "SCADA_SVG_UNSAFE_TEXT", $"<{local}> 텍스트에 안전하지 않은 마크업이 있습니다.");
        bool childDefs = inDefs || unrenderedContainers.Contains(local);
        foreach (XElement child in el.Elements())
            WalkSvgTree(errors, ids, allowedRefs, deviceGroups, referencedWorks, workGroups, definitions, symbols, animations, count, child, depth + 1, local, childDefs);
    }

    /// <summary>
    /// The binding pass after a clean walk: every reference resolves to an id of the document,
    /// use elements stay within maxUses and their expansion within maxExpansion, device and work
    /// groups name only the project's devices and works (errors), and each device or work without
    /// a group is a warning.
    /// </summary>
    internal static void CheckBindings(FSharpList<string> deviceIds, FSharpList<string> workIds, List<Check> errors, List<Check> warnings, XElement root, HashSet<string> ids, List<Tuple<string, string>> allowedRefs, Dictionary<string, int> deviceGroups, HashSet<string> referencedWorks, HashSet<string> workGroups, Dictionary<string, XElement> definitions, List<XElement> symbols, HashSet<string> animations, Unit unitVar)
    {
        foreach (Tuple<string, string> r in allowedRefs)
            if (!ids.Contains(r.Item2)) Error(errors, "SCADA_SVG_DANGLING_REF", $"{r.Item1}가 없는 id '#{r.Item2}'를 가리킵니다.");
        List<Tuple<string, string>> uses = allowedRefs.Where(r => r.Item1 == "use").ToList();
        if (uses.Count > maxUses) Error(errors, "SCADA_SVG_TOO_MANY_USES", $"<use>는 최대 {maxUses}개입니다.");
        long expansion = 0;
        foreach (Tuple<string, string> u in uses)
            expansion += definitions.TryGetValue(u.Item2, out XElement target) ? 1 + target.Descendants().LongCount() : 1;
        if (expansion > maxExpansion) Error(errors, "SCADA_SVG_EXPANSION", $"<use> 전개 요소 수가 {maxExpansion}을 넘습니다.");
        var devices = new HashSet<string>(deviceIds, StringComparer.Ordinal);
        var works = new HashSet<string>(workIds, StringComparer.Ordinal);
        foreach (string d in deviceGroups.Keys)
            if (!devices.Contains(d)) Error(errors, "SCADA_SVG_UNKNOWN_DEVICE", $"data-device-id '{d}'는 이 문서의 장치가 아닙니다.");
        foreach (string w in referencedWorks)
            if (!works.Contains(w)) Error(errors, "SCADA_SVG_UNKNOWN_WORK", $"data-work-id '{w}'는 이 문서의 Work가 아닙니다.");
        foreach (string d in deviceIds)
            if (!deviceGroups.ContainsKey(d)) warnings.Add(new Check("SCADA_SVG_DEVICE_MISSING", "warning", $"장치 '{d}'의 data-device-id 그룹이 없습니다."));
        foreach (string w in workIds)
            if (!workGroups.Contains(w)) warnings.Add(new Check("SCADA_SVG_WORK_MISSING", "warning", $"Work '{w}'의 data-work-id 그룹이 없습니다."));
    }
}
