/*
 * Defines immutable record-like values for SilsCallLifecycle: ResultReceipt, CommandReceipt, and
 * the constructor, several accessors and value semantics of Command. Each instance is filled once
 * by its constructor, which copies every argument into an internal field, and read-only properties
 * return those fields unchanged. Ordering, equality and hashing work field by field, using ordinal
 * string rules and F# generic comparison or equality for option and kind members. CommandReceipt
 * does its own null handling for ordering but hands the field comparison to
 * SilsCallLifecycle.CompareReceipts or CompareReceiptsWith. ToString renders each type through F#
 * "%+A" structured formatting.
 */
namespace Melronor.Runtime;

using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

public static partial class SilsCallLifecycle
{
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class ResultReceipt : IEquatable<ResultReceipt>, IComparable<ResultReceipt>, IComparable, global::System.Collections.IStructuralEquatable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// These five fields back the properties below. DebuggerBrowsable Never hides them so the
        /// debugger shows only the properties. They are internal, so the comparison code reads them
        /// directly on both instances instead of going through the getters.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string execId;
        /// <summary>
        /// An F# option of Binding, where None is stored as null. Comparisons treat that null as
        /// None rather than as a missing receipt.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<SilsCallLifecycle.Binding> bindingOption;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal SilsCallLifecycle.ResultKind kind;
        /// <summary>
        /// Holds the value passed as the constructor's source parameter; the Source property
        /// returns it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string output;
        /// <summary>
        /// Holds the value passed as actualExecution; the ActualExecution property returns it. In
        /// ordering, false sorts before true.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool isFinal;

