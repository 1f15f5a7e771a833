/*
 * Wraps curried F# functions so that their arguments can be supplied one at a time. Each Invoke
 * calls the inner function at once and wraps what it returns in the wrapper for the next shorter
 * signature. ObserveRowFormatter takes five strings and steps through StringArgBinder3,
 * StringArgBinder2 and StringArgBinder1 before handing the last one-argument function to
 * StringDelegateWrapperFive, and JogBindingFormatter takes two strings and ends in
 * StringForwarder1. StringArgBinder takes eleven arguments, strings with two ints in the fourth
 * and fifth positions, and steps down through PartialStringTextBinder, StringArgBinder11, the two
 * int binders and StringArgBinder10 to StringForwarder2. No wrapper keeps any state besides the
 * function it was built with, and each call returns a new object, so a partly applied chain can be
 * reused with different later arguments.
 */
using System;
namespace Melronor.Export.HmiScada;

public static partial class ScadaAndHmiEngineeringReportEmitter {
  internal sealed partial class StringArgBinder1 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    /// <summary>
    /// StringArgBinder1 is the last wrapper in the observe chain; it receives the fourth string.
    /// DebuggerNonUserCode makes a debugger step over this constructor, which only stores the
    /// function, when stepping through a partial application.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder1(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
      // The function is kept as given. Invoke's result depends only on what this function returns
      // for each argument.
      this.Inner = inner;
    }
    /// <summary>
    /// Applies the fourth observe-row string and wraps the remaining one-argument function in
    /// StringDelegateWrapperFive, which takes the fifth. Example: after "a", "b" and "c" went
    /// through ObserveRowFormatter, StringArgBinder3 and StringArgBinder2, calling this with "d"
    /// leaves only the last string to supply.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringDelegateWrapperFive(Inner.Invoke(arg));
  }
  /// <summary>
  /// StringArgBinder2 takes the third of the five observe-row strings. [Serializable] lets
  /// serializers that honour the attribute write the wrapper, Inner field included.
  /// </summary>
  [Serializable]
  internal sealed class StringArgBinder2 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    /// <summary>
    /// DebuggerBrowsable Never hides Inner in debugger variable windows, so inspecting a chain
    /// shows the wrapper but not the nested function it holds.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder2(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
      // Stores the three-string function that still expects the third, fourth and fifth
      // observe-row strings.
      this.Inner = inner;
    }
    /// <summary>
    /// Inner runs here with the third string, not later, so any work it does on that argument
    /// happens at this point of the chain.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringArgBinder1(Inner.Invoke(arg));
  }
  /// <summary>
  /// StringArgBinder3 takes the second observe-row string and passes a three-string function to
  /// StringArgBinder2.
  /// </summary>
  [Serializable]
  internal sealed class StringArgBinder3 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder3(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Each step removes exactly one argument level from the type, so the return type here must
    /// match StringArgBinder2's constructor parameter.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringArgBinder2(Inner.Invoke(arg));
  }
  /// <summary>
  /// ObserveRowFormatter is the entry of the five-string observe chain. Calling Invoke with the
  /// first string starts it, and four more single-string calls produce the result.
  /// </summary>
  [Serializable]
  internal sealed class ObserveRowFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> {
    /// <summary>
    /// Inner is the full five-argument function. It is a public mutable field, so reassigning it
    /// affects only later applications and not the wrappers already returned.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal ObserveRowFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Calls Inner immediately with the first string. Whatever the inner function does with its
    /// first argument therefore happens here, not when the fifth string arrives.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringArgBinder3(Inner.Invoke(arg));
  }
  /// <summary>
  /// StringForwarder1 is the final step of the jog chain. It turns the one-argument function into
  /// the value that is returned.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarder1 : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringForwarder1(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Returns whatever Inner gives for the second jog string, unchanged. A null returned by Inner
    /// is passed through as null.
    /// </summary>
    public override string Invoke(string arg) =>
      Inner.Invoke(arg);
  }
  /// <summary>
  /// JogBindingFormatter is the two-string entry of the jog chain. Its Invoke binds the first
  /// string, and StringForwarder1 takes the second.
  /// </summary>
  [Serializable]
  internal sealed class JogBindingFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal JogBindingFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Example: JogBindingFormatter(f).Invoke("x") yields a StringForwarder1 around f("x"), and
    /// calling .Invoke("y") on that returns f("x")("y").
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringForwarder1(Inner.Invoke(arg));
  }
  /// <summary>
  /// StringForwarder2 is the last link of the eleven-argument chain. It has the same shape as
  /// StringForwarder1 but is a separate type, so the two chains do not share wrapper classes.
  /// </summary>
  [Serializable]
  internal sealed class StringForwarder2 : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringForwarder2(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Receives the eleventh argument and returns the finished string exactly as Inner produced it.
    /// </summary>
    public override string Invoke(string arg) =>
      Inner.Invoke(arg);
  }
  /// <summary>
  /// StringArgBinder6 takes the tenth argument, the fifth of the six trailing strings.
  /// </summary>
  [Serializable]
  internal sealed class StringArgBinder6 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder6(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Wrapping in StringForwarder2 leaves exactly one string to supply before the result appears.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringForwarder2(Inner.Invoke(arg));
  }
  /// <summary>
  /// StringArgBinder7 takes the ninth argument, the fourth trailing string.
  /// </summary>
  [Serializable]
  internal sealed class StringArgBinder7 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder7(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Passes the bound result to StringArgBinder6, which expects a function of two more strings.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringArgBinder6(Inner.Invoke(arg));
  }
  /// <summary>
  /// StringArgBinder8 takes the eighth argument, the third trailing string.
  /// </summary>
  [Serializable]
  internal sealed class StringArgBinder8 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder8(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Hands the three-string remainder to StringArgBinder7.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringArgBinder7(Inner.Invoke(arg));
  }
  /// <summary>
  /// StringArgBinder9 takes the seventh argument, the second trailing string.
  /// </summary>
  [Serializable]
  internal sealed class StringArgBinder9 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder9(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Hands the four-string remainder to StringArgBinder8.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringArgBinder8(Inner.Invoke(arg));
  }
  /// <summary>
  /// StringArgBinder10 takes the sixth argument, the first of the six strings that follow the two
  /// ints.
  /// </summary>
  [Serializable]
  internal sealed class StringArgBinder10 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder10(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Hands the five-string remainder to StringArgBinder9.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringArgBinder9(Inner.Invoke(arg));
  }
  /// <summary>
  /// IntArgBinder1 takes the fifth argument, the second int. An int is a value type, so the value
  /// passed here is copied into the call to Inner.
  /// </summary>
  [Serializable]
  internal sealed class IntArgBinder1 : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal IntArgBinder1(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// After this step only strings remain, and StringArgBinder10 begins the run of six string
    /// binders.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> Invoke(int arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringArgBinder10(Inner.Invoke(arg));
  }
  /// <summary>
  /// IntArgBinder2 takes the fourth argument, the first int. Both int positions have the same type,
  /// so a call site that swaps the two values still compiles but gives a different result.
  /// </summary>
  [Serializable]
  internal sealed class IntArgBinder2 : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal IntArgBinder2(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Passes the function that still expects the second int to IntArgBinder1.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>> Invoke(int arg) =>
      new ScadaAndHmiEngineeringReportEmitter.IntArgBinder1(Inner.Invoke(arg));
  }
  /// <summary>
  /// StringArgBinder11 takes the third argument, the last string before the two ints.
  /// </summary>
  [Serializable]
  internal sealed class StringArgBinder11 : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder11(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// The next wrapper is an int binder, so the following call must pass an int, not a string.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.IntArgBinder2(Inner.Invoke(arg));
  }
  /// <summary>
  /// PartialStringTextBinder takes the second argument of the eleven-argument chain.
  /// </summary>
  [Serializable]
  internal sealed class PartialStringTextBinder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>> Inner;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringTextBinder(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>> inner) {
      this.Inner = inner;
    }
    /// <summary>
    /// Passes the remainder, which starts with the third string, to StringArgBinder11.
    /// </summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.StringArgBinder11(Inner.Invoke(arg));
  }
  [Serializable]
  internal sealed partial class StringArgBinder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>>> {
    /// <summary>
    /// Wrapped holds the full eleven-argument function. The field has a different name from the
    /// other wrappers' Inner field but plays the same role.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>>> Wrapped;
    /// <summary>
    /// Each call made through the chain starts from this stored function, so one StringArgBinder
    /// can start any number of independent applications.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArgBinder(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>>> wrapped) {
      // Trace: "s1" at StringArgBinder gives PartialStringTextBinder, "s2" gives
      // StringArgBinder11, "s3" gives IntArgBinder2, 4 gives IntArgBinder1 and 7 gives
      // StringArgBinder10. Five more strings then pass through StringArgBinder10, 9, 8, 7 and 6,
      // and StringForwarder2 returns the string for the eleventh argument.
      this.Wrapped = wrapped;
    }
    /// <summary>Binds the leading string; the rest of the chain is PartialStringTextBinder.</summary>
    public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>> Invoke(string arg) =>
      new ScadaAndHmiEngineeringReportEmitter.PartialStringTextBinder(Wrapped.Invoke(arg));
  }
}
