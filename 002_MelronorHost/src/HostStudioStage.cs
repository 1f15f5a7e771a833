/*
 * Builds the JSON result of a Studio SCADA stage from source text. runFromSource checks its
 * inputs, analyzes and stages the source, and passes empty device, work, step and issue arrays to
 * BindStudioStage only when the stage reports an OK status. The helpers build JSON objects from F#
 * field lists, read text fields with an empty-string fallback, append issue rows to a shared
 * issues array, and resolve display names for works.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;
using Fields = Microsoft.FSharp.Collections.FSharpList<
  System.Tuple<string, System.Text.Json.Nodes.JsonNode>>;

namespace Melronor.Host;

public static partial class HostStudioStage {
  internal static JsonNode JsonString(string value) =>
    JsonValue.Create(value);

  internal static JsonNode JsonNumber(int value) =>
    JsonValue.Create(value);

  internal static JsonObject ToJsonObject(
    FSharpList<Tuple<string, JsonNode>> fields
  ) {
    var o = new JsonObject();
    // Walks the F# list by tail; the empty list has a null tail, so the loop stops there. A
    // repeated key overwrites the earlier value.
    for (var l = fields; l.TailOrNull is not null; l = l.TailOrNull) {
      var f = l.HeadOrDefault;
      o[f.Item1] = f.Item2;
    }
    return o;
  }

  /// <summary>
  /// Yields an empty string when the node or the key is missing, so callers can compare a status
  /// without null checks.
  /// </summary>
  internal static string GetText(
    JsonNode node,
    string key
  ) =>
    node is null || node[key] is null
      ? "" : node[key]!.GetValue<string>();

  internal static void AddIssue(
    JsonArray issues,
    string code,
    string message,
    FSharpOption<int> index
  ) {
    var row = ToJsonObject(
      Fields.Cons(
        Tuple.Create("code", (JsonNode)JsonValue.Create(code)),
        Fields.Cons(
          Tuple.Create("message",
            (JsonNode)JsonValue.Create(message)),
          Fields.Empty
        )
      )
    );
    // A null option means no index, so the row then carries only code and message.
    if (index is not null)
      row["index"] = JsonValue.Create(index.Value);
    issues.Add(row);
  }

  internal static FSharpOption<AuthoringWork> FindUniqueAuthoringWork(
    FSharpMap<string, AuthoringWork[]> authoringByQualified,
    IrWork work
  ) {
    var bySystem =
      authoringByQualified.TryFind(work.QualifiedId);
    // Returns a work only when exactly one authoring entry shares its qualified id; a missing key,
    // a null array, or zero or several entries all give none.
    return
      bySystem is not null
      && bySystem.Value is not null
      && bySystem.Value.Length == 1
        ? FSharpOption<AuthoringWork>.Some(bySystem.Value[0])
        : null;
  }

  internal static string FlowNameOrDefault(IrWork work) =>
    string.IsNullOrWhiteSpace(work.FlowName)
    || work.FlowName == "root"
      ? "공정" : work.FlowName;

  /// <summary>
  /// Example: system "A" and id "A.B.C" give "C", the last segment, not "B.C"; an id without the
  /// "A." prefix is returned unchanged.
  /// </summary>
  internal static string QualifiedLocalName(string system, string id) =>
    id.StartsWith(
      system + ".", StringComparison.Ordinal
    )
      ? id.Split('.')[^1] : id;

  internal static void AddWorkIssue(
    int index, JsonArray issues, string code, string message
  ) {
    issues.Add(ToJsonObject(
      Fields.Cons(
        Tuple.Create("code", (JsonNode)JsonValue.Create(code)),
        Fields.Cons(
          Tuple.Create("message",
            (JsonNode)JsonValue.Create(message)),
          Fields.Cons(
            Tuple.Create("workIndex",
              (JsonNode)JsonValue.Create(index)),
            Fields.Empty
          )
        )
      )
    ));
  }

  public static JsonObject runFromSource(
    string source,
    JsonObject options
  ) {
    // Any non-empty options object is rejected, while null and empty ones are accepted.
    if (options is not null && options.Count > 0)
      throw new ArgumentException(
        "scadaStage does not accept options.", "args"
      );
    var safeSource = source ?? "";
    // A null source is treated as empty, and the limit counts UTF-8 bytes, not characters.
    if (Encoding.UTF8.GetByteCount(safeSource) > 2 * 1024 * 1024)
      throw new ArgumentException(
        "Source exceeds the two MiB Studio stage budget.",
        nameof(source)
      );
    var analysis = AuthoringEngine.analyze(safeSource);
    var stage = HostScada.stageFromSource(
      safeSource, null, FSharpList<Tuple<string, string>>.Empty
    );
    var devices = new JsonArray();
    var works = new JsonArray();
    var steps = new JsonArray();
    var issues = new JsonArray();
    // Binding runs only on an OK stage; any other status leaves the binding arrays empty and
    // records one source issue without an index.
    if (GetText(stage, "status") == "OK")
      BindStudioStage(
        safeSource, analysis, stage,
        devices, works, steps, issues, null
      );
    else
      AddIssue(
        issues, "SCADA-BIND-SOURCE",
        "Compile the complete source before binding a Studio stage.",
        null
      );
    var bindings = ToJsonObject(Fields.Cons(
      Tuple.Create("devices", (JsonNode)devices),
      Fields.Cons(
        Tuple.Create("works", (JsonNode)works),
        Fields.Cons(
          Tuple.Create("steps", (JsonNode)steps),
          Fields.Empty
        )
      )
    ));
    // The issues key appears only when at least one issue was recorded.
    if (issues.Count > 0) bindings["issues"] = issues;
    return ToJsonObject(Fields.Cons(
      Tuple.Create("schema",
        (JsonNode)JsonValue.Create("melronor-studio-scada/1")),
      Fields.Cons(
        Tuple.Create("status",
          (JsonNode)JsonValue.Create(GetText(stage, "status"))),
        Fields.Cons(
          Tuple.Create("sourceHash",
            (JsonNode)JsonValue.Create(analysis.sourceHash)),
          Fields.Cons(
            Tuple.Create("stage", (JsonNode)stage),
            Fields.Cons(
              Tuple.Create("bindings", (JsonNode)bindings),
              Fields.Empty
            )
          )
        )
      )
    ));
  }
}
