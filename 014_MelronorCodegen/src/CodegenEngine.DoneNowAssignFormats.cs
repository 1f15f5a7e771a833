/*
 * Holds adapter closures for curried string-formatting functions, plus small closures that bind
 * one int or string key to a register lookup in CodegenEngine. Each format adapter takes a curried
 * function, applies exactly one argument to it per Invoke, and wraps what comes back in the
 * adapter for the next argument, so a full call walks down a fixed chain of classes. The chains
 * end either in a ForwardStringFunction variant that passes its last string straight through, or,
 * for the five-argument chain, in the bare inner function itself. No adapter buffers arguments;
 * each Invoke calls the inner function at once, so any work or exception in it happens at that
 * step.
 */
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// Fourth stage of the five-argument chain started by IndexedEqualGuardFormat; it receives
        /// the fourth argument, a string.
        /// </summary>
        internal sealed class PartialApply40 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Public and mutable, so reassigning it after construction changes what later Invoke
            /// calls apply; a null value makes Invoke throw NullReferenceException.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            internal PartialApply40(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            /// <summary>
            /// Unlike the other stages it does not wrap its result, so the caller gets the inner
            /// function's own string-to-string closure for the last argument.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                // The fifth argument is applied through StringSluice, not by this class.
                return next;
            }
        }

        /// <summary>
        /// Third stage of the IndexedEqualGuardFormat chain; it takes the first string argument and
        /// hands back the fourth stage.
        /// </summary>
        internal sealed class PartialApply30 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction;

            internal PartialApply30(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                // Applies the string now, so the returned PartialApply40 holds a function that
                // already has three arguments bound.
                FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunction.Invoke(value);
                // A new wrapper is allocated on every call; two calls with the same value give two
                // separate wrapper objects around two separate inner results.
                return new PartialApply40(next);
            }
        }

        /// <summary>
        /// Second stage of the IndexedEqualGuardFormat chain; its argument is the second int.
        /// </summary>
        internal sealed class PartialApply20 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunction;

            internal PartialApply20(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(int value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = InnerFunction.Invoke(value);
                // Wrapping in PartialApply30 keeps the chain on the typed path; returning next
                // directly would type-check too but would skip the remaining adapters.
                return new PartialApply30(next);
            }
        }

        /// <summary>
        /// Entry of a five-argument curried format taking int, int, string, string, string. For
        /// example, with arguments 3, 5, "a", "b", "c": Invoke(3) gives a PartialApply20, its
        /// Invoke(5) gives a PartialApply30, then "a" gives a PartialApply40, "b" gives the inner
        /// string-to-string function, and Invoke("c") on that yields the final string.
        /// </summary>
        internal sealed class IndexedEqualGuardFormat : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            /// <summary>
            /// The fully curried function being adapted; every stage below receives a narrower
            /// slice of it.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerFunction;

            internal IndexedEqualGuardFormat(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(int value)
            {
                // Each int is applied to the inner function right away rather than stored, so an
                // inner function that throws for a given index fails here, not at the last
                // argument.
                FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = InnerFunction.Invoke(value);
                return new PartialApply20(next);
            }
        }

        internal sealed partial class EntryIndexFunction : FSharpFunc<string, string>
        {
            /// <summary>
            /// The int key bound into this closure; every Invoke passes it as the first argument to
            /// stEdgeTokenRegister, with only the field string varying.
            /// </summary>
            public int EntryIndex;

            internal EntryIndexFunction(int entryIndex)
            {
                EntryIndex = entryIndex;
            }

            /// <summary>
            /// The result is whatever stEdgeTokenRegister returns for the pair; nothing is cached,
            /// so repeated calls with the same field call it again.
            /// </summary>
            public override string Invoke(string field) => CodegenEngine.stEdgeTokenRegister(EntryIndex, field);
        }

        internal sealed partial class StringIdFunction : FSharpFunc<string, string>
        {
            /// <summary>
            /// String key bound for this closure; it is passed unchanged as the first argument to
            /// stWorkTokenRegister.
            /// </summary>
            public string StringId;

            internal StringIdFunction(string stringId)
            {
                StringId = stringId;
            }

            /// <summary>
            /// Lets a string-keyed register name be passed where a one-argument string function is
            /// expected, with the key fixed and the field supplied later.
            /// </summary>
            public override string Invoke(string field) => CodegenEngine.stWorkTokenRegister(StringId, field);
        }

        internal sealed partial class EntryIndexLookup : FSharpFunc<string, string>
        {
            /// <summary>
            /// Int key for the measurement-register form, used the same way as EntryIndex in
            /// EntryIndexFunction but routed to stEdgeMeasRegister.
            /// </summary>
            public int EntryIndex;

            internal EntryIndexLookup(int entryIndex)
            {
                EntryIndex = entryIndex;
            }

            /// <summary>
            /// Calls stEdgeMeasRegister with the bound index and the given field and returns its
            /// result unchanged.
            /// </summary>
            public override string Invoke(string field) => CodegenEngine.stEdgeMeasRegister(EntryIndex, field);
        }

        internal sealed partial class StringIdLookup : FSharpFunc<string, string>
        {
            /// <summary>
            /// String key for the measurement-register form, passed first to stWorkMeasRegister.
            /// </summary>
            public string StringId;

            internal StringIdLookup(string stringId)
            {
                StringId = stringId;
            }

            /// <summary>
            /// Calls stWorkMeasRegister with the bound key and the given field and returns its
            /// result unchanged.
            /// </summary>
            public override string Invoke(string field) => CodegenEngine.stWorkMeasRegister(StringId, field);
        }

        /// <summary>
        /// Last stage of the EdgeFireLineFormat chain; it applies the final string and returns what
        /// the inner function produces.
        /// </summary>
        internal sealed class ForwardStringFunction20 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunction;

            internal ForwardStringFunction20(FSharpFunc<string, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Two-argument curried format taking an int and then a string; Invoke binds the int and
        /// returns a ForwardStringFunction20 for the string.
        /// </summary>
        internal sealed class EdgeFireLineFormat : FSharpFunc<int, FSharpFunc<string, string>>
        {
            public FSharpFunc<int, FSharpFunc<string, string>> InnerFunction;

            internal EdgeFireLineFormat(FSharpFunc<int, FSharpFunc<string, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(int value)
            {
                // The int is applied before wrapping, so the forwarder only ever sees a function
                // that needs the string.
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new ForwardStringFunction20(next);
            }
        }

        /// <summary>
        /// Final stage for RegisterAssignFormat; each Invoke passes the second string straight to
        /// the bound inner function.
        /// </summary>
        internal sealed class ForwardStringFunction : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunction;

            internal ForwardStringFunction(FSharpFunc<string, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string curried format: the first Invoke binds one string and returns a
        /// ForwardStringFunction for the second.
        /// </summary>
        internal sealed class RegisterAssignFormat : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            internal RegisterAssignFormat(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            /// <summary>
            /// Calls the inner function with the first string, then wraps the partial result; two
            /// calls make two independent forwarders.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new ForwardStringFunction(next);
            }
        }

        /// <summary>
        /// Final stage for OwnRegisterAssignFormat, with the same pass-through behavior as
        /// ForwardStringFunction.
        /// </summary>
        internal sealed class ForwardStringFunction2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunction;

            internal ForwardStringFunction2(FSharpFunc<string, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Same two-string shape as RegisterAssignFormat, ending in ForwardStringFunction2 instead.
        /// </summary>
        internal sealed class OwnRegisterAssignFormat : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            internal OwnRegisterAssignFormat(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new ForwardStringFunction2(next);
            }
        }

        /// <summary>
        /// Final stage for MeasRegisterAssignFormat; it forwards the last string unchanged to the
        /// inner function.
        /// </summary>
        internal sealed class ForwardStringFunction3 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunction;

            internal ForwardStringFunction3(FSharpFunc<string, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string curried format whose second stage is ForwardStringFunction3.
        /// </summary>
        internal sealed class MeasRegisterAssignFormat : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            internal MeasRegisterAssignFormat(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new ForwardStringFunction3(next);
            }
        }

        /// <summary>
        /// Final stage for WriteMaskAssignFormat; it forwards the last string to the inner
        /// function.
        /// </summary>
        internal sealed class ForwardStringFunction4 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunction;

            internal ForwardStringFunction4(FSharpFunc<string, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string curried format whose second stage is ForwardStringFunction4.
        /// </summary>
        internal sealed class WriteMaskAssignFormat : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            internal WriteMaskAssignFormat(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new ForwardStringFunction4(next);
            }
        }

        /// <summary>
        /// Behaves the same as StringIdFunction: it binds a string key and resolves each field
        /// through stWorkTokenRegister.
        /// </summary>
        internal sealed class SidTokenResolver : FSharpFunc<string, string>
        {
            public string StringId;

            internal SidTokenResolver(string stringId)
            {
                StringId = stringId;
            }

            /// <summary>
            /// With the key fixed, repeated calls differ only by field; the key is read from the
            /// public field on each call, so changing StringId affects later calls.
            /// </summary>
            public override string Invoke(string field)
            {
                return CodegenEngine.stWorkTokenRegister(StringId, field);
            }
        }

        /// <summary>
        /// Last stage of the DoneNowGuardWithAssignFormat chain, receiving the fourth string
        /// argument.
        /// </summary>
        internal sealed class ForwardStringFunction40 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunction;

            internal ForwardStringFunction40(FSharpFunc<string, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Third stage of the DoneNowGuardWithAssignFormat chain; it binds the third string and
        /// returns ForwardStringFunction40.
        /// </summary>
        internal sealed class PartialApply30Str : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            internal PartialApply30Str(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new ForwardStringFunction40(next);
            }
        }

        /// <summary>
        /// Second stage of the DoneNowGuardWithAssignFormat chain; it binds the second string and
        /// returns PartialApply30Str.
        /// </summary>
        internal sealed class PartialApply20Str : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction;

            internal PartialApply20Str(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunction.Invoke(value);
                return new PartialApply30Str(next);
            }
        }

        /// <summary>
        /// Entry of a four-string curried format. With arguments "a", "b", "c", "d": Invoke("a")
        /// gives PartialApply20Str, "b" gives PartialApply30Str, "c" gives ForwardStringFunction40,
        /// and Invoke("d") returns the inner function's final string.
        /// </summary>
        internal sealed class DoneNowGuardWithAssignFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunction;

            internal DoneNowGuardWithAssignFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                // Binding the first string here means later stages never see it; they only receive
                // the inner function with it already applied.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = InnerFunction.Invoke(value);
                return new PartialApply20Str(next);
            }
        }

        /// <summary>
        /// Final stage of the three-string DoneNowSetTrueFormat chain.
        /// </summary>
        internal sealed class ForwardStringFunction30 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunction;

            internal ForwardStringFunction30(FSharpFunc<string, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Second stage of DoneNowSetTrueFormat; it binds the second string and returns
        /// ForwardStringFunction30 for the third.
        /// </summary>
        internal sealed class PartialApply20Str2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            internal PartialApply20Str2(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new ForwardStringFunction30(next);
            }
        }

        /// <summary>
        /// Entry of a three-string curried format: first string here, second in PartialApply20Str2,
        /// third in ForwardStringFunction30.
        /// </summary>
        internal sealed class DoneNowSetTrueFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction;

            internal DoneNowSetTrueFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                // The inner function runs immediately with the first string, so a failure for that
                // input surfaces before the remaining arguments are given.
                FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunction.Invoke(value);
                return new PartialApply20Str2(next);
            }
        }

        /// <summary>
        /// Last stage of the DoneNowOwnMeasFormat chain, forwarding the fourth string.
        /// </summary>
        internal sealed class ForwardStringFunction40b : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunction;

            internal ForwardStringFunction40b(FSharpFunc<string, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Third stage of DoneNowOwnMeasFormat; it binds the third string and returns
        /// ForwardStringFunction40b.
        /// </summary>
        internal sealed class PartialApply30Str2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            internal PartialApply30Str2(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new ForwardStringFunction40b(next);
            }
        }

        /// <summary>
        /// Second stage of DoneNowOwnMeasFormat; it binds the second string and returns
        /// PartialApply30Str2.
        /// </summary>
        internal sealed class PartialApply20Str3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction;

            internal PartialApply20Str3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunction.Invoke(value);
                return new PartialApply30Str2(next);
            }
        }

        /// <summary>
        /// Entry of a second four-string curried format with the same shape as
        /// DoneNowGuardWithAssignFormat but its own stage classes: PartialApply20Str3, then
        /// PartialApply30Str2, then ForwardStringFunction40b.
        /// </summary>
        internal sealed class DoneNowOwnMeasFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunction;

            internal DoneNowOwnMeasFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                // Applies the first string at once and passes the narrowed function to the next
                // stage; nothing is kept on this object beyond InnerFunction.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = InnerFunction.Invoke(value);
                return new PartialApply20Str3(next);
            }
        }
    }
}
