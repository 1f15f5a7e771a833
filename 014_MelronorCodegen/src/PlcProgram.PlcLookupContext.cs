/*
 * Turns PLC variables and diagram nodes into JSON objects, using F# function objects so that F#
 * list and map code can call them. PlcLookupContext.Invoke looks up a variable in the spec map,
 * the channel bindings and the owning work. It then fills in address, element uid, logical path
 * and source position, each by an ordered chain of fallbacks. NodeJsonBuilder adds origin ids to a
 * node's base JSON. For comparison and assignment nodes with a condition, it also adds the
 * rendered expression text and a body box sized from the text width. UnmappedVariableJsonBuilder
 * writes a shorter variable record, InstructionWorkLookup maps an instruction to its rung owner,
 * and the small singleton mappers turn ints or specs into values for F# list mapping.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class PlcProgram
    {
        internal sealed partial class PlcLookupContext : FSharpFunc<Variable, JsonObject>
        {
            /// <summary>
            /// Builds the full JSON record for one variable, using the lookup tables held by this
            /// context (varMap, channelsBySymbol, worksById, primaryRungByVar, spans,
            /// localIdsByRung, declLineByVar), all keyed by variable name or instruction index.
            /// </summary>
            public override JsonObject Invoke(Variable v)
            {
                // A missing spec or channel becomes null, which is how F# represents None, so the
                // null checks below mean "not found".
                FSharpOption<TypedPlcIr.PlcVarSpec> sourceSpec =
                    varMap.TryGetValue(v.variableName, out TypedPlcIr.PlcVarSpec spec)
                        ? FSharpOption<TypedPlcIr.PlcVarSpec>.Some(spec)
                        : null;
                FSharpOption<IoChannelBindingV2> channel =
                    channelsBySymbol.TryGetValue(v.variableName, out IoChannelBindingV2 binding)
                        ? FSharpOption<IoChannelBindingV2>.Some(binding)
                        : null;
                // FindWorkForSpec is called even when sourceSpec is None, so the owner can only be
                // found through the spec.
                FSharpOption<IrWork> owner = FindWorkForSpec(worksById, worksByQualifiedId, sourceSpec);

                // Without a spec, the variable is reported as INTERNAL, with an empty source name
                // and owner and its raw name as display label.
                string role = sourceSpec != null ? sourceSpec.Value.role2 : "INTERNAL";
                string sourceName = sourceSpec != null ? sourceSpec.Value.sourceName : "";
                string displayName = sourceSpec != null ? sourceSpec.Value.displayLabel : v.variableName;
                string ownerWorkId = sourceSpec != null ? sourceSpec.Value.ownerWorkId : "";
                // The spec's address wins, and the variable's own addressOption is used only when
                // there is no spec or the spec has no address. A spec address of Some("")
                // therefore hides the variable's address and then counts as unassigned.
                FSharpOption<string> address = (sourceSpec != null ? sourceSpec.Value.addressOpt : null) ?? v.addressOption;

                // An empty address string is treated like no address, and the "address" field is
                // then written as JSON null.
                bool hasAddress = address != null && !string.Equals(address.Value, "");
                JsonNode addressJson = hasAddress ? ToJsonNode(address.Value) : null;
                string addressStatus;
                // INPUT_VALID only changes the status when an address exists; an unaddressed
                // variable is UNASSIGNED_LOGICAL_PORT whatever its role.
                if (!hasAddress)
                {
                    addressStatus = "UNASSIGNED_LOGICAL_PORT";
                }
                else if (string.Equals(role, "INPUT_VALID"))
                {
                    addressStatus = "DECLARED_DIAGNOSTIC_QUALITY";
                }
                else
                {
                    addressStatus = "DECLARED_LOGICAL_CHANNEL";
                }

                string elementUid;
                // Uid order is owner work uid, then channel uid, then the fixed "GLOBAL". Null or
                // whitespace-only uids count as absent and fall through.
                if (owner != null && !string.IsNullOrWhiteSpace(owner.Value.Uid))
                {
                    elementUid = NormalizeUidName(owner.Value.Uid);
                }
                else if (channel != null && !string.IsNullOrWhiteSpace(channel.Value.ChannelUid))
                {
                    elementUid = NormalizeUidName(channel.Value.ChannelUid);
                }
                else
                {
                    elementUid = "GLOBAL";
                }

                string logicalPath;
                // Path order is spec source name, then channel logical path, then the owner's
                // qualified id joined with the variable name, then the bare name. For example,
                // owner "Line1.Press" and variable "start" give "Line1.Press.start".
                if (!string.IsNullOrWhiteSpace(sourceName))
                {
                    logicalPath = sourceName;
                }
                else if (channel != null && !string.IsNullOrWhiteSpace(channel.Value.LogicalPath))
                {
                    logicalPath = channel.Value.LogicalPath;
                }
                else if (owner != null && !string.IsNullOrWhiteSpace(owner.Value.QualifiedId))
                {
                    logicalPath = string.Concat(owner.Value.QualifiedId, ".", v.variableName);
                }
                else
                {
                    logicalPath = v.variableName;
                }

                int rungIndex;
                int stLine;
                FSharpList<int> localIds;
                // A variable with a primary rung takes its ST line from the first item of that
                // instruction's span. Its local ids come from localIdsByRung, or an empty list
                // when that rung has none.
                if (primaryRungByVar.TryGetValue(v.variableName, out Instruction primary))
                {
                    stLine = spans[primary.instructionIndex].Item1;
                    FSharpOption<FSharpList<int>> rungLocalIds = MapModule.TryFind(primary.instructionIndex, localIdsByRung);
                    localIds = rungLocalIds != null ? rungLocalIds.Value : FSharpList<int>.Empty;
                    rungIndex = primary.instructionIndex;
                }
                else
                {
                    // Without a primary rung, the declaration line is used, or 1 if there is none.
                    // Rung 0 and empty local ids stand in for "no rung".
                    stLine = declLineByVar.TryGetValue(v.variableName, out int declLine) ? declLine : 1;
                    rungIndex = 0;
                    localIds = FSharpList<int>.Empty;
                }

                // "id" and "name" both carry the variable name, and "stateRole" and "role" both
                // carry the same role. "address" may be a JSON null.
                return JsonObjectFromFields(ListModule.OfArray(new Tuple<string, JsonNode>[]
                {
                    new Tuple<string, JsonNode>("id", ToJsonNode(v.variableName)),
                    new Tuple<string, JsonNode>("name", ToJsonNode(v.variableName)),
                    new Tuple<string, JsonNode>("displayName", ToJsonNode(displayName)),
                    new Tuple<string, JsonNode>("sourceName", ToJsonNode(sourceName)),
                    new Tuple<string, JsonNode>("qualifiedName", ToJsonNode(logicalPath)),
                    new Tuple<string, JsonNode>("stateRole", ToJsonNode(role)),
                    new Tuple<string, JsonNode>("role", ToJsonNode(role)),
                    new Tuple<string, JsonNode>("elementUid", ToJsonNode(elementUid)),
                    new Tuple<string, JsonNode>("ownerWorkId", ToJsonNode(ownerWorkId)),
                    new Tuple<string, JsonNode>("dataType", ToJsonNode(v.variableDataType)),
                    new Tuple<string, JsonNode>("initialValue", ToJsonNode(v.initialValue)),
                    new Tuple<string, JsonNode>("direction", ToJsonNode(v.directionValue)),
                    new Tuple<string, JsonNode>("address", addressJson),
                    new Tuple<string, JsonNode>("addressStatus", ToJsonNode(addressStatus)),
                    new Tuple<string, JsonNode>("stLine", ToJsonNode(stLine)),
                    new Tuple<string, JsonNode>("rungIndex", ToJsonNode(rungIndex)),
                    new Tuple<string, JsonNode>("localIds", JsonArrayFrom(ListModule.Map<int, JsonNode>(IntToJsonNodeConverter.IntJsonNodeMapper, localIds))),
                }));
            }
        }

        /// <summary>
        /// Maps a variable spec to a (name, display label) pair. The shared Instance lets F#
        /// collection functions reuse one object.
        /// </summary>
        internal sealed class VarSpecLabelMapping : FSharpFunc<TypedPlcIr.PlcVarSpec, Tuple<string, string>>
        {
            internal static readonly VarSpecLabelMapping Instance = new VarSpecLabelMapping();

            internal VarSpecLabelMapping()
            {
            }

            public override Tuple<string, string> Invoke(TypedPlcIr.PlcVarSpec v)
            {
                return new Tuple<string, string>(v.name, v.displayLabel);
            }
        }

        /// <summary>
        /// Converts one source local id to a JSON number, used for the "sourceLocalIds" array.
        /// </summary>
        internal sealed class SourceLocalIdMapper : FSharpFunc<int, JsonNode>
        {
            internal static readonly SourceLocalIdMapper Instance = new SourceLocalIdMapper();

            internal SourceLocalIdMapper()
            {
            }

            public override JsonNode Invoke(int v)
            {
                return ToJsonNode(v);
            }
        }

        /// <summary>
        /// Converts one expression path step to a JSON number, used for the "expressionPath" array;
        /// its body is the same as SourceLocalIdMapper's.
        /// </summary>
        internal sealed class ExpressionPathMapper : FSharpFunc<int, JsonNode>
        {
            internal static readonly ExpressionPathMapper Instance = new ExpressionPathMapper();

            internal ExpressionPathMapper()
            {
            }

            public override JsonNode Invoke(int v)
            {
                return ToJsonNode(v);
            }
        }

        /// <summary>
        /// Two-argument F# closure that captures the full label map and the short display labels,
        /// and builds a node's JSON from the origin map and the node.
        /// </summary>
        internal sealed class NodeJsonBuilder : OptimizedClosures.FSharpFunc<FSharpMap<int, ViewOrigin>, Node, JsonObject>
        {
            public FSharpMap<string, string> labels;
            public Dictionary<string, string> shortLabels;

            internal NodeJsonBuilder(FSharpMap<string, string> labels, Dictionary<string, string> shortLabels)
            {
                this.labels = labels;
                this.shortLabels = shortLabels;
            }

            public override JsonObject Invoke(FSharpMap<int, ViewOrigin> origins, Node node)
            {
                // nodeJson gives the base object, which the steps below extend in place.
                JsonObject json = nodeJson(labels, node);
                // MapModule.Find throws KeyNotFoundException when the node id has no origin, so
                // every node passed in must have an entry in origins.
                ViewOrigin origin = MapModule.Find(node.nodeId, origins);
                json["sourceLocalIds"] = JsonArrayFrom(ListModule.Map<int, JsonNode>(SourceLocalIdMapper.Instance, origin.IdTrail));

                FSharpOption<ScalarExpression> condition = origin.Condition;
                // Nodes whose origin has no condition get only "sourceLocalIds" added.
                if (condition == null)
                {
                    return json;
                }

                ScalarExpression expression = condition.Value;
                // Root label, id path and expression JSON are added for any node kind that has a
                // condition, before the kind check below.
                json["expressionRoot"] = ToJsonNode(origin.Label2);
                json["expressionPath"] = JsonArrayFrom(ListModule.Map<int, JsonNode>(ExpressionPathMapper.Instance, origin.IdPath));
                json["expression"] = exprJson(expression);

                ScalarExpression projected = expression;
                // For a negated comparison, the shown text uses the logical complement of the
                // operator and keeps the operands. For example, a negated "a < b" is shown as "a
                // >= b". The "expression" field above keeps the original operator.
                if (expression is ScalarExpression.ScalarBinary binary
                    && string.Equals(node.nodeKind, "comparison")
                    && node.nodeNegated)
                {
                    string invertedOperator;
                    switch (binary.Item1)
                    {
                        case "==":
                            invertedOperator = "!=";
                            break;
                        case "!=":
                            invertedOperator = "==";
                            break;
                        case "<":
                            invertedOperator = ">=";
                            break;
                        case "<=":
                            invertedOperator = ">";
                            break;
                        case ">":
                            invertedOperator = "<=";
                            break;
                        case ">=":
                            invertedOperator = "<";
                            break;
                        default:
                            // Any other binary operator on a negated comparison node makes
                            // ThrowUnsupported raise, so such a node stops the build.
                            invertedOperator = ThrowUnsupported<string>("Invalid inverted comparison projection");
                            break;
                    }
                    projected = ScalarExpression.NewScalarBinary(invertedOperator, binary.Item2, binary.Item3);
                }

                bool isAssignment = string.Equals(node.nodeKind, "assignment");
                // Only comparison and assignment nodes get text fields and a body area. Other
                // kinds with a condition return here.
                if (!string.Equals(node.nodeKind, "comparison") && !isAssignment)
                {
                    return json;
                }

                // The boolean check uses the original expression, not the projected one. A boolean
                // assignment is shown as just "target :=" with no right-hand side.
                bool isBoolean = expressionKind(expression).Equals(ScalarKind.BooleanKind);

                string expressionTextValue = isAssignment
                    ? string.Concat(node.nodeVariable, " :=", isBoolean ? "" : string.Concat(" ", expressionText(projected)))
                    : expressionText(projected);

                // The display form uses the target's short label when one exists, and falls back
                // to the raw variable name.
                string displayTarget = shortLabels.TryGetValue(node.nodeVariable, out string shortLabel)
                    ? shortLabel
                    : node.nodeVariable;

                string displayTextValue = isAssignment
                    ? string.Concat(displayTarget, " :=", isBoolean ? "" : string.Concat(" ", RenderScalarExpression(shortLabels, projected)))
                    : RenderScalarExpression(shortLabels, projected);

                // StripComparisonParens is applied to both the plain and the display text, so
                // their parenthesisation stays consistent.
                string text = StripComparisonParens(node, expressionTextValue);
                string displayText = StripComparisonParens(node, displayTextValue);
                json["expressionText"] = ToJsonNode(text);
                json["displayExpressionText"] = ToJsonNode(displayText);

                // The wider of the two texts sets the line count, at 136 width units per line,
                // clamped to 1..4. For example, width 300 gives ceil(2.2) = 3 lines and height
                // max(36, 3*16+12) = 60. Width 100 gives 1 line, so height is 36 for a comparison
                // or 56 for an assignment.
                double width = Math.Max(estDisplayWidth(text), estDisplayWidth(displayText));
                int lines = Math.Max(1, Math.Min(4, (int)Math.Ceiling(width / 136d)));
                int height = Math.Max(isAssignment ? 56 : 36, lines * 16 + 12);

                // The box is centred vertically on y 88 using integer division: height 60 gives y
                // 58. It is inset 4 units on each side of the node width.
                json["bodyArea"] = JsonObjectFromFields(ListModule.OfArray(new Tuple<string, JsonNode>[]
                {
                    new Tuple<string, JsonNode>("x", ToJsonNode(4)),
                    new Tuple<string, JsonNode>("y", ToJsonNode(88 - height / 2)),
                    new Tuple<string, JsonNode>("width", ToJsonNode(node.nodeWidth - 8)),
                    new Tuple<string, JsonNode>("height", ToJsonNode(height)),
                }));
                return json;
            }
        }

        /// <summary>
        /// Builds a smaller variable record with no qualifiedName, elementUid, ownerWorkId, stLine,
        /// rungIndex or localIds, using the same address-status rules as PlcLookupContext.
        /// </summary>
        internal sealed class UnmappedVariableJsonBuilder : FSharpFunc<Variable, JsonObject>
        {
            public Dictionary<string, TypedPlcIr.PlcVarSpec> varMap;

            internal UnmappedVariableJsonBuilder(Dictionary<string, TypedPlcIr.PlcVarSpec> varMap)
            {
                this.varMap = varMap;
            }

            public override JsonObject Invoke(Variable v)
            {
                if (varMap.TryGetValue(v.variableName, out TypedPlcIr.PlcVarSpec spec))
                {
                    // Only the spec's address is read here; the variable's addressOption is not
                    // consulted.
                    FSharpOption<string> address = spec.addressOpt;
                    bool hasAddress = address != null && !string.Equals(address.Value, "");
                    JsonNode addressJson = hasAddress ? ToJsonNode(address.Value) : null;
                    string addressStatus;
                    if (!hasAddress)
                    {
                        addressStatus = "UNASSIGNED_LOGICAL_PORT";
                    }
                    else if (string.Equals(spec.role2, "INPUT_VALID"))
                    {
                        addressStatus = "DECLARED_DIAGNOSTIC_QUALITY";
                    }
                    else
                    {
                        addressStatus = "DECLARED_LOGICAL_CHANNEL";
                    }

                    return JsonObjectFromFields(ListModule.OfArray(new Tuple<string, JsonNode>[]
                    {
                        new Tuple<string, JsonNode>("id", ToJsonNode(v.variableName)),
                        new Tuple<string, JsonNode>("name", ToJsonNode(v.variableName)),
                        new Tuple<string, JsonNode>("displayName", ToJsonNode(spec.displayLabel)),
                        new Tuple<string, JsonNode>("sourceName", ToJsonNode(spec.sourceName)),
                        new Tuple<string, JsonNode>("stateRole", ToJsonNode(spec.role2)),
                        new Tuple<string, JsonNode>("dataType", ToJsonNode(v.variableDataType)),
                        new Tuple<string, JsonNode>("initialValue", ToJsonNode(v.initialValue)),
                        new Tuple<string, JsonNode>("direction", ToJsonNode(v.directionValue)),
                        new Tuple<string, JsonNode>("address", addressJson),
                        new Tuple<string, JsonNode>("addressStatus", ToJsonNode(addressStatus)),
                    }));
                }

                // A variable without a spec is reported as INTERNAL, with its raw name as display
                // name, a null address and UNASSIGNED_LOGICAL_PORT status.
                return JsonObjectFromFields(ListModule.OfArray(new Tuple<string, JsonNode>[]
                {
                    new Tuple<string, JsonNode>("id", ToJsonNode(v.variableName)),
                    new Tuple<string, JsonNode>("name", ToJsonNode(v.variableName)),
                    new Tuple<string, JsonNode>("displayName", ToJsonNode(v.variableName)),
                    new Tuple<string, JsonNode>("sourceName", ToJsonNode("")),
                    new Tuple<string, JsonNode>("stateRole", ToJsonNode("INTERNAL")),
                    new Tuple<string, JsonNode>("dataType", ToJsonNode(v.variableDataType)),
                    new Tuple<string, JsonNode>("initialValue", ToJsonNode(v.initialValue)),
                    new Tuple<string, JsonNode>("direction", ToJsonNode(v.directionValue)),
                    new Tuple<string, JsonNode>("address", null),
                    new Tuple<string, JsonNode>("addressStatus", ToJsonNode("UNASSIGNED_LOGICAL_PORT")),
                }));
            }
        }

        /// <summary>
        /// Looks up the work owning an instruction's rung by its instruction index.
        /// </summary>
        internal sealed class InstructionWorkLookup : FSharpFunc<Instruction, FSharpOption<IrWork>>
        {
            public Dictionary<int, FSharpOption<IrWork>> rungOwnerMap;

            internal InstructionWorkLookup(Dictionary<int, FSharpOption<IrWork>> rungOwnerMap)
            {
                this.rungOwnerMap = rungOwnerMap;
            }

            public override FSharpOption<IrWork> Invoke(Instruction op)
            {
                // A stored value can itself be None, so callers cannot tell an unowned rung from
                // an unknown index.
                if (rungOwnerMap.TryGetValue(op.instructionIndex, out FSharpOption<IrWork> owner))
                {
                    return owner;
                }
                // A missing index returns null, which F# reads as None.
                return null;
            }
        }
    }
}
