/*
 * Builds function blocks for a PLC program diagram and wires their inputs. It also holds curried
 * function objects that pass routing state and arguments along one at a time. SignalBlockBuilder
 * takes a block type, a list of input signals and an x/y position. It adds a node sized to the
 * input count, connects the enable sources to EN and each signal's source endpoint to a named
 * input, then returns a signal for the block's OUT pin. WireRouterCurried and WireRouterFactory
 * capture an id supplier, the node and wire lists and a rail value; given an enable list, they
 * call CreateSignalFactory and wrap the result in adapters that each apply one more argument. The
 * node and wire lists are passed by reference, so the caller sees whatever AddNode and the connect
 * calls change in them.
 */
using System;
using System.Globalization;

namespace Melronor.Codegen
{
    public static partial class PlcProgram
    {
        internal sealed partial class SignalBlockBuilder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, int, int, PlcProgram.Signal>
        {
            /// <summary>
            /// Receives all four arguments in one call, the OptimizedClosures path that avoids
            /// building a closure per argument. The layout is fixed: width 168, EN at y 42 on the
            /// left, ENO at 42 and OUT at 68 on the right, and height grown by 26 per input. Order
            /// matters here. AddNode must run first, because its returned id is the target of every
            /// wire. The port names used for wiring are the same list that built the input ports,
            /// so each wire target matches a declared port.
            /// </summary>
            public override PlcProgram.Signal Invoke(string ty, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal> signals, int x, int y)
            {
                // Input port names. A single input is named plain IN. Any other count, zero
                // included, is numbered from IN1.
                global::Microsoft.FSharp.Collections.FSharpList<string> names;
                if (signals.Length == 1)
                {
                    names = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("IN", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty);
                }
                else
                {
                    // The numbered range is 1 to Length inclusive, so three signals give IN1, IN2,
                    // IN3.
                    int startInc = 1;
                    int endInc = signals.Length;
                    long count;
                    // With no signals, endInc is 0, which is below startInc. The count is then 0
                    // and names ends up empty, so the block has only the EN input.
                    if (endInc < startInc)
                    {
                        count = 0L;
                    }
                    else
                    {
                        // Inclusive count: for Length 3 this is 3 - 1 + 1 = 3.
                        count = (long)(endInc - startInc + 1);
                    }

                    // The loop bound and counter are unsigned and start from the computed count,
                    // so the loop body runs exactly count times.
                    ulong j = (ulong)count;
                    ulong i = 0UL;
                    // Both branches give 1 because startInc is 1. When the range is empty, the
                    // loop never runs and this starting value is not used.
                    int generated = endInc >= startInc ? startInc : 1;
                    // ListCollector appends items in order, and Close turns them into an immutable
                    // F# list with IN1 first.
                    global::Microsoft.FSharp.Core.CompilerServices.ListCollector<string> collector = default;
                    while (i < j)
                    {
                        int value = generated;
                        // The invariant culture keeps the appended digits independent of the
                        // machine's locale, so port names are the same on every machine.
                        collector.Add("IN" + value.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
                        // generated and i advance together: on the third pass generated is 3 and
                        // the name is IN3.
                        generated = generated + 1;
                        i = i + 1UL;
                    }

                    names = collector.Close();
                }

                // ins is the one list used both to create the ports and to pick wire targets, so
                // position k in the wiring loop names the same pin MapIndexed built at position k.
                global::Microsoft.FSharp.Collections.FSharpList<string> ins;
                ins = names;
                // EN is prepended at (0, 42), ahead of the data inputs. PortFactory is applied to
                // each name together with its zero-based index to build the data input ports.
                global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Port> inputs = global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("EN", 0, 42), global::Microsoft.FSharp.Collections.ListModule.MapIndexed<string, PlcProgram.Port>((global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, PlcProgram.Port>>)PlcProgram.PortFactory.Instance, ins));
                // The height allows 26 units per input over a base of 68, with a floor of 120. One
                // input gives 94, raised to 120; two give exactly 120; three give 146; four give
                // 172.
                int inputsHeight = 68 + (signals.Length * 26);
                int h = global::System.Math.Max(120, inputsHeight);
                // Width 168 puts ENO and OUT on the right side at x 168 and fixes the returned
                // right edge at x + 168. The final false and the empty strings are passed through
                // to AddNode unchanged. The returned id is the target of every wire below.
                int id = PlcProgram.AddNode(nextId, nodes, "block", ty, "", ty, x, y, 168, h, inputs, global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("ENO", 168, 42), global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("OUT", 168, 68), global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Port>.Empty)), false);
                // EN is fed from the enable sources through ConnectSources, together with rail,
                // before any data input is wired.
                PlcProgram.ConnectSources(nodes, wires, rail, enable, id, "EN");
                // k is the position of the current signal, used to select the matching name from
                // ins.
                int k = 0;
                global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal> xs = signals;
                // An F# list cell has a null TailOrNull only at the empty end. The loop therefore
                // visits every signal in order and never reads the empty list's head.
                while (xs.TailOrNull != null)
                {
                    PlcProgram.Signal s = xs.HeadOrDefault;
                    int index = k;
                    // Each signal's SourceEndpoint pair (node id, port name) is wired to input
                    // ins[k] of the new block. With two signals, the first goes to IN1 and the
                    // second to IN2; with one signal it goes to IN.
                    PlcProgram.ConnectWire(nodes, wires, rail, s.SourceEndpoint.Item1, s.SourceEndpoint.Item2, id, ins[index]);
                    k = k + 1;
                    xs = xs.TailOrNull;
                }

