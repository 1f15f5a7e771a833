/*
 * Gives three record types value semantics: a link from a source endpoint to a target endpoint
 * under an operation, an ordered pair of names, and a named declaration with a capacity and a
 * member list. The constructor sets the fields, and outside code reads them only through getters.
 * Every type handles its fields in declaration order. Equality needs each field to match, and
 * comparison returns the first non-zero field result. Hashing folds the field hashes in reverse
 * order into one integer. The plain overloads of Equals, CompareTo and GetHashCode follow the same
 * field order as the overloads that take a comparer, and string fields use ordinal rules
 * throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  /// <summary>
  /// Two links are equal only when operation, source and target all match. They sort by operation
  /// first, then source, then target.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class CausalLink : IEquatable<CausalLink>, IStructuralEquatable, IComparable<CausalLink>, IComparable, IStructuralComparable
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal CausalOp op;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Endpoint source;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Endpoint target;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public CausalOp Op
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return op;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public Endpoint Source
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return source;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public Endpoint Target
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return target;
      }
    }

    /// <summary>
    /// DynamicDependency tells the trimmer to keep this type's public and non-public fields and
    /// properties whenever the constructor is kept. Code that reflects over them, such as the %+A
    /// formatting in ToString, can still find them.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CausalLink))]
    public CausalLink(CausalOp op, Endpoint source, Endpoint target)
    {
      this.op = op;
      this.source = source;
      this.target = target;
    }

    /// <summary>
    /// Formats the record through F#'s sprintf with the "%+A" structured format, so the text shows
    /// the fields by name along with their formatted values.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CausalLink, string>>((PrintfFormat<FSharpFunc<CausalLink, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<CausalLink, string>, Unit, string, string, CausalLink>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares op, then source, then target, each through F#'s generic comparer. The first
    /// non-zero result is returned unchanged, so callers should test only its sign, not expect
    /// exactly -1 or 1. Two links with equal ops and sources are ordered by their targets alone.
    /// </summary>
    public int CompareTo(CausalLink obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num = 0;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          CausalOp causalOp = op;
          CausalOp other = obj.op;
          num = causalOp.CompareTo((object)other, genericComparer);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          Endpoint endpoint = source;
          Endpoint other2 = obj.source;
          num = endpoint.CompareTo((object)other2, genericComparer);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          endpoint = target;
          other2 = obj.target;
          return endpoint.CompareTo((object)other2, genericComparer);
        }
        // A null argument sorts before any link, so a non-null instance returns 1 against it.
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object of another type. Null passes the cast and
    /// yields 1 through the typed overload.
    /// </summary>
    public int CompareTo(object obj)
    {
      CausalLink obj2 = (CausalLink)obj;
      return CompareTo(obj2);
    }

    /// <summary>
    /// Uses the same field order as the typed overload, but the supplied comparer handles every
    /// field instead of F#'s generic comparer. This lets structural-comparison callers control how
    /// nested values are ordered.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      CausalLink causalLink = (CausalLink)obj;
      if (this != null)
      {
        if ((CausalLink)obj != null)
        {
          int num = 0;
          CausalOp causalOp = op;
          CausalOp other = causalLink.op;
          num = causalOp.CompareTo((object)other, comp);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          int num2 = 0;
          Endpoint endpoint = source;
          Endpoint other2 = causalLink.source;
          num2 = endpoint.CompareTo((object)other2, comp);
          if (num2 < 0)
          {
            return num2;
          }
          if (num2 > 0)
          {
            return num2;
          }
          endpoint = target;
          other2 = causalLink.target;
          return endpoint.CompareTo((object)other2, comp);
        }
        return 1;
      }
      if ((CausalLink)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Starts num at 0 and folds in target, then source, then op. Each step adds the constant, the
    /// field's hash under comp, and the previous num shifted left by 6 plus num shifted right by 2.
    /// Earlier results feed into later steps, so swapping source and target usually changes the
    /// hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        // With num still 0, both shift terms are 0, so after this line num is just the constant
        // plus target's hash.
        num = -1640531527 + (target.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (source.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        return -1640531527 + (op.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      }
      return 0;
    }

    /// <summary>
    /// Uses F#'s generic equality comparer, so the plain hash matches the comparer-based path that
    /// F# collections use.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks op, then source, then target with the supplied comparer and stops at the first
    /// mismatch. A null argument gives false.
    /// </summary>
    public bool Equals(CausalLink obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          CausalOp other = op;
          CausalOp other2 = obj.op;
          if (other.Equals(other2, comp))
          {
            Endpoint other3 = source;
            Endpoint other4 = obj.source;
            if (other3.Equals(other4, comp))
            {
              other3 = target;
              other4 = obj.target;
              return other3.Equals(other4, comp);
            }
          }
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Returns false for null and for objects of any other type instead of throwing, unlike
    /// CompareTo(object).
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      CausalLink causalLink = this;
      CausalLink causalLink2 = obj as CausalLink;
      if (causalLink2 != null)
      {
        CausalLink obj2 = causalLink2;
        return causalLink.Equals(obj2, comp);
      }
      return false;
    }

    /// <summary>
    /// Calls each field's own Equals rather than a comparer. This is the overload that
    /// IEquatable-based collections such as Dictionary and HashSet call.
    /// </summary>
    public bool Equals(CausalLink obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (op.Equals(obj.op) && source.Equals(obj.source))
          {
            return target.Equals(obj.target);
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Forwards to the typed Equals after an as-cast, so null and foreign objects are simply
    /// unequal.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      CausalLink causalLink = obj as CausalLink;
      if (causalLink != null)
      {
        CausalLink obj2 = causalLink;
        return Equals(obj2);
      }
      return false;
    }
  }

  /// <summary>
  /// Holds two names in a fixed order. Every member reads left before right, so (a, b) and (b, a)
  /// are different values for equality and ordering.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class MutexPair : IEquatable<MutexPair>, IStructuralEquatable, IComparable<MutexPair>, IComparable, IStructuralComparable
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string left;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string right;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Left
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return left;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string Right
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return right;
      }
    }

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MutexPair))]
    public MutexPair(string left, string right)
    {
      this.left = left;
      this.right = right;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MutexPair, string>>((PrintfFormat<FSharpFunc<MutexPair, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<MutexPair, string>, Unit, string, string, MutexPair>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares left, then right, with string.CompareOrdinal, which orders by UTF-16 code units and
    /// ignores culture. "Zeta" sorts before "alpha" because 'Z' (90) is below 'a' (97). A null
    /// string sorts before any non-null one.
    /// </summary>
    public int CompareTo(MutexPair obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num = 0;
          num = string.CompareOrdinal(left, obj.left);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          return string.CompareOrdinal(right, obj.right);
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
    /// The cast throws InvalidCastException for a non-MutexPair object, while null reaches the
    /// typed overload and returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      MutexPair obj2 = (MutexPair)obj;
      return CompareTo(obj2);
    }

    /// <summary>
    /// Ignores comp and uses ordinal string comparison, so the order matches the typed overload
    /// whatever comparer is passed.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      MutexPair mutexPair = (MutexPair)obj;
      if (this != null)
      {
        if ((MutexPair)obj != null)
        {
          int num = string.CompareOrdinal(left, mutexPair.left);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          return string.CompareOrdinal(right, mutexPair.right);
        }
        return 1;
      }
      if ((MutexPair)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Folds right's hash, then left's, using the same shift-and-add step as the other types. A
    /// null string contributes 0. Each string's own GetHashCode is used instead of comp, which
    /// matches the ordinal string.Equals used for equality.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        int num2 = -1640531527;
        string text = right;
        int num3;
        if (text == null)
        {
          num3 = 0;
        }
        else
        {
          object obj = text;
          num3 = ((object)obj).GetHashCode();
        }
        // With num starting at 0, this makes num the constant plus right's hash. The return then
        // adds left's hash and this num shifted by 6 and by 2.
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        text = left;
        int num5;
        if (text == null)
        {
          num5 = 0;
        }
        else
        {
          object obj = text;
          num5 = ((object)obj).GetHashCode();
        }
        return num4 + (num5 + ((num << 6) + (num >> 2)));
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equality is ordinal and case-sensitive, so "A" and "a" differ. Two null fields count as
    /// equal because string.Equals(null, null) is true. The comparer is not consulted.
    /// </summary>
    public bool Equals(MutexPair obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(left, obj.left))
          {
            return string.Equals(right, obj.right);
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Returns false for null or another type. Otherwise it defers to the comparer overload, which
    /// behaves the same as the typed Equals.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      MutexPair mutexPair = this;
      MutexPair mutexPair2 = obj as MutexPair;
      if (mutexPair2 != null)
      {
        MutexPair obj2 = mutexPair2;
        return mutexPair.Equals(obj2, comp);
      }
      return false;
    }

    /// <summary>
    /// Uses the same ordinal, field-by-field rule as the comparer overload, so both paths give the
    /// same answer.
    /// </summary>
    public bool Equals(MutexPair obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(left, obj.left))
          {
            return string.Equals(right, obj.right);
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Null and non-MutexPair objects are unequal rather than an error.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      MutexPair mutexPair = obj as MutexPair;
      if (mutexPair != null)
      {
        MutexPair obj2 = mutexPair;
        return Equals(obj2);
      }
      return false;
    }
  }

  /// <summary>
  /// Holds a name, an integer capacity and an ordered F# list of member strings. The constructor
  /// does not relate capacity to the number of members. The order of the list matters for equality,
  /// ordering and hashing.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class ZoneMutexDecl : IEquatable<ZoneMutexDecl>, IStructuralEquatable, IComparable<ZoneMutexDecl>, IComparable, IStructuralComparable
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string name;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int capacity;

    /// <summary>
    /// CompareTo, both GetHashCode overloads and Equals(obj, comp) call methods on this list, so a
    /// null list makes them throw NullReferenceException.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<string> members;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Name
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return name;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public int Capacity
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return capacity;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public FSharpList<string> Members
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return members;
      }
    }

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ZoneMutexDecl))]
    public ZoneMutexDecl(string name, int capacity, FSharpList<string> members)
    {
      this.name = name;
      this.capacity = capacity;
      this.members = members;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ZoneMutexDecl, string>>((PrintfFormat<FSharpFunc<ZoneMutexDecl, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<ZoneMutexDecl, string>, Unit, string, string, ZoneMutexDecl>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by name (ordinal), then capacity, then members through F#'s generic comparer. The
    /// list comparison goes element by element and puts a shorter prefix first, so ["a"] sorts
    /// before ["a"; "b"].
    /// </summary>
    public int CompareTo(ZoneMutexDecl obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num = 0;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          num = string.CompareOrdinal(name, obj.name);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          int num2 = 0;
          int num3 = capacity;
          int num4 = obj.capacity;
          // Turns the capacity comparison into -1, 0 or 1 without subtracting. Capacity 3 against
          // 5 gives 0 - 1 = -1, and int.MinValue against int.MaxValue also gives -1 rather than a
          // wrapped positive value.
          num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
          if (num2 < 0)
          {
            return num2;
          }
          if (num2 > 0)
          {
            return num2;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          FSharpList<string> fSharpList = members;
          FSharpList<string> other = obj.members;
          return fSharpList.CompareTo((object)other, genericComparer);
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    public int CompareTo(object obj)
    {
      ZoneMutexDecl obj2 = (ZoneMutexDecl)obj;
      return CompareTo(obj2);
    }

    /// <summary>
    /// Name and capacity are compared the same way as in the typed overload whatever comp is. Only
    /// the members list uses the supplied comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      ZoneMutexDecl zoneMutexDecl = (ZoneMutexDecl)obj;
      if (this != null)
      {
        if ((ZoneMutexDecl)obj != null)
        {
          int num = string.CompareOrdinal(name, zoneMutexDecl.name);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          int num2 = 0;
          int num3 = capacity;
          int num4 = zoneMutexDecl.capacity;
          num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
          if (num2 < 0)
          {
            return num2;
          }
          if (num2 > 0)
          {
            return num2;
          }
          FSharpList<string> fSharpList = members;
          FSharpList<string> other = zoneMutexDecl.members;
          return fSharpList.CompareTo((object)other, comp);
        }
        return 1;
      }
      if ((ZoneMutexDecl)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Folds members' hash under comp, then capacity's raw value, then name's hash (0 when null)
    /// with the shift-and-add step. For capacity 2, the second line yields the constant + (2 + (num
    /// &lt;&lt; 6) + (num &gt;&gt; 2)), where num is the value produced by the list step.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        num = -1640531527 + (members.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (capacity + ((num << 6) + (num >> 2)));
        int num5 = -1640531527;
        string text = name;
        int num6;
        if (text == null)
        {
          num6 = 0;
        }
        else
        {
          object obj = text;
          num6 = ((object)obj).GetHashCode();
        }
        return num5 + (num6 + ((num << 6) + (num >> 2)));
      }
      return 0;
    }

    /// <summary>
    /// Routes through F#'s generic equality comparer, so the result matches the comparer-based hash
    /// used by F# collections.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks name with ordinal string.Equals, then capacity, then members through the list's
    /// structural Equals with comp. Two distinct list objects holding the same strings in the same
    /// order are therefore equal.
    /// </summary>
    public bool Equals(ZoneMutexDecl obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(name, obj.name))
          {
            if (capacity == obj.capacity)
            {
              FSharpList<string> fSharpList = members;
              FSharpList<string> other = obj.members;
              return fSharpList.Equals((object)other, comp);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      ZoneMutexDecl zoneMutexDecl = this;
      ZoneMutexDecl zoneMutexDecl2 = obj as ZoneMutexDecl;
      if (zoneMutexDecl2 != null)
      {
        ZoneMutexDecl obj2 = zoneMutexDecl2;
        return zoneMutexDecl.Equals(obj2, comp);
      }
      return false;
    }

    /// <summary>
    /// Same field order, but the lists are compared with F#'s generic equality. That comparison
    /// also treats two null member lists as equal instead of throwing.
    /// </summary>
    public bool Equals(ZoneMutexDecl obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(name, obj.name))
          {
            if (capacity == obj.capacity)
            {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(members, obj.members);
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
    /// An as-cast makes null and other types compare unequal, and everything else goes to the typed
    /// Equals.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      ZoneMutexDecl zoneMutexDecl = obj as ZoneMutexDecl;
      if (zoneMutexDecl != null)
      {
        ZoneMutexDecl obj2 = zoneMutexDecl;
        return Equals(obj2);
      }
      return false;
    }
  }
}
