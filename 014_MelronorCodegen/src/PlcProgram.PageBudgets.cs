/*
 * Builds the JSON page artifact for a PLC program from a list of 1-based network indices, along
 * with the small function objects that page building hands to F# list operations.
 * PageJsonBuilder.Invoke rejects bad index lists, checks expression depth for each selected
 * instruction, then builds each network's graph under a page-wide object counter. It projects each
 * graph to a ladder view, aligns it, and serializes nodes, wires and source-map entries. The
 * finished page is hashed and size-checked, and any exception in this path is returned as an error
 * artifact instead of being thrown. BudgetedGraphBuilder hands out local ids from shared counters,
 * so its state persists across calls.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    internal sealed partial class InstructionJsonMapper : FSharpFunc<Instruction, JsonObject>
    {
        internal InstructionJsonMapper(Dictionary<int, Tuple<int, int>> spans,
                                       FSharpFunc<Instruction, FSharpOption<IrWork>> owner,
                                       FSharpFunc<Instruction, Tuple<string, string, string, string>> rungMeta,
                                       Dictionary<string, JsonNode> ranges)
        {
            this.spans = spans;
            this.owner = owner;
            this.rungMeta = rungMeta;
            this.ranges = ranges;
        }

        /// <summary>
        /// Passes an empty node-id list, so these rung entries carry no node ids, unlike the page
        /// sourceMap entries, which list the ids of the instruction's graph nodes.
        /// </summary>
        public override JsonObject Invoke(Instruction op) =>
            ToNetworkRungJson(owner, rungMeta, ranges, spans, op, FSharpList<int>.Empty);
    }

    /// <summary>
    /// Adapts ValidateExpressionDepth to a two-argument F# function so it can be passed where a
    /// curried depth checker is expected.
    /// </summary>
    internal sealed class ExpressionDepthChecker : OptimizedClosures.FSharpFunc<int, ScalarExpression, Unit>
    {
        internal static readonly ExpressionDepthChecker Instance = new ExpressionDepthChecker();

        internal ExpressionDepthChecker()
        {
        }

        public override Unit Invoke(int depth, ScalarExpression expression)
        {
            ValidateExpressionDepth(depth, expression);
            // Returning null yields F# unit at runtime.
            return null;
        }
    }

    /// <summary>
    /// Local id allocator whose count and offset are FSharpRef cells, so increments made here are
    /// seen by every holder of the same cells. For example, with baseId 1000 and offset 0, the
    /// first call returns 1001 and the second returns 1002.
    /// </summary>
    internal sealed class BudgetedGraphBuilder : FSharpFunc<Unit, int>
    {
        public string objectReason;
        public long objectLimit;
        public FSharpRef<int> count;
        public int baseId;
        public FSharpRef<int> offset;

        internal BudgetedGraphBuilder(string objectReason, long objectLimit, FSharpRef<int> count, int baseId, FSharpRef<int> offset)
        {
            this.objectReason = objectReason;
            this.objectLimit = objectLimit;
            this.count = count;
            this.baseId = baseId;
            this.offset = offset;
        }

        public override int Invoke(Unit unitVar0)
        {
            // The offset is incremented before the check, so the first id is baseId + 1 and the
            // offset is compared with 8192 on every allocation.
            offset.contents = offset.contents + 1;
            bounded("NETWORK_OBJECT_BUDGET", 8192L, offset.contents, "Requested network exceeds its localId allocation");
            // The count cell can be shared across networks, which lets objectLimit act as a budget
            // for a whole artifact rather than for one network.
            count.contents = count.contents + 1;
            bounded(objectReason, objectLimit, count.contents, "Requested PLC artifact exceeds its graphic object budget");
            // The id is returned only after both budget checks have run for this allocation.
            return baseId + offset.contents;
        }
    }

    internal sealed class AlignmentLabelSelector : FSharpFunc<Instruction, string>
    {
        internal static readonly AlignmentLabelSelector Instance = new AlignmentLabelSelector();

        internal AlignmentLabelSelector()
        {
        }

        /// <summary>
        /// Every instruction gets the same label, whatever it is.
        /// </summary>
        public override string Invoke(Instruction _arg1) => "network";
    }

    internal sealed class IndexOutOfRangeCheck : FSharpFunc<int, bool>
    {
        public Program program;

        internal IndexOutOfRangeCheck(Program program)
        {
            this.program = program;
        }

        /// <summary>
        /// Valid indices run from 1 to the instruction count, and this returns true for a bad
        /// index. With 5 instructions, 0 and 6 return true, while 1 through 5 return false.
        /// </summary>
        public override bool Invoke(int n) => n < 1 || n > program.InstructionList.Length;
    }

    internal sealed class RequestedNetworkFilter : FSharpFunc<Instruction, bool>
    {
        public FSharpSet<int> requested;

        internal RequestedNetworkFilter(FSharpSet<int> requested)
        {
            this.requested = requested;
        }

        /// <summary>
        /// Matches on op.instructionIndex, so the selected instructions keep the order of
        /// program.InstructionList, not the order of the requested indices.
        /// </summary>
        public override bool Invoke(Instruction op) => requested.Contains(op.instructionIndex);
    }

    internal sealed class ProgramKindLabel2 : FSharpFunc<Instruction, string>
    {
        internal static readonly ProgramKindLabel2 Instance = new ProgramKindLabel2();

        internal ProgramKindLabel2()
        {
        }

        /// <summary>
        /// Kind label that the page builder passes to alignAndRoute for each instruction.
        /// </summary>
        public override string Invoke(Instruction _arg2) => "PROGRAM";
    }

    internal sealed class WireJsonConverter2 : FSharpFunc<Wire, JsonObject>
    {
        internal static readonly WireJsonConverter2 Instance = new WireJsonConverter2();

        internal WireJsonConverter2()
        {
        }

        public override JsonObject Invoke(Wire wire) => wireJson(wire);
    }

    internal sealed class NodeJsonMapper : FSharpFunc<Node, JsonObject>
    {
        public FSharpMap<string, string> labels;

        internal NodeJsonMapper(FSharpMap<string, string> labels)
        {
            this.labels = labels;
        }

        /// <summary>
        /// Serializes a raw graph node through nodeJson, using the captured label map.
        /// </summary>
        public override JsonObject Invoke(Node node) => nodeJson(labels, node);
    }

    internal sealed class WireJsonMapper : FSharpFunc<Wire, JsonObject>
    {
        internal static readonly WireJsonMapper Instance = new WireJsonMapper();

        internal WireJsonMapper()
        {
        }

        public override JsonObject Invoke(Wire wire) => wireJson(wire);
    }

    internal sealed class NodeIdSelector4 : FSharpFunc<Node, int>
    {
        internal static readonly NodeIdSelector4 Instance = new NodeIdSelector4();

        internal NodeIdSelector4()
        {
        }

        /// <summary>
        /// Extracts node ids for the sourceMap entry of each network.
        /// </summary>
        public override int Invoke(Node n) => n.nodeId;
    }

    /// <summary>
    /// Holds the context captured for page building; irHash and indexHash are ref cells, so their
    /// current contents are what the page header sees.
    /// </summary>
    internal sealed class PageJsonBuilder : FSharpFunc<FSharpList<int>, JsonObject>
    {
        public int period;
        public string sourceHash;
        public FSharpRef<string> irHash;
        public FSharpRef<string> indexHash;
        public Program program;
        public Dictionary<int, Tuple<int, int>> spans;
        public FSharpFunc<FSharpMap<int, ViewOrigin>, FSharpFunc<Node, JsonObject>> viewNodeJson;
        public FSharpFunc<Instruction, FSharpOption<IrWork>> owner;
        public FSharpMap<string, string> labels;
        public FSharpFunc<Instruction, Tuple<string, string, string, string>> rungMeta;
        public int programViewOutputX;
        public Dictionary<string, JsonNode> ranges;
        public FSharpFunc<int, FSharpFunc<ScalarExpression, Unit>> checkDepth;

        internal PageJsonBuilder(int period, string sourceHash, FSharpRef<string> irHash, FSharpRef<string> indexHash,
                                 Program program, Dictionary<int, Tuple<int, int>> spans,
                                 FSharpFunc<FSharpMap<int, ViewOrigin>, FSharpFunc<Node, JsonObject>> viewNodeJson,
                                 FSharpFunc<Instruction, FSharpOption<IrWork>> owner,
                                 FSharpMap<string, string> labels,
                                 FSharpFunc<Instruction, Tuple<string, string, string, string>> rungMeta,
                                 int programViewOutputX,
                                 Dictionary<string, JsonNode> ranges,
                                 FSharpFunc<int, FSharpFunc<ScalarExpression, Unit>> checkDepth)
        {
            this.period = period;
            this.sourceHash = sourceHash;
            this.irHash = irHash;
            this.indexHash = indexHash;
            this.program = program;
            this.spans = spans;
            this.viewNodeJson = viewNodeJson;
            this.owner = owner;
            this.labels = labels;
            this.rungMeta = rungMeta;
            this.programViewOutputX = programViewOutputX;
            this.ranges = ranges;
            this.checkDepth = checkDepth;
        }

        public override JsonObject Invoke(FSharpList<int> indices)
        {
            try
            {
                // The network count is checked before the distinctness and range checks, so a list
                // of 33 networks fails on this budget first.
                bounded("PAGE_NETWORK_BUDGET", 32L, indices.Length, "A PLC page is limited to 32 networks");
                // Rejects an empty list, any duplicate index (the set would be smaller than the
                // list), and any index outside 1 to the instruction count.
                if (indices.IsEmpty
                    || new FSharpSet<int>(indices).Count != indices.Length
                    || ListModule.Exists(new IndexOutOfRangeCheck(program), indices))
                {
                    ThrowUnsupported<Unit>("Requested network indices must be distinct and present in this index");
                }

                // The set was already built once during validation; this builds it again for the
                // filter.
                var requested = new FSharpSet<int>(indices);
                var selected = ListModule.Filter(new RequestedNetworkFilter(requested), program.InstructionList);
                foreach (var op in selected)
                {
                    // Depth is checked for every selected instruction before any graph is built,
                    // so a too-deep expression fails before object counting starts.
                    ValidateExpressionDepth(1, op.expressionValue);
                    // checkDepth is curried: applying it to depth 1 yields the function that
                    // checks the guard, and it is called only when a guard exists.
                    var checkGuard = checkDepth.Invoke(1);
                    if (op.guardValue != null)
                    {
                        checkGuard.Invoke(op.guardValue.Value);
                    }
                }

                // A single counter is shared by every network on the page, so the 32,768 object
                // budget covers the whole page.
                var objectCount = new FSharpRef<int>(0);
                var sourceMap = new List<JsonObject>();
                var networks = new List<JsonObject>();
                foreach (var op in selected)
                {
                    // The result nests the graph as (_, nodes, wires) together with the next free
                    // id, which seeds the ladder projection.
                    var graph = BuildInstructionGraph("PAGE_OBJECT_BUDGET", 32768L, objectCount, op);
                    var nodes = graph.Item1.Item2;
                    var wires = graph.Item1.Item3;
                    var nextId = graph.Item2;

                    Tuple<FSharpList<Node>, FSharpList<Wire>, FSharpMap<int, ViewOrigin>> view;
                    try
                    {
                        view = ladderProjection(nextId, op, nodes, wires);
                    }
                    catch (InvalidOperationException error) when (error.Message == "PLC_PROGRAM_UNSUPPORTED: Native LADDER projection exceeds the 4,096 graphic objects per network budget")
                    {
                        throw new IndexedBudget("NETWORK_VIEW_OBJECT_BUDGET", 4096L, 4097L, "Requested network exceeds 4,096 display graphic objects");
                    }

                    var viewNodes = view.Item1;
                    var viewWires = view.Item2;
                    var origins = view.Item3;
                    // Rechecks the page-wide count after each network.
                    bounded("PAGE_OBJECT_BUDGET", 32768L, objectCount.contents, "Requested PLC page exceeds 32,768 graphic objects");

                    // alignAndRoute takes a list, so the one network is wrapped in a singleton and
                    // the single result is taken back with Head; Item2 and Item3 are the aligned
                    // nodes and wires.
                    var aligned = ListModule.Head(alignAndRoute<string>(programViewOutputX, ProgramKindLabel2.Instance,
                        ListModule.Singleton(Tuple.Create(op, viewNodes, viewWires))));

                    var network = ToLadderNodeJson(owner, spans, op);
                    // ladderView holds the aligned display nodes, placed using the origins from
                    // the projection, while the network's own nodes and connections below keep the
                    // raw graph.
                    network["ladderView"] = JsonObjectFromFields(ListModule.OfArray(new[]
                    {
                        Tuple.Create<string, JsonNode>("schema", ToJsonNode("melronor-native-ladder-view/1")),
                        Tuple.Create<string, JsonNode>("projection", ToJsonNode("TYPED_INSTRUCTION_WITH_EXPLICIT_EXECUTABLE_LD_PROVENANCE")),
                        Tuple.Create<string, JsonNode>("eagerArithmetic", ToJsonNode("ACTUAL_LD_ENO_CHAIN")),
                        Tuple.Create<string, JsonNode>("nodes", JsonArrayFrom(ListModule.Map(viewNodeJson.Invoke(origins), aligned.Item2))),
                        Tuple.Create<string, JsonNode>("connections", JsonArrayFrom(ListModule.Map(WireJsonConverter2.Instance, aligned.Item3))),
                    }));
                    network["title"] = ToJsonNode(string.Concat(op.targetName, " := ", expressionText(op.expressionValue)));
                    network["expression"] = exprJson(op.expressionValue);
                    // guard is written as JSON null when the instruction has none.
                    network["guard"] = op.guardValue == null ? null : exprJson(op.guardValue.Value);
                    network["nodes"] = JsonArrayFrom(ListModule.Map(new NodeJsonMapper(labels), nodes));
                    network["connections"] = JsonArrayFrom(ListModule.Map(WireJsonMapper.Instance, wires));
                    // Each sourceMap entry lists the raw graph's node ids, which ties the rung
                    // back to the serialized nodes.
                    sourceMap.Add(ToNetworkRungJson(owner, rungMeta, ranges, spans, op, ListModule.Map(NodeIdSelector4.Instance, nodes)));
                    networks.Add(network);
                }

                var page = BuildArtifactHeader(period, sourceHash, irHash, indexHash, "melronor-plc-program-page/1");
                page["networks"] = JsonArrayFrom(ListModule.OfSeq(networks));
                page["sourceMap"] = JsonArrayFrom(ListModule.OfSeq(sourceMap));
                // The hash covers the serialization made before pageHash exists, so checking it
                // means removing pageHash and reserializing with the same jsonOptions.
                var unhashed = page.ToJsonString(jsonOptions);
                // SHA-256 over the UTF-8 bytes gives 64 lowercase hex characters.
                page["pageHash"] = ToJsonNode(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(unhashed))).ToLowerInvariant());
                // The size is measured after pageHash is added, so the four MiB limit includes the
                // hash field.
                bounded("PAGE_BYTES_BUDGET", 4194304L, Encoding.UTF8.GetByteCount(page.ToJsonString(jsonOptions)), "Requested PLC page exceeds four MiB");
                return page;
            }
            catch (Exception error)
            {
                // Failures at any step, budget checks included, come back as an error artifact
                // under the same page schema name instead of propagating.
                return BuildArtifactError(period, sourceHash, irHash, indexHash, "melronor-plc-program-page/1", error);
            }
        }
    }

    internal sealed partial class ExportInvoker : FSharpFunc<string, JsonObject>
    {
        public int period;
        public string sourceHash;
        public FSharpRef<string> irHash;
        public FSharpRef<string> indexHash;
        public SdfDocument Sdf2;
        public ControlProjectIr ProjectedIr2;
        public Program program;
        public string StText2;

        /// <summary>
        /// Stores the period, the hashes, the SDF document, the projected IR, the program and the
        /// text for an export call that maps a string to a JSON object.
        /// </summary>
        internal ExportInvoker(int period, string sourceHash, FSharpRef<string> irHash, FSharpRef<string> indexHash,
                               SdfDocument sdf, ControlProjectIr ir, Program program, string st)
        {
            this.period = period;
            this.sourceHash = sourceHash;
            this.irHash = irHash;
            this.indexHash = indexHash;
            this.Sdf2 = sdf;
            this.ProjectedIr2 = ir;
            this.program = program;
            this.StText2 = st;
        }
    }
}
