using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir
{
    public static partial class ControlInspection
    {
        /// <summary>The edge transaction builder shares the project and the growing lists.</summary>
        internal sealed partial class qa
        {
            public ControlProjectIr ir;
            public List<Operation> operations;
            public List<Transaction> transactions;
            public List<JsonNode> sourceMap;

            internal qa(ControlProjectIr ir, List<Operation> operations, List<Transaction> transactions, List<JsonNode> sourceMap)
            {
                this.ir = ir;
                this.operations = operations;
                this.transactions = transactions;
                this.sourceMap = sourceMap;
            }
        }

        /// <summary>The work an endpoint names.</summary>
        internal sealed class EndpointRefOf : FSharpFunc<EndpointItem, string>
        {
            internal static readonly EndpointRefOf Instance = new EndpointRefOf();
            public override string Invoke(EndpointItem item) => item.Ref;
        }

        /// <summary>The role of an endpoint as written (normal, drop, clone, exit).</summary>
        internal sealed class EndpointRoleOf : FSharpFunc<EndpointItem, string>
        {
            internal static readonly EndpointRoleOf Instance = new EndpointRoleOf();
            public override string Invoke(EndpointItem item) => item.Role.AsString;
        }

        /// <summary>The id of one named slot of a work.</summary>
        internal sealed class NamedSlotId : FSharpFunc<string, string>
        {
            public string name;
            internal NamedSlotId(string name) => this.name = name;
            public override string Invoke(string owner) => slotId(owner, name);
        }

        internal sealed partial class CallNode
        {
            /// <summary>
            /// One call of the caller: its guards as expressions and guard operations, the request
            /// operation they gate, and the call's record.
            /// </summary>
            public override JsonNode Invoke(IrCallSpec call)
            {
                FSharpOption<AuthoringWork> authoringWork = findAuthoringWork(ir, authoring, caller);
                FSharpOption<AuthoringRange> r = authoringWork != null ? FSharpOption<AuthoringRange>.Some(authoringWork.Value.sourceRange) : null;
                addSourceMapEntry(sourceMap, call.CallId, caller.Uid, "call", r);
                FSharpOption<WorkDecl> declaredWork = MapModule.TryFind(caller.Uid, declaredByUid);
                FSharpOption<CallBindingDecl> declared = declaredWork != null ? ListModule.TryFind(new CallIndexMatches(call), declaredWork.Value.CallBindings) : null;
                string scope = IrInputBindings.workScope(caller);
                FSharpOption<string> whenId = addExpression(source, ir, scalarBindings, starts, sourceTokens, expressions, sourceMap, call.CallId, caller.Uid, scope, "when", declared != null ? declared.Value.WhenExpr : null, call.WhenExpr, r, null);
                FSharpOption<string> whileId = addExpression(source, ir, scalarBindings, starts, sourceTokens, expressions, sourceMap, call.CallId, caller.Uid, scope, "while", declared != null ? declared.Value.WhileExpr : null, call.WhileExpr, r, null);
                FSharpList<Tuple<FSharpOption<string>, JsonNode>> interlockEntries = ListModule.MapIndexed<IrInterlockSpec, Tuple<FSharpOption<string>, JsonNode>>(new InterlockEntry(source, ir, scalarBindings, starts, sourceTokens, expressions, sourceMap, caller, call, r), call.Interlocks);
                FSharpList<Tuple<string, FSharpOption<string>>> conditions = ListModule.OfArray(new[] {
                    new Tuple<string, FSharpOption<string>>("when", whenId),
                    new Tuple<string, FSharpOption<string>>("while", whileId) });
                FSharpList<string> guards = ListModule.Choose(new BoundGuardOperation(expressions, operations, symbolSlot, call),
                    ListModule.Append(conditions, ListModule.MapIndexed<Tuple<FSharpOption<string>, JsonNode>, Tuple<string, FSharpOption<string>>>(InterlockGuardBinding.Instance, interlockEntries)));
                string requestSlot = addSlot(slots, call.CallId, "request", "retain", "bool", FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false)), "call-request", "RUN_LOCAL");
                FSharpList<string> reads = ListModule.Map(PhaseSlotId.Instance, ListModule.OfArray(new[] { caller.Id, call.TargetWorkId }));
                string requestOp = addOperation(operations, call.CallId, "request", "B2", "ISSUE_CALL_REQUEST", reads, ListModule.Singleton(requestSlot), whenId, guards);
                return obj(ListModule.OfArray(new[] {
                    new Tuple<string, JsonNode>("id", s(call.CallId)),
                    new Tuple<string, JsonNode>("callIndex", n(call.CallIndex)),
                    new Tuple<string, JsonNode>("callerWorkId", s(call.CallerWorkId)),
                    new Tuple<string, JsonNode>("targetWorkId", s(call.TargetWorkId)),
                    new Tuple<string, JsonNode>("targetSystem", s(call.TargetSystemName)),
                    new Tuple<string, JsonNode>("targetApi", optText(call.TargetApiNameOpt)),
                    new Tuple<string, JsonNode>("observeWorkId", optText(call.ObserveWorkIdOpt)),
                    new Tuple<string, JsonNode>("predecessorCallIds", strs(call.PredecessorCallIds)),
                    new Tuple<string, JsonNode>("predecessorCallIndices", new JsonArray(ListModule.ToArray(ListModule.Map(IntValue.Instance, call.PredecessorCallIndices)))),
                    new Tuple<string, JsonNode>("reuseCompleted", b(call.ReuseCompleted)),
                    new Tuple<string, JsonNode>("whenExpressionId", optText(whenId)),
                    new Tuple<string, JsonNode>("whileExpressionId", optText(whileId)),
                    new Tuple<string, JsonNode>("interlocks", new JsonArray(ListModule.ToArray(ListModule.Map(EntryNode.Instance, interlockEntries)))),
                    new Tuple<string, JsonNode>("ioSpecs", strs(call.IoSpecs)),
                    new Tuple<string, JsonNode>("requestSlot", s(requestSlot)),
                    new Tuple<string, JsonNode>("requestOperationId", s(requestOp)),
                    new Tuple<string, JsonNode>("sourceRange", r != null ? range(r.Value) : null) }));
            }
        }

        /// <summary>An io statement: direction, type, quoted address and the comparison or assignment.</summary>
        internal static readonly Regex ioStatement = new Regex("^\\s*(input|output)\\s+(bool|int32|float32|string)\\s+at\\s+(\"(?:[^\"\\\\]|\\\\.)*\")\\s*(.*)$", RegexOptions.CultureInvariant);

        /// <summary>
        /// Inspects a DS2 source: lowers it to the control IR and writes the IR as the inspection
        /// document (works, calls, edge transactions, mutexes, passive resources, products,
        /// variables, observes, APIs, io points, the state slots and scan operations each work and
        /// call implies, typed expressions and the source map), with irHash over the document.
        /// A source with error diagnostics gives status ERROR and its diagnostics only.
        /// </summary>
        public static JsonObject compile(string source, int scanPeriodMs)
        {
            Tuple<SdfDocument, FSharpList<Diagnostic>> parsed = CoreEngine.parseAndAnalyzeDs2(source);
            SdfDocument sdf = parsed.Item1;
            JsonNode diagnostics = new JsonArray(ListModule.ToArray(ListModule.Map(DiagnosticJson.Instance, parsed.Item2)));
            if (ListModule.Exists(IsErrorDiagnostic.Instance, parsed.Item2))
            {
                return obj(ListModule.OfArray(new[] {
                    new Tuple<string, JsonNode>("schema", s(Schema)),
                    new Tuple<string, JsonNode>("compilerVersion", s(CompilerVersion)),
                    new Tuple<string, JsonNode>("status", s("ERROR")),
                    new Tuple<string, JsonNode>("diagnostics", diagnostics) }));
            }
            AuthoringResult authoring = AuthoringEngine.analyze(source);
            ControlProjectIr ir = IrLowering.lowerSdfToIr(sdf, scanPeriodMs);
            FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings = IrInputBindings.createWithAllProducts(ir);
            if (bindings.IsError)
                throw new InvalidOperationException(bindings.ErrorValue.Code + ": " + bindings.ErrorValue.Message);
            FSharpList<ScalarBinding> scalarBindings = bindings.ResultValue;
            var lineStarts = new List<int> { 0 };
            for (int i = 0; i < source.Length; i++)
                if (source[i] == '\n')
                    lineStarts.Add(i + 1);
            int[] starts = lineStarts.ToArray();
            CoreEngine.SourceToken[] sourceTokens = CoreEngine.tokenizeForAuthoring(source);
            FSharpMap<string, WorkDecl> declaredByUid = MapModule.Empty<string, WorkDecl>();
            foreach (SystemDecl system in sdf.Project.Systems)
                foreach (WorkDecl work in system.Works.Concat(system.Flows.SelectMany(f => f.Works)))
                    declaredByUid = declaredByUid.Add(work.Uid, work);
            FSharpFunc<string, string> symbolSlot = new SymbolSlotOf(ir);

            var expressions = new List<JsonNode>();
            var sourceMap = new List<JsonNode>();
            var slots = new List<StateSlot>();
            var operations = new List<Operation>();
            var transactions = new List<Transaction>();

            FSharpList<JsonNode> works = ListModule.Map(new WorkToJson(source, ir, authoring, scalarBindings, starts, sourceTokens, expressions, sourceMap, slots, operations, declaredByUid, symbolSlot), ir.Works);
            var calls = new List<JsonNode>();
            foreach (IrWork caller in ir.Works)
                calls.AddRange(ListModule.Map(new CallNode(source, ir, authoring, scalarBindings, starts, sourceTokens, expressions, sourceMap, slots, operations, declaredByUid, symbolSlot, caller), caller.CallBindings));
            FSharpList<JsonNode> edges = ListModule.Map(new qa(ir, operations, transactions, sourceMap), ir.Edges);
            FSharpList<JsonNode> mutexes = ListModule.MapIndexed(new MutexJson(transactions), ir.Mutexes);
            FSharpList<Tuple<string, FSharpList<IrWork>>> passiveGroups = ListModule.SortBy(GroupKey.Instance,
                ListModule.Choose(new ClassifyPassiveGroup(ir), ListModule.GroupBy(WorkOwnerKey.Instance, ListModule.Filter(IsPassiveSystemWork.Instance, ir.Works))));
            var ioPoints = new List<JsonNode>();
            foreach (IrWork work in ir.Works)
            {
                int index = 0;
                foreach (string raw in work.IoSpecs)
                {
                    FSharpOption<JsonNode> entry = Entry(ioStatement, work.Id, index++, "work", raw);
                    if (entry != null)
                        ioPoints.Add(entry.Value);
                }
                foreach (IrCallSpec call in work.CallBindings)
                {
                    index = 0;
                    foreach (string raw in call.IoSpecs)
                    {
                        FSharpOption<JsonNode> entry = Entry(ioStatement, call.CallId, index++, "call", raw);
                        if (entry != null)
                            ioPoints.Add(entry.Value);
                    }
                }
            }
            foreach (IoBindingEntry binding in ir.IoBindingPlan)
            {
                if (!string.IsNullOrEmpty(binding.SensorInputAddress))
                    ioPoints.Add(IopEntry(binding.WorkId, FSharpOption<ScalarKind>.Some(ScalarKind.BooleanKind), binding.SensorInputAddress, "io-binding-plan"));
                if (!string.IsNullOrEmpty(binding.ActuatorOutputAddress))
                    ioPoints.Add(IopEntry(binding.WorkId, FSharpOption<ScalarKind>.Some(ScalarKind.BooleanKind), binding.ActuatorOutputAddress, "io-binding-plan"));
            }

            JsonObject document = obj(ListModule.OfArray(new[] {
                new Tuple<string, JsonNode>("schema", s(Schema)),
                new Tuple<string, JsonNode>("planSchema", s(PlanSchema)),
                new Tuple<string, JsonNode>("compilerVersion", s(CompilerVersion)),
                new Tuple<string, JsonNode>("status", s("OK")),
                new Tuple<string, JsonNode>("projectName", s(ir.ProjectName)),
                new Tuple<string, JsonNode>("projectUid", s(ir.ProjectUid)),
                new Tuple<string, JsonNode>("languageVersion", s(ir.LanguageVersion)),
                new Tuple<string, JsonNode>("scanPeriodMs", n(ir.ScanPeriodMs)),
                new Tuple<string, JsonNode>("activeSystems", strs(ir.ActiveSystems)),
                new Tuple<string, JsonNode>("entryWorkIds", strs(ir.EntryWorkIds)),
                new Tuple<string, JsonNode>("diagnostics", diagnostics),
                new Tuple<string, JsonNode>("typedInputErrors", new JsonArray(ListModule.ToArray(ListModule.Map(ErrorJson.Instance, ir.TypedInputErrors)))),
                new Tuple<string, JsonNode>("stages", new JsonArray(ListModule.ToArray(stages()))),
                new Tuple<string, JsonNode>("works", new JsonArray(ListModule.ToArray(works))),
                new Tuple<string, JsonNode>("calls", new JsonArray(calls.ToArray())),
                new Tuple<string, JsonNode>("edges", new JsonArray(ListModule.ToArray(edges))),
                new Tuple<string, JsonNode>("mutexes", new JsonArray(ListModule.ToArray(mutexes))),
                new Tuple<string, JsonNode>("zoneMutexes", new JsonArray(ListModule.ToArray(ListModule.Map(ZoneMutexJson.Instance, ir.ZoneMutexes)))),
                new Tuple<string, JsonNode>("passiveSystems", new JsonArray(ListModule.ToArray(ListModule.Map(PassiveSystemJson.Instance, passiveGroups)))),
                new Tuple<string, JsonNode>("products", new JsonArray(ListModule.ToArray(ListModule.Map(ProductSchemaJson.Instance, ir.Products)))),
                new Tuple<string, JsonNode>("variables", new JsonArray(ListModule.ToArray(ListModule.Map(ScopedVariableJson.Instance, ir.Variables)))),
                new Tuple<string, JsonNode>("observes", new JsonArray(ListModule.ToArray(ListModule.Map(ScopedObserveJson.Instance, ir.Observes)))),
                new Tuple<string, JsonNode>("apis", new JsonArray(ListModule.ToArray(ListModule.Map(ApiDeclJson.Instance, ir.Apis)))),
                new Tuple<string, JsonNode>("apiRounds", new JsonArray(ListModule.ToArray(ListModule.Map(ApiRoundJson.Instance, ir.ApiRounds)))),
                new Tuple<string, JsonNode>("ioPoints", new JsonArray(ioPoints.ToArray())),
                new Tuple<string, JsonNode>("ioBindings", new JsonArray(ListModule.ToArray(ListModule.Map(IoBindingEntryJson.Instance, ir.IoBindingPlan)))),
                new Tuple<string, JsonNode>("idBundles", new JsonArray(ListModule.ToArray(ListModule.Map(IdBundleJson.Instance, ir.Minted4IdRegistry)))),
                new Tuple<string, JsonNode>("slots", new JsonArray(slots.Select(x => slotJson(x)).ToArray())),
                new Tuple<string, JsonNode>("operations", new JsonArray(operations.Select(x => operationJson(x)).ToArray())),
                new Tuple<string, JsonNode>("transactions", new JsonArray(transactions.Select(x => transactionJson(x)).ToArray())),
                new Tuple<string, JsonNode>("expressions", new JsonArray(ListModule.ToArray(ListModule.Map(CloneNode1.Instance, ListModule.OfSeq(expressions))))),
                new Tuple<string, JsonNode>("sourceMap", new JsonArray(ListModule.ToArray(ListModule.Map(CloneNode2.Instance, ListModule.OfSeq(sourceMap))))) }));
            document["irHash"] = s("sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(document.ToJsonString()))).ToLowerInvariant());
            return document;
        }
    }
}

