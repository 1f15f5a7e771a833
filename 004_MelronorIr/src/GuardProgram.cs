/*
 * Models a guard as a closed two-case union: either a constant boolean or a scalar expression
 * paired with a list of named dynamic references. Callers build instances through NewStaticGuard
 * and NewDynamicGuard, and the internal constructors keep derivation inside this assembly.
 * Ordering, hashing and equality all check the case tag first (static is 0, dynamic is 1). They
 * then check the payload: the boolean for a static guard, or the expression followed by the
 * reference list for a dynamic one. Text forms come from F# printf formatting with the %A
 * specifier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>Represents a guard: either a static boolean or a dynamic expression with references.</summary>
[Serializable]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public abstract class GuardProgram : IEquatable<GuardProgram>, IStructuralEquatable, IComparable<GuardProgram>, IComparable, IStructuralComparable
{
    /// <summary>Represents a static guard with a compile-time constant boolean value.</summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class StaticGuard : GuardProgram
    {
        internal readonly bool item;
        public bool Item => item;
        internal StaticGuard(bool item) { this.item = item; }
    }

    /// <summary>Represents a dynamic guard with an expression and its references.</summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class DynamicGuard : GuardProgram
    {
        internal readonly ScalarExpression _expression;
        /// <summary>
        /// Pairs of a name and a GuardDynamicRef, kept in the order given; nothing here checks for
        /// empty or duplicate names.
        /// </summary>
        internal readonly FSharpList<Tuple<string, GuardDynamicRef>> _references;
        /// <summary>The scalar expression producing the guard value.</summary>
        public ScalarExpression expression => _expression;
        /// <summary>Named references resolved at runtime.</summary>
        public FSharpList<Tuple<string, GuardDynamicRef>> references => _references;
        internal DynamicGuard(ScalarExpression _expression, FSharpList<Tuple<string, GuardDynamicRef>> _references)
        {
            this._expression = _expression;
            this._references = _references;
        }
    }

    /// <summary>
    /// Being internal, this constructor stops code outside the assembly from adding further cases,
    /// so the two-value tag logic below stays complete.
    /// </summary>
    internal GuardProgram() { }
    /// <summary>Static guard with compile-time value.</summary>
    public static GuardProgram NewStaticGuard(bool item) => new StaticGuard(item);
    public bool IsStaticGuard => this is StaticGuard;
    /// <summary>Dynamic guard referencing runtime expressions.</summary>
    public static GuardProgram NewDynamicGuard(ScalarExpression _expression, FSharpList<Tuple<string, GuardDynamicRef>> _references) => new DynamicGuard(_expression, _references);
    public bool IsDynamicGuard => this is DynamicGuard;
    /// <summary>
    /// Uses the same numbering as the comparison and hashing code: 1 for DynamicGuard, 0 for
    /// everything else.
    /// </summary>
    public int Tag => this switch { DynamicGuard => 1, _ => 0 };
    /// <summary>
    /// The debugger display and ToString both format the whole value with F# %A structured printing
    /// and differ only in their format flags.
    /// </summary>
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GuardProgram, string>>(new PrintfFormat<FSharpFunc<GuardProgram, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GuardProgram, string>>(new PrintfFormat<FSharpFunc<GuardProgram, string>, Unit, string, string, GuardProgram>("%+A")).Invoke(this);
    /// <summary>Structural comparison.</summary>
    public int CompareTo(GuardProgram? obj)
    {
        if (this is null) { return (obj is null) ? 0 : -1; }
        if (obj is null) { return 1; }
        // When the cases differ, the method returns tag1 - tag2, so every static guard sorts
        // before every dynamic one. For example, a static guard compared with a dynamic guard
        // gives 0 - 1 = -1.
        var tag1 = (this is DynamicGuard) ? 1 : 0;
        var tag2 = (obj is DynamicGuard) ? 1 : 0;
        if (tag1 == tag2)
        {
            IComparer comp = LanguagePrimitives.GenericComparer;
            if (this is StaticGuard)
            {
                var sg1 = (StaticGuard)(object)this;
                var sg2 = (StaticGuard)(object)obj;
                // Maps false to 0 and true to 1, so false orders first. For example,
                // Static(false).CompareTo(Static(true)) becomes 0.CompareTo(1), which is -1.
                return (sg1.Item ? 1 : 0).CompareTo(sg2.Item ? 1 : 0);
            }
            {
                var dg1 = (DynamicGuard)(object)this;
                var dg2 = (DynamicGuard)(object)obj;
                IComparer comp_ = LanguagePrimitives.GenericComparer;
                // The expression decides the order first, and the reference list is compared only
                // when the expressions tie, which makes the ordering lexicographic over the two
                // fields.
                var c = dg1._expression.CompareTo(dg2._expression, comp_);
                if (c < 0) { return c; }
                if (c > 0) { return c; }
                comp_ = LanguagePrimitives.GenericComparer;
                return dg1._references.CompareTo(dg2._references, comp_);
            }
        }
        return tag1 - tag2;
    }
    /// <summary>
    /// The explicit cast means any argument that is not a GuardProgram throws InvalidCastException
    /// instead of returning a result.
    /// </summary>
    public int CompareTo(object? obj) => CompareTo((GuardProgram)obj);
    /// <summary>Structural comparison with custom comparer.</summary>
    public int CompareTo(object? obj, IComparer comp)
    {
        var comp_ = comp;
        var this_ = this;
        var that = (GuardProgram)obj;
        if (this_ is null) { return that is null ? 0 : -1; }
        if (that is null) { return 1; }
        int tag1;
        if ((this_ as GuardProgram).IsDynamicGuard) { tag1 = 1; } else { tag1 = 0; }
        int tag2;
        if ((that as GuardProgram).IsDynamicGuard) { tag2 = 1; } else { tag2 = 0; }
        if (tag1 == tag2)
        {
            if (this_ is GuardProgram.StaticGuard)
            {
                var sg1 = this_ as GuardProgram.StaticGuard;
                var sg2 = (GuardProgram.StaticGuard)(object)that;
                return (sg1.Item ? 1 : 0).CompareTo(sg2.Item ? 1 : 0);
            }
            else
            {
                var dg1 = this_ as GuardProgram.DynamicGuard;
                var dg2 = (GuardProgram.DynamicGuard)(object)that;
                var c = dg1._expression.CompareTo(dg2._expression, comp_);
                if (c < 0) { return c; }
                if (c > 0) { return c; }
                return dg1._references.CompareTo(dg2._references, comp_);
            }
        }
        return tag1 - tag2;
    }
    /// <summary>
    /// Seeds the accumulator with the case tag and folds in each field as -1640531527 + (h + (acc
    /// &lt;&lt; 6) + (acc &gt;&gt; 2)). For Static(true) this gives -1640531527 + (1 + 0 + 0) =
    /// -1640531526. The references are hashed before the expression, so the result depends on that
    /// order.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this is null) { return 0; }
        var this_ = this;
        {
            var acc = 0;
            if (this_ is GuardProgram.StaticGuard)
            {
                var sg = (StaticGuard)(object)this;
                acc = 0;
                acc = -1640531527 + (((sg.Item ? 1 : 0) + ((acc << 6) + (acc >> 2))));
                return acc;
            }
            else
            {
                var dg = (DynamicGuard)(object)this;
                acc = 1;
                acc = -1640531527 + (dg._references.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
                acc = -1640531527 + (dg._expression.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
                return acc;
            }
        }
    }
    /// <summary>
    /// Uses the same generic equality comparer that structural Equals relies on, so values that are
    /// equal produce equal hashes.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>Structural equality with comparer.</summary>
    public bool Equals(GuardProgram? obj, IEqualityComparer comp)
    {
        if (this is null) { return obj is null; }
        if (obj is null) { return false; }
        int tag1;
        if ((this as GuardProgram).IsDynamicGuard) { tag1 = 1; } else { tag1 = 0; }
        int tag2;
        if ((obj as GuardProgram).IsDynamicGuard) { tag2 = 1; } else { tag2 = 0; }
        if (tag1 == tag2)
        {
            if (this is GuardProgram.StaticGuard)
            {
                var sg1 = (GuardProgram.StaticGuard)(object)this;
                var sg2 = (GuardProgram.StaticGuard)(object)obj;
                return sg1.Item == sg2.Item;
            }
            else
            {
                var dg1 = (GuardProgram.DynamicGuard)(object)this;
                var dg2 = (GuardProgram.DynamicGuard)(object)obj;
                // Because of the short-circuit, the reference lists are compared only after the
                // expressions match.
                return dg1._expression.Equals(dg2._expression, comp) && dg1._references.Equals(dg2._references, comp);
            }
        }
        return false;
    }
    public bool Equals(object? obj, IEqualityComparer comp)
    {
        var this_ = this;
        // Any argument that is not a GuardProgram, null included, yields false before the comparer
        // is consulted.
        return (obj is GuardProgram _obj) ? this_.Equals(_obj, comp) : false;
    }
    /// <summary>Structural equality.</summary>
    public bool Equals(GuardProgram? obj)
    {
        if (this is null) { return obj is null; }
        if (obj is null) { return false; }
        int tag1;
        if ((this as GuardProgram).IsDynamicGuard) { tag1 = 1; } else { tag1 = 0; }
        int tag2;
        if ((obj as GuardProgram).IsDynamicGuard) { tag2 = 1; } else { tag2 = 0; }
        if (tag1 == tag2)
        {
            if (this is GuardProgram.StaticGuard)
            {
                var sg1 = (GuardProgram.StaticGuard)(object)this;
                var sg2 = (GuardProgram.StaticGuard)(object)obj;
                return sg1.Item == sg2.Item;
            }
            else
            {
                var dg1 = (DynamicGuard)(object)this;
                var dg2 = (DynamicGuard)(object)obj;
                // The expression uses its own Equals, while the reference lists go through the F#
                // generic structural equality helper, which compares element by element down to
                // the name and GuardDynamicRef of each tuple.
                return dg1._expression.Equals(dg2._expression) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dg1._references, dg2._references);
            }
        }
        return false;
    }
    /// <summary>
    /// Sealed, like GetHashCode, so neither case can override equality or hashing and break their
    /// agreement. Object-typed calls route into the typed Equals above.
    /// </summary>
    public sealed override bool Equals(object? obj) => (obj is GuardProgram _obj) ? Equals(_obj) : false;
}
