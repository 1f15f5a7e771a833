/*
 * Holds the small function objects that HostIntake passes to F# list, map and set operations when
 * it pairs sheet rows with IR works. Row selectors and predicates read cells such as "sys",
 * "name", "id", "src" and "role" through ReadString. The alias-aware ones first pass system or
 * name text through ResolveAlias with a captured alias map, then compare ordinally. Work
 * predicates test an IrWork's system, source name and id against captured values, and
 * UnmatchedWorkFilter reads a HashSet that its creator can keep filling after construction. Chains
 * of curried wrappers take one argument at a time and wrap each partial result, so the full call
 * still reaches the inner function.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// Re-exposes a two-argument curried string function. Applying the first string runs the inner
    /// function at once, and only the returned single-argument function is wrapped, in
    /// StringFuncAdapterThird.
    /// </summary>
    internal sealed class CurriedAliasMapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedAliasMapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) : base()
        {
        
            // The function is stored as given, with no check. A null inner shows up only when
            // Invoke runs, as a NullReferenceException.
            this.inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // The inner function receives the first argument here. Any work it does for that
            // argument happens now, before the second argument is supplied.
            FSharpFunc<string, string> next = inner.Invoke(arg10);
            return new StringFuncAdapterThird(next);
        }
    }
    /// <summary>
    /// Two-argument predicate on the FSharp.Core optimized closure base. Callers that supply both
    /// strings together reach Invoke directly, with no intermediate partial function.
    /// </summary>
    internal sealed class NameMatcher2 : OptimizedClosures.FSharpFunc<string, string, bool>
    {
        public string name;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NameMatcher2(string name) : base()
        {
        
            this.name = name;
        }
        /// <summary>
        /// The first argument is ignored; only the second is compared with the captured name. The
        /// comparison is ordinal and case-sensitive, and two nulls count as equal.
        /// </summary>
        public override bool Invoke(string _arg13, string other)
        {
            return string.Equals(other, name);
        }
    }
    /// <summary>
    /// Single-argument forwarder: Invoke passes its string straight to the captured function and
    /// returns that result unchanged.
    /// </summary>
    internal sealed class StringFuncForwarder : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) : base()
        {
        
            this.inner = inner;
        }
        public override string Invoke(string arg20)
        {
            return inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Same shape as CurriedAliasMapper, except that the partial result is wrapped in
    /// StringFuncForwarder. As a result, wrapper(a)(b) returns exactly inner(a)(b).
    /// </summary>
    internal sealed class CurriedStringWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> next = inner.Invoke(arg10);
            return new StringFuncForwarder(next);
        }
    }
    /// <summary>
    /// Projects a row to the alias-resolved form of its "name" cell, for use as a key or mapping
    /// where rows are lined up by name.
    /// </summary>
    internal sealed class RowAliasNameSelector : FSharpFunc<HostIntake.Row, string>
    {
        public FSharpMap<string, string> alias;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RowAliasNameSelector(global::Microsoft.FSharp.Collections.FSharpMap<string, string> alias) : base()
        {
        
            this.alias = alias;
        }
        public override string Invoke(HostIntake.Row s)
        {
            // The raw "name" cell is read first and then handed to ResolveAlias with the captured
            // map. The returned string is therefore what ResolveAlias gives for the cell, not the
            // cell text itself.
            return ResolveAlias(alias, ReadString(s, "name"));
        }
    }
    /// <summary>
    /// Stateless predicate shared through its single Instance. It accepts rows whose "role" cell
    /// equals "device" in an ordinal, case-sensitive comparison, so "Device" or " device" is
    /// rejected.
    /// </summary>
    internal sealed class DeviceRoleFilter3 : FSharpFunc<HostIntake.Row, bool>
    {
        public static readonly DeviceRoleFilter3 Instance = new DeviceRoleFilter3();
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DeviceRoleFilter3() : base()
        {
        
        }
        public override bool Invoke(HostIntake.Row s)
        {
            return string.Equals(ReadString(s, "role"), "device");
        }
    }
    /// <summary>
    /// Predicate over candidate names that hands the whole decision to ContainsName3, together with
    /// the captured extraSystems list.
    /// </summary>
    internal sealed class ExtraSystemFilter : FSharpFunc<string, bool>
    {
        public FSharpList<string> extraSystems;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ExtraSystemFilter(global::Microsoft.FSharp.Collections.FSharpList<string> extraSystems) : base()
        {
        
            this.extraSystems = extraSystems;
        }
        public override bool Invoke(string n)
        {
            // The candidate n is passed in both of the first two argument positions.
            return ContainsName3(n, n, extraSystems);
        }
    }
    /// <summary>
    /// Stateless key selector shared through Instance; it returns each work's DeclarationOrder
    /// integer. Sorting or grouping with it orders works by that number alone.
    /// </summary>
    internal sealed class WorkDeclarationOrderSelector : FSharpFunc<IrWork, int>
    {
        public static readonly WorkDeclarationOrderSelector Instance = new WorkDeclarationOrderSelector();
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkDeclarationOrderSelector() : base()
        {
        
        }
        public override int Invoke(IrWork w)
        {
            return w.DeclarationOrder;
        }
    }
    /// <summary>
    /// Selects works that belong to a given system and source name, where the captured system may
    /// be given as an alias.
    /// </summary>
    internal sealed class WorkAliasFilter : FSharpFunc<IrWork, bool>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpMap<string, string> alias;
        public string system;
        public string name;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkAliasFilter(global::Microsoft.FSharp.Collections.FSharpMap<string, string> alias, string system, string name) : base()
        {
        
            this.alias = alias;
            this.system = system;
            this.name = name;
        }
        public override bool Invoke(IrWork w)
        {
            // ResolveAlias runs on every call rather than once at construction, so filtering a
            // list of N works resolves the same system N times. The name check runs only when the
            // system already matches.
            if (string.Equals(w.SystemName, ResolveAlias(alias, system)))
            {
                // Unlike the system, the source name is compared exactly as captured, with no
                // alias step.
                return string.Equals(w.SourceName, name);
            }
            return false;
        }
    }
    /// <summary>
    /// Equality for (string, int) tuple keys: the string part is compared ordinally and the int
    /// part by value.
    /// </summary>
    [Serializable]
    internal sealed class TupleKeyEqualityComparer : IEqualityComparer<Tuple<string, int>>
    {
        int IEqualityComparer<Tuple<string, int>>.GetHashCode(Tuple<string, int> x)
        {
            string item = x.Item1;
            int item2 = x.Item2;
            int num;
            // A null string part hashes to 0 instead of calling GetHashCode on it.
            if (item == null)
            {
                num = 0;
            }
            else
            {
                num = item.GetHashCode();
            }
            int num2 = num;
            // Combines as h*33 XOR the int. For example, a string hash of 1 and Item2 of 2 give
            // (1<<5)+1 = 33, and 33 ^ 2 = 35. Overflow wraps in the default unchecked context.
            return (num2 << 5) + num2 ^ item2;
        }
        bool IEqualityComparer<Tuple<string, int>>.Equals(Tuple<string, int> x, Tuple<string, int> y)
        {
            string item = x.Item1;
            int item2 = x.Item2;
            string item3 = y.Item1;
            int item4 = y.Item2;
            // Keys are equal only when the strings match ordinally (two nulls match) and the ints
            // are identical. Equal keys therefore always get equal hashes from GetHashCode above.
            if (string.Equals(item, item3))
            {
                return item2 == item4;
            }
            return false;
        }
    }
    /// <summary>
    /// Keeps works that have not been matched yet and that IsUnsheetedRearm, given the project IR
    /// and the set of sheet (string, string) keys, does not exclude.
    /// </summary>
    internal sealed class UnmatchedWorkFilter : FSharpFunc<IrWork, bool>
    {
        public ControlProjectIr ir;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpSet<Tuple<string, string>> sheetWorkKeys;
        /// <summary>
        /// The set is held by reference, so ids added to it after this filter is built still change
        /// what the filter returns.
        /// </summary>
        public HashSet<string> matchedWork;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal UnmatchedWorkFilter(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpSet<global::System.Tuple<string, string>> sheetWorkKeys, global::System.Collections.Generic.HashSet<string> matchedWork) : base()
        {
        
            this.ir = ir;
            this.sheetWorkKeys = sheetWorkKeys;
            this.matchedWork = matchedWork;
        }
        public override bool Invoke(IrWork w)
        {
            // The cheap HashSet lookup runs first. IsUnsheetedRearm is called only for works whose
            // Id is absent from matchedWork.
            if (!matchedWork.Contains(w.Id))
            {
                return !IsUnsheetedRearm(ir, sheetWorkKeys, w);
            }
            return false;
        }
    }
    /// <summary>
    /// Same hashing and equality rules as TupleKeyEqualityComparer: h*33 XOR the int, a null string
    /// hashing to 0, and ordinal string comparison.
    /// </summary>
    [Serializable]
    internal sealed class PairKeyComparer : IEqualityComparer<Tuple<string, int>>
    {
        int IEqualityComparer<Tuple<string, int>>.GetHashCode(Tuple<string, int> x)
        {
            string item = x.Item1;
            int item2 = x.Item2;
            int num;
            if (item == null)
            {
                num = 0;
            }
            else
            {
                num = item.GetHashCode();
            }
            int num2 = num;
            // With a null string and Item2 of 7, num2 is 0, so the hash is (0<<5)+0 ^ 7 = 7.
            return (num2 << 5) + num2 ^ item2;
        }
        bool IEqualityComparer<Tuple<string, int>>.Equals(Tuple<string, int> x, Tuple<string, int> y)
        {
            string item = x.Item1;
            int item2 = x.Item2;
            string item3 = y.Item1;
            int item4 = y.Item2;
            if (string.Equals(item, item3))
            {
                return item2 == item4;
            }
            return false;
        }
    }
    /// <summary>
    /// Projects a row to its alias-resolved "sys" cell. This applies the same resolution step that
    /// RowSystemAliasMatcher uses before comparing.
    /// </summary>
    internal sealed class RowSystemAliasSelector : FSharpFunc<HostIntake.Row, string>
    {
        public FSharpMap<string, string> alias;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RowSystemAliasSelector(global::Microsoft.FSharp.Collections.FSharpMap<string, string> alias) : base()
        {
        
            this.alias = alias;
        }
        public override string Invoke(HostIntake.Row row)
        {
            return ResolveAlias(alias, ReadString(row, "sys"));
        }
    }
    /// <summary>
    /// Accepts rows whose alias-resolved "sys" cell equals the captured system.
    /// </summary>
    internal sealed class RowSystemAliasMatcher : FSharpFunc<HostIntake.Row, bool>
    {
        public FSharpMap<string, string> alias;
        public string system;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RowSystemAliasMatcher(global::Microsoft.FSharp.Collections.FSharpMap<string, string> alias, string system) : base()
        {
        
            this.alias = alias;
            this.system = system;
        }
        public override bool Invoke(HostIntake.Row row)
        {
            // Only the row side goes through ResolveAlias; the captured system is compared exactly
            // as stored. The comparison is ordinal and case-sensitive.
            return string.Equals(ResolveAlias(alias, ReadString(row, "sys")), system);
        }
    }
    /// <summary>
    /// Accepts works whose SystemName equals the captured system ordinally, with no alias step on
    /// either side.
    /// </summary>
    internal sealed class WorkSystemMatcher : FSharpFunc<IrWork, bool>
    {
        public string system;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkSystemMatcher(string system) : base()
        {
        
            this.system = system;
        }
        public override bool Invoke(IrWork w)
        {
            // Two null strings compare equal, so a work with a null SystemName matches a null
            // system.
            return string.Equals(w.SystemName, system);
        }
    }
    /// <summary>
    /// Innermost forwarder of the three-string chain. It passes the last string to the captured
    /// function and returns that result.
    /// </summary>
    internal sealed class TripleStringForwarder : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TripleStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) : base()
        {
        
            this.inner = inner;
        }
        public override string Invoke(string arg30)
        {
            return inner.Invoke(arg30);
        }
    }
    /// <summary>
    /// Middle layer of the three-string chain: it applies the second string to the inner function
    /// and wraps the result in TripleStringForwarder.
    /// </summary>
    internal sealed class CurriedStringSecondWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringSecondWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> next = inner.Invoke(arg20);
            return new TripleStringForwarder(next);
        }
    }
    /// <summary>
    /// Outer layer for a three-argument curried string function. Applying a, then b, then c ends in
    /// inner(a)(b)(c), with each intermediate result wrapped one level deeper.
    /// </summary>
    internal sealed class CurriedStringOuterWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringOuterWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            // Each argument reaches the inner function as soon as it is supplied, so partial
            // application is not delayed until the last string arrives.
            FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(arg10);
            return new CurriedStringSecondWrapper(next);
        }
    }
    /// <summary>
    /// Single-argument forwarder placed around the partial results produced by CurriedStringLayer.
    /// </summary>
    internal sealed class StringForwarder2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringForwarder2(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) : base()
        {
        
            this.inner = inner;
        }
        public override string Invoke(string arg20)
        {
            return inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Two-argument curried string wrapper that differs from CurriedStringWrapper only in wrapping
    /// partial results in StringForwarder2.
    /// </summary>
    internal sealed class CurriedStringLayer : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringLayer(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> next = inner.Invoke(arg10);
            return new StringForwarder2(next);
        }
    }
    /// <summary>
    /// Matches rows whose raw "sys" and "name" cells equal the captured system and name.
    /// </summary>
    internal sealed class DoerRowMatcher : FSharpFunc<HostIntake.Row, bool>
    {
        public string system;
        public string name;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DoerRowMatcher(string system, string name) : base()
        {
        
            this.system = system;
            this.name = name;
        }
        /// <summary>
        /// Unlike the alias-aware matchers, the row's "sys" is compared raw, with no alias
        /// rvelteria, so a row naming a system by an alias will not match here.
        /// </summary>
        public override bool Invoke(HostIntake.Row row)
        {
            // Both comparisons are ordinal and case-sensitive. The "name" cell is read only when
            // "sys" already matches, so rows from other systems cost one read.
            if (string.Equals(ReadString(row, "sys"), system))
            {
                return string.Equals(ReadString(row, "name"), name);
            }
            return false;
        }
    }
    /// <summary>
    /// Forwarder placed around partial results of ChainedStringWrapper; it adds no behaviour beyond
    /// passing the string on.
    /// </summary>
    internal sealed class ChainedStringForwarder : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ChainedStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) : base()
        {
        
            this.inner = inner;
        }
        public override string Invoke(string arg20)
        {
            return inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Two-argument curried string wrapper: it applies the first string to the inner function and
    /// wraps the result in ChainedStringForwarder.
    /// </summary>
    internal sealed class ChainedStringWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ChainedStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> next = inner.Invoke(arg10);
            return new ChainedStringForwarder(next);
        }
    }
    /// <summary>
    /// Forwarder placed around partial results of CurriedStringChain.
    /// </summary>
    internal sealed class FinalStringForwarder : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal FinalStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) : base()
        {
        
            this.inner = inner;
        }
        public override string Invoke(string arg20)
        {
            return inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Two-argument curried string wrapper that pairs with FinalStringForwarder; a call with a and
    /// then b returns inner(a)(b).
    /// </summary>
    internal sealed class CurriedStringChain : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringChain(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> next = inner.Invoke(arg10);
            return new FinalStringForwarder(next);
        }
    }
    /// <summary>
    /// Matches rows whose "id" cell equals the captured ev. A null ev matches only rows for which
    /// ReadString returns null.
    /// </summary>
    internal sealed class RowIdMatcher : FSharpFunc<HostIntake.Row, bool>
    {
        public string ev;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RowIdMatcher(string ev) : base()
        {
        
            this.ev = ev;
        }
        public override bool Invoke(HostIntake.Row l)
        {
            return string.Equals(ReadString(l, "id"), ev);
        }
    }
    /// <summary>
    /// Looks up a row of the captured sheet by id, returning an F# option instead of throwing when
    /// nothing is found.
    /// </summary>
    internal sealed class SheetRowFinder : FSharpFunc<string, FSharpOption<HostIntake.Row>>
    {
        public HostIntake.Sheet sheet;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SheetRowFinder(global::Melronor.Host.HostIntake.Sheet sheet) : base()
        {
        
            this.sheet = sheet;
        }
        public override FSharpOption<HostIntake.Row> Invoke(string ev)
        {
            // TryFind scans Lines2 from the head on each call. It returns Some of the first
            // matching row, so with duplicate ids the earliest row wins, and None when no row has
            // that id.
            return ListModule.TryFind<HostIntake.Row>(new RowIdMatcher(ev), sheet.Lines2);
        }
    }
    /// <summary>
    /// Tests whether a candidate row s is the row that the captured row l refers to through its
    /// "src" cell.
    /// </summary>
    internal sealed class SourceRowMatcher : FSharpFunc<HostIntake.Row, bool>
    {
        public HostIntake.Row l;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SourceRowMatcher(global::Melronor.Host.HostIntake.Row l) : base()
        {
        
            this.l = l;
        }
        public override bool Invoke(HostIntake.Row s)
        {
            // l's "src" cell is read again on every call rather than once at construction.
            // Matching is ordinal against each candidate's "id".
            return string.Equals(ReadString(s, "id"), ReadString(l, "src"));
        }
    }
    /// <summary>
    /// Predicate over positions in the captured token array. It reports whether the token at a
    /// position is an opening brace.
    /// </summary>
    internal sealed class OpenBraceTokenTest : FSharpFunc<int, bool>
    {
        public Melronor.Core.CoreEngine.SourceToken[] tokens;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal OpenBraceTokenTest(global::Melronor.Core.CoreEngine.SourceToken[] tokens) : base()
        {
        
            this.tokens = tokens;
        }
        public override bool Invoke(int i)
        {
            // i must be a valid index into tokens; outside 0 to Length-1 the array access throws
            // IndexOutOfRangeException. Only a Val of exactly "{" matches.
            return string.Equals(tokens[i].Val, "{");
        }
    }
    /// <summary>
    /// Innermost forwarder of the chain that takes three strings and then a long; it passes the
    /// long to the captured function.
    /// </summary>
    internal sealed class LongToStringForwarder : FSharpFunc<long, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<long, string> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal LongToStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<long, string> inner) : base()
        {
        
            this.inner = inner;
        }
        public override string Invoke(long arg40)
        {
            return inner.Invoke(arg40);
        }
    }
    /// <summary>
    /// Third layer of the chain: it applies a string and wraps the resulting long-to-string
    /// function in LongToStringForwarder.
    /// </summary>
    internal sealed class StringLongCurryWrapper : FSharpFunc<string, FSharpFunc<long, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<long, string>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringLongCurryWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<long, string> Invoke(string arg30)
        {
            FSharpFunc<long, string> next = inner.Invoke(arg30);
            return new LongToStringForwarder(next);
        }
    }
    /// <summary>
    /// Second layer of the chain: it applies a string and wraps the partial result in
    /// StringLongCurryWrapper.
    /// </summary>
    internal sealed class StringStringLongCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringStringLongCurry(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<long, string>> Invoke(string arg20)
        {
            FSharpFunc<string, FSharpFunc<long, string>> next = inner.Invoke(arg20);
            return new StringLongCurryWrapper(next);
        }
    }
    /// <summary>
    /// Outer layer of a four-argument curried function taking three strings and a long. Applying a,
    /// b, c and n ends in inner(a)(b)(c)(n), with each partial result wrapped by the next layer.
    /// </summary>
    internal sealed class StringCurryWrapperOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringCurryWrapperOuter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<long, string>>>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>> next = inner.Invoke(arg10);
            return new StringStringLongCurry(next);
        }
    }
    /// <summary>
    /// Innermost forwarder of the two-string, one-long chain; it passes the long straight to the
    /// captured function.
    /// </summary>
    internal sealed class LongStringForwarder : FSharpFunc<long, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<long, string> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal LongStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<long, string> inner) : base()
        {
        
            this.inner = inner;
        }
        public override string Invoke(long arg30)
        {
            return inner.Invoke(arg30);
        }
    }
    /// <summary>
    /// Applies a string to the inner function and wraps the resulting long-to-string function in
    /// LongStringForwarder.
    /// </summary>
    internal sealed class StringLongWrapper : FSharpFunc<string, FSharpFunc<long, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<long, string>> inner;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringLongWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<long, string>> inner) : base()
        {
        
            this.inner = inner;
        }
        public override FSharpFunc<long, string> Invoke(string arg20)
        {
            FSharpFunc<long, string> next = inner.Invoke(arg20);
            return new LongStringForwarder(next);
        }
    }
    internal sealed partial class CurriedStringLongFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>>
    {
        /// <summary>
        /// Holds a curried function over two strings and a long. Unlike the inner fields of the
        /// other wrappers here, this one is named Inner with a capital letter.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>> Inner;
    }
}
