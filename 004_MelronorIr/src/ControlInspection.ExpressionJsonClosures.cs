/*
 * These function objects let F# list and sequence helpers such as TryFind, Map, Exists and Choose
 * turn a control project IR into inspection JSON. Some are plain predicates or projections. Others
 * pair typed expression nodes with the nodes of a parsed source tree and turn relative source
 * ranges into absolute ones. The rest record expressions, source-map entries and operations by
 * appending to List instances that the caller shares with them. A guard operation can only be
 * built after addExpression has stored its expression in the shared expressions list, because
 * GuardOperation looks that expression up by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using static Melronor.Core.CoreEngine;

namespace Melronor.Ir;

public static partial class ControlInspection  {

    /// <summary>
    /// Wraps error as an F# function value so it can be passed to F# list functions; the single
    /// Instance is reused because the object holds no state.
    /// </summary>
    internal sealed class ErrorToJson : FSharpFunc<TypedInputError, JsonNode> {
        internal ErrorToJson() {
        }

        public override JsonNode Invoke(TypedInputError value) {
            return error(value);
        }

        internal static readonly ControlInspection.ErrorToJson Instance = new ControlInspection.ErrorToJson();
    }

    /// <summary>
    /// Severity is compared case-sensitively against "error", so "Error" does not match and a null
    /// severity gives false.
    /// </summary>
    internal sealed class IsErrorDiagnostic : FSharpFunc<Diagnostic, bool> {
        internal IsErrorDiagnostic() {
        }

        public override bool Invoke(Diagnostic d) {
            return string.Equals(d.Severity, "error");
        }

        internal static readonly ControlInspection.IsErrorDiagnostic Instance = new ControlInspection.IsErrorDiagnostic();
    }

    /// <summary>
    /// Tests a half-open offset range [first, finish). With first 10 and finish 15, offsets 10
    /// through 14 match and offset 15 does not.
    /// </summary>
    internal sealed class TokenInRange : FSharpFunc<SourceToken, bool> {
        public int first;

        public int finish;

        internal TokenInRange(int first, int finish) {
            this.first = first;
            this.finish = finish;
        }

        public override bool Invoke(SourceToken t) {
            if (t.Offset >= this.first) {
                return t.Offset < this.finish;
            }
            return false;
        }
    }

    /// <summary>
    /// Predicate over authoring works that captures the IR and the IR work it is looking for.
    /// </summary>
    internal sealed class MatchesAuthoringWork : FSharpFunc<AuthoringWork, bool> {
        public ControlProjectIr ir;

        public IrWork work;

        internal MatchesAuthoringWork(ControlProjectIr ir, IrWork work) {
            this.ir = ir;
            this.work = work;
        }

        public override bool Invoke(AuthoringWork candidate) {
            // Authoring works are matched by qualifying their local id with ir.ProjectName and a dot, then
            // comparing that text with the IR work's azh.
            return string.Equals(this.ir.ProjectName + "." + candidate.id, this.work.QualifiedId);
        }
    }

    /// <summary>
    /// Pairs a source-tree node with a typed node by local id. The typed id must be the expression
    /// id, one separator character, then the local id: with id "e1" and typed.Id "e1.n3" the
    /// comparison uses "n3". A shorter typed id makes Substring throw, and a node without an "id"
    /// field fails on GetValue.
    /// </summary>
    internal sealed class MatchesTypedNodeId : FSharpFunc<JsonNode, bool> {
        public string id;

        public ExpressionNode typed;

        internal MatchesTypedNodeId(string id, ExpressionNode typed) {
            this.id = id;
            this.typed = typed;
        }

        public override bool Invoke(JsonNode node) {
            return string.Equals(node["id"].GetValue<string>(), this.typed.Id.Substring(this.id.Length + 1));
        }
    }

    /// <summary>
    /// Turns a full child id into a local id by dropping the expression id and the one separator
    /// character after it, as MatchesTypedNodeId does, so both sides can be compared in the same
    /// form.
    /// </summary>
    internal sealed class StripIdPrefix : FSharpFunc<string, string> {
        public string id;

        internal StripIdPrefix(string id) {
            this.id = id;
        }

        public override string Invoke(string child) {
            return child.Substring(this.id.Length + 1);
        }
    }

    internal sealed partial class HasSourceNode : FSharpFunc<ExpressionNode, bool> {
        public string id;

        public FSharpList<JsonNode> sourceNodes;

        internal HasSourceNode(string id, FSharpList<JsonNode> sourceNodes) {
            this.id = id;
            this.sourceNodes = sourceNodes;
        }

        /// <summary>
        /// A typed node has its source node when the source tree holds a node with its local id,
        /// the same operator (in source spelling) and the same children, in order.
        /// </summary>
        public override bool Invoke(ExpressionNode typed) {
            // F# represents None as null, so a null result means no source node carries this typed
            // node's local id.
            FSharpOption<JsonNode> match = ListModule.TryFind(new ControlInspection.MatchesTypedNodeId(this.id, typed), this.sourceNodes);
            if (match == null) {
                return false;
            }
            // A source node with no "op" field cannot be matched, so it counts as a mismatch
            // rather than an error.
            JsonNode op = match.Value["op"];
            if (op == null || !string.Equals(op.GetValue<string>(), sourceOperator(typed.Op))) {
                return false;
            }
            // The typed children are reduced to local ids so that they can be compared with the
            // local ids listed in the source node.
            FSharpList<string> children = ListModule.Map(new ControlInspection.StripIdPrefix(this.id), typed.Children);
            JsonNode sourceChildren = match.Value["children"];
            // A missing "children" array counts as no children, so a leaf typed node still matches
            // a source node that leaves the field out.
            string[] expected = sourceChildren == null ? new string[0] : sourceChildren.AsArray().Select(c => c.GetValue<string>()).ToArray();
            // SequenceEqual checks order and length, so reordered or extra children make the match
            // fail.
            return children.SequenceEqual(expected);
        }
    }

    internal sealed class MatchesLocalId : FSharpFunc<JsonNode, bool> {
        public string localId;

        internal MatchesLocalId(string localId) {
            this.localId = localId;
        }

        public override bool Invoke(JsonNode node) {
            return string.Equals(node["id"].GetValue<string>(), this.localId);
        }
    }

    /// <summary>
    /// Builds the JSON for one typed expression node, binds it to a source range when it can, and
    /// records a source-map entry for it.
    /// </summary>
    internal sealed class ExpressionNodeToJson : FSharpFunc<ExpressionNode, JsonNode> {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<JsonNode> sourceMap;

        public string uid;

        public string id;

        /// <summary>
        /// A mutable reference cell holding the expression's outer authoring range, or None. Its
        /// contents are read on each Invoke, so the value current at that moment is the one used.
        /// </summary>
        public FSharpRef<FSharpOption<AuthoringRange>> r;

        public JsonObject sourceTree;

        /// <summary>
        /// When false, source-tree matches are ignored and every node is reported as not bound.
        /// </summary>
        public bool sameSourceTopology;

        internal ExpressionNodeToJson(List<JsonNode> sourceMap, string uid, string id, FSharpRef<FSharpOption<AuthoringRange>> r, JsonObject sourceTree, bool sameSourceTopology) {
            this.sourceMap = sourceMap;
            this.uid = uid;
            this.id = id;
            this.r = r;
            this.sourceTree = sourceTree;
            this.sameSourceTopology = sameSourceTopology;
        }

        public override JsonNode Invoke(ExpressionNode typed) {
            JsonNode jsonNode = nodeJson(typed);
            // Local id of the typed node, taken from the same prefix-plus-separator layout that
            // MatchesTypedNodeId relies on.
            string projectedGraph = typed.Id.Substring(this.id.Length + 1);
            // Throws if the source tree has no "nodes" array, and stops at the first node with
            // this local id.
            FSharpOption<JsonNode> projectedMatch = SeqModule.TryFind(new ControlInspection.MatchesLocalId(projectedGraph), (IEnumerable<JsonNode>)((JsonNode)this.sourceTree)["nodes"].AsArray());
            // A match only counts when the typed and source trees have the same shape; otherwise a
            // node with the same local id could sit at a different position.
            FSharpOption<JsonNode> boundMatch = (projectedMatch != null && this.sameSourceTopology) ? projectedMatch : null;
            FSharpOption<AuthoringRange> validatedSourceRange = null;
            // A range needs both an absolute anchor, the outer range, and a relative range from
            // the bound source node.
            if (this.r.contents != null && boundMatch != null) {
                AuthoringRange outer = this.r.contents.Value;
                JsonNode sourceRange = boundMatch.Value["sourceRange"];
                int startLine = sourceRange["startLine"].GetValue<int>();
                int startColumn = sourceRange["startColumn"].GetValue<int>();
                int endLine = sourceRange["endLine"].GetValue<int>();
                int endColumn = sourceRange["endColumn"].GetValue<int>();
                validatedSourceRange = FSharpOption<AuthoringRange>.Some(new AuthoringRange(outer.startLine + startLine - 1, startColumn + ((startLine == 1) ? (outer.startColumn - 1) : 0), outer.startLine + endLine - 1, endColumn + ((endLine == 1) ? (outer.startColumn - 1) : 0)));
            }
            // Unbound nodes still get a sourceRange key, with a JSON null value.
            jsonNode["sourceRange"] = (validatedSourceRange != null) ? ControlInspection.range(validatedSourceRange.Value) : null;
            jsonNode["sourceBindingStatus"] = s((validatedSourceRange != null) ? "SOURCE_BOUND" : "SOURCE_NOT_BOUND");
            // Every typed node gets a source-map entry, bound or not; unbound ones are recorded
            // with no range.
            ControlInspection.addSourceMapEntry(this.sourceMap, typed.Id, this.uid, "expression-node", validatedSourceRange);
            return jsonNode;
        }
    }

    /// <summary>An endpoint names a work of the project.</summary>
    internal sealed class IsProjectWork : FSharpFunc<string, bool> {
        public ControlProjectIr ir;

        internal IsProjectWork(ControlProjectIr ir) {
            this.ir = ir;
        }

        /// <summary>
        /// Matches on the unqualified w.Id, whereas MatchesWorkReference matches on QualifiedId.
        /// </summary>
        public override bool Invoke(string owner) {
            return ListModule.Exists(FSharpFunc<IrWork, bool>.FromConverter(w => string.Equals(w.Id, owner)), this.ir.Works);
        }
    }

    /// <summary>
    /// Used by SymbolSlotOf to decide whether a guard reference names a work, by comparing it with
    /// each work's qualified id.
    /// </summary>
    internal sealed class MatchesWorkReference : FSharpFunc<IrWork, bool> {
        public string reference;

        internal MatchesWorkReference(string reference) {
            this.reference = reference;
        }

        public override bool Invoke(IrWork w) {
            return string.Equals(w.QualifiedId, this.reference);
        }
    }

    internal sealed class SymbolSlotOf : FSharpFunc<string, string> {
        public ControlProjectIr ir;

        internal SymbolSlotOf(ControlProjectIr ir) {
            this.ir = ir;
        }

        /// <summary>
        /// Chooses the slot for a guard reference in a fixed order. A reference that names a work
        /// in ir.Works reads that work's "phase" slot. A reference that starts with "token." reads
        /// the token slot named by the remainder, since 6 is the length of "token.". Any other
        /// reference reads its own "value" slot. A work match wins even when the reference also
        /// starts with "token.".
        /// </summary>
        public override string Invoke(string reference) {
            FSharpOption<IrWork> fsharpOption = ListModule.TryFind(new ControlInspection.MatchesWorkReference(reference), this.ir.Works);
            if (fsharpOption != null) {
                // The slot is keyed by the matched work's Id, not by the qualified reference text
                // that found it.
                return ControlInspection.slotId(fsharpOption.Value.Id, "phase");
            }
            if (reference.StartsWith("token.", StringComparison.Ordinal)) {
                return ControlInspection.slotId("token", reference.Substring(6));
            }
            return ControlInspection.slotId(reference, "value");
        }
    }

    /// <summary>
    /// Projection to a scalar field's name, kept as one shared Instance for F# mapping functions.
    /// </summary>
    internal sealed class FieldName : FSharpFunc<IrScalarField, string> {
        internal FieldName() {
        }

        public override string Invoke(IrScalarField field) {
            return field.Name;
        }

        internal static readonly ControlInspection.FieldName Instance = new ControlInspection.FieldName();
    }

    /// <summary>
    /// Projection from a product schema to its field list, for use in F# collecting or mapping.
    /// </summary>
    internal sealed class ProductFields : FSharpFunc<IrProductSchema, FSharpList<IrScalarField>> {
        internal ProductFields() {
        }

        public override FSharpList<IrScalarField> Invoke(IrProductSchema p) {
            return p.Fields;
        }

        internal static readonly ControlInspection.ProductFields Instance = new ControlInspection.ProductFields();
    }

    /// <summary>
    /// Two-argument function over an index and a pair of scope work and interlock spec, shaped for
    /// indexed mapping over a work's interlocks. Each call registers one interlock expression and
    /// returns its optional expression id together with its JSON.
    /// </summary>
    internal sealed class InterlockToJson : OptimizedClosures.FSharpFunc<int, Tuple<IrWork, IrInterlockSpec>, Tuple<FSharpOption<string>, JsonNode>> {
        public string source;

        public ControlProjectIr ir;

        public FSharpList<ScalarBinding> scalarBindings;

        public int[] starts;

        public SourceToken[] sourceTokens;

        public List<JsonNode> expressions;

        public List<JsonNode> sourceMap;

        public IrWork work;

        public FSharpOption<AuthoringRange> r;

        internal InterlockToJson(string source, ControlProjectIr ir, FSharpList<ScalarBinding> scalarBindings, int[] starts, SourceToken[] sourceTokens, List<JsonNode> expressions, List<JsonNode> sourceMap, IrWork work, FSharpOption<AuthoringRange> r) {
            this.source = source;
            this.ir = ir;
            this.scalarBindings = scalarBindings;
            this.starts = starts;
            this.sourceTokens = sourceTokens;
            this.expressions = expressions;
            this.sourceMap = sourceMap;
            this.work = work;
            this.r = r;
        }

        public override Tuple<FSharpOption<string>, JsonNode> Invoke(int idx, Tuple<IrWork, IrInterlockSpec> patternInput) {
            // The expression is named "interlock:" plus the index, so index 0 gives "interlock:0".
            // It is owned by this.work but takes its uid and scope from the scope work. The
            // authoring range r belongs to this.work, so it is passed only when the interlock is
            // scoped to that same work; otherwise no outer range is given and no source range can
            // be bound.
            FSharpOption<string> fSharpOption = ControlInspection.addExpression(this.source, this.ir, this.scalarBindings, this.starts, this.sourceTokens, this.expressions, this.sourceMap, this.work.Id, patternInput.Item1.Uid, IrInputBindings.workScope(patternInput.Item1), PrintfModule.PrintFormatToStringThen((Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, string>, Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("interlock:%d")).Invoke(idx), FSharpOption<string>.Some(patternInput.Item2.SourceExpr), FSharpOption<string>.Some(patternInput.Item2.Expr), string.Equals(patternInput.Item1.Id, this.work.Id) ? this.r : null, null);
            // The JSON keeps both the authored SourceExpr and the executable Expr, along with the
            // scope work id and the expression id that addExpression returned.
            return new Tuple<FSharpOption<string>, JsonNode>(fSharpOption, ControlInspection.obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("expr", ControlInspection.s(patternInput.Item2.SourceExpr)), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create<string, JsonNode>("executionText", ControlInspection.s(patternInput.Item2.Expr)), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create<string, JsonNode>("reason", ControlInspection.optText(patternInput.Item2.ReasonOpt)), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create<string, JsonNode>("scopeWorkId", ControlInspection.s(patternInput.Item1.Id)), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create<string, JsonNode>("expressionId", ControlInspection.optText(fSharpOption)), FSharpList<Tuple<string, JsonNode>>.Empty)))))));
        }
    }

    internal sealed class MatchesExpressionId : FSharpFunc<JsonNode, bool> {
        public string expression;

        internal MatchesExpressionId(string expression) {
            this.expression = expression;
        }

        public override bool Invoke(JsonNode x) {
            return string.Equals(x["id"].GetValue<string>(), this.expression);
        }
    }

    /// <summary>
    /// Used with Choose so that expression nodes without a "reference" field are left out instead
    /// of failing.
    /// </summary>
    internal sealed class NodeReference : FSharpFunc<JsonNode, FSharpOption<string>> {
        internal NodeReference() {
        }

        public override FSharpOption<string> Invoke(JsonNode n) {
            if (n["reference"] == null) {
                return null;
            }
            return FSharpOption<string>.Some(n["reference"].GetValue<string>());
        }

        internal static readonly ControlInspection.NodeReference Instance = new ControlInspection.NodeReference();
    }

    /// <summary>
    /// Turns a pair of guard key and optional expression id into an evaluation operation and
    /// returns the new operation's id.
    /// </summary>
    internal sealed class GuardOperation : FSharpFunc<Tuple<string, FSharpOption<string>>, FSharpOption<string>> {
        public List<JsonNode> expressions;

        public List<Operation> operations;

        public FSharpFunc<string, string> symbolSlot;

        public IrWork work;

        internal GuardOperation(List<JsonNode> expressions, List<Operation> operations, FSharpFunc<string, string> symbolSlot, IrWork work) {
            this.expressions = expressions;
            this.operations = operations;
            this.symbolSlot = symbolSlot;
            this.work = work;
        }

        public override FSharpOption<string> Invoke(Tuple<string, FSharpOption<string>> patternInput) {
            string item = patternInput.Item1;
            FSharpOption<string> fSharpOption = patternInput.Item2;
            // An expression that addExpression did not register has no id, so no guard operation
            // is created for it.
            if (fSharpOption == null) {
                return null;
            }
            FSharpOption<string> fSharpOption2 = fSharpOption;
            string value = fSharpOption2.Value;
            // Find throws if no expression has this id, so the id must already have been added to
            // expressions by addExpression. Nodes without a "reference" field are skipped.
            FSharpList<string> references = SeqModule.ToList(SeqModule.Choose(ControlInspection.NodeReference.Instance, (IEnumerable<JsonNode>)SeqModule.Find(new ControlInspection.MatchesExpressionId(value), this.expressions)["nodes"].AsArray()));
            // The operation is named "guard:" plus the key, for example "guard:interlock:0". It
            // reads one slot per reference, in node order, and keeps duplicate references. It
            // carries the expression id so that the operation and its expression stay linked.
            return FSharpOption<string>.Some(ControlInspection.addOperation(this.operations, this.work.Id, "guard:" + item, "B2", "EVALUATE_BOUND_GUARD", ListModule.Map(this.symbolSlot, references), FSharpList<string>.Empty, FSharpOption<string>.Some(value), FSharpList<string>.Empty));
        }
    }

    /// <summary>
    /// Rebuilds the "interlock:%d" key that InterlockToJson used for the same index and pairs it
    /// with that call's expression id, producing GuardOperation's input. The indexes only line up
    /// if both run over the interlocks in the same order.
    /// </summary>
    internal sealed class InterlockGuardKey : OptimizedClosures.FSharpFunc<int, Tuple<FSharpOption<string>, JsonNode>, Tuple<string, FSharpOption<string>>> {
        internal InterlockGuardKey() {
        }

        public override Tuple<string, FSharpOption<string>> Invoke(int idx, Tuple<FSharpOption<string>, JsonNode> patternInput) {
            return Tuple.Create<string, FSharpOption<string>>(PrintfModule.PrintFormatToStringThen((Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, string>, Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("interlock:%d")).Invoke(idx), patternInput.Item1);
        }

        internal static readonly ControlInspection.InterlockGuardKey Instance = new ControlInspection.InterlockGuardKey();
    }

    /// <summary>
    /// Matches token assignments on field name alone, so with duplicate fields TryFind picks the
    /// first one declared.
    /// </summary>
    internal sealed class MatchesTokenField : FSharpFunc<TokenAssignOp, bool> {
        public TokenAssignOp operation;

        internal MatchesTokenField(TokenAssignOp operation) {
            this.operation = operation;
        }

        public override bool Invoke(TokenAssignOp candidate) {
            return string.Equals(candidate.Field, this.operation.Field);
        }
    }

    /// <summary>
    /// Registers the expression of one token assignment and returns its JSON.
    /// </summary>
    internal sealed class TokenOpToJson : FSharpFunc<TokenAssignOp, JsonNode> {
        public string source;

        public ControlProjectIr ir;

        public FSharpList<ScalarBinding> scalarBindings;

        public int[] starts;

        public SourceToken[] sourceTokens;

        public List<JsonNode> expressions;

        public List<JsonNode> sourceMap;

        public IrWork work;

        public FSharpOption<AuthoringRange> r;

        public FSharpOption<WorkDecl> decl;

        public string scope;

        internal TokenOpToJson(string source, ControlProjectIr ir, FSharpList<ScalarBinding> scalarBindings, int[] starts, SourceToken[] sourceTokens, List<JsonNode> expressions, List<JsonNode> sourceMap, IrWork work, FSharpOption<AuthoringRange> r, FSharpOption<WorkDecl> decl, string scope) {
            this.source = source;
            this.ir = ir;
            this.scalarBindings = scalarBindings;
            this.starts = starts;
            this.sourceTokens = sourceTokens;
            this.expressions = expressions;
            this.sourceMap = sourceMap;
            this.work = work;
            this.r = r;
            this.decl = decl;
            this.scope = scope;
        }

        public override JsonNode Invoke(TokenAssignOp operation) {
            // The authored source text comes from the declared work's matching token op. Without a
            // declaration, or without a matching field, the source text is None and only the
            // execution text is recorded.
            FSharpOption<TokenAssignOp> fSharpOption = ((this.decl != null) ? ListModule.TryFind(new ControlInspection.MatchesTokenField(operation), this.decl.Value.TokenOps) : null);
            FSharpOption<string> fSharpOption2 = ((fSharpOption != null) ? FSharpOption<string>.Some(fSharpOption.Value.ExprText) : null);
            // Token expressions are named "token:" plus the field, always use this work's uid and
            // scope, and take the work's authoring range r as it is.
            FSharpOption<string> fSharpOption3 = ControlInspection.addExpression(this.source, this.ir, this.scalarBindings, this.starts, this.sourceTokens, this.expressions, this.sourceMap, this.work.Id, this.work.Uid, this.scope, "token:" + operation.Field, fSharpOption2, FSharpOption<string>.Some(operation.ExprText), this.r, null);
            return ControlInspection.obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("field", ControlInspection.s(operation.Field)), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create<string, JsonNode>("executionText", ControlInspection.s(operation.ExprText)), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create<string, JsonNode>("expressionId", ControlInspection.optText(fSharpOption3)), FSharpList<Tuple<string, JsonNode>>.Empty))));
        }
    }

    /// <summary>
    /// Keeps only the JSON from InterlockToJson's pairs, dropping the expression id that is kept
    /// for building guards.
    /// </summary>
    internal sealed class SecondOfPair : FSharpFunc<Tuple<FSharpOption<string>, JsonNode>, JsonNode> {
        internal SecondOfPair() {
        }

        public override JsonNode Invoke(Tuple<FSharpOption<string>, JsonNode> patternInput) {
            return patternInput.Item2;
        }

        internal static readonly ControlInspection.SecondOfPair Instance = new ControlInspection.SecondOfPair();
    }

    /// <summary>
    /// Projection to a call spec's CallId, as a shared function value.
    /// </summary>
    internal sealed class CallName : FSharpFunc<IrCallSpec, string> {
        internal CallName() {
        }

        public override string Invoke(IrCallSpec c) {
            return c.CallId;
        }

        internal static readonly ControlInspection.CallName Instance = new ControlInspection.CallName();
    }

    internal sealed partial class WorkToJson : FSharpFunc<IrWork, JsonNode> {
        public string source;

        public ControlProjectIr ir;

        public Melronor.Core.AuthoringResult authoring;

        public FSharpList<ScalarBinding> scalarBindings;

        public int[] starts;

        public SourceToken[] sourceTokens;

        public List<JsonNode> expressions;

        public List<JsonNode> sourceMap;

        public List<StateSlot> slots;

        public List<Operation> operations;

        /// <summary>
        /// Declared work data keyed by uid, from which TokenOpToJson's optional declaration can be
        /// obtained.
        /// </summary>
        public FSharpMap<string, WorkDecl> declaredByUid;

        /// <summary>
        /// Maps a guard reference to the state slot it reads, with the same signature as
        /// SymbolSlotOf and GuardOperation.symbolSlot.
        /// </summary>
        public FSharpFunc<string, string> symbolSlot;
    }

}
