/*
 * Small F# function objects used as predicates, selectors and label formatters over IR edges and
 * works, authoring works, calls and edges, feed entries, JSON pairs and diagnostics. Each one
 * receives its context through the constructor, keeps it in public fields and does its work in
 * Invoke, so it can be passed wherever F# collection functions expect a function value. The
 * filters narrow items by scope, system kind, system or flow id, scan number, operator or
 * severity. The selectors project keys, ids, pairs or child collections. The two feed formatters
 * build labels through F# printf, using wrapper closures that apply curried arguments one at a
 * time. Three filters index F# maps directly, so every id they look up must be present in the
 * captured map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostMils
{
    internal sealed class FilteredEdgeMatcher : FSharpFunc<IrEdgeGroup, bool>
    {
        /// <summary>
        /// Fallback predicate for edges outside the system's scope; its answer is returned
        /// unchanged.
        /// </summary>
        public FSharpFunc<IrEdgeGroup, bool> passiveEdge;
        public string system;

        internal FilteredEdgeMatcher(FSharpFunc<IrEdgeGroup, bool> passiveEdge, string system)
        {
            this.passiveEdge = passiveEdge;
            this.system = system;
        }

        /// <summary>
        /// An edge matches when its Scope is the system itself or lies under it by a dot-separated
        /// prefix. With system "Line1", both "Line1" and "Line1.Conveyor" match, while "Line10"
        /// fails the dot test and goes to passiveEdge. Both comparisons are ordinal and
        /// case-sensitive.
        /// </summary>
        public override bool Invoke(IrEdgeGroup edge)
        {
            if (string.Equals(edge.Scope, system) ||
                edge.Scope.StartsWith(system + ".", StringComparison.Ordinal))
            {
                return true;
            }
            return passiveEdge.Invoke(edge);
        }
    }

    internal sealed class ActiveScopeContainsFilter : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Set of active scope names; the set is only read, never changed.
        /// </summary>
        public FSharpSet<string> activeScope;

        internal ActiveScopeContainsFilter(FSharpSet<string> activeScope)
        {
            this.activeScope = activeScope;
        }

        /// <summary>
        /// Plain membership test: true only when value is an exact element of activeScope.
        /// </summary>
        public override bool Invoke(string value)
        {
            return activeScope.Contains(value);
        }
    }

    internal sealed class ActiveScopeMatchFilter : FSharpFunc<string, bool>
    {
        public FSharpSet<string> activeScope;

        internal ActiveScopeMatchFilter(FSharpSet<string> activeScope)
        {
            this.activeScope = activeScope;
        }

        /// <summary>
        /// Same exact-membership test as ActiveScopeContainsFilter, run against its own captured
        /// set.
        /// </summary>
        public override bool Invoke(string value)
        {
            return activeScope.Contains(value);
        }
    }

    internal sealed class StringFunctionWrapper : FSharpFunc<string, string>
    {
        /// <summary>
        /// Function that receives every call; this wrapper adds no behaviour of its own.
        /// </summary>
        public FSharpFunc<string, string> Inner;

        internal StringFunctionWrapper(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            // Forwards value to Inner and returns Inner's result unchanged.
            return Inner.Invoke(value);
        }
    }

    internal sealed class ScanStringFormatClosure : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal ScanStringFormatClosure(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the scan number first and wraps the partially applied function that comes back,
        /// so the string argument can be supplied on a second call.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(int scan)
        {
            var next = Inner.Invoke(scan);
            return new StringFunctionWrapper(next);
        }
    }

    internal sealed class CommandLabelFormatter : FSharpFunc<MilsFeedCommand, string>
    {
        internal CommandLabelFormatter()
        {
        }

        /// <summary>
        /// Produces a command label "c&lt;Scan&gt;:&lt;ApiName&gt;". For example, Scan 3 and
        /// ApiName "Push" give "c3:Push". The printf format is rebuilt on every call, and
        /// InvokeFast supplies both arguments through ScanStringFormatClosure.
        /// </summary>
        public override string Invoke(MilsFeedCommand command)
        {
            var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(
                new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, string>>("c%d:%s"));
            return FSharpFunc<int, string>.InvokeFast<string>(
                new ScanStringFormatClosure(format),
                command.Scan,
                command.ApiName);
        }

        /// <summary>
        /// Shared instance; the formatter keeps no state, so one object serves every call.
        /// </summary>
        internal static readonly CommandLabelFormatter Instance = new CommandLabelFormatter();
    }

    internal sealed class CommandScanBeforeFilter : FSharpFunc<MilsFeedCommand, bool>
    {
        public int scan;

        internal CommandScanBeforeFilter(int scan)
        {
            this.scan = scan;
        }

        public override bool Invoke(MilsFeedCommand command)
        {
            // Strictly earlier: a command whose Scan equals the captured scan is excluded.
            return command.Scan < scan;
        }
    }

    internal sealed class StringFunctionWrapperTwo : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFunctionWrapperTwo(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class StringCurriedClosure : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringCurriedClosure(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Middle layer of the three-argument curry: applies one string and wraps the remaining
        /// one-argument function in StringFunctionWrapperTwo.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new StringFunctionWrapperTwo(next);
        }
    }

    internal sealed class ScanCurriedStringClosure : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal ScanCurriedStringClosure(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Outer layer: applies the integer first and hands back a StringCurriedClosure that still
        /// waits for two strings.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int scan)
        {
            var next = Inner.Invoke(scan);
            return new StringCurriedClosure(next);
        }
    }

    internal sealed class AutoFeedLabelFormatter : FSharpFunc<MilsFeedAuto, string>
    {
        /// <summary>
        /// The current scan, used to decide whether an auto feed has already closed.
        /// </summary>
        public int scan;

        internal AutoFeedLabelFormatter(int scan)
        {
            this.scan = scan;
        }

        /// <summary>
        /// Produces "a&lt;FromScan&gt;-&lt;until&gt;:&lt;ApiName&gt;". The until part is ToScan
        /// only when ToScan is present and earlier than the captured scan; otherwise it is the word
        /// "open". With scan 10, FromScan 2 and ApiName "Clamp", a ToScan of 5 gives "a2-5:Clamp",
        /// while a ToScan of 12 or no ToScan gives "a2-open:Clamp".
        /// </summary>
        public override string Invoke(MilsFeedAuto auto)
        {
            var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>(
                new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, string, string>>("a%d-%s:%s"));
            var formatter = new ScanCurriedStringClosure(format);
            var fromScan = auto.FromScan;
            var toScan = auto.ToScan;
            string until;
            if (toScan != null && toScan.Value < scan)
            {
                // The invariant culture keeps the digits free of locale-specific formatting.
                until = toScan.Value.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                until = "open";
            }
            // Arguments must follow the printf order: integer FromScan, then until, then ApiName.
            return FSharpFunc<int, string>.InvokeFast<string, string>(formatter, fromScan, until, auto.ApiName);
        }
    }

    internal sealed class AutoFromScanFilter : FSharpFunc<MilsFeedAuto, bool>
    {
        public int scan;

        internal AutoFromScanFilter(int scan)
        {
            this.scan = scan;
        }

        public override bool Invoke(MilsFeedAuto auto)
        {
            // Keeps auto feeds that started strictly before the captured scan; one starting
            // exactly at scan is excluded.
            return auto.FromScan < scan;
        }
    }

    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringWrapper(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class FeedFormatInvoker : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        internal FeedFormatInvoker(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the string argument and wraps the resulting integer-to-string function in
        /// IntToStringWrapper.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new IntToStringWrapper(next);
        }
    }

    internal sealed class JsonKeySelector : FSharpFunc<KeyValuePair<string, JsonNode>, string>
    {
        internal JsonKeySelector()
        {
        }

        /// <summary>
        /// Projects a JSON object entry to its property name and discards the node.
        /// </summary>
        public override string Invoke(KeyValuePair<string, JsonNode> pair)
        {
            return pair.Key;
        }

        internal static readonly JsonKeySelector Instance = new JsonKeySelector();
    }

    internal sealed class ErrorDiagnosticFilter : FSharpFunc<AuthoringDiagnostic, bool>
    {
        internal ErrorDiagnosticFilter()
        {
        }

        /// <summary>
        /// Exact ordinal match, so a severity of "Error" or "warning" is rejected.
        /// </summary>
        public override bool Invoke(AuthoringDiagnostic diagnostic)
        {
            return string.Equals(diagnostic.severity, "error");
        }

        internal static readonly ErrorDiagnosticFilter Instance = new ErrorDiagnosticFilter();
    }

    internal sealed class PassiveSystemWorkFilter : FSharpFunc<IrWork, bool>
    {
        public string sysName;

        internal PassiveSystemWorkFilter(string sysName)
        {
            this.sysName = sysName;
        }

        /// <summary>
        /// A work passes only when both its SystemName equals sysName exactly and its SystemKind is
        /// PassiveSystem; a matching name under any other kind fails.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.SystemName, sysName))
            {
                return w.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer);
            }
            return false;
        }
    }

    internal sealed class UnlistedSystemFilter : FSharpFunc<SystemDecl, bool>
    {
        /// <summary>
        /// Project IR handed to HasAnchoredRole together with IsV2.
        /// </summary>
        public ControlProjectIr Ir2;
        public bool IsV2;

        internal UnlistedSystemFilter(ControlProjectIr ir, bool isV2)
        {
            Ir2 = ir;
            IsV2 = isV2;
        }

        /// <summary>
        /// Keeps declared systems for which HasAnchoredRole, called with the captured IR and flag,
        /// returns false.
        /// </summary>
        public override bool Invoke(SystemDecl s)
        {
            return !HasAnchoredRole(Ir2, IsV2, s.Name);
        }
    }

    internal sealed class FlowWorksSelector2 : FSharpFunc<FlowDecl, FSharpList<WorkDecl>>
    {
        internal FlowWorksSelector2()
        {
        }

        /// <summary>
        /// Returns the flow's own Works list so that the caller can collect works across flows.
        /// </summary>
        public override FSharpList<WorkDecl> Invoke(FlowDecl flow)
        {
            return flow.Works;
        }

        internal static readonly FlowWorksSelector2 Instance = new FlowWorksSelector2();
    }

    internal sealed class SpecKeywordMatcher2 : FSharpFunc<string, bool>
    {
        internal SpecKeywordMatcher2()
        {
        }

        /// <summary>
        /// Matches one of the five keywords when it directly follows an opening brace or a
        /// semicolon, with optional whitespace in between. "{ input x" and "a; contact" match.
        /// "{inputs" fails the word boundary, and a keyword at the very start with no brace or
        /// semicolon before it does not match. The match is case-sensitive.
        /// </summary>
        public override bool Invoke(string spec)
        {
            return Regex.IsMatch(spec, @"(?:\{|;)\s*(?:input|output|action|sensing|contact)\b");
        }

        internal static readonly SpecKeywordMatcher2 Instance = new SpecKeywordMatcher2();
    }

    internal sealed class QualifiedWorkMatcher : FSharpFunc<IrWork, bool>
    {
        public AuthoringResult analysis;
        public AuthoringWork work;

        internal QualifiedWorkMatcher(AuthoringResult analysis, AuthoringWork work)
        {
            this.analysis = analysis;
            this.work = work;
        }

        /// <summary>
        /// Builds the qualified form "&lt;projectName&gt;.&lt;work id&gt;" and compares it exactly.
        /// For example, project "Demo" and id "W1" match a candidate whose QualifiedId is
        /// "Demo.W1".
        /// </summary>
        public override bool Invoke(IrWork candidate)
        {
            return string.Equals(candidate.QualifiedId, analysis.projectName + "." + work.id);
        }
    }

    internal sealed class WorkIdPairSwapper : FSharpFunc<Tuple<string, IrWork>, Tuple<string, string>>
    {
        internal WorkIdPairSwapper()
        {
        }

        /// <summary>
        /// Reverses the pair's roles: the result is keyed by the work's Id and carries the original
        /// key as its value.
        /// </summary>
        public override Tuple<string, string> Invoke(Tuple<string, IrWork> pair)
        {
            var key = pair.Item1;
            var work = pair.Item2;
            return new Tuple<string, string>(work.Id, key);
        }

        internal static readonly WorkIdPairSwapper Instance = new WorkIdPairSwapper();
    }

    internal sealed class ActiveSystemWorkFilter : FSharpFunc<AuthoringWork, bool>
    {
        /// <summary>
        /// Maps authoring work ids to IR works; the indexer throws KeyNotFoundException when a
        /// work's id is absent.
        /// </summary>
        public FSharpMap<string, IrWork> byAuthoringId;
        public string systemId;
        public string flowId;

        internal ActiveSystemWorkFilter(FSharpMap<string, IrWork> byAuthoringId, string systemId, string flowId)
        {
            this.byAuthoringId = byAuthoringId;
            this.systemId = systemId;
            this.flowId = flowId;
        }

        /// <summary>
        /// Requires an ActiveSystem kind first. After that, a systemId of "" accepts any system and
        /// a flowId of "" accepts any flow; a non-empty value must match exactly. With systemId
        /// "S1" and flowId "", every active work of S1 passes, whatever its flow.
        /// </summary>
        public override bool Invoke(AuthoringWork work)
        {
            var kind = byAuthoringId[work.id].SystemKind;
            if (kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer))
            {
                var systemMatches = string.Equals(systemId, "") || string.Equals(work.systemId, systemId);
                if (systemMatches)
                {
                    if (string.Equals(flowId, ""))
                    {
                        return true;
                    }
                    return string.Equals(work.flowId, flowId);
                }
            }
            return false;
        }
    }

    internal sealed class NonPipeOperatorFilter : FSharpFunc<AuthoringEdge, bool>
    {
        internal NonPipeOperatorFilter()
        {
        }

        /// <summary>
        /// Rejects only the operators "|&gt;" and "&lt;|&gt;"; every other operator, including one
        /// similar to these, passes.
        /// </summary>
        public override bool Invoke(AuthoringEdge edge)
        {
            if (!string.Equals(edge.@operator, "|>"))
            {
                return !string.Equals(edge.@operator, "<|>");
            }
            return false;
        }

        internal static readonly NonPipeOperatorFilter Instance = new NonPipeOperatorFilter();
    }

    internal sealed class UnfinishedIncomingFilter : FSharpFunc<AuthoringWork, bool>
    {
        /// <summary>
        /// Ids of the works that appear in this set are rejected.
        /// </summary>
        public FSharpSet<string> incoming;

        internal UnfinishedIncomingFilter(FSharpSet<string> incoming)
        {
            this.incoming = incoming;
        }

        /// <summary>
        /// Works already marked initialFinished are dropped first; the remaining works pass only
        /// when their id is absent from incoming.
        /// </summary>
        public override bool Invoke(AuthoringWork work)
        {
            if (work.initialFinished)
            {
                return false;
            }
            return !incoming.Contains(work.id);
        }
    }

    internal sealed class EntryIdFilter : FSharpFunc<AuthoringWork, bool>
    {
        public string entryId;

        internal EntryIdFilter(string entryId)
        {
            this.entryId = entryId;
        }

        public override bool Invoke(AuthoringWork work)
        {
            // Exact, case-sensitive match of the authoring id against entryId.
            return string.Equals(work.id, entryId);
        }
    }

    internal sealed class EntryWorkFilter : FSharpFunc<AuthoringWork, bool>
    {
        public ControlProjectIr Ir3;
        public FSharpMap<string, IrWork> byAuthoringId;

        internal EntryWorkFilter(ControlProjectIr ir, FSharpMap<string, IrWork> byAuthoringId)
        {
            Ir3 = ir;
            this.byAuthoringId = byAuthoringId;
        }

        /// <summary>
        /// Translates the authoring id into the IR work Id and then tests that Id for membership in
        /// the project's EntryWorkIds through ListContainsValue. An authoring id missing from
        /// byAuthoringId throws KeyNotFoundException from the map indexer.
        /// </summary>
        public override bool Invoke(AuthoringWork work)
        {
            var entryWorkIds = Ir3.EntryWorkIds;
            var id = byAuthoringId[work.id].Id;
            return ListContainsValue<string>(id, id, entryWorkIds);
        }
    }

    internal sealed class SameFlowFilter : FSharpFunc<AuthoringWork, bool>
    {
        public AuthoringWork entry;

        internal SameFlowFilter(AuthoringWork entry)
        {
            this.entry = entry;
        }

        /// <summary>
        /// Both the systemId and the flowId must equal those of entry, so a same-named flow in
        /// another system does not count.
        /// </summary>
        public override bool Invoke(AuthoringWork work)
        {
            if (string.Equals(work.systemId, entry.systemId))
            {
                return string.Equals(work.flowId, entry.flowId);
            }
            return false;
        }
    }

    internal sealed class WorkIdPairSelector : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal WorkIdPairSelector()
        {
        }

        /// <summary>
        /// Pairs each work with its own Id, a shape ready for building a lookup keyed by IR work
        /// id.
        /// </summary>
        public override Tuple<string, IrWork> Invoke(IrWork work)
        {
            return new Tuple<string, IrWork>(work.Id, work);
        }

        internal static readonly WorkIdPairSelector Instance = new WorkIdPairSelector();
    }

    internal sealed class PassiveEndpointFilter : FSharpFunc<EndpointItem, bool>
    {
        public ControlProjectIr Ir4;
        public bool IsV2;
        public FSharpMap<string, IrWork> runtimeWorks;

        internal PassiveEndpointFilter(ControlProjectIr ir, bool isV2, FSharpMap<string, IrWork> runtimeWorks)
        {
            Ir4 = ir;
            IsV2 = isV2;
            this.runtimeWorks = runtimeWorks;
        }

        /// <summary>
        /// Resolves the endpoint's Ref through runtimeWorks, which throws when Ref is missing. For
        /// language version "ds2/v2" the answer comes from IsSystemInRoles on the work's
        /// SystemName. For any other version it is whether the work's kind is PassiveSystem. The
        /// version string decides the branch; the IsV2 flag is only passed along.
        /// </summary>
        public override bool Invoke(EndpointItem source)
        {
            var work = runtimeWorks[source.Ref];
            if (string.Equals(Ir4.LanguageVersion, "ds2/v2"))
            {
                return IsSystemInRoles(Ir4, IsV2, work.SystemName);
            }
            return work.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    internal sealed class CallWorkIdSelector : FSharpFunc<AuthoringCall, FSharpOption<string>>
    {
        public FSharpMap<string, IrWork> byAuthoringId;

        internal CallWorkIdSelector(FSharpMap<string, IrWork> byAuthoringId)
        {
            this.byAuthoringId = byAuthoringId;
        }

        /// <summary>
        /// Unlike the indexer-based filters, an unknown workId gives None here instead of throwing.
        /// A known workId gives Some of the mapped IR work's Id.
        /// </summary>
        public override FSharpOption<string> Invoke(AuthoringCall call)
        {
            var found = MapModule.TryFind(call.workId, byAuthoringId);
            if (found == null)
            {
                return FSharpOption<string>.None;
            }
            return FSharpOption<string>.Some(found.Value.Id);
        }
    }

    internal sealed class WorkCallsSelector2 : FSharpFunc<AuthoringWork, AuthoringCall[]>
    {
        internal WorkCallsSelector2()
        {
        }

        /// <summary>
        /// Returns the work's calls array itself, so callers see the same array the work holds.
        /// </summary>
        public override AuthoringCall[] Invoke(AuthoringWork work)
        {
            return work.calls;
        }

        internal static readonly WorkCallsSelector2 Instance = new WorkCallsSelector2();
    }

    internal sealed class UnlistedWorkSystemFilter : FSharpFunc<AuthoringWork, bool>
    {
        public ControlProjectIr Ir5;
        public bool IsV2;

        internal UnlistedWorkSystemFilter(ControlProjectIr ir, bool isV2)
        {
            Ir5 = ir;
            IsV2 = isV2;
        }

        /// <summary>
        /// The work-level counterpart of UnlistedSystemFilter: it keeps a work whose systemName has
        /// no anchored role under the captured IR and flag.
        /// </summary>
        public override bool Invoke(AuthoringWork work)
        {
            return !HasAnchoredRole(Ir5, IsV2, work.systemName);
        }
    }

    internal sealed class OptionIdentity2 : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
    {
        internal OptionIdentity2()
        {
        }

        /// <summary>
        /// Returns the option unchanged, so Some stays Some and None stays None.
        /// </summary>
        public override FSharpOption<string> Invoke(FSharpOption<string> x)
        {
            return x;
        }

        internal static readonly OptionIdentity2 Instance = new OptionIdentity2();
    }

    internal sealed partial class ResultToOptionMapper : FSharpFunc<Tuple<string, FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>>, FSharpOption<string>>
    {
        /// <summary>
        /// Takes no arguments, so constructing the mapper captures nothing from the caller.
        /// </summary>
        internal ResultToOptionMapper()
        {
        }
    }
}
