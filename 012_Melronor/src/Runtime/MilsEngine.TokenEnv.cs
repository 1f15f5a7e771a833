using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// The product (token) fields a MILS guard reads next to the plant inputs and variables.
/// </summary>
public static partial class MilsEngine
{
    /// <summary>
    /// The token fields visible to a work's guard: those of the token the work holds; else those
    /// of the fallback work's token; else those of a token waiting on an incoming transfer source
    /// (the token the work is about to take); else the initial fields of the product the work
    /// commands, or the project's default token fields.
    /// </summary>
    internal static FSharpMap<string, ScalarValue> tokenEnvForWork(MilsTokenContext tokCtx, ControlProjectIr ir, ScanState snapshot, FSharpOption<IrWork> fallbackTokenWorkOpt, IrWork work)
    {
        FSharpOption<FSharpMap<string, ScalarValue>> heldBy(string wid)
        {
            FSharpOption<WorkRuntimeState> state = MapModule.TryFind(wid, snapshot.works);
            if (state == null || state.Value.tokenRootIdValue == 0) return null;
            FSharpOption<FSharpMap<string, ScalarValue>> held = MapModule.TryFind(wid, snapshot.workTokenFields);
            if (held == null) return null;
            // What the part holds lies over its product's declared values (buildTokenContext), as
            // the closed guards read a field the part has not written.
            FSharpOption<FSharpMap<string, ScalarValue>> declared = MapModule.TryFind(state.Value.tokenSpecIdValue, tokCtx.BySpecIdValue);
            return mergeTokenEnv(declared != null ? declared.Value : tokCtx.DefaultTokenMapValue, held.Value);
        }
        FSharpOption<FSharpMap<string, ScalarValue>> own = heldBy(work.Id);
        if (own != null) return own.Value;
        if (fallbackTokenWorkOpt != null)
        {
            FSharpOption<FSharpMap<string, ScalarValue>> fallback = heldBy(fallbackTokenWorkOpt.Value.Id);
            if (fallback != null) return fallback.Value;
        }
        FSharpOption<FSharpList<string>> sources = MapModule.TryFind(work.Id, tokCtx.IncomingTransferSourcesByTargetValue);
        if (sources != null)
        {
            foreach (string source in sources.Value)
            {
                FSharpOption<FSharpMap<string, ScalarValue>> incoming = heldBy(source);
                if (incoming != null) return incoming.Value;
            }
        }
        FSharpOption<int> spec = MapModule.TryFind(work.Id, tokCtx.CmdSpecByWorkIdValue);
        if (spec != null)
        {
            FSharpOption<FSharpMap<string, ScalarValue>> initial = MapModule.TryFind(spec.Value, tokCtx.BySpecIdValue);
            if (initial != null) return initial.Value;
        }
        return tokCtx.DefaultTokenMapValue;
    }

    /// <summary>The guard environment with the token fields laid over it; a token field wins over a same-named input.</summary>
    internal static FSharpMap<string, ScalarValue> mergeTokenEnv(FSharpMap<string, ScalarValue> baseEnv, FSharpMap<string, ScalarValue> tokenEnv) =>
        MapModule.Fold(FuncConvert.FromFunc((FSharpMap<string, ScalarValue> env, string name, ScalarValue value) => env.Add(name, value)), baseEnv, tokenEnv);
}
