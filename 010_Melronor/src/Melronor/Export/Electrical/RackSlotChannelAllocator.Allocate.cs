using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using IoChannelRow = Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow;

namespace Melronor.Export.Electrical;

public static partial class RackSlotChannelAllocator
{
    /// <summary>
    /// One position of a module being filled: the row placed there (none for a pairing gap), its
    /// status (BOUND or PAIRING_GAP), how its address was obtained, whether the layout is
    /// confirmed, the diagnostic subcode and the DO pair id.
    /// </summary>
    internal sealed class BufferSlot
    {
        internal readonly FSharpOption<IoChannelRow> row;
        internal readonly string status;
        internal readonly bool confirmed;
        internal readonly FSharpOption<string> diagnosticCodeOpt;
        internal readonly FSharpOption<string> pairIdOpt;

        internal BufferSlot(FSharpOption<IoChannelRow> row, string status, bool confirmed, FSharpOption<string> diagnosticCodeOpt, FSharpOption<string> pairIdOpt)
        {
            this.row = row;
            this.status = status;
            this.confirmed = confirmed;
            this.diagnosticCodeOpt = diagnosticCodeOpt;
            this.pairIdOpt = pairIdOpt;
        }
    }

    /// <summary>
    /// One module of a kind while channels are placed: a fixed chassis slot when a declared
    /// address names one, a relative group when the address names a pin group, and its pins.
    /// </summary>
    internal sealed class ModuleBuffer
    {
        internal readonly string kind;
        internal FSharpOption<int> slotOpt;
        internal readonly FSharpOption<int> groupKeyOpt;
        internal readonly FSharpOption<BufferSlot>[] slots;

        internal ModuleBuffer(string kind, FSharpOption<int> slotOpt, FSharpOption<int> groupKeyOpt, int width)
        {
            this.kind = kind;
            this.slotOpt = slotOpt;
            this.groupKeyOpt = groupKeyOpt;
            slots = new FSharpOption<BufferSlot>[width];
        }
    }

    /// <summary>First free pin of a buffer, or None when it is full.</summary>
    internal static FSharpOption<int> FindFirstEmptySlot(ModuleBuffer b)
    {
        int index = Array.FindIndex(b.slots, s => s == null);
        return index < 0 ? null : FSharpOption<int>.Some(index);
    }

    /// <summary>Next free pin after the last occupied one, so sequential placement keeps order.</summary>
    internal static FSharpOption<int> FindNextFreeSlot(ModuleBuffer b)
    {
        int last = Array.FindLastIndex(b.slots, s => s != null);
        int next = last + 1;
        return next < b.slots.Length ? FSharpOption<int>.Some(next) : null;
    }

    /// <summary>First even pin whose odd neighbour is also free, for a DO pair.</summary>
    internal static FSharpOption<int> TryFindPairSlot(ModuleBuffer b)
    {
        for (int pin = 0; pin + 1 < b.slots.Length; pin += 2)
        {
            if (b.slots[pin] == null && b.slots[pin + 1] == null)
                return FSharpOption<int>.Some(pin);
        }
        return null;
    }

    /// <summary>Declared address as an exact chassis slot and pin (slot, pin).</summary>
    internal sealed class ChannelRvelteriaFactory : FSharpFunc<Unit, AddressRvelteria>
    {
        public int slot;
        public int pin;

        internal ChannelRvelteriaFactory(int slot, int pin)
        {
            this.slot = slot;
            this.pin = pin;
        }

        public override AddressRvelteria Invoke(Unit _) => AddressRvelteria.NewExactChassisSlot(slot, pin);
    }

    internal sealed class RowIdMatcher : FSharpFunc<IoChannelRow, bool>
    {
        public IoChannelRow row;

        internal RowIdMatcher(IoChannelRow row)
        {
            this.row = row;
        }

        public override bool Invoke(IoChannelRow r) => string.Equals(r.Id, row.Id);
    }

    internal sealed class WriterWorkIdSelector : FSharpFunc<IoChannelWriterSpecV2, string>
    {
        internal static readonly WriterWorkIdSelector Instance = new WriterWorkIdSelector();

        public override string Invoke(IoChannelWriterSpecV2 w) => w.WriterWorkId;
    }

    /// <summary>
    /// (channel id, address basis): a binding with a PLC address keeps it (DECLARED_PLC_ADDRESS);
    /// any other channel is placed by the planner (PLANNED_SLOT_CHANNEL).
    /// </summary>
    internal sealed class BindingKindProjector : FSharpFunc<IoChannelBindingV2, Tuple<string, string>>
    {
        internal static readonly BindingKindProjector Instance = new BindingKindProjector();

