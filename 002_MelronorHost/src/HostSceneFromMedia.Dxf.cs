using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostSceneFromMedia
{
    /// <summary>One TEXT/MTEXT entity: layer, insertion point and cleaned text.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class DxfTextEnt : IEquatable<DxfTextEnt>, IComparable<DxfTextEnt>, IComparable
    {
        internal readonly string LayerName;
        internal readonly double PositionX;
        internal readonly double PositionY;
        internal readonly string TextValue;

        internal DxfTextEnt(string layer, double x, double y, string text)
        {
            LayerName = layer;
            PositionX = x;
            PositionY = y;
            TextValue = text;
        }

        public int CompareTo(DxfTextEnt obj)
        {
            if (obj == null) return 1;
            int byLayer = string.CompareOrdinal(LayerName, obj.LayerName);
            return byLayer != 0 ? byLayer : CompareTextEnts(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((DxfTextEnt)obj);

        public bool Equals(DxfTextEnt obj) => obj != null && CompareTo(obj) == 0;

        public override bool Equals(object obj) => obj is DxfTextEnt other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(LayerName, PositionX, PositionY, TextValue);
    }

    internal sealed partial class DxfLineEnt
    {
        public bool Equals(object obj, IEqualityComparer comp) => obj is DxfLineEnt other && Equals(other, comp);

        /// <summary>Like CircleEntEquals: a NaN coordinate equals NaN.</summary>
        public bool Equals(DxfLineEnt obj)
        {
            return obj != null && string.Equals(Handle, obj.Handle) && SameFloat(StartX, obj.StartX) && SameFloat(StartY, obj.StartY)
                && SameFloat(EndX, obj.EndX) && SameFloat(EndY, obj.EndY);
        }

        public override bool Equals(object obj) => obj is DxfLineEnt other && Equals(other);
    }

    internal static bool SameFloat(double a, double b) => a == b || (double.IsNaN(a) && double.IsNaN(b));

    internal static int CompareFloatWith(IComparer comp, double a, double b)
    {
        if (a < b) return -1;
        if (a > b) return 1;
        if (a == b) return 0;
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, a, b);
    }

    internal static double hypot2(double dx, double dy) => Math.Sqrt(dx * dx + dy * dy);

    internal static FSharpOption<double> FindFloatProperty(List<Tuple<int, string>> props, int k)
    {
        FSharpOption<string> raw = FindProperty(props, k);
        return raw == null ? null : parseFloatInv(raw.Value);
    }

    /// <summary>Plain text of a DXF TEXT/MTEXT value: MTEXT paragraph breaks become spaces, inline format codes and braces go, %%c/%%d/%%p become their symbols.</summary>
    internal static string cleanDxfText(string raw)
    {
        string s = raw.Replace("\\P", " ").Replace("\\~", " ");
        s = Regex.Replace(s, @"\\[ACcFfHhLlOoKkQqTtWw][^;\\{}]*;?", "");
        s = s.Replace("{", "").Replace("}", "");
        s = s.Replace("%%c", "Ø").Replace("%%C", "Ø").Replace("%%d", "°").Replace("%%D", "°").Replace("%%p", "±").Replace("%%P", "±");
        return Regex.Replace(s, @"\s+", " ").Trim();
    }

    /// <summary>Title blocks, notes and other document layers: their texts are drawing metadata, not equipment.</summary>
    internal static bool IsMetaLayer(string layer)
    {
        string u = layer.ToUpperInvariant();
        return u.Contains("TITLE") || u.Contains("META") || u.Contains("NOTE") || u.Contains("BORDER") || u.Contains("FRAME") || u.Contains("REVISION");
    }

    internal static bool IsZoneLayer(string layer)
    {
        string u = layer.ToUpperInvariant();
        return u.Contains("ZONE") || u.Contains("SAFETY") || u.Contains("FENCE") || u.Contains("GUARD");
    }

    /// <summary>Construction and annotation layers that never carry stations.</summary>
    internal static bool IsIgnoredLayer(string layer)
    {
        string u = layer.ToUpperInvariant();
        return u.Contains("DIM") || u.Contains("HATCH") || u.Contains("GRID") || u.Contains("AXIS") || u.Contains("CENTER") || u.Contains("DEFPOINTS") || u.Contains("WALL") || u.Contains("BUILDING");
    }

    /// <summary>Texts on these layers are never used as station or zone labels.</summary>
    internal static bool IsSkippedLayer(string layer) => IsMetaLayer(layer) || IsIgnoredLayer(layer);

    /// <summary>The larger side of the bounding box of all coordinates.</summary>
    internal static double ComputeSpan(List<double> xs, List<double> ys, Unit unitVar)
    {
        double minX = double.PositiveInfinity, maxX = double.NegativeInfinity, minY = double.PositiveInfinity, maxY = double.NegativeInfinity;
        foreach (double x in xs) { minX = Math.Min(minX, x); maxX = Math.Max(maxX, x); }
        foreach (double y in ys) { minY = Math.Min(minY, y); maxY = Math.Max(maxY, y); }
        double spanX = xs.Count > 0 ? maxX - minX : 0.0;
        double spanY = ys.Count > 0 ? maxY - minY : 0.0;
        return Math.Max(spanX, spanY);
    }

    /// <summary>Drawing metres to scene (x, z) about the layout centre; drawing Y points up, scene Z points toward the viewer, so Y is negated.</summary>
    internal static Tuple<double, double> ToSceneCoords(double centerX, double centerY, double x, double y)
    {
        return Tuple.Create(x - centerX, -(y - centerY));
    }

    internal static string svgAttr(XElement el, string name)
    {
        XAttribute attr = el.Attribute(name);
        return attr == null ? "" : attr.Value;
    }

    [Serializable]
    internal sealed class IndexedValueSelector : FSharpFunc<Tuple<int, string>, FSharpOption<string>>
    {
        public int k;

        internal IndexedValueSelector(int k)
        {
            this.k = k;
        }

        public override FSharpOption<string> Invoke(Tuple<int, string> pair) => pair.Item1 == k ? FSharpOption<string>.Some(pair.Item2) : null;
    }

    /// <summary>TEXT carries its string in code 1; MTEXT splits long strings over code 3 chunks followed by code 1.</summary>
    [Serializable]
    internal sealed class DxfTextFragmentSelector : FSharpFunc<Tuple<int, string>, FSharpOption<string>>
    {
        internal static readonly DxfTextFragmentSelector Instance = new DxfTextFragmentSelector();

        public override FSharpOption<string> Invoke(Tuple<int, string> pair) => pair.Item1 == 1 || pair.Item1 == 3 ? FSharpOption<string>.Some(pair.Item2) : null;
    }

    /// <summary>A centre already placed within 0.5 m counts as the same station.</summary>
    [Serializable]
    internal sealed class SeenCenterMatch : FSharpFunc<Tuple<double, double>, bool>
    {
        public double wx;
        public double wz;

        internal SeenCenterMatch(double wx, double wz)
        {
            this.wx = wx;
            this.wz = wz;
        }

        public override bool Invoke(Tuple<double, double> seen) => hypot2(seen.Item1 - wx, seen.Item2 - wz) < 0.5;
    }

    [Serializable]
    internal sealed class FirstItemSelector : FSharpFunc<Tuple<double, double>, double>
    {
        internal static readonly FirstItemSelector Instance = new FirstItemSelector();
        public override double Invoke(Tuple<double, double> p) => p.Item1;
    }

    [Serializable]
    internal sealed class FirstValueSelector : FSharpFunc<Tuple<double, double>, double>
    {
        internal static readonly FirstValueSelector Instance = new FirstValueSelector();
        public override double Invoke(Tuple<double, double> p) => p.Item1;
    }

    [Serializable]
    internal sealed class PointYSelector : FSharpFunc<Tuple<double, double>, double>
    {
        internal static readonly PointYSelector Instance = new PointYSelector();
        public override double Invoke(Tuple<double, double> p) => p.Item2;
    }

    [Serializable]
    internal sealed class PointYMaxSelector : FSharpFunc<Tuple<double, double>, double>
    {
        internal static readonly PointYMaxSelector Instance = new PointYMaxSelector();
        public override double Invoke(Tuple<double, double> p) => p.Item2;
    }

    // ---- record comparison tails -------------------------------------------------------------

    internal static int CompareBlockInsertRest(DxfBlockInsert @this, DxfBlockInsert obj, int xCompare, Unit unitVar)
        => CompareBlockInsertTail(LanguagePrimitives.GenericComparer, @this, obj, xCompare, null);

    /// <summary>After X: Y, X scale, then CompareBlockInserts (Y scale, rotation, label).</summary>
    internal static int CompareBlockInsertTail(IComparer comp, DxfBlockInsert @this, DxfBlockInsert obj, int xCompare, Unit unitVar)
    {
        if (xCompare > 0) return xCompare;
        int c = CompareFloatWith(comp, @this.InsertY, obj.InsertY);
        if (c != 0) return c;
        c = CompareFloatWith(comp, @this.ScaleX2, obj.ScaleX2);
        if (c != 0) return c;
        return CompareBlockInserts(comp, @this, obj, null);
    }

    internal static int CompareCircleEntTail(DxfCircleEnt @this, DxfCircleEnt obj, Unit unitVar)
        => CompareCircleEntTailWithComparer(LanguagePrimitives.GenericComparer, @this, obj, null);

    internal static int CompareCircleEntTailWithComparer(IComparer comp, DxfCircleEnt @this, DxfCircleEnt obj, Unit unitVar)
    {
        int c = CompareFloatWith(comp, @this.CenterX, obj.CenterX);
        if (c != 0) return c;
        c = CompareFloatWith(comp, @this.CenterY, obj.CenterY);
        if (c != 0) return c;
        return CompareFloatWith(comp, @this.RadiusValue, obj.RadiusValue);
    }

    internal static int CompareLineEntTail(DxfLineEnt @this, DxfLineEnt obj, Unit unitVar)
        => CompareLineEntTailWithComparer(LanguagePrimitives.GenericComparer, @this, obj, null);

    internal static int CompareLineEntTailWithComparer(IComparer comp, DxfLineEnt @this, DxfLineEnt obj, Unit unitVar)
    {
        int c = CompareFloatWith(comp, @this.StartY, obj.StartY);
        if (c != 0) return c;
        c = CompareFloatWith(comp, @this.EndX, obj.EndX);
        if (c != 0) return c;
        return CompareFloatWith(comp, @this.EndY, obj.EndY);
    }

    internal static bool SafetyZoneCoordinatesEqual(SafetyZoneSpec @this, SafetyZoneSpec obj, Unit unitVar)
    {
        return SameFloat(@this.MinXValue, obj.MinXValue) && SameFloat(@this.MinZValue, obj.MinZValue)
            && SameFloat(@this.MaxXValue, obj.MaxXValue) && SameFloat(@this.MaxZValue, obj.MaxZValue);
    }

    internal static int CompareSafetyZoneRest(SafetyZoneSpec @this, SafetyZoneSpec obj, Unit unitVar)
        => CompareSafetyZoneWithRest(LanguagePrimitives.GenericComparer, @this, obj, null);

    /// <summary>After MinX: MinZ, MaxX, MaxZ.</summary>
    internal static int CompareSafetyZoneWithRest(IComparer comp, SafetyZoneSpec @this, SafetyZoneSpec obj, Unit unitVar)
    {
        int c = CompareFloatWith(comp, @this.MinZValue, obj.MinZValue);
        if (c != 0) return c;
        c = CompareFloatWith(comp, @this.MaxXValue, obj.MaxXValue);
        if (c != 0) return c;
        return CompareFloatWith(comp, @this.MaxZValue, obj.MaxZValue);
    }

    internal static int CompareEnvelopeMeasuresRest(Lib3dEnvelopeSpec @this, Lib3dEnvelopeSpec obj, int sizeYCompare, Unit unitVar)
    {
        int c = CompareEnvelopeShape(LanguagePrimitives.GenericComparer, @this, obj, sizeYCompare);
        return c != 0 ? c : CompareEnvelopeFlags(@this, obj, null);
    }

    internal static int CompareEnvelopeMeasuresWithRest(IComparer comp, Lib3dEnvelopeSpec @this, Lib3dEnvelopeSpec obj, int sizeYCompare, Unit unitVar)
    {
        int c = CompareEnvelopeShape(comp, @this, obj, sizeYCompare);
        return c != 0 ? c : CompareEnvelopeFlagsDirect(@this, obj, null);
    }

    /// <summary>After sizeY: sizeZ, transfer height, default tool.</summary>
    internal static int CompareEnvelopeShape(IComparer comp, Lib3dEnvelopeSpec @this, Lib3dEnvelopeSpec obj, int sizeYCompare)
    {
        if (sizeYCompare > 0) return sizeYCompare;
        int c = CompareFloatWith(comp, @this.sizeZ, obj.sizeZ);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.transferY, obj.transferY);
        if (c != 0) return c;
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.defaultTool, obj.defaultTool);
    }

    /// <summary>After position: raw position, rotation, scale and duration, then the behaviour fields.</summary>
    internal static bool ResolvedStationEqualsRest(ResolvedStation @this, ResolvedStation obj, IEqualityComparer comp, Unit unitVar)
    {
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.rawPosition, obj.rawPosition)
            && @this.rotationDeg == obj.rotationDeg
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.scale, obj.scale)
            && @this.durationMs == obj.durationMs
            && ResolvedStationEqualsWith(@this, obj, comp, null);
    }
}

