/*
 * Defines small F# function objects: curried wrappers that apply an inner string or int function
 * one argument at a time, a filter that keeps stations inside a safety zone padded by 0.8,
 * projections over (name, station) pairs and edge triples, and predicates that pick the start and
 * end steps of a flow. FlowEdgeMapper resolves a FlowEdgeSpec's source and target ids into an
 * optional (step, targets, kind) triple. EdgeSourceSelector and EdgeTargetSelector read the parts
 * of those triples. The start and end finders test a step against source, target and reachable
 * sets given to their constructors. The finders keep references to those sets and read them on
 * every call, so each answer reflects what the sets hold at that moment, including any later
 * additions to the mutable reachable HashSet. The stateless selectors each expose one shared
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.Export.AasxBundle;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using static Microsoft.FSharp.Core.Operators;
using ZString = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.Unit, string, Microsoft.FSharp.Core.Unit>;
using ZString1 = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.Unit, string, Microsoft.FSharp.Core.Unit>;
using ZString2 = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.Unit, string, Microsoft.FSharp.Core.Unit>;

namespace Melronor.Host;

public static partial class HostSceneFromMedia
{
  [Serializable]
  internal sealed partial class IntFuncWrapperBare : FSharpFunc<int, string>
  {
    /// <summary>
    /// Returns whatever Inner gives for the int, so calling this wrapper gives the same result as
    /// calling Inner directly.
    /// </summary>
    public override string Invoke(int arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// A curried two-step function. The string goes to Inner first, and the partial result is wrapped
  /// so the int supplied later reaches the same inner function. Applying "a" and then 3 yields
  /// exactly Inner("a")(3).
  /// </summary>
  [Serializable]
  internal sealed class StringToIntStringCurry : FSharpFunc<string, FSharpFunc<int, string>>
  {
    /// <summary>
    /// Hidden from debugger variable windows; this is the two-argument function that does the
    /// actual work.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;

    [DebuggerNonUserCode]
    internal StringToIntStringCurry(FSharpFunc<string, FSharpFunc<int, string>> inner)
    {
      this.Inner = inner;
    }

    /// <summary>
    /// Inner runs as soon as the string arrives, so any work or exception inside it happens at this
    /// first step rather than when the int is supplied.
    /// </summary>
    public override FSharpFunc<int, string> Invoke(string arg10)
    {
      FSharpFunc<int, string> next = Inner.Invoke(arg10);
      // Wrapping changes only the runtime type of the returned function, not its result.
      return new IntFuncWrapperBare(next);
    }
  }

  /// <summary>
  /// Single-argument pass-through that forms the second stage returned by InterruptFlowFormatter.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarder : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringForwarder(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Applies Inner to two strings in stages, like StringToIntStringCurry. The first string is
  /// applied now, and the second reaches the partial result through StringForwarder.
  /// </summary>
  [Serializable]
  internal sealed class InterruptFlowFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal InterruptFlowFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> next = Inner.Invoke(arg10);
      return new StringForwarder(next);
    }
  }

  /// <summary>
  /// Second-stage pass-through returned by ApiOutputFormatter.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderTwo : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringForwarderTwo(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Curried wrapper for two strings: calling Invoke(x) and then Invoke(y) on the result equals
  /// Inner.Invoke(x).Invoke(y).
  /// </summary>
  [Serializable]
  internal sealed class ApiOutputFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ApiOutputFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> next = Inner.Invoke(arg10);
      return new StringForwarderTwo(next);
    }
  }

  /// <summary>
  /// Second-stage pass-through returned by ApiInputFormatter.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderThree : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringForwarderThree(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Applies two strings in stages, like ApiOutputFormatter, but ends in StringForwarderThree.
  /// </summary>
  [Serializable]
  internal sealed class ApiInputFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ApiInputFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> next = Inner.Invoke(arg10);
      return new StringForwarderThree(next);
    }
  }

  /// <summary>
  /// Int pass-through that forms the second stage returned by StringToIntCurry.
  /// </summary>
  [Serializable]
  internal sealed class IntForwarderTwo : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;

    [DebuggerNonUserCode]
    internal IntForwarderTwo(FSharpFunc<int, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(int arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Curried string-then-int wrapper, built the same way as StringToIntStringCurry but with
  /// IntForwarderTwo as its second stage.
  /// </summary>
  [Serializable]
  internal sealed class StringToIntCurry : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;

    [DebuggerNonUserCode]
    internal StringToIntCurry(FSharpFunc<string, FSharpFunc<int, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<int, string> Invoke(string arg10)
    {
      FSharpFunc<int, string> next = Inner.Invoke(arg10);
      return new IntForwarderTwo(next);
    }
  }

  /// <summary>
  /// Second-stage pass-through returned by FlowArrowFormatter.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderFour : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringForwarderFour(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Applies two strings in stages; the first string goes to Inner immediately, and the remaining
  /// function is wrapped in StringForwarderFour.
  /// </summary>
  [Serializable]
  internal sealed class FlowArrowFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal FlowArrowFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> next = Inner.Invoke(arg10);
      return new StringForwarderFour(next);
    }
  }

  /// <summary>
  /// Second-stage pass-through returned by ApiStepFormatter.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderFive : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringForwarderFive(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Applies two strings in stages; the result after both arguments equals Inner applied to both.
  /// </summary>
  [Serializable]
  internal sealed class ApiStepFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ApiStepFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> next = Inner.Invoke(arg10);
      return new StringForwarderFive(next);
    }
  }

  /// <summary>
  /// Maps a (name, station) pair to its string half and ignores the station. It has no fields, so
  /// the shared Instance can serve every caller.
  /// </summary>
  [Serializable]
  internal sealed class StationKeySelector : FSharpFunc<Tuple<string, ResolvedStation>, string>
  {
    [DebuggerNonUserCode]
    internal StationKeySelector()
    {
    }

    public override string Invoke(Tuple<string, ResolvedStation> tupledArg)
    {
      return tupledArg.Item1;
    }

    internal static readonly StationKeySelector Instance = new StationKeySelector();
  }

  /// <summary>
  /// Keeps a (name, station) pair when the station's X and Z both lie within the zone's bounds,
  /// widened by 0.8 on each side. The Y coordinate (Item2) is never checked.
  /// </summary>
  [Serializable]
  internal sealed class SafetyZoneFilter : FSharpFunc<Tuple<string, ResolvedStation>, bool>
  {
    public SafetyZoneSpec Zone;

    [DebuggerNonUserCode]
    internal SafetyZoneFilter(SafetyZoneSpec zone)
    {
      this.Zone = zone;
    }

    public override bool Invoke(Tuple<string, ResolvedStation> tupledArg)
    {
      ResolvedStation station = tupledArg.Item2;
      // Position is read as an (X, Y, Z) tuple: Item1 is tested against the X bounds and Item3
      // against the Z bounds.
      Tuple<double, double, double> position = station.position;
      double z = position.Item3;
      double x = position.Item1;
      // The bounds are inclusive and padded by 0.8. For example, with MinXValue 2 and MaxXValue 5,
      // an x of 1.5 or 5.5 passes, but 6.0 fails. The Z check then applies the same padding to
      // MinZValue and MaxZValue.
      if (x >= (Zone.MinXValue - 0.8) && x <= (Zone.MaxXValue + 0.8) && z >= (Zone.MinZValue - 0.8))
        return z <= (Zone.MaxZValue + 0.8);
      // Reached when X falls outside its padded range or Z is below its padded minimum.
      return false;
    }
  }

  /// <summary>
  /// Second-stage pass-through returned by StringToStringCurrySix.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderSix : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringForwarderSix(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Applies two strings in stages and wraps the remaining function in StringForwarderSix.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringCurrySix : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal StringToStringCurrySix(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> next = Inner.Invoke(arg10);
      return new StringForwarderSix(next);
    }
  }

  /// <summary>
  /// Final stage of the four-string chain started by StringToCurriedTripleCurry; it applies the
  /// fourth string.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderSeven : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringForwarderSeven(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg40)
    {
      return Inner.Invoke(arg40);
    }
  }

  /// <summary>
  /// Third stage of the four-string chain: applies the third string and hands off to
  /// StringForwarderSeven.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringCurrySeven : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal StringToStringCurrySeven(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string arg30)
    {
      FSharpFunc<string, string> next = Inner.Invoke(arg30);
      return new StringForwarderSeven(next);
    }
  }

  /// <summary>
  /// Second stage of the four-string chain: applies the second string and hands off to
  /// StringToStringCurrySeven.
  /// </summary>
  [Serializable]
  internal sealed class StringToCurriedPairCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

    [DebuggerNonUserCode]
    internal StringToCurriedPairCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg20);
      return new StringToStringCurrySeven(next);
    }
  }

  /// <summary>
  /// Four-argument curried chain. Each stage applies one string to the function it holds and wraps
  /// the rest in the next class: this class, then StringToCurriedPairCurry, then
  /// StringToStringCurrySeven, then StringForwarderSeven. Four successive calls therefore yield
  /// Inner(a)(b)(c)(d).
  /// </summary>
  [Serializable]
  internal sealed class StringToCurriedTripleCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

    [DebuggerNonUserCode]
    internal StringToCurriedTripleCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
    {
      this.Inner = inner;
    }

    /// <summary>
    /// Each intermediate call to Inner happens as its argument arrives, so a partly applied chain
    /// can be stored and completed later.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg10);
      return new StringToCurriedPairCurry(next);
    }
  }

  /// <summary>
  /// Second-stage pass-through returned by StepInvocationFormatter.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderEight : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringForwarderEight(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Applies two strings in stages and wraps the remaining function in StringForwarderEight.
  /// </summary>
  [Serializable]
  internal sealed class StepInvocationFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal StepInvocationFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> next = Inner.Invoke(arg10);
      return new StringForwarderEight(next);
    }
  }

  /// <summary>
  /// Behaves the same as StationKeySelector: it returns the string half of the pair and ignores the
  /// station.
  /// </summary>
  [Serializable]
  internal sealed class StationNameMapper : FSharpFunc<Tuple<string, ResolvedStation>, string>
  {
    [DebuggerNonUserCode]
    internal StationNameMapper()
    {
    }

    public override string Invoke(Tuple<string, ResolvedStation> tupledArg)
    {
      return tupledArg.Item1;
    }

    internal static readonly StationNameMapper Instance = new StationNameMapper();
  }

  /// <summary>
  /// Turns TryLookupStep over a fixed dictionary into an option-returning F# function. Its type
  /// matches the mapName parameter of FlowEdgeMapper.
  /// </summary>
  [Serializable]
  internal sealed class StepLookup : FSharpFunc<string, FSharpOption<string>>
  {
    /// <summary>
    /// The dictionary is held by reference, so entries added after construction are visible to
    /// later lookups.
    /// </summary>
    public Dictionary<string, string> stepByRaw;

    [DebuggerNonUserCode]
    internal StepLookup(Dictionary<string, string> stepByRaw)
    {
      this.stepByRaw = stepByRaw;
    }

    public override FSharpOption<string> Invoke(string s)
    {
      return TryLookupStep(stepByRaw, s);
    }
  }

  /// <summary>
  /// Turns one FlowEdgeSpec into an optional (fromStep, toSteps, kind) triple and drops edges whose
  /// source or targets cannot be resolved.
  /// </summary>
  [Serializable]
  internal sealed class FlowEdgeMapper : FSharpFunc<FlowEdgeSpec, FSharpOption<Tuple<string, FSharpList<string>, string>>>
  {
    public Dictionary<string, string> stepByRaw;

    /// <summary>
    /// Resolver for target ids. A target for which it returns None is dropped; it does not cause
    /// the whole edge to fail.
    /// </summary>
    public FSharpFunc<string, FSharpOption<string>> mapName;

    [DebuggerNonUserCode]
    internal FlowEdgeMapper(Dictionary<string, string> stepByRaw, FSharpFunc<string, FSharpOption<string>> mapName)
    {
      this.stepByRaw = stepByRaw;
      this.mapName = mapName;
    }

    public override FSharpOption<Tuple<string, FSharpList<string>, string>> Invoke(FlowEdgeSpec e)
    {
      // The source id is resolved through TryLookupStep directly, while the targets go through
      // mapName, so the two sides are not required to use the same mapping.
      FSharpOption<string> fromStep = TryLookupStep(stepByRaw, e.FromIdValue);
      // ListModule.Choose keeps only the Some results, in their original order. This runs even
      // when the source failed to resolve.
      FSharpList<string> toSteps = ListModule.Choose(mapName, e.ToIdsValue);
      // In compiled F#, None is represented as null, so a non-null option here means the source
      // resolved.
      if (fromStep != null)
      {
        // An F# empty list has a null tail, so this requires at least one resolved target. For
        // example, ids ["A","X"] where only "A" resolves still produce an edge, while ["X"] alone
        // gives None. Distinct then removes repeats and keeps first occurrences, so ["b","c","b"]
        // becomes ["b","c"].
        if (toSteps.TailOrNull != null)
          return FSharpOption<Tuple<string, FSharpList<string>, string>>.Some(new Tuple<string, FSharpList<string>, string>(fromStep.Value, ListModule.Distinct(toSteps), e.KindValue));
      }
      // Null is the compiled form of None for the option result.
      return null;
    }
  }

  /// <summary>
  /// Maps an edge triple produced by FlowEdgeMapper to its list of target steps.
  /// </summary>
  [Serializable]
  internal sealed class EdgeTargetSelector : FSharpFunc<Tuple<string, FSharpList<string>, string>, FSharpList<string>>
  {
    [DebuggerNonUserCode]
    internal EdgeTargetSelector()
    {
    }

    public override FSharpList<string> Invoke(Tuple<string, FSharpList<string>, string> tupledArg)
    {
      return tupledArg.Item2;
    }

    internal static readonly EdgeTargetSelector Instance = new EdgeTargetSelector();
  }

  /// <summary>
  /// Maps an edge triple produced by FlowEdgeMapper to its source step.
  /// </summary>
  [Serializable]
  internal sealed class EdgeSourceSelector : FSharpFunc<Tuple<string, FSharpList<string>, string>, string>
  {
    [DebuggerNonUserCode]
    internal EdgeSourceSelector()
    {
    }

    public override string Invoke(Tuple<string, FSharpList<string>, string> tupledArg)
    {
      return tupledArg.Item1;
    }

    internal static readonly EdgeSourceSelector Instance = new EdgeSourceSelector();
  }

  /// <summary>
  /// Returns true for a step in sourcesSet that is absent from targetsSet. For example, with
  /// sourcesSet {A,B} and targetsSet {B,C}, only A passes.
  /// </summary>
  [Serializable]
  internal sealed class PrimaryStartFinder : FSharpFunc<string, bool>
  {
    public FSharpSet<string> targetsSet;

    public FSharpSet<string> sourcesSet;

    [DebuggerNonUserCode]
    internal PrimaryStartFinder(FSharpSet<string> targetsSet, FSharpSet<string> sourcesSet)
    {
      this.targetsSet = targetsSet;
      this.sourcesSet = sourcesSet;
    }

    public override bool Invoke(string s)
    {
      // Any step outside sourcesSet short-circuits to false without consulting targetsSet.
      if (sourcesSet.Contains(s))
        return !targetsSet.Contains(s);
      return false;
    }
  }

  /// <summary>
  /// Looser test that accepts every member of sourcesSet. If every source is also a target, as with
  /// sourcesSet {A,B} and targetsSet {A,B}, PrimaryStartFinder matches nothing, but this finder
  /// still matches both.
  /// </summary>
  [Serializable]
  internal sealed class FallbackStartFinder : FSharpFunc<string, bool>
  {
    public FSharpSet<string> sourcesSet;

    [DebuggerNonUserCode]
    internal FallbackStartFinder(FSharpSet<string> sourcesSet)
    {
      this.sourcesSet = sourcesSet;
    }

    public override bool Invoke(string value)
    {
      return sourcesSet.Contains(value);
    }
  }

  /// <summary>
  /// Returns true for a step in reachable that is absent from sourcesSet. For example, with
  /// reachable {A,B,C} and sourcesSet {A,B}, only C passes.
  /// </summary>
  [Serializable]
  internal sealed class ReachableEndFinder : FSharpFunc<string, bool>
  {
    public FSharpSet<string> sourcesSet;

    /// <summary>
    /// A mutable HashSet held by reference; its contents at each Invoke decide the answer, so steps
    /// added after construction count.
    /// </summary>
    public HashSet<string> reachable;

    [DebuggerNonUserCode]
    internal ReachableEndFinder(FSharpSet<string> sourcesSet, HashSet<string> reachable)
    {
      this.sourcesSet = sourcesSet;
      this.reachable = reachable;
    }

    public override bool Invoke(string s)
    {
      if (reachable.Contains(s))
        return !sourcesSet.Contains(s);
      return false;
    }
  }

  /// <summary>
  /// Accepts any member of reachable, so it still matches when every reachable step is also in
  /// sourcesSet and ReachableEndFinder would match nothing.
  /// </summary>
  [Serializable]
  internal sealed class FallbackEndFinder : FSharpFunc<string, bool>
  {
    public HashSet<string> reachable;

    [DebuggerNonUserCode]
    internal FallbackEndFinder(HashSet<string> reachable)
    {
      this.reachable = reachable;
    }

    public override bool Invoke(string item)
    {
      return reachable.Contains(item);
    }
  }

  /// <summary>
  /// Pass-through function object: Invoke hands the string to Inner and returns Inner's result
  /// unchanged.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderNine : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringForwarderNine(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }
}
