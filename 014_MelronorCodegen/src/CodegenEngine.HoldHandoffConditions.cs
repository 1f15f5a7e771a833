/*
 * Builds the text of a per-peer boolean condition for generated control code, and supplies
 * adapters that apply curried F# functions one argument at a time. HoldHandoffConditionBuilder
 * captures a project IR and a candidate work item. It is then invoked once per peer and returns a
 * parenthesised expression over that peer's W_ variables. The expression's last term is either
 * TRUE or a latch clause, chosen by PassiveSystemResources.allowsHoldHandoff. Each adapter class
 * holds a curried function, applies the argument it receives, and wraps the partial result in the
 * next adapter of its chain. This keeps arguments reaching printf-style formats in left-to-right
 * order.
 */
using System;
using System.Diagnostics;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {
    /// <summary>
    /// StringFuncWrapper3 is the final stage of the string -&gt; string -&gt; string chain started
    /// by StringCurryStep. It holds the function left after the first string was applied and passes
    /// the second string to it.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper3 : FSharpFunc<string, string>
    {
      /// <summary>
      /// Holds the partial function returned by StringCurryStep. It is set once in the constructor,
      /// read on every Invoke, and hidden from debugger variable views by the attribute above.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string>/*string -> string*/ CapturedSecond;

      /// <summary>
      /// Only stores the captured function. DebuggerNonUserCode lets the debugger step over it.
      /// </summary>
      [DebuggerNonUserCode]
      internal StringFuncWrapper3(FSharpFunc<string, string>/*string -> string*/ capturedSecond) : base()
      {
        this.CapturedSecond = capturedSecond;
      }

      /// <summary>
      /// Returns whatever the captured function produces for value, which is the fully applied
      /// result. Value is passed on without any check.
      /// </summary>
      public override string Invoke(string value)
      {
        return CapturedSecond.Invoke(value);
      }
    }

    /// <summary>
    /// StringCurryStep is the entry stage for a string -&gt; string -&gt; string function. It
    /// applies the first string and wraps the returned one-argument function in StringFuncWrapper3,
    /// so two successive Invoke calls yield the final string.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryStep : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ CapturedFirst;

      [DebuggerNonUserCode]
      internal StringCurryStep(FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ capturedFirst) : base()
      {
        this.CapturedFirst = capturedFirst;
      }

      public override FSharpFunc<string, string>/*string -> string*/ Invoke(string value)
      {
        // The first argument is applied here, before the wrapper exists, so the first string
        // supplied reaches the first parameter of the captured function.
        FSharpFunc<string, string>/*string -> string*/ next = CapturedFirst.Invoke(value);

        return new CodegenEngine.StringFuncWrapper3(next);
      }
    }

    /// <summary>
    /// StringFuncForwarder3 is the last stage of the int -&gt; string -&gt; string chain built by
    /// IntCurryStep. It forwards the string to the function that already holds the int.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder3 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string>/*string -> string*/ CapturedSecond;

      [DebuggerNonUserCode]
      internal StringFuncForwarder3(FSharpFunc<string, string>/*string -> string*/ capturedSecond) : base()
      {
        this.CapturedSecond = capturedSecond;
      }

      public override string Invoke(string value)
      {
        return CapturedSecond.Invoke(value);
      }
    }

    /// <summary>
    /// IntCurryStep takes the int argument first, calls the captured function with it, and returns
    /// the remaining string -&gt; string function wrapped in StringFuncForwarder3.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryStep : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ CapturedFirst;

      [DebuggerNonUserCode]
      internal IntCurryStep(FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ capturedFirst) : base()
      {
        this.CapturedFirst = capturedFirst;
      }

      public override FSharpFunc<string, string>/*string -> string*/ Invoke(int value)
      {
        FSharpFunc<string, string>/*string -> string*/ next = CapturedFirst.Invoke(value);

        return new CodegenEngine.StringFuncForwarder3(next);
      }
    }

    /// <summary>
    /// StringFuncThunk is the final string stage paired with IntCurryPrefix. It forwards its
    /// argument exactly as StringFuncForwarder3 does.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncThunk : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string>/*string -> string*/ CapturedSecond;

      [DebuggerNonUserCode]
      internal StringFuncThunk(FSharpFunc<string, string>/*string -> string*/ capturedSecond) : base()
      {
        this.CapturedSecond = capturedSecond;
      }

      public override string Invoke(string value)
      {
        return CapturedSecond.Invoke(value);
      }
    }

    /// <summary>
    /// IntCurryPrefix is an int -&gt; string -&gt; string adapter whose second stage is
    /// StringFuncThunk. For a captured function f, Invoke(3) followed by Invoke("x") on the result
    /// evaluates f 3 "x".
    /// </summary>
    [Serializable]
    internal sealed class IntCurryPrefix : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ CapturedFirst;

      [DebuggerNonUserCode]
      internal IntCurryPrefix(FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ capturedFirst) : base()
      {
        this.CapturedFirst = capturedFirst;
      }

      public override FSharpFunc<string, string>/*string -> string*/ Invoke(int value)
      {
        FSharpFunc<string, string>/*string -> string*/ next = CapturedFirst.Invoke(value);

        return new CodegenEngine.StringFuncThunk(next);
      }
    }

    /// <summary>
    /// StringFuncRelay4 is the string stage returned by IntCurryStepRelay. It passes the last
    /// argument through to the partially applied function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncRelay4 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string>/*string -> string*/ CapturedSecond;

      [DebuggerNonUserCode]
      internal StringFuncRelay4(FSharpFunc<string, string>/*string -> string*/ capturedSecond) : base()
      {
        this.CapturedSecond = capturedSecond;
      }

      public override string Invoke(string value)
      {
        return CapturedSecond.Invoke(value);
      }
    }

    /// <summary>
    /// IntCurryStepRelay is another int -&gt; string -&gt; string adapter. It differs from
    /// IntCurryStep and IntCurryPrefix only in the wrapper type it returns.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryStepRelay : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ CapturedFirst;

      [DebuggerNonUserCode]
      internal IntCurryStepRelay(FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ capturedFirst) : base()
      {
        this.CapturedFirst = capturedFirst;
      }

      public override FSharpFunc<string, string>/*string -> string*/ Invoke(int value)
      {
        FSharpFunc<string, string>/*string -> string*/ next = CapturedFirst.Invoke(value);

        return new CodegenEngine.StringFuncRelay4(next);
      }
    }

    /// <summary>
    /// StringFuncFourArg is the fourth and last stage of the chain begun by StringIntIntCurry. It
    /// applies the trailing string to the function that already holds one string and two ints.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncFourArg : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string>/*string -> string*/ CapturedFourth;

      [DebuggerNonUserCode]
      internal StringFuncFourArg(FSharpFunc<string, string>/*string -> string*/ capturedFourth) : base()
      {
        this.CapturedFourth = capturedFourth;
      }

      public override string Invoke(string value)
      {
        return CapturedFourth.Invoke(value);
      }
    }

    /// <summary>
    /// IntCurryThreeArg is the third stage of the string -&gt; int -&gt; int -&gt; string chain. It
    /// applies the second int and wraps the remainder in StringFuncFourArg.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryThreeArg : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ CapturedThird;

      [DebuggerNonUserCode]
      internal IntCurryThreeArg(FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ capturedThird) : base()
      {
        this.CapturedThird = capturedThird;
      }

      public override FSharpFunc<string, string>/*string -> string*/ Invoke(int value)
      {
        FSharpFunc<string, string>/*string -> string*/ next = CapturedThird.Invoke(value);

        return new CodegenEngine.StringFuncFourArg(next);
      }
    }

    /// <summary>
    /// IntIntCurryStep is the second stage of that chain. It applies the first int and wraps the
    /// resulting int -&gt; string -&gt; string function in IntCurryThreeArg.
    /// </summary>
    [Serializable]
    internal sealed class IntIntCurryStep : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>/*int -> int -> string -> string*/ CapturedSecond;

      [DebuggerNonUserCode]
      internal IntIntCurryStep(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>/*int -> int -> string -> string*/ capturedSecond) : base()
      {
        this.CapturedSecond = capturedSecond;
      }

      public override FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ Invoke(int value)
      {
        FSharpFunc<int, FSharpFunc<string, string>>/*int -> string -> string*/ next = CapturedSecond.Invoke(value);

        return new CodegenEngine.IntCurryThreeArg(next);
      }
    }

    /// <summary>
    /// StringIntIntCurry is the entry stage for a string -&gt; int -&gt; int -&gt; string -&gt;
    /// string function. Each Invoke applies one argument and returns the next adapter. Applying
    /// "a", 1, 2, "b" in that order evaluates the captured function as f "a" 1 2 "b".
    /// </summary>
    [Serializable]
    internal sealed class StringIntIntCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>/*string -> int -> int -> string -> string*/ CapturedFirst;

      [DebuggerNonUserCode]
      internal StringIntIntCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>/*string -> int -> int -> string -> string*/ capturedFirst) : base()
      {
        this.CapturedFirst = capturedFirst;
      }

      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>/*int -> int -> string -> string*/ Invoke(string value)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>/*int -> int -> string -> string*/ next = CapturedFirst.Invoke(value);

        return new CodegenEngine.IntIntCurryStep(next);
      }
    }

    /// <summary>
    /// StringFuncSecondArg is the second stage of StringCurryPair. In HoldHandoffConditionBuilder
    /// it receives the second peer id for the latch clause.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncSecondArg : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string>/*string -> string*/ CapturedSecond;

      [DebuggerNonUserCode]
      internal StringFuncSecondArg(FSharpFunc<string, string>/*string -> string*/ capturedSecond) : base()
      {
        this.CapturedSecond = capturedSecond;
      }

      public override string Invoke(string value)
      {
        return CapturedSecond.Invoke(value);
      }
    }

    /// <summary>
    /// StringCurryPair is a two-string entry adapter. HoldHandoffConditionBuilder wraps the
    /// two-placeholder latch format in it so InvokeFast can feed a value into each %s in turn.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryPair : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ CapturedFirst;

      [DebuggerNonUserCode]
      internal StringCurryPair(FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ capturedFirst) : base()
      {
        this.CapturedFirst = capturedFirst;
      }

      public override FSharpFunc<string, string>/*string -> string*/ Invoke(string value)
      {
        FSharpFunc<string, string>/*string -> string*/ next = CapturedFirst.Invoke(value);

        return new CodegenEngine.StringFuncSecondArg(next);
      }
    }

    /// <summary>
    /// StringFuncFourthArg is the last stage of the four-string chain. In
    /// HoldHandoffConditionBuilder its argument is the handoff clause, which fills the final %s of
    /// the peer condition.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncFourthArg : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string>/*string -> string*/ CapturedFourth;

      [DebuggerNonUserCode]
      internal StringFuncFourthArg(FSharpFunc<string, string>/*string -> string*/ capturedFourth) : base()
      {
        this.CapturedFourth = capturedFourth;
      }

      public override string Invoke(string value)
      {
        return CapturedFourth.Invoke(value);
      }
    }

    /// <summary>
    /// StringCurryThreeArg is the third stage of the four-string chain. It applies the third string
    /// and wraps the remaining one-argument function in StringFuncFourthArg.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryThreeArg : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ CapturedThird;

      [DebuggerNonUserCode]
      internal StringCurryThreeArg(FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ capturedThird) : base()
      {
        this.CapturedThird = capturedThird;
      }

      public override FSharpFunc<string, string>/*string -> string*/ Invoke(string value)
      {
        FSharpFunc<string, string>/*string -> string*/ next = CapturedThird.Invoke(value);

        return new CodegenEngine.StringFuncFourthArg(next);
      }
    }

    /// <summary>
    /// StringCurryTwoStep is the second stage of the four-string chain. It applies the second
    /// string and wraps the remaining three-argument function in StringCurryThreeArg.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryTwoStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>/*string -> string -> string -> string*/ CapturedSecond;

      [DebuggerNonUserCode]
      internal StringCurryTwoStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>/*string -> string -> string -> string*/ capturedSecond) : base()
      {
        this.CapturedSecond = capturedSecond;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ next = CapturedSecond.Invoke(value);

        return new CodegenEngine.StringCurryThreeArg(next);
      }
    }

    /// <summary>
    /// StringCurryFourStep is the entry adapter for a four-string format. Four strings applied
    /// through StringCurryFourStep, StringCurryTwoStep, StringCurryThreeArg and StringFuncFourthArg
    /// fill the placeholders left to right.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryFourStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>/*string -> string -> string -> string -> string*/ CapturedFirst;

      [DebuggerNonUserCode]
      internal StringCurryFourStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>/*string -> string -> string -> string -> string*/ capturedFirst) : base()
      {
        this.CapturedFirst = capturedFirst;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>/*string -> string -> string -> string*/ Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>/*string -> string -> string -> string*/ next = CapturedFirst.Invoke(value);

        return new CodegenEngine.StringCurryTwoStep(next);
      }
    }

    /// <summary>
    /// HoldHandoffConditionBuilder maps a peer work item to one condition string, with the project
    /// IR and candidate fixed at construction. Repeated calls with different peers reuse the same
    /// candidate, so one instance serves a whole list of peers for that candidate.
    /// </summary>
    [Serializable]
    internal sealed class HoldHandoffConditionBuilder : FSharpFunc<IrWork, string>
    {
      /// <summary>
      /// Only Invoke reads this field, when it passes the IR to allowsHoldHandoff for the candidate
      /// and peer pair.
      /// </summary>
      public ControlProjectIr ir;

      /// <summary>
      /// The candidate's Id is paired with each peer's Id in the allowsHoldHandoff check. The
      /// candidate never appears in the generated text itself.
      /// </summary>
      public IrWork candidate;

      [DebuggerNonUserCode]
      internal HoldHandoffConditionBuilder(ControlProjectIr ir, IrWork candidate) : base()
      {
        this.ir = ir;
        this.candidate = candidate;
      }

      public override string Invoke(IrWork peer)
      {
        // Only the result of safeStId is placed into the generated variable names. The
        // allowsHoldHandoff check below uses the raw candidate.Id and peer.Id instead.
        string peerId = CodegenEngine.safeStId(peer.Id);

        string handoffClause;

        // If a hold handoff from this candidate to this peer is allowed, the clause is the literal
        // TRUE, so the last AND term never blocks. Otherwise both the peer's latch memory and its
        // output intent must be false.
        if (PassiveSystemResources.allowsHoldHandoff(ir, candidate.Id, peer.Id))
        {
          handoffClause = "TRUE";
        }
        else
        {
          // Both %s placeholders take the same peer id. If safeStId returns P1, the clause becomes
          // (NOT W_P1_LATCH_MEM AND NOT W_P1_OUTPUT_INTENT).
          FSharpFunc<string, FSharpFunc<string, string>> latchFormat = PrintfModule.PrintFormatToStringThen < FSharpFunc<string, FSharpFunc<string, string>>> (new PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::System.String,global::Microsoft.FSharp.Core.FSharpFunc<global::System.String,global::System.String>>,global::Microsoft.FSharp.Core.Unit,global::System.String,global::System.String,global::System.Tuple<global::System.String,global::System.String>>("(NOT W_%s_LATCH_MEM AND NOT W_%s_OUTPUT_INTENT)"));

          // InvokeFast applies peerId twice, once through StringCurryPair and once through
          // StringFuncSecondArg. Because both values are identical, their order cannot change this
          // clause.
          handoffClause = FSharpFunc<string, string>.InvokeFast<string>(new CodegenEngine.StringCurryPair(latchFormat), peerId, peerId);
        }

        string handoff = handoffClause;

        // The first three placeholders take the peer id and the fourth takes the handoff clause.
        // Reordering the arguments at the call below would put clause text inside variable names.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> conditionFormat = PrintfModule.PrintFormatToStringThen < FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> (new PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::System.String,global::Microsoft.FSharp.Core.FSharpFunc<global::System.String,global::Microsoft.FSharp.Core.FSharpFunc<global::System.String,global::Microsoft.FSharp.Core.FSharpFunc<global::System.String,global::System.String>>>>,global::Microsoft.FSharp.Core.Unit,global::System.String,global::System.String,global::System.Tuple<global::System.String,global::System.String,global::System.String,global::System.String>>("(W_%s_PHASE_SNAP <> 1 AND NOT W_%s_TAIL_SNAP AND NOT W_%s_ADMISSION_RESERVED AND %s)"));

        // For peerId P1 with handoff refused, the result is (W_P1_PHASE_SNAP <> 1 AND NOT
        // W_P1_TAIL_SNAP AND NOT W_P1_ADMISSION_RESERVED AND (NOT W_P1_LATCH_MEM AND NOT
        // W_P1_OUTPUT_INTENT)). With handoff allowed, it ends in AND TRUE) instead.
        return FSharpFunc<string, string>.InvokeFast<string, string, string>(new CodegenEngine.StringCurryFourStep(conditionFormat), peerId, peerId, peerId, handoff);
      }
    }

    /// <summary>
    /// StringFuncFifthArg is the fifth and last stage of the five-string chain started by
    /// StringCurryFiveArg. It forwards the final string to the partially applied function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncFifthArg : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string>/*string -> string*/ CapturedFifth;

      [DebuggerNonUserCode]
      internal StringFuncFifthArg(FSharpFunc<string, string>/*string -> string*/ capturedFifth) : base()
      {
        this.CapturedFifth = capturedFifth;
      }

      public override string Invoke(string value)
      {
        return CapturedFifth.Invoke(value);
      }
    }

    /// <summary>
    /// StringCurryFourArg is the fourth stage of the five-string chain. It applies the fourth
    /// string and wraps the remainder in StringFuncFifthArg.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryFourArg : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ CapturedFourth;

      [DebuggerNonUserCode]
      internal StringCurryFourArg(FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ capturedFourth) : base()
      {
        this.CapturedFourth = capturedFourth;
      }

      public override FSharpFunc<string, string>/*string -> string*/ Invoke(string value)
      {
        FSharpFunc<string, string>/*string -> string*/ next = CapturedFourth.Invoke(value);

        return new CodegenEngine.StringFuncFifthArg(next);
      }
    }

    /// <summary>
    /// StringCurryThreeStep is the third stage of the five-string chain. It applies the third
    /// string and returns the remaining two-argument function wrapped in StringCurryFourArg.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryThreeStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>/*string -> string -> string -> string*/ CapturedThird;

      [DebuggerNonUserCode]
      internal StringCurryThreeStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>/*string -> string -> string -> string*/ capturedThird) : base()
      {
        this.CapturedThird = capturedThird;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, string>>/*string -> string -> string*/ next = CapturedThird.Invoke(value);

        return new CodegenEngine.StringCurryFourArg(next);
      }
    }

    /// <summary>
    /// StringCurryTwoArg is the second stage of the five-string chain. It applies the second string
    /// and returns the remaining three-argument function wrapped in StringCurryThreeStep.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryTwoArg : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>/*string -> string -> string -> string -> string*/ CapturedSecond;

      [DebuggerNonUserCode]
      internal StringCurryTwoArg(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>/*string -> string -> string -> string -> string*/ capturedSecond) : base()
      {
        this.CapturedSecond = capturedSecond;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>/*string -> string -> string -> string*/ Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>/*string -> string -> string -> string*/ next = CapturedSecond.Invoke(value);

        return new CodegenEngine.StringCurryThreeStep(next);
      }
    }

    /// <summary>
    /// StringCurryFiveArg is the entry adapter for a five-string function. Five successive Invoke
    /// calls, each returning the next stage, evaluate f a b c d e with the arguments kept in the
    /// order supplied.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryFiveArg : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>/*string -> string -> string -> string -> string -> string*/ CapturedFirst;

      [DebuggerNonUserCode]
      internal StringCurryFiveArg(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>/*string -> string -> string -> string -> string -> string*/ capturedFirst) : base()
      {
        this.CapturedFirst = capturedFirst;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>/*string -> string -> string -> string -> string*/ Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>/*string -> string -> string -> string -> string*/ next = CapturedFirst.Invoke(value);

        return new CodegenEngine.StringCurryTwoArg(next);
      }
    }

    [Serializable]
    internal sealed partial class MutexPeerMapper : FSharpFunc<string, string>
    {
      /// <summary>
      /// The constructor takes no arguments and sets no fields.
      /// </summary>
      [DebuggerNonUserCode]
      internal MutexPeerMapper() : base()
      {
      }
    }
  }
}
