/*
 * Defines reusable, stateless F# function objects for filtering assembly items, counting them per
 * type and checking that the counts agree, plus a record type that holds four lookup tables built
 * from plant definitions. TypeCountsMapperB takes a (type id, items) pair and runs four of the
 * predicates over it to produce one SilsAssemblyTypeCounts, including a consistency flag.
 * TopologyCache compares, hashes and tests equality structurally over its four maps, always in the
 * same field order. The matchers at the end each capture an id or binding and test one plant
 * program, conveyor or initial product against it with ordinal string equality.
 */
using System;
using System.Collections;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsAssemblyProduction
    {
        internal sealed partial class AcceptAllAssemblies : FSharpFunc<SilsAssemblyItem, bool>
        {
            /// <summary>
            /// Despite the class name, only items whose phase equals AssemblyAwaitingMarriage pass,
            /// and every other phase is rejected. The phase goes through F#'s generic equality
            /// comparer, so it is compared by value and not by reference.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem a) =>
                a.phase.Equals(SilsAssemblyPhase.AssemblyAwaitingMarriage, LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// The function holds no state, so this one shared instance can serve every filter
            /// call.
            /// </summary>
            internal static readonly AcceptAllAssemblies AwaitingMarriageTest = new AcceptAllAssemblies();
        }

        internal sealed class AssignedProductPredicate : FSharpFunc<SilsAssemblyItem, bool>
        {
            internal AssignedProductPredicate() { }

            /// <summary>
            /// An item counts as assigned whenever it has a genealogy, whatever its phase, so an
            /// exited item that kept its genealogy is counted here as well.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem a) => a.genealogy is not null;

            internal static readonly AssignedProductPredicate AssignedProductTest = new AssignedProductPredicate();
        }

        internal sealed class ExitedPhasePredicate : FSharpFunc<SilsAssemblyItem, bool>
        {
            internal ExitedPhasePredicate() { }

            /// <summary>
            /// Matches the exited phase alone and ignores genealogy, so an exited item without a
            /// genealogy is still counted.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem a) =>
                a.phase.Equals(SilsAssemblyPhase.AssemblyExited, LanguagePrimitives.GenericEqualityComparer);

            internal static readonly ExitedPhasePredicate ExitedPhaseTest = new ExitedPhasePredicate();
        }

        internal sealed class ActiveAssignedPredicate : FSharpFunc<SilsAssemblyItem, bool>
        {
            internal ActiveAssignedPredicate() { }

            /// <summary>
            /// Together with ExitedPhasePredicate this splits the assigned items into active and
            /// exited ones, and the second half of the consistency check in TypeCountsMapperB
            /// relies on that split.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem a) =>
                a.genealogy is not null
                && !a.phase.Equals(SilsAssemblyPhase.AssemblyExited, LanguagePrimitives.GenericEqualityComparer);

            internal static readonly ActiveAssignedPredicate ActiveAssignedTest = new ActiveAssignedPredicate();
        }

        internal sealed class TypeCountsMapperB : FSharpFunc<Tuple<string, FSharpList<SilsAssemblyItem>>, SilsAssemblyTypeCounts>
        {
            internal TypeCountsMapperB() { }

            /// <summary>
            /// Each count comes from a separate filter over the whole list, so one group takes four
            /// passes. An empty list gives all zeros and counts as consistent.
            /// </summary>
            public override SilsAssemblyTypeCounts Invoke(Tuple<string, FSharpList<SilsAssemblyItem>> tupledArg)
            {
                string typeId = tupledArg.Item1;
                FSharpList<SilsAssemblyItem> items = tupledArg.Item2;
                int awaiting = ListModule.Filter(AcceptAllAssemblies.AwaitingMarriageTest, items).Length;
                int assigned = ListModule.Filter(AssignedProductPredicate.AssignedProductTest, items).Length;
                int exited = ListModule.Filter(ExitedPhasePredicate.ExitedPhaseTest, items).Length;
                int activeAssigned = ListModule.Filter(ActiveAssignedPredicate.ActiveAssignedTest, items).Length;
                // Example: 5 items, 2 awaiting, 3 assigned, 2 active assigned and 1 exited give 5
                // == 2 + 3 and 3 == 2 + 1, so the result is true. An item that is both awaiting
                // and assigned makes the sum exceed the length. An exited item with no genealogy
                // raises exited without raising assigned. Either case makes the result false.
                bool consistent = items.Length == awaiting + assigned && assigned == activeAssigned + exited;
                // The kind is always "assembly" and the count after exited is always 0 here. The
                // last argument is the consistency flag that FlagSelector reads back as Balanced.
                return new SilsAssemblyTypeCounts(typeId, "assembly", items.Length, awaiting, assigned, activeAssigned, exited, 0, consistent);
            }

            internal static readonly TypeCountsMapperB TypeCountsDefault = new TypeCountsMapperB();
        }

        internal sealed class NameSelector2 : FSharpFunc<Tuple<string, FSharpList<SilsAssemblyItem>>, string>
        {
            internal NameSelector2() { }

            /// <summary>
            /// Returns the first element of the pair, the type id, unchanged, and ignores the item
            /// list.
            /// </summary>
            public override string Invoke(Tuple<string, FSharpList<SilsAssemblyItem>> tupledArg) => tupledArg.Item1;

            internal static readonly NameSelector2 NameDefault = new NameSelector2();
        }

        internal sealed class ProductItemKeySelector : FSharpFunc<SilsAssemblyItem, string>
        {
            internal ProductItemKeySelector() { }

            /// <summary>
            /// Groups items by the product type on their binding, so binding must not be null.
            /// </summary>
            public override string Invoke(SilsAssemblyItem a) => a.binding.ProductType;

            internal static readonly ProductItemKeySelector ProductTypeDefault = new ProductItemKeySelector();
        }

        internal sealed class BoundValueSelector : FSharpFunc<SilsAssemblyItem, int>
        {
            internal BoundValueSelector() { }

            /// <summary>
            /// Reads admittedOrder.Value with no check, so every item passed in must have
            /// admittedOrder set, which BothBoundPredicate tests.
            /// </summary>
            public override int Invoke(SilsAssemblyItem a) => a.admittedOrder.Value;

            internal static readonly BoundValueSelector BoundValueDefault = new BoundValueSelector();
        }

        internal sealed class BothBoundPredicate : FSharpFunc<SilsAssemblyItem, bool>
        {
            internal BothBoundPredicate() { }

            /// <summary>
            /// Passes only items where both exitedAtScan and admittedOrder are present, which is
            /// the condition that BoundValueSelector and ProductPairCheck need before they read
            /// Value.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem a) => a.exitedAtScan is not null && a.admittedOrder is not null;

            internal static readonly BothBoundPredicate BothBoundTest = new BothBoundPredicate();
        }

        internal sealed class ProductPairCheck : FSharpFunc<Tuple<SilsAssemblyItem, SilsAssemblyItem>, bool>
        {
            internal ProductPairCheck() { }

            /// <summary>
            /// True when the first item left at the same or an earlier scan than the second. For
            /// example, scans 4 and 7 give true, 7 and 4 give false, and 5 and 5 give true. Both
            /// items must already have exitedAtScan set.
            /// </summary>
            public override bool Invoke(Tuple<SilsAssemblyItem, SilsAssemblyItem> tupledArg) =>
                tupledArg.Item1.exitedAtScan.Value <= tupledArg.Item2.exitedAtScan.Value;

            internal static readonly ProductPairCheck SequenceOrderDefault = new ProductPairCheck();
        }

        internal sealed class FlagSelector : FSharpFunc<SilsAssemblyTypeCounts, bool>
        {
            internal FlagSelector() { }

            /// <summary>
            /// Returns the stored Balanced flag unchanged, so it can serve as a predicate over a
            /// list of type counts.
            /// </summary>
            public override bool Invoke(SilsAssemblyTypeCounts t) => t.Balanced;

            internal static readonly FlagSelector FlagDefault = new FlagSelector();
        }

        /// <summary>
        /// An immutable record of four maps, keyed by component id, by assembly id, by the set of
        /// (string, string) parent pairs and by component id. Equality, hashing and ordering all
        /// cover exactly these four maps, so two caches built from equal tables are interchangeable
        /// as keys.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class TopologyCache(
            FSharpMap<string, Tuple<SilsAssemblyComponentBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye, Tuple<FSharpSet<string>>>> compDefs,
            FSharpMap<string, Tuple<SilsAssemblyProductBinding, PlantProgram, FSharpList<string>, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye, FSharpSet<string>>> assemDefs,
            FSharpMap<FSharpSet<Tuple<string, string>>, SilsAssemblyProductBinding> plannedAssemblyByParents,
            FSharpMap<string, SilsAssemblyProductBinding> componentToAssembly)
            : IEquatable<TopologyCache>, IStructuralEquatable, IComparable<TopologyCache>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Each field takes its primary constructor argument, and each property below returns
            /// the matching field.
            /// </summary>
            internal FSharpMap<string, Tuple<SilsAssemblyComponentBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye, Tuple<FSharpSet<string>>>> ComponentDefinitionTable = compDefs;
            internal FSharpMap<string, Tuple<SilsAssemblyProductBinding, PlantProgram, FSharpList<string>, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye, FSharpSet<string>>> AssemblyDefinitionTable = assemDefs;
            internal FSharpMap<FSharpSet<Tuple<string, string>>, SilsAssemblyProductBinding> AssemblyByParentsTable = plannedAssemblyByParents;
            internal FSharpMap<string, SilsAssemblyProductBinding> ComponentAssemblyTable = componentToAssembly;

            internal FSharpMap<string, Tuple<SilsAssemblyComponentBinding, PlantProgram, PlantConveyor, PlantConveyor, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye, Tuple<FSharpSet<string>>>> CompDefs => ComponentDefinitionTable;
            internal FSharpMap<string, Tuple<SilsAssemblyProductBinding, PlantProgram, FSharpList<string>, PlantInitialProduct, PlantPhotoeye, PlantPhotoeye, FSharpSet<string>>> AssemDefs => AssemblyDefinitionTable;
            internal FSharpMap<FSharpSet<Tuple<string, string>>, SilsAssemblyProductBinding> PlannedAssemblyByParents => AssemblyByParentsTable;
            internal FSharpMap<string, SilsAssemblyProductBinding> ComponentToAssembly => ComponentAssemblyTable;

            /// <summary>
            /// Formats the whole record with F#'s "%+A" structured printer, which writes out the
            /// contents of every map, so the output grows with the tables.
            /// </summary>
            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TopologyCache, string>>(
                    new PrintfFormat<FSharpFunc<TopologyCache, string>, Unit, string, string, TopologyCache>("%+A")).Invoke(this);

            public int CompareTo(TopologyCache obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

            /// <summary>
            /// A non-null argument of another type throws InvalidCastException. A null argument
            /// casts to null and ends up returning 1 in the comparer overload.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((TopologyCache)obj);

            public int CompareTo(object obj, IComparer comp)
            {
                var other = (TopologyCache)obj;
                // Null sorts before any instance, so a non-null cache always compares greater than
                // null.
                if (other is null) return 1;
                // The comparison is lexicographic over the fields in declaration order: the first
                // map that differs decides the result, and later maps are compared only when every
                // earlier one is equal.
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ComponentDefinitionTable, other.ComponentDefinitionTable);
                if (c != 0) return c;
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, AssemblyDefinitionTable, other.AssemblyDefinitionTable);
                if (c != 0) return c;
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, AssemblyByParentsTable, other.AssemblyByParentsTable);
                if (c != 0) return c;
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ComponentAssemblyTable, other.ComponentAssemblyTable);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Shifts the running hash left and right, adds the next field hash and a fixed
                // constant, so the result depends on the order in which fields are mixed in.
                static int Mix(int acc, int h) => -1640531527 + (h + ((acc << 6) + (acc >> 2)));
                int hash = 0;
                // Fields are mixed in reverse declaration order. Reordering these calls changes
                // every hash value but not equality, because all four maps are still included.
                hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ComponentAssemblyTable));
                hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, AssemblyByParentsTable));
                hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, AssemblyDefinitionTable));
                hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ComponentDefinitionTable));
                return hash;
            }

            /// <summary>
            /// Uses the same generic comparer as Equals(object), which keeps hashing consistent
            /// with equality for ordinary dictionary use.
            /// </summary>
            public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Compares each map with the supplied comparer and stops at the first mismatch. A null
            /// argument gives false.
            /// </summary>
            internal bool Equals(TopologyCache obj, IEqualityComparer comp) =>
                obj is not null
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ComponentDefinitionTable, obj.ComponentDefinitionTable)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, AssemblyDefinitionTable, obj.AssemblyDefinitionTable)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, AssemblyByParentsTable, obj.AssemblyByParentsTable)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ComponentAssemblyTable, obj.ComponentAssemblyTable);

            public bool Equals(object obj, IEqualityComparer comp) =>
                obj is TopologyCache other && Equals(other, comp);

            /// <summary>
            /// Uses F#'s ER generic equality for the typed IEquatable path, in contrast to the
            /// comparer-based overload above.
            /// </summary>
            public bool Equals(TopologyCache obj) =>
                obj is not null
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ComponentDefinitionTable, obj.ComponentDefinitionTable)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(AssemblyDefinitionTable, obj.AssemblyDefinitionTable)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(AssemblyByParentsTable, obj.AssemblyByParentsTable)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ComponentAssemblyTable, obj.ComponentAssemblyTable);

            /// <summary>
            /// Any object that is not a TopologyCache, including null, gives false rather than
            /// throwing.
            /// </summary>
            public sealed override bool Equals(object obj) => obj is TopologyCache other && Equals(other);
        }

        internal sealed class EdgeGroupFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            internal EdgeGroupFilter() { }

            /// <summary>
            /// Keeps only edge groups that are transfers and are not explicit resets, so a transfer
            /// marked as an explicit reset is dropped.
            /// </summary>
            public override bool Invoke(IrEdgeGroup e) => e.IsTransfer && !e.IsExplicitReset;

            internal static readonly EdgeGroupFilter TransferNonResetTest = new EdgeGroupFilter();
        }

        internal sealed class InstanceIdMatcher : FSharpFunc<PlantProgram, bool>
        {
            /// <summary>
            /// The captured binding, whose InstanceId every program is matched against.
            /// </summary>
            public SilsAssemblyComponentBinding Binding;

            internal InstanceIdMatcher(SilsAssemblyComponentBinding binding)
            {
                Binding = binding;
            }

            /// <summary>
            /// Uses static string.Equals, which is ordinal and case-sensitive and treats two null
            /// ids as equal.
            /// </summary>
            public override bool Invoke(PlantProgram p) => string.Equals(p.InstanceId, Binding.InstanceId);
        }

        internal sealed class ConveyorIdMatcher2 : FSharpFunc<PlantConveyor, bool>
        {
            /// <summary>
            /// The conveyor id to match, fixed when the matcher is built.
            /// </summary>
            public string id;

            internal ConveyorIdMatcher2(string id)
            {
                this.id = id;
            }

            /// <summary>
            /// Ordinal and case-sensitive match on the conveyor id, in which two nulls are equal.
            /// </summary>
            public override bool Invoke(PlantConveyor conveyor) => string.Equals(conveyor.Id, id);
        }

        internal sealed class PhysicalProductMatcher : FSharpFunc<PlantInitialProduct, bool>
        {
            public SilsAssemblyComponentBinding Binding;

            internal PhysicalProductMatcher(SilsAssemblyComponentBinding binding)
            {
                Binding = binding;
            }

            /// <summary>
            /// Matches an initial product whose Id equals the binding's PhysicalProductId, using
            /// the same ordinal comparison, in which two nulls are equal.
            /// </summary>
            public override bool Invoke(PlantInitialProduct product) => string.Equals(product.Id, Binding.PhysicalProductId);
        }
    }
}
