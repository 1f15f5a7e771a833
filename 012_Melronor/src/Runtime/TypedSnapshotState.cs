/*
 * Pairs a scan kernel state with a string-keyed map of boolean pulse states, as an immutable F#
 * record of two fields. Ordering compares the kernel first and uses the pulse map only when the
 * kernels tie. Equality checks the same two fields in the same order, and the hash folds in the
 * pulse map before the kernel. Any change to the state means building a new instance, since the
 * constructor only stores the two references.
 */
namespace Melronor.Runtime
{
    using global::System;
    using Microsoft.FSharp.Core;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [global::System.Serializable]
    public sealed class TypedSnapshotState : global::System.IEquatable<global::Melronor.Runtime.TypedSnapshotState>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Runtime.TypedSnapshotState>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public global::Melronor.Runtime.ScanState Kernel
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return kernelState;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Melronor.Runtime.ScanState kernelState;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.BooleanPulseState> PulseHistory
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return pulseHistoryMap;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.BooleanPulseState> pulseHistoryMap;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties,
            typeof(global::Melronor.Runtime.TypedSnapshotState))]
        public TypedSnapshotState(global::Melronor.Runtime.ScanState kernel, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.BooleanPulseState> pulseHistory)
        {
            kernelState = kernel;
            pulseHistoryMap = pulseHistory;
        }

        public override string ToString()
        {
            // The "%+A" format prints both fields with their names, including the whole pulse map.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.TypedSnapshotState, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.TypedSnapshotState, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Runtime.TypedSnapshotState>("%+A")).Invoke(this);
        }

        public int CompareTo(global::Melronor.Runtime.TypedSnapshotState obj)
        {
            // A non-null state sorts after null and returns 1, null sorts before non-null and
            // returns -1, and two nulls return 0.
            if (this != null)
            {
                if (obj != null)
                {
                    // Passing F#'s generic comparer selects ScanState's comparer-aware CompareTo,
                    // so the kernel is compared structurally.
                    int num = kernelState.CompareTo((object)obj.kernelState, LanguagePrimitives.GenericComparer);
                    // Any nonzero result is returned as it is, so only its sign is meaningful.
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    // The pulse history breaks ties only. The map is compared entry by entry in
                    // key order.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, pulseHistoryMap, obj.pulseHistoryMap);
                }

                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// A direct cast: an object of another type throws InvalidCastException, while null returns
        /// 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((global::Melronor.Runtime.TypedSnapshotState)obj);
        }

        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Runtime.TypedSnapshotState obj2 = (global::Melronor.Runtime.TypedSnapshotState)obj;
            if (this != null)
            {
                if ((global::Melronor.Runtime.TypedSnapshotState)obj != null)
                {
                    // The caller's comparer goes to both the kernel and the map comparison, so a
                    // custom comparer applies to both fields.
                    int num = kernelState.CompareTo((object)obj2.kernelState, comp);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, pulseHistoryMap, obj2.pulseHistoryMap);
                }

                return 1;
            }

            if ((global::Melronor.Runtime.TypedSnapshotState)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Two-step fold, pulse map first: num = -1640531527 + h(pulse map), then num = -1640531527
        /// + h(kernel) + (num &lt;&lt; 6) + (num &gt;&gt; 2), with the sums wrapping on overflow.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                int num2 = -1640531527;
                int num3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, pulseHistoryMap);
                int num4 = num;
                int num5 = num3 + ((num4 << 6) + (num4 >> 2));
                num = num2 + num5;
                int num6 = -1640531527;
                int num7 = kernelState.GetHashCode(comp);
                int num8 = num;
                int num9 = num7 + ((num8 << 6) + (num8 >> 2));
                num = num6 + num9;
                return num;
            }

            return 0;
        }

        public override int GetHashCode()
        {
            // The default hash uses F#'s generic equality comparer, so states that compare equal
            // through Equals hash alike.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(global::Melronor.Runtime.TypedSnapshotState obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    global::Melronor.Runtime.ScanState one = kernelState;
                    global::Melronor.Runtime.ScanState other = obj.kernelState;
                    // The kernel is compared first with comp, and the pulse map is checked only if
                    // the kernels match.
                    if (one.Equals(other, comp))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, pulseHistoryMap, obj.pulseHistoryMap);
                    }

                    return false;
                }

                return false;
            }

            return !(obj != null);
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Runtime.TypedSnapshotState typedSnapshotState = obj as global::Melronor.Runtime.TypedSnapshotState;
            if (typedSnapshotState != null)
            {
                return Equals(typedSnapshotState, comp);
            }

            return false;
        }

        /// <summary>
        /// Uses ScanState's typed Equals for the kernel and the equivalence-relation form of F#
        /// equality for the map, keeping Equals reflexive.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.TypedSnapshotState obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (kernelState.Equals(obj.kernelState))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(pulseHistoryMap, obj.pulseHistoryMap);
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
            global::Melronor.Runtime.TypedSnapshotState typedSnapshotState = obj as global::Melronor.Runtime.TypedSnapshotState;
            if (typedSnapshotState != null)
            {
                return Equals(typedSnapshotState);
            }

            return false;
        }
    }
}
