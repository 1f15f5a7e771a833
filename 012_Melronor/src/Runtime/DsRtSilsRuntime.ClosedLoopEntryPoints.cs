/*
 * Runs a closed-loop software-in-the-loop session from DSL source and bound plant programs.
 * runClosedLoop fills in defaults and calls runClosedLoopCustom, which compiles the bundle and
 * checks plant binding. RunWithEntryWork then resolves the entry work, and RunWithTerminalWork
 * resolves the terminal work and optional loop target and decodes the plan into an engine before
 * handing off to RunScanLoop. Every early exit returns a DsRtSilsRunSummary with zeroed scan
 * counters, false flags, an empty JsonArray, a receipt from buildUnsupportedOrErrorReceipt and a
 * one-entry message list. SilsScenarioInjection is a record of scan-keyed pulses, windows and
 * overrides passed through to the scan loop.
 */
using System;
using System.Collections;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Rt;

namespace Melronor.Runtime
{
    public static partial class DsRtSilsRuntime
    {
        /// <summary>
        /// Shared by the UNBOUND_PLANT receipt, the summary's error text and its log line, so all
        /// three report the same wording.
        /// </summary>
        private const string UnboundPlantMessage =
            "DSL declares physical/plant I/O channels, but no vPlant profile/instance was bound. Silent MILS fallback is prohibited.";

        /// <summary>
        /// Second resolution stage: it needs the entry work already resolved, and it decodes the
        /// plan only after both works are known. An unresolvable terminal work therefore fails with
        /// RT_SILS_UNKNOWN_TERMINAL_WORK without ever touching the plan bytes.
        /// </summary>
        internal static DsRtSilsRunSummary RunWithTerminalWork(
            string runId,
            string documentKey,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans,
            SilsScenarioInjection injection,
            int captureFramesLimit,
            CompiledSilsRtBundle compiled,
            FSharpOption<IrWork> entryWorkOpt,
            Unit unitVar)
        {
            // entryWorkOpt must be Some, because reading Value on a C# null option throws;
            // RunWithEntryWork checks this before calling.
            IrWork entryWork = entryWorkOpt.Value;

            // Pairs the terminal work with an optional loop target; a null outer option means the
            // terminal work could not be found.
            FSharpOption<Tuple<IrWork, FSharpOption<IrWork>>> resolved;
            // Null, empty and all-whitespace refs all fall through to default rvelteria, which
            // derives the terminal work from entryWork.
            if (string.IsNullOrWhiteSpace(terminalWorkRef))
            {
                // Only default rvelteria can yield a loop target. An explicit terminal ref always
                // pairs with None for the loop target.
                resolved = resolveDefaultTerminalWorkWithLoopTarget(compiled.ir2, entryWork);
            }
            else
            {
                // An F# None arrives as null here, so the null test on terminalOpt stands for "not
                // found" and collapses resolved to null as well.
                FSharpOption<IrWork> terminalOpt = resolveWorkOpt(compiled.ir2, terminalWorkRef);
                resolved = terminalOpt == null
                    ? null
                    : FSharpOption<Tuple<IrWork, FSharpOption<IrWork>>>.Some(
                        new Tuple<IrWork, FSharpOption<IrWork>>(terminalOpt.Value, null));
            }

            if (resolved == null)
            {
                // When terminalWorkRef is blank, default rvelteria failed. The message then shows
                // empty quotes rather than a ref.
                string reason = $"Terminal work '{terminalWorkRef}' could not be resolved in project '{compiled.projectName}'.";
                // Receives the compiled bundle, unlike the compile-failure receipt, so it can draw
                // on the bundle's program and hashes.
                JsonObject unknownReceipt = buildUnsupportedOrErrorReceipt(runId, ds2Source, FSharpOption<CompiledSilsRtBundle>.Some(compiled), plants, scanPeriodMs, "FAIL", "RT_SILS_UNKNOWN_TERMINAL_WORK", reason);
                // The terminal id slot is "", since no terminal work exists yet; the hash fields
                // are copied from the bundle so the failure can still be tied to the compiled
                // artifacts.
                return new DsRtSilsRunSummary(
                    runId,
                    "FAIL",
                    FSharpOption<string>.Some("RT_SILS_UNKNOWN_TERMINAL_WORK"),
                    compiled.programName,
                    compiled.corePlanSha256,
                    compiled.loadedArtifactSha256,
                    compiled.ioBindingSha256,
                    0,
                    0L,
                    false,
                    "",
                    false,
                    false,
                    false,
                    FSharpOption<string>.Some(reason),
                    unknownReceipt,
                    null,
                    null,
                    new JsonArray(),
                    FSharpList<string>.Cons(reason, FSharpList<string>.Empty));
            }

            // Safe to unwrap here: the null case returned above.
            IrWork terminalWork = resolved.Value.Item1;
            // Stays null for an explicit terminal ref; only default rvelteria can fill it.
            FSharpOption<IrWork> loopTargetOpt = resolved.Value.Item2;

            // The engine is rebuilt from compiled.planBytes on each run, and a decode failure
            // comes back as an Error result rather than an exception.
            FSharpResult<RtHils.RtHilsEngine, string> engineResult =
                RtHils.RtHilsEngine.FromPlanBytes(new ReadOnlySpan<byte>(compiled.planBytes));
            if (engineResult.IsError)
            {
                // The decoder's error string becomes the receipt reason, the summary error and the
                // single log entry, with no tag prefix.
                string err = engineResult.ErrorValue;
                JsonObject decodeReceipt = buildUnsupportedOrErrorReceipt(runId, ds2Source, FSharpOption<CompiledSilsRtBundle>.Some(compiled), plants, scanPeriodMs, "FAIL", "RT_PLAN_DECODE_ERROR", err);
                // Unlike the rvelteria failures, this summary carries terminalWork.Id instead of
                // an empty string.
                return new DsRtSilsRunSummary(
                    runId,
                    "FAIL",
                    FSharpOption<string>.Some("RT_PLAN_DECODE_ERROR"),
                    compiled.programName,
                    compiled.corePlanSha256,
                    compiled.loadedArtifactSha256,
                    compiled.ioBindingSha256,
                    0,
                    0L,
                    false,
                    terminalWork.Id,
                    false,
                    false,
                    false,
                    FSharpOption<string>.Some(err),
                    decodeReceipt,
                    null,
                    null,
                    new JsonArray(),
                    FSharpList<string>.Cons(err, FSharpList<string>.Empty));
            }

            // engineResult is passed as the whole Result and not unwrapped; at this point it is
            // known to be Ok.
            return RunScanLoop(runId, documentKey, ds2Source, plants, scanPeriodMs, maxScans, injection, captureFramesLimit, compiled, entryWork, terminalWork, loopTargetOpt, engineResult, null);
        }

