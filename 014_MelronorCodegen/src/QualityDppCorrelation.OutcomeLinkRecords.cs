/*
 * Holds three immutable F# record types used by QualityDppCorrelation: an SPC inspection outcome,
 * a parent-to-child component join link, and an evaluated genealogy step with timing and entropy
 * figures. Each constructor copies its arguments into internal fields, and read-only properties
 * return those fields unchanged. CompilationMapping indices give each property its place in the
 * record. QualitySpcOutcome orders and equates values on inspectionId first and hands the
 * remaining fields to CompareOutcomeRest, HashOutcome and the equality helpers. ComponentJoinLink
 * does all its work inline over four strings, compared ordinally in the order parent, child, role,
 * join work id, and its Equals and GetHashCode read the same fields, so equal links hash alike.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class QualityDppCorrelation
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class QualitySpcOutcome : IEquatable<QualityDppCorrelation.QualitySpcOutcome>, IStructuralEquatable, IComparable<QualityDppCorrelation.QualitySpcOutcome>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Index 17 is this property's zero-based position among the record fields. It matches
            /// defectCode as the eighteenth constructor parameter, and F# reflection orders record
            /// fields by this index.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
            public string DefectCode
            {
                // DebuggerNonUserCode lets the debugger step over this getter instead of into it,
                // which applies to every getter in this document that carries it.
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    // Returns the reference given to the constructor, so a null defect code comes
                    // back as null.
                    return defectCode;
                }
            }

            /// <summary>
            /// Index 18 is the last of the nineteen record positions, matching evidenceUri as the
            /// final constructor argument.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
            public string EvidenceUri
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    // There is no setter, so the evidence URI is fixed once the constructor has
                    // run. The string is stored as given and is not parsed or checked as a URI.
                    return evidenceUri;
                }
            }

            /// <summary>
            /// DynamicDependency keeps every public and non-public field and property of
            /// QualitySpcOutcome when this constructor survives trimming. Reflection-based
            /// formatting, such as the %+A in ToString, therefore still finds the record's members.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome))]
            public QualitySpcOutcome(string inspectionId, FSharpOption<int> cycleOpt, FSharpOption<string> tokenIdOpt, FSharpOption<string> carrierIdOpt, FSharpOption<string> lotIdOpt, FSharpOption<string> timeBucketOpt, string regime, string characteristicName, string inspectionStage, string verdict, FSharpOption<double> measuredValueOpt, FSharpOption<double> targetValueOpt, FSharpOption<double> lowerSpecLimitOpt, FSharpOption<double> upperSpecLimitOpt, FSharpOption<double> spcZScoreOpt, FSharpOption<double> spcCpkOpt, string spcRuleViolation, string defectCode, string evidenceUri)
            {
                // Arguments are stored as given, with no null or range checks. Optional values
                // arrive as FSharpOption, where None is represented by null at run time.
                this.inspectionId = inspectionId;
                // The cycle option is stored in cycleOpt, which equality compares directly after
                // inspectionId.
                this.cycleOpt = cycleOpt;
                // The token, carrier, lot and time-bucket values are options, so an absent
                // identifier (None) stays distinct from Some of an empty string.
                this.tokenIdOpt = tokenIdOpt;
                this.carrierIdOpt = carrierIdOpt;
                this.lotIdOpt = lotIdOpt;
                this.timeBucketOpt = timeBucketOpt;
                // regime, characteristicName, inspectionStage and verdict are plain strings rather
                // than options, so apart from null they have no separate "absent" state.
                this.regime = regime;
                this.characteristicName = characteristicName;
                this.inspectionStage = inspectionStage;
                this.verdict = verdict;
                // The constructor accepts any measured value and any pair of limits, including a
                // lower limit above the upper one, and keeps each as its own option.
                this.measuredValueOpt = measuredValueOpt;
                this.targetValueOpt = targetValueOpt;
                this.lowerSpecLimitOpt = lowerSpecLimitOpt;
                this.upperSpecLimitOpt = upperSpecLimitOpt;
                // spcZScoreOpt and spcCpkOpt are stored as supplied; the constructor does not
                // derive them from the measured value or the limits.
                this.spcZScoreOpt = spcZScoreOpt;
                this.spcCpkOpt = spcCpkOpt;
                this.spcRuleViolation = spcRuleViolation;
                this.defectCode = defectCode;
                this.evidenceUri = evidenceUri;
            }

            public override string ToString()
            {
                // Builds a new PrintfFormat with the %+A pattern on every call and applies it to
                // this record, giving F# structured text that lists the fields by name.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<QualityDppCorrelation.QualitySpcOutcome, string>>(new PrintfFormat<FSharpFunc<QualityDppCorrelation.QualitySpcOutcome, string>, Unit, string, string, QualityDppCorrelation.QualitySpcOutcome>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Comparison starts with the ordinal order of inspectionId. A negative result returns
            /// at once; every other result, including ties, is passed on with num to CompareOutcomeRest.
            /// </summary>
            public int CompareTo(QualityDppCorrelation.QualitySpcOutcome obj)
            {
                if (this == null)
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
                // A null argument sorts before any non-null outcome, so a non-null instance
                // compared with null returns 1.
                if (obj != null)
                {
                    int num;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // CompareOrdinal compares UTF-16 code units one by one. For example, "INS-10"
                    // against "INS-2" differs first at '1' versus '2', so the result is negative
                    // and "INS-10" sorts before "INS-2".
                    num = string.CompareOrdinal(inspectionId, obj.inspectionId);
                    if (num < 0)
                    {
                        return num;
                    }
                    return CompareOutcomeRest(this, obj, num, null);
                }
                return 1;
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException for any argument that is not a
                // QualitySpcOutcome. A null argument casts to null and therefore returns 1.
                return CompareTo((QualityDppCorrelation.QualitySpcOutcome)obj);
            }

            /// <summary>
            /// The comparer is passed on to CompareOutcomeRestWithComparer for the remaining fields. A non-matching object
            /// type throws InvalidCastException at the first cast.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                QualityDppCorrelation.QualitySpcOutcome qualitySpcOutcome = (QualityDppCorrelation.QualitySpcOutcome)obj;
                if (this == null)
                {
                    if ((QualityDppCorrelation.QualitySpcOutcome)obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
                if ((QualityDppCorrelation.QualitySpcOutcome)obj != null)
                {
                    // inspectionId is compared with the same ordinal rule as in the generic
                    // overload, and the comparer does not take part here; it only reaches
                    // CompareOutcomeRestWithComparer.
                    int num = string.CompareOrdinal(inspectionId, qualitySpcOutcome.inspectionId);
                    if (num < 0)
                    {
                        return num;
                    }
                    return CompareOutcomeRestWithComparer(comp, this, qualitySpcOutcome, num, null);
                }
                return 1;
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    // The comparer is forwarded to HashOutcome, which produces the hash. For
                    // hashing to work, outcomes that Equals(obj, comp) treats as equal must get
                    // the same value here.
                    return HashOutcome(comp, this, null);
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                // Passes F#'s GenericEqualityComparer, so this hash equals GetHashCode(comp)
                // whenever comp is that same comparer.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Two outcomes are equal only if inspectionId matches ordinally and cycleOpt matches under
            /// the supplied comparer; only then does EqualsOutcomeRestWithComparer get a say. Checks run cheapest first.
            /// </summary>
            public bool Equals(QualityDppCorrelation.QualitySpcOutcome obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // The static string.Equals is ordinal and treats two null inspection ids
                        // as equal, which matches CompareOrdinal returning 0 for them.
                        if (string.Equals(inspectionId, obj.inspectionId))
                        {
                            // The cycle options are compared structurally: two None values match,
                            // and Some 3 matches only Some 3.
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, cycleOpt, obj.cycleOpt))
                            {
                                return EqualsOutcomeRestWithComparer(this, obj, comp, null);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                QualityDppCorrelation.QualitySpcOutcome qualitySpcOutcome = this;
                // The as cast gives null for a null or differently typed argument, so this
                // overload returns false where CompareTo(object, IComparer) would throw.
                QualityDppCorrelation.QualitySpcOutcome qualitySpcOutcome2 = obj as QualityDppCorrelation.QualitySpcOutcome;
                if (qualitySpcOutcome2 != null)
                {
                    return qualitySpcOutcome.Equals(qualitySpcOutcome2, comp);
                }
                return false;
            }

            /// <summary>
            /// The single-argument overload defers to AreSpcOutcomesEqual without a caller-supplied comparer, so it
            /// can disagree with Equals(obj, comp) only if AreSpcOutcomesEqual and EqualsOutcomeRestWithComparer differ.
            /// </summary>
            public bool Equals(QualityDppCorrelation.QualitySpcOutcome obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // Unlike Equals(obj, comp), this overload checks no field itself.
                        // AreSpcOutcomesEqual receives both records and a null third argument and
                        // gives the whole answer.
                        return AreSpcOutcomesEqual(this, obj, null);
                    }
                    return false;
                }
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                // A null argument, or one of another type, yields false rather than an exception.
                QualityDppCorrelation.QualitySpcOutcome qualitySpcOutcome = obj as QualityDppCorrelation.QualitySpcOutcome;
                if (qualitySpcOutcome != null)
                {
                    return Equals(qualitySpcOutcome);
                }
                return false;
            }
        }

        /// <summary>
        /// Serializable marks the type for runtime serialization; the four string fields below are
        /// its whole state.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class ComponentJoinLink : IEquatable<QualityDppCorrelation.ComponentJoinLink>, IStructuralEquatable, IComparable<QualityDppCorrelation.ComponentJoinLink>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The four backing fields are hidden in the debugger's variable view; their values
            /// show through the matching public properties.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string parentTokenId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string childTokenId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string componentRole;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string joinWorkId;

            /// <summary>
            /// Indices 0 to 3 follow the constructor parameter order, which is also the order in
            /// which CompareTo, Equals and the hash read the fields.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public string ParentTokenId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return parentTokenId;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public string ChildTokenId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return childTokenId;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public string ComponentRole
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return componentRole;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public string JoinWorkId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return joinWorkId;
                }
            }

            /// <summary>
            /// Applies the same trimming guard as QualitySpcOutcome's constructor, here to
            /// ComponentJoinLink's fields and properties.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink))]
            public ComponentJoinLink(string parentTokenId, string childTokenId, string componentRole, string joinWorkId)
            {
                // Any of the four strings may be null. Ordinal comparison, static string.Equals
                // and the null branches in GetHashCode all accept null fields.
                this.parentTokenId = parentTokenId;
                this.childTokenId = childTokenId;
                this.componentRole = componentRole;
                this.joinWorkId = joinWorkId;
            }

            public override string ToString()
            {
                // Formats the link as F# structured text through a PrintfFormat built fresh for
                // each call.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<QualityDppCorrelation.ComponentJoinLink, string>>(new PrintfFormat<FSharpFunc<QualityDppCorrelation.ComponentJoinLink, string>, Unit, string, string, QualityDppCorrelation.ComponentJoinLink>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders links lexicographically by parentTokenId, then childTokenId, then
            /// componentRole, then joinWorkId, stopping at the first field that differs.
            /// </summary>
            public int CompareTo(QualityDppCorrelation.ComponentJoinLink obj)
            {
                if (this == null)
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
                if (obj != null)
                {
                    int num;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // CompareOrdinal ranks null below any non-null string. For example, with equal
                    // parents, a child "C10" against "C2" differs at '1' versus '2' and sorts
                    // first, and a link with a null parent sorts before every link that has one.
                    num = string.CompareOrdinal(parentTokenId, obj.parentTokenId);
                    if (num < 0)
                    {
                        return num;
                    }
                    // Both sign branches return the value unchanged, so callers get whatever
                    // magnitude CompareOrdinal produced, not a value normalized to -1 or 1. Only
                    // the sign should be relied on.
                    if (num > 0)
                    {
                        return num;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = string.CompareOrdinal(childTokenId, obj.childTokenId);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num3 = string.CompareOrdinal(componentRole, obj.componentRole);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    // The last field's result is returned directly, so 0 here means all four
                    // fields matched ordinally. That is exactly when Equals returns true.
                    return string.CompareOrdinal(joinWorkId, obj.joinWorkId);
                }
                return 1;
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException for a different type; a null argument
                // returns 1.
                return CompareTo((QualityDppCorrelation.ComponentJoinLink)obj);
            }

            /// <summary>
            /// Orders by the same four ordinal string comparisons as CompareTo(ComponentJoinLink);
            /// the comp argument is not read.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                QualityDppCorrelation.ComponentJoinLink componentJoinLink = (QualityDppCorrelation.ComponentJoinLink)obj;
                if (this == null)
                {
                    if ((QualityDppCorrelation.ComponentJoinLink)obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
                if ((QualityDppCorrelation.ComponentJoinLink)obj != null)
                {
                    int num = string.CompareOrdinal(parentTokenId, componentJoinLink.parentTokenId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(childTokenId, componentJoinLink.childTokenId);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    int num3 = string.CompareOrdinal(componentRole, componentJoinLink.componentRole);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    return string.CompareOrdinal(joinWorkId, componentJoinLink.joinWorkId);
                }
                return 1;
            }

            /// <summary>
            /// Folds the four field hashes in reverse declaration order, joinWorkId first and
            /// parentTokenId last. Each step computes C + (h + ((acc &lt;&lt; 6) + (acc &gt;&gt;
            /// 2))), where C is the fixed constant and acc is the previous result. A null field
            /// contributes h = 0, and field hashes come from each string's own GetHashCode, not
            /// from comp.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    int num2 = -1640531527;
                    object obj = joinWorkId;
                    int num3;
                    if (obj == null)
                    {
                        num3 = 0;
                    }
                    else
                    {
                        object obj2 = obj;
                        num3 = obj2.GetHashCode();
                    }
                    // Because acc starts at 0, the first step reduces to C + h(joinWorkId). When
                    // joinWorkId is null, the first step yields just C.
                    num = num2 + (num3 + ((num << 6) + (num >> 2)));
                    int num4 = -1640531527;
                    obj = componentRole;
                    int num5;
                    if (obj == null)
                    {
                        num5 = 0;
                    }
                    else
                    {
                        object obj2 = obj;
                        num5 = obj2.GetHashCode();
                    }
                    // Shifting the running value before adding makes the result depend on which
                    // field holds which string, so swapping two field values normally changes the
                    // hash.
                    num = num4 + (num5 + ((num << 6) + (num >> 2)));
                    int num6 = -1640531527;
                    object obj3 = childTokenId;
                    int num7;
                    if (obj3 == null)
                    {
                        num7 = 0;
                    }
                    else
                    {
                        object obj2 = obj3;
                        num7 = obj2.GetHashCode();
                    }
                    num = num6 + (num7 + ((num << 6) + (num >> 2)));
                    int num8 = -1640531527;
                    obj3 = parentTokenId;
                    int num9;
                    if (obj3 == null)
                    {
                        num9 = 0;
                    }
                    else
                    {
                        object obj2 = obj3;
                        num9 = obj2.GetHashCode();
                    }
                    // Additions wrap on overflow in the default unchecked context rather than
                    // throwing. On modern .NET, string hashes are randomized per process, so this
                    // value must not be stored or compared across runs.
                    return num8 + (num9 + ((num << 6) + (num >> 2)));
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                // Returns the same value as GetHashCode(comp) for any comp, since the fold above
                // never reads the comparer.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Tests the fields in CompareTo's order with ordinal string.Equals, so this returns
            /// true exactly when CompareTo returns 0. comp plays no part, and a difference in an
            /// early field ends the checks.
            /// </summary>
            public bool Equals(QualityDppCorrelation.ComponentJoinLink obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(parentTokenId, obj.parentTokenId))
                        {
                            if (string.Equals(childTokenId, obj.childTokenId))
                            {
                                if (string.Equals(componentRole, obj.componentRole))
                                {
                                    return string.Equals(joinWorkId, obj.joinWorkId);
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

            public bool Equals(object obj, IEqualityComparer comp)
            {
                QualityDppCorrelation.ComponentJoinLink componentJoinLink = this;
                // The as cast turns a null or differently typed argument into null, which gives
                // false instead of an exception.
                QualityDppCorrelation.ComponentJoinLink componentJoinLink2 = obj as QualityDppCorrelation.ComponentJoinLink;
                if (componentJoinLink2 != null)
                {
                    return componentJoinLink.Equals(componentJoinLink2, comp);
                }
                return false;
            }

            /// <summary>
            /// Repeats the body of Equals(obj, comp). A change to which fields count for equality
            /// has to be made in both overloads, and in CompareTo and GetHashCode, to keep the four
            /// consistent.
            /// </summary>
            public bool Equals(QualityDppCorrelation.ComponentJoinLink obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(parentTokenId, obj.parentTokenId))
                        {
                            if (string.Equals(childTokenId, obj.childTokenId))
                            {
                                if (string.Equals(componentRole, obj.componentRole))
                                {
                                    return string.Equals(joinWorkId, obj.joinWorkId);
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

            public sealed override bool Equals(object obj)
            {
                // A null argument, or one of another type, yields false.
                QualityDppCorrelation.ComponentJoinLink componentJoinLink = obj as QualityDppCorrelation.ComponentJoinLink;
                if (componentJoinLink != null)
                {
                    return Equals(componentJoinLink);
                }
                return false;
            }
        }

        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class EvaluatedGenealogyStep : IEquatable<QualityDppCorrelation.EvaluatedGenealogyStep>, IStructuralEquatable, IComparable<QualityDppCorrelation.EvaluatedGenealogyStep>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// StepOrder2 backs StepOrder at record position 0. The backing fields of this record
            /// are hidden in the debugger and read through the public properties.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int StepOrder2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string WorkId2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string QualifiedWorkId2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int CycleIndex2;

            /// <summary>
            /// The rvelteria mode is stored as a value of the nested RvelteriaMode type and
            /// returned unchanged.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal QualityDppCorrelation.RvelteriaMode RvelteriaModeValue;

            /// <summary>
            /// The three timing doubles are stored independently; this type holds no rule relating
            /// the observed duration to the nominal duration or the watchdog value.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double NominalDurationMs2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double WatchdogMs2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double ObservedDurationMs2;

            /// <summary>
            /// The three optional timings use FSharpOption, so a missing measurement (None) stays
            /// distinct from a measured zero.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<double> OffDelayMsOpt2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<double> MoveDurationMsOpt2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<double> SensorSkewMsOpt2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int ChatterCount2;

            /// <summary>
            /// The four entropy parts and TotalSoftEntropy2 are separate fields, and nothing in
            /// this type computes the total from the parts.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double EntropyOff2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double EntropyMove2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double EntropySkew2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double EntropyMicro2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double TotalSoftEntropy2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double SoftOmegaIntegrity2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string DominantComponent2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool MicroStopRetry2;

            /// <summary>
            /// FaultCode2 is a plain int, so zero is an ordinary stored value here, not a missing
            /// one.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int FaultCode2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool StepSuspectHold2;

            /// <summary>
            /// StepHoldReasonValue is an option independent of StepSuspectHold2, so the type itself
            /// allows a hold without a reason, or a reason without a hold.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<string> StepHoldReasonValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string EvidenceUriValue;

            /// <summary>
            /// CompilationMapping positions 0 through 21 fix the field order that F# reflection and
            /// the %A formatter use, beginning with StepOrder.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public int StepOrder
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return StepOrder2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public string WorkId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return WorkId2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public string QualifiedWorkId
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return QualifiedWorkId2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public int CycleIndex
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return CycleIndex2;
                }
            }

            /// <summary>
            /// Position 4 places RvelteriaMode between CycleIndex and NominalDurationMs in the
            /// record's field order.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public QualityDppCorrelation.RvelteriaMode RvelteriaMode
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return RvelteriaModeValue;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
            public double NominalDurationMs
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return NominalDurationMs2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
            public double WatchdogMs
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return WatchdogMs2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
            public double ObservedDurationMs
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ObservedDurationMs2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
            public FSharpOption<double> OffDelayMsOpt
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return OffDelayMsOpt2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
            public FSharpOption<double> MoveDurationMsOpt
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return MoveDurationMsOpt2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
            public FSharpOption<double> SensorSkewMsOpt
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return SensorSkewMsOpt2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
            public int ChatterCount
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return ChatterCount2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
            public double EntropyOff
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return EntropyOff2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
            public double EntropyMove
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return EntropyMove2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
            public double EntropySkew
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return EntropySkew2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
            public double EntropyMicro
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return EntropyMicro2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
            public double TotalSoftEntropy
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return TotalSoftEntropy2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
            public double SoftOmegaIntegrity
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return SoftOmegaIntegrity2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
            public string DominantComponent
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return DominantComponent2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
            public bool MicroStopRetry
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return MicroStopRetry2;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
            public int FaultCode
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return FaultCode2;
                }
            }

            /// <summary>
            /// StepSuspectHold is record position 21, the last one with a public property in this
            /// type.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
            public bool StepSuspectHold
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return StepSuspectHold2;
                }
            }
        }
    }
}
