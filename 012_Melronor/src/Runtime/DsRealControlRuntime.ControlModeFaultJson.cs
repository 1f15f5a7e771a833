/*
 * Describes a session's control and clock modes as closed sets of tag-numbered cases, and turns a
 * SessionFaultEvent into a readable message, a flat JSON record and a first-divergence JSON
 * object. Each mode case is one shared instance, so equality, ordering and hashing all come down
 * to comparing the integer tag. BuildFirstDivergence calls FormatFaultMessage for its terminal
 * line, then passes the event's fields to XilsDivergenceSourceMap. It takes the mapped path when
 * the event carries detailOpt and the unmappable path otherwise. BuildFaultJson works on its own
 * and takes the cleared flag from its caller.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Pipes;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Channels;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class DsRealControlRuntime {
  /// <summary>
  /// There are three cases, each held as one static instance created once: RealObserve is tag 0,
  /// RealShadow tag 1 and RealControl tag 2. Tag order is also sort order, so RealObserve sorts
  /// before RealShadow, which sorts before RealControl.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed class RealControlMode : IEquatable<RealControlMode>, IStructuralEquatable, IComparable<RealControlMode>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RealControlMode _unique_RealObserve = new RealControlMode(0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RealControlMode _unique_RealShadow = new RealControlMode(1);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RealControlMode _unique_RealControl = new RealControlMode(2);

    /// <summary>
    /// The constructor is internal, so outside code can only reach cases through the static
    /// properties and always gets the shared instances. The DynamicDependency attribute keeps this
    /// type's fields, properties and nested types from being trimmed while the constructor is kept.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RealControlMode))]
    [DebuggerNonUserCode]
    internal RealControlMode(int _tag) {
      this._tag = _tag;
    }

    /// <summary>
    /// This returns the cached instance rather than a new object, so two reads of the same case are
    /// also reference-equal.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RealControlMode RealObserve {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      get {
        return _unique_RealObserve;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRealObserve {
      [DebuggerNonUserCode]
      get {
        return Tag == 0;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RealControlMode RealShadow {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      get {
        return _unique_RealShadow;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRealShadow {
      [DebuggerNonUserCode]
      get {
        return Tag == 1;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RealControlMode RealControl {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      get {
        return _unique_RealControl;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRealControl {
      [DebuggerNonUserCode]
      get {
        return Tag == 2;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag {
      [DebuggerNonUserCode]
      get {
        return _tag;
      }
    }

    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() {
      // Builds the debugger display text with the F# structured %A formatter, which prints the
      // case name.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RealControlMode, string>>(new PrintfFormat<FSharpFunc<RealControlMode, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RealControlMode, string>>(new PrintfFormat<FSharpFunc<RealControlMode, string>, Unit, string, string, RealControlMode>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Null sorts before any instance. Otherwise the result is the tag difference: comparing
    /// RealControl (2) with RealObserve (0) gives 2, a positive value meaning this instance sorts
    /// later.
    /// </summary>
    public int CompareTo(RealControlMode obj) {
      if (this == null) {
        if (obj == null) {
          return 0;
        }
        return -1;
      }
      if (obj == null) {
        return 1;
      }
      int num = _tag;
      int num2 = obj._tag;
      if (num == num2) {
        return 0;
      }
      return num - num2;
    }

    /// <summary>
    /// Casts the argument, so an object of another type throws InvalidCastException, while a null
    /// argument reaches the null branch and yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return CompareTo((RealControlMode)obj);
    }

    /// <summary>
    /// The comparer argument is never consulted, so the result matches the typed CompareTo.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      RealControlMode realControlMode = (RealControlMode)obj;
      if (this == null) {
        if ((RealControlMode)obj == null) {
          return 0;
        }
        return -1;
      }
      if ((RealControlMode)obj == null) {
        return 1;
      }
      int tag = _tag;
      int tag2 = realControlMode._tag;
      if (tag == tag2) {
        return 0;
      }
      return tag - tag2;
    }

    /// <summary>
    /// The hash is the tag itself, so the three cases hash to 0, 1 and 2, and equal cases always
    /// hash alike.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (this == null) {
        return 0;
      }
      return _tag;
    }

    /// <summary>
    /// Routes through the structural overload with the F# generic equality comparer. That overload
    /// ignores the comparer, so the result is again the tag.
    /// </summary>
    public sealed override int GetHashCode() {
      return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two instances are equal exactly when their tags match; the comparer plays no part.
    /// </summary>
    public bool Equals(RealControlMode obj, IEqualityComparer comp) {
      if (this == null) {
        return obj == null;
      }
      if (obj == null) {
        return false;
      }
      int num = _tag;
      int num2 = obj._tag;
      return num == num2;
    }

    /// <summary>
    /// Any argument that is not a RealControlMode, null included, gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      if (obj is RealControlMode realControlMode) {
        return Equals(realControlMode, comp);
      }
      return false;
    }

    public bool Equals(RealControlMode obj) {
      if (this == null) {
        return obj == null;
      }
      if (obj == null) {
        return false;
      }
      int num = _tag;
      int num2 = obj._tag;
      return num == num2;
    }

    public sealed override bool Equals(object obj) {
      if (obj is RealControlMode obj2) {
        return Equals(obj2);
      }
      return false;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed partial class RealClockMode : IEquatable<RealClockMode>, IStructuralEquatable, IComparable<RealClockMode>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// ClockPeriodicBackground is tag 0 and ClockManualStep is tag 1, each a single shared instance
    /// like the RealControlMode cases.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RealClockMode _unique_ClockPeriodicBackground = new RealClockMode(0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RealClockMode _unique_ClockManualStep = new RealClockMode(1);

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RealClockMode))]
    [DebuggerNonUserCode]
    internal RealClockMode(int _tag) {
      this._tag = _tag;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RealClockMode ClockPeriodicBackground {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      get {
        return _unique_ClockPeriodicBackground;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsClockPeriodicBackground {
      [DebuggerNonUserCode]
      get {
        return Tag == 0;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static RealClockMode ClockManualStep {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      get {
        return _unique_ClockManualStep;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsClockManualStep {
      [DebuggerNonUserCode]
      get {
        return Tag == 1;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag {
      [DebuggerNonUserCode]
      get {
        return _tag;
      }
    }

    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RealClockMode, string>>(new PrintfFormat<FSharpFunc<RealClockMode, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RealClockMode, string>>(new PrintfFormat<FSharpFunc<RealClockMode, string>, Unit, string, string, RealClockMode>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Uses the same ordering rule as RealControlMode: null first, then by tag. Comparing
    /// ClockManualStep with ClockPeriodicBackground returns 1, so the background case sorts first.
    /// </summary>
    public int CompareTo(RealClockMode obj) {
      if (this == null) {
        if (obj == null) {
          return 0;
        }
        return -1;
      }
      if (obj == null) {
        return 1;
      }
      int num = _tag;
      int num2 = obj._tag;
      if (num == num2) {
        return 0;
      }
      return num - num2;
    }

    public int CompareTo(object obj) {
      return CompareTo((RealClockMode)obj);
    }
  }

  /// <summary>
  /// Builds the one-line fault text. The sysState shown is retryCountOpt, falling back to
  /// stopSysStateOpt and then to -1. For example, retryCountOpt = Some 3 with stopSysStateOpt =
  /// Some 5 shows sysState=3.
  /// </summary>
  internal static string FormatFaultMessage(FSharpOption<int> stopSysStateOpt, SessionFaultEvent fe) {
    int num = Operators.DefaultArg(fe.retryCountOpt, Operators.DefaultArg(stopSysStateOpt, -1));
    string arg;
    // The stop state is appended only when it is present and differs from the shown value. With
    // Some 3 and Some 5 the suffix is ", stopSysState=5". With retryCountOpt None and
    // stopSysStateOpt Some 5, the shown value is already 5, so no suffix is added. With both None
    // the text reads sysState=-1 with no suffix.
    if (stopSysStateOpt != null) {
      FSharpOption<int> fSharpOption = stopSysStateOpt;
      int value = fSharpOption.Value;
      if (value != num) {
        arg = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(", stopSysState=%d")).Invoke(value);
      }
      else {
        arg = "";
      }
    }
    else {
      arg = "";
    }
    string arg2 = arg;
    FSharpOption<string> workId = fe.detailOpt;
    // When detailOpt is present, the text gains a leading "faultCode: detail" pair, such as "K: W1
    // at scan 42 (faultCode=7, sysState=3)". The arguments go in format order: faultCode, detail,
    // occurredAtTicks, faultCode2, shown state, suffix.
    if (workId != null) {
      FSharpOption<string> fSharpOption = workId;
      string value2 = fSharpOption.Value;
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> arg3 = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<string, string, long, int, int, string>>("%s: %s at scan %d (faultCode=%d, sysState=%d%s)"));
      string arg4 = fe.faultCode;
      string arg5 = value2;
      long scanSeq = fe.occurredAtTicks;
      int faultCode = fe.faultCode2;
      int num2 = num;
      string arg6 = arg2;
      return FSharpFunc<string, string>.InvokeFast<long, int, int, FSharpFunc<string, string>>(arg3, arg4, arg5, scanSeq, faultCode, num2).Invoke(arg6);
    }
    // Without detailOpt, the same text is produced minus the leading detail, with all five curried
    // arguments applied in one call.
    FSharpFunc<string, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> arg7 = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, long, int, int, string>>("%s at scan %d (faultCode=%d, sysState=%d%s)"));
    string arg8 = fe.faultCode;
    long scanSeq2 = fe.occurredAtTicks;
    int faultCode2 = fe.faultCode2;
    int num3 = num;
    string arg9 = arg2;
    return FSharpFunc<string, long>.InvokeFast<int, int, string, string>(arg7, arg8, scanSeq2, faultCode2, num3, arg9);
  }

  /// <summary>
  /// Writes one flat object with a fixed set of keys. An absent option still writes its key with a
  /// JSON null, so every record carries every key. The keys differ from the field names they read:
  /// occurredAtTicks goes under scanSeq, faultCode under faultKind, faultCode2 under faultCode,
  /// detailOpt under workId, correlationIdOpt under workName and retryCountOpt under sysState.
  /// </summary>
  internal static JsonObject BuildFaultJson(SessionFaultEvent fe, bool clearedBeforeStop) {
    JsonObject jsonObject = new JsonObject();
    jsonObject["scanSeq"] = JsonSerializer.SerializeToNode(fe.occurredAtTicks);
    // clearedAtTicks is written as an invariant-culture string, not a number. This keeps the full
    // 64-bit value exact for JSON readers that parse numbers as doubles.
    jsonObject["logicalTimeNs"] = JsonSerializer.SerializeToNode(fe.clearedAtTicks.ToString(CultureInfo.InvariantCulture));
    jsonObject["faultKind"] = JsonSerializer.SerializeToNode(fe.faultCode);
    jsonObject["faultCode"] = JsonSerializer.SerializeToNode(fe.faultCode2);
    JsonObject jsonObject2 = jsonObject;
    string? propertyName = "workId";
    JsonNode? jsonNode;
    if (fe.detailOpt != null) {
      FSharpOption<string> fSharpOption = fe.detailOpt;
      jsonNode = JsonSerializer.SerializeToNode(fSharpOption.Value);
    } else {
      jsonNode = null;
    }

    jsonObject2[propertyName] = jsonNode;
    JsonObject jsonObject3 = jsonObject;
    string? propertyName2 = "qualifiedWorkId";
    JsonNode? jsonNode2;
    if (fe.qualifiedWorkIdOpt != null) {
      FSharpOption<string> fSharpOption = fe.qualifiedWorkIdOpt;
      jsonNode2 = JsonSerializer.SerializeToNode(fSharpOption.Value);
    } else {
      jsonNode2 = null;
    }

    jsonObject3[propertyName2] = jsonNode2;
    JsonObject jsonObject4 = jsonObject;
    string? propertyName3 = "workName";
    JsonNode? jsonNode3;
    if (fe.correlationIdOpt != null) {
      FSharpOption<string> fSharpOption = fe.correlationIdOpt;
      jsonNode3 = JsonSerializer.SerializeToNode(fSharpOption.Value);
    } else {
      jsonNode3 = null;
    }

    jsonObject4[propertyName3] = jsonNode3;
    // channelOrSlot is copied straight across, with no option unwrapping, unlike the neighbouring
    // fields.
    jsonObject["channelOrSlot"] = JsonSerializer.SerializeToNode(fe.channelOrSlot);
    JsonObject jsonObject5 = jsonObject;
    string? propertyName4 = "sysState";
    JsonNode? jsonNode4;
    if (fe.retryCountOpt != null) {
      FSharpOption<int> fSharpOption = fe.retryCountOpt;
      jsonNode4 = JsonSerializer.SerializeToNode(fSharpOption.Value);
    } else {
      jsonNode4 = null;
    }

    jsonObject5[propertyName4] = jsonNode4;
    // clearedBeforeStop comes from the caller, not from the event, so the same event can be
    // recorded with either value.
    jsonObject["clearedBeforeStop"] = JsonSerializer.SerializeToNode(clearedBeforeStop);
    return jsonObject;
  }

  /// <summary>
  /// Builds the first-divergence object for a fault. When detailOpt is set, it is looked up in the
  /// session's srcMap, and the mapped builder gets that location with binding status
  /// COMPLETED_NO_FAULT. Otherwise the unmappable builder gets a reason code with binding status
  /// NO_ACTIVE_FAULT. Both builders receive the FormatFaultMessage text as the terminal line, two
  /// fresh empty objects and a one-element list holding faultCode.
  /// </summary>
  internal static JsonObject BuildFirstDivergence(RealControlSession @this, FSharpOption<int> stopSysStateOpt, SessionFaultEvent fe) {
    RealControlSession realControlSession = @this;
    string text = FormatFaultMessage(stopSysStateOpt, fe);
    FSharpOption<string> workId = fe.detailOpt;
    if (workId != null) {
      FSharpOption<string> fSharpOption = workId;
      string value = fSharpOption.Value;
      XilsDivergenceSourceMap.DivergenceSourceLocation divergenceSourceLocation = XilsDivergenceSourceMap.resolveWorkId(realControlSession.srcMap, value);
      string faultKind = fe.faultCode;
      long scanSeq = fe.occurredAtTicks;
      long logicalTimeNs = fe.clearedAtTicks;
      string channelOrSlot = fe.channelOrSlot;
      string bindingStatus = "COMPLETED_NO_FAULT";
      string terminalLine = text;
      return XilsDivergenceSourceMap.buildFirstDivergenceFromLocation(divergenceSourceLocation, faultKind, scanSeq, logicalTimeNs, channelOrSlot, bindingStatus, terminalLine, new JsonObject(), new JsonObject(), FSharpList<string>.Cons(fe.faultCode, FSharpList<string>.Empty));
    }
    string text2;
    // This is an ordinal comparison, so only the exact string RT_KERNEL_MATH_FAULT gets its own
    // reason code. Any other kind, such as K, becomes SYSTEM_LEVEL_FAULT_WITHOUT_SINGLE_WORK:K.
    if (string.Equals(fe.faultCode, "RT_KERNEL_MATH_FAULT")) {
      text2 = "RT_KERNEL_MATH_FAULT_UNLOCALIZED";
    } else {
      text2 = "SYSTEM_LEVEL_FAULT_WITHOUT_SINGLE_WORK:" + fe.faultCode;
    }
    string reasonCode = text2;
    string faultKind2 = fe.faultCode;
    long scanSeq2 = fe.occurredAtTicks;
    long logicalTimeNs2 = fe.clearedAtTicks;
    string channelOrSlot2 = fe.channelOrSlot;
    string bindingStatus2 = "NO_ACTIVE_FAULT";
    string terminalLine2 = text;
    return XilsDivergenceSourceMap.buildUnmappableFirstDivergence(reasonCode, faultKind2, scanSeq2, logicalTimeNs2, channelOrSlot2, bindingStatus2, terminalLine2, new JsonObject(), new JsonObject(), FSharpList<string>.Cons(fe.faultCode, FSharpList<string>.Empty));
  }
}