        /// <summary>
        /// Checks run in a fixed order: a missing plant input is reported before the entry work is
        /// even resolved, so a run that has both problems reports UNBOUND_PLANT_INPUT and never
        /// RT_SILS_UNKNOWN_ENTRY_WORK.
        /// </summary>
        internal static DsRtSilsRunSummary RunWithEntryWork(
            string runId,
            string documentKey,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string entryWorkRef,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans,
            SilsScenarioInjection injection,
            int captureFramesLimit,
            CompiledSilsRtBundle compiled,
            FSharpOption<Tuple<string, PlantPortType, RtHils.RtSlotKind, int, int>> missingInputOpt,
            Unit unitVar)
        {
            // The tuple is the first offending input channel found by runClosedLoopCustom; only
            // its name and port type appear in the message.
            if (missingInputOpt != null)
            {
                Tuple<string, PlantPortType, RtHils.RtSlotKind, int, int> missing = missingInputOpt.Value;
                string channel = missing.Item1;
                PlantPortType portType = missing.Item2;
                // The port type is interpolated through its ToString, so the message shows the
                // channel name in quotes followed by the type in parentheses.
                string reason = $"Required input channel '{channel}' ({portType}) is missing or type-mismatched in bound vPlant SensorOutputs.";
                JsonObject receipt = buildUnsupportedOrErrorReceipt(runId, ds2Source, FSharpOption<CompiledSilsRtBundle>.Some(compiled), plants, scanPeriodMs, "UNSUPPORTED", "UNBOUND_PLANT_INPUT", reason);
                // The verdict is UNSUPPORTED rather than FAIL: the program compiled, but the plant
                // cannot feed it. The error text carries the tag as a prefix, and the log line
                // adds the [DS_RT_PC][UNSUPPORTED] marker on top.
                return new DsRtSilsRunSummary(
                    runId,
                    "UNSUPPORTED",
                    FSharpOption<string>.Some("UNBOUND_PLANT_INPUT"),
                    compiled.programName,
                    compiled.corePlanSha256,
                    compiled.loadedArtifactSha256,
                    compiled.ioBindingSha256,
                    0,
                    0L,
                    false,
                    "",
                    false,
                    false,
                    false,
                    FSharpOption<string>.Some("UNBOUND_PLANT_INPUT: " + reason),
                    receipt,
                    null,
                    null,
                    new JsonArray(),
                    FSharpList<string>.Cons("[DS_RT_PC][UNSUPPORTED] UNBOUND_PLANT_INPUT: " + reason, FSharpList<string>.Empty));
            }

            // Unlike the terminal ref there is no default here: a blank entry ref goes straight to
            // resolveWorkOpt and fails if it does not match.
            FSharpOption<IrWork> entryWorkOpt = resolveWorkOpt(compiled.ir2, entryWorkRef);
            if (entryWorkOpt == null)
            {
                string reason = $"Entry work '{entryWorkRef}' could not be resolved in project '{compiled.projectName}'.";
                JsonObject receipt = buildUnsupportedOrErrorReceipt(runId, ds2Source, FSharpOption<CompiledSilsRtBundle>.Some(compiled), plants, scanPeriodMs, "FAIL", "RT_SILS_UNKNOWN_ENTRY_WORK", reason);
                return new DsRtSilsRunSummary(
                    runId,
                    "FAIL",
                    FSharpOption<string>.Some("RT_SILS_UNKNOWN_ENTRY_WORK"),
                    compiled.programName,
                    compiled.corePlanSha256,
                    compiled.loadedArtifactSha256,
                    compiled.ioBindingSha256,
                    0,
                    0L,
                    false,
                    "",
                    false,
                    false,
                    false,
                    FSharpOption<string>.Some(reason),
                    receipt,
                    null,
                    null,
                    new JsonArray(),
                    FSharpList<string>.Cons(reason, FSharpList<string>.Empty));
            }

            // terminalWorkRef is forwarded unresolved; RunWithTerminalWork decides between the
            // explicit ref and default rvelteria.
            return RunWithTerminalWork(runId, documentKey, ds2Source, plants, terminalWorkRef, scanPeriodMs, maxScans, injection, captureFramesLimit, compiled, entryWorkOpt, null);
        }

