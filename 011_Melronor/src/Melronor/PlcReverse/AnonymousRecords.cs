using System;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse
{
    // Anonymous records of the JSON outputs (F# {| ... |}): fields in label order, one type
    // parameter per field; the property names are the JSON names.
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class DiagnosticRecord<TCode, TFixHint, TLine, TMessage, TPath, TSeverity>
    {
        public TCode code { get; }
        public TFixHint fixHint { get; }
        public TLine line { get; }
        public TMessage message { get; }
        public TPath path { get; }
        public TSeverity severity { get; }

        public DiagnosticRecord(TCode code, TFixHint fixHint, TLine line, TMessage message, TPath path, TSeverity severity)
        {
            this.code = code;
            this.fixHint = fixHint;
            this.line = line;
            this.message = message;
            this.path = path;
            this.severity = severity;
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class ErrorTagRecord<TAddress, TCategory, TComment, TName, TSource>
    {
        public TAddress address { get; }
        public TCategory category { get; }
        public TComment comment { get; }
        public TName name { get; }
        public TSource source { get; }

        public ErrorTagRecord(TAddress address, TCategory category, TComment comment, TName name, TSource source)
        {
            this.address = address;
            this.category = category;
            this.comment = comment;
            this.name = name;
            this.source = source;
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class CsvRowRecord<TApi, TDevice, TFlow, TInAddress, TInName, TOutAddress, TOutName, TSystem, TWork>
    {
        public TApi api { get; }
        public TDevice device { get; }
        public TFlow flow { get; }
        public TInAddress inAddress { get; }
        public TInName inName { get; }
        public TOutAddress outAddress { get; }
        public TOutName outName { get; }
        public TSystem system { get; }
        public TWork work { get; }

        public CsvRowRecord(TApi api, TDevice device, TFlow flow, TInAddress inAddress, TInName inName, TOutAddress outAddress, TOutName outName, TSystem system, TWork work)
        {
            this.api = api;
            this.device = device;
            this.flow = flow;
            this.inAddress = inAddress;
            this.inName = inName;
            this.outAddress = outAddress;
            this.outName = outName;
            this.system = system;
            this.work = work;
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class SvgPouRecord<TPouName, TRungCount, TSvgByAddress, TSvgByComment, TSvgByName, TTruncatedRungs>
    {
        public TPouName pouName { get; }
        public TRungCount rungCount { get; }
        public TSvgByAddress svgByAddress { get; }
        public TSvgByComment svgByComment { get; }
        public TSvgByName svgByName { get; }
        public TTruncatedRungs truncatedRungs { get; }

        public SvgPouRecord(TPouName pouName, TRungCount rungCount, TSvgByAddress svgByAddress, TSvgByComment svgByComment, TSvgByName svgByName, TTruncatedRungs truncatedRungs)
        {
            this.pouName = pouName;
            this.rungCount = rungCount;
            this.svgByAddress = svgByAddress;
            this.svgByComment = svgByComment;
            this.svgByName = svgByName;
            this.truncatedRungs = truncatedRungs;
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class FlatPairRow<TAddress, TApiName, TCallPath, TComment, TDataType, TDeviceAlias, TDirection, TSymbol>
    {
        public TAddress address { get; }
        public TApiName apiName { get; }
        public TCallPath callPath { get; }
        public TComment comment { get; }
        public TDataType dataType { get; }
        public TDeviceAlias deviceAlias { get; }
        public TDirection direction { get; }
        public TSymbol symbol { get; }

        public FlatPairRow(TAddress address, TApiName apiName, TCallPath callPath, TComment comment, TDataType dataType, TDeviceAlias deviceAlias, TDirection direction, TSymbol symbol)
        {
            this.address = address;
            this.apiName = apiName;
            this.callPath = callPath;
            this.comment = comment;
            this.dataType = dataType;
            this.deviceAlias = deviceAlias;
            this.direction = direction;
            this.symbol = symbol;
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class SidecarDocument<TMermaidRef, TSource, TTagPairs, TTags, TVendor, TVersion>
    {
        public TMermaidRef mermaidRef { get; }
        public TSource source { get; }
        public TTagPairs tagPairs { get; }
        public TTags tags { get; }
        public TVendor vendor { get; }
        public TVersion version { get; }

        public SidecarDocument(TMermaidRef mermaidRef, TSource source, TTagPairs tagPairs, TTags tags, TVendor vendor, TVersion version)
        {
            this.mermaidRef = mermaidRef;
            this.source = source;
            this.tagPairs = tagPairs;
            this.tags = tags;
            this.vendor = vendor;
            this.version = version;
        }
    }

    // toJsonP2 cycle-time block and summary (QualityReport).
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class vw<TCoveragePct, TCycleAvgMs, TCycleMaxMs, TCycleMinMs, TCycles, TOutlierCount, TParGroupsDetected>
    {
        public TCoveragePct coveragePct { get; }
        public TCycleAvgMs cycleAvgMs { get; }
        public TCycleMaxMs cycleMaxMs { get; }
        public TCycleMinMs cycleMinMs { get; }
        public TCycles cycles { get; }
        public TOutlierCount outlierCount { get; }
        public TParGroupsDetected parGroupsDetected { get; }

        public vw(TCoveragePct coveragePct, TCycleAvgMs cycleAvgMs, TCycleMaxMs cycleMaxMs, TCycleMinMs cycleMinMs, TCycles cycles, TOutlierCount outlierCount, TParGroupsDetected parGroupsDetected)
        {
            this.coveragePct = coveragePct;
            this.cycleAvgMs = cycleAvgMs;
            this.cycleMaxMs = cycleMaxMs;
            this.cycleMinMs = cycleMinMs;
            this.cycles = cycles;
            this.outlierCount = outlierCount;
            this.parGroupsDetected = parGroupsDetected;
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    internal sealed class vy<TContractVersion, TCyclePhase, TMmdSha1, TP2CycleTime, TStage, TVersion>
    {
        public TContractVersion contractVersion { get; }
        public TCyclePhase cyclePhase { get; }
        public TMmdSha1 mmdSha1 { get; }
        public TP2CycleTime p2CycleTime { get; }
        public TStage stage { get; }
        public TVersion version { get; }

        public vy(TContractVersion contractVersion, TCyclePhase cyclePhase, TMmdSha1 mmdSha1, TP2CycleTime p2CycleTime, TStage stage, TVersion version)
        {
            this.contractVersion = contractVersion;
            this.cyclePhase = cyclePhase;
            this.mmdSha1 = mmdSha1;
            this.p2CycleTime = p2CycleTime;
            this.stage = stage;
            this.version = version;
        }
    }
}
