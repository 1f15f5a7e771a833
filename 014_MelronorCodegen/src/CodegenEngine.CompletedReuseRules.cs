/*
 * Builds the condition strings CodegenEngine emits by filling F# printf format strings, and finds
 * the mutex peer of a given id. Each curried wrapper stores a partly applied function in Inner.
 * When it is invoked with one more argument, it applies that argument and usually wraps the rest
 * in the next smaller wrapper, so a multi-argument format takes one value per layer.
 * PredicateJoinFormatter and MutexNameSelector create their formats and feed values through these
 * chains with FSharpFunc.InvokeFast. MutexTargetFilter maps an IrMutex to the id on its other
 * side. Apart from the shared MutexNameSelector.Instance, each object holds only its own captured
 * fields.
 */
using System;
using System.Diagnostics;
using System.Text.Json;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    /// <summary>
    /// Wraps a function of five curried strings. Unlike the other wrappers here, it hands back
    /// Inner's four-string remainder as is instead of wrapping it in another layer.
    /// </summary>
    [Serializable]
    internal sealed class CompletedReuseRuleFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        /// <summary>
        /// The partly applied function that receives the next argument. It is set once by the
        /// constructor and not changed afterwards in this code.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        [DebuggerNonUserCode]
        internal CompletedReuseRuleFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo1) {
          this.Inner = clo1;
        }

        /// <summary>
        /// Applies only the first string. The other four are supplied by whoever calls the returned
        /// function.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg10) {
          var clo2 = this.Inner.Invoke(arg10);
          return clo2;
        }

    }

    /// <summary>
    /// Last layer of a string-then-int chain. It takes the int and returns the finished string from
    /// Inner.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapper4 : FSharpFunc<int, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntToStringWrapper4(FSharpFunc<int, string> clo2) {
          this.Inner = clo2;
        }

        public override string Invoke(int arg20) {
          return this.Inner.Invoke(arg20);
        }

    }

    /// <summary>
    /// Wraps a string-to-int-to-string formatter, such as the one PredicateJoinFormatter builds
    /// from its "%s_%d" pattern.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurry3 : FSharpFunc<string, FSharpFunc<int, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal StringIntCurry3(FSharpFunc<string, FSharpFunc<int, string>> clo1) {
          this.Inner = clo1;
        }

        /// <summary>
        /// Applies the string argument and wraps the resulting int-taking function, so the int is
        /// applied through IntToStringWrapper4.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg10) {
          var clo2 = this.Inner.Invoke(arg10);
          return new IntToStringWrapper4(clo2);
        }

    }

    /// <summary>
    /// Maps a phase index to a predicate text for one fixed csid, for use over a range of indexes.
    /// </summary>
    [Serializable]
    internal sealed class PredicateJoinFormatter : FSharpFunc<int, string> {
        /// <summary>
        /// Captured when the formatter is built and reused for every index passed to Invoke.
        /// </summary>
        public string csid;

        [DebuggerNonUserCode]
        internal PredicateJoinFormatter(string csid) {
          this.csid = csid;
        }

        public override string Invoke(int pIdx) {
          // The format's %s takes csid and its %d takes pIdx, in that order.
          // PrintFormatToStringThen yields a curried string-then-int function.
          var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(
              new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("(C_%s_%d_PHASE = 2)"));
          // InvokeFast supplies both values. For example, csid "A" and pIdx 3 give "(C_A_3_PHASE =
          // 2)". No bounds are checked, so negative indexes are printed as they are.
          return FSharpFunc<string, int>.InvokeFast<string>(new StringIntCurry3(format), csid, pIdx);
        }

    }

    /// <summary>
    /// Final layer of a two-string chain. It takes the second string and returns the finished text.
    /// </summary>
    [Serializable]
    internal sealed class StringThunk : FSharpFunc<string, string> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringThunk(FSharpFunc<string, string> clo2) {
          this.Inner = clo2;
        }

        public override string Invoke(string arg20) {
          return this.Inner.Invoke(arg20);
        }

    }

    /// <summary>
    /// Wraps a two-string formatter. The first string is applied here and the second through
    /// StringThunk.
    /// </summary>
    [Serializable]
    internal sealed class ConjunctionFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal ConjunctionFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
          this.Inner = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10) {
          var clo2 = this.Inner.Invoke(arg10);
          return new StringThunk(clo2);
        }

    }

    /// <summary>
    /// Given an IrMutex pair, returns the id on the side opposite targetWid, or F# None when
    /// neither side matches.
    /// </summary>
    [Serializable]
    internal sealed class MutexTargetFilter : FSharpFunc<IrMutex, FSharpOption<string>> {
        public string targetWid;

        [DebuggerNonUserCode]
        internal MutexTargetFilter(string targetWid) {
          this.targetWid = targetWid;
        }

        /// <summary>
        /// Left is tested first. If both sides equal targetWid, Right is returned, which is that
        /// same id.
        /// </summary>
        public override FSharpOption<string> Invoke(IrMutex pair) {
          // string.Equals is the static overload, so a null side compares without throwing and
          // matches only a null targetWid.
          if (string.Equals(pair.Left, targetWid)) {
            return FSharpOption<string>.Some(pair.Right);
          };
          if (string.Equals(pair.Right, targetWid)) {
            return FSharpOption<string>.Some(pair.Left);
          };
          // A null FSharpOption is how F# represents None, so callers see no match rather than an
          // error.
          return null;
        }

    }

    /// <summary>
    /// Innermost layer of the eight-string chain. It applies the eighth string and returns the
    /// finished condition.
    /// </summary>
    [Serializable]
    internal sealed class StringThunkLayer : FSharpFunc<string, string> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringThunkLayer(FSharpFunc<string, string> clo8) {
          this.Inner = clo8;
        }

        public override string Invoke(string arg80) {
          return this.Inner.Invoke(arg80);
        }

    }

    /// <summary>
    /// Seventh layer of the eight-string chain. It applies one string and leaves one for
    /// StringThunkLayer.
    /// </summary>
    [Serializable]
    internal sealed class StringPairThunk : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringPairThunk(FSharpFunc<string, FSharpFunc<string, string>> clo7) {
          this.Inner = clo7;
        }

        public override FSharpFunc<string, string> Invoke(string arg70) {
          var clo8 = this.Inner.Invoke(arg70);
          return new StringThunkLayer(clo8);
        }

    }

    /// <summary>
    /// Sixth layer. It applies one string and passes the two-string remainder to StringPairThunk.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringTripleCurry4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo6) {
          this.Inner = clo6;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg60) {
          var clo7 = this.Inner.Invoke(arg60);
          return new StringPairThunk(clo7);
        }

    }

    /// <summary>
    /// Fifth layer. It applies one string and wraps the three-string remainder.
    /// </summary>
    [Serializable]
    internal sealed class StringQuadCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal StringQuadCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo5) {
          this.Inner = clo5;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg50) {
          var clo6 = this.Inner.Invoke(arg50);
          return new StringTripleCurry4(clo6);
        }

    }

    /// <summary>
    /// Fourth layer. It applies one string and wraps the four-string remainder.
    /// </summary>
    [Serializable]
    internal sealed class StringQuintCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        [DebuggerNonUserCode]
        internal StringQuintCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo4) {
          this.Inner = clo4;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg40) {
          var clo5 = this.Inner.Invoke(arg40);
          return new StringQuadCurry3(clo5);
        }

    }

    /// <summary>
    /// Third layer. It applies one string and wraps the five-string remainder.
    /// </summary>
    [Serializable]
    internal sealed class StringSextCurry2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

        [DebuggerNonUserCode]
        internal StringSextCurry2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo3) {
          this.Inner = clo3;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg30) {
          var clo4 = this.Inner.Invoke(arg30);
          return new StringQuintCurry3(clo4);
        }

    }

    /// <summary>
    /// Second layer. It applies one string and wraps the six-string remainder.
    /// </summary>
    [Serializable]
    internal sealed class StringSeptCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal StringSeptCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> clo2) {
          this.Inner = clo2;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg20) {
          var clo3 = this.Inner.Invoke(arg20);
          return new StringSextCurry2(clo3);
        }

    }

    /// <summary>
    /// Top of the eight-string chain used by MutexNameSelector. Each Invoke consumes one argument
    /// and steps down one wrapper until a string comes out.
    /// </summary>
    [Serializable]
    internal sealed class SnapConditionBuilder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal SnapConditionBuilder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> clo1) {
          this.Inner = clo1;
        }

        /// <summary>
        /// These wrappers derive directly from FSharpFunc, not from the optimized multi-argument
        /// closures. InvokeFast therefore goes through this Invoke one argument at a time.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(string arg10) {
          var clo2 = this.Inner.Invoke(arg10);
          return new StringSeptCurry(clo2);
        }

    }

    /// <summary>
    /// Turns a peer id into a parenthesized condition over that peer's W_ snapshot, token and
    /// started fields. It is stateless, so the single Instance is reused.
    /// </summary>
    [Serializable]
    internal sealed class MutexNameSelector : FSharpFunc<string, string> {

        [DebuggerNonUserCode]
        internal MutexNameSelector() {
        }

        /// <summary>
        /// All eight placeholders receive the same processed peer id. For a peer that safeStId
        /// turns into "P", the text begins "(W_P_PHASE_SNAP &lt;&gt; 1 AND NOT W_P_TAIL_SNAP".
        /// </summary>
        public override string Invoke(string peer) {
          // safeStId runs once, and its result is reused for every placeholder.
          string safePeer = CodegenEngine.safeStId(peer);
          // The format has exactly eight %s slots, which matches the eight string levels of the
          // function type it produces.
          var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>(
              new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string, string, Tuple<string>>>(
                  "(W_%s_PHASE_SNAP <> 1 AND NOT W_%s_TAIL_SNAP AND NOT (W_%s_PHASE_SNAP = 2 AND W_%s_TOKEN_ROOT > 0) AND W_%s_PHASE_NEXT <> 1 AND NOT (W_%s_PHASE_NEXT = 2 AND W_%s_TOKEN_NEXT > 0) AND NOT W_%s_STARTED_ACCEPTED)"));
          var builder = new SnapConditionBuilder(format);
          // The first five copies are applied here. The result is a function still waiting for
          // three strings.
          var remaining = FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
              builder, safePeer, safePeer, safePeer, safePeer, safePeer);
          // Applies the last three copies, which fills all eight placeholders and yields the full
          // condition.
          return FSharpFunc<string, string>.InvokeFast<string, string>(remaining, safePeer, safePeer, safePeer);
        }

        /// <summary>
        /// Shared instance. Because the class has no fields, sharing it across callers carries no
        /// per-call state.
        /// </summary>
        internal static readonly MutexNameSelector Instance = new MutexNameSelector();
    }

    /// <summary>
    /// Last layer of the string-int-int chain. It takes the second int and returns the finished
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringThunk12 : FSharpFunc<int, string> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntToStringThunk12(FSharpFunc<int, string> clo5) {
          this.Inner = clo5;
        }

        public override string Invoke(int arg50) {
          return this.Inner.Invoke(arg50);
        }

    }

    /// <summary>
    /// Applies the first int and wraps the remaining int-taking function in IntToStringThunk12.
    /// </summary>
    [Serializable]
    internal sealed class IntPairCurry : FSharpFunc<int, FSharpFunc<int, string>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal IntPairCurry(FSharpFunc<int, FSharpFunc<int, string>> clo4) {
          this.Inner = clo4;
        }

        public override FSharpFunc<int, string> Invoke(int arg40) {
          var clo5 = this.Inner.Invoke(arg40);
          return new IntToStringThunk12(clo5);
        }

    }

    /// <summary>
    /// Applies the string and wraps the two-int remainder in IntPairCurry, so the ints are then
    /// supplied one per layer.
    /// </summary>
    [Serializable]
    internal sealed class StringIntPairCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringIntPairCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> clo3) {
          this.Inner = clo3;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg30) {
          var clo4 = this.Inner.Invoke(arg30);
          return new IntPairCurry(clo4);
        }

    }

    [Serializable]
    internal sealed partial class ThreeArgFormatPartial : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> {
        /// <summary>
        /// Holds a string-string-int-int formatter. Invoke consumes the first string only.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        /// <summary>
        /// Returns Inner's three-argument remainder directly, without wrapping it in
        /// StringIntPairCurry.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg) => Inner.Invoke(arg);
    }
}
