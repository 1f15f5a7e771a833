/*
 * Supplies small FSharpFunc function objects used by HostHmi. They fall into three groups:
 * predicates that pick requests, frames, bindings, buttons, inputs and observations; mappers that
 * turn requests, ledger entries, receipts, scalar inputs and frames into JsonNode values; and
 * curried wrappers that take one argument per Invoke and hand it to an inner function. The objects
 * built with no arguments are reached through a shared static Instance. The ones that need a
 * session, a scan bound or a key take it in their constructor, keep it in a public field and read
 * it again on every Invoke. LivePanel holds one panel's state: its identity, plan and command
 * collections are read-only properties, while its playback, timing, revision, error and observer
 * values have setters.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Host.HostMils;

namespace Melronor.Host
{
    public static partial class HostHmi
    {
        internal sealed partial class ActiveRequestPredicate : FSharpFunc<OperatorRequest, bool>
        {
            /// <summary>
            /// Decides whether a request still counts as active. Membership in recentIds wins
            /// first, and otherwise the status string is checked against a fixed set of in-progress
            /// states.
            /// </summary>
            public override bool Invoke(OperatorRequest r)
            {
                // This check comes before the status is read, so a request whose id is in
                // recentIds returns true even with a status outside the list below.
                if (recentIds.Contains(r.RequestId))
                {
                    return true;
                }
                string a = r.Status;
                // The five states are listed in a fixed order: REQUESTED, ACCEPTED, RUNNING, HELD,
                // QUEUED. Because the list is built on each call, a status added here takes effect
                // with no other change.
                FSharpList<string> b = FSharpList<string>.Cons("REQUESTED", FSharpList<string>.Cons("ACCEPTED", FSharpList<string>.Cons("RUNNING", FSharpList<string>.Cons("HELD", FSharpList<string>.Cons("QUEUED", FSharpList<string>.Empty)))));
                // The result comes from ListContainsValue applied to the status and the list. The
                // comparison is on the raw status string, so any casing or spelling outside these
                // five literals falls through to whatever that helper returns for a non-member.
                return ListContainsValue<string>(a, a, b);
            }
        }

        [Serializable]
        internal sealed class RequestJsonMapper : FSharpFunc<OperatorRequest, JsonNode>
        {
            public HmiSession session;

            [DebuggerNonUserCode]
            internal RequestJsonMapper(HmiSession session)
            {
                this.session = session;
            }

            /// <summary>
            /// Hands the captured session and the request to requestJson, so every request mapped
            /// by one instance is rendered against the same session.
            /// </summary>
            public override JsonNode Invoke(OperatorRequest r)
            {
                return requestJson(session, r);
            }
        }

        [Serializable]
        internal sealed class LedgerEntryJsonMapper : FSharpFunc<OperatorLedgerEntry, JsonNode>
        {
            internal static readonly LedgerEntryJsonMapper Instance = new LedgerEntryJsonMapper();

            [DebuggerNonUserCode]
            internal LedgerEntryJsonMapper()
            {
            }

            /// <summary>
            /// Forwards straight to ledgerJson. The mapper holds no state, which is why the single
            /// shared Instance can serve every call.
            /// </summary>
            public override JsonNode Invoke(OperatorLedgerEntry e)
            {
                return ledgerJson(e);
            }
        }

        [Serializable]
        internal sealed class ReceiptJsonMapper : FSharpFunc<OperatorReceipt, JsonNode>
        {
            internal static readonly ReceiptJsonMapper Instance = new ReceiptJsonMapper();

            [DebuggerNonUserCode]
            internal ReceiptJsonMapper()
            {
            }

            /// <summary>
            /// Forwards straight to receiptJson and keeps nothing between calls, so the static
            /// Instance is enough.
            /// </summary>
            public override JsonNode Invoke(OperatorReceipt r)
            {
                return receiptJson(r);
            }
        }

        [Serializable]
        internal sealed class InputJsonMapper : FSharpFunc<Tuple<string, ScalarValue>, Tuple<string, JsonNode>>
        {
            internal static readonly InputJsonMapper Instance = new InputJsonMapper();

            [DebuggerNonUserCode]
            internal InputJsonMapper()
            {
            }

            /// <summary>
            /// Keeps the input name as it is and converts only the ScalarValue, through
            /// ControlMonitorRuntime.scalar. A pair ("Speed", someValue) comes back as ("Speed",
            /// that value's JsonNode), and the name is passed through even when null.
            /// </summary>
            public override Tuple<string, JsonNode> Invoke(Tuple<string, ScalarValue> tupledArg)
            {
                string a = tupledArg.Item1;
                ScalarValue b = tupledArg.Item2;
                return new Tuple<string, JsonNode>(a, ControlMonitorRuntime.scalar(b));
            }
        }

        [Serializable]
        internal sealed class ScalarEntryJsonMapperAlt : FSharpFunc<Tuple<string, ScalarValue>, Tuple<string, JsonNode>>
        {
            internal static readonly ScalarEntryJsonMapperAlt Instance = new ScalarEntryJsonMapperAlt();

            [DebuggerNonUserCode]
            internal ScalarEntryJsonMapperAlt()
            {
            }

            /// <summary>
            /// Does the same work as InputJsonMapper: the key passes through unchanged and the
            /// ScalarValue is rendered by ControlMonitorRuntime.scalar.
            /// </summary>
            public override Tuple<string, JsonNode> Invoke(Tuple<string, ScalarValue> tupledArg)
            {
                string a = tupledArg.Item1;
                ScalarValue b = tupledArg.Item2;
                return new Tuple<string, JsonNode>(a, ControlMonitorRuntime.scalar(b));
            }
        }

        [Serializable]
        internal sealed class AfterScanFilter : FSharpFunc<MilsFrame, bool>
        {
            /// <summary>
            /// The exclusive lower bound on scan numbers. It is fixed at construction and read on
            /// every call.
            /// </summary>
            public int after;

            [DebuggerNonUserCode]
            internal AfterScanFilter(int after)
            {
                this.after = after;
            }

            /// <summary>
            /// The comparison is strict. With after = 10, a frame at scan 10 is dropped and a frame
            /// at scan 11 is kept, so passing the last scan already seen returns only newer frames.
            /// </summary>
            public override bool Invoke(MilsFrame f)
            {
                return f.Scan > after;
            }
        }

        [Serializable]
        internal sealed class TripleJsonSelector : FSharpFunc<Tuple<int, int, JsonObject>, JsonNode>
        {
            internal static readonly TripleJsonSelector Instance = new TripleJsonSelector();

            [DebuggerNonUserCode]
            internal TripleJsonSelector()
            {
            }

            /// <summary>
            /// Drops both integers and returns only the JsonObject in the third slot. The object
            /// itself is returned, not a copy, so changes made through the result show up wherever
            /// the triple is held.
            /// </summary>
            public override JsonNode Invoke(Tuple<int, int, JsonObject> tupledArg)
            {
                var c = tupledArg.Item3;
                return c;
            }
        }

        [Serializable]
        internal sealed class ScanPairProjector : FSharpFunc<Tuple<int, int, JsonObject>, Tuple<int, int>>
        {
            internal static readonly ScanPairProjector Instance = new ScanPairProjector();

            [DebuggerNonUserCode]
            internal ScanPairProjector()
            {
            }

            /// <summary>
            /// The inverse of TripleJsonSelector. It keeps the first two integers in their original
            /// order and drops the JsonObject, which gives a lighter key for each triple.
            /// </summary>
            public override Tuple<int, int> Invoke(Tuple<int, int, JsonObject> tupledArg)
            {
                var a = tupledArg.Item1;
                var b = tupledArg.Item2;
                return new Tuple<int, int>(a, b);
            }
        }

        [Serializable]
        internal sealed class FrameJsonMapper : FSharpFunc<MilsFrame, JsonNode>
        {
            public HmiSession session;

            [DebuggerNonUserCode]
            internal FrameJsonMapper(HmiSession session)
            {
                this.session = session;
            }

            /// <summary>
            /// Reads DisplayedIdMap and EdgesByIndexMap from the session's preparation each time it
            /// runs. A frame mapped after the preparation changes is therefore rendered with the
            /// newer maps.
            /// </summary>
            public override JsonNode Invoke(MilsFrame f)
            {
                return HostMils.frameToJson(session.preparation.DisplayedIdMap, session.preparation.EdgesByIndexMap, f);
            }
        }

        [Serializable]
        internal sealed class BeforeScanFilter : FSharpFunc<MilsFrame, bool>
        {
            /// <summary>
            /// The exclusive upper bound on scan numbers, set once at construction.
            /// </summary>
            public int scan;

            [DebuggerNonUserCode]
            internal BeforeScanFilter(int scan)
            {
                this.scan = scan;
            }

            /// <summary>
            /// Also strict. With scan = 10, frames at scans 0 through 9 pass and the frame at scan
            /// 10 itself is excluded.
            /// </summary>
            public override bool Invoke(MilsFrame f)
            {
                return f.Scan < scan;
            }
        }

        [Serializable]
        internal sealed class FrameJsonConverter : FSharpFunc<MilsFrame, JsonNode>
        {
            public HmiSession session;

            [DebuggerNonUserCode]
            internal FrameJsonConverter(HmiSession session)
            {
                this.session = session;
            }

            /// <summary>
            /// Renders a frame through HostMils.frameToJson with the same two maps from the
            /// captured session's preparation that FrameJsonMapper uses.
            /// </summary>
            public override JsonNode Invoke(MilsFrame f)
            {
                return HostMils.frameToJson(session.preparation.DisplayedIdMap, session.preparation.EdgesByIndexMap, f);
            }
        }

        [Serializable]
        internal sealed class IntFormatter : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> formatter;

            [DebuggerNonUserCode]
            internal IntFormatter(FSharpFunc<int, string> formatter)
            {
                this.formatter = formatter;
            }

            /// <summary>
            /// The last step of a three-argument formatter chain. Once a string and an int have
            /// already been applied, this call supplies the final int and returns the formatted
            /// string.
            /// </summary>
            public override string Invoke(int arg30)
            {
                return formatter.Invoke(arg30);
            }
        }

        [Serializable]
        internal sealed class CurriedIntFormatter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> inner;

            [DebuggerNonUserCode]
            internal CurriedIntFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.inner = inner;
            }

            /// <summary>
            /// Applies the first int to the inner function and wraps the partial result in
            /// IntFormatter, so the final int can be supplied by a separate call.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(int arg20)
            {
                FSharpFunc<int, string> a = inner.Invoke(arg20);
                return new IntFormatter(a);
            }
        }

        [Serializable]
        internal sealed class CurriedStringFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner;

            [DebuggerNonUserCode]
            internal CurriedStringFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                this.inner = inner;
            }

            /// <summary>
            /// Entry point of the curried chain string then int then int. A full call runs
            /// f.Invoke(s).Invoke(i).Invoke(j), and each step wraps the inner function's partial
            /// result. For that reason no formatting happens until the third argument arrives.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
            {
                FSharpFunc<int, FSharpFunc<int, string>> a = inner.Invoke(arg10);
                return new CurriedIntFormatter(a);
            }
        }

        [Serializable]
        internal sealed class IsNotValueOrOnKey : FSharpFunc<string, bool>
        {
            internal static readonly IsNotValueOrOnKey Instance = new IsNotValueOrOnKey();

            [DebuggerNonUserCode]
            internal IsNotValueOrOnKey()
            {
            }

            /// <summary>
            /// Rejects the keys "value" and "on" and accepts every other key, using the negation of
            /// ListContainsKey over that two-item list. It is suited to filtering those two keys
            /// out of a key set.
            /// </summary>
            public override bool Invoke(string key)
            {
                FSharpList<string> a = FSharpList<string>.Cons("value", FSharpList<string>.Cons("on", FSharpList<string>.Empty));
                return !ListContainsKey<string>(key, key, a);
            }
        }

        [Serializable]
        internal sealed class RequestIdMatcher : FSharpFunc<OperatorRequest, bool>
        {
            public string requestId;

            [DebuggerNonUserCode]
            internal RequestIdMatcher(string requestId)
            {
                this.requestId = requestId;
            }

            /// <summary>
            /// Uses the static string.Equals, which is ordinal and case-sensitive. "req-1" does not
            /// match "REQ-1", and a null RequestId matches only when requestId is also null.
            /// </summary>
            public override bool Invoke(OperatorRequest request)
            {
                return string.Equals(request.RequestId, requestId);
            }
        }

        [Serializable]
        internal sealed class ControllerBindingMatcher : FSharpFunc<HmiApiBinding, bool>
        {
            public HmiSession session;

            [DebuggerNonUserCode]
            internal ControllerBindingMatcher(HmiSession session)
            {
                this.session = session;
            }

            /// <summary>
            /// Keeps an API binding only when its OwnerSystem equals the controller named in the
            /// session's plan, by ordinal, case-sensitive comparison. session.plan is read on each
            /// call rather than captured once.
            /// </summary>
            public override bool Invoke(HmiApiBinding api)
            {
                return string.Equals(api.OwnerSystem, session.plan.Controller);
            }
        }

        [Serializable]
        internal sealed class InputNameMatcher : FSharpFunc<string, bool>
        {
            /// <summary>
            /// The session is held so that a candidate which matches neither name nor key can still
            /// be resolved through ResolveInput.
            /// </summary>
            public OperatorSession session;

            public string name;

            public string key;

            [DebuggerNonUserCode]
            internal InputNameMatcher(OperatorSession session, string name, string key)
            {
                this.session = session;
                this.name = name;
                this.key = key;
            }

            /// <summary>
            /// Tests whether a candidate string refers to the input identified by key. It tries the
            /// cheap direct comparisons first and only then resolves through the session.
            /// </summary>
            public override bool Invoke(string cand)
            {
                // A null, empty or whitespace candidate returns false right away, even when key or
                // name is itself blank, so ResolveInput is never called with such text.
                if (!string.IsNullOrWhiteSpace(cand))
                {
                    // Either identifier is enough for a match. With key "Line.Speed" and name
                    // "Speed", both "Line.Speed" and "Speed" return true without any lookup.
                    if (string.Equals(cand, key) || string.Equals(cand, name))
                    {
                        return true;
                    }
                    // Otherwise the candidate counts as a match only when the session resolves it
                    // to exactly Some(key). None, or a rvelteria to another key, is not a match.
                    return Equals(session.ResolveInput(cand), FSharpOption<string>.Some(key));
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class ButtonNameMatcher : FSharpFunc<HmiButton, bool>
        {
            public OperatorSession session;

            public string name;

            public string key;

            [DebuggerNonUserCode]
            internal ButtonNameMatcher(OperatorSession session, string name, string key)
            {
                this.session = session;
                this.name = name;
                this.key = key;
            }

            public override bool Invoke(HmiButton b)
            {
                // Only buttons of kind "hold_input" can match, and that kind string is compared
                // ordinally. A button of any other kind returns false even when its Target names
                // the input.
                if (string.Equals(b.Kind, "hold_input"))
                {
                    // Checks Target, Input and Observe in that order, and ListModule.Exists stops
                    // at the first field that matches. A null or blank field is skipped, because
                    // InputNameMatcher rejects it.
                    return ListModule.Exists<string>(new InputNameMatcher(session, name, key), FSharpList<string>.Cons(b.Target, FSharpList<string>.Cons(b.Input, FSharpList<string>.Cons(b.Observe, FSharpList<string>.Empty))));
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class ObserveMatcher : FSharpFunc<IrScopedObserve, bool>
        {
            public string key;

            [DebuggerNonUserCode]
            internal ObserveMatcher(string key)
            {
                this.key = key;
            }

            /// <summary>
            /// Matches an observation only when its full QualifiedName equals key exactly. A short
            /// or differently cased name does not match.
            /// </summary>
            public override bool Invoke(IrScopedObserve observation)
            {
                return string.Equals(observation.QualifiedName, key);
            }
        }

        [Serializable]
        internal sealed class ExpressionEvaluator : FSharpFunc<ScalarExpression, FSharpResult<ScalarValue, TypedInputError>>
        {
            /// <summary>
            /// The variable bindings that every expression passed to this evaluator is checked
            /// against.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpMap<string, ScalarValue> environment;

            [DebuggerNonUserCode]
            internal ExpressionEvaluator(FSharpMap<string, ScalarValue> environment)
            {
                this.environment = environment;
            }

            /// <summary>
            /// Evaluates the expression through TypedInput.evaluate. Failures come back as the
            /// error case of FSharpResult rather than as exceptions, so callers must inspect the
            /// result.
            /// </summary>
            public override FSharpResult<ScalarValue, TypedInputError> Invoke(ScalarExpression expression)
            {
                return TypedInput.evaluate(environment, expression);
            }
        }

        [Serializable]
        internal sealed class StringMapStep : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> inner;

            [DebuggerNonUserCode]
            internal StringMapStep(FSharpFunc<string, string> inner)
            {
                this.inner = inner;
            }

            /// <summary>
            /// The last step of a two-string curried function. It receives the second string and
            /// returns the inner function's result unchanged.
            /// </summary>
            public override string Invoke(string arg20)
            {
                return inner.Invoke(arg20);
            }
        }

        [Serializable]
        internal sealed class CurriedStringMapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> inner;

            [DebuggerNonUserCode]
            internal CurriedStringMapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.inner = inner;
            }

            /// <summary>
            /// Applies the first string to the inner function and wraps the partial result in
            /// StringMapStep. A full call then reads m.Invoke(a).Invoke(b).
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> a = inner.Invoke(arg10);
                return new StringMapStep(a);
            }
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed partial class LivePanel : IEquatable<LivePanel>, IStructuralEquatable
        {
            /// <summary>
            /// The panel's id, exposed as Id and readable only. No setter is declared.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string PanelId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string Source2;

            /// <summary>
            /// The object held here is typed only as object. It is exposed read-only through Gate.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal object Gate2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal HmiSession Session2;

            /// <summary>
            /// The plan JSON for the panel. The reference cannot be replaced through a property,
            /// but the JsonObject can still be changed in place.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal JsonObject PlanJson2;

            /// <summary>
            /// The commands, keyed by string, each paired with a string and a JsonObject. The
            /// dictionary reference is fixed, while its entries can change.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Dictionary<string, Tuple<string, JsonObject>> Commands2;

            /// <summary>
            /// A queue of strings kept next to Commands. The Commands property exposes the
            /// dictionary and CommandOrder exposes this queue.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Queue<string> CommandOrder2;

            /// <summary>
            /// A map from string to DateTime. Like the other collections, it is exposed by a getter
            /// only, so callers change its contents rather than replace it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Dictionary<string, DateTime> Holds2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool Playing2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double Speed2;

            /// <summary>
            /// A double exposed as Carry with a setter, alongside Speed and LastTickTicks.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double Carry2;

            /// <summary>
            /// A long exposed as LastTickTicks. It is stored as raw ticks rather than as a
            /// DateTime.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal long LastTickTicks2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Revision2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal DateTime LastUsed2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string Error2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<PlcInstructionObserver> PlcObserver2;

            /// <summary>
            /// Neither this field nor cachedNormalizedOverlay is exposed through a property
            /// declared here, so it is reached only through the field itself.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool overlayFlag;

            /// <summary>
            /// An optional triple of an int, a string and a JsonObject. None means no value is
            /// held.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<Tuple<int, string, JsonObject>> cachedNormalizedOverlay;

            /// <summary>
            /// The property indices 0 through 15 follow the record's field order. Id through Holds
            /// have getters only, while Playing onward can also be assigned.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string Id
            {
                [DebuggerNonUserCode]
                get
                {
                    return PanelId;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal string Source
            {
                [DebuggerNonUserCode]
                get
                {
                    return Source2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal object Gate
            {
                [DebuggerNonUserCode]
                get
                {
                    return Gate2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal HmiSession Hmi
            {
                [DebuggerNonUserCode]
                get
                {
                    return Session2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal JsonObject PlanJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return PlanJson2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            internal Dictionary<string, Tuple<string, JsonObject>> Commands
            {
                [DebuggerNonUserCode]
                get
                {
                    return Commands2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            internal Queue<string> CommandOrder
            {
                [DebuggerNonUserCode]
                get
                {
                    return CommandOrder2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            internal Dictionary<string, DateTime> Holds
            {
                [DebuggerNonUserCode]
                get
                {
                    return Holds2;
                }
            }

            /// <summary>
            /// One of the mutable members. Each setter writes its backing field directly, with no
            /// validation and no change notification.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 8)]
            internal bool Playing
            {
                [DebuggerNonUserCode]
                get
                {
                    return Playing2;
                }
                [DebuggerNonUserCode]
                set
                {
                    Playing2 = value;
                }
            }

            /// <summary>
            /// Stores any double given, including zero or negative values, without a range check.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 9)]
            internal double Speed
            {
                [DebuggerNonUserCode]
                get
                {
                    return Speed2;
                }
                [DebuggerNonUserCode]
                set
                {
                    Speed2 = value;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 10)]
            internal double Carry
            {
                [DebuggerNonUserCode]
                get
                {
                    return Carry2;
                }
                [DebuggerNonUserCode]
                set
                {
                    Carry2 = value;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 11)]
            internal long LastTickTicks
            {
                [DebuggerNonUserCode]
                get
                {
                    return LastTickTicks2;
                }
                [DebuggerNonUserCode]
                set
                {
                    LastTickTicks2 = value;
                }
            }

            /// <summary>
            /// A plain settable int. Nothing here increments it, so it changes only when a caller
            /// assigns a new value.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 12)]
            internal int Revision
            {
                [DebuggerNonUserCode]
                get
                {
                    return Revision2;
                }
                [DebuggerNonUserCode]
                set
                {
                    Revision2 = value;
                }
            }

            /// <summary>
            /// Holds whatever DateTime a caller assigns. Its kind is not normalized here.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 13)]
            internal DateTime LastUsed
            {
                [DebuggerNonUserCode]
                get
                {
                    return LastUsed2;
                }
                [DebuggerNonUserCode]
                set
                {
                    LastUsed2 = value;
                }
            }

            /// <summary>
            /// A null value and a string value are both stored as given. Callers decide what an
            /// empty or null error means.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 14)]
            internal string Error
            {
                [DebuggerNonUserCode]
                get
                {
                    return Error2;
                }
                [DebuggerNonUserCode]
                set
                {
                    Error2 = value;
                }
            }

            /// <summary>
            /// Wrapped in FSharpOption, so the absence of an observer is a None value that can be
            /// assigned through this setter.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 15)]
            internal FSharpOption<PlcInstructionObserver> PlcObserver
            {
                [DebuggerNonUserCode]
                get
                {
                    return PlcObserver2;
                }
                [DebuggerNonUserCode]
                set
                {
                    PlcObserver2 = value;
                }
            }
        }
    }
}
