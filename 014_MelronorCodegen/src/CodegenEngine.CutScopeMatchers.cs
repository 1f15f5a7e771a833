/*
 * These classes are F# function objects that the code generator passes as predicates and mappers
 * to List, Set and Regex helpers. They resolve a textual reference against
 * intermediate-representation items: scoped variables, observes, works, edge groups, API
 * declarations and call specs. Each closure stores the values it needs in public fields when it is
 * built and only reads them in Invoke. Several build a smaller matcher per call, such as
 * ScopedObserveMatcher building InstanceObserveNameMatcher, or EdgeEndpointInSetMatcher building
 * its source and target matchers. Closures with no captured values expose a SharedInstance for
 * reuse. All name comparisons use string.Equals, so they are exact and case-sensitive; only the
 * "input:" and "output:" prefix tests ignore case.
 */
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    internal sealed partial class CurriedStringAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        /// <summary>
        /// Wraps a curried four-string function so that supplying the first argument gives a
        /// CurriedStringBinderTriple around the remaining three-argument function, not the bare
        /// inner result.
        /// </summary>
        internal CurriedStringAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            // Only the first argument is applied here; the other three stay pending, so the final
            // string is produced only once all four arguments have been given.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> applied = inner.Invoke(arg);
            return new CurriedStringBinderTriple(applied);
        }
    }

    internal static class WhitespaceStripper
    {
        /// <summary>
        /// Returns the matched text with every run of whitespace removed, so a match of "a . b"
        /// becomes "a.b"; its Match-to-string signature fits a Regex.Replace evaluator.
        /// </summary>
        internal static string Invoke(Match m)
        {
            return Regex.Replace(m.Value, "\\s+", "");
        }
    }

    [Serializable]
    internal sealed class ScopedVariableMatcher : FSharpFunc<IrScopedVariable, bool>
    {
        public string sysScope;
        public string targetName;

        internal ScopedVariableMatcher(string sysScope, string targetName)
        {
            this.sysScope = sysScope;
            this.targetName = targetName;
        }

        public override bool Invoke(IrScopedVariable v)
        {
            // Qualified forms match from any scope: either the variable's QualifiedName or
            // "System.Name". For example, SystemName "Pump" and name "speed" match the target
            // "Pump.speed".
            if (string.Equals(v.QualifiedName, targetName) || string.Equals(string.Concat(v.SystemName, ".", v.Declaration.Name), targetName))
            {
                return true;
            }
            // Bare forms resolve only inside the variable's own system. With sysScope "Pump", both
            // "speed" and "variable.speed" match; from any other scope the method returns false.
            if (string.Equals(v.SystemName, sysScope))
            {
                if (string.Equals(v.Declaration.Name, targetName))
                {
                    return true;
                }
                return string.Equals(string.Concat("variable.", v.Declaration.Name), targetName);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class InstanceObserveNameMatcher : FSharpFunc<string, bool>
    {
        public string targetName;
        public IrScopedObserve observe;

        internal InstanceObserveNameMatcher(string targetName, IrScopedObserve observe)
        {
            this.targetName = targetName;
            this.observe = observe;
        }

        public override bool Invoke(string instId)
        {
            if (string.Equals(string.Concat(instId, ".", observe.Declaration.Name), targetName))
            {
                return true;
            }
            return string.Equals(string.Concat(instId, ".observe.", observe.Declaration.Name), targetName);
        }
    }

    [Serializable]
    internal sealed class ScopedObserveMatcher : FSharpFunc<IrScopedObserve, bool>
    {
        public ControlProjectIr ir;
        public string sysScope;
        public string targetName;

        internal ScopedObserveMatcher(ControlProjectIr ir, string sysScope, string targetName)
        {
            this.ir = ir;
            this.sysScope = sysScope;
            this.targetName = targetName;
        }

        public override bool Invoke(IrScopedObserve o)
        {
            // This runs before the other tests, so the instance list is fetched for every observe
            // even when a qualified name would already match. It is true when any instance of the
            // observe's system gives "inst.name" or "inst.observe.name".
            bool instanceMatch = ListModule.Exists<string>(new InstanceObserveNameMatcher(targetName, o), IrInputBindings.systemInstancesOf(ir, o.SystemName));
            if (string.Equals(o.QualifiedName, targetName) || string.Equals(string.Concat(o.SystemName, ".", o.Declaration.Name), targetName))
            {
                return true;
            }
            // The bare forms "name" and "observe.name" count only when the observe belongs to
            // sysScope itself.
            if (string.Equals(o.SystemName, sysScope)
                && (string.Equals(o.Declaration.Name, targetName) || string.Equals(string.Concat("observe.", o.Declaration.Name), targetName)))
            {
                return true;
            }
            // The instance form is the last fallback, and it does not depend on sysScope, so an
            // instance-qualified name matches from any scope.
            return instanceMatch;
        }
    }

    [Serializable]
    internal sealed class CutReferenceFilter : FSharpFunc<string, bool>
    {
        public ControlProjectIr ir;
        public FSharpSet<string> keptSystemSet;
        public string sysScope;

        internal CutReferenceFilter(ControlProjectIr ir, FSharpSet<string> keptSystemSet, string sysScope)
        {
            this.ir = ir;
            this.keptSystemSet = keptSystemSet;
            this.sysScope = sysScope;
        }

        public override bool Invoke(string refTxt)
        {
            return refAllowedInCutWith(ir, keptSystemSet, sysScope, refTxt);
        }
    }

    [Serializable]
    internal sealed class InputPrefixTest : FSharpFunc<string, bool>
    {
        internal InputPrefixTest()
        {
        }

        public override bool Invoke(string s)
        {
            // The test ignores case, so "INPUT:x" and "input:x" both pass.
            return s.StartsWith("input:", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// One reusable instance is enough because the predicate captures nothing.
        /// </summary>
        internal static readonly InputPrefixTest SharedInstance = new InputPrefixTest();
    }

    [Serializable]
    internal sealed class WorkIdEndpointMatcher : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> pWorkIdSet;

        internal WorkIdEndpointMatcher(FSharpSet<string> pWorkIdSet)
        {
            this.pWorkIdSet = pWorkIdSet;
        }

        public override bool Invoke(EndpointItem s)
        {
            return SetModule.Contains<string>(s.Ref, pWorkIdSet);
        }
    }

    [Serializable]
    internal sealed class ActiveEdgeFromSetTest : FSharpFunc<IrEdgeGroup, bool>
    {
        public FSharpSet<string> pWorkIdSet;

        internal ActiveEdgeFromSetTest(FSharpSet<string> pWorkIdSet)
        {
            this.pWorkIdSet = pWorkIdSet;
        }

        public override bool Invoke(IrEdgeGroup ed)
        {
            // Explicit-reset edges and self-cycles never count as active, whatever their sources.
            // Any other edge group is active when at least one source endpoint refers to a work in
            // pWorkIdSet.
            if (!ed.IsExplicitReset && !ed.IsSelfCycle)
            {
                return ListModule.Exists<EndpointItem>(new WorkIdEndpointMatcher(pWorkIdSet), ed.Sources);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class EndpointSourceRefMatcher : FSharpFunc<EndpointItem, bool>
    {
        public string cur;

        internal EndpointSourceRefMatcher(string cur)
        {
            this.cur = cur;
        }

        public override bool Invoke(EndpointItem s)
        {
            // Compares the endpoint's Ref with cur exactly and case-sensitively.
            return string.Equals(s.Ref, cur);
        }
    }

    [Serializable]
    internal sealed class EndpointTargetRefMatcher : FSharpFunc<EndpointItem, bool>
    {
        public string cur;

        internal EndpointTargetRefMatcher(string cur)
        {
            this.cur = cur;
        }

        public override bool Invoke(EndpointItem t)
        {
            // Same exact comparison as the source matcher, kept as a separate type for target
            // endpoints.
            return string.Equals(t.Ref, cur);
        }
    }

    [Serializable]
    internal sealed class VisitedBothWaysMatcher : FSharpFunc<IrWork, bool>
    {
        public FSharpSet<string> pWorkIdSet;
        public HashSet<string> fwdVisited;
        public HashSet<string> bwdVisited;

        internal VisitedBothWaysMatcher(FSharpSet<string> pWorkIdSet, HashSet<string> fwdVisited, HashSet<string> bwdVisited)
        {
            this.pWorkIdSet = pWorkIdSet;
            this.fwdVisited = fwdVisited;
            this.bwdVisited = bwdVisited;
        }

        public override bool Invoke(IrWork w)
        {
            if (SetModule.Contains<string>(w.Id, pWorkIdSet) && fwdVisited.Contains(w.Id))
            {
                return bwdVisited.Contains(w.Id);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class ForwardVisitedMatcher : FSharpFunc<IrWork, bool>
    {
        public FSharpSet<string> pWorkIdSet;
        public HashSet<string> fwdVisited;

        internal ForwardVisitedMatcher(FSharpSet<string> pWorkIdSet, HashSet<string> fwdVisited)
        {
            this.pWorkIdSet = pWorkIdSet;
            this.fwdVisited = fwdVisited;
        }

        public override bool Invoke(IrWork w)
        {
            if (SetModule.Contains<string>(w.Id, pWorkIdSet))
            {
                return fwdVisited.Contains(w.Id);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class ObserveNameInScopeMatcher : FSharpFunc<IrScopedObserve, bool>
    {
        public IrWork scopeWork;
        public string name;

        internal ObserveNameInScopeMatcher(IrWork scopeWork, string name)
        {
            this.scopeWork = scopeWork;
            this.name = name;
        }

        public override bool Invoke(IrScopedObserve o)
        {
            if (string.Equals(o.SystemName, scopeWork.SystemName))
            {
                return string.Equals(o.Declaration.Name, name);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class SystemInstanceMatcher : FSharpFunc<string, bool>
    {
        public string sysSeg;

        internal SystemInstanceMatcher(string sysSeg)
        {
            this.sysSeg = sysSeg;
        }

        public override bool Invoke(string instId)
        {
            return string.Equals(instId, sysSeg);
        }
    }

    [Serializable]
    internal sealed class ObserveSegmentMatcher : FSharpFunc<IrScopedObserve, bool>
    {
        public ControlProjectIr ir;
        public string sysSeg;
        public string obsSeg;

        internal ObserveSegmentMatcher(ControlProjectIr ir, string sysSeg, string obsSeg)
        {
            this.ir = ir;
            this.sysSeg = sysSeg;
            this.obsSeg = obsSeg;
        }

        public override bool Invoke(IrScopedObserve o)
        {
            // The observe name must equal obsSeg first. The system segment may then be the system
            // name itself or any instance id of that system; for example, sysSeg "P2" matches
            // observe "ready" of system "Pump" when "P2" is listed as an instance of "Pump".
            if (string.Equals(o.Declaration.Name, obsSeg))
            {
                if (string.Equals(o.SystemName, sysSeg))
                {
                    return true;
                }
                // Checked only after the direct system-name test fails, so the instance list is
                // fetched only for name matches.
                return ListModule.Exists<string>(new SystemInstanceMatcher(sysSeg), IrInputBindings.systemInstancesOf(ir, o.SystemName));
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class SourceNameInFlowMatcher : FSharpFunc<IrWork, bool>
    {
        public IrWork scopeWork;
        public string wName;

        internal SourceNameInFlowMatcher(IrWork scopeWork, string wName)
        {
            this.scopeWork = scopeWork;
            this.wName = wName;
        }

        public override bool Invoke(IrWork w)
        {
            bool sameFlow;
            // A work counts as the same system when either the instance id or the system name
            // equals scopeWork's; it then also needs scopeWork's flow and the source name wName.
            if (string.Equals(w.SystemInstanceId, scopeWork.SystemInstanceId) || string.Equals(w.SystemName, scopeWork.SystemName))
            {
                sameFlow = string.Equals(w.FlowName, scopeWork.FlowName);
            }
            else
            {
                sameFlow = false;
            }
            if (sameFlow)
            {
                return string.Equals(w.SourceName, wName);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class RootFlowSourceMatcher : FSharpFunc<IrWork, bool>
    {
        public IrWork scopeWork;
        public string wName;

        internal RootFlowSourceMatcher(IrWork scopeWork, string wName)
        {
            this.scopeWork = scopeWork;
            this.wName = wName;
        }

        public override bool Invoke(IrWork w)
        {
            bool rootFlow;
            if (string.Equals(w.SystemInstanceId, scopeWork.SystemInstanceId) || string.Equals(w.SystemName, scopeWork.SystemName))
            {
                rootFlow = string.Equals(w.FlowName, "root");
            }
            else
            {
                rootFlow = false;
            }
            if (rootFlow)
            {
                return string.Equals(w.SourceName, wName);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class FlowSourceMatcher : FSharpFunc<IrWork, bool>
    {
        public IrWork scopeWork;
        public string segB;
        public string segA;

        internal FlowSourceMatcher(IrWork scopeWork, string segB, string segA)
        {
            this.scopeWork = scopeWork;
            this.segB = segB;
            this.segA = segA;
        }

        public override bool Invoke(IrWork w)
        {
            bool inFlow;
            // segA is compared with the flow name and segB with the source name, so segA "main"
            // and segB "fill" match work "fill" in flow "main" of the same system or instance.
            if (string.Equals(w.SystemInstanceId, scopeWork.SystemInstanceId) || string.Equals(w.SystemName, scopeWork.SystemName))
            {
                inFlow = string.Equals(w.FlowName, segA);
            }
            else
            {
                inFlow = false;
            }
            if (inFlow)
            {
                return string.Equals(w.SourceName, segB);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class ApiDeclMatcher : FSharpFunc<Tuple<string, ApiDecl>, bool>
    {
        public string segB;
        public string segA;

        internal ApiDeclMatcher(string segB, string segA)
        {
            this.segB = segB;
            this.segA = segA;
        }

        public override bool Invoke(Tuple<string, ApiDecl> tupledArg)
        {
            string systemName = tupledArg.Item1;
            ApiDecl api = tupledArg.Item2;
            // segA must equal the system name and segB the API name, so segA "Pump" and segB
            // "start" match only the pair ("Pump", start).
            if (string.Equals(systemName, segA))
            {
                return string.Equals(api.Name, segB);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class WorkFlowMatcher : FSharpFunc<IrWork, bool>
    {
        public string systemName;
        public string obsOrCmd;

        internal WorkFlowMatcher(string systemName, string obsOrCmd)
        {
            this.systemName = systemName;
            this.obsOrCmd = obsOrCmd;
        }

        public override bool Invoke(IrWork w)
        {
            if (MatchesSystemSegment(w, systemName))
            {
                // obsOrCmd may be the work's Id, its QualifiedId, or "Flow.Source". For example,
                // "main.fill" matches a work with FlowName "main" and SourceName "fill".
                if (string.Equals(w.Id, obsOrCmd) || string.Equals(w.QualifiedId, obsOrCmd) || string.Equals(string.Concat(w.FlowName, ".", w.SourceName), obsOrCmd))
                {
                    return true;
                }
                // The bare source-name fallback accepts a work from any flow of that system, so
                // two flows that share a source name both match.
                return string.Equals(w.SourceName, obsOrCmd);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class WorkSegmentFinder : FSharpFunc<IrWork, bool>
    {
        public string workSeg;
        public string sysSeg;
        public string flowSeg;

        internal WorkSegmentFinder(string workSeg, string sysSeg, string flowSeg)
        {
            this.workSeg = workSeg;
            this.sysSeg = sysSeg;
            this.flowSeg = flowSeg;
        }

        public override bool Invoke(IrWork w)
        {
            if (MatchesSystemSegment(w, sysSeg) && string.Equals(w.FlowName, flowSeg))
            {
                return string.Equals(w.SourceName, workSeg);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class WorkSegmentMatcher : FSharpFunc<IrWork, bool>
    {
        public string workSeg;
        public string sysSeg;
        public string flowSeg;

        internal WorkSegmentMatcher(string workSeg, string sysSeg, string flowSeg)
        {
            this.workSeg = workSeg;
            this.sysSeg = sysSeg;
            this.flowSeg = flowSeg;
        }

        public override bool Invoke(IrWork w)
        {
            if (MatchesSystemSegment(w, sysSeg) && string.Equals(w.FlowName, flowSeg))
            {
                return string.Equals(w.SourceName, workSeg);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class NormalizedWorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        public string norm;

        internal NormalizedWorkIdMatcher(string norm)
        {
            this.norm = norm;
        }

        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.Id, norm))
            {
                return true;
            }
            return string.Equals(w.QualifiedId, norm);
        }
    }

    [Serializable]
    internal sealed class ApiBoundaryFlowTest : FSharpFunc<IrWork, bool>
    {
        internal ApiBoundaryFlowTest()
        {
        }

        public override bool Invoke(IrWork w)
        {
            // Ordinal prefix test, so unlike the input and output tests this one is
            // case-sensitive.
            return w.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal);
        }

        internal static readonly ApiBoundaryFlowTest SharedInstance = new ApiBoundaryFlowTest();
    }

    [Serializable]
    internal sealed class SourceInSetMatcher : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> pWorkIdSet;

        internal SourceInSetMatcher(FSharpSet<string> pWorkIdSet)
        {
            this.pWorkIdSet = pWorkIdSet;
        }

        public override bool Invoke(EndpointItem s)
        {
            return SetModule.Contains<string>(s.Ref, pWorkIdSet);
        }
    }

    [Serializable]
    internal sealed class TargetInSetMatcher : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> pWorkIdSet;

        internal TargetInSetMatcher(FSharpSet<string> pWorkIdSet)
        {
            this.pWorkIdSet = pWorkIdSet;
        }

        public override bool Invoke(EndpointItem t)
        {
            return SetModule.Contains<string>(t.Ref, pWorkIdSet);
        }
    }

    [Serializable]
    internal sealed class EdgeEndpointInSetMatcher : FSharpFunc<IrEdgeGroup, bool>
    {
        public FSharpSet<string> pWorkIdSet;

        internal EdgeEndpointInSetMatcher(FSharpSet<string> pWorkIdSet)
        {
            this.pWorkIdSet = pWorkIdSet;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // Sources are checked first and targets only when no source matched. Unlike
            // ActiveEdgeFromSetTest, reset and self-cycle edges are not excluded.
            if (ListModule.Exists<EndpointItem>(new SourceInSetMatcher(pWorkIdSet), e.Sources))
            {
                return true;
            }
            return ListModule.Exists<EndpointItem>(new TargetInSetMatcher(pWorkIdSet), e.Targets);
        }
    }

    [Serializable]
    internal sealed class WorkExistsPredicates : FSharpFunc<IrWork, bool>
    {
        internal WorkExistsPredicates()
        {
        }

        public override bool Invoke(IrWork w)
        {
            if (!w.CallBindings.IsEmpty)
            {
                return true;
            }
            return !w.Calls.IsEmpty;
        }

        internal static readonly WorkExistsPredicates SharedInstance = new WorkExistsPredicates();
    }

    [Serializable]
    internal sealed class CallTargetMatcher : FSharpFunc<IrCallSpec, bool>
    {
        public string targetSystemName;

        internal CallTargetMatcher(string targetSystemName)
        {
            this.targetSystemName = targetSystemName;
        }

        public override bool Invoke(IrCallSpec cb)
        {
            return string.Equals(cb.TargetSystemName, targetSystemName);
        }
    }

    [Serializable]
    internal sealed class CallBindingsFilter : FSharpFunc<IrWork, FSharpList<IrCallSpec>>
    {
        public string targetSystemName;

        internal CallBindingsFilter(string targetSystemName)
        {
            this.targetSystemName = targetSystemName;
        }

        public override FSharpList<IrCallSpec> Invoke(IrWork w)
        {
            return ListModule.Filter<IrCallSpec>(new CallTargetMatcher(targetSystemName), w.CallBindings);
        }
    }

    [Serializable]
    internal sealed class CallPredicates : FSharpFunc<IrCallSpec, bool>
    {
        internal CallPredicates()
        {
        }

        public override bool Invoke(IrCallSpec cb)
        {
            FSharpOption<string> observeWorkId = cb.ObserveWorkIdOpt;
            // An F# None option is represented as null, so a call with no observe work is rejected
            // here.
            if (observeWorkId == null)
            {
                return false;
            }
            // A call that observes its own target work is excluded; true only when the two ids
            // differ.
            return !string.Equals(observeWorkId.Value, cb.TargetWorkId);
        }

        internal static readonly CallPredicates SharedInstance = new CallPredicates();
    }

    [Serializable]
    internal sealed class PathWorkPredicates : FSharpFunc<IrWork, bool>
    {
        internal PathWorkPredicates()
        {
        }

        public override bool Invoke(IrWork pw)
        {
            return !pw.TokenOps.IsEmpty;
        }

        internal static readonly PathWorkPredicates SharedInstance = new PathWorkPredicates();
    }

    [Serializable]
    internal sealed class CallFlagPredicates : FSharpFunc<IrCallSpec, bool>
    {
        internal CallFlagPredicates()
        {
        }

        public override bool Invoke(IrCallSpec cb)
        {
            return cb.ReuseCompleted;
        }

        internal static readonly CallFlagPredicates SharedInstance = new CallFlagPredicates();
    }

    [Serializable]
    internal sealed class CallAllPredicates : FSharpFunc<IrCallSpec, bool>
    {
        internal CallAllPredicates()
        {
        }

        public override bool Invoke(IrCallSpec cb)
        {
            return callSpecHasInput(cb);
        }

        internal static readonly CallAllPredicates SharedInstance = new CallAllPredicates();
    }

    [Serializable]
    internal sealed class OutputPrefixTest : FSharpFunc<string, bool>
    {
        internal OutputPrefixTest()
        {
        }

        public override bool Invoke(string s)
        {
            // The test ignores case, so "Output:y" and "output:y" both pass.
            return s.StartsWith("output:", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly OutputPrefixTest SharedInstance = new OutputPrefixTest();
    }

    [Serializable]
    internal sealed class CallExistsPredicates : FSharpFunc<IrCallSpec, bool>
    {
        internal CallExistsPredicates()
        {
        }

        public override bool Invoke(IrCallSpec cb)
        {
            // A set actuator output address is enough. Otherwise any IoSpecs entry starting with
            // "output:" counts; a sensor input address alone is not considered.
            if (cb.ActuatorOutputAddressOpt != null)
            {
                return true;
            }
            return ListModule.Exists<string>(OutputPrefixTest.SharedInstance, cb.IoSpecs);
        }

        internal static readonly CallExistsPredicates SharedInstance = new CallExistsPredicates();
    }

    [Serializable]
    internal sealed class IoSpecsPresentTest : FSharpFunc<IrWork, bool>
    {
        internal IoSpecsPresentTest()
        {
        }

        public override bool Invoke(IrWork pw)
        {
            return !pw.IoSpecs.IsEmpty;
        }

        internal static readonly IoSpecsPresentTest SharedInstance = new IoSpecsPresentTest();
    }

    [Serializable]
    internal sealed class AddressedObserveMatcher : FSharpFunc<IrScopedObserve, bool>
    {
        public string systemName;

        internal AddressedObserveMatcher(string systemName)
        {
            this.systemName = systemName;
        }

        public override bool Invoke(IrScopedObserve o)
        {
            if (string.Equals(o.SystemName, systemName))
            {
                return o.Declaration.AddressOpt != null;
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class CallIoTest : FSharpFunc<IrCallSpec, bool>
    {
        internal CallIoTest()
        {
        }

        public override bool Invoke(IrCallSpec cb)
        {
            // Broader than the output-only test: an actuator or sensor address is enough, and
            // otherwise any IoSpecs entry counts whatever its prefix.
            if (cb.ActuatorOutputAddressOpt != null || cb.SensorInputAddressOpt != null)
            {
                return true;
            }
            return !cb.IoSpecs.IsEmpty;
        }

        internal static readonly CallIoTest SharedInstance = new CallIoTest();
    }

    [Serializable]
    internal sealed partial class WorkHasMatchingCall : FSharpFunc<IrWork, bool>
    {
        internal WorkHasMatchingCall()
        {
        }
    }
}
