/*
 * Models the phase of an assembly component as a union of five data-free cases, each a single
 * shared instance with an integer tag from 0 to 4. Callers get a case from a static property and
 * test it with the Is properties or Tag. Ordering, equality and hashing depend only on the tag, so
 * phases sort in declared order, from staged through pending logical admission, in process and
 * ready for marriage to consumed. Text output for ToString and the debugger goes through the F#
 * printf formatter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [DebuggerStepThrough]
  [CompilationMapping(SourceConstructFlags.SumType)]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public sealed class SilsAssemblyComponentPhase : IEquatable<SilsAssemblyComponentPhase>, IStructuralEquatable, IComparable<SilsAssemblyComponentPhase>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Case number set once in the constructor; it is the only instance state, so every comparison,
    /// equality and hash member reads nothing else.
    /// </summary>
    internal readonly int _tag;

    /// <summary>
    /// Tag 0; this field and the four below are created once when the type initializes and are then
    /// handed out by the static properties instead of new allocations.
    /// </summary>
    internal static readonly SilsAssemblyComponentPhase _unique_ComponentStaged = new SilsAssemblyComponentPhase(0);

    internal static readonly SilsAssemblyComponentPhase _unique_ComponentPendingLogicalAdmission = new SilsAssemblyComponentPhase(1);

    internal static readonly SilsAssemblyComponentPhase _unique_ComponentInProcess = new SilsAssemblyComponentPhase(2);

    internal static readonly SilsAssemblyComponentPhase _unique_ComponentReadyForMarriage = new SilsAssemblyComponentPhase(3);

    internal static readonly SilsAssemblyComponentPhase _unique_ComponentConsumed = new SilsAssemblyComponentPhase(4);

    [method: DebuggerStepThrough]
    [method: DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyComponentPhase))]
    internal SilsAssemblyComponentPhase(int _tag)
    {
      this._tag = _tag;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static SilsAssemblyComponentPhase ComponentStaged
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerStepThrough]
      get
      {
        // Returns the shared instance, so repeated reads give the same reference.
        return _unique_ComponentStaged;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsComponentStaged
    {
      [DebuggerStepThrough]
      get
      {
        // Goes through Tag, which returns _tag unchanged; the value matches the index in the
        // CompilationMapping attribute on the ComponentStaged getter.
        return Tag == 0;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static SilsAssemblyComponentPhase ComponentPendingLogicalAdmission
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerStepThrough]
      get
      {
        return _unique_ComponentPendingLogicalAdmission;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsComponentPendingLogicalAdmission
    {
      [DebuggerStepThrough]
      get
      {
        return Tag == 1;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static SilsAssemblyComponentPhase ComponentInProcess
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerStepThrough]
      get
      {
        return _unique_ComponentInProcess;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsComponentInProcess
    {
      [DebuggerStepThrough]
      get
      {
        return Tag == 2;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static SilsAssemblyComponentPhase ComponentReadyForMarriage
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [DebuggerStepThrough]
      get
      {
        return _unique_ComponentReadyForMarriage;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsComponentReadyForMarriage
    {
      [DebuggerStepThrough]
      get
      {
        return Tag == 3;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static SilsAssemblyComponentPhase ComponentConsumed
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
      [DebuggerStepThrough]
      get
      {
        return _unique_ComponentConsumed;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsComponentConsumed
    {
      [DebuggerStepThrough]
      get
      {
        return Tag == 4;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
      [DebuggerStepThrough]
      get
      {
        // Raw case number, which suits a switch; 0 is staged and 4 is consumed, as set by the
        // static fields.
        return _tag;
      }
    }

    [SpecialName]
    [DebuggerStepThrough]
    internal object __DebugDisplay()
    {
      // The class-level DebuggerDisplay calls this method, and the nq option drops the surrounding
      // quotes from the result.
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyComponentPhase, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      // The %+A format prints the case name.
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyComponentPhase, string>, Unit, string, string, SilsAssemblyComponentPhase>("%+A")).Invoke(this);
    }

    public int CompareTo(SilsAssemblyComponentPhase obj)
    {
      // A null sorts before any instance: null against null gives 0, null against a case gives -1,
      // a case against null gives 1.
      if (this == null)
      {
        if (obj != null)
        {
          return -1;
        }

        return 0;
      }

      if (obj == null)
      {
        return 1;
      }

      int tag = _tag;
      int tag2 = obj._tag;
      if (tag == tag2)
      {
        return 0;
      }

      // The sign comes from the tag difference; ComponentInProcess (2) against ComponentStaged (0)
      // returns 2, so later phases sort after earlier ones, and tags 0 to 4 keep the subtraction
      // far from overflow.
      return tag - tag2;
    }

    public int CompareTo(object obj)
    {
      // The cast throws InvalidCastException for an object of another type; a null passes the cast
      // and takes the null branch of the typed overload.
      return CompareTo((SilsAssemblyComponentPhase)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      // The comparer comp is never consulted; the result depends only on the two tags, as in the
      // typed overload.
      SilsAssemblyComponentPhase silsAssemblyComponentPhase = (SilsAssemblyComponentPhase)obj;
      if (this == null)
      {
        if ((SilsAssemblyComponentPhase)obj != null)
        {
          return -1;
        }

        return 0;
      }

      if ((SilsAssemblyComponentPhase)obj == null)
      {
        return 1;
      }

      int tag = _tag;
      int tag2 = silsAssemblyComponentPhase._tag;
      if (tag == tag2)
      {
        return 0;
      }

      return tag - tag2;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
      {
        return 0;
      }

      // The hash is the tag itself, so the five cases hash to 0 through 4 whatever comparer is
      // passed.
      return _tag;
    }

    public sealed override int GetHashCode()
    {
      // Passes F#'s generic equality comparer to the overload above, which ignores it and returns
      // the tag.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(SilsAssemblyComponentPhase obj, IEqualityComparer comp)
    {
      if (this == null)
      {
        return obj == null;
      }

      if (obj == null)
      {
        return false;
      }

      int tag = _tag;
      int tag2 = obj._tag;
      if (tag == tag2)
      {
        return true;
      }

      return false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      // The as cast yields null for an object of another type, and the typed overload then returns
      // false.
      return this.Equals(obj as SilsAssemblyComponentPhase, comp);
    }

    public bool Equals(SilsAssemblyComponentPhase obj)
    {
      if (this == null)
      {
        return obj == null;
      }

      if (obj == null)
      {
        return false;
      }

      // Two instances are equal exactly when their tags match; they need not be the same
      // reference.
      int tag = _tag;
      int tag2 = obj._tag;
      if (tag == tag2)
      {
        return true;
      }

      return false;
    }

    public sealed override bool Equals(object obj)
    {
      return Equals(obj as SilsAssemblyComponentPhase);
    }
  }
}
