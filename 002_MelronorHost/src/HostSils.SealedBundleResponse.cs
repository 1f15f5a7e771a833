/*
 * Turns a request's sealed-bundle reference into an HTTP-style status code and JSON reply, and
 * supplies small readers for request-body fields. ResolveSealedBundleResponse asks the host state
 * to resolve the bundle. It answers resolution failures and scan-period conflicts with REJECTED
 * objects and passes every other case to ValidateBundleRequest. The integer readers either return
 * a value, return None for an absent or null field, or throw InvalidOperationException with a
 * SILS_REQUEST_INVALID message. The four list helpers share one linear, ordinal search over an F#
 * string list.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using static Melronor.Host.HostStateModule;

namespace Melronor.Host
{
    public static partial class HostSils
    {
        /// <summary>
        /// Returns a pair of status code and JSON body. bundleRefOpt must be Some: a None option is
        /// null in .NET, and reading Value from it fails before any resolution happens.
        /// </summary>
        internal static Tuple<int, JsonObject> ResolveSealedBundleResponse(HostState state, FSharpOption<JsonNode> bundleRefOpt, FSharpOption<string> reqSourceOpt, FSharpList<PlantProgram> plants, FSharpOption<int> explicitPeriodOpt, int maxScans, int maxSampledFrames, string runId, string docKey, string entryRef, string termRef, FSharpOption<string> topExpectedArtifactShaOpt, FSharpOption<string> topExpectedCorePlanShaOpt, Unit unitVar)
        {
            {
                JsonNode bundleRef = bundleRefOpt.Value;
                // The error case carries, in order, the status code, the rejection code and the
                // message, which become the returned status and the body's code and message
                // fields.
                FSharpResult<Tuple<SealedPlcBundle, FSharpOption<string>>, Tuple<int, string, string>> rvelteria = state.TryResolveSealedPlcBundleWithPeriod(bundleRef, explicitPeriodOpt);
                if (rvelteria.IsError)
                {
                    Tuple<int, string, string> m = rvelteria.ErrorValue;
                    // bundleRef is deep-cloned because a JsonNode that already has a parent cannot
                    // be attached to a second object; the clone is detached and can be placed in
                    // the reply.
                    return Tuple.Create(m.Item1, record(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("status", JsonSerializer.SerializeToNode("REJECTED", (JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("code", JsonSerializer.SerializeToNode(m.Item2, (JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("bundleRef", bundleRef.DeepClone()), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("message", JsonSerializer.SerializeToNode(m.Item3, (JsonSerializerOptions)null)), FSharpList<Tuple<string, JsonNode>>.Empty))))));
                }
                else
                {
                    SealedPlcBundle sr = rvelteria.ResultValue.Item1;
                    FSharpOption<string> resProv = rvelteria.ResultValue.Item2;
                    // The requested period is used when present, otherwise the bundle's own
                    // period, so a mismatch can only come from an explicit request.
                    int period = OptionModule.DefaultValue<int>(sr.scanPeriodMs, explicitPeriodOpt);
                    // Example: a request for 20 ms against a bundle sealed at 10 ms gives 409 and
                    // the message "requested scanPeriodMs 20 differs from sealed bundle
                    // scanPeriodMs 10."
                    if (period != sr.scanPeriodMs)
                    {
                        int code = 409;
                        Tuple<string, JsonNode>[] tmp = new Tuple<string, JsonNode>[4];
                        tmp[0] = Tuple.Create("status", JsonSerializer.SerializeToNode("REJECTED", (JsonSerializerOptions)null));
                        tmp[1] = Tuple.Create("code", JsonSerializer.SerializeToNode("SILS_BUNDLE_PERIOD_MISMATCH", (JsonSerializerOptions)null));
                        tmp[2] = Tuple.Create("bundleRef", bundleRef.DeepClone());
                        string r = "message";
                        // The F# format is curried: the first Invoke fills in the requested period
                        // and the second fills in the sealed one, matching the order of the two %d
                        // slots.
                        FSharpFunc<int, FSharpFunc<int, string>> pf = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string>("SILS_BUNDLE_PERIOD_MISMATCH: requested scanPeriodMs %d differs from sealed bundle scanPeriodMs %d."));
                        int scanPeriodMs = period;
                        FSharpFunc<int, string> fmt = pf.Invoke(scanPeriodMs);
                        int scanPeriodMs2 = sr.scanPeriodMs;
                        tmp[3] = Tuple.Create(r, JsonSerializer.SerializeToNode(fmt.Invoke(scanPeriodMs2), (JsonSerializerOptions)null));
                        return Tuple.Create(code, record(ListModule.OfArray(tmp)));
                    }
                    else
                    {
                        // Here period equals sr.scanPeriodMs, and the optional provenance string
                        // returned by the resolver is passed along with the resolved bundle.
                        return ValidateBundleRequest(bundleRefOpt, reqSourceOpt, plants, maxScans, maxSampledFrames, runId, docKey, entryRef, termRef, topExpectedArtifactShaOpt, topExpectedCorePlanShaOpt, bundleRef, sr, resProv, period, unitVar);
                    }
                }
            }
        }
        /// <summary>
        /// Reads the field through text and parses it with NumberStyles.None, which accepts digits
        /// only. "42" gives 42, while "-1", "+1", " 7", "1,000" or a value above long.MaxValue fail
        /// to parse and throw with the key named in the message.
        /// </summary>
        internal static long RequireInt64(JsonObject body, string key)
        {
            long v;
            bool ok = long.TryParse(text(body, key), NumberStyles.None, (IFormatProvider)CultureInfo.InvariantCulture, out v);
            if (ok && v >= 0L)
            {
                return v;
            }
            else
            {
                string msg = "SILS_REQUEST_INVALID: " + key + " requires a nonnegative int64 decimal string";
                throw new InvalidOperationException(msg);
            }
        }
        internal static FSharpOption<long> ReadOptionalInt64(JsonObject body, string key)
        {
            // A missing key and an explicit JSON null both give None, since null is how F#
            // represents None. Any other value must pass RequireInt64, or the call throws.
            if (body.ContainsKey(key) && ((JsonNode)body)[key] != null)
            {
                return FSharpOption<long>.Some(RequireInt64(body, key));
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Unlike the int64 reader, this one reads the node directly as an int instead of parsing
        /// its text.
        /// </summary>
        internal static FSharpOption<int> ReadOptionalPositiveInt(JsonObject body, string k)
        {
            if (body.ContainsKey(k))
            {
                if (((JsonNode)body)[k] != null)
                {
                    JsonValue jv = ((JsonNode)body)[k] as JsonValue;
                    int i = 0;
                    // An object or array is not a JsonValue, so the cast yields null and the field
                    // is rejected. A value of 3 gives Some 3, while 0 or -2 throw.
                    if (!object.ReferenceEquals(jv, null) && jv.TryGetValue<int>(out i) && i >= 1)
                    {
                        return FSharpOption<int>.Some(i);
                    }
                    else
                    {
                        string msg = "SILS_REQUEST_INVALID: " + k + " positive integer required";
                        throw new InvalidOperationException(msg);
                    }
                }
            }
            // Reached when the key is absent or holds JSON null.
            return null;
        }
        /// <summary>
        /// Walks the cons cells up to the empty list, whose TailOrNull is null, comparing each head
        /// ordinally with name. Returns true on the first match, and false for an empty list or
        /// when nothing matches.
        /// </summary>
        internal static bool ListContainsName<T>(string name, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(name, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }
        /// <summary>
        /// Same ordinal linear search as ListContainsName.
        /// </summary>
        internal static bool ListContainsValue<T>(string name, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(name, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }
        /// <summary>
        /// Same ordinal linear search, here matching a file string.
        /// </summary>
        internal static bool ListContainsFile<T>(string file, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(file, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }
        /// <summary>
        /// Same ordinal linear search as ListContainsFile.
        /// </summary>
        internal static bool ListContainsEntry<T>(string file, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(file, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }
    }
}
