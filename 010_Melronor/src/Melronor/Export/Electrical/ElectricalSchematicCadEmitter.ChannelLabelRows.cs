/*
 * Supplies the F# function objects the schematic emitter uses to build channel label rows and to
 * apply curried string-producing functions one argument at a time. ChannelLabelBuilder turns one
 * ChannelPosition into an eight-string row and fills in placeholders for spare channels. Each of
 * the other classes wraps a captured curried function. Its Invoke passes the argument to that
 * function at once and wraps the partial result in the next, shorter wrapper, until the last link
 * returns the captured function's string unchanged. Chains start at HeaderFormatter3 (int, two
 * strings, five ints), CurriedIntPartial (int, string, five ints), StringCurryCapture3 (four
 * strings), StringTriplePartial (three strings) and StringPairPartial (two strings), and no link
 * adds logic of its own.
 */
using System;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Export.Electrical
{
  public static partial class ElectricalSchematicCadEmitter
  {
    internal sealed partial class CurriedStringPartial : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>
    {
      /// <summary>
      /// The curried function being relayed; it is set by the constructor and is never replaced in
      /// the shown code.
      /// </summary>
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> CapturedStringFunction;

      internal CurriedStringPartial(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> capturedStringFunction)
      {
        this.CapturedStringFunction = capturedStringFunction;
      }

      /// <summary>
      /// Applying the string leaves a function of five ints, so the caller must still supply five
      /// ints, one per Invoke, before a string comes back.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Invoke(string argument)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> next = CapturedStringFunction.Invoke(argument);
        return new IntQuintPartial(next);
      }
    }

    /// <summary>
    /// Entry link for a function taking an int, then a string, then five ints. The result is the
    /// same string the captured function gives when it receives all seven arguments directly.
    /// </summary>
    [Serializable]
    internal sealed class CurriedIntPartial : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>
    {
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> CapturedIntFunction;

      internal CurriedIntPartial(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> capturedIntFunction)
      {
        this.CapturedIntFunction = capturedIntFunction;
      }

      /// <summary>
      /// For example, Invoke(7) calls CapturedIntFunction.Invoke(7) immediately, so any work the
      /// captured function does on partial application happens here rather than being deferred.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> Invoke(int argument)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> next = CapturedIntFunction.Invoke(argument);
        return new CurriedStringPartial(next);
      }
    }

    /// <summary>
    /// Final link of the StringPairPartial chain: it takes the last string argument and produces
    /// the result.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionAdapter : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> CapturedStringTransform;

      internal StringFunctionAdapter(FSharpFunc<string, string> capturedStringTransform)
      {
        this.CapturedStringTransform = capturedStringTransform;
      }

      /// <summary>
      /// Returns the captured function's string as is, with no formatting or null handling added.
      /// </summary>
      public override string Invoke(string argument)
      {
        return CapturedStringTransform.Invoke(argument);
      }
    }

    /// <summary>
    /// Two-string chain: the first string is applied here and the second goes to the
    /// StringFunctionAdapter this returns.
    /// </summary>
    [Serializable]
    internal sealed class StringPairPartial : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> CapturedStringPairFunction;

      internal StringPairPartial(FSharpFunc<string, FSharpFunc<string, string>> capturedStringPairFunction)
      {
        this.CapturedStringPairFunction = capturedStringPairFunction;
      }

      /// <summary>
      /// The partial result is rewrapped rather than returned bare, so every step of the chain is
      /// one of these serializable wrapper types.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string argument)
      {
        FSharpFunc<string, string> next = CapturedStringPairFunction.Invoke(argument);
        return new StringFunctionAdapter(next);
      }
    }

    /// <summary>
    /// Builds the table row of one channel position: channel, address, relay tag,
    /// terminal, wire number, safe state, pair id and logical signal.
    /// </summary>
    [Serializable]
    internal sealed class ChannelLabelBuilder : FSharpFunc<ChannelPosition, FSharpList<string>>
    {
      /// <summary>
      /// Used only to look up the safe state of a channel that has a row, and never for spare
      /// channels.
      /// </summary>
      public ElectricalPlan plan;

      internal ChannelLabelBuilder(ElectricalPlan plan)
      {
        this.plan = plan;
      }

      /// <summary>
      /// Builds the row in the column order given in the summary. Fields tied to a row fall back to
      /// placeholders when the position has no row, while terminal, wire number and pair id come
      /// from the position itself.
      /// </summary>
      public override FSharpList<string> Invoke(ChannelPosition ch)
      {
        // The "00" format pads to at least two digits with the invariant culture, so 3 gives
        // "CH03" and 12 gives "CH12". Values of 100 or more are not truncated, so 123 gives
        // "CH123".
        string channel = "CH" + ch.channelValue.ToString("00", CultureInfo.InvariantCulture);
        FSharpOption<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> row = ch.rowValue;
        // An F# None option is null at runtime, so a null row marks a spare channel and its
        // address column reads "SPARE".
        string address = row != null ? row.Value.Address : "SPARE";
        FSharpOption<string> relayTag = ch.relayTagValue;
        // A relay tag shows only when the channel also has a row. A tag on a spare position still
        // prints "-".
        string relay = row != null && relayTag != null ? relayTag.Value : "-";
        // Terminal and wire number are copied even for spare channels, so a spare row keeps its
        // physical wiring columns.
        string terminal = ch.terminalValue;
        string wireNumber = ch.wireNumberValue;
        // safeStateOf is reached only when a row exists, so it is never handed an absent row.
        // Spare channels get "-".
        string safeState = row != null ? IoBomWorkbookEmitter.safeStateOf(plan, row.Value) : "-";
        // The pair id does not depend on the row. Any position with a pair id shows it, spare or
        // not.
        string pairId = ch.pairIdValue != null ? ch.pairIdValue.Value : "-";
        string logical = row != null ? row.Value.Logical : "SPARE";
        // Always eight entries. If a column is added or reordered, it has to stay in step with the
        // header of the table these rows fill.
        return ListModule.OfArray(new[] { channel, address, relay, terminal, wireNumber, safeState, pairId, logical });
      }
    }

    /// <summary>
    /// Last link of the five-int tail: it receives the fifth int and yields the final string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringAdapter3 : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> CapturedIntTransform;

      internal IntToStringAdapter3(FSharpFunc<int, string> capturedIntTransform)
      {
        this.CapturedIntTransform = capturedIntTransform;
      }

      /// <summary>
      /// Passes the int straight to the captured function and returns its string unchanged.
      /// </summary>
      public override string Invoke(int argument)
      {
        return CapturedIntTransform.Invoke(argument);
      }
    }

    /// <summary>
    /// Holds a function still needing two ints. Applying one int leaves a single int for
    /// IntToStringAdapter3.
    /// </summary>
    [Serializable]
    internal sealed class IntPairPartial : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> CapturedIntPairFunction;

      internal IntPairPartial(FSharpFunc<int, FSharpFunc<int, string>> capturedIntPairFunction)
      {
        this.CapturedIntPairFunction = capturedIntPairFunction;
      }

      /// <summary>
      /// The first of the two ints is applied now, and the last is left for the returned adapter.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int argument)
      {
        FSharpFunc<int, string> next = CapturedIntPairFunction.Invoke(argument);
        return new IntToStringAdapter3(next);
      }
    }

    /// <summary>
    /// Link for three remaining ints. Each Invoke removes one int and hands the rest to
    /// IntPairPartial.
    /// </summary>
    [Serializable]
    internal sealed class IntTriplePartial : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> CapturedIntTripleFunction;

      internal IntTriplePartial(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> capturedIntTripleFunction)
      {
        this.CapturedIntTripleFunction = capturedIntTripleFunction;
      }

      /// <summary>
      /// After this call two ints remain outstanding.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int argument)
      {
        FSharpFunc<int, FSharpFunc<int, string>> next = CapturedIntTripleFunction.Invoke(argument);
        return new IntPairPartial(next);
      }
    }

    /// <summary>
    /// Link for four remaining ints, feeding IntTriplePartial.
    /// </summary>
    [Serializable]
    internal sealed class IntQuadPartial : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> CapturedIntQuadFunction;

      internal IntQuadPartial(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> capturedIntQuadFunction)
      {
        this.CapturedIntQuadFunction = capturedIntQuadFunction;
      }

      /// <summary>
      /// Applies the fourth-from-last int; three ints remain afterwards.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int argument)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> next = CapturedIntQuadFunction.Invoke(argument);
        return new IntTriplePartial(next);
      }
    }

    /// <summary>
    /// Shared tail of the HeaderFormatter3, CurriedIntPartial and CurriedStringPartial chains,
    /// covering the five trailing ints.
    /// </summary>
    [Serializable]
    internal sealed class IntQuintPartial : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> CapturedIntQuintFunction;

      internal IntQuintPartial(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> capturedIntQuintFunction)
      {
        this.CapturedIntQuintFunction = capturedIntQuintFunction;
      }

      /// <summary>
      /// Applies the first of the five ints, and IntQuadPartial takes the remaining four.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int argument)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> next = CapturedIntQuintFunction.Invoke(argument);
        return new IntQuadPartial(next);
      }
    }

    /// <summary>
    /// Link for one string followed by five ints, reached from StringPairIntQuintPartial.
    /// </summary>
    [Serializable]
    internal sealed class StringIntQuintPartial : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>
    {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> CapturedStringIntQuintFunction;

      internal StringIntQuintPartial(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> capturedStringIntQuintFunction)
      {
        this.CapturedStringIntQuintFunction = capturedStringIntQuintFunction;
      }

      /// <summary>
      /// After the string is applied, the five-int tail is handed to IntQuintPartial.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Invoke(string argument)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> next = CapturedStringIntQuintFunction.Invoke(argument);
        return new IntQuintPartial(next);
      }
    }

    /// <summary>
    /// Link for two strings followed by five ints, reached from HeaderFormatter3.
    /// </summary>
    [Serializable]
    internal sealed class StringPairIntQuintPartial : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> CapturedStringPairIntQuintFunction;

      internal StringPairIntQuintPartial(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> capturedStringPairIntQuintFunction)
      {
        this.CapturedStringPairIntQuintFunction = capturedStringPairIntQuintFunction;
      }

      /// <summary>
      /// Applies the first string, and the second string plus five ints move on to
      /// StringIntQuintPartial.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> Invoke(string argument)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>> next = CapturedStringPairIntQuintFunction.Invoke(argument);
        return new StringIntQuintPartial(next);
      }
    }

    /// <summary>
    /// Head of the longest chain: an int, two strings, then five ints, eight arguments in all.
    /// </summary>
    [Serializable]
    internal sealed class HeaderFormatter3 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>
    {
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> CapturedIntStringPairFunction;

      internal HeaderFormatter3(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> capturedIntStringPairFunction)
      {
        this.CapturedIntStringPairFunction = capturedIntStringPairFunction;
      }

      /// <summary>
      /// Trace for arguments 1, "a", "b", 2, 3, 4, 5, 6: this link applies 1, the next two apply
      /// "a" and "b", and IntQuintPartial through IntToStringAdapter3 apply 2 to 6. The last link
      /// returns the captured function's string for those eight values.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> Invoke(int argument)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>> next = CapturedIntStringPairFunction.Invoke(argument);
        return new StringPairIntQuintPartial(next);
      }
    }

    /// <summary>
    /// Final link of the StringTriplePartial chain: it takes the third string and returns the
    /// result.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionForwarder : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> CapturedStringForwardFunction;

      internal StringFunctionForwarder(FSharpFunc<string, string> capturedStringForwardFunction)
      {
        this.CapturedStringForwardFunction = capturedStringForwardFunction;
      }

      /// <summary>
      /// Forwards without change, so a null from the captured function reaches the caller as null.
      /// </summary>
      public override string Invoke(string argument)
      {
        return CapturedStringForwardFunction.Invoke(argument);
      }
    }

    /// <summary>
    /// Middle link of the three-string chain: it applies the second string and wraps what is left
    /// in StringFunctionForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringPairFunctionAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> CapturedStringPairAdapterFunction;

      internal StringPairFunctionAdapter(FSharpFunc<string, FSharpFunc<string, string>> capturedStringPairAdapterFunction)
      {
        this.CapturedStringPairAdapterFunction = capturedStringPairAdapterFunction;
      }

      /// <summary>
      /// Applies the argument at once and rewraps the one-string remainder.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string argument)
      {
        FSharpFunc<string, string> next = CapturedStringPairAdapterFunction.Invoke(argument);
        return new StringFunctionForwarder(next);
      }
    }

    /// <summary>
    /// Head of the three-string chain. Its result equals the captured function applied to all three
    /// strings.
    /// </summary>
    [Serializable]
    internal sealed class StringTriplePartial : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> CapturedStringTripleFunction;

      internal StringTriplePartial(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> capturedStringTripleFunction)
      {
        this.CapturedStringTripleFunction = capturedStringTripleFunction;
      }

      /// <summary>
      /// The first string is applied here, and two strings remain for StringPairFunctionAdapter.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string argument)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = CapturedStringTripleFunction.Invoke(argument);
        return new StringPairFunctionAdapter(next);
      }
    }

    /// <summary>
    /// Final link of the four-string chain started by StringCurryCapture3.
    /// </summary>
    [Serializable]
    internal sealed class StringCallForwarder : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> CapturedStringCallFunction;

      internal StringCallForwarder(FSharpFunc<string, string> capturedStringCallFunction)
      {
        this.CapturedStringCallFunction = capturedStringCallFunction;
      }

      /// <summary>
      /// Returns the captured function's string unchanged.
      /// </summary>
      public override string Invoke(string argument)
      {
        return CapturedStringCallFunction.Invoke(argument);
      }
    }

    /// <summary>
    /// Third link of the four-string chain, applying the third string.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCallForwarder : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> CapturedStringPairCallFunction;

      internal StringPairCallForwarder(FSharpFunc<string, FSharpFunc<string, string>> capturedStringPairCallFunction)
      {
        this.CapturedStringPairCallFunction = capturedStringPairCallFunction;
      }

      /// <summary>
      /// Hands the single remaining string to StringCallForwarder.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string argument)
      {
        FSharpFunc<string, string> next = CapturedStringPairCallFunction.Invoke(argument);
        return new StringCallForwarder(next);
      }
    }

    /// <summary>
    /// Second link of the four-string chain, leaving two strings to apply.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleCallPartial : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> CapturedStringTripleCallFunction;

      internal StringTripleCallPartial(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> capturedStringTripleCallFunction)
      {
        this.CapturedStringTripleCallFunction = capturedStringTripleCallFunction;
      }

      /// <summary>
      /// Applies the second string and passes the two-string remainder to StringPairCallForwarder.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string argument)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = CapturedStringTripleCallFunction.Invoke(argument);
        return new StringPairCallForwarder(next);
      }
    }

    [Serializable]
    internal sealed partial class StringCurryCapture3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      /// <summary>
      /// Function of four strings, applied one string per Invoke through StringTripleCallPartial,
      /// StringPairCallForwarder and StringCallForwarder.
      /// </summary>
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> CapturedStringQuadrupleFunction;

      internal StringCurryCapture3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> capturedStringQuadrupleFunction)
      {
        this.CapturedStringQuadrupleFunction = capturedStringQuadrupleFunction;
      }

      /// <summary>
      /// Applies the first string immediately and wraps the three-string remainder, so three
      /// further Invoke calls are needed to get the string.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string argument)
      {
        return new StringTripleCallPartial(CapturedStringQuadrupleFunction.Invoke(argument));
      }
    }
  }
}
