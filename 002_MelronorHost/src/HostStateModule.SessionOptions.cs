/*
 * Holds the function objects that HostStateModule uses to supply arguments later or one at a time.
 * DispatchClosure stores a HostState, an operation name, a request id and two flags, then runs the
 * dispatch once it receives the optional payload. The *PartialApply and forwarder classes are
 * chains for curried functions: each Invoke applies one argument to its inner function and wraps
 * the function it gets back in the next class down, until a string-to-string forwarder returns the
 * final string. OperationApplier takes three arguments at once, and SchemaArrayItemsClosure lets a
 * JsonNode-based function accept a JsonObject.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule {
    /// <summary>
    /// Stores every dispatch input except the payload. The fields are public with no constructor,
    /// so the creator must assign all of them before Invoke is called.
    /// </summary>
    [Serializable]
    internal sealed class DispatchClosure : FSharpFunc<FSharpOption<JsonObject>, JsonObject> {
        /// <summary>
        /// DispatchOperationUnsafe is called on this instance, so if it is still null when Invoke
        /// runs, the call throws a NullReferenceException.
        /// </summary>
        public HostStateModule.HostState @this;
        public string op;
        public string reqId;
        public bool isRemoteHttp;
        public bool fromHostApi;
        /// <summary>
        /// The payload passes through unchanged, None included, so an absent payload is
        /// DispatchOperationUnsafe's case to handle. The stored values go in the order op, payload,
        /// reqId, isRemoteHttp, fromHostApi, and the returned JsonObject comes back unchanged.
        /// </summary>
        public override JsonObject Invoke(FSharpOption<JsonObject> payload) {
            return this.@this.DispatchOperationUnsafe(op, payload, reqId, isRemoteHttp, fromHostApi);
        }
    }
    /// <summary>
    /// Last stage of the bool-bool-bool-string-string chain. It returns whatever string the inner
    /// function produces for the final argument.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringClosure : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;
        [DebuggerNonUserCode]
        internal StringToStringClosure(FSharpFunc<string, string> inner) {
            this.inner = inner;
        }
        public override string Invoke(string arg50) {
            return inner.Invoke(arg50);
        }
    }
    /// <summary>
    /// Applies the first of the two string arguments and wraps the resulting one-argument function
    /// so the chain keeps its own wrapper types.
    /// </summary>
    [Serializable]
    internal sealed class StringPartialApply : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;
        [DebuggerNonUserCode]
        internal StringPartialApply(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            this.inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg40) {
            FSharpFunc<string, string> a = inner.Invoke(arg40);
            return new HostStateModule.StringToStringClosure(a);
        }
    }
    /// <summary>
    /// Third bool stage. It hands the partially applied function on to the two-string part of the
    /// chain.
    /// </summary>
    [Serializable]
    internal sealed class BoolPartialApply : FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>> inner;
        [DebuggerNonUserCode]
        internal BoolPartialApply(FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            this.inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(bool arg30) {
            FSharpFunc<string, FSharpFunc<string, string>> a = inner.Invoke(arg30);
            return new HostStateModule.StringPartialApply(a);
        }
    }
    /// <summary>
    /// Second bool stage. Each call allocates one new wrapper and does no other work.
    /// </summary>
    [Serializable]
    internal sealed class BoolBoolPartialApply : FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>>> inner;
        [DebuggerNonUserCode]
        internal BoolBoolPartialApply(FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
            this.inner = inner;
        }
        public override FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(bool arg20) {
            FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>> a = inner.Invoke(arg20);
            return new HostStateModule.BoolPartialApply(a);
        }
    }
    /// <summary>
    /// Entry point of a five-argument chain. With f inside, Invoke(true) gives BoolBoolPartialApply
    /// over f(true). Invoke(false) on that gives BoolPartialApply, then Invoke(true) gives
    /// StringPartialApply, then "a" gives StringToStringClosure. Finally "b" returns
    /// f(true)(false)(true)("a")("b"), after four wrapper allocations along the way.
    /// </summary>
    [Serializable]
    internal sealed class BoolBoolBoolPartialApply : FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>>>> inner;
        [DebuggerNonUserCode]
        internal BoolBoolBoolPartialApply(FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>>>> inner) {
            this.inner = inner;
        }
        public override FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(bool arg10) {
            FSharpFunc<bool, FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>>> a = inner.Invoke(arg10);
            return new HostStateModule.BoolBoolPartialApply(a);
        }
    }
    /// <summary>
    /// Based on the optimized three-argument closure, so opName, propKeyOpt and node can arrive in
    /// a single call rather than through a chain of one-argument wrappers.
    /// </summary>
    [Serializable]
    internal sealed class OperationApplier : OptimizedClosures.FSharpFunc<string, FSharpOption<string>, JsonNode, Unit> {
        [DebuggerNonUserCode]
        internal OperationApplier() {
        }
        public override Unit Invoke(string opName, FSharpOption<string> propKeyOpt, JsonNode node) {
            // The three arguments go to HostStateModule.iyt unchanged and in the same order.
            HostStateModule.iyt(opName, propKeyOpt, node);
            // A null return is how F# unit is represented at run time, so callers expecting Unit
            // receive the usual value.
            return null;
        }
        /// <summary>
        /// OperationApplier has no fields, so this one shared instance serves every caller without
        /// new allocations.
        /// </summary>
        internal static readonly OperationApplier Instance = new OperationApplier();
    }
    /// <summary>
    /// Final stage of the two-string chain started by ConcatPairFormatter. It returns the inner
    /// function's result for the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder5 : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;
        [DebuggerNonUserCode]
        internal StringForwarder5(FSharpFunc<string, string> inner) {
            this.inner = inner;
        }
        public override string Invoke(string arg20) {
            return inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Takes the first of two strings and returns StringForwarder5 waiting for the second.
    /// </summary>
    [Serializable]
    internal sealed class ConcatPairFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;
        [DebuggerNonUserCode]
        internal ConcatPairFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            this.inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg10) {
            FSharpFunc<string, string> a = inner.Invoke(arg10);
            return new HostStateModule.StringForwarder5(a);
        }
    }
    /// <summary>
    /// Last stage of the four-string chain that begins at SpineDescriptionFormatter. It supplies
    /// the fourth string and returns the result.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarderTwo : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> inner;
        [DebuggerNonUserCode]
        internal StringForwarderTwo(FSharpFunc<string, string> inner) {
            this.inner = inner;
        }
        public override string Invoke(string arg40) {
            return inner.Invoke(arg40);
        }
    }
    /// <summary>
    /// Third stage of the four-string chain. It applies the third string and wraps the result in
    /// StringForwarderTwo.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryForwarderTwo : FSharpFunc<string, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> inner;
        [DebuggerNonUserCode]
        internal StringCurryForwarderTwo(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            this.inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg30) {
            FSharpFunc<string, string> a = inner.Invoke(arg30);
            return new HostStateModule.StringForwarderTwo(a);
        }
    }
    /// <summary>
    /// Second stage of the four-string chain. It applies the second string and hands on to
    /// StringCurryForwarderTwo.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryPartialApply : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;
        [DebuggerNonUserCode]
        internal StringCurryPartialApply(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            this.inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) {
            FSharpFunc<string, FSharpFunc<string, string>> a = inner.Invoke(arg20);
            return new HostStateModule.StringCurryForwarderTwo(a);
        }
    }
    /// <summary>
    /// Entry point of the four-string chain. Applying "a", "b", "c", "d" in turn goes through
    /// StringCurryPartialApply, StringCurryForwarderTwo and StringForwarderTwo, and finally returns
    /// inner("a")("b")("c")("d").
    /// </summary>
    [Serializable]
    internal sealed class SpineDescriptionFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner;
        [DebuggerNonUserCode]
        internal SpineDescriptionFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
            this.inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> a = inner.Invoke(arg10);
            return new HostStateModule.StringCurryPartialApply(a);
        }
    }
    /// <summary>
    /// Narrows the parameter type: the inner function takes JsonNode, and because JsonObject
    /// derives from JsonNode, each JsonObject can be passed straight through.
    /// </summary>
    [Serializable]
    internal sealed class JsonObjectToUnitClosure : FSharpFunc<JsonObject, Unit> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<JsonNode, Unit> inner;
        [DebuggerNonUserCode]
        internal JsonObjectToUnitClosure(FSharpFunc<JsonNode, Unit> inner) {
            this.inner = inner;
        }
        public override Unit Invoke(JsonObject arg20) {
            return inner.Invoke(arg20);
        }
    }
    /// <summary>
    /// Applies the optional string, then wraps the JsonNode function so that the last step accepts
    /// only a JsonObject.
    /// </summary>
    [Serializable]
    internal sealed class OptionStringPartialApply : FSharpFunc<FSharpOption<string>, FSharpFunc<JsonObject, Unit>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpOption<string>, FSharpFunc<JsonNode, Unit>> inner;
        [DebuggerNonUserCode]
        internal OptionStringPartialApply(FSharpFunc<FSharpOption<string>, FSharpFunc<JsonNode, Unit>> inner) {
            this.inner = inner;
        }
        public override FSharpFunc<JsonObject, Unit> Invoke(FSharpOption<string> arg10) {
            FSharpFunc<JsonNode, Unit> a = inner.Invoke(arg10);
            return new HostStateModule.JsonObjectToUnitClosure(a);
        }
    }
    /// <summary>
    /// Adapts ensureSchemaArrayItems from string -&gt; option string -&gt; JsonNode -&gt; unit into
    /// a function whose final parameter is JsonObject. The first two arguments are applied
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class SchemaArrayItemsClosure : FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<JsonObject, Unit>>> {
        public FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<JsonNode, Unit>>> ensureSchemaArrayItems;
        [DebuggerNonUserCode]
        internal SchemaArrayItemsClosure(FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<JsonNode, Unit>>> ensureSchemaArrayItems) {
            this.ensureSchemaArrayItems = ensureSchemaArrayItems;
        }
        public override FSharpFunc<FSharpOption<string>, FSharpFunc<JsonObject, Unit>> Invoke(string arg00) {
            FSharpFunc<FSharpOption<string>, FSharpFunc<JsonNode, Unit>> a = ensureSchemaArrayItems.Invoke(arg00);
            return new HostStateModule.OptionStringPartialApply(a);
        }
    }
    [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto), SpecialName]
    internal sealed partial class SessionOptions {
        /// <summary>
        /// These are plain public fields with no constructor or validation. The creator must assign
        /// them: unassigned flags read as false and unassigned references as null.
        /// </summary>
        public HostStateModule.HostState @this;
        /// <summary>
        /// Stored exactly as assigned. Nothing here checks it for null or empty.
        /// </summary>
        public string channelName;
        /// <summary>
        /// Same name as the flag DispatchClosure passes to DispatchOperationUnsafe. Nothing here
        /// ties the two together, so each must be set on its own.
        /// </summary>
        public bool isRemoteHttp;
        public bool isVerifiedHttpOwner;
        public bool useSlimWebMcp;
        public bool zrOptIn;
    }
}
