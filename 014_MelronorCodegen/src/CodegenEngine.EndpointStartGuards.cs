/*
 * Turns endpoint items of a control project into boolean start-guard expressions built as text,
 * and supplies the small function objects that carry curried string formatting. ExitFreeWorkFilter
 * keeps items that are not exit endpoints and that name a work present in a work map.
 * EndpointGuardBuilder renders one parenthesised guard per item from a map of the same type. The
 * builder's format string takes five string arguments, and it is applied by wrapping the formatter
 * in a chain of adapters: each adapter consumes one argument and returns the next smaller adapter
 * until a plain string results. The "Two" and "Three" adapter families and the int-first adapter
 * follow the same peel-one-argument pattern for formatters with other shapes.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;


namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    internal sealed partial class StringFuncAdapter5 : FSharpFunc<string, string>
    {
        /// <summary>
        /// Stores the wrapped string function; Invoke forwards to it unchanged.
        /// </summary>
        [DebuggerNonUserCode]
        internal StringFuncAdapter5(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        /// <summary>
        /// Returns whatever the wrapped function returns for the same input, so this adapter
        /// changes only the static type and not the result.
        /// </summary>
        public override string Invoke(string value)
        {
            return this.InnerFunc.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class StringCurryAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerCurry;

        [DebuggerNonUserCode]
        internal StringCurryAdapter(FSharpFunc<string, FSharpFunc<string, string>> innerCurry)
        {
            this.InnerCurry = innerCurry;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            // Partial application: the wrapped function receives only the first argument here, and
            // the second is supplied later through the returned adapter.
            FSharpFunc<string, string> inner = this.InnerCurry.Invoke(value);
            return new StringFuncAdapter5(inner);
        }
    }

    /// <summary>
    /// Predicate over endpoint items that keeps an item only when its role is anything other than
    /// ExitRole and its Ref is a key of worksById. An item whose Ref has no work entry is dropped
    /// even when it is not an exit.
    /// </summary>
    [Serializable]
    internal sealed class ExitFreeWorkFilter : FSharpFunc<EndpointItem, bool>
    {
        /// <summary>
        /// Work map keyed by the same identifier that EndpointItem.Ref carries.
        /// </summary>
        public FSharpMap<string, IrWork> worksById;

        [DebuggerNonUserCode]
        internal ExitFreeWorkFilter(FSharpMap<string, IrWork> worksById)
        {
            this.worksById = worksById;
        }

        public override bool Invoke(EndpointItem t)
        {
            // Both conditions must hold, and the role test short-circuits, so the map lookup runs
            // only for non-exit items. The key check matters because EndpointGuardBuilder indexes
            // a map of this type with Ref directly, and the FSharpMap indexer throws
            // KeyNotFoundException for an absent key.
            return !t.Role.Equals(EndpointRole.ExitRole) && MapModule.ContainsKey(t.Ref, this.worksById);
        }
    }

    /// <summary>
    /// One-argument tail of the StringCurryRelay chain; Invoke returns the wrapped function's
    /// result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncRelay3 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> RelayedFunc;

        [DebuggerNonUserCode]
        internal StringFuncRelay3(FSharpFunc<string, string> relayedFunc)
        {
            this.RelayedFunc = relayedFunc;
        }

        public override string Invoke(string value)
        {
            return this.RelayedFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Two-argument curried adapter that EndpointGuardBuilder uses for the transfer clause, whose
    /// format has two %s slots that both receive the same identifier.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryRelay : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> RelayedCurry;

        [DebuggerNonUserCode]
        internal StringCurryRelay(FSharpFunc<string, FSharpFunc<string, string>> relayedCurry)
        {
            this.RelayedCurry = relayedCurry;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            // Applies the first identifier and wraps the partially applied formatter so the second
            // identifier can be passed next.
            FSharpFunc<string, string> inner = this.RelayedCurry.Invoke(value);
            return new StringFuncRelay3(inner);
        }
    }

    /// <summary>
    /// Final stage of the five-argument chain started by StringQuintCurry: takes the last string
    /// and returns the finished text.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncStage : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> StageFunc;

        [DebuggerNonUserCode]
        internal StringFuncStage(FSharpFunc<string, string> stageFunc)
        {
            this.StageFunc = stageFunc;
        }

        public override string Invoke(string value)
        {
            return this.StageFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Second-to-last stage of the five-argument chain: consumes one string and returns a
    /// StringFuncStage for the last one.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryStage : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> StageCurry;

        [DebuggerNonUserCode]
        internal StringCurryStage(FSharpFunc<string, FSharpFunc<string, string>> stageCurry)
        {
            this.StageCurry = stageCurry;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> inner = this.StageCurry.Invoke(value);
            return new StringFuncStage(inner);
        }
    }

    /// <summary>
    /// Third-from-last stage: consumes one string and returns a StringCurryStage that still needs
    /// two.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> TripleCurryInner;

        [DebuggerNonUserCode]
        internal StringTripleCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> tripleCurryInner)
        {
            this.TripleCurryInner = tripleCurryInner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> inner = this.TripleCurryInner.Invoke(value);
            return new StringCurryStage(inner);
        }
    }

    /// <summary>
    /// Consumes one string of a four-argument curried function and returns a StringTripleCurry that
    /// expects three more.
    /// </summary>
    [Serializable]
    internal sealed class StringQuadCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> QuadCurryInner;

        [DebuggerNonUserCode]
        internal StringQuadCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> quadCurryInner)
        {
            this.QuadCurryInner = quadCurryInner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner = this.QuadCurryInner.Invoke(value);
            return new StringTripleCurry(inner);
        }
    }

    /// <summary>
    /// Entry point of the five-argument chain that EndpointGuardBuilder hands to InvokeFast. Each
    /// Invoke peels one argument and wraps the rest, running through Quint, Quad, Triple,
    /// CurryStage and FuncStage in that order. The five strings are therefore applied in the same
    /// order they are given to InvokeFast.
    /// </summary>
    [Serializable]
    internal sealed class StringQuintCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> QuintCurryInner;

        [DebuggerNonUserCode]
        internal StringQuintCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> quintCurryInner)
        {
            this.QuintCurryInner = quintCurryInner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner = this.QuintCurryInner.Invoke(value);
            return new StringQuadCurry(inner);
        }
    }

    /// <summary>
    /// Maps one endpoint item to a start-guard expression string. The fields captured at
    /// construction are shared by every item it renders.
    /// </summary>
    [Serializable]
    internal sealed class EndpointGuardBuilder : FSharpFunc<EndpointItem, string>
    {
        /// <summary>
        /// Passed through to RenderWhenGuard, RenderWorkAlt and hasExpLn.
        /// </summary>
        public ControlProjectIr Project;

        /// <summary>
        /// A null reference here means None. When it is None, the WHEN and WHILE parts fall back to
        /// the plain W_..._WHEN_OK and W_..._WHILE_OK names.
        /// </summary>
        public FSharpOption<StTokenPlan> tokenPlan;

        /// <summary>
        /// Looked up with the item's Ref, which must be a key or the indexer in Invoke throws.
        /// </summary>
        public FSharpMap<string, IrWork> worksById;

        /// <summary>
        /// Edge group of the endpoint. IsTransfer adds the token clause, and isWeightGateStrict
        /// decides whether the guards are rendered inline.
        /// </summary>
        public IrEdgeGroup EdgeGroup;

        /// <summary>
        /// Passed unchanged to both guard renderers.
        /// </summary>
        public FSharpFunc<string, string> edgeTokReg;

        [DebuggerNonUserCode]
        internal EndpointGuardBuilder(ControlProjectIr project, FSharpOption<StTokenPlan> tokenPlan, FSharpMap<string, IrWork> worksById, IrEdgeGroup edgeGroup, FSharpFunc<string, string> edgeTokReg)
        {
            this.Project = project;
            this.tokenPlan = tokenPlan;
            this.worksById = worksById;
            this.EdgeGroup = edgeGroup;
            this.edgeTokReg = edgeTokReg;
        }

        /// <summary>
        /// Result shape is "(W_&lt;id&gt;_PHASE_SNAP = 0 AND NOT
        /// W_&lt;id&gt;_DIRECT_START&lt;transfer&gt; AND &lt;when&gt; AND &lt;while&gt; AND
        /// GLOBAL_GATE_SNAP)". Example: if safeStId gives P1, the group is not a transfer and
        /// tokenPlan is None, the result is "(W_P1_PHASE_SNAP = 0 AND NOT W_P1_DIRECT_START AND
        /// W_P1_WHEN_OK AND W_P1_WHILE_OK AND GLOBAL_GATE_SNAP)".
        /// </summary>
        public override string Invoke(EndpointItem t)
        {
            // Identifier used in every W_ variable name of the guard; the raw Ref is still the key
            // for the map lookup below.
            string text = CodegenEngine.safeStId(t.Ref);
            // Precondition: Ref is a key of worksById, otherwise the FSharpMap indexer throws
            // KeyNotFoundException. ExitFreeWorkFilter tests exactly this key.
            IrWork irWork = this.worksById[t.Ref];
            // Built once per item and passed as Some to both renderers below, whether or not
            // either renderer ends up being called.
            FSharpFunc<string, string> arg = CodegenEngine.curGetArrowFactory(this.tokenPlan, this.worksById, this.EdgeGroup);
            // The inline WHEN guard needs three things: a token plan, a strict weight gate for
            // this work, and a non-null WhenExpr. If any of them is missing, the text falls back
            // to the variable name W_<id>_WHEN_OK. The rendered form is wrapped in parentheses so
            // its own terms stay grouped inside the outer AND chain.
            string text2 = ((object)this.tokenPlan != null && CodegenEngine.isWeightGateStrict(this.EdgeGroup, irWork) && (object)irWork.WhenExpr != null) ? ("(" + CodegenEngine.RenderWhenGuard(this.Project, this.tokenPlan, irWork, this.edgeTokReg, FSharpOption<FSharpFunc<string, string>>.Some(arg)) + ")") : PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_WHEN_OK")).Invoke(text);
            // Same selection for the WHILE part, except that the third condition is hasExpLn on
            // the work instead of a WhenExpr and the renderer is RenderWorkAlt. The fallback is
            // W_<id>_WHILE_OK.
            string text3 = ((object)this.tokenPlan != null && CodegenEngine.isWeightGateStrict(this.EdgeGroup, irWork) && CodegenEngine.hasExpLn(this.Project, irWork)) ? ("(" + CodegenEngine.RenderWorkAlt(this.Project, this.tokenPlan, irWork, this.edgeTokReg, FSharpOption<FSharpFunc<string, string>>.Some(arg)) + ")") : PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_WHILE_OK")).Invoke(text);
            // For transfer groups this yields " AND (W_<id>_TOKEN_ROOT <= 0) AND
            // (W_<id>_TOKEN_NEXT <= 0)". It carries a leading space and AND so it can be spliced
            // straight after the DIRECT_START name; otherwise it is empty and adds nothing. With
            // id P1 it reads " AND (W_P1_TOKEN_ROOT <= 0) AND (W_P1_TOKEN_NEXT <= 0)".
            string text4 = this.EdgeGroup.IsTransfer ? FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new StringCurryRelay(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(" AND (W_%s_TOKEN_ROOT <= 0) AND (W_%s_TOKEN_NEXT <= 0)"))), text, text) : "";
            // Five %s slots, filled in order with id, id, transfer clause, WHEN part and WHILE
            // part. The transfer slot has no separator before it because the clause brings its
            // own.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, string, string, string, string>>("(W_%s_PHASE_SNAP = 0 AND NOT W_%s_DIRECT_START%s AND %s AND %s AND GLOBAL_GATE_SNAP)"));
            // Argument order must match the slot order in the format. Because every slot is a
            // string, swapping text2 and text3 would compile and place the WHILE guard where the
            // WHEN guard belongs.
            return FSharpFunc<string, string>.InvokeFast<string, string, string, string>((FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>)new StringQuintCurry(format), text, text, text4, text2, text3);
        }
    }

    /// <summary>
    /// Last stage of the chain begun at IntQuadCurry: applies the final string and returns the
    /// result.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncStageTwo : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> StageFuncTwo;

        [DebuggerNonUserCode]
        internal StringFuncStageTwo(FSharpFunc<string, string> stageFuncTwo)
        {
            this.StageFuncTwo = stageFuncTwo;
        }

        public override string Invoke(string value)
        {
            return this.StageFuncTwo.Invoke(value);
        }
    }

    /// <summary>
    /// Consumes one string and returns a StringFuncStageTwo for the last one.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryStageTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> StageCurryTwo;

        [DebuggerNonUserCode]
        internal StringCurryStageTwo(FSharpFunc<string, FSharpFunc<string, string>> stageCurryTwo)
        {
            this.StageCurryTwo = stageCurryTwo;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> inner = this.StageCurryTwo.Invoke(value);
            return new StringFuncStageTwo(inner);
        }
    }

    /// <summary>
    /// Consumes one string and returns a StringCurryStageTwo that still needs two.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleCurryTwo : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> TripleCurryTwoInner;

        [DebuggerNonUserCode]
        internal StringTripleCurryTwo(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> tripleCurryTwoInner)
        {
            this.TripleCurryTwoInner = tripleCurryTwoInner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> inner = this.TripleCurryTwoInner.Invoke(value);
            return new StringCurryStageTwo(inner);
        }
    }

    /// <summary>
    /// Consumes one of four strings and returns a StringTripleCurryTwo for the remaining three.
    /// </summary>
    [Serializable]
    internal sealed class StringQuadCurryTwo : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> QuadCurryTwoInner;

        [DebuggerNonUserCode]
        internal StringQuadCurryTwo(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> quadCurryTwoInner)
        {
            this.QuadCurryTwoInner = quadCurryTwoInner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner = this.QuadCurryTwoInner.Invoke(value);
            return new StringTripleCurryTwo(inner);
        }
    }

    /// <summary>
    /// Entry adapter for formatters that take an int followed by four strings. The int is applied
    /// first, then the chain continues through StringQuadCurryTwo down to StringFuncStageTwo.
    /// </summary>
    [Serializable]
    internal sealed class IntQuadCurry : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> IntCurryInner;

        [DebuggerNonUserCode]
        internal IntQuadCurry(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> intCurryInner)
        {
            this.IntCurryInner = intCurryInner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(int value)
        {
            // The int goes to the wrapped function first, and the returned four-string function is
            // wrapped for the remaining arguments.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner = this.IntCurryInner.Invoke(value);
            return new StringQuadCurryTwo(inner);
        }
    }

    /// <summary>
    /// Last stage of the chain begun at StringQuadCurryThree; returns the wrapped function's result
    /// for the final string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncStageThree : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> StageFuncThree;

        [DebuggerNonUserCode]
        internal StringFuncStageThree(FSharpFunc<string, string> stageFuncThree)
        {
            this.StageFuncThree = stageFuncThree;
        }

        public override string Invoke(string value)
        {
            return this.StageFuncThree.Invoke(value);
        }
    }

    /// <summary>
    /// Consumes one string and returns a StringFuncStageThree.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryStageThree : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> StageCurryThree;

        [DebuggerNonUserCode]
        internal StringCurryStageThree(FSharpFunc<string, FSharpFunc<string, string>> stageCurryThree)
        {
            this.StageCurryThree = stageCurryThree;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> inner = this.StageCurryThree.Invoke(value);
            return new StringFuncStageThree(inner);
        }
    }

    /// <summary>
    /// Consumes one string and returns a StringCurryStageThree that still needs two.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleCurryThree : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> TripleCurryThreeInner;

        [DebuggerNonUserCode]
        internal StringTripleCurryThree(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> tripleCurryThreeInner)
        {
            this.TripleCurryThreeInner = tripleCurryThreeInner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> inner = this.TripleCurryThreeInner.Invoke(value);
            return new StringCurryStageThree(inner);
        }
    }

    /// <summary>
    /// Entry of a four-string chain: each Invoke applies one argument and wraps the rest, ending at
    /// StringFuncStageThree.
    /// </summary>
    [Serializable]
    internal sealed class StringQuadCurryThree : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> QuadCurryThreeInner;

        [DebuggerNonUserCode]
        internal StringQuadCurryThree(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> quadCurryThreeInner)
        {
            this.QuadCurryThreeInner = quadCurryThreeInner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner = this.QuadCurryThreeInner.Invoke(value);
            return new StringTripleCurryThree(inner);
        }
    }

    /// <summary>
    /// Wraps a one-argument int-to-string function; Invoke returns its result for the same int
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncAdapter : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IntFuncInner;

        [DebuggerNonUserCode]
        internal IntFuncAdapter(FSharpFunc<int, string> intFuncInner)
        {
            this.IntFuncInner = intFuncInner;
        }

        public override string Invoke(int value)
        {
            return this.IntFuncInner.Invoke(value);
        }
    }
}
