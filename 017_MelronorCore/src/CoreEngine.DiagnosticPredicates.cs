/*
 * Builds predicate closures: one tests whether a fixed value breaks a (kind, bound) limit, and two
 * pick out diagnostics by path and code.
 */
using System;

namespace Melronor.Core;

public static partial class CoreEngine
{
    internal static Func<Tuple<string, string>, bool> violatesBound(string value) =>
        tupledArg =>
        {
            string kind = tupledArg.Item1;
            string bound = tupledArg.Item2;
            // Only the sign of c matters, so a value equal to its bound never violates, and kinds
            // other than min or max return false.
            int c = compareNumericLiterals(value, bound);
            if (string.Equals(kind, "min") && c < 0)
            {
                return true;
            }
            if (string.Equals(kind, "max"))
            {
                return c > 0;
            }
            return false;
        };

    /// <summary>
    /// Ordinal equality, so path and code must match exactly, case included.
    /// </summary>
    internal static Func<Diagnostic, bool> isE001At(string oPath) =>
        d0 => string.Equals(d0.Path, oPath) && string.Equals(d0.Code, "DS2-E001");

    internal static Func<Diagnostic, bool> isE020At(string oPath) =>
        d0 => string.Equals(d0.Path, oPath) && string.Equals(d0.Code, "DS2-E020");
}
