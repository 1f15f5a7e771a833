/*
 * Holds one imported GRAFCET step as seventeen fields that only the constructor assigns, and gives
 * it structural ordering, equality and hashing over all of them. Read-only properties expose the
 * fields. Ordering walks the fields in declaration order and returns the first non-zero result.
 * Equality checks the same fields in the same order with a short-circuit chain. Hashing folds the
 * fields in reverse order through Mix. Each operation has an overload that passes a supplied
 * IComparer or IEqualityComparer down to options, lists and nested values, and an overload that
 * uses F# default generic comparison or equality.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    /// <summary>Imported GRAFCET step.</summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class GrafcetStep :
        IEquatable<GrafcetStep>,
        IStructuralEquatable,
        IComparable<GrafcetStep>,
        IComparable,
        IStructuralComparable
    {
        /// <summary>
        /// Added in every Mix step, so even all-zero inputs give a non-zero hash: Mix(0, 0) is
        /// -1640531527.
        /// </summary>
        private const int HashSeed = -1640531527;

        /// <summary>
        /// Backing fields are hidden from the debugger view, and the public properties below show
        /// them instead. Fields ending in Opt are F# options, where None marks an absent value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string stepId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string chartId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal GrafcetStepKind kind;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string role;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> ownerWorkIdOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> ownerWorkUidOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> ownerCallIdOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string displayLabel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> quotedComments;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<GrafcetAction> actions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> hmiStateCodeOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> gemmaCodeOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> sourceLineOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Tuple<int, int>> plcStLineSpanOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string aasScdPath;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string internalElementId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PlcopenSfcClass plcopenSfc;

        /// <summary>
        /// Tells the trimmer to keep every field and property of GrafcetStep whenever this
        /// constructor is kept, so reflection-based code such as %A formatting still finds them.
        /// </summary>
        [DynamicDependency(
            DynamicallyAccessedMemberTypes.PublicFields
            | DynamicallyAccessedMemberTypes.NonPublicFields
            | DynamicallyAccessedMemberTypes.PublicProperties
            | DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(GrafcetStep))]
        public GrafcetStep(
            string stepId,
            string chartId,
            GrafcetStepKind kind,
            string role,
            FSharpOption<string> ownerWorkIdOpt,
            FSharpOption<string> ownerWorkUidOpt,
            FSharpOption<string> ownerCallIdOpt,
            string displayLabel,
            FSharpList<string> quotedComments,
            FSharpList<GrafcetAction> actions,
            FSharpOption<int> hmiStateCodeOpt,
            FSharpOption<string> gemmaCodeOpt,
            FSharpOption<int> sourceLineOpt,
            FSharpOption<Tuple<int, int>> plcStLineSpanOpt,
            string aasScdPath,
            string amlInternalElementId,
            PlcopenSfcClass plcopenSfc)
        {
            this.stepId = stepId;
            this.chartId = chartId;
            this.kind = kind;
            this.role = role;
            this.ownerWorkIdOpt = ownerWorkIdOpt;
            this.ownerWorkUidOpt = ownerWorkUidOpt;
            this.ownerCallIdOpt = ownerCallIdOpt;
            this.displayLabel = displayLabel;
            this.quotedComments = quotedComments;
            this.actions = actions;
            this.hmiStateCodeOpt = hmiStateCodeOpt;
            this.gemmaCodeOpt = gemmaCodeOpt;
            this.sourceLineOpt = sourceLineOpt;
            this.plcStLineSpanOpt = plcStLineSpanOpt;
            this.aasScdPath = aasScdPath;
            // The amlInternalElementId argument is stored in internalElementId and read back
            // through AmlInternalElementId.
            this.internalElementId = amlInternalElementId;
            this.plcopenSfc = plcopenSfc;
        }

        public string StepId => stepId;
        public string ChartId => chartId;
        public GrafcetStepKind Kind => kind;
        public string Role => role;
        public FSharpOption<string> OwnerWorkIdOpt => ownerWorkIdOpt;
        public FSharpOption<string> OwnerWorkUidOpt => ownerWorkUidOpt;
        public FSharpOption<string> OwnerCallIdOpt => ownerCallIdOpt;
        public string DisplayLabel => displayLabel;
        public FSharpList<string> QuotedComments => quotedComments;
        public FSharpList<GrafcetAction> Actions => actions;
        public FSharpOption<int> HmiStateCodeOpt => hmiStateCodeOpt;
        public FSharpOption<string> GemmaCodeOpt => gemmaCodeOpt;
        public FSharpOption<int> SourceLineOpt => sourceLineOpt;
        public FSharpOption<Tuple<int, int>> PlcStLineSpanOpt => plcStLineSpanOpt;
        public string AasScdPath => aasScdPath;
        public string AmlInternalElementId => internalElementId;
        public PlcopenSfcClass PlcopenSfc => plcopenSfc;

        public override string ToString()
        {
            // The %+A format renders the record and its nested lists and options as F# structured
            // text. The format object is rebuilt on every call.
            var format = new PrintfFormat<FSharpFunc<GrafcetStep, string>, Unit, string, string, GrafcetStep>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString(format).Invoke(this);
        }

        /// <summary>
        /// The default ordering uses the F# generic comparer, so options, lists and nested values
        /// compare structurally.
        /// </summary>
        public int CompareTo(GrafcetStep obj) => CompareWith(obj, LanguagePrimitives.GenericComparer);

        /// <summary>
        /// A non-null argument of another type makes the cast throw InvalidCastException. A null
        /// argument passes the cast, and CompareWith then sorts this instance after it.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((GrafcetStep)obj);

        public int CompareTo(object obj, IComparer comp) => CompareWith((GrafcetStep)obj, comp);

        /// <summary>
        /// Compares lexicographically: the fields are compared in declaration order and the first
        /// non-zero result wins. Example: two steps with equal stepId "S1" and chartIds "A" and "B"
        /// return a negative value at the chartId check, and no later field is read.
        /// </summary>
        private int CompareWith(GrafcetStep other, IComparer comp)
        {
            // Any instance sorts after null.
            if (other == null)
            {
                return 1;
            }

            int result;
            // CompareOrdinal compares UTF-16 code units without culture rules and ranks a null
            // string before any non-null one.
            if ((result = string.CompareOrdinal(stepId, other.stepId)) != 0) return result;
            if ((result = string.CompareOrdinal(chartId, other.chartId)) != 0) return result;
            if ((result = kind.CompareTo((object)other.kind, comp)) != 0) return result;
            if ((result = string.CompareOrdinal(role, other.role)) != 0) return result;
            if ((result = Compare(comp, ownerWorkIdOpt, other.ownerWorkIdOpt)) != 0) return result;
            if ((result = Compare(comp, ownerWorkUidOpt, other.ownerWorkUidOpt)) != 0) return result;
            if ((result = Compare(comp, ownerCallIdOpt, other.ownerCallIdOpt)) != 0) return result;
            if ((result = string.CompareOrdinal(displayLabel, other.displayLabel)) != 0) return result;
            if ((result = quotedComments.CompareTo((object)other.quotedComments, comp)) != 0) return result;
            if ((result = actions.CompareTo((object)other.actions, comp)) != 0) return result;
            if ((result = Compare(comp, hmiStateCodeOpt, other.hmiStateCodeOpt)) != 0) return result;
            if ((result = Compare(comp, gemmaCodeOpt, other.gemmaCodeOpt)) != 0) return result;
            if ((result = Compare(comp, sourceLineOpt, other.sourceLineOpt)) != 0) return result;
            if ((result = Compare(comp, plcStLineSpanOpt, other.plcStLineSpanOpt)) != 0) return result;
            if ((result = string.CompareOrdinal(aasScdPath, other.aasScdPath)) != 0) return result;
            if ((result = string.CompareOrdinal(internalElementId, other.internalElementId)) != 0) return result;
            // The last field decides only when all sixteen before it are equal, and its result is
            // returned unchanged.
            return plcopenSfc.CompareTo((object)other.plcopenSfc, comp);
        }

        /// <summary>
        /// Compares options and tuples through F# generic comparison with the given comparer, so
        /// None sorts before any Some.
        /// </summary>
        private static int Compare<T>(IComparer comp, T x, T y) =>
            LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);

        /// <summary>
        /// Folds the field hashes from the last declared field to the first, so stepId is mixed in
        /// last. Because Mix shifts the accumulator, the order matters, and swapping the values of
        /// two fields generally changes the hash. Strings use their own GetHashCode and ignore
        /// comp, which matches the ordinal string.Equals used by both Equals overloads.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = Mix(hash, plcopenSfc.GetHashCode(comp));
            hash = Mix(hash, StringHash(internalElementId));
            hash = Mix(hash, StringHash(aasScdPath));
            hash = Mix(hash, Hash(comp, plcStLineSpanOpt));
            hash = Mix(hash, Hash(comp, sourceLineOpt));
            hash = Mix(hash, Hash(comp, gemmaCodeOpt));
            hash = Mix(hash, Hash(comp, hmiStateCodeOpt));
            hash = Mix(hash, actions.GetHashCode(comp));
            hash = Mix(hash, quotedComments.GetHashCode(comp));
            hash = Mix(hash, StringHash(displayLabel));
            hash = Mix(hash, Hash(comp, ownerCallIdOpt));
            hash = Mix(hash, Hash(comp, ownerWorkUidOpt));
            hash = Mix(hash, Hash(comp, ownerWorkIdOpt));
            hash = Mix(hash, StringHash(role));
            hash = Mix(hash, kind.GetHashCode(comp));
            hash = Mix(hash, StringHash(chartId));
            hash = Mix(hash, StringHash(stepId));
            return hash;
        }

        /// <summary>
        /// Hashes with the F# generic equality comparer. It is sealed together with Equals(object),
        /// so the two stay paired.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Each step adds the value to the accumulator shifted left by six and right by two, then
        /// adds HashSeed. The unchecked context lets the sum wrap on overflow instead of throwing.
        /// Example: Mix(0, 5) = -1640531527 + 5 = -1640531522.
        /// </summary>
        private static int Mix(int acc, int value) => unchecked(HashSeed + (value + ((acc << 6) + (acc >> 2))));

        /// <summary>
        /// A null string hashes as 0. string.GetHashCode may differ between processes, so these
        /// hashes are meaningful only within one run.
        /// </summary>
        private static int StringHash(string value) => value == null ? 0 : value.GetHashCode();

        /// <summary>
        /// Hashes options and tuples through F# generic hashing with the given comparer, so equal
        /// contents give equal hashes.
        /// </summary>
        private static int Hash<T>(IEqualityComparer comp, T value) =>
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, value);

        /// <summary>
        /// Checks structural equality under the supplied comparer. Strings compare ordinally with
        /// string.Equals, and kind, options, lists, tuples and plcopenSfc go through comp. The
        /// &amp;&amp; chain stops at the first differing field, in the same field order as
        /// CompareWith.
        /// </summary>
        public bool Equals(GrafcetStep obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            return string.Equals(stepId, obj.stepId)
                && string.Equals(chartId, obj.chartId)
                && kind.Equals((object)obj.kind, comp)
                && string.Equals(role, obj.role)
                && EqualsWith(comp, ownerWorkIdOpt, obj.ownerWorkIdOpt)
                && EqualsWith(comp, ownerWorkUidOpt, obj.ownerWorkUidOpt)
                && EqualsWith(comp, ownerCallIdOpt, obj.ownerCallIdOpt)
                && string.Equals(displayLabel, obj.displayLabel)
                && quotedComments.Equals((object)obj.quotedComments, comp)
                && actions.Equals((object)obj.actions, comp)
                && EqualsWith(comp, hmiStateCodeOpt, obj.hmiStateCodeOpt)
                && EqualsWith(comp, gemmaCodeOpt, obj.gemmaCodeOpt)
                && EqualsWith(comp, sourceLineOpt, obj.sourceLineOpt)
                && EqualsWith(comp, plcStLineSpanOpt, obj.plcStLineSpanOpt)
                && string.Equals(aasScdPath, obj.aasScdPath)
                && string.Equals(internalElementId, obj.internalElementId)
                && plcopenSfc.Equals((object)obj.plcopenSfc, comp);
        }

        /// <summary>
        /// Returns false for null or for any argument that is not a GrafcetStep, instead of
        /// throwing as CompareTo(object) does.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as GrafcetStep;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Checks equality without a comparer. Options, lists and tuples use F#
        /// equivalence-relation equality through EqualsEr, while kind and plcopenSfc use their own
        /// Equals overloads.
        /// </summary>
        public bool Equals(GrafcetStep obj)
        {
            if (obj == null)
            {
                return false;
            }

            return string.Equals(stepId, obj.stepId)
                && string.Equals(chartId, obj.chartId)
                && kind.Equals(obj.kind)
                && string.Equals(role, obj.role)
                && EqualsEr(ownerWorkIdOpt, obj.ownerWorkIdOpt)
                && EqualsEr(ownerWorkUidOpt, obj.ownerWorkUidOpt)
                && EqualsEr(ownerCallIdOpt, obj.ownerCallIdOpt)
                && string.Equals(displayLabel, obj.displayLabel)
                && EqualsEr(quotedComments, obj.quotedComments)
                && EqualsEr(actions, obj.actions)
                && EqualsEr(hmiStateCodeOpt, obj.hmiStateCodeOpt)
                && EqualsEr(gemmaCodeOpt, obj.gemmaCodeOpt)
                && EqualsEr(sourceLineOpt, obj.sourceLineOpt)
                && EqualsEr(plcStLineSpanOpt, obj.plcStLineSpanOpt)
                && string.Equals(aasScdPath, obj.aasScdPath)
                && string.Equals(internalElementId, obj.internalElementId)
                && plcopenSfc.Equals(obj.plcopenSfc);
        }

        /// <summary>
        /// Overrides object equality so that collections and dictionaries match steps by content
        /// rather than by reference.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var other = obj as GrafcetStep;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// Delegates to F# generic equality with the supplied comparer, so nested options and
        /// tuples are compared element by element.
        /// </summary>
        private static bool EqualsWith<T>(IEqualityComparer comp, T x, T y) =>
            LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, x, y);

        /// <summary>
        /// Delegates to F# equivalence-relation equality, which needs no comparer and compares
        /// nested values structurally.
        /// </summary>
        private static bool EqualsEr<T>(T x, T y) =>
            LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x, y);
    }
}
