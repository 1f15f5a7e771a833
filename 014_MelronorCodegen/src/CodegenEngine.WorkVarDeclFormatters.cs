/*
 * Wraps curried F# functions so that each argument applied returns a new wrapper object, until the
 * last argument produces a string. Each outer formatter holds a captured function and applies its
 * first argument to it. It then hands the partial result to a matching inner stage, which forwards
 * the next argument unchanged. The three- and four-argument chains repeat this once per argument.
 * No wrapper adds text of its own, so the final string is whatever the captured function returns
 * for the same arguments in the same order, and each object keeps its own captured reference.
 */
namespace Melronor.Codegen;

using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;

public static partial class CodegenEngine
{
  internal sealed partial class IntStringLeaf : FSharpFunc<int, string>
  {
    /// <summary>
    /// Produces the leaf string by passing the integer straight to Inner. PhaseNextFormatter builds
    /// this leaf around the partial function it obtains, so the output matches calling that partial
    /// function directly.
    /// </summary>
    public override string Invoke(int value)
    {
      return Inner.Invoke(value);
    }
  }

  /// <summary>
  /// Two-step formatter that takes a string and then an integer. For a captured f, calling
  /// Invoke("x") and then Invoke(5) on the returned leaf gives f("x")(5), with one IntStringLeaf
  /// allocated between the two steps.
  /// </summary>
  [Serializable]
  internal sealed class PhaseNextFormatter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    /// <summary>
    /// Hidden from the debugger's variable windows. The field is public and mutable and is read on
    /// each Invoke, so replacing it changes later calls. Leaves already returned are not affected,
    /// because each holds its own partial function.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Captured;

    /// <summary>
    /// The debugger steps over this under Just My Code. It stores the reference as given, so a null
    /// argument only shows up as a NullReferenceException at the first Invoke.
    /// </summary>
    [DebuggerNonUserCode]
    internal PhaseNextFormatter(FSharpFunc<string, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(string text)
    {
      // Applying the first argument here means any exception from the captured function surfaces
      // on this call, before a leaf exists.
      FSharpFunc<int, string> next = Captured.Invoke(text);
      // The caller gets a leaf that forwards to next, so a later integer yields exactly next's
      // string.
      return new IntStringLeaf(next);
    }
  }

  /// <summary>
  /// Final stage of InitialFinishedFormatter. It forwards the second string to the partial function
  /// and returns that result untouched.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringThunk1 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Captured;

    [DebuggerNonUserCode]
    internal StringToStringThunk1(FSharpFunc<string, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(string text)
    {
      return Captured.Invoke(text);
    }
  }

  /// <summary>
  /// Takes two strings in turn. With a captured f, Invoke("a") returns a StringToStringThunk1
  /// around f("a"), and that thunk's Invoke("b") returns f("a")("b").
  /// </summary>
  [Serializable]
  internal sealed class InitialFinishedFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Captured;

    [DebuggerNonUserCode]
    internal InitialFinishedFormatter(FSharpFunc<string, FSharpFunc<string, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<string, string> Invoke(string text)
    {
      // The first string is consumed here. An empty or null string is passed on as is, and the
      // captured function alone decides what it means.
      FSharpFunc<string, string> next = Captured.Invoke(text);
      return new StringToStringThunk1(next);
    }
  }

  /// <summary>
  /// Integer stage returned by DurationFormatter. The integer reaches the partial function
  /// unchanged with no range check, so zero or negative values arrive as they are.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringThunk2 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Captured;

    [DebuggerNonUserCode]
    internal IntToStringThunk2(FSharpFunc<int, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(int value)
    {
      return Captured.Invoke(value);
    }
  }

  /// <summary>
  /// String-then-integer formatter with the same shape as PhaseNextFormatter, except that its
  /// second stage is IntToStringThunk2.
  /// </summary>
  [Serializable]
  internal sealed class DurationFormatter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Captured;