        /// <summary>
        /// The plain closed-loop run: the run id doubles as the document key, no scenario is
        /// injected and no frames are captured.
        /// </summary>
        public static DsRtSilsRunSummary runClosedLoop(
            string runId,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string entryWorkRef,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans)
        {
            // emptyInjection with a capture limit of 0 means no scenario events and no captured
            // frames, and the run id also serves as the document key.
            return runClosedLoopCustom(runId, runId, ds2Source, plants, entryWorkRef, terminalWorkRef, scanPeriodMs, maxScans, emptyInjection, 0);
        }

        /// <summary>
        /// Public entry that lets callers set the document key, scenario injection and frame
        /// capture limit. All input validation and compilation start here.
        /// </summary>
        public static DsRtSilsRunSummary runClosedLoopCustom(
            string runId,
            string documentKey,
            string ds2Source,
            FSharpList<PlantProgram> plants,
            string entryWorkRef,
            string terminalWorkRef,
            int scanPeriodMs,
            int maxScans,
            SilsScenarioInjection injection,
            int captureFramesLimit)
        {
            // Compilation depends on the scan period and the plants, so changing either can change
            // the bundle and its hashes. Errors arrive as a (tag, message) pair.
            FSharpResult<CompiledSilsRtBundle, Tuple<string, string>> compileResult =
                compileSilsBundleForPlants(ds2Source, scanPeriodMs, plants);
            if (compileResult.IsError)
            {
                string errTag = compileResult.ErrorValue.Item1;
                string errMsg = compileResult.ErrorValue.Item2;
                // The bundle is passed as null because compilation produced none.
                JsonObject receipt = buildUnsupportedOrErrorReceipt(runId, ds2Source, null, plants, scanPeriodMs, "UNSUPPORTED", errTag, errMsg);
                // The verdict defaults to UNSUPPORTED, but a non-null "verdict" field in the
                // receipt wins. This keeps the summary and the receipt in agreement even if the
                // receipt builder picks a different verdict.
                string verdict =
                    receipt != null && receipt.ContainsKey("verdict") && receipt["verdict"] != null
                        ? receipt["verdict"].GetValue<string>()
                        : "UNSUPPORTED";
                // With no bundle there are no names or hashes, so the summary uses "UNCOMPILED"
                // and empty strings in their place.
                return new DsRtSilsRunSummary(
                    runId,
                    verdict,
                    FSharpOption<string>.Some(errTag),
                    "UNCOMPILED",
                    "",
                    "",
                    "",
                    0,
                    0L,
                    false,
                    "",
                    false,
                    false,
                    false,
                    FSharpOption<string>.Some(errTag + ": " + errMsg),
                    receipt,
                    null,
                    null,
                    new JsonArray(),
                    FSharpList<string>.Cons($"[DS_RT_PC][ERROR] {errTag}: {errMsg}", FSharpList<string>.Empty));
            }

            CompiledSilsRtBundle compiled = compileResult.ResultValue;
            // Gathers the ports of every plant into one name-to-type map. If two plants declare
            // the same port name, Map.ofList keeps the later entry.
            FSharpMap<string, PlantPortType> portMap =
                MapModule.OfList<string, PlantPortType>(
                    ListModule.Collect<PlantProgram, Tuple<string, PlantPortType>>(PlantPortCollector.Default, plants));
            // Finds the first entry of compiled.inputPlantChannels that MissingInputPredicate
            // accepts against portMap. The result is only acted on later, in RunWithEntryWork.
            FSharpOption<Tuple<string, PlantPortType, RtHils.RtSlotKind, int, int>> missingInputOpt =
                ListModule.TryFind<Tuple<string, PlantPortType, RtHils.RtSlotKind, int, int>>(
                    new MissingInputPredicate(portMap), compiled.inputPlantChannels);

            // This fires only when the plant list is empty and the bundle needs plant I/O. If
            // plants are bound but lack channels, the run falls through to the UNBOUND_PLANT_INPUT
            // check instead. This case therefore takes precedence over that one.
            if (plants.IsEmpty && compiled.requiresPlantIo)
            {
                JsonObject receipt = buildUnsupportedOrErrorReceipt(runId, ds2Source, FSharpOption<CompiledSilsRtBundle>.Some(compiled), plants, scanPeriodMs, "UNSUPPORTED", "UNBOUND_PLANT", UnboundPlantMessage);
                return new DsRtSilsRunSummary(
                    runId,
                    "UNSUPPORTED",
                    FSharpOption<string>.Some("UNBOUND_PLANT"),
                    compiled.programName,
                    compiled.corePlanSha256,
                    compiled.loadedArtifactSha256,
                    compiled.ioBindingSha256,
                    0,
                    0L,
                    false,
                    "",
                    false,
                    false,
                    false,
                    FSharpOption<string>.Some("UNBOUND_PLANT: " + UnboundPlantMessage),
                    receipt,
                    null,
                    null,
                    new JsonArray(),
                    FSharpList<string>.Cons("[DS_RT_PC][UNSUPPORTED] UNBOUND_PLANT: " + UnboundPlantMessage, FSharpList<string>.Empty));
            }

            // missingInputOpt travels with the bundle so the next stage can reject the run before
            // resolving works.
            return RunWithEntryWork(runId, documentKey, ds2Source, plants, entryWorkRef, terminalWorkRef, scanPeriodMs, maxScans, injection, captureFramesLimit, compiled, missingInputOpt, null);
        }

        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class SilsScenarioInjection :
            IEquatable<SilsScenarioInjection>,
            IStructuralEquatable,
            IComparable<SilsScenarioInjection>,
            IComparable,
            IStructuralComparable
        {
            /// <summary>
            /// Each set holds the scan numbers, as longs, on which that pulse is injected; an empty
            /// set injects nothing.
            /// </summary>
            internal FSharpSet<long> StopPulseSet;
            internal FSharpSet<long> StartPulseSet;
            /// <summary>
            /// A pair of scan numbers bounding the hold; None means no hold window.
            /// </summary>
            internal FSharpOption<Tuple<long, long>> HoldWindow;
            internal FSharpSet<long> ResetPulseSet;
            /// <summary>
            /// The override maps are keyed by scan number, and each value lists (name, value)
            /// writes for that scan in the given element type.
            /// </summary>
            internal FSharpMap<long, FSharpList<Tuple<string, int>>> IntOverrideMap;
            internal FSharpMap<long, FSharpList<Tuple<string, float>>> RealOverrideMap;
            internal FSharpMap<long, FSharpList<Tuple<string, bool>>> BoolOverrideMap;
            /// <summary>
            /// For each scan number, maps a sensor channel name to the PlantValue to substitute on
            /// that scan.
            /// </summary>
            internal FSharpMap<long, FSharpMap<string, PlantValue>> SensorOverrideMap;
            internal FSharpOption<Tuple<long, long>> DropWireWindow;

            /// <summary>
            /// The public properties are read-only views, but the backing fields are internal, so
            /// code in the same assembly can replace them after construction.
            /// </summary>
            public FSharpSet<long> StopPulseScans => StopPulseSet;

            public FSharpSet<long> StartPulseScans => StartPulseSet;

            public FSharpOption<Tuple<long, long>> HoldActiveWindowOpt => HoldWindow;

            public FSharpSet<long> ResetPulseScans => ResetPulseSet;

            public FSharpMap<long, FSharpList<Tuple<string, int>>> WritableIntOverrides => IntOverrideMap;

            public FSharpMap<long, FSharpList<Tuple<string, float>>> WritableRealOverrides => RealOverrideMap;

            public FSharpMap<long, FSharpList<Tuple<string, bool>>> WritableBoolOverrides => BoolOverrideMap;

            public FSharpMap<long, FSharpMap<string, PlantValue>> SensorChannelOverrides => SensorOverrideMap;

            public FSharpOption<Tuple<long, long>> DropWireWindowOpt => DropWireWindow;

            /// <summary>
            /// Stores every argument as given, with no null checks or validation of scan numbers or
            /// window order.
            /// </summary>
            public SilsScenarioInjection(
                FSharpSet<long> stopPulseScans,
                FSharpSet<long> startPulseScans,
                FSharpOption<Tuple<long, long>> holdActiveWindowOpt,
                FSharpSet<long> resetPulseScans,
                FSharpMap<long, FSharpList<Tuple<string, int>>> writableIntOverrides,
                FSharpMap<long, FSharpList<Tuple<string, float>>> writableRealOverrides,
                FSharpMap<long, FSharpList<Tuple<string, bool>>> writableBoolOverrides,
                FSharpMap<long, FSharpMap<string, PlantValue>> sensorChannelOverrides,
                FSharpOption<Tuple<long, long>> dropWireWindowOpt)
            {
                StopPulseSet = stopPulseScans;
                StartPulseSet = startPulseScans;
                HoldWindow = holdActiveWindowOpt;
                ResetPulseSet = resetPulseScans;
                IntOverrideMap = writableIntOverrides;
                RealOverrideMap = writableRealOverrides;
                BoolOverrideMap = writableBoolOverrides;
                SensorOverrideMap = sensorChannelOverrides;
                DropWireWindow = dropWireWindowOpt;
            }

            /// <summary>
            /// Uses F#'s %+A structured formatting, so the output lists the record's fields rather
            /// than the type name.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsScenarioInjection, string>>(
                    new PrintfFormat<FSharpFunc<SilsScenarioInjection, string>, Unit, string, string, SilsScenarioInjection>("%+A"))
                    .Invoke(this);
            }

            /// <summary>
            /// Ordering is delegated to CompareScenarioInjections with a null third argument.
            /// </summary>
            public int CompareTo(SilsScenarioInjection obj)
            {
                return CompareScenarioInjections(this, obj, null);
            }

            /// <summary>
            /// The cast throws InvalidCastException for an object of another type; a null argument
            /// passes through to the typed overload.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((SilsScenarioInjection)obj);
            }
        }
    }
}
