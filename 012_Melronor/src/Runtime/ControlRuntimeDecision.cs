/*
 * Records one runtime decision as an immutable F# record. It holds an id, a scan number, owner and
 * stage identifiers, a kind name, an optional boolean result, a reason code, optional expression
 * text and a map of string values. The constructor sets each field once, and properties expose
 * them read-only. After the null checks on the instance, the comparison, hashing and equality
 * logic is handed to ComparisonHelpers, so changing which fields take part happens there and not
 * in this type.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using PlantFeatures;

namespace Melronor.Runtime
{
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class ControlRuntimeDecision : IEquatable<ControlRuntimeDecision>, IStructuralEquatable, IComparable<ControlRuntimeDecision>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string IdText;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int ScanNumber;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string OwnerIdentifier;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string StageIdentifier;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string KindName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<bool> ResultFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ReasonText;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> ExpressionOpt;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, string> ValueMap;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Id { [DebuggerNonUserCode] get { return this.IdText; } }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int Scan { [DebuggerNonUserCode] get { return this.ScanNumber; } }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string OwnerId { [DebuggerNonUserCode] get { return this.OwnerIdentifier; } }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string StageId { [DebuggerNonUserCode] get { return this.StageIdentifier; } }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Kind { [DebuggerNonUserCode] get { return this.KindName; } }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpOption<bool> Result { [DebuggerNonUserCode] get { return this.ResultFlag; } }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string ReasonCode { [DebuggerNonUserCode] get { return this.ReasonText; } }
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpOption<string> ExpressionText { [DebuggerNonUserCode] get { return this.ExpressionOpt; } }
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpMap<string, string> Values { [DebuggerNonUserCode] get { return this.ValueMap; } }

    [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ControlRuntimeDecision))]
    public ControlRuntimeDecision(string id, int scan, string ownerId, string stageId, string kind, FSharpOption<bool> result, string reasonCode, FSharpOption<string> expressionText, FSharpMap<string, string> values)
    {
      this.IdText = id;
      this.ScanNumber = scan;
      this.OwnerIdentifier = ownerId;
      this.StageIdentifier = stageId;
      this.KindName = kind;
      this.ResultFlag = result;
      this.ReasonText = reasonCode;
      this.ExpressionOpt = expressionText;
      this.ValueMap = values;
    }

    public override string ToString(){
      // Renders with F# structured "%+A" formatting, which prints each field name beside its
      // value.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ControlRuntimeDecision, string>>(new PrintfFormat<FSharpFunc<ControlRuntimeDecision, string>, Unit, string, string, ControlRuntimeDecision>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null obj gives 1, so non-null decisions sort after null. Two non-null decisions are
    /// ordered by CompareDecisionsOrdered.
    /// </summary>
    public int CompareTo(ControlRuntimeDecision obj){
      if (this == null) {
        return !(obj == null) ? -1 : 0;
      }
      else if (obj == null) {
        return 1;
      }
      else
        return ComparisonHelpers.CompareDecisionsOrdered(this, obj, null);
    }

    /// <summary>
    /// A null obj casts fine and reaches the typed overload. A non-null obj of another type throws
    /// InvalidCastException at the cast.
    /// </summary>
    public int CompareTo(object obj){
      return this.CompareTo((ControlRuntimeDecision) obj);
    }

    /// <summary>
    /// The cast runs first, so a non-null obj of another type throws here. The raw obj, its cast
    /// form and the caller's comparer all go to CompareDecisionsNullable.
    /// </summary>
    public int CompareTo(object obj, IComparer comp){
      ControlRuntimeDecision controlRuntimeDecision = (ControlRuntimeDecision) obj;
      if (this != null)
        return ComparisonHelpers.CompareDecisionsNullable(comp, this, obj, controlRuntimeDecision, null);
      if ((ControlRuntimeDecision) obj != null)
        return -1;
      return 0;
    }

    /// <summary>
    /// The hash comes from HashDecision with the caller's comparer. GetHashCode() below passes F#'s
    /// generic equality comparer, so both overloads agree for that comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp){
      if (this != null) {
        return ComparisonHelpers.HashDecision(comp, this, null);
      }
      return 0;
    }

    public override int GetHashCode(){
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// A null obj gives false. Otherwise DecisionsEqualWith compares the two decisions using the
    /// supplied comparer.
    /// </summary>
    public bool Equals(ControlRuntimeDecision obj, IEqualityComparer comp){
      if (this == null)
        return !(obj != null);
      else if (obj != null) {
        return ComparisonHelpers.DecisionsEqualWith(this, obj, comp, null);
      }
      else
        return false;
    }

    public bool Equals(object obj, IEqualityComparer comp){
      // A null or differently typed obj gives false instead of throwing.
      ControlRuntimeDecision runtimeDecision = obj as ControlRuntimeDecision;
      if (runtimeDecision != null)
        return this.Equals(runtimeDecision, comp);
      return false;
    }

    /// <summary>
    /// Equality without a supplied comparer is decided by DecisionsEqual.
    /// </summary>
    public bool Equals(ControlRuntimeDecision obj){
      if (this == null)
        return !(obj != null);
      else
        return ComparisonHelpers.DecisionsEqual(this, obj, null);
    }

    public override bool Equals(object obj){
      // A null or differently typed obj gives false instead of throwing.
      ControlRuntimeDecision runtimeDecision = obj as ControlRuntimeDecision;
      if (runtimeDecision != null)
        return this.Equals(runtimeDecision);
      return false;
    }
  }
}
