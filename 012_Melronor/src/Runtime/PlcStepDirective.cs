/*
 * Holds one immutable set of values for a step: a scan number, a mode name, stop, hold and origin
 * flags, four sets of step names, a virtual-I/O flag and three maps from names to ScalarValue.
 * Every field is set once by the constructor and read through a matching get-only property, so an
 * instance can be shared or used as a key without changing. Equality, hashing and ordering
 * implement the .NET and F# structural interfaces. Scan and a few scalar fields are checked
 * inline, and the remaining work is handed to PlantFeatures.PlcHelpers. ToString renders the whole
 * record through F# %+A formatting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime{
/// <summary>
/// The type is serializable and tagged as a record. The Field indexes 0 to 13 on the properties fix
/// the record's field order, and that order matches the constructor's parameter order.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class PlcStepDirective : global::System.IEquatable<PlcStepDirective>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PlcStepDirective>, global::System.IComparable, global::System.Collections.IStructuralComparable {
  /// <summary>
  /// The backing fields are readonly and hidden from the debugger view. Each one is exposed through
  /// exactly one public property below.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly int scanValue;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly string modeName;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly bool estopSwitchOn;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly bool estopLatchedOn;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly bool holdPermitGranted;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly bool atOriginFlag;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly global::Microsoft.FSharp.Collections.FSharpSet<string> startSteps;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly global::Microsoft.FSharp.Collections.FSharpSet<string> abortSteps;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly global::Microsoft.FSharp.Collections.FSharpSet<string> resetSteps;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly global::Microsoft.FSharp.Collections.FSharpSet<string> finishedWorkSteps;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly bool useModelVirtualIoFlag;

  /// <summary>
  /// Three maps from a name to a ScalarValue follow. A key appears at most once in each FSharpMap.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> observationMap;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> variableMap;

  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue> channelInputMap;

  /// <summary>
  /// The Field number is this value's position in the record's field sequence. F# reflection and
  /// structured printing read the fields in that order.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public int Scan {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.scanValue; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public string Mode {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.modeName; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public bool EstopSwitch {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.estopSwitchOn; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public bool EstopLatched {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.estopLatchedOn; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  public bool HoldPermit {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.holdPermitGranted; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
  public bool AtOrigin {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.atOriginFlag; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
  public FSharpSet<string> Starts {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.startSteps; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
  public FSharpSet<string> Aborts {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.abortSteps; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
  public FSharpSet<string> Resets {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.resetSteps; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
  public FSharpSet<string> FinishedWorks {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.finishedWorkSteps; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
  public bool UseModelVirtualIo {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.useModelVirtualIoFlag; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
  public FSharpMap<string, global::Melronor.Ir.ScalarValue> Observations {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.observationMap; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
  public FSharpMap<string, global::Melronor.Ir.ScalarValue> Variables {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.variableMap; }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
  public FSharpMap<string, global::Melronor.Ir.ScalarValue> ChannelInputs {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this.channelInputMap; }
  }

  /// <summary>
  /// DynamicDependency keeps every field and property of this type from being trimmed. This lets
  /// reflection-based formatting, such as the %+A in ToString, still find them.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Runtime.PlcStepDirective))]
  public PlcStepDirective(int scan, string mode, bool estopSwitch, bool estopLatched, bool holdPermit, bool atOrigin, FSharpSet<string> starts, FSharpSet<string> aborts, FSharpSet<string> resets, FSharpSet<string> finishedWorks, bool useModelVirtualIo, FSharpMap<string, global::Melronor.Ir.ScalarValue> observations, FSharpMap<string, global::Melronor.Ir.ScalarValue> variables, FSharpMap<string, global::Melronor.Ir.ScalarValue> channelInputs) {
    // Arguments are stored as given, with no validation or null checks. A null mode is accepted,
    // and two null modes count as equal in Equals because the static string.Equals treats null
    // equal to null.
    this.scanValue = scan;
    this.modeName = mode;
    this.estopSwitchOn = estopSwitch;
    this.estopLatchedOn = estopLatched;
    this.holdPermitGranted = holdPermit;
    this.atOriginFlag = atOrigin;
    this.startSteps = starts;
    this.abortSteps = aborts;
    this.resetSteps = resets;
    this.finishedWorkSteps = finishedWorks;
    this.useModelVirtualIoFlag = useModelVirtualIo;
    this.observationMap = observations;
    this.variableMap = variables;
    this.channelInputMap = channelInputs;
  }

  public override string ToString() {
    // The %+A format prints the record with its field names and values. The nested sets and maps
    // are rendered by F#'s own structured formatter.
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlcStepDirective, string>>(new PrintfFormat<FSharpFunc<PlcStepDirective, string>, Unit, string, string, PlcStepDirective>("%+A")).Invoke(this);
  }

  public int CompareTo(PlcStepDirective obj) {
    // Null sorts before any instance, so comparing a non-null directive with null yields 1.
    if ((object)obj == null) {
      return 1;
    }
    else {
      int num = 0;
      int num2 = this.scanValue;
      int num3 = obj.scanValue;
      // Scan is the first sort key. For example, Scan 3 against 7 gives -1 and 7 against 3 gives
      // 1, and only equal scans (num 0) go on to the helper.
      num = ((num2 > num3) ? 1 : ((num2 < num3) ? -1 : 0));
      if (num != 0) {
        return num;
      }
      // A tie on Scan is passed to PlcHelpers.CompareDirectiveOrdinal, which receives both
      // instances and the zero result reached so far.
      return global::PlantFeatures.PlcHelpers.CompareDirectiveOrdinal(this, obj, num, null);
    }
  }

  public int CompareTo(object obj) {
    // The cast throws InvalidCastException when obj is not a PlcStepDirective. A null obj casts to
    // null, and the typed overload then returns 1.
    return CompareTo((PlcStepDirective)obj);
  }

  public int CompareTo(object obj, IComparer comp) {
    // The same cast rule applies here. This overload compares no field itself, so the whole
    // result, Scan included, comes from CompareDirectiveOrdinalWith and the comparer passed in.
    PlcStepDirective plcStepDirective = (PlcStepDirective)obj;
    if (plcStepDirective == null) {
      return 1;
    }
    else {
      return global::PlantFeatures.PlcHelpers.CompareDirectiveOrdinalWith(comp, this, plcStepDirective, null);
    }
  }

  public int GetHashCode(IEqualityComparer comp) {
    // Hashing is delegated together with the caller's comparer. Instances that are equal under
    // Equals with the same comparer must produce the same hash for hashed collections to work.
    return global::PlantFeatures.PlcHelpers.HashStepDirective(comp, this, null);
  }

  public override int GetHashCode() {
    // The parameterless overload passes F#'s generic equality comparer. This way Dictionary and
    // HashSet keys take the same hashing path as the comparer overload.
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  public bool Equals(PlcStepDirective obj, IEqualityComparer comp) {
    // The cheap checks run first: Scan, then Mode by ordinal string.Equals, then the stop-switch,
    // latched-stop and hold-permit flags. Any mismatch returns false before the helper is called.
    if ((object)obj == null) {
      return false;
    }
    if (this.scanValue != obj.scanValue) {
      return false;
    }
    if (!string.Equals(this.modeName, obj.modeName)) {
      return false;
    }
    if (this.estopSwitchOn != obj.estopSwitchOn) {
      return false;
    }
    if (this.estopLatchedOn != obj.estopLatchedOn) {
      return false;
    }
    if (this.holdPermitGranted != obj.holdPermitGranted) {
      return false;
    }
    // EqualsStepDirective runs only when those five fields match, and it receives the supplied
    // comparer.
    return global::PlantFeatures.PlcHelpers.EqualsStepDirective(this, obj, comp, null);
  }

  public bool Equals(object obj, IEqualityComparer comp) {
    // The as operator yields null both for a null argument and for any other type. Either case
    // returns false instead of throwing.
    PlcStepDirective plcStepDirective = obj as PlcStepDirective;
    if (plcStepDirective == null) {
      return false;
    }
    else {
      return Equals(plcStepDirective, comp);
    }
  }

  /// <summary>
  /// This overload makes the same five inline checks as the comparer overload. Its final step calls
  /// EqualsStepDirectiveStructural instead, which takes no comparer.
  /// </summary>
  public bool Equals(PlcStepDirective obj) {
    if ((object)obj == null) {
      return false;
    }
    if (this.scanValue != obj.scanValue) {
      return false;
    }
    if (!string.Equals(this.modeName, obj.modeName)) {
      return false;
    }
    if (this.estopSwitchOn != obj.estopSwitchOn) {
      return false;
    }
    if (this.estopLatchedOn != obj.estopLatchedOn) {
      return false;
    }
    if (this.holdPermitGranted != obj.holdPermitGranted) {
      return false;
    }
    // Reaching this point means Scan, Mode and the three flags already match. Any further
    // difference must be found by the structural helper.
    return global::PlantFeatures.PlcHelpers.EqualsStepDirectiveStructural(this, obj, null);
  }

  public override bool Equals(object obj) {
    // Object-based callers such as non-generic collections land here. A null or non-directive
    // argument gives false, and any other argument goes to the typed Equals.
    PlcStepDirective plcStepDirective = obj as PlcStepDirective;
    if (plcStepDirective == null) {
      return false;
    }
    else {
      return Equals(plcStepDirective);
    }
  }
}
}
