/*
 * Turns the token stream of a flow body into a list of deferred node builders, and resolves the
 * qualified names used in calls and work references to UIDs through lookup dictionaries.
 * ParseFlowNodes moves a shared position reference through the tokens. At each step it picks a
 * branch by the current keyword and consumes the whole statement. Each statement becomes one
 * builder added in source order, and braced work bodies are parsed by a recursive call.
 * ResolveCallApiUid and ResolveWorkQualifiedName accept only one- or two-segment names, and
 * ExpandSegmentPaths turns an indexed segment into one path per bound index.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        /// <summary>
        /// Maps a Call's API name to its UID. A two-segment name reads as system then API: the
        /// system part is formatted with workBindings and the API part contributes only its
        /// SegmentName. A one-segment name looks up the API inside sysInstName. An unknown key
        /// throws InvalidOperationException naming the API.
        /// </summary>
        internal static string ResolveCallApiUid(Dictionary<Tuple<string, string>, string> apiUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, FSharpList<QuerySegment> qname)
        {
            // True only for a list of exactly two segments.
            if (!qname.IsEmpty && !qname.Tail.IsEmpty && qname.Tail.Tail.IsEmpty)
            {
                var systemName = FormatQuerySegment(workBindings, qname.Head);
                // Any indices on the API segment are ignored here; only the first segment is
                // formatted with bindings.
                var subName = qname.Tail.Head;
                var key = Tuple.Create(systemName, subName.SegmentName);
                if (!apiUidBySysAndName.TryGetValue(key, out string apiUid))
                    throw new InvalidOperationException($"Unknown API '{systemName}.{subName.SegmentName}'");
                return apiUid;
            }
            else if (!qname.IsEmpty && qname.Tail.IsEmpty)
            {
                // A single segment is taken to be an API of the current system instance, so the
                // key pairs sysInstName with the name.
                var apiName = qname.Head.SegmentName;
                var key = Tuple.Create(sysInstName, apiName);
                if (!apiUidBySysAndName.TryGetValue(key, out string apiUid))
                    throw new InvalidOperationException($"Unknown API '{apiName}' in '{sysInstName}'");
                return apiUid;
            }
            // Reached for an empty name or one with three or more segments.
            throw new InvalidOperationException("Invalid Call API QualifiedName");
        }

        /// <summary>
        /// Parses statements starting at pos.Value and leaves pos past the last consumed token.
        /// When stopAtCloseBrace is set, it stops on a "}" without consuming it, so the caller must
        /// expect that brace itself. Parsing is eager and throws on malformed input as it goes. The
        /// builders only produce ModelNodes when the returned function is invoked.
        /// </summary>
        internal static FSharpFunc<Unit, FSharpList<ModelNode>> ParseFlowNodes(AasToken[] tokens, AasToken eof, string projectName, Dictionary<string, string> tokenFieldTypes,
            Dictionary<string, string> workQidsByUid, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName,
            Dictionary<Tuple<string, string>, string> apiUidBySysAndName, FSharpRef<int> pos, bool stopAtCloseBrace,
            string sysInstName, FSharpOption<string> flowNameOpt, FSharpOption<string> workUidOpt, FSharpMap<string, int> workBindings)
        {
            // One builder per statement, kept in source order.
            var steps = new List<FSharpFunc<Unit, FSharpList<ModelNode>>>();
            // Created fresh on every call, nested ones included. Call builders at the same block
            // level share this dictionary, while an inner braced block gets its own.
            var flowKindByName = new Dictionary<string, string>(StringComparer.Ordinal);
            // Numbers the single-work call statements of this block from 0. Causal chains receive
            // the reference itself rather than a snapshot.
            var workIndexRef = new FSharpRef<int>(0);

            // Ends at the end of the token array or, in a nested block, at its closing brace.
            while (pos.Value < tokens.Length && (!stopAtCloseBrace || !IsTokenText(tokens, pos, "}")))
            {
                if (IsTokenText(tokens, pos, "when"))
                {
                    ExpectToken(tokens, eof, pos, "when");
                    var condition = ReadUntilSemicolon(tokens, eof, pos, null);
                    // Only the expression part of the tuple returned by ReadUntilSemicolon is
                    // kept; the same holds for while, skip when and token assignment.
                    var expr = condition.Item1;
                    steps.Add(new WhenNodeBuilder(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, expr));
                }
                else if (IsTokenText(tokens, pos, "while"))
                {
                    ExpectToken(tokens, eof, pos, "while");
                    var condition = ReadUntilSemicolon(tokens, eof, pos, null);
                    var expr = condition.Item1;
                    steps.Add(new WhileNodeBuilder(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, expr));
                }
                else if (IsTokenText(tokens, pos, "skip") && string.Equals(PeekTokenAhead(tokens, eof, pos, 1).Category, "when"))
                {
                    ExpectToken(tokens, eof, pos, "skip");
                    ExpectToken(tokens, eof, pos, "when");
                    var condition = ReadUntilSemicolon(tokens, eof, pos, null);
                    var expr = condition.Item1;
                    steps.Add(new SkipWhenNodeBuilder(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, expr));
                }
                else if (IsTokenText(tokens, pos, "interlock") && !string.Equals(PeekTokenAhead(tokens, eof, pos, 1).Category, ".") && !string.Equals(PeekTokenAhead(tokens, eof, pos, 1).Category, "[")
                    && !string.Equals(PeekTokenAhead(tokens, eof, pos, 1).Category, "{") && !string.Equals(PeekTokenAhead(tokens, eof, pos, 1).Category, ">")
                    && !string.Equals(PeekTokenAhead(tokens, eof, pos, 1).Category, "reuse") && !string.Equals(PeekTokenAhead(tokens, eof, pos, 1).Category, ";"))
                {
                    ExpectToken(tokens, eof, pos, "interlock");
                    // ReadValueStatement gives both the expression and a scope, and both go to the
                    // builder.
                    var conditionAndScope = ReadValueStatement(tokens, eof, pos, null);
                    var scope = conditionAndScope.Item2;
                    var expr = conditionAndScope.Item1;
                    steps.Add(new InterlockNodeBuilder(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, scope, expr));
                }
                else if (IsTokenText(tokens, pos, "duration"))
                {
                    ExpectToken(tokens, eof, pos, "duration");
                    // A duration statement is parsed straight into a node here, then the
                    // terminating ";" is required.
                    var value = ParseDuration(tokens, eof, pos, null);
                    ExpectToken(tokens, eof, pos, ";");
                    steps.Add(new DurationStatementBuilder(value));
                }
                else if (IsTokenText(tokens, pos, "token") && string.Equals(PeekTokenAhead(tokens, eof, pos, 1).Category, "."))
                {
                    ExpectToken(tokens, eof, pos, "token");
                    ExpectToken(tokens, eof, pos, ".");
                    var field = ExpectName(tokens, eof, pos, null);
                    ExpectToken(tokens, eof, pos, "=");
                    var valueExpr = ReadUntilSemicolon(tokens, eof, pos, null);
                    var value = valueExpr.Item1;
                    steps.Add(new TokenAssignmentBuilder(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, field, value));
                }
                else if (IsTokenText(tokens, pos, "output"))
                {
                    ExpectToken(tokens, eof, pos, "output");
                    // The data type token is taken as given and not checked against known types.
                    var dataType = PeekToken(tokens, eof, pos, null);
                    pos.Value = pos.Value + 1;
                    FSharpOption<string> address;
                    if (IsTokenText(tokens, pos, "at"))
                    {
                        ExpectToken(tokens, eof, pos, "at");
                        var addressToken = PeekToken(tokens, eof, pos, null);
                        pos.Value = pos.Value + 1;
                        // The address token holds a JSON string literal, so deserializing it
                        // strips the quotes and unescapes it. For example, a category of "\"A1\""
                        // becomes A1.
                        address = FSharpOption<string>.Some(JsonSerializer.Deserialize<string>(addressToken.Category));
                    }
                    else
                    {
                        // null is the F# None for FSharpOption.
                        address = null;
                    }
                    ExpectToken(tokens, eof, pos, "=");
                    // The clause parser returns the trigger expression, the trigger kind and
                    // bindings, and all three go to OutputNodeBuilder.
                    var triggerExprAndBindings = ParseReleaseSafeClauses(tokens, eof, pos, null);
                    var bindings = triggerExprAndBindings.Item3;
                    var triggerKind = triggerExprAndBindings.Item2;
                    var triggerExpr = triggerExprAndBindings.Item1;
                    steps.Add(new OutputNodeBuilder(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, dataType.Category, address, bindings, triggerKind, triggerExpr));
                }
                else if (IsTokenText(tokens, pos, "input"))
                {
                    // Unlike the other statements, an input is built into a complete ModelNode
                    // right away and only wrapped for deferred return.
                    ExpectToken(tokens, eof, pos, "input");
                    var typeName = PeekToken(tokens, eof, pos, null);
                    pos.Value = pos.Value + 1;
                    FSharpOption<string> address;
                    if (IsTokenText(tokens, pos, "at"))
                    {
                        ExpectToken(tokens, eof, pos, "at");
                        var addressToken = PeekToken(tokens, eof, pos, null);
                        pos.Value = pos.Value + 1;
                        address = FSharpOption<string>.Some(JsonSerializer.Deserialize<string>(addressToken.Category));
                    }
                    else
                    {
                        address = null;
                    }
                    // Properties are added in this order: DataType, optional Address,
                    // ComparisonKind, then the form-specific entries.
                    var parts = new List<Tuple<string, ModelValue>> { new Tuple<string, ModelValue>("DataType", ModelValue.NewMString(typeName.Category)) };
                    if (address != null)
                        parts.Add(new Tuple<string, ModelValue>("Address", ModelValue.NewMString(address.Value)));
                    // Three forms are accepted: "in [lo, hi]" for a range, "in {v1, v2, ...}" for
                    // a set, or an operator token followed by one typed value.
                    if (IsTokenText(tokens, pos, "in"))
                    {
                        ExpectToken(tokens, eof, pos, "in");
                        if (IsTokenText(tokens, pos, "["))
                        {
                            ExpectToken(tokens, eof, pos, "[");
                            // Only the first item of each ParseNumber result is stored as the
                            // bound text.
                            var lowerIdAndLiteral = ParseNumber(tokens, eof, pos, null);
                            var lower = lowerIdAndLiteral.Item1;
                            ExpectToken(tokens, eof, pos, ",");
                            var upperIdAndLiteral = ParseNumber(tokens, eof, pos, null);
                            var upper = upperIdAndLiteral.Item1;
                            ExpectToken(tokens, eof, pos, "]");
                            parts.Add(new Tuple<string, ModelValue>("ComparisonKind", ModelValue.NewMString("Range")));
                            // Both bounds are always present here, and the type name also selects
                            // the xsdTypes entry.
                            parts.Add(new Tuple<string, ModelValue>("Bounds",
                                ModelValue.NewMRange(new RangeVal(xsdTypes[typeName.Category], typeName.Category, FSharpOption<string>.Some(lower), FSharpOption<string>.Some(upper)))));
                        }
                        else
                        {
                            ExpectToken(tokens, eof, pos, "{");
                            // A set needs at least one value, and every value is parsed against
                            // the declared input type.
                            var values = new List<string> { ParseTypedValue(tokens, eof, pos, FSharpOption<string>.Some(typeName.Category)).ValueText };
                            while (IsTokenText(tokens, pos, ","))
                            {
                                ExpectToken(tokens, eof, pos, ",");
                                values.Add(ParseTypedValue(tokens, eof, pos, FSharpOption<string>.Some(typeName.Category)).ValueText);
                            }
                            ExpectToken(tokens, eof, pos, "}");
                            parts.Add(new Tuple<string, ModelValue>("ComparisonKind", ModelValue.NewMString("Set")));
                            parts.Add(new Tuple<string, ModelValue>("Values", ModelValue.NewMPropList(mkPropList(typeName.Category, SeqModule.ToList(values)))));
                        }
                    }
                    else
                    {
                        // The comparison operator is whatever token comes next; its text is stored
                        // unvalidated.
                        var op = PeekToken(tokens, eof, pos, null);
                        pos.Value = pos.Value + 1;
                        var typedProp = ParseTypedValue(tokens, eof, pos, FSharpOption<string>.Some(typeName.Category));
                        parts.Add(new Tuple<string, ModelValue>("ComparisonKind", ModelValue.NewMString("Compare")));
                        parts.Add(new Tuple<string, ModelValue>("Operator", ModelValue.NewMString(op.Category)));
                        parts.Add(new Tuple<string, ModelValue>("Value", ModelValue.NewMTypedProp(typedProp)));
                    }
                    ExpectToken(tokens, eof, pos, ";");
                    // The second argument to mkNode is None.
                    var node = mkNode("Input", null, SeqModule.ToList(parts));
                    steps.Add(new PassThroughNodeBuilder(node));
                }
                else if (IsTokenText(tokens, pos, "contact"))
                {
                    ExpectToken(tokens, eof, pos, "contact");
                    // The token after "contact" is stored as a work UID exactly as written, with
                    // no lookup against workQidsByUid.
                    var workUid = PeekToken(tokens, eof, pos, null);
                    pos.Value = pos.Value + 1;
                    ExpectToken(tokens, eof, pos, ";");
                    steps.Add(new ContactNodeBuilder(workUid.Category));
                }
                else if (IsTokenText(tokens, pos, "action") || IsTokenText(tokens, pos, "sensing"))
                {
                    var actionOrSensing = PeekToken(tokens, eof, pos, null);
                    pos.Value = pos.Value + 1;
                    // Any keyword other than "action" can only be "sensing" here, because of the
                    // branch condition.
                    var actionOrSensingKind = string.Equals(actionOrSensing.Category, "action") ? "Action" : "Sensing";
                    var mode = PeekToken(tokens, eof, pos, null);
                    pos.Value = pos.Value + 1;
                    // A duration is parsed only when the next token's Text3 is "DUR"; otherwise
                    // the statement must end right after the mode.
                    var durationNode = string.Equals(PeekToken(tokens, eof, pos, null).Text3, "DUR")
                        ? FSharpOption<ModelNode>.Some(ParseDuration(tokens, eof, pos, null))
                        : null;
                    ExpectToken(tokens, eof, pos, ";");
                    var parts = FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Mode", ModelValue.NewMString(mode.Category)), FSharpList<Tuple<string, ModelValue>>.Empty);
                    FSharpList<Tuple<string, ModelValue>> extraParts;
                    if (durationNode != null)
                    {
                        var value = durationNode.Value;
                        extraParts = FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Duration", ModelValue.NewMNode(value)), FSharpList<Tuple<string, ModelValue>>.Empty);
                    }
                    else
                    {
                        extraParts = FSharpList<Tuple<string, ModelValue>>.Empty;
                    }
                    // The result is [Mode; Duration] when a duration was given, or just [Mode].
                    var args = Operators.op_Append(parts, extraParts);
                    steps.Add(new NodeKindBuilder(actionOrSensingKind, args));
                }
                else
                {
                    // Everything else is a work call. A single name not followed by ">" is one
                    // work call, with optional "reuse completed" and an optional braced body.
                    // Otherwise the statement is a causal chain. For example, "A, B > C;" yields
                    // the chain [[A, B], [C]], and "A, B;" also takes the chain branch, as a
                    // one-element chain.
                    var qnames = ParseQualifiedNameList(tokens, eof, pos, null);
                    if (qnames.Length == 1 && !IsTokenText(tokens, pos, ">"))
                    {
                        var qnameLhs = qnames.Head;
                        var reuse = IsTokenText(tokens, pos, "reuse");
                        if (reuse)
                        {
                            ExpectToken(tokens, eof, pos, "reuse");
                            ExpectToken(tokens, eof, pos, "completed");
                        }
                        FSharpOption<FSharpFunc<Unit, FSharpList<ModelNode>>> workStepAddendum;
                        if (IsTokenText(tokens, pos, "{"))
                        {
                            ExpectToken(tokens, eof, pos, "{");
                            // The body is parsed recursively with stopAtCloseBrace set and
                            // workUidOpt None, sharing pos, so the "}" is consumed right after. A
                            // ";" after the brace is optional.
                            var innerSteps = ParseFlowNodes(tokens, eof, projectName, tokenFieldTypes, workQidsByUid, varUidBySysAndName, obsUidBySysAndName, apiUidBySysAndName, pos, true, sysInstName, flowNameOpt, null, workBindings);
                            ExpectToken(tokens, eof, pos, "}");
                            if (IsTokenText(tokens, pos, ";"))
                                ExpectToken(tokens, eof, pos, ";");
                            workStepAddendum = FSharpOption<FSharpFunc<Unit, FSharpList<ModelNode>>>.Some(innerSteps);
                        }
                        else
                        {
                            ExpectToken(tokens, eof, pos, ";");
                            workStepAddendum = null;
                        }
                        // The index is read before the increment, so the first single call gets 0
                        // and the next gets 1.
                        var workIndex = workIndexRef.Value;
                        workIndexRef.Value = workIndexRef.Value + 1;
                        steps.Add(new CallNodeBuilder(projectName, workQidsByUid, apiUidBySysAndName, sysInstName, workUidOpt, workBindings, flowKindByName, qnameLhs, reuse, workStepAddendum, workIndex));
                    }
                    else
                    {
                        // Each element holds the comma-separated names of one stage, and ">"
                        // separates consecutive stages.
                        var sequential = new List<FSharpList<FSharpList<QuerySegment>>> { qnames };
                        while (IsTokenText(tokens, pos, ">"))
                        {
                            ExpectToken(tokens, eof, pos, ">");
                            sequential.Add(ParseQualifiedNameList(tokens, eof, pos, null));
                        }
                        // The chain must end with ";".
                        ExpectToken(tokens, eof, pos, ";");
                        var chain = SeqModule.ToList(sequential);
                        steps.Add(new CausalCallBuilder(projectName, workQidsByUid, apiUidBySysAndName, sysInstName, workUidOpt, workBindings, flowKindByName, workIndexRef, chain));
                    }
                }
            }

            return new NodeBuilderCollection(steps);
        }

        /// <summary>
        /// Expands one segment into path strings. A segment with indices (a non-null TailOrNull
        /// means the index list is non-empty) is expanded against symBindings, and each result is
        /// formatted with the segment. A segment without indices yields just its name.
        /// </summary>
        internal static FSharpList<string> ExpandSegmentPaths(FSharpMap<string, int> symBindings, QuerySegment seg)
        {
            if (seg.SegmentIndices.TailOrNull != null)
                return ListModule.Map<FSharpList<string>, string>(new QualifiedSegmentFormatter(seg), ExpandSegmentIndices(symBindings, seg.SegmentIndices));
            return FSharpList<string>.Cons(seg.SegmentName, FSharpList<string>.Empty);
        }

        /// <summary>
        /// Resolves a work reference to one UID per expanded path. With two segments, the first
        /// names the flow and only the second is expanded. With one segment, the flow comes from
        /// curFlowOpt. Empty names and names of three or more segments throw.
        /// </summary>
        internal static FSharpList<string> ResolveWorkQualifiedName(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpOption<string> curFlowOpt,
            FSharpList<QuerySegment> qname, FSharpMap<string, int> symBindings)
        {
            if (!qname.IsEmpty)
            {
                if (!qname.Tail.IsEmpty)
                {
                    if (qname.Tail.Tail.IsEmpty)
                    {
                        var useSeg = qname.Tail.Head;
                        // Indices on the flow segment are ignored; only its name is used in the
                        // lookup.
                        var flowName = qname.Head.SegmentName;
                        return ListModule.Map<string, string>(new WorkUidResolver(workUidBySysFlowName, sysInstName, flowName), ExpandSegmentPaths(symBindings, useSeg));
                    }
                }
                else
                {
                    var seg = qname.Head;
                    return ListModule.Map<string, string>(new WorkUidResolver2(workUidBySysFlowName, sysInstName, curFlowOpt), ExpandSegmentPaths(symBindings, seg));
                }
            }
            throw new InvalidOperationException("Invalid Work QualifiedName");
        }
    }
}
