/*
 * Models a frame retention choice as a closed two-case union: keep every frame, or keep a recent
 * count held as an int. Callers get the keep-all case from the shared RetainAll property and build
 * the counted case with NewRetainRecent, then branch on Tag, IsRetainAll or IsRetainRecent.
 * Ordering, equality and hashing all use one key: the case index first (keep-all 0, counted 1),
 * then the count when both values are counted. The nested debug view classes only shape how a
 * debugger shows each case.
 */
namespace Melronor.Runtime;

using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

/// <summary>
/// MILS frame retention policy (<c>RetainAll</c> vs
/// <c>RetainRecent of int</c>).
/// </summary>
[Serializable]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public abstract class MilsFrameRetention : IEquatable<MilsFrameRetention>, IComparable<MilsFrameRetention>, IComparable, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// Single shared keep-all instance; the case carries no data, so every read of RetainAll
    /// returns this same object.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly MilsFrameRetention _unique_RetainAll = new _RetainAll();

    /// <summary>
    /// Internal, so only this assembly can derive new cases; the DynamicDependency keeps fields,
    /// properties and nested case types from being removed by trimming.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsFrameRetention))]
    [DebuggerNonUserCode]
    internal MilsFrameRetention()
    {
    }

    [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static MilsFrameRetention RetainAll
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0), DebuggerNonUserCode]
        get => _unique_RetainAll;
    }

    /// <summary>
    /// Type test rather than a reference check against the shared instance, so any keep-all object
    /// reports true.
    /// </summary>
    [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRetainAll
    {
        [DebuggerNonUserCode]
        get => this is _RetainAll;
    }

    /// <summary>
    /// Any int is stored unchanged, so zero and negative counts are accepted. Each call makes a new
    /// object, so compare counted values with Equals, not by reference.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1), DebuggerNonUserCode]
    public static MilsFrameRetention NewRetainRecent(int item) { return new RetainRecent(item); }

    [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRetainRecent
    {
        [DebuggerNonUserCode]
        get => this is RetainRecent;
    }

    /// <summary>
    /// Case index used by ordering: 0 for keep-all, 1 for a counted value.
    /// </summary>
    [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
        [DebuggerNonUserCode]
        get => this is RetainRecent ? 1 : 0;
    }

    /// <summary>
    /// Debugger display text, built with F# structured printing and the %+0.8A format; ToString
    /// below uses %+A.
    /// </summary>
    [SpecialName, DebuggerNonUserCode]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MilsFrameRetention, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MilsFrameRetention, string>, Unit, string, string, MilsFrameRetention>("%+A")).Invoke(this);
    /// <summary>
    /// Orders keep-all before any counted value, and counted values by their count; a null argument
    /// sorts below any instance.
    /// </summary>
    public int CompareTo(MilsFrameRetention obj)
    {
        if (this is not null)
        {
            if (obj is not null)
            {
                int c;
                int c0;
                MilsFrameRetention y = this;
                c = y is RetainRecent ? 1 : 0;
                MilsFrameRetention y0 = obj;
                c0 = y0 is RetainRecent ? 1 : 0;
                // Same case: two counted values compare by count, e.g. counts 3 and 10 give
                // 3.CompareTo(10) = -1; two keep-all values are equal.
                if (c == c0)
                    return this is RetainRecent c1 ? c1.item.CompareTo(((RetainRecent)obj).item) : 0;
                // Different cases: keep-all (0) minus counted (1) gives -1, the reverse gives 1.
                return c - c0;
            }
            return 1;
        }
        return obj is null ? 0 : -1;
    }
    /// <summary>
    /// Casts, so a non-null argument of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((MilsFrameRetention)obj);
    /// <summary>
    /// Same ordering as the typed overload; the comparer argument is not used, and counts are
    /// compared with int.CompareTo.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        var oth = (MilsFrameRetention)obj;
        if (this is not null)
        {
            if (obj is MilsFrameRetention)
            {
                int c;
                int c0;
                MilsFrameRetention y = this;
                c = y is RetainRecent ? 1 : 0;
                MilsFrameRetention y0 = oth;
                c0 = y0 is RetainRecent ? 1 : 0;
                if (c == c0)
                    return this is RetainRecent ? ((RetainRecent)this).item.CompareTo(((RetainRecent)oth).item) : 0;
                return c - c0;
            }
            return 1;
        }
        return obj is MilsFrameRetention ? -1 : 0;
    }
    /// <summary>
    /// Keep-all hashes to 0. A counted value hashes to a fixed constant plus the count plus 64 (1
    /// &lt;&lt; 6 is 64, 1 &gt;&gt; 2 is 0); for count 5 that is -1640531527 + 5 + 64 =
    /// -1640531458. The comparer is not consulted.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        int num;
        if (this is RetainRecent c)
        {
            var i = 1;
            num = -1640531527 + c.item + ((i << 6) + (i >> 2));
        }
        else
        {
            // Reached only for keep-all, so the type test yields 0.
            MilsFrameRetention y = this;
            num = y is RetainRecent ? 1 : 0;
        }

        return num;
    }
    /// <summary>
    /// Sealed, so neither case class can override it and both cases hash through the same method.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// Equal when both values are keep-all, or both are counted with the same count; a null
    /// argument is never equal to an instance. The comparer is not consulted.
    /// </summary>
    public bool Equals(MilsFrameRetention obj, System.Collections.IEqualityComparer comp)
    {
        if (this is not null)
        {
            if (obj is not null)
            {
                int c;
                int c0;
                MilsFrameRetention y = this;
                c = y is RetainRecent ? 1 : 0;
                MilsFrameRetention y0 = obj;
                c0 = y0 is RetainRecent ? 1 : 0;
                if (c == c0)
                    return this is not RetainRecent c1 || c1.item == ((RetainRecent)obj).item;
                return false;
            }
            return false;
        }
        return obj is null;
    }
    /// <summary>
    /// Any argument that is not this type, including null, returns false.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        switch (obj)
        {
            case MilsFrameRetention o:
                return Equals(o, comp);
            default:
                return false;
        }
    }
    /// <summary>
    /// Same rule as the comparer overload: the case first, then the count.
    /// </summary>
    public bool Equals(MilsFrameRetention obj)
    {
        if (this is not null)
        {
            if (obj is not null)
            {
                int c;
                int c0;
                MilsFrameRetention y = this;
                c = y is RetainRecent ? 1 : 0;
                MilsFrameRetention y0 = obj;
                c0 = y0 is RetainRecent ? 1 : 0;
                if (c == c0)
                    return this is not RetainRecent c1 || c1.item == ((RetainRecent)obj).item;
                return false;
            }
            return false;
        }
        return obj is null;
    }
    /// <summary>
    /// The as cast yields null for other types, which falls to the false branch.
    /// </summary>
    public sealed override bool Equals(object obj) => (obj as MilsFrameRetention) switch {
        MilsFrameRetention o => Equals(o),
        _ => false,
    };

    /// <summary>
    /// Keep-all case; it holds no data, and the debugger shows it through RetainAllDebugView.
    /// </summary>
    [Serializable, SpecialName, DebuggerDisplay("{__DebugDisplay(),nq}"), DebuggerTypeProxy(typeof(RetainAllDebugView))]
    internal class _RetainAll : MilsFrameRetention
    {
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsFrameRetention))]
        [DebuggerNonUserCode]
        internal _RetainAll()
        {
        }
    }

    /// <summary>
    /// Counted case; public so callers can match on it, but its constructor is internal, so code
    /// outside the assembly creates it through NewRetainRecent.
    /// </summary>
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}"), DebuggerTypeProxy(typeof(RetainRecentDebugView)), SpecialName]
    public class RetainRecent : MilsFrameRetention
    {
        /// <summary>
        /// The count passed to NewRetainRecent; set only in the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item;
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsFrameRetention))]
        [DebuggerNonUserCode]
        internal RetainRecent(int item)
        {
            this.item = item;
        }

        /// <summary>
        /// Public read of the count; the mapping attribute marks it as field 0 of union case 1.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1, 0), DebuggerNonUserCode]
        public int Item
        {
            [DebuggerNonUserCode]
            get => this.item;
        }
    }

    /// <summary>
    /// Debugger proxy for keep-all; its only field is hidden, so nothing is listed under the value.
    /// </summary>
    [SpecialName]
    internal class RetainAllDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal _RetainAll _obj;
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsFrameRetention))]
        [DebuggerNonUserCode]
        public RetainAllDebugView(_RetainAll obj)
        {
            this._obj = obj;
        }
    }

    /// <summary>
    /// Debugger proxy for a counted value, listing just its count through Item.
    /// </summary>
    [SpecialName]
    internal class RetainRecentDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal RetainRecent _obj;
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsFrameRetention))]
        [DebuggerNonUserCode]
        public RetainRecentDebugView(RetainRecent obj)
        {
            this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0), DebuggerNonUserCode]
        public int Item
        {
            [DebuggerNonUserCode]
            get => this._obj.item;
        }
    }
}
