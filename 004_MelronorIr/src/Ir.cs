/*
 * Models two value types for the IR: a five-case role held as shared instances told apart by an
 * integer tag, and an interlock record of an expression, its source expression and an optional
 * reason. Both types give generic and structural equality, ordering and hashing, so they can be
 * sorted, compared and used as keys. Roles compare only by tag, so they order in declaration
 * order, from ActiveTarget (0) to DisconnectedExternal (4). Interlock records compare field by
 * field, the two strings ordinally and then the optional reason, and both types print through
 * FSharp.Core structured formatting.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Diagnostics.CodeAnalysis;
using Melronor;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
  /// <summary>
  /// A closed set of five roles with no payload; each case is one static instance, and every
  /// comparison, equality test and hash reads only the integer tag.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed class RelativeSystemRole : IEquatable<RelativeSystemRole>, IStructuralEquatable, IComparable<RelativeSystemRole>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Feeds the DebuggerDisplay attribute above, so debugger windows show the case in the same
    /// structured form as ToString.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RelativeSystemRole, string>>(new PrintfFormat<FSharpFunc<RelativeSystemRole, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// Prints through FSharp.Core "%+A" formatting, so the text follows that library's layout for
    /// the case, not the AsString property.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RelativeSystemRole, string>>(new PrintfFormat<FSharpFunc<RelativeSystemRole, string>, Unit, string, string, RelativeSystemRole>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by tag alone, so any two instances of the same case compare as 0 whatever their
    /// reference.
    /// </summary>
    public int CompareTo(RelativeSystemRole obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int tag = _tag;
          int tag2 = obj._tag;
          if (tag == tag2)
          {
            return 0;
          }

          // The sign of the tag difference gives the order; UpperCaller (1) against
          // DisconnectedExternal (4) yields 1 - 4 = -3, placing UpperCaller first.
          return tag - tag2;
        }

        // A null argument sorts before any instance, so a non-null receiver is always greater than
        // null.
        return 1;
      }

      if (obj != null)
      {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// The direct cast means a non-null object of another type throws InvalidCastException; a null
    /// object passes the cast and compares as 1.
    /// </summary>
    [DebuggerNonUserCode]
    [CompilerGenerated]
    public int CompareTo(object obj)
    {
      return CompareTo((RelativeSystemRole)obj);
    }

    /// <summary>
    /// The comparer is not used, because a bare tag needs no element comparer; the result matches
    /// CompareTo(RelativeSystemRole).
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      RelativeSystemRole relativeSystemRole = (RelativeSystemRole)obj;
      if (this != null)
      {
        if ((RelativeSystemRole)obj != null)
        {
          int tag = _tag;
          int tag2 = relativeSystemRole._tag;
          if (tag == tag2)
          {
            return 0;
          }

          return tag - tag2;
        }

        return 1;
      }

      if ((RelativeSystemRole)obj != null)
      {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// The hash is the tag itself, 0 to 4 for the five cases, which keeps it consistent with
    /// equality by tag; the comparer is ignored.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return _tag;
      }

      return 0;
    }

    [DebuggerNonUserCode]
    [CompilerGenerated]
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equal exactly when the tags match; the comparer is not consulted.
    /// </summary>
    public bool Equals(RelativeSystemRole obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int tag = _tag;
          int tag2 = obj._tag;
          return tag == tag2;
        }

        return false;
      }

      return obj == null;
    }

    /// <summary>
    /// Another type or null gives false instead of throwing, unlike CompareTo(object).
    /// </summary>
    [CompilerGenerated]
    public bool Equals(object obj, IEqualityComparer comp)
    {
      RelativeSystemRole relativeSystemRole = this;
      RelativeSystemRole relativeSystemRole2 = obj as RelativeSystemRole;
      if (relativeSystemRole2 != null)
      {
        return relativeSystemRole.Equals(relativeSystemRole2, comp);
      }

      return false;
    }

    /// <summary>
    /// Maps the tag to the case name; callers that need a stable name should use this rather than
    /// ToString.
    /// </summary>
    public string AsString
    {
      get
      {
        switch (Tag)
        {
          case 1:
            return "UpperCaller";
          case 2:
            return "PassiveSubordinate";
          case 3:
            return "EncapsulatedPlant";
          case 4:
            return "DisconnectedExternal";
          // Tag 0, ActiveTarget, is reached through the default branch, not an explicit case.
          default:
            return "ActiveTarget";
        }
      }
    }

    public bool Equals(RelativeSystemRole obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int tag = _tag;
          int tag2 = obj._tag;
          return tag == tag2;
        }

        return false;
      }

      return obj == null;
    }

    [DebuggerNonUserCode]
    [CompilerGenerated]
    public sealed override bool Equals(object obj)
    {
      RelativeSystemRole relativeSystemRole = obj as RelativeSystemRole;
      if (relativeSystemRole != null)
      {
        return Equals(relativeSystemRole);
      }

      return false;
    }

    /// <summary>
    /// Holds the case number that drives Tag, every Is property, AsString, equality, ordering and
    /// hashing; it matches the constants in Tags.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// One shared instance per case, built once at type initialisation; the public case properties
    /// hand back these objects rather than new ones.
    /// </summary>
    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RelativeSystemRole _unique_ActiveTarget = new RelativeSystemRole(0);

    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RelativeSystemRole _unique_UpperCaller = new RelativeSystemRole(1);

    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RelativeSystemRole _unique_PassiveSubordinate = new RelativeSystemRole(2);

    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RelativeSystemRole _unique_EncapsulatedPlant = new RelativeSystemRole(3);

    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RelativeSystemRole _unique_DisconnectedExternal = new RelativeSystemRole(4);

    /// <summary>
    /// Returns the shared instance for tag 0; the other case properties below follow the same
    /// pattern with tags 1 to 4.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static RelativeSystemRole ActiveTarget
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      get
      {
        return _unique_ActiveTarget;
      }
    }

    /// <summary>
    /// Tests the tag, not the reference, so it holds for any instance carrying tag 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsActiveTarget
    {
      [DebuggerNonUserCode]
      get
      {
        return Tag == 0;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static RelativeSystemRole UpperCaller
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      get
      {
        return _unique_UpperCaller;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsUpperCaller
    {
      [DebuggerNonUserCode]
      get
      {
        return Tag == 1;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static RelativeSystemRole PassiveSubordinate
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      get
      {
        return _unique_PassiveSubordinate;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsPassiveSubordinate
    {
      [DebuggerNonUserCode]
      get
      {
        return Tag == 2;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static RelativeSystemRole EncapsulatedPlant
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [DebuggerNonUserCode]
      get
      {
        return _unique_EncapsulatedPlant;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsEncapsulatedPlant
    {
      [DebuggerNonUserCode]
      get
      {
        return Tag == 3;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RelativeSystemRole DisconnectedExternal
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
      [DebuggerNonUserCode]
      get
      {
        return _unique_DisconnectedExternal;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDisconnectedExternal
    {
      [DebuggerNonUserCode]
      get
      {
        return Tag == 4;
      }
    }

    /// <summary>
    /// Exposes the raw case number so callers can switch on it against the constants in Tags.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return _tag;
      }
    }

    /// <summary>The case tags, in declaration order.</summary>
    public static class Tags
    {
      /// <summary>
      /// These values must stay equal to the tags given to the singleton instances, since Tag
      /// results are matched against them.
      /// </summary>
      public const int ActiveTarget = 0;
      public const int UpperCaller = 1;
      public const int PassiveSubordinate = 2;
      public const int EncapsulatedPlant = 3;
      public const int DisconnectedExternal = 4;
    }

    /// <summary>
    /// Internal so that cases come from the shared instances; DynamicDependency keeps the listed
    /// fields, properties and nested types from being trimmed.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RelativeSystemRole))]
    [DebuggerNonUserCode]
    internal RelativeSystemRole(int _tag)
    {
      this._tag = _tag;
    }
  }
  /// <summary>
  /// Describes one interlock as an expression, the source expression it came from and an optional
  /// reason; equality, ordering and hashing use all three fields.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class IrInterlockSpec : IEquatable<IrInterlockSpec>, IStructuralEquatable, IComparable<IrInterlockSpec>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// The backing fields are not readonly, so code in the assembly could change them; doing so
    /// after an instance is used as a hash key or in a sorted set would break lookups.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _expr;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _sourceExpr;

    /// <summary>
    /// An F# option, where None is represented as null, so callers read it through the FSharpOption
    /// API instead of checking the string.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> _reasonOpt;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    [DebuggerNonUserCode]
    public string Expr
    {
      [DebuggerNonUserCode]
      get
      {
        return _expr;
      }
    }

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string SourceExpr
    {
      [DebuggerNonUserCode]
      get
      {
        return _sourceExpr;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    [DebuggerNonUserCode]
    public FSharpOption<string> ReasonOpt
    {
      [DebuggerNonUserCode]
      get
      {
        return _reasonOpt;
      }
    }

    /// <summary>
    /// Stores the arguments as given, with no null or format checks, so null strings can reach the
    /// comparison and hash code.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(IrInterlockSpec))]
    public IrInterlockSpec(string expr, string sourceExpr, FSharpOption<string> reasonOpt)
    {
      _expr = expr;
      _sourceExpr = sourceExpr;
      _reasonOpt = reasonOpt;
    }

    /// <summary>
    /// Prints the record with FSharp.Core "%+A" formatting, listing the field names and values.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IrInterlockSpec, string>>(new PrintfFormat<FSharpFunc<IrInterlockSpec, string>, Unit, string, string, IrInterlockSpec>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by Expr, then SourceExpr, then ReasonOpt, returning at the first field that differs.
    /// </summary>
    public int CompareTo(IrInterlockSpec obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          // Ordinal comparison uses raw character codes, so "B" sorts before "a"; a null string
          // sorts before any non-null one.
          num = string.CompareOrdinal(_expr, obj._expr);
          if (num < 0)
          {
            return num;
          }

          if (num > 0)
          {
            return num;
          }

          genericComparer = LanguagePrimitives.GenericComparer;
          int num2 = string.CompareOrdinal(_sourceExpr, obj._sourceExpr);
          if (num2 < 0)
          {
            return num2;
          }

          if (num2 > 0)
          {
            return num2;
          }

          // Only reached when both strings match; the options are compared with the generic
          // comparer, where None sorts before Some.
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, _reasonOpt, obj._reasonOpt);
        }

        return 1;
      }

      if (obj != null)
      {
        return -1;
      }

      return 0;
    }

    [DebuggerNonUserCode]
    [CompilerGenerated]
    public int CompareTo(object obj)
    {
      return CompareTo((IrInterlockSpec)obj);
    }

    /// <summary>
    /// Same field order as CompareTo(IrInterlockSpec); the supplied comparer affects only the
    /// optional reason, because the strings are always compared ordinally.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      IrInterlockSpec irInterlockSpec = (IrInterlockSpec)obj;
      if (this != null)
      {
        if ((IrInterlockSpec)obj != null)
        {
          int num = string.CompareOrdinal(_expr, irInterlockSpec._expr);
          if (num < 0)
          {
            return num;
          }

          if (num > 0)
          {
            return num;
          }

          int num2 = string.CompareOrdinal(_sourceExpr, irInterlockSpec._sourceExpr);
          if (num2 < 0)
          {
            return num2;
          }

          if (num2 > 0)
          {
            return num2;
          }

          // The caller's comparer decides how the two reasons order.
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _reasonOpt, irInterlockSpec._reasonOpt);
        }

        return 1;
      }

      if ((IrInterlockSpec)obj != null)
      {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// Combines field hashes in reverse order, reason first and Expr last, so the same field values
    /// always give the same result; the comparer is applied only to the reason.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        // Each step adds a fixed constant, the new field hash and the running value shifted left 6
        // plus shifted right 2; starting from 0, the first step gives the constant plus the
        // reason's hash.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _reasonOpt) + ((num << 6) + (num >> 2)));
        object obj = _sourceExpr;
        int num2;
        // A null string adds 0 in place of its hash, so null fields are hashed without throwing.
        num = ((obj != null) ? (-1640531527 + (num2 = ((string)obj).GetHashCode()) + ((num << 6) + (num >> 2))) : (-1640531527 + 0 + (((num << 6) + (num >> 2)) | 0)));
        obj = _expr;
        int num3;
        num = ((obj != null) ? (-1640531527 + (num3 = ((string)obj).GetHashCode()) + ((num << 6) + (num >> 2))) : (-1640531527 + 0 + (((num << 6) + (num >> 2)) | 0)));
        return num;
      }

      return 0;
    }

    [DebuggerNonUserCode]
    [CompilerGenerated]
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equal only when both strings match exactly and ordinally and the reasons are equal under the
    /// given comparer; any differing field returns false at once.
    /// </summary>
    public bool Equals(IrInterlockSpec obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(_expr, obj._expr))
          {
            if (string.Equals(_sourceExpr, obj._sourceExpr))
            {
              // The comparer is used only for the option, so a case-insensitive comparer would
              // still not make Expr or SourceExpr match across case.
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _reasonOpt, obj._reasonOpt);
            }

            return false;
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    [DebuggerNonUserCode]
    [CompilerGenerated]
    public bool Equals(object obj, IEqualityComparer comp)
    {
      IrInterlockSpec irInterlockSpec = obj as IrInterlockSpec;
      if (irInterlockSpec != null)
      {
        return Equals(irInterlockSpec, comp);
      }

      return false;
    }

    /// <summary>
    /// Same field checks as the comparer overload, but the reasons use FSharp.Core's default
    /// equality for the option.
    /// </summary>
    public bool Equals(IrInterlockSpec obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(_expr, obj._expr))
          {
            if (string.Equals(_sourceExpr, obj._sourceExpr))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_reasonOpt, obj._reasonOpt);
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
    /// A null or a different type returns false; otherwise defers to the typed Equals so both paths
    /// agree.
    /// </summary>
    [DebuggerNonUserCode]
    [CompilerGenerated]
    public sealed override bool Equals(object obj)
    {
      IrInterlockSpec irInterlockSpec = obj as IrInterlockSpec;
      if (irInterlockSpec != null)
      {
        return Equals(irInterlockSpec);
      }

      return false;
    }
  }
}