    [DebuggerNonUserCode]
    internal DurationFormatter(FSharpFunc<string, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(string text)
    {
      // A new stage is built on every call, so invoking this formatter twice with different
      // strings gives two independent second stages, each bound to its own partial result.
      FSharpFunc<int, string> next = Captured.Invoke(text);
      return new IntToStringThunk2(next);
    }
  }

  /// <summary>
  /// Second stage of WatchdogFormatter, forwarding its integer unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringThunk3 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Captured;

    [DebuggerNonUserCode]
    internal IntToStringThunk3(FSharpFunc<int, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(int value)
    {
      return Captured.Invoke(value);
    }
  }

  /// <summary>
  /// String-then-integer formatter whose second stage is IntToStringThunk3. The final string equals
  /// the captured function applied to both arguments.
  /// </summary>
  [Serializable]
  internal sealed class WatchdogFormatter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Captured;

    [DebuggerNonUserCode]
    internal WatchdogFormatter(FSharpFunc<string, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(string text)
    {
      FSharpFunc<int, string> next = Captured.Invoke(text);
      return new IntToStringThunk3(next);
    }
  }

  /// <summary>
  /// Second stage of ExecIdFormatter, forwarding its integer unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringThunk4 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Captured;

    [DebuggerNonUserCode]
    internal IntToStringThunk4(FSharpFunc<int, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(int value)
    {
      return Captured.Invoke(value);
    }
  }

  /// <summary>
  /// String-then-integer formatter paired with IntToStringThunk4. For a captured f, Invoke("s")
  /// then Invoke(0) returns f("s")(0).
  /// </summary>
  [Serializable]
  internal sealed class ExecIdFormatter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Captured;

    [DebuggerNonUserCode]
    internal ExecIdFormatter(FSharpFunc<string, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(string text)
    {
      FSharpFunc<int, string> next = Captured.Invoke(text);
      return new IntToStringThunk4(next);
    }
  }

  /// <summary>
  /// Second stage of PrevExecIdFormatter, forwarding its integer unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringThunk5 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Captured;

    [DebuggerNonUserCode]
    internal IntToStringThunk5(FSharpFunc<int, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(int value)
    {
      return Captured.Invoke(value);
    }
  }

  /// <summary>
  /// String-then-integer formatter paired with IntToStringThunk5, following the same two-step path
  /// as the others of this shape.
  /// </summary>
  [Serializable]
  internal sealed class PrevExecIdFormatter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Captured;

    [DebuggerNonUserCode]
    internal PrevExecIdFormatter(FSharpFunc<string, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(string text)
    {
      FSharpFunc<int, string> next = Captured.Invoke(text);
      return new IntToStringThunk5(next);
    }
  }

  /// <summary>
  /// Second stage of ExecSnapFormatter, forwarding its integer unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringThunk6 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Captured;

    [DebuggerNonUserCode]
    internal IntToStringThunk6(FSharpFunc<int, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(int value)
    {
      return Captured.Invoke(value);
    }
  }

  /// <summary>
  /// String-then-integer formatter paired with IntToStringThunk6.
  /// </summary>
  [Serializable]
  internal sealed class ExecSnapFormatter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Captured;

    [DebuggerNonUserCode]
    internal ExecSnapFormatter(FSharpFunc<string, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(string text)
    {
      FSharpFunc<int, string> next = Captured.Invoke(text);
      return new IntToStringThunk6(next);
    }
  }

  /// <summary>
  /// Second stage of CallPhaseFormatter, forwarding its integer unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringThunk7 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Captured;

    [DebuggerNonUserCode]
    internal IntToStringThunk7(FSharpFunc<int, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(int value)
    {
      return Captured.Invoke(value);
    }
  }

  /// <summary>
  /// String-then-integer formatter paired with IntToStringThunk7.
  /// </summary>
  [Serializable]
  internal sealed class CallPhaseFormatter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Captured;

