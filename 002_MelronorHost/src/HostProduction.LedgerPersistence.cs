/*
 * Writes a production summary to a ledger directory as five files, and supplies small F# function
 * objects used by the host's production code. persistUnlocked stamps the summary with an update
 * time, a state hash and a snapshot id built from the calculation revision and latest cursor. It
 * then writes, in order, an indented JSON summary, a checkpoint JSON, JSON-lines files for tokens
 * and fault episodes, and a CSV, and returns the stamped summary object. The remaining classes are
 * FSharpFunc subclasses. Some apply the first argument of a two-argument function and wrap the
 * partly applied result; others test or rewrite works, scan ranges, work observations or file
 * paths; and some bind a script path and stdin text until an executable name arrives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Aas;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.AasxBundle;
using Melronor.Export.CadTwinMedia;
using Melronor.Export.Electrical;
using Melronor.Export.HmiScada;
using Melronor.Export.Registry;
using Melronor.Export.TimingSafetyDiag;
using Melronor.Ir;
using Melronor.Runtime;
using static Melronor.Runtime.ProductionManagement;

namespace Melronor.Host
{
    public static partial class HostProduction
    {
        public partial class ProductionLedgerStore
        {
            /// <summary>
            /// Combines the summary with the store's cursors, tracker config, project name and
            /// source hash. Each file's content is built in full in memory before writeFileAtomicLf
            /// is called for it, and the files are written in a fixed order: summary, checkpoint,
            /// tokens, faults, CSV. The returned object is the same summaryJson that was written,
            /// including the added stamp fields.
            /// </summary>
            internal JsonObject persistUnlocked(ProductionSummarySnapshot summary)
            {
                // Creating the directory first lets the first persist into a fresh ledger path
                // succeed; it has no effect when the directory already exists.
                Directory.CreateDirectory(ledgerDir);
                // The round-trip "o" format in invariant culture gives ISO 8601 text that does not
                // vary with the machine's locale. The same string goes into both the summary and
                // the checkpoint.
                string updatedAtUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
                // The field is updated before any file is written, so if a later write throws it
                // already holds this new time.
                lastUpdatedUtcOpt = FSharpOption<string>.Some(updatedAtUtc);
                // The same hash string is written into both the summary and the checkpoint.
                string stateHash = computeSummaryStateHash(summary);
                // Builds an F# printf formatter that takes the revision and then the cursor. For
                // revision 3 and latestCursor 42 the result is "SNP-r3-c42".
                FSharpFunc<int, FSharpFunc<long, string>> snapshotFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<long, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<long, string>>, Unit, string, string, Tuple<int, long>>("SNP-r%d-c%d"));
                // SnapshotIdFormatter applies the int revision and wraps the remaining
                // long-to-string step; InvokeFast then feeds it the cursor, so both values reach
                // the format in order.
                string snapshotId = FSharpFunc<int, long>.InvokeFast<string>(new SnapshotIdFormatter(snapshotFormat), summary.CalculationRevision, latestCursor);

                JsonObject summaryJson = ProductionManagement.summaryToJsonObject(summary);
                // Stamp fields are added on top of what summaryToJsonObject produced; assigning a
                // key that already exists replaces its value.
                summaryJson["updatedAtUtc"] = HostPlcReverse.jStr(updatedAtUtc);
                summaryJson["snapshotId"] = HostPlcReverse.jStr(snapshotId);
                summaryJson["stateHash"] = HostPlcReverse.jStr(stateHash);
                // Cursors come from the store's fields, not from the summary, so they reflect the
                // store at the time of this persist.
                summaryJson["earliestCursor"] = JsonValue.Create(earliestCursor);
                summaryJson["latestCursor"] = JsonValue.Create(latestCursor);
                summaryJson["trackerConfig"] = serializeTrackerConfig(activeConfig);
                // F# represents None as null, so projectName and sourceSha256 are added only when
                // a value was recorded; otherwise these keys are left out instead of being written
                // as null.
                if (lastProjectNameOpt != null)
                {
                    summaryJson["projectName"] = HostPlcReverse.jStr(lastProjectNameOpt.Value);
                }

                if (lastSourceShaOpt != null)
                {
                    summaryJson["sourceSha256"] = HostPlcReverse.jStr(lastSourceShaOpt.Value);
                }

                // The indented output is normalised to LF line endings and ends with exactly one
                // added newline, so the file text does not depend on the platform's newline.
                writeFileAtomicLf(summaryPath, summaryJson.ToJsonString(indentedJsonOpts).Replace("\r\n", "\n") + "\n");

                // The checkpoint repeats the identity fields of the summary (snapshot id, hash,
                // revision, cursors, time) but carries no tokens or fault episodes.
                JsonObject checkpoint = new JsonObject();
                checkpoint["snapshotId"] = HostPlcReverse.jStr(snapshotId);
                checkpoint["stateHash"] = HostPlcReverse.jStr(stateHash);
                checkpoint["calculationRevision"] = JsonValue.Create(summary.CalculationRevision);
                checkpoint["earliestCursor"] = JsonValue.Create(earliestCursor);
                checkpoint["latestCursor"] = JsonValue.Create(latestCursor);
                FSharpOption<long> durableWatermark = summary.ObservationWatermarkMsOpt;
                // A None watermark is written as an explicit JSON null, so this key is present in
                // every checkpoint, unlike the optional keys in the summary.
                checkpoint["durableWatermarkMs"] = durableWatermark == null ? null : JsonValue.Create(durableWatermark.Value);
                FSharpOption<long> projectionWatermark = summary.ObservationWatermarkMsOpt;
                checkpoint["projectionWatermarkMs"] = projectionWatermark == null ? null : JsonValue.Create(projectionWatermark.Value);
                checkpoint["updatedAtUtc"] = HostPlcReverse.jStr(updatedAtUtc);
                writeFileAtomicLf(checkpointsPath, checkpoint.ToJsonString(indentedJsonOpts).Replace("\r\n", "\n") + "\n");

                // Tokens are written one JSON object per line, each serialised with
                // HostSerializers.jsonOptions and ended by '\n'. With no tokens the file is
                // written as an empty string.
                StringBuilder tokenLines = new StringBuilder();
                foreach (ProductTokenTiming token in summary.Tokens)
                {
                    // Replacing CRLF keeps any line break the serializer emits as a single LF; the
                    // record separator itself comes from the Append.
                    string line = ProductionManagement.tokenToJsonObject(token).ToJsonString(HostSerializers.jsonOptions).Replace("\r\n", "\n");
                    tokenLines.Append(line).Append('\n');
                }

                // The token file is rewritten in full on each persist, not appended to.
                writeFileAtomicLf(tokensJsonlPath, tokenLines.ToString());

                // Fault episodes use the same JSON-lines layout as tokens, and an empty list
                // likewise gives an empty file.
                StringBuilder faultLines = new StringBuilder();
                foreach (EvdazaFaultEpisode episode in summary.FaultEpisodes)
                {
                    string line = ProductionManagement.episodeToJsonObject(episode).ToJsonString(HostSerializers.jsonOptions).Replace("\r\n", "\n");
                    faultLines.Append(line).Append('\n');
                }

                writeFileAtomicLf(faultsJsonlPath, faultLines.ToString());
                // The CSV text from summaryToCsv is written as returned, without the CRLF
                // replacement applied to the JSON files.
                writeFileAtomicLf(csvPath, ProductionManagement.summaryToCsv(summary));
                return summaryJson;
            }
        }

        /// <summary>
        /// Forwards a long argument to the wrapped long-to-string function and returns its result
        /// unchanged; LongCurriedOuter returns it as the second stage of a two-long function.
        /// </summary>
        [Serializable]
        internal sealed class LongForwardOne : global::Microsoft.FSharp.Core.FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<long, string> InnerFunction;

            [DebuggerNonUserCode]
            internal LongForwardOne(global::Microsoft.FSharp.Core.FSharpFunc<long, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(long value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first long of a curried two-long function and wraps the returned second
        /// stage in LongForwardOne, so each call yields a new one-argument function for that first
        /// value.
        /// </summary>
        [Serializable]
        internal sealed class LongCurriedOuter : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal LongCurriedOuter(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<long, string> Invoke(long value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<long, string> inner = InnerFunction.Invoke(value);
                return new global::Melronor.Host.HostProduction.LongForwardOne(inner);
            }
        }

        /// <summary>
        /// Pass-through for the long-to-string stage that IntLongCurried hands back.
        /// </summary>
        [Serializable]
        internal sealed class LongForwardTwo : global::Microsoft.FSharp.Core.FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<long, string> InnerFunction;

            [DebuggerNonUserCode]
            internal LongForwardTwo(global::Microsoft.FSharp.Core.FSharpFunc<long, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(long value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Same two-stage shape as SnapshotIdFormatter: the int is applied to the inner function
        /// and the long-to-string remainder is wrapped in LongForwardTwo.
        /// </summary>
        [Serializable]
        internal sealed class IntLongCurried : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal IntLongCurried(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<long, string> Invoke(int value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<long, string> inner = InnerFunction.Invoke(value);
                return new global::Melronor.Host.HostProduction.LongForwardTwo(inner);
            }
        }

        /// <summary>
        /// Pass-through for the int-to-string stage returned by IntIntCurried.
        /// </summary>
        [Serializable]
        internal sealed class IntForward : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]
            internal IntForward(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(int value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Curried two-int function: Invoke applies the first int and wraps the remaining stage in
        /// IntForward.
        /// </summary>
        [Serializable]
        internal sealed class IntIntCurried : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal IntIntCurried(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner = InnerFunction.Invoke(value);
                return new global::Melronor.Host.HostProduction.IntForward(inner);
            }
        }

        /// <summary>
        /// Pass-through for the stage returned by LongCurriedTwo.
        /// </summary>
        [Serializable]
        internal sealed class LongForwardThree : global::Microsoft.FSharp.Core.FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<long, string> InnerFunction;

            [DebuggerNonUserCode]
            internal LongForwardThree(global::Microsoft.FSharp.Core.FSharpFunc<long, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(long value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first long and wraps the result in LongForwardThree; apart from the wrapper
        /// type it behaves like LongCurriedOuter.
        /// </summary>
        [Serializable]
        internal sealed class LongCurriedTwo : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal LongCurriedTwo(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<long, string> Invoke(long value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<long, string> inner = InnerFunction.Invoke(value);
                return new global::Melronor.Host.HostProduction.LongForwardThree(inner);
            }
        }

        /// <summary>
        /// Holds the cursor step of the snapshot-id format: when invoked with latestCursor it
        /// yields the finished id string.
        /// </summary>
        [Serializable]
        internal sealed class LongForwardFour : global::Microsoft.FSharp.Core.FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<long, string> InnerFunction;

            [DebuggerNonUserCode]
            internal LongForwardFour(global::Microsoft.FSharp.Core.FSharpFunc<long, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(long value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Wraps the "SNP-r%d-c%d" formatter for persistUnlocked. Invoke takes the calculation
        /// revision and returns a LongForwardFour that waits for the cursor.
        /// </summary>
        [Serializable]
        internal sealed class SnapshotIdFormatter : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal SnapshotIdFormatter(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<long, string> Invoke(int value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<long, string> inner = InnerFunction.Invoke(value);
                return new global::Melronor.Host.HostProduction.LongForwardFour(inner);
            }
        }

        /// <summary>
        /// Tests whether an IR work is the one named by Target, trying four forms in turn: plain
        /// Id, QualifiedId, QualifiedId with the project name as prefix, and SourceName. For
        /// project "Line1" and target "Press", a work whose QualifiedId is "Line1.Press" matches
        /// through the third test. Static string.Equals is ordinal and case-sensitive, and a null
        /// Target matches only null fields.
        /// </summary>
        [Serializable]
        internal sealed class WorkMatchPredicate : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// Only its ProjectName is read, to build the prefixed form of Target.
            /// </summary>
            public ControlProjectIr ProjectIr;

            public string Target;

            [DebuggerNonUserCode]
            internal WorkMatchPredicate(ControlProjectIr projectIr, string target)
            {
                this.ProjectIr = projectIr;
                this.Target = target;
            }

            public override bool Invoke(IrWork w)
            {
                if (string.Equals(w.Id, Target) || string.Equals(w.QualifiedId, Target) || string.Equals(w.QualifiedId, ProjectIr.ProjectName + "." + Target))
                {
                    return true;
                }
                return string.Equals(w.SourceName, Target);
            }
        }

        /// <summary>
        /// True when the scan number lies in the rule's inclusive range from FromScanValue to
        /// ToScanValue. With From 10 and To 20, scans 10 and 20 match and 21 does not; if From is
        /// greater than To, no scan matches.
        /// </summary>
        [Serializable]
        internal sealed class ScanWithinRulePredicate : global::Microsoft.FSharp.Core.FSharpFunc<FaultInjectionRule, bool>
        {
            /// <summary>
            /// The scan number under test, fixed when the predicate is built.
            /// </summary>
            public int scan;

            [DebuggerNonUserCode]
            internal ScanWithinRulePredicate(int scan)
            {
                this.scan = scan;
            }

            public override bool Invoke(FaultInjectionRule r)
            {
                if (scan >= r.FromScanValue)
                {
                    return scan <= r.ToScanValue;
                }
                return false;
            }
        }

        /// <summary>
        /// Acts on the observation whose WorkId or QualifiedId equals the rule's target. It raises
        /// ElapsedMs to at least the watchdog time and passes true in the FaultHs03 position,
        /// copying the other fields. Observations that do not match are returned as the same
        /// object.
        /// </summary>
        [Serializable]
        internal sealed class WatchdogFloorMapper : global::Microsoft.FSharp.Core.FSharpFunc<WorkScanObservation, WorkScanObservation>
        {
            public FaultInjectionRule Rule;

            [DebuggerNonUserCode]
            internal WatchdogFloorMapper(FaultInjectionRule rule)
            {
                this.Rule = rule;
            }

            public override WorkScanObservation Invoke(WorkScanObservation w)
            {
                if (string.Equals(w.WorkId, Rule.TargetWorkIdText) || string.Equals(w.QualifiedId, Rule.TargetWorkIdText))
                {
                    // The floor is max(WatchdogMs, 1). With WatchdogMs 500 and ElapsedMs 120,
                    // ElapsedMs becomes 500, while an ElapsedMs of 700 is kept. With WatchdogMs 0
                    // the forced value is still at least 1.
                    int watchdogFloor = 1 < w.WatchdogMs ? w.WatchdogMs : 1;
                    int elapsedMs = w.ElapsedMs < watchdogFloor ? watchdogFloor : w.ElapsedMs;
                    // WatchdogMs itself is copied unchanged; only ElapsedMs and the fault flag
                    // differ from the input.
                    return new WorkScanObservation(w.WorkId, w.QualifiedId, w.WorkName, w.SystemName, w.FlowName, w.StageId, w.Phase, w.TokenRootId, w.ExecId, elapsedMs, w.DurationMs, w.WatchdogMs, w.OutputIntent, true, w.WhileHold, w.InterlockBlocked, w.ZoneMutexBlocked, w.CallWaiting, w.JoinWaiting, w.DownstreamGuardBlocked, w.DownstreamOccupied, w.HasOutgoingTransfer, w.SoftOmegaOpt, w.V2Opt);
                }
                return w;
            }
        }

        /// <summary>
        /// For the targeted work, sets SoftOmegaOpt to Some(omVal) whether or not a value was
        /// already present. All other fields, and all non-matching observations, are left
        /// unchanged.
        /// </summary>
        [Serializable]
        internal sealed class SoftOmegaOverrideMapper : global::Microsoft.FSharp.Core.FSharpFunc<WorkScanObservation, WorkScanObservation>
        {
            public FaultInjectionRule Rule;

            /// <summary>
            /// The value forced into SoftOmegaOpt for the matching observation.
            /// </summary>
            public double omVal;

            [DebuggerNonUserCode]
            internal SoftOmegaOverrideMapper(FaultInjectionRule rule, double omVal)
            {
                this.Rule = rule;
                this.omVal = omVal;
            }

            public override WorkScanObservation Invoke(WorkScanObservation w)
            {
                if (string.Equals(w.WorkId, Rule.TargetWorkIdText) || string.Equals(w.QualifiedId, Rule.TargetWorkIdText))
                {
                    return new WorkScanObservation(w.WorkId, w.QualifiedId, w.WorkName, w.SystemName, w.FlowName, w.StageId, w.Phase, w.TokenRootId, w.ExecId, w.ElapsedMs, w.DurationMs, w.WatchdogMs, w.OutputIntent, w.FaultHs03, w.WhileHold, w.InterlockBlocked, w.ZoneMutexBlocked, w.CallWaiting, w.JoinWaiting, w.DownstreamGuardBlocked, w.DownstreamOccupied, w.HasOutgoingTransfer, FSharpOption<double>.Some(omVal), w.V2Opt);
                }

                return w;
            }
        }

        /// <summary>
        /// Wraps File.Exists as an F# function. It holds no state, so the shared Instance can be
        /// reused instead of constructing new ones.
        /// </summary>
        [Serializable]
        internal sealed class FileExistsPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            [DebuggerNonUserCode]
            internal FileExistsPredicate()
            {
            }

            /// <summary>
            /// File.Exists returns false rather than throwing for null, empty or inaccessible
            /// paths, and also returns false for a directory.
            /// </summary>
            public override bool Invoke(string path)
            {
                return File.Exists(path);
            }

            internal static readonly FileExistsPredicate Instance = new FileExistsPredicate();
        }

        /// <summary>
        /// Pass-through for the string-to-string stage that IntStringCurried returns.
        /// </summary>
        [Serializable]
        internal sealed class StringForward : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

            [DebuggerNonUserCode]
            internal StringForward(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Curried int-then-string function: the int is applied and the remaining string-to-string
        /// stage is wrapped in StringForward.
        /// </summary>
        [Serializable]
        internal sealed class IntStringCurried : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal IntStringCurried(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = InnerFunction.Invoke(value);
                return new global::Melronor.Host.HostProduction.StringForward(inner);
            }
        }

        [Serializable]
        internal sealed partial class ScriptInvocationClosure : global::Microsoft.FSharp.Core.FSharpFunc<IEnumerable<string>, FSharpResult<JsonObject, string>>
        {
            /// <summary>
            /// Script path, set once in the constructor together with stdinText and exeName.
            /// </summary>
            public string scriptPath;

            public string stdinText;

            public string exeName;

            [DebuggerNonUserCode]
            internal ScriptInvocationClosure(string scriptPath, string stdinText, string exeName)
            {
                this.scriptPath = scriptPath;
                this.stdinText = stdinText;
                this.exeName = exeName;
            }
        }

        /// <summary>
        /// Adapts a runner that takes IEnumerable&lt;string&gt; so that it accepts an F# list.
        /// FSharpList&lt;string&gt; implements IEnumerable&lt;string&gt;, so the list is passed as
        /// is, and the Ok JsonObject or Error string result is returned unchanged.
        /// </summary>
        [Serializable]
        internal sealed class ArgListForwardOne : global::Microsoft.FSharp.Core.FSharpFunc<FSharpList<string>, FSharpResult<JsonObject, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<IEnumerable<string>, FSharpResult<JsonObject, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal ArgListForwardOne(global::Microsoft.FSharp.Core.FSharpFunc<IEnumerable<string>, FSharpResult<JsonObject, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpResult<JsonObject, string> Invoke(FSharpList<string> arguments)
            {
                return InnerFunction.Invoke(arguments);
            }
        }

        /// <summary>
        /// Binds scriptPath and stdinText first and waits for the executable name. Invoke builds a
        /// runner through CreateScriptRunner with all three values and wraps it in
        /// ArgListForwardOne, so the last stage takes the argument list. Each Invoke creates a new
        /// runner.
        /// </summary>
        [Serializable]
        internal sealed class ScriptArgsBinder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<FSharpList<string>, FSharpResult<JsonObject, string>>>
        {
            public string scriptPath;

            public string stdinText;

            [DebuggerNonUserCode]
            internal ScriptArgsBinder(string scriptPath, string stdinText)
            {
                this.scriptPath = scriptPath;
                this.stdinText = stdinText;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<FSharpList<string>, FSharpResult<JsonObject, string>> Invoke(string exeName)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<IEnumerable<string>, FSharpResult<JsonObject, string>> runner = global::Melronor.Host.HostProduction.CreateScriptRunner(scriptPath, stdinText, exeName);
                return new global::Melronor.Host.HostProduction.ArgListForwardOne(runner);
            }
        }

        /// <summary>
        /// Same list-to-sequence adapter as ArgListForwardOne, as a separate type.
        /// </summary>
        [Serializable]
        internal sealed class ArgListForwardTwo : global::Microsoft.FSharp.Core.FSharpFunc<FSharpList<string>, FSharpResult<JsonObject, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<IEnumerable<string>, FSharpResult<JsonObject, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal ArgListForwardTwo(global::Microsoft.FSharp.Core.FSharpFunc<IEnumerable<string>, FSharpResult<JsonObject, string>> innerFunction)
            {
                this.InnerFunction = innerFunction;
            }

            public override FSharpResult<JsonObject, string> Invoke(FSharpList<string> arguments)
            {
                return InnerFunction.Invoke(arguments);
            }
        }

        [Serializable]
        internal sealed partial class ScriptClosureFactory : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<FSharpList<string>, FSharpResult<JsonObject, string>>>
        {
            /// <summary>
            /// Holds the same two bound values as ScriptArgsBinder; the type maps an executable
            /// name to a function over the argument list.
            /// </summary>
            public string scriptPath;

            public string stdinText;

            [DebuggerNonUserCode]
            internal ScriptClosureFactory(string scriptPath, string stdinText)
            {
                this.scriptPath = scriptPath;
                this.stdinText = stdinText;
            }
        }
    }
}