        public override Tuple<string, string> Invoke(IoChannelBindingV2 b) =>
            new Tuple<string, string>(b.ChannelUid, b.PlcAddressOpt != null ? "DECLARED_PLC_ADDRESS" : "PLANNED_SLOT_CHANNEL");
    }

    /// <summary>
    /// Reads a declared address in the vendor's rack/slot/channel profile.
    /// </summary>
    internal static AddressRvelteria rvelteriaOf(string vendorKey, string kind, int width, IoChannelRow row)
    {
        string address = (row.Address ?? "").Trim().ToUpperInvariant();
        bool isDigital = string.Equals(kind, "DI") || string.Equals(kind, "DO");
        Match mI3b = iec3Bit.Match(address);
        Match mI3w = iec3Word.Match(address);
        bool slotForm = isDigital ? mI3b.Success : mI3w.Success && (mI3w.Groups[2].Value == "W" || mI3w.Groups[2].Value == "D");
        switch (vendorKey)
        {
            case "rockwell":
                return ResolveChannelAddress(vendorKey, kind, width, row, isDigital, mI3b, mI3w, logixBit.Match(address), logixAnalog.Match(address), null);
            case "ls":
                return ResolveSlotAddress(vendorKey, kind, width, row, isDigital, mI3b, mI3w, null);
            case "mitsubishi":
                return ResolveMelsecDeviceAddress(vendorKey, kind, width, row, isDigital, mI3b, mI3w, melsecXY.Match(address), null);
            case "siemens":
                return isDigital
                    ? ResolveBitOffsetAddress(vendorKey, width, row, isDigital, iec2Bit.Match(address), iec1Word.Match(address), null)
                    : ResolveAnalogWordAddress(vendorKey, width, row, isDigital, iec1Word.Match(address), null);
            case "omron":
            case "beckhoff":
                return slotForm
                    ? ResolveCouplerSlotAddress(vendorKey, kind, width, row, mI3b, mI3w, null)
                    : ResolveBitOffsetAddress(vendorKey, width, row, isDigital, iec2Bit.Match(address), iec1Word.Match(address), null);
            default:
                return slotForm
                    ? ResolveBaseSlotAddress(vendorKey, kind, width, row, mI3b, mI3w, null)
                    : AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));
        }
    }

    internal static AddressLayoutDiagnostic layoutDiagnostic(string subcode, string severity, IoChannelRow row, string message) =>
        new AddressLayoutDiagnostic("ADDRESS_LAYOUT", subcode, severity, row.Id, row.Logical, row.Symbol, row.Kind, row.Address, message);

    /// <summary>
    /// True when the allocation needs at least one I/O module, i.e. there is hardware to buy.
    /// </summary>
    public static bool hasProcurement(RackAllocation allocation) =>
        ListModule.Exists(PositiveSizingPredicate2.Instance, allocation.kindSizingList);

    /// <summary>
    /// Places every bound channel of the project in one rack: slot 0 holds the controller, I/O
    /// modules follow from slot 1 in the order DI, DO, AI, AO. Channels with a declared address
    /// that names a chassis slot keep that slot and pin; a pin-group address keeps its group; DO
    /// channels of a mutex pair take the even/odd pins of one module (with -RY relays when
    /// enabled); all other channels fill the next free pins. Declared addresses are never
    /// changed: forms the profile cannot place are kept as unconfirmed (WARNING), and conflicts
    /// stay unplaced (ERROR). Module counts cover the used channels plus the spare percentage.
    /// </summary>
    public static RackAllocation allocate(ControlProjectIr ir, string vendor, FSharpList<IoChannelRow> channels, IoBindingPlanV2 binding, FSharpList<SelectedIoModule> modules, double sparePercent, bool useInterposingRelay)
    {
        string vendorKey = (vendor ?? "generic").Trim().ToLowerInvariant();
        FSharpMap<string, IoChannelBindingV2> bindings = MapModule.OfList(ListModule.Map(ChannelUidKeyer.Instance, binding.Channels));
        FSharpMap<string, string> basis = addressBasisOf(binding);
        FSharpList<IoChannelRow> unsupported = ListModule.Filter(UnsupportedTextRowPredicate.Instance, channels);
        FSharpList<IoChannelRow> logicalUnbound = ListModule.Filter(UnboundNonTextChannelPredicate.Shared, channels);
        var declared = new DeclaredPlcAddressPredicate(basis);
        var diagnostics = new List<AddressLayoutDiagnostic>();
        var conflicts = new List<IoChannelRow>();
        var pairs = new List<DoChannelPair>();
        var unpairedMutexes = FSharpList<Tuple<string, string, string>>.Empty;
        var plans = new List<PendingKindPlan>();
        var pairSlots = new List<Tuple<Tuple<string, string, string, IoChannelRow, IoChannelRow>, ModuleBuffer, int>>();

        foreach (string kind in new[] { "DI", "DO", "AI", "AO" })
        {
            FSharpOption<SelectedIoModule> selectedOpt = ListModule.TryFind(FuncConvert.FromFunc<SelectedIoModule, bool>(m => string.Equals(m.kindValue, kind)), modules);
            if (selectedOpt == null)
                continue;
            SelectedIoModule selected = selectedOpt.Value;
            int width = Math.Max(1, selected.channelsPerModuleValue);
            FSharpList<IoChannelRow> rows = ListModule.Filter(new BoundKindFilter(kind), channels);
            var buffers = new List<ModuleBuffer>();

            ModuleBuffer bufferFor(FSharpOption<int> slotOpt, FSharpOption<int> groupOpt)
            {
                ModuleBuffer found = buffers.FirstOrDefault(b =>
                    (slotOpt != null ? b.slotOpt != null && b.slotOpt.Value == slotOpt.Value : b.slotOpt == null)
                    && (groupOpt != null ? b.groupKeyOpt != null && b.groupKeyOpt.Value == groupOpt.Value : b.groupKeyOpt == null));
                if (found == null)
                {
                    found = new ModuleBuffer(kind, slotOpt, groupOpt, width);
                    buffers.Add(found);
                }
                return found;
            }

            void putFree(IoChannelRow row, bool confirmed, FSharpOption<string> diagnosticCode)
            {
                ModuleBuffer freeTarget = buffers.FirstOrDefault(b => HasUnplacedSource.Instance.Invoke(b)) ?? bufferFor(null, null);
                if (FindFirstEmptySlot(freeTarget) == null)
                {
                    freeTarget = new ModuleBuffer(kind, null, null, width);
                    buffers.Add(freeTarget);
                }
                freeTarget.slots[FindFirstEmptySlot(freeTarget).Value] = FSharpOption<BufferSlot>.Some(new BufferSlot(FSharpOption<IoChannelRow>.Some(row), "BOUND", confirmed, diagnosticCode, null));
            }

            // DO channels interlocked by a mutex are paired first, so they can share a module.
            var pairedIds = new HashSet<string>(StringComparer.Ordinal);
            if (string.Equals(kind, "DO"))
            {
                var found = findDoPairs(ir, bindings, rows, width);
                unpairedMutexes = found.Item2;
                foreach (var pair in found.Item1)
                {
                    // A pair with a declared address stays at its declared pins instead.
                    if (declared.Invoke(pair.Item4) || declared.Invoke(pair.Item5))
                        continue;
                    ModuleBuffer pairTarget = buffers.FirstOrDefault(b => b.slotOpt == null && b.groupKeyOpt == null && TryFindPairSlot(b) != null);
                    if (pairTarget == null)
                    {
                        pairTarget = new ModuleBuffer(kind, null, null, width);
                        buffers.Add(pairTarget);
                    }
                    int pin = TryFindPairSlot(pairTarget).Value;
                    FSharpOption<string> pairId = FSharpOption<string>.Some(pair.Item1);
                    pairTarget.slots[pin] = FSharpOption<BufferSlot>.Some(new BufferSlot(FSharpOption<IoChannelRow>.Some(pair.Item4), "BOUND", true, null, pairId));
                    pairTarget.slots[pin + 1] = FSharpOption<BufferSlot>.Some(new BufferSlot(FSharpOption<IoChannelRow>.Some(pair.Item5), "BOUND", true, null, pairId));
                    pairedIds.Add(pair.Item4.Id);
                    pairedIds.Add(pair.Item5.Id);
                    pairSlots.Add(Tuple.Create(pair, pairTarget, pin));
                }
            }

            var deferred = new List<Tuple<IoChannelRow, bool, FSharpOption<string>>>();
            foreach (IoChannelRow row in rows)
            {
                if (pairedIds.Contains(row.Id))
                    continue;
                if (!declared.Invoke(row))
                {
                    deferred.Add(Tuple.Create(row, true, (FSharpOption<string>)null));
                    continue;
                }
                AddressRvelteria r = rvelteriaOf(vendorKey, kind, width, row);
                switch (r)
                {
                    case AddressRvelteria.ExactChassisSlot exact:
                    {
                        ModuleBuffer b = bufferFor(FSharpOption<int>.Some(exact.slot), null);
                        if (b.slots[exact.pin] != null)
                        {
                            diagnostics.Add(layoutDiagnostic("CHANNEL_ALREADY_OCCUPIED", "ERROR", row, $"{row.Logical} declares {row.Address}, whose slot {exact.slot} pin {exact.pin} is already taken."));
                            conflicts.Add(row);
                        }
                        else
                            b.slots[exact.pin] = FSharpOption<BufferSlot>.Some(new BufferSlot(FSharpOption<IoChannelRow>.Some(row), "BOUND", true, null, null));
                        break;
                    }
                    case AddressRvelteria.RelativeGroupPin group:
                    {
                        ModuleBuffer b = bufferFor(null, FSharpOption<int>.Some(group.groupIndex));
                        if (b.slots[group.pin] != null)
                        {
                            diagnostics.Add(layoutDiagnostic("CHANNEL_ALREADY_OCCUPIED", "ERROR", row, $"{row.Logical} declares {row.Address}, whose group {group.groupIndex} pin {group.pin} is already taken."));
                            conflicts.Add(row);
                        }
                        else
                            b.slots[group.pin] = FSharpOption<BufferSlot>.Some(new BufferSlot(FSharpOption<IoChannelRow>.Some(row), "BOUND", true, null, null));
                        break;
                    }
                    case AddressRvelteria.ProvisionalUnconfirmed provisional:
                        diagnostics.Add(layoutDiagnostic(provisional.subcode, provisional.severity, row, provisional.message));
                        deferred.Add(Tuple.Create(row, false, FSharpOption<string>.Some(provisional.subcode)));
                        break;
                    case AddressRvelteria.HardConflictUnplaced conflict:
                        diagnostics.Add(layoutDiagnostic(conflict.subcode, "ERROR", row, conflict.message));
                        conflicts.Add(row);
                        break;
                }
            }
            foreach (var d in deferred)
                putFree(d.Item1, d.Item2, d.Item3);

            int used = rows.Length - rows.Count(r => conflicts.Any(c => string.Equals(c.Id, r.Id)));
            int target = (int)Math.Ceiling(used * (1.0 + sparePercent / 100.0));
            int count = Math.Max(target == 0 ? 0 : (target + width - 1) / width, buffers.Count);
            while (buffers.Count < count)
                buffers.Add(new ModuleBuffer(kind, null, null, width));
            buffers.Sort((a, b) => ((IComparable)BufferSortKey.Instance.Invoke(a)).CompareTo(BufferSortKey.Instance.Invoke(b)));
            plans.Add(new PendingKindPlan(selected, kind, width, used, target, count, buffers));
        }

        // Slots: fixed ones first, then the rest in kind order from slot 1; slot 0 is the CPU.
        var usedSlots = new HashSet<int> { 0 };
        var claimedExactSlots = new Dictionary<int, string>();
        foreach (PendingKindPlan plan in plans)
        {
            foreach (ModuleBuffer b in plan.Buffers.Where(b => b.slotOpt != null))
            {
                if (!claimedExactSlots.TryAdd(b.slotOpt.Value, plan.Kind2))
                {
                    foreach (var slot in b.slots.Where(s => s != null && s.Value.row != null))
                    {
                        IoChannelRow row = slot.Value.row.Value;
                        diagnostics.Add(layoutDiagnostic("SLOT_KIND_CONFLICT", "ERROR", row, $"{row.Logical} declares slot {b.slotOpt.Value}, which already holds a {claimedExactSlots[b.slotOpt.Value]} module."));
                        conflicts.Add(row);
                    }
                    b.slotOpt = null;
                    Array.Clear(b.slots);
                }
                else
                    usedSlots.Add(b.slotOpt.Value);
            }
        }
        var moduleAllocations = new List<ModuleAllocation>();
        var sizings = new List<KindSizing>();
        foreach (PendingKindPlan plan in plans)
        {
            var free = new FreeSlotPredicate2(claimedExactSlots, usedSlots, plan.Kind2);
            int nextSlot = 1;
            int moduleIndex = 0;
            int pairingGap = 0;
            foreach (ModuleBuffer b in plan.Buffers)
            {
                if (b.slotOpt == null)
                {
                    while (!free.Invoke(nextSlot))
                        nextSlot++;
                    b.slotOpt = FSharpOption<int>.Some(nextSlot);
                    usedSlots.Add(nextSlot);
                }
                int slot = b.slotOpt.Value;
                // An odd pin left free in front of a pair is a pairing gap.
                for (int pin = 0; pin + 1 < b.slots.Length; pin++)
                {
                    if (b.slots[pin] == null && b.slots[pin + 1] != null && b.slots[pin + 1].Value.pairIdOpt != null && pin % 2 == 1)
                    {
                        b.slots[pin] = FSharpOption<BufferSlot>.Some(new BufferSlot(null, "PAIRING_GAP", true, null, null));
                        pairingGap++;
                    }
                }
                string designation = designationOf(slot);
                var positions = new List<ChannelPosition>();
                for (int pin = 0; pin < b.slots.Length; pin++)
                {
                    FSharpOption<BufferSlot> s = b.slots[pin];
                    int channel = pin + 1;
                    FSharpOption<IoChannelRow> row = s == null ? null : s.Value.row;
                    string status = s == null ? "SPARE" : s.Value.status;
                    string rowBasis = row == null ? "SPARE" : MapModule.TryFind(row.Value.Id, basis) is { } found ? found.Value : "PLANNED_SLOT_CHANNEL";
                    FSharpOption<string> relayTag = useInterposingRelay && string.Equals(plan.Kind2, "DO") && row != null ? FSharpOption<string>.Some(relayTagOf(slot, channel)) : null;
                    positions.Add(new ChannelPosition(plan.Kind2, 1, slot, pin, channel, designation, status, row, rowBasis,
                        s == null || s.Value.confirmed, s == null ? null : s.Value.diagnosticCodeOpt, s == null ? null : s.Value.pairIdOpt,
                        terminalStrip(plan.Kind2), terminalOf(plan.Kind2, slot, channel), wireNumberOf(plan.Kind2, slot, channel), wireSpec(plan.Kind2), relayTag));
                }
                moduleAllocations.Add(new ModuleAllocation(plan.Kind2, 1, slot, moduleIndex, designation, plan.Selected2, ListModule.OfSeq(positions)));
                moduleIndex++;
            }
            int capacity = plan.Count * plan.Width2;
            sizings.Add(new KindSizing(plan.Kind2, plan.Used2, plan.Target2, plan.Width2, plan.Count, capacity, capacity - plan.Used2, pairingGap, plan.Selected2));
        }
        foreach (var p in pairSlots)
            pairs.Add(new DoChannelPair(p.Item1.Item1, p.Item1.Item2, p.Item1.Item3, p.Item1.Item4.Id, p.Item1.Item5.Id, p.Item2.slotOpt.Value, p.Item3, p.Item3 + 1));

        FSharpList<AddressLayoutDiagnostic> diagnosticList = ListModule.SortWith(
            FuncConvert.FromFunc<AddressLayoutDiagnostic, AddressLayoutDiagnostic, int>((a, b) =>
                ((IComparable)AddressDiagnosticTupleProjector.Shared.Invoke(a)).CompareTo(AddressDiagnosticTupleProjector.Shared.Invoke(b))),
            ListModule.OfSeq(diagnostics));
        string layoutStatus = ListModule.Exists(AddressDiagnosticIsErrorPredicate.Shared, diagnosticList) ? "CONFLICT_REVIEW_REQUIRED"
            : diagnosticList.IsEmpty ? "CONFIRMED" : "UNCONFIRMED_REVIEW_REQUIRED";
        FSharpList<KindSizing> sizingList = ListModule.OfSeq(sizings);
        string procurementStatus = ListModule.Exists(PositiveSizingPredicate.Shared, sizingList) ? "ENGINEERING_SELECTION_REQUIRED" : "NOT_REQUIRED_NO_BOUND_CHANNEL";
        FSharpList<ModuleAllocation> moduleList = ListModule.SortWith(
            FuncConvert.FromFunc<ModuleAllocation, ModuleAllocation, int>((a, b) =>
                ((IComparable)ModuleAllocationPairSelector.Shared.Invoke(a)).CompareTo(ModuleAllocationPairSelector.Shared.Invoke(b))),
            ListModule.OfSeq(moduleAllocations));
        return new RackAllocation(vendor, sparePercent, useInterposingRelay, 1, channels, bindings, basis, sizingList, moduleList,
            ListModule.OfSeq(pairs), unpairedMutexes, diagnosticList, ListModule.DistinctBy(IoChannelRowIdSelector.Shared, ListModule.OfSeq(conflicts)),
            layoutStatus, procurementStatus, logicalUnbound, unsupported);
    }
}
