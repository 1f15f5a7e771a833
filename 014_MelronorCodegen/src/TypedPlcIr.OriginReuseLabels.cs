/*
 * Holds function objects that the code generator passes around as F# functions. Two of them are
 * lookups that turn a key into an optional boolean ScalarExpression: one reads a map of call
 * records and one reads a dictionary of latch symbols. The rest come in head/tail pairs. Each head
 * takes a curried string-to-string-to-string function, applies it to the first argument, and wraps
 * the resulting one-argument function in its own tail. The tail passes the second argument through
 * unchanged, so invoking the head and then the tail gives the same string as calling the wrapped
 * function with both arguments.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using CallRecord = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string>>;

namespace Melronor.Codegen {
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Keeps the curried string-then-int shape, but wraps the second stage in ForwardIntToStringAlt
    /// instead of returning it directly. Example: with FirstStage = f, Invoke("x") evaluates f("x")
    /// once and hands that int-to-string function to the wrapper; the int is supplied later, when
    /// the returned object is invoked.
    /// </summary>
    internal sealed class PartialStringIntApplier : FSharpFunc<string, FSharpFunc<int, string>>
    {
      /// <summary>
      /// Read on every Invoke, so replacing it affects later calls but not second stages already
      /// returned.
      /// </summary>
      public FSharpFunc<string, FSharpFunc<int, string>> FirstStage;

      internal PartialStringIntApplier(FSharpFunc<string, FSharpFunc<int, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      /// <summary>
      /// FirstStage is applied eagerly here, so any work or exception in the first stage happens
      /// now, not when the int arrives.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string text)
      {
        return new ForwardIntToStringAlt(FirstStage.Invoke(text));
      }
    }

    /// <summary>Boolean reference to the call record registered for the caller at the given call index.</summary>
    internal sealed class CallRecordScalarLookup : FSharpFunc<int, FSharpOption<ScalarExpression>>
    {
      /// <summary>
      /// Keyed by a caller work Id paired with a call index; each value is a full call record whose
      /// Rest element carries the string used as the symbol name.
      /// </summary>
      public FSharpMap<Tuple<string, int>, CallRecord> callRecordByWorkAndIdx;
      /// <summary>
      /// Only its Id is read, to build the lookup key.
      /// </summary>
      public IrWork caller;

      internal CallRecordScalarLookup(FSharpMap<Tuple<string, int>, CallRecord> callRecordByWorkAndIdx, IrWork caller)
      {
        this.callRecordByWorkAndIdx = callRecordByWorkAndIdx;
        this.caller = caller;
      }

      /// <summary>
      /// Example: for caller Id "W1" and pIdx 2 the key is ("W1", 2). If the map holds a record
      /// whose Rest.Item1 is "S", the result is Some of a boolean bound reference to "S" typed
      /// "BOOL".
      /// </summary>
      public override FSharpOption<ScalarExpression> Invoke(int pIdx)
      {
        // MapModule.TryFind compares tuple keys structurally, so a freshly built tuple matches an
        // entry with an equal Id and index.
        FSharpOption<CallRecord> found = MapModule.TryFind(Tuple.Create(caller.Id, pIdx), callRecordByWorkAndIdx);
        if (found == null) {
          // Null is how FSharpOption represents None, so an unregistered index yields no reference
          // rather than an exception.
          return null;
        }
        CallRecord record = found.Value;
        // Rest.Item1 is the eighth tuple position, after the three works, the call spec and the
        // three strings; no other record field is used here.
        return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(record.Rest.Item1, ScalarKind.BooleanKind, "BOOL"));
      }
    }

    /// <summary>
    /// Holds the function produced by StringPipeHead1 after it applied its first argument.
    /// </summary>
    internal sealed class StringPipeTail1 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail1(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      /// <summary>
      /// Returns exactly what SecondStage returns, including any exception it throws.
      /// </summary>
      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Splits a two-argument string function into two invocations: the first argument is applied
    /// now and the second when the returned tail is invoked. The result equals calling FirstStage
    /// with both arguments in order.
    /// </summary>
    internal sealed class StringPipeHead1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal StringPipeHead1(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      /// <summary>
      /// A new tail is allocated per call, so each returned function keeps its own captured second
      /// stage.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail1(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for StringPipeHead2; it forwards its argument to the captured second stage.
    /// </summary>
    internal sealed class StringPipeTail2 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail2(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Same split as StringPipeHead1, paired with StringPipeTail2 instead.
    /// </summary>
    internal sealed class StringPipeHead2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal StringPipeHead2(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      /// <summary>
      /// FirstStage runs once per first argument; reusing the returned tail with several second
      /// arguments does not re-run it.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail2(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for StringPipeHead3.
    /// </summary>
    internal sealed class StringPipeTail3 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail3(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Same split as StringPipeHead1, paired with StringPipeTail3.
    /// </summary>
    internal sealed class StringPipeHead3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal StringPipeHead3(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail3(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for StringPipeHead4.
    /// </summary>
    internal sealed class StringPipeTail4 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail4(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Same split as StringPipeHead1, paired with StringPipeTail4.
    /// </summary>
    internal sealed class StringPipeHead4 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal StringPipeHead4(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail4(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for StringPipeHead5.
    /// </summary>
    internal sealed class StringPipeTail5 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail5(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Same split as StringPipeHead1, paired with StringPipeTail5.
    /// </summary>
    internal sealed class StringPipeHead5 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal StringPipeHead5(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail5(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for StringPipeHead6.
    /// </summary>
    internal sealed class StringPipeTail6 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail6(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Same split as StringPipeHead1, paired with StringPipeTail6.
    /// </summary>
    internal sealed class StringPipeHead6 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal StringPipeHead6(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail6(FirstStage.Invoke(text));
      }
    }

    /// <summary>Negated latch memory flag for a pin, when the pin has one.</summary>
    internal sealed class LatchNegationLookup2 : FSharpFunc<string, FSharpOption<ScalarExpression>>
    {
      /// <summary>
      /// Maps a pin id to the symbol of its latch memory. The field holds the caller's dictionary
      /// itself, so entries added after construction are seen by later calls.
      /// </summary>
      public Dictionary<string, string> wLatchMem;

      internal LatchNegationLookup2(Dictionary<string, string> wLatchMem)
      {
        this.wLatchMem = wLatchMem;
      }

      /// <summary>
      /// Example: with wLatchMem holding "P1" -&gt; "M1", Invoke("P1") gives Some(sNot(reference to
      /// "M1" typed "BOOL")), and Invoke("P2") gives null, the F# None. A null pid makes
      /// TryGetValue throw ArgumentNullException.
      /// </summary>
      public override FSharpOption<ScalarExpression> Invoke(string pid)
      {
        if (wLatchMem.TryGetValue(pid, out string latchSymbol)) {
          // The reference is built with the boolean kind and the "BOOL" type name, the same pair
          // used by the call-record lookup, and only then passed to sNot.
          return FSharpOption<ScalarExpression>.Some(sNot(ScalarExpression.NewScalarBoundReference(latchSymbol, ScalarKind.BooleanKind, "BOOL")));
        }
        return null;
      }
    }

    /// <summary>
    /// Tail for OriginSkipDescriber.
    /// </summary>
    internal sealed class StringPipeTail7 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail7(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Head with the same two-stage structure as StringPipeHead1, paired with StringPipeTail7. It
    /// produces only what FirstStage produces for the two strings.
    /// </summary>
    internal sealed class OriginSkipDescriber : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal OriginSkipDescriber(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail7(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for OriginSensorDoneDescriber.
    /// </summary>
    internal sealed class StringPipeTail8 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail8(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Two-stage head paired with StringPipeTail8; applies FirstStage to the first string and
    /// defers the second.
    /// </summary>
    internal sealed class OriginSensorDoneDescriber : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal OriginSensorDoneDescriber(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail8(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for OriginImmediateDoneDescriber.
    /// </summary>
    internal sealed class StringPipeTail9 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail9(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Two-stage head paired with StringPipeTail9; its output for two strings equals FirstStage
    /// applied to both.
    /// </summary>
    internal sealed class OriginImmediateDoneDescriber : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal OriginImmediateDoneDescriber(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail9(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for OriginImmediateReleaseDescriber.
    /// </summary>
    internal sealed class StringPipeTail10 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail10(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Two-stage head paired with StringPipeTail10; FirstStage is evaluated once per first
    /// argument.
    /// </summary>
    internal sealed class OriginImmediateReleaseDescriber : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal OriginImmediateReleaseDescriber(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail10(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for ReuseCaptureLabel.
    /// </summary>
    internal sealed class StringPipeTail11 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail11(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Two-stage head paired with StringPipeTail11. Any text it yields comes from FirstStage; this
    /// class adds no text of its own.
    /// </summary>
    internal sealed class ReuseCaptureLabel : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal ReuseCaptureLabel(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail11(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for ReuseJudgeLabel.
    /// </summary>
    internal sealed class StringPipeTail12 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail12(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Two-stage head paired with StringPipeTail12; the first string is consumed here and the
    /// second by the returned tail.
    /// </summary>
    internal sealed class ReuseJudgeLabel : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal ReuseJudgeLabel(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail12(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for ReuseConfirmLabel.
    /// </summary>
    internal sealed class StringPipeTail13 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail13(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Two-stage head paired with StringPipeTail13; applying it to one string gives a reusable
    /// one-argument function.
    /// </summary>
    internal sealed class ReuseConfirmLabel : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal ReuseConfirmLabel(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail13(FirstStage.Invoke(text));
      }
    }

    /// <summary>
    /// Tail for ReuseReleaseLabel; the final call in the chain forwards its string to the captured
    /// second stage.
    /// </summary>
    internal sealed class StringPipeTail14 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> SecondStage;

      internal StringPipeTail14(FSharpFunc<string, string> secondStage)
      {
        SecondStage = secondStage;
      }

      public override string Invoke(string text)
      {
        return SecondStage.Invoke(text);
      }
    }

    /// <summary>
    /// Two-stage head paired with StringPipeTail14, the last of the head/tail pairs; FirstStage
    /// must be set before Invoke runs, since it is read on every call.
    /// </summary>
    internal sealed class ReuseReleaseLabel : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

      internal ReuseReleaseLabel(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
      {
        FirstStage = firstStage;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        return new StringPipeTail14(FirstStage.Invoke(text));
      }
    }
  }
}
