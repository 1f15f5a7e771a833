/*
 * Exposes the Fuji line separators, CRLF listed before CR and LF.
 */
using Patterns;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class FujiPlcAdapter
    {
        internal static string[] s_nlSeps => FujiPatterns.LineBreaks;
    }
}
