// Stand-in for the 3D engine process that Melronor.Host.Engine3dClient talks to. That engine (a
// renderer) is not part of this checkout and is not rebuilt here: every call answers that it is
// not available, in the Error case that Engine3dClient.dispatch hands on.
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class Engine3dClient
{
    public static Task<FSharpResult<JsonObject, Tuple<string, string>>> dispatchAsync(string path, JsonObject payload) =>
        Task.FromResult(FSharpResult<JsonObject, Tuple<string, string>>.NewError(
            Tuple.Create("ENGINE3D_UNAVAILABLE", $"The 3D engine is not available here ({path}).")));
}
