/*
 * Provides the function objects that a skip-next work filtering stage passes to F# list, set and
 * map operations. One group turns a curried string function of up to six arguments into a chain of
 * wrappers, each taking one argument. The others project names, test optional fields, collapse
 * edge lists to distinct targets, and walk a skip-next map two steps deep. They also match works
 * by their leaf name with bracketed parts removed, and resolve the command, shortcut or status
 * reference of an API to work names through resolveWorkReferences. Objects that capture nothing
 * are shared through static readonly instances. The rest copy the values they need, such as
 * skipWorks, skipNextMap or flowName, into public fields when they are built.
 */
namespace Melronor.Core
{
  using System;
  using System.Text.RegularExpressions;
  using System.Collections.Generic;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;


  public static partial class CoreEngine
  {
    /// <summary>
    /// Last link of the six-argument chain started by bcx: it holds a one-argument string function,
    /// and Invoke passes the final argument straight to it.
    /// </summary>
    [Serializable]
    internal sealed class bcs : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo6;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bcs(FSharpFunc<string, string> clo6)
      {
        this.clo6 = clo6;
      }
      /// <summary>
      /// Returns the wrapped function's result for the last argument, so the whole chain yields the
      /// string that the original six-argument function yields.
      /// </summary>
      public override string Invoke(string arg60)
      {
        return clo6.Invoke(arg60);
      }
    }

