/*
 * Function objects that the partial AasType2Model class hands to F# list and map functions,
 * turning IR interlocks, token assignments, calls, variables and dimensions into AAS element
 * nodes, or into keys and lookup maps over calls, IO bindings, works and systems. Builders that
 * need context (lean mode, system shell ids, reference indexes, authored declarations) take it in
 * their constructor and keep it in public fields; stateless ones expose one shared Instance. The
 * token-op and call-spec builders look for a matching authored declaration before falling back to
 * IR data. The node builders that assemble children themselves pass them through
 * ensureUniqueSiblings and scope their idShorts with makeScopedIdShort.
 */
namespace Melronor.Aas;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

public static partial class AasType2Model
{
    internal sealed partial class InterlockNodeBuilderPlain : OptimizedClosures.FSharpFunc<int, IrInterlockSpec, AasElementNode>
    {
        /// <summary>
        /// Builds one "Interlock_&lt;idx&gt;" collection. Expr is always added, ExecutionExpr only
        /// when leanMode is false, and Reason only when ReasonOpt has a value. The label comes from
        /// NormalizeLabel applied to the reason. Example: idx 3 with a reason and leanMode false
        /// gives the id "Interlock_3" and three properties.
        /// </summary>
        public override AasElementNode Invoke(int idx, IrInterlockSpec ilk)
        {
            // ListCollector keeps insertion order, so the properties come out as Expr,
            // ExecutionExpr, Reason.
            var children = default(ListCollector<AasElementNode>);
            children.Add(propStr("Expr", null, ilk.SourceExpr));
            if (!leanMode)
            {
                children.Add(propStr("ExecutionExpr", null, ilk.Expr));
            }
            FSharpOption<string> reason = ilk.ReasonOpt;
            if (reason != null)
            {
                children.Add(propStr("Reason", null, reason.Value));
            }
            FSharpList<AasElementNode> props = children.Close();
            // InvariantCulture keeps the index digits the same whatever the current culture is.
            string interlockId = string.Format(CultureInfo.InvariantCulture, "Interlock_{0}", idx);
            FSharpOption<string> label = NormalizeLabel(ilk.ReasonOpt);
            return AasElementNode.NewAasSmc(makeScopedIdShort("Interlock", interlockId), label, ensureUniqueSiblings(props));
        }
    }

    /// <summary>
    /// Same interlock node as InterlockNodeBuilderPlain, with leanMode captured at construction.
    /// </summary>
    [Serializable]
    internal sealed class InterlockNodeBuilder : OptimizedClosures.FSharpFunc<int, IrInterlockSpec, AasElementNode>
    {
        /// <summary>
        /// When true, the executable expression is left out and only the source expression is
        /// written.
        /// </summary>
        public bool leanMode;

        [DebuggerNonUserCode]
        internal InterlockNodeBuilder(bool leanMode)
        {
            this.leanMode = leanMode;
        }

        /// <summary>
        /// Builds the same property set as InterlockNodeBuilderPlain, but takes its label from
        /// NormalizeLabelText instead of NormalizeLabel.
        /// </summary>
        public override AasElementNode Invoke(int idx, IrInterlockSpec ilk)
        {
            var children = default(ListCollector<AasElementNode>);
            children.Add(propStr("Expr", null, ilk.SourceExpr));
            if (!leanMode)
            {
                children.Add(propStr("ExecutionExpr", null, ilk.Expr));
            }
            FSharpOption<string> reason = ilk.ReasonOpt;
            if (reason != null)
            {
                children.Add(propStr("Reason", null, reason.Value));
            }
            FSharpList<AasElementNode> props = children.Close();
            string interlockId = string.Format(CultureInfo.InvariantCulture, "Interlock_{0}", idx);
            FSharpOption<string> label = NormalizeLabelText(ilk.ReasonOpt);
            return AasElementNode.NewAasSmc(makeScopedIdShort("Interlock", interlockId), label, ensureUniqueSiblings(props));
        }
    }

