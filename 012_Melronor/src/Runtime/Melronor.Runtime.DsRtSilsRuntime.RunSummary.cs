/*
 * Holds an immutable summary record of one run, plus small function objects passed to F# list, map
 * and option helpers. The record takes twenty values in its constructor, keeps them in private
 * fields and exposes them through read-only properties. It hashes and compares by run id first and
 * then through helper routines; ToString prints the whole record in F# structured format. The
 * function objects filter and format diagnostics, pick plant ports or I/O channel bindings by
 * direction and optional values, look up bool slot indices in a compiled runtime bundle, and match
 * works by id and system kind. A chain of curried wrappers feeds format arguments in one at a
 * time.
 */
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class DsRtSilsRuntime
    {
        public sealed partial class DsRtSilsRunSummary : IEquatable<DsRtSilsRunSummary>, IStructuralEquatable
        {
            /// <summary>
            /// Returns the field the constructor fills from reasonCodeOpt; F# None arrives here as
            /// null, so null means no reason code was given.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public FSharpOption<string> ReasonCodeOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return failureReason;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public string ProgramName
            {
                [DebuggerNonUserCode]
                get
                {
                    return programName;
                }
            }

            /// <summary>
            /// Hash strings are stored exactly as passed in; nothing here checks their length,
            /// casing or format.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public string CorePlanSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return corePlanSha256;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public string LoadedArtifactSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return loadedArtifactSha256;
                }
            }

            /// <summary>
            /// Returns the field the constructor fills from its ioBindingSha256 argument, so this
            /// yields the I/O binding hash passed in despite the field's name.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public string IoBindingSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return artifactDirectory;
                }
            }

            /// <summary>
            /// Backed by the field set from the usesModelStep constructor argument; the int is
            /// stored as given.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public int UsesModelStep
            {
                [DebuggerNonUserCode]
                get
                {
                    return stepCount;
                }
            }

            /// <summary>
            /// Backed by the field set from the totalScans constructor argument, so this is the
            /// scan count passed in, not a tick measurement taken here.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public long TotalScans
            {
                [DebuggerNonUserCode]
                get
                {
                    return elapsedTicks;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9)]
            public bool Completed
            {
                [DebuggerNonUserCode]
                get
                {
                    return completed;
                }
            }

            /// <summary>
            /// Returns the field set from the terminalWorkId argument, so it holds the terminal
            /// work id rather than an error text.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 10)]
            public string TerminalWorkId
            {
                [DebuggerNonUserCode]
                get
                {
                    return errorMessage;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 11)]
            public bool SafeCutoffVerified
            {
                [DebuggerNonUserCode]
                get
                {
                    return safeCutoffVerified;
                }
            }

            /// <summary>
            /// Returns the field set from the virtualSafeOutputObserved argument.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 12)]
            public bool VirtualSafeOutputObserved
            {
                [DebuggerNonUserCode]
                get
                {
                    return hasWarnings;
                }
            }

            /// <summary>
            /// Returns the field set from the mathFaultActive argument.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 13)]
            public bool MathFaultActive
            {
                [DebuggerNonUserCode]
                get
                {
                    return aborted;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 14)]
            public FSharpOption<string> FaultOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return faultOpt;
                }
            }

            /// <summary>
            /// The constructor keeps the JsonObject reference it receives and this getter hands
            /// back that same instance, so changes made through it show in this record and in its
            /// hash and equality results.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 15)]
            public JsonObject ReceiptJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return metrics;
                }
            }

            /// <summary>
            /// Returns the field set from finalSilsFrameJson; null means None, i.e. no final SILS
            /// frame was supplied.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 16)]
            public FSharpOption<JsonObject> FinalSilsFrameJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return extraData;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 17)]
            public FSharpOption<JsonObject> FinalMonitorFrameJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return finalMonitorFrameJson;
                }
            }

            /// <summary>
            /// Returns the field set from sampledFramesJson; like ReceiptJson, this is the caller's
            /// own JsonArray instance, so editing it alters the record.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 18)]
            public JsonArray SampledFramesJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return events;
                }
            }

            /// <summary>
            /// An immutable F# list; an empty run log is the empty list, not null, when callers
            /// build it with F# list functions.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 19)]
            public FSharpList<string> LogLines
            {
                [DebuggerNonUserCode]
                get
                {
                    return logLines;
                }
            }

            /// <summary>
            /// Parameters follow the field order given by the CompilationMapping indices on the
            /// properties, so adding or reordering a field means changing both the constructor and
            /// those indices.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DsRtSilsRunSummary))]
            public DsRtSilsRunSummary(string runId, string verdict, FSharpOption<string> reasonCodeOpt, string programName, string corePlanSha256, string loadedArtifactSha256, string ioBindingSha256, int usesModelStep, long totalScans, bool completed, string terminalWorkId, bool safeCutoffVerified, bool virtualSafeOutputObserved, bool mathFaultActive, FSharpOption<string> faultOpt, JsonObject receiptJson, FSharpOption<JsonObject> finalSilsFrameJson, FSharpOption<JsonObject> finalMonitorFrameJson, JsonArray sampledFramesJson, FSharpList<string> logLines)
            {
                // Every argument is stored as is, with no null or range checks, so validation must
                // happen before construction.
                runId2 = runId;
                this.verdict = verdict;
                failureReason = reasonCodeOpt;
                this.programName = programName;
                this.corePlanSha256 = corePlanSha256;
                this.loadedArtifactSha256 = loadedArtifactSha256;
                artifactDirectory = ioBindingSha256;
                stepCount = usesModelStep;
                elapsedTicks = totalScans;
                this.completed = completed;
                errorMessage = terminalWorkId;
                this.safeCutoffVerified = safeCutoffVerified;
                hasWarnings = virtualSafeOutputObserved;
                aborted = mathFaultActive;
                this.faultOpt = faultOpt;
                metrics = receiptJson;
                extraData = finalSilsFrameJson;
                this.finalMonitorFrameJson = finalMonitorFrameJson;
                events = sampledFramesJson;
                this.logLines = logLines;
            }

            public override string ToString()
            {
                // %+A prints every public field, nested JSON and log lines included, so the text
                // grows with the sampled frames and log size.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DsRtSilsRunSummary, string>>(new PrintfFormat<FSharpFunc<DsRtSilsRunSummary, string>, Unit, string, string, DsRtSilsRunSummary>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Hashing with a caller-supplied comparer goes through HashRunSummary, so the comparer
            /// decides how nested values such as options and lists contribute.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                DsRtSilsRunSummary dsRtSilsRunSummary = this;
                if (dsRtSilsRunSummary != null)
                {
                    return HashRunSummary(comp, dsRtSilsRunSummary, null);
                }

                // Gives 0 when the reference is null, the usual F# convention for null records.
                return 0;
            }

            public sealed override int GetHashCode()
            {
                // Passes F#'s generic equality comparer, so the default hash takes the same
                // HashRunSummary path as comparer-based hashing.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares field by field and stops at the first difference: run id and verdict by
            /// ordinal string equality, the reason option through the comparer, then
            /// EqualRunSummaryCore for the remaining fields.
            /// </summary>
            public bool Equals(DsRtSilsRunSummary obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(runId2, obj.runId2))
                        {
                            if (string.Equals(verdict, obj.verdict))
                            {
                                // With F# generic equality, two None options (both null) count as
                                // equal, while Some against None does not.
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, failureReason, obj.failureReason))
                                {
                                    return EqualRunSummaryCore(this, obj, comp, null);
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                // Reached only when this is null; it then counts as equal only to another null.
                return obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // Anything that is not a DsRtSilsRunSummary, null included, fails the pattern and
                // compares unequal.
                if (obj is DsRtSilsRunSummary obj2)
                {
                    return Equals(obj2, comp);
                }

                return false;
            }

            /// <summary>
            /// The comparer-free path checks only run id directly and leaves every other field to
            /// RunSummariesEqual; callers should not assume the comparer overload behaves the same
            /// on nested values.
            /// </summary>
            public bool Equals(DsRtSilsRunSummary obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(runId2, obj.runId2))
                        {
                            return RunSummariesEqual(this, obj, null);
                        }

                        return false;
                    }

                    return false;
                }

                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                // Routes boxed comparisons to the typed overload, so collections that call
                // Equals(object) get the same result as typed equality.
                if (obj is DsRtSilsRunSummary obj2)
                {
                    return Equals(obj2);
                }

                return false;
            }
        }

        /// <summary>
        /// Predicate that keeps diagnostics whose severity is exactly "error"; the check is ordinal
        /// and case-sensitive, so "Error" or "ERROR" do not match and a null severity gives false.
        /// </summary>
        [Serializable]
        internal sealed class DiagnosticErrorFilter : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal DiagnosticErrorFilter()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                return string.Equals(d.Severity, "error");
            }

            /// <summary>
            /// Stateless, so a single shared instance is reused wherever this predicate is passed.
            /// </summary>
            internal static readonly DiagnosticErrorFilter Instance = new DiagnosticErrorFilter();
        }

        /// <summary>
        /// Turns a diagnostic into one text line; for Code "E12" and Message "bad input" the result
        /// is "E12: bad input".
        /// </summary>
        [Serializable]
        internal sealed class DiagnosticFormatter : FSharpFunc<Diagnostic, string>
        {
            [DebuggerNonUserCode]
            internal DiagnosticFormatter()
            {
            }

            public override string Invoke(Diagnostic e)
            {
                // A null Code or Message is concatenated as an empty string, so the separator
                // still appears.
                return e.Code + ": " + e.Message;
            }

            internal static readonly DiagnosticFormatter Instance = new DiagnosticFormatter();
        }

        /// <summary>
        /// Chooser that yields the channel name and safe value of a port, and None for every other
        /// port.
        /// </summary>
        [Serializable]
        internal sealed class OutputPortValuePicker : FSharpFunc<PlantPort, FSharpOption<Tuple<string, PlantValue>>>
        {
            [DebuggerNonUserCode]
            internal OutputPortValuePicker()
            {
            }

            public override FSharpOption<Tuple<string, PlantValue>> Invoke(PlantPort pt)
            {
                PlantPortDirection direction = pt.Direction;
                FSharpOption<PlantValue> safeValue = pt.SafeValue;
                // Tag 0 is the first case of PlantPortDirection, and a null SafeValue is None, so
                // both a matching direction and a present safe value are needed.
                if (direction.Tag == 0 && safeValue != null)
                {
                    FSharpOption<PlantValue> fSharpOption = safeValue;
                    PlantValue value = fSharpOption.Value;
                    return FSharpOption<Tuple<string, PlantValue>>.Some(new Tuple<string, PlantValue>(pt.Channel, value));
                }

                // Returning null is F# None, which makes List.choose drop the port.
                return null;
            }

            internal static readonly OutputPortValuePicker Instance = new OutputPortValuePicker();
        }

        /// <summary>
        /// Gathers (channel, safe value) pairs from a program's ports in port order; ports the
        /// picker rejects are left out, so the list can be empty.
        /// </summary>
        [Serializable]
        internal sealed class OutputPortValueCollector : FSharpFunc<PlantProgram, FSharpList<Tuple<string, PlantValue>>>
        {
            [DebuggerNonUserCode]
            internal OutputPortValueCollector()
            {
            }

            public override FSharpList<Tuple<string, PlantValue>> Invoke(PlantProgram p)
            {
                return ListModule.Choose(OutputPortValuePicker.Instance, p.Ports);
            }

            internal static readonly OutputPortValueCollector Instance = new OutputPortValueCollector();
        }

        /// <summary>
        /// Maps a string pair to a new tuple holding the same two items; the contents are
        /// unchanged, only the tuple object is new.
        /// </summary>
        [Serializable]
        internal sealed class StringPairCopier : FSharpFunc<Tuple<string, string>, Tuple<string, string>>
        {
            [DebuggerNonUserCode]
            internal StringPairCopier()
            {
            }

            public override Tuple<string, string> Invoke(Tuple<string, string> tupledArg)
            {
                string item = tupledArg.Item1;
                string item2 = tupledArg.Item2;
                return new Tuple<string, string>(item, item2);
            }

            internal static readonly StringPairCopier Instance = new StringPairCopier();
        }

        /// <summary>
        /// Chooser over channel bindings that keeps input channels which carry a valid-bit symbol.
        /// </summary>
        [Serializable]
        internal sealed class InputBitSymbolSelector : FSharpFunc<IoChannelBindingV2, FSharpOption<Tuple<string, string>>>
        {
            [DebuggerNonUserCode]
            internal InputBitSymbolSelector()
            {
            }

            public override FSharpOption<Tuple<string, string>> Invoke(IoChannelBindingV2 ch)
            {
                IoDirectionV2 direction = ch.Direction;
                IoDirectionV2 ioDirInput = IoDirectionV2.IoDirInput;
                // Compares direction with structural F# equality against the IoDirInput case, not
                // by reference.
                if (direction.Equals(ioDirInput, LanguagePrimitives.GenericEqualityComparer))
                {
                    FSharpOption<string> validBitSymbol = ch.ValidBitSymbol;
                    // An input channel with no valid-bit symbol is dropped, as is any channel of
                    // another direction.
                    if (validBitSymbol == null)
                    {
                        return null;
                    }

                    FSharpOption<string> fSharpOption = validBitSymbol;
                    string value = fSharpOption.Value;
                    // Result pairs the channel's PLC symbol with its valid-bit symbol, e.g.
                    // ("StartPb", "StartPb_Valid").
                    return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(ch.PlcSymbol, value));
                }

                return null;
            }

            internal static readonly InputBitSymbolSelector Instance = new InputBitSymbolSelector();
        }

        /// <summary>
        /// Closure over a compiled runtime bundle that maps a symbol name to its bool slot index.
        /// </summary>
        [Serializable]
        internal sealed class BaseRtLookup : FSharpFunc<string, FSharpOption<int>>
        {
            public DsHilsClosedLoop.CompiledRtBundle baseRt;

            [DebuggerNonUserCode]
            internal BaseRtLookup(DsHilsClosedLoop.CompiledRtBundle baseRt)
            {
                this.baseRt = baseRt;
            }

            public override FSharpOption<int> Invoke(string k)
            {
                // Map.tryFind gives Some index when the symbol is a key of boolSlots and None
                // (null) otherwise; if boolSlots maps "Run" to 4, Invoke("Run") gives Some 4.
                return MapModule.TryFind(k, baseRt.boolSlots);
            }
        }

        /// <summary>
        /// Reduces a (key, binding) pair to (key, PLC symbol), dropping the rest of the binding.
        /// </summary>
        [Serializable]
        internal sealed class PlcSymbolPairSelector : FSharpFunc<Tuple<string, IoChannelBindingV2>, Tuple<string, string>>
        {
            [DebuggerNonUserCode]
            internal PlcSymbolPairSelector()
            {
            }

            public override Tuple<string, string> Invoke(Tuple<string, IoChannelBindingV2> tupledArg)
            {
                string item = tupledArg.Item1;
                IoChannelBindingV2 item2 = tupledArg.Item2;
                return new Tuple<string, string>(item, item2.PlcSymbol);
            }

            internal static readonly PlcSymbolPairSelector Instance = new PlcSymbolPairSelector();
        }

        /// <summary>
        /// Chooser that keys a channel binding by its plant channel or PLC address, for channels of
        /// one direction only.
        /// </summary>
        [Serializable]
        internal sealed class OutputChannelKeySelector : FSharpFunc<IoChannelBindingV2, FSharpOption<Tuple<string, IoChannelBindingV2>>>
        {
            [DebuggerNonUserCode]
            internal OutputChannelKeySelector()
            {
            }

            public override FSharpOption<Tuple<string, IoChannelBindingV2>> Invoke(IoChannelBindingV2 ch)
            {
                IoDirectionV2 direction = ch.Direction;
                // Since F# None is null, ?? takes PlantChannel when it is Some and otherwise falls
                // back to PlcAddressOpt; with PlantChannel None and PlcAddressOpt Some "Q0.1" the
                // key becomes "Q0.1".
                FSharpOption<string> fSharpOption = ch.PlantChannel ?? ch.PlcAddressOpt;
                FSharpOption<string> fSharpOption2 = fSharpOption;
                // Tag 1 is the second case of IoDirectionV2; a channel of that direction with
                // neither option set is dropped.
                if (direction.Tag == 1 && fSharpOption2 != null)
                {
                    fSharpOption = fSharpOption2;
                    string value = fSharpOption.Value;
                    // The whole binding travels with its key, so callers can still read the
                    // binding's other fields.
                    return FSharpOption<Tuple<string, IoChannelBindingV2>>.Some(new Tuple<string, IoChannelBindingV2>(value, ch));
                }

                return null;
            }

            internal static readonly OutputChannelKeySelector Instance = new OutputChannelKeySelector();
        }

        /// <summary>
        /// Last link of a curried formatter chain: it holds a function still waiting for one int
        /// and applies it to produce the text.
        /// </summary>
        [Serializable]
        internal sealed class PartialIntFormatter : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> innerFunction;

            [DebuggerNonUserCode]
            internal PartialIntFormatter(FSharpFunc<int, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Only forwards to the inner function; the inner function decides the output format.
            /// </summary>
            public override string Invoke(int arg30)
            {
                return innerFunction.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle link: applying the first int gives a function awaiting the second int, wrapped as
        /// PartialIntFormatter.
        /// </summary>
        [Serializable]
        internal sealed class IntFormatterFactory : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> innerFunction;

            [DebuggerNonUserCode]
            internal IntFormatterFactory(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override FSharpFunc<int, string> Invoke(int arg20)
            {
                FSharpFunc<int, string> arg21 = innerFunction.Invoke(arg20);
                return new PartialIntFormatter(arg21);
            }
        }

        /// <summary>
        /// Outer link of a string, int, int formatter; chained calls such as
        /// f.Invoke(s).Invoke(a).Invoke(b) give the same text as the inner function applied to s, a
        /// and b.
        /// </summary>
        [Serializable]
        internal sealed class StringIntFormatterFactory : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction;

            [DebuggerNonUserCode]
            internal StringIntFormatterFactory(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Applies only the string argument now; the two ints are supplied by later Invoke
            /// calls on the returned wrapper.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
            {
                FSharpFunc<int, FSharpFunc<int, string>> arg11 = innerFunction.Invoke(arg10);
                return new IntFormatterFactory(arg11);
            }
        }

        /// <summary>
        /// Last link of the four-argument chain: applies the remaining PlantValue argument to get
        /// the text.
        /// </summary>
        [Serializable]
        internal sealed class PartialPlantValueFormatter : FSharpFunc<PlantValue, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<PlantValue, string> innerFunction;

            [DebuggerNonUserCode]
            internal PartialPlantValueFormatter(FSharpFunc<PlantValue, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override string Invoke(PlantValue arg40)
            {
                return innerFunction.Invoke(arg40);
            }
        }

        /// <summary>
        /// Applying the second int gives a function awaiting the PlantValue, wrapped as
        /// PartialPlantValueFormatter.
        /// </summary>
        [Serializable]
        internal sealed class IntPlantValueFormatterFactory : FSharpFunc<int, FSharpFunc<PlantValue, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<PlantValue, string>> innerFunction;

            [DebuggerNonUserCode]
            internal IntPlantValueFormatterFactory(FSharpFunc<int, FSharpFunc<PlantValue, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override FSharpFunc<PlantValue, string> Invoke(int arg30)
            {
                FSharpFunc<PlantValue, string> arg31 = innerFunction.Invoke(arg30);
                return new PartialPlantValueFormatter(arg31);
            }
        }

        /// <summary>
        /// Applying the first int gives the next partial function, wrapped as
        /// IntPlantValueFormatterFactory.
        /// </summary>
        [Serializable]
        internal sealed class IntIntPlantValueFormatterFactory : FSharpFunc<int, FSharpFunc<int, FSharpFunc<PlantValue, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<PlantValue, string>>> innerFunction;

            [DebuggerNonUserCode]
            internal IntIntPlantValueFormatterFactory(FSharpFunc<int, FSharpFunc<int, FSharpFunc<PlantValue, string>>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<PlantValue, string>> Invoke(int arg20)
            {
                FSharpFunc<int, FSharpFunc<PlantValue, string>> arg21 = innerFunction.Invoke(arg20);
                return new IntPlantValueFormatterFactory(arg21);
            }
        }

        /// <summary>
        /// Outer link of a string, int, int, PlantValue formatter; each Invoke fixes one argument
        /// and wraps what remains, so the string must come first and the PlantValue last.
        /// </summary>
        [Serializable]
        internal sealed class StringIntIntPlantValueFormatterFactory : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<PlantValue, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<PlantValue, string>>>> innerFunction;

            [DebuggerNonUserCode]
            internal StringIntIntPlantValueFormatterFactory(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<PlantValue, string>>>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<PlantValue, string>>> Invoke(string arg10)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<PlantValue, string>>> arg11 = innerFunction.Invoke(arg10);
                return new IntIntPlantValueFormatterFactory(arg11);
            }
        }

        /// <summary>
        /// Gives the same "Code: Message" text as DiagnosticFormatter and follows the same null
        /// handling.
        /// </summary>
        [Serializable]
        internal sealed class DiagnosticMessageSelector : FSharpFunc<Diagnostic, string>
        {
            [DebuggerNonUserCode]
            internal DiagnosticMessageSelector()
            {
            }

            public override string Invoke(Diagnostic e)
            {
                return e.Code + ": " + e.Message;
            }

            internal static readonly DiagnosticMessageSelector Instance = new DiagnosticMessageSelector();
        }

        /// <summary>
        /// Predicate that finds a work by id, accepting it only when its system kind is the active
        /// system.
        /// </summary>
        [Serializable]
        internal sealed class ActiveSystemWorkMatcher : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// The id to match, captured when the closure is built and fixed for its lifetime.
            /// </summary>
            public string id;

            [DebuggerNonUserCode]
            internal ActiveSystemWorkMatcher(string id)
            {
                this.id = id;
            }

            public override bool Invoke(IrWork w)
            {
                // Ordinal, case-sensitive id match first, so the kind is checked only for works
                // with the right id.
                if (string.Equals(w.Id, id))
                {
                    SystemKind systemKind = w.SystemKind;
                    SystemKind activeSystem = SystemKind.ActiveSystem;
                    // Structural F# equality against the ActiveSystem case; a work with the right
                    // id but any other kind gives false.
                    return systemKind.Equals(activeSystem, LanguagePrimitives.GenericEqualityComparer);
                }

                return false;
            }
        }
    }
}
