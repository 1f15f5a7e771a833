/*
 * Checks and binds parts of a compiled SILS program, and writes values in the form JSON and
 * ECMAScript expect. collectAssemblyChain walks an assembly's conveyor links from entry to exit.
 * bindPredicateObserve turns the text of a bool Observe block into a single input test with a no
 * or nc contact. ecmaNumber, appendMagnitude and appendDigits print a double the way ECMAScript
 * converts a number to a string, and ecmaString quotes and escapes text. The require and expect
 * helpers check a parsed JSON object field by field through sceneFail, bindSceneChecked validates
 * scene bindings against the plants and reseals the manifest hash, and validateCompiled recompiles
 * a program to confirm it matches itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Core;

namespace Melronor.Ir;

public static partial class SilsIrCompiler
{
    /// <summary>
    /// Returns the conveyors from cur to exitLane in travel order, following each NextConveyor id
    /// through caj(lanes, id) and recursing with cur's id added to seen. The exit must end the
    /// chain, a revisited id throws as a cycle, and a chain that stops before the exit throws as
    /// unreachable. Example: entry A with links A→B→C and exit C gives [A; B; C]; with exit B the
    /// call throws, because B still points on to C.
    /// </summary>
    internal static FSharpList<PlantConveyor> collectAssemblyChain(SilsAssemblyProductBinding a, FSharpList<PlantConveyor> lanes, PlantConveyor exitLane, FSharpSet<string> seen, PlantConveyor cur)
    {
        string message;
        // seen holds the ids already on this path; meeting one again means the links loop, and the
        // walk would otherwise recurse without end.
        if (SetModule.Contains<string>(cur.Id, seen))
        {
            message = $"{"SILS_EASSEMBLY"}: {"Cyclic assembly conveyor chain"}";
            throw new InvalidOperationException(message);
        }
        string message2;
        // string.Equals is ordinal, so ids must match exactly, case included.
        if (string.Equals(cur.Id, exitLane.Id))
        {
            // Reaching the exit is valid only if it has no onward link; an exit that feeds another
            // conveyor throws instead of returning a shortened chain.
            if ((object)cur.NextConveyor != null)
            {
                message = $"Assembly ExitConveyorId must release off end of chain: {exitLane.Id}";
                message2 = $"{"SILS_EASSEMBLY"}: {message}";
                throw new InvalidOperationException(message2);
            }
            return FSharpList<PlantConveyor>.Cons(cur, FSharpList<PlantConveyor>.Empty);
        }
        // A present next id continues the walk; None falls through to the unreachable error below,
        // because the chain ended without meeting the exit.
        FSharpOption<string> boi = cur.NextConveyor;
        if (boi == null)
        {
        }
        else
        {
            FSharpOption<string> fSharpOption = boi;
            message = fSharpOption.Value;
            return FSharpList<PlantConveyor>.Cons(cur, collectAssemblyChain(a, lanes, exitLane, seen.Add(cur.Id), caj(lanes, message)));
        }
        message = $"Assembly ExitConveyorId unreachable from EntryConveyorId: {a.Id}";
        message2 = $"{"SILS_EASSEMBLY"}: {message}";
        throw new InvalidOperationException(message2);
    }

    /// <summary>
    /// Requires Observe o to declare a bool field, then parses text: braces are stripped, the body
    /// is split on ';', and each trimmed non-empty part is kept. Work policies are refused, exactly
    /// one part may start with input or output and it must parse as an input, its port is checked
    /// through checkInputPort, and the word from contact must be no or nc. The result holds that
    /// one input test and sets its bool flag only for nc.
    /// </summary>
    internal static SilsObserve bindPredicateObserve(FSharpMap<string, PlantPort> inputs, IrScopedObserve o, string text, Unit unitVar)
    {
        FSharpOption<ScalarKind> axj = o.Field.Kind;
        ScalarKind booleanKind = ScalarKind.BooleanKind;
        FSharpOption<ScalarKind> y = FSharpOption<ScalarKind>.Some(booleanKind);
        string message;
        // The whole option is compared, so a field with no declared kind fails the same way as one
        // with another kind.
        if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(axj, y))
        {
            message = $"{"SILS_EBINDING"}: {"Predicate Observe must declare bool"}";
            throw new InvalidOperationException(message);
        }
        SilsIrCompiler.hd keepPart = SilsIrCompiler.hd.cdv;
        // Example: "{ x; ; y }" becomes " x; ; y " after the brace strip, splits into " x", " "
        // and " y ", trims to x, an empty string and y, and the filter leaves [x; y].
        FSharpList<string> list = ArrayModule.ToList(ArrayModule.Filter<string>(keepPart, (from part in text.Trim().TrimStart('{').TrimEnd('}').Split(';', StringSplitOptions.RemoveEmptyEntries)
            select part.Trim()).ToArray()));
        // Any such part fails the block before the IO parts are counted.
        if (ListModule.Exists<string>(SilsIrCompiler.he.cdw, list))
        {
            message = $"{"SILS_ECAPABILITY"}: {"Observe block policy unsupported"}";
            throw new InvalidOperationException(message);
        }
        FSharpList<string> fSharpList = ListModule.Filter<string>(SilsIrCompiler.hf.cdx, list);
        SilsInputTest item;
        // TailOrNull is null only on the empty list, so this branch means at least one IO part;
        // the inner test then requires the rest to be empty, and two IO parts fail just as none
        // do.
        if (fSharpList.TailOrNull != null)
        {
            FSharpList<string> tailOrNull = fSharpList;
            if (tailOrNull.TailOrNull.TailOrNull == null)
            {
                FSharpList<string> fSharpList2 = tailOrNull;
                // The first item of parseIo's tuple is the direction word checked next; the port
                // type and the other two items go straight to inputTest.
                Tuple<string, PlantPortType, string, string> tuple = parseIo(fSharpList2.HeadOrDefault);
                string item2 = tuple.Item4;
                PlantPortType item3 = tuple.Item2;
                string item4 = tuple.Item1;
                string item5 = tuple.Item3;
                // An output part passes the IO filter above but is refused here, so a block whose
                // only IO part is an output fails.
                if (!string.Equals(item4, "input"))
                {
                    string message2 = $"{"SILS_EBINDING"}: {"Observe input required"}";
                    throw new InvalidOperationException(message2);
                }
                item = inputTest(item3, item5, item2);
            }
            else
            {
                message = $"{"SILS_EBINDING"}: {"One Observe input required"}";
                throw new InvalidOperationException(message);
            }
        }
        else
        {
            message = $"{"SILS_EBINDING"}: {"One Observe input required"}";
            throw new InvalidOperationException(message);
        }
        SilsInputTest silsInputTest = item;


        // The port is checked before the contact is read, so a port error is reported ahead of a
        // contact error.
        checkInputPort(inputs, silsInputTest);
        // message now holds the contact word, not an error text.
        message = contact(list);
        if (!string.Equals(message, "no") && !string.Equals(message, "nc"))
        {
            string message2 = $"{"SILS_ECAPABILITY"}: {"Stateful Observe contacts unsupported"}";
            throw new InvalidOperationException(message2);
        }
        // The last two SilsObserve fields stay null for a predicate observe.
        return new SilsObserve(o.QualifiedName,
            FSharpOption<SilsInputTest>.Some(silsInputTest),
            string.Equals(message, "nc"),
            null,
            null);
    }

    /// <summary>
    /// None gives a C# null, which System.Text.Json writes as JSON null when it is stored in a
    /// node; Int32 and Float32 give JSON numbers, and any other case is cast to PlantBool and gives
    /// true or false.
    /// </summary>
    internal static System.Text.Json.Nodes.JsonNode plantValueToJson(FSharpOption<PlantValue> _arg1)
    {
        if (_arg1 == null)
        {
        }
        else
        {
            FSharpOption<PlantValue> fSharpOption = _arg1;
            PlantValue value = fSharpOption.Value;
            bool flag = value is PlantValue.PlantInt32;
            bool item;
            if (!flag)
            {
                flag = value is PlantValue.PlantFloat32;
                if (!flag)
                {
                    item = ((PlantValue.PlantBool)fSharpOption.Value).item;
                    return System.Text.Json.JsonSerializer.SerializeToNode(item, (System.Text.Json.JsonSerializerOptions)null);
                }
                float item2 = ((PlantValue.PlantFloat32)fSharpOption.Value).item;
                return System.Text.Json.JsonSerializer.SerializeToNode(item2, (System.Text.Json.JsonSerializerOptions)null);
            }
            int item3 = ((PlantValue.PlantInt32)fSharpOption.Value).item;
            return System.Text.Json.JsonSerializer.SerializeToNode(item3, (System.Text.Json.JsonSerializerOptions)null);
        }
        return null;
    }

    internal static void ecmaString(System.Text.StringBuilder sb, string s)
    {
        StringBuilder stringBuilder = sb.Append('"');
        int num = s.Length - 1;


        for (int index = 0; index <= num; ++index)
        {
            char c = s[index];
            switch (c)
            {
                case '\b':
                    stringBuilder = sb.Append("\\b");
                    break;

                case '\t':
                    stringBuilder = sb.Append("\\t");
                    break;

                case '\n':
                    stringBuilder = sb.Append("\\n");
                    break;

                case '\f':
                    stringBuilder = sb.Append("\\f");
                    break;

                case '\r':
                    stringBuilder = sb.Append("\\r");
                    break;

                case '"':
                    stringBuilder = sb.Append("\\\"");
                    break;

                case '\\':
                    stringBuilder = sb.Append("\\\\");
                    break;

                default:
                    if (c >= ' ')
                    {
                        stringBuilder = sb.Append(c);
                    }
                    else
                    {
                        stringBuilder = sb.Append("\\u" + ((int)c).ToString("x4", global::System.Globalization.CultureInfo.InvariantCulture));
                    }
                    break;
            }
        }


        stringBuilder = sb.Append('"');
    }

    /// <summary>
    /// Writes a value whose significant digits are digits (k of them, no leading or trailing zeros)
    /// and which equals 0.digits × 10^n, so n counts the digits before the point. appendMagnitude
    /// calls it only when the plain integer form does not apply, that is when n &lt; k or n &gt;
    /// 21.
    /// </summary>
    internal static void appendDigits(StringBuilder sb, int n, string digits, int k, Unit unitVar4)
    {
        StringBuilder stringBuilder;
        // With 1 to 21 integer digits the point falls inside digits, since n < k here: digits
        // 12345 with n = 3 gives 123.45.
        if (0 < n && n <= 21)
        {
            stringBuilder = sb.Append(digits, 0, n).Append('.').Append(digits, n, k - n);
            return;
        }
        // Values below 1 get leading zeros while n is above -6: digits 15 with n = -2 gives
        // 0.0015, and digits 1 with n = -5 gives 0.000001.
        if (-6 < n && n <= 0)
        {
            stringBuilder = sb.Append("0.").Append('0', -n).Append(digits);
            return;
        }
        // Otherwise scientific notation, with exponent n - 1 because one digit stays before the
        // point: digits 1 with n = 22 gives 1e+21, and digits 25 with n = -7 gives 2.5e-8.
        int num = n - 1;
        // A single digit gets no decimal point.
        if (k == 1)
        {
            stringBuilder = sb.Append(digits);
        }
        else
        {
            stringBuilder = sb.Append(digits[0]).Append('.').Append(digits, 1, k - 1);
        }
        StringBuilder stringBuilder2 = sb.Append('e');
        char value;
        // The exponent always carries a sign, + for zero and above.
        if (num >= 0)
        {
            value = '+';
        }
        else
        {
            value = '-';
        }


        StringBuilder stringBuilder3 = stringBuilder2.Append(value);
        int num2 = Math.Abs(num);
        stringBuilder = stringBuilder3.Append(num2.ToString((IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Works on the "G" text of |d|: it splits off any exponent after E, removes the point while
    /// keeping its count of fractional digits, and counts leading zeros. Then n = digit count -
    /// leading zeros - fractional digits + exponent gives the point's place relative to the first
    /// significant digit, and trailing zeros are trimmed. Example: 0.0015 gives digits 00015, 4
    /// fractional digits and 3 leading zeros, so n = 5 - 3 - 4 + 0 = -2 with digits 15.
    /// </summary>
    internal static void appendMagnitude(StringBuilder sb, double d, Unit unitVar5)
    {
        StringBuilder stringBuilder;
        // The sign is written on its own, so the digit logic below sees only the magnitude.
        if (d < 0.0)
        {
            stringBuilder = sb.Append('-');
        }
        double d2 = Math.Abs(d);
        string text = d2.ToString("G", (global::System.IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture);
        int num = text.IndexOf('E');
        string text2;
        int num2;
        if (num >= 0)
        {
            text2 = text.Substring(0, num);
            // int.Parse accepts the sign in exponents such as +21 or -07.
            num2 = int.Parse(text.Substring(num + 1), (global::System.IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            text2 = text;
            num2 = 0;
        }


        int num3 = text2.IndexOf('.');
        string text3;
        int num4;
        if (num3 >= 0)
        {
            text3 = text2.Remove(num3, 1);
            num4 = text2.Length - num3 - 1;
        }
        else
        {
            text3 = text2;
            num4 = 0;
        }


        int num5 = 0;
        while (num5 < text3.Length && text3[num5] == '0')
        {
            ++num5;
        }


        int num6 = text3.Length - num5 - num4 + num2;
        string text4 = text3.Substring(num5).TrimEnd('0');


        int length = text4.Length;
        // Integers of at most 21 digits are written in full with trailing zeros restored: 1500
        // gives digits 15 and n = 4, so 15 and two zeros. 1E+21 gives n = 22 and goes to
        // appendDigits as 1e+21.
        if (length <= num6 && num6 <= 21)
        {
            stringBuilder = sb.Append(text4).Append('0', num6 - length);
            return;
        }
        appendDigits(sb, num6, text4, length, null);
    }

    /// <summary>
    /// NaN and both infinities are refused because JSON has no literal for them.
    /// </summary>
    internal static void ecmaNumber(System.Text.StringBuilder sb, double d)
    {
        if (global::System.Double.IsFinite(d))
        {
        }
        else
        {
            string msg = $"{"SILS_ESCENE"}: {"Projection numeric fields must be finite"}";
            throw new global::System.InvalidOperationException(msg);
        }
        // -0.0 compares equal to 0.0, so both zeros print as 0; the magnitude path never sees
        // zero, whose digit string would be empty after trimming.
        if (d == 0.0)
        {
            var _ = sb.Append('0');
            return;
        }
        appendMagnitude(sb, d, null);
    }

    /// <summary>
    /// Always throws; the type parameter only lets a call stand in any expression position, as in
    /// expectObject, whose return is never reached.
    /// </summary>
    internal static T sceneFail<T>(string msg)
    {
        string msg2 = $"{"SILS_ESCENE"}: {msg}";
        throw new global::System.InvalidOperationException(msg2);
    }

    /// <summary>
    /// A null node fails as well, because the as cast then gives null.
    /// </summary>
    internal static System.Text.Json.Nodes.JsonObject expectObject(string label, System.Text.Json.Nodes.JsonNode n)
    {
        System.Text.Json.Nodes.JsonObject jsonObject = n as System.Text.Json.Nodes.JsonObject;
        if (jsonObject != null)
        {
            return jsonObject;
        }
        return sceneFail<System.Text.Json.Nodes.JsonObject>(label + " must be a JSON object");
    }

    /// <summary>
    /// Compares, as sets, the names entryKey takes from the properties with expected, so order and
    /// repeats in expected don't matter. On mismatch the message lists missing names (expected but
    /// absent) and extra names (present but not expected): expected a and b against properties a
    /// and c fails with missing b and extra c.
    /// </summary>
    internal static void expectKeys(string label, FSharpList<string> expected, System.Text.Json.Nodes.JsonObject o)
    {
        FSharpSet<string> fSharpSet = new FSharpSet<string>(SeqModule.Map<global::System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode>, string>(FuncConvert.FromFunc<global::System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode>, string>(entryKey), (global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode>>)o));
        FSharpSet<string> fSharpSet2 = new FSharpSet<string>(expected);
        if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(fSharpSet, fSharpSet2))
        {
            FSharpList<string> missing = SetModule.ToList(fSharpSet2 - fSharpSet);
            FSharpList<string> extra = SetModule.ToList(fSharpSet - fSharpSet2);
            FSharpFunc<string, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<string>, string>>> format =
                PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<string>, string>>>, Unit, string, string, Tuple<string, FSharpList<string>, FSharpList<string>>>("%s schema keys mismatch (missing=%A, extra=%A)"));
            sceneFail<Unit>(
                FSharpFunc<string, FSharpList<string>>.InvokeFast<FSharpList<string>, string>(format, label, missing, extra));
        }
    }

    /// <summary>
    /// The key must be present, but its value may be JSON null, which comes back as a C# null node;
    /// requireString and requireNull each decide what that null means.
    /// </summary>
    internal static System.Text.Json.Nodes.JsonNode requireKey(string label, System.Text.Json.Nodes.JsonObject o, string key)
    {
        System.Text.Json.Nodes.JsonNode resultNode = null;
        if (o.TryGetPropertyValue(key, out resultNode))
        {
        }
        else
        {
            sceneFail<Unit>(label + "." + key + " is required");
        }
        return resultNode;
    }


    internal static string requireString(string label, System.Text.Json.Nodes.JsonObject o, string key)
    {
        System.Text.Json.Nodes.JsonNode jsonNode = requireKey(label, o, key);
        // sceneFail throws, so GetValue below runs only on a non-null string node.
        if (jsonNode == null || jsonNode.GetValueKind() != global::System.Text.Json.JsonValueKind.String)
        {
            sceneFail<Unit>(label + "." + key + " must be a non-empty string");
        }
        else
        {
        }
        string value = jsonNode.GetValue<global::System.String>();
        // An empty string passes the kind check, so emptiness is tested apart.
        if (string.IsNullOrEmpty(value))
        {
            sceneFail<Unit>(label + "." + key + " must be a non-empty string");
        }
        else
        {
        }
        return value;
    }

    internal static void requireEquals(string label, System.Text.Json.Nodes.JsonObject o, string key, string expected)
    {
        string value = requireString(label, o, key);
        // string.Equals is ordinal, so any case or whitespace difference fails; the message shows
        // both the expected and the actual value.
        if (!string.Equals(value, expected))
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> format =
                PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s.%s must equal '%s' (got '%s')"));
            sceneFail<Unit>(
                FSharpFunc<string, string>.InvokeFast<string, string, string>(format, label, key, expected, value));
        }
        else
        {
        }
    }

    internal static void requireNull(string label, System.Text.Json.Nodes.JsonObject o, string key)
    {
        // An absent key already fails in requireKey; here any value other than null fails.
        System.Text.Json.Nodes.JsonNode jsonNode = requireKey(label, o, key);
        if (jsonNode != null && jsonNode.GetValueKind() != global::System.Text.Json.JsonValueKind.Null)
        {


            sceneFail<Unit>(label + "." + key + " must be null");
        }

    }

    internal static string requireHash(System.Text.RegularExpressions.Regex hashRe, string label, System.Text.Json.Nodes.JsonObject o, string key)
    {
        // IsMatch succeeds on any match in the string, so whether the whole value must fit depends
        // on the anchors in hashRe, which the caller supplies.
        string value = requireString(label, o, key);
        if (hashRe.IsMatch(value))
        {
        }
        else
        {
            sceneFail<Unit>(label + "." + key + " must match sha256:<64 hex>");
        }
        return value;
    }

    internal static string requireRelativePath(System.Text.RegularExpressions.Regex relPathRe, string label, System.Text.Json.Nodes.JsonObject o, string key)
    {
        // Same shape as requireHash, using the caller's relPathRe.
        string value = requireString(label, o, key);
        if (relPathRe.IsMatch(value))
        {
        }
        else
        {
            sceneFail<Unit>(label + "." + key + " must be a clean relative path");
        }
        return value;
    }

    /// <summary>
    /// Linear ordinal search for profSchema in xs1: an empty list gives false, and the first equal
    /// entry ends the loop with true. The loop moves xs1 to its tail instead of recursing.
    /// </summary>
    internal static bool containsSchema<T>(string profSchema, T e, FSharpList<string> xs1)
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
            FSharpList<string> fSharpList = xs1;
            FSharpList<string> tailOrNull = fSharpList.TailOrNull;
            string headOrDefault = fSharpList.HeadOrDefault;
            if (string.Equals(profSchema, headOrDefault))
            {
                return true;
            }
            xs1 = tailOrNull;
        }
    }

    /// <summary>
    /// Adds scene bindings to a program that has none yet. It refuses duplicate ji.cfe keys, then
    /// for each binding checks the plant found through jj, the asset module, five SHA-256 pins and
    /// each joint projection. Only after all bindings pass is the manifest rewritten, so a failure
    /// leaves no partial result. The program returned matches the input except for the manifest
    /// text, the hash that follows it and the scene bindings.
    /// </summary>
    internal static SilsProgram bindSceneChecked(SilsProgram program, FSharpList<SilsSceneBinding> bindings, Unit unitVar)
    {
        System.Nullable<System.Text.Json.Nodes.JsonNodeOptions> nullable = default(System.Nullable<System.Text.Json.Nodes.JsonNodeOptions>);
        System.Text.Json.JsonDocumentOptions jsonDocumentOptions = default(System.Text.Json.JsonDocumentOptions);
        string msg;
        // A non-empty SceneBindings means a scene is already bound; a second bind is refused, so
        // the whole scene must be bound in one call.
        if (program.SceneBindings.TailOrNull == null)
        {
        }
        else
        {
            msg = $"{"SILS_ESCENE"}: {"Bind the complete scene once"}";
            throw new global::System.InvalidOperationException(msg);
        }
        // A distinct count below the total means two bindings share the key ji.cfe takes.
        if (ListModule.Distinct<string>(ListModule.Map<SilsSceneBinding, string>(SilsIrCompiler.ji.cfe, bindings)).Length != bindings.Length)
        {
            msg = $"{"SILS_ESCENE"}: {"Duplicate scene instance"}";
            throw new global::System.InvalidOperationException(msg);
        }


        FSharpList<SilsSceneBinding> fSharpList = bindings;
        FSharpList<SilsSceneBinding> tailOrNull = fSharpList.TailOrNull;

        // fSharpList is the current node, and tailOrNull is non-null exactly while that node holds
        // an element.
        while (tailOrNull != null)
        {


            SilsSceneBinding headOrDefault = fSharpList.HeadOrDefault;
            // No matching plant means the instance names nothing in program.Plants.
            FSharpOption<PlantProgram> fSharpOption = ListModule.TryFind<PlantProgram>(new SilsIrCompiler.jj(headOrDefault), program.Plants);
            if (fSharpOption != null)
            {
            }
            else
            {
                msg = $"{"SILS_ESCENE"}: {"Unknown scene instance"}";
                throw new global::System.InvalidOperationException(msg);
            }
            PlantProgram value = fSharpOption.Value;
            // AssetTypeId must be 2 to 181 lowercase letters, digits or hyphens, not starting with
            // a hyphen, and the module path must follow from it exactly: conveyor-a needs
            // kit/models/conveyor-a.mjs.
            if (!global::System.Text.RegularExpressions.Regex.IsMatch(headOrDefault.AssetTypeId, "^[a-z0-9][a-z0-9-]{1,180}$") || !string.Equals(headOrDefault.ModulePath, "kit/models/" + headOrDefault.AssetTypeId + ".mjs"))
            {
                msg = $"{"SILS_ESCENE"}: {"Asset module must be an explicit type module"}";
                throw new global::System.InvalidOperationException(msg);
            }
            // Source, package, delivery, package content and SDK pins must each be sha256:
            // followed by 64 lowercase hex digits, so uppercase hex fails.
            FSharpList<string> fSharpList2 = FSharpList<string>.Cons(headOrDefault.SourceSha256, FSharpList<string>.Cons(headOrDefault.PackageSha256, FSharpList<string>.Cons(headOrDefault.DeliverySha256, FSharpList<string>.Cons(headOrDefault.PackageContentSha256, FSharpList<string>.Cons(headOrDefault.SdkSha256, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
            FSharpList<string> fSharpList3 = fSharpList2.TailOrNull;
            while (fSharpList3 != null)
            {
                msg = fSharpList2.HeadOrDefault;
                if (!global::System.Text.RegularExpressions.Regex.IsMatch(msg, "^sha256:[a-f0-9]{64}$"))
                {
                    msg = $"{"SILS_ESCENE"}: {"Exact source/package/delivery/SDK SHA-256 pin required"}";
                    throw new global::System.InvalidOperationException(msg);
                }
                fSharpList2 = fSharpList3;
                fSharpList3 = fSharpList2.TailOrNull;
            }

            // An empty projection list fails, as does a second projection with the same jk.cff
            // key.
            if (headOrDefault.Projection.TailOrNull == null || ListModule.Distinct<string>(ListModule.Map<SilsJointProjection, string>(SilsIrCompiler.jk.cff, headOrDefault.Projection)).Length != headOrDefault.Projection.Length)
            {
                msg = $"{"SILS_ESCENE"}: {"One writer per target joint required"}";
                throw new global::System.InvalidOperationException(msg);
            }

            FSharpList<SilsJointProjection> fSharpList5 = headOrDefault.Projection;
            FSharpList<SilsJointProjection> fSharpList6 = fSharpList5.TailOrNull;
            while (fSharpList6 != null)
            {
                SilsJointProjection projection = fSharpList5.HeadOrDefault;

                // The units of the plant's axes and couplings, and, when Features is present, of
                // the pneumatic and conveyor joints from jointDefinitions, are gathered into one
                // map. MapModule.OfList keeps the last pair for a repeated id, so a feature joint
                // overrides a coupling, and a coupling an axis, of the same id.
                ListCollector<Tuple<string, PlantUnit>> listCollector = default(ListCollector<Tuple<string, PlantUnit>>);
                FSharpList<PlantAxis> axes = value.Axes;
                FSharpList<PlantAxis> axesTail = axes.TailOrNull;
                while (axesTail != null)
                {
                    PlantAxis axis = axes.HeadOrDefault;
                    listCollector.Add(new Tuple<string, PlantUnit>(axis.Id, axis.Unit));
                    axes = axesTail;
                    axesTail = axes.TailOrNull;
                }
                FSharpList<Tuple<string, PlantUnit>> axisUnits = listCollector.Close();

                listCollector = default(ListCollector<Tuple<string, PlantUnit>>);
                FSharpList<PlantCoupling> couplings = value.Couplings;
                FSharpList<PlantCoupling> couplingsTail = couplings.TailOrNull;
                while (couplingsTail != null)
                {
                    PlantCoupling coupling = couplings.HeadOrDefault;
                    listCollector.Add(new Tuple<string, PlantUnit>(coupling.Id, coupling.Unit));
                    couplings = couplingsTail;
                    couplingsTail = couplings.TailOrNull;
                }
                FSharpList<Tuple<string, PlantUnit>> couplingUnits = listCollector.Close();

                FSharpOption<PlantFeatures> features = value.Features;
                FSharpOption<FSharpList<Tuple<string, PlantUnit>>> featureUnits;
                if (features != null)
                {
                    featureUnits = FSharpOption<FSharpList<Tuple<string, PlantUnit>>>.Some(
                        ListModule.Map<PlantFeatureJoint, Tuple<string, PlantUnit>>(
                            SilsIrCompiler.jl.cfg,
                            PlantTransportCompiler.jointDefinitions(features.Value.Pneumatics, features.Value.Conveyors)));
                }
                else
                {
                    featureUnits = null;
                }
                FSharpList<Tuple<string, PlantUnit>> ed;
                if (featureUnits != null)
                {
                    ed = featureUnits.Value;
                }
                else
                {
                    ed = FSharpList<Tuple<string, PlantUnit>>.Empty;
                }
                FSharpMap<string, PlantUnit> units = MapModule.OfList(Operators.op_Append(axisUnits,
                    Operators.op_Append(couplingUnits,
                        ed)));
                // A projection passes only if its JointId is in the map, its unit equals the
                // plant's unit for that joint, AssetJointId holds non-whitespace text, and Gain
                // and Offset are finite; each failure gives the same error.
                bool valid = false;
                if (units.ContainsKey(projection.JointId))
                {
                    PlantUnit unit = units[projection.JointId];
                    PlantUnit expectedUnit = projection.Unit;
                    valid = unit.Equals(expectedUnit, LanguagePrimitives.GenericEqualityComparer) && !string.IsNullOrWhiteSpace(projection.AssetJointId) && double.IsFinite(projection.Gain) && double.IsFinite(projection.Offset);
                }
                if (!valid)
                {
                    msg = $"{"SILS_ESCENE"}: {"Invalid explicit joint projection"}";
                    throw new global::System.InvalidOperationException(msg);
                }
                fSharpList5 = fSharpList6;
                fSharpList6 = fSharpList5.TailOrNull;
            }
            fSharpList = tailOrNull;
            tailOrNull = fSharpList.TailOrNull;
        }


        // The manifest is parsed with default options, and setting sceneBindings replaces any
        // value already under that name. Bindings are sorted by the key jo.cfj takes before they
        // are written, while SceneBindings on the result keeps the caller's order.
        System.Text.Json.Nodes.JsonObject jsonObject = System.Text.Json.Nodes.JsonNode.Parse(program.ManifestCanonicalJson, nullable, jsonDocumentOptions).AsObject();
        jsonObject["sceneBindings"] = array<System.Text.Json.Nodes.JsonObject>(ListModule.Map<SilsSceneBinding, System.Text.Json.Nodes.JsonObject>(SilsIrCompiler.jn.cfi, ListModule.SortBy<SilsSceneBinding, string>(SilsIrCompiler.jo.cfj, bindings)));
        // msg now holds the new manifest text; its hash is sha256: plus the lowercase hex SHA-256
        // of its UTF-8 bytes, the same pin format checked above.
        msg = jsonObject.ToJsonString((System.Text.Json.JsonSerializerOptions)null);
        return new SilsProgram(program.Schema, program.CompilerVersion, program.Source, program.SourceHash, program.EntryWorkId, program.ActiveScope, program.Ir, program.WorkPlans, program.Calls, program.Observes, program.Guards, program.InputPorts, program.OutputPorts, program.Plants, program.BindingPlanSha256, program.ControlIrSha256, msg, "sha256:" + global::System.Convert.ToHexString(global::System.Security.Cryptography.SHA256.HashData(global::System.Text.Encoding.UTF8.GetBytes(msg))).ToLowerInvariant(), program.ExecutionOptions, bindings, program.ProductBindings, program.CallLifecycle, program.Production, program.AssemblyProduction);
    }

    /// <summary>
    /// Recompiles program from its source and stored inputs, binds its own SceneBindings again
    /// through bindScene, and requires structural equality with the supplied program. Any changed
    /// field, manifest text and hash included, makes the two differ and throws SILS_ESEAL; errors
    /// from compiling or binding propagate unchanged.
    /// </summary>
    public static void validateCompiled(SilsProgram program)
    {
        SilsProgram expected = bindScene(compileBound(program.Source, program.Plants, program.EntryWorkId, program.ExecutionOptions, program.ProductBindings, program.CallLifecycle, program.Production, program.AssemblyProduction), program.SceneBindings);
        if (!expected.Equals(program, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
        {
            var message = "SILS_ESEAL: Recompiled Control/Plant binding differs from supplied program";
            throw new System.InvalidOperationException(message);
        }
    }
    /// <summary>Keeps the non-empty parts of an Observe block.</summary>
    [Serializable]
    internal sealed class hd : FSharpFunc<string, bool>
    {
        /// <summary>
        /// The class holds no state, so this one shared instance is what bindPredicateObserve
        /// passes to ArrayModule.Filter.
        /// </summary>
        internal static readonly hd cdv = new hd();

        internal hd()
        {
        }

        public override bool Invoke(string part)
        {
            return part.Length > 0;
        }
    }

    /// <summary>A Work block policy (action, sensing or duration) written inside an Observe.</summary>
    [Serializable]
    internal sealed class he : FSharpFunc<string, bool>
    {
        internal static readonly he cdw = new he();

        internal he()
        {
        }

        public override bool Invoke(string part)
        {
            // A prefix test, so any part starting with one of these words matches, whatever
            // follows.
            return part.StartsWith("action") || part.StartsWith("sensing") || part.StartsWith("duration");
        }
    }

    /// <summary>An IO line of an Observe block.</summary>
    [Serializable]
    internal sealed class hf : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Shared instance that bindPredicateObserve uses to pick out the IO parts.
        /// </summary>
        internal static readonly hf cdx = new hf();

        internal hf()
        {
        }

        public override bool Invoke(string part)
        {
            // Output parts are kept here and refused later by the direction check on parseIo's
            // result.
            return part.StartsWith("input") || part.StartsWith("output");
        }
    }
}
