/*
 * Holds three record types: GuardInputRecord describes one guard input in eleven fields,
 * GuardEnvironment bundles a ControlProjectIr with bindings, maps, sets, a list of
 * GuardInputRecord values and a dictionary of GuardProgram-or-TypedInputError results, and
 * BooleanPulseSample pairs an epoch string with an optional bool. Each constructor assigns every
 * field, and get-only properties read them back. All three provide structural equality and a hash
 * built by folding field hashes through the same shift-and-add mix. GuardInputRecord and
 * BooleanPulseSample also order instances field by field, in declaration order, while
 * GuardEnvironment supports equality but no ordering.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace Melronor.Ir
{
  /// <summary>
  /// Record of one guard input. Equality, hashing and ordering all use every field, so two records
  /// that differ only in the hint text are still distinct and sort apart.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class GuardInputRecord : IEquatable<GuardInputRecord>, IStructuralEquatable, IComparable<GuardInputRecord>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Stores each argument as given, without null checks or copying, so a null string or option
    /// reaches the comparison and hash code as null.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardInputRecord))]
    public GuardInputRecord(string guardName, string guardShortName, string guardCategory, string guardDeclaredType, string guardSource, FSharpOption<ScalarValue> guardValue, bool guardAssumed, bool guardWritable, bool guardReferenced, FSharpOption<string> guardAliasTarget, string guardHint)
    {
      this.guardName = guardName;
      this.guardShortName = guardShortName;
      this.guardCategory = guardCategory;
      this.guardDeclaredType = guardDeclaredType;
      this.guardSource = guardSource;
      this.guardValue = guardValue;
      this.guardAssumed = guardAssumed;
      this.guardWritable = guardWritable;
      this.guardReferenced = guardReferenced;
      this.guardAliasTarget = guardAliasTarget;
      this.guardHint = guardHint;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string guardName;

    /// <summary>
    /// The index in CompilationMapping gives the field's position in the record, and it matches the
    /// order CompareTo walks: name at 0 first, hint at 10 last.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string GuardName
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardName;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string guardShortName;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string GuardShortName
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardShortName;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string guardCategory;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string GuardCategory
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardCategory;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string guardDeclaredType;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string GuardDeclaredType
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardDeclaredType;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string guardSource;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string GuardSource
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardSource;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<ScalarValue> guardValue;

    /// <summary>
    /// An absent value is FSharpOption None, which is held as null; comparison and hashing go
    /// through the F# generic helpers, which handle that null.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpOption<ScalarValue> GuardValue
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardValue;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool guardAssumed;

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public bool GuardAssumed
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardAssumed;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool guardWritable;

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public bool GuardWritable
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardWritable;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool guardReferenced;

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public bool GuardReferenced
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardReferenced;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> guardAliasTarget;

    /// <summary>
    /// Optional like guardValue; None sorts before any Some when records are ordered.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public FSharpOption<string> GuardAliasTarget
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardAliasTarget;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string guardHint;

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public string GuardHint
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardHint;
      }
    }

    /// <summary>
    /// The %+A format prints the record in F# structured form with its field names, so the text
    /// shows every field, including the nested options.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GuardInputRecord, string>, Unit, string, string, GuardInputRecord>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Finishes an ordering once guardName is tied and guardShortName is not less. The caller
    /// passes in the short-name result, so the short names are not compared a second time. Strings
    /// use ordinal order; options and bools use the given comparer or their own CompareTo.
    /// </summary>
    private int CompareRemainingFields(GuardInputRecord other, int shortNameOrder, IComparer comp)
    {
      // Only a positive short-name result returns here, because callers already returned on
      // negative ones; zero falls through to the next field.
      if (shortNameOrder > 0)
      {
        return shortNameOrder;
      }
      // CompareOrdinal ranks a null string below any non-null one and two nulls as equal, so null
      // fields never throw here.
      int order = string.CompareOrdinal(this.guardCategory, other.guardCategory);
      if (order != 0)
      {
        return order;
      }
      order = string.CompareOrdinal(this.guardDeclaredType, other.guardDeclaredType);
      if (order != 0)
      {
        return order;
      }
      order = string.CompareOrdinal(this.guardSource, other.guardSource);
      if (order != 0)
      {
        return order;
      }
      // Option ordering puts None before Some, then compares the wrapped ScalarValue through comp.
      order = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, this.guardValue, other.guardValue);
      if (order != 0)
      {
        return order;
      }
      // bool.CompareTo ranks false below true. For example, two records equal up to here, one with
      // guardAssumed false and one with true, yield a negative result for the first.
      order = this.guardAssumed.CompareTo(other.guardAssumed);
      if (order != 0)
      {
        return order;
      }
      order = this.guardWritable.CompareTo(other.guardWritable);
      if (order != 0)
      {
        return order;
      }
      order = this.guardReferenced.CompareTo(other.guardReferenced);
      if (order != 0)
      {
        return order;
      }
      order = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.guardAliasTarget, other.guardAliasTarget);
      if (order != 0)
      {
        return order;
      }
      // The hint is the last tiebreaker; a zero here means every field compared equal.
      return string.CompareOrdinal(this.guardHint, other.guardHint);
    }

    /// <summary>
    /// Orders by guardName, then guardShortName, then the rest through CompareRemainingFields. A
    /// null argument sorts below this record and returns 1. Option fields use F#'s default generic
    /// comparer rather than a caller-supplied one.
    /// </summary>
    public int CompareTo(GuardInputRecord obj)
    {
      if ((object)this != null)
      {
        if ((object)obj != null)
        {
          int nameOrder;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          // For example, names "a" and "b" give a negative result at once, and no later field is
          // read.
          nameOrder = string.CompareOrdinal(this.guardName, obj.guardName);
          if (nameOrder < 0)
          {
            return nameOrder;
          }
          else if (nameOrder > 0)
          {
            return nameOrder;
          }
          else
          {
            genericComparer = LanguagePrimitives.GenericComparer;
            // Reached only when the names tie under ordinal rules.
            int shortNameOrder = string.CompareOrdinal(this.guardShortName, obj.guardShortName);
            if (shortNameOrder < 0)
            {
              return shortNameOrder;
            }
            else
            {
              // shortNameOrder is zero or positive here; a positive value is returned unchanged
              // inside the helper.
              return this.CompareRemainingFields(obj, shortNameOrder, genericComparer);
            }
          }
        }
        else
        {
          // Any instance sorts above null.
          return 1;
        }
      }
      else if (obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is some other non-null type; null passes the
    /// cast and gets 1 from the typed overload.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((GuardInputRecord)obj);
    }

    /// <summary>
    /// Same ordering as the typed CompareTo, except that the option fields are compared with the
    /// supplied comparer instead of the default one.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      // Like the non-generic CompareTo, this cast throws for an argument of another type.
      GuardInputRecord other = (GuardInputRecord)obj;
      if ((object)this != null)
      {
        if ((GuardInputRecord)obj != null)
        {
          int nameOrder = string.CompareOrdinal(this.guardName, other.guardName);
          if (nameOrder < 0)
          {
            return nameOrder;
          }
          else if (nameOrder > 0)
          {
            return nameOrder;
          }
          else
          {
            int shortNameOrder = string.CompareOrdinal(this.guardShortName, other.guardShortName);
            if (shortNameOrder < 0)
            {
              return shortNameOrder;
            }
            else
            {
              return this.CompareRemainingFields(other, shortNameOrder, comp);
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else if ((GuardInputRecord)obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Folds one field hash into the running hash: the running value is shifted left by 6 and right
    /// by 2, the two are added, then the field hash and a fixed constant are added.
    /// </summary>
    private static int CombineHash(int hash, int fieldHash)
    {
      // Overflow wraps in an unchecked context. For example, hash 0 with field hash 1 gives
      // -1640531527 + (1 + 0) = -1640531526.
      return -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Gives 0 for a null string, so a record with null text fields still hashes without throwing.
    /// Non-null strings use string.GetHashCode, which matches the ordinal string.Equals used for
    /// equality.
    /// </summary>
    private static int HashText(string text)
    {
      if ((object)text == null)
      {
        return 0;
      }
      return text.GetHashCode();
    }

    /// <summary>
    /// Hashes the fields in reverse declaration order, hint first and name last. The comparer
    /// applies only to the two option fields; strings and bools are hashed directly. The order
    /// matters because the mix is not symmetric, so swapping two calls changes every result.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if ((object)this != null)
      {
        int hash = 0;
        hash = CombineHash(hash, HashText(this.guardHint));
        hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.guardAliasTarget));
        // Each bool adds 1 for true and 0 for false to the mix.
        hash = CombineHash(hash, this.guardReferenced ? 1 : 0);
        hash = CombineHash(hash, this.guardWritable ? 1 : 0);
        hash = CombineHash(hash, this.guardAssumed ? 1 : 0);
        hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<ScalarValue>>(comp, this.guardValue));
        hash = CombineHash(hash, HashText(this.guardSource));
        hash = CombineHash(hash, HashText(this.guardDeclaredType));
        hash = CombineHash(hash, HashText(this.guardCategory));
        hash = CombineHash(hash, HashText(this.guardShortName));
        hash = CombineHash(hash, HashText(this.guardName));
        return hash;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Routes through the IStructuralEquatable overload with F#'s generic equality comparer, so the
    /// plain hash and the structural hash agree for equal records.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// A null comparer selects F#'s equivalence-relation equality, which the plain Equals overload
    /// relies on; otherwise comp decides equality of the option field.
    /// </summary>
    private static bool FieldEquals<T>(T left, T right, IEqualityComparer comp)
    {
      if (comp == null)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<T>(left, right);
      }
      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<T>(comp, left, right);
    }

    /// <summary>
    /// Checks the fields after name and short name, and stops at the first mismatch. Strings use
    /// ordinal string.Equals, which treats two nulls as equal.
    /// </summary>
    private bool RemainingFieldsEqual(GuardInputRecord other, IEqualityComparer comp)
    {
      return string.Equals(this.guardCategory, other.guardCategory)
        && string.Equals(this.guardDeclaredType, other.guardDeclaredType)
        && string.Equals(this.guardSource, other.guardSource)
        && FieldEquals(this.guardValue, other.guardValue, comp)
        && this.guardAssumed == other.guardAssumed
        && this.guardWritable == other.guardWritable
        && this.guardReferenced == other.guardReferenced
        && FieldEquals(this.guardAliasTarget, other.guardAliasTarget, comp)
        && string.Equals(this.guardHint, other.guardHint);
    }

    /// <summary>
    /// Equality with a supplied comparer: names first, then short names, then the remaining fields
    /// with comp passed through to the option checks. A null argument is never equal to this
    /// instance.
    /// </summary>
    public bool Equals(GuardInputRecord obj, IEqualityComparer comp)
    {
      if ((object)this != null)
      {
        if ((object)obj != null)
        {
          if (string.Equals(this.guardName, obj.guardName))
          {
            if (string.Equals(this.guardShortName, obj.guardShortName))
            {
              return this.RemainingFieldsEqual(obj, comp);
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
      else if (obj != null)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    /// <summary>
    /// The as-cast turns an argument of another type into null, so it compares unequal instead of
    /// throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      GuardInputRecord self = this;
      return self.Equals(obj as GuardInputRecord, comp);
    }

    /// <summary>
    /// Same field order as the comparer overload, but passes null so that options use the default
    /// equivalence-relation equality.
    /// </summary>
    public bool Equals(GuardInputRecord obj)
    {
      if ((object)this != null)
      {
        if ((object)obj != null)
        {
          if (string.Equals(this.guardName, obj.guardName))
          {
            return string.Equals(this.guardShortName, obj.guardShortName) && this.RemainingFieldsEqual(obj, null);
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
      else if (obj != null)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    /// <summary>
    /// Overrides object equality so collections and dictionaries treat records with equal fields as
    /// the same key; GetHashCode is overridden to match.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      return this.Equals(obj as GuardInputRecord);
    }
  }

  /// <summary>
  /// Groups the IR, bindings, product fields, maps, sets, input records, hints and program results
  /// into one value. It supports equality and hashing but no ordering. Equality over guardPrograms,
  /// a Dictionary, falls back to the dictionary's own Equals and GetHashCode, which compare by
  /// reference.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class GuardEnvironment : IEquatable<GuardEnvironment>, IStructuralEquatable
  {
    /// <summary>
    /// Keeps the references it receives. The Dictionary in guardPrograms stays mutable, so changes
    /// made through any other reference to it show up through GuardPrograms.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardEnvironment))]
    public GuardEnvironment(ControlProjectIr guardIr, FSharpList<ScalarBinding> guardBindings, FSharpList<IrScalarField> guardProductFields, FSharpMap<string, ScalarValue> guardStatics, FSharpMap<string, string> guardWorkAliases, FSharpSet<string> guardDynamicTokenFields, FSharpSet<string> guardNotApplicableTokenFields, FSharpMap<string, ScalarValue> guardTokenInitial, FSharpList<GuardInputRecord> guardInputs, FSharpMap<string, string> guardHints, Dictionary<string, FSharpResult<GuardProgram, TypedInputError>> guardPrograms)
    {
      this.guardIr = guardIr;
      this.guardBindings = guardBindings;
      this.guardProductFields = guardProductFields;
      this.guardStatics = guardStatics;
      this.guardWorkAliases = guardWorkAliases;
      this.guardDynamicTokenFields = guardDynamicTokenFields;
      this.guardNotApplicableTokenFields = guardNotApplicableTokenFields;
      this.guardTokenInitial = guardTokenInitial;
      this.guardInputs = guardInputs;
      this.guardHints = guardHints;
      this.guardPrograms = guardPrograms;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ControlProjectIr guardIr;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public ControlProjectIr GuardIr
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardIr;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<ScalarBinding> guardBindings;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpList<ScalarBinding> GuardBindings
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardBindings;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<IrScalarField> guardProductFields;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpList<IrScalarField> GuardProductFields
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardProductFields;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, ScalarValue> guardStatics;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpMap<string, ScalarValue> GuardStatics
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardStatics;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, string> guardWorkAliases;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpMap<string, string> GuardWorkAliases
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardWorkAliases;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<string> guardDynamicTokenFields;

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpSet<string> GuardDynamicTokenFields
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardDynamicTokenFields;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpSet<string> guardNotApplicableTokenFields;

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpSet<string> GuardNotApplicableTokenFields
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardNotApplicableTokenFields;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, ScalarValue> guardTokenInitial;

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpMap<string, ScalarValue> GuardTokenInitial
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardTokenInitial;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<GuardInputRecord> guardInputs;

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpList<GuardInputRecord> GuardInputs
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardInputs;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, string> guardHints;

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public FSharpMap<string, string> GuardHints
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardHints;
      }
    }

    /// <summary>
    /// Each string key maps either to a built GuardProgram or to the TypedInputError met while
    /// building it, as an F# Result.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Dictionary<string, FSharpResult<GuardProgram, TypedInputError>> guardPrograms;

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public Dictionary<string, FSharpResult<GuardProgram, TypedInputError>> GuardPrograms
    {
      [DebuggerNonUserCode]
      get
      {
        return this.guardPrograms;
      }
    }

    /// <summary>
    /// Formats every field with %+A, so the output includes the nested IR, the collections and the
    /// whole dictionary, and can be long.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GuardEnvironment, string>, Unit, string, string, GuardEnvironment>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Same mix as GuardInputRecord's CombineHash, but each field is first hashed by F#'s generic
    /// hash with comp, which recurses into F# lists, maps and sets.
    /// </summary>
    private static int CombineHash<T>(int hash, T field, IEqualityComparer comp)
    {
      return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<T>(comp, field) + ((hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Hashes fields from guardPrograms back to guardIr. The dictionary hashes by its identity, so
    /// two equal-looking environments built around different dictionaries usually hash differently.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if ((object)this != null)
      {
        int hash = 0;
        hash = CombineHash(hash, this.guardPrograms, comp);
        hash = CombineHash(hash, this.guardHints, comp);
        hash = CombineHash(hash, this.guardInputs, comp);
        hash = CombineHash(hash, this.guardTokenInitial, comp);
        hash = CombineHash(hash, this.guardNotApplicableTokenFields, comp);
        hash = CombineHash(hash, this.guardDynamicTokenFields, comp);
        hash = CombineHash(hash, this.guardWorkAliases, comp);
        hash = CombineHash(hash, this.guardStatics, comp);
        hash = CombineHash(hash, this.guardProductFields, comp);
        hash = CombineHash(hash, this.guardBindings, comp);
        hash = CombineHash(hash, this.guardIr, comp);
        return hash;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Uses F#'s generic equality comparer so the plain hash matches the structural one.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// A null comparer selects F#'s equivalence-relation equality; otherwise comp is used on each
    /// field.
    /// </summary>
    private static bool FieldEquals<T>(T left, T right, IEqualityComparer comp)
    {
      if (comp == null)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<T>(left, right);
      }
      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<T>(comp, left, right);
    }

    /// <summary>
    /// Compares the fields after guardProductFields in declaration order and stops at the first
    /// difference. guardPrograms is compared last, and only matches when both environments hold the
    /// same dictionary instance.
    /// </summary>
    private bool RemainingFieldsEqual(GuardEnvironment other, IEqualityComparer comp)
    {
      return FieldEquals(this.guardStatics, other.guardStatics, comp)
        && FieldEquals(this.guardWorkAliases, other.guardWorkAliases, comp)
        && FieldEquals(this.guardDynamicTokenFields, other.guardDynamicTokenFields, comp)
        && FieldEquals(this.guardNotApplicableTokenFields, other.guardNotApplicableTokenFields, comp)
        && FieldEquals(this.guardTokenInitial, other.guardTokenInitial, comp)
        && FieldEquals(this.guardInputs, other.guardInputs, comp)
        && FieldEquals(this.guardHints, other.guardHints, comp)
        && FieldEquals(this.guardPrograms, other.guardPrograms, comp);
    }

    /// <summary>
    /// Compares the IR, bindings and product fields through their IStructuralEquatable
    /// implementations with comp, then the rest. Any mismatch returns false at once; a null
    /// argument is never equal.
    /// </summary>
    public bool Equals(GuardEnvironment obj, IEqualityComparer comp)
    {
      if ((object)this != null)
      {
        if ((object)obj != null)
        {
          ControlProjectIr guardIr = this.guardIr;
          ControlProjectIr guardIr2 = obj.guardIr;
          // The cast makes this call require ControlProjectIr to implement IStructuralEquatable.
          if (((IStructuralEquatable)guardIr).Equals(guardIr2, comp))
          {
            FSharpList<ScalarBinding> guardBindings = this.guardBindings;
            FSharpList<ScalarBinding> guardBindings2 = obj.guardBindings;
            if (((IStructuralEquatable)guardBindings).Equals(guardBindings2, comp))
            {
              FSharpList<IrScalarField> guardProductFields = this.guardProductFields;
              FSharpList<IrScalarField> guardProductFields2 = obj.guardProductFields;
              if (((IStructuralEquatable)guardProductFields).Equals(guardProductFields2, comp))
              {
                return this.RemainingFieldsEqual(obj, comp);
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
      else if (obj != null)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      GuardEnvironment self = this;
      return self.Equals(obj as GuardEnvironment, comp);
    }

    /// <summary>
    /// Uses the IR's own Equals, then checks the two lists and the remaining fields with the
    /// default equivalence-relation equality.
    /// </summary>
    public bool Equals(GuardEnvironment obj)
    {
      if ((object)this != null)
      {
        if ((object)obj != null)
        {
          if (this.guardIr.Equals(obj.guardIr))
          {
            return FieldEquals(this.guardBindings, obj.guardBindings, null)
              && FieldEquals(this.guardProductFields, obj.guardProductFields, null)
              && this.RemainingFieldsEqual(obj, null);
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
      else if (obj != null)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    /// <summary>
    /// The as-cast makes an argument of another type compare unequal rather than throw.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      return this.Equals(obj as GuardEnvironment);
    }
  }

  /// <summary>
  /// Pairs an epoch string with an optional bool. Ordering uses the epoch first (ordinal) and the
  /// value second.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class BooleanPulseSample : IEquatable<BooleanPulseSample>, IStructuralEquatable, IComparable<BooleanPulseSample>, IComparable, IStructuralComparable
  {
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BooleanPulseSample))]
    public BooleanPulseSample(string epoch, FSharpOption<bool> value)
    {
      this.epoch = epoch;
      this.value = value;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string epoch;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Epoch
    {
      [DebuggerNonUserCode]
      get
      {
        return this.epoch;
      }
    }

    /// <summary>
    /// None means no value for the epoch; it sorts before Some false, which sorts before Some true.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<bool> value;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpOption<bool> Value
    {
      [DebuggerNonUserCode]
      get
      {
        return this.value;
      }
    }

    /// <summary>
    /// Prints the epoch and the option with field names via %+A.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<BooleanPulseSample, string>, Unit, string, string, BooleanPulseSample>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by ordinal epoch, then by value. For example, ("a", Some true) sorts after ("a",
    /// None) and before ("b", None). A null argument sorts below this instance.
    /// </summary>
    public int CompareTo(BooleanPulseSample obj)
    {
      if ((object)this != null)
      {
        if ((object)obj != null)
        {
          int epochOrder;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          epochOrder = string.CompareOrdinal(this.epoch, obj.epoch);
          if (epochOrder < 0)
          {
            return epochOrder;
          }
          else
          {
            if (epochOrder > 0)
            {
              return epochOrder;
            }
            else
            {
              genericComparer = LanguagePrimitives.GenericComparer;
              // Reached only when the epochs tie, so value decides the order.
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(genericComparer, this.value, obj.value);
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else if (obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Throws InvalidCastException for an argument of another non-null type.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((BooleanPulseSample)obj);
    }

    /// <summary>
    /// Same ordering as the typed CompareTo, with the value compared through the supplied comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      BooleanPulseSample other = (BooleanPulseSample)obj;
      if ((object)this != null)
      {
        if ((BooleanPulseSample)obj != null)
        {
          int epochOrder = string.CompareOrdinal(this.epoch, other.epoch);
          if (epochOrder < 0)
          {
            return epochOrder;
          }
          else
          {
            if (epochOrder > 0)
            {
              return epochOrder;
            }
            else
            {
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, this.value, other.value);
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else if ((BooleanPulseSample)obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Hashes value first and then the epoch, with the same shift-and-add mix as the other types. A
    /// null epoch adds 0. For example, with a value hash of V, the first step gives -1640531527 +
    /// V.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if ((object)this != null)
      {
        int hash = 0;
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, this.value) + ((hash << 6) + (hash >> 2)));
        int seed = -1640531527;
        string str = this.Epoch;
        int epochHash;
        if ((object)str == null)
        {
          epochHash = 0;
        }
        else
        {
          epochHash = str.GetHashCode();
        }
        // Folds the epoch hash into the hash of the value, so swapping the two steps would change
        // the result.
        hash = seed + (epochHash + ((hash << 6) + (hash >> 2)));
        return hash;
      }
      else
      {
        return 0;
      }
    }

    public sealed override int GetHashCode()
    {
      return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equal only when the epochs match ordinally and comp treats the two options as equal; null is
    /// unequal to any instance.
    /// </summary>
    public bool Equals(BooleanPulseSample obj, IEqualityComparer comp)
    {
      if ((object)this != null)
      {
        if ((object)obj != null)
        {
          if (string.Equals(this.epoch, obj.epoch))
          {
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, this.value, obj.value);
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
      else if (obj != null)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      BooleanPulseSample self = this;
      return self.Equals(obj as BooleanPulseSample, comp);
    }

    /// <summary>
    /// Same checks as the comparer overload, using F#'s equivalence-relation equality for the
    /// option.
    /// </summary>
    public bool Equals(BooleanPulseSample obj)
    {
      if ((object)this != null)
      {
        if ((object)obj != null)
        {
          if (string.Equals(this.epoch, obj.epoch))
          {
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(this.value, obj.value);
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
      else if (obj != null)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    /// <summary>
    /// The as-cast makes an argument of another type return false; GetHashCode is overridden to
    /// agree with this.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      return this.Equals(obj as BooleanPulseSample);
    }
  }

}
