/*
 * Adapts curried functions that expect an IEnumerable<string> so they can be called with an F#
 * list or set, and walks JSON stages to check call sites. CallChecker looks at one stage of JSON:
 * if the stage is an array, it hands each element and its position to a CallSiteChecker, along
 * with the stage index and the shared intake state. Every other class is one link in a chain of
 * one-argument functions. Each link applies one string to its wrapped function and wraps the
 * partial result in the next link. The last link upcasts the list or set to IEnumerable<string>.
 * The chains are OrderReporter, ApiCommandReporter and ProductReporter (three strings, then a
 * collection), PathCurryStep (two strings, then a list), and the formatters OrderPathFormatter and
 * ApiPathFormatter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostIntake
{
  /// <summary>
  /// Runs as a two-argument function (stage index, stage node). It holds the state that every
  /// CallSiteChecker it creates receives, so all stages of one row add their results to the same
  /// collections.
  /// </summary>
  [Serializable]
  internal sealed class CallChecker : OptimizedClosures.FSharpFunc<int, JsonNode, Unit>
  {
    public HostIntake.IntakeRules Rules;

    /// <summary>
    /// The findings list is passed by reference to every CallSiteChecker built here, so what they
    /// add is visible to whoever created this checker.
    /// </summary>
    public List<Finding> @out;

    public FSharpFunc<string, string> Formatter;

    public FSharpSet<string> doerKeys;

    public FSharpSet<string> apiKeys;

    /// <summary>
    /// A mutable F# reference cell, so a change to its contents by any holder is seen by all the
    /// others that share it.
    /// </summary>
    public FSharpRef<int> suggestions;

    /// <summary>
    /// The row being checked; it is forwarded unchanged to each call-site check.
    /// </summary>
    public HostIntake.Row row;

    [DebuggerNonUserCode]
    internal CallChecker(IntakeRules rules, List<Finding> @out, FSharpFunc<string, string> formatter, FSharpSet<string> doerKeys, FSharpSet<string> apiKeys, FSharpRef<int> suggestions, HostIntake.Row row)
    {
      this.Rules = rules;
      this.@out = @out;
      this.Formatter = formatter;
      this.doerKeys = doerKeys;
      this.apiKeys = apiKeys;
      this.suggestions = suggestions;
      this.row = row;
    }

    /// <summary>
    /// Receives the position of a stage in its parent sequence (si) and the stage node; it returns
    /// nothing useful, since F# unit is represented as null.
    /// </summary>
    public override Unit Invoke(int si, JsonNode stage)
    {
      JsonArray a = stage as JsonArray;
      // Only array stages are looked into; a stage that is an object, a value or null falls
      // through to the final return and adds nothing.
      if (a != null)
      {
        JsonArray jsonArray = a;
        // A new CallSiteChecker is built for each stage, so si is fixed inside it. IterateIndexed
        // then calls it once for each element, in order, with the element's index starting at 0.
        // For a stage [a, b] at si = 2, the checker sees (2, 0, a) and then (2, 1, b); an empty
        // array triggers no calls.
        SeqModule.IterateIndexed<JsonNode>((FSharpFunc<int, FSharpFunc<JsonNode, Unit>>) new HostIntake.CallSiteChecker(Rules, @out, Formatter, doerKeys, apiKeys, suggestions, row, si), (IEnumerable<JsonNode>)jsonArray);
        return (Unit)null;
      }
      return (Unit)null;
    }
  }

  /// <summary>
  /// The last link of the OrderReporter chain. It passes the F# list on as
  /// IEnumerable&lt;string&gt;, so the wrapped function goes through the elements in list order.
  /// </summary>
  [Serializable]
  internal sealed class StringListAction : FSharpFunc<FSharpList<string>, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>, Unit> Inner;

    [DebuggerNonUserCode]
    internal StringListAction(FSharpFunc<IEnumerable<string>, Unit> inner)
    {
      this.Inner = inner;
    }

    public override Unit Invoke(FSharpList<string> arg30)
    {
      // The F# list implements IEnumerable<string>, so this is a reference upcast: the wrapped
      // function sees the same elements, duplicates included.
      return Inner.Invoke((IEnumerable<string>)arg30);
    }
  }

  /// <summary>
  /// Third link of the OrderReporter chain: it applies the third string and wraps the result so
  /// that the list argument can be given next.
  /// </summary>
  [Serializable]
  internal sealed class StringListActionFactory : FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> Inner;

    [DebuggerNonUserCode]
    internal StringListActionFactory(FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<FSharpList<string>, Unit> Invoke(string arg20)
    {
      FSharpFunc<IEnumerable<string>, Unit> clo = Inner.Invoke(arg20);
      return new HostIntake.StringListAction(clo);
    }
  }

  /// <summary>
  /// Second link of the OrderReporter chain: it applies the second string and hands back a
  /// StringListActionFactory for the third.
  /// </summary>
  [Serializable]
  internal sealed class StringPairListActionFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> Inner;

    [DebuggerNonUserCode]
    internal StringPairListActionFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>> Invoke(string arg10)
    {
      FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> clo = Inner.Invoke(arg10);
      return new HostIntake.StringListActionFactory(clo);
    }
  }

  /// <summary>
  /// Entry point of a chain taking three strings and then an F# list of strings. Calling
  /// Invoke("x").Invoke("y").Invoke("z").Invoke(list) comes down to dangling("x")("y")("z")(list
  /// viewed as IEnumerable&lt;string&gt;).
  /// </summary>
  [Serializable]
  internal sealed class OrderReporter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>>> dangling;

    [DebuggerNonUserCode]
    internal OrderReporter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>>> dangling)
    {
      this.dangling = dangling;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>> Invoke(string arg00)
    {
      // dangling gets the first string right away, so any work it does on partial application
      // happens at this call, before the remaining arguments arrive.
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> clo = dangling.Invoke(arg00);
      return new HostIntake.StringPairListActionFactory(clo);
    }
  }

  /// <summary>
  /// Last link of OrderPathFormatter: it passes the integer straight through and returns the
  /// wrapped function's string unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringFunction : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;

    [DebuggerNonUserCode]
    internal IntToStringFunction(FSharpFunc<int, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(int arg30)
    {
      return Inner.Invoke(arg30);
    }
  }

  /// <summary>
  /// Middle link of OrderPathFormatter: it applies the second string and wraps the result so that
  /// the integer can be given next.
  /// </summary>
  [Serializable]
  internal sealed class StringToIntStringFunction : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;

    [DebuggerNonUserCode]
    internal StringToIntStringFunction(FSharpFunc<string, FSharpFunc<int, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<int, string> Invoke(string arg20)
    {
      FSharpFunc<int, string> clo = Inner.Invoke(arg20);
      return new HostIntake.IntToStringFunction(clo);
    }
  }

  /// <summary>
  /// Takes two strings and then an integer and returns a string. No type is converted along the
  /// way; each link only passes its argument on, so the result equals Inner(s1)(s2)(n).
  /// </summary>
  [Serializable]
  internal sealed class OrderPathFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

    [DebuggerNonUserCode]
    internal OrderPathFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg10)
    {
      FSharpFunc<string, FSharpFunc<int, string>> clo = Inner.Invoke(arg10);
      return new HostIntake.StringToIntStringFunction(clo);
    }
  }

  /// <summary>
  /// Last link of the ApiCommandReporter chain; like StringListAction, it upcasts the list and
  /// leaves the element order as it is.
  /// </summary>
  [Serializable]
  internal sealed class ListSinkAction : FSharpFunc<FSharpList<string>, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>, Unit> Inner;

    [DebuggerNonUserCode]
    internal ListSinkAction(FSharpFunc<IEnumerable<string>, Unit> inner)
    {
      this.Inner = inner;
    }

    public override Unit Invoke(FSharpList<string> arg30)
    {
      return Inner.Invoke((IEnumerable<string>)arg30);
    }
  }

  /// <summary>
  /// Third link of ApiCommandReporter: it applies the third string and returns the ListSinkAction
  /// that takes the list.
  /// </summary>
  [Serializable]
  internal sealed class StringEnumerableActionFactory : FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> Inner;

    [DebuggerNonUserCode]
    internal StringEnumerableActionFactory(FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<FSharpList<string>, Unit> Invoke(string arg20)
    {
      FSharpFunc<IEnumerable<string>, Unit> clo = Inner.Invoke(arg20);
      return new HostIntake.ListSinkAction(clo);
    }
  }

  /// <summary>
  /// Second link of ApiCommandReporter: it applies the second string and returns the factory for
  /// the third.
  /// </summary>
  [Serializable]
  internal sealed class StringPairEnumerableActionFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> Inner;

    [DebuggerNonUserCode]
    internal StringPairEnumerableActionFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>> Invoke(string arg10)
    {
      FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> clo = Inner.Invoke(arg10);
      return new HostIntake.StringEnumerableActionFactory(clo);
    }
  }

  /// <summary>
  /// Same shape as OrderReporter: three strings, then an F# list viewed as
  /// IEnumerable&lt;string&gt;. The list reaches dangling only once all three strings have been
  /// applied.
  /// </summary>
  [Serializable]
  internal sealed class ApiCommandReporter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>>> dangling;

    [DebuggerNonUserCode]
    internal ApiCommandReporter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>>> dangling)
    {
      this.dangling = dangling;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>> Invoke(string arg00)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> clo = dangling.Invoke(arg00);
      return new HostIntake.StringPairEnumerableActionFactory(clo);
    }
  }

  /// <summary>
  /// Last link of ApiPathFormatter: it passes one string through and returns the result unchanged.
  /// </summary>
  [Serializable]
  internal sealed class StringFunction : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringFunction(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Takes two strings and returns a string; Invoke(a).Invoke(b) yields Inner(a)(b).
  /// </summary>
  [Serializable]
  internal sealed class ApiPathFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [DebuggerNonUserCode]
    internal ApiPathFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> clo = Inner.Invoke(arg10);
      return new HostIntake.StringFunction(clo);
    }
  }

  /// <summary>
  /// Last link of the ProductReporter chain. An F# set enumerates its elements in ascending order
  /// with no duplicates, so the wrapped function sees them sorted and unique. For example, a set
  /// built from ["b", "a", "b"] arrives as "a", "b".
  /// </summary>
  [Serializable]
  internal sealed class SetStringAction : FSharpFunc<FSharpSet<string>, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>, Unit> Inner;

    [DebuggerNonUserCode]
    internal SetStringAction(FSharpFunc<IEnumerable<string>, Unit> inner)
    {
      this.Inner = inner;
    }

    public override Unit Invoke(FSharpSet<string> arg30)
    {
      // A reference upcast; the set itself is passed on and is not turned into a list.
      return Inner.Invoke((IEnumerable<string>)arg30);
    }
  }

  /// <summary>
  /// Third link of ProductReporter: it applies the third string and returns the SetStringAction
  /// that takes the set.
  /// </summary>
  [Serializable]
  internal sealed class StringSetActionFactory : FSharpFunc<string, FSharpFunc<FSharpSet<string>, Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> Inner;

    [DebuggerNonUserCode]
    internal StringSetActionFactory(FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<FSharpSet<string>, Unit> Invoke(string arg20)
    {
      FSharpFunc<IEnumerable<string>, Unit> clo = Inner.Invoke(arg20);
      return new HostIntake.SetStringAction(clo);
    }
  }

  /// <summary>
  /// Second link of ProductReporter: it applies the second string and returns the factory for the
  /// third.
  /// </summary>
  [Serializable]
  internal sealed class StringPairSetActionFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpSet<string>, Unit>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> Inner;

    [DebuggerNonUserCode]
    internal StringPairSetActionFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, FSharpFunc<FSharpSet<string>, Unit>> Invoke(string arg10)
    {
      FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> clo = Inner.Invoke(arg10);
      return new HostIntake.StringSetActionFactory(clo);
    }
  }

  /// <summary>
  /// Entry point of a chain taking three strings and then an F# set of strings; dangling gets the
  /// first string at once and gets the set last.
  /// </summary>
  [Serializable]
  internal sealed class ProductReporter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpSet<string>, Unit>>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>>> dangling;

    [DebuggerNonUserCode]
    internal ProductReporter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>>> dangling)
    {
      this.dangling = dangling;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpSet<string>, Unit>>> Invoke(string arg00)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> clo = dangling.Invoke(arg00);
      return new HostIntake.StringPairSetActionFactory(clo);
    }
  }

  /// <summary>
  /// Last link of the PathCurryStep chain: it upcasts the list and keeps its order and any
  /// duplicates.
  /// </summary>
  [Serializable]
  internal sealed class ListFeedAction : FSharpFunc<FSharpList<string>, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>, Unit> Inner;

    [DebuggerNonUserCode]
    internal ListFeedAction(FSharpFunc<IEnumerable<string>, Unit> inner)
    {
      this.Inner = inner;
    }

    public override Unit Invoke(FSharpList<string> arg30)
    {
      return Inner.Invoke((IEnumerable<string>)arg30);
    }
  }

  /// <summary>
  /// Applies the second string of PathCurryStep and returns the ListFeedAction that takes the list.
  /// </summary>
  [Serializable]
  internal sealed class StringFeedActionFactory : FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> Inner;

    [DebuggerNonUserCode]
    internal StringFeedActionFactory(FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<FSharpList<string>, Unit> Invoke(string arg20)
    {
      FSharpFunc<IEnumerable<string>, Unit> clo = Inner.Invoke(arg20);
      return new HostIntake.ListFeedAction(clo);
    }
  }

  /// <summary>
  /// Takes two strings and then an F# list. With one string fewer than the reporters,
  /// Invoke(a).Invoke(b).Invoke(list) comes down to Inner(a)(b)(list viewed as
  /// IEnumerable&lt;string&gt;).
  /// </summary>
  [Serializable]
  internal sealed class PathCurryStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> Inner;

    [DebuggerNonUserCode]
    internal PathCurryStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, FSharpFunc<FSharpList<string>, Unit>> Invoke(string arg10)
    {
      FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> clo = Inner.Invoke(arg10);
      return new HostIntake.StringFeedActionFactory(clo);
    }
  }
}
