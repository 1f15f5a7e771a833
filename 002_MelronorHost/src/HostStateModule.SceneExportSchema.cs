/*
 * Builds the scene-3D HTML export for an example source, and provides small helpers that write
 * JSON schema and error objects. BuildScene3dExportResult parses and analyzes the source and stops
 * with a (code, message) error if any diagnostic passes the filter. Otherwise it lowers the
 * document to IR, serializes it, and builds an options object from the request payload, an
 * optional build-show node and an example binding. It then passes all of this to
 * BuildScene3dBuildShowExports. The other helpers edit JsonObjects in place, and the ListContains*
 * methods test whether a string is in an F# string list using ordinal comparison.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;

namespace Melronor.Host;

/// <summary>HostState 관련 동작을 구현한 모듈.</summary>
public static partial class HostStateModule
{
    /// <summary>
    /// Returns either the export result or an Error tuple of (error code, "diagCode: message").
    /// Payload values are deep-cloned before they are attached. A System.Text.Json node can have
    /// only one parent, so attaching a payload child directly would fail while it still belongs to
    /// the payload.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<string, string>> BuildScene3dExportResult(HostState @this, FSharpOption<JsonObject> payloadOpt, string lang, string exId, string exSrc, FSharpOption<JsonNode> buildShowNodeOpt)
    {
        Tuple<SdfDocument, FSharpList<Diagnostic>> tuple = CoreEngine.parseAndAnalyzeDs2(exSrc);
        SdfDocument item = tuple.Item1;
        FSharpList<Diagnostic> item2 = tuple.Item2;
        // Keeps only the diagnostics accepted by DiagnosticFilters.Instance. Diagnostics it
        // rejects do not block the export.
        FSharpList<Diagnostic> exErrors = ListModule.Filter<Diagnostic>(DiagnosticFilters.Instance, item2);
        // Only the first kept diagnostic is reported. With two kept diagnostics, the message is
        // built from the head's Code and Message, as "code: message".
        if (!exErrors.IsEmpty)
        {
            string defaultCode = "HOST-E422_STATIC_VALIDATION_FAILED";
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(Tuple.Create(defaultCode, PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("%s: %s")).Invoke(ListModule.Head<Diagnostic>(exErrors).Code).Invoke(ListModule.Head<Diagnostic>(exErrors).Message)));
        }

        Melronor.Ir.ControlProjectIr exIr = IrLowering.lowerSdfToIr(item, 10);
        JsonObject exResult = HostSerializers.sdfToEnrichedJsonNode(exSrc, item, exIr);
        JsonObject exOpts = new JsonObject();
        // Only the exact, case-sensitive string "en" selects English. "EN", null or any other
        // value falls back to "ko".
        exOpts["language"] = string.Equals(lang, "en") ? "en" : "ko";
        FSharpOption<string> aspectPresetOpt = HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("aspectPreset", FSharpList<string>.Empty));
        if (aspectPresetOpt != null)
        {
            string ap = aspectPresetOpt.Value;
            exOpts["aspectPreset"] = ap;
        }

        if (payloadOpt != null)
        {
            JsonObject _p = payloadOpt.Value;
            // These four payload keys are copied as-is into the top level of the options object.
            FSharpList<string> binOpt_bind_k__ = FSharpList<string>.Cons("width", FSharpList<string>.Cons("height", FSharpList<string>.Cons("durationSeconds", FSharpList<string>.Cons("bpm", FSharpList<string>.Empty))));
            // Loops over an F# list. The empty list's TailOrNull is null, so the body runs once
            // per element, and the list variable is reassigned to its tail at the end of each
            // pass.
            for (FSharpList<string> tmp_bind_k__ = binOpt_bind_k__.TailOrNull; tmp_bind_k__ != null; tmp_bind_k__ = binOpt_bind_k__.TailOrNull)
            {
                string k = binOpt_bind_k__.HeadOrDefault;
                JsonNode _v = _p[k];
                // The JsonObject indexer returns null both for a missing key and for an explicit
                // JSON null, so neither case is copied.
                if (_v != null)
                {
                    exOpts[k] = _p[k].DeepClone();
                }

                binOpt_bind_k__ = tmp_bind_k__;
            }
        }

        if (buildShowNodeOpt != null)
        {
            JsonNode _bsOpt_ = buildShowNodeOpt.Value;
            // A build-show value that is not a JSON object, such as an array or a string, is
            // ignored.
            if (_bsOpt_ is JsonObject)
            {
                JsonObject _bs = (JsonObject)_bsOpt_;
                exOpts["buildShow"] = _bs.DeepClone();
            }
        }

        // This runs after buildShow has been copied, so these two payload keys are merged into
        // that copy rather than replacing it.
        if (payloadOpt != null)
        {
            JsonObject _p = payloadOpt.Value;
            FSharpList<string> binOpt_bind_k__ = FSharpList<string>.Cons("cleanShortsMode", FSharpList<string>.Cons("subPartAssembly", FSharpList<string>.Empty));
            for (FSharpList<string> tmp_bind_k__ = binOpt_bind_k__.TailOrNull; tmp_bind_k__ != null; tmp_bind_k__ = binOpt_bind_k__.TailOrNull)
            {
                string k = binOpt_bind_k__.HeadOrDefault;
                JsonNode _v = _p[k];
                if (_v != null)
                {
                    JsonObject cfgObj = GetOrCreateBuildShow(exOpts, null);
                    JsonNode _c = cfgObj[k];
                    // A value already in the build-show object wins. For example, if
                    // buildShowNodeOpt already sets cleanShortsMode, the payload's cleanShortsMode
                    // is dropped.
                    if (_c == null)
                    {
                        cfgObj[k] = _p[k].DeepClone();
                    }
                }

                binOpt_bind_k__ = tmp_bind_k__;
            }
        }

        // The example binding is attached without DeepClone, so the returned node becomes a child
        // of exOpts.
        Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> exTwinOpt = LoadExampleBinding(@this, lang, exId);
        if (exTwinOpt != null)
        {
            JsonObject _tbV = exTwinOpt.Value;
            exOpts["twinBinding"] = _tbV;
        }

        JsonObject exBuildShowExportPayload = new JsonObject();
        exBuildShowExportPayload["options"] = exOpts;
        // includeHtml is read only when a payload exists, and it sits beside options rather than
        // inside it.
        JsonObject _p_ = payloadOpt == null ? null : payloadOpt.Value;
        JsonNode include = _p_ is null ? null : _p_["includeHtml"];
        if (include != null)
        {
            exBuildShowExportPayload["includeHtml"] = include.DeepClone();
        }

        // The export is requested in one format only, scene3d-build-html.
        FSharpList<string> formatsAll = FSharpList<string>.Cons("scene3d-build-html", FSharpList<string>.Empty);
        return @this.BuildScene3dBuildShowExports(exSrc, item, exIr, exResult.AsObject(), formatsAll, FSharpOption<JsonObject>.Some(exBuildShowExportPayload));
    }

    /// <summary>
    /// Walks the list and compares l with each element using ordinal, case-sensitive comparison. It
    /// returns true on the first match and false once the empty list is reached, so an empty list
    /// always gives false. The loop replaces recursion by reassigning the parameters and
    /// continuing.
    /// </summary>
    internal static bool ListContainsKey<T>(string l, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            else
            {
                FSharpList<string> _arg1 = xs1;
                FSharpList<string> tail = _arg1.TailOrNull;
                string h = _arg1.HeadOrDefault;
                if (global::System.StringComparer.Ordinal.Compare(l, h) == 0)
                {
                    return true;
                }
                else
                {
                    string l_ = l;
                    T e_ = e;
                    FSharpList<string> xs1_ = tail;
                    e = e_;
                    l = l_;
                    xs1 = xs1_;
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Same ordinal membership walk as ListContainsKey. For example, "a" in ["A"; "a"] fails on the
    /// first element and matches on the second.
    /// </summary>
    internal static bool ListContainsName<T>(string l, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            else
            {
                FSharpList<string> _arg1 = xs1;
                FSharpList<string> tail = _arg1.TailOrNull;
                string h = _arg1.HeadOrDefault;
                if (global::System.StringComparer.Ordinal.Compare(l, h) == 0)
                {
                    return true;
                }
                else
                {
                    string l_ = l;
                    T e_ = e;
                    FSharpList<string> xs1_ = tail;
                    e = e_;
                    l = l_;
                    xs1 = xs1_;
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Enriches errObj in place with details from the diagnostics that
    /// CoreEngine.syntaxExceptionToDiagnostics derives from code and msg, using the payload's
    /// source text.
    /// </summary>
    internal static void WriteDiagnosticError(FSharpOption<JsonObject> payloadOpt, string msg, string code, JsonObject errObj, Microsoft.FSharp.Core.Unit unitVar)
    {
        string _source__ = "";
        // The source is read only when the payload has a non-null "source" entry. Otherwise it
        // stays empty.
        if (payloadOpt != null && payloadOpt.Value.ContainsKey("source") && payloadOpt.Value["source"] != null)
        {
            // GetValue<string> throws when the node is not a string, for example a number. In that
            // case the source also falls back to empty.
            try
            {
                _source__ = payloadOpt.Value["source"].GetValue<string>();
            }
            catch (Exception)
            {
                _source__ = "";
            }
        }

        string source = _source__;
        FSharpList<Diagnostic> diags = CoreEngine.syntaxExceptionToDiagnostics(source, code, msg);
        // When no diagnostics come back, errObj is left unchanged.
        if (!diags.IsEmpty)
        {
            FSharpList<Diagnostic> binV_ = diags;
            Diagnostic d = ListModule.Head<Diagnostic>(binV_);
            // The scalar fields come from the first diagnostic only. errorCount and the serialized
            // array cover all of them, so three diagnostics give errorCount 3.
            errObj["diagCode"] = d.Code;
            errObj["severity"] = d.Severity;
            errObj["path"] = d.Path;
            errObj["line"] = d.Line;
            errObj["column"] = d.Column;
            errObj["endLine"] = d.EndLine;
            errObj["endColumn"] = d.EndColumn;
            errObj["fixHint"] = d.FixHint;
            errObj["errorCount"] = diags.Length;
            errObj["diagnostics"] = HostSerializers.serializeDiagnosticsArray(diags);
        }
    }

    /// <summary>
    /// Replaces any existing "error" on resp with a JSON-RPC style error object.
    /// </summary>
    internal static void WriteInvalidParamsError(JsonObject resp, string message)
    {
        JsonObject errorObj = new JsonObject();
        // -32602 is the JSON-RPC 2.0 code for invalid method parameters.
        errorObj["code"] = -32602;
        errorObj["message"] = message;
        JsonObject _gsnr_errData1 = new JsonObject();
        // The data block points the caller to the call returned by HostMcpSpecs.mcpStartCall,
        // together with a fixed purpose tag.
        _gsnr_errData1["nextCall"] = HostMcpSpecs.mcpStartCall();
        _gsnr_errData1["purpose"] = "GET_OFFICIAL_REFERENCE_EXAMPLE_NOT_RETRY_ORIGINAL_TASK";
        errorObj["data"] = _gsnr_errData1;
        resp["error"] = errorObj;
    }

    /// <summary>
    /// Ordinal membership test of methodName against the list, with the same walk and empty-list
    /// result as ListContainsKey.
    /// </summary>
    internal static bool ListContainsMethod<T>(string methodName, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            else
            {
                FSharpList<string> _arg1 = xs1;
                FSharpList<string> tail = _arg1.TailOrNull;
                string h = _arg1.HeadOrDefault;
                if (global::System.StringComparer.Ordinal.Compare(methodName, h) == 0)
                {
                    return true;
                }
                else
                {
                    string methodName_ = methodName;
                    T e_ = e;
                    FSharpList<string> xs1_ = tail;
                    e = e_;
                    methodName = methodName_;
                    xs1 = xs1_;
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Creates a minimal schema fragment holding only a type and a description. Callers add enum or
    /// items entries afterwards.
    /// </summary>
    internal static JsonObject CreateSchemaNode(string tStr, string descStr)
    {
        JsonObject o = new JsonObject();
        o["type"] = tStr;
        o["description"] = descStr;
        return o;
    }

    /// <summary>
    /// Writes an anyOf array containing one single-key required clause per key, so the schema
    /// accepts an object that has at least one of the keys. For example, ["a"; "b"] gives
    /// [{"required":["a"]},{"required":["b"]}].
    /// </summary>
    internal static void SetAnyOfRequired(JsonObject schema, FSharpList<string> keys)
    {
        JsonArray anyOfArr = new JsonArray();
        FSharpList<string> binV_ = keys;
        for (FSharpList<string> tmp_binV_bind_k__ = binV_.TailOrNull; tmp_binV_bind_k__ != null; tmp_binV_bind_k__ = binV_.TailOrNull)
        {
            string k = binV_.HeadOrDefault;
            JsonObject anyOfItem = new JsonObject();
            JsonObject requiredObj = anyOfItem;
            JsonArray _gsnr_arr0 = new JsonArray(new JsonNode[] { k });
            requiredObj["required"] = _gsnr_arr0;
            anyOfArr.Add(anyOfItem);
            binV_ = tmp_binV_bind_k__;
        }

        // Any existing anyOf on the schema is replaced, not extended.
        schema["anyOf"] = anyOfArr;
    }

    /// <summary>
    /// Ordinal membership test of value against the list, with the same walk and empty-list result
    /// as ListContainsKey.
    /// </summary>
    internal static bool ListContainsValue<T>(string value, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            else
            {
                FSharpList<string> _arg1 = xs1;
                FSharpList<string> tail = _arg1.TailOrNull;
                string h = _arg1.HeadOrDefault;
                if (global::System.StringComparer.Ordinal.Compare(value, h) == 0)
                {
                    return true;
                }
                else
                {
                    string value_ = value;
                    T e_ = e;
                    FSharpList<string> xs1_ = tail;
                    e = e_;
                    value = value_;
                    xs1 = xs1_;
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Ordinal membership test of value against the list, with the same walk and empty-list result
    /// as ListContainsKey.
    /// </summary>
    internal static bool ListContainsItem<T>(string value, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            else
            {
                FSharpList<string> _arg1 = xs1;
                FSharpList<string> tail = _arg1.TailOrNull;
                string h = _arg1.HeadOrDefault;
                if (global::System.StringComparer.Ordinal.Compare(value, h) == 0)
                {
                    return true;
                }
                else
                {
                    string value_ = value;
                    T e_ = e;
                    FSharpList<string> xs1_ = tail;
                    e = e_;
                    value = value_;
                    xs1 = xs1_;
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Adds a property schema under k only when k is absent, so the first registration of a key
    /// wins and later calls with the same key change nothing.
    /// </summary>
    internal static void AddSchemaProperty(JsonObject props, string k, string t, string d, FSharpOption<FSharpList<string>> enumOpt, FSharpOption<string> itemTypeOpt)
    {
        if (!props.ContainsKey(k))
        {
            JsonObject o = CreateSchemaNode(t, d);
            if (enumOpt != null)
            {
                FSharpList<string> allowed = enumOpt.Value;
                JsonArray arr = new JsonArray();
                // Copies the allowed values into a JSON enum array in list order.
                for (FSharpList<string> tmp_bind_n_ = allowed.TailOrNull; tmp_bind_n_ != null; tmp_bind_n_ = allowed.TailOrNull)
                {
                    string x = allowed.HeadOrDefault;
                    arr.Add(x);
                    allowed = tmp_bind_n_;
                }

                o["enum"] = arr;
            }

            // When an item type is given, an items schema is added with just that type, which is
            // how an array property's element type is described.
            if (itemTypeOpt != null)
            {
                string it = itemTypeOpt.Value;
                JsonObject itemsSchema = new JsonObject();
                itemsSchema["type"] = it;
                o["items"] = itemsSchema;
            }

            props[k] = o;
        }
    }

    /// <summary>
    /// Trims the response's result object in place. slimResp must already hold an object under
    /// "result", because AsObject fails on a missing or non-object value.
    /// </summary>
    internal static void StripInlineBundles(JsonObject slimResp, Microsoft.FSharp.Core.Unit unitVar)
    {
        JsonObject slimResult = slimResp["result"].AsObject();
        if (slimResult.ContainsKey("manifest"))
        {
            JsonNode _mV = slimResult["manifest"];
            // Each manifest is processed only when it is a JSON object. The items and artifacts
            // arrays are each handed to SlimArtifactArray when present.
            if (_mV is JsonObject)
            {
                JsonObject manifest = slimResult["manifest"].AsObject();
                if (manifest.ContainsKey("items"))
                {
                    SlimArtifactArray(manifest["items"]);
                }

                if (manifest.ContainsKey("artifacts"))
                {
                    SlimArtifactArray(manifest["artifacts"]);
                }
            }
        }

        if (slimResult.ContainsKey("artifactManifest"))
        {
            JsonNode _amV = slimResult["artifactManifest"];
            if (_amV is JsonObject)
            {
                JsonObject artifactManifest = slimResult["artifactManifest"].AsObject();
                if (artifactManifest.ContainsKey("artifacts"))
                {
                    SlimArtifactArray(artifactManifest["artifacts"]);
                }
            }
        }

        bool removedInline = false;
        // Deletes up to thirteen inline payload keys from the result. Keys that are absent are
        // simply skipped.
        FSharpList<string> binV_ = FSharpList<string>.Cons("sdf", FSharpList<string>.Cons("stCode", FSharpList<string>.Cons("plcopenXml", FSharpList<string>.Cons("siemensSclCode", FSharpList<string>.Cons("lsXg5000Bundle", FSharpList<string>.Cons("siemensOpennessBundle", FSharpList<string>.Cons("xgiUserFbBundle", FSharpList<string>.Cons("tiaUserFbBundle", FSharpList<string>.Cons("gxw3UserFbBundle", FSharpList<string>.Cons("l5xAoiBundle", FSharpList<string>.Cons("sysmacUserFbBundle", FSharpList<string>.Cons("codesysUserFbBundle", FSharpList<string>.Cons("twincatUserFbBundle", FSharpList<string>.Empty)))))))))))));
        for (FSharpList<string> tmp_binV_bind_k__ = binV_.TailOrNull; tmp_binV_bind_k__ != null; tmp_binV_bind_k__ = binV_.TailOrNull)
        {
            string k = binV_.HeadOrDefault;
            if (slimResult.Remove(k))
            {
                removedInline = true;
            }

            binV_ = tmp_binV_bind_k__;
        }

        // The marker is added only when at least one key was actually removed. If nothing was
        // removed, the result keeps no flag.
        if (removedInline)
        {
            slimResult["inlineBundlesInStructuredContent"] = true;
        }
    }
}
