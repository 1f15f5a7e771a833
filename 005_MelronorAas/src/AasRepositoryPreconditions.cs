/*
 * Checks HTTP If-Match preconditions against an entity's current ETag using strong comparison:
 * weak tags never match, and a bare * matches whenever a current tag exists. isWeakEtag and
 * normalizeStrongEtagToken prepare both sides for checkIfMatch's ordinal compare.
 */
namespace Melronor.Aas;

using System;
using Microsoft.FSharp.Core;

internal static class AasRepositoryPreconditions
{
    internal static bool isWeakEtag(string raw)
    {
        if (string.IsNullOrWhiteSpace(raw)) return false;
        else return raw.Trim().StartsWith("W/", StringComparison.OrdinalIgnoreCase);
    }

    internal static FSharpOption<string> normalizeStrongEtagToken(string raw)
    {
        // Trims whitespace first, then strips every leading and trailing quote: ` "abc" ` becomes
        // abc. Blank and weak values yield None.
        if (string.IsNullOrWhiteSpace(raw) || isWeakEtag(raw)) return null;
        else return FSharpOption<string>.Some((raw.Trim()).Trim('"'));
    }

    internal static bool checkIfMatch(FSharpOption<string> ifMatchOpt, FSharpOption<string> currentEtagOpt)
    {
        if (ifMatchOpt == null) return true;
        string raw = ifMatchOpt.Value;
        if (string.IsNullOrWhiteSpace(raw)) return true;
        string trimmed = raw.Trim();
        // A bare * passes only when the entity exists, which is how create-only and update-only
        // requests are told apart.
        if (string.Equals(trimmed, "*")) return currentEtagOpt != null;
        FSharpOption<string> currentOpt = currentEtagOpt == null ? null : normalizeStrongEtagToken(currentEtagOpt.Value);
        if (currentOpt == null) return false;
        string current = currentOpt.Value;
        // Example: If-Match `"a", W/"b", "c"` with current tag `c` fails on "a", skips the weak
        // token and matches on "c". The loop stops at the first match.
        string[] tokens = trimmed.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        bool matched = false;
        int i = 0;
        while (!matched && i < tokens.Length)
        {
            string token = tokens[i].Trim();
            bool tokenMatched;
            if (string.Equals(token, "*")) tokenMatched = true;
            else
            {
                FSharpOption<string> expected = normalizeStrongEtagToken(token);
                tokenMatched = expected != null && string.Equals(expected.Value, current, StringComparison.Ordinal);
            }
            matched = tokenMatched;
            i = i + 1;
        }
        return matched;
    }
}
