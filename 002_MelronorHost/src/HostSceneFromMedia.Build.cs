using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using BuildShowExporter = Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.SdfDocument, Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.ControlProjectIr, Microsoft.FSharp.Core.FSharpFunc<System.Text.Json.Nodes.JsonObject, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>, Microsoft.FSharp.Core.FSharpResult<System.Text.Json.Nodes.JsonObject, System.Tuple<string, string>>>>>>>>;
using Candidate = System.Tuple<string, string, string, double, double, double, string>;
using SceneResult = Microsoft.FSharp.Core.FSharpResult<System.Text.Json.Nodes.JsonObject, System.Tuple<string, string>>;

namespace Melronor.Host;

public static partial class HostSceneFromMedia
{
    static FSharpList<string> Keys(params string[] keys) => ListModule.OfArray(keys);

    /// <summary>
    /// One placed station from a drawing candidate, a detection or a layout entry: the catalog
    /// envelope, role and tool follow from the asset id or the class/label text, the system name
    /// is a unique DS2 identifier, and the mount height comes from the asset type.
    /// </summary>
    internal static ResolvedStation ResolveStation(HashSet<string> usedSystems, int index, string id, string tag, string label, string classText,
        FSharpOption<string> assetOpt, FSharpOption<string> toolOpt, FSharpOption<string> roleOpt, double x, double z, double yawDeg,
        FSharpOption<int> durationOpt, FSharpOption<JsonObject> finishProfile, double confidence, string layer)
    {
        Lib3dEnvelopeSpec spec = resolveAssetSpec(assetOpt, classText, label);
        string role = inferStationRole(roleOpt, classText, label);
        FSharpOption<string> tool = resolveToolAsset(spec, toolOpt, classText, label);
        string system = sanitizeIdent("설비", !string.Equals(tag, "") ? tag : !string.Equals(label, "") ? label : id);
        if (!usedSystems.Add(system))
        {
            system = system + "_" + (index + 1).ToString(CultureInfo.InvariantCulture);
            usedSystems.Add(system);
        }
        var position = Tuple.Create(Math.Round(x, 4), stationMountY(spec.assetTypeId), Math.Round(z, 4));
        return new ResolvedStation(id, tag, label, system, role, spec.assetTypeId, tool, position, position, yawDeg, Tuple.Create(1.0, 1.0, 1.0),
            durationOpt == null ? spec.defaultDurationMs : durationOpt.Value, spec.isDoubleActuator, spec.defaultActionKr, spec.defaultRearmKr,
            confidence, finishProfile, Tuple.Create(spec.sizeX, spec.sizeZ), layer);
    }

