using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostScada
{
    /// <summary>Text wrapped into lines of at most maxChars text elements, breaking after '.', '_', '-' or a space where one falls in the line.</summary>
    internal static FSharpList<string> textLines(int maxChars, string text)
    {
        string rest = (text ?? "").Trim();
        var lines = new List<string>();
        int width = Math.Max(1, maxChars);
        while (new StringInfo(rest).LengthInTextElements > width)
        {
            string head = new StringInfo(rest).SubstringByTextElements(0, width);
            int cut = head.LastIndexOfAny(new[] { '.', '_', '-', ' ' });
            string line = cut > 0 ? head.Substring(0, cut + 1) : head;
            lines.Add(line.TrimEnd());
            rest = rest.Substring(line.Length).TrimStart();
        }
        lines.Add(rest);
        return ListModule.OfSeq(lines);
    }

    /// <summary>Width of a label in text elements (a Hangul syllable or an emoji counts once).</summary>
    internal static int largestTextElement(string text) => new StringInfo(text ?? "").LengthInTextElements;

    /// <summary>
    /// A step chip's layout: width (stepW), height, the wrapped name lines (14 px font, from y 22,
    /// 19 px apart), the y of the state line below them, and for each call its wrapped lines and
    /// first-line y (12.5 px font, 18 px apart) under the "호출" heading. The chip is at least stepH tall.
    /// </summary>
    internal static Tuple<double, double, FSharpList<string>, double, FSharpList<Tuple<string, FSharpList<string>, double>>> stepLayout(string workId, FSharpList<string> calls)
    {
        double width = stepW;
        FSharpList<string> nameLines = textLines((int)((width - 20.0) / 14.0), workId);
        double stateY = 22.0 + nameLines.Length * 19.0;
        double bottom = stateY + 10.0;
        var rows = new List<Tuple<string, FSharpList<string>, double>>();
        if (!calls.IsEmpty)
        {
            double y = stateY + 22.0 + 20.0;
            foreach (string call in calls)
            {
                FSharpList<string> callLines = textLines((int)((width - 20.0) / 12.5), call);
                rows.Add(Tuple.Create(call, callLines, y));
                y += callLines.Length * 18.0;
            }
            bottom = y - 18.0 + 10.0;
        }
        return Tuple.Create(width, Math.Max(stepH, bottom), nameLines, stateY, ListModule.OfSeq(rows));
    }

    /// <summary>A device's kind from a keyword in its system name; anything else is Generic.</summary>
    internal static AssetKind kindOf(string sysName, FSharpList<IrWork> systemWorks)
    {
        string low = (sysName ?? "").ToLowerInvariant();
        foreach (string keyword in new[] { "clamp", "gate", "cylinder", "robot", "inspector", "spindle", "buffer", "conveyor", "welder" })
            if (low.Contains(keyword)) return kindOfId(keyword).Value;
        return AssetKind.Generic;
    }

    /// <summary>A work's own duration in seconds, when it has one.</summary>
    internal static FSharpOption<double> TryGetWorkSeconds(IrWork w) => w.DurationMs > 0 ? FSharpOption<double>.Some(w.DurationMs / 1000.0) : null;

    /// <summary>One timing row of a device operation: the work's name, its seconds and the source of the figure.</summary>
    internal static Tuple<string, double, string> WorkTiming(DeviceInst d, IrWork w)
    {
        FSharpOption<double> seconds = TryGetWorkSeconds(w);
        return seconds == null ? Tuple.Create(w.SourceName, 0.3, "default") : Tuple.Create(w.SourceName, seconds.Value, "ds2");
    }

    internal sealed partial class DeviceTimingProjector
    {
        public override Tuple<string, double, string> Invoke(IrWork w) => WorkTiming(Device, w);
    }

    internal sealed partial class ActiveEdgeTupleMapper
    {
        /// <summary>Every (source, target, operator) pair of the group between two active works.</summary>
        public override FSharpList<Tuple<string, string, string>> Invoke(IrEdgeGroup e)
        {
            var pairs = new List<Tuple<string, string, string>>();
            foreach (EndpointItem s in e.Sources)
                foreach (EndpointItem t in e.Targets)
                    if (activeIds.Contains(s.Ref) && activeIds.Contains(t.Ref))
                        pairs.Add(Tuple.Create(s.Ref, t.Ref, e.Op.Symbol));
            return ListModule.OfSeq(pairs);
        }
    }

    internal sealed partial class DeviceLookup
    {
        public override FSharpOption<DeviceInst> Invoke(string system) => MapModule.TryFind(system, deviceMap);
    }

    internal sealed partial class NameMatcher
    {
        public override bool Invoke(string s) => string.Equals(s, Name);
    }

    internal sealed partial class WorkNameMatcher
    {
        public override bool Invoke(string s) => string.Equals(s, WorkName);
    }

    [Serializable]
    internal sealed class DroppedPairFilter : FSharpFunc<int, bool>
    {
        public HashSet<Tuple<int, int>> dropped;
        public int u;
        internal DroppedPairFilter(HashSet<Tuple<int, int>> dropped, int u) { this.dropped = dropped; this.u = u; }
        public override bool Invoke(int v) => !dropped.Contains(Tuple.Create(u, v));
    }

    [Serializable]
    internal sealed class OrderKeySelector : FSharpFunc<string, int>
    {
        public FSharpMap<string, int> order;
        internal OrderKeySelector(FSharpMap<string, int> order) { this.order = order; }
        public override int Invoke(string id) => order[id];
    }

    /// <summary>Links into group i (the indegree count).</summary>
    [Serializable]
    internal sealed class LinkFromIndexFilter : FSharpFunc<Tuple<int, int>, bool>
    {
        public int i;
        internal LinkFromIndexFilter(int i) { this.i = i; }
        public override bool Invoke(Tuple<int, int> link) => link.Item2 == i;
    }

    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
    {
        internal static readonly WorkIdSelector Instance = new WorkIdSelector();
        public override string Invoke(IrWork w) => w.Id;
    }

    [Serializable]
    internal sealed class WorkIdOrderSelector : FSharpFunc<IrWork, Tuple<string, int>>
    {
        internal static readonly WorkIdOrderSelector Instance = new WorkIdOrderSelector();
        public override Tuple<string, int> Invoke(IrWork w) => Tuple.Create(w.Id, w.DeclarationOrder);
    }

    /// <summary>A work's successors among the laid-out works, in declaration order.</summary>
    [Serializable]
    internal sealed class AdjacencyBuilder : FSharpFunc<string, Tuple<string, FSharpList<string>>>
    {
        public FSharpList<Tuple<string, string, string>> edges;
        public FSharpMap<string, int> order;
        internal AdjacencyBuilder(FSharpList<Tuple<string, string, string>> edges, FSharpMap<string, int> order) { this.edges = edges; this.order = order; }
        public override Tuple<string, FSharpList<string>> Invoke(string id)
        {
            var next = edges.Where(e => string.Equals(e.Item1, id) && order.ContainsKey(e.Item2)).Select(e => e.Item2).Distinct().OrderBy(n => order[n]);
            return Tuple.Create(id, ListModule.OfSeq(next));
        }
    }

    [Serializable]
    internal sealed class ComponentOrderKey : FSharpFunc<FSharpList<string>, int>
    {
        public FSharpMap<string, int> order;
        internal ComponentOrderKey(FSharpMap<string, int> order) { this.order = order; }
        public override int Invoke(FSharpList<string> members) => members.Min(m => order[m]);
    }

    [Serializable]
    internal sealed class ComponentLayerMapper : OptimizedClosures.FSharpFunc<int, FSharpList<string>, FSharpList<Tuple<string, int>>>
    {
        internal static readonly ComponentLayerMapper Instance = new ComponentLayerMapper();
        public override FSharpList<Tuple<string, int>> Invoke(int group, FSharpList<string> members) => ListModule.Map<string, Tuple<string, int>>(FSharpFunc<string, Tuple<string, int>>.FromConverter(m => Tuple.Create(m, group)), members);
    }

    /// <summary>Each member's column: its group's start plus its place inside the group.</summary>
    [Serializable]
    internal sealed class ComponentPositionMapper : OptimizedClosures.FSharpFunc<int, FSharpList<string>, FSharpList<Tuple<string, int>>>
    {
        public int[] start;
        internal ComponentPositionMapper(int[] start) { this.start = start; }
        public override FSharpList<Tuple<string, int>> Invoke(int group, FSharpList<string> members) => ListModule.MapIndexed<string, Tuple<string, int>>(FSharpFunc<int, FSharpFunc<string, Tuple<string, int>>>.FromConverter(j => FSharpFunc<string, Tuple<string, int>>.FromConverter(m => Tuple.Create(m, start[group] + j))), members);
    }

    /// <summary>An edge between two different groups as (from group, to group).</summary>
    [Serializable]
    internal sealed class CrossGroupEdgeSelector : FSharpFunc<Tuple<string, string, string>, FSharpOption<Tuple<int, int>>>
    {
        public FSharpMap<string, int> componentOf;
        internal CrossGroupEdgeSelector(FSharpMap<string, int> componentOf) { this.componentOf = componentOf; }
        public override FSharpOption<Tuple<int, int>> Invoke(Tuple<string, string, string> e)
        {
            FSharpOption<int> from = MapModule.TryFind(e.Item1, componentOf);
            FSharpOption<int> to = MapModule.TryFind(e.Item2, componentOf);
            return from != null && to != null && from.Value != to.Value ? FSharpOption<Tuple<int, int>>.Some(Tuple.Create(from.Value, to.Value)) : null;
        }
    }
}
