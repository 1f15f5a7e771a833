/*
 * Converts the IR's declaration records into System.Text.Json nodes: scoped variables, observes,
 * API declarations and rounds, zone mutexes, ID bundles, diagnostics, typed-input errors, and
 * inspection slots, operations and transactions. Each converter is an F# function object
 * (FSharpFunc) with one shared static Instance, so it can be passed wherever an F# function value
 * is expected. Seven converters build a list of (key, node) pairs and hand it to
 * ControlInspection.obj, and four forward to a static ControlInspection helper. The four CloneNode
 * functions deep-copy a JsonNode so that one node can be placed under more than one parent.
 */
namespace Melronor.Ir;

using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text.Json;
using global::System.Text.Json.Nodes;
using global::Melronor.Core;
using global::Microsoft.FSharp.Collections;
using global::Microsoft.FSharp.Core;
using Operators = global::Microsoft.FSharp.Core.Operators;
using PrintfModule = global::Microsoft.FSharp.Core.PrintfModule;
public static partial class ControlInspection
{
    internal sealed partial class ProductSchemaJson : global::Microsoft.FSharp.Core.FSharpFunc<IrProductSchema, JsonNode>
    {
        /// <summary>
        /// Shared instance handed out wherever a product-schema-to-JSON function value is needed,
        /// instead of allocating a new function object per use.
        /// </summary>
        internal static readonly ProductSchemaJson Instance = new ProductSchemaJson();
    }

    /// <summary>
    /// Maps a scoped variable to an object keyed id, system, field, address and initialValueText.
    /// The declaration's optional address and initial value go through optText because they are F#
    /// options, while the names always exist and go through s.
    /// </summary>
    [Serializable]
    internal sealed class ScopedVariableJson : global::Microsoft.FSharp.Core.FSharpFunc<IrScopedVariable, JsonNode>
    {
        /// <summary>
        /// The converter holds no fields, so the single Instance below can serve every call.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ScopedVariableJson()
        { }

        public override JsonNode Invoke(IrScopedVariable x)
        {
            return ControlInspection.obj(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[]
            {
                new Tuple<string, JsonNode>("id", ControlInspection.s(x.QualifiedName)),
                new Tuple<string, JsonNode>("system", ControlInspection.s(x.SystemName)),
                new Tuple<string, JsonNode>("field", ControlInspection.fieldJson(x.Field)),
                new Tuple<string, JsonNode>("address", ControlInspection.optText(x.Declaration.AddressOpt)),
                new Tuple<string, JsonNode>("initialValueText", ControlInspection.optText(x.Declaration.InitialValueOpt))
            }));
        }

