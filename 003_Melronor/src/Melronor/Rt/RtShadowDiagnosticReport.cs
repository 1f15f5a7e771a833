using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using RuntimePlans;

namespace Melronor.Rt
{
  /// <summary>
  /// Outcome of a shadow run of the runtime plan against the reference trace: a status ("PASS"
  /// or another verdict), its reason, how many scans were checked, which signals were compared and
  /// the first mismatch seen, if any.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class RtShadowDiagnosticReport : IEquatable<RtShadowDiagnosticReport>,
    IStructuralEquatable, IComparable<RtShadowDiagnosticReport>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string status;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string reason;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int scansChecked;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<string> comparedSignals;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<RtShadowMismatchRecord> firstMismatch;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Status => status;
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Reason => reason;
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int ScansChecked => scansChecked;
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpList<string> ComparedSignals => comparedSignals;
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpOption<RtShadowMismatchRecord> FirstMismatch => firstMismatch;

    public RtShadowDiagnosticReport(string status, string reason, int scansChecked, FSharpList<string> comparedSignals, FSharpOption<RtShadowMismatchRecord> firstMismatch)
    {
      this.status = status;
      this.reason = reason;
      this.scansChecked = scansChecked;
      this.comparedSignals = comparedSignals;
      this.firstMismatch = firstMismatch;
    }

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RtShadowDiagnosticReport, string>>(
      new PrintfFormat<FSharpFunc<RtShadowDiagnosticReport, string>, Unit, string, string, RtShadowDiagnosticReport>("%+A")).Invoke(this);

    public int CompareTo(RtShadowDiagnosticReport obj) => obj == null ? 1 : ScanHelpers.CompareDiagnosticReport(this, obj, null);
    public int CompareTo(object obj) => this.CompareTo((RtShadowDiagnosticReport) obj);
    public int CompareTo(object obj, IComparer comp)
    {
      var other = (RtShadowDiagnosticReport) obj;
      return other == null ? 1 : ScanHelpers.CompareDiagnosticReportWith(comp, this, other, null);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      int h = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, firstMismatch);
      h = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, comparedSignals) + ((h << 6) + (h >> 2)));
      h = -1640531527 + (scansChecked + ((h << 6) + (h >> 2)));
      h = -1640531527 + ((reason == null ? 0 : reason.GetHashCode()) + ((h << 6) + (h >> 2)));
      return -1640531527 + ((status == null ? 0 : status.GetHashCode()) + ((h << 6) + (h >> 2)));
    }
    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(RtShadowDiagnosticReport obj, IEqualityComparer comp) =>
      obj != null && string.Equals(this.status, obj.status) && string.Equals(this.reason, obj.reason) &&
      this.scansChecked == obj.scansChecked &&
      LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.comparedSignals, obj.comparedSignals) &&
      LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.firstMismatch, obj.firstMismatch);
    public bool Equals(object obj, IEqualityComparer comp) =>
      obj is RtShadowDiagnosticReport other && this.Equals(other, comp);
    public bool Equals(RtShadowDiagnosticReport obj) => this.Equals(obj, LanguagePrimitives.GenericEqualityComparer);
    public sealed override bool Equals(object obj) =>
      obj is RtShadowDiagnosticReport other && this.Equals(other);
  }
}
