/*
 * Defines two immutable value types for an intermediate representation. FbPortMeta is a four-field
 * record describing an input pin of an FB-typed assignment target. Rung is a closed two-case
 * union: FbCallRung wraps an FbCall, and CoilRung holds a bit name, a CoilCondition and an
 * optional comment. Both types implement structural equality, hashing and ordering over their
 * contents, so instances with equal fields can be used interchangeably as dictionary keys, set
 * members or sort inputs. Outside this assembly, rungs can only be built through NewFbCallRung and
 * NewCoilRung, and callers tell the cases apart with IsFbCallRung, IsCoilRung or Tag. Rung
 * ordering is delegated to Patterns.RungComparers, while equality and hashing are worked out here
 * case by case.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ir;

/// <summary>
/// FB 型代入先の入力ピン情報。
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FbPortMeta : IEquatable<FbPortMeta>, IStructuralEquatable, IComparable<FbPortMeta>, IComparable, IStructuralComparable
{
    /// <summary>
    /// First ordering key, compared ordinally, and the last field folded into the hash; it may be
    /// null, which hashes to 0 and sorts before any string under string.CompareOrdinal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string portName;
    /// <summary>
    /// Second ordering key, compared numerically; its raw value is added into the hash unchanged.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int dataKind;
    /// <summary>
    /// Third ordering key, with the same null handling as portName.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string typeText;
    /// <summary>
    /// Optional pair of ints compared last through F# generic comparison, so None differs from any
    /// Some, and two Some values compare their tuple items in order.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<Tuple<int, int>> dimensionBounds;
    
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Name
    {
        [DebuggerNonUserCode]
        get
        {
            return this.portName;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int DataType
    {
        [DebuggerNonUserCode]
        get
        {
            return this.dataKind;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string TypeName
    {
        [DebuggerNonUserCode]
        get
        {
            return this.typeText;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpOption<Tuple<int, int>> Dimension
    {
        [DebuggerNonUserCode]
        get
        {
            return this.dimensionBounds;
        }
    }

    /// <summary>
    /// Stores the four values exactly as given, with no checks; null strings and a None dimension
    /// (which is null) are accepted.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FbPortMeta))]
    public FbPortMeta(string name, int dataType, string typeName, FSharpOption<Tuple<int, int>> dimension)
    {
        this.portName = name;
        this.dataKind = dataType;
        this.typeText = typeName;
        this.dimensionBounds = dimension;
    }

    /// <summary>
    /// Renders the record with F# structured %A formatting, listing its fields; the text is for
    /// display and is not meant to be parsed back.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FbPortMeta, string>>(new PrintfFormat<FSharpFunc<FbPortMeta, string>, Unit, string, string, FbPortMeta>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by portName, then dataKind, then typeText, then dimensionBounds, and returns at the
    /// first key that differs. A null argument sorts before any instance. Example: names "A" and
    /// "B" give a negative result at once, without looking at the other fields.
    /// </summary>
    public int CompareTo(FbPortMeta obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                // An ordinal comparison keeps the order independent of culture; only the sign of
                // the result matters, not its size.
                num = string.CompareOrdinal(this.portName, obj.portName);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2;
                // Yields -1, 0 or 1 without risking subtraction overflow. For dataKind 3 against 5
                // this is 0 - 1 = -1.
                num2 = ((dataKind > obj.dataKind) ? 1 : 0) - ((dataKind < obj.dataKind) ? 1 : 0);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                num = string.CompareOrdinal(this.typeText, obj.typeText);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                // The last key uses the shared F# generic comparer, whereas the IComparer overload
                // passes its own comparer through.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, this.dimensionBounds, obj.dimensionBounds);
            }
            // A non-null instance sorts after null.
            return 1;
        }
        if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Casts without a type test, so a non-null object of another type throws InvalidCastException;
    /// null falls through to the typed overload's null rules.
    /// </summary>
    public int CompareTo(object? obj)
    {
        return this.CompareTo((FbPortMeta)obj);
    }

    /// <summary>
    /// Uses the same key order as the typed overload. The supplied comparer reaches only
    /// dimensionBounds; the strings stay ordinal and dataKind stays numeric.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        FbPortMeta x = (FbPortMeta)obj;
        if (this!=null)
        {
            if ((FbPortMeta)obj != null)
            {
                int num;
                num = string.CompareOrdinal(this.portName, x.portName);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2;
                num2 = ((dataKind > x.dataKind) ? 1 : 0) - ((dataKind < x.dataKind) ? 1 : 0);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                num = string.CompareOrdinal(this.typeText, x.typeText);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.dimensionBounds, x.dimensionBounds);
            }
            return 1;
        }
        if ((FbPortMeta)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Folds the fields in reverse declaration order: dimension, typeText, dataKind, then portName.
    /// Each step adds the field hash plus left- and right-shifted copies of the running value to a
    /// fixed constant, so field position affects the result. Starting from num = 0, the first step
    /// gives -1640531527 plus the dimension hash. Int arithmetic wraps on overflow in the default
    /// unchecked context.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this!=null)
        {
            int num;
            num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.dimensionBounds) + ((num << 6) + (num >> 2)));
            // String hash codes can vary between processes, so these hashes should not be
            // persisted or compared across runs.
            num = -1640531527 + (((this.typeText == null) ? 0 : this.typeText.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (dataKind + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((this.portName == null) ? 0 : this.portName.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }
        return 0;
    }

    /// <summary>
    /// Goes through the F# generic equality comparer, so instances that are equal under
    /// Equals(FbPortMeta) get equal hashes.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the fields in the same order as CompareTo and returns false at the first mismatch.
    /// Strings use ordinal string.Equals, and only dimensionBounds goes through comp. Two nulls
    /// count as equal.
    /// </summary>
    public bool Equals(FbPortMeta obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.portName, obj.portName))
                {
                    if (dataKind == obj.dataKind)
                    {
                        if (string.Equals(this.typeText, obj.typeText))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.dimensionBounds, obj.dimensionBounds);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// Any argument that is not an FbPortMeta, including null, yields false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is FbPortMeta)
        {
            return this.Equals((FbPortMeta)obj, comp);
        }
        return false;
    }

    /// <summary>
    /// Same checks as the comparer overload, but dimensionBounds uses F# equivalence-relation
    /// equality instead of a supplied comparer; for int tuples both give the same answer.
    /// </summary>
    public bool Equals(FbPortMeta obj)
    {
        if (this!=null)
        {
            if (obj != null)
            {
                if (string.Equals(this.portName, obj.portName))
                {
                    if (dataKind == obj.dataKind)
                    {
                        if (string.Equals(this.typeText, obj.typeText))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.dimensionBounds, obj.dimensionBounds);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// Backs object.Equals and hash-based collections; an argument of another type yields false.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        if (obj is FbPortMeta)
        {
            return this.Equals((FbPortMeta)obj);
        }
        return false;
    }
}

/// <summary>
/// Base of a closed union. The internal constructors stop other assemblies from adding cases, and
/// the Tag, hashing and equality code below treat anything that is not a CoilRung as an FbCallRung.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet =CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class Rung : IEquatable<Rung>, IComparable, IComparable<Rung>, IStructuralEquatable, IStructuralComparable
{
    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Rung))]
    internal Rung()
    {
    }

    /// <summary>
    /// Factory for case 0; the FbCall is stored as given, without a null check.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [DebuggerNonUserCode]
    public static Rung NewFbCallRung(FbCall item)
    {
        return new FbCallRung(item);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsFbCallRung
    {
        [DebuggerNonUserCode]
        get
        {
            return this is Rung.FbCallRung;
        }
    }

    /// <summary>
    /// Factory for case 1; all three values are stored as given, and a None comment is represented
    /// by null.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [DebuggerNonUserCode]
    public static Rung NewCoilRung(string _bit, CoilCondition _cond, FSharpOption<string> _comment)
    {
        return new CoilRung(_bit, _cond, _comment);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsCoilRung
    {
        [DebuggerNonUserCode]
        get
        {
            return this is Rung.CoilRung;
        }
    }

    /// <summary>
    /// Case index derived by a type test: 1 for CoilRung and 0 otherwise, matching the UnionCase
    /// numbers on the factories. Equals compares these values before casting.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag
    {
        [DebuggerNonUserCode]
        get
        {
            int result;
            if (this is Rung.CoilRung)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }
    }

    /// <summary>
    /// Text shown by the DebuggerDisplay attributes on the base and both cases, built with F# %A
    /// formatting.
    /// </summary>
    [DebuggerNonUserCode]
    [SpecialName]
    internal object __DebugDisplay()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Rung, string>>(new PrintfFormat<FSharpFunc<Rung, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Rung, string>>(new PrintfFormat<FSharpFunc<Rung, string>, Unit, string, string, Rung>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Handles nulls here: null sorts first and two nulls compare equal. The order of two non-null
    /// rungs comes entirely from Patterns.RungComparers.CompareRungs.
    /// </summary>
    public int CompareTo(Rung obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                return Patterns.RungComparers.CompareRungs(this, obj, null);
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
    /// Casts without a type test, so a non-null object of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object? obj)
    {
        return this.CompareTo((Rung)obj);
    }

    /// <summary>
    /// Uses the same null rules as the typed overload, but hands the supplied comparer to
    /// Patterns.RungComparers.CompareRungsWith for two non-null rungs.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        Rung y = (Rung)obj;
        if (this != null)
        {
            if ((Rung)obj != null)
            {
                return Patterns.RungComparers.CompareRungsWith(comp, this, y, null);
            }
            return 1;
        }
        if ((Rung)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Seeds the running value with the case index, 0 for FbCallRung and 1 for CoilRung, so the
    /// case itself shifts the hash. The payload is then folded with the same add-and-shift step as
    /// FbPortMeta. An FbCallRung hashes only its FbCall, using comp.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this!=null)
        {
            int result;
            int num;
            if (this is Rung.FbCallRung)
            {
                Rung.FbCallRung fbCallRung = (Rung.FbCallRung)this;

                num = 0;
                num = -1640531527 + (fbCallRung.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                result = num;
            }
            else
            {
                Rung.CoilRung coilRung = (Rung.CoilRung)this;

                num = 1;
                // CoilRung fields are folded in reverse order: comment, then cond, then bit. A
                // null bit contributes 0.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, coilRung._comment) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (coilRung._cond.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((coilRung._bit == null) ? 0 : coilRung._bit.GetHashCode()) + ((num << 6) + (num >> 2)));
                result = num;
            }
            return result;
        }
        return 0;
    }

    /// <summary>
    /// Goes through the F# generic equality comparer, so the hash agrees with Equals(Rung).
    /// </summary>
    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares case indices first, so the casts below only run when both sides are the same case;
    /// rungs of different cases are unequal. FbCallRung defers to FbCall.Equals with comp. CoilRung
    /// checks bit ordinally, then cond with comp, then comment, stopping at the first mismatch.
    /// </summary>
    public bool Equals(Rung obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                Rung rung = this;
                int num2;
                if (rung is Rung.CoilRung)
                {
                    num2 = 1;
                }
                else
                {
                    num2 = 0;
                }
                num = num2;
                int num3;
                Rung rung2 = obj;
                int num4;
                if (rung2 is Rung.CoilRung)
                {
                    num4 = 1;
                }
                else
                {
                    num4 = 0;
                }
                num3 = num4;
                if (num == num3)
                {
                    if (this is Rung.FbCallRung)
                    {
                        Rung.FbCallRung fbCallRung = (Rung.FbCallRung)this;
                        Rung.FbCallRung fbCallRung2 = (Rung.FbCallRung)obj;

                        FbCall item = fbCallRung.item;
                        FbCall item2 = fbCallRung2.item;
                        return item.Equals(item2, comp);
                    }
                    Rung.CoilRung coilRung = (Rung.CoilRung)this;
                    Rung.CoilRung coilRung2 = (Rung.CoilRung)obj;

                    if (string.Equals(coilRung._bit, coilRung2._bit))
                    {
                        CoilCondition cond = coilRung._cond;
                        CoilCondition cond2 = coilRung2._cond;

                        if (cond.Equals(cond2, comp))
                        {
                            // Two None comments are equal; None against Some is unequal.
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, coilRung._comment, coilRung2._comment);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// An argument that is not a Rung, including null, yields false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is Rung)
        {
            return this.Equals((Rung)obj, comp);
        }
        return false;
    }

    /// <summary>
    /// Same structure as the comparer overload, but it calls the plain Equals on FbCall and
    /// CoilCondition and uses F# equivalence-relation equality for the comment.
    /// </summary>
    public bool Equals(Rung obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                Rung rung = this;
                int num2;
                if (rung is Rung.CoilRung)
                {
                    num2 = 1;
                }
                else
                {
                    num2 = 0;
                }
                num = num2;
                int num3;
                Rung rung2 = obj;
                int num4;
                if (rung2 is Rung.CoilRung)
                {
                    num4 = 1;
                }
                else
                {
                    num4 = 0;
                }
                num3 = num4;
                if (num == num3)
                {
                    if (this is Rung.FbCallRung)
                    {
                        Rung.FbCallRung fbCallRung = (Rung.FbCallRung)this;
                        Rung.FbCallRung fbCallRung2 = (Rung.FbCallRung)obj;

                        return fbCallRung.item.Equals(fbCallRung2.item);
                    }
                    Rung.CoilRung coilRung = (Rung.CoilRung)this;
                    Rung.CoilRung coilRung2 = (Rung.CoilRung)obj;

                    if (string.Equals(coilRung._bit, coilRung2._bit))
                    {
                        if (coilRung._cond.Equals(coilRung2._cond))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(coilRung._comment, coilRung2._comment);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// Backs object.Equals and hash-based collections; an argument of another type yields false.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        if (obj is Rung)
        {
            return this.Equals((Rung)obj);
        }
        return false;
    }

    /// <summary>
    /// Case 0, which carries a single FbCall; its debugger proxy shows the FbCall as Item.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(Rung.FbCallRungDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class FbCallRung : Rung
    {
        /// <summary>
        /// Read directly by Rung's equality and hashing code and by the debugger proxy, not only
        /// through Item.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FbCall item;

        /// <summary>
        /// Only reachable through Rung.NewFbCallRung from outside the assembly; stores the FbCall
        /// without checks.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Rung))]
        [DebuggerNonUserCode]
        internal FbCallRung(FbCall item)
        {
            this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public FbCall Item
        {
            [DebuggerNonUserCode]
            get
            {
                return this.item;
            }
        }
    }

    /// <summary>
    /// Case 1: a coil bit name, the CoilCondition attached to it and an optional comment, none of
    /// which can change after construction.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(Rung.CoilRungDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class CoilRung : Rung
    {
        /// <summary>
        /// Compared with ordinal string.Equals and hashed last; may be null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _bit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly CoilCondition _cond;

        /// <summary>
        /// A None value is null here, which the F# equality and hash helpers used above accept.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<string> _comment;

        /// <summary>
        /// Only reachable through Rung.NewCoilRung from outside the assembly; stores all three
        /// values without checks.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Rung))]
        [DebuggerNonUserCode]
        internal CoilRung(string _bit, CoilCondition _cond, FSharpOption<string> _comment)
        {
            this._bit = _bit;
            this._cond = _cond;
            this._comment = _comment;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public string bit
        {
            [DebuggerNonUserCode]
            get
            {
                return this._bit;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public CoilCondition cond
        {
            [DebuggerNonUserCode]
            get
            {
                return this._cond;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public FSharpOption<string> comment
        {
            [DebuggerNonUserCode]
            get
            {
                return this._comment;
            }
        }
    }

    /// <summary>
    /// Debugger proxy for FbCallRung that exposes the payload as a browsable Item, while the raw
    /// field stays hidden.
    /// </summary>
    [SpecialName]
    internal class FbCallRungDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Rung.FbCallRung _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Rung))]
        [DebuggerNonUserCode]
        public FbCallRungDebugView(Rung.FbCallRung obj)
        {
            this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public FbCall Item
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj.item;
            }
        }
    }

    /// <summary>
    /// Debugger proxy for CoilRung that shows bit, cond and comment read straight from the case's
    /// hidden fields.
    /// </summary>
    [SpecialName]
    internal class CoilRungDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Rung.CoilRung _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Rung))]
        [DebuggerNonUserCode]
        public CoilRungDebugView(Rung.CoilRung obj)
        {
            this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public string bit
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj._bit;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public CoilCondition cond
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj._cond;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public FSharpOption<string> comment
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj._comment;
            }
        }
    }
}
