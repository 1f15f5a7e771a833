using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostSceneFromMedia
{
    /// <summary>
    /// Turns a (asset type id, envelope) catalog pair into the asset type id as a JSON string; the
    /// guides list the supported Lib3D assets with it.
    /// </summary>
    [Serializable]
    internal sealed class EnvelopeIdToJson : FSharpFunc<Tuple<string, Lib3dEnvelopeSpec>, JsonNode>
    {
        internal static readonly EnvelopeIdToJson Instance = new EnvelopeIdToJson();

        public override JsonNode Invoke(Tuple<string, Lib3dEnvelopeSpec> entry) => jStr(entry.Item1);
    }
}
