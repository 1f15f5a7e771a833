/*
 * Defines read-only records in DsRealControlRuntime that tie logical paths and PLC symbols to
 * hardware slots, plus a record that groups the slot indices kept for one work.
 * BoundHardwareInput's equality compares seven stored values: ordinal string checks, integer and
 * slot-kind equality, and the address value's own Equals. BoundHardwareOutput stores eight values
 * set once in its constructor. It routes ordering, hashing and comparer-based equality through
 * static helpers of DsRealControlRuntime, while its plain Equals compares fields inline.
 * WorkWatchSlots exposes getter-only properties over hidden stores, with optional slots carried as
 * F# options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using RtHils = Melronor.Rt.RtHils;
using Melronor.Ir;

namespace Melronor.Runtime;

public static partial class DsRealControlRuntime
{
    public sealed partial class BoundHardwareInput : IEquatable<BoundHardwareInput>, System.Collections.IStructuralEquatable, IComparable<BoundHardwareInput>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The comparer reaches only the AddressValue comparison. The paths and symbols use
        /// string.Equals, which is ordinal, and the slot kind and indices use ==. A null obj fails
        /// the pattern test, so the result is false. The chain stops at the first mismatch, so a
        /// differing LogicalPath2 skips every later check.
        /// </summary>
        public bool Equals(BoundHardwareInput obj, System.Collections.IEqualityComparer comp)
        {
            BoundHardwareInput l = this;
            return (l != null ? (obj is BoundHardwareInput r ? ((string.Equals(l.LogicalPath2, r.LogicalPath2)) && (string.Equals(l.PlcSymbol2, r.PlcSymbol2)) && (l.SlotKind2 == r.SlotKind2) && (l.SlotIndex2 == r.SlotIndex2) && (l.WireTypeIndex2 == r.WireTypeIndex2) && (l.ValidBitIndex2 == r.ValidBitIndex2) && (l.AddressValue.Equals(r.AddressValue, comp))) : false) : !(obj is BoundHardwareInput));
        }
        /// <summary>
        /// Anything that is not a BoundHardwareInput, null included, returns false before the typed
        /// overload runs.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => (obj is BoundHardwareInput v) && Equals(v, comp);
        /// <summary>
        /// Checks the same seven members in the same order as the comparer overload, but here
        /// AddressValue is compared with its parameterless Equals.
        /// </summary>
        public bool Equals(BoundHardwareInput obj)
        {
            BoundHardwareInput l = this;
            return (l != null ? (obj is BoundHardwareInput r ? ((string.Equals(l.LogicalPath2, r.LogicalPath2)) && (string.Equals(l.PlcSymbol2, r.PlcSymbol2)) && (l.SlotKind2 == r.SlotKind2) && (l.SlotIndex2 == r.SlotIndex2) && (l.WireTypeIndex2 == r.WireTypeIndex2) && (l.ValidBitIndex2 == r.ValidBitIndex2) && (l.AddressValue.Equals(r.AddressValue))) : false) : !(obj is BoundHardwareInput));
        }
        /// <summary>
        /// Sealed, so derived types cannot change this equality. The type test sends only real
        /// BoundHardwareInput values to the typed overload.
        /// </summary>
        public sealed override bool Equals(object obj) => (obj is BoundHardwareInput v) && Equals(v);
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class BoundHardwareOutput : IEquatable<BoundHardwareOutput>, System.Collections.IStructuralEquatable, IComparable<BoundHardwareOutput>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The backing stores are hidden from the debugger and read through the getters below. They
        /// are internal, and the typed Equals reads them directly instead of going through the
        /// properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string LogicalPathStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string PlcSymbolStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal RtHils.RtSlotKind SlotKindStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int SlotIndexStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int WireTypeIndexStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int ValidBitIndexStore;
        /// <summary>
        /// SafeScalarStore takes part in the typed equality alongside the address. Two outputs that
        /// differ only in this value compare unequal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal XgtFieldbus.XgtScalarValue SafeScalarStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal XgtFieldbus.XgtResolvedAddress AddressStore;
        /// <summary>
        /// The mapping index records this member's position in the record, from 0 for LogicalPath
        /// to 7 for Address. It matches the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string LogicalPath
        {
            [DebuggerNonUserCode]
            get => LogicalPathStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string PlcSymbol
        {
            [DebuggerNonUserCode]
            get => PlcSymbolStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public RtHils.RtSlotKind SlotKind
        {
            [DebuggerNonUserCode]
            get => SlotKindStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int SlotIndex
        {
            [DebuggerNonUserCode]
            get => SlotIndexStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int WireTypeIndex
        {
            [DebuggerNonUserCode]
            get => WireTypeIndexStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int ValidBitIndex
        {
            [DebuggerNonUserCode]
            get => ValidBitIndexStore;
        }
        /// <summary>
        /// The index 6 places SafeScalar between ValidBitIndex and Address, which is also the order
        /// the typed Equals checks them.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public XgtFieldbus.XgtScalarValue SafeScalar
        {
            [DebuggerNonUserCode]
            get => SafeScalarStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public XgtFieldbus.XgtResolvedAddress Address
        {
            [DebuggerNonUserCode]
            get => AddressStore;
        }
        /// <summary>
        /// ToString formats the record with %+A, which inspects its members reflectively. This
        /// attribute keeps public and non-public fields and properties of the type from being
        /// trimmed away.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BoundHardwareOutput))]
        public BoundHardwareOutput(string logicalPath, string plcSymbol, RtHils.RtSlotKind slotKind, int slotIndex, int wireTypeIndex, int validBitIndex, XgtFieldbus.XgtScalarValue safeScalar, XgtFieldbus.XgtResolvedAddress address)
        {
            // Each argument is stored exactly as passed, with no checks. Null strings or negative
            // indices are kept and only show up later in comparisons or printing.
            LogicalPathStore = logicalPath;
            PlcSymbolStore = plcSymbol;
            SlotKindStore = slotKind;
            SlotIndexStore = slotIndex;
            WireTypeIndexStore = wireTypeIndex;
            ValidBitIndexStore = validBitIndex;
            SafeScalarStore = safeScalar;
            AddressStore = address;
        }
        /// <summary>
        /// Renders the record with the F# structured %+A format, which lists the fields by name.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<BoundHardwareOutput, string>, Unit, string, string, BoundHardwareOutput>("%+A")).Invoke(this);
        /// <summary>
        /// A non-null obj is ordered by CompareOutputsByName, with null passed as the helper's last
        /// argument. A null obj returns 1, so null sorts before any output.
        /// </summary>
        public int CompareTo(BoundHardwareOutput obj)
        {
            BoundHardwareOutput l = this;
            return (l != null ? ((obj != null) ? DsRealControlRuntime.CompareOutputsByName(l, obj, null) : (1)) : ((obj == null) ? (0) : (-1)));
        }
        /// <summary>
        /// The cast means an argument of any other type throws InvalidCastException. A null
        /// argument casts to null and yields 1 through the typed overload.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((BoundHardwareOutput)obj);
        /// <summary>
        /// Passes the comparer, the boxed argument and its typed cast to CompareOutputsBoxed. The
        /// cast runs first, so an argument of the wrong type throws before the helper is reached.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            BoundHardwareOutput l = this;
            return (l != null ? DsRealControlRuntime.CompareOutputsBoxed(comp, l, obj, (BoundHardwareOutput)obj, null) : (((BoundHardwareOutput)obj != null) ? (-1) : (0)));
        }
        /// <summary>
        /// The hash comes from HashHardwareOutput with the supplied comparer. The zero branch only
        /// applies to a null receiver.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            BoundHardwareOutput v = this;
            return (v != null) ? DsRealControlRuntime.HashHardwareOutput(comp, v, null) : (0);
        }
        /// <summary>
        /// Uses F#'s GenericEqualityComparer, so the parameterless hash goes through the same
        /// helper as the structural one.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// Comparer-aware equality is delegated entirely to EqualHardwareOutputs, which receives
        /// the comparer. A null obj fails the type test and returns false.
        /// </summary>
        public bool Equals(BoundHardwareOutput obj, System.Collections.IEqualityComparer comp)
        {
            BoundHardwareOutput l = this;
            return (l != null ? (((object)obj is BoundHardwareOutput r) ? DsRealControlRuntime.EqualHardwareOutputs(l, r, comp, null) : false) : !((object)obj is BoundHardwareOutput));
        }
        /// <summary>
        /// Non-output arguments, null included, give false without calling the typed overload.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => (obj is BoundHardwareOutput v) && Equals(v, comp);
        /// <summary>
        /// Compares all eight stores in constructor order and stops at the first mismatch. For
        /// example, if two outputs match except for SlotIndexStore values 3 and 4, the fourth check
        /// fails, and SafeScalarStore and AddressStore are never compared.
        /// </summary>
        public bool Equals(BoundHardwareOutput obj)
        {
            BoundHardwareOutput l = this;
            return (l != null ? (((object)obj is BoundHardwareOutput r) ? ((string.Equals(l.LogicalPathStore, r.LogicalPathStore)) && (string.Equals(l.PlcSymbolStore, r.PlcSymbolStore)) && (l.SlotKindStore == r.SlotKindStore) && (l.SlotIndexStore == r.SlotIndexStore) && (l.WireTypeIndexStore == r.WireTypeIndexStore) && (l.ValidBitIndexStore == r.ValidBitIndexStore) && (l.SafeScalarStore.Equals(r.SafeScalarStore)) && (l.AddressStore.Equals(r.AddressStore))) : false) : !((object)obj is BoundHardwareOutput));
        }
        /// <summary>
        /// Sealed override that type-tests first, then defers to the typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj) => (obj is BoundHardwareOutput v) && Equals(v);
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class WorkWatchSlots : IEquatable<WorkWatchSlots>, System.Collections.IStructuralEquatable, IComparable<WorkWatchSlots>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Each value of WorkWatchSlots sits in an internal store hidden from the debugger. It is
        /// exposed through a getter with no setter, so outside code cannot replace a field after
        /// construction.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string WorkIdStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string QualifiedIdStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string SourceNameStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string SystemNameStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string FlowNameStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string StageIdStore;
        /// <summary>
        /// Both timings are plain ints with no range check here. Zero or negative values are stored
        /// unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int DurationMsStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int WatchdogMsStore;
        /// <summary>
        /// These three flags sit at record positions 8 to 10, between the timings and the
        /// passive-system list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool HasWhileExprStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsOriginWorkStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsPassiveSystemStore;
        /// <summary>
        /// An F# immutable list of names, so adding a name produces a new list rather than changing
        /// this one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> CalledPassiveSystemsStore;
        /// <summary>
        /// From GoingSlot through OutputIntentSlot, every slot is a required int. The later Opt
        /// slots may be absent.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int GoingSlotStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int FinishSlotStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int FaultHs03SlotStore;
        /// <summary>
        /// Each entry pairs a string with an int slot. The array may hold any number of entries,
        /// including none.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tuple<string, int>[] FaultHsSlotsStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int PhaseSlotStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int ElapsedMsSlotStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int ExecIdSlotStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int TokenRootSlotStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int OutputIntentSlotStore;
        /// <summary>
        /// The optional slots use FSharpOption&lt;int&gt;, and F# represents None as null at
        /// runtime. C# callers must check for null, or use the option helpers, before reading
        /// Value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> CmdStartSlotOptStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> JogReqSlotOptStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> JogGrantSlotOptStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> LatchResumeReqSlotOptStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> LatchBlockGenSlotOptStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> LatchResumeTokSlotOptStore;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> InterlockOkSlotOptStore;
        /// <summary>
        /// Each clause entry is a triple of an int slot, a string and an optional string, whose
        /// None is likewise null at runtime.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tuple<int, string, FSharpOption<string>>[] InterlockClauseSlotsStore;
        /// <summary>
        /// The mapping indexes run from 0 at WorkId to 28 at InterlockClauseSlots, giving the
        /// record its field order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string WorkId
        {
            [DebuggerNonUserCode]
            get => WorkIdStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string QualifiedId
        {
            [DebuggerNonUserCode]
            get => QualifiedIdStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string SourceName
        {
            [DebuggerNonUserCode]
            get => SourceNameStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string SystemName
        {
            [DebuggerNonUserCode]
            get => SystemNameStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string FlowName
        {
            [DebuggerNonUserCode]
            get => FlowNameStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string StageId
        {
            [DebuggerNonUserCode]
            get => StageIdStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int DurationMs
        {
            [DebuggerNonUserCode]
            get => DurationMsStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int WatchdogMs
        {
            [DebuggerNonUserCode]
            get => WatchdogMsStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public bool HasWhileExpr
        {
            [DebuggerNonUserCode]
            get => HasWhileExprStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public bool IsOriginWork
        {
            [DebuggerNonUserCode]
            get => IsOriginWorkStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public bool IsPassiveSystem
        {
            [DebuggerNonUserCode]
            get => IsPassiveSystemStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpList<string> CalledPassiveSystems
        {
            [DebuggerNonUserCode]
            get => CalledPassiveSystemsStore;
        }
        /// <summary>
        /// GoingSlot, at index 12, is the first of the required slot indices that follow the names,
        /// timings, flags and passive-system list.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public int GoingSlot
        {
            [DebuggerNonUserCode]
            get => GoingSlotStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public int FinishSlot
        {
            [DebuggerNonUserCode]
            get => FinishSlotStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public int FaultHs03Slot
        {
            [DebuggerNonUserCode]
            get => FaultHs03SlotStore;
        }
        /// <summary>
        /// The getter hands back the stored array reference itself.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public Tuple<string, int>[] FaultHsSlots
        {
            [DebuggerNonUserCode]
            get => FaultHsSlotsStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public int PhaseSlot
        {
            [DebuggerNonUserCode]
            get => PhaseSlotStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public int ElapsedMsSlot
        {
            [DebuggerNonUserCode]
            get => ElapsedMsSlotStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 18)]
        public int ExecIdSlot
        {
            [DebuggerNonUserCode]
            get => ExecIdSlotStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 19)]
        public int TokenRootSlot
        {
            [DebuggerNonUserCode]
            get => TokenRootSlotStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 20)]
        public int OutputIntentSlot
        {
            [DebuggerNonUserCode]
            get => OutputIntentSlotStore;
        }
        /// <summary>
        /// CmdStartSlotOpt, at index 21, begins the run of seven optional slots that ends with
        /// InterlockOkSlotOpt at index 27.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 21)]
        public FSharpOption<int> CmdStartSlotOpt
        {
            [DebuggerNonUserCode]
            get => CmdStartSlotOptStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 22)]
        public FSharpOption<int> JogReqSlotOpt
        {
            [DebuggerNonUserCode]
            get => JogReqSlotOptStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 23)]
        public FSharpOption<int> JogGrantSlotOpt
        {
            [DebuggerNonUserCode]
            get => JogGrantSlotOptStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 24)]
        public FSharpOption<int> LatchResumeReqSlotOpt
        {
            [DebuggerNonUserCode]
            get => LatchResumeReqSlotOptStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 25)]
        public FSharpOption<int> LatchBlockGenSlotOpt
        {
            [DebuggerNonUserCode]
            get => LatchBlockGenSlotOptStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 26)]
        public FSharpOption<int> LatchResumeTokSlotOpt
        {
            [DebuggerNonUserCode]
            get => LatchResumeTokSlotOptStore;
        }
        [CompilationMapping(SourceConstructFlags.Field, 27)]
        public FSharpOption<int> InterlockOkSlotOpt
        {
            [DebuggerNonUserCode]
            get => InterlockOkSlotOptStore;
        }
        /// <summary>
        /// InterlockClauseSlots, at index 28, is the record's last field and follows all the
        /// optional slots.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 28)]
        public Tuple<int, string, FSharpOption<string>>[] InterlockClauseSlots
        {
            [DebuggerNonUserCode]
            get => InterlockClauseSlotsStore;
        }
    }
}
