/*
 * Holds one typed snapshot input as an immutable F# record: an epoch label plus two string-keyed
 * maps, one of scalar values and one of boolean validity flags. The constructor stores the three
 * references as given, and the public properties only read them back. Equality, hashing and
 * ordering are structural over the same three fields, so two inputs with the same label and equal
 * maps can stand in for each other as set elements or map keys. Ordering compares the label first,
 * then the values, then the validity flags, and stops at the first difference.
 */
namespace Melronor.Runtime
{
    using global::System;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// The field indexes in the CompilationMapping attributes below (0, 1, 2) give the record's
    /// field order, which matches the constructor's parameter order and the order Equals and
    /// CompareTo check the fields in.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [global::System.Serializable]
    public sealed class TypedSnapshotInput : global::System.IEquatable<global::Melronor.Runtime.TypedSnapshotInput>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Runtime.TypedSnapshotInput>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Epoch
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return epochLabel;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string epochLabel;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> Values
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return scalarValues;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> scalarValues;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public global::Microsoft.FSharp.Collections.FSharpMap<string, bool> Validity
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return validityFlags;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpMap<string, bool> validityFlags;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties,
            typeof(global::Melronor.Runtime.TypedSnapshotInput))]
        public TypedSnapshotInput(string epoch, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> values, global::Microsoft.FSharp.Collections.FSharpMap<string, bool> validity)
        {
            epochLabel = epoch;
            scalarValues = values;
            validityFlags = validity;
        }

        public override string ToString()
        {
            // The "%+A" format prints the record with its field names through F# structured
            // formatting, so the cost grows with the size of both maps.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.TypedSnapshotInput, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.TypedSnapshotInput, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Runtime.TypedSnapshotInput>("%+A")).Invoke(this);
        }

        public int CompareTo(global::Melronor.Runtime.TypedSnapshotInput obj)
        {
            // Null handling: a non-null instance sorts after null and returns 1, null sorts before
            // non-null and returns -1, and two nulls return 0.
            if (this != null)
            {
                if (obj != null)
                {
                    // Ordinal comparison works on UTF-16 code units, so "B" (66) sorts before "a"
                    // (97), and a null label sorts before any non-null label.
                    int num = string.CompareOrdinal(epochLabel, obj.epochLabel);
                    // Only the sign matters here. The raw ordinal difference is returned
                    // unchanged, so callers must not expect only -1, 0 or 1.
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    // The maps use F# generic comparison, which walks the entries of both maps in
                    // key order and compares each key and then its value.
                    int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, scalarValues, obj.scalarValues);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    // The validity flags decide the order only when both the label and the values
                    // tie.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, validityFlags, obj.validityFlags);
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
        /// This is a direct cast, so an object of another type throws InvalidCastException. A null
        /// argument casts to null and returns 1 through the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((global::Melronor.Runtime.TypedSnapshotInput)obj);
        }

        /// <summary>
        /// Gives the same ordering as CompareTo(TypedSnapshotInput), but the caller's comparer is
        /// passed down to both map comparisons. The label is still compared ordinally and ignores
        /// comp.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Runtime.TypedSnapshotInput obj2 = (global::Melronor.Runtime.TypedSnapshotInput)obj;
            if (this != null)
            {
                if ((global::Melronor.Runtime.TypedSnapshotInput)obj != null)
                {
                    int num = string.CompareOrdinal(epochLabel, obj2.epochLabel);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, scalarValues, obj2.scalarValues);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, validityFlags, obj2.validityFlags);
                }

                return 1;
            }

            if ((global::Melronor.Runtime.TypedSnapshotInput)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds the field hashes in reverse field order (validity, values, then label). Each step
        /// sets num to -1640531527 + h + (num &lt;&lt; 6) + (num &gt;&gt; 2), and the sums wrap on
        /// overflow. Starting from num = 0, the first step gives -1640531527 + h(validity). Each
        /// later step mixes in the previous num, so all three fields affect the result.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                int num2 = -1640531527;
                int num3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, validityFlags);
                int num4 = num;
                int num5 = num3 + ((num4 << 6) + (num4 >> 2));
                num = num2 + num5;
                int num6 = -1640531527;
                int num7 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, scalarValues);
                int num8 = num;
                int num9 = num7 + ((num8 << 6) + (num8 >> 2));
                num = num6 + num9;
                int num10 = -1640531527;
                // The label hash ignores comp and uses string.GetHashCode, which .NET Core
                // randomizes per process, so these hashes must not be persisted or compared across
                // runs. A null label contributes 0.
                string text = epochLabel;
                int num11;
                if (text == null)
                {
                    num11 = 0;
                }
                else
                {
                    num11 = ((object)text).GetHashCode();
                }

                int num13 = num;
                int num14 = (num13 << 6) + (num13 >> 2);
                num = num10 + (num11 + num14);
                return num;
            }

            return 0;
        }

        public override int GetHashCode()
        {
            // The default hash uses F#'s generic equality comparer, so records with the same label
            // and equal maps hash alike.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the cheap ordinal label comparison before either map and returns false at the
        /// first field that differs.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.TypedSnapshotInput obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(epochLabel, obj.epochLabel))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, scalarValues, obj.scalarValues))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, validityFlags, obj.validityFlags);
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
            // Using "as" makes an argument of another type, or null, give false instead of
            // throwing, unlike CompareTo(object).
            global::Melronor.Runtime.TypedSnapshotInput typedSnapshotInput = obj as global::Melronor.Runtime.TypedSnapshotInput;
            if (typedSnapshotInput != null)
            {
                return Equals(typedSnapshotInput, comp);
            }

            return false;
        }

        /// <summary>
        /// Uses the equivalence-relation form of F# generic equality, so a value compares equal to
        /// itself even if it holds a floating-point NaN, as IEquatable requires. Equals(obj, comp)
        /// defers to the given comparer instead.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.TypedSnapshotInput obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(epochLabel, obj.epochLabel))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(scalarValues, obj.scalarValues))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(validityFlags, obj.validityFlags);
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
            // A foreign type or null gives false here, as in the comparer overload.
            global::Melronor.Runtime.TypedSnapshotInput typedSnapshotInput = obj as global::Melronor.Runtime.TypedSnapshotInput;
            if (typedSnapshotInput != null)
            {
                return Equals(typedSnapshotInput);
            }

            return false;
        }
    }
}
