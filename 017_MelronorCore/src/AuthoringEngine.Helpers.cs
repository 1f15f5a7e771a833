using System.Collections.Generic;

namespace Melronor.Core
{
    public static partial class AuthoringEngine
    {
        /// <summary>
        /// Adds an authoring diagnostic placed on the token that covers offset (or on the single
        /// character there when no token covers it). The code doubles as the spec code.
        /// </summary>
        internal static void cuu(string source, List<AuthoringDiagnostic> diags, CoreEngine.SourceToken[] tokens, string code, string severity, string message, string path, int offset)
        {
            System.Tuple<int, int, int, int> at = AuthoringEngine.tokenRangeAt(source, tokens, offset);
            diags.Add(new AuthoringDiagnostic(code, code, severity, message, path, at.Item1, at.Item2, at.Item3, at.Item4, ""));
        }

        /// <summary>Index of the bracket that closes the one at open; an unmatched bracket closes itself.</summary>
        internal static int cuv(Dictionary<int, int> brackets, int open)
        {
            return brackets.TryGetValue(open, out int close) ? close : open;
        }
    }
}
