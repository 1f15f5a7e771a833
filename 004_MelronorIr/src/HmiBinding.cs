/*
 * Holds two immutable F# record types that carry HMI binding data: one ties a work item's jog
 * request and grant symbols to its peers, target channel and interlocks, and the other describes a
 * writable parameter with its request, value and applied symbols and optional limits. Each
 * constructor stores its arguments unchanged in internal fields, which read-only properties
 * expose. Equality, ordering and hashing are structural and work field by field, using ordinal
 * string operations and the FSharp.Core LanguagePrimitives helpers for lists, options and tuples.
 * This lets instances be sorted and used as keys in sets, maps and dictionaries. The types share
 * no state, and nothing needs to be called in a set order after construction.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Ir
{
    /// <summary>
    /// Serializable F# record type; two bindings are equal, and compare as equal, only when all
    /// eleven fields match in the order the constructor takes them.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class HmiJogTagBinding : IEquatable<HmiJogTagBinding>, global::System.Collections.IStructuralEquatable, global::System.IComparable<HmiJogTagBinding>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Formats the record with F# structured printing ("%+A"), which lists each field by name;
        /// the output depends on how the field types print.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiJogTagBinding, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiJogTagBinding, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.HmiJogTagBinding>("%+A")).Invoke(this);
        }

        /// <summary>
        /// The DynamicDependency attribute keeps all public and non-public fields and properties of
        /// this type when trimming, so reflection-based code such as the %A formatting in ToString
        /// can still reach them.
        /// </summary>
        [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.HmiJogTagBinding))]
        public HmiJogTagBinding(string workId, string workName, string systemName, string flowName, string jogReqSymbol, string jogGrantSymbol, FSharpList<string> peerWorkIds, FSharpList<string> zonePeerWorkIds, FSharpOption<string> targetChannelSymbolOpt, bool plcJogDeclared, FSharpList<global::System.Tuple<string, FSharpOption<string>>> interlocks)
        {
            // Arguments are stored as given with no validation; null strings are allowed, and the
            // comparison, hashing and equality methods below handle them (null hashes to 0 and
            // sorts before any string).
            this.workId = workId;
            this.workName = workName;
            this.systemName = systemName;
            this.flowName = flowName;
            this.jogReqSymbol = jogReqSymbol;
            this.jogGrantSymbol = jogGrantSymbol;
            this.peerWorkIds = peerWorkIds;
            this.zonePeerWorkIds = zonePeerWorkIds;
            this.targetChannelSymbolOpt = targetChannelSymbolOpt;
            this.plcJogDeclared = plcJogDeclared;
            this.interlocks = interlocks;
        }

        /// <summary>
        /// Each backing field is hidden from the debugger, so the debugger shows the matching
        /// public property instead; the fields are internal, so code in the same assembly can read
        /// them directly.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string workId;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string workName;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string systemName;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string flowName;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string jogReqSymbol;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string jogGrantSymbol;

        /// <summary>
        /// Immutable F# list; element order counts, so the same ids in a different order make a
        /// different binding for Equals and CompareTo.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<string> peerWorkIds;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<string> zonePeerWorkIds;

        /// <summary>
        /// None and Some are told apart in equality, and in ordering None comes before any Some
        /// value.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<string> targetChannelSymbolOpt;

        /// <summary>
        /// Compared with bool.CompareTo, so false sorts before true, and hashed as 1 for true and 0
        /// for false.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool plcJogDeclared;

        /// <summary>
        /// Each entry pairs a string with an optional string; comparison goes through the list
        /// entry by entry, and within an entry the string comes before the option.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<global::System.Tuple<string, FSharpOption<string>>> interlocks;

        /// <summary>
        /// The CompilationMapping index gives the field's place in the record, from 0 here to 10 on
        /// Interlocks, matching the constructor's argument order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string WorkId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return workId; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string WorkName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return workName; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string SystemName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return systemName; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string FlowName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return flowName; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string JogReqSymbol
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return jogReqSymbol; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public string JogGrantSymbol
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return jogGrantSymbol; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public FSharpList<string> PeerWorkIds
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return peerWorkIds; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public FSharpList<string> ZonePeerWorkIds
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return zonePeerWorkIds; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public FSharpOption<string> TargetChannelSymbolOpt
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return targetChannelSymbolOpt; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public bool PlcJogDeclared
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return plcJogDeclared; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
        public FSharpList<global::System.Tuple<string, FSharpOption<string>>> Interlocks
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return interlocks; }
        }

        /// <summary>
        /// Typed ordering: a null argument gives 1, so any instance sorts after null; otherwise
        /// fields are compared with the F# generic comparer.
        /// </summary>
        public int CompareTo(HmiJogTagBinding obj)
        {
            if (obj is null) return 1;
            return CompareFields(obj, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// A null argument reaches the typed overload and gives 1; a non-null object of another
        /// type throws InvalidCastException from the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((HmiJogTagBinding)obj);
        }

        /// <summary>
        /// Structural comparison with a caller-supplied comparer; the comparer is applied only to
        /// the list and option fields, while string and bool fields use fixed ordinal and bool
        /// ordering.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            HmiJogTagBinding obj2 = ((HmiJogTagBinding)obj);
            if (obj2 is null) return 1;
            return CompareFields(obj2, comp);
        }

        /// <summary>
        /// Compares fields in declaration order and returns the first non-zero result, so workId
        /// decides the order unless it is equal and later fields are only tie-breakers; e.g. "A1"
        /// against "A2" gives a negative result whatever the other fields hold.
        /// </summary>
        private int CompareFields(HmiJogTagBinding obj, global::System.Collections.IComparer comp)
        {
            // Ordinal comparison goes by UTF-16 code unit, so the order does not depend on culture
            // and uppercase letters sort before lowercase.
            int tag = string.CompareOrdinal(workId, obj.workId);
            if (tag != 0) return tag;
            tag = string.CompareOrdinal(workName, obj.workName);
            if (tag != 0) return tag;
            tag = string.CompareOrdinal(systemName, obj.systemName);
            if (tag != 0) return tag;
            tag = string.CompareOrdinal(flowName, obj.flowName);
            if (tag != 0) return tag;
            tag = string.CompareOrdinal(jogReqSymbol, obj.jogReqSymbol);
            if (tag != 0) return tag;
            tag = string.CompareOrdinal(jogGrantSymbol, obj.jogGrantSymbol);
            if (tag != 0) return tag;
            // F# lists are compared element by element; if one list is a prefix of the other, the
            // shorter one sorts first, and an empty list sorts before any non-empty one.
            tag = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparisonWithComparer(comp, peerWorkIds, obj.peerWorkIds);
            if (tag != 0) return tag;
            tag = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparisonWithComparer(comp, zonePeerWorkIds, obj.zonePeerWorkIds);
            if (tag != 0) return tag;
            tag = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparisonWithComparer(comp, targetChannelSymbolOpt, obj.targetChannelSymbolOpt);
            if (tag != 0) return tag;
            // Only reached when all the string, list and option fields are equal.
            tag = plcJogDeclared.CompareTo(obj.plcJogDeclared);
            if (tag != 0) return tag;
            return global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparisonWithComparer(comp, interlocks, obj.interlocks);
        }

        /// <summary>
        /// Folds one field hash into the running value: the accumulator shifted left by 6 plus the
        /// accumulator shifted right by 2, plus the new hash, plus a fixed constant. For example
        /// acc 4 and hash 1 give 256 + 1 + 1 - 1640531527 = -1640531269.
        /// </summary>
        private static int Combine(int acc, int hash)
        {
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }

        /// <summary>
        /// Hashes the fields in reverse declaration order, interlocks first and workId last, so
        /// workId goes through the fewest shifts; the comparer is passed only to the list and
        /// option hashes.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            // With num starting at 0, the first step gives just the constant plus the interlocks
            // hash.
            int num = 0;
            num = Combine(num, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer(comp, interlocks));
            num = Combine(num, plcJogDeclared ? 1 : 0);
            num = Combine(num, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer(comp, targetChannelSymbolOpt));
            num = Combine(num, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer(comp, zonePeerWorkIds));
            num = Combine(num, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer(comp, peerWorkIds));
            // String fields use string.GetHashCode, which matches the ordinal string.Equals used
            // in Equals; a null string adds 0.
            num = Combine(num, jogGrantSymbol == null ? 0 : jogGrantSymbol.GetHashCode());
            num = Combine(num, jogReqSymbol == null ? 0 : jogReqSymbol.GetHashCode());
            num = Combine(num, flowName == null ? 0 : flowName.GetHashCode());
            num = Combine(num, systemName == null ? 0 : systemName.GetHashCode());
            num = Combine(num, workName == null ? 0 : workName.GetHashCode());
            return Combine(num, workId == null ? 0 : workId.GetHashCode());
        }

        /// <summary>
        /// Uses the F# generic equality comparer so the result fits the list and option hashing
        /// done in the structural overload.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality with a caller-supplied comparer; it stops at the first field that
        /// differs and returns false for a null argument.
        /// </summary>
        public bool Equals(HmiJogTagBinding obj, global::System.Collections.IEqualityComparer comp)
        {
            return !(obj is null)
                && string.Equals(workId, obj.workId)
                && string.Equals(workName, obj.workName)
                && string.Equals(systemName, obj.systemName)
                && string.Equals(flowName, obj.flowName)
                && string.Equals(jogReqSymbol, obj.jogReqSymbol)
                && string.Equals(jogGrantSymbol, obj.jogGrantSymbol)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer(comp, peerWorkIds, obj.peerWorkIds)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer(comp, zonePeerWorkIds, obj.zonePeerWorkIds)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer(comp, targetChannelSymbolOpt, obj.targetChannelSymbolOpt)
                && plcJogDeclared == obj.plcJogDeclared
                && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer(comp, interlocks, obj.interlocks);
        }

        /// <summary>
        /// Returns false for null or for any object that is not an HmiJogTagBinding, instead of
        /// throwing.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            return obj is HmiJogTagBinding && Equals((HmiJogTagBinding)obj,comp);
        }

        /// <summary>
        /// Typed equality that does not take a comparer; strings are compared ordinally and the
        /// list and option fields use F# ER equality, which is F#'s default for records.
        /// </summary>
        public bool Equals(HmiJogTagBinding obj)
        {
            return !(obj is null)
                && string.Equals(workId, obj.workId)
                && string.Equals(workName, obj.workName)
                && string.Equals(systemName, obj.systemName)
                && string.Equals(flowName, obj.flowName)
                && string.Equals(jogReqSymbol, obj.jogReqSymbol)
                && string.Equals(jogGrantSymbol, obj.jogGrantSymbol)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityER(peerWorkIds, obj.peerWorkIds)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityER(zonePeerWorkIds, obj.zonePeerWorkIds)
                && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityER(targetChannelSymbolOpt, obj.targetChannelSymbolOpt)
                && plcJogDeclared == obj.plcJogDeclared
                && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityER(interlocks, obj.interlocks);
        }

        /// <summary>
        /// Routes to the typed Equals after a type check, so null and objects of other types give
        /// false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return obj is HmiJogTagBinding && Equals((HmiJogTagBinding)obj);
        }
    }

    /// <summary>
    /// Serializable F# record type for a writable parameter binding; all eight fields take part in
    /// equality, ordering and hashing.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class HmiWritableParamBinding : IEquatable<HmiWritableParamBinding>, global::System.Collections.IStructuralEquatable, global::System.IComparable<HmiWritableParamBinding>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        public override string ToString()
        {
            // Uses the same "%+A" structured formatting as the jog binding, so every field name
            // and value appears in the text.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiWritableParamBinding, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiWritableParamBinding, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.HmiWritableParamBinding>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Stores the arguments unchanged; nothing here checks MinOpt or MaxOpt against each other
        /// or against DataType.
        /// </summary>
        [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.HmiWritableParamBinding))]
        public HmiWritableParamBinding(string qualifiedName, string displayName, ScalarKind dataType, string writeReqSymbol, string writeValSymbol, string appliedSymbol, FSharpOption<ScalarValue> minOpt, FSharpOption<ScalarValue> maxOpt)
        {
            this.qualifiedName = qualifiedName;
            this.displayName = displayName;
            this.dataType = dataType;
            this.writeReqSymbol = writeReqSymbol;
            this.writeValSymbol = writeValSymbol;
            this.appliedSymbol = appliedSymbol;
            this.minOpt = minOpt;
            this.maxOpt = maxOpt;
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string qualifiedName;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string displayName;

        /// <summary>
        /// ScalarKind supplies its own structural CompareTo and Equals, which the members below
        /// call.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal ScalarKind dataType;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string writeReqSymbol;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string writeValSymbol;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string appliedSymbol;

        /// <summary>
        /// Optional ScalarValue; None sorts before Some in comparison and is told apart from Some
        /// in equality.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<ScalarValue> minOpt;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<ScalarValue> maxOpt;

        /// <summary>
        /// CompilationMapping indices 0 to 7 follow the constructor's argument order and the order
        /// CompareFields walks.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string QualifiedName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return qualifiedName; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string DisplayName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return displayName; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public ScalarKind DataType
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return dataType; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string WriteReqSymbol
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return writeReqSymbol; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string WriteValSymbol
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return writeValSymbol; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public string AppliedSymbol
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return appliedSymbol; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public FSharpOption<ScalarValue> MinOpt
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return minOpt; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public FSharpOption<ScalarValue> MaxOpt
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return maxOpt; }
        }

        /// <summary>
        /// A null argument gives 1; otherwise fields are compared with the F# generic comparer.
        /// </summary>
        public int CompareTo(HmiWritableParamBinding obj)
        {
            if (obj is null) return 1;
            return CompareFields(obj, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// A null argument reaches the typed overload and gives 1; a non-null object of another
        /// type throws InvalidCastException from the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((HmiWritableParamBinding)obj);
        }

        /// <summary>
        /// The comparer is passed to ScalarKind's own comparison and to the option comparisons; the
        /// string fields always use ordinal comparison.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            HmiWritableParamBinding obj2 = ((HmiWritableParamBinding)obj);
            if (obj2 is null) return 1;
            return CompareFields(obj2, comp);
        }

        /// <summary>
        /// Lexicographic over the fields in declaration order: qualifiedName decides first, so two
        /// bindings with different names sort by name alone.
        /// </summary>
        private int CompareFields(HmiWritableParamBinding obj, global::System.Collections.IComparer comp)
        {
            int tag = string.CompareOrdinal(qualifiedName, obj.qualifiedName);
            if (tag != 0) return tag;
            tag = string.CompareOrdinal(displayName, obj.displayName);
            if (tag != 0) return tag;
            // Delegates to ScalarKind's structural CompareTo with the same comparer, so its
            // ordering is whatever that type defines.
            tag = dataType.CompareTo(obj.dataType, comp);
            if (tag != 0) return tag;
            tag = string.CompareOrdinal(writeReqSymbol, obj.writeReqSymbol);
            if (tag != 0) return tag;
            tag = string.CompareOrdinal(writeValSymbol, obj.writeValSymbol);
            if (tag != 0) return tag;
            tag = string.CompareOrdinal(appliedSymbol, obj.appliedSymbol);
            if (tag != 0) return tag;
            // The limit options come last, so they only matter when every name, type and symbol
            // field is equal.
            tag = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparisonWithComparer(comp, minOpt, obj.minOpt);
            if (tag != 0) return tag;
            return global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparisonWithComparer(comp, maxOpt, obj.maxOpt);
        }

        /// <summary>
        /// Same fold as in the jog binding; e.g. acc 0 and hash 7 give 7 - 1640531527 =
        /// -1640531520.
        /// </summary>
        private static int Combine(int acc, int hash)
        {
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }

        /// <summary>
        /// Folds from the last field (maxOpt) back to qualifiedName; null strings add 0 and the
        /// option and ScalarKind hashes go through the given comparer.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            int num = 0;
            num = Combine(num, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer(comp, maxOpt));
            num = Combine(num, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer(comp, minOpt));
            num = Combine(num, appliedSymbol == null ? 0 : appliedSymbol.GetHashCode());
            num = Combine(num, writeValSymbol == null ? 0 : writeValSymbol.GetHashCode());
            num = Combine(num, writeReqSymbol == null ? 0 : writeReqSymbol.GetHashCode());
            // ScalarKind is hashed through the generic F# hasher so the comparer is passed on to
            // it.
            num = Combine(num, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericHashWithComparer(comp, dataType));
            num = Combine(num, displayName == null ? 0 : displayName.GetHashCode());
            return Combine(num, qualifiedName == null ? 0 : qualifiedName.GetHashCode());
        }

        /// <summary>
        /// Parameterless hash that uses the F# generic equality comparer, the same comparer used
        /// for the jog binding.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks fields in declaration order and stops at the first one that differs; a null
        /// argument gives false.
        /// </summary>
        public bool Equals(HmiWritableParamBinding obj, global::System.Collections.IEqualityComparer comp)
        {
            return !(obj is null) && string.Equals(qualifiedName, obj.qualifiedName) && string.Equals(displayName, obj.displayName) && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer(comp, dataType, obj.dataType) && string.Equals(writeReqSymbol, obj.writeReqSymbol) && string.Equals(writeValSymbol, obj.writeValSymbol) && string.Equals(appliedSymbol, obj.appliedSymbol) && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer(comp, minOpt, obj.minOpt) && global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityWithComparer(comp, maxOpt, obj.maxOpt);
        }

        /// <summary>
        /// Returns false for null or for any object of another type, instead of throwing.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            return obj is HmiWritableParamBinding && Equals((HmiWritableParamBinding)obj,comp);
        }

        /// <summary>
        /// Typed equality that uses ScalarKind's own Equals for dataType and F# ER equality for the
        /// two limit options.
        /// </summary>
        public bool Equals(HmiWritableParamBinding obj)
        {
            return !(obj is null) && string.Equals(qualifiedName, obj.qualifiedName) && string.Equals(displayName, obj.displayName) && dataType.Equals(obj.dataType) && string.Equals(writeReqSymbol, obj.writeReqSymbol) && string.Equals(writeValSymbol, obj.writeValSymbol) && string.Equals(appliedSymbol, obj.appliedSymbol) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(minOpt, obj.minOpt) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(maxOpt, obj.maxOpt);
        }

        /// <summary>
        /// Type check before delegating, so null and objects of other types give false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return obj is HmiWritableParamBinding && Equals((HmiWritableParamBinding)obj);
        }
    }
}
