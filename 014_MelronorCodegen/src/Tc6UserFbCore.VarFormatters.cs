/*
 * Wraps curried F# string functions so each partial application is held in a dedicated FSharpFunc
 * subclass. A three-argument function passes through LocalVarFormatter, then CurriedPipeline, then
 * StringFunctionWrapper, one argument per Invoke, and the final string comes from the wrapped
 * function once every argument is given. FbInstanceFormatter and ExternalVarFormatter do the same
 * for two-argument functions. They end in StringFunctionWrapper and StringFunctionAdapter
 * respectively, and those two end classes behave identically.
 */
using System;
using Microsoft.FSharp.Core;
using System.CodeDom.Compiler;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Codegen {
  public static partial class Tc6UserFbCore {
    internal sealed partial class CurriedPipeline : FSharpFunc<string, FSharpFunc<string, string>> {
      /// <summary>
      /// Holds the two-argument function left after an earlier argument was applied; the field is
      /// public, so it can be replaced after construction.
      /// </summary>
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal CurriedPipeline(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies one argument to Inner; the remaining argument goes to the returned
      /// StringFunctionWrapper.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg20) => new Tc6UserFbCore.StringFunctionWrapper(Inner.Invoke(arg20));
    }
    /// <summary>
    /// First step of the three-argument chain; Source must accept three strings in turn.
    /// </summary>
    [Serializable]
    internal sealed class LocalVarFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Source;
      [System.Diagnostics.DebuggerNonUserCode]
      internal LocalVarFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Source) {
        this.Source = Source;
      }
      /// <summary>
      /// Calls Source with the first argument and wraps the resulting function. For example, f "a"
      /// "b" "c" runs as Invoke("a") here, then Invoke("b") on the CurriedPipeline, then
      /// Invoke("c") on the StringFunctionWrapper.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) => new Tc6UserFbCore.CurriedPipeline(Source.Invoke(arg10));
    }
    [Serializable]
    internal sealed class StringFunctionWrapper : FSharpFunc<string, string> {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringFunctionWrapper(FSharpFunc<string, string> Inner) {
        this.Inner = Inner;
      }
      /// <summary>
      /// Final step: returns whatever Inner yields for the last argument, unchanged.
      /// </summary>
      public override string Invoke(string arg20) => this.Inner.Invoke(arg20);
    }
    [Serializable]
    internal sealed class FbInstanceFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Source;
      [System.Diagnostics.DebuggerNonUserCode]
      internal FbInstanceFormatter(FSharpFunc<string, FSharpFunc<string, string>> Source) {
        this.Source = Source;
      }
      /// <summary>
      /// Applies the first of two arguments; the second goes to the returned StringFunctionWrapper.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10) => new Tc6UserFbCore.StringFunctionWrapper(Source.Invoke(arg10));
    }
    [Serializable]
    internal sealed class StringFunctionAdapter : FSharpFunc<string, string> {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringFunctionAdapter(FSharpFunc<string, string> Inner) {
        this.Inner = Inner;
      }
      /// <summary>
      /// Same pass-through as StringFunctionWrapper.Invoke.
      /// </summary>
      public override string Invoke(string arg20) => this.Inner.Invoke(arg20);
    }
    [Serializable]
    internal sealed class ExternalVarFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Source;
      [System.Diagnostics.DebuggerNonUserCode]
      internal ExternalVarFormatter(FSharpFunc<string, FSharpFunc<string, string>> Source) {
        this.Source = Source;
      }
      /// <summary>
      /// Differs from FbInstanceFormatter.Invoke only in wrapping the result in
      /// StringFunctionAdapter.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10) => new Tc6UserFbCore.StringFunctionAdapter(Source.Invoke(arg10));
    }
  }
}
