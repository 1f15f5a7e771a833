/*
 * Provides the small F# function objects that HostIntake passes to F# list functions to pair
 * system APIs, compare string pairs, and match rows, products, works and edge groups. Each matcher
 * holds the values it compares against in fields set by its constructor, then tests one list
 * element per Invoke call using ordinal string equality. The adapter classes wrap curried string
 * functions: each Invoke applies one argument to the wrapped function and wraps the result in the
 * next smaller adapter, so a chain ends in a one-argument function that returns the final string.
 * IrWorkResolver hands the same alias map, doer rows and matched-row dictionary to FindWorkForKey
 * for every row it resolves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        internal sealed partial class ApiPairListMapper : FSharpFunc<SystemDecl, FSharpList<Tuple<string, ApiDecl>>>
        {
            /// <summary>
            /// Turns one system into its list of (string, ApiDecl) pairs, so mapping this over
            /// several systems yields one pair list per system.
            /// </summary>
            public override FSharpList<Tuple<string, ApiDecl>> Invoke(SystemDecl s)
            {
                // ListModule.Map keeps the order and length of s.Apis, and each element goes
                // through an ApiSystemPairer built around this same system s.
                return ListModule.Map(new ApiSystemPairer(s), s.Apis);
            }

            /// <summary>
            /// The mapper holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly ApiPairListMapper Instance = new ApiPairListMapper();
        }

        /// <summary>
        /// Compares (string, string) tuples by their two items with ordinal string equality, for
        /// use as a dictionary or set comparer.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class PairEqualityComparer : IEqualityComparer<Tuple<string, string>>
        {
            /// <summary>
            /// Two tuples that Equals treats as equal get the same hash, because both methods read
            /// the same two items.
            /// </summary>
            int IEqualityComparer<Tuple<string, string>>.GetHashCode(Tuple<string, string> x)
            {
                string item = x.Item1;
                string item2 = x.Item2;
                object obj = item;
                // A null first item hashes to 0 instead of being dereferenced.
                int num = ((obj != null) ? obj.GetHashCode() : 0);
                // Shifting left by 5 and adding the value multiplies it by 33, with unchecked
                // wraparound on overflow; for item hashes 1 and 2 this gives 33 and then 33 ^ 2 =
                // 35.
                int num2 = (num << 5) + num;
                object obj2 = item2;
                // XOR with the second item's hash, or 0 if it is null, makes ("a","b") and
                // ("b","a") usually hash differently, since only the first item is multiplied.
                return num2 ^ ((obj2 != null) ? obj2.GetHashCode() : 0);
            }

            /// <summary>
            /// The static string.Equals compares ordinally and treats two null items as equal, so
            /// (null, "x") equals (null, "x").
            /// </summary>
            bool IEqualityComparer<Tuple<string, string>>.Equals(Tuple<string, string> x, Tuple<string, string> y)
            {
                string item = x.Item1;
                string item2 = x.Item2;
                string item3 = y.Item1;
                string item4 = y.Item2;
                // The second items are compared only when the first items already match.
                if (string.Equals(item, item3))
                {
                    return string.Equals(item2, item4);
                }

                return false;
            }
        }

        /// <summary>
        /// Filter over (system, ApiDecl) pairs that keeps the API whose name matches a row's "name"
        /// value within one given system.
        /// </summary>
        [Serializable]
        internal sealed class ApiNameFilter : FSharpFunc<Tuple<string, ApiDecl>, bool>
        {
            /// <summary>
            /// Row whose "name" value is read on each call that gets past the system check.
            /// </summary>
            public Row row;

            /// <summary>
            /// System name that a pair's first item must equal before its API name is checked.
            /// </summary>
            public string system;

            [DebuggerNonUserCode]
            internal ApiNameFilter(Row row, string system)
            {
                this.row = row;
                this.system = system;
            }

            public override bool Invoke(Tuple<string, ApiDecl> tupledArg)
            {
                string item = tupledArg.Item1;
                ApiDecl item2 = tupledArg.Item2;
                // A pair from another system is rejected before ReadString runs, so the row is
                // read only for pairs of the requested system.
                if (string.Equals(item, system))
                {
                    // ReadString is called again for each pair that reaches here, with no cached
                    // result.
                    return string.Equals(item2.Name, ReadString(row, "name"));
                }

                return false;
            }
        }

        /// <summary>
        /// Forwards a one-argument string function unchanged; it is the last link of the
        /// CurriedClosureAdapter chain.
        /// </summary>
        [Serializable]
        internal sealed class StringClosureAdapter : FSharpFunc<string, string>
        {
            /// <summary>
            /// Function that receives the final string argument.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringClosureAdapter(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Returns whatever the wrapped function returns for this last argument.
            /// </summary>
            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Takes the second-to-last argument of a curried string function and returns a
        /// StringClosureAdapter for the last one.
        /// </summary>
        [Serializable]
        internal sealed class CurriedClosureAdapter2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedClosureAdapter2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                // The argument is applied at once, so any work the wrapped function does for it
                // happens now and not when the last argument arrives.
                FSharpFunc<string, string> arg = Inner.Invoke(value);
                return new StringClosureAdapter(arg);
            }
        }

        /// <summary>
        /// Three-argument link of the chain; its result expects two more strings.
        /// </summary>
        [Serializable]
        internal sealed class CurriedClosureAdapter3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedClosureAdapter3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> arg = Inner.Invoke(value);
                return new CurriedClosureAdapter2(arg);
            }
        }

        /// <summary>
        /// Four-argument link; applying one string hands back a CurriedClosureAdapter3.
        /// </summary>
        [Serializable]
        internal sealed class CurriedClosureAdapter4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedClosureAdapter4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> arg = Inner.Invoke(value);
                return new CurriedClosureAdapter3(arg);
            }
        }

        /// <summary>
        /// Five-argument link; applying one string hands back a CurriedClosureAdapter4.
        /// </summary>
        [Serializable]
        internal sealed class CurriedClosureAdapter5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedClosureAdapter5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> arg = Inner.Invoke(value);
                return new CurriedClosureAdapter4(arg);
            }
        }

        /// <summary>
        /// Six-argument link; applying one string hands back a CurriedClosureAdapter5.
        /// </summary>
        [Serializable]
        internal sealed class CurriedClosureAdapter6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedClosureAdapter6(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> arg = Inner.Invoke(value);
                return new CurriedClosureAdapter5(arg);
            }
        }

        /// <summary>
        /// Outermost link, for a function of seven strings: Invoke("a") returns a
        /// CurriedClosureAdapter6, and five more calls step down through 5, 4, 3 and 2 to a
        /// StringClosureAdapter, whose Invoke takes the seventh string and returns the result.
        /// </summary>
        [Serializable]
        internal sealed class CurriedClosureAdapter7 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedClosureAdapter7(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string value)
            {
                // Only the first argument is applied here; the remaining six are taken by the
                // nested adapters in the same order they are supplied.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> arg = Inner.Invoke(value);
                return new CurriedClosureAdapter6(arg);
            }
        }

        /// <summary>
        /// One-argument end of the two-step chain that ChainedCurryAdapter starts.
        /// </summary>
        [Serializable]
        internal sealed class ChainedStringAdapter : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ChainedStringAdapter(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Passes the final string to the wrapped function and returns its result.
            /// </summary>
            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-argument adapter: the first string is applied here and a ChainedStringAdapter waits
        /// for the second.
        /// </summary>
        [Serializable]
        internal sealed class ChainedCurryAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal ChainedCurryAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> arg = Inner.Invoke(value);
                return new ChainedStringAdapter(arg);
            }
        }

        /// <summary>
        /// One-argument end of the chain that CurryLeafAdapter starts.
        /// </summary>
        [Serializable]
        internal sealed class StringLeafAdapter : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringLeafAdapter(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-argument adapter whose first call yields a StringLeafAdapter for the second string.
        /// </summary>
        [Serializable]
        internal sealed class CurryLeafAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurryLeafAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> arg = Inner.Invoke(value);
                return new StringLeafAdapter(arg);
            }
        }

        /// <summary>
        /// Predicate that selects products whose name equals the row's "name" value.
        /// </summary>
        [Serializable]
        internal sealed class RowNameMatcher3 : FSharpFunc<ProductDecl, bool>
        {
            public Row row;

            [DebuggerNonUserCode]
            internal RowNameMatcher3(Row row)
            {
                this.row = row;
            }

            public override bool Invoke(ProductDecl p)
            {
                // The row's "name" value is read once per product tested, not once per predicate.
                return string.Equals(p.Name, ReadString(row, "name"));
            }
        }

        /// <summary>
        /// Predicate over (field name, option, type name) triples that is true when the triple
        /// names the given field and its third item equals the product's name.
        /// </summary>
        [Serializable]
        internal sealed class ProductFieldMatcher : FSharpFunc<Tuple<string, FSharpOption<string>, string>, bool>
        {
            /// <summary>
            /// Product whose name the third tuple item must match.
            /// </summary>
            public ProductDecl p;

            /// <summary>
            /// Field name that the first tuple item must equal.
            /// </summary>
            public string fieldName;

            [DebuggerNonUserCode]
            internal ProductFieldMatcher(ProductDecl p, string fieldName)
            {
                this.p = p;
                this.fieldName = fieldName;
            }

            public override bool Invoke(Tuple<string, FSharpOption<string>, string> tupledArg)
            {
                string item = tupledArg.Item1;
                // The option in the middle of the triple is read but takes no part in the result.
                FSharpOption<string> item2 = tupledArg.Item2;
                string item3 = tupledArg.Item3;
                // The product name is compared only after the field name matches; otherwise the
                // result is false.
                if (string.Equals(item, fieldName))
                {
                    return string.Equals(item3, p.Name);
                }

                return false;
            }
        }

        /// <summary>
        /// One-argument end of the CurryTail3Adapter chain.
        /// </summary>
        [Serializable]
        internal sealed class StringTailAdapter : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringTailAdapter(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-argument link of the tail chain that returns a StringTailAdapter after its first
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class CurryTailAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurryTailAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> arg = Inner.Invoke(value);
                return new StringTailAdapter(arg);
            }
        }

        /// <summary>
        /// Three-argument link; one string in, a CurryTailAdapter out.
        /// </summary>
        [Serializable]
        internal sealed class CurryTail2Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal CurryTail2Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> arg = Inner.Invoke(value);
                return new CurryTailAdapter(arg);
            }
        }

        /// <summary>
        /// Four-argument entry of the tail chain: four successive Invoke calls, the last on a
        /// StringTailAdapter, produce the final string.
        /// </summary>
        [Serializable]
        internal sealed class CurryTail3Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal CurryTail3Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> arg = Inner.Invoke(value);
                return new CurryTail2Adapter(arg);
            }
        }

        /// <summary>
        /// One-argument end of the chain that CurryLeaf2Adapter starts.
        /// </summary>
        [Serializable]
        internal sealed class StringLeaf2Adapter : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringLeaf2Adapter(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-argument adapter whose first call yields a StringLeaf2Adapter.
        /// </summary>
        [Serializable]
        internal sealed class CurryLeaf2Adapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurryLeaf2Adapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> arg = Inner.Invoke(value);
                return new StringLeaf2Adapter(arg);
            }
        }

        /// <summary>
        /// Maps a row to an optional IrWork by computing the row's entity key and asking
        /// FindWorkForKey to locate the matching work.
        /// </summary>
        [Serializable]
        internal sealed class IrWorkResolver : FSharpFunc<Row, FSharpOption<IrWork>>
        {
            /// <summary>
            /// Control project IR searched on each lookup.
            /// </summary>
            public ControlProjectIr ControlProjectIr;

            /// <summary>
            /// Alias map passed unchanged to every lookup.
            /// </summary>
            public FSharpMap<string, string> alias;

            /// <summary>
            /// Doer rows passed unchanged to every lookup.
            /// </summary>
            public FSharpList<Row> doerRows;

            /// <summary>
            /// The same dictionary instance is passed by reference to every FindWorkForKey call
            /// made through this resolver.
            /// </summary>
            public Dictionary<Tuple<string, int>, IrWork> matchedRow;

            [DebuggerNonUserCode]
            internal IrWorkResolver(ControlProjectIr controlProjectIr, FSharpMap<string, string> alias, FSharpList<Row> doerRows, Dictionary<Tuple<string, int>, IrWork> matchedRow)
            {
                this.ControlProjectIr = controlProjectIr;
                this.alias = alias;
                this.doerRows = doerRows;
                this.matchedRow = matchedRow;
            }

            public override FSharpOption<IrWork> Invoke(Row w)
            {
                // The key is derived from the row on each call, so resolving the same row twice
                // computes its key twice.
                return FindWorkForKey(this.ControlProjectIr, alias, doerRows, matchedRow, entityKey(w));
            }
        }

        /// <summary>
        /// Predicate that selects rows whose "name" value equals a given exit name, compared
        /// ordinally.
        /// </summary>
        [Serializable]
        internal sealed class ExitNameMatcher : FSharpFunc<Row, bool>
        {
            public string exitName;

            [DebuggerNonUserCode]
            internal ExitNameMatcher(string exitName)
            {
                this.exitName = exitName;
            }

            public override bool Invoke(Row w)
            {
                return string.Equals(ReadString(w, "name"), exitName);
            }
        }

        /// <summary>
        /// Predicate that is true for an endpoint whose Ref equals the Id of the captured work.
        /// </summary>
        [Serializable]
        internal sealed class EndpointRefMatcher2 : FSharpFunc<EndpointItem, bool>
        {
            public IrWork Work;

            [DebuggerNonUserCode]
            internal EndpointRefMatcher2(IrWork work)
            {
                this.Work = work;
            }

            public override bool Invoke(EndpointItem s)
            {
                // Ordinal comparison, so Ids that differ only in letter case do not match.
                return string.Equals(s.Ref, Work.Id);
            }
        }

        /// <summary>
        /// Predicate that is true for endpoints whose role equals EndpointRole.ExitRole.
        /// </summary>
        [Serializable]
        internal sealed class ExitRoleMatcher : FSharpFunc<EndpointItem, bool>
        {
            [DebuggerNonUserCode]
            internal ExitRoleMatcher()
            {
            }

            public override bool Invoke(EndpointItem t)
            {
                EndpointRole role = t.Role;
                EndpointRole exitRole = EndpointRole.ExitRole;
                // Compares through F# generic equality instead of reference equality, so a role
                // value equal to ExitRole matches even if it is a different instance.
                return role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Holds no state, so one shared instance is reused by every EdgeExitMatcher.
            /// </summary>
            internal static readonly ExitRoleMatcher Instance = new ExitRoleMatcher();
        }

        /// <summary>
        /// Selects edge groups that lead from the captured work to an exit: at least one source
        /// refers to the work and at least one target has the exit role.
        /// </summary>
        [Serializable]
        internal sealed class EdgeExitMatcher : FSharpFunc<IrEdgeGroup, bool>
        {
            public IrWork Work;

            [DebuggerNonUserCode]
            internal EdgeExitMatcher(IrWork work)
            {
                this.Work = work;
            }

            public override bool Invoke(IrEdgeGroup edge)
            {
                // An edge group with empty Sources, or with no source referring to the work,
                // returns false without its targets being scanned.
                if (ListModule.Exists(new EndpointRefMatcher2(Work), edge.Sources))
                {
                    // The source and target checks are independent, so the matching source and the
                    // exit target may be any endpoints of the same group.
                    return ListModule.Exists(ExitRoleMatcher.Instance, edge.Targets);
                }

                return false;
            }
        }

        [Serializable]
        internal sealed partial class ForwardStringFunc2 : FSharpFunc<string, string>
        {
            /// <summary>
            /// Wrapped string function, hidden from debugger views by the attribute on this field.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
        }
    }
}
