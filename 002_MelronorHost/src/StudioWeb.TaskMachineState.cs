/*
 * Holds the state and small function objects behind the host's asynchronous HTTP and JSON work.
 * Four structs carry the locals of resumable tasks across awaits: two provider tasks that share a
 * registry, an HttpClient and a SemaphoreSlim, an engine request that yields a JsonObject, and an
 * intent resolution that may yield three JsonObjects. Stateless singleton functions filter config
 * keys, control characters and JSON rows, upcast objects and format query pairs. A loader reads a
 * capped-size file under a root folder into a JSON object with its text and SHA-256 hash. Step
 * objects drive a resumable loop over JSON nodes: one advances an enumerator, another runs the
 * loop body on its current item, and others complete at once.
 */
namespace Melronor.Host
{
    public static partial class StudioWeb
    {
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        internal partial struct ProviderSearchMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine, global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit>>
        {
            /// <summary>
            /// Holds the task's builder and its Unit result, which the F# resumable machinery reads
            /// and writes through the Data property.
            /// </summary>
            public global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit> Data;
            /// <summary>
            /// Marks which suspension point to resume from when an awaited operation completes, so
            /// execution continues after the right await.
            /// </summary>
            public int ResumptionPoint;
            /// <summary>
            /// The provider registry, HttpClient and SemaphoreSlim are inputs shared with the other
            /// provider task and held in ProviderContext; they are kept here as fields so they stay
            /// alive across every await.
            /// </summary>
            public StudioProvider.Registry providers;
            public global::System.Net.Http.HttpClient client;
            public global::System.Threading.SemaphoreSlim slots;
            public global::Microsoft.AspNetCore.Http.HttpContext ctx;
            /// <summary>
            /// Each awaiter field belongs to one await site, so a suspended await keeps its own
            /// awaiter until the machine resumes and reads the result.
            /// </summary>
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter0;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter1;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter2;
            /// <summary>
            /// Two cancellation sources are kept across awaits; deadline, by its use alongside the
            /// request fields, bounds how long the outgoing call may run.
            /// </summary>
            public global::System.Threading.CancellationTokenSource resource;
            public global::System.Threading.CancellationTokenSource deadline;
            /// <summary>
            /// The candidate endpoint, model and workspace strings carry values between the steps
            /// that read input and the steps that build the request.
            /// </summary>
            public string candidateEndpoint;
            public string candidateModel;
            public string candidateWorkspace;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter3;
            public StudioProvider.Provider provider;
            public global::System.Net.Http.HttpRequestMessage resource0;
            public global::System.Net.Http.HttpResponseMessage response;
            public global::System.Net.Http.HttpResponseMessage response0;
            public int status;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter4;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter5;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter6;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter7;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter8;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter9;
            public global::System.IO.Stream stream;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter10;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter11;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter12;
            public global::System.Runtime.CompilerServices.TaskAwaiter<string> awaiter13;
            public global::System.Runtime.CompilerServices.ValueTaskAwaiter awaiter14;
            /// <summary>
            /// Holds a caught exception while cleanup awaits run; in F# a null FSharpOption is
            /// None, meaning no exception is pending.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpOption<global::System.Exception> savedExn;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::System.IO.Stream> awaiter15;
            public global::System.Runtime.CompilerServices.TaskAwaiter<bool> awaiter16;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::System.Net.Http.HttpResponseMessage> awaiter17;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter18;
            /// <summary>
            /// The awaited lookup yields either Ok with an optional provider, where None means no
            /// match, or Error with an int and two strings.
            /// </summary>
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.FSharpOption<StudioProvider.Provider>, global::System.Tuple<int, string, string>>> awaiter19;
            public global::System.Runtime.CompilerServices.TaskAwaiter<string> awaiter20;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter21;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter22;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter23;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter24;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter25;
            public global::System.Runtime.CompilerServices.TaskAwaiter<bool> awaiter26;

            /// <summary>
            /// Exposes the resumption field to the F# resumable-state-machine interface, read only,
            /// so the driver knows where to continue.
            /// </summary>
            int global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit>>.ResumptionPoint
            {
                get { return ResumptionPoint; }
            }
            /// <summary>
            /// Lets the F# machinery read and replace the whole Data block, including its builder,
            /// when it starts or moves the machine.
            /// </summary>
            global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit> global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit>>.Data
            {
                get { return Data; }
                set { Data = value; }
            }
        }
        /// <summary>
        /// Captures the registry, client and semaphore in one object so one closure can hand the
        /// same three references to the provider tasks.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class ProviderContext
        {
            public StudioProvider.Registry providers;
            public global::System.Net.Http.HttpClient client;
            public global::System.Threading.SemaphoreSlim slots;

            /// <summary>
            /// Stores the references as given; no null checks are made, so a null passed here
            /// surfaces only where a field is later used.
            /// </summary>
            public ProviderContext(StudioProvider.Registry providers, global::System.Net.Http.HttpClient client, global::System.Threading.SemaphoreSlim slots)
            {
                this.providers = providers;
                this.client = client;
                this.slots = slots;
            }
        }
        /// <summary>
        /// Predicate over JSON object entries that keeps every key except the two named below, for
        /// example when filtering a config object.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class ConfigKeyFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ConfigKeyFilter()
            {
            }

