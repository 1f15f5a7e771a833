/*
 * Supplies F# function objects that query assembly production state. They cover predicates over
 * component and assembly phases and scan admission, projections from components and parent
 * references to ids, (role, id) pairs and readable labels, selectors for grouping keys and for the
 * values of key/value pairs, and a builder of per-product-type counts. Each type derives from
 * FSharpFunc, so an instance can be passed straight to F# collection functions such as List.filter
 * or Map.tryFind. Types without fields expose one reusable instance through a static Shared field,
 * while the others capture a code, a state or an assembly through their constructor.
 * TypeCountsBuilder composes four of the component filters, and ComponentLabelFormatter threads
 * three strings through the curried adapter chain.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsAssemblyProduction
    {
        /// Matches a rejection with the same code, work id and subject ids.
        [Serializable]
        internal sealed class RejectionMatcher : FSharpFunc<SilsAssemblyRejection, bool>
        {
            /// <summary>
            /// The rejection code to match, compared ordinally, so letter case matters.
            /// </summary>
            public string code;
            /// <summary>
            /// Expected work id; None here matches only rejections whose work id is also None.
            /// </summary>
            public FSharpOption<string> workOpt;
            /// <summary>
            /// Expected subject ids; order matters because list equality compares elements pairwise
            /// in sequence.
            /// </summary>
            public FSharpList<string> subjectIds;

            /// <summary>
            /// Stores the three expected values and nothing else, so one matcher can be tested
            /// against any number of rejections without changing.
            /// </summary>
            internal RejectionMatcher(string code, FSharpOption<string> workOpt, FSharpList<string> subjectIds)
            {
                this.code = code;
                this.workOpt = workOpt;
                this.subjectIds = subjectIds;
            }

            /// <summary>
            /// Runs the cheap string and option comparisons first and walks the subject id lists
            /// only when both pass; any earlier mismatch returns false without touching the lists.
            /// </summary>
            public override bool Invoke(SilsAssemblyRejection rejection)
            {
                if (string.Equals(rejection.CodeBacking, code)
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(rejection.WorkIdBacking, workOpt))
                {
                    // F# list equality with the generic comparer needs equal length and pairwise
                    // equal elements, so ["a"; "b"] does not match ["b"; "a"], and an empty list
                    // matches only an empty list.
                    return rejection.SubjectIdsBacking.Equals(subjectIds, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        /// Looks up a component of the fold state by its id.
        [Serializable]
        internal sealed class ComponentLookup2 : FSharpFunc<string, FSharpOption<SilsAssemblyComponentItem>>
        {
            /// <summary>
            /// The fold state whose Components map is searched; the map is read from this object at
            /// each call.
            /// </summary>
            public SilsAssemblyState state;

            /// <summary>
            /// Captures the state reference at construction; every later lookup goes through this
            /// same state object.
            /// </summary>
            internal ComponentLookup2(SilsAssemblyState state)
            {
                this.state = state;
            }

            /// <summary>
            /// Returns Some component when id is a key of the Components map and None otherwise, so
            /// callers branch on the option instead of handling a missing-key exception.
            /// </summary>
            public override FSharpOption<SilsAssemblyComponentItem> Invoke(string id)
            {
                return MapModule.TryFind<string, SilsAssemblyComponentItem>(id, state.Components);
            }
        }

        /// True for components that are consumed or already linked to an assembly.
        [Serializable]
        internal sealed class ConsumedOrLinkedPredicate : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal ConsumedOrLinkedPredicate()
            {
            }

            /// <summary>
            /// A component counts here when its phase is ComponentConsumed, or, whatever its phase,
            /// when it carries a consumed-by assembly id; for example, a staged component with a
            /// recorded consumer still returns true.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                SilsAssemblyComponentPhase phase = component.BackingPhase;
                if (phase.Equals(SilsAssemblyComponentPhase.ComponentConsumed, LanguagePrimitives.GenericEqualityComparer))
                {
                    return true;
                }
                // Reached only when the phase is not Consumed; the component then counts as linked
                // exactly when a consumed-by assembly id is present.
                return (object)component.BackingConsumedByAssemblyId != null;
            }

            /// <summary>
            /// The type holds no state, so a single shared instance serves every caller.
            /// </summary>
            internal static readonly ConsumedOrLinkedPredicate Shared = new ConsumedOrLinkedPredicate();
        }

        /// <summary>
        /// Maps a component to the id in its binding, for use as a key or in id listings.
        /// </summary>
        [Serializable]
        internal sealed class ComponentIdSelector4 : FSharpFunc<SilsAssemblyComponentItem, string>
        {
            internal ComponentIdSelector4()
            {
            }

            public override string Invoke(SilsAssemblyComponentItem component)
            {
                return component.BackingBinding.Id;
            }

            internal static readonly ComponentIdSelector4 Shared = new ComponentIdSelector4();
        }

        /// True for components that are consumed or already linked to an assembly.
        [Serializable]
        internal sealed class ConsumedOrLinkedFilter : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal ConsumedOrLinkedFilter()
            {
            }

            /// <summary>
            /// Applies the same two-step test as ConsumedOrLinkedPredicate: consumed phase first,
            /// then the presence of a consumed-by assembly id.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                SilsAssemblyComponentPhase phase = component.BackingPhase;
                if (phase.Equals(SilsAssemblyComponentPhase.ComponentConsumed, LanguagePrimitives.GenericEqualityComparer))
                {
                    return true;
                }
                return (object)component.BackingConsumedByAssemblyId != null;
            }

            internal static readonly ConsumedOrLinkedFilter Shared = new ConsumedOrLinkedFilter();
        }

        /// Projects a parent reference to its `(role, componentBindingId)` pair.
        [Serializable]
        internal sealed class ParentRefToRoleBinding : FSharpFunc<Melronor.Ir.SilsAssemblyParentRef, Tuple<string, string>>
        {
            internal ParentRefToRoleBinding()
            {
            }

            /// <summary>
            /// Reads only Role and ComponentBindingId, so two parent references that agree on these
            /// give equal tuples even if they differ in other fields.
            /// </summary>
            public override Tuple<string, string> Invoke(Melronor.Ir.SilsAssemblyParentRef parentRef)
            {
                return new Tuple<string, string>(parentRef.Role, parentRef.ComponentBindingId);
            }

            internal static readonly ParentRefToRoleBinding Shared = new ParentRefToRoleBinding();
        }

        /// Projects a component to its `(role, id)` pair.
        [Serializable]
        internal sealed class ComponentRoleIdPair : FSharpFunc<SilsAssemblyComponentItem, Tuple<string, string>>
        {
            internal ComponentRoleIdPair()
            {
            }

            /// <summary>
            /// Yields the same Tuple&lt;string, string&gt; shape as ParentRefToRoleBinding, so a
            /// component's (role, id) pair can be compared with a parent reference's (role,
            /// componentBindingId) pair through Tuple's structural equality.
            /// </summary>
            public override Tuple<string, string> Invoke(SilsAssemblyComponentItem component)
            {
                return new Tuple<string, string>(component.BackingBinding.Role, component.BackingBinding.Id);
            }

            internal static readonly ComponentRoleIdPair Shared = new ComponentRoleIdPair();
        }

        /// True for components in the same lot as the given assembly.
        [Serializable]
        internal sealed class SameLotFilter : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            /// <summary>
            /// The assembly whose binding lot id is the reference value for every comparison this
            /// filter makes.
            /// </summary>
            public SilsAssemblyItem assembly;

            internal SameLotFilter(SilsAssemblyItem assembly)
            {
                this.assembly = assembly;
            }

            /// <summary>
            /// Ordinal comparison of lot ids: "L1" and "l1" are different lots, and two null lot
            /// ids count as the same lot.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                return string.Equals(component.BackingBinding.LotId, assembly.Binding.LotId);
            }
        }

        /// <summary>
        /// Last link of the two-step chain: holds the function that takes the final string and
        /// returns the result.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapter2 : FSharpFunc<string, string>
        {
            /// <summary>
            /// The one-argument function that receives the final string of the chain.
            /// </summary>
            public FSharpFunc<string, string> Inner;

            internal StringFuncAdapter2(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Forwards the value unchanged to Inner and returns its result.
            /// </summary>
            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Adapts a two-argument curried string function; applying one string yields a
        /// StringFuncAdapter2 around the remaining one-argument function.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncCurry22 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// The curried function; applying it to one string returns the next stage.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> Curried;

            internal StringFuncCurry22(FSharpFunc<string, FSharpFunc<string, string>> curried)
            {
                this.Curried = curried;
            }

            /// <summary>
            /// Partially applies Curried to value, then wraps the result so the next argument goes
            /// through StringFuncAdapter2.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Curried.Invoke(value);
                return new StringFuncAdapter2(next);
            }
        }

        /// <summary>
        /// Adapts a three-argument curried string function by applying the first string and
        /// wrapping the remaining two-argument function in StringFuncCurry22.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncCurry32 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Curried;

            internal StringFuncCurry32(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> curried)
            {
                this.Curried = curried;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Curried.Invoke(value);
                return new StringFuncCurry22(next);
            }
        }

        /// <summary>
        /// Final link of the B chain: holds the function that takes the last string and returns the
        /// rendered text.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapterB : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncAdapterB(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Middle link of the B chain: takes the second string and hands the remaining function to
        /// StringFuncAdapterB.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncCurry2B : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Curried;

            internal StringFuncCurry2B(FSharpFunc<string, FSharpFunc<string, string>> curried)
            {
                this.Curried = curried;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Curried.Invoke(value);
                return new StringFuncAdapterB(next);
            }
        }

        /// <summary>
        /// First link of the B chain, built by ComponentLabelFormatter around the sprintf function;
        /// it receives the role string.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncCurry3B : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Curried;

            internal StringFuncCurry3B(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> curried)
            {
                this.Curried = curried;
            }

            /// <summary>
            /// Each Invoke consumes one argument and returns a new wrapper, so one three-string
            /// call allocates two adapter objects besides the format closures.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Curried.Invoke(value);
                return new StringFuncCurry2B(next);
            }
        }

        /// Renders a component as "role:id(lotId)".
        [Serializable]
        internal sealed class ComponentLabelFormatter : FSharpFunc<SilsAssemblyComponentItem, string>
        {
            internal ComponentLabelFormatter()
            {
            }

            /// <summary>
            /// Builds the "%s:%s(%s)" sprintf function on each call and applies it to role, id and
            /// lot id in that order; a component with role "hub", id "C7" and lot "L2" renders as
            /// "hub:C7(L2)".
            /// </summary>
            public override string Invoke(SilsAssemblyComponentItem component)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format =
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s:%s(%s)"));
                // InvokeFast supplies all three strings; because StringFuncCurry3B is a plain
                // one-argument FSharpFunc, the values are fed in one at a time through Curry3B,
                // Curry2B and AdapterB.
                return FSharpFunc<string, string>.InvokeFast<string, string>(
                    new StringFuncCurry3B(format),
                    component.BackingBinding.Role,
                    component.BackingBinding.Id,
                    component.BackingBinding.LotId);
            }

            internal static readonly ComponentLabelFormatter Shared = new ComponentLabelFormatter();
        }

        /// <summary>
        /// Projects a component to the id in its binding.
        /// </summary>
        [Serializable]
        internal sealed class ComponentIdProjection : FSharpFunc<SilsAssemblyComponentItem, string>
        {
            internal ComponentIdProjection()
            {
            }

            public override string Invoke(SilsAssemblyComponentItem component)
            {
                return component.BackingBinding.Id;
            }

            internal static readonly ComponentIdProjection Shared = new ComponentIdProjection();
        }

        /// <summary>
        /// Supplies the binding id as the key when components are keyed or grouped by id.
        /// </summary>
        [Serializable]
        internal sealed class ComponentIdKeySelector : FSharpFunc<SilsAssemblyComponentItem, string>
        {
            internal ComponentIdKeySelector()
            {
            }

            public override string Invoke(SilsAssemblyComponentItem component)
            {
                return component.BackingBinding.Id;
            }

            internal static readonly ComponentIdKeySelector Shared = new ComponentIdKeySelector();
        }

        /// True for components that have left the ReadyForMarriage phase.
        [Serializable]
        internal sealed class NotReadyForMarriagePredicate : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal NotReadyForMarriagePredicate()
            {
            }

            /// <summary>
            /// True for every phase other than ComponentReadyForMarriage, so staged, consumed and
            /// any other phase all pass.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                SilsAssemblyComponentPhase phase = component.BackingPhase;
                return !phase.Equals(SilsAssemblyComponentPhase.ComponentReadyForMarriage, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly NotReadyForMarriagePredicate Shared = new NotReadyForMarriagePredicate();
        }

        /// <summary>
        /// Another projection of a component to its binding id.
        /// </summary>
        [Serializable]
        internal sealed class ComponentIdAccessor : FSharpFunc<SilsAssemblyComponentItem, string>
        {
            internal ComponentIdAccessor()
            {
            }

            public override string Invoke(SilsAssemblyComponentItem component)
            {
                return component.BackingBinding.Id;
            }

            internal static readonly ComponentIdAccessor Shared = new ComponentIdAccessor();
        }

        /// True for components that have left the ReadyForMarriage phase.
        [Serializable]
        internal sealed class NotReadyForMarriageFilter : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal NotReadyForMarriageFilter()
            {
            }

            /// <summary>
            /// Applies the same test as NotReadyForMarriagePredicate: only
            /// ComponentReadyForMarriage returns false.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                SilsAssemblyComponentPhase phase = component.BackingPhase;
                return !phase.Equals(SilsAssemblyComponentPhase.ComponentReadyForMarriage, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly NotReadyForMarriageFilter Shared = new NotReadyForMarriageFilter();
        }

        /// <summary>
        /// Takes the value out of a (key, component) pair, the shape that Map.toList yields for a
        /// string-keyed map of components.
        /// </summary>
        [Serializable]
        internal sealed class ComponentFromTupleSelector : FSharpFunc<Tuple<string, SilsAssemblyComponentItem>, SilsAssemblyComponentItem>
        {
            internal ComponentFromTupleSelector()
            {
            }

            public override SilsAssemblyComponentItem Invoke(Tuple<string, SilsAssemblyComponentItem> pair)
            {
                return pair.Item2;
            }

            internal static readonly ComponentFromTupleSelector Shared = new ComponentFromTupleSelector();
        }

        /// <summary>
        /// Takes the value out of a (key, assembly) pair and drops the string key.
        /// </summary>
        [Serializable]
        internal sealed class AssemblyFromTupleSelector : FSharpFunc<Tuple<string, SilsAssemblyItem>, SilsAssemblyItem>
        {
            internal AssemblyFromTupleSelector()
            {
            }

            public override SilsAssemblyItem Invoke(Tuple<string, SilsAssemblyItem> pair)
            {
                return pair.Item2;
            }

            internal static readonly AssemblyFromTupleSelector Shared = new AssemblyFromTupleSelector();
        }

        /// True for staged components.
        [Serializable]
        internal sealed class ComponentCodeFilter : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal ComponentCodeFilter()
            {
            }

            /// <summary>
            /// Tests the phase alone; neither admission nor a consumed-by id is consulted.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                SilsAssemblyComponentPhase phase = component.BackingPhase;
                return phase.Equals(SilsAssemblyComponentPhase.ComponentStaged, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly ComponentCodeFilter Shared = new ComponentCodeFilter();
        }

        /// True for components admitted at a scan.
        [Serializable]
        internal sealed class ComponentPhaseFilterB : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal ComponentPhaseFilterB()
            {
            }

            /// <summary>
            /// Looks at the admitted-at-scan value alone, so a component counts as admitted
            /// whatever its phase.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                return (object)component.BackingAdmittedAtScan != null;
            }

            internal static readonly ComponentPhaseFilterB Shared = new ComponentPhaseFilterB();
        }

        /// True for consumed components.
        [Serializable]
        internal sealed class ComponentPhaseFilterC : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal ComponentPhaseFilterC()
            {
            }

            /// <summary>
            /// Phase-only test; a consumed component counts here whether or not it was ever
            /// admitted.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                SilsAssemblyComponentPhase phase = component.BackingPhase;
                return phase.Equals(SilsAssemblyComponentPhase.ComponentConsumed, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly ComponentPhaseFilterC Shared = new ComponentPhaseFilterC();
        }

        /// True for admitted components not yet consumed.
        [Serializable]
        internal sealed class ActiveLinkedPredicate : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal ActiveLinkedPredicate()
            {
            }

            /// <summary>
            /// Needs both an admitted-at-scan value and a phase other than ComponentConsumed; a
            /// component that was never admitted returns false before its phase is read.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                if ((object)component.BackingAdmittedAtScan != null)
                {
                    SilsAssemblyComponentPhase phase = component.BackingPhase;
                    return !phase.Equals(SilsAssemblyComponentPhase.ComponentConsumed, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }

            internal static readonly ActiveLinkedPredicate Shared = new ActiveLinkedPredicate();
        }

        /// True for assemblies awaiting marriage.
        [Serializable]
        internal sealed class AssemblyPhaseFilterA : FSharpFunc<SilsAssemblyItem, bool>
        {
            internal AssemblyPhaseFilterA()
            {
            }

            /// <summary>
            /// True only for the AssemblyAwaitingMarriage phase; admission is not checked.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem assembly)
            {
                SilsAssemblyPhase phase = assembly.Phase;
                return phase.Equals(SilsAssemblyPhase.AssemblyAwaitingMarriage, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly AssemblyPhaseFilterA Shared = new AssemblyPhaseFilterA();
        }

        /// True for assemblies admitted at a scan.
        [Serializable]
        internal sealed class AssemblyPhaseFilterB : FSharpFunc<SilsAssemblyItem, bool>
        {
            internal AssemblyPhaseFilterB()
            {
            }

            /// <summary>
            /// Checks only the carrier admitted-at-scan value and ignores the phase.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem assembly)
            {
                return (object)assembly.CarrierAdmittedAtScan != null;
            }

            internal static readonly AssemblyPhaseFilterB Shared = new AssemblyPhaseFilterB();
        }

        /// True for exited assemblies.
        [Serializable]
        internal sealed class AssemblyPhaseFilterC : FSharpFunc<SilsAssemblyItem, bool>
        {
            internal AssemblyPhaseFilterC()
            {
            }

            /// <summary>
            /// True only for the AssemblyExited phase, whether or not the assembly was admitted.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem assembly)
            {
                SilsAssemblyPhase phase = assembly.Phase;
                return phase.Equals(SilsAssemblyPhase.AssemblyExited, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly AssemblyPhaseFilterC Shared = new AssemblyPhaseFilterC();
        }

        /// True for admitted assemblies that have not exited.
        [Serializable]
        internal sealed class ActiveAssemblyPredicate : FSharpFunc<SilsAssemblyItem, bool>
        {
            internal ActiveAssemblyPredicate()
            {
            }

            /// <summary>
            /// An assembly counts as active when it has a carrier admitted-at-scan value and has
            /// not reached AssemblyExited; an unadmitted assembly returns false whatever its phase.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem assembly)
            {
                if ((object)assembly.CarrierAdmittedAtScan != null)
                {
                    SilsAssemblyPhase phase = assembly.Phase;
                    return !phase.Equals(SilsAssemblyPhase.AssemblyExited, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }

            internal static readonly ActiveAssemblyPredicate Shared = new ActiveAssemblyPredicate();
        }

        /// True for assemblies admitted at a scan.
        [Serializable]
        internal sealed class AssemblyPhaseFilterE : FSharpFunc<SilsAssemblyItem, bool>
        {
            internal AssemblyPhaseFilterE()
            {
            }

            /// <summary>
            /// Applies the same admission-only test as AssemblyPhaseFilterB.
            /// </summary>
            public override bool Invoke(SilsAssemblyItem assembly)
            {
                return (object)assembly.CarrierAdmittedAtScan != null;
            }

            internal static readonly AssemblyPhaseFilterE Shared = new AssemblyPhaseFilterE();
        }

        /// True for staged components.
        [Serializable]
        internal sealed class StagedPhaseFilter : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal StagedPhaseFilter()
            {
            }

            /// <summary>
            /// Supplies the staged count in TypeCountsBuilder, by phase alone.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                SilsAssemblyComponentPhase phase = component.BackingPhase;
                return phase.Equals(SilsAssemblyComponentPhase.ComponentStaged, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly StagedPhaseFilter Shared = new StagedPhaseFilter();
        }

        /// True for components admitted at a scan.
        [Serializable]
        internal sealed class HasFrmFilter : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal HasFrmFilter()
            {
            }

            /// <summary>
            /// Supplies the admitted count in TypeCountsBuilder; it checks admission only, not
            /// phase.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                return (object)component.BackingAdmittedAtScan != null;
            }

            internal static readonly HasFrmFilter Shared = new HasFrmFilter();
        }

        /// True for consumed components.
        [Serializable]
        internal sealed class ConsumedPhaseFilter : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal ConsumedPhaseFilter()
            {
            }

            /// <summary>
            /// Supplies the consumed count in TypeCountsBuilder, by phase alone.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                SilsAssemblyComponentPhase phase = component.BackingPhase;
                return phase.Equals(SilsAssemblyComponentPhase.ComponentConsumed, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly ConsumedPhaseFilter Shared = new ConsumedPhaseFilter();
        }

        /// True for admitted components not yet consumed.
        [Serializable]
        internal sealed class ActiveLinkedFilter : FSharpFunc<SilsAssemblyComponentItem, bool>
        {
            internal ActiveLinkedFilter()
            {
            }

            /// <summary>
            /// Supplies the active count in TypeCountsBuilder: admitted and not consumed.
            /// </summary>
            public override bool Invoke(SilsAssemblyComponentItem component)
            {
                if ((object)component.BackingAdmittedAtScan != null)
                {
                    SilsAssemblyComponentPhase phase = component.BackingPhase;
                    return !phase.Equals(SilsAssemblyComponentPhase.ComponentConsumed, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }

            internal static readonly ActiveLinkedFilter Shared = new ActiveLinkedFilter();
        }

        /// Per-product-type counts over one group of components. The group is
        /// consistent when every component is either staged or admitted, and
        /// every admitted component is either still active or consumed.
        [Serializable]
        internal sealed class TypeCountsBuilder : FSharpFunc<Tuple<string, FSharpList<SilsAssemblyComponentItem>>, SilsAssemblyTypeCounts>
        {
            internal TypeCountsBuilder()
            {
            }

            /// <summary>
            /// The input is one (productType, components) group; each of the four counts filters
            /// the whole list, so every group costs four passes plus the length reads.
            /// </summary>
            public override SilsAssemblyTypeCounts Invoke(Tuple<string, FSharpList<SilsAssemblyComponentItem>> group)
            {
                string productType = group.Item1;
                FSharpList<SilsAssemblyComponentItem> components = group.Item2;
                int stagedCount = ListModule.Filter<SilsAssemblyComponentItem>(StagedPhaseFilter.Shared, components).Length;
                int admittedCount = ListModule.Filter<SilsAssemblyComponentItem>(HasFrmFilter.Shared, components).Length;
                int consumedCount = ListModule.Filter<SilsAssemblyComponentItem>(ConsumedPhaseFilter.Shared, components).Length;
                int activeCount = ListModule.Filter<SilsAssemblyComponentItem>(ActiveLinkedFilter.Shared, components).Length;
                bool consistent;
                // Every component must fall in exactly one of staged or admitted. A component that
                // is both is counted twice and pushes the sum above the length, one that is
                // neither pulls it below, and either case fails the check.
                if (components.Length == stagedCount + admittedCount)
                {
                    // Admitted components must then split exactly into active and consumed; a
                    // consumed component that was never admitted raises the consumed count but not
                    // the admitted one, so this fails. Example: five components, two staged and
                    // three admitted, two of them active and one consumed, give 5 = 2 + 3 and 3 =
                    // 2 + 1, so the group is consistent.
                    consistent = admittedCount == activeCount + consumedCount;
                }
                else
                {
                    consistent = false;
                }
                // The kind is fixed to "component" for every group this builder produces, and the
                // counts go in the order total, staged, admitted, active, consumed, with the
                // consistency flag last.
                return new SilsAssemblyTypeCounts(
                    productType,
                    "component",
                    components.Length,
                    stagedCount,
                    admittedCount,
                    activeCount,
                    consumedCount,
                    0,
                    consistent);
            }

            internal static readonly TypeCountsBuilder Shared = new TypeCountsBuilder();
        }

        [Serializable]
        internal sealed class ComponentGroupKeySelector : FSharpFunc<Tuple<string, FSharpList<SilsAssemblyComponentItem>>, string>
        {
            internal ComponentGroupKeySelector()
            {
            }

            /// <summary>
            /// Reads the key of a (productType, components) group, the same tuple shape that
            /// TypeCountsBuilder takes.
            /// </summary>
            public override string Invoke(Tuple<string, FSharpList<SilsAssemblyComponentItem>> group)
            {
                return group.Item1;
            }

            internal static readonly ComponentGroupKeySelector Shared = new ComponentGroupKeySelector();
        }

        [Serializable]
        internal sealed class ComponentItemKeySelector : FSharpFunc<SilsAssemblyComponentItem, string>
        {
            internal ComponentItemKeySelector()
            {
            }

            /// <summary>
            /// Returns the binding's product type, the value that TypeCountsBuilder expects as
            /// Item1 of each group.
            /// </summary>
            public override string Invoke(SilsAssemblyComponentItem component)
            {
                return component.BackingBinding.ProductType;
            }

            internal static readonly ComponentItemKeySelector Shared = new ComponentItemKeySelector();
        }

        [Serializable]
        internal sealed partial class AcceptAllAssemblies : FSharpFunc<SilsAssemblyItem, bool>
        {
            /// <summary>
            /// Takes no arguments and stores no fields, so instances carry no captured state.
            /// </summary>
            internal AcceptAllAssemblies()
            {
            }
        }
    }
}
