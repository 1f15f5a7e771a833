/*
 * Supplies the function objects, each an FSharpFunc subclass, that XgwxDirectParser hands to F#
 * Seq, List and Array functions. They pick ladder XML elements by local name and by their ancestor
 * chain, and flatten And/Or trees of CoilCondition. They also project, sort and group tuples of
 * ints and conditions, and rewrite or filter edges whose endpoints are (int, int) node ids.
 * Classes with no fields expose one shared Instance; the others capture a name set, an element,
 * the parent dictionary, a node set or node ids in their constructor and read them on every
 * Invoke. Invoke itself never writes to any captured collection.
 */
namespace Melronor.PlcReverse.Ingestion
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Microsoft.FSharp.Core;

    public static partial class XgwxDirectParser
    {
        internal sealed partial class ElementFilter : Microsoft.FSharp.Core.FSharpFunc<System.Xml.Linq.XElement, System.Boolean>
        {
            /// <summary>
            /// One shared instance, so callers can pass this filter without allocating a new object
            /// for each call.
            /// </summary>
            internal static readonly XgwxDirectParser.ElementFilter Instance = new XgwxDirectParser.ElementFilter();
        }

        /// <summary>
        /// Returns the key of a dictionary entry that maps an int to a list of (int, byte, string)
        /// triples; the list itself is ignored, so it suits sorting or grouping those entries by
        /// key.
        /// </summary>
        [System.Serializable]
        internal sealed class KeyOfEntrySelector : Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.KeyValuePair<System.Int32, System.Collections.Generic.List<System.Tuple<System.Int32, System.Byte, System.String>>>, System.Int32>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal KeyOfEntrySelector() { }
            public override System.Int32 Invoke(System.Collections.Generic.KeyValuePair<System.Int32, System.Collections.Generic.List<System.Tuple<System.Int32, System.Byte, System.String>>> kv)
            {
                return kv.Key;
            }

            /// <summary>
            /// Stateless, so one shared instance serves every caller.
            /// </summary>
            internal static readonly XgwxDirectParser.KeyOfEntrySelector Instance = new XgwxDirectParser.KeyOfEntrySelector();
        }

        /// <summary>
        /// Projects an (int, byte, string) triple to its int, for example to sort or group such
        /// triples by that first item; the byte and string take no part.
        /// </summary>
        [System.Serializable]
        internal sealed class FirstItemSelector : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Int32, System.Byte, System.String>, System.Int32>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal FirstItemSelector() { }
            public override System.Int32 Invoke(System.Tuple<System.Int32, System.Byte, System.String> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly XgwxDirectParser.FirstItemSelector Instance = new XgwxDirectParser.FirstItemSelector();
        }

        /// <summary>
        /// Tests whether an element's local name is in the captured set; the namespace is ignored,
        /// so elements from any XML namespace match on name alone.
        /// </summary>
        [System.Serializable]
        internal sealed class NestedContainerMatcher : Microsoft.FSharp.Core.FSharpFunc<System.Xml.Linq.XElement, System.Boolean>
        {
            /// <summary>
            /// An F# immutable set, so the names it holds cannot change after construction.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpSet<System.String> nestedContainers;

            [System.Diagnostics.DebuggerNonUserCode]
            internal NestedContainerMatcher(Microsoft.FSharp.Collections.FSharpSet<System.String> nestedContainers) { this.nestedContainers = nestedContainers; }
            public override System.Boolean Invoke(System.Xml.Linq.XElement a)
            {
                // Set membership uses ordinal string comparison, so matching is case-sensitive.
                return nestedContainers.Contains(a.Name.LocalName);
            }
        }

        /// <summary>
        /// Keeps every element except the captured one, compared by reference rather than by
        /// content. Used with TakeWhile, it stops an upward walk at the first ancestor that is
        /// exactly progNode.
        /// </summary>
        [System.Serializable]
        internal sealed class ExcludeNodeFilter : Microsoft.FSharp.Core.FSharpFunc<System.Xml.Linq.XElement, System.Boolean>
        {
            public System.Xml.Linq.XElement progNode;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ExcludeNodeFilter(System.Xml.Linq.XElement progNode) { this.progNode = progNode; }
            public override System.Boolean Invoke(System.Xml.Linq.XElement a)
            {
                // Reference comparison, so a different element with identical name and content
                // still passes; only the very same node is excluded.
                return !object.ReferenceEquals(a, progNode);
            }
        }

        /// <summary>
        /// Accepts an element only if its local name is exactly "LDRoutine" and no element between
        /// it and progNode is named in nestedContainers. This keeps routines that sit directly
        /// under progNode and drops those wrapped in one of the listed containers.
        /// </summary>
        [System.Serializable]
        internal sealed class LdRoutineWithoutNestedContainer : Microsoft.FSharp.Core.FSharpFunc<System.Xml.Linq.XElement, System.Boolean>
        {
            /// <summary>
            /// The element at which the ancestor walk stops; it is compared by reference and is
            /// itself never tested against nestedContainers.
            /// </summary>
            public System.Xml.Linq.XElement progNode;
            public Microsoft.FSharp.Collections.FSharpSet<System.String> nestedContainers;

            [System.Diagnostics.DebuggerNonUserCode]
            internal LdRoutineWithoutNestedContainer(System.Xml.Linq.XElement progNode, Microsoft.FSharp.Collections.FSharpSet<System.String> nestedContainers) { this.progNode = progNode; this.nestedContainers = nestedContainers; }
            public override System.Boolean Invoke(System.Xml.Linq.XElement x)
            {
                if (string.Equals(x.Name.LocalName, "LDRoutine"))
                {
                    // Ancestors() runs from the parent upward. TakeWhile cuts the walk just before
                    // progNode, and Exists looks for a listed container name in what remains.
                    // Example: for progNode > A > LDRoutine with nestedContainers holding "A", the
                    // walk yields only A, Exists is true, and the routine is rejected. If progNode
                    // is not an ancestor at all, the walk runs to the document root, so every
                    // ancestor is checked.
                    return !Microsoft.FSharp.Collections.SeqModule.Exists<System.Xml.Linq.XElement>(new XgwxDirectParser.NestedContainerMatcher(nestedContainers), Microsoft.FSharp.Collections.SeqModule.TakeWhile<System.Xml.Linq.XElement>(new XgwxDirectParser.ExcludeNodeFilter(progNode), x.Ancestors()));
                }
                // Any element not named "LDRoutine" is rejected, whatever its ancestors.
                return false;
            }
        }

        /// <summary>
        /// Flattens nested And conditions into one list of conjuncts and drops AlwaysTrue, which
        /// adds nothing to a conjunction. Other cases, an Or among them, stay whole as a single
        /// item and are not opened.
        /// </summary>
        [System.Serializable]
        internal sealed class FlattenAndCondition : Microsoft.FSharp.Core.FSharpFunc<Melronor.PlcReverse.Ir.CoilCondition,Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal FlattenAndCondition() { }
            public override Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition> Invoke(Melronor.PlcReverse.Ir.CoilCondition c)
            {
                if (c.IsAnd)
                {
                    // Recurses through this same instance over each operand and concatenates the
                    // results in operand order. Example: And(a, And(b, AlwaysTrue), c) gives [a;
                    // b; c]. An And with no operands gives the empty list.
                    return Microsoft.FSharp.Collections.ListModule.Collect<Melronor.PlcReverse.Ir.CoilCondition, Melronor.PlcReverse.Ir.CoilCondition>(this, Microsoft.FSharp.Collections.ArrayModule.ToList<Melronor.PlcReverse.Ir.CoilCondition>(((Melronor.PlcReverse.Ir.CoilCondition.And)c)._operands));
                }
                if (c.IsAlwaysTrue)
                {
                    // An AlwaysTrue anywhere in the tree, even at the top, yields an empty list,
                    // so the caller sees no conjuncts for it.
                    return Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>.Empty;
                }
                // Any other condition becomes a one-item list, which keeps an Or nested in an And
                // as one unit.
                return new Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>((Melronor.PlcReverse.Ir.CoilCondition)c, Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>.Empty);
            }

            internal static readonly XgwxDirectParser.FlattenAndCondition Instance = new XgwxDirectParser.FlattenAndCondition();
        }

        /// <summary>
        /// Mirrors FlattenAndCondition for disjunctions: it opens nested Or conditions and drops
        /// AlwaysFalse, which adds nothing to an OR.
        /// </summary>
        [System.Serializable]
        internal sealed class FlattenOrCondition : Microsoft.FSharp.Core.FSharpFunc<Melronor.PlcReverse.Ir.CoilCondition,Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal FlattenOrCondition() { }
            public override Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition> Invoke(Melronor.PlcReverse.Ir.CoilCondition c)
            {
                if (c.IsOr)
                {
                    // Example: Or(a, Or(AlwaysFalse, b)) gives [a; b]. An And inside an Or stays
                    // whole, and an Or with no operands gives the empty list.
                    return Microsoft.FSharp.Collections.ListModule.Collect<Melronor.PlcReverse.Ir.CoilCondition, Melronor.PlcReverse.Ir.CoilCondition>(this, Microsoft.FSharp.Collections.ArrayModule.ToList<Melronor.PlcReverse.Ir.CoilCondition>(((Melronor.PlcReverse.Ir.CoilCondition.Or)c)._operands));
                }
                if (c.IsAlwaysFalse)
                {
                    return Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>.Empty;
                }
                return new Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>((Melronor.PlcReverse.Ir.CoilCondition)c, Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>.Empty);
            }

            internal static readonly XgwxDirectParser.FlattenOrCondition Instance = new XgwxDirectParser.FlattenOrCondition();
        }

        /// <summary>
        /// Tests a condition for structural equality with the captured Expected using F# generic
        /// equality, so two separately built conditions with equal structure match. Suited to
        /// Exists or Contains style checks over condition lists.
        /// </summary>
        [System.Serializable]
        internal sealed class CoilConditionMatcher : Microsoft.FSharp.Core.FSharpFunc<Melronor.PlcReverse.Ir.CoilCondition, System.Boolean>
        {
            /// <summary>
            /// Hidden from the debugger view; it is set once in the constructor and only read
            /// afterwards.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Melronor.PlcReverse.Ir.CoilCondition Expected;

            [System.Diagnostics.DebuggerNonUserCode]
            internal CoilConditionMatcher(Melronor.PlcReverse.Ir.CoilCondition x) { this.Expected = x; }
            public override System.Boolean Invoke(Melronor.PlcReverse.Ir.CoilCondition y)
            {
                return Expected.Equals(y, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Returns true for every condition that is not structurally equal to Expected and false
        /// for every copy of it. Used as a filter, it removes all occurrences of Expected from a
        /// list and leaves the rest in order.
        /// </summary>
        [System.Serializable]
        internal sealed class AlwaysTruePredicate : Microsoft.FSharp.Core.FSharpFunc<Melronor.PlcReverse.Ir.CoilCondition, System.Boolean>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Melronor.PlcReverse.Ir.CoilCondition Expected;

            [System.Diagnostics.DebuggerNonUserCode]
            internal AlwaysTruePredicate(Melronor.PlcReverse.Ir.CoilCondition x) { this.Expected = x; }
            public override System.Boolean Invoke(Melronor.PlcReverse.Ir.CoilCondition y)
            {
                // Same equality as CoilConditionMatcher, with the result inverted.
                if (Expected.Equals(y, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Rewrites an edge (source, target, condition) so both endpoints become the values
        /// FindRoot returns for them over the captured parent dictionary. It drops the edge, by
        /// returning None, once both ends map to the same value. Used with a choose step, it leaves
        /// only edges between distinct roots.
        /// </summary>
        [System.Serializable]
        internal sealed class BridgeLookup : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>,Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>>>
        {
            /// <summary>
            /// Held by reference, so entries the caller adds to parent before this runs are seen by
            /// FindRoot.
            /// </summary>
            public System.Collections.Generic.Dictionary<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>> parent;

            [System.Diagnostics.DebuggerNonUserCode]
            internal BridgeLookup(System.Collections.Generic.Dictionary<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>> parent) { this.parent = parent; }
            public override Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>> Invoke(System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.ValueTuple<System.Int32, System.Int32> s = tupledArg.Item1;
                System.ValueTuple<System.Int32, System.Int32> t = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition cond = tupledArg.Item3;
                // Both endpoints go through the same parent dictionary, so they are comparable
                // only after both lookups.
                System.ValueTuple<System.Int32, System.Int32> vtuple_0 = XgwxDirectParser.FindRoot(parent, s);
                System.ValueTuple<System.Int32, System.Int32> sR = vtuple_0;
                System.ValueTuple<System.Int32, System.Int32> vtuple_1 = XgwxDirectParser.FindRoot(parent, t);
                System.ValueTuple<System.Int32, System.Int32> tR = vtuple_1;
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(sR, tR))
                {
                    // In the F# option type, null stands for None, so the edge is left out of a
                    // choose result.
                    return null;
                }
                // The condition is carried over unchanged; only the endpoints are replaced by
                // their roots.
                return Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.ValueTuple<System.Int32, System.Int32>, System.ValueTuple<System.Int32, System.Int32>, Melronor.PlcReverse.Ir.CoilCondition>>.Some(new System.Tuple<System.ValueTuple<System.Int32, System.Int32>, System.ValueTuple<System.Int32, System.Int32>, Melronor.PlcReverse.Ir.CoilCondition>(sR, tR, cond));
            }
        }

        /// <summary>
        /// True when either raw endpoint of an edge equals the captured tRoot0, so it selects every
        /// edge touching that node in either direction. The endpoints are compared as given, not
        /// passed through FindRoot.
        /// </summary>
        [System.Serializable]
        internal sealed class EndpointRootMatcher : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>,System.Boolean>
        {
            public System.ValueTuple<System.Int32, System.Int32> tRoot0;

            [System.Diagnostics.DebuggerNonUserCode]
            internal EndpointRootMatcher(System.ValueTuple<System.Int32, System.Int32> tRoot0) { this.tRoot0 = tRoot0; }
            public override System.Boolean Invoke(System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.ValueTuple<System.Int32, System.Int32> s = tupledArg.Item1;
                System.ValueTuple<System.Int32, System.Int32> t = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition _ = tupledArg.Item3;
                // Compares both ints of the pair; the target is checked only if the source does
                // not match.
                System.Boolean result = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(s, tRoot0);
                if (result)
                {
                    return true;
                }
                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(t, tRoot0);
            }
        }

        /// <summary>
        /// Projects an (int, int, condition) triple to its condition, for example to turn a sorted
        /// triple list into a condition list.
        /// </summary>
        [System.Serializable]
        internal sealed class SelectThirdItem : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>,Melronor.PlcReverse.Ir.CoilCondition>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal SelectThirdItem() { }
            public override Melronor.PlcReverse.Ir.CoilCondition Invoke(System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.Int32 _ = tupledArg.Item1;
                System.Int32 _2 = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition c = tupledArg.Item3;
                return c;
            }

            internal static readonly XgwxDirectParser.SelectThirdItem Instance = new XgwxDirectParser.SelectThirdItem();
        }

        /// <summary>
        /// Projects an (int, int, condition) triple to its second int, the sort key
        /// MergeSortedAndConditions uses.
        /// </summary>
        [System.Serializable]
        internal sealed class SelectSecondInt : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>,System.Int32>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal SelectSecondInt() { }
            public override System.Int32 Invoke(System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.Int32 _ = tupledArg.Item1;
                System.Int32 o = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition _2 = tupledArg.Item3;
                return o;
            }

            internal static readonly XgwxDirectParser.SelectSecondInt Instance = new XgwxDirectParser.SelectSecondInt();
        }

        /// <summary>
        /// Turns one group, given as (key, items), into a single condition. It orders the items by
        /// their second int, keeps only their conditions, and passes that list with flattenAndCond
        /// to SimplifyAndCondition. The group key is not used.
        /// </summary>
        [System.Serializable]
        internal sealed class MergeSortedAndConditions : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Int32, Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>>>,Melronor.PlcReverse.Ir.CoilCondition>
        {
            /// <summary>
            /// The And-flattening function handed on to SimplifyAndCondition; supplied by the
            /// constructor instead of read from the shared instance.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<Melronor.PlcReverse.Ir.CoilCondition,Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>> flattenAndCond;

            [System.Diagnostics.DebuggerNonUserCode]
            internal MergeSortedAndConditions(Microsoft.FSharp.Core.FSharpFunc<Melronor.PlcReverse.Ir.CoilCondition,Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ir.CoilCondition>> flattenAndCond) { this.flattenAndCond = flattenAndCond; }
            public override Melronor.PlcReverse.Ir.CoilCondition Invoke(System.Tuple<System.Int32, Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>>> tupledArg)
            {
                System.Int32 _ = tupledArg.Item1;
                Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>> items = tupledArg.Item2;
                // List.sortBy is stable, so items with equal second ints keep their input order.
                // Example: [(4,7,c1); (4,2,c2)] sorts to [(4,2,c2); (4,7,c1)], and
                // SimplifyAndCondition receives [c2; c1].
                return XgwxDirectParser.SimplifyAndCondition(flattenAndCond, Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>, Melronor.PlcReverse.Ir.CoilCondition>(XgwxDirectParser.SelectThirdItem.Instance, Microsoft.FSharp.Collections.ListModule.SortBy<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>, System.Int32>(XgwxDirectParser.SelectSecondInt.Instance, items)));
            }
        }

        /// <summary>
        /// Returns the key of a (key, items) group pair and ignores the items, for example to order
        /// groups by key.
        /// </summary>
        [System.Serializable]
        internal sealed class GroupKeySelector : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Int32, Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>>>,System.Int32>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal GroupKeySelector() { }
            public override System.Int32 Invoke(System.Tuple<System.Int32, Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>>> tupledArg)
            {
                System.Int32 ro1 = tupledArg.Item1;
                Microsoft.FSharp.Collections.FSharpList<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>> _ = tupledArg.Item2;
                return ro1;
            }

            internal static readonly XgwxDirectParser.GroupKeySelector Instance = new XgwxDirectParser.GroupKeySelector();
        }

        /// <summary>
        /// Returns the first int of an (int, int, condition) triple, the value the groups above are
        /// keyed on, so it can serve as the grouping key for the raw triples.
        /// </summary>
        [System.Serializable]
        internal sealed class GroupKeySelector2 : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>,System.Int32>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal GroupKeySelector2() { }
            public override System.Int32 Invoke(System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.Int32 ro1 = tupledArg.Item1;
                System.Int32 _ = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition _2 = tupledArg.Item3;
                return ro1;
            }

            internal static readonly XgwxDirectParser.GroupKeySelector2 Instance = new XgwxDirectParser.GroupKeySelector2();
        }

        /// <summary>
        /// Turns a 6-tuple of (srcIR, dstIR, dstPos, boolTag, an optional string, opIdRaw) into an
        /// optional (int, int, condition) triple through TryCreateContactCondition. Entries it
        /// cannot use come back as None.
        /// </summary>
        [System.Serializable]
        internal sealed class BuildCoilOption : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.Int32, System.Int32, System.Int32, System.Int32, Microsoft.FSharp.Core.FSharpOption<System.String>, System.String>,Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal BuildCoilOption() { }
            public override Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.Int32, System.Int32, Melronor.PlcReverse.Ir.CoilCondition>> Invoke(System.Tuple<System.Int32, System.Int32, System.Int32, System.Int32, Microsoft.FSharp.Core.FSharpOption<System.String>, System.String> tupledArg)
            {
                System.Int32 srcIR = tupledArg.Item1;
                System.Int32 dstIR = tupledArg.Item2;
                System.Int32 dstPos = tupledArg.Item3;
                System.Int32 boolTag = tupledArg.Item4;
                // The optional fifth item is never read.
                Microsoft.FSharp.Core.FSharpOption<System.String> _ = tupledArg.Item5;
                System.String opIdRaw = tupledArg.Item6;
                // Any nonzero boolTag yields None, so only rows with boolTag 0 can produce a
                // condition.
                if (boolTag != 0)
                {
                    return null;
                }
                else if (System.String.IsNullOrWhiteSpace(opIdRaw))
                {
                    return null;
                }
                // The result is returned as is, so TryCreateContactCondition may itself yield None
                // for a usable-looking row.
                return XgwxDirectParser.TryCreateContactCondition(opIdRaw, srcIR, dstIR, dstPos, null);
            }

            internal static readonly XgwxDirectParser.BuildCoilOption Instance = new XgwxDirectParser.BuildCoilOption();
        }

        /// <summary>
        /// Builds an order-independent key from an edge's two endpoints, putting the smaller first,
        /// so (a, b) and (b, a) give the same key. The condition is ignored, so two edges between
        /// the same nodes with different conditions share one key.
        /// </summary>
        [System.Serializable]
        internal sealed class EdgeEndpointsKey : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>,System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal EdgeEndpointsKey() { }
            public override System.Tuple<System.ValueTuple<System.Int32, System.Int32>, System.ValueTuple<System.Int32, System.Int32>> Invoke(System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.ValueTuple<System.Int32, System.Int32> a = tupledArg.Item1;
                System.ValueTuple<System.Int32, System.Int32> b = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition _ = tupledArg.Item3;
                // F# generic comparison orders value tuples by first item, then by second.
                // Example: endpoints (3,1) and (2,5) give the key ((2,5),(3,1)) whichever order
                // they arrive in.
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(a, b))
                {
                    return new System.Tuple<System.ValueTuple<System.Int32, System.Int32>, System.ValueTuple<System.Int32, System.Int32>>(a, b);
                }
                // Reached when a is not less than b, including a equal to b; a self-loop then
                // yields (a, a) either way.
                return new System.Tuple<System.ValueTuple<System.Int32, System.Int32>, System.ValueTuple<System.Int32, System.Int32>>(b, a);
            }

            internal static readonly XgwxDirectParser.EdgeEndpointsKey Instance = new XgwxDirectParser.EdgeEndpointsKey();
        }

        /// <summary>
        /// Projects an edge triple to its condition, for example to collect the conditions of all
        /// edges that share one endpoint key.
        /// </summary>
        [System.Serializable]
        internal sealed class ConditionOfEdge : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>,Melronor.PlcReverse.Ir.CoilCondition>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ConditionOfEdge() { }
            public override Melronor.PlcReverse.Ir.CoilCondition Invoke(System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.ValueTuple<System.Int32, System.Int32> _ = tupledArg.Item1;
                System.ValueTuple<System.Int32, System.Int32> _2 = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition c = tupledArg.Item3;
                return c;
            }

            internal static readonly XgwxDirectParser.ConditionOfEdge Instance = new XgwxDirectParser.ConditionOfEdge();
        }

        /// <summary>
        /// Same rewriting as BridgeLookup: each endpoint becomes its FindRoot value over parent,
        /// and edges whose ends share a root come back as None. Passed to a choose step, it leaves
        /// only edges between distinct roots.
        /// </summary>
        [System.Serializable]
        internal sealed class ResolvedEdgeFilter : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>,Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>>>
        {
            /// <summary>
            /// Held by reference; it must hold the final merges before this runs for the rewrite to
            /// reflect them.
            /// </summary>
            public System.Collections.Generic.Dictionary<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>> parent;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ResolvedEdgeFilter(System.Collections.Generic.Dictionary<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>> parent) { this.parent = parent; }
            public override Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.ValueTuple<System.Int32, System.Int32>, System.ValueTuple<System.Int32, System.Int32>, Melronor.PlcReverse.Ir.CoilCondition>> Invoke(System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.ValueTuple<System.Int32, System.Int32> src = tupledArg.Item1;
                System.ValueTuple<System.Int32, System.Int32> dst = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition cond = tupledArg.Item3;
                System.ValueTuple<System.Int32, System.Int32> vtuple_0 = XgwxDirectParser.FindRoot(parent, src);
                System.ValueTuple<System.Int32, System.Int32> sR = vtuple_0;
                System.ValueTuple<System.Int32, System.Int32> vtuple_1 = XgwxDirectParser.FindRoot(parent, dst);
                System.ValueTuple<System.Int32, System.Int32> tR = vtuple_1;
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(sR, tR))
                {
                    return null;
                }
                return Microsoft.FSharp.Core.FSharpOption<System.Tuple<System.ValueTuple<System.Int32, System.Int32>, System.ValueTuple<System.Int32, System.Int32>, Melronor.PlcReverse.Ir.CoilCondition>>.Some(new System.Tuple<System.ValueTuple<System.Int32, System.Int32>, System.ValueTuple<System.Int32, System.Int32>, Melronor.PlcReverse.Ir.CoilCondition>(sR, tR, cond));
            }
        }

        /// <summary>
        /// Picks, from a map of node id to a count, every node that is neither SourceId nor
        /// TargetId and whose count is at most 1. The matching node ids come back as Some, ready
        /// for a choose step.
        /// </summary>
        [System.Serializable]
        internal sealed class ContactPointFilter : Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.KeyValuePair<System.ValueTuple<System.Int32, System.Int32>,System.Int32>,Microsoft.FSharp.Core.FSharpOption<System.ValueTuple<System.Int32, System.Int32>>>
        {
            public System.ValueTuple<System.Int32, System.Int32> SourceId;
            public System.ValueTuple<System.Int32, System.Int32> TargetId;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ContactPointFilter(System.ValueTuple<System.Int32, System.Int32> sId, System.ValueTuple<System.Int32, System.Int32> tId) { this.SourceId = sId; this.TargetId = tId; }
            public override Microsoft.FSharp.Core.FSharpOption<System.ValueTuple<System.Int32, System.Int32>> Invoke(System.Collections.Generic.KeyValuePair<System.ValueTuple<System.Int32, System.Int32>, System.Int32> kv)
            {
                // The count value; its meaning is set by whoever fills the map.
                System.Int32 c = kv.Value;
                System.ValueTuple<System.Int32, System.Int32> nid = kv.Key;
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(nid, this.SourceId))
                {
                    return null;
                }
                else
                {
                    System.ValueTuple<System.Int32, System.Int32> nid_3 = kv.Key;
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(nid_3, this.TargetId))
                    {
                        return null;
                    }
                    else
                    {
                        System.Int32 c_2 = c;
                        // The test is <= 1, so a count of 0 qualifies as well as 1. Example:
                        // counts {S:1, T:1, n1:1, n2:0, n3:2} with S and T as the endpoints yield
                        // n1 and n2.
                        if (c_2 <= 1)
                        {
                            return Microsoft.FSharp.Core.FSharpOption<System.ValueTuple<System.Int32, System.Int32>>.Some(kv.Key);
                        }
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps an edge only when neither endpoint is in the captured node set, so any edge
        /// touching a listed node is filtered out.
        /// </summary>
        [System.Serializable]
        internal sealed class EdgeInSetFilter : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>,System.Boolean>
        {
            /// <summary>
            /// Shared with the caller by reference; nodes added to it before filtering take effect.
            /// </summary>
            public System.Collections.Generic.HashSet<System.ValueTuple<System.Int32, System.Int32>> deadNodes;

            [System.Diagnostics.DebuggerNonUserCode]
            internal EdgeInSetFilter(System.Collections.Generic.HashSet<System.ValueTuple<System.Int32, System.Int32>> deadNodes) { this.deadNodes = deadNodes; }
            public override System.Boolean Invoke(System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.ValueTuple<System.Int32, System.Int32> s = tupledArg.Item1;
                System.ValueTuple<System.Int32, System.Int32> t = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition _ = tupledArg.Item3;
                // The target is looked up only when the source is absent from the set.
                System.Boolean result = !deadNodes.Contains(s);
                if (result)
                {
                    return !deadNodes.Contains(t);
                }
                return result;
            }
        }

        /// <summary>
        /// Same shape as ContactPointFilter but selects nodes whose count is exactly 2, again
        /// skipping SourceId and TargetId. Example: counts {S:2, n1:2, n2:1, n3:3} yield only n1; S
        /// is excluded although its count is 2.
        /// </summary>
        [System.Serializable]
        internal sealed class EndpointMatch : Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.KeyValuePair<System.ValueTuple<System.Int32, System.Int32>,System.Int32>,Microsoft.FSharp.Core.FSharpOption<System.ValueTuple<System.Int32, System.Int32>>>
        {
            public System.ValueTuple<System.Int32, System.Int32> SourceId;
            public System.ValueTuple<System.Int32, System.Int32> TargetId;

            [System.Diagnostics.DebuggerNonUserCode]
            internal EndpointMatch(System.ValueTuple<System.Int32, System.Int32> sId, System.ValueTuple<System.Int32, System.Int32> tId) { this.SourceId = sId; this.TargetId = tId; }
            public override Microsoft.FSharp.Core.FSharpOption<System.ValueTuple<System.Int32, System.Int32>> Invoke(System.Collections.Generic.KeyValuePair<System.ValueTuple<System.Int32, System.Int32>, System.Int32> kv)
            {
                System.Int32 c = kv.Value;
                System.ValueTuple<System.Int32, System.Int32> nid = kv.Key;
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(nid, this.SourceId))
                {
                    return null;
                }
                else
                {
                    System.ValueTuple<System.Int32, System.Int32> nid_3 = kv.Key;
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(nid_3, this.TargetId))
                    {
                        return null;
                    }
                    else if (c == 2)
                    {
                        return Microsoft.FSharp.Core.FSharpOption<System.ValueTuple<System.Int32, System.Int32>>.Some(kv.Key);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// True when either endpoint of an edge equals the captured mid node, so a filter with it
        /// collects all edges into or out of mid.
        /// </summary>
        [System.Serializable]
        internal sealed class EdgeTouchesMidFilter : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition>,System.Boolean>
        {
            public System.ValueTuple<System.Int32, System.Int32> mid;

            [System.Diagnostics.DebuggerNonUserCode]
            internal EdgeTouchesMidFilter(System.ValueTuple<System.Int32, System.Int32> mid) { this.mid = mid; }
            public override System.Boolean Invoke(System.Tuple<System.ValueTuple<System.Int32, System.Int32>,System.ValueTuple<System.Int32, System.Int32>,Melronor.PlcReverse.Ir.CoilCondition> tupledArg)
            {
                System.ValueTuple<System.Int32, System.Int32> s = tupledArg.Item1;
                System.ValueTuple<System.Int32, System.Int32> t = tupledArg.Item2;
                Melronor.PlcReverse.Ir.CoilCondition _ = tupledArg.Item3;
                System.Boolean result = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(s, this.mid);
                if (result)
                {
                    return true;
                }
                // Reached only when the source differs from mid.
                System.Boolean tB = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.ValueTuple<System.Int32, System.Int32>>(t, this.mid);
                return tB;
            }
        }

        /// <summary>
        /// Matches elements whose local name is exactly "Rung", case-sensitive and in any XML
        /// namespace.
        /// </summary>
        [System.Serializable]
        internal sealed class IsRungElement : Microsoft.FSharp.Core.FSharpFunc<System.Xml.Linq.XElement,System.Boolean>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal IsRungElement() { }
            public override System.Boolean Invoke(System.Xml.Linq.XElement x)
            {
                return string.Equals(x.Name.LocalName, "Rung");
            }

            /// <summary>
            /// Stateless, so this one instance is reused for every rung lookup.
            /// </summary>
            internal static readonly XgwxDirectParser.IsRungElement Instance = new XgwxDirectParser.IsRungElement();
        }
    }
}
