using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// Small intake helpers that the other HostIntake pieces call and no piece holds.
/// </summary>
public static partial class HostIntake
{
    internal static JsonArray jarray(FSharpList<JsonNode> items)
    {
        return new JsonArray(ListModule.ToArray(items));
    }

    internal static string nfc(string value)
    {
        return value.Normalize(NormalizationForm.FormC);
    }

    /// <summary>
    /// A copy of the node with every string value and property name NFC-normalized.
    /// </summary>
    internal static JsonNode nfcNode(JsonNode node)
    {
        switch (node)
        {
            case null:
                return null;
            case JsonObject obj:
            {
                JsonObject copy = new JsonObject();
                foreach (KeyValuePair<string, JsonNode> kv in obj)
                {
                    copy[nfc(kv.Key)] = nfcNode(kv.Value);
                }
                return copy;
            }
            case JsonArray arr:
                return new JsonArray(arr.Select(nfcNode).ToArray());
            default:
                return node is JsonValue v && v.TryGetValue<string>(out string s) ? JsonValue.Create(nfc(s)) : node.DeepClone();
        }
    }

    /// <summary>
    /// A read-back line is cut to 120 runes, with "…" marking a cut.
    /// </summary>
    internal static string cut120(string line)
    {
        Rune[] runes = line.EnumerateRunes().ToArray();
        if (runes.Length <= 120)
        {
            return line;
        }
        return string.Concat(runes.Take(120).Select(rune => rune.ToString())) + "…";
    }

    /// <summary>
    /// The assumed-rule tag of a read-back line, in the "[추정 …]" form of AssumptionLabel; no rule
    /// gives no tag.
    /// </summary>
    internal static string ruleTag(FSharpList<string> rules)
    {
        return rules.IsEmpty ? "" : " [추정 " + string.Join(", ", rules) + "]";
    }

    /// <summary>
    /// The stages of a work row's "calls": each stage is a JSON array of call names. Entries that
    /// are not arrays, and names that are not strings, are skipped.
    /// </summary>
    internal static FSharpList<FSharpList<string>> callsOf(Row w)
    {
        if (!(w.jsonObj["calls"] is JsonArray stages))
        {
            return FSharpList<FSharpList<string>>.Empty;
        }
        return ListModule.OfSeq(stages.OfType<JsonArray>().Select(stage =>
            ListModule.Choose(NodeStringReader.Instance, ListModule.OfSeq(stage))));
    }

    /// <summary>
    /// A finding that points at a source line and may carry a quick fix.
    /// </summary>
    internal static void AddFinding(IntakeRules r, List<Finding> found, string code, string path, int line, string msg, string fix, FSharpOption<QuickFix> quickFix)
    {
        Finding f = finding(r, code, path, msg, FSharpOption<string>.Some(fix));
        found.Add(new Finding(f.codeText, f.severityText, f.pathText, f.messageText, f.fixText, FSharpOption<int>.Some(line), quickFix));
    }

    /// <summary>
    /// The bytes of an embedded resource of this assembly; a missing resource throws.
    /// </summary>
    internal static byte[] embedded(string name)
    {
        using Stream stream = typeof(HostIntake).Assembly.GetManifestResourceStream(name)
            ?? throw new InvalidOperationException("embedded resource not found: " + name);
        using MemoryStream buffer = new MemoryStream();
        stream.CopyTo(buffer);
        return buffer.ToArray();
    }
    /// <summary>
    /// The intake kit guide (markdown) as embedded in this assembly.
    /// </summary>
    [Serializable]
    internal sealed class KitGuideResourceLoader : FSharpFunc<Unit, byte[]>
    {
        [DebuggerNonUserCode]
        internal KitGuideResourceLoader()
        {
        }

        public override byte[] Invoke(Unit unitVar)
        {
            return HostIntake.embedded("Melronor.Host.intake-kit.md");
        }

        internal static readonly KitGuideResourceLoader Instance = new KitGuideResourceLoader();
    }

    /// <summary>
    /// Lower-case hex SHA-256 of the guide bytes, as reported with the kit.
    /// </summary>
    [Serializable]
    internal sealed class KitGuideHashComputer : FSharpFunc<Unit, string>
    {
        [DebuggerNonUserCode]
        internal KitGuideHashComputer()
        {
        }

        public override string Invoke(Unit unitVar)
        {
            return Convert.ToHexString(SHA256.HashData(HostIntake.kitGuideBytes.Value)).ToLowerInvariant();
        }

        internal static readonly KitGuideHashComputer Instance = new KitGuideHashComputer();
    }

    [Serializable]
    internal sealed class KitGuideTextReader : FSharpFunc<Unit, string>
    {
        [DebuggerNonUserCode]
        internal KitGuideTextReader()
        {
        }

        public override string Invoke(Unit unitVar)
        {
            return Encoding.UTF8.GetString(HostIntake.kitGuideBytes.Value);
        }

        internal static readonly KitGuideTextReader Instance = new KitGuideTextReader();
    }

    /// <summary>
    /// The guide's lines and, for each, its ATX heading level: the number of leading '#', 0 for a
    /// line that is no heading.
    /// </summary>
    [Serializable]
    internal sealed class HeadingLevelParser : FSharpFunc<Unit, Tuple<string[], int[]>>
    {
        [DebuggerNonUserCode]
        internal HeadingLevelParser()
        {
        }

        public override Tuple<string[], int[]> Invoke(Unit unitVar)
        {
            string[] lines = HostIntake.kitGuideText.Value.Split('\n');
            int[] levels = Array.ConvertAll(lines, line => line.Length - line.TrimStart('#').Length);
            return new Tuple<string[], int[]>(lines, levels);
        }

        internal static readonly HeadingLevelParser Instance = new HeadingLevelParser();
    }
}
