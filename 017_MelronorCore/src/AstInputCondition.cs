/*
 * Models an input condition as a closed set of three cases: a comparison holding an operator and a
 * right-hand string, a range holding low and high strings, and a set holding an F# list of
 * strings. Code outside the assembly builds them through the static New factories, because every
 * constructor is internal. Ordering, hashing and equality all check the case number first and then
 * that case's own fields, so values of different cases never compare equal and sort by case.
 * String fields are compared ordinally, while the list in InputSet goes to the F# comparer or
 * equality comparer in use.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;

namespace Melronor.Core;



[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[Serializable]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[System.Runtime.InteropServices.StructLayout(
    System.Runtime.InteropServices.LayoutKind.Auto,
    CharSet = System.Runtime.InteropServices.CharSet.Auto
)]
public abstract class AstInputCondition : IEquatable<AstInputCondition>, System.Collections.IStructuralEquatable, IComparable<AstInputCondition>, IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// An internal constructor keeps every subclass inside this assembly, so the three nested types
    /// are the only cases the tag logic below has to handle.
    /// </summary>
    internal AstInputCondition() { }

    [Microsoft.FSharp.Core.CompilationMapping(
        Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        /* variant tag */ 0
    )]
    public static AstInputCondition NewInputCompare(string _op, string _rhs)
    {
        // The variant tag numbers on these factories must match the values the Tag property
        // returns, since comparison sorts on Tag.
        return new InputCompare(_op, _rhs);
    }

    public bool IsInputCompare => this is InputCompare;

    [Microsoft.FSharp.Core.CompilationMapping(
        Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        /* variant tag */ 1
    )]
    public static AstInputCondition NewInputRange(string _lo, string _hi)
    {
        return new InputRange(_lo, _hi);
    }

    public bool IsInputRange => this is InputRange;

    [Microsoft.FSharp.Core.CompilationMapping(
        Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        /* variant tag */ 2
    )]
    public static AstInputCondition NewInputSet(FSharpList<string> _items)
    {
        return new InputSet(_items);
    }

    public bool IsInputSet => this is InputSet;

    /// <summary>
    /// Any instance that is neither InputSet nor InputRange reports 0, which among the nested types
    /// means InputCompare.
    /// </summary>
    public System.Int32 Tag =>
        this is InputSet ? 2
        : this is InputRange ? 1
        : 0;

    internal object __DebugDisplay()
    {
        // Feeds the DebuggerDisplay attribute, using F# structured printf formatting with flags
        // and a precision, so the debugger shows the case and its fields.
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
            Microsoft.FSharp.Core.FSharpFunc<AstInputCondition, string>
        >(
                new Microsoft.FSharp.Core.PrintfFormat<
                    Microsoft.FSharp.Core.FSharpFunc<AstInputCondition, string>,
                    Microsoft.FSharp.Core.Unit,
                    System.String,
                    System.String,
                    System.String
                >("%+0.8A")
            )
            .Invoke(this);
    }

    public override string ToString()
    {
        // The same F# structured formatting with the plus flag, so ToString shows the case name
        // and its field values.
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
            Microsoft.FSharp.Core.FSharpFunc<AstInputCondition, System.String>
        >(
                new Microsoft.FSharp.Core.PrintfFormat<
                    Microsoft.FSharp.Core.FSharpFunc<AstInputCondition, System.String>,
                    Microsoft.FSharp.Core.Unit,
                    System.String,
                    System.String,
                    AstInputCondition
                >("%+A")
            )
            .Invoke(this);
    }

    /// <summary>
    /// Cases that differ return exactly -1 or 1 by tag, so every InputCompare sorts before every
    /// InputRange, and that before every InputSet. Within a case, CompareOrdinal may return any
    /// signed number. For example, ranges with lo "10" and lo "9" compare as negative because '1'
    /// precedes '9', so numbers held in strings do not sort by value.
    /// </summary>
    private int CompareCases(AstInputCondition obj, System.Collections.IComparer comp)
    {
        int tag1 = Tag;
        int tag2 = obj.Tag;
        if (tag1 != tag2)
            return tag1 < tag2 ? -1 : 1;

        if (this is InputCompare comp1)
        {
            // The equal tags checked above mean obj is also an InputCompare, so this cast matches.
            InputCompare comp2 = (InputCompare)obj;
            int result = string.CompareOrdinal(comp1._op, comp2._op);
            return result != 0 ? result : string.CompareOrdinal(comp1._rhs, comp2._rhs);
        }
        else if (this is InputRange comp3)
        {
            InputRange comp4 = (InputRange)obj;
            int result = string.CompareOrdinal(comp3._lo, comp4._lo);
            return result != 0 ? result : string.CompareOrdinal(comp3._hi, comp4._hi);
        }
        else
        {
            InputSet comp5 = (InputSet)this;
            InputSet comp6 = (InputSet)obj;
            // Only the list case uses comp, which decides how the list's elements are ordered.
            return ((System.Collections.IStructuralComparable)comp5._items).CompareTo(comp6._items, comp);
        }
    }

    /// <summary>
    /// Starts from the tag and folds in each field with Mix, so the same strings under different
    /// cases tend to hash apart. InputCompare mixes rhs before op and InputRange mixes hi before
    /// lo, and a null string contributes 0.
    /// </summary>
    private int HashCases(System.Collections.IEqualityComparer comp)
    {
        // For example, Mix(0, 5) gives -1640531527 + 5 + 0 = -1640531522, and the shifted copies
        // of the running hash spread earlier fields into later bits.
        static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        int hash = Tag;
        if (this is InputCompare comp1)
        {
            hash = Mix(hash, comp1._rhs?.GetHashCode() ?? 0);
            hash = Mix(hash, comp1._op?.GetHashCode() ?? 0);
        }
        else if (this is InputRange comp2)
        {
            hash = Mix(hash, comp2._hi?.GetHashCode() ?? 0);
            hash = Mix(hash, comp2._lo?.GetHashCode() ?? 0);
        }
        else
        {
            InputSet comp3 = (InputSet)this;
            hash = Mix(hash, ((System.Collections.IStructuralEquatable)comp3._items).GetHashCode(comp));
        }
        return hash;
    }

    public int CompareTo(AstInputCondition obj)
    {
        // A null argument sorts below this instance and gives 1; otherwise CompareCases does the
        // work with the F# generic comparer.
        return this is null
            ? (obj is null) ? 0 : -1
            : (obj is null) ? 1
            : CompareCases(obj, Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
    }
    /// <summary>
    /// The cast means an argument of any other type throws InvalidCastException instead of yielding
    /// an ordering.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((AstInputCondition)obj);
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        AstInputCondition objTyped = (AstInputCondition)obj;
        return this is null
            ? (objTyped is null) ? 0 : -1
            : (objTyped is null) ? 1
            : CompareCases(objTyped, comp);
    }
    /// <summary>
    /// The comparer reaches only the list case; string fields always use their own GetHashCode.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) =>
        (this is null) ? 0 : HashCases(comp);
    /// <summary>
    /// Sealed, like Equals(object), so no subclass can make hashing disagree with equality.
    /// </summary>
    public sealed override int GetHashCode() =>
        GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// Works out the tags inline rather than reading Tag, and returns false for a null argument or
    /// a different case. Otherwise strings are matched with string.Equals, which is ordinal and
    /// case-sensitive, and lists with comp.
    /// </summary>
    public bool Equals(AstInputCondition obj, System.Collections.IEqualityComparer comp)
    {
        if (this is null)
            return obj is null;

        if (!(obj is null))
        {
            int tag1 = this is InputSet ? 2 : this is InputRange ? 1 : 0;
            int tag2 = obj is InputSet ? 2 : obj is InputRange ? 1 : 0;
            if (tag1 == tag2)
            {
                if (this is InputCompare comp1)
                {
                    InputCompare comp2 = (InputCompare)(object)obj;
                    return string.Equals(comp1._op, comp2._op) && string.Equals(comp1._rhs, comp2._rhs);
                }
                else if (this is InputRange comp3)
                {
                    InputRange comp4 = (InputRange)(object)obj;
                    return string.Equals(comp3._lo, comp4._lo) && string.Equals(comp3._hi, comp4._hi);
                }
                else
                {
                    InputSet comp5 = (InputSet)(object)this;
                    InputSet comp6 = (InputSet)(object)obj;
                    FSharpList<string> leftItems = comp5._items;
                    FSharpList<string> rightItems = comp6._items;
                    return leftItems.Equals(rightItems, comp);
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
    /// <summary>
    /// Anything that is not an AstInputCondition, null included, is unequal.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) =>
        this is not null && obj is AstInputCondition asc
        ? this.Equals(asc, comp)
        : false;

    /// <summary>
    /// Applies the same per-field rules as the comparer overload, except that the list case calls
    /// F# generic equality directly rather than taking a comparer.
    /// </summary>
    public bool Equals(AstInputCondition obj)
    {
        AstInputCondition sboxize = (AstInputCondition)this;
        return (this is not null)
            ? obj is not null
                && ((this is InputSet && obj is InputSet) || (this is InputRange && obj is InputRange) || (this is InputCompare && obj is InputCompare))
                && sboxize switch
                {
                    InputCompare comp1 when comp1 is InputCompare =>
                        string.Equals(comp1._op, ((InputCompare)(object)obj)._op)
                        && string.Equals(comp1._rhs, ((InputCompare)(object)obj)._rhs),
                    InputRange comp2 when comp2 is InputRange =>
                        string.Equals(comp2._lo, ((InputRange)(object)obj)._lo)
                        && string.Equals(comp2._hi, ((InputRange)(object)obj)._hi),
                    InputSet comp3 =>
                        Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
                            comp3._items,
                            ((InputSet)(object)obj)._items
                        ),
                    _ => false,
                }
            : obj is null;
    }

    /// <summary>
    /// Routes through the typed Equals, so this and GetHashCode stay consistent for use as
    /// dictionary keys.
    /// </summary>
    public sealed override bool Equals(object obj) =>
        obj is AstInputCondition asc && Equals(asc);

    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class InputCompare : AstInputCondition
    {
        /// <summary>
        /// Backing fields are hidden from the debugger's variable view, so the read-only op and rhs
        /// properties are the members it shows.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never
        )]
        internal readonly string _op;
        [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never
        )]
        internal readonly string _rhs;

        [Microsoft.FSharp.Core.CompilationMapping(
            Microsoft.FSharp.Core.SourceConstructFlags.Field,
            /* variant tag */ 0,
            /* field no */ 0
        )]
        public string op => _op;


        [Microsoft.FSharp.Core.CompilationMapping(
            Microsoft.FSharp.Core.SourceConstructFlags.Field,
            /* variant tag */ 0,
            /* field no */ 1
        )]
        public string rhs => _rhs;

        /// <summary>
        /// Outside the assembly this case is created through NewInputCompare; both strings are
        /// stored as given, nulls included.
        /// </summary>
        internal InputCompare(string _op, string _rhs)
        {
            this._op = _op;
            this._rhs = _rhs;
        }
    }

    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class InputRange : AstInputCondition
    {
        /// <summary>
        /// Hidden like the InputCompare fields; lo and hi expose them, and comparison orders ranges
        /// by lo first, then hi.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never
        )]
        internal readonly string _lo;
        [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never
        )]
        internal readonly string _hi;

        [Microsoft.FSharp.Core.CompilationMapping(
            Microsoft.FSharp.Core.SourceConstructFlags.Field,
            /* variant tag */ 1,
            /* field no */ 0
        )]
        public string lo => _lo;


        [Microsoft.FSharp.Core.CompilationMapping(
            Microsoft.FSharp.Core.SourceConstructFlags.Field,
            /* variant tag */ 1,
            /* field no */ 1
        )]
        public string hi => _hi;

        /// <summary>
        /// Nothing checks that lo sorts before hi, so a range may hold its bounds in either order.
        /// </summary>
        internal InputRange(string _lo, string _hi)
        {
            this._lo = _lo;
            this._hi = _hi;
        }
    }

    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class InputSet : AstInputCondition
    {
        /// <summary>
        /// The list is compared and hashed structurally, element by element, through the F# list
        /// interfaces.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never
        )]
        internal readonly FSharpList<string> _items;

        [Microsoft.FSharp.Core.CompilationMapping(
            Microsoft.FSharp.Core.SourceConstructFlags.Field,
            /* variant tag */ 2,
            /* field no */ 0
        )]
        public FSharpList<string> items => _items;

        /// <summary>
        /// The list is stored as passed in, with no check for null, empty or duplicate items.
        /// </summary>
        internal InputSet(FSharpList<string> _items)
        {
            this._items = _items;
        }
    }
}
