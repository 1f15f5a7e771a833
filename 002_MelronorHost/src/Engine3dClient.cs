/*
 * Gives a blocking entry point that waits on dispatchAsync for the path and payload and returns
 * its result.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class Engine3dClient
{
    public static FSharpResult<JsonObject, Tuple<string, string>> dispatch(string path, JsonObject payload) =>
        dispatchAsync(path, payload).GetAwaiter().GetResult();
}
