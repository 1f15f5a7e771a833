/*
 * Holds function objects used by HostSelfTest. Most of them apply a function of several arguments
 * one argument at a time. A staged object's Invoke passes its argument to the function in its
 * Inner field and gets back a function that waits for the next argument. It wraps that function in
 * the next-smaller object, down to a last stage that calls its inner function and returns Unit.
 * The shown wrappers add no logic or checks of their own: the function passed to the constructor
 * decides every effect. A separate predicate matches submodel documents whose IdShort is
 * Spatial3DAndKinematics.
 */
using System;
using System.Diagnostics;
using Melronor.Aas;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostSelfTest
  {
    internal sealed partial class CurriedStringUnitClosure2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>
    {
      /// <summary>
      /// Applies the held two-stage string function to the first string only. It then wraps the
      /// resulting one-string function in StringActionWrapper2, so the second string can be given
      /// by a later Invoke.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Invoke(string arg)
      {
        // Inner's body runs now with just the first string. Any work it does on partial
        // application happens here, not when the second string arrives.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.StringActionWrapper2(next);
      }
    }
    /// <summary>
    /// Stateless predicate over AasSubmodelDoc that matches a submodel by its identifier. Because
    /// it holds no fields, one shared instance serves every caller.
    /// </summary>
    [Serializable]
    internal sealed class SpatialKinematicsFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.AasSubmodelDoc, bool>
    {
      /// <summary>
      /// Empty internal constructor. The debugger attribute makes the debugger step over it instead
      /// of stopping inside.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SpatialKinematicsFilter()
      {
      }
      /// <summary>
      /// Returns true only when IdShort matches the literal exactly. Static string.Equals compares
      /// ordinally and case-sensitively, so "spatial3dandkinematics" gives false, and a null
      /// IdShort gives false rather than throwing. A null document throws NullReferenceException on
      /// the property read.
      /// </summary>
      public override bool Invoke(global::Melronor.Aas.AasSubmodelDoc s)
      {
        return string.Equals(s.IdShort, "Spatial3DAndKinematics");
      }
      /// <summary>
      /// Shared instance created during type initialisation. Invoke reads no instance state, so
      /// sharing it across callers never changes a result.
      /// </summary>
      internal static readonly global::Melronor.Host.HostSelfTest.SpatialKinematicsFilter Default = new global::Melronor.Host.HostSelfTest.SpatialKinematicsFilter();
    }
    /// <summary>
    /// Last stage of the BoolPairToIntActionCurry chain. It holds a function of one int and
    /// forwards to it.
    /// </summary>
    [Serializable]
    internal sealed class IntActionWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// The function that finally receives the int. The attribute hides it from debugger variable
      /// views. It is public and writable, so reassigning it changes what later Invoke calls reach.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntActionWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> inner)
      {
        // Stored without a null check. A null inner shows up only later, as a
        // NullReferenceException when Invoke runs.
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(int arg)
      {
        // Passes the int straight through and returns the inner function's Unit. Any exception the
        // inner function throws propagates unchanged.
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Middle stage of the BoolPairToIntActionCurry chain: it accepts one bool and returns a stage
    /// that still needs an int.
    /// </summary>
    [Serializable]
    internal sealed class BoolToIntActionCurry : global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolToIntActionCurry(global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies Inner to the bool and wraps the resulting int function. For example, if Inner
      /// applied to true yields g, the returned IntActionWrapper2 later runs g on the int it is
      /// given.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> Invoke(bool arg)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.IntActionWrapper2(next);
      }
    }
    /// <summary>
    /// Entry stage for a function of bool, bool and int. Given f: Invoke(true) yields
    /// BoolToIntActionCurry over f(true); its Invoke(false) yields IntActionWrapper2 over
    /// f(true)(false); and Invoke(7) on that runs f(true)(false)(7).
    /// </summary>
    [Serializable]
    internal sealed class BoolPairToIntActionCurry : global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolPairToIntActionCurry(global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Each call builds a new wrapper around its own partial result. The same entry object can
      /// therefore be applied to true and to false without one result affecting the other.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> Invoke(bool arg)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.BoolToIntActionCurry(next);
      }
    }
    /// <summary>
    /// Final stage shared by CurriedStringUnitClosure2 and StringPairActionCurry. It forwards one
    /// string to its inner function.
    /// </summary>
    [Serializable]
    internal sealed class StringActionWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringActionWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(string arg)
      {
        // Forwards the string, including null, without inspecting it, and returns whatever Unit
        // the inner function returns.
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Entry stage for a function of two strings. It has the same shape as
    /// CurriedStringUnitClosure2 and also ends in StringActionWrapper2.
    /// </summary>
    [Serializable]
    internal sealed class StringPairActionCurry : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairActionCurry(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Given f, Invoke("a").Invoke("b") runs f("a")("b"). The value f("a") is computed on the
      /// first call and captured in the StringActionWrapper2, so it is not recomputed for the
      /// second string.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Invoke(string arg)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.StringActionWrapper2(next);
      }
    }
    /// <summary>
    /// Last stage of the BoolPairIntActionCurry chain. It forwards an int to its inner function.
    /// </summary>
    [Serializable]
    internal sealed class IntActionCallThrough : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntActionCallThrough(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(int arg)
      {
        // Direct pass-through. The int and the Unit result are not altered.
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Middle stage of the BoolPairIntActionCurry chain: it takes a bool and hands back an
    /// IntActionCallThrough.
    /// </summary>
    [Serializable]
    internal sealed class BoolIntActionCurry : global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolIntActionCurry(global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> Invoke(bool arg)
      {
        // Inner runs with the bool now. Its result, a function still waiting for an int, becomes
        // the new stage's inner function.
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.IntActionCallThrough(next);
      }
    }
    /// <summary>
    /// Same bool, bool, int shape as BoolPairToIntActionCurry, but its stages are
    /// BoolIntActionCurry and then IntActionCallThrough. Given f,
    /// Invoke(false).Invoke(true).Invoke(2) runs f(false)(true)(2).
    /// </summary>
    [Serializable]
    internal sealed class BoolPairIntActionCurry : global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolPairIntActionCurry(global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> Invoke(bool arg)
      {
        // Applies the first bool and passes the two-argument remainder on to BoolIntActionCurry.
        global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.BoolIntActionCurry(next);
      }
    }
    /// <summary>
    /// Innermost stage of the BoolTripleIntActionCurry chain. It delivers the final int to the held
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class IntActionAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntActionAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(int arg)
      {
        // Forwards the int unchanged. This call is where the whole chain's effect finally happens.
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Third stage of the BoolTripleIntActionCurry chain. It accepts the last bool before the int.
    /// </summary>
    [Serializable]
    internal sealed class BoolIntActionAdapter : global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolIntActionAdapter(global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> Invoke(bool arg)
      {
        // Applies the third bool and wraps the one-int remainder in IntActionAdapter.
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.IntActionAdapter(next);
      }
    }
    /// <summary>
    /// Second stage of the BoolTripleIntActionCurry chain. It still needs one more bool and then an
    /// int.
    /// </summary>
    [Serializable]
    internal sealed class BoolPairIntActionAdapter : global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolPairIntActionAdapter(global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> Invoke(bool arg)
      {
        // Applies the second bool and hands the remaining bool-then-int function to
        // BoolIntActionAdapter.
        global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.BoolIntActionAdapter(next);
      }
    }
    /// <summary>
    /// Entry stage for a function of three bools and an int. Given f, Invoke(true), then
    /// Invoke(false), then Invoke(true), then Invoke(4) runs f(true)(false)(true)(4). The
    /// intermediate objects are BoolPairIntActionAdapter, BoolIntActionAdapter and
    /// IntActionAdapter.
    /// </summary>
    [Serializable]
    internal sealed class BoolTripleIntActionCurry : global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolTripleIntActionCurry(global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> Invoke(bool arg)
      {
        // Only the first bool is applied here. The other three arguments are collected by the
        // stages built below.
        global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.BoolPairIntActionAdapter(next);
      }
    }
    /// <summary>
    /// Final stage of the LongIntBoolActionCurry chain. It forwards a bool to its inner function.
    /// </summary>
    [Serializable]
    internal sealed class BoolActionWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolActionWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(bool arg)
      {
        // The bool reaches the inner function untouched, and its Unit result is returned.
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Middle stage of the LongIntBoolActionCurry chain: it takes an int and returns a stage
    /// waiting for a bool.
    /// </summary>
    [Serializable]
    internal sealed class IntBoolActionCurry : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntBoolActionCurry(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit> Invoke(int arg)
      {
        // Applies the int now. The bool-taking remainder is wrapped in BoolActionWrapper2.
        global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.BoolActionWrapper2(next);
      }
    }
    /// <summary>
    /// Entry stage for a function of long, int and bool. Given f,
    /// Invoke(42L).Invoke(3).Invoke(true) runs f(42L)(3)(true) by way of IntBoolActionCurry and
    /// BoolActionWrapper2.
    /// </summary>
    [Serializable]
    internal sealed class LongIntBoolActionCurry : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LongIntBoolActionCurry(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit>> Invoke(long arg)
      {
        // The long reaches Inner without conversion. The int and the bool are supplied to later
        // stages.
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.Unit>> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.IntBoolActionCurry(next);
      }
    }
    /// <summary>
    /// Final stage of the StringPairActionBinder chain. It passes one string through.
    /// </summary>
    [Serializable]
    internal sealed class StringActionCallThrough : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringActionCallThrough(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(string arg)
      {
        // No check or transformation of the string. The inner function sees exactly what the
        // caller passed.
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Another two-string entry stage, ending in StringActionCallThrough rather than
    /// StringActionWrapper2.
    /// </summary>
    [Serializable]
    internal sealed class StringPairActionBinder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairActionBinder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Invoke(string arg)
      {
        // Applies the first string. The function returned for the second string is wrapped and
        // returned, not invoked.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.StringActionCallThrough(next);
      }
    }
    /// <summary>
    /// Final stage of the StringOptionActionCurry chain. It forwards an optional string.
    /// </summary>
    [Serializable]
    internal sealed class OptionStringActionWrapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal OptionStringActionWrapper(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.FSharpOption<string> arg)
      {
        // The option is forwarded as is. Both None, which is null at runtime, and Some reach the
        // inner function, which decides how each is handled.
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Entry stage for a function of a string and then an optional string.
    /// </summary>
    [Serializable]
    internal sealed class StringOptionActionCurry : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringOptionActionCurry(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit> Invoke(string arg)
      {
        // Applies the plain string first. The option-taking remainder goes into
        // OptionStringActionWrapper, so Invoke("id").Invoke(None) ends as f("id")(None).
        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.OptionStringActionWrapper(next);
      }
    }
    /// <summary>
    /// Last stage of the ServoFailureReporter chain. It hands the int to the held function.
    /// </summary>
    [Serializable]
    internal sealed class IntActionRelay : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntActionRelay(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(int arg)
      {
        // Pass-through of the int. The returned Unit and any exception come from the inner
        // function.
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Middle stage of the ServoFailureReporter chain: it takes a bool and returns an
    /// IntActionRelay.
    /// </summary>
    [Serializable]
    internal sealed class BoolIntActionRelay : global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolIntActionRelay(global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> Invoke(bool arg)
      {
        // The bool is applied now. The int is supplied later through the IntActionRelay built on
        // the next line.
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.IntActionRelay(next);
      }
    }
    /// <summary>
    /// Entry stage for a function of string, bool and int. Given f,
    /// Invoke("s").Invoke(false).Invoke(1) runs f("s")(false)(1), passing through
    /// BoolIntActionRelay and IntActionRelay.
    /// </summary>
    [Serializable]
    internal sealed class ServoFailureReporter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ServoFailureReporter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> Invoke(string arg)
      {
        // Applies the string and passes the bool-then-int remainder on to BoolIntActionRelay.
        global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.Unit>> next = this.Inner.Invoke(arg);
        return new global::Melronor.Host.HostSelfTest.BoolIntActionRelay(next);
      }
    }
    /// <summary>
    /// One-stage function over an optional string that forwards directly to its inner function.
    /// </summary>
    [Serializable]
    internal sealed class OptionStringActionRelay : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal OptionStringActionRelay(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Core.FSharpOption<string> arg)
      {
        // Returns the inner function's result for the given option, None included.
        return this.Inner.Invoke(arg);
      }
    }
    [Serializable]
    internal sealed partial class EquivalenceFailureReporter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit>>
    {
      /// <summary>
      /// Holds a function of a string and then an optional string, the same shape that
      /// StringOptionActionCurry applies in stages.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EquivalenceFailureReporter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        // Stores the function as given. No null check is made here.
        this.Inner = inner;
      }
    }
  }
}
