/*
 * Defines a three-case fieldless union, Ready, Going and Finish, in the F# discriminated union
 * layout, with one shared instance per case created in the static constructor. The integer tag 0
 * to 2 is the only data. The Is* tests, AsString, equality, hashing and ordering all read it, so
 * values sort Ready < Going < Finish.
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
  public sealed class Phase
  : IEquatable<Phase>,
    global::System.Collections.IStructuralEquatable,
    IComparable<Phase>,
    IComparable,
    global::System.Collections.IStructuralComparable
  {
    /// <summary>
    /// Case number 0 to 2, set once by the constructor. All comparison, equality and hashing depend
    /// on this field alone.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal readonly int _tag;

    /// <summary>
    /// Shared per-case instances, filled by the static constructor and returned by the Ready, Going
    /// and Finish properties.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal static readonly global::Melronor.Core.Phase _unique_Ready;

    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal static readonly global::Melronor.Core.Phase _unique_Going;

    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    internal static readonly global::Melronor.Core.Phase _unique_Finish;

    /// <summary>
    /// Internal, so only this assembly can make instances. The DynamicDependency keeps fields,
    /// nested types and properties available to reflection, such as the %A formatting used by
    /// ToString.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
      global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(global::Melronor.Core.Phase)
    )]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal Phase(int _tag)
    {
      this._tag = _tag;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public static global::Melronor.Core.Phase Ready
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(
        global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        0
      )]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _unique_Ready;
      }
    }

    /// <summary>
    /// Tag 0 means Ready. IsGoing and IsFinish test tags 1 and 2 in the same way.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public bool IsReady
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
    public static global::Melronor.Core.Phase Going
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(
        global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        1
      )]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _unique_Going;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public bool IsGoing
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
    public static global::Melronor.Core.Phase Finish
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(
        global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase,
        2
      )]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _unique_Finish;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(
      global::System.Diagnostics.DebuggerBrowsableState.Never
    )]
    public bool IsFinish
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return Tag == 2;
      }
    }

    /// <summary>
    /// Exposes _tag, which matches the case number in each property's CompilationMapping attribute.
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
    /// Used by the class's DebuggerDisplay attribute. It formats this value with F# %+0.8A.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
        FSharpFunc<Phase, string>
      >(
        new PrintfFormat<FSharpFunc<Phase, string>, Unit, string, string, string>("%+0.8A")
      ).Invoke(this);
    }

    /// <summary>
    /// Uses F# %+A formatting, which prints the case name. AsString gives the same name without the
    /// formatter.
    /// </summary>
    public override string ToString()
    {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
        FSharpFunc<Phase, string>
      >(
        new PrintfFormat<FSharpFunc<Phase, string>, Unit, string, string, global::Melronor.Core.Phase>("%+A")
      ).Invoke(this);
    }

    /// <summary>
    /// Returns the tag difference rather than -1, 0 or 1. For example, Finish against Ready gives 2
    /// - 0 = 2 and Ready against Going gives -1, so only the sign is meaningful. A null argument
    /// sorts first, giving 1.
    /// </summary>
    public int CompareTo(global::Melronor.Core.Phase obj)
    {
      return this == null ? obj == null ? 0 : -1 : obj == null ? 1 : this._tag - obj._tag;
    }

    /// <summary>
    /// The direct cast throws InvalidCastException for an object that is not a Phase. Null reaches
    /// the typed overload.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((global::Melronor.Core.Phase)obj);
    }

    /// <summary>
    /// Ignores the comparer and returns the same tag difference as the typed CompareTo.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
      global::Melronor.Core.Phase phase = (global::Melronor.Core.Phase)obj;
      return this == null ? phase == null ? 0 : -1 : phase == null ? 1 : this._tag - phase._tag;
    }

    /// <summary>
    /// Hash equals the tag, so Ready, Going and Finish hash to 0, 1 and 2. The comparer is unused.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      return this == null ? 0 : this._tag;
    }

    public sealed override int GetHashCode()
    {
      return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equal exactly when tags match. A null argument gives false, and the comparer plays no part.
    /// </summary>
    public bool Equals(
      global::Melronor.Core.Phase obj,
      global::System.Collections.IEqualityComparer comp
    )
    {
      return this == null
        ? obj == null
        : !(obj == null) && this._tag == obj._tag;
    }

    /// <summary>
    /// Returns false for null or any non-Phase object before comparing tags.
    /// </summary>
    public bool Equals(
      object obj,
      global::System.Collections.IEqualityComparer comp
    )
    {
      Phase other;
      return (other = obj as global::Melronor.Core.Phase) != null && this.Equals(other, comp);
    }

    /// <summary>
    /// Only tags 0 and 1 are matched explicitly, so tag 2, and any other value, yields "Finish".
    /// </summary>
    public string AsString
    {
      get
      {
        return this.Tag switch
        {
          0 => "Ready", 1 => "Going", _ => "Finish"
        };
      }
    }

    public bool Equals(global::Melronor.Core.Phase obj)
    {
      return this == null
        ? obj == null
        : !(obj == null) && this._tag == obj._tag;
    }

    public sealed override bool Equals(object obj)
    {
      Phase other;
      return (other = obj as global::Melronor.Core.Phase) != null && this.Equals(other);
    }

    /// <summary>
    /// Creates the three shared instances with tags 0, 1 and 2. This fixes their sort order and
    /// hash values.
    /// </summary>
    static Phase()
    {
      _unique_Ready = new Phase(0);
      _unique_Going = new Phase(1);
      _unique_Finish = new Phase(2);
    }
  }
}
