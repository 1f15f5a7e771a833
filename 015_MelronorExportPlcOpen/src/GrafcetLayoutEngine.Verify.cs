using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetLayoutEngine
{
    /// <summary>True when the two boxes overlap by more than tolMm on both axes.</summary>
    internal static bool rectsOverlap(double tolMm, GrafcetRectMm a, GrafcetRectMm b) =>
        Math.Min(a.x + a.width, b.x + b.width) - Math.Max(a.x, b.x) > tolMm
        && Math.Min(a.y + a.height, b.y + b.height) - Math.Max(a.y, b.y) > tolMm;

    /// <summary>
    /// Names an off-sheet connector that does not have exactly two ends on two different sheets.
    /// </summary>
    internal sealed class UnmatchedConnectorFilter : FSharpFunc<KeyValuePair<string, List<Tuple<int, GrafcetConnectorEnd>>>, FSharpOption<string>>
    {
        internal static readonly UnmatchedConnectorFilter UnpairedKeySelectorInstance = new UnmatchedConnectorFilter();

        public override FSharpOption<string> Invoke(KeyValuePair<string, List<Tuple<int, GrafcetConnectorEnd>>> kv)
        {
            List<Tuple<int, GrafcetConnectorEnd>> ends = kv.Value;
            if (ends.Count == 2 && ends[0].Item1 != ends[1].Item1)
            {
                return null;
            }
            return FSharpOption<string>.Some($"{kv.Key}: off-sheet connector has {ends.Count} end(s), expected a pair on two sheets");
        }
    }
}
