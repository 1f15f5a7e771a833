/*
 * Checks a whole model tree against per-kind field tables and per-kind value rules, and throws an
 * InvalidOperationException carrying a MELRONOR code at the first rule that fails. It first
 * flattens the tree with walkModel and builds an ElementUid index, byUid, which later reference
 * checks pass to ResolveNode. It then folds fieldRows into allowed-field and required-field maps
 * keyed by node kind. Next, one loop over every node applies field-set checks, then kind-specific
 * checks that read the shared enums and xsdTypes tables. renderProjectToDs2 is called only after
 * every node has passed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        /// AAS Submodel1 field-row and typed-value validation.
        public static void validateModel(ModelNode model)
        {
            // The walk is materialized into an F# list because it is read twice: once by the uid
            // filter below and once by the main validation loop.
            FSharpList<ModelNode> nodes = SeqModule.ToList<ModelNode>(walkModel(model));
            // Only nodes that pass ModelNodeFieldCheck enter the uid index, so ResolveNode can
            // only be given the uids of these nodes.
            FSharpList<ModelNode> uidNodes = ListModule.Filter<ModelNode>(ModelNodeFieldCheck.Instance, nodes);

            // Ordinal comparison makes keys case- and culture-sensitive, so "W1" and "w1" count as
            // different uids and are not duplicates.
            var byUid = new Dictionary<string, ModelNode>(StringComparer.Ordinal);
            foreach (ModelNode uidNode in uidNodes)
            {
                // The key is read with getStringField, so every node kept by the filter must carry
                // an ElementUid string field.
                string duplicateCandidate = getStringField("ElementUid", uidNode);
                // The first node with a given uid is stored; any later node with the same uid is
                // rejected here. For example, uids [a, b, a] throw C001 on the third node.
                if (byUid.ContainsKey(duplicateCandidate))
                {
                    throw new InvalidOperationException("MELRONOR-C001 Duplicate ElementUid: " + duplicateCandidate);
                }
                // Duplicates have already thrown, so this assignment only ever adds a new key.
                byUid[duplicateCandidate] = uidNode;
            }

            // Rows of these kinds never reach the field tables. A node reporting one of these
            // kinds therefore fails the unsupported-kind check (C002) in the main loop.
            var skippedKinds = new FSharpSet<string>(new[] { "SequenceControlData", "ModelInfo", "EngineeringDocuments", "Artifact", "ExpressionGraph" });
            FSharpMap<string, FSharpSet<string>> allowedFields = MapModule.Empty<string, FSharpSet<string>>();
            FSharpMap<string, FSharpSet<string>> requiredFields = MapModule.Empty<string, FSharpSet<string>>();
            // Each row reads Item1 as the node kind, Item2 as the field name and Item4 as the
            // required flag. Only the exact string "1" makes a field required.
            foreach (Tuple<string, string, string, string> fieldRow in fieldRows)
            {
                string fieldName = fieldRow.Item2;
                string rowKind = fieldRow.Item1;
                string required = fieldRow.Item4;
                if (skippedKinds.Contains(rowKind))
                {
                    continue;
                }

                // Field rows name this kind ExpressionNode while nodes report Expression, so the
                // row kind is renamed before it is used as a key.
                string modelKind = string.Equals(rowKind, "ExpressionNode") ? "Expression" : rowKind;

                // F# maps and sets are immutable. Each row reads the current set, adds one name
                // and stores the result back under the same key, which replaces the old entry.
                FSharpOption<FSharpSet<string>> existingFields = MapModule.TryFind<string, FSharpSet<string>>(modelKind, allowedFields);
                FSharpSet<string> allowedSet = existingFields != null ? existingFields.Value : SetModule.Empty<string>();
                // Example: rows (Work, Name, _, "1") and (Work, Calls, _, "0") give allowed Work =
                // {Calls, Name} and required Work = {Name}.
                allowedFields = allowedFields.Add(modelKind, allowedSet.Add(fieldName));

                existingFields = MapModule.TryFind<string, FSharpSet<string>>(modelKind, requiredFields);
                FSharpSet<string> requiredSet = existingFields != null ? existingFields.Value : SetModule.Empty<string>();
                if (string.Equals(required, "1"))
                {
                    requiredFields = requiredFields.Add(modelKind, requiredSet.Add(fieldName));
                }
                else
                {
                    // An entry is written even for optional fields. This gives every kind in
                    // allowedFields a key in requiredFields, so the requiredFields[kind] lookup in
                    // the loop cannot miss.
                    requiredFields = requiredFields.Add(modelKind, requiredSet);
                }
            }

            // Unary expressions accept only these two operators.
            var unaryOperators = new FSharpSet<string>(new[] { "NOT", "-" });
            // Binary operators are the ExpressionOperator enum without NOT. Remove returns a new
            // set and leaves enums unchanged. If "-" is in that enum, it is valid in both the
            // unary and the binary position.
            FSharpSet<string> binaryOperators = enums["ExpressionOperator"].Remove("NOT");

            // The kind checks below are separate ifs, not an else chain, so one node can meet
            // several of them. A Work meets the Outputs check and the Calls check, and a Call
            // meets the Outputs check and the ApiRef check.
            foreach (ModelNode node in nodes)
            {
                string kind = node.nodeKind;
                // Only kinds that appeared in at least one non-skipped field row are accepted.
                if (!MapModule.ContainsKey<string, FSharpSet<string>>(kind, allowedFields))
                {
                    throw new InvalidOperationException("MELRONOR-C002 Unsupported model kind: " + kind);
                }

                // Field names are collected into a set, so a name that appears twice on one node
                // counts once in the checks below.
                FSharpList<string> fieldNames = ListModule.Map<Tuple<string, ModelValue>, string>(FieldNameSelector2.Instance, node.nodeFields);
                var actualFields = new FSharpSet<string>(fieldNames);

                // Set difference gives the names present but not allowed. For example, actual
                // {ElementUid, Foo} minus allowed {ElementUid, Name} leaves {Foo}, which is
                // reported with %A formatting.
                FSharpSet<string> unexpected = actualFields - allowedFields[kind];
                if (!unexpected.IsEmpty)
                {
                    var format = new PrintfFormat<FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>>, Unit, string, string, Tuple<string, FSharpSet<string>>>("MELRONOR-C002 Unsupported fields on %s: %A");
                    FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>>>(format);
                    string message = FSharpFunc<string, FSharpSet<string>>.InvokeFast<string>(new StringToSetFuncAdapter(formatter), kind, unexpected);
                    throw new InvalidOperationException(message);
                }

                // The reverse difference gives required names that are absent. Fields with row
                // flag "1" must therefore appear on every node of that kind.
                FSharpSet<string> missing = requiredFields[kind] - actualFields;
                if (!missing.IsEmpty)
                {
                    var format = new PrintfFormat<FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>>, Unit, string, string, Tuple<string, FSharpSet<string>>>("MELRONOR-C002 Missing required fields on %s: %A");
                    FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>>>(format);
                    string message = FSharpFunc<string, FSharpSet<string>>.InvokeFast<string>(new MissingFieldsFormatter(formatter), kind, missing);
                    throw new InvalidOperationException(message);
                }

                // A ProductField's DataType must be a key of xsdTypes. A DeclaredType, if present,
                // must equal it exactly.
                if (string.Equals(kind, "ProductField"))
                {
                    string dataType = getStringField("DataType", node);
                    if (!MapModule.ContainsKey<string, string>(dataType, xsdTypes))
                    {
                        throw new InvalidOperationException("MELRONOR-C007 ProductField DataType");
                    }
                    // In C#, an F# None option is null, which is why each optional lookup is
                    // tested against null before .Value is read.
                    FSharpOption<string> declaredType = tryGetStringField("DeclaredType", node);
                    if (declaredType != null && !string.Equals(declaredType.Value, dataType))
                    {
                        throw new InvalidOperationException("MELRONOR-C013 DeclaredType != DataType");
                    }
                    // InitialValue is optional here and is type-checked only when it is an
                    // MTypedProp. Any other ModelValue case is not examined.
                    FSharpOption<ModelValue> initialValue = tryGetField("InitialValue", node);
                    if (initialValue != null && initialValue.Value is ModelValue.MTypedProp typedInitial)
                    {
                        ValidateTypedValue(typedInitial.item, FSharpOption<string>.Some(dataType));
                    }
                }

                if (string.Equals(kind, "Variable"))
                {
                    string dataType = getStringField("DataType", node);
                    FSharpOption<ModelValue> initialValue = tryGetField("InitialValue", node);
                    // Unlike ProductField, a Variable must have an InitialValue, and it must be an
                    // MTypedProp. A missing or differently shaped value throws C002.
                    if (initialValue == null || !(initialValue.Value is ModelValue.MTypedProp typedInitial))
                    {
                        throw new InvalidOperationException("MELRONOR-C002 Variable InitialValue");
                    }
                    ValidateTypedValue(typedInitial.item, FSharpOption<string>.Some(dataType));

                    FSharpOption<ModelValue> bounds = tryGetField("Bounds", node);
                    // Bounds are optional and checked only when they are an MRange. The range's
                    // type name must match DataType, and at least one end must be set: Min null
                    // with Max "10" passes, but both null throws C016.
                    if (bounds != null && bounds.Value is ModelValue.MRange rangeValue)
                    {
                        RangeVal range = rangeValue.item;
                        if (!string.Equals(range.Ds2TypeName, dataType) || (range.MinLiteral == null && range.MaxLiteral == null))
                        {
                            throw new InvalidOperationException("MELRONOR-C016 Variable Bounds");
                        }
                    }
                }

                if (string.Equals(kind, "Expression"))
                {
                    // Each ExpressionKind has an exact field set. Equals on F# sets is structural,
                    // so any extra or missing name fails with C009 even if it passed the table
                    // checks above.
                    string expressionKind = getStringField("ExpressionKind", node);
                    if (string.Equals(expressionKind, "Literal"))
                    {
                        var expectedKeys = new FSharpSet<string>(new[] { "ElementUid", "ExpressionKind", "LiteralValue" });
                        if (!actualFields.Equals(expectedKeys))
                        {
                            throw new InvalidOperationException("MELRONOR-C009 Literal Expression keys");
                        }
                        FSharpOption<ModelValue> literalValue = tryGetField("LiteralValue", node);
                        if (literalValue == null || !(literalValue.Value is ModelValue.MTypedProp typedLiteral))
                        {
                            throw new InvalidOperationException("MELRONOR-C009 LiteralValue");
                        }
                        // Passing None gives ValidateTypedValue no expected type, because a
                        // literal has no DataType field to compare against.
                        ValidateTypedValue(typedLiteral.item, FSharpOption<string>.None);
                    }
                    else if (string.Equals(expressionKind, "Reference"))
                    {
                        var expectedKeys = new FSharpSet<string>(new[] { "ElementUid", "ExpressionKind", "TargetRef" });
                        if (!actualFields.Equals(expectedKeys))
                        {
                            throw new InvalidOperationException("MELRONOR-C009 Reference Expression keys");
                        }
                        string target = getRefField("TargetRef", node);
                        // A reference expression may target only a Variable or an Observation in
                        // the uid index.
                        ResolveNode(byUid, target, new FSharpSet<string>(new[] { "Variable", "Observation" }));
                    }
                    else if (string.Equals(expressionKind, "TokenReference"))
                    {
                        var expectedKeys = new FSharpSet<string>(new[] { "ElementUid", "ExpressionKind", "FieldName", "DataType" });
                        if (!actualFields.Equals(expectedKeys))
                        {
                            throw new InvalidOperationException("MELRONOR-C009 TokenReference Expression keys");
                        }
                        // A token reference needs a DataType listed in xsdTypes and a FieldName
                        // that is neither null nor empty.
                        if (!MapModule.ContainsKey<string, string>(getStringField("DataType", node), xsdTypes) || string.IsNullOrEmpty(getStringField("FieldName", node)))
                        {
                            throw new InvalidOperationException("MELRONOR-C009 TokenReference fields");
                        }
                    }
                    else if (string.Equals(expressionKind, "Unary") || string.Equals(expressionKind, "Binary"))
                    {
                        var expectedKeys = new FSharpSet<string>(new[] { "ElementUid", "ExpressionKind", "Operator", "Operands" });
                        if (!actualFields.Equals(expectedKeys))
                        {
                            throw new InvalidOperationException("MELRONOR-C009 Operator Expression keys");
                        }
                        FSharpList<ModelNode> operands = getNodeListField("Operands", node);
                        // Unary takes exactly one operand and Binary exactly two. For example, a
                        // Binary with three Operands throws C009 before its operator is checked.
                        int expectedCount = string.Equals(expressionKind, "Unary") ? 1 : 2;
                        if (operands.Length != expectedCount)
                        {
                            throw new InvalidOperationException("MELRONOR-C009 Operands count");
                        }
                        string op = getStringField("Operator", node);
                        // The operator set is chosen by arity, so NOT is valid only for Unary
                        // expressions.
                        FSharpSet<string> operators = string.Equals(expressionKind, "Unary") ? unaryOperators : binaryOperators;
                        if (!operators.Contains(op))
                        {
                            throw new InvalidOperationException("MELRONOR-C009 Invalid ExpressionOperator: " + op);
                        }
                    }
                    else
                    {
                        // Any ExpressionKind other than the five handled above is rejected.
                        throw new InvalidOperationException("MELRONOR-C009 Invalid ExpressionKind: " + expressionKind);
                    }
                }

                if (string.Equals(kind, "Duration"))
                {
                    string unit = getStringField("Unit", node);
                    string magnitude = getStringField("Magnitude", node);
                    // The Unit must belong to the Unit enum. The magnitude must be unsigned
                    // decimal digits with an optional fractional part: "12" and "0.5" pass, while
                    // ".5", "1.", "-1" and "1e3" throw C024.
                    if (!enums["Unit"].Contains(unit) || !Regex.IsMatch(magnitude, "^[0-9]+(?:\\.[0-9]+)?$"))
                    {
                        throw new InvalidOperationException("MELRONOR-C024 Invalid Duration");
                    }
                }

                if (string.Equals(kind, "Causal") || string.Equals(kind, "CallCausal"))
                {
                    string causalOperator = getStringField("Operator", node);
                    // A CallCausal may use only ">". A plain Causal may use any CausalOperator
                    // enum value.
                    FSharpSet<string> causalOperators = string.Equals(kind, "CallCausal")
                        ? new FSharpSet<string>(new[] { ">" })
                        : enums["CausalOperator"];
                    if (!causalOperators.Contains(causalOperator))
                    {
                        throw new InvalidOperationException("MELRONOR-C010 Invalid CausalOperator: " + causalOperator);
                    }

                    // The same three rules are applied to the Sources list and then to the Targets
                    // list, so both must be non-empty.
                    foreach (string label in new[] { "Sources", "Targets" })
                    {
                        FSharpList<ModelNode> endpoints = getNodeListField(label, node);
                        if (endpoints.IsEmpty)
                        {
                            throw new InvalidOperationException("MELRONOR-C010 Empty causal endpoints");
                        }
                        string endpointKind = string.Equals(kind, "CallCausal") ? "CallEndpoint" : "WorkEndpoint";
                        // The expected endpoint kind follows from the causal kind: CallEndpoint
                        // for CallCausal and WorkEndpoint for Causal. The check throws if
                        // EndpointKindMatcher, built with that kind, matches any endpoint.
                        if (ListModule.Exists<ModelNode>(new EndpointKindMatcher(endpointKind), endpoints))
                        {
                            throw new InvalidOperationException("MELRONOR-C010 Endpoint kind mismatch");
                        }
                        // For the mutex operator "<|>", each side must hold exactly one endpoint,
                        // and that endpoint's Drop flag must be false.
                        if (string.Equals(causalOperator, "<|>"))
                        {
                            if (endpoints.Length != 1 || getBoolField("Drop", endpoints.Head))
                            {
                                throw new InvalidOperationException("MELRONOR-C011 Mutex endpoint invalid");
                            }
                        }
                    }
                }

                if (string.Equals(kind, "Project"))
                {
                    FSharpList<string> systemRefs = getRefListField("ActiveSystems", node);
                    // ActiveSystems must be non-empty and free of repeats. The distinct count is
                    // compared with the full count, so [s1, s1] throws C027.
                    if (systemRefs.IsEmpty || ListModule.Distinct<string>(systemRefs).Length != systemRefs.Length)
                    {
                        throw new InvalidOperationException("MELRONOR-C027 Invalid ActiveSystems");
                    }
                    // Active systems are looked up through ArraySystemLookup over byUid. Only
                    // those with an ArrayBaseName take part in the contiguity check below.
                    FSharpList<ModelNode> activeSystems = ListModule.Map<string, ModelNode>(new ArraySystemLookup(byUid), systemRefs);
                    FSharpList<ModelNode> declared = getNodeListField("Systems", node);
                    foreach (ModelNode instance in activeSystems)
                    {
                        FSharpOption<string> arrayBaseName = tryGetStringField("ArrayBaseName", instance);
                        if (arrayBaseName == null)
                        {
                            continue;
                        }
                        string expectedName = arrayBaseName.Value;
                        // expected holds the ElementUidSelector2 values of the declared Systems
                        // that pass ArrayBaseNameFilter, kept in their declared order.
                        FSharpList<string> expected = ListModule.Map<ModelNode, string>(ElementUidSelector2.Instance, ListModule.Filter<ModelNode>(new ArrayBaseNameFilter(expectedName), declared));
                        string head = expected.Head;
                        // The search starts from where ExpansionIndexFinder locates the first
                        // expected entry in ActiveSystems.
                        int index = ListModule.FindIndex<string>(new ExpansionIndexFinder(head), systemRefs);
                        // Truncate returns at most expected.Length items, so a slice that runs
                        // past the end comes out shorter and fails the comparison. Example:
                        // expected [a0, a1, a2] with refs [x, a0, a1, a2] gives index 1 and slice
                        // [a0, a1, a2], which passes. With refs [a0, x, a1, a2], the slice is [a0,
                        // x, a1] and throws.
                        FSharpList<string> actual = ListModule.Truncate<string>(expected.Length, ListModule.Skip<string>(index, systemRefs));
                        if (!actual.Equals(expected))
                        {
                            throw new InvalidOperationException("MELRONOR-C027 Array system instances must be contiguous in expansion order");
                        }
                    }
                }

                // This check runs for every node kind and every node-list field, not only for the
                // kinds above.
                foreach (Tuple<string, ModelValue> field in node.nodeFields)
                {
                    if (field.Item2 is ModelValue.MNodeList nodeList)
                    {
                        FSharpList<ModelNode> items = nodeList.item;
                        // A list is checked only when it is non-empty and every item passes
                        // HasDeclarationOrderPredicate. A list with any item that fails it is
                        // skipped entirely.
                        bool allOrdered = !items.IsEmpty && ListModule.ForAll<ModelNode>(HasDeclarationOrderPredicate.Instance, items);
                        if (allOrdered)
                        {
                            FSharpList<int> order = ListModule.Map<ModelNode, int>(DeclarationIndexSelector.Instance, items);
                            // The declaration indices must already be in ascending order, and
                            // equal neighbours are allowed. For example, [0, 1, 1] passes, while
                            // [0, 2, 1] sorts to [0, 1, 2] and throws C019 naming the kind and
                            // field.
                            FSharpList<int> sortedOrder = ListModule.Sort<int>(order);
                            if (!order.Equals(sortedOrder))
                            {
                                var format = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("MELRONOR-C019 List order of %s/%s differs from DeclarationOrder");
                                FSharpFunc<string, FSharpFunc<string, string>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(format);
                                string message = FSharpFunc<string, string>.InvokeFast<string>(new DeclarationOrderFormatter(formatter), kind, field.Item1);
                                throw new InvalidOperationException(message);
                            }
                        }
                    }
                }

                if (string.Equals(kind, "Work") || string.Equals(kind, "Call"))
                {
                    // Choose keeps only the outputs for which AddressSelector yields a value, so
                    // outputs without one are never counted as repeats.
                    FSharpList<string> channels = ListModule.Choose<ModelNode, string>(AddressSelector.Instance, getNodeListField("Outputs", node));
                    // For example, addresses [Q0, Q1, Q0] have three entries but only two distinct
                    // values, so the node throws C029.
                    if (channels.Length != ListModule.Distinct<string>(channels).Length)
                    {
                        throw new InvalidOperationException("MELRONOR-C029 Output channel repeated");
                    }
                }

                if (string.Equals(kind, "WorkEndpoint") || string.Equals(kind, "Entry"))
                {
                    string workRef = getRefField("WorkRef", node);
                    // Both WorkEndpoint and Entry must point through WorkRef at a node of kind
                    // Work.
                    ResolveNode(byUid, workRef, new FSharpSet<string>(new[] { "Work" }));
                }

                if (string.Equals(kind, "ZoneMutex"))
                {
                    // Capacity must be at least 1, so 0 or any negative value throws.
                    if (getIntField("Capacity", node) < 1)
                    {
                        throw new InvalidOperationException("MELRONOR-C011 ZoneMutex Capacity must be >= 1");
                    }
                    FSharpList<string> members = getRefListField("Members", node);
                    // At least two members are required, with no repeats. [w1, w1] has two entries
                    // but one distinct value, so it throws C011. Each member must also resolve to
                    // a Work.
                    if (members.Length < 2 || members.Length != ListModule.Distinct<string>(members).Length)
                    {
                        throw new InvalidOperationException("MELRONOR-C011 ZoneMutex Members must contain at least 2 distinct Works");
                    }
                    foreach (string workRef in members)
                    {
                        ResolveNode(byUid, workRef, new FSharpSet<string>(new[] { "Work" }));
                    }
                }

                if (string.Equals(kind, "CallEndpoint"))
                {
                    string callRef = getRefField("CallRef", node);
                    // A CallEndpoint's CallRef must resolve to a Call.
                    ResolveNode(byUid, callRef, new FSharpSet<string>(new[] { "Call" }));
                }

                if (string.Equals(kind, "Call"))
                {
                    string apiRef = getRefField("ApiRef", node);
                    ResolveNode(byUid, apiRef, new FSharpSet<string>(new[] { "Api" }));
                    // A Call must resolve its ApiRef to an Api and may list at most one Contact.
                    // An empty Contacts list passes.
                    if (getNodeListField("Contacts", node).Length > 1)
                    {
                        throw new InvalidOperationException("MELRONOR-C029 Call contact repeated");
                    }
                }

                if (string.Equals(kind, "TokenAssignment"))
                {
                    // Same rule as TokenReference expressions: DataType must be listed in
                    // xsdTypes, and FieldName must be non-empty.
                    if (!MapModule.ContainsKey<string, string>(getStringField("DataType", node), xsdTypes) || string.IsNullOrEmpty(getStringField("FieldName", node)))
                    {
                        throw new InvalidOperationException("MELRONOR-C007 TokenAssignment");
                    }
                }

                if (string.Equals(kind, "ApiMember"))
                {
                    string memberKind = getStringField("MemberKind", node);
                    if (!enums["MemberKind"].Contains(memberKind))
                    {
                        throw new InvalidOperationException("MELRONOR-C007 MemberKind");
                    }
                    // The two member kinds are mutually exclusive. A "product" member must not
                    // carry TargetRef, and its ProductTypeRef must resolve to a Product.
                    if (string.Equals(memberKind, "product"))
                    {
                        if (tryGetField("TargetRef", node) != null)
                        {
                            throw new InvalidOperationException("MELRONOR-C014");
                        }
                        ResolveNode(byUid, getRefField("ProductTypeRef", node), new FSharpSet<string>(new[] { "Product" }));
                    }
                    else
                    {
                        // Every other valid member kind must not carry ProductTypeRef, and its
                        // TargetRef must resolve to a Work.
                        if (tryGetField("ProductTypeRef", node) != null)
                        {
                            throw new InvalidOperationException("MELRONOR-C014");
                        }
                        ResolveNode(byUid, getRefField("TargetRef", node), new FSharpSet<string>(new[] { "Work" }));
                    }
                }

                if (string.Equals(kind, "Api"))
                {
                    string form = getStringField("Form", node);
                    if (string.Equals(form, "Alias"))
                    {
                        // An Alias Api needs both IsReset and AliasTargetRef and must not have
                        // Members. Its target, and its end target when present, must resolve to a
                        // Work.
                        if (tryGetField("IsReset", node) == null || tryGetField("AliasTargetRef", node) == null || tryGetField("Members", node) != null)
                        {
                            throw new InvalidOperationException("MELRONOR-C014 Api Alias");
                        }
                        string target = getRefField("AliasTargetRef", node);
                        ResolveNode(byUid, target, new FSharpSet<string>(new[] { "Work" }));
                        FSharpOption<string> endTarget = tryGetRefField("AliasEndTargetRef", node);
                        if (endTarget != null)
                        {
                            ResolveNode(byUid, endTarget.Value, new FSharpSet<string>(new[] { "Work" }));
                        }
                    }
                    else if (string.Equals(form, "Block"))
                    {
                        // A Block Api is the reverse of an Alias: it needs a non-empty Members
                        // list and none of the alias fields.
                        if (getNodeListField("Members", node).IsEmpty
                            || tryGetField("IsReset", node) != null
                            || tryGetField("AliasTargetRef", node) != null
                            || tryGetField("AliasEndTargetRef", node) != null)
                        {
                            throw new InvalidOperationException("MELRONOR-C014 Api Block");
                        }
                    }
                    else
                    {
                        // Any Form other than Alias or Block is rejected for Api.
                        throw new InvalidOperationException("MELRONOR-C007 Api Form");
                    }
                }

                if (string.Equals(kind, "Observation"))
                {
                    string form = getStringField("Form", node);
                    if (string.Equals(form, "Alias"))
                    {
                        // An Alias Observation needs a TargetRef and empty Inputs, Contacts and
                        // Sensings lists. Its target must resolve to a Variable or a Work.
                        if (tryGetField("TargetRef", node) == null
                            || !getNodeListField("Inputs", node).IsEmpty
                            || !getNodeListField("Contacts", node).IsEmpty
                            || !getNodeListField("Sensings", node).IsEmpty)
                        {
                            throw new InvalidOperationException("MELRONOR-C014 Observation Alias");
                        }
                        string target = getRefField("TargetRef", node);
                        ResolveNode(byUid, target, new FSharpSet<string>(new[] { "Variable", "Work" }));
                    }
                    else if (string.Equals(form, "Block"))
                    {
                        // A Block Observation needs at least one Input and no TargetRef.
                        if (getNodeListField("Inputs", node).IsEmpty || tryGetField("TargetRef", node) != null)
                        {
                            throw new InvalidOperationException("MELRONOR-C014 Observation Block");
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("MELRONOR-C007 Observation Form");
                    }
                }

                if (string.Equals(kind, "Input"))
                {
                    string dataType = getStringField("DataType", node);
                    // An Input's DataType must be listed in xsdTypes whatever its ComparisonKind.
                    if (!MapModule.ContainsKey<string, string>(dataType, xsdTypes))
                    {
                        throw new InvalidOperationException("MELRONOR-C007 Input DataType");
                    }
                    string comparisonKind = getStringField("ComparisonKind", node);
                    if (string.Equals(comparisonKind, "Compare"))
                    {
                        // Each comparison kind forbids the value fields of the other two kinds.
                        // For example, a Compare input that also has Bounds throws C015.
                        if (tryGetField("Bounds", node) != null || tryGetField("Values", node) != null)
                        {
                            throw new InvalidOperationException("MELRONOR-C015");
                        }
                        string op = getStringField("Operator", node);
                        if (!enums["InputOperator"].Contains(op))
                        {
                            throw new InvalidOperationException("MELRONOR-C007 InputOperator");
                        }
                        // Compare needs an operator from the InputOperator enum and a single
                        // MTypedProp Value, which is checked against DataType.
                        FSharpOption<ModelValue> value = tryGetField("Value", node);
                        if (value == null || !(value.Value is ModelValue.MTypedProp typedValue))
                        {
                            throw new InvalidOperationException("MELRONOR-C015 Input Value");
                        }
                        ValidateTypedValue(typedValue.item, FSharpOption<string>.Some(dataType));
                    }
                    else if (string.Equals(comparisonKind, "Range"))
                    {
                        if (tryGetField("Operator", node) != null || tryGetField("Value", node) != null || tryGetField("Values", node) != null)
                        {
                            throw new InvalidOperationException("MELRONOR-C015");
                        }
                        FSharpOption<ModelValue> bounds = tryGetField("Bounds", node);
                        bool validBounds = false;
                        if (bounds != null && bounds.Value is ModelValue.MRange rangeValue)
                        {
                            RangeVal range = rangeValue.item;
                            // Range bounds must match the DataType and have both ends set. This is
                            // stricter than Variable Bounds, which need only one end.
                            validBounds = string.Equals(range.Ds2TypeName, dataType) && range.MinLiteral != null && range.MaxLiteral != null;
                        }
                        if (!validBounds)
                        {
                            throw new InvalidOperationException("MELRONOR-C015 Input Bounds");
                        }
                    }
                    else if (string.Equals(comparisonKind, "Set"))
                    {
                        if (tryGetField("Operator", node) != null || tryGetField("Value", node) != null || tryGetField("Bounds", node) != null)
                        {
                            throw new InvalidOperationException("MELRONOR-C015");
                        }
                        FSharpOption<ModelValue> values = tryGetField("Values", node);
                        // Set needs an MPropList whose type name equals DataType and which holds
                        // at least one item. Each item is then checked against DataType.
                        if (values == null
                            || !(values.Value is ModelValue.MPropList propListValue)
                            || !string.Equals(propListValue.item.Ds2TypeName, dataType)
                            || propListValue.item.ItemList.IsEmpty)
                        {
                            throw new InvalidOperationException("MELRONOR-C015 Input Values");
                        }
                        foreach (TypedPropVal item in propListValue.item.ItemList)
                        {
                            ValidateTypedValue(item, FSharpOption<string>.Some(dataType));
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("MELRONOR-C007 ComparisonKind");
                    }
                }

                if (string.Equals(kind, "Output"))
                {
                    string dataType = getStringField("DataType", node);
                    // Release and Safe are both optional. Each is type-checked against DataType
                    // only when it is present as an MTypedProp.
                    foreach (string valueField in new[] { "Release", "Safe" })
                    {
                        FSharpOption<ModelValue> value = tryGetField(valueField, node);
                        if (value != null && value.Value is ModelValue.MTypedProp typedValue)
                        {
                            ValidateTypedValue(typedValue.item, FSharpOption<string>.Some(dataType));
                        }
                    }
                }

                // A Contact's Mode must belong to the ContactMode enum.
                if (string.Equals(kind, "Contact") && !enums["ContactMode"].Contains(getStringField("Mode", node)))
                {
                    throw new InvalidOperationException("MELRONOR-C007 ContactMode");
                }

                if (string.Equals(kind, "Action"))
                {
                    string mode = getStringField("Mode", node);
                    // The latch rule is opposite for the two kinds. An Action in "latch" mode must
                    // not have a Duration.
                    if (!enums["ActionMode"].Contains(mode) || (string.Equals(mode, "latch") && tryGetField("Duration", node) != null))
                    {
                        throw new InvalidOperationException("MELRONOR-C017 Action");
                    }
                }

                if (string.Equals(kind, "Sensing"))
                {
                    string mode = getStringField("Mode", node);
                    // A Sensing in "latch" mode must have a Duration, and its mode must belong to
                    // the SensingMode enum.
                    if (!enums["SensingMode"].Contains(mode) || (string.Equals(mode, "latch") && tryGetField("Duration", node) == null))
                    {
                        throw new InvalidOperationException("MELRONOR-C017 Sensing");
                    }
                }

                if (string.Equals(kind, "Work"))
                {
                    // The Calls of this Work are reduced to a set of CallNameSelector values. Each
                    // causal endpoint's CallRef must be one of them.
                    FSharpList<string> callNames = ListModule.Map<ModelNode, string>(CallNameSelector.Instance, getNodeListField("Calls", node));
                    var callLabels = new FSharpSet<string>(callNames);
                    FSharpList<ModelNode> causals = getNodeListField("Causals", node);
                    foreach (ModelNode causal in causals)
                    {
                        // Sources and Targets of every causal are joined, so an endpoint on either
                        // side that names a Call outside this Work throws C012.
                        FSharpList<ModelNode> endpoints = ListModule.Append<ModelNode>(getNodeListField("Sources", causal), getNodeListField("Targets", causal));
                        foreach (ModelNode endpoint in endpoints)
                        {
                            if (!callLabels.Contains(getRefField("CallRef", endpoint)))
                            {
                                throw new InvalidOperationException("MELRONOR-C012 CallCausal references Call outside Work");
                            }
                        }
                    }
                }
            }

            // Reached only when no node has thrown. The validated model is then passed to
            // renderProjectToDs2 as the final step.
            renderProjectToDs2(model);
        }
    }
}
