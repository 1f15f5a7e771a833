/*
 * Holds the small F# function objects that check JSON payload keys and dotted field paths, and
 * that defer an operation dispatch until an HTTP handler runs it. The path filters trim a dotted
 * path and split it on '.'. They then test the segments against a result object, either through a
 * supplied hasJsonDotPath predicate or by its first segment alone. The key finders give Some key
 * for an object entry whose key is outside an allowed set or whose value reads as no string or an
 * empty one, and None for an entry that passes. FieldPathDuplicateFilter keeps a HashSet across
 * calls, so its answers depend on call order. The dispatch wrappers nest: the auth-token layer
 * wraps the caller-peer layer, which wraps the call to DispatchOperationWithContext.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Host;
using WsSocket = System.Net.WebSockets.WebSocket;
using WsSocketState = System.Net.WebSockets.WebSocketState;
using WsReceiveResult = System.Net.WebSockets.WebSocketReceiveResult;
using WsMessageType = System.Net.WebSockets.WebSocketMessageType;
using WsCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;
using static Melronor.Host.HostStateModule;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// Turns a string array into an F# list with ArrayModule.ToList, keeping element order, so
        /// ["a","b"] becomes the list a then b. It holds no state, so the one shared Instance
        /// serves every caller.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ArrayToList : global::Microsoft.FSharp.Core.FSharpFunc<string[], global::Microsoft.FSharp.Collections.FSharpList<string>>
        {
            internal ArrayToList()
            {
            }
            public override global::Microsoft.FSharp.Collections.FSharpList<string> Invoke(string[] array) => ArrayModule.ToList(array);
            internal static readonly HostProgram.ArrayToList Instance = new HostProgram.ArrayToList();
        }

        [global::System.Serializable]
        internal sealed class ListPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool> Inner;

            internal ListPredicate(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Forwards the list unchanged to Inner and returns its answer as is; it exists only to
            /// give the partly applied predicate its own wrapper type.
            /// </summary>
            public override bool Invoke(global::Microsoft.FSharp.Collections.FSharpList<string> arg10) => Inner.Invoke(arg10);
        }

        /// <summary>
        /// Adapts hasJsonDotPath, whose first argument is typed as JsonNode, so that it takes a
        /// JsonObject first; a JsonObject is a JsonNode, so the object is passed through as is.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DotPathPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>>
        {
            public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath;

            internal DotPathPredicate(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath)
            {
                this.hasJsonDotPath = hasJsonDotPath;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool> Invoke(global::System.Text.Json.Nodes.JsonObject arg00)
            {
                // Supplying only the object gives back a function that still waits for the path
                // segments, so the path check itself runs later, in ListPredicate.Invoke.
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool> clo1 = hasJsonDotPath.Invoke(arg00);
                return new HostProgram.ListPredicate(clo1);
            }
        }

        /// <summary>
        /// Answers true when the dotted field path fp is missing from the result object, and false
        /// when hasJsonDotPath reports that the object has that path.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MissingPathFilter : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath;
            /// <summary>
            /// An F# None option is held as null here, which means there is no result object to
            /// check against.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> resObjOptInit;

            internal MissingPathFilter(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath, global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> resObjOptInit)
            {
                this.hasJsonDotPath = hasJsonDotPath;
                this.resObjOptInit = resObjOptInit;
            }
            public override bool Invoke(string fp)
            {
                // StringSplitOptions.None keeps empty segments, so " a.b " gives ["a","b"] while
                // "a..b" gives ["a","","b"] and ".a" gives ["","a"]; any empty segment reaches
                // hasJsonDotPath unchanged.
                FSharpList<string> parts = ArrayModule.ToList<string>(fp.Trim().Split('.', StringSplitOptions.None));
                if (resObjOptInit != null)
                {
                    FSharpOption<JsonObject> resObjOptInit_ = resObjOptInit;
                    JsonObject res = resObjOptInit_.Value;
                    // InvokeFast applies the object and then the segment list in one call; the
                    // answer is negated, so a path that is found gives false and the filter keeps
                    // only the missing ones.
                    return !FSharpFunc<JsonObject, FSharpList<string>>.InvokeFast<bool>(new HostProgram.DotPathPredicate(this.hasJsonDotPath), res, parts);
                }
                // With no result object to look in, every path counts as missing, so each fp
                // passes the filter.
                return true;
            }
        }

        /// <summary>
        /// Forwards a single string to Inner and returns Inner's result unchanged.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringTransform : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            internal StringTransform(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(string arg20) => Inner.Invoke(arg20);
        }

        /// <summary>
        /// Wraps a two-step string function: giving the first string returns a StringTransform that
        /// waits for the second.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedStringTransform : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            internal CurriedStringTransform(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = Inner.Invoke(arg10);
                // The result is wrapped rather than returned directly, so the second step still
                // calls through Inner.
                return new HostProgram.StringTransform(clo2);
            }
        }

        /// <summary>
        /// Looks up key k in Json and gives Some of the trimmed string value. It gives None when
        /// the key is absent, when the value is JSON null, when the value is not a string, or when
        /// the string is empty after trimming.
        /// </summary>
        [global::System.Serializable]
        internal sealed class KeyLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<string>>
        {
            public global::System.Text.Json.Nodes.JsonObject Json;

            internal KeyLookup(global::System.Text.Json.Nodes.JsonObject json)
            {
                this.Json = json;
            }
            public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(string k)
            {
                // An absent key and a key whose value is JSON null both fall through to the final
                // None, so callers cannot tell them apart.
                if (Json.ContainsKey(k))
                {
                    JsonNode node = Json[k];
                    if (node != null)
                    {
                        FSharpOption<string> res;
                        try
                        {
                            // GetValue<string> throws when the node holds a number, a boolean, an
                            // object or an array. For example, 5 reaches the catch below, "  x "
                            // gives Some "x", and "   " trims to empty and gives None.
                            string text = Json[k].GetValue<string>().Trim();
                            if (string.IsNullOrEmpty(text))
                            {
                                res = null;
                            }
                            else
                            {
                                res = FSharpOption<string>.Some(text);
                            }
                        }
                        catch (Exception)
                        {
                            // Every exception is turned into None, so a wrongly typed value is
                            // treated the same as a missing one.
                            res = null;
                        }
                        return res;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// For one object entry, gives Some key when the key is not in allowedRootKeys, and None
        /// when it is. The match is exact against the F# set, with no trimming or case folding of
        /// the key.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DisallowedRootKeyFinder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, global::Microsoft.FSharp.Core.FSharpOption<string>>
        {
            public global::Microsoft.FSharp.Collections.FSharpSet<string> allowedRootKeys;

            internal DisallowedRootKeyFinder(global::Microsoft.FSharp.Collections.FSharpSet<string> allowedRootKeys)
            {
                this.allowedRootKeys = allowedRootKeys;
            }
            public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> kv)
            {
                if (this.allowedRootKeys.Contains(kv.Key))
                {
                    return null;
                }
                return FSharpOption<string>.Some(kv.Key);
            }
        }

        /// <summary>
        /// Answers true when the required key rk is absent from reqNode or is present with JSON
        /// null. Any other value, even "" or 0, counts as present.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MissingRequiredKey : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::System.Text.Json.Nodes.JsonObject reqNode;

            internal MissingRequiredKey(global::System.Text.Json.Nodes.JsonObject reqNode)
            {
                this.reqNode = reqNode;
            }
            public override bool Invoke(string rk)
            {
                if (reqNode.ContainsKey(rk))
                {
                    JsonNode node = reqNode[rk];
                    // A key written with an explicit null is treated as missing, so a payload
                    // cannot meet the requirement with {"k": null}.
                    return node == null;
                }
                return true;
            }
        }

        /// <summary>
        /// Uses the same rule as DisallowedRootKeyFinder, but against allowedTargetKeys: Some key
        /// for an entry outside the set, None for an allowed one.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DisallowedTargetKeyFinder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, global::Microsoft.FSharp.Core.FSharpOption<string>>
        {
            public global::Microsoft.FSharp.Collections.FSharpSet<string> allowedTargetKeys;

            internal DisallowedTargetKeyFinder(global::Microsoft.FSharp.Collections.FSharpSet<string> allowedTargetKeys)
            {
                this.allowedTargetKeys = allowedTargetKeys;
            }
            public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> kv)
            {
                if (this.allowedTargetKeys.Contains(kv.Key))
                {
                    return null;
                }
                return FSharpOption<string>.Some(kv.Key);
            }
        }

        /// <summary>
        /// Gives Some key for an entry whose value has no string reading from ReadStringValue, or
        /// whose reading is empty. It gives None only when a string of at least one character comes
        /// back.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EmptyValueKey : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, global::Microsoft.FSharp.Core.FSharpOption<string>>
        {
            internal EmptyValueKey()
            {
            }
            public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> kv)
            {
                FSharpOption<string> fSharpOption = HostProgram.ReadStringValue(kv.Value);
                if (fSharpOption != null)
                {
                    FSharpOption<string> fSharpOption2 = fSharpOption;
                    // Length >= 1 is the non-empty test. Whether a value of only spaces passes
                    // depends on what ReadStringValue returns, since no trimming happens here.
                    if (fSharpOption2.Value.Length >= 1)
                    {
                        return null;
                    }
                }
                return FSharpOption<string>.Some(kv.Key);
            }
            internal static readonly HostProgram.EmptyValueKey Instance = new HostProgram.EmptyValueKey();
        }

        /// <summary>
        /// Answers false only the first time a value matching fieldPathRx is seen, and true for a
        /// repeat of it. It also answers true for a value that fails the regex and for an item with
        /// no string reading, so used as a filter it picks out bad or duplicate entries.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FieldPathDuplicateFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, bool>
        {
            public global::System.Text.RegularExpressions.Regex fieldPathRx;

            /// <summary>
            /// Owned by the caller and changed on every matching call; reusing the same set across
            /// arrays makes a path from an earlier array count as a duplicate in a later one.
            /// </summary>
            public global::System.Collections.Generic.HashSet<string> seen;

            internal FieldPathDuplicateFilter(global::System.Text.RegularExpressions.Regex fieldPathRx, global::System.Collections.Generic.HashSet<string> seen)
            {
                this.fieldPathRx = fieldPathRx;
                this.seen = seen;
            }
            public override bool Invoke(global::System.Text.Json.Nodes.JsonNode item)
            {
                FSharpOption<string> fSharpOption = HostProgram.ReadStringValue(item);
                if (fSharpOption != null)
                {
                    FSharpOption<string> fSharpOption2 = fSharpOption;
                    string value = fSharpOption2.Value;
                    if (this.fieldPathRx.IsMatch(value))
                    {
                        string value2 = fSharpOption2.Value;
                        // HashSet.Add returns false when the value is already present, so negating
                        // it gives true for a repeat. The value is stored as ReadStringValue
                        // returned it, with no trimming here; for ["a.b","a.b"] the answers are
                        // false, then true.
                        return !this.seen.Add(value2);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Answers true when ReadStringValue gives a string of at least one character. For any item
        /// this is the opposite of the rule EmptyValueKey applies to an entry's value.
        /// </summary>
        [global::System.Serializable]
        internal sealed class HasNonEmptyValue : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, bool>
        {
            internal HasNonEmptyValue()
            {
            }
            public override bool Invoke(global::System.Text.Json.Nodes.JsonNode item)
            {
                FSharpOption<string> fSharpOption = HostProgram.ReadStringValue(item);
                if (fSharpOption != null)
                {
                    FSharpOption<string> fSharpOption2 = fSharpOption;
                    return fSharpOption2.Value.Length >= 1;
                }
                return false;
            }
            internal static readonly HostProgram.HasNonEmptyValue Instance = new HostProgram.HasNonEmptyValue();
        }

        /// <summary>
        /// Takes a three-string tuple and returns its first element, dropping the other two, so
        /// ("a","b","c") gives "a".
        /// </summary>
        [global::System.Serializable]
        internal sealed class AllowedKeyFormatter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, string>, string>
        {
            internal AllowedKeyFormatter()
            {
            }
            public override string Invoke(global::System.Tuple<string, string, string> tupledArg)
            {
                string item = tupledArg.Item1;
                return item;
            }
            internal static readonly HostProgram.AllowedKeyFormatter Instance = new HostProgram.AllowedKeyFormatter();
        }

        /// <summary>
        /// Maps a node to Some of its trimmed string reading, or to None when ReadStringValue gives
        /// None. A value of only spaces still gives Some "", so callers that need a non-empty path
        /// must check that themselves.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FieldPathSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<string>>
        {
            internal FieldPathSelector()
            {
            }
            public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Text.Json.Nodes.JsonNode n)
            {
                FSharpOption<string> fSharpOption = HostProgram.ReadStringValue(n);
                if (fSharpOption == null)
                {
                    return null;
                }
                FSharpOption<string> fSharpOption2 = fSharpOption;
                string value = fSharpOption2.Value;
                return FSharpOption<string>.Some(value.Trim());
            }
            internal static readonly HostProgram.FieldPathSelector Instance = new HostProgram.FieldPathSelector();
        }

        /// <summary>
        /// Answers true when the root segment of fp, the part before its first '.', is not in
        /// allowedRoots, so it picks out paths under roots that are not allowed.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AllowedKeyFilter : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::Microsoft.FSharp.Collections.FSharpSet<string> allowedRoots;

            internal AllowedKeyFilter(global::Microsoft.FSharp.Collections.FSharpSet<string> allowedRoots)
            {
                this.allowedRoots = allowedRoots;
            }
            public override bool Invoke(string fp)
            {
                // Split always returns at least one element, so [0] cannot go out of range. For
                // example, " meta.x " has root "meta", "meta" has root "meta", and ".x" or "" has
                // root "".
                string text = fp.Trim().Split('.', StringSplitOptions.None)[0];
                return !this.allowedRoots.Contains(text);
            }
        }

        /// <summary>
        /// Forwards a single string to Inner, with the same behaviour as StringTransform; it is the
        /// second step returned by CurriedStringTransformPartial.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringTransformPartial : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

            internal StringTransformPartial(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(string arg20) => Inner.Invoke(arg20);
        }

        /// <summary>
        /// Wraps a two-step string function in the same way as CurriedStringTransform, but returns
        /// a StringTransformPartial after the first argument.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedStringTransformPartial : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

            internal CurriedStringTransformPartial(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = Inner.Invoke(arg10);
                return new HostProgram.StringTransformPartial(clo2);
            }
        }

        /// <summary>
        /// Holds one operation call for later: nothing is dispatched when it is built, only when
        /// Invoke is called with unit.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DispatchThunk : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, JsonObject>
        {
            public HostStateModule.HostState state;

            public string reqId;

            public global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt;

            public string op;

            internal DispatchThunk(HostStateModule.HostState state, string reqId, global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt, string op)
            {
                this.state = state;
                this.reqId = reqId;
                this.payloadOpt = payloadOpt;
                this.op = op;
            }
            /// <summary>
            /// The captured values go to DispatchOperationWithContext in a different order from the
            /// constructor (op, payloadOpt, reqId), followed by two fixed true flags.
            /// </summary>
            public override global::System.Text.Json.Nodes.JsonObject Invoke(global::Microsoft.FSharp.Core.Unit unitVar0) => this.state.DispatchOperationWithContext(this.op, this.payloadOpt, this.reqId, true, true);
        }

        /// <summary>
        /// Middle layer: on Invoke it builds a DispatchThunk from the same captured values and runs
        /// it through state.WithCallerPeer, passing the peer taken from ctx.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CallerPeerDispatchThunk : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, JsonObject>
        {
            public HostStateModule.HostState state;

            public HttpContext ctx;

            public string reqId;

            public global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt;

            public string op;

            internal CallerPeerDispatchThunk(HostStateModule.HostState state, HttpContext ctx, string reqId, global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt, string op)
            {
                this.state = state;
                this.ctx = ctx;
                this.reqId = reqId;
                this.payloadOpt = payloadOpt;
                this.op = op;
            }
            public override global::System.Text.Json.Nodes.JsonObject Invoke(global::Microsoft.FSharp.Core.Unit unitVar0)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, JsonObject> value = new HostProgram.DispatchThunk(state, reqId, payloadOpt, op);
                // GetMcpPeer(ctx) is read when Invoke runs, not when the object is built, so it
                // sees the context as it is at call time. The dispatch result comes back through
                // WithCallerPeer unchanged in type.
                return state.WithCallerPeer<JsonObject>(HostProgram.GetMcpPeer(ctx), value);
            }
        }

        /// <summary>
        /// Outer layer, with a plain parameterless Invoke instead of an FSharpFunc. The order of
        /// calls is WithHttpAuthToken, then WithCallerPeer, then DispatchOperationWithContext;
        /// swapping the layers would change which wrapper runs inside the other.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class AuthTokenDispatchThunk
        {
            public HostStateModule.HostState state;

            public HttpContext ctx;

            public string reqId;

            public global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt;

            /// <summary>
            /// The token option may be None, held as null; it is handed to WithHttpAuthToken as is,
            /// with no check made here.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpOption<string> outerAuthTokenOpt;

            public string op;

            public AuthTokenDispatchThunk(HostStateModule.HostState state, HttpContext ctx, string reqId, global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt, Microsoft.FSharp.Core.FSharpOption<string> outerAuthTokenOpt, string op)
            {
                this.state = state;
                this.ctx = ctx;
                this.reqId = reqId;
                this.payloadOpt = payloadOpt;
                this.outerAuthTokenOpt = outerAuthTokenOpt;
                this.op = op;
            }
            internal JsonObject Invoke()
            {
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, JsonObject> callerThunk = new HostProgram.CallerPeerDispatchThunk(state, ctx, reqId, payloadOpt, op);
                // The caller-peer layer is only built here and runs inside WithHttpAuthToken, so
                // building this object alone dispatches nothing.
                return state.WithHttpAuthToken<JsonObject>(outerAuthTokenOpt, callerThunk);
            }
        }

        [global::System.Serializable]
        internal sealed partial class ChannelRequestHandler3 : global::Microsoft.FSharp.Core.FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// Holds the same four shared inputs that DefaultChannelHandler2 and
            /// ExperimentalChannelHandler2 pass to CreateChannelHandler, plus the name of the
            /// channel it serves.
            /// </summary>
            public HostStateModule.HostState state;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalDiagCategories;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalSummaryHeavyKeys;

            public string Channel;

            /// <summary>
            /// The parameters come in the same order as CreateChannelHandler's arguments: state,
            /// diag categories, path predicate, summary keys, then channel.
            /// </summary>
            internal ChannelRequestHandler3(HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalDiagCategories, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath, global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalSummaryHeavyKeys, string channel)
            {
                this.state = state;
                this.canonicalDiagCategories = canonicalDiagCategories;
                this.hasJsonDotPath = hasJsonDotPath;
                this.canonicalSummaryHeavyKeys = canonicalSummaryHeavyKeys;
                this.Channel = channel;
            }
        }

        /// <summary>
        /// Holds the shared validation inputs together with a configured channel name. Each request
        /// gets a handler built afresh for that name.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class DefaultChannelHandler2
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalDiagCategories;

            public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath;

            public global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalSummaryHeavyKeys;

            public DefaultChannelHandler2(string defaultChannel, HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalDiagCategories, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath, global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalSummaryHeavyKeys)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.canonicalDiagCategories = canonicalDiagCategories;
                this.hasJsonDotPath = hasJsonDotPath;
                this.canonicalSummaryHeavyKeys = canonicalSummaryHeavyKeys;
            }
            internal Task Invoke(HttpContext delegateArg0)
            {
                // CreateChannelHandler is called on every request and its result is invoked on the
                // context at once, so no handler object is kept between requests.
                return HostProgram.CreateChannelHandler(state, canonicalDiagCategories, hasJsonDotPath, canonicalSummaryHeavyKeys, defaultChannel).Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Works the same way as DefaultChannelHandler2, but the channel name is fixed to
        /// "experimental" instead of coming from a stored field.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class ExperimentalChannelHandler2
        {
            public HostStateModule.HostState state;

            public global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalDiagCategories;

            public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath;

            public global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalSummaryHeavyKeys;

            public ExperimentalChannelHandler2(HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalDiagCategories, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, bool>> hasJsonDotPath, global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalSummaryHeavyKeys)
            {
                this.state = state;
                this.canonicalDiagCategories = canonicalDiagCategories;
                this.hasJsonDotPath = hasJsonDotPath;
                this.canonicalSummaryHeavyKeys = canonicalSummaryHeavyKeys;
            }
            internal Task Invoke(HttpContext delegateArg0)
            {
                // Passes the literal "experimental" where DefaultChannelHandler2 passes
                // defaultChannel. The returned Task is passed back to the caller without being
                // awaited here.
                return HostProgram.CreateChannelHandler(state, canonicalDiagCategories, hasJsonDotPath, canonicalSummaryHeavyKeys, "experimental").Invoke(delegateArg0);
            }
        }
    }
}
