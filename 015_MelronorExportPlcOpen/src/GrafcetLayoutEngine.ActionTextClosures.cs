/*
 * Function objects deriving from FSharpFunc that filter, select and format Grafcet steps,
 * transitions, actions and partial charts as text. The stateless ones share one static Instance
 * each. The others keep what they need in public fields set by the constructor and read again on
 * every Invoke: a step, a chart, an excluded string or an inner function. All the StringForwarder
 * and StringForwarderFactory pairs behave alike. The factory applies its curried two-string
 * function to the first argument, and the forwarder it returns passes the second argument through.
 * ActionDisplayTextFormatter builds a "%s (%s)" printf formatter and applies it through
 * StringForwarderFactoryK.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcOpen
{
  public static partial class GrafcetLayoutEngine
  {
    internal sealed partial class StepTransitionFilter : FSharpFunc<GrafcetTransition, bool>
    {
      /// <summary>
      /// The step is read from this field on every call, not copied at construction, so assigning
      /// another step later changes which transitions match.
      /// </summary>
      public GrafcetStep Step;

      internal StepTransitionFilter(GrafcetStep step)
      {
        this.Step = step;
      }

      /// <summary>
      /// Passes this step's id as both of listContainsString's first two arguments, together with
      /// FromSteps. A transition matches only when that helper reports a hit and ToSteps is empty,
      /// so a transition that leads on to at least one step is rejected. That ToSteps test is the
      /// only difference from StepTransitionFilter2.
      /// </summary>
      public override bool Invoke(GrafcetTransition t)
      {
        string key = this.Step.stepId;
        return GrafcetLayoutEngine.listContainsString<string>(key, key, t.FromSteps) && ListModule.IsEmpty<string>(t.ToSteps);
      }
    }

    /// <summary>Keeps the transitions leaving this step: the from list names the step id.</summary>
    [Serializable]
    internal sealed class StepTransitionFilter2 : FSharpFunc<GrafcetTransition, bool>
    {
      public GrafcetStep Step;

      internal StepTransitionFilter2(GrafcetStep step)
      {
        this.Step = step;
      }

      /// <summary>
      /// Same FromSteps test as StepTransitionFilter, without the requirement that ToSteps be
      /// empty.
      /// </summary>
      public override bool Invoke(GrafcetTransition t)
      {
        string key = this.Step.stepId;
        return GrafcetLayoutEngine.listContainsString<string>(key, key, t.FromSteps);
      }
    }

    /// <summary>
    /// Pulls a duration expression out of a caption string. Returns None, which F# represents as
    /// null, when neither prefix is present. Both prefix checks are ordinal and case-sensitive, and
    /// a null caption throws at the first StartsWith.
    /// </summary>
    [Serializable]
    internal sealed class DurationTextParser : FSharpFunc<string, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal DurationTextParser()
      {
      }

      public override FSharpOption<string> Invoke(string c)
      {
        if (c.StartsWith("nominal ", StringComparison.Ordinal))
        {
          // 8 is the length of "nominal ", so rest starts just after the space: for "nominal 5s ·
          // wd 10s", rest is "5s · wd 10s".
          string rest = c.Substring(8);
          // The watchdog separator cuts off the tail: in "5s · wd 10s" it sits at index 2, giving
          // "5s". Without a separator the whole rest is kept, and a separator at index 0 yields
          // Some of an empty string rather than None.
          int num = rest.IndexOf(" · wd ", StringComparison.Ordinal);
          string expr;
          if (num >= 0)
          {
            expr = rest.Substring(0, num);
          }
          else
          {
            expr = rest;
          }
          string v = expr;
          return FSharpOption<string>.Some(v);
        }
        if (c.StartsWith("target_dur_ms:", StringComparison.Ordinal))
        {
          // 14 is the length of "target_dur_ms:", so "target_dur_ms:250" gives "250", returned as
          // "250ms". The tail is not checked to be a number, and an empty tail gives just "ms".
          string tail = c.Substring(14);
          return FSharpOption<string>.Some(tail + "ms");
        }
        return null;
      }

      /// <summary>
      /// The parser holds no state, so one shared instance serves every caller.
      /// </summary>
      internal static readonly GrafcetLayoutEngine.DurationTextParser Instance = new GrafcetLayoutEngine.DurationTextParser();
    }

    /// <summary>
    /// Flattens a multi-line action note onto one line.
    /// </summary>
    [Serializable]
    internal sealed class ActionTextJoiner : FSharpFunc<GrafcetAction, string>
    {
      [DebuggerNonUserCode]
      internal ActionTextJoiner()
      {
      }

      public override string Invoke(GrafcetAction a)
      {
        // Each "\n" becomes " + ", so "open valve\nstart pump" reads "open valve + start pump"; a
        // note without line feeds comes back unchanged.
        return a.note.Replace("\n", " + ");
      }

      internal static readonly GrafcetLayoutEngine.ActionTextJoiner Instance = new GrafcetLayoutEngine.ActionTextJoiner();
    }

    /// <summary>
    /// Wraps a one-argument string function and hands each call to it, returning whatever Inner
    /// returns.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarder(FSharpFunc<string, string> clo2)
      {
        // Inner must be non-null, because Invoke dereferences it without a check.
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried adapter: Invoke applies Outer to the first string and wraps the partial function in
    /// a StringForwarder. Outer therefore runs once per first argument, and the second argument
    /// goes straight to the wrapped result.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactory : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactory(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        // Outer runs here, before the wrapper exists, so any work or exception in Outer for the
        // first argument happens on this call rather than when the second argument arrives.
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarder(clo);
      }
    }

    /// <summary>
    /// Same single-argument delegation as StringForwarder; StringForwarderFactoryB produces it.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderB : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderB(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, but the partial result goes into a
    /// StringForwarderB.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryB : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryB(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderB(clo);
      }
    }

    /// <summary>
    /// Same delegation as StringForwarder; created by StringForwarderFactoryC.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderC : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderC(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, producing a StringForwarderC.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryC : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryC(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderC(clo);
      }
    }

    /// <summary>
    /// Same delegation as StringForwarder; created by StringForwarderFactoryD.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderD : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderD(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, producing a StringForwarderD.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryD : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryD(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderD(clo);
      }
    }

    /// <summary>
    /// Builds an action's header text for the captured chart and step. The option from
    /// formatActionHeaderForView is returned as is, None included.
    /// </summary>
    [Serializable]
    internal sealed class ActionHeaderFormatter : FSharpFunc<GrafcetAction, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal ActionHeaderFormatter(GrafcetPartialChart ch, GrafcetStep st)
      {
        this.Chart = ch;
        this.Step = st;
      }

      public GrafcetPartialChart Chart;

      public GrafcetStep Step;

      public override FSharpOption<string> Invoke(GrafcetAction a)
      {
        // Only the step id and the action's action field are passed on, so the note and other
        // fields of the action play no part in the header.
        return GrafcetDisplayNotation.formatActionHeaderForView(this.Chart, this.Step.stepId, a.action);
      }
    }

    /// <summary>
    /// Predicate that keeps every string except the captured one.
    /// </summary>
    [Serializable]
    internal sealed class StringInequalityPredicate : FSharpFunc<string, bool>
    {
      [DebuggerNonUserCode]
      internal StringInequalityPredicate(string x)
      {
        this.Excluded = x;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public string Excluded;

      public override bool Invoke(string y)
      {
        // Static string.Equals compares ordinally and case-sensitively and accepts nulls. With
        // Excluded "S1", "S1" gives false while "s1" and "S2" give true; a null Excluded rejects
        // only null.
        return !string.Equals(this.Excluded, y);
      }
    }

    /// <summary>
    /// Same delegation as StringForwarder; created by StringForwarderFactoryE.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderE : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderE(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, producing a StringForwarderE.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryE : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryE(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderE(clo);
      }
    }

    /// <summary>
    /// Same delegation as StringForwarder; created by StringForwarderFactoryF.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderF : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderF(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, producing a StringForwarderF.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryF : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryF(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderF(clo);
      }
    }

    /// <summary>
    /// Same delegation as StringForwarder; created by StringForwarderFactoryG.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderG : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderG(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, producing a StringForwarderG.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryG : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryG(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderG(clo);
      }
    }

    /// <summary>
    /// Same delegation as StringForwarder; created by StringForwarderFactoryH.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderH : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderH(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, producing a StringForwarderH.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryH : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryH(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderH(clo);
      }
    }

    /// <summary>
    /// Same delegation as StringForwarder; created by StringForwarderFactoryI.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderI : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderI(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, producing a StringForwarderI.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryI : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryI(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderI(clo);
      }
    }

    /// <summary>
    /// Same delegation as StringForwarder; created by StringForwarderFactoryJ.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderJ : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderJ(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, producing a StringForwarderJ.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryJ : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryJ(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderJ(clo);
      }
    }

    /// <summary>
    /// Matches charts whose category is exactly "MACRO_EXPANSION" by ordinal comparison; a null or
    /// differently cased category does not match.
    /// </summary>
    [Serializable]
    internal sealed class MacroExpansionChartPredicate : FSharpFunc<GrafcetPartialChart, bool>
    {
      [DebuggerNonUserCode]
      internal MacroExpansionChartPredicate()
      {
      }

      public override bool Invoke(GrafcetPartialChart c)
      {
        return string.Equals(c.categoryValue, "MACRO_EXPANSION");
      }

      internal static readonly GrafcetLayoutEngine.MacroExpansionChartPredicate Instance = new GrafcetLayoutEngine.MacroExpansionChartPredicate();
    }

    [Serializable]
    internal sealed class MacroEntryStepPredicate : FSharpFunc<GrafcetStep, bool>
    {
      [DebuggerNonUserCode]
      internal MacroEntryStepPredicate()
      {
      }

      /// <summary>
      /// Either test is enough: a step counts as a macro entry when its kind is MacroEntryStep or
      /// when its role is exactly "MACRO_ENTRY", so the role string alone can mark one.
      /// </summary>
      public override bool Invoke(GrafcetStep s)
      {
        return s.kind.Equals(GrafcetStepKind.MacroEntryStep, LanguagePrimitives.GenericEqualityComparer) || string.Equals(s.role, "MACRO_ENTRY");
      }

      internal static readonly GrafcetLayoutEngine.MacroEntryStepPredicate Instance = new GrafcetLayoutEngine.MacroEntryStepPredicate();
    }

    [Serializable]
    internal sealed class MacroExitStepPredicate : FSharpFunc<GrafcetStep, bool>
    {
      [DebuggerNonUserCode]
      internal MacroExitStepPredicate()
      {
      }

      public override bool Invoke(GrafcetStep s)
      {
        // Mirrors the entry predicate: kind MacroExitStep or role exactly "MACRO_EXIT" is enough
        // on its own.
        return s.kind.Equals(GrafcetStepKind.MacroExitStep, LanguagePrimitives.GenericEqualityComparer) || string.Equals(s.role, "MACRO_EXIT");
      }

      internal static readonly GrafcetLayoutEngine.MacroExitStepPredicate Instance = new GrafcetLayoutEngine.MacroExitStepPredicate();
    }

    [Serializable]
    internal sealed class NonMacroStepPredicate : FSharpFunc<GrafcetStep, bool>
    {
      [DebuggerNonUserCode]
      internal NonMacroStepPredicate()
      {
      }

      public override bool Invoke(GrafcetStep s)
      {
        // Only kind is checked here, not role. A step marked as entry or exit solely through its
        // role string therefore passes this predicate and also matches the entry or exit
        // predicate.
        return (!s.kind.Equals(GrafcetStepKind.MacroEntryStep, LanguagePrimitives.GenericEqualityComparer)) && !s.kind.Equals(GrafcetStepKind.MacroExitStep, LanguagePrimitives.GenericEqualityComparer);
      }

      internal static readonly GrafcetLayoutEngine.NonMacroStepPredicate Instance = new GrafcetLayoutEngine.NonMacroStepPredicate();
    }

    /// <summary>
    /// Same delegation as StringForwarder; StringForwarderFactoryK produces it for
    /// ActionDisplayTextFormatter.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderK : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderK(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same curried wrapping as StringForwarderFactory, producing a StringForwarderK.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderFactoryK : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerNonUserCode]
      internal StringForwarderFactoryK(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Outer = clo1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo = this.Outer.Invoke(arg10);
        return new GrafcetLayoutEngine.StringForwarderK(clo);
      }
    }

    [Serializable]
    internal sealed class ActionDisplayTextFormatter : FSharpFunc<GrafcetAction, string>
    {
      [DebuggerNonUserCode]
      internal ActionDisplayTextFormatter()
      {
      }

      /// <summary>
      /// Appends the target duration to the note in parentheses unless the note already shows it.
      /// </summary>
      public override string Invoke(GrafcetAction a)
      {
        FSharpOption<string> act = a.target_dur_ms;
        // A null option is None, and the plain note is returned.
        if (act != null)
        {
          string str = act.Value;
          bool flag;
          // A blank duration counts as absent. The ordinal substring test avoids showing it twice:
          // note "wait 500 ms" with target "500" stays as is, while note "heat" with target "500"
          // becomes "heat (500)".
          if (!string.IsNullOrWhiteSpace(str))
          {
            flag = !a.note.Contains(str, StringComparison.Ordinal);
          }
          else
          {
            flag = false;
          }
          if (flag)
          {
            string str2 = act.Value;
            // The printf format yields a curried function of two strings. Wrapped in
            // StringForwarderFactoryK, InvokeFast supplies the note and then the duration as the
            // two %s values. No "ms" unit is added here, unlike in DurationTextParser.
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"));
            return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactoryK(format), a.note, str2);
          }
        }
        return a.note;
      }

      /// <summary>
      /// No state is kept, so a single shared instance is reused.
      /// </summary>
      internal static readonly GrafcetLayoutEngine.ActionDisplayTextFormatter Instance = new GrafcetLayoutEngine.ActionDisplayTextFormatter();
    }

    [Serializable]
    internal sealed class LastTransitionSelector : FSharpFunc<FSharpList<GrafcetTransition>, FSharpOption<GrafcetTransition>>
    {
      [DebuggerNonUserCode]
      internal LastTransitionSelector()
      {
      }

      /// <summary>
      /// Returns the last transition of the list, or None for an empty list. An F# list must be
      /// walked to its end, so the cost grows with its length.
      /// </summary>
      public override FSharpOption<GrafcetTransition> Invoke(FSharpList<GrafcetTransition> list)
      {
        return ListModule.TryLast<GrafcetTransition>(list);
      }

      internal static readonly GrafcetLayoutEngine.LastTransitionSelector Instance = new GrafcetLayoutEngine.LastTransitionSelector();
    }

    [Serializable]
    internal sealed class ReceptivityFormatter : FSharpFunc<GrafcetTransition, string>
    {
      [DebuggerNonUserCode]
      internal ReceptivityFormatter(GrafcetPartialChart chart)
      {
        this.chart = chart;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public GrafcetPartialChart chart;

      /// <summary>
      /// Passes the captured chart and the whole transition to formatReceptivityForView; unlike
      /// ActionHeaderFormatter, the result is a plain string, not an option.
      /// </summary>
      public override string Invoke(GrafcetTransition tr)
      {
        return GrafcetDisplayNotation.formatReceptivityForView(this.chart, tr);
      }
    }

    /// <summary>
    /// Same single-argument delegation as the other string forwarders: Invoke returns Inner's
    /// result for its argument.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderL : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal StringForwarderL(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }
  }
}