    /// <summary>
    /// Holds a two-argument curried function and exposes it one argument at a time, handing the
    /// rest to bcs.
    /// </summary>
    [Serializable]
    internal sealed class bct : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo5;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bct(FSharpFunc<string, FSharpFunc<string, string>> clo5)
      {
        this.clo5 = clo5;
      }
      public override FSharpFunc<string, string> Invoke(string arg50)
      {
        // Applies the first remaining argument now, so the partial result is computed once and
        // later calls only supply the last argument.
        var clo4 = clo5.Invoke(arg50);
        return new CoreEngine.bcs(clo4);
      }
    }

    /// <summary>
    /// Three-argument link: each Invoke consumes one string and wraps the remaining two-argument
    /// function in bct.
    /// </summary>
    [Serializable]
    internal sealed class bcu : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bcu(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4)
      {
        this.clo4 = clo4;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg40)
      {
        var clo3 = clo4.Invoke(arg40);
        return new CoreEngine.bct(clo3);
      }
    }

    /// <summary>
    /// Four-argument link of the same pattern, passing its partial application on to bcu.
    /// </summary>
    [Serializable]
    internal sealed class bcv : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo3;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bcv(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo3)
      {
        this.clo3 = clo3;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg30)
      {
        var clo2 = clo3.Invoke(arg30);
        return new CoreEngine.bcu(clo2);
      }
    }

    /// <summary>
    /// Five-argument link, forwarding its partial application to bcv.
    /// </summary>
    [Serializable]
    internal sealed class bcw : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo2;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bcw(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo2)
      {
        this.clo2 = clo2;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg20)
      {
        var clo1 = clo2.Invoke(arg20);
        return new CoreEngine.bcv(clo1);
      }
    }

    /// <summary>
    /// Entry point of the chain for a six-argument curried string function. Calling Invoke with
    /// "a", then "b", and so on through bcw, bcv, bcu, bct and bcs applies the captured function to
    /// all six strings in that order.
    /// </summary>
    [Serializable]
    internal sealed class bcx : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo1;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bcx(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo1)
      {
        this.clo1 = clo1;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg10)
      {
        // The first argument is applied to the wrapped function here, and the result is wrapped
        // again instead of being returned bare.
        var clo0 = clo1.Invoke(arg10);
        return new CoreEngine.bcw(clo0);
      }
    }

    /// <summary>
    /// Final link of a two-argument chain: forwards the second string to the function produced by
    /// bcz.
    /// </summary>
    [Serializable]
    internal sealed class bcy : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bcy(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }
      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Takes the first of two string arguments, applies the captured function, and returns a bcy
    /// for the second.
    /// </summary>
    [Serializable]
    internal sealed class bcz : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bcz(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var clo0 = clo1.Invoke(arg10);
        return new CoreEngine.bcy(clo0);
      }
    }

    /// <summary>
    /// Final link of another two-argument chain, identical in behaviour to bcy; it receives its
    /// function from bdb.
    /// </summary>
    [Serializable]
    internal sealed class bda : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bda(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }
      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-argument entry point paired with bda: the first Invoke applies the captured function to
    /// one string, and the returned bda takes the second.
    /// </summary>
    [Serializable]
    internal sealed class bdb : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdb(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var clo0 = clo1.Invoke(arg10);
        return new CoreEngine.bda(clo0);
      }
    }

    /// <summary>
    /// Maps a work declaration to its Name. It holds no state, so the single instance in ehz is
    /// reused on every call.
    /// </summary>
    [Serializable]
    internal sealed class bdc : FSharpFunc<WorkDecl, string>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdc()
      {
      }
      /// <summary>
      /// Returns the name unchanged; no trimming or bracket removal happens here, unlike the leaf
      /// matchers below.
      /// </summary>
      public override string Invoke(WorkDecl w)
      {
        return w.Name;
      }

      internal static readonly bdc ehz = new CoreEngine.bdc();
    }

    /// <summary>
    /// Predicate that keeps only works whose SkipWhenExpr is not a null reference.
    /// </summary>
    [Serializable]
    internal sealed class bdd : FSharpFunc<WorkDecl, bool>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdd()
      {
      }
      public override bool Invoke(WorkDecl w)
      {
        // The reference check treats any non-null value as present, whatever the value holds.
        return object.ReferenceEquals(w.SkipWhenExpr, null) != true;
      }

      internal static readonly bdd eia = new CoreEngine.bdd();
    }

    /// <summary>
    /// Projects the second element of a string pair; bdf uses it to pull the target out of each
    /// edge.
    /// </summary>
    [Serializable]
    internal sealed class bde : FSharpFunc<Tuple<string, string>, string>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bde()
      {
      }
      public override string Invoke(Tuple<string, string> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly bde eib = new CoreEngine.bde();
    }

    /// <summary>
    /// Collapses one role group of edges into the role and its distinct targets. For ("r",
    /// [("a","x"); ("b","x"); ("c","y")]) it returns ("r", ["x"; "y"]).
    /// </summary>
    [Serializable]
    internal sealed class bdf : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdf()
      {
      }
      public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
      {
        var role = tupledArg.Item1;
        var edgeList = tupledArg.Item2;
        // The list is mapped to targets first, so de-duplication compares target strings only and
        // ignores which source each edge came from.
        var x = ListModule.Map(CoreEngine.bde.eib, edgeList);
        // Distinct keeps the first occurrence of each target, so the output order follows the edge
        // order; an empty edge list yields the role with an empty list.
        return new Tuple<string, FSharpList<string>>(role, ListModule.Distinct(x));
      }

      internal static readonly bdf eic = new CoreEngine.bdf();
    }

    /// <summary>
    /// Projects the first element of a string pair, the counterpart of bde.
    /// </summary>
    [Serializable]
    internal sealed class bdg : FSharpFunc<Tuple<string, string>, string>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdg()
      {
      }
      public override string Invoke(Tuple<string, string> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly bdg eid = new CoreEngine.bdg();
    }

    /// <summary>
    /// Edge predicate over the captured skipWorks set: it keeps a pair only when both ends are in
    /// the set and the two names differ.
    /// </summary>
    [Serializable]
    internal sealed class bdh : FSharpFunc<Tuple<string, string>, bool>
    {
      public FSharpSet<string> skipWorks;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdh(FSharpSet<string> skipWorks)
      {
        this.skipWorks = skipWorks;
      }
      public override bool Invoke(Tuple<string, string> tupledArg)
      {
        var a = tupledArg.Item1;
        var b = tupledArg.Item2;
        // Example with skipWorks {A, B}: (A, B) passes; (A, A) fails the inequality test; (A, C)
        // fails here because C is not in the set.
        if (SetModule.Contains(a, skipWorks))
        {
          if (SetModule.Contains(b, skipWorks))
          {
            return string.Equals(a, b) != true;
          }
        }
        // Reached when either end is missing from the set; self-pairs are rejected by the inner
        // comparison.
        return false;
      }
    }

    /// <summary>
    /// Inner test of the two-step walk: true for any third work w3 that is not the starting work
    /// w1, so a path that only returns to its start does not count.
    /// </summary>
    [Serializable]
    internal sealed class bdi : FSharpFunc<string, bool>
    {
      public string w1;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdi(string w1)
      {
        this.w1 = w1;
      }
      public override bool Invoke(string w3)
      {
        var a = w3;
        var b = w1;
        return string.Equals(a, b) != true;
      }
    }

    /// <summary>
    /// Middle step of the walk: for a successor w2 of w1, it checks whether w2 has its own
    /// skip-next successor other than w1.
    /// </summary>
    [Serializable]
    internal sealed class bdj : FSharpFunc<string, bool>
    {
      public FSharpMap<string, FSharpList<string>> skipNextMap;
      public string w1;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdj(FSharpMap<string, FSharpList<string>> skipNextMap, string w1)
      {
        this.skipNextMap = skipNextMap;
        this.w1 = w1;
      }
      public override bool Invoke(string w2)
      {
        // TryFind returns null when w2 has no entry, so a work with no listed successors ends the
        // walk with false.
        var matchValue = MapModule.TryFind(w2, skipNextMap);
        if (matchValue != null)
        {
          var nextList = matchValue;
          return ListModule.Exists<string>(new CoreEngine.bdi(w1), nextList.Value);
        }
        return false;
      }
    }

    /// <summary>
    /// True when the captured skipNextMap holds a path w1 → w2 → w3 with w3 ≠ w1. With {A: [B], B:
    /// [C]}, A gives true. With {A: [B], B: [A]}, A gives false, because the only two-step path
    /// leads back to A.
    /// </summary>
    [Serializable]
    internal sealed class bdk : FSharpFunc<string, bool>
    {
      public FSharpMap<string, FSharpList<string>> skipNextMap;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdk(FSharpMap<string, FSharpList<string>> skipNextMap)
      {
        this.skipNextMap = skipNextMap;
      }
      public override bool Invoke(string w1)
      {
        var matchValue = MapModule.TryFind(w1, skipNextMap);
        if (matchValue != null)
        {
          var nextList = matchValue;
          // Each candidate w2 gets a fresh bdj carrying the same map and w1, so the inner test
          // always compares against the starting work.
          return ListModule.Exists<string>(new CoreEngine.bdj(skipNextMap, w1), nextList.Value);
        }
        return false;
      }
    }

    /// <summary>
    /// Keeps API declarations whose TypeNameOpt is not a null reference.
    /// </summary>
    [Serializable]
    internal sealed class bdl : FSharpFunc<ApiDecl, bool>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdl()
      {
      }
      public override bool Invoke(ApiDecl a)
      {
        return object.ReferenceEquals(a.TypeNameOpt, null) != true;
      }

      internal static readonly bdl eie = new CoreEngine.bdl();
    }

    /// <summary>
    /// Projects the second element of a (trigger, next) pair, dropping the trigger.
    /// </summary>
    [Serializable]
    internal sealed class bdm : FSharpFunc<Tuple<FSharpOption<string>, string>, string>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdm()
      {
      }
      public override string Invoke(Tuple<FSharpOption<string>, string> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly bdm eif = new CoreEngine.bdm();
    }

    /// <summary>
    /// Keeps pairs whose trigger equals the captured flowName. The generic equality compares option
    /// contents, so two empty options match, as do two options that hold equal strings.
    /// </summary>
    [Serializable]
    internal sealed class bdn : FSharpFunc<Tuple<FSharpOption<string>, string>, bool>
    {
      public FSharpOption<string> flowName;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdn(FSharpOption<string> flowName)
      {
        this.flowName = flowName;
      }
      public override bool Invoke(Tuple<FSharpOption<string>, string> tupledArg)
      {
        var trigger = tupledArg.Item1;
        var next = tupledArg.Item2;
        // Only the trigger is compared; the next element plays no part in the test.
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(trigger, flowName);
      }
    }

    /// <summary>
    /// Name projection with the same behaviour as bdc, kept in its own shared instance eig.
    /// </summary>
    [Serializable]
    internal sealed class bdo : FSharpFunc<WorkDecl, string>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdo()
      {
      }
      public override string Invoke(WorkDecl w)
      {
        return w.Name;
      }

      internal static readonly bdo eig = new CoreEngine.bdo();
    }

    /// <summary>
    /// Matches a work whose whole Name equals targetLeaf once every bracketed segment is removed.
    /// "Pump[1]" matches "Pump", but "Line.Pump[2]" becomes "Line.Pump" and does not.
    /// </summary>
    [Serializable]
    internal sealed class bdp : FSharpFunc<WorkDecl, bool>
    {
      public string targetLeaf;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdp(string targetLeaf)
      {
        this.targetLeaf = targetLeaf;
      }
      public override bool Invoke(WorkDecl w)
      {
        // The pattern removes each '[' up to the next ']', including an empty pair "[]", so
        // several segments such as "X[1][2]" reduce to "X".
        var x = Regex.Replace(w.Name, @"\[[^\]]*\]", "");
        return string.Equals(x, targetLeaf);
      }
    }

    /// <summary>
    /// Another stateless name projection, shared through eih.
    /// </summary>
    [Serializable]
    internal sealed class bdq : FSharpFunc<WorkDecl, string>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdq()
      {
      }
      public override string Invoke(WorkDecl w)
      {
        return w.Name;
      }

      internal static readonly bdq eih = new CoreEngine.bdq();
    }

    /// <summary>
    /// Leaf matcher that first keeps only the text after the last dot in Name, then removes
    /// bracketed segments. For example, "Line.Pump[2]" becomes "Pump" and matches targetLeaf
    /// "Pump".
    /// </summary>
    [Serializable]
    internal sealed class bdr : FSharpFunc<WorkDecl, bool>
    {
      public string targetLeaf;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdr(string targetLeaf)
      {
        this.targetLeaf = targetLeaf;
      }
      public override bool Invoke(WorkDecl w)
      {
        var dotIdx = w.Name.LastIndexOf('\u002E');
        string afterDot;
        // With no dot, LastIndexOf returns -1 and the whole name is used. A name ending in a dot
        // leaves an empty leaf, which only an empty targetLeaf can match.
        if (dotIdx >= 0)
        {
          afterDot = w.Name.Substring(dotIdx + 1);
        }
        else
        {
          afterDot = w.Name;
        }
        var x = Regex.Replace(afterDot, @"\[[^\]]*\]", "");
        return string.Equals(x, targetLeaf);
      }
    }

    /// <summary>
    /// Stateless name projection shared through eii.
    /// </summary>
    [Serializable]
    internal sealed class bds : FSharpFunc<WorkDecl, string>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bds()
      {
      }
      public override string Invoke(WorkDecl w)
      {
        return w.Name;
      }

      internal static readonly bds eii = new CoreEngine.bds();
    }

    /// <summary>
    /// Same dot-then-bracket leaf comparison as bdr, built on its own targetLeaf.
    /// </summary>
    [Serializable]
    internal sealed class bdt : FSharpFunc<WorkDecl, bool>
    {
      public string targetLeaf;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdt(string targetLeaf)
      {
        this.targetLeaf = targetLeaf;
      }
      public override bool Invoke(WorkDecl w)
      {
        var dotIdx = w.Name.LastIndexOf('\u002E');
        string afterDot;
        if (dotIdx >= 0)
        {
          afterDot = w.Name.Substring(dotIdx + 1);
        }
        else
        {
          afterDot = w.Name;
        }
        var x = Regex.Replace(afterDot, @"\[[^\]]*\]", "");
        return string.Equals(x, targetLeaf);
      }
    }

    /// <summary>
    /// Turns an API declaration into the names of the works it triggers, using the captured system,
    /// flow name and work list.
    /// </summary>
    [Serializable]
    internal sealed class bdu : FSharpFunc<ApiDecl, FSharpList<string>>
    {
      public SystemDecl s;
      public FSharpOption<string> flowName;
      public FSharpList<WorkDecl> works;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdu(SystemDecl s, FSharpOption<string> flowName, FSharpList<WorkDecl> works)
      {
        this.s = s;
        this.flowName = flowName;
        this.works = works;
      }
      public override FSharpList<string> Invoke(ApiDecl a)
      {
        var matchValue = a.CommandRef;
        var matchValue_1 = a.ShortcutRef;
        FSharpOption<string> tmp;
        // CommandRef takes precedence; ShortcutRef is consulted only when CommandRef is null.
        if (matchValue != null)
        {
          tmp = matchValue;
        }
        else
        {
          tmp = matchValue_1;
        }
        if (tmp != null)
        {
          var triggerQn = tmp;
          return CoreEngine.resolveWorkReferences(s, flowName, works, triggerQn.Value);
        }
        // An API with neither reference contributes no works, so collecting over all APIs simply
        // skips it.
        return FSharpList<string>.Empty;
      }
    }

    /// <summary>
    /// True for a work name that has no outgoing non-reset edges according to the captured count
    /// table.
    /// </summary>
    [Serializable]
    internal sealed class bdv : FSharpFunc<string, bool>
    {
      public Dictionary<string, int> outgoingNonResetCount;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdv(Dictionary<string, int> outgoingNonResetCount)
      {
        this.outgoingNonResetCount = outgoingNonResetCount;
      }
      public override bool Invoke(string wn)
      {
        var outCount = 0;
        int tmp;
        // A name missing from the dictionary counts as zero, so works that never appear as a
        // source also pass.
        if (outgoingNonResetCount.TryGetValue(wn, out outCount))
        {
          tmp = outCount; 
        }
        else
        {
          tmp = 0;
        }
        return tmp == 0;
      }
    }

    /// <summary>
    /// Resolves the API's StatusExprOpt into work names through the same resolveWorkReferences call
    /// used for triggers; an API without one yields an empty list.
    /// </summary>
    [Serializable]
    internal sealed class bdw : FSharpFunc<ApiDecl, FSharpList<string>>
    {
      public SystemDecl s;
      public FSharpOption<string> flowName;
      public FSharpList<WorkDecl> works;
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdw(SystemDecl s, FSharpOption<string> flowName, FSharpList<WorkDecl> works)
      {
        this.s = s;
        this.flowName = flowName;
        this.works = works;
      }
      public override FSharpList<string> Invoke(ApiDecl a)
      {
        var matchValue = a.StatusExprOpt;
        if (matchValue != null)
        {
          var resetTarget = matchValue;
          return CoreEngine.resolveWorkReferences(s, flowName, works, resetTarget.Value);
        }
        return FSharpList<string>.Empty;
      }
    }

    /// <summary>
    /// Keeps endpoint items whose Role is anything other than ExitRole.
    /// </summary>
    [Serializable]
    internal sealed class bdx : FSharpFunc<EndpointItem, bool>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdx()
      {
      }
      public override bool Invoke(EndpointItem it)
      {
        var r = it.Role;
        var u = EndpointRole.ExitRole;
        // The comparison uses F# generic structural equality rather than reference identity.
        return r.Equals(u, LanguagePrimitives.GenericEqualityComparer) != true;
      }

      internal static readonly bdx eij = new CoreEngine.bdx();
    }

    /// <summary>
    /// Keeps endpoint items whose Role is anything other than DropRole; it can be chained after bdx
    /// to drop both roles.
    /// </summary>
    [Serializable]
    internal sealed class bdy : FSharpFunc<EndpointItem, bool>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdy()
      {
      }
      public override bool Invoke(EndpointItem it)
      {
        var r = it.Role;
        var u = EndpointRole.DropRole;
        return r.Equals(u, LanguagePrimitives.GenericEqualityComparer) != true;
      }

      internal static readonly bdy eik = new CoreEngine.bdy();
    }

    /// <summary>
    /// Projects an endpoint item to its Ref string; shared through eil.
    /// </summary>
    [Serializable]
    internal sealed class bdz : FSharpFunc<EndpointItem, string>
    {
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bdz()
      {
      }
      public override string Invoke(EndpointItem it)
      {
        return it.Ref;
      }

      internal static readonly bdz eil = new CoreEngine.bdz();
    }

    [Serializable]
    internal sealed partial class bea : FSharpFunc<EndpointItem, bool>
    {
      /// <summary>
      /// Same ExitRole exclusion as bdx, but it has no shared static instance, so callers build
      /// their own.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode()]
      internal bea()
      {
      }
      public override bool Invoke(EndpointItem it)
      {
        var r = it.Role;
        var u = EndpointRole.ExitRole;
        return r.Equals(u, LanguagePrimitives.GenericEqualityComparer) != true;
      }
    }
  }
}
