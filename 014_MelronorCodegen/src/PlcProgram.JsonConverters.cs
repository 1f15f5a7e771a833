/*
 * Function objects, each an FSharpFunc subclass whose Invoke holds the function body and whose
 * public fields hold the values it captured, used by PlcProgram for ladder layout, JSON export of
 * ports and points, XML wire connections, conversion of IR specs and resolution of instruction
 * symbols. Classes with no captured state expose one static instance that every caller shares.
 * PortTailMatcher and WireConnectionBuilder read FSharpRef contents at call time, so changes to
 * the ref after construction affect later results. Captured lists and dictionaries are held by
 * reference, so they stay shared with whoever built the function object.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    /// <summary>
    /// Curried three-argument function: applying it to a list of (int, string) pairs yields a
    /// function of int, then string, returning unit, with nodes, wires and rail fixed at
    /// construction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ViewLayoutFunction : global::Microsoft.FSharp.Core.FSharpFunc<FSharpList<global::System.Tuple<int, string>>, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>>
    {
        public List<PlcProgram.Node> nodes;

        public List<PlcProgram.Wire> wires;

        public int rail;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ViewLayoutFunction(List<PlcProgram.Node> nodes, List<PlcProgram.Wire> wires, int rail)
        {
            this.nodes = nodes;
            this.wires = wires;
            this.rail = rail;
        }

        public override FSharpFunc<int, FSharpFunc<string, Unit>> Invoke(FSharpList<global::System.Tuple<int, string>> arg00)
        {
            FSharpFunc<int, FSharpFunc<string, Unit>> aCh;
            // Each application of the first argument builds a fresh connector from the captured
            // layout state plus that list, so two applications do not share a connector.
            aCh = PlcProgram.CreateSourceConnector(nodes, wires, rail, arg00);
            // The connector is wrapped so the remaining int and string arguments can be supplied
            // one at a time.
            return new IntStringSinkCurried(aCh);
        }
    }

    [global::System.Serializable]
    internal sealed class PortTailMatcher : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Port, bool>
    {
        /// <summary>
        /// Mutable cell read on every Invoke rather than copied, so updating its contents changes
        /// which port matches from then on.
        /// </summary>
        public FSharpRef<string> tailPort;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PortTailMatcher(FSharpRef<string> tailPort)
        {
            this.tailPort = tailPort;
        }

        public override bool Invoke(PlcProgram.Port pin)
        {
            // Ordinal, case-sensitive comparison; a null port name matches only when the cell also
            // holds null.
            return string.Equals(pin.portName, tailPort.contents);
        }
    }

    [global::System.Serializable]
    internal sealed class NodeIdSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Node, int>
    {
        /// <summary>
        /// The selector has no state, so this single instance serves every caller.
        /// </summary>
        internal static readonly PlcProgram.NodeIdSelector2 IdSelector = new PlcProgram.NodeIdSelector2();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NodeIdSelector2()
        {
        }

        public override int Invoke(PlcProgram.Node n)
        {
            return n.nodeId;
        }
    }

    [global::System.Serializable]
    internal sealed class RightRailTest : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Node, bool>
    {
        internal static readonly PlcProgram.RightRailTest RightRailSelector = new PlcProgram.RightRailTest();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RightRailTest()
        {
        }

        public override bool Invoke(PlcProgram.Node n)
        {
            // Exact, case-sensitive match; a null kind or any other spelling counts as not a right
            // rail.
            return string.Equals(n.nodeKind, "rightRail");
        }
    }

    [global::System.Serializable]
    internal sealed class NodeRowOffsetSelector : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Node, int>
    {
        internal static readonly PlcProgram.NodeRowOffsetSelector RowOffsetSelector = new PlcProgram.NodeRowOffsetSelector();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NodeRowOffsetSelector()
        {
        }

        public override int Invoke(PlcProgram.Node n)
        {
            // Works out to nodeY + nodeHeight - 20: for nodeY = 100 and nodeHeight = 80 it gives
            // 100 + 80 - 40 + 20 = 160.
            return n.nodeY + n.nodeHeight - 40 + 20;
        }
    }

    [global::System.Serializable]
    internal sealed class InteriorNodeTest : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Node, bool>
    {
        internal static readonly PlcProgram.InteriorNodeTest InteriorNodeSelector = new PlcProgram.InteriorNodeTest();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InteriorNodeTest()
        {
        }

        public override bool Invoke(PlcProgram.Node n)
        {
            // True for every kind except the two rail kinds, including a null or unrecognised
            // kind, since string.Equals with null returns false.
            if (!string.Equals(n.nodeKind, "leftRail"))
            {
                return !string.Equals(n.nodeKind, "rightRail");
            }
            return false;
        }
    }

    [global::System.Serializable]
    internal sealed class ViewOriginPairConverter : global::Microsoft.FSharp.Core.FSharpFunc<KeyValuePair<int, ViewOrigin>, global::System.Tuple<int, ViewOrigin>>
    {
        internal static readonly PlcProgram.ViewOriginPairConverter ViewOriginPairSelector = new PlcProgram.ViewOriginPairConverter();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ViewOriginPairConverter()
        {
        }

        public override global::System.Tuple<int, ViewOrigin> Invoke(KeyValuePair<int, ViewOrigin> entry)
        {
            // Copies a dictionary entry into a tuple so entries can feed code that expects F#
            // tuple pairs.
            return new global::System.Tuple<int, ViewOrigin>(entry.Key, entry.Value);
        }
    }

    [global::System.Serializable]
    internal sealed class PortJsonConverter : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Port, JsonObject>
    {
        internal static readonly PlcProgram.PortJsonConverter PortJsonMapper = new PlcProgram.PortJsonConverter();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PortJsonConverter()
        {
        }

        public override JsonObject Invoke(PlcProgram.Port p)
        {
            // Emits the fields in list order, name then x then y, with each value converted
            // through ToJsonNode.
            return PlcProgram.JsonObjectFromFields(FSharpList<global::System.Tuple<string, JsonNode>>.Cons(new global::System.Tuple<string, JsonNode>("name", PlcProgram.ToJsonNode<string>(p.portName)), FSharpList<global::System.Tuple<string, JsonNode>>.Cons(new global::System.Tuple<string, JsonNode>("x", PlcProgram.ToJsonNode<int>(p.portX)), FSharpList<global::System.Tuple<string, JsonNode>>.Cons(new global::System.Tuple<string, JsonNode>("y", PlcProgram.ToJsonNode<int>(p.portY)), FSharpList<global::System.Tuple<string, JsonNode>>.Empty))));
        }
    }

    [global::System.Serializable]
    internal sealed class PointToJsonConverter : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Point, JsonObject>
    {
        internal static readonly PlcProgram.PointToJsonConverter PointJsonMapper = new PlcProgram.PointToJsonConverter();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PointToJsonConverter()
        {
        }

        public override JsonObject Invoke(PlcProgram.Point p)
        {
            // Same pattern as the port mapper but with only x and y.
            return PlcProgram.JsonObjectFromFields(FSharpList<global::System.Tuple<string, JsonNode>>.Cons(new global::System.Tuple<string, JsonNode>("x", PlcProgram.ToJsonNode<int>(p.pointX)), FSharpList<global::System.Tuple<string, JsonNode>>.Cons(new global::System.Tuple<string, JsonNode>("y", PlcProgram.ToJsonNode<int>(p.pointY)), FSharpList<global::System.Tuple<string, JsonNode>>.Empty)));
        }
    }

    [global::System.Serializable]
    internal sealed class VariableDirectionMatcher : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Variable, bool>
    {
        public string direction;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal VariableDirectionMatcher(string direction)
        {
            this.direction = direction;
        }

        public override bool Invoke(PlcProgram.Variable v)
        {
            // The direction to match is fixed per instance; comparison is ordinal and exact.
            return string.Equals(v.directionValue, direction);
        }
    }

    [global::System.Serializable]
    internal sealed class NodeKeyPairSelector : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Node, global::System.Tuple<int, string>>
    {
        internal static readonly PlcProgram.NodeKeyPairSelector NodeKeyPairMapper = new PlcProgram.NodeKeyPairSelector();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NodeKeyPairSelector()
        {
        }

        public override global::System.Tuple<int, string> Invoke(PlcProgram.Node n)
        {
            // Produces (id, kind) pairs, the key and value shape that nodeKindById in
            // WireConnectionBuilder uses.
            return new global::System.Tuple<int, string>(n.nodeId, n.nodeKind);
        }
    }

    /// <summary>
    /// Turns one wire into a connection XML element: a refLocalId attribute naming the source node,
    /// an optional formalParameter attribute naming the source port, then one position element per
    /// route point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WireConnectionBuilder : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Wire, object>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public XNamespace ns;

        public FSharpMap<int, string> nodeKindById;

        /// <summary>
        /// Vertical offset kept in a ref cell and read on each Invoke, so every wire built after a
        /// change uses the new offset.
        /// </summary>
        public FSharpRef<int> baseY;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WireConnectionBuilder(XNamespace ns, FSharpMap<int, string> nodeKindById, FSharpRef<int> baseY)
        {
            this.ns = ns;
            this.nodeKindById = nodeKindById;
            this.baseY = baseY;
        }

        public override object Invoke(PlcProgram.Wire w)
        {
            bool aCn;
            // An F# option of None is null, so a source node missing from the map takes the branch
            // that omits the port name.
            FSharpOption<string> tp = MapModule.TryFind<int, string>(w.FromNode, nodeKindById);
            FSharpOption<string> a;
            bool o;
            if (tp != null)
            {
                a = tp;
                // Only "block" and "leftRail" sources carry a port name; any other kind gets
                // refLocalId alone, even if the wire names a port.
                if (string.Equals(a.Value, "block") || string.Equals(a.Value, "leftRail"))
                {
                    // An empty port name is treated as absent; a null name is not equal to "" and
                    // so still counts as present.
                    o = !string.Equals(w.FromPortName, "");
                }
                else
                {
                    o = false;
                }
            }
            else
            {
                o = false;
            }
            aCn = o;
            FSharpList<object> to;
            int num;
            string a2;
            FSharpList<object> val;
            if (aCn)
            {
                num = w.FromNode;
                // Example: a wire from node 5, kind "block", port "Q" yields refLocalId="5" and
                // formalParameter="Q"; the same wire from a node of another kind yields only
                // refLocalId="5".
                XAttribute oj = new XAttribute(XName.Get("refLocalId"), (object)num);
                a2 = w.FromPortName;
                val = FSharpList<object>.Cons((object)oj, FSharpList<object>.Cons((object)new XAttribute(XName.Get("formalParameter"), (object)a2), FSharpList<object>.Empty));
            }
            else
            {
                num = w.FromNode;
                val = FSharpList<object>.Cons((object)new XAttribute(XName.Get("refLocalId"), (object)num), FSharpList<object>.Empty);
            }
            to = val;
            XNamespace ns = this.ns;
            string ts = "connection";
            FSharpList<object> op_Append = to;
            ListCollector<object> listCollector;
            ListCollector<object> val2;
            val2 = default(ListCollector<object>);
            listCollector = val2;
            FSharpList<PlcProgram.Point> guk = w.Route;
            FSharpList<PlcProgram.Point> tailOrNull = guk.TailOrNull;
            // Walks the F# list by hand: TailOrNull is null only on the empty list, so the loop
            // visits each point once, in order, and stops at the end.
            while (tailOrNull != null)
            {
                PlcProgram.Point headOrDefault = guk.HeadOrDefault;
                // Shifts only the y coordinate: a route point (40, 10) with baseY holding 200
                // becomes position x=40, y=210.
                listCollector.Add(PlcProgram.BuildXmlPosition<int, int>(this.ns, "position", headOrDefault.pointX, headOrDefault.pointY + baseY.contents));
                guk = tailOrNull;
                tailOrNull = guk.TailOrNull;
            }
            // The attribute list is appended before the positions, so attributes come first in the
            // element content.
            return PlcProgram.BuildXmlElement(ns, ts, Operators.op_Append<object>(op_Append, listCollector.Close()));
        }
    }

    [global::System.Serializable]
    internal sealed class WireMatchesPin : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Wire, bool>
    {
        public PlcProgram.Node node;

        public PlcProgram.Port p;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WireMatchesPin(PlcProgram.Node node, PlcProgram.Port p)
        {
            this.node = node;
            this.p = p;
        }

        public override bool Invoke(PlcProgram.Wire w)
        {
            // A wire matches only if it ends at this node and its target port name equals this
            // port's name; a matching port on another node does not count.
            if (w.ToNode == node.nodeId)
            {
                return string.Equals(w.ToPortName, p.portName);
            }
            return false;
        }
    }

    [global::System.Serializable]
    internal sealed class NodeExtentSelector : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Node, int>
    {
        internal static readonly PlcProgram.NodeExtentSelector NodeExtentMapper = new PlcProgram.NodeExtentSelector();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NodeExtentSelector()
        {
        }

        public override int Invoke(PlcProgram.Node n)
        {
            // Bottom edge of the node: nodeY = 100 and nodeHeight = 80 give 180.
            return n.nodeY + n.nodeHeight;
        }
    }

    [global::System.Serializable]
    internal sealed class VariableFromSpecConverter : global::Microsoft.FSharp.Core.FSharpFunc<TypedPlcIr.PlcVarSpec, PlcProgram.Variable>
    {
        internal static readonly PlcProgram.VariableFromSpecConverter VariableSpecMapper = new PlcProgram.VariableFromSpecConverter();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal VariableFromSpecConverter()
        {
        }

        public override PlcProgram.Variable Invoke(TypedPlcIr.PlcVarSpec v)
        {
            // Copies the spec's fields across one to one, in constructor order.
            return new PlcProgram.Variable(v.name, v.dataType, v.initial, v.direction, v.addressOpt);
        }
    }

    [global::System.Serializable]
    internal sealed class InstructionFromRungConverter : global::Microsoft.FSharp.Core.FSharpFunc<TypedPlcIr.PlcRungSpec, PlcProgram.Instruction>
    {
        internal static readonly PlcProgram.InstructionFromRungConverter InstructionRungMapper = new PlcProgram.InstructionFromRungConverter();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InstructionFromRungConverter()
        {
        }

        public override PlcProgram.Instruction Invoke(TypedPlcIr.PlcRungSpec r)
        {
            // The rung index fills both the first and the last constructor argument.
            return new PlcProgram.Instruction(r.index, r.stage2, r.target3, r.expression, r.guard, r.kind, r.index);
        }
    }

    /// <summary>
    /// Maps an instruction to a tuple of (uid, display path, kind tag, work id), preferring the
    /// work that owns the rung, then an I/O channel bound to the target symbol, then a global
    /// fallback.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InstructionSymbolResolver : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Instruction, global::System.Tuple<string, string, string, string>>
    {
        /// <summary>
        /// Values are options, so a rung can be present in the map with no owning work.
        /// </summary>
        public Dictionary<int, FSharpOption<IrWork>> rungOwnerMap;

        public Dictionary<string, IoChannelBindingV2> channelsBySymbol;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InstructionSymbolResolver(Dictionary<int, FSharpOption<IrWork>> rungOwnerMap, Dictionary<string, IoChannelBindingV2> channelsBySymbol)
        {
            this.rungOwnerMap = rungOwnerMap;
            this.channelsBySymbol = channelsBySymbol;
        }

        public override global::System.Tuple<string, string, string, string> Invoke(PlcProgram.Instruction op)
        {
            FSharpOption<IrWork> val;
            FSharpOption<IrWork> owner;
            FSharpOption<IrWork> val2;
            // A rung whose entry holds None ends up null here just like a missing key, so both
            // fall through to the channel lookup.
            if (rungOwnerMap.TryGetValue(op.instructionIndex, out owner))
            {
                val2 = owner;
            }
            else
            {
                val2 = null;
            }
            val = val2;
            FSharpOption<IoChannelBindingV2> op_Upcast;
            IoChannelBindingV2 value2;
            FSharpOption<IoChannelBindingV2> val3;
            if (channelsBySymbol.TryGetValue(op.targetName, out value2))
            {
                val3 = FSharpOption<IoChannelBindingV2>.Some(value2);
            }
            else
            {
                val3 = null;
            }
            op_Upcast = val3;
            if (val != null)
            {
                IrWork value = val.Value;
                string rrt;
                // Uid wins, then MintedIds.LogicId, then Id; blank or whitespace-only values count
                // as missing and fall to the next choice.
                if (!string.IsNullOrWhiteSpace(value.Uid))
                {
                    rrt = PlcProgram.NormalizeUidName(value.Uid);
                }
                else if (!string.IsNullOrWhiteSpace(value.MintedIds.LogicId))
                {
                    rrt = PlcProgram.NormalizeUidName(value.MintedIds.LogicId);
                }
                else
                {
                    rrt = PlcProgram.NormalizeUidName(value.Id);
                }
                string text;
                // The display path prefers QualifiedId and falls back to the plain Id when it is
                // blank.
                if (string.IsNullOrWhiteSpace(value.QualifiedId))
                {
                    text = value.Id;
                }
                else
                {
                    text = value.QualifiedId;
                }
                // Only the work case fills the fourth element; the channel and global cases leave
                // it empty.
                return new global::System.Tuple<string, string, string, string>(rrt, text, "WORK", value.Id);
            }
            if (op_Upcast != null)
            {
                FSharpOption<IoChannelBindingV2> ty = op_Upcast;
                value2 = ty.Value;
                // Channels always take their uid from ChannelUid, with no fallback.
                string rrt = PlcProgram.NormalizeUidName(value2.ChannelUid);
                string text2;
                // Display path prefers LogicalPath and falls back to the PLC symbol when it is
                // blank.
                if (string.IsNullOrWhiteSpace(value2.LogicalPath))
                {
                    text2 = value2.PlcSymbol;
                }
                else
                {
                    text2 = value2.LogicalPath;
                }
                return new global::System.Tuple<string, string, string, string>(rrt, text2, "CHANNEL", "");
            }
            // Example: target "Motor1" with no owning work and no bound channel gives ("GLOBAL",
            // "GLOBAL.Motor1", "GLOBAL", "").
            return new global::System.Tuple<string, string, string, string>("GLOBAL", "GLOBAL." + op.targetName, "GLOBAL", "");
        }
    }

    [global::System.Serializable]
    internal sealed class IntToJsonNodeConverter : global::Microsoft.FSharp.Core.FSharpFunc<int, JsonNode>
    {
        internal static readonly PlcProgram.IntToJsonNodeConverter IntJsonNodeMapper = new PlcProgram.IntToJsonNodeConverter();

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntToJsonNodeConverter()
        {
        }

        public override JsonNode Invoke(int v)
        {
            // Wraps the generic ToJsonNode at int so it can be passed wherever an int-to-JsonNode
            // function value is needed.
            return PlcProgram.ToJsonNode<int>(v);
        }
    }

    [global::System.Serializable]
    internal sealed partial class PlcLookupContext : global::Microsoft.FSharp.Core.FSharpFunc<PlcProgram.Variable, JsonObject>
    {
        /// <summary>
        /// Keyed by int, each value a pair of ints.
        /// </summary>
        public Dictionary<int, global::System.Tuple<int, int>> spans;

        /// <summary>
        /// Immutable F# map from an int key to a list of ints, so lookups never see later edits by
        /// other code.
        /// </summary>
        public FSharpMap<int, FSharpList<int>> localIdsByRung;

        /// <summary>
        /// Variable specs keyed by string, held by reference and shared with the creator.
        /// </summary>
        public Dictionary<string, TypedPlcIr.PlcVarSpec> varMap;

        /// <summary>
        /// Works indexed by one string key; the next field indexes the same IrWork type by a
        /// different string key.
        /// </summary>
        public Dictionary<string, IrWork> worksById;

        public Dictionary<string, IrWork> worksByQualifiedId;

        /// <summary>
        /// Channel bindings keyed by PLC symbol string, the same key type InstructionSymbolResolver
        /// uses to look up a target name.
        /// </summary>
        public Dictionary<string, IoChannelBindingV2> channelsBySymbol;

        /// <summary>
        /// Maps a string key to an int line value.
        /// </summary>
        public Dictionary<string, int> declLineByVar;

        /// <summary>
        /// Maps a string key to a single Instruction.
        /// </summary>
        public Dictionary<string, PlcProgram.Instruction> primaryRungByVar;

        /// <summary>
        /// Stores all eight lookup tables as given, without copying, so later changes to any of the
        /// dictionaries show through this object.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PlcLookupContext(Dictionary<int, global::System.Tuple<int, int>> spans, FSharpMap<int, FSharpList<int>> localIdsByRung, Dictionary<string, TypedPlcIr.PlcVarSpec> varMap, Dictionary<string, IrWork> worksById, Dictionary<string, IrWork> worksByQualifiedId, Dictionary<string, IoChannelBindingV2> channelsBySymbol, Dictionary<string, int> declLineByVar, Dictionary<string, PlcProgram.Instruction> primaryRungByVar)
        {
            this.spans = spans;
            this.localIdsByRung = localIdsByRung;
            this.varMap = varMap;
            this.worksById = worksById;
            this.worksByQualifiedId = worksByQualifiedId;
            this.channelsBySymbol = channelsBySymbol;
            this.declLineByVar = declLineByVar;
            this.primaryRungByVar = primaryRungByVar;
        }
    }
}
