/*
 * Checks an SDF project against expansion budgets before a model is generated, and builds dotted
 * names for Works and endpoints. tryFindExpandedWorkBudgetFailureWithUnary makes four passes over
 * the project's Systems in order: System instance counts against a project-wide cap of 1024,
 * System and Flow Work budgets, authored Flow and API counts, then root Work sizing. The passes
 * share the firstFailure cell, and each step checks it and does nothing once it holds a value.
 * Pass one also fills instanceCounts, which pass four reads by System index. The qualify helpers
 * prefix Work references with a System instance name and, for non-root Flows, a Flow name.
 */
using System;
using System.Collections.Generic;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Returns None (null) when every pass finds nothing, otherwise whatever firstFailure holds
        /// at the end. pendingUnaryCount is only passed through to sizeRootWorks.
        /// </summary>
        internal static FSharpOption<WorkBudgetFailure> tryFindExpandedWorkBudgetFailureWithUnary(FSharpFunc<Tuple<int, FSharpOption<int>>, FSharpFunc<FSharpList<WorkDecl>, int>> pendingUnaryCount, SdfDocument sdf)
        {
            // failures and subSummaries are shared by every checkWorkBudget call, so their counts
            // accumulate across all Systems and Flows rather than resetting per scope.
            FSharpRef<int> failures = new FSharpRef<int>(0);
            FSharpRef<int> subSummaries = new FSharpRef<int>(0);
            // A null contents is the F# None, which is the "no failure yet" state that every guard
            // below tests.
            FSharpRef<FSharpOption<WorkBudgetFailure>> firstFailure = new FSharpRef<FSharpOption<WorkBudgetFailure>>(null);
            // Running total of instances already accepted. It is compared against 1024 by
            // subtraction, so it never needs to exceed the cap.
            int projectUsed = 0;
            // Gets exactly one entry per System, even when the System is skipped after a failure.
            // This keeps index s aligned with the System index used in pass four.
            var instanceCounts = new List<int>();
            var generatedSystems = ListModule.Indexed<SystemDecl>(sdf.Project.Systems);
            foreach (Tuple<int, SystemDecl> scope in generatedSystems)
            {
                int s = scope.Item1;
                SystemDecl sys = scope.Item2;
                // Starting at 1 means a System with no dimensions counts as one instance.
                int instCount = 1;
                if (firstFailure.contents == null)
                {
                    string instSysName = sdf.Project.Name + "." + sys.Name;
                    // Dimensions multiply. For example, [4; 8] gives 1*4 = 4, then 4*8 = 32.
                    foreach (int nowCount in sys.Dimensions)
                    {
                        // A zero or negative dimension is reported. Later dimensions only multiply
                        // while no failure is held.
                        if (nowCount < 1)
                        {
                            CoreEngine.recordExpandedWorkBudgetFailure(firstFailure, s, null, null, null, instSysName, "System array dimensions must be positive before expansion.");
                        }
                        else if (firstFailure.contents == null)
                        {
                            int cl;
                            // This tests the product against 1024 without forming a product that
                            // could overflow. instCount > 1024/n (integer division) is true
                            // exactly when instCount*n > 1024. For example, 32 and 33 give 1024/33
                            // = 31, and 32 > 31, while 32*33 = 1056. A result over the cap is
                            // clamped to 1025, which still fails the project check below.
                            if (instCount > 1024 / nowCount)
                            {
                                cl = 1025;
                            }
                            else
                            {
                                cl = instCount * nowCount;
                            }
                            instCount = cl;
                        }
                    }
                    if (firstFailure.contents == null)
                    {
                        // Written as a subtraction to avoid overflow. Systems without Works still
                        // use up instances here.
                        if (instCount > 1024 - projectUsed)
                        {
                            CoreEngine.recordExpandedWorkBudgetFailure(firstFailure, s, null, null, null, instSysName, "Project requires at least 1025 logical System instances; SPEC-00 section 8.1 permits at most 1024 project-wide, including Systems with no Works. No partial model was generated.");
                        }
                        else
                        {
                            projectUsed += instCount;
                        }
                    }
                }
                // Added on every iteration, including failed or skipped ones, so the list length
                // equals the number of Systems.
                instanceCounts.Add(instCount);
            }
            foreach (Tuple<int, SystemDecl> scope in generatedSystems)
            {
                int s = scope.Item1;
                SystemDecl sys = scope.Item2;
                if (firstFailure.contents == null)
                {
                    string instSysName = sdf.Project.Name + "." + sys.Name;
                    // Pass two recomputes the count through expandedInstanceCount rather than
                    // reading instanceCounts.
                    int instCount = CoreEngine.expandedInstanceCount(firstFailure, s, null, null, instSysName, sys.Dimensions);
                    // System-level Works are checked with no Flow index. Each Flow's Works follow
                    // with the same instance count and a name extended by the Flow name.
                    CoreEngine.checkWorkBudget(s, instCount, failures, subSummaries, firstFailure, null, instSysName, sys.Works, sys.UnrolledWorks);
                    foreach (Tuple<int, FlowDecl> flowScope in ListModule.Indexed<FlowDecl>(sys.Flows))
                    {
                        int f = flowScope.Item1;
                        FlowDecl flow = flowScope.Item2;
                        CoreEngine.checkWorkBudget(s, instCount, failures, subSummaries, firstFailure, FSharpOption<int>.Some(f), instSysName + "." + flow.Name, flow.Works, flow.UnrolledWorks);
                    }
                }
            }
            // These counters run across all Systems, so the limits apply to the whole project.
            // Because the test comes before the increment, the 1025th Flow is the one that fails.
            int seenFlows = 0;
            int seenApis = 0;
            foreach (Tuple<int, SystemDecl> scope in generatedSystems)
            {
                int s = scope.Item1;
                SystemDecl sys = scope.Item2;
                if (firstFailure.contents == null)
                {
                    string instSysName = sdf.Project.Name + "." + sys.Name;
                    foreach (Tuple<int, FlowDecl> flowScope in ListModule.Indexed<FlowDecl>(sys.Flows))
                    {
                        int f = flowScope.Item1;
                        FlowDecl flow = flowScope.Item2;
                        if (firstFailure.contents == null)
                        {
                            if (seenFlows >= 1024)
                            {
                                CoreEngine.recordExpandedWorkBudgetFailure(firstFailure, s, FSharpOption<int>.Some(f), null, null, instSysName + "." + flow.Name, "Project declares more than 1024 authored Flows; SPEC-00 section 8.1 forbids a partial model.");
                            }
                            else
                            {
                                seenFlows++;
                            }
                        }
                    }
                    foreach (Tuple<int, ApiDecl> apiScope in ListModule.Indexed<ApiDecl>(sys.Apis))
                    {
                        int api = apiScope.Item1;
                        ApiDecl apiDecl = apiScope.Item2;
                        if (firstFailure.contents == null)
                        {
                            // Same pattern as Flows: 4096 APIs are accepted, and the 4097th
                            // records the failure.
                            if (seenApis >= 4096)
                            {
                                CoreEngine.recordExpandedWorkBudgetFailure(firstFailure, s, null, null, FSharpOption<int>.Some(api), instSysName + "." + apiDecl.Name, "Project declares more than 4096 authored APIs; SPEC-00 section 8.1 forbids a partial model.");
                            }
                            else
                            {
                                seenApis++;
                            }
                        }
                    }
                }
            }
            if (firstFailure.contents == null)
            {
                // A single depth cell is shared by every sizeRootWorks call in this pass.
                FSharpRef<int> depth = new FSharpRef<int>(0);
                foreach (Tuple<int, SystemDecl> scope in generatedSystems)
                {
                    int s = scope.Item1;
                    SystemDecl sys = scope.Item2;
                    if (firstFailure.contents == null)
                    {
                        string instSysName = sdf.Project.Name + "." + sys.Name;
                        // A System counts as having Works if it has unrolled root Works or any
                        // Flow has Works.
                        bool hasWorks = !sys.UnrolledWorks.IsEmpty || ListModule.Exists<FlowDecl>(CoreEngine.flowHasWorks, sys.Flows);
                        // Systems with Works size with a unary count of 1. A System without Works
                        // uses its pass-one instance count, floored at 1. For example, no Works
                        // and dimensions [3; 2] give 6.
                        int unaryInstanceCount = hasWorks ? 1 : Math.Max(1, instanceCounts[s]);
                        CoreEngine.sizeRootWorks(pendingUnaryCount, s, hasWorks, unaryInstanceCount, firstFailure, depth, null, instSysName, sys.Works, sys.Links);
                        foreach (Tuple<int, FlowDecl> flowScope in ListModule.Indexed<FlowDecl>(sys.Flows))
                        {
                            int f = flowScope.Item1;
                            FlowDecl flow = flowScope.Item2;
                            CoreEngine.sizeRootWorks(pendingUnaryCount, s, hasWorks, unaryInstanceCount, firstFailure, depth, FSharpOption<int>.Some(f), instSysName + "." + flow.Name, flow.Works, flow.Links);
                        }
                    }
                }
            }
            return firstFailure.contents;
        }
        internal static FSharpOption<WorkBudgetFailure> tryFindExpandedWorkBudgetFailure(SdfDocument sdf)
        {
            // Runs the same checks with defaultPendingUnaryCount as the unary counter.
            return CoreEngine.tryFindExpandedWorkBudgetFailureWithUnary(CoreEngine.defaultPendingUnaryCount, sdf);
        }
        internal static string qualifyWorkName(string instSysName, string r)
        {
            // This prevents a double prefix. With instSysName "P.S", the reference "P.S.W" is
            // returned unchanged and "W" becomes "P.S.W".
            if (r.StartsWith(instSysName + "."))
            {
                return r;
            }
            return instSysName + "." + r;
        }
        internal static Endpoint qualifyEndpoint(string instSysName, Endpoint ep)
        {
            // Single and group endpoints have each reference qualified while keeping its role. Any
            // other endpoint maps to ExitEndpoint.
            if (ep is Endpoint.SingleEndpoint single)
            {
                EndpointItem item = single.item;
                return Endpoint.NewSingleEndpoint(new EndpointItem(CoreEngine.qualifyWorkName(instSysName, item.Ref), item.Role));
            }
            if (ep is Endpoint.GroupEndpoint group)
            {
                FSharpList<EndpointItem> items = group.item;
                return Endpoint.NewGroupEndpoint(ListModule.Map<EndpointItem, EndpointItem>(FuncConvert.FromFunc<EndpointItem, EndpointItem>(item => new EndpointItem(CoreEngine.qualifyWorkName(instSysName, item.Ref), item.Role)), items));
            }
            return Endpoint.ExitEndpoint;
        }
        internal static string qualifyMultiSystemWorkNameV2(FSharpMap<Tuple<string, string>, int> sysNameCount, string sName, string flowName, string wName, Unit unitVar)
        {
            // Names already starting with the System name followed by "[" or "." are treated as
            // prefixed. For the root Flow they are returned unchanged.
            if (wName.StartsWith(sName + "[", StringComparison.Ordinal) || wName.StartsWith(sName + ".", StringComparison.Ordinal))
            {
                if (flowName == "root")
                {
                    return wName;
                }
                else
                {
                    int dot = wName.IndexOf('.');
                    if (dot > 0)
                    {
                        // The Flow name is inserted after the first dot. With Flow "F", "S[2].W"
                        // has its dot at 4, giving "S[2]" + ".F" + ".W" = "S[2].F.W".
                        return wName.Substring(0, dot) + "." + flowName + wName.Substring(dot);
                    }
                    else
                    {
                        return sName + "." + flowName + "." + wName;
                    }
                }
            }
            else
            {
                // For unprefixed names, a missing (System, Work) entry counts as 1. A name unique
                // within its System, or in the root Flow, gets only the System prefix. Otherwise
                // the Flow name is added too.
                FSharpOption<int> found = MapModule.TryFind<Tuple<string, string>, int>(new Tuple<string, string>(sName, wName), sysNameCount);
                int sysCount = found != null ? found.Value : 1;
                if (sysCount <= 1 || flowName == "root")
                {
                    return sName + "." + wName;
                }
                else
                {
                    return sName + "." + flowName + "." + wName;
                }
            }
        }
        /// <summary>
        /// When qualifyMultiSystemV2 is true, every name is qualified and sysNameCount is ignored.
        /// When it is false, names seen at most once in nameCount, or absent from it, stay bare and
        /// repeats go through qualifyMultiSystemWorkNameV2.
        /// </summary>
        internal static string qualifyWorkNameV2(FSharpMap<string, int> nameCount, FSharpMap<Tuple<string, string>, int> sysNameCount, bool qualifyMultiSystemV2, string sName, string flowName, string wName)
        {
            if (qualifyMultiSystemV2)
            {
                if (wName.StartsWith(sName + "[", StringComparison.Ordinal) || wName.StartsWith(sName + ".", StringComparison.Ordinal))
                {
                    if (flowName == "root")
                    {
                        return wName;
                    }
                    else
                    {
                        int dot = wName.IndexOf('.');
                        if (dot > 0)
                        {
                            return wName.Substring(0, dot) + "." + flowName + wName.Substring(dot);
                        }
                        else
                        {
                            return sName + "." + flowName + "." + wName;
                        }
                    }
                }
                else
                {
                    // In this mode every unprefixed name gets the System prefix, plus the Flow
                    // name when the Flow is not root.
                    if (flowName == "root")
                    {
                        return sName + "." + wName;
                    }
                    else
                    {
                        return sName + "." + flowName + "." + wName;
                    }
                }
            }
            else
            {
                FSharpOption<int> found = MapModule.TryFind<string, int>(wName, nameCount);
                int count = found != null ? found.Value : 1;
                if (count <= 1)
                {
                    return wName;
                }
                else
                {
                    return CoreEngine.qualifyMultiSystemWorkNameV2(sysNameCount, sName, flowName, wName, null);
                }
            }
        }
    }
}
