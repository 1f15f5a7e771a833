/*
 * Works out static operand types for guard expressions. Declared type names bool, int32, float32
 * and string map onto GuardArithmeticType; single-token operands and binary operators get a result
 * type, and any other case yields NotChecked. Observe references are traced back to a variable
 * declaration, and the variable's type is accepted only when it has no address, its initial value
 * parses as that type, and the observe declares the same type. Lookups by name (variables,
 * systems, observes) succeed only on exactly one match, so a missing or duplicated name gives
 * NotChecked or None. Several small helpers scan F# string lists for a token's text, and djt
 * packages the whole context into a GuardOperandType closure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Looks up the variable called name in variables and maps its declared type name to an operand
    /// type, e.g. a single variable declared "float32" gives FloatOperand.
    /// </summary>
    internal static CoreEngine.GuardArithmeticType dix(FSharpList<VariableDecl> variables, string name)
    {
        var matchValue = Microsoft.FSharp.Collections.ListModule.Filter<VariableDecl>(new CoreEngine.VariableHasName(name), variables);
        // An empty F# list has a null tail, so this branch is taken only when at least one
        // variable matched.
        if (matchValue.TailOrNull != null)
        {
            var matchValue_1 = matchValue;
            // A null second tail means exactly one match; two variables with the same name fall
            // through to NotChecked instead of picking one.
            if (matchValue_1.TailOrNull.TailOrNull == null)
            {
                var variable = matchValue_1.HeadOrDefault;
                var defaultTypeId = variable.TypeName;
                // These comparisons are ordinal and case-sensitive, so "Int32" or "BOOL" are not
                // recognised.
                if (string.Equals(defaultTypeId, "bool"))
                {
                    return CoreEngine.GuardArithmeticType.BoolOperand;
                }

                if (string.Equals(defaultTypeId, "int32"))
                {
                    return CoreEngine.GuardArithmeticType.IntOperand;
                }

                if (string.Equals(defaultTypeId, "float32"))
                {
                    return CoreEngine.GuardArithmeticType.FloatOperand;
                }

                if (string.Equals(defaultTypeId, "string"))
                {
                    return CoreEngine.GuardArithmeticType.StringOperand;
                }

                // A single match whose type is outside the four known names is treated as
                // unchecked rather than rejected.
                return CoreEngine.GuardArithmeticType.NotChecked;
            }
        }

        return CoreEngine.GuardArithmeticType.NotChecked;
    }

    /// <summary>
    /// Ordinal membership test: returns true as soon as an element equals value, and false for an
    /// empty list or once every element has been compared. The extra argument e is carried through
    /// unchanged and has no effect on the result.
    /// </summary>
    internal static bool diy<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            // The null tail marks the empty list, which is the loop's only exit besides a match.
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            // The loop stands in for tail recursion; only xs1 advances, value and e are reassigned
            // to themselves.
            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Reports whether the token at index begins a new operand: true at the start of the span, or
    /// when the preceding token's text is an opening parenthesis, a comma, a comparison or
    /// arithmetic operator, or one of the words and, or, not, in.
    /// </summary>
    internal static bool diz(CoreEngine.Tok[] tokens, int index, int first)
    {
        // Checked first so that tokens[index - 1] is never read for the first token of the span.
        if (index == first)
        {
            return true;
        }

        // Relies on index being greater than first; only the previous token's text is inspected,
        // not its kind, so a string literal whose text equals "+" would also count.
        var previous = tokens[index - 1].dup;
        const string e = "(";
        const string e_1 = ",";
        const string e_2 = "==";
        const string e_3 = "!=";
        const string e_4 = "<";
        const string e_5 = "<=";
        const string e_6 = ">";
        const string e_7 = ">=";
        const string e_8 = "+";
        const string e_9 = "-";
        const string e_10 = "*";
        const string e_11 = "/";
        const string e_12 = "%";
        const string e_13 = "and";
        const string e_14 = "or";
        const string e_15 = "not";
        const string e_16 = "in";
        // The list is built back to front with Cons, so it reads "(" through "in" in order; order
        // does not change the membership result.
        var tmp = FSharpList<string>.Cons(e_16, FSharpList<string>.Empty);
        var tmp2 = FSharpList<string>.Cons(e_15, tmp);
        var tmp3 = FSharpList<string>.Cons(e_14, tmp2);
        var tmp4 = FSharpList<string>.Cons(e_13, tmp3);
        var tmp5 = FSharpList<string>.Cons(e_12, tmp4);
        var tmp6 = FSharpList<string>.Cons(e_11, tmp5);
        var tmp7 = FSharpList<string>.Cons(e_10, tmp6);
        var tmp8 = FSharpList<string>.Cons(e_9, tmp7);
        var tmp9 = FSharpList<string>.Cons(e_8, tmp8);
        var tmp10 = FSharpList<string>.Cons(e_7, tmp9);
        var tmp11 = FSharpList<string>.Cons(e_6, tmp10);
        var tmp12 = FSharpList<string>.Cons(e_5, tmp11);
        var tmp13 = FSharpList<string>.Cons(e_4, tmp12);
        var tmp14 = FSharpList<string>.Cons(e_3, tmp13);
        var tmp15 = FSharpList<string>.Cons(e_2, tmp14);
        var tmp16 = FSharpList<string>.Cons(e_1, tmp15);
        var xs = FSharpList<string>.Cons(e, tmp16);
        // previous is passed twice; the second copy only fills the generic parameter of diy.
        return diy<string>(previous, previous, xs);
    }

    /// <summary>
    /// Same ordinal membership scan as diy: true on the first equal element, false once the list is
    /// exhausted.
    /// </summary>
    internal static bool dja<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Same ordinal membership scan as diy, with the generic argument carried unchanged.
    /// </summary>
    internal static bool djb<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Same ordinal membership scan as diy; an empty list returns false immediately.
    /// </summary>
    internal static bool djc<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Same ordinal membership scan as diy; duplicates in the list make no difference.
    /// </summary>
    internal static bool djd<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Gives the result type of a binary operator from its operand types. Only matching numeric
    /// operands are typed: int &lt; int gives BoolOperand, float * float gives FloatOperand, while
    /// int + float or string + string give NotChecked. The unit argument is not read.
    /// </summary>
    internal static CoreEngine.GuardArithmeticType dje(CoreEngine.GuardArithmeticType left, CoreEngine.GuardArithmeticType right, string op, Microsoft.FSharp.Core.Unit unitVar)
    {
        var intTag = CoreEngine.GuardArithmeticType.IntOperand.Tag;
        var floatTag = CoreEngine.GuardArithmeticType.FloatOperand.Tag;
        // Tags are compared rather than the values, so only the union case matters.
        var bothInt = left.Tag == intTag && right.Tag == intTag;
        var bothFloat = left.Tag == floatTag && right.Tag == floatTag;

        // Ordering comparisons need both sides int or both float and then yield a boolean.
        if (string.Equals(op, "<") || string.Equals(op, "<=") || string.Equals(op, ">") || string.Equals(op, ">="))
        {
            if (bothInt || bothFloat)
            {
                return CoreEngine.GuardArithmeticType.BoolOperand;
            }

            return CoreEngine.GuardArithmeticType.NotChecked;
        }

        // Arithmetic keeps the shared operand type, so int / int is typed IntOperand here.
        if (string.Equals(op, "+") || string.Equals(op, "-") || string.Equals(op, "*") || string.Equals(op, "/"))
        {
            if (bothInt)
            {
                return CoreEngine.GuardArithmeticType.IntOperand;
            }

            if (bothFloat)
            {
                return CoreEngine.GuardArithmeticType.FloatOperand;
            }

            return CoreEngine.GuardArithmeticType.NotChecked;
        }

        // Modulo is typed only for two ints; float % float falls to NotChecked.
        if (string.Equals(op, "%") && bothInt)
        {
            return CoreEngine.GuardArithmeticType.IntOperand;
        }

        // Any other operator, including "==", "!=", "and" and "or", is left unchecked here.
        return CoreEngine.GuardArithmeticType.NotChecked;
    }

    /// <summary>
    /// Same ordinal membership scan as diy: true on a match, false for an empty or exhausted list.
    /// </summary>
    internal static bool djf<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Same ordinal membership scan as diy, comparing value against each element in order.
    /// </summary>
    internal static bool djg<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Same ordinal membership scan as diy; used by djj for the true/false literals.
    /// </summary>
    internal static bool djh<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Same ordinal membership scan as diy; used by djj to test bound names.
    /// </summary>
    internal static bool dji<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Types an operand span that consists of a single token; finish is exclusive, so the span is
    /// exactly tokens[first]. Longer or empty spans give NotChecked, as does the unit argument
    /// having no effect.
    /// </summary>
    internal static CoreEngine.GuardArithmeticType djj(FSharpList<string> boundNames, CoreEngine.Tok[] tokens, int first, int finish, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (finish - first == 1)
        {
            var token = tokens[first];
            if (string.Equals(token.duo, "IDENT"))
            {
                const string e = "true";
                const string e_1 = "false";
                var tmp2 = FSharpList<string>.Empty;
                var tmp3 = FSharpList<string>.Cons(e_1, tmp2);
                var xs = FSharpList<string>.Cons(e, tmp3);
                // The true/false literal test runs before the bound-name test, so a bound name
                // spelled "true" is still typed BoolOperand.
                if (djh<string>(token.dup, token.dup, xs))
                {
                    return CoreEngine.GuardArithmeticType.BoolOperand;
                }
            }

            if (string.Equals(token.duo, "INT"))
            {
                return CoreEngine.GuardArithmeticType.IntOperand;
            }

            if (string.Equals(token.duo, "STR"))
            {
                return CoreEngine.GuardArithmeticType.StringOperand;
            }

            // Applied to the text of any token not already typed as INT or STR: "2.5" yields
            // FloatOperand, while "2." or ".5" do not match the pattern.
            if (Regex.IsMatch(token.dup, "^\\d+\\.\\d+$"))
            {
                return CoreEngine.GuardArithmeticType.FloatOperand;
            }

            // An identifier found in boundNames is typed as an int; an unlisted identifier stays
            // NotChecked.
            if (string.Equals(token.duo, "IDENT"))
            {
                if (dji<string>(token.dup, token.dup, boundNames))
                {
                    return CoreEngine.GuardArithmeticType.IntOperand;
                }
            }

            return CoreEngine.GuardArithmeticType.NotChecked;
        }

        return CoreEngine.GuardArithmeticType.NotChecked;
    }

    /// <summary>
    /// Same name-to-type mapping as dix, but wrapped in an option so callers can tell an unknown
    /// type name apart.
    /// </summary>
    internal static FSharpOption<CoreEngine.GuardArithmeticType> djm(string _arg1)
    {
        if (string.Equals(_arg1, "bool"))
        {
            return FSharpOption<CoreEngine.GuardArithmeticType>.Some(CoreEngine.GuardArithmeticType.BoolOperand);
        }

        if (string.Equals(_arg1, "int32"))
        {
            return FSharpOption<CoreEngine.GuardArithmeticType>.Some(CoreEngine.GuardArithmeticType.IntOperand);
        }

        if (string.Equals(_arg1, "float32"))
        {
            return FSharpOption<CoreEngine.GuardArithmeticType>.Some(CoreEngine.GuardArithmeticType.FloatOperand);
        }

        if (string.Equals(_arg1, "string"))
        {
            return FSharpOption<CoreEngine.GuardArithmeticType>.Some(CoreEngine.GuardArithmeticType.StringOperand);
        }

        // A null FSharpOption is F#'s None.
        return null;
    }

    /// <summary>
    /// Checks that a variable's initial value text is a well-formed literal of its declared type
    /// after trimming; unknown type names always fail.
    /// </summary>
    internal static bool djn(VariableDecl variable, FSharpOption<string> matchValue, Microsoft.FSharp.Core.Unit unitVar)
    {
        var matchValue_1 = matchValue;
        // Reads .Value directly, so the caller must pass Some; djo checks for None first.
        var valueText = matchValue_1.Value;
        var normalized = valueText.Trim();
        var typeId = variable.TypeName;
        // Only the exact lowercase words are accepted; "True" or "1" fail.
        if (string.Equals(typeId, "bool"))
        {
            if (string.Equals(normalized, "true"))
            {
                return true;
            }

            return string.Equals(normalized, "false");
        }

        if (string.Equals(typeId, "int32"))
        {
            // Allows a sign, optional whitespace, then digits; the groups are rejoined without the
            // whitespace, so "- 42" is checked as "-42".
            var match_2 = Regex.Match(normalized, "^([+-]?)\\s*(\\d+)$");
            if (match_2.Success)
            {
                // TryParse still rejects values outside the int range, e.g. "3000000000" matches
                // the pattern but fails here.
                return int.TryParse(match_2.Groups[1].Value + match_2.Groups[2].Value, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out _);
            }

            return false;
        }

        if (string.Equals(typeId, "float32"))
        {
            // Requires digits on both sides of the point; "1e5" and "5." are rejected before
            // parsing.
            var match_3 = Regex.Match(normalized, "^([+-]?)\\s*(\\d+\\.\\d+)$");
            if (match_3.Success)
            {
            }
            else
            {
                return false;
            }

            if (float.TryParse(match_3.Groups[1].Value + match_3.Groups[2].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var parsed))
            {
                // A very long digit string can parse to infinity for a float, and this check
                // rejects that case.
                return float.IsFinite(parsed);
            }

            return false;
        }

        if (string.Equals(typeId, "string"))
        {
            // Accepts a double-quoted string with no inner quote or backslash, so escapes are
            // never allowed.
            return Regex.IsMatch(normalized, "^\"[^\"\\\\]*\"$");
        }

        return false;
    }

    /// <summary>
    /// Gives the operand type of the variable named name in owner, but only when exactly one such
    /// variable exists, it has no address, and it has an initial value that djn accepts; every
    /// other case returns None.
    /// </summary>
    internal static FSharpOption<CoreEngine.GuardArithmeticType> djo(SystemDecl owner, string name)
    {
        var matchValue = Microsoft.FSharp.Collections.ListModule.Filter<VariableDecl>(new CoreEngine.VariableHasNameAlt(name), owner.Variables);
        if (matchValue.TailOrNull != null)
        {
            var matchValue_1 = matchValue;
            if (matchValue_1.TailOrNull.TailOrNull == null)
            {
                var variable = matchValue_1.HeadOrDefault;
                // A variable with an address is left untyped regardless of its declared type.
                if (variable.AddressOpt == null)
                {
                    var chosenType = matchValue_1.HeadOrDefault;
                    var matchValue_2 = chosenType.InitialValueOpt;
                    bool tmp;
                    // No initial value means the variable cannot be typed.
                    if (matchValue_2 == null)
                    {
                        tmp = false;
                    }
                    else
                    {
                        tmp = CoreEngine.djn(chosenType, matchValue_2, null);
                    }

                    if (tmp)
                    {
                        // A valid initial value for an unknown type is impossible, since djn
                        // returns false for it.
                        return CoreEngine.djm(chosenType.TypeName);
                    }

                    return null;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the system named name in the document's project, returning it with its position in the
    /// systems list; zero or several matches give None.
    /// </summary>
    internal static FSharpOption<Tuple<int, SystemDecl>> djp(SdfDocument rawSdf, string name)
    {
        // MapIndexed pairs each system with its index before filtering, so the returned index is
        // its position in the full list.
        var matchValue = Microsoft.FSharp.Collections.ListModule.Filter<Tuple<int, SystemDecl>>(new CoreEngine.IndexedSystemHasName(name), Microsoft.FSharp.Collections.ListModule.MapIndexed<SystemDecl, Tuple<int, SystemDecl>>(CoreEngine.PairSystemWithIndex.Instance, rawSdf.Project.Systems));
        if (matchValue.TailOrNull != null)
        {
            var matchValue_1 = matchValue;
            if (matchValue_1.TailOrNull.TailOrNull == null)
            {
                var matchValue_2 = matchValue_1.HeadOrDefault;
                return new FSharpOption<Tuple<int, SystemDecl>>(matchValue_2);
            }
        }

        return null;
    }

    /// <summary>
    /// Resolves the observe's reference tokens to a variable and returns that variable's type only
    /// when it equals the type the observe declares. For example, an int32 observe over an int32
    /// variable with initial value "5" gives Some IntOperand, while a float32 observe over that
    /// variable gives None.
    /// </summary>
    internal static FSharpOption<CoreEngine.GuardArithmeticType> djq(SdfDocument rawSdf, SystemDecl owner, ObserveDecl observe, CoreEngine.Tok[] refs, Microsoft.FSharp.Core.Unit unitVar)
    {
        var matchValue = CoreEngine.observeReferenceSegments(refs);
        FSharpOption<Tuple<SystemDecl, string>> tmp = null;
        if (matchValue != null)
        {
            var segments = matchValue.Value;
            // Two segments form "variable" followed by a name, meaning a variable of the observe's
            // own system.
            if (segments.Length == 2)
            {
                var qualifierToken = segments.HeadOrDefault;
                if (string.Equals(qualifierToken.duo, "IDENT") && string.Equals(qualifierToken.dup, "variable"))
                {
                    var nameToken = segments.TailOrNull.HeadOrDefault;
                    tmp = new FSharpOption<Tuple<SystemDecl, string>>(new Tuple<SystemDecl, string>(owner, observeSegmentName(nameToken)));
                }
            }
            else if (segments.Length == 3)
            {
                // Three segments name a system first, then "variable", then the variable name.
                var systemToken = segments.HeadOrDefault;
                var qualifierToken = segments.TailOrNull.HeadOrDefault;
                var nameToken = segments.TailOrNull.TailOrNull.HeadOrDefault;
                if (string.Equals(qualifierToken.duo, "IDENT") && string.Equals(qualifierToken.dup, "variable"))
                {
                    // An unknown or ambiguous system name leaves tmp as None and the method
                    // returns None.
                    var matchValue_5 = CoreEngine.djp(rawSdf, observeSegmentName(systemToken));
                    if (matchValue_5 != null)
                    {
                        var ownerDecl = matchValue_5.Value;
                        tmp = new FSharpOption<Tuple<SystemDecl, string>>(new Tuple<SystemDecl, string>(ownerDecl.Item2, observeSegmentName(nameToken)));
                    }
                }
            }
        }

        var matchValue_7 = tmp;
        if (matchValue_7 != null)
        {
        }
        else
        {
            return null;
        }

        var matchValue_8 = matchValue_7;
        var matchValue_9 = matchValue_8.Value;
        var expectedOwner = matchValue_9.Item1;
        var expectedName = matchValue_9.Item2;
        // djo applies the address and initial-value checks to the resolved variable.
        var matchValue_10 = CoreEngine.djo(expectedOwner, expectedName);
        if (matchValue_10 != null)
        {
        }
        else
        {
            return null;
        }

        var matchValue_11 = matchValue_10;
        var arithType = matchValue_11.Value;
        // Structural equality of the two options; an observe type outside the four known names
        // gives None and never equals Some.
        if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<CoreEngine.GuardArithmeticType>>(CoreEngine.djm(observe.TypeName), new FSharpOption<CoreEngine.GuardArithmeticType>(arithType)))
        {
            return new FSharpOption<CoreEngine.GuardArithmeticType>(arithType);
        }

        return null;
    }

    /// <summary>
    /// Finds the single observe called name in owner, looks up its origin by (ownerIndex, observe
    /// position) in observeOrigins, and, when the origin's tokens pass dij, types it through djq;
    /// otherwise None.
    /// </summary>
    internal static FSharpOption<CoreEngine.GuardArithmeticType> djr(FSharpMap<Tuple<int, int>, Tuple<bool, CoreEngine.Tok[]>> observeOrigins, SdfDocument rawSdf, int ownerIndex, SystemDecl owner, string name)
    {
        var matchValue = Microsoft.FSharp.Collections.ListModule.Filter<Tuple<int, ObserveDecl>>(new CoreEngine.IndexedObserveHasName(name), Microsoft.FSharp.Collections.ListModule.MapIndexed<ObserveDecl, Tuple<int, ObserveDecl>>(CoreEngine.PairObserveWithIndex.Instance, owner.Observes));
        if (matchValue.TailOrNull != null)
        {
            var matchValue_1 = matchValue;
            if (matchValue_1.TailOrNull.TailOrNull == null)
            {
                var observe = matchValue_1.HeadOrDefault.Item2;
                var observeIndex = matchValue_1.HeadOrDefault.Item1;
                // The key pairs the owner's index with the observe's position in owner.Observes,
                // so both indexes must follow the same ordering used to build the map.
                var matchValue_2 = Microsoft.FSharp.Collections.MapModule.TryFind<Tuple<int, int>, Tuple<bool, CoreEngine.Tok[]>>(new Tuple<int, int>(ownerIndex, observeIndex), observeOrigins);
                if (matchValue_2 != null)
                {
                    var matchValue_3 = matchValue_2;
                    // Only the token array of the stored pair is consulted; its bool component
                    // plays no part here.
                    if (CoreEngine.dij(matchValue_3.Value.Item2))
                    {
                        var refs = matchValue_3.Value.Item2;
                        return CoreEngine.djq(rawSdf, owner, observe, refs, null);
                    }
                }

                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Same ordinal membership scan as diy: true on the first equal element, false otherwise.
    /// </summary>
    internal static bool djs<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
            }
            else
            {
                return false;
            }

            var matchValue = xs1;
            var tail_1 = matchValue.TailOrNull;
            var head = matchValue.HeadOrDefault;
            if (string.Equals(value, head))
            {
                return true;
            }

            var value_2 = value;
            var e_1 = e;
            xs1 = tail_1;
            e = e_1;
            value = value_2;
        }
    }

    /// <summary>
    /// Builds the closure GuardOperandType, which captures these arguments for later calls on token lists.
    /// </summary>
    internal static FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> djt(FSharpMap<Tuple<int, int>, Tuple<bool, CoreEngine.Tok[]>> observeOrigins, SdfDocument rawSdf, int systemIndex, SystemDecl system, FSharpList<string> boundNames)
    {
        // The five arguments are stored in the closure as passed; any lookup happens only when the
        // returned function is applied to a token list.
        return new CoreEngine.GuardOperandType(observeOrigins, rawSdf, systemIndex, system, boundNames);
    }

    /// <summary>
    /// True for identifier and string-literal tokens; every other token kind, including INT,
    /// returns false.
    /// </summary>
    internal static bool dju(CoreEngine.Tok token)
    {
        if (string.Equals(token.duo, "IDENT"))
        {
            return true;
        }

        if (string.Equals(token.duo, "STR"))
        {
            return true;
        }

        return false;
    }
}
