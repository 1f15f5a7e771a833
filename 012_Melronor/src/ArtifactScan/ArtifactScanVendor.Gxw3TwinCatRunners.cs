/*
 * Turns vendor PLC exports into scan runners. Split PLCopen ST is stitched into one PROGRAM text.
 * GXW3 IEC 61131-10 XML is read into a prepared bundle of global initial values, function-block
 * definitions, program temporaries and statements. TwinCAT native XML files are concatenated into
 * one ST text, which is parsed together with enum member values taken from DUT declarations. XML
 * lookups go through three helpers that filter attributes, child elements or descendants by name.
 * The XGI part parses box parameter text into XgiBoxCall values and supplies the ordering,
 * equality and hashing helpers for XgiElem and XgiBoxCall.
 */
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
    /// <summary>
    /// Accepts a declared type when it is a supported scalar, a known enum type name or a
    /// function-block type. It also accepts any name starting with "E_" (any case), but only when
    /// at least one extra enum exists. Otherwise it throws. Example: "E_Mode" with an empty
    /// extraEnums map and no match in the sets throws.
    /// </summary>
    internal static void ThrowIfUnsupportedDeclType(FSharpMap<string, int> extraEnums, HashSet<string> enumTypeNames, FSharpSet<string> fbTypes, string dt, string nm)
    {
        // && binds tighter than ||, so the "E_" prefix rule applies only when extraEnums is
        // non-empty.
        if (!(isSupportedScalarDeclType(dt) || enumTypeNames.Contains(dt) || SetModule.Contains(dt, fbTypes)
             || extraEnums.Count > 0 && dt.StartsWith("E_", StringComparison.OrdinalIgnoreCase)))
        {
            // The F# format yields a curried formatter; InvokeFast then applies the type and the
            // variable name together, in that order, to fill the two %s slots.
            var a = PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("VENDOR_ST_PARSE_ERROR: Unsupported type '%s' for '%s'"));
            var b = FSharpFunc<string, string>.InvokeFast(a, dt, nm);
            throw new InvalidOperationException(b);
        }
    }

    // ============================================================
    // ReassembledPlcOpen ST (split programs stitched back together)
    // ============================================================
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static IArtifactScanRunner createReassembledPlcOpenSt(string programName, string declarationsSt, string bodySt)
    {
        // A null, empty or whitespace-only name falls back to the fixed default; any other name is
        // trimmed. The declaration and body texts are used exactly as given.
        string progTrim = string.IsNullOrWhiteSpace(programName) ? "MELRONOR_SPLIT_MAIN" : programName.Trim();
        // Example: name " Main ", declarations "VAR x:INT; END_VAR", body "x:=1;" gives "PROGRAM
        // Main\nVAR x:INT; END_VAR\n\nx:=1;\nEND_PROGRAM\n", with a blank line between
        // declarations and body.
        var a = PrintfModule.PrintFormatToStringThen(
            new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("PROGRAM %s\n%s\n\n%s\nEND_PROGRAM\n"));
        var st = FSharpFunc<string, string>.InvokeFast(a, progTrim, declarationsSt, bodySt);
        return new ArtifactScanSt.StScanRunner(st);
    }

    /// <summary>
    /// Value of the first attribute with this local name, in any XML namespace; None when absent.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpOption<string> xAttr(XElement el, string name)
    {
        // Takes the first matching attribute in document order. F# represents None as null, which
        // is why the null check below stands for "absent".
        FSharpOption<XAttribute> found = SeqModule.TryFind((FSharpFunc<XAttribute, bool>)(new ArtifactScanVendor.AttributeNameFilter(name)), el.Attributes());
        return found == null ? null : FSharpOption<string>.Some(found.Value.Value);
    }

    /// <summary>
    /// Looks only at direct child elements, keeping document order, and materialises them into an
    /// F# list.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpList<XElement> xChildren(XElement el, string localName)
    {
        return SeqModule.ToList(SeqModule.Filter((FSharpFunc<XElement, bool>)(new ArtifactScanVendor.LocalNameElementFilter(localName)), el.Elements()));
    }

    /// <summary>
    /// Searches descendants at any depth in document order. Because it takes an XContainer, it
    /// works on a whole XDocument as well as on an element.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpList<XElement> xDesc(XContainer el, string localName)
    {
        return SeqModule.ToList(SeqModule.Filter((FSharpFunc<XElement, bool>)(new ArtifactScanVendor.DescendantNameFilter(localName)), el.Descendants()));
    }

    /// <summary>
    /// Returns (name, declared type, optional initial value). A missing name becomes "", and a
    /// missing TypeName defaults to DINT. Both the TypeName and SimpleValue lookups take the first
    /// match among all descendants, so nested nodes count too.
    /// </summary>
    internal static Tuple<string, string, FSharpOption<string>> ReadVariableDecl(XElement vEl)
    {
        var nameAttr = xAttr(vEl, "name");
        string name = (nameAttr != null ? nameAttr.Value : "");
        var typeNameNode = ListModule.TryHead(xDesc(vEl, "TypeName"));
        FSharpOption<string> fopt;
        if (typeNameNode != null)
        {
            XElement tn = typeNameNode.Value;
            fopt = FSharpOption<string>.Some(tn.Value.Trim());
        }
        else
            fopt = null;
        // Only the first TypeName's trimmed text is used; with no TypeName anywhere under the
        // variable, the type is DINT.
        string decl = (fopt != null ? fopt.Value : "DINT");
        var simpleValueNode = ListModule.TryHead(xDesc(vEl, "SimpleValue"));
        FSharpOption<string> initOpt;
        if (simpleValueNode != null)
        {
            XElement sv = simpleValueNode.Value;
            // If a SimpleValue exists but has no value attribute, the initial value is still None.
            initOpt = xAttr(sv, "value");
        }
        else
            initOpt = null;
        return new Tuple<string, string, FSharpOption<string>>(name, decl, initOpt);
    }

    // -------------------------
    // GXW3 IEC 61131-10 XML
    // -------------------------
    public static IArtifactScanRunner createGxw3Iec10Xml(string gxw3Xml)
    {
        // Malformed XML makes Parse throw before any runner is built.
        XDocument doc = XDocument.Parse(gxw3Xml);
        // Each GlobalVars element is expanded into a list of elements, and each of those is mapped
        // to a (string, string, ScalarValue) triple. Order follows the document.
        var globalInits = ListModule.Map((FSharpFunc<XElement, Tuple<string, string, ScalarValue>>)ArtifactScanVendor.GlobalVarMapper.Instance,
            ListModule.Collect((FSharpFunc<XElement, FSharpList<XElement>>)ArtifactScanVendor.GlobalVarSelector.Instance, xDesc(doc, "GlobalVars")));
        // Function-block definitions are keyed by name. Map.ofList keeps the last entry when two
        // blocks share a key.
        var userFbDefs = MapModule.OfList(ListModule.Map((FSharpFunc<XElement, Tuple<string, VUserFbDef>>)ArtifactScanVendor.FunctionBlockMapper.Instance, xDesc(doc, "FunctionBlock")));
        // Programs are parsed with the function-block map available, giving each name a pair of
        // (name/type pairs, statements). A later duplicate name replaces an earlier one.
        var progs = MapModule.OfList(ListModule.Map((FSharpFunc<XElement, Tuple<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>>>)(new ArtifactScanVendor.ProgramDefParser(userFbDefs)), xDesc(doc, "Program")));
        // ProgramInstance elements that map to None are dropped; the rest keep document order, and
        // repeats stay in the list.
        var instances = ListModule.Choose((FSharpFunc<XElement, FSharpOption<string>>)ArtifactScanVendor.ProgramInstanceSelector.Instance, xDesc(doc, "ProgramInstance"));
        // TailOrNull is null only for an empty F# list. With no instances, every parsed program is
        // used in the map's key order. Otherwise the instance list decides which programs run, and
        // in what order.
        FSharpList<string> progNames = instances.TailOrNull == null ? ListModule.Map((FSharpFunc<Tuple<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>>, string>)ArtifactScanVendor.ProgramNameSelector.Instance, MapModule.ToList(progs)) : instances;
        // The first selected program names the bundle; with no programs and no instances, the
        // fixed default name is used.
        string main = ListModule.TryHead(progNames) is var firstName && firstName != null ? firstName.Value : "DS2_GXW3_MAIN";
        // Temporaries and statements are concatenated across programs in the order of progNames,
        // so a program listed twice contributes twice.
        FSharpList<Tuple<string, string>> temps = ListModule.Collect((FSharpFunc<string, FSharpList<Tuple<string, string>>>)(new ArtifactScanVendor.ProgramInputsLookup(progs)), progNames);
        FSharpList<StructuredTextStatement> body = ListModule.Collect((FSharpFunc<string, FSharpList<StructuredTextStatement>>)(new ArtifactScanVendor.ProgramStatementsLookup(progs)), progNames);
        // The last two sets are passed empty for GXW3 input.
        ParsedVendorStBundle prepared = new ArtifactScanVendor.ParsedVendorStBundle(main, globalInits, userFbDefs, temps, body, SetModule.Empty<string>(), SetModule.Empty<string>());
        return new VendorStRunner("GXW3_IEC61131_10_SCAN", prepared);
    }

    // -------------------------
    // TwinCAT native .xml (DUT / GVL / POU)
    // -------------------------
    public static IArtifactScanRunner createTwincatNative(FSharpList<Tuple<string, string>> nativeXmlFiles)
    {
        // Enum member values accumulate across every file. Map.Add replaces an existing key, so a
        // member name seen again later takes the later value.
        var enumMembers = MapModule.Empty<string, int>();
        StringBuilder unified = new StringBuilder();

        // Walks the F# list until the empty list, where TailOrNull is null. Only each file's XML
        // text (Item2) is read; Item1 is not used.
        for (FSharpList<Tuple<string, string>> files = nativeXmlFiles; files.TailOrNull != null; files = files.TailOrNull)
        {
            var file = files.HeadOrDefault;
            string raw = file.Item2;
            XDocument doc = XDocument.Parse(raw);
            // DUT declaration elements are reduced to strings. Their text is not added to the
            // unified ST; it only supplies enum values.
            var duts = ListModule.Map((FSharpFunc<XElement, string>)ArtifactScanVendor.DutNameMapper.Instance, ListModule.Collect((FSharpFunc<XElement, FSharpList<XElement>>)ArtifactScanVendor.DeclarationChildrenSelector.Instance, xDesc(doc, "DUT")));
            var enmData = duts;
            for (; enmData.TailOrNull != null; enmData = enmData.TailOrNull)
            {
                string enumDef = enmData.HeadOrDefault;
                string cleanDef = stripBlockAndLineComments(enumDef);
                // Comments are stripped first, so parentheses inside comments do not match. The
                // lazy pattern captures only the first parenthesised group of each DUT, across
                // line breaks.
                var match = Regex.Match(cleanDef, @"\(([\s\S]*?)\)");

                if (match.Success)
                {
                    // Example: "(Idle := 0, Run := 5, Stop)" records Idle=0 and Run=5. Stop has no
                    // ":=" and is skipped, so no implicit numbering is applied.
                    string[] vals = match.Groups[1].Value.Split(',');

                    for (var i = 0; i < vals.Length; i++)
                    {
                        string v = vals[i];
                        // An entry with more than one ":=" splits into more than two parts and is
                        // skipped.
                        string[] kv = v.Split(new[] { ":=" }, StringSplitOptions.None);
                        if (kv.Length == 2)
                        {
                            // Parses plain decimal integers in the invariant culture, allowing a
                            // sign and surrounding whitespace. A value such as "16#10" fails to
                            // parse and is skipped.
                            if (int.TryParse(kv[1].Trim(), System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out int res))
                            {
                                string name = kv[0].Trim(); int val = res;
                                enumMembers = enumMembers.Add(name, val);
                            }
                        }
                    }
                }
            }

            // Each GVL's direct Declaration children are appended verbatim, each followed by a
            // blank line.
            var gvls = xDesc(doc, "GVL");
            for (FSharpList<XElement> gvlNodes = gvls; gvlNodes.TailOrNull != null; gvlNodes = gvlNodes.TailOrNull)
            {
                var gvl = gvlNodes.HeadOrDefault;
                var gdecls = xChildren(gvl, "Declaration");
                for (FSharpList<XElement> declNodes = gdecls; declNodes.TailOrNull != null; declNodes = declNodes.TailOrNull)
                {
                    XElement gd = declNodes.HeadOrDefault;
                    unified.AppendLine(gd.Value);
                    unified.AppendLine();
                }
            }

            // For each POU, the text of its first direct Declaration child and its first ST
            // descendant is used; either one defaults to "" when absent.
            var pous = xDesc(doc, "POU");
            for (FSharpList<XElement> pouNodes = pous; pouNodes.TailOrNull != null; pouNodes = pouNodes.TailOrNull)
            {
                var pou = pouNodes.HeadOrDefault;
                var declNode = ListModule.TryHead(xChildren(pou, "Declaration")) is var declHead && declHead != null ? FSharpOption<string>.Some(declHead.Value.Value) : null;
                var declOpt = declNode;
                string decl = declOpt != null ? declOpt.Value : "";
                var stNode = ListModule.TryHead(xDesc(pou, "ST")) is var stHead && stHead != null ? FSharpOption<string>.Some(stHead.Value.Value) : null;
                var stOpt = stNode;
                string st = stOpt != null ? stOpt.Value : "";
                string declTrim = decl.TrimStart();

                // The end keyword is chosen from the leading keyword of the declaration, ignoring
                // leading whitespace and case. POUs that start with anything else get "" and are
                // left out entirely.
                string endKw = declTrim.StartsWith("FUNCTION_BLOCK", StringComparison.OrdinalIgnoreCase)
                 ? "END_FUNCTION_BLOCK"
             : declTrim.StartsWith("PROGRAM", StringComparison.OrdinalIgnoreCase)
             ? "END_PROGRAM"
             : "";
                if (!string.Equals(endKw, ""))
                {
                    // Appends the declaration untrimmed, then the body, then the closing keyword
                    // and a blank line, so each POU forms one complete ST unit.
                    unified.AppendLine(decl);
                    unified.AppendLine(st);
                    unified.AppendLine(endKw);
                    unified.AppendLine();
                }
            }
        }

        // Per file, GVL text comes before POU text, and files follow the input list order.
        var unifiedSt = unified.ToString();
        // The whole concatenated text is parsed in one call, with the collected enum member
        // values.
        var prepared = parseVendorStOrScl(unifiedSt, enumMembers);
        return new VendorStRunner("TWINCAT_TCPLCOBJECT_SCAN", prepared);
    }

    /// <summary>
    /// A positive n is returned unchanged; otherwise fields are compared in order: SubValue,
    /// ElementTypeValue, ParamOptValue (through the generic comparer), then TextValue by ordinal.
    /// RowValue is not compared here.
    /// </summary>
    internal static int CompareXgiElem(XgiElem self, XgiElem obj, int n, Unit unitVar)
    {
        if (n > 0) return n;
        #region Equality and comparison helper functions
        int comparisonResult;
        int valueX = self.SubValue;
        int valueY = obj.SubValue;
        // (x > y) - (x < y) gives -1, 0 or 1 without subtracting the values, so it cannot
        // overflow. Example: 3 vs 7 gives 0 - 1 = -1.
        comparisonResult = (valueX > valueY ? 1 : 0) - (valueX < valueY ? 1 : 0);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        valueX = self.ElementTypeValue;
        valueY = obj.ElementTypeValue;
        comparisonResult = (valueX > valueY ? 1 : 0) - (valueX < valueY ? 1 : 0);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        comparisonResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, self.ParamOptValue, obj.ParamOptValue);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        return string.CompareOrdinal(self.TextValue, obj.TextValue);
        #endregion
    }

    /// <summary>
    /// Same ordering as CompareXgiElem, but RowValue is compared first and the caller's comparer is
    /// used for ParamOptValue.
    /// </summary>
    internal static int CompareXgiElemWith(IComparer comp, XgiElem self, XgiElem objTemp, Unit unitVar)
    {
        #region Equality and comparison helper functions
        int comparisonResult;
        int valueX = self.RowValue;
        int valueY = objTemp.RowValue;
        comparisonResult = (valueX > valueY ? 1 : 0) - (valueX < valueY ? 1 : 0);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        valueX = self.SubValue;
        valueY = objTemp.SubValue;
        comparisonResult = (valueX > valueY ? 1 : 0) - (valueX < valueY ? 1 : 0);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        valueX = self.ElementTypeValue;
        valueY = objTemp.ElementTypeValue;
        comparisonResult = (valueX > valueY ? 1 : 0) - (valueX < valueY ? 1 : 0);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        comparisonResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, self.ParamOptValue, objTemp.ParamOptValue);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        return string.CompareOrdinal(self.TextValue, objTemp.TextValue);
        #endregion
    }

    /// <summary>
    /// Ordering checks IsNegated (false sorts before true), then BoxType and Argument by ordinal,
    /// then the input and output pin-type lists with the generic comparer. Column and row fields
    /// are not part of the ordering.
    /// </summary>
    internal static int CompareXgiBoxCall(XgiBoxCall self, XgiBoxCall obj, Unit unitVar)
    {
        #region Equality and comparison helper functions
        int comparisonResult;
        IComparer comparer = LanguagePrimitives.GenericComparer;
        comparisonResult = (self.IsNegated ? 1 : 0) - (obj.IsNegated ? 1 : 0);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        comparisonResult = string.CompareOrdinal(self.BoxType, obj.BoxType);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        comparisonResult = string.CompareOrdinal(self.Argument, obj.Argument);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        comparisonResult = self.InPinTypesValue.CompareTo(obj.InPinTypesValue, comparer);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        return self.OutPinTypesValue.CompareTo(obj.OutPinTypesValue, comparer);
        #endregion
    }

    /// <summary>
    /// Same field order as CompareXgiBoxCall, with the supplied comparer used for the pin-type
    /// lists.
    /// </summary>
    internal static int CompareXgiBoxCallWith(IComparer comp, XgiBoxCall self, XgiBoxCall objTemp, Unit unitVar)
    {
        #region Equality and comparison helper functions
        int comparisonResult;
        comparisonResult = (self.IsNegated ? 1 : 0) - (objTemp.IsNegated ? 1 : 0);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        comparisonResult = string.CompareOrdinal(self.BoxType, objTemp.BoxType);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        comparisonResult = string.CompareOrdinal(self.Argument, objTemp.Argument);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        comparisonResult = self.InPinTypesValue.CompareTo(objTemp.InPinTypesValue, comp);
        if (comparisonResult < 0) return comparisonResult; else if (comparisonResult > 0) return comparisonResult;
        return self.OutPinTypesValue.CompareTo(objTemp.OutPinTypesValue, comp);
        #endregion
    }

    /// <summary>
    /// Folds the fields from OutPinTypes back to ColValue. Each step computes constant + field +
    /// (num &lt;&lt; 6) + (num &gt;&gt; 2) in unchecked int arithmetic. Null strings add 0; strings
    /// use their own hash rather than comp.
    /// </summary>
    internal static int HashXgiBoxCall(IEqualityComparer comp, XgiBoxCall self, Unit unitVar)
    {
        #region Equality and comparison helper functions
        int num = 0;
        num = -1640531527 + (self.OutPinTypesValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (self.InPinTypesValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((self.Argument == null ? 0 : self.Argument.GetHashCode()) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((self.BoxType == null ? 0 : self.BoxType.GetHashCode()) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((self.IsNegated ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (self.ColPropValue + ((num << 6) + (num >> 2)));
        num = -1640531527 + (self.Row2 + ((num << 6) + (num >> 2)));
        return -1640531527 + (self.ColValue + ((num << 6) + (num >> 2)));
        #endregion
    }

    /// <summary>
    /// Checks ColValue, Row2, ColPropValue, IsNegated, BoxType, Argument and the two pin-type
    /// lists, returning false at the first mismatch. These are the same fields the hash uses.
    /// </summary>
    internal static bool EqualsXgiBoxCall(XgiBoxCall self, XgiBoxCall obj, IEqualityComparer comp, Unit unitVar)
    {
        #region Equality and comparison helper functions
        if (self.ColValue == obj.ColValue)
        {
            if (self.Row2 == obj.Row2)
            {
                if (self.ColPropValue == obj.ColPropValue)
                {
                    if (self.IsNegated == obj.IsNegated)
                    {
                        if (string.Equals(self.BoxType, obj.BoxType))
                        {
                            if (string.Equals(self.Argument, obj.Argument))
                            {
                                if (self.InPinTypesValue.Equals(obj.InPinTypesValue, comp))
                                    return self.OutPinTypesValue.Equals(obj.OutPinTypesValue, comp);
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
        #endregion
    }

    /// <summary>
    /// Converts XGI hex type codes to MELRONOR type names.
    /// </summary>
    internal static string xgiHexToTypeName(string hexCode)
    {
        // Trimming and lowercasing let "0X00200001" match. Each type is listed in hex and in
        // decimal. Any other code, including an empty one, maps to DINT. Example: " 0X00002000 "
        // becomes "0x00002000" and then REAL.
        string normalized = hexCode.Trim().ToLowerInvariant();
        return (normalized == "0x00200001" || normalized == "0x00000001" ||
                normalized == "2097153" || normalized == "1") ? "BOOL" :
               (normalized == "0x00202000" || normalized == "0x00002000" ||
                normalized == "2105344" || normalized == "8192") ? "REAL" : "DINT";
    }

    /// <summary>
    /// Reads line-based parameter text keyed by "FNAME:", "TYPE:", "COL_PROP:", "VAR_IN:" and
    /// "VAR_OUT:" (any case); other lines are ignored. For the single-value keys, a later line
    /// overwrites an earlier one. The EN column stays 1 when COL_PROP is missing or not an integer.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static XgiBoxCall parseXgiBoxParam(int boxCol, int boxRow, string instText, string paramRaw)
    {
        string instName = "";
        bool isFunctionBlockCall = false;
        int enCol = 1;
        List<Tuple<string, string>> inputs = new List<Tuple<string, string>>();

        List<Tuple<string, string>> outputs = new List<Tuple<string, string>>();

        // Splitting on '\n' alone leaves a trailing '\r' on CRLF text, which the Trim below
        // removes.
        foreach (string ln in paramRaw.Split('\n'))
        {
            string l = ln.Trim();
            if (l.StartsWith("FNAME:", StringComparison.OrdinalIgnoreCase))
            {
                instName = l.Substring(6).Trim();
            }
            else if (l.StartsWith("TYPE:", StringComparison.OrdinalIgnoreCase))
            {
                // Only a TYPE value that starts with "function_block", in any case, marks a
                // function-block call.
                string ty = l.Substring(5).Trim(); isFunctionBlockCall = ty.StartsWith("function_block", StringComparison.OrdinalIgnoreCase);
            }
            else if (l.StartsWith("COL_PROP:", StringComparison.OrdinalIgnoreCase))
            {
                if (int.TryParse(l.Substring(9).Trim(), System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out int res))
                    enCol = res;
            }
            else if (l.StartsWith("VAR_IN:", StringComparison.OrdinalIgnoreCase))
            {
                // Example: "VAR_IN: IN1, 0x00202000" adds ("IN1", "REAL"). Parts after the second
                // are ignored, and a line with fewer than two parts adds nothing.
                string[] rawParts = l.Substring(7).Split(',');
                string[] parts = new string[rawParts.Length];

                for (int i = 0; i < parts.Length; i = i + 1)
                {
                    parts[i] = rawParts[i].Trim();
                }

                // The EN pin is excluded by an exact, case-sensitive match, so "en" would still be
                // kept.
                if (parts.Length >= 2 && !string.Equals(parts[0], "EN")) inputs.Add(new Tuple<string, string>(parts[0], xgiHexToTypeName(parts[1])));
            }
            else if (l.StartsWith("VAR_OUT:", StringComparison.OrdinalIgnoreCase))
            {
                string[] rawParts = l.Substring(8).Split(',');
                string[] parts = new string[rawParts.Length];

                for (int i = 0; i < parts.Length; i = i + 1)
                {
                    parts[i] = rawParts[i].Trim();
                }

                // ENO is excluded the same case-sensitive way; outputs keep their line order.
                if (parts.Length >= 2 && !string.Equals(parts[0], "ENO")) outputs.Add(new Tuple<string, string>(parts[0], xgiHexToTypeName(parts[1])));
            }
        }

        // Constructor order is column, row, EN column, function-block flag, instance name,
        // instance text, inputs, outputs.
        return new ArtifactScanVendor.XgiBoxCall(boxCol, boxRow, enCol, isFunctionBlockCall, instName, instText, ListModule.OfSeq(inputs), ListModule.OfSeq(outputs));
    }
}
