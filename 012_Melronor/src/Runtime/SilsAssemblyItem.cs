/*
 * Holds the state of one assembly item as an F# record: a product binding, a phase, a set of
 * optional scan stamps, an order, a genealogy, a terminal execution id, and lists of conveyor hops
 * and work executions. Read-only properties expose the fields. Ordering and equality check the
 * leading fields here, in declaration order, and pass both items to AssemblyComparers to finish.
 * Hashing folds all fourteen fields itself. The overloads that take a comparer pass the caller's
 * comparer down, while the plain overloads fix GenericComparer, GenericEqualityComparer or ER
 * equality.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using PlantFeatures;

namespace Melronor.Runtime
{
    /// <summary>
    /// The RecordType mapping and the Field indexes 0 to 13 on the properties let F# code treat
    /// this class as a record whose fields run in that order.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyItem : IEquatable<SilsAssemblyItem>, IStructuralEquatable, IComparable<SilsAssemblyItem>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Fields are declared in the same order as the constructor parameters and the Field
        /// indexes, and comparison and equality read the leading ones in this order.
        /// </summary>
        internal SilsAssemblyProductBinding binding;
        internal SilsAssemblyPhase phase;
        /// <summary>
        /// The optional fields are FSharpOption values, and the F# generic intrinsics below
        /// compare, equate and hash them. Under F# comparison, None sorts before any Some.
        /// </summary>
        internal FSharpOption<string> waitingReason;
        internal FSharpOption<int> admittedOrder;
        internal FSharpOption<long> carrierAdmittedAtScan;
        internal FSharpOption<long> marriageEyeSeenAtScan;
        internal FSharpOption<SilsAssemblyGenealogy> genealogy;
        internal FSharpOption<long> exitEyeSeenAtScan;
        internal FSharpOption<long> releasedAtScan;
        internal FSharpOption<long> qualifiedAtScan;
        internal FSharpOption<int> terminalExecId;
        internal FSharpOption<long> exitedAtScan;
        /// <summary>
        /// The two FSharpList fields get their own GetHashCode(comp) called directly, so each must
        /// hold a list (the empty list for no entries), never null.
        /// </summary>
        internal FSharpList<SilsAssemblyConveyorHop> conveyorHistory;
        internal FSharpList<SilsAssemblyWorkExecution> workExecutions;

        /// <summary>
        /// Added at every Combine step, so even a fold of zero values moves away from 0.
        /// </summary>
        private const int HashSeed = -1640531527;

        /// <summary>
        /// Stores each argument as given, with no checks. Lists and options are kept by reference.
        /// </summary>
        public SilsAssemblyItem(
            SilsAssemblyProductBinding binding,
            SilsAssemblyPhase phase,
            FSharpOption<string> waitingReason,
            FSharpOption<int> admittedOrder,
            FSharpOption<long> carrierAdmittedAtScan,
            FSharpOption<long> marriageEyeSeenAtScan,
            FSharpOption<SilsAssemblyGenealogy> genealogy,
            FSharpOption<long> exitEyeSeenAtScan,
            FSharpOption<long> releasedAtScan,
            FSharpOption<long> qualifiedAtScan,
            FSharpOption<int> terminalExecId,
            FSharpOption<long> exitedAtScan,
            FSharpList<SilsAssemblyConveyorHop> conveyorHistory,
            FSharpList<SilsAssemblyWorkExecution> workExecutions)
        {
            this.binding = binding;
            this.phase = phase;
            this.waitingReason = waitingReason;
            this.admittedOrder = admittedOrder;
            this.carrierAdmittedAtScan = carrierAdmittedAtScan;
            this.marriageEyeSeenAtScan = marriageEyeSeenAtScan;
            this.genealogy = genealogy;
            this.exitEyeSeenAtScan = exitEyeSeenAtScan;
            this.releasedAtScan = releasedAtScan;
            this.qualifiedAtScan = qualifiedAtScan;
            this.terminalExecId = terminalExecId;
            this.exitedAtScan = exitedAtScan;
            this.conveyorHistory = conveyorHistory;
            this.workExecutions = workExecutions;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SilsAssemblyProductBinding Binding => binding;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public SilsAssemblyPhase Phase => phase;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<string> WaitingReason => waitingReason;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<int> AdmittedOrder => admittedOrder;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpOption<long> CarrierAdmittedAtScan => carrierAdmittedAtScan;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpOption<long> MarriageEyeSeenAtScan => marriageEyeSeenAtScan;

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpOption<SilsAssemblyGenealogy> Genealogy => genealogy;

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpOption<long> ExitEyeSeenAtScan => exitEyeSeenAtScan;

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpOption<long> ReleasedAtScan => releasedAtScan;

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpOption<long> QualifiedAtScan => qualifiedAtScan;

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public FSharpOption<int> TerminalExecId => terminalExecId;

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpOption<long> ExitedAtScan => exitedAtScan;

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public FSharpList<SilsAssemblyConveyorHop> ConveyorHistory => conveyorHistory;

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public FSharpList<SilsAssemblyWorkExecution> WorkExecutions => workExecutions;

        public override string ToString()
        {
            // The "%+A" structured format prints the record's fields and their values, not just
            // the type name.
            var format = new PrintfFormat<FSharpFunc<SilsAssemblyItem, string>, Unit, string, string, SilsAssemblyItem>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyItem, string>>(format).Invoke(this);
        }

        /// <summary>
        /// Orders items field by field, stopping at the first difference. A null other item sorts
        /// below this one, so 1 is returned.
        /// </summary>
        public int CompareTo(SilsAssemblyItem obj)
        {
            if (obj == null)
            {
                return 1;
            }

            // GenericComparer gives nested values F# generic comparison semantics.
            IComparer comparer = LanguagePrimitives.GenericComparer;

            int c = binding.CompareTo((object)obj.binding, comparer);
            if (c != 0)
            {
                return c;
            }

            c = phase.CompareTo((object)obj.phase, comparer);
            if (c != 0)
            {
                return c;
            }

            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, waitingReason, obj.waitingReason);
            if (c != 0)
            {
                return c;
            }

            // Example: AdmittedOrder Some 3 against Some 5 gives a negative c here, and the method
            // returns before the scan stamps are read.
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, admittedOrder, obj.admittedOrder);
            if (c != 0)
            {
                return c;
            }

            // Only a negative result returns at once. For zero or positive, c and both items go to
            // AssemblyComparers.CompareItemsWithPrefix, and its value becomes the result.
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, carrierAdmittedAtScan, obj.carrierAdmittedAtScan);
            if (c < 0)
            {
                return c;
            }

            return AssemblyComparers.CompareItemsWithPrefix(this, obj, c, null);
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-item. A null argument casts to null and
        /// yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsAssemblyItem)obj);
        }

        /// <summary>
        /// Follows the same field order as the typed overload but uses the caller's comparer
        /// throughout, including in the final AssemblyComparers call.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyItem other = (SilsAssemblyItem)obj;
            if (other == null)
            {
                return 1;
            }

            int c = binding.CompareTo((object)other.binding, comp);
            if (c != 0)
            {
                return c;
            }

            c = phase.CompareTo((object)other.phase, comp);
            if (c != 0)
            {
                return c;
            }

            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, waitingReason, other.waitingReason);
            if (c != 0)
            {
                return c;
            }

            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, admittedOrder, other.admittedOrder);
            if (c != 0)
            {
                return c;
            }

            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, carrierAdmittedAtScan, other.carrierAdmittedAtScan);
            if (c < 0)
            {
                return c;
            }

            return AssemblyComparers.CompareItemsWithComparerPrefix(comp, this, other, c, null);
        }

        /// <summary>
        /// Mixes one value into the running hash by adding the seed, the value and two shifted
        /// copies of the hash. Example: with hash 4, (4 &lt;&lt; 6) + (4 &gt;&gt; 2) is 256 + 1, so
        /// the result is HashSeed + value + 257. With hash 0, the result is just HashSeed + value.
        /// </summary>
        private static int Combine(int hash, int value)
        {
            return HashSeed + (value + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>
        /// Folds fields from the last declared (workExecutions) to the first (binding), so binding
        /// is mixed in last. Changing any of the fourteen fields can change the hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Starting from hash 0, the first step reduces to HashSeed plus the hash of
            // workExecutions.
            hash = Combine(hash, workExecutions.GetHashCode(comp));
            hash = Combine(hash, conveyorHistory.GetHashCode(comp));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, exitedAtScan));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, terminalExecId));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, qualifiedAtScan));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, releasedAtScan));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, exitEyeSeenAtScan));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, genealogy));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, marriageEyeSeenAtScan));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, carrierAdmittedAtScan));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, admittedOrder));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, waitingReason));
            hash = Combine(hash, phase.GetHashCode(comp));
            hash = Combine(hash, binding.GetHashCode(comp));
            return hash;
        }

        /// <summary>
        /// Uses GenericEqualityComparer, so hashing follows F# generic equality for the nested
        /// values.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false for null. It checks binding, phase, waitingReason, admittedOrder,
        /// carrierAdmittedAtScan and marriageEyeSeenAtScan with the caller's comparer, in that
        /// order, and stops at the first mismatch. The remaining decision comes from
        /// AssemblyComparers.ItemsEqualWithComparer.
        /// </summary>
        public bool Equals(SilsAssemblyItem obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            if (!binding.Equals((object)obj.binding, comp))
            {
                return false;
            }

            if (!phase.Equals(obj.phase, comp))
            {
                return false;
            }

            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, waitingReason, obj.waitingReason))
            {
                return false;
            }

            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, admittedOrder, obj.admittedOrder))
            {
                return false;
            }

            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, carrierAdmittedAtScan, obj.carrierAdmittedAtScan))
            {
                return false;
            }

            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, marriageEyeSeenAtScan, obj.marriageEyeSeenAtScan))
            {
                return false;
            }

            return AssemblyComparers.ItemsEqualWithComparer(this, obj, comp, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The "as" cast turns a non-item or null into null, so this returns false instead of
            // throwing, unlike CompareTo(object).
            SilsAssemblyItem other = obj as SilsAssemblyItem;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Checks binding, phase, waitingReason and admittedOrder, then lets
        /// AssemblyComparers.ItemsEqual decide. It uses no comparer argument, so nested values use
        /// their own Equals or the ER intrinsic.
        /// </summary>
        public bool Equals(SilsAssemblyItem obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!binding.Equals(obj.binding))
            {
                return false;
            }

            if (!phase.Equals(obj.phase))
            {
                return false;
            }

            // The ER intrinsic is F# equality under equivalence-relation rules, which compares two
            // None values as equal and two Some values by their contents.
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(waitingReason, obj.waitingReason))
            {
                return false;
            }

            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(admittedOrder, obj.admittedOrder))
            {
                return false;
            }

            return AssemblyComparers.ItemsEqual(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            // Non-items and null give false. Items go to the typed Equals, which has no comparer.
            SilsAssemblyItem other = obj as SilsAssemblyItem;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
