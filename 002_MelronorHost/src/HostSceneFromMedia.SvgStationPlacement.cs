/*
 * Converts SVG drawing elements and timeline JSON into scene data, and adjusts resolved stations
 * after placement. parseSvgTransform gives the parent offset and rotation that callers pass to
 * ReadSvgRect and ReadSvgCircle as nx, ny and nr. Those readers append zones or shapes to lists
 * that the caller owns. applyStandoffAndDecollision spreads overlapping stations apart on the
 * floor plane over a fixed five passes. ParseWorkStep and TryLookupStep read timeline steps and
 * map raw step names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using System.IO;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Host {
public static partial class HostSceneFromMedia
{
    /// <summary>
    /// Returns (tx, ty, rotationDegrees) from the first translate(...) and the first rotate(...) in
    /// the string. Any part that is missing or fails to parse stays 0. For example, "translate(10
    /// 5) rotate(30)" gives (10, 5, 30), and "translate(7)" gives (7, 0, 0).
    /// </summary>
    internal static Tuple<double, double, double> parseSvgTransform(string tf)
    {
        if (string.IsNullOrWhiteSpace(tf)) return Tuple.Create(0.0, 0.0, 0.0);
        var mTranslate = System.Text.RegularExpressions.Regex.Match(tf,
            @"translate\(\s*([+-]?\d+(?:\.\d+)?)(?:[\s,]+([+-]?\d+(?:\.\d+)?))?\s*\)");
        // Only the angle is captured. Any rotate centre arguments are ignored.
        var mRotate = System.Text.RegularExpressions.Regex.Match(tf, @"rotate\(\s*([+-]?\d+(?:\.\d+)?)");
        double tx = 0.0, ty = 0.0;
        if (mTranslate.Success) {
            tx = parseFloatInv(mTranslate.Groups[1].Value) is { } a ? a.Value : 0.0;
            if (mTranslate.Groups[2].Success)
                ty = parseFloatInv(mTranslate.Groups[2].Value) is { } b ? b.Value : 0.0;
        }
        double rot = 0.0;
        if (mRotate.Success)
            rot = parseFloatInv(mRotate.Groups[1].Value) is { } r ? r.Value : 0.0;
        return Tuple.Create(tx, ty, rot);
    }

    /// <summary>
    /// A rect is handled one of three ways. If it is tagged or classed as a zone, it is stored as a
    /// safety zone. If its scaled size is within range, it becomes a station shape. Otherwise
    /// nothing is added.
    /// </summary>
    internal static void ReadSvgRect(double pxScale,
List<Tuple<string, string, string, double, double, double, double, Tuple<double, string>>> rawShapes,
List<Tuple<string, double, double, double, double>> safetyZonesRaw,
XElement el,
string elId,
string elClass,
string dataTag,
string dataLabel,
string dataZone,
string clsCombined,
double nx,
double ny,
double nr,
Unit unitVar)
    {
        // The x and y values are shifted by the parent translation before scaling, but the parent
        // rotation nr is only passed through and is not applied to the position.
        double x = nx + (parseFloatInv(svgAttr(el, "x")) is { } tv ? tv.Value : 0.0);
        double y = ny + (parseFloatInv(svgAttr(el, "y")) is { } tv2 ? tv2.Value : 0.0);
        double w = parseFloatInv(svgAttr(el, "width")) is { } tv3 ? tv3.Value : 0.0;
        double h = parseFloatInv(svgAttr(el, "height")) is { } tv4 ? tv4.Value : 0.0;
        // The centre is computed in SVG units and then scaled. For example, with x=100, w=40 and
        // pxScale=0.01, xm=(100+20)*0.01=1.2 and wm=0.4.
        double xm = (x + w * 0.5) * pxScale;
        double ym = (y + h * 0.5) * pxScale;
        double wm = w * pxScale;
        double hm = h * pxScale;
        // The zone test is a case-insensitive substring match, so any class containing "zone"
        // counts. Zones skip the size filter.
        if (!string.Equals(dataZone, "") || clsCombined.ToLowerInvariant().Contains("zone")) {
            // The zone name falls back from dataZone to elId to "ZONE_SVG". Bounds are stored as
            // (minX, maxX, minY, maxY) in scaled units.
            safetyZonesRaw.Add(Tuple.Create(!(!string.Equals(dataZone, "")) ? !(!string.Equals(elId, "")) ? "ZONE_SVG" : elId : dataZone, x * pxScale, (x + w) * pxScale, y * pxScale, (y + h) * pxScale));
            return;
        }
        // Both scaled sides must lie within 0.15 to 15 inclusive. A 0.1-wide rect, or one with a
        // missing width, is dropped without any notice.
        if (wm >= 0.15 && hm >= 0.15 && wm <= 15.0 && hm <= 15.0) {
            // The label falls back in this order: dataLabel, then dataTag, then elId, then "ST".
            string labelStem = !(!string.Equals(dataLabel, "")) ? !(!string.Equals(dataTag, "")) ? !(!string.Equals(elId, "")) ? "ST" : elId : dataTag : dataLabel;
            // The nested tuple carries the parent rotation and the element class, or "SVG" when
            // the class is empty.
            rawShapes.Add(new Tuple<string, string, string, double, double, double, double, Tuple<double, string>>(elId, labelStem, clsCombined, xm, ym, wm, hm, Tuple.Create(nr, !(!string.Equals(elClass, "")) ? "SVG" : elClass)));
            return;
        }
    }

    /// <summary>
    /// Any circle with a scaled radius of at least 0.12 is recorded as a robot shape. Its class
    /// gets " robot" appended, and its width and height are both set to the diameter.
    /// </summary>
    internal static void ReadSvgCircle(double pxScale,
List<Tuple<string, string, string, double, double, double, double, Tuple<double, string>>> rawShapes,
XElement el,
string elId,
string dataTag,
string dataLabel,
string clsCombined,
double nx,
double ny,
double nr,
Unit unitVar)
    {
        double cx = (nx + (parseFloatInv(svgAttr(el, "cx")) is { } tv ? tv.Value : 0.0)) * pxScale;
        double cy = (ny + (parseFloatInv(svgAttr(el, "cy")) is { } tv2 ? tv2.Value : 0.0)) * pxScale;
        double r = (parseFloatInv(svgAttr(el, "r")) is { } tv3 ? tv3.Value : 0.0) * pxScale;
        if (r >= 0.12) {
            // The label falls back from dataLabel to dataTag to elId to "RB".
            string rStem = !(!string.Equals(dataLabel, "")) ? !(!string.Equals(dataTag, "")) ? !(!string.Equals(elId, "")) ? "RB" : elId : dataTag : dataLabel;
            rawShapes.Add(new Tuple<string, string, string, double, double, double, double, Tuple<double, string>>(elId, rStem, clsCombined + " robot", cx, cy, r * 2.0, r * 2.0, Tuple.Create(nr, "SVG")));
            return;
        }
    }

    /// <summary>
    /// Returns the index of the candidate whose (Item4, Item5) lies closest to the point (px, py)
    /// taken relative to the centre, or -1 if no candidate is under 1.5. Because the comparison is
    /// strict, the earlier index wins a tie.
    /// </summary>
    internal static int FindNearestCandidate2(double centerX, double centerY,
List<Tuple<string, string, string, double, double, double, string>> candidates, double px, double py)
    {
        double dx0 = px - centerX;
        double dy0 = py - centerY;
        int bestI = -1;
        // The starting best distance doubles as the search radius, so a candidate 1.5 or more away
        // is never picked.
        double bestD = 1.5;
        for (int loopIdx = 0, loopEnd = candidates.Count - 1; loopIdx <= loopEnd; loopIdx++) {
            int i = loopIdx;
            var g = candidates[i];
            double cy = g.Item5;
            double cx = g.Item4;
            double d = hypot2(dx0 - cx, dy0 - cy);
            if (d < bestD) {
                bestD = d;
                bestI = i;
            }
        }
        return bestI;
    }

    /// <summary>
    /// Folds an angle in radians into [-π, π] by repeated 2π steps. For example, 4 becomes 4-2π ≈
    /// -2.283.
    /// </summary>
    internal static double wrapPi(double a)
    {
        double x = a;
        while (x > Math.PI) x -= Math.PI * 2.0;
        while (x < -Math.PI) x += Math.PI * 2.0;
        return x;
    }

    /// <summary>
    /// Maps exact, case-sensitive asset type IDs to fixed Y values. Any unlisted ID gets 0.0.
    /// </summary>
    internal static double stationMountY(string assetTypeId)
    {
        if (string.Equals(assetTypeId, "a04-02-pneumatic-linear-clamp-jig")) return 0.695;
        if (string.Equals(assetTypeId, "a04-04-servo-press")) return 0.36;
        if (string.Equals(assetTypeId, "a01-02-scara-robot")) return 0.56;
        if (string.Equals(assetTypeId, "a01-04-collaborative-robot")) return 0.72;
        else {
            if (string.Equals(assetTypeId, "a05-06-code-reader")) return 1.16;
            else return 0.0;
        }
    }

    /// <summary>
    /// Runs five passes over every unordered pair of non-controller stations. Each pass uses
    /// current positions, so a pair's push affects later pairs in the same pass. There is no
    /// convergence check: whatever remains after pass five is returned.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<ResolvedStation> applyStandoffAndDecollision(Microsoft.FSharp.Collections.FSharpList<ResolvedStation> stations)
    {
        var spatial = Microsoft.FSharp.Collections.ListModule.Choose<ResolvedStation, ResolvedStation>(HasEnvelopeFilter.Instance, stations);
        var bounds = Microsoft.FSharp.Collections.ListModule.Map<ResolvedStation, ResolvedStation>(new InlineCenterMapper(spatial), stations);
        // An array is used so entries can be replaced in place, because ResolvedStation values are
        // rebuilt rather than changed.
        var workList = Microsoft.FSharp.Collections.ListModule.ToArray(bounds);
        for (int iter = 1; iter <= 5; iter++) {
            for (int loopIdx = 0, loopEnd = workList.Length - 1; loopIdx <= loopEnd; loopIdx++) {
                int i = loopIdx;
                if (string.Equals(workList[i].role, "controller")) {
                    continue;
                }
                for (int loopIdx2 = i + 1, loopEnd2 = workList.Length - 1; loopIdx2 <= loopEnd2; loopIdx2++) {
                    int j = loopIdx2;
                    if (string.Equals(workList[j].role, "controller")) {
                        continue;
                    }
                    var a = workList[i];
                    double xa = a.position.Item1;
                    double za = a.position.Item3;
                    var b = workList[j];
                    double xb = b.position.Item1;
                    double zb = b.position.Item3;
                    double ea = a.footprintSize.Item1;
                    double eza = a.footprintSize.Item2;
                    double eb = b.footprintSize.Item1;
                    double ezb = b.footprintSize.Item2;
                    // Two stations collide when their centres are closer than half their summed
                    // footprint plus a 0.14 margin on both the X and Z axes. Footprint Item1 is
                    // the X extent and Item2 is the Z extent.
                    double overlapX = (ea + eb) * 0.5 + 0.14;
                    double overlapZ = (eza + ezb) * 0.5 + 0.14;
                    double dx0 = xb - xa;
                    double dz0 = zb - za;
                    if (!(Math.Abs(dx0) < overlapX && Math.Abs(dz0) < overlapZ)) {
                        continue;
                    }
                    double penX = overlapX - Math.Abs(dx0);
                    double penZ = overlapZ - Math.Abs(dz0);
                    // The pair separates along the axis with the smaller penetration, and X is
                    // chosen on a tie. Y is never changed.
                    if (penX <= penZ) {
                        // When the centres coincide, dx0 is 0 and sign is +1, so a moves toward
                        // negative X and b toward positive X.
                        double sign = dx0 >= 0.0 ? 1.0 : -1.0;
                        // Each station moves 0.52 of the penetration, so they separate by 1.04
                        // times it and clear the margin. For example, widths 1 and 1 at x=0 and
                        // x=0.5 give overlapX=1.14 and pen=0.64. Each push is 0.3328, which leaves
                        // a at -0.3328 and b at 0.8328.
                        double push = penX * 0.52;
                        var a2 = workList[i];
                        workList[i] = new ResolvedStation(a2.id, a2.rawTag, a2.label, a2.systemId, a2.role, a2.assetTypeId, a2.toolAssetTypeId, Tuple.Create(Math.Round(xa - sign * push, 4), a2.position.Item2, a2.position.Item3), a2.rawPosition, a2.rotationDeg, a2.scale, a2.durationMs, a2.isDoubleActuator, a2.actionName, a2.rearmName, a2.confidence, a2.finishProfile, a2.footprintSize, a2.layer);
                        var b2 = workList[j];
                        workList[j] = new ResolvedStation(b2.id, b2.rawTag, b2.label, b2.systemId, b2.role, b2.assetTypeId, b2.toolAssetTypeId, Tuple.Create(Math.Round(xb + sign * push, 4), b2.position.Item2, b2.position.Item3), b2.rawPosition, b2.rotationDeg, b2.scale, b2.durationMs, b2.isDoubleActuator, b2.actionName, b2.rearmName, b2.confidence, b2.finishProfile, b2.footprintSize, b2.layer);
                        continue;
                    } else {
                        double sign = dz0 >= 0.0 ? 1.0 : -1.0;
                        double push = penZ * 0.52;
                        var a2 = workList[i];
                        workList[i] = new ResolvedStation(a2.id, a2.rawTag, a2.label, a2.systemId, a2.role, a2.assetTypeId, a2.toolAssetTypeId, Tuple.Create(a2.position.Item1, a2.position.Item2, Math.Round(za - sign * push, 4)), a2.rawPosition, a2.rotationDeg, a2.scale, a2.durationMs, a2.isDoubleActuator, a2.actionName, a2.rearmName, a2.confidence, a2.finishProfile, a2.footprintSize, a2.layer);
                        var b2 = workList[j];
                        workList[j] = new ResolvedStation(b2.id, b2.rawTag, b2.label, b2.systemId, b2.role, b2.assetTypeId, b2.toolAssetTypeId, Tuple.Create(b2.position.Item1, b2.position.Item2, Math.Round(zb + sign * push, 4)), b2.rawPosition, b2.rotationDeg, b2.scale, b2.durationMs, b2.isDoubleActuator, b2.actionName, b2.rearmName, b2.confidence, b2.finishProfile, b2.footprintSize, b2.layer);
                        continue;
                    }
                }
            }
        }
        return Microsoft.FSharp.Collections.ArrayModule.ToList(workList);
    }

    /// <summary>
    /// This always returns Some, even when no ID or work name is found. In that case those fields
    /// are empty strings.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string, int>> ParseWorkStep(JsonObject o, Unit unitVar)
    {
        string sid = tryStr(o, Microsoft.FSharp.Collections.FSharpList<string>.Cons("stationId", Microsoft.FSharp.Collections.FSharpList<string>.Cons("id", Microsoft.FSharp.Collections.FSharpList<string>.Cons("tag", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))) is { } sv ? sv.Value : "";
        string wn = tryStr(o, Microsoft.FSharp.Collections.FSharpList<string>.Cons("workName", Microsoft.FSharp.Collections.FSharpList<string>.Cons("work", Microsoft.FSharp.Collections.FSharpList<string>.Cons("action", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))) is { } wv ? wv.Value : "";
        // Key lookup tries each name in order. A missing start becomes 0 and a missing end becomes
        // 25, so a step with neither gets a duration of 25.
        double st = tryFloat(o, Microsoft.FSharp.Collections.FSharpList<string>.Cons("startMs", Microsoft.FSharp.Collections.FSharpList<string>.Cons("t0", Microsoft.FSharp.Collections.FSharpList<string>.Empty))) is { } svv ? svv.Value : 0.0;
        double en = tryFloat(o, Microsoft.FSharp.Collections.FSharpList<string>.Cons("endMs", Microsoft.FSharp.Collections.FSharpList<string>.Cons("t1", Microsoft.FSharp.Collections.FSharpList<string>.Empty))) is { } evv ? evv.Value : 25.0;
        string sid2 = sid;
        string wn2 = wn;
        // Duration is end minus start, rounded with Math.Round's default round-half-to-even and
        // then clamped to [10, 5000]. For example, 100 to 112.4 gives 12, a span of 3 gives 10,
        // and a span of 9000 gives 5000.
        int durSim = (int) Math.Round(en - st) switch { var _a when _a <= 5000 => _a, _ => 5000 } switch { var _b when _b >= 10 => _b, _ => 10 };
        return Microsoft.FSharp.Core.FSharpOption<Tuple<string, string, int>>.Some(Tuple.Create(sid2, wn2, durSim));
    }

    /// <summary>
    /// Returns Some with the mapped step when the key exists. null is returned as F#'s None. Key
    /// matching follows the dictionary's comparer.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string> TryLookupStep(Dictionary<string, string> stepByRaw, string s)
    {
        if (stepByRaw.TryGetValue(s, out var gotStep)) {
            return Microsoft.FSharp.Core.FSharpOption<string>.Some(gotStep);
        } else {
            return null;
        }
    }
}
}
