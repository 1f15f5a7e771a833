using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// Members and closures of the intake check that its callers use and that no other piece holds:
/// the record members the F# records imply, and the small row filters and selectors of the
/// consistency, read-back and schema passes.
/// </summary>
public static partial class HostIntake
{
    public abstract partial class PathSeg
    {
        /// <summary>0 for Key, 1 for Index (the union case order).</summary>
        public int Tag => this is Index ? 1 : 0;

        public int GetHashCode(IEqualityComparer comp) =>
            this is Key k ? -1640531527 + (k.item?.GetHashCode() ?? 0) : -1640531527 + (1 + ((Index)this).item);

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public int CompareTo(PathSeg obj)
        {
            if (obj == null) return 1;
            if (Tag != obj.Tag) return Tag < obj.Tag ? -1 : 1;
            if (this is Key k) return string.CompareOrdinal(k.item, ((Key)obj).item);
            int a = ((Index)this).item, b = ((Index)obj).item;
            return (a > b ? 1 : 0) - (a < b ? 1 : 0);
        }

        public int CompareTo(object obj) => CompareTo((PathSeg)obj);

        public int CompareTo(object obj, IComparer comp) => CompareTo((PathSeg)obj);
    }

    internal sealed partial class TimeAxis
    {
        public int CompareTo(object obj) => CompareTo((TimeAxis)obj);

        public int CompareTo(object obj, IComparer comp) => HostIntake.CompareTimeAxesWith(comp, this, (TimeAxis)obj, null);

        public int GetHashCode(IEqualityComparer comp) => HostIntake.GetTimeAxisHashCode(comp, this, null);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, IEqualityComparer comp) => obj is TimeAxis t && HostIntake.TimeAxesEqualWith(this, t, comp, null);

        public bool Equals(TimeAxis obj) => obj != null && HostIntake.TimeAxesEqual(this, obj, null);

