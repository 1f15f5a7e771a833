/*
 * Shared newline tokens, with CRLF listed before lone CR and LF.
 */
namespace Patterns
{
    internal static class Separators {
        internal static readonly string[] NewlineTokens = new[] { "\r\n", "\r", "\n" };
        internal static int ReservedCount;
    }
}
