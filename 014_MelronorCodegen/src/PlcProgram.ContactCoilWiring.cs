/*
 * Holds the small F# function objects that ladder-diagram building code hands to F# list and
 * sequence functions. Predicates pick nodes by kind, variable, id or expression, and pick wires
 * and ports by node id and port name, while selectors return a node's id. Curried connectors
 * capture the node list, wire list and rail id, then forward each call to CreateSourceConnector or
 * ConnectSources. Objects that hold state take it through their constructors, and stateless ones
 * share one static Instance. The file also defines field-by-field equality for ViewOrigin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class PlcProgram {

    internal sealed partial class ViewOrigin {
        /// <summary>
        /// Two origins are equal only when Label2 matches as an ordinal string and IdPath,
        /// Condition and IdTrail match under F# structural equality, so lists compare element by
        /// element and a None condition equals only another None.
        /// </summary>
        public bool Equals(ViewOrigin obj) =>
            obj != null &&
            string.Equals(Label2, obj.Label2) &&
            LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(IdPath, obj.IdPath) &&
            LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<ScalarExpression>>(Condition, obj.Condition) &&
            LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(IdTrail, obj.IdTrail);
        /// <summary>
        /// Returns false for null or for any object that is not a ViewOrigin, and otherwise uses
        /// the typed overload, so both overloads agree.
        /// </summary>
        public override bool Equals(object obj) => obj is ViewOrigin origin && Equals(origin);
    }

    [Serializable]
    internal sealed partial class WireIdMatch(int id) : FSharpFunc<Wire, bool> {
        /// <summary>
        /// Id of the target node that a wire's ToNode must equal; outgoing wires of that node do
        /// not match.
        /// </summary>
        public int id = id;

        /// <summary>A wire that feeds the node with this id.</summary>
        public override bool Invoke(Wire wire) => wire.ToNode == id;
    }

    [Serializable]
    internal sealed class NodeIdSelector : FSharpFunc<Node, int> {
        /// <summary>
        /// Holds no state, so callers share this one instance instead of allocating a new one.
        /// </summary>
        internal static readonly NodeIdSelector Instance = new NodeIdSelector();
        public override int Invoke(Node n) => n.nodeId;
    }

    [Serializable]
    internal sealed partial class NodeExpressionMatch(ScalarExpression expression) : FSharpFunc<Node, bool> {
        /// <summary>
        /// Compared with the Equals of the node's own expression, and nodes whose nodeExpression is
        /// None never match.
        /// </summary>
        public ScalarExpression expression = expression;

        /// <summary>A node that records this expression as the value it produces.</summary>
        public override bool Invoke(Node n) => n.nodeExpression != null && n.nodeExpression.Value.Equals(expression);
    }

    [Serializable]
    internal sealed class NodeIdKeySelector : FSharpFunc<Node, int> {
        /// <summary>
        /// Shared stateless key selector that returns the node's id.
        /// </summary>
        internal static readonly NodeIdKeySelector Instance = new NodeIdKeySelector();
        public override int Invoke(Node n) => n.nodeId;
    }

    [Serializable]
    internal sealed class IsLeftRailNode : FSharpFunc<Node, bool> {
        internal static readonly IsLeftRailNode Instance = new IsLeftRailNode();
        /// <summary>
        /// Ordinal, case-sensitive match on the kind string, so only the exact value "leftRail"
        /// counts as the rail.
        /// </summary>
        public override bool Invoke(Node n) => string.Equals(n.nodeKind, "leftRail");
    }

    [Serializable]
    internal sealed partial class NodeIdFinder(int id) : FSharpFunc<Node, bool> {
        /// <summary>
        /// Node id captured when the finder is created.
        /// </summary>
        public int id = id;
    }

    [Serializable]
    internal sealed class NodeIndexFinder(Node node) : FSharpFunc<Node, bool> {
        /// <summary>
        /// Matches on id alone, so any node with the captured node's id matches, even if its other
        /// fields differ.
        /// </summary>
        public override bool Invoke(Node n) => n.nodeId == node.nodeId;
    }

    [Serializable]
    internal sealed class PortNameMatcher3(string targetPort) : FSharpFunc<Port, bool> {
        /// <summary>
        /// Exact ordinal comparison; a port whose name is null matches only a null target name.
        /// </summary>
        public override bool Invoke(Port p) => string.Equals(p.portName, targetPort);
    }

    [Serializable]
    internal sealed class OutputPortNameMatcher(string name) : FSharpFunc<Port, bool> {
        /// <summary>
        /// Same exact ordinal port-name test as PortNameMatcher3, kept under a separate name.
        /// </summary>
        public override bool Invoke(Port p) => string.Equals(p.portName, name);
    }

    [Serializable]
    internal sealed class SameWireMatcher(int source, int target, string targetPort, string actualPort) : FSharpFunc<Wire, bool> {
        public override bool Invoke(Wire wire) =>
            wire.FromNode == source && string.Equals(wire.FromPortName, actualPort) &&
            wire.ToNode == target && string.Equals(wire.ToPortName, targetPort);
    }

    [Serializable]
    internal sealed partial class SourceWireBuilder(List<Node> nodes, List<Wire> wires, int rail, IEnumerable<Tuple<int, string>> sources) : OptimizedClosures.FSharpFunc<int, string, Unit> {
        /// <summary>
        /// This field and the next two are the graph state captured for every later call, and they
        /// are hidden from the debugger view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public List<Node> nodes = nodes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public List<Wire> wires = wires;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int rail = rail;
        /// <summary>
        /// Sequence of (node id, port name) pairs to connect, passed through to ConnectSources
        /// unchanged.
        /// </summary>
        public IEnumerable<Tuple<int, string>> sources = sources;

        /// <summary>
        /// The two-argument base class lets F# callers pass the target and pin together. The
        /// captured list instances go straight to ConnectSources, so whatever it does to them is
        /// visible to whoever built this closure.
        /// </summary>
        public override Unit Invoke(int target, string pin)
        {
            ConnectSources(nodes, wires, rail, sources, target, pin);
            // F# represents unit as null in .NET, so null is the unit result.
            return null;
        }
    }

    [Serializable]
    internal sealed class NodeIdGetter : FSharpFunc<Node, int> {
        internal static readonly NodeIdGetter Instance = new NodeIdGetter();
        /// <summary>
        /// Stateless id selector shared through Instance.
        /// </summary>
        public override int Invoke(Node n) => n.nodeId;
    }

    [Serializable]
    internal sealed class FalseInVariableMatch : FSharpFunc<Node, bool> {
        internal static readonly FalseInVariableMatch Instance = new FalseInVariableMatch();
        /// <summary>
        /// Picks input-variable nodes whose variable is exactly "FALSE", using ordinal comparison.
        /// </summary>
        public override bool Invoke(Node n) =>
            string.Equals(n.nodeKind, "inVariable") && string.Equals(n.nodeVariable, "FALSE");
    }

    [Serializable]
    internal sealed class ContactNodeIdSelector : FSharpFunc<Node, int> {
        internal static readonly ContactNodeIdSelector Instance = new ContactNodeIdSelector();
        /// <summary>
        /// Returns the id of a node picked out by ContactMatch.
        /// </summary>
        public override int Invoke(Node n) => n.nodeId;
    }

    [Serializable]
    internal sealed class ContactMatch(bool invert, string name) : FSharpFunc<Node, bool> {
        /// <summary>
        /// The negation flag must match as well, so a normal and a negated contact on the same
        /// variable are kept apart.
        /// </summary>
        public override bool Invoke(Node n) =>
            string.Equals(n.nodeKind, "contact") && string.Equals(n.nodeVariable, name) && n.nodeNegated == invert;
    }

    [Serializable]
    internal sealed class StringSinkWrapper : FSharpFunc<string, Unit> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, Unit> Inner;
        internal StringSinkWrapper(FSharpFunc<string, Unit> inner) {
            Inner = inner;
        }
        /// <summary>
        /// Forwards the port name unchanged and returns the inner function's result.
        /// </summary>
        public override Unit Invoke(string port) {
            return Inner.Invoke(port);
        }
    }

    [Serializable]
    internal sealed class IntStringSinkCurry : FSharpFunc<int, FSharpFunc<string, Unit>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, Unit>> Inner;
        internal IntStringSinkCurry(FSharpFunc<int, FSharpFunc<string, Unit>> inner) {
            Inner = inner;
        }
        /// <summary>
        /// Builds a new wrapper on every call, after the inner function has been applied to the
        /// target.
        /// </summary>
        public override FSharpFunc<string, Unit> Invoke(int target) {
            FSharpFunc<string, Unit> connect = Inner.Invoke(target);
            return new StringSinkWrapper(connect);
        }
    }

    [Serializable]
    internal sealed class ContactWireConnector(List<Node> nodes, List<Wire> wires, int rail) : FSharpFunc<FSharpList<Tuple<int, string>>, FSharpFunc<int, FSharpFunc<string, Unit>>> {
        /// <summary>
        /// Calls CreateSourceConnector once for each sources list it is given.
        /// connector(sources)(target)(port) therefore ends up calling CreateSourceConnector(nodes,
        /// wires, rail, sources)(target)(port).
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<string, Unit>> Invoke(FSharpList<Tuple<int, string>> sources) {
            FSharpFunc<int, FSharpFunc<string, Unit>> connect = CreateSourceConnector(nodes, wires, rail, sources);
            return new IntStringSinkCurry(connect);
        }
    }

    [Serializable]
    internal sealed class StringSinkAdapter2 : FSharpFunc<string, Unit> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, Unit> Inner;
        internal StringSinkAdapter2(FSharpFunc<string, Unit> inner) {
            Inner = inner;
        }
        /// <summary>
        /// Passes the port straight to the target-bound inner function.
        /// </summary>
        public override Unit Invoke(string port) {
            return Inner.Invoke(port);
        }
    }

    [Serializable]
    internal sealed class IntStringSinkPartial : FSharpFunc<int, FSharpFunc<string, Unit>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, Unit>> Inner;
        internal IntStringSinkPartial(FSharpFunc<int, FSharpFunc<string, Unit>> inner) {
            Inner = inner;
        }
        /// <summary>
        /// Applies the inner function to the target first and only then wraps the result.
        /// </summary>
        public override FSharpFunc<string, Unit> Invoke(int target) {
            FSharpFunc<string, Unit> connect = Inner.Invoke(target);
            return new StringSinkAdapter2(connect);
        }
    }

    [Serializable]
    internal sealed class ComparisonWireConnector(List<Node> nodes, List<Wire> wires, int rail) : FSharpFunc<FSharpList<Tuple<int, string>>, FSharpFunc<int, FSharpFunc<string, Unit>>> {
        /// <summary>
        /// Follows the same pattern as ContactWireConnector: one CreateSourceConnector call per
        /// sources list, wrapped so that the target and port can be supplied later.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<string, Unit>> Invoke(FSharpList<Tuple<int, string>> sources) {
            FSharpFunc<int, FSharpFunc<string, Unit>> connect = CreateSourceConnector(nodes, wires, rail, sources);
            return new IntStringSinkPartial(connect);
        }
    }

    [Serializable]
    internal sealed class SourceNodeYResolver(List<Node> nodes) : FSharpFunc<Tuple<int, string>, FSharpOption<int>> {
        /// <summary>
        /// For a source pair, returns its node's Y coordinate, or None when that node is the left
        /// rail. Example: (0, "out") on a rail node gives None, and (5, "Q") on a node at Y 120
        /// gives Some 120. The port name has no effect on the result.
        /// </summary>
        public override FSharpOption<int> Invoke(Tuple<int, string> tupledArg) {
            int item = tupledArg.Item1;
            _ = tupledArg.Item2;
            // The node is looked up by the pair's id, and the port name is dropped before the
            // lookup.
            Node node = FindNodeById(nodes, item);
            return string.Equals(node.nodeKind, "leftRail") ? null : FSharpOption<int>.Some(node.nodeY);
        }
    }

    [Serializable]
    internal sealed class NodeIdAccessor : FSharpFunc<Node, int> {
        internal static readonly NodeIdAccessor Instance = new NodeIdAccessor();
        /// <summary>
        /// Stateless id selector shared through Instance.
        /// </summary>
        public override int Invoke(Node n) => n.nodeId;
    }

    [Serializable]
    internal sealed class CoilMatch(Instruction op) : FSharpFunc<Node, bool> {
        /// <summary>
        /// A coil matches when its variable equals the instruction's target name exactly; the
        /// negation flag is not checked.
        /// </summary>
        public override bool Invoke(Node n) =>
            string.Equals(n.nodeKind, "coil") && string.Equals(n.nodeVariable, op.targetName);
    }

    [Serializable]
    internal sealed class StringSinkForwarder : FSharpFunc<string, Unit> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, Unit> Inner;
        internal StringSinkForwarder(FSharpFunc<string, Unit> inner) {
            Inner = inner;
        }
        public override Unit Invoke(string port) {
            // Forwards the port to the target-bound inner function.
            return Inner.Invoke(port);
        }
    }

    [Serializable]
    internal sealed class IntStringSinkBinder : FSharpFunc<int, FSharpFunc<string, Unit>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, Unit>> Inner;
        internal IntStringSinkBinder(FSharpFunc<int, FSharpFunc<string, Unit>> inner) {
            Inner = inner;
        }
        /// <summary>
        /// Each target gets a fresh forwarder around the inner function's result for that target.
        /// </summary>
        public override FSharpFunc<string, Unit> Invoke(int target) {
            FSharpFunc<string, Unit> connect = Inner.Invoke(target);
            return new StringSinkForwarder(connect);
        }
    }

    [Serializable]
    internal sealed class WireSourceApplier(List<Node> nodes, List<Wire> wires, int rail) : FSharpFunc<FSharpList<Tuple<int, string>>, FSharpFunc<int, FSharpFunc<string, Unit>>> {
        /// <summary>
        /// Calls CreateSourceConnector with the captured graph state and the given sources, then
        /// defers target and port through IntStringSinkBinder.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<string, Unit>> Invoke(FSharpList<Tuple<int, string>> sources) {
            FSharpFunc<int, FSharpFunc<string, Unit>> connect = CreateSourceConnector(nodes, wires, rail, sources);
            return new IntStringSinkBinder(connect);
        }
    }

    [Serializable]
    internal sealed class NodeIdReader : FSharpFunc<Node, int> {
        internal static readonly NodeIdReader Instance = new NodeIdReader();
        /// <summary>
        /// Stateless id selector shared through Instance.
        /// </summary>
        public override int Invoke(Node n) => n.nodeId;
    }

    [Serializable]
    internal sealed class OutputVariableMatch(Instruction op) : FSharpFunc<Node, bool> {
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a node matches as either an outVariable for
        /// the target or a MOVE block labelled with the target. Example: target "X" matches an
        /// outVariable named "X" or a MOVE block labelled "X :=".
        /// </summary>
        public override bool Invoke(Node n) =>
            string.Equals(n.nodeKind, "outVariable") && string.Equals(n.nodeVariable, op.targetName)
            || string.Equals(n.nodeKind, "block") && string.Equals(n.nodeTypeName, "MOVE") &&
            string.Equals(n.nodeLabel, op.targetName + " :=");
    }

    [Serializable]
    internal sealed class StringSinkRelay : FSharpFunc<string, Unit> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, Unit> Inner;
        internal StringSinkRelay(FSharpFunc<string, Unit> inner) {
            Inner = inner;
        }
        /// <summary>
        /// Forwards the port to the target-bound inner function.
        /// </summary>
        public override Unit Invoke(string port) {
            return Inner.Invoke(port);
        }
    }

    [Serializable]
    internal sealed class IntStringSinkFactory : FSharpFunc<int, FSharpFunc<string, Unit>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, Unit>> Inner;
        internal IntStringSinkFactory(FSharpFunc<int, FSharpFunc<string, Unit>> inner) {
            Inner = inner;
        }
        /// <summary>
        /// Applies the inner function to the target and wraps the result in a new relay.
        /// </summary>
        public override FSharpFunc<string, Unit> Invoke(int target) {
            FSharpFunc<string, Unit> connect = Inner.Invoke(target);
            return new StringSinkRelay(connect);
        }
    }

    [Serializable]
    internal sealed class WireSourceConnector(List<Node> nodes, List<Wire> wires, int rail) : FSharpFunc<FSharpList<Tuple<int, string>>, FSharpFunc<int, FSharpFunc<string, Unit>>> {
        /// <summary>
        /// Creates the source connector for the given sources, then defers target and port through
        /// IntStringSinkFactory.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<string, Unit>> Invoke(FSharpList<Tuple<int, string>> sources) {
            FSharpFunc<int, FSharpFunc<string, Unit>> connect = CreateSourceConnector(nodes, wires, rail, sources);
            return new IntStringSinkFactory(connect);
        }
    }

    [Serializable]
    internal sealed class StringSinkBridge(FSharpFunc<string, Unit> inner) : FSharpFunc<string, Unit> {
        /// <summary>
        /// Forwards the port to the function captured by the primary constructor.
        /// </summary>
        public override Unit Invoke(string port) {
            return inner.Invoke(port);
        }
    }

    [Serializable]
    internal sealed class IntStringSinkCurried(FSharpFunc<int, FSharpFunc<string, Unit>> inner) : FSharpFunc<int, FSharpFunc<string, Unit>> {
        /// <summary>
        /// Takes the inner function through the primary constructor instead of a field. Each target
        /// yields a new bridge around inner's result for that target.
        /// </summary>
        public override FSharpFunc<string, Unit> Invoke(int target) {
            FSharpFunc<string, Unit> connect = inner.Invoke(target);
            return new StringSinkBridge(connect);
        }
    }
}