    /// <summary>
    /// Walks an SVG drawing: rects become stations or zones, circles robots, and lines or paths
    /// whose id/class names a flow connect the nearest stations. Group transforms add their
    /// translate and rotation. One SVG unit is 1 mm, 1 cm or 1 m after 'unit' (auto: 1 cm).
    /// Gives the same shape as parseDxfDocument.
    /// </summary>
    internal static Tuple<string, FSharpList<Candidate>, FSharpList<SafetyZoneSpec>, FSharpList<Tuple<int, int>>, FSharpList<Tuple<string, string>>, int> parseSvgDocument(string text, string unitOverride)
    {
        XElement root = XDocument.Parse(text).Root;
        string unit = unitOverride.Trim().ToLowerInvariant();
        double pxScale = unit switch { "mm" => 0.001, "cm" => 0.01, "m" => 1.0, _ => 0.01 };
        string basis = unit is "mm" or "cm" or "m" ? "explicit:" + unit : "inferred:cm-per-unit";
        var rawShapes = new List<Tuple<string, string, string, double, double, double, double, Tuple<double, string>>>();
        var zonesRaw = new List<Tuple<string, double, double, double, double>>();
        var lines = new List<Tuple<double, double, double, double>>();
        var notes = new List<Tuple<string, string>>();
        int textCount = 0;

        void Walk(XElement el, double nx, double ny, double nr, string inheritedClass)
        {
            Tuple<double, double, double> tf = parseSvgTransform(svgAttr(el, "transform"));
            double gx = nx + tf.Item1, gy = ny + tf.Item2, gr = nr + tf.Item3;
            string elId = svgAttr(el, "id");
            string elClass = svgAttr(el, "class");
            string cls = (inheritedClass + " " + elClass + " " + svgAttr(el, "data-layer")).Trim();
            switch (el.Name.LocalName)
            {
                case "rect":
                    ReadSvgRect(pxScale, rawShapes, zonesRaw, el, elId, elClass, svgAttr(el, "data-tag"), svgAttr(el, "data-label"), svgAttr(el, "data-zone"), cls, gx, gy, gr, null);
                    return;
                case "circle":
                    ReadSvgCircle(pxScale, rawShapes, el, elId, svgAttr(el, "data-tag"), svgAttr(el, "data-label"), cls, gx, gy, gr, null);
                    return;
                case "line":
                    if ((elId + " " + cls).ToUpperInvariant() is string key && (key.Contains("FLOW") || key.Contains("ARROW") || key.Contains("ROUTE") || key.Contains("PATH")))
                    {
                        double x1 = parseFloatInv(svgAttr(el, "x1")) is { } a ? a.Value : 0.0, y1 = parseFloatInv(svgAttr(el, "y1")) is { } b ? b.Value : 0.0;
                        double x2 = parseFloatInv(svgAttr(el, "x2")) is { } c ? c.Value : 0.0, y2 = parseFloatInv(svgAttr(el, "y2")) is { } d ? d.Value : 0.0;
                        lines.Add(Tuple.Create((gx + x1) * pxScale, (gy + y1) * pxScale, (gx + x2) * pxScale, (gy + y2) * pxScale));
                    }
                    return;
                case "text":
                    textCount++;
                    if (cls.ToUpperInvariant().Contains("NOTE") || cls.ToUpperInvariant().Contains("TITLE"))
                        notes.Add(Tuple.Create(el.Value.Trim(), "doc_meta"));
                    return;
            }
            foreach (XElement child in el.Elements())
                Walk(child, gx, gy, gr, el.Name.LocalName == "g" ? (inheritedClass + " " + elClass).Trim() : inheritedClass);
        }

        Walk(root, 0.0, 0.0, 0.0, "");
        double cx = rawShapes.Count > 0 ? rawShapes.Average(s => s.Item4) : 0.0;
        double cy = rawShapes.Count > 0 ? rawShapes.Average(s => s.Item5) : 0.0;
        var candidates = new List<Candidate>();
        for (int i = 0; i < rawShapes.Count; i++)
        {
            var s = rawShapes[i];
            string id = string.Equals(s.Item1, "") ? s.Item2 + "_" + (i + 1).ToString(CultureInfo.InvariantCulture) : s.Item1;
            candidates.Add(new Candidate(id, s.Item2, s.Item3 + " " + s.Item2, s.Item4 - cx, s.Item5 - cy, s.Rest.Item1, s.Rest.Item2));
        }
        var zones = zonesRaw.Select(zr => new SafetyZoneSpec(sanitizeIdent("ZONE", zr.Item1), zr.Item1, zr.Item2 - cx, zr.Item4 - cy, zr.Item3 - cx, zr.Item5 - cy)).ToList();
        var links = new List<Tuple<int, int>>();
        if (candidates.Count >= 2)
        {
            foreach (var l in lines)
            {
                int from = FindNearestCandidate2(cx, cy, candidates, l.Item1, l.Item2);
                int to = FindNearestCandidate2(cx, cy, candidates, l.Item3, l.Item4);
                if (from >= 0 && to >= 0 && from != to) links.Add(Tuple.Create(from, to));
            }
        }
        return Tuple.Create(basis, ListModule.OfSeq(candidates), ListModule.OfSeq(zones), ListModule.OfSeq(links), ListModule.OfSeq(notes), textCount);
    }

