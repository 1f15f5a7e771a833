using System;
using System.IO;
using System.Text.Json.Nodes;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    /// <summary>
    /// The studio demo: reads its files from the application's base directory and the 3D library.
    /// </summary>
    public sealed class StudioDemoService
    {
        internal readonly string baseDir;

        public StudioDemoService(string baseDir)
        {
            this.baseDir = baseDir;
        }

        /// <summary>
        /// The bytes of the first candidate path, relative to the base directory, that exists.
        /// Throws when none does.
        /// </summary>
        public byte[] readFirst(FSharpList<string> candidates)
        {
            foreach (string candidate in candidates)
            {
                string path = Path.Combine(this.baseDir, candidate);
                if (File.Exists(path))
                {
                    return File.ReadAllBytes(path);
                }
            }
            throw new InvalidOperationException("STUDIO_DEMO_ASSET_MISSING" + ": " + string.Join(", ", candidates));
        }

        /// <summary>A file of the 3D library, by its path relative to the library root.</summary>
        public byte[] libraryFile(string relativePath)
        {
            return File.ReadAllBytes(Path.Combine(HostLibrary.resolveRoot(), relativePath));
        }
    }

    /// <summary>One demo session: its SILS machine and when it was created (UTC).</summary>
    public sealed class StudioDemoSession
    {
        internal readonly SilsRuntime.Machine machine;
        internal readonly DateTime createdAt;

        internal StudioDemoSession(SilsRuntime.Machine machine, DateTime createdAt)
        {
            this.machine = machine;
            this.createdAt = createdAt;
        }
    }

    /// <summary>Request reading and reply building of the demo protocol.</summary>
    internal static class StudioDemoProtocol
    {
        /// <summary>The string value of a required field; throws STUDIO_DEMO_REQUEST_INVALID when it is missing or not a string.</summary>
        internal static string GetRequiredString(JsonObject payload, string key)
        {
            if (payload[key] is JsonValue value && value.TryGetValue<string>(out string text))
            {
                return text;
            }
            throw new InvalidOperationException("STUDIO_DEMO_REQUEST_INVALID" + ": " + key + " is required.");
        }

        /// <summary>A JSON object of the given fields, in order.</summary>
        internal static JsonObject @record(FSharpList<Tuple<string, JsonNode>> fields)
        {
            var obj = new JsonObject();
            foreach (var field in fields)
            {
                obj[field.Item1] = field.Item2;
            }
            return obj;
        }
    }
}
