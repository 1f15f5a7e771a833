/*
 * Reads axis-aligned box and three-component vector data from loosely shaped JSON, accepting
 * strings, arrays or objects, and links twin JSON objects to IR works. tryExtractExplicitSweptAabb
 * tries several property locations in a fixed priority order and feeds each one to
 * tryParseAabbFloats. That method picks a string, array or min/max parser by node kind. Every
 * parser returns null as soon as any component is missing, so callers never receive a partly
 * filled box. The work-matching helpers compare identifiers ordinally, and the twin-JSON path
 * turns any exception into an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        internal static FSharpOption<Tuple<double, double, double>> tryParseVec3Floats(double scaleFactor, FSharpOption<JsonNode> nOpt)
        {
            // Multiplies all three components by scaleFactor, but only when all three are present.
            // With scaleFactor 1000 and inputs 1, 2, 3, it returns (1000, 2000, 3000); if any
            // input is null, it returns null.
            FSharpOption<Tuple<double, double, double>> Scale(FSharpOption<double> xOpt, FSharpOption<double> yOpt, FSharpOption<double> zOpt)
            {
                if (xOpt != null && yOpt != null && zOpt != null)
                {
                    return FSharpOption<Tuple<double, double, double>>.Some(
                        Tuple.Create(xOpt.Value * scaleFactor, yOpt.Value * scaleFactor, zOpt.Value * scaleFactor));
                }
                return null;
            }

            if (nOpt == null)
            {
                return null;
            }

            switch (nOpt.Value)
            {
                case JsonValue jv:
                    return TryGetScaledTriple(scaleFactor, jv, null);
                // Only the first three elements are read and any extra ones are ignored. An array
                // with fewer than three elements falls through to default and yields null.
                case JsonArray arr when arr.Count >= 3:
                    return Scale(tryGetFloatNode(arr[0]), tryGetFloatNode(arr[1]), tryGetFloatNode(arr[2]));
                // Each axis accepts either a plain key or an r-prefixed key. A missing axis makes
                // the whole result null.
                case JsonObject o:
                    return Scale(
                        tryGetFloatCi(o, ListModule.OfArray(new[] { "x", "rx" })),
                        tryGetFloatCi(o, ListModule.OfArray(new[] { "y", "ry" })),
                        tryGetFloatCi(o, ListModule.OfArray(new[] { "z", "rz" })));
                default:
                    return null;
            }
        }

        internal static FSharpOption<Tuple<double, double, double, double, double, double>> ParseAabbFromString(JsonValue jv, Unit unitVar)
        {
            string s = "";
            // A non-string JSON value, such as a bare number, fails TryGetValue and yields null,
            // as does a blank string.
            if (jv.TryGetValue<string>(out s) && !string.IsNullOrWhiteSpace(s))
            {
                FSharpOption<FSharpList<double>> parsed = tryParseNumberListString(s);
                if (parsed == null)
                {
                    return null;
                }
                double[] values = ListModule.ToArray(parsed.Value);
                // Exactly six numbers are required, so a list of five or seven returns null rather
                // than a truncated or padded box.
                if (values.Length != 6)
                {
                    return null;
                }
                return FSharpOption<Tuple<double, double, double, double, double, double>>.Some(
                    Tuple.Create(values[0], values[1], values[2], values[3], values[4], values[5]));
            }
            return null;
        }

        internal static FSharpOption<Tuple<double, double, double, double, double, double>> ParseAabbFromArray(JsonArray arr, Unit unitVar)
        {
            // The caller must supply at least six elements, because the indexer throws otherwise;
            // tryParseAabbFloats checks this. Elements after the sixth are ignored.
            var nodes = new JsonNode[] { arr[0], arr[1], arr[2], arr[3], arr[4], arr[5] };
            var values = new List<double>();
            foreach (JsonNode node in nodes)
            {
                FSharpOption<double> value = tryGetFloatNode(node);
                if (value != null)
                {
                    values.Add(value.Value);
                }
            }
            // Elements that fail to parse are skipped rather than stored, so a single bad element
            // leaves fewer than six values and the box is rejected.
            if (values.Count != 6)
            {
                return null;
            }
            return FSharpOption<Tuple<double, double, double, double, double, double>>.Some(
                Tuple.Create(values[0], values[1], values[2], values[3], values[4], values[5]));
        }

        internal static FSharpOption<Tuple<double, double, double, double, double, double>> ParseAabbFromMinMax(JsonObject o, Unit unitVar)
        {
            // A scale factor of 1.0 leaves the values unchanged here; any rescaling happens after
            // both corners are known.
            FSharpOption<Tuple<double, double, double>> minOpt = tryParseVec3Floats(1.0, tryGetPropCi(o, ListModule.OfArray(new[] { "min" })));
            FSharpOption<Tuple<double, double, double>> maxOpt = tryParseVec3Floats(1.0, tryGetPropCi(o, ListModule.OfArray(new[] { "max" })));
            if (minOpt == null || maxOpt == null)
            {
                return null;
            }

            double minX = minOpt.Value.Item1;
            double minY = minOpt.Value.Item2;
            double minZ = minOpt.Value.Item3;
            double maxX = maxOpt.Value.Item1;
            double maxY = maxOpt.Value.Item2;
            double maxZ = maxOpt.Value.Item3;

            // Takes the largest absolute value across all six coordinates, so one large coordinate
            // controls the scaling of the whole box.
            double extent = Math.Abs(minX);
            foreach (double v in new[] { minY, minZ, maxX, maxY, maxZ })
            {
                double a = Math.Abs(v);
                if (a > extent)
                {
                    extent = a;
                }
            }

            // Boxes whose largest magnitude is above 0 and at most 20 are multiplied by 1000. For
            // example, max (1.5, 2, 0.5) gives extent 2, so it becomes (1500, 2000, 500). An
            // extent of 25 keeps factor 1, and an all-zero box also keeps factor 1.
            double conversionFactor = extent > 0.0 && extent <= 20.0 ? 1000.0 : 1.0;
            return FSharpOption<Tuple<double, double, double, double, double, double>>.Some(
                Tuple.Create(
                    minX * conversionFactor,
                    minY * conversionFactor,
                    minZ * conversionFactor,
                    maxX * conversionFactor,
                    maxY * conversionFactor,
                    maxZ * conversionFactor));
        }

        internal static FSharpOption<Tuple<double, double, double, double, double, double>> tryParseAabbFloats(FSharpOption<JsonNode> nOpt)
        {
            if (nOpt == null)
            {
                return null;
            }

            switch (nOpt.Value)
            {
                case JsonValue jv:
                    return ParseAabbFromString(jv, null);
                // The count guard here is what makes the fixed indexing in ParseAabbFromArray
                // valid. Shorter arrays reach default and return null.
                case JsonArray arr when arr.Count >= 6:
                    return ParseAabbFromArray(arr, null);
                case JsonObject o:
                    return ParseAabbFromMinMax(o, null);
                default:
                    return null;
            }
        }

        internal static FSharpOption<Tuple<double, double, double, double, double, double>> tryExtractExplicitSweptAabb(JsonObject obj)
        {
            FSharpOption<JsonNode> boundsNode = tryGetPropCi(obj, ListModule.OfArray(new[] { "bounds", "boundingBox", "aabb" }));
            JsonObject boundsObj = boundsNode != null ? boundsNode.Value as JsonObject : null;

            // All four candidates are evaluated up front, and the first non-null one wins. The
            // priority is: a swept key nested inside the bounds object, then a swept key on obj
            // itself, then the bounds object parsed as a box (for example as min/max), and finally
            // the bounds property parsed directly, which also covers string or array forms.
            var candidates = new[]
            {
                boundsObj != null
                    ? tryParseAabbFloats(tryGetPropCi(boundsObj, ListModule.OfArray(new[] { "sweptAabbMm", "sweptAabb" })))
                    : null,
                tryParseAabbFloats(tryGetPropCi(obj, ListModule.OfArray(new[] { "sweptAabbMm", "sweptAabb" }))),
                boundsObj != null
                    ? tryParseAabbFloats(FSharpOption<JsonNode>.Some(boundsObj))
                    : null,
                tryParseAabbFloats(tryGetPropCi(obj, ListModule.OfArray(new[] { "bounds", "boundingBox", "aabb" })))
            };

            foreach (var candidate in candidates)
            {
                if (candidate != null)
                {
                    return candidate;
                }
            }
            return null;
        }

        internal static string FormatBounds(double x0, double y0, double z0, double x1, double y1, double z1)
        {
            // Each coordinate uses invariant culture and at most three decimals, so 1.23456 prints
            // as 1.235 and 2.0 prints as 2. For example, (0,0,0) to (1.23456,2,3) gives
            // "[0,0,0..1.235,2,3]".
            return string.Format(
                "[{0},{1},{2}..{3},{4},{5}]",
                x0.ToString("0.###", CultureInfo.InvariantCulture),
                y0.ToString("0.###", CultureInfo.InvariantCulture),
                z0.ToString("0.###", CultureInfo.InvariantCulture),
                x1.ToString("0.###", CultureInfo.InvariantCulture),
                y1.ToString("0.###", CultureInfo.InvariantCulture),
                z1.ToString("0.###", CultureInfo.InvariantCulture));
        }

        internal static bool MatchesWorkById(IrWork w, JsonObject o)
        {
            // Whichever identifier string the lookup returns is compared ordinally against the
            // work's Id, QualifiedId and MintedIds.SceneNodeId in turn. If no identifier is
            // present, the result is false.
            FSharpOption<string> idOpt = tryGetStrCi(o, ListModule.OfArray(new[] { "workId", "qualifiedId", "instanceId", "id" }));
            if (idOpt == null)
            {
                return false;
            }
            string id = idOpt.Value;
            if (string.Equals(id, w.Id, StringComparison.Ordinal)
                || string.Equals(id, w.QualifiedId, StringComparison.Ordinal))
            {
                return true;
            }
            return string.Equals(id, w.MintedIds.SceneNodeId, StringComparison.Ordinal);
        }

        internal static bool MatchesWorkByIdOrSystem(IrWork w, JsonObject o)
        {
            FSharpOption<string> idOpt = tryGetStrCi(o, ListModule.OfArray(new[] { "workId", "qualifiedId" }));
            // When an identifier key is present, it alone decides the result. A non-matching
            // identifier returns false without falling back to the system-name check.
            if (idOpt != null)
            {
                string id = idOpt.Value;
                if (string.Equals(id, w.Id, StringComparison.Ordinal))
                {
                    return true;
                }
                return string.Equals(id, w.QualifiedId, StringComparison.Ordinal);
            }

            FSharpOption<string> sysName = tryGetStrCi(o, ListModule.OfArray(new[] { "boundSystem", "targetSystem", "system", "systemName" }));
            if (sysName != null)
            {
                // The system name is compared ordinally, so it must match w.SystemName exactly,
                // including case.
                return string.Equals(sysName.Value, w.SystemName, StringComparison.Ordinal);
            }
            return false;
        }

        internal static FSharpList<string> MatchWorkIdsFromTwinJson(FSharpList<IrWork> works, string raw, Unit unitVar)
        {
            try
            {
                var stack = new List<JsonObject>();
                switch (JsonNode.Parse(raw))
                {
                    // The root object is itself a candidate, along with objects gathered from any
                    // of the four listed array properties that are present.
                    case JsonObject root:
                        stack.Add(root);
                        foreach (string key in new[] { "instances", "twinInstances", "nodes", "workBounds" })
                        {
                            FSharpOption<JsonNode> node = tryGetPropCi(root, ListModule.OfArray(new[] { key }));
                            if (node != null && node.Value is JsonArray arr)
                            {
                                CollectObjects(stack, arr);
                            }
                        }
                        break;
                    case JsonArray rootArr:
                        CollectObjects(stack, rootArr);
                        break;
                }
                FSharpList<JsonObject> objs = SeqModule.ToList(stack);
                // Choose applies the builder to each work in order and keeps only the strings it
                // returns as Some. Works that yield None are dropped.
                return ListModule.Choose<IrWork, string>(new SceneAabbKeyBuilder(objs), works);
            }
            catch (Exception)
            {
                return FSharpList<string>.Empty;
            }
        }

        internal static FSharpList<string> resolveSweptAabbPairsByWork(FSharpOption<string> twinJsonOpt, FSharpList<IrWork> works)
        {
            // A missing, empty or whitespace-only twin JSON string short-circuits to an empty list
            // without attempting to parse it.
            if (twinJsonOpt != null && !string.IsNullOrWhiteSpace(twinJsonOpt.Value))
            {
                return MatchWorkIdsFromTwinJson(works, twinJsonOpt.Value, null);
            }
            return FSharpList<string>.Empty;
        }

        internal static FSharpOption<Tuple<double, double, double>> QuaternionToEulerDegrees(JsonArray arr, Unit unitVar)
        {
            // The array must hold at least four elements in x, y, z, w order, or the indexer
            // throws. Any non-numeric component returns null.
            FSharpOption<double> xOpt = tryGetFloatNode(arr[0]);
            FSharpOption<double> yOpt = tryGetFloatNode(arr[1]);
            FSharpOption<double> zOpt = tryGetFloatNode(arr[2]);
            FSharpOption<double> wOpt = tryGetFloatNode(arr[3]);
            if (xOpt == null || yOpt == null || zOpt == null || wOpt == null)
            {
                return null;
            }

            double qx = xOpt.Value;
            double qy = yOpt.Value;
            double qz = zOpt.Value;
            double qw = wOpt.Value;
            double rad2deg = 180.0 / Math.PI;

            // Roll is the rotation about the x axis, computed with Atan2 so the full -180 to 180
            // degree range is kept.
            double rollDeg = Math.Atan2(2.0 * (qw * qx + qy * qz), 1.0 - 2.0 * (qx * qx + qy * qy)) * rad2deg;

            double sinp = 2.0 * (qw * qy - qz * qx);
            // Rounding can push sinp slightly past ±1, where Asin would return NaN. In that case
            // pitch is clamped to ±90 degrees, taking the sign of sinp.
            double pitchDeg = Math.Abs(sinp) >= 1.0 ? Math.CopySign(90.0, sinp) : Math.Asin(sinp) * rad2deg;

            // Yaw is the rotation about the z axis, computed with Atan2. The result is returned as
            // roll, pitch, yaw, all in degrees.
            double yawDeg = Math.Atan2(2.0 * (qw * qz + qx * qy), 1.0 - 2.0 * (qy * qy + qz * qz)) * rad2deg;

            return FSharpOption<Tuple<double, double, double>>.Some(Tuple.Create(rollDeg, pitchDeg, yawDeg));
        }
    }
}
