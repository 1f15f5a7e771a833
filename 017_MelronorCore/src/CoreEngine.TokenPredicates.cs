/*
 * Classifies lexer tokens for the parser: each predicate tests a Tok's text (dup) or kind (duo)
 * against literals, regexes, the two keyword arrays below, or F# sets passed in by the caller. No
 * state changes, so the predicates can be called in any order. All string comparisons are ordinal
 * and case-sensitive.
 */
namespace Melronor.Core
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Microsoft.FSharp.Collections;

    public static partial class CoreEngine
    {
        // ---- Token keyword sets ----
        private static readonly string[] ComparisonOperators = { "==", "!=", "<", "<=", ">", ">=" };
        private static readonly string[] ContactKinds = { "no", "nc", "rise", "fall" };

        // ---- Token helpers ----
        internal static string TokenText(Tok t)
        {
            return t.dup;
        }

        internal static bool DeclNamed(WorkDecl w, string name)
        {
            return string.Equals(w.Name, name);
        }

        // Identifier that names a coordinate already bound in the workspace
        internal static bool IsBoundCoordinate(Tok t, bool allowWorkCoords, FSharpSet<string> boundCoords)
        {
            // Both conditions must hold. With allowWorkCoords false, even an identifier that is in
            // boundCoords returns false.
            if (allowWorkCoords && string.Equals(t.duo, "IDENT"))
            {
                return SetModule.Contains(t.dup, boundCoords);
            }
            return false;
        }

        internal static bool IsUnsignedNumber(Tok t)
        {
            // Needs digits before any decimal point: "12", "3.5" and "1e-3" match, but ".5", "5."
            // and "-1" do not.
            return Regex.IsMatch(t.dup, @"^\d+(?:\.\d+)?(?:[eE][+-]?\d+)?$");
        }

        internal static bool IsSignedNumber(Tok t)
        {
            // Same pattern plus an optional leading sign, so "-2.5e3" and "+7" match.
            return Regex.IsMatch(t.dup, @"^[+-]?\d+(?:\.\d+)?(?:[eE][+-]?\d+)?$");
        }

        internal static bool IsDuration(Tok t)
        {
            return string.Equals(t.duo, "DUR");
        }

        internal static bool IsIoScalarType(Tok t, FSharpSet<string> ioScalarTypes)
        {
            return SetModule.Contains(t.dup, ioScalarTypes);
        }

        internal static bool IsString(Tok t)
        {
            return string.Equals(t.duo, "STR");
        }

        internal static bool IsIdentOrString(Tok t)
        {
            if (string.Equals(t.duo, "IDENT"))
            {
                return true;
            }
            return string.Equals(t.duo, "STR");
        }

        // ---- CLOCK block modes ----
        internal static bool IsReleaseMode(Tok[] body, int i)
        {
            // Indexes body[i] directly, so the caller must keep i within the array. "Release" does
            // not match.
            return string.Equals(body[i].dup, "release");
        }

        internal static bool IsSafeMode(Tok[] body, int i)
        {
            return string.Equals(body[i].dup, "safe");
        }

        // ---- Operators and contact kinds ----
        internal static bool IsComparisonOperator(Tok t)
        {
            // Whole-token equality, so "=<" or "=" is not an operator.
            return ComparisonOperators.Contains(t.dup);
        }

        internal static bool IsContactKind(Tok t)
        {
            return ContactKinds.Contains(t.dup);
        }
    }
}
