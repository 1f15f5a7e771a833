/*
 * Renders a model tree as DS2 text and checks typed property values. renderProjectToDs2 first
 * walks product types and systems down to calls, indexing each node by its ElementUid and
 * recording the system and flow that enclose each member. It then writes the header and project
 * line, the active list if any, and each declared product or system, passing system bodies and the
 * lookup tables to WriteSystem. ResolveNode reads a uid table of that shape and raises C008 when a
 * lookup fails. ValidateTypedValue raises C006 or C024 when a typed value's type pair or text is
 * rejected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class Ds2AasSubmodel1
{
    /// <summary>
    /// Builds the whole document as text in a fixed order: the version header, the project block,
    /// the optional active list, then the declared products and systems. Any reference-rvelteria
    /// or typed-value errors surface as InvalidOperationException with a coded message.
    /// </summary>
    public static string renderProjectToDs2(ModelNode model)
    {
        // Maps every indexed ElementUid to its node, ordinally and case-sensitively. The indexer
        // assignments below mean a repeated uid silently replaces the earlier node, so the last
        // one visited wins.
        Dictionary<string, ModelNode> registry = new Dictionary<string, ModelNode>(StringComparer.Ordinal);
        // Maps the uid of each variable, observation, api, flow, work and call to the system node
        // that contains it.
        Dictionary<string, ModelNode> systemRegistry = new Dictionary<string, ModelNode>(StringComparer.Ordinal);
        // Maps each work and each call uid to the flow node that encloses it, not to the work.
        Dictionary<string, ModelNode> workRegistry = new Dictionary<string, ModelNode>(StringComparer.Ordinal);
        // The project itself is indexed too, so references to the project uid resolve.
        registry[getStringField("ElementUid", model)] = model;
        FSharpList<ModelNode> nodeListField = getNodeListField("ProductTypes", model);
        FSharpList<ModelNode> tailOrNull = nodeListField.TailOrNull;
        // Each of these loops walks an F# list by hand: a cell whose TailOrNull is null is the
        // empty list, so an empty list skips the body and HeadOrDefault is read only from
        // non-empty cells.
        while (tailOrNull != null)
        {
            ModelNode headOrDefault = nodeListField.HeadOrDefault;
            registry[getStringField("ElementUid", headOrDefault)] = headOrDefault;
            FSharpList<ModelNode> nodeListField2 = getNodeListField("Fields", headOrDefault);
            FSharpList<ModelNode> tailOrNull2 = nodeListField2.TailOrNull;
            while (tailOrNull2 != null)
            {
                ModelNode headOrDefault2 = nodeListField2.HeadOrDefault;
                // Product fields share the flat registry with everything else; they get no owner
                // entry because they sit outside any system.
                registry[getStringField("ElementUid", headOrDefault2)] = headOrDefault2;
                nodeListField2 = tailOrNull2;
                tailOrNull2 = nodeListField2.TailOrNull;
            }
            nodeListField = tailOrNull;
            tailOrNull = nodeListField.TailOrNull;
        }
        // The same list variables are reused for the systems pass; the product pass has finished
        // with them.
        nodeListField = getNodeListField("Systems", model);
        tailOrNull = nodeListField.TailOrNull;
        FSharpList<ModelNode> nodeListField3;
        while (tailOrNull != null)
        {
            ModelNode headOrDefault3 = nodeListField.HeadOrDefault;
            registry[getStringField("ElementUid", headOrDefault3)] = headOrDefault3;
            nodeListField3 = getNodeListField("Variables", headOrDefault3);
            FSharpList<ModelNode> tailOrNull3 = nodeListField3.TailOrNull;
            while (tailOrNull3 != null)
            {
                ModelNode headOrDefault4 = nodeListField3.HeadOrDefault;
                string stringField = getStringField("ElementUid", headOrDefault4);
                registry[stringField] = headOrDefault4;
                systemRegistry[stringField] = headOrDefault3;
                nodeListField3 = tailOrNull3;
                tailOrNull3 = nodeListField3.TailOrNull;
            }
            nodeListField3 = getNodeListField("Observations", headOrDefault3);
            tailOrNull3 = nodeListField3.TailOrNull;
            while (tailOrNull3 != null)
            {
                ModelNode headOrDefault5 = nodeListField3.HeadOrDefault;
                string stringField = getStringField("ElementUid", headOrDefault5);
                registry[stringField] = headOrDefault5;
                systemRegistry[stringField] = headOrDefault3;
                nodeListField3 = tailOrNull3;
                tailOrNull3 = nodeListField3.TailOrNull;
            }
            nodeListField3 = getNodeListField("Apis", headOrDefault3);
            tailOrNull3 = nodeListField3.TailOrNull;
            while (tailOrNull3 != null)
            {
                ModelNode headOrDefault6 = nodeListField3.HeadOrDefault;
                string stringField = getStringField("ElementUid", headOrDefault6);
                registry[stringField] = headOrDefault6;
                systemRegistry[stringField] = headOrDefault3;
                nodeListField3 = tailOrNull3;
                tailOrNull3 = nodeListField3.TailOrNull;
            }
            nodeListField3 = getNodeListField("Flows", headOrDefault3);
            tailOrNull3 = nodeListField3.TailOrNull;
            while (tailOrNull3 != null)
            {
                ModelNode headOrDefault7 = nodeListField3.HeadOrDefault;
                string stringField = getStringField("ElementUid", headOrDefault7);
                registry[stringField] = headOrDefault7;
                systemRegistry[stringField] = headOrDefault3;
                // Works and calls are indexed in the same pass as their flow, so every work and
                // call also gets system and flow entries.
                FSharpList<ModelNode> nodeListField4 = getNodeListField("Works", headOrDefault7);
                FSharpList<ModelNode> tailOrNull4 = nodeListField4.TailOrNull;
                while (tailOrNull4 != null)
                {
                    ModelNode headOrDefault8 = nodeListField4.HeadOrDefault;
                    string stringField2 = getStringField("ElementUid", headOrDefault8);
                    registry[stringField2] = headOrDefault8;
                    systemRegistry[stringField2] = headOrDefault3;
                    workRegistry[stringField2] = headOrDefault7;
                    FSharpList<ModelNode> nodeListField5 = getNodeListField("Calls", headOrDefault8);
                    FSharpList<ModelNode> tailOrNull5 = nodeListField5.TailOrNull;
                    while (tailOrNull5 != null)
                    {
                        ModelNode headOrDefault9 = nodeListField5.HeadOrDefault;
                        string stringField3 = getStringField("ElementUid", headOrDefault9);
                        registry[stringField3] = headOrDefault9;
                        systemRegistry[stringField3] = headOrDefault3;
                        workRegistry[stringField3] = headOrDefault7;
                        nodeListField5 = tailOrNull5;
                        tailOrNull5 = nodeListField5.TailOrNull;
                    }
                    nodeListField4 = tailOrNull4;
                    tailOrNull4 = nodeListField4.TailOrNull;
                }
                nodeListField3 = tailOrNull3;
                tailOrNull3 = nodeListField3.TailOrNull;
            }
            nodeListField = tailOrNull;
            tailOrNull = nodeListField.TailOrNull;
        }
        // Handed to every WriteSystem call; product field values below go through FormatTypedValue
        // instead.
        FSharpFunc<TypedPropVal, string> valueLiteral = TypedPropValRenderer.Instance;
        List<string> lines = new List<string>();
        // The fixed header comes first, followed by a blank line, before the project block opens.
        lines.Add("ds2 v2;");
        lines.Add("");
        lines.Add(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("project %s {")).Invoke(formatIdent(getStringField("OriginalName", model))));
        // Active system names are formatted as identifiers; an empty list, seen by its null tail,
        // writes no active line at all.
        FSharpList<string> fSharpList = ListModule.Map<string, string>(IdentFormatter.Instance, activeSystemNames(model));
        if (fSharpList.TailOrNull != null)
        {
            lines.Add(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("  active %s;")).Invoke(string.Join(", ", fSharpList)));
        }
        // Records the array base names already written. Only the first system with a given
        // ArrayBaseName is rendered; later systems sharing that base name produce no output.
        HashSet<string> hashSet = new HashSet<string>(StringComparer.Ordinal);
        nodeListField = CollectDeclaredNodes(model);
        tailOrNull = nodeListField.TailOrNull;
        while (tailOrNull != null)
        {
            // Nodes of any kind other than Product or System are passed over without output.
            ModelNode headOrDefault10 = nodeListField.HeadOrDefault;
            string mKind = headOrDefault10.nodeKind;
            if (string.Equals(mKind, "Product"))
            {
                // A product without fields is written bare, "product X;": DS2 rejects an empty block.
                bool noFields = getNodeListField("Fields", headOrDefault10).IsEmpty;
                lines.Add(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("  product %s")).Invoke(formatIdent(getStringField("OriginalName", headOrDefault10))) + (noFields ? ";" : " {"));
                nodeListField3 = getNodeListField("Fields", headOrDefault10);
                FSharpList<ModelNode> tailOrNull6 = nodeListField3.TailOrNull;
                while (tailOrNull6 != null)
                {
                    ModelNode headOrDefault11 = nodeListField3.HeadOrDefault;
                    // A field line is built from four parts: an optional "exclude " prefix, an
                    // optional declared type with a trailing space, the name, and an optional
                    // initial value. For example Exclude true, type int32, name speed and typed
                    // value 5 give "    exclude int32 speed = 5;", assuming formatIdent and
                    // FormatTypedValue leave those texts unchanged.
                    string text = (getBoolField("Exclude", headOrDefault11) ? "exclude " : "");
                    FSharpOption<string> declaredType = tryGetStringField("DeclaredType", headOrDefault11);
                    string text2 = ((declaredType != null) ? (declaredType.Value + " ") : "");
                    // Only an InitialValue stored as a typed property is written; a missing value
                    // or any other value kind leaves the field without " = ...".
                    FSharpOption<ModelValue> fSharpOption = tryGetField("InitialValue", headOrDefault11);
                    string text3;
                    if (fSharpOption != null && fSharpOption.Value is ModelValue.MTypedProp typedProp)
                    {
                        TypedPropVal item = typedProp.item;
                        text3 = " = " + FormatTypedValue(item);
                    }
                    else
                    {
                        text3 = "";
                    }
                    string text4 = text3;
                    List<string> list = lines;
                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> format = PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string,
                        Tuple<string, string, string, string>>("    %s%s%s%s;"));
                    // The curried four-argument formatter is fed the prefix, type, formatted name
                    // and value suffix in that order, matching the four %s slots.
                    string item2 = FSharpFunc<string, string>.InvokeFast(
                        new CurriedTenthStage(format), text, text2, formatIdent(getStringField("OriginalName", headOrDefault11)),
                        text4);
                    list.Add(item2);
                    nodeListField3 = tailOrNull6;
                    tailOrNull6 = nodeListField3.TailOrNull;
                }
                if (!noFields) lines.Add("  }");
            }
            else if (string.Equals(mKind, "System"))
            {
                // Systems with an ArrayBaseName are written once per base name, with an array type
                // text; others are written individually with no array base.
                FSharpOption<string> fSharpOption3 = tryGetStringField("ArrayBaseName", headOrDefault10);
                if (fSharpOption3 != null)
                {
                    FSharpOption<string> fSharpOption4 = fSharpOption3;
                    string value = fSharpOption4.Value;
                    if (hashSet.Add(value))
                    {
                        FSharpFunc<string, FSharpFunc<string, string>> format2 = PrintfModule.PrintFormatToStringThen(
                            new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string,
                            string>>("%s[%s]"));
                        // Joins the formatted base name and the raw ArrayDimensions text as
                        // base[dims]; for example base Pump and dimensions 4 give "Pump[4]",
                        // assuming formatIdent leaves Pump unchanged.
                        string arrayBase = FSharpFunc<string, string>.InvokeFast(new ArrayTypeFormatter(format2), formatIdent(value), getStringField("ArrayDimensions", headOrDefault10));
                        WriteSystem(registry, systemRegistry, workRegistry, valueLiteral, lines, headOrDefault10, 1, FSharpOption<string>.Some(arrayBase));
                    }
                }
                else
                {
                    WriteSystem(registry, systemRegistry, workRegistry, valueLiteral, lines, headOrDefault10, 1, null);
                }
            }
            nodeListField = tailOrNull;
            tailOrNull = nodeListField.TailOrNull;
        }
        // Closes the project block opened by the third line.
        lines.Add("}");
        // Lines are joined with a bare "\n" and one more is appended, so the text always ends with
        // a newline and never uses "\r\n".
        return string.Join("\n", lines) + "\n";
    }

    /// <summary>
    /// Looks up a uid and optionally checks the node's kind. An unknown uid throws C008, and an
    /// empty or omitted expectedKinds set accepts a node of any kind.
    /// </summary>
    internal static ModelNode ResolveNode(Dictionary<string, ModelNode> registry, string uid, FSharpSet<string> expectedKinds = null)
    {
        if (!registry.TryGetValue(uid, out var value))
        {
            string message = "MELRONOR-C008 Unresolved reference UID: " + uid;
            throw new InvalidOperationException(message);
        }
        // The kind check uses ordinal set membership on nodeKind, so a kind differing only in case
        // is rejected.
        if (expectedKinds != null && !expectedKinds.IsEmpty && !expectedKinds.Contains(value.nodeKind))
        {
            FSharpFunc<FSharpSet<string>, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<FSharpSet<string>, FSharpFunc<string, string>>, Unit, string, string, Tuple<FSharpSet<string>,
                string>>("MELRONOR-C008 Reference expected %A, got %s"));
            // %A prints the whole expected set with F#'s structured formatting, so the message
            // lists every accepted kind next to the actual one.
            string message2 = FSharpFunc<FSharpSet<string>, string>.InvokeFast(new FieldSetToStringFunction(format), expectedKinds, value.nodeKind);
            throw new InvalidOperationException(message2);
        }
        return value;
    }

    /// <summary>
    /// Checks a typed value in three steps, throwing at the first failure: the Ds2TypeName and
    /// ValueTypeName pair must match an entry in xsdTypes (C006), the type must equal the expected
    /// type when one is given (C006), and the value text must suit bool, int32 or float32 (C024).
    /// Other type names get no check on their text. A None expected type skips the second step.
    /// </summary>
    internal static void ValidateTypedValue(TypedPropVal p, FSharpOption<string> expectedDs2TypeOpt)
    {
        // ContainsKey is tested first, so MapModule.Find runs only for a key that exists and
        // cannot throw here.
        if (!MapModule.ContainsKey(p.Ds2TypeName, xsdTypes) || !string.Equals(p.ValueTypeName, MapModule.Find(p.Ds2TypeName, xsdTypes)))
        {
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("MELRONOR-C006 Invalid typed property %s / %s"));
            string arg = FSharpFunc<string, string>.InvokeFast(new CurriedTwelfthStage(format), p.Ds2TypeName, p.ValueTypeName);
            throw new InvalidOperationException(arg);
        }
        if (expectedDs2TypeOpt != null)
        {
            FSharpOption<string> fSharpOption = expectedDs2TypeOpt;
            if (!string.Equals(fSharpOption.Value, p.Ds2TypeName))
            {
                string value = fSharpOption.Value;
                FSharpFunc<string, FSharpFunc<string, string>> format2 = PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string,
                    Tuple<string, string>>("MELRONOR-C006 Expected ds2Type %s, got %s"));
                string arg = FSharpFunc<string, string>.InvokeFast(new CurriedThirteenthStage(format2), value, p.Ds2TypeName);
                throw new InvalidOperationException(arg);
            }
        }
        string fmg = p.Ds2TypeName;
        // bool accepts exactly "true" or "false", case-sensitive, so "True" or "1" fail with C024.
        if (!string.Equals(fmg, "bool"))
        {
            if (string.Equals(fmg, "int32"))
            {
                // Both tests must pass: the pattern rules out a leading "+", decimals and
                // exponents, and TryParse rules out values beyond the int32 range. For example
                // "2147483648" matches the pattern but fails the parse and is rejected.
                if (!(Regex.IsMatch(p.ValueText, "^-?[0-9]+$") && int.TryParse(p.ValueText, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)))
                {
                    string arg2 = "MELRONOR-C024 Invalid int32 value: " + p.ValueText;
                    throw new InvalidOperationException(arg2);
                }
            }
            else if (string.Equals(fmg, "float32"))
            {
                // float32 text needs digits before any decimal point and at least one digit after
                // it, so "1.5" and "-3" pass while ".5", "5." and "1e3" fail. No range check is
                // made.
                if (!Regex.IsMatch(p.ValueText, "^-?[0-9]+(?:\\.[0-9]+)?$"))
                {
                    string arg3 = "MELRONOR-C024 Invalid float32 value: " + p.ValueText;
                    throw new InvalidOperationException(arg3);
                }
            }
        }
        else if (!string.Equals(p.ValueText, "true") && !string.Equals(p.ValueText, "false"))
        {
            string arg4 = "MELRONOR-C024 Invalid bool value: " + p.ValueText;
            throw new InvalidOperationException(arg4);
        }
    }
}
