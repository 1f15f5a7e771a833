/*
 * Holds the state of a production ledger (its file paths, the active tracker configuration, the
 * tracker, optional last-seen metadata, cursor bounds and an idempotency cache) and converts that
 * configuration to and from JSON. serializeTrackerConfig writes nine named fields.
 * deserializeTrackerConfig reads the same names back and replaces any missing or null field with
 * the matching value in ProductionManagement.defaultConfig, so a written config round-trips and a
 * partial object still loads. Three closure classes take a curried string-producing function one
 * argument at a time: IntArgBinderStep10 passes an int on and wraps the rest in
 * LongArgBinderStep20, which passes a long on and wraps in LongArgBinderStep30, which passes
 * another long on and hands the remainder to OptionalDoubleBinder. ExecutionModeFilter is a
 * predicate over JSON objects that accepts those whose executionMode string equals a stored value.
 */
namespace Melronor.Host
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text.Json.Nodes;
    using System.Text.Json.Serialization;
    using Microsoft.FSharp.Core;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.Hosting;
    using Melronor.Runtime;
    using static Melronor.Runtime.ProductionManagement;

    public static partial class HostProduction
    {
        [System.Serializable]
        public partial class ProductionLedgerStore
        {
            /// <summary>
            /// Gate for synchronizing access to the store.
            /// </summary>
            internal object gate;
            
            /// <summary>
            /// Ledger directory path for persistence.
            /// </summary>
            internal string ledgerDir;
            
            /// <summary>Full path to the summary file.</summary>
            internal string summaryPath;
            /// <summary>Full path to the events JSONL file.</summary>
            internal string eventsJsonlPath;
            /// <summary>Full path to the corrections JSONL file.</summary>
            internal string correctionsJsonlPath;
            /// <summary>Full path to the checkpoints file.</summary>
            internal string checkpointsPath;
            /// <summary>Full path to the tokens JSONL file.</summary>
            internal string tokensJsonlPath;
            /// <summary>Full path to the faults JSONL file.</summary>
            internal string faultsJsonlPath;
            /// <summary>Full path to the CSV file.</summary>
            internal string csvPath;

            /// <summary>
            /// Directory path containing all ledger files. Read-only.
            /// </summary>
            public string LedgerDirectory { get { return this.ledgerDir; } }
            /// <summary>
            /// Full path to the summary file. Read-only.
            /// </summary>
            public string SummaryPath { get { return this.summaryPath; } }
            /// <summary>
            /// Full path to the events JSONL file. Read-only.
            /// </summary>
            public string EventsJsonlPath { get { return this.eventsJsonlPath; } }
            /// <summary>
            /// Full path to the corrections JSONL file. Read-only.
            /// </summary>
            public string CorrectionsJsonlPath { get { return this.correctionsJsonlPath; } }
            /// <summary>
            /// Full path to the checkpoints file. Read-only.
            /// </summary>
            public string CheckpointsPath { get { return this.checkpointsPath; } }
            /// <summary>
            /// Full path to the tokens JSONL file. Read-only.
            /// </summary>
            public string TokensJsonlPath { get { return this.tokensJsonlPath; } }
            /// <summary>
            /// Full path to the faults JSONL file. Read-only.
            /// </summary>
            public string FaultsJsonlPath { get { return this.faultsJsonlPath; } }
            /// <summary>
            /// Full path to the CSV file. Read-only.
            /// </summary>
            public string CsvPath { get { return this.csvPath; } }
            
            /// <summary>
            /// Tracker configuration for the session. Mutable.
            /// </summary>
            internal TrackerConfig activeConfig;
            /// <summary>
            /// Tracker instance managing state, counters, and events.
            /// </summary>
            internal Tracker tracker;
            
            /// <summary>
            /// UTC timestamp of last update. Optional.
            /// </summary>
            internal FSharpOption<string> lastUpdatedUtcOpt;
            
            /// <summary>
            /// Project name. Optional.
            /// </summary>
            internal FSharpOption<string> lastProjectNameOpt;
            
            /// <summary>
            /// Source SHA hash. Optional.
            /// </summary>
            internal FSharpOption<string> lastSourceShaOpt;
            
            /// <summary>
            /// Earliest cursor. Mutable.
            /// </summary>
            internal long earliestCursor;
            /// <summary>
            /// Latest cursor. Mutable.
            /// </summary>
            internal long latestCursor;
            
            /// <summary>
            /// Idempotency cache: key → cached value.
            /// </summary>
            internal Dictionary<string, string> idempotencyCache;

            /// <summary>Serialize a TrackerConfig to a JSON object for persistence.</summary>
            internal JsonObject serializeTrackerConfig(TrackerConfig cfg)
            {
                // Builds a flat JSON object whose keys are exactly the names
                // deserializeTrackerConfig looks up. Renaming a key here without renaming it there
                // makes that field fall back to its default on reload, with no error.
                JsonObject localJsonObject;
                var node = new JsonObject();
                localJsonObject = node;
                // The numeric fields go in as JSON numbers through JsonValue.Create, so the reader
                // can take each back with GetValue of the matching numeric type.
                localJsonObject["standardCycleTimeMs"] = JsonValue.Create(cfg.StandardCycleTimeMs);
                localJsonObject["plannedMaintTimeMs"] = JsonValue.Create(cfg.PlannedMaintTimeMs);
                localJsonObject["softOmegaFaultThreshold"] = JsonValue.Create(cfg.SoftOmegaFaultThreshold);
                localJsonObject["silentStopThresholdMs"] = JsonValue.Create(cfg.SilentStopThresholdMs);
                localJsonObject["recoveryStabilityMs"] = JsonValue.Create(cfg.RecoveryStabilityMs);
                // The three string fields (executionId, producerId and executionMode) are
                // converted with HostPlcReverse.jStr instead of JsonValue.Create. The reader takes
                // each back with GetValue<string>.
                localJsonObject["executionId"] = HostPlcReverse.jStr(cfg.ExecutionId);
                localJsonObject["producerId"] = HostPlcReverse.jStr(cfg.ProducerId);
                // sourceEpoch is written from an int and read back with GetValue<int>, so the two
                // sides agree on its width.
                localJsonObject["sourceEpoch"] = JsonValue.Create(cfg.SourceEpoch);
                localJsonObject["executionMode"] = HostPlcReverse.jStr(cfg.ExecutionMode);
                return localJsonObject;
            }

            /// <summary>Deserialize a TrackerConfig from persisted JSON (with defaults for missing fields).</summary>
            internal TrackerConfig deserializeTrackerConfig(JsonObject co)
            {
                // One node variable is reused for every field, and each field follows the same
                // steps. The value is read only when the key is present and its node is non-null;
                // otherwise the matching field of ProductionManagement.defaultConfig is used. A
                // JSON null literal is held in a JsonObject as a null node, so an explicit null
                // and a missing key both end with the default. A present value of the wrong kind,
                // such as a string where a number is expected, is not caught here, and GetValue
                // throws.
                JsonNode jsonNode;
                double standardCycleTimeMs;
                if (co.ContainsKey("standardCycleTimeMs"))
                {
                    jsonNode = co["standardCycleTimeMs"];
                    int flag;
                    // flag is 1 for a null node and 0 for a usable one. Only 0 leads to reading
                    // the value, and the same flag scheme repeats for each field below.
                    if ((object)jsonNode == null)
                    {
                        flag = 1;
                    }
                    else
                    {
                        flag = 0;
                    }

                    if (flag == 0)
                    {
                        // Example: for an input object holding only standardCycleTimeMs 1500, this
                        // yields 1500.0. Every other field is absent from that object and takes
                        // its default.
                        standardCycleTimeMs = co["standardCycleTimeMs"].GetValue<double>();
                    }
                    else
                    {
                        // Reached when the key is present but holds JSON null.
                        standardCycleTimeMs = ProductionManagement.defaultConfig.StandardCycleTimeMs;
                    }
                }
                else
                {
                    // Reached when the key is absent, for instance in an object written before
                    // this field was stored.
                    standardCycleTimeMs = ProductionManagement.defaultConfig.StandardCycleTimeMs;
                }

                long plannedMaintTimeMs;
                if (co.ContainsKey("plannedMaintTimeMs"))
                {
                    jsonNode = co["plannedMaintTimeMs"];
                    int flag2;
                    if ((object)jsonNode == null)
                    {
                        flag2 = 1;
                    }
                    else
                    {
                        flag2 = 0;
                    }

                    if (flag2 == 0)
                    {
                        // Read with GetValue<long>, which throws rather than falling back when the
                        // stored number cannot be read as a long.
                        plannedMaintTimeMs = co["plannedMaintTimeMs"].GetValue<long>();
                    }
                    else
                    {
                        // A null plannedMaintTimeMs takes the default, just as a missing one does.
                        plannedMaintTimeMs = ProductionManagement.defaultConfig.PlannedMaintTimeMs;
                    }
                }
                else
                {
                    plannedMaintTimeMs = ProductionManagement.defaultConfig.PlannedMaintTimeMs;
                }

                double softOmegaFaultThreshold;
                if (co.ContainsKey("softOmegaFaultThreshold"))
                {
                    jsonNode = co["softOmegaFaultThreshold"];
                    int flag3;
                    if ((object)jsonNode == null)
                    {
                        flag3 = 1;
                    }
                    else
                    {
                        flag3 = 0;
                    }

                    if (flag3 == 0)
                    {
                        // Like standardCycleTimeMs, this field is a double, so both a whole number
                        // such as 3 and a fractional one such as 0.25 can be read.
                        softOmegaFaultThreshold = co["softOmegaFaultThreshold"].GetValue<double>();
                    }
                    else
                    {
                        softOmegaFaultThreshold = ProductionManagement.defaultConfig.SoftOmegaFaultThreshold;
                    }
                }
                else
                {
                    softOmegaFaultThreshold = ProductionManagement.defaultConfig.SoftOmegaFaultThreshold;
                }

                int silentStopThresholdMs;
                if (co.ContainsKey("silentStopThresholdMs"))
                {
                    jsonNode = co["silentStopThresholdMs"];
                    int flag4;
                    if ((object)jsonNode == null)
                    {
                        flag4 = 1;
                    }
                    else
                    {
                        flag4 = 0;
                    }

                    if (flag4 == 0)
                    {
                        // silentStopThresholdMs and sourceEpoch are the only int fields. A stored
                        // number outside the int range makes GetValue<int> throw instead of being
                        // truncated.
                        silentStopThresholdMs = co["silentStopThresholdMs"].GetValue<int>();
                    }
                    else
                    {
                        silentStopThresholdMs = ProductionManagement.defaultConfig.SilentStopThresholdMs;
                    }
                }
                else
                {
                    silentStopThresholdMs = ProductionManagement.defaultConfig.SilentStopThresholdMs;
                }

                long recoveryStabilityMs;
                if (co.ContainsKey("recoveryStabilityMs"))
                {
                    jsonNode = co["recoveryStabilityMs"];
                    int flag5;
                    if ((object)jsonNode == null)
                    {
                        flag5 = 1;
                    }
                    else
                    {
                        flag5 = 0;
                    }

                    if (flag5 == 0)
                    {
                        // Read as a long, the same way as plannedMaintTimeMs.
                        recoveryStabilityMs = co["recoveryStabilityMs"].GetValue<long>();
                    }
                    else
                    {
                        recoveryStabilityMs = ProductionManagement.defaultConfig.RecoveryStabilityMs;
                    }
                }
                else
                {
                    recoveryStabilityMs = ProductionManagement.defaultConfig.RecoveryStabilityMs;
                }

                string executionId;
                if (co.ContainsKey("executionId"))
                {
                    jsonNode = co["executionId"];
                    int flag6;
                    if ((object)jsonNode == null)
                    {
                        flag6 = 1;
                    }
                    else
                    {
                        flag6 = 0;
                    }

                    if (flag6 == 0)
                    {
                        // String fields are read with GetValue<string>. A number stored under this
                        // key makes the call throw, whereas a JSON null falls back to the default.
                        executionId = co["executionId"].GetValue<string>();
                    }
                    else
                    {
                        executionId = ProductionManagement.defaultConfig.ExecutionId;
                    }
                }
                else
                {
                    executionId = ProductionManagement.defaultConfig.ExecutionId;
                }

                string producerId;
                if (co.ContainsKey("producerId"))
                {
                    jsonNode = co["producerId"];
                    int flag7;
                    if ((object)jsonNode == null)
                    {
                        flag7 = 1;
                    }
                    else
                    {
                        flag7 = 0;
                    }

                    if (flag7 == 0)
                    {
                        // producerId follows the same null-or-missing fallback as executionId.
                        producerId = co["producerId"].GetValue<string>();
                    }
                    else
                    {
                        producerId = ProductionManagement.defaultConfig.ProducerId;
                    }
                }
                else
                {
                    producerId = ProductionManagement.defaultConfig.ProducerId;
                }

                int sourceEpoch;
                if (co.ContainsKey("sourceEpoch"))
                {
                    jsonNode = co["sourceEpoch"];
                    int flag8;
                    if ((object)jsonNode == null)
                    {
                        flag8 = 1;
                    }
                    else
                    {
                        flag8 = 0;
                    }

                    if (flag8 == 0)
                    {
                        // Read as an int, matching the int written by serializeTrackerConfig.
                        sourceEpoch = co["sourceEpoch"].GetValue<int>();
                    }
                    else
                    {
                        sourceEpoch = ProductionManagement.defaultConfig.SourceEpoch;
                    }
                }
                else
                {
                    sourceEpoch = ProductionManagement.defaultConfig.SourceEpoch;
                }

                string executionMode;
                if (co.ContainsKey("executionMode"))
                {
                    jsonNode = co["executionMode"];
                    int flag9;
                    if ((object)jsonNode == null)
                    {
                        flag9 = 1;
                    }
                    else
                    {
                        flag9 = 0;
                    }

                    if (flag9 == 0)
                    {
                        // ExecutionModeFilter matches JSON objects on this same key and compares
                        // the value exactly. A mode read here must therefore be spelled the same
                        // way as the value it is filtered against.
                        executionMode = co["executionMode"].GetValue<string>();
                    }
                    else
                    {
                        executionMode = ProductionManagement.defaultConfig.ExecutionMode;
                    }
                }
                else
                {
                    executionMode = ProductionManagement.defaultConfig.ExecutionMode;
                }

                // Arguments go positionally in the order standardCycleTimeMs through
                // executionMode, which matches the key order of serializeTrackerConfig. Adjacent
                // parameters of the same type, such as the strings executionId and producerId,
                // would still compile if swapped, so their order has to be checked by hand.
                return new TrackerConfig(
                    standardCycleTimeMs,
                    plannedMaintTimeMs,
                    softOmegaFaultThreshold,
                    silentStopThresholdMs,
                    recoveryStabilityMs,
                    executionId,
                    producerId,
                    sourceEpoch,
                    executionMode);
            }
        }

        /// <summary>
        /// Third link of the argument-forwarding chain. It receives a long, applies it to the
        /// wrapped function and wraps what remains in OptionalDoubleBinder. The remaining function
        /// still ends with two optional doubles and a string result.
        /// </summary>
        [System.Serializable]
        internal sealed class LongArgBinderStep30 : FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>>
        {
            /// <summary>
            /// The wrapped curried function. It has the same type as this class, so the wrapper can
            /// stand wherever the bare function could.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>> nextStage;

            /// <summary>
            /// Created by LongArgBinderStep20.Invoke with the partial application that it has just
            /// made.
            /// </summary>
            [DebuggerNonUserCode]
            internal LongArgBinderStep30(FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>> nextStage)
            {
                this.nextStage = nextStage;
            }

            /// <summary>
            /// Each call takes exactly one argument. The partially applied result is wrapped again
            /// rather than returned bare, so that the following argument also passes through a
            /// wrapper.
            /// </summary>
            public override FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>> Invoke(long arg30)
            {
                // Applies the argument first; only the resulting smaller function is handed to
                // OptionalDoubleBinder.
                return new HostProduction.OptionalDoubleBinder(this.nextStage.Invoke(arg30));
            }
        }

        /// <summary>
        /// Second link. It has the same shape as LongArgBinderStep30 but takes one more long
        /// parameter: it passes its argument on and wraps the rest in LongArgBinderStep30.
        /// </summary>
        [System.Serializable]
        internal sealed class LongArgBinderStep20 : FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>>>
        {
            /// <summary>
            /// Same type as this class, one parameter longer than the function that
            /// LongArgBinderStep30 wraps.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>>> nextStage;

            /// <summary>
            /// Created by IntArgBinderStep10.Invoke from the function left after its int argument.
            /// </summary>
            [DebuggerNonUserCode]
            internal LongArgBinderStep20(FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>>> nextStage)
            {
                this.nextStage = nextStage;
            }

            /// <summary>
            /// Consumes one long and returns a function one parameter shorter.
            /// </summary>
            public override FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>> Invoke(long arg20)
            {
                // Example: with wrapped function g, applying this object to 5 returns
                // LongArgBinderStep30 wrapping g(5).
                return new HostProduction.LongArgBinderStep30(this.nextStage.Invoke(arg20));
            }
        }

        /// <summary>
        /// Entry of the chain. Wrapping a curried function in IntArgBinderStep10 gives a function
        /// of the same type. Applying it to an int, then a long, then another long passes through
        /// IntArgBinderStep10, LongArgBinderStep20 and LongArgBinderStep30 in turn before
        /// OptionalDoubleBinder takes over. Example: with wrapped function f, applying the wrapper
        /// to 7 returns LongArgBinderStep20 wrapping f(7).
        /// </summary>
        [System.Serializable]
        internal sealed class IntArgBinderStep10 : FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>>>>
        {
            /// <summary>
            /// The full curried function whose leading parameter is an int; its trailing parameters
            /// are two optional doubles, and it yields a string.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>>>> nextStage;

            /// <summary>
            /// Stores the function unchanged; no argument is applied until Invoke is called.
            /// </summary>
            [DebuggerNonUserCode]
            internal IntArgBinderStep10(FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>>>> nextStage)
            {
                this.nextStage = nextStage;
            }

            /// <summary>
            /// Consumes the int and returns the rest of the chain, starting with a long parameter.
            /// </summary>
            public override FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>>> Invoke(int arg10)
            {
                // The int is applied before wrapping, so LongArgBinderStep20 sees only the
                // remaining parameters.
                return new HostProduction.LongArgBinderStep20(this.nextStage.Invoke(arg10));
            }
        }

        /// <summary>
        /// F# predicate over JSON objects. It returns true when an object's executionMode equals
        /// the value captured at construction.
        /// </summary>
        [System.Serializable]
        internal sealed class ExecutionModeFilter : FSharpFunc<JsonObject, bool>
        {
            /// <summary>
            /// Value to match, used exactly as captured. Any change of case or spacing has to be
            /// made before construction, because the comparison makes none.
            /// </summary>
            public string norm;

            [DebuggerNonUserCode]
            internal ExecutionModeFilter(string norm)
            {
                // Captured once; every later Invoke compares against this same value.
                this.norm = norm;
            }

            /// <summary>
            /// string.Equals on two strings is ordinal and case-sensitive, so a captured value of
            /// Live rejects an object whose executionMode is live. Two nulls compare equal. Each
            /// object must carry an executionMode key holding a string; otherwise the indexer
            /// yields null or GetValue throws, instead of the predicate returning false.
            /// </summary>
            public override bool Invoke(JsonObject m)
            {
                return string.Equals(m["executionMode"].GetValue<string>(), norm);
            }
        }
    }
}
