/*
 * Turns the element tree of a submodel into JSON objects in the AAS element shape, one JsonObject
 * per node. elementToIdtaJsonWithContext branches on the node kind. Each branch calls
 * AddElementCommonJson for modelType, idShort, displayName and semantic ids, then
 * AddQualifiersToJson, then writes the fields for that kind, and recurses into collection and list
 * children. While recursing it passes down a parent idShort scope and a parent concept key,
 * computed by ResolveIdShortScope and ResolveConceptScope, plus a list flag and the list's element
 * semantic id, so a child's semantics depend on where it sits. ApplyKnownSubmodelAdministration
 * separately writes administration data onto a submodel object whose semantic id matches a fixed
 * set.
 */
namespace Melronor.Aas
{
    using System;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using System.Text.Json.Nodes;

    public static partial class AasType2Model
    {
        /// <summary>
        /// Writes into o the fields that every element kind shares, in a fixed order. The semantic
        /// id is chosen by this priority: a non-blank semOpt, then, for a list child only, the
        /// parent list's non-blank element semantic id, then the id inferred by
        /// resolveTemplateElementSemantics. For example, a list child with semOpt null and
        /// parentListSemOpt Some "A" gets semanticId A, even when the template inferred a different
        /// id.
        /// </summary>
        internal static void AddElementCommonJson(string smSem, FSharpOption<string> parentIdShortOpt, FSharpOption<string> parentConceptOpt, bool isListChild, FSharpOption<string> parentListSemOpt, JsonObject o, string modelType, string idShort, FSharpOption<string> dOpt, FSharpOption<string> semOpt)
        {
            var scopedIdShort = makeScopedIdShort("Elem", idShort);
            o["modelType"] = JsonValue.Create(modelType);
            // List children get no idShort; only non-list elements write the scoped name.
            if (isListChild)
            {
            }
            else
            {
                o["idShort"] = JsonValue.Create(scopedIdShort);
            }
            // displayName is written only when buildDisplayNameJson returns Some; None leaves the
            // key absent.
            var displayNameJsonOpt = buildDisplayNameJson(dOpt);
            if (displayNameJsonOpt != null)
            {
                var dNameJson = displayNameJsonOpt.Value;
                o["displayName"] = dNameJson;
            }
            // Resolution uses the scoped idShort written above, not the raw one; Item1 is the
            // inferred semantic id and Item2 the supplemental key groups.
            var tupled = resolveTemplateElementSemantics(smSem, parentIdShortOpt, parentConceptOpt, scopedIdShort);
            var seqRefKeys = tupled.Item2;
            var inferredSem = tupled.Item1;
            // A blank or whitespace explicit id counts as None, so it falls through to the list or
            // inferred id instead of producing an empty semanticId.
            FSharpOption<string> semOptNorm = null;
            if (semOpt != null)
            {
                var s = semOpt.Value;
                if (!string.IsNullOrWhiteSpace(s))
                {
                    semOptNorm = FSharpOption<string>.Some(s);
                }
            }
            FSharpOption<string> explicitSemForListChild = null;
            // The parent list's element id applies only when the caller gave no usable id of its
            // own.
            if (isListChild && semOptNorm == null && parentListSemOpt != null)
            {
                var parentListSemRaw = parentListSemOpt.Value;
                if (!string.IsNullOrWhiteSpace(parentListSemRaw))
                    explicitSemForListChild = FSharpOption<string>.Some(parentListSemRaw);
            }
            var chosenSemOpt = semOptNorm != null ? semOptNorm : (explicitSemForListChild != null ? explicitSemForListChild : inferredSem);
            // With no explicit, list or inferred id, semanticId is left out entirely.
            if (chosenSemOpt != null)
            {
                var chosenSem = chosenSemOpt.Value;
                o["semanticId"] = buildExternalSemanticIdJson(chosenSem);
            }

            FSharpList<FSharpList<string>> allSeqRefs;
            // For list children whose scoped idShort begins with "Zone", the inferred id is kept
            // as an extra one-key supplemental group whenever the chosen id differs from it.
            // Example: inferred S, chosen L from the parent list, and no existing group that
            // SingleItemListMatcher matches against S gives the groups seqRefKeys followed by [S].
            // If S equals L, or a matching group already exists, the groups stay unchanged.
            if (isListChild && scopedIdShort.StartsWith("Zone", StringComparison.Ordinal))
            {
                if (inferredSem != null && chosenSemOpt != null)
                {
                    var selfSem = inferredSem.Value;
                    var chosenSem = chosenSemOpt.Value;
                    if (!string.Equals(selfSem, chosenSem, StringComparison.Ordinal)
                        && !ListModule.Exists(new SingleItemListMatcher(selfSem), seqRefKeys))
                    {
                        allSeqRefs = ListModule.Append(seqRefKeys, FSharpList<FSharpList<string>>.Cons(FSharpList<string>.Cons(selfSem, FSharpList<string>.Empty), FSharpList<FSharpList<string>>.Empty));
                    }
                    else
                    {
                        allSeqRefs = seqRefKeys;
                    }
                }
                else
                {
                    allSeqRefs = seqRefKeys;
                }
            }
            else
            {
                allSeqRefs = seqRefKeys;
            }
            var seqRefsArr = buildExternalRefKeyGroupsJson(allSeqRefs);
            // supplementalSemanticIds is written only when at least one group exists, so an empty
            // array never appears.
            if (seqRefsArr.Count > 0) o["supplementalSemanticIds"] = seqRefsArr;
        }

