using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// The HMI binding plan of a project: the controller chosen, its active and passive APIs, units, buttons, lamps, manual rows and control bar, the forbidden targets and the checks raised while binding.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiBindingPlan : IEquatable<HmiBindingPlan>, IStructuralEquatable, IComparable<HmiBindingPlan>, IComparable, IStructuralComparable {
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string schema;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string project;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string sourceHash;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string controller;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly FSharpList<HmiApiBinding> apis;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly FSharpList<HmiPassiveApi> passiveApis;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly FSharpList<HmiUnit> units;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly FSharpList<HmiButton> buttons;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly FSharpList<HmiLamp> lamps;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly FSharpList<HmiManualRow> manualRows;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly FSharpList<HmiControlBarBinding> controlBar;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly FSharpList<string> forbidden;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly FSharpList<HmiPlanCheck> checks;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Schema => schema;

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string Project => project;

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public string SourceHash => sourceHash;

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public string Controller => controller;

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public FSharpList<HmiApiBinding> Apis => apis;

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public FSharpList<HmiPassiveApi> PassiveApis => passiveApis;

  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public FSharpList<HmiUnit> Units => units;

  [CompilationMapping(SourceConstructFlags.Field, 7)]
  public FSharpList<HmiButton> Buttons => buttons;

  [CompilationMapping(SourceConstructFlags.Field, 8)]
  public FSharpList<HmiLamp> Lamps => lamps;

  [CompilationMapping(SourceConstructFlags.Field, 9)]
  public FSharpList<HmiManualRow> ManualRows => manualRows;

  [CompilationMapping(SourceConstructFlags.Field, 10)]
  public FSharpList<HmiControlBarBinding> ControlBar => controlBar;

  [CompilationMapping(SourceConstructFlags.Field, 11)]
  public FSharpList<string> Forbidden => forbidden;

  [CompilationMapping(SourceConstructFlags.Field, 12)]
  public FSharpList<HmiPlanCheck> Checks => checks;

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
      | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HmiBindingPlan))]
  public HmiBindingPlan(string schema, string project, string sourceHash, string controller, FSharpList<HmiApiBinding> apis, FSharpList<HmiPassiveApi> passiveApis, FSharpList<HmiUnit> units, FSharpList<HmiButton> buttons, FSharpList<HmiLamp> lamps, FSharpList<HmiManualRow> manualRows, FSharpList<HmiControlBarBinding> controlBar, FSharpList<string> forbidden, FSharpList<HmiPlanCheck> checks) {
    this.schema = schema;
    this.project = project;
    this.sourceHash = sourceHash;
    this.controller = controller;
    this.apis = apis;
    this.passiveApis = passiveApis;
    this.units = units;
    this.buttons = buttons;
    this.lamps = lamps;
    this.manualRows = manualRows;
    this.controlBar = controlBar;
    this.forbidden = forbidden;
    this.checks = checks;
  }

  public override string ToString() =>
    ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<HmiBindingPlan, string>, Unit, string, string>("%+A")).Invoke(this);

  public int CompareTo(HmiBindingPlan obj) => CompareTo((object)obj, LanguagePrimitives.GenericComparer);

  public int CompareTo(object obj) => CompareTo((object)obj, LanguagePrimitives.GenericComparer);

  /// <summary>
  /// Field by field in declaration order; a non-null record sorts after null.
  /// </summary>
  public int CompareTo(object obj, IComparer comp) {
    var other = (HmiBindingPlan)obj;
    if (other == null) return 1;
    int c;
    c = string.CompareOrdinal(schema, other.schema);
    if (c != 0) return c;
    c = string.CompareOrdinal(project, other.project);
    if (c != 0) return c;
    c = string.CompareOrdinal(sourceHash, other.sourceHash);
    if (c != 0) return c;
    c = string.CompareOrdinal(controller, other.controller);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, apis, other.apis);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, passiveApis, other.passiveApis);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, units, other.units);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, buttons, other.buttons);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, lamps, other.lamps);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, manualRows, other.manualRows);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, controlBar, other.controlBar);
    if (c != 0) return c;
    c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, forbidden, other.forbidden);
    if (c != 0) return c;
    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, checks, other.checks);
  }

  public int GetHashCode(IEqualityComparer comp) {
    int h = 0;
    h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, checks) + ((h << 6) + (h >> 2)));
    h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, forbidden) + ((h << 6) + (h >> 2)));
    h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, controlBar) + ((h << 6) + (h >> 2)));
    h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, manualRows) + ((h << 6) + (h >> 2)));
    h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, lamps) + ((h << 6) + (h >> 2)));
    h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, buttons) + ((h << 6) + (h >> 2)));
    h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, units) + ((h << 6) + (h >> 2)));
    h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, passiveApis) + ((h << 6) + (h >> 2)));
    h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, apis) + ((h << 6) + (h >> 2)));
    h = -1640531527 + ((controller?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    h = -1640531527 + ((sourceHash?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    h = -1640531527 + ((project?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    h = -1640531527 + ((schema?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    return h;
  }

  public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

  public bool Equals(HmiBindingPlan obj, IEqualityComparer comp) => obj != null && string.Equals(schema, obj.schema) && string.Equals(project, obj.project) && string.Equals(sourceHash, obj.sourceHash) && string.Equals(controller, obj.controller) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, apis, obj.apis) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, passiveApis, obj.passiveApis) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, units, obj.units) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, buttons, obj.buttons) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, lamps, obj.lamps) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, manualRows, obj.manualRows) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, controlBar, obj.controlBar) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, forbidden, obj.forbidden) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, checks, obj.checks);

  public bool Equals(object obj, IEqualityComparer comp) => obj is HmiBindingPlan other && Equals(other, comp);

  public bool Equals(HmiBindingPlan obj) => obj != null && string.Equals(schema, obj.schema) && string.Equals(project, obj.project) && string.Equals(sourceHash, obj.sourceHash) && string.Equals(controller, obj.controller) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(apis, obj.apis) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(passiveApis, obj.passiveApis) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(units, obj.units) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(buttons, obj.buttons) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(lamps, obj.lamps) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(manualRows, obj.manualRows) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(controlBar, obj.controlBar) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(forbidden, obj.forbidden) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(checks, obj.checks);

  public sealed override bool Equals(object obj) => obj is HmiBindingPlan other && Equals(other);
}

