/*
 * Turns a parsed AAS JSON environment into a ModelNode tree and supplies helpers used around that
 * model. decodeEnvironment finds the first submodel accepted by IsSequenceControlConcept and takes
 * its Project element. It decodes that element through DecodeModelElement, which recurses by
 * modelType and uses the environment only to resolve references. It then inflates expressions and
 * validates the result. The other members rewrite the submodels array, build an AASX relationships
 * part, compare, hash and test equality of AstIndexArg cases, and move a parser cursor: a shared
 * FSharpRef<int> position over an AasToken array with an eof sentinel.
 */
using System;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        /// <summary>
        /// Dispatches on the element's modelType string and returns one ModelValue case, recursing
        /// for list and collection children. Any modelType not handled below throws.
        /// </summary>
        internal static ModelValue DecodeModelElement(JVal environment, FSharpSet<string> typedPropConcepts, JVal n)
        {
            string modelType = jStr("modelType", n);
            // The concept is computed for every element, but only the Property check and the
            // SubmodelElementCollection node use it.
            string concept = conceptNameOfSemantic(jProp("semanticId", n));

            if (string.Equals(modelType, "ReferenceElement"))
            {
                // The reference is resolved against the whole environment, and the MRef holds the
                // string value of the target's ElementUid field, not the reference keys
                // themselves.
                JVal target = resolveModelReference(environment, jProp("value", n));
                return ModelValue.NewMRef(jStr("value", fieldsOfElement(target)["ElementUid"]));
            }

            if (string.Equals(modelType, "Range"))
            {
                // The xsd valueType is mapped to a ds2 type name, and xsdTypes is then looked up
                // by that name, so RangeVal carries both. Both min and max are optional and stay
                // unparsed strings.
                string ds2Type = ds2ByXsd[jStr("valueType", n)];
                FSharpOption<string> min = tryJStr("min", n);
                FSharpOption<string> max = tryJStr("max", n);
                return ModelValue.NewMRange(new RangeVal(xsdTypes[ds2Type], ds2Type, min, max));
            }

            if (string.Equals(modelType, "Property"))
            {
                string valueType = jStr("valueType", n);
                string value = jStr("value", n);
                // This concept check runs before any valueType check. A property whose concept is,
                // for example, "Value" with xs:boolean becomes MTypedProp, not MBool.
                if (typedPropConcepts.Contains(concept))
                {
                    return ModelValue.NewMTypedProp(mkTypedProp(value, ds2ByXsd[valueType]));
                }
                if (string.Equals(valueType, "xs:boolean"))
                {
                    // Only the exact lowercase strings "true" and "false" are accepted, so "True"
                    // or "1" throw here.
                    if (!string.Equals(value, "true") && !string.Equals(value, "false"))
                    {
                        throw new InvalidOperationException(string.Concat("Invalid boolean: ", value));
                    }
                    return ModelValue.NewMBool(string.Equals(value, "true"));
                }
                if (string.Equals(valueType, "xs:int"))
                {
                    return ModelValue.NewMInt(LanguagePrimitives.ParseInt32(value));
                }
                // Decimals stay as their raw text, so no precision is lost and no number
                // formatting is applied.
                if (string.Equals(valueType, "xs:string") || string.Equals(valueType, "xs:decimal"))
                {
                    return ModelValue.NewMString(value);
                }
                // Any other valueType, such as xs:double or xs:long, is rejected rather than
                // coerced.
                throw new InvalidOperationException(string.Concat("Unsupported scalar type: ", valueType));
            }

            if (string.Equals(modelType, "SubmodelElementList"))
            {
                FSharpOption<JVal> orderRelevant = tryJProp("orderRelevant", n);
                // orderRelevant must be present and be the JSON boolean true. A missing flag,
                // false, or a string "true" all throw the same C003 error.
                if (!((object)orderRelevant != null && orderRelevant.Value is JVal.JBool flag && flag.Item))
                {
                    throw new InvalidOperationException("MELRONOR-C003 SML orderRelevant must be true");
                }

                string itemType = jStr("typeValueListElement", n);
                JVal itemSemanticId = jProp("semanticIdListElement", n);
                FSharpList<JVal> items = jArr("value", n);
                // Every item is checked before any item is decoded. Each item's semanticId must
                // structurally equal semanticIdListElement, and its modelType must equal
                // typeValueListElement, so one bad item rejects the whole list.
                foreach (JVal item in items)
                {
                    JVal semanticId = jProp("semanticId", item);
                    if (!semanticId.Equals(itemSemanticId, LanguagePrimitives.GenericEqualityComparer) || !string.Equals(jStr("modelType", item), itemType))
                    {
                        throw new InvalidOperationException("MELRONOR-C003 SML item semanticId or modelType mismatch");
                    }
                }

                if (string.Equals(itemType, "Property"))
                {
                    string ds2Type = ds2ByXsd[jStr("valueTypeListElement", n)];
                    // Property items are not decoded one by one. Their value strings are read
                    // through ReadValueString and typed by the list's valueTypeListElement, so
                    // typedPropConcepts and the per-item valueType play no part here.
                    return ModelValue.NewMPropList(mkPropList(ds2Type, ListModule.Map<JVal, string>(ReadValueString.instance, items)));
                }

                if (string.Equals(itemType, "ReferenceElement"))
                {
                    ListCollector<string> refs = default(ListCollector<string>);
                    // Each item goes back through DecodeModelElement so the reference is resolved
                    // as a single ReferenceElement would be. The modelType check above means a
                    // non-MRef result points to a change in the ReferenceElement branch.
                    foreach (JVal item in items)
                    {
                        ModelValue decoded = DecodeModelElement(environment, typedPropConcepts, item);
                        if (decoded is ModelValue.MRef reference)
                        {
                            refs.Add(reference.Item);
                        }
                        else
                        {
                            throw new Exception("Expected MRef");
                        }
                    }
                    return ModelValue.NewMRefList(refs.Close());
                }

                if (string.Equals(itemType, "SubmodelElementCollection"))
                {
                    // Collection items decode to nodes in source order, and any other result
                    // throws.
                    ListCollector<ModelNode> nodes = default(ListCollector<ModelNode>);
                    foreach (JVal item in items)
                    {
                        ModelValue decoded = DecodeModelElement(environment, typedPropConcepts, item);
                        if (decoded is ModelValue.MNode node)
                        {
                            nodes.Add(node.Item);
                        }
                        else
                        {
                            throw new Exception("Expected MNode");
                        }
                    }
                    return ModelValue.NewMNodeList(nodes.Close());
                }

                throw new InvalidOperationException(string.Concat("Unsupported SML typeValueListElement: ", itemType));
            }

            if (string.Equals(modelType, "SubmodelElementCollection"))
            {
                // The value property is optional. If it is missing or not a JSON array, the node
                // has no fields rather than failing.
                FSharpOption<JVal> value = tryJProp("value", n);
                FSharpList<Tuple<string, ModelValue>> fields;
                if ((object)value != null && value.Value is JVal.JArr array)
                {
                    ListCollector<Tuple<string, ModelValue>> collected = default(ListCollector<Tuple<string, ModelValue>>);
                    foreach (JVal child in array.Item)
                    {
                        // Fields keep source order and are keyed by idShort. Duplicate idShorts
                        // are both kept in this list.
                        collected.Add(new Tuple<string, ModelValue>(jStr("idShort", child), DecodeModelElement(environment, typedPropConcepts, child)));
                    }
                    fields = collected.Close();
                }
                else
                {
                    fields = FSharpList<Tuple<string, ModelValue>>.Empty;
                }
                return ModelValue.NewMNode(new ModelNode(concept, fields));
            }

            throw new InvalidOperationException(string.Concat("Unsupported AAS modelType: ", modelType));
        }

        /// <summary>
        /// This is the public entry point. It fails if no submodel matches, if the Project element
        /// is not a collection, or if validateModel rejects the inflated tree.
        /// </summary>
        public static ModelNode decodeEnvironment(JVal environment)
        {
            FSharpList<JVal> submodels = jArr("submodels", environment);
            // TryFind returns the first match, so any later matching submodel is ignored.
            FSharpOption<JVal> sequenceControl = ListModule.TryFind<JVal>(IsSequenceControlConcept.instance, submodels);
            if ((object)sequenceControl == null)
            {
                throw new InvalidOperationException("Missing SequenceControlData Submodel");
            }
            JVal project = fieldsOfElement(sequenceControl.Value)["Project"];
            // These are the concept names whose Property values are decoded as typed props. The
            // set is passed unchanged through every recursive call.
            FSharpSet<string> typedPropConcepts = new FSharpSet<string>(new[] { "InitialValue", "LiteralValue", "Release", "Safe", "Value", "SetValue" });
            ModelValue decoded = DecodeModelElement(environment, typedPropConcepts, project);
            ModelNode root;
            if (decoded is ModelValue.MNode node)
            {
                root = node.Item;
            }
            else
            {
                throw new Exception("Expected Project MNode");
            }
            // Inflation runs before validation, so validateModel sees the expanded expressions and
            // not their raw form.
            ModelNode inflated = inflateExpressions(root);
            validateModel(inflated);
            return inflated;
        }

        /// <summary>
        /// Every submodel is passed through SequenceControlUpdater built with supplPath, and the
        /// mapped array replaces the submodels property. The result is the JVal returned by
        /// setJProp.
        /// </summary>
        internal static JVal updateSupplPathInEnvironment(JVal environment, string supplPath)
        {
            FSharpFunc<JVal, JVal> updater = new SequenceControlUpdater(supplPath);
            FSharpList<JVal> submodels = ListModule.Map<JVal, JVal>(updater, jArr("submodels", environment));
            return setJProp("submodels", JVal.NewJArr(submodels), environment);
        }

        /// <summary>
        /// Builds an OPC relationships part with a single relationship whose Id is always rId1.
        /// kind is appended to the admin-shell relationship type URI. kind and relTarget are
        /// inserted verbatim, so they must already be valid inside an XML attribute.
        /// </summary>
        internal static string BuildRelationshipsXml(string kind, string relTarget)
        {
            return "<?xml version='1.0' encoding='utf-8'?>\n"
                + "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">\n"
                + $"  <Relationship Id=\"rId1\" Type=\"http://admin-shell.io/aasx/relationships/{kind}\" Target=\"{relTarget}\" TargetMode=\"Internal\" />\n"
                + "</Relationships>\n";
        }

        /// <summary>
        /// Compares two index args of the same case. The other argument is cast to this argument's
        /// case without a Tag check, so mixed cases throw InvalidCastException. Each
        /// (a&gt;b?1:0)-(a&lt;b?1:0) yields -1, 0 or 1 without subtraction overflow. Ranges and
        /// shifts compare Item1 first, then Item2: (1,5) against (1,3) gives 0 on Item1 and then 1.
        /// </summary>
        internal static int CompareIndexArgs(AstIndexArg @this, AstIndexArg obj, Unit unitVar)
        {
            if (@this is AstIndexArg.IdxRange thisRange)
            {
                var otherRange = (AstIndexArg.IdxRange)obj;
                int first = (thisRange.Item1 > otherRange.Item1 ? 1 : 0) - (thisRange.Item1 < otherRange.Item1 ? 1 : 0);
                if (first != 0)
                {
                    return first;
                }
                return (thisRange.Item2 > otherRange.Item2 ? 1 : 0) - (thisRange.Item2 < otherRange.Item2 ? 1 : 0);
            }
            if (@this is AstIndexArg.IdxShift thisShift)
            {
                var otherShift = (AstIndexArg.IdxShift)obj;
                int first = (thisShift.Item1 > otherShift.Item1 ? 1 : 0) - (thisShift.Item1 < otherShift.Item1 ? 1 : 0);
                if (first != 0)
                {
                    return first;
                }
                return (thisShift.Item2 > otherShift.Item2 ? 1 : 0) - (thisShift.Item2 < otherShift.Item2 ? 1 : 0);
            }
            if (@this is AstIndexArg.IdxSym thisSym)
            {
                var otherSym = (AstIndexArg.IdxSym)obj;
                return string.CompareOrdinal(thisSym.Item, otherSym.Item);
            }
            // Any case not matched above is treated as IdxConst.
            var thisConst = (AstIndexArg.IdxConst)@this;
            var otherConst = (AstIndexArg.IdxConst)obj;
            return (thisConst.Item > otherConst.Item ? 1 : 0) - (thisConst.Item < otherConst.Item ? 1 : 0);
        }

        /// <summary>
        /// This is the same case-wise logic as CompareIndexArgs, including the unchecked cast of
        /// objTemp and ordinal comparison of symbol names.
        /// </summary>
        internal static int CompareIndexArgsOrdinal(AstIndexArg @this, AstIndexArg objTemp, Unit unitVar)
        {
            if (@this is AstIndexArg.IdxRange thisRange)
            {
                var otherRange = (AstIndexArg.IdxRange)objTemp;
                int first = (thisRange.Item1 > otherRange.Item1 ? 1 : 0) - (thisRange.Item1 < otherRange.Item1 ? 1 : 0);
                if (first != 0)
                {
                    return first;
                }
                return (thisRange.Item2 > otherRange.Item2 ? 1 : 0) - (thisRange.Item2 < otherRange.Item2 ? 1 : 0);
            }
            if (@this is AstIndexArg.IdxShift thisShift)
            {
                var otherShift = (AstIndexArg.IdxShift)objTemp;
                int first = (thisShift.Item1 > otherShift.Item1 ? 1 : 0) - (thisShift.Item1 < otherShift.Item1 ? 1 : 0);
                if (first != 0)
                {
                    return first;
                }
                return (thisShift.Item2 > otherShift.Item2 ? 1 : 0) - (thisShift.Item2 < otherShift.Item2 ? 1 : 0);
            }
            if (@this is AstIndexArg.IdxSym thisSym)
            {
                var otherSym = (AstIndexArg.IdxSym)objTemp;
                return string.CompareOrdinal(thisSym.Item, otherSym.Item);
            }
            var thisConst = (AstIndexArg.IdxConst)@this;
            var otherConst = (AstIndexArg.IdxConst)objTemp;
            return (thisConst.Item > otherConst.Item ? 1 : 0) - (thisConst.Item < otherConst.Item ? 1 : 0);
        }

        /// <summary>
        /// Each case starts from its own seed (IdxConst 0, IdxRange 1, IdxShift 2, IdxSym 3) and
        /// folds in its fields, Item2 before Item1, with wrapping int arithmetic. For IdxConst 5,
        /// the seed 0 gives shifts of 0, so the hash is -1640531527 + 5 = -1640531522.
        /// </summary>
        internal static int GetIndexArgHashCode(AstIndexArg @this, Unit unitVar)
        {
            int hash;
            if (@this is AstIndexArg.IdxRange range)
            {
                hash = 1;
                hash = -1640531527 + (range.Item2 + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (range.Item1 + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            if (@this is AstIndexArg.IdxShift shift)
            {
                hash = 2;
                hash = -1640531527 + (shift.Item2 + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (shift.Item1 + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            if (@this is AstIndexArg.IdxSym sym)
            {
                hash = 3;
                string name = sym.Item;
                // A null symbol name contributes 0 instead of throwing.
                int nameHash = name == null ? 0 : name.GetHashCode();
                hash = -1640531527 + (nameHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            var constant = (AstIndexArg.IdxConst)@this;
            hash = 0;
            hash = -1640531527 + (constant.Item + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        internal static bool IndexArgEquals(AstIndexArg @this, AstIndexArg obj, Unit unitVar)
        {
            // Differing Tags or a null argument return false before any cast, so the casts below
            // always match this argument's case.
            if (obj == null || @this.Tag != obj.Tag)
            {
                return false;
            }
            if (@this is AstIndexArg.IdxRange thisRange)
            {
                var otherRange = (AstIndexArg.IdxRange)obj;
                return thisRange.Item1 == otherRange.Item1 && thisRange.Item2 == otherRange.Item2;
            }
            if (@this is AstIndexArg.IdxShift thisShift)
            {
                var otherShift = (AstIndexArg.IdxShift)obj;
                return thisShift.Item1 == otherShift.Item1 && thisShift.Item2 == otherShift.Item2;
            }
            if (@this is AstIndexArg.IdxSym thisSym)
            {
                var otherSym = (AstIndexArg.IdxSym)obj;
                return string.Equals(thisSym.Item, otherSym.Item);
            }
            var thisConst = (AstIndexArg.IdxConst)@this;
            var otherConst = (AstIndexArg.IdxConst)obj;
            return thisConst.Item == otherConst.Item;
        }

        /// <summary>
        /// Each entry from EnumerateCoordinates, an index list paired with name/value pairs, is
        /// mapped by CoordExpander into an index list, a string and a name-to-int map.
        /// </summary>
        internal static FSharpList<Tuple<FSharpList<int>, string, FSharpMap<string, int>>> expandCoords(FSharpList<AstDim> dims)
        {
            return ListModule.Map<Tuple<FSharpList<int>, FSharpList<Tuple<string, int>>>, Tuple<FSharpList<int>, string, FSharpMap<string, int>>>(CoordExpander.Instance, EnumerateCoordinates(dims));
        }

        /// <summary>
        /// Each dimension is formatted by DimFormatter and the parts are joined with ", ". An empty
        /// list gives an empty string.
        /// </summary>
        internal static string formatDims(FSharpList<AstDim> dims)
        {
            FSharpList<string> parts = ListModule.Map<AstDim, string>(DimFormatter.Instance, dims);
            return StringModule.Concat(", ", parts);
        }

        /// <summary>
        /// Returns the token at the shared position without advancing it. Past the end it returns
        /// the eof sentinel, so callers never index out of range.
        /// </summary>
        internal static AasToken PeekToken(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
        {
            if (pos.Value < tokens.Length)
            {
                return tokens[pos.Value];
            }
            return eof;
        }

        /// <summary>
        /// Looks offset tokens ahead of the cursor without moving it, and falls back to eof when
        /// that index reaches the end.
        /// </summary>
        internal static AasToken PeekTokenAhead(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, int offset)
        {
            if (pos.Value + offset < tokens.Length)
            {
                return tokens[pos.Value + offset];
            }
            return eof;
        }

        /// <summary>
        /// Category holds the token's text here. At the end of input this returns false instead of
        /// comparing against eof.
        /// </summary>
        internal static bool IsTokenText(AasToken[] tokens, FSharpRef<int> pos, string txt)
        {
            if (pos.Value < tokens.Length)
            {
                return string.Equals(tokens[pos.Value].Category, txt);
            }
            return false;
        }

        /// <summary>
        /// The position advances before the check, so after a failure the cursor is already past
        /// the offending token. Past the end, the eof sentinel's Category is what gets compared and
        /// reported.
        /// </summary>
        internal static void ExpectToken(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, string txt)
        {
            AasToken token = PeekToken(tokens, eof, pos, null);
            pos.Value = pos.Value + 1;
            if (!string.Equals(token.Category, txt))
            {
                throw new InvalidOperationException($"Expected '{txt}' but got '{token.Category}' at line {token.Line3}:{token.Column}");
            }
        }

        /// <summary>
        /// Text3 holds the token kind. A STR token's Category is a JSON string literal and is
        /// unquoted by the JSON deserializer, so "\"a b\"" yields a b. An IDENT token is returned
        /// as written. The cursor advances even when the error is thrown.
        /// </summary>
        internal static string ExpectName(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
        {
            AasToken token = PeekToken(tokens, eof, pos, null);
            pos.Value = pos.Value + 1;
            if (string.Equals(token.Text3, "STR"))
            {
                return JsonSerializer.Deserialize<string>(token.Category);
            }
            if (string.Equals(token.Text3, "IDENT"))
            {
                return token.Category;
            }
            throw new InvalidOperationException($"Expected Name but got '{token.Category}' at line {token.Line3}:{token.Column}");
        }
    }
}
