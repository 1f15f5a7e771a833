/*
 * Builds the text labels and row filters used when rendering host intake rows. ChainStepFormatter
 * and ArrowLabelFormatter each take one Row, read its fields through HostIntake helpers, and join
 * the pieces with an F# printf format. Each format's curried function is wrapped in a chain of
 * CurryStep and PassThrough objects. Every link forwards one string to the format and returns the
 * next link, so the wrappers add no text of their own. The filters are stateless predicates shared
 * through static Instance fields, while CycleForName and ApiForName keep a name to compare
 * against.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.PrintfModule;

namespace Melronor.Host {
  public static partial class HostIntake
  {
    /// <summary>
    /// Last link of the four-argument chain started by CurryStep1. It applies the third string and
    /// returns the format's own final function unwrapped, so the fourth argument goes straight to
    /// the format.
    /// </summary>
    [Serializable]
    internal sealed class CurryStep3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      /// <summary>
      /// Function still waiting for the remaining arguments. The constructor sets it and no code
      /// here changes it afterwards.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurryStep3(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg30)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg30);
        return next;
      }
    }

    /// <summary>
    /// Middle link of the four-argument chain. It applies the second string and wraps what is left
    /// in CurryStep3.
    /// </summary>
    [Serializable]
    internal sealed class CurryStep2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal CurryStep2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg20);
        return new CurryStep3(next);
      }
    }

    /// <summary>
    /// Entry link of the four-argument chain that ChainStepFormatter builds around "%s%s%s%s".
    /// Invoking it with the first string returns a CurryStep2, which then takes the second string.
    /// </summary>
    [Serializable]
    internal sealed class CurryStep1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
      [DebuggerNonUserCode]
      internal CurryStep1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.Inner.Invoke(arg10);
        return new CurryStep2(next);
      }
    }

    /// <summary>
    /// Turns a Row into name, then time, then rule tag, then call graph, each part dropped when it
    /// is empty. Ctx and Rules come from construction and are reused for every row.
    /// </summary>
    [Serializable]
    internal sealed class ChainStepFormatter : FSharpFunc<HostIntake.Row, string>
    {
      /// <summary>
      /// Context passed to timeLabel for each row.
      /// </summary>
      public HostIntake.Ctx ctx;
      public HostIntake.IntakeRules Rules;
      [DebuggerNonUserCode]
      internal ChainStepFormatter(HostIntake.Ctx ctx, HostIntake.IntakeRules rules)
      {
        this.ctx = ctx;
        this.Rules = rules;
      }
      public override string Invoke(HostIntake.Row w)
      {
        string x = HostIntake.timeLabel(this.ctx, w);
        string z;
        // An empty time label produces nothing at all rather than an empty pair of parentheses.
        if (string.Equals(x, ""))
        {
          z = "";
        }
        else
        {
          // Wraps the label in parentheses, for example "5s" becomes "(5s)".
          z = PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("(%s)")).Invoke(x);
        }
        string y = z;
        FSharpList<FSharpList<string>> calls = HostIntake.callsOf(w);
        string c;
        // An F# list has a null TailOrNull only when it is empty, so a row with no calls gets no
        // braces and callDag is not called.
        if (calls.TailOrNull == null)
        {
          c = "";
        }
        else
        {
          c = "{" + HostIntake.callDag(calls) + "}";
        }
        // From here x holds the call-graph text, not the time label. The time label now lives only
        // in y.
        x = c;
        // The four %s slots are filled in call order: name, bracketed time, tag, braced calls.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> format = PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s%s%s%s"));
        CurryStep1 formatter = new CurryStep1(format);
        string tag;
        // Uses an exact, case-sensitive comparison. Any other status, including "Assumed", gets an
        // empty tag.
        if (string.Equals(w.stValue, "assumed"))
        {
          // ruleOption None becomes an empty list and Some r becomes the one-element list [r].
          // ruleTag therefore always receives a list, never null.
          tag = HostIntake.ruleTag(w.ruleOption != null ? FSharpList<string>.Cons(w.ruleOption.Value, FSharpList<string>.Empty) : FSharpList<string>.Empty);
        }
        else
        {
          tag = "";
        }
        // Example: echo gives "pump", the time label is "5s", the status is not "assumed" and
        // there are no calls, so the result is "pump(5s)". If the row had calls, the braced
        // callDag text would follow the parenthesised time.
        return FSharpFunc<string, string>.InvokeFast<string, string, string>(formatter, HostIntake.echo(this.Rules, HostIntake.ReadString(w, "name")), y, tag, x);
      }
    }

    /// <summary>
    /// Keeps rows where optBool reports "manual" as false.
    /// </summary>
    [Serializable]
    internal sealed class ChainPrimaryFilter : FSharpFunc<HostIntake.Row, bool>
    {
      [DebuggerNonUserCode]
      internal ChainPrimaryFilter()
      {
      }
      public override bool Invoke(HostIntake.Row x)
      {
        // Negates optBool, so whatever optBool returns for a missing key decides whether such rows
        // pass.
        return !HostIntake.optBool(x.jsonObj, "manual");
      }
      internal static readonly ChainPrimaryFilter Instance = new ChainPrimaryFilter();
    }

    /// <summary>
    /// Exact complement of ChainPrimaryFilter. For the same optBool result, a row passes exactly
    /// one of the two filters.
    /// </summary>
    [Serializable]
    internal sealed class ChainSecondaryFilter : FSharpFunc<HostIntake.Row, bool>
    {
      [DebuggerNonUserCode]
      internal ChainSecondaryFilter()
      {
      }
      public override bool Invoke(HostIntake.Row x)
      {
        return HostIntake.optBool(x.jsonObj, "manual");
      }
      internal static readonly ChainSecondaryFilter Instance = new ChainSecondaryFilter();
    }

    /// <summary>
    /// Drops only strings equal to "". A null string is not equal to "" and so passes.
    /// </summary>
    [Serializable]
    internal sealed class NonEmptyFilter : FSharpFunc<string, bool>
    {
      [DebuggerNonUserCode]
      internal NonEmptyFilter()
      {
      }
      public override bool Invoke(string s)
      {
        return !string.Equals(s, "");
      }
      internal static readonly NonEmptyFilter Instance = new NonEmptyFilter();
    }

    /// <summary>
    /// Final link of the chain begun by ControllerLineFormatter. It forwards the third string and
    /// returns the format's result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class PassThroughOne : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PassThroughOne(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Second link of the ControllerLineFormatter chain. It applies the second string and wraps the
    /// rest in PassThroughOne.
    /// </summary>
    [Serializable]
    internal sealed class CurryStepTwoStr : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurryStepTwoStr(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg20);
        return new PassThroughOne(next);
      }
    }

    /// <summary>
    /// Entry link of a three-argument chain: first string here, second in CurryStepTwoStr, third in
    /// PassThroughOne. The text is produced only by the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class ControllerLineFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal ControllerLineFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg10);
        return new CurryStepTwoStr(next);
      }
    }

    /// <summary>
    /// Predicate that selects rows whose "sys" field equals the captured name.
    /// </summary>
    [Serializable]
    internal sealed class CycleForName : FSharpFunc<HostIntake.Row, bool>
    {
      public string name;
      [DebuggerNonUserCode]
      internal CycleForName(string name)
      {
        this.name = name;
      }
      public override bool Invoke(HostIntake.Row c)
      {
        // The static string.Equals compares ordinally and case-sensitively. A null name matches
        // only when ReadString also returns null.
        return string.Equals(HostIntake.ReadString(c, "sys"), this.name);
      }
    }

    /// <summary>
    /// Same test as CycleForName, comparing the "sys" field to the captured name, applied to a
    /// different set of rows.
    /// </summary>
    [Serializable]
    internal sealed class ApiForName : FSharpFunc<HostIntake.Row, bool>
    {
      public string name;
      [DebuggerNonUserCode]
      internal ApiForName(string name)
      {
        this.name = name;
      }
      public override bool Invoke(HostIntake.Row a)
      {
        return string.Equals(HostIntake.ReadString(a, "sys"), this.name);
      }
    }

    /// <summary>
    /// Final link of the two-argument chain begun by CurryStepOneAlt. It forwards the second string
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class PassThroughTwo : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PassThroughTwo(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry link of a two-argument chain: it applies the first string and wraps the remaining
    /// function in PassThroughTwo.
    /// </summary>
    [Serializable]
    internal sealed class CurryStepOneAlt : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurryStepOneAlt(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg10);
        return new PassThroughTwo(next);
      }
    }

    /// <summary>
    /// Final link for ArrowLabelFormatter's "(%s→%s)" format. It receives the echoed observe value.
    /// </summary>
    [Serializable]
    internal sealed class PassThroughThree : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PassThroughThree(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Entry link for the "(%s→%s)" format. It takes the echoed command value first and returns
    /// PassThroughThree for the observe value.
    /// </summary>
    [Serializable]
    internal sealed class CurryStepOneBeta : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurryStepOneBeta(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg10);
        return new PassThroughThree(next);
      }
    }

    /// <summary>
    /// Final link of the "%s%s %s" chain. It receives the AssumptionLabel text.
    /// </summary>
    [Serializable]
    internal sealed class PassThroughFour : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PassThroughFour(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Second link of the "%s%s %s" chain. It takes the arrow text and returns PassThroughFour.
    /// </summary>
    [Serializable]
    internal sealed class CurryStepTwoBeta : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurryStepTwoBeta(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg20);
        return new PassThroughFour(next);
      }
    }

    /// <summary>
    /// Entry link of ArrowLabelFormatter's three-slot format. It takes the echoed name and returns
    /// CurryStepTwoBeta.
    /// </summary>
    [Serializable]
    internal sealed class CurryStepOneGamma : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal CurryStepOneGamma(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg10);
        return new CurryStepTwoBeta(next);
      }
    }

    /// <summary>
    /// Labels a Row as its name, an optional command-to-observe arrow, then the assumption label.
    /// Rules and path are fixed at construction.
    /// </summary>
    [Serializable]
    internal sealed class ArrowLabelFormatter : FSharpFunc<HostIntake.Row, string>
    {
      public HostIntake.IntakeRules Rules;
      /// <summary>
      /// Optional path passed to MatchesObserveCommand. It is not read anywhere else in this class.
      /// </summary>
      public FSharpOption<FSharpList<string>> path;
      [DebuggerNonUserCode]
      internal ArrowLabelFormatter(HostIntake.IntakeRules rules, FSharpOption<FSharpList<string>> path)
      {
        this.Rules = rules;
        this.path = path;
      }
      public override string Invoke(HostIntake.Row a)
      {
        string c;
        FSharpFunc<string, FSharpFunc<string, string>> arrowFormat;
        string arrow;
        // When MatchesObserveCommand holds for this path and row, the arrow part is left out
        // entirely.
        if (HostIntake.MatchesObserveCommand(this.path, a))
        {
          arrow = "";
        }
        else
        {
          arrowFormat = PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("(%s→%s)"));
          // Example: command "open" and observe "flow" give "(open→flow)", assuming echo returns
          // its input. Both values pass through echo with the same Rules.
          arrow = FSharpFunc<string, string>.InvokeFast<string>(new CurryStepOneBeta(arrowFormat), HostIntake.echo(this.Rules, HostIntake.ReadString(a, "command")), HostIntake.echo(this.Rules, HostIntake.ReadString(a, "observe")));
        }
        c = arrow;
        // The space between the second and third slots is literal, so the result ends with a space
        // whenever AssumptionLabel returns "".
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s%s %s"));
        CurryStepOneGamma formatter = new CurryStepOneGamma(format);
        // Example: name "valve", arrow "(open→flow)" and assumption label "A" give
        // "valve(open→flow) A". With no arrow and an empty label, the result is "valve ".
        return FSharpFunc<string, string>.InvokeFast<string, string>(formatter, HostIntake.echo(this.Rules, HostIntake.ReadString(a, "name")), c, HostIntake.AssumptionLabel(a));
      }
    }

    /// <summary>
    /// Final link of the CurryStepOneDelta chain. It forwards the third string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class PassThroughFive : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PassThroughFive(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Second link of the CurryStepOneDelta chain. It applies the second string and wraps the rest
    /// in PassThroughFive.
    /// </summary>
    [Serializable]
    internal sealed class CurryStepTwoGamma : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurryStepTwoGamma(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg20);
        return new PassThroughFive(next);
      }
    }

    /// <summary>
    /// Entry link of another three-argument chain with the same shape as CurryStepOneGamma: Delta,
    /// then Gamma, then PassThroughFive.
    /// </summary>
    [Serializable]
    internal sealed class CurryStepOneDelta : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal CurryStepOneDelta(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg10);
        return new CurryStepTwoGamma(next);
      }
    }

    /// <summary>
    /// Final link of the CurryStepOneEpsilon chain. It forwards the third string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class PassThroughSix : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PassThroughSix(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Second link of the CurryStepOneEpsilon chain. It applies the second string and wraps the
    /// rest in PassThroughSix.
    /// </summary>
    [Serializable]
    internal sealed class CurryStepTwoDelta : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurryStepTwoDelta(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg20);
        return new PassThroughSix(next);
      }
    }

    /// <summary>
    /// Entry link of a three-argument chain that runs Epsilon, then CurryStepTwoDelta, then
    /// PassThroughSix.
    /// </summary>
    [Serializable]
    internal sealed class CurryStepOneEpsilon : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal CurryStepOneEpsilon(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg10);
        return new CurryStepTwoDelta(next);
      }
    }

    [Serializable]
    internal sealed partial class EntryLineFormatter : FSharpFunc<HostIntake.Row, string>
    {
      /// <summary>
      /// Rules kept for EntryLineFormatter's row formatting. The constructor stores them without
      /// any check, so a null value is kept as given.
      /// </summary>
      public HostIntake.IntakeRules Rules;
      [DebuggerNonUserCode]
      internal EntryLineFormatter(HostIntake.IntakeRules rules)
      {
        this.Rules = rules;
      }
    }
  }
}
