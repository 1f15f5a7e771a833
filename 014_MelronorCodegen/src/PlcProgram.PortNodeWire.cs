/*
 * Defines the records that describe a PLC diagram: Port (a name and coordinates), Point (a
 * coordinate pair), Node (identity, type, variable, label, bounding box, input and output port
 * lists, an order value, a negation flag and an optional scalar expression), and the fields of
 * Wire, which joins two integer node values and two port names along a list of Points. Each record
 * provides equality, hashing and ordering over its fields, and prints through F# "%+A" formatting.
 * Node hands the fields it does not check itself to PlcProgram helpers for comparison, equality
 * and hashing. CurriedStringClosure wraps a curried string function so that its partial
 * application comes back wrapped in ApplyStringFunc.
 */
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;

namespace Melronor.Codegen
{
    public static partial class PlcProgram
    {
        /// <summary>
        /// Wraps a two-argument curried string function. Each partial application is returned
        /// wrapped in an ApplyStringFunc instead of as the raw inner result.
        /// </summary>
        internal sealed class CurriedStringClosure : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Curried function being wrapped; each Invoke calls it exactly once, with the first
            /// string argument.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;

            internal CurriedStringClosure(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Applies the first argument to the inner function and wraps the resulting
            /// one-argument function in ApplyStringFunc instead of returning it directly. The
            /// second argument therefore reaches the inner function only through that wrapper.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> partial = innerFunction.Invoke(value);
                return new ApplyStringFunc(partial);
            }
        }

