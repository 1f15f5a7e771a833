/*
 * Defines the F# function objects that DsRealControlRuntime hands to F# list and option code:
 * curried adapters, engine slot readers, output pairing functions and phase/token predicates. The
 * adapters take one argument per Invoke and return the next stage, so a three-argument string
 * function is applied as f.Invoke(a).Invoke(b).Invoke(c). The slot readers forward an int slot to
 * an RtHilsEngine on every call, with nothing cached. WriteOutputPair and ReadOutputPair share a
 * session's lastCommandedOutputs, one storing the safe value for an output and the other reading
 * it back. MutexConflictCheck uses RunningOrFinishedPredicate on a work's mutex peers and
 * MutexGroupCountCheck, which filters with OtherRunningPredicate, on its zone groups; all of these
 * hold references to the same phaseByWid and EffTokByWid dictionaries, so they see whatever those
 * hold when invoked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Numerics;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static Melronor.Runtime.XgtFieldbus;
using Melronor.Codegen;
using Melronor.Rt;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class DsRealControlRuntime
  {
    /// <summary>
    /// First stage of a three-string curried function: each Invoke applies one string to Inner and
    /// wraps what comes back in StringPairFunc, so the caller supplies the remaining two strings
    /// one at a time.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      /// <summary>
      /// The wrapped three-string function; the attribute only hides it from debugger variable
      /// views and has no effect at run time.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
      /// <summary>
      /// The debugger steps over this constructor; it only stores the function and does not call
      /// it.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CurriedStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
        this.Inner = inner;
      }
      /// <summary>
      /// Inner is invoked here with the first string right away, so anything Inner computes from
      /// that argument happens now rather than when the last string arrives.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo2 = this.Inner.Invoke(arg10);
        return new global::Melronor.Runtime.DsRealControlRuntime.StringPairFunc(clo2);
      }
    }

    /// <summary>
    /// Exposes the engine's ReadBoolSlot as an int-to-bool function so slot reads can be passed to
    /// F# list functions; each Invoke reads the engine again.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolSlotReader : global::Microsoft.FSharp.Core.FSharpFunc<int, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Rt.RtHils.RtHilsEngine objectArg;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolSlotReader(global::Melronor.Rt.RtHils.RtHilsEngine objectArg) {
        this.objectArg = objectArg;
      }
      /// <summary>
      /// The result is whatever the engine holds for the slot at the moment of the call, so two
      /// calls between engine updates can differ.
      /// </summary>
      public override bool Invoke(int slot) {
        return this.objectArg.ReadBoolSlot(slot);
      }
    }

    /// <summary>
    /// Exposes the engine's ReadIntSlot as an int-to-int function, reading the engine anew on each
    /// call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntSlotReader : global::Microsoft.FSharp.Core.FSharpFunc<int, int>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Rt.RtHils.RtHilsEngine objectArg;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntSlotReader(global::Melronor.Rt.RtHils.RtHilsEngine objectArg) {
        this.objectArg = objectArg;
      }
      /// <summary>
      /// The slot number is passed through unchanged; any range check is left to ReadIntSlot.
      /// </summary>
      public override int Invoke(int slot) {
        return this.objectArg.ReadIntSlot(slot);
      }
    }

    /// <summary>
    /// Final stage of a string, int, bool curried chain: it passes the bool to Inner and returns
    /// Inner's string as is.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolToStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<bool, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<bool, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolToStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<bool, string> inner) {
        this.Inner = inner;
      }
      /// <summary>
      /// By this point the string and int arguments have already been applied to earlier stages, so
      /// only the bool remains.
      /// </summary>
      public override string Invoke(bool arg30) {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the string, int, bool chain: applies the int and returns a
    /// BoolToStringAdapter that waits for the bool.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToBoolStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToBoolStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, string>> inner) {
        this.Inner = inner;
      }
      /// <summary>
      /// Inner runs with the int now; the wrapper returned only holds the partly applied result.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<bool, string> Invoke(int arg20) {
        global::Microsoft.FSharp.Core.FSharpFunc<bool, string> clo3 = this.Inner.Invoke(arg20);
        return new global::Melronor.Runtime.DsRealControlRuntime.BoolToStringAdapter(clo3);
      }
    }

    /// <summary>
    /// Entry stage of a string, int, bool to string chain. For example, Invoke("x") returns an
    /// IntToBoolStringAdapter, its Invoke(3) returns a BoolToStringAdapter, and that one's
    /// Invoke(true) returns the string Inner gives for "x", 3 and true.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FormatJogDeniedMessage : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FormatJogDeniedMessage(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, string>>> inner) {
        this.Inner = inner;
      }
      /// <summary>
      /// Only the string argument is applied here; the int and bool come later through the returned
      /// wrapper.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, string>> Invoke(string arg10) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<bool, string>> clo2 = this.Inner.Invoke(arg10);
        return new global::Melronor.Runtime.DsRealControlRuntime.IntToBoolStringAdapter(clo2);
      }
    }

    /// <summary>
    /// Same behavior as IntSlotReader: reads an int slot from the engine on each call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntSlotGetter : global::Microsoft.FSharp.Core.FSharpFunc<int, int>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Rt.RtHils.RtHilsEngine objectArg;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntSlotGetter(global::Melronor.Rt.RtHils.RtHilsEngine objectArg) {
        this.objectArg = objectArg;
      }
      /// <summary>
      /// No caching: each call goes back to the engine for the slot.
      /// </summary>
      public override int Invoke(int slot) {
        return this.objectArg.ReadIntSlot(slot);
      }
    }

    /// <summary>
    /// Last stage of a long, string to string chain; forwards the string to Inner and returns its
    /// result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPassThrough : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPassThrough(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// First stage of a long, string to string chain: applies the long to Inner and wraps the rest
    /// in StringPassThrough.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LongStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LongStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      /// <summary>
      /// For Invoke(7L).Invoke("s"), Inner receives 7 here and "s" in the StringPassThrough stage.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(long arg10) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.Inner.Invoke(arg10);
        return new global::Melronor.Runtime.DsRealControlRuntime.StringPassThrough(clo2);
      }
    }

    /// <summary>
    /// Last stage of the LongStringForwarder chain; passes the string straight to Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies a long to a two-stage string function and returns a StringForwarder for the string
    /// argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LongStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LongStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(long arg10) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.Inner.Invoke(arg10);
        return new global::Melronor.Runtime.DsRealControlRuntime.StringForwarder(clo2);
      }
    }

    /// <summary>
    /// Two-argument function mapping an output's index and binding to its address and the value
    /// last commanded at that index; it only reads, so lastCommandedOutputs stays as it is.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReadOutputPair : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Melronor.Runtime.DsRealControlRuntime.BoundHardwareOutput, global::System.Tuple<global::Melronor.Runtime.XgtFieldbus.XgtResolvedAddress, global::Melronor.Runtime.XgtFieldbus.XgtScalarValue>>
    {
      /// <summary>
      /// Session whose lastCommandedOutputs is read; it must be set before Invoke or the access
      /// throws.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Runtime.DsRealControlRuntime.RealControlSession @this;
      /// <summary>
      /// i must be a valid index into lastCommandedOutputs and line up with the output passed in,
      /// since the value is taken by position while the address comes from outp.
      /// </summary>
      public override global::System.Tuple<global::Melronor.Runtime.XgtFieldbus.XgtResolvedAddress, global::Melronor.Runtime.XgtFieldbus.XgtScalarValue> Invoke(int i, global::Melronor.Runtime.DsRealControlRuntime.BoundHardwareOutput outp) {
        return new global::System.Tuple<global::Melronor.Runtime.XgtFieldbus.XgtResolvedAddress, global::Melronor.Runtime.XgtFieldbus.XgtScalarValue>(outp.AddressStore, this.@this.lastCommandedOutputs[i]);
      }
    }

    /// <summary>
    /// Last stage of the LongStringRelay chain; the string goes to Inner unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringRelay : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringRelay(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies a long first and returns a StringRelay that takes the string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LongStringRelay : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LongStringRelay(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(long arg10) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.Inner.Invoke(arg10);
        return new global::Melronor.Runtime.DsRealControlRuntime.StringRelay(clo2);
      }
    }

    /// <summary>
    /// Last stage of a three-long curried chain; the third long goes to Inner and its string is
    /// returned.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LongToStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<long, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<long, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LongToStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<long, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(long arg30) {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the three-long chain: applies the second long and returns a
    /// LongToStringAdapter for the third.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LongLongStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LongLongStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<long, string> Invoke(long arg20) {
        global::Microsoft.FSharp.Core.FSharpFunc<long, string> clo3 = this.Inner.Invoke(arg20);
        return new global::Melronor.Runtime.DsRealControlRuntime.LongToStringAdapter(clo3);
      }
    }

    /// <summary>
    /// Entry stage of a long, long, long to string chain. For example,
    /// Invoke(1).Invoke(2).Invoke(3) reaches Inner's final function with 1, 2 and 3 in that order,
    /// one per stage.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LongCurriedStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LongCurriedStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> Invoke(long arg10) {
        global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> clo2 = this.Inner.Invoke(arg10);
        return new global::Melronor.Runtime.DsRealControlRuntime.LongLongStringAdapter(clo2);
      }
    }

    /// <summary>
    /// Two-argument function that makes an output's safe value its commanded value: it records
    /// SafeScalarStore at index i and returns the address with that same value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WriteOutputPair : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Melronor.Runtime.DsRealControlRuntime.BoundHardwareOutput, global::System.Tuple<global::Melronor.Runtime.XgtFieldbus.XgtResolvedAddress, global::Melronor.Runtime.XgtFieldbus.XgtScalarValue>>
    {
      /// <summary>
      /// Session whose lastCommandedOutputs is updated; this Invoke changes session state, unlike
      /// ReadOutputPair.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Runtime.DsRealControlRuntime.RealControlSession @this;
      public override global::System.Tuple<global::Melronor.Runtime.XgtFieldbus.XgtResolvedAddress, global::Melronor.Runtime.XgtFieldbus.XgtScalarValue> Invoke(int i, global::Melronor.Runtime.DsRealControlRuntime.BoundHardwareOutput outp) {
        // The store comes before the return, so a later ReadOutputPair with the same index sees
        // the safe value.
        this.@this.lastCommandedOutputs[i] = outp.SafeScalarStore;
        return new global::System.Tuple<global::Melronor.Runtime.XgtFieldbus.XgtResolvedAddress, global::Melronor.Runtime.XgtFieldbus.XgtScalarValue>(outp.AddressStore, outp.SafeScalarStore);
      }
    }

    /// <summary>
    /// Last stage of the LongStringEcho chain; forwards the string to Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringEcho : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringEcho(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies a long to Inner and returns a StringEcho that takes the remaining string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LongStringEcho : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal LongStringEcho(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(long arg10) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = this.Inner.Invoke(arg10);
        return new global::Melronor.Runtime.DsRealControlRuntime.StringEcho(clo2);
      }
    }

    /// <summary>
    /// Same behavior as IntSlotReader: one engine read per call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntSlotLookup : global::Microsoft.FSharp.Core.FSharpFunc<int, int>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Rt.RtHils.RtHilsEngine objectArg;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntSlotLookup(global::Melronor.Rt.RtHils.RtHilsEngine objectArg) {
        this.objectArg = objectArg;
      }
      public override int Invoke(int slot) {
        return this.objectArg.ReadIntSlot(slot);
      }
    }

    /// <summary>
    /// Same behavior as IntSlotReader: each call returns the engine's current int slot value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntSlotValueReader : global::Microsoft.FSharp.Core.FSharpFunc<int, int>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Rt.RtHils.RtHilsEngine objectArg;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntSlotValueReader(global::Melronor.Rt.RtHils.RtHilsEngine objectArg) {
        this.objectArg = objectArg;
      }
      public override int Invoke(int slot) {
        return this.objectArg.ReadIntSlot(slot);
      }
    }

    /// <summary>
    /// Same behavior as BoolSlotReader: each call reads the bool slot from the engine.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolSlotValueReader : global::Microsoft.FSharp.Core.FSharpFunc<int, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Rt.RtHils.RtHilsEngine objectArg;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolSlotValueReader(global::Melronor.Rt.RtHils.RtHilsEngine objectArg) {
        this.objectArg = objectArg;
      }
      public override bool Invoke(int slot) {
        return this.objectArg.ReadBoolSlot(slot);
      }
    }

    /// <summary>
    /// Same behavior as BoolSlotReader; nothing is stored between calls.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolSlotGetter : global::Microsoft.FSharp.Core.FSharpFunc<int, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Rt.RtHils.RtHilsEngine objectArg;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoolSlotGetter(global::Melronor.Rt.RtHils.RtHilsEngine objectArg) {
        this.objectArg = objectArg;
      }
      public override bool Invoke(int slot) {
        return this.objectArg.ReadBoolSlot(slot);
      }
    }

    /// <summary>
    /// Finds the effective token of a work that calls the passive system passiveSysName. It returns
    /// Some token only when the work is not a passive system itself, ListContainsPassiveName
    /// accepts its called-systems list, the token is above zero, and the phase is "Going" or
    /// "Finish". For example, token 4 with phase "Finish" gives Some 4, while token 4 with phase
    /// "Ready", or token 0 in any phase, gives None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ActiveWidTokenFinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, global::Microsoft.FSharp.Core.FSharpOption<int>>
    {
      /// <summary>
      /// Phase name per work id; it is held by reference, so changes made to the dictionary after
      /// construction are seen by later calls.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, string> phaseByWid;
      /// <summary>
      /// Effective token count per work id, shared by reference in the same way as phaseByWid.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, int> EffTokByWid;
      public string passiveSysName;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ActiveWidTokenFinder(Dictionary<string, string> phaseByWid, Dictionary<string, int> effTokByWid, string passiveSysName) {
        this.phaseByWid = phaseByWid;
        this.EffTokByWid = effTokByWid;
        this.passiveSysName = passiveSysName;
      }
      public override global::Microsoft.FSharp.Core.FSharpOption<int> Invoke(global::Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots cw) {
        // A work that is itself a passive system is never reported, whatever its token or phase.
        if (!cw.IsPassiveSystemStore) {
          global::Microsoft.FSharp.Collections.FSharpList<string> calledSystems = cw.CalledPassiveSystemsStore;
          if (global::Melronor.Runtime.DsRealControlRuntime.ListContainsPassiveName<string>(this.passiveSysName, this.passiveSysName, calledSystems)) {
            // The token is checked before the phase, so a work with no token never reaches the
            // phase lookups.
            int eff = global::Melronor.Runtime.DsRealControlRuntime.GetEffectiveTokenOrZero(this.EffTokByWid, cw.WorkIdStore);
            if (eff > 0) {
              bool match;
              // string.Equals is ordinal and case-sensitive, so only the exact text "Going" or
              // "Finish" counts.
              if (string.Equals(global::Melronor.Runtime.DsRealControlRuntime.GetPhaseOrReady(this.phaseByWid, cw.WorkIdStore), "Going")) {
                match = true;
              } else {
                match = string.Equals(global::Melronor.Runtime.DsRealControlRuntime.GetPhaseOrReady(this.phaseByWid, cw.WorkIdStore), "Finish");
              }
              if (match) {
                return FSharpOption<int>.Some(eff);
              }
            }
          }
        }
        // null is how F# represents None for an option, so callers see no match.
        return null;
      }
    }

    /// <summary>
    /// Pairs each work that holds an effective token above zero with the session's defaultProdKind;
    /// the phase is not consulted, so a "Ready" work with a token is still selected.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TokenProdKindSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Runtime.DsRealControlRuntime.RealControlSession @this;
      public Dictionary<string, int> EffTokByWid;
      public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<int, string>> Invoke(global::Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots w) {
        int eff = global::Melronor.Runtime.DsRealControlRuntime.GetEffectiveTokenOrZero(this.EffTokByWid, w.WorkIdStore);
        if (eff > 0) {
          // defaultProdKind is read from the session on every call, so a change to it affects
          // later results.
          return FSharpOption<global::System.Tuple<int, string>>.Some(new global::System.Tuple<int, string>(eff, this.@this.defaultProdKind));
        }
        return null;
      }
    }

    /// <summary>
    /// True for any work id whose phase is anything other than exactly "Finish", including "Going"
    /// and "Ready".
    /// </summary>
    [global::System.Serializable]
    internal sealed class NotFinishedPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public Dictionary<string, string> phaseByWid;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NotFinishedPredicate(Dictionary<string, string> phaseByWid) {
        this.phaseByWid = phaseByWid;
      }
      public override bool Invoke(string pid) {
        return !string.Equals(global::Melronor.Runtime.DsRealControlRuntime.GetPhaseOrReady(this.phaseByWid, pid), "Finish");
      }
    }

    /// <summary>
    /// True for any work id whose phase is anything other than exactly "Ready".
    /// </summary>
    [global::System.Serializable]
    internal sealed class NotReadyPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public Dictionary<string, string> phaseByWid;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NotReadyPredicate(Dictionary<string, string> phaseByWid) {
        this.phaseByWid = phaseByWid;
      }
      public override bool Invoke(string tid) {
        return !string.Equals(global::Melronor.Runtime.DsRealControlRuntime.GetPhaseOrReady(this.phaseByWid, tid), "Ready");
      }
    }

    /// <summary>
    /// Decides whether a mutex peer blocks: "Going" always blocks, "Finish" blocks only while the
    /// peer still holds an effective token above zero, and every other phase does not. For example,
    /// a peer in "Finish" with token 1 blocks, and the same peer with token 0 does not.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunningOrFinishedPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public Dictionary<string, string> phaseByWid;
      public Dictionary<string, int> EffTokByWid;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RunningOrFinishedPredicate(Dictionary<string, string> phaseByWid, Dictionary<string, int> effTokByWid) {
        this.phaseByWid = phaseByWid;
        this.EffTokByWid = effTokByWid;
      }
      public override bool Invoke(string mp) {
        // The phase is looked up once and reused for both comparisons.
        string mphase = global::Melronor.Runtime.DsRealControlRuntime.GetPhaseOrReady(this.phaseByWid, mp);
        if (string.Equals(mphase, "Going")) {
          return true;
        } else if (string.Equals(mphase, "Finish")) {
          return global::Melronor.Runtime.DsRealControlRuntime.GetEffectiveTokenOrZero(this.EffTokByWid, mp) > 0;
        } else {
          return false;
        }
        
      }
    }

    /// <summary>
    /// Counts as occupying a zone slot any member other than Tid that is "Going" or holds a token
    /// above zero in any phase. For example, member "B" in "Ready" with token 2 counts, while Tid
    /// itself never does.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OtherRunningPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public Dictionary<string, string> phaseByWid;
      public Dictionary<string, int> EffTokByWid;
      public string Tid;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal OtherRunningPredicate(Dictionary<string, string> phaseByWid, Dictionary<string, int> effTokByWid, string tid) {
        this.phaseByWid = phaseByWid;
        this.EffTokByWid = effTokByWid;
        this.Tid = tid;
      }
      public override bool Invoke(string m) {
        // Excluding Tid keeps the work being checked from counting against its own zone capacity.
        if (!string.Equals(m, this.Tid)) {
          if (string.Equals(global::Melronor.Runtime.DsRealControlRuntime.GetPhaseOrReady(this.phaseByWid, m), "Going")) {
            return true;
          } else {
            // Unlike RunningOrFinishedPredicate, the token alone is enough here, whatever the
            // phase.
            return global::Melronor.Runtime.DsRealControlRuntime.GetEffectiveTokenOrZero(this.EffTokByWid, m) > 0;
          }
          
        } else {
          return false;
        }
        
      }
    }

    /// <summary>
    /// Checks one zone group given as (capacity, members): true when the members other than Tid
    /// that are running or holding a token number at least the capacity. For example, capacity 2
    /// with members [Tid, A, B], where A is "Going" and B has token 1, gives 2 &gt;= 2 and so true.
    /// A capacity of 0 or below is always full, even for an empty group.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MutexGroupCountCheck : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, global::Microsoft.FSharp.Collections.FSharpList<string>>, bool>
    {
      public Dictionary<string, string> phaseByWid;
      public Dictionary<string, int> EffTokByWid;
      public string Tid;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MutexGroupCountCheck(Dictionary<string, string> phaseByWid, Dictionary<string, int> effTokByWid, string tid) {
        this.phaseByWid = phaseByWid;
        this.EffTokByWid = effTokByWid;
        this.Tid = tid;
      }
      public override bool Invoke(global::System.Tuple<int, global::Microsoft.FSharp.Collections.FSharpList<string>> tupledArg) {
        int cap = tupledArg.Item1;
        global::Microsoft.FSharp.Collections.FSharpList<string> g = tupledArg.Item2;
        // Filter builds a new list only so its Length can be taken, and a fresh
        // OtherRunningPredicate is made on every call.
        return global::Microsoft.FSharp.Collections.ListModule.Filter<string>(new global::Melronor.Runtime.DsRealControlRuntime.OtherRunningPredicate(this.phaseByWid, this.EffTokByWid, this.Tid), g).Length >= cap;
      }
    }

    /// <summary>
    /// Tells whether work tid is blocked: true when any direct mutex peer is running or finished
    /// with a token, or when any of its zone mutex groups is at capacity. With no peers and no zone
    /// groups, both Exists calls return false and the work is not blocked.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MutexConflictCheck : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Runtime.DsRealControlRuntime.RealControlSession @this;
      public Dictionary<string, string> phaseByWid;
      public Dictionary<string, int> EffTokByWid;
      public override bool Invoke(string tid) {
        // prodTopo.MutexPeers gives the works that exclude tid one-to-one; each is tested with
        // RunningOrFinishedPredicate.
        bool mutexPeer = global::Microsoft.FSharp.Collections.ListModule.Exists<string>(new global::Melronor.Runtime.DsRealControlRuntime.RunningOrFinishedPredicate(this.phaseByWid, this.EffTokByWid), this.@this.prodTopo.MutexPeers(tid));
        // Computed even when mutexPeer is already true, so ZoneMutexGroups and its scan run on
        // every call.
        bool zoneFull = global::Microsoft.FSharp.Collections.ListModule.Exists<global::System.Tuple<int, global::Microsoft.FSharp.Collections.FSharpList<string>>>(new global::Melronor.Runtime.DsRealControlRuntime.MutexGroupCountCheck(this.phaseByWid, this.EffTokByWid, tid), this.@this.prodTopo.ZoneMutexGroups(tid));
        if (mutexPeer) {
          return true;
        } else {
          return zoneFull;
        }
        
      }
    }
  }
}
