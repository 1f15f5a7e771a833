/*
 * Wraps curried F# string functions in small forwarding closures and supplies stateless selectors,
 * a digit predicate and an input-pin check. Each wrapper takes one argument, passes it to its
 * Inner function, and wraps the partial result in the next smaller wrapper. The chains run
 * StringQuadFirst → StringTripleSecond → StringPairPartialD → StringFuncForwardC, and
 * StringTripleFirst* → StringPairPartial* → StringFuncForward*, until the innermost function
 * returns the string. The only state is each wrapper's Inner reference and the singleton Instance
 * fields of the argument-free closures. VarDecl selectors key a declaration by its variable name,
 * and the tuple selectors split the (int, int, int) / pin pairs shaped like IndexedPairClosure's
 * output.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanLd
{
    internal sealed partial class StringPairPartial : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// Invoke reads this field on every call, so assigning a different function after
        /// construction changes every later result.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairPartial(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first string now and returns a new StringFuncForward holding the partial
        /// function. One instance can therefore be applied to many first arguments, and each result
        /// is independent.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg);
            return new StringFuncForward(applied);
        }
    }

    /// <summary>
    /// Last link of a chain: it passes the final string straight to Inner and returns that string
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForward : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncForward(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Same shape as StringPairPartial, but it is the middle link that StringTripleFirst produces.
    /// </summary>
    [Serializable]
    internal sealed class StringPairPartialB : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairPartialB(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg);
            return new StringFuncForward(applied);
        }
    }

    /// <summary>
    /// Three-argument entry point. Example: new
    /// StringTripleFirst(f).Invoke("a").Invoke("b").Invoke("c") calls f.Invoke("a"), wraps that in
    /// StringPairPartialB, applies "b" and wraps the result in StringFuncForward, and finally
    /// returns what f gives for "a", "b", "c".
    /// </summary>
    [Serializable]
    internal sealed class StringTripleFirst : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        /// <summary>
        /// Holds the full curried function, and no argument has been applied to it yet; each Invoke
        /// applies one argument and leaves this field unchanged.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringTripleFirst(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(arg);
            return new StringPairPartialB(applied);
        }
    }

    /// <summary>
    /// Pairs each declaration with its variableName as Item1 so callers can look declarations up by
    /// name. Duplicate names are not merged: two declarations named "x" give two tuples whose Item1
    /// is "x".
    /// </summary>
    [Serializable]
    internal sealed class VarDeclPairSelector : FSharpFunc<VarDeclInfo, Tuple<string, VarDeclInfo>>
    {
        internal VarDeclPairSelector()
        {
        }

        public override Tuple<string, VarDeclInfo> Invoke(VarDeclInfo v)
        {
            return new Tuple<string, VarDeclInfo>(v.variableName, v);
        }

        /// <summary>
        /// Stateless, so one shared instance is enough and no new closure is allocated per use.
        /// </summary>
        internal static readonly VarDeclPairSelector Instance = new VarDeclPairSelector();
    }

    /// <summary>
    /// Same result as VarDeclPairSelector: the name as Item1 and the whole declaration as Item2.
    /// </summary>
    [Serializable]
    internal sealed class VarDeclPairSelectorB : FSharpFunc<VarDeclInfo, Tuple<string, VarDeclInfo>>
    {
        internal VarDeclPairSelectorB()
        {
        }

        public override Tuple<string, VarDeclInfo> Invoke(VarDeclInfo v)
        {
            return new Tuple<string, VarDeclInfo>(v.variableName, v);
        }

        internal static readonly VarDeclPairSelectorB Instance = new VarDeclPairSelectorB();
    }

    /// <summary>
    /// Forwarding end link returned by StringPairPartialC.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwardB : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncForwardB(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class StringPairPartialC : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairPartialC(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg);
            return new StringFuncForwardB(applied);
        }
    }

    /// <summary>
    /// Three-argument chain StringTripleFirstB → StringPairPartialC → StringFuncForwardB. The
    /// arguments are applied in the order given, and only the last call yields the string.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleFirstB : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringTripleFirstB(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(arg);
            return new StringPairPartialC(applied);
        }
    }

    [Serializable]
    internal sealed class StringFuncForwardC : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncForwardC(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class StringPairPartialD : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairPartialD(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg);
            return new StringFuncForwardC(applied);
        }
    }

    /// <summary>
    /// Reached after StringQuadFirst has applied the first argument. It applies the second argument
    /// and hands off to StringPairPartialD.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleSecond : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringTripleSecond(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(arg);
            return new StringPairPartialD(applied);
        }
    }

    /// <summary>
    /// Four-argument entry point. Example: new
    /// StringQuadFirst(g).Invoke("p").Invoke("q").Invoke("r").Invoke("s") passes through
    /// StringTripleSecond, StringPairPartialD and StringFuncForwardC, and returns what g gives for
    /// "p", "q", "r", "s". Each step allocates one wrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringQuadFirst : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal StringQuadFirst(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> applied = Inner.Invoke(arg);
            return new StringTripleSecond(applied);
        }
    }

    [Serializable]
    internal sealed class StringFuncForwardD : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncForwardD(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class StringPairPartialE : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairPartialE(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg);
            return new StringFuncForwardD(applied);
        }
    }

    /// <summary>
    /// Three-argument chain StringTripleFirstC → StringPairPartialE → StringFuncForwardD.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleFirstC : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringTripleFirstC(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(arg);
            return new StringPairPartialE(applied);
        }
    }

    [Serializable]
    internal sealed class StringFuncForwardE : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncForwardE(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class StringPairPartialF : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairPartialF(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg);
            return new StringFuncForwardE(applied);
        }
    }

    /// <summary>
    /// Predicate over single characters with no state, shared through Instance.
    /// </summary>
    [Serializable]
    internal sealed class DigitCharTest : FSharpFunc<char, bool>
    {
        internal DigitCharTest()
        {
        }

        public override bool Invoke(char c)
        {
            // char.IsDigit accepts any Unicode decimal digit, not only '0' to '9'. For example,
            // '7' gives true, 'a' gives false, and an Arabic-Indic digit also gives true.
            return char.IsDigit(c);
        }

        internal static readonly DigitCharTest Instance = new DigitCharTest();
    }

    [Serializable]
    internal sealed class StringFuncForwardF : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncForwardF(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class StringPairPartialG : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairPartialG(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg);
            return new StringFuncForwardF(applied);
        }
    }

    /// <summary>
    /// Three-argument chain StringTripleFirstD → StringPairPartialG → StringFuncForwardF.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleFirstD : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringTripleFirstD(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(arg);
            return new StringPairPartialG(applied);
        }
    }

    /// <summary>
    /// Accepts an input pin of a block when it is the enable pin (skipped) or a declared input pin;
    /// any other pin name is rejected.
    /// </summary>
    [Serializable]
    internal sealed class UndeclaredInputPinCheck : FSharpFunc<Tuple<string, FSharpList<InConn>>, bool>
    {
        /// <summary>
        /// Used only to name the POU in the exception message, so it is read only when a pin is
        /// undeclared.
        /// </summary>
        public ParsedPouDef pou;
        /// <summary>
        /// Block type text, used only in the exception message.
        /// </summary>
        public string rawTy;

        internal UndeclaredInputPinCheck(ParsedPouDef pou, string rawTy)
        {
            this.pou = pou;
            this.rawTy = rawTy;
        }

        /// <summary>
        /// Only Item1, the pin name, is inspected; the connection list in Item2 is ignored. A null
        /// pin name throws NullReferenceException at the first Equals call.
        /// </summary>
        public override bool Invoke(Tuple<string, FSharpList<InConn>> pin)
        {
            string pinName = pin.Item1;
            // The comparison ignores case, so "EN", "en" and "En" all return false here. This
            // check runs first, so the enable pin never reaches IsInputPinName and never throws.
            if (pinName.Equals("EN", StringComparison.OrdinalIgnoreCase))
                return false;
            // Only the pin name is passed, so pou and rawTy have no effect on whether a pin counts
            // as declared.
            if (IsInputPinName(pinName))
                return true;
            // For any other name the check never returns false; it throws instead. For example,
            // pin "X9" on block "TON" in POU "Main" produces the message "Undeclared input pin
            // 'X9' on block TON in POU Main", with the ARTIFACT_SCAN_XML_INVALID prefix.
            throw new InvalidOperationException(
                $"ARTIFACT_SCAN_XML_INVALID: Undeclared input pin '{pinName}' on block {rawTy} in POU {pou.pouName}");
        }
    }

    [Serializable]
    internal sealed class StringFuncForwardG : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncForwardG(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class StringPairPartialH : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairPartialH(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> applied = Inner.Invoke(arg);
            return new StringFuncForwardG(applied);
        }
    }

    /// <summary>
    /// Three-argument chain StringTripleFirstE → StringPairPartialH → StringFuncForwardG.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleFirstE : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringTripleFirstE(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(arg);
            return new StringPairPartialH(applied);
        }
    }

    /// <summary>
    /// Drops the (int, int, int) key and keeps the pin name with its connections. Its input type
    /// matches what IndexedPairClosure produces.
    /// </summary>
    [Serializable]
    internal sealed class TupleItem2Selector
        : FSharpFunc<Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>, Tuple<string, FSharpList<InConn>>>
    {
        internal TupleItem2Selector()
        {
        }

        public override Tuple<string, FSharpList<InConn>> Invoke(Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>> pair)
        {
            return pair.Item2;
        }

        internal static readonly TupleItem2Selector Instance = new TupleItem2Selector();
    }

    /// <summary>
    /// Counterpart of TupleItem2Selector: it keeps only the (int, int, int) key and leaves the pin
    /// tuple behind.
    /// </summary>
    [Serializable]
    internal sealed class TupleItem1Selector
        : FSharpFunc<Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>, Tuple<int, int, int>>
    {
        internal TupleItem1Selector()
        {
        }

        public override Tuple<int, int, int> Invoke(Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>> pair)
        {
            return pair.Item1;
        }

        internal static readonly TupleItem1Selector Instance = new TupleItem1Selector();
    }

    [Serializable]
    internal sealed partial class IndexedPairClosure
        : OptimizedClosures.FSharpFunc<int, Tuple<string, FSharpList<InConn>>, Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>>
    {
        /// <summary>
        /// A two-argument closure taking an int and a pin tuple and returning the (int, int, int)
        /// key paired with a pin tuple. TupleItem1Selector and TupleItem2Selector take that pair
        /// apart again.
        /// </summary>
        internal IndexedPairClosure()
        {
        }
    }
}
