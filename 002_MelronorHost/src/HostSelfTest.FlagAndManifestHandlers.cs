/*
 * Adapts curried F# functions for the host self-test. Each wrapper stores an inner curried
 * function. Its Invoke applies that function to one argument and wraps the partial result in the
 * wrapper for the remaining arguments, ending in a forwarder that returns the final Unit or
 * string. A formatter turns (path, bytes, sha256) tuples into JSON object text, and a projection
 * reshapes WorkDecl records into name-keyed pairs. Three matchers test Diagnostic code and
 * spec-code pairs. Wrappers share no state beyond their stored function, so callers only need to
 * supply arguments in the order the chain defines.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
namespace Melronor.Host
{
  public static partial class HostSelfTest
  {
    internal sealed partial class BindIntPhaseDouble : FSharpFunc<int, FSharpFunc<Phase, FSharpFunc<double, Unit>>>
    {
      /// <summary>
      /// Stores the curried int→Phase→double function whose first argument is supplied in Invoke;
      /// the debugger steps over this constructor.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      internal BindIntPhaseDouble(FSharpFunc<int, FSharpFunc<Phase, FSharpFunc<double, Unit>>> partialFunc)
      {
        this.Partial = partialFunc;
      }
      
      /// <summary>
      /// Applies the stored function to the index only, then hands the Phase→double remainder to
      /// PhaseDurationHandler, so a call with (2, phase, 0.5) reaches the stored function in three
      /// single-argument steps: here, then PhaseDurationHandler, then DurationHandler2.
      /// </summary>
      public override FSharpFunc<Phase, FSharpFunc<double, Unit>> Invoke(int index)
      {
        FSharpFunc<Phase, FSharpFunc<double, Unit>> next = Partial.Invoke(index);
        return new HostSelfTest.PhaseDurationHandler(next);
      }
    }
    [Serializable]
    internal sealed class FlagHandler : FSharpFunc<bool, Unit>
    {
      /// <summary>
      /// Hidden from debugger variable views; holds the bool→Unit function that receives the last
      /// flag.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<bool, Unit> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal FlagHandler(FSharpFunc<bool, Unit> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Last link of the flag chain: forwards the second flag unchanged and returns the Unit the
      /// inner function produces.
      /// </summary>
      public override Unit Invoke(bool flag)
      {
        return innerFunc.Invoke(flag);
      }
    }
    [Serializable]
    internal sealed class FlagPairHandler : FSharpFunc<bool, FSharpFunc<bool, Unit>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<bool, FSharpFunc<bool, Unit>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal FlagPairHandler(FSharpFunc<bool, FSharpFunc<bool, Unit>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies the first flag and wraps the resulting one-argument function in FlagHandler, which
      /// takes the second flag.
      /// </summary>
      public override FSharpFunc<bool, Unit> Invoke(bool flag)
      {
        FSharpFunc<bool, Unit> next = innerFunc.Invoke(flag);
        return new HostSelfTest.FlagHandler(next);
      }
    }
    [Serializable]
    internal sealed class IndexedFlagPairHandler : FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, Unit>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, Unit>>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IndexedFlagPairHandler(FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, Unit>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Entry of the int→bool→bool chain: calling with (3, true, false) applies 3 here, true in
      /// FlagPairHandler and false in FlagHandler, each step invoking its inner function with
      /// exactly one value.
      /// </summary>
      public override FSharpFunc<bool, FSharpFunc<bool, Unit>> Invoke(int index)
      {
        FSharpFunc<bool, FSharpFunc<bool, Unit>> next = innerFunc.Invoke(index);
        return new HostSelfTest.FlagPairHandler(next);
      }
    }
    [Serializable]
    internal sealed class DurationHandler2 : FSharpFunc<double, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<double, Unit> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal DurationHandler2(FSharpFunc<double, Unit> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Forwards the double to the inner function; it is the step reached after
      /// PhaseDurationHandler has applied the phase.
      /// </summary>
      public override Unit Invoke(double value)
      {
        return innerFunc.Invoke(value);
      }
    }
    [Serializable]
    internal sealed class PhaseDurationHandler : FSharpFunc<Phase, FSharpFunc<double, Unit>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<Phase, FSharpFunc<double, Unit>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal PhaseDurationHandler(FSharpFunc<Phase, FSharpFunc<double, Unit>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies the phase and wraps the double-taking remainder in DurationHandler2.
      /// </summary>
      public override FSharpFunc<double, Unit> Invoke(Phase phase)
      {
        FSharpFunc<double, Unit> next = innerFunc.Invoke(phase);
        return new HostSelfTest.DurationHandler2(next);
      }
    }
    [Serializable]
    internal sealed class IndexedPhaseDurationHandler : FSharpFunc<int, FSharpFunc<Phase, FSharpFunc<double, Unit>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<Phase, FSharpFunc<double, Unit>>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IndexedPhaseDurationHandler(FSharpFunc<int, FSharpFunc<Phase, FSharpFunc<double, Unit>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Same shape as BindIntPhaseDouble, but the function is kept in innerFunc; applies the index
      /// and continues through PhaseDurationHandler.
      /// </summary>
      public override FSharpFunc<Phase, FSharpFunc<double, Unit>> Invoke(int index)
      {
        FSharpFunc<Phase, FSharpFunc<double, Unit>> next = innerFunc.Invoke(index);
        return new HostSelfTest.PhaseDurationHandler(next);
      }
    }
    [Serializable]
    internal sealed class SecondDurationHandler : FSharpFunc<double, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<double, Unit> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal SecondDurationHandler(FSharpFunc<double, Unit> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Final step of every double chain here: DoubleDurationHandler, TripleDoubleHandler,
      /// QuadDoubleHandler and QuintDoubleHandler all end by calling this with the last double.
      /// </summary>
      public override Unit Invoke(double value)
      {
        return innerFunc.Invoke(value);
      }
    }
    [Serializable]
    internal sealed class DoubleDurationHandler : FSharpFunc<double, FSharpFunc<double, Unit>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<double, Unit>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal DoubleDurationHandler(FSharpFunc<double, FSharpFunc<double, Unit>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies the first of two doubles and returns SecondDurationHandler to take the second.
      /// </summary>
      public override FSharpFunc<double, Unit> Invoke(double value)
      {
        FSharpFunc<double, Unit> next = innerFunc.Invoke(value);
        return new HostSelfTest.SecondDurationHandler(next);
      }
    }
    [Serializable]
    internal sealed class TripleDoubleHandler : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal TripleDoubleHandler(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies one double and steps down to DoubleDurationHandler, leaving two doubles to supply.
      /// </summary>
      public override FSharpFunc<double, FSharpFunc<double, Unit>> Invoke(double value)
      {
        FSharpFunc<double, FSharpFunc<double, Unit>> next = innerFunc.Invoke(value);
        return new HostSelfTest.DoubleDurationHandler(next);
      }
    }
    [Serializable]
    internal sealed class QuadDoubleHandler : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal QuadDoubleHandler(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies one double and steps down to TripleDoubleHandler, leaving three doubles to supply.
      /// </summary>
      public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>> Invoke(double value)
      {
        FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>> next = innerFunc.Invoke(value);
        return new HostSelfTest.TripleDoubleHandler(next);
      }
    }
    [Serializable]
    internal sealed class QuintDoubleHandler : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal QuintDoubleHandler(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Entry of the five-double chain. For (1.0, 2.0, 3.0, 4.0, 5.0), Quint, Quad, Triple and
      /// Double each apply one value in turn. SecondDurationHandler then passes 5.0 and returns the
      /// inner Unit.
      /// </summary>
      public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>> Invoke(double value)
      {
        FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, Unit>>>> next = innerFunc.Invoke(value);
        return new HostSelfTest.QuadDoubleHandler(next);
      }
    }
    [Serializable]
    internal sealed class StringTransform : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringTransform(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Returns the inner function's string unchanged; it is the last step of the three-string
      /// chain.
      /// </summary>
      public override string Invoke(string text)
      {
        return innerFunc.Invoke(text);
      }
    }
    [Serializable]
    internal sealed class StringPairTransform : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringPairTransform(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies the first of the two remaining strings and wraps the rest in StringTransform.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string text)
      {
        FSharpFunc<string, string> next = innerFunc.Invoke(text);
        return new HostSelfTest.StringTransform(next);
      }
    }
    [Serializable]
    internal sealed class StringTripleTransform : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringTripleTransform(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Entry of the string→string→string→string chain, applying one string per wrapper: here,
      /// then StringPairTransform, then StringTransform.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = innerFunc.Invoke(text);
        return new HostSelfTest.StringPairTransform(next);
      }
    }
    [Serializable]
    internal sealed class StringSuffixTransform : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringSuffixTransform(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// In ManifestEntryFormatter this step receives the escaped hash and returns the complete
      /// JSON text.
      /// </summary>
      public override string Invoke(string text)
      {
        return innerFunc.Invoke(text);
      }
    }
    [Serializable]
    internal sealed class LongStringTransform : FSharpFunc<long, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, string>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal LongStringTransform(FSharpFunc<long, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies the byte count and wraps the remaining string step in StringSuffixTransform.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(long number)
      {
        FSharpFunc<string, string> next = innerFunc.Invoke(number);
        return new HostSelfTest.StringSuffixTransform(next);
      }
    }
    [Serializable]
    internal sealed class StringLongStringTransform : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringLongStringTransform(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies the leading string, which is the escaped path in ManifestEntryFormatter, and wraps
      /// the long→string→string remainder in LongStringTransform.
      /// </summary>
      public override FSharpFunc<long, FSharpFunc<string, string>> Invoke(string text)
      {
        FSharpFunc<long, FSharpFunc<string, string>> next = innerFunc.Invoke(text);
        return new HostSelfTest.LongStringTransform(next);
      }
    }
    [Serializable]
    internal sealed class ManifestEntryFormatter : FSharpFunc<System.Tuple<string, long, string>, string>
    {
      /// <summary>
      /// The formatter holds no fields, so one shared instance serves every call.
      /// </summary>
      internal static readonly ManifestEntryFormatter Instance = new ManifestEntryFormatter();
      [System.Diagnostics.DebuggerNonUserCode]
      internal ManifestEntryFormatter() { }
      
      public override string Invoke(System.Tuple<string, long, string> tupledArg)
      {
        // Item1, Item2 and Item3 are read by position, so callers must build the tuple as (path,
        // byte count, hash).
        string path = tupledArg.Item1;
        long bytes = tupledArg.Item2;
        string sha256 = tupledArg.Item3;
        // The format yields a curried string→long→string→string; "%d" takes the long as-is, so a
        // byte count above int range is written in full. Path and hash have backslashes and
        // quotes escaped first, so the JSON object stays valid.
        FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>, Unit, string, string, System.Tuple<string, long, string>>("{\"path\":\"%s\",\"bytes\":%d,\"sha256\":\"%s\"}"));
        // InvokeFast supplies all three arguments. Because StringLongStringTransform is an
        // ordinary single-argument closure, they are applied one at a time through
        // LongStringTransform and StringSuffixTransform. For ("a.bin", 12, "ff") the result is
        // {"path":"a.bin","bytes":12,"sha256":"ff"}.
        return FSharpFunc<string, long>.InvokeFast<string, string>(new StringLongStringTransform(format), EscapeJson(path), bytes, EscapeJson(sha256));
      }
      
      /// <summary>
      /// Backslashes are doubled before quotes are escaped. In the reverse order, the backslash
      /// added for a quote would itself be doubled, turning a"b into a\\"b instead of a\"b. A null
      /// input comes back as null.
      /// </summary>
      private static string EscapeJson(string text)
      {
        return text == null ? null : text.Replace("\\", "\\\\").Replace("\"", "\\\"");
      }
    }
    [Serializable]
    internal sealed class WorkDeclProjection : FSharpFunc<WorkDecl, System.Tuple<string, System.Tuple<int, ActionPolicy>>>
    {
      internal static readonly WorkDeclProjection Instance = new WorkDeclProjection();
      [System.Diagnostics.DebuggerNonUserCode]
      internal WorkDeclProjection() { }
      
      public override System.Tuple<string, System.Tuple<int, ActionPolicy>> Invoke(WorkDecl w)
      {
        // Reshapes a WorkDecl into (Name, (DurationMs, Action)); the inner pair has the same type
        // as the values of the map PolicyMapSink takes, with Name in key position.
        return Tuple.Create<string, System.Tuple<int, ActionPolicy>>(w.Name, Tuple.Create<int, ActionPolicy>(w.DurationMs, w.Action));
      }
    }
    [Serializable]
    internal sealed class StringSink : FSharpFunc<string, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, Unit> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringSink(FSharpFunc<string, Unit> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Passes the string to the inner function after the policy map has already been applied.
      /// </summary>
      public override Unit Invoke(string text)
      {
        return innerFunc.Invoke(text);
      }
    }
    [Serializable]
    internal sealed class PolicyMapSink : FSharpFunc<FSharpMap<string, System.Tuple<int, ActionPolicy>>, FSharpFunc<string, Unit>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<FSharpMap<string, System.Tuple<int, ActionPolicy>>, FSharpFunc<string, Unit>> innerFunc;
      [System.Diagnostics.DebuggerNonUserCode]
      internal PolicyMapSink(FSharpFunc<FSharpMap<string, System.Tuple<int, ActionPolicy>>, FSharpFunc<string, Unit>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies the policy map first and wraps the string-taking remainder in StringSink, so the
      /// map must be supplied before the string.
      /// </summary>
      public override FSharpFunc<string, Unit> Invoke(FSharpMap<string, System.Tuple<int, ActionPolicy>> policies)
      {
        FSharpFunc<string, Unit> next = innerFunc.Invoke(policies);
        return new HostSelfTest.StringSink(next);
      }
    }
    [Serializable]
    internal sealed class Ds2E024Matcher : FSharpFunc<Diagnostic, bool>
    {
      /// <summary>
      /// The matcher is stateless, so a single shared instance is used.
      /// </summary>
      internal static readonly Ds2E024Matcher Instance = new Ds2E024Matcher();
      [System.Diagnostics.DebuggerNonUserCode]
      internal Ds2E024Matcher() { }
      
      public override bool Invoke(Diagnostic d)
      {
        // True only when the code is DS2-E024 and the spec code is DS2-E302, both compared as
        // exact, case-sensitive strings; a null on either property simply fails the match.
        if (string.Equals(d.Code, "DS2-E024"))
        {
          return string.Equals(d.SpecCode, "DS2-E302");
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class Ds2E019E401Matcher : FSharpFunc<Diagnostic, bool>
    {
      internal static readonly Ds2E019E401Matcher Instance = new Ds2E019E401Matcher();
      [System.Diagnostics.DebuggerNonUserCode]
      internal Ds2E019E401Matcher() { }
      
      public override bool Invoke(Diagnostic d)
      {
        // Accepts DS2-E019 only when it is paired with spec code DS2-E401; the same code with any
        // other spec code, DS2-E402 included, yields false here.
        if (string.Equals(d.Code, "DS2-E019"))
        {
          return string.Equals(d.SpecCode, "DS2-E401");
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class Ds2E019E402Matcher : FSharpFunc<Diagnostic, bool>
    {
      internal static readonly Ds2E019E402Matcher Instance = new Ds2E019E402Matcher();
      [System.Diagnostics.DebuggerNonUserCode]
      internal Ds2E019E402Matcher() { }
      
      public override bool Invoke(Diagnostic d)
      {
        // Counterpart of Ds2E019E401Matcher: the code must again be DS2-E019, but only spec code
        // DS2-E402 is accepted.
        if (string.Equals(d.Code, "DS2-E019"))
        {
          return string.Equals(d.SpecCode, "DS2-E402");
        }
        return false;
      }
    }
    [Serializable]
    internal sealed partial class DiagnosticPredicate : FSharpFunc<Diagnostic, bool>
    {
      /// <summary>
      /// The constructor takes no arguments, so this predicate captures no values when it is
      /// created.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      internal DiagnosticPredicate() { }
    }
  }
}
