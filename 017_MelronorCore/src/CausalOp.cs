/*
 * Defines a closed set of five fieldless cases: PureStart, TokenStart, ExplicitReset, PureReset
 * and TokenReset. The type is laid out as an F# discriminated union, and each case is one shared
 * instance built in the static constructor. Every behaviour reads the integer tag 0 to 4: the Is*
 * tests, the Symbol text, the IsTransfer and IsReset groupings, equality, hashing and ordering.
 * Comparison and equality use only the tag, so renumbering cases changes sort order, hash values
 * and the symbols returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  [Serializable]
  [global::System.Runtime.InteropServices.StructLayout(
    global::System.Runtime.InteropServices.LayoutKind.Auto,
    CharSet = global::System.Runtime.InteropServices.CharSet.Auto
  )]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::Microsoft.FSharp.Core.CompilationMapping(
    global::Microsoft.FSharp.Core.SourceConstructFlags.SumType
  )]
  public sealed class CausalOp
  : IEquatable<CausalOp>,
    global::System.Collections.IStructuralEquatable,
    IComparable<CausalOp>,
    IComparable,
    global::System.Collections.IStructuralComparable
  {
    /// <summary>
    /// Case number 0 to 4, fixed at construction. It is the only instance data, so equality,
    /// ordering and hashing all come from it.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal readonly int _tag;

    /// <summary>
    /// One shared instance per case, filled by the static constructor. The static properties below
    /// hand these out, so every request for the same case yields the same reference.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal static readonly global::Melronor.Core.CausalOp _unique_PureStart;

    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal static readonly global::Melronor.Core.CausalOp _unique_TokenStart;

    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal static readonly global::Melronor.Core.CausalOp _unique_ExplicitReset;

    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal static readonly global::Melronor.Core.CausalOp _unique_PureReset;

    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal static readonly global::Melronor.Core.CausalOp _unique_TokenReset;

    /// <summary>
    /// Internal, so code outside this assembly cannot create new cases. The DynamicDependency keeps
    /// this type's fields, nested types and properties from being trimmed, which matters for
    /// reflection-based access such as the %A formatting below.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
      global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(global::Melronor.Core.CausalOp)
    )]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CausalOp(int _tag)
    {
      this._tag = _tag;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public static global::Melronor.Core.CausalOp PureStart
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(
        global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        0
      )]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _unique_PureStart;
      }
    }

    /// <summary>
    /// Tag 0 is PureStart. The IsTokenStart, IsExplicitReset, IsPureReset and IsTokenReset checks
    /// follow the same pattern with tags 1 to 4.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public bool IsPureStart
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return Tag == 0;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public static global::Melronor.Core.CausalOp TokenStart
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(
        global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        1
      )]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _unique_TokenStart;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public bool IsTokenStart
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return Tag == 1;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public static global::Melronor.Core.CausalOp ExplicitReset
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(
        global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        2
      )]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _unique_ExplicitReset;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public bool IsExplicitReset
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return Tag == 2;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public static global::Melronor.Core.CausalOp PureReset
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(
        global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        3
      )]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _unique_PureReset;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public bool IsPureReset
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return Tag == 3;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public static global::Melronor.Core.CausalOp TokenReset
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(
        global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        4
      )]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _unique_TokenReset;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public bool IsTokenReset
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return Tag == 4;
      }
    }

    /// <summary>
    /// Exposes _tag. It matches the case number in each property's CompilationMapping attribute,
    /// from PureStart 0 through TokenReset 4.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public int Tag
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _tag;
      }
    }

    /// <summary>
    /// Backs the DebuggerDisplay attribute on the class by formatting this value with F# %+0.8A.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
        FSharpFunc<CausalOp, string>
      >(
        new PrintfFormat<FSharpFunc<CausalOp, string>, Unit, string, string, string>("%+0.8A")
      ).Invoke(this);
    }

    /// <summary>
    /// Formats through F# %+A, which prints the case name, such as TokenReset, rather than the
    /// Symbol text.
    /// </summary>
    public override string ToString()
    {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
        FSharpFunc<CausalOp, string>
      >(
        new PrintfFormat<FSharpFunc<CausalOp, string>, Unit, string, string, global::Melronor.Core.CausalOp>("%+A")
      ).Invoke(this);
    }

    /// <summary>
    /// Orders by tag difference, so the result is not limited to -1, 0 and 1. For example,
    /// PureStart against TokenReset gives 0 - 4 = -4, so callers should use only the sign. A null
    /// argument sorts first: any instance compared with null gives 1.
    /// </summary>
    public int CompareTo(global::Melronor.Core.CausalOp obj)
    {
      return this == null ? obj == null ? 0 : -1 : obj == null ? 1 : this._tag - obj._tag;
    }

    /// <summary>
    /// Casts directly, so an object of another type throws InvalidCastException instead of
    /// returning a result. Null passes through to the typed overload.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((global::Melronor.Core.CausalOp)obj);
    }

    /// <summary>
    /// The comparer argument is not consulted. The result is the same tag difference as the typed
    /// CompareTo.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
      global::Melronor.Core.CausalOp causalOp = (global::Melronor.Core.CausalOp)obj;
      return this == null ? causalOp == null ? 0 : -1 : causalOp == null ? 1 : this._tag - causalOp._tag;
    }

    /// <summary>
    /// The hash is the tag itself, so the five cases hash to 0 through 4. The comparer argument is
    /// ignored.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      return this == null ? 0 : this._tag;
    }

    public sealed override int GetHashCode()
    {
      // Delegates to the structural overload using F#'s generic equality comparer, so it returns
      // the same tag value.
      return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two values are equal exactly when their tags match, and a null argument gives false. The
    /// comparer is unused.
    /// </summary>
    public bool Equals(
      global::Melronor.Core.CausalOp obj,
      global::System.Collections.IEqualityComparer comp
    )
    {
      return this == null
        ? obj == null
        : !(obj == null) && this._tag == obj._tag;
    }

    public bool Equals(
      object obj,
      global::System.Collections.IEqualityComparer comp
    )
    {
      CausalOp other;
      // A null or non-CausalOp argument yields false before any tag check.
      return (other = obj as global::Melronor.Core.CausalOp) != null && this.Equals(other, comp);
    }

    /// <summary>
    /// Maps each case to its operator text: PureStart "&gt;", TokenStart "=&gt;", ExplicitReset
    /// "|&gt;", PureReset "&gt;|". The default arm covers TokenReset (tag 4), and it also gives
    /// "=|&gt;" for any other tag above 3.
    /// </summary>
    public string Symbol
    {
      get
      {
        return this.Tag switch
        {
          0 => ">", 1 => "=>", 2 => "|>", 3 => ">|", _ => "=|>"
        };
      }
    }

    /// <summary>
    /// True only for tags 1 and 4, that is TokenStart and TokenReset. For example, ExplicitReset
    /// has tag 2, which is in the excluded list, so it gives false.
    /// </summary>
    public bool IsTransfer
    {
      get
      {
        return !(this.Tag == 0 || this.Tag == 2 || this.Tag == 3);
      }
    }

    /// <summary>
    /// True for tags 2, 3 and 4, the three reset cases, and false for the two start cases.
    /// TokenReset is the one case that is both a transfer and a reset.
    /// </summary>
    public bool IsReset
    {
      get
      {
        return !(this.Tag == 0 || this.Tag == 1);
      }
    }

    public bool Equals(global::Melronor.Core.CausalOp obj)
    {
      return this == null
        ? obj == null
        : !(obj == null) && this._tag == obj._tag;
    }

    public sealed override bool Equals(object obj)
    {
      CausalOp other;
      return (other = obj as global::Melronor.Core.CausalOp) != null && this.Equals(other);
    }

    /// <summary>
    /// Builds the five shared instances before any case property is first read. Each tag matches
    /// its property's CompilationMapping number, and that number decides where the case sorts.
    /// </summary>
    static CausalOp()
    {
      _unique_PureStart = new CausalOp(0);
      _unique_TokenStart = new CausalOp(1);
      _unique_ExplicitReset = new CausalOp(2);
      _unique_PureReset = new CausalOp(3);
      _unique_TokenReset = new CausalOp(4);
    }
  }
}
