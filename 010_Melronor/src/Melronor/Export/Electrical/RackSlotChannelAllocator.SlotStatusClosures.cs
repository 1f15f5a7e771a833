/*
 * Small F# function objects that the rack slot allocator passes to collection pipelines:
 * predicates over module buffers, slot options, channel rows and diagnostics, selectors that
 * project a single field or a sort key, and curried wrappers that forward arguments one at a time.
 * Most objects that capture nothing are reached through a static Shared instance. Others keep what
 * they captured (sets, maps, a kind string or an inner function) in public fields set once by the
 * constructor. In every predicate here a null FSharpOption is F#'s None.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;

namespace Melronor.Export.Electrical
{
  public static partial class RackSlotChannelAllocator
  {
    internal sealed partial class PairedSlotPredicate : FSharpFunc<RackSlotChannelAllocator.ModuleBuffer, bool>
    {
      /// <summary>
      /// True only for a buffer not yet placed whose first empty slot can begin or complete a pair.
      /// With width 8 and first empty slot 4, the result is true if slot 5 is empty. A first empty
      /// slot of 3 defers to TryFindPairSlot.
      /// </summary>
      public override bool Invoke(RackSlotChannelAllocator.ModuleBuffer b)
      {
        // A non-null slotOpt means the buffer already holds a slot, so it is excluded before any
        // search.
        if ((object) b.slotOpt != null)
          return false;
        FSharpOption<int> firstEmpty = RackSlotChannelAllocator.FindFirstEmptySlot(b);
        // A buffer with no empty slot cannot host a pair.
        if ((object) firstEmpty == null)
          return false;
        int slot = firstEmpty.Value;
        // An even start needs its odd neighbour inside the width and empty. For example, slot 6
        // with width 8 checks slots[7]. Slot 6 with width 7 fails the bound, and the later odd
        // test is false, so the result is false.
        if (slot % 2 == 0 && slot + 1 < width && (object) b.slots[slot + 1] == null)
          return true;
        // An odd first empty slot cannot start a pair here, so any Some from TryFindPairSlot
        // counts as a match.
        if (slot % 2 == 1)
          return (object) RackSlotChannelAllocator.TryFindPairSlot(b) != null;
        return false;
      }
    }

    /// <summary>
    /// Decides whether slot number s may take a module of the captured kind, given the slots
    /// already used and the slots reserved for an exact kind.
    /// </summary>
    [Serializable]
    internal sealed class FreeSlotPredicate2 : FSharpFunc<int, bool>
    {
      /// <summary>
      /// Maps a slot number to the only kind that may occupy it.
      /// </summary>
      public Dictionary<int, string> claimedExactSlots;
      public HashSet<int> usedSlots;
      public string kind;

      internal FreeSlotPredicate2(Dictionary<int, string> claimedExactSlots, HashSet<int> usedSlots, string kind)
      {
        this.claimedExactSlots = claimedExactSlots;
        this.usedSlots = usedSlots;
        this.kind = kind;
      }

      public override bool Invoke(int s)
      {
        // Used slots are rejected first, even when their exact claim matches the kind.
        if (usedSlots.Contains(s))
          return false;
        string claimedKind;
        // A claimed slot admits only the exact kind, compared ordinally and case-sensitively. With
        // {3: "AI"}, slot 3 gives true for "AI" and false for "DI".
        if (claimedExactSlots.TryGetValue(s, out claimedKind))
          return string.Equals(claimedKind, kind);
        // A slot that is neither used nor claimed is free for any kind.
        return true;
      }
    }

    [Serializable]
    internal sealed class PairingGapSlotPredicate : FSharpFunc<FSharpOption<RackSlotChannelAllocator.BufferSlot>, bool>
    {
      /// <summary>
      /// Single reusable instance, since the predicate holds no state.
      /// </summary>
      internal static readonly PairingGapSlotPredicate Shared = new PairingGapSlotPredicate();

      internal PairingGapSlotPredicate()
      {
      }

      /// <summary>
      /// Matches occupied slots whose status is exactly "PAIRING_GAP"; empty slots never match.
      /// </summary>
      public override bool Invoke(FSharpOption<RackSlotChannelAllocator.BufferSlot> slot)
      {
        if ((object) slot == null)
          return false;
        return string.Equals(slot.Value.status, "PAIRING_GAP");
      }
    }

    [Serializable]
    internal sealed class ModuleSlotArraySelector : FSharpFunc<RackSlotChannelAllocator.ModuleBuffer, FSharpOption<RackSlotChannelAllocator.BufferSlot>[]>
    {
      internal static readonly ModuleSlotArraySelector Shared = new ModuleSlotArraySelector();

      internal ModuleSlotArraySelector()
      {
      }

      /// <summary>
      /// Returns the buffer's own slots array, so whatever the caller changes in it is visible
      /// through the buffer.
      /// </summary>
      public override FSharpOption<RackSlotChannelAllocator.BufferSlot>[] Invoke(RackSlotChannelAllocator.ModuleBuffer b)
      {
        return b.slots;
      }
    }

    [Serializable]
    internal sealed class BoundSlotPredicate : FSharpFunc<FSharpOption<RackSlotChannelAllocator.BufferSlot>, bool>
    {
      internal static readonly BoundSlotPredicate Shared = new BoundSlotPredicate();

      internal BoundSlotPredicate()
      {
      }

      /// <summary>
      /// Matches occupied slots whose status is exactly "BOUND"; None slots give false.
      /// </summary>
      public override bool Invoke(FSharpOption<RackSlotChannelAllocator.BufferSlot> slot)
      {
        if ((object) slot == null)
          return false;
        return string.Equals(slot.Value.status, "BOUND");
      }
    }

    [Serializable]
    internal sealed class ModuleSlotArrayProjector : FSharpFunc<RackSlotChannelAllocator.ModuleBuffer, FSharpOption<RackSlotChannelAllocator.BufferSlot>[]>
    {
      internal static readonly ModuleSlotArrayProjector Shared = new ModuleSlotArrayProjector();

      internal ModuleSlotArrayProjector()
      {
      }

      /// <summary>
      /// Same projection as ModuleSlotArraySelector: it hands back b.slots itself.
      /// </summary>
      public override FSharpOption<RackSlotChannelAllocator.BufferSlot>[] Invoke(RackSlotChannelAllocator.ModuleBuffer b)
      {
        return b.slots;
      }
    }

    [Serializable]
    internal sealed class AddressDiagnosticMessageSelector : FSharpFunc<AddressLayoutDiagnostic, string>
    {
      internal static readonly AddressDiagnosticMessageSelector Shared = new AddressDiagnosticMessageSelector();

      internal AddressDiagnosticMessageSelector()
      {
      }

      /// <summary>
      /// Projects each diagnostic to its channelIdValue.
      /// </summary>
      public override string Invoke(AddressLayoutDiagnostic d)
      {
        return d.channelIdValue;
      }
    }

    /// <summary>
    /// Innermost link of the curried wrapper chain: it applies the last int and returns the string
    /// that Inner produces.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringDelegate : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      internal IntToStringDelegate(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int value)
      {
        return Inner.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class CurriedIntFunctionFactory : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;

      internal CurriedIntFunctionFactory(FSharpFunc<int, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies Inner to this int at once and wraps the resulting function, so each argument is
      /// consumed by Inner when it is supplied, not deferred to the final call.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int value)
      {
        FSharpFunc<int, string> next = Inner.Invoke(value);
        return new IntToStringDelegate(next);
      }
    }

    [Serializable]
    internal sealed class CurriedStringFunctionFactory : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

      internal CurriedStringFunctionFactory(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Takes a string and wraps what remains in the int,int stage.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value)
      {
        FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(value);
        return new CurriedIntFunctionFactory(next);
      }
    }

    [Serializable]
    internal sealed class CurriedStringStringFunctionFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

      internal CurriedStringStringFunctionFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Takes a string and passes the remainder to the string,int,int stage.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> next = Inner.Invoke(value);
        return new CurriedStringFunctionFactory(next);
      }
    }

    [Serializable]
    internal sealed class CurriedIntStringFunctionFactory : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>
    {
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

      internal CurriedIntStringFunctionFactory(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Takes an int; the remaining chain expects string, string, int, int.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> next = Inner.Invoke(value);
        return new CurriedStringStringFunctionFactory(next);
      }
    }

    [Serializable]
    internal sealed class CurriedIntIntStringFunctionFactory : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> Inner;

      internal CurriedIntIntStringFunctionFactory(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Takes an int ahead of the int,string,string,int,int tail.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> Invoke(int value)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> next = Inner.Invoke(value);
        return new CurriedIntStringFunctionFactory(next);
      }
    }

    [Serializable]
    internal sealed class CurriedStringIntIntStringFunctionFactory : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>
    {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>> Inner;

      internal CurriedStringIntIntStringFunctionFactory(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Takes a string; after it come int, int, string, string, int, int.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> Invoke(string value)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> next = Inner.Invoke(value);
        return new CurriedIntIntStringFunctionFactory(next);
      }
    }

    [Serializable]
    internal sealed class CurriedStringStringIntIntStringFunctionFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> Inner;

      internal CurriedStringStringIntIntStringFunctionFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Outermost wrapper. The full application order is string, string, int, int, string, string,
      /// int, int, and each step returns the next smaller wrapper until IntToStringDelegate yields
      /// the string.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>> next = Inner.Invoke(value);
        return new CurriedStringIntIntStringFunctionFactory(next);
      }
    }

    [Serializable]
    internal sealed class ModuleBufferAllocatedIndexSelector : FSharpFunc<RackSlotChannelAllocator.ModuleBuffer, int>
    {
      internal static readonly ModuleBufferAllocatedIndexSelector Shared = new ModuleBufferAllocatedIndexSelector();

      internal ModuleBufferAllocatedIndexSelector()
      {
      }

      /// <summary>
      /// Precondition: the buffer must already be placed. On None, slotOpt is null and reading
      /// Value throws.
      /// </summary>
      public override int Invoke(RackSlotChannelAllocator.ModuleBuffer b)
      {
        return b.slotOpt.Value;
      }
    }

    [Serializable]
    internal sealed class IntToStringForwarder2 : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      internal IntToStringForwarder2(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Forwards the second argument of the string-then-int chain started by
      /// StringToIntToStringCurry.
      /// </summary>
      public override string Invoke(int value)
      {
        return Inner.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class StringToIntToStringCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      internal StringToIntToStringCurry(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies the string to Inner immediately and wraps the int-to-string function it returns.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> next = Inner.Invoke(value);
        return new IntToStringForwarder2(next);
      }
    }

    [Serializable]
    internal sealed class IntToStringForwarderAlt : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      internal IntToStringForwarderAlt(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Forwards the final int for StringToIntToStringCurryAlt, with the same behaviour as
      /// IntToStringForwarder2.
      /// </summary>
      public override string Invoke(int value)
      {
        return Inner.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class StringToIntToStringCurryAlt : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      internal StringToIntToStringCurryAlt(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Same two-step string-then-int forwarding as StringToIntToStringCurry, ending in
      /// IntToStringForwarderAlt.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> next = Inner.Invoke(value);
        return new IntToStringForwarderAlt(next);
      }
    }

    [Serializable]
    internal sealed class ModuleAllocationPairSelector : FSharpFunc<ModuleAllocation, Tuple<int, int>>
    {
      internal static readonly ModuleAllocationPairSelector Shared = new ModuleAllocationPairSelector();

      internal ModuleAllocationPairSelector()
      {
      }

      /// <summary>
      /// Builds a (slot, module index) pair. Tuple compares component-wise, so as a key it orders
      /// by slot first and then by module index.
      /// </summary>
      public override Tuple<int, int> Invoke(ModuleAllocation m)
      {
        return new Tuple<int, int>(m.slotValue, m.moduleIndexValue);
      }
    }

    [Serializable]
    internal sealed class AddressDiagnosticTupleProjector : FSharpFunc<AddressLayoutDiagnostic, Tuple<int, string, string, string, string>>
    {
      internal static readonly AddressDiagnosticTupleProjector Shared = new AddressDiagnosticTupleProjector();

      internal AddressDiagnosticTupleProjector()
      {
      }

      /// <summary>
      /// Builds an ordering key in which errors come before everything else, then subcode, kind,
      /// address and logical path break ties.
      /// </summary>
      public override Tuple<int, string, string, string, string> Invoke(AddressLayoutDiagnostic d)
      {
        // "ERROR" ranks 0 and any other severity, including null, ranks 1. For example, (0, "X",
        // ...) sorts before (1, "A", ...) whatever the subcodes are.
        int severityRank = string.Equals(d.severityValue, "ERROR") ? 0 : 1;
        return new Tuple<int, string, string, string, string>(severityRank, d.subcodeValue, d.kindValue, d.addressValue, d.logicalPathValue);
      }
    }

    [Serializable]
    internal sealed class IoChannelRowIdSelector : FSharpFunc<IoChannelPlan.IoChannelRow, string>
    {
      internal static readonly IoChannelRowIdSelector Shared = new IoChannelRowIdSelector();

      internal IoChannelRowIdSelector()
      {
      }

      /// <summary>
      /// Keys channel rows by their Id.
      /// </summary>
      public override string Invoke(IoChannelPlan.IoChannelRow r)
      {
        return r.Id;
      }
    }

    [Serializable]
    internal sealed class AddressDiagnosticIsErrorPredicate : FSharpFunc<AddressLayoutDiagnostic, bool>
    {
      internal static readonly AddressDiagnosticIsErrorPredicate Shared = new AddressDiagnosticIsErrorPredicate();

      internal AddressDiagnosticIsErrorPredicate()
      {
      }

      /// <summary>
      /// Exact "ERROR" match; the predicate below is its complement, so together they split every
      /// diagnostic into two groups.
      /// </summary>
      public override bool Invoke(AddressLayoutDiagnostic d)
      {
        return string.Equals(d.severityValue, "ERROR");
      }
    }

    [Serializable]
    internal sealed class AddressDiagnosticIsNotErrorPredicate : FSharpFunc<AddressLayoutDiagnostic, bool>
    {
      internal static readonly AddressDiagnosticIsNotErrorPredicate Shared = new AddressDiagnosticIsNotErrorPredicate();

      internal AddressDiagnosticIsNotErrorPredicate()
      {
      }

      /// <summary>
      /// Every severity other than exactly "ERROR" passes, null included.
      /// </summary>
      public override bool Invoke(AddressLayoutDiagnostic d)
      {
        return !string.Equals(d.severityValue, "ERROR");
      }
    }

    [Serializable]
    internal sealed class BoundNonTextChannelPredicate : FSharpFunc<IoChannelPlan.IoChannelRow, bool>
    {
      internal static readonly BoundNonTextChannelPredicate Shared = new BoundNonTextChannelPredicate();

      internal BoundNonTextChannelPredicate()
      {
      }

      /// <summary>
      /// Keeps bound rows unless their kind is exactly "UNSUPPORTED_TEXT".
      /// </summary>
      public override bool Invoke(IoChannelPlan.IoChannelRow r)
      {
        // Unbound rows are rejected here before the kind is read.
        if (r.Bound)
          return !string.Equals(r.Kind, "UNSUPPORTED_TEXT");
        return false;
      }
    }

    [Serializable]
    internal sealed class DeclaredPlcAddressPredicate : FSharpFunc<IoChannelPlan.IoChannelRow, bool>
    {
      /// <summary>
      /// Maps a row Id to the name of the source of its address.
      /// </summary>
      public FSharpMap<string, string> basis;

      internal DeclaredPlcAddressPredicate(FSharpMap<string, string> basis)
      {
        this.basis = basis;
      }

      /// <summary>
      /// A row whose Id is absent from basis gives false. A present Id passes only when mapped to
      /// exactly "DECLARED_PLC_ADDRESS".
      /// </summary>
      public override bool Invoke(IoChannelPlan.IoChannelRow r)
      {
        FSharpOption<string> source = MapModule.TryFind<string, string>(r.Id, basis);
        return (object) source != null && string.Equals(source.Value, "DECLARED_PLC_ADDRESS");
      }
    }

    [Serializable]
    internal sealed class PositiveSizingPredicate : FSharpFunc<KindSizing, bool>
    {
      internal static readonly PositiveSizingPredicate Shared = new PositiveSizingPredicate();

      internal PositiveSizingPredicate()
      {
      }

      /// <summary>
      /// Zero and negative counts are excluded, so kinds with nothing to size drop out.
      /// </summary>
      public override bool Invoke(KindSizing s)
      {
        return s.countValue > 0;
      }
    }

    [Serializable]
    internal sealed class KindSizingNameSelector : FSharpFunc<KindSizing, string>
    {
      internal static readonly KindSizingNameSelector Shared = new KindSizingNameSelector();

      internal KindSizingNameSelector()
      {
      }

      /// <summary>
      /// Projects a sizing to the part number of its selected module.
      /// </summary>
      public override string Invoke(KindSizing s)
      {
        return s.moduleSelection.PartNumber;
      }
    }

    [Serializable]
    internal sealed class UnboundNonTextChannelPredicate : FSharpFunc<IoChannelPlan.IoChannelRow, bool>
    {
      internal static readonly UnboundNonTextChannelPredicate Shared = new UnboundNonTextChannelPredicate();

      internal UnboundNonTextChannelPredicate()
      {
      }

      /// <summary>
      /// Mirror of BoundNonTextChannelPredicate. Together they split the non-text rows by Bound,
      /// and "UNSUPPORTED_TEXT" rows pass neither.
      /// </summary>
      public override bool Invoke(IoChannelPlan.IoChannelRow r)
      {
        if (r.Bound)
          return false;
        return !string.Equals(r.Kind, "UNSUPPORTED_TEXT");
      }
    }
  }
}
