/*
 * Defines three immutable record types for migration results: a per-rule hit with its count, a
 * whole report that carries a list of those hits alongside header, version, project and outcome
 * fields, and a guard edge binding of three strings. Each type sets every field once in its
 * constructor and exposes it through a read-only property. Equality, ordering and hashing are all
 * structural over the fields. Ordering compares strings ordinally, one field at a time in
 * declaration order, and stops at the first difference. A report therefore orders and hashes its
 * hits through the hits' own CompareTo, Equals and GetHashCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core
{
  /// <summary>
  /// One counted rule hit, compared and hashed by all four fields, so two hits with the same rule
  /// id but different counts are distinct values.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class MigrationRuleHit : IEquatable<MigrationRuleHit>, IStructuralEquatable, IComparable<MigrationRuleHit>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string ruleId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string category;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string description;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int count;

    /// <summary>
    /// The Field index gives each value's position in the record, 0 to 3 here; F# reflection and
    /// the "%+A" printer read fields in this order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string RuleId => ruleId;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Category => category;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Description => description;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public int Count => count;

    /// <summary>
    /// DynamicDependency tells the trimmer to keep every field and property of the type whenever
    /// this constructor is kept, so reflection-based printing and comparison still find them.
    /// </summary>
    [DynamicDependency(
      DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
      DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(MigrationRuleHit))]
    public MigrationRuleHit(string ruleId, string category, string description, int count)
    {
      this.ruleId = ruleId;
      this.category = category;
      this.description = description;
      this.count = count;
    }

    /// <summary>
    /// "%+A" formats the record structurally, listing each field name and value, so the text
    /// changes whenever a field is added or renamed.
    /// </summary>
    public override string ToString() =>
      ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MigrationRuleHit, string>>(
        new PrintfFormat<FSharpFunc<MigrationRuleHit, string>, Unit, string, string, MigrationRuleHit>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by RuleId, then Category, then Description, then Count, and returns at the first
    /// field that differs; a null argument sorts before this instance.
    /// </summary>
    public int CompareTo(MigrationRuleHit obj)
    {
      if (obj is null) return 1;

      // CompareOrdinal compares raw character codes, so the order ignores culture and case
      // folding, and a null string sorts before any non-null string.
      int result = string.CompareOrdinal(ruleId, obj.ruleId);
      if (result != 0) return result;

      result = string.CompareOrdinal(category, obj.category);
      if (result != 0) return result;

      result = string.CompareOrdinal(description, obj.description);
      if (result != 0) return result;

      // Returns -1, 0 or 1 without subtracting the counts, so extreme values cannot overflow; for
      // counts 3 and 5 this gives 0 - 1 = -1.
      return ((count > obj.count) ? 1 : 0) - ((count < obj.count) ? 1 : 0);
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is some other type, while a null obj reaches
    /// the typed overload and yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((MigrationRuleHit)obj);

    /// <summary>
    /// The comparer argument plays no part here, because every field is a string or an int, so the
    /// result matches CompareTo(MigrationRuleHit).
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      MigrationRuleHit other = (MigrationRuleHit)obj;
      if (other is null) return 1;

      int result = string.CompareOrdinal(ruleId, other.ruleId);
      if (result != 0) return result;

      result = string.CompareOrdinal(category, other.category);
      if (result != 0) return result;

      result = string.CompareOrdinal(description, other.description);
      if (result != 0) return result;

      return ((count > other.count) ? 1 : 0) - ((count < other.count) ? 1 : 0);
    }

    /// <summary>
    /// Folds the fields in reverse declaration order, so RuleId is mixed in last. Each step adds
    /// the field's hash and a shifted copy of the running value to a fixed constant; a null string
    /// contributes 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      // With hash still 0, both shifts give 0, so after this step hash is the constant plus Count;
      // a count of 5 leaves the constant plus 5.
      hash = (-1640531527 + (count + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((description is null) ? 0 : description.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((category is null) ? 0 : category.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((ruleId is null) ? 0 : ruleId.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      return hash;
    }

    /// <summary>
    /// Routes through the structural overload so that GetHashCode and Equals(object) agree for
    /// values that compare equal.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Uses ordinal string equality and integer equality, so it gives the same answer as
    /// Equals(MigrationRuleHit) whatever comparer is passed.
    /// </summary>
    public bool Equals(MigrationRuleHit obj, IEqualityComparer comp)
    {
      if (obj is null) return false;
      return string.Equals(ruleId, obj.ruleId)
        && string.Equals(category, obj.category)
        && string.Equals(description, obj.description)
        && count == obj.count;
    }

    /// <summary>
    /// Any other runtime type, or null, yields false rather than throwing, unlike the object
    /// overload of CompareTo.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      MigrationRuleHit other = obj as MigrationRuleHit;
      if (other is object) return Equals(other, comp);
      else return false;
    }

    public bool Equals(MigrationRuleHit obj)
    {
      if (obj is null) return false;
      return string.Equals(ruleId, obj.ruleId)
        && string.Equals(category, obj.category)
        && string.Equals(description, obj.description)
        && count == obj.count;
    }

    public sealed override bool Equals(object obj)
    {
      MigrationRuleHit other = obj as MigrationRuleHit;
      if (other is object) return Equals(other);
      else return false;
    }
  }

  /// <summary>
  /// Outcome of one migration run: the header and spec version it migrated from and to, the project
  /// it belongs to, the rules that fired, the migrated text and checks on the result.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class MigrationReport : IEquatable<MigrationReport>, IStructuralEquatable, IComparable<MigrationReport>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string specId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string fromLanguageHeader;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string toLanguageHeader;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string fromSpecVersion;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string toSpecVersion;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string projectName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string projectUid;

    /// <summary>
    /// An immutable F# list; both equality and ordering walk it element by element using each
    /// MigrationRuleHit's own members.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<MigrationRuleHit> appliedRules;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string migratedSource;

    /// <summary>
    /// Takes part in ordering through bool.CompareTo, under which false sorts before true.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly bool roundtripIdentical;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int uidPreservedCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string metaReboundStatus;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string SpecId => specId;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string FromLanguageHeader => fromLanguageHeader;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string ToLanguageHeader => toLanguageHeader;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string FromSpecVersion => fromSpecVersion;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string ToSpecVersion => toSpecVersion;

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string ProjectName => projectName;

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string ProjectUid => projectUid;

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpList<MigrationRuleHit> AppliedRules => appliedRules;

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string MigratedSource => migratedSource;

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public bool RoundtripIdentical => roundtripIdentical;

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public int UidPreservedCount => uidPreservedCount;

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public string MetaReboundStatus => metaReboundStatus;

    /// <summary>
    /// Stores all twelve values as given, with no validation; null strings and an empty list are
    /// kept and are handled as nulls or empties by the comparison and hash code.
    /// </summary>
    [DynamicDependency(
      DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
      DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(MigrationReport))]
    public MigrationReport(string specId, string fromLanguageHeader, string toLanguageHeader, string fromSpecVersion, string toSpecVersion, string projectName, string projectUid, FSharpList<MigrationRuleHit> appliedRules, string migratedSource, bool roundtripIdentical, int uidPreservedCount, string metaReboundStatus)
    {
      this.specId = specId;
      this.fromLanguageHeader = fromLanguageHeader;
      this.toLanguageHeader = toLanguageHeader;
      this.fromSpecVersion = fromSpecVersion;
      this.toSpecVersion = toSpecVersion;
      this.projectName = projectName;
      this.projectUid = projectUid;
      this.appliedRules = appliedRules;
      this.migratedSource = migratedSource;
      this.roundtripIdentical = roundtripIdentical;
      this.uidPreservedCount = uidPreservedCount;
      this.metaReboundStatus = metaReboundStatus;
    }

    public override string ToString() =>
      ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MigrationReport, string>>(
        new PrintfFormat<FSharpFunc<MigrationReport, string>, Unit, string, string, MigrationReport>("%+A")).Invoke(this);

    /// <summary>
    /// Continues the field-by-field ordering after the three leading string fields, in declaration
    /// order from FromSpecVersion to MetaReboundStatus. It is only reached when SpecId and both
    /// language headers are equal.
    /// </summary>
    private int CompareRemaining(MigrationReport other, IComparer comp)
    {
      int result = string.CompareOrdinal(fromSpecVersion, other.fromSpecVersion);
      if (result != 0) return result;

      result = string.CompareOrdinal(toSpecVersion, other.toSpecVersion);
      if (result != 0) return result;

      result = string.CompareOrdinal(projectName, other.projectName);
      if (result != 0) return result;

      result = string.CompareOrdinal(projectUid, other.projectUid);
      if (result != 0) return result;

      // Compares the two lists lexicographically through the given comparer; a list that is a
      // prefix of the other sorts first.
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, appliedRules, other.appliedRules);
      if (result != 0) return result;

      result = string.CompareOrdinal(migratedSource, other.migratedSource);
      if (result != 0) return result;

      result = roundtripIdentical.CompareTo(other.roundtripIdentical);
      if (result != 0) return result;

      // Same overflow-free sign computation as for the hit count: 10 against 7 gives 1 - 0 = 1.
      result = ((uidPreservedCount > other.uidPreservedCount) ? 1 : 0) - ((uidPreservedCount < other.uidPreservedCount) ? 1 : 0);
      if (result != 0) return result;

      return string.CompareOrdinal(metaReboundStatus, other.metaReboundStatus);
    }

    /// <summary>
    /// The typed overload passes the default generic comparer, so it sorts the applied rules the
    /// same way as the structural overload does when given that comparer.
    /// </summary>
    public int CompareTo(MigrationReport obj)
    {
      if (obj is null) return 1;

      int result = string.CompareOrdinal(specId, obj.specId);
      if (result != 0) return result;

      result = string.CompareOrdinal(fromLanguageHeader, obj.fromLanguageHeader);
      if (result != 0) return result;

      result = string.CompareOrdinal(toLanguageHeader, obj.toLanguageHeader);
      if (result != 0) return result;

      return CompareRemaining(obj, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// A null argument returns 1 through the typed overload, and a non-report argument throws
    /// InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((MigrationReport)obj);

    /// <summary>
    /// Differs from the typed overload only in handing the caller's comparer on to the
    /// applied-rules comparison.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      MigrationReport other = (MigrationReport)obj;
      if (other is null) return 1;

      int result = string.CompareOrdinal(specId, other.specId);
      if (result != 0) return result;

      result = string.CompareOrdinal(fromLanguageHeader, other.fromLanguageHeader);
      if (result != 0) return result;

      result = string.CompareOrdinal(toLanguageHeader, other.toLanguageHeader);
      if (result != 0) return result;

      return CompareRemaining(other, comp);
    }

    /// <summary>
    /// Mixes MetaReboundStatus first and SpecId last, the reverse of declaration order, using the
    /// same per-step formula as the hit type; a true RoundtripIdentical contributes 1 and false
    /// contributes 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = (-1640531527 + (((metaReboundStatus is null) ? 0 : metaReboundStatus.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (uidPreservedCount + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + ((roundtripIdentical ? 1 : 0) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((migratedSource is null) ? 0 : migratedSource.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      // Hashes the applied-rules list with the supplied comparer, which reaches each hit's
      // GetHashCode(IEqualityComparer); an empty list still adds its own hash value.
      hash = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, appliedRules) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((projectUid is null) ? 0 : projectUid.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((projectName is null) ? 0 : projectName.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((toSpecVersion is null) ? 0 : toSpecVersion.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((fromSpecVersion is null) ? 0 : fromSpecVersion.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((toLanguageHeader is null) ? 0 : toLanguageHeader.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((fromLanguageHeader is null) ? 0 : fromLanguageHeader.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((specId is null) ? 0 : specId.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      return hash;
    }

    /// <summary>
    /// Keeps the hash consistent with Equals by using the same structural path the generic equality
    /// comparer takes.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Tests the nine trailing fields with short-circuit evaluation, so a mismatch in an early
    /// string skips the list walk entirely. It is only called once the three leading strings
    /// already match.
    /// </summary>
    private bool EqualsRemaining(MigrationReport other, IEqualityComparer comp)
    {
      return string.Equals(fromSpecVersion, other.fromSpecVersion)
        && string.Equals(toSpecVersion, other.toSpecVersion)
        && string.Equals(projectName, other.projectName)
        && string.Equals(projectUid, other.projectUid)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, appliedRules, other.appliedRules)
        && string.Equals(migratedSource, other.migratedSource)
        && roundtripIdentical == other.roundtripIdentical
        && uidPreservedCount == other.uidPreservedCount
        && string.Equals(metaReboundStatus, other.metaReboundStatus);
    }

    /// <summary>
    /// The comparer is used only for the applied-rules list; every other field uses ordinal string
    /// equality or plain value equality.
    /// </summary>
    public bool Equals(MigrationReport obj, IEqualityComparer comp)
    {
      if (obj is null) return false;
      return string.Equals(specId, obj.specId)
        && string.Equals(fromLanguageHeader, obj.fromLanguageHeader)
        && string.Equals(toLanguageHeader, obj.toLanguageHeader)
        && EqualsRemaining(obj, comp);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      MigrationReport other = obj as MigrationReport;
      if (other is object) return Equals(other, comp);
      else return false;
    }

    /// <summary>
    /// Passes the ER equality comparer for the list check, so plain Equals and GetHashCode, which
    /// uses the generic comparer, agree for every hit, since hits hold no floating-point values.
    /// </summary>
    public bool Equals(MigrationReport obj)
    {
      if (obj is null) return false;
      return string.Equals(specId, obj.specId)
        && string.Equals(fromLanguageHeader, obj.fromLanguageHeader)
        && string.Equals(toLanguageHeader, obj.toLanguageHeader)
        && EqualsRemaining(obj, LanguagePrimitives.GenericEqualityERComparer);
    }

    public sealed override bool Equals(object obj)
    {
      MigrationReport other = obj as MigrationReport;
      if (other is object) return Equals(other);
      else return false;
    }
  }

  /// <summary>
  /// Binds a guard expression at a scope path to a pulse reference; equality, ordering and hashing
  /// use exactly these three strings.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class GuardEdgeBinding : IEquatable<GuardEdgeBinding>, IStructuralEquatable, IComparable<GuardEdgeBinding>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string scopePath;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string expression;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string pulseReference;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string ScopePath => scopePath;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Expression => expression;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string PulseReference => pulseReference;

    [DynamicDependency(
      DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
      DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(GuardEdgeBinding))]
    public GuardEdgeBinding(string scopePath, string expression, string pulseReference)
    {
      this.scopePath = scopePath;
      this.expression = expression;
      this.pulseReference = pulseReference;
    }

    public override string ToString() =>
      ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GuardEdgeBinding, string>>(
        new PrintfFormat<FSharpFunc<GuardEdgeBinding, string>, Unit, string, string, GuardEdgeBinding>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by ScopePath, then Expression, then PulseReference, using ordinal comparison, and a
    /// null argument sorts before this instance.
    /// </summary>
    public int CompareTo(GuardEdgeBinding obj)
    {
      if (obj is null) return 1;

      int result = string.CompareOrdinal(scopePath, obj.scopePath);
      if (result != 0) return result;

      result = string.CompareOrdinal(expression, obj.expression);
      if (result != 0) return result;

      return string.CompareOrdinal(pulseReference, obj.pulseReference);
    }

    public int CompareTo(object obj) => CompareTo((GuardEdgeBinding)obj);

    /// <summary>
    /// The comparer argument is not consulted, since all three fields are strings compared
    /// ordinally.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      GuardEdgeBinding other = (GuardEdgeBinding)obj;
      if (other is null) return 1;

      int result = string.CompareOrdinal(scopePath, other.scopePath);
      if (result != 0) return result;

      result = string.CompareOrdinal(expression, other.expression);
      if (result != 0) return result;

      return string.CompareOrdinal(pulseReference, other.pulseReference);
    }

    /// <summary>
    /// Folds PulseReference, then Expression, then ScopePath, so swapping the values of two fields
    /// normally changes the hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = (-1640531527 + (((pulseReference is null) ? 0 : pulseReference.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((expression is null) ? 0 : expression.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      hash = (-1640531527 + (((scopePath is null) ? 0 : scopePath.GetHashCode()) + (((hash << 6) + (hash >> 2)))));
      return hash;
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Null or mismatched fields give false; two nulls in the same field count as equal under
    /// string.Equals.
    /// </summary>
    public bool Equals(GuardEdgeBinding obj, IEqualityComparer comp)
    {
      if (obj is null) return false;
      return string.Equals(scopePath, obj.scopePath)
        && string.Equals(expression, obj.expression)
        && string.Equals(pulseReference, obj.pulseReference);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      GuardEdgeBinding other = obj as GuardEdgeBinding;
      if (other is object) return Equals(other, comp);
      else return false;
    }

    public bool Equals(GuardEdgeBinding obj)
    {
      if (obj is null) return false;
      return string.Equals(scopePath, obj.scopePath)
        && string.Equals(expression, obj.expression)
        && string.Equals(pulseReference, obj.pulseReference);
    }

    /// <summary>
    /// Returns false for null or any other type, and otherwise defers to the typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      GuardEdgeBinding other = obj as GuardEdgeBinding;
      if (other is object) return Equals(other);
      else return false;
    }
  }
}
