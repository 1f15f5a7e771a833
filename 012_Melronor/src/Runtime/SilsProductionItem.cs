/*
 * Holds one production-stack item as an immutable binding, a current phase and eight optional
 * markers that record, as scan or execution values, when the item reached each stage. The
 * constructor fills all ten fields at once and the read-only properties expose them. The typed
 * Equals compares all ten fields in declaration order and stops at the first mismatch, while
 * GetHashCode folds all ten into one integer. CompareTo orders by binding, phase and the first
 * three markers and passes any remaining tie to ProductionComparers. The comparer-taking Equals
 * does the same after binding and phase, and the object overloads cast and forward to the typed
 * ones.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PlantFeatures;

namespace Melronor.Runtime
{
    /// <summary>
    /// One <c>CH_CODE</c> closure that lived on the reference interpreter's
    /// production stack during an SLS program.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsProductionItem : IEquatable<SilsProductionItem>, IComparable<SilsProductionItem>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are internal and hidden from the debugger's variable view, so a
        /// debugger shows the public properties in their place.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsProductionBinding productionBinding;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SilsProductionPhase productionPhase;
        /// <summary>
        /// Each optional marker is None when unset, and F# stores None as null, so callers should
        /// test IsSome, or use FSharpOption.get_IsSome when the value may be None, before reading
        /// Value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> admittedAtScanTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> startedAtScanTime;
        /// <summary>
        /// The two execution ids are int options, while every scan marker is a long option, so they
        /// are not interchangeable in comparisons or in arithmetic.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> entryExecutionId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> exitEyeSeenTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> releasedTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> qualifiedTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> terminalExecutionId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> exitedTime;

        /// <summary>Immutable pre-resolved mechanical binding for this closure kind.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SilsProductionBinding Binding
        {
            [DebuggerNonUserCode]
            get
            {
                return productionBinding;
            }
        }

        /// <summary>Current phase; interpreter updates this as the gate/event
        /// loop advances the item through its hydration cycle.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public SilsProductionPhase Phase
        {
            [DebuggerNonUserCode]
            get
            {
                return productionPhase;
            }
        }

        /// <summary>Scan index at which the gate admitted the item into the lifecycle.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<long> AdmittedAtScan
        {
            [DebuggerNonUserCode]
            get
            {
                return admittedAtScanTime;
            }
        }

        /// <summary>Scan index at which the dispatcher put the item in flight;
        /// <c>None</c> until dispatch.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<long> StartedAtScan
        {
            [DebuggerNonUserCode]
            get
            {
                return startedAtScanTime;
            }
        }

        /// <summary>Execution-stream eye id welcomed by the dispatcher;
        /// <c>None</c> until the entry handshake completes.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpOption<int> EntryExecId
        {
            [DebuggerNonUserCode]
            get
            {
                return entryExecutionId;
            }
        }

        /// <summary>Execution index at which the cursor first crossed the
        /// clause's exit label address.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpOption<long> ExitEyeSeenAtScan
        {
            [DebuggerNonUserCode]
            get
            {
                return exitEyeSeenTime;
            }
        }

        /// <summary>Scan index at which the dispatcher released the entry gate.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpOption<long> ReleasedAtScan
        {
            [DebuggerNonUserCode]
            get
            {
                return releasedTime;
            }
        }

        /// <summary>Scan index at which the silent stream quiesced after release.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpOption<long> QualifiedAtScan
        {
            [DebuggerNonUserCode]
            get
            {
                return qualifiedTime;
            }
        }

        /// <summary>Execution-stream eye id observed at the clause's exit
        /// label; <c>None</c> until terminal-eye verification completes.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpOption<int> TerminalExecId
        {
            [DebuggerNonUserCode]
            get
            {
                return terminalExecutionId;
            }
        }

        /// <summary>Scan index at which the lifecycle retired and the item
        /// was removed from the input stack.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpOption<long> ExitedAtScan
        {
            [DebuggerNonUserCode]
            get
            {
                return exitedTime;
            }
        }

        /// <summary>
        /// Tells the trimmer to keep every field and property of this type, so that
        /// reflection-based formatting such as the one in ToString still finds them after trimming.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsProductionItem))]
        public SilsProductionItem(SilsProductionBinding binding, SilsProductionPhase phase, FSharpOption<long> admittedAtScan, FSharpOption<long> startedAtScan, FSharpOption<int> entryExecId, FSharpOption<long> exitEyeSeenAtScan, FSharpOption<long> releasedAtScan, FSharpOption<long> qualifiedAtScan, FSharpOption<int> terminalExecId, FSharpOption<long> exitedAtScan)
        {
            // The arguments are stored as given, with no checks, so an item may carry any mix of
            // set and unset markers whatever its phase.
            productionBinding = binding;
            productionPhase = phase;
            admittedAtScanTime = admittedAtScan;
            startedAtScanTime = startedAtScan;
            entryExecutionId = entryExecId;
            exitEyeSeenTime = exitEyeSeenAtScan;
            releasedTime = releasedAtScan;
            qualifiedTime = qualifiedAtScan;
            terminalExecutionId = terminalExecId;
            exitedTime = exitedAtScan;
        }

        /// <summary>
        /// Renders the item with F# structured formatting ("%+A"), which lists the record's fields
        /// by name, so the text changes whenever a field is added or renamed.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsProductionItem, string>>(new PrintfFormat<FSharpFunc<SilsProductionItem, string>, Unit, string, string, SilsProductionItem>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders items lexicographically: binding first, then phase, then the admitted, started
        /// and entry-id markers, and returns at the first field that differs.
        /// </summary>
        public int CompareTo(SilsProductionItem obj)
        {
            // Null handling: a non-null item sorts after null (returns 1), null sorts before a
            // non-null item (returns -1), and two nulls compare equal (returns 0).
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    int num;
                    // The binding and the phase are compared with F#'s default generic comparer,
                    // so any nested values inside them follow F# structural ordering.
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    SilsProductionBinding silsProductionBinding = productionBinding;
                    SilsProductionBinding silsProductionBinding2 = obj.productionBinding;
                    num = silsProductionBinding.CompareTo((object)silsProductionBinding2, genericComparer);
                    // The nonzero result is passed back unchanged rather than normalised to -1 or
                    // 1, so callers should test only its sign.
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num2;
                    SilsProductionPhase silsProductionPhase = productionPhase;
                    SilsProductionPhase silsProductionPhase2 = obj.productionPhase;
                    num2 = silsProductionPhase.CompareTo((object)silsProductionPhase2, genericComparer);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // F# generic comparison puts None before any Some and orders Some values by
                    // content; for example None against Some 4L is negative, and Some 9L against
                    // Some 4L is positive.
                    int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, admittedAtScanTime, obj.admittedAtScanTime);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, startedAtScanTime, obj.startedAtScanTime);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    if (num4 > 0)
                    {
                        return num4;
                    }
                    int num5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, entryExecutionId, obj.entryExecutionId);
                    if (num5 < 0)
                    {
                        return num5;
                    }
                    if (num5 > 0)
                    {
                        return num5;
                    }
                    // Ties on the first five fields are resolved by
                    // ProductionComparers.CompareItems, which receives both items; any change to
                    // the order of fields must take that call into account.
                    return ProductionComparers.CompareItems(this, obj, null);
                }
                return 1;
            }
            if ((object)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is not a SilsProductionItem; a null obj
        /// passes the cast and, through the typed overload, yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsProductionItem)obj);
        }

        /// <summary>
        /// Follows the same order of fields as the typed CompareTo, but passes the caller's
        /// comparer into every field comparison instead of the default one.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // Cast once up front; a wrong type throws here, before any field is read.
            SilsProductionItem silsProductionItem = (SilsProductionItem)obj;
            if ((object)this != null)
            {
                if ((SilsProductionItem)obj != null)
                {
                    int num;
                    SilsProductionBinding silsProductionBinding = productionBinding;
                    SilsProductionBinding silsProductionBinding2 = silsProductionItem.productionBinding;
                    // Casting the binding to IStructuralComparable lets comp reach the values
                    // nested inside it, where the typed overload used the default comparer.
                    num = ((IStructuralComparable)silsProductionBinding)!.CompareTo(silsProductionBinding2, comp);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2;
                    SilsProductionPhase silsProductionPhase = productionPhase;
                    SilsProductionPhase silsProductionPhase2 = silsProductionItem.productionPhase;
                    num2 = ((IStructuralComparable)silsProductionPhase)!.CompareTo(silsProductionPhase2, comp);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // Option markers are compared with comp, so a custom comparer decides how the
                    // wrapped long and int values are ordered.
                    int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, admittedAtScanTime, silsProductionItem.admittedAtScanTime);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, startedAtScanTime, silsProductionItem.startedAtScanTime);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    if (num4 > 0)
                    {
                        return num4;
                    }
                    int num5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, entryExecutionId, silsProductionItem.entryExecutionId);
                    if (num5 < 0)
                    {
                        return num5;
                    }
                    if (num5 > 0)
                    {
                        return num5;
                    }
                    // After the first five fields tie, the remaining comparison goes to
                    // ProductionComparers.CompareItemsWithComparer with the same comp.
                    return ProductionComparers.CompareItemsWithComparer(comp, this, silsProductionItem, null);
                }
                return 1;
            }
            if ((SilsProductionItem)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds the ten fields from last to first, exitedTime first and productionBinding last;
        /// each step adds the fixed constant, the field's hash and two shifted copies of the
        /// running value.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                int num = 0;
                // Worked step: with num = 0, both shifts are 0, so if exitedTime hashed to 5, num
                // becomes -1640531527 + 5 = -1640531522, and that value is shifted and mixed into
                // the next line.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, exitedTime) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, terminalExecutionId) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, qualifiedTime) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, releasedTime) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, exitEyeSeenTime) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, entryExecutionId) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, startedAtScanTime) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, admittedAtScanTime) + ((num << 6) + (num >> 2)));
                // The phase and the binding are hashed through their IStructuralEquatable
                // implementations, so comp reaches their nested values as well.
                num = -1640531527 + (((IStructuralEquatable)productionPhase).GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return -1640531527 + (((IStructuralEquatable)productionBinding).GetHashCode(comp) + ((num << 6) + (num >> 2)));
            }
            // A null receiver hashes to 0.
            return 0;
        }

        /// <summary>
        /// Uses F#'s default equality comparer, so this hash agrees with the comparer-taking
        /// overload when that same comparer is passed.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks binding, then phase, with the caller's comparer, and returns false as soon as
        /// either differs; the ten markers are judged by ProductionComparers.EqualsItems.
        /// </summary>
        public bool Equals(SilsProductionItem obj, IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    SilsProductionBinding silsProductionBinding = productionBinding;
                    SilsProductionBinding silsProductionBinding2 = obj.productionBinding;
                    if (((IStructuralEquatable)silsProductionBinding)!.Equals(silsProductionBinding2, comp))
                    {
                        SilsProductionPhase silsProductionPhase = productionPhase;
                        SilsProductionPhase silsProductionPhase2 = obj.productionPhase;
                        if (((IStructuralEquatable)silsProductionPhase)!.Equals(silsProductionPhase2, comp))
                        {
                            return ProductionComparers.EqualsItems(this, obj, comp, null);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            // Reached only for a null receiver: two nulls are equal, while null and an item are
            // not.
            return (object)obj == null;
        }

        /// <summary>
        /// Returns false for null or any object that is not a SilsProductionItem, with no
        /// exception.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is SilsProductionItem silsProductionItem)
            {
                return Equals(silsProductionItem, comp);
            }
            return false;
        }

        /// <summary>
        /// Compares all ten fields in declaration order and returns false at the first field that
        /// differs, so a cheap mismatch in binding or phase skips the option checks.
        /// </summary>
        public bool Equals(SilsProductionItem obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    // The binding and the phase are compared through their IStructuralEquatable
                    // implementations, without any external comparer.
                    if (((IStructuralEquatable)productionBinding).Equals(obj.productionBinding))
                    {
                        if (((IStructuralEquatable)productionPhase).Equals(obj.productionPhase))
                        {
                            // Option equality: None equals None, None never equals Some, and Some
                            // values are equal when their contents are; for example Some 12L
                            // equals Some 12L, but Some 12L does not equal Some 13L.
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(admittedAtScanTime, obj.admittedAtScanTime))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(startedAtScanTime, obj.startedAtScanTime))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(entryExecutionId, obj.entryExecutionId))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(exitEyeSeenTime, obj.exitEyeSeenTime))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(releasedTime, obj.releasedTime))
                                            {
                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(qualifiedTime, obj.qualifiedTime))
                                                {
                                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(terminalExecutionId, obj.terminalExecutionId))
                                                    {
                                                        // The last field, exitedTime, decides the result
                                                        // once the first nine have matched.
                                                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(exitedTime, obj.exitedTime);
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
            return (object)obj == null;
        }

        /// <summary>
        /// Forwards to the typed Equals for a SilsProductionItem; null or any other type returns
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SilsProductionItem silsProductionItem)
            {
                return Equals(silsProductionItem);
            }
            return false;
        }
    }
}
