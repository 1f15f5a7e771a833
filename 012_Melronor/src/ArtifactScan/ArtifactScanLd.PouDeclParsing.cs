/*
 * Turns fragments of a ladder-diagram project XML into values for the scanner. It reads typed
 * literals and variable declarations, pulls network ids out of mapping elements, and parses one
 * POU into a ParsedPouDef record. It also lists the element ids that feed an LdElement, and works
 * out the result types of SUB, DIV and MOD. Literal and declaration errors throw
 * InvalidOperationException with an ARTIFACT_SCAN_XML_INVALID prefix. Operator typing instead
 * returns an F# Result whose Error carries a message. Absent options are returned as null, which
 * F# reads as None.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanLd
{
    /// <summary>
    /// Expects u to be the upper-cased form of t, so prefix checks ignore case while the number is
    /// cut from t. A recognised prefix never falls through: the literal either parses or throws.
    /// For example, "REAL#1.5" gives ("REAL", RealValue 1.5f).
    /// </summary>
    internal static FSharpOption<Tuple<string, ScalarValue>> TryParseTypedLiteral(string t, string u, Unit unitVar = null)
    {
        double lrWval;
        float rWval;
        int dintVal;
        // NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
        // whitespace, but no thousands separators. A value that parses to infinity fails the
        // IsFinite check and throws.
        if (u.StartsWith("LREAL#", StringComparison.Ordinal))
        {
            if (double.TryParse(t.Substring(6), NumberStyles.Float, CultureInfo.InvariantCulture, out lrWval) && double.IsFinite(lrWval))
            {
                double lrW = lrWval;
                return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("LREAL", ScalarValue.NewLRealValue(lrW)));
            }
            throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: Invalid LREAL literal in <inVariable>: " + t);
        }
        if (u.StartsWith("REAL#", StringComparison.Ordinal))
        {
            if (float.TryParse(t.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out rWval) && float.IsFinite(rWval))
            {
                float rW = rWval;
                return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("REAL", ScalarValue.NewRealValue(rW)));
            }
            throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: Invalid REAL literal in <inVariable>: " + t);
        }
        if (u.StartsWith("DINT#", StringComparison.Ordinal))
        {
            // NumberStyles.Integer allows a leading sign. A value outside the int range, such as
            // "DINT#2147483648", fails TryParse and throws.
            if (int.TryParse(t.Substring(5), NumberStyles.Integer, CultureInfo.InvariantCulture, out dintVal))
            {
                return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("DINT", ScalarValue.NewIntegerValue(dintVal)));
            }
            throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: Invalid DINT literal in <inVariable>: " + t);
        }
        // Every other spelling, including literals with no prefix, is handed to ParseTypedLiteral
        // unchanged.
        return ParseTypedLiteral(t, u, null);
    }

    /// <summary>
    /// Entry point for an inVariable text. It trims the text once, and both later paths use that
    /// trimmed form.
    /// </summary>
    internal static FSharpOption<Tuple<string, ScalarValue>> tryParseInVarLiteralTyped(string raw)
    {
        string trimmed = raw.Trim();
        string u = trimmed.ToUpperInvariant();
        // Booleans match case-insensitively with or without the BOOL# prefix, so "true" and
        // "Bool#True" both give BOOL true.
        if (string.Equals(u, "TRUE") || string.Equals(u, "BOOL#TRUE"))
        {
            return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("BOOL", ScalarValue.NewBooleanValue(true)));
        }
        if (string.Equals(u, "FALSE") || string.Equals(u, "BOOL#FALSE"))
        {
            return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>("BOOL", ScalarValue.NewBooleanValue(false)));
        }
        // Passes the trimmed original and its upper-cased copy, as TryParseTypedLiteral requires.
        return TryParseTypedLiteral(trimmed, u, null);
    }

    /// <summary>
    /// Builds a VarDeclInfo from one variable element, with dir stored as its direction. A missing
    /// or blank name attribute throws before any other part is read.
    /// </summary>
    internal static ArtifactScanLd.VarDeclInfo parseVarDecl(XNamespace ns, string dir, XElement v)
    {
        XName nmAt = XName.Get("name", "");
        XAttribute nmAt2 = v.Attribute(nmAt);
        string nm = nmAt2 != null ? nmAt2.Value.Trim() : "";
        if (string.IsNullOrWhiteSpace(nm)) { string msg = "ARTIFACT_SCAN_XML_INVALID: variable declaration missing name"; InvalidOperationException e = new InvalidOperationException(msg); throw e; } else
        {
            XElement tyEl = v.Element(ns + "type");
            string tyLocal;
            bool tyDerived;
            // With no <type> element, or an empty one, the type defaults to BOOL. Only the first
            // child element counts. A <derived> child keeps its name attribute exactly as written.
            // It is flagged derived unless its upper-cased name is in scalarPrimitives. Any other
            // child uses its tag upper-cased, so <int/> becomes "INT".
            if (tyEl == null || SeqModule.IsEmpty<XElement>(tyEl.Elements())) { tyLocal = "BOOL"; tyDerived = false; } else { XElement child = SeqModule.Head<XElement>(tyEl.Elements()); bool isDer = child.Name.LocalName.Equals("derived", StringComparison.OrdinalIgnoreCase); if (isDer) { XName nAt = XName.Get("name", ""); XAttribute a = child.Attribute(nAt); string n = a != null ? a.Value : ""; string derivedSuffix = n; tyLocal = derivedSuffix; tyDerived = !scalarPrimitives.Contains(derivedSuffix.ToUpperInvariant()); } else { tyLocal = child.Name.LocalName.ToUpperInvariant(); tyDerived = false; } }
            XElement isEl = v.Element(ns + "initialValue");
            string isVal;
            // The initial text comes only from initialValue/simpleValue@value. If any part of that
            // path is missing, the text is "".
            if (isEl == null) isVal = ""; else { XElement sv = isEl.Element(ns + "simpleValue"); if (sv == null) isVal = ""; else { XName isAt = XName.Get("value", ""); XAttribute isAt2 = sv.Attribute(isAt); isVal = isAt2 != null ? isAt2.Value : ""; } }
            string isStr = isVal;
            string name2 = nm;
            string ty = tyLocal;
            bool derived = tyDerived;
            string direction = dir;
            ScalarValue init;
            // Derived types skip parseInit and get IntegerValue 0 as their initial value. Scalar
            // types parse the initial text, which may be empty, against the type.
            if (tyDerived) { init = ScalarValue.NewIntegerValue(0); } else { init = parseInit(tyLocal, isStr, nm); }
            ArtifactScanLd.VarDeclInfo newRecord = new ArtifactScanLd.VarDeclInfo(name2, ty, derived, direction, init);
            return newRecord;
        }
    }

    /// <summary>
    /// Only the first mapping descendant in document order is looked at, even if later ones carry a
    /// valid id.
    /// </summary>
    internal static FSharpOption<int> ParseNetworkId(XNamespace mapNs, XElement el)
    {
        FSharpOption<XElement> mappingEl = SeqModule.TryHead<XElement>(el.Descendants(mapNs + "mapping"));
        if (mappingEl == null) return null;
        XName niAt = XName.Get("networkId", "");
        XAttribute niAt2 = mappingEl.Value.Attribute(niAt);
        // The networkId must begin with "net_" (case-sensitive). The rest is parsed as an int, so
        // "net_7" gives Some 7, while "net_x" or "NET_7" give None.
        if (niAt2 != null && niAt2.Value.StartsWith("net_", StringComparison.Ordinal))
        {
            int net;
            if (int.TryParse(niAt2.Value.Substring(4), NumberStyles.Integer, CultureInfo.InvariantCulture, out net)) return FSharpOption<int>.Some(net);
            return null;
        }
        return null;
    }

    /// <summary>
    /// Returns the ids of the elements wired into e's inputs, in list order. The result is empty
    /// for element kinds not named in the switch.
    /// </summary>
    internal static FSharpList<int> GetInputConnectionIds(Dictionary<string, int> connectorIdByName, IDictionary<int, ArtifactScanLd.LdElement> byId, ArtifactScanLd.LdElement e)
    {
        FSharpList<InConn> c;
        switch (e)
        {
            case ArtifactScanLd.LdElement.OutVar outVar:
                c = outVar._conns;
                break;
            case ArtifactScanLd.LdElement.ContactNode contact:
                c = contact._conns;
                break;
            case ArtifactScanLd.LdElement.CoilNode coil:
                c = coil._conns;
                break;
            case ArtifactScanLd.LdElement.ConnectorNode connector:
                c = connector._conns;
                break;
            case ArtifactScanLd.LdElement.RightRail rightRail:
                c = rightRail._conns;
                break;
            case ArtifactScanLd.LdElement.ContinuationNode cont:
                string cur = cont._labelName;
                // A continuation has no wires of its own. Its label is resolved through
                // connectorIdByName to the matching connector, which is returned only if that id
                // is also in byId.
                return connectorIdByName.TryGetValue(cur, out int tgtId) && byId.ContainsKey(tgtId) ? FSharpList<int>.Cons(tgtId, FSharpList<int>.Empty) : FSharpList<int>.Empty;
            case ArtifactScanLd.LdElement.BlockNode b2:
                FSharpList<Tuple<string, FSharpList<InConn>>> allInputs = b2._inputs;
                // A block's inputs are grouped per pin. Collect joins every pin's connection list
                // in pin order, and the ids are then mapped and filtered with a BlockInputFilter
                // built over byId.
                return ListModule.Filter<int>(new BlockInputFilter(byId), ListModule.Map<InConn, int>(InConnIdSelector2.Instance, ListModule.Collect<Tuple<string, FSharpList<InConn>>, InConn>(InConnListSelector.Instance, allInputs)));
            default:
                return FSharpList<int>.Empty;
        }
        // Shared path for the five kinds that store a single _conns list. It maps each InConn to
        // an id and filters through a ContainsKeyFilter built over byId.
        return ListModule.Filter<int>(new ContainsKeyFilter(byId), ListModule.Map<InConn, int>(InConnIdSelector.Instance, c));
    }

    /// <summary>
    /// Parses one POU element into a ParsedPouDef. It also returns the counter left by parseLdBody,
    /// so a caller can pass it into the next call as netOrdBase.
    /// </summary>
    internal static Tuple<ArtifactScanLd.ParsedPouDef, int> parsePouDef(XNamespace ns, XNamespace mapNs, XElement pou, int netOrdBase)
    {
        string name = pou.Attribute(XName.Get("name", "")).Value;
        XName ptOpt = XName.Get("pouType", "");
        XAttribute ptOpt2 = pou.Attribute(ptOpt);
        // A missing pouType attribute defaults to "program".
        string typeLabel = ptOpt2 != null ? ptOpt2.Value : "program";
        XElement ifEl = pou.Element(ns + "interface");
        // Each group is read from the same interface element. The second argument is the direction
        // stored on its declarations, so in-out, local and external variables all get "local".
        FSharpList<ArtifactScanLd.VarDeclInfo> inputVars = ParseVarDeclGroup(ns, ifEl, "input", "inputVars");
        FSharpList<ArtifactScanLd.VarDeclInfo> inOutVars = ParseVarDeclGroup(ns, ifEl, "local", "inOutVars");
        FSharpList<ArtifactScanLd.VarDeclInfo> outputVars = ParseVarDeclGroup(ns, ifEl, "output", "outputVars");
        FSharpList<ArtifactScanLd.VarDeclInfo> localVars = ParseVarDeclGroup(ns, ifEl, "local", "localVars");
        FSharpList<ArtifactScanLd.VarDeclInfo> externalVars = ParseVarDeclGroup(ns, ifEl, "local", "externalVars");
        FSharpOption<XElement> ldOption = SeqModule.TryHead<XElement>(pou.Descendants(ns + "LD"));
        // Only the first LD descendant is parsed. A POU without any LD body throws.
        if (ldOption == null) throw new InvalidOperationException("ARTIFACT_SCAN_XML_INVALID: POU " + name + " missing <LD>");
        XElement ld = ldOption.Value;
        // The tuple holds the network groups as (int, element array) pairs, a string set stored as
        // the POU's mems, and the final counter.
        Tuple<Tuple<int, ArtifactScanLd.LdElement[]>[], FSharpSet<string>, int> ldResult = parseLdBody(ns, mapNs, ld, netOrdBase);
        int counter = ldResult.Item3;
        Tuple<int, ArtifactScanLd.LdElement[]>[] nodes = ldResult.Item1;
        FSharpSet<string> mems = ldResult.Item2;
        return new Tuple<ArtifactScanLd.ParsedPouDef, int>(new ArtifactScanLd.ParsedPouDef(name, typeLabel, inputVars, inOutVars, outputVars, localVars, externalVars, mems, nodes), counter);
    }

    /// <summary>
    /// An exact name match always passes. The only other rule lets ANY_INT stand for INT or DINT in
    /// either direction. There is no widening, so ("DINT", "INT") and ("REAL", "INT") are both
    /// false.
    /// </summary>
    internal static bool isAssignableType(string targetTy, string srcTy)
    {
        if (string.Equals(targetTy, srcTy)) return true;
        if (string.Equals(srcTy, "ANY_INT") && (string.Equals(targetTy, "INT") || string.Equals(targetTy, "DINT"))) return true;
        if (string.Equals(targetTy, "ANY_INT")) return string.Equals(srcTy, "INT") || string.Equals(srcTy, "DINT");
        return false;
    }

    /// <summary>
    /// Gives the shared numeric type of two operands. Equal names must be one of INT, DINT, REAL,
    /// LREAL or ANY_INT, so ("BOOL", "BOOL") gives None. ("ANY_INT", "DINT") resolves to DINT, and
    /// ("INT", "DINT") gives None.
    /// </summary>
    internal static FSharpOption<string> commonNumericType(string left, string right)
    {
        if (string.Equals(left, right))
        {
            FSharpList<string> list = FSharpList<string>.Cons("INT", FSharpList<string>.Cons("DINT", FSharpList<string>.Cons("REAL", FSharpList<string>.Cons("LREAL", FSharpList<string>.Cons("ANY_INT", FSharpList<string>.Empty)))));
            if (ListContainsName<string>(left, left, list))
                return FSharpOption<string>.Some(left);
        }
        if (string.Equals(left, "ANY_INT") && (string.Equals(right, "INT") || string.Equals(right, "DINT")))
            return FSharpOption<string>.Some(right);
        if (string.Equals(right, "ANY_INT") && (string.Equals(left, "INT") || string.Equals(left, "DINT")))
            return FSharpOption<string>.Some(left);
        return null;
    }

    /// <summary>
    /// Works like commonNumericType but accepts any pair of equal names, so ("BOOL", "BOOL") gives
    /// Some "BOOL".
    /// </summary>
    internal static FSharpOption<string> commonAnyType(string left, string right)
    {
        if (string.Equals(left, right))
            return FSharpOption<string>.Some(left);
        if (string.Equals(left, "ANY_INT") && (string.Equals(right, "INT") || string.Equals(right, "DINT")))
            return FSharpOption<string>.Some(right);
        if (string.Equals(right, "ANY_INT") && (string.Equals(left, "INT") || string.Equals(left, "DINT")))
            return FSharpOption<string>.Some(left);
        return null;
    }

    /// <summary>
    /// Walks the list node by node. The empty list is the node whose TailOrNull is null, so
    /// reaching it means no match. Comparison is ordinal and case-sensitive.
    /// </summary>
    internal static bool ListContainsName<T>(string name, T context, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null) return false;
            if (string.Equals(name, xs1.HeadOrDefault)) return true;
            xs1 = xs1.TailOrNull;
        }
    }

    /// <summary>
    /// Same ordinal walk as ListContainsName, matching on target.
    /// </summary>
    internal static bool ListContainsTarget<T>(string target, T context, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null) return false;
            if (string.Equals(target, xs1.HeadOrDefault)) return true;
            xs1 = xs1.TailOrNull;
        }
    }

    /// <summary>
    /// Same ordinal walk as ListContainsName, matching on value.
    /// </summary>
    internal static bool ListContainsValue<T>(string value, T context, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null) return false;
            if (string.Equals(value, xs1.HeadOrDefault)) return true;
            xs1 = xs1.TailOrNull;
        }
    }

    /// <summary>
    /// Only SUB, DIV and MOD with exactly two operands can succeed. Every other name or arity ends
    /// at the generic "Unsupported block" error.
    /// </summary>
    internal static FSharpResult<string, string> ResolveOperatorResultType(string tyUpper, FSharpList<string> argTypes, Unit unitVar = null)
    {
        // True only for a list of exactly two elements: the second node's tail must be the empty
        // sentinel.
        bool isBinary = argTypes.TailOrNull != null && argTypes.TailOrNull.TailOrNull != null && argTypes.TailOrNull.TailOrNull.TailOrNull == null;
        if (string.Equals(tyUpper, "SUB") || string.Equals(tyUpper, "DIV"))
        {
            if (isBinary)
            {
                string tmp66 = argTypes.HeadOrDefault;
                string tmp70 = argTypes.TailOrNull.HeadOrDefault;
                FSharpOption<string> optionResult = commonNumericType(tmp66, tmp70);
                if (optionResult != null)
                {
                    string tyV = optionResult.Value;
                    // ANY_INT on both sides is made concrete as DINT, so ["ANY_INT", "ANY_INT"]
                    // gives Ok "DINT". ["INT", "ANY_INT"] gives Ok "INT".
                    return FSharpResult<string, string>.NewOk(string.Equals(tyV, "ANY_INT") ? "DINT" : tyV);
                }
                PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>> kv = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s requires matching numeric operand types, got %s and %s");
                return FSharpResult<string, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(kv).Invoke(tyUpper).Invoke(tmp66).Invoke(tmp70));
            }
        }
        else if (string.Equals(tyUpper, "MOD") && isBinary)
        {
            string tmp73 = argTypes.HeadOrDefault;
            string tmp71 = argTypes.TailOrNull.HeadOrDefault;
            FSharpOption<string> optionResult2 = commonNumericType(tmp73, tmp71);
            if (optionResult2 != null)
            {
                // MOD needs an integer common type. ["REAL", "REAL"] has a common type but is
                // rejected, giving "MOD requires matching integer operands, got REAL and REAL".
                if (string.Equals(optionResult2.Value, "INT") || string.Equals(optionResult2.Value, "DINT"))
                {
                    string tyV = optionResult2.Value;
                    return FSharpResult<string, string>.NewOk(tyV);
                }
                if (string.Equals(optionResult2.Value, "ANY_INT"))
                {
                    return FSharpResult<string, string>.NewOk("DINT");
                }
            }
            // Reached when MOD's operands have no common type or a non-integer one.
            PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>> gv_ = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("MOD requires matching integer operands, got %s and %s");
            return FSharpResult<string, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(gv_).Invoke(tmp73).Invoke(tmp71));
        }
        // Also reached by a SUB or DIV without exactly two operands. The operand types are listed
        // joined by ", ", as in "(INT, INT, INT)".
        PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>> kv2 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Unsupported block '%s' or incompatible operand types (%s)");
        string tmp69 = StringModule.Concat(", ", argTypes);
        return FSharpResult<string, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(kv2).Invoke(tyUpper).Invoke(tmp69));
    }
}