public static partial class HostSceneFromMedia
{
    internal sealed partial class IntFuncWrapperBare
    {
        public FSharpFunc<int, string> Inner;

        internal IntFuncWrapperBare(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }
    }

    internal sealed partial class CurriedStringClosure
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;
    }
}

public static partial class HostSceneFromMedia
{
    /// <summary>
    /// Keyword fallback of resolveAssetSpec after the roller check: robots first (a welding or
    /// sealing robot stays a robot and gets its tool from resolveToolAsset), then the station
    /// kinds; anything unrecognised is placed as a belt conveyor.
    /// </summary>
    internal static Lib3dEnvelopeSpec job(string text, Unit unitVar)
    {
        static bool Any(string t, params string[] keys)
        {
            foreach (string k in keys)
                if (t.Contains(k)) return true;
            return false;
        }
        string id;
        if (Any(text, "scara")) id = "a01-02-scara-robot";
        else if (Any(text, "cobot", "collab", "협동")) id = "a01-04-collaborative-robot";
        else if (Any(text, "robot", "로봇")) id = "a01-01-six-axis-robot";
        else if (Any(text, "clamp", "jig", "클램프", "지그")) id = "a04-02-pneumatic-linear-clamp-jig";
        else if (Any(text, "stack", "적층")) id = "h05-01-module-stacking-press";
        else if (Any(text, "press", "프레스")) id = "a04-04-servo-press";
        else if (Any(text, "nutrun", "torque", "fasten", "screw", "체결")) id = "a04-05-nutrunner-spindle";
        else if (Any(text, "weld", "laser", "용접")) id = "h05-02-busbar-laser-welder";
        else if (Any(text, "barcode", "reader", "qr", "code", "바코드")) id = "a05-06-code-reader";
        else if (Any(text, "inspect", "vision", "camera", "검사")) id = "a05-02-inspection-station";
        else id = "b01-01-belt-conveyor";
        return lib3dCatalog[id];
    }
}

public static partial class HostSceneFromMedia
{
    /// <summary>A JSON array whose items are all finite numbers; anything else is None.</summary>
    internal static FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>> tryNumArray(System.Text.Json.Nodes.JsonNode node)
    {
        if (node is not System.Text.Json.Nodes.JsonArray arr) return null;
        var values = new List<double>();
        foreach (System.Text.Json.Nodes.JsonNode item in arr)
        {
            if (item is System.Text.Json.Nodes.JsonValue v && v.TryGetValue<double>(out double d) && double.IsFinite(d)) values.Add(d);
            else return null;
        }
        return FSharpOption<Microsoft.FSharp.Collections.FSharpList<double>>.Some(Microsoft.FSharp.Collections.ListModule.OfSeq(values));
    }
}
