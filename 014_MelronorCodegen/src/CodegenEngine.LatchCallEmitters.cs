/*
 * Builds per-call predicates over (work, call index, call spec) tuples. Each predicate works out
 * the call's action policy by taking the spec's own ActionOpt if set and the captured work's
 * policy otherwise, then either yields a condition string from BuildCallActiveCondition or picks
 * out the call along with its duration in milliseconds. Each predicate returns null for F# None,
 * so a caller's choose-style pass drops the calls that don't match. The string-function wrappers
 * take a curried string function one argument at a time, wrapping each partial result in the next
 * smaller wrapper until a single-argument wrapper forwards the last string.
 */
#pragma warning disable 64
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Encodings.Web;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen {
  public static partial class CodegenEngine {
    /// <summary>
    /// Emits an active-condition string only for calls whose effective policy is a latch;
    /// NonLatchCallEmitter is its exact complement, so running both over the same calls gives each
    /// call to exactly one of them.
    /// </summary>
    [Serializable]
    internal sealed class LatchCallEmitter : FSharpFunc<Tuple<IrWork,int,IrCallSpec>,FSharpOption<string>> {
      /// <summary>
      /// Source of the fallback policy. It is read in place of the tuple's own work, so a caller
      /// that mixes works sees this work's policy used for every call.
      /// </summary>
      public IrWork Work;
      /// <summary>
      /// Passed through unchanged as the first argument of BuildCallActiveCondition.
      /// </summary>
      public string SpecId;
      [DebuggerNonUserCode]
      internal LatchCallEmitter(IrWork w, string sid) {
        this.Work = w;
        this.SpecId = sid;
      }
      /// <summary>
      /// The condition text is built from the tuple's work, index and spec; only the fallback
      /// policy comes from the captured field.
      /// </summary>
      public override FSharpOption<string> Invoke(Tuple<IrWork,int,IrCallSpec> tupledArg) {
        IrWork w = tupledArg.Item1;
        int j = tupledArg.Item2;
        IrCallSpec c = tupledArg.Item3;
        // A call with ActionOpt = Some p uses p; a call with None inherits Work.ActionPolicy.
        ActionPolicy policy = Operators.DefaultArg<ActionPolicy>(c.ActionOpt, Work.ActionPolicy);

        // Null here is F# None, so non-latch calls produce no entry.
        return policy.IsActionLatch
          ? FSharpOption<string>.Some(CodegenEngine.BuildCallActiveCondition(SpecId, w, j, c))
          : null;
      }
    }

    /// <summary>
    /// Emits the condition for every call whose effective policy is not a latch, including pulse
    /// and normal calls whatever their durations.
    /// </summary>
    [Serializable]
    internal sealed class NonLatchCallEmitter : FSharpFunc<Tuple<IrWork,int,IrCallSpec>,FSharpOption<string>> {
      public IrWork Work;
      public string SpecId;
      [DebuggerNonUserCode]
      internal NonLatchCallEmitter(IrWork w, string sid) {
        this.Work = w;
        this.SpecId = sid;
      }
      public override FSharpOption<string> Invoke(Tuple<IrWork,int,IrCallSpec> tupledArg) {
        IrWork w = tupledArg.Item1;
        int j = tupledArg.Item2;
        IrCallSpec c = tupledArg.Item3;
        ActionPolicy policy = Operators.DefaultArg<ActionPolicy>(c.ActionOpt, Work.ActionPolicy);

        // Inverse of the latch test above; the condition text is built the same way.
        return policy.IsActionLatch
          ? null
          : FSharpOption<string>.Some(CodegenEngine.BuildCallActiveCondition(SpecId, w, j, c));
      }
    }

    /// <summary>
    /// Selects pulse calls with a strictly positive duration and returns the input triple extended
    /// with that duration, so a later step can use the duration without matching on the policy
    /// again.
    /// </summary>
    [Serializable]
    internal sealed class PulseDurationSelector : FSharpFunc<Tuple<IrWork,int,IrCallSpec>,FSharpOption<Tuple<IrWork,int,IrCallSpec,int>>> {
      public IrWork Work;
      [DebuggerNonUserCode]
      internal PulseDurationSelector(IrWork w) {
        this.Work = w;
      }
      public override FSharpOption<Tuple<IrWork,int,IrCallSpec,int>> Invoke(Tuple<IrWork,int,IrCallSpec> tupledArg) {
        IrWork w = tupledArg.Item1;
        int j = tupledArg.Item2;
        IrCallSpec c = tupledArg.Item3;
        // Same fallback rule as the emitters: the spec's own policy wins over the work's.
        ActionPolicy opt = Operators.DefaultArg<ActionPolicy>(c.ActionOpt, Work.ActionPolicy);
        if (opt.IsActionPulse) {
          // The cast can't fail because IsActionPulse was checked just above.
          ActionPolicy.ActionPulse actionPulse = (ActionPolicy.ActionPulse)opt;
          // A pulse of 0 ms (or negative) is not selected here; PulseZeroDurationEmitter handles
          // those calls instead.
          if (actionPulse.durationMs > 0) {
            int durationMs = actionPulse.durationMs;
            // For example, a pulse of 250 ms at call index 3 yields (w, 3, c, 250).
            return FSharpOption<Tuple<IrWork,int,IrCallSpec,int>>.Some(new Tuple<IrWork,int,IrCallSpec,int>(w, j, c, durationMs));
          }
        }

        // Non-pulse policies and non-positive pulses fall through to None.
        return null;
      }
    }

    /// <summary>
    /// Selects normal-action calls that carry an explicit duration above zero, in the same 4-tuple
    /// shape as PulseDurationSelector.
    /// </summary>
    [Serializable]
    internal sealed class NormalDurationSelector : FSharpFunc<Tuple<IrWork,int,IrCallSpec>,FSharpOption<Tuple<IrWork,int,IrCallSpec,int>>> {
      public IrWork Work;
      [DebuggerNonUserCode]
      internal NormalDurationSelector(IrWork w) {
        this.Work = w;
      }
      public override FSharpOption<Tuple<IrWork,int,IrCallSpec,int>> Invoke(Tuple<IrWork,int,IrCallSpec> tupledArg) {
        IrWork w = tupledArg.Item1;
        int j = tupledArg.Item2;
        IrCallSpec c = tupledArg.Item3;
        ActionPolicy opt = Operators.DefaultArg<ActionPolicy>(c.ActionOpt, Work.ActionPolicy);
        if (opt.IsActionNormal) {

          ActionPolicy.ActionNormal actionNormal = (ActionPolicy.ActionNormal)opt;
          // A null durationMsOpt is F# None, meaning the normal action has no duration, so the
          // call is not selected.
          if (actionNormal.durationMsOpt != null) {

            FSharpOption<int> durationOpt = actionNormal.durationMsOpt;
            // Some 0 or a negative duration is also rejected, so only Some n with n > 0 reaches
            // the result.
            if (durationOpt.Value > 0) {
              int durationMs = durationOpt.Value;
              return FSharpOption<Tuple<IrWork,int,IrCallSpec,int>>.Some(new Tuple<IrWork,int,IrCallSpec,int>(w, j, c, durationMs));
            }
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Emits the condition for every call that PulseDurationSelector would reject: non-pulse
    /// policies and pulses of 0 ms or less. The two together cover each call exactly once.
    /// </summary>
    [Serializable]
    internal sealed class PulseZeroDurationEmitter : FSharpFunc<Tuple<IrWork,int,IrCallSpec>,FSharpOption<string>> {
      public IrWork Work;
      public string SpecId;
      [DebuggerNonUserCode]
      internal PulseZeroDurationEmitter(IrWork w, string sid) {
        this.Work = w;
        this.SpecId = sid;
      }
      public override FSharpOption<string> Invoke(Tuple<IrWork,int,IrCallSpec> tupledArg) {
        IrWork w = tupledArg.Item1;
        int j = tupledArg.Item2;
        IrCallSpec c = tupledArg.Item3;
        ActionPolicy opt = Operators.DefaultArg<ActionPolicy>(c.ActionOpt, Work.ActionPolicy);
        if (opt.IsActionPulse) {
          ActionPolicy.ActionPulse actionPulse = (ActionPolicy.ActionPulse)opt;
          // A positive pulse is left out here because PulseDurationSelector picks up those calls.
          if (actionPulse.durationMs > 0) {
            return null;
          }
        }

        // Reached by latch and normal calls too, not only zero-length pulses.
        return FSharpOption<string>.Some(CodegenEngine.BuildCallActiveCondition(SpecId, w, j, c));
      }
    }

    /// <summary>
    /// Final single-argument step of BinaryStringFuncOuter: forwards the second string to the
    /// function that already holds the first.
    /// </summary>
    [Serializable]
    internal sealed class UnaryStringFunc : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> InnerFunc;
      [DebuggerNonUserCode]
      internal UnaryStringFunc(FSharpFunc<string,string> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override string Invoke(string arg20) {
        return this.InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-argument curried string function; Invoke applies the first string and wraps the partial
    /// result so that the next Invoke supplies the second.
    /// </summary>
    [Serializable]
    internal sealed class BinaryStringFuncOuter : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> InnerFunc;
      [DebuggerNonUserCode]
      internal BinaryStringFuncOuter(FSharpFunc<string,FSharpFunc<string,string>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,string> Invoke(string arg10) {
        // Evaluates the inner function's first stage now, so any work it does on the first
        // argument happens before the second string is given.
        FSharpFunc<string,string> inner = this.InnerFunc.Invoke(arg10);
        return new CodegenEngine.UnaryStringFunc(inner);
      }
    }

    /// <summary>
    /// Single-argument end of the seven-argument chain that starts at SeptenaryStringFuncOuter and
    /// passes through BinaryStringFuncInner.
    /// </summary>
    [Serializable]
    internal sealed class UnaryStringFuncInner : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> InnerFunc;
      [DebuggerNonUserCode]
      internal UnaryStringFuncInner(FSharpFunc<string,string> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override string Invoke(string arg70) {
        return this.InnerFunc.Invoke(arg70);
      }
    }

    /// <summary>
    /// Second-to-last stage of the seven-argument chain; it hands its partial result to
    /// UnaryStringFuncInner.
    /// </summary>
    [Serializable]
    internal sealed class BinaryStringFuncInner : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> InnerFunc;
      [DebuggerNonUserCode]
      internal BinaryStringFuncInner(FSharpFunc<string,FSharpFunc<string,string>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,string> Invoke(string arg60) {
        FSharpFunc<string,string> inner = this.InnerFunc.Invoke(arg60);
        return new CodegenEngine.UnaryStringFuncInner(inner);
      }
    }

    /// <summary>
    /// Takes the fifth of seven arguments and passes the rest to BinaryStringFuncInner.
    /// </summary>
    [Serializable]
    internal sealed class TernaryStringFuncOuter : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> InnerFunc;
      [DebuggerNonUserCode]
      internal TernaryStringFuncOuter(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg50) {
        FSharpFunc<string,FSharpFunc<string,string>> inner = this.InnerFunc.Invoke(arg50);
        return new CodegenEngine.BinaryStringFuncInner(inner);
      }
    }

    /// <summary>
    /// Takes the fourth of seven arguments, then wraps the remaining three-argument function in
    /// TernaryStringFuncOuter.
    /// </summary>
    [Serializable]
    internal sealed class QuaternaryStringFuncOuter : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> InnerFunc;
      [DebuggerNonUserCode]
      internal QuaternaryStringFuncOuter(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Invoke(string arg40) {
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> inner = this.InnerFunc.Invoke(arg40);
        return new CodegenEngine.TernaryStringFuncOuter(inner);
      }
    }

    /// <summary>
    /// Takes the third of seven arguments and wraps the remainder in QuaternaryStringFuncOuter.
    /// </summary>
    [Serializable]
    internal sealed class QuinaryStringFuncOuter : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> InnerFunc;
      [DebuggerNonUserCode]
      internal QuinaryStringFuncOuter(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> Invoke(string arg30) {
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> inner = this.InnerFunc.Invoke(arg30);
        return new CodegenEngine.QuaternaryStringFuncOuter(inner);
      }
    }

    /// <summary>
    /// Takes the second of seven arguments and wraps the remainder in QuinaryStringFuncOuter.
    /// </summary>
    [Serializable]
    internal sealed class SenaryStringFuncOuter : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> InnerFunc;
      [DebuggerNonUserCode]
      internal SenaryStringFuncOuter(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> Invoke(string arg20) {
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> inner = this.InnerFunc.Invoke(arg20);
        return new CodegenEngine.QuinaryStringFuncOuter(inner);
      }
    }

    /// <summary>
    /// Entry point for a seven-string curried function. Seven Invoke calls run it through
    /// SeptenaryStringFuncOuter, SenaryStringFuncOuter, QuinaryStringFuncOuter,
    /// QuaternaryStringFuncOuter, TernaryStringFuncOuter, BinaryStringFuncInner and
    /// UnaryStringFuncInner, and the seventh returns the final string.
    /// </summary>
    [Serializable]
    internal sealed class SeptenaryStringFuncOuter : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> InnerFunc;
      [DebuggerNonUserCode]
      internal SeptenaryStringFuncOuter(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> Invoke(string arg10) {
        // Each stage applies its argument to the wrapped function right away and keeps only the
        // partial result, so earlier arguments are never stored in the wrappers.
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> inner = this.InnerFunc.Invoke(arg10);
        return new CodegenEngine.SenaryStringFuncOuter(inner);
      }
    }

    /// <summary>
    /// Single-argument end of the six-argument chain that starts at SenaryStringFuncInner.
    /// </summary>
    [Serializable]
    internal sealed class UnaryStringFuncInner2 : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> InnerFunc;
      [DebuggerNonUserCode]
      internal UnaryStringFuncInner2(FSharpFunc<string,string> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override string Invoke(string arg60) {
        return this.InnerFunc.Invoke(arg60);
      }
    }

    /// <summary>
    /// Second-to-last stage of the six-argument chain; its partial result goes to
    /// UnaryStringFuncInner2.
    /// </summary>
    [Serializable]
    internal sealed class BinaryStringFuncInner2 : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> InnerFunc;
      [DebuggerNonUserCode]
      internal BinaryStringFuncInner2(FSharpFunc<string,FSharpFunc<string,string>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,string> Invoke(string arg50) {
        FSharpFunc<string,string> inner = this.InnerFunc.Invoke(arg50);
        return new CodegenEngine.UnaryStringFuncInner2(inner);
      }
    }

    /// <summary>
    /// Takes the fourth of six arguments and wraps the remainder in BinaryStringFuncInner2.
    /// </summary>
    [Serializable]
    internal sealed class TernaryStringFuncInner : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> InnerFunc;
      [DebuggerNonUserCode]
      internal TernaryStringFuncInner(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg40) {
        FSharpFunc<string,FSharpFunc<string,string>> inner = this.InnerFunc.Invoke(arg40);
        return new CodegenEngine.BinaryStringFuncInner2(inner);
      }
    }

    /// <summary>
    /// Takes the third of six arguments and wraps the remainder in TernaryStringFuncInner.
    /// </summary>
    [Serializable]
    internal sealed class QuaternaryStringFuncInner : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> InnerFunc;
      [DebuggerNonUserCode]
      internal QuaternaryStringFuncInner(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Invoke(string arg30) {
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> inner = this.InnerFunc.Invoke(arg30);
        return new CodegenEngine.TernaryStringFuncInner(inner);
      }
    }

    /// <summary>
    /// Takes the second of six arguments and wraps the remainder in QuaternaryStringFuncInner.
    /// </summary>
    [Serializable]
    internal sealed class QuinaryStringFuncInner : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> InnerFunc;
      [DebuggerNonUserCode]
      internal QuinaryStringFuncInner(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> Invoke(string arg20) {
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> inner = this.InnerFunc.Invoke(arg20);
        return new CodegenEngine.QuaternaryStringFuncInner(inner);
      }
    }

    /// <summary>
    /// Entry point for a six-string curried function, with its own wrapper types apart from the
    /// seven-argument chain. Six Invoke calls go through SenaryStringFuncInner,
    /// QuinaryStringFuncInner, QuaternaryStringFuncInner, TernaryStringFuncInner,
    /// BinaryStringFuncInner2 and UnaryStringFuncInner2.
    /// </summary>
    [Serializable]
    internal sealed class SenaryStringFuncInner : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> InnerFunc;
      [DebuggerNonUserCode]
      internal SenaryStringFuncInner(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> Invoke(string arg10) {
        // The first of six strings is applied here; the returned wrapper waits for the remaining
        // five.
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> inner = this.InnerFunc.Invoke(arg10);
        return new CodegenEngine.QuinaryStringFuncInner(inner);
      }
    }
  }
}
#pragma warning restore 64
