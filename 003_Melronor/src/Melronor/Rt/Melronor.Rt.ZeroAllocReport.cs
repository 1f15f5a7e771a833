/*
 * An immutable fourteen-field result bundles a project name, a scan count, a byte delta, three GC
 * counter deltas, two pass flags, an instruction count and five nanosecond latency figures. The
 * constructor fixes every value, and read-only properties expose them; CompilationMapping tags
 * those properties as record fields 0 to 13, which sets their order for FSharp.Core reflection and
 * %+A printing. Comparison orders by ProjectName ordinally, then by TotalScans, and passes ties to
 * ScanHelpers, and hashing also goes to ScanHelpers. Each Equals overload checks a few leading
 * fields directly and leaves the rest to its own ScanHelpers method.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using RuntimePlans;

namespace Melronor.Rt
{
  /// <summary>
  /// Implementing the generic and structural equality and ordering interfaces lets reports be
  /// sorted, hashed and compared by FSharp.Core generic operators.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class ZeroAllocGateReport : IEquatable<ZeroAllocGateReport>, IStructuralEquatable, 
    IComparable<ZeroAllocGateReport>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// DebuggerBrowsable Never hides each backing field, so every value appears once in the
    /// debugger, through its property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string projectName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int totalScans;
    /// <summary>
    /// The byte delta is a long so totals above int.MaxValue, about 2.1 GB, still fit.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long allocatedBytesDelta;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int gcGen0Delta;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int gcGen1Delta;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int gcGen2Delta;
    /// <summary>
    /// Both pass flags are stored exactly as given, and nothing in this type derives them from the
    /// deltas or latencies.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly bool zeroAllocPass;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly bool shadowEquivalencePass;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int execPlanInstrCount;
    /// <summary>
    /// Latencies are longs because an int count of nanoseconds would cap at int.MaxValue ns, about
    /// 2.15 seconds.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long p50LatencyNs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long p99LatencyNs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long p9999LatencyNs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long maxLatencyNs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long meanLatencyNs;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string ProjectName => projectName;
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int TotalScans => totalScans;
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public long AllocatedBytesDelta => allocatedBytesDelta;
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public int GcGen0Delta => gcGen0Delta;
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public int GcGen1Delta => gcGen1Delta;
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public int GcGen2Delta => gcGen2Delta;
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public bool ZeroAllocPass => zeroAllocPass;
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public bool ShadowEquivalencePass => shadowEquivalencePass;
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public int ExecPlanInstrCount => execPlanInstrCount;
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public long P50LatencyNs => p50LatencyNs;
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public long P99LatencyNs => p99LatencyNs;
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public long P9999LatencyNs => p9999LatencyNs;
    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public long MaxLatencyNs => maxLatencyNs;
    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public long MeanLatencyNs => meanLatencyNs;
    /// <summary>
    /// All fourteen values are taken positionally without checks, and their order matches field
    /// indices 0 to 13, so swapping two arguments of the same type, such as the p50 and p99
    /// latencies, still compiles.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ZeroAllocGateReport))]
    public ZeroAllocGateReport(string projectName, int totalScans, long allocatedBytesDelta, int gcGen0Delta, int gcGen1Delta, int gcGen2Delta, bool zeroAllocPass, bool shadowEquivalencePass, int execPlanInstrCount, long p50LatencyNs, long p99LatencyNs, long p9999LatencyNs, long maxLatencyNs, long meanLatencyNs)
    {
      this.projectName = projectName;
      this.totalScans = totalScans;
      this.allocatedBytesDelta = allocatedBytesDelta;
      this.gcGen0Delta = gcGen0Delta;
      this.gcGen1Delta = gcGen1Delta;
      this.gcGen2Delta = gcGen2Delta;
      this.zeroAllocPass = zeroAllocPass;
      this.shadowEquivalencePass = shadowEquivalencePass;
      this.execPlanInstrCount = execPlanInstrCount;
      this.p50LatencyNs = p50LatencyNs;
      this.p99LatencyNs = p99LatencyNs;
      this.p9999LatencyNs = p9999LatencyNs;
      this.maxLatencyNs = maxLatencyNs;
      this.meanLatencyNs = meanLatencyNs;
    }
    /// <summary>
    /// Every call builds the format and prints the report in FSharp.Core structured form, with
    /// field names in index order.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ZeroAllocGateReport, string>>(
      new PrintfFormat<FSharpFunc<ZeroAllocGateReport, string>,
        Unit, string, string, ZeroAllocGateReport>("%+A")).Invoke(this);
    public int CompareTo(ZeroAllocGateReport obj)
    {
      // A null argument counts as smaller than any report, so the result is 1.
      if (obj == null) return 1;
      // CompareOrdinal compares UTF-16 code units, so "Zeta" sorts before "alpha" because 0x5A is
      // less than 0x61, and a null name sorts before any non-null name.
      int result = string.CompareOrdinal(this.projectName, obj.projectName);
      if (result != 0) return result;
      // The result is a sign computed without subtraction, so it cannot overflow; for example, 10
      // scans against 4 gives 1 - 0 = 1.
      result = (this.totalScans > obj.totalScans ? 1 : 0) - (this.totalScans < obj.totalScans ? 1 : 0);
      if (result != 0) return result;
      return ScanHelpers.CompareGateLeading(this, obj, null);
    }
    /// <summary>
    /// A null object casts to null and returns 1, while an object of another type throws
    /// InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => this.CompareTo((ZeroAllocGateReport) obj);
    public int CompareTo(object obj, IComparer comp)
    {
      var other = (ZeroAllocGateReport) obj;
      if (other == null) return 1;
      int result = string.CompareOrdinal(this.projectName, other.projectName);
      if (result != 0) return result;
      result = (this.totalScans > other.totalScans ? 1 : 0) - (this.totalScans < other.totalScans ? 1 : 0);
      if (result != 0) return result;
      // The name-then-scans order matches the other overload, but ties go to
      // CompareGateLeadingOrdered rather than CompareGateLeading.
      return ScanHelpers.CompareGateLeadingOrdered(this, other, null);
    }
    public int GetHashCode(IEqualityComparer comp) => ScanHelpers.HashGateReport(this, null);
    /// <summary>
    /// This forwards to the structural overload with the generic equality comparer from
    /// FSharp.Core, and that overload hashes through ScanHelpers.HashGateReport.
    /// </summary>
    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// The name, the scan count, the byte delta and the Gen0 and Gen1 deltas are checked here,
    /// stopping at the first difference, and only then is ScanHelpers.GateReportEquals called for
    /// the rest.
    /// </summary>
    public bool Equals(ZeroAllocGateReport obj, IEqualityComparer comp) =>
      obj != null &&
      string.Equals(this.projectName, obj.projectName) &&
      this.totalScans == obj.totalScans &&
      this.allocatedBytesDelta == obj.allocatedBytesDelta &&
      this.gcGen0Delta == obj.gcGen0Delta &&
      this.gcGen1Delta == obj.gcGen1Delta &&
      ScanHelpers.GateReportEquals(this, obj, null);
    /// <summary>
    /// A null argument or one of another type fails the pattern match and returns false; otherwise
    /// the comparer overload decides.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) =>
      obj is ZeroAllocGateReport other && this.Equals(other, comp);
    /// <summary>
    /// The name, the scan count, the byte delta and the Gen0 delta are checked here before the call
    /// to GateReportEqualsFull, and a null obj returns false without reaching any helper.
    /// </summary>
    public bool Equals(ZeroAllocGateReport obj) =>
      obj != null && 
      string.Equals(this.projectName, obj.projectName) && 
      this.totalScans == obj.totalScans && 
      this.allocatedBytesDelta == obj.allocatedBytesDelta && 
      this.gcGen0Delta == obj.gcGen0Delta &&
      ScanHelpers.GateReportEqualsFull(this, obj, null);
    /// <summary>
    /// A null argument or one of another type fails the pattern match, so the method returns false
    /// instead of throwing.
    /// </summary>
    public sealed override bool Equals(object obj) =>
      obj is ZeroAllocGateReport other && this.Equals(other);
  }
}
