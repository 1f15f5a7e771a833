using System;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// The closures prepare plans an assembly boundary with: bound roots, exit retirements,
/// per-line component admissions and the marriage groups.
/// </summary>
public static partial class SilsAssemblyProduction
{
    /// <summary>A held root must be one the policy declares; root 0 means unowned.</summary>
    [Serializable]
    internal sealed class BoundRootFilter : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
    {
        public FSharpSet<int> bound;
        internal BoundRootFilter(FSharpSet<int> bound) { this.bound = bound; }
        public override bool Invoke(string workId, WorkRuntimeState w) => w.tokenRootIdValue == 0 || bound.Contains(w.tokenRootIdValue);
    }

    /// <summary>
    /// An exit-qualified assembly retires at this boundary: its qualification came from an
    /// earlier committed scan and its terminal work still holds the root, finished, under the
    /// execution it qualified with, as the only host of that root.
    /// </summary>
    [Serializable]
    internal sealed class RetirementBuilder : FSharpFunc<Tuple<string, SilsAssemblyItem>, FSharpOption<SilsAssemblyRetirement>>
    {
        public long scan;
        public ScanState kernel;
        internal RetirementBuilder(long scan, ScanState kernel) { this.scan = scan; this.kernel = kernel; }
        public override FSharpOption<SilsAssemblyRetirement> Invoke(Tuple<string, SilsAssemblyItem> entry)
        {
            SilsAssemblyItem item = entry.Item2;
            if (!item.Phase.Equals(SilsAssemblyPhase.AssemblyExitQualified)) return null;
            SilsAssemblyProductBinding binding = item.Binding;
            WorkRuntimeState terminal = GetWorkRuntimeState(kernel, binding.TerminalWorkId);
            int epoch = item.TerminalExecId != null ? item.TerminalExecId.Value : fail<int>("Qualified terminal epoch is absent");
            demand(item.QualifiedAtScan != null && item.QualifiedAtScan.Value < scan, "Exit retirement needs a prior committed qualification");
            demand(terminal.phaseValue.Equals(Phase.Finish) && !terminal.initialFinishedFlag && terminal.execIdValue == epoch && terminal.tokenRootIdValue == binding.RootId,
                "Qualified terminal ownership/epoch changed before retirement");
            demand(MapModule.Count(MapModule.Filter(FuncConvert.FromFunc((string _, WorkRuntimeState w) => w.tokenRootIdValue == binding.RootId), kernel.works)) == 1,
                "A retiring root must have exactly one canonical logical host");
            return FSharpOption<SilsAssemblyRetirement>.Some(new SilsAssemblyRetirement(binding.Id, binding.TerminalWorkId, binding.RootId, epoch));
        }
    }

    [Serializable]
    internal sealed class ComponentEntryToItem : FSharpFunc<Tuple<string, SilsAssemblyComponentItem>, SilsAssemblyComponentItem>
    {
        public override SilsAssemblyComponentItem Invoke(Tuple<string, SilsAssemblyComponentItem> entry) => entry.Item2;
        internal static readonly ComponentEntryToItem Instance = new ComponentEntryToItem();
    }

    /// <summary>Components queue per entry work: one admission per line and boundary.</summary>
    [Serializable]
    internal sealed class ComponentLotGrouper : FSharpFunc<SilsAssemblyComponentItem, string>
    {
        public override string Invoke(SilsAssemblyComponentItem c) => c.Binding.EntryWorkId;
        internal static readonly ComponentLotGrouper Instance = new ComponentLotGrouper();
    }

    [Serializable]
    internal sealed class ComponentLotSortKey : FSharpFunc<Tuple<string, FSharpList<SilsAssemblyComponentItem>>, string>
    {
        public override string Invoke(Tuple<string, FSharpList<SilsAssemblyComponentItem>> group) => group.Item1;
        internal static readonly ComponentLotSortKey Instance = new ComponentLotSortKey();
    }

