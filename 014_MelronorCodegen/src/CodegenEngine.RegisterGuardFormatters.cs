/*
 * Supplies function objects for CodegenEngine that behave as curried F# functions building text
 * from string and integer pieces, plus one predicate that picks an IrWork by its qualified id.
 * Each outer formatter holds an inner curried function. Its Invoke applies one argument to that
 * inner function and wraps the partial result in a companion object, which forwards the next
 * argument. Applying arguments one by one therefore yields what the inner function would return,
 * since the wrappers defined here add no formatting of their own. The four-argument boolean
 * formatters nest this through three wrapper levels. No object keeps state beyond what its
 * constructor receives, so a partially applied stage can be reused for many later arguments.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// Curried two-string formatter that takes its first string and hands the partial result to
        /// StringApplyFuncSixth rather than to one of the forwarders in this file. Each class here
        /// is marked Serializable, so serializing one also serializes the function held in its
        /// field.
        /// </summary>
        [Serializable]
        internal sealed class WorkWriteMaskRegisterFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Hidden from debugger variable views, as the field is only plumbing. The same
            /// attribute on every wrapper field below serves the same purpose.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            /// <summary>
            /// Marked so a debugger steps over this one-line constructor. No null check is made
            /// here, so a null function only fails later, on the first Invoke.
            /// </summary>
            [DebuggerNonUserCode]
            internal WorkWriteMaskRegisterFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Applies the first string to the held function immediately. A new wrapper is
            /// allocated on every call, so calling it twice with the same string gives two
            /// independent stages.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                // The result is the inner function already bound to the first string. It is still
                // waiting for the second string.
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringApplyFuncSixth(tupledArg);
            }
        }

        /// <summary>
        /// Final stage for EdgeTokenRegisterFormatter. It receives the second argument and returns
        /// the inner function's string for it unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringForwarder3 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringForwarder3(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            /// <summary>
            /// Pure pass-through: the output equals NextFunc's output for the same value, including
            /// any exception it throws.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Curried formatter whose first argument is an int and whose second is a string. For
        /// example, Invoke(3) binds 3 in the inner function, and the returned StringForwarder3 then
        /// takes the string and returns inner(3)(s).
        /// </summary>
        [Serializable]
        internal sealed class EdgeTokenRegisterFormatter : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal EdgeTokenRegisterFormatter(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// The int is passed through without range checks, so negative or zero values reach the
            /// inner function as given.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(int value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringForwarder3(tupledArg);
            }
        }

        /// <summary>
        /// Final stage paired with EdgeOwnRegisterFormatter. It forwards the string argument and
        /// returns the result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringRelay : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringRelay(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Same int-then-string shape as EdgeTokenRegisterFormatter. Only the companion class that
        /// receives the partial result differs, and that class is StringRelay.
        /// </summary>
        [Serializable]
        internal sealed class EdgeOwnRegisterFormatter : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal EdgeOwnRegisterFormatter(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Binds the int first; the string arrives later through the StringRelay returned here.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(int value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringRelay(tupledArg);
            }
        }

        /// <summary>
        /// Final stage paired with EdgeMeasRegisterFormatter, and a plain forwarder for the string
        /// argument.
        /// </summary>
        [Serializable]
        internal sealed class StringPipe : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringPipe(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Int-then-string formatter whose second step is StringPipe. Calling Invoke(n).Invoke(s)
        /// gives exactly inner(n)(s).
        /// </summary>
        [Serializable]
        internal sealed class EdgeMeasRegisterFormatter : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal EdgeMeasRegisterFormatter(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// A null InnerFunc surfaces here as a NullReferenceException, not at construction.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(int value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringPipe(tupledArg);
            }
        }

        /// <summary>
        /// Predicate over IrWork items that holds a single name. It answers true for a work whose
        /// QualifiedId equals that name.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdMatcher : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// Public and mutable, so changing it after construction changes which work later calls
            /// accept.
            /// </summary>
            public string name;

            [DebuggerNonUserCode]
            internal WorkIdMatcher(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Receives one work item per call and has no side effects. Repeated calls on the same
            /// item give the same answer while name is unchanged.
            /// </summary>
            public override bool Invoke(IrWork w)
            {
                // Static string.Equals compares ordinally and case-sensitively, and treats two
                // nulls as equal. A work with a null QualifiedId therefore matches only when name
                // is also null. A null w throws before the comparison.
                return string.Equals(w.QualifiedId, this.name);
            }
        }

        /// <summary>
        /// Final stage for GuardUnsupportedFormatter. It forwards the second string to the
        /// partially applied function.
        /// </summary>
        [Serializable]
        internal sealed class StringConduit : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringConduit(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class GuardUnsupportedFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal GuardUnsupportedFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Only the first string is consumed here. The inner function decides what text results
            /// once both are supplied.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringConduit(tupledArg);
            }
        }

        /// <summary>
        /// Innermost stage of the BoolEqualityFormatter chain. It receives the fourth and last
        /// string and returns the finished text.
        /// </summary>
        [Serializable]
        internal sealed class StringBridge : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> FourthFunc;

            [DebuggerNonUserCode]
            internal StringBridge(FSharpFunc<string, string> fourthFunc)
            {
                this.FourthFunc = fourthFunc;
            }

            /// <summary>
            /// Returns FourthFunc's result directly; nothing is cached between calls.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.FourthFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Third level of the BoolEqualityFormatter chain, holding a function still expecting two
        /// strings.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryTriple : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> ThirdFunc;

            [DebuggerNonUserCode]
            internal StringCurryTriple(FSharpFunc<string, FSharpFunc<string, string>> thirdFunc)
            {
                this.ThirdFunc = thirdFunc;
            }

            /// <summary>
            /// Applies the third string and wraps what remains in StringBridge, which takes the
            /// fourth.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> tupledArg = this.ThirdFunc.Invoke(value);
                return new CodegenEngine.StringBridge(tupledArg);
            }
        }

        /// <summary>
        /// Second level of the BoolEqualityFormatter chain, holding a function that still needs
        /// three strings.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryPair2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> NextFunc;

            [DebuggerNonUserCode]
            internal StringCurryPair2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            /// <summary>
            /// Applies the second string, then defers the remaining two to StringCurryTriple.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> tupledArg = this.NextFunc.Invoke(value);
                return new CodegenEngine.StringCurryTriple(tupledArg);
            }
        }

        /// <summary>
        /// Four-string curried formatter. Tracing Invoke("a").Invoke("b").Invoke("c").Invoke("d")
        /// gives StringCurryPair2, then StringCurryTriple, then StringBridge, and finally
        /// inner("a")("b")("c")("d").
        /// </summary>
        [Serializable]
        internal sealed class BoolEqualityFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

            [DebuggerNonUserCode]
            internal BoolEqualityFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Entry point of the four-step chain. Each step allocates one new wrapper, so a full
            /// application creates three intermediate objects.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                // Partial application of the first string; the resulting function still needs
                // three more.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringCurryPair2(tupledArg);
            }
        }

        /// <summary>
        /// Innermost stage of the BoolInequalityFormatter chain. It forwards the fourth string and
        /// returns the final text.
        /// </summary>
        [Serializable]
        internal sealed class StringLink : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> FourthFunc;

            [DebuggerNonUserCode]
            internal StringLink(FSharpFunc<string, string> fourthFunc)
            {
                this.FourthFunc = fourthFunc;
            }

            /// <summary>
            /// Output is exactly FourthFunc(value), with no formatting of its own.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.FourthFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Third level of the BoolInequalityFormatter chain. It takes the third string and passes
        /// the remainder to StringLink.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryCarrier : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> ThirdFunc;

            [DebuggerNonUserCode]
            internal StringCurryCarrier(FSharpFunc<string, FSharpFunc<string, string>> thirdFunc)
            {
                this.ThirdFunc = thirdFunc;
            }

            /// <summary>
            /// After this call only the last string is outstanding.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> tupledArg = this.ThirdFunc.Invoke(value);
                return new CodegenEngine.StringLink(tupledArg);
            }
        }

        /// <summary>
        /// Second level of the BoolInequalityFormatter chain, wrapping a function that still needs
        /// three strings.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryCell : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> NextFunc;

            [DebuggerNonUserCode]
            internal StringCurryCell(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            /// <summary>
            /// Binds the second string and hands the two-string remainder to StringCurryCarrier.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> tupledArg = this.NextFunc.Invoke(value);
                return new CodegenEngine.StringCurryCarrier(tupledArg);
            }
        }

        /// <summary>
        /// Four-string curried formatter with the same shape as BoolEqualityFormatter. Its stages
        /// are StringCurryCell, StringCurryCarrier and StringLink, so four successive Invoke calls
        /// return inner(a)(b)(c)(d).
        /// </summary>
        [Serializable]
        internal sealed class BoolInequalityFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

            [DebuggerNonUserCode]
            internal BoolInequalityFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Applies only the first string; the other three are collected by the wrapper chain
            /// that begins here.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringCurryCell(tupledArg);
            }
        }

        /// <summary>
        /// Final stage for AndFormatter: it forwards the second string to the already bound
        /// function.
        /// </summary>
        [Serializable]
        internal sealed class StringHop : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringHop(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string curried formatter. Invoke(left) returns a StringHop, whose Invoke(right)
        /// returns inner(left)(right).
        /// </summary>
        [Serializable]
        internal sealed class AndFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal AndFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// The first string is fixed in the inner function's partial result, so the returned
            /// StringHop can be reused with different second strings.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringHop(tupledArg);
            }
        }

        /// <summary>
        /// Final stage for AndNotFormatter and a plain forwarder of the second string.
        /// </summary>
        [Serializable]
        internal sealed class StringTunnel : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringTunnel(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string formatter whose second step is StringTunnel, returning inner(a)(b) once both
        /// strings are supplied.
        /// </summary>
        [Serializable]
        internal sealed class AndNotFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal AndNotFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Binds the first string; nothing is formatted until the second arrives.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringTunnel(tupledArg);
            }
        }

        /// <summary>
        /// Second-step forwarder paired with AndFormatter2.
        /// </summary>
        [Serializable]
        internal sealed class StringChannel : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringChannel(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string curried formatter with StringChannel as its second stage. The result depends
        /// only on the inner function passed in.
        /// </summary>
        [Serializable]
        internal sealed class AndFormatter2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal AndFormatter2(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Applies the first string and wraps the remainder, allocating one StringChannel per
            /// call.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringChannel(tupledArg);
            }
        }

        /// <summary>
        /// Second-step forwarder paired with OrFormatter.
        /// </summary>
        [Serializable]
        internal sealed class StringGate : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringGate(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class OrFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal OrFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Only the first operand is consumed here; StringGate receives the second.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringGate(tupledArg);
            }
        }

        /// <summary>
        /// Second-step forwarder paired with OrFormatter2.
        /// </summary>
        [Serializable]
        internal sealed class StringSpout : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringSpout(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string curried formatter whose second stage is StringSpout. Any behavior beyond
        /// forwarding belongs to the inner function.
        /// </summary>
        [Serializable]
        internal sealed class OrFormatter2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal OrFormatter2(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Partial application of the first string, wrapped so the caller can supply the second
            /// later.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringSpout(tupledArg);
            }
        }

        /// <summary>
        /// Second-step forwarder paired with AndFormatter3.
        /// </summary>
        [Serializable]
        internal sealed class StringDrain : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> NextFunc;

            [DebuggerNonUserCode]
            internal StringDrain(FSharpFunc<string, string> nextFunc)
            {
                this.NextFunc = nextFunc;
            }

            public override string Invoke(string value)
            {
                return this.NextFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string curried formatter with StringDrain as its second stage.
        /// </summary>
        [Serializable]
        internal sealed class AndFormatter3 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal AndFormatter3(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Binds the first string; the returned StringDrain yields inner(a)(b) when given b.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> tupledArg = this.InnerFunc.Invoke(value);
                return new CodegenEngine.StringDrain(tupledArg);
            }
        }

        /// <summary>
        /// Single-string forwarder holding a function that expects one last argument. Its output is
        /// whatever that function returns.
        /// </summary>
        [Serializable]
        internal sealed class StringSluice : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> FourthFunc;

            [DebuggerNonUserCode]
            internal StringSluice(FSharpFunc<string, string> fourthFunc)
            {
                this.FourthFunc = fourthFunc;
            }

            public override string Invoke(string value)
            {
                return this.FourthFunc.Invoke(value);
            }
        }

        [Serializable]
        internal sealed partial class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Curried function this object delegates to. It must be assigned before Invoke, since
            /// no constructor shown here sets it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            /// <summary>
            /// Applies one string and returns the inner function's partial result directly, without
            /// a wrapper, so the second string goes straight to Inner's returned function.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg) => Inner.Invoke(arg);
        }
    }
}
