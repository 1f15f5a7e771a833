/*
 * Wraps curried string functions in layers that pass arguments along, picks out and labels
 * fieldbus slot contention items, derives an optional message from a boolean slot, and reads
 * integer and boolean slots from an RtHils engine. In a four-argument chain each string goes in
 * turn through the Entry, Outer, Middle and Leaf layers. Each layer calls its wrapped function
 * once and wraps the partial result in the next layer's type, so the final string is whatever the
 * wrapped function gives for the same arguments. ContendedSlotLabeler builds a "%s (%s)" formatter
 * and applies two item fields through FifthChainEntry. The slot readers keep an engine reference
 * set at construction, while SlotFallbackResolver reaches the engine through a session. No shared
 * state is changed beyond the fields set in constructors.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Melronor.Rt;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class DsRealControlRuntime
{
    /// <summary>
    /// Final layer of the first four-argument chain. It takes the last string and returns the
    /// finished string from the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class FirstChainLeaf : FSharpFunc<string, string>
    {
        /// <summary>
        /// The wrapped one-argument function. It is set once in the constructor and not reassigned
        /// here, though the field is public.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;

        [DebuggerNonUserCode]
        internal FirstChainLeaf(FSharpFunc<string, string> inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Passes the argument straight through, and any exception from the wrapped function
        /// propagates unchanged.
        /// </summary>
        public override string Invoke(string value)
        {
            return inner.Invoke(value);
        }
    }

    /// <summary>
    /// Third layer of the first chain. It applies one argument and wraps the remaining one-argument
    /// function in FirstChainLeaf.
    /// </summary>
    [Serializable]
    internal sealed class FirstChainMiddle : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;

        [DebuggerNonUserCode]
        internal FirstChainMiddle(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// inner is invoked exactly once per call, so any side effect of applying this argument
        /// happens here and not when the leaf later runs.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = inner.Invoke(value);
            return new FirstChainLeaf(next);
        }
    }

    /// <summary>
    /// Second layer of the first chain. It turns a three-argument curried function into a
    /// FirstChainMiddle after one argument.
    /// </summary>
    [Serializable]
    internal sealed class FirstChainOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

        [DebuggerNonUserCode]
        internal FirstChainOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Works like FirstChainMiddle.Invoke one level up: one call to inner and one new
        /// FirstChainMiddle.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(value);
            return new FirstChainMiddle(next);
        }
    }

    /// <summary>
    /// Entry point of the first chain. Applying strings a, b, c, d in turn walks Entry, Outer,
    /// Middle, Leaf and yields inner(a)(b)(c)(d), with one new wrapper allocated at each of the
    /// first three steps.
    /// </summary>
    [Serializable]
    internal sealed class FirstChainEntry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner;

        [DebuggerNonUserCode]
        internal FirstChainEntry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Returns a FirstChainOuter, so after the first string the caller holds a three-argument
        /// function.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = inner.Invoke(value);
            return new FirstChainOuter(next);
        }
    }

    /// <summary>
    /// Leaf of the second chain, with the same forwarding shape as the first chain;
    /// SecondChainMiddle builds it.
    /// </summary>
    [Serializable]
    internal sealed class SecondChainLeaf : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;

        [DebuggerNonUserCode]
        internal SecondChainLeaf(FSharpFunc<string, string> inner)
        {
            this.inner = inner;
        }

        public override string Invoke(string value)
        {
            return inner.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class SecondChainMiddle : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;

        [DebuggerNonUserCode]
        internal SecondChainMiddle(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = inner.Invoke(value);
            return new SecondChainLeaf(next);
        }
    }

    [Serializable]
    internal sealed class SecondChainOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

        [DebuggerNonUserCode]
        internal SecondChainOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(value);
            return new SecondChainMiddle(next);
        }
    }

    /// <summary>
    /// Entry of the second chain. Each Invoke applies one string and hands the partial result on to
    /// SecondChainOuter, then SecondChainMiddle, then SecondChainLeaf.
    /// </summary>
    [Serializable]
    internal sealed class SecondChainEntry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner;

        [DebuggerNonUserCode]
        internal SecondChainEntry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = inner.Invoke(value);
            return new SecondChainOuter(next);
        }
    }

    /// <summary>
    /// Holds a RealControlSession by reference so that one session object can be passed around and
    /// shared through this holder. The field is public and mutable.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class RealControlSessionHolder
    {
        public RealControlSession session;

        public RealControlSessionHolder(RealControlSession session)
        {
            this.session = session;
        }
    }

    /// <summary>
    /// Leaf of the third chain, reached from DigestMismatchFormatter through ThirdChainOuter and
    /// ThirdChainMiddle.
    /// </summary>
    [Serializable]
    internal sealed class ThirdChainLeaf : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;

        [DebuggerNonUserCode]
        internal ThirdChainLeaf(FSharpFunc<string, string> inner)
        {
            this.inner = inner;
        }

        public override string Invoke(string value)
        {
            return inner.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class ThirdChainMiddle : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;

        [DebuggerNonUserCode]
        internal ThirdChainMiddle(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = inner.Invoke(value);
            return new ThirdChainLeaf(next);
        }
    }

    [Serializable]
    internal sealed class ThirdChainOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

        [DebuggerNonUserCode]
        internal ThirdChainOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(value);
            return new ThirdChainMiddle(next);
        }
    }

    /// <summary>
    /// Adds no text of its own. It is the entry of the third four-string chain and only forwards
    /// each argument to the wrapped curried function, so the resulting text depends entirely on
    /// that function.
    /// </summary>
    [Serializable]
    internal sealed class DigestMismatchFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner;

        [DebuggerNonUserCode]
        internal DigestMismatchFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Calls inner once and wraps the result in ThirdChainOuter.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = inner.Invoke(value);
            return new ThirdChainOuter(next);
        }
    }

    /// <summary>
    /// Leaf reached from PlcUnreachableFormatter, ending a two-argument chain.
    /// </summary>
    [Serializable]
    internal sealed class FourthChainLeaf : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;

        [DebuggerNonUserCode]
        internal FourthChainLeaf(FSharpFunc<string, string> inner)
        {
            this.inner = inner;
        }

        public override string Invoke(string value)
        {
            return inner.Invoke(value);
        }
    }

    /// <summary>
    /// Entry of a two-argument chain. Like DigestMismatchFormatter it adds no text itself: it
    /// applies the first string and wraps the rest in FourthChainLeaf.
    /// </summary>
    [Serializable]
    internal sealed class PlcUnreachableFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;

        [DebuggerNonUserCode]
        internal PlcUnreachableFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Partial application happens here, and the returned FourthChainLeaf waits for the second
        /// string.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = inner.Invoke(value);
            return new FourthChainLeaf(next);
        }
    }

    /// <summary>
    /// Predicate over contention items that keeps those whose ContendedByPlcLadderFlag is true and
    /// rejects those with the flag false. It holds no state.
    /// </summary>
    [Serializable]
    internal sealed class ContendedSlotFilter : FSharpFunc<XgtFieldbus.XgtSlotContentionItem, bool>
    {
        [DebuggerNonUserCode]
        internal ContendedSlotFilter()
        {
        }

        public override bool Invoke(XgtFieldbus.XgtSlotContentionItem item)
        {
            return item.ContendedByPlcLadderFlag;
        }

        /// <summary>
        /// Shared single instance. Because the filter has no fields, one object serves every use
        /// without a new allocation.
        /// </summary>
        internal static readonly ContendedSlotFilter Instance = new ContendedSlotFilter();
    }

    /// <summary>
    /// Leaf of the two-argument chain that ContendedSlotLabeler builds over its "%s (%s)"
    /// formatter.
    /// </summary>
    [Serializable]
    internal sealed class FifthChainLeaf : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;

        [DebuggerNonUserCode]
        internal FifthChainLeaf(FSharpFunc<string, string> inner)
        {
            this.inner = inner;
        }

        public override string Invoke(string value)
        {
            return inner.Invoke(value);
        }
    }

    /// <summary>
    /// Applies the first argument, the raw address text, and wraps the waiting function in
    /// FifthChainLeaf for the device area text.
    /// </summary>
    [Serializable]
    internal sealed class FifthChainEntry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;

        [DebuggerNonUserCode]
        internal FifthChainEntry(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = inner.Invoke(value);
            return new FifthChainLeaf(next);
        }
    }

    [Serializable]
    internal sealed class ContendedSlotLabeler : FSharpFunc<XgtFieldbus.XgtSlotContentionItem, string>
    {
        [DebuggerNonUserCode]
        internal ContendedSlotLabeler()
        {
        }

        /// <summary>
        /// Builds a fresh printf formatter on every call and wraps it in FifthChainEntry. It then
        /// supplies both strings in one InvokeFast call, which applies them in order through the
        /// curried chain.
        /// </summary>
        public override string Invoke(XgtFieldbus.XgtSlotContentionItem item)
        {
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s (%s)"));
            // Example: an item with RawAddressText "M100" and DeviceAreaText "0x64" is labelled "M100
            // (0x64)".
            return FSharpFunc<string, string>.InvokeFast(new FifthChainEntry(format), item.RawAddressText, item.DeviceAreaText);
        }

        /// <summary>
        /// Shared stateless instance, like ContendedSlotFilter.Instance.
        /// </summary>
        internal static readonly ContendedSlotLabeler Instance = new ContendedSlotLabeler();
    }

    /// <summary>
    /// Leaf of the sixth chain, reached from DigestMismatchMessageFormatter via SixthChainOuter and
    /// SixthChainMiddle.
    /// </summary>
    [Serializable]
    internal sealed class SixthChainLeaf : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;

        [DebuggerNonUserCode]
        internal SixthChainLeaf(FSharpFunc<string, string> inner)
        {
            this.inner = inner;
        }

        public override string Invoke(string value)
        {
            return inner.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class SixthChainMiddle : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;

        [DebuggerNonUserCode]
        internal SixthChainMiddle(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = inner.Invoke(value);
            return new SixthChainLeaf(next);
        }
    }

    [Serializable]
    internal sealed class SixthChainOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

        [DebuggerNonUserCode]
        internal SixthChainOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(value);
            return new SixthChainMiddle(next);
        }
    }

    /// <summary>
    /// Another four-string entry with the same shape as DigestMismatchFormatter but its own chain
    /// types. It adds no text, so the message comes entirely from the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class DigestMismatchMessageFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner;

        [DebuggerNonUserCode]
        internal DigestMismatchMessageFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = inner.Invoke(value);
            return new SixthChainOuter(next);
        }
    }

    /// <summary>
    /// Maps a tuple of slot index, default text and optional override text to an optional message.
    /// A message is produced only when the slot index is non-negative and the boolean slot reads
    /// false.
    /// </summary>
    [Serializable]
    internal sealed class SlotFallbackResolver : FSharpFunc<Tuple<int, string, FSharpOption<string>>, FSharpOption<string>>
    {
        /// <summary>
        /// Session whose engine is read. It must be non-null whenever a non-negative slot arrives,
        /// since the engine is reached through it.
        /// </summary>
        public RealControlSession session;

        [DebuggerNonUserCode]
        internal SlotFallbackResolver(RealControlSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Unpacks the tuple by position. Item3 may be None, which F# represents as null.
        /// </summary>
        public override FSharpOption<string> Invoke(Tuple<int, string, FSharpOption<string>> tupledArg)
        {
            var slot = tupledArg.Item1;
            var defaultText = tupledArg.Item2;
            var overrideText = tupledArg.Item3;
            // A negative index means no slot to check: the engine is never touched and None comes
            // back.
            if (slot >= 0)
            {
                // The message belongs to the false state of the slot. For example, (3, "Door
                // open", None) with slot 3 reading false gives Some "Door open", and with override
                // Some "Guard" it gives Some "Guard".
                if (!session.engine.ReadBoolSlot(slot))
                {
                    // DefaultArg takes the override when it is Some and the default text
                    // otherwise.
                    return FSharpOption<string>.Some(Operators.DefaultArg(overrideText, defaultText));
                }
                // A slot that reads true gives None, which is the null returned here.
                return null;
            }
            return null;
        }
    }

    /// <summary>
    /// Reads an int slot from the engine given at construction. The slot index is passed in on each
    /// call, so one reader can serve several slots.
    /// </summary>
    [Serializable]
    internal sealed class HmiSysStateCodeReader : FSharpFunc<int, int>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RtHils.RtHilsEngine engine;

        [DebuggerNonUserCode]
        internal HmiSysStateCodeReader(RtHils.RtHilsEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Nothing is cached: every call reads the engine afresh.
        /// </summary>
        public override int Invoke(int slot)
        {
            return engine.ReadIntSlot(slot);
        }
    }

    /// <summary>
    /// Same shape as HmiSysStateCodeReader. It returns the raw integer from ReadIntSlot with no
    /// range check or mapping.
    /// </summary>
    [Serializable]
    internal sealed class FirstFaultCodeReader : FSharpFunc<int, int>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RtHils.RtHilsEngine engine;

        [DebuggerNonUserCode]
        internal FirstFaultCodeReader(RtHils.RtHilsEngine engine)
        {
            this.engine = engine;
        }

        public override int Invoke(int slot)
        {
            return engine.ReadIntSlot(slot);
        }
    }

    /// <summary>
    /// Boolean counterpart of the int readers. It returns ReadBoolSlot for the slot index given on
    /// each call.
    /// </summary>
    [Serializable]
    internal sealed class MathFaultSlotActiveReader : FSharpFunc<int, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RtHils.RtHilsEngine engine;

        [DebuggerNonUserCode]
        internal MathFaultSlotActiveReader(RtHils.RtHilsEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// No caching or inversion: a true slot gives true.
        /// </summary>
        public override bool Invoke(int slot)
        {
            return engine.ReadBoolSlot(slot);
        }
    }

    /// <summary>
    /// Behaves exactly like MathFaultSlotActiveReader, so which slot it reads is decided by the
    /// index the caller passes.
    /// </summary>
    [Serializable]
    internal sealed class R501SlotActiveReader : FSharpFunc<int, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RtHils.RtHilsEngine engine;

        [DebuggerNonUserCode]
        internal R501SlotActiveReader(RtHils.RtHilsEngine engine)
        {
            this.engine = engine;
        }

        public override bool Invoke(int slot)
        {
            return engine.ReadBoolSlot(slot);
        }
    }

    /// <summary>
    /// Also forwards to ReadBoolSlot, and any handling of out-of-range indices is left to the
    /// engine.
    /// </summary>
    [Serializable]
    internal sealed class EstopSlotActiveReader : FSharpFunc<int, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RtHils.RtHilsEngine engine;

        [DebuggerNonUserCode]
        internal EstopSlotActiveReader(RtHils.RtHilsEngine engine)
        {
            this.engine = engine;
        }

        public override bool Invoke(int slot)
        {
            return engine.ReadBoolSlot(slot);
        }
    }
}