        internal static readonly ScopedVariableJson Instance = new ScopedVariableJson();
    }

    /// <summary>
    /// Same shape as ScopedVariableJson, except that the last key is sourceExpression, taken from
    /// the declaration's source expression instead of an initial value. Keep the shared keys of the
    /// two converters in step so that variables and observes read alike.
    /// </summary>
    [Serializable]
    internal sealed class ScopedObserveJson : global::Microsoft.FSharp.Core.FSharpFunc<IrScopedObserve, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ScopedObserveJson()
        { }

        public override JsonNode Invoke(IrScopedObserve x)
        {
            return ControlInspection.obj(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[]
            {
                new Tuple<string, JsonNode>("id", ControlInspection.s(x.QualifiedName)),
                new Tuple<string, JsonNode>("system", ControlInspection.s(x.SystemName)),
                new Tuple<string, JsonNode>("field", ControlInspection.fieldJson(x.Field)),
                new Tuple<string, JsonNode>("address", ControlInspection.optText(x.Declaration.AddressOpt)),
                new Tuple<string, JsonNode>("sourceExpression", ControlInspection.optText(x.Declaration.SourceExprOpt))
            }));
        }

        internal static readonly ScopedObserveJson Instance = new ScopedObserveJson();
    }

    /// <summary>
    /// Output keys do not all match the property names: TypeNameOpt is written as product and
    /// StatusExprOpt as observeExpr. Anything that reads this JSON depends on those key names, so
    /// rename properties without touching the keys.
    /// </summary>
    [Serializable]
    internal sealed class ApiDeclJson : global::Microsoft.FSharp.Core.FSharpFunc<ApiDecl, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ApiDeclJson()
        { }

        public override JsonNode Invoke(ApiDecl x)
        {
            var v3 = new Tuple<string, JsonNode>("name", ControlInspection.s(x.Name));
            var v4 = new Tuple<string, JsonNode>("product", ControlInspection.optText(x.TypeNameOpt));
            var v5 = new Tuple<string, JsonNode>("shortcutRef", ControlInspection.optText(x.ShortcutRef));
            // IsReset is a plain bool, so JsonValue.Create turns it into a JSON true/false rather
            // than text.
            bool v6 = x.IsReset;
            var v7 = new Tuple<string, JsonNode>("isReset", JsonValue.Create(v6));
            var v8 = new Tuple<string, JsonNode>("commandRef", ControlInspection.optText(x.CommandRef));
            var v9 = new Tuple<string, JsonNode>("observeExpr", ControlInspection.optText(x.StatusExprOpt));
            // The list is built by nesting Cons calls around this empty tail. obj therefore
            // receives the pairs in the order name, product, shortcutRef, isReset, commandRef,
            // observeExpr, and reordering the nesting changes that order.
            FSharpList<Tuple<string, JsonNode>> v10 = FSharpList<Tuple<string, JsonNode>>.Empty;
            return ControlInspection.obj(FSharpList<Tuple<string, JsonNode>>.Cons(v3, FSharpList<Tuple<string, JsonNode>>.Cons(v4, FSharpList<Tuple<string, JsonNode>>.Cons(v5, FSharpList<Tuple<string, JsonNode>>.Cons(v7, FSharpList<Tuple<string, JsonNode>>.Cons(v8, FSharpList<Tuple<string, JsonNode>>.Cons(v9, v10)))))));
        }

        internal static readonly ApiDeclJson Instance = new ApiDeclJson();
    }

    /// <summary>
    /// Describes one API round by its API name, its system and the work ids of its command and
    /// observe steps. All four are required strings written with s, and a missing value is not
    /// turned into an absent key here.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundJson : global::Microsoft.FSharp.Core.FSharpFunc<IrApiRound, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ApiRoundJson()
        { }

        public override JsonNode Invoke(IrApiRound x)
        {
            var v3 = new Tuple<string, JsonNode>("apiName", ControlInspection.s(x.ApiName));
            var v4 = new Tuple<string, JsonNode>("system", ControlInspection.s(x.SystemName));
            var v5 = new Tuple<string, JsonNode>("commandWorkId", ControlInspection.s(x.CommandWorkId));
            var v6 = new Tuple<string, JsonNode>("observeWorkId", ControlInspection.s(x.ObserveWorkId));
            // RepeatDeclared is carried through as a JSON boolean; it is not derived here.
            bool v7 = x.RepeatDeclared;
            var v8 = new Tuple<string, JsonNode>("repeatDeclared", JsonValue.Create(v7));
            FSharpList<Tuple<string, JsonNode>> v9 = FSharpList<Tuple<string, JsonNode>>.Empty;
            return ControlInspection.obj(FSharpList<Tuple<string, JsonNode>>.Cons(v3, FSharpList<Tuple<string, JsonNode>>.Cons(v4, FSharpList<Tuple<string, JsonNode>>.Cons(v5, FSharpList<Tuple<string, JsonNode>>.Cons(v6, FSharpList<Tuple<string, JsonNode>>.Cons(v8, v9))))));
        }

        internal static readonly ApiRoundJson Instance = new ApiRoundJson();
    }

    /// <summary>
    /// Describes a zone mutex by name, scope, capacity and member list.
    /// </summary>
    [Serializable]
    internal sealed class ZoneMutexJson : global::Microsoft.FSharp.Core.FSharpFunc<IrZoneMutex, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ZoneMutexJson()
        { }

        public override JsonNode Invoke(IrZoneMutex x)
        {
            var v3 = new Tuple<string, JsonNode>("name", ControlInspection.s(x.Name));
            var v4 = new Tuple<string, JsonNode>("scope", ControlInspection.s(x.Scope));
            // Capacity is written as-is as a JSON number, so a capacity of 2 becomes "capacity":2,
            // and zero or negative values pass through unchecked.
            int v5 = x.Capacity;
            var v6 = new Tuple<string, JsonNode>("capacity", JsonValue.Create(v5));
            // strs turns the member collection into the JSON array value of the members key.
            var v7 = new Tuple<string, JsonNode>("members", ControlInspection.strs(x.Members));
            FSharpList<Tuple<string, JsonNode>> v8 = FSharpList<Tuple<string, JsonNode>>.Empty;
            return ControlInspection.obj(FSharpList<Tuple<string, JsonNode>>.Cons(v3, FSharpList<Tuple<string, JsonNode>>.Cons(v4, FSharpList<Tuple<string, JsonNode>>.Cons(v6, FSharpList<Tuple<string, JsonNode>>.Cons(v7, v8)))));
        }

        internal static readonly ZoneMutexJson Instance = new ZoneMutexJson();
    }

    /// <summary>
    /// Wraps slotJson as a function value so that the slot conversion can be given to F# mapping
    /// functions. The JSON shape is defined entirely by slotJson.
    /// </summary>
    [Serializable]
    internal sealed class SlotJson : global::Microsoft.FSharp.Core.FSharpFunc<ControlInspection.StateSlot, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SlotJson()
        { }

        public override JsonNode Invoke(ControlInspection.StateSlot x)
        {
            return ControlInspection.slotJson(x);
        }

        internal static readonly SlotJson Instance = new SlotJson();
    }

    /// <summary>
    /// Function-value wrapper over operationJson; its output is whatever operationJson produces.
    /// </summary>
    [Serializable]
    internal sealed class OperationJson : global::Microsoft.FSharp.Core.FSharpFunc<ControlInspection.Operation, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal OperationJson()
        { }

        public override JsonNode Invoke(ControlInspection.Operation x)
        {
            return ControlInspection.operationJson(x);
        }

        internal static readonly OperationJson Instance = new OperationJson();
    }

    /// <summary>
    /// Function-value wrapper over transactionJson; its output is whatever transactionJson
    /// produces.
    /// </summary>
    [Serializable]
    internal sealed class TransactionJson : global::Microsoft.FSharp.Core.FSharpFunc<ControlInspection.Transaction, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TransactionJson()
        { }

        public override JsonNode Invoke(ControlInspection.Transaction x)
        {
            return ControlInspection.transactionJson(x);
        }

        internal static readonly TransactionJson Instance = new TransactionJson();
    }

    /// <summary>
    /// A System.Text.Json node can have only one parent, and adding a node that is already attached
    /// elsewhere throws. DeepClone returns a detached copy that can safely be inserted into a
    /// second tree.
    /// </summary>
    [Serializable]
    internal sealed class CloneNode1 : global::Microsoft.FSharp.Core.FSharpFunc<JsonNode, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CloneNode1()
        { }

        /// <summary>
        /// n must be a real node. A JSON null held as a C# null reference would raise
        /// NullReferenceException on the DeepClone call.
        /// </summary>
        public override JsonNode Invoke(JsonNode n)
        {
            return n.DeepClone();
        }

        internal static readonly CloneNode1 Instance = new CloneNode1();
    }

    /// <summary>
    /// Behaves exactly like CloneNode1; each clone function is a separate type with its own shared
    /// Instance.
    /// </summary>
    [Serializable]
    internal sealed class CloneNode2 : global::Microsoft.FSharp.Core.FSharpFunc<JsonNode, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CloneNode2()
        { }

        public override JsonNode Invoke(JsonNode n)
        {
            return n.DeepClone();
        }

        internal static readonly CloneNode2 Instance = new CloneNode2();
    }

    /// <summary>
    /// Same deep-copy behaviour as CloneNode1, with its own shared Instance.
    /// </summary>
    [Serializable]
    internal sealed class CloneNode3 : global::Microsoft.FSharp.Core.FSharpFunc<JsonNode, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CloneNode3()
        { }

        public override JsonNode Invoke(JsonNode n)
        {
            return n.DeepClone();
        }

        internal static readonly CloneNode3 Instance = new CloneNode3();
    }

    /// <summary>
    /// Same deep-copy behaviour as CloneNode1, with its own shared Instance.
    /// </summary>
    [Serializable]
    internal sealed class CloneNode4 : global::Microsoft.FSharp.Core.FSharpFunc<JsonNode, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CloneNode4()
        { }

        public override JsonNode Invoke(JsonNode n)
        {
            return n.DeepClone();
        }

        internal static readonly CloneNode4 Instance = new CloneNode4();
    }

    /// <summary>
    /// Function-value wrapper over error, so that lists or options of typed-input errors can be
    /// mapped to JSON.
    /// </summary>
    [Serializable]
    internal sealed class ErrorJson : global::Microsoft.FSharp.Core.FSharpFunc<TypedInputError, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ErrorJson()
        { }

        public override JsonNode Invoke(TypedInputError value)
        {
            return ControlInspection.error(value);
        }

        internal static readonly ErrorJson Instance = new ErrorJson();
    }

    /// <summary>
    /// Writes the seven identifiers minted for one element: qualified name, asset, logic, scene
    /// node, telemetry topic, OPC node and PLC symbol. Each is a required string written with s,
    /// and none is optional.
    /// </summary>
    [Serializable]
    internal sealed class IdBundleJson : global::Microsoft.FSharp.Core.FSharpFunc<Minted4IdBundle, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IdBundleJson()
        { }

        public override JsonNode Invoke(Minted4IdBundle x)
        {
            return ControlInspection.obj(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[]
            {
                new Tuple<string, JsonNode>("qualifiedName", ControlInspection.s(x.QualifiedName)),
                new Tuple<string, JsonNode>("assetId", ControlInspection.s(x.AssetId)),
                new Tuple<string, JsonNode>("logicId", ControlInspection.s(x.LogicId)),
                new Tuple<string, JsonNode>("sceneNodeId", ControlInspection.s(x.SceneNodeId)),
                new Tuple<string, JsonNode>("telemetryTopic", ControlInspection.s(x.TelemetryTopic)),
                new Tuple<string, JsonNode>("opcNodeId", ControlInspection.s(x.OpcNodeId)),
                new Tuple<string, JsonNode>("plcSymbol", ControlInspection.s(x.PlcSymbol))
            }));
        }

        internal static readonly IdBundleJson Instance = new IdBundleJson();
    }

    /// <summary>
    /// Turns a diagnostic into an object with code, specCode, message, line and column.
    /// </summary>
    [Serializable]
    internal sealed class DiagnosticJson : global::Microsoft.FSharp.Core.FSharpFunc<Diagnostic, JsonNode>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DiagnosticJson()
        { }

        public override JsonNode Invoke(Diagnostic d)
        {
            var v3 = new Tuple<string, JsonNode>("code", ControlInspection.s(d.Code));
            var v4 = new Tuple<string, JsonNode>("specCode", ControlInspection.s(d.SpecCode));
            var v5 = new Tuple<string, JsonNode>("message", ControlInspection.s(d.Message));
            int v6 = d.Line;
            var v7 = new Tuple<string, JsonNode>("line", JsonValue.Create(v6));
            int v8 = d.Column;
            var v9 = new Tuple<string, JsonNode>("column", JsonValue.Create(v8));
            // The pairs reach obj in the order code, specCode, message, line, column; reordering
            // the nested Cons calls changes that order.
            return ControlInspection.obj(FSharpList<Tuple<string, JsonNode>>.Cons(v3, FSharpList<Tuple<string, JsonNode>>.Cons(v4, FSharpList<Tuple<string, JsonNode>>.Cons(v5, FSharpList<Tuple<string, JsonNode>>.Cons(v7, FSharpList<Tuple<string, JsonNode>>.Cons(v9, FSharpList<Tuple<string, JsonNode>>.Empty))))));
        }

        internal static readonly DiagnosticJson Instance = new DiagnosticJson();
    }
}
