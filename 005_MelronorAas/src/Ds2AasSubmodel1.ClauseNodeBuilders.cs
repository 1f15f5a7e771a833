/*
 * Defers the construction of model nodes until each closure is invoked with unit; the builders are
 * FSharpFunc subclasses that can be passed wherever F# functions are expected. Each node builder
 * keeps its inputs in public fields and, when invoked, returns a one-element list holding a node
 * from mkNode, whose fields are name/value tuples. The expression-bearing builders share one
 * pattern: they pass their captured lookup tables, system instance name, work bindings and source
 * text to BuildExpressionFromSource, afresh on every call. The string and int wrapper classes
 * adapt curried two-argument functions by wrapping each partial application.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        /// <summary>
        /// Forwards each call to InnerFunc with the same argument and returns its result unchanged;
        /// StringCurryWrapper uses it to hold the second stage of a curried call.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapper3 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;

            internal StringFuncWrapper3(FSharpFunc<string, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            /// <summary>
            /// Adds no behaviour of its own, so the result is exactly InnerFunc's, including any
            /// exception it throws.
            /// </summary>
            public override string Invoke(string arg) => InnerFunc.Invoke(arg);
        }

        /// <summary>
        /// Adapts a curried string-to-string-to-string function: the first argument goes to
        /// OuterFunc now, and the returned partial function is wrapped. For example, Invoke("a")
        /// gives a wrapper around OuterFunc.Invoke("a"), and invoking that with "b" yields
        /// OuterFunc.Invoke("a").Invoke("b").
        /// </summary>
        [Serializable]
        internal sealed class StringCurryWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

            internal StringCurryWrapper(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
            {
                OuterFunc = outerFunc;
            }

            /// <summary>
            /// A new wrapper is allocated on every first-stage call, so partial applications never
            /// share an instance.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg) => new StringFuncWrapper3(OuterFunc.Invoke(arg));
        }

        /// <summary>
        /// Behaves the same way as StringFuncWrapper3: a single forwarding call to InnerFunc with
        /// no added logic.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;

            internal StringFuncForwarder(FSharpFunc<string, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override string Invoke(string arg) => InnerFunc.Invoke(arg);
        }

        /// <summary>
        /// Same two-stage currying as StringCurryWrapper, but it wraps the partial result in
        /// StringFuncForwarder instead.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryForwarder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

            internal StringCurryForwarder(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
            {
                OuterFunc = outerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg) => new StringFuncForwarder(OuterFunc.Invoke(arg));
        }

        /// <summary>
        /// Builds a single "When" node whose only field, "Expression", holds the node parsed from
        /// exprSrc.
        /// </summary>
        [Serializable]
        internal sealed class WhenNodeBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            /// <summary>
            /// The dictionaries are held by reference and read only when Invoke runs, so entries
            /// added after construction are visible to the build.
            /// </summary>
            public Dictionary<string, string> tokenFieldTypes;
            /// <summary>
            /// Keys are System.Tuple pairs, which compare structurally, so a freshly created tuple
            /// with equal strings finds the stored entry.
            /// </summary>
            public Dictionary<Tuple<string, string>, string> varUidBySysAndName;
            public Dictionary<Tuple<string, string>, string> obsUidBySysAndName;
            public string sysInstName;
            /// <summary>
            /// An immutable F# map, so the bindings seen at invoke time are exactly those captured
            /// at construction.
            /// </summary>
            public FSharpMap<string, int> workBindings;
            public string exprSrc;

            internal WhenNodeBuilder(Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, string exprSrc)
            {
                this.tokenFieldTypes = tokenFieldTypes;
                this.varUidBySysAndName = varUidBySysAndName;
                this.obsUidBySysAndName = obsUidBySysAndName;
                this.sysInstName = sysInstName;
                this.workBindings = workBindings;
                this.exprSrc = exprSrc;
            }

            public override FSharpList<ModelNode> Invoke(Unit unit)
            {
                // The expression is rebuilt from source on every invocation; nothing is cached
                // between calls.
                var expr = ModelValue.NewMNode(BuildExpressionFromSource(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, exprSrc));
                var fields = FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Expression", expr), FSharpList<Tuple<string, ModelValue>>.Empty);
                // The result is always a singleton list, which keeps this builder's shape the same
                // as the others'.
                return FSharpList<ModelNode>.Cons(mkNode("When", null, fields), FSharpList<ModelNode>.Empty);
            }
        }

        /// <summary>
        /// Same construction as WhenNodeBuilder, differing only in the node kind "While".
        /// </summary>
        [Serializable]
        internal sealed class WhileNodeBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            public Dictionary<string, string> tokenFieldTypes;
            public Dictionary<Tuple<string, string>, string> varUidBySysAndName;
            public Dictionary<Tuple<string, string>, string> obsUidBySysAndName;
            public string sysInstName;
            public FSharpMap<string, int> workBindings;
            public string exprSrc;

            internal WhileNodeBuilder(Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, string exprSrc)
            {
                this.tokenFieldTypes = tokenFieldTypes;
                this.varUidBySysAndName = varUidBySysAndName;
                this.obsUidBySysAndName = obsUidBySysAndName;
                this.sysInstName = sysInstName;
                this.workBindings = workBindings;
                this.exprSrc = exprSrc;
            }

            public override FSharpList<ModelNode> Invoke(Unit unit)
            {
                var expr = ModelValue.NewMNode(BuildExpressionFromSource(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, exprSrc));
                var fields = FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Expression", expr), FSharpList<Tuple<string, ModelValue>>.Empty);
                return FSharpList<ModelNode>.Cons(mkNode("While", null, fields), FSharpList<ModelNode>.Empty);
            }
        }

        /// <summary>
        /// Same construction as WhenNodeBuilder, differing only in the node kind "SkipWhen".
        /// </summary>
        [Serializable]
        internal sealed class SkipWhenNodeBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            public Dictionary<string, string> tokenFieldTypes;
            public Dictionary<Tuple<string, string>, string> varUidBySysAndName;
            public Dictionary<Tuple<string, string>, string> obsUidBySysAndName;
            public string sysInstName;
            public FSharpMap<string, int> workBindings;
            public string exprSrc;

            internal SkipWhenNodeBuilder(Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, string exprSrc)
            {
                this.tokenFieldTypes = tokenFieldTypes;
                this.varUidBySysAndName = varUidBySysAndName;
                this.obsUidBySysAndName = obsUidBySysAndName;
                this.sysInstName = sysInstName;
                this.workBindings = workBindings;
                this.exprSrc = exprSrc;
            }

            public override FSharpList<ModelNode> Invoke(Unit unit)
            {
                var expr = ModelValue.NewMNode(BuildExpressionFromSource(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, exprSrc));
                var fields = FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Expression", expr), FSharpList<Tuple<string, ModelValue>>.Empty);
                return FSharpList<ModelNode>.Cons(mkNode("SkipWhen", null, fields), FSharpList<ModelNode>.Empty);
            }
        }

        /// <summary>
        /// Builds an "Interlock" node from a parsed expression plus an optional "Message" field.
        /// </summary>
        [Serializable]
        internal sealed class InterlockNodeBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            public Dictionary<string, string> tokenFieldTypes;
            public Dictionary<Tuple<string, string>, string> varUidBySysAndName;
            public Dictionary<Tuple<string, string>, string> obsUidBySysAndName;
            public string sysInstName;
            public FSharpMap<string, int> workBindings;
            /// <summary>
            /// An F# option, so None is represented by null and Some carries the text in Value.
            /// </summary>
            public FSharpOption<string> msgOpt;
            public string exprSrc;

            internal InterlockNodeBuilder(Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, FSharpOption<string> msgOpt, string exprSrc)
            {
                this.tokenFieldTypes = tokenFieldTypes;
                this.varUidBySysAndName = varUidBySysAndName;
                this.obsUidBySysAndName = obsUidBySysAndName;
                this.sysInstName = sysInstName;
                this.workBindings = workBindings;
                this.msgOpt = msgOpt;
                this.exprSrc = exprSrc;
            }

            public override FSharpList<ModelNode> Invoke(Unit unit)
            {
                // Testing against null is how the F# None case is detected here; with None, no
                // Message field is produced at all rather than an empty one.
                var messageFields = msgOpt == null
                    ? FSharpList<Tuple<string, ModelValue>>.Empty
                    : FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Message", ModelValue.NewMString(msgOpt.Value)), FSharpList<Tuple<string, ModelValue>>.Empty);
                var expr = ModelValue.NewMNode(BuildExpressionFromSource(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, exprSrc));
                var exprFields = FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Expression", expr), FSharpList<Tuple<string, ModelValue>>.Empty);
                // Append puts Expression before Message. With msgOpt = Some "x" the fields are
                // [Expression; Message "x"]; with None they are just [Expression].
                return FSharpList<ModelNode>.Cons(mkNode("Interlock", null, ListModule.Append(exprFields, messageFields)), FSharpList<ModelNode>.Empty);
            }
        }

        /// <summary>
        /// Wraps a prebuilt duration node as the "Duration" field of a "DurationStatement" node; no
        /// parsing happens here.
        /// </summary>
        [Serializable]
        internal sealed class DurationStatementBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            public ModelNode durNode;

            internal DurationStatementBuilder(ModelNode durNode)
            {
                this.durNode = durNode;
            }

            public override FSharpList<ModelNode> Invoke(Unit unit)
            {
                // The same durNode instance is embedded on every invocation.
                var fields = FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Duration", ModelValue.NewMNode(durNode)), FSharpList<Tuple<string, ModelValue>>.Empty);
                return FSharpList<ModelNode>.Cons(mkNode("DurationStatement", null, fields), FSharpList<ModelNode>.Empty);
            }
        }

        /// <summary>
        /// Builds a "TokenAssignment" node that records the target field name, its data type and
        /// the parsed expression.
        /// </summary>
        [Serializable]
        internal sealed class TokenAssignmentBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            public Dictionary<string, string> tokenFieldTypes;
            public Dictionary<Tuple<string, string>, string> varUidBySysAndName;
            public Dictionary<Tuple<string, string>, string> obsUidBySysAndName;
            public string sysInstName;
            public FSharpMap<string, int> workBindings;
            public string fieldName;
            public string exprSrc;

            internal TokenAssignmentBuilder(Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, string fieldName, string exprSrc)
            {
                this.tokenFieldTypes = tokenFieldTypes;
                this.varUidBySysAndName = varUidBySysAndName;
                this.obsUidBySysAndName = obsUidBySysAndName;
                this.sysInstName = sysInstName;
                this.workBindings = workBindings;
                this.fieldName = fieldName;
                this.exprSrc = exprSrc;
            }

            public override FSharpList<ModelNode> Invoke(Unit unit)
            {
                string dataType;
                // A field name absent from tokenFieldTypes falls back to the type "bool".
                // TryGetValue on a Dictionary throws ArgumentNullException if fieldName is null.
                if (!tokenFieldTypes.TryGetValue(fieldName, out dataType))
                    dataType = "bool";
                // tokenFieldTypes is used twice: once for the assigned field's type and again
                // inside BuildExpressionFromSource.
                var expr = ModelValue.NewMNode(BuildExpressionFromSource(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, exprSrc));
                // Field order is fixed as FieldName, DataType, then Expression.
                var fields = ListModule.OfArray(new[]
                {
                    new Tuple<string, ModelValue>("FieldName", ModelValue.NewMString(fieldName)),
                    new Tuple<string, ModelValue>("DataType", ModelValue.NewMString(dataType)),
                    new Tuple<string, ModelValue>("Expression", expr)
                });
                return FSharpList<ModelNode>.Cons(mkNode("TokenAssignment", null, fields), FSharpList<ModelNode>.Empty);
            }
        }

        /// <summary>
        /// Builds an "Output" node with a data type, a parsed expression and up to three optional
        /// fields.
        /// </summary>
        [Serializable]
        internal sealed class OutputNodeBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            public Dictionary<string, string> tokenFieldTypes;
            public Dictionary<Tuple<string, string>, string> varUidBySysAndName;
            public Dictionary<Tuple<string, string>, string> obsUidBySysAndName;
            public string sysInstName;
            public FSharpMap<string, int> workBindings;
            /// <summary>
            /// Set from the constructor's dt argument, and also used as the type for the Release
            /// and Safe typed properties.
            /// </summary>
            public string DataType;
            /// <summary>
            /// The three option fields use null for None; each one present adds exactly one field.
            /// </summary>
            public FSharpOption<string> addrOpt;
            public FSharpOption<string> safeOpt;
            public FSharpOption<string> relOpt;
            public string exprSrc;

            internal OutputNodeBuilder(Dictionary<string, string> tokenFieldTypes, Dictionary<Tuple<string, string>, string> varUidBySysAndName, Dictionary<Tuple<string, string>, string> obsUidBySysAndName, string sysInstName, FSharpMap<string, int> workBindings, string dt, FSharpOption<string> addrOpt, FSharpOption<string> safeOpt, FSharpOption<string> relOpt, string exprSrc)
            {
                this.tokenFieldTypes = tokenFieldTypes;
                this.varUidBySysAndName = varUidBySysAndName;
                this.obsUidBySysAndName = obsUidBySysAndName;
                this.sysInstName = sysInstName;
                this.workBindings = workBindings;
                DataType = dt;
                this.addrOpt = addrOpt;
                this.safeOpt = safeOpt;
                this.relOpt = relOpt;
                this.exprSrc = exprSrc;
            }

            public override FSharpList<ModelNode> Invoke(Unit unit)
            {
                // A mutable List collects the fields because the optional entries are appended
                // conditionally; DataType and Expression are always the first two.
                var fields = new List<Tuple<string, ModelValue>>
                {
                    new Tuple<string, ModelValue>("DataType", ModelValue.NewMString(DataType)),
                    new Tuple<string, ModelValue>("Expression", ModelValue.NewMNode(BuildExpressionFromSource(tokenFieldTypes, varUidBySysAndName, obsUidBySysAndName, sysInstName, workBindings, exprSrc)))
                };
                if (addrOpt != null)
                    fields.Add(new Tuple<string, ModelValue>("Address", ModelValue.NewMString(addrOpt.Value)));
                // Release is appended before Safe, although the constructor takes safeOpt first,
                // so the node lists Address, Release, Safe in that order when all are present.
                if (relOpt != null)
                    fields.Add(new Tuple<string, ModelValue>("Release", ModelValue.NewMTypedProp(mkTypedProp(relOpt.Value, DataType))));
                if (safeOpt != null)
                    fields.Add(new Tuple<string, ModelValue>("Safe", ModelValue.NewMTypedProp(mkTypedProp(safeOpt.Value, DataType))));
                // ListModule.OfSeq keeps the List's order when converting to an F# list. With only
                // safeOpt set, the fields are DataType, Expression, Safe.
                return FSharpList<ModelNode>.Cons(mkNode("Output", null, ListModule.OfSeq(fields)), FSharpList<ModelNode>.Empty);
            }
        }

        /// <summary>
        /// Returns an already-built node unchanged, letting a finished node stand where a deferred
        /// builder is expected.
        /// </summary>
        [Serializable]
        internal sealed class PassThroughNodeBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            public ModelNode nodeIn;

            internal PassThroughNodeBuilder(ModelNode nodeIn)
            {
                this.nodeIn = nodeIn;
            }

            /// <summary>
            /// The same instance is returned on every call, so any callers that keep the result
            /// share that node.
            /// </summary>
            public override FSharpList<ModelNode> Invoke(Unit unit) => FSharpList<ModelNode>.Cons(nodeIn, FSharpList<ModelNode>.Empty);
        }

        /// <summary>
        /// Builds a "Contact" node whose single "Mode" field holds the captured string as given.
        /// </summary>
        [Serializable]
        internal sealed class ContactNodeBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            public string mode;

            internal ContactNodeBuilder(string mode)
            {
                this.mode = mode;
            }

            public override FSharpList<ModelNode> Invoke(Unit unit)
            {
                var fields = FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Mode", ModelValue.NewMString(mode)), FSharpList<Tuple<string, ModelValue>>.Empty);
                return FSharpList<ModelNode>.Cons(mkNode("Contact", null, fields), FSharpList<ModelNode>.Empty);
            }
        }

        /// <summary>
        /// Builds a node of any kind from a prepared field list, for cases that need no parsing or
        /// lookup.
        /// </summary>
        [Serializable]
        internal sealed class NodeKindBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            public string kind;
            /// <summary>
            /// The F# list is immutable, so reusing it across invocations cannot change the fields
            /// of nodes built earlier.
            /// </summary>
            public FSharpList<Tuple<string, ModelValue>> flds;

            internal NodeKindBuilder(string kind, FSharpList<Tuple<string, ModelValue>> flds)
            {
                this.kind = kind;
                this.flds = flds;
            }

            /// <summary>
            /// One node per call; kind and flds pass to mkNode exactly as captured.
            /// </summary>
            public override FSharpList<ModelNode> Invoke(Unit unit) => FSharpList<ModelNode>.Cons(mkNode(kind, null, flds), FSharpList<ModelNode>.Empty);
        }

        /// <summary>
        /// Forwards an int argument to InnerFunc and returns its string result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntFuncWrapper : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunc;

            internal IntFuncWrapper(FSharpFunc<int, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override string Invoke(int arg) => InnerFunc.Invoke(arg);
        }

        /// <summary>
        /// Curried adapter taking a string first and an int second: Invoke("s") returns an
        /// IntFuncWrapper around OuterFunc.Invoke("s"), and calling that with 3 yields
        /// OuterFunc.Invoke("s").Invoke(3).
        /// </summary>
        [Serializable]
        internal sealed class IntCurryWrapper : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

            internal IntCurryWrapper(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
            {
                OuterFunc = outerFunc;
            }

            public override FSharpFunc<int, string> Invoke(string arg) => new IntFuncWrapper(OuterFunc.Invoke(arg));
        }

        [Serializable]
        internal sealed partial class CallNodeBuilder : FSharpFunc<Unit, FSharpList<ModelNode>>
        {
            /// <summary>
            /// Fields captured for the call-node build; like the other builders, they are public
            /// and are assigned once from constructor arguments.
            /// </summary>
            public string projectName;
            /// <summary>
            /// Lookup from a uid string to a string value, held by reference like the other
            /// dictionaries.
            /// </summary>
            public Dictionary<string, string> workQidsByUid;
            /// <summary>
            /// Keyed by a structurally compared pair of strings, the same key shape used by the
            /// variable and observation tables.
            /// </summary>
            public Dictionary<Tuple<string, string>, string> apiUidBySysAndName;
            public string sysInstName;
            /// <summary>
            /// An F# option, null when no work uid was given.
            /// </summary>
            public FSharpOption<string> workUidOpt;
            /// <summary>
            /// Immutable map from names to integers, shared in type with the bindings the
            /// expression builders take.
            /// </summary>
            public FSharpMap<string, int> workBindings;
            /// <summary>
            /// Keyed by the api uid strings that apiUidBySysAndName yields as values.
            /// </summary>
            public Dictionary<string, string> callUidByApiUid;
            /// <summary>
            /// An immutable F# list of QuerySegment values.
            /// </summary>
            public FSharpList<QuerySegment> qname;
            public bool reuse;
            /// <summary>
            /// An optional nested builder of the same unit-to-node-list shape as this class; null
            /// stands for None.
            /// </summary>
            public FSharpOption<FSharpFunc<Unit, FSharpList<ModelNode>>> subBuilderOpt;
            /// <summary>
            /// An integer index held alongside the other captured values.
            /// </summary>
            public int callIdx;
        }
    }
}
