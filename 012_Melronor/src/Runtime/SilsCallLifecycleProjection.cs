/*
 * Gives two immutable lifecycle value types a field-by-field ordering, equality and hashing, and
 * defines small function objects that pick keys from, or test conditions on, requests, entries,
 * bindings, commands and receipts. Plan is compared, tested for equality and hashed over twelve
 * fields. CommitResult bundles a final State with entry, receipt and event lists, and follows the
 * same pattern over four fields. Every ordering is lexicographic: the first field that differs
 * decides the result. Each hash mixes the same fields that equality tests, so equal values hash
 * alike. The function objects are FSharpFunc subclasses; the stateless ones expose one shared
 * Instance, and the rest carry a captured request, run id or device id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Rt;
namespace Melronor.Runtime
{
public static partial class SilsCallLifecycle
{
        public sealed partial class Plan : IEquatable<Plan>, System.Collections.IStructuralEquatable, IComparable<Plan>, IComparable, System.Collections.IStructuralComparable
        {
                /// <summary>
                /// Orders two plans field by field in this order: CurrentState, ScanNumber,
                /// DeviceMap, Entries2, RunIds, DeviceIds, AbortIds, Bindings, AbortBindings,
                /// Aliases, ReceiptList, EventList. The first field whose comparison is non-zero
                /// gives the result, and later fields are not looked at. A field added to Plan must
                /// go into this chain, into the comparer overload below, into both Equals overloads
                /// and into the hash, or ordering and equality will stop agreeing.
                /// </summary>
                public int CompareTo(Plan obj)
                {
                    // The flag is true when exactly one side is null. That case is settled before
                    // any field is read, so no field is dereferenced on a null plan.
                    bool flag = (this == null) != ((object)obj == null);
                    int result;
                    if (flag)
                    {
                        // A non-null plan ranks after a null one. Comparing a plan with null gives
                        // 1, so nulls sort first.
                        result = (object)obj == null ? 1 : -1;
                    }
                    else if ((object)this == null)
                    {
                        // Both sides null counts as equal, which keeps the nested field chain from
                        // running on null references.
                        result = 0;
                    }
                    else
                    {
                        // CurrentState is the primary key, so plans in different states order by
                        // state alone, whatever their scan numbers or collections hold.
                        int num = Operators.Compare<State>(CurrentState, obj.CurrentState);
                        // Each field uses the same pair of tests: a negative result returns at
                        // once, a positive one returns at once, and only zero falls through to the
                        // next field.
                        bool flag2 = num < 0;
                        if (flag2)
                        {
                            result = num;
                        }
                        else
                        {
                            bool flag3 = num > 0;
                            if (flag3)
                            {
                                result = num;
                            }
                            else
                            {
                                // ScanNumber breaks ties between plans in the same state. For
                                // example, scan numbers 4 and 7 give a negative result, and the
                                // remaining fields are not compared.
                                int num2 = Operators.Compare<long>(ScanNumber, obj.ScanNumber);
                                bool flag4 = num2 < 0;
                                if (flag4)
                                {
                                    result = num2;
                                }
                                else
                                {
                                    bool flag5 = num2 > 0;
                                    if (flag5)
                                    {
                                        result = num2;
                                    }
                                    else
                                    {
                                        // Maps are compared with the generic comparer as ordered
                                        // sequences of key and value pairs in key order. Two
                                        // device maps that differ only in the observation stored
                                        // under the smallest key are decided by that observation.
                                        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, DeviceObservation>>(LanguagePrimitives.GenericComparer, DeviceMap, obj.DeviceMap);
                                        bool flag6 = num3 < 0;
                                        if (flag6)
                                        {
                                            result = num3;
                                        }
                                        else
                                        {
                                            bool flag7 = num3 > 0;
                                            if (flag7)
                                            {
                                                result = num3;
                                            }
                                            else
                                            {
                                                // The entry lists compare lexicographically: element
                                                // by element, with a list that is a strict prefix of
                                                // the other ranking lower. For example, a list of
                                                // two entries ranks below the same two entries
                                                // followed by a third.
                                                int num4 = Operators.Compare<FSharpList<Entry>>(Entries2, obj.Entries2);
                                                bool flag8 = num4 < 0;
                                                if (flag8)
                                                {
                                                    result = num4;
                                                }
                                                else
                                                {
                                                    bool flag9 = num4 > 0;
                                                    if (flag9)
                                                    {
                                                        result = num4;
                                                    }
                                                    else
                                                    {
                                                        // Sets compare by their elements in sorted order.
                                                        // For example, {"a","c"} against {"a","b"} is
                                                        // decided at the second element, "c" against "b", so
                                                        // the first set ranks higher. An empty set ranks
                                                        // below any non-empty one.
                                                        int num5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, RunIds, obj.RunIds);
                                                        bool flag10 = num5 < 0;
                                                        if (flag10)
                                                        {
                                                            result = num5;
                                                        }
                                                        else
                                                        {
                                                            bool flag11 = num5 > 0;
                                                            if (flag11)
                                                            {
                                                                result = num5;
                                                            }
                                                            else
                                                            {
                                                                // DeviceIds is reached only when the state, scan
                                                                // number, device map, entries and run ids all match.
                                                                // It is ordered with the same sorted-element rule.
                                                                int num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, DeviceIds, obj.DeviceIds);
                                                                bool flag12 = num6 < 0;
                                                                if (flag12)
                                                                {
                                                                    result = num6;
                                                                }
                                                                else
                                                                {
                                                                    bool flag13 = num6 > 0;
                                                                    if (flag13)
                                                                    {
                                                                        result = num6;
                                                                    }
                                                                    else
                                                                    {
                                                                        // AbortIds is the last of the three string sets. Its
                                                                        // position after DeviceIds matters only for which
                                                                        // difference is reported first.
                                                                        int num7 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, AbortIds, obj.AbortIds);
                                                                        bool flag14 = num7 < 0;
                                                                        if (flag14)
                                                                        {
                                                                            result = num7;
                                                                        }
                                                                        else
                                                                        {
                                                                            bool flag15 = num7 > 0;
                                                                            if (flag15)
                                                                            {
                                                                                result = num7;
                                                                            }
                                                                            else
                                                                            {
                                                                                // Bindings compare lexicographically as an F# list.
                                                                                // The binding type's own comparison decides each
                                                                                // element pair.
                                                                                int num8 = Operators.Compare<FSharpList<Binding>>(Bindings, obj.Bindings);
                                                                                bool flag16 = num8 < 0;
                                                                                if (flag16)
                                                                                {
                                                                                    result = num8;
                                                                                }
                                                                                else
                                                                                {
                                                                                    bool flag17 = num8 > 0;
                                                                                    if (flag17)
                                                                                    {
                                                                                        result = num8;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // AbortBindings is reached only when every binding
                                                                                        // in the first list matched. It follows the same
                                                                                        // list rule.
                                                                                        int num9 = Operators.Compare<FSharpList<Binding>>(AbortBindings, obj.AbortBindings);
                                                                                        bool flag18 = num9 < 0;
                                                                                        if (flag18)
                                                                                        {
                                                                                            result = num9;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            bool flag19 = num9 > 0;
                                                                                            if (flag19)
                                                                                            {
                                                                                                result = num9;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // Aliases is a string-to-string map, ordered by key
                                                                                                // and then value. For example, {"x"->"1"} ranks
                                                                                                // below {"x"->"2"} because the values differ under
                                                                                                // the same key.
                                                                                                int num10 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, Aliases, obj.Aliases);
                                                                                                bool flag20 = num10 < 0;
                                                                                                if (flag20)
                                                                                                {
                                                                                                    result = num10;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    bool flag21 = num10 > 0;
                                                                                                    if (flag21)
                                                                                                    {
                                                                                                        result = num10;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // Command receipts are compared as a list, and only
                                                                                                        // after all the structural fields above are equal.
                                                                                                        int num11 = Operators.Compare<FSharpList<CommandReceipt>>(ReceiptList, obj.ReceiptList);
                                                                                                        bool flag22 = num11 < 0;
                                                                                                        if (flag22)
                                                                                                        {
                                                                                                            result = num11;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            bool flag23 = num11 > 0;
                                                                                                            if (flag23)
                                                                                                            {
                                                                                                                result = num11;
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // EventList is the final tiebreaker. Two plans that
                                                                                                                // differ only in their events are ordered by the
                                                                                                                // first differing event.
                                                                                                                int num12 = Operators.Compare<FSharpList<Event>>(EventList, obj.EventList);
                                                                                                                bool flag24 = num12 < 0;
                                                                                                                if (flag24)
                                                                                                                {
                                                                                                                    result = num12;
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    bool flag25 = num12 > 0;
                                                                                                                    if (flag25)
                                                                                                                    {
                                                                                                                        result = num12;
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        // Zero here means all twelve fields compared equal.
                                                                                                                        // This matches Equals, which tests the same twelve
                                                                                                                        // fields.
                                                                                                                        result = 0;
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return result;
                }

                /// <summary>
                /// Non-generic entry point used by untyped sorting. The cast throws
                /// InvalidCastException for a non-Plan argument. A null argument casts to null and
                /// reaches the typed overload, which returns 1.
                /// </summary>
                public int CompareTo(object obj)
                {
                    return CompareTo((Plan)obj);
                }

                /// <summary>
                /// Same ordering and field order as the typed CompareTo, but the supplied comparer
                /// is passed down into every nested field comparison. Nested values are ordered by
                /// that comparer instead of the default generic one.
                /// </summary>
                public int CompareTo(object obj, System.Collections.IComparer comp)
                {
                    // The cast runs before the null test, so a non-Plan argument throws here,
                    // while null passes through and is handled by the flag below.
                    Plan plan = (Plan)obj;
                    bool flag = (this == null) != ((Plan)obj == null);
                    int result;
                    if (flag)
                    {
                        result = (Plan)obj == null ? 1 : -1;
                    }
                    else if ((object)this == null)
                    {
                        result = 0;
                    }
                    else
                    {
                        // CurrentState is compared through its own structural CompareTo with the
                        // caller's comparer, rather than through Operators.Compare as in the typed
                        // overload.
                        int num = CurrentState.CompareTo(plan.CurrentState, comp);
                        bool flag2 = num < 0;
                        if (flag2)
                        {
                            result = num;
                        }
                        else
                        {
                            bool flag3 = num > 0;
                            if (flag3)
                            {
                                result = num;
                            }
                            else
                            {
                                // The long scan number needs no comparer and is compared directly,
                                // exactly as in the typed overload.
                                int num2 = Operators.Compare<long>(ScanNumber, plan.ScanNumber);
                                bool flag4 = num2 < 0;
                                if (flag4)
                                {
                                    result = num2;
                                }
                                else
                                {
                                    bool flag5 = num2 > 0;
                                    if (flag5)
                                    {
                                        result = num2;
                                    }
                                    else
                                    {
                                        // The caller's comparer replaces the default generic
                                        // comparer used for maps in the typed overload, and
                                        // applies to the observations inside the map.
                                        int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, DeviceObservation>>(comp, DeviceMap, plan.DeviceMap);
                                        bool flag6 = num3 < 0;
                                        if (flag6)
                                        {
                                            result = num3;
                                        }
                                        else
                                        {
                                            bool flag7 = num3 > 0;
                                            if (flag7)
                                            {
                                                result = num3;
                                            }
                                            else
                                            {
                                                // The list's structural CompareTo walks both lists
                                                // and hands each entry pair to the same comparer.
                                                int num4 = Entries2.CompareTo(plan.Entries2, comp);
                                                bool flag8 = num4 < 0;
                                                if (flag8)
                                                {
                                                    result = num4;
                                                }
                                                else
                                                {
                                                    bool flag9 = num4 > 0;
                                                    if (flag9)
                                                    {
                                                        result = num4;
                                                    }
                                                    else
                                                    {
                                                        // The three string sets are compared with the
                                                        // caller's comparer, in the same order as the typed
                                                        // overload: RunIds, then DeviceIds, then AbortIds.
                                                        int num5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, RunIds, plan.RunIds);
                                                        bool flag10 = num5 < 0;
                                                        if (flag10)
                                                        {
                                                            result = num5;
                                                        }
                                                        else
                                                        {
                                                            bool flag11 = num5 > 0;
                                                            if (flag11)
                                                            {
                                                                result = num5;
                                                            }
                                                            else
                                                            {
                                                                int num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, DeviceIds, plan.DeviceIds);
                                                                bool flag12 = num6 < 0;
                                                                if (flag12)
                                                                {
                                                                    result = num6;
                                                                }
                                                                else
                                                                {
                                                                    bool flag13 = num6 > 0;
                                                                    if (flag13)
                                                                    {
                                                                        result = num6;
                                                                    }
                                                                    else
                                                                    {
                                                                        int num7 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, AbortIds, plan.AbortIds);
                                                                        bool flag14 = num7 < 0;
                                                                        if (flag14)
                                                                        {
                                                                            result = num7;
                                                                        }
                                                                        else
                                                                        {
                                                                            bool flag15 = num7 > 0;
                                                                            if (flag15)
                                                                            {
                                                                                result = num7;
                                                                            }
                                                                            else
                                                                            {
                                                                                // Binding lists, receipt lists and event lists all
                                                                                // use their structural CompareTo with the comparer
                                                                                // from here on.
                                                                                int num8 = Bindings.CompareTo(plan.Bindings, comp);
                                                                                bool flag16 = num8 < 0;
                                                                                if (flag16)
                                                                                {
                                                                                    result = num8;
                                                                                }
                                                                                else
                                                                                {
                                                                                    bool flag17 = num8 > 0;
                                                                                    if (flag17)
                                                                                    {
                                                                                        result = num8;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        int num9 = AbortBindings.CompareTo(plan.AbortBindings, comp);
                                                                                        bool flag18 = num9 < 0;
                                                                                        if (flag18)
                                                                                        {
                                                                                            result = num9;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            bool flag19 = num9 > 0;
                                                                                            if (flag19)
                                                                                            {
                                                                                                result = num9;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                int num10 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, Aliases, plan.Aliases);
                                                                                                bool flag20 = num10 < 0;
                                                                                                if (flag20)
                                                                                                {
                                                                                                    result = num10;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    bool flag21 = num10 > 0;
                                                                                                    if (flag21)
                                                                                                    {
                                                                                                        result = num10;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        int num11 = ReceiptList.CompareTo(plan.ReceiptList, comp);
                                                                                                        bool flag22 = num11 < 0;
                                                                                                        if (flag22)
                                                                                                        {
                                                                                                            result = num11;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            bool flag23 = num11 > 0;
                                                                                                            if (flag23)
                                                                                                            {
                                                                                                                result = num11;
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                int num12 = EventList.CompareTo(plan.EventList, comp);
                                                                                                                bool flag24 = num12 < 0;
                                                                                                                if (flag24)
                                                                                                                {
                                                                                                                    result = num12;
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    bool flag25 = num12 > 0;
                                                                                                                    if (flag25)
                                                                                                                    {
                                                                                                                        result = num12;
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        // All fields equal under the supplied comparer.
                                                                                                                        result = 0;
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return result;
                }

                /// <summary>
                /// Builds the hash by folding field hashes into an accumulator, starting with
                /// EventList and ending with CurrentState. Each step adds a constant seed, the
                /// field's hash, the accumulator shifted left by six, and the accumulator shifted
                /// right by two. The fields are the same twelve that Equals tests, so equal plans
                /// hash alike.
                /// </summary>
                public int GetHashCode(System.Collections.IEqualityComparer comp)
                {
                    // A null plan hashes to 0, which matches Equals treating two nulls as equal.
                    bool flag = (object)this == null;
                    int result;
                    if (flag)
                    {
                        result = 0;
                    }
                    else
                    {
                        int num = 0;
                        // Worked step: the accumulator starts at 0, so both shifts give 0. If the
                        // event list hashes to 10, the accumulator becomes -1640531527 + 10 =
                        // -1640531517. In the default unchecked context, later sums that pass int
                        // range wrap around rather than throw.
                        num = -1640531527 + (EventList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (ReceiptList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        // Maps and sets have no comparer-taking GetHashCode here, so they are
                        // hashed through the generic intrinsic with the same comparer.
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, Aliases) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (AbortBindings.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (Bindings.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, AbortIds) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, DeviceIds) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, RunIds) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (Entries2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, DeviceObservation>>(comp, DeviceMap) + ((num << 6) + (num >> 2)));
                        // The seed is held in a local only so the long scan number can be folded
                        // first. The mixing formula is the same as on the other lines.
                        int seed = -1640531527;
                        long num2 = ScanNumber;
                        // The 64-bit scan number is folded to 32 bits by XOR-ing its low and high
                        // halves. For 4294967299 (2^32 + 3), the low half is 3 and the high half
                        // is 1, giving 2. For -1, both halves are -1 and the XOR is 0.
                        num = seed + (((int)num2 ^ (int)(num2 >> 32)) + ((num << 6) + (num >> 2)));
                        // CurrentState is mixed in last, so it is shifted the fewest times before
                        // the result is returned.
                        num = -1640531527 + (CurrentState.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        result = num;
                    }
                    return result;
                }

                /// <summary>
                /// Default hashing uses the F# generic equality comparer, so dictionary and set
                /// lookups hash the same way as the comparer overload when given that comparer.
                /// </summary>
                public sealed override int GetHashCode()
                {
                    // Delegates to the comparer overload so both hash paths share one field order
                    // and one formula.
                    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
                }

                /// <summary>
                /// Tests the same twelve fields as CompareTo, in the same order, with the supplied
                /// comparer applied to nested values. The &amp;&amp; chain stops at the first
                /// mismatch. A null argument gives false unless this instance is null too.
                /// </summary>
                public bool Equals(Plan obj, System.Collections.IEqualityComparer comp)
                {
                    return this == null
                            ? obj == null
                            : obj != null
                            && CurrentState.Equals(obj.CurrentState, comp)
                            && ScanNumber == obj.ScanNumber
                            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, DeviceObservation>>(comp, DeviceMap, obj.DeviceMap)
                            && Entries2.Equals(obj.Entries2, comp)
                            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, RunIds, obj.RunIds)
                            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, DeviceIds, obj.DeviceIds)
                            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, AbortIds, obj.AbortIds)
                            && Bindings.Equals(obj.Bindings, comp)
                            && AbortBindings.Equals(obj.AbortBindings, comp)
                            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, Aliases, obj.Aliases)
                            && ReceiptList.Equals(obj.ReceiptList, comp)
                            && EventList.Equals(obj.EventList, comp);
                }

                /// <summary>
                /// Untyped entry point for structural equality. A null argument or a non-Plan
                /// object fails the as-cast and yields false without any field being read.
                /// </summary>
                public bool Equals(object obj, System.Collections.IEqualityComparer comp)
                {
                    Plan plan = this;
                    Plan plan2 = obj as Plan;
                    return plan2 != null && plan.Equals(plan2, comp);
                }

                /// <summary>
                /// Typed equality without an external comparer. Collections are tested with the
                /// equivalence-relation form of F# generic equality, and CurrentState and Entries2
                /// with their own Equals. The fields and their order match the comparer overload,
                /// so both overloads agree on which fields matter.
                /// </summary>
                public bool Equals(Plan obj)
                {
                    // The null-aware conditional returns true only for two nulls, and false when
                    // just one side is null.
                    return this == null
                            ? obj == null
                            : obj != null
                            && CurrentState.Equals(obj.CurrentState)
                            && ScanNumber == obj.ScanNumber
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, DeviceObservation>>(DeviceMap, obj.DeviceMap)
                            && Entries2.Equals(obj.Entries2)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(RunIds, obj.RunIds)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(DeviceIds, obj.DeviceIds)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(AbortIds, obj.AbortIds)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Binding>>(Bindings, obj.Bindings)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Binding>>(AbortBindings, obj.AbortBindings)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(Aliases, obj.Aliases)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<CommandReceipt>>(ReceiptList, obj.ReceiptList)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Event>>(EventList, obj.EventList);
                }

                /// <summary>
                /// Object.Equals override used by collections. It returns false for null and for
                /// other types, and otherwise defers to the typed Equals so that it agrees with
                /// GetHashCode.
                /// </summary>
                public sealed override bool Equals(object obj)
                {
                    Plan plan = obj as Plan;
                    return plan != null && Equals(plan);
                }
        }

        /// <summary>
        /// A four-field record pairing a final State with lists of entries, command receipts and
        /// events. The CompilationMapping indices 0 to 3 fix the field order F# tooling sees. Its
        /// ordering, equality and hashing use the fields in that same order. The type is sealed and
        /// has no setters, so its values change only by building a new instance.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class CommitResult : IEquatable<CommitResult>, System.Collections.IStructuralEquatable, IComparable<CommitResult>, IComparable, System.Collections.IStructuralComparable
        {
                /// <summary>
                /// Backing field for State, assigned once in the constructor. It is hidden from the
                /// debugger so only the property shows.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal State FinalState;

                /// <summary>
                /// Backing field exposed as Records. It is the second field in ordering and
                /// equality.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal FSharpList<Entry> EntryList;

                /// <summary>
                /// Backing field exposed as CommandReceipts. It is compared after the entry list.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal FSharpList<CommandReceipt> ReceiptList;

                /// <summary>
                /// Backing field exposed as Events. It is the last field compared and the first one
                /// hashed.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal FSharpList<Event> EventList;

                /// <summary>
                /// Field 0 of the record, the state the commit finished in. It leads every
                /// comparison.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 0)]
                public State State
                {
                        [DebuggerNonUserCode]
                        get
                        {
                                return FinalState;
                        }
                }

                /// <summary>
                /// Field 1. The public name differs from the backing field EntryList, but both
                /// refer to the same list.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 1)]
                public FSharpList<Entry> Records
                {
                        [DebuggerNonUserCode]
                        get
                        {
                                return EntryList;
                        }
                }

                /// <summary>
                /// Field 2, the receipts produced for commands.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 2)]
                public FSharpList<CommandReceipt> CommandReceipts
                {
                        [DebuggerNonUserCode]
                        get
                        {
                                return ReceiptList;
                        }
                }

                /// <summary>
                /// Field 3, the events list.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 3)]
                public FSharpList<Event> Events
                {
                        [DebuggerNonUserCode]
                        get
                        {
                                return EventList;
                        }
                }

                /// <summary>
                /// Stores the four arguments unchanged, without copying or validation. Null lists
                /// are accepted here, but the comparison and hashing methods call members on these
                /// lists and would throw on null. The DynamicDependency attribute keeps the fields
                /// and properties from being trimmed away.
                /// </summary>
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CommitResult))]
                public CommitResult(State state, FSharpList<Entry> records, FSharpList<CommandReceipt> commandReceipts, FSharpList<Event> events)
                {
                    FinalState = state;
                    EntryList = records;
                    ReceiptList = commandReceipts;
                    EventList = events;
                }

                /// <summary>
                /// Formats the record with the F# "%+A" structured printer, which lists each field
                /// by name with its value.
                /// </summary>
                public override string ToString()
                {
                    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CommitResult, string>>(new PrintfFormat<FSharpFunc<CommitResult, string>, Unit, string, string, CommitResult>("%+A")).Invoke(this);
                }

                /// <summary>
                /// Orders commit results by FinalState, then Records, then CommandReceipts, then
                /// Events. The first non-zero comparison decides. Null handling matches Plan: a
                /// null argument makes this instance rank higher, and two nulls are equal.
                /// </summary>
                public int CompareTo(CommitResult obj)
                {
                    bool flag = (this == null) != ((object)obj == null);
                    int result;
                    if (flag)
                    {
                        result = (object)obj == null ? 1 : -1;
                    }
                    else if ((object)this == null)
                    {
                        result = 0;
                    }
                    else
                    {
                        // FinalState is the primary key. Lists are only consulted when the states
                        // compare equal.
                        int num = Operators.Compare<State>(FinalState, obj.FinalState);
                        bool flag2 = num < 0;
                        if (flag2)
                        {
                            result = num;
                        }
                        else
                        {
                            bool flag3 = num > 0;
                            if (flag3)
                            {
                                result = num;
                            }
                            else
                            {
                                // Entry lists compare lexicographically. A shorter list that is a
                                // prefix of the other ranks first.
                                int num2 = Operators.Compare<FSharpList<Entry>>(EntryList, obj.EntryList);
                                bool flag4 = num2 < 0;
                                if (flag4)
                                {
                                    result = num2;
                                }
                                else
                                {
                                    bool flag5 = num2 > 0;
                                    if (flag5)
                                    {
                                        result = num2;
                                    }
                                    else
                                    {
                                        // Receipts break ties left by equal states and entry
                                        // lists.
                                        int num3 = Operators.Compare<FSharpList<CommandReceipt>>(ReceiptList, obj.ReceiptList);
                                        bool flag6 = num3 < 0;
                                        if (flag6)
                                        {
                                            result = num3;
                                        }
                                        else
                                        {
                                            bool flag7 = num3 > 0;
                                            if (flag7)
                                            {
                                                result = num3;
                                            }
                                            else
                                            {
                                                // Events are the last tiebreaker, and a zero here
                                                // means the records are fully equal.
                                                int num4 = Operators.Compare<FSharpList<Event>>(EventList, obj.EventList);
                                                bool flag8 = num4 < 0;
                                                if (flag8)
                                                {
                                                    result = num4;
                                                }
                                                else
                                                {
                                                    bool flag9 = num4 > 0;
                                                    if (flag9)
                                                    {
                                                        result = num4;
                                                    }
                                                    else
                                                    {
                                                        result = 0;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return result;
                }

                /// <summary>
                /// Untyped comparison for non-generic sorting. A non-CommitResult argument throws
                /// InvalidCastException, and null ranks below this instance.
                /// </summary>
                public int CompareTo(object obj)
                {
                    return CompareTo((CommitResult)obj);
                }

                /// <summary>
                /// Same four-field order as the typed CompareTo, but the caller's comparer is
                /// passed into the state and each list comparison.
                /// </summary>
                public int CompareTo(object obj, System.Collections.IComparer comp)
                {
                    // The cast happens before the null test, so the wrong type throws here instead
                    // of yielding a result.
                    CommitResult commitResult = (CommitResult)obj;
                    bool flag = (this == null) != ((CommitResult)obj == null);
                    int result;
                    if (flag)
                    {
                        result = (CommitResult)obj == null ? 1 : -1;
                    }
                    else if ((object)this == null)
                    {
                        result = 0;
                    }
                    else
                    {
                        // The state's structural CompareTo receives the comparer, so nested state
                        // values are ordered by it.
                        int num = FinalState.CompareTo(commitResult.FinalState, comp);
                        bool flag2 = num < 0;
                        if (flag2)
                        {
                            result = num;
                        }
                        else
                        {
                            bool flag3 = num > 0;
                            if (flag3)
                            {
                                result = num;
                            }
                            else
                            {
                                // Each list's structural CompareTo applies the comparer to its
                                // element pairs.
                                int num2 = EntryList.CompareTo(commitResult.EntryList, comp);
                                bool flag4 = num2 < 0;
                                if (flag4)
                                {
                                    result = num2;
                                }
                                else
                                {
                                    bool flag5 = num2 > 0;
                                    if (flag5)
                                    {
                                        result = num2;
                                    }
                                    else
                                    {
                                        int num3 = ReceiptList.CompareTo(commitResult.ReceiptList, comp);
                                        bool flag6 = num3 < 0;
                                        if (flag6)
                                        {
                                            result = num3;
                                        }
                                        else
                                        {
                                            bool flag7 = num3 > 0;
                                            if (flag7)
                                            {
                                                result = num3;
                                            }
                                            else
                                            {
                                                int num4 = EventList.CompareTo(commitResult.EventList, comp);
                                                bool flag8 = num4 < 0;
                                                if (flag8)
                                                {
                                                    result = num4;
                                                }
                                                else
                                                {
                                                    bool flag9 = num4 > 0;
                                                    if (flag9)
                                                    {
                                                        result = num4;
                                                    }
                                                    else
                                                    {
                                                        result = 0;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return result;
                }

                /// <summary>
                /// Folds the four field hashes with the same mixing step as Plan, in reverse field
                /// order: events, receipts, entries, then final state. The fields are exactly those
                /// Equals tests, and a null record hashes to 0.
                /// </summary>
                public int GetHashCode(System.Collections.IEqualityComparer comp)
                {
                    bool flag = (object)this == null;
                    int result;
                    if (flag)
                    {
                        result = 0;
                    }
                    else
                    {
                        int num = 0;
                        // With the accumulator at 0, the first step is just the seed plus the
                        // events hash. For an events hash of 10, that is -1640531517.
                        num = -1640531527 + (EventList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (ReceiptList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (EntryList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        // The final state is mixed in last, after three rounds of shifting the
                        // list hashes.
                        num = -1640531527 + (FinalState.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        result = num;
                    }
                    return result;
                }

                /// <summary>
                /// Default hash, computed with the F# generic equality comparer through the
                /// comparer overload.
                /// </summary>
                public sealed override int GetHashCode()
                {
                    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
                }

                /// <summary>
                /// Tests the state and then each list with the supplied comparer, stopping at the
                /// first mismatch. It returns false if only the argument is null.
                /// </summary>
                public bool Equals(CommitResult obj, System.Collections.IEqualityComparer comp)
                {
                    return this == null
                            ? obj == null
                            : obj != null
                            && FinalState.Equals(obj.FinalState, comp)
                            && EntryList.Equals(obj.EntryList, comp)
                            && ReceiptList.Equals(obj.ReceiptList, comp)
                            && EventList.Equals(obj.EventList, comp);
                }

                /// <summary>
                /// Returns false for null or for anything that is not a CommitResult. Otherwise it
                /// runs the typed comparer overload.
                /// </summary>
                public bool Equals(object obj, System.Collections.IEqualityComparer comp)
                {
                    CommitResult commitResult = this;
                    CommitResult commitResult2 = obj as CommitResult;
                    return commitResult2 != null && commitResult.Equals(commitResult2, comp);
                }

                /// <summary>
                /// Comparer-free equality. The state uses its own Equals, and the three lists use
                /// the equivalence-relation form of F# generic equality.
                /// </summary>
                public bool Equals(CommitResult obj)
                {
                    return this == null
                            ? obj == null
                            : obj != null
                            && FinalState.Equals(obj.FinalState)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Entry>>(EntryList, obj.EntryList)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<CommandReceipt>>(ReceiptList, obj.ReceiptList)
                            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Event>>(EventList, obj.EventList);
                }

                /// <summary>
                /// Object.Equals override. It agrees with the typed Equals and with GetHashCode, so
                /// instances behave as value keys in dictionaries and sets.
                /// </summary>
                public sealed override bool Equals(object obj)
                {
                    CommitResult commitResult = obj as CommitResult;
                    return commitResult != null && Equals(commitResult);
                }
        }

        /// <summary>
        /// Turns a string into its length, a colon, and the string itself. For example, "hello"
        /// becomes "5:hello" and "" becomes "0:". With length prefixes, a join of several values
        /// can be split back unambiguously: "ab" then "c" gives "2:ab1:c", while "a" then "bc"
        /// gives "1:a2:bc".
        /// </summary>
        [Serializable]
        internal sealed class LengthPrefixer : FSharpFunc<string, string>
        {
                [DebuggerNonUserCode]
                internal LengthPrefixer()
                {
                }

                /// <summary>
                /// A null value throws NullReferenceException at the Length read. Length counts
                /// UTF-16 code units, so a character outside the Basic Multilingual Plane adds 2.
                /// </summary>
                public override string Invoke(string value)
                {
                    int num = value.Length;
                    // The invariant culture keeps the digits plain, with no grouping separators,
                    // whatever the thread culture.
                    return num.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + value;
                }

                /// <summary>
                /// The selector holds no state, so one shared instance serves every caller.
                /// </summary>
                internal static readonly LengthPrefixer Instance = new LengthPrefixer();
        }

        /// <summary>
        /// Projects a key and entry pair to its string key, dropping the entry.
        /// </summary>
        [Serializable]
        internal sealed class FirstItemSelector : FSharpFunc<Tuple<string, Entry>, string>
        {
                [DebuggerNonUserCode]
                internal FirstItemSelector()
                {
                }

                /// <summary>
                /// Item1 is the string half of the pair.
                /// </summary>
                public override string Invoke(Tuple<string, Entry> tupledArg)
                {
                    return tupledArg.Item1;
                }

                /// <summary>
                /// One shared stateless instance.
                /// </summary>
                internal static readonly FirstItemSelector Instance = new FirstItemSelector();
        }

        /// <summary>
        /// Builds a three-part key from a request: its call id, the caller's work id and the
        /// caller's exec id. Tuples compare and hash structurally, so two requests give equal keys
        /// exactly when all three parts match.
        /// </summary>
        [Serializable]
        internal sealed class RequestKeySelector : FSharpFunc<Request, Tuple<string, string, int>>
        {
                [DebuggerNonUserCode]
                internal RequestKeySelector()
                {
                }

                public override Tuple<string, string, int> Invoke(Request request)
                {
                    // Field order matters when these keys are sorted: callId decides first, then
                    // callerWorkId, then callerExecId.
                    return new Tuple<string, string, int>(request.callId, request.callerWorkId, request.callerExecId);
                }

                /// <summary>
                /// Stateless, so one instance is shared.
                /// </summary>
                internal static readonly RequestKeySelector Instance = new RequestKeySelector();
        }

        /// <summary>
        /// Captures a run id so that the two-argument callExecId can be applied to single requests.
        /// Each distinct run id needs its own instance, so unlike the stateless selectors there is
        /// no shared Instance.
        /// </summary>
        [Serializable]
        internal sealed class ExecIdSelector : FSharpFunc<Request, string>
        {
                /// <summary>
                /// The run id captured at construction and passed as the first argument on every
                /// call.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public string runId;

                [DebuggerNonUserCode]
                internal ExecIdSelector(string runId)
                {
                    this.runId = runId;
                }

                /// <summary>
                /// Passes the captured run id and the request to callExecId and returns its string
                /// unchanged.
                /// </summary>
                public override string Invoke(Request request)
                {
                    return callExecId(runId, request);
                }
        }

        /// <summary>
        /// Wraps the boolean function name as a one-argument function object over strings.
        /// </summary>
        [Serializable]
        internal sealed class NameMatcher : FSharpFunc<string, bool>
        {
                [DebuggerNonUserCode]
                internal NameMatcher()
                {
                }

                public override bool Invoke(string value)
                {
                    // The result is whatever name returns for the value. This object adds no logic
                    // of its own.
                    return name(value);
                }

                internal static readonly NameMatcher Instance = new NameMatcher();
        }

        /// <summary>
        /// Same body as NameMatcher: a second wrapper that calls name on the value and returns its
        /// result.
        /// </summary>
        [Serializable]
        internal sealed class NameFilter : FSharpFunc<string, bool>
        {
                [DebuggerNonUserCode]
                internal NameFilter()
                {
                }

                public override bool Invoke(string value)
                {
                    return name(value);
                }

                internal static readonly NameFilter Instance = new NameFilter();
        }

        /// <summary>
        /// Maps a command to a pair of a flag and its command id. The flag is 0 for a CancelCall
        /// command and 1 for any other kind. When such pairs are used as a sort key, cancel
        /// commands come before all others, and ties are broken by command id.
        /// </summary>
        [Serializable]
        internal sealed class CommandCancelFlag : FSharpFunc<Command, Tuple<int, string>>
        {
                [DebuggerNonUserCode]
                internal CommandCancelFlag()
                {
                }

                public override Tuple<int, string> Invoke(Command command)
                {
                    // The kind is compared structurally against CancelCall with the F# generic
                    // equality comparer.
                    CommandKind commandKind = command.commandKind;
                    CommandKind commandKind2 = CommandKind.CancelCall;
                    int item;
                    if (commandKind.Equals(commandKind2, LanguagePrimitives.GenericEqualityComparer))
                    {
                        item = 0;
                    }
                    else
                    {
                        item = 1;
                    }
                    // Example: a cancel with id "c2" maps to (0,"c2"), and another kind with id
                    // "c1" maps to (1,"c1"). The first pair orders ahead because 0 < 1, even
                    // though "c1" < "c2".
                    return new Tuple<int, string>(item, command.commandId);
                }

                /// <summary>
                /// Stateless; one shared instance.
                /// </summary>
                internal static readonly CommandCancelFlag Instance = new CommandCancelFlag();
        }

        /// <summary>
        /// Projects a result receipt to its execId string.
        /// </summary>
        [Serializable]
        internal sealed class ResultMessageSelector : FSharpFunc<ResultReceipt, string>
        {
                [DebuggerNonUserCode]
                internal ResultMessageSelector()
                {
                }

                public override string Invoke(ResultReceipt result)
                {
                    // Returns the execId field as is, with no lookup or transformation.
                    return result.execId;
                }

                internal static readonly ResultMessageSelector Instance = new ResultMessageSelector();
        }

        /// <summary>
        /// A second function object whose body is identical: it also returns the receipt's execId.
        /// </summary>
        [Serializable]
        internal sealed class ResultMessageSelectorAlt : FSharpFunc<ResultReceipt, string>
        {
                [DebuggerNonUserCode]
                internal ResultMessageSelectorAlt()
                {
                }

                public override string Invoke(ResultReceipt result)
                {
                    return result.execId;
                }

                internal static readonly ResultMessageSelectorAlt Instance = new ResultMessageSelectorAlt();
        }

        /// <summary>
        /// Projects a request to its boolean issue field, which makes it usable as a filter
        /// predicate over requests.
        /// </summary>
        [Serializable]
        internal sealed class RequestFlagSelector : FSharpFunc<Request, bool>
        {
                [DebuggerNonUserCode]
                internal RequestFlagSelector()
                {
                }

                public override bool Invoke(Request request)
                {
                    return request.issue;
                }

                internal static readonly RequestFlagSelector Instance = new RequestFlagSelector();
        }

        /// <summary>
        /// Tests a key and entry pair against a captured request. It matches when the entry's
        /// request has the same device id as the captured request and the entry is in the Pending
        /// phase. One instance is built per request, because the captured request differs.
        /// </summary>
        [Serializable]
        internal sealed class PendingDeviceMatcher : FSharpFunc<Tuple<string, Entry>, bool>
        {
                /// <summary>
                /// The request whose device id the entries are matched against.
                /// </summary>
                public Request request;

                [DebuggerNonUserCode]
                internal PendingDeviceMatcher(Request request)
                {
                    this.request = request;
                }

                public override bool Invoke(Tuple<string, Entry> tupledArg)
                {
                    // Only the entry half of the pair is used, and the key is ignored.
                    Entry entry = tupledArg.Item2;
                    bool result;
                    // Static string.Equals compares ordinally and handles nulls: two null device
                    // ids count as equal, and one null against a value does not. A different
                    // device ends the test before the phase is read.
                    if (!string.Equals(entry.request2.deviceId4, request.deviceId4))
                    {
                        result = false;
                    }
                    else
                    {
                        Phase phase = entry.phase;
                        Phase phase2 = Phase.Pending;
                        // The phase is compared structurally with Pending. An entry on the right
                        // device but in any other phase is rejected.
                        result = phase.Equals(phase2, LanguagePrimitives.GenericEqualityComparer);
                    }
                    return result;
                }
        }

        /// <summary>
        /// Projects a binding to its deviceId2 string.
        /// </summary>
        [Serializable]
        internal sealed class BindingIdSelector : FSharpFunc<Binding, string>
        {
                [DebuggerNonUserCode]
                internal BindingIdSelector()
                {
                }

                public override string Invoke(Binding binding)
                {
                    // Returns the device id field unchanged.
                    return binding.deviceId2;
                }

                internal static readonly BindingIdSelector Instance = new BindingIdSelector();
        }

        /// <summary>
        /// Selects entries for one captured device whose isReset flag is set. Both conditions must
        /// hold, so a reset entry on another device, or a non-reset entry on this device, is
        /// rejected.
        /// </summary>
        [Serializable]
        internal sealed class DeviceEntryFilter : FSharpFunc<Entry, bool>
        {
                /// <summary>
                /// The device id captured at construction. Each device needs its own instance.
                /// </summary>
                public string deviceId;

                [DebuggerNonUserCode]
                internal DeviceEntryFilter(string deviceId)
                {
                    this.deviceId = deviceId;
                }

                public override bool Invoke(Entry entry)
                {
                    bool result;
                    // Ordinal, null-aware device match, as in PendingDeviceMatcher. A mismatch
                    // returns false without reading isReset.
                    if (!string.Equals(entry.request2.deviceId4, deviceId))
                    {
                        result = false;
                    }
                    else
                    {
                        // For a matching device, the result is exactly the entry's isReset flag.
                        result = entry.isReset;
                    }
                    return result;
                }
        }

        /// <summary>
        /// Projects a key and entry pair to its entry, the counterpart of FirstItemSelector.
        /// </summary>
        [Serializable]
        internal sealed class EntryValueSelector : FSharpFunc<Tuple<string, Entry>, Entry>
        {
                [DebuggerNonUserCode]
                internal EntryValueSelector()
                {
                }

                public override Entry Invoke(Tuple<string, Entry> tupledArg)
                {
                    // Item2 is the entry half of the pair.
                    return tupledArg.Item2;
                }

                internal static readonly EntryValueSelector Instance = new EntryValueSelector();
        }

        /// <summary>
        /// Builds a sort key from an entry: its queuedAt option, then its callExecId4. Under F#
        /// structural comparison, None (an entry with no queuedAt) orders before any Some value,
        /// and entries with equal queuedAt are ordered by exec id. For example, (None,"b") precedes
        /// (Some 5,"a"), and (Some 5,"a") precedes (Some 5,"b").
        /// </summary>
        [Serializable]
        internal sealed class EntryTimestampSelector : FSharpFunc<Entry, Tuple<FSharpOption<long>, string>>
        {
                [DebuggerNonUserCode]
                internal EntryTimestampSelector()
                {
                }

                public override Tuple<FSharpOption<long>, string> Invoke(Entry entry)
                {
                    // The option is taken as stored, so entries without a queuedAt value keep
                    // their None instead of getting a default number.
                    return new Tuple<FSharpOption<long>, string>(entry.queuedAt, entry.callExecId4);
                }

                /// <summary>
                /// Stateless; the single instance is shared by all callers.
                /// </summary>
                internal static readonly EntryTimestampSelector Instance = new EntryTimestampSelector();
        }
}
}
