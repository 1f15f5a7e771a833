/*
 * Turns core-engine results into System.Text.Json nodes for host responses: migration reports,
 * diagnostics with their quick fixes, and a static-validation error envelope.
 * serializeDiagnosticsArray maps each diagnostic through serializeDiagnostic. That method in turn
 * calls serializeQuickFix to re-parse the diagnostic message into edits. The two JSON option
 * properties read and write settings held in Serialization.CacheState, so a change made through
 * ActiveJsonOptions is seen by every later reader of that state. It also builds a built-in starter
 * template object and makes raw text safe to use as an identifier.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Channels;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Host;

public static partial class HostSerializers
{
  /// <summary>
  /// appliedRuleCount is written next to the array so clients get the count without walking
  /// appliedRules. Both come from the same AppliedRules sequence, so they always agree.
  /// </summary>
  public static JsonObject serializeMigrationReport(MigrationReport m) => new JsonObject
  {
    ["specId"] = (JsonNode)JsonValue.Create(m.SpecId),
    ["fromLanguageHeader"] = (JsonNode)JsonValue.Create(m.FromLanguageHeader),
    ["toLanguageHeader"] = (JsonNode)JsonValue.Create(m.ToLanguageHeader),
    ["fromSpecVersion"] = (JsonNode)JsonValue.Create(m.FromSpecVersion),
    ["toSpecVersion"] = (JsonNode)JsonValue.Create(m.ToSpecVersion),
    ["projectName"] = (JsonNode)JsonValue.Create(m.ProjectName),
    ["projectUid"] = (JsonNode)JsonValue.Create(m.ProjectUid),
    ["roundtripIdentical"] = (JsonNode)JsonValue.Create(m.RoundtripIdentical),
    ["uidPreservedCount"] = (JsonNode)JsonValue.Create(m.UidPreservedCount),
    ["metaReboundStatus"] = (JsonNode)JsonValue.Create(m.MetaReboundStatus),
    ["appliedRuleCount"] = (JsonNode)JsonValue.Create(m.AppliedRules.Length),
    ["appliedRules"] = (JsonNode)new JsonArray(m.AppliedRules.Select(r => (JsonNode?)new JsonObject
    {
      ["ruleId"] = (JsonNode)JsonValue.Create(r.RuleId),
      ["category"] = (JsonNode)JsonValue.Create(r.Category),
      ["description"] = (JsonNode)JsonValue.Create(r.Description),
      ["count"] = (JsonNode)JsonValue.Create(r.Count)
    }).ToArray())
  };

  /// <summary>
  /// Returns null when the message yields no edits, which leaves quickFix as a JSON null in the
  /// diagnostic object.
  /// </summary>
  public static JsonNode? serializeQuickFix(string message)
  {
    var edits = CoreEngine.tryParseQuickFixEdits(message);
    if (edits.IsEmpty) return null;
    // A lone replace edit is written as a flat object with no kind field. Every other shape,
    // including a single insertAfter, goes to the tagged array below.
    if (edits.Head is CoreEngine.QuickFixEdit.QuickFixReplace replace && edits.Tail.IsEmpty)
      return (JsonNode)new JsonObject
      {
        ["line"] = (JsonNode)JsonValue.Create(replace.line),
        ["from"] = (JsonNode)JsonValue.Create(replace.fromText),
        ["to"] = (JsonNode)JsonValue.Create(replace.toText)
      };
    var arr = new JsonArray();
    foreach (var e in edits)
    {
      // Edit cases other than these two match neither branch and are dropped, so the array can
      // hold fewer entries than there are edits.
      switch (e)
      {
        case CoreEngine.QuickFixEdit.QuickFixInsertAfter ia:
          arr.Add((JsonNode)new JsonObject
          {
            ["kind"] = (JsonNode)JsonValue.Create("insertAfter"),
            ["line"] = (JsonNode)JsonValue.Create(ia.line),
            ["text"] = (JsonNode)JsonValue.Create(ia.text)
          });
          break;
        case CoreEngine.QuickFixEdit.QuickFixReplace r:
          arr.Add((JsonNode)new JsonObject
          {
            ["kind"] = (JsonNode)JsonValue.Create("replace"),
            ["line"] = (JsonNode)JsonValue.Create(r.line),
            ["from"] = (JsonNode)JsonValue.Create(r.fromText),
            ["to"] = (JsonNode)JsonValue.Create(r.toText)
          });
          break;
      }
    }
    return (JsonNode)arr;
  }

  /// <summary>
  /// Severity is lowercased with the invariant culture, so "Error" becomes "error" whatever the
  /// machine locale. The quick fix is derived from the message text, not from FixHint.
  /// </summary>
  public static JsonObject serializeDiagnostic(Diagnostic d) => new JsonObject
  {
    ["code"] = (JsonNode)JsonValue.Create(d.Code),
    ["specCode"] = (JsonNode)JsonValue.Create(d.SpecCode),
    ["severity"] = (JsonNode)JsonValue.Create(d.Severity.ToLowerInvariant()),
    ["path"] = (JsonNode)JsonValue.Create(d.Path),
    ["line"] = (JsonNode)JsonValue.Create(d.Line),
    ["column"] = (JsonNode)JsonValue.Create(d.Column),
    ["endLine"] = (JsonNode)JsonValue.Create(d.EndLine),
    ["endColumn"] = (JsonNode)JsonValue.Create(d.EndColumn),
    ["message"] = (JsonNode)JsonValue.Create(d.Message),
    ["fixHint"] = (JsonNode)JsonValue.Create(d.FixHint),
    ["docUrl"] = (JsonNode)JsonValue.Create("https://docs.example/api/docs/read?document_id=contracts%2Fdiagnostics.json&raw=1"),
    ["quickFix"] = serializeQuickFix(d.Message)
  };

  public static JsonArray serializeDiagnosticsArray(FSharpList<Diagnostic> diags)
  {
    var arr = new JsonArray();
    foreach (var d in diags) arr.Add((JsonNode)serializeDiagnostic(d));
    return arr;
  }

  /// <summary>
  /// Uses exact, case-sensitive string equality against these two codes only.
  /// </summary>
  public static bool isGrammarDiag(Diagnostic d) =>
    string.Equals(d.Code, "DS2-E001") || string.Equals(d.Code, "DS2-E007");

  /// <summary>
  /// The headline fields come from the diagnostic that primaryError picks among errors. errorCount
  /// counts errors, while the diagnostics array lists allDiags, so the two can differ in size. With
  /// three errors among five diagnostics, errorCount is 3 and the array holds 5 entries.
  /// </summary>
  public static JsonObject buildStaticErrorObject(FSharpList<Diagnostic> errors, FSharpList<Diagnostic> allDiags)
  {
    var primary = primaryError(errors);
    return new JsonObject
    {
      ["code"] = (JsonNode)JsonValue.Create("HOST-E422_STATIC_VALIDATION_FAILED"),
      ["diagCode"] = (JsonNode)JsonValue.Create(primary.Code),
      ["specCode"] = (JsonNode)JsonValue.Create(primary.SpecCode),
      ["severity"] = (JsonNode)JsonValue.Create("error"),
      ["path"] = (JsonNode)JsonValue.Create(primary.Path),
      ["line"] = (JsonNode)JsonValue.Create(primary.Line),
      ["column"] = (JsonNode)JsonValue.Create(primary.Column),
      ["endLine"] = (JsonNode)JsonValue.Create(primary.EndLine),
      ["endColumn"] = (JsonNode)JsonValue.Create(primary.EndColumn),
      ["message"] = (JsonNode)JsonValue.Create(primary.Message),
      ["fixHint"] = (JsonNode)JsonValue.Create(primary.FixHint),
      ["errorCount"] = (JsonNode)JsonValue.Create(errors.Length),
      ["diagnostics"] = (JsonNode)serializeDiagnosticsArray(allDiags)
    };
  }

  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  public static JsonSerializerOptions jsonOptions => Serialization.CacheState.JsonWriteOptions;

  /// <summary>
  /// The setter replaces shared cache state, unlike jsonOptions above, which only reads the write
  /// options. An assignment here therefore affects every later reader of DefaultJsonOptions.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static JsonSerializerOptions ActiveJsonOptions
  {
    get => Serialization.CacheState.DefaultJsonOptions;
    set => Serialization.CacheState.DefaultJsonOptions = value;
  }

  /// <summary>
  /// The id and the name are the same file name. The source text is a complete program with one
  /// system, one flow and two 20 ms works linked in order.
  /// </summary>
  public static JsonObject buildMinimalStarterObj() => new JsonObject
  {
    ["id"] = (JsonNode)JsonValue.Create("minimal_starter.ds2"),
    ["name"] = (JsonNode)JsonValue.Create("minimal_starter.ds2"),
    ["title"] = (JsonNode)JsonValue.Create("Minimal 2-Step Process Starter Template"),
    ["description"] = (JsonNode)JsonValue.Create("가벼운 2-Work 직렬 공정(Step1 => Step2) 최소 실행 템플릿입니다."),
    ["source"] = (JsonNode)JsonValue.Create("ds2 v1;\n\nproject MinimalTwoStep {\n    system Station1 active {\n        flow MainFlow {\n            work Step1 { duration 20ms; }\n            work Step2 { duration 20ms; }\n            Step1 => Step2;\n        }\n    }\n}\n")
  };

  /// <summary>
  /// Every character outside ASCII letters, digits, underscore and the Hangul syllable range
  /// becomes an underscore. The W_ prefix keeps the result from starting with a digit, so "1-a"
  /// becomes "W_1_a". An empty input returns "N", and a null input makes Regex.Replace throw.
  /// </summary>
  internal static string ToSafeIdentifier(string s)
  {
    var r = Regex.Replace(s, "[^0-9A-Za-z_가-힣]", "_");
    if (string.IsNullOrEmpty(r)) return "N";
    return "W_" + r;
  }
}
