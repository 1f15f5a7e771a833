using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            internal FSharpResult<Tuple<int, DateTimeOffset>, Tuple<string, string>> tryResolveLinkExpiry(FSharpOption<JsonObject> payloadOpt)
            {
                DateTimeOffset nowUtc = DateTimeOffset.UtcNow;
                FSharpOption<int> ttlOverride = null;
                FSharpOption<Tuple<string, string>> ttlError = null;
                if (payloadOpt != null)
                {
                    JsonObject payload = payloadOpt.Value;
                    if (payload.ContainsKey("ttlSeconds") && payload["ttlSeconds"] is not null)
                    {
                        FSharpOption<long> ttlOpt = tryReadJsonInt64(payload["ttlSeconds"]);
                        if (ttlOpt != null && ttlOpt.Value >= 1L && ttlOpt.Value <= 2592000L)
                        {
                            ttlOverride = FSharpOption<int>.Some((int)ttlOpt.Value);
                        }
                        else
                        {
                            ttlError = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("HOST-E422_INVALID_ARGUMENT", "ttlSeconds must be an integer between 1 and 2592000."));
                        }
                    }
                }
                if (ttlError != null)
                {
                    return FSharpResult<Tuple<int, DateTimeOffset>, Tuple<string, string>>.NewError(ttlError.Value);
                }
                if (payloadOpt != null)
                {
                    JsonObject payload = payloadOpt.Value;
                    if (payload.ContainsKey("expiresAt") && payload["expiresAt"] is not null)
                    {
                        string expiresAtText;
                        try
                        {
                            expiresAtText = payload["expiresAt"].GetValue<string>();
                        }
                        catch (Exception)
                        {
                            expiresAtText = "";
                        }
                        DateTimeOffset expiresAtUtc = DateTimeOffset.MinValue;
                        if (string.IsNullOrWhiteSpace(expiresAtText) || !DateTimeOffset.TryParse(expiresAtText.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out expiresAtUtc))
                        {
                            return FSharpResult<Tuple<int, DateTimeOffset>, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E422_INVALID_ARGUMENT", "expiresAt must be a valid ISO-8601 UTC timestamp."));
                        }
                        TimeSpan remaining = expiresAtUtc - nowUtc;
                        double rawSeconds = remaining.TotalSeconds;
                        if (rawSeconds <= 0.0 || rawSeconds > 2592000.0)
                        {
                            return FSharpResult<Tuple<int, DateTimeOffset>, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E422_INVALID_ARGUMENT", "expiresAt must be within 1 to 2592000 seconds in the future."));
                        }
                        return FSharpResult<Tuple<int, DateTimeOffset>, Tuple<string, string>>.NewOk(new Tuple<int, DateTimeOffset>(Math.Clamp((int)Math.Ceiling(rawSeconds), 1, 2592000), expiresAtUtc));
                    }
                }
                int resolvedTtl = Operators.DefaultArg(ttlOverride, 86400);
                return FSharpResult<Tuple<int, DateTimeOffset>, Tuple<string, string>>.NewOk(new Tuple<int, DateTimeOffset>(resolvedTtl, nowUtc.AddSeconds((double)resolvedTtl)));
            }

            internal Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>, FSharpMap<string, int>, FSharpList<string>> resolveRunInputs(FSharpOption<JsonObject> payloadOpt, ControlProjectIr ir)
            {
                FSharpResult<Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>>, JsonObject> extStimulusRvelteria = resolveExternalStimulus(ir, payloadOpt);
                if (extStimulusRvelteria.IsError)
                {
                    throw new RunInputRejected(extStimulusRvelteria.ErrorValue);
                }
                Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>> resolved = extStimulusRvelteria.ResultValue;
                FSharpMap<int, FSharpSet<string>> extStimulus = resolved.Item1;
                FSharpList<Tuple<string, string>> extStimulusWarnings = resolved.Item2;
                Tuple<FSharpMap<string, int>, FSharpList<string>> initialTokens;
                if (payloadOpt != null && payloadOpt.Value.ContainsKey("initialTokens") && payloadOpt.Value["initialTokens"] is not null)
                {
                    JsonObject initialTokensObj = payloadOpt.Value["initialTokens"].AsObject();
                    initialTokens = resolveInitialTokenKeys(ir, MapModule.OfSeq<string, int>(SeqModule.Choose<KeyValuePair<string, JsonNode>, Tuple<string, int>>(JsonIntValueMapper.Instance, initialTokensObj)));
                }
                else
                {
                    initialTokens = new Tuple<FSharpMap<string, int>, FSharpList<string>>(RuntimeEngine.defaultInitialTokens(ir), FSharpList<string>.Empty);
                }
                return new Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>, FSharpMap<string, int>, FSharpList<string>>(extStimulus, extStimulusWarnings, initialTokens.Item1, initialTokens.Item2);
            }

            internal ControlProjectIr applyInputSnapshot(FSharpOption<JsonObject> payloadOpt, ControlProjectIr ir)
            {
                if (payloadOpt != null)
                {
                    JsonObject payload = payloadOpt.Value;
                    if (payload.ContainsKey("inputSnapshot") && payload["inputSnapshot"] is not null)
                    {
                        return applyInputSnapshotToIr(ir, payload, null);
                    }
                }
                return ir;
            }

            internal JsonObject buildGuardUnavailableError(GuardInputUnavailableException ex)
            {
                if (ex is GuardArithmeticFaultException)
                {
                    return BuildArithmeticFaultReport(ex, null);
                }
                if (ex is TokenWriteMaskConflictException)
                {
                    return BuildWriteMaskConflictReport(ex, null);
                }
                return BuildGuardReport(ex, null);
            }

            internal FSharpOption<string> hasUnknownModelRevision(string op, FSharpOption<JsonObject> payloadOpt)
            {
                if (payloadOpt == null)
                {
                    return null;
                }
                JsonObject payload = payloadOpt.Value;
                bool extProjectLike = payload.ContainsKey("source") && payload["source"] is not null && !string.IsNullOrWhiteSpace(payload["source"].GetValue<string>());
                FSharpOption<string> hasRevision;
                if (payload.ContainsKey("modelRevision") && payload["modelRevision"] is not null)
                {
                    hasRevision = FSharpOption<string>.Some(payload["modelRevision"].GetValue<string>().Trim());
                }
                else if ((string.Equals(op, "melronor.project.get") || string.Equals(op, "melronor.project.inspect") || string.Equals(op, "melronor.model.get") || string.Equals(op, "melronor.artifact.export")) && payload.ContainsKey("revision") && payload["revision"] is not null)
                {
                    hasRevision = FSharpOption<string>.Some(payload["revision"].GetValue<string>().Trim());
                }
                else
                {
                    hasRevision = null;
                }
                if (hasRevision != null && !extProjectLike && !string.IsNullOrEmpty(hasRevision.Value))
                {
                    if (tryResolveRevisionSource(hasRevision.Value) == null)
                    {
                        return FSharpOption<string>.Some(hasRevision.Value);
                    }
                }
                return null;
            }

            internal Tuple<string, int> resolveRequestSourceInput(FSharpOption<JsonObject> payloadOpt)
            {
                int scanPeriodMs;
                if (payloadOpt != null && payloadOpt.Value.ContainsKey("scanPeriodMs") && payloadOpt.Value["scanPeriodMs"] is not null)
                {
                    try
                    {
                        scanPeriodMs = Math.Max(1, payloadOpt.Value["scanPeriodMs"].GetValue<int>());
                    }
                    catch (Exception)
                    {
                        scanPeriodMs = 10;
                    }
                }
                else
                {
                    scanPeriodMs = 10;
                }
                if (payloadOpt != null)
                {
                    JsonObject payload = payloadOpt.Value;
                    if (payload.ContainsKey("source") && payload["source"] is not null)
                    {
                        string s = payload["source"].GetValue<string>();
                        if (string.IsNullOrWhiteSpace(s))
                        {
                            throw new Ds2SyntaxException("HOST-E422_SOURCE_REQUIRED", "An explicit source must contain complete DSLText; omit it only when intentionally querying the active project.");
                        }
                        return new Tuple<string, int>(s, scanPeriodMs);
                    }
                    if (payload.ContainsKey("modelRevision") && payload["modelRevision"] is not null)
                    {
                        string mrev = payload["modelRevision"].GetValue<string>().Trim();
                        FSharpOption<Tuple<string, string, bool, bool>> resolved = tryResolveRevisionSource(mrev);
                        if (resolved == null)
                        {
                            throw new Ds2SyntaxException("HOST-E404_REVISION_NOT_FOUND", string.Format("Model revision '{0}' is unavailable; the active project was not substituted.", mrev));
                        }
                        return new Tuple<string, int>(resolved.Value.Item2, scanPeriodMs);
                    }
                }
                return new Tuple<string, int>(activeSource, scanPeriodMs);
            }

            internal string resolveExportRevisionLabel(FSharpOption<JsonObject> payloadOpt, string srcShaHex)
            {
                string shortSrcSha = srcShaHex.Substring(0, Math.Min(12, srcShaHex.Length));
                bool hasExplicitSource = payloadOpt != null && payloadOpt.Value.ContainsKey("source") && payloadOpt.Value["source"] is not null && !string.IsNullOrWhiteSpace(payloadOpt.Value["source"].GetValue<string>());
                FSharpOption<string> revisionArg;
                if (payloadOpt != null && payloadOpt.Value.ContainsKey("modelRevision") && payloadOpt.Value["modelRevision"] is not null && !string.IsNullOrWhiteSpace(payloadOpt.Value["modelRevision"].GetValue<string>()))
                {
                    revisionArg = FSharpOption<string>.Some(payloadOpt.Value["modelRevision"].GetValue<string>().Trim());
                }
                else if (payloadOpt != null && payloadOpt.Value.ContainsKey("revision") && payloadOpt.Value["revision"] is not null && !string.IsNullOrWhiteSpace(payloadOpt.Value["revision"].GetValue<string>()))
                {
                    revisionArg = FSharpOption<string>.Some(payloadOpt.Value["revision"].GetValue<string>().Trim());
                }
                else
                {
                    revisionArg = null;
                }
                if (revisionArg != null && !hasExplicitSource)
                {
                    string revArg = revisionArg.Value;
                    FSharpOption<Tuple<string, string, bool, bool>> resolved = tryResolveRevisionSource(revArg);
                    if (resolved != null)
                    {
                        return resolved.Value.Item1;
                    }
                    if (string.Equals(revArg, "latest") || string.Equals(revArg, "latest_head") || string.Equals(revArg, "stage_head"))
                    {
                        return revision;
                    }
                    return revArg;
                }
                if (hasExplicitSource)
                {
                    return "src-" + shortSrcSha;
                }
                return revision;
            }

            internal Tuple<bool, FSharpOption<string>, FSharpList<ElementUidEntry>, FSharpOption<JsonObject>> parseIncomingSdfMeta(FSharpOption<JsonObject> payloadOpt)
            {
                FSharpOption<JsonNode> metaObjOpt;
                if (payloadOpt != null && payloadOpt.Value.ContainsKey("meta") && payloadOpt.Value["meta"] is not null)
                {
                    metaObjOpt = FSharpOption<JsonNode>.Some(payloadOpt.Value["meta"]);
                }
                else if (payloadOpt != null && payloadOpt.Value.ContainsKey("sdfMeta") && payloadOpt.Value["sdfMeta"] is not null)
                {
                    metaObjOpt = FSharpOption<JsonNode>.Some(payloadOpt.Value["sdfMeta"]);
                }
                else
                {
                    metaObjOpt = null;
                }
                if (metaObjOpt == null)
                {
                    return new Tuple<bool, FSharpOption<string>, FSharpList<ElementUidEntry>, FSharpOption<JsonObject>>(false, null, FSharpList<ElementUidEntry>.Empty, null);
                }
                return parseSdfMetaJson(metaObjOpt, null);
            }
        }
    }
}