    [DebuggerNonUserCode]
    internal CallPhaseFormatter(FSharpFunc<string, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(string text)
    {
      FSharpFunc<int, string> next = Captured.Invoke(text);
      return new IntToStringThunk7(next);
    }
  }

  /// <summary>
  /// Second stage of CallTargetExecFormatter, forwarding its integer unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringThunk8 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Captured;

    [DebuggerNonUserCode]
    internal IntToStringThunk8(FSharpFunc<int, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(int value)
    {
      return Captured.Invoke(value);
    }
  }

  /// <summary>
  /// String-then-integer formatter paired with IntToStringThunk8.
  /// </summary>
  [Serializable]
  internal sealed class CallTargetExecFormatter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Captured;

    [DebuggerNonUserCode]
    internal CallTargetExecFormatter(FSharpFunc<string, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(string text)
    {
      FSharpFunc<int, string> next = Captured.Invoke(text);
      return new IntToStringThunk8(next);
    }
  }

  /// <summary>
  /// Second stage of CallCommandExecFormatter, forwarding its integer unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringThunk9 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Captured;

    [DebuggerNonUserCode]
    internal IntToStringThunk9(FSharpFunc<int, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(int value)
    {
      return Captured.Invoke(value);
    }
  }

  /// <summary>
  /// String-then-integer formatter paired with IntToStringThunk9.
  /// </summary>
  [Serializable]
  internal sealed class CallCommandExecFormatter : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Captured;

    [DebuggerNonUserCode]
    internal CallCommandExecFormatter(FSharpFunc<string, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(string text)
    {
      FSharpFunc<int, string> next = Captured.Invoke(text);
      return new IntToStringThunk9(next);
    }
  }

  /// <summary>
  /// Last stage of the CallOutputFormatter chain. It forwards the trailing string and returns the
  /// final text.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringThunk2 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Captured;

    [DebuggerNonUserCode]
    internal StringToStringThunk2(FSharpFunc<string, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(string text)
    {
      return Captured.Invoke(text);
    }
  }

  /// <summary>
  /// Middle stage of the CallOutputFormatter chain. It applies the integer and wraps the remaining
  /// string-to-string function in StringToStringThunk2.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringToStringFactory : FSharpFunc<int, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> Captured;

    [DebuggerNonUserCode]
    internal IntToStringToStringFactory(FSharpFunc<int, FSharpFunc<string, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<string, string> Invoke(int value)
    {
      FSharpFunc<string, string> next = Captured.Invoke(value);
      return new StringToStringThunk2(next);
    }
  }

  /// <summary>
  /// Three-argument formatter taking a string, an integer, then a string. With a captured f,
  /// Invoke("a") gives an IntToStringToStringFactory, whose Invoke(3) gives a StringToStringThunk2,
  /// whose Invoke("b") returns f("a")(3)("b"). Two new wrapper objects are created before the
  /// string comes back.
  /// </summary>
  [Serializable]
  internal sealed class CallOutputFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
  {
    /// <summary>
    /// Holds the full three-stage function. Only its first stage is invoked here; the later stages
    /// run inside the wrappers this object returns.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Captured;

