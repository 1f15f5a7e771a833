/*
 * Adapts curried F# functions that take strings and ints and end in a string so that each argument
 * is passed through its own wrapper object. Each Bind class applies its wrapped function to the
 * first argument as soon as it is invoked, then wraps the partly applied result in a matching
 * forwarding class. The forwarding class passes the next argument on unchanged. Calling a bound
 * chain one argument at a time therefore gives the same string as calling the wrapped function
 * directly. CallIdTupleSelector is separate: it is a stateless function that pairs a call record
 * with the CallId read from its call spec.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

#pragma warning disable 1591
namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Wraps a five-argument curried function (string, int, int, int, string) and adapts only its
    /// first string argument; the remaining int, int, int and string stages are handed to
    /// IntIntIntToStringComposer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindLeadingString : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>
    {
      /// <summary>
      /// The curried function being adapted. It is public and is not checked for null, so a null
      /// value only fails later, with a NullReferenceException on the first Invoke.
      /// DebuggerBrowsable Never hides it from debugger variable views.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner;

      /// <summary>
      /// DebuggerNonUserCode lets debuggers step over this constructor, which only stores the
      /// function it is given.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindLeadingString(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg10)
      {
        // Applies the first string right away, so any work the wrapped function does on its first
        // argument happens here, when the call is partly applied, and not when the final string is
        // requested.
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> applied = Inner.Invoke(arg10);
        // A new composer is built on every call, so partial applications made with different
        // leading strings never share state.
        return new IntIntIntToStringComposer(applied);
      }
    }

    /// <summary>
    /// Forwards one string to the partly applied function held in Target10. Together with
    /// BindStringFuncPair, it completes a two-string call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFunc2 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target10;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFunc2(FSharpFunc<string, string> target10)
      {
        this.Target10 = target10;
      }
      /// <summary>
      /// Pure delegation: whatever Target10 returns or throws for arg20 reaches the caller
      /// unchanged.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return Target10.Invoke(arg20);
      }
    }

    /// <summary>
    /// Splits a two-string curried function into two steps. For example, if Inner is fun a b -&gt;
    /// a + b, then Invoke("x") returns a ForwardStringFunc2, and invoking that with "y" yields
    /// "xy", exactly as Inner.Invoke("x").Invoke("y") would.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPair : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPair(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// The first argument is bound here. The returned wrapper keeps only the partly applied
      /// function, not arg10 itself.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFunc2(applied);
      }
    }

    /// <summary>
    /// Same forwarding behaviour as ForwardStringFunc2, kept as a separate type so it pairs with
    /// BindStringFuncPairCopy.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncCopy : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target11;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncCopy(FSharpFunc<string, string> target11)
      {
        this.Target11 = target11;
      }
      /// <summary>
      /// Passes arg20 straight to Target11. Nothing is cached, so calling this wrapper twice calls
      /// the target twice.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return Target11.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-step binder for a string-to-string-to-string function; its second stage is a
    /// ForwardStringFuncCopy.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPairCopy : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPairCopy(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFuncCopy(applied);
      }
    }

    /// <summary>
    /// Forwarding stage paired with BindStringFuncPairAgain; behaves identically to the other
    /// string forwarders.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncAgain : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target12;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncAgain(FSharpFunc<string, string> target12)
      {
        this.Target12 = target12;
      }
      public override string Invoke(string arg20)
      {
        return Target12.Invoke(arg20);
      }
    }

    /// <summary>
    /// Binder whose partly applied result is wrapped in ForwardStringFuncAgain; the string produced
    /// at the end equals Inner applied to both arguments in order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPairAgain : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPairAgain(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFuncAgain(applied);
      }
    }

    /// <summary>
    /// Forwards an int argument to a function that returns a string. It is the last stage of the
    /// string-then-int chain built by BindStringToIntFunc.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardIntToString : FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Target13;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardIntToString(FSharpFunc<int, string> target13)
      {
        this.Target13 = target13;
      }
      /// <summary>
      /// The int is passed through as is, with no range check. Negative values and zero reach
      /// Target13 untouched.
      /// </summary>
      public override string Invoke(int arg20)
      {
        return Target13.Invoke(arg20);
      }
    }

    /// <summary>
    /// Adapts a function that takes a string and then an int. For example, with Inner = fun s n
    /// -&gt; s + string n, Invoke("v").Invoke(3) yields "v3".
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringToIntFunc : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringToIntFunc(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Binding the string first means one partial application can be reused for many int values
      /// without evaluating the string stage again.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        FSharpFunc<int, string> applied = Inner.Invoke(arg10);
        return new ForwardIntToString(applied);
      }
    }

    /// <summary>
    /// Forwarding stage for BindStringFuncPairThird.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncThird2 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target14;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncThird2(FSharpFunc<string, string> target14)
      {
        this.Target14 = target14;
      }
      public override string Invoke(string arg20)
      {
        return Target14.Invoke(arg20);
      }
    }

    /// <summary>
    /// Another two-string binder; it differs from the others only in which forwarding type it
    /// returns.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPairThird : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPairThird(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFuncThird2(applied);
      }
    }

    /// <summary>
    /// Forwarding stage for BindStringFuncPairFourth; it delegates to Target15.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncFourth2 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target15;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncFourth2(FSharpFunc<string, string> target15)
      {
        this.Target15 = target15;
      }
      public override string Invoke(string arg20)
      {
        return Target15.Invoke(arg20);
      }
    }

    /// <summary>
    /// Binds the first of two strings and returns ForwardStringFuncFourth2 for the second.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPairFourth : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPairFourth(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFuncFourth2(applied);
      }
    }

    /// <summary>
    /// Forwarding stage for BindStringFuncPairFifth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncFifth2 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target16;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncFifth2(FSharpFunc<string, string> target16)
      {
        this.Target16 = target16;
      }
      public override string Invoke(string arg20)
      {
        return Target16.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string binder ending in ForwardStringFuncFifth2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPairFifth : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPairFifth(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFuncFifth2(applied);
      }
    }

    /// <summary>
    /// Forwarding stage for BindStringFuncPairSixth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncSixth2 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target17;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncSixth2(FSharpFunc<string, string> target17)
      {
        this.Target17 = target17;
      }
      public override string Invoke(string arg20)
      {
        return Target17.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string binder ending in ForwardStringFuncSixth2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPairSixth : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPairSixth(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFuncSixth2(applied);
      }
    }

    /// <summary>
    /// Final stage of the three-argument string, int, string chain: it forwards the last string to
    /// Source.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncSeventh2 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Source;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncSeventh2(FSharpFunc<string, string> source)
      {
        this.Source = source;
      }
      public override string Invoke(string arg30)
      {
        return Source.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the string, int, string chain. It binds the int and hands the remaining
    /// string stage to ForwardStringFuncSeventh2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindIntToStringFunc : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Target18;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindIntToStringFunc(FSharpFunc<int, FSharpFunc<string, string>> target18)
      {
        this.Target18 = target18;
      }
      /// <summary>
      /// The int is applied at once, so Target18 runs its int stage now, even if the final string
      /// is never supplied.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(int arg20)
      {
        FSharpFunc<string, string> applied = Target18.Invoke(arg20);
        return new ForwardStringFuncSeventh2(applied);
      }
    }

    /// <summary>
    /// Entry point of a three-argument chain. For example, with Inner = fun a n b -&gt; a + string
    /// n + b, Invoke("p").Invoke(2).Invoke("q") gives "p2q". Each step adds one more wrapper: this
    /// class, then BindIntToStringFunc, then ForwardStringFuncSeventh2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringToIntStringFunc : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringToIntStringFunc(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Only the leading string is consumed here; the int and the trailing string are handled by
      /// the wrappers this call returns.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<int, FSharpFunc<string, string>> applied = Inner.Invoke(arg10);
        return new BindIntToStringFunc(applied);
      }
    }

    /// <summary>
    /// Final forwarding stage of the second string, int, string chain, reached through
    /// BindIntToStringFuncAlt.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncEighth2 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Source;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncEighth2(FSharpFunc<string, string> source)
      {
        this.Source = source;
      }
      public override string Invoke(string arg30)
      {
        return Source.Invoke(arg30);
      }
    }

    /// <summary>
    /// Binds the int in the second string, int, string chain and returns ForwardStringFuncEighth2
    /// for the trailing string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindIntToStringFuncAlt : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Target19;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindIntToStringFuncAlt(FSharpFunc<int, FSharpFunc<string, string>> target19)
      {
        this.Target19 = target19;
      }
      public override FSharpFunc<string, string> Invoke(int arg20)
      {
        FSharpFunc<string, string> applied = Target19.Invoke(arg20);
        return new ForwardStringFuncEighth2(applied);
      }
    }

    /// <summary>
    /// Builds the same three-stage shape as BindStringToIntStringFunc but uses the Alt and Eighth
    /// wrapper types, so its result string equals Inner applied to all three arguments.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringToIntStringFuncAlt : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringToIntStringFuncAlt(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<int, FSharpFunc<string, string>> applied = Inner.Invoke(arg10);
        return new BindIntToStringFuncAlt(applied);
      }
    }

    /// <summary>
    /// Forwarding stage for BindStringFuncPairNinth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncNinth : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target20;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncNinth(FSharpFunc<string, string> target20)
      {
        this.Target20 = target20;
      }
      public override string Invoke(string arg20)
      {
        return Target20.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string binder ending in ForwardStringFuncNinth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPairNinth : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPairNinth(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFuncNinth(applied);
      }
    }

    /// <summary>
    /// Forwarding stage for BindStringFuncPairTenth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncTenth : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target21;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncTenth(FSharpFunc<string, string> target21)
      {
        this.Target21 = target21;
      }
      public override string Invoke(string arg20)
      {
        return Target21.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string binder ending in ForwardStringFuncTenth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPairTenth : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPairTenth(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFuncTenth(applied);
      }
    }

    /// <summary>
    /// Forwarding stage for BindStringFuncPairEleventh.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardStringFuncEleventh : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target22;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardStringFuncEleventh(FSharpFunc<string, string> target22)
      {
        this.Target22 = target22;
      }
      public override string Invoke(string arg20)
      {
        return Target22.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string binder ending in ForwardStringFuncEleventh; like the others, it builds a new
    /// wrapper for every first argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BindStringFuncPairEleventh : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BindStringFuncPairEleventh(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = Inner.Invoke(arg10);
        return new ForwardStringFuncEleventh(applied);
      }
    }

    /// <summary>
    /// Maps a call record to a pair whose first item is the CallId of the record's call spec and
    /// whose second item is the record itself. The record tuple holds eight values, with the eighth
    /// string nested in the Rest tuple.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallIdTupleSelector : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, Tuple<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CallIdTupleSelector()
      {
      }
      /// <summary>
      /// Nothing is filtered or changed: each input yields exactly one pair, and two records with
      /// the same CallId both keep that same key.
      /// </summary>
      public override Tuple<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tup)
      {
        // Item2 is the IrCallSpec. A null call spec causes a NullReferenceException on the next
        // line.
        IrCallSpec callSpec = tup.Item2;
        // The second item is the same tuple reference that was passed in, so callers get the key
        // next to the untouched record.
        return new Tuple<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>(callSpec.CallId, tup);
      }

      /// <summary>
      /// The selector holds no fields, so one shared instance is enough and no per-call allocation
      /// is needed.
      /// </summary>
      internal static readonly CallIdTupleSelector Instance = new CallIdTupleSelector();
    }

    /// <summary>
    /// Int-to-string forwarder with the same behaviour as ForwardIntToString, delegating to
    /// Target23.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardIntToStringAlt : FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Target23;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardIntToStringAlt(FSharpFunc<int, string> target23)
      {
        this.Target23 = target23;
      }
      /// <summary>
      /// Returns Target23's result for arg20 unchanged, and throws NullReferenceException if
      /// Target23 was stored as null.
      /// </summary>
      public override string Invoke(int arg20)
      {
        return Target23.Invoke(arg20);
      }
    }
  }
}
#pragma warning restore 1591
