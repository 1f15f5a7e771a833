/*
 * Validates the canonical request envelope of an incoming JSON request and forwards selected
 * envelope values into an operation payload. ValidateRequestEnvelope runs an ordered chain of
 * checks on the root keys, kind, contract_version, a request_id error the caller computed earlier,
 * operation, and the arguments and target objects. It returns the first failure as Some(message)
 * and hands the remaining target checks to ValidateTargetObject. ValidateKindAndVersion is a
 * looser check of the same two fields: it accepts more spellings and passes when they are absent.
 * CopyForwardedFields writes idempotency, revision, async, verbosity/view and fields values into
 * basePayload under whichever key names the operation spec allows, and never replaces a key the
 * payload already holds.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Melronor.Host;

public static partial class HostProgram {
  /// <summary>
  /// Returns Some(message) for the first rule the envelope breaks, checked in a fixed order, so an
  /// envelope with both an unknown key and a missing one reports only the unknown key. opRawOpt
  /// carries the operation already read by the caller, and reqIdErrOpt holds a request_id error the
  /// caller computed. Both are consulted only after kind and contract_version pass. When every
  /// check here passes, the result is whatever ValidateTargetObject returns.
  /// </summary>
  internal static FSharpOption<string> ValidateRequestEnvelope(JsonObject reqNode, FSharpOption<string> opRawOpt, bool asyncRequested, Microsoft.FSharp.Core.FSharpRef<FSharpOption<string>> reqIdErrOpt, Unit unitVar0) {
    // Root keys the envelope may carry. The first six are required below, while
    // expected_base_revision, idempotency_key, async, verbosity and fields may be omitted.
    var allowedEnvelopeKeys = new FSharpSet<string>(
      FSharpList<string>.Cons(
        "kind",
        FSharpList<string>.Cons(
          "contract_version",
          FSharpList<string>.Cons(
            "request_id",
            FSharpList<string>.Cons(
              "operation",
              FSharpList<string>.Cons(
                "target",
                FSharpList<string>.Cons(
                  "arguments",
                  FSharpList<string>.Cons(
                    "expected_base_revision",
                    FSharpList<string>.Cons(
                      "idempotency_key",
                      FSharpList<string>.Cons(
                        "async",
                        FSharpList<string>.Cons(
                          "verbosity",
                          FSharpList<string>.Cons(
                            "fields",
                            FSharpList<string>.Empty))))))))))));
    // Every operation name this contract accepts. Set membership on strings is exact and
    // case-sensitive, so 'Melronor.model.get' would be rejected.
    var knownOperations = new FSharpSet<string>(
      FSharpList<string>.Cons(
        "melronor.capabilities.get",
        FSharpList<string>.Cons(
          "melronor.catalog.list",
          FSharpList<string>.Cons(
            "melronor.model.validate",
            FSharpList<string>.Cons(
              "melronor.model.inspect",
              FSharpList<string>.Cons(
                "melronor.model.get",
                FSharpList<string>.Cons(
                  "melronor.verify.status",
                  FSharpList<string>.Cons(
                    "melronor.run.get",
                    FSharpList<string>.Cons(
                      "melronor.trace.read",
                      FSharpList<string>.Cons(
                        "melronor.job.get",
                        FSharpList<string>.Cons(
                          "melronor.artifact.get",
                          FSharpList<string>.Cons(
                            "melronor.scene.inspect",
                            FSharpList<string>.Cons(
                              "melronor.model.propose",
                              FSharpList<string>.Cons(
                                "melronor.model.import",
                                FSharpList<string>.Cons(
                                  "melronor.import.lift",
                                  FSharpList<string>.Cons(
                                    "melronor.verify.run",
                                    FSharpList<string>.Cons(
                                      "melronor.artifact.export",
                                      FSharpList<string>.Cons(
                                        "melronor.scene.render",
                                        FSharpList<string>.Cons(
                                          "melronor.optimize.propose",
                                          FSharpList<string>.Cons(
                                            "melronor.service.run",
                                            FSharpList<string>.Cons(
                                              "melronor.model.adopt",
                                              FSharpList<string>.Cons(
                                                "melronor.model.accept",
                                                FSharpList<string>.Cons(
                                                  "melronor.plan.invoke",
                                                  FSharpList<string>.Cons(
                                                    "melronor.run.create",
                                                    FSharpList<string>.Cons(
                                                      "melronor.run.command",
                                                      FSharpList<string>.Cons(
                                                        "melronor.job.cancel",
                                                        FSharpList<string>.Cons(
                                                          "melronor.job.resume",
                                                          FSharpList<string>.Cons(
                                                            "melronor.artifact.publish_link",
                                                            FSharpList<string>.Cons(
                                                              "melronor.artifact.revoke_link",
                                                              FSharpList<string>.Empty)))))))))))))))))))))))))))));
    // Subset of the known operations that is not read here but passed on to ValidateTargetObject,
    // together with the proposal and job sets.
    var mutatingOperations = new FSharpSet<string>(
      FSharpList<string>.Cons(
        "melronor.model.propose",
        FSharpList<string>.Cons(
          "melronor.model.adopt",
          FSharpList<string>.Cons(
            "melronor.model.accept",
            FSharpList<string>.Cons(
              "melronor.plan.invoke",
              FSharpList<string>.Cons(
                "melronor.run.create",
                FSharpList<string>.Cons(
                  "melronor.run.command",
                  FSharpList<string>.Cons(
                    "melronor.job.cancel",
                    FSharpList<string>.Cons(
                      "melronor.job.resume",
                      FSharpList<string>.Cons(
                        "melronor.artifact.publish_link",
                        FSharpList<string>.Cons(
                          "melronor.artifact.revoke_link",
                          FSharpList<string>.Empty)))))))))));
    // melronor.optimize.propose is in this set but not in the mutating set, so the operation sets
    // overlap without one containing another.
    var proposalOperations = new FSharpSet<string>(
      FSharpList<string>.Cons(
        "melronor.model.propose",
        FSharpList<string>.Cons(
          "melronor.optimize.propose",
          FSharpList<string>.Cons(
            "melronor.model.adopt",
            FSharpList<string>.Cons(
              "melronor.model.accept",
              FSharpList<string>.Empty)))));
    // Includes melronor.job.resume but not melronor.job.cancel. Read-only operations such as
    // melronor.model.get are absent.
    var jobOperations = new FSharpSet<string>(
      FSharpList<string>.Cons(
        "melronor.model.propose",
        FSharpList<string>.Cons(
          "melronor.model.import",
          FSharpList<string>.Cons(
            "melronor.import.lift",
            FSharpList<string>.Cons(
              "melronor.verify.run",
              FSharpList<string>.Cons(
                "melronor.artifact.export",
                FSharpList<string>.Cons(
                  "melronor.scene.render",
                  FSharpList<string>.Cons(
                    "melronor.optimize.propose",
                    FSharpList<string>.Cons(
                      "melronor.service.run",
                      FSharpList<string>.Cons(
                        "melronor.plan.invoke",
                        FSharpList<string>.Cons(
                          "melronor.run.create",
                          FSharpList<string>.Cons(
                            "melronor.run.command",
                            FSharpList<string>.Cons(
                              "melronor.job.resume",
                              FSharpList<string>.Empty)))))))))))));
    // Whole-string match of either 'sha256:' plus exactly 64 lowercase hex digits, or 'rev-' plus
    // at least four decimal digits or at least eight lowercase hex digits. For example, 'rev-0042'
    // and 'rev-deadbeef' match, while 'rev-12' and 'rev-ABCDEF12' do not.
    var revisionPattern = new Regex(
      "^(?:sha256:[0-9a-f]{64}|rev-(?:[0-9]{4,}|[0-9a-f]{8,}))$",
      RegexOptions.CultureInvariant);
    // Dotted identifier path in which each segment starts with a letter or underscore.
    // 'result.items_2' matches, while 'result..x', '2nd' and 'result.' fail.
    var fieldPathPattern = new Regex(
      "^[A-Za-z_][A-Za-z0-9_]*(\\.[A-Za-z_][A-Za-z0-9_]*)*$",
      RegexOptions.CultureInvariant);
    // Only these keys may appear inside target. Any other key is reported here, before
    // ValidateTargetObject runs.
    var allowedTargetKeys = new FSharpSet<string>(
      FSharpList<string>.Cons(
        "scope",
        FSharpList<string>.Cons(
          "project_id",
          FSharpList<string>.Cons(
            "model_revision",
            FSharpList<string>.Cons(
              "source_ref",
              FSharpList<string>.Cons(
                "execution_id",
                FSharpList<string>.Cons(
                  "controller_id",
                  FSharpList<string>.Empty)))))));
    FSharpOption<string> opRaw = opRawOpt;
    // Read once from the ref cell; this method never writes to it.
    FSharpOption<string> requestIdForError = reqIdErrOpt.contents;
    // TryPick walks the root properties in document order and stops at the first key the finder
    // picks, so only one unknown key is reported even when several are present.
    FSharpOption<string> unknownKey =
      SeqModule.TryPick(
        new HostProgram.DisallowedRootKeyFinder(allowedEnvelopeKeys),
        ((IEnumerable<KeyValuePair<string, JsonNode>>)reqNode)!);
    if (unknownKey != null) {
      string unknown = unknownKey.Value;
      return FSharpOption<string>.Some(
        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
          new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
            "Unknown canonical request envelope property '%s'.")).Invoke(
          unknown));
    } else {
      // Required keys are tried in this list order, so a request missing both operation and target
      // reports operation.
      FSharpOption<string> missingKey =
        ListModule.TryFind(
          new HostProgram.MissingRequiredKey(reqNode),
          FSharpList<string>.Cons(
            "kind",
            FSharpList<string>.Cons(
              "contract_version",
              FSharpList<string>.Cons(
                "request_id",
                FSharpList<string>.Cons(
                  "operation",
                  FSharpList<string>.Cons(
                    "target",
                    FSharpList<string>.Cons(
                      "arguments",
                      FSharpList<string>.Empty)))))));
      if (missingKey != null) {
        return FSharpOption<string>.Some(
          PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
              "Canonical request envelope requires property '%s'.")).Invoke(
            missingKey.Value));
      } else {
        // Both keys are known to be present at this point because they passed the required-key
        // check above.
        JsonNode kindNode = (JsonNode)((JsonNode)reqNode)!["kind"];

        JsonNode contractVersionNode = (JsonNode)((JsonNode)reqNode)!["contract_version"];

        var kindOpt = ReadStringValue(kindNode);
        var contractVersionOpt = ReadStringValue(contractVersionNode);
        // When ReadStringValue yields None, the message shows no received value. The next branch
        // echoes a string that has the wrong value.
        if (kindOpt == null) {
          return FSharpOption<string>.Some(
            "Canonical envelope 'kind' must be string 'request'.");
        } else {
          string kind = kindOpt.Value;
          // Ordinal comparison, so 'Request' is rejected here. ValidateKindAndVersion, by
          // contrast, ignores case and also allows 'command'.
          if (!string.Equals(kind, "request", StringComparison.Ordinal)) {
            return FSharpOption<string>.Some(
              PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                  "Canonical envelope 'kind' must be 'request' (got '%s').")).Invoke(
                kind));
          } else if (contractVersionOpt == null) {
            return FSharpOption<string>.Some(
              "Canonical envelope 'contract_version' must be string 'MELRONOR-MCP/1.0'.");
          } else {
            string cv = contractVersionOpt.Value;
            // Only this exact version string is accepted here, whereas ValidateKindAndVersion also
            // allows '1.0', '1.1' and a URN form.
            if (!string.Equals(cv, "MELRONOR-MCP/1.0", StringComparison.Ordinal)) {
              return FSharpOption<string>.Some(
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                  new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                    "Canonical envelope 'contract_version' must be 'MELRONOR-MCP/1.0' (got '%s').")).Invoke(
                  cv));
            } else if (requestIdForError != null) {
              // The caller's request_id message is returned unchanged, and only once kind and
              // version pass, so a bad kind hides a bad request_id.
              return FSharpOption<string>.Some(requestIdForError.Value);
            } else if (opRaw == null) {
              return FSharpOption<string>.Some(
                "Canonical envelope 'operation' must be a string in the MELRONOR-MCP/1.0 operation enum.");
            } else {
              string operation = opRaw.Value;
              if (!knownOperations.Contains(operation)) {
                return FSharpOption<string>.Some(
                  PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                      "Unsupported canonical envelope operation '%s'.")).Invoke(
                    operation));
              } else {
                // arguments is only shape-checked: any JSON object passes, including an empty one,
                // while a JSON null, array or scalar fails.
                JsonNode arguments = (JsonNode)((JsonNode)reqNode)!["arguments"];
                if (!(arguments is JsonObject)) {
                  return FSharpOption<string>.Some(
                    "Canonical envelope 'arguments' must be a JSON object.");
                } else {
                  JsonNode target = (JsonNode)((JsonNode)reqNode)!["target"];
                  // The pattern binds targetNode, which the target checks below use.
                  if (!(target is JsonObject targetNode)) {
                    return FSharpOption<string>.Some(
                      "Canonical envelope 'target' must be a JSON object.");
                  } else {
                    FSharpOption<string> unknownTargetKey =
                      SeqModule.TryPick(
                        new HostProgram.DisallowedTargetKeyFinder(allowedTargetKeys),
                        ((IEnumerable<KeyValuePair<string, JsonNode>>)targetNode)!);
                    // Found alongside the unknown-key search but only passed on to
                    // ValidateTargetObject, so an unknown target key is reported ahead of any
                    // empty value.
                    FSharpOption<string> emptyValueKey =
                      SeqModule.TryPick(
                        HostProgram.EmptyValueKey.Instance,
                        ((IEnumerable<KeyValuePair<string, JsonNode>>)targetNode)!);
                    if (unknownTargetKey != null) {
                      string unknownTarget = unknownTargetKey.Value;
                      return FSharpOption<string>.Some(
                        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                          new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                            "Unknown target property '%s'.")).Invoke(
                          unknownTarget));
                    } else {
                      // The remaining rules, which take the operation sets, both patterns and
                      // asyncRequested, are left to ValidateTargetObject, and its answer becomes
                      // this method's answer.
                      return ValidateTargetObject(
                        reqNode,
                        asyncRequested,
                        mutatingOperations,
                        proposalOperations,
                        jobOperations,
                        revisionPattern,
                        fieldPathPattern,
                        operation,
                        targetNode,
                        emptyValueKey);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Lenient counterpart of the envelope check: a missing or empty kind or version passes. The
  /// method returns None only when neither present value is rejected. kind is checked first, so
  /// when both are wrong only the kind message comes back.
  /// </summary>
  internal static FSharpOption<string> ValidateKindAndVersion(FSharpOption<string> kindOpt, FSharpOption<string> contractVerOpt, Unit unitVar) {
    if (kindOpt != null) {
      string kind = kindOpt.Value;

      // Case is ignored, so 'REQUEST' and 'Command' both pass.
      if (!string.IsNullOrEmpty(kind) &&
          !kind.Equals("request", StringComparison.OrdinalIgnoreCase) &&
          !kind.Equals("command", StringComparison.OrdinalIgnoreCase)) {
        return FSharpOption<string>.Some(
          PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
              "Unsupported envelope kind '%s'. Expected 'request'.")).Invoke(
            kind));
      }
    }

    if (contractVerOpt != null) {
      string cv = contractVerOpt.Value;

      // string.Equals without a comparison type is ordinal, so versions are case-sensitive:
      // "melronor-mcp/1.0" fails.
      if (!string.IsNullOrEmpty(cv) &&
          !string.Equals(cv, "1.0") &&
          !string.Equals(cv, "1.1") &&
          !string.Equals(cv, "MELRONOR-MCP/1.0") &&
          !string.Equals(cv, "urn:melronor:mcp:host:1.0")) {
        return FSharpOption<string>.Some(
          PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
              "Unsupported contract_version '%s'. Expected '1.0' or 'MELRONOR-MCP/1.0'.")).Invoke(
            cv));
      }
    }

    // None signals that both fields are acceptable or absent.
    return null;
  }

  /// <summary>
  /// Copies envelope-level values from reqNode into basePayload, using IsFieldAllowed with
  /// specAllowedOpt to choose each key name. Every write is guarded by ContainsKey, so a key
  /// already in basePayload is never replaced. Values taken from reqNode are deep-cloned because a
  /// System.Text.Json node can have only one parent, and attaching the original while it is still
  /// in reqNode would throw.
  /// </summary>
  internal static void CopyForwardedFields(JsonObject reqNode, FSharpOption<JsonObject> targetNodeOpt, bool asyncRequested, FSharpOption<FSharpSet<string>> specAllowedOpt, JsonObject basePayload, FSharpOption<string> reqVerbosityOpt, Unit unitVar) {
    // The snake_case name is preferred, then camelCase. If the spec allows neither, the value is
    // still written as idempotency_key. Example: a spec allowing only idempotencyKey and an empty
    // payload yields basePayload.idempotencyKey.
    if (reqNode.ContainsKey("idempotency_key") && !(((JsonNode)reqNode)!["idempotency_key"] is null)) {
      if (IsFieldAllowed(specAllowedOpt, "idempotency_key") && !basePayload.ContainsKey("idempotency_key")) {
        ((JsonNode)basePayload)!["idempotency_key"] = ((JsonNode)((JsonNode)reqNode)!["idempotency_key"]).DeepClone();
      } else if (IsFieldAllowed(specAllowedOpt, "idempotencyKey") && !basePayload.ContainsKey("idempotencyKey")) {
        ((JsonNode)basePayload)!["idempotencyKey"] = ((JsonNode)((JsonNode)reqNode)!["idempotency_key"]).DeepClone();
      } else if (!basePayload.ContainsKey("idempotency_key")) {
        ((JsonNode)basePayload)!["idempotency_key"] = ((JsonNode)((JsonNode)reqNode)!["idempotency_key"]).DeepClone();
      }
    }

    // Runs after the snake_case block. If the request carries both spellings and the spec allows
    // only idempotency_key, the value written above stays and this one is dropped. If both names
    // are allowed, each value lands under its own name.
    if (reqNode.ContainsKey("idempotencyKey") && !(((JsonNode)reqNode)!["idempotencyKey"] is null)) {
      if (IsFieldAllowed(specAllowedOpt, "idempotencyKey") && !basePayload.ContainsKey("idempotencyKey")) {
        ((JsonNode)basePayload)!["idempotencyKey"] = ((JsonNode)((JsonNode)reqNode)!["idempotencyKey"]).DeepClone();
      } else if (IsFieldAllowed(specAllowedOpt, "idempotency_key") && !basePayload.ContainsKey("idempotency_key")) {
        ((JsonNode)basePayload)!["idempotency_key"] = ((JsonNode)((JsonNode)reqNode)!["idempotencyKey"]).DeepClone();
      } else if (!basePayload.ContainsKey("idempotency_key")) {
        ((JsonNode)basePayload)!["idempotency_key"] = ((JsonNode)((JsonNode)reqNode)!["idempotencyKey"]).DeepClone();
      }
    }

    // There is no fallback here. If the spec allows neither expected_revision nor
    // expectedRevision, the expected base revision is not forwarded at all.
    if (reqNode.ContainsKey("expected_base_revision") && !(((JsonNode)reqNode)!["expected_base_revision"] is null)) {
      if (IsFieldAllowed(specAllowedOpt, "expected_revision") && !basePayload.ContainsKey("expected_revision")) {
        ((JsonNode)basePayload)!["expected_revision"] = ((JsonNode)((JsonNode)reqNode)!["expected_base_revision"]).DeepClone();
      } else if (IsFieldAllowed(specAllowedOpt, "expectedRevision") && !basePayload.ContainsKey("expectedRevision")) {
        ((JsonNode)basePayload)!["expectedRevision"] = ((JsonNode)((JsonNode)reqNode)!["expected_base_revision"]).DeepClone();
      }
    }

    if (targetNodeOpt != null) {
      JsonObject tn = targetNodeOpt.Value;

      FSharpOption<string> mr;
      FSharpOption<string> mr0;
      // model_revision is read from the target object, not the root. Only a value that
      // ReadStringValue yields as a string is forwarded.
      if (tn.ContainsKey("model_revision")) {
        mr0 = ReadStringValue((JsonNode)((JsonNode)tn)!["model_revision"]);
      } else {
        mr0 = null;
      }

      mr = mr0;
      if (mr != null) {
        FSharpOption<string> mrv = mr;

        // Forwarded only under the camelCase name. A fresh JsonValue is created from the string,
        // so no clone is needed.
        if (IsFieldAllowed(specAllowedOpt, "modelRevision") && !basePayload.ContainsKey("modelRevision")) {
          string rev = mrv.Value;

          ((JsonNode)basePayload)!["modelRevision"] = (JsonNode)JsonValue.Create(rev);
        }
      }
    }

    // Only true is ever written. A request without async leaves the key absent rather than setting
    // it to false.
    if (asyncRequested &&
        IsFieldAllowed(specAllowedOpt, "async") &&
        !basePayload.ContainsKey("async")) {
      ((JsonNode)basePayload)!["async"] = (JsonNode)JsonValue.Create(true);
    }

    // When verbosity is allowed, the request's value is copied as given. Otherwise 'standard' is
    // filled in, unless the payload already has verbosity or view. The view mapping below runs
    // only when verbosity is not allowed.
    if (IsFieldAllowed(specAllowedOpt, "verbosity")) {
      if (reqNode.ContainsKey("verbosity") &&
          !(((JsonNode)reqNode)!["verbosity"] is null) &&
          !basePayload.ContainsKey("verbosity")) {
        ((JsonNode)basePayload)!["verbosity"] = ((JsonNode)((JsonNode)reqNode)!["verbosity"]).DeepClone();
      } else if (!basePayload.ContainsKey("verbosity") &&
                 !basePayload.ContainsKey("view")) {
        ((JsonNode)basePayload)!["verbosity"] = (JsonNode)JsonValue.Create("standard");
      }
    } else if (IsFieldAllowed(specAllowedOpt, "view")) {
      // Maps reqVerbosityOpt, not reqNode's verbosity, onto two view values with ordinal matching.
      // 'summary' gives 'summary', and 'standard', 'diagnostic' or 'full' give 'full'. Any other
      // value, including 'Summary', leaves view unset.
      if (!basePayload.ContainsKey("view")) {
        if (reqVerbosityOpt != null) {
          FSharpOption<string> v = reqVerbosityOpt;

          if (string.Equals(v.Value, "summary")) {
            ((JsonNode)basePayload)!["view"] = (JsonNode)JsonValue.Create("summary");
          } else if (string.Equals(v.Value, "standard") ||
                     string.Equals(v.Value, "diagnostic") ||
                     string.Equals(v.Value, "full")) {
            ((JsonNode)basePayload)!["view"] = (JsonNode)JsonValue.Create("full");
          }
        }
      }
    }

    // fields is copied as given, and only when the spec allows it and the request value is not
    // JSON null.
    if (IsFieldAllowed(specAllowedOpt, "fields") &&
        reqNode.ContainsKey("fields") &&
        !(((JsonNode)reqNode)!["fields"] is null) &&
        !basePayload.ContainsKey("fields")) {
      ((JsonNode)basePayload)!["fields"] = ((JsonNode)((JsonNode)reqNode)!["fields"]).DeepClone();
    }
  }
}