                // The returned signal makes blocks chainable. Its endpoint is this block's OUT
                // pin, x + 168 is the block's right edge and h is the height computed above, so a
                // later block can take this signal as one of its inputs.
                return new PlcProgram.Signal(new global::System.Tuple<int, string>(id, "OUT"), x + 168, h);
            }
        }

        /// <summary>
        /// Maps an endpoint pair (node id, port name) to the x coordinate of that node's right
        /// edge. The port name is ignored, so every pin of one node gives the same value.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PinCoordinateSum : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, string>, int>
        {
            /// <summary>
            /// The node list searched on each call. It is held by reference, so nodes added after
            /// construction can also be found.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Collections.Generic.List<PlcProgram.Node> nodes;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PinCoordinateSum(global::System.Collections.Generic.List<PlcProgram.Node> nodes)
            {
                this.nodes = nodes;
            }

            public override int Invoke(global::System.Tuple<int, string> tupledArg)
            {
                int id = tupledArg.Item1;
                // For a node at nodeX 100 with width 168, the result is 268, the same x + 168 that
                // SignalBlockBuilder reports for the blocks it creates.
                PlcProgram.Node src = PlcProgram.FindNodeById(nodes, id);
                return src.nodeX + src.nodeWidth;
            }
        }

        /// <summary>
        /// Last link of a curried chain: it forwards a port name to the wrapped function and
        /// returns that function's Unit result unchanged.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringActionAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringActionAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(string port)
            {
                // The port is passed through as is, so any effect of the wrapped function happens
                // at this final application.
                return this.Inner.Invoke(port);
            }
        }

        /// <summary>
        /// Applies a node id to the wrapped curried function. The remaining port-name step is
        /// wrapped in StringActionAdapter, so callers can supply the id and the port separately.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringActionAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> Source2;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringActionAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> source)
            {
                this.Source2 = source;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Invoke(int id)
            {
                // The wrapped function is called once per id, and its result is wrapped rather
                // than invoked, so nothing acts until a port name arrives.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> rest = this.Source2.Invoke(id);
                return new PlcProgram.StringActionAdapter(rest);
            }
        }

        /// <summary>
        /// Takes an endpoint list and passes it to connectPower as an IEnumerable, then returns an
        /// IntStringActionAdapter for the remaining id and port arguments. A full call of list,
        /// then id, then port therefore passes through three objects before reaching connectPower's
        /// final function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConnectPowerCurried : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>>
        {
            /// <summary>
            /// Expects a sequence rather than an F# list. FSharpList implements IEnumerable, so the
            /// cast in Invoke is a plain upcast.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>> connectPower;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ConnectPowerCurried(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>> connectPower)
            {
                this.connectPower = connectPower;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> sources)
            {
                // The same list instance is passed on without copying; only its static type
                // changes.
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> rest = this.connectPower.Invoke((global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>>)sources);
                return new PlcProgram.IntStringActionAdapter(rest);
            }
        }

        /// <summary>
        /// Returns a signal's RightEdge value, not a node id. The class has no fields, so the
        /// single shared Instance serves every caller.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SignalIdSelector : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Signal, int>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SignalIdSelector()
            {
            }

            public override int Invoke(PlcProgram.Signal signal)
            {
                return signal.RightEdge;
            }

            /// <summary>
            /// Shared instance. The class holds no state, so reusing it cannot mix values between
            /// callers.
            /// </summary>
            internal static readonly PlcProgram.SignalIdSelector Instance = new PlcProgram.SignalIdSelector();
        }

        /// <summary>
        /// Innermost link of the chain that WireRouterCurried returns: it applies the final int (y)
        /// and returns the Signal produced by the wrapped function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SignalLookupAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal> Source3;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SignalLookupAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal> source)
            {
                this.Source3 = source;
            }

            public override PlcProgram.Signal Invoke(int y)
            {
                return this.Source3.Invoke(y);
            }
        }

        /// <summary>
        /// Applies x, then wraps the function still waiting for y in SignalLookupAdapter.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedIntSignalAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>> Source4;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedIntSignalAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>> source)
            {
                this.Source4 = source;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal> Invoke(int x)
            {
                // Only x is supplied here; the Signal is built after y is applied one level down.
                global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal> rest = this.Source4.Invoke(x);
                return new PlcProgram.SignalLookupAdapter(rest);
            }
        }

        /// <summary>
        /// Applies the signal list, then wraps what remains (a function of x, then y) in
        /// CurriedIntSignalAdapter.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SignalListCurriedAdapter : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>> Source5;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SignalListCurriedAdapter(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>> source)
            {
                this.Source5 = source;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal> signals)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>> rest = this.Source5.Invoke(signals);
                return new PlcProgram.CurriedIntSignalAdapter(rest);
            }
        }

        /// <summary>
        /// Applies the block type string and returns a SignalListCurriedAdapter for the signal
        /// list, x and y.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringSignalListAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>> Source6;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringSignalListAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>> source)
            {
                this.Source6 = source;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>> Invoke(string ty)
            {
                // The type string is fixed at this step, so one intermediate function can build
                // several blocks of the same type from different signal lists or positions.
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>> rest = this.Source6.Invoke(ty);
                return new PlcProgram.SignalListCurriedAdapter(rest);
            }
        }

        /// <summary>
        /// Holds the diagram state: the id supplier, the node and wire lists, and rail. Given an
        /// enable list, it calls CreateSignalFactory with all of it. The result is wrapped so the
        /// remaining arguments (type, signals, x and y) can be given one at a time. Each of these
        /// four arguments passes through one adapter before reaching the factory's function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class WireRouterCurried : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>>>
        {
            /// <summary>
            /// Called with Unit to obtain node ids; it is passed unchanged to CreateSignalFactory.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId;

            /// <summary>
            /// Shared node list, passed by reference, so every factory built from this router works
            /// on the same nodes.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Collections.Generic.List<PlcProgram.Node> nodes;

            /// <summary>
            /// Shared wire list, passed on the same way as the node list.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Collections.Generic.List<PlcProgram.Wire> wires;

            /// <summary>
            /// Passed unchanged on each call, so all blocks built through one router use the same
            /// rail value.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int rail;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal WireRouterCurried(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId, global::System.Collections.Generic.List<PlcProgram.Node> nodes, global::System.Collections.Generic.List<PlcProgram.Wire> wires, int rail)
            {
                this.nextId = nextId;
                this.nodes = nodes;
                this.wires = wires;
                this.rail = rail;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> enable)
            {
                // A new factory is created on each call. Two enable lists therefore give separate
                // functions that still share the same node and wire lists.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>> rest = PlcProgram.CreateSignalFactory(this.nextId, this.nodes, this.wires, this.rail, enable);
                return new PlcProgram.StringSignalListAdapter(rest);
            }
        }

        /// <summary>
        /// Plays the same role as SignalLookupAdapter, but in the chain that WireRouterFactory
        /// returns: it applies y and returns the Signal.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SignalLookupWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal> Source7;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SignalLookupWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal> source)
            {
                this.Source7 = source;
            }

            public override PlcProgram.Signal Invoke(int y)
            {
                return this.Source7.Invoke(y);
            }
        }

        /// <summary>
        /// Applies x, then wraps the y step in SignalLookupWrapper.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedSignalLookupWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>> Source8;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedSignalLookupWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>> source)
            {
                this.Source8 = source;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal> Invoke(int x)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal> rest = this.Source8.Invoke(x);
                return new PlcProgram.SignalLookupWrapper(rest);
            }
        }

        /// <summary>
        /// Applies the signal list and returns a CurriedSignalLookupWrapper for x and y.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SignalListWrapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>> Source9;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SignalListWrapper(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>> source)
            {
                this.Source9 = source;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal> signals)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>> rest = this.Source9.Invoke(signals);
                return new PlcProgram.CurriedSignalLookupWrapper(rest);
            }
        }

        /// <summary>
        /// Applies the type string, then wraps the rest in SignalListWrapper.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringSignalListWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>> Source10;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringSignalListWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>> source)
            {
                this.Source10 = source;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>> Invoke(string ty)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>> rest = this.Source10.Invoke(ty);
                return new PlcProgram.SignalListWrapper(rest);
            }
        }

        /// <summary>
        /// Has the same captured state and call as WireRouterCurried, but returns the Wrapper chain
        /// (StringSignalListWrapper down to SignalLookupWrapper) instead of the Adapter chain. The
        /// Signal finally produced comes from a CreateSignalFactory call in both cases.
        /// </summary>
        [global::System.Serializable]
        internal sealed class WireRouterFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Collections.Generic.List<PlcProgram.Node> nodes;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Collections.Generic.List<PlcProgram.Wire> wires;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int rail;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal WireRouterFactory(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, int> nextId, global::System.Collections.Generic.List<PlcProgram.Node> nodes, global::System.Collections.Generic.List<PlcProgram.Wire> wires, int rail)
            {
                this.nextId = nextId;
                this.nodes = nodes;
                this.wires = wires;
                this.rail = rail;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> enable)
            {
                // enable is the only argument not captured at construction, so one instance can
                // build factories for several enable lists.
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<PlcProgram.Signal>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>>>> rest = PlcProgram.CreateSignalFactory(this.nextId, this.nodes, this.wires, this.rail, enable);
                return new PlcProgram.StringSignalListWrapper(rest);
            }
        }

        /// <summary>
        /// Final step of the ConnectPowerWrapper chain: it passes the port name on and returns the
        /// Unit result.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringActionWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringActionWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> inner)
            {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.Unit Invoke(string port)
            {
                return this.Inner.Invoke(port);
            }
        }

        /// <summary>
        /// Applies the node id, then wraps the port-name step in StringActionWrapper.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringActionWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> Source11;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringActionWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> source)
            {
                this.Source11 = source;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Invoke(int id)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> rest = this.Source11.Invoke(id);
                return new PlcProgram.StringActionWrapper(rest);
            }
        }

        /// <summary>
        /// Counterpart of ConnectPowerCurried whose chain ends in the Wrapper classes. It upcasts
        /// the endpoint list to IEnumerable for connectPower and returns an IntStringActionWrapper
        /// for the id and port.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ConnectPowerWrapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>>
        {
            public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>> connectPower;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ConnectPowerWrapper(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>> connectPower)
            {
                this.connectPower = connectPower;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> Invoke(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>> sources)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>> rest = this.connectPower.Invoke((global::System.Collections.Generic.IEnumerable<global::System.Tuple<int, string>>)sources);
                return new PlcProgram.IntStringActionWrapper(rest);
            }
        }

        /// <summary>
        /// Returns a signal's RightEdge, the same value SignalIdSelector returns. It is stateless
        /// and also uses one shared Instance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SignalIdExtractor : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Signal, int>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SignalIdExtractor()
            {
            }

            public override int Invoke(PlcProgram.Signal signal)
            {
                return signal.RightEdge;
            }

            internal static readonly PlcProgram.SignalIdExtractor Instance = new PlcProgram.SignalIdExtractor();
        }

        [global::System.Serializable]
        internal sealed partial class SignalFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal>
        {
            /// <summary>
            /// The int-to-Signal function held by this object.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, PlcProgram.Signal> Inner;
        }
    }
}
