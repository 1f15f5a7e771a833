/*
 * Adapts curried F# functions that take five ints and return a string, and supplies hashing and
 * equality routines for ScadaEngineeringReportInput. Each wrapper holds an inner function, applies
 * exactly one int per Invoke, and wraps the partly applied result in the next wrapper down. Three
 * chains run 07→06→05→04→03, 12→11→10→09→08 and 17→16→15→14→13, and each ends in a wrapper that
 * returns the string. A fourth chain, 02→01, takes two ints and then hands the remaining three-int
 * stage to IntCurriedForwarder. ScadaReportInputComparer mixes the report input's field hashes
 * into one int and checks field equality, either through a supplied IEqualityComparer or through
 * F# equivalence-relation rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using AlarmExport;

namespace Melronor.Export.HmiScada
{
  public static partial class ScadaAndHmiEngineeringReportEmitter
  {
    /// <summary>
    /// Second link of the 02→01 chain: it receives the four-int stage that ValueFormatWrapper02
    /// built and takes the second of the five ints.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper01 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
    {
      /// <summary>
      /// The function still waiting for four ints. The field is public and writable, so replacing
      /// it after construction changes what every later Invoke on this instance returns. The
      /// debugger attribute hides it from variable views.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
      
      /// <summary>
      /// The debugger steps over this constructor under Just My Code. No null check is made, so a
      /// null inner only fails later, when Invoke dereferences it.
      /// </summary>
      [DebuggerNonUserCode]
      internal ValueFormatWrapper01(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner)
      {
        // Stores the reference itself; the wrapper never copies or inspects the function it is
        // given.
        this.Inner = inner;
      }
      
      /// <summary>
      /// The function returned from Inner is handed to IntCurriedForwarder, which takes the remaining arguments.
      /// Calling Inner again on each Invoke lets a partly applied stage be reused with different
      /// later values.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(int arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> next = this.Inner.Invoke(arg20);
        // The forwarder stands in as the three-int stage, so after ValueFormatWrapper02 and this
        // wrapper have each taken one int, three more Invoke calls are needed to reach the string.
        return new IntCurriedForwarder(next);
      }
    }
    
    /// <summary>
    /// Entry point of the 02→01 chain, holding a function that still needs all five ints and taking
    /// the first of them.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper02 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>
    {
      /// <summary>
      /// The five-int function this chain starts from; it stays hidden from debugger variable
      /// views.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> Inner;
      
      /// <summary>
      /// No argument check is made; a null inner surfaces only as a NullReferenceException inside
      /// Invoke.
      /// </summary>
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper02(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> inner)
      {
        // Stored as given, so one underlying function can back several entry wrappers.
        this.Inner = inner;
      }
      
      /// <summary>
      /// Applies the first int and returns a fresh ValueFormatWrapper01. This wrapper is never
      /// mutated, so calling Invoke(1) and then Invoke(2) yields two independent four-int stages.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> next = this.Inner.Invoke(arg10);
        // Passing the stage on to ValueFormatWrapper01 is what routes the last three ints through
        // IntCurriedForwarder rather than through wrapper 06.
        return new ValueFormatWrapper01(next);
      }
    }
    
    /// <summary>
    /// Last link of the 07 chain. It takes the fifth int and returns the string directly, so it
    /// ends the currying.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper03 : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      /// <summary>
      /// A function that needs only one more int; applying it yields the final string.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper03(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        // As in the other wrappers, no null check is made here.
        this.Inner = inner;
      }
      
      public override string Invoke(int arg50)
      {
        // Forwards straight to the inner function without adding any formatting of its own, so the
        // resulting text depends entirely on the function that entered at ValueFormatWrapper07.
        return this.Inner.Invoke(arg50);
      }
    }
    
    /// <summary>
    /// Fourth link of the 07 chain. It applies one int and leaves a one-int stage for
    /// ValueFormatWrapper03.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper04 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper04(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      
      /// <summary>
      /// The result is a new wrapper around the inner function's output; this instance keeps its
      /// own Inner unchanged, so it can be applied again with another fourth int.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg40)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.Inner.Invoke(arg40);
        // Wrapping in ValueFormatWrapper03 keeps the final application inside this chain's types
        // instead of calling the raw F# closure.
        return new ValueFormatWrapper03(next);
      }
    }
    
    /// <summary>
    /// Third link of the 07 chain. It takes the third int and leaves a two-int stage.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper05 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper05(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }
      
      /// <summary>
      /// Each call runs Inner.Invoke afresh; no result is cached, so any side effects of the inner
      /// function repeat on every call.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int arg30)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = this.Inner.Invoke(arg30);
        // Hands the two-int remainder to ValueFormatWrapper04.
        return new ValueFormatWrapper04(next);
      }
    }
    
    /// <summary>
    /// Has the same type as ValueFormatWrapper01 but continues into ValueFormatWrapper05 rather
    /// than into IntCurriedForwarder, so which of the two receives a partly applied function
    /// decides the rest of the path.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper06 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper06(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner)
      {
        this.Inner = inner;
      }
      
      /// <summary>
      /// Applies the second int of five and passes the three-int remainder down the 07 chain.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(int arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> next = this.Inner.Invoke(arg20);
        return new ValueFormatWrapper05(next);
      }
    }
    
    /// <summary>
    /// Entry point of the 07 chain. Trace for a function f: Invoke(1) gives W06(f 1), then
    /// Invoke(2) gives W05(f 1 2), Invoke(3) gives W04(f 1 2 3), Invoke(4) gives W03(f 1 2 3 4),
    /// and Invoke(5) returns f 1 2 3 4 5 as the string.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper07 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>
    {
      /// <summary>
      /// The five-int function the chain starts from; each wrapper below it holds a successively
      /// more applied form.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper07(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> inner)
      {
        this.Inner = inner;
      }
      
      /// <summary>
      /// Applies the first int and starts a new chain instance, leaving this entry wrapper reusable
      /// for other first values.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> next = this.Inner.Invoke(arg10);
        // Five Invoke calls are always needed before a string appears; stopping earlier leaves an
        // unfinished wrapper, not a value.
        return new ValueFormatWrapper06(next);
      }
    }
    
    /// <summary>
    /// Last link of the 12 chain, built the same way as ValueFormatWrapper03. It turns the fifth
    /// int into the string.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper08 : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper08(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(int arg50)
      {
        // Returns whatever string the inner function produces, including null if that function
        // yields null; nothing is checked here.
        return this.Inner.Invoke(arg50);
      }
    }
    
    /// <summary>
    /// Fourth link of the 12 chain, which hands its remaining one-int stage to
    /// ValueFormatWrapper08.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper09 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper09(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg40)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.Inner.Invoke(arg40);
        // Only the link types differ from the 07 chain; the order in which the ints are applied is
        // the same.
        return new ValueFormatWrapper08(next);
      }
    }
    
    /// <summary>
    /// Third link of the 12 chain, which takes the third int.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper10 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper10(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int arg30)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = this.Inner.Invoke(arg30);
        // Passes the two-int remainder to ValueFormatWrapper09.
        return new ValueFormatWrapper09(next);
      }
    }
    
    /// <summary>
    /// Second link of the 12 chain, with the same type as ValueFormatWrapper06 and 16 but
    /// continuing only into ValueFormatWrapper10.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper11 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper11(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner)
      {
        this.Inner = inner;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(int arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> next = this.Inner.Invoke(arg20);
        // Hands the three-int remainder to ValueFormatWrapper10.
        return new ValueFormatWrapper10(next);
      }
    }
    
    /// <summary>
    /// Entry point of the 12 chain. It mirrors ValueFormatWrapper07 step for step but keeps its own
    /// set of link types.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper12 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper12(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> inner)
      {
        this.Inner = inner;
      }
      
      /// <summary>
      /// Applies the first int; four more Invoke calls through wrappers 11, 10, 09 and 08 produce
      /// the string.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> next = this.Inner.Invoke(arg10);
        return new ValueFormatWrapper11(next);
      }
    }
    
    /// <summary>
    /// Last link of the 17 chain. It applies the fifth int and returns the string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper13 : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper13(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      
      public override string Invoke(int arg50)
      {
        // A plain pass-through. Any exception the inner function throws reaches the caller of the
        // fifth Invoke.
        return this.Inner.Invoke(arg50);
      }
    }
    
    /// <summary>
    /// Fourth link of the 17 chain, which hands its one-int stage to ValueFormatWrapper13.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper14 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper14(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg40)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.Inner.Invoke(arg40);
        // A new ValueFormatWrapper13 is created on every call, so the stages produced by separate
        // calls never share state.
        return new ValueFormatWrapper13(next);
      }
    }
    
    /// <summary>
    /// Third link of the 17 chain.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper15 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper15(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int arg30)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = this.Inner.Invoke(arg30);
        // Hands the two-int remainder to ValueFormatWrapper14.
        return new ValueFormatWrapper14(next);
      }
    }
    
    /// <summary>
    /// Second link of the 17 chain, which continues into ValueFormatWrapper15.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper16 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper16(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner)
      {
        this.Inner = inner;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(int arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> next = this.Inner.Invoke(arg20);
        // Hands the three-int remainder to ValueFormatWrapper15.
        return new ValueFormatWrapper15(next);
      }
    }
    
    /// <summary>
    /// Entry point of the 17 chain, with the same shape as ValueFormatWrapper07 and 12.
    /// </summary>
    [Serializable]
    internal sealed class ValueFormatWrapper17 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> Inner;
      
      [DebuggerNonUserCodeAttribute]
      internal ValueFormatWrapper17(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> inner)
      {
        this.Inner = inner;
      }
      
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> next = this.Inner.Invoke(arg10);
        // Applies the first of the five ints and passes the four-int stage to
        // ValueFormatWrapper16.
        return new ValueFormatWrapper16(next);
      }
    }
  }
}

namespace AlarmExport
{
  /// <summary>
  /// Works on ScadaEngineeringReportInput fields from outside the type: one hash over eleven fields
  /// and two equality checks that short-circuit on the first field that differs.
  /// </summary>
  static class ScadaReportInputComparer
  {
    /// <summary>
    /// Folds eleven field hashes into one int in a fixed order, so swapping two steps gives a
    /// different result for the same input. The hash of every field comes from the supplied
    /// comparer.
    /// </summary>
    internal static int ComputeInputHash(global::System.Collections.IEqualityComparer comp, global::Melronor.Export.HmiScada.ScadaEngineeringReportInput @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // Starts from zero. At the first step both shifts of zero are zero, so num becomes the
      // constant plus the optionsObject hash; from the second step on, the previous value feeds in
      // through the shifts.
      int num = 0;
      // JsonObject has no GetHashCode(IEqualityComparer) method, so its hash goes through the F#
      // generic helper with the same comparer.
      num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Text.Json.Nodes.JsonObject>(comp, @this.optionsObject) + ((num << 6) + (num >> 2)));
      // Each step adds the field hash to num shifted left 6 plus num shifted right 2, then adds
      // the constant. Since num is an int, the right shift is arithmetic and keeps a negative
      // value negative.
      num = -1640531527 + (@this.vendorTagSets.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.nodeSetSummaryData.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.receiptData.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      // The alarm list's structural hash takes in its elements through the comparer, so two lists
      // with equal entries in the same order give the same value.
      num = -1640531527 + (@this.alarmEntries.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.workSymbolSet.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.kpiProjection.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      // The option can hold None, which is represented as null, so it goes through the generic
      // helper instead of a method call on the field.
      num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.HmiInterfacePlan>>(comp, @this.hmiPlanOption) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.hmiPackageData.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.hierarchyNames.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      // Last field mixed in; exportSnapshot moves the final value like any other field.
      num = -1640531527 + (@this.exportSnapshot.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      // The value is returned as mixed, with no final scrambling or masking.
      return num;
    }
    
    /// <summary>
    /// This comparison is driven by a caller-supplied comparer and compares kpiProjection,
    /// workSymbolSet, alarmEntries, receiptData, nodeSetSummaryData, vendorTagSets and optionsObject in that
    /// order. It stops at the first field that differs, so placing the cheapest or most often
    /// different fields first saves work.
    /// </summary>
    internal static bool EqualsWithComparer(global::Melronor.Export.HmiScada.ScadaEngineeringReportInput @this, global::Melronor.Export.HmiScada.ScadaEngineeringReportInput obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // The projections are read into locals first, so each level of nesting only deals with one
      // pair of fields. Because obj's fields are read directly, obj must be non-null.
      global::Melronor.Export.HmiScada.ScadaKpiProjection thisKpi = @this.kpiProjection;
      global::Melronor.Export.HmiScada.ScadaKpiProjection otherKpi = obj.kpiProjection;
      bool flag;
      // A false result here skips every other field, and the method returns false without reading
      // them.
      if (thisKpi.Equals(otherKpi, comp))
      {
        global::Melronor.Export.HmiScada.OpcUaWorkSymbols thisSymbols = @this.workSymbolSet;
        global::Melronor.Export.HmiScada.OpcUaWorkSymbols otherSymbols = obj.workSymbolSet;
        if (thisSymbols.Equals(otherSymbols, comp))
        {
          global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.HmiScada.AlarmEntry> thisAlarms = @this.alarmEntries;
          global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.HmiScada.AlarmEntry> otherAlarms = obj.alarmEntries;
          // The cast to object selects the list's comparer-taking structural Equals, which
          // compares length and each element in order.
          if (thisAlarms.Equals((object) otherAlarms, comp))
          {
            global::Melronor.Export.HmiScada.ArcI3Receipt thisReceipt = @this.receiptData;
            global::Melronor.Export.HmiScada.ArcI3Receipt otherReceipt = obj.receiptData;
            // Records are compared through their own comparer-taking Equals, so any comparer rules
            // apply inside nested fields as well.
            if (thisReceipt.Equals(otherReceipt, comp))
            {
              global::Melronor.Export.HmiScada.OpcUaNodeSetSummary thisNodeSet = @this.nodeSetSummaryData;
              global::Melronor.Export.HmiScada.OpcUaNodeSetSummary otherNodeSet = obj.nodeSetSummaryData;
              if (thisNodeSet.Equals(otherNodeSet, comp))
              {
                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.HmiScada.VendorHmiTagSet> thisTagSets = @this.vendorTagSets;
                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.HmiScada.VendorHmiTagSet> otherTagSets = obj.vendorTagSets;
                // vendorTagSets is a list of tag sets and is compared element by element with the same
                // comparer, just like alarmEntries.
                if (thisTagSets.Equals((object) otherTagSets, comp))
                {
                  // Reached only when all six earlier fields match, so the options object alone
                  // decides the result at this point.
                  flag = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Text.Json.Nodes.JsonObject>(comp, @this.optionsObject, obj.optionsObject);
                }
                else
                {
                  // Every failing level sets flag to false, and the single return below hands back
                  // whichever branch ran.
                  flag = false;
                }
              }
              else
              {
                flag = false;
              }
            }
            else
            {
              flag = false;
            }
          }
          else
          {
            flag = false;
          }
        }
        else
        {
          flag = false;
        }
      }
      else
      {
        // A mismatch in kpiProjection lands here, and no other field is looked at.
        flag = false;
      }
      // True only when all seven compared fields matched under the given comparer.
      return flag;
    }
    
    /// <summary>
    /// This comparison uses no comparer and applies the F# equivalence-relation rules. Under those
    /// rules a floating-point NaN equals itself, so an input holding NaN still equals itself here.
    /// The check begins with hierarchyNames, hmiPackageData and hmiPlanOption, which the comparer-based
    /// overload does not compare, and then follows the same field order as that overload.
    /// </summary>
    internal static bool EqualsStructural(global::Melronor.Export.HmiScada.ScadaEngineeringReportInput @this, global::Melronor.Export.HmiScada.ScadaEngineeringReportInput obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // Obj is dereferenced field by field just as in the comparer overload, so it must be
      // non-null.
      bool flag;
      // hierarchyNames is compared with its own Equals and no comparer, so any difference here
      // ends the check before the heavier fields.
      if (@this.hierarchyNames.Equals(obj.hierarchyNames))
      {
        if (@this.hmiPackageData.Equals(obj.hmiPackageData))
        {
          // The generic ER helper treats two None values, both null, as equal and compares Some
          // contents structurally.
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<global::Melronor.Ir.HmiInterfacePlan>>(@this.hmiPlanOption, obj.hmiPlanOption))
          {
            if (@this.kpiProjection.Equals(obj.kpiProjection))
            {
              if (@this.workSymbolSet.Equals(obj.workSymbolSet))
              {
                // The lists go through the ER helper instead of their Equals method, so element
                // comparison also follows equivalence-relation rules.
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<global::Melronor.Export.HmiScada.AlarmEntry>>(@this.alarmEntries, obj.alarmEntries))
                {
                  if (@this.receiptData.Equals(obj.receiptData))
                  {
                    if (@this.nodeSetSummaryData.Equals(obj.nodeSetSummaryData))
                    {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<global::Melronor.Export.HmiScada.VendorHmiTagSet>>(@this.vendorTagSets, obj.vendorTagSets))
                      {
                        // Only the last field decides the result once all nine before it match.
                        flag = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(@this.optionsObject, obj.optionsObject);
                      }
                      else
                      {
                        flag = false;
                      }
                    }
                    else
                    {
                      flag = false;
                    }
                  }
                  else
                  {
                    flag = false;
                  }
                }
                else
                {
                  flag = false;
                }
              }
              else
              {
                flag = false;
              }
            }
            else
            {
              flag = false;
            }
          }
          else
          {
            flag = false;
          }
        }
        else
        {
          flag = false;
        }
      }
      else
      {
        flag = false;
      }
      // True only when all ten compared fields are equal under F# equivalence-relation rules.
      return flag;
    }
  }
}
