/*
 * Turns API declarations and work calls from the parsed document into identifiers of lowered
 * works, so that IR rounds and call bindings each point at exactly one work. Each path resolves a
 * reference through CoreEngine's call-reference resolvers and then filters baseSortedWorks,
 * accepting only a single match. When a reference fails to resolve or matches zero or several
 * works, the result is an empty list, None or an exception, depending on the method.
 * TryBuildApiRound uses TryResolveLocalWorkEdge for both its trigger and status references,
 * CollectApiRounds deduplicates the rounds it builds, and ResolveLegacyCallBinding ends by
 * delegating to BuildCallBinding. The nested FSharpFunc classes are small predicates and
 * projections over systems, name pairs and sets, passed where F# list and set functions expect
 * function values.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Melronor.Core;

namespace Melronor.Ir
{
    public static partial class IrLowering
    {
        /// <summary>
        /// Returns a list holding at most one lowered work id for the API's trigger. The command
        /// reference wins over the shortcut reference. Unlike TryResolveLocalWorkEdge, the resolved
        /// target may sit in any active system, not only in sysName.
        /// </summary>
        internal static FSharpList<string> ResolveApiTriggerEdges(SdfDocument sdf, ProjectDecl proj, FSharpSet<string> activeSet, FSharpList<IrWork> baseSortedWorks, string sysName, ApiDecl api, Unit unitVar)
        {
            FSharpOption<string> commandRef = api.CommandRef;

            FSharpOption<string> item1;

            FSharpOption<string> shortcutRefOpt = api.ShortcutRef;

            // A null FSharpOption is F# None, so the shortcut is used only when no command
            // reference exists.
            if (commandRef != null)
            {
                item1 = commandRef;
            }
            else
            {
                item1 = shortcutRefOpt;
            }

            FSharpOption<string> refOpt = item1;
            if (refOpt == null)
            {
                // An API with neither a command nor a shortcut reference contributes no trigger
                // edge.
                return ListModule.Empty<string>();
            }
            else
            {
                FSharpOption<string> opt = refOpt;
                string refName = opt.Value;
                // The reference is resolved from sysName with no flow scope, and refName is passed
                // as written.
                var resolveResult = CoreEngine.resolveCallReference(sdf, sysName, null, true, refName);
                if (resolveResult.IsOk)
                {
                    var resOk = resolveResult.ResultValue;
                    SystemDecl ts = resOk.Item1;
                    // Item6 of the resolver result is checked by noDynamicActionReplace. The
                    // target counts only if that check passes and the target system is active.
                    FSharpList<string> ambs = resOk.Item6;
                    bool systemOk;
                    if (isActiveSystem(sdf, proj, activeSet, ts.Name))
                    {
                        systemOk = noDynamicActionReplace(ambs);
                    }
                    else
                    {
                        systemOk = false;
                    }

                    if (systemOk)
                    {
                        WorkDecl targetWork = resOk.Item3;
                        ts = resOk.Item1;
                        FSharpOption<FlowDecl> targetFlow = resOk.Item2;
                        // isTargetWork matches lowered works against the declared target work, its
                        // system and its optional flow.
                        FSharpList<IrWork> matchWorks = ListModule.Filter<IrWork>(FSharpFunc<IrWork, bool>.FromConverter(w => isTargetWork(targetWork, ts, targetFlow, w)), baseSortedWorks);
                        // Exactly one match is required. For example, if two lowered works both
                        // satisfy isTargetWork, the result is an empty list rather than a guess
                        // between them.
                        if (matchWorks.Length == 1)
                        {
                            IrWork tw = ListModule.Head<IrWork>(matchWorks);
                            return ListModule.Singleton<string>(tw.Id);
                        }
                        else
                        {
                            return ListModule.Empty<string>();
                        }
                    }
                    else
                    {
                        return ListModule.Empty<string>();
                    }
                }
                else
                {
                    return ListModule.Empty<string>();
                }
            }
        }

        /// <summary>
        /// Resolves a reference to a single lowered work in the same system as sysName. It returns
        /// that work's id together with the target's optional flow, which callers use to choose
        /// which causal links apply. Any failure yields None: the resolver error, a different or
        /// inactive system, a failed dynamic-replace check, or a match count other than one.
        /// </summary>
        internal static FSharpOption<Tuple<string, FSharpOption<FlowDecl>>> TryResolveLocalWorkEdge(SdfDocument sdf, ProjectDecl proj, FSharpSet<string> activeSet, FSharpList<IrWork> baseSortedWorks, string sysName, string reference)
        {
            var resolveResult = CoreEngine.resolveCallReference(sdf, sysName, null, true, reference);
            if (resolveResult.IsOk)
            {
                var resOk = resolveResult.ResultValue;
                SystemDecl ts = resOk.Item1;
                FSharpList<string> ambs = resOk.Item6;
                bool systemOk;
                // Rvelteria may land in another system; only a target inside sysName counts as
                // local. Comparison is ordinal and case-sensitive.
                if (String.Equals(ts.Name, sysName) && isActiveSystem(sdf, proj, activeSet, ts.Name))
                {
                    systemOk = noDynamicActionReplace(ambs);
                }
                else
                {
                    systemOk = false;
                }

                if (systemOk)
                {
                    WorkDecl targetWork = resOk.Item3;
                    ts = resOk.Item1;
                    FSharpOption<FlowDecl> targetFlow = resOk.Item2;
                    // Uses the same matching rule as ResolveApiTriggerEdges, so both methods agree
                    // on which lowered work a declared work maps to.
                    FSharpList<IrWork> matchWorks = ListModule.Filter<IrWork>(FSharpFunc<IrWork, bool>.FromConverter(w => isTargetWork(targetWork, ts, targetFlow, w)), baseSortedWorks);
                    if (matchWorks.Length == 1)
                    {
                        IrWork tw = ListModule.Head<IrWork>(matchWorks);
                        // The flow option is returned unchanged. None means the target is at
                        // system level.
                        return FSharpOption<Tuple<string, FSharpOption<FlowDecl>>>.Some(new Tuple<string, FSharpOption<FlowDecl>>(tw.Id, targetFlow));
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one API round from the trigger reference (the command if present, else the
        /// shortcut) and an optional status reference. Both must resolve locally within sysName.
        /// With no status reference, the outgoing edge equals the trigger edge. For example, an API
        /// with command "A" and no status gets A's work id as both trigger and outgoing edge. A
        /// status reference that is present but fails to resolve makes the whole round None, even
        /// when the trigger resolved.
        /// </summary>
        internal static FSharpOption<IrApiRound> TryBuildApiRound(SdfDocument sdf, ProjectDecl proj, FSharpSet<string> activeSet, FSharpList<IrWork> baseSortedWorks, string sysName, ApiDecl api, FSharpOption<SystemDecl> owner, Unit unitVar)
        {
            FSharpOption<string> cmdRef = api.CommandRef;

            FSharpOption<string> item1;

            FSharpOption<string> shortcutRefOpt = api.ShortcutRef;

            if (cmdRef != null)
            {
                item1 = cmdRef;
            }
            else
            {
                item1 = shortcutRefOpt;
            }

            FSharpOption<string> trigRef = item1;

            FSharpOption<Tuple<string, FSharpOption<FlowDecl>>> trigRes;

            if (trigRef != null)
            {
                FSharpOption<string> t = trigRef;
                string tVal = t.Value;
                trigRes = TryResolveLocalWorkEdge(sdf, proj, activeSet, baseSortedWorks, sysName, tVal);
            }
            else
            {
                trigRes = null;
            }

            // An unresolved trigger ends the build, and the status reference is then never
            // consulted.
            if (trigRes == null)
            {
                return null;
            }
            else
            {
                FSharpOption<Tuple<string, FSharpOption<FlowDecl>>> trOpt = trigRes;
                string trigEdge = trOpt.Value.Item1;
                FSharpOption<FlowDecl> trigFlow = trOpt.Value.Item2;
                FSharpOption<string> statusRef = api.StatusExprOpt;

                FSharpOption<string> item2;

                if (statusRef != null)
                {
                    FSharpOption<string> st = statusRef;
                    string stVal = st.Value;
                    // The status is resolved with the same local-only rule as the trigger. Its
                    // flow is discarded, because only the trigger's flow selects the links.
                    FSharpOption<Tuple<string, FSharpOption<FlowDecl>>> stRes = TryResolveLocalWorkEdge(sdf, proj, activeSet, baseSortedWorks, sysName, stVal);
                    if (stRes != null)
                    {
                        FSharpOption<Tuple<string, FSharpOption<FlowDecl>>> stOpt = stRes;
                        Tuple<string, FSharpOption<FlowDecl>> stValTuple = stOpt.Value;
                        item2 = FSharpOption<string>.Some(stValTuple.Item1);
                    }
                    else
                    {
                        item2 = null;
                    }
                }
                else
                {
                    item2 = FSharpOption<string>.Some(trigEdge);
                }

                FSharpOption<string> outGoingOpt = item2;

                // The links come from the trigger work's flow, or from the owner system's own
                // links when the trigger has no flow. In that case owner must be Some.
                FSharpList<CausalLink> parentLinks;

                if (trigFlow != null)
                {
                    FSharpOption<FlowDecl> tf = trigFlow;
                    parentLinks = tf.Value.Links;
                }
                else
                {
                    parentLinks = owner.Value.Links;
                }

                if (outGoingOpt == null)
                {
                    return null;
                }
                else
                {
                    FSharpOption<string> v = outGoingOpt;
                    string vEdge = v.Value;
                    // The round records the API name, the system, the trigger and outgoing edge
                    // ids, and whether any of the chosen links satisfies isResetLink.
                    return FSharpOption<IrApiRound>.Some(new IrApiRound(api.Name, sysName, trigEdge, vEdge, ListModule.Exists<CausalLink>(FSharpFunc<CausalLink, bool>.FromConverter(isResetLink), parentLinks)));
                }
            }
        }

        /// <summary>
        /// Applies TryBuildApiRoundOfKind to each (system name, API) entry, with wantProductBound
        /// passed through, and drops the entries that yield None. DistinctBy on apiRoundSortKey
        /// keeps only the first round per key, in input order, so later duplicates are discarded.
        /// </summary>
        internal static FSharpList<IrApiRound> CollectApiRounds(SdfDocument sdf, ProjectDecl proj, FSharpSet<string> activeSet, FSharpList<IrWork> baseSortedWorks, FSharpList<Tuple<string, ApiDecl>> allApisWithSys, bool wantProductBound)
        {
            FSharpList<IrApiRound> rounds = ListModule.Choose<Tuple<string, ApiDecl>, IrApiRound>(FSharpFunc<Tuple<string, ApiDecl>, FSharpOption<IrApiRound>>.FromConverter(entry => TryBuildApiRoundOfKind(sdf, proj, activeSet, baseSortedWorks, wantProductBound, entry)), allApisWithSys);
            return ListModule.DistinctBy<IrApiRound, Tuple<string, string>>(FSharpFunc<IrApiRound, Tuple<string, string>>.FromConverter(apiRoundSortKey), rounds);
        }

        /// <summary>
        /// Parses all specs at once and returns the channel of the first input or output spec that
        /// has one. Specs without a channel are skipped. kindPrefix is compared ordinally, so any
        /// value other than exactly "input" or "output" (for example "Input") gives None.
        /// </summary>
        internal static FSharpOption<string> TryFirstIoSpec(string kindPrefix, FSharpList<string> specs)
        {
            ParsedIoSummary parsed = StructuredIoSpec.parseSpecs(specs);
            if (String.Equals(kindPrefix, "input"))
            {
                return ListModule.TryPick<AstInputSpec, string>(FSharpFunc<AstInputSpec, FSharpOption<string>>.FromConverter(spec => spec.ChannelOpt), parsed.Inputs);
            }
            else
            {
                if (String.Equals(kindPrefix, "output"))
                {
                    return ListModule.TryPick<AstOutputSpec, string>(FSharpFunc<AstOutputSpec, FSharpOption<string>>.FromConverter(spec => spec.ChannelOpt), parsed.Outputs);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Produces the binding tuple for one call target. The observe edge defaults to the target
        /// work itself when no observe reference is given. An observe reference must resolve into
        /// targetSystem and match exactly one lowered work by system, flow and uid; otherwise the
        /// edge is None while the raw reference is still returned.
        /// </summary>
        internal static Tuple<IrWork, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpList<string>> BuildCallBinding(SdfDocument sdf, FSharpList<IrWork> baseSortedWorks, SystemDecl targetSystem, FSharpList<string> reasons, FSharpOption<string> observe, FSharpOption<string> apiName, IrWork target, Unit unitVar)
        {
            FSharpOption<string> evalObs;
            if (observe == null)
            {
                evalObs = FSharpOption<string>.Some(target.Id);
            }
            else
            {
                FSharpOption<string> obs = observe;
                string obsVal = obs.Value;
                // The observe reference is resolved from the target system, not from the caller's
                // system.
                var res = CoreEngine.resolveCallReference(sdf, targetSystem.Name, null, true, obsVal);
                if (res.IsOk)
                {
                    var resOk = res.ResultValue;
                    SystemDecl ts = resOk.Item1;
                    // An observe reference that resolves into another system is rejected outright.
                    if (String.Equals(ts.Name, targetSystem.Name))
                    {
                        WorkDecl tw = resOk.Item3;
                        ts = resOk.Item1;
                        FSharpOption<FlowDecl> tf = resOk.Item2;
                        FSharpOption<string> tflowNameOpt;

                        if (tf == null)
                        {
                            tflowNameOpt = null;
                        }
                        else
                        {
                            FSharpOption<FlowDecl> flowVal = tf;
                            tflowNameOpt = FSharpOption<string>.Some(flowVal.Value.Name);
                        };
                        string tflowName;

                        if (tflowNameOpt != null)
                        {
                            FSharpOption<string> tfnOpt = tflowNameOpt;
                            tflowName = tfnOpt.Value;
                        }
                        else
                        {
                            // Works outside any flow carry the flow name "root", so the filter
                            // below compares against it.
                            tflowName = "root";
                        };
                        // The identity used here is system, flow and uid, which is the same triple
                        // that ResolveLegacyCallBinding checks for uniqueness.
                        FSharpList<IrWork> obsMatches = ListModule.Filter<IrWork>(FSharpFunc<IrWork, bool>.FromConverter(w => string.Equals(w.SystemName, ts.Name) && string.Equals(w.FlowName, tflowName) && string.Equals(w.Uid, tw.Uid)), baseSortedWorks);
                        if (obsMatches.Length == 1)
                        {
                            IrWork obsW = ListModule.Head<IrWork>(obsMatches);
                            evalObs = FSharpOption<string>.Some(obsW.Id);
                        }
                        else
                        {
                            evalObs = null;
                        }
                    }
                    else
                    {
                        evalObs = null;
                    }
                }
                else
                {
                    evalObs = null;
                }
            }

            FSharpOption<string> evalObsOpt = evalObs;

            FSharpList<string> childReasons;

            // Only for language version "ds2/v2" with a resolved observe edge are reasons flagged
            // by isStaticOnlyIndexedCallMessage removed. In every other case the reasons pass
            // through unchanged.
            if (string.Equals(sdf.LanguageVersion, "ds2/v2") && evalObsOpt != null)
            {
                childReasons = ListModule.Filter<string>(FSharpFunc<string, bool>.FromConverter(reason => !isStaticOnlyIndexedCallMessage(reason)), reasons);
            }
            else
            {
                childReasons = reasons;
            }

            // The tuple is target, API name, the raw observe reference, the resolved observe edge,
            // and the reasons. The raw observe is kept even when its rvelteria failed.
            return new Tuple<IrWork, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>(target, apiName, observe, evalObsOpt, childReasons);
        }

        /// <summary>
        /// Binds one legacy call, identified by caller work and call index, to a unique lowered
        /// target work. It throws CallBindingUnsupportedException when the caller or target
        /// identity is ambiguous. A resolver error becomes either that exception or an
        /// InvalidOperationException, chosen by the resolver's flag.
        /// </summary>
        internal static Tuple<IrWork, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpList<string>> ResolveLegacyCallBinding(SdfDocument sdf, FSharpList<IrWork> baseSortedWorks, IrWork callerWork, int callIndex, string rawTargetRef)
        {
            FSharpList<IrWork> callerMatches = ListModule.Filter<IrWork>(FSharpFunc<IrWork, bool>.FromConverter(w => string.Equals(w.SystemName, callerWork.SystemName) && string.Equals(w.FlowName, callerWork.FlowName) && string.Equals(w.Uid, callerWork.Uid)), baseSortedWorks);

            // The caller's (system, flow, uid) must be unique among lowered works before
            // resolution starts. Any other count, including zero, throws with tag
            // CALL-E422_UNSUPPORTED.
            if (callerMatches.Length != 1)
            {
                throw new CallBindingUnsupportedException("CALL-E422_UNSUPPORTED", String.Format("Ambiguous legacy caller Work identity: {0}", callerWork.Id));
            }

            FSharpOption<string> callerFlowScopeOpt;

            // A "root" scope chain means the caller sits outside any flow, so no flow scope is
            // passed to rvelteria.
            if (string.Equals(callerWork.FlowName, "root"))
            {
                callerFlowScopeOpt = null;
            }
            else
            {
                callerFlowScopeOpt = FSharpOption<string>.Some(callerWork.FlowName);
            }

            // Resolution uses the caller's system, optional flow scope, uid and call index, so the
            // same raw reference can bind differently for different callers.
            var resCall = CoreEngine.resolveWorkCallReference(sdf, callerWork.SystemName, callerFlowScopeOpt, callerWork.Uid, callIndex, rawTargetRef);

            string errMsg;
            string errTag;

            if (resCall.IsError)
            {
                // Item3 of the error decides the exception type. When true, the resolver's tag and
                // message are kept as an unsupported-binding error. When false, they are joined as
                // "tag: message", for example "E1: bad ref", in an InvalidOperationException.
                if (resCall.ErrorValue.Item3)
                {
                    errMsg = resCall.ErrorValue.Item2;
                    errTag = resCall.ErrorValue.Item1;
                    throw new CallBindingUnsupportedException(errTag, errMsg);
                }
                else
                {
                    errMsg = resCall.ErrorValue.Item2;
                    errTag = resCall.ErrorValue.Item1;
                    throw new InvalidOperationException(String.Format("{0}: {1}", errTag, errMsg));
                }
            }

            var ok = resCall.ResultValue;
            WorkDecl targetWork = ok.Item3;
            SystemDecl ts = ok.Item1;
            FSharpOption<FlowDecl> tf = ok.Item2;
            FSharpList<string> ambs = ok.Item6;
            // Item5 becomes the observe reference and Item4 the API name when passed to
            // BuildCallBinding, matching that method's parameter order.
            FSharpOption<string> tEsn = ok.Item5;
            FSharpOption<string> tEcrn = ok.Item4;

            FSharpOption<string> tflowNameOpt2;

            if (tf == null)
            {
                tflowNameOpt2 = null;
            }
            else
            {
                FSharpOption<FlowDecl> fl = tf;
                tflowNameOpt2 = FSharpOption<string>.Some(fl.Value.Name);
            };

            string tflowName;

            if (tflowNameOpt2 != null)
            {
                FSharpOption<string> tfnOpt = tflowNameOpt2;
                tflowName = tfnOpt.Value;
            }
            else
            {
                tflowName = "root";
            };

            // In an arrayed system the target is the instance the reference names ('Cyl[1].Push'),
            // or the caller's own instance.
            string tInstance = string.Equals(ts.Name, callerWork.SystemName) ? callerWork.SystemInstanceId : CoreEngine.systemInstancePrefix(ts, rawTargetRef);
            // A lowered work matches when it has the target's system and flow, and either the
            // declared uid, or the chosen instance id with its source name equal to the declared
            // work name once the instance prefix is stripped. The instance branch is off when
            // tInstance equals the bare system name, so then only the uid counts.
            FSharpList<IrWork> tMatches = ListModule.Filter<IrWork>(FSharpFunc<IrWork, bool>.FromConverter(w => string.Equals(w.SystemName, ts.Name) && string.Equals(w.FlowName, tflowName) && (string.Equals(w.Uid, targetWork.Uid)
                || string.Equals(w.SystemInstanceId, tInstance) && !string.Equals(tInstance, ts.Name) && string.Equals(CoreEngine.stripInstancePrefix(ts, w.SourceName), targetWork.Name))), baseSortedWorks);

            if (tMatches.Length == 1)
            {
                IrWork tw2 = ListModule.Head<IrWork>(tMatches);

                // The single match must also be unique by (system, flow, uid). For example, two
                // instance copies sharing one uid fail here even though the instance filter picked
                // one of them.
                FSharpList<IrWork> tCallerMatches = ListModule.Filter<IrWork>(FSharpFunc<IrWork, bool>.FromConverter(w => string.Equals(w.SystemName, tw2.SystemName) && string.Equals(w.FlowName, tw2.FlowName) && string.Equals(w.Uid, tw2.Uid)), baseSortedWorks);

                if (tCallerMatches.Length == 1)
                {
                    return BuildCallBinding(sdf, baseSortedWorks, ts, ambs, tEsn, tEcrn, tw2, null);
                }
            }

            // Reached when either match count is not one, and reports the raw reference that could
            // not be bound uniquely.
            throw new CallBindingUnsupportedException("CALL-E422_UNSUPPORTED", String.Format("The exact Call target has an ambiguous legacy Work identity: {0}", rawTargetRef));
        }

        /// <summary>
        /// Returns true once an element of xs1 equals conflictMsg ordinally, and false for an empty
        /// list. The loop reassigns its parameters instead of recursing, so stack depth does not
        /// grow with list length.
        /// </summary>
        internal static bool ListContains<T>(string conflictMsg, T e, FSharpList<string> xs1)
        {
            while (true)
            {
                // TailOrNull is null only on the empty list node, which ends the scan.
                if (xs1.TailOrNull == null)
                {
                    return false;
                }
                else
                {
                    FSharpList<string> tailList = xs1;
                    FSharpList<string> tail = tailList.TailOrNull;
                    string head = tailList.HeadOrDefault;
                    if (string.Equals(conflictMsg, head))
                    {
                        return true;
                    }
                    else
                    {
                        string c1 = conflictMsg;
                        T c2 = e;
                        xs1 = tail;
                        e = c2;
                        conflictMsg = c1;
                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// Projects a system to its name. The single shared Instance is reused wherever a name
        /// selector is passed.
        /// </summary>
        [Serializable]
        internal sealed class SelectSystemName : FSharpFunc<SystemDecl, string>
        {
            [DebuggerNonUserCode]
            internal SelectSystemName()
            {
            }

            public override string Invoke(SystemDecl s)
            {
                return s.Name;
            }

            internal static readonly SelectSystemName Instance = new SelectSystemName();
        }
        /// <summary>
        /// Tests one explicit target string against a system: either the exact system name, or dkz
        /// of the target equal to cleanS. cleanS is computed by the creator, so it is not
        /// recomputed for every target.
        /// </summary>
        [Serializable]
        internal sealed class MatchesExplicitTarget : FSharpFunc<string, bool>
        {
            public SystemDecl s;

            public string cleanS;

            [DebuggerNonUserCode]
            internal MatchesExplicitTarget(SystemDecl s, string cleanS)
            {
                this.s = s;
                this.cleanS = cleanS;
            }

            public override bool Invoke(string target)
            {
                if (string.Equals(target, s.Name))
                {
                    return true;
                }
                else
                {
                    return string.Equals(dkz(target), cleanS);
                }
            }
        }
        [Serializable]
        internal sealed class IsExplicitTarget : FSharpFunc<SystemDecl, bool>
        {
            public FSharpList<string> explicitTargets;

            [DebuggerNonUserCode]
            internal IsExplicitTarget(FSharpList<string> explicitTargets)
            {
                this.explicitTargets = explicitTargets;
            }

            public override bool Invoke(SystemDecl s)
            {
                // cleanS is computed once per system and shared by every target comparison in the
                // Exists call.
                string cleanS = dkz(s.Name);
                return ListModule.Exists<string>(new MatchesExplicitTarget(s, cleanS), explicitTargets);
            }
        }
        [Serializable]
        internal sealed class SelectCandidateSystemName : FSharpFunc<SystemDecl, string>
        {
            [DebuggerNonUserCode]
            internal SelectCandidateSystemName()
            {
            }

            public override string Invoke(SystemDecl s)
            {
                return s.Name;
            }

            internal static readonly SelectCandidateSystemName Instance = new SelectCandidateSystemName();
        }
        /// <summary>
        /// Keeps a system when ProjectDeclModule.isActiveSystem reports its name as active in the
        /// captured project.
        /// </summary>
        [Serializable]
        internal sealed class IsProjectActiveSystem : FSharpFunc<SystemDecl, bool>
        {
            public ProjectDecl proj;

            [DebuggerNonUserCode]
            internal IsProjectActiveSystem(ProjectDecl proj)
            {
                this.proj = proj;
            }

            public override bool Invoke(SystemDecl s)
            {
                return ProjectDeclModule.isActiveSystem(proj, s.Name);
            }
        }
        [Serializable]
        internal sealed class SelectActiveSystemName : FSharpFunc<SystemDecl, string>
        {
            [DebuggerNonUserCode]
            internal SelectActiveSystemName()
            {
            }

            public override string Invoke(SystemDecl s)
            {
                return s.Name;
            }

            internal static readonly SelectActiveSystemName Instance = new SelectActiveSystemName();
        }
        /// <summary>
        /// Compares the system kind with SystemKind.ActiveSystem using F#'s generic structural
        /// equality.
        /// </summary>
        [Serializable]
        internal sealed class IsActiveSystemKind : FSharpFunc<SystemDecl, bool>
        {
            [DebuggerNonUserCode]
            internal IsActiveSystemKind()
            {
            }

            public override bool Invoke(SystemDecl s)
            {
                return s.Kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly IsActiveSystemKind Instance = new IsActiveSystemKind();
        }
        /// <summary>
        /// Holds only for a system whose name equals sysName ordinally and whose kind is
        /// ActiveSystem. A same-named system of another kind is rejected.
        /// </summary>
        [Serializable]
        internal sealed class IsNamedActiveSystem : FSharpFunc<SystemDecl, bool>
        {
            public string sysName;

            [DebuggerNonUserCode]
            internal IsNamedActiveSystem(string sysName)
            {
                this.sysName = sysName;
            }

            public override bool Invoke(SystemDecl s)
            {
                if (string.Equals(s.Name, sysName))
                {
                    return s.Kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
                }
                else
                {
                    return false;
                }
            }
        }
        [Serializable]
        internal sealed class SelectPairSecond : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal SelectPairSecond()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly SelectPairSecond Instance = new SelectPairSecond();
        }
        /// <summary>
        /// Turns a grouped (key, list of pairs) entry into the key and the set of the pairs' second
        /// items. For example, ("A", [("A","x"), ("A","y"), ("A","x")]) becomes ("A", {x, y}),
        /// because the set removes duplicates.
        /// </summary>
        [Serializable]
        internal sealed class GroupToSet : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpSet<string>>>
        {
            [DebuggerNonUserCode]
            internal GroupToSet()
            {
            }

            public override Tuple<string, FSharpSet<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
            {
                string item1 = tupledArg.Item1;
                FSharpList<Tuple<string, string>> item2 = tupledArg.Item2;
                string item3 = item1;
                FSharpList<string> mapped = ListModule.Map<Tuple<string, string>, string>(SelectPairSecond.Instance, item2);
                FSharpSet<string> resSet = new FSharpSet<string>(mapped);
                return new Tuple<string, FSharpSet<string>>(item3, resSet);
            }

            internal static readonly GroupToSet Instance = new GroupToSet();
        }
        [Serializable]
        internal sealed class SelectPairFirst : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal SelectPairFirst()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly SelectPairFirst Instance = new SelectPairFirst();
        }
        /// <summary>
        /// Negates set membership, so it keeps only the names that are absent from activeSet.
        /// </summary>
        [Serializable]
        internal sealed class IsNotActive : FSharpFunc<string, bool>
        {
            public FSharpSet<string> activeSet;

            [DebuggerNonUserCode]
            internal IsNotActive(FSharpSet<string> activeSet)
            {
                this.activeSet = activeSet;
            }

            public override bool Invoke(string v)
            {
                return !SetModule.Contains<string>(v, activeSet);
            }
        }
        [Serializable]
        internal sealed partial class CallAdjacencyLookup : FSharpFunc<string, FSharpList<string>>
        {
            /// <summary>
            /// Adjacency map from a name to the set of names linked to it, captured for the lookup
            /// this function value performs.
            /// </summary>
            public FSharpMap<string, FSharpSet<string>> callAdj;

            [DebuggerNonUserCode]
            internal CallAdjacencyLookup(FSharpMap<string, FSharpSet<string>> callAdj)
            {
                this.callAdj = callAdj;
            }
        }
    }
}
