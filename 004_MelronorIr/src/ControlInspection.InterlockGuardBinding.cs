/*
 * These closures build the per-call report and the guard operations for interlocks. For each
 * interlock, InterlockEntry registers an expression through addExpression and returns its id
 * together with a JSON entry. EntryNode keeps only the JSON, and InterlockGuardBinding keeps only
 * the "interlock:N" key paired with the id. BoundGuardOperation turns such a pair into an
 * EVALUATE_BOUND_GUARD operation by finding the expression by id in the shared expressions list.
 * That lookup only succeeds once InterlockEntry has run for the same index, so entries must be
 * built before guards.
 */
using System;
using System.Text.Json.Nodes;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using CoreEngine = Melronor.Core.CoreEngine;

namespace Melronor.Ir
{
    public static partial class ControlInspection
    {
        /// <summary>
        /// Predicate for filtering call binding declarations: it keeps only those whose CallIndex
        /// equals the captured call's CallIndex.
        /// </summary>
        internal sealed class CallIndexMatches : FSharpFunc<Melronor.Core.CallBindingDecl, bool>
        {
            public IrCallSpec call;
            internal CallIndexMatches(IrCallSpec call) => this.call = call;
            public override bool Invoke(Melronor.Core.CallBindingDecl c) => c.CallIndex == call.CallIndex;
        }
        /// <summary>
        /// Builds the report entry for one interlock of a call. It returns the expression id, when
        /// addExpression produced one, together with the JSON object holding expr, executionText, reason and
        /// expressionId.
        /// </summary>
        internal sealed class InterlockEntry : OptimizedClosures.FSharpFunc<int, IrInterlockSpec, Tuple<FSharpOption<string>, JsonNode>>
        {
            /// <summary>
            /// Captured context that Invoke passes unchanged to addExpression. The lists
            /// expressions and sourceMap are shared and mutable, so every entry built here adds to
            /// the same collections. The value r is an optional authoring range.
            /// </summary>
            public string source; public ControlProjectIr ir; public FSharpList<ScalarBinding> scalarBindings; public int[] starts; public CoreEngine.SourceToken[] sourceTokens; public List<JsonNode> expressions; public List<JsonNode> sourceMap; public IrWork caller; public IrCallSpec call; public FSharpOption<Melronor.Core.AuthoringRange> r;
            internal InterlockEntry(string source, ControlProjectIr ir, FSharpList<ScalarBinding> scalarBindings, int[] starts, CoreEngine.SourceToken[] sourceTokens, List<JsonNode> expressions, List<JsonNode> sourceMap, IrWork caller, IrCallSpec call, FSharpOption<Melronor.Core.AuthoringRange> r) { this.source = source; this.ir = ir; this.scalarBindings = scalarBindings; this.starts = starts; this.sourceTokens = sourceTokens; this.expressions = expressions; this.sourceMap = sourceMap; this.caller = caller; this.call = call; this.r = r; }
            /// <summary>
            /// The slot key passed to addExpression is "interlock:" plus the zero-based position, so the
            /// third interlock of a call gets "interlock:2". The same id is stored under
            /// "expressionId", which links the report entry to the expression registered by addExpression.
            /// </summary>
            public override Tuple<FSharpOption<string>, JsonNode> Invoke(int idx, IrInterlockSpec ilk) { var eid = addExpression(source, ir, scalarBindings, starts, sourceTokens, expressions, sourceMap, call.CallId, caller.Uid, IrInputBindings.workScope(caller), PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("interlock:%d")).Invoke(idx), FSharpOption<string>.Some(ilk.SourceExpr), FSharpOption<string>.Some(ilk.Expr), r, null); return new Tuple<FSharpOption<string>, JsonNode>(eid, (JsonNode)obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("expr", s(ilk.SourceExpr)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("executionText", s(ilk.Expr)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("reason", optText(ilk.ReasonOpt)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("expressionId", optText(eid)), FSharpList<Tuple<string, JsonNode>>.Empty)))))); }
        }
        internal sealed class EntryNode : FSharpFunc<Tuple<FSharpOption<string>, JsonNode>, JsonNode>
        {
            internal static readonly EntryNode Instance = new EntryNode();
            internal EntryNode() { }
            /// <summary>
            /// Drops the expression id and returns the JSON entry, so a mapped list of entries
            /// becomes a plain JSON array.
            /// </summary>
            public override JsonNode Invoke(Tuple<FSharpOption<string>, JsonNode> tupledArg) => tupledArg.Item2;
        }
        internal sealed class ExpressionWithId : FSharpFunc<JsonNode, bool>
        {
            public string expression;
            internal ExpressionWithId(string expression) => this.expression = expression;
            /// <summary>
            /// Compares the node's "id" string with the captured id using ordinal string equality.
            /// </summary>
            public override bool Invoke(JsonNode x) => string.Equals(x["id"].GetValue<string>(), expression);
        }
        internal sealed class BoundGuardOperation : FSharpFunc<Tuple<string, FSharpOption<string>>, FSharpOption<string>>
        {
            /// <summary>
            /// The captured expressions list is read here and never modified. The operations list
            /// receives the new guard operation, and symbolSlot maps each node reference to a slot
            /// id.
            /// </summary>
            public List<JsonNode> expressions; public List<Operation> operations; public FSharpFunc<string, string> symbolSlot; public IrCallSpec call;
            internal BoundGuardOperation(List<JsonNode> expressions, List<Operation> operations, FSharpFunc<string, string> symbolSlot, IrCallSpec call) { this.expressions = expressions; this.operations = operations; this.symbolSlot = symbolSlot; this.call = call; }
            /// <summary>
            /// A null option is F# None: an interlock with no expression id yields no operation.
            /// Otherwise SeqModule.Find scans expressions for the matching id and throws
            /// KeyNotFoundException if none matches. References are collected from the "nodes"
            /// array with NodeReference, skipping nodes it returns None for, and are mapped to
            /// slots in node order. The operation key prefixes the binding, so the binding
            /// "interlock:2" produces "guard:interlock:2". The expression id is passed as the
            /// operation's optional expression argument.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, FSharpOption<string>> tupledArg) { var binding = tupledArg.Item1; var expr = tupledArg.Item2; if (expr != null) { } else { return null; } var predicate = expr; var eid = predicate.Value; var expr0 = SeqModule.Find<JsonNode>(new ExpressionWithId(eid), expressions); var __nodes = expr0["nodes"].AsArray(); var refs = SeqModule.ToList(SeqModule.Choose<JsonNode, string>(NodeReference.Instance, __nodes)); return FSharpOption<string>.Some(addOperation(operations, call.CallId, ("guard:" + binding), "B2", "EVALUATE_BOUND_GUARD", ListModule.Map(symbolSlot, refs), FSharpList<string>.Empty, FSharpOption<string>.Some(eid), FSharpList<string>.Empty)); }
        }
        /// <summary>
        /// Pairs an entry's position with its expression id so that BoundGuardOperation can name
        /// the guard operation.
        /// </summary>
        internal sealed class InterlockGuardBinding : OptimizedClosures.FSharpFunc<int, Tuple<FSharpOption<string>, JsonNode>, Tuple<string, FSharpOption<string>>>
        {
            internal static readonly InterlockGuardBinding Instance = new InterlockGuardBinding();
            internal InterlockGuardBinding() { }
            /// <summary>
            /// Rebuilds the same "interlock:%d" key that InterlockEntry used for addExpression, so
            /// for idx 0 the binding is "interlock:0". The JSON half of the pair is ignored.
            /// </summary>
            public override Tuple<string, FSharpOption<string>> Invoke(int idx, Tuple<FSharpOption<string>, JsonNode> tupledArg) { var eid = tupledArg.Item1; var code = tupledArg.Item2; return new Tuple<string, FSharpOption<string>>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("interlock:%d")).Invoke(idx), eid); }
        }
        internal sealed class PhaseSlotId : FSharpFunc<string, string>
        {
            internal static readonly PhaseSlotId Instance = new PhaseSlotId();
            internal PhaseSlotId() { }
            /// <summary>
            /// Maps a phase name to its slot id by passing the kind "phase" to slotId.
            /// </summary>
            public override string Invoke(string p) => slotId(p, "phase");
        }
        internal sealed class IntValue : FSharpFunc<int, JsonNode>
        {
            internal static readonly IntValue Instance = new IntValue();
            internal IntValue() { }
            /// <summary>
            /// Wraps an int as a JsonValue with no node options, for use when mapping integer lists
            /// into JSON.
            /// </summary>
            public override JsonNode Invoke(int value) => JsonValue.Create(value, (JsonNodeOptions?)null);
        }
        internal sealed partial class CallNode : FSharpFunc<IrCallSpec, JsonNode>
        {
            /// <summary>
            /// Context captured for building a call's node. The lists expressions, sourceMap, slots
            /// and operations are shared and appended to while calls are processed. The map
            /// declaredByUid looks up work declarations by uid, and caller is the work that makes
            /// the call.
            /// </summary>
            public string source; public ControlProjectIr ir; public Melronor.Core.AuthoringResult authoring; public FSharpList<ScalarBinding> scalarBindings; public int[] starts; public CoreEngine.SourceToken[] sourceTokens; public List<JsonNode> expressions; public List<JsonNode> sourceMap; public List<StateSlot> slots; public List<Operation> operations; public FSharpMap<string, Melronor.Core.WorkDecl> declaredByUid; public FSharpFunc<string, string> symbolSlot; public IrWork caller;
            /// <summary>
            /// Stores every argument unchanged, so the closures created from this node share the
            /// same lists and maps as the caller.
            /// </summary>
            internal CallNode(string source, ControlProjectIr ir, Melronor.Core.AuthoringResult authoring, FSharpList<ScalarBinding> scalarBindings, int[] starts, CoreEngine.SourceToken[] sourceTokens, List<JsonNode> expressions, List<JsonNode> sourceMap, List<StateSlot> slots, List<Operation> operations, FSharpMap<string, Melronor.Core.WorkDecl> declaredByUid, FSharpFunc<string, string> symbolSlot, IrWork caller) { this.source = source; this.ir = ir; this.authoring = authoring; this.scalarBindings = scalarBindings; this.starts = starts; this.sourceTokens = sourceTokens; this.expressions = expressions; this.sourceMap = sourceMap; this.slots = slots; this.operations = operations; this.declaredByUid = declaredByUid; this.symbolSlot = symbolSlot; this.caller = caller; }
        }
    }
}
