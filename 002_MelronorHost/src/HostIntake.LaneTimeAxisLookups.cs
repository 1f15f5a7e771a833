/*
 * Supplies the small function objects that the intake code passes to F# collection and currying
 * helpers. These are predicates that filter lanes, rows and time axes; selectors that project one
 * field; lookups into the time-axis and visual-source maps; and wrappers around curried string
 * functions. The wrappers form chains: applying one argument returns the next wrapper around the
 * partially applied inner function. A curried call of N arguments therefore passes through N
 * wrappers before the innermost forwarder returns the final string. Classes that capture no state
 * expose a shared static Instance, while those that need a key, name, map or context take it in
 * the constructor and keep it in a public field.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostIntake {

  internal sealed partial class PartialPairApplier : FSharpFunc<string, FSharpFunc<string, string>> {
    /// <summary>
    /// Keeps the two-argument curried function whose partial applications are returned unchanged;
    /// this is the last link of the PartialTripleApplier chain.
    /// </summary>
    internal PartialPairApplier(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }

    /// <summary>
    /// Returns the inner function's partial result directly rather than wrapping it again, so the
    /// final string goes straight to the function the inner one produced.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> a = InnerFunc.Invoke(arg);
      return a;
    }
  }

  /// <summary>
  /// Three-argument curried wrapper. Applying the first string yields a PartialPairApplier around
  /// the inner function's partial result, so the call f a b c still reaches the wrapped function
  /// with all three arguments in order.
  /// </summary>
  [Serializable]
  internal sealed class PartialTripleApplier : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Wrapped;

    internal PartialTripleApplier(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, string>> a = Wrapped.Invoke(arg);
      return new HostIntake.PartialPairApplier(a);
    }
  }

  /// <summary>
  /// Last link of the PairApplierSlot1 chain; forwards the final argument to the function produced
  /// by the first application and returns its string.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderSlot2 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Wrapped;

    internal StringForwarderSlot2(FSharpFunc<string, string> wrapped) {
      this.Wrapped = wrapped;
    }

    public override string Invoke(string arg) {
      return Wrapped.Invoke(arg);
    }
  }

  /// <summary>
  /// Two-argument wrapper that hands back a StringForwarderSlot2 after the first string, so the
  /// wrapped function sees both arguments in the order given.
  /// </summary>
  [Serializable]
  internal sealed class PairApplierSlot1 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;

    internal PairApplierSlot1(FSharpFunc<string, FSharpFunc<string, string>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> a = Wrapped.Invoke(arg);
      return new HostIntake.StringForwarderSlot2(a);
    }
  }

  /// <summary>
  /// Innermost forwarder of the four-argument chain started by QuadApplierSlot1; it relays the
  /// fourth string.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderSlot4 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Wrapped;

    internal StringForwarderSlot4(FSharpFunc<string, string> wrapped) {
      this.Wrapped = wrapped;
    }

    public override string Invoke(string arg) {
      return Wrapped.Invoke(arg);
    }
  }

  /// <summary>
  /// Third link of the QuadApplierSlot1 chain, wrapping the function left after three arguments.
  /// </summary>
  [Serializable]
  internal sealed class PairApplierSlot3 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;

    internal PairApplierSlot3(FSharpFunc<string, FSharpFunc<string, string>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> a = Wrapped.Invoke(arg);
      return new HostIntake.StringForwarderSlot4(a);
    }
  }

  /// <summary>
  /// Second link of the QuadApplierSlot1 chain, turning the two-argument remainder into a
  /// PairApplierSlot3.
  /// </summary>
  [Serializable]
  internal sealed class TripleApplierSlot2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Wrapped;

    internal TripleApplierSlot2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, string>> a = Wrapped.Invoke(arg);
      return new HostIntake.PairApplierSlot3(a);
    }
  }

  /// <summary>
  /// Entry point of a four-argument curried wrapper. Trace for f a b c d: QuadApplierSlot1 applies
  /// a and returns TripleApplierSlot2, which applies b and returns PairApplierSlot3, which applies
  /// c and returns StringForwarderSlot4, which applies d and returns the wrapped function's string.
  /// </summary>
  [Serializable]
  internal sealed class QuadApplierSlot1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Wrapped;

    internal QuadApplierSlot1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> a = Wrapped.Invoke(arg);
      return new HostIntake.TripleApplierSlot2(a);
    }
  }

  /// <summary>
  /// Innermost forwarder of the PairApplierSlot1Plain chain; it behaves like StringForwarderSlot2
  /// but is a separate type.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderSlot2Plain : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Wrapped;

    internal StringForwarderSlot2Plain(FSharpFunc<string, string> wrapped) {
      this.Wrapped = wrapped;
    }

    public override string Invoke(string arg) {
      return Wrapped.Invoke(arg);
    }
  }

  /// <summary>
  /// Two-argument wrapper that, like PairApplierSlot1, returns a forwarder after the first string,
  /// here a StringForwarderSlot2Plain.
  /// </summary>
  [Serializable]
  internal sealed class PairApplierSlot1Plain : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;

    internal PairApplierSlot1Plain(FSharpFunc<string, FSharpFunc<string, string>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> a = Wrapped.Invoke(arg);
      return new HostIntake.StringForwarderSlot2Plain(a);
    }
  }

  /// <summary>
  /// Projects a row onto its "id" and "src" string columns as a tuple, with id first. The shared
  /// Instance can be reused because it holds no state.
  /// </summary>
  [Serializable]
  internal sealed class RowToIdSrcTuple : FSharpFunc<HostIntake.Row, Tuple<string, string>> {
    internal RowToIdSrcTuple() {
    }

    public override Tuple<string, string> Invoke(HostIntake.Row v) {
      return new Tuple<string, string>(HostIntake.ReadString(v, "id"), HostIntake.ReadString(v, "src"));
    }

    internal static readonly HostIntake.RowToIdSrcTuple Instance = new HostIntake.RowToIdSrcTuple();
  }

  /// <summary>
  /// Matches lanes whose Key equals the captured key using ordinal string.Equals, so the comparison
  /// is case-sensitive and two null values count as equal.
  /// </summary>
  [Serializable]
  internal sealed class LaneKeyMatcher : FSharpFunc<HostIntake.Lane, bool> {
    public string key;

    internal LaneKeyMatcher(string key) {
      this.key = key;
    }

    public override bool Invoke(HostIntake.Lane lane) {
      return string.Equals(lane.Key, key);
    }
  }

  /// <summary>
  /// Keeps only lanes usable for timing. The row's stValue must not be exactly "assumed", the
  /// lane's axis must pass factual, and the axis must carry a msPerUnit value. The checks run in
  /// that order and stop at the first failure, so msPerUnit is read only for factual axes on rows
  /// that are not "assumed".
  /// </summary>
  [Serializable]
  internal sealed class LiveLaneFilter : FSharpFunc<HostIntake.Lane, bool> {
    internal LiveLaneFilter() {
    }

    public override bool Invoke(HostIntake.Lane lane) {
      HostIntake.Row a = lane.Row;
      if (!string.Equals(a.stValue, "assumed") && HostIntake.factual(lane.Axis)) {
        // Comparing through an object cast tests msPerUnit against null, so an unset value makes
        // the lane fail.
        return (object)lane.Axis.msPerUnit != null;
      }
      return false;
    }

    internal static readonly HostIntake.LiveLaneFilter Instance = new HostIntake.LiveLaneFilter();
  }

  /// <summary>
  /// Resolves a time-axis id against ctx.TimeAxes at call time, returning Some axis when the id is
  /// a key and None otherwise. It captures the context, not a copy of the map.
  /// </summary>
  [Serializable]
  internal sealed class TimeAxisLookup : FSharpFunc<string, FSharpOption<HostIntake.TimeAxis>> {
    public HostIntake.Ctx ctx;

    internal TimeAxisLookup(HostIntake.Ctx ctx) {
      this.ctx = ctx;
    }

    public override FSharpOption<HostIntake.TimeAxis> Invoke(string id) {
      return MapModule.TryFind<string, HostIntake.TimeAxis>(id, ctx.TimeAxes);
    }
  }

  /// <summary>
  /// Maps an event id to its visual source id. An id beginning with an uppercase "S" is treated as
  /// a source already and returned unchanged, so "S7" gives Some "S7". Any other id, such as "E3",
  /// is looked up in visualSource and gives None when absent.
  /// </summary>
  [Serializable]
  internal sealed class VisualSourceLookup : FSharpFunc<string, FSharpOption<string>> {
    public FSharpMap<string, string> visualSource;

    internal VisualSourceLookup(FSharpMap<string, string> visualSource) {
      this.visualSource = visualSource;
    }

    public override FSharpOption<string> Invoke(string ev) {
      // The prefix test is ordinal and case-sensitive, so "s7" goes to the map lookup; a null id
      // throws here before any lookup.
      if (ev.StartsWith("S", StringComparison.Ordinal)) {
        return FSharpOption<string>.Some(ev);
      }
      return MapModule.TryFind<string, string>(ev, visualSource);
    }
  }

  /// <summary>
  /// Projects a lane to the sourceId2 field of its time axis.
  /// </summary>
  [Serializable]
  internal sealed class LaneSourceSelector : FSharpFunc<HostIntake.Lane, string> {
    internal LaneSourceSelector() {
    }

    public override string Invoke(HostIntake.Lane lane) {
      return lane.Axis.sourceId2;
    }

    internal static readonly HostIntake.LaneSourceSelector Instance = new HostIntake.LaneSourceSelector();
  }

  /// <summary>
  /// Inverse of factual, used to select the time axes that do not pass that check.
  /// </summary>
  [Serializable]
  internal sealed class NonFactualFilter : FSharpFunc<HostIntake.TimeAxis, bool> {
    internal NonFactualFilter() {
    }

    public override bool Invoke(HostIntake.TimeAxis x) {
      return !HostIntake.factual(x);
    }

    internal static readonly HostIntake.NonFactualFilter Instance = new HostIntake.NonFactualFilter();
  }

  /// <summary>
  /// Builds a display label for a time axis from its basis. The marker is appended only when
  /// perception is exactly "KEYFRAMES_ONLY", so basis "wall" gives "wall·KEYFRAMES_ONLY"; any other
  /// perception, including null, gives "wall".
  /// </summary>
  [Serializable]
  internal sealed class TimeAxisLabel : FSharpFunc<HostIntake.TimeAxis, string> {
    internal TimeAxisLabel() {
    }

    public override string Invoke(HostIntake.TimeAxis a) {
      if (string.Equals(a.perception, "KEYFRAMES_ONLY")) {
        return a.basis + "·KEYFRAMES_ONLY";
      }
      return a.basis;
    }

    internal static readonly HostIntake.TimeAxisLabel Instance = new HostIntake.TimeAxisLabel();
  }

  /// <summary>
  /// Innermost forwarder of the TripleApplierSlot1 chain; relays the third string.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderSlot3 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Wrapped;

    internal StringForwarderSlot3(FSharpFunc<string, string> wrapped) {
      this.Wrapped = wrapped;
    }

    public override string Invoke(string arg) {
      return Wrapped.Invoke(arg);
    }
  }

  /// <summary>
  /// Middle link of the TripleApplierSlot1 chain, wrapping the remainder after one argument.
  /// </summary>
  [Serializable]
  internal sealed class PairApplierSlot2 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;

    internal PairApplierSlot2(FSharpFunc<string, FSharpFunc<string, string>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> a = Wrapped.Invoke(arg);
      return new HostIntake.StringForwarderSlot3(a);
    }
  }

  /// <summary>
  /// Three-argument curried wrapper. TripleApplierSlot1 applies the first string and returns
  /// PairApplierSlot2, which applies the second and returns StringForwarderSlot3 for the third.
  /// </summary>
  [Serializable]
  internal sealed class TripleApplierSlot1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Wrapped;

    internal TripleApplierSlot1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, string>> a = Wrapped.Invoke(arg);
      return new HostIntake.PairApplierSlot2(a);
    }
  }

  /// <summary>
  /// Same ordinal, case-sensitive equality on Key as LaneKeyMatcher, held as a distinct type.
  /// </summary>
  [Serializable]
  internal sealed class LaneKeyFilter : FSharpFunc<HostIntake.Lane, bool> {
    public string key;

    internal LaneKeyFilter(string key) {
      this.key = key;
    }

    public override bool Invoke(HostIntake.Lane lane) {
      return string.Equals(lane.Key, key);
    }
  }

  /// <summary>
  /// Innermost forwarder of the StringTimeStampApplier chain; it receives the final string after
  /// both long values.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderSlot4Plain : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Wrapped;

    internal StringForwarderSlot4Plain(FSharpFunc<string, string> wrapped) {
      this.Wrapped = wrapped;
    }

    public override string Invoke(string arg) {
      return Wrapped.Invoke(arg);
    }
  }

  /// <summary>
  /// Third link of the StringTimeStampApplier chain; applies the second long and wraps what
  /// remains.
  /// </summary>
  [Serializable]
  internal sealed class TimeStampPartialApplier : FSharpFunc<long, FSharpFunc<string, string>> {
    public FSharpFunc<long, FSharpFunc<string, string>> Wrapped;

    internal TimeStampPartialApplier(FSharpFunc<long, FSharpFunc<string, string>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, string> Invoke(long arg) {
      FSharpFunc<string, string> a = Wrapped.Invoke(arg);
      return new HostIntake.StringForwarderSlot4Plain(a);
    }
  }

  /// <summary>
  /// Second link of the StringTimeStampApplier chain; applies the first long and passes the rest to
  /// TimeStampPartialApplier.
  /// </summary>
  [Serializable]
  internal sealed class TimeStampPairApplier : FSharpFunc<long, FSharpFunc<long, FSharpFunc<string, string>>> {
    public FSharpFunc<long, FSharpFunc<long, FSharpFunc<string, string>>> Wrapped;

    internal TimeStampPairApplier(FSharpFunc<long, FSharpFunc<long, FSharpFunc<string, string>>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<long, FSharpFunc<string, string>> Invoke(long arg) {
      FSharpFunc<long, FSharpFunc<string, string>> a = Wrapped.Invoke(arg);
      return new HostIntake.TimeStampPartialApplier(a);
    }
  }

  /// <summary>
  /// Wrapper for a curried function taking a string, two longs and a string, in that order. For f s
  /// t1 t2 x, each application returns the next wrapper: TimeStampPairApplier, then
  /// TimeStampPartialApplier, then StringForwarderSlot4Plain, which returns the wrapped function's
  /// string.
  /// </summary>
  [Serializable]
  internal sealed class StringTimeStampApplier : FSharpFunc<string, FSharpFunc<long, FSharpFunc<long, FSharpFunc<string, string>>>> {
    public FSharpFunc<string, FSharpFunc<long, FSharpFunc<long, FSharpFunc<string, string>>>> Wrapped;

    internal StringTimeStampApplier(FSharpFunc<string, FSharpFunc<long, FSharpFunc<long, FSharpFunc<string, string>>>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<long, FSharpFunc<long, FSharpFunc<string, string>>> Invoke(string arg) {
      FSharpFunc<long, FSharpFunc<long, FSharpFunc<string, string>>> a = Wrapped.Invoke(arg);
      return new HostIntake.TimeStampPairApplier(a);
    }
  }

  /// <summary>
  /// Accepts a row whose "mode" column is exactly "per_command" or exactly "auto". Any other value,
  /// including a different letter case or null, is rejected.
  /// </summary>
  [Serializable]
  internal sealed class ModeIsPerCommandOrAuto : FSharpFunc<HostIntake.Row, bool> {
    internal ModeIsPerCommandOrAuto() {
    }

    public override bool Invoke(HostIntake.Row c) {
      string a = HostIntake.ReadString(c, "mode");
      if (string.Equals(a, "per_command")) {
        return true;
      }
      return string.Equals(a, "auto");
    }

    internal static readonly HostIntake.ModeIsPerCommandOrAuto Instance = new HostIntake.ModeIsPerCommandOrAuto();
  }

  /// <summary>
  /// Projects an action row to its "name" column.
  /// </summary>
  [Serializable]
  internal sealed class ActionRowName : FSharpFunc<HostIntake.Row, string> {
    internal ActionRowName() {
    }

    public override string Invoke(HostIntake.Row a) {
      return HostIntake.ReadString(a, "name");
    }

    internal static readonly HostIntake.ActionRowName Instance = new HostIntake.ActionRowName();
  }

  /// <summary>
  /// Selects rows by their "sys" column, comparing it with the value stored in the name field using
  /// ordinal equality.
  /// </summary>
  [Serializable]
  internal sealed class ActionNameFilter : FSharpFunc<HostIntake.Row, bool> {
    public string name;

    internal ActionNameFilter(string name) {
      this.name = name;
    }

    public override bool Invoke(HostIntake.Row a) {
      return string.Equals(HostIntake.ReadString(a, "sys"), name);
    }
  }

  /// <summary>
  /// Selects lanes by the first item that splitKey returns for the lane key. Lanes sharing that
  /// leading component all match the captured name, whatever the rest of the key holds.
  /// </summary>
  [Serializable]
  internal sealed class LaneNameFilter : FSharpFunc<HostIntake.Lane, bool> {
    public string name;

    internal LaneNameFilter(string name) {
      this.name = name;
    }

    public override bool Invoke(HostIntake.Lane lane) {
      return string.Equals(HostIntake.splitKey(lane.Key).Item1, name);
    }
  }

  /// <summary>
  /// Projects a lane to its whole Key.
  /// </summary>
  [Serializable]
  internal sealed class LaneKeySelector : FSharpFunc<HostIntake.Lane, string> {
    internal LaneKeySelector() {
    }

    public override string Invoke(HostIntake.Lane lane) {
      return lane.Key;
    }

    internal static readonly HostIntake.LaneKeySelector Instance = new HostIntake.LaneKeySelector();
  }

  /// <summary>
  /// Innermost forwarder of the TripleApplierSlot2Alt chain.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarderSlot4Alt : FSharpFunc<string, string> {
    public FSharpFunc<string, string> Wrapped;

    internal StringForwarderSlot4Alt(FSharpFunc<string, string> wrapped) {
      this.Wrapped = wrapped;
    }

    public override string Invoke(string arg) {
      return Wrapped.Invoke(arg);
    }
  }

  /// <summary>
  /// Middle link of the TripleApplierSlot2Alt chain.
  /// </summary>
  [Serializable]
  internal sealed class PairApplierSlot3Alt : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;

    internal PairApplierSlot3Alt(FSharpFunc<string, FSharpFunc<string, string>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> a = Wrapped.Invoke(arg);
      return new HostIntake.StringForwarderSlot4Alt(a);
    }
  }

  /// <summary>
  /// Three-argument wrapper with the same behaviour as TripleApplierSlot1. The first string yields
  /// PairApplierSlot3Alt, the second yields StringForwarderSlot4Alt, and the third produces the
  /// result.
  /// </summary>
  [Serializable]
  internal sealed class TripleApplierSlot2Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Wrapped;

    internal TripleApplierSlot2Alt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrapped) {
      this.Wrapped = wrapped;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, string>> a = Wrapped.Invoke(arg);
      return new HostIntake.PairApplierSlot3Alt(a);
    }
  }

  [Serializable]
  internal sealed partial class CurriedStringFunction1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
    /// <summary>
    /// The four-argument curried string function passed to the constructor, stored without change.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

    internal CurriedStringFunction1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
      this.Inner = inner;
    }
  }
}