    /// <summary>Optional "edges": [{from, to: id or [ids], kind?}] ("source"/"targets" accepted too).</summary>
    internal static List<FlowEdgeSpec> ReadFlowEdges(JsonObject p)
    {
        var edges = new List<FlowEdgeSpec>();
        if (tryProp(p, Keys("edges", "flowEdges")) is { } node && node.Value is JsonArray arr)
        {
            foreach (JsonNode item in arr)
            {
                if (item is not JsonObject e) continue;
                FSharpOption<string> from = tryStr(e, Keys("from", "source"));
                FSharpOption<JsonNode> to = tryProp(e, Keys("to", "targets", "target"));
                if (from == null || to == null) continue;
                FSharpList<string> toIds = to.Value is JsonArray toArr
                    ? ListModule.Choose<JsonNode, string>(JsonStringExtractor.Instance, ListModule.OfSeq(toArr))
                    : (JsonStringExtractor.Instance.Invoke(to.Value) is { } one ? FSharpList<string>.Cons(one.Value, FSharpList<string>.Empty) : FSharpList<string>.Empty);
                if (!toIds.IsEmpty) edges.Add(new FlowEdgeSpec(from.Value, toIds, tryStr(e, Keys("kind")) is { } k ? k.Value : "seq"));
            }
        }
        return edges;
    }

    internal static List<SafetyZoneSpec> ReadSafetyZones(JsonObject p)
    {
        var zones = new List<SafetyZoneSpec>();
        if (tryProp(p, Keys("safetyZones")) is { } node && node.Value is JsonArray arr)
            foreach (JsonNode item in arr)
                if (item is JsonObject zo && ParseSafetyZone(zo, null) is { } zone) zones.Add(zone.Value);
        return zones;
    }

    /// <summary>
    /// One station or detection object. Its floor position is, in order: position [x,y,z], x/z,
    /// bboxNormalized [uMin,vMin,uMax,vMax] or bboxPx [x,y,w,h] (photo: the bottom centre of the
    /// box mapped onto a cell of cellWidthM by cellDepthM), else a slot in a row.
    /// </summary>
    internal static ResolvedStation ReadStationObject(HashSet<string> usedSystems, int index, int count, JsonObject o, FSharpOption<MediaImageInfo> imgMetaOpt, JsonObject calibration, double defaultConfidence)
    {
        string n = (index + 1).ToString(CultureInfo.InvariantCulture);
        string id = tryStr(o, Keys("id", "stationId")) is { } i ? i.Value : "ST" + n;
        string tag = tryStr(o, Keys("tag", "id")) is { } t ? t.Value : id;
        string label = tryStr(o, Keys("label", "name", "tag")) is { } lb ? lb.Value : tag;
        string classText = tryStr(o, Keys("equipmentClass", "class", "type")) is { } c ? c.Value : "";
        double cellW = tryFloat(calibration, Keys("cellWidthM")) is { } w ? w.Value : 6.4;
        double cellD = tryFloat(calibration, Keys("cellDepthM")) is { } d ? d.Value : 3.6;
        double x, z;
        FSharpOption<FSharpList<double>> posArr = tryProp(o, Keys("position")) is { } pn ? tryNumArray(pn.Value) : null;
        FSharpOption<FSharpList<double>> bboxN = tryProp(o, Keys("bboxNormalized")) is { } bn ? tryNumArray(bn.Value) : null;
        FSharpOption<FSharpList<double>> bboxPx = tryProp(o, Keys("bboxPx")) is { } bp ? tryNumArray(bp.Value) : null;
        if (posArr != null && posArr.Value.Length >= 3) { x = posArr.Value[0]; z = posArr.Value[2]; }
        else if (posArr != null && posArr.Value.Length == 2) { x = posArr.Value[0]; z = posArr.Value[1]; }
        else if (tryFloat(o, Keys("x")) is { } ox && tryFloat(o, Keys("z", "y")) is { } oz) { x = ox.Value; z = oz.Value; }
        else if (bboxN != null && bboxN.Value.Length == 4) { x = ((bboxN.Value[0] + bboxN.Value[2]) * 0.5 - 0.5) * cellW; z = (bboxN.Value[3] - 0.5) * cellD; }
        else if (bboxPx != null && bboxPx.Value.Length == 4 && imgMetaOpt != null && imgMetaOpt.Value.WidthPx > 0 && imgMetaOpt.Value.HeightPx > 0)
        {
            double u = (bboxPx.Value[0] + bboxPx.Value[2] * 0.5) / imgMetaOpt.Value.WidthPx;
            double v = (bboxPx.Value[1] + bboxPx.Value[3]) / imgMetaOpt.Value.HeightPx;
            x = (u - 0.5) * cellW;
            z = (v - 0.5) * cellD;
        }
        else { x = (index - (count - 1) * 0.5) * 1.6; z = 0.0; }
        FSharpOption<int> duration = tryFloat(o, Keys("durationMs")) is { } dm ? FSharpOption<int>.Some(Math.Max(10, Math.Min(60000, (int)Math.Round(dm.Value)))) : null;
        FSharpOption<JsonObject> finish = o["finishProfile"] is JsonObject fp ? FSharpOption<JsonObject>.Some((JsonObject)fp.DeepClone()) : null;
        return ResolveStation(usedSystems, index, id, tag, label, classText, tryStr(o, Keys("assetTypeId", "asset")), tryStr(o, Keys("toolAssetTypeId", "tool")), tryStr(o, Keys("role")),
            x, z, tryFloat(o, Keys("rotationDeg", "yawDeg")) is { } r ? r.Value : 0.0, duration, finish,
            tryFloat(o, Keys("confidence")) is { } cf ? cf.Value : defaultConfidence, tryStr(o, Keys("layer")) is { } ly ? ly.Value : "JSON");
    }

