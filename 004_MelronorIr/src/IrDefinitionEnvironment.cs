/*
 * Defines three immutable value types that support structural equality, ordering and hashing, so
 * instances can be compared, sorted or used as keys in F# maps and sets. One type pairs a system
 * name and a qualified name with an observe declaration and a scalar field. The other two hold an
 * F# map of scalar values by name with a string set called a write mask, and the third adds a
 * string-to-string receipts map and an applied flag. Each type orders its fields by a fixed
 * precedence and folds them into one hash the same way. Equals, CompareTo and GetHashCode agree on
 * which fields count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Record of four fields, each set once by the constructor and exposed read-only. Two instances
    /// are equal only when all four fields match, and they order by system name, then qualified
    /// name, then declaration, then field.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class IrScopedObserve : IEquatable<IrScopedObserve>, IStructuralEquatable, IComparable<IrScopedObserve>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// First sort key, compared ordinally, so upper-case letters sort before lower-case ones
        /// ("B" &lt; "a").
        /// </summary>
        internal string systemName;
        internal string qualifiedName;
        internal ObserveDecl declaration;
        internal IrScalarField scalarField;

        public string SystemName { get { return systemName; } }
        public string QualifiedName { get { return qualifiedName; } }
        public ObserveDecl Declaration { get { return declaration; } }
        public IrScalarField Field { get { return scalarField; } }

        /// <summary>
        /// Tells the .NET trimmer to keep every field and property of this type, so
        /// reflection-based formatting and serialization still find them after trimming.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.IrScopedObserve))]
        public IrScopedObserve(string systemName, string qualifiedName, ObserveDecl declaration, IrScalarField field)
        {
            this.systemName = systemName;
            this.qualifiedName = qualifiedName;
            this.declaration = declaration;
            this.scalarField = field;
        }

        /// <summary>
        /// Uses F# structured "%+A" formatting, which prints the record with its field names and
        /// nested values, rather than the default type name.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrScopedObserve, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrScopedObserve, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.IrScopedObserve>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic comparison: the first field that differs decides the sign, and later
        /// fields are not looked at. For example, ("a","x",…) against ("a","y",…) returns a
        /// negative value from the qualified-name step without touching the declaration.
        /// </summary>
        public int CompareTo(IrScopedObserve obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    global::System.Collections.IComparer comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // string.CompareOrdinal treats a null string as less than any non-null string,
                    // so a missing system name sorts first.
                    num = string.CompareOrdinal(systemName, obj.systemName);
                    if (num < 0)
                        return num;
                    if (num > 0)
                        return num;

                    comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int num2 = string.CompareOrdinal(qualifiedName, obj.qualifiedName);
                    if (num2 < 0)
                        return num2;
                    if (num2 > 0)
                        return num2;
                    comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int num3;
                    ObserveDecl a = declaration;
                    ObserveDecl b = obj.declaration;
                    // The declaration and scalar field are compared through their own
                    // comparer-taking CompareTo, passing the F# generic comparer so nested values
                    // follow F# comparison rules.
                    num3 = a.CompareTo(b, comparer);
                    if (num3 < 0)
                        return num3;
                    if (num3 > 0)
                        return num3;
                    comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    return scalarField.CompareTo(obj.scalarField, comparer);
                }
                else
                {
                    // A non-null instance always sorts after null; two nulls compare equal below.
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
        /// Casts before delegating, so passing an object of another type throws
        /// InvalidCastException, while null casts cleanly and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((IrScopedObserve)obj);
        }
        /// <summary>
        /// Same precedence as the typed overload, but the caller's comparer is passed down to the
        /// declaration and field comparisons instead of the F# generic comparer; the two strings
        /// are still compared ordinally.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            IrScopedObserve val = (IrScopedObserve)obj;
            if (this != null)
            {
                if ((IrScopedObserve)obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(systemName, val.systemName);
                    if (num < 0)
                        return num;
                    if (num > 0)
                        return num;

                    int num2 = string.CompareOrdinal(qualifiedName, val.qualifiedName);
                    if (num2 < 0)
                        return num2;
                    if (num2 > 0)
                        return num2;
                    int num3;
                    ObserveDecl a = declaration;
                    ObserveDecl b = val.declaration;
                    num3 = a.CompareTo(b, comp);
                    // A non-zero declaration result wins; only a tie falls through to comparing
                    // the scalar fields.
                    return num3 < 0 ? num3 : num3 > 0 ? num3 : scalarField.CompareTo(val.scalarField, comp);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((IrScopedObserve)obj != null)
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
        /// Combines the field hashes in reverse order of comparison precedence: scalar field,
        /// declaration, qualified name, system name. Each step adds the constant, the new field's
        /// hash, and the running value shifted left by 6 plus shifted right by 2, so field order
        /// changes the result.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                IStructuralEquatable structuralEquatable = scalarField;

                // Worked first step: num starts at 0, so the shift terms are 0 and num becomes the
                // constant plus the field's hash. If that hash is 5, num is the constant plus 5,
                // and int arithmetic wraps silently on overflow.
                num = -1640531527 + (structuralEquatable.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                structuralEquatable = declaration;
                num = -1640531527 + (structuralEquatable.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // A null name adds 0 rather than throwing. String hashes use the default string
                // hash, which matches the ordinal string.Equals used in Equals.
                num = -1640531527 + ((qualifiedName == null ? 0 : qualifiedName.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((systemName == null ? 0 : systemName.GetHashCode()) + ((num << 6) + (num >> 2)));
                return num;
            }
            else
            {
                return 0;
            }
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Fields are checked in the same order as CompareTo, stopping at the first mismatch. The
        /// two names use ordinal string.Equals, while the declaration and field use the supplied
        /// comparer.
        /// </summary>
        public bool Equals(IrScopedObserve obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(systemName, obj.systemName))
                    {
                        if (string.Equals(qualifiedName, obj.qualifiedName))
                        {
                            ObserveDecl b = declaration;
                            ObserveDecl val = obj.declaration;
                            if (b.Equals(val, comp))
                            {
                                return scalarField.Equals(obj.scalarField, comp);
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            // Reached only when this is null, in which case only a null argument counts as equal.
            return obj == null;
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            // An argument of another type, or null, gives false rather than throwing.
            IrScopedObserve val = obj as IrScopedObserve;
            return val != null && Equals(val, comp);
        }

        /// <summary>
        /// Same checks as the comparer overload, but the declaration and field use their own
        /// parameterless Equals, so the two overloads can disagree if those types treat a comparer
        /// differently.
        /// </summary>
        public bool Equals(IrScopedObserve obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(systemName, obj.systemName))
                    {
                        if (string.Equals(qualifiedName, obj.qualifiedName))
                        {
                            return declaration.Equals(obj.declaration) && scalarField.Equals(obj.scalarField);
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Routes through the typed overload. A non-matching type becomes null there and so returns
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as IrScopedObserve);
        }
    }

    /// <summary>
    /// Pairs a name-to-value map with a set of names. Equality, ordering and hashing all depend on
    /// both members, with the map taking precedence when ordering.
    /// </summary>
    [Serializable]
    public sealed class TokenAssignmentPatch : IEquatable<TokenAssignmentPatch>, IStructuralEquatable, IComparable<TokenAssignmentPatch>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// F# immutable map, so its contents are already sorted by key. This makes comparison and
        /// hashing depend only on its contents, not on insertion order.
        /// </summary>
        internal FSharpMap<string, ScalarValue> values;
        /// <summary>
        /// Set of names, compared and hashed as a whole set rather than member by member here.
        /// </summary>
        internal FSharpSet<string> writeMask;

        public FSharpMap<string, ScalarValue> Values { get { return values; } }
        public FSharpSet<string> WriteMask { get { return writeMask; } }

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.TokenAssignmentPatch))]
        public TokenAssignmentPatch(FSharpMap<string, ScalarValue> values, FSharpSet<string> writeMask)
        {
            this.values = values;
            this.writeMask = writeMask;
        }

        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.TokenAssignmentPatch, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.TokenAssignmentPatch, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.TokenAssignmentPatch>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares the values maps with F# generic comparison first; the write masks are consulted
        /// only when the maps tie.
        /// </summary>
        public int CompareTo(TokenAssignmentPatch obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // GenericComparisonWithComparerIntrinsic walks the map structurally, so two
                    // maps built from the same pairs in different orders compare as 0.
                    int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, values, obj.values);
                    return num < 0 ? num : num > 0 ? num : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, writeMask, obj.writeMask);
                }
                else
                {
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
        /// Throws InvalidCastException for a foreign type; null yields 1, because the non-null
        /// instance sorts after it.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((TokenAssignmentPatch)obj);
        }
        /// <summary>
        /// Same two-step precedence as the typed overload, but the caller's comparer drives both
        /// the map and the set comparison.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            TokenAssignmentPatch val = (TokenAssignmentPatch)obj;
            if (this != null)
            {
                if ((TokenAssignmentPatch)obj != null)
                {
                    int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, values, val.values);
                    return num < 0 ? num : num > 0 ? num : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, writeMask, val.writeMask);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((TokenAssignmentPatch)obj != null)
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
        /// Hashes the write mask first and the values map second, in the reverse of comparison
        /// order. Each step uses the same constant-plus-shift mixing as the other types.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Starting from 0, this step reduces to the constant plus the write mask's hash;
                // the values step then mixes that result in through the shifts.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, writeMask) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, values) + ((num << 6) + (num >> 2)));
                return num;
            }
            else
            {
                return 0;
            }
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Both members must be equal under the supplied comparer; a null argument is unequal to a
        /// non-null instance.
        /// </summary>
        public bool Equals(TokenAssignmentPatch obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, values, obj.values) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, writeMask, obj.writeMask);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Returns false for null or a foreign type without calling the typed overload.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            TokenAssignmentPatch val = obj as TokenAssignmentPatch;
            return val != null && Equals(val, comp);
        }

        /// <summary>
        /// Uses F# equivalence-relation equality, under which a floating-point NaN equals itself.
        /// This keeps Equals usable as a key equality for dictionaries.
        /// </summary>
        public bool Equals(TokenAssignmentPatch obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(values, obj.values) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(writeMask, obj.writeMask);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Routes through the typed overload via an as-cast, so a mismatched type returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as TokenAssignmentPatch);
        }
    }

    /// <summary>
    /// Extends the values map and write mask with a map of receipts and a flag saying whether the
    /// values were applied. The four members form one value whose identity is all four together.
    /// </summary>
    [Serializable]
    public sealed class AssignmentApplication : IEquatable<AssignmentApplication>, IStructuralEquatable, IComparable<AssignmentApplication>, IComparable, IStructuralComparable
    {
        internal FSharpMap<string, ScalarValue> values;
        internal FSharpSet<string> writeMask;
        /// <summary>
        /// String-to-string map, compared and hashed structurally after the values map and write
        /// mask.
        /// </summary>
        internal FSharpMap<string, string> receipts;
        /// <summary>
        /// Takes part in equality, ordering and hashing like the other members, so two
        /// otherwise-identical instances differ if only this flag differs.
        /// </summary>
        internal bool applied;

        public FSharpMap<string, ScalarValue> Values { get { return values; } }
        public FSharpSet<string> WriteMask { get { return writeMask; } }
        public FSharpMap<string, string> Receipts { get { return receipts; } }
        public bool Applied { get { return applied; } }

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.AssignmentApplication))]
        public AssignmentApplication(FSharpMap<string, ScalarValue> values, FSharpSet<string> writeMask, FSharpMap<string, string> receipts, bool applied)
        {
            this.values = values;
            this.writeMask = writeMask;
            this.receipts = receipts;
            this.applied = applied;
        }

        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.AssignmentApplication, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.AssignmentApplication, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.AssignmentApplication>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic over values, then write mask, then receipts, then the flag. Each step
        /// returns as soon as it gives a non-zero result.
        /// </summary>
        public int CompareTo(AssignmentApplication obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, values, obj.values);
                    int num2;
                    if (num < 0)
                        return num;
                    if (num > 0)
                        return num;

                    num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, writeMask, obj.writeMask);
                    int num3;
                    if (num2 < 0)
                        return num2;
                    if (num2 > 0)
                        return num2;

                    num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, receipts, obj.receipts);
                    // The flag is compared last, with false ordered before true. For example,
                    // applied true against false returns 1, and true against true returns 0.
                    return num3 < 0 ? num3 : num3 > 0 ? num3 : (applied == obj.applied ? 0 : applied ? 1 : -1);
                }
                else
                {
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

        public int CompareTo(object obj)
        {
            return CompareTo((AssignmentApplication)obj);
        }
        /// <summary>
        /// Mirrors the typed overload but threads the caller's comparer through the three
        /// collection comparisons; the flag comparison needs no comparer.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            AssignmentApplication val = (AssignmentApplication)obj;
            if (this != null)
            {
                if ((AssignmentApplication)obj != null)
                {
                    int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, values, val.values);
                    int num2;
                    if (num < 0)
                        return num;
                    if (num > 0)
                        return num;

                    num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, writeMask, val.writeMask);
                    int num3;
                    if (num2 < 0)
                        return num2;
                    if (num2 > 0)
                        return num2;

                    num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, receipts, val.receipts);
                    return num3 < 0 ? num3 : num3 > 0 ? num3 : (applied == val.applied ? 0 : applied ? 1 : -1);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // Reached only when this is null; a non-null argument then sorts after it.
                if ((AssignmentApplication)obj != null)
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
        /// Folds the four members in reverse order: flag, receipts, write mask, values. Each step
        /// combines the constant, the member's hash and the shifted running value.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;

                // The flag adds 1 when true and 0 when false. So the first step gives the constant
                // plus 1, or just the constant.
                num = -1640531527 + ((applied ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, receipts) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, writeMask) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, values) + ((num << 6) + (num >> 2)));
                return num;
            }
            else
            {
                return 0;
            }
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Short-circuits on the first unequal member in the order values, write mask, receipts,
        /// flag, passing the supplied comparer to each collection check.
        /// </summary>
        public bool Equals(AssignmentApplication obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, values, obj.values) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, writeMask, obj.writeMask) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, receipts, obj.receipts) && applied == obj.applied;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            // Returns false for null or a foreign type, matching the other types' object
            // overloads.
            AssignmentApplication val = obj as AssignmentApplication;
            return val != null && Equals(val, comp);
        }

        /// <summary>
        /// Uses F# equivalence-relation equality for the three collections and plain equality for
        /// the flag. This is consistent with the parameterless GetHashCode used for dictionary
        /// keys.
        /// </summary>
        public bool Equals(AssignmentApplication obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(values, obj.values) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(writeMask, obj.writeMask) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(receipts, obj.receipts) && applied == obj.applied;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Routes through the typed overload; a non-matching type becomes null and so yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as AssignmentApplication);
        }
    }
}
