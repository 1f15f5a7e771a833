using System;
using System.Globalization;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostProposeEngine
{
    internal sealed partial class FlowEditState
    {
        public FSharpRef<string> Operation;
        public FSharpRef<bool> remove;
        public string SecondName;
        public string FirstName;
        public FSharpRef<bool> existed;
        public string flowName;
    }

    /// <summary>A work with the duration given for its path in updateMap ("system.work" or "system.flow.work"); other works unchanged. A pulse longer than the new duration is clipped to it.</summary>
    internal static WorkDecl mej(FSharpMap<string, int> updateMap, string key, WorkDecl w)
    {
        FSharpOption<int> found = MapModule.TryFind(key, updateMap);
        if (found == null) return w;
        int duration = found.Value;
        ActionPolicy action = w.Action is ActionPolicy.ActionPulse pulse && pulse.durationMs > duration ? ActionPolicy.NewActionPulse(duration) : w.Action;
        return new WorkDecl(w.Uid, w.Name, w.DeclarationOrder, w.Dimensions, w.InitialFinished, duration, duration.ToString(CultureInfo.InvariantCulture) + "ms", action, w.Sensing, w.WhenExpr, w.SkipWhenExpr, w.WhileExpr, w.Interlocks, w.TokenOps, w.Calls, w.IoSpecs, w.CallSpecs, w.CallBindings, w.RequiredCapability, w.CandidatePool, w.MintedIds);
    }

    /// <summary>True when the text holds one of the causal or mutex operators (&lt;|&gt;, =|&gt;, =&gt;, |&gt;, &gt;).</summary>
    internal static bool ContainsRelationOperator(string text) => System.Text.RegularExpressions.Regex.IsMatch(text ?? "", "<\\|>|=\\|>|=>|\\|>|>");

    internal static bool LinksMatch(CausalLink relation, CausalLink link) => relation.Equals(link, LanguagePrimitives.GenericEqualityComparer);

    [Serializable]
    internal sealed class SystemWorksCollector : FSharpFunc<SystemDecl, FSharpList<WorkDecl>>
    {
        internal static readonly SystemWorksCollector Instance = new SystemWorksCollector();
        public override FSharpList<WorkDecl> Invoke(SystemDecl s) => Operators.op_Append(s.Works, ListModule.Collect<FlowDecl, WorkDecl>(FSharpFunc<FlowDecl, FSharpList<WorkDecl>>.FromConverter(f => f.Works), s.Flows));
    }

    [Serializable]
    internal sealed class PositiveDurationFilter : FSharpFunc<WorkDecl, bool>
    {
        internal static readonly PositiveDurationFilter Instance = new PositiveDurationFilter();
        public override bool Invoke(WorkDecl w) => w.DurationMs > 0;
    }

    [Serializable]
    internal sealed class BottleneckWorkScaler : FSharpFunc<WorkDecl, WorkDecl>
    {
        public FSharpOption<int> targetCtOpt;
        public string bottleneckId;
        public int currentSum, positiveCount, overhead, effectiveBaseline;
        internal BottleneckWorkScaler(FSharpOption<int> targetCtOpt, string bottleneckId, int currentSum, int positiveCount, int overhead, int effectiveBaseline)
        {
            this.targetCtOpt = targetCtOpt;
            this.bottleneckId = bottleneckId;
            this.currentSum = currentSum;
            this.positiveCount = positiveCount;
            this.overhead = overhead;
            this.effectiveBaseline = effectiveBaseline;
        }
        public override WorkDecl Invoke(WorkDecl w) => ScaleWorkToTarget(targetCtOpt, bottleneckId, currentSum, positiveCount, overhead, effectiveBaseline, w, null);
    }

    /// <summary>Applies a work rewrite to a system's works, unrolled works and every flow's works.</summary>
    [Serializable]
    internal sealed class SystemDurationScaler : FSharpFunc<SystemDecl, SystemDecl>
    {
        public FSharpFunc<WorkDecl, WorkDecl> scale;
        internal SystemDurationScaler(FSharpFunc<WorkDecl, WorkDecl> scale) { this.scale = scale; }
        public override SystemDecl Invoke(SystemDecl s)
        {
            FSharpList<FlowDecl> flows = ListModule.Map(FSharpFunc<FlowDecl, FlowDecl>.FromConverter(f =>
                new FlowDecl(f.Uid, f.Name, f.IsOrigin, ListModule.Map(scale, f.Works), ListModule.Map(scale, f.UnrolledWorks), f.Links, f.Mutexes, f.ZoneMutexes)), s.Flows);
            return new SystemDecl(s.Uid, s.Name, s.Kind, s.Dimensions, s.Variables, s.Observes, s.Apis, ListModule.Map(scale, s.Works), ListModule.Map(scale, s.UnrolledWorks), flows, s.Links, s.Mutexes, s.ZoneMutexes);
        }
    }

    [Serializable]
    internal sealed class DiagnosticFilter : FSharpFunc<Diagnostic, bool>
    {
        internal static readonly DiagnosticFilter Instance = new DiagnosticFilter();
        public override bool Invoke(Diagnostic d) => string.Equals(d.Severity, "error");
    }

    [Serializable]
    internal sealed class DiagnosticCodeMessageFormatter : FSharpFunc<Diagnostic, string>
    {
        internal static readonly DiagnosticCodeMessageFormatter Instance = new DiagnosticCodeMessageFormatter();
        public override string Invoke(Diagnostic d) => d.Code + ": " + d.Message;
    }

    [Serializable]
    internal sealed class DiagnosticTextFormatter : FSharpFunc<Diagnostic, string>
    {
        internal static readonly DiagnosticTextFormatter Instance = new DiagnosticTextFormatter();
        public override string Invoke(Diagnostic d) => d.Code + ": " + d.Message;
    }

    /// <summary>Entries (system, flow, work) naming the work by its own or its system-qualified name.</summary>
    [Serializable]
    internal sealed class EntryNameFilter : FSharpFunc<Tuple<string, FSharpOption<string>, string>, bool>
    {
        public SdfDocument sdf;
        public string name;
        internal EntryNameFilter(SdfDocument sdf, string name) { this.sdf = sdf; this.name = name; }
        public override bool Invoke(Tuple<string, FSharpOption<string>, string> e) => string.Equals(e.Item3, name) || string.Equals(e.Item1 + "." + e.Item3, name);
    }

    [Serializable]
    internal sealed class MutexPairMatcher : FSharpFunc<MutexPair, bool>
    {
        public string secondName, firstName;
        internal MutexPairMatcher(string secondName, string firstName) { this.secondName = secondName; this.firstName = firstName; }
        public override bool Invoke(MutexPair m) => IsMutexBetween(secondName, firstName, m);
    }

    [Serializable]
    internal sealed class MutexPairMismatcher : FSharpFunc<MutexPair, bool>
    {
        public string secondName, firstName;
        internal MutexPairMismatcher(string secondName, string firstName) { this.secondName = secondName; this.firstName = firstName; }
        public override bool Invoke(MutexPair m) => !IsMutexBetween(secondName, firstName, m);
    }

    [Serializable]
    internal sealed class CausalLinkInequality : FSharpFunc<CausalLink, bool>
    {
        public CausalLink relation;
        internal CausalLinkInequality(CausalLink relation) { this.relation = relation; }
        public override bool Invoke(CausalLink link) => !LinksMatch(relation, link);
    }
}
