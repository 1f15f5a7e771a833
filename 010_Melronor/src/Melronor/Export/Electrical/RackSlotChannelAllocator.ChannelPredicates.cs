/*
 * Defines four stateless F# function objects used by the rack slot allocator. Two test a text
 * marker, on channel rows and on channel positions. One maps a module allocation to its channel
 * list, and one tests a sizing count. Each has a shared Instance, so callers can pass the same
 * object to F# list functions without building a new closure.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;
using IoChannelPlan = Melronor.Export.Abstractions.IoChannelPlan;

namespace Melronor.Export.Electrical
{
    public static partial class RackSlotChannelAllocator
    {
        [Serializable]
        internal sealed class UnsupportedTextRowPredicate : FSharpFunc<IoChannelPlan.IoChannelRow, bool>
        {
            internal static readonly UnsupportedTextRowPredicate Instance = new UnsupportedTextRowPredicate();

            internal UnsupportedTextRowPredicate()
            {
            }

            public override bool Invoke(IoChannelPlan.IoChannelRow r)
            {
                // Static string.Equals compares ordinally and case-sensitively, so a null Kind
                // yields false instead of throwing.
                return string.Equals(r.Kind, "UNSUPPORTED_TEXT");
            }
        }

        [Serializable]
        internal sealed class BoundChannelPredicate : FSharpFunc<ChannelPosition, bool>
        {
            internal static readonly BoundChannelPredicate Instance = new BoundChannelPredicate();

            internal BoundChannelPredicate()
            {
            }

            public override bool Invoke(ChannelPosition c)
            {
                // Same ordinal test, so a lowercase or null status counts as not bound.
                return string.Equals(c.statusValue, "BOUND");
            }
        }

        [Serializable]
        internal sealed class ModuleChannelSelector : FSharpFunc<ModuleAllocation, FSharpList<ChannelPosition>>
        {
            internal static readonly ModuleChannelSelector Instance = new ModuleChannelSelector();

            internal ModuleChannelSelector()
            {
            }

            public override FSharpList<ChannelPosition> Invoke(ModuleAllocation m)
            {
                // Hands back the module's own list reference rather than building a new list.
                return m.channelsValue;
            }
        }

        [Serializable]
        internal sealed class PositiveSizingPredicate2 : FSharpFunc<KindSizing, bool>
        {
            internal static readonly PositiveSizingPredicate2 Instance = new PositiveSizingPredicate2();

            internal PositiveSizingPredicate2()
            {
            }

            public override bool Invoke(KindSizing s)
            {
                // Strictly greater than zero, so a count of 0 or below is rejected.
                return s.countValue > 0;
            }
        }
    }
}
