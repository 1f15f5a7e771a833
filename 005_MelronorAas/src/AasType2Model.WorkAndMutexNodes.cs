/*
 * Turns IR records into AAS element nodes: edge groups, the works of each flow, mutex pairs and
 * zone mutexes. It also supplies predicates that pick out the mutexes, zone mutexes and IO
 * bindings owned by one system. Each class is an F# function object: it captures its context in
 * the constructor and is then handed to list functions such as map, mapi, choose or filter, which
 * call Invoke once per item. FlowGroupNodeMapper makes a fresh WorkNodeBuilder for each flow and
 * passes its flow index along, so every work node receives both a flow index and a work index. The
 * IO map and the origin entry and sink sets are shared as FSharpRef cells and read at each call.
 * Every container node passes its children through ensureUniqueSiblings and gets its idShort from
 * makeScopedIdShort.
 */
namespace Melronor.Aas;
public static partial class AasType2Model
{
    internal sealed partial class EdgeGroupElementBuilder : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, AasElementNode>
    {
        /// <summary>
        /// Captures the system-level context one edge group needs. The same builder is reused for
        /// every edge group of a system, so none of these fields may change per group.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal EdgeGroupElementBuilder(bool leanMode, string sysName, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> sysWorkById, SystemSeqRefIndex selfRefIndex, Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrWork, bool> isSysDirectWork, string selfSmId, bool includeFlowPrefix)
        {
            this.leanMode = leanMode;
            this.sysName = sysName;
            this.sysWorkById = sysWorkById;
            this.selfRefIndex = selfRefIndex;
            this.isSysDirectWork = isSysDirectWork;
            this.selfSmId = selfSmId;
            this.includeFlowPrefix = includeFlowPrefix;
        }
        /// <summary>
        /// Builds one SubmodelElementCollection per edge group. Readable names go into the
        /// description, endpoint references into the children, and an id that joins the source
        /// part, an operator label and the target part names the collection.
        /// </summary>
        public override AasElementNode Invoke(Melronor.Ir.IrEdgeGroup eg)
        {
            // Both collectors start empty as default structs, but only the one that matches
            // leanMode is filled and closed.
            Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode> leanCollector = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode>);
            Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode> fullCollector = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode>);
            // Joined display names are used only in the description text; the reference elements
            // for the children are built separately below.
            string sourceNames = AasType2Model.JoinEndpointNames(this.sysName, this.sysWorkById, this.isSysDirectWork, this.includeFlowPrefix, eg.Sources);
            string targetNames = AasType2Model.JoinEndpointNames(this.sysName, this.sysWorkById, this.isSysDirectWork, this.includeFlowPrefix, eg.Targets);
            // Both endpoint lists are resolved against this system's own submodel id and reference
            // index.
            Microsoft.FSharp.Collections.FSharpList<AasElementNode> sourceNodes = AasType2Model.BuildSourceNodes(this.selfRefIndex, this.selfSmId, eg.Sources);
            Microsoft.FSharp.Collections.FSharpList<AasElementNode> targetNodes = AasType2Model.BuildTargetNodes(this.selfRefIndex, this.selfSmId, eg.Targets);
            // Maps the operator symbol to a word for the idShort, since symbols such as "|>" are
            // not usable in an id. Matching is exact and ordinal: "=|>" gives AutoReset, and any
            // symbol not listed, including one with extra spaces, gives Link.
            string symbol = eg.Op.Symbol;
            string opLabel;
            if (string.Equals(symbol, "|>"))
            {
                opLabel = "Reset";
            }
            else if (string.Equals(symbol, "=|>"))
            {
                opLabel = "AutoReset";
            }
            else if (string.Equals(symbol, "=>"))
            {
                opLabel = "StrongTo";
            }
            else if (string.Equals(symbol, ">"))
            {
                opLabel = "To";
            }
            else
            {
                opLabel = "Link";
            }
            // The id has the form source_label_target. For example, endpoint parts A and B joined
            // by ">" give "A_To_B".
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string>>("%s_%s_%s"));
            string edgeId = Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast(new StringCurriedAdapterE(format), AasType2Model.BuildEndpointIdShort(this.sysName, this.sysWorkById, this.isSysDirectWork, this.includeFlowPrefix, "Src", eg.Sources), opLabel, AasType2Model.BuildEndpointIdShort(this.sysName, this.sysWorkById, this.isSysDirectWork, this.includeFlowPrefix, "Tgt", eg.Targets));
            Microsoft.FSharp.Collections.FSharpList<AasElementNode> children;
            // Lean mode keeps only sources, the Op property and targets, in that order. Full mode
            // adds EdgeIndex and PriorityRank before them and the two flags after them.
            if (this.leanMode)
            {
                leanCollector.AddMany((System.Collections.Generic.IEnumerable<AasElementNode>)sourceNodes);
                // The Op property stores the raw symbol, not the word label used in the id.
                leanCollector.Add(AasType2Model.propStr("Op", (Microsoft.FSharp.Core.FSharpOption<string>)null, eg.Op.Symbol));
                children = leanCollector.AddManyAndClose((System.Collections.Generic.IEnumerable<AasElementNode>)targetNodes);
            }
            else
            {
                // EdgeIndex and PriorityRank appear only in full output, so lean output cannot be
                // used to recover edge ordering.
                fullCollector.Add(AasType2Model.propInt("EdgeIndex", (Microsoft.FSharp.Core.FSharpOption<string>)null, eg.EdgeIndex));
                fullCollector.Add(AasType2Model.propInt("PriorityRank", (Microsoft.FSharp.Core.FSharpOption<string>)null, eg.PriorityRank));
                fullCollector.AddMany((System.Collections.Generic.IEnumerable<AasElementNode>)sourceNodes);
                fullCollector.Add(AasType2Model.propStr("Op", (Microsoft.FSharp.Core.FSharpOption<string>)null, eg.Op.Symbol));
                fullCollector.AddMany((System.Collections.Generic.IEnumerable<AasElementNode>)targetNodes);
                fullCollector.Add(AasType2Model.propBool("IsTokenTransfer", (Microsoft.FSharp.Core.FSharpOption<string>)null, eg.IsTransfer));
                fullCollector.Add(AasType2Model.propBool("IsReset", (Microsoft.FSharp.Core.FSharpOption<string>)null, eg.IsReset));
                children = fullCollector.Close();
            }
            // The description reads like the source text, for example "A B > C". It is cut by
            // TrimToMaxLength, which can yield an option rather than a string.
            format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string>>("%s %s %s"));
            Microsoft.FSharp.Core.FSharpOption<string> description = AasType2Model.TrimToMaxLength(Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast(new StringCurriedAdapterG(format), sourceNames, eg.Op.Symbol, targetNames));
            // The final idShort is scoped with "Edge". Duplicate child idShorts, for example two
            // endpoints resolving to the same name, are resolved by ensureUniqueSiblings.
            return AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("Edge", edgeId), description, AasType2Model.ensureUniqueSiblings(children));
        }
    }
    /// <summary>
    /// Two-argument closure for mapi: the list supplies the work index, and the flow index is fixed
    /// when FlowGroupNodeMapper creates the builder.
    /// </summary>
    [System.Serializable]
    internal sealed class WorkNodeBuilder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, Melronor.Ir.IrWork, AasElementNode>
    {
        public bool leanMode;
        public Microsoft.FSharp.Collections.FSharpMap<string, string> sysShellIdBySysName;
        public Melronor.Ir.ControlProjectIr ProjectIr;
        public Microsoft.FSharp.Collections.FSharpMap<string, SystemSeqRefIndex> refIndexBySysName;
        public string selfSmId;
        /// <summary>
        /// These three ref cells are dereferenced inside Invoke, not in the constructor. A value
        /// assigned to them before the mapping runs is therefore what each work node sees.
        /// </summary>
        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IoBindingEntry>> ioByWorkId;
        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> originEntrySet;
        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> originSinkSet;
        public Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Core.WorkDecl> authoredWorkByUid;
        /// <summary>
        /// Flow position of the flow whose works this builder maps; it is the same for every work
        /// it builds.
        /// </summary>
        public int fIdx;
        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkNodeBuilder(bool leanMode, Microsoft.FSharp.Collections.FSharpMap<string, string> sysShellIdBySysName, Melronor.Ir.ControlProjectIr projectIr, Microsoft.FSharp.Collections.FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, string selfSmId, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IoBindingEntry>> ioByWorkId, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> originEntrySet, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> originSinkSet, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Core.WorkDecl> authoredWorkByUid, int fIdx)
        {
            this.leanMode = leanMode;
            this.sysShellIdBySysName = sysShellIdBySysName;
            this.ProjectIr = projectIr;
            this.refIndexBySysName = refIndexBySysName;
            this.selfSmId = selfSmId;
            this.ioByWorkId = ioByWorkId;
            this.originEntrySet = originEntrySet;
            this.originSinkSet = originSinkSet;
            this.authoredWorkByUid = authoredWorkByUid;
            this.fIdx = fIdx;
        }
        /// <summary>
        /// Forwards all captured context plus both indices to buildWorkNodeFromIr. The .contents
        /// reads pick up whatever the shared refs hold at the moment of the call.
        /// </summary>
        public override AasElementNode Invoke(int wIdx, Melronor.Ir.IrWork iw)
        {
            return AasType2Model.buildWorkNodeFromIr(this.leanMode, this.selfSmId, this.fIdx, wIdx, this.sysShellIdBySysName, this.refIndexBySysName, this.ProjectIr.ProjectUid, this.authoredWorkByUid, this.originEntrySet.contents, this.originSinkSet.contents, this.ioByWorkId.contents, iw);
        }
    }
    /// <summary>
    /// Maps each (flow name, isOrigin, works) tuple, together with its position, to a Flow
    /// collection that holds that flow's work nodes.
    /// </summary>
    [System.Serializable]
    internal sealed class FlowGroupNodeMapper : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, System.Tuple<string, bool, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrWork>>, AasElementNode>
    {
        public bool leanMode;
        public Microsoft.FSharp.Collections.FSharpMap<string, string> sysShellIdBySysName;
        public Melronor.Ir.ControlProjectIr ProjectIr;
        public Microsoft.FSharp.Collections.FSharpMap<string, SystemSeqRefIndex> refIndexBySysName;
        public string selfSmId;
        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IoBindingEntry>> ioByWorkId;
        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> originEntrySet;
        public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> originSinkSet;
        public Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Core.WorkDecl> authoredWorkByUid;
        [System.Diagnostics.DebuggerNonUserCode]
        internal FlowGroupNodeMapper(bool leanMode, Microsoft.FSharp.Collections.FSharpMap<string, string> sysShellIdBySysName, Melronor.Ir.ControlProjectIr projectIr, Microsoft.FSharp.Collections.FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, string selfSmId, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IoBindingEntry>> ioByWorkId, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> originEntrySet, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> originSinkSet, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Core.WorkDecl> authoredWorkByUid)
        {
            this.leanMode = leanMode;
            this.sysShellIdBySysName = sysShellIdBySysName;
            this.ProjectIr = projectIr;
            this.refIndexBySysName = refIndexBySysName;
            this.selfSmId = selfSmId;
            this.ioByWorkId = ioByWorkId;
            this.originEntrySet = originEntrySet;
            this.originSinkSet = originSinkSet;
            this.authoredWorkByUid = authoredWorkByUid;
        }
        /// <summary>
        /// The flow index comes from the caller's mapi and is passed down so work nodes can be
        /// numbered per flow.
        /// </summary>
        public override AasElementNode Invoke(int fIdx, System.Tuple<string, bool, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrWork>> tupledArg)
        {
            string flowName = tupledArg.Item1;
            bool isOrigin = tupledArg.Item2;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrWork> works = tupledArg.Item3;
            // A new WorkNodeBuilder per flow carries this flow's index. mapi numbers the works
            // from 0 within each flow, so the pair (fIdx, wIdx) identifies a work across flows.
            Microsoft.FSharp.Collections.FSharpList<AasElementNode> workNodes = Microsoft.FSharp.Collections.ListModule.MapIndexed(new WorkNodeBuilder(this.leanMode, this.sysShellIdBySysName, this.ProjectIr, this.refIndexBySysName, this.selfSmId, this.ioByWorkId, this.originEntrySet, this.originSinkSet, this.authoredWorkByUid, fIdx), works);
            Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode> listCollector = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode>);
            Microsoft.FSharp.Collections.FSharpList<AasElementNode> children;
            // Lean mode drops what carries no data: IsOrigin appears only when true, and Works
            // only when the flow has at least one work. A non-null TailOrNull means the F# list is
            // non-empty.
            if (this.leanMode)
            {
                listCollector.Add(AasType2Model.propStr("FlowName", (Microsoft.FSharp.Core.FSharpOption<string>)null, flowName));
                if (isOrigin)
                {
                    listCollector.Add(AasType2Model.propBool("IsOrigin", (Microsoft.FSharp.Core.FSharpOption<string>)null, true));
                }
                if (workNodes.TailOrNull != null)
                {
                    listCollector.Add(AasType2Model.SubmodelList("Works", "Work", "Works", (Microsoft.FSharp.Core.FSharpOption<string>)null, workNodes));
                }
                children = listCollector.Close();
            }
            else
            {
                // Full mode always emits exactly three children in a fixed order, including
                // IsOrigin=false and an empty Works list for a flow without works.
                children = Microsoft.FSharp.Collections.FSharpList<AasElementNode>.Cons(AasType2Model.propStr("FlowName", (Microsoft.FSharp.Core.FSharpOption<string>)null, flowName), Microsoft.FSharp.Collections.FSharpList<AasElementNode>.Cons(AasType2Model.propBool("IsOrigin", (Microsoft.FSharp.Core.FSharpOption<string>)null, isOrigin), Microsoft.FSharp.Collections.FSharpList<AasElementNode>.Cons(AasType2Model.SubmodelList("Works", "Work", "Works", (Microsoft.FSharp.Core.FSharpOption<string>)null, workNodes), Microsoft.FSharp.Collections.FSharpList<AasElementNode>.Empty)));
            }
            // The flow name serves as both the description and, scoped with "Flow", the idShort.
            Microsoft.FSharp.Core.FSharpOption<string> description = Microsoft.FSharp.Core.FSharpOption<string>.Some(flowName);
            return AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("Flow", flowName), description, AasType2Model.ensureUniqueSiblings(children));
        }
    }
    /// <summary>
    /// Predicate that keeps mutexes scoped to a system or to anything nested under it.
    /// </summary>
    [System.Serializable]
    internal sealed class MutexOfSystemFilter : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrMutex, bool>
    {
        public string sysName;
        [System.Diagnostics.DebuggerNonUserCode]
        internal MutexOfSystemFilter(string sysName)
        {
            this.sysName = sysName;
        }
        /// <summary>
        /// The scope must equal the system name exactly or start with the name followed by a dot,
        /// compared ordinally. With sysName "Line1", the scopes "Line1" and "Line1.Cell" match but
        /// "Line10" does not, which is why the dot is appended.
        /// </summary>
        public override bool Invoke(Melronor.Ir.IrMutex m)
        {
            if (string.Equals(m.Scope, this.sysName))
            {
                return true;
            }
            return m.Scope.StartsWith(this.sysName + ".", global::System.StringComparison.Ordinal);
        }
    }
    /// <summary>
    /// Same scope rule as MutexOfSystemFilter, applied to zone mutexes: an exact match or a dotted
    /// prefix.
    /// </summary>
    [System.Serializable]
    internal sealed class ZoneMutexOfSystemFilter : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrZoneMutex, bool>
    {
        public string sysName;
        [System.Diagnostics.DebuggerNonUserCode]
        internal ZoneMutexOfSystemFilter(string sysName)
        {
            this.sysName = sysName;
        }
        public override bool Invoke(Melronor.Ir.IrZoneMutex zm)
        {
            if (string.Equals(zm.Scope, this.sysName))
            {
                return true;
            }
            return zm.Scope.StartsWith(this.sysName + ".", global::System.StringComparison.Ordinal);
        }
    }
    /// <summary>
    /// Wraps a one-string function and forwards each call unchanged. It is the second stage
    /// returned by MutexIdFormatter.
    /// </summary>
    [System.Serializable]
    internal sealed class StringFuncInvoker : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Wrapped;
        [System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncInvoker(Microsoft.FSharp.Core.FSharpFunc<string, string> wrapped)
        {
            this.Wrapped = wrapped;
        }
        public override string Invoke(string input)
        {
            return this.Wrapped.Invoke(input);
        }
    }
    /// <summary>
    /// First stage of a two-string formatter. It applies the first argument and wraps the resulting
    /// partial function, so InvokeFast can supply both arguments in turn.
    /// </summary>
    [System.Serializable]
    internal sealed class MutexIdFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Wrapped;
        [System.Diagnostics.DebuggerNonUserCode]
        internal MutexIdFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> wrapped)
        {
            this.Wrapped = wrapped;
        }
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string input)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, string> partial = this.Wrapped.Invoke(input);
            return new StringFuncInvoker(partial);
        }
    }
    /// <summary>
    /// One-string forwarder returned as the second stage of MutexLabelFormatter.
    /// </summary>
    [System.Serializable]
    internal sealed class StringFuncForwarder2 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Wrapped;
        [System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncForwarder2(Microsoft.FSharp.Core.FSharpFunc<string, string> wrapped)
        {
            this.Wrapped = wrapped;
        }
        public override string Invoke(string input)
        {
            return this.Wrapped.Invoke(input);
        }
    }
    /// <summary>
    /// Two-stage wrapper like MutexIdFormatter, used for the human-readable mutex label.
    /// </summary>
    [System.Serializable]
    internal sealed class MutexLabelFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Wrapped;
        [System.Diagnostics.DebuggerNonUserCode]
        internal MutexLabelFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> wrapped)
        {
            this.Wrapped = wrapped;
        }
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string input)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, string> partial = this.Wrapped.Invoke(input);
            return new StringFuncForwarder2(partial);
        }
    }
    /// <summary>
    /// Builds one Mutex collection for a pair of mutually exclusive endpoints.
    /// </summary>
    [System.Serializable]
    internal sealed class MutexNodeBuilder : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrMutex, AasElementNode>
    {
        public string sysName;
        public SystemSeqRefIndex selfRefIndex;
        public string selfSmId;
        [System.Diagnostics.DebuggerNonUserCode]
        internal MutexNodeBuilder(string sysName, SystemSeqRefIndex selfRefIndex, string selfSmId)
        {
            this.sysName = sysName;
            this.selfRefIndex = selfRefIndex;
            this.selfSmId = selfSmId;
        }
        /// <summary>
        /// The id combines the scoped idShorts of both sides around "_Mutex_". For example, Left
        /// "A" and Right "B" give makeScopedIdShort("Left","A") + "_Mutex_" +
        /// makeScopedIdShort("Right","B"), which is then scoped again with "Mutex".
        /// </summary>
        public override AasElementNode Invoke(Melronor.Ir.IrMutex mp)
        {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s_Mutex_%s"));
            string mutexId = Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast(new MutexIdFormatter(format), AasType2Model.makeScopedIdShort("Left", mp.Left), AasType2Model.makeScopedIdShort("Right", mp.Right));
            // The description keeps the raw names around the "<|>" symbol, for example "A <|> B".
            format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s <|> %s"));
            string label = Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast(new MutexLabelFormatter(format), mp.Left, mp.Right);
            Microsoft.FSharp.Core.FSharpOption<string> description = Microsoft.FSharp.Core.FSharpOption<string>.Some(label);
            Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode> listCollector = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode>);
            // The scope reference is always the first child; the side references follow only when
            // they resolve.
            listCollector.Add(AasType2Model.BuildScopeRefElement(this.sysName, this.selfRefIndex, this.selfSmId, mp.Scope));
            // TryBuildRefElement yields None, a null option, when a side cannot be resolved in
            // this system's index. That side is then left out instead of producing a dangling
            // reference.
            Microsoft.FSharp.Core.FSharpOption<AasElementNode> refElement = AasType2Model.TryBuildRefElement(this.selfRefIndex, this.selfSmId, "Left", "Left", mp.Left);
            if (refElement != null)
            {
                listCollector.Add(refElement.Value);
            }
            refElement = AasType2Model.TryBuildRefElement(this.selfRefIndex, this.selfSmId, "Right", "Right", mp.Right);
            if (refElement != null)
            {
                listCollector.Add(refElement.Value);
            }
            Microsoft.FSharp.Collections.FSharpList<AasElementNode> children = listCollector.Close();
            return AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("Mutex", mutexId), description, AasType2Model.ensureUniqueSiblings(children));
        }
    }
    /// <summary>
    /// Identity on options. Passed to choose, it keeps the Some values and drops the None values
    /// unchanged.
    /// </summary>
    [System.Serializable]
    internal sealed class IdentityOptionFunc : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<AasElementNode>, Microsoft.FSharp.Core.FSharpOption<AasElementNode>>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal IdentityOptionFunc()
        {
        }
        public override Microsoft.FSharp.Core.FSharpOption<AasElementNode> Invoke(Microsoft.FSharp.Core.FSharpOption<AasElementNode> x)
        {
            return x;
        }

        /// <summary>
        /// One shared instance, since the function holds no state.
        /// </summary>
        internal static readonly IdentityOptionFunc Instance = new IdentityOptionFunc();
    }

    /// <summary>
    /// Maps a zone member reference and its position to an optional reference element.
    /// </summary>
    [System.Serializable]
    internal sealed class MemberOptionBuilder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, string, Microsoft.FSharp.Core.FSharpOption<AasElementNode>>
    {
        public SystemSeqRefIndex selfRefIndex;
        public string selfSmId;
        [System.Diagnostics.DebuggerNonUserCode]
        internal MemberOptionBuilder(SystemSeqRefIndex selfRefIndex, string selfSmId)
        {
            this.selfRefIndex = selfRefIndex;
            this.selfSmId = selfSmId;
        }
        /// <summary>
        /// Member idShorts come from the position in the original list, before unresolved members
        /// are removed. With members [a, b, c] and b unresolved, the result is Member_0 and
        /// Member_2, so gaps in the numbering are expected.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpOption<AasElementNode> Invoke(int mIdx, string mRef)
        {
            Microsoft.FSharp.Core.FSharpFunc<int, string> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("Member_%d"));
            return AasType2Model.TryBuildRefElement(this.selfRefIndex, this.selfSmId, "Member", format.Invoke(mIdx), mRef);
        }
    }

    [System.Serializable]
    internal sealed class ZoneMutexNodeMapper : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrZoneMutex, AasElementNode>
    {
        public string sysName;
        public SystemSeqRefIndex selfRefIndex;
        public string selfSmId;
        [System.Diagnostics.DebuggerNonUserCode]
        internal ZoneMutexNodeMapper(string sysName, SystemSeqRefIndex selfRefIndex, string selfSmId)
        {
            this.sysName = sysName;
            this.selfRefIndex = selfRefIndex;
            this.selfSmId = selfSmId;
        }
        /// <summary>
        /// Builds one Zone collection with its scope, name, capacity and the member references that
        /// resolved.
        /// </summary>
        public override AasElementNode Invoke(Melronor.Ir.IrZoneMutex zm)
        {
            // mapi numbers every member first, then choose drops those that failed to resolve; see
            // MemberOptionBuilder for the resulting numbering.
            Microsoft.FSharp.Collections.FSharpList<AasElementNode> members = Microsoft.FSharp.Collections.ListModule.Choose(IdentityOptionFunc.Instance, Microsoft.FSharp.Collections.ListModule.MapIndexed(new MemberOptionBuilder(this.selfRefIndex, this.selfSmId), zm.Members));
            // The "Zone_" prefix is added here, and the whole string is scoped with "Zone" again
            // when the node is created below.
            string zoneId = "Zone_" + AasType2Model.makeScopedIdShort("Zone", zm.Name);
            string zoneName = zm.Name;
            Microsoft.FSharp.Core.FSharpOption<string> description = Microsoft.FSharp.Core.FSharpOption<string>.Some(zoneName);
            Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode> listCollector = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<AasElementNode>);
            listCollector.Add(AasType2Model.BuildScopeRefElement(this.sysName, this.selfRefIndex, this.selfSmId, zm.Scope));
            listCollector.Add(AasType2Model.propStr("ZoneName", (Microsoft.FSharp.Core.FSharpOption<string>)null, zm.Name));
            // Capacity is copied as given, without range checks.
            listCollector.Add(AasType2Model.propInt("Capacity", (Microsoft.FSharp.Core.FSharpOption<string>)null, zm.Capacity));
            // The Members list is emitted only when at least one member resolved, so a zone whose
            // members all fail has no Members child at all.
            if (members.TailOrNull != null)
            {
                listCollector.Add(AasType2Model.smlRefs("Members", "Member", "Members", (Microsoft.FSharp.Core.FSharpOption<string>)null, members));
            }
            Microsoft.FSharp.Collections.FSharpList<AasElementNode> children = listCollector.Close();
            return AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("Zone", zoneId), description, AasType2Model.ensureUniqueSiblings(children));
        }
    }

    /// <summary>
    /// Keeps only IO bindings whose owning system, as resolved from all system names and the
    /// project IR, is exactly this system.
    /// </summary>
    [System.Serializable]
    internal sealed class IoBindingOfSystemFilter : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IoBindingEntry, bool>
    {
        public string sysName;
        public Microsoft.FSharp.Collections.FSharpList<string> allSysNames;
        public Melronor.Ir.ControlProjectIr ProjectIr;
        [System.Diagnostics.DebuggerNonUserCode]
        internal IoBindingOfSystemFilter(string sysName, Microsoft.FSharp.Collections.FSharpList<string> allSysNames, Melronor.Ir.ControlProjectIr projectIr)
        {
            this.sysName = sysName;
            this.allSysNames = allSysNames;
            this.ProjectIr = projectIr;
        }
        public override bool Invoke(Melronor.Ir.IoBindingEntry b)
        {
            // Comparison is exact and ordinal, so ownership depends entirely on
            // resolveIoBindingOwnerSystem returning the same spelling as sysName.
            return string.Equals(AasType2Model.resolveIoBindingOwnerSystem(this.allSysNames, this.ProjectIr, b), this.sysName);
        }
    }
    [System.Serializable]
    internal sealed class DimensionFormatter : Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal DimensionFormatter()
        {
        }

        /// <summary>
        /// Formats with the invariant culture so the text does not depend on the machine's current
        /// culture; for example, 12 gives "12" and -3 gives "-3".
        /// </summary>
        public override string Invoke(int d)
        {
            return d.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One shared stateless instance.
        /// </summary>
        internal static readonly DimensionFormatter Instance = new DimensionFormatter();
    }
    [System.Serializable]
    internal sealed class DimensionValueFormatter : Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal DimensionValueFormatter()
        {
        }

        /// <summary>
        /// Same invariant-culture formatting as DimensionFormatter; the output does not vary with
        /// the machine's culture.
        /// </summary>
        public override string Invoke(int d)
        {
            return d.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One shared stateless instance.
        /// </summary>
        internal static readonly DimensionValueFormatter Instance = new DimensionValueFormatter();
    }
    /// <summary>
    /// Forwards an int-to-string function call unchanged.
    /// </summary>
    [System.Serializable]
    internal sealed class IndexStringWrapper : Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, string> Wrapped;
        [System.Diagnostics.DebuggerNonUserCode]
        internal IndexStringWrapper(Microsoft.FSharp.Core.FSharpFunc<int, string> wrapped)
        {
            this.Wrapped = wrapped;
        }
        public override string Invoke(int input)
        {
            return this.Wrapped.Invoke(input);
        }
    }
    [System.Serializable]
    internal sealed partial class CurriedIntFunc2 : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
        /// <summary>
        /// Curried function that takes two integers in turn and yields a string.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
    }
}
