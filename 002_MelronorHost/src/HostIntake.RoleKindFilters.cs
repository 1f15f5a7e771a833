/*
 * Supplies small function objects that the other HostIntake code hands to F# list operations such
 * as filter, map and exists over Row values. Most of them read one field of a row through
 * ReadString and return it, or compare it ordinally with a fixed string or a captured value. A
 * group of curried binders wraps an inner curried function so that each argument, once applied,
 * yields another wrapper until the inner function has every argument. Objects with no inputs share
 * one static Instance. The others take their inputs (a controller name, a list, a set, a context)
 * in the constructor and read them on each Invoke.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// Takes three strings one at a time. Invoke applies the first string and returns the inner
    /// function's two-argument remainder as is, with no further wrapping. CurriedBinderThree builds
    /// one of these after applying its own first argument.
    /// </summary>
    sealed class CurriedBinderTwo : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction;
        [DebuggerNonUserCode]
        internal CurriedBinderTwo(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction) => this.InnerFunction = InnerFunction;
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) =>
            this.InnerFunction.Invoke(arg20);
    }

    /// <summary>
    /// Puts one more string argument in front of CurriedBinderTwo. For arguments a, b, c, d, the
    /// inner function receives a here, and the chain then passes b, c and d on in that order.
    /// </summary>
    sealed class CurriedBinderThree : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunction;
        [DebuggerNonUserCode]
        internal CurriedBinderThree(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunction) => this.InnerFunction = InnerFunction;
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) =>
            new CurriedBinderTwo(this.InnerFunction.Invoke(arg10));
    }

    /// <summary>
    /// Last stage of the chain that CurriedBinderOne builds: passes one string to the inner
    /// function and returns its string.
    /// </summary>
    sealed class ClosureStringFunc : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunction;
        [DebuggerNonUserCode]
        internal ClosureStringFunc(FSharpFunc<string, string> InnerFunction) => this.InnerFunction = InnerFunction;
        public override string Invoke(string arg30) => this.InnerFunction.Invoke(arg30);
    }

    /// <summary>
    /// Applies one string to the inner function, then wraps the one-argument function that results
    /// in ClosureStringFunc.
    /// </summary>
    sealed class CurriedBinderOne : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;
        [DebuggerNonUserCode]
        internal CurriedBinderOne(FSharpFunc<string, FSharpFunc<string, string>> InnerFunction) => this.InnerFunction = InnerFunction;
        public override FSharpFunc<string, string> Invoke(string arg20) =>
            new ClosureStringFunc(this.InnerFunction.Invoke(arg20));
    }

    /// <summary>
    /// Entry stage of a chain that takes an int first, then two strings. For example, Invoke(3),
    /// then "x", then "y" passes through CurriedBinderOne and ClosureStringFunc, and the inner
    /// function receives 3, "x" and "y" in that order.
    /// </summary>
    sealed class CurriedIntBinder : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction;
        [DebuggerNonUserCode]
        internal CurriedIntBinder(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction) => this.InnerFunction = InnerFunction;
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg10) =>
            new CurriedBinderOne(this.InnerFunction.Invoke(arg10));
    }

    /// <summary>
    /// Last stage behind CurriedBinderLast. Its body forwards one string the same way
    /// ClosureStringFunc does.
    /// </summary>
    sealed class ClosureStringPassThrough : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunction;
        [DebuggerNonUserCode]
        internal ClosureStringPassThrough(FSharpFunc<string, string> InnerFunction) => this.InnerFunction = InnerFunction;
        public override string Invoke(string arg20) => this.InnerFunction.Invoke(arg20);
    }

    /// <summary>
    /// Wraps the two-string printf function so that ActionLabelFormatter can pass it to InvokeFast.
    /// The first string is applied here and the second by ClosureStringPassThrough.
    /// </summary>
    sealed class CurriedBinderLast : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;
        [DebuggerNonUserCode]
        internal CurriedBinderLast(FSharpFunc<string, FSharpFunc<string, string>> InnerFunction) => this.InnerFunction = InnerFunction;
        public override FSharpFunc<string, string> Invoke(string arg10) =>
            new ClosureStringPassThrough(this.InnerFunction.Invoke(arg10));
    }

    /// <summary>
    /// Builds an action label from a row. The row's "of" and "why" fields, each passed through echo
    /// with the captured rules, fill the two %s slots of "%s(%s)". If echo returns its input
    /// unchanged, of="open" and why="timer" give "open(timer)".
    /// </summary>
    sealed class ActionLabelFormatter : FSharpFunc<Row, string>
    {
        public IntakeRules Rules;
        [DebuggerNonUserCode]
        internal ActionLabelFormatter(IntakeRules Rules) => this.Rules = Rules;
        public override string Invoke(Row u)
        {
            // The format is built anew on every call. PrintFormatToStringThen turns it into a
            // curried function of two strings that returns the finished text.
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s(%s)"));
            // InvokeFast applies both arguments in one call. The "of" value fills the first slot
            // and the "why" value the bracketed one, so swapping the two echo calls would swap the
            // label and its bracketed part.
            return FSharpFunc<string, string>.InvokeFast<string>(new CurriedBinderLast(format), HostIntake.echo(this.Rules, HostIntake.ReadString(u, "of")), HostIntake.echo(this.Rules, HostIntake.ReadString(u, "why")));
        }
    }

    /// <summary>
    /// Maps each row to its "line" field.
    /// </summary>
    sealed class LineFieldReader : FSharpFunc<Row, string>
    {
        [DebuggerNonUserCode]
        internal LineFieldReader() { }

        public override string Invoke(Row row) => HostIntake.ReadString(row, "line");
        /// <summary>
        /// The function holds no fields, so a single shared object serves every caller. The same
        /// holds for every other static Instance in this class.
        /// </summary>
        internal static readonly LineFieldReader Instance = new LineFieldReader();
    }

    /// <summary>
    /// Last stage of the int-string-int chain: passes the final int to the inner function.
    /// </summary>
    sealed class IntStringClosure : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunction;
        [DebuggerNonUserCode]
        internal IntStringClosure(FSharpFunc<int, string> InnerFunction) => this.InnerFunction = InnerFunction;
        public override string Invoke(int arg30) => this.InnerFunction.Invoke(arg30);
    }

    /// <summary>
    /// Applies a string, then wraps the int-taking remainder in IntStringClosure.
    /// </summary>
    sealed class ClosureStringIntBinder : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> InnerFunction;
        [DebuggerNonUserCode]
        internal ClosureStringIntBinder(FSharpFunc<string, FSharpFunc<int, string>> InnerFunction) => this.InnerFunction = InnerFunction;
        public override FSharpFunc<int, string> Invoke(string arg20) =>
            new IntStringClosure(this.InnerFunction.Invoke(arg20));
    }

    /// <summary>
    /// Curried chain of int, string, int to string. Each applied argument passes through
    /// ClosureStringIntBinder and IntStringClosure until the inner function has all three.
    /// </summary>
    sealed class CurriedIntStringInt : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> InnerFunction;
        [DebuggerNonUserCode]
        internal CurriedIntStringInt(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> InnerFunction) => this.InnerFunction = InnerFunction;
        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int arg10) =>
            new ClosureStringIntBinder(this.InnerFunction.Invoke(arg10));
    }

    /// <summary>
    /// Keeps rows whose "role" is exactly "device". The ordinal comparison is case-sensitive, so
    /// "Device" fails.
    /// </summary>
    sealed class DeviceRoleFilter2 : FSharpFunc<Row, bool>
    {
        [DebuggerNonUserCode]
        internal DeviceRoleFilter2() { }

        public override bool Invoke(Row x) => string.Equals(HostIntake.ReadString(x, "role"), "device", StringComparison.Ordinal);
        internal static readonly DeviceRoleFilter2 Instance = new DeviceRoleFilter2();
    }

    /// <summary>
    /// Maps each row to its "name" field.
    /// </summary>
    sealed class NameFieldReader : FSharpFunc<Row, string>
    {
        [DebuggerNonUserCode]
        internal NameFieldReader() { }

        public override string Invoke(Row x) => HostIntake.ReadString(x, "name");
        internal static readonly NameFieldReader Instance = new NameFieldReader();
    }

    /// <summary>
    /// Keeps rows whose "role" is exactly "controller", compared ordinally.
    /// </summary>
    sealed class ControllerRoleFilter2 : FSharpFunc<Row, bool>
    {
        [DebuggerNonUserCode]
        internal ControllerRoleFilter2() { }

        public override bool Invoke(Row x) => string.Equals(HostIntake.ReadString(x, "role"), "controller", StringComparison.Ordinal);
        internal static readonly ControllerRoleFilter2 Instance = new ControllerRoleFilter2();
    }

    /// <summary>
    /// Keeps rows whose "sys" field ordinally equals the captured controller name.
    /// </summary>
    sealed class ControllerRowFilter2 : FSharpFunc<Row, bool>
    {
        public string controller;
        [DebuggerNonUserCode]
        internal ControllerRowFilter2(string controller) => this.controller = controller;
        public override bool Invoke(Row c) => string.Equals(HostIntake.ReadString(c, "sys"), this.controller, StringComparison.Ordinal);
    }

    sealed class ManualAwareControllerFilter : FSharpFunc<Row, bool>
    {
        public string controller;
        [DebuggerNonUserCode]
        internal ManualAwareControllerFilter(string controller) => this.controller = controller;
        /// <summary>
        /// Both conditions must hold. A row whose "sys" matches is still dropped when optBool
        /// reports its "manual" flag as true. Because &amp;&amp; short-circuits, optBool runs only
        /// for rows whose "sys" matches.
        /// </summary>
        public override bool Invoke(Row w) => 
            string.Equals(HostIntake.ReadString(w, "sys"), this.controller, StringComparison.Ordinal) && !HostIntake.optBool(w.jsonObj, "manual");
    }

    /// <summary>
    /// Applies the same "sys" test as ControllerRowFilter2 to the captured controller.
    /// </summary>
    sealed class ControllerSysFilter : FSharpFunc<Row, bool>
    {
        public string controller;
        [DebuggerNonUserCode]
        internal ControllerSysFilter(string controller) => this.controller = controller;
        public override bool Invoke(Row o) => string.Equals(HostIntake.ReadString(o, "sys"), this.controller, StringComparison.Ordinal);
    }

    /// <summary>
    /// The complement of SeqKindFilter: passes every row whose "kind" is anything other than
    /// exactly "seq".
    /// </summary>
    sealed class NonSeqKindFilter : FSharpFunc<Row, bool>
    {
        [DebuggerNonUserCode]
        internal NonSeqKindFilter() { }

        public override bool Invoke(Row o) => !string.Equals(HostIntake.ReadString(o, "kind"), "seq", StringComparison.Ordinal);
        internal static readonly NonSeqKindFilter Instance = new NonSeqKindFilter();
    }

    sealed class ItemNameReader : FSharpFunc<Row, string>
    {
        [DebuggerNonUserCode]
        internal ItemNameReader() { }

        /// <summary>
        /// Maps each row to its "name" field, in the same way as NameFieldReader.
        /// </summary>
        public override string Invoke(Row w) => HostIntake.ReadString(w, "name");
        internal static readonly ItemNameReader Instance = new ItemNameReader();
    }

    sealed class NameInListFilter : FSharpFunc<string, bool>
    {
        public FSharpList<string> names;
        [DebuggerNonUserCode]
        internal NameInListFilter(FSharpList<string> names) => this.names = names;
        /// <summary>
        /// Keeps a name when ContainsName2 finds it in the captured list. The candidate name is
        /// passed as both of the first two arguments.
        /// </summary>
        public override bool Invoke(string n) => HostIntake.ContainsName2<string>(n, n, this.names);
    }

    sealed class FromToListSelector : FSharpFunc<Row, FSharpList<string>>
    {
        [DebuggerNonUserCode]
        internal FromToListSelector() { }

        /// <summary>
        /// Collects every name a row refers to: the "from" list followed by the "to" list. A name
        /// that appears in both lists appears twice in the result.
        /// </summary>
        public override FSharpList<string> Invoke(Row o) => Operators.op_Append<string>(HostIntake.stringList(o.jsonObj, "from"), HostIntake.stringList(o.jsonObj, "to"));
        internal static readonly FromToListSelector Instance = new FromToListSelector();
    }

    sealed class NotLinkedFilter : FSharpFunc<string, bool>
    {
        public FSharpSet<string> linked;
        [DebuggerNonUserCode]
        internal NotLinkedFilter(FSharpSet<string> linked) => this.linked = linked;
        /// <summary>
        /// Keeps names absent from the captured linked set. FSharpSet membership is a balanced-tree
        /// lookup, so each check grows with the logarithm of the set size.
        /// </summary>
        public override bool Invoke(string n) => !this.linked.Contains(n);
    }

    sealed class ObservedCommandFilter : FSharpFunc<Row, bool>
    {
        public string controller;
        public FSharpList<string> names;
        [DebuggerNonUserCode]
        internal ObservedCommandFilter(string controller, FSharpList<string> names)
        {
            this.controller = controller;
            this.names = names;
        }

        public override bool Invoke(Row a)
        {
            // Three conditions must all hold: "sys" equals the captured controller, "command"
            // equals the row's own "observe" field, and that command is in the captured names. The
            // first two tests short-circuit, so ContainsValue3 runs only for rows that pass both,
            // and every other row yields false.
            if (string.Equals(HostIntake.ReadString(a, "sys"), this.controller, StringComparison.Ordinal) && string.Equals(HostIntake.ReadString(a, "command"), HostIntake.ReadString(a, "observe"), StringComparison.Ordinal))
            {
                string command = HostIntake.ReadString(a, "command");
                return HostIntake.ContainsValue3<string>(command, command, this.names);
            }
            return false;
        }
    }

    sealed class OrJoinKindFilter : FSharpFunc<Row, bool>
    {
        [DebuggerNonUserCode]
        internal OrJoinKindFilter() { }

        /// <summary>
        /// Keeps rows whose "kind" is exactly "or_join".
        /// </summary>
        public override bool Invoke(Row o) => string.Equals(HostIntake.ReadString(o, "kind"), "or_join", StringComparison.Ordinal);
        internal static readonly OrJoinKindFilter Instance = new OrJoinKindFilter();
    }

    sealed class SeqKindFilter : FSharpFunc<Row, bool>
    {
        [DebuggerNonUserCode]
        internal SeqKindFilter() { }

        /// <summary>
        /// Keeps rows whose "kind" is exactly "seq".
        /// </summary>
        public override bool Invoke(Row o) => string.Equals(HostIntake.ReadString(o, "kind"), "seq", StringComparison.Ordinal);
        internal static readonly SeqKindFilter Instance = new SeqKindFilter();
    }

    sealed class EntityKeySelector3 : FSharpFunc<Row, string>
    {
        [DebuggerNonUserCode]
        internal EntityKeySelector3() { }

        /// <summary>
        /// Maps rows to their entity key. ActionSetSelector uses this to turn matching action rows
        /// into keys.
        /// </summary>
        public override string Invoke(Row row) => HostIntake.entityKey(row);
        internal static readonly EntityKeySelector3 Instance = new EntityKeySelector3();
    }

    sealed class SysMatchesRowNameFilter : FSharpFunc<Row, bool>
    {
        public Row Target;
        [DebuggerNonUserCode]
        internal SysMatchesRowNameFilter(Row Target) => this.Target = Target;
        /// <summary>
        /// Keeps rows whose "sys" equals the captured target row's "name". The target's name is
        /// read again on every call.
        /// </summary>
        public override bool Invoke(Row a) => string.Equals(HostIntake.ReadString(a, "sys"), HostIntake.ReadString(this.Target, "name"), StringComparison.Ordinal);
    }

    sealed class ActionSetSelector : FSharpFunc<Row, FSharpSet<string>>
    {
        public Sheet Sheet4;
        [DebuggerNonUserCode]
        internal ActionSetSelector(Sheet Sheet4) => this.Sheet4 = Sheet4;
        /// <summary>
        /// For a row d, takes the "actions" facts of the captured sheet, keeps those whose "sys"
        /// equals d's name, and collects their entity keys into a set. Repeated keys collapse, so
        /// two actions for "pump" with the same key give a one-element set.
        /// </summary>
        public override FSharpSet<string> Invoke(Row d) => 
            new FSharpSet<string>(ListModule.Map<Row, string>(HostIntake.EntityKeySelector3.Instance, ListModule.Filter<Row>(new HostIntake.SysMatchesRowNameFilter(d), HostIntake.facts(this.Sheet4, "actions"))));
    }

    sealed class DoubleKindFilter : FSharpFunc<Row, bool>
    {
        [DebuggerNonUserCode]
        internal DoubleKindFilter() { }

        /// <summary>
        /// Keeps rows whose "kind" is exactly "double".
        /// </summary>
        public override bool Invoke(Row d) => string.Equals(HostIntake.ReadString(d, "kind"), "double", StringComparison.Ordinal);
        internal static readonly DoubleKindFilter Instance = new DoubleKindFilter();
    }

    sealed class PairEqualityFilter : FSharpFunc<FSharpSet<string>, bool>
    {
        public Row TargetRow;
        [DebuggerNonUserCode]
        internal PairEqualityFilter(Row TargetRow) => this.TargetRow = TargetRow;
        /// <summary>
        /// True when the given set equals the set built from the target row's "a" and "b" fields.
        /// Because both are sets, {"x","y"} matches a="x", b="y" and also a="y", b="x". When a
        /// equals b, the built set has a single element.
        /// </summary>
        public override bool Invoke(FSharpSet<string> pair) => LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpSet<string>>(pair, new FSharpSet<string>(FSharpList<string>.Cons(HostIntake.ReadString(this.TargetRow, "a"), FSharpList<string>.Cons(HostIntake.ReadString(this.TargetRow, "b"), FSharpList<string>.Empty))));
    }

    sealed class NotInDoublePairsFilter : FSharpFunc<Row, bool>
    {
        public FSharpList<FSharpSet<string>> doublePairs;
        [DebuggerNonUserCode]
        internal NotInDoublePairsFilter(FSharpList<FSharpSet<string>> doublePairs) => this.doublePairs = doublePairs;
        /// <summary>
        /// Keeps rows whose {a, b} pair matches none of the captured double pairs. An empty
        /// doublePairs list lets every row through.
        /// </summary>
        public override bool Invoke(Row m) => !ListModule.Exists<FSharpSet<string>>(new HostIntake.PairEqualityFilter(m), this.doublePairs);
    }

    sealed class KeyOptionSelector : FSharpFunc<Row, FSharpOption<string>>
    {
        [DebuggerNonUserCode]
        internal KeyOptionSelector() { }

        /// <summary>
        /// Returns the row's rule option as is, with no field lookup, so None flows through to the
        /// caller.
        /// </summary>
        public override FSharpOption<string> Invoke(Row row) => row.ruleOption;
        internal static readonly KeyOptionSelector Instance = new KeyOptionSelector();
    }

    sealed class RuleFieldReader : FSharpFunc<Row, string>
    {
        [DebuggerNonUserCode]
        internal RuleFieldReader() { }

        /// <summary>
        /// Maps each row to its "rule" field.
        /// </summary>
        public override string Invoke(Row a) => HostIntake.ReadString(a, "rule");
        internal static readonly RuleFieldReader Instance = new RuleFieldReader();
    }

    sealed class LaneDerivedTimeFilter : FSharpFunc<Lane, bool>
    {
        public Ctx ctx;
        public Row row;
        [DebuggerNonUserCode]
        internal LaneDerivedTimeFilter(Ctx ctx, Row row)
        {
            this.ctx = ctx;
            this.row = row;
        }

        /// <summary>
        /// True for a lane whose key equals the row's entity key and for which derivedTime, given
        /// the context's rules, returns a non-null result. The key test comes first, so derivedTime
        /// is never called for lanes with other keys.
        /// </summary>
        public override bool Invoke(Lane lane) => string.Equals(lane.Key, HostIntake.entityKey(this.row), StringComparison.Ordinal) ?
                (object)HostIntake.derivedTime(this.ctx.Rules2, lane) != null : false;
    }

    sealed class ContextRowFilter : FSharpFunc<Row, bool>
    {
        public Ctx ctx;
        [DebuggerNonUserCode]
        internal ContextRowFilter(Ctx ctx) => this.ctx = ctx;
        /// <summary>
        /// Keeps a row only when HasTimeSetting reports no time setting of its own and at least one
        /// lane in ctx.Lanes2 matches it and yields a derived time. A row that has a setting is
        /// rejected before any lane is scanned.
        /// </summary>
        public override bool Invoke(Row row) => HostIntake.HasTimeSetting(this.ctx, row) ?
                false : ListModule.Exists<Lane>(new HostIntake.LaneDerivedTimeFilter(this.ctx, row), this.ctx.Lanes2);
    }

    sealed class ObservedCommandNotFilter : FSharpFunc<Row, bool>
    {
        [DebuggerNonUserCode]
        internal ObservedCommandNotFilter() { }

        /// <summary>
        /// Passes rows whose "command" differs from their "observe" field. This is the opposite of
        /// the middle test in ObservedCommandFilter.
        /// </summary>
        public override bool Invoke(Row a) => !string.Equals(HostIntake.ReadString(a, "command"), HostIntake.ReadString(a, "observe"), StringComparison.Ordinal);
        internal static readonly ObservedCommandNotFilter Instance = new ObservedCommandNotFilter();
    }

    sealed class SpaceJoinConcatenator : FSharpFunc<Tuple<string, string>, string>
    {
        [DebuggerNonUserCode]
        internal SpaceJoinConcatenator() { }

        /// <summary>
        /// Joins the two items with a single space. For example, ("set", "valve") gives "set
        /// valve".
        /// </summary>
        public override string Invoke(Tuple<string, string> tupledArg) =>
            tupledArg.Item1 + " " + tupledArg.Item2;
        internal static readonly SpaceJoinConcatenator Instance = new SpaceJoinConcatenator();
    }

    sealed class NeededNameFilter : FSharpFunc<Tuple<string, string>, bool>
    {
        public HashSet<string> needed;
        [DebuggerNonUserCode]
        internal NeededNameFilter(HashSet<string> needed) => this.needed = needed;
        /// <summary>
        /// Keeps a pair only when its first item is in the captured needed set. The second item is
        /// ignored.
        /// </summary>
        public override bool Invoke(Tuple<string, string> tupledArg) => this.needed.Contains(tupledArg.Item1);
    }
}
