/*
 * Supplies function objects for F# collection calls over intake Rows and Lanes. Selectors pull a
 * string or decimal out of a Row (through ReadString or entityKey) or out of a Lane. Predicates
 * filter rows by their sys, slot, of, manual and calls fields. Closures capture a Ctx, work lists,
 * sets, name lists or a dictionary and answer timing and membership questions per item. Stateless
 * types expose one Shared instance, while capturing types keep their inputs in public fields set
 * by the constructor. The CurriedStringFunction classes re-wrap curried string functions so that
 * each applied argument returns another wrapper, until a plain one-argument wrapper forwards the
 * last string.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        internal sealed partial class CurriedStringFunction1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
            /// <summary>
            /// Applies Inner to the first of four string arguments, then wraps the three-argument
            /// function it gets back in TripleApplierSlot2Alt. The remaining three arguments
            /// therefore reach Inner's result through that wrapper rather than directly.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> arg20 = Inner.Invoke(arg10);
                return new global::Melronor.Host.HostIntake.TripleApplierSlot2Alt(arg20);
            }
        }

        /// <summary>
        /// Maps a row to its "on" field as read by ReadString. It holds no fields, so callers use
        /// Shared rather than a new instance.
        /// </summary>
        [Serializable]
        internal sealed class OnValueSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, string> {
            /// <summary>
            /// The attribute makes the debugger step over this empty constructor; all behaviour
            /// lives in Invoke.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OnValueSelector() { }

            public override string Invoke(global::Melronor.Host.HostIntake.Row g)
            {
                return global::Melronor.Host.HostIntake.ReadString(g, "on");
            }
            /// <summary>
            /// Built once when the type initialises. Because the selector has no state, one
            /// instance can serve every caller and every thread.
            /// </summary>
            internal static readonly global::Melronor.Host.HostIntake.OnValueSelector Shared = new global::Melronor.Host.HostIntake.OnValueSelector();
        }

        /// <summary>
        /// Passes a row only when its "slot" value is exactly "when" or "while". string.Equals is
        /// ordinal and case-sensitive, so "When", "WHILE" or " while" all fail, and so does a null
        /// slot.
        /// </summary>
        [Serializable]
        internal sealed class WhenWhileSlotMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal WhenWhileSlotMatcher() { }

            public override bool Invoke(global::Melronor.Host.HostIntake.Row g)
            {
                string slot = global::Melronor.Host.HostIntake.ReadString(g, "slot");
                // "when" returns early, and "while" is compared only otherwise; the result is the
                // same in either order.
                if (string.Equals(slot, "when")) {
                    return true;
                }
                return string.Equals(slot, "while");
            }
            internal static readonly global::Melronor.Host.HostIntake.WhenWhileSlotMatcher Shared = new global::Melronor.Host.HostIntake.WhenWhileSlotMatcher();
        }

        /// <summary>
        /// Predicate bound to one row. A candidate passes when its "of" field equals that row's
        /// entity key with ".time" appended. For example, if entityKey(Row2) is "valve", a
        /// candidate with of = "valve.time" passes, while "valve" or "valve.Time" do not.
        /// </summary>
        [Serializable]
        internal sealed class TimeOfRowMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool> {
            /// <summary>
            /// The row is captured once, but its key is recomputed through entityKey on every
            /// Invoke, so testing n candidates calls entityKey n times.
            /// </summary>
            public global::Melronor.Host.HostIntake.Row Row2;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TimeOfRowMatcher(global::Melronor.Host.HostIntake.Row w) {
                this.Row2 = w;
            }

            public override bool Invoke(global::Melronor.Host.HostIntake.Row candidate)
            {
                // C# concatenation turns a null entity key into ".time", so in that case only
                // candidates whose "of" is exactly ".time" pass.
                return string.Equals(global::Melronor.Host.HostIntake.ReadString(candidate, "of"), global::Melronor.Host.HostIntake.entityKey(Row2) + ".time");
            }
        }

        /// <summary>
        /// Projects a lane to its Key string, for any list operation that needs a key function over
        /// lanes.
        /// </summary>
        [Serializable]
        internal sealed class LaneKeySelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, string> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LaneKeySelector2() { }

            public override string Invoke(global::Melronor.Host.HostIntake.Lane lane)
            {
                return lane.Key;
            }
            /// <summary>
            /// A single shared instance, because the selector carries no state.
            /// </summary>
            internal static readonly global::Melronor.Host.HostIntake.LaneKeySelector2 Shared = new global::Melronor.Host.HostIntake.LaneKeySelector2();
        }

        /// <summary>
        /// Projects a row to the value entityKey computes for it. This gives list operations the
        /// same key that TimeOfRowMatcher, EntityKeyMatcher and DrawableRowPredicate compare
        /// against.
        /// </summary>
        [Serializable]
        internal sealed class EntityKeySelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, string> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EntityKeySelector2() { }

            public override string Invoke(global::Melronor.Host.HostIntake.Row row)
            {
                return global::Melronor.Host.HostIntake.entityKey(row);
            }
            internal static readonly global::Melronor.Host.HostIntake.EntityKeySelector2 Shared = new global::Melronor.Host.HostIntake.EntityKeySelector2();
        }

        /// <summary>
        /// Predicate bound to one lane. A row passes only if it has at least one calls list and
        /// ListHasValue accepts the lane key against the first of those lists.
        /// </summary>
        [Serializable]
        internal sealed class LaneCallsMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool> {
            /// <summary>
            /// Captured at construction; the lane's Key is read on each Invoke.
            /// </summary>
            public global::Melronor.Host.HostIntake.Lane lane;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LaneCallsMatcher(global::Melronor.Host.HostIntake.Lane lane) {
                this.lane = lane;
            }

            public override bool Invoke(global::Melronor.Host.HostIntake.Row w)
            {
                // callsOf yields a list of string lists. Only its head is ever consulted, so
                // entries in a second or later list never make a row match.
                FSharpList<FSharpList<string>> calls = global::Melronor.Host.HostIntake.callsOf(w);
                // TailOrNull is null only for the empty F# list, so this is the non-empty test. A
                // row with no calls lists falls through to false.
                if (calls.TailOrNull != null) {
                    FSharpList<string> headAndCalls = calls.HeadOrDefault;
                    string key = lane.Key;
                    // The key goes in twice, in the argument positions ListHasValue takes, with
                    // the head list as the collection to search.
                    return global::Melronor.Host.HostIntake.ListHasValue(key, key, headAndCalls);
                }
                return false;
            }
        }

        /// <summary>
        /// Reads the row's "sys" field, which gives the same result as SysRowSelector.
        /// </summary>
        [Serializable]
        internal sealed class RowSubjectKey : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, string> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RowSubjectKey() { }

            public override string Invoke(global::Melronor.Host.HostIntake.Row w)
            {
                return global::Melronor.Host.HostIntake.ReadString(w, "sys");
            }
            internal static readonly global::Melronor.Host.HostIntake.RowSubjectKey Shared = new global::Melronor.Host.HostIntake.RowSubjectKey();
        }

        /// <summary>
        /// Tests a string against the captured set. FSharpSet compares strings ordinally, and each
        /// lookup costs time logarithmic in the set's size.
        /// </summary>
        [Serializable]
        internal sealed class HeldKeyMatch : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            /// <summary>
            /// FSharpSet is immutable, so the predicate keeps seeing the set it was built with even
            /// if the caller later derives a larger one.
            /// </summary>
            public FSharpSet<string> held;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal HeldKeyMatch(FSharpSet<string> held) {
                this.held = held;
            }

            public override bool Invoke(string value)
            {
                return held.Contains(value);
            }
        }

        /// <summary>
        /// Passes a row only when all of these hold: its sys is in controllers, it has no calls
        /// lists, "manual" is not true, and its entity key is not in drawn. RowHasTiming then
        /// decides the result.
        /// </summary>
        [Serializable]
        internal sealed class DrawableRowPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Melronor.Host.HostIntake.Ctx ctx;
            /// <summary>
            /// Entity keys to exclude. Being an immutable set captured at construction, keys added
            /// to a newer set afterwards are not seen here.
            /// </summary>
            public FSharpSet<string> drawn;
            /// <summary>
            /// Candidate sys values, searched through ListHasItem.
            /// </summary>
            public FSharpList<string> controllers;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DrawableRowPredicate(global::Melronor.Host.HostIntake.Ctx ctx, FSharpSet<string> drawn, FSharpList<string> controllers) {
                this.ctx = ctx;
                this.drawn = drawn;
                this.controllers = controllers;
            }

            public override bool Invoke(global::Melronor.Host.HostIntake.Row w)
            {
                string sys = global::Melronor.Host.HostIntake.ReadString(w, "sys");
                bool isController;
                // The sys value goes in twice, in the argument positions ListHasItem takes.
                isController = global::Melronor.Host.HostIntake.ListHasItem(sys, sys, controllers);
                // && evaluates left to right and stops at the first false test. callsOf, optBool,
                // entityKey and finally RowHasTiming therefore run only while every earlier test
                // has held.
                if (isController && global::Melronor.Host.HostIntake.callsOf(w).TailOrNull == null && !global::Melronor.Host.HostIntake.optBool(w.jsonObj, "manual") && !drawn.Contains(global::Melronor.Host.HostIntake.entityKey(w))) {
                    return global::Melronor.Host.HostIntake.RowHasTiming(ctx, w);
                }
                return false;
            }
        }

        /// <summary>
        /// Innermost layer of the four-argument chain: it forwards the last string to Inner, so the
        /// result equals calling Inner directly.
        /// </summary>
        [Serializable]
        internal sealed class StringFunctionWrapper1 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringFunctionWrapper1(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4) {
                this.Inner = clo4;
            }

            public override string Invoke(string arg40)
            {
                return Inner.Invoke(arg40);
            }
        }

        /// <summary>
        /// Applies one argument, then wraps the one-argument remainder in StringFunctionWrapper1.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunction2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringFunction2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3) {
                this.Inner = clo3;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg40 = Inner.Invoke(arg30);
                // Each call allocates a fresh wrapper; nothing is cached between invocations.
                return new global::Melronor.Host.HostIntake.StringFunctionWrapper1(arg40);
            }
        }

        /// <summary>
        /// Applies one argument and hands the two-argument remainder to CurriedStringFunction2.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunction3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringFunction3(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2) {
                this.Inner = clo2;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> arg30 = Inner.Invoke(arg20);
                return new global::Melronor.Host.HostIntake.CurriedStringFunction2(arg30);
            }
        }

        /// <summary>
        /// Outer layer of a four-argument chain. Applying a, b, c and d passes through
        /// CurriedStringFunction3, CurriedStringFunction2 and StringFunctionWrapper1, and the final
        /// value equals Inner.Invoke(a).Invoke(b).Invoke(c).Invoke(d).
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunction4 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringFunction4(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1) {
                this.Inner = clo1;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> arg20 = Inner.Invoke(arg10);
                return new global::Melronor.Host.HostIntake.CurriedStringFunction3(arg20);
            }
        }

        /// <summary>
        /// Projects a lane to its Start point and ignores End entirely.
        /// LaneBoundaryQuantitySelector prefers End when one exists.
        /// </summary>
        [Serializable]
        internal sealed class LaneQuantitySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, decimal> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LaneQuantitySelector() { }

            public override decimal Invoke(global::Melronor.Host.HostIntake.Lane lane)
            {
                return lane.Start.Point;
            }
            internal static readonly global::Melronor.Host.HostIntake.LaneQuantitySelector Shared = new global::Melronor.Host.HostIntake.LaneQuantitySelector();
        }

        /// <summary>
        /// Projects a lane to its End point when it has one, otherwise to its Start point. For
        /// example, Start 10 with End 25 gives 25, while Start 10 with no End gives 10.
        /// </summary>
        [Serializable]
        internal sealed class LaneBoundaryQuantitySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, decimal> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LaneBoundaryQuantitySelector() { }

            public override decimal Invoke(global::Melronor.Host.HostIntake.Lane lane)
            {
                FSharpOption<global::Melronor.Host.HostIntake.Boundary> end = lane.End;
                // A None FSharpOption is represented as null, so this null test is the Some check.
                if (end != null) {
                    return end.Value.Point;
                }
                return lane.Start.Point;
            }
            internal static readonly global::Melronor.Host.HostIntake.LaneBoundaryQuantitySelector Shared = new global::Melronor.Host.HostIntake.LaneBoundaryQuantitySelector();
        }

        /// <summary>
        /// Maps a row to its "sys" string; LaneControllersSelector uses it to turn matching work
        /// rows into names.
        /// </summary>
        [Serializable]
        internal sealed class SysRowSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, string> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SysRowSelector() { }

            public override string Invoke(global::Melronor.Host.HostIntake.Row w)
            {
                return global::Melronor.Host.HostIntake.ReadString(w, "sys");
            }
            internal static readonly global::Melronor.Host.HostIntake.SysRowSelector Shared = new global::Melronor.Host.HostIntake.SysRowSelector();
        }

        /// <summary>
        /// Maps a lane to a list of controller names, chosen from the captured work rows according
        /// to the lane's Key.
        /// </summary>
        [Serializable]
        internal sealed class LaneControllersSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, FSharpList<string>> {
            /// <summary>
            /// Rows searched by both HasWork and WorksForAction on each call.
            /// </summary>
            public FSharpList<global::Melronor.Host.HostIntake.Row> works;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LaneControllersSelector(FSharpList<global::Melronor.Host.HostIntake.Row> works) {
                this.works = works;
            }

            public override FSharpList<string> Invoke(global::Melronor.Host.HostIntake.Lane lane)
            {
                // When HasWork accepts the lane key, the answer comes from the key itself, and the
                // work rows are not mapped.
                if (global::Melronor.Host.HostIntake.HasWork(works, lane.Key)) {
                    // Returns a one-element list holding the first component of
                    // splitKey(lane.Key).
                    return FSharpList<string>.Cons(global::Melronor.Host.HostIntake.splitKey(lane.Key).Item1, FSharpList<string>.Empty);
                }
                // Otherwise returns the "sys" of each row that WorksForAction returns, in the same
                // order. Duplicates are kept, and the list may be empty.
                return ListModule.Map(global::Melronor.Host.HostIntake.SysRowSelector.Shared, global::Melronor.Host.HostIntake.WorksForAction(works, lane.Key));
            }
        }

        /// <summary>
        /// Passes rows for which optBool does not report "manual" as true.
        /// </summary>
        [Serializable]
        internal sealed class NotManualPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal NotManualPredicate() { }

            public override bool Invoke(global::Melronor.Host.HostIntake.Row w)
            {
                return !global::Melronor.Host.HostIntake.optBool(w.jsonObj, "manual");
            }
            internal static readonly global::Melronor.Host.HostIntake.NotManualPredicate Shared = new global::Melronor.Host.HostIntake.NotManualPredicate();
        }

        /// <summary>
        /// Predicate bound to one key. It passes rows whose entityKey equals that key under
        /// ordinal, case-sensitive comparison.
        /// </summary>
        [Serializable]
        internal sealed class EntityKeyMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool> {
            public string key;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EntityKeyMatcher(string key) {
                this.key = key;
            }

            public override bool Invoke(global::Melronor.Host.HostIntake.Row row)
            {
                return string.Equals(global::Melronor.Host.HostIntake.entityKey(row), key);
            }
        }

        /// <summary>
        /// Maps an action key to a duration and counts the positive ones in a shared counter. The
        /// counter lets a caller total a list of keys and also learn how many contributed.
        /// </summary>
        [Serializable]
        internal sealed class LaneTotalCalculator : global::Microsoft.FSharp.Core.FSharpFunc<string, decimal> {
            public global::Melronor.Host.HostIntake.Ctx ctx;
            public FSharpList<global::Melronor.Host.HostIntake.Row> works;
            public FSharpList<global::Melronor.Host.HostIntake.Lane> group;
            /// <summary>
            /// A mutable cell shared with the creator. Each positive result adds one here, so the
            /// creator reads items.contents once mapping is done.
            /// </summary>
            public FSharpRef<int> items;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LaneTotalCalculator(global::Melronor.Host.HostIntake.Ctx ctx, FSharpList<global::Melronor.Host.HostIntake.Row> works, FSharpList<global::Melronor.Host.HostIntake.Lane> group, FSharpRef<int> items) {
                this.ctx = ctx;
                this.works = works;
                this.group = group;
                this.items = items;
            }

            public override decimal Invoke(string key)
            {
                // Finds the action row for the key among the captured works; the lookup uses ctx.
                FSharpOption<global::Melronor.Host.HostIntake.Row> row = global::Melronor.Host.HostIntake.FindActionRow(ctx, works, key);
                FSharpOption<decimal> projection;
                if (row != null) {
                    // rowMs measures the found row against the lane group, and it may itself yield
                    // none.
                    projection = global::Melronor.Host.HostIntake.rowMs(ctx, group, row.Value);
                }
                else {
                    // No row means no projection, which leads to a zero result below.
                    projection = null;
                }

                if (projection != null) {
                    // Only values strictly above zero count. Zero, negative or missing all return
                    // 0 and leave items unchanged. For example, keys giving 120, -5 and none
                    // return 120, 0 and 0, and items rises by one.
                    if (projection.Value > 0.0M) {
                        decimal ms = projection.Value;
                        items.contents = items.contents + 1;
                        return ms;
                    }
                }
                return 0.0M;
            }
        }

        [Serializable]
        internal sealed partial class RowTupleListSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, FSharpList<global::System.Tuple<string, string>>> {
            /// <summary>
            /// Empty constructor; the Invoke that defines this selector sits in the class's other
            /// partial part.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RowTupleListSelector() { }
            /// <summary>
            /// One shared instance, since the class declares no fields here.
            /// </summary>
            internal static readonly global::Melronor.Host.HostIntake.RowTupleListSelector Shared = new global::Melronor.Host.HostIntake.RowTupleListSelector();
        }

        /// <summary>
        /// Passes rows whose "sys" equals the captured controller, ordinally. It behaves the same
        /// as SysControllerMatcher.
        /// </summary>
        [Serializable]
        internal sealed class ControllerMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool> {
            public string controller;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ControllerMatcher(string controller) {
                this.controller = controller;
            }

            public override bool Invoke(global::Melronor.Host.HostIntake.Row o)
            {
                return string.Equals(global::Melronor.Host.HostIntake.ReadString(o, "sys"), controller);
            }
        }

        /// <summary>
        /// Maps a pair to the finish time stored under its first element. A key that is absent
        /// gives None, which is null, so it fits list operations that keep only found values.
        /// </summary>
        [Serializable]
        internal sealed class FinishLookup : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, FSharpOption<decimal>> {
            /// <summary>
            /// The dictionary is held by reference, so later writes to it are visible on the next
            /// Invoke.
            /// </summary>
            public Dictionary<string, decimal> finish;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal FinishLookup(Dictionary<string, decimal> finish) {
                this.finish = finish;
            }

            public override FSharpOption<decimal> Invoke(global::System.Tuple<string, string> tupledArg)
            {
                // Only Item1 serves as the lookup key; Item2 plays no part here.
                string key = tupledArg.Item1;
                decimal time;
                time = default(decimal);
                // TryGetValue uses the dictionary's own comparer and sets time only on success.
                if (finish.TryGetValue(key, out time)) {
                    return FSharpOption<decimal>.Some(time);
                }
                // null is how an FSharpOption None is represented.
                return null;
            }
        }

        /// <summary>
        /// Passes pairs whose second element equals the captured name, ordinally and
        /// case-sensitively; the first element is ignored.
        /// </summary>
        [Serializable]
        internal sealed class TupleNameMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, bool> {
            public string name;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TupleNameMatcher(string name) {
                this.name = name;
            }

            public override bool Invoke(global::System.Tuple<string, string> tupledArg)
            {
                string dev = tupledArg.Item2;
                return string.Equals(dev, name);
            }
        }

        /// <summary>
        /// Keeps the decimal half of a (long, decimal) pair, such as the values derivedTime
        /// produces, and drops the long.
        /// </summary>
        [Serializable]
        internal sealed class TupleDecimalSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<long, decimal>, decimal> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TupleDecimalSelector() { }

            public override decimal Invoke(global::System.Tuple<long, decimal> tupledArg)
            {
                return tupledArg.Item2;
            }
            internal static readonly global::Melronor.Host.HostIntake.TupleDecimalSelector Shared = new global::Melronor.Host.HostIntake.TupleDecimalSelector();
        }

        /// <summary>
        /// Maps each lane to derivedTime under the captured rules. The result is an optional (long,
        /// decimal) pair, and a None result is null.
        /// </summary>
        [Serializable]
        internal sealed class LaneDerivedTimeSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, FSharpOption<global::System.Tuple<long, decimal>>> {
            /// <summary>
            /// Rules captured at construction and passed unchanged to every derivedTime call.
            /// </summary>
            public global::Melronor.Host.HostIntake.IntakeRules r;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LaneDerivedTimeSelector(global::Melronor.Host.HostIntake.IntakeRules r) {
                this.r = r;
            }

            public override FSharpOption<global::System.Tuple<long, decimal>> Invoke(global::Melronor.Host.HostIntake.Lane lane)
            {
                return global::Melronor.Host.HostIntake.derivedTime(r, lane);
            }
        }

        /// <summary>
        /// Innermost layer of the five-argument chain: it forwards the last string to Inner
        /// unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringFunctionWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringFunctionWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo5) {
                this.Inner = clo5;
            }

            public override string Invoke(string arg50)
            {
                return Inner.Invoke(arg50);
            }
        }

        /// <summary>
        /// Applies one argument and wraps the remainder in StringFunctionWrapper2.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunction5 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringFunction5(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo4) {
                this.Inner = clo4;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg40)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg50 = Inner.Invoke(arg40);
                return new global::Melronor.Host.HostIntake.StringFunctionWrapper2(arg50);
            }
        }

        /// <summary>
        /// Applies one argument and hands the remainder to CurriedStringFunction5.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunction6 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringFunction6(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo3) {
                this.Inner = clo3;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg30)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> arg40 = Inner.Invoke(arg30);
                return new global::Melronor.Host.HostIntake.CurriedStringFunction5(arg40);
            }
        }

        /// <summary>
        /// Applies one argument and hands the remainder to CurriedStringFunction6.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunction7 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringFunction7(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo2) {
                this.Inner = clo2;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg20)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> arg30 = Inner.Invoke(arg20);
                return new global::Melronor.Host.HostIntake.CurriedStringFunction6(arg30);
            }
        }

        /// <summary>
        /// Outer layer of a five-argument chain. Each argument applied peels one layer through 7,
        /// 6, 5 and StringFunctionWrapper2, and the final value equals applying Inner to all five
        /// strings in order.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunction8 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringFunction8(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> clo1) {
                this.Inner = clo1;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Invoke(string arg10)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> arg20 = Inner.Invoke(arg10);
                return new global::Melronor.Host.HostIntake.CurriedStringFunction7(arg20);
            }
        }

        /// <summary>
        /// Passes any string that is not exactly "". A null input also passes, because
        /// string.Equals(null, "") is false.
        /// </summary>
        [Serializable]
        internal sealed class NonEmptyStringPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal NonEmptyStringPredicate() { }

            public override bool Invoke(string r)
            {
                return !string.Equals(r, "");
            }
            internal static readonly global::Melronor.Host.HostIntake.NonEmptyStringPredicate Shared = new global::Melronor.Host.HostIntake.NonEmptyStringPredicate();
        }

        /// <summary>
        /// Gives derivedTime only for the lane whose Key equals the captured key, and None for
        /// every other lane. It suits a pick or choose over lanes that should find that one lane.
        /// </summary>
        [Serializable]
        internal sealed class EntityLanePicker : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Lane, FSharpOption<global::System.Tuple<long, decimal>>> {
            public global::Melronor.Host.HostIntake.Ctx ctx;
            public string key;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EntityLanePicker(global::Melronor.Host.HostIntake.Ctx ctx, string key) {
                this.ctx = ctx;
                this.key = key;
            }

            public override FSharpOption<global::System.Tuple<long, decimal>> Invoke(global::Melronor.Host.HostIntake.Lane lane)
            {
                // Ordinal, case-sensitive match, and derivedTime runs only on a match.
                if (string.Equals(lane.Key, key)) {
                    // Uses the rules held in the captured context's Rules2.
                    return global::Melronor.Host.HostIntake.derivedTime(ctx.Rules2, lane);
                }
                return null;
            }
        }

        /// <summary>
        /// Maps a row to its "name" field through ReadString.
        /// </summary>
        [Serializable]
        internal sealed class NameSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, string> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal NameSelector2() { }

            public override string Invoke(global::Melronor.Host.HostIntake.Row w)
            {
                return global::Melronor.Host.HostIntake.ReadString(w, "name");
            }
            internal static readonly global::Melronor.Host.HostIntake.NameSelector2 Shared = new global::Melronor.Host.HostIntake.NameSelector2();
        }

        /// <summary>
        /// Passes rows whose "sys" equals the captured controller and that are not marked manual.
        /// </summary>
        [Serializable]
        internal sealed class AutoControllerPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool> {
            public string controller;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal AutoControllerPredicate(string controller) {
                this.controller = controller;
            }

            public override bool Invoke(global::Melronor.Host.HostIntake.Row w)
            {
                // The manual flag is read only once sys matches, so rows for other controllers
                // never reach optBool.
                if (string.Equals(global::Melronor.Host.HostIntake.ReadString(w, "sys"), controller)) {
                    return !global::Melronor.Host.HostIntake.optBool(w.jsonObj, "manual");
                }
                return false;
            }
        }

        /// <summary>
        /// Passes rows whose "sys" equals the captured controller under ordinal comparison. A null
        /// sys matches only a null controller.
        /// </summary>
        [Serializable]
        internal sealed class SysControllerMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostIntake.Row, bool> {
            public string controller;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SysControllerMatcher(string controller) {
                this.controller = controller;
            }

            public override bool Invoke(global::Melronor.Host.HostIntake.Row o)
            {
                return string.Equals(global::Melronor.Host.HostIntake.ReadString(o, "sys"), controller);
            }
        }

        /// <summary>
        /// Passes a (controller, dev) pair only when both parts are accepted against the captured
        /// names list.
        /// </summary>
        [Serializable]
        internal sealed class NamesMembershipPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, bool> {
            public FSharpList<string> names;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal NamesMembershipPredicate(FSharpList<string> names) {
                this.names = names;
            }

            public override bool Invoke(global::System.Tuple<string, string> tupledArg)
            {
                string controller = tupledArg.Item1;
                string dev = tupledArg.Item2;
                // ContainsItem2 checks the controller first, and ContainsEntry2 runs only if that
                // succeeds; each receives its value twice along with the names.
                if (global::Melronor.Host.HostIntake.ContainsItem2(controller, controller, names)) {
                    return global::Melronor.Host.HostIntake.ContainsEntry2(dev, dev, names);
                }
                return false;
            }
        }
    }
}
