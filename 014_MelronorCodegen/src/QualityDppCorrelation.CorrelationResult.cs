/*
 * Defines record-style data types for a correlation result: a per-product passport record that
 * carries identifiers, a conformity status, a hold flag, and lists of reason codes, suspect work
 * IDs, steps, inspections and child links, plus a result record that gathers names, thresholds,
 * counts, a ranking list and the passport list. Each record stores its values in internal fields
 * set by a constructor and exposes them through getter-only properties. Ordering compares fields
 * in declaration order, using ordinal comparison for strings, and hands the later fields to shared
 * helpers in the partial class QualityDppCorrelation. Equality and hashing also run across the
 * fields, so instances can act as keys in sets and dictionaries.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Melronor.Codegen
{
    public static partial class QualityDppCorrelation
    {
        /// <summary>
        /// Holds one traced product passport as an F# record with 17 positional fields, numbered 0
        /// to 16 by the CompilationMapping attributes on the properties. Equality, hashing and
        /// ordering all look at field contents rather than reference identity. The list fields are
        /// FSharpList values, so an empty list is a real value, while a null list would reach the
        /// hash code unchecked.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class TracedProductPassport : global::System.IEquatable<global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Compared first in both CompareTo overloads, so the product key is the primary sort
            /// key.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string productKeyValue;
            /// <summary>
            /// Second sort key, checked only when product keys are equal under ordinal comparison.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string passportIdValue;
            /// <summary>
            /// Compared with CompareTo(object, IComparer) rather than string ordinal comparison, so
            /// its order comes from the JoinMode type's own structural comparison.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Melronor.Codegen.QualityDppCorrelation.JoinMode joinModeValue;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string tokenIdValue;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string regimeValue;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string lotIdValue;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string carrierIdValue;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string timeBucketValue;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Core.FSharpOption<int> cycleIndexValue;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string conformityStatusValue;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal bool qualityHoldFlag;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpList<string> holdReasonList;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal double minOmegaValue;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpList<string> suspectWorkList;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep> stepList;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome> inspectionList;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink> childComponentList;

            /// <summary>
            /// Each getter below returns its backing field unchanged. None of them has a setter, so
            /// values come only from the constructor or from internal code that writes the fields
            /// directly.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public string ProductKey
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.productKeyValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public string PassportId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.passportIdValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public global::Melronor.Codegen.QualityDppCorrelation.JoinMode JoinMode
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.joinModeValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public string TokenId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.tokenIdValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public string Regime
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.regimeValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
            public string LotId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.lotIdValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
            public string CarrierId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.carrierIdValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
            public string TimeBucket
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.timeBucketValue; }
            }

            /// <summary>
            /// Exposes the option as is, so callers must handle None themselves.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
            public global::Microsoft.FSharp.Core.FSharpOption<int> CycleIndexOpt
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.cycleIndexValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
            public string ConformityStatus
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.conformityStatusValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
            public bool QualityHoldRequired
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.qualityHoldFlag; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
            public global::Microsoft.FSharp.Collections.FSharpList<string> HoldReasonCodes
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.holdReasonList; }
            }

            /// <summary>
            /// Returns the stored double unchanged, with no range check in this type.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
            public double MinSoftOmegaIntegrity
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.minOmegaValue; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
            public global::Microsoft.FSharp.Collections.FSharpList<string> SuspectWorkIds
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.suspectWorkList; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
            public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep> Steps
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.stepList; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
            public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome> Inspections
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.inspectionList; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
            public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink> ChildComponents
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.childComponentList; }
            }

            /// <summary>
            /// DynamicDependency keeps every public and non-public field and property of this type
            /// when the code is trimmed, so reflection-based consumers can still reach them. The
            /// constructor copies each argument into its field with no validation, so null strings
            /// or lists are stored as given.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport))]
            public TracedProductPassport(string productKey, string passportId, global::Melronor.Codegen.QualityDppCorrelation.JoinMode joinMode, string tokenId, string regime, string lotId, string carrierId, string timeBucket, global::Microsoft.FSharp.Core.FSharpOption<int> cycleIndexOpt, string conformityStatus, bool qualityHoldRequired, global::Microsoft.FSharp.Collections.FSharpList<string> holdReasonCodes, double minSoftOmegaIntegrity, global::Microsoft.FSharp.Collections.FSharpList<string> suspectWorkIds, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep> steps, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome> inspections, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink> childComponents)
            {
                // Fields are assigned in the same order as the record field numbers 0 to 16, which
                // is also the order CompareTo and Equals walk through.
                this.productKeyValue = productKey;
                this.passportIdValue = passportId;
                this.joinModeValue = joinMode;
                this.tokenIdValue = tokenId;
                this.regimeValue = regime;
                this.lotIdValue = lotId;
                this.carrierIdValue = carrierId;
                this.timeBucketValue = timeBucket;
                this.cycleIndexValue = cycleIndexOpt;
                this.conformityStatusValue = conformityStatus;
                this.qualityHoldFlag = qualityHoldRequired;
                this.holdReasonList = holdReasonCodes;
                this.minOmegaValue = minSoftOmegaIntegrity;
                this.suspectWorkList = suspectWorkIds;
                this.stepList = steps;
                this.inspectionList = inspections;
                this.childComponentList = childComponents;
            }

            /// <summary>
            /// Formats the whole record with F#'s structured %+A printing, so the output lists the
            /// field values, including nested lists. Use it for diagnostics only, as it can get
            /// long for passports with many steps.
            /// </summary>
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport, string>, Unit, string, string, global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders passports lexicographically by field. It returns at the first field that
            /// differs, and deeper fields matter only when every earlier one is equal. For example,
            /// product keys "A1" and "A2" decide the result at once as negative, while equal
            /// product keys with passport IDs "P9" and "P10" give a positive result, because
            /// ordinal comparison sees '9' after '1'.
            /// </summary>
            public int CompareTo(global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport obj)
            {
                // A null receiver sorts before any non-null argument and equals a null argument.
                if (this == null)
                {
                    return obj != null ? -1 : 0;
                }

                // Any non-null passport sorts after a null argument.
                if (obj == null)
                {
                    return 1;
                }

                // CompareOrdinal compares UTF-16 code units, with no culture or case folding, so
                // "a" sorts after "Z".
                int num = string.CompareOrdinal(this.productKeyValue, obj.productKeyValue);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }

                // The F# generic comparer is taken here because the JoinMode comparison below
                // needs an IComparer argument.
                global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int num2 = string.CompareOrdinal(this.passportIdValue, obj.passportIdValue);
                if (num2 < 0)
                {
                    return num2;
                }
                else if (num2 > 0)
                {
                    return num2;
                }

                // Delegates to the structural comparison of JoinMode, using the generic comparer
                // fetched above.
                int num3 = this.joinModeValue.CompareTo((object)obj.joinModeValue, genericComparer);
                if (num3 < 0)
                {
                    return num3;
                }
                else if (num3 > 0)
                {
                    return num3;
                }

                int num4 = string.CompareOrdinal(this.tokenIdValue, obj.tokenIdValue);
                if (num4 < 0)
                {
                    return num4;
                }
                else if (num4 > 0)
                {
                    return num4;
                }

                int num5 = string.CompareOrdinal(this.regimeValue, obj.regimeValue);
                if (num5 < 0)
                {
                    return num5;
                }
                else if (num5 > 0)
                {
                    return num5;
                }

                // Only a negative lot result returns here. Zero or positive values are passed on
                // as num6 to ComparePassportTail, which produces the final result from the
                // remaining fields.
                int num6 = string.CompareOrdinal(this.lotIdValue, obj.lotIdValue);
                if (num6 < 0)
                {
                    return num6;
                }

                // ComparePassportTail receives both records and the lot comparison result, and its
                // return value becomes the result of this CompareTo.
                return global::Melronor.Codegen.QualityDppCorrelation.ComparePassportTail(this, obj, num6, null);
            }

            /// <summary>
            /// A non-null argument of another type throws InvalidCastException at the cast. A null
            /// argument casts to null and sorts this instance after it.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport)obj);
            }

            /// <summary>
            /// Structural comparison with a caller-supplied comparer. It follows the same field
            /// order as CompareTo(TracedProductPassport) up to Regime, then passes the comparer and
            /// both records to ComparePassportTailWith for the rest. Only the JoinMode step and the
            /// tail use comp, while strings still compare ordinally.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                // The cast runs before the null checks, so a wrong-typed argument throws
                // InvalidCastException rather than returning a result.
                global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport tracedProductPassport = (global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport)obj;

                // Null handling matches the typed overload: null with null is 0, and null with
                // non-null is -1.
                if (this == null)
                {
                    return (obj is null) ? 0 : -1;
                }

                if (obj is null)
                {
                    return 1;
                }

                int num = string.CompareOrdinal(this.productKeyValue, tracedProductPassport.productKeyValue);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }

                int num2 = string.CompareOrdinal(this.passportIdValue, tracedProductPassport.passportIdValue);
                if (num2 < 0)
                {
                    return num2;
                }
                else if (num2 > 0)
                {
                    return num2;
                }

                // The supplied comparer, not the F# generic one, decides the JoinMode order here.
                int num3 = this.joinModeValue.CompareTo((object)tracedProductPassport.joinModeValue, comp);
                if (num3 < 0)
                {
                    return num3;
                }
                else if (num3 > 0)
                {
                    return num3;
                }

                int num4 = string.CompareOrdinal(this.tokenIdValue, tracedProductPassport.tokenIdValue);
                if (num4 < 0)
                {
                    return num4;
                }
                else if (num4 > 0)
                {
                    return num4;
                }

                int num5 = string.CompareOrdinal(this.regimeValue, tracedProductPassport.regimeValue);
                if (num5 < 0)
                {
                    return num5;
                }
                else if (num5 > 0)
                {
                    return num5;
                }

                // Fields after Regime are compared inside ComparePassportTailWith, which receives
                // comp so that nested values use the same comparer.
                return global::Melronor.Codegen.QualityDppCorrelation.ComparePassportTailWith(comp, this, tracedProductPassport, null);
            }

            /// <summary>
            /// Builds a hash by folding every field into num, starting from zero. Each step adds a
            /// fixed constant, the field's hash, and the previous value shifted left by 6 plus
            /// shifted right by 2. Fields are folded from the last field (ChildComponents) back to
            /// the first (ProductKey), so reordering these lines changes every hash value.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    // On the first step num is 0, so both shift terms are 0 and num becomes the
                    // constant plus the child list's hash. If num were 4, the mix term would be (4
                    // << 6) + (4 >> 2) = 256 + 1 = 257. Arithmetic wraps on overflow, since no
                    // checked context is used.
                    num = -1640531527 + (this.childComponentList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (this.inspectionList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (this.stepList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (this.suspectWorkList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    // The double goes through the F# comparer-aware hash, so it hashes
                    // consistently with how comp treats doubles in equality.
                    num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.minOmegaValue) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (this.holdReasonList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    // true contributes 1 and false contributes 0 before mixing.
                    num = -1640531527 + ((this.qualityHoldFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
                    // Strings use their own GetHashCode, not comp, and a null string contributes
                    // 0.
                    num = -1640531527 + ((this.conformityStatusValue != null) ? this.conformityStatusValue.GetHashCode() : 0) + (((num << 6) + (num >> 2)));
                    // The option goes through the generic hash, so None and Some values are
                    // handled by the F# helper.
                    num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, this.cycleIndexValue) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.timeBucketValue != null) ? this.timeBucketValue.GetHashCode() : 0) + (((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.carrierIdValue != null) ? this.carrierIdValue.GetHashCode() : 0) + (((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.lotIdValue != null) ? this.lotIdValue.GetHashCode() : 0) + (((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.regimeValue != null) ? this.regimeValue.GetHashCode() : 0) + (((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.tokenIdValue != null) ? this.tokenIdValue.GetHashCode() : 0) + (((num << 6) + (num >> 2)));
                    // JoinMode is hashed with comp, in line with its comparer-based equality.
                    num = -1640531527 + (this.joinModeValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.passportIdValue != null) ? this.passportIdValue.GetHashCode() : 0) + (((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.productKeyValue != null) ? this.productKeyValue.GetHashCode() : 0) + (((num << 6) + (num >> 2)));
                    return num;
                }

                // Reached only when the receiver is null.
                return 0;
            }

            /// <summary>
            /// Uses the F# generic equality comparer, so the default hash follows the same rules as
            /// the structural hash above.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality under a caller-supplied comparer. It requires every field up to
            /// ConformityStatus to match and then defers the rest to PassportTailEqualsWith.
            /// Strings use ordinal string.Equals, and only JoinMode, the cycle option and the tail
            /// helper receive comp. The first mismatch returns false without checking later fields.
            /// </summary>
            public bool Equals(TracedProductPassport obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.productKeyValue, obj.productKeyValue))
                        {
                            if (string.Equals(this.passportIdValue, obj.passportIdValue))
                            {
                                // JoinMode equality goes through comp, so a custom comparer can
                                // change whether two modes count as equal.
                                if (this.joinModeValue.Equals(obj.joinModeValue, comp))
                                {
                                    if (string.Equals(this.tokenIdValue, obj.tokenIdValue))
                                    {
                                        if (string.Equals(this.regimeValue, obj.regimeValue))
                                        {
                                            if (string.Equals(this.lotIdValue, obj.lotIdValue))
                                            {
                                                if (string.Equals(this.carrierIdValue, obj.carrierIdValue))
                                                {
                                                    if (string.Equals(this.timeBucketValue, obj.timeBucketValue))
                                                    {
                                                        // Option equality with comp: None equals None, and
                                                        // Some values are compared by comp.
                                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, this.cycleIndexValue, obj.cycleIndexValue))
                                                        {
                                                            // ConformityStatus is checked here before the tail
                                                            // helper is called, which differs from the
                                                            // one-argument Equals below.
                                                            if (string.Equals(this.conformityStatusValue, obj.conformityStatusValue))
                                                            {
                                                                // The remaining fields, starting after
                                                                // ConformityStatus, are compared by
                                                                // PassportTailEqualsWith, which receives comp.
                                                                return global::Melronor.Codegen.QualityDppCorrelation.PassportTailEqualsWith(this, obj, comp, null);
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
                        return false;
                    }
                    return false;
                }
                // A null receiver counts as equal only to a null argument.
                return obj == null;
            }

            /// <summary>
            /// Untyped overload: the as-cast turns a null or wrong-typed argument into null, which
            /// returns false instead of throwing.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport obj2 = this;
                global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport obj3 = obj as global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport;
                if (obj3 != null)
                {
                    // Forwards to the typed comparer-aware overload, so the rules above apply.
                    return obj2.Equals(obj3, comp);
                }

                return false;
            }

            /// <summary>
            /// Default equality, using F#'s ER (equivalence-relation) semantics for the option
            /// field. The field checks stop at CycleIndexOpt and hand both records to
            /// PassportTailEquals for the rest. Order and short-circuiting match the comparer
            /// overload.
            /// </summary>
            public bool Equals(TracedProductPassport obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.productKeyValue, obj.productKeyValue))
                        {
                            if (string.Equals(this.passportIdValue, obj.passportIdValue))
                            {
                                if (this.joinModeValue.Equals(obj.joinModeValue))
                                {
                                    if (string.Equals(this.tokenIdValue, obj.tokenIdValue))
                                    {
                                        if (string.Equals(this.regimeValue, obj.regimeValue))
                                        {
                                            if (string.Equals(this.lotIdValue, obj.lotIdValue))
                                            {
                                                if (string.Equals(this.carrierIdValue, obj.carrierIdValue))
                                                {
                                                    if (string.Equals(this.timeBucketValue, obj.timeBucketValue))
                                                    {
                                                        // ER equality treats two NaN values inside nested
                                                        // data as equal, so the relation stays reflexive for
                                                        // keys.
                                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(this.cycleIndexValue, obj.cycleIndexValue))
                                                        {
                                                            // PassportTailEquals decides equality of the fields
                                                            // after CycleIndexOpt without a comparer argument.
                                                            return global::Melronor.Codegen.QualityDppCorrelation.PassportTailEquals(this, obj, null);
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
                    return false;
                }
                // Null receiver case, the same as in the comparer overload.
                return obj == null;
            }

            /// <summary>
            /// The as-cast maps a null or wrong-typed argument to null, and the typed Equals then
            /// returns false because the receiver is not null.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                return this.Equals(obj as global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport);
            }
        }

        public sealed partial class CulpritWorkRank : global::System.IEquatable<global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Equality for a ranking entry: RankNumber is checked first as a quick rejection, then
            /// CulpritWorkRankFieldsEqual decides the remaining fields. For example, entries with
            /// ranks 1 and 2 are unequal at once, without reading any other field.
            /// </summary>
            public bool Equals(global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // Different rank numbers settle the result before the helper is called.
                        if (this.RankNumber != obj.RankNumber)
                        {
                            return false;
                        }

                        // Reached only when both ranks match, and the helper's result becomes the
                        // answer.
                        return global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRankFieldsEqual(this, obj, null);
                    }

                    return false;
                }

                // A null receiver equals only a null argument.
                return obj == null;
            }

            /// <summary>
            /// Untyped equality: a null or wrong-typed argument becomes null through the as-cast
            /// and compares as unequal.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                return this.Equals(obj as global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank);
            }
        }

        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class DppCorrelationResult : global::System.IEquatable<global::Melronor.Codegen.QualityDppCorrelation.DppCorrelationResult>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.QualityDppCorrelation.DppCorrelationResult>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Backing fields of the result record, numbered by the field indices on their
            /// properties. ProjectName2 through SourceSha2 are read by the getters below, and none
            /// of these fields is validated.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string ProjectName2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string LanguageVersion2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string SourceHash2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string SourceSha2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string BuildCommit2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal string EvidenceClass2;
            /// <summary>
            /// Join mode stored for the whole result, separate from the JoinMode kept on each
            /// passport.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Melronor.Codegen.QualityDppCorrelation.JoinMode JoinMode2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Melronor.Codegen.QualityDppCorrelation.RvelteriaMode RvelteriaMode2;
            /// <summary>
            /// Option: None means no gauge work ID is set.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Core.FSharpOption<string> GaugeWorkIdOpt2;
            /// <summary>
            /// Doubles stored as given, with no range check in this type.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal double DriftThreshold2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal double PreFaultRatio2;
            /// <summary>
            /// Integer counts kept as separate fields. Nothing here enforces that they agree with
            /// the lengths of the lists below.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal int TotalProducts2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal int NgProductCount2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal int SpcWarnProductCount2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal int SuspectHoldCount2;
            /// <summary>
            /// Ranking entries whose equality is shown above, ordered as the list was built.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank> CulpritRanking2;
            /// <summary>
            /// The per-product passport records, stored as a single F# list.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.QualityDppCorrelation.TracedProductPassport> Passports2;

            /// <summary>
            /// Getter-only properties that return the backing fields unchanged, with the record
            /// field index on each one.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public string ProjectName
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.ProjectName2; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public string LanguageVersion
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.LanguageVersion2; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public string SourceHash
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.SourceHash2; }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public string SourceSha
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get { return this.SourceSha2; }
            }
        }
    }
}
