/*
 * Closures for the RuntimeEngine checks, built on the F# runtime. Chains of wrapper classes pass
 * curried string functions along one argument at a time. Two mutation checks rewrite the generated
 * ST text so that a fault assignment is forced on, run the verifier on the rewritten text, and
 * pass when the first work's output flag is still off. Small predicates filter works, call specs,
 * scenario results and sample lists. A few selectors reduce observed-duration lists to one integer
 * per system name. The ShadowDiagBuilder fields hold the maps and edge counts that its per-work
 * diagnostics read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    internal sealed partial class PartialApplyThird : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal PartialApplyThird(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies the third string to the wrapped curried function and hands the remaining
      /// one-argument function to PartialStringApplier11, so that wrapper receives the fourth
      /// argument.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg30)
      {
        FSharpFunc<string, string> clo = Inner.Invoke(arg30);
        return new PartialStringApplier11(clo);
      }
    }

    [Serializable]
    internal sealed class PartialApplySecond : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal PartialApplySecond(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Middle link of the four-argument chain. It applies the second string and wraps the
      /// resulting two-argument function in PartialApplyThird, so each argument passes through
      /// exactly one wrapper.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, string>> clo = Inner.Invoke(arg20);
        return new PartialApplyThird(clo);
      }
    }

    [Serializable]
    internal sealed class PartialApplyFirst : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

      [DebuggerNonUserCode]
      internal PartialApplyFirst(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Entry of a four-string curried chain: PartialApplyFirst, then PartialApplySecond, then
      /// PartialApplyThird, then PartialStringApplier11. Each stage calls Inner once with its own
      /// argument, so the final string is whatever the wrapped function builds from the four
      /// arguments in order.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo = Inner.Invoke(arg10);
        return new PartialApplySecond(clo);
      }
    }

    [Serializable]
    internal sealed class ArrivalTimeoutCheck : FSharpFunc<Unit, bool>
    {
      public ControlProjectIr ir;
      public string firstWid;
      public string firstSid;
      public string stCode;
      /// <summary>
      /// baseTokens and firstStim are not read here; they are passed unchanged to the verifier as
      /// its token map and its stimulus sets keyed by int.
      /// </summary>
      public FSharpMap<string, int> baseTokens;
      public FSharpMap<int, FSharpSet<string>> firstStim;

      [DebuggerNonUserCode]
      internal ArrivalTimeoutCheck(ControlProjectIr ir, string firstWid, string firstSid, string stCode, FSharpMap<string, int> baseTokens, FSharpMap<int, FSharpSet<string>> firstStim)
      {
        this.ir = ir;
        this.firstWid = firstWid;
        this.firstSid = firstSid;
        this.stCode = stCode;
        this.baseTokens = baseTokens;
        this.firstStim = firstStim;
      }

      public override bool Invoke(Unit unitVar0)
      {
        // An empty Works list has a null TailOrNull, so a project with no works passes at once and
        // the verifier never runs.
        if (ir.Works.TailOrNull == null)
        {
          return true;
        }
        // The format has four %s slots, and all four are filled with firstSid below. With firstSid
        // "A1" the searched text is "W_A1_FAULT_HS03 := (W_A1_PHASE = 1) AND (W_A1_ELAPSED_MS >
        // W_A1_WD_MS);".
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> fSharpFunc = (
          (FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>)(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("W_%s_FAULT_HS03 := (W_%s_PHASE = 1) AND (W_%s_ELAPSED_MS > W_%s_WD_MS);"))));
        // string.Replace needs an exact ordinal match and rewrites every occurrence. Any
        // difference in spacing or wording leaves text equal to stCode, and the verifier then runs
        // the unchanged program. Otherwise the condition becomes "W_A1_FAULT_HS03 := TRUE;", so
        // the fault is on from the first scan.
        string text = stCode.Replace(fSharpFunc.Invoke(firstSid).Invoke(firstSid).Invoke(firstSid)
                                                .Invoke(firstSid), PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_FAULT_HS03 := TRUE;")).Invoke(firstSid));
        // The verifier runs on the rewritten text with 2 as its count argument. It does this
        // before the presence test below, so it also runs when that test will return false.
        FSharpList<ScanSnapshot> fSharpList =
                                        RuntimeEngine.runZeroAstStVerifierWithCancellation(text, ir, 2, firstStim, baseTokens, CancellationToken.None);
        // The presence test reads the original stCode, not the rewritten text. If no HS03
        // assignment exists for firstSid, the check fails outright, whatever the verifier
        // produced.
        if (!stCode.Contains(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_FAULT_HS03 :=")).Invoke(firstSid)))
        {
          return false;
        }
        // firstWid, not firstSid, keys the output flags. The first snapshot must exist and contain
        // firstWid, or the list or map indexer throws. The check passes when that flag is false
        // while the fault is forced.
        return !fSharpList[0].outputFlags[firstWid];
      }
    }

    [Serializable]
    internal sealed class PassthroughOne : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal PassthroughOne(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Final link of its chain. It forwards the last argument to Inner and returns Inner's string
      /// unchanged.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class PassthroughTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal PassthroughTwo(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies one argument and wraps the rest in PassthroughOne. The pair gives the same result
      /// as calling the wrapped two-argument function directly.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = Inner.Invoke(arg10);
        return new PassthroughOne(clo);
      }
    }

    [Serializable]
    internal sealed class PassthroughThree : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal PassthroughThree(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg30)
      {
        return Inner.Invoke(arg30);
      }
    }

    [Serializable]
    internal sealed class PassthroughFour : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal PassthroughFour(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Middle link under ReplaceChatterFormatter. It applies the second argument and leaves the
      /// third to PassthroughThree.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> clo = Inner.Invoke(arg20);
        return new PassthroughThree(clo);
      }
    }

    [Serializable]
    internal sealed class ReplaceChatterFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal ReplaceChatterFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Head of a three-argument chain: ReplaceChatterFormatter, then PassthroughFour, then
      /// PassthroughThree. Each link forwards one string, so the output equals the wrapped
      /// formatter's output.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> clo = Inner.Invoke(arg10);
        return new PassthroughFour(clo);
      }
    }

    [Serializable]
    internal sealed class PassthroughFive : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal PassthroughFive(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class PassthroughSix : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal PassthroughSix(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Two-argument head whose second stage is PassthroughFive. Like the other passthroughs, it
      /// adds no formatting of its own.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = Inner.Invoke(arg10);
        return new PassthroughFive(clo);
      }
    }

    [Serializable]
    internal sealed class ChatterFaultHs04Check : FSharpFunc<Unit, bool>
    {
      public ControlProjectIr ir;
      public string firstWid;
      public string firstSid;
      public string stCode;
      public FSharpMap<string, int> baseTokens;
      public FSharpMap<int, FSharpSet<string>> firstStim;

      [DebuggerNonUserCode]
      internal ChatterFaultHs04Check(ControlProjectIr ir, string firstWid, string firstSid, string stCode, FSharpMap<string, int> baseTokens, FSharpMap<int, FSharpSet<string>> firstStim)
      {
        this.ir = ir;
        this.firstWid = firstWid;
        this.firstSid = firstSid;
        this.stCode = stCode;
        this.baseTokens = baseTokens;
        this.firstStim = firstStim;
      }

      public override bool Invoke(Unit unitVar0)
      {
        // Same vacuous pass as the HS03 check: with no works, the check returns true and does not
        // run the verifier.
        if (ir.Works.TailOrNull == null)
        {
          return true;
        }
        FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = (
          (FSharpFunc<string, FSharpFunc<string, string>>)(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("W_%s_SENSOR_RAW := IO_IN_%s;"))));
        // Every exact "W_s_SENSOR_RAW := IO_IN_s;" line gets "W_s_CHATTER_CNT := 4;" placed before
        // it, with the raw-read line kept. With firstSid "A1", each match becomes two lines, the
        // first setting W_A1_CHATTER_CNT to 4. If nothing matches, text is left equal to stCode.
        string text = stCode.Replace(fSharpFunc.Invoke(firstSid).Invoke(firstSid), ((FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>)(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("W_%s_CHATTER_CNT := 4;\nW_%s_SENSOR_RAW := IO_IN_%s;")))).Invoke(firstSid).Invoke(firstSid).Invoke(firstSid));
        FSharpList<ScanSnapshot> fSharpList =
                                        RuntimeEngine.runZeroAstStVerifierWithCancellation(text, ir, 2, firstStim, baseTokens, CancellationToken.None);
        // The original code must hold the exact HS04 rule "W_s_FAULT_HS04 := W_s_CHATTER_CNT >
        // 3;". With the injected count of 4, that rule evaluates 4 > 3, which is true, so the
        // fault is driven on. If the rule is absent, the check returns false.
        if (!stCode.Contains(((FSharpFunc<string, FSharpFunc<string, string>>)(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("W_%s_FAULT_HS04 := W_%s_CHATTER_CNT > 3;")))).Invoke(firstSid).Invoke(firstSid)))
        {
          return false;
        }
        // The pass condition matches the HS03 check: the first scan's flag for firstWid must be
        // false. The same indexer preconditions apply.
        return !fSharpList[0].outputFlags[firstWid];
      }
    }

    [Serializable]
    internal sealed class HasIoSpecsPredicate : FSharpFunc<IrCallSpec, bool>
    {
      [DebuggerNonUserCode]
      internal HasIoSpecsPredicate()
      {
      }

      public override bool Invoke(IrCallSpec cb)
      {
        // True when the call spec's IoSpecs list has at least one element. An empty list has a
        // null TailOrNull.
        return !(cb.IoSpecs.TailOrNull == null);
      }

      internal static readonly HasIoSpecsPredicate Instance = new HasIoSpecsPredicate();
    }

    [Serializable]
    internal sealed class HasIoOrCallBindingsPredicate : FSharpFunc<IrWork, bool>
    {
      [DebuggerNonUserCode]
      internal HasIoOrCallBindingsPredicate()
      {
      }

      public override bool Invoke(IrWork w)
      {
        // A work counts when its own IoSpecs list is non-empty. Otherwise at least one call
        // binding must have IoSpecs. The && short-circuits, so CallBindings are scanned only when
        // the work's own list is empty.
        if (w.IoSpecs.TailOrNull == null && !ListModule.Exists(HasIoSpecsPredicate.Instance, w.CallBindings))
        {
          return false;
        }
        return true;
      }

      internal static readonly HasIoOrCallBindingsPredicate Instance = new HasIoOrCallBindingsPredicate();
    }

    [Serializable]
    internal sealed class PulseLatchPredicate : FSharpFunc<IrWork, bool>
    {
      [DebuggerNonUserCode]
      internal PulseLatchPredicate()
      {
      }

      public override bool Invoke(IrWork w)
      {
        // Only SensingPolicy tags 1 and 2 return true. Every other tag, including 0 and any later
        // case, falls to default and returns false.
        switch (w.SensingPolicy.Tag)
        {
          default:
            return false;
          case 1:
          case 2:
            return true;
        }
      }

      internal static readonly PulseLatchPredicate Instance = new PulseLatchPredicate();
    }

    [Serializable]
    internal sealed class PassVerdictPredicate : FSharpFunc<AdversarialScenarioResult, bool>
    {
      [DebuggerNonUserCode]
      internal PassVerdictPredicate()
      {
      }

      public override bool Invoke(AdversarialScenarioResult s)
      {
        // The static string.Equals compares ordinally and case-sensitively and returns false for
        // null, so "pass" or a null status does not match.
        return string.Equals(s.statusText, "PASS");
      }

      internal static readonly PassVerdictPredicate Instance = new PassVerdictPredicate();
    }

    [Serializable]
    internal sealed class DetectedFlagPredicate : FSharpFunc<AdversarialScenarioResult, bool>
    {
      [DebuggerNonUserCode]
      internal DetectedFlagPredicate()
      {
      }

      public override bool Invoke(AdversarialScenarioResult s)
      {
        // Returns applicableToModelFlag as it is; no status text is examined.
        return s.applicableToModelFlag;
      }

      internal static readonly DetectedFlagPredicate Instance = new DetectedFlagPredicate();
    }

    [Serializable]
    internal sealed class FailVerdictPredicate : FSharpFunc<AdversarialScenarioResult, bool>
    {
      [DebuggerNonUserCode]
      internal FailVerdictPredicate()
      {
      }

      public override bool Invoke(AdversarialScenarioResult s)
      {
        return string.Equals(s.statusText, "FAIL");
      }

      internal static readonly FailVerdictPredicate Instance = new FailVerdictPredicate();
    }

    [Serializable]
    internal sealed class NonEmptySamplesPredicate : OptimizedClosures.FSharpFunc<string, FSharpList<int>, bool>
    {
      [DebuggerNonUserCode]
      internal NonEmptySamplesPredicate()
      {
      }

      /// <summary>
      /// The key argument is ignored. The pair is kept only when its int list has at least one
      /// sample.
      /// </summary>
      public override bool Invoke(string _arg1, FSharpList<int> samples)
      {
        return !(samples.TailOrNull == null);
      }

      internal static readonly NonEmptySamplesPredicate Instance = new NonEmptySamplesPredicate();
    }

    [Serializable]
    internal sealed class PositivePredicate : FSharpFunc<int, bool>
    {
      [DebuggerNonUserCode]
      internal PositivePredicate()
      {
      }

      public override bool Invoke(int n)
      {
        // Strict test: zero and negative values are rejected.
        return n > 0;
      }

      internal static readonly PositivePredicate Instance = new PositivePredicate();
    }

    [Serializable]
    internal sealed class ObservedDurationCount : FSharpFunc<IrWork, FSharpOption<int>>
    {
      public FSharpMap<string, FSharpList<int>> observedDurationsMs;

      [DebuggerNonUserCode]
      internal ObservedDurationCount(FSharpMap<string, FSharpList<int>> observedDurationsMs)
      {
        this.observedDurationsMs = observedDurationsMs;
      }

      public override FSharpOption<int> Invoke(IrWork w)
      {
        // A work with no recorded durations yields None, which is null in F#, and Choose drops it.
        FSharpOption<FSharpList<int>> fSharpOption = RuntimeEngine.TryGetObservedDurations(observedDurationsMs, w);
        if (fSharpOption == null)
        {
          return null;
        }
        FSharpOption<FSharpList<int>> fSharpOption2 = fSharpOption;
        FSharpList<int> value = fSharpOption2.Value;
        // The result is the number of samples, not a duration. A list of [120; 80; 95] gives Some
        // 3.
        return FSharpOption<int>.Some(value.Length);
      }
    }

    [Serializable]
    internal sealed class MinimumDurationByName : FSharpFunc<Tuple<string, FSharpList<IrWork>>, Tuple<string, int>>
    {
      public FSharpMap<string, FSharpList<int>> observedDurationsMs;

      [DebuggerNonUserCode]
      internal MinimumDurationByName(FSharpMap<string, FSharpList<int>> observedDurationsMs)
      {
        this.observedDurationsMs = observedDurationsMs;
      }

      public override Tuple<string, int> Invoke(Tuple<string, FSharpList<IrWork>> tupledArg)
      {
        string item = tupledArg.Item1;
        FSharpList<IrWork> item2 = tupledArg.Item2;
        // Each work's sample count is collected, works without samples are skipped, and zero
        // counts are filtered out.
        FSharpList<int> source = ListModule.Filter(PositivePredicate.Instance, ListModule.Choose(new ObservedDurationCount(observedDurationsMs), item2));
        string item3 = item;
        // With counts [5; 0; 2], the filter leaves [5; 2], the minimum is 2, and Math.Max(1, 2)
        // gives 2. If no work has a positive count, the name gets 3.
        int item4 = ((!(source.TailOrNull == null)) ? Math.Max(1, ListModule.Min(source)) : 3);
        return new Tuple<string, int>(item3, item4);
      }
    }

    [Serializable]
    internal sealed class SystemNameSelector : FSharpFunc<IrWork, string>
    {
      [DebuggerNonUserCode]
      internal SystemNameSelector()
      {
      }

      public override string Invoke(IrWork w)
      {
        // Returns the work's SystemName with no normalisation, so names that differ only in case
        // stay distinct.
        return w.SystemName;
      }

      internal static readonly SystemNameSelector Instance = new SystemNameSelector();
    }

    [Serializable]
    internal sealed class WithinWatchdogPredicate : FSharpFunc<int, bool>
    {
      public int wdMs;

      [DebuggerNonUserCode]
      internal WithinWatchdogPredicate(int wdMs)
      {
        this.wdMs = wdMs;
      }

      public override bool Invoke(int d)
      {
        // The bound is inclusive. With wdMs 500, a duration of 500 passes and 501 fails.
        return d <= wdMs;
      }
    }

    [Serializable]
    internal sealed partial class ShadowDiagBuilder : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<string, int, int, WorkShadowDiag>>
    {
      /// <summary>
      /// Duration samples keyed by string. TryGetObservedDurations reads maps of this shape.
      /// </summary>
      public FSharpMap<string, FSharpList<int>> observedDurationsMs;

      /// <summary>
      /// Per-name integer values held in an immutable F# map captured when the closure is built.
      /// </summary>
      public FSharpMap<string, int> systemKmByName;

      /// <summary>
      /// A mutable Dictionary held by reference, so changes made through any other reference show
      /// up here. A name with no entry has no count, and reading it with the indexer throws.
      /// </summary>
      public Dictionary<string, int> inEdgeCounts;

      /// <summary>
      /// The outgoing counterpart of inEdgeCounts. It shares that field's reference semantics and
      /// has the same rule for missing keys.
      /// </summary>
      public Dictionary<string, int> outEdgeCounts;
    }
  }
}
