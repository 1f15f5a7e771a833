/*
 * Supplies the small function objects that the ladder layout code hands to F# list functions. They
 * include selectors that read node extents and X positions, and predicates that pick rails, output
 * elements, node ids and port names. Other mappers move output nodes to a shared column, turn
 * nodes into router obstacles and wires into router specs, and copy routed points back onto wires.
 * OutputXCollector feeds GroupOriginMapper: for each group of ladders, the X of every coil,
 * outVariable or assignment node is gathered, and the largest value, floored at a minimum, becomes
 * that group's output column, which NodeOutputXSetter writes into nodes. ViewOrigin is an
 * immutable record of a label, two id lists and an optional expression, with structural equality,
 * hashing and ordering.
 */
namespace Melronor.Codegen
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Melronor.Ir;

    public static partial class PlcProgram
    {
        internal sealed partial class PowerConnector : FSharpFunc<FSharpList<Tuple<int, string>>, FSharpFunc<int, FSharpFunc<string, Unit>>>
        {
            /// <summary>
            /// Keeps a curried function whose first argument is typed as a sequence of (int,
            /// string) pairs, so that this object can be used where a function over an F# list is
            /// expected.
            /// </summary>
            internal PowerConnector(Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerable<System.Tuple<int, string>>, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>> connectPower)
            {
                this.connectPower = connectPower;
            }

            /// <summary>
            /// An F# list is passed directly as the sequence argument. The partly applied result is
            /// wrapped in CurriedStringActionFunc rather than returned as is.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<string, Unit>> Invoke(FSharpList<Tuple<int, string>> arg00)
            {
                FSharpFunc<int, FSharpFunc<string, Unit>> a = this.connectPower.Invoke(arg00);
                return new CurriedStringActionFunc(a);
            }
        }

        /// <summary>
        /// Maps a node to its right edge, nodeX + nodeWidth; for example, a node at X 80 with width
        /// 40 gives 120.
        /// </summary>
        [Serializable]
        internal sealed class NodeExtentSum : FSharpFunc<PlcProgram.Node, int>
        {
            internal NodeExtentSum()
            {
            }

            public override int Invoke(Node n)
            {
                return n.nodeX + n.nodeWidth;
            }

            /// <summary>
            /// Shared stateless instance, so callers never allocate a new selector.
            /// </summary>
            internal static readonly PlcProgram.NodeExtentSum Instance = new PlcProgram.NodeExtentSum();
        }

        /// <summary>
        /// Forwards each string to the wrapped function unchanged; it is the last stage of the
        /// adapter chain built by CurriedSinkAdapter.
        /// </summary>
        [Serializable]
        internal sealed class StringSinkAdapter : FSharpFunc<string, Unit>
        {
            internal StringSinkAdapter(FSharpFunc<string, Unit> Inner)
            {
                this.Inner = Inner;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, Unit> Inner;

            public override Unit Invoke(string arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Middle stage of a curried (int, string) to Unit chain: it applies the int to the inner
        /// function and wraps what comes back in a StringSinkAdapter.
        /// </summary>
        [Serializable]
        internal sealed class CurriedSinkAdapter : FSharpFunc<int, FSharpFunc<string, Unit>>
        {
            internal CurriedSinkAdapter(FSharpFunc<int, FSharpFunc<string, Unit>> Inner)
            {
                this.Inner = Inner;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, Unit>> Inner;

            /// <summary>
            /// For example, Invoke(3) calls Inner(3) and returns an adapter that passes any later
            /// string to that partial result.
            /// </summary>
            public override FSharpFunc<string, Unit> Invoke(int arg10)
            {
                FSharpFunc<string, Unit> a = this.Inner.Invoke(arg10);
                return new StringSinkAdapter(a);
            }
        }

        /// <summary>
        /// Adapts a function that takes a sequence of (int, string) pairs so it can be called with
        /// an F# list. Each partial application is wrapped, giving list, then int, then string,
        /// then Unit through CurriedSinkAdapter and StringSinkAdapter.
        /// </summary>
        [Serializable]
        internal sealed class PowerListCurryAdapter : FSharpFunc<FSharpList<Tuple<int, string>>, FSharpFunc<int, FSharpFunc<string, Unit>>>
        {
            internal PowerListCurryAdapter(Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.IEnumerable<System.Tuple<int, string>>, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>> connectPower)
            {
                this.connectPower = connectPower;
            }

            public FSharpFunc<System.Collections.Generic.IEnumerable<System.Tuple<int, string>>, FSharpFunc<int, FSharpFunc<string, Unit>>> connectPower;

            public override FSharpFunc<int, FSharpFunc<string, Unit>> Invoke(FSharpList<Tuple<int, string>> arg00)
            {
                FSharpFunc<int, FSharpFunc<string, Unit>> a = this.connectPower.Invoke(arg00);
                return new CurriedSinkAdapter(a);
            }
        }

        /// <summary>
        /// Matches a port whose name equals the string currently held in a shared reference cell.
        /// </summary>
        [Serializable]
        internal sealed class PortMatchesTail : FSharpFunc<Port, bool>
        {
            internal PortMatchesTail(FSharpRef<string> tailPort)
            {
                this.tailPort = tailPort;
            }

            /// <summary>
            /// The cell is read on every call rather than copied at construction, so assigning a
            /// new value to it changes which port later calls match.
            /// </summary>
            public FSharpRef<string> tailPort;

            public override bool Invoke(Port p)
            {
                // Ordinal comparison; two null names count as equal.
                return string.Equals(p.portName, this.tailPort.contents);
            }
        }

        /// <summary>
        /// Computes the same right edge as NodeExtentSum, nodeX + nodeWidth, as a separate shared
        /// instance.
        /// </summary>
        [Serializable]
        internal sealed class NodeExtentTotal : FSharpFunc<Node, int>
        {
            internal NodeExtentTotal()
            {
            }

            public override int Invoke(Node n)
            {
                return n.nodeX + n.nodeWidth;
            }

            internal static readonly PlcProgram.NodeExtentTotal Instance = new PlcProgram.NodeExtentTotal();
        }

        /// <summary>
        /// Maps a node to nodeY + nodeHeight - 40 + 20, which is net nodeHeight - 20 below nodeY;
        /// for example, nodeY 100 and nodeHeight 60 give 140.
        /// </summary>
        [Serializable]
        internal sealed class NodeOffsetBounds : FSharpFunc<Node, int>
        {
            internal NodeOffsetBounds()
            {
            }

            public override int Invoke(Node n)
            {
                return n.nodeY + n.nodeHeight - 40 + 20;
            }

            internal static readonly PlcProgram.NodeOffsetBounds Instance = new PlcProgram.NodeOffsetBounds();
        }

        /// <summary>
        /// True for every node whose kind is neither "leftRail" nor "rightRail". A node with a null
        /// kind also counts as interior, because string.Equals with null against either literal is
        /// false.
        /// </summary>
        [Serializable]
        internal sealed class IsInteriorNode : FSharpFunc<Node, bool>
        {
            internal IsInteriorNode()
            {
            }

            public override bool Invoke(Node n)
            {
                return !string.Equals(n.nodeKind, "leftRail") && !string.Equals(n.nodeKind, "rightRail");
            }

            internal static readonly PlcProgram.IsInteriorNode Instance = new PlcProgram.IsInteriorNode();
        }

        /// <summary>
        /// Selects nodes by exact nodeId; the id is captured once, at construction.
        /// </summary>
        [Serializable]
        internal sealed class NodeIdMatcher : FSharpFunc<Node, bool>
        {
            internal NodeIdMatcher(int id)
            {
                this.id = id;
            }

            public int id;

            public override bool Invoke(Node n)
            {
                return n.nodeId == this.id;
            }
        }

        /// <summary>
        /// Selects ports whose portName equals the captured name under ordinal, case-sensitive
        /// comparison.
        /// </summary>
        [Serializable]
        internal sealed class PortNameMatcher2 : FSharpFunc<Port, bool>
        {
            internal PortNameMatcher2(string name)
            {
                this.name = name;
            }

            public string name;

            public override bool Invoke(Port p)
            {
                return string.Equals(p.portName, this.name);
            }
        }

        /// <summary>
        /// Projects a node to its left X coordinate; OutputXCollector pairs it with
        /// IsOutputElement.
        /// </summary>
        [Serializable]
        internal sealed class NodeXSelector : FSharpFunc<Node, int>
        {
            internal NodeXSelector()
            {
            }

            public override int Invoke(Node n)
            {
                return n.nodeX;
            }

            internal static readonly PlcProgram.NodeXSelector Instance = new PlcProgram.NodeXSelector();
        }

        /// <summary>
        /// Recognises the three output kinds, "coil", "outVariable" and "assignment".
        /// NodeOutputXSetter tests the same three strings, so adding a kind means changing both
        /// places.
        /// </summary>
        [Serializable]
        internal sealed class IsOutputElement : FSharpFunc<Node, bool>
        {
            internal IsOutputElement()
            {
            }

            public override bool Invoke(Node n)
            {
                return string.Equals(n.nodeKind, "coil") 
                    || string.Equals(n.nodeKind, "outVariable") 
                    || string.Equals(n.nodeKind, "assignment");
            }

            internal static readonly PlcProgram.IsOutputElement Instance = new PlcProgram.IsOutputElement();
        }

        /// <summary>
        /// For one (instruction, nodes, wires) ladder tuple, returns the X of each output-kind node
        /// in list order. The instruction and the wires are ignored, and the result is an empty
        /// list when the ladder has no output nodes.
        /// </summary>
        [Serializable]
        internal sealed class OutputXCollector : FSharpFunc<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>, FSharpList<int>>
        {
            internal OutputXCollector()
            {
            }

            public override FSharpList<int> Invoke(Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>> tupledArg)
            {
                Instruction _ = tupledArg.Item1;
                FSharpList<Node> nodes = tupledArg.Item2;
                FSharpList<Wire> __ = tupledArg.Item3;
                return ListModule.Map<Node, int>(
                    (FSharpFunc<Node, int>)PlcProgram.NodeXSelector.Instance,
                    ListModule.Filter<Node>(
                        (FSharpFunc<Node, bool>)PlcProgram.IsOutputElement.Instance,
                        nodes));
            }

            internal static readonly PlcProgram.OutputXCollector Instance = new PlcProgram.OutputXCollector();
        }

        /// <summary>
        /// Turns a (key, ladders) group into (key, output column X). The column is the largest X
        /// among all output nodes in the group's ladders, but never less than minOutputX.
        /// </summary>
        [Serializable]
        internal sealed class GroupOriginMapper<TKey> : FSharpFunc<Tuple<TKey, FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>>>, Tuple<TKey, int>>
        {
            internal GroupOriginMapper(int minOutputX)
            {
                this.minOutputX = minOutputX;
            }

            public int minOutputX;

            public override Tuple<TKey, int> Invoke(Tuple<TKey, FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>>> tupledArg)
            {
                TKey followedBy = tupledArg.Item1;
                FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>> ladders = tupledArg.Item2;
                // Output X values from every ladder in the group are concatenated into one list
                // before the maximum is taken.
                FSharpList<int> outputXs = ListModule.Collect<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>, int>(
                    (FSharpFunc<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>, FSharpList<int>>)OutputXCollector.Instance,
                    ladders);

                // An empty F# list has a null tail, so this catches a group that has no output
                // node at all. Such a group throws ArgumentException instead of yielding a column.
                if (outputXs.TailOrNull == null)
                {
                    throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputSequenceEmptyString, "list");
                }
                FSharpList<int> rest = outputXs.TailOrNull;
                // Manual maximum: acc starts at the head, then the loop visits each remaining
                // element and stops at the empty terminal node whose tail is null. For [220; 340]
                // it starts with acc 220, sees 340, and ends with acc 340; for a single element,
                // the loop body never runs.
                int acc = outputXs.HeadOrDefault;
                FSharpList<int> current = rest;
                FSharpList<int> next = current.TailOrNull;
                while (next != null)
                {
                    int x = current.HeadOrDefault;
                    acc = x > acc ? x : acc;
                    current = next;
                    next = current.TailOrNull;
                }

                int maxOutputX = acc;
                int outputX;
                // Floors the result at minOutputX. For example, with minOutputX 300, outputs [220;
                // 340] give 340, while outputs [220] give 300.
                if (this.minOutputX < maxOutputX)
                {
                    outputX = maxOutputX;
                }
                else
                {
                    outputX = this.minOutputX;
                }
                return new Tuple<TKey, int>(followedBy, outputX);
            }
        }

        /// <summary>
        /// Produces a grouping key for a ladder tuple from its instruction alone, through the
        /// supplied keyFor function. Nodes and wires do not affect the key.
        /// </summary>
        [Serializable]
        internal sealed class InstructionKeyGrouper<TKey> : FSharpFunc<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>, TKey>
        {
            internal InstructionKeyGrouper(FSharpFunc<Instruction, TKey> keyFor)
            {
                this.keyFor = keyFor;
            }

            public FSharpFunc<Instruction, TKey> keyFor;

            public override TKey Invoke(Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>> tupledArg)
            {
                Instruction op = tupledArg.Item1;
                FSharpList<Node> _ = tupledArg.Item2;
                FSharpList<Wire> __ = tupledArg.Item3;
                return this.keyFor.Invoke(op);
            }
        }

        /// <summary>
        /// Places a ladder's nodes at a chosen output column. The instruction is kept so that nodes
        /// outside the three output kinds can be passed on together with it.
        /// </summary>
        [Serializable]
        internal sealed class NodeOutputXSetter : FSharpFunc<Node, Node>
        {
            internal NodeOutputXSetter(Instruction op, int outputX)
            {
                this.op = op;
                this.outputX = outputX;
            }

            public Instruction op;
            public int outputX;

            public override Node Invoke(Node node)
            {
                // Output-kind nodes are rebuilt with only nodeX replaced by outputX. Every other
                // field, including nodeY, width, height, ports and order, is copied unchanged.
                if (string.Equals(node.nodeKind, "coil")
                    || string.Equals(node.nodeKind, "outVariable")
                    || string.Equals(node.nodeKind, "assignment"))
                {
                    return new Node(
                        node.nodeId,
                        node.nodeKind,
                        node.nodeTypeName,
                        node.nodeVariable,
                        node.nodeLabel,
                        this.outputX,
                        node.nodeY,
                        node.nodeWidth,
                        node.nodeHeight,
                        node.nodeInputs,
                        node.nodeOutputs,
                        node.nodeOrder,
                        node.nodeNegated,
                        node.nodeExpression);
                }
                // Any other node goes to AdjustOutputNode together with the instruction, the
                // column and a null last argument, and its result is returned as is.
                return PlcProgram.AdjustOutputNode(this.op, this.outputX, node, null);
            }
        }

        /// <summary>
        /// Converts each node into a router obstacle with the node's id and its box (x, y, width,
        /// height). The flag argument is true only for "leftRail" and "rightRail" nodes.
        /// </summary>
        [Serializable]
        internal sealed class NodeToObstacle : FSharpFunc<Node, LdChannelRouter.ObstacleRect>
        {
            internal NodeToObstacle()
            {
            }

            public override LdChannelRouter.ObstacleRect Invoke(Node n)
            {
                return new LdChannelRouter.ObstacleRect(
                    n.nodeId, 
                    string.Equals(n.nodeKind, "leftRail") || string.Equals(n.nodeKind, "rightRail"),
                    n.nodeX, 
                    n.nodeY, 
                    n.nodeWidth, 
                    n.nodeHeight);
            }

            internal static readonly PlcProgram.NodeToObstacle Instance = new PlcProgram.NodeToObstacle();
        }

        /// <summary>
        /// Builds the router's input for one wire, using the index the caller supplies for that
        /// wire. Both ends are resolved through PlcProgram.endpoint against the captured node list.
        /// </summary>
        [Serializable]
        internal sealed class WireSpecBuilder : OptimizedClosures.FSharpFunc<int, Wire, LdChannelRouter.WireSpec>
        {
            internal WireSpecBuilder(FSharpList<Node> nodes)
            {
                this.nodes = nodes;
            }

            public FSharpList<Node> nodes;

            public override LdChannelRouter.WireSpec Invoke(int idx, Wire w)
            {
                // The boolean chooses the side: true resolves the source node and port, false the
                // target. The two Point results are then copied into the router's Point2D type.
                Point p1 = PlcProgram.endpoint(this.nodes, true, w.FromNode, w.FromPortName);
                Point p2 = PlcProgram.endpoint(this.nodes, false, w.ToNode, w.ToPortName);
                
                return new LdChannelRouter.WireSpec(
                    idx, 
                    w.FromNode, w.FromPortName, w.ToNode, w.ToPortName,
                    new LdChannelRouter.Point2D(p1.pointX, p1.pointY),
                    new LdChannelRouter.Point2D(p2.pointX, p2.pointY));
            }
        }

        /// <summary>
        /// Converts router points back to the layout Point type, copying X and Y one to one.
        /// </summary>
        [Serializable]
        internal sealed class Point2DToPoint : FSharpFunc<LdChannelRouter.Point2D, Point>
        {
            internal Point2DToPoint()
            {
            }

            public override Point Invoke(LdChannelRouter.Point2D p)
            {
                return new Point(p.pointX, p.pointY);
            }

            internal static readonly PlcProgram.Point2DToPoint Instance = new PlcProgram.Point2DToPoint();
        }

        /// <summary>
        /// Rebuilds a wire with its endpoints and port names unchanged and its point list replaced
        /// by the route stored under the wire's index.
        /// </summary>
        [Serializable]
        internal sealed class WireRouteApplier : OptimizedClosures.FSharpFunc<int, Wire, Wire>
        {
            internal WireRouteApplier(FSharpMap<int, FSharpList<LdChannelRouter.Point2D>> routeMap)
            {
                this.routeMap = routeMap;
            }

            public FSharpMap<int, FSharpList<LdChannelRouter.Point2D>> routeMap;

            public override Wire Invoke(int idx, Wire w)
            {
                // FSharpMap's indexer throws KeyNotFoundException for a missing key, so routeMap
                // must hold an entry for every index this is invoked with.
                return new Wire(
                    w.FromNode, 
                    w.ToNode, 
                    w.FromPortName, 
                    w.ToPortName,
                    ListModule.Map<LdChannelRouter.Point2D, Point>(
                        (FSharpFunc<LdChannelRouter.Point2D, Point>)PlcProgram.Point2DToPoint.Instance,
                        this.routeMap[idx]));
            }
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed partial class ViewOrigin
            : IEquatable<PlcProgram.ViewOrigin>,
              IStructuralEquatable,
              IComparable<PlcProgram.ViewOrigin>,
              IComparable,
              IStructuralComparable
        {
            /// <summary>
            /// Backing fields of the record, in field order Root, Path, Expression, SourceIds.
            /// Comparison and equality test them in that order, while hashing mixes them in
            /// reverse.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string Label2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<int> IdPath;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<ScalarExpression> Condition;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<int> IdTrail;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string Root
            {
                get { return this.Label2; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal FSharpList<int> Path
            {
                get { return this.IdPath; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpOption<ScalarExpression> Expression
            {
                get { return this.Condition; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal FSharpList<int> SourceIds
            {
                get { return this.IdTrail; }
            }

            /// <summary>
            /// DynamicDependency tells the trimmer to keep all fields and properties of this type,
            /// because the "%+A" formatting in ToString reads them by reflection.
            /// </summary>
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields
                | DynamicallyAccessedMemberTypes.NonPublicFields
                | DynamicallyAccessedMemberTypes.PublicProperties
                | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(PlcProgram.ViewOrigin))]
            internal ViewOrigin(string root, FSharpList<int> path, FSharpOption<ScalarExpression> expression, FSharpList<int> sourceIds)
            {
                this.Label2 = root;
                this.IdPath = path;
                this.Condition = expression;
                this.IdTrail = sourceIds;
            }

            public override string ToString()
            {
                // Uses F# structured formatting with "%+A", which prints the record's fields by
                // name.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlcProgram.ViewOrigin, string>>((PrintfFormat<FSharpFunc<PlcProgram.ViewOrigin, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<PlcProgram.ViewOrigin, string>, Unit, string, string, PlcProgram.ViewOrigin>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders records lexicographically: root by ordinal string comparison, then path, then
            /// expression, then source ids. The first nonzero result decides; a null argument sorts
            /// before any instance.
            /// </summary>
            public int CompareTo(PlcProgram.ViewOrigin obj)
            {
                if (this != null)
                {
                    if (obj == null)
                    {
                        return 1;
                    }
                    int result = string.CompareOrdinal(this.Label2, obj.Label2);
                    if (result < 0) return result;
                    if (result > 0) return result;
                    result = this.IdPath.CompareTo(obj.IdPath, LanguagePrimitives.GenericComparer);
                    if (result < 0) return result;
                    if (result > 0) return result;
                    result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarExpression>>(
                        LanguagePrimitives.GenericComparer, this.Condition, obj.Condition);
                    if (result < 0) return result;
                    if (result > 0) return result;
                    return this.IdTrail.CompareTo(obj.IdTrail, LanguagePrimitives.GenericComparer);
                }
                return obj != null ? -1 : 0;
            }

            /// <summary>
            /// The cast throws InvalidCastException for a non-ViewOrigin argument; a null argument
            /// compares as greater, returning 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((PlcProgram.ViewOrigin)obj);
            }

            /// <summary>
            /// Same field order as CompareTo(ViewOrigin), but the supplied comparer is passed down
            /// to the lists and the option. The root is still compared ordinally.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                PlcProgram.ViewOrigin other = (PlcProgram.ViewOrigin)obj;
                if (this != null)
                {
                    if (other == null)
                    {
                        return 1;
                    }
                    int result = string.CompareOrdinal(this.Label2, other.Label2);
                    if (result < 0) return result;
                    if (result > 0) return result;
                    result = this.IdPath.CompareTo(other.IdPath, comp);
                    if (result < 0) return result;
                    if (result > 0) return result;
                    result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarExpression>>(
                        comp, this.Condition, other.Condition);
                    if (result < 0) return result;
                    if (result > 0) return result;
                    return this.IdTrail.CompareTo(other.IdTrail, comp);
                }
                return other != null ? -1 : 0;
            }

            /// <summary>
            /// Combines the field hashes from IdTrail to Label2: at each step the running hash is
            /// shifted both ways, added to the field hash and offset by a fixed constant. The root
            /// string uses its own GetHashCode, with 0 for null, rather than comp.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hash = 0;
                    hash = -1640531527 + (this.IdTrail.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, this.Condition) + ((hash << 6) + (hash >> 2)));
                    hash = -1640531527 + (this.IdPath.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    int rootHash = this.Label2 == null ? 0 : this.Label2.GetHashCode();
                    hash = -1640531527 + (rootHash + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                return 0;
            }

            /// <summary>
            /// Hashes with F#'s generic equality comparer, so records that are equal under Equals
            /// get the same hash.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Field-by-field structural equality in the same order as comparison; it stops at the
            /// first mismatch, and the root string is compared ordinally.
            /// </summary>
            internal bool Equals(PlcProgram.ViewOrigin obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj == null)
                    {
                        return false;
                    }
                    if (!string.Equals(this.Label2, obj.Label2))
                    {
                        return false;
                    }
                    if (!this.IdPath.Equals(obj.IdPath, comp))
                    {
                        return false;
                    }
                    if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, this.Condition, obj.Condition))
                    {
                        return false;
                    }
                    return this.IdTrail.Equals(obj.IdTrail, comp);
                }
                return obj == null;
            }

            /// <summary>
            /// Returns false for null or for any object that is not a ViewOrigin, instead of
            /// throwing as CompareTo(object) does.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                PlcProgram.ViewOrigin other = obj as PlcProgram.ViewOrigin;
                return other != null && this.Equals(other, comp);
            }
        }
    }
}
