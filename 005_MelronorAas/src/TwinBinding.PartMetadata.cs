using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class TwinBinding
    {
        /// <summary>
        /// The part metadata of a twin binding, as the Spatial3DAndKinematics submodel carries it
        /// (the host self-test reads these three keys): the part-authority contract, the number of
        /// part specs and the number of carrier orbits. A missing or non-array list counts 0.
        /// </summary>
        internal static FSharpList<Tuple<string, string>> fdy(System.Text.Json.Nodes.JsonObject root, Unit unitVar)
        {
            return ListModule.OfArray(new[]
            {
                Tuple.Create("PartAuthorityContract", "PART-AUTHORITY-3"),
                Tuple.Create("PartSpecCount", ArrayLengthOf(root, "partSpecs").ToString(System.Globalization.CultureInfo.InvariantCulture)),
                Tuple.Create("CarrierOrbitCount", ArrayLengthOf(root, "carrierOrbits").ToString(System.Globalization.CultureInfo.InvariantCulture))
            });
        }
    }
}
