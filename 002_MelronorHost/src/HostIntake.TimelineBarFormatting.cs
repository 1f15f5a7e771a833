/*
 * Turns intake rows into text lines for a report: entry, initial-state and direction lines, plus a
 * fixed-width timeline bar for each row. The classes are F# function objects handed to list
 * functions such as TryFind and Choose, so matchers act as predicates and formatters as mappers.
 * The entry, initial-state and direction formatters pass their text through echo with the
 * IntakeRules they hold. TimelineBarFormatter scales each row's t0/t1 against a finish value using
 * the floor and ceiling rounders. RowWidthCounter measures the same echoed system name that the
 * bar formatter prints.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host {
    public static partial class HostIntake {
        internal sealed partial class EntryLineFormatter : FSharpFunc<Row, string> {
            /// <summary>
            /// Builds "&lt;on key part&gt;: &lt;slot&gt; (&lt;expr&gt;)", taking the second element
            /// of splitKey on the "on" field; slot is printed without echo while the other two
            /// parts go through it.
            /// </summary>
            public override string Invoke(Row g) {
                return string.Concat(
                    HostIntake.echo(Rules, HostIntake.splitKey(HostIntake.ReadString(g, "on")).Item2),
                    ": ",
                    HostIntake.ReadString(g, "slot"),
                    " (",
                    HostIntake.echo(Rules, HostIntake.ReadString(g, "expr")),
                    ")");
            }
        }

        /// <summary>
        /// Predicate for finding the assumption that supplies a missing initial value: "of" must
        /// equal the key plus ".init" exactly, so key "pump" matches only "pump.init".
        /// </summary>
        internal sealed class InitKeyMatcher : FSharpFunc<Row, bool> {
            public string key;

            internal InitKeyMatcher(string key) {
                this.key = key;
            }

            public override bool Invoke(Row a) {
                return string.Equals(HostIntake.ReadString(a, "of"), key + ".init");
            }
        }

        internal sealed class InitEntryFormatter : FSharpFunc<Row, string> {
            public Ctx ctx;
            public IntakeRules Rules;

            internal InitEntryFormatter(Ctx ctx, IntakeRules rules) {
                this.ctx = ctx;
                this.Rules = rules;
            }

            /// <summary>
            /// Picks the initial value in priority order: an explicit "init" field on the row, then
            /// the first assumption whose "of" targets this entity, shown with its rule tag, and
            /// otherwise a fixed placeholder label.
            /// </summary>
            public override string Invoke(Row s) {
                string entityKey = HostIntake.entityKey(s);
                string init;
                FSharpOption<string> given = HostIntake.optString(s.jsonObj, "init");
                if (given != null) {
                    init = HostIntake.echo(Rules, given.Value);
                }
                else {
                    // Searches ctx.Sheet2.Assumptions3 using the entity key computed from the row,
                    // so the lookup depends on entityKey and the assumption's "of" naming
                    // agreeing.
                    FSharpOption<Row> assumed = ListModule.TryFind<Row>(new InitKeyMatcher(entityKey), ctx.Sheet2.Assumptions3);
                    if (assumed != null) {
                        Row a = assumed.Value;
                        init = string.Concat(HostIntake.echo(Rules, HostIntake.ReadString(a, "v")), " [추정 ", HostIntake.ReadString(a, "rule"), "]");
                    }
                    else {
                        init = "미상";
                    }
                }
                // Name is echoed but kind is inserted as read.
                return string.Concat(HostIntake.echo(Rules, HostIntake.ReadString(s, "name")), ": ", HostIntake.ReadString(s, "kind"), " 초기 ", init);
            }
        }

        /// <summary>
        /// Used with ListModule.Choose to keep the Some values of a list of options and drop the
        /// None entries.
        /// </summary>
        internal sealed class IdentityOption : FSharpFunc<FSharpOption<string>, FSharpOption<string>> {
            internal IdentityOption() {
            }

            public override FSharpOption<string> Invoke(FSharpOption<string> x) {
                return x;
            }

            internal static readonly IdentityOption Instance = new IdentityOption();
        }

        internal sealed class DirectionLineFormatter : FSharpFunc<Row, string> {
            public IntakeRules Rules;

            internal DirectionLineFormatter(IntakeRules rules) {
                this.Rules = rules;
            }

            public override string Invoke(Row i) {
                FSharpOption<string> addr = HostIntake.optString(i.jsonObj, "addr");
                FSharpOption<string> sym = HostIntake.optString(i.jsonObj, "sym");
                // Wraps the symbol in parentheses. With addr "0x10" and sym "main" the detail
                // becomes "0x10 (main)"; with only sym it is "(main)".
                FSharpOption<string> symText = sym == null ? null : FSharpOption<string>.Some(string.Concat("(", sym.Value, ")"));
                FSharpList<FSharpOption<string>> parts = FSharpList<FSharpOption<string>>.Cons(addr, FSharpList<FSharpOption<string>>.Cons(symText, FSharpList<FSharpOption<string>>.Empty));
                string detail = string.Join(" ", ListModule.Choose<FSharpOption<string>, string>(IdentityOption.Instance, parts));
                return string.Concat(HostIntake.echo(Rules, HostIntake.ReadString(i, "on")), " ", HostIntake.ReadString(i, "dir"), " ", HostIntake.echo(Rules, detail));
            }
        }

        internal sealed class SourceMatcher : FSharpFunc<Row, bool> {
            public Row source;

            internal SourceMatcher(Row source) {
                this.source = source;
            }

            /// <summary>
            /// Matches rows whose "src" field equals the "id" of the captured source row.
            /// </summary>
            public override bool Invoke(Row t) {
                return string.Equals(HostIntake.ReadString(t, "src"), HostIntake.ReadString(source, "id"));
            }
        }

        internal sealed class FirstAvailableDecimal : FSharpFunc<Row, FSharpOption<decimal>> {
            internal FirstAvailableDecimal() {
            }

            /// <summary>
            /// Prefers the end time t1 and falls back to the start time t0; it yields None only
            /// when both are missing.
            /// </summary>
            public override FSharpOption<decimal> Invoke(Row t) {
                FSharpOption<decimal> end = HostIntake.ReadNumberField(t, "t1");
                if (end != null) {
                    return FSharpOption<decimal>.Some(end.Value);
                }
                return HostIntake.ReadNumberField(t, "t0");
            }

            internal static readonly FirstAvailableDecimal Instance = new FirstAvailableDecimal();
        }

        internal sealed class ControllerMatcher2 : FSharpFunc<Row, bool> {
            public string system;

            internal ControllerMatcher2(string system) {
                this.system = system;
            }

            /// <summary>
            /// Requires both conditions: the name must equal the captured system and the role must
            /// be "controller".
            /// </summary>
            public override bool Invoke(Row s) {
                if (string.Equals(HostIntake.ReadString(s, "name"), system)) {
                    return string.Equals(HostIntake.ReadString(s, "role"), "controller");
                }
                return false;
            }
        }

        internal sealed class RowWidthCounter : FSharpFunc<Row, int> {
            public IntakeRules Rules;
            public FSharpList<Row> systems;

            internal RowWidthCounter(IntakeRules rules, FSharpList<Row> systems) {
                this.Rules = rules;
                this.systems = systems;
            }

            public override int Invoke(Row t) {
                // Measures the echoed system name the way TimelineBarFormatter prints it before
                // padding.
                return HostIntake.echo(Rules, HostIntake.ResolveSystemName(systems, t)).Length;
            }
        }

        /// <summary>
        /// Rounds the start position down, so a bar begins in the cell that contains its start.
        /// </summary>
        internal sealed class FloorRounder : FSharpFunc<decimal, decimal> {
            internal FloorRounder() {
            }

            public override decimal Invoke(decimal d) {
                return Math.Floor(d);
            }

            internal static readonly FloorRounder Instance = new FloorRounder();
        }

        /// <summary>
        /// Rounds the end position up, so a partly covered last cell is still filled.
        /// </summary>
        internal sealed class CeilingRounder : FSharpFunc<decimal, decimal> {
            internal CeilingRounder() {
            }

            public override decimal Invoke(decimal d) {
                return Math.Ceiling(d);
            }

            internal static readonly CeilingRounder Instance = new CeilingRounder();
        }

        internal sealed class TimelineBarFormatter : FSharpFunc<Row, string> {
            public IntakeRules Rules;
            public FSharpList<Row> systems;
            public decimal finish;
            public int width;

            internal TimelineBarFormatter(IntakeRules rules, FSharpList<Row> systems, decimal finish, int width) {
                this.Rules = rules;
                this.systems = systems;
                this.finish = finish;
                this.width = width;
            }

            public override string Invoke(Row t) {
                // The bar is always 40 cells, indexed 0 to 39, regardless of the finish value.
                char[] bar = ArrayModule.Create<char>(40, ' ');
                FSharpOption<decimal> start = HostIntake.ReadNumberField(t, "t0");
                // A row with no t0 is drawn as starting at time 0.
                decimal t0 = start == null ? 0m : start.Value;
                // Capped at 39 so that the '>' marker written at bar[p] stays inside the array.
                int p = Math.Min(HostIntake.ProgressBarWidth(finish, t0, FloorRounder.Instance), 39);
                FSharpOption<decimal> end = HostIntake.ReadNumberField(t, "t1");
                if (end != null) {
                    // Capped at 40 because the fill loop stops at q - 1; with p = 5 and q = 8 it
                    // fills cells 5, 6 and 7, and when q <= p nothing is drawn.
                    int q = Math.Min(HostIntake.ProgressBarWidth(finish, end.Value, CeilingRounder.Instance), 40);
                    for (int i = p; i <= q - 1; i++) {
                        bar[i] = '#';
                    }
                }
                else {
                    // Rows still open, with no t1, show a single marker at their start cell
                    // instead of a filled span.
                    bar[p] = '>';
                }
                // The name is padded to width + 1, so every bar starts in the same column when
                // width is at least the longest echoed name; the framed line is then passed
                // through cut120.
                return HostIntake.cut120(string.Concat(HostIntake.echo(Rules, HostIntake.ResolveSystemName(systems, t)).PadRight(width + 1), "|", new string(bar), "|"));
            }
        }
    }
}
