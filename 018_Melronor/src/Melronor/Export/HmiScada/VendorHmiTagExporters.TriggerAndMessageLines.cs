/*
 * Splits multi-argument F# formatting functions into one-argument steps, each step returning an
 * object of a fixed class. Classes with a wrappedFunc field apply it to a single argument and hand
 * the returned function to the class one argument shorter, so each chain ends at a
 * string-to-string class whose Invoke returns the finished string as the wrapped function produced
 * it. Four chains are built this way: six strings from CsvTagRowPrinter, an int then two strings
 * from TriggerLineFormatter, an int then four strings from MessageBlockFormatter, and five strings
 * from StringToFiveStringWrapper. Two stateless singletons turn a VendorGlobalSym into a
 * controller-prefixed address and into a Rockwell tag row built by row.
 */
using System;
using Melronor.Codegen;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada;

public static partial class VendorHmiTagExporters
{
  internal sealed partial class IntStage6Alt : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
  {
    /// <summary>
    /// Takes the leading int argument, applies CapturedFunction to it, and wraps the five-string
    /// function that comes back in StringStage2Alt, so the caller gets the next stage rather than
    /// the raw partial application.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(int value)
    {
      // CapturedFunction is read at call time, so whatever it holds when Invoke runs decides the
      // result, not what it held when the object was built.
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = CapturedFunction.Invoke(value);
      return new VendorHmiTagExporters.StringStage2Alt(next);
    }
  }

  /// <summary>
  /// Last step of the six-string chain that CsvTagRowPrinter starts: by the time this object
  /// exists, five strings have already been applied, and its Invoke takes the sixth and returns the
  /// text.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringAdapter2 : FSharpFunc<string, string>
  {
    /// <summary>
    /// Hidden from debugger variable views; the field is public and writable, so reassigning it
    /// after construction changes every later Invoke on this object.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> wrappedFunc;

    /// <summary>
    /// Stores the reference as given with no null check; a null function fails with a
    /// NullReferenceException only when Invoke is first called.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToStringAdapter2(FSharpFunc<string, string> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    /// <summary>
    /// The final application: the string comes straight from the wrapped function with no trimming,
    /// escaping or other change added here.
    /// </summary>
    public override string Invoke(string value)
    {
      return wrappedFunc.Invoke(value);
    }
  }