    internal static FSharpOption<JsonArray> ReadMcChart(JsonObject p) => tryProp(p, Keys("mcChart")) is { } m && m.Value is JsonArray a ? FSharpOption<JsonArray>.Some(a) : null;

    internal static string ReadProjectName(JsonObject p) => tryStr(p, Keys("projectName", "name")) is { } n ? n.Value : "자동화셀";

    /// <summary>melronor.scene.from_drawing: a DXF/SVG drawing or a stations array synthesized into ds2 v2, twin binding and intake sheet, then compiled, verified and exported.</summary>
    internal static SceneResult BuildShowFromDrawing(BuildShowExporter buildShowExporter, JsonObject p, FSharpOption<Tuple<string, string, string>> drawing, FSharpOption<JsonArray> stationsOpt, Unit unitVar)
    {
        var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var stations = new List<ResolvedStation>();
        var zones = new List<SafetyZoneSpec>();
        var edges = new List<FlowEdgeSpec>();
        FSharpList<Tuple<string, string>> notes = FSharpList<Tuple<string, string>>.Empty;
        var meta = new JsonObject();
        string evidence;
        if (drawing != null)
        {
            string kind = drawing.Value.Item1, text = drawing.Value.Item2, digest = drawing.Value.Item3;
            string unit = tryStr(p, Keys("unit")) is { } u ? u.Value : "auto";
            Tuple<string, FSharpList<Candidate>, FSharpList<SafetyZoneSpec>, FSharpList<Tuple<int, int>>, FSharpList<Tuple<string, string>>, int> parsed;
            try
            {
                if (string.Equals(kind, "dxf")) parsed = parseDxfDocument(text, unit);
                else if (string.Equals(kind, "svg")) parsed = parseSvgDocument(text, unit);
                else return SceneResult.NewError(Tuple.Create("SCENE-E415_UNSUPPORTED_DRAWING", "Drawing format could not be detected; pass format 'dxf' or 'svg'."));
            }
            catch (System.Xml.XmlException ex)
            {
                return SceneResult.NewError(Tuple.Create("SCENE-E400_INVALID_DRAWING", "SVG drawing is not well-formed XML: " + ex.Message));
            }
            FSharpList<Candidate> candidates = parsed.Item2;
            int index = 0;
            foreach (Candidate c in candidates)
            {
                stations.Add(ResolveStation(used, index, c.Item1, c.Item1, c.Item2, c.Item3, null, null, null, c.Item4, c.Item5, c.Item6, null, null, 0.7, c.Item7));
                index++;
            }
            foreach (Tuple<int, int> link in parsed.Item4)
                edges.Add(new FlowEdgeSpec(stations[link.Item1].systemId, FSharpList<string>.Cons(stations[link.Item2].systemId, FSharpList<string>.Empty), "seq"));
            zones.AddRange(parsed.Item3);
            notes = parsed.Item5;
            evidence = kind + " " + digest;
            meta["format"] = kind;
            meta["sha256"] = digest;
            meta["unitBasis"] = parsed.Item1;
            meta["textEntities"] = parsed.Item6;
            meta["flowLinks"] = parsed.Item4.Length;
        }
        else
        {
            JsonArray arr = stationsOpt.Value;
            for (int i = 0; i < arr.Count; i++)
                if (arr[i] is JsonObject o) stations.Add(ReadStationObject(used, i, arr.Count, o, null, new JsonObject(), 0.9));
            evidence = "layoutSpec";
            meta["format"] = "json";
        }
        meta["stationCount"] = stations.Count;
        zones.AddRange(ReadSafetyZones(p));
        edges.AddRange(ReadFlowEdges(p));
        Tuple<string, JsonObject, JsonObject, JsonArray> art = buildSynthesizedArtifacts(ReadProjectName(p), "drawing", evidence, ListModule.OfSeq(stations), ListModule.OfSeq(zones), ListModule.OfSeq(edges), notes, ReadMcChart(p));
        return compileVerifyAndExport("melronor.scene.from_drawing", "drawing", p, art.Item1, art.Item2, art.Item3, art.Item4,
            FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("drawing", (JsonNode)meta), FSharpList<Tuple<string, JsonNode>>.Empty), buildShowExporter);
    }

    /// <summary>melronor.scene.from_photo: detected equipment placed on the cell floor and synthesized like a drawing.</summary>
    internal static SceneResult BuildSceneFromDetections(BuildShowExporter buildShowExporter, JsonObject p, FSharpOption<MediaImageInfo> imgMetaOpt, FSharpOption<JsonArray> detectionArrOpt, Unit unitVar)
    {
        JsonObject calibration = tryProp(p, Keys("cameraCalibration")) is { } cal && cal.Value is JsonObject co ? co : new JsonObject();
        var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var stations = new List<ResolvedStation>();
        JsonArray arr = detectionArrOpt.Value;
        for (int i = 0; i < arr.Count; i++)
            if (arr[i] is JsonObject o) stations.Add(ReadStationObject(used, i, arr.Count, o, imgMetaOpt, calibration, 0.6));
        var meta = new JsonObject();
        meta["detections"] = stations.Count;
        if (imgMetaOpt != null)
        {
            meta["format"] = imgMetaOpt.Value.Format;
            meta["widthPx"] = imgMetaOpt.Value.WidthPx;
            meta["heightPx"] = imgMetaOpt.Value.HeightPx;
            meta["sha256"] = imgMetaOpt.Value.Sha256;
        }
        string evidence = imgMetaOpt != null ? "photo " + imgMetaOpt.Value.Sha256 : "detections";
        Tuple<string, JsonObject, JsonObject, JsonArray> art = buildSynthesizedArtifacts(ReadProjectName(p), "photo", evidence, ListModule.OfSeq(stations), ListModule.OfSeq(ReadSafetyZones(p)), ListModule.OfSeq(ReadFlowEdges(p)), FSharpList<Tuple<string, string>>.Empty, ReadMcChart(p));
        return compileVerifyAndExport("melronor.scene.from_photo", "photo", p, art.Item1, art.Item2, art.Item3, art.Item4,
            FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("image", (JsonNode)meta), FSharpList<Tuple<string, JsonNode>>.Empty), buildShowExporter);
    }
}