    /// <summary>
    /// The first pending component of a line (by admission order, then id) is admitted when its
    /// body lies on its infeed conveyor and the entry work is Ready, unrooted, without output
    /// intent or latched memory, and no other component of the line is still in process.
    /// </summary>
    [Serializable]
    internal sealed class AdmissionBuilder : FSharpFunc<Tuple<string, FSharpList<SilsAssemblyComponentItem>>, FSharpOption<SilsAssemblyComponentAdmission>>
    {
        public ScanState kernel;
        public SilsAssemblyState state;
        public TopologyCache index;
        internal AdmissionBuilder(ScanState kernel, SilsAssemblyState state, TopologyCache index) { this.kernel = kernel; this.state = state; this.index = index; }
        public override FSharpOption<SilsAssemblyComponentAdmission> Invoke(Tuple<string, FSharpList<SilsAssemblyComponentItem>> group)
        {
            if (ListModule.Exists(FSharpFunc<SilsAssemblyComponentItem, bool>.FromConverter(c => c.Phase.Equals(SilsAssemblyComponentPhase.ComponentInProcess)), group.Item2)) return null;
            FSharpOption<SilsAssemblyComponentItem> first = ListModule.TryHead(ListModule.SortBy(
                FSharpFunc<SilsAssemblyComponentItem, Tuple<int, string>>.FromConverter(c => Tuple.Create(c.AdmittedOrder != null ? c.AdmittedOrder.Value : int.MaxValue, c.Binding.Id)),
                ListModule.Filter(FSharpFunc<SilsAssemblyComponentItem, bool>.FromConverter(c => c.Phase.Equals(SilsAssemblyComponentPhase.ComponentPendingLogicalAdmission)), group.Item2)));
            if (first == null) return null;
            SilsAssemblyComponentBinding binding = first.Value.Binding;
            demand(index.CompDefs.ContainsKey(binding.Id), "Unknown component binding " + binding.Id);
            FSharpOption<SilsAssemblyPhysical> physical = MapModule.TryFind(binding.Id, state.lastPhysical);
            WorkRuntimeState entry = GetWorkRuntimeState(kernel, binding.EntryWorkId);
            bool ready = physical != null
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(physical.Value.ConveyorId, FSharpOption<string>.Some(binding.InfeedConveyorId))
                && entry.phaseValue.Equals(Phase.Ready) && !entry.initialFinishedFlag && entry.tokenRootIdValue == 0 && !entry.outputIntentFlag && !entry.latchMemFlag;
            if (!ready) return null;
            demand(entry.execIdValue < int.MaxValue, "Entry execution counter exhausted");
            demand(MapModule.ForAll(FuncConvert.FromFunc((string _, WorkRuntimeState w) => w.tokenRootIdValue != binding.RootId), kernel.works), "Pending admission root is already present");
            return FSharpOption<SilsAssemblyComponentAdmission>.Some(new SilsAssemblyComponentAdmission(binding.Id, binding.EntryWorkId, binding.RootId, entry.execIdValue));
        }
    }

    /// <summary>Assemblies are married per marriage work.</summary>
    [Serializable]
    internal sealed class AssemblyLotGrouper : FSharpFunc<SilsAssemblyProductBinding, string>
    {
        public override string Invoke(SilsAssemblyProductBinding a) => a.MarriageWorkId;
        internal static readonly AssemblyLotGrouper Instance = new AssemblyLotGrouper();
    }

    [Serializable]
    internal sealed class AssemblyGroupSortKey : FSharpFunc<Tuple<string, FSharpList<SilsAssemblyProductBinding>>, string>
    {
        public override string Invoke(Tuple<string, FSharpList<SilsAssemblyProductBinding>> group) => group.Item1;
        internal static readonly AssemblyGroupSortKey Instance = new AssemblyGroupSortKey();
    }

    /// <summary>A parent reference stands for its component's handoff work.</summary>
    [Serializable]
    internal sealed class HandoffWorkIdResolver : FSharpFunc<SilsAssemblyParentRef, string>
    {
        public SilsAssemblyPolicy policy;
        internal HandoffWorkIdResolver(SilsAssemblyPolicy policy) { this.policy = policy; }
        public override string Invoke(SilsAssemblyParentRef p) =>
            ListModule.Find(FSharpFunc<SilsAssemblyComponentBinding, bool>.FromConverter(c => string.Equals(c.Id, p.ComponentBindingId, StringComparison.Ordinal)), policy.Components).HandoffWorkId;
    }

