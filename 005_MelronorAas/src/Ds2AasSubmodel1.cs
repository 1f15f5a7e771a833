/*
 * Gathers the identifiers, schema tables and node helpers of the DS2 AAS submodel mapping into one
 * static partial class. Constants fix the spec id, profile, AAS version, concept URN prefix and
 * content type, while the properties forward lookup tables from AasRepositoryHelpers.SchemaTables.
 * The get helpers search a node's field list by key and check the ModelValue case tag. setField,
 * setDefaultField and mkNode return nodes rather than altering the one passed in. mkTypedProp and
 * mkPropList turn lexical strings into typed values whose XSD type comes from xsdTypes.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        public const string SpecId = "DS2-AAS-SUBMODEL-1";

        public const string Profile = "melronor-aas/1.0";

        public const string AasVersion = "3.2";

        /// <summary>
        /// conceptId uses this prefix to build a fallback id for any name missing from
        /// submodelConcepts.
        /// </summary>
        public const string ConceptPrefix = "urn:melronor:aas:concept:1:";

        public const string LegacySmtConceptPrefixV1 = "https://vendor.example/smt/SequenceControlData/1/0/";

        public const string LegacyConceptPrefixV2 = "https://vendor.example/smt/SequenceControlData/2/0/";

        public const string LegacySmtTemplateIdUri = "https://vendor.example/smt/SequenceControlData/1/0/Template";

        public const string SourceArtifactKey = "SequenceControlData/ModelInfo/OriginalSource";

        public const string Ds2ContentType = "text/plain;charset=utf-8";

        /// <summary>
        /// These properties are expression-bodied, so every read fetches the table from
        /// SchemaTables again. An indexer lookup on these F# maps throws KeyNotFoundException when
        /// the key is missing, as listElement and mkTypedProp rely on.
        /// </summary>
        public static FSharpMap<string, string> xsdTypes => AasRepositoryHelpers.SchemaTables.TypeToXsd;

        public static FSharpMap<string, string> ds2ByXsd => AasRepositoryHelpers.SchemaTables.XsdToType;

        public static FSharpMap<string, string> submodelConcepts => AasRepositoryHelpers.SchemaTables.SchemaUrns;

        public static FSharpMap<string, string> conceptById => AasRepositoryHelpers.SchemaTables.ConceptIdMap;

        public static FSharpList<Tuple<string, string, string, string>> fieldRows => AasRepositoryHelpers.SchemaTables.PropertyRows;

        public static FSharpMap<string, Ds2AasSubmodel1.ConceptEntry> conceptDictionary => AasRepositoryHelpers.SchemaTables.ConceptEntries;

        public static FSharpMap<string, FSharpSet<string>> enums => AasRepositoryHelpers.SchemaTables.ConceptEnumValues;

        public static FSharpMap<Tuple<string, string>, string> fieldConcepts => AasRepositoryHelpers.SchemaTables.FieldNameMap;

        /// <summary>
        /// Extracts the element type from a concept's Kind2 string of the form SML&lt;...&gt;. The
        /// concept must exist in conceptDictionary, or the lookup throws before the form is
        /// checked.
        /// </summary>
        public static string listElement(string concept)
        {
            var form = conceptDictionary[concept].Kind2;
            if (form.StartsWith("SML<", StringComparison.Ordinal) && form.EndsWith(">", StringComparison.Ordinal))
            {
                // Drops the four-character "SML<" prefix and the closing '>'. "SML<Step>" has
                // length 9, so Substring(4, 4) gives "Step", and "SML<>" gives an empty string.
                return form.Substring(4, form.Length - 5);
            }
            else throw new System.InvalidOperationException(
              string.Format("Expected SML<...> form for concept '{0}', got '{1}'", concept, form));
        }

        /// <summary>
        /// Falls back to ConceptPrefix + name when the name has no entry in submodelConcepts. For
        /// example, an unmapped "Step" becomes "urn:melronor:aas:concept:1:Step".
        /// </summary>
        public static string conceptId(string name)
        {
            var result = MapModule.TryFind<string, string>(name, submodelConcepts);
            var defaultArg = ConceptPrefix + name;
            // An F# None option is null in C#, so null here means the name has no mapping.
            if (result == null)
            {
                return defaultArg;
            }
            else return result.Value;
        }

        /// <summary>
        /// Formats only the part before the first '[' with formatIdent and keeps the rest verbatim.
        /// "Step[3]" becomes formatIdent("Step") + "[3]", and a name with no '[' is formatted
        /// whole.
        /// </summary>
        public static string formatInstance(string name)
        {
            var openParen = name.IndexOf('[');
            if (openParen == -1)
            {
                return formatIdent(name);
            }

            var head = name.Substring(0, openParen);
            var tail = name.Substring(openParen + 1);
            return formatIdent(head) + "[" + tail;
        }

        /// <summary>
        /// Returns the value of the first field that FieldKeyMatcher picks, or null (None) when
        /// none does. Every typed getter below builds on this lookup.
        /// </summary>
        public static FSharpOption<ModelValue> tryGetField(string key, ModelNode n) => ListModule.TryPick<Tuple<string, ModelValue>, ModelValue>(new FieldKeyMatcher(key), n.nodeFields);

        /// <summary>
        /// The required getters throw when the field is missing or holds a different ModelValue
        /// case, naming the node kind in the message. The Tag numbers select the union case, and 0
        /// is MString here.
        /// </summary>
        public static string getStringField(string key, ModelNode n)
        {
            var matchValue = tryGetField(key, n);
            if (matchValue != null)
            {
                var value = matchValue.Value;
                if (value.Tag == 0)
                {
                    var s = ((ModelValue.MString)value).item;
                    return s;
                }
            }

            throw new Exception(string.Format("Missing or non-string field '{0}' on '{1}'", key, n.nodeKind));
        }

        /// <summary>
        /// Returns null (None) instead of throwing, both when the field is absent and when it is
        /// not a string, so callers cannot tell the two cases apart.
        /// </summary>
        public static FSharpOption<string> tryGetStringField(string key, ModelNode n)
        {
            var matchValue = tryGetField(key, n);
            if (matchValue != null)
            {
                var value = matchValue.Value;
                if (value.Tag == 0)
                {
                    var s = ((ModelValue.MString)value).item;
                    return FSharpOption<string>.Some(s);
                }
            }

            return null;
        }

        /// <summary>
        /// Tag 1 selects MBool, and any other case or a missing key throws.
        /// </summary>
        public static bool getBoolField(string key, ModelNode n)
        {
            var matchValue = tryGetField(key, n);
            if (matchValue != null)
            {
                var value = matchValue.Value;
                if (value.Tag == 1)
                {
                    var b = ((ModelValue.MBool)value).item;
                    return b;
                }
            }

            throw new Exception(string.Format("Missing or non-bool field '{0}' on '{1}'", key, n.nodeKind));
        }

        /// <summary>
        /// Tag 2 selects IntValue, and any other case or a missing key throws.
        /// </summary>
        public static int getIntField(string key, ModelNode n)
        {
            var matchValue = tryGetField(key, n);
            if (matchValue != null)
            {
                var value = matchValue.Value;
                if (value.Tag == 2)
                {
                    var i = ((ModelValue.IntValue)value).item;
                    return i;
                }
            }

            throw new Exception(string.Format("Missing or non-int field '{0}' on '{1}'", key, n.nodeKind));
        }

        /// <summary>
        /// Returns the raw reference string of an MRef (tag 3). tryGetRefField below is the
        /// non-throwing form with the same tag check.
        /// </summary>
        public static string getRefField(string key, ModelNode n)
        {
            var matchValue = tryGetField(key, n);
            if (matchValue != null)
            {
                var value = matchValue.Value;
                if (value.Tag == 3)
                {
                    var r = ((ModelValue.MRef)value).item;
                    return r;
                }
            }

            throw new Exception(string.Format("Missing or non-ref field '{0}' on '{1}'", key, n.nodeKind));
        }

        public static FSharpOption<string> tryGetRefField(string key, ModelNode n)
        {
            var matchValue = tryGetField(key, n);
            if (matchValue != null)
            {
                var value = matchValue.Value;
                if (value.Tag == 3)
                {
                    var r = ((ModelValue.MRef)value).item;
                    return FSharpOption<string>.Some(r);
                }
            }

            return null;
        }

        /// <summary>
        /// Tag 7 selects MNode, and the nested node is returned as stored in the field.
        /// </summary>
        public static ModelNode getNodeField(string key, ModelNode n)
        {
            var matchValue = tryGetField(key, n);
            if (matchValue != null)
            {
                var value = matchValue.Value;
                if (value.Tag == 7)
                {
                    var m = ((ModelValue.MNode)value).item;
                    return m;
                }
            }

            throw new Exception(string.Format("Missing or non-node field '{0}' on '{1}'", key, n.nodeKind));
        }

        /// <summary>
        /// Unlike the single-value getters, a missing key or a value that is not an MNodeList (tag
        /// 8) yields an empty list, so an absent list and an empty one look the same.
        /// </summary>
        public static FSharpList<ModelNode> getNodeListField(string key, ModelNode n)
        {
            var matchValue = tryGetField(key, n);
            if (matchValue != null)
            {
                var value = matchValue.Value;
                if (value.Tag == 8)
                {
                    var ms = ((ModelValue.MNodeList)value).item;
                    return ms;
                }
            }

            return FSharpList<ModelNode>.Empty;
        }

        /// <summary>
        /// Same rule as getNodeListField for MRefList (tag 9): absent or mismatched fields give an
        /// empty list rather than an exception.
        /// </summary>
        public static FSharpList<string> getRefListField(string key, ModelNode n)
        {
            var matchValue = tryGetField(key, n);
            if (matchValue != null)
            {
                var value = matchValue.Value;
                if (value.Tag == 9)
                {
                    var refs = ((ModelValue.MRefList)value).item;
                    return refs;
                }
            }

            return FSharpList<string>.Empty;
        }

        /// <summary>
        /// When FieldExistsPredicate matches any field, FieldReplacer rewrites the entries and list
        /// order is kept. Otherwise (key, value) is appended as the last field. The node kind is
        /// kept, and a new node is returned either way.
        /// </summary>
        public static ModelNode setField(string key, ModelValue value, ModelNode n)
        {
            return ListModule.Exists<Tuple<string, ModelValue>>(new FieldExistsPredicate(key), n.nodeFields)
              ? new ModelNode(
                n.nodeKind,
                ListModule.Map<Tuple<string, ModelValue>, Tuple<string, ModelValue>>(
                  new FieldReplacer(key, value),
                  n.nodeFields))
              : new ModelNode(
                n.nodeKind,
                Operators.op_Append<Tuple<string, ModelValue>>(
                  n.nodeFields,
                  FSharpList<Tuple<string, ModelValue>>.Cons(
                    new Tuple<string, ModelValue>(key, value),
                    FSharpList<Tuple<string, ModelValue>>.Empty)));
        }

        /// <summary>
        /// Returns n itself when FieldAbsentPredicate matches any field. Otherwise it returns a new
        /// node with the same kind and (key, value) appended at the end.
        /// </summary>
        public static ModelNode setDefaultField(string key, ModelValue value, ModelNode n)
        {
            return ListModule.Exists<Tuple<string, ModelValue>>(new FieldAbsentPredicate(key), n.nodeFields)
              ? n
              : new ModelNode(
                n.nodeKind,
                Operators.op_Append<Tuple<string, ModelValue>>(
                  n.nodeFields,
                  FSharpList<Tuple<string, ModelValue>>.Cons(
                    new Tuple<string, ModelValue>(key, value),
                    FSharpList<Tuple<string, ModelValue>>.Empty)));
        }

        /// <summary>
        /// When a uid is given, the built node's field list starts with an ElementUid string field,
        /// followed by fields in their given order. With no uid, fields are used as they are.
        /// </summary>
        public static ModelNode mkNode(
          string kind,
          FSharpOption<string> uidOpt,
          FSharpList<Tuple<string, ModelValue>> fields)
        {
            FSharpList<Tuple<string, ModelValue>> uidField;
            if (uidOpt == null)
            {
                uidField = FSharpList<Tuple<string, ModelValue>>.Empty;
            }
            else
            {
                var u = uidOpt.Value;
                uidField = FSharpList<Tuple<string, ModelValue>>.Cons(
                  new Tuple<string, ModelValue>("ElementUid", ModelValue.NewMString(u)),
                  FSharpList<Tuple<string, ModelValue>>.Empty);
            }

            return new ModelNode(kind, Operators.op_Append<Tuple<string, ModelValue>>(uidField, fields));
        }

        /// <summary>
        /// The ds2Type must be a key of xsdTypes, or the lookup throws before any normalisation
        /// happens.
        /// </summary>
        public static TypedPropVal mkTypedProp(string lexical, string ds2Type)
        {
            var xsd = xsdTypes[ds2Type];
            string normalized;
            // Only the bool type is normalised. "true" and "True" become "true", and every other
            // lexical form, such as "TRUE", "1" or an empty string, becomes "false". Other types
            // keep the lexical text unchanged.
            if (string.Equals(ds2Type, "bool"))
            {
                if (string.Equals(lexical, "true") || string.Equals(lexical, "True"))
                {
                    normalized = "true";
                }
                else normalized = "false";
            }
            else normalized = lexical;
            return new TypedPropVal(xsd, normalized, ds2Type);
        }

        /// <summary>
        /// Looks up the XSD type once for the whole list and maps each lexical value through
        /// TypedPropMapper with the same ds2Type. An empty input list gives a PropListVal with no
        /// items.
        /// </summary>
        public static PropListVal mkPropList(string ds2Type, FSharpList<string> lexicalValues)
        {
            return new PropListVal(
              xsdTypes[ds2Type],
              ds2Type,
              ListModule.Map<string, TypedPropVal>(new TypedPropMapper(ds2Type), lexicalValues));
        }

        /// <summary>
        /// Six further name maps follow, each forwarded from a SchemaTables collection under a
        /// local name.
        /// </summary>
        public static FSharpMap<string, string> guardLists => AasRepositoryHelpers.SchemaTables.InteractionCollections;

        public static FSharpMap<string, string> workLists => AasRepositoryHelpers.SchemaTables.ChildCollectionNames;

        public static FSharpMap<string, string> observationLists => AasRepositoryHelpers.SchemaTables.ListMemberCollections;

        public static FSharpMap<string, string> systemLists => AasRepositoryHelpers.SchemaTables.SystemCollectionNames;

        public static FSharpMap<string, string> flowLists => AasRepositoryHelpers.SchemaTables.ZoneCollectionNames;

        public static FSharpMap<string, string> projectLists => AasRepositoryHelpers.SchemaTables.ProjectCollectionNames;
    }
}