    [DebuggerNonUserCode]
    internal CallOutputFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string text)
    {
      FSharpFunc<int, FSharpFunc<string, string>> next = Captured.Invoke(text);
      return new IntToStringToStringFactory(next);
    }
  }

  /// <summary>
  /// Last stage of the CallInputFormatter chain, forwarding the trailing string.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringThunk3 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Captured;

    [DebuggerNonUserCode]
    internal StringToStringThunk3(FSharpFunc<string, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(string text)
    {
      return Captured.Invoke(text);
    }
  }

  /// <summary>
  /// Middle stage of the CallInputFormatter chain. It applies the integer and wraps what remains in
  /// StringToStringThunk3.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringToStringThunk : FSharpFunc<int, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> Captured;

    [DebuggerNonUserCode]
    internal IntToStringToStringThunk(FSharpFunc<int, FSharpFunc<string, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<string, string> Invoke(int value)
    {
      FSharpFunc<string, string> next = Captured.Invoke(value);
      return new StringToStringThunk3(next);
    }
  }

  /// <summary>
  /// Same string, integer, string path as CallOutputFormatter, but built from
  /// IntToStringToStringThunk and StringToStringThunk3. Its result is again the captured function
  /// applied to all three arguments.
  /// </summary>
  [Serializable]
  internal sealed class CallInputFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Captured;

    [DebuggerNonUserCode]
    internal CallInputFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string text)
    {
      FSharpFunc<int, FSharpFunc<string, string>> next = Captured.Invoke(text);
      return new IntToStringToStringThunk(next);
    }
  }

  /// <summary>
  /// Second stage of ConsumedExecIndexFormatter, forwarding the second integer unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringThunk10 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Captured;

    [DebuggerNonUserCode]
    internal IntToStringThunk10(FSharpFunc<int, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(int value)
    {
      return Captured.Invoke(value);
    }
  }

  /// <summary>
  /// Takes two integers in turn, and unlike the other two-step formatters here, the first argument
  /// is an integer. With a captured f, Invoke(2) then Invoke(7) returns f(2)(7).
  /// </summary>
  [Serializable]
  internal sealed class ConsumedExecIndexFormatter : FSharpFunc<int, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, string>> Captured;

    [DebuggerNonUserCode]
    internal ConsumedExecIndexFormatter(FSharpFunc<int, FSharpFunc<int, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<int, string> Invoke(int value)
    {
      FSharpFunc<int, string> next = Captured.Invoke(value);
      return new IntToStringThunk10(next);
    }
  }

  /// <summary>
  /// Final stage of the FourArgPartial chain. It receives the fourth string and returns the
  /// finished text.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringThunk4 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Captured;

    [DebuggerNonUserCode]
    internal StringToStringThunk4(FSharpFunc<string, string> captured)
    {
      this.Captured = captured;
    }

    public override string Invoke(string text)
    {
      return Captured.Invoke(text);
    }
  }

  /// <summary>
  /// Third stage of the FourArgPartial chain. It applies the third string and wraps the rest in
  /// StringToStringThunk4.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringToStringFactory1 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Captured;

    [DebuggerNonUserCode]
    internal StringToStringToStringFactory1(FSharpFunc<string, FSharpFunc<string, string>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<string, string> Invoke(string text)
    {
      FSharpFunc<string, string> next = Captured.Invoke(text);
      return new StringToStringThunk4(next);
    }
  }

  /// <summary>
  /// Second stage of the FourArgPartial chain. It applies the second string and wraps the rest in
  /// StringToStringToStringFactory1.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringToStringFactory2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Captured;

    [DebuggerNonUserCode]
    internal StringToStringToStringFactory2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = Captured.Invoke(text);
      return new StringToStringToStringFactory1(next);
    }
  }

  /// <summary>
  /// Four-string formatter. The chain runs FourArgPartial, StringToStringToStringFactory2,
  /// StringToStringToStringFactory1, then StringToStringThunk4, so Invoke("a"), Invoke("b"),
  /// Invoke("c") and Invoke("d") return f("a")("b")("c")("d") for a captured f.
  /// </summary>
  [Serializable]
  internal sealed class FourArgPartial : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    /// <summary>
    /// Must hold a non-null four-stage function before the first Invoke, because that call
    /// dereferences it immediately.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Captured;

    [DebuggerNonUserCode]
    internal FourArgPartial(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> captured)
    {
      this.Captured = captured;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string text)
    {
      // Application can stop at any stage and the intermediate object can be reused. Because each
      // later stage is a fresh object, different third and fourth strings can be applied to the
      // same second-stage result without interfering.
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Captured.Invoke(text);
      return new StringToStringToStringFactory2(next);
    }
  }
}
