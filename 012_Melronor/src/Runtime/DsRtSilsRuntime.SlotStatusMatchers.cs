/*
 * Defines small function objects that the runtime passes around as F# closures. They include
 * predicates that pick PlcVarSpec entries by role and owning work Id, and a matcher for heartbeat
 * port names. Others compare or read six-element port tuples against three slot arrays, or test
 * boolean slots through an RtHilsEngine. The rest are wrappers that feed curried functions one
 * argument at a time. The slot-based classes share one convention: the tuple's third element picks
 * the array (bool bytes, ints, floats) and its fourth element is the index into it.
 */
namespace Melronor.Runtime
{
    using static Melronor.Rt.RtHils;
    using Melronor.Codegen;
    using System;
    using System.Diagnostics;
    using Microsoft.FSharp.Collections;
    using System.Runtime.CompilerServices;
    using Microsoft.FSharp.Core;
    using static Melronor.Codegen.TypedPlcIr;
    using System.Text.Json;
    using Melronor.Ir;

    public static partial class DsRtSilsRuntime
    {
        internal sealed partial class FinishSlotMatcher : FSharpFunc<PlcVarSpec, bool>
        {
            public override bool Invoke(PlcVarSpec v)
            {
                // True only when the role is exactly "FINISH" (ordinal, case-sensitive) and the
                // owner Id equals the captured work's Id; static string.Equals treats two nulls as
                // equal, so a spec with a null owner matches a work whose Id is null.
                return v.Role == "FINISH" && string.Equals(v.OwnerWorkId, this.terminalWork.Id);
            }
        }

        /// <summary>
        /// Selects the PlcVarSpec with role "GOING" that belongs to the captured work; like the
        /// other role matchers, the work is read on every call, so reassigning the public field
        /// changes later results.
        /// </summary>
        [global::System.Serializable]
        internal sealed class GoingSlotMatcher : FSharpFunc<PlcVarSpec, bool>
        {
            public IrWork terminalWork;

            internal GoingSlotMatcher(IrWork terminalWork)
            {
                this.terminalWork = terminalWork;
            }

            public override bool Invoke(PlcVarSpec v)
            {
                // Both conditions are required: a "GOING" spec owned by a different work, or a
                // non-"GOING" spec of this work, returns false.
                return v.Role == "GOING" && string.Equals(v.OwnerWorkId, this.terminalWork.Id);
            }
        }

        /// <summary>
        /// Selects the "EXEC_ID" spec owned by the work captured at construction.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ExecIdMatcher : FSharpFunc<PlcVarSpec, bool>
        {
            public IrWork terminalWork;

            internal ExecIdMatcher(IrWork terminalWork)
            {
                this.terminalWork = terminalWork;
            }

            public override bool Invoke(PlcVarSpec v)
            {
                // Role compare is ordinal and case-sensitive, so "exec_id" would not match.
                return v.Role == "EXEC_ID" && string.Equals(v.OwnerWorkId, this.terminalWork.Id);
            }
        }

        /// <summary>
        /// Same test as ExecIdMatcher, "EXEC_ID" plus owner Id, but kept against a separately
        /// captured work held in Work13.
        /// </summary>
        [global::System.Serializable]
        internal sealed class WorkExecIdMatcher : FSharpFunc<PlcVarSpec, bool>
        {
            public IrWork Work13;

            internal WorkExecIdMatcher(IrWork lw)
            {
                this.Work13 = lw;
            }

            public override bool Invoke(PlcVarSpec v)
            {
                // Dereferences Work13 on each call, so a null work throws NullReferenceException
                // instead of returning false.
                return v.Role == "EXEC_ID" && string.Equals(v.OwnerWorkId, this.Work13.Id);
            }
        }

        /// <summary>
        /// Stateless mapper from a work to the pair (Id, work); one shared Instance serves all
        /// callers.
        /// </summary>
        [global::System.Serializable]
        internal sealed class WorkIdPairing2 : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            internal static readonly DsRtSilsRuntime.WorkIdPairing2 Instance;

            internal WorkIdPairing2()
            {
            }

            public override Tuple<string, IrWork> Invoke(IrWork w)
            {
                IrWork w_1 = w;
                // Example: a work whose Id is "W1" yields ("W1", that work); the work object
                // itself is not copied, the tuple holds the same reference.
                return new Tuple<string, IrWork>(w_1.Id, w_1);
            }

