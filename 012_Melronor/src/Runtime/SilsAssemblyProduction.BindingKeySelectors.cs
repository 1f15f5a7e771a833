/*
 * Supplies F# function objects, a key selector and a predicate, that F# collection functions can
 * call directly. The selectors hold no state and are shared as singletons; the predicate reads a
 * captured reference cell to a component map.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Rt;
using System.Runtime.CompilerServices;
using Melronor.Codegen;
using Melronor.Core;

namespace Melronor.Runtime;

public static partial class SilsAssemblyProduction
{
    internal sealed partial class ProductBindingIdSelector : FSharpFunc<SilsAssemblyProductBinding, string>
    {
        internal static readonly ProductBindingIdSelector Instance = new();
    }

    [Serializable]
    internal sealed class KeyNameSelector : FSharpFunc<Tuple<string, int>, string>
    {
        [DebuggerNonUserCode]
        internal KeyNameSelector()
        {
        }
        /// <summary>
        /// Keeps the string half of the pair, so ("a", 3) gives "a".
        /// </summary>
        public override string Invoke(Tuple<string, int> tupledArg) => tupledArg.Item1;
        internal static readonly KeyNameSelector Instance = new();
    }

    [Serializable]
    internal sealed class NameSelector : FSharpFunc<Tuple<string, int>, string>
    {
        [DebuggerNonUserCode]
        internal NameSelector()
        {
        }
        public override string Invoke(Tuple<string, int> tupledArg) => tupledArg.Item1;
        internal static readonly NameSelector Instance = new();
    }

    [Serializable]
    internal sealed class ComponentHasFrsPredicate : FSharpFunc<SilsAssemblyParentRef, bool>
    {
        /// <summary>
        /// Read on every call, so each check sees the map the cell holds at that moment.
        /// </summary>
        public FSharpRef<FSharpMap<string, SilsAssemblyComponentItem>> comps;
        [DebuggerNonUserCode]
        internal ComponentHasFrsPredicate(FSharpRef<FSharpMap<string, SilsAssemblyComponentItem>> comps) => this.comps = comps;
        /// <summary>
        /// The Map indexer throws KeyNotFoundException when the parent's component id is absent.
        /// </summary>
        public override bool Invoke(SilsAssemblyParentRef p) => comps.contents[p.ComponentBindingId].BackingReleasedAtScan != null;
    }
}
