/*
 * Turns guard expressions, given as source text or as parsed trees, into "Expression" model nodes.
 * BuildExpressionFromSource parses the text, applies the work bindings, and passes the tree to
 * BuildExpressionNode. BuildExpressionNode walks the tree recursively, building literal, unary and
 * binary nodes and sending each reference leaf to BuildReferenceExpression.
 * BuildReferenceExpression looks names up in dictionaries keyed by (system instance name, name)
 * pairs and returns nodes that point at the UID it finds. A name that cannot be resolved throws
 * InvalidOperationException, and FormatQuerySegment renders a query segment as text with its
 * indices resolved through the work bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using static Melronor.Aas.Ds2AasSubmodel1;
using static Melronor.Core.GuardExpressions;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        /// <summary>
        /// Resolves one reference to a node and accepts five shapes: a bare name is an observation
        /// of sysInstName, "token.f" is a token field, "variable.v" is a variable of sysInstName,
        /// "S.o" is an observation of another system S, and "S.variable.v" is a variable of another
        /// system. Every lookup is keyed by the pair (system, name), so the same name can exist in
        /// several systems without clashing.
        /// </summary>
        internal static ModelNode BuildReferenceExpression(Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, Reference r, Unit unitVar)
        {
            // Shared by every branch that resolves to a UID; the node carries only its kind and
            // the target UID, not the name it was resolved from.
            ModelNode ReferenceNode(string targetUid) =>
                mkNode("Expression", null, ListModule.OfArray(new[]
                {
                    Tuple.Create("ExpressionKind", ModelValue.NewMString("Reference")),
                    Tuple.Create("TargetRef", ModelValue.NewMRef(targetUid))
                }));

            GuardExpressions.Segment[] segments = ListModule.ToArray(r.Segments);

            // A single segment with no indices is checked as an observation first. If the name
            // exists only as a variable in this system, the error asks for the explicit
            // "variable." prefix, so a bare name never resolves to a variable.
            if (segments.Length == 1 && segments[0].Indices.IsEmpty)
            {
                string name = segments[0].Name;
                if (obsUidBySysAndName.TryGetValue(Tuple.Create(sysInstName, name), out string obsUid))
                {
                    return ReferenceNode(obsUid);
                }
                if (varUidBySysAndName.ContainsKey(Tuple.Create(sysInstName, name)))
                {
                    throw new InvalidOperationException($"MELRONOR-C028 Unprefixed variable '{name}' in '{sysInstName}' requires 'variable.{name}'");
                }
                throw new InvalidOperationException($"MELRONOR-C028 Unknown observation '{name}' in '{sysInstName}'");
            }

            // With two segments, the head is compared against the keywords "token" and "variable"
            // before it is treated as a system name. A head whose raw text is one of those
            // keywords, with no indices on either segment, therefore never takes the cross-system
            // path.
            if (segments.Length == 2)
            {
                GuardExpressions.Segment head = segments[0];
                GuardExpressions.Segment field = segments[1];
                bool withoutIndices = head.Indices.IsEmpty && field.Indices.IsEmpty;

                if (string.Equals(head.RawName, "token") && withoutIndices)
                {
                    // A field missing from tokenFieldTypes still succeeds and is typed "int32"; no
                    // error is raised for an unknown token field.
                    string dataType = tokenFieldTypes.TryGetValue(field.Name, out string fieldType) ? fieldType : "int32";
                    return mkNode("Expression", null, ListModule.OfArray(new[]
                    {
                        Tuple.Create("ExpressionKind", ModelValue.NewMString("TokenReference")),
                        Tuple.Create("FieldName", ModelValue.NewMString(field.Name)),
                        Tuple.Create("DataType", ModelValue.NewMString(dataType))
                    }));
                }

                if (string.Equals(head.RawName, "variable") && withoutIndices)
                {
                    if (!varUidBySysAndName.TryGetValue(Tuple.Create(sysInstName, field.Name), out string varUid))
                    {
                        throw new InvalidOperationException($"MELRONOR-C028 Unknown variable '{field.Name}' in '{sysInstName}'");
                    }
                    return ReferenceNode(varUid);
                }

                // The head may carry indices, so it is rendered with workBindings into the system
                // name used as the lookup key. Naming the current system explicitly is rejected,
                // which leaves the bare form as the only way to write a local observation.
                string system = FormatSegment(workBindings, head);
                if (string.Equals(system, sysInstName))
                {
                    throw new InvalidOperationException($"MELRONOR-C028 Self-system prefix '{system}.{field.Name}' is prohibited; use '{field.Name}'");
                }
                if (!obsUidBySysAndName.TryGetValue(Tuple.Create(system, field.Name), out string observationUid))
                {
                    throw new InvalidOperationException($"MELRONOR-C028 Unknown observation '{system}.{field.Name}'");
                }
                return ReferenceNode(observationUid);
            }

            // Three segments are accepted only when the middle one is literally "variable" and
            // neither the middle nor the last segment has indices; only the first segment may be
            // indexed.
            if (segments.Length == 3
                && string.Equals(segments[1].RawName, "variable")
                && segments[1].Indices.IsEmpty
                && segments[2].Indices.IsEmpty)
            {
                string system = FormatSegment(workBindings, segments[0]);
                string variableName = segments[2].Name;
                // Same self-prefix rule as the two-segment case, so a local variable is always
                // written as "variable.name".
                if (string.Equals(system, sysInstName))
                {
                    throw new InvalidOperationException($"MELRONOR-C028 Self-system prefix '{system}.variable.{variableName}' is prohibited; use 'variable.{variableName}'");
                }
                if (!varUidBySysAndName.TryGetValue(Tuple.Create(system, variableName), out string varUid))
                {
                    throw new InvalidOperationException($"MELRONOR-C028 Unknown variable '{system}.variable.{variableName}'");
                }
                return ReferenceNode(varUid);
            }

            // Every other shape ends here, for example four segments, an indexed "token" or
            // "variable" form, or a three-segment reference whose middle is not "variable".
            throw new InvalidOperationException("Unsupported expression reference: " + referenceText(r));
        }

        /// <summary>
        /// Recursive builder: each operand becomes its own Expression node, so the node tree
        /// mirrors the expression tree, and leaves are either literals or resolved references.
        /// </summary>
        internal static ModelNode BuildExpressionNode(Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, Expr ge)
        {
            switch (ge.Tag)
            {
                case GuardExpressions.Expr.Tags.Literal:
                {
                    var literal = (GuardExpressions.Expr.Literal)ge;
                    string text;
                    string dataType;
                    // Integer and Real literals keep their source text unchanged, so "1.50" stays
                    // "1.50". Booleans are rewritten as "true" or "false". Any other value tag is
                    // read as Text and typed "string".
                    switch (literal.Item2.Tag)
                    {
                        case GuardExpressions.Value.Tags.Boolean:
                            text = ((GuardExpressions.Value.Boolean)literal.Item2).Item ? "true" : "false";
                            dataType = "bool";
                            break;
                        case GuardExpressions.Value.Tags.Integer:
                            text = literal.Item1.Text;
                            dataType = "int32";
                            break;
                        case GuardExpressions.Value.Tags.Real:
                            text = literal.Item1.Text;
                            dataType = "float32";
                            break;
                        default:
                            text = ((GuardExpressions.Value.Text)literal.Item2).Item;
                            dataType = "string";
                            break;
                    }
                    return mkNode("Expression", null, ListModule.OfArray(new[]
                    {
                        Tuple.Create("ExpressionKind", ModelValue.NewMString("Literal")),
                        Tuple.Create("LiteralValue", ModelValue.NewMTypedProp(mkTypedProp(text, dataType)))
                    }));
                }

                case GuardExpressions.Expr.Tags.Unary:
                {
                    var unary = (GuardExpressions.Expr.Unary)ge;
                    // A minus sign applied directly to a numeric literal is folded into one
                    // negative literal. For example, -5 becomes a Literal with text "-5" and type
                    // int32 rather than a Unary node. Any other operator, or a minus on a
                    // non-literal operand, produces a generic Unary node.
                    if (string.Equals(unary.Item2, "-") && unary.Item3.Tag == GuardExpressions.Expr.Tags.Literal)
                    {
                        var operandLiteral = (GuardExpressions.Expr.Literal)unary.Item3;
                        int valueTag = operandLiteral.Item2.Tag;
                        if (valueTag == GuardExpressions.Value.Tags.Integer || valueTag == GuardExpressions.Value.Tags.Real)
                        {
                            string dataType = valueTag == GuardExpressions.Value.Tags.Integer ? "int32" : "float32";
                            return mkNode("Expression", null, ListModule.OfArray(new[]
                            {
                                Tuple.Create("ExpressionKind", ModelValue.NewMString("Literal")),
                                Tuple.Create("LiteralValue", ModelValue.NewMTypedProp(mkTypedProp(string.Concat("-", operandLiteral.Item1.Text), dataType)))
                            }));
                        }
                    }
                    return mkNode("Expression", null, ListModule.OfArray(new[]
                    {
                        Tuple.Create("ExpressionKind", ModelValue.NewMString("Unary")),
                        Tuple.Create("Operator", ModelValue.NewMString(unary.Item2)),
                        Tuple.Create("Operands", ModelValue.NewMNodeList(ListModule.OfArray(new[]
                        {
                            BuildExpressionNode(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, unary.Item3)
                        })))
                    }));
                }

                case GuardExpressions.Expr.Tags.Binary:
                {
                    var binary = (GuardExpressions.Expr.Binary)ge;
                    // Operands are stored in source order, left then right, because operators such
                    // as "-" or "<" depend on which side is which.
                    return mkNode("Expression", null, ListModule.OfArray(new[]
                    {
                        Tuple.Create("ExpressionKind", ModelValue.NewMString("Binary")),
                        Tuple.Create("Operator", ModelValue.NewMString(binary.Item2)),
                        Tuple.Create("Operands", ModelValue.NewMNodeList(ListModule.OfArray(new[]
                        {
                            BuildExpressionNode(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, binary.Item3),
                            BuildExpressionNode(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, binary.Item4)
                        })))
                    }));
                }

                case GuardExpressions.Expr.Tags.Ref:
                {
                    Reference reference = ((GuardExpressions.Expr.Ref)ge).Item;
                    // The unit argument is given as null; the reference is resolved with the same
                    // dictionaries and system context as its enclosing expression.
                    return BuildReferenceExpression(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, reference, null);
                }

                default:
                    // Only the four tags above are supported, and any other expression form is
                    // rejected.
                    throw new InvalidOperationException("Unsupported legacy expression form in ds2/v2");
            }
        }

        internal static ModelNode BuildExpressionFromSource(Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, string exprSrc)
        {
            // A parse failure stops here, and the message includes both the parser's text and the
            // original source to help locate the bad guard.
            FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> result = parse(false, exprSrc);
            if (result.IsError)
            {
                throw new InvalidOperationException(string.Concat("Expression parse error: ", result.ErrorValue.Message, " in: ", exprSrc));
            }
            // substituteBindings is applied to the whole parsed tree before building. workBindings
            // is also passed on, because reference heads are rendered with it again during
            // resolution.
            return BuildExpressionNode(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, substituteBindings(workBindings, result.ResultValue.Expression));
        }

        internal static string FormatQuerySegment(FSharpMap<string, int> workBindings, QuerySegment seg)
        {
            // A segment without indices is returned as its plain name, with no brackets.
            if (seg.SegmentIndices.IsEmpty)
            {
                return seg.SegmentName;
            }
            // Each index argument is resolved against workBindings and the results are joined with
            // ", ". For example, a segment "axis" whose indices resolve to "1" and "2" renders as
            // "axis[1, 2]".
            FSharpList<string> indices = ListModule.Map<AstIndexArg, string>(new ResolveIndexArg(workBindings), seg.SegmentIndices);
            string joined = string.Join(", ", indices);
            return $"{seg.SegmentName}[{joined}]";
        }
    }
}