            /// <summary>
            /// Creates the single Instance once, when the type is first used.
            /// </summary>
            static WorkIdPairing2()
            {
                DsRtSilsRuntime.WorkIdPairing2.Instance = new DsRtSilsRuntime.WorkIdPairing2();
            }
        }

        /// <summary>
        /// Decides whether a (name, number) port entry is the heartbeat input, judged only by the
        /// name.
        /// </summary>
        [global::System.Serializable]
        internal sealed class HeartbeatPortMatcher : FSharpFunc<Tuple<string, int>, bool>
        {
            public string HeartbeatSymbol;

            internal HeartbeatPortMatcher(string hbSym)
            {
                this.HeartbeatSymbol = hbSym;
            }

            public override bool Invoke(Tuple<string, int> tupledArg)
            {
                string a = tupledArg.Item1;
                int b = tupledArg.Item2;
                // Name matches if it is "HMI_HEARTBEAT_IN", the configured symbol, or
                // "HMI.HeartbeatIn", checked in that order with ordinal compares; the integer in
                // the tuple plays no part. Example: ("HMI.HeartbeatIn", 7) is true even when the
                // configured symbol is something else.
                return a == "HMI_HEARTBEAT_IN" ? true : string.Equals(a, this.HeartbeatSymbol) ? true : a == "HMI.HeartbeatIn";
            }
        }

        /// <summary>
        /// Two-argument closure answering whether any entry of a port list is a heartbeat port.
        /// </summary>
        [global::System.Serializable]
        internal sealed class HeartbeatListExists : OptimizedClosures.FSharpFunc<long, FSharpList<Tuple<string, int>>, bool>
        {
            public string HeartbeatSymbol;

            internal HeartbeatListExists(string hbSym)
            {
                this.HeartbeatSymbol = hbSym;
            }

            /// <summary>
            /// The long argument does not affect the result; a new HeartbeatPortMatcher is built
            /// from the current symbol on every call, and an empty list gives false.
            /// </summary>
            public override bool Invoke(long _arg5, FSharpList<Tuple<string, int>> items)
            {
                return ListModule.Exists(new DsRtSilsRuntime.HeartbeatPortMatcher(this.HeartbeatSymbol), items);
            }
        }

        /// <summary>
        /// Last link of a four-string curried chain: forwards the final string to the wrapped
        /// function and returns its string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurry1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            internal StringCurry1(FSharpFunc<string, string> clo4)
            {
                this.Inner = clo4;
            }