namespace Melronor.Ir
{
    public static partial class ControlInspection
    {
        /// <summary>
        /// Binds each recorded decision to the inspection's expression and guard operation: the
        /// owner's interlock expression with the decision's expression text, else any expression of
        /// the owner with that text; the operation is the owner's guard operation for that
        /// expression's role (any interlock guard of the owner for an interlock). A decision that
        /// matches nothing gets null ids and status UNBOUND.
        /// </summary>
        internal static void bindDecisions(FSharpList<JsonNode> operations, FSharpList<JsonNode> expressions, JsonArray decisions, Unit unitVar)
        {
            foreach (JsonNode decision in decisions)
            {
                if (decision is not JsonObject record)
                    continue;
                string owner = readString(decision, "ownerId");
                FSharpOption<JsonNode> expression = ListModule.TryFind(new InterlockDecisionMatch(decision, owner), expressions)
                    ?? ListModule.TryFind(new DecisionExecutionMatch(decision, owner), expressions);
                FSharpOption<JsonNode> operation = null;
                if (expression != null)
                {
                    string role = readString(expression.Value, "role");
                    operation = ListModule.TryFind(new OperationKeyMatch(owner, "guard:" + role), operations);
                    if (operation == null && role.StartsWith("interlock:", StringComparison.Ordinal))
                        operation = ListModule.TryFind(new InterlockGuardMatch(owner), operations);
                }
                record["expressionId"] = expression != null ? s(readString(expression.Value, "id")) : null;
                record["operationId"] = operation != null ? s(readString(operation.Value, "id")) : null;
                record["bindingStatus"] = s(expression != null ? "BOUND" : "UNBOUND");
            }
        }
    }
}
