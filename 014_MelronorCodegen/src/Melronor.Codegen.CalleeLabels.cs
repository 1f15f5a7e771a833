/*
 * Holds small function objects that work over call-record tuples and interlock pairs. One object
 * maps an eight-field call tuple to the negation of a BOOL reference, and another keeps only
 * tuples whose call differs from a captured one. A third keeps interlock pairs whose expression
 * touches a global token set or contains arithmetic. Chains of wrappers apply curried
 * string-producing functions one argument at a time. Each wrapper calls its wrapped function once
 * per argument and wraps the partial result in the next level, so the final string is exactly what
 * the wrapped function returns. CommandPlanClosure captures shared lists, lookup tables and ref
 * cells for a two-argument step over indexed interlock pairs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Maps an eight-field call tuple to the logical negation of a BOOL-kind bound reference named
    /// by the tuple's seventh string. Every other field is unpacked but ignored, so tuples that
    /// differ only in those fields produce the same construction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NotGateFunction : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Melronor.Ir.ScalarExpression>
    {
      /// <summary>
      /// Takes no state, so one shared Instance serves every caller and new copies are never
      /// needed.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      NotGateFunction()
      {
      }
      
      /// <summary>
      /// System.Tuple holds at most seven direct items, so the eighth field sits in the nested Rest
      /// tuple and is read as Rest.Item1. Example: for a tuple whose seventh field is "x", the
      /// result is sNot applied to a bound reference "x" of BooleanKind with type text "BOOL".
      /// </summary>
      public override global::Melronor.Ir.ScalarExpression Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg)
      {
        global::Melronor.Ir.IrWork _arg1 = tupledArg.Item1;
        global::Melronor.Ir.IrCallSpec _arg2 = tupledArg.Item2;
        global::Melronor.Ir.IrWork _arg3 = tupledArg.Item3;
        global::Melronor.Ir.IrWork _arg4 = tupledArg.Item4;
        string _arg5 = tupledArg.Item5;
        string _arg6 = tupledArg.Item6;
        string _arg7 = tupledArg.Item7;
        string _arg8 = tupledArg.Rest.Item1;
        // The kind and the type text are fixed here whatever the tuple contains. Only the seventh
        // field's name varies between results.
        return global::Melronor.Codegen.TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(_arg7, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
      }
      
      /// <summary>
      /// A single static object is enough because the class has no fields, so sharing it across
      /// calls cannot leak state between them.
      /// </summary>
      internal static readonly global::Melronor.Codegen.TypedPlcIr.NotGateFunction Instance = new global::Melronor.Codegen.TypedPlcIr.NotGateFunction();
    }
    
    /// <summary>
    /// Predicate over the same eight-field tuple shape. It returns true for records whose call spec
    /// has a CallId different from the captured one, and false for records of the captured call
    /// itself.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SameCallFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, bool>
    {
      
      /// <summary>
      /// Captured call spec. Invoke reads only its CallId. The field is public and writable, so
      /// reassigning it changes which records later calls reject.
      /// </summary>
      public global::Melronor.Ir.IrCallSpec CallSpec7;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      SameCallFilter(global::Melronor.Ir.IrCallSpec callSpec)
      {
        // Stores the caller's spec reference as given, with no null check. A null spec fails only
        // when Invoke reads its CallId.
        this.CallSpec7 = callSpec;
      }
      
      public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg)
      {
        global::Melronor.Ir.IrWork _arg1 = tupledArg.Item1;
        // Only the second tuple item is used. The work items and the four strings are unpacked but
        // play no part in the result.
        global::Melronor.Ir.IrCallSpec other = tupledArg.Item2;
        global::Melronor.Ir.IrWork _arg2 = tupledArg.Item3;
        global::Melronor.Ir.IrWork _arg3 = tupledArg.Item4;
        string _arg4 = tupledArg.Item5;
        string _arg5 = tupledArg.Item6;
        string _arg6 = tupledArg.Item7;
        string _arg7 = tupledArg.Rest.Item1;
        // Static String.Equals compares ordinally and treats two nulls as equal. So null CallIds
        // on both sides count as the same call and give false. Example: captured "C1" against "C1"
        // gives false, and against "c1" gives true because case differs.
        return !global::System.String.Equals(other.CallId, CallSpec7.CallId);
      }
    }

    /// <summary>
    /// Forwarding wrapper for a one-string function. Invoke hands its argument to Inner and returns
    /// that result untouched.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringClosureA : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      /// <summary>
      /// Holds the partial function that StringCurryA obtained from its first argument. It is
      /// hidden from the debugger view.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringClosureA(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(string arg20) { return Inner.Invoke(arg20); }
    }
    /// <summary>
    /// Applies a curried two-string function one argument at a time. The first Invoke feeds Outer
    /// the first string and wraps the returned function in StringClosureA. The wrapper then passes
    /// the second string through.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryA : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringCurryA(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
      {
        this.Outer = outer;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        // Outer runs once per first-argument application, not once per full call, so anything it
        // does before returning its inner function happens here. Example: Invoke("a").Invoke("b")
        // evaluates Outer("a") now and then that function on "b".
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = Outer.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringClosureA(clo2);
      }
    }
    /// <summary>
    /// Same pass-through as StringClosureA. It wraps the partial result produced by StringCurryB.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringClosureB : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringClosureB(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(string arg20) { return Inner.Invoke(arg20); }
    }
    /// <summary>
    /// Same two-step application as StringCurryA, except the partial result is wrapped in
    /// StringClosureB.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringCurryB(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
      {
        this.Outer = outer;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = Outer.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringClosureB(clo2);
      }
    }
    /// <summary>
    /// Pass-through wrapper for the partial function produced by StringCurryC. It returns Inner's
    /// result for the given string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringClosureC : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringClosureC(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(string arg20) { return Inner.Invoke(arg20); }
    }
    /// <summary>
    /// Two-step application whose partial result goes into StringClosureC. The final string comes
    /// entirely from Outer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryC : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringCurryC(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
      {
        this.Outer = outer;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = Outer.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringClosureC(clo2);
      }
    }
    /// <summary>
    /// Pass-through wrapper used by CalleeEntryLabel for its partial result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringClosureD : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringClosureD(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(string arg20) { return Inner.Invoke(arg20); }
    }
    /// <summary>
    /// Applies a curried two-string function like StringCurryA and wraps the partial result in
    /// StringClosureD. Its body builds no text itself: the returned string is whatever Outer yields
    /// for both arguments.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CalleeEntryLabel : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      CalleeEntryLabel(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
      {
        this.Outer = outer;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        // The first string is consumed here, and the second reaches clo2 only when the returned
        // wrapper is invoked.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = Outer.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringClosureD(clo2);
      }
    }
    /// <summary>
    /// Pass-through wrapper for the partial function produced by StringCurryE.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringClosureE : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringClosureE(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(string arg20) { return Inner.Invoke(arg20); }
    }
    /// <summary>
    /// Same two-step application as the others, with StringClosureE holding the partial result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryE : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringCurryE(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
      {
        this.Outer = outer;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = Outer.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringClosureE(clo2);
      }
    }
    /// <summary>
    /// Pass-through wrapper used by CalleeHoldLabel for its partial result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringClosureF : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      StringClosureF(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(string arg20) { return Inner.Invoke(arg20); }
    }
    /// <summary>
    /// Applies a curried two-string function and wraps the partial result in StringClosureF. Like
    /// CalleeEntryLabel, it contributes no text of its own beyond what Outer returns.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CalleeHoldLabel : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      CalleeHoldLabel(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
      {
        this.Outer = outer;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = Outer.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringClosureF(clo2);
      }
    }
    /// <summary>
    /// Predicate over pairs of interlock spec and expression. It keeps a pair when the expression
    /// references any symbol in globalTokRefs or, failing that, contains arithmetic. The spec half
    /// of the pair is never consulted.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InterlockGateFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression>, bool>
    {
      
      /// <summary>
      /// F# sets are immutable, so the symbols tested cannot change under this filter after
      /// construction.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpSet<string> globalTokRefs;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      InterlockGateFilter(global::Microsoft.FSharp.Collections.FSharpSet<string> globalTokRefs)
      {
        this.globalTokRefs = globalTokRefs;
      }
      
      public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression> tupledArg)
      {
        global::Melronor.Ir.IrInterlockSpec _arg1 = tupledArg.Item1;
        global::Melronor.Ir.ScalarExpression g = tupledArg.Item2;
        // The reference test runs first and short-circuits. HasArithmetic is evaluated only for
        // expressions that touch none of the set, and the overall result is the OR of both tests.
        if (global::Melronor.Codegen.TypedPlcIr.ReferencesAnyTarget(globalTokRefs, g))
          {
            return true;
          }
        else
          {
            return global::Melronor.Codegen.TypedPlcIr.HasArithmetic(g);
          }
      }
    }
    /// <summary>
    /// Forwards an integer to Inner and returns its string. It is the last link in the
    /// IndexedStringCurryB chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedStringClosureA : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      IndexedStringClosureA(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(int arg30) { return Inner.Invoke(arg30); }
    }
    /// <summary>
    /// Handles the middle string of a string, string, int curried chain. It calls Inner with that
    /// string and wraps the resulting int-to-string function in IndexedStringClosureA.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedStringCurryA : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      IndexedStringCurryA(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg20)
      {
        // Despite its name, Inner here is still curried. This call returns the function that will
        // take the integer.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo3 = Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.IndexedStringClosureA(clo3);
      }
    }
    /// <summary>
    /// Entry point of a three-argument chain. Example: calling it with "a", then "b", then 3 passes
    /// through IndexedStringCurryA and IndexedStringClosureA and returns Outer("a")("b")(3)
    /// unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedStringCurryB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Outer;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      IndexedStringCurryB(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outer)
      {
        this.Outer = outer;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg10)
      {
        // Outer is invoked with only the first string. The remaining two arguments are applied
        // later by the wrappers this creates.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo2 = Outer.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.IndexedStringCurryA(clo2);
      }
    }
    /// <summary>
    /// Forwards an integer to Inner and returns its string. It closes the IndexedStringCurryD
    /// chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedStringClosureB : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      IndexedStringClosureB(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(int arg30) { return Inner.Invoke(arg30); }
    }
    /// <summary>
    /// Middle step of the second indexed chain. It passes the second string to Inner and wraps the
    /// int-to-string result in IndexedStringClosureB.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedStringCurryC : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      IndexedStringCurryC(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo3 = Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.IndexedStringClosureB(clo3);
      }
    }
    /// <summary>
    /// Entry point of the second three-argument chain. It has the same layout as
    /// IndexedStringCurryB but builds IndexedStringCurryC and IndexedStringClosureB.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedStringCurryD : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Outer;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      IndexedStringCurryD(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outer)
      {
        this.Outer = outer;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo2 = Outer.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.IndexedStringCurryC(clo2);
      }
    }
    [global::System.Serializable]
    internal sealed partial class CommandPlanClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression>, global::Melronor.Ir.ScalarExpression>
    {
      /// <summary>
      /// Binding plan captured for the step. Like every reference-type field here, it points at the
      /// very object passed to the constructor.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Ir.IoBindingPlanV2 ioPlan;
      
      /// <summary>
      /// Set of names shared by reference with the creator. Additions made through it are seen by
      /// every other holder of the same set.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.HashSet<string> usedNames;
      
      /// <summary>
      /// Variable list shared by reference. Appends through this field land in the creator's list.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars;
      
      /// <summary>
      /// Rung list shared by reference with the creator. Its contents at any moment depend on
      /// everything appended so far, so the order of calls against it matters.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs;
      
      /// <summary>
      /// First of four symbol strings stored exactly as given, with no validation of null or empty
      /// values.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public string errMathDiv0Sym;
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public string errMathOverflowSym;
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public string errMathNonFiniteSym;
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public string errMathFaultSym;
      
      /// <summary>
      /// Dictionary between symbol strings, shared by reference. Entries added or removed elsewhere
      /// are visible here and the reverse.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, string> tokSymToMeasSym;
      
      /// <summary>
      /// Dictionary from a symbol string to an expression, shared by reference with the creator.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> mathResMeasGate;
      
      /// <summary>
      /// The same kind of immutable F# set that InterlockGateFilter tests expressions against.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpSet<string> globalTokRefs;
      
      /// <summary>
      /// Maps a string key to an immutable F# list of strings. The dictionary is mutable and
      /// shared, but each stored list is not.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<string>> wIlkClauseSyms;
      
      /// <summary>
      /// Work item, call spec, target work, target id and tag captured for one call. They stay
      /// fixed for the life of the closure unless reassigned through these public fields.
      /// </summary>
      public global::Melronor.Ir.IrWork caller;
      
      public global::Melronor.Ir.IrCallSpec CallSpec8;
      
      public global::Melronor.Ir.IrWork targetCmd;
      
      public string TargetId;
      
      public string tag;
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpRef<int> mathStepSeq;
      
      /// <summary>
      /// Ref cell around an option string. It can hold None or Some symbol, and a change made
      /// through it is visible to all holders.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> globalGateSymbolOpt;
      
      public string suffixTag;
      
      /// <summary>
      /// Expression-to-expression function captured for the step. It is stored as given and not
      /// invoked by the constructor.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarExpression, global::Melronor.Ir.ScalarExpression> rewriteFn;
      
      /// <summary>
      /// Base expression captured for the step. It is stored as given, with no null check.
      /// </summary>
      public global::Melronor.Ir.ScalarExpression ilkGateBase;
      
      /// <summary>
      /// Mutable list of expressions shared by reference. Its contents at call time include
      /// whatever other code has added before.
      /// </summary>
      public global::System.Collections.Generic.List<global::Melronor.Ir.ScalarExpression> prevIlks;
      
      /// <summary>
      /// Stores each argument in its matching field with no checks or copies. Nulls are accepted,
      /// and the collections and ref cells stay shared with the creator. Two parameters land in
      /// differently named fields: callSpec goes to CallSpec8 and targetId goes to TargetId.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal
      CommandPlanClosure(global::Melronor.Ir.IoBindingPlanV2 ioPlan, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, global::System.Collections.Generic.Dictionary<string, string> tokSymToMeasSym, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> mathResMeasGate, global::Microsoft.FSharp.Collections.FSharpSet<string> globalTokRefs, global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<string>> wIlkClauseSyms, global::Melronor.Ir.IrWork caller, global::Melronor.Ir.IrCallSpec callSpec, global::Melronor.Ir.IrWork targetCmd, string targetId, string tag, global::Microsoft.FSharp.Core.FSharpRef<int> mathStepSeq, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> globalGateSymbolOpt, string suffixTag, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarExpression, global::Melronor.Ir.ScalarExpression> rewriteFn, global::Melronor.Ir.ScalarExpression ilkGateBase, global::System.Collections.Generic.List<global::Melronor.Ir.ScalarExpression> prevIlks)
      {
        this.ioPlan = ioPlan;
        // The set, both lists and the dictionaries below are stored as references, so this closure
        // and its creator work on the same instances.
        this.usedNames = usedNames;
        this.vars = vars;
        this.rungs = rungs;
        this.errMathDiv0Sym = errMathDiv0Sym;
        this.errMathOverflowSym = errMathOverflowSym;
        this.errMathNonFiniteSym = errMathNonFiniteSym;
        this.errMathFaultSym = errMathFaultSym;
        this.tokSymToMeasSym = tokSymToMeasSym;
        this.mathResMeasGate = mathResMeasGate;
        this.globalTokRefs = globalTokRefs;
        this.wIlkClauseSyms = wIlkClauseSyms;
        this.caller = caller;
        // The parameter callSpec is stored under the name CallSpec8. Code reading it must use that
        // field name.
        this.CallSpec8 = callSpec;
        this.targetCmd = targetCmd;
        this.TargetId = targetId;
        this.tag = tag;
        // The ref cell itself is stored, not its current value, so later reads see updates made
        // after construction.
        this.mathStepSeq = mathStepSeq;
        // As with mathStepSeq, the cell is kept rather than its option contents, so a symbol set
        // later becomes visible here.
        this.globalGateSymbolOpt = globalGateSymbolOpt;
        this.suffixTag = suffixTag;
        this.rewriteFn = rewriteFn;
        this.ilkGateBase = ilkGateBase;
        // Last assignment. The list reference is kept, so expressions added afterwards by any
        // holder appear in prevIlks.
        this.prevIlks = prevIlks;
      }
    }
  }
}