        /// <summary>
        /// Computes the idShort scope passed down to children. If an ancestor scope is
        /// UserAnnotations, or this element's scoped idShort is UserAnnotations, the result stays
        /// UserAnnotations, so every descendant shares that one scope. Otherwise the scope is the
        /// element's own scoped idShort. The option comparison is structural, so Some of an equal
        /// string matches.
        /// </summary>
        internal static FSharpOption<string> ResolveIdShortScope(FSharpOption<string> parentIdShortOpt, string idShort)
        {
            var scopedIdShort = makeScopedIdShort("Elem", idShort);
            var idShort0 = scopedIdShort;
            if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(parentIdShortOpt, FSharpOption<string>.Some("UserAnnotations")) || string.Equals(idShort0, "UserAnnotations")) return FSharpOption<string>.Some("UserAnnotations");
            return FSharpOption<string>.Some(idShort0);
        }

        /// <summary>
        /// Applies the same pinning rule to the concept key. The child's key comes from
        /// resolveSequenceControlConceptKeyWithParent, but a UserAnnotations parent key or child
        /// key forces UserAnnotations for the whole subtree.
        /// </summary>
        internal static FSharpOption<string> ResolveConceptScope(FSharpOption<string> parentConceptOpt, string idShort)
        {
            var scopedIdShort = makeScopedIdShort("Elem", idShort);
            var childConcept = AasxSemantics.resolveSequenceControlConceptKeyWithParent(parentConceptOpt, scopedIdShort);
            if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(parentConceptOpt, FSharpOption<string>.Some("UserAnnotations")) || string.Equals(childConcept, "UserAnnotations"))
                return FSharpOption<string>.Some("UserAnnotations");
            return FSharpOption<string>.Some(childConcept);
        }

        // Full version with isListChild flag — also receives parentIdShort, parentConceptOpt, and parentListSemOpt for sub-element SM/CD annotation.
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
        internal static JsonObject elementToIdtaJsonWithContext(string smSem, string smKind, FSharpOption<string> parentIdShortOpt, FSharpOption<string> parentConceptOpt, bool isListChild, FSharpOption<string> parentListSemOpt, AasElementNode el)
        {
            // JsonObject keeps insertion order, so each branch calls AddElementCommonJson before
            // its qualifiers and value fields, which fixes the property order of the output.
            var o = new JsonObject();
            // Computed once from the submodel's semantic id and handed to every qualifier call in
            // this subtree through the recursion.
            var isFileCdData = AasxSemantics.isSequenceControlDataSemanticUri(smSem);
            if (el is AasElementNode.AasProp prop)
            {
                var valueType = prop._valueType;
                var value = prop._valueStr;
                var idShort = prop._idShort;
                var displayLabel = prop._displayLabel;
                // Property nodes pass no explicit semantic id here, so their id comes from the
                // parent list or from the template.
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "Property", idShort, displayLabel, null);
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), FSharpList<Tuple<string, string, string>>.Empty);
                o["valueType"] = JsonValue.Create(valueType.AsString);
                // A null value becomes an empty string, so value is always present on a Property.
                o["value"] = JsonValue.Create(value ?? "");
                return o;
            }

            if (el is AasElementNode.AasMlp mlp)
            {
                var values = mlp._values;
                var idShort = mlp._idShort;
                var displayLabel = mlp._displayLabel;
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "MultiLanguageProperty", idShort, displayLabel, null);
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), FSharpList<Tuple<string, string, string>>.Empty);
                var langJsonArr = new JsonArray();
                var list = values;
                var tailMlp = list.TailOrNull;
                // An F# list ends in an empty node whose TailOrNull is null, so this loop visits
                // each element once and stops at the empty node; the child loops below use the
                // same pattern.
                while (tailMlp != null)
                {
                    var langText = list.HeadOrDefault;
                    var textValue = langText.Item2;
                    var lang = langText.Item1;
                    var langObj = new JsonObject();
                    // A blank language tag defaults to en, and null text becomes an empty string.
                    langObj["language"] = JsonValue.Create(string.IsNullOrWhiteSpace(lang) ? "en" : lang);
                    langObj["text"] = JsonValue.Create(textValue ?? "");
                    langJsonArr.Add(langObj);
                    list = tailMlp;
                    tailMlp = list.TailOrNull;
                }
                // An MLP with no entries leaves value out.
                if (langJsonArr.Count > 0) o["value"] = langJsonArr;
                return o;
            }

            if (el is AasElementNode.AasRef reference)
            {
                var target = reference._targetId;
                var refType = reference._refType;
                var idShort = reference._idShort;
                var displayLabel = reference._displayLabel;
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "ReferenceElement", idShort, displayLabel, null);
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), FSharpList<Tuple<string, string, string>>.Empty);
                o["value"] = buildModelRefJson(refType, target);
                return o;
            }

            if (el is AasElementNode.AasRefFull refFull)
            {
                var semanticIdOpt = refFull._semanticIdOpt;
                var referredSemanticIdOpt = refFull._referredSemanticIdOpt;
                var refType = refFull._refType;
                var keys = refFull._keys;
                var idShort = refFull._idShort;
                var displayLabel = refFull._displayLabel;
                // Unlike the plain reference branch, this one passes the node's own semantic id,
                // so a non-blank one wins over list and template ids.
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "ReferenceElement", idShort, displayLabel, semanticIdOpt);
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), FSharpList<Tuple<string, string, string>>.Empty);
                o["value"] = buildFullRefJson(refType, referredSemanticIdOpt, keys);
                return o;
            }

            if (el is AasElementNode.AasRel rel)
            {
                var semanticIdOpt = rel._semanticIdOpt;
                var secondKeys = rel._secondKeys;
                var idShort = rel._idShort;
                var firstKeys = rel._firstKeys;
                var displayLabel = rel._displayLabel;
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "RelationshipElement", idShort, displayLabel, semanticIdOpt);
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), FSharpList<Tuple<string, string, string>>.Empty);
                // Both ends of the relationship are written as model references with no referred
                // semantic id.
                o["first"] = buildFullRefJson("ModelReference", null, firstKeys);
                o["second"] = buildFullRefJson("ModelReference", null, secondKeys);
                return o;
            }

            if (el is AasElementNode.AasOper oper)
            {
                var idShort = oper._idShort;
                var displayLabel = oper._displayLabel;
                // An Operation gets only the common fields and qualifiers; no variables are
                // written.
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "Operation", idShort, displayLabel, null);
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), FSharpList<Tuple<string, string, string>>.Empty);
                return o;
            }

            if (el is AasElementNode.AasFile file)
            {
                var sha256 = file._sha256;
                var rfc = file._rfc8089Uri;
                var idShort = file._idShort;
                var displayLabel = file._displayLabel;
                var ct = file._contentType;
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "File", idShort, displayLabel, null);
                FSharpList<Tuple<string, string, string>> filePairs;
                // A non-blank hash goes to the qualifier writer as one extra (name, type, value)
                // triple; a blank hash adds nothing.
                if (string.IsNullOrWhiteSpace(sha256))
                    filePairs = FSharpList<Tuple<string, string, string>>.Empty;
                else
                    filePairs = FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("sha256", "xs:string", sha256), FSharpList<Tuple<string, string, string>>.Empty);
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), filePairs);
                o["contentType"] = JsonValue.Create(ct);
                o["value"] = JsonValue.Create(rfc);
                return o;
            }

            if (el is AasElementNode.AasSmc smc)
            {
                var idShort = smc._idShort;
                var displayLabel = smc._displayLabel;
                var children = smc._children;
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "SubmodelElementCollection", idShort, displayLabel, null);
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), FSharpList<Tuple<string, string, string>>.Empty);
                // The scopes for the children come from this collection's own position, so nesting
                // inside UserAnnotations carries down to every level.
                var uaSemId = ResolveIdShortScope(parentIdShortOpt, idShort);
                var uaParentConceptForChildren = ResolveConceptScope(parentConceptOpt, idShort);
                // An empty children list leaves value absent.
                if (children.TailOrNull != null)
                {
                    var childArr = new JsonArray();
                    // Siblings pass through ensureUniqueSiblings before they are serialized. Each
                    // child is converted as a non-list element with no list semantic id.
                    var deduped = ensureUniqueSiblings(children);
                    var tail = deduped.TailOrNull;
                    while (tail != null)
                    {
                        var child = deduped.HeadOrDefault;
                        childArr.Add(elementToIdtaJsonWithContext(smSem, smKind, uaSemId, uaParentConceptForChildren, false, null, child));
                        deduped = tail;
                        tail = deduped.TailOrNull;
                    }
                    o["value"] = childArr;
                }
                return o;
            }

            if (el is AasElementNode.AasSmcQual smcQual)
            {
                var qs = smcQual._qualifiers;
                var idShort = smcQual._idShort;
                var displayLabel = smcQual._displayLabel;
                var children = smcQual._children;
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "SubmodelElementCollection", idShort, displayLabel, null);
                // This collection variant passes its own qualifier triples instead of the empty
                // list; apart from that it matches the plain collection branch.
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), qs);
                var uaSemId = ResolveIdShortScope(parentIdShortOpt, idShort);
                var uaParentConceptForChildren = ResolveConceptScope(parentConceptOpt, idShort);
                if (children.TailOrNull != null)
                {
                    var childArr = new JsonArray();
                    var deduped = ensureUniqueSiblings(children);
                    var tail = deduped.TailOrNull;
                    while (tail != null)
                    {
                        var child = deduped.HeadOrDefault;
                        childArr.Add(elementToIdtaJsonWithContext(smSem, smKind, uaSemId, uaParentConceptForChildren, false, null, child));
                        deduped = tail;
                        tail = deduped.TailOrNull;
                    }
                    o["value"] = childArr;
                }
                return o;
            }

            if (el is AasElementNode.AasSml sml)
            {
                var typeValueListElement = sml._typeValueListElement;
                var valueTypeListElementOpt = sml._valueTypeListElementOpt;
                var semanticIdOpt = sml._semanticIdOpt;
                var semanticIdListElementOpt = sml._semanticIdListElementOpt;
                var qs = sml._qualifiers;
                var orderRelevant = sml._orderRelevant;
                var idShort = sml._idShort;
                var displayLabel = sml._displayLabel;
                var children = sml._children;
                AddElementCommonJson(smSem, parentIdShortOpt, parentConceptOpt, isListChild, parentListSemOpt, o, "SubmodelElementList", idShort, displayLabel, semanticIdOpt);
                AddQualifiersToJson(smKind, parentConceptOpt, o, isFileCdData, makeScopedIdShort("Elem", idShort), qs);
                var uaSemId = ResolveIdShortScope(parentIdShortOpt, idShort);
                var uaParentConceptForChildren = ResolveConceptScope(parentConceptOpt, idShort);
                // orderRelevant is always written, even when false.
                o["orderRelevant"] = JsonValue.Create(orderRelevant);
                // The list's element semantic id is written only when present and non-blank. The
                // raw option is still forwarded to the children below, and AddElementCommonJson
                // ignores a blank value there.
                if (semanticIdListElementOpt != null)
                {
                    var elementSem = semanticIdListElementOpt.Value;
                    if (!string.IsNullOrWhiteSpace(elementSem))
                        o["semanticIdListElement"] = buildExternalSemanticIdJson(elementSem);
                }
                // A blank element type defaults to SubmodelElementCollection.
                o["typeValueListElement"] = JsonValue.Create(string.IsNullOrWhiteSpace(typeValueListElement) ? "SubmodelElementCollection" : typeValueListElement);
                if (valueTypeListElementOpt != null)
                {
                    var vt = valueTypeListElementOpt.Value;
                    if (!string.IsNullOrWhiteSpace(vt))
                        o["valueTypeListElement"] = JsonValue.Create(vt);
                }
                if (children.TailOrNull != null)
                {
                    var childArr = new JsonArray();
                    // List children skip ensureUniqueSiblings, and each one is converted with
                    // isListChild true, so it gets no idShort and may inherit the list's element
                    // semantic id.
                    var list = children;
                    var tail = list.TailOrNull;
                    while (tail != null)
                    {
                        var child = list.HeadOrDefault;
                        childArr.Add(elementToIdtaJsonWithContext(smSem, smKind, uaSemId, uaParentConceptForChildren, true, semanticIdListElementOpt, child));
                        list = tail;
                        tail = list.TailOrNull;
                    }
                    o["value"] = childArr;
                }
                return o;
            }

            // Any remaining node is expected to be raw JSON; the direct cast throws
            // InvalidCastException for any other kind.
            var rawObj = ((AasElementNode.AasRawJson)el)._rawObj;
            // The stored object is deep-cloned, so removing idShort or adding the result to a
            // parent array leaves the node's own object unchanged; a JsonNode that already has a
            // parent cannot be added to another.
            var copy = rawObj.DeepClone().AsObject();
            // Raw objects inside a list lose idShort, matching the rule in AddElementCommonJson.
            if (isListChild) copy.Remove("idShort");
            return copy;
        }

        /// <summary>
        /// Overwrites administration on a submodel object whose semantic id matches one of a fixed
        /// set, giving version, revision and a template id. Some matches also replace
        /// supplementalSemanticIds with a single external reference. An id that matches no branch
        /// leaves smObj unchanged. Branches are tested in order, so the exact comparisons run
        /// before the prefix check at the end. sem must not be null, because the last test calls
        /// StartsWith on it.
        /// </summary>
        internal static void ApplyKnownSubmodelAdministration(JsonObject smObj, string sem, Unit unitVar)
        {
            if (string.Equals(sem, "0173-1#01-AHF578#003") || string.Equals(sem, "https://admin-shell.io/vdi/2770/1/0/Documentation"))
            {
                // Either of the two documentation ids gets version 2, revision 0, and also a
                // supplemental reference to the second of them.
                smObj["administration"] = buildAdministrationJson("2", "0", FSharpOption<string>.Some("https://admin-shell.io/idta/SubmodelTemplate/HandoverDocumentation/2/0"));
                smObj["supplementalSemanticIds"] = buildExternalRefListJson(FSharpList<string>.Cons("https://admin-shell.io/vdi/2770/1/0/Documentation", FSharpList<string>.Empty));
            }
            else if (string.Equals(sem, "https://admin-shell.io/idta/MaintenanceInstructions/1/0"))
            {
                smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://admin-shell.io/idta/SubmodelTemplate/MaintenanceInstructions/1/0"));
            }
            else if (string.Equals(sem, "https://admin-shell.io/idta/PredictiveMaintenance/1/0"))
            {
                smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://admin-shell.io/idta/SubmodelTemplate/PredictiveMaintenance/1/0"));
            }
            else if (string.Equals(sem, "https://vallezo.com/smt/DigitalProductPassport/1/0/DigitalProductPassport") || string.Equals(sem, "https://vallezo.com/smt/DigitalProductPassport/1/0/Template"))
            {
                // Both matching ids map to the same template id, and the supplemental reference
                // replaces any value already present.
                smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://vallezo.com/smt/DigitalProductPassport/1/0/Template"));
                smObj["supplementalSemanticIds"] = buildExternalRefListJson(FSharpList<string>.Cons("https://admin-shell.io/idta/DigitalProductPassport/1/0/DigitalProductPassport", FSharpList<string>.Empty));
            }
            else if (string.Equals(sem, "https://vallezo.com/smt/ManufacturingGenealogyAndQuality/1/0/ManufacturingGenealogyAndQuality") || string.Equals(sem, "https://vallezo.com/smt/ManufacturingGenealogyAndQuality/1/0/Template"))
            {
                smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://vallezo.com/smt/ManufacturingGenealogyAndQuality/1/0/Template"));
            }
            else if (sem.StartsWith("https://admin-shell.io/idta/CarbonFootprint/", StringComparison.Ordinal))
            {
                // Any id with this prefix gets version 1, revision 0, whatever follows the prefix.
                smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://admin-shell.io/IDTA-02023-1-0"));
            }
        }
    }
}