        /// <summary>
        /// Tells the trimmer to keep all public and non-public fields and properties of
        /// ResultReceipt whenever this constructor is kept. Without it, reflection-based printing
        /// such as "%+A" could find no fields after trimming.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ResultReceipt))]
        public ResultReceipt(string callExecId, FSharpOption<SilsCallLifecycle.Binding> binding, SilsCallLifecycle.ResultKind kind, string source, bool actualExecution)
        {
            // No argument is checked: null strings and None options are stored as given, and the
            // comparison methods accept them.
            this.execId = callExecId;
            this.bindingOption = binding;
            this.kind = kind;
            this.output = source;
            this.isFinal = actualExecution;
        }
        /// <summary>
        /// The Field index marks this property as record field 0. F# reflection and "%+A" printing
        /// use these indexes to order fields, and record construction by reflection passes values
        /// in that order. The indexes must therefore stay in step with the constructor's
        /// parameters.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string CallExecId
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return execId;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public FSharpOption<SilsCallLifecycle.Binding> Binding
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return bindingOption;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public SilsCallLifecycle.ResultKind Kind
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return kind;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string Source
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return output;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public bool ActualExecution
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return isFinal;
            }
        }

        /// <summary>
        /// Uses F# "%+A" formatting, which prints the record with its field names. The layout comes
        /// from the F# core library, so the text suits logs and debugging but is not a stable
        /// format to parse.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<SilsCallLifecycle.ResultReceipt, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SilsCallLifecycle.ResultReceipt, string>, global::Microsoft.FSharp.Core.Unit, string, string, SilsCallLifecycle.ResultReceipt>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders receipts by CallExecId, then Binding, Kind, Source and ActualExecution, returning
        /// the first nonzero step. Example: CallExecId "a" against "b" gives a negative result at
        /// the first step, whatever the other fields hold. Only when all five fields match is the
        /// result 0.
        /// </summary>
        public int CompareTo(SilsCallLifecycle.ResultReceipt obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    {
                        int num;
                        System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
                        // Ordinal comparison works on UTF-16 code units and ignores culture, so
                        // "B" sorts before "a". A null string sorts before any non-null one. The
                        // result may be any negative or positive number, not just -1 or 1, and it
                        // is returned as is.
                        num = string.CompareOrdinal(execId, obj.execId);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        // F# generic comparison puts None before any Some value. Two Some values
                        // are compared by the Binding's own ordering.
                        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SilsCallLifecycle.Binding>>(LanguagePrimitives.GenericComparer, bindingOption, obj.bindingOption);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        // The kind is compared through its structural CompareTo, using the default
                        // F# generic comparer.
                        num = kind.CompareTo(obj.kind, genericComparer);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        num = string.CompareOrdinal(output, obj.output);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        // The last field decides here: equal flags give 0, and otherwise false
                        // sorts before true.
                        return (isFinal == obj.isFinal) ? 0 : (isFinal ? 1 : (-1));
                    }
                }
                // A non-null receipt sorts after a null argument, so nulls come first in an
                // ascending sort.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is another type. A null obj casts to null
        /// and gets 1 from the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsCallLifecycle.ResultReceipt)obj);
        }

        /// <summary>
        /// This is the structural form that outer F# comparisons call with their own comparer. comp
        /// only reaches the Binding option and the Kind. Strings stay ordinal and the bool stays
        /// false-before-true whatever comp does. The cast throws for a non-ResultReceipt argument.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            SilsCallLifecycle.ResultReceipt other = (SilsCallLifecycle.ResultReceipt)obj;
            if (this != null)
            {
                if ((SilsCallLifecycle.ResultReceipt)obj != null)
                {
                    {
                        int num;
                        num = string.CompareOrdinal(execId, other.execId);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        // Passing comp here, rather than the default comparer, lets an outer
                        // comparer decide how Binding values are ordered.
                        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SilsCallLifecycle.Binding>>(comp, bindingOption, other.bindingOption);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = kind.CompareTo(other.kind, comp);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = string.CompareOrdinal(output, other.output);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        return (isFinal == other.isFinal) ? 0 : (isFinal ? 1 : (-1));
                    }
                }
                return 1;
            }
            if ((SilsCallLifecycle.ResultReceipt)obj != null)
            {
                return -1;
            }
            return 0;
        }
    }

    /// <summary>
    /// An immutable receipt holding an id, the call exec id it refers to, a status string, an
    /// optional code and an optional accepted scan number. Equality and hashing use all five
    /// fields. The order of two non-null receipts is whatever SilsCallLifecycle.CompareReceipts or
    /// CompareReceiptsWith return.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class CommandReceipt : IEquatable<SilsCallLifecycle.CommandReceipt>, IComparable<SilsCallLifecycle.CommandReceipt>, IComparable, global::System.Collections.IStructuralEquatable, global::System.Collections.IStructuralComparable
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string receiptId;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string receiptCallExecId;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string receiptStatus;
        /// <summary>
        /// Both option fields store None as null. Equality and hashing treat that null as None, not
        /// as an error.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<string> receiptCode;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<long> receiptAcceptedScan;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CommandReceipt))]
        public CommandReceipt(string id, string callExecId, string status, FSharpOption<string> code, FSharpOption<long> acceptedScan)
        {
            this.receiptId = id;
            this.receiptCallExecId = callExecId;
            this.receiptStatus = status;
            this.receiptCode = code;
            this.receiptAcceptedScan = acceptedScan;
        }
        /// <summary>
        /// Field indexes 0 to 4 follow the constructor parameter order. F# reflection and printing
        /// rely on that order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Id
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return receiptId;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string CallExecId
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return receiptCallExecId;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string Status
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return receiptStatus;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public FSharpOption<string> Code
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return receiptCode;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public FSharpOption<long> AcceptedScan
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return receiptAcceptedScan;
            }
        }

        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<SilsCallLifecycle.CommandReceipt, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SilsCallLifecycle.CommandReceipt, string>, global::Microsoft.FSharp.Core.Unit, string, string, SilsCallLifecycle.CommandReceipt>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Handles the null cases here and passes two non-null receipts to
        /// SilsCallLifecycle.CompareReceipts, with null as the third argument. The field order and
        /// rules for non-null receipts are defined by that method, not in this class.
        /// </summary>
        public int CompareTo(SilsCallLifecycle.CommandReceipt obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return SilsCallLifecycle.CompareReceipts(this, obj, null);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws for a non-CommandReceipt argument; a null obj returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsCallLifecycle.CommandReceipt)obj);
        }

        /// <summary>
        /// Has the same null handling as the typed overload but forwards comp to
        /// CompareReceiptsWith, so an outer structural comparison can influence the result.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            SilsCallLifecycle.CommandReceipt other = (SilsCallLifecycle.CommandReceipt)obj;
            if (this != null)
            {
                if ((SilsCallLifecycle.CommandReceipt)obj != null)
                {
                    return SilsCallLifecycle.CompareReceiptsWith(comp, this, other, null);
                }
                return 1;
            }
            if ((SilsCallLifecycle.CommandReceipt)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds the fields from last to first into num. Each step computes constant + fieldHash +
        /// (num &lt;&lt; 6) + (num &gt;&gt; 2), and overflow wraps under C#'s default unchecked
        /// arithmetic. Example: num starts at 0, so the first step is the constant plus the hash of
        /// AcceptedScan. The second step adds Code's hash to that value shifted left 6 and right 2.
        /// Null strings contribute 0, and options are hashed by F# generic hashing with comp.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, receiptAcceptedScan) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, receiptCode) + ((num << 6) + (num >> 2)));
                string text = receiptStatus;
                // On .NET versions that have DynamicDependencyAttribute, string hashes are
                // randomized per process. These hash values must therefore not be stored or
                // compared across runs.
                num = -1640531527 + (((text != null) ? text.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                text = receiptCallExecId;
                num = -1640531527 + (((text != null) ? text.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                text = receiptId;
                num = -1640531527 + (((text != null) ? text.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s default equality comparer, so the plain hash matches the structural hash.
        /// Receipts that are equal by Equals then land in the same dictionary or set bucket.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the fields in constructor order and stops at the first mismatch. Id, CallExecId
        /// and Status use static string.Equals, which is ordinal and treats two nulls as equal.
        /// Code and AcceptedScan then use F# generic equality with comp. Example: receipts that
        /// differ only in Status return false at the third test, and the options are never
        /// examined.
        /// </summary>
        public bool Equals(SilsCallLifecycle.CommandReceipt obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(receiptId, obj.receiptId))
                    {
                        if (string.Equals(receiptCallExecId, obj.receiptCallExecId))
                        {
                            if (string.Equals(receiptStatus, obj.receiptStatus))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, receiptCode, obj.receiptCode))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<long>>(comp, receiptAcceptedScan, obj.receiptAcceptedScan);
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
            return obj == null;
        }

        /// <summary>
        /// Uses "as", so a null obj or one of another type returns false instead of throwing.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            SilsCallLifecycle.CommandReceipt obj2 = obj as SilsCallLifecycle.CommandReceipt;
            if (obj2 != null)
            {
                return Equals(obj2, comp);
            }
            return false;
        }

        /// <summary>
        /// This is the IEquatable form, which default .NET comparers use. It follows the same field
        /// order as the comparer overload. The option fields use F# equivalence-relation equality:
        /// two None values are equal, and Some values compare their string or long payloads by
        /// value.
        /// </summary>
        public bool Equals(SilsCallLifecycle.CommandReceipt obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(receiptId, obj.receiptId))
                    {
                        if (string.Equals(receiptCallExecId, obj.receiptCallExecId))
                        {
                            if (string.Equals(receiptStatus, obj.receiptStatus))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(receiptCode, obj.receiptCode))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<long>>(receiptAcceptedScan, obj.receiptAcceptedScan);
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
            return obj == null;
        }

        /// <summary>
        /// This override keeps object equality consistent with the GetHashCode override. Any other
        /// type, or null, gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SilsCallLifecycle.CommandReceipt obj2 = obj as SilsCallLifecycle.CommandReceipt;
            if (obj2 != null)
            {
                return Equals(obj2);
            }
            return false;
        }
    }

    public sealed partial class Command : IEquatable<SilsCallLifecycle.Command>, IComparable<SilsCallLifecycle.Command>, IComparable, global::System.Collections.IStructuralEquatable, global::System.Collections.IStructuralComparable
    {
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Command))]
        public Command(string id, string runId, string callExecId, long deviceEpoch, FSharpOption<int> targetExecId, FSharpOption<long> resultSequence, SilsCallLifecycle.CommandKind kind)
        {
            // Assigns the fields in parameter order without checks, so null ids and None options
            // are kept as given.
            this.commandId = id;
            this.runId5 = runId;
            this.callExecId3 = callExecId;
            this.deviceEpoch = deviceEpoch;
            this.targetExecId = targetExecId;
            this.resultSeqOption = resultSequence;
            this.commandKind = kind;
        }
        /// <summary>
        /// An optional int stored apart from the string callExecId3; None is stored as null. Field
        /// index 4 places it fifth in the record.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public FSharpOption<int> TargetExecId
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return targetExecId;
            }
        }

        /// <summary>
        /// An optional long where None is stored as null. In ordering, None sorts before any Some
        /// value.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public FSharpOption<long> ResultSequence
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return resultSeqOption;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public SilsCallLifecycle.CommandKind Kind
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return commandKind;
            }
        }

        /// <summary>
        /// F# "%+A" prints every record field with its name, which suits logs but is not a format
        /// to parse.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<SilsCallLifecycle.Command, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SilsCallLifecycle.Command, string>, global::Microsoft.FSharp.Core.Unit, string, string, SilsCallLifecycle.Command>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders commands by commandId, runId5, callExecId3, deviceEpoch, targetExecId,
        /// resultSeqOption and then commandKind, returning the first nonzero step. Example: two
        /// commands with the same three ids and epochs 5 and 7 return -1 at the epoch step, before
        /// any option is read.
        /// </summary>
        public int CompareTo(SilsCallLifecycle.Command obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    {
                        int num;
                        System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
                        num = string.CompareOrdinal(commandId, obj.commandId);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        num = string.CompareOrdinal(runId5, obj.runId5);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        num = string.CompareOrdinal(callExecId3, obj.callExecId3);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        long deviceEpochq = deviceEpoch;
                        long other = obj.deviceEpoch;
                        // An explicit three-way test is used instead of subtraction, since
                        // subtracting two longs could overflow. Epochs long.MinValue and 1 still
                        // give -1.
                        num = ((deviceEpochq == other) ? 0 : ((deviceEpochq < other) ? (-1) : 1));
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        // This overload always uses the default F# comparer for the options.
                        // Example: None against Some 3 gives a negative result, and Some 2 against
                        // Some 3 compares 2 with 3.
                        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, targetExecId, obj.targetExecId);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(LanguagePrimitives.GenericComparer, resultSeqOption, obj.resultSeqOption);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        // The last field's result is returned unchanged, sign and size included,
                        // with no further tie-break.
                        return commandKind.CompareTo(obj.commandKind, genericComparer);
                    }
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws for a non-Command argument; a null obj returns 1 from the typed
        /// overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsCallLifecycle.Command)obj);
        }

        /// <summary>
        /// Uses the same field order as the typed CompareTo, but comp reaches both option fields
        /// and commandKind. The string ids stay ordinal and deviceEpoch stays numeric regardless of
        /// comp. The cast throws for a non-Command argument.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            SilsCallLifecycle.Command other = (SilsCallLifecycle.Command)obj;
            if (this != null)
            {
                if ((SilsCallLifecycle.Command)obj != null)
                {
                    {
                        int num;
                        num = string.CompareOrdinal(commandId, other.commandId);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = string.CompareOrdinal(runId5, other.runId5);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = string.CompareOrdinal(callExecId3, other.callExecId3);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        long deviceEpochq = deviceEpoch;
                        long other2 = other.deviceEpoch;
                        num = ((deviceEpochq == other2) ? 0 : ((deviceEpochq < other2) ? (-1) : 1));
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, targetExecId, other.targetExecId);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(comp, resultSeqOption, other.resultSeqOption);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        return commandKind.CompareTo(other.commandKind, comp);
                    }
                }
                return 1;
            }
            if ((SilsCallLifecycle.Command)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds the fields from commandKind back to commandId, using the same shift-and-add step
        /// as CommandReceipt. comp is used for commandKind and both options. Each string hashes
        /// itself, null strings count as 0, and deviceEpoch uses long.GetHashCode.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // num is still 0 here, so this first step reduces to the constant plus the hash of
                // commandKind.
                num = -1640531527 + (commandKind.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, resultSeqOption) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, targetExecId) + ((num << 6) + (num >> 2)));
                long deviceEpochq = deviceEpoch;
                num = -1640531527 + (deviceEpochq.GetHashCode() + ((num << 6) + (num >> 2)));
                string callExecIdq = callExecId3;
                num = -1640531527 + (((callExecIdq != null) ? callExecIdq.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                string runIdq = runId5;
                num = -1640531527 + (((runIdq != null) ? runIdq.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                callExecIdq = commandId;
                num = -1640531527 + (((callExecIdq != null) ? callExecIdq.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Routes the plain hash through the structural one with F#'s default equality comparer, so
        /// both give the same value.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Short-circuits in field order. The three strings use ordinal equality where two nulls
        /// are equal, and deviceEpoch uses plain ==. The options use F# generic equality with comp,
        /// and commandKind uses its own structural Equals with comp.
        /// </summary>
        public bool Equals(SilsCallLifecycle.Command obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    {
                        if (string.Equals(commandId, obj.commandId))
                        {
                            if (string.Equals(runId5, obj.runId5))
                            {
                                if (string.Equals(callExecId3, obj.callExecId3))
                                {
                                    if (deviceEpoch == obj.deviceEpoch)
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, targetExecId, obj.targetExecId))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<long>>(comp, resultSeqOption, obj.resultSeqOption))
                                            {
                                                return commandKind.Equals(obj.commandKind, comp);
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
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Uses "as", so a null obj or one of another type gives false instead of throwing.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            SilsCallLifecycle.Command command = this;
            SilsCallLifecycle.Command obj2 = obj as SilsCallLifecycle.Command;
            if (obj2 != null)
            {
                return command.Equals(obj2, comp);
            }
            return false;
        }

        /// <summary>
        /// This is the IEquatable form that EqualityComparer&lt;Command&gt;.Default and collection
        /// lookups use. It follows the same field order, with equivalence-relation equality for the
        /// two options and commandKind's own Equals at the end.
        /// </summary>
        public bool Equals(SilsCallLifecycle.Command obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    {
                        if (global::System.String.Equals(commandId, obj.commandId))
                        {
                            if (global::System.String.Equals(runId5, obj.runId5))
                            {
                                if (global::System.String.Equals(callExecId3, obj.callExecId3))
                                {
                                    if (deviceEpoch == obj.deviceEpoch)
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(targetExecId, obj.targetExecId))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<long>>(resultSeqOption, obj.resultSeqOption))
                                            {
                                                return commandKind.Equals(obj.commandKind);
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
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Keeps object equality consistent with the GetHashCode override. Only another Command
        /// with all seven fields equal returns true.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SilsCallLifecycle.Command obj2 = obj as SilsCallLifecycle.Command;
            if (obj2 != null)
            {
                return this.Equals(obj2);
            }
            return false;
        }
    }
}
