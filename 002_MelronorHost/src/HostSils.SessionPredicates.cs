/*
 * Provides small F# function objects nested in HostSils for use wherever an F# function value is
 * expected. One turns a name and byte array into a name tagged with its lowercase SHA-256 hex. One
 * tests characters against a fixed ASCII set. One flags sessions at least 30 minutes old. Three
 * test a JsonObject captured at construction for keys. The stateless ones are shared through a
 * static Instance, while the JSON tests need a new object per body.
 */
#nullable disable
namespace Melronor.Host
{
    public static partial class HostSils
    {
        internal sealed class BundleEntryNamer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, byte[]>, string>
        {
            internal BundleEntryNamer()
            {
            }

            public override string Invoke(global::System.Tuple<string, byte[]> entry)
            {
                string name = entry.Item1;
                byte[] bytes = entry.Item2;
                // ToHexString yields uppercase, so it is lowered; ("a.bin", bytes) gives
                // "a.bin:sha256:" followed by 64 lowercase hex characters.
                return string.Concat(name, ":", "sha256:", global::System.Convert.ToHexString(global::System.Security.Cryptography.SHA256.HashData(bytes)).ToLowerInvariant());
            }

            internal static readonly BundleEntryNamer Instance = new BundleEntryNamer();
        }

        internal sealed class AsciiCharPredicate : global::Microsoft.FSharp.Core.FSharpFunc<char, bool>
        {
            internal AsciiCharPredicate()
            {
            }

            public override bool Invoke(char c)
            {
                // Only ASCII ranges count, so lowercase letters and non-ASCII letters such as 'é'
                // return false.
                bool isUpperOrDigit = (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
                return isUpperOrDigit || c == '_' || c == '-';
            }

            internal static readonly AsciiCharPredicate Instance = new AsciiCharPredicate();
        }

        internal sealed class JsonBodyPropertyTest : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            /// <summary>
            /// Holds a reference to the caller's object, so keys added to it later are visible to
            /// Invoke.
            /// </summary>
            public global::System.Text.Json.Nodes.JsonObject body;

            internal JsonBodyPropertyTest(global::System.Text.Json.Nodes.JsonObject body)
            {
                this.body = body;
            }

            public override bool Invoke(string propertyName)
            {
                return body.ContainsKey(propertyName);
            }
        }

        internal sealed class SessionExpiredPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Host.StudioDemoSession>, bool>
        {
            internal SessionExpiredPredicate()
            {
            }

            public override bool Invoke(global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Host.StudioDemoSession> kv)
            {
                // Age is measured against UtcNow, so createdAt is compared as a UTC time; an age
                // of exactly 30 minutes already counts as expired because the test is >=.
                return global::System.DateTime.UtcNow - kv.Value.createdAt >= global::System.TimeSpan.FromMinutes(30.0);
            }

            internal static readonly SessionExpiredPredicate Instance = new SessionExpiredPredicate();
        }

        internal sealed class JsonBodyKeyTest : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            /// <summary>
            /// Holds a reference to the caller's object rather than a snapshot of its keys.
            /// </summary>
            public global::System.Text.Json.Nodes.JsonObject body;

            internal JsonBodyKeyTest(global::System.Text.Json.Nodes.JsonObject body)
            {
                this.body = body;
            }

            public override bool Invoke(string propertyName)
            {
                return body.ContainsKey(propertyName);
            }
        }

        internal sealed class JsonPropertyNotNullTest : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::System.Text.Json.Nodes.JsonObject body;

            internal JsonPropertyNotNullTest(global::System.Text.Json.Nodes.JsonObject body)
            {
                this.body = body;
            }

            public override bool Invoke(string k)
            {
                // The key check comes first so a missing key returns false instead of reading an
                // absent entry.
                if (body.ContainsKey(k))
                {
                    global::System.Text.Json.Nodes.JsonNode value = body[k];
                    // A key present with a JSON null value yields a null node here, so it returns
                    // false just like a missing key.
                    return value != null;
                }
                return false;
            }
        }
    }
}
