/*
 * Wraps curried F# string functions so that each partial application returns a new forwarding
 * object, and supplies small function objects that match products by name, pair a flow with the
 * set of its work names, and format integers. A wrapper such as TokenAssignLine holds a curried
 * function. Applying the wrapper to one argument runs the held function on that argument and wraps
 * the returned function in the next-stage wrapper. The last stage passes the final string through
 * and returns the held function's result unchanged. No wrapper alters any argument or result, so a
 * chain computes exactly what the function it holds computes. The stateless selectors, the mapper
 * and the formatter each expose one shared Instance.
 */
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static Melronor.Aas.AasxPackageEngine;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.Operators;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    internal sealed partial class ForwardStringFunc : FSharpFunc<string, string>
    {
        /// <summary>
        /// This is the last stage of a chain. It passes the final argument to the Inner function
        /// this object holds and returns that result as is. A null result or an exception from
        /// Inner reaches the caller unchanged.
        /// </summary>
        public override string Invoke(string arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-argument wrapper. Its Invoke applies the held function to the first argument
    /// and wraps the returned function in a ForwardStringFunc. So for a held f, Invoke(a).Invoke(b)
    /// returns f a b. Serializable lets an instance be serialized together with the function it
    /// holds, provided that function is serializable as well.
    /// </summary>
    [Serializable]
    internal sealed class PulseSensingClause : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// The constructor sets this field and Invoke only reads it. The attribute hides it from
        /// debugger variable views.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal PulseSensingClause(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        /// <summary>
        /// Each call builds a new ForwardStringFunc, so two calls with the same argument yield
        /// distinct objects that compute the same values.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // The held function runs on the first argument right here. Any work it does or any
            // exception it throws at this stage happens now, not when the returned function is
            // later invoked.
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg10);
            return new ForwardStringFunc(func);
        }
    }

    /// <summary>
    /// This is the final stage returned by LatchSensingClause. It forwards its one argument to the
    /// held function and returns the result untouched.
    /// </summary>
    [Serializable]
    internal sealed class SecondStageForwardFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal SecondStageForwardFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg20)
        {
            return this.InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// This wrapper has the same two-step shape as PulseSensingClause but ends in a
    /// SecondStageForwardFunc. For a held f, Invoke(x).Invoke(y) returns f x y.
    /// </summary>
    [Serializable]
    internal sealed class LatchSensingClause : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal LatchSensingClause(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // This partial application holds the first argument inside the returned function, not
            // in this wrapper. The wrapper keeps only the function it was built with.
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg10);
            return new SecondStageForwardFunc(func);
        }
    }

    /// <summary>
    /// This is the last stage behind VirtualSensingClause. It forwards its argument and passes the
    /// result through unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ThirdStageForwardFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ThirdStageForwardFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg20)
        {
            return this.InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-argument wrapper ending in ThirdStageForwardFunc. Its behavior matches the
    /// other sensing clauses, and only the class of the second-stage object differs.
    /// </summary>
    [Serializable]
    internal sealed class VirtualSensingClause : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal VirtualSensingClause(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg10);
            return new ThirdStageForwardFunc(func);
        }
    }

    /// <summary>
    /// This is the last stage behind IoSpecLine. It returns the held function's result for its
    /// argument unchanged.
    /// </summary>
    [Serializable]
    internal sealed class FourthStageForwardFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal FourthStageForwardFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg20)
        {
            return this.InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-argument wrapper. Invoke(a) yields a FourthStageForwardFunc, and that object's
    /// Invoke(b) returns InnerFunc a b.
    /// </summary>
    [Serializable]
    internal sealed class IoSpecLine : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal IoSpecLine(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg10);
            return new FourthStageForwardFunc(func);
        }
    }

    /// <summary>
    /// This is the third and last stage of the TokenAssignLine chain. It receives the third
    /// argument and returns the held function's result for it.
    /// </summary>
    [Serializable]
    internal sealed class ThirdArgForwardFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ThirdArgForwardFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg30)
        {
            return this.InnerFunc.Invoke(arg30);
        }
    }

    /// <summary>
    /// This is the middle stage of the TokenAssignLine chain. It applies the held two-argument
    /// function to the second argument and wraps what comes back in a ThirdArgForwardFunc.
    /// </summary>
    [Serializable]
    internal sealed class ApplyCurriedSecondToThirdFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ApplyCurriedSecondToThirdFunc(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg20);
            return new ThirdArgForwardFunc(func);
        }
    }

    /// <summary>
    /// This is a three-argument wrapper. Invoke(a) gives an ApplyCurriedSecondToThirdFunc, its
    /// Invoke(b) gives a ThirdArgForwardFunc, and that object's Invoke(c) returns InnerFunc a b c.
    /// Each stage holds only the function that remains after the earlier arguments were applied.
    /// </summary>
    [Serializable]
    internal sealed class TokenAssignLine : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal TokenAssignLine(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            // The first argument is applied here, so the remaining two-argument function is fixed
            // before any later argument arrives.
            FSharpFunc<string, FSharpFunc<string, string>> func = this.InnerFunc.Invoke(arg10);
            return new ApplyCurriedSecondToThirdFunc(func);
        }
    }

    /// <summary>
    /// This is the second and last stage of the CallSpecLine chain. It forwards the second argument
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ForwardSecondArgFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ForwardSecondArgFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg20)
        {
            return this.InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-argument wrapper ending in ForwardSecondArgFunc. For a held f,
    /// Invoke(a).Invoke(b) returns f a b.
    /// </summary>
    [Serializable]
    internal sealed class CallSpecLine : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal CallSpecLine(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg10);
            return new ForwardSecondArgFunc(func);
        }
    }

    /// <summary>
    /// This is the last stage of the CallChainLine chain. It forwards its argument and returns the
    /// held function's result.
    /// </summary>
    [Serializable]
    internal sealed class ForwardSecondStageFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ForwardSecondStageFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg20)
        {
            return this.InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-argument wrapper ending in ForwardSecondStageFunc. Applying both arguments in
    /// order gives the held function's result for them.
    /// </summary>
    [Serializable]
    internal sealed class CallChainLine : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal CallChainLine(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg10);
            return new ForwardSecondStageFunc(func);
        }
    }

    /// <summary>
    /// This is the last stage of the RequiredCapabilityLine chain. It forwards its argument to the
    /// held function unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ForwardThirdStageFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ForwardThirdStageFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg20)
        {
            return this.InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-argument wrapper ending in ForwardThirdStageFunc. For a held f,
    /// Invoke(x).Invoke(y) returns f x y.
    /// </summary>
    [Serializable]
    internal sealed class RequiredCapabilityLine : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal RequiredCapabilityLine(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg10);
            return new ForwardThirdStageFunc(func);
        }
    }

    /// <summary>
    /// This is the last stage of the CandidatePoolLine chain. It returns the held function's result
    /// for its argument.
    /// </summary>
    [Serializable]
    internal sealed class ForwardFinalStageFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ForwardFinalStageFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg20)
        {
            return this.InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// This is a two-argument wrapper ending in ForwardFinalStageFunc. The held function is applied
    /// to the first argument as soon as Invoke runs.
    /// </summary>
    [Serializable]
    internal sealed class CandidatePoolLine : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal CandidatePoolLine(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg10);
            return new ForwardFinalStageFunc(func);
        }
    }

    /// <summary>
    /// This is the fourth and last stage of the WorkHeaderLine chain. It forwards the final
    /// argument to the held function.
    /// </summary>
    [Serializable]
    internal sealed class ForwardFourthArgFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ForwardFourthArgFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg40)
        {
            return this.InnerFunc.Invoke(arg40);
        }
    }

    /// <summary>
    /// This is the third stage of the WorkHeaderLine chain. It applies the held function to the
    /// third argument and wraps the result in a ForwardFourthArgFunc.
    /// </summary>
    [Serializable]
    internal sealed class ApplyCurriedSecondToForwardFourthFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ApplyCurriedSecondToForwardFourthFunc(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg30)
        {
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg30);
            return new ForwardFourthArgFunc(func);
        }
    }

    /// <summary>
    /// This is the second stage of the WorkHeaderLine chain. It applies the held three-argument
    /// function to the second argument and passes the remaining two-argument function on.
    /// </summary>
    [Serializable]
    internal sealed class ApplyCurriedSecondToPairFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ApplyCurriedSecondToPairFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
        {
            FSharpFunc<string, FSharpFunc<string, string>> func = this.InnerFunc.Invoke(arg20);
            return new ApplyCurriedSecondToForwardFourthFunc(func);
        }
    }

    /// <summary>
    /// This is a four-argument wrapper. Invoke(a) gives an ApplyCurriedSecondToPairFunc, Invoke(b)
    /// gives an ApplyCurriedSecondToForwardFourthFunc, Invoke(c) gives a ForwardFourthArgFunc, and
    /// Invoke(d) returns InnerFunc a b c d. Skipping a stage is impossible because each stage
    /// returns only the next one.
    /// </summary>
    [Serializable]
    internal sealed class WorkHeaderLine : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal WorkHeaderLine(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
        {
            // The held function runs once per call here. Reusing the returned object for several
            // second arguments therefore reuses this same first application.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func = this.InnerFunc.Invoke(arg10);
            return new ApplyCurriedSecondToPairFunc(func);
        }
    }

    /// <summary>
    /// This is the fourth and last stage of the WorkOpenLine chain. It returns the held function's
    /// result for the final argument unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ForwardFifthArgFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ForwardFifthArgFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg40)
        {
            return this.InnerFunc.Invoke(arg40);
        }
    }

    /// <summary>
    /// This is the third stage of the WorkOpenLine chain. It applies the held function to the third
    /// argument and wraps the result in a ForwardFifthArgFunc.
    /// </summary>
    [Serializable]
    internal sealed class ApplyCurriedThirdToForwardFifthFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ApplyCurriedThirdToForwardFifthFunc(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg30)
        {
            FSharpFunc<string, string> func = this.InnerFunc.Invoke(arg30);
            return new ForwardFifthArgFunc(func);
        }
    }

    /// <summary>
    /// This is the second stage of the WorkOpenLine chain. It applies the held three-argument
    /// function to the second argument and wraps the result in an
    /// ApplyCurriedThirdToForwardFifthFunc.
    /// </summary>
    [Serializable]
    internal sealed class ApplyCurriedSecondToTripleFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ApplyCurriedSecondToTripleFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
        {
            FSharpFunc<string, FSharpFunc<string, string>> func = this.InnerFunc.Invoke(arg20);
            return new ApplyCurriedThirdToForwardFifthFunc(func);
        }
    }

    /// <summary>
    /// This is a four-argument wrapper built like WorkHeaderLine, but its stages are
    /// ApplyCurriedSecondToTripleFunc, ApplyCurriedThirdToForwardFifthFunc and ForwardFifthArgFunc.
    /// For a held f, applying a, b, c and d in turn returns f a b c d.
    /// </summary>
    [Serializable]
    internal sealed class WorkOpenLine : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal WorkOpenLine(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func = this.InnerFunc.Invoke(arg10);
            return new ApplyCurriedSecondToTripleFunc(func);
        }
    }

    /// <summary>
    /// This predicate holds a product name and tests products against it. It fits F# list or set
    /// functions that take a ProductDecl-to-bool function.
    /// </summary>
    [Serializable]
    internal sealed class ProductNameMatcher : FSharpFunc<ProductDecl, bool>
    {
        public string ProductName;

        [DebuggerNonUserCodeAttribute]
        internal ProductNameMatcher(string ProductName)
        {
            this.ProductName = ProductName;
        }

        /// <summary>
        /// The static string.Equals compares ordinally and case-sensitively, so "Pump" matches
        /// "Pump" but not "pump". Two null names count as equal, while a null name never equals a
        /// non-null one.
        /// </summary>
        public override bool Invoke(ProductDecl p)
        {
            return string.Equals(p.Name, ProductName);
        }
    }

    /// <summary>
    /// This selector projects a WorkDecl to its Name. FlowSetMapper uses it to collect the names of
    /// a flow's works.
    /// </summary>
    [Serializable]
    internal sealed class WorkNameSelector4 : FSharpFunc<WorkDecl, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkNameSelector4()
        {
        }

        public override string Invoke(WorkDecl w)
        {
            return w.Name;
        }
        /// <summary>
        /// The instance is created once, when the type is first used, and is read-only afterwards,
        /// so every caller shares the same object. Sharing is harmless because the selector holds
        /// no state.
        /// </summary>
        internal static readonly WorkNameSelector4 Instance = new WorkNameSelector4();
    }

    /// <summary>
    /// This mapper maps a flow to a pair of its Name and the set of its works' names, for example
    /// as input to building a map from flow name to work names.
    /// </summary>
    [Serializable]
    internal sealed class FlowSetMapper : FSharpFunc<FlowDecl, Tuple<string, FSharpSet<string>>>
    {
        [DebuggerNonUserCodeAttribute]
        internal FlowSetMapper()
        {
        }

        public override Tuple<string, FSharpSet<string>> Invoke(FlowDecl fl)
        {
            string item = fl.Name;
            // This projection keeps the list's order and length. Duplicate names survive until the
            // set is built on the next line.
            FSharpList<string> source = ListModule.Map<WorkDecl, string>(WorkNameSelector4.Instance, fl.Works);
            // Building the set removes duplicates and orders the names by value. Works named B, A,
            // B give the set {A, B}, and a flow with no works gives an empty set. Any relation
            // between list position and name is lost here.
            return new Tuple<string, FSharpSet<string>>(item, new FSharpSet<string>(source));
        }
        internal static readonly FlowSetMapper Instance = new FlowSetMapper();
    }

    /// <summary>
    /// This selector performs the same projection as WorkNameSelector4, with its own shared
    /// instance. Both return w.Name for any WorkDecl, so they give equal results.
    /// </summary>
    [Serializable]
    internal sealed class WorkNameSelector3 : FSharpFunc<WorkDecl, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkNameSelector3()
        {
        }

        public override string Invoke(WorkDecl w)
        {
            return w.Name;
        }
        internal static readonly WorkNameSelector3 Instance = new WorkNameSelector3();
    }

    [Serializable]
    internal sealed partial class DimensionFormatter : FSharpFunc<int, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal DimensionFormatter()
        {
        }
        /// <summary>
        /// A single shared formatter serves all callers because formatting depends only on the
        /// argument.
        /// </summary>
        internal static readonly DimensionFormatter Instance = new DimensionFormatter();
        /// <summary>
        /// The invariant culture keeps the output independent of the thread's culture settings. For
        /// example, 1024 yields "1024" with no group separator, and -3 yields "-3" with a plain
        /// hyphen-minus sign.
        /// </summary>
        public override string Invoke(int size)
        {
            return size.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// This single-argument forwarder behaves like the other last stages. It returns the held
    /// function's result for its argument unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ForwardSixthArgFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCodeAttribute]
        internal ForwardSixthArgFunc(FSharpFunc<string, string> InnerFunc)
        {
            this.InnerFunc = InnerFunc;
        }

        public override string Invoke(string arg40)
        {
            return this.InnerFunc.Invoke(arg40);
        }
    }
}
