/*
 * Holds one advisory as twelve values: five required strings, six optional strings and a closing
 * message. It adds F#-style structural equality, hashing, ordering and printing. The constructor
 * sets every value and the properties only read them back. Ordering and equality walk the fields
 * from code to message, while the hash folds them in reverse, from message back to code. The
 * overloads that take an IComparer or IEqualityComparer let an outer F# structural operation pass
 * its own comparer down to the optional fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

#pragma warning disable CS8981

namespace Melronor.Ir {
  /// <summary>
  /// The indices 0 to 11 in the CompilationMapping attributes follow the constructor's parameter
  /// order, which is how F# reflection recovers the record's field order.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class CommissioningAdvisory : IEquatable<CommissioningAdvisory>, IStructuralEquatable, IComparable<CommissioningAdvisory>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string code;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string severity;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string category;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string target;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string scope;

    /// <summary>
    /// The six optional values are FSharpOption, whose None is null at runtime, so the null checks
    /// in the hash below are the None case.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> workA;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> workB;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> sensorInputAddress;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> actuatorOutputAddress;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> previousSourceSha256;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> currentSourceSha256;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string message;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Code {
      [DebuggerNonUserCode]
      get {
        return this.code;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Severity {
      [DebuggerNonUserCode]
      get {
        return this.severity;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Category {
      [DebuggerNonUserCode]
      get {
        return this.category;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Target {
      [DebuggerNonUserCode]
      get {
        return this.target;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Scope {
      [DebuggerNonUserCode]
      get {
        return this.scope;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpOption<string> WorkA {
      [DebuggerNonUserCode]
      get {
        return this.workA;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpOption<string> WorkB {
      [DebuggerNonUserCode]
      get {
        return this.workB;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpOption<string> SensorInputAddress {
      [DebuggerNonUserCode]
      get {
        return this.sensorInputAddress;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpOption<string> ActuatorOutputAddress {
      [DebuggerNonUserCode]
      get {
        return this.actuatorOutputAddress;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public FSharpOption<string> PreviousSourceSha256 {
      [DebuggerNonUserCode]
      get {
        return this.previousSourceSha256;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public FSharpOption<string> CurrentSourceSha256 {
      [DebuggerNonUserCode]
      get {
        return this.currentSourceSha256;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public string Message {
      [DebuggerNonUserCode]
      get {
        return this.message;
      }
    }
    /// <summary>
    /// Stores each argument as given, with no validation; null strings are accepted and handled
    /// later by CompareOrdinal, string.Equals and the hash's null checks. DynamicDependency keeps
    /// the fields and properties from being trimmed away, since the "%+A" printer reaches them
    /// through reflection.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CommissioningAdvisory))]
    public CommissioningAdvisory(string code, string severity, string category, string target, string scope, FSharpOption<string> workA, FSharpOption<string> workB, FSharpOption<string> sensorInputAddress, FSharpOption<string> actuatorOutputAddress, FSharpOption<string> previousSourceSha256, FSharpOption<string> currentSourceSha256, string message) {
      this.code = code;
      this.severity = severity;
      this.category = category;
      this.target = target;
      this.scope = scope;
      this.workA = workA;
      this.workB = workB;
      this.sensorInputAddress = sensorInputAddress;
      this.actuatorOutputAddress = actuatorOutputAddress;
      this.previousSourceSha256 = previousSourceSha256;
      this.currentSourceSha256 = currentSourceSha256;
      this.message = message;
    }

    /// <summary>
    /// "%+A" prints the record structurally with each field name and value, read through F#
    /// reflection over the mapped fields.
    /// </summary>
    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CommissioningAdvisory, string>>((PrintfFormat<FSharpFunc<CommissioningAdvisory, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<CommissioningAdvisory, string>, Unit, string, string, CommissioningAdvisory>("%+A"))
        .Invoke(this);
    }

    /// <summary>
    /// Orders lexicographically: the first field that differs decides, so two advisories with equal
    /// codes fall back to severity, then category, and so on down to message. The leading five
    /// strings and the message use ordinal char-code comparison, not culture rules, so "B" sorts
    /// before "a". The optional fields use F#'s generic comparer. A null argument sorts first, so
    /// x.CompareTo(null) returns 1.
    /// </summary>
    public int CompareTo(CommissioningAdvisory obj) {
      if (this == null)
        return obj == null ? 0 : -1;
      if (obj == null)
        return 1;
      int num = 0;
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      {
        // CompareOrdinal treats null as less than any string, so a null code sorts before every
        // non-null code.
        num = string.CompareOrdinal(this.code, obj.code);
        if (num < 0)
          return num;
        if (num > 0)
          return num;
      }
      genericComparer = LanguagePrimitives.GenericComparer;
      {
        num = string.CompareOrdinal(this.severity, obj.severity);
        if (num < 0)
          return num;
        if (num > 0)
          return num;
      }
      genericComparer = LanguagePrimitives.GenericComparer;
      {
        num = string.CompareOrdinal(this.category, obj.category);
        if (num < 0)
          return num;
        if (num > 0)
          return num;
      }
      num = string.CompareOrdinal(this.target, obj.target);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this.scope, obj.scope);
      if (num != 0)
        return num;
      // Options go through F#'s generic comparison, where None (null) sorts before any Some and
      // two Some values compare by their contents.
      num = genericComparer.Compare(this.workA, obj.workA);
      if (num != 0)
        return num;
      num = genericComparer.Compare(this.workB, obj.workB);
      if (num != 0)
        return num;
      num = genericComparer.Compare(this.sensorInputAddress, obj.sensorInputAddress);
      if (num != 0)
        return num;
      num = genericComparer.Compare(this.actuatorOutputAddress, obj.actuatorOutputAddress);
      if (num != 0)
        return num;
      num = genericComparer.Compare(this.previousSourceSha256, obj.previousSourceSha256);
      if (num != 0)
        return num;
      num = genericComparer.Compare(this.currentSourceSha256, obj.currentSourceSha256);
      if (num != 0)
        return num;
      return string.CompareOrdinal(this.message, obj.message);
    }

    /// <summary>
    /// Casts before delegating, so an argument of another type raises InvalidCastException, while
    /// null reaches the typed overload and yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((CommissioningAdvisory)obj);
    }

    /// <summary>
    /// Uses the same field order as the typed overload, but the optional fields use the comparer
    /// passed in, so an outer structural comparison applies its own rules there; the strings stay
    /// ordinal whatever comp is.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      CommissioningAdvisory item = (CommissioningAdvisory)obj;
      if (this == null)
        return (CommissioningAdvisory)obj == null ? 0 : -1;
      if ((CommissioningAdvisory)obj == null)
        return 1;
      int num = string.CompareOrdinal(this.code, item.code);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      int num2 = string.CompareOrdinal(this.severity, item.severity);
      if (num2 < 0)
        return num2;
      if (num2 > 0)
        return num2;
      int num3 = string.CompareOrdinal(this.category, item.category);
      if (num3 != 0)
        return num3;
      num = string.CompareOrdinal(this.target, item.target);
      if (num != 0)
        return num;
      num = string.CompareOrdinal(this.scope, item.scope);
      if (num != 0)
        return num;
      num = comp.Compare(this.workA, item.workA);
      if (num != 0)
        return num;
      num = comp.Compare(this.workB, item.workB);
      if (num != 0)
        return num;
      num = comp.Compare(this.sensorInputAddress, item.sensorInputAddress);
      if (num != 0)
        return num;
      num = comp.Compare(this.actuatorOutputAddress, item.actuatorOutputAddress);
      if (num != 0)
        return num;
      num = comp.Compare(this.previousSourceSha256, item.previousSourceSha256);
      if (num != 0)
        return num;
      num = comp.Compare(this.currentSourceSha256, item.currentSourceSha256);
      if (num != 0)
        return num;
      return string.CompareOrdinal(this.message, item.message);
    }

    /// <summary>
    /// Folds the fields from message back to code into one int: each step adds the constant, the
    /// field's hash, and the running value shifted left 6 plus shifted right 2. Example: with num
    /// at 0, the message step gives -1640531527 + h(message); the next step adds -1640531527,
    /// h(currentSourceSha256) and that result's two shifts. Null strings and None options add 0.
    /// Strings use their own hash, while options use comp.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (this == null)
        return 0;
      int num = 0;
      num = -1640531527 + ((this.message == null ? 0 : this.message.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.currentSourceSha256 == null ? 0 : ((IStructuralEquatable)this.currentSourceSha256).GetHashCode(comp)) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.previousSourceSha256 == null ? 0 : ((IStructuralEquatable)this.previousSourceSha256).GetHashCode(comp)) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.actuatorOutputAddress == null ? 0 : ((IStructuralEquatable)this.actuatorOutputAddress).GetHashCode(comp)) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.sensorInputAddress == null ? 0 : ((IStructuralEquatable)this.sensorInputAddress).GetHashCode(comp)) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.workB == null ? 0 : ((IStructuralEquatable)this.workB).GetHashCode(comp)) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.workA == null ? 0 : ((IStructuralEquatable)this.workA).GetHashCode(comp)) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.scope == null ? 0 : this.scope.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.target == null ? 0 : this.target.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.category == null ? 0 : this.category.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.severity == null ? 0 : this.severity.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.code == null ? 0 : this.code.GetHashCode()) + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Hashes with F#'s generic equality comparer, the default for structural hashing of the
    /// optional fields.
    /// </summary>
    public sealed override int GetHashCode() {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares field by field in declaration order and stops at the first mismatch; strings
    /// compare ordinally and case-sensitively, options through comp.
    /// </summary>
    public bool Equals(CommissioningAdvisory obj, IEqualityComparer comp) {
      if (this == null)
        return obj == null;
      if (obj == null)
        return false;
      return string.Equals(this.code, obj.code) && string.Equals(this.severity, obj.severity) && string.Equals(this.category, obj.category)
        && string.Equals(this.target, obj.target) && string.Equals(this.scope, obj.scope)
        && comp.Equals(this.workA, obj.workA) && comp.Equals(this.workB, obj.workB)
        && comp.Equals(this.sensorInputAddress, obj.sensorInputAddress) && comp.Equals(this.actuatorOutputAddress, obj.actuatorOutputAddress)
        && comp.Equals(this.previousSourceSha256, obj.previousSourceSha256) && comp.Equals(this.currentSourceSha256, obj.currentSourceSha256)
        && string.Equals(this.message, obj.message);
    }

    /// <summary>
    /// Returns false for null or any other type rather than throwing, unlike CompareTo(object).
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      CommissioningAdvisory commissioningAdvisory = this;
      CommissioningAdvisory commissioningAdvisory2 = obj as CommissioningAdvisory;
      if (commissioningAdvisory2 is not null)
        return commissioningAdvisory.Equals(commissioningAdvisory2, comp);
      return false;
    }

    /// <summary>
    /// Makes the same checks as the comparer overload, but options use their own Equals via
    /// object.Equals, which also counts two None (null) values as equal.
    /// </summary>
    public bool Equals(CommissioningAdvisory obj) {
      if (this == null)
        return obj == null;
      if (obj == null)
        return false;
      return string.Equals(this.code, obj.code) && string.Equals(this.severity, obj.severity) && string.Equals(this.category, obj.category)
        && string.Equals(this.target, obj.target) && string.Equals(this.scope, obj.scope)
        && object.Equals(this.workA, obj.workA) && object.Equals(this.workB, obj.workB)
        && object.Equals(this.sensorInputAddress, obj.sensorInputAddress) && object.Equals(this.actuatorOutputAddress, obj.actuatorOutputAddress)
        && object.Equals(this.previousSourceSha256, obj.previousSourceSha256) && object.Equals(this.currentSourceSha256, obj.currentSourceSha256)
        && string.Equals(this.message, obj.message);
    }

    /// <summary>
    /// The "as" test makes null or a different type give false.
    /// </summary>
    public sealed override bool Equals(object obj) {
      CommissioningAdvisory commissioningAdvisory = obj as CommissioningAdvisory;
      if (commissioningAdvisory is not null)
        return this.Equals(commissioningAdvisory);
      return false;
    }
  }
}