/// <summary>
/// One finding raised while binding the HMI plan: its level ("error", "warning", ...), a code and a message.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiPlanCheck : IEquatable<HmiPlanCheck>, IStructuralEquatable, IComparable<HmiPlanCheck>, IComparable, IStructuralComparable {
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string level;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string code;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly string message;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Level => level;

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string Code => code;

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public string Message => message;

  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
      | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HmiPlanCheck))]
  public HmiPlanCheck(string level, string code, string message) {
    this.level = level;
    this.code = code;
    this.message = message;
  }

  public override string ToString() =>
    ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<HmiPlanCheck, string>, Unit, string, string>("%+A")).Invoke(this);

  public int CompareTo(HmiPlanCheck obj) => CompareTo((object)obj, LanguagePrimitives.GenericComparer);

  public int CompareTo(object obj) => CompareTo((object)obj, LanguagePrimitives.GenericComparer);

  /// <summary>
  /// Field by field in declaration order; a non-null record sorts after null.
  /// </summary>
  public int CompareTo(object obj, IComparer comp) {
    var other = (HmiPlanCheck)obj;
    if (other == null) return 1;
    int c;
    c = string.CompareOrdinal(level, other.level);
    if (c != 0) return c;
    c = string.CompareOrdinal(code, other.code);
    if (c != 0) return c;
    return string.CompareOrdinal(message, other.message);
  }

  public int GetHashCode(IEqualityComparer comp) {
    int h = 0;
    h = -1640531527 + ((message?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    h = -1640531527 + ((code?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    h = -1640531527 + ((level?.GetHashCode() ?? 0) + ((h << 6) + (h >> 2)));
    return h;
  }

  public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

  public bool Equals(HmiPlanCheck obj, IEqualityComparer comp) => obj != null && string.Equals(level, obj.level) && string.Equals(code, obj.code) && string.Equals(message, obj.message);

  public bool Equals(object obj, IEqualityComparer comp) => obj is HmiPlanCheck other && Equals(other, comp);

  public bool Equals(HmiPlanCheck obj) => obj != null && string.Equals(level, obj.level) && string.Equals(code, obj.code) && string.Equals(message, obj.message);

  public sealed override bool Equals(object obj) => obj is HmiPlanCheck other && Equals(other);
}
