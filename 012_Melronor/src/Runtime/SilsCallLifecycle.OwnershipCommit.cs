/*
 * Checks a plan's effect receipts and folds them into the call-lifecycle state. commit first
 * validates every started, reset and abort receipt against the plan and the current state. Any
 * failure stops it before state is rebuilt. It then threads one immutable State through three
 * key-sorted passes (resets, then aborts, then starts). Each pass rebuilds entries and appends
 * events through addEvent into a ref cell seeded with the plan's events. IsOwnershipAvailable and
 * owner decide whether a device may take a new owner, and Phase is the eight-case lifecycle union
 * that entries carry.
 */
namespace Melronor.Runtime
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    public static partial class SilsCallLifecycle
    {
        /// <summary>
        /// True when the device reports the entry's own binding as its owner.
        /// </summary>
        internal static bool owner(SilsCallLifecycle.Entry entry, SilsCallLifecycle.DeviceObservation device) =>
            entry.binding3 != null && device.owner2 != null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(entry.binding3.Value, device.owner2.Value);

        /// <summary>
        /// Decides by the number of current owners. With none, the device must also report no
        /// owner. With exactly one, that owner must be a Succeeded entry whose ack was requested
        /// and which the device reports as owner, and the candidate must list its target work id as
        /// an allowed handoff source. Two or more owners always yield false.
        /// </summary>
        internal static bool IsOwnershipAvailable(SilsCallLifecycle.DeviceObservation device, FSharpList<SilsCallLifecycle.Entry> owners, SilsCallLifecycle.Entry candidate)
        {
            FSharpList<SilsCallLifecycle.Entry> xs = owners;
            // An F# list node with a null tail is the empty list, so this branch is the zero-owner
            // case.
            if (xs.TailOrNull == null)
            {
                return device.owner2 == null;
            }
            else
            {
                // The single owner's tail is empty. This is the only case in which a handoff can
                // be granted.
                if (xs.TailOrNull.TailOrNull == null)
                {
                    SilsCallLifecycle.Entry entry = xs.HeadOrDefault;
                    // The conditions are all ANDed together. For example, a Running owner, or a
                    // Succeeded one without ackRequested, blocks the candidate even when the
                    // handoff target matches.
                    return entry.phase.Equals(SilsCallLifecycle.Phase.Succeeded, LanguagePrimitives.GenericEqualityComparer) && entry.ackRequested && owner(entry, device) && candidate.request2.allowedHandoffFromTargets.Contains(entry.request2.targetWorkId);
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Walks the list and returns true at the first binding structurally equal to value. It
        /// returns false for an empty list or when nothing matches. Only value is compared.
        /// </summary>
        internal static bool ContainsReset<T>(SilsCallLifecycle.Binding value, T e, FSharpList<SilsCallLifecycle.Binding> xs1)
        {
            FSharpList<SilsCallLifecycle.Binding> xs1_1 = xs1;
            while (true)
            {
                // Reaching the empty terminal node means no element matched.
                if (xs1_1.TailOrNull == null)
                {
                    return false;
                }
                else
                {
                    FSharpList<SilsCallLifecycle.Binding> xs = xs1_1;
                    FSharpList<SilsCallLifecycle.Binding> tail = xs.TailOrNull;
                    SilsCallLifecycle.Binding head = xs.HeadOrDefault;
                    if (value.Equals(head, LanguagePrimitives.GenericEqualityComparer))
                    {
                        return true;
                    }
                    else
                    {
                        xs1_1 = tail;
                    }
                }
            }
        }
        /// <summary>
        /// Same linear structural-equality scan as ContainsReset, used for abort bindings.
        /// </summary>
        internal static bool ContainsAbort<T>(SilsCallLifecycle.Binding value, T e, FSharpList<SilsCallLifecycle.Binding> xs1)
        {
            FSharpList<SilsCallLifecycle.Binding> xs1_1 = xs1;
            while (true)
            {
                if (xs1_1.TailOrNull == null)
                {
                    return false;
                }
                else
                {
                    FSharpList<SilsCallLifecycle.Binding> xs = xs1_1;
                    FSharpList<SilsCallLifecycle.Binding> tail = xs.TailOrNull;
                    SilsCallLifecycle.Binding head = xs.HeadOrDefault;
                    if (value.Equals(head, LanguagePrimitives.GenericEqualityComparer))
                    {
                        return true;
                    }
                    else
                    {
                        xs1_1 = tail;
                    }
                }
            }
        }
        /// <summary>
        /// Appends one event at the plan's scan, so the list stays in the order the commit saw
        /// the effects.
        /// </summary>
        internal static void addEvent(SilsCallLifecycle.Plan plan, FSharpRef<FSharpList<SilsCallLifecycle.Event>> events, string kind, string callExecId, string detail)
        {
            // Append rebuilds the list, so each call walks all earlier events. Because the ref
            // cell is shared across commit's passes, later events always follow earlier ones.
            events.contents = ListModule.Append(events.contents, FSharpList<SilsCallLifecycle.Event>.Cons(new SilsCallLifecycle.Event(plan.ScanNumber, kind, callExecId, detail), FSharpList<SilsCallLifecycle.Event>.Empty));
        }

        /// <summary>
        /// Applies one scan's effect receipts to plan.CurrentState and returns the new state, its
        /// entries, the plan's receipts and the extended event list. All validation runs before any
        /// state is rebuilt, so one bad receipt rejects the whole commit.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        public static SilsCallLifecycle.CommitResult commit(SilsCallLifecycle.Plan plan, FSharpList<SilsCallLifecycle.StartedReceipt> started, FSharpList<SilsCallLifecycle.ResetReceipt> reset, FSharpList<SilsCallLifecycle.AbortReceipt> aborted)
        {
            // Builds a lookup of the plan's entries by the tupler's key, which the start checks
            // probe with each binding's callExecId2. With duplicate keys, Map.ofList keeps the
            // later entry.
            FSharpMap<string, SilsCallLifecycle.Entry> current_map = MapModule.OfList(ListModule.Map((FSharpFunc<SilsCallLifecycle.Entry, Tuple<string, SilsCallLifecycle.Entry>>)SilsCallLifecycle.EntryKeyTupler.Instance, plan.Entries2));
            // Collects the bindings of all three receipt kinds into one list, in the order
            // started, then reset, then aborted, so the checks below see every effect together.
            FSharpList<SilsCallLifecycle.Binding> bindings = Operators.op_Append(ListModule.Map((FSharpFunc<SilsCallLifecycle.StartedReceipt, SilsCallLifecycle.Binding>)SilsCallLifecycle.StartedReceiptBindingSelector.Instance, started), Operators.op_Append(ListModule.Map((FSharpFunc<SilsCallLifecycle.ResetReceipt, SilsCallLifecycle.Binding>)SilsCallLifecycle.ResetReceiptBindingSelector.Instance, reset), ListModule.Map((FSharpFunc<SilsCallLifecycle.AbortReceipt, SilsCallLifecycle.Binding>)SilsCallLifecycle.AbortReceiptBindingSelector.Instance, aborted)));
            // Each binding must satisfy the plan's predicate. A receipt from another run fails
            // here before any per-kind check.
            SilsCallLifecycle.require(ListModule.ForAll((FSharpFunc<SilsCallLifecycle.Binding, bool>)new SilsCallLifecycle.PlanBindingPredicate(plan), bindings), "SILS_LIFECYCLE_EFFECT_IDENTITY", "Effect receipt belongs to a foreign run or non-execution");
            FSharpList<string> list = ListModule.Map((FSharpFunc<SilsCallLifecycle.Binding, string>)SilsCallLifecycle.BindingKeyGetter.Instance, bindings);
            // The set of binding keys must be as large as the binding list. For example, a started
            // and a reset receipt sharing a key give two bindings but one key, which is a
            // conflict.
            SilsCallLifecycle.require(SetModule.Count(new FSharpSet<string>((IEnumerable<string>)list)) == bindings.Length, "SILS_LIFECYCLE_EFFECT_CONFLICT", "Multiple effects for one execution boundary");
            list = ListModule.Map((FSharpFunc<SilsCallLifecycle.StartedReceipt, string>)SilsCallLifecycle.StartedReceiptOwnerSelector.Instance, started);
            // Reuses list for the started receipts' owner keys and applies the same set-size test,
            // so two starts naming one owner key are rejected.
            SilsCallLifecycle.require(SetModule.Count(new FSharpSet<string>((IEnumerable<string>)list)) == list.Length, "SILS_LIFECYCLE_EFFECT_CONFLICT", "Multiple starts for one device");
            FSharpList<SilsCallLifecycle.StartedReceipt> xs = started;
            FSharpList<SilsCallLifecycle.StartedReceipt> tail = xs.TailOrNull;
            // Loop idiom used throughout this method: tail is null only on the empty node, so the
            // body runs once per real element.
            while (tail != null)
            {
                SilsCallLifecycle.StartedReceipt receipt = xs.HeadOrDefault;
                SilsCallLifecycle.Binding binding = receipt.binding5;
                FSharpOption<SilsCallLifecycle.Entry> option = MapModule.TryFind(binding.callExecId2, current_map);
                // A started receipt must refer to an entry the plan proposed. Otherwise the else
                // branch throws rather than calling require.
                if (option != null)
                {
                    FSharpOption<SilsCallLifecycle.Entry> option_1 = option;
                    SilsCallLifecycle.Entry entry = option_1.Value;
                    // Device id, device epoch and target work id on the receipt must all equal the
                    // proposed request's values.
                    SilsCallLifecycle.require((string.Equals(binding.deviceId2, entry.request2.deviceId4) && binding.deviceEpoch == entry.request2.deviceEpoch) && string.Equals(binding.targetWorkId, entry.request2.targetWorkId), "SILS_LIFECYCLE_START_IDENTITY", "Started effect does not match the proposed target/epoch");
                    // Takes the bindings already held by entries in the current state, keeps those
                    // matching this binding, and folds their selected numbers with IntMaxCombiner
                    // starting from 0. With no matching prior binding the bound is 0, so
                    // targetExecId must be at least 1.
                    int num = SeqModule.Fold((FSharpFunc<int, FSharpFunc<int, int>>)SilsCallLifecycle.IntMaxCombiner.Instance, 0, SeqModule.Map((FSharpFunc<SilsCallLifecycle.Binding, int>)SilsCallLifecycle.BindingCountSelector.Instance, SeqModule.Filter((FSharpFunc<SilsCallLifecycle.Binding, bool>)new SilsCallLifecycle.BindingMatchPredicate(binding), SeqModule.Choose((FSharpFunc<Tuple<string, SilsCallLifecycle.Entry>, FSharpOption<SilsCallLifecycle.Binding>>)SilsCallLifecycle.EntryBindingOptionSelector.Instance, MapModule.ToSeq(plan.CurrentState.entries)))));
                    // The new target execution id must exceed the bound from prior matching
                    // bindings, so an earlier execution id cannot be started again.
                    SilsCallLifecycle.require(binding.targetExecId > num, "SILS_LIFECYCLE_START_EPOCH", "Started effect reused a prior target execution");
                }
                else
                {
                    throw new InvalidOperationException(string.Concat("SILS_LIFECYCLE_START_NOT_PROPOSED", ": ", "The canonical kernel started an unproposed request"));
                }
                xs = tail;
                tail = xs.TailOrNull;
            }
            FSharpList<SilsCallLifecycle.ResetReceipt> xrs = reset;
            FSharpList<SilsCallLifecycle.ResetReceipt> tail_1 = xrs.TailOrNull;
            while (tail_1 != null)
            {
                SilsCallLifecycle.ResetReceipt receipt = xrs.HeadOrDefault;
                SilsCallLifecycle.Binding binding = receipt.binding4;
                // A reset receipt must carry a binding structurally equal to one in plan.Bindings,
                // and must report both ready and outputsCleared. A matching binding with either
                // flag false still fails.
                SilsCallLifecycle.require((SilsCallLifecycle.ContainsReset<SilsCallLifecycle.Binding>(binding, binding, plan.Bindings) && receipt.ready) && receipt.outputsCleared, "SILS_LIFECYCLE_RESET_EFFECT", "Exact Ready/unlatched reset effect required");
                xrs = tail_1;
                tail_1 = xrs.TailOrNull;
            }
            FSharpList<SilsCallLifecycle.AbortReceipt> xrs_1 = aborted;
            FSharpList<SilsCallLifecycle.AbortReceipt> tail_2 = xrs_1.TailOrNull;
            while (tail_2 != null)
            {
                SilsCallLifecycle.AbortReceipt receipt = xrs_1.HeadOrDefault;
                SilsCallLifecycle.Binding binding = receipt.binding2;
                // Abort receipts follow the same rule against plan.AbortBindings instead of
                // plan.Bindings.
                SilsCallLifecycle.require((SilsCallLifecycle.ContainsAbort<SilsCallLifecycle.Binding>(binding, binding, plan.AbortBindings) && receipt.ready) && receipt.outputsCleared, "SILS_LIFECYCLE_ABORT_EFFECT", "Exact Ready/outputs-cleared abort effect required");
                xrs_1 = tail_2;
                tail_2 = xrs_1.TailOrNull;
            }
            // From here state is replaced, never mutated. Each pass reads the state left by the
            // previous one.
            SilsCallLifecycle.State state = plan.CurrentState;
            // The ref cell starts from the plan's existing events, so this commit's events are
            // appended after them.
            FSharpRef<FSharpList<SilsCallLifecycle.Event>> events = new FSharpRef<FSharpList<SilsCallLifecycle.Event>>(plan.EventList);
            // Sorting by the receipt key makes the event order independent of the order the
            // receipts arrived in.
            FSharpList<SilsCallLifecycle.ResetReceipt> xs_1 = ListModule.SortBy((FSharpFunc<SilsCallLifecycle.ResetReceipt, string>)SilsCallLifecycle.ResetReceiptKeySelector.Instance, reset);
            FSharpList<SilsCallLifecycle.ResetReceipt> tail_3 = xs_1.TailOrNull;
            while (tail_3 != null)
            {
                SilsCallLifecycle.ResetReceipt receipt = xs_1.HeadOrDefault;
                string id = receipt.binding4.callExecId2;
                // Map indexing throws KeyNotFoundException if the current state has no entry for
                // this id.
                SilsCallLifecycle.Entry entry = state.entries[id];
                SilsCallLifecycle.State state_1 = state;
                string gsm = state_1.runId6;
                int gsn = state_1.maxPendingRequests;
                // Copies every field of the entry except two. ackConfirmed (the twelfth argument)
                // becomes true, and the final constructor flag becomes false. The State is rebuilt
                // with only entries changed, and Map.Add replaces the existing entry for id.
                SilsCallLifecycle.State state_2 = new SilsCallLifecycle.State(gsm, gsn, state_1.entries.Add(id, new SilsCallLifecycle.Entry(entry.callExecId4, entry.request2, entry.phase, entry.binding3, entry.queuedAt, entry.issuedScan, entry.completedAt, entry.abortedAt, entry.resetAt, entry.errorMessage, entry.ackRequested, true, entry.cancelRequested, false)), state_1.admissionRejections, state_1.commandLedger, state_1.nextRequestSequence, state_1.nextResultSequence, state_1.lastScan);
                state = state_2;
                SilsCallLifecycle.addEvent(plan, events, "CALL_ACK_CONFIRMED", id, "Actual exact-owner Ready/unlatch commit observed");
                xs_1 = tail_3;
                tail_3 = xs_1.TailOrNull;
            }
            // Aborts are applied after resets and in key order, so their CALL_CANCELLED events
            // follow all CALL_ACK_CONFIRMED events of this commit.
            FSharpList<SilsCallLifecycle.AbortReceipt> xs_2 = ListModule.SortBy((FSharpFunc<SilsCallLifecycle.AbortReceipt, string>)SilsCallLifecycle.AbortReceiptKeySelector.Instance, aborted);
            FSharpList<SilsCallLifecycle.AbortReceipt> tail_4 = xs_2.TailOrNull;
            while (tail_4 != null)
            {
                SilsCallLifecycle.AbortReceipt receipt = xs_2.HeadOrDefault;
                string id = receipt.binding2.callExecId2;
                var patternInput = state.entries[id];
                // The entry is first copied with the final flag cleared, then handed to
                // finishEntry with Cancelled, the scan number, a reason string and the current
                // state.
                var value = SilsCallLifecycle.finishEntry(plan.ScanNumber, SilsCallLifecycle.Phase.Cancelled, "CANCEL_CLOSED_SAFE_STOP_AND_ABORT_COMMITTED", new SilsCallLifecycle.Entry(patternInput.callExecId4, patternInput.request2, patternInput.phase, patternInput.binding3, patternInput.queuedAt, patternInput.issuedScan, patternInput.completedAt, patternInput.abortedAt, patternInput.resetAt, patternInput.errorMessage, patternInput.ackRequested, patternInput.ackConfirmed, patternInput.cancelRequested, false), state);
                // Only the first item of finishEntry's result, the new state, is kept.
                SilsCallLifecycle.State state_1 = value.Item1;
                state = state_1;
                SilsCallLifecycle.addEvent(plan, events, "CALL_CANCELLED", id, "Actual safe stop and exact-owner abort committed");
                xs_2 = tail_4;
                tail_4 = xs_2.TailOrNull;
            }
            // Starts are applied last, so they read the state already updated by this commit's
            // resets and aborts.
            FSharpList<SilsCallLifecycle.StartedReceipt> xs_3 = ListModule.SortBy((FSharpFunc<SilsCallLifecycle.StartedReceipt, string>)SilsCallLifecycle.StartedReceiptKeySelector.Instance, started);
            FSharpList<SilsCallLifecycle.StartedReceipt> tail_5 = xs_3.TailOrNull;
            while (tail_5 != null)
            {
                SilsCallLifecycle.StartedReceipt receipt = xs_3.HeadOrDefault;
                SilsCallLifecycle.Binding binding = receipt.binding5;
                // If plan.Aliases maps the started call to another entry id, that entry gives up
                // ownership before the started entry is marked Running.
                FSharpOption<string> option = MapModule.TryFind(binding.callExecId2, plan.Aliases);
                if (option != null)
                {
                    FSharpOption<string> option_1 = option;
                    string value_owner = option_1.Value;
                    SilsCallLifecycle.Entry entry = state.entries[value_owner];
                    SilsCallLifecycle.State state_1 = state;
                    string gsm = state_1.runId6;
                    int gsn = state_1.maxPendingRequests;
                    // The aliased owner keeps its phase. Only ackConfirmed is set true and the
                    // final flag cleared, the same change a reset makes.
                    SilsCallLifecycle.State state_2 = new SilsCallLifecycle.State(gsm, gsn, state_1.entries.Add(value_owner, new SilsCallLifecycle.Entry(entry.callExecId4, entry.request2, entry.phase, entry.binding3, entry.queuedAt, entry.issuedScan, entry.completedAt, entry.abortedAt, entry.resetAt, entry.errorMessage, entry.ackRequested, true, entry.cancelRequested, false)), state_1.admissionRejections, state_1.commandLedger, state_1.nextRequestSequence, state_1.nextResultSequence, state_1.lastScan);
                    state = state_2;
                    // The event is logged under the previous owner's id, with the started call's
                    // id in the detail text.
                    SilsCallLifecycle.addEvent(plan, events, "CALL_OWNER_HANDOFF", value_owner, string.Concat("Declared opposite Started: ", binding.callExecId2));
                }
                string id = binding.callExecId2;
                // Reads the entry after any handoff update above, though the two ids differ
                // whenever an alias is found.
                SilsCallLifecycle.Entry entry_1 = state.entries[id];
                SilsCallLifecycle.State state_3 = state;
                string gsm_1 = state_3.runId6;
                int gsn_1 = state_3.maxPendingRequests;
                // Rebuilds the started entry as Running and bound to the receipt's binding. It
                // stores plan.ScanNumber in the seventh constructor slot and sets the final flag
                // true. Other fields are copied unchanged.
                SilsCallLifecycle.State state_4 = new SilsCallLifecycle.State(gsm_1, gsn_1, state_3.entries.Add(id, new SilsCallLifecycle.Entry(entry_1.callExecId4, entry_1.request2, SilsCallLifecycle.Phase.Running, FSharpOption<SilsCallLifecycle.Binding>.Some(binding), entry_1.queuedAt, entry_1.issuedScan, FSharpOption<long>.Some(plan.ScanNumber), entry_1.abortedAt, entry_1.resetAt, entry_1.errorMessage, entry_1.ackRequested, entry_1.ackConfirmed, entry_1.cancelRequested, true)), state_3.admissionRejections, state_3.commandLedger, state_3.nextRequestSequence, state_3.nextResultSequence, state_3.lastScan);
                state = state_4;
                SilsCallLifecycle.addEvent(plan, events, "CALL_RUNNING", binding.callExecId2, "Canonical Started effect observed");
                xs_3 = tail_5;
                tail_5 = xs_3.TailOrNull;
            }
            SilsCallLifecycle.State state_5 = state;
            // After all passes, only lastScan changes, recording this commit's scan number.
            state = new SilsCallLifecycle.State(state_5.runId6, state_5.maxPendingRequests, state_5.entries, state_5.admissionRejections, state_5.commandLedger, state_5.nextRequestSequence, state_5.nextResultSequence, FSharpOption<long>.Some(plan.ScanNumber));
            // Map.toList yields entries in ascending key order, so the returned entry list is
            // key-sorted regardless of receipt order.
            return new SilsCallLifecycle.CommitResult(state, ListModule.Map((FSharpFunc<Tuple<string, SilsCallLifecycle.Entry>, SilsCallLifecycle.Entry>)SilsCallLifecycle.EntryTupleItemSelector.Instance, MapModule.ToList(state.entries)), plan.ReceiptList, events.contents);
        }
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [RequireQualifiedAccess]
        [DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed partial class Phase : IEquatable<SilsCallLifecycle.Phase>, IStructuralEquatable, IComparable<SilsCallLifecycle.Phase>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Case index from 0 to 7, in the order Unissued, Pending, Running, Succeeded, Failed,
            /// Cancelled, Interrupted, Bypassed. Tag and every Is property read it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;
            /// <summary>
            /// Each case has no fields, so one shared instance per case is created once and
            /// returned by the matching static property.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly SilsCallLifecycle.Phase _unique_Unissued = new Phase(0);
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly SilsCallLifecycle.Phase _unique_Pending = new Phase(1);
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly SilsCallLifecycle.Phase _unique_Running = new Phase(2);
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly SilsCallLifecycle.Phase _unique_Succeeded = new Phase(3);
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly SilsCallLifecycle.Phase _unique_Failed = new Phase(4);
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly SilsCallLifecycle.Phase _unique_Cancelled = new Phase(5);
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly SilsCallLifecycle.Phase _unique_Interrupted = new Phase(6);
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly SilsCallLifecycle.Phase _unique_Bypassed = new Phase(7);
            /// <summary>
            /// The constructor stays internal so callers obtain cases through the static properties
            /// and reuse the shared instances. The attribute keeps the type's members available to
            /// trimming tools.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Phase))]
            [DebuggerNonUserCode]
            internal Phase(int _tag)
            {
                this._tag = _tag;
            }
            /// <summary>
            /// Returns the shared tag-0 instance. The other case properties below follow the same
            /// pattern with their own tags.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static Phase Unissued
            {
                [DebuggerNonUserCode,CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                get
                {
                    return _unique_Unissued;
                }
            }
            /// <summary>
            /// Compares Tag rather than the reference, so it is true for any instance whose tag is
            /// 0.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsUnissued
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 0;
                }
            }
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static Phase Pending
            {
                [DebuggerNonUserCode,CompilationMapping(SourceConstructFlags.UnionCase, 1)]
                get
                {
                    return _unique_Pending;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsPending
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 1;
                }
            }
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static Phase Running
            {
                [DebuggerNonUserCode,CompilationMapping(SourceConstructFlags.UnionCase, 2)]
                get
                {
                    return _unique_Running;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsRunning
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 2;
                }
            }
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static Phase Succeeded
            {
                [DebuggerNonUserCode,CompilationMapping(SourceConstructFlags.UnionCase, 3)]
                get
                {
                    return _unique_Succeeded;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSucceeded
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 3;
                }
            }
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static Phase Failed
            {
                [DebuggerNonUserCode,CompilationMapping(SourceConstructFlags.UnionCase, 4)]
                get
                {
                    return _unique_Failed;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsFailed
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 4;
                }
            }
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static Phase Cancelled
            {
                [DebuggerNonUserCode,CompilationMapping(SourceConstructFlags.UnionCase, 5)]
                get
                {
                    return _unique_Cancelled;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsCancelled
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 5;
                }
            }
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static Phase Interrupted
            {
                [DebuggerNonUserCode,CompilationMapping(SourceConstructFlags.UnionCase, 6)]
                get
                {
                    return _unique_Interrupted;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsInterrupted
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 6;
                }
            }
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static Phase Bypassed
            {
                [DebuggerNonUserCode,CompilationMapping(SourceConstructFlags.UnionCase, 7)]
                get
                {
                    return _unique_Bypassed;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsBypassed
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 7;
                }
            }
            /// <summary>
            /// Exposes the stored case index unchanged. It is 0 for Unissued through 7 for
            /// Bypassed.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._tag;
                }
            }
            /// <summary>
            /// Formats the value with F#'s structured "%+0.8A" printer for the debugger display
            /// named in the class attribute.
            /// </summary>
            [DebuggerNonUserCode,SpecialName]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsCallLifecycle.Phase, string>>(new PrintfFormat<FSharpFunc<SilsCallLifecycle.Phase, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }
        }
    }
}
