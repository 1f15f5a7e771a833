/*
 * Wraps F# curried string functions so that each stage of partial application yields its own small
 * object, and adds three single-purpose callbacks over diagnostics and JSON nodes. A factory's
 * Invoke applies its stored curried function to one argument and wraps the partially applied
 * result in its paired single-argument wrapper, whose Invoke simply forwards to the function it
 * holds. Three-argument factories fix the first argument and hand the rest to a two-argument
 * factory, which fixes the second argument and leaves the third to a wrapper. No state is shared
 * between instances: each holds only its InnerFunction or, for the matcher, its idShort. The
 * stateless severity filter and text extractor each expose one reusable static Instance.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Melronor.Aas;

public static partial class AasxPackageEngine {
  /// <summary>
  /// One-argument string function returned by ChainedStringFactory1 after the first argument is
  /// fixed; it adds no behaviour of its own, so its result is exactly the wrapped function's
  /// result.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc1 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    /// <summary>
    /// Hidden from debugger variable windows; it must hold a non-null function before Invoke runs,
    /// because Invoke dereferences it without a check.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    /// <summary>
    /// The debugger steps over this constructor; it only stores the reference, so a null argument
    /// is accepted here and fails only on the first Invoke.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc1(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    /// <summary>
    /// Forwards the call unchanged. For example, if InnerFunction is a two-argument formatter
    /// already applied to "a", Invoke("b") returns formatter("a", "b").
    /// </summary>
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Two-argument curried string function. Invoke("x") applies InnerFunction to "x" and wraps the
  /// returned function of the second argument in ChainedStringFunc1. Nothing runs on the second
  /// argument until that wrapper is invoked.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    /// <summary>
    /// The curried function whose first stage this factory applies; it is called once for every
    /// Invoke, and the result is never cached.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory1(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    /// <summary>
    /// If InnerFunction throws, the exception propagates and no wrapper is created.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      // Each call builds a new wrapper, so two calls with the same argument return distinct
      // objects around whatever InnerFunction returned each time.
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc1(next);
    }
  }
  /// <summary>
  /// Single-argument stage produced by ApiTypeFormatter; it passes its argument straight through to
  /// the partially applied inner function.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc2 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc2(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    /// <summary>
    /// Result is whatever the inner function returns, including null if that function returns null.
    /// </summary>
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Has the same two-stage shape as the other factories, but its first-stage result is wrapped in
  /// ChainedStringFunc2. Calling Invoke(a).Invoke(b) evaluates InnerFunction(a)(b).
  /// </summary>
  [global::System.Serializable]
  internal sealed class ApiTypeFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ApiTypeFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    /// <summary>
    /// The first argument is applied immediately; only the second application is deferred until the
    /// returned ChainedStringFunc2 is called.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc2(next);
    }
  }
  /// <summary>
  /// Final stage paired with ChainedStringFactory3; it holds the function that remains once the
  /// first argument has been supplied.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc3 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc3(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Fixes the first of two string arguments and returns a ChainedStringFunc3 for the second.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory3(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc3(next);
    }
  }
  /// <summary>
  /// Last stage of the three-argument chain that starts at CurriedStringFactory5: by the time this
  /// wrapper exists, two arguments have been applied.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc4 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc4(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Middle stage of the CurriedStringFactory5 chain. It receives a two-argument function, fixes
  /// one argument, and wraps the remaining one-argument function in ChainedStringFunc4.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory4(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    /// <summary>
    /// Applying InnerFunction here evaluates only the second of the three original arguments; the
    /// third is still pending.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc4(next);
    }
  }
  /// <summary>
  /// Three-argument curried string function. Trace: f.Invoke("a") gives a ChainedStringFactory4
  /// over InnerFunction("a"); .Invoke("b") gives a ChainedStringFunc4 over InnerFunction("a")("b");
  /// .Invoke("c") returns InnerFunction("a")("b")("c").
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedStringFactory5 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    /// <summary>
    /// Holds the fully curried three-stage function; its element type must match what
    /// ChainedStringFactory4 accepts, so changing either signature needs the other to change too.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringFactory5(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    /// <summary>
    /// Returns after one application. The returned factory must still be invoked twice before any
    /// string result exists.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFactory4(next);
    }
  }
  /// <summary>
  /// Single-argument wrapper produced by ChainedStringFactory6, forwarding each call to the
  /// function it holds.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc5 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc5(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Two-argument curried string function whose partially applied result is wrapped in
  /// ChainedStringFunc5.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory6 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory6(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc5(next);
    }
  }
  /// <summary>
  /// Final-stage wrapper paired with ChainedStringFactory7.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc6 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc6(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Fixes the first argument of a two-argument string function and wraps the rest in
  /// ChainedStringFunc6.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory7 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory7(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc6(next);
    }
  }
  /// <summary>
  /// Last stage of the three-argument chain begun by CurriedStringFactory9, reached through
  /// ChainedStringFactory8.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc7 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc7(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Middle stage of the CurriedStringFactory9 chain: it fixes the second of three arguments and
  /// returns a ChainedStringFunc7 for the third.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory8 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory8(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc7(next);
    }
  }
  /// <summary>
  /// Three-argument curried string function: Invoke(a) yields ChainedStringFactory8, Invoke(b) on
  /// that yields ChainedStringFunc7, and Invoke(c) on that returns InnerFunction(a)(b)(c).
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedStringFactory9 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringFactory9(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    /// <summary>
    /// Only the first argument is consumed here. The two-argument function it returns is wrapped
    /// without being called.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFactory8(next);
    }
  }
  /// <summary>
  /// Predicate that selects diagnostics whose Severity is "error". The test uses ordinal comparison
  /// that ignores case, so "Error" and "ERROR" match, while "warning", " error" or "errors" do not.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ErrorSeverityFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.Diagnostic, bool> {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ErrorSeverityFilter() {
    }
    /// <summary>
    /// A null Diagnostic or a null Severity makes this throw rather than return false, so callers
    /// must pass populated diagnostics.
    /// </summary>
    public override bool Invoke(Diagnostic d) {
      return d.Severity.Equals("error", global::System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The class has no fields, so this one shared instance can serve every caller instead of
    /// allocating a new predicate each time.
    /// </summary>
    internal static readonly global::Melronor.Aas.AasxPackageEngine.ErrorSeverityFilter Instance = new global::Melronor.Aas.AasxPackageEngine.ErrorSeverityFilter();
  }
  /// <summary>
  /// Single-argument wrapper produced by ChainedStringFactory10.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc8 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc8(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Middle stage of the CurriedStringFactory11 chain: it fixes the second argument and returns
  /// ChainedStringFunc8 for the third.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory10 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory10(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc8(next);
    }
  }
  /// <summary>
  /// Three-argument curried string function whose stages run CurriedStringFactory11, then
  /// ChainedStringFactory10, then ChainedStringFunc8, each fixing one argument in order.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedStringFactory11 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringFactory11(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFactory10(next);
    }
  }
  /// <summary>
  /// Maps a JSON node to its non-blank "text" value as an F# option, so it can serve as a chooser
  /// that keeps only nodes carrying real text. Null nodes and nodes that are arrays or plain values
  /// give None.
  /// </summary>
  [global::System.Serializable]
  internal sealed class NonBlankTextExtractor : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<string>> {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal NonBlankTextExtractor() {
    }
    public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(JsonNode n) {
      // The type test comes before AsObject, so AsObject never runs on a node that is not a
      // JsonObject.
      if (n != null && n is global::System.Text.Json.Nodes.JsonObject) {
        // The text is read through GetJsonValueText on the object with the key "text"; the result
        // is returned unchanged, with no trimming.
        string a = global::Melronor.Aas.AasxPackageEngine.GetJsonValueText(n.AsObject(), "text");
        // IsNullOrWhiteSpace also covers null, so whatever GetJsonValueText gives back for a
        // missing key ends up as None. For example, "", "  " and null all give None, while " A "
        // gives Some(" A ").
        if (string.IsNullOrWhiteSpace(a)) {
          // Null is how FSharpOption represents None, so F# callers such as List.choose drop this
          // node.
          return null;
        } else {
          return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(a);
        }
      } else {
        return null;
      }
    }

    /// <summary>
    /// Stateless, so all callers share one instance.
    /// </summary>
    internal static readonly global::Melronor.Aas.AasxPackageEngine.NonBlankTextExtractor Instance = new global::Melronor.Aas.AasxPackageEngine.NonBlankTextExtractor();
  }
  /// <summary>
  /// Finds JSON objects whose "idShort" value equals the captured idShort, ignoring case. It
  /// returns the matching node as a JsonObject option and None otherwise.
  /// </summary>
  [global::System.Serializable]
  internal sealed class IdShortMatcher2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>> {
    /// <summary>
    /// The value compared against; it is public and writable, so changing it after construction
    /// changes every later match.
    /// </summary>
    public string idShort;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IdShortMatcher2(string idShort) {
      this.idShort = idShort;
    }
    /// <summary>
    /// Null nodes and nodes that are not objects give None, so arrays and scalar values in the
    /// input are skipped silently.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> Invoke(JsonNode n) {
      if (n != null && n is global::System.Text.Json.Nodes.JsonObject) {
        global::System.Text.Json.Nodes.JsonObject a = n.AsObject();
        // The ordinal comparison ignores case only: "Motor" matches "motor", but "Motor " with a
        // trailing space does not.
        if (global::Melronor.Aas.AasxPackageEngine.GetJsonValueText(a, "idShort").Equals(this.idShort, global::System.StringComparison.OrdinalIgnoreCase)) {
          // Returns the object that was tested, so callers receive the matching element itself and
          // can read its other properties.
          return global::Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(a);
        } else {
          return null;
        }
      } else {
        return null;
      }
    }
  }
  /// <summary>
  /// Single-argument wrapper produced by ChainedStringFactory12.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc9 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc9(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Fixes the first of two string arguments and returns a ChainedStringFunc9 that takes the
  /// second.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory12 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory12(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc9(next);
    }
  }
  /// <summary>
  /// Final stage of the CurriedStringFactory14 chain, produced by ChainedStringFactory13.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc10 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc10(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Middle stage of the CurriedStringFactory14 chain: it applies the second argument and wraps the
  /// rest in ChainedStringFunc10.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory13 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory13(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc10(next);
    }
  }
  /// <summary>
  /// Three-argument curried string function: Invoke(a).Invoke(b).Invoke(c) passes through
  /// ChainedStringFactory13 and ChainedStringFunc10 and returns InnerFunction(a)(b)(c).
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedStringFactory14 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringFactory14(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFactory13(next);
    }
  }
  /// <summary>
  /// Final stage of the CurriedStringFactory16 chain, produced by ChainedStringFactory15.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc11 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc11(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  /// <summary>
  /// Middle stage of the CurriedStringFactory16 chain; it returns ChainedStringFunc11 after the
  /// second argument is applied.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFactory15 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFactory15(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFunc11(next);
    }
  }
  /// <summary>
  /// Three-argument curried string function that consumes its arguments in order through
  /// ChainedStringFactory15 and ChainedStringFunc11.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedStringFactory16 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringFactory16(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    /// <summary>
    /// Invoking this once fixes only the leading argument. Supplying the arguments in a different
    /// order would bind them to the wrong parameters of InnerFunction.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value) {
      global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.InnerFunction.Invoke(value);
      return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFactory15(next);
    }
  }
  /// <summary>
  /// Single-argument forwarding wrapper of the same shape as the others; its result is the held
  /// function's result.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ChainedStringFunc12 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ChainedStringFunc12(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
      this.InnerFunction = innerFunction;
    }
    public override string Invoke(string value) {
      return this.InnerFunction.Invoke(value);
    }
  }
  [global::System.Serializable]
  internal sealed partial class ChainedStringFactory17 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    /// <summary>
    /// The two-argument function whose first stage Invoke applies. It is declared partial, so
    /// further members may be defined alongside it.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;
      /// <summary>
      /// Stores the curried function as given, and the debugger steps over this constructor.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ChainedStringFactory17(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
        this.InnerFunction = innerFunction;
      }
      /// <summary>
      /// Applies the first argument at once and wraps the resulting one-argument function in a
      /// ForwardStringFunc rather than one of the numbered wrappers.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg) {
        return new ForwardStringFunc(this.InnerFunction.Invoke(arg));
      }
  }
}
