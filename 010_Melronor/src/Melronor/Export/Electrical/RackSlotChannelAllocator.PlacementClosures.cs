/*
 * Holds the function objects and the plan record that the rack slot channel allocator hands to F#
 * collection functions while it places I/O channels into module buffers. PendingKindPlan groups
 * one selected module and kind with its width, used, target and channel counts and its buffer
 * list, and gives them structural equality and a combined hash. Stateless predicates and key
 * selectors sort buffers into three groups: those with a fixed slot, those with a group key, and
 * those with neither. They find free positions through FindFirstEmptySlot and FindNextFreeSlot.
 * The nested wrapper classes pass curried string and int arguments to an inner function one at a
 * time. Other closures key channels and rows by id, or filter rows by kind, bound state and
 * deferred placement.
 */
using System;
using System.Collections.Generic;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical
{
    public static partial class RackSlotChannelAllocator
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed partial class PendingKindPlan : IEquatable<PendingKindPlan>
        {
            /// <summary>
            /// The constructor sets all seven fields once, and every one of them takes part in
            /// Equals, GetHashCode and the %+A text.
            /// </summary>
            internal readonly SelectedIoModule Selected2;
            internal readonly string Kind2;
            internal readonly int Width2;
            internal readonly int Used2;
            internal readonly int Target2;
            internal readonly int ChannelCount;
            /// <summary>
            /// The caller's list is stored without copying, so later changes to it show through
            /// Buffers and alter what Equals and GetHashCode see.
            /// </summary>
            internal readonly List<ModuleBuffer> BufferList;

            internal PendingKindPlan(
                SelectedIoModule selected,
                string kind,
                int width,
                int used,
                int target,
                int count,
                List<ModuleBuffer> buffers)
            {
                Selected2 = selected;
                Kind2 = kind;
                Width2 = width;
                Used2 = used;
                Target2 = target;
                ChannelCount = count;
                BufferList = buffers;
            }

            internal int Count => ChannelCount;

            internal List<ModuleBuffer> Buffers => BufferList;

            public override string ToString()
            {
                // The record is printed with F# structured formatting through the %+A specifier,
                // not field by field.
                var format = new PrintfFormat<FSharpFunc<PendingKindPlan, string>, Unit, string, string, PendingKindPlan>("%+A");
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PendingKindPlan, string>>(format).Invoke(this);
            }

            private static int MixHash(int hash, int value)
            {
                // Default unchecked C# arithmetic wraps on overflow, and hash >> 2 keeps the sign.
                // Worked example with hash 0 and value 5: (0 << 6) + (0 >> 2) is 0, so the result
                // is -1640531527 + 5 = -1640531522.
                return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
            }

            public override int GetHashCode()
            {
                // Fields are mixed starting from 0, in reverse declaration order. Changing the
                // order changes every hash but not equality. A null BufferList or Kind2
                // contributes 0.
                int hash = 0;
                hash = MixHash(hash, BufferList == null ? 0 : BufferList.GetHashCode());
                hash = MixHash(hash, ChannelCount);
                hash = MixHash(hash, Target2);
                hash = MixHash(hash, Used2);
                hash = MixHash(hash, Width2);
                hash = MixHash(hash, Kind2 == null ? 0 : Kind2.GetHashCode());
                hash = MixHash(hash, Selected2.GetHashCode());
                return hash;
            }

            /// <summary>
            /// A null argument is never equal. The kinds are compared with ordinal string.Equals,
            /// which is case-sensitive and treats two nulls as equal.
            /// </summary>
            public bool Equals(PendingKindPlan other)
            {
                if (other is null)
                    return false;
                // List<T> does not override Equals, so object.Equals compares BufferList by
                // reference. Two plans holding different list instances with the same contents are
                // unequal, which matches the reference-based list hash.
                return Selected2.Equals(other.Selected2)
                    && string.Equals(Kind2, other.Kind2)
                    && Width2 == other.Width2
                    && Used2 == other.Used2
                    && Target2 == other.Target2
                    && ChannelCount == other.ChannelCount
                    && object.Equals(BufferList, other.BufferList);
            }

            public override bool Equals(object obj)
            {
                // For a non-PendingKindPlan argument, "as" yields null, so the typed overload
                // returns false.
                return Equals(obj as PendingKindPlan);
            }
        }

        /// <summary>
        /// Turns each channel binding into a (ChannelUid, binding) tuple. It holds no state, so the
        /// single Instance can be shared by every caller.
        /// </summary>
        internal sealed class ChannelUidKeyer : FSharpFunc<IoChannelBindingV2, Tuple<string, IoChannelBindingV2>>
        {
            internal static readonly ChannelUidKeyer Instance = new ChannelUidKeyer();

            internal ChannelUidKeyer()
            {
            }

            public override Tuple<string, IoChannelBindingV2> Invoke(IoChannelBindingV2 c)
            {
                return new Tuple<string, IoChannelBindingV2>(c.ChannelUid, c);
            }
        }

        internal sealed class BoundKindFilter : FSharpFunc<IoChannelPlan.IoChannelRow, bool>
        {
            /// <summary>
            /// The kind every accepted row must carry. The field is public and writable, so
            /// changing it changes later results of Invoke.
            /// </summary>
            public string kind;

            internal BoundKindFilter(string kind)
            {
                this.kind = kind;
            }

            /// <summary>
            /// A row passes only when its Kind equals the captured kind ordinally and the row is
            /// Bound. Rows of the right kind that are unbound are dropped.
            /// </summary>
            public override bool Invoke(IoChannelPlan.IoChannelRow r)
            {
                return string.Equals(r.Kind, kind) && r.Bound;
            }
        }

        internal sealed class IsDigitalOutputModule : FSharpFunc<SelectedIoModule, bool>
        {
            internal static readonly IsDigitalOutputModule Instance = new IsDigitalOutputModule();

            internal IsDigitalOutputModule()
            {
            }

            /// <summary>
            /// Returns true only for a kindValue of exactly "DO". The comparison is ordinal, so
            /// "do" or " DO" are rejected.
            /// </summary>
            public override bool Invoke(SelectedIoModule m)
            {
                return string.Equals(m.kindValue, "DO");
            }
        }

        internal sealed class FreeSlotPredicate : FSharpFunc<FSharpOption<BufferSlot>, bool>
        {
            internal static readonly FreeSlotPredicate Instance = new FreeSlotPredicate();

            internal FreeSlotPredicate()
            {
            }

            /// <summary>
            /// FSharpOption represents None as null, so this is true for a slot that holds no
            /// BufferSlot and false for any Some.
            /// </summary>
            public override bool Invoke(FSharpOption<BufferSlot> option)
            {
                return option == null;
            }
        }

        /// <summary>
        /// Innermost link of the string, string, int, string chain: it applies the last string
        /// argument and returns the inner result unchanged.
        /// </summary>
        internal sealed class StringFuncClosure : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncClosure(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        internal sealed class IntStringFuncClosure : FSharpFunc<int, FSharpFunc<string, string>>
        {
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;

            internal IntStringFuncClosure(FSharpFunc<int, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Applies the int argument to the inner function and wraps the remaining
            /// string-to-string function in StringFuncClosure.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(int arg)
            {
                return new StringFuncClosure(Inner.Invoke(arg));
            }
        }

        internal sealed class StringIntStringFuncClosure : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

            internal StringIntStringFuncClosure(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Applies one string and wraps what is left in IntStringFuncClosure.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
            {
                return new IntStringFuncClosure(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Outer end of the chain. Calling it with arguments a, b, n and s runs
        /// TwoStringIntStringFuncClosure, then StringIntStringFuncClosure, then
        /// IntStringFuncClosure, then StringFuncClosure. Each step forwards one argument to the
        /// matching level of Inner, so the final string equals Inner(a)(b)(n)(s).
        /// </summary>
        internal sealed class TwoStringIntStringFuncClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

            internal TwoStringIntStringFuncClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg)
            {
                return new StringIntStringFuncClosure(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Last link of the string, string, int, int chain: it forwards the final int and returns
        /// the string produced.
        /// </summary>
        internal sealed class IntToStringClosure : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringClosure(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        internal sealed class IntIntToStringClosure : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal IntIntToStringClosure(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Applies the first int and wraps the resulting int-to-string function in
            /// IntToStringClosure.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(int arg)
            {
                return new IntToStringClosure(Inner.Invoke(arg));
            }
        }

        internal sealed class StringIntIntClosure : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal StringIntIntClosure(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
            {
                return new IntIntToStringClosure(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Each Invoke in this family forwards one argument and wraps the partial result in the
        /// next smaller class. Arguments a, b, i, j therefore give Inner(a)(b)(i)(j) after four
        /// calls.
        /// </summary>
        internal sealed class TwoStringIntIntClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

            internal TwoStringIntIntClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg)
            {
                return new StringIntIntClosure(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Same forwarding as IntToStringClosure; it belongs to a separate but identical chain of
        /// adapters for the string, string, int, int shape.
        /// </summary>
        internal sealed class IntToStringAdapter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringAdapter(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        internal sealed class IntIntToStringAdapter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal IntIntToStringAdapter(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Forwards the first int and wraps the rest in IntToStringAdapter.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(int arg)
            {
                return new IntToStringAdapter(Inner.Invoke(arg));
            }
        }

        internal sealed class StringIntIntAdapter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal StringIntIntAdapter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Forwards the second string and wraps the rest in IntIntToStringAdapter.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
            {
                return new IntIntToStringAdapter(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Entry adapter of its chain. It forwards the first string and hands back
        /// StringIntIntAdapter for the remaining three arguments.
        /// </summary>
        internal sealed class TwoStringIntIntAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

            internal TwoStringIntIntAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg)
            {
                return new StringIntIntAdapter(Inner.Invoke(arg));
            }
        }

        internal sealed class BufferSortKey : FSharpFunc<ModuleBuffer, Tuple<int, int>>
        {
            internal static readonly BufferSortKey Instance = new BufferSortKey();

            internal BufferSortKey()
            {
            }

            /// <summary>
            /// Builds a two-part sort key. Tuples compare item by item, so buffers with a fixed
            /// slot come first in slot order, grouped buffers next in group key order, and buffers
            /// with neither last. Example: slot 3 gives (0,3), group 1 gives (1,1), and a loose
            /// buffer gives (2,0), so they sort in that order.
            /// </summary>
            public override Tuple<int, int> Invoke(ModuleBuffer b)
            {
                if (b.slotOpt != null)
                    return new Tuple<int, int>(0, b.slotOpt.Value);
                if (b.groupKeyOpt != null)
                    return new Tuple<int, int>(1, b.groupKeyOpt.Value);
                return new Tuple<int, int>(2, 0);
            }
        }

        internal sealed class HasUnplacedSource : FSharpFunc<ModuleBuffer, bool>
        {
            internal static readonly HasUnplacedSource Instance = new HasUnplacedSource();

            internal HasUnplacedSource()
            {
            }

            public override bool Invoke(ModuleBuffer b)
            {
                // Only buffers with neither a slot nor a group key qualify, and only while
                // FindFirstEmptySlot still returns Some, which is a non-null option.
                if (b.slotOpt == null && b.groupKeyOpt == null)
                    return FindFirstEmptySlot(b) != null;
                return false;
            }
        }

        internal sealed class GroupBufferMatcher : FSharpFunc<ModuleBuffer, bool>
        {
            internal static readonly GroupBufferMatcher Instance = new GroupBufferMatcher();

            internal GroupBufferMatcher()
            {
            }

            public override bool Invoke(ModuleBuffer b)
            {
                // Any buffer with a group key qualifies, whether or not it also has a slot, as
                // long as it still has an empty position.
                if (b.groupKeyOpt != null)
                    return FindFirstEmptySlot(b) != null;
                return false;
            }
        }

        internal sealed class TryFindPlacement : FSharpFunc<ModuleBuffer, FSharpOption<Tuple<ModuleBuffer, int>>>
        {
            internal static readonly TryFindPlacement Instance = new TryFindPlacement();

            internal TryFindPlacement()
            {
            }

            /// <summary>
            /// The result is a Some holding the buffer and its next free slot index, or null (F#
            /// None) when the buffer already has a slot or FindNextFreeSlot finds nothing. Choose-
            /// or pick-style callers skip those buffers.
            /// </summary>
            public override FSharpOption<Tuple<ModuleBuffer, int>> Invoke(ModuleBuffer b)
            {
                // A fixed-slot buffer is never offered for placement, even if it has free
                // positions.
                if (b.slotOpt != null)
                    return null;
                FSharpOption<int> freeSlot = FindNextFreeSlot(b);
                if (freeSlot == null)
                    return null;
                return FSharpOption<Tuple<ModuleBuffer, int>>.Some(new Tuple<ModuleBuffer, int>(b, freeSlot.Value));
            }
        }

        internal sealed class KeyRowById : FSharpFunc<Tuple<IoChannelPlan.IoChannelRow, bool, FSharpOption<string>>, Tuple<string, Tuple<IoChannelPlan.IoChannelRow, bool, FSharpOption<string>>>>
        {
            internal static readonly KeyRowById Instance = new KeyRowById();

            internal KeyRowById()
            {
            }

            /// <summary>
            /// Keys a (row, flag, optional text) triple by the row's Id. The value is a new tuple
            /// with the same three items, so lookups by Id return the original flag and option
            /// unchanged.
            /// </summary>
            public override Tuple<string, Tuple<IoChannelPlan.IoChannelRow, bool, FSharpOption<string>>> Invoke(Tuple<IoChannelPlan.IoChannelRow, bool, FSharpOption<string>> tupledArg)
            {
                IoChannelPlan.IoChannelRow row = tupledArg.Item1;
                return new Tuple<string, Tuple<IoChannelPlan.IoChannelRow, bool, FSharpOption<string>>>(
                    row.Id,
                    new Tuple<IoChannelPlan.IoChannelRow, bool, FSharpOption<string>>(row, tupledArg.Item2, tupledArg.Item3));
            }
        }

        /// <summary>
        /// Picks deferred rows that still need placing. The set and dictionary are the caller's
        /// own, held by reference, so ids the caller adds between calls affect later results.
        /// </summary>
        internal sealed class IsUnplacedDeferredRow : FSharpFunc<Tuple<IoChannelPlan.IoChannelRow, bool, FSharpOption<string>>, bool>
        {
            public HashSet<string> placedDeferredIds;
            public Dictionary<string, IoChannelPlan.IoChannelRow> partnerInMutex;

            internal IsUnplacedDeferredRow(HashSet<string> placedDeferredIds, Dictionary<string, IoChannelPlan.IoChannelRow> partnerInMutex)
            {
                this.placedDeferredIds = placedDeferredIds;
                this.partnerInMutex = partnerInMutex;
            }

            public override bool Invoke(Tuple<IoChannelPlan.IoChannelRow, bool, FSharpOption<string>> tupledArg)
            {
                IoChannelPlan.IoChannelRow row = tupledArg.Item1;
                // The mutex-partner test comes first: a row with an entry in partnerInMutex is
                // excluded even if its Id was never placed.
                if (partnerInMutex.ContainsKey(row.Id))
                    return false;
                // Otherwise the row counts as unplaced exactly when placedDeferredIds does not yet
                // contain its Id.
                return !placedDeferredIds.Contains(row.Id);
            }
        }

        internal sealed partial class PairedSlotPredicate : FSharpFunc<ModuleBuffer, bool>
        {
            /// <summary>
            /// Public and writable like the other captured fields in this file, so a caller can
            /// change it after construction.
            /// </summary>
            public int width;

            internal PairedSlotPredicate(int width)
            {
                this.width = width;
            }
        }
    }
}