            public override string Invoke(string arg40)
            {
                return this.Inner.Invoke(arg40);
            }
        }

        /// <summary>
        /// Applies the third string of the chain and wraps the remaining one-argument function in
        /// StringCurry1.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurry2(FSharpFunc<string, FSharpFunc<string, string>> clo3)
            {
                this.Inner = clo3;
            }

            /// <summary>
            /// The inner function runs here, so any work it does for this argument happens now, not
            /// when the final string arrives.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg30)
            {
                FSharpFunc<string, string> clo = this.Inner.Invoke(arg30);
                return new DsRtSilsRuntime.StringCurry1(clo);
            }
        }

        /// <summary>
        /// Applies the second string and hands the rest to StringCurry2.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StringCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
            {
                this.Inner = clo2;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<string, string>> clo = this.Inner.Invoke(arg20);
                return new DsRtSilsRuntime.StringCurry2(clo);
            }
        }

        /// <summary>
        /// Outer wrapper of a function taking four strings. Example: given f,
        /// Invoke("a").Invoke("b").Invoke("c").Invoke("d") gives the same string as f applied to
        /// "a", "b", "c", "d". Each step applies one argument to the inner function and wraps the
        /// result in the next smaller wrapper.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal StringCurry4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
            {
                this.Inner = clo1;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo = this.Inner.Invoke(arg10);
                return new DsRtSilsRuntime.StringCurry3(clo);
            }
        }

        /// <summary>
        /// Stateless projection of a six-element port tuple down to its name and its PlantValue,
        /// through one shared Instance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PortValueProjector : FSharpFunc<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>, Tuple<string, PlantValue>>
        {
            internal static readonly DsRtSilsRuntime.PortValueProjector Instance;

            internal PortValueProjector()
            {
            }

            public override Tuple<string, PlantValue> Invoke(Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue> tupledArg)
            {
                Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue> t = tupledArg;
                string item = t.Item1;
                _ = t.Item2;
                _ = t.Item3;
                _ = t.Item4;
                _ = t.Item5;
                PlantValue item2 = t.Item6;
                // Only the first and sixth elements reach the result, so type, slot kind and the
                // two integers are dropped. Example: ("Speed", t, k, 3, 0, v) becomes ("Speed",
                // v).
                return new Tuple<string, PlantValue>(item, item2);
            }

            /// <summary>
            /// Builds the shared Instance once on first use of the type.
            /// </summary>
            static PortValueProjector()
            {
                DsRtSilsRuntime.PortValueProjector.Instance = new DsRtSilsRuntime.PortValueProjector();
            }
        }

        /// <summary>
        /// Final step of a status-label chain whose first argument is a WireDecodeStatus: forwards
        /// the long to the wrapped function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelStep1 : FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, string> Inner;

            internal StatusLabelStep1(FSharpFunc<long, string> clo2)
            {
                this.Inner = clo2;
            }

            public override string Invoke(long arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Applies the WireDecodeStatus first, then returns a StatusLabelStep1 that waits for the
        /// long.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelCurry1 : FSharpFunc<WireDecodeStatus, FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<WireDecodeStatus, FSharpFunc<long, string>> Inner;

            internal StatusLabelCurry1(FSharpFunc<WireDecodeStatus, FSharpFunc<long, string>> clo1)
            {
                this.Inner = clo1;
            }

            public override FSharpFunc<long, string> Invoke(WireDecodeStatus arg10)
            {
                FSharpFunc<long, string> clo = this.Inner.Invoke(arg10);
                return new DsRtSilsRuntime.StatusLabelStep1(clo);
            }
        }

        /// <summary>
        /// Final step after a string argument: passes the long straight through to the wrapped
        /// function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelStep2 : FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, string> Inner;

            internal StatusLabelStep2(FSharpFunc<long, string> clo2)
            {
                this.Inner = clo2;
            }

            public override string Invoke(long arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Takes a string first and a long second. Curry3 and Curry4 have the same shape and differ
        /// only in the step type they return.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelCurry2 : FSharpFunc<string, FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<long, string>> Inner;

            internal StatusLabelCurry2(FSharpFunc<string, FSharpFunc<long, string>> clo1)
            {
                this.Inner = clo1;
            }

            public override FSharpFunc<long, string> Invoke(string arg10)
            {
                FSharpFunc<long, string> clo = this.Inner.Invoke(arg10);
                return new DsRtSilsRuntime.StatusLabelStep2(clo);
            }
        }

        /// <summary>
        /// Forwarding step returned by StatusLabelCurry3; it adds nothing beyond calling the inner
        /// function with the long.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelStep3 : FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, string> Inner;

            internal StatusLabelStep3(FSharpFunc<long, string> clo2)
            {
                this.Inner = clo2;
            }

            public override string Invoke(long arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Applies the string, then wraps the partial result in StatusLabelStep3.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelCurry3 : FSharpFunc<string, FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<long, string>> Inner;

            internal StatusLabelCurry3(FSharpFunc<string, FSharpFunc<long, string>> clo1)
            {
                this.Inner = clo1;
            }

            public override FSharpFunc<long, string> Invoke(string arg10)
            {
                FSharpFunc<long, string> clo = this.Inner.Invoke(arg10);
                return new DsRtSilsRuntime.StatusLabelStep3(clo);
            }
        }

        /// <summary>
        /// Forwarding step returned by StatusLabelCurry4.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelStep4 : FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, string> Inner;

            internal StatusLabelStep4(FSharpFunc<long, string> clo2)
            {
                this.Inner = clo2;
            }

            public override string Invoke(long arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Same string-then-long shape as StatusLabelCurry2, completed through StatusLabelStep4.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelCurry4 : FSharpFunc<string, FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<long, string>> Inner;

            internal StatusLabelCurry4(FSharpFunc<string, FSharpFunc<long, string>> clo1)
            {
                this.Inner = clo1;
            }

            public override FSharpFunc<long, string> Invoke(string arg10)
            {
                FSharpFunc<long, string> clo = this.Inner.Invoke(arg10);
                return new DsRtSilsRuntime.StatusLabelStep4(clo);
            }
        }

        /// <summary>
        /// Forwarding step returned by StatusLabelCurry5.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelStep5 : FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, string> Inner;

            internal StatusLabelStep5(FSharpFunc<long, string> clo2)
            {
                this.Inner = clo2;
            }

            public override string Invoke(long arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Like StatusLabelCurry1, takes a WireDecodeStatus first, then completes through
        /// StatusLabelStep5.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StatusLabelCurry5 : FSharpFunc<WireDecodeStatus, FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<WireDecodeStatus, FSharpFunc<long, string>> Inner;

            internal StatusLabelCurry5(FSharpFunc<WireDecodeStatus, FSharpFunc<long, string>> clo1)
            {
                this.Inner = clo1;
            }

            public override FSharpFunc<long, string> Invoke(WireDecodeStatus arg10)
            {
                FSharpFunc<long, string> clo = this.Inner.Invoke(arg10);
                return new DsRtSilsRuntime.StatusLabelStep5(clo);
            }
        }

        /// <summary>
        /// Tests whether a port's slot still holds the port's initial value, reading the three
        /// arrays captured at construction. The arrays are held by reference, so later writes to
        /// them are seen.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SlotValueMatcher : FSharpFunc<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>, bool>
        {
            public float[] dReals;

            public int[] dInts;

            public byte[] dBools;

            internal SlotValueMatcher(float[] dReals, int[] dInts, byte[] dBools)
            {
                this.dReals = dReals;
                this.dInts = dInts;
                this.dBools = dBools;
            }

            public override bool Invoke(Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue> tupledArg)
            {
                Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue> t = tupledArg;
                _ = t.Item1;
                _ = t.Item2;
                RtSlotKind k = t.Item3;
                int slot = t.Item4;
                _ = t.Item5;
                PlantValue initV = t.Item6;
                // The slot kind picks the array. A comparison happens only when the initial value
                // has the matching case; any other combination, or any other slot kind, falls
                // through to true.
                switch (k)
                {
                    case RtSlotKind.RtBoolSlot:
                        if (initV.IsPlantBool)
                        {
                            bool b = ((PlantValue.PlantBool)initV).Item;
                            // Any nonzero byte counts as true. Example: dBools[3] = 2 with an
                            // initial PlantBool true compares true == true and returns true. A
                            // slot past the array end throws IndexOutOfRangeException.
                            return ((int)this.dBools[slot] != 0) == b;
                        }
                        break;

                    case RtSlotKind.RtIntSlot:
                        if (initV.IsPlantInt32)
                        {
                            int i = ((PlantValue.PlantInt32)initV).Item;
                            return this.dInts[slot] == i;
                        }
                        break;

                    case RtSlotKind.RtRealSlot:
                        if (initV.IsPlantFloat32)
                        {
                            float f = ((PlantValue.PlantFloat32)initV).Item;
                            // Exact float equality: a value off by rounding fails, and a NaN
                            // initial value never matches, even against a NaN in the slot.
                            return this.dReals[slot] == f;
                        }
                        break;
                }
                // Reached when the kind and the initial value's case disagree (e.g. an int slot
                // with a PlantBool initial value), so such ports always count as matching.
                return true;
            }
        }

        /// <summary>
        /// Reads a port's current value out of the captured arrays and pairs it with the port name.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SlotValueReader : FSharpFunc<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>, Tuple<string, PlantValue>>
        {
            public float[] dReals;

            public int[] dInts;

            public byte[] dBools;

            internal SlotValueReader(float[] dReals, int[] dInts, byte[] dBools)
            {
                this.dReals = dReals;
                this.dInts = dInts;
                this.dBools = dBools;
            }

            public override Tuple<string, PlantValue> Invoke(Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue> tupledArg)
            {
                Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue> t = tupledArg;
                string spec = t.Item1;
                _ = t.Item2;
                RtSlotKind k = t.Item3;
                int slot = t.Item4;
                _ = t.Item5;
                PlantValue init = t.Item6;
                PlantValue item;
                // Unlike SlotValueMatcher, the initial value's case is not checked. The slot kind
                // alone decides which array is read and which PlantValue case is built.
                switch (k)
                {
                    case RtSlotKind.RtBoolSlot:
                        // Converts the byte back to a bool, nonzero becoming true; e.g. dBools[0]
                        // = 1 gives PlantBool true.
                        item = PlantValue.NewPlantBool((int)this.dBools[slot] != 0);
                        break;

                    case RtSlotKind.RtIntSlot:
                        item = PlantValue.NewPlantInt32(this.dInts[slot]);
                        break;

                    case RtSlotKind.RtRealSlot:
                        item = PlantValue.NewPlantFloat32(this.dReals[slot]);
                        break;

                    default:
                        // Other slot kinds have no array, so the port reports its initial value
                        // unchanged.
                        item = init;
                        break;
                }
                return new Tuple<string, PlantValue>(spec, item);
            }
        }

        /// <summary>
        /// Tests a (work, name, slot) entry by reading the engine's boolean at the slot index; the
        /// work and name do not affect the result.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EngineBoolSlotPredicate : FSharpFunc<Tuple<IrWork, string, int>, bool>
        {
            public RtHilsEngine engine;

            internal EngineBoolSlotPredicate(RtHilsEngine engine)
            {
                this.engine = engine;
            }

            public override bool Invoke(Tuple<IrWork, string, int> tupledArg)
            {
                Tuple<IrWork, string, int> t = tupledArg;
                _ = t.Item1;
                _ = t.Item2;
                int item = t.Item3;
                // The engine is queried on every call, so the answer reflects the live slot state
                // at the moment of the call.
                return this.engine.ReadBoolSlot(item);
            }
        }

        /// <summary>
        /// Maps a work's slot references to Some (work, "FAULT_HS03", slot) when its
        /// fault-handshake slot is set. It returns None when that slot is absent or currently
        /// false.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FaultHandshakeFinder : FSharpFunc<WorkSlotRefs, FSharpOption<Tuple<IrWork, string, int>>>
        {
            public RtHilsEngine engine;

            internal FaultHandshakeFinder(RtHilsEngine engine)
            {
                this.engine = engine;
            }

            public override FSharpOption<Tuple<IrWork, string, int>> Invoke(WorkSlotRefs wr)
            {
                FSharpOption<int> matchValue = wr.faultHs03SlotValue;
                // A null FSharpOption is F#'s None, so a work with no such slot yields None
                // without touching the engine.
                if (matchValue != null)
                {
                    FSharpOption<int> s = matchValue;
                    // The engine is read once; the same slot index is then placed in the result
                    // tuple with the fixed label "FAULT_HS03".
                    if (this.engine.ReadBoolSlot(s.Value))
                    {
                        int slot = s.Value;
                        return FSharpOption<Tuple<IrWork, string, int>>.Some(new Tuple<IrWork, string, int>(wr.Work2, "FAULT_HS03", slot));
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Tests a (work, slot) pair through the engine's boolean slot, ignoring which work it
        /// belongs to.
        /// </summary>
        [global::System.Serializable]
        internal sealed class WorkBoolSlotPredicate : FSharpFunc<Tuple<IrWork, int>, bool>
        {
            public RtHilsEngine engine;

            internal WorkBoolSlotPredicate(RtHilsEngine engine)
            {
                this.engine = engine;
            }

            public override bool Invoke(Tuple<IrWork, int> tupledArg)
            {
                Tuple<IrWork, int> t = tupledArg;
                _ = t.Item1;
                int slot = t.Item2;
                return this.engine.ReadBoolSlot(slot);
            }
        }

        /// <summary>
        /// Last link of a string → long → bool curried chain: forwards the bool and returns the
        /// string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BoolStringCurry1 : FSharpFunc<bool, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<bool, string> Inner;

            internal BoolStringCurry1(FSharpFunc<bool, string> clo5)
            {
                this.Inner = clo5;
            }

            public override string Invoke(bool arg50)
            {
                return this.Inner.Invoke(arg50);
            }
        }

        /// <summary>
        /// Applies the long, then wraps the remaining bool-taking function in BoolStringCurry1.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BoolStringCurry2 : FSharpFunc<long, FSharpFunc<bool, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, FSharpFunc<bool, string>> Inner;

            internal BoolStringCurry2(FSharpFunc<long, FSharpFunc<bool, string>> clo4)
            {
                this.Inner = clo4;
            }

            public override FSharpFunc<bool, string> Invoke(long arg40)
            {
                FSharpFunc<bool, string> clo = this.Inner.Invoke(arg40);
                return new DsRtSilsRuntime.BoolStringCurry1(clo);
            }
        }

        /// <summary>
        /// Outer wrapper: Invoke(s).Invoke(n).Invoke(b) gives the same string as the wrapped
        /// function applied to s, n and b, one argument per step.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BoolStringCurry3 : FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>> Inner;

            internal BoolStringCurry3(FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>> clo3)
            {
                this.Inner = clo3;
            }

            public override FSharpFunc<long, FSharpFunc<bool, string>> Invoke(string arg30)
            {
                FSharpFunc<long, FSharpFunc<bool, string>> clo = this.Inner.Invoke(arg30);
                return new DsRtSilsRuntime.BoolStringCurry2(clo);
            }
        }
    }
}