    [Serializable]
    internal sealed class TokenOpFieldMatcher : FSharpFunc<TokenAssignOp, bool>
    {
        /// <summary>
        /// The IR token op whose Field name the authored ops are compared against.
        /// </summary>
        public TokenAssignOp top;

        [DebuggerNonUserCode]
        internal TokenOpFieldMatcher(TokenAssignOp top)
        {
            this.top = top;
        }

        /// <summary>
        /// string.Equals on two strings is an ordinal, case-sensitive comparison, so "Count" and
        /// "count" do not match.
        /// </summary>
        public override bool Invoke(TokenAssignOp atop)
        {
            return string.Equals(atop.Field, top.Field);
        }
    }

    [Serializable]
    internal sealed class TokenOpNodeBuilder : OptimizedClosures.FSharpFunc<int, TokenAssignOp, AasElementNode>
    {
        /// <summary>
        /// Authored token ops; they only supply expression text and never add or remove nodes.
        /// </summary>
        public FSharpList<TokenAssignOp> authoredTokOps;

        [DebuggerNonUserCode]
        internal TokenOpNodeBuilder(FSharpList<TokenAssignOp> authoredTokOps)
        {
            this.authoredTokOps = authoredTokOps;
        }

        /// <summary>
        /// Picks the expression text in three steps: the authored op at the same position if its
        /// Field matches, else the first authored op with that Field anywhere in the list, else the
        /// IR op's own ExprText. Example: authored [{A,"x"},{B,"y"}] with tIdx 0 and top.Field "B"
        /// fails at index 0 (A≠B) and finds "y" by field.
        /// </summary>
        public override AasElementNode Invoke(int tIdx, TokenAssignOp top)
        {
            // TryItem gives None for an index outside the list, so a shorter authored list falls
            // through to the search by field.
            FSharpOption<TokenAssignOp> atIndex = ListModule.TryItem<TokenAssignOp>(tIdx, authoredTokOps);
            FSharpOption<string> exprAtIndex =
                atIndex != null && string.Equals(atIndex.Value.Field, top.Field)
                    ? FSharpOption<string>.Some(atIndex.Value.ExprText)
                    : null;

            string expr;
            if (exprAtIndex != null)
            {
                expr = exprAtIndex.Value;
            }
            else
            {
                FSharpOption<TokenAssignOp> byField = ListModule.TryFind<TokenAssignOp>(new TokenOpFieldMatcher(top), authoredTokOps);
                expr = byField != null ? byField.Value.ExprText : top.ExprText;
            }

            // The field id is scoped first and then scoped again under "TokenOp", so the final
            // idShort depends on both scope names.
            string fieldIdShort = makeScopedIdShort("Field", top.Field);
            FSharpOption<string> label = FSharpOption<string>.Some(top.Field);
            // The children are exactly two properties, Field then Expr.
            FSharpList<AasElementNode> children =
                FSharpList<AasElementNode>.Cons(
                    propStr("Field", null, top.Field),
                    FSharpList<AasElementNode>.Cons(propStr("Expr", null, expr), FSharpList<AasElementNode>.Empty));
            return AasElementNode.NewAasSmc(makeScopedIdShort("TokenOp", fieldIdShort), label, ensureUniqueSiblings(children));
        }
    }

    [Serializable]
    internal sealed class CallIndexMapper : OptimizedClosures.FSharpFunc<int, IrCallSpec, Tuple<int, int>>
    {
        [DebuggerNonUserCode]
        internal CallIndexMapper()
        {
        }

        /// <summary>
        /// Pairs the call's own CallIndex with its position in the list. A map built from these
        /// pairs goes from call index to position.
        /// </summary>
        public override Tuple<int, int> Invoke(int pos, IrCallSpec cb)
        {
            return new Tuple<int, int>(cb.CallIndex, pos);
        }

        /// <summary>
        /// Stateless, so one shared instance serves every use.
        /// </summary>
        internal static readonly CallIndexMapper Instance = new CallIndexMapper();
    }

    [Serializable]
    internal sealed class CallIdentifierMapper : OptimizedClosures.FSharpFunc<int, IrCallSpec, FSharpList<Tuple<string, int>>>
    {
        [DebuggerNonUserCode]
        internal CallIdentifierMapper()
        {
        }

