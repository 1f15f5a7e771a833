/*
 * Expands endpoint references against a list of work declarations and combines the results into
 * paths whose symbol bindings agree, using F# function objects over FSharpList and FSharpMap.
 * ExpandEndpointWithBindings turns one endpoint into a list of alternatives, each a list of
 * endpoint items paired with a map of bindings, and sets a shared anySym flag when an expansion is
 * symbolic. CombineWithAccumulator crosses the paths built so far with the next endpoint's
 * alternatives, keeping only pairs whose bindings are compatible and prepending the new items, so
 * FlattenReversedPaths must reverse each path before concatenating it. A second set of closures
 * expands source and target endpoints into plain reference lists and lines them up by index,
 * letting a one-item list stand for every index. WorkBudgetFailure records a system index,
 * optional flow, work and API indices and a Diagnostic, and orders failures field by field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

using DotNetRefForStrings = System.Func<System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>, string>;
using EndpointItemsToWorkCombos = System.Func<Microsoft.FSharp.Collections.FSharpList<EndpointItem>, System.Tuple<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<EndpointItem>>, Microsoft.FSharp.Collections.FSharpMap<string, int>>>;
using IndexMapping = System.Tuple<Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>>, bool, bool>;
using IndexMapping2 = System.Tuple<Microsoft.FSharp.Collections.FSharpList<System.Tuple<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<EndpointItem>>, Microsoft.FSharp.Collections.FSharpMap<string, int>>>, bool>;
using ReducedWorkItems = Microsoft.FSharp.Collections.FSharpList<System.Tuple<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<EndpointItem>>, Microsoft.FSharp.Collections.FSharpMap<string, int>>>;
using SymRefDictionary = Microsoft.FSharp.Collections.FSharpMap<string, int>;
using IndexMappingAccumulator = Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>>;
using PathsMapping = System.Tuple<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<EndpointItem>>, Microsoft.FSharp.Collections.FSharpMap<string, int>>;
using ReducedSymsMappingAccumulator = Microsoft.FSharp.Collections.FSharpList<System.Tuple<Microsoft.FSharp.Collections.FSharpList<EndpointItem>, Microsoft.FSharp.Collections.FSharpMap<string, int>>>;
using ReducedSymsMapping = Microsoft.FSharp.Collections.FSharpList<System.Tuple<Microsoft.FSharp.Collections.FSharpList<EndpointItem>, Microsoft.FSharp.Collections.FSharpMap<string, int>>>;
using PathsMappingAccumulator = Microsoft.FSharp.Collections.FSharpList<System.Tuple<Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<EndpointItem>>, Microsoft.FSharp.Collections.FSharpMap<string, int>>>;

public static partial class CoreEngine
{
    internal sealed partial class gw
       : FSharpFunc<Tuple<string, SymRefDictionary>, Tuple<FSharpList<EndpointItem>, SymRefDictionary>>
    {
        /// <summary>
        /// Wraps one expanded reference into its own one-item alternative: the name becomes an
        /// EndpointItem carrying the role of the endpoint held in it, and the reference's bindings
        /// pass through unchanged, so each reference keeps the bindings it was expanded with.
        /// </summary>
        public override Tuple<FSharpList<EndpointItem>, SymRefDictionary> Invoke(Tuple<string, SymRefDictionary> tupledArg)
        {
            string refName = tupledArg.Item1;
            SymRefDictionary bindings = tupledArg.Item2;
            return new Tuple<FSharpList<EndpointItem>, SymRefDictionary>(
                FSharpList<EndpointItem>.Cons(new EndpointItem(refName, this.it.Role), FSharpList<EndpointItem>.Empty),
                bindings);
        }
    }

    /// <summary>
    /// Expands one endpoint into its alternatives. anySym is a mutable reference cell supplied by
    /// the caller; it is set to true when an endpoint expands symbolically and is never reset here,
    /// so one cell can collect that fact across a whole list of endpoints.
    /// </summary>
    [Serializable]
    internal sealed class ExpandEndpointWithBindings : FSharpFunc<EndpointItem, ReducedSymsMapping>
    {
        public FSharpList<WorkDecl> works;
        public FSharpRef<bool> anySym;

        [DebuggerNonUserCode]
        internal ExpandEndpointWithBindings(FSharpList<WorkDecl> works, FSharpRef<bool> anySym)
        {
            this.works = works;
            this.anySym = anySym;
        }

        public override ReducedSymsMapping Invoke(EndpointItem it)
        {
            // Item1 holds the expanded names with their bindings, and Item3 tells whether the
            // expansion was symbolic.
            IndexMapping expanded = CoreEngine.expandRefWithBindings(this.works, it.Ref);
            bool isSymbolic = expanded.Item3;
            IndexMappingAccumulator refs = expanded.Item1;
            if (isSymbolic)
                this.anySym.contents = true;
            // A non-symbolic reference that expands to several names yields a single alternative
            // holding the items built by gv from every name, with empty bindings, so all the names
            // travel together in every path. Example: refs A, B, C give one alternative of three
            // items rather than three alternatives.
            if (!isSymbolic && refs.Length > 1)
            {
                return ReducedSymsMapping.Cons(
                    new Tuple<FSharpList<EndpointItem>, SymRefDictionary>(
                        ListModule.Map<Tuple<string, SymRefDictionary>, EndpointItem>(new CoreEngine.gv(it), refs),
                        MapModule.Empty<string, int>()),
                    ReducedSymsMapping.Empty);
            }
            // Otherwise, whether symbolic or with at most one name, each name becomes a separate
            // alternative with its own bindings, so the combining step picks one per path; an
            // empty refs list gives no alternatives at all.
            return ListModule.Map<Tuple<string, SymRefDictionary>, Tuple<FSharpList<EndpointItem>, SymRefDictionary>>(new CoreEngine.gw(it), refs);
        }
    }

    [Serializable]
    internal sealed partial class CombineWithAccumulator : FSharpFunc<ReducedSymsMapping, ReducedWorkItems>
    {
        /// <summary>
        /// Paths built so far: each is a list of per-endpoint item lists, newest endpoint first,
        /// paired with the bindings accumulated along it.
        /// </summary>
        public IEnumerable<PathsMapping> acc;

        [DebuggerNonUserCode]
        internal CombineWithAccumulator(IEnumerable<PathsMapping> acc)
        {
            this.acc = acc;
        }

        /// <summary>
        /// Extends every path so far with every alternative of the next endpoint whose bindings
        /// agree with the path's, prepending the alternative's items and merging the bindings.
        /// </summary>
        public override ReducedWorkItems Invoke(ReducedSymsMapping alternatives)
        {
            // The result is the cross product of acc and alternatives filtered by binding
            // compatibility, so an empty acc or an empty alternatives list gives an empty result;
            // 2 paths and 3 alternatives yield at most 6 paths.
            var result = new List<PathsMapping>();
            foreach (PathsMapping path in acc)
            {
                foreach (Tuple<FSharpList<EndpointItem>, SymRefDictionary> alternative in alternatives)
                {
                    // compatibleBindings decides whether the two maps may be merged; pairs it
                    // rejects are dropped without being reported.
                    if (compatibleBindings(path.Item2, alternative.Item2))
                    {
                        // Maps are immutable, so the merge starts from the path's map and rebinds
                        // the variable on each Add, and an entry from the alternative replaces one
                        // with the same key. Example: a path with {x:1} merged with {y:2} gives
                        // {x:1, y:2}.
                        SymRefDictionary merged = path.Item2;
                        foreach (KeyValuePair<string, int> binding in alternative.Item2)
                            merged = merged.Add(binding.Key, binding.Value);
                        // The alternative's items are prepended, which keeps each path in reverse
                        // endpoint order until FlattenReversedPaths restores it.
                        result.Add(new PathsMapping(FSharpList<FSharpList<EndpointItem>>.Cons(alternative.Item1, path.Item1), merged));
                    }
                }
            }
            // The paths come out in loop order: grouped by the input path, then by alternative
            // within each group.
            return ListModule.OfSeq(result);
        }
    }

    /// <summary>
    /// Identity on item lists, passed to ListModule.Collect so that it concatenates a list of lists
    /// without changing the inner lists; one shared instance serves every call.
    /// </summary>
    [Serializable]
    internal sealed class IdentityList : FSharpFunc<FSharpList<EndpointItem>, FSharpList<EndpointItem>>
    {
        [DebuggerNonUserCode]
        internal IdentityList()
        {
        }

        public override FSharpList<EndpointItem> Invoke(FSharpList<EndpointItem> x) => x;

        internal static readonly CoreEngine.IdentityList Instance = new CoreEngine.IdentityList();
    }

    /// <summary>
    /// Turns a finished path into one flat item list with its bindings. Because
    /// CombineWithAccumulator prepends each endpoint's items, the list of lists is reversed first:
    /// [[c]; [a; b]] becomes [[a; b]; [c]] and then [a; b; c].
    /// </summary>
    [Serializable]
    internal sealed class FlattenReversedPaths : FSharpFunc<PathsMapping, Tuple<FSharpList<EndpointItem>, SymRefDictionary>>
    {
        [DebuggerNonUserCode]
        internal FlattenReversedPaths()
        {
        }

        public override Tuple<FSharpList<EndpointItem>, SymRefDictionary> Invoke(PathsMapping tupledArg)
        {
            FSharpList<FSharpList<EndpointItem>> paths = tupledArg.Item1;
            SymRefDictionary bindings = tupledArg.Item2;
            return new Tuple<FSharpList<EndpointItem>, SymRefDictionary>(
                ListModule.Collect<FSharpList<EndpointItem>, EndpointItem>(CoreEngine.IdentityList.Instance, ListModule.Reverse<FSharpList<EndpointItem>>(paths)),
                bindings);
        }

        internal static readonly CoreEngine.FlattenReversedPaths Instance = new CoreEngine.FlattenReversedPaths();
    }

    /// <summary>
    /// Forwards every call unchanged to the function held in inner.
    /// </summary>
    [Serializable]
    internal sealed class ApplyCombiner : FSharpFunc<ReducedSymsMapping, ReducedWorkItems>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<ReducedSymsMapping, ReducedWorkItems> inner;

        [DebuggerNonUserCode]
        internal ApplyCombiner(FSharpFunc<ReducedSymsMapping, ReducedWorkItems> inner)
        {
            this.inner = inner;
        }

        public override ReducedWorkItems Invoke(ReducedSymsMapping symsMappings) =>
            this.inner.Invoke(symsMappings);
    }

    /// <summary>
    /// Curried combiner: applied to the paths collected so far, it builds through concatMapSeq a
    /// function that takes the next endpoint's alternatives and returns paths of the same form,
    /// then wraps that function in ApplyCombiner.
    /// </summary>
    [Serializable]
    internal sealed class CreateCombiner : FSharpFunc<ReducedWorkItems, FSharpFunc<ReducedSymsMapping, ReducedWorkItems>>
    {
        [DebuggerNonUserCode]
        internal CreateCombiner()
        {
        }

        public override FSharpFunc<ReducedSymsMapping, ReducedWorkItems> Invoke(ReducedWorkItems pathsMappings)
        {
            FSharpFunc<ReducedSymsMapping, ReducedWorkItems> combine = CoreEngine.concatMapSeq(pathsMappings);
            return new CoreEngine.ApplyCombiner(combine);
        }

        internal static readonly CoreEngine.CreateCombiner Instance = new CoreEngine.CreateCombiner();
    }

    /// <summary>
    /// Projects an expanded reference onto its name and drops its bindings.
    /// </summary>
    [Serializable]
    internal sealed class SelectRefNameA : FSharpFunc<Tuple<string, SymRefDictionary>, string>
    {
        [DebuggerNonUserCode]
        internal SelectRefNameA()
        {
        }

        public override string Invoke(Tuple<string, SymRefDictionary> tupledArg) => tupledArg.Item1;

        internal static readonly CoreEngine.SelectRefNameA Instance = new CoreEngine.SelectRefNameA();
    }

    /// <summary>
    /// Same projection as SelectRefNameA: keeps only the name of a name-and-bindings pair.
    /// </summary>
    [Serializable]
    internal sealed class SelectRefNameB : FSharpFunc<Tuple<string, SymRefDictionary>, string>
    {
        [DebuggerNonUserCode]
        internal SelectRefNameB()
        {
        }

        public override string Invoke(Tuple<string, SymRefDictionary> tupledArg) => tupledArg.Item1;

        internal static readonly CoreEngine.SelectRefNameB Instance = new CoreEngine.SelectRefNameB();
    }

    /// <summary>
    /// Same projection as SelectRefNameA: keeps only the name of a name-and-bindings pair.
    /// </summary>
    [Serializable]
    internal sealed class SelectRefNameC : FSharpFunc<Tuple<string, SymRefDictionary>, string>
    {
        [DebuggerNonUserCode]
        internal SelectRefNameC()
        {
        }

        public override string Invoke(Tuple<string, SymRefDictionary> tupledArg) => tupledArg.Item1;

        internal static readonly CoreEngine.SelectRefNameC Instance = new CoreEngine.SelectRefNameC();
    }

    /// <summary>
    /// Builds an endpoint item for one expanded name and keeps the role of the original target
    /// endpoint, so expansion never changes an item's role.
    /// </summary>
    [Serializable]
    internal sealed class RebindTargetEndpoint : FSharpFunc<string, EndpointItem>
    {
        public EndpointItem it;

        [DebuggerNonUserCode]
        internal RebindTargetEndpoint(EndpointItem it)
        {
            this.it = it;
        }

        public override EndpointItem Invoke(string r) => new EndpointItem(r, this.it.Role);
    }

    /// <summary>
    /// Expands a target endpoint through expandRef and rebuilds each resulting name as an item with
    /// the endpoint's role, giving as many items as expandRef returns names.
    /// </summary>
    [Serializable]
    internal sealed class ExpandTargetEndpoint : FSharpFunc<EndpointItem, FSharpList<EndpointItem>>
    {
        public FSharpList<WorkDecl> works;

        [DebuggerNonUserCode]
        internal ExpandTargetEndpoint(FSharpList<WorkDecl> works)
        {
            this.works = works;
        }

        public override FSharpList<EndpointItem> Invoke(EndpointItem it) =>
            ListModule.Map<string, EndpointItem>(new CoreEngine.RebindTargetEndpoint(it), CoreEngine.expandRef(this.works, it.Ref));
    }

    /// <summary>
    /// Accepts a target item list when it has exactly one item or exactly as many items as tRefs.
    /// Example: with three target references, lists of length 3 or 1 pass and a list of length 2
    /// fails.
    /// </summary>
    [Serializable]
    internal sealed class MatchesTargetCount : FSharpFunc<FSharpList<EndpointItem>, bool>
    {
        public FSharpList<string> tRefs;

        [DebuggerNonUserCode]
        internal MatchesTargetCount(FSharpList<string> tRefs)
        {
            this.tRefs = tRefs;
        }

        public override bool Invoke(FSharpList<EndpointItem> lst)
        {
            if (lst.Length == this.tRefs.Length)
                return true;
            return lst.Length == 1;
        }
    }

    /// <summary>
    /// Chooses the item for position i. A one-item list stands for every position and is returned
    /// whatever i is; a longer list is indexed directly. Example: [x] gives x for i = 2, and [a; b;
    /// c] gives c. Any other list must have more than i items, which holds for lists that passed
    /// MatchesTargetCount when i is below the number of target references.
    /// </summary>
    [Serializable]
    internal sealed class PickTargetAt : FSharpFunc<FSharpList<EndpointItem>, EndpointItem>
    {
        public int i;

        [DebuggerNonUserCode]
        internal PickTargetAt(int i)
        {
            this.i = i;
        }

        public override EndpointItem Invoke(FSharpList<EndpointItem> lst)
        {
            if (lst.Length == 1)
                return lst[0];
            return lst[this.i];
        }
    }

    /// <summary>
    /// Same projection as SelectRefNameA: keeps only the name of a name-and-bindings pair.
    /// </summary>
    [Serializable]
    internal sealed class SelectRefNameD : FSharpFunc<Tuple<string, SymRefDictionary>, string>
    {
        [DebuggerNonUserCode]
        internal SelectRefNameD()
        {
        }

        public override string Invoke(Tuple<string, SymRefDictionary> tupledArg) => tupledArg.Item1;

        internal static readonly CoreEngine.SelectRefNameD Instance = new CoreEngine.SelectRefNameD();
    }

    /// <summary>
    /// Source-side counterpart of RebindTargetEndpoint: it builds the new item from the expanded
    /// name and the source endpoint's role.
    /// </summary>
    [Serializable]
    internal sealed class RebindSourceEndpoint : FSharpFunc<string, EndpointItem>
    {
        public EndpointItem it;

        [DebuggerNonUserCode]
        internal RebindSourceEndpoint(EndpointItem it)
        {
            this.it = it;
        }

        public override EndpointItem Invoke(string r) => new EndpointItem(r, this.it.Role);
    }

    /// <summary>
    /// Same expansion as ExpandTargetEndpoint, applied to source endpoints.
    /// </summary>
    [Serializable]
    internal sealed class ExpandSourceEndpoint : FSharpFunc<EndpointItem, FSharpList<EndpointItem>>
    {
        public FSharpList<WorkDecl> works;

        [DebuggerNonUserCode]
        internal ExpandSourceEndpoint(FSharpList<WorkDecl> works)
        {
            this.works = works;
        }

        public override FSharpList<EndpointItem> Invoke(EndpointItem it) =>
            ListModule.Map<string, EndpointItem>(new CoreEngine.RebindSourceEndpoint(it), CoreEngine.expandRef(this.works, it.Ref));
    }

    /// <summary>
    /// Same length rule as MatchesTargetCount, checked against the number of source references: a
    /// list passes with one item or with exactly sRefs.Length items.
    /// </summary>
    [Serializable]
    internal sealed class MatchesSourceCount : FSharpFunc<FSharpList<EndpointItem>, bool>
    {
        public FSharpList<string> sRefs;

        [DebuggerNonUserCode]
        internal MatchesSourceCount(FSharpList<string> sRefs)
        {
            this.sRefs = sRefs;
        }

        public override bool Invoke(FSharpList<EndpointItem> lst)
        {
            if (lst.Length == this.sRefs.Length)
                return true;
            return lst.Length == 1;
        }
    }

    /// <summary>
    /// Same selection as PickTargetAt for source lists: a one-item list is returned for every
    /// index, and other lists are read at i.
    /// </summary>
    [Serializable]
    internal sealed class PickSourceAt : FSharpFunc<FSharpList<EndpointItem>, EndpointItem>
    {
        public int i;

        [DebuggerNonUserCode]
        internal PickSourceAt(int i)
        {
            this.i = i;
        }

        public override EndpointItem Invoke(FSharpList<EndpointItem> lst)
        {
            if (lst.Length == 1)
                return lst[0];
            return lst[this.i];
        }
    }

    /// <summary>
    /// Expands a declared work by its name enclosed in double quotes, so a work named Pump is
    /// passed to expandRef as the string "Pump" with the quote characters included.
    /// </summary>
    [Serializable]
    internal sealed class ExpandWorkRefs : FSharpFunc<WorkDecl, FSharpList<string>>
    {
        public FSharpList<WorkDecl> works;

        [DebuggerNonUserCode]
        internal ExpandWorkRefs(FSharpList<WorkDecl> works)
        {
            this.works = works;
        }

        public override FSharpList<string> Invoke(WorkDecl work) =>
            CoreEngine.expandRef(this.works, $"\"{work.Name}\"");
    }

    /// <summary>
    /// Expands a reference string exactly as given, with no quoting added, against the same works
    /// list.
    /// </summary>
    [Serializable]
    internal sealed class ExpandRefString : FSharpFunc<string, FSharpList<string>>
    {
        public FSharpList<WorkDecl> works;

        [DebuggerNonUserCode]
        internal ExpandRefString(FSharpList<WorkDecl> works)
        {
            this.works = works;
        }

        public override FSharpList<string> Invoke(string refStr) =>
            CoreEngine.expandRef(this.works, refStr);
    }

    [Serializable,
       CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class WorkBudgetFailure
       : IEquatable<WorkBudgetFailure>, System.Collections.IStructuralEquatable, IComparable<WorkBudgetFailure>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Backing field of SystemIndex; unlike the other indices it is a plain int and is always
        /// present.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item1;
        /// <summary>
        /// Backing fields of FlowIndex, WorkIndex and ApiIndex; each one may be None.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<int> item2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<int> item3;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<int> item4;
        /// <summary>
        /// Backing field of Diagnostic, which is compared last.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Diagnostic item5;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal int SystemIndex
        {
            [DebuggerNonUserCode]
            get => this.item1;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal FSharpOption<int> FlowIndex
        {
            [DebuggerNonUserCode]
            get => this.item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal FSharpOption<int> WorkIndex
        {
            [DebuggerNonUserCode]
            get => this.item3;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal FSharpOption<int> ApiIndex
        {
            [DebuggerNonUserCode]
            get => this.item4;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal Diagnostic Diagnostic
        {
            [DebuggerNonUserCode]
            get => this.item5;
        }

        /// <summary>
        /// Sets all five readonly fields at once, so a failure never changes after it is
        /// constructed.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkBudgetFailure))]
        internal WorkBudgetFailure(int systemIndex, FSharpOption<int> flowIndex, FSharpOption<int> workIndex, FSharpOption<int> apiIndex, Diagnostic diagnostic) =>
            (this.item1, this.item2, this.item3, this.item4, this.item5) = (systemIndex, flowIndex, workIndex, apiIndex, diagnostic);

        /// <summary>
        /// Renders the record with the F# %+A format, which prints its fields in F# structured
        /// form.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<WorkBudgetFailure, string>, Unit, string, string, WorkBudgetFailure>("%+A")).Invoke(this);

        /// <summary>
        /// Orders failures lexicographically by SystemIndex, then FlowIndex, WorkIndex and
        /// ApiIndex, then Diagnostic, and stops at the first field that differs. A null argument
        /// sorts before any failure.
        /// </summary>
        public int CompareTo(WorkBudgetFailure obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = 0;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // Plain integer comparison of SystemIndex, written out so that it yields
                    // exactly -1, 0 or 1. Example: 2 against 5 gives -1 and returns at once.
                    num = this.item1 < obj.item1 ? -1 : (this.item1 > obj.item1 ? 1 : 0);
                    if (num < 0)
                        return num;
                    else
                    {
                        if (num > 0)
                            return num;
                        // Options are compared through F# generic comparison, where None sorts
                        // before any Some and two Somes compare their values. Example: when the
                        // system indices tie, a failure with FlowIndex None comes before one with
                        // Some 0.
                        int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, this.item2, obj.item2);
                        if (num1 < 0)
                            return num1;
                        else
                        {
                            if (num1 > 0)
                                return num1;
                            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, this.item3, obj.item3);
                            if (num2 < 0)
                                return num2;
                            else
                            {
                                if (num2 > 0)
                                    return num2;
                                int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, this.item4, obj.item4);
                                if (num3 < 0)
                                    return num3;
                                else
                                {
                                    if (num3 > 0)
                                        return num3;
                                    // The Diagnostic decides only when all four indices tie; it is
                                    // compared through its own CompareTo with the F# generic
                                    // comparer.
                                    genericComparer = LanguagePrimitives.GenericComparer;
                                    Diagnostic diagnostic = this.item5;
                                    object other = obj.item5;
                                    return diagnostic.CompareTo(other, genericComparer);
                                }
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Non-generic IComparable form. The argument is cast to WorkBudgetFailure, so null stays
        /// null and sorts first, while an object of any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) =>
            this.CompareTo((WorkBudgetFailure)obj);
    }
}
