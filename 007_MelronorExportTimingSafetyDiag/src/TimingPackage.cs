using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using CycleTimeReport;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>
/// Timing contract of one work: bound addresses plus cycle, action, sense, watchdog and reset
/// times in ms. Ordering, hashing and equality are those of CycleTimeReport.TimingComparers.
/// </summary>
[Serializable]
internal sealed class WorkTimingParam : IEquatable<WorkTimingParam>, IComparable<WorkTimingParam>, IComparable
{
    internal readonly string workId;
    internal readonly string system;
    internal readonly string sensorInputAddress;
    internal readonly string actuatorOutputAddress;
    internal readonly int tCycleMs;
    internal readonly int tActMs;
    internal readonly int tSenseMs;
    internal readonly int tWdMs;
    internal readonly int tResetMs;

    internal WorkTimingParam(string workId, string system, string sensorInputAddress, string actuatorOutputAddress, int tCycleMs, int tActMs, int tSenseMs, int tWdMs, int tResetMs)
    {
        this.workId = workId;
        this.system = system;
        this.sensorInputAddress = sensorInputAddress;
        this.actuatorOutputAddress = actuatorOutputAddress;
        this.tCycleMs = tCycleMs;
        this.tActMs = tActMs;
        this.tSenseMs = tSenseMs;
        this.tWdMs = tWdMs;
        this.tResetMs = tResetMs;
    }

    public int CompareTo(WorkTimingParam obj) => obj is null ? 1 : TimingComparers.CompareWorkParamsChecked(this, obj, null);
    public int CompareTo(object obj) => CompareTo((WorkTimingParam)obj);
    public bool Equals(WorkTimingParam obj) => TimingComparers.EqualsWorkTimingParamNullable(this, obj, null);
    public override bool Equals(object obj) => obj is WorkTimingParam p && Equals(p);
    public override int GetHashCode() => TimingComparers.HashWorkTimingParam(this, null);
}

/// <summary>
/// A timing service's package: standard, scan period, handshakes, per-work timing parameters and
/// the SVG / WaveDrom / ASCII / Mermaid renderings. Compared through CycleTimeReport.TimingComparers.
/// </summary>
[Serializable]
internal sealed class TimingPackage : IEquatable<TimingPackage>, IComparable<TimingPackage>, IComparable
{
    internal readonly string serviceId;
    internal readonly string standard;
    internal readonly int scanPeriodMs;
    internal readonly FSharpList<string> handshakes;
    internal readonly FSharpList<WorkTimingParam> timingParameters;
    internal readonly string svg;
    internal readonly string wavedromJson;
    internal readonly string asciiWaveform;
    internal readonly string mermaidSequence;

    internal TimingPackage(string serviceId, string standard, int scanPeriodMs, FSharpList<string> handshakes, FSharpList<WorkTimingParam> timingParameters, string svg, string wavedromJson, string asciiWaveform, string mermaidSequence)
    {
        this.serviceId = serviceId;
        this.standard = standard;
        this.scanPeriodMs = scanPeriodMs;
        this.handshakes = handshakes;
        this.timingParameters = timingParameters;
        this.svg = svg;
        this.wavedromJson = wavedromJson;
        this.asciiWaveform = asciiWaveform;
        this.mermaidSequence = mermaidSequence;
    }

    public int CompareTo(TimingPackage obj) => obj is null ? 1 : TimingComparers.CompareTimingPackageFull(this, obj, null);
    public int CompareTo(object obj) => CompareTo((TimingPackage)obj);
    public bool Equals(TimingPackage obj) => TimingComparers.EqualsTimingPackageNullable(this, obj, null);
    public override bool Equals(object obj) => obj is TimingPackage p && Equals(p);
    public override int GetHashCode() => TimingComparers.HashTimingPackage(LanguagePrimitives.GenericEqualityComparer, this, null);
}
