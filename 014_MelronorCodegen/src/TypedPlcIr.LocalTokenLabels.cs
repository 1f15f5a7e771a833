/*
 * Wraps curried F# functions in serializable forwarding closures, and supplies the filters and the
 * rung builder used for interlock conditions. Each binder class takes one string, applies its
 * Inner function to it, and wraps the partially applied result in its matching one-argument
 * forwarder. A chain of Invoke calls therefore ends in the original function with every argument
 * supplied. The two interlock predicates test an interlock's condition against a set of global
 * token references. InterlockAssignRungBuilder runs the same test and, when it passes, hands its
 * captured plan, name set, variable and rung lists and error symbols to EmitConditionalAssign,
 * then returns a BOOL reference to the target.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Innermost stage of the three-argument chain built by DintCaptureVarNamer. It holds a
        /// function that already has both string arguments bound and waits only for the int.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringFunc : FSharpFunc<int, string>
        {
            /// <summary>
            /// The wrapped function is stored by reference and called on every Invoke. Nothing is
            /// cached, so repeated calls re-run it each time.
            /// </summary>
            public FSharpFunc<int, string> Inner;

            internal IntToStringFunc(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// The result is exactly what Inner returns for the same int. A null Inner makes this
            /// throw NullReferenceException rather than return a default.
            /// </summary>
            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Middle stage of the three-argument chain. It binds the second string and hands back an
        /// IntToStringFunc.
        /// </summary>
        [Serializable]
        internal sealed class StringToIntStringBinder : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal StringToIntStringBinder(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string text)
            {
                // Partial application: Inner receives only the string here, and the returned
                // function still expects the int.
                FSharpFunc<int, string> next = Inner.Invoke(text);
                return new IntToStringFunc(next);
            }
        }

        /// <summary>
        /// Entry stage of a string -&gt; string -&gt; int -&gt; string chain. For a function f,
        /// Invoke("a") yields a StringToIntStringBinder over f("a"). Its Invoke("b") yields an
        /// IntToStringFunc over f("a")("b"), and Invoke(3) on that returns f("a")("b")(3).
        /// </summary>
        [Serializable]
        internal sealed class DintCaptureVarNamer : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            internal DintCaptureVarNamer(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string text)
            {
                // Applying only the first string gives the function that still needs the second
                // string and the int.
                FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(text);
                // Each stage wraps the next in its own serializable class, so the whole chain
                // stays made of [Serializable] types.
                return new StringToIntStringBinder(next);
            }
        }

        /// <summary>
        /// Leaf forwarder paired with IntConversionLabeler. It passes the second string through to
        /// the already-bound function.
        /// </summary>
        [Serializable]
        internal sealed class StringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringForwarder(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                // No transformation happens here; the output is Inner's output for the same text.
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Two-argument binder: Invoke(x) returns a StringForwarder over Inner(x), so
        /// Invoke(x).Invoke(y) equals Inner(x)(y).
        /// </summary>
        [Serializable]
        internal sealed class IntConversionLabeler : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal IntConversionLabeler(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                // Inner is applied to the first argument only, and the second is supplied later
                // through the returned forwarder.
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringForwarder(next);
            }
        }

        /// <summary>
        /// Leaf paired with StringPassthroughBinder. Like every leaf below it, it forwards one
        /// string unchanged to the bound function.
        /// </summary>
        [Serializable]
        internal sealed class StringPassthrough : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringPassthrough(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Same two-step binding as IntConversionLabeler; only the leaf type it produces differs.
        /// </summary>
        [Serializable]
        internal sealed class StringPassthroughBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringPassthroughBinder(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                // The partial result is wrapped, not invoked, so the bound function runs only when
                // the second string arrives.
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringPassthrough(next);
            }
        }

        /// <summary>
        /// Leaf produced by StringRelayBinder.
        /// </summary>
        [Serializable]
        internal sealed class StringRelay : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringRelay(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Binds the first string and returns a StringRelay over the result.
        /// </summary>
        [Serializable]
        internal sealed class StringRelayBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringRelayBinder(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringRelay(next);
            }
        }

        /// <summary>
        /// Leaf produced by StringEchoBinder.
        /// </summary>
        [Serializable]
        internal sealed class StringEcho : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringEcho(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Binds the first string and returns a StringEcho over the result.
        /// </summary>
        [Serializable]
        internal sealed class StringEchoBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringEchoBinder(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringEcho(next);
            }
        }

        /// <summary>
        /// Leaf produced by StringCarrierBinder.
        /// </summary>
        [Serializable]
        internal sealed class StringCarrier : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringCarrier(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Binds the first string and returns a StringCarrier over the result.
        /// </summary>
        [Serializable]
        internal sealed class StringCarrierBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCarrierBinder(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringCarrier(next);
            }
        }

        /// <summary>
        /// Leaf produced by StringHolderBinder.
        /// </summary>
        [Serializable]
        internal sealed class StringHolder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringHolder(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Binds the first string and returns a StringHolder over the result.
        /// </summary>
        [Serializable]
        internal sealed class StringHolderBinder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringHolderBinder(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringHolder(next);
            }
        }

        /// <summary>
        /// Leaf produced by LocalTokenRecordLabeler.
        /// </summary>
        [Serializable]
        internal sealed class StringShim : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringShim(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Two-argument binder that returns a StringShim. Invoke(a).Invoke(b) yields Inner(a)(b).
        /// </summary>
        [Serializable]
        internal sealed class LocalTokenRecordLabeler : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal LocalTokenRecordLabeler(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringShim(next);
            }
        }

        /// <summary>
        /// Leaf produced by LocalTokenOwnLabeler.
        /// </summary>
        [Serializable]
        internal sealed class StringConduit : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringConduit(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Two-argument binder that returns a StringConduit over Inner applied to the first string.
        /// </summary>
        [Serializable]
        internal sealed class LocalTokenOwnLabeler : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal LocalTokenOwnLabeler(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringConduit(next);
            }
        }

        /// <summary>
        /// Leaf produced by LocalTokenMeasLabeler.
        /// </summary>
        [Serializable]
        internal sealed class StringDelegate : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringDelegate(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Two-argument binder that returns a StringDelegate over Inner applied to the first
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class LocalTokenMeasLabeler : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal LocalTokenMeasLabeler(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringDelegate(next);
            }
        }

        /// <summary>
        /// Leaf produced by LocalTokenMaskLabeler.
        /// </summary>
        [Serializable]
        internal sealed class StringAdapter2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringAdapter2(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Two-argument binder that returns a StringAdapter2 over Inner applied to the first
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class LocalTokenMaskLabeler : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal LocalTokenMaskLabeler(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringAdapter2(next);
            }
        }

        /// <summary>
        /// Filter over (interlock spec, condition) pairs. It is true when the condition references
        /// any symbol in globalTokRefs, and the spec in Item1 is never consulted.
        /// </summary>
        [Serializable]
        internal sealed class InterlockTokenPredicate : FSharpFunc<Tuple<IrInterlockSpec, ScalarExpression>, bool>
        {
            /// <summary>
            /// Set of global token symbols that counts as a hit. It is captured once at
            /// construction and read on every call.
            /// </summary>
            public FSharpSet<string> globalTokRefs;

            internal InterlockTokenPredicate(FSharpSet<string> globalTokRefs)
            {
                this.globalTokRefs = globalTokRefs;
            }

            public override bool Invoke(Tuple<IrInterlockSpec, ScalarExpression> entry)
            {
                // Only the condition expression decides the result, so two entries with different
                // specs but the same condition always get the same answer.
                ScalarExpression condition = entry.Item2;
                return ReferencesAnyTarget(globalTokRefs, condition);
            }
        }

        /// <summary>
        /// Applies the same test as InterlockTokenPredicate: the pair passes when its condition
        /// references a symbol in globalTokRefs.
        /// </summary>
        [Serializable]
        internal sealed class InterlockRefPredicate : FSharpFunc<Tuple<IrInterlockSpec, ScalarExpression>, bool>
        {
            public FSharpSet<string> globalTokRefs;

            internal InterlockRefPredicate(FSharpSet<string> globalTokRefs)
            {
                this.globalTokRefs = globalTokRefs;
            }

            public override bool Invoke(Tuple<IrInterlockSpec, ScalarExpression> entry)
            {
                ScalarExpression condition = entry.Item2;
                return ReferencesAnyTarget(globalTokRefs, condition);
            }
        }

        /// <summary>
        /// Maps ((interlock spec, condition), target name) to a BOOL reference to the target. It
        /// emits a conditional-assign rung only for conditions that touch global tokens. All other
        /// inputs to the emit call are captured at construction, so one instance serves every
        /// interlock of a single work item.
        /// </summary>
        [Serializable]
        internal sealed class InterlockAssignRungBuilder : FSharpFunc<Tuple<Tuple<IrInterlockSpec, ScalarExpression>, string>, ScalarExpression>
        {
            public IoBindingPlanV2 ioPlan;
            /// <summary>
            /// usedNames, vars and rungs are the caller's own collections and are passed straight
            /// to EmitConditionalAssign. Whatever that call records stays in them across every
            /// Invoke of this instance.
            /// </summary>
            public HashSet<string> usedNames;
            public List<PlcVarSpec> vars;
            public List<PlcRungSpec> rungs;
            public string errMathDiv0Sym;
            public string errMathOverflowSym;
            public string errMathNonFiniteSym;
            public string errMathFaultSym;
            public Dictionary<string, string> tokSymToMeasSym;
            public Dictionary<string, ScalarExpression> mathResMeasGate;
            public FSharpSet<string> globalTokRefs;
            /// <summary>
            /// A ref cell, so any update made through it during one Invoke is seen by later Invokes
            /// and by the code that created this builder.
            /// </summary>
            public FSharpRef<int> mathStepSeq;
            /// <summary>
            /// Also a ref cell, shared the same way as mathStepSeq, so the optional gate symbol
            /// stays common to all invocations.
            /// </summary>
            public FSharpRef<FSharpOption<string>> globalGateSymbolOpt;
            public string stage;
            /// <summary>
            /// Name of the BOOL symbol passed as the guard of every emitted assignment.
            /// </summary>
            public string condSym;
            public IrWork WorkItem;
            /// <summary>
            /// Symbol rename map applied to the condition before it is emitted.
            /// </summary>
            public FSharpMap<string, string> tokMap;

            internal InterlockAssignRungBuilder(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, FSharpSet<string> globalTokRefs, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string stage, string condSym, IrWork workItem, FSharpMap<string, string> tokMap)
            {
                this.ioPlan = ioPlan;
                this.usedNames = usedNames;
                this.vars = vars;
                this.rungs = rungs;
                this.errMathDiv0Sym = errMathDiv0Sym;
                this.errMathOverflowSym = errMathOverflowSym;
                this.errMathNonFiniteSym = errMathNonFiniteSym;
                this.errMathFaultSym = errMathFaultSym;
                this.tokSymToMeasSym = tokSymToMeasSym;
                this.mathResMeasGate = mathResMeasGate;
                this.globalTokRefs = globalTokRefs;
                this.mathStepSeq = mathStepSeq;
                this.globalGateSymbolOpt = globalGateSymbolOpt;
                this.stage = stage;
                this.condSym = condSym;
                WorkItem = workItem;
                this.tokMap = tokMap;
            }

            /// <summary>
            /// The target name arrives alongside the pair rather than inside it, so the caller
            /// picks which symbol each interlock writes.
            /// </summary>
            public override ScalarExpression Invoke(Tuple<Tuple<IrInterlockSpec, ScalarExpression>, string> entry)
            {
                Tuple<IrInterlockSpec, ScalarExpression> interlock = entry.Item1;
                string targetName = entry.Item2;
                ScalarExpression condition = interlock.Item2;
                // Same test as the predicates. When it fails, no rung is emitted, but the target
                // reference is still returned.
                if (ReferencesAnyTarget(globalTokRefs, condition))
                {
                    // The condition is remapped through tokMap before emission and guarded by
                    // condSym read as a BOOL, with the "ASSIGN" label and this work item attached.
                    // The description is WorkItem.SourceName joined to a fixed suffix, so a null
                    // SourceName contributes an empty string.
                    EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, targetName, RemapSymbols(tokMap, condition), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(condSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(WorkItem), string.Concat(WorkItem.SourceName, " 안전인터록 갱신"), true);
                }
                // The reference is built from targetName alone. Callers get the same BOOL operand
                // whether or not a rung was emitted for this interlock.
                return ScalarExpression.NewScalarBoundReference(targetName, ScalarKind.BooleanKind, "BOOL");
            }
        }

        [Serializable]
        internal sealed partial class CallSiteTextFunction : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, string>
        {
            /// <summary>
            /// Control project IR captured at construction and kept for the lifetime of the
            /// instance.
            /// </summary>
            public ControlProjectIr ControlIr;
            /// <summary>
            /// Work item captured alongside ControlIr.
            /// </summary>
            public IrWork Work;

            /// <summary>
            /// Stores both arguments as given, with no null checks.
            /// </summary>
            internal CallSiteTextFunction(ControlProjectIr ir, IrWork w)
            {
                this.ControlIr = ir;
                this.Work = w;
            }
        }
    }
}
