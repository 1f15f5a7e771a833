/*
 * Builds flat lists of (qualified key, WorkDecl) pairs from a SystemDecl, and tests whether a
 * requested work duration is matched by a proposed project. Works declared directly on a system
 * get keys of the form "System.Work". Works inside a flow get keys of the form "System.Flow.Work".
 * Direct works come first, followed by each flow's works in flow order. The Keyer and Qualifier
 * chains are built the same way and give the same output. ProposedWorkMatcher looks up a key,
 * checks the declared duration, then scans the IR works; the relay and binder classes wrap curried
 * printf functions so the formats can be applied with InvokeFast.
 */
using System;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
    internal sealed partial class PartialStringFunctionThird : FSharpFunc<string, string>
    {
        /// <summary>
        /// Holds the function left after the first string has been applied to a curried two-string
        /// format; Invoke passes the second string through unchanged.
        /// </summary>
        public FSharpFunc<string, string> Inner;

        internal PartialStringFunctionThird(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Adapts a curried "%s.%s" formatter. Each first argument yields the partial function wrapped
    /// in PartialStringFunctionThird, so the formatted text is the same as calling the formatter
    /// directly.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringFuncBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string first) {
            return new PartialStringFunctionThird(Inner.Invoke(first));
        }
    }

    /// <summary>
    /// Keys a work declared directly on a system by prefixing the system name.
    /// </summary>
    [Serializable]
    internal sealed class SystemWorkKeyer : FSharpFunc<WorkDecl, Tuple<string, WorkDecl>>
    {
        public SystemDecl SourceSystem;

        internal SystemWorkKeyer(SystemDecl sourceSystem) {
            SourceSystem = sourceSystem;
        }

        public override Tuple<string, WorkDecl> Invoke(WorkDecl w) {
            // The format is rebuilt on every Invoke. PrintFormatToStringThen with "%s.%s" yields a
            // function that takes two strings in turn and returns the joined text.
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
            // InvokeFast applies both names in one call. For example, system "Line1" and work
            // "Press" give the key "Line1.Press".
            string key = FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFuncBinder(format), SourceSystem.Name, w.Name);
            // The declaration is returned with its key so callers can index works by qualified
            // name.
            return new Tuple<string, WorkDecl>(key, w);
        }
    }

    /// <summary>
    /// Final link in the three-string chain; it forwards the last string, the work name, to the
    /// formatter's remaining function.
    /// </summary>
    [Serializable]
    internal sealed class InnerStringCallAdapter : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal InnerStringCallAdapter(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Takes the second string, the flow name, and wraps the resulting one-argument function in
    /// InnerStringCallAdapter.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringFuncAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal PartialStringFuncAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string second) {
            return new InnerStringCallAdapter(Inner.Invoke(second));
        }
    }

    /// <summary>
    /// Entry point of the curried "%s.%s.%s" chain; each argument is applied in order and the
    /// formatted result is unchanged.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncChain : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStringFuncChain(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string first) {
            return new PartialStringFuncAdapter(Inner.Invoke(first));
        }
    }

    /// <summary>
    /// Keys a work declared inside a flow by prefixing both the system name and the flow name.
    /// </summary>
    [Serializable]
    internal sealed class SystemFlowWorkKeyer : FSharpFunc<WorkDecl, Tuple<string, WorkDecl>>
    {
        public SystemDecl SourceSystem;
        public FlowDecl SourceFlow;

        internal SystemFlowWorkKeyer(SystemDecl sourceSystem, FlowDecl sourceFlow) {
            SourceSystem = sourceSystem;
            SourceFlow = sourceFlow;
        }

        public override Tuple<string, WorkDecl> Invoke(WorkDecl w) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s"));
            // System "Line1", flow "Main" and work "Press" give "Line1.Main.Press". Because both
            // formats use dots, a direct work named "Main.Press" on the same system would produce
            // the same key; both pairs are kept in the list.
            string key = FSharpFunc<string, string>.InvokeFast<string, string>(new CurriedStringFuncChain(format), SourceSystem.Name, SourceFlow.Name, w.Name);
            return new Tuple<string, WorkDecl>(key, w);
        }
    }

    /// <summary>
    /// Used as the per-flow step of ListModule.Collect. It captures the system so that every work
    /// in the flow gets the full three-part key.
    /// </summary>
    [Serializable]
    internal sealed class FlowWorksKeyer : FSharpFunc<FlowDecl, FSharpList<Tuple<string, WorkDecl>>>
    {
        public SystemDecl SourceSystem;

        internal FlowWorksKeyer(SystemDecl sourceSystem) {
            SourceSystem = sourceSystem;
        }

        public override FSharpList<Tuple<string, WorkDecl>> Invoke(FlowDecl f) {
            // Map keeps the order of f.Works, and an empty flow yields an empty list.
            return ListModule.Map<WorkDecl, Tuple<string, WorkDecl>>(new SystemFlowWorkKeyer(SourceSystem, f), f.Works);
        }
    }

    /// <summary>
    /// Stateless, so one shared Instance serves every call.
    /// </summary>
    [Serializable]
    internal sealed class SystemAllWorksKeyer : FSharpFunc<SystemDecl, FSharpList<Tuple<string, WorkDecl>>>
    {
        internal static readonly SystemAllWorksKeyer Instance = new SystemAllWorksKeyer();

        internal SystemAllWorksKeyer() {
        }

        public override FSharpList<Tuple<string, WorkDecl>> Invoke(SystemDecl s) {
            // Direct works are keyed first with the two-part format.
            FSharpList<Tuple<string, WorkDecl>> systemWorks = ListModule.Map<WorkDecl, Tuple<string, WorkDecl>>(new SystemWorkKeyer(s), s.Works);
            // Collect concatenates the per-flow lists in the order of s.Flows. A system with no
            // flows contributes nothing here.
            FSharpList<Tuple<string, WorkDecl>> flowWorks = ListModule.Collect<FlowDecl, Tuple<string, WorkDecl>>(new FlowWorksKeyer(s), s.Flows);
            // Direct works precede flow works in the result. For example, works [A] plus flow F
            // with works [B; C] give ["S.A"; "S.F.B"; "S.F.C"].
            return ListModule.Append(systemWorks, flowWorks);
        }
    }

    [Serializable]
    internal sealed class StringFuncRelay3 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncRelay3(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Same wrapping as CurriedStringFuncBinder, but partial results are wrapped in
    /// StringFuncRelay3.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncBinderTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringFuncBinderTwo(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string first) {
            return new StringFuncRelay3(Inner.Invoke(first));
        }
    }

    /// <summary>
    /// Produces the same "System.Work" key and pair as SystemWorkKeyer, using its own binder and
    /// relay classes.
    /// </summary>
    [Serializable]
    internal sealed class SystemWorkQualifier : FSharpFunc<WorkDecl, Tuple<string, WorkDecl>>
    {
        public SystemDecl SourceSystem;

        internal SystemWorkQualifier(SystemDecl sourceSystem) {
            SourceSystem = sourceSystem;
        }

        public override Tuple<string, WorkDecl> Invoke(WorkDecl w) {
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
            string key = FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFuncBinderTwo(format), SourceSystem.Name, w.Name);
            return new Tuple<string, WorkDecl>(key, w);
        }
    }

    [Serializable]
    internal sealed class InnerStringCallRelay : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal InnerStringCallRelay(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class PartialStringFuncRelay : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal PartialStringFuncRelay(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string second) {
            return new InnerStringCallRelay(Inner.Invoke(second));
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncChainTwo : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStringFuncChainTwo(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string first) {
            return new PartialStringFuncRelay(Inner.Invoke(first));
        }
    }

    /// <summary>
    /// Produces the same "System.Flow.Work" key as SystemFlowWorkKeyer.
    /// </summary>
    [Serializable]
    internal sealed class SystemFlowWorkQualifier : FSharpFunc<WorkDecl, Tuple<string, WorkDecl>>
    {
        public SystemDecl SourceSystem;
        public FlowDecl SourceFlow;

        internal SystemFlowWorkQualifier(SystemDecl sourceSystem, FlowDecl sourceFlow) {
            SourceSystem = sourceSystem;
            SourceFlow = sourceFlow;
        }

        public override Tuple<string, WorkDecl> Invoke(WorkDecl w) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s"));
            string key = FSharpFunc<string, string>.InvokeFast<string, string>(new CurriedStringFuncChainTwo(format), SourceSystem.Name, SourceFlow.Name, w.Name);
            return new Tuple<string, WorkDecl>(key, w);
        }
    }

    [Serializable]
    internal sealed class FlowWorkQualifier : FSharpFunc<FlowDecl, FSharpList<Tuple<string, WorkDecl>>>
    {
        public SystemDecl SourceSystem;

        internal FlowWorkQualifier(SystemDecl sourceSystem) {
            SourceSystem = sourceSystem;
        }

        public override FSharpList<Tuple<string, WorkDecl>> Invoke(FlowDecl f) {
            return ListModule.Map<WorkDecl, Tuple<string, WorkDecl>>(new SystemFlowWorkQualifier(SourceSystem, f), f.Works);
        }
    }

    /// <summary>
    /// Output matches SystemAllWorksKeyer: direct works first, then works from each flow in order.
    /// </summary>
    [Serializable]
    internal sealed class SystemAllWorksQualifier : FSharpFunc<SystemDecl, FSharpList<Tuple<string, WorkDecl>>>
    {
        internal static readonly SystemAllWorksQualifier Instance = new SystemAllWorksQualifier();

        internal SystemAllWorksQualifier() {
        }

        public override FSharpList<Tuple<string, WorkDecl>> Invoke(SystemDecl s) {
            FSharpList<Tuple<string, WorkDecl>> systemWorks = ListModule.Map<WorkDecl, Tuple<string, WorkDecl>>(new SystemWorkQualifier(s), s.Works);
            FSharpList<Tuple<string, WorkDecl>> flowWorks = ListModule.Collect<FlowDecl, Tuple<string, WorkDecl>>(new FlowWorkQualifier(s), s.Flows);
            return ListModule.Append(systemWorks, flowWorks);
        }
    }

    /// <summary>
    /// Reduces the four-part request tuple to its first and fourth items. ProposedWorkMatcher reads
    /// these as the work key and the requested milliseconds.
    /// </summary>
    [Serializable]
    internal sealed class ProjectNameAndDuration : FSharpFunc<Tuple<string, string, int, int>, Tuple<string, int>>
    {
        internal static readonly ProjectNameAndDuration Instance = new ProjectNameAndDuration();

        internal ProjectNameAndDuration() {
        }

        public override Tuple<string, int> Invoke(Tuple<string, string, int, int> tupledArg) {
            // Item2 and Item3 are dropped. For example, ("Line1.Press", "Press", 100, 250) becomes
            // ("Line1.Press", 250).
            return new Tuple<string, int>(tupledArg.Item1, tupledArg.Item4);
        }
    }

    [Serializable]
    internal sealed class StringFuncRelayTwo : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncRelayTwo(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncBinderThree : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringFuncBinderThree(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string first) {
            return new StringFuncRelayTwo(Inner.Invoke(first));
        }
    }

    /// <summary>
    /// Tests one IR work against a proposed work: the identifiers must match in at least one of
    /// five ways, and the duration must be equal.
    /// </summary>
    [Serializable]
    internal sealed class WorkMatchPredicate2 : FSharpFunc<IrWork, bool>
    {
        public string fq;
        public string wName;
        public int reqMs;
        public WorkDecl pw;
        public string projFq;

        internal WorkMatchPredicate2(string fq, string wName, int reqMs, WorkDecl pw, string projFq) {
            this.fq = fq;
            this.wName = wName;
            this.reqMs = reqMs;
            this.pw = pw;
            this.projFq = projFq;
        }

        public override bool Invoke(IrWork iw) {
            // Ordinal, case-sensitive comparisons. The short name may appear as the IR Id or the
            // QualifiedId, and the QualifiedId may also carry the system-qualified key or the
            // project-qualified key.
            bool sameWork = string.Equals(iw.Id, wName)
                || string.Equals(iw.QualifiedId, wName)
                || string.Equals(iw.QualifiedId, fq)
                || string.Equals(iw.QualifiedId, projFq)
                || string.Equals(iw.Id, pw.Name);
            // A name match alone is not enough; the IR duration must equal the requested value
            // exactly.
            return sameWork && iw.DurationMs == reqMs;
        }
    }

    /// <summary>
    /// Checks that a requested duration is reflected both in the proposed declarations and in the
    /// proposed IR.
    /// </summary>
    [Serializable]
    internal sealed class ProposedWorkMatcher : FSharpFunc<Tuple<string, string, int, int>, bool>
    {
        public ControlProjectIr proposedIr;
        public FSharpMap<string, WorkDecl> proposedWorkMap;

        internal ProposedWorkMatcher(ControlProjectIr proposedIr, FSharpMap<string, WorkDecl> proposedWorkMap) {
            this.proposedIr = proposedIr;
            this.proposedWorkMap = proposedWorkMap;
        }

        public override bool Invoke(Tuple<string, string, int, int> tupledArg) {
            // Item1 must be a key in the form built by the keyers above, because it is looked up
            // directly in proposedWorkMap.
            string key = tupledArg.Item1;
            string workName = tupledArg.Item2;
            int requestedMs = tupledArg.Item4;
            // F# represents None as null, so a key absent from the map reads as null here.
            FSharpOption<WorkDecl> found = MapModule.TryFind<string, WorkDecl>(key, proposedWorkMap);
            if (found == null) {
                return false;
            }
            WorkDecl proposedWork = found.Value;
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
            // Prefixes the project name to the key. For example, project "Plant" and key
            // "Line1.Press" give "Plant.Line1.Press", one of the forms WorkMatchPredicate2 accepts
            // as a QualifiedId.
            string projectQualified = FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFuncBinderThree(format), proposedIr.ProjectName, key);
            // If the proposed declaration does not carry the requested duration, the result is
            // false without scanning the IR works.
            if (proposedWork.DurationMs != requestedMs) {
                return false;
            }
            // True only if at least one IR work matches by identifier and duration. An empty Works
            // list gives false.
            return ListModule.Exists<IrWork>(new WorkMatchPredicate2(key, workName, requestedMs, proposedWork, projectQualified), proposedIr.Works);
        }
    }

    [Serializable]
    internal sealed partial class SameWorkDeclPredicate : OptimizedClosures.FSharpFunc<string, WorkDecl, bool>
    {
        /// <summary>
        /// Original works indexed by key; the base type makes this a two-argument test on a key and
        /// a WorkDecl, and these two maps are the state it captures.
        /// </summary>
        public FSharpMap<string, WorkDecl> origWorkMap;
        /// <summary>
        /// Integer values indexed by string keys, captured with origWorkMap at construction.
        /// </summary>
        public FSharpMap<string, int> targetMap;

        internal SameWorkDeclPredicate(FSharpMap<string, WorkDecl> origWorkMap, FSharpMap<string, int> targetMap) {
            this.origWorkMap = origWorkMap;
            this.targetMap = targetMap;
        }
    }
}
