/*
 * Supports PLC code generation: it makes names safe for Structured Text and POUs, quotes CSV
 * fields, chooses entry works, resolves IO bindings and picks a work's action policy. Its larger
 * part validates the Calls of works and throws InvalidOperationException with a
 * CALL-E422_UNSUPPORTED message on the first call it refuses. resolveCallSpecs numbers a work's
 * call bindings by CallId, builds a (spec, target, dependency indices) triple for each, and runs
 * VisitCallOrder over them to reject cycles. requireCallExecutionSupported and
 * validateOwnerCallsExecutionSupported apply near-identical checks to those triples, with rules
 * that differ when LanguageVersion is exactly "ds2/v2". The stimulus path runs from
 * requireStimulatedCallsSupported through ito to CheckSensingVirtualActivation, which reuses the
 * owner validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        // Make identifier safe for Structured Text variable names
        public static string safeStId(string name)
        {
            // char.IsLetterOrDigit is Unicode-aware, so non-ASCII letters pass through unchanged.
            // Every other character becomes "_u" plus its UTF-16 code as four uppercase hex digits
            // plus "_", so "a-b" gives "a_u002D_b". A surrogate pair is encoded as two separate
            // escapes.
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];
                if (char.IsLetterOrDigit(ch) || ch == '_') sb.Append(ch);
                else sb.Append($"_u{(int)ch:X4}_");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The work's watchdog as resolved by IR lowering, in milliseconds.
        /// </summary>
        public static int getWorkWatchdogMs(IrWork w) => w.ResolvedWatchdogMs;

        public static string csvEscape(string s)
        {
            // Null and empty both give an empty field.
            if (string.IsNullOrEmpty(s)) return "";
            // A field holding a comma, quote, CR or LF is wrapped in quotes with each inner quote
            // doubled, so a"b,c becomes "a""b,c". Any other field is returned as is.
            if (s.Contains(",") || s.Contains("\"") || s.Contains("\n") || s.Contains("\r"))
                return $"\"{s.Replace("\"", "\"\"")}\"";
            return s;
        }

        public static FSharpList<string> getEntryWorkIds(ControlProjectIr ir)
        {
            // Outside ds2/v2 the entry list is returned unchanged. Under ds2/v2, the ids gathered
            // from every work by CallBindingNameMapper form a set, and EntryWorkIdFilter tests
            // each entry id against it. ListModule.Filter keeps the surviving ids in their
            // original order.
            if (!string.Equals(ir.LanguageVersion, "ds2/v2")) return ir.EntryWorkIds;

            // A command endpoint is a dependency. An EntryWorkId also designates
            // the task host that dispatches the work. Keeping a dependency as a
            // second host creates a duplicate active instance of a nested flow.
            var dependencyWorkIds = new FSharpSet<string>(
                ListModule.Collect<IrWork, string>(CallBindingNameMapper.Instance, ir.Works));
            return ListModule.Filter<string>(
                new EntryWorkIdFilter(dependencyWorkIds),
                ir.EntryWorkIds);
        }

        // Lookup IO binding for a work item
        public static IoBindingEntry resolveWorkIoBinding(ControlProjectIr ir, int _idx, string workId)
        {
            // The first IoBindingPlan entry that BindingWorkIdFilter accepts wins. If none
            // matches, a default entry is built whose name is project name, dot, work id (project
            // "P" and work "W1" give "P.W1"), with every remaining field empty.
            var fromPlan = ListModule.TryFind<IoBindingEntry>(new BindingWorkIdFilter(workId), ir.IoBindingPlan);
            if (fromPlan != null) return fromPlan.Value;
            return new IoBindingEntry(workId, $"{ir.ProjectName}.{workId}", "", "", "", "", "");
        }

        // Unsupported-feature gate
        internal static T unsupportedCall<T>(string detail) =>
            throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {detail}");

        // Depth-first visit of resolved dependencies; a cycle is rejected as
        // unsupported.
        internal static void VisitCallOrder(IrWork callerWork, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> resolved, HashSet<int> visiting, HashSet<int> visited, int index)
        {
            // visiting holds the indices on the current depth-first path, so reaching one of them
            // again means a cycle. For example, with 0 depending on 1 and 1 on 0, the walk visits
            // 0, then 1, then meets 0 while it is still on the path, and throws.
            if (visiting.Contains(index))
            {
                string detail = PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "%s has a cyclic Call DAG")).Invoke(callerWork.QualifiedId);
                throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {detail}");
            }
            // visited is shared across every start index, so each node is expanded once and a
            // shared dependency reached by two paths is not reported as a cycle.
            if (visited.Contains(index)) return;
            visiting.Add(index);
            // Item3 holds indices into this same list, as numbered by resolveCallSpecs. Indexing
            // an F# list walks it from the head.
            var spec = resolved[index];
            foreach (var dependencyIndex in spec.Item3)
                VisitCallOrder(callerWork, resolved, visiting, visited, dependencyIndex);
            // The index leaves visiting before it enters visited, so later paths that reach it
            // return early instead of throwing.
            visiting.Remove(index);
            visited.Add(index);
        }

        /// <summary>
        /// POU names must be plain ASCII identifiers: every other character becomes '_', and a
        /// name that is empty or starts with a digit gets a "P_" prefix.
        /// </summary>
        public static string safeAsciiPouName(string name)
        {
            var sb = new StringBuilder();
            // A null name is treated as empty and therefore becomes "P_".
            foreach (char ch in name ?? "")
            {
                // Only ASCII letters, digits and underscore survive, and each other UTF-16 unit
                // becomes one '_'. Different inputs can therefore map to the same name, as "a-b"
                // and "a.b" both give "a_b".
                if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || ch == '_') sb.Append(ch);
                else sb.Append('_');
            }
            string s = sb.ToString();
            // "1Ä-x" becomes "1__x", and because it starts with a digit the result is "P_1__x".
            return (s.Length == 0 || char.IsDigit(s[0])) ? "P_" + s : s;
        }

        /// <summary>
        /// Refuses, with CALL-E422_UNSUPPORTED, every call of an executing caller that the PLC code
        /// cannot run: calls lowering marked unsupported, call metadata without a consumer, pulse
        /// calls under ds2/v2, a target called twice by one caller, and a target that a causal edge
        /// also owns. Guards without an initial value throw from requireCallGuardInitialValue.
        /// </summary>
        public static void requireCallExecutionSupported(ControlProjectIr ir)
        {
            // Token-assignment support is checked for the whole project before any per-work Call
            // check runs.
            ClosedInitialGuard.requireTokenAssignmentsSupported(ir);
            bool isDs2V2 = string.Equals(ir.LanguageVersion, "ds2/v2");
            foreach (IrWork w in ir.Works)
            {
                // Only works whose system is a caller in the execution cut are examined; every
                // other work's calls are skipped here.
                if (!IrCutRoles.isCallerInExecutionCut(ir, w.SystemName)) continue;
                // The set is rebuilt for each caller, so two different callers may share a target
                // while one caller may not target it twice.
                var acceptedTargets = new HashSet<string>(StringComparer.Ordinal);
                foreach (Tuple<IrCallSpec, string, FSharpList<int>> resolved in resolveCallSpecs(ir, w))
                {
                    IrCallSpec cb = resolved.Item1;
                    string targetId = resolved.Item2;
                    // A non-null tail means the reasons list is non-empty, and all reasons are
                    // joined with "; " into one message.
                    if (cb.ExecutionUnsupportedReasons.TailOrNull != null)
                        unsupportedCall<Unit>($"{cb.CallId}: {string.Join("; ", cb.ExecutionUnsupportedReasons)}");
                    bool pulse = cb.ActionOpt != null && cb.ActionOpt.Value.IsActionPulse;
                    // Outside ds2/v2 any action, sensing, contact, IO spec or address metadata is
                    // refused. Under ds2/v2 all of it is allowed except pulse actions.
                    if (!isDs2V2 && (cb.ActionOpt != null || cb.SensingOpt != null || cb.ContactOpt != null || cb.IoSpecs.TailOrNull != null || cb.SensorInputAddressOpt != null || cb.ActuatorOutputAddressOpt != null))
                        unsupportedCall<Unit>($"{cb.CallId} Call action/sensing/contact/IO metadata has no execution consumer");
                    if (isDs2V2 && pulse)
                        unsupportedCall<Unit>($"{cb.CallId} Call pulse metadata requires the PLC/HILS closed-loop runtime profile");
                    if (!acceptedTargets.Add(targetId))
                        unsupportedCall<Unit>($"{cb.CallId} repeats target {targetId} within one parent without a supported ownership/receipt ledger");
                    // A target is in conflict if any edge lists it by Ref among its targets. Under
                    // ds2/v2 explicit-reset edges are exempt, so a target reached only by a reset
                    // edge passes.
                    if (ListModule.Exists<IrEdgeGroup>(FuncConvert.FromFunc<IrEdgeGroup, bool>(edge => (!isDs2V2 || !edge.IsExplicitReset) && ListModule.Exists<EndpointItem>(FuncConvert.FromFunc<EndpointItem, bool>(t => string.Equals(t.Ref, targetId)), edge.Targets)), ir.Edges))
                        unsupportedCall<Unit>($"{cb.CallId} has a causal/direct-call target ownership conflict ({targetId})");
                    // The guard initial-value check runs last for each call, after every
                    // structural check has passed.
                    ClosedInitialGuard.requireCallGuardInitialValue(ir, w, cb);
                }
            }
        }

        // Resolve call specs from a work's call bindings; a cyclic dependency
        // is rejected.
        public static FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> resolveCallSpecs(ControlProjectIr ir, IrWork callerWork)
        {
            // A work with Calls but no CallBindings is refused, because resolution reads only the
            // typed bindings. A work with neither yields an empty list.
            if (callerWork.CallBindings.TailOrNull == null && callerWork.Calls.TailOrNull != null)
            {
                string e = PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "%s has Calls without typed CallBindings")).Invoke(callerWork.QualifiedId);
                throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {e}");
            }
            // Each CallId maps to its binding's position: bindings A, B, C give A=0, B=1, C=2.
            // Ordinal comparison makes "a" and "A" distinct.
            var callIndices = new Dictionary<string, int>(StringComparer.Ordinal);
            int index = 0;
            foreach (var spec in callerWork.CallBindings)
            {
                // A blank CallId or a CallId seen earlier aborts before any dependency is
                // resolved.
                if (String.IsNullOrWhiteSpace(spec.CallId) || callIndices.ContainsKey(spec.CallId))
                {
                    string e = PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                            "%s has an absent/duplicate CallId")).Invoke(callerWork.QualifiedId);
                    throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {e}");
                }
                callIndices.Add(spec.CallId, index);
                index++;
            }

            // ListModule.Map keeps binding order, so position i in the result matches the index
            // stored for its CallId, and CallEdgeBuilder receives that lookup to express
            // dependencies as indices.
            var resolved = ListModule.Map<IrCallSpec, Tuple<IrCallSpec, string, FSharpList<int>>>(
                new CallEdgeBuilder(ir, callerWork, callIndices), callerWork.CallBindings);
            var visiting = new HashSet<int>();
            var visited = new HashSet<int>();
            // Starting the walk from every index also covers parts of the graph that no other call
            // reaches. The walk only validates and does not reorder, so the result stays in
            // binding order.
            for (int i = 0; i < resolved.Length; i++) VisitCallOrder(callerWork, resolved, visiting, visited, i);
            return resolved;
        }

        public static Melronor.Core.ActionPolicy effectiveWorkActionPolicy(ControlProjectIr ir, IrWork w)
        {
            // The work's own policy is kept outside ds2/v2 or when it is anything other than
            // ActionNormal with no argument.
            if (!string.Equals(ir.LanguageVersion, "ds2/v2") ||
                !w.ActionPolicy.Equals(Melronor.Core.ActionPolicy.NewActionNormal((FSharpOption<int>)null)))
                return w.ActionPolicy;
            // Candidates come from all works through WorkActionPolicyCollector. The first one
            // ActionPolicyPredicate accepts is preferred, then the first candidate, and with no
            // candidates the work's own policy is returned.
            var policies = ListModule.Collect<IrWork, Melronor.Core.ActionPolicy>(
                new WorkActionPolicyCollector(ir, w), ir.Works);
            var preferred = ListModule.TryFind<Melronor.Core.ActionPolicy>(ActionPolicyPredicate.Instance, policies);
            if (preferred != null) return preferred.Value;
            var first = ListModule.TryHead<Melronor.Core.ActionPolicy>(policies);
            return first != null ? first.Value : w.ActionPolicy;
        }

        /// <summary>
        /// Applies the same per-call rules as requireCallExecutionSupported to one owner, but it
        /// skips the execution-cut filter and the project-wide token check, and edge conflicts are
        /// tested by EdgeOwnershipPredicate.
        /// </summary>
        internal static void validateOwnerCallsExecutionSupported(ControlProjectIr ir, IrWork owner)
        {
            bool ds2v2 = String.Equals(ir.LanguageVersion, "ds2/v2");
            var ownerTargetIds = new HashSet<string>(StringComparer.Ordinal);
            foreach (var (spec, target, _) in resolveCallSpecs(ir, owner))
            {
                if (!spec.ExecutionUnsupportedReasons.IsEmpty)
                {
                    string detail = $"{spec.CallId}: {String.Join("; ", spec.ExecutionUnsupportedReasons)}";
                    throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {detail}");
                }

                // Pulse is true only when the option is present and its value is the ActionPulse
                // case.
                bool pulse = spec.ActionOpt is FSharpOption<Melronor.Core.ActionPolicy> action
                    && action.Value is Melronor.Core.ActionPolicy.ActionPulse;
                if (!ds2v2)
                {
                    if (spec.ActionOpt != null
                        || spec.SensingOpt != null || spec.ContactOpt != null
                        || !spec.IoSpecs.IsEmpty
                        || spec.SensorInputAddressOpt != null || spec.ActuatorOutputAddressOpt != null)
                    {
                        string detail = PrintfModule.PrintFormatToStringThen(
                            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                                "%s Call action/sensing/contact/IO metadata has no execution consumer")).Invoke(spec.CallId);
                        throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {detail}");
                    }
                }
                if (ds2v2 && pulse)
                {
                    string detail = PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                            "%s Call pulse metadata requires the PLC/HILS closed-loop runtime profile")).Invoke(spec.CallId);
                    throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {detail}");
                }
                // A repeated target inside one parent is rejected.
                if (!ownerTargetIds.Add(target))
                {
                    string detail = $"{spec.CallId} repeats target {target} within one parent without a supported ownership/receipt ledger";
                    throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {detail}");
                }

                // A target flow must not be owned both by a direct Call and
                // by the causal edge graph.
                if (ListModule.Exists<IrEdgeGroup>(new EdgeOwnershipPredicate(ds2v2, target), ir.Edges))
                {
                    string detail = $"{spec.CallId} has a causal/direct-call target ownership conflict ({target})";
                    throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {detail}");
                }
                // The guard check comes last, so a structural refusal above is reported first.
                bool required = ClosedInitialGuard.requireCallGuardInitialValue(ir, owner, spec);
            }
        }

        // Rejects a 'sensing virtual' Call owned by a stimulated UpperCaller
        // system that lies outside the active set.
        internal static void CheckSensingVirtualActivation(ControlProjectIr ir, HashSet<string> stimulatedIds, Unit unitVar)
        {
            // The distinct system names of the works that StimulatedWorkFilter accepts for the
            // stimulated ids are collected. This method does not itself test ActiveSystems; it
            // only lists them in the message.
            var dependentLowerSystems = ListModule.Distinct<string>(
                ListModule.Map<IrWork, string>(WorkSystemNameSelector.Instance,
                    ListModule.Filter<IrWork>(new StimulatedWorkFilter(ir, stimulatedIds), ir.Works)));
            foreach (var systemName in dependentLowerSystems)
            {
                // Every work of each such system is scanned, so the cost grows with systems times
                // works, and resolveCallSpecs runs twice per matching work.
                foreach (var w in ir.Works)
                {
                    if (string.Equals(w.SystemName, systemName))
                    {
                        // Generic call validation comes first, so a call that fails it reports
                        // that error instead of the sensing-virtual one.
                        validateOwnerCallsExecutionSupported(ir, w);
                        foreach (var (spec, _, _) in resolveCallSpecs(ir, w))
                        {
                            if (spec.SensingOpt is FSharpOption<SensingPolicy> sensing && sensing.Value.IsSensingVirtual)
                            {
                                string detail = $"{spec.CallId}: UpperCaller system '{systemName}' is outside active [{string.Join(", ", ir.ActiveSystems)}]; include '{systemName}' in 'active' to execute its Call 'sensing virtual' policy";
                                throw new InvalidOperationException($"CALL-E422_UNSUPPORTED: {detail}");
                            }
                        }
                    }
                }
            }
        }

        // A work is stimulated when it starts with a token or is named in any scan of the
        // external stimulus.
        internal static void ito(ControlProjectIr ir, FSharpMap<string, int> initialTokens, FSharpMap<int, FSharpSet<string>> externalStimulus, Unit unitVar)
        {
            // Only a token count above zero stimulates a work, and scan numbers are ignored.
            // Initial tokens {W1:1, W2:0} with stimulus {3:{W3}} give {W1, W3}.
            var stimulatedIds = new HashSet<string>(StringComparer.Ordinal);
            foreach (var kv in initialTokens)
            {
                if (kv.Value > 0) stimulatedIds.Add(kv.Key);
            }
            foreach (var kv in externalStimulus)
            {
                foreach (var id in kv.Value) stimulatedIds.Add(id);
            }
            CheckSensingVirtualActivation(ir, stimulatedIds, null);
        }

        // Only ds2/v2 projects check their stimulated Calls here.
        public static void requireStimulatedCallsSupported(
            ControlProjectIr ir,
            FSharpMap<string, int> initialTokens,
            FSharpMap<int, FSharpSet<string>> externalStimulus)
        {
            // The version comparison is exact and ordinal, so any other spelling counts as non-v2
            // and nothing is checked.
            if (string.Equals(ir.LanguageVersion, "ds2/v2"))
            {
                // Non-v2 projects are not checked.
                ito(ir, initialTokens, externalStimulus, null);
                return;
            }
        }

        // Boundary stubs are recognised by their API-boundary flow name.
        public static bool isImmediateRearmStub(IrWork w) =>
            string.Equals(w.FlowName, "__api_boundary__");

        /// <summary>
        /// Flow names are matched by exact equality rather than by prefix, so a
        /// "__api_boundary__rearm1" work is not an immediate-rearm stub.
        /// </summary>
        public static bool isNextScanRearmStub(IrWork w) =>
            string.Equals(w.FlowName, "__api_boundary__rearm1");

        public static bool isPeerBoundaryStub(IrWork w) =>
            string.Equals(w.FlowName, "__api_boundary__peer");

        internal static bool ListContainsSystem<T>(string sysName, T e, FSharpList<string> systems)
        {
            // The walk stops at the empty node, whose tail is null. It returns true on the first
            // ordinal match, and an empty list gives false.
            while (systems.TailOrNull != null)
            {
                if (string.Equals(sysName, systems.HeadOrDefault)) return true;
                systems = systems.TailOrNull;
            }
            return false;
        }

        internal static void CollectGuardReferences(List<string> acc, Core.GuardExpressions.Expr expr)
        {
            // Reference texts are appended in left-to-right order and duplicates are kept. Each
            // Unary, Binary, Range and Edge node continues the loop on its last child instead of
            // recursing, while other children are visited recursively.
            while (true)
            {
                switch (expr)
                {
                    case Core.GuardExpressions.Expr.Ref reference:
                        acc.Add(Core.GuardExpressions.referenceText(reference.Item));
                        return;
                    case Core.GuardExpressions.Expr.Unary unary:
                        expr = unary.Item3;
                        break;
                    case Core.GuardExpressions.Expr.Binary binary:
                        CollectGuardReferences(acc, binary.Item3);
                        expr = binary.Item4;
                        break;
                    case Core.GuardExpressions.Expr.Range range:
                        CollectGuardReferences(acc, range.Item2);
                        CollectGuardReferences(acc, range.Item3);
                        expr = range.Item4;
                        break;
                    case Core.GuardExpressions.Expr.Set set:
                        CollectGuardReferences(acc, set.Item2);
                        // A Set contributes its Item2 expression and then each member of Item3,
                        // and no node continues after it.
                        foreach (var item in set.Item3)
                            CollectGuardReferences(acc, item);
                        return;
                    case Core.GuardExpressions.Expr.Edge edge:
                        expr = edge.Item3;
                        break;
                    default:
                        // Any other node kind, such as a node with no sub-expressions, adds
                        // nothing.
                        return;
                }
            }
        }
    }
}
