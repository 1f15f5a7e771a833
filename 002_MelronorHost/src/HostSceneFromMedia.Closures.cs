using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostSceneFromMedia
{
    /// <summary>Yaw about +Y in degrees as the (y, w) parts of a unit quaternion.</summary>
    internal static Tuple<double, double> yawDegToQuat(double yawDeg)
    {
        double half = yawDeg * Math.PI / 180.0 * 0.5;
        return Tuple.Create(Math.Sin(half), Math.Cos(half));
    }

    /// <summary>Floor distance from a six-axis robot at (posX, posZ) to a candidate station.</summary>
    internal static double sixAxisTargetDistance(double posZ, double posX, ResolvedStation candidate)
        => hypot2(candidate.position.Item1 - posX, candidate.position.Item3 - posZ);

    /// <summary>Floor distance from a SCARA robot at (posX, posZ) to a candidate station.</summary>
    internal static double scaraTargetDistance(double posZ, double posX, ResolvedStation candidate)
        => hypot2(candidate.position.Item1 - posX, candidate.position.Item3 - posZ);

    [Serializable]
    internal sealed class NotControllerFilter : FSharpFunc<ResolvedStation, bool>
    {
        internal static readonly NotControllerFilter Instance = new NotControllerFilter();
        public override bool Invoke(ResolvedStation s) => !string.Equals(s.role, "controller");
    }

    /// <summary>Stations a robot can reach toward: catalog equipment that is not itself a robot.</summary>
    [Serializable]
    internal sealed class HasCatalogEntryPredicate : FSharpFunc<ResolvedStation, bool>
    {
        internal static readonly HasCatalogEntryPredicate Instance = new HasCatalogEntryPredicate();

        public override bool Invoke(ResolvedStation s)
        {
            FSharpOption<Lib3dEnvelopeSpec> spec = lib3dCatalog.TryFind(s.assetTypeId);
            return spec != null && !spec.Value.isRobot;
        }
    }

    /// <summary>Stations with a catalog envelope take part in standoff and decollision; controllers do not.</summary>
    [Serializable]
    internal sealed class HasEnvelopeFilter : FSharpFunc<ResolvedStation, FSharpOption<ResolvedStation>>
    {
        internal static readonly HasEnvelopeFilter Instance = new HasEnvelopeFilter();

        public override FSharpOption<ResolvedStation> Invoke(ResolvedStation s)
            => !string.Equals(s.role, "controller") && lib3dCatalog.ContainsKey(s.assetTypeId) ? FSharpOption<ResolvedStation>.Some(s) : null;
    }

    /// <summary>Moves every station so the spatial stations are centred on the origin in X and Z, and mounts it at its catalog height.</summary>
    [Serializable]
    internal sealed class InlineCenterMapper : FSharpFunc<ResolvedStation, ResolvedStation>
    {
        public FSharpList<ResolvedStation> spatial;

        internal InlineCenterMapper(FSharpList<ResolvedStation> spatial)
        {
            this.spatial = spatial;
        }

        public override ResolvedStation Invoke(ResolvedStation s)
        {
            double cx = spatial.IsEmpty ? 0.0 : spatial.Average(t => t.position.Item1);
            double cz = spatial.IsEmpty ? 0.0 : spatial.Average(t => t.position.Item3);
            double mountY = stationMountY(s.assetTypeId);
            var position = Tuple.Create(Math.Round(s.position.Item1 - cx, 4), mountY > 0.0 ? mountY : s.position.Item2, Math.Round(s.position.Item3 - cz, 4));
            return new ResolvedStation(s.id, s.rawTag, s.label, s.systemId, s.role, s.assetTypeId, s.toolAssetTypeId, position, s.rawPosition, s.rotationDeg, s.scale, s.durationMs, s.isDoubleActuator, s.actionName, s.rearmName, s.confidence, s.finishProfile, s.footprintSize, s.layer);
        }
    }

    /// <summary>One mcChart row object as (station id, work name, duration ms); other nodes are skipped.</summary>
    [Serializable]
    internal sealed class JsonRowParser : FSharpFunc<JsonNode, FSharpOption<Tuple<string, string, int>>>
    {
        internal static readonly JsonRowParser Instance = new JsonRowParser();
        public override FSharpOption<Tuple<string, string, int>> Invoke(JsonNode node) => node is JsonObject o ? ParseWorkStep(o, null) : null;
    }

    /// <summary>Applies the first chart row naming the station (id, tag or system, ignoring case): its duration, and its work name when given.</summary>
    [Serializable]
    internal sealed class ApplyChartTiming : FSharpFunc<ResolvedStation, ResolvedStation>
    {
        public FSharpList<Tuple<string, string, int>> chartTimings;

        internal ApplyChartTiming(FSharpList<Tuple<string, string, int>> chartTimings)
        {
            this.chartTimings = chartTimings;
        }

        public override ResolvedStation Invoke(ResolvedStation s)
        {
            static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            FSharpOption<Tuple<string, string, int>> row = ListModule.TryFind<Tuple<string, string, int>>(
                FSharpFunc<Tuple<string, string, int>, bool>.FromConverter(r => Same(r.Item1, s.id) || Same(r.Item1, s.rawTag) || Same(r.Item1, s.systemId)), chartTimings);
            if (row == null) return s;
            string action = string.Equals(row.Value.Item2, "") ? s.actionName : sanitizeIdent("동작", row.Value.Item2);
            return new ResolvedStation(s.id, s.rawTag, s.label, s.systemId, s.role, s.assetTypeId, s.toolAssetTypeId, s.position, s.rawPosition, s.rotationDeg, s.scale, row.Value.Item3, s.isDoubleActuator, action, s.rearmName, s.confidence, s.finishProfile, s.footprintSize, s.layer);
        }
    }

    [Serializable]
    internal sealed class StationXCoordinateSelector : FSharpFunc<ResolvedStation, double>
    {
        internal static readonly StationXCoordinateSelector Instance = new StationXCoordinateSelector();
        public override double Invoke(ResolvedStation s) => s.position.Item1;
    }

    [Serializable]
    internal sealed class StationZCoordinateSelector : FSharpFunc<ResolvedStation, double>
    {
        internal static readonly StationZCoordinateSelector Instance = new StationZCoordinateSelector();
        public override double Invoke(ResolvedStation s) => s.position.Item3;
    }

    /// <summary>A zone in the twin binding, with the systems whose stations stand inside it.</summary>
    [Serializable]
    internal sealed class SafetyZoneJsonMapper : FSharpFunc<SafetyZoneSpec, JsonNode>
    {
        public FSharpList<ResolvedStation> stations;

        internal SafetyZoneJsonMapper(FSharpList<ResolvedStation> stations)
        {
            this.stations = stations;
        }

        public override JsonNode Invoke(SafetyZoneSpec z)
        {
            FSharpList<JsonNode> inside = ListModule.Map<ResolvedStation, JsonNode>(
                FSharpFunc<ResolvedStation, JsonNode>.FromConverter(s => jStr(s.systemId)),
                ListModule.Filter<ResolvedStation>(FSharpFunc<ResolvedStation, bool>.FromConverter(s =>
                    s.position.Item1 >= z.MinXValue && s.position.Item1 <= z.MaxXValue && s.position.Item3 >= z.MinZValue && s.position.Item3 <= z.MaxZValue), stations));
            return jObj(ListModule.OfArray(new[]
            {
                Tuple.Create("id", jStr(z.Id4)),
                Tuple.Create("label", jStr(z.Label2)),
                Tuple.Create("minXZ", (JsonNode)jArr(ListModule.OfArray(new[] { jNum(z.MinXValue), jNum(z.MinZValue) }))),
                Tuple.Create("maxXZ", (JsonNode)jArr(ListModule.OfArray(new[] { jNum(z.MaxXValue), jNum(z.MaxZValue) }))),
                Tuple.Create("guards", (JsonNode)jArr(inside))
            }));
        }
    }

    /// <summary>An ignored intake row: its transcript id follows the station labels (T1..Tn), then the reason.</summary>
    [Serializable]
    internal sealed class IgnoredNoteJsonMapper : OptimizedClosures.FSharpFunc<int, Tuple<string, string>, JsonNode>
    {
        public FSharpList<ResolvedStation> stations;

        internal IgnoredNoteJsonMapper(FSharpList<ResolvedStation> stations)
        {
            this.stations = stations;
        }

        public override JsonNode Invoke(int index, Tuple<string, string> note)
        {
            string transcriptId = "T" + (stations.Length + index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            return jObj(ListModule.OfArray(new[]
            {
                Tuple.Create("ev", (JsonNode)jArr(ListModule.OfArray(new[] { jStr(transcriptId) }))),
                Tuple.Create("why", jStr(note.Item2))
            }));
        }
    }

    [Serializable]
    internal sealed class StationJsonMapper : FSharpFunc<ResolvedStation, JsonNode>
    {
        internal static readonly StationJsonMapper Instance = new StationJsonMapper();

        public override JsonNode Invoke(ResolvedStation s)
        {
            return jObj(ListModule.OfArray(new[]
            {
                Tuple.Create("id", jStr(s.id)),
                Tuple.Create("tag", jStr(s.rawTag)),
                Tuple.Create("label", jStr(s.label)),
                Tuple.Create("systemId", jStr(s.systemId)),
                Tuple.Create("role", jStr(s.role)),
                Tuple.Create("assetTypeId", jStr(s.assetTypeId)),
                Tuple.Create("toolAssetTypeId", s.toolAssetTypeId == null ? null : jStr(s.toolAssetTypeId.Value)),
                Tuple.Create("position", jVec3(s.position.Item1, s.position.Item2, s.position.Item3)),
                Tuple.Create("rotationDeg", jNum(s.rotationDeg)),
                Tuple.Create("durationMs", ToJsonInt(s.durationMs)),
                Tuple.Create("confidence", jNum(s.confidence)),
                Tuple.Create("layer", jStr(s.layer))
            }));
        }
    }

    [Serializable]
    internal sealed class DiagnosticFilter : FSharpFunc<Diagnostic, bool>
    {
        internal static readonly DiagnosticFilter Instance = new DiagnosticFilter();
        public override bool Invoke(Diagnostic d) => string.Equals(d.Severity, "error");
    }
}