    /// <summary>
    /// The component waiting at a handoff work: ready for marriage, not consumed, with the handoff
    /// work holding its root.
    /// </summary>
    [Serializable]
    internal sealed class ComponentLookup : FSharpFunc<string, FSharpOption<SilsAssemblyComponentItem>>
    {
        public ScanState kernel;
        public FSharpRef<SilsAssemblyState> state;
        internal ComponentLookup(ScanState kernel, FSharpRef<SilsAssemblyState> state) { this.kernel = kernel; this.state = state; }
        public override FSharpOption<SilsAssemblyComponentItem> Invoke(string handoffWorkId)
        {
            WorkRuntimeState handoff = GetWorkRuntimeState(kernel, handoffWorkId);
            return ListModule.TryFind(FSharpFunc<SilsAssemblyComponentItem, bool>.FromConverter(c =>
                    string.Equals(c.Binding.HandoffWorkId, handoffWorkId, StringComparison.Ordinal)
                    && c.Phase.Equals(SilsAssemblyComponentPhase.ComponentReadyForMarriage)
                    && c.ConsumedByAssemblyId == null
                    && handoff.tokenRootIdValue == c.Binding.RootId),
                ListModule.Map(ComponentEntryToItem.Instance, MapModule.ToList(state.contents.components)));
        }
    }

    [Serializable]
    internal sealed class ItemByProductResolver : FSharpFunc<SilsAssemblyProductBinding, SilsAssemblyItem>
    {
        public FSharpRef<SilsAssemblyState> state;
        internal ItemByProductResolver(FSharpRef<SilsAssemblyState> state) { this.state = state; }
        public override SilsAssemblyItem Invoke(SilsAssemblyProductBinding b) => state.contents.assemblies[b.Id];
    }

    /// <summary>
    /// A carrier parked at marriage: awaiting marriage, on its entry conveyor, with the marriage
    /// eye seen.
    /// </summary>
    [Serializable]
    internal sealed class AwaitingMarriagePredicate : FSharpFunc<SilsAssemblyItem, bool>
    {
        public FSharpRef<SilsAssemblyState> state;
        internal AwaitingMarriagePredicate(FSharpRef<SilsAssemblyState> state) { this.state = state; }
        public override bool Invoke(SilsAssemblyItem item)
        {
            if (!item.Phase.Equals(SilsAssemblyPhase.AssemblyAwaitingMarriage) || item.MarriageEyeSeenAtScan == null) return false;
            FSharpOption<SilsAssemblyPhysical> physical = MapModule.TryFind(item.Binding.Id, state.contents.lastPhysical);
            return physical != null && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(physical.Value.ConveyorId, FSharpOption<string>.Some(item.Binding.EntryConveyorId));
        }
    }

    /// <summary>Carriers in admission order, then by id.</summary>
    [Serializable]
    internal sealed class ItemSortKey : FSharpFunc<SilsAssemblyItem, Tuple<int, string>>
    {
        public override Tuple<int, string> Invoke(SilsAssemblyItem item) => Tuple.Create(item.AdmittedOrder != null ? item.AdmittedOrder.Value : int.MaxValue, item.Binding.Id);
        internal static readonly ItemSortKey Instance = new ItemSortKey();
    }

    /// <summary>The (role, component id) pair the published assemblies are keyed by.</summary>
    [Serializable]
    internal sealed class ComponentPairKey : FSharpFunc<SilsAssemblyComponentItem, Tuple<string, string>>
    {
        public override Tuple<string, string> Invoke(SilsAssemblyComponentItem c) => Tuple.Create(c.Binding.Role, c.Binding.Id);
        internal static readonly ComponentPairKey Instance = new ComponentPairKey();
    }
}
