/*
 * These are F# function objects that the host propose engine hands to list maps. FlowEditState and
 * SystemLinkUpdater rewrite the causal links and mutexes of one named flow or system through
 * ApplyCausalEdit. They share the FSharpRef cells op/operation, remove and existed with whoever
 * built them, so the same cells reach ApplyCausalEdit at either level. Two singletons keep only
 * error diagnostics and format them as text. The rest build dotted work paths into a six-part
 * tuple, with StringFunc wrappers feeding a curried printf function one string at a time.
 */
using System;
using System.Diagnostics;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostProposeEngine
{
    internal sealed partial class FlowEditState : FSharpFunc<FlowDecl, FlowDecl>
    {
        /// <summary>
        /// SystemLinkUpdater passes its SourceName as secondName and its TargetName as firstName,
        /// and Invoke passes SecondName then FirstName to ApplyCausalEdit. A flow-level edit
        /// therefore gets source and target in the same order as a system-level edit.
        /// </summary>
        [DebuggerNonUserCode]
        internal FlowEditState(FSharpRef<string> operation, FSharpRef<bool> remove, string secondName, string firstName, FSharpRef<bool> existed, string flowName)
        {
            this.Operation = operation;
            this.remove = remove;
            this.SecondName = secondName;
            this.FirstName = firstName;
            this.existed = existed;
            this.flowName = flowName;
        }
        public override FlowDecl Invoke(FlowDecl f)
        {
            // The name match is ordinal and exact. Every non-matching flow is returned as the same
            // object, so the mapped list keeps its length and order.
            if (!string.Equals(f.Name, flowName))
            {
                return f;
            }
            // ApplyCausalEdit sees only this flow's own Links and Mutexes and returns the
            // replacement pair. The ref cells are passed through unchanged.
            Tuple<FSharpList<CausalLink>, FSharpList<MutexPair>> tuple = ApplyCausalEdit(SecondName, FirstName, existed, Operation, remove, f.Links, f.Mutexes);
            // A new FlowDecl copies every other field and takes Item1 as the links and Item2 as
            // the mutexes. ZoneMutexes is carried over, not edited.
            return new FlowDecl(f.Uid, f.Name, f.IsOrigin, f.Works, f.UnrolledWorks, tuple.Item1, tuple.Item2, f.ZoneMutexes);
        }
    }

    /// <summary>
    /// Applies one causal link edit to the system named sys, either on its own links or, when flow
    /// is set, on the links of one of its flows.
    /// </summary>
    [Serializable]
    internal sealed class SystemLinkUpdater : FSharpFunc<SystemDecl, SystemDecl>
    {
        public FSharpRef<string> op;
        public FSharpRef<bool> remove;
        public string sys;
        /// <summary>
        /// None means the edit targets the system's own Links and Mutexes. Some names the flow
        /// whose links are edited instead.
        /// </summary>
        public FSharpOption<string> flow;
        public string SourceName;
        public string TargetName;
        public FSharpRef<bool> existed;
        [DebuggerNonUserCode]
        internal SystemLinkUpdater(FSharpRef<string> op, FSharpRef<bool> remove, string sys, FSharpOption<string> flow, string sourceName, string targetName, FSharpRef<bool> existed)
        {
            this.op = op;
            this.remove = remove;
            this.sys = sys;
            this.flow = flow;
            this.SourceName = sourceName;
            this.TargetName = targetName;
            this.existed = existed;
        }
        public override SystemDecl Invoke(SystemDecl s)
        {
            if (!string.Equals(s.Name, sys))
            {
                return s;
            }
            // FSharpOption represents None as null in .NET, so this null test is the None case.
            if (flow == null)
            {
                // This system-level branch leaves s.Flows untouched and replaces only the system's
                // Links and Mutexes.
                Tuple<FSharpList<CausalLink>, FSharpList<MutexPair>> tuple = ApplyCausalEdit(SourceName, TargetName, existed, op, remove, s.Links, s.Mutexes);
                return new SystemDecl(s.Uid, s.Name, s.Kind, s.Dimensions, s.Variables, s.Observes, s.Apis, s.Works, s.UnrolledWorks, s.Flows, tuple.Item1, tuple.Item2, s.ZoneMutexes);
            }
            string flowName = flow.Value;
            // Each flow is run through FlowEditState, which edits only the flow whose name
            // matches. If no flow matches, the flows come back unchanged but a new SystemDecl is
            // still built.
            FSharpList<FlowDecl> flows = ListModule.Map<FlowDecl, FlowDecl>(new FlowEditState(op, remove, SourceName, TargetName, existed, flowName), s.Flows);
            // In the flow branch the system's own Links and Mutexes are copied as they are.
            return new SystemDecl(s.Uid, s.Name, s.Kind, s.Dimensions, s.Variables, s.Observes, s.Apis, s.Works, s.UnrolledWorks, flows, s.Links, s.Mutexes, s.ZoneMutexes);
        }
    }

    /// <summary>
    /// A predicate for list filters that keeps a diagnostic only when its Severity is exactly
    /// "error".
    /// </summary>
    [Serializable]
    internal sealed class ErrorDiagnosticFilter : FSharpFunc<Diagnostic, bool>
    {
        /// <summary>
        /// The filter holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly ErrorDiagnosticFilter Instance = new ErrorDiagnosticFilter();
        [DebuggerNonUserCode]
        internal ErrorDiagnosticFilter()
        {
        }
        public override bool Invoke(Diagnostic d)
        {
            // The comparison is ordinal and case-sensitive, so a severity of "Error" or "ERROR" is
            // filtered out.
            return string.Equals(d.Severity, "error");
        }
    }

    [Serializable]
    internal sealed class DiagnosticFormatter : FSharpFunc<Diagnostic, string>
    {
        internal static readonly DiagnosticFormatter Instance = new DiagnosticFormatter();
        [DebuggerNonUserCode]
        internal DiagnosticFormatter()
        {
        }
        /// <summary>
        /// Renders a diagnostic as code, colon, space, message. For example, Code "X1" and Message
        /// "bad" give "X1: bad". string.Concat treats a null part as empty.
        /// </summary>
        public override string Invoke(Diagnostic d)
        {
            return string.Concat(d.Code, ": ", d.Message);
        }
    }

    /// <summary>
    /// The last step of a curried string function: it hands the final argument to the inner
    /// function and returns its string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncApply1 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal StringFuncApply1(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the first of two arguments and wraps the remaining one-argument function in
    /// StringFuncApply1.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal StringFuncCurry2(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new StringFuncApply1(Inner.Invoke(arg));
        }
    }

    /// <summary>
    /// Peels one argument off a three-argument curried function and hands the rest to
    /// StringFuncCurry2.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
        [DebuggerNonUserCode]
        internal StringFuncCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            return new StringFuncCurry2(Inner.Invoke(arg));
        }
    }

    /// <summary>
    /// Peels one argument off a four-argument curried function and hands the rest to
    /// StringFuncCurry3.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
        [DebuggerNonUserCode]
        internal StringFuncCurry4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            return new StringFuncCurry3(Inner.Invoke(arg));
        }
    }

    [Serializable]
    internal sealed class KeywordMatcher : FSharpFunc<string, bool>
    {
        /// <summary>
        /// The text that each keyword is searched for in.
        /// </summary>
        public string lowered;
        [DebuggerNonUserCode]
        internal KeywordMatcher(string lowered)
        {
            this.lowered = lowered;
        }
        public override bool Invoke(string kw)
        {
            // string.Contains is an ordinal, case-sensitive substring test, so kw must match the
            // case of the stored text. An empty kw always matches.
            return lowered.Contains(kw);
        }
    }

    [Serializable]
    internal sealed class StringFuncApply2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal StringFuncApply2(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Wraps the "%s.%s" printf function in WorkPathProjector so that InvokeFast can apply the
    /// system name and then the work name.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry2Bind : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal StringFuncCurry2Bind(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new StringFuncApply2(Inner.Invoke(arg));
        }
    }

    [Serializable]
    internal sealed class StringFuncApply3 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal StringFuncApply3(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Same two-step wrapper, used for the project-qualified path in WorkPathProjector.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry2Wrap : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal StringFuncCurry2Wrap(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new StringFuncApply3(Inner.Invoke(arg));
        }
    }

    /// <summary>
    /// Builds the path tuple for a work that sits directly in a system rather than in a flow.
    /// </summary>
    [Serializable]
    internal sealed class WorkPathProjector : FSharpFunc<WorkDecl, Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>>
    {
        public SdfDocument sdf;
        public SystemDecl SystemDecl;
        [DebuggerNonUserCode]
        internal WorkPathProjector(SdfDocument sdf, SystemDecl systemDecl)
        {
            this.sdf = sdf;
            this.SystemDecl = systemDecl;
        }
        public override Tuple<string, FSharpOption<string>, WorkDecl, string, string, string> Invoke(WorkDecl w)
        {
            // A new "%s.%s" printf function is built on each call. Because printf functions are
            // curried, the Bind wrapper lets InvokeFast supply both strings in one call.
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
            // For system "S" and work "W", workPath is "S.W".
            string workPath = FSharpFunc<string, string>.InvokeFast<string>(new StringFuncCurry2Bind(format), SystemDecl.Name, w.Name);
            format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
            // This prefixes the project name. With project "P", projectPath becomes "P.S.W".
            string projectPath = FSharpFunc<string, string>.InvokeFast<string>(new StringFuncCurry2Wrap(format), sdf.Project.Name, workPath);
            // The flow slot is None (null), and the last element is just the work name, since
            // there is no flow to qualify it with.
            return new Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>(SystemDecl.Name, null, w, workPath, projectPath, w.Name);
        }
    }

    [Serializable]
    internal sealed class StringFuncApply4 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal StringFuncApply4(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Second step of the three-argument chain used by FlowWorkPathBuilder: it applies the flow
    /// name and leaves the work name to StringFuncApply4.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry2Pair : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal StringFuncCurry2Pair(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new StringFuncApply4(Inner.Invoke(arg));
        }
    }

    /// <summary>
    /// Applies the system name to the "%s.%s.%s" printf function and passes the rest to
    /// StringFuncCurry2Pair.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry3Bind : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
        [DebuggerNonUserCode]
        internal StringFuncCurry3Bind(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            return new StringFuncCurry2Pair(Inner.Invoke(arg));
        }
    }

    [Serializable]
    internal sealed class StringFuncApply5 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal StringFuncApply5(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Wrapper used for the project-qualified path in FlowWorkPathBuilder.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry2Dual : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal StringFuncCurry2Dual(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new StringFuncApply5(Inner.Invoke(arg));
        }
    }

    [Serializable]
    internal sealed class StringFuncApply6 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal StringFuncApply6(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Wrapper used for the flow-relative path in FlowWorkPathBuilder.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry2Tri : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal StringFuncCurry2Tri(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new StringFuncApply6(Inner.Invoke(arg));
        }
    }

    /// <summary>
    /// Builds the path tuple for a work inside a named flow of a system.
    /// </summary>
    [Serializable]
    internal sealed class FlowWorkPathBuilder : FSharpFunc<WorkDecl, Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>>
    {
        public SdfDocument sdf;
        public SystemDecl SystemDecl;
        public FlowDecl FlowDecl;
        [DebuggerNonUserCode]
        internal FlowWorkPathBuilder(SdfDocument sdf, SystemDecl systemDecl, FlowDecl flowDecl)
        {
            this.sdf = sdf;
            this.SystemDecl = systemDecl;
            this.FlowDecl = flowDecl;
        }
        public override Tuple<string, FSharpOption<string>, WorkDecl, string, string, string> Invoke(WorkDecl w)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> tripleFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s"));
            // InvokeFast applies system, flow and work names in order. For system "S", flow "F"
            // and work "W", workPath is "S.F.W".
            string workPath = FSharpFunc<string, string>.InvokeFast<string, string>(new StringFuncCurry3Bind(tripleFormat), SystemDecl.Name, FlowDecl.Name, w.Name);
            FSharpFunc<string, FSharpFunc<string, string>> pairFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
            // With project "P", projectPath is "P.S.F.W".
            string projectPath = FSharpFunc<string, string>.InvokeFast<string>(new StringFuncCurry2Dual(pairFormat), sdf.Project.Name, workPath);
            pairFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
            // The last element is flow-relative, "F.W" in the same example, rather than the bare
            // work name used for system-level works.
            string flowPath = FSharpFunc<string, string>.InvokeFast<string>(new StringFuncCurry2Tri(pairFormat), FlowDecl.Name, w.Name);
            // The flow slot is Some with the flow name, which tells these entries apart from
            // WorkPathProjector's None entries that share the same tuple shape.
            return new Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>(SystemDecl.Name, FSharpOption<string>.Some(FlowDecl.Name), w, workPath, projectPath, flowPath);
        }
    }

    /// <summary>
    /// Turns one flow into a list of path tuples, one per work and in the order of f.Works.
    /// </summary>
    [Serializable]
    internal sealed class FlowWorkListMapper : FSharpFunc<FlowDecl, FSharpList<Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>>>
    {
        public SdfDocument sdf;
        public SystemDecl SystemDecl;
        [DebuggerNonUserCode]
        internal FlowWorkListMapper(SdfDocument sdf, SystemDecl systemDecl)
        {
            this.sdf = sdf;
            this.SystemDecl = systemDecl;
        }
        public override FSharpList<Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>> Invoke(FlowDecl f)
        {
            // A new FlowWorkPathBuilder is made for each flow, so every work is paired with the
            // flow it came from. A flow with no works yields an empty list.
            return ListModule.Map<WorkDecl, Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>>(new FlowWorkPathBuilder(sdf, SystemDecl, f), f.Works);
        }
    }

    [Serializable]
    internal sealed partial class CollectWorkEntries : FSharpFunc<SystemDecl, FSharpList<Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>>>
    {
        /// <summary>
        /// The path builders above read only this document's Project.Name, which becomes the first
        /// segment of every project-qualified path.
        /// </summary>
        public SdfDocument Document;
    }
}
