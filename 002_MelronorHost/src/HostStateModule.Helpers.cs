// HostStateModule helpers that its request paths call and no file held (002-state).
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>The language version a source header names: "ds2/v2" for "ds2 v2;", else "ds2/v1" (the parser's default).</summary>
        internal static string languageVersionOfDslSource(string source)
        {
            var m = Regex.Match(source ?? "", @"\bds2\s+(v[0-9]+)\s*;");
            return m.Success && m.Groups[1].Value == "v2" ? "ds2/v2" : "ds2/v1";
        }

        /// <summary>The spec version of a language version, as the platform seal names it.</summary>
        internal static string specVersionOfLanguage(string languageVersion) =>
            string.Equals(languageVersion, "ds2/v2") ? "DS2-SPEC-V2.0" : "DS2-SPEC-V1.1";

        /// <summary>Drops the inline content of each artifact entry of a manifest list; other shapes stay.</summary>
        internal static void SlimArtifactArray(JsonNode items)
        {
            if (items is JsonArray arr)
            {
                foreach (JsonNode item in arr)
                {
                    if (item is JsonObject o)
                    {
                        o.Remove("content");
                        o.Remove("contentBase64");
                    }
                }
            }
        }
    }
}
