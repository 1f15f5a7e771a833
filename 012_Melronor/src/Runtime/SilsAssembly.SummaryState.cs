/*
 * Defines two record types with structural equality, ordering and hashing. SilsAssemblySummary
 * holds three count records, a per-product-type list and four flags. SilsAssemblyState holds
 * string-keyed maps of components, assemblies and physical entries, an owner map, an admission
 * counter, two scan positions, rejections with a key set, and pending events. Each type stores its
 * constructor arguments in internal fields and exposes them through getter-only properties whose
 * CompilationMapping index gives the field order. Comparison and equality walk fields in that
 * order, stop at the first difference and hand any remaining decision to AssemblyComparers.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.Runtime
{
    /// <summary>
    /// Summary of production totals: three count records, a per-product-type list and four flags.
    /// Ordering and equality are structural rather than by reference, so two separately built
    /// summaries with equal fields compare as 0 and are Equal.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblySummary : IEquatable<SilsAssemblySummary>, IStructuralEquatable, IComparable<SilsAssemblySummary>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Count record for components; first in every comparison and equality check, so a
        /// difference here decides the result before any other field is read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsAssemblyComponentCounts componentCounts;

        /// <summary>
        /// Second field in comparison and equality order, after componentCounts.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsAssemblyProductCounts assemblyCounts;

        /// <summary>
        /// The last field that CompareTo examines itself before delegating to AssemblyComparers.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsProductionCounts totalCounts;

        /// <summary>
        /// F# list compared and hashed element by element, so the same entries in a different order
        /// make two summaries unequal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<SilsAssemblyTypeCounts> byProductType;

        /// <summary>
        /// First of four flags; each is compared as a plain bool in Equals and adds 0 or 1 to the
        /// hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool plannedBalanced;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool admittedBalanced;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool marriageBalanced;

        /// <summary>
        /// Last declared field but the first one folded into GetHashCode, which mixes fields in
        /// reverse order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool orderPreserved;

        /// <summary>
        /// DynamicDependency keeps every field and property of this type when the constructor
        /// survives trimming, since %A printing reads them through reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblySummary))]
        public SilsAssemblySummary(SilsAssemblyComponentCounts componentCounts, SilsAssemblyProductCounts assemblyCounts, SilsProductionCounts totalCounts, FSharpList<SilsAssemblyTypeCounts> byProductType, bool plannedBalanced, bool admittedBalanced, bool marriageBalanced, bool orderPreserved)
        {
            // Arguments are stored as given with no null checks; a null byProductType is kept and
            // makes GetHashCode throw NullReferenceException when it calls into the list.
            this.componentCounts = componentCounts;
            this.assemblyCounts = assemblyCounts;
            this.totalCounts = totalCounts;
            this.byProductType = byProductType;
            this.plannedBalanced = plannedBalanced;
            this.admittedBalanced = admittedBalanced;
            this.marriageBalanced = marriageBalanced;
            this.orderPreserved = orderPreserved;
        }

        /// <summary>
        /// The Field index mirrors declaration order; F# record reflection lists fields by it, and
        /// it matches the order CompareTo and Equals use.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SilsAssemblyComponentCounts ComponentCounts
        {
            // DebuggerNonUserCode lets the debugger step over these getters under Just My Code.
            [DebuggerNonUserCode]
            get { return this.componentCounts; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public SilsAssemblyProductCounts AssemblyCounts
        {
            [DebuggerNonUserCode]
            get { return this.assemblyCounts; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public SilsProductionCounts TotalCounts
        {
            [DebuggerNonUserCode]
            get { return this.totalCounts; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<SilsAssemblyTypeCounts> ByProductType
        {
            [DebuggerNonUserCode]
            get { return this.byProductType; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public bool PlannedBalanced
        {
            [DebuggerNonUserCode]
            get { return this.plannedBalanced; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public bool AdmittedBalanced
        {
            [DebuggerNonUserCode]
            get { return this.admittedBalanced; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public bool MarriageBalanced
        {
            [DebuggerNonUserCode]
            get { return this.marriageBalanced; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public bool OrderPreserved
        {
            [DebuggerNonUserCode]
            get { return this.orderPreserved; }
        }

        /// <summary>
        /// Formats with %+A, the F# structured form with field names; how nested values appear
        /// depends on each field type's own printing.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblySummary, string>>(new PrintfFormat<FSharpFunc<SilsAssemblySummary, string>, Unit, string, string, SilsAssemblySummary>("%+A")).Invoke(this);

        /// <summary>
        /// Lexicographic order: the three count records are compared with F#'s generic comparer and
        /// the first nonzero result is returned unchanged. Only when all three tie does
        /// AssemblyComparers.CompareSummaries decide the result.
        /// </summary>
        public int CompareTo(SilsAssemblySummary obj)
        {
            // Any non-null summary sorts after null: comparing with null returns 1, and null
            // against null gives 0.
            if (this is not null)
            {
                if (obj is not null)
                {
                    int num = 0;
                    // The generic comparer is fetched again before each later stage, so every
                    // stage uses the same comparer.
                    IComparer gc = LanguagePrimitives.GenericComparer;
                    SilsAssemblyComponentCounts componentCounts = this.componentCounts;
                    SilsAssemblyComponentCounts componentCounts2 = obj.componentCounts;
                    if ((num = componentCounts.CompareTo(componentCounts2, gc)) < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        gc = LanguagePrimitives.GenericComparer;
                        int num2 = 0;
                        SilsAssemblyProductCounts assemblyCounts = this.assemblyCounts;
                        SilsAssemblyProductCounts assemblyCounts2 = obj.assemblyCounts;
                        if ((num2 = assemblyCounts.CompareTo(assemblyCounts2, gc)) < 0)
                        {
                            return num2;
                        }
                        else if (num2 > 0)
                        {
                            return num2;
                        }
                        else
                        {
                            gc = LanguagePrimitives.GenericComparer;
                            int num3 = 0;
                            SilsProductionCounts totalCounts = this.totalCounts;
                            SilsProductionCounts totalCounts2 = obj.totalCounts;
                            if ((num3 = totalCounts.CompareTo(totalCounts2, gc)) < 0)
                            {
                                return num3;
                            }
                            else if (num3 > 0)
                            {
                                return num3;
                            }
                            else
                            {
                                // Reached only when componentCounts, assemblyCounts and
                                // totalCounts all compare as 0; the helper's result is returned as
                                // is.
                                return AssemblyComparers.CompareSummaries(this, obj, null);
                            }
                        }
                    }
                }
                else
                {
                    // Non-null receiver against a null argument: this summary sorts after it.
                    return 1;
                }
            }
            else
            {
                return obj is null ? 0 : -1;
            }
        }

        /// <summary>
        /// Direct cast: a null object becomes a null summary and yields 1, while an object of
        /// another type throws InvalidCastException instead of returning a value.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((SilsAssemblySummary)obj);

        /// <summary>
        /// Same staged order as CompareTo(SilsAssemblySummary), but the caller's comparer is passed
        /// to each count record and on to CompareSummariesWithComparer, so a custom comparer shapes
        /// nested comparisons too.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast runs before any null check, so a wrong type throws here.
            SilsAssemblySummary obj2 = (SilsAssemblySummary)obj;
            if (this is not null)
            {
                if (obj2 is not null)
                {
                    int compare = 0;
                    SilsAssemblyComponentCounts componentCounts = this.componentCounts;
                    SilsAssemblyComponentCounts componentCounts2 = obj2.componentCounts;
                    if ((compare = componentCounts.CompareTo(componentCounts2, comp)) < 0)
                    {
                        return compare;
                    }
                    else if (compare > 0)
                    {
                        return compare;
                    }
                    else
                    {
                        int num = 0;
                        SilsAssemblyProductCounts assemblyCounts = this.assemblyCounts;
                        SilsAssemblyProductCounts assemblyCounts2 = obj2.assemblyCounts;
                        if ((num = assemblyCounts.CompareTo(assemblyCounts2, comp)) < 0)
                        {
                            return num;
                        }
                        else if (num > 0)
                        {
                            return num;
                        }
                        else
                        {
                            int num2 = 0;
                            SilsProductionCounts totalCounts = this.totalCounts;
                            SilsProductionCounts totalCounts2 = obj2.totalCounts;
                            if ((num2 = totalCounts.CompareTo(totalCounts2, comp)) < 0)
                            {
                                return num2;
                            }
                            else if (num2 > 0)
                            {
                                return num2;
                            }
                            else
                            {
                                // Tie on all three count records; the comparer-aware helper gets
                                // comp along with both summaries.
                                return AssemblyComparers.CompareSummariesWithComparer(comp, this, obj2, null);
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return obj2 is null ? 0 : -1;
            }
        }

        /// <summary>
        /// Folds each field's hash into an accumulator that starts at 0: every step adds the
        /// accumulator shifted left by 6 and right by 2, the field's hash and the fixed constant,
        /// with int arithmetic wrapping on overflow in the default unchecked context.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is not null)
            {
                int num = 0;
                // Worked example: from 0 with orderPreserved true, num becomes -1640531527 + 1 + 0
                // = -1640531526; with false it is -1640531527.
                num = (-1640531527 + ((this.orderPreserved ? 1 : 0) + (((num <<  6) + (num >>  2)))));
                // The right shift is arithmetic on int, so a negative accumulator keeps its sign
                // after >> 2.
                num = (-1640531527 + ((this.marriageBalanced ? 1 : 0) + (((num <<  6) + (num >>  2)))));
                num = (-1640531527 + ((this.admittedBalanced ? 1 : 0) + (((num <<  6) + (num >>  2)))));
                num = (-1640531527 + ((this.plannedBalanced ? 1 : 0) + (((num <<  6) + (num >>  2)))));
                // The list and count records hash through comp, so the comparer handed to
                // Equals(obj, comp) also shapes these parts of the hash.
                num = (-1640531527 + (this.byProductType.GetHashCode(comp) + (((num <<  6) + (num >>  2)))));
                num = (-1640531527 + (this.totalCounts.GetHashCode(comp) + (((num <<  6) + (num >>  2)))));
                num = (-1640531527 + (this.assemblyCounts.GetHashCode(comp) + (((num <<  6) + (num >>  2)))));
                // componentCounts is mixed in last, so it passes through no further shifts.
                num = (-1640531527 + (this.componentCounts.GetHashCode(comp) + (((num <<  6) + (num >>  2)))));
                return num;
            }
            else
            {
                // Null receiver hashes to 0.
                return 0;
            }
        }

        /// <summary>
        /// Default hash passes F#'s generic equality comparer to the comparer-taking overload.
        /// </summary>
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Checks fields in declaration order and returns false at the first mismatch; count
        /// records and the list compare through comp, flags compare directly.
        /// </summary>
        public bool Equals(SilsAssemblySummary obj, IEqualityComparer comp)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    if (!this.componentCounts.Equals(obj.componentCounts, comp))
                    {
                        return false;
                    }
                    else if (!this.assemblyCounts.Equals(obj.assemblyCounts, comp))
                    {
                        return false;
                    }
                    else if (!this.totalCounts.Equals(obj.totalCounts, comp))
                    {
                        return false;
                    }
                    else if (!this.byProductType.Equals((object)obj.byProductType, comp))
                    {
                        // The cast to object selects the list's comparer-taking Equals overload,
                        // so comp reaches each element.
                        return false;
                    }
                    else if (this.plannedBalanced != obj.plannedBalanced)
                    {
                        return false;
                    }
                    else if (this.admittedBalanced != obj.admittedBalanced)
                    {
                        return false;
                    }
                    else if (this.marriageBalanced != obj.marriageBalanced)
                    {
                        return false;
                    }
                    else
                    {
                        return this.orderPreserved == obj.orderPreserved;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A null receiver equals only a null argument.
                return obj is null;
            }
        }

        /// <summary>
        /// Non-summary objects, including null, give false rather than throwing, unlike
        /// CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is SilsAssemblySummary other ? this.Equals(other, comp) : false;

        /// <summary>
        /// Comparer-free equality with the same field order and early exit: count records use their
        /// own Equals, the list goes through F#'s generic equality intrinsic, flags compare
        /// directly.
        /// </summary>
        public bool Equals(SilsAssemblySummary obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    if (!this.componentCounts.Equals(obj.componentCounts))
                    {
                        return false;
                    }
                    else if (!this.assemblyCounts.Equals(obj.assemblyCounts))
                    {
                        return false;
                    }
                    else if (!this.totalCounts.Equals(obj.totalCounts))
                    {
                        return false;
                    }
                    else if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.byProductType, obj.byProductType))
                    {
                        return false;
                    }
                    else if (this.plannedBalanced != obj.plannedBalanced)
                    {
                        return false;
                    }
                    else if (this.admittedBalanced != obj.admittedBalanced)
                    {
                        return false;
                    }
                    else if (this.marriageBalanced != obj.marriageBalanced)
                    {
                        return false;
                    }
                    else
                    {
                        // Returns true exactly when both orderPreserved values match.
                        return this.orderPreserved != obj.orderPreserved ? false : true;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj is null;
            }
        }

        /// <summary>
        /// Any object that is not a summary, null included, is unequal.
        /// </summary>
        public override bool Equals(object obj) => obj is SilsAssemblySummary other ? this.Equals(other) : false;
    }

    /// <summary>
    /// Record of assembly tracking state. Ordering and equality are structural: components is
    /// checked here first (and assemblies for equality), and the rest of each decision is made by
    /// AssemblyComparers.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyState : IEquatable<SilsAssemblyState>, IStructuralEquatable, IComparable<SilsAssemblyState>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// F# map sorted by key under F# comparison; the first field that CompareTo and Equals
        /// examine.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, SilsAssemblyComponentItem> components;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, SilsAssemblyItem> assemblies;

        /// <summary>
        /// Keys are string and int tuples; the map orders them by the string first and then by the
        /// int.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<Tuple<string, int>, int> workExecOwners;

        /// <summary>
        /// Plain int; like every backing field here it is internal and not readonly, so code in
        /// this assembly can assign it although the public surface only reads.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int nextAdmissionOrder;

        /// <summary>
        /// Stored as long; no code in this type relates it to lastCommittedScan.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long lastObservedScan;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long lastCommittedScan;

        /// <summary>
        /// String-keyed map like components and assemblies, but not checked directly by CompareTo
        /// or Equals here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, SilsAssemblyPhysical> lastPhysical;

        /// <summary>
        /// Rejection records as an F# list, which keeps insertion order and may hold duplicates.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<SilsAssemblyRejection> rejections;

        /// <summary>
        /// F# set holding each key at most once; this type does not tie its contents to the
        /// rejections list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpSet<string> rejectionKeys;

        /// <summary>
        /// Event list held in the state; only the comparison helpers in AssemblyComparers can take
        /// it into account.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<SilsAssemblyEvent> pendingEvents;

        /// <summary>
        /// Keeps all fields and properties when the constructor is kept by trimming, for
        /// reflection-based printing.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyState))]
        public SilsAssemblyState(FSharpMap<string, SilsAssemblyComponentItem> components, FSharpMap<string, SilsAssemblyItem> assemblies, FSharpMap<Tuple<string, int>, int> workExecOwners, int nextAdmissionOrder, long lastObservedScan, long lastCommittedScan, FSharpMap<string, SilsAssemblyPhysical> lastPhysical, FSharpList<SilsAssemblyRejection> rejections, FSharpSet<string> rejectionKeys, FSharpList<SilsAssemblyEvent> pendingEvents)
        {
            // Stored as given; maps, lists and the set are not copied or checked for null.
            this.components = components;
            this.assemblies = assemblies;
            this.workExecOwners = workExecOwners;
            this.nextAdmissionOrder = nextAdmissionOrder;
            this.lastObservedScan = lastObservedScan;
            this.lastCommittedScan = lastCommittedScan;
            this.lastPhysical = lastPhysical;
            this.rejections = rejections;
            this.rejectionKeys = rejectionKeys;
            this.pendingEvents = pendingEvents;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FSharpMap<string, SilsAssemblyComponentItem> Components
        {
            [DebuggerNonUserCode]
            get { return this.components; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpMap<string, SilsAssemblyItem> Assemblies
        {
            [DebuggerNonUserCode]
            get { return this.assemblies; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpMap<Tuple<string, int>, int> WorkExecOwners
        {
            [DebuggerNonUserCode]
            get { return this.workExecOwners; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int NextAdmissionOrder
        {
            [DebuggerNonUserCode]
            get { return this.nextAdmissionOrder; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public long LastObservedScan
        {
            [DebuggerNonUserCode]
            get { return this.lastObservedScan; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public long LastCommittedScan
        {
            [DebuggerNonUserCode]
            get { return this.lastCommittedScan; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpMap<string, SilsAssemblyPhysical> LastPhysical
        {
            [DebuggerNonUserCode]
            get { return this.lastPhysical; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpList<SilsAssemblyRejection> Rejections
        {
            [DebuggerNonUserCode]
            get { return this.rejections; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpSet<string> RejectionKeys
        {
            [DebuggerNonUserCode]
            get { return this.rejectionKeys; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpList<SilsAssemblyEvent> PendingEvents
        {
            [DebuggerNonUserCode]
            get { return this.pendingEvents; }
        }

        /// <summary>
        /// %+A prints every map and list in full, so output grows with the number of components,
        /// assemblies and events.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyState, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyState, string>, Unit, string, string, SilsAssemblyState>("%+A")).Invoke(this);

        /// <summary>
        /// Compares the components maps first with F#'s generic comparer; a nonzero result is
        /// returned as is, and only a tie passes both states to
        /// AssemblyComparers.CompareStatesSuffix.
        /// </summary>
        public int CompareTo(SilsAssemblyState obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    IComparer gc = LanguagePrimitives.GenericComparer;
                    int r = 0;
                    if ((r = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(gc, this.components, obj.components)) < 0)
                    {
                        return r;
                    }
                    else if (r > 0)
                    {
                        return r;
                    }
                    else
                    {
                        return AssemblyComparers.CompareStatesSuffix(this, obj, null);
                    }
                }
                else
                {
                    // A non-null state sorts after null.
                    return 1;
                }
            }
            else
            {
                return obj is null ? 0 : -1;
            }
        }

        /// <summary>
        /// A null object compares as a null state and gives 1; another type throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((SilsAssemblyState)obj);

        /// <summary>
        /// Same order as CompareTo(SilsAssemblyState) with the caller's comparer used for
        /// components and passed on to CompareStatesWithComparerSuffix.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast precedes the null checks, so a wrong type throws before any comparison.
            SilsAssemblyState obj2 = (SilsAssemblyState)obj;
            if (this is not null)
            {
                if (obj2 is not null)
                {
                    int r = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.components, obj2.components);
                    if (r < 0)
                    {
                        return r;
                    }
                    else if (r > 0)
                    {
                        return r;
                    }
                    else
                    {
                        return AssemblyComparers.CompareStatesWithComparerSuffix(comp, this, obj2, null);
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return obj2 is null ? 0 : -1;
            }
        }

        /// <summary>
        /// Hashing is left to AssemblyComparers.GetStateHash with the given comparer; a null
        /// receiver gives 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => this is null ? 0 : AssemblyComparers.GetStateHash(comp, this, null);

        /// <summary>
        /// Default hash uses F#'s generic equality comparer.
        /// </summary>
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Compares components, then assemblies, through comp; either mismatch returns false at
        /// once, and only when both match does StatesEqualWithComparer give the answer.
        /// </summary>
        public bool Equals(SilsAssemblyState obj, IEqualityComparer comp)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.components, obj.components))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.assemblies, obj.assemblies))
                        {
                            return AssemblyComparers.StatesEqualWithComparer(this, obj, comp, null);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj is null;
            }
        }

        /// <summary>
        /// Objects of another type, or null, are unequal without throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is SilsAssemblyState other ? this.Equals(other, comp) : false;

        /// <summary>
        /// Comparer-free equality checks no fields here; for two non-null states the whole answer
        /// comes from AssemblyComparers.StatesEqual.
        /// </summary>
        public bool Equals(SilsAssemblyState obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    return AssemblyComparers.StatesEqual(this, obj, null);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj is null;
            }
        }

        /// <summary>
        /// Anything that is not a SilsAssemblyState gives false.
        /// </summary>
        public override bool Equals(object obj) => obj is SilsAssemblyState other ? this.Equals(other) : false;
    }
}
