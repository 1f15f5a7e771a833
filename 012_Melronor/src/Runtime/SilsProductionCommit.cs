/*
 * Stores the result of a production step as an immutable record of three parts: a production
 * state, a scan state kept as the kernel, and an F# list of production events. The constructor
 * sets the parts, and State, Kernel and Events read them back. Ordering, equality and hashing are
 * structural, field by field. Each field delegates to its own type's members, so two commits built
 * from equal parts are equal and sort together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  [Serializable]
  [DebuggerStepThrough]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class SilsProductionCommit : IEquatable<SilsProductionCommit>, IStructuralEquatable, IComparable<SilsProductionCommit>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// The backing fields are internal and not readonly; the public members only read them.
    /// </summary>
    internal SilsProductionState productionState;

    internal ScanState scanKernel;

    internal FSharpList<SilsProductionEvent> productionEvents;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public SilsProductionState State
    {
      [DebuggerStepThrough]
      get
      {
        return productionState;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public ScanState Kernel
    {
      [DebuggerStepThrough]
      get
      {
        return scanKernel;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpList<SilsProductionEvent> Events
    {
      [DebuggerStepThrough]
      get
      {
        return productionEvents;
      }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsProductionCommit))]
    public SilsProductionCommit(SilsProductionState state, ScanState kernel, FSharpList<SilsProductionEvent> events)
    {
      productionState = state;
      scanKernel = kernel;
      productionEvents = events;
    }

    public override string ToString()
    {
      // %+A prints the record with its field names and values.
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsProductionCommit, string>, Unit, string, string, SilsProductionCommit>("%+A")).Invoke(this);
    }

    public int CompareTo(SilsProductionCommit obj)
    {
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

      // The comparison is lexicographic: state first, then kernel, then events, and the first
      // nonzero result decides. If the states are equal and the kernels differ, the kernel result
      // is returned and the events are never compared.
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      SilsProductionState silsProductionState = productionState;
      SilsProductionState silsProductionState2 = obj.productionState;
      int num = silsProductionState.CompareTo((object)silsProductionState2, genericComparer);
      if (num < 0)
      {
        return num;
      }

      if (num > 0)
      {
        return num;
      }

      genericComparer = LanguagePrimitives.GenericComparer;
      ScanState scanState = scanKernel;
      ScanState scanState2 = obj.scanKernel;
      num = scanState.CompareTo((object)scanState2, genericComparer);
      if (num < 0)
      {
        return num;
      }

      if (num > 0)
      {
        return num;
      }

      genericComparer = LanguagePrimitives.GenericComparer;
      FSharpList<SilsProductionEvent> fSharpList = productionEvents;
      FSharpList<SilsProductionEvent> fSharpList2 = obj.productionEvents;
      // F# lists compare element by element, and a shorter list that is a prefix of a longer one
      // sorts first.
      return fSharpList.CompareTo((object)fSharpList2, genericComparer);
    }

    public int CompareTo(object obj)
    {
      return CompareTo((SilsProductionCommit)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      // Uses the same field order as the typed overload, but passes the caller's comp to each
      // field instead of the generic comparer.
      SilsProductionCommit silsProductionCommit = (SilsProductionCommit)obj;
      if (this == null)
      {
        if ((SilsProductionCommit)obj != null)
        {
          return -1;
        }

        return 0;
      }

      if ((SilsProductionCommit)obj == null)
      {
        return 1;
      }

      SilsProductionState silsProductionState = productionState;
      SilsProductionState silsProductionState2 = silsProductionCommit.productionState;
      int num = silsProductionState.CompareTo((object)silsProductionState2, comp);
      if (num < 0)
      {
        return num;
      }

      if (num > 0)
      {
        return num;
      }

      ScanState scanState = scanKernel;
      ScanState scanState2 = silsProductionCommit.scanKernel;
      num = scanState.CompareTo((object)scanState2, comp);
      if (num < 0)
      {
        return num;
      }

      if (num > 0)
      {
        return num;
      }

      FSharpList<SilsProductionEvent> fSharpList = productionEvents;
      FSharpList<SilsProductionEvent> fSharpList2 = silsProductionCommit.productionEvents;
      return fSharpList.CompareTo((object)fSharpList2, comp);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
      {
        return 0;
      }

      int num = 0;
      // Hashes are mixed in reverse field order: events, then kernel, then state. Each step adds a
      // fixed constant, the field hash and shifted copies of the running value. Starting from 0,
      // the first step gives the constant plus the events hash, and the state hash goes in last.
      // Overflow wraps unless the build enables checked arithmetic.
      num = -1640531527 + (productionEvents.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (scanKernel.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      return -1640531527 + (productionState.GetHashCode(comp) + ((num << 6) + (num >> 2)));
    }

    public sealed override int GetHashCode()
    {
      // Calls the comparer-taking overload with F#'s generic equality comparer.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(SilsProductionCommit obj, IEqualityComparer comp)
    {
      if (this == null)
      {
        return obj == null;
      }

      if (obj == null)
      {
        return false;
      }

      SilsProductionState silsProductionState = productionState;
      SilsProductionState silsProductionState2 = obj.productionState;
      // The checks stop at the first mismatch: the kernel is compared only when the states match,
      // and the events only when both match.
      if (silsProductionState.Equals(silsProductionState2, comp))
      {
        ScanState scanState = scanKernel;
        ScanState scanState2 = obj.scanKernel;
        if (scanState.Equals(scanState2, comp))
        {
          FSharpList<SilsProductionEvent> fSharpList = productionEvents;
          FSharpList<SilsProductionEvent> fSharpList2 = obj.productionEvents;
          return fSharpList.Equals((object)fSharpList2, comp);
        }

        return false;
      }

      return false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      return this.Equals(obj as SilsProductionCommit, comp);
    }

    public bool Equals(SilsProductionCommit obj)
    {
      if (this == null)
      {
        return obj == null;
      }

      if (obj == null)
      {
        return false;
      }

      // Each field's own Equals is used without a comparer, and the event lists go through F#'s
      // generic structural equality.
      if (productionState.Equals(obj.productionState))
      {
        if (scanKernel.Equals(obj.scanKernel))
        {
          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(productionEvents, obj.productionEvents);
        }

        return false;
      }

      return false;
    }

    public sealed override bool Equals(object obj)
    {
      // An object of another type fails the as cast and compares unequal.
      return Equals(obj as SilsProductionCommit);
    }
  }
}