            /// <summary>
            /// The comparison is ordinal and case-sensitive: "endpoint" is rejected but "Endpoint"
            /// passes, and "model" returns true.
            /// </summary>
            public override bool Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> pair)
            {
                // Any key other than "endpoint" falls through to this test, so
                // "anthropicWorkspaceId" is the second and last key rejected.
                if (!global::System.String.Equals(pair.Key, "endpoint"))
                    return !global::System.String.Equals(pair.Key, "anthropicWorkspaceId");
                return false;
            }

            /// <summary>
            /// The filter has no fields, so one shared instance serves every call.
            /// </summary>
            internal static readonly ConfigKeyFilter Instance = new ConfigKeyFilter();
        }

        /// <summary>
        /// Predicate that selects control characters, for example to detect or strip them in
        /// user-supplied text.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class ControlCharFilter : global::Microsoft.FSharp.Core.FSharpFunc<char, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ControlCharFilter()
            {
            }

            /// <summary>
            /// Returns true for characters such as '\n', '\t' and '\0' and false for printable
            /// letters, digits and spaces.
            /// </summary>
            public override bool Invoke(char c)
            {
                return global::System.Char.IsControl(c);
            }

            /// <summary>
            /// Stateless, so a single shared instance is reused.
            /// </summary>
            internal static readonly ControlCharFilter Instance = new ControlCharFilter();
        }

        /// <summary>
        /// Predicate that keeps only JSON rows that are objects.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class JsonObjectFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal JsonObjectFilter()
            {
            }

            public override bool Invoke(global::System.Text.Json.Nodes.JsonNode row)
            {
                // The cast to object makes this a plain runtime type test: a JsonArray or
                // JsonValue gives false, and a null row gives false as well.
                return (object)row is global::System.Text.Json.Nodes.JsonObject;
            }

            internal static readonly JsonObjectFilter Instance = new JsonObjectFilter();
        }
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        internal partial struct ProviderProbeMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine, global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit>>
        {
            /// <summary>
            /// Same layout as the search machine's state, minus the candidate model field; the Data
            /// block carries a Unit result.
            /// </summary>
            public global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit> Data;
            public int ResumptionPoint;
            /// <summary>
            /// The shared registry, client and semaphore held across awaits, matching the fields of
            /// RegistryContext.
            /// </summary>
            public StudioProvider.Registry providers;
            public global::System.Net.Http.HttpClient client;
            public global::System.Threading.SemaphoreSlim slots;
            public global::Microsoft.AspNetCore.Http.HttpContext ctx;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter0;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter1;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter2;
            /// <summary>
            /// The first source is the one in scope for the whole body; the second bounds the
            /// outgoing probe call.
            /// </summary>
            public global::System.Threading.CancellationTokenSource resource;
            public global::System.Threading.CancellationTokenSource deadline;
            /// <summary>
            /// Endpoint and workspace strings read from the input and carried to the step that
            /// builds the provider and request.
            /// </summary>
            public string candidateEndpoint;
            public string candidateWorkspace;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter3;
            /// <summary>
            /// The provider value built or looked up for this call, held so later awaits can still
            /// use it.
            /// </summary>
            public StudioProvider.Provider provider;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter4;
            /// <summary>
            /// Request and response objects are fields because they must outlive awaits until they
            /// are released.
            /// </summary>
            public global::System.Net.Http.HttpRequestMessage resource0;
            public global::System.Net.Http.HttpResponseMessage response;
            public global::System.Net.Http.HttpResponseMessage response0;
            public int status;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter5;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter6;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter7;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter8;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter9;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter10;
            public global::System.IO.Stream stream;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter11;
            public global::System.Runtime.CompilerServices.TaskAwaiter<string> awaiter12;
            public global::System.Runtime.CompilerServices.ValueTaskAwaiter awaiter13;
            /// <summary>
            /// Exception kept while cleanup awaits run; None (null) when nothing is pending.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpOption<global::System.Exception> savedExn;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::System.IO.Stream> awaiter14;
            public global::System.Runtime.CompilerServices.TaskAwaiter<bool> awaiter15;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::System.Net.Http.HttpResponseMessage> awaiter16;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter17;
            /// <summary>
            /// Awaits a lookup that yields either an optional provider or an error of an int and
            /// two strings.
            /// </summary>
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.FSharpOption<StudioProvider.Provider>, global::System.Tuple<int, string, string>>> awaiter18;
            public global::System.Runtime.CompilerServices.TaskAwaiter<string> awaiter19;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter20;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter21;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter22;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter23;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::Microsoft.FSharp.Core.Unit> awaiter24;
            public global::System.Runtime.CompilerServices.TaskAwaiter<bool> awaiter25;

            /// <summary>
            /// Gives the F# driver read access to the resumption point.
            /// </summary>
            int global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit>>.ResumptionPoint
            {
                get { return ResumptionPoint; }
            }
            /// <summary>
            /// Lets the F# driver get and set the Data block holding builder and result.
            /// </summary>
            global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit> global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.Unit>>.Data
            {
                get { return Data; }
                set { Data = value; }
            }
        }
        /// <summary>
        /// Holds the registry, client and semaphore for a second closure with the same three inputs
        /// as ProviderContext.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class RegistryContext
        {
            public StudioProvider.Registry providers;
            public global::System.Net.Http.HttpClient client;
            public global::System.Threading.SemaphoreSlim slots;

            /// <summary>
            /// Stores the three references unchanged, with no validation.
            /// </summary>
            public RegistryContext(StudioProvider.Registry providers, global::System.Net.Http.HttpClient client, global::System.Threading.SemaphoreSlim slots)
            {
                this.providers = providers;
                this.client = client;
                this.slots = slots;
            }
        }
        /// <summary>
        /// Converts a JsonObject into the JsonNode type that functions over general nodes expect.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class JsonObjectAsNode : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonNode>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal JsonObjectAsNode()
            {
            }

            /// <summary>
            /// A plain upcast, since JsonObject derives from JsonNode; nothing is copied and null
            /// stays null.
            /// </summary>
            public override global::System.Text.Json.Nodes.JsonNode Invoke(global::System.Text.Json.Nodes.JsonObject example)
            {
                return (global::System.Text.Json.Nodes.JsonNode)example;
            }

            internal static readonly JsonObjectAsNode Instance = new JsonObjectAsNode();
        }

        /// <summary>
        /// Loads a file under the root folder and wraps it as a JSON object with id, text and hash,
        /// or returns None.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class DocumentLoader : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>>
        {
            /// <summary>
            /// Folder that document ids are combined with to form the file path.
            /// </summary>
            public string repoRoot;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DocumentLoader(string repoRoot)
            {
                this.repoRoot = repoRoot;
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> Invoke(string id)
            {
                // The id is joined to the root as given, so an id such as "docs/a.md" resolves to
                // a file below the root.
                string path = global::System.IO.Path.Combine(repoRoot, id);
                // A missing file gives None (null in F#) instead of throwing, so callers can skip
                // absent documents.
                if (global::System.IO.File.Exists(path))
                {
                }
                else
                {
                    return null;
                }
                // The whole file is read into memory before the size check, so the check sees the
                // exact byte count.
                byte[] bytes = global::System.IO.File.ReadAllBytes(path);
                // Files larger than 131072 bytes (128 KiB) give None; a file of exactly 131072
                // bytes is still accepted.
                if (bytes.Length > 131072)
                {
                    return null;
                }
                // JsonValue.Create takes optional node options; passing default leaves them unset
                // for each value.
                global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions> options = default;
                // The document id is stored exactly as passed in, not as the combined path.
                global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> tuple = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("document_id", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(id, options));
                string key = "source";
                // Decodes the bytes as UTF-8; with Encoding.UTF8, invalid byte sequences become
                // U+FFFD rather than causing an error.
                string text = global::System.Text.Encoding.UTF8.GetString(bytes);
                string value = text;
                options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
                global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> tuple2 = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(key, (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(value, options));
                string key2 = "sourceSha256";
                // The hash is taken over the raw bytes, not the decoded text, so it matches the
                // file on disk even if decoding replaced bytes; uppercase hex is lowered, giving
                // "sha256:" plus 64 hex digits.
                text = "sha256:" + global::System.Convert.ToHexString(global::System.Security.Cryptography.SHA256.HashData(bytes)).ToLowerInvariant();
                string value2 = text;
                options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
                // Passes three key/value pairs to obj, in this order: document_id, source,
                // sourceSha256.
                return global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>.Some(StudioWeb.obj(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(tuple, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(tuple2, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(key2, (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(value2, options)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Empty)))));
            }
        }
        /// <summary>
        /// Turns one JSON object entry into a URL query pair with both sides percent-encoded.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class QueryPairFormatter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, string>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal QueryPairFormatter()
            {
            }

            public override string Invoke(global::System.Collections.Generic.KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> pair)
            {
                // For key "q" and value "a b&c" this gives "q=a%20b%26c"; a value that is not a
                // JSON string makes GetValue<string> throw, and a null value throws as well.
                return global::System.Uri.EscapeDataString(pair.Key) + "=" + global::System.Uri.EscapeDataString(pair.Value.GetValue<string>());
            }

            /// <summary>
            /// Stateless, so one shared formatter is reused.
            /// </summary>
            internal static readonly QueryPairFormatter Instance = new QueryPairFormatter();
        }
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        internal partial struct EngineRequestMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine, global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>>
        {
            /// <summary>
            /// The Data block's result is the JsonObject the engine request returns.
            /// </summary>
            public global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject> Data;
            public int ResumptionPoint;
            /// <summary>
            /// Optional engine address; the request cannot go anywhere without a Some value.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpOption<global::System.Uri> engineEndpoint;
            public global::System.Net.Http.HttpClient client;
            /// <summary>
            /// The route, payload and cancellation token are the caller's inputs, kept so they
            /// survive every await.
            /// </summary>
            public string route;
            public global::System.Text.Json.Nodes.JsonObject payload;
            public global::System.Threading.CancellationToken token;
            /// <summary>
            /// The request message is held as a resource across awaits until it is released.
            /// </summary>
            public global::System.Net.Http.HttpRequestMessage resource;
            /// <summary>
            /// Two response fields and a stream carry the HTTP result between the send, read and
            /// parse steps.
            /// </summary>
            public global::System.Net.Http.HttpResponseMessage response;
            public global::System.Net.Http.HttpResponseMessage response0;
            public global::System.IO.Stream stream;
            /// <summary>
            /// One awaiter per await kind in the body: a string read, a ValueTask with no result, a
            /// stream read and a send that yields the response.
            /// </summary>
            public global::System.Runtime.CompilerServices.TaskAwaiter<string> awaiter;
            public global::System.Runtime.CompilerServices.ValueTaskAwaiter awaiter0;
            /// <summary>
            /// Exception kept while cleanup awaits run; None (null) when nothing is pending.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpOption<global::System.Exception> savedExn;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::System.IO.Stream> awaiter1;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::System.Net.Http.HttpResponseMessage> awaiter2;

            int global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>>.ResumptionPoint
            {
                get { return ResumptionPoint; }
            }
            global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject> global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>>.Data
            {
                get { return Data; }
                set { Data = value; }
            }
        }
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        internal partial struct IntentResolveMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine, global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject>>>>
        {
            /// <summary>
            /// The result is optional: None, or three JsonObjects together.
            /// </summary>
            public global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject>>> Data;
            public int ResumptionPoint;
            /// <summary>
            /// Engine address, client, the input node and the token are the caller's inputs,
            /// carried across awaits.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpOption<global::System.Uri> engineEndpoint;
            public global::System.Net.Http.HttpClient client;
            public global::System.Text.Json.Nodes.JsonNode input;
            public global::System.Threading.CancellationToken token;
            /// <summary>
            /// Intermediate objects from earlier awaited calls, kept so later steps can combine
            /// them into the result.
            /// </summary>
            public global::System.Text.Json.Nodes.JsonObject intent;
            public global::System.Text.Json.Nodes.JsonObject baseline;
            /// <summary>
            /// Two awaiters, one for each awaited call that yields a JsonObject.
            /// </summary>
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::System.Text.Json.Nodes.JsonObject> awaiter;
            public global::System.Runtime.CompilerServices.TaskAwaiter<global::System.Text.Json.Nodes.JsonObject> awaiter0;

            int global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject>>>>.ResumptionPoint
            {
                get { return ResumptionPoint; }
            }
            global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject>>> global::Microsoft.FSharp.Core.CompilerServices.IResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject, global::System.Text.Json.Nodes.JsonObject>>>>.Data
            {
                get { return Data; }
                set { Data = value; }
            }
        }
        /// <summary>
        /// Step that completes the task with a fixed JsonObject.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class ResultStep
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Text.Json.Nodes.JsonObject value;

            public ResultStep(global::System.Text.Json.Nodes.JsonObject value)
            {
                this.value = value;
            }

            /// <summary>
            /// Writes the captured value as the machine's result and returns true, which in F#
            /// resumable code means the step completed without suspending.
            /// </summary>
            internal bool Invoke(ref global::Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>> sm)
            {
                // Setting Result here is what the awaiting caller finally receives.
                sm.Data.Result = value;
                return true;
            }
        }
        /// <summary>
        /// Step that does nothing and reports completion, used where a branch has no work.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal static class FinishStep
        {
            /// <summary>
            /// Returning true means no suspension: the machine moves straight on.
            /// </summary>
            internal static bool Invoke(ref global::Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>> sm)
            {
                return true;
            }
        }
        /// <summary>
        /// Another no-op step that reports completion right away.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal static class ProceedStep
        {
            /// <summary>
            /// True tells the driver to continue without awaiting.
            /// </summary>
            internal static bool Invoke(ref global::Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>> sm)
            {
                return true;
            }
        }
        /// <summary>
        /// No-op step returning true, so control passes on directly.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal static class ResumeStep
        {
            /// <summary>
            /// Completes at once with no side effect.
            /// </summary>
            internal static bool Invoke(ref global::Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>> sm)
            {
                return true;
            }
        }
        /// <summary>
        /// No-op step that reports completion.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal static class AdvanceStep
        {
            /// <summary>
            /// Always returns true, with no state touched.
            /// </summary>
            internal static bool Invoke(ref global::Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>> sm)
            {
                return true;
            }
        }
        /// <summary>
        /// No-op step that reports completion.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal static class HaltStep
        {
            /// <summary>
            /// Returning true lets the enclosing code continue without suspending.
            /// </summary>
            internal static bool Invoke(ref global::Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>> sm)
            {
                return true;
            }
        }
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed partial class UnresolvedStepFunc : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.CompilerServices.ResumableCode<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>, global::Microsoft.FSharp.Core.Unit>>
        {
            /// <summary>
            /// Array captured for the per-item step function, which maps each JSON node to
            /// resumable code.
            /// </summary>
            public global::System.Text.Json.Nodes.JsonArray unresolved;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal UnresolvedStepFunc(global::System.Text.Json.Nodes.JsonArray unresolved)
            {
                this.unresolved = unresolved;
            }
        }
        /// <summary>
        /// Runs the loop body for the enumerator's current item as one step of a resumable loop.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class ForEachStep
        {
            /// <summary>
            /// Maps a node to the resumable code to run for it.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.CompilerServices.ResumableCode<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>, global::Microsoft.FSharp.Core.Unit>> body;
            /// <summary>
            /// Enumerator whose Current supplies the item; if EnumeratorMoveNext holds the same
            /// enumerator, the two share its position.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Collections.Generic.IEnumerator<global::System.Text.Json.Nodes.JsonNode> Items;

            public ForEachStep(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.CompilerServices.ResumableCode<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>, global::Microsoft.FSharp.Core.Unit>> body, global::System.Collections.Generic.IEnumerator<global::System.Text.Json.Nodes.JsonNode> items)
            {
                this.body = body;
                this.Items = items;
            }
            /// <summary>
            /// Builds the body for the current item and runs it on the same machine by reference,
            /// so any result or suspension lands in that machine.
            /// </summary>
            internal bool Invoke(ref global::Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>> sm)
            {
                // Current is read here, so MoveNext must have returned true first; the returned
                // flag is the body's, where false means it suspended.
                return (this.body.Invoke(this.Items.Current)).Invoke(ref sm);
            }
        }
        /// <summary>
        /// Loop condition that advances the enumerator one item per call.
        /// </summary>
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed class EnumeratorMoveNext : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, bool>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Collections.Generic.IEnumerator<global::System.Text.Json.Nodes.JsonNode> Items;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EnumeratorMoveNext(global::System.Collections.Generic.IEnumerator<global::System.Text.Json.Nodes.JsonNode> items)
            {
                this.Items = items;
            }

            /// <summary>
            /// The unit argument is ignored; only the enumerator's state matters.
            /// </summary>
            public override bool Invoke(global::Microsoft.FSharp.Core.Unit unitVar0)
            {
                // Returns false once the items run out, which ends the loop; each true result
                // makes a new Current ready for ForEachStep.
                return this.Items.MoveNext();
            }
        }
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [global::System.Serializable]
        internal sealed partial class ForEachState
        {
            /// <summary>
            /// Enumerator kept as loop state so iteration can resume at the same item after a
            /// suspension.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Collections.Generic.IEnumerator<global::System.Text.Json.Nodes.JsonNode> Items;
            /// <summary>
            /// Resumable code run for each item, stored next to the enumerator it consumes.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.CompilerServices.ResumableCode<global::Microsoft.FSharp.Control.TaskStateMachineData<global::System.Text.Json.Nodes.JsonObject>, global::Microsoft.FSharp.Core.Unit> body;
        }
    }
}
