/*
 * Supplies the small F# function objects that the HostIntake module hands to F# list and printf
 * functions. These are predicates over rows, lanes, API rounds, endpoints and edge groups,
 * selectors that pull one field out of a lane, row, tuple or work, and formatters that build
 * "name(mode)" and "key=value" strings. Each object keeps what it needs in fields set by its
 * constructor, and the ones without fields are shared through a static Instance. Several are built
 * from others: LaneCallTargetResolver uses RowLaneKeyMatcher, RowCallsLaneMatcher and
 * RowSysValueSelector to map a lane to system names, ApiRunMatcher creates an ApiControllerMatcher
 * for each API name, and ReachableWorkPredicate creates a TokenResetEdgeMatcher, which in turn
 * uses EndpointRefMatcher4 and CalledRefMatcher. The curried string wrappers let a two-argument
 * printf function be applied one string at a time through InvokeFast.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PrintfFormat = Microsoft.FSharp.Core.PrintfFormat<
  Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>,
  Microsoft.FSharp.Core.Unit,
  string,
  string,
  System.Tuple<string, string>
>;

namespace Melronor.Host;

public static partial class HostIntake
{
  internal sealed partial class FirstIntArgClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
  {
    /// <summary>
    /// Consumes only the string argument by handing it to Inner, and returns the resulting function
    /// that still waits for two ints. No int is supplied here, so formatting happens only after the
    /// caller applies both remaining arguments.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg10)
    {
      global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> a = this.Inner.Invoke(arg10);
      return a;
    }
  }

  /// <summary>
  /// A two-argument F# function that orders strings by their UTF-16 code units through
  /// string.CompareOrdinal, ignoring culture and case rules. Deriving from the OptimizedClosures
  /// form lets callers pass both strings in a single call. For example, "B" against "a" gives a
  /// negative result because 66 is less than 97. A null string sorts before any non-null string,
  /// and two nulls compare as equal with zero.
  /// </summary>
  [global::System.Serializable]
  internal sealed class OrdinalComparer2 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, string, int>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal OrdinalComparer2()
    {
    }

    public override int Invoke(string a, string b)
    {
      return string.CompareOrdinal(a, b);
    }

    /// <summary>
    /// The comparer has no fields, so this one shared instance serves every caller.
    /// </summary>
    internal static readonly global::Melronor.Host.HostIntake.OrdinalComparer2 Instance = new global::Melronor.Host.HostIntake.OrdinalComparer2();
  }

  /// <summary>
  /// Second stage of CurriedStringFunc4. It holds the function that already received the first
  /// string and applies it to the second string.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ForwardingStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ForwardingStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
    {
      this.InnerFunc = clo2;
    }

    /// <summary>
    /// The result is whatever the held function returns for the second string. This wrapper adds no
    /// behaviour of its own.
    /// </summary>
    public override string Invoke(string arg20)
    {
      return this.InnerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Wraps a curried two-string function so that applying the first string returns a
  /// ForwardingStringFunc instead of the inner function's own stage. ApiRowLabelFormatter builds
  /// one around the "%s(%s)" printf function before calling InvokeFast.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedStringFunc4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringFunc4(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
    {
      this.InnerFunc = clo1;
    }

    /// <summary>
    /// Each call applies InnerFunc to the first string and allocates a fresh ForwardingStringFunc
    /// around that partial result. Separate calls therefore never share a second stage.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
    {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> a = this.InnerFunc.Invoke(arg10);
      return new Melronor.Host.HostIntake.ForwardingStringFunc(a);
    }
  }

  /// <summary>
  /// Renders an API round as "apiName(mode)". The mode comes from SystemExecutionMode for the
  /// system that owns the round's command work. The sheet, the control IR and the work map are
  /// stored at construction and read again on every Invoke.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ApiRowLabelFormatter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.ApiRound, string>
  {
    public global::Melronor.Host.HostIntake.Sheet sheet;

    public global::Melronor.Ir.ControlProjectIr ControlIr;

    public global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> WorkById;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ApiRowLabelFormatter(global::Melronor.Host.HostIntake.Sheet sheet, global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> byId)
    {
      this.sheet = sheet;
      this.ControlIr = ir;
      this.WorkById = byId;
    }

    public override string Invoke(global::Melronor.Host.HostIntake.ApiRound row)
    {
      // The format has two %s slots: the first receives the round's apiName and the second
      // receives the execution mode.
      global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> a = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat("%s(%s)"));
      global::Melronor.Host.HostIntake.CurriedStringFunc4 f = new global::Melronor.Host.HostIntake.CurriedStringFunc4(a);
      string g = row.apiName;
      // FindWorkById resolves commandWorkKey through ControlIr and WorkById. A null option here
      // stands for None, meaning no work was found.
      global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> c = global::Melronor.Host.HostIntake.FindWorkById(this.ControlIr, this.WorkById, row.commandWorkKey);
      // SystemExecutionMode is called only when a work was found, and it receives that work's
      // SystemName together with the stored sheet.
      global::Microsoft.FSharp.Core.FSharpOption<string> b = c != null
        ? global::Microsoft.FSharp.Core.FSharpOption<string>.Some(global::Melronor.Host.HostIntake.SystemExecutionMode(this.sheet, c.Value.SystemName))
        : null;
      // An unresolved work yields an empty mode rather than a failure, so a label is always
      // produced. An apiName of "Open" with no matching work becomes "Open()", and with a mode of
      // "Auto" it becomes "Open(Auto)".
      string i = b != null ? b.Value : "";
      // InvokeFast applies both strings in order. Because the wrapper is not a two-argument
      // optimized function, the strings go through CurriedStringFunc4.Invoke and then the
      // ForwardingStringFunc it returns.
      return global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast(f, g, i);
    }
  }

  /// <summary>
  /// Keeps the API rounds that IsPerCommandRound rejects. The three stored values are passed
  /// through unchanged, so a round is kept exactly when that check returns false for it.
  /// </summary>
  [global::System.Serializable]
  internal sealed class UnmatchedRowPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.ApiRound, bool>
  {
    public global::Melronor.Host.HostIntake.Sheet sheet;

    public global::Melronor.Ir.ControlProjectIr ControlIr;

    public global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> WorkById;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal UnmatchedRowPredicate(global::Melronor.Host.HostIntake.Sheet sheet, global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> byId)
    {
      this.sheet = sheet;
      this.ControlIr = ir;
      this.WorkById = byId;
    }

    public override bool Invoke(global::Melronor.Host.HostIntake.ApiRound x)
    {
      return !global::Melronor.Host.HostIntake.IsPerCommandRound(this.sheet, this.ControlIr, this.WorkById, x);
    }
  }

  /// <summary>
  /// Second stage of CurriedPassthroughFunc. It applies the function that already holds the first
  /// string to the second string and returns its result.
  /// </summary>
  [global::System.Serializable]
  internal sealed class PassthroughStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PassthroughStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
    {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20)
    {
      return this.InnerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Same two-stage currying as CurriedStringFunc4, used by KeyValueFormatter for its "%s=%s"
  /// format. Each first-string application returns a new PassthroughStringFunc.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedPassthroughFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedPassthroughFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
    {
      this.InnerFunc = clo1;
    }

    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
    {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> a = this.InnerFunc.Invoke(arg10);
      return new Melronor.Host.HostIntake.PassthroughStringFunc(a);
    }
  }

  /// <summary>
  /// Turns a pair of a key and a JSON node into a "key=value" string. The key is passed through
  /// echo with the stored Rules, and the node is passed through serialize.
  /// </summary>
  [global::System.Serializable]
  internal sealed class KeyValueFormatter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>, string>
  {
    public global::Melronor.Host.HostIntake.IntakeRules Rules;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal KeyValueFormatter(global::Melronor.Host.HostIntake.IntakeRules r)
    {
      this.Rules = r;
    }

    public override string Invoke(global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> tupledArg)
    {
      // Item1 is the key and Item2 is the JSON node. The node is handed to serialize as it is, so
      // how a null node renders depends on serialize.
      string a = tupledArg.Item1;
      global::System.Text.Json.Nodes.JsonNode b = tupledArg.Item2;
      global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> c = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new PrintfFormat("%s=%s"));
      // C# evaluates arguments left to right, so echo runs before serialize. Their results fill
      // the first and second %s slots.
      return global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast(new global::Melronor.Host.HostIntake.CurriedPassthroughFunc(c), global::Melronor.Host.HostIntake.echo(this.Rules, a), global::Melronor.Host.HostIntake.serialize(b));
    }
  }

  /// <summary>
  /// Second stage of CurriedIntStringFunc. After the int has been fixed, it forwards the string
  /// argument to the held function.
  /// </summary>
  [global::System.Serializable]
  internal sealed class EchoStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal EchoStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
    {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20)
    {
      return this.InnerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Wraps a curried function that takes an int and then a string. Each int application returns a
  /// new EchoStringFunc around the partial result, so the string can be supplied later.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedIntStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedIntStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
    {
      this.InnerFunc = clo1;
    }

    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg10)
    {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> a = this.InnerFunc.Invoke(arg10);
      return new Melronor.Host.HostIntake.EchoStringFunc(a);
    }
  }

  /// <summary>
  /// A lane filter with no fields. One shared Instance can be passed to F# list functions wherever
  /// factual lanes are wanted.
  /// </summary>
  [global::System.Serializable]
  internal sealed class FactualLanePredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, bool>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal FactualLanePredicate()
    {
    }

    public override bool Invoke(global::Melronor.Host.HostIntake.Lane lane)
    {
      // The decision rests only on factual applied to Axis, and the other lane fields are ignored.
      return global::Melronor.Host.HostIntake.factual(lane.Axis);
    }

    internal static readonly global::Melronor.Host.HostIntake.FactualLanePredicate Instance = new global::Melronor.Host.HostIntake.FactualLanePredicate();
  }

  /// <summary>
  /// A lane-to-string projection with no fields, shared through Instance.
  /// </summary>
  [global::System.Serializable]
  internal sealed class LaneEntityNameSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal LaneEntityNameSelector()
    {
    }

    public override string Invoke(global::Melronor.Host.HostIntake.Lane lane)
    {
      // This selects sourceId2 from Axis.
      return lane.Axis.sourceId2;
    }

    internal static readonly global::Melronor.Host.HostIntake.LaneEntityNameSelector Instance = new global::Melronor.Host.HostIntake.LaneEntityNameSelector();
  }

  /// <summary>
  /// Unlike LaneBoundaryOrDefault, this selector does not look at End at all. Use it when the
  /// starting boundary is required whatever the lane's end holds.
  /// </summary>
  [global::System.Serializable]
  internal sealed class LaneBoundarySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, global::Melronor.Host.HostIntake.Boundary>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal LaneBoundarySelector()
    {
    }

    public override global::Melronor.Host.HostIntake.Boundary Invoke(global::Melronor.Host.HostIntake.Lane lane)
    {
      // Only Start is returned, even when End is set.
      return lane.Start;
    }

    internal static readonly global::Melronor.Host.HostIntake.LaneBoundarySelector Instance = new global::Melronor.Host.HostIntake.LaneBoundarySelector();
  }

  /// <summary>
  /// Picks the end boundary of a lane when it has one and the start boundary otherwise. The result
  /// is therefore never absent, as long as Start itself is set.
  /// </summary>
  [global::System.Serializable]
  internal sealed class LaneBoundaryOrDefault : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, global::Melronor.Host.HostIntake.Boundary>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal LaneBoundaryOrDefault()
    {
    }

    public override global::Melronor.Host.HostIntake.Boundary Invoke(global::Melronor.Host.HostIntake.Lane lane)
    {
      // When End is present it takes precedence, and Start is only the fallback.
      global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostIntake.Boundary> a = lane.End;
      // F# represents None as null, so a reference check against null separates Some from None.
      // The cast to object keeps any overloaded equality operator out of the test.
      if ((object)a != null)
        return a.Value;
      return lane.Start;
    }

    internal static readonly global::Melronor.Host.HostIntake.LaneBoundaryOrDefault Instance = new global::Melronor.Host.HostIntake.LaneBoundaryOrDefault();
  }

  /// <summary>
  /// Holds one lane and tests rows against it. LaneCallTargetResolver uses it to decide whether a
  /// lane's key names a row entity directly.
  /// </summary>
  [global::System.Serializable]
  internal sealed class RowLaneKeyMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool>
  {
    public global::Melronor.Host.HostIntake.Lane lane;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal RowLaneKeyMatcher(global::Melronor.Host.HostIntake.Lane lane)
    {
      this.lane = lane;
    }

    public override bool Invoke(global::Melronor.Host.HostIntake.Row w)
    {
      // The row's entity key must equal Key exactly, with ordinal, case-sensitive comparison.
      return string.Equals(global::Melronor.Host.HostIntake.entityKey(w), this.lane.Key);
    }
  }

  /// <summary>
  /// Reads each row's "sys" field as a string through ReadString. LaneCallTargetResolver uses it to
  /// turn calling rows into system names.
  /// </summary>
  [global::System.Serializable]
  internal sealed class RowSysValueSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal RowSysValueSelector()
    {
    }

    public override string Invoke(global::Melronor.Host.HostIntake.Row w)
    {
      return global::Melronor.Host.HostIntake.ReadString(w, "sys");
    }

    /// <summary>
    /// No fields, so this single instance is reused for every mapping.
    /// </summary>
    internal static readonly global::Melronor.Host.HostIntake.RowSysValueSelector Instance = new global::Melronor.Host.HostIntake.RowSysValueSelector();
  }

  /// <summary>
  /// Tests a single call list, as produced by callsOf for a row, for the stored string.
  /// RowCallsLaneMatcher creates one for each row it checks, holding the lane's Key.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CallListContainsPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public string value;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CallListContainsPredicate(string value)
    {
      this.value = value;
    }

    public override bool Invoke(global::Microsoft.FSharp.Collections.FSharpList<string> source)
    {
      string a = this.value;
      // The result is exactly what ContainsStringValue reports for this list and the stored value.
      return global::Melronor.Host.HostIntake.ContainsStringValue<string>(this.value, a, source);
    }
  }

  /// <summary>
  /// Holds one lane and reports whether a row calls it. It is the filter that
  /// LaneCallTargetResolver applies when the lane is not itself a row entity.
  /// </summary>
  [global::System.Serializable]
  internal sealed class RowCallsLaneMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool>
  {
    public global::Melronor.Host.HostIntake.Lane lane;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal RowCallsLaneMatcher(global::Melronor.Host.HostIntake.Lane lane)
    {
      this.lane = lane;
    }

    public override bool Invoke(global::Melronor.Host.HostIntake.Row w)
    {
      // The key is read once per row before the predicate is built, and ListModule.Exists stops at
      // the first call list that holds it.
      string a = this.lane.Key;
      // True when any call list produced by callsOf for this row holds Key.
      return global::Microsoft.FSharp.Collections.ListModule.Exists(new global::Melronor.Host.HostIntake.CallListContainsPredicate(a), global::Melronor.Host.HostIntake.callsOf(w));
    }
  }

  /// <summary>
  /// Maps a lane to a list of system names using the row list stored at construction. The rows are
  /// scanned once for a direct key match, and a second time only when that first scan finds
  /// nothing.
  /// </summary>
  [global::System.Serializable]
  internal sealed class LaneCallTargetResolver : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, global::Microsoft.FSharp.Collections.FSharpList<string>>
  {
    public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostIntake.Row> works;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal LaneCallTargetResolver(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostIntake.Row> works)
    {
      this.works = works;
    }

    public override global::Microsoft.FSharp.Collections.FSharpList<string> Invoke(global::Melronor.Host.HostIntake.Lane lane)
    {
      // A lane whose key matches a row's entity key is treated as naming its own system. It then
      // yields a single entry: the first part of splitKey applied to Key. In that case the call
      // lists are never consulted.
      if (global::Microsoft.FSharp.Collections.ListModule.Exists(new global::Melronor.Host.HostIntake.RowLaneKeyMatcher(lane), this.works))
        return global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(global::Melronor.Host.HostIntake.splitKey(lane.Key).Item1, FSharpList<string>.Empty);
      // Otherwise the systems are those read from the "sys" field of every row whose call list
      // contains Key. Rows are kept in their original order and repeats are not removed. The
      // result is empty when no row calls the lane.
      return global::Microsoft.FSharp.Collections.ListModule.Map(global::Melronor.Host.HostIntake.RowSysValueSelector.Instance, global::Microsoft.FSharp.Collections.ListModule.Filter(new global::Melronor.Host.HostIntake.RowCallsLaneMatcher(lane), this.works));
    }
  }

  /// <summary>
  /// Projects a string-and-int pair to its string, discarding the int. It has no fields and is
  /// shared through Instance.
  /// </summary>
  [global::System.Serializable]
  internal sealed class TupleFirstSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int>, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal TupleFirstSelector2()
    {
    }

    public override string Invoke(global::System.Tuple<string, int> tupledArg)
    {
      return tupledArg.Item1;
    }

    internal static readonly global::Melronor.Host.HostIntake.TupleFirstSelector2 Instance = new global::Melronor.Host.HostIntake.TupleFirstSelector2();
  }

  /// <summary>
  /// Matches an API round when its name equals the stored API name and its command work belongs to
  /// one of the stored controller systems. The IR, the work map and the controller set are used as
  /// they were passed in.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ApiControllerMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.ApiRound, bool>
  {
    public global::Melronor.Ir.ControlProjectIr ControlIr;

    public global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> WorkById;

    public global::Microsoft.FSharp.Collections.FSharpSet<string> controllers;

    public string api;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ApiControllerMatcher(global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> byId, global::Microsoft.FSharp.Collections.FSharpSet<string> controllers, string api)
    {
      this.ControlIr = ir;
      this.WorkById = byId;
      this.controllers = controllers;
      this.api = api;
    }

    public override bool Invoke(global::Melronor.Host.HostIntake.ApiRound row)
    {
      // The name is checked first using static string.Equals, which is ordinal and null-tolerant,
      // with two nulls counting as equal. This means FindWorkById runs only for rounds of the
      // requested API.
      if (string.Equals(row.apiName, this.api))
      {
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> a = global::Melronor.Host.HostIntake.FindWorkById(this.ControlIr, this.WorkById, row.commandWorkKey);
        // A round whose command work cannot be resolved counts as no match rather than raising an
        // error.
        if (a == null)
        {
          return false;
        }

        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> b = a;
        global::Melronor.Ir.IrWork c = b.Value;
        // Membership is tested against the resolved work's SystemName in the F# set. The
        // comparison is exact, so differences in case mean no match.
        return this.controllers.Contains(c.SystemName);
      }

      return false;
    }
  }

  /// <summary>
  /// Reports whether a run contains any API round, for a given API name, that is driven by one of
  /// the controller systems. The IR, the run, the work map and the controllers are stored once, and
  /// only the API name varies between calls.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ApiRunMatcher : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
  {
    public global::Melronor.Ir.ControlProjectIr ControlIr;

    public global::Melronor.Host.HostIntake.RunView run;

    public global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> WorkById;

    public global::Microsoft.FSharp.Collections.FSharpSet<string> controllers;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ApiRunMatcher(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Host.HostIntake.RunView run, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> byId, global::Microsoft.FSharp.Collections.FSharpSet<string> controllers)
    {
      this.ControlIr = ir;
      this.run = run;
      this.WorkById = byId;
      this.controllers = controllers;
    }

    public override bool Invoke(string api)
    {
      // A new ApiControllerMatcher is built for each API name, and the scan of ApiRounds2 stops at
      // the first round that matches. A run with no API rounds yields false.
      return global::Microsoft.FSharp.Collections.ListModule.Exists(new global::Melronor.Host.HostIntake.ApiControllerMatcher(this.ControlIr, this.WorkById, this.controllers, api), this.run.ApiRounds2);
    }
  }

  /// <summary>
  /// Projects a work to its Id. It has no fields and is shared through Instance.
  /// </summary>
  [global::System.Serializable]
  internal sealed class WorkIdSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal WorkIdSelector2()
    {
    }

    public override string Invoke(global::Melronor.Ir.IrWork h)
    {
      return h.Id;
    }

    internal static readonly global::Melronor.Host.HostIntake.WorkIdSelector2 Instance = new global::Melronor.Host.HostIntake.WorkIdSelector2();
  }

  /// <summary>
  /// True for an endpoint whose Ref equals the stored work's Id. The comparison is ordinal and
  /// case-sensitive.
  /// </summary>
  [global::System.Serializable]
  internal sealed class EndpointRefMatcher4 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool>
  {
    public global::Melronor.Ir.IrWork Work;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal EndpointRefMatcher4(global::Melronor.Ir.IrWork h)
    {
      this.Work = h;
    }

    public override bool Invoke(global::Melronor.Core.EndpointItem t)
    {
      return string.Equals(t.Ref, this.Work.Id);
    }
  }

  /// <summary>
  /// True for an endpoint whose Ref is a member of the stored set of called ids.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CalledRefMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool>
  {
    public global::Microsoft.FSharp.Collections.FSharpSet<string> called;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CalledRefMatcher(global::Microsoft.FSharp.Collections.FSharpSet<string> called)
    {
      this.called = called;
    }

    public override bool Invoke(global::Melronor.Core.EndpointItem s)
    {
      return this.called.Contains(s.Ref);
    }
  }

  /// <summary>
  /// Finds token-reset edges that point at one work and are driven from a called work.
  /// ReachableWorkPredicate creates one for each work that it checks.
  /// </summary>
  [global::System.Serializable]
  internal sealed class TokenResetEdgeMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, bool>
  {
    public global::Microsoft.FSharp.Collections.FSharpSet<string> called;

    public global::Melronor.Ir.IrWork Work;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal TokenResetEdgeMatcher(global::Microsoft.FSharp.Collections.FSharpSet<string> called, global::Melronor.Ir.IrWork h)
    {
      this.called = called;
      this.Work = h;
    }

    public override bool Invoke(global::Melronor.Ir.IrEdgeGroup edge)
    {
      global::Melronor.Core.CausalOp a = edge.Op;
      global::Melronor.Core.CausalOp b = global::Melronor.Core.CausalOp.TokenReset;
      // The op must equal CausalOp.TokenReset under F# generic equality, and some target must
      // refer to Work. Because && short-circuits, the sources are scanned only when both of those
      // hold. The last step needs some source whose Ref is in called, so an edge with empty
      // targets or empty sources never matches.
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer.Equals(a, b) && global::Microsoft.FSharp.Collections.ListModule.Exists(new global::Melronor.Host.HostIntake.EndpointRefMatcher4(this.Work), edge.Targets))
        return global::Microsoft.FSharp.Collections.ListModule.Exists(new global::Melronor.Host.HostIntake.CalledRefMatcher(this.called), edge.Sources);
      return false;
    }
  }

  /// <summary>
  /// Selects works that IsUnsheetedRearm accepts and that are reset by a token-reset edge coming
  /// from a called work. The IR, the set of sheet works and the called set are stored and shared by
  /// every check.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReachableWorkPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool>
  {
    public global::Melronor.Ir.ControlProjectIr ControlIr;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Collections.FSharpSet<global::System.Tuple<string, string>> sheetWorks;

    public global::Microsoft.FSharp.Collections.FSharpSet<string> called;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ReachableWorkPredicate(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpSet<global::System.Tuple<string, string>> sheetWorks, global::Microsoft.FSharp.Collections.FSharpSet<string> called)
    {
      this.ControlIr = ir;
      this.sheetWorks = sheetWorks;
      this.called = called;
    }

    public override bool Invoke(global::Melronor.Ir.IrWork h)
    {
      // IsUnsheetedRearm is evaluated first, and ControlIr.Edges is scanned only for works that
      // pass it. The scan stops at the first edge that matches.
      if (global::Melronor.Host.HostIntake.IsUnsheetedRearm(this.ControlIr, this.sheetWorks, h))
        return global::Microsoft.FSharp.Collections.ListModule.Exists(new global::Melronor.Host.HostIntake.TokenResetEdgeMatcher(this.called, h), this.ControlIr.Edges);
      return false;
    }
  }

  /// <summary>
  /// Tests whether an id names a work with a zero duration in the stored work map.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ZeroDurationIdPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
  {
    public global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> WorkById;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ZeroDurationIdPredicate(global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> byId)
    {
      this.WorkById = byId;
    }

    public override bool Invoke(string id)
    {
      // Ids missing from the map give false rather than throwing, while a null id makes
      // ContainsKey throw ArgumentNullException. For example, a work with DurationMs 0 gives true
      // and one with 250 gives false.
      if (this.WorkById.ContainsKey(id))
        return this.WorkById[id].DurationMs == 0;
      return false;
    }
  }

  /// <summary>
  /// Membership test of an edge's source endpoint in the chain set. ChainTransferEdgeMatcher
  /// requires it to hold for every source.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainSourceMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool>
  {
    public global::Microsoft.FSharp.Collections.FSharpSet<string> chain;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainSourceMatcher(global::Microsoft.FSharp.Collections.FSharpSet<string> chain)
    {
      this.chain = chain;
    }

    public override bool Invoke(global::Melronor.Core.EndpointItem s)
    {
      return this.chain.Contains(s.Ref);
    }
  }

  /// <summary>
  /// The same membership test, applied to target endpoints. ChainTransferEdgeMatcher requires it to
  /// hold for every target.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainTargetMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool>
  {
    public global::Microsoft.FSharp.Collections.FSharpSet<string> chain;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainTargetMatcher(global::Microsoft.FSharp.Collections.FSharpSet<string> chain)
    {
      this.chain = chain;
    }

    public override bool Invoke(global::Melronor.Core.EndpointItem t)
    {
      return this.chain.Contains(t.Ref);
    }
  }

  /// <summary>
  /// Matches transfer edges whose endpoints all lie inside one chain of ids. An edge that reaches
  /// outside the chain at either end is rejected.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainTransferEdgeMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, bool>
  {
    public global::Microsoft.FSharp.Collections.FSharpSet<string> chain;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainTransferEdgeMatcher(global::Microsoft.FSharp.Collections.FSharpSet<string> chain)
    {
      this.chain = chain;
    }

    public override bool Invoke(global::Melronor.Ir.IrEdgeGroup edge)
    {
      // ForAll is true on an empty list, so a transfer edge with no sources passes the source
      // test, and then only its targets decide. With the chain {A, B}, sources [A] and targets [B]
      // match, while targets [B, C] do not.
      if (edge.IsTransfer && global::Microsoft.FSharp.Collections.ListModule.ForAll(new global::Melronor.Host.HostIntake.ChainSourceMatcher(this.chain), edge.Sources))
        return global::Microsoft.FSharp.Collections.ListModule.ForAll(new global::Melronor.Host.HostIntake.ChainTargetMatcher(this.chain), edge.Targets);
      return false;
    }
  }

  /// <summary>
  /// Projects a string-and-int pair to its int, discarding the string. It has no fields and is
  /// shared through Instance.
  /// </summary>
  [global::System.Serializable]
  internal sealed class TupleSecondSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int>, int>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal TupleSecondSelector2()
    {
    }

    public override int Invoke(global::System.Tuple<string, int> tupledArg)
    {
      return tupledArg.Item2;
    }

    internal static readonly global::Melronor.Host.HostIntake.TupleSecondSelector2 Instance = new global::Melronor.Host.HostIntake.TupleSecondSelector2();
  }

  /// <summary>
  /// Selects string-and-int pairs whose string equals the stored API name, using ordinal,
  /// case-sensitive comparison.
  /// </summary>
  [global::System.Serializable]
  internal sealed class TupleApiMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int>, bool>
  {
    public string api;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal TupleApiMatcher(string api)
    {
      this.api = api;
    }

    public override bool Invoke(global::System.Tuple<string, int> tupledArg)
    {
      string a = tupledArg.Item1;
      // The int component is read but plays no part in the result, so pairs that differ only in
      // their int all match alike.
      _ = tupledArg.Item2;
      return string.Equals(a, this.api);
    }
  }

  /// <summary>
  /// Tests whether a millisecond value lies within a span widened by a tolerance on both sides.
  /// Both bounds are inclusive.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SpanToleranceMatcher : global::Microsoft.FSharp.Core.FSharpFunc<int, bool>
  {
    public int allowed;

    public decimal spanLo;

    public decimal spanHi;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SpanToleranceMatcher(int allowed, decimal spanLo, decimal spanHi)
    {
      this.allowed = allowed;
      this.spanLo = spanLo;
      this.spanHi = spanHi;
    }

    public override bool Invoke(int ms)
    {
      // The arithmetic is done in decimal, so neither the subtraction nor the addition can
      // overflow int. For example, with spanLo 100, spanHi 200 and allowed 10, the accepted range
      // is 90 to 210: 90 passes and 211 fails. The lower bound is tested first, and the upper
      // bound only when the lower one holds.
      if (System.Convert.ToDecimal(ms) >= this.spanLo - System.Convert.ToDecimal(this.allowed))
        return System.Convert.ToDecimal(ms) <= this.spanHi + System.Convert.ToDecimal(this.allowed);
      return false;
    }
  }

  [global::System.Serializable]
  internal sealed partial class IntToStringFunc2 : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
  {
    /// <summary>
    /// Holds the int-to-string function that this object applies. DebuggerBrowsable Never hides it
    /// from debugger variable views.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;
  }
}