        public override bool Equals(object obj) => obj is TimeAxis t && Equals(t);
    }

    public sealed partial class CapSet
    {
        public bool Equals(CapSet obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
    }

    public sealed partial class AuditInput
    {
        public bool Equals(AuditInput obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
    }

    public sealed partial class BehaviorResult
    {
        public bool Equals(BehaviorResult obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            return Total == obj.Total && Passed == obj.Passed
                && Findings2.Equals(obj.Findings2, comp) && Mismatches2.Equals(obj.Mismatches2, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Metadata, obj.Metadata);
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is BehaviorResult b && Equals(b, comp);

        public bool Equals(BehaviorResult obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>The order rows' (from, to) work pairs: every from name with every to name.</summary>
    internal sealed partial class OrderRowExpander
    {
        public override FSharpList<Tuple<string, string>> Invoke(Row o)
        {
            var pairs = new List<Tuple<string, string>>();
            foreach (string f in stringList(o.jsonObj, "from"))
                foreach (string t in stringList(o.jsonObj, "to"))
                    pairs.Add(Tuple.Create(f, t));
            return SeqModule.ToList(pairs);
        }
    }

    internal sealed partial class RowTupleListSelector
    {
        public override FSharpList<Tuple<string, string>> Invoke(Row o) => OrderRowExpander.Instance.Invoke(o);
    }

    /// <summary>Findings in the order CompareFindings gives (path, message, fix, line, quick fix).</summary>
    [Serializable]
    internal sealed class FindingComparer : OptimizedClosures.FSharpFunc<Finding, Finding, int>
    {
        public override int Invoke(Finding a, Finding b) => HostIntake.CompareFindings(a, b, null);

        internal static readonly FindingComparer Instance = new FindingComparer();
    }

    /// <summary>Call keys whose device (the part before the dot) is a device row of the sheet.</summary>
    [Serializable]
    internal sealed class ActionFilter : FSharpFunc<string, bool>
    {
        public Ctx ctx;

        internal ActionFilter(Ctx ctx) { this.ctx = ctx; }

        public override bool Invoke(string key) => HostIntake.isDevice(ctx, HostIntake.splitKey(key).Item1);
    }

    [Serializable]
    internal sealed class ChainOrderFunc : FSharpFunc<string, FSharpList<Row>>
    {
        public Sheet sheet;

        internal ChainOrderFunc(Sheet sheet) { this.sheet = sheet; }

        public override FSharpList<Row> Invoke(string controller) => HostIntake.chainOrder(sheet, controller);
    }

    [Serializable]
    internal sealed class CycleMemberFilter : FSharpFunc<string, bool>
    {
        public FSharpSet<string> cycleIds;

        internal CycleMemberFilter(FSharpSet<string> cycleIds) { this.cycleIds = cycleIds; }

        public override bool Invoke(string controller) => cycleIds.Contains(controller);
    }

    /// <summary>I/O rows that drive an output.</summary>
    [Serializable]
    internal sealed class IoRowFilter : FSharpFunc<Row, bool>
    {
        public override bool Invoke(Row io) => string.Equals(HostIntake.ReadString(io, "dir"), "out");

        internal static readonly IoRowFilter Singleton = new IoRowFilter();
    }

    /// <summary>An addressed I/O row keyed by its folded address; rows without address drop out.</summary>
    [Serializable]
    internal sealed class AddrTupleSelector : FSharpFunc<Row, FSharpOption<Tuple<string, Row>>>
    {
        public IntakeRules rules;

        internal AddrTupleSelector(IntakeRules rules) { this.rules = rules; }

        public override FSharpOption<Tuple<string, Row>> Invoke(Row io)
        {
            FSharpOption<string> addr = HostIntake.optString(io.jsonObj, "addr");
            if (addr == null || string.Equals(addr.Value.Trim(), "")) return null;
            return FSharpOption<Tuple<string, Row>>.Some(Tuple.Create(HostIntake.fold(rules, addr.Value.Trim()), io));
        }
    }

    [Serializable]
    internal sealed class IoGroupKeySelector : FSharpFunc<Tuple<string, Row>, string>
    {
        public override string Invoke(Tuple<string, Row> t) => t.Item1;

        internal static readonly IoGroupKeySelector Singleton = new IoGroupKeySelector();
    }

    /// <summary>The action ("on") that writes an addressed output.</summary>
    [Serializable]
    internal sealed class ProcessKeySelector : FSharpFunc<Tuple<string, Row>, string>
    {
        public override string Invoke(Tuple<string, Row> t) => HostIntake.ReadString(t.Item2, "on");

        internal static readonly ProcessKeySelector Singleton = new ProcessKeySelector();
    }

    /// <summary>Mutex rows one of whose two keys belongs to the device.</summary>
    [Serializable]
    internal sealed class EndpointNameMatcher : FSharpFunc<Row, bool>
    {
        public string name;

        internal EndpointNameMatcher(string name) { this.name = name; }

        public override bool Invoke(Row m) =>
            string.Equals(HostIntake.splitKey(HostIntake.ReadString(m, "a")).Item1, name)
            || string.Equals(HostIntake.splitKey(HostIntake.ReadString(m, "b")).Item1, name);
    }

    /// <summary>A device action in the read-back: its name, marked when it is the device's init.</summary>
    [Serializable]
    internal sealed class InitRowFormatter : FSharpFunc<Row, string>
    {
        public Ctx ctx;
        public IntakeRules rules;
        public FSharpOption<string> init;

        internal InitRowFormatter(Ctx ctx, IntakeRules rules, FSharpOption<string> init)
        {
            this.ctx = ctx;
            this.rules = rules;
            this.init = init;
        }

        public override string Invoke(Row a)
        {
            string name = HostIntake.ReadString(a, "name");
            string time = HostIntake.timeLabel(ctx, a);
            var parts = new List<string>();
            if (init != null && string.Equals(init.Value, name)) parts.Add("초기");
            if (!string.Equals(time, "")) parts.Add(time);
            string shown = HostIntake.echo(rules, name);
            return parts.Count == 0 ? shown : shown + "(" + string.Join(", ", parts) + ")";
        }
    }

    /// <summary>One order row as "from → to", a group of several names in parentheses.</summary>
    [Serializable]
    internal sealed class FlowLabelFormatter : FSharpFunc<Row, string>
    {
        public IntakeRules r;

        internal FlowLabelFormatter(IntakeRules r) { this.r = r; }

        public override string Invoke(Row o)
        {
            string sep = string.Equals(HostIntake.ReadString(o, "kind"), "or_join") ? " | " : ", ";
            return HostIntake.JoinGroup(r, HostIntake.stringList(o.jsonObj, "from"), sep) + " → "
                + HostIntake.JoinGroup(r, HostIntake.stringList(o.jsonObj, "to"), ", ");
        }
    }

    /// <summary>One step of a call block: its keys joined by commas.</summary>
    [Serializable]
    internal sealed class StageListFormatter : FSharpFunc<FSharpList<string>, string>
    {
        public override string Invoke(FSharpList<string> stage) => string.Join(", ", stage);

        internal static readonly StageListFormatter Instance = new StageListFormatter();
    }

    /// <summary>Assumptions about the named entity or one of its members ("of" is the name or starts with "name.").</summary>
    [Serializable]
    internal sealed class OfPrefixMatcher : FSharpFunc<Row, bool>
    {
        public string prefix;

        internal OfPrefixMatcher(string prefix) { this.prefix = prefix; }

        public override bool Invoke(Row a)
        {
            string of = HostIntake.ReadString(a, "of");
            return string.Equals(of, prefix) || of.StartsWith(prefix + ".", StringComparison.Ordinal);
        }
    }
}
