/*
 * Defines two immutable record types used in HMI/SCADA export: AlarmEntry, which carries one
 * alarm's identifiers, I/O addresses, a watchdog time, trigger details and paired message and
 * recovery texts, and VendorHmiTagSet, which groups one vendor's generated files, tag rows and
 * counts. Each type sets its fields in the constructor and exposes them through get-only
 * properties. Each also implements F#-style equality, hashing and ordering. Some of these methods
 * compare leading string fields inline and then hand the rest of the work to static helpers in
 * AlarmExport. Others call those helpers directly. ToString on both types uses F# "%+A" structured
 * printing.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Export.HmiScada;

/// <summary>
/// Marked as an F# record, so F# reflection and printing treat the properties as record fields. The
/// backing fields are internal and are assigned only in the constructor, which makes an instance
/// immutable once built.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
[global::System.Serializable]
public sealed class AlarmEntry : global::System.IEquatable<AlarmEntry>, global::System.Collections.IStructuralEquatable, global::System.IComparable<AlarmEntry>, global::System.IComparable, global::System.Collections.IStructuralComparable {
  /// <summary>
  /// Leading field of the ordering: CompareTo(AlarmEntry) compares alarmId ordinally before
  /// anything else.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string alarmId;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string code;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string kind;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string severity;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string group;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string workId;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string qualifiedId;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string sourceName;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string systemName;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string flowName;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string diAddress;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string doAddress;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string peerWorkId;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string peerDiAddress;
  /// <summary>
  /// The only non-string field. None of the Equals overloads shown compares it directly, and it
  /// takes no part in the inline checks of CompareTo.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int watchdogMs;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string sourceExpr;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string reason;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string triggerRole;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string triggerSymbol;
  /// <summary>
  /// Message and recovery-guide fields come in Ko/En pairs. None of them is checked in the inline
  /// parts of Equals or CompareTo.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string messageKo;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string messageEn;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string recoveryGuideKo;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string recoveryGuideEn;
  /// <summary>
  /// The Field index gives the property's position in the record. Indices 0 to 22 follow the
  /// constructor's parameter order, so reordering fields or parameters means renumbering these
  /// attributes to keep F# reflection consistent.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public string AlarmId {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.alarmId;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public string Code {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.code;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public string Kind {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.kind;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public string Severity {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.severity;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  public string Group {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.group;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
  public string WorkId {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.workId;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
  public string QualifiedId {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.qualifiedId;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
  public string SourceName {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.sourceName;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
  public string SystemName {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.systemName;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
  public string FlowName {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.flowName;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
  public string DiAddress {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.diAddress;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
  public string DoAddress {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.doAddress;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
  public string PeerWorkId {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.peerWorkId;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
  public string PeerDiAddress {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.peerDiAddress;
    }
  }
  /// <summary>
  /// Returns the stored int as passed to the constructor. No range is enforced, so zero or negative
  /// values are kept as given.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
  public int WatchdogMs {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.watchdogMs;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
  public string SourceExpr {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.sourceExpr;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
  public string Reason {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.reason;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
  public string TriggerRole {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.triggerRole;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
  public string TriggerSymbol {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.triggerSymbol;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
  public string MessageKo {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.messageKo;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
  public string MessageEn {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.messageEn;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
  public string RecoveryGuideKo {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.recoveryGuideKo;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
  public string RecoveryGuideEn {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.recoveryGuideEn;
    }
  }
  /// <summary>
  /// DynamicDependency keeps all fields and properties from being trimmed, because "%+A" formatting
  /// in ToString reads them by reflection. The constructor copies each argument as given, with no
  /// null or range checks.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.HmiScada.AlarmEntry))]
  public AlarmEntry(string alarmId, string code, string kind, string severity, string group, string workId, string qualifiedId, string sourceName, string systemName, string flowName, string diAddress, string doAddress, string peerWorkId, string peerDiAddress, int watchdogMs, string sourceExpr, string reason, string triggerRole, string triggerSymbol, string messageKo, string messageEn, string recoveryGuideKo, string recoveryGuideEn) : base() {
    this.alarmId = alarmId;
    this.code = code;
    this.kind = kind;
    this.severity = severity;
    this.group = group;
    this.workId = workId;
    this.qualifiedId = qualifiedId;
    this.sourceName = sourceName;
    this.systemName = systemName;
    this.flowName = flowName;
    this.diAddress = diAddress;
    this.doAddress = doAddress;
    this.peerWorkId = peerWorkId;
    this.peerDiAddress = peerDiAddress;
    this.watchdogMs = watchdogMs;
    this.sourceExpr = sourceExpr;
    this.reason = reason;
    this.triggerRole = triggerRole;
    this.triggerSymbol = triggerSymbol;
    this.messageKo = messageKo;
    this.messageEn = messageEn;
    this.recoveryGuideKo = recoveryGuideKo;
    this.recoveryGuideEn = recoveryGuideEn;
  }

  /// <summary>
  /// "%+A" prints every field with its name through F# structured formatting, so the output grows
  /// with the length of the message strings.
  /// </summary>
  public override string ToString() {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<AlarmEntry, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<AlarmEntry, string>, global::Microsoft.FSharp.Core.Unit, string, string, AlarmEntry>(("%+A"))).Invoke(this);
  }

  /// <summary>
  /// Orders first by alarmId using ordinal (char-code) comparison. A negative result is returned at
  /// once, for example "A-01" against "A-02" yields a negative value and stops here. A zero or
  /// positive result is passed on to CompareIdentityFields together with num, so the helper can
  /// tell whether alarmIds tied.
  /// </summary>
  public int CompareTo(AlarmEntry obj) {
      // Null rules for ordering: two nulls compare as equal, null sorts before any instance, and a
      // null argument makes this instance sort after it.
      if (this == null) {
          return obj == null? 0: -1;
      }
      else {
          if (obj == null) {
            return 1;
          }
          else {
            int num;
            IComparer genericComparer =
                LanguagePrimitives.GenericComparer;
            num = string.CompareOrdinal(this.alarmId, obj.alarmId);
            if (num < 0) {
              return num;
            }
            else {
              // num is 0 when the alarmIds are equal and positive when this one sorts later. The
              // helper receives that value rather than recomputing it.
              return global::AlarmExport.AlarmEntryOrdering.CompareIdentityFields(this, obj, num, null);
            }
          }
      }
    }

  /// <summary>
  /// The cast throws InvalidCastException for a non-AlarmEntry argument. A null argument casts to
  /// null and ends in the obj == null branch, returning 1.
  /// </summary>
  public int CompareTo(object obj) {
    return this.CompareTo((AlarmEntry)obj);
  }

  /// <summary>
  /// The structural overload does no inline alarmId check and hands both records straight to
  /// CompareIdentityFieldsFast. The comp argument is not passed on, so the supplied comparer does
  /// not change the result here.
  /// </summary>
  public int CompareTo(object obj, IComparer comp) {
    AlarmEntry other = (AlarmEntry)obj;
    if (this == null) {
        return other == null? 0: -1;
    }
    else {
        if (other == null) {
          return 1;
        }
        else {
          // Reached only when both sides are non-null, so the helper always receives two
          // instances.
          return global::AlarmExport.AlarmEntryOrdering.CompareIdentityFieldsFast(this, other, null);
        }
    }
  }

  /// <summary>
  /// The null branch yields 0. Otherwise the value comes from ComputeHashCode, and comp is not
  /// forwarded to it.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp) {
    return this == null? 0: global::AlarmExport.AlarmEntryOrdering.ComputeHashCode(this, null);
  }

  /// <summary>
  /// Goes through the F# generic equality comparer, so the plain and comparer-taking hash paths
  /// share one computation.
  /// </summary>
  public sealed override int GetHashCode() {
    IEqualityComparer genericEqualityComparer =
    LanguagePrimitives.GenericEqualityComparer;
    return GetHashCode(genericEqualityComparer);
  }

  /// <summary>
  /// Short-circuit chain over alarmId, code, kind, severity and group, using string.Equals
  /// (ordinal, case-sensitive; two nulls count as equal). The first mismatch returns false, for
  /// example severity "High" against "high". Only when all five match does EqualsAddressFields
  /// decide the remaining fields.
  /// </summary>
  public bool Equals(AlarmEntry obj, IEqualityComparer comp) {
      if (this == null) {
          return obj == null;
      }
      else {
          if (obj == null) {
            return false;
          }
          else {
            if (string.Equals(this.alarmId, obj.alarmId)) {
              if (string.Equals(this.code, obj.code)) {
                if (string.Equals(this.kind, obj.kind)) {
                  if (string.Equals(this.severity, obj.severity)) {
                    if (string.Equals(this.group, obj.group)) {
                      return global::AlarmExport.AlarmEntryOrdering.EqualsAddressFields(this, obj, null);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
      }
    }

  /// <summary>
  /// Reference identity is the fast path. The pattern rejects null and any other type with false;
  /// otherwise the typed comparer overload runs.
  /// </summary>
  public bool Equals(object obj, IEqualityComparer comp) {
    if (object.ReferenceEquals(this, obj))
    {
      return true;
    }
    else
    {
      switch (obj) {
        case AlarmEntry _1 when _1 != null: {
          var _ = _1;
          return this.Equals(_, comp);
        }
        default: {
          return false;
        }
      }
    }
  }

  /// <summary>
  /// IEquatable path. It checks four strings inline (alarmId, code, kind, severity) before
  /// delegating to EqualsIdentityFields. Group is not among the fields checked here, unlike the
  /// comparer overload above.
  /// </summary>
  public bool Equals(AlarmEntry obj) {
      if (this == null) {
          return obj == null;
      }
      else {
          if (obj == null) {
            return false;
          }
          else {
            if (string.Equals(this.alarmId, obj.alarmId)) {
              if (string.Equals(this.code, obj.code)) {
                if (string.Equals(this.kind, obj.kind)) {
                  if (string.Equals(this.severity, obj.severity)) {
                    return global::AlarmExport.AlarmEntryOrdering.EqualsIdentityFields(this, obj, null);
                  }
                    else {
                      return false;
                    }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
      }
    }

  /// <summary>
  /// Used by dictionaries and sets together with GetHashCode. Same reference returns true, and a
  /// non-AlarmEntry or null returns false before the typed Equals is called.
  /// </summary>
  public sealed override bool Equals(object obj) {
    if (object.ReferenceEquals(this, obj))
    {
      return true;
    }
    else
    {
      switch (obj) {
        case AlarmEntry _1 when _1 != null: {
          var _ = _1;
          return this.Equals(_);
        }
        default: {
          return false;
        }
      }
    }
  }
}

/// <summary>
/// Record bundling one vendor's export result: three identifying strings, the generated files, the
/// tag rows, and tag and alarm counts. All of it is set once in the constructor and cannot change
/// afterwards.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
[global::System.Serializable]
public sealed class VendorHmiTagSet : global::System.IEquatable<VendorHmiTagSet>, global::System.Collections.IStructuralEquatable, global::System.IComparable<VendorHmiTagSet>, global::System.IComparable, global::System.Collections.IStructuralComparable {
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string vendorKey;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string vendorName;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string designerTool;
  /// <summary>
  /// An immutable F# list, compared element by element and in order by the Equals overloads.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal FSharpList<Melronor.Export.Abstractions.GeneratedFile> files;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal FSharpList<HmiTagRow> rows;
  /// <summary>
  /// tagCount and alarmCount are stored as given. The constructor does not check them against the
  /// length of rows or files.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int tagCount;
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal int alarmCount;
  /// <summary>
  /// Field indices 0 to 6 match constructor parameter order and must move with it.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public string VendorKey {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.vendorKey;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public string VendorName {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.vendorName;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public string DesignerTool {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.designerTool;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public FSharpList<Melronor.Export.Abstractions.GeneratedFile> Files {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.files;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  public FSharpList<HmiTagRow> Rows {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.rows;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
  public int TagCount {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.tagCount;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
  public int AlarmCount {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get {
      return this.alarmCount;
    }
  }
  /// <summary>
  /// DynamicDependency preserves the members read reflectively by "%+A". The constructor stores the
  /// list references and counts without copying or validating them.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.HmiScada.VendorHmiTagSet))]
  public VendorHmiTagSet(string vendorKey, string vendorName, string designerTool, FSharpList<Melronor.Export.Abstractions.GeneratedFile> files, FSharpList<HmiTagRow> rows, int tagCount, int alarmCount) : base() {
    this.vendorKey = vendorKey;
    this.vendorName = vendorName;
    this.designerTool = designerTool;
    this.files = files;
    this.rows = rows;
    this.tagCount = tagCount;
    this.alarmCount = alarmCount;
  }

  /// <summary>
  /// "%+A" expands the nested files and rows lists as well, so the string can get long for large
  /// tag sets.
  /// </summary>
  public override string ToString() {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<VendorHmiTagSet, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<VendorHmiTagSet, string>, global::Microsoft.FSharp.Core.Unit, string, string, VendorHmiTagSet>(("%+A"))).Invoke(this);
  }

  /// <summary>
  /// Lexicographic order over vendorKey, then vendorName, then designerTool, each compared
  /// ordinally. The first non-zero result is returned, so "ab" against "ac" in vendorKey gives a
  /// negative value and the later fields are never read.
  /// </summary>
  public int CompareTo(VendorHmiTagSet obj) {
      if (this == null) {
          return obj == null? 0: -1;
      }
      else {
          if (obj == null) {
            return 1;
          }
          else {
            int num;
            IComparer genericComparer =
                LanguagePrimitives.GenericComparer;
            num = string.CompareOrdinal(this.vendorKey, obj.vendorKey);
            if (num < 0) {
              return num;
            }
            else {
              if (num > 0) {
                return num;
              }
              else {
                int num2;
                IComparer genericComparer2 =
                    LanguagePrimitives.GenericComparer;
                num2 = string.CompareOrdinal(this.vendorName, obj.vendorName);
                if (num2 < 0) {
                  return num2;
                }
                else {
                  if (num2 > 0) {
                    return num2;
                  }
                  else {
                    int num3;
                    IComparer genericComparer3 =
                        LanguagePrimitives.GenericComparer;
                    num3 = string.CompareOrdinal(this.designerTool, obj.designerTool);
                    if (num3 < 0) {
                      return num3;
                    }
                    else {
                      if (num3 > 0) {
                        return num3;
                      }
                      else {
                        // Reached only when all three strings tie. CompareTagSets decides the
                        // order from there.
                        return global::AlarmExport.VendorTagSetStatics.CompareTagSets(this, obj, null);
                      }
                    }
                  }
                }
              }
            }
          }
      }
    }

  /// <summary>
  /// Casting throws for a foreign type. A null argument casts to null and yields 1.
  /// </summary>
  public int CompareTo(object obj) {
    return this.CompareTo((VendorHmiTagSet)obj);
  }

  /// <summary>
  /// Same three-key ordinal order as the typed overload, but the designerTool result is checked
  /// only for a negative value. A zero or positive num3 goes to CompareTagSetsFrom together with
  /// the supplied comparer.
  /// </summary>
  public int CompareTo(object obj, IComparer comp) {
      VendorHmiTagSet other = (VendorHmiTagSet)obj;
      if (this == null) {
          return other == null? 0: -1;
      }
      else {
          if (other == null) {
            return 1;
          }
          else {
            int num;
            num = string.CompareOrdinal(this.vendorKey, other.vendorKey);
            if (num < 0) {
              return num;
            }
            else {
              if (num > 0) {
                return num;
              }
              else {
                int num2;
                num2 = string.CompareOrdinal(this.vendorName, other.vendorName);
                if (num2 < 0) {
                  return num2;
                }
                else {
                  if (num2 > 0) {
                    return num2;
                  }
                  else {
                    int num3;
                    num3 = string.CompareOrdinal(this.designerTool, other.designerTool);
                    if (num3 < 0) {
                      return num3;
                    }
                    else {
                      // The helper receives comp and num3. num3 is 0 on a tie, or positive when
                      // this designerTool sorts later.
                      return global::AlarmExport.VendorTagSetStatics.CompareTagSetsFrom(comp, this, other, num3, null);
                    }
                  }
                }
              }
            }
          }
      }
    }

  /// <summary>
  /// Unlike AlarmEntry, this hash forwards the comparer to GetTagSetHash. The null branch yields 0.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp) {
    return this == null? 0: global::AlarmExport.VendorTagSetStatics.GetTagSetHash(comp, this, null);
  }

  /// <summary>
  /// Routes through the F# generic equality comparer so that both hash entry points agree.
  /// </summary>
  public sealed override int GetHashCode() {
    IEqualityComparer genericEqualityComparer =
    LanguagePrimitives.GenericEqualityComparer;
    return GetHashCode(genericEqualityComparer);
  }

  /// <summary>
  /// Compares all seven fields inline without any helper: three strings with ordinal string.Equals,
  /// then both lists structurally under comp, then the two ints. The first mismatch returns false.
  /// </summary>
  public bool Equals(VendorHmiTagSet obj, IEqualityComparer comp) {
      if (this == null) {
          return obj == null;
      }
      else {
          if (obj == null) {
            return false;
          }
          else {
            if (string.Equals(this.vendorKey, obj.vendorKey)) {
              if (string.Equals(this.vendorName, obj.vendorName)) {
                if (string.Equals(this.designerTool, obj.designerTool)) {
                  // Structural list equality: the lists need the same length and equal elements at
                  // each position under comp. For example, the same files in a different order are
                  // unequal.
                  if (this.files.Equals((object)obj.files, comp)) {
                    if (this.rows.Equals((object)obj.rows, comp)) {
                      // The int counts are checked last, after the list comparisons, and are
                      // compared for exact equality.
                      if (this.tagCount == obj.tagCount) {
                        return this.alarmCount == obj.alarmCount;
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
      }
    }

  /// <summary>
  /// Same reference returns true at once. A null or non-VendorHmiTagSet argument returns false, and
  /// otherwise the comparer-taking typed overload decides.
  /// </summary>
  public bool Equals(object obj, IEqualityComparer comp) {
    if (object.ReferenceEquals(this, obj))
    {
      return true;
    }
    else
    {
      switch (obj) {
        case VendorHmiTagSet _1 when _1 != null: {
          var _ = _1;
          return this.Equals(_, comp);
        }
        default: {
          return false;
        }
      }
    }
  }

  /// <summary>
  /// IEquatable path. It uses the same field order as the comparer overload, but the lists are
  /// compared with F# generic equality in its equivalence-relation form instead of a supplied
  /// comparer.
  /// </summary>
  public bool Equals(VendorHmiTagSet obj) {
      if (this == null) {
          return obj == null;
      }
      else {
          if (obj == null) {
            return false;
          }
          else {
            if (string.Equals(this.vendorKey, obj.vendorKey)) {
              if (string.Equals(this.vendorName, obj.vendorName)) {
                if (string.Equals(this.designerTool, obj.designerTool)) {
                  // GenericEqualityERIntrinsic walks both lists pairwise with F# generic equality,
                  // so element order and length both count.
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Melronor.Export.Abstractions.GeneratedFile>>(this.files, obj.files)) {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HmiTagRow>>(this.rows, obj.rows)) {
                      if (this.tagCount == obj.tagCount) {
                        return this.alarmCount == obj.alarmCount;
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
      }
    }

  /// <summary>
  /// Entry point for collections. Same reference returns true, foreign types and null return false,
  /// and otherwise the call goes to the typed Equals.
  /// </summary>
  public sealed override bool Equals(object obj) {
    if (object.ReferenceEquals(this, obj))
    {
      return true;
    }
    else
    {
      switch (obj) {
        case VendorHmiTagSet _1 when _1 != null: {
          var _ = _1;
          return this.Equals(_);
        }
        default: {
          return false;
        }
      }
    }
  }
}
