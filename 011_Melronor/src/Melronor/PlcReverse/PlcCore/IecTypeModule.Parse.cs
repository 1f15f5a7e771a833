using System;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.PlcCore
{
    public static partial class IecTypeModule
    {
        /// <summary>
        /// The type names tryParse does not test itself (unsigned, floating point, STRING with an
        /// optional length such as STRING[20]); any other name gives None.
        /// </summary>
        internal static FSharpOption<IecType> tryParseRest(string s, Unit unitVar)
        {
            string u = s.ToUpperInvariant();
            switch (u)
            {
                case "USINT": return FSharpOption<IecType>.Some(IecType.USINT);
                case "UINT": return FSharpOption<IecType>.Some(IecType.UINT);
                case "UDINT": return FSharpOption<IecType>.Some(IecType.UDINT);
                case "ULINT": return FSharpOption<IecType>.Some(IecType.ULINT);
                case "REAL": return FSharpOption<IecType>.Some(IecType.REAL);
                case "LREAL": return FSharpOption<IecType>.Some(IecType.LREAL);
            }
            if (u == "STRING" || (u.StartsWith("STRING", StringComparison.Ordinal) && (u[6] == '[' || u[6] == '(')))
                return FSharpOption<IecType>.Some(IecType.STRING);
            return null;
        }
    }
}
