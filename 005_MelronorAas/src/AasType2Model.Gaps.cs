using System;
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasType2Model
{
    /// <summary>The (type, value) keys of a reference object; keys without a value are skipped.</summary>
    internal static FSharpList<Tuple<string, string>> extractRefKeys(JsonObject refObj)
    {
        if (refObj["keys"] is not JsonArray keys)
        {
            return FSharpList<Tuple<string, string>>.Empty;
        }
        return ListModule.OfSeq(keys.OfType<JsonObject>()
            .Where(k => k["value"] is JsonValue)
            .Select(k => Tuple.Create(k["type"] is JsonValue t ? t.GetValue<string>() : "", k["value"].GetValue<string>())));
    }

    /// <summary>Rest of SystemSeqRefIndex.CompareTo after the submodel id: the index maps in field order.</summary>
    internal static int esp(SystemSeqRefIndex @this, SystemSeqRefIndex obj, Unit unitVar) =>
        esq(LanguagePrimitives.GenericComparer, @this, obj, null);

    internal static int esq(IComparer comp, SystemSeqRefIndex @this, SystemSeqRefIndex obj, Unit unitVar)
    {
        int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.flowIndexByName, obj.flowIndexByName);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.workCoordsByRef2, obj.workCoordsByRef2);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.apiIndexByName, obj.apiIndexByName);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.varIndexByName, obj.varIndexByName);
        if (c != 0) return c;
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.obsIndexByName, obj.obsIndexByName);
    }

    [Serializable]
    internal sealed class WhitespaceCharPredicate : FSharpFunc<char, bool>
    {
        internal static readonly WhitespaceCharPredicate Instance = new WhitespaceCharPredicate();

        public override bool Invoke(char c) => char.IsWhiteSpace(c);
    }

    /// <summary>An element whose idShort is exactly the path segment.</summary>
    [Serializable]
    internal sealed class IdShortMatcher : FSharpFunc<AasElementNode, bool>
    {
        public string seg;

        internal IdShortMatcher(string seg)
        {
            this.seg = seg;
        }

        public override bool Invoke(AasElementNode n) => string.Equals(n.IdShort, seg, StringComparison.Ordinal);
    }

    /// <summary>An element whose idShort equals the segment when case is ignored.</summary>
    [Serializable]
    internal sealed class IdShortOrdinalMatcher : FSharpFunc<AasElementNode, bool>
    {
        public string seg;

        internal IdShortOrdinalMatcher(string seg)
        {
            this.seg = seg;
        }

        public override bool Invoke(AasElementNode n) => string.Equals(n.IdShort, seg, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>An element whose display label equals the segment (case ignored).</summary>
    [Serializable]
    internal sealed class DisplayLabelMatcher : FSharpFunc<AasElementNode, bool>
    {
        public string seg;

        internal DisplayLabelMatcher(string seg)
        {
            this.seg = seg;
        }

        public override bool Invoke(AasElementNode n) => n.DisplayLabel != null && string.Equals(n.DisplayLabel.Value, seg, StringComparison.OrdinalIgnoreCase);
    }
    internal static string packagePathOfFileValue(string raw)
    {
        string p = (raw ?? "").Trim();
        if (p.StartsWith("file:///", StringComparison.OrdinalIgnoreCase)) p = p.Substring(8);
        return p.Replace('\\', '/').TrimStart('/');
    }

    /// <summary>
    /// Keeps the File elements whose package file is available and drops the others, so a
    /// snapshot never references a missing part; gives the filtered submodels with the
    /// available files they reference (each once, in first-reference order).
    /// </summary>
    internal static Tuple<FSharpList<AasSubmodelDoc>, FSharpList<Tuple<string, byte[]>>> filterForSnapshotSerialization(FSharpMap<string, byte[]> availableSupplFiles, FSharpList<AasSubmodelDoc> submodels)
    {
        var suppl = new System.Collections.Generic.List<Tuple<string, byte[]>>();
        var seen = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
        bool Keep(string rawPath)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(rawPath ?? "", "^[A-Za-z][A-Za-z0-9+.-]*:") && !(rawPath ?? "").StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            string path = packagePathOfFileValue(rawPath);
            FSharpOption<byte[]> bytes = MapModule.TryFind(path, availableSupplFiles);
            if (bytes == null) return false;
            if (seen.Add(path)) suppl.Add(Tuple.Create(path, bytes.Value));
            return true;
        }
        FSharpList<AasElementNode> Filter(FSharpList<AasElementNode> nodes)
        {
            var kept = new System.Collections.Generic.List<AasElementNode>();
            foreach (AasElementNode n in nodes)
            {
                switch (n)
                {
                    case AasElementNode.AasFile f:
                        if (Keep(f._rfc8089Uri)) kept.Add(n);
                        break;
                    case AasElementNode.AasRawJson r when r._rawObj["modelType"] is JsonValue mt && mt.ToString() == "File":
                        if (Keep(r._rawObj["value"] is JsonValue v ? v.ToString() : "")) kept.Add(n);
                        break;
                    case AasElementNode.AasSmc smc:
                        kept.Add(AasElementNode.NewAasSmc(smc._idShort, smc._displayLabel, Filter(smc._children)));
                        break;
                    case AasElementNode.AasSmcQual q:
                        kept.Add(AasElementNode.NewAasSmcQual(q._idShort, q._displayLabel, q._qualifiers, Filter(q._children)));
                        break;
                    case AasElementNode.AasSml l:
                        kept.Add(AasElementNode.NewAasSml(l._idShort, l._displayLabel, l._semanticIdOpt, l._qualifiers, l._orderRelevant, l._semanticIdListElementOpt, l._typeValueListElement, l._valueTypeListElementOpt, Filter(l._children)));
                        break;
                    default:
                        kept.Add(n);
                        break;
                }
            }
            return ListModule.OfSeq(kept);
        }
        var subs = new System.Collections.Generic.List<AasSubmodelDoc>();
        foreach (AasSubmodelDoc sm in submodels)
        {
            subs.Add(new AasSubmodelDoc(sm.idValue, sm.idShortValue, sm.displayNameValue, sm.semanticIdValue, sm.summaryValue, sm.elementsValue, Filter(sm.structuredElementsValue)));
        }
        return Tuple.Create(ListModule.OfSeq(subs), ListModule.OfSeq(suppl));
    }
}
