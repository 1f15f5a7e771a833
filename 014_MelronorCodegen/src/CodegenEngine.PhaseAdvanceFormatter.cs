/*
 * Supplies the function objects nested in CodegenEngine that the engine passes wherever F#
 * function values are expected. Most are curried string adapters. Each Invoke feeds one argument
 * to the wrapped function and wraps the partly applied remainder in the next adapter down, until a
 * last adapter returns the finished string. Two classes look up per-work data by IrWork.Id in a
 * height memo and in a map of resolved calls. Two formatters turn a call's effective action policy
 * into a label. Every captured value is set once by a constructor and held by reference, so later
 * changes to a captured dictionary are seen by the lookups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Reflection;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {
    /// <summary>
    /// Wraps a seven-argument curried string function. Applying the first argument calls Inner once
    /// and hands the six-argument remainder to CurryStringLevelOuter, so the later arguments are
    /// taken there rather than in this class.
    /// </summary>
    [Serializable]
    internal sealed class PhaseAdvanceFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
      /// <summary>
      /// The wrapped seven-argument function, set only by the constructor; the attribute hides it
      /// from the debugger's variable windows.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;
      [DebuggerNonUserCode]
      internal PhaseAdvanceFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg10)
      {
        // Inner is invoked at once with the first string, so any work it does on partial
        // application happens on this call, not when the last argument arrives.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> arg20 = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.CodegenEngine.CurryStringLevelOuter(arg20);
      }
    }
    [Serializable]
    internal sealed class WorkHeightLookup : FSharpFunc<Melronor.Ir.IrWork, int>
    {
      /// <summary>
      /// Work Id to height; because the dictionary is shared by reference, entries added after this
      /// object is built are still found by Invoke.
      /// </summary>
      public Dictionary<string, int> heightMemo;
      [DebuggerNonUserCode]
      internal WorkHeightLookup(Dictionary<string, int> heightMemo)
      {
        this.heightMemo = heightMemo;
      }
      public override int Invoke(Melronor.Ir.IrWork w)
      {
        // The Dictionary indexer throws KeyNotFoundException for an Id with no entry, so every
        // work passed in must already be in the memo. For example, a memo of {"w1": 3} gives 3 for
        // a work whose Id is "w1" and throws for "w2".
        return this.heightMemo[w.Id];
      }
    }
    [Serializable]
    internal sealed class WorkHasResolvedCalls2 : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
      /// <summary>
      /// Work Id mapped to its resolved calls, each a call spec, a string and a list of ints.
      /// </summary>
      public FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;
      [DebuggerNonUserCode]
      internal WorkHasResolvedCalls2(FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork)
      {
        this.resolvedCallsByWork = resolvedCallsByWork;
      }
      public override bool Invoke(Melronor.Ir.IrWork w)
      {
        // TailOrNull is null only for the empty F# list, so the result is true when the work has
        // at least one resolved call: an empty list gives false, and a one-element list gives
        // true. An Id missing from the map makes the FSharpMap indexer throw KeyNotFoundException
        // rather than return false.
        return !(this.resolvedCallsByWork[w.Id].TailOrNull == null);
      }
    }
    /// <summary>
    /// Last link of the four-argument chain StringCurryAdapter4, 3, 2, then this class: it passes
    /// the fourth string to Inner and returns the finished result.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionAdapter1 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFunctionAdapter1(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg40)
      {
        return this.Inner.Invoke(arg40);
      }
    }
    [Serializable]
    internal sealed class StringCurryAdapter2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter2(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg30)
      {
        // Applies the third string and wraps the one-argument remainder, so the fourth call lands
        // in StringFunctionAdapter1.
        FSharpFunc<string, string> arg40 = this.Inner.Invoke(arg30);
        return new global::Melronor.Codegen.CodegenEngine.StringFunctionAdapter1(arg40);
      }
    }
    [Serializable]
    internal sealed class StringCurryAdapter3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, string>> arg30 = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.CodegenEngine.StringCurryAdapter2(arg30);
      }
    }
    /// <summary>
    /// Entry point of a four-argument curried string function. Applying a, b, c and d in turn runs
    /// through this class, StringCurryAdapter3, StringCurryAdapter2 and StringFunctionAdapter1.
    /// Each of them calls its Inner exactly once, with its own argument, before wrapping what is
    /// left.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> arg20 = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.CodegenEngine.StringCurryAdapter3(arg20);
      }
    }
    /// <summary>
    /// Labels a call by its effective action policy. The policy default comes from the captured
    /// Work, not from Item1 of the tuple, and Item2 is never read.
    /// </summary>
    [Serializable]
    internal sealed class ActionLabelFormatter : FSharpFunc<Tuple<Melronor.Ir.IrWork, int, Melronor.Ir.IrCallSpec>, string>
    {
      public Melronor.Ir.IrWork Work;
      [DebuggerNonUserCode]
      internal ActionLabelFormatter(Melronor.Ir.IrWork work)
      {
        this.Work = work;
      }
      public override string Invoke(Tuple<Melronor.Ir.IrWork, int, Melronor.Ir.IrCallSpec> tupledArg)
      {
        Melronor.Ir.IrCallSpec item3 = tupledArg.Item3;
        // A call-level ActionOpt wins when it is Some; when it is None, the work's own policy
        // applies. For example, ActionOpt None with a work policy of ActionPulse 250 resolves to
        // that pulse and yields "PULSE:250".
        Melronor.Core.ActionPolicy actionPolicy = Operators.DefaultArg(item3.ActionOpt, this.Work.ActionPolicy);
        if (actionPolicy is Melronor.Core.ActionPolicy.ActionLatch)
          return "LATCH";
        // A pulse whose duration is zero or negative falls through to "NORMAL". So does
        // ActionNormal, whatever its duration, and any other policy not matched above.
        if (actionPolicy is Melronor.Core.ActionPolicy.ActionPulse actionPulse && actionPulse.durationMs > 0)
        {
          int x = actionPulse.durationMs;
          // %d prints the int in decimal, so a durationMs of 40 produces "PULSE:40".
          return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("PULSE:%d")).Invoke(x);
        }
        return "NORMAL";
      }
    }
    /// <summary>
    /// Works like ActionLabelFormatter with two differences. It reports a positive duration on
    /// ActionNormal as "TAIL:n". It returns "LATCH" for every policy that is neither a pulse nor
    /// normal, instead of testing for latch explicitly.
    /// </summary>
    [Serializable]
    internal sealed class ActionTailLabelFormatter : FSharpFunc<Tuple<Melronor.Ir.IrWork, int, Melronor.Ir.IrCallSpec>, string>
    {
      public Melronor.Ir.IrWork Work;
      [DebuggerNonUserCode]
      internal ActionTailLabelFormatter(Melronor.Ir.IrWork work)
      {
        this.Work = work;
      }
      public override string Invoke(Tuple<Melronor.Ir.IrWork, int, Melronor.Ir.IrCallSpec> tupledArg)
      {
        Melronor.Ir.IrCallSpec item3 = tupledArg.Item3;
        // Same resolution as in ActionLabelFormatter: the call's ActionOpt when present, otherwise
        // the captured work's policy.
        Melronor.Core.ActionPolicy actionPolicy = Operators.DefaultArg(item3.ActionOpt, this.Work.ActionPolicy);
        if (actionPolicy is Melronor.Core.ActionPolicy.ActionPulse actionPulse)
        {
          if (actionPulse.durationMs > 0)
          {
            int x2 = actionPulse.durationMs;
            return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("PULSE:%d")).Invoke(x2);
          }
          // A pulse with a non-positive duration gives "NORMAL" here as well, never "LATCH".
          return "NORMAL";
        }
        if (actionPolicy is Melronor.Core.ActionPolicy.ActionNormal actionNormal)
        {
          FSharpOption<int> durationMsOpt = actionNormal.durationMsOpt;
          // A null option is None. None, Some 0 and negative values all give "NORMAL", while Some
          // 120 gives "TAIL:120".
          if (durationMsOpt != null && durationMsOpt.Value > 0)
          {
            int x = durationMsOpt.Value;
            return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("TAIL:%d")).Invoke(x);
          }
          return "NORMAL";
        }
        // Reached by any resolved policy that is neither ActionPulse nor ActionNormal.
        return "LATCH";
      }
    }
    /// <summary>
    /// Final link of the two-argument chain that starts at StringCurryAdapter5; it forwards the
    /// second string and returns Inner's result.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionAdapter2 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFunctionAdapter2(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-argument curried string function: the first string goes to Inner, and the remainder is
    /// wrapped in StringFunctionAdapter2.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter5 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter5(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.CodegenEngine.StringFunctionAdapter2(arg20);
      }
    }
    /// <summary>
    /// Last link of the five-argument chain that starts at StringCurryAdapter9; the fifth string is
    /// passed to Inner and its result is the final output.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionAdapter3 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFunctionAdapter3(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg50)
      {
        return this.Inner.Invoke(arg50);
      }
    }
    /// <summary>
    /// Fourth link of that chain: it applies the fourth string and leaves one argument for
    /// StringFunctionAdapter3.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter6 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter6(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg40)
      {
        FSharpFunc<string, string> arg50 = this.Inner.Invoke(arg40);
        return new global::Melronor.Codegen.CodegenEngine.StringFunctionAdapter3(arg50);
      }
    }
    /// <summary>
    /// Third link: it applies the third string and wraps the two-argument remainder in
    /// StringCurryAdapter6.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter7 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter7(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30)
      {
        FSharpFunc<string, FSharpFunc<string, string>> arg40 = this.Inner.Invoke(arg30);
        return new global::Melronor.Codegen.CodegenEngine.StringCurryAdapter6(arg40);
      }
    }
    /// <summary>
    /// Second link: it receives the function left after the first argument and passes the
    /// three-argument remainder on to StringCurryAdapter7.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter8 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter8(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> arg30 = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.CodegenEngine.StringCurryAdapter7(arg30);
      }
    }
    /// <summary>
    /// Entry point of a five-argument curried string function. Applying all five strings goes
    /// through this class, StringCurryAdapter8, 7, 6 and StringFunctionAdapter3, one Inner call per
    /// argument.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter9 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter9(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> arg20 = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.CodegenEngine.StringCurryAdapter8(arg20);
      }
    }
    /// <summary>
    /// Last link of the chain that starts at StringCurryAdapter12; it forwards the fifth string to
    /// Inner and returns the finished string.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionAdapter4 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFunctionAdapter4(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg50)
      {
        return this.Inner.Invoke(arg50);
      }
    }
    /// <summary>
    /// Despite its name, this takes one string and returns a function. It is the fourth link of the
    /// StringCurryAdapter12 chain and wraps what is left in StringFunctionAdapter4.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionAdapter5 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal StringFunctionAdapter5(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg40)
      {
        FSharpFunc<string, string> arg50 = this.Inner.Invoke(arg40);
        return new global::Melronor.Codegen.CodegenEngine.StringFunctionAdapter4(arg50);
      }
    }
    /// <summary>
    /// Third link of the StringCurryAdapter12 chain: it applies the third string and wraps the
    /// two-argument remainder in StringFunctionAdapter5.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter10 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter10(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30)
      {
        FSharpFunc<string, FSharpFunc<string, string>> arg40 = this.Inner.Invoke(arg30);
        return new global::Melronor.Codegen.CodegenEngine.StringFunctionAdapter5(arg40);
      }
    }
    /// <summary>
    /// Second link of the StringCurryAdapter12 chain: it passes the three-argument remainder on to
    /// StringCurryAdapter10.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter11 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter11(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> arg30 = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.CodegenEngine.StringCurryAdapter10(arg30);
      }
    }
    /// <summary>
    /// Entry point of a second five-argument curried string function. The arguments go through this
    /// class, StringCurryAdapter11, StringCurryAdapter10, StringFunctionAdapter5 and
    /// StringFunctionAdapter4, each calling its Inner once before wrapping the remainder.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter12 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;
      [DebuggerNonUserCode]
      internal StringCurryAdapter12(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> arg20 = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.CodegenEngine.StringCurryAdapter11(arg20);
      }
    }
    /// <summary>
    /// Single-argument pass-through: it returns Inner's result for the string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionAdapter6 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFunctionAdapter6(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }
    [Serializable]
    internal sealed partial class StringCurryAdapter13 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      /// <summary>
      /// Unlike the other curry adapters, this returns Inner's one-argument function as is, without
      /// wrapping it in a further adapter, so the caller receives Inner's own function object.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg) => Inner.Invoke(arg);
    }
  }
}
