using System;
using Microsoft.FSharp.Collections;
using Melronor.Codegen;
using IR = Melronor.Ir;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    /// <summary>
    /// The work and canonical symbol set a mutation site rewrites: site i takes the i-th of the
    /// works that have canonical symbols, wrapping around when there are fewer works than sites.
    /// </summary>
    internal static Tuple<string, PlcProgram.CanonicalWorkSymbolSet> FindWorkSymbols(PlcProgram.CanonicalStVerificationProgram canonProg, FSharpList<IR.IrWork> works, int site)
    {
        FSharpList<IR.IrWork> withSymbols = ListModule.Filter(Microsoft.FSharp.Core.FSharpFunc<IR.IrWork, bool>.FromConverter(w => canonProg.WorkSymbols.ContainsKey(w.Id)), works);
        if (withSymbols.IsEmpty) throw new InvalidOperationException("MUTATION_SITE_UNAVAILABLE: no compared work has canonical ST symbols");
        IR.IrWork work = withSymbols[site % withSymbols.Length];
        return Tuple.Create(work.Id, canonProg.WorkSymbols[work.Id]);
    }
}
