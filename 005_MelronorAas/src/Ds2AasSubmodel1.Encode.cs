using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas
{
    /// <summary>
    /// The encoder half of the profile: model nodes to AAS JSON elements (the shapes
    /// DecodeModelElement reads back), the concept descriptions, the dictionary walk, the
    /// engineering document check and the AASX / SDF ZIP packages.
    /// </summary>
    public static partial class Ds2AasSubmodel1
    {
        internal static JVal semanticRef(string conceptName) =>
            JVal.NewJObj(ListModule.OfArray(new[] {
                Tuple.Create("type", JVal.NewJStr("ExternalReference")),
                Tuple.Create("keys", JVal.NewJArr(ListModule.OfArray(new[] {
                    JVal.NewJObj(ListModule.OfArray(new[] {
                        Tuple.Create("type", JVal.NewJStr("GlobalReference")),
                        Tuple.Create("value", JVal.NewJStr(conceptId(conceptName)))
                    }))
                })))
            }));

        /// <summary>The concept of field `name` under an owner kind: the renamed concept of the
        /// field table where there is one, else the field name itself.</summary>
        internal static string fieldConceptOf(FSharpOption<string> parentKindOpt, string name)
        {
            if (parentKindOpt != null)
            {
                FSharpOption<string> renamed = MapModule.TryFind(Tuple.Create(parentKindOpt.Value, name), fieldConcepts);
                if (renamed != null) return renamed.Value;
            }
            return name;
        }

        /// <summary>The member concept of a list concept (SML&lt;X&gt; gives X), else the concept itself.</summary>
        internal static string listItemConceptOf(string listConcept)
        {
            FSharpOption<ConceptEntry> entry = MapModule.TryFind(listConcept, conceptDictionary);
            if (entry != null && entry.Value.Form.StartsWith("SML<", StringComparison.Ordinal) && entry.Value.Form.EndsWith(">", StringComparison.Ordinal))
                return listElement(listConcept);
            return listConcept;
        }

        internal static string modelTypeOfValue(ModelValue v)
        {
            switch (v.Tag)
            {
                case 3: return "ReferenceElement";
                case 5: return "Range";
                case 6: case 8: case 9: return "SubmodelElementList";
                case 7: return "SubmodelElementCollection";
                default: return "Property";
            }
        }

        /// <summary>The xsd type of a plain string property: the one its concept form names
        /// (Magnitude is P(xs:decimal)), else xs:string.</summary>
        internal static string stringValueTypeOf(string concept)
        {
            FSharpOption<ConceptEntry> entry = MapModule.TryFind(concept, conceptDictionary);
            if (entry != null && entry.Value.Form.StartsWith("P(xs:", StringComparison.Ordinal))
                return entry.Value.Form.Substring(2, entry.Value.Form.Length - 3);
            return "xs:string";
        }

        internal static FSharpList<Tuple<string, string>> appendStep(FSharpList<Tuple<string, string>> path, string type, string value) =>
            Operators.op_Append(path, FSharpList<Tuple<string, string>>.Cons(Tuple.Create(type, value), FSharpList<Tuple<string, string>>.Empty));

        /// <summary>Key path of the original source artifact: the first item of
        /// ModelInfo/Artifacts in the sequence submodel.</summary>
        internal static FSharpList<Tuple<string, string>> sourceArtifactKeys(string smId) =>
            ListModule.OfArray(new[] {
                Tuple.Create("Submodel", smId),
                Tuple.Create("SubmodelElementCollection", "ModelInfo"),
                Tuple.Create("SubmodelElementList", "Artifacts"),
                Tuple.Create("SubmodelElementCollection", "0")
            });

        /// <summary>An expression tree goes out as the flat graph inflateExpressions reads back:
        /// the root's uid and the nodes in pre-order, operands as references.</summary>
        internal static ModelValue expressionGraphOf(ModelValue value)
        {
            if (!(value is ModelValue.MNode mNode) || mNode.item.nodeKind != "Expression") return value;
            var nodes = new List<ModelNode>();
            CollectExpressionNodes(nodes, mNode.item);
            return ModelValue.NewMNode(mkNode("ExpressionGraph", null, ListModule.OfArray(new[] {
                Tuple.Create("RootRef", ModelValue.NewMRef(getStringField("ElementUid", mNode.item))),
                Tuple.Create("Nodes", ModelValue.NewMNodeList(ListModule.OfSeq(nodes)))
            })));
        }

        /// <summary>First pass: records the key path of every node that carries an ElementUid,
        /// so references can point forward.</summary>
        internal static void fjv(HashSet<string> seen, Dictionary<string, FSharpList<Tuple<string, string>>> present, ModelValue value, FSharpOption<string> nameOpt, FSharpList<Tuple<string, string>> path, FSharpOption<string> parentKindOpt)
        {
            value = expressionGraphOf(value);
            if (value is ModelValue.MNode mNode)
            {
                ModelNode node = mNode.item;
                seen.Add(node.nodeKind);
                FSharpOption<string> uid = tryGetStringField("ElementUid", node);
                if (uid != null) present[uid.Value] = path;
                foreach (Tuple<string, ModelValue> field in node.nodeFields)
                {
                    fjv(seen, present, field.Item2, FSharpOption<string>.Some(field.Item1), appendStep(path, modelTypeOfValue(field.Item2), field.Item1), FSharpOption<string>.Some(node.nodeKind));
                }
            }
            else if (value is ModelValue.MNodeList mList)
            {
                int i = 0;
                foreach (ModelNode item in mList.item)
                {
                    fjv(seen, present, ModelValue.NewMNode(item), null, appendStep(path, "SubmodelElementCollection", i.ToString()), parentKindOpt);
                    i++;
                }
            }
        }

        /// <summary>Second pass: one model value as an AAS submodel element. A list item has no
        /// name; its concept comes in place of the parent kind.</summary>
        internal static JVal fjw(HashSet<string> seen, Dictionary<string, FSharpList<Tuple<string, string>>> paths, ModelValue value, FSharpOption<string> nameOpt, FSharpList<Tuple<string, string>> path, FSharpOption<string> parentKindOpt)
        {
            value = expressionGraphOf(value);
            string concept;
            if (value is ModelValue.MNode asNode) concept = asNode.item.nodeKind;
            else if (nameOpt != null) concept = fieldConceptOf(parentKindOpt, nameOpt.Value);
            else concept = parentKindOpt.Value;
            seen.Add(concept);
            var head = new List<Tuple<string, JVal>>();
            head.Add(Tuple.Create("modelType", JVal.NewJStr(modelTypeOfValue(value))));
            if (nameOpt != null) head.Add(Tuple.Create("idShort", JVal.NewJStr(nameOpt.Value)));
            head.Add(Tuple.Create("semanticId", semanticRef(concept)));
            switch (value.Tag)
            {
                case 0:
                    head.Add(Tuple.Create("valueType", JVal.NewJStr(stringValueTypeOf(concept))));
                    head.Add(Tuple.Create("value", JVal.NewJStr(((ModelValue.MString)value).item)));
                    break;
                case 1:
                    head.Add(Tuple.Create("valueType", JVal.NewJStr("xs:boolean")));
                    head.Add(Tuple.Create("value", JVal.NewJStr(((ModelValue.MBool)value).item ? "true" : "false")));
                    break;
                case 2:
                    head.Add(Tuple.Create("valueType", JVal.NewJStr("xs:int")));
                    head.Add(Tuple.Create("value", JVal.NewJStr(((ModelValue.IntValue)value).item.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                    break;
                case 3:
                {
                    string uid = ((ModelValue.MRef)value).item;
                    if (!paths.TryGetValue(uid, out FSharpList<Tuple<string, string>> keys))
                        throw new InvalidOperationException(string.Concat("MELRONOR-C008 Unresolved reference UID: ", uid));
                    head.Add(Tuple.Create("value", JVal.NewJObj(ListModule.OfArray(new[] {
                        Tuple.Create("type", JVal.NewJStr("ModelReference")),
                        Tuple.Create("keys", keysToJArr(keys))
                    }))));
                    break;
                }
                case 4:
                {
                    TypedPropVal p = ((ModelValue.MTypedProp)value).item;
                    head.Add(Tuple.Create("valueType", JVal.NewJStr(p.ValueType)));
                    head.Add(Tuple.Create("value", JVal.NewJStr(p.Value)));
                    break;
                }
                case 5:
                {
                    RangeVal r = ((ModelValue.MRange)value).item;
                    head.Add(Tuple.Create("valueType", JVal.NewJStr(r.ValueType)));
                    if (r.MinOpt != null) head.Add(Tuple.Create("min", JVal.NewJStr(r.MinOpt.Value)));
                    if (r.MaxOpt != null) head.Add(Tuple.Create("max", JVal.NewJStr(r.MaxOpt.Value)));
                    break;
                }
                case 6:
                {
                    PropListVal pl = ((ModelValue.MPropList)value).item;
                    string itemConcept = listItemConceptOf(concept);
                    seen.Add(itemConcept);
                    head.AddRange(listHeader(itemConcept, "Property"));
                    head.Add(Tuple.Create("valueTypeListElement", JVal.NewJStr(pl.ValueTypeListElement)));
                    head.Add(Tuple.Create("value", JVal.NewJArr(ListModule.MapIndexed(new ElementBuilder(seen, paths, path), pl.Items))));
                    break;
                }
                case 7:
                {
                    ModelNode node = ((ModelValue.MNode)value).item;
                    head.Add(Tuple.Create("value", JVal.NewJArr(ListModule.Map(new ModelValueConverter(seen, paths, path, node), node.nodeFields))));
                    break;
                }
                case 8:
                {
                    FSharpList<ModelNode> nodes = ((ModelValue.MNodeList)value).item;
                    // The items' own kind names the list members; an empty list takes the member
                    // concept of the list concept.
                    string itemConcept = nodes.IsEmpty ? listItemConceptOf(concept) : nodes.Head.nodeKind;
                    seen.Add(itemConcept);
                    head.AddRange(listHeader(itemConcept, "SubmodelElementCollection"));
                    head.Add(Tuple.Create("value", JVal.NewJArr(ListModule.MapIndexed(new IndexedNodeBuilder(seen, paths, path, itemConcept), nodes))));
                    break;
                }
                case 9:
                {
                    FSharpList<string> refs = ((ModelValue.MRefList)value).item;
                    string itemConcept = listItemConceptOf(concept);
                    seen.Add(itemConcept);
                    head.AddRange(listHeader(itemConcept, "ReferenceElement"));
                    head.Add(Tuple.Create("value", JVal.NewJArr(ListModule.MapIndexed(new IndexedItemBuilder(seen, paths, path, itemConcept), refs))));
                    break;
                }
            }
            return JVal.NewJObj(ListModule.OfSeq(head));
        }

        internal static IEnumerable<Tuple<string, JVal>> listHeader(string itemConcept, string itemModelType)
        {
            yield return Tuple.Create("orderRelevant", JVal.NewJBool(true));
            yield return Tuple.Create("semanticIdListElement", semanticRef(itemConcept));
            yield return Tuple.Create("typeValueListElement", JVal.NewJStr(itemModelType));
        }

        internal sealed partial class ElementBuilder
        {
            /// <summary>Item i of a typed property list, as a Property of the list's member concept.</summary>
            public override JVal Invoke(int i, TypedPropVal p)
            {
                string listConcept = ListModule.Last(path).Item2;
                return fjw(concepts, paths, ModelValue.NewMTypedProp(p), null, appendStep(path, "Property", i.ToString()), FSharpOption<string>.Some(listItemConceptOf(listConcept)));
            }
        }

        internal sealed partial class IndexedItemBuilder
        {
            /// <summary>Item i of a reference list, as a ReferenceElement to the uid.</summary>
            public override JVal Invoke(int i, string uid) =>
                fjw(concepts, paths, ModelValue.NewMRef(uid), null, appendStep(path, "ReferenceElement", i.ToString()), FSharpOption<string>.Some(itemKind));
        }

        internal sealed partial class IndexedNodeBuilder
        {
            /// <summary>Item i of a node list, as a collection without idShort.</summary>
            public override JVal Invoke(int i, ModelNode n) =>
                fjw(concepts, paths, ModelValue.NewMNode(n), null, appendStep(path, "SubmodelElementCollection", i.ToString()), FSharpOption<string>.Some(itemKind));
        }

        /// <summary>The submodel object with the semanticId of its concept after its idShort.</summary>
        internal static JVal fju(HashSet<string> seen, FSharpList<Tuple<string, JVal>> fields, string concept)
        {
            seen.Add(concept);
            var outFields = new List<Tuple<string, JVal>>();
            foreach (Tuple<string, JVal> f in fields)
            {
                outFields.Add(f);
                if (f.Item1 == "idShort") outFields.Add(Tuple.Create("semanticId", semanticRef(concept)));
            }
            return JVal.NewJObj(ListModule.OfSeq(outFields));
        }

        internal static string supplPathOf(string fileName) => "/aasx/files/" + Path.GetFileName(fileName);

        /// <summary>ModelInfo/Artifacts: one Artifact for the original source file, with its
        /// package path, SHA-256 and size.</summary>
        internal static JVal fjx(string fileName, byte[] sourceBytes, HashSet<string> seen, Dictionary<string, FSharpList<Tuple<string, string>>> present, Unit unitVar)
        {
            Func<string, string, string, JVal> prop = (name, valueType, v) =>
            {
                seen.Add(name);
                return JVal.NewJObj(ListModule.OfArray(new[] {
                    Tuple.Create("modelType", JVal.NewJStr("Property")),
                    Tuple.Create("idShort", JVal.NewJStr(name)),
                    Tuple.Create("semanticId", semanticRef(name)),
                    Tuple.Create("valueType", JVal.NewJStr(valueType)),
                    Tuple.Create("value", JVal.NewJStr(v))
                }));
            };
            seen.Add("DigitalFile");
            JVal file = JVal.NewJObj(ListModule.OfArray(new[] {
                Tuple.Create("modelType", JVal.NewJStr("File")),
                Tuple.Create("idShort", JVal.NewJStr("DigitalFile")),
                Tuple.Create("semanticId", semanticRef("DigitalFile")),
                Tuple.Create("contentType", JVal.NewJStr(Ds2ContentType)),
                Tuple.Create("value", JVal.NewJStr(supplPathOf(fileName)))
            }));
            seen.Add("Artifact");
            JVal artifact = JVal.NewJObj(ListModule.OfArray(new[] {
                Tuple.Create("modelType", JVal.NewJStr("SubmodelElementCollection")),
                Tuple.Create("semanticId", semanticRef("Artifact")),
                Tuple.Create("value", JVal.NewJArr(ListModule.OfArray(new[] {
                    prop("Role", "xs:string", "OriginalSource"),
                    file,
                    prop("DigestMethod", "xs:string", "SHA-256"),
                    prop("DigestValue", "xs:string", EquipmentLifecycleSubmodels.sha256HexBytes(sourceBytes)),
                    prop("SizeBytes", "xs:long", sourceBytes.Length.ToString(System.Globalization.CultureInfo.InvariantCulture))
                })))
            }));
            seen.Add("Artifacts");
            var fields = new List<Tuple<string, JVal>> {
                Tuple.Create("modelType", JVal.NewJStr("SubmodelElementList")),
                Tuple.Create("idShort", JVal.NewJStr("Artifacts")),
                Tuple.Create("semanticId", semanticRef("Artifacts"))
            };
            fields.AddRange(listHeader("Artifact", "SubmodelElementCollection"));
            fields.Add(Tuple.Create("value", JVal.NewJArr(FSharpList<JVal>.Cons(artifact, FSharpList<JVal>.Empty))));
            return JVal.NewJObj(ListModule.OfSeq(fields));
        }

        /// <summary>One IEC 61360 concept description per concept name, in ordinal name order.</summary>
        internal static FSharpList<JVal> buildConceptDescriptions(HashSet<string> seen)
        {
            var names = new List<string>(seen);
            names.Sort(StringComparer.Ordinal);
            var result = new List<JVal>();
            foreach (string name in names)
            {
                var fields = new List<Tuple<string, JVal>> {
                    Tuple.Create("modelType", JVal.NewJStr("ConceptDescription")),
                    Tuple.Create("id", JVal.NewJStr(conceptId(name))),
                    Tuple.Create("idShort", JVal.NewJStr(toIecShortName(name)))
                };
                FSharpOption<ConceptEntry> entry = MapModule.TryFind(name, conceptDictionary);
                if (entry != null)
                {
                    Func<string, string, JVal> langString = (lang, text) => JVal.NewJObj(ListModule.OfArray(new[] {
                        Tuple.Create("language", JVal.NewJStr(lang)), Tuple.Create("text", JVal.NewJStr(text)) }));
                    JVal content = JVal.NewJObj(ListModule.OfArray(new[] {
                        Tuple.Create("modelType", JVal.NewJStr("DataSpecificationIec61360")),
                        Tuple.Create("preferredName", JVal.NewJArr(FSharpList<JVal>.Cons(langString("en", name), FSharpList<JVal>.Empty))),
                        Tuple.Create("definition", JVal.NewJArr(FSharpList<JVal>.Cons(langString("ko", entry.Value.Definition), FSharpList<JVal>.Empty))),
                        Tuple.Create("dataType", JVal.NewJStr(iec61360DataTypeOfForm(entry.Value.Form)))
                    }));
                    JVal spec = JVal.NewJObj(ListModule.OfArray(new[] {
                        Tuple.Create("dataSpecification", JVal.NewJObj(ListModule.OfArray(new[] {
                            Tuple.Create("type", JVal.NewJStr("ExternalReference")),
                            Tuple.Create("keys", JVal.NewJArr(FSharpList<JVal>.Cons(JVal.NewJObj(ListModule.OfArray(new[] {
                                Tuple.Create("type", JVal.NewJStr("GlobalReference")),
                                Tuple.Create("value", JVal.NewJStr("https://admin-shell.io/DataSpecificationTemplates/DataSpecificationIec61360/3/0"))
                            })), FSharpList<JVal>.Empty)))
                        }))),
                        Tuple.Create("dataSpecificationContent", content)
                    }));
                    fields.Add(Tuple.Create("embeddedDataSpecifications", JVal.NewJArr(FSharpList<JVal>.Cons(spec, FSharpList<JVal>.Empty))));
                }
                result.Add(JVal.NewJObj(ListModule.OfSeq(fields)));
            }
            return ListModule.OfSeq(result);
        }

        /// <summary>
        /// Dictionary walk of one submodel: gathers every concept name into `seen`, checks each
        /// element against its concept form and enumeration, the value and ElementUid formats, and
        /// for the owners of the field table the required fields and their concepts.
        /// </summary>
        internal static void fjt(JVal environment, HashSet<string> seen, FSharpMap<string, string> expected, FSharpMap<string, string> expectedFields, FSharpRef<FSharpMap<string, FSharpMap<string, Tuple<string, string>>>> presents, JVal element)
        {
            string concept = conceptNameOfSemantic(jProp("semanticId", element));
            seen.Add(concept);
            string modelType = jStr("modelType", element);
            FSharpOption<ConceptEntry> entry = MapModule.TryFind(concept, conceptDictionary);
            if (entry != null && !MatchesFormSpec(environment, element, entry.Value.Form))
                throw new InvalidOperationException(string.Concat("MELRONOR-C005 Element does not match concept form: ", concept));
            if (modelType == "Property")
            {
                string value = jStr("value", element);
                FSharpOption<FSharpSet<string>> allowed = MapModule.TryFind(concept, enums);
                if (allowed != null && !allowed.Value.Contains(value))
                    throw new InvalidOperationException(string.Concat("MELRONOR-C007 ", concept));
                FSharpOption<string> idShort = tryJStr("idShort", element);
                FSharpOption<string> pattern = idShort != null ? MapModule.TryFind(idShort.Value, expected) : null;
                if (pattern != null && !Regex.IsMatch(value, pattern.Value))
                    throw new InvalidOperationException(string.Concat("MELRONOR-C005 Invalid value format: ", idShort.Value));
            }
            if (modelType == "SubmodelElementList")
                seen.Add(conceptNameOfSemantic(jProp("semanticIdListElement", element)));
            if (modelType == "SubmodelElementCollection" || modelType == "Submodel")
            {
                FSharpMap<string, JVal> children = fieldsOfElement(element);
                FSharpOption<string> uidPattern = MapModule.TryFind(concept, expectedFields);
                FSharpOption<JVal> uidEl = MapModule.TryFind("ElementUid", children);
                if (uidPattern != null && uidEl != null && !Regex.IsMatch(jStr("value", uidEl.Value), uidPattern.Value))
                    throw new InvalidOperationException(string.Concat("MELRONOR-C005 Invalid ElementUid on ", concept));
                FSharpOption<FSharpMap<string, Tuple<string, string>>> rows = MapModule.TryFind(concept, presents.contents);
                if (rows != null)
                {
                    foreach (KeyValuePair<string, Tuple<string, string>> row in rows.Value)
                    {
                        FSharpOption<JVal> child = MapModule.TryFind(row.Key, children);
                        if (child == null)
                        {
                            if (row.Value.Item2 == "1")
                                throw new InvalidOperationException(string.Concat("MELRONOR-C002 Missing required fields on ", concept, ": ", row.Key));
                        }
                        else if (!string.Equals(conceptNameOfSemantic(jProp("semanticId", child.Value)), row.Value.Item1))
                        {
                            throw new InvalidOperationException(string.Concat("MELRONOR-C005 Field concept mismatch: ", concept, "/", row.Key));
                        }
                    }
                }
            }
            foreach (JVal child in ChildElementsOf(element))
            {
                fjt(environment, seen, expected, expectedFields, presents, child);
            }
        }

        /// <summary>
        /// The sequence submodel must list exactly one OriginalSource artifact, and its digest,
        /// method and size must be those of the source bytes the package was built from.
        /// </summary>
        internal static void checkEngineeringDocuments(JVal environment, byte[] sourceBytes)
        {
            JVal sequence = ListModule.Find(IsSequenceControlData.instance, jArr("submodels", environment));
            JVal artifacts = fieldsOfElement(fieldsOfElement(sequence)["ModelInfo"])["Artifacts"];
            FSharpList<JVal> items = jArr("value", artifacts);
            FSharpList<string> roles = ListModule.Map(ReadRoleValue.instance, items);
            if (ListModule.Length(ListModule.Filter(IsOriginalSourceName.instance, roles)) != 1)
                throw new InvalidOperationException("MELRONOR-C005 Expected exactly one OriginalSource artifact");
            JVal original = ListModule.Find(FSharpFunc<JVal, bool>.FromConverter(a => IsOriginalSourceName.instance.Invoke(ReadRoleValue.instance.Invoke(a))), items);
            FSharpMap<string, JVal> f = fieldsOfElement(original);
            if (!string.Equals(jStr("value", f["DigestMethod"]), "SHA-256")
                || !string.Equals(jStr("value", f["DigestValue"]), EquipmentLifecycleSubmodels.sha256HexBytes(sourceBytes))
                || !string.Equals(jStr("value", f["SizeBytes"]), sourceBytes.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)))
            {
                throw new InvalidOperationException("MELRONOR-C005 OriginalSource artifact digest or size mismatch");
            }
        }

        /// <summary>
        /// The AASX (OPC zip) of the environment: aasx/data.json plus the original source at the
        /// path its DigitalFile names.
        /// </summary>
        internal static byte[] buildAasxBytes(JVal environment, string fileName, byte[] sourceBytes)
        {
            var utf8NoBom = new UTF8Encoding(false);
            string supplPart = supplPathOf(fileName).TrimStart('/');
            FSharpList<string> suppl = FSharpList<string>.Cons(supplPart, FSharpList<string>.Empty);
            FSharpList<Tuple<string, byte[]>> entries = ListModule.OfArray(new[] {
                Tuple.Create("[Content_Types].xml", utf8NoBom.GetBytes(AasxPackageEngine.buildOpcContentTypesXmlForEntries(suppl))),
                Tuple.Create("_rels/.rels", utf8NoBom.GetBytes(AasxPackageEngine.buildDsRootRelsXml())),
                Tuple.Create("aasx/aasx-origin", utf8NoBom.GetBytes("Intentionally empty.\n")),
                Tuple.Create("aasx/_rels/aasx-origin.rels", utf8NoBom.GetBytes(AasxPackageEngine.buildSingleJsonOriginRelsXml())),
                Tuple.Create("aasx/_rels/data.json.rels", utf8NoBom.GetBytes(AasxPackageEngine.buildSpecSupplRelsXml(suppl))),
                Tuple.Create("aasx/data.json", utf8NoBom.GetBytes(serializeJVal(environment))),
                Tuple.Create(supplPart, sourceBytes)
            });
            return AasxPackageEngine.createDeterministicZip(entries);
        }

        /// <summary>
        /// The SDF ZIP: the strict and the canonical DS2 text, the sealed SDF JSON and a manifest
        /// with the project identity, the hashes, the build commit and the loss hints.
        /// </summary>
        internal static byte[] buildSdfZipBytes(string projectName, string projectUid, string strictDs2, string canonicalDs2, string sourceSha256Lower, string canonicalSha256Lower, string buildCommit, bool sdfLoss, FSharpList<string> lossHints, SdfDocument sdf, ControlProjectIr ir)
        {
            var utf8NoBom = new UTF8Encoding(false);
            var hints = new JsonArray();
            foreach (string h in lossHints) hints.Add(JsonValue.Create(h));
            var manifest = new JsonObject
            {
                ["specId"] = SpecId,
                ["profile"] = Profile,
                ["projectName"] = projectName,
                ["projectUid"] = projectUid,
                ["sourceSha256"] = sourceSha256Lower,
                ["canonicalDs2Sha256"] = canonicalSha256Lower,
                ["compilerBuildCommit"] = buildCommit,
                ["ds2SdfLoss"] = sdfLoss,
                ["sdfLossHints"] = hints,
                ["entries"] = new JsonArray("source.ds2", "canonical.ds2", "sealed_sdf.json")
            };
            FSharpList<Tuple<string, byte[]>> entries = ListModule.OfArray(new[] {
                Tuple.Create("manifest.json", utf8NoBom.GetBytes(manifest.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }) + "\n")),
                Tuple.Create("source.ds2", utf8NoBom.GetBytes(strictDs2)),
                Tuple.Create("canonical.ds2", utf8NoBom.GetBytes(canonicalDs2)),
                Tuple.Create("sealed_sdf.json", utf8NoBom.GetBytes(AasxPackageEngine.buildFallbackSealedSdfJson(strictDs2, sdf, ir)))
            });
            return AasxPackageEngine.createDeterministicZip(entries);
        }
    }
}

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        /// <summary>
        /// The project model of a strict DS2 v2 source: the source's own tokens parsed into the
        /// deferred node builders (flow bodies through ParseSystemBody, alias apis), work uids
        /// taken from the lowered IR, and every raw uid written with the "uid_" prefix.
        /// Products, variables, observations, block apis and arrays are read into the model's own
        /// nodes; what the model does not hold (exit, addresses) stops the build.
        /// </summary>
        internal static ModelNode buildProjectModelFromDs2(string strictDs2, SdfDocument sdf, ControlProjectIr ir)
        {
            CoreEngine.Tok[] raw = CoreEngine.tokenizeInternal(strictDs2, false, new List<Diagnostic>());
            var tokenList = new List<AasToken>();
            foreach (CoreEngine.Tok t in raw)
            {
                // The tokenizer splits the ST operator '<>' into '<' and '>'; adjacent they are one.
                AasToken prev = tokenList.Count > 0 ? tokenList[tokenList.Count - 1] : null;
                if (t.Val == ">" && prev != null && prev.Category == "<" && prev.Line3 == t.Line && prev.Column + 1 == t.Column)
                {
                    tokenList[tokenList.Count - 1] = new AasToken("OP", "<>", prev.Line3, prev.Column);
                    continue;
                }
                string kind = t.Kind == "OP" && Regex.IsMatch(t.Val, "^[0-9]+\\.[0-9]+$") ? "FLOAT" : t.Kind;
                tokenList.Add(new AasToken(kind, t.Val, t.Line, t.Column));
            }
            AasToken[] tokens = tokenList.ToArray();
            AasToken eof = new AasToken("EOF", "<eof>", 0, 0);
            var pos = new FSharpRef<int>(0);
            ExpectToken(tokens, eof, pos, "ds2");
            ExpectToken(tokens, eof, pos, "v2");
            ExpectToken(tokens, eof, pos, ";");
            ExpectToken(tokens, eof, pos, "project");
            string pName = ExpectName(tokens, eof, pos, null);
            ExpectToken(tokens, eof, pos, "{");

            var tokenFieldTypes = new Dictionary<string, string>(StringComparer.Ordinal);
            var compilerWorkUids = new Dictionary<Tuple<string, string, string>, string>();
            var workQidsByUid = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (IrWork w in ir.Works)
            {
                compilerWorkUids[Tuple.Create(w.SystemInstanceId, w.FlowName, w.QualifiedId)] = w.Uid;
                workQidsByUid[w.Uid] = w.QualifiedId;
            }
            var varUids = new Dictionary<Tuple<string, string>, string>();
            var obsUids = new Dictionary<Tuple<string, string>, string>();
            var apiUids = new Dictionary<Tuple<string, string>, string>();
            var workUidBySysFlowName = new Dictionary<Tuple<string, string, string>, string>();
            var workArrayDims = new Dictionary<Tuple<string, string, string>, FSharpList<AstDim>>();
            var activeNames = new List<string>();
            var systemBuilders = new List<FSharpFunc<Unit, ModelNode>>();
            var systemUidsByName = new Dictionary<string, List<string>>(StringComparer.Ordinal);
            var prodUids = new Dictionary<string, string>(StringComparer.Ordinal);
            // A scalar type word leads a declaration unless ':', '=' or ';' follows it (then it is the name).
            Func<string> leadingType = () => MapModule.ContainsKey(PeekToken(tokens, eof, pos, null).Category, xsdTypes) && PeekTokenAhead(tokens, eof, pos, 1).Category != ":" && PeekTokenAhead(tokens, eof, pos, 1).Category != "=" && PeekTokenAhead(tokens, eof, pos, 1).Category != ";" ? ExpectName(tokens, eof, pos, null) : null;
            Func<string> unsupported = () =>
            {
                AasToken t = PeekToken(tokens, eof, pos, null);
                throw new InvalidOperationException(string.Format("MELRONOR-C023 The AAS projection does not read '{0}' at line {1}:{2}", t.Category, t.Line3, t.Column));
            };
            while (!IsTokenText(tokens, pos, "}"))
            {
                if (IsTokenText(tokens, pos, "active"))
                {
                    ExpectToken(tokens, eof, pos, "active");
                    activeNames.Add(ExpectName(tokens, eof, pos, null));
                    while (IsTokenText(tokens, pos, ","))
                    {
                        ExpectToken(tokens, eof, pos, ",");
                        activeNames.Add(ExpectName(tokens, eof, pos, null));
                    }
                    ExpectToken(tokens, eof, pos, ";");
                }
                else if (IsTokenText(tokens, pos, "product"))
                {
                    ExpectToken(tokens, eof, pos, "product");
                    string prName = ExpectName(tokens, eof, pos, null);
                    string prPath = pName + "." + prName;
                    var fields = new List<ModelNode>();
                    if (IsTokenText(tokens, pos, "{"))
                    {
                        ExpectToken(tokens, eof, pos, "{");
                        while (!IsTokenText(tokens, pos, "}"))
                        {
                            bool exclude = IsTokenText(tokens, pos, "exclude");
                            if (exclude) ExpectToken(tokens, eof, pos, "exclude");
                            string declared = leadingType();
                            string fName = ExpectName(tokens, eof, pos, null);
                            if (declared == null && IsTokenText(tokens, pos, ":"))
                            {
                                ExpectToken(tokens, eof, pos, ":");
                                declared = ExpectName(tokens, eof, pos, null);
                            }
                            TypedPropVal init = null;
                            if (IsTokenText(tokens, pos, "="))
                            {
                                ExpectToken(tokens, eof, pos, "=");
                                init = ParseTypedValue(tokens, eof, pos, declared == null ? null : FSharpOption<string>.Some(declared));
                            }
                            ExpectToken(tokens, eof, pos, ";");
                            // An untyped field takes its initial value's type, else int32 as token references do.
                            string dataType = declared ?? (init != null ? init.Ds2TypeName : "int32");
                            tokenFieldTypes[fName] = dataType;
                            var fieldProps = new List<Tuple<string, ModelValue>> { Tuple.Create("Exclude", ModelValue.NewMBool(exclude)), Tuple.Create("DataType", ModelValue.NewMString(dataType)) };
                            if (init != null) fieldProps.Add(Tuple.Create("InitialValue", ModelValue.NewMTypedProp(init)));
                            if (declared != null) fieldProps.Add(Tuple.Create("DeclaredType", ModelValue.NewMString(declared)));
                            fields.Add(mkNamed("ProductField", CoreEngine.computeUid("token_field", prPath + "." + fName), fName, ListModule.OfSeq(fieldProps)));
                        }
                        ExpectToken(tokens, eof, pos, "}");
                    }
                    if (IsTokenText(tokens, pos, ";")) ExpectToken(tokens, eof, pos, ";");
                    prodUids[prName] = CoreEngine.computeUid("product", prPath);
                    ModelNode product = mkNamed("Product", prodUids[prName], prName, FSharpList<Tuple<string, ModelValue>>.Cons(Tuple.Create("Fields", ModelValue.NewMNodeList(ListModule.OfSeq(fields))), FSharpList<Tuple<string, ModelValue>>.Empty));
                    systemBuilders.Add(new FirstMemberNodeBuilder(new PassThroughNodeBuilder(product)));
                }
                else if (IsTokenText(tokens, pos, "system"))
                {
                    ExpectToken(tokens, eof, pos, "system");
                    string sysBase = ExpectName(tokens, eof, pos, null);
                    FSharpList<AstDim> sysDims = ParseArrayDims(tokens, eof, pos, null);
                    if (IsTokenText(tokens, pos, "active") || IsTokenText(tokens, pos, "passive")) pos.contents = pos.contents + 1;
                    if (!IsTokenText(tokens, pos, "{")) unsupported();
                    // An arrayed system is one System per instance, each reading the same body under its
                    // instance name, with the array fields of SubmodelArrayBuilder.
                    FSharpList<Tuple<FSharpMap<string, int>, string, FSharpList<Tuple<string, ModelValue>>>> instances = sysDims.IsEmpty
                        ? ListModule.Singleton(Tuple.Create(MapModule.Empty<string, int>(), sysBase, FSharpList<Tuple<string, ModelValue>>.Empty))
                        : ListModule.Map(new ArrayIndexMapper(sysBase, formatDims(sysDims)), expandCoords(sysDims));
                    int bodyStart = pos.contents;
                    systemUidsByName[sysBase] = new List<string>();
                    foreach (var inst in instances)
                    {
                        pos.contents = bodyStart;
                        string sysName = inst.Item2;
                        ExpectToken(tokens, eof, pos, "{");
                        string sysPath = pName + "." + sysName;
                        var members = new List<FSharpFunc<Unit, ModelNode>>();
                        while (!IsTokenText(tokens, pos, "}"))
                        {
                            bool isOrigin = IsTokenText(tokens, pos, "origin");
                            if (isOrigin) ExpectToken(tokens, eof, pos, "origin");
                            if (IsTokenText(tokens, pos, "flow"))
                            {
                                ExpectToken(tokens, eof, pos, "flow");
                                string flName = ExpectName(tokens, eof, pos, null);
                                ExpectToken(tokens, eof, pos, "{");
                                FSharpFunc<Unit, FSharpList<ModelNode>> body = ParseSystemBody(tokens, eof, pName, tokenFieldTypes, compilerWorkUids, workQidsByUid, varUids, obsUids, apiUids, workUidBySysFlowName, workArrayDims, pos, sysName, sysName, inst.Item1, flName);
                                ExpectToken(tokens, eof, pos, "}");
                                members.Add(new FlowNodeThunk(new FSharpRef<bool>(isOrigin), flName, CoreEngine.computeUid("flow", sysPath + "." + flName), body));
                            }
                            else if (!isOrigin && IsTokenText(tokens, pos, "api") && PeekTokenAhead(tokens, eof, pos, 2).Category == "=")
                            {
                                ExpectToken(tokens, eof, pos, "api");
                                string aName = ExpectName(tokens, eof, pos, null);
                                ExpectToken(tokens, eof, pos, "=");
                                bool isReset = IsTokenText(tokens, pos, "reset");
                                if (isReset) ExpectToken(tokens, eof, pos, "reset");
                                FSharpList<QuerySegment> target = ParseQualifiedName(tokens, eof, pos, null);
                                FSharpOption<FSharpList<QuerySegment>> endOpt = null;
                                if (IsTokenText(tokens, pos, ".."))
                                {
                                    ExpectToken(tokens, eof, pos, "..");
                                    endOpt = FSharpOption<FSharpList<QuerySegment>>.Some(ParseQualifiedName(tokens, eof, pos, null));
                                }
                                ExpectToken(tokens, eof, pos, ";");
                                string aUid = CoreEngine.computeUid("api", sysPath + "." + aName);
                                apiUids[Tuple.Create(sysName, aName)] = aUid;
                                members.Add(new AliasApiNodeBuilder(workUidBySysFlowName, sysName, inst.Item1, aName, aUid, isReset, target, endOpt));
                            }
                            else if (!isOrigin && IsTokenText(tokens, pos, "api") && PeekTokenAhead(tokens, eof, pos, 2).Category == "{")
                            {
                                ExpectToken(tokens, eof, pos, "api");
                                string aName = ExpectName(tokens, eof, pos, null);
                                ExpectToken(tokens, eof, pos, "{");
                                var mList = new List<Tuple<string, FSharpOption<FSharpList<QuerySegment>>, FSharpOption<string>>>();
                                while (!IsTokenText(tokens, pos, "}"))
                                {
                                    // The member keyword (command, observe or product) is its MemberKind.
                                    string mKind = ExpectName(tokens, eof, pos, null);
                                    if (IsTokenText(tokens, pos, "=")) ExpectToken(tokens, eof, pos, "=");
                                    mList.Add(mKind == "product"
                                        ? Tuple.Create(mKind, (FSharpOption<FSharpList<QuerySegment>>)null, FSharpOption<string>.Some(ExpectName(tokens, eof, pos, null)))
                                        : Tuple.Create(mKind, FSharpOption<FSharpList<QuerySegment>>.Some(ParseQualifiedName(tokens, eof, pos, null)), (FSharpOption<string>)null));
                                    ExpectToken(tokens, eof, pos, ";");
                                }
                                ExpectToken(tokens, eof, pos, "}");
                                string aUid = CoreEngine.computeUid("api", sysPath + "." + aName);
                                apiUids[Tuple.Create(sysName, aName)] = aUid;
                                members.Add(new ApiProductThunk(workUidBySysFlowName, prodUids, sysName, inst.Item1, aName, aUid, ListModule.OfSeq(mList)));
                            }
                            else if (!isOrigin && IsTokenText(tokens, pos, "variable"))
                            {
                                ExpectToken(tokens, eof, pos, "variable");
                                string vType = leadingType();
                                string vName = ExpectName(tokens, eof, pos, null);
                                if (vType == null)
                                {
                                    vType = "bool";
                                    if (IsTokenText(tokens, pos, ":"))
                                    {
                                        ExpectToken(tokens, eof, pos, ":");
                                        vType = ExpectName(tokens, eof, pos, null);
                                    }
                                }
                                if (!IsTokenText(tokens, pos, "=")) unsupported();
                                ExpectToken(tokens, eof, pos, "=");
                                TypedPropVal init = ParseTypedValue(tokens, eof, pos, FSharpOption<string>.Some(vType));
                                var vFields = new List<Tuple<string, ModelValue>> { Tuple.Create("DataType", ModelValue.NewMString(vType)), Tuple.Create("InitialValue", ModelValue.NewMTypedProp(init)) };
                                // A VarAttr block "{ writable b; min n; max n; }" gives Writable and Bounds.
                                if (IsTokenText(tokens, pos, "{"))
                                {
                                    ExpectToken(tokens, eof, pos, "{");
                                    FSharpOption<string> vMin = null, vMax = null;
                                    while (!IsTokenText(tokens, pos, "}"))
                                    {
                                        string attr = ExpectName(tokens, eof, pos, null);
                                        if (attr == "writable") vFields.Add(Tuple.Create("Writable", ModelValue.NewMBool(ParseTypedValue(tokens, eof, pos, null).ValueText == "true")));
                                        else if (attr == "min") vMin = FSharpOption<string>.Some(ParseNumber(tokens, eof, pos, null).Item1);
                                        else vMax = FSharpOption<string>.Some(ParseNumber(tokens, eof, pos, null).Item1);
                                        ExpectToken(tokens, eof, pos, ";");
                                    }
                                    ExpectToken(tokens, eof, pos, "}");
                                    if (vMin != null || vMax != null) vFields.Add(Tuple.Create("Bounds", ModelValue.NewMRange(new RangeVal(xsdTypes[vType], vType, vMin, vMax))));
                                }
                                else ExpectToken(tokens, eof, pos, ";");
                                string vUid = CoreEngine.computeUid("variable", sysPath + "." + vName);
                                varUids[Tuple.Create(sysName, vName)] = vUid;
                                members.Add(new FirstMemberNodeBuilder(new PassThroughNodeBuilder(mkNamed("Variable", vUid, vName, ListModule.OfSeq(vFields)))));
                            }
                            else if (!isOrigin && IsTokenText(tokens, pos, "observe"))
                            {
                                ExpectToken(tokens, eof, pos, "observe");
                                string oName = ExpectName(tokens, eof, pos, null);
                                // The model holds no observation type, so only the default ': bool' is read.
                                if (IsTokenText(tokens, pos, ":") && PeekTokenAhead(tokens, eof, pos, 1).Category == "bool") pos.contents = pos.contents + 2;
                                string oUid = CoreEngine.computeUid("observe", sysPath + "." + oName);
                                obsUids[Tuple.Create(sysName, oName)] = oUid;
                                if (IsTokenText(tokens, pos, "{"))
                                {
                                    ExpectToken(tokens, eof, pos, "{");
                                    FSharpFunc<Unit, FSharpList<ModelNode>> block = ParseFlowNodes(tokens, eof, pName, tokenFieldTypes, workQidsByUid, varUids, obsUids, apiUids, pos, true, sysName, null, null, inst.Item1);
                                    ExpectToken(tokens, eof, pos, "}");
                                    members.Add(new BlockObservationBuilder(oName, oUid, block));
                                }
                                else
                                {
                                    if (!IsTokenText(tokens, pos, "=")) unsupported();
                                    ExpectToken(tokens, eof, pos, "=");
                                    bool ofVariable = IsTokenText(tokens, pos, "variable") && PeekTokenAhead(tokens, eof, pos, 1).Category == ".";
                                    FSharpList<QuerySegment> target = ParseQualifiedName(tokens, eof, pos, null);
                                    ExpectToken(tokens, eof, pos, ";");
                                    members.Add(ofVariable && target.Length == 2
                                        ? new ObservationAliasThunk(varUids, sysName, oName, oUid, target.Tail.Head.SegmentName)
                                        : new FlowAliasObservationBuilder(workUidBySysFlowName, sysName, inst.Item1, oName, oUid, target));
                                }
                            }
                            else
                            {
                                unsupported();
                            }
                        }
                        ExpectToken(tokens, eof, pos, "}");
                        string sysUid = CoreEngine.computeUid("system", sysPath);
                        systemUidsByName[sysBase].Add(sysUid);
                        systemBuilders.Add(new SubmodelArrayBuilder(sysName, sysUid, inst.Item3, members));
                    }
                }
                else
                {
                    unsupported();
                }
            }
            ExpectToken(tokens, eof, pos, "}");
            // Every declaration is parsed before any builder runs, so references may point forward.
            var systems = new List<ModelNode>();
            foreach (FSharpFunc<Unit, ModelNode> b in systemBuilders) systems.Add(b.Invoke(null));
            var activeRefs = new List<string>();
            foreach (string n in activeNames) activeRefs.AddRange(systemUidsByName[n]);
            ModelNode project = ordered(
                mkNamed("Project", sdf.Project.Uid, pName, FSharpList<Tuple<string, ModelValue>>.Cons(Tuple.Create("ActiveSystems", ModelValue.NewMRefList(ListModule.OfSeq(activeRefs))), FSharpList<Tuple<string, ModelValue>>.Empty)),
                ListModule.OfSeq(systems), projectLists);
            project = assignExprUids("root", project);
            var mapping = MapModule.Empty<string, string>();
            foreach (ModelNode n in walkModel(project))
            {
                FSharpOption<string> uid = tryGetStringField("ElementUid", n);
                if (uid != null && Regex.IsMatch(uid.Value, "^[0-9a-f]{32}$")) mapping = mapping.Add(uid.Value, "uid_" + uid.Value);
            }
            return rebindUids(mapping, project);
        }
    }
}
