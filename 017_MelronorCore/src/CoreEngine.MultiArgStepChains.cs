/*
 * Wraps curried F# functions of string arguments so that each argument is applied one call at a
 * time, and supplies small WorkDecl closures for building keys and matching names. A chain starts
 * at a Step1 class, which holds the full curried function. Each Invoke applies one argument to the
 * held function and wraps the partial result in the next step class, until the last step returns
 * the string. The WorkDecl closures capture one value each: either a flow name paired with a
 * work's name as a tuple key, or a name compared with a work's name.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
  /// <summary>
  /// First link of the twelve-argument chain; calling Invoke twelve times in a row yields the final
  /// string, and each call returns a new object, so a partially applied step can be reused for
  /// different later arguments.
  /// </summary>
  [Serializable]
  internal sealed class TwelveArgStep1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>>
  {
    /// <summary>
    /// Curried function still waiting for all twelve arguments; after construction the code only
    /// reads this field, inside Invoke.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>> clo1;

    internal TwelveArgStep1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>> clo1)
    {
      this.clo1 = clo1;
    }

    /// <summary>
    /// Applies the first argument right away rather than deferring it, so any work or exception in
    /// the wrapped function's partial application happens at this call, not at the last argument.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>> Invoke(string arg10)
      => new TwelveArgStep2(clo1.Invoke(arg10));
  }

  [Serializable]
  internal sealed class TwelveArgStep2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>> clo2;

    internal TwelveArgStep2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>> clo2)
    {
      this.clo2 = clo2;
    }

    /// <summary>
    /// The result has ten arguments left; TwelveArgStep3 takes the next one.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> Invoke(string arg20)
      => new TwelveArgStep3(clo2.Invoke(arg20));
  }

  internal sealed partial class TwelveArgStep3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>
  {
    /// <summary>
    /// Curried function with ten arguments left; TwelveArgStep3 is the last wrapper of this chain
    /// that the code builds.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> clo3;

    internal TwelveArgStep3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> clo3)
    {
      this.clo3 = clo3;
    }

    /// <summary>
    /// This step consumes the third of the twelve arguments and hands back the curried rest.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> Invoke(string arg30)
      => clo3.Invoke(arg30);
  }

  /// <summary>
  /// Final step of the three-argument chain: it holds a one-argument function and produces the
  /// string.
  /// </summary>
  [Serializable]
  internal sealed class ThreeArgStep3 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> clo3;

    internal ThreeArgStep3(FSharpFunc<string, string> clo3)
    {
      this.clo3 = clo3;
    }

    /// <summary>
    /// Delegates directly, so a null or failing result comes straight from the wrapped function.
    /// </summary>
    public override string Invoke(string arg30) => clo3.Invoke(arg30);
  }

  /// <summary>
  /// Middle step of the three-argument chain, reached from ThreeArgStep1.Invoke.
  /// </summary>
  [Serializable]
  internal sealed class ThreeArgStep2 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> clo2;

    internal ThreeArgStep2(FSharpFunc<string, FSharpFunc<string, string>> clo2)
    {
      this.clo2 = clo2;
    }

    /// <summary>
    /// For f(a)(b)(c), calling Invoke with b stores f(a)(b) in a ThreeArgStep3, which then waits
    /// for c.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg20)
      => new ThreeArgStep3(clo2.Invoke(arg20));
  }

  /// <summary>
  /// Entry point of the three-argument chain; ThreeArgStep1(f).Invoke(a).Invoke(b).Invoke(c) gives
  /// the same string as f(a)(b)(c).
  /// </summary>
  [Serializable]
  internal sealed class ThreeArgStep1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

    internal ThreeArgStep1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
    {
      this.clo1 = clo1;
    }

    /// <summary>
    /// Earlier arguments are never stored here; they live inside the partial function that
    /// clo1.Invoke returns.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      => new ThreeArgStep2(clo1.Invoke(arg10));
  }

  /// <summary>
  /// Last link of the four-argument chain; it returns the string itself.
  /// </summary>
  [Serializable]
  internal sealed class FourArgStep4 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> clo4;

    internal FourArgStep4(FSharpFunc<string, string> clo4)
    {
      this.clo4 = clo4;
    }

    public override string Invoke(string arg40) => clo4.Invoke(arg40);
  }

  /// <summary>
  /// Third link of the four-argument chain, holding the function with two arguments left.
  /// </summary>
  [Serializable]
  internal sealed class FourArgStep3 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> clo3;

    internal FourArgStep3(FSharpFunc<string, FSharpFunc<string, string>> clo3)
    {
      this.clo3 = clo3;
    }

    /// <summary>
    /// Passing the third argument leaves one argument, so the result goes into FourArgStep4.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg30)
      => new FourArgStep4(clo3.Invoke(arg30));
  }

  [Serializable]
  internal sealed class FourArgStep2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;

    internal FourArgStep2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
    {
      this.clo2 = clo2;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
      => new FourArgStep3(clo2.Invoke(arg20));
  }

  /// <summary>
  /// Entry of the four-argument chain: four Invoke calls, FourArgStep1 to FourArgStep4, each
  /// consume one argument in order.
  /// </summary>
  [Serializable]
  internal sealed class FourArgStep1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;

    internal FourArgStep1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
    {
      this.clo1 = clo1;
    }

    /// <summary>
    /// Applies the first argument and moves on to FourArgStep2, which holds the function with three
    /// arguments left.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
      => new FourArgStep2(clo1.Invoke(arg10));
  }

  /// <summary>
  /// Last link of the six-argument chain; at this point five arguments are already applied inside
  /// clo6.
  /// </summary>
  [Serializable]
  internal sealed class SixArgStep6 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> clo6;

    internal SixArgStep6(FSharpFunc<string, string> clo6)
    {
      this.clo6 = clo6;
    }

    public override string Invoke(string arg60) => clo6.Invoke(arg60);
  }

  [Serializable]
  internal sealed class SixArgStep5 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> clo5;

    internal SixArgStep5(FSharpFunc<string, FSharpFunc<string, string>> clo5)
    {
      this.clo5 = clo5;
    }

    /// <summary>
    /// After the fifth argument, one remains, so the step wraps the result in SixArgStep6.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg50)
      => new SixArgStep6(clo5.Invoke(arg50));
  }

  [Serializable]
  internal sealed class SixArgStep4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4;

    internal SixArgStep4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4)
    {
      this.clo4 = clo4;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg40)
      => new SixArgStep5(clo4.Invoke(arg40));
  }

  [Serializable]
  internal sealed class SixArgStep3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo3;

    internal SixArgStep3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo3)
    {
      this.clo3 = clo3;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg30)
      => new SixArgStep4(clo3.Invoke(arg30));
  }

  [Serializable]
  internal sealed class SixArgStep2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo2;

    internal SixArgStep2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo2)
    {
      this.clo2 = clo2;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg20)
      => new SixArgStep3(clo2.Invoke(arg20));
  }

  /// <summary>
  /// Entry of the six-argument chain; each step class is numbered after the argument its Invoke
  /// consumes.
  /// </summary>
  [Serializable]
  internal sealed class SixArgStep1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo1;

    internal SixArgStep1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo1)
    {
      this.clo1 = clo1;
    }

    /// <summary>
    /// Applying the first argument gives a five-argument function, carried on by SixArgStep2.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg10)
      => new SixArgStep2(clo1.Invoke(arg10));
  }

  /// <summary>
  /// Builds a key that pairs the captured current flow, which can be None, with a work's name.
  /// </summary>
  [Serializable]
  internal sealed class PairWithCurFlowForRef : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>>
  {
    public FSharpOption<string> curFlow;

    internal PairWithCurFlowForRef(FSharpOption<string> curFlow)
    {
      this.curFlow = curFlow;
    }

    /// <summary>
    /// The flow is copied into the key as is, so works with the same name under different flows
    /// give different keys.
    /// </summary>
    public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w)
      => new Tuple<FSharpOption<string>, string>(curFlow, w.Name);
  }

  /// <summary>
  /// Predicate that selects works whose name equals the captured reference exactly.
  /// </summary>
  [Serializable]
  internal sealed class MatchesRawRef : FSharpFunc<WorkDecl, bool>
  {
    public string rawRef;

    internal MatchesRawRef(string rawRef)
    {
      this.rawRef = rawRef;
    }

    /// <summary>
    /// The static string.Equals uses an ordinal, case-sensitive comparison, so "Pump" and "pump" do
    /// not match.
    /// </summary>
    public override bool Invoke(WorkDecl w) => string.Equals(w.Name, rawRef);
  }

  [Serializable]
  internal sealed class PairWithCurFlowForClean : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>>
  {
    public FSharpOption<string> curFlow;

    internal PairWithCurFlowForClean(FSharpOption<string> curFlow)
    {
      this.curFlow = curFlow;
    }

    public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w)
      => new Tuple<FSharpOption<string>, string>(curFlow, w.Name);
  }

  /// <summary>
  /// Predicate that matches a work once any bracketed parts are removed from its name.
  /// </summary>
  [Serializable]
  internal sealed class MatchesCleanName : FSharpFunc<WorkDecl, bool>
  {
    public string clean;

    internal MatchesCleanName(string clean)
    {
      this.clean = clean;
    }

    /// <summary>
    /// The pattern removes every '[' up to the next ']', so "Pump[2]" becomes "Pump" and "A[x]B[y]"
    /// becomes "AB". An unclosed "Pump[2" stays the same, and "[a[b]]" leaves "]". The captured
    /// value is not stripped, so a clean that contains a bracket pair never matches. Regex.Replace
    /// throws if the work's name is null.
    /// </summary>
    public override bool Invoke(WorkDecl w)
      => string.Equals(Regex.Replace(w.Name, @"\[[^\]]*\]", ""), clean);
  }

  /// <summary>
  /// Builds a key from a given flow declaration, so the flow part is always Some of that flow's
  /// name, never None.
  /// </summary>
  [Serializable]
  internal sealed class PairWithFlowKey : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>>
  {
    public FlowDecl f;

    internal PairWithFlowKey(FlowDecl f)
    {
      this.f = f;
    }

    /// <summary>
    /// Reads f.Name each time the closure runs, not when it is constructed.
    /// </summary>
    public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w)
      => new Tuple<FSharpOption<string>, string>(FSharpOption<string>.Some(f.Name), w.Name);
  }

  /// <summary>
  /// Predicate that keeps works whose name equals the captured leaf name, ordinal and
  /// case-sensitive.
  /// </summary>
  [Serializable]
  internal sealed class MatchesLeaf : FSharpFunc<WorkDecl, bool>
  {
    public string leaf;

    internal MatchesLeaf(string leaf)
    {
      this.leaf = leaf;
    }

    public override bool Invoke(WorkDecl w) => string.Equals(w.Name, leaf);
  }

  [Serializable]
  internal sealed partial class PairWithFlowKeyForLeaf : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>>
  {
    public FlowDecl f;

    internal PairWithFlowKeyForLeaf(FlowDecl f)
    {
      this.f = f;
    }

    /// <summary>
    /// Builds the same kind of tuple key as PairWithFlowKey, so keys made by either closure for one
    /// flow and one work are equal.
    /// </summary>
    public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w)
      => new Tuple<FSharpOption<string>, string>(FSharpOption<string>.Some(f.Name), w.Name);
  }
}
