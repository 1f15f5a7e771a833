#pragma warning disable 1591

namespace Melronor.Codegen
{
  using System;
  using System.Collections.Generic;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  public static partial class TypedPlcIr
  {
    /// <summary>
    /// StringPairApplyA is a curried string adapter whose second stage is a StringFuncAdapterD.
    /// That type is not one of the forwarders declared here. The partly applied function from
    /// innerFunction goes straight to StringFuncAdapterD's constructor.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyA : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      /// <summary>
      /// This is the two-argument curried function being adapted. Invoke reads this public field on
      /// every call, so assigning a new function after construction changes every later result. The
      /// attribute hides the field from debugger variable windows.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      /// <summary>
      /// The debugger steps over this constructor. It stores the function as given without a null
      /// check, so a null appears only as a NullReferenceException on the first Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringPairApplyA(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      /// <summary>
      /// Applies only the first argument. If the inner function computes a + b, Invoke("x") returns
      /// an object that yields "xy" once it is given "y".
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        // The first stage runs here, eagerly. Any exception or side effect of
        // innerFunction.Invoke(arg10) happens at this point, not later when the second argument is
        // supplied.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        // Each call builds a new wrapper. Two calls with the same first argument therefore return
        // two distinct objects that behave the same.
        return new global::Melronor.Codegen.TypedPlcIr.StringFuncAdapterD(n);
      }
    }
    /// <summary>
    /// StringForwarderA is a one-argument string function that passes every call to its stored
    /// function. StringPairApplyB returns instances of this type as its second stage.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderA : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      /// <summary>
      /// Holds the function produced when StringPairApplyB applies its first argument. It can be
      /// any string-to-string function, and Invoke reads it afresh on each call.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      /// <summary>
      /// Stores the reference without copying or checking it. The forwarder shares the inner
      /// function object with whoever else holds it.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringForwarderA(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      /// <summary>
      /// Returns exactly what the inner function returns, including null or an empty string.
      /// Exceptions from the inner function pass through unchanged.
      /// </summary>
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyB follows the same two-stage scheme as StringPairApplyA, but wraps the
    /// partial function in StringForwarderA. Calling the result with b therefore gives the same
    /// string as innerFunction.Invoke(a).Invoke(b).
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      /// <summary>
      /// Because the class is marked Serializable, serializing an instance also serializes this
      /// field. That succeeds only if the runtime type of the inner function can itself be
      /// serialized.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringPairApplyB(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      /// <summary>
      /// The parameter name marks it as the first of the two curried arguments. The matching
      /// forwarders name theirs arg20.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        // If the inner function returns null here, the forwarder is still built. The failure shows
        // up only as a NullReferenceException when the second argument is passed.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderA(n);
      }
    }
    /// <summary>
    /// WorkBooleanReferenceMapper turns an IrWork into a boolean scalar expression that names the
    /// entry looked up by the work's Id. As an FSharpFunc, it can be passed wherever an F# function
    /// from IrWork to ScalarExpression is expected, for example to a list map.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkBooleanReferenceMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::Melronor.Ir.ScalarExpression>
    {
      /// <summary>
      /// Maps a work Id to the name used in the bound reference. The dictionary is held by
      /// reference, not copied. Entries its owner adds or changes after construction are seen by
      /// later Invoke calls.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> wGoing;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal WorkBooleanReferenceMapper(global::System.Collections.Generic.Dictionary<string, string> wGoing) { this.wGoing = wGoing; }
      /// <summary>
      /// Every result has ScalarKind.BooleanKind and the type text "BOOL"; only the referenced name
      /// varies. For a work whose Id is "a", with the entry "a" → "x", the result is a bound
      /// reference to "x" of boolean kind.
      /// </summary>
      public override global::Melronor.Ir.ScalarExpression Invoke(global::Melronor.Ir.IrWork w)
      {
        // The Dictionary indexer throws KeyNotFoundException when the Id has no entry, and
        // ArgumentNullException when the Id is null. Every work mapped here must already have an
        // entry. A null w fails with NullReferenceException before the lookup.
        return global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(this.wGoing[w.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
      }
    }
    /// <summary>
    /// IntForwarderA is the int-to-string counterpart of the string forwarders. StringIntApplyA
    /// builds it as its second stage, after the string argument has been fixed.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntForwarderA : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntForwarderA(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction) { this.innerFunction = innerFunction; }
      /// <summary>
      /// Passes the int on unchanged. No range check, conversion or formatting happens here; any
      /// such work belongs to the inner function.
      /// </summary>
      public override string Invoke(int arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringIntApplyA adapts a curried function that takes a string and then an int. The first
    /// Invoke fixes the string and returns an IntForwarderA that waits for the int.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntApplyA : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringIntApplyA(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction) { this.innerFunction = innerFunction; }
      /// <summary>
      /// For an inner function that repeats a string n times, Invoke("ab") followed by Invoke(2)
      /// yields "abab". Both steps are computed by the inner function.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        // The string argument is consumed here. Only the int-accepting remainder is kept by the
        // forwarder built on the next line.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.IntForwarderA(n);
      }
    }
    /// <summary>
    /// StringForwarderB is the second-stage forwarder that StringPairApplyC returns after fixing
    /// the first string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderB : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      /// <summary>
      /// Another public, mutable field. Replacing it redirects every later Invoke on this
      /// forwarder.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarderB(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      /// <summary>
      /// Evaluates the inner function on each call without caching. Repeated calls with the same
      /// string rerun the inner function every time.
      /// </summary>
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyC is the curried string adapter whose second stage is StringForwarderB.
    /// Otherwise it matches StringPairApplyB step for step.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyC : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairApplyC(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        // The partial application is computed once per first argument. Its result is reused for
        // every call made on the returned forwarder.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderB(n);
      }
    }
    /// <summary>
    /// IntForwarderB is the second-stage forwarder created by StringIntApplyB. It has the same
    /// shape as IntForwarderA, so the int passes straight to the stored function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntForwarderB : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntForwarderB(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction) { this.innerFunction = innerFunction; }
      /// <summary>
      /// An int argument cannot be null, so the only failures here come from a null innerFunction
      /// or from the inner function itself.
      /// </summary>
      public override string Invoke(int arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringIntApplyB pairs with IntForwarderB: it applies the string argument and returns the
    /// int-accepting remainder wrapped in a new IntForwarderB.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntApplyB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringIntApplyB(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        // The first stage runs here, before any int is known.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.IntForwarderB(n);
      }
    }
    /// <summary>
    /// StringForwarderC is returned by StringPairApplyD. It forwards the second string to the
    /// function bound with the first.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderC : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringForwarderC(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      /// <summary>
      /// The result is whatever the bound function produces. No trimming or other change to the
      /// string happens in this class.
      /// </summary>
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyD is the curried string adapter that pairs with StringForwarderC.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyD : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringPairApplyD(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        // A null arg10 is passed on as is. Whether that is accepted is up to the inner function.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderC(n);
      }
    }
    /// <summary>
    /// IntForwarderC is the int-accepting second stage built by StringIntApplyC.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntForwarderC : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal IntForwarderC(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(int arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringIntApplyC applies the string and hands the remaining int-to-string function to a new
    /// IntForwarderC.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntApplyC : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringIntApplyC(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        // The returned forwarder keeps a reference to n, so n stays reachable for as long as the
        // forwarder does.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.IntForwarderC(n);
      }
    }
    /// <summary>
    /// StringForwarderD is the second stage that StringPairApplyE returns.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderD : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarderD(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyE is the curried string adapter whose result is wrapped in StringForwarderD.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyE : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairApplyE(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderD(n);
      }
    }
    /// <summary>
    /// IntForwarderD is the last of the four int forwarders. StringIntApplyD creates it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntForwarderD : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntForwarderD(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(int arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringIntApplyD follows the same string-then-int scheme as StringIntApplyA through
    /// StringIntApplyC. Its second stage is IntForwarderD.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntApplyD : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringIntApplyD(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.IntForwarderD(n);
      }
    }
    /// <summary>
    /// StringForwarderE is the forwarder that StringPairApplyF builds around its partly applied
    /// function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderE : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarderE(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyF pairs with StringForwarderE. Calling it with a and then b yields
    /// innerFunction.Invoke(a).Invoke(b).
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyF : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringPairApplyF(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderE(n);
      }
    }
    /// <summary>
    /// StringForwarderF is returned by StringPairApplyG as its second stage.
    /// </summary>
    [global::System.Serializable]
  internal sealed class StringForwarderF : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarderF(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyG is the curried string adapter that pairs with StringForwarderF.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyG : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairApplyG(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderF(n);
      }
    }
    /// <summary>
    /// StringForwarderG is the second-stage forwarder that StringPairApplyH creates.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderG : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarderG(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyH applies the first string and wraps the remainder in StringForwarderG.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyH : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairApplyH(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderG(n);
      }
    }
    /// <summary>
    /// StringForwarderH is built by StringPairApplyI around its partly applied function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderH : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarderH(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyI pairs with StringForwarderH.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyI : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairApplyI(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderH(n);
      }
    }
    /// <summary>
    /// StringForwarderI is the second stage that StringPairApplyJ returns.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderI : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringForwarderI(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyJ applies the first string and returns the remainder inside a
    /// StringForwarderI.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyJ : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal StringPairApplyJ(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderI(n);
      }
    }
    /// <summary>
    /// StringForwarderJ is built by StringPairApplyK.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderJ : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarderJ(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyK pairs with StringForwarderJ, following the same eager first-stage scheme as
    /// the other StringPairApply classes.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyK : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairApplyK(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderJ(n);
      }
    }
    /// <summary>
    /// StringForwarderK is the forwarder that StringPairApplyL returns.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderK : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarderK(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    /// <summary>
    /// StringPairApplyL is the last StringPairApply adapter here. Its second stage is
    /// StringForwarderK.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairApplyL : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairApplyL(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.innerFunction = innerFunction; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> n = this.innerFunction.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringForwarderK(n);
      }
    }
    /// <summary>
    /// StringForwarderL has the same forwarding shape as the other string forwarders: Invoke
    /// returns innerFunction.Invoke of its argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarderL : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarderL(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.innerFunction = innerFunction; }
      public override string Invoke(string arg20) { return this.innerFunction.Invoke(arg20); }
    }
    [global::System.Serializable]
    internal sealed partial class StringCurryApplier : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      /// <summary>
      /// Holds the two-argument curried string function for this partial class. Unlike the other
      /// adapters, the field is named InnerCurriedFunc, and it is hidden from debugger windows.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurriedFunc;
      /// <summary>
      /// The debugger steps over this constructor. It stores the curried function as given, with no
      /// null check or copy.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurryApplier(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerCurriedFunc) { this.InnerCurriedFunc = innerCurriedFunc; }
    }
  }
}
#pragma warning restore 1591
