/*
 * These are F# closure objects for the host's production SILS scan. WorkScanObservationBuilder is
 * the centre: for each IrWork it reads that work's runtime state and hands phase, watchdog,
 * token-root and call flags to a ProductionManagement.WorkScanObservation. To do that it calls
 * ReadyPhaseCheck, NotReadyPhaseCheck, CallerTokenRootSelector and PendingCallMatcher against the
 * same scan state and call map. The remaining classes are small predicates, lookups and parsers
 * over HMI bindings, works, scoped variables and JSON entries. Stateless predicates keep a static
 * Instance so callers can reuse one object; the others take their context in the constructor and
 * only read it in Invoke.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Phase = Melronor.Core.Phase;
using ProductionTopology = Melronor.Runtime.ProductionManagement.IrProductionTopology;
using ProductionManagement = Melronor.Runtime.ProductionManagement;

namespace Melronor.Host;

public static partial class HostProductionSils
{
    internal sealed partial class ReadyPhaseCheck : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Looks tid up in CurrentScanState.Works, so an id missing from that map throws
        /// KeyNotFoundException rather than counting as not ready. The builder passes this to
        /// ListModule.ForAll over outgoing targets, so a finished work qualifies only when every
        /// target is Ready.
        /// </summary>
        public override bool Invoke(string tid)
            => CurrentScanState.Works[tid].Phase.Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Used with SeqModule.TryPick over the control call map to find a parent token root for Work
    /// when the work has none of its own.
    /// </summary>
    [Serializable]
    internal sealed class CallerTokenRootSelector : FSharpFunc<Tuple<string, SilsCallReceipt>, FSharpOption<int>>
    {
        public ScanState ScanContext;
        public IrWork Work;

        [DebuggerNonUserCode]
        internal CallerTokenRootSelector(ScanState kst, IrWork w) { this.ScanContext = kst; this.Work = w; }

        /// <summary>
        /// The map key in Item1 is ignored. A receipt matches only when its target is this work and
        /// its phase is exactly "Running", compared ordinally and case-sensitively. If the caller's
        /// TokenRootId is zero or negative, this returns None (null), so TryPick moves on to the
        /// next entry instead of stopping.
        /// </summary>
        public override FSharpOption<int> Invoke(Tuple<string, SilsCallReceipt> tupledArg)
        {
            var cws = tupledArg.Item2;
            if (string.Equals(cws.TargetWorkId, Work.Id) && string.Equals(cws.Phase, "Running"))
            {
                // The caller id must be present in ScanContext.Works, or the indexer throws.
                var cwsState = ScanContext.Works[cws.CallerWorkId];
                return cwsState.TokenRootId > 0
                    ? FSharpOption<int>.Some(cwsState.TokenRootId)
                    : null;
            }
            return null;
        }
    }

    /// <summary>
    /// Used with MapModule.Exists over the call map. It is true for any receipt issued by this work
    /// whose phase is anything but "Succeeded", so "Running" and any failed phase both count as
    /// still pending.
    /// </summary>
    [Serializable]
    internal sealed class PendingCallMatcher : OptimizedClosures.FSharpFunc<string, SilsCallReceipt, bool>
    {
        public IrWork Work;

        [DebuggerNonUserCode]
        internal PendingCallMatcher(IrWork w) { this.Work = w; }

        public override bool Invoke(string _arg2, SilsCallReceipt cr)
        {
            if (string.Equals(cr.CallerWorkId, Work.Id))
                return !string.Equals(cr.Phase, "Succeeded");
            return false;
        }
    }

    /// <summary>
    /// Forwards each call to InnerFunc unchanged; it is the second stage of CurriedStringFunc.
    /// </summary>
    [Serializable]
    internal sealed class ComposedStringFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal ComposedStringFunc(FSharpFunc<string, string> clo2) { this.InnerFunc = clo2; }

        public override string Invoke(string arg20) => InnerFunc.Invoke(arg20);
    }

    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        [DebuggerNonUserCode]
        internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> clo1) { this.OuterFunc = clo1; }

        /// <summary>
        /// Applies the first argument right away and wraps the returned function.
        /// Invoke(a).Invoke(b) therefore gives the same result as OuterFunc.Invoke(a).Invoke(b).
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            var clo2 = this.OuterFunc.Invoke(arg10);
            return new ComposedStringFunc(clo2);
        }
    }

    /// <summary>
    /// Uses the captured scan state rather than CurrentScanState. The builder runs it with
    /// ListModule.Exists to ask whether at least one outgoing target is not yet Ready.
    /// </summary>
    [Serializable]
    internal sealed class NotReadyPhaseCheck : FSharpFunc<string, bool>
    {
        public ScanState ScanContext;
        [DebuggerNonUserCode]
        internal NotReadyPhaseCheck(ScanState kst) { this.ScanContext = kst; }
        public override bool Invoke(string tid)
            => !ScanContext.Works[tid].Phase.Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Builds one observation per work; the constructor captures all the context Invoke reads.
    /// Either optional state may be None.
    /// </summary>
    [Serializable]
    internal sealed class WorkScanObservationBuilder : FSharpFunc<IrWork, ProductionManagement.WorkScanObservation>
    {
        public SilsExecutionOptions silsOpts;
        public ProductionTopology silsTopo;
        public SilsFrame Frame;
        public FSharpOption<SilsProductionState> prodStateOpt;
        public FSharpOption<SilsAssemblyState> assemStateOpt;
        public ScanState ScanContext;

        [DebuggerNonUserCode]
        internal WorkScanObservationBuilder(
            SilsExecutionOptions silsOpts,
            ProductionTopology silsTopo,
            SilsFrame sf,
            FSharpOption<SilsProductionState> prodStateOpt,
            FSharpOption<SilsAssemblyState> assemStateOpt,
            ScanState kst)
        {
            this.silsOpts = silsOpts;
            this.silsTopo = silsTopo;
            this.Frame = sf;
            this.prodStateOpt = prodStateOpt;
            this.assemStateOpt = assemStateOpt;
            this.ScanContext = kst;
        }

        public override ProductionManagement.WorkScanObservation Invoke(IrWork w)
        {
            // A work id that is absent from the scan state throws here before any field is
            // computed.
            var ws = ScanContext.Works[w.Id];
            // Maps phase union tags 0, 1 and 2 to Ready, Going and Finish; any other tag also
            // reports "Ready".
            var phaseName = ws.Phase.Tag switch
            {
                0 => "Ready",
                1 => "Going",
                2 => "Finish",
                _ => "Ready",
            };

            int effectiveWatchdogMs;
            // A command-line watchdog only takes effect when it is positive, and then the larger
            // of it and the work's resolved value wins. For example, CLI 500 with resolved 2000
            // gives 2000, and CLI 5000 gives 5000. A missing or zero CLI value keeps the resolved
            // value.
            if (silsOpts.WatchdogMs is { Value: > 0 } cliWd)
            {
                effectiveWatchdogMs = cliWd.Value < w.ResolvedWatchdogMs ? w.ResolvedWatchdogMs : cliWd.Value;
            }
            else
            {
                effectiveWatchdogMs = w.ResolvedWatchdogMs;
            }

            var outgoingTargets = silsTopo.OutgoingTargets(w.Id);
            var hasOutgoingTransferBool = silsTopo.HasOutgoingTransfer(w.Id);

            // The work's own TokenRootId takes precedence. If it has none, an owner is looked up
            // by (Id, ExecId) for a Going work, or for a Finish work that has an outgoing transfer
            // and all targets Ready. The production state is searched when present, otherwise the
            // assembly state; otherwise the root is 0.
            int polyRootOpt;
            if (ws.TokenRootId > 0) polyRootOpt = ws.TokenRootId;
            else if (string.Equals(phaseName, "Going") ||
                     (string.Equals(phaseName, "Finish") && hasOutgoingTransferBool &&
                      ListModule.ForAll(new ReadyPhaseCheck(ScanContext), outgoingTargets)))
            {
                if (prodStateOpt is not null)
                {
                    var prodState = prodStateOpt.Value;
                    var rm = MapModule.TryFind(Tuple.Create(w.Id, ws.ExecId), prodState.WorkExecOwners);
                    // A missing owner entry leaves the root at 0, which then allows the
                    // parent-call search below.
                    polyRootOpt = rm is not null ? rm.Value : 0;
                }
                else if (assemStateOpt is not null)
                {
                    var assemState = assemStateOpt.Value;
                    var rm = MapModule.TryFind(Tuple.Create(w.Id, ws.ExecId), assemState.WorkExecOwners);
                    polyRootOpt = rm is not null ? rm.Value : 0;
                }
                else
                {
                    polyRootOpt = 0;
                }
            }
            else
            {
                polyRootOpt = 0;
            }

            int parentRootId;
            // The parent root is searched only when the work has no root of its own.
            // MapModule.ToSeq yields entries in key order, so among several Running calls into
            // this work, the lowest-keyed one with a positive caller root is used.
            if (polyRootOpt == 0)
            {
                var findOpt = SeqModule.TryPick(
                    new CallerTokenRootSelector(ScanContext, w),
                    MapModule.ToSeq(Frame.Control.Calls));
                parentRootId = findOpt is not null ? findOpt.Value : 0;
            }
            else
            {
                parentRootId = 0;
            }

            // Pending call receipts matter only for a Going work; in any other phase this flag is
            // false.
            var callReceiptPresent = string.Equals(phaseName, "Going") &&
                MapModule.Exists(new PendingCallMatcher(w), Frame.Control.Calls);

            // A parent-call record exists only when a parent root was found. It is tagged
            // "PARENT_CALL", and its other fields are copied from defaultWorkV2.
            var parentCall = parentRootId > 0
                ? FSharpOption<ProductionManagement.WorkScanObservationV2>.Some(
                    new ProductionManagement.WorkScanObservationV2(
                        parentRootId,
                        FSharpOption<string>.Some("PARENT_CALL"),
                        ProductionManagement.defaultWorkV2.AssetIdOpt,
                        ProductionManagement.defaultWorkV2.Bypassable,
                        ProductionManagement.defaultWorkV2.PostBarrierWait,
                        ProductionManagement.defaultWorkV2.MicrostopRetry,
                        ProductionManagement.defaultWorkV2.ActualCommandOnMsOpt,
                        ProductionManagement.defaultWorkV2.Iteration))
                : null;

            // Arguments are positional. The label is "System.Flow". The watchdog flag needs Going,
            // a positive effective watchdog and elapsed >= watchdog; for example, elapsed 3000
            // against 2000 is true. The next flag needs Going with no pending call, a WhileExpr
            // and no output intent. The later Finish flag needs a root, a transfer and at least
            // one target that is not Ready.
            return new ProductionManagement.WorkScanObservation(
                w.Id,
                w.QualifiedId,
                w.SourceName,
                w.SystemName,
                w.FlowName,
                $"{w.SystemName}.{w.FlowName}",
                phaseName,
                polyRootOpt,
                ws.ExecId,
                ws.ElapsedMs,
                w.DurationMs,
                effectiveWatchdogMs,
                ws.OutputIntent,
                string.Equals(phaseName, "Going") && effectiveWatchdogMs > 0 && ws.ElapsedMs >= effectiveWatchdogMs,
                string.Equals(phaseName, "Going") && !callReceiptPresent && w.WhileExpr is not null && !ws.OutputIntent,
                false,
                false,
                callReceiptPresent,
                false,
                false,
                string.Equals(phaseName, "Finish") && polyRootOpt > 0 && hasOutgoingTransferBool &&
                    ListModule.Exists(new NotReadyPhaseCheck(ScanContext), outgoingTargets),
                hasOutgoingTransferBool,
                computeSoftOmega(w, phaseName, ws.ElapsedMs),
                parentCall);
        }
    }

    /// <summary>
    /// This predicate and the next two are two-argument map predicates that ignore the key and test
    /// only the item's phase. Each is shared through its Instance.
    /// </summary>
    [Serializable]
    internal sealed class ProductionExitedCheck : OptimizedClosures.FSharpFunc<string, SilsProductionItem, bool>
    {
        [DebuggerNonUserCode]
        internal ProductionExitedCheck() { }
        public override bool Invoke(string _arg3, SilsProductionItem it)
            => it.Phase.Equals(SilsProductionPhase.ProductionExited, LanguagePrimitives.GenericEqualityComparer);
        internal static readonly ProductionExitedCheck Instance = new ProductionExitedCheck();
    }

    [Serializable]
    internal sealed class AssemblyExitedCheck : OptimizedClosures.FSharpFunc<string, SilsAssemblyItem, bool>
    {
        [DebuggerNonUserCode]
        internal AssemblyExitedCheck() { }
        public override bool Invoke(string _arg4, SilsAssemblyItem it)
            => it.Phase.Equals(SilsAssemblyPhase.AssemblyExited, LanguagePrimitives.GenericEqualityComparer);
        internal static readonly AssemblyExitedCheck Instance = new AssemblyExitedCheck();
    }

    [Serializable]
    internal sealed class GoingPhaseCheck : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
    {
        [DebuggerNonUserCode]
        internal GoingPhaseCheck() { }
        public override bool Invoke(string _arg5, WorkRuntimeState ws)
            => ws.Phase.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer);
        internal static readonly GoingPhaseCheck Instance = new GoingPhaseCheck();
    }

    /// <summary>
    /// Matches an auth id against Id, QualifiedId or SourceName with ordinal equality. A source
    /// name can appear on more than one work, so any of them may match.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        public string authId;

        [DebuggerNonUserCode]
        internal WorkIdMatcher(string authId) { this.authId = authId; }

        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.Id, authId) || string.Equals(w.QualifiedId, authId)) return true;
            return string.Equals(w.SourceName, authId);
        }
    }

    [Serializable]
    internal sealed class AuthIdResolver : FSharpFunc<string, FSharpOption<string>>
    {
        public HostMils.MilsSessionPreparation prep;
        public ControlProjectIr ControlIr;

        [DebuggerNonUserCode]
        internal AuthIdResolver(HostMils.MilsSessionPreparation prep, ControlProjectIr ir)
        { this.prep = prep; this.ControlIr = ir; }

        /// <summary>
        /// Binds prep and ControlIr so resolution can be passed wherever a one-argument F# function
        /// is expected.
        /// </summary>
        public override FSharpOption<string> Invoke(string authId)
            => ResolveAuthWorkId(prep, ControlIr, authId);
    }

    [Serializable]
    internal sealed class ControllerOwnerMatcher : FSharpFunc<HmiApiBinding, bool>
    {
        public HmiBindingPlan plan;
        [DebuggerNonUserCode]
        internal ControllerOwnerMatcher(HmiBindingPlan plan) { this.plan = plan; }

        /// <summary>
        /// Keeps bindings whose OwnerSystem equals the plan's Controller exactly.
        /// </summary>
        public override bool Invoke(HmiApiBinding a)
            => string.Equals(a.OwnerSystem, plan.Controller);
    }

    [Serializable]
    internal sealed class BindingRequestMatcher : FSharpFunc<HmiApiBinding, bool>
    {
        public HostMils.MilsSessionPreparation prep;
        public ControlProjectIr ControlIr;
        public string req;

        [DebuggerNonUserCode]
        internal BindingRequestMatcher(HostMils.MilsSessionPreparation prep, ControlProjectIr ir, string req)
        { this.prep = prep; this.ControlIr = ir; this.req = req; }

        /// <summary>
        /// Direct matches on api id, name, command work or command qualified id are checked first.
        /// Otherwise it compares the resolved work ids. When either side does not resolve, the
        /// binding does not match.
        /// </summary>
        public override bool Invoke(HmiApiBinding a)
        {
            if (string.Equals(a.ApiId, req) || string.Equals(a.Name, req) ||
                string.Equals(a.CommandWork, req) || string.Equals(a.CommandQualifiedId, req))
                return true;
            // Both sides are resolved again on every call, including req, which stays fixed for
            // this matcher.
            var aw = ResolveAuthWorkId(prep, ControlIr, a.CommandWork);
            var ra = ResolveAuthWorkId(prep, ControlIr, req);
            return aw is not null && ra is not null && aw.Value == ra.Value;
        }
    }

    [Serializable]
    internal sealed class ProductionRoleCheck : FSharpFunc<HmiApiBinding, bool>
    {
        [DebuggerNonUserCode]
        internal ProductionRoleCheck() { }
        /// <summary>
        /// This role test and the next two compare Role exactly and case-sensitively.
        /// </summary>
        public override bool Invoke(HmiApiBinding a)
            => string.Equals(a.Role, "production");
        internal static readonly ProductionRoleCheck Instance = new ProductionRoleCheck();
    }

    [Serializable]
    internal sealed class CycleRoleCheck : FSharpFunc<HmiApiBinding, bool>
    {
        [DebuggerNonUserCode]
        internal CycleRoleCheck() { }
        public override bool Invoke(HmiApiBinding a)
            => string.Equals(a.Role, "cycle");
        internal static readonly CycleRoleCheck Instance = new CycleRoleCheck();
    }

    [Serializable]
    internal sealed class NonManualRoleCheck : FSharpFunc<HmiApiBinding, bool>
    {
        [DebuggerNonUserCode]
        internal NonManualRoleCheck() { }
        /// <summary>
        /// Excludes only the three listed roles, so a null or unrecognised role passes.
        /// </summary>
        public override bool Invoke(HmiApiBinding a)
            => !string.Equals(a.Role, "homing") && !string.Equals(a.Role, "reset") && !string.Equals(a.Role, "manual");
        internal static readonly NonManualRoleCheck Instance = new NonManualRoleCheck();
    }

    [Serializable]
    internal sealed class NonOriginWorkMatcher : FSharpFunc<IrWork, bool>
    {
        public string WorkId;

        [DebuggerNonUserCode]
        internal NonOriginWorkMatcher(string wid) { this.WorkId = wid; }

        /// <summary>
        /// Matches by Id alone. It rejects origin works and works whose flow name isManualFlowName
        /// reports as manual.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.Id, WorkId) && !w.IsOriginWork)
                return !isManualFlowName(w.FlowName);
            return false;
        }
    }

    [Serializable]
    internal sealed class WorkExistsCheck : FSharpFunc<string, bool>
    {
        public ControlProjectIr ControlIr;

        [DebuggerNonUserCode]
        internal WorkExistsCheck(ControlProjectIr ir) { this.ControlIr = ir; }

        /// <summary>
        /// True when any work in ControlIr.Works passes NonOriginWorkMatcher; a new matcher is
        /// built on every call.
        /// </summary>
        public override bool Invoke(string wid)
            => ListModule.Exists(new NonOriginWorkMatcher(wid), ControlIr.Works);
    }

    [Serializable]
    internal sealed class ExpressionEvaluator : FSharpFunc<ScalarExpression, FSharpResult<ScalarValue, TypedInputError>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpMap<string, ScalarValue> environment;

        [DebuggerNonUserCode]
        internal ExpressionEvaluator(FSharpMap<string, ScalarValue> environment) { this.environment = environment; }

        /// <summary>
        /// The result holds either the evaluated ScalarValue or a TypedInputError, and the same
        /// environment is used for every expression.
        /// </summary>
        public override FSharpResult<ScalarValue, TypedInputError> Invoke(ScalarExpression expression)
            => TypedInput.evaluate(environment, expression);
    }

    [Serializable]
    internal sealed class ScopedVariableMatcher : FSharpFunc<IrScopedVariable, bool>
    {
        public KeyValuePair<string, JsonNode> Pair;

        [DebuggerNonUserCode]
        internal ScopedVariableMatcher(KeyValuePair<string, JsonNode> kv) { this.Pair = kv; }

        /// <summary>
        /// Tries the qualified name, then "System.Name", then the bare declaration name. A bare key
        /// can therefore match declarations in more than one system.
        /// </summary>
        public override bool Invoke(IrScopedVariable v)
        {
            if (string.Equals(v.QualifiedName, Pair.Key) ||
                string.Equals(v.SystemName + "." + v.Declaration.Name, Pair.Key)) return true;
            return string.Equals(v.Declaration.Name, Pair.Key);
        }
    }

    [Serializable]
    internal sealed class ScopedObserveMatcher : FSharpFunc<IrScopedObserve, bool>
    {
        public KeyValuePair<string, JsonNode> Pair;

        [DebuggerNonUserCode]
        internal ScopedObserveMatcher(KeyValuePair<string, JsonNode> kv) { this.Pair = kv; }

        /// <summary>
        /// Applies the same three-step name match as ScopedVariableMatcher, but to observe
        /// declarations.
        /// </summary>
        public override bool Invoke(IrScopedObserve o)
        {
            if (string.Equals(o.QualifiedName, Pair.Key) ||
                string.Equals(o.SystemName + "." + o.Declaration.Name, Pair.Key)) return true;
            return string.Equals(o.Declaration.Name, Pair.Key);
        }
    }

    [Serializable]
    internal sealed class EnvironmentAccumulator : OptimizedClosures.FSharpFunc<FSharpMap<string, ScalarValue>, string, ScalarValue, FSharpMap<string, ScalarValue>>
    {
        [DebuggerNonUserCode]
        internal EnvironmentAccumulator() { }
        /// <summary>
        /// A fold step for building an environment. Map.Add replaces an existing key, so a later
        /// duplicate wins; adding a then a again leaves the second value.
        /// </summary>
        public override FSharpMap<string, ScalarValue> Invoke(
            FSharpMap<string, ScalarValue> acc, string k, ScalarValue v)
            => acc.Add(k, v);
        internal static readonly EnvironmentAccumulator Instance = new EnvironmentAccumulator();
    }

    [Serializable]
    internal sealed class NumericKeyObjectParser : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<int, Tuple<FSharpMap<string, ScalarValue>, FSharpMap<string, ScalarValue>>>>>
    {
        public ControlProjectIr ControlIr;

        [DebuggerNonUserCode]
        internal NumericKeyObjectParser(ControlProjectIr ir) { this.ControlIr = ir; }

        /// <summary>
        /// Keeps only entries whose key is an integer and whose value is a JSON object, returning
        /// the exec number with the two maps from jxt. NumberStyles.Integer allows surrounding
        /// whitespace and a sign, so " -2 " parses as -2. "x", or "3" with an array value, gives
        /// None.
        /// </summary>
        public override FSharpOption<Tuple<int, Tuple<
            FSharpMap<string, ScalarValue>,
            FSharpMap<string, ScalarValue>>>> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            if (int.TryParse(kv.Key, global::System.Globalization.NumberStyles.Integer,
                global::System.Globalization.CultureInfo.InvariantCulture, out var exec) &&
                kv.Value is JsonObject eo)
            {
                return FSharpOption<Tuple<int, Tuple<
                    FSharpMap<string, ScalarValue>,
                    FSharpMap<string, ScalarValue>>>>.Some(
                    Tuple.Create(exec, jxt(ControlIr, eo)));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class WorkTargetMatcher : FSharpFunc<IrWork, bool>
    {
        public string Target;

        [DebuggerNonUserCode]
        internal WorkTargetMatcher(string t) { this.Target = t; }

        /// <summary>
        /// Accepts five forms of target. For system S, flow F and source W, any of the work's Id,
        /// its QualifiedId, "S.F.W", "F.W" or "W" matches.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.Id, Target) || string.Equals(w.QualifiedId, Target) ||
                string.Equals(w.SystemName + "." + w.FlowName + "." + w.SourceName, Target) ||
                string.Equals(w.FlowName + "." + w.SourceName, Target)) return true;
            return string.Equals(w.SourceName, Target);
        }
    }

    [Serializable]
    internal sealed partial class NamedIntParser : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, FSharpOption<int>>>>
    {
        public ControlProjectIr ControlIr;
        [DebuggerNonUserCode]
        internal NamedIntParser(ControlProjectIr ir) { this.ControlIr = ir; }
    }
}
