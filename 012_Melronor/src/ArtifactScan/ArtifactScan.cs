/*
 * Defines three immutable record types for artifact scans: a per-scan trace of operand values,
 * written symbols and an optional fault; a prepared scan that pairs a candidate state with its
 * trace; and a single operand read. Each type implements structural equality, ordering and hashing
 * in the F# record style. Comparison and equality check fields in declaration order, while hashing
 * folds the same fields in reverse order through RecordHash. PreparedArtifactScan hands the trace
 * part of its comparison, hash and equality to ArtifactScanTrace. ArtifactOperandRead hands its
 * ordering to ArtifactScanComparers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PlantFeatures;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Melronor.ArtifactScan
{
    /// <summary>
    /// Folds field hashes into a running record hash. Every record here starts from 0 and feeds its
    /// fields last-to-first, so reordering the calls changes every hash value.
    /// </summary>
    internal static class RecordHash
    {
        /// <summary>
        /// Mixes the running hash, shifted left by 6 and arithmetically right by 2, with the field
        /// hash and a fixed constant. Overflow wraps silently in the default unchecked context. For
        /// example, hash 0 and fieldHash 5 give 0 + 0 + 5, plus the constant, which is -1640531522.
        /// The mix is not commutative, so field order matters.
        /// </summary>
        public static int Combine(int hash, int fieldHash)
            => -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));

        /// <summary>
        /// XORs the low and high 32-bit halves. For example, 1 gives 1 ^ 0 = 1, and 4294967296
        /// gives 0 ^ 1 = 1, so those two indices collide. -1 gives -1 ^ -1 = 0.
        /// </summary>
        public static int OfInt64(long value)
            => (int)value ^ (int)(value >> 32);

        /// <summary>
        /// A null string hashes to 0. Otherwise string.GetHashCode is used, which is randomized per
        /// process on .NET Core, so these hashes must not be stored or compared across runs.
        /// </summary>
        public static int OfString(string value)
            => value == null ? 0 : value.GetHashCode();
    }

    /// <summary>
    /// Record of one scan's outcome, keyed by scanIndex, holding integer-keyed operand values, the
    /// list of written symbol names and an optional fault. Its fields are internal rather than
    /// readonly, so code in this assembly can change them after construction, and that would alter
    /// hash and equality results.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ArtifactScanTrace :
        IEquatable<ArtifactScanTrace>, IStructuralEquatable, IComparable<ArtifactScanTrace>, IComparable, IStructuralComparable
    {
        internal long scanIndex;
        internal FSharpMap<int, ScalarValue> operandValuesBefore;
        internal FSharpList<string> writtenSymbols;
        internal FSharpOption<ArtifactScanFault> faultOpt;

        public ArtifactScanTrace(long scanIndex, FSharpMap<int, ScalarValue> operandValuesBefore, FSharpList<string> writtenSymbols, FSharpOption<ArtifactScanFault> faultOpt)
        {
            this.scanIndex = scanIndex;
            this.operandValuesBefore = operandValuesBefore;
            this.writtenSymbols = writtenSymbols;
            this.faultOpt = faultOpt;
        }

        public long ScanIndex => scanIndex;

        public FSharpMap<int, ScalarValue> OperandValuesBefore => operandValuesBefore;

        public FSharpList<string> WrittenSymbols => writtenSymbols;

        public FSharpOption<ArtifactScanFault> FaultOpt => faultOpt;

        /// <summary>
        /// Renders the record with F# "%+A" structured formatting, which includes field names. It
        /// builds a new format object on every call.
        /// </summary>
        public override string ToString()
            => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactScanTrace, string>>(
                new PrintfFormat<FSharpFunc<ArtifactScanTrace, string>, Unit, string, string, ArtifactScanTrace>("%+A")).Invoke(this);

        /// <summary>
        /// A null argument sorts below any instance, so this returns 1.
        /// </summary>
        public int CompareTo(ArtifactScanTrace obj)
        {
            if (obj == null)
                return 1;
            return CompareFields(obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// A non-trace argument throws InvalidCastException. A null argument passes the cast and
        /// returns 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((ArtifactScanTrace)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (ArtifactScanTrace)obj;
            if (other == null)
                return 1;
            return CompareFields(other, comp);
        }

        /// <summary>
        /// Lexicographic order: scanIndex decides first, then the operand map, then the
        /// written-symbol list, then the fault option, which F# orders with None below Some.
        /// </summary>
        private int CompareFields(ArtifactScanTrace other, IComparer comp)
        {
            int result = scanIndex.CompareTo(other.scanIndex);
            if (result != 0)
                return result;
            result = HashCompare.GenericComparisonWithComparerIntrinsic(comp, operandValuesBefore, other.operandValuesBefore);
            if (result != 0)
                return result;
            result = writtenSymbols.CompareTo((object)other.writtenSymbols, comp);
            if (result != 0)
                return result;
            return HashCompare.GenericComparisonWithComparerIntrinsic(comp, faultOpt, other.faultOpt);
        }

        /// <summary>
        /// Hashes the same four fields that equality checks, so traces that are equal under comp
        /// also hash equally.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = RecordHash.Combine(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, faultOpt));
            hash = RecordHash.Combine(hash, writtenSymbols.GetHashCode(comp));
            hash = RecordHash.Combine(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, operandValuesBefore));
            hash = RecordHash.Combine(hash, RecordHash.OfInt64(scanIndex));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Checks scanIndex first, the cheapest test, so most unequal traces are rejected before
        /// any map or list is walked.
        /// </summary>
        public bool Equals(ArtifactScanTrace obj, IEqualityComparer comp)
        {
            if (obj == null)
                return false;
            return scanIndex == obj.scanIndex
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, operandValuesBefore, obj.operandValuesBefore)
                && writtenSymbols.Equals((object)obj.writtenSymbols, comp)
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, faultOpt, obj.faultOpt);
        }

        public bool Equals(object obj, IEqualityComparer comp)
            => obj is ArtifactScanTrace other && Equals(other, comp);

        /// <summary>
        /// Uses F# equivalence-relation equality, under which a floating NaN equals itself. This
        /// keeps equality reflexive, which hash-based collections rely on.
        /// </summary>
        public bool Equals(ArtifactScanTrace obj)
        {
            if (obj == null)
                return false;
            return scanIndex == obj.scanIndex
                && HashCompare.GenericEqualityERIntrinsic(operandValuesBefore, obj.operandValuesBefore)
                && HashCompare.GenericEqualityERIntrinsic(writtenSymbols, obj.writtenSymbols)
                && HashCompare.GenericEqualityERIntrinsic(faultOpt, obj.faultOpt);
        }

        public override bool Equals(object obj) => obj is ArtifactScanTrace other && Equals(other);
    }

    /// <summary>
    /// Pairs a candidate state, a map from symbol name to value, with the trace for the same scan.
    /// Its scanIndex is stored separately from trace.ScanIndex, and nothing here checks that the
    /// two match.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PreparedArtifactScan :
        IEquatable<PreparedArtifactScan>, IStructuralEquatable, IComparable<PreparedArtifactScan>, IComparable, IStructuralComparable
    {
        internal long scanIndex;
        internal FSharpMap<string, ScalarValue> candidateState;
        internal ArtifactScanTrace trace;

        public PreparedArtifactScan(long scanIndex, FSharpMap<string, ScalarValue> candidateState, ArtifactScanTrace trace)
        {
            this.scanIndex = scanIndex;
            this.candidateState = candidateState;
            this.trace = trace;
        }

        public long ScanIndex => scanIndex;

        public FSharpMap<string, ScalarValue> CandidateState => candidateState;

        public ArtifactScanTrace Trace => trace;

        public override string ToString()
            => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PreparedArtifactScan, string>>(
                new PrintfFormat<FSharpFunc<PreparedArtifactScan, string>, Unit, string, string, PreparedArtifactScan>("%+A")).Invoke(this);

        public int CompareTo(PreparedArtifactScan obj)
        {
            if (obj == null)
                return 1;
            return CompareFields(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj) => CompareTo((PreparedArtifactScan)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (PreparedArtifactScan)obj;
            if (other == null)
                return 1;
            return CompareFields(other, comp);
        }

        /// <summary>
        /// Orders by scanIndex, then candidateState, and only then by the trace. The trace's own
        /// comparison therefore decides only when both the index and the state tie.
        /// </summary>
        private int CompareFields(PreparedArtifactScan other, IComparer comp)
        {
            int result = scanIndex.CompareTo(other.scanIndex);
            if (result != 0)
                return result;
            result = HashCompare.GenericComparisonWithComparerIntrinsic(comp, candidateState, other.candidateState);
            if (result != 0)
                return result;
            return trace.CompareTo((object)other.trace, comp);
        }

        /// <summary>
        /// Starts from the trace's full hash, then folds in candidateState and scanIndex, so any
        /// change inside the trace changes this hash too.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = RecordHash.Combine(hash, trace.GetHashCode(comp));
            hash = RecordHash.Combine(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, candidateState));
            hash = RecordHash.Combine(hash, RecordHash.OfInt64(scanIndex));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Compares the trace last and under the same comparer, keeping comparer-based equality
        /// consistent down through the nested record.
        /// </summary>
        public bool Equals(PreparedArtifactScan obj, IEqualityComparer comp)
        {
            if (obj == null)
                return false;
            return scanIndex == obj.scanIndex
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, candidateState, obj.candidateState)
                && trace.Equals(obj.trace, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
            => obj is PreparedArtifactScan other && Equals(other, comp);

        /// <summary>
        /// Uses the comparer-free Equals overloads all the way down, so equivalence-relation
        /// semantics also apply inside the trace.
        /// </summary>
        public bool Equals(PreparedArtifactScan obj)
        {
            if (obj == null)
                return false;
            return scanIndex == obj.scanIndex
                && HashCompare.GenericEqualityERIntrinsic(candidateState, obj.candidateState)
                && trace.Equals(obj.trace);
        }

        public override bool Equals(object obj) => obj is PreparedArtifactScan other && Equals(other);
    }

    /// <summary>
    /// Record of one operand read: a sequence number, an expression root name, a path of integer
    /// indices, the symbol read and its value.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ArtifactOperandRead :
        IEquatable<ArtifactOperandRead>, IStructuralEquatable, IComparable<ArtifactOperandRead>, IComparable, IStructuralComparable
    {
        internal int sequence;
        internal string expressionRoot;
        internal FSharpList<int> expressionPath;
        internal string symbol;
        internal ScalarValue value;

        public ArtifactOperandRead(int sequence, string expressionRoot, FSharpList<int> expressionPath, string symbol, ScalarValue value)
        {
            this.sequence = sequence;
            this.expressionRoot = expressionRoot;
            this.expressionPath = expressionPath;
            this.symbol = symbol;
            this.value = value;
        }

        public int Sequence => sequence;

        public string ExpressionRoot => expressionRoot;

        public FSharpList<int> ExpressionPath => expressionPath;

        public string Symbol => symbol;

        public ScalarValue Value => value;

        public override string ToString()
            => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactOperandRead, string>>(
                new PrintfFormat<FSharpFunc<ArtifactOperandRead, string>, Unit, string, string, ArtifactOperandRead>("%+A")).Invoke(this);

        /// <summary>
        /// Ordering is delegated to ArtifactScanComparers rather than written inline. A null
        /// argument still sorts below this instance.
        /// </summary>
        public int CompareTo(ArtifactOperandRead obj)
        {
            if (obj == null)
                return 1;
            return ArtifactScanComparers.CompareOperandReads(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((ArtifactOperandRead)obj);

        /// <summary>
        /// Same as the typed overload but passes the caller's comparer through. A non-read argument
        /// throws InvalidCastException at the cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (ArtifactOperandRead)obj;
            if (other == null)
                return 1;
            return ArtifactScanComparers.CompareOperandReadsWithComparer(comp, this, other, null);
        }

        /// <summary>
        /// Sequence is an int, so it is folded in directly. Null strings contribute 0 through
        /// OfString.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = RecordHash.Combine(hash, value.GetHashCode(comp));
            hash = RecordHash.Combine(hash, RecordHash.OfString(symbol));
            hash = RecordHash.Combine(hash, expressionPath.GetHashCode(comp));
            hash = RecordHash.Combine(hash, RecordHash.OfString(expressionRoot));
            hash = RecordHash.Combine(hash, sequence);
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// string.Equals is ordinal and treats two nulls as equal, matching OfString's 0 for null.
        /// The list and the value use the supplied comparer.
        /// </summary>
        public bool Equals(ArtifactOperandRead obj, IEqualityComparer comp)
        {
            if (obj == null)
                return false;
            return sequence == obj.sequence
                && string.Equals(expressionRoot, obj.expressionRoot)
                && expressionPath.Equals((object)obj.expressionPath, comp)
                && string.Equals(symbol, obj.symbol)
                && value.Equals((object)obj.value, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
            => obj is ArtifactOperandRead other && Equals(other, comp);

        /// <summary>
        /// Calls value.Equals without a comparer, so ScalarValue's own default equality applies
        /// here.
        /// </summary>
        public bool Equals(ArtifactOperandRead obj)
        {
            if (obj == null)
                return false;
            return sequence == obj.sequence
                && string.Equals(expressionRoot, obj.expressionRoot)
                && HashCompare.GenericEqualityERIntrinsic(expressionPath, obj.expressionPath)
                && string.Equals(symbol, obj.symbol)
                && value.Equals(obj.value);
        }

        public override bool Equals(object obj) => obj is ArtifactOperandRead other && Equals(other);
    }
}