        /// <summary>
        /// Emits up to two lookup keys for a call, the trimmed CallId and the trimmed RawTargetRef,
        /// both paired with the same position. Null or whitespace values are skipped, so a call can
        /// yield no keys. If both trim to the same text, the key appears twice with the same
        /// position.
        /// </summary>
        public override FSharpList<Tuple<string, int>> Invoke(int pos, IrCallSpec cb)
        {
            var keys = default(ListCollector<Tuple<string, int>>);
            if (!string.IsNullOrWhiteSpace(cb.CallId))
            {
                keys.Add(new Tuple<string, int>(cb.CallId.Trim(), pos));
            }
            if (!string.IsNullOrWhiteSpace(cb.RawTargetRef))
            {
                keys.Add(new Tuple<string, int>(cb.RawTargetRef.Trim(), pos));
            }
            return keys.Close();
        }

        internal static readonly CallIdentifierMapper Instance = new CallIdentifierMapper();
    }

    [Serializable]
    internal sealed class CallPosMapAccumulator : OptimizedClosures.FSharpFunc<FSharpMap<string, int>, Tuple<string, int>, FSharpMap<string, int>>
    {
        [DebuggerNonUserCode]
        internal CallPosMapAccumulator()
        {
        }

        /// <summary>
        /// Fold step in which the first key seen wins; later pairs with an existing key leave the
        /// map unchanged. Example: ("Pump",0) then ("Pump",2) gives Pump→0.
        /// </summary>
        public override FSharpMap<string, int> Invoke(FSharpMap<string, int> acc, Tuple<string, int> tupledArg)
        {
            string key = tupledArg.Item1;
            int pos = tupledArg.Item2;
            if (MapModule.ContainsKey<string, int>(key, acc))
            {
                return acc;
            }
            return acc.Add(key, pos);
        }

        internal static readonly CallPosMapAccumulator Instance = new CallPosMapAccumulator();
    }

    [Serializable]
    internal sealed class CallBindingIndexMatcher : FSharpFunc<CallBindingDecl, bool>
    {
        public IrCallSpec CallSpec;

        [DebuggerNonUserCode]
        internal CallBindingIndexMatcher(IrCallSpec cs)
        {
            this.CallSpec = cs;
        }

        public override bool Invoke(CallBindingDecl acb)
        {
            // Matches authored bindings to an IR call by CallIndex only.
            return acb.CallIndex == CallSpec.CallIndex;
        }
    }

    [Serializable]
    internal sealed class CallSpecNodeBuilder : FSharpFunc<IrCallSpec, AasElementNode>
    {
        public bool leanMode;
        public string selfSmId;
        public int fIdx;
        public int wIdx;
        /// <summary>
        /// Lookup maps keyed by system name; they are passed unchanged to buildCallSpecNode.
        /// </summary>
        public FSharpMap<string, string> sysShellIdBySysName;
        public FSharpMap<string, SystemSeqRefIndex> refIndexBySysName;
        public string projectUid;
        public IrWork Work;
        public FSharpOption<WorkDecl> authoredWorkOpt;
        /// <summary>
        /// Position maps by call index and by call id/target reference, built beforehand and shared
        /// across all calls of the work.
        /// </summary>
        public FSharpMap<int, int> callPosByCallIndex;
        public FSharpMap<string, int> callPosByCallId;

        [DebuggerNonUserCode]
        internal CallSpecNodeBuilder(bool leanMode, string selfSmId, int fIdx, int wIdx, FSharpMap<string, string> sysShellIdBySysName, FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, string projectUid, IrWork iw, FSharpOption<WorkDecl> authoredWorkOpt, FSharpMap<int, int> callPosByCallIndex, FSharpMap<string, int> callPosByCallId)
        {
            this.leanMode = leanMode;
            this.selfSmId = selfSmId;
            this.fIdx = fIdx;
            this.wIdx = wIdx;
            this.sysShellIdBySysName = sysShellIdBySysName;
            this.refIndexBySysName = refIndexBySysName;
            this.projectUid = projectUid;
            this.Work = iw;
            this.authoredWorkOpt = authoredWorkOpt;
            this.callPosByCallIndex = callPosByCallIndex;
            this.callPosByCallId = callPosByCallId;
        }

