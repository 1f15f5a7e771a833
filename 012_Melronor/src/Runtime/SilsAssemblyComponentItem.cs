/*
 * Holds one component item as a record with value equality, ordering and hashing: a binding, a
 * phase, a run of optional orders, scan stamps, exec ids and string ids, and a list of work
 * executions. The constructor fixes all fifteen fields, and getter-only properties expose them.
 * CompareTo checks the leading fields in declared order and returns at the first difference; after
 * that it hands both items to PlantFeatures.AssemblyComparers. The two Equals chains do the same
 * after shorter prefixes, while GetHashCode folds every field into one int. CompareTo(object), the
 * Equals(object) overloads and the parameterless GetHashCode forward to the typed or
 * comparer-taking methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Runtime.CompilerServices;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    /// <summary>
    /// Marked as an F# record type, so F# code sees it as a record with structural equality and
    /// comparison. It has no setters. Code in the same assembly can still write the internal
    /// backing fields directly, which would alter hashes and comparisons of items already stored in
    /// sets or dictionaries.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyComponentItem : IEquatable<SilsAssemblyComponentItem>, IStructuralEquatable, IComparable<SilsAssemblyComponentItem>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Binding is the first key in every comparison and equality chain, and the last value
        /// mixed into the hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsAssemblyComponentBinding BackingBinding;
        /// <summary>
        /// Phase is the second key in every comparison and equality chain, checked only once the
        /// two Bindings compare equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsAssemblyComponentPhase BackingPhase;
        /// <summary>
        /// An F# None is stored as null in these option fields. The generic comparison used below
        /// therefore sorts an item with None ahead of one with Some, for example None before Some
        /// 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> BackingAdmittedOrder;
        /// <summary>
        /// Scan stamps are long options and exec ids are int options. Each one is compared and
        /// hashed by value through the F# generic helpers, never by reference.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> BackingAdmittedAtScan;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> BackingStartedAtScan;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> BackingEntryExecId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> BackingHandoffEyeSeenAtScan;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> BackingReadyForMarriageAtScan;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> BackingHandoffExecId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> BackingReleasedAtScan;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> BackingConsumedAtScan;
        /// <summary>
        /// The string options are compared with the same generic helpers, so Some values compare by
        /// their string content.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> BackingConsumedByAssemblyId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> BackingMarriageWorkId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> BackingMarriageExecId;
        /// <summary>
        /// WorkExecutions is the only field that holds a collection. It enters the hash first
        /// through the list's own GetHashCode(comp), so every element's hash affects the result.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<SilsAssemblyWorkExecution> BackingWorkExecutions;
        /// <summary>
        /// The Field index records each property's place in the record. Properties 0 to 14 follow
        /// the constructor's parameter order, and F# reflection and formatting list the fields in
        /// that order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SilsAssemblyComponentBinding Binding => this.BackingBinding;
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public SilsAssemblyComponentPhase Phase => this.BackingPhase;
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<int> AdmittedOrder => this.BackingAdmittedOrder;
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<long> AdmittedAtScan => this.BackingAdmittedAtScan;
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpOption<long> StartedAtScan => this.BackingStartedAtScan;
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpOption<int> EntryExecId => this.BackingEntryExecId;
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpOption<long> HandoffEyeSeenAtScan => this.BackingHandoffEyeSeenAtScan;
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpOption<long> ReadyForMarriageAtScan => this.BackingReadyForMarriageAtScan;
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpOption<int> HandoffExecId => this.BackingHandoffExecId;
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpOption<long> ReleasedAtScan => this.BackingReleasedAtScan;
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public FSharpOption<long> ConsumedAtScan => this.BackingConsumedAtScan;
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpOption<string> ConsumedByAssemblyId => this.BackingConsumedByAssemblyId;
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public FSharpOption<string> MarriageWorkId => this.BackingMarriageWorkId;
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public FSharpOption<int> MarriageExecId => this.BackingMarriageExecId;
        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public FSharpList<SilsAssemblyWorkExecution> WorkExecutions => this.BackingWorkExecutions;
        /// <summary>
        /// DynamicDependency keeps all fields and properties of this type when the assembly is
        /// trimmed, because the %+A formatting in ToString reads them by reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyComponentItem))]
        public SilsAssemblyComponentItem(SilsAssemblyComponentBinding binding, SilsAssemblyComponentPhase phase, FSharpOption<int> admittedOrder, FSharpOption<long> admittedAtScan, FSharpOption<long> startedAtScan, FSharpOption<int> entryExecId, FSharpOption<long> handoffEyeSeenAtScan, FSharpOption<long> readyForMarriageAtScan, FSharpOption<int> handoffExecId, FSharpOption<long> releasedAtScan, FSharpOption<long> consumedAtScan, FSharpOption<string> consumedByAssemblyId, FSharpOption<string> marriageWorkId, FSharpOption<int> marriageExecId, FSharpList<SilsAssemblyWorkExecution> workExecutions)
        {
            // The constructor stores each argument exactly as given, with no checks. Null or None
            // values and any mix of phase and scan stamps are accepted, and later comparisons have
            // to cope with whatever was passed here.
            this.BackingBinding = binding;
            this.BackingPhase = phase;
            this.BackingAdmittedOrder = admittedOrder;
            this.BackingAdmittedAtScan = admittedAtScan;
            this.BackingStartedAtScan = startedAtScan;
            this.BackingEntryExecId = entryExecId;
            this.BackingHandoffEyeSeenAtScan = handoffEyeSeenAtScan;
            this.BackingReadyForMarriageAtScan = readyForMarriageAtScan;
            this.BackingHandoffExecId = handoffExecId;
            this.BackingReleasedAtScan = releasedAtScan;
            this.BackingConsumedAtScan = consumedAtScan;
            this.BackingConsumedByAssemblyId = consumedByAssemblyId;
            this.BackingMarriageWorkId = marriageWorkId;
            this.BackingMarriageExecId = marriageExecId;
            this.BackingWorkExecutions = workExecutions;
        }
        /// <summary>
        /// ToString renders the item with F#'s structured %+A format, which writes the record's
        /// fields by name. The result is meant for display and is not parsed anywhere in this type.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyComponentItem, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyComponentItem, string>, Unit, string, string, SilsAssemblyComponentItem>("%+A")).Invoke(this);
        }
        /// <summary>
        /// This ordering is lexicographic. Binding, Phase, AdmittedOrder, AdmittedAtScan,
        /// StartedAtScan and EntryExecId are compared in that order, and the first nonzero result
        /// is returned at once. Example: two items with equal Bindings but Phases that compare
        /// below zero return that negative value, and no later field is looked at.
        /// </summary>
        public int CompareTo(SilsAssemblyComponentItem obj)
        {
            // Null ordering: a null item sorts before any non-null item, and two nulls are equal.
            if (this != null)
            {
                if (obj != null)
                {
                    int res0000;
                    // LanguagePrimitives.GenericComparer applies F# structural comparison rules to
                    // the nested Binding and Phase values, instead of their plain IComparable
                    // ordering.
                    IComparer c = LanguagePrimitives.GenericComparer;
                    SilsAssemblyComponentBinding y = obj.BackingBinding;
                    res0000 = this.BackingBinding.CompareTo((object)y, c);
                    if (res0000 < (int)0)
                    {
                        return res0000;
                    }
                    else
                    {
                        if (res0000 > (int)0)
                        {
                            return res0000;
                        }
                        else
                        {
                            // The comparer is fetched again before the Phase comparison, so Phase
                            // is compared under the same generic rules as Binding.
                            c = LanguagePrimitives.GenericComparer;
                            int res0001;
                            SilsAssemblyComponentPhase y1 = obj.BackingPhase;
                            res0001 = this.BackingPhase.CompareTo((object)y1, c);
                            if (res0001 < (int)0)
                            {
                                return res0001;
                            }
                            else
                            {
                                if (res0001 > (int)0)
                                {
                                    return res0001;
                                }
                                else
                                {
                                    int res0002;
                                    // The option comparisons start here. None versus Some returns
                                    // a negative value. Two Some values compare their contents, so
                                    // Some 3 against Some 7 gives a negative result.
                                    res0002 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, this.BackingAdmittedOrder, obj.BackingAdmittedOrder);
                                    if (res0002 < (int)0)
                                    {
                                        return res0002;
                                    }
                                    else
                                    {
                                        if (res0002 > (int)0)
                                        {
                                            return res0002;
                                        }
                                        else
                                        {
                                            int res0003;
                                            res0003 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(LanguagePrimitives.GenericComparer, this.BackingAdmittedAtScan, obj.BackingAdmittedAtScan);
                                            if (res0003 < (int)0)
                                            {
                                                return res0003;
                                            }
                                            else
                                            {
                                                if (res0003 > (int)0)
                                                {
                                                    return res0003;
                                                }
                                                else
                                                {
                                                    int res0004;
                                                    res0004 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(LanguagePrimitives.GenericComparer, this.BackingStartedAtScan, obj.BackingStartedAtScan);
                                                    if (res0004 < (int)0)
                                                    {
                                                        return res0004;
                                                    }
                                                    else
                                                    {
                                                        if (res0004 > (int)0)
                                                        {
                                                            return res0004;
                                                        }
                                                        else
                                                        {
                                                            int res0005;
                                                            // EntryExecId is the last field checked inside this
                                                            // method, and only a negative result returns from
                                                            // here.
                                                            res0005 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, this.BackingEntryExecId, obj.BackingEntryExecId);
                                                            if (res0005 < (int)0)
                                                            {
                                                                return res0005;
                                                            }
                                                            else
                                                            {
                                                                // A zero or positive EntryExecId result is passed on
                                                                // with both items to
                                                                // PlantFeatures.AssemblyComparers.CompareComponentItemsWithPrefix,
                                                                // and whatever that call returns becomes the final
                                                                // ordering.
                                                                return PlantFeatures.AssemblyComparers.CompareComponentItemsWithPrefix(this, obj, res0005, null);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A non-null item sorts after a null argument.
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// The argument is cast to this type first, so a value of any other type throws
        /// InvalidCastException. A null argument passes the cast and reaches the typed CompareTo,
        /// which returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((SilsAssemblyComponentItem)obj);
        }
        /// <summary>
        /// This follows the same field order as CompareTo(SilsAssemblyComponentItem), but threads
        /// the caller's comparer through every step, so a custom IComparer controls how nested
        /// values and options are ordered.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast is done once and reused. An argument of a foreign type throws
            // InvalidCastException, while null is handled by the branches below.
            SilsAssemblyComponentItem y0100 = (SilsAssemblyComponentItem)obj;
            if (this != null)
            {
                if ((SilsAssemblyComponentItem)obj != null)
                {
                    int res0100;
                    SilsAssemblyComponentBinding y = y0100.BackingBinding;
                    // Binding takes the supplied comparer here instead of GenericComparer, and the
                    // same comparer is passed down for Phase and the options.
                    res0100 = this.BackingBinding.CompareTo((object)y, comp);
                    if (res0100 < (int)0)
                    {
                        return res0100;
                    }
                    else
                    {
                        if (res0100 > (int)0)
                        {
                            return res0100;
                        }
                        else
                        {
                            int res0101;
                            SilsAssemblyComponentPhase y1 = y0100.BackingPhase;
                            res0101 = this.BackingPhase.CompareTo((object)y1, comp);
                            if (res0101 < (int)0)
                            {
                                return res0101;
                            }
                            else
                            {
                                if (res0101 > (int)0)
                                {
                                    return res0101;
                                }
                                else
                                {
                                    int res0102;
                                    res0102 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, this.BackingAdmittedOrder, y0100.BackingAdmittedOrder);
                                    if (res0102 < (int)0)
                                    {
                                        return res0102;
                                    }
                                    else
                                    {
                                        if (res0102 > (int)0)
                                        {
                                            return res0102;
                                        }
                                        else
                                        {
                                            int res0103;
                                            res0103 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingAdmittedAtScan, y0100.BackingAdmittedAtScan);
                                            if (res0103 < (int)0)
                                            {
                                                return res0103;
                                            }
                                            else
                                            {
                                                if (res0103 > (int)0)
                                                {
                                                    return res0103;
                                                }
                                                else
                                                {
                                                    int res0104;
                                                    res0104 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingStartedAtScan, y0100.BackingStartedAtScan);
                                                    if (res0104 < (int)0)
                                                    {
                                                        return res0104;
                                                    }
                                                    else
                                                    {
                                                        if (res0104 > (int)0)
                                                        {
                                                            return res0104;
                                                        }
                                                        else
                                                        {
                                                            int res0105;
                                                            // As in the typed CompareTo, only a negative
                                                            // EntryExecId result returns directly from this
                                                            // method.
                                                            res0105 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, this.BackingEntryExecId, y0100.BackingEntryExecId);
                                                            if (res0105 < (int)0)
                                                            {
                                                                return res0105;
                                                            }
                                                            else
                                                            {
                                                                // The remaining ordering is decided by
                                                                // CompareComponentItemsWithComparerPrefix, which
                                                                // receives the caller's comparer, both items and the
                                                                // EntryExecId result, which is zero or positive.
                                                                return PlantFeatures.AssemblyComparers.CompareComponentItemsWithComparerPrefix(comp, this, y0100, res0105, null);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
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
                if ((SilsAssemblyComponentItem)obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// The hash is built from all fifteen fields, folded from WorkExecutions back to Binding.
        /// Each step adds the fixed constant and the field's hash to the running value shifted left
        /// by 6 and right by 2. Because every field is mixed in, two items that are equal must also
        /// match in every field, or they may hash differently in sets and dictionaries.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int res0300 = 0;
                // Worked step: the running value starts at 0, so a list hash of 10 gives
                // -1640531527 + 10 = -1640531517. The next step adds that value shifted left by 6,
                // which multiplies by 64 with wraparound, and right by 2, which is an arithmetic
                // shift that keeps the sign.
                res0300 = ((-1640531527 + this.BackingWorkExecutions.GetHashCode(comp)) + (res0300 << 6)) + (res0300 >> 2);
                // Option hashes use the supplied IEqualityComparer. Here it is MarriageExecId,
                // folded in second.
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, this.BackingMarriageExecId)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.BackingMarriageWorkId)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.BackingConsumedByAssemblyId)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingConsumedAtScan)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingReleasedAtScan)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, this.BackingHandoffExecId)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingReadyForMarriageAtScan)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingHandoffEyeSeenAtScan)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, this.BackingEntryExecId)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingStartedAtScan)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingAdmittedAtScan)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, this.BackingAdmittedOrder)) + (res0300 << 6)) + (res0300 >> 2);
                // Phase and then Binding are mixed in last, so they pass through the fewest later
                // shifts.
                res0300 = ((-1640531527 + this.BackingPhase.GetHashCode(comp)) + (res0300 << 6)) + (res0300 >> 2);
                res0300 = ((-1640531527 + this.BackingBinding.GetHashCode(comp)) + (res0300 << 6)) + (res0300 >> 2);
                return res0300;
            }
            else
            {
                // A null item hashes to 0.
                return 0;
            }
        }
        /// <summary>
        /// The parameterless hash uses LanguagePrimitives.GenericEqualityComparer, the comparer F#
        /// uses for structural equality.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Comparer-aware equality checks, in order, Binding, Phase, AdmittedOrder, AdmittedAtScan,
        /// StartedAtScan, EntryExecId and HandoffEyeSeenAtScan with the supplied comparer. It
        /// returns false on the first mismatch.
        /// </summary>
        public bool Equals(SilsAssemblyComponentItem obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    SilsAssemblyComponentBinding y = obj.BackingBinding;
                    SilsAssemblyComponentPhase y1;
                    // Binding is compared through its object and comparer overload, so the
                    // comparer reaches any values nested inside the binding.
                    if (this.BackingBinding.Equals((object)y, (IEqualityComparer)comp))
                    {
                        y1 = obj.BackingPhase;
                        if (this.BackingPhase.Equals(y1, comp))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, this.BackingAdmittedOrder, obj.BackingAdmittedOrder))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingAdmittedAtScan, obj.BackingAdmittedAtScan))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingStartedAtScan, obj.BackingStartedAtScan))
                                    {
                                        // The options compare None as equal only to None. A Some
                                        // value needs an equal Some value on the other side.
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, this.BackingEntryExecId, obj.BackingEntryExecId))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<long>>(comp, this.BackingHandoffEyeSeenAtScan, obj.BackingHandoffEyeSeenAtScan))
                                            {
                                                // After those seven fields match,
                                                // ComponentItemsEqualWithComparer receives both
                                                // items and the comparer, and its answer is returned
                                                // as the result.
                                                return PlantFeatures.AssemblyComparers.ComponentItemsEqualWithComparer(this, obj, comp, null);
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
                        return false;
                    }
                }
                else
                {
                    // A non-null item is never equal to null.
                    return false;
                }
            }
            else
            {
                // Two nulls count as equal. A null item compared with a non-null one is not.
                return obj == null;
            }
        }
        /// <summary>
        /// The argument is converted with the as operator, so null or an object of another type
        /// yields false without throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsAssemblyComponentItem x0400 = obj as SilsAssemblyComponentItem;
            return x0400 != null && this.Equals(x0400, comp);
        }
        /// <summary>
        /// Typed equality checks a shorter prefix: Binding, Phase, AdmittedOrder, AdmittedAtScan
        /// and StartedAtScan. Binding and Phase use their own Equals, and the options use F#'s
        /// equivalence-relation generic equality.
        /// </summary>
        public bool Equals(SilsAssemblyComponentItem obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.BackingBinding.Equals(obj.BackingBinding))
                    {
                        if (this.BackingPhase.Equals(obj.BackingPhase))
                        {
                            // Equivalence-relation equality differs from plain equality only for
                            // NaN. These options hold int and long, so here it is ordinary value
                            // equality.
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(this.BackingAdmittedOrder, obj.BackingAdmittedOrder))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<long>>(this.BackingAdmittedAtScan, obj.BackingAdmittedAtScan))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<long>>(this.BackingStartedAtScan, obj.BackingStartedAtScan))
                                    {
                                        // When the five prefix fields match, ComponentItemsEqual
                                        // receives both items and decides the result.
                                        return PlantFeatures.AssemblyComparers.ComponentItemsEqual(this, obj, null);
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
                // A null item equals only another null.
                return obj == null;
            }
        }
        /// <summary>
        /// Overrides object.Equals. Null and objects of other types give false, and anything else
        /// goes to the typed Equals, which uses the field prefix without a custom comparer.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SilsAssemblyComponentItem x0401 = obj as SilsAssemblyComponentItem;
            return x0401 != null && this.Equals(x0401);
        }
    }
}