        /// <summary>
        /// Record of a named port at integer coordinates; equality, hashing and ordering all use
        /// exactly the three fields name, X and Y.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class Port : IEquatable<Port>, IStructuralEquatable, IComparable<Port>, IComparable, IStructuralComparable
        {
            internal string portName;
            internal int portX;
            internal int portY;

            internal string Name => portName;
            internal int X => portX;
            internal int Y => portY;

            internal Port(string name, int x, int y)
            {
                portName = name;
                portX = x;
                portY = y;
            }

            public override string ToString()
            {
                // "%+A" is F# structured formatting, which prints the record together with its
                // field names.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Port, string>>(new PrintfFormat<FSharpFunc<Port, string>, Unit, string, string, Port>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by name using ordinal, culture-independent comparison, then by X, then by Y,
            /// so Y only matters when both name and X tie. A null argument returns 1, placing null
            /// first. Example: ("IN",1,5) against ("IN",2,0) has equal names and 1 &lt; 2 on X, so
            /// the result is negative and Y is never read.
            /// </summary>
            public int CompareTo(Port obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int result = string.CompareOrdinal(portName, obj.portName);
                if (result != 0)
                {
                    return result;
                }
                result = portX.CompareTo(obj.portX);
                if (result != 0)
                {
                    return result;
                }
                return portY.CompareTo(obj.portY);
            }

            /// <summary>
            /// A non-Port argument makes the cast throw InvalidCastException; a null argument casts
            /// to a null Port and yields 1.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((Port)obj);

            /// <summary>
            /// The comparer is ignored, so the result is the same as the typed overload.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => CompareTo((Port)obj);

            /// <summary>
            /// Folds the fields into the hash in the order Y, X, name. Each step adds the field to
            /// a shifted mix of the running hash plus a fixed constant, so swapping the X and Y
            /// values generally changes the hash. A null name contributes 0.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (portY + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (portX + ((hash << 6) + (hash >> 2)));
                int nameHash = portName == null ? 0 : portName.GetHashCode();
                hash = -1640531527 + (nameHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            /// <summary>
            /// Uses the same mixing as the comparer overload, whose comparer argument is not read.
            /// </summary>
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// The comparer is ignored; equality is the plain field check below.
            /// </summary>
            internal bool Equals(Port obj, IEqualityComparer comp) => Equals(obj);

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is Port other && Equals(other, comp);
            }

            /// <summary>
            /// Names are compared with ordinal, case-sensitive string.Equals, so two null names
            /// count as equal. This matches the hash, which also reads only name, X and Y.
            /// </summary>
            public bool Equals(Port obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return string.Equals(portName, obj.portName) && portX == obj.portX && portY == obj.portY;
            }

            public override bool Equals(object obj)
            {
                return obj is Port other && Equals(other);
            }
        }

        /// <summary>
        /// Record of a two-dimensional integer coordinate, used as the element type of a wire's
        /// route.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class Point : IEquatable<Point>, IStructuralEquatable, IComparable<Point>, IComparable, IStructuralComparable
        {
            internal int pointX;
            internal int pointY;

            internal int X => pointX;
            internal int Y => pointY;

            internal Point(int x, int y)
            {
                pointX = x;
                pointY = y;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Point, string>>(new PrintfFormat<FSharpFunc<Point, string>, Unit, string, string, Point>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by X and then by Y, with null sorting first. Example: (3,9) against (4,0)
            /// returns a negative value from X alone; Y is consulted only when the X values tie.
            /// </summary>
            public int CompareTo(Point obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int result = pointX.CompareTo(obj.pointX);
                if (result != 0)
                {
                    return result;
                }
                return pointY.CompareTo(obj.pointY);
            }

            public int CompareTo(object obj) => CompareTo((Point)obj);

            public int CompareTo(object obj, IComparer comp) => CompareTo((Point)obj);

            /// <summary>
            /// Uses the same mixing scheme as Port over Y and then X, without a name term; both
            /// comparer arguments are unused.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (pointY + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (pointX + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// The comparer is ignored; only X and Y are compared.
            /// </summary>
            internal bool Equals(Point obj, IEqualityComparer comp) => Equals(obj);

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is Point other && Equals(other, comp);
            }

            public bool Equals(Point obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return pointX == obj.pointX && pointY == obj.pointY;
            }

            public override bool Equals(object obj)
            {
                return obj is Point other && Equals(other);
            }
        }

        /// <summary>
        /// Diagram node record: id and kind, type name, bound variable, label, position and size,
        /// input and output port lists, an order value, a negation flag and an optional scalar
        /// expression.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class Node : IEquatable<Node>, IStructuralEquatable, IComparable<Node>, IComparable, IStructuralComparable
        {
            internal int nodeId;
            internal string nodeKind;
            internal string nodeTypeName;
            internal string nodeVariable;
            internal string nodeLabel;
            internal int nodeX;
            internal int nodeY;
            internal int nodeWidth;
            internal int nodeHeight;
            internal FSharpList<Port> nodeInputs;
            internal FSharpList<Port> nodeOutputs;
            internal int nodeOrder;
            internal bool nodeNegated;
            /// <summary>
            /// None when the node carries no expression.
            /// </summary>
            internal FSharpOption<ScalarExpression> nodeExpression;

            internal int Id => nodeId;
            internal string Kind => nodeKind;
            internal string TypeName => nodeTypeName;
            internal string Variable => nodeVariable;
            internal string Label => nodeLabel;
            internal int X => nodeX;
            internal int Y => nodeY;
            internal int Width => nodeWidth;
            internal int Height => nodeHeight;
            internal FSharpList<Port> Inputs => nodeInputs;
            internal FSharpList<Port> Outputs => nodeOutputs;
            internal int Order => nodeOrder;
            internal bool Negated => nodeNegated;
            internal FSharpOption<ScalarExpression> Expression => nodeExpression;

            internal Node(int id, string kind, string typeName, string variable, string label, int x, int y, int width, int height, FSharpList<Port> inputs, FSharpList<Port> outputs, int order, bool negated, FSharpOption<ScalarExpression> expression)
            {
                nodeId = id;
                nodeKind = kind;
                nodeTypeName = typeName;
                nodeVariable = variable;
                nodeLabel = label;
                nodeX = x;
                nodeY = y;
                nodeWidth = width;
                nodeHeight = height;
                nodeInputs = inputs;
                nodeOutputs = outputs;
                nodeOrder = order;
                nodeNegated = negated;
                nodeExpression = expression;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Node, string>>(new PrintfFormat<FSharpFunc<Node, string>, Unit, string, string, Node>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by id and then by ordinal kind. When both tie, PlcProgram.CompareNodes
            /// decides the result from the remaining fields. A null argument returns 1.
            /// </summary>
            public int CompareTo(Node obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int result = nodeId.CompareTo(obj.nodeId);
                if (result != 0)
                {
                    return result;
                }
                result = string.CompareOrdinal(nodeKind, obj.nodeKind);
                if (result != 0)
                {
                    return result;
                }
                return PlcProgram.CompareNodes(this, obj, null);
            }

            public int CompareTo(object obj) => CompareTo((Node)obj);

            /// <summary>
            /// Casts and handles null as the typed overload does. Only a negative id comparison
            /// returns at once; a zero or positive id result is passed, with the comparer, to
            /// CompareNodesWithComparer, which produces the final value.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Node other = (Node)obj;
                if (other == null)
                {
                    return 1;
                }
                int result = nodeId.CompareTo(other.nodeId);
                if (result < 0)
                {
                    return result;
                }
                return PlcProgram.CompareNodesWithComparer(comp, this, other, result, null);
            }

            /// <summary>
            /// Hashing is delegated entirely to PlcProgram.GetNodeHash with the supplied comparer;
            /// the parameterless override passes the F# generic equality comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) => PlcProgram.GetNodeHash(comp, this, null);

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Checks id, kind, type name, variable, label and X in that order and stops at the
            /// first mismatch. The remaining fields are left to NodesEqualWithComparer, which
            /// receives the comparer.
            /// </summary>
            internal bool Equals(Node obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                return nodeId == obj.nodeId
                    && string.Equals(nodeKind, obj.nodeKind)
                    && string.Equals(nodeTypeName, obj.nodeTypeName)
                    && string.Equals(nodeVariable, obj.nodeVariable)
                    && string.Equals(nodeLabel, obj.nodeLabel)
                    && nodeX == obj.nodeX
                    && PlcProgram.NodesEqualWithComparer(this, obj, comp, null);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is Node other && Equals(other, comp);
            }

            /// <summary>
            /// Checks only id, kind, type name and variable in this body before handing off to
            /// PlcProgram.NodesEqual; strings use ordinal string.Equals.
            /// </summary>
            public bool Equals(Node obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return nodeId == obj.nodeId
                    && string.Equals(nodeKind, obj.nodeKind)
                    && string.Equals(nodeTypeName, obj.nodeTypeName)
                    && string.Equals(nodeVariable, obj.nodeVariable)
                    && PlcProgram.NodesEqual(this, obj, null);
            }

            public override bool Equals(object obj)
            {
                return obj is Node other && Equals(other);
            }
        }

        internal sealed partial class Wire : IEquatable<Wire>, IStructuralEquatable, IComparable<Wire>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The endpoints are held as int values and port-name strings, not as Node or Port
            /// references.
            /// </summary>
            internal int FromNode;
            internal int ToNode;
            internal string FromPortName;
            internal string ToPortName;
            /// <summary>
            /// Ordered list of Points that makes up the wire's path.
            /// </summary>
            internal FSharpList<Point> Route;

            /// <summary>
            /// Read-only alias of FromNode.
            /// </summary>
            internal int From => FromNode;
        }
    }
}