        /// <summary>
        /// Finds the authored binding for this call when an authored work exists, then delegates to
        /// buildCallSpecNode with the work's SystemName and the captured context.
        /// </summary>
        public override AasElementNode Invoke(IrCallSpec cs)
        {
            // TryFind returns the first binding with the same CallIndex. Without an authored work,
            // or with no match, the binding is None (null).
            FSharpOption<CallBindingDecl> authoredBinding =
                authoredWorkOpt != null
                    ? ListModule.TryFind<CallBindingDecl>(new CallBindingIndexMatcher(cs), authoredWorkOpt.Value.CallBindings)
                    : null;
            return buildCallSpecNode(leanMode, Work.SystemName, selfSmId, fIdx, wIdx, callPosByCallIndex, callPosByCallId, sysShellIdBySysName, refIndexBySysName, projectUid, authoredBinding, cs);
        }
    }

    [Serializable]
    internal sealed class StringFuncAdapter2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal StringFuncAdapter2(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        /// <summary>
        /// Forwards the argument unchanged to the wrapped function.
        /// </summary>
        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFunc2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        [DebuggerNonUserCode]
        internal CurriedStringFunc2(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            this.OuterFunc = outerFunc;
        }

        /// <summary>
        /// Applies the first argument to the curried function and wraps the partial result, so the
        /// pair can be called one argument at a time.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = OuterFunc.Invoke(arg);
            return new StringFuncAdapter2(applied);
        }
    }

    [Serializable]
    internal sealed class StringFuncInnerAdapter : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal StringFuncInnerAdapter(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            // Forwards the argument unchanged to the wrapped function.
            return InnerFunc.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        [DebuggerNonUserCode]
        internal CurriedStringFuncWrapper(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            this.OuterFunc = outerFunc;
        }

        /// <summary>
        /// Applies the first argument and wraps the resulting one-argument function in
        /// StringFuncInnerAdapter.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = OuterFunc.Invoke(arg);
            return new StringFuncInnerAdapter(applied);
        }
    }

    [Serializable]
    internal sealed partial class CallNameNodeBuilder : FSharpFunc<string, AasElementNode>
    {
        public bool leanMode;
        /// <summary>
        /// Passed to buildCallTargetNodes to resolve the target system's shell id and reference
        /// index.
        /// </summary>
        public FSharpMap<string, string> sysShellIdBySysName;
        public FSharpMap<string, SystemSeqRefIndex> refIndexBySysName;
        public string projectUid;
        public IrWork Work;

        [DebuggerNonUserCode]
        internal CallNameNodeBuilder(bool leanMode, FSharpMap<string, string> sysShellIdBySysName, FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, string projectUid, IrWork iw)
        {
            this.leanMode = leanMode;
            this.sysShellIdBySysName = sysShellIdBySysName;
            this.refIndexBySysName = refIndexBySysName;
            this.projectUid = projectUid;
            this.Work = iw;
        }

        /// <summary>
        /// A call known only by its "System.Api" name: the part before the first dot names the
        /// target system and the rest its API.
        /// </summary>
        public override AasElementNode Invoke(string callName)
        {
            // A null name becomes empty, and surrounding whitespace is removed before splitting.
            // Only the first dot splits: "Line.Axis.Move" gives target "Line" and API "Axis.Move".
            // With no dot, or a leading dot (dot at 0), the whole text is the target and no API is
            // set.
            string raw = callName == null ? "" : callName.Trim();
            int dot = raw.IndexOf('.');
            string targetSys = dot > 0 ? raw.Substring(0, dot) : raw;
            FSharpOption<string> apiNameOpt = dot > 0 ? FSharpOption<string>.Some(raw.Substring(dot + 1)) : null;
            // The idShort comes from "Call_" plus the full trimmed name, and the label is that
            // same trimmed name.
            return AasElementNode.NewAasSmc(makeScopedIdShort("Call", "Call_" + raw), FSharpOption<string>.Some(raw),
                ensureUniqueSiblings(buildCallTargetNodes(sysShellIdBySysName, refIndexBySysName, targetSys, apiNameOpt)));
        }
    }

    [Serializable]
    internal sealed class IntFuncAdapter : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFunc;

        [DebuggerNonUserCode]
        internal IntFuncAdapter(FSharpFunc<int, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(int arg)
        {
            // Forwards the integer argument unchanged to the wrapped function.
            return InnerFunc.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedIntFuncWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

        [DebuggerNonUserCode]
        internal CurriedIntFuncWrapper(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
        {
            this.OuterFunc = outerFunc;
        }

        /// <summary>
        /// Applies the string argument and wraps the resulting int-to-string function in
        /// IntFuncAdapter.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> applied = OuterFunc.Invoke(arg);
            return new IntFuncAdapter(applied);
        }
    }

    [Serializable]
    internal sealed class DimensionDeclFormatter : FSharpFunc<DimensionDecl, string>
    {
        [DebuggerNonUserCode]
        internal DimensionDeclFormatter()
        {
        }

        /// <summary>
        /// Renders a dimension as "VarName:Size" through the printf format "%s:%d". Example:
        /// VarName "Axis" and Size 4 give "Axis:4". The format object is rebuilt on every call, and
        /// InvokeFast supplies both arguments in one step.
        /// </summary>
        public override string Invoke(DimensionDecl d)
        {
            FSharpFunc<string, FSharpFunc<int, string>> format =
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s:%d"));
            return FSharpFunc<string, int>.InvokeFast<string>(new CurriedIntFuncWrapper(format), d.VarName, d.Size);
        }

        internal static readonly DimensionDeclFormatter Instance = new DimensionDeclFormatter();
    }

    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        public IoBindingEntry Binding;

        [DebuggerNonUserCode]
        internal WorkIdMatcher(IoBindingEntry b)
        {
            this.Binding = b;
        }

        public override bool Invoke(IrWork w)
        {
            // Ordinal comparison of the IR work Id with the binding's WorkId.
            return string.Equals(w.Id, Binding.WorkId);
        }
    }

    [Serializable]
    internal sealed class QualifiedIdPrefixMatcher : FSharpFunc<string, bool>
    {
        public IoBindingEntry Binding;

        [DebuggerNonUserCode]
        internal QualifiedIdPrefixMatcher(IoBindingEntry b)
        {
            this.Binding = b;
        }

        public override bool Invoke(string sn)
        {
            // True when QualifiedId starts with the system name followed by a dot, compared
            // ordinally. The dot keeps "Line1" from matching "Line10.Motor" while it still matches
            // "Line1.Motor".
            return Binding.QualifiedId.StartsWith(string.Concat(sn, "."), StringComparison.Ordinal);
        }
    }

    [Serializable]
    internal sealed class ActiveSystemMatcher : FSharpFunc<string, bool>
    {
        public FSharpList<string> sysNames;

        [DebuggerNonUserCode]
        internal ActiveSystemMatcher(FSharpList<string> sysNames)
        {
            this.sysNames = sysNames;
        }

        public override bool Invoke(string sn)
        {
            // The candidate name is passed as both arguments of ContainsSystemNameInList.
            return ContainsSystemNameInList<string>(sn, sn, sysNames);
        }
    }

    [Serializable]
    internal sealed class SystemRefIndexMapper : FSharpFunc<string, Tuple<string, SystemSeqRefIndex>>
    {
        public bool leanMode;
        public string sysName;
        public ControlProjectIr ir;
        public SystemSeqRefIndex selfRefIndex;

        [DebuggerNonUserCode]
        internal SystemRefIndexMapper(bool leanMode, string sysName, ControlProjectIr ir, SystemSeqRefIndex selfRefIndex)
        {
            this.leanMode = leanMode;
            this.sysName = sysName;
            this.ir = ir;
            this.selfRefIndex = selfRefIndex;
        }

        /// <summary>
        /// The current system reuses the reference index already built for it. Every other system
        /// gets a fresh index from buildSystemSeqRefIndex with a null third argument.
        /// </summary>
        public override Tuple<string, SystemSeqRefIndex> Invoke(string sn)
        {
            if (string.Equals(sn, sysName))
            {
                return new Tuple<string, SystemSeqRefIndex>(sn, selfRefIndex);
            }
            return new Tuple<string, SystemSeqRefIndex>(sn, buildSystemSeqRefIndex(leanMode, sn, null, ir));
        }
    }

    [Serializable]
    internal sealed class IoBindingByNameKey : FSharpFunc<IoBindingEntry, Tuple<string, IoBindingEntry>>
    {
        [DebuggerNonUserCode]
        internal IoBindingByNameKey()
        {
        }

        public override Tuple<string, IoBindingEntry> Invoke(IoBindingEntry io)
        {
            // Keys the binding by its WorkId, so a map built from these pairs holds one entry per
            // WorkId.
            return new Tuple<string, IoBindingEntry>(io.WorkId, io);
        }

        internal static readonly IoBindingByNameKey Instance = new IoBindingByNameKey();
    }

    [Serializable]
    internal sealed class FlowWorkSelector : FSharpFunc<FlowDecl, FSharpList<WorkDecl>>
    {
        [DebuggerNonUserCode]
        internal FlowWorkSelector()
        {
        }

        /// <summary>
        /// Unrolled works replace the declared works whenever at least one exists. An empty
        /// unrolled list falls back to the declared works.
        /// </summary>
        public override FSharpList<WorkDecl> Invoke(FlowDecl fl)
        {
            if (fl.UnrolledWorks.IsEmpty)
            {
                return fl.Works;
            }
            return fl.UnrolledWorks;
        }

        internal static readonly FlowWorkSelector Instance = new FlowWorkSelector();
    }

    [Serializable]
    internal sealed class WorkByNameKey : FSharpFunc<WorkDecl, Tuple<string, WorkDecl>>
    {
        [DebuggerNonUserCode]
        internal WorkByNameKey()
        {
        }

        public override Tuple<string, WorkDecl> Invoke(WorkDecl w)
        {
            // Keys each authored work by its Uid.
            return new Tuple<string, WorkDecl>(w.Uid, w);
        }

        internal static readonly WorkByNameKey Instance = new WorkByNameKey();
    }

    [Serializable]
    internal sealed class VariableNodeBuilder : FSharpFunc<VariableDecl, AasElementNode>
    {
        [DebuggerNonUserCode]
        internal VariableNodeBuilder()
        {
        }

        /// <summary>
        /// Always adds VariableName and DataType, then Address and InitialValue only when present,
        /// in that order. The variable name serves as both the label and the source of the scoped
        /// idShort.
        /// </summary>
        public override AasElementNode Invoke(VariableDecl v)
        {
            var props = new List<AasElementNode>();
            props.Add(propStr("VariableName", null, v.Name));
            props.Add(propStr("DataType", null, v.TypeName));
            FSharpOption<string> address = v.AddressOpt;
            if (address != null)
            {
                props.Add(propStr("Address", null, address.Value));
            }
            FSharpOption<string> initialValue = v.InitialValueOpt;
            if (initialValue != null)
            {
                props.Add(propStr("InitialValue", null, initialValue.Value));
            }
            FSharpOption<string> label = FSharpOption<string>.Some(v.Name);
            // The mutable list is copied into an F# list before the sibling ids are made unique.
            FSharpList<AasElementNode> children = SeqModule.ToList<AasElementNode>(props);
            return AasElementNode.NewAasSmc(makeScopedIdShort("Variable", v.Name), label, ensureUniqueSiblings(children));
        }

        internal static readonly VariableNodeBuilder Instance = new VariableNodeBuilder();
    }

    [Serializable]
    internal sealed partial class ObserveElementBuilder : FSharpFunc<ObserveDecl, AasElementNode>
    {
        [DebuggerNonUserCode]
        internal ObserveElementBuilder()
        {
        }
    }
}
