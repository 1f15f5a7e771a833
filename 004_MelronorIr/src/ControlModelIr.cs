/*
 * Holds one control model as a single object: a schema version string, a model identifier, F#
 * lists of controllers, networks, I/O channel bindings, sequence steps, interlocks, alarms,
 * debounce filters, signal entries, source map entries and scan group assignments, plus optional
 * coordination defaults. The constructor stores each argument as given, and every property is
 * get-only. Warning 1591, which flags missing XML documentation, is turned off for the file.
 */
#pragma warning disable 1591

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using static Melronor.Core.ControllerV3TypesV2;

namespace Melronor.Ir
{
    public sealed class ControlModelIr
    {
        /// <summary>
        /// No argument is checked, so null strings or lists are kept as passed in. Empty F# lists
        /// are accepted for any of the collections.
        /// </summary>
        public ControlModelIr(
            string schemaVersion,
            string modelId,
            FSharpList<ControllerIrV2> controllers,
            FSharpList<NetworkConfigIrV2> networks,
            FSharpList<IoChannelBindingV2> bindings,
            FSharpList<SequenceStepV2> sequence,
            FSharpList<InterlockRuleIrV2> interlocks,
            FSharpList<AlarmRuleIrV2> alarms,
            FSharpList<DebounceFilterV2> debounceFilters,
            FSharpList<SignalEntryV2> signalTable,
            FSharpList<SourceMapEntryV2> sourceMap,
            FSharpList<ScanGroupAssignmentV2> scanGroups,
            FSharpOption<CoordinationSettingsV2> coordinationDefaults)
        {
            SchemaVersion = schemaVersion;
            ModelId = modelId;
            Controllers = controllers;
            Networks = networks;
            Bindings = bindings;
            Sequence = sequence;
            Interlocks = interlocks;
            Alarms = alarms;
            DebounceFilters = debounceFilters;
            SignalTable = signalTable;
            SourceMap = sourceMap;
            ScanGroups = scanGroups;
            CoordinationDefaults = coordinationDefaults;
        }

        public string SchemaVersion { get; }
        public string ModelId { get; }
        public FSharpList<ControllerIrV2> Controllers { get; }
        public FSharpList<NetworkConfigIrV2> Networks { get; }
        public FSharpList<IoChannelBindingV2> Bindings { get; }
        public FSharpList<SequenceStepV2> Sequence { get; }
        public FSharpList<InterlockRuleIrV2> Interlocks { get; }
        public FSharpList<AlarmRuleIrV2> Alarms { get; }
        public FSharpList<DebounceFilterV2> DebounceFilters { get; }
        public FSharpList<SignalEntryV2> SignalTable { get; }
        public FSharpList<SourceMapEntryV2> SourceMap { get; }
        public FSharpList<ScanGroupAssignmentV2> ScanGroups { get; }
        /// <summary>
        /// Typed as FSharpOption, so absent defaults come through as None and callers must check
        /// for that before reading Value.
        /// </summary>
        public FSharpOption<CoordinationSettingsV2> CoordinationDefaults { get; }
    }
}

#pragma warning restore 1591
