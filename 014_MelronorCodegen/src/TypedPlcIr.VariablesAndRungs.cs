/*
 * Turns source names into bounded PLC identifiers, allocates unique variable names, appends
 * variable and rung specs to caller-owned lists, and builds boolean guard expressions from scalar
 * expressions. Identifier helpers sanitize first, then append six hex characters of a SHA-256
 * digest when a name must be shortened or disambiguated. That keeps generated names deterministic
 * for the same inputs. MakeUniqueName reserves each name it returns by adding it to the shared
 * usedNames set. ToRungCondition, HasArithmetic and the check builders walk or produce
 * ScalarExpression trees, joining conditions with sAnd.
 */
namespace Melronor.Codegen
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using Melronor.Ir;
    using Microsoft.FSharp.Core;

    public static partial class TypedPlcIr
    {
        internal static string ToPlcIdentifier(string raw)
        {
            Tuple<string, bool> tuple = SanitizeIdentifier(raw);
            string sanitized = tuple.Item1;
            bool changed = tuple.Item2;
            // The digest is taken over raw, not over the sanitized text, so two raw names that
            // sanitize to the same text still get different suffixes.
            string hash6 =
              Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(raw)))
                     .Substring(0, 6)
                     .ToUpperInvariant();
            // A name is kept verbatim only if sanitizing left it unchanged and it is non-empty, at
            // most 36 characters, does not start with a digit and is not in reservedPlcWords;
            // failing any test sends it to the hashed form.
            if (!changed && !string.IsNullOrEmpty(sanitized) && sanitized.Length <= 36
                && !char.IsDigit(sanitized[0])
                && !reservedPlcWords.Contains(sanitized))
            {
                return sanitized;
            }
            if (string.IsNullOrEmpty(sanitized))
            {
                return "U" + hash6;
            }
            // The prefix is cut to 28 characters and trailing underscores are dropped, so prefix,
            // "_" and six hex characters come to at most 35 characters.
            string prefix = (sanitized.Length > 28)
              ? sanitized.Substring(0, 28).TrimEnd('_') : sanitized;
            string candidate = 
              string.IsNullOrEmpty(prefix) ? "U" + hash6
                                           : prefix + "_" + hash6;
            // With "V_" added for a leading digit the result reaches at most 37 characters; for
            // example, an unchanged sanitized "3Axis" becomes "V_3Axis_" followed by the six hex
            // characters.
            return char.IsDigit(candidate[0]) ? "V_" + candidate : candidate;
        }

        internal static string NormalizePlcIdentifier(string rawCandidate, string seed)
        {
            Tuple<string, bool> tuple =
              SanitizeIdentifier(rawCandidate);
            string sanitized = tuple.Item1;
            // The changed flag from SanitizeIdentifier is ignored here; an empty result falls back
            // to "U" plus a digest of rawCandidate joined with seed by "|".
            string clean0 = string.IsNullOrEmpty(sanitized)
              ? ("U" + Convert.ToHexString(SHA256.HashData(
                          Encoding.UTF8.GetBytes(rawCandidate + "|" + seed)))
                      .Substring(0, 6).ToUpperInvariant())
              : (char.IsDigit(sanitized[0]) ? "V_" + sanitized : sanitized);
            // Runs of underscores collapse to one and edge underscores are trimmed; this can
            // expose a leading digit, for example "_9x" becomes "9x", which the next step turns
            // into "V_9x".
            string clean1 =
              Regex.Replace(clean0, "_+", "_").Trim('_');
            // If trimming left nothing, the fallback digest uses seed alone, so it differs from
            // the empty-sanitize fallback above.
            string withDigitFix =
              string.IsNullOrEmpty(clean1)
                ? ("U" + Convert.ToHexString(SHA256.HashData(
                             Encoding.UTF8.GetBytes(seed)))
                         .Substring(0, 6).ToUpperInvariant())
                : (char.IsDigit(clean1[0]) ? "V_" + clean1 : clean1);
            // 60 characters is the length cap for every result of this method.
            if (withDigitFix.Length <= 60)
            {
                return withDigitFix;
            }
            // 53 characters, then "_", then six hex characters makes at most 60; trimming trailing
            // underscores avoids a doubled underscore before the suffix.
            string prefix = withDigitFix.Substring(0, 53).TrimEnd('_');
            string h6 =
              Convert.ToHexString(SHA256.HashData(
                Encoding.UTF8.GetBytes(rawCandidate + "|" + seed)))
                     .Substring(0, 6).ToUpperInvariant();
            if (string.IsNullOrEmpty(prefix))
            {
                return "U" + h6;
            }
            return prefix + "_" + h6;
        }

        internal static string MakeUniqueName(
          HashSet<string> usedNames, string seed, string cleaned,
          Unit unitVar)
        {
            // Capping the cleaned text at 48 characters keeps prefix, "_" and six hex characters
            // at 55 or fewer, so with an added "V_" the base still stays under the 60-character
            // cap in NormalizePlcIdentifier.
            int maxPrefix = (cleaned.Length < 48) ? cleaned.Length : 48;
            string prefix = cleaned.Substring(0, maxPrefix).TrimEnd('_');
            string safePrefix = 
              string.Equals(prefix, "") ? "V" : prefix;
            // The hash covers seed and cleaned together, so the same cleaned text under a
            // different seed yields a different base name.
            string baseName =
              NormalizePlcIdentifier(safePrefix + "_" +
                  Convert.ToHexString(SHA256.HashData(
                    Encoding.UTF8.GetBytes(seed + "|" + cleaned)))
                    .Substring(0, 6).ToUpperInvariant(),
                  seed);
            // badInstancePath is tested first, so a rejected name is never added; HashSet.Add both
            // checks for a duplicate and reserves the name in one step.
            if (!badInstancePath(baseName) && usedNames.Add(baseName))
            {
                return baseName;
            }
            int attempt = 1;
            string result = "";
            // The loop has no upper bound and ends only when a candidate passes both tests;
            // attempts go "_1", "_2" and so on.
            while (string.Equals(result, ""))
            {
                string suffix = "_" + attempt;
                // Room for the base shrinks as the counter grows, for example 58 characters for
                // "_1" and 57 for "_10", so the candidate never exceeds 60; the floor of 1 guards
                // an extreme counter length.
                int maxPrefix2 = 60 - suffix.Length;
                int maxPrefix3 = (1 < maxPrefix2) ? maxPrefix2 : 1;
                string prefix2 =
                  (baseName.Length > maxPrefix3)
                    ? baseName.Substring(0, maxPrefix3).TrimEnd('_')
                    : baseName;
                // Collapsing and trimming underscores again keeps the joint clean when the cut
                // base ends in an underscore that the TrimEnd did not remove.
                string candidate =
                  Regex.Replace(prefix2 + suffix, "_+", "_")
                       .Trim('_');
                if (!badInstancePath(candidate) &&
                    usedNames.Add(candidate))
                {
                    result = candidate;
                }
                attempt = attempt + 1;
            }
            return result;
        }

        internal static string AddPlcVariable(
          HashSet<string> usedNames, List<PlcVarSpec> vars, string name,
          string dt, string init, string dir, string src, string label,
          string role, FSharpOption<string> addrOpt, string ownerWid)
        {
            // The seed mixes source, requested name and role, so the same name requested for a
            // different role or source can hash differently; callers must use the returned name,
            // not name.
            string uniqueName =
              allocIdent(
                usedNames, name,
                src + "|" + name + "|" + role);
            vars.Add(
              new PlcVarSpec(
                uniqueName, dt, init, dir, src, label, role, addrOpt,
                ownerWid));
            return uniqueName;
        }

        internal static void AddPlcRung(
          List<PlcRungSpec> rungs, string stage, string target,
          ScalarExpression expr, FSharpOption<ScalarExpression> guard,
          string kind, FSharpOption<IrWork> ownerOpt, string titleKo)
        {
            ScalarExpression normalized =
              normalizeNumericProfileExpr(expr);
            FSharpOption<ScalarExpression> normalizedGuard;
            // A null FSharpOption is F#'s None, so a missing guard stays None and only a present
            // guard is normalized.
            if (guard != null)
            {
                FSharpOption<ScalarExpression> guardOption = guard;
                ScalarExpression guardValue =
                  guardOption.Value;
                normalizedGuard =
                  FSharpOption<ScalarExpression>.Some(
                    normalizeNumericProfileExpr(guardValue));
            }
            else
            {
                normalizedGuard = null;
            }
            // Rung numbers are 1-based and taken from the list length, so they stay sequential
            // only while rungs are added through this method.
            rungs.Add(
              new PlcRungSpec(
                rungs.Count + 1, stage, target, normalized,
                normalizedGuard, kind, ownerOpt, titleKo));
        }

        internal static ScalarExpression ToRungCondition(
          Dictionary<string, string> tokSymToMeasSym,
          Dictionary<string, ScalarExpression> mathResMeasGate,
          ScalarExpression e)
        {
            while (true)
            {
                ScalarExpression scalarExpression = e;
                // A token-symbol mapping wins over a gate entry; a symbol found in neither map
                // becomes TRUE and so adds no restriction.
                if (scalarExpression.IsScalarBoundReference)
                {
                    ScalarExpression.ScalarBoundReference scalarBoundReference =
                      (ScalarExpression.ScalarBoundReference)scalarExpression;
                    string sym = scalarBoundReference.Item1;
                    string measSym;
                    if (tokSymToMeasSym.TryGetValue(sym, out measSym))
                    {
                        return
                          ScalarExpression.NewScalarBoundReference(
                            measSym, ScalarKind.BooleanKind, "BOOL");
                    }
                    ScalarExpression gateExpr;
                    if (mathResMeasGate.TryGetValue(sym, out gateExpr))
                    {
                        return gateExpr;
                    }
                    return
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewBooleanValue(true));
                }
                else if (scalarExpression.IsScalarUnary)
                {
                    ScalarExpression.ScalarUnary scalarUnary =
                      (ScalarExpression.ScalarUnary)scalarExpression;
                    // The unary operator is dropped and only its operand's condition is kept.
                    e = scalarUnary.Item2;
                    continue;
                }
                else if (scalarExpression.IsScalarBinary)
                {
                    ScalarExpression.ScalarBinary scalarBinary =
                      (ScalarExpression.ScalarBinary)scalarExpression;
                    ScalarExpression left =
                      scalarBinary.Item2;
                    // Every binary node becomes an AND of both sides whatever its operator; for
                    // example, a + b with a mapped to M_a and b unmapped gives sAnd(M_a as BOOL,
                    // TRUE).
                    return
                      sAnd(
                        ToRungCondition(tokSymToMeasSym, mathResMeasGate, left),
                        ToRungCondition(
                          tokSymToMeasSym, mathResMeasGate,
                          scalarBinary.Item3));
                }
                else
                {
                    // Literals and any other expression forms contribute TRUE.
                    return
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewBooleanValue(true));
                }
            }
        }

        internal static bool HasArithmetic(ScalarExpression e)
        {
            while (true)
            {
                ScalarExpression scalarExpression = e;
                if (scalarExpression.IsScalarBinary)
                {
                    ScalarExpression.ScalarBinary scalarBinary =
                      (ScalarExpression.ScalarBinary)scalarExpression;
                    string op = scalarBinary.Item1;
                    // Only these five operators count as arithmetic at a binary node; comparisons
                    // or logical operators fall through to a search of both operands.
                    if (string.Equals(op, "+") ||
                        string.Equals(op, "-") ||
                        string.Equals(op, "*") ||
                        string.Equals(op, "/") ||
                        string.Equals(op, "%"))
                    {
                        return true;
                    }
                    ScalarExpression right = scalarBinary.Item3;
                    ScalarExpression left = scalarBinary.Item2;
                    // The left side is searched recursively and the right side by looping; for
                    // example, x > y * 2 fails the operator test, x has no arithmetic, and the
                    // loop then finds "*" in y * 2.
                    if (HasArithmetic(left))
                    {
                        return true;
                    }
                    e = right;
                    continue;
                }
                else if (scalarExpression.IsScalarUnary)
                {
                    ScalarExpression.ScalarUnary scalarUnary =
                      (ScalarExpression.ScalarUnary)scalarExpression;
                    string op = scalarUnary.Item1;
                    // Unary minus counts as arithmetic, other unary operators are looked through,
                    // and any leaf returns false.
                    if (string.Equals(op, "-"))
                    {
                        return true;
                    }
                    e = scalarUnary.Item2;
                    continue;
                }
                return false;
            }
        }

        internal static ScalarKind GetPlcScalarKind(ScalarExpression e)
        {
            FSharpResult<ScalarKind, TypedInputError> result =
              TypedInput.inferExecutionKind("ds2/v2", e);
            if (result.IsOk)
            {
                return plcScalarKind(result.ResultValue);
            }
            return ScalarKind.IntegerKind;
        }

        internal static ScalarExpression BuildRealRangeCheck(
          ScalarKind sk, ScalarExpression x)
        {
            if (sk.IsRealKind)
            {
                // The REAL check bounds x by the float extremes; under IEEE 754 comparison every
                // finite value passes, while NaN fails both comparisons and an infinity fails one.
                return
                  sAnd(
                    ScalarExpression.NewScalarBinary(
                      ">=", x,
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewRealValue(float.MinValue))),
                    ScalarExpression.NewScalarBinary(
                      "<=", x,
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewRealValue(float.MaxValue))));
            }
            // The same check for LREAL uses the double extremes.
            if (sk.IsLRealKind)
            {
                return
                  sAnd(
                    ScalarExpression.NewScalarBinary(
                      ">=", x,
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewLRealValue(double.MinValue))),
                    ScalarExpression.NewScalarBinary(
                      "<=", x,
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewLRealValue(double.MaxValue))));
            }
            // Integer and other kinds get a constant TRUE, so any guard built from this check is
            // not narrowed.
            return
              ScalarExpression.NewScalarLiteral(
                ScalarValue.NewBooleanValue(true));
        }

        internal static ScalarExpression BuildZeroCheck(
          ScalarKind sk, ScalarExpression x)
        {
            // A zero test for reals is written as x >= 0 AND x <= 0, which under IEEE 754 holds
            // only for zero, both signs included, without using == on floating values.
            if (sk.IsRealKind)
            {
                return
                  sAnd(
                    ScalarExpression.NewScalarBinary(
                      ">=", x,
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewRealValue(0.0f))),
                    ScalarExpression.NewScalarBinary(
                      "<=", x,
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewRealValue(0.0f))));
            }
            if (sk.IsLRealKind)
            {
                return
                  sAnd(
                    ScalarExpression.NewScalarBinary(
                      ">=", x,
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewLRealValue(0.0))),
                    ScalarExpression.NewScalarBinary(
                      "<=", x,
                      ScalarExpression.NewScalarLiteral(
                        ScalarValue.NewLRealValue(0.0))));
            }
            // Non-real kinds compare directly with the integer literal 0.
            return
              ScalarExpression.NewScalarBinary(
                "==", x,
                ScalarExpression.NewScalarLiteral(
                  ScalarValue.NewIntegerValue(0)));
        }
    }
}
