/*
 * Bundles what one typed snapshot run needs: a control-project IR, an ordered list of scalar
 * bindings, guard expressions keyed by string, a list of pulse bindings and a set of required
 * input names. Like the input and state records, it is an immutable F# record whose constructor
 * stores all five references unchanged. Equals checks all five fields structurally in declaration
 * order, and the hash folds them in reverse order. Ordering is not worked out field by field here:
 * both CompareTo paths handle nulls and then pass the two plans to
 * PlantFeatures.SnapshotPlanComparer.
 */
namespace Melronor.Runtime
{
    using global::System;
    using Microsoft.FSharp.Core;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [global::System.Serializable]
    public sealed class TypedSnapshotPlan : global::System.IEquatable<global::Melronor.Runtime.TypedSnapshotPlan>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Runtime.TypedSnapshotPlan>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The field indexes 0 to 4 in the CompilationMapping attributes give the record's field
        /// order, which matches the constructor parameters and the order Equals checks the fields
        /// in.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public global::Melronor.Ir.ControlProjectIr Ir
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return controlIr;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Melronor.Ir.ControlProjectIr controlIr;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarBinding> Bindings
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return scalarBindings;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarBinding> scalarBindings;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarExpression> Guards
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return guardExpressions;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarExpression> guardExpressions;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.NamedPulseBinding> PulseBindings
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return pulseBindingList;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.NamedPulseBinding> pulseBindingList;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public global::Microsoft.FSharp.Collections.FSharpSet<string> RequiredInputs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return requiredInputSet;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpSet<string> requiredInputSet;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties,
            typeof(global::Melronor.Runtime.TypedSnapshotPlan))]
        public TypedSnapshotPlan(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarBinding> bindings, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarExpression> guards, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.NamedPulseBinding> pulseBindings, global::Microsoft.FSharp.Collections.FSharpSet<string> requiredInputs)
        {
            controlIr = ir;
            scalarBindings = bindings;
            guardExpressions = guards;
            pulseBindingList = pulseBindings;
            requiredInputSet = requiredInputs;
        }

        public override string ToString()
        {
            // Formats all five fields with their names, including the whole IR, so the output can
            // be large.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.TypedSnapshotPlan, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.TypedSnapshotPlan, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Runtime.TypedSnapshotPlan>("%+A")).Invoke(this);
        }

        public int CompareTo(global::Melronor.Runtime.TypedSnapshotPlan obj)
        {
            // Null ordering follows the same rule as the other snapshot records: non-null after
            // null, and two nulls equal.
            if (this != null)
            {
                if (obj != null)
                {
                    // The order of two non-null plans is whatever
                    // PlantFeatures.SnapshotPlanComparer.CompareSnapshotPlans returns. It is
                    // called with a null third argument and no comparer.
                    return global::PlantFeatures.SnapshotPlanComparer.CompareSnapshotPlans(this, obj, null);
                }

                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        public int CompareTo(object obj)
        {
            // A direct cast: an object of another type throws InvalidCastException, while null
            // returns 1.
            return CompareTo((global::Melronor.Runtime.TypedSnapshotPlan)obj);
        }

        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Runtime.TypedSnapshotPlan obj2 = (global::Melronor.Runtime.TypedSnapshotPlan)obj;
            if (this != null)
            {
                if ((global::Melronor.Runtime.TypedSnapshotPlan)obj != null)
                {
                    // Passes the caller's comparer to the comparer-aware entry point, unlike the
                    // typed overload, which uses none.
                    return global::PlantFeatures.SnapshotPlanComparer.CompareSnapshotPlansWithComparer(comp, this, obj2, null);
                }

                return 1;
            }

            if ((global::Melronor.Runtime.TypedSnapshotPlan)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Mixes the five field hashes last field first (RequiredInputs, PulseBindings, Guards,
        /// Bindings, Ir). Each step sets num to -1640531527 + h + (num &lt;&lt; 6) + (num &gt;&gt;
        /// 2), and the sums wrap on overflow. After the first step num is -1640531527 +
        /// h(RequiredInputs), and each later step folds in the previous num.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                int num2 = -1640531527;
                int num3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, requiredInputSet);
                int num4 = num;
                int num5 = num3 + ((num4 << 6) + (num4 >> 2));
                num = num2 + num5;
                int num6 = -1640531527;
                // The lists and the IR hash themselves with comp, while the set and map go through
                // F# generic hashing with the same comparer.
                int num7 = pulseBindingList.GetHashCode(comp);
                int num8 = num;
                int num9 = num7 + ((num8 << 6) + (num8 >> 2));
                num = num6 + num9;
                int num10 = -1640531527;
                int num11 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, guardExpressions);
                int num12 = num;
                int num13 = num11 + ((num12 << 6) + (num12 >> 2));
                num = num10 + num13;
                int num14 = -1640531527;
                int num15 = scalarBindings.GetHashCode(comp);
                int num16 = num;
                int num17 = num15 + ((num16 << 6) + (num16 >> 2));
                num = num14 + num17;
                int num18 = -1640531527;
                int num19 = controlIr.GetHashCode(comp);
                int num20 = num;
                int num21 = num19 + ((num20 << 6) + (num20 >> 2));
                num = num18 + num21;
                return num;
            }

            return 0;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(global::Melronor.Runtime.TypedSnapshotPlan obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    global::Melronor.Ir.ControlProjectIr controlProjectIr = controlIr;
                    global::Melronor.Ir.ControlProjectIr obj2 = obj.controlIr;
                    // Casting to object selects the Equals overload that takes an
                    // IEqualityComparer, so comp reaches values nested inside the IR.
                    if (controlProjectIr.Equals((object)obj2, comp))
                    {
                        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarBinding> obj3 = scalarBindings;
                        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarBinding> obj4 = obj.scalarBindings;
                        // The same overload choice for the list, so it is compared element by
                        // element with comp.
                        if (obj3.Equals((object)obj4, comp))
                        {
                            // The guard map is compared with F# generic equality under comp, key
                            // by key.
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, guardExpressions, obj.guardExpressions))
                            {
                                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.NamedPulseBinding> obj5 = pulseBindingList;
                                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.NamedPulseBinding> obj6 = obj.pulseBindingList;
                                if (obj5.Equals((object)obj6, comp))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, requiredInputSet, obj.requiredInputSet);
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

            return !(obj != null);
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Runtime.TypedSnapshotPlan typedSnapshotPlan = obj as global::Melronor.Runtime.TypedSnapshotPlan;
            if (typedSnapshotPlan != null)
            {
                return Equals(typedSnapshotPlan, comp);
            }

            return false;
        }

        /// <summary>
        /// Checks the fields in the same order as Equals(obj, comp), starting with the IR, and
        /// returns false at the first mismatch without comparing the remaining fields.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.TypedSnapshotPlan obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // The IR uses its own typed Equals. The remaining fields use the
                    // equivalence-relation form of F# equality, which keeps the result reflexive
                    // as IEquatable requires.
                    if (controlIr.Equals(obj.controlIr))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(scalarBindings, obj.scalarBindings))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(guardExpressions, obj.guardExpressions))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(pulseBindingList, obj.pulseBindingList))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(requiredInputSet, obj.requiredInputSet);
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

            return !(obj != null);
        }

        public override bool Equals(object obj)
        {
            // An argument of another type, or null, gives false instead of throwing.
            global::Melronor.Runtime.TypedSnapshotPlan typedSnapshotPlan = obj as global::Melronor.Runtime.TypedSnapshotPlan;
            if (typedSnapshotPlan != null)
            {
                return Equals(typedSnapshotPlan);
            }

            return false;
        }
    }
}
