/*
 * Small F# function objects that the core engine passes to FSharp.Core list, set and sequence
 * functions. They derive each product's excluded names from fields written as "exclude name". They
 * turn endpoint items into product names through a dictionary keyed by system name, an optional
 * string and a resolved endpoint name. They also filter endpoints by role and match declarations,
 * mutex pairs, diagnostics and links by name or kind. Stateless ones are shared through a static
 * Instance, and the others hold captured values in public fields set by their constructors. The
 * remaining classes pass curried string arguments on one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class CoreEngine
{
    /// <summary>
    /// First level of a two-argument curried chain: it applies the held function to the first
    /// string and wraps the resulting one-argument function in FormatArgB2, so the final string
    /// appears only after the second argument arrives.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgA1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo1;

        [DebuggerNonUserCode]
        internal FormatArgA1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // For example, calling this with "a" gives clo1("a"); calling the returned wrapper
            // with "b" then yields clo1("a")("b").
            FSharpFunc<string, string> arg20 = this.clo1.Invoke(arg10);
            return new FormatArgB2(arg20);
        }
    }

    /// <summary>
    /// Last level of a curried chain: it passes its one string argument straight to the held
    /// function and returns that function's string result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgB2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo2;

        [DebuggerNonUserCode]
        internal FormatArgB2(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// Same shape and behaviour as FormatArgA1: the first argument goes to clo1, and the partly
    /// applied result is wrapped in FormatArgB2 for the second argument.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgB1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo1;

        [DebuggerNonUserCode]
        internal FormatArgB1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> arg20 = this.clo1.Invoke(arg10);
            return new FormatArgB2(arg20);
        }
    }

    /// <summary>
    /// Chooser for product fields: it yields the excluded name for fields whose name begins with
    /// "exclude ", and no value for any other field.
    /// </summary>
    [Serializable]
    internal sealed class ExcludeFieldChooser : FSharpFunc<ProductField, FSharpOption<string>>
    {
        [DebuggerNonUserCode]
        internal ExcludeFieldChooser()
        {
        }

        public override FSharpOption<string> Invoke(ProductField pf)
        {
            // The ordinal test is case-sensitive and needs the trailing space, so "Exclude x" and
            // "excludex" are not exclusions.
            if (pf.Name.StartsWith("exclude ", StringComparison.Ordinal))
            {
                // Eight is the length of "exclude ", so only the rest of the name is kept and then
                // trimmed; "exclude  pump " yields "pump".
                return FSharpOption<string>.Some(pf.Name.Substring(8).Trim());
            }

            // Null is how FSharpOption represents None, so Choose drops this field.
            return null;
        }

        /// <summary>
        /// One shared instance is enough because the chooser holds no state.
        /// </summary>
        internal static readonly ExcludeFieldChooser Instance = new ExcludeFieldChooser();
    }

    /// <summary>
    /// Maps a product declaration to a pair of its name and the set of names its "exclude" fields
    /// list.
    /// </summary>
    [Serializable]
    internal sealed class ProductExclusionsMapper : FSharpFunc<ProductDecl, Tuple<string, FSharpSet<string>>>
    {
        [DebuggerNonUserCode]
        internal ProductExclusionsMapper()
        {
        }

        public override Tuple<string, FSharpSet<string>> Invoke(ProductDecl prod)
        {
            string item = prod.Name;
            // Choose keeps only the fields that ExcludeFieldChooser accepts, in field order, and a
            // product with no such field gives an empty list.
            FSharpList<string> choose = ListModule.Choose<ProductField, string>(ExcludeFieldChooser.Instance, prod.Fields);
            // Building an FSharpSet merges repeated exclusions and orders the names, so two
            // "exclude a" fields count once.
            return new Tuple<string, FSharpSet<string>>(item, new FSharpSet<string>(choose));
        }

        internal static readonly ProductExclusionsMapper Instance = new ProductExclusionsMapper();
    }

    /// <summary>
    /// Two-argument predicate that ignores its string argument and tests only the set.
    /// </summary>
    [Serializable]
    internal sealed class HasExclusionsPredicate : OptimizedClosures.FSharpFunc<string, FSharpSet<string>, bool>
    {
        [DebuggerNonUserCode]
        internal HasExclusionsPredicate()
        {
        }

        public override bool Invoke(string _arg40, FSharpSet<string> fs)
        {
            // Returns true when the set has at least one member, so pairs with an empty exclusion
            // set test false.
            return !fs.IsEmpty;
        }

        internal static readonly HasExclusionsPredicate Instance = new HasExclusionsPredicate();
    }

    /// <summary>
    /// Predicate that matches API declarations by the name captured at construction.
    /// </summary>
    [Serializable]
    internal sealed class ApiNameMatches : FSharpFunc<ApiDecl, bool>
    {
        public string apiName;

        [DebuggerNonUserCode]
        internal ApiNameMatches(string apiName)
        {
            this.apiName = apiName;
        }

        public override bool Invoke(ApiDecl a)
        {
            // Static string.Equals compares ordinally and case-sensitively and accepts nulls, so a
            // null name equals only a null apiName.
            return string.Equals(a.Name, apiName);
        }
    }

    /// <summary>
    /// Final level of the C chain: it forwards its argument to clo2 and returns the string.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgC2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo2;

        [DebuggerNonUserCode]
        internal FormatArgC2(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// First level of the C chain: it applies clo1 to the first argument and hands the partial
    /// result to FormatArgC2.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgC1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo1;

        [DebuggerNonUserCode]
        internal FormatArgC1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> arg20 = this.clo1.Invoke(arg10);
            return new FormatArgC2(arg20);
        }
    }

    /// <summary>
    /// Final level of the D chain, with the same pass-through behaviour as FormatArgC2.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgD2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo2;

        [DebuggerNonUserCode]
        internal FormatArgD2(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// First level of the D chain: the first argument goes to clo1, and the result is wrapped in
    /// FormatArgD2.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgD1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo1;

        [DebuggerNonUserCode]
        internal FormatArgD1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> arg20 = this.clo1.Invoke(arg10);
            return new FormatArgD2(arg20);
        }
    }

    /// <summary>
    /// Looks up the products recorded for one resolved endpoint name within a fixed system and
    /// optional value.
    /// </summary>
    [Serializable]
    internal sealed class ProductsForResolvedRef : FSharpFunc<string, FSharpList<string>>
    {
        /// <summary>
        /// Captured lookup table that maps (system name, optional value, resolved name) to a set of
        /// product names; this object only reads it.
        /// </summary>
        public Dictionary<Tuple<string, FSharpOption<string>, string>, HashSet<string>> apiProductByTargetWork;

        public SystemDecl s;

        /// <summary>
        /// Second part of the key: None and each Some value count as different keys, so lookups
        /// with the wrong option miss.
        /// </summary>
        public FSharpOption<string> fOpt;

        [DebuggerNonUserCode]
        internal ProductsForResolvedRef(Dictionary<Tuple<string, FSharpOption<string>, string>, HashSet<string>> apiProductByTargetWork, SystemDecl s, FSharpOption<string> fOpt)
        {
            this.apiProductByTargetWork = apiProductByTargetWork;
            this.s = s;
            this.fOpt = fOpt;
        }

        public override FSharpList<string> Invoke(string resolvedRef)
        {
            // Tuple equality compares the three items structurally, so a fresh tuple finds an
            // entry built from equal values.
            if (this.apiProductByTargetWork.TryGetValue(new Tuple<string, FSharpOption<string>, string>(this.s.Name, this.fOpt, resolvedRef), out var value))
            {
                // The list follows the HashSet's enumeration order, which is not a sorted order.
                return SeqModule.ToList(value);
            }

            // A missing key gives an empty list rather than failing, so unknown names add no
            // products.
            return FSharpList<string>.Empty;
        }
    }

    /// <summary>
    /// For one endpoint item, gathers the products of every work endpoint name that its Ref
    /// resolves to within wList.
    /// </summary>
    [Serializable]
    internal sealed class ProductsForEndpointItem : FSharpFunc<EndpointItem, FSharpList<string>>
    {
        public Dictionary<Tuple<string, FSharpOption<string>, string>, HashSet<string>> apiProductByTargetWork;

        public SystemDecl s;

        public FSharpList<WorkDecl> wList;

        public FSharpOption<string> fOpt;

        [DebuggerNonUserCode]
        internal ProductsForEndpointItem(Dictionary<Tuple<string, FSharpOption<string>, string>, HashSet<string>> apiProductByTargetWork, SystemDecl s, FSharpList<WorkDecl> wList, FSharpOption<string> fOpt)
        {
            this.apiProductByTargetWork = apiProductByTargetWork;
            this.s = s;
            this.wList = wList;
            this.fOpt = fOpt;
        }

        public override FSharpList<string> Invoke(EndpointItem it)
        {
            // Collect joins the per-name lists in order, so if names "A" and "B" both map to
            // product "P", the result holds "P" twice.
            return ListModule.Collect(new ProductsForResolvedRef(this.apiProductByTargetWork, this.s, this.fOpt), CoreEngine.resolveWorkEndpointNames(this.wList, it.Ref));
        }
    }

    /// <summary>
    /// True only for endpoints whose role is neither DropRole nor ExitRole.
    /// </summary>
    [Serializable]
    internal sealed class IsRegularEndpoint : FSharpFunc<EndpointItem, bool>
    {
        [DebuggerNonUserCode]
        internal IsRegularEndpoint()
        {
        }

        public override bool Invoke(EndpointItem it)
        {
            EndpointRole item = it.Role;
            EndpointRole dropRole = EndpointRole.DropRole;
            // Roles are compared with F# structural equality, and a DropRole match ends the test
            // as false before the ExitRole check.
            if (!item.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer))
            {
                item = it.Role;
                dropRole = EndpointRole.ExitRole;
                return !item.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer);
            }

            return false;
        }

        internal static readonly IsRegularEndpoint Instance = new IsRegularEndpoint();
    }

    /// <summary>
    /// Same test as IsRegularEndpoint: DropRole and ExitRole give false, and every other role gives
    /// true.
    /// </summary>
    [Serializable]
    internal sealed class IsRegularEndpointAlt : FSharpFunc<EndpointItem, bool>
    {
        [DebuggerNonUserCode]
        internal IsRegularEndpointAlt()
        {
        }

        public override bool Invoke(EndpointItem it)
        {
            EndpointRole item = it.Role;
            EndpointRole dropRole = EndpointRole.DropRole;
            if (!item.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer))
            {
                item = it.Role;
                dropRole = EndpointRole.ExitRole;
                return !item.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer);
            }

            return false;
        }

        internal static readonly IsRegularEndpointAlt Instance = new IsRegularEndpointAlt();
    }

    /// <summary>
    /// Same lookup as ProductsForResolvedRef: the key is (system name, fOpt, resolved name), and a
    /// miss gives an empty list.
    /// </summary>
    [Serializable]
    internal sealed class ProductsForResolvedRefAlt : FSharpFunc<string, FSharpList<string>>
    {
        public Dictionary<Tuple<string, FSharpOption<string>, string>, HashSet<string>> apiProductByTargetWork;

        public SystemDecl s;

        public FSharpOption<string> fOpt;

        [DebuggerNonUserCode]
        internal ProductsForResolvedRefAlt(Dictionary<Tuple<string, FSharpOption<string>, string>, HashSet<string>> apiProductByTargetWork, SystemDecl s, FSharpOption<string> fOpt)
        {
            this.apiProductByTargetWork = apiProductByTargetWork;
            this.s = s;
            this.fOpt = fOpt;
        }

        public override FSharpList<string> Invoke(string resolvedRef)
        {
            if (this.apiProductByTargetWork.TryGetValue(new Tuple<string, FSharpOption<string>, string>(this.s.Name, this.fOpt, resolvedRef), out var value))
            {
                return SeqModule.ToList(value);
            }

            return FSharpList<string>.Empty;
        }
    }

    /// <summary>
    /// Like ProductsForEndpointItem, but it removes repeated product names from the gathered list.
    /// </summary>
    [Serializable]
    internal sealed class DistinctProductsForEndpointItem : FSharpFunc<EndpointItem, FSharpList<string>>
    {
        public Dictionary<Tuple<string, FSharpOption<string>, string>, HashSet<string>> apiProductByTargetWork;

        public SystemDecl s;

        public FSharpList<WorkDecl> wList;

        public FSharpOption<string> fOpt;

        [DebuggerNonUserCode]
        internal DistinctProductsForEndpointItem(Dictionary<Tuple<string, FSharpOption<string>, string>, HashSet<string>> apiProductByTargetWork, SystemDecl s, FSharpList<WorkDecl> wList, FSharpOption<string> fOpt)
        {
            this.apiProductByTargetWork = apiProductByTargetWork;
            this.s = s;
            this.wList = wList;
            this.fOpt = fOpt;
        }

        public override FSharpList<string> Invoke(EndpointItem it)
        {
            // Distinct keeps the first occurrence of each name, so the collected list ["P"; "Q";
            // "P"] becomes ["P"; "Q"].
            return ListModule.Distinct(list: ListModule.Collect(new ProductsForResolvedRefAlt(this.apiProductByTargetWork, this.s, this.fOpt), CoreEngine.resolveWorkEndpointNames(this.wList, it.Ref)));
        }
    }

    /// <summary>
    /// Chooser that returns an endpoint's Ref unless its role is ExitRole; unlike
    /// IsRegularEndpoint, it keeps DropRole endpoints.
    /// </summary>
    [Serializable]
    internal sealed class NonExitEndpointName : FSharpFunc<EndpointItem, FSharpOption<string>>
    {
        [DebuggerNonUserCode]
        internal NonExitEndpointName()
        {
        }

        public override FSharpOption<string> Invoke(EndpointItem it)
        {
            EndpointRole item = it.Role;
            EndpointRole exitRole = EndpointRole.ExitRole;
            if (!item.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer))
            {
                // The raw Ref is returned, not its resolved names.
                return FSharpOption<string>.Some(it.Ref);
            }

            return null;
        }

        internal static readonly NonExitEndpointName Instance = new NonExitEndpointName();
    }

    /// <summary>
    /// Final level of the three-argument E chain: it forwards the third argument to clo3.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgE3 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo3;

        [DebuggerNonUserCode]
        internal FormatArgE3(FSharpFunc<string, string> clo3)
        {
            this.clo3 = clo3;
        }

        public override string Invoke(string arg30)
        {
            return this.clo3.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle level of the E chain: it applies clo2 to the second argument and wraps the result in
    /// FormatArgE3.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgE2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo2;

        [DebuggerNonUserCode]
        internal FormatArgE2(FSharpFunc<string, FSharpFunc<string, string>> clo2)
        {
            this.clo2 = clo2;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> arg30 = this.clo2.Invoke(arg20);
            return new FormatArgE3(arg30);
        }
    }

    /// <summary>
    /// First level of a three-argument chain: with "a", "b" and "c" supplied one call at a time,
    /// the final result is clo1("a")("b")("c").
    /// </summary>
    [Serializable]
    internal sealed class FormatArgE1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

        [DebuggerNonUserCode]
        internal FormatArgE1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> arg20 = this.clo1.Invoke(arg10);
            return new FormatArgE2(arg20);
        }
    }

    /// <summary>
    /// Final level of the F chain: it returns clo3 applied to the third argument.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgF3 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo3;

        [DebuggerNonUserCode]
        internal FormatArgF3(FSharpFunc<string, string> clo3)
        {
            this.clo3 = clo3;
        }

        public override string Invoke(string arg30)
        {
            return this.clo3.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle level of the F chain: it passes the second argument to clo2 and wraps the result in
    /// FormatArgF3.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgF2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo2;

        [DebuggerNonUserCode]
        internal FormatArgF2(FSharpFunc<string, FSharpFunc<string, string>> clo2)
        {
            this.clo2 = clo2;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> arg30 = this.clo2.Invoke(arg20);
            return new FormatArgF3(arg30);
        }
    }

    /// <summary>
    /// First level of the F chain, with the same three-step currying as FormatArgE1.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgF1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

        [DebuggerNonUserCode]
        internal FormatArgF1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> arg20 = this.clo1.Invoke(arg10);
            return new FormatArgF2(arg20);
        }
    }

    /// <summary>
    /// Tests whether a mutex pair joins the two captured work names in either order.
    /// </summary>
    [Serializable]
    internal sealed class IsMutexPairOf : FSharpFunc<MutexPair, bool>
    {
        public string wA;

        public string wB;

        [DebuggerNonUserCode]
        internal IsMutexPairOf(string wA, string wB)
        {
            this.wA = wA;
            this.wB = wB;
        }

        public override bool Invoke(MutexPair m)
        {
            // Direct orientation: Left equals wA and Right equals wB.
            if (string.Equals(m.Left, wA) && string.Equals(m.Right, wB))
            {
                return true;
            }

            // Reversed orientation: the pair (Left "X", Right "Y") matches wA "Y" and wB "X".
            if (string.Equals(m.Left, wB))
            {
                return string.Equals(m.Right, wA);
            }

            return false;
        }
    }

    /// <summary>
    /// Predicate that matches a system declaration by exact ordinal name.
    /// </summary>
    [Serializable]
    internal sealed class SystemNameMatches : FSharpFunc<SystemDecl, bool>
    {
        public string sysName;

        [DebuggerNonUserCode]
        internal SystemNameMatches(string sysName)
        {
            this.sysName = sysName;
        }

        public override bool Invoke(SystemDecl x)
        {
            return string.Equals(x.Name, sysName);
        }
    }

    /// <summary>
    /// Predicate that matches a flow declaration by exact ordinal name.
    /// </summary>
    [Serializable]
    internal sealed class FlowNameMatches : FSharpFunc<FlowDecl, bool>
    {
        public string fn;

        [DebuggerNonUserCode]
        internal FlowNameMatches(string fn)
        {
            this.fn = fn;
        }

        public override bool Invoke(FlowDecl fl)
        {
            return string.Equals(fl.Name, fn);
        }
    }

    /// <summary>
    /// Projects a five-item tuple onto its first three items, which have the same shape as the key
    /// of the product lookup dictionary above.
    /// </summary>
    [Serializable]
    internal sealed class TakeFirstThree : FSharpFunc<Tuple<string, FSharpOption<string>, string, string, string>, Tuple<string, FSharpOption<string>, string>>
    {
        [DebuggerNonUserCode]
        internal TakeFirstThree()
        {
        }

        public override Tuple<string, FSharpOption<string>, string> Invoke(Tuple<string, FSharpOption<string>, string, string, string> tupledArg)
        {
            return new Tuple<string, FSharpOption<string>, string>(tupledArg.Item1, tupledArg.Item2, tupledArg.Item3);
        }

        internal static readonly TakeFirstThree Instance = new TakeFirstThree();
    }

    /// <summary>
    /// Returns its argument unchanged, None (null) included.
    /// </summary>
    [Serializable]
    internal sealed class IdentityOptionPair : FSharpFunc<FSharpOption<Tuple<string, string>>, FSharpOption<Tuple<string, string>>>
    {
        [DebuggerNonUserCode]
        internal IdentityOptionPair()
        {
        }

        public override FSharpOption<Tuple<string, string>> Invoke(FSharpOption<Tuple<string, string>> x)
        {
            return x;
        }

        internal static readonly IdentityOptionPair Instance = new IdentityOptionPair();
    }

    /// <summary>
    /// Predicate that selects diagnostics whose severity is exactly "error".
    /// </summary>
    [Serializable]
    internal sealed class IsErrorDiagnostic : FSharpFunc<Diagnostic, bool>
    {
        [DebuggerNonUserCode]
        internal IsErrorDiagnostic()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            // The comparison is ordinal and case-sensitive, so "Error" or "ERROR" does not count.
            return string.Equals(d.Severity, "error");
        }

        internal static readonly IsErrorDiagnostic Instance = new IsErrorDiagnostic();
    }

    /// <summary>
    /// Final level of the G chain: it forwards the second argument to clo2.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgG2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo2;

        [DebuggerNonUserCode]
        internal FormatArgG2(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// First level of the G chain: it applies clo1 to the first argument and wraps the result in
    /// FormatArgG2.
    /// </summary>
    [Serializable]
    internal sealed class FormatArgG1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo1;

        [DebuggerNonUserCode]
        internal FormatArgG1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> arg20 = this.clo1.Invoke(arg10);
            return new FormatArgG2(arg20);
        }
    }

    /// <summary>
    /// Predicate that is true for causal links whose Op is the Reset union case.
    /// </summary>
    [Serializable]
    internal sealed class IsResetLink : FSharpFunc<CausalLink, bool>
    {
        [DebuggerNonUserCode]
        internal IsResetLink()
        {
        }

        public override bool Invoke(CausalLink l)
        {
            return l.Op.IsReset;
        }

        internal static readonly IsResetLink Instance = new IsResetLink();
    }

    [Serializable]
    internal sealed partial class WorkReferenceMatches : FSharpFunc<WorkDecl, bool>
    {
        public string reference;

        /// <summary>
        /// The captured reference and the work go to MatchesReference, and its result is returned
        /// as the predicate's answer.
        /// </summary>
        public override bool Invoke(WorkDecl w) => MatchesReference(reference, w);
    }
}
