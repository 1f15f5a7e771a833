/*
 * Helpers for an HTTP host that reads and checks JSON request fields, compiles plant and SILS
 * programs from request inputs, binds a plant model scene after pinning module bytes by SHA-256,
 * authorizes bundle sealing, and turns exceptions into (status, code, message) triples. Most
 * failures here are thrown as InvalidOperationException whose message starts with a code prefix
 * such as SILS_REQUEST_INVALID or SILS_ESCENE. MapExceptionToResponse later splits that prefix off
 * to choose the code and HTTP status, so the prefixes thrown here and the StartsWith checks there
 * must stay in step. The only outside state read is environment variables, which are looked up
 * again on every call. F# options follow the F# convention that null means None.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSils
    {
        /// <summary>
        /// Builds a JSON object from key/node pairs in list order; an empty list gives {}. The
        /// indexer overwrites, so for a duplicate key the last pair wins. A node that already
        /// belongs to another parent cannot be attached, which is why callers pass fresh or cloned
        /// nodes.
        /// </summary>
        internal static JsonObject @record(FSharpList<Tuple<string, JsonNode>> fields)
        {
            var result = new JsonObject();
            foreach (var field in fields)
            {
                result[field.Item1] = field.Item2;
            }
            return result;
        }

        /// <summary>
        /// Accepts only a JSON string value that is not blank; the string is returned untrimmed. A
        /// missing key yields null, and a number or boolean fails TryGetValue&lt;string&gt;, so
        /// both throw with the key named in the message.
        /// </summary>
        internal static string text(JsonObject o, string key)
        {
            if (o[key] is JsonValue value && value.TryGetValue<string>(out var s) && !string.IsNullOrWhiteSpace(s))
            {
                return s;
            }
            throw new InvalidOperationException("SILS_REQUEST_INVALID: " + key + " string required");
        }

        /// <summary>
        /// Uses ordinal equality and stops at the first match; an empty list returns false.
        /// </summary>
        internal static bool ListContains<T>(string value, T context, FSharpList<string> items)
        {
            foreach (var item in items)
            {
                if (string.Equals(value, item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Throws one combined error when the object is null, when the MissingKeyFilter over the
        /// required keys matches any of them, or when the UnknownKeyFilter built from required and
        /// optional keys matches any property of the object. The message does not say which key
        /// failed.
        /// </summary>
        internal static void fields(JsonObject o, FSharpList<string> @required, FSharpList<string> optional)
        {
            if (o == null
                || ListModule.Exists<string>(new MissingKeyFilter(o), @required)
                || SeqModule.Exists<KeyValuePair<string, JsonNode>>(new UnknownKeyFilter(@required, optional), o))
            {
                throw new InvalidOperationException("SILS_REQUEST_INVALID: missing or unknown request fields");
            }
        }

        /// <summary>
        /// A configured value is made absolute with Path.GetFullPath, so a relative setting
        /// resolves against the process working directory. Otherwise the root is a "lib3D" folder
        /// beside the repo. For example, repoRoot "/w/repo" gives "/w/lib3D".
        /// </summary>
        internal static string GetLib3DRoot(string repoRoot, Unit unitVar0)
        {
            string configured = Environment.GetEnvironmentVariable("MELRONOR_LIB3D_ROOT");
            if (string.IsNullOrWhiteSpace(configured))
            {
                return Path.Combine(Directory.GetParent(repoRoot).FullName, "lib3D");
            }
            return Path.GetFullPath(configured);
        }

        /// <summary>
        /// Reading Value forces the lazy bundle here. MapModule.ToList returns entries sorted by
        /// key, so the joined text and its hash do not depend on insertion order. Each entry
        /// becomes one line through BundleEntryNamer, and the lines are joined with "\n" before
        /// hashing.
        /// </summary>
        internal static string ComputeSdkBundleHash(Lazy<FSharpMap<string, byte[]>> sdkBundle, Unit unitVar0)
        {
            var entries = ListModule.Map<Tuple<string, byte[]>, string>(BundleEntryNamer.Instance, MapModule.ToList<string, byte[]>(sdkBundle.Value));
            return SilsIrCompiler.hash(string.Join("\n", entries));
        }

        /// <summary>
        /// Only the first compiled plant is bound. Three checks run in this order before any
        /// binding is built: the package model hash must equal the plant's, the module path must
        /// follow from the asset type id, and the delivered file's bytes must match the declared
        /// delivery pin.
        /// </summary>
        internal static SilsProgram BindPlantModelScene(string repoRoot, Lazy<FSharpMap<string, byte[]>> sdkBundle, SilsProgram p, JsonNode package, Unit unitVar)
        {
            var validated = SilsIrCompiler.validatePlantModelPackage(package);
            var plant = p.Plants.Head;
            if (!string.Equals(validated.ModelSha256, plant.ModelSha256))
            {
                throw new InvalidOperationException("SILS_ESCENE: package model does not match the compiled profile");
            }
            string assetTypeId = validated.AssetTypeId;
            // For example, asset type id "pump" must come with the module path
            // "kit/models/pump.mjs" exactly.
            string modulePath = string.Concat("kit/models/", assetTypeId, ".mjs");
            if (!string.Equals(validated.ModulePath, modulePath))
            {
                throw new InvalidOperationException("SILS_ESCENE: module identity mismatch");
            }
            string moduleFile = Path.Combine(GetLib3DRoot(repoRoot, null), modulePath);
            string deliverySha = validated.DeliverySha256;
            bool pinned = false;
            // A missing file leaves pinned false and gives the same error as a hash mismatch.
            if (File.Exists(moduleFile))
            {
                byte[] bytes = File.ReadAllBytes(moduleFile);
                // The computed form is "sha256:" plus lowercase hex, compared ordinally, so a pin
                // written in uppercase hex never matches.
                pinned = string.Equals("sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant(), deliverySha);
            }
            if (!pinned)
            {
                throw new InvalidOperationException("SILS_ESCENE: exact delivered module bytes do not match the declared pin");
            }
            // The binding records the SDK bundle hash at bind time, so a later change in the
            // bundle gives a different binding.
            var binding = new SilsSceneBinding(plant.InstanceId, assetTypeId, modulePath, validated.SourceSha256, validated.PackageSha256, deliverySha, validated.PackageContentSha256, ComputeSdkBundleHash(sdkBundle, null), validated.Projection);
            return SilsIrCompiler.bindScene(p, FSharpList<SilsSceneBinding>.Cons(binding, FSharpList<SilsSceneBinding>.Empty));
        }

        /// <summary>
        /// A blank string is never a code. Otherwise every character must pass AsciiCharPredicate
        /// before callers accept the string as an error code.
        /// </summary>
        internal static bool IsSafeErrorCode(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }
            return SeqModule.ForAll<char>(AsciiCharPredicate.Instance, s);
        }

        /// <summary>
        /// The limit is on UTF-8 bytes, not characters: 1048576 bytes passes and 1048577 fails. The
        /// message contains "1 MiB", which MapExceptionToResponse reads as too large and maps to
        /// 413.
        /// </summary>
        internal static void ValidateSourceSize(string source)
        {
            int byteCount = Encoding.UTF8.GetByteCount(source);
            if (byteCount > 1048576)
            {
                throw new Ds2SyntaxException("DS2-E001", $"DS2 source size {byteCount} UTF-8 bytes exceeds the 1 MiB ({1048576} byte) specification limit (SPEC-00 §8.1).");
            }
        }

        /// <summary>
        /// An AggregateException is unwrapped only when it holds exactly one inner exception. With
        /// two or more, the aggregate itself goes down the generic path below.
        /// </summary>
        internal static Tuple<int, string, string> MapExceptionToResponse(Exception error)
        {
            Exception ex = error is AggregateException aggregate && aggregate.InnerExceptions.Count == 1
                ? aggregate.InnerExceptions[0]
                : error;

            if (ex is Ds2SyntaxException syntax)
            {
                string syntaxMessage = syntax.message;
                string syntaxCode = IsSafeErrorCode(syntax.code) ? syntax.code : "DS2-E001";
                // The status comes from the message text, not from the code. Any syntax message
                // containing "exceeds" or "1 MiB" gives 413, and all other syntax errors give 422.
                bool tooLarge = syntaxMessage.Contains("1 MiB", StringComparison.OrdinalIgnoreCase)
                    || syntaxMessage.Contains("1048576", StringComparison.Ordinal)
                    || syntaxMessage.Contains("exceeds", StringComparison.OrdinalIgnoreCase);
                return new Tuple<int, string, string>(tooLarge ? 413 : 422, syntaxCode, $"{syntaxCode}: {syntaxMessage}");
            }

            if (ex is Ds2StaticValidationException validation)
            {
                // Only the first diagnostic is reported. An unsafe code falls back to DS2-E000,
                // and an empty diagnostics list still gives 422 with a fixed message.
                var diagnostics = validation.diagnostics;
                if (!diagnostics.IsEmpty)
                {
                    var first = diagnostics.Head;
                    string diagnosticCode = IsSafeErrorCode(first.Code) ? first.Code : "DS2-E000";
                    return new Tuple<int, string, string>(422, diagnosticCode, $"{diagnosticCode}: {first.Message}");
                }
                return new Tuple<int, string, string>(422, "DS2-E000", "DSL static validation failed.");
            }

            string message = ex.Message ?? "";
            // The code is the trimmed text before the first colon. For example,
            // "SILS_SESSION_UNKNOWN: s1" gives code SILS_SESSION_UNKNOWN and status 404. A message
            // with no colon offers the whole message as the code, and it falls back to
            // SILS_INTERNAL_ERROR when the check fails.
            string prefix = message.Split(':', StringSplitOptions.None)[0].Trim();
            string code = IsSafeErrorCode(prefix) ? prefix : "SILS_INTERNAL_ERROR";
            int status;
            // The first branch that matches wins. Most branches test the message prefix, but the
            // two HOST-E413 cases test the extracted code; anything unmatched gets 422.
            if (message.StartsWith("SILS_MEDIA_TYPE"))
            {
                status = 415;
            }
            else if (string.Equals(code, "HOST-E413_PAYLOAD_TOO_LARGE") || message.StartsWith("SILS_BODY_LIMIT") || string.Equals(code, "HOST-E413_SOURCE_TOO_LARGE"))
            {
                status = 413;
            }
            else if (message.StartsWith("SILS_SESSION_UNKNOWN"))
            {
                status = 404;
            }
            else if (message.StartsWith("SILS_RUN_FAILED") || message.StartsWith("SILS_ARTIFACT_SHA256_MISMATCH"))
            {
                status = 409;
            }
            else
            {
                status = 422;
            }
            return new Tuple<int, string, string>(status, code, message);
        }

        /// <summary>
        /// Adapts an F# request action that returns Task&lt;Unit&gt; to the HttpContext -&gt; Task
        /// shape through ActionHandler.
        /// </summary>
        internal static FSharpFunc<HttpContext, Task> WrapAsHandler<TTask>(FSharpFunc<HttpContext, TTask> action) where TTask : Task<Unit>
        {
            return new ActionHandler<TTask>(action);
        }

        internal static PlantProgram CompilePlantFromInput(JsonObject input)
        {
            JsonObject profile;
            JsonObject instance;
            // Text mode starts as soon as either text key is present. Both texts are then required
            // through text(), and mixing them with object keys is rejected. AsObject throws when
            // the parsed JSON is not an object.
            if (input.ContainsKey("profileText") || input.ContainsKey("instanceText"))
            {
                if (input.ContainsKey("profile") || input.ContainsKey("instance"))
                {
                    throw new InvalidOperationException("SILS_REQUEST_INVALID: choose raw JSON text or object inputs, not both");
                }
                profile = JsonNode.Parse(text(input, "profileText")).AsObject();
                instance = JsonNode.Parse(text(input, "instanceText")).AsObject();
            }
            else
            {
                // Object mode needs both keys. When neither mode's keys are present, the error is
                // SILS_INPUTS_REQUIRED rather than SILS_REQUEST_INVALID.
                if (!(input.ContainsKey("profile") && input.ContainsKey("instance")))
                {
                    throw new InvalidOperationException("SILS_INPUTS_REQUIRED: complete profile/instance JSON inputs required");
                }
                profile = input["profile"].AsObject();
                instance = input["instance"].AsObject();
            }
            return PlantIrCompiler.compile(profile, instance);
        }

        internal static SilsProgram CompileSilsProgram(FSharpOption<SilsLifecyclePolicy> callLifecycle, FSharpOption<FSharpChoice<SilsProductionPolicy, SilsAssemblyPolicy>> production, string source, FSharpList<PlantProgram> plants, string entry, SilsExecutionOptions opts, FSharpList<SilsProductBinding> bindings)
        {
            // Without a call lifecycle, only the plain product-binding compile is allowed, and any
            // production policy is rejected. The code is SILS_EASSEMBLY for the assembly choice
            // and SILS_EPRODUCTION otherwise.
            if (callLifecycle == null)
            {
                if (production == null)
                {
                    return SilsIrCompiler.compileWithProductBindings(source, plants, entry, opts, bindings);
                }
                if (production.Value is FSharpChoice<SilsProductionPolicy, SilsAssemblyPolicy>.Choice2Of2)
                {
                    throw new InvalidOperationException("SILS_EASSEMBLY: Assembly production requires Call lifecycle and excludes initial product bindings");
                }
                throw new InvalidOperationException("SILS_EPRODUCTION: Production requires Call lifecycle and excludes initial product bindings");
            }

            SilsLifecyclePolicy lifecycle = callLifecycle.Value;
            if (production == null)
            {
                return SilsIrCompiler.compileWithLifecycle(source, plants, entry, opts, bindings, lifecycle);
            }
            // With a lifecycle, both assembly and plain production require an empty bindings list.
            // Only the lifecycle-only compile forwards the bindings.
            if (production.Value is FSharpChoice<SilsProductionPolicy, SilsAssemblyPolicy>.Choice2Of2 assembly)
            {
                if (!bindings.IsEmpty)
                {
                    throw new InvalidOperationException("SILS_EASSEMBLY: Assembly production requires Call lifecycle and excludes initial product bindings");
                }
                return SilsIrCompiler.compileWithAssemblyProduction(source, plants, entry, opts, lifecycle, assembly.Item);
            }
            // The choice has just two cases, so after ruling out Choice2Of2 this cast cannot fail.
            var productionChoice = (FSharpChoice<SilsProductionPolicy, SilsAssemblyPolicy>.Choice1Of2)production.Value;
            if (!bindings.IsEmpty)
            {
                throw new InvalidOperationException("SILS_EPRODUCTION: Production requires Call lifecycle and excludes initial product bindings");
            }
            return SilsIrCompiler.compileWithProduction(source, plants, entry, opts, lifecycle, productionChoice.Item);
        }

        internal static FSharpOption<string> ReadBearerToken(HttpContext ctx)
        {
            var headers = ctx.Request.Headers;
            if (headers.ContainsKey("Authorization"))
            {
                string value = headers["Authorization"].ToString().Trim();
                // A "Bearer " prefix is matched case-insensitively and stripped; any other
                // Authorization value is used whole as the token. Authorization takes precedence
                // over X-Melronor-Token, even when it yields no token.
                if (value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    // The 7 characters removed are "Bearer ", and the rest is trimmed again, so
                    // "Bearer   abc" gives "abc" and "Bearer  " gives None.
                    string token = value.Substring(7).Trim();
                    return string.IsNullOrEmpty(token) ? null : FSharpOption<string>.Some(token);
                }
                return string.IsNullOrEmpty(value) ? null : FSharpOption<string>.Some(value);
            }
            if (headers.ContainsKey("X-Melronor-Token"))
            {
                string value = headers["X-Melronor-Token"].ToString().Trim();
                return string.IsNullOrEmpty(value) ? null : FSharpOption<string>.Some(value);
            }
            return null;
        }

        /// <summary>
        /// Returns None to allow and Some(403 triple) to reject. When a token is configured, only
        /// the token decides, and the loopback route below is never consulted.
        /// </summary>
        internal static FSharpOption<Tuple<int, string, string>> AuthorizeBundleSealing(HttpContext ctx)
        {
            string configuredToken = Environment.GetEnvironmentVariable("MELRONOR_AUTH_TOKEN");
            if (!string.IsNullOrWhiteSpace(configuredToken))
            {
                byte[] expected = Encoding.UTF8.GetBytes(configuredToken.Trim());
                var actual = ReadBearerToken(ctx);
                if (actual == null)
                {
                    return FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(403, "HOST-E403_UNAUTHORIZED_PRINCIPAL", "Authentication token required to seal persistent SILS bundles when MELRONOR_AUTH_TOKEN is configured."));
                }
                byte[] actualBytes = Encoding.UTF8.GetBytes(actual.Value);
                // Both the configured and the supplied token are compared as UTF-8 bytes. The
                // configured token is trimmed, and the supplied one is trimmed by ReadBearerToken.
                // The length check comes first, and FixedTimeEquals then compares equal-length
                // bytes without an early exit.
                if (actualBytes.Length == expected.Length && CryptographicOperations.FixedTimeEquals(expected, actualBytes))
                {
                    return null;
                }
                return FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(403, "HOST-E403_UNAUTHORIZED_PRINCIPAL", "Invalid authentication token for sealing persistent SILS bundles."));
            }

            var headers = ctx.Request.Headers;
            // The mere presence of any forwarding header, even an empty one, blocks the loopback
            // route.
            bool forwarded = headers.ContainsKey("X-Forwarded-For") || headers.ContainsKey("X-Real-IP") || headers.ContainsKey("Forwarded");
            if (HostPrivacy.isLoopbackRemoteIp(ctx) && !forwarded)
            {
                // A direct loopback request without a token is still allowed only in local-agent
                // mode or when the remote privacy mode parses to Compat.
                bool allowed = HostPrivacy.isLocalAgentMode()
                    || HostPrivacy.parseRemotePrivacyMode(Environment.GetEnvironmentVariable("MELRONOR_REMOTE_PRIVACY_MODE")).Equals(HostPrivacy.RemotePrivacyMode.Compat);
                if (allowed)
                {
                    return null;
                }
            }
            return FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(403, "HOST-E403_UNAUTHORIZED_PRINCIPAL", "Sealing persistent SILS bundles requires configured MELRONOR_AUTH_TOKEN owner credentials or direct loopback compat/local-agent access."));
        }

        /// <summary>
        /// Runs the same steps as CompilePlantFromInput, with the same error codes for mixed,
        /// incomplete or non-object inputs.
        /// </summary>
        internal static PlantProgram CompilePlantFromRequest(JsonObject input)
        {
            JsonObject profile;
            JsonObject instance;
            if (input.ContainsKey("profileText") || input.ContainsKey("instanceText"))
            {
                if (input.ContainsKey("profile") || input.ContainsKey("instance"))
                {
                    throw new InvalidOperationException("SILS_REQUEST_INVALID: choose raw JSON text or object inputs, not both");
                }
                profile = JsonNode.Parse(text(input, "profileText")).AsObject();
                instance = JsonNode.Parse(text(input, "instanceText")).AsObject();
            }
            else
            {
                if (!(input.ContainsKey("profile") && input.ContainsKey("instance")))
                {
                    throw new InvalidOperationException("SILS_INPUTS_REQUIRED: complete profile/instance JSON inputs required");
                }
                profile = input["profile"].AsObject();
                instance = input["instance"].AsObject();
            }
            return PlantIrCompiler.compile(profile, instance);
        }

        internal static Tuple<int, JsonObject> BuildArtifactMismatchResponse(FSharpOption<JsonNode> bundleRefOpt, string expectedSha, string loadedSha)
        {
            // The node is cloned because a JsonNode can have only one parent, and it is added to
            // the new record below. None becomes a JSON null bundleRef.
            JsonNode bundleRef = bundleRefOpt == null ? null : bundleRefOpt.Value.DeepClone();
            var entries = ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("status", JsonSerializer.SerializeToNode<string>("REJECTED", (JsonSerializerOptions)null)),
                new Tuple<string, JsonNode>("code", JsonSerializer.SerializeToNode<string>("SILS_ARTIFACT_SHA256_MISMATCH", (JsonSerializerOptions)null)),
                new Tuple<string, JsonNode>("expectedArtifactSha256", JsonSerializer.SerializeToNode<string>(expectedSha, (JsonSerializerOptions)null)),
                new Tuple<string, JsonNode>("loadedArtifactSha256", JsonSerializer.SerializeToNode<string>(loadedSha, (JsonSerializerOptions)null)),
                new Tuple<string, JsonNode>("bundleRef", bundleRef),
                new Tuple<string, JsonNode>("message", JsonSerializer.SerializeToNode<string>($"SILS_ARTIFACT_SHA256_MISMATCH: expected {expectedSha} but loaded artifact SHA-256 is {loadedSha}.", (JsonSerializerOptions)null)),
            });
            // The 409 status matches the status MapExceptionToResponse gives to messages starting
            // with SILS_ARTIFACT_SHA256_MISMATCH.
            return new Tuple<int, JsonObject>(409, @record(entries));
        }
    }
}
