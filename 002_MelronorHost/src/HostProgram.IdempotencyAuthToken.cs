/*
 * Helpers that build an operation's payload from a JSON request. CopyIdempotencyFields moves an
 * idempotency key, in either of two spellings, from the request into basePayload, using
 * IsFieldAllowed against the spec's allowed-field option. ResolveAuthToken picks a usable token
 * from the request's auth object. FindAllowedField looks up a fixed field set by operation name
 * and returns the first entry of a given list that the set-based filter accepts. The methods share
 * no state and need no call order; only CopyIdempotencyFields writes, and only into basePayload.
 */
namespace Melronor.Host
{
  public static partial class HostProgram
  {
    internal static void CopyIdempotencyFields(
      global::System.Text.Json.Nodes.JsonObject reqNode,
      global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>> specAllowedOpt,
      global::System.Text.Json.Nodes.JsonObject basePayload,
      global::Microsoft.FSharp.Core.Unit unitVar)
    {
    // Both spellings are checked independently, camelCase first; the order only affects the order
    // in which keys are inserted into basePayload.
    var passthrough_key_candidates =
      global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(
        "idempotencyKey",
        global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(
          "idempotency_key",
          global::Microsoft.FSharp.Collections.FSharpList<string>.Empty
        )
      );
    foreach (var candidate in passthrough_key_candidates)
    {
      if (!reqNode.ContainsKey(candidate))
      {
        continue;
      }
      var token = reqNode[candidate];
      // A JSON null value reads back as C# null, so a request with "idempotencyKey": null copies
      // nothing.
      if (token is null)
      {
        continue;
      }
      // A key already present in basePayload is never overwritten; earlier payload values win.
      if (IsFieldAllowed(specAllowedOpt, candidate) && !basePayload.ContainsKey(candidate))
      {
        // DeepClone is needed because a JsonNode can have only one parent, and attaching the
        // request's own node to basePayload would throw.
        basePayload[candidate] = reqNode[candidate].DeepClone();
        continue;
      }
      // Fallback: if the spec allows neither spelling, the key passes through anyway, but if it
      // allows only the other spelling this candidate is dropped. For example, with only
      // "idempotencyKey" allowed and both keys in the request, just idempotencyKey is copied.
      if (!IsFieldAllowed(specAllowedOpt, "idempotency_key") && !IsFieldAllowed(specAllowedOpt, "idempotencyKey") && !basePayload.ContainsKey(candidate))
      {
        basePayload[candidate] = reqNode[candidate].DeepClone();
      }
    }
    }

    /// <summary>
    /// Returns a trimmed token taken from auth.token, or from auth.bearer when token is unusable,
    /// otherwise None.
    /// </summary>
    internal static global::Microsoft.FSharp.Core.FSharpOption<string> ResolveAuthToken(
      global::System.Text.Json.Nodes.JsonObject reqNode,
      global::Microsoft.FSharp.Core.Unit unitVar)
    {
    // Requires "auth" to be present and a JSON object; AsObject throws if the node is not a
    // JsonObject.
    var auth = reqNode["auth"].AsObject();
    var tb = auth.ContainsKey("token") ? ReadStringValue(auth["token"]) : null;
    var bgb = auth.ContainsKey("bearer") ? ReadStringValue(auth["bearer"]) : null;
    // token takes precedence over bearer, and whitespace-only values count as missing, so
    // {"token":"  ","bearer":" abc "} yields Some("abc").
    if ((object)tb != null && !global::System.String.IsNullOrWhiteSpace(tb.Value))
    {
      return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(tb.Value.Trim());
    }
    if ((object)bgb != null && !global::System.String.IsNullOrWhiteSpace(bgb.Value))
    {
      return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(bgb.Value.Trim());
    }
    // A null FSharpOption is None, meaning neither field held usable text.
    return null;
    }

