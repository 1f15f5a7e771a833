/*
 * Builds a chain of one-argument function objects that feed a pin list, a name, a signal list and
 * two integers, one at a time, into a signal factory that shares a node list, a wire list, an id
 * source and a rail value. The Func, Adapter and Wrapper chains have the same shape. The outer
 * builder holds the shared state and calls CreateSignalFactory as soon as it receives the pin
 * list. Each inner layer applies one more argument to the function it holds and wraps the result
 * in the next layer down, until the innermost layer returns a Signal. Separate helpers give a
 * node's Y coordinate unless it is the left rail, compute a node's right edge, and split an
 * int-then-string action into two steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen
{
  public static partial class PlcProgram
  {
    internal sealed partial class SignalFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>
    {
      /// <summary>
      /// Marks the constructor so the debugger steps over it; the layer only stores the function it
      /// is given.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SignalFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> inner)
      {
        // The stored function is the already partially applied factory, so this layer does no work
        // of its own until Invoke is called.
        this.Inner = inner;
      }
      /// <summary>
      /// Innermost step of the Func chain. The second integer goes to the held function and its
      /// Signal is returned as is. Nothing is cached, so calling Invoke twice with the same value
      /// calls the inner function twice.
      /// </summary>
      public override global::Melronor.Codegen.PlcProgram.Signal Invoke(int arg40)
      {
        // Any exception from the inner function passes straight through to the caller.
        return Inner.Invoke(arg40);
      }
    }

    /// <summary>
    /// Serializable applies only to the class itself; whether an instance can actually be
    /// serialized also depends on the function object held in Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedSignalFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>
    {
      /// <summary>
      /// Hidden from debugger variable views, so Inner does not show when this object is inspected.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedSignalFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Takes the first of the two trailing integers. The inner function is applied right away, so
      /// any work it does for this argument happens now, not when the final Signal is requested.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> Invoke(int arg30)
      {
        // `applied` is the function still waiting for the last integer.
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> applied = Inner.Invoke(arg30);
        // Wrapping the partial result in SignalFunc keeps every step of the chain a one-argument
        // function. For example, f.Invoke(3).Invoke(7) reaches the factory as 3 and then 7, in
        // that order.
        return new global::Melronor.Codegen.PlcProgram.SignalFunc(applied);
      }
    }

    /// <summary>
    /// Takes the Signal list and hands back the two-integer tail of the chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SignalListCurryFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>
    {
      /// <summary>
      /// The function that still needs the signal list and then both integers.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SignalListCurryFunc(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the signal list to the held function. An FSharpList is immutable, so later steps
      /// cannot change the list passed in here.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal> arg20)
      {
        // Holds the remaining int-then-int function produced by the factory for this signal list.
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> applied = Inner.Invoke(arg20);
        // The next layer in this chain is CurriedSignalFunc, so the Func chain stays separate from
        // the Adapter and Wrapper chains.
        return new global::Melronor.Codegen.PlcProgram.CurriedSignalFunc(applied);
      }
    }

    /// <summary>
    /// Takes the string argument, which is the second argument of the whole chain after the pin
    /// list.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringSignalListCurryFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>>
    {
      /// <summary>
      /// The factory returned by CreateSignalFactory, with the pin list already applied.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringSignalListCurryFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the string to the factory. Each distinct string gives its own partial function, so
      /// one factory can be reused for several names.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> Invoke(string arg10)
      {
        // Receives the function waiting for the signal list, the first integer and then the
        // second.
        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> applied = Inner.Invoke(arg10);
        // Passes the partial result down to the signal-list layer of the same chain.
        return new global::Melronor.Codegen.PlcProgram.SignalListCurryFunc(applied);
      }
    }

    /// <summary>
    /// Entry point of the Func chain. It holds the shared state that every factory it creates is
    /// built from, and accepts a list of (int, string) pairs as its first argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NetlistBuilderFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>>>
    {
      /// <summary>
      /// Id source taken as a unit-to-int function; it is passed on without being called here, so
      /// ids are drawn only inside the factory.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId;
      /// <summary>
      /// Node list shared by reference with every factory created here. A change made through one
      /// holder is visible to all of them and to the code that built this object.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes;
      /// <summary>
      /// Wire list, shared by reference in the same way as the node list.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires;
      /// <summary>
      /// Stored by value, but read again on each Invoke. Assigning a new value to this public field
      /// changes only the factories created after the assignment.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int rail;
      /// <summary>
      /// Captures references to the two lists and the id source, not copies of them.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NetlistBuilderFunc(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId, global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes, global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires, int rail)
      {
        this.nextId = nextId;
        this.nodes = nodes;
        this.wires = wires;
        this.rail = rail;
      }
      /// <summary>
      /// Receives the list of (int, string) pairs. Each call builds a fresh factory from the
      /// current field values, so two calls with different lists give independent factories over
      /// the same shared lists.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> arg00)
      {
        // CreateSignalFactory runs here, once per pin list. Any setup it does therefore happens
        // before the name, signals or integers are known.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> factory = global::Melronor.Codegen.PlcProgram.CreateSignalFactory(nextId, nodes, wires, rail, arg00);
        // Wraps the factory so that the string argument is next. A full use reads
        // builder.Invoke(pins).Invoke(name).Invoke(signals).Invoke(a).Invoke(b).
        return new global::Melronor.Codegen.PlcProgram.StringSignalListCurryFunc(factory);
      }
    }

    /// <summary>
    /// Innermost layer of the Adapter chain; it returns the Signal produced by the held function
    /// for the last integer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SignalFuncAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SignalFuncAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Calls the held function and returns its result without caching or checking it.
      /// </summary>
      public override global::Melronor.Codegen.PlcProgram.Signal Invoke(int arg40)
      {
        return Inner.Invoke(arg40);
      }
    }

    /// <summary>
    /// Adapter-chain layer that takes the first trailing integer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedSignalFuncAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedSignalFuncAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the first integer now and keeps the result waiting for the second.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> Invoke(int arg30)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> applied = Inner.Invoke(arg30);
        // Wraps the result in SignalFuncAdapter, so the final integer is handled by the Adapter
        // chain's own innermost layer.
        return new global::Melronor.Codegen.PlcProgram.SignalFuncAdapter(applied);
      }
    }

    /// <summary>
    /// Adapter-chain layer that takes the signal list.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SignalListCurryAdapter : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SignalListCurryAdapter(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// The list is applied to the held function once per call; the result is not shared between
      /// calls.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal> arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> applied = Inner.Invoke(arg20);
        // Continues to the integer layers of the Adapter chain.
        return new global::Melronor.Codegen.PlcProgram.CurriedSignalFuncAdapter(applied);
      }
    }

    /// <summary>
    /// Adapter-chain layer that takes the string argument after the pin list.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringSignalListAdapter2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringSignalListAdapter2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the string and returns a function that expects the signal list next.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> applied = Inner.Invoke(arg10);
        // Keeps the call in the Adapter chain by wrapping the result in SignalListCurryAdapter.
        return new global::Melronor.Codegen.PlcProgram.SignalListCurryAdapter(applied);
      }
    }

    /// <summary>
    /// Entry point of the Adapter chain, with the same captured state and the same factory call as
    /// NetlistBuilderFunc. Only the wrapper types it returns differ.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NetlistBuilderAdapter : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>>>
    {
      /// <summary>
      /// Id source passed unchanged to CreateSignalFactory.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId;
      /// <summary>
      /// Shared node list; the same List instance the builder was given.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes;
      /// <summary>
      /// Shared wire list; the same instance is passed to each factory.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires;
      /// <summary>
      /// Rail value read when Invoke runs, not at construction.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int rail;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NetlistBuilderAdapter(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId, global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes, global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires, int rail)
      {
        this.nextId = nextId;
        this.nodes = nodes;
        this.wires = wires;
        this.rail = rail;
      }
      /// <summary>
      /// Builds a new factory for each pin list it receives.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> arg00)
      {
        // The factory is created with the state held at this moment; later changes to the rail
        // field do not reach a factory that already exists.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> factory = global::Melronor.Codegen.PlcProgram.CreateSignalFactory(nextId, nodes, wires, rail, arg00);
        // Hands the factory to the Adapter chain's string layer.
        return new global::Melronor.Codegen.PlcProgram.StringSignalListAdapter2(factory);
      }
    }

    /// <summary>
    /// Innermost layer of the Wrapper chain; it forwards the last integer and returns the Signal.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SignalFuncWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SignalFuncWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> inner)
      {
        this.Inner = inner;
      }
      public override global::Melronor.Codegen.PlcProgram.Signal Invoke(int arg40)
      {
        // Returns the inner result directly.
        return Inner.Invoke(arg40);
      }
    }

    /// <summary>
    /// Wrapper-chain layer that takes the first trailing integer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedSignalFuncWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedSignalFuncWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the integer to the held function and keeps the rest for the final step.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> Invoke(int arg30)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal> applied = Inner.Invoke(arg30);
        // Continues into SignalFuncWrapper for the last argument.
        return new global::Melronor.Codegen.PlcProgram.SignalFuncWrapper(applied);
      }
    }

    /// <summary>
    /// Wrapper-chain layer that takes the signal list.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SignalListCurryWrapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SignalListCurryWrapper(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the immutable signal list and passes the two-integer remainder on.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal> arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>> applied = Inner.Invoke(arg20);
        // Moves to the Wrapper chain's integer layers.
        return new global::Melronor.Codegen.PlcProgram.CurriedSignalFuncWrapper(applied);
      }
    }

    /// <summary>
    /// Wrapper-chain layer that takes the string argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringSignalListWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringSignalListWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the string to the factory held here.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>> applied = Inner.Invoke(arg10);
        // Wraps the result so the signal list is handled by SignalListCurryWrapper.
        return new global::Melronor.Codegen.PlcProgram.SignalListCurryWrapper(applied);
      }
    }

    /// <summary>
    /// Entry point of the Wrapper chain. It captures the same four values and calls the same
    /// factory, returning Wrapper-typed layers.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NetlistBuilderWrapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int rail;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NetlistBuilderWrapper(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId, global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes, global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Wire> wires, int rail)
      {
        this.nextId = nextId;
        this.nodes = nodes;
        this.wires = wires;
        this.rail = rail;
      }
      /// <summary>
      /// Builds a new factory from the current field values for each pin list.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> arg00)
      {
        // Each call creates its own factory over the shared node and wire lists.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.PlcProgram.Signal>>>> factory = global::Melronor.Codegen.PlcProgram.CreateSignalFactory(nextId, nodes, wires, rail, arg00);
        // Passes the factory into the Wrapper chain's string layer.
        return new global::Melronor.Codegen.PlcProgram.StringSignalListWrapper2(factory);
      }
    }

    /// <summary>
    /// Maps an (id, string) pair to an optional Y coordinate. The node is looked up by id, and
    /// left-rail nodes give no value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RailSourceLookup : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, string>, global::Microsoft.FSharp.Core.FSharpOption<int>>
    {
      /// <summary>
      /// Node list searched on each call. Nodes added to it after construction can be found too.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RailSourceLookup(global::System.Collections.Generic.List<global::Melronor.Codegen.PlcProgram.Node> nodes)
      {
        this.nodes = nodes;
      }
      /// <summary>
      /// A node's Y position comes back as Some. A left-rail node comes back as None, so callers
      /// can skip the rail when collecting positions.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpOption<int> Invoke(global::System.Tuple<int, string> tupledArg)
      {
        // Only the id is used for the lookup.
        int nodeId = tupledArg.Item1;
        // What happens when no node has this id depends on FindNodeById.
        global::Melronor.Codegen.PlcProgram.Node node = global::Melronor.Codegen.PlcProgram.FindNodeById(nodes, nodeId);
        // string.Equals on two strings compares ordinally and is case-sensitive. A kind of
        // "LeftRail" is therefore not matched, and a null kind counts as not equal.
        if (string.Equals(node.nodeKind, "leftRail")) {
          // In F# a None option is represented as null. Callers must test for None before reading
          // Value, or they get a NullReferenceException. For example, a node of kind "leftRail" at
          // Y 120 yields None, not 120.
          return null;
        }
        // For example, a contact node at Y 120 yields Some 120.
        return FSharpOption<int>.Some(node.nodeY);
      }
    }

    /// <summary>
    /// Computes a node's right edge, for use where a node-to-int selector is needed.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NodeSumSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.PlcProgram.Node, int>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NodeSumSelector()
      {
      }
      /// <summary>
      /// Reads only the node's X position and width; the node itself is not changed.
      /// </summary>
      public override int Invoke(global::Melronor.Codegen.PlcProgram.Node n)
      {
        // For example, a node at X 40 with width 20 gives 60. A negative width gives an edge left
        // of X.
        return n.nodeX + n.nodeWidth;
      }

      /// <summary>
      /// A single shared instance is enough because the selector holds no state.
      /// </summary>
      internal static readonly global::Melronor.Codegen.PlcProgram.NodeSumSelector Instance = new global::Melronor.Codegen.PlcProgram.NodeSumSelector();
    }

    /// <summary>
    /// Innermost step of an int-then-string action; it passes the string on and returns the
    /// action's unit result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringActionFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringActionFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(string arg20)
      {
        // Any side effect happens inside the held action at this call.
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Splits an action that takes an integer and then a string into two separate calls.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringActionFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringActionFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the integer first. The action does not complete until the string is supplied to
      /// the returned function.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Invoke(int arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> applied = Inner.Invoke(arg10);
        // Wraps the partial action so the string step is a one-argument function as well.
        return new global::Melronor.Codegen.PlcProgram.StringActionFunc(applied);
      }
    }

    [global::System.Serializable]
    internal sealed partial class PowerConnector : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>>
    {
      /// <summary>
      /// Takes any sequence of (int, string) pairs rather than only an F# list. Because FSharpList
      /// implements IEnumerable, a list can be passed directly, followed by an integer and a
      /// string, and the call returns unit.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>> connectPower;
    }
  }
}
