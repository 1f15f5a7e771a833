/*
 * Three immutable record types: a write of a scalar expression to a named output channel; an
 * observation with an optional input test, an inversion flag, an optional work id and an optional
 * address; and a work plan that bundles input tests, output writes, a contact and a duration in
 * milliseconds. Each type stores its constructor arguments in readonly fields and exposes them
 * through getter-only properties, so an instance never changes after it is built. All three have
 * value semantics: equality and hashing cover every field, with an overload that uses F# generic
 * equality and one that takes an IEqualityComparer. For ordering, SilsOutputWrite and SilsWorkPlan
 * first compare their leading string field ordinally, while SilsObserve passes the whole
 * comparison to a static Compare overload. SilsWorkPlan holds lists of SilsInputTest and
 * SilsOutputWrite values, so its equality and hashing go through those lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using otl = Microsoft.FSharp.Core.OptimizedClosures;
using tu = Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Melronor.Ir
{
  /// <summary>
  /// Record holding one output write: the channel name, its port type and the expression whose
  /// value is written. Equality, hashing and ordering all use these three fields, and ordering
  /// compares them in declaration order.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class SilsOutputWrite : IEquatable<SilsOutputWrite>, IStructuralEquatable, IComparable<SilsOutputWrite>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Backing field for Channel. It is hidden from the debugger, which shows the property instead,
    /// and like the other fields it is set once in the constructor.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string channel;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Melronor.Ir.PlantPortType valueType;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Melronor.Ir.ScalarExpression expression;

    /// <summary>
    /// The Field index (0, 1, 2) on each property records its position in the record, which matches
    /// the constructor's parameter order.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Channel
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return channel;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public Melronor.Ir.PlantPortType ValueType
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return valueType;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public Melronor.Ir.ScalarExpression Expression
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return expression;
      }
    }

    /// <summary>
    /// Stores the arguments as given, with no null checks or copying. DynamicDependency tells the
    /// .NET trimmer to keep this type's fields and properties, because the F# printer and comparers
    /// reach them through reflection.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsOutputWrite))]
    public SilsOutputWrite(string channel, Melronor.Ir.PlantPortType valueType, Melronor.Ir.ScalarExpression expression)
    {
      this.channel = channel;
      this.valueType = valueType;
      this.expression = expression;
    }

    /// <summary>
    /// Formats the record with the F# "%+A" structured format, which lays out its fields by name.
    /// </summary>
    public override string ToString()
    {
      return tu.PrintFormatToString<FSharpFunc<Melronor.Ir.SilsOutputWrite, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsOutputWrite,string>,Microsoft.FSharp.Core.Unit,string,string,Melronor.Ir.SilsOutputWrite>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by channel, then value type, then expression, and stops at the first field that
    /// differs. A null argument sorts before any instance.
    /// </summary>
    public int CompareTo(SilsOutputWrite obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int channelResult;
          IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          // Ordinal comparison looks at UTF-16 code units, so "B" (66) sorts before "a" (97). A
          // null channel sorts before any non-null one, and two null channels count as equal and
          // fall through to the next field.
          channelResult = String.CompareOrdinal(channel, obj.channel);
          if (channelResult < 0)
          {
            return channelResult;
          }
          else
          {
          if (channelResult > 0)
          {
            return channelResult;
          }
          else
          {
          genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int typeResult;
          Melronor.Ir.PlantPortType leftType = valueType;
          Melronor.Ir.PlantPortType rightType = obj.valueType;
          // Only reached when the channels are equal. The port types are compared with F# generic
          // comparison, and a nonzero result decides the order.
          typeResult = leftType.CompareTo((object) rightType, genericComparer);
          if (typeResult < 0)
          {
            return typeResult;
          }
          else
          {
          if (typeResult > 0)
          {
            return typeResult;
          }
          else
          {
          genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          Melronor.Ir.ScalarExpression leftExpression = expression;
          Melronor.Ir.ScalarExpression rightExpression = obj.expression;
          // With channel and type both tied, the expression comparison decides the result,
          // including its sign and size.
          return leftExpression.CompareTo((object) rightExpression, genericComparer);
          }
          }
          }
          }
        }
        else
        {
        // A non-null instance compares greater than null.
        return 1;
        }
      }
      else
      {
      // This branch completes the convention that null sorts first and that two nulls are equal.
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
    /// The cast throws InvalidCastException if obj is not a SilsOutputWrite. A null obj casts to
    /// null and the method returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((SilsOutputWrite) obj);
    }

    /// <summary>
    /// Same field order as CompareTo(SilsOutputWrite), but the caller's comparer is passed to the
    /// port type and expression comparisons. Channel still uses ordinal string comparison whatever
    /// comparer is given.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      SilsOutputWrite other = (SilsOutputWrite) obj;
      if (this != null)
      {
        if ((SilsOutputWrite) obj != null)
        {
          // A nonzero ordinal result returns right away, so the comparer is only used when the
          // channels are equal.
          int channelResult = String.CompareOrdinal(channel, other.channel);
          if (channelResult < 0)
          {
            return channelResult;
          }
          else
          {
          if (channelResult > 0)
          {
            return channelResult;
          }
          else
          {
          int typeResult;
          Melronor.Ir.PlantPortType leftType = valueType;
          Melronor.Ir.PlantPortType rightType = other.valueType;
          // The given comparer replaces F# GenericComparer here and in the expression comparison
          // below.
          typeResult = leftType.CompareTo((object) rightType, comp);
          if (typeResult < 0)
          {
            return typeResult;
          }
          else
          {
          if (typeResult > 0)
          {
            return typeResult;
          }
          else
          {
          Melronor.Ir.ScalarExpression leftExpression = expression;
          Melronor.Ir.ScalarExpression rightExpression = other.expression;
          return leftExpression.CompareTo((object) rightExpression, comp);
          }
          }
          }
          }
        }
        else
        {
        return 1;
        }
      }
      else
      {
      if ((SilsOutputWrite) obj != null)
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
    /// Folds the field hashes in reverse order (expression, then value type, then channel). Each
    /// step sets hash = -1640531527 + fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2), so the
    /// field folded last has the most direct effect on the result.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        // The running hash starts at 0, so after this step it is -1640531527 plus the expression's
        // hash. For example, an expression hash of 10 gives -1640531517.
        hash = -1640531527 + (expression.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (valueType.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        int seed = -1640531527;
        string text = channel;
        int channelHash;
        // The channel uses the string's own GetHashCode rather than comp, and a null channel
        // contributes 0. This matches Equals, which compares channels with ordinal string
        // equality.
        if (text != null)
        {
        channelHash = text.GetHashCode();
        }
        else
        {
        channelHash = 0;
        }
        hash = seed + (channelHash + ((hash << 6) + (hash >> 2)));
        return hash;
      }
      else
      {
      return 0;
      }
    }

    /// <summary>
    /// Uses F# GenericEqualityComparer, so this agrees with Equals(object) and the class works as a
    /// key in Dictionary and HashSet.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode((IEqualityComparer) Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks channel, value type and expression in that order and returns false at the first
    /// mismatch. The expression is only compared when the earlier fields match.
    /// </summary>
    public bool Equals(SilsOutputWrite obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Static String.Equals compares ordinally and treats two null channels as equal, which
          // matches the hash giving null a value of 0.
          if (String.Equals(channel, obj.channel))
          {
          Melronor.Ir.PlantPortType leftType = valueType;
          Melronor.Ir.PlantPortType rightType = obj.valueType;
          if (leftType.Equals(rightType, comp))
          {
          Melronor.Ir.ScalarExpression leftExpression = expression;
          Melronor.Ir.ScalarExpression rightExpression = obj.expression;
          return leftExpression.Equals(rightExpression, comp);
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
        else
        {
        return false;
        }
      }
      else
      {
      return !((SilsOutputWrite) obj != null);
      }
    }

    /// <summary>
    /// Any obj that is not a SilsOutputWrite, including null, gives false instead of an exception,
    /// unlike CompareTo(object).
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      SilsOutputWrite self = this;
      SilsOutputWrite other = obj as SilsOutputWrite;
      if (other != null)
      {
        return self.Equals(other, comp);
      }
      else
      {
      return false;
      }
    }

    /// <summary>
    /// Uses the port type's and expression's own Equals instead of a passed comparer. Channel is
    /// checked first so that a string mismatch returns before any nested comparison.
    /// </summary>
    public bool Equals(SilsOutputWrite obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (String.Equals(channel, obj.channel))
          {
          // The && stops early, so the expression is only compared when the port types are equal.
          return valueType.Equals(obj.valueType) && expression.Equals(obj.expression);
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
      else
      {
      return !((SilsOutputWrite) obj != null);
      }
    }

    /// <summary>
    /// Uses as rather than a cast, so a null or another type gives false instead of throwing.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      SilsOutputWrite other = obj as SilsOutputWrite;
      if (other != null)
      {
        return Equals(other);
      }
      else
      {
      return false;
      }
    }
  }

  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed partial class SilsObserve : IEquatable<SilsObserve>, IStructuralEquatable, IComparable<SilsObserve>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// SilsObserve holds a named observation: an optional input test, an inversion flag, an
    /// optional work id and an optional address. Equality and hashing check every field, and
    /// ordering goes through the static Compare overloads. Backing field for Name, and the only
    /// field that is not an option or a bool.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string name;

    /// <summary>
    /// An F# option: None is represented as null, and Some wraps a SilsInputTest.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Microsoft.FSharp.Core.FSharpOption<Melronor.Ir.SilsInputTest> input;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly bool invert;

    /// <summary>
    /// Optional work id. None is stored as null, so code that reads WorkId must handle a null
    /// reference.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Microsoft.FSharp.Core.FSharpOption<string> workId;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Microsoft.FSharp.Core.FSharpOption<string> address;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Name
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return name;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public Microsoft.FSharp.Core.FSharpOption<Melronor.Ir.SilsInputTest> Input
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return input;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public bool Invert
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return invert;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public Microsoft.FSharp.Core.FSharpOption<string> WorkId
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return workId;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public Microsoft.FSharp.Core.FSharpOption<string> Address
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return address;
      }
    }

    /// <summary>
    /// Stores the five arguments unchanged. Passing null for an option parameter is the same as
    /// passing None.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsObserve))]
    public SilsObserve(string name, Microsoft.FSharp.Core.FSharpOption<Melronor.Ir.SilsInputTest> input, bool invert, Microsoft.FSharp.Core.FSharpOption<string> workId, Microsoft.FSharp.Core.FSharpOption<string> address)
    {
      this.name = name;
      this.input = input;
      this.invert = invert;
      this.workId = workId;
      this.address = address;
    }

    public override string ToString()
    {
      return tu.PrintFormatToString<FSharpFunc<Melronor.Ir.SilsObserve, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsObserve,string>,Microsoft.FSharp.Core.Unit,string,string,Melronor.Ir.SilsObserve>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Passes non-null pairs to the static Compare(SilsObserve, SilsObserve), so the field order
    /// for sorting is set there. This method only handles the null cases: null sorts first, and two
    /// nulls are equal.
    /// </summary>
    public int CompareTo(SilsObserve obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          return global::Melronor.Ir.SilsObserve.Compare(this, obj);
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
    /// The cast throws InvalidCastException for an object that is not a SilsObserve. A null obj
    /// returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((SilsObserve) obj);
    }

    /// <summary>
    /// Same null handling as CompareTo(SilsObserve), but the caller's comparer goes to the
    /// three-argument static Compare.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      SilsObserve other = (SilsObserve) obj;
      if (this != null)
      {
        if ((SilsObserve) obj != null)
        {
          return global::Melronor.Ir.SilsObserve.Compare(comp, this, other);
        }
        else
        {
        return 1;
        }
      }
      else
      {
      if ((SilsObserve) obj != null)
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
    /// Folds address, workId, invert, input and then name, in reverse field order, using the same
    /// add-and-shift step as the other records. The option fields go through F# generic hashing
    /// with comp, which gives None a fixed hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, address) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, workId) + ((hash << 6) + (hash >> 2)));
        // The flag adds 1 when set and 0 when clear. For example, with a running hash of 0 this
        // step would give -1640531526 or -1640531527.
        hash = -1640531527 + ((invert ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<Melronor.Ir.SilsInputTest>>(comp, input) + ((hash << 6) + (hash >> 2)));
        int seed = -1640531527;
        string text = name;
        int nameHash;
        if (text != null)
        {
        nameHash = text.GetHashCode();
        }
        else
        {
        nameHash = 0;
        }
        // Name is folded last with its own string hash, and a null name contributes 0.
        hash = seed + (nameHash + ((hash << 6) + (hash >> 2)));
        return hash;
      }
      else
      {
      return 0;
      }
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode((IEqualityComparer) Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares name, input, invert, workId and address in that order, and returns false at the
    /// first difference. The option fields use F# generic equality through comp, so None equals
    /// None and Some values are compared by their contents.
    /// </summary>
    public bool Equals(SilsObserve obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (String.Equals(name, obj.name))
          {
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<Melronor.Ir.SilsInputTest>>(comp, input, obj.input))
          {
          // The cheap bool check comes before the remaining option comparisons.
          if (invert == obj.invert)
          {
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, workId, obj.workId))
          {
          return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, address, obj.address);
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
        else
        {
        return false;
        }
      }
      else
      {
      return !((SilsObserve) obj != null);
      }
    }

    /// <summary>
    /// A null or non-SilsObserve obj returns false instead of throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      SilsObserve other = obj as SilsObserve;
      if (other != null)
      {
        return Equals(other, comp);
      }
      else
      {
      return false;
      }
    }

    /// <summary>
    /// Checks the same fields in the same order as the comparer overload, but uses F# ER generic
    /// equality, the default equality for F# values, instead of a passed comparer.
    /// </summary>
    public bool Equals(SilsObserve obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (String.Equals(name, obj.name))
          {
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<Melronor.Ir.SilsInputTest>>(input, obj.input))
          {
          if (invert == obj.invert)
          {
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(workId, obj.workId))
          {
          return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(address, obj.address);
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
        else
        {
        return false;
        }
      }
      else
      {
      return !((SilsObserve) obj != null);
      }
    }

    /// <summary>
    /// Uses as, so a mismatched type or null gives false.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      SilsObserve other = obj as SilsObserve;
      if (other != null)
      {
        return Equals(other);
      }
      else
      {
      return false;
      }
    }
  }

  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed partial class SilsWorkPlan : IEquatable<SilsWorkPlan>, IStructuralEquatable, IComparable<SilsWorkPlan>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// SilsWorkPlan groups one work id with its input tests, its output writes, a contact string
    /// and its own duration in milliseconds. Ordering starts with an ordinal comparison of workId.
    /// Backing field for WorkId.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string workId;

    /// <summary>
    /// An immutable F# list. The empty list is itself a non-null value, so an empty plan still
    /// passes a usable list here and in outputs.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsInputTest> inputs;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsOutputWrite> outputs;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string contact;

    /// <summary>
    /// Duration in milliseconds, stored as is. No range is enforced, so zero and negative values
    /// are accepted.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int ownDurationMs;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string WorkId
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return workId;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsInputTest> Inputs
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return inputs;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsOutputWrite> Outputs
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return outputs;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string Contact
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return contact;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public int OwnDurationMs
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return ownDurationMs;
      }
    }

    /// <summary>
    /// Stores the lists by reference without copying. That is fine because F# lists cannot change.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsWorkPlan))]
    public SilsWorkPlan(string workId, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsInputTest> inputs, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsOutputWrite> outputs, string contact, int ownDurationMs)
    {
      this.workId = workId;
      this.inputs = inputs;
      this.outputs = outputs;
      this.contact = contact;
      this.ownDurationMs = ownDurationMs;
    }

    public override string ToString()
    {
      return tu.PrintFormatToString<FSharpFunc<Melronor.Ir.SilsWorkPlan, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.SilsWorkPlan,string>,Microsoft.FSharp.Core.Unit,string,string,Melronor.Ir.SilsWorkPlan>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares workId ordinally and returns at once if it sorts lower. Otherwise the instances and
    /// that result, zero or positive, go to the static Compare(SilsWorkPlan, SilsWorkPlan, int),
    /// which produces the final answer. A null argument sorts first.
    /// </summary>
    public int CompareTo(SilsWorkPlan obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int workIdResult;
          IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          workIdResult = String.CompareOrdinal(workId, obj.workId);
          if (workIdResult < 0)
          {
            return workIdResult;
          }
          return global::Melronor.Ir.SilsWorkPlan.Compare(this, obj, workIdResult);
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
    /// The cast throws InvalidCastException for an object that is not a SilsWorkPlan. A null obj
    /// returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((SilsWorkPlan) obj);
    }

    /// <summary>
    /// Same early ordinal check on workId as CompareTo(SilsWorkPlan). The caller's comparer and the
    /// workId result go to the four-argument static Compare.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      SilsWorkPlan other = (SilsWorkPlan) obj;
      if (this != null)
      {
        if ((SilsWorkPlan) obj != null)
        {
          int workIdResult = String.CompareOrdinal(workId, other.workId);
          if (workIdResult < 0)
          {
            return workIdResult;
          }
          return global::Melronor.Ir.SilsWorkPlan.Compare(comp, this, other, workIdResult);
        }
        else
        {
        return 1;
        }
      }
      else
      {
      if ((SilsWorkPlan) obj != null)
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
    /// Folds fields in reverse order: ownDurationMs, contact, outputs, inputs, then workId. Each
    /// step adds -1640531527, the field hash and (hash &lt;&lt; 6) + (hash &gt;&gt; 2) of the
    /// running value.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        // The int is its own hash. For example, with ownDurationMs = 5 the running hash becomes
        // -1640531527 + 5 = -1640531522.
        hash = -1640531527 + (ownDurationMs + ((hash << 6) + (hash >> 2)));
        int contactSeed = -1640531527;
        string text = contact;
        int contactHash;
        if (text != null)
        {
        contactHash = text.GetHashCode();
        }
        else
        {
        contactHash = 0;
        }
        hash = contactSeed + (contactHash + ((hash << 6) + (hash >> 2)));
        // The list hashes go through comp, which hashes each element, so two plans with the same
        // inputs and outputs in the same order hash the same.
        hash = -1640531527 + (outputs.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (inputs.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        int workIdSeed = -1640531527;
        text = workId;
        int workIdHash;
        if (text != null)
        {
        workIdHash = text.GetHashCode();
        }
        else
        {
        workIdHash = 0;
        }
        // WorkId is folded last with its own string hash, and null counts as 0, matching the
        // ordinal equality in Equals.
        hash = workIdSeed + (workIdHash + ((hash << 6) + (hash >> 2)));
        return hash;
      }
      else
      {
      return 0;
      }
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode((IEqualityComparer) Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks workId, inputs, outputs, contact and ownDurationMs in that order and stops at the
    /// first mismatch. The lists are compared element by element through comp, so both order and
    /// length must match.
    /// </summary>
    public bool Equals(SilsWorkPlan obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (String.Equals(workId, obj.workId))
          {
          Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsInputTest> leftInputs = inputs;
          Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsInputTest> rightInputs = obj.inputs;
          if (leftInputs.Equals((object) rightInputs, comp))
          {
          Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsOutputWrite> leftOutputs = outputs;
          Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsOutputWrite> rightOutputs = obj.outputs;
          if (leftOutputs.Equals((object) rightOutputs, comp))
          {
          // Contact is compared with ordinal string equality, and two nulls count as equal.
          if (String.Equals(contact, obj.contact))
          {
          return ownDurationMs == obj.ownDurationMs;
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
        else
        {
        return false;
        }
      }
      else
      {
      return !((SilsWorkPlan) obj != null);
      }
    }

    /// <summary>
    /// A null or non-SilsWorkPlan obj returns false instead of throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      SilsWorkPlan self = this;
      SilsWorkPlan other = obj as SilsWorkPlan;
      if (other != null)
      {
        return self.Equals(other, comp);
      }
      else
      {
      return false;
      }
    }

    /// <summary>
    /// Same field order as the comparer overload. The two lists are compared with F# ER generic
    /// equality, which compares them element by element.
    /// </summary>
    public bool Equals(SilsWorkPlan obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (String.Equals(workId, obj.workId))
          {
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsInputTest>>(inputs, obj.inputs))
          {
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.SilsOutputWrite>>(outputs, obj.outputs))
          {
          if (String.Equals(contact, obj.contact))
          {
          return ownDurationMs == obj.ownDurationMs;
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
        else
        {
        return false;
        }
      }
      else
      {
      return !((SilsWorkPlan) obj != null);
      }
    }

    /// <summary>
    /// Uses as, so null or another type gives false, and a matching type goes to the typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      SilsWorkPlan other = obj as SilsWorkPlan;
      if (other != null)
      {
        return Equals(other);
      }
      else
      {
      return false;
      }
    }
  }
}
