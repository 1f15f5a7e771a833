/*
 * Wraps F# function values in small closure classes, plus one predicate that filters endpoints by
 * product flow. Each forwarder holds an inner FSharpFunc and passes its one argument straight
 * through. Each curry adapter applies its inner curried function to the first argument and wraps
 * the partial result in a matching forwarder, so a two- or three-argument F# function is consumed
 * one string or int at a time. ProductFlowFilter looks up an endpoint's work in a shared map by
 * its Ref and tests whether that work's system and flow pair is in a set of product flows. No type
 * holds any state beyond the references passed to its constructor.
 */
using System;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class TypedPlcIr {
  [Serializable]
  internal sealed partial class StringFuncBox : FSharpFunc<string, string> {
    /// <summary>
    /// The field is public and writable, and it is read on every call, so assigning a different
    /// function after construction changes what every later Invoke returns.
    /// </summary>
    public FSharpFunc<string, string> Inner;
    internal StringFuncBox(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Calls the inner function every time with no caching, so the inner function's side effects
    /// and exceptions surface here unchanged.
    /// </summary>
    public override string Invoke(string value) {
      return Inner.Invoke(value);
    }
  }

  /// <summary>
  /// Adapts a curried two-string function: the first string is applied at once, and the second is
  /// applied later through the returned box.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryAdapter01 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter01(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// Example: if the inner function behaves as (a, b) =&gt; a + b, Invoke("x") returns a
    /// StringFuncBox whose Invoke("y") yields "xy". A new box is allocated on each call, so two
    /// partial applications never share a wrapper.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncBox(next);
    }
  }

  /// <summary>
  /// Has the same pass-through shape as StringFuncBox and serves as the partial-result wrapper that
  /// StringCurryAdapter02 produces.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder02 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder02(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  /// <summary>
  /// A two-string curried adapter whose partial results are StringFuncForwarder02 instances.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryAdapter02 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter02(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder02(next);
    }
  }

  /// <summary>
  /// Receives the second argument after StringCurryAdapter03 has applied the first.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder03 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder03(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringCurryAdapter03 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter03(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// Applies the first string eagerly, so if the inner function throws on that argument, no
    /// forwarder is created.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder03(next);
    }
  }

  /// <summary>
  /// The pass-through stage for partial results of StringCurryAdapter04.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder04 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder04(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringCurryAdapter04 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter04(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// Each call invokes the inner function anew, so applying the same first string twice gives two
    /// independent forwarders.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder04(next);
    }
  }

  /// <summary>
  /// The pass-through stage for partial results of StringCurryAdapter05.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder05 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder05(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringCurryAdapter05 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter05(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder05(next);
    }
  }

  /// <summary>
  /// The pass-through stage for partial results of StringCurryAdapter06.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder06 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder06(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringCurryAdapter06 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter06(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder06(next);
    }
  }

  /// <summary>
  /// The last stage of the three-string chain started by StringCurryAdapter08, and also the result
  /// of StringCurryAdapter07 used alone.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder07 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder07(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  /// <summary>
  /// Works both as a standalone two-string adapter and as the middle stage that
  /// StringCurryAdapter08 builds.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryAdapter07 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter07(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder07(next);
    }
  }

  /// <summary>
  /// A three-string curried adapter: each Invoke takes one argument, so three calls are needed
  /// before a string comes back.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryAdapter08 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;
    internal StringCurryAdapter08(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// Trace: Invoke("a") applies the inner function to "a" and wraps the two-argument remainder in
    /// StringCurryAdapter07. Its Invoke("b") yields a StringFuncForwarder07, and Invoke("c") on
    /// that returns the final string.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value) {
      FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunc.Invoke(value);
      return new StringCurryAdapter07(next);
    }
  }

  /// <summary>
  /// The final pass-through of the chain started by StringCurryAdapter10.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder08 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder08(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  /// <summary>
  /// The middle stage of StringCurryAdapter10, turning the second string into a
  /// StringFuncForwarder08.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryAdapter09 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter09(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder08(next);
    }
  }

  /// <summary>
  /// A second three-string curried adapter, built the same way as StringCurryAdapter08 but with its
  /// own intermediate types.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryAdapter10 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;
    internal StringCurryAdapter10(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// Peels off the first string and hands the remaining two-argument function to
    /// StringCurryAdapter09, which then needs two more calls.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value) {
      FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunc.Invoke(value);
      return new StringCurryAdapter09(next);
    }
  }

  /// <summary>
  /// A predicate over EndpointItem that keeps an endpoint only when the work it refers to belongs
  /// to one of the given product flows.
  /// </summary>
  [Serializable]
  internal sealed class ProductFlowFilter : FSharpFunc<EndpointItem, bool> {
    /// <summary>
    /// Flows are keyed by (system name, flow name). Set membership uses F# structural comparison,
    /// so both names must match exactly, including case.
    /// </summary>
    public FSharpSet<Tuple<string, string>> productFlows;
    /// <summary>
    /// Every EndpointItem passed to Invoke must have a Ref that is a key in this map.
    /// </summary>
    public FSharpMap<string, IrWork> byWorkId;
    internal ProductFlowFilter(FSharpSet<Tuple<string, string>> productFlows, FSharpMap<string, IrWork> byWorkId) {
      this.productFlows = productFlows;
      this.byWorkId = byWorkId;
    }
    public override bool Invoke(EndpointItem s) {
      // The F# Map indexer throws KeyNotFoundException for a missing key, so an endpoint that
      // refers to an unknown work id stops the filtering instead of being dropped.
      IrWork work = byWorkId[s.Ref];
      // A new tuple is built on each call, and Set.Contains compares by value, so it still matches
      // a stored pair. Example: a work with SystemName "S1" and FlowName "F1" passes only if
      // ("S1", "F1") is in productFlows; ("S1", "F2") fails.
      return SetModule.Contains<Tuple<string, string>>(new Tuple<string, string>(work.SystemName, work.FlowName), productFlows);
    }
  }

  /// <summary>
  /// A pass-through for int-to-string functions and the partial-result type of
  /// StringToIntCurryAdapter01.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringForwarder01 : FSharpFunc<int, string> {
    public FSharpFunc<int, string> InnerFunc;
    internal IntToStringForwarder01(FSharpFunc<int, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(int value) {
      return InnerFunc.Invoke(value);
    }
  }

  /// <summary>
  /// A curried function that takes a string first and an int second; only the string is applied
  /// here.
  /// </summary>
  [Serializable]
  internal sealed class StringToIntCurryAdapter01 : FSharpFunc<string, FSharpFunc<int, string>> {
    public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
    internal StringToIntCurryAdapter01(FSharpFunc<string, FSharpFunc<int, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// Example: if the inner function behaves as (s, n) =&gt; s + n, Invoke("v") returns a
    /// forwarder whose Invoke(3) yields "v3".
    /// </summary>
    public override FSharpFunc<int, string> Invoke(string value) {
      FSharpFunc<int, string> next = InnerFunc.Invoke(value);
      return new IntToStringForwarder01(next);
    }
  }

  /// <summary>
  /// The int pass-through for partial results of StringToIntCurryAdapter02.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringForwarder02 : FSharpFunc<int, string> {
    public FSharpFunc<int, string> InnerFunc;
    internal IntToStringForwarder02(FSharpFunc<int, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(int value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringToIntCurryAdapter02 : FSharpFunc<string, FSharpFunc<int, string>> {
    public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
    internal StringToIntCurryAdapter02(FSharpFunc<string, FSharpFunc<int, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// The int argument is not seen until the returned forwarder is invoked, so errors that depend
    /// on it appear only at that second call.
    /// </summary>
    public override FSharpFunc<int, string> Invoke(string value) {
      FSharpFunc<int, string> next = InnerFunc.Invoke(value);
      return new IntToStringForwarder02(next);
    }
  }

  /// <summary>
  /// The int pass-through for partial results of StringToIntCurryAdapter03.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringForwarder03 : FSharpFunc<int, string> {
    public FSharpFunc<int, string> InnerFunc;
    internal IntToStringForwarder03(FSharpFunc<int, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(int value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringToIntCurryAdapter03 : FSharpFunc<string, FSharpFunc<int, string>> {
    public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
    internal StringToIntCurryAdapter03(FSharpFunc<string, FSharpFunc<int, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<int, string> Invoke(string value) {
      FSharpFunc<int, string> next = InnerFunc.Invoke(value);
      return new IntToStringForwarder03(next);
    }
  }

  /// <summary>
  /// The int pass-through for partial results of StringToIntCurryAdapter04.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringForwarder04 : FSharpFunc<int, string> {
    public FSharpFunc<int, string> InnerFunc;
    internal IntToStringForwarder04(FSharpFunc<int, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(int value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringToIntCurryAdapter04 : FSharpFunc<string, FSharpFunc<int, string>> {
    public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
    internal StringToIntCurryAdapter04(FSharpFunc<string, FSharpFunc<int, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<int, string> Invoke(string value) {
      FSharpFunc<int, string> next = InnerFunc.Invoke(value);
      return new IntToStringForwarder04(next);
    }
  }

  /// <summary>
  /// The pass-through stage for partial results of StringCurryAdapter11.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder09 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder09(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringCurryAdapter11 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter11(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// Same two-step application as the other two-string adapters; only the wrapper type differs.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder09(next);
    }
  }

  /// <summary>
  /// The pass-through stage for partial results of StringCurryAdapter12.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder10 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder10(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringCurryAdapter12 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter12(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder10(next);
    }
  }

  /// <summary>
  /// The pass-through stage for partial results of StringCurryAdapter13.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarder11 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    internal StringFuncForwarder11(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringCurryAdapter13 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    internal StringCurryAdapter13(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// The first string is consumed here and the second goes through StringFuncForwarder11, which
    /// returns the inner function's result unchanged.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> next = InnerFunc.Invoke(value);
      return new StringFuncForwarder11(next);
    }
  }
}