  /// <summary>
  /// Fifth step of the CsvTagRowPrinter chain, taking the fifth string and leaving one string still
  /// to supply.
  /// </summary>
  [Serializable]
  internal sealed class StringToTwoStringAdapter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToTwoStringAdapter(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    /// <summary>
    /// Runs the wrapped partial application at once, so any work or exception it causes happens at
    /// this argument rather than when the last string arrives.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> next = wrappedFunc.Invoke(value);
      return new StringToStringAdapter2(next);
    }
  }

  /// <summary>
  /// Fourth step of the CsvTagRowPrinter chain; applies the fourth string and passes the remaining
  /// two-string function to StringToTwoStringAdapter.
  /// </summary>
  [Serializable]
  internal sealed class StringToThreeStringAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToThreeStringAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = wrappedFunc.Invoke(value);
      return new StringToTwoStringAdapter(next);
    }
  }

  /// <summary>
  /// Third step of the CsvTagRowPrinter chain; applies the third string and passes the remaining
  /// three-string function on.
  /// </summary>
  [Serializable]
  internal sealed class StringToFourStringAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToFourStringAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = wrappedFunc.Invoke(value);
      return new StringToThreeStringAdapter(next);
    }
  }

  /// <summary>
  /// Second step of the CsvTagRowPrinter chain, reached after the first string has been applied.
  /// </summary>
  [Serializable]
  internal sealed class StringToFiveStringAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToFiveStringAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = wrappedFunc.Invoke(value);
      return new StringToFourStringAdapter(next);
    }
  }

  /// <summary>
  /// Entry point of the six-string chain. For a wrapped function f, calling Invoke with strings a
  /// through f in turn yields the same text as f.Invoke(a).Invoke(b)...Invoke(f), but every
  /// intermediate object is one of this file's adapter classes.
  /// </summary>
  [Serializable]
  internal sealed class CsvTagRowPrinter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CsvTagRowPrinter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    /// <summary>
    /// Each call allocates a fresh adapter, so one partially applied stage can be reused with
    /// different later arguments without the branches affecting each other.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = wrappedFunc.Invoke(value);
      return new StringToFiveStringAdapter(next);
    }
  }

  /// <summary>
  /// Stateless mapper from a global symbol to its controller-prefixed address, with no fields, so
  /// one shared instance is enough.
  /// </summary>
  [Serializable]
  internal sealed class HmiTagNameMapper : FSharpFunc<VendorGlobalSym, string>
  {
    /// <summary>
    /// Shared instance; since Invoke reads only its argument, concurrent callers can use it without
    /// coordination.
    /// </summary>
    internal static readonly HmiTagNameMapper PlcNameFormatterInstance = new HmiTagNameMapper();

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal HmiTagNameMapper()
    {
    }

    public override string Invoke(VendorGlobalSym g)
    {
      // Builds the controller-prefixed address by placing g.Name verbatim after the literal
      // prefix, with no escaping or trimming. For a variable named Motor1 the result is
      // "::[MELRONOR_PLC]Motor1". The format holds exactly one %s, so the printer yields a one-string
      // function that is applied at once.
      return global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("::[MELRONOR_PLC]%s")).Invoke(g.Name);
    }
  }

  /// <summary>
  /// Stateless mapper that turns a global symbol into a Rockwell tag row whose vendor key and
  /// output file name are fixed literals.
  /// </summary>
  [Serializable]
  internal sealed class HmiTagRowMapper2 : FSharpFunc<VendorGlobalSym, HmiTagRow>
  {
    /// <summary>
    /// Shared instance reused for every symbol; it holds no state between calls.
    /// </summary>
    internal static readonly HmiTagRowMapper2 RockwellTagRowBuilderInstance = new HmiTagRowMapper2();

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal HmiTagRowMapper2()
    {
    }

    public override HmiTagRow Invoke(VendorGlobalSym g)
    {
      // The address passed to row repeats the format string used by HmiTagNameMapper. The Rockwell
      // tag row and the plain address agree only while both literals stay identical, so change
      // them together. For Motor1, row receives "rockwell-ftview", "rockwell_ftview_hmi_tags.csv",
      // the symbol and "::[MELRONOR_PLC]Motor1".
      return VendorHmiTagExporters.row("rockwell-ftview", "rockwell_ftview_hmi_tags.csv", g, global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("::[MELRONOR_PLC]%s")).Invoke(g.Name));
    }
  }

  /// <summary>
  /// Last step of the TriggerLineFormatter chain; it receives the second string and returns the
  /// finished text.
  /// </summary>
  [Serializable]
  internal sealed class StringEndWrapper : FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringEndWrapper(FSharpFunc<string, string> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override string Invoke(string value)
    {
      return wrappedFunc.Invoke(value);
    }
  }

  /// <summary>
  /// Middle step of the TriggerLineFormatter chain: takes the first string after the int and leaves
  /// one string to go.
  /// </summary>
  [Serializable]
  internal sealed class StringToTwoStringWrapper : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToTwoStringWrapper(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> next = wrappedFunc.Invoke(value);
      return new StringEndWrapper(next);
    }
  }

  /// <summary>
  /// Entry point of the int-then-two-strings chain. For wrapped function f, Invoke(3) then "a" then
  /// "b" returns exactly f.Invoke(3).Invoke("a").Invoke("b"); the int goes first, so callers cannot
  /// supply the strings before it.
  /// </summary>
  [Serializable]
  internal sealed class TriggerLineFormatter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal TriggerLineFormatter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    /// <summary>
    /// The int is passed through unchanged, with no range check, so zero or negative values reach
    /// the wrapped function as they are.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int value)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = wrappedFunc.Invoke(value);
      return new StringToTwoStringWrapper(next);
    }
  }

  /// <summary>
  /// Last step of the MessageBlockFormatter chain, taking the fourth string after the int and
  /// returning the text.
  /// </summary>
  [Serializable]
  internal sealed class StringEndPassThrough : FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringEndPassThrough(FSharpFunc<string, string> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override string Invoke(string value)
    {
      return wrappedFunc.Invoke(value);
    }
  }

  /// <summary>
  /// Third-string step of the MessageBlockFormatter chain, leaving only the fourth string.
  /// </summary>
  [Serializable]
  internal sealed class StringToTwoStringPassThrough : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToTwoStringPassThrough(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> next = wrappedFunc.Invoke(value);
      return new StringEndPassThrough(next);
    }
  }

  /// <summary>
  /// Second-string step of the MessageBlockFormatter chain.
  /// </summary>
  [Serializable]
  internal sealed class StringToThreeStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToThreeStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = wrappedFunc.Invoke(value);
      return new StringToTwoStringPassThrough(next);
    }
  }

  /// <summary>
  /// First-string step of the MessageBlockFormatter chain, reached right after the int is applied.
  /// </summary>
  [Serializable]
  internal sealed class StringToFourStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToFourStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = wrappedFunc.Invoke(value);
      return new StringToThreeStringWrapper(next);
    }
  }

  /// <summary>
  /// Entry point of the int-then-four-strings chain. With wrapped function f, Invoke(2) followed by
  /// "w", "x", "y", "z" gives f.Invoke(2).Invoke("w").Invoke("x").Invoke("y").Invoke("z"), built
  /// through StringToFourStringWrapper, StringToThreeStringWrapper, StringToTwoStringPassThrough
  /// and StringEndPassThrough in that order.
  /// </summary>
  [Serializable]
  internal sealed class MessageBlockFormatter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal MessageBlockFormatter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    /// <summary>
    /// Applies the int now and wraps the four-string remainder; the chain's types are fixed by this
    /// order, so changing the argument order means changing every class in it.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(int value)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = wrappedFunc.Invoke(value);
      return new StringToFourStringWrapper(next);
    }
  }

  /// <summary>
  /// Last step of the five-string chain that StringToFiveStringWrapper starts, returning the
  /// finished text.
  /// </summary>
  [Serializable]
  internal sealed class StringEndPassThroughB : FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringEndPassThroughB(FSharpFunc<string, string> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override string Invoke(string value)
    {
      return wrappedFunc.Invoke(value);
    }
  }

  /// <summary>
  /// Fourth-string step of the five-string chain, leaving one string to go.
  /// </summary>
  [Serializable]
  internal sealed class StringToTwoStringWrapperB : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToTwoStringWrapperB(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> next = wrappedFunc.Invoke(value);
      return new StringEndPassThroughB(next);
    }
  }

  /// <summary>
  /// Third-string step of the five-string chain.
  /// </summary>
  [Serializable]
  internal sealed class StringToThreeStringPassThrough : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToThreeStringPassThrough(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = wrappedFunc.Invoke(value);
      return new StringToTwoStringWrapperB(next);
    }
  }

  /// <summary>
  /// Second-string step of the five-string chain.
  /// </summary>
  [Serializable]
  internal sealed class StringToFourStringPassThrough : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToFourStringPassThrough(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = wrappedFunc.Invoke(value);
      return new StringToThreeStringPassThrough(next);
    }
  }

  /// <summary>
  /// Entry point of the five-string chain: five calls with strings p through t give the same result
  /// as applying the wrapped function to them in that order.
  /// </summary>
  [Serializable]
  internal sealed class StringToFiveStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringToFiveStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc)
    {
      this.wrappedFunc = wrappedFunc;
    }

    /// <summary>
    /// Wraps the four-string remainder in StringToFourStringPassThrough rather than
    /// StringToFourStringWrapper, which keeps this chain apart from the one MessageBlockFormatter
    /// starts.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = wrappedFunc.Invoke(value);
      return new StringToFourStringPassThrough(next);
    }
  }

  [Serializable]
  internal sealed partial class OmronTagCsvRowFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
  {
    /// <summary>
    /// The six-string formatting function this object carries, kept hidden from debugger variable
    /// views.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

    /// <summary>
    /// Keeps the given function as is, with no null check and no application at construction time.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal OmronTagCsvRowFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
    {
      this.Inner = inner;
    }
  }
}
