/*
 * Immutable-style records for a call lifecycle. Entry holds one request's phase, an optional
 * binding, optional sequence and scan markers, and four flags. State holds a run's entries and
 * admission rejections keyed by string, a command ledger, two sequence counters and the last scan.
 * Event carries a scan number, a kind label and a call id. Equality, ordering and hashing are
 * structural and compare fields in a fixed order, handing the later fields to shared helpers such
 * as CompareEntryRest, EqualsEntryRest and HashState, while ToString uses F# "%+A" formatting.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsCallLifecycle
    {
        /// Immutable call-lifecycle entry for one accepted request.
        public sealed partial class Entry : IEquatable<Entry>, IStructuralEquatable, IComparable<Entry>, IComparable, IStructuralComparable
        {
            public FSharpOption<Binding> Binding => binding3;

            /// <summary>
            /// Reads the queuedAt field, which the constructor fills from its queuedSequence
            /// argument.
            /// </summary>
            public FSharpOption<long> QueuedSequence => queuedAt;

            public FSharpOption<long> IssuedScan => issuedScan;

            /// <summary>
            /// Reads the completedAt field, which the constructor fills from its startedScan
            /// argument; the field name and the property name differ.
            /// </summary>
            public FSharpOption<long> StartedScan => completedAt;

            /// <summary>
            /// Reads the abortedAt field, filled from the terminalScan constructor argument.
            /// </summary>
            public FSharpOption<long> TerminalScan => abortedAt;

            /// <summary>
            /// Reads the resetAt field, filled from the resultSequence constructor argument.
            /// </summary>
            public FSharpOption<long> ResultSequence => resetAt;

            /// Source label for `ResultSequence`.
            public FSharpOption<string> ResultSource => errorMessage;

            public bool AckRequested => ackRequested;

            public bool AckConfirmed => ackConfirmed;

            public bool CancelRequested => cancelRequested;

            /// <summary>
            /// Reads the isReset field, filled from the ownerHeld constructor argument.
            /// </summary>
            public bool OwnerHeld => isReset;

            /// <summary>
            /// Stores every argument as given, with no checks. A null request makes the later
            /// Equals, CompareTo and GetHashCode calls on request2 throw, so callers must pass one.
            /// </summary>
            public Entry(string callExecId, Request request, Phase phase, FSharpOption<Binding> binding, FSharpOption<long> queuedSequence, FSharpOption<long> issuedScan, FSharpOption<long> startedScan, FSharpOption<long> terminalScan, FSharpOption<long> resultSequence, FSharpOption<string> resultSource, bool ackRequested, bool ackConfirmed, bool cancelRequested, bool ownerHeld)
            {
                callExecId4 = callExecId;
                request2 = request;
                this.phase = phase;
                binding3 = binding;
                queuedAt = queuedSequence;
                this.issuedScan = issuedScan;
                completedAt = startedScan;
                abortedAt = terminalScan;
                resetAt = resultSequence;
                errorMessage = resultSource;
                this.ackRequested = ackRequested;
                this.ackConfirmed = ackConfirmed;
                this.cancelRequested = cancelRequested;
                isReset = ownerHeld;
            }

            public override string ToString()
            {
                // "%+A" is F# structured formatting, so the text lists the record's fields rather
                // than the type name.
                var format = new PrintfFormat<FSharpFunc<Entry, string>, Unit, string, string, Entry>("%+A");
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Entry, string>>(format).Invoke(this);
            }

            /// <summary>
            /// Orders entries by call id, then request, phase, binding and queuedAt, and hands the
            /// rest to CompareEntryRest, using F#'s generic comparer for the nested values.
            /// </summary>
            public int CompareTo(Entry obj)
            {
                if (obj == null)
                {
                    // Any entry sorts after null.
                    return 1;
                }

                IComparer comparer = LanguagePrimitives.GenericComparer;
                // Ordinal comparison goes by character code, so "B" (66) sorts before "a" (97) and
                // the result is negative.
                int result = string.CompareOrdinal(callExecId4, obj.callExecId4);
                if (result != 0)
                {
                    return result;
                }

                result = request2.CompareTo(obj.request2, comparer);
                if (result != 0)
                {
                    return result;
                }

                result = phase.CompareTo(obj.phase, comparer);
                if (result != 0)
                {
                    return result;
                }

                result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Binding>>(comparer, binding3, obj.binding3);
                if (result != 0)
                {
                    return result;
                }

                result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(comparer, queuedAt, obj.queuedAt);
                // A negative queuedAt result returns at once. A zero or positive result is passed
                // on to CompareEntryRest as its third argument, together with both entries.
                if (result < 0)
                {
                    return result;
                }

                return CompareEntryRest(this, obj, result, null);
            }

            public int CompareTo(object obj)
            {
                // The direct cast throws InvalidCastException for a non-Entry argument, while null
                // becomes a null Entry and yields 1.
                return CompareTo((Entry)obj);
            }

            /// <summary>
            /// Uses the same field order as the typed CompareTo, but with the caller's comparer for
            /// the nested values; the call id is still compared ordinally whatever comparer is
            /// given.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Entry other = (Entry)obj;
                if (other == null)
                {
                    return 1;
                }

                int result = string.CompareOrdinal(callExecId4, other.callExecId4);
                if (result != 0)
                {
                    return result;
                }

                result = request2.CompareTo(other.request2, comp);
                if (result != 0)
                {
                    return result;
                }

                result = phase.CompareTo(other.phase, comp);
                if (result != 0)
                {
                    return result;
                }

                result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Binding>>(comp, binding3, other.binding3);
                if (result != 0)
                {
                    return result;
                }

                result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(comp, queuedAt, other.queuedAt);
                if (result < 0)
                {
                    return result;
                }

                // A zero or positive queuedAt result goes to CompareEntryRestWithComparer together
                // with the caller's comparer.
                return CompareEntryRestWithComparer(comp, this, other, result, null);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Folds the fields in reverse declaration order, starting with isReset. Each flag
                // adds 1 or 0, and the option and nested values are hashed through the given
                // comparer.
                int hash = 0;
                hash = MixHash(hash, isReset ? 1 : 0);
                hash = MixHash(hash, cancelRequested ? 1 : 0);
                hash = MixHash(hash, ackConfirmed ? 1 : 0);
                hash = MixHash(hash, ackRequested ? 1 : 0);
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, errorMessage));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, resetAt));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, abortedAt));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, completedAt));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, issuedScan));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, queuedAt));
                hash = MixHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<Binding>>(comp, binding3));
                hash = MixHash(hash, phase.GetHashCode(comp));
                hash = MixHash(hash, request2.GetHashCode(comp));
                // The call id uses string.GetHashCode and ignores the comparer; a null id
                // contributes 0.
                hash = MixHash(hash, callExecId4 == null ? 0 : callExecId4.GetHashCode());
                return hash;
            }

            public override int GetHashCode()
            {
                // Goes through F#'s generic equality comparer, so it always matches
                // GetHashCode(LanguagePrimitives.GenericEqualityComparer).
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Checks fields in the same order as CompareTo and stops at the first mismatch. The
            /// call id is compared ordinally, and the fields after queuedAt are left to
            /// EqualsEntryRestWithComparer.
            /// </summary>
            public bool Equals(Entry obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }

                return string.Equals(callExecId4, obj.callExecId4)
                    && request2.Equals(obj.request2, comp)
                    && phase.Equals(obj.phase, comp)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<Binding>>(comp, binding3, obj.binding3)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<long>>(comp, queuedAt, obj.queuedAt)
                    && EqualsEntryRestWithComparer(this, obj, comp, null);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // The "as" cast yields false for null and for any non-Entry object instead of
                // throwing.
                Entry other = obj as Entry;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Uses F# equivalence-relation equality with no comparer, comparing the fields up to
            /// the binding here and handing the rest to EqualsEntryRest.
            /// </summary>
            public bool Equals(Entry obj)
            {
                if (obj == null)
                {
                    return false;
                }

                return string.Equals(callExecId4, obj.callExecId4)
                    && request2.Equals(obj.request2)
                    && phase.Equals(obj.phase)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<Binding>>(binding3, obj.binding3)
                    && EqualsEntryRest(this, obj, null);
            }

            public override bool Equals(object obj)
            {
                // Returns false for null or a non-Entry object, and otherwise uses the typed
                // Equals.
                Entry other = obj as Entry;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }

            /// <summary>
            /// Each step adds the value to the previous hash shifted left by 6 and right by 2 plus
            /// a fixed constant. The sum can overflow; in C#'s default unchecked context it wraps.
            /// For example, starting from hash 0 with value 1 gives -1640531527 + 1 = -1640531526.
            /// </summary>
            private static int MixHash(int hash, int value)
            {
                return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
            }
        }

        /// Serializable status lifecycle state.
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class State : IEquatable<State>, IStructuralEquatable, IComparable<State>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The backing fields are internal and not read-only, so code in this assembly can
            /// assign them; the public surface only reads them.
            /// </summary>
            internal string runId6;
            internal int maxPendingRequests;
            /// <summary>
            /// Entries are keyed by string in an immutable F# map, so keys are unique and any
            /// update builds a new map.
            /// </summary>
            internal FSharpMap<string, Entry> entries;
            internal FSharpMap<string, string> admissionRejections;
            /// <summary>
            /// Each key maps to a pair of the command and the receipt it produced.
            /// </summary>
            internal FSharpMap<string, Tuple<Command, CommandReceipt>> commandLedger;
            /// <summary>
            /// The two counters are plain longs, read through the NextRequestSequence and
            /// NextResultSequence getters.
            /// </summary>
            internal long nextRequestSequence;
            internal long nextResultSequence;
            internal FSharpOption<long> lastScan;

            /// Per-run namespace prefix for calls.
            public string RunId => runId6;

            /// Bound on accepted requests that are not yet terminal.
            public int MaxPendingRequests => maxPendingRequests;

            public FSharpMap<string, Entry> Entries => entries;

            public FSharpMap<string, string> AdmissionRejections => admissionRejections;

            /// Host-private submit-command receipts.
            public FSharpMap<string, Tuple<Command, CommandReceipt>> CommandLedger => commandLedger;

            /// Sequence assigned to the next accepted request.
            public long NextRequestSequence => nextRequestSequence;

            /// Sequence assigned to the next result.
            public long NextResultSequence => nextResultSequence;

            /// Last scan recorded for this state.
            public FSharpOption<long> LastScan => lastScan;

            /// <summary>
            /// Stores all eight values as given. maxPendingRequests is not range-checked, and the
            /// maps are not checked for null.
            /// </summary>
            public State(string runId, int maxPendingRequests, FSharpMap<string, Entry> entries, FSharpMap<string, string> admissionRejections, FSharpMap<string, Tuple<Command, CommandReceipt>> commandLedger, long nextRequestSequence, long nextResultSequence, FSharpOption<long> lastScan)
            {
                runId6 = runId;
                this.maxPendingRequests = maxPendingRequests;
                this.entries = entries;
                this.admissionRejections = admissionRejections;
                this.commandLedger = commandLedger;
                this.nextRequestSequence = nextRequestSequence;
                this.nextResultSequence = nextResultSequence;
                this.lastScan = lastScan;
            }

            public override string ToString()
            {
                var format = new PrintfFormat<FSharpFunc<State, string>, Unit, string, string, State>("%+A");
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<State, string>>(format).Invoke(this);
            }

            public int CompareTo(State obj)
            {
                // Hands the whole comparison to CompareStates with a null third argument. Any
                // handling of a null other state is done there.
                return CompareStates(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                return CompareTo((State)obj);
            }

            /// <summary>
            /// Orders by run id (ordinal), then maxPendingRequests, then entries under the given
            /// comparer. The remaining fields are left to CompareStateRest.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                State other = (State)obj;
                if (other == null)
                {
                    // As with Entry, any state sorts after null, and a non-State argument makes
                    // the cast throw.
                    return 1;
                }

                int result = string.CompareOrdinal(runId6, other.runId6);
                if (result != 0)
                {
                    return result;
                }

                result = maxPendingRequests.CompareTo(other.maxPendingRequests);
                if (result != 0)
                {
                    return result;
                }

                result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, Entry>>(comp, entries, other.entries);
                if (result != 0)
                {
                    return result;
                }

                return CompareStateRest(comp, this, other, null);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Hashing is done entirely by HashState; the parameterless overload below feeds it
                // F#'s generic equality comparer.
                return HashState(comp, this, null);
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(State obj, IEqualityComparer comp)
            {
                // Passes the comparer straight to EqualsState, without the null check that the
                // typed Equals(State) makes.
                return EqualsState(this, obj, comp, null);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                State other = obj as State;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Compares all eight fields with F# equivalence-relation equality. The run id is
            /// compared ordinally, and the maps and options are compared by content, not by
            /// reference.
            /// </summary>
            public bool Equals(State obj)
            {
                if (obj == null)
                {
                    return false;
                }

                return string.Equals(runId6, obj.runId6)
                    && maxPendingRequests == obj.maxPendingRequests
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, Entry>>(entries, obj.entries)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(admissionRejections, obj.admissionRejections)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, Tuple<Command, CommandReceipt>>>(commandLedger, obj.commandLedger)
                    && nextRequestSequence == obj.nextRequestSequence
                    && nextResultSequence == obj.nextResultSequence
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<long>>(lastScan, obj.lastScan);
            }

            public override bool Equals(object obj)
            {
                State other = obj as State;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        [Serializable]
        public sealed partial class Event : IEquatable<Event>, IStructuralEquatable, IComparable<Event>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Event's fields are internal and mutable within the assembly. The public getters
            /// below read Scan2, Kind2 and CallExecId2.
            /// </summary>
            internal long Scan2;
            internal string Kind2;
            internal string CallExecId2;
            internal string DetailText;

            public long Scan => Scan2;

            /// A host-defined lifecycle or admission label.
            public string Kind => Kind2;

            public string CallExecId => CallExecId2;
        }
    }
}
