/*
 * An F# function value that reports whether a work item's token operations hold a non-null tail.
 */
namespace Melronor.Host
{
using System;
using Microsoft.FSharp.Core;

public static partial class HostProductionSils
{
    [Serializable]
    internal sealed class TailPresencePredicate : FSharpFunc<Melronor.Ir.IrWork, bool>{
    [System.Diagnostics.DebuggerNonUserCode]
    internal TailPresencePredicate()
    {
    }

    public override bool Invoke(Melronor.Ir.IrWork w)
    {
        // ReferenceEquals skips any overloaded equality on the tail's type.
        return !(object.ReferenceEquals(w.TokenOps.TailOrNull, null));
    }

    /// <summary>
    /// The predicate holds no state, so one shared instance is enough.
    /// </summary>
    internal static readonly TailPresencePredicate Instance = new TailPresencePredicate();
    }
}
}
