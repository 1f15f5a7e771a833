/*
 * Defines two record types for operator traffic: OperatorRequest, whose first five values are
 * fixed at construction while Status, Code, Note, the scan and exec counters, HeldCode, Terms,
 * WaitsFor and FromQueue stay writable, and OperatorLedgerEntry, whose ten values are all
 * read-only. Both test a leading value inline and hand the rest of equality and hashing to
 * ApiRequestFilters, passing the instances and a trailing null. Ledger entries hand the rest of
 * their ordering to ApiRequestFilters in the same way. Parameterless GetHashCode goes through the
 * comparer overload with FSharp.Core's generic equality comparer, so both hash paths end in the
 * same ApiRequestFilters call. ToString renders either record through FSharp.Core's "%+A"
 * structured formatter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PlantFeatures;

namespace Melronor.Runtime {
    /// <summary>
    /// Holds one request made through an HmiApiBinding. Status, Code and Note can be reassigned
    /// after construction and are compared in Equals, so a request can stop equalling an earlier
    /// copy of itself once any of them changes. Keep that in mind before using instances as keys in
    /// a dictionary or set.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class OperatorRequest : IEquatable<OperatorRequest>, IStructuralEquatable {
        /// <summary>
        /// DynamicDependency keeps every public and non-public field and property of the type when
        /// the assembly is trimmed, so reflection-based readers such as the "%+A" printer still
        /// find them. Arguments are stored as given, with no checks: a null string, list or
        /// dictionary stays null, and Terms and Spans keep the caller's objects by reference.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(OperatorRequest))]
        public OperatorRequest(
            string requestId,
            HmiApiBinding api,
            string lifetime,
            string source,
            int requestedScan,
            string status,
            string code,
            string note,
            int acceptedScan,
            int doneScan,
            int commandExecBefore,
            int observeExecBefore,
            int productSeq,
            string heldCode,
            FSharpList<OperatorStopTerm> terms,
            string waitsFor,
            bool fromQueue,
            Dictionary<string, Tuple<int, int>> spans
        ) {
            requestIdField = requestId;
            apiField = api;
            lifetimeField = lifetime;
            sourceField = source;
            requestedScanField = requestedScan;
            StatusField = status;
            CodeField = code;
            NoteField = note;
            AcceptedScanField = acceptedScan;
            DoneScanField = doneScan;
            CommandExecBeforeField = commandExecBefore;
            ObserveExecBeforeField = observeExecBefore;
            ProductSeqField = productSeq;
            HeldCodeField = heldCode;
            TermsField = terms;
            WaitsForField = waitsFor;
            FromQueueField = fromQueue;
            spansField = spans;
        }
        /// <summary>
        /// The first five backing fields have no setter on their properties, so RequestId, Api,
        /// Lifetime, Source and RequestedScan keep their constructed values. DebuggerBrowsable
        /// Never hides each backing field so the debugger shows only the property.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string requestIdField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal HmiApiBinding apiField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string lifetimeField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string sourceField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int requestedScanField;

        /// <summary>
        /// From here on the backing fields are public and the matching properties have setters.
        /// Code can update a request through either the property or the field, and both reach the
        /// same storage.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string StatusField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string CodeField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string NoteField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int AcceptedScanField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int DoneScanField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int CommandExecBeforeField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int ObserveExecBeforeField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int ProductSeqField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string HeldCodeField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpList<OperatorStopTerm> TermsField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string WaitsForField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool FromQueueField;

        /// <summary>
        /// Only the reference is fixed. Spans hands out this same dictionary, so entries added or
        /// removed through it are seen by every holder of the request. Each string key maps to a
        /// pair of ints.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Dictionary<string, Tuple<int, int>> spansField;

        /// <summary>
        /// The CompilationMapping index numbers each value in declaration order, from 0 for
        /// RequestId up to 17 for Spans, which is the order FSharp.Core reads the record's fields
        /// in.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string RequestId => requestIdField;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        [System.Diagnostics.DebuggerNonUserCode]
        public HmiApiBinding Api => apiField;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Lifetime => lifetimeField;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Source => sourceField;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int RequestedScan => requestedScanField;

        /// <summary>
        /// Status is the first writable value. Like the ones after it, its setter writes the field
        /// with no validation, so any string, null included, is accepted.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Status {
            get => StatusField;
            set => StatusField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Code {
            get => CodeField;
            set => CodeField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Note {
            get => NoteField;
            set => NoteField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int AcceptedScan {
            get => AcceptedScanField;
            set => AcceptedScanField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int DoneScan {
            get => DoneScanField;
            set => DoneScanField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int CommandExecBefore {
            get => CommandExecBeforeField;
            set => CommandExecBeforeField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int ObserveExecBefore {
            get => ObserveExecBeforeField;
            set => ObserveExecBeforeField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int ProductSeq {
            get => ProductSeqField;
            set => ProductSeqField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string HeldCode {
            get => HeldCodeField;
            set => HeldCodeField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        [System.Diagnostics.DebuggerNonUserCode]
        public FSharpList<OperatorStopTerm> Terms {
            get => TermsField;
            set => TermsField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string WaitsFor {
            get => WaitsForField;
            set => WaitsForField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 16)]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool FromQueue {
            get => FromQueueField;
            set => FromQueueField = value;
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        [System.Diagnostics.DebuggerNonUserCode]
        public Dictionary<string, Tuple<int, int>> Spans => spansField;

        /// <summary>
        /// "%+A" is FSharp.Core structured printing of the whole record, field by field, so the
        /// text grows with the length of Terms and the size of Spans.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<OperatorRequest, string>, Unit, string, string, OperatorRequest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Hashing is handed entirely to ApiRequestFilters.GetRequestHash with the given comparer,
        /// so which values feed the hash is decided there, not here.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                return ApiRequestFilters.GetRequestHash(comp, this, null);
            }
            return 0;
        }

        /// <summary>
        /// Passes FSharp.Core's generic equality comparer, so this overload and
        /// GetHashCode(IEqualityComparer) give the same number for the same request.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality checks RequestId first with ordinal string.Equals, so requests with
        /// different ids are unequal without further work. When the ids match, the rest of the
        /// comparison, including the binding, is left to ApiRequestFilters.RequestEqualsWithBinding
        /// with the supplied comparer.
        /// </summary>
        public bool Equals(OperatorRequest obj, IEqualityComparer comp) {
            if (this != null) {
                if (obj != null) {
                    if (string.Equals(requestIdField, obj.requestIdField)) {
                        return ApiRequestFilters.RequestEqualsWithBinding(this, obj, comp, null);
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Any argument that is not an OperatorRequest compares unequal, and so does null, because
        /// the is-pattern fails for null.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            if (obj is OperatorRequest obj2) {
                return Equals(obj2, comp);
            }
            return false;
        }

        /// <summary>
        /// Compares in a fixed order and stops at the first difference: RequestId, the binding
        /// through its own Equals, Lifetime, Source, RequestedScan, then Status, Code and Note,
        /// with two null strings counting as equal. Only after all eight match does
        /// ApiRequestFilters.RequestEqualsFast decide the rest. Example: with the same id and
        /// binding but Status values of different text, the result is false at the Status test and
        /// the helper is never called.
        /// </summary>
        public bool Equals(OperatorRequest obj) {
            if (this != null) {
                if (obj != null) {
                    if (string.Equals(requestIdField, obj.requestIdField)) {
                        if (apiField.Equals(obj.apiField)) {
                            if (string.Equals(lifetimeField, obj.lifetimeField)) {
                                if (string.Equals(sourceField, obj.sourceField)) {
                                    if (requestedScanField == obj.requestedScanField) {
                                        if (string.Equals(StatusField, obj.StatusField)) {
                                            if (string.Equals(CodeField, obj.CodeField)) {
                                                if (string.Equals(NoteField, obj.NoteField)) {
                                                    return ApiRequestFilters.RequestEqualsFast(this, obj, null);
                                                }
                                                return false;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Routes object.Equals to the typed overload, so it agrees with IEquatable. A null
        /// argument or one of another type gives false.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is OperatorRequest obj2) {
                return Equals(obj2);
            }
            return false;
        }
    }

    /// <summary>
    /// Records one ledger line. None of its values can be reassigned after construction, and Seq is
    /// the value it is ordered by first.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class OperatorLedgerEntry : IEquatable<OperatorLedgerEntry>, IStructuralEquatable, IComparable<OperatorLedgerEntry>, IComparable, IStructuralComparable {
        /// <summary>
        /// As in OperatorRequest, DynamicDependency keeps all fields and properties through
        /// trimming. The constructor stores its ten arguments without checks, and Api here is a
        /// plain string rather than a binding.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(OperatorLedgerEntry))]
        public OperatorLedgerEntry(int seq, int scan, string api, string apiId, string requestId, string source, string state, string code, string note, FSharpList<OperatorStopTerm> terms) {
            seqField = seq;
            scanField = scan;
            apiField = api;
            apiIdField = apiId;
            requestIdField = requestId;
            sourceField = source;
            stateField = state;
            codeField = code;
            noteField = note;
            termsField = terms;
        }
        /// <summary>
        /// Seq is read before anything else by both CompareTo overloads and by the comparer-based
        /// Equals.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int seqField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int scanField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string apiField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string apiIdField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string requestIdField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string sourceField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string stateField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string codeField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string noteField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<OperatorStopTerm> termsField;

        /// <summary>
        /// Field indexes 0 to 9 follow the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int Seq => seqField;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int Scan => scanField;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Api => apiField;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string ApiId => apiIdField;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string RequestId => requestIdField;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Source => sourceField;

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string State => stateField;

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Code => codeField;

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Note => noteField;

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        [System.Diagnostics.DebuggerNonUserCode]
        public FSharpList<OperatorStopTerm> Terms => termsField;

        /// <summary>
        /// Uses the same "%+A" structured rendering as OperatorRequest, listing all ten values.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<OperatorLedgerEntry, string>, Unit, string, string, OperatorLedgerEntry>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by Seq first. num is built from two comparisons rather than a subtraction, so it
        /// is always 1, 0 or -1 and cannot overflow on extreme values. Example: Seq 3 against 5
        /// gives 0 - 1 = -1, which is returned at once. Only equal Seq values reach
        /// ApiRequestFilters.CompareLedgerEntry. A null argument returns 1, so null sorts before
        /// any entry.
        /// </summary>
        public int CompareTo(OperatorLedgerEntry obj) {
            if (this != null) {
                if (obj != null) {
                    int num = (seqField > obj.seqField ? 1 : 0) - (seqField < obj.seqField ? 1 : 0);
                    if (num < 0) {
                        return num;
                    }
                    if (num > 0) {
                        return num;
                    }
                    return ApiRequestFilters.CompareLedgerEntry(this, obj, null);
                }
                return 1;
            }
            if (obj != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type. A null argument
        /// passes the cast and gets 1 from the typed overload.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((OperatorLedgerEntry)obj);
        }

        /// <summary>
        /// Unlike the typed overload, only a negative Seq result returns here. For an equal or
        /// larger Seq, the computed num goes with the comparer to
        /// ApiRequestFilters.CompareLedgerEntryWithOrder, which produces the final result. Example:
        /// Seq 7 against 4 gives num 1, and the answer comes from the helper. The cast at the top
        /// throws for an argument that is not a ledger entry.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            OperatorLedgerEntry obj2 = (OperatorLedgerEntry)obj;
            if (this != null) {
                if (obj2 != null) {
                    int num = (seqField > obj2.seqField ? 1 : 0) - (seqField < obj2.seqField ? 1 : 0);
                    if (num < 0) {
                        return num;
                    }
                    return ApiRequestFilters.CompareLedgerEntryWithOrder(comp, this, obj2, num, null);
                }
                return 1;
            }
            if (obj2 != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hashing is handed entirely to ApiRequestFilters.GetLedgerEntryHash with the given
        /// comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                return ApiRequestFilters.GetLedgerEntryHash(comp, this, null);
            }
            return 0;
        }

        /// <summary>
        /// Uses the same generic comparer as OperatorRequest, keeping the two hash overloads
        /// consistent with each other.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Unequal Seq values end the comparison as false. Equal ones go on to
        /// ApiRequestFilters.LedgerEntryEqualsCore with the comparer.
        /// </summary>
        public bool Equals(OperatorLedgerEntry obj, IEqualityComparer comp) {
            if (this != null) {
                if (obj != null) {
                    if (seqField == obj.seqField) {
                        return ApiRequestFilters.LedgerEntryEqualsCore(this, obj, comp, null);
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Uses as rather than a cast, so null or any other type returns false instead of throwing,
        /// unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            OperatorLedgerEntry obj2 = this;
            OperatorLedgerEntry obj3 = obj as OperatorLedgerEntry;
            if (obj3 != null) {
                return obj2.Equals(obj3, comp);
            }
            return false;
        }

        /// <summary>
        /// Apart from the null checks, the whole comparison is
        /// ApiRequestFilters.LedgerEntryEqualsFast. Unlike the comparer overload, Seq is not tested
        /// here before the call.
        /// </summary>
        public bool Equals(OperatorLedgerEntry obj) {
            if (this != null) {
                if (obj != null) {
                    return ApiRequestFilters.LedgerEntryEqualsFast(this, obj, null);
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Routes object.Equals to the typed overload. Null and other types give false.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is OperatorLedgerEntry obj2) {
                return Equals(obj2);
            }
            return false;
        }
    }
}
