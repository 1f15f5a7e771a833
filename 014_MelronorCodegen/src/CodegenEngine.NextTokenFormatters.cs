/*
 * Wraps curried string-formatting functions and a few small closures as FSharpFunc subclasses, so
 * code in F# style can pass them around and apply them one argument at a time. Most classes here
 * are adapters: each Invoke applies the wrapped function to one argument and wraps the partial
 * result in the next adapter, until the last one returns the string. For example,
 * NextTokenSpecFormatter takes a string, then StringToIntFuncAdapter takes a string, then
 * IntToStringAdapter3 takes an int. The remaining closures hold a project, token plan, work sid or
 * guard compiler, and forward calls to CodegenEngine helpers.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Core;

#nullable enable

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        internal sealed partial class AcceptedGuardFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            /// <summary>
            /// Takes the first of four curried strings. It does not format anything itself.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(
                string arg10
            )
            {
                // Applies the first argument to InnerClosure1, giving a function that still waits
                // for three more strings.
                var u1 = InnerClosure1.Invoke(arg10);

                // Wraps the partial result so that the next call again takes one string at a time.
                return new StringCurryEightOuter(u1);
            }
        }

        /// <summary>
        /// The innermost link of the NextTokenAssignFormatter chain. Invoke returns exactly what
        /// InnerFunc returns, so wrapping changes only the runtime type, not the text.
        /// </summary>
        [System.Serializable]
        internal sealed class StringFuncAdapter : FSharpFunc<string, string>
        {
            /// <summary>
            /// Hidden from debugger variable views. The field is public and mutable, so reassigning
            /// it after construction changes what every later Invoke returns.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Takes the last string argument, so calling this produces the final text.
            /// </summary>
            public override string Invoke(string arg20)
            {
                return InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// The outer link of a two-string curried function. Calling it with "a" and then "b" gives
        /// InnerClosure1("a")("b"), passed through StringFuncAdapter.
        /// </summary>
        [System.Serializable]
        internal sealed class NextTokenAssignFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerClosure1;

            [System.Diagnostics.DebuggerNonUserCode]
            internal NextTokenAssignFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerClosure1)
            {
                this.InnerClosure1 = innerClosure1;
            }

            /// <summary>
            /// Only the first string is applied here. InnerClosure1 runs at this point, so any work
            /// it does happens once per first argument, before the second string is supplied.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                var u1 = InnerClosure1.Invoke(arg10);

                return new StringFuncAdapter(u1);
            }
        }

        /// <summary>
        /// The last link of the NextTokenSpecFormatter chain. It takes the int argument and returns
        /// the string produced by the wrapped function.
        /// </summary>
        [System.Serializable]
        internal sealed class IntToStringAdapter3 : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;

            [System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringAdapter3(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(int arg30)
            {
                return InnerFunc.Invoke(arg30);
            }
        }

        /// <summary>
        /// The middle link of the NextTokenSpecFormatter chain. It takes the second string and
        /// returns an adapter that waits for the int.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToIntFuncAdapter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerClosure2;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToIntFuncAdapter(FSharpFunc<string,FSharpFunc<int, string>> innerClosure2)
            {
                this.InnerClosure2 = innerClosure2;
            }

            /// <summary>
            /// Applies the second string. The result is wrapped so that the int can still be
            /// supplied separately later.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string arg20)
            {
                var u2 = InnerClosure2.Invoke(arg20);

                return new IntToStringAdapter3(u2);
            }
        }

        /// <summary>
        /// The entry point of a string, then string, then int chain. A full call such as
        /// f("x")("y")(3) goes through this class, then StringToIntFuncAdapter, then
        /// IntToStringAdapter3, and yields InnerClosure1("x")("y")(3).
        /// </summary>
        [System.Serializable]
        internal sealed class NextTokenSpecFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> InnerClosure1;

            [System.Diagnostics.DebuggerNonUserCode]
            internal NextTokenSpecFormatter(FSharpFunc<string,FSharpFunc<string, FSharpFunc<int, string>>> innerClosure1)
            {
                this.InnerClosure1 = innerClosure1;
            }

            /// <summary>
            /// Every call with a first string makes a new adapter instance. The instance is not
            /// cached, so repeated partial applications do not share state.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg10)
            {
                var u1 = InnerClosure1.Invoke(arg10);

                return new StringToIntFuncAdapter(u1);
            }
        }

        /// <summary>
        /// Renders a work item through RenderWhenGuard, using a project and an optional token plan
        /// fixed at construction. As an OptimizedClosures three-argument function, callers can pass
        /// all three arguments in one InvokeFast call instead of applying them one at a time.
        /// </summary>
        [System.Serializable]
        internal sealed class WorkRenderClosure : OptimizedClosures.FSharpFunc<IrWork, FSharpFunc<string, string>, FSharpOption<FSharpFunc<string, string>>, string>
        {
            /// <summary>
            /// Passed unchanged to RenderWhenGuard on every call.
            /// </summary>
            public ControlProjectIr Project;
            /// <summary>
            /// May be None. This closure does not check it, and hands it to RenderWhenGuard as it
            /// is.
            /// </summary>
            public FSharpOption<StTokenPlan> tokenPlan;

            [System.Diagnostics.DebuggerNonUserCode]
            internal WorkRenderClosure(ControlProjectIr project, FSharpOption<StTokenPlan> tokenPlan
            )
            {
                this.Project = project;
                this.tokenPlan = tokenPlan;
            }

            /// <summary>
            /// tokenReg turns a field name into the work's token register text. measRegOpt is None
            /// when no measurement register function is supplied. Both are passed on as given.
            /// </summary>
            public override string Invoke(
                IrWork tw
              , FSharpFunc<string, string> tokenReg
              , FSharpOption<FSharpFunc<string, string>> measRegOpt
            )
            {
                return CodegenEngine.RenderWhenGuard(
                  Project
                , tokenPlan
                , tw
                , tokenReg
                , measRegOpt
                );
            }
        }

        /// <summary>
        /// Matches IrWork values by Id alone. Two distinct IrWork objects with equal Id both match,
        /// and all other fields are ignored.
        /// </summary>
        [System.Serializable]
        internal sealed class SameIdWorkPredicate : FSharpFunc<IrWork, bool>
        {
            public IrWork ReferenceWork;

            [System.Diagnostics.DebuggerNonUserCode]
            internal SameIdWorkPredicate(IrWork referenceWork)
            {
                this.ReferenceWork = referenceWork;
            }

            public override bool Invoke(IrWork x)
            {
                // Reads ReferenceWork.Id on every call, so reassigning ReferenceWork after
                // construction changes which works match.
                return x.Id == ReferenceWork.Id;
            }
        }

        /// <summary>
        /// Fixes the work sid as the first argument of stWorkTokenRegister, which gives the
        /// field-to-register function that RenderWhenGuard and RenderWorkAlt receive as tokenReg.
        /// </summary>
        [System.Serializable]
        internal sealed class WorkTokenRegisterFunc : FSharpFunc<string, string>
        {
            public string WorkSid;

            [System.Diagnostics.DebuggerNonUserCode]
            internal WorkTokenRegisterFunc(string workSid)
            {
                this.WorkSid = workSid;
            }

            /// <summary>
            /// Each call sends the stored WorkSid and the given field to stWorkTokenRegister, so
            /// every field is resolved against the same work.
            /// </summary>
            public override string Invoke(string field)
            {
                return CodegenEngine.stWorkTokenRegister(WorkSid, field);
            }
        }

        /// <summary>
        /// Does the same as WorkTokenRegisterFunc, but for stWorkMeasRegister. It fits where a
        /// FSharpFunc string-to-string is expected, for example inside the Some case of measRegOpt.
        /// </summary>
        [System.Serializable]
        internal sealed class WorkMeasRegisterFunc : FSharpFunc<string, string>
        {
            public string WorkSid;

            [System.Diagnostics.DebuggerNonUserCode]
            internal WorkMeasRegisterFunc(string workSid)
            {
                this.WorkSid = workSid;
            }

            /// <summary>
            /// The field name passes straight through. This closure builds no register text itself.
            /// </summary>
            public override string Invoke(string field)
            {
                return CodegenEngine.stWorkMeasRegister(WorkSid, field);
            }
        }

        /// <summary>
        /// Has the same shape and captured state as WorkRenderClosure, but delegates to
        /// RenderWorkAlt. Callers can swap one for the other because both derive from the same
        /// three-argument closure base.
        /// </summary>
        [System.Serializable]
        internal sealed class WorkRenderAltClosure : OptimizedClosures.FSharpFunc<IrWork, FSharpFunc<string, string>, FSharpOption<FSharpFunc<string, string>>, string>
        {
            public ControlProjectIr Project;
            public FSharpOption<StTokenPlan> tokenPlan;

            [System.Diagnostics.DebuggerNonUserCode]
            internal WorkRenderAltClosure(ControlProjectIr project, FSharpOption<StTokenPlan> tokenPlan
            )
            {
                this.Project = project;
                this.tokenPlan = tokenPlan;
            }

            public override string Invoke(
                IrWork tw
              , FSharpFunc<string, string> tokenReg
              , FSharpOption<FSharpFunc<string, string>> measRegOpt
            )
            {
                // The argument order matches RenderWhenGuard's call, so switching between the two
                // closures needs no change at the call site.
                return CodegenEngine.RenderWorkAlt(
                  Project
                , tokenPlan
                , tw
                , tokenReg
                , measRegOpt
                );
            }
        }

        /// <summary>
        /// Turns a (work, interlock spec) pair into the guard text for that work, wrapped in
        /// parentheses.
        /// </summary>
        [System.Serializable]
        internal sealed class GuardedInterlockFormatter : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, string>
        {
            /// <summary>
            /// A curried guard compiler that takes the work, a flag and an optional expression.
            /// This class always passes true for the flag and Some for the expression.
            /// </summary>
            public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> compileGuard;

            [System.Diagnostics.DebuggerNonUserCode]
            internal GuardedInterlockFormatter(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> compileGuard)
            {
                this.compileGuard = compileGuard;
            }

            public override string Invoke(
                Tuple<IrWork, IrInterlockSpec> tupledArg
            )
            {
                var sw = tupledArg.Item1;
                var g = tupledArg.Item2;

                // InvokeFast applies all three curried arguments in one call. For example, if
                // compileGuard returns "a AND b" for sw, true and Some(g.Expr), this returns "(a
                // AND b)", which keeps the guard as one grouped term if it is combined with other
                // operators. A null g.Expr is still wrapped in Some.
                return "(" + FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, string>(this.compileGuard, sw, true, FSharpOption<string>.Some(g.Expr)) + ")";
            }
        }

        /// <summary>
        /// Filters (name, kind, value) triples down to those whose name is in the plan's
        /// JoinFieldSet.
        /// </summary>
        [System.Serializable]
        internal sealed class TokenPlanContainsPredicate : FSharpFunc<Tuple<string, ScalarKind, ScalarValue>, bool>
        {
            public StTokenPlan plan;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TokenPlanContainsPredicate(StTokenPlan plan)
            {
                this.plan = plan;
            }

            public override bool Invoke(
                Tuple<string, ScalarKind, ScalarValue> tupledArg
            )
            {
                var x = tupledArg.Item1;

                // Only Item1 is checked. Item2 and Item3 never affect the result, so triples that
                // share a name but differ in kind or value are kept or dropped together.
                return this.plan.JoinFieldSet.Contains(x);
            }
        }

        /// <summary>
        /// The last link of the HeteroRootGuardFormatter chain. It takes the fourth string and
        /// returns the wrapped function's result unchanged.
        /// </summary>
        [System.Serializable]
        internal sealed class StringFuncAdapter4 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter4(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg40)
            {
                return InnerFunc.Invoke(arg40);
            }
        }

        /// <summary>
        /// The third link of the HeteroRootGuardFormatter chain. It applies the third string and
        /// wraps the result in StringFuncAdapter4.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToCurried2Adapter3 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerClosure3;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToCurried2Adapter3(FSharpFunc<string, FSharpFunc<string, string>> innerClosure3)
            {
                this.InnerClosure3 = innerClosure3;
            }

            /// <summary>
            /// Applies the third string now. The result still needs one more string before it
            /// yields text.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg30)
            {
                var u3 = InnerClosure3.Invoke(arg30);

                return new StringFuncAdapter4(u3);
            }
        }

        /// <summary>
        /// The second link of the HeteroRootGuardFormatter chain. It applies the second string and
        /// wraps the result in StringToCurried2Adapter3.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToCurried3Adapter2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerClosure2;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToCurried3Adapter2(FSharpFunc<string,FSharpFunc<string, FSharpFunc<string, string>>> innerClosure2)
            {
                this.InnerClosure2 = innerClosure2;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
            {
                var u2 = InnerClosure2.Invoke(arg20);

                return new StringToCurried2Adapter3(u2);
            }
        }

        /// <summary>
        /// The entry point of a four-string curried function. f(a)(b)(c)(d) goes through this
        /// class, StringToCurried3Adapter2, StringToCurried2Adapter3 and StringFuncAdapter4, and
        /// equals InnerClosure1(a)(b)(c)(d).
        /// </summary>
        [System.Serializable]
        internal sealed class HeteroRootGuardFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerClosure1;

            [System.Diagnostics.DebuggerNonUserCode]
            internal HeteroRootGuardFormatter(FSharpFunc<string,FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerClosure1)
            {
                this.InnerClosure1 = innerClosure1;
            }

            /// <summary>
            /// Applies only the first string. The other three arguments are taken by the adapter
            /// returned here.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
            {
                var u1 = InnerClosure1.Invoke(arg10);

                return new StringToCurried3Adapter2(u1);
            }
        }

        /// <summary>
        /// Has the same behaviour as StringFuncAdapter4, but is the last link of the
        /// StringToCurried4AdapterAlt chain, so the two four-string chains never share adapter
        /// types.
        /// </summary>
        [System.Serializable]
        internal sealed class StringFuncAdapter4Alt : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter4Alt(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg40)
            {
                return InnerFunc.Invoke(arg40);
            }
        }

        /// <summary>
        /// The third link of the StringToCurried4AdapterAlt chain. It applies the third string and
        /// wraps the result in StringFuncAdapter4Alt.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToCurried2Adapter3Alt : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerClosure3;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToCurried2Adapter3Alt(FSharpFunc<string, FSharpFunc<string, string>> innerClosure3)
            {
                this.InnerClosure3 = innerClosure3;
            }

            public override FSharpFunc<string, string> Invoke(string arg30)
            {
                var u3 = InnerClosure3.Invoke(arg30);

                return new StringFuncAdapter4Alt(u3);
            }
        }

        /// <summary>
        /// The second link of the StringToCurried4AdapterAlt chain. It applies the second string
        /// and wraps the result in StringToCurried2Adapter3Alt.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToCurried3Adapter2Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerClosure2;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToCurried3Adapter2Alt(FSharpFunc<string,FSharpFunc<string, FSharpFunc<string, string>>> innerClosure2)
            {
                this.InnerClosure2 = innerClosure2;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
            {
                var u2 = InnerClosure2.Invoke(arg20);

                return new StringToCurried2Adapter3Alt(u2);
            }
        }

        /// <summary>
        /// The entry point of the second four-string chain. Its call pattern is the same as
        /// HeteroRootGuardFormatter's, but each step uses the Alt adapters.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToCurried4AdapterAlt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerClosure1;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToCurried4AdapterAlt(FSharpFunc<string,FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerClosure1)
            {
                this.InnerClosure1 = innerClosure1;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
            {
                var u1 = InnerClosure1.Invoke(arg10);

                return new StringToCurried3Adapter2Alt(u1);
            }
        }

        /// <summary>
        /// The last link of the InequalityFormatter chain. It takes the second string and returns
        /// exactly what InnerFunc returns.
        /// </summary>
        [System.Serializable]
        internal sealed class StringFuncAdapter2 : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter2(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg20)
            {
                return InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// The outer link of a two-string curried function. Calling it with "x" and then "y" gives
        /// InnerClosure1("x")("y"), passed through StringFuncAdapter2.
        /// </summary>
        [System.Serializable]
        internal sealed class InequalityFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerClosure1;

            [System.Diagnostics.DebuggerNonUserCode]
            internal InequalityFormatter(FSharpFunc<string,FSharpFunc<string, string>> innerClosure1)
            {
                this.InnerClosure1 = innerClosure1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                var u1 = InnerClosure1.Invoke(arg10);

                return new StringFuncAdapter2(u1);
            }
        }

        /// <summary>
        /// The last link of the StringToCurriedIntAdapter2 chain. It takes the int argument and
        /// returns the wrapped function's string.
        /// </summary>
        [System.Serializable]
        internal sealed class IntToStringAdapter6 : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;

            [System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringAdapter6(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(int arg60)
            {
                return InnerFunc.Invoke(arg60);
            }
        }

        /// <summary>
        /// The fourth link of the StringToCurriedIntAdapter2 chain. It applies the last string and
        /// leaves only the int to come.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToIntFuncAdapter5 : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerClosure5;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToIntFuncAdapter5(FSharpFunc<string, FSharpFunc<int, string>> innerClosure5)
            {
                this.InnerClosure5 = innerClosure5;
            }

            /// <summary>
            /// The names u6 and InnerClosure5 differ in number, but only the single string arg50 is
            /// applied here before wrapping.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string arg50)
            {
                var u6 = InnerClosure5.Invoke(arg50);

                return new IntToStringAdapter6(u6);
            }
        }

        /// <summary>
        /// The third link of the StringToCurriedIntAdapter2 chain. It applies one string and wraps
        /// the result in StringToIntFuncAdapter5.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToCurriedIntAdapter4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> InnerClosure4;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToCurriedIntAdapter4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> innerClosure4)
            {
                this.InnerClosure4 = innerClosure4;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg40)
            {
                var u5 = InnerClosure4.Invoke(arg40);

                return new StringToIntFuncAdapter5(u5);
            }
        }

        /// <summary>
        /// The second link of the StringToCurriedIntAdapter2 chain. It applies one string and wraps
        /// the result in StringToCurriedIntAdapter4.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToCurriedIntAdapter3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> InnerClosure3;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToCurriedIntAdapter3(FSharpFunc<string,FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> innerClosure3)
            {
                this.InnerClosure3 = innerClosure3;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg30)
            {
                var u4 = InnerClosure3.Invoke(arg30);

                return new StringToCurriedIntAdapter4(u4);
            }
        }

        /// <summary>
        /// The outer link of a chain that takes four strings and then an int. Applying it to "a",
        /// "b", "c", "d" and then 7 goes through this class and the Adapter3, Adapter4, Adapter5
        /// and IntToStringAdapter6 classes, and yields InnerClosure2("a")("b")("c")("d")(7).
        /// </summary>
        [System.Serializable]
        internal sealed class StringToCurriedIntAdapter2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> InnerClosure2;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToCurriedIntAdapter2(FSharpFunc<string,FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> innerClosure2)
            {
                this.InnerClosure2 = innerClosure2;
            }

            /// <summary>
            /// Applies the first string and returns a function that waits for three more strings
            /// and the int.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(string arg20)
            {
                var u6 = InnerClosure2.Invoke(arg20);

                return new StringToCurriedIntAdapter3(u6);
            }
        }
    }
}