    internal static global::Microsoft.FSharp.Core.FSharpOption<string> FindAllowedField(
      string op,
      global::Microsoft.FSharp.Collections.FSharpList<string> fl,
      global::Microsoft.FSharp.Core.Unit unitVar)
    {
    // Each known operation maps to a fixed field set; the sets list only the camelCase
    // "idempotencyKey", while the job sets carry both "jobId" and "job_id".
    global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>> opt_set = op switch
    {
      "melronor.model.propose" => global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>>.Some(
        new global::Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "baseRevision", "cacheHit", "candidateBaseRevision", "candidateId", "candidateRevision", "canonicalText", "expectedRevision", "actualRevision", "recoveryHint", "recoveryOperation", "staleCandidate", "revision", "projectName", "projectUid", "sourceSha256", "sealDigest", "workCount", "view", "sdf", "sceneRevision", "timings", "ephemeral", "zeroRetention", "idempotencyReceiptPersisted", "idempotencyKey", "idempotentReplay", "modelRevisionDigest" })),
      "melronor.model.adopt" => global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>>.Some(
        new global::Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "adopted", "activeRevisionPreserved", "actualRevision", "baseRevision", "cacheHit", "candidateBaseRevision", "candidateId", "candidateRevision", "canonicalText", "ephemeral", "expectedRevision", "idempotencyKey", "idempotentReplay", "migration", "modelRevisionDigest", "noOpUnchanged", "projectName", "projectUid", "recoveryHint", "recoveryOperation", "revision", "sceneRevision", "sdf", "sealDigest", "sourceSha256", "staleCandidate", "status", "timings", "view", "workCount", "zeroRetention", "idempotencyReceiptPersisted" })),
      "melronor.model.accept" => global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>>.Some(
        new global::Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "aasSmtValidation", "aasxSha256", "activeRevisionPreserved", "actualRevision", "committedAt", "ephemeral", "expectedRevision", "idempotencyKey", "idempotentReplay", "message", "modelRevisionDigest", "persisted", "projectName", "projectUid", "recoveryHint", "recoveryOperation", "revision", "sealDigest", "smtNamingErrorCount", "sourceSha256", "twinBindingSha256", "zeroRetention", "idempotencyReceiptPersisted" })),
      "melronor.artifact.publish_link" => global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>>.Some(
        new global::Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "name", "kind", "linkId", "publicUrl", "expiresAt", "published", "persisted", "sha256", "sizeBytes", "bytes", "status", "idempotencyKey", "idempotentReplay", "zeroRetention", "idempotencyReceiptPersisted" })),
      "melronor.artifact.revoke_link" => global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>>.Some(
        new global::Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "linkId", "name", "revoked", "persisted", "status", "idempotencyKey", "idempotentReplay", "zeroRetention", "idempotencyReceiptPersisted" })),
      "melronor.job.cancel" => global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>>.Some(
        new global::Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "jobId", "job_id", "cancelRequested", "cancelled", "status", "state", "reasonCode", "scansVerified", "progressPct", "autoAdoptEligible", "targetRevision", "revision", "committedRevisionPreserved", "expectedRevision", "obsolete", "idempotencyKey", "idempotentReplay" })),
      "melronor.job.resume" => global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>>.Some(
        new global::Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "jobId", "job_id", "operation", "status", "state", "reasonCode", "cancelled", "obsolete", "progressPct", "scansVerified", "autoAdoptEligible", "workspaceBound", "sourceSha256", "targetRevision", "revision", "committedRevisionPreserved", "workerCompleted", "resultSummary", "resumed", "async", "budgetExceeded", "syncResponseBudgetMs", "evidenceStatus", "verdict", "expectedRevision", "idempotencyKey", "idempotentReplay" })),
      _ => null
    };
    // An unknown operation name returns None without looking at fl.
    if ((object)opt_set == null)
    {
      return null;
    }
    // TryFind walks fl in list order and returns the first element the AllowedKeyFilter built from
    // this set accepts, or None when none does.
    var strip = global::Microsoft.FSharp.Collections.ListModule.TryFind<string>(new AllowedKeyFilter(opt_set.Value), fl);
    return strip;
    }
  }
}
