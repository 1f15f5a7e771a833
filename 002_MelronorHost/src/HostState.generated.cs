/*
 * Builds the tool catalogue that the host advertises over MCP, as a JSON object whose single
 * "tools" array holds one entry per spec returned by HostMcpSpecs.visibleMcpToolSpecs for the
 * current isRemoteHttp and isVerifiedHttpOwner flags. For each spec the loop builds a name, a
 * description, an input schema, an output schema and annotations, in that order. The useSlimWebMcp
 * and zrOptIn flags decide which description overrides, required lists, hidden arguments and extra
 * shorthand properties apply. Recovery tools take both schemas from HostEvdazaContracts rather
 * than from the spec, and every finished input schema is passed to the shared OperationApplier
 * before it is attached.
 */
namespace Melronor.Host;

using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class HostStateModule
{
    internal sealed partial class SessionOptions
    {
        /// <summary>
        /// The string parameter is never read; the output depends only on the instance flags and on
        /// the spec tables, so each call rebuilds the whole catalogue from scratch.
        /// </summary>
        internal JsonObject Invoke(string ignored)
        {
            // The same applier instance is invoked once per tool near the end of the loop, after
            // that tool's input schema is fully built.
            var applier = OperationApplier.Instance;
            var arr = new JsonArray();
            // Tools appear in the array in the order the spec sequence yields them.
            foreach (var spec in HostMcpSpecs.visibleMcpToolSpecs(isRemoteHttp, isVerifiedHttpOwner))
            {
                var t = new JsonObject();
                t["name"] = JsonValue.Create(spec.NameValue);
                // The empty property pattern matches only a non-null option, and F# None is null
                // in C#, so only aliased specs get a note; an alias of "melronor.compile" gives "
                // (Scenario alias of melronor.compile)".
                var aliasNote = spec.AliasOfValue switch
                {
                    { } a => $" (Scenario alias of {a.Value})",
                    _ => ""
                };
                string toolDescription;
                // Description overrides apply only when useSlimWebMcp is set. string.Equals here
                // is an ordinal, case-sensitive match, so a name differing only in case falls
                // through to the spec's own text.
                if (useSlimWebMcp && string.Equals(spec.NameValue, "melronor.start"))
                {
                    toolDescription = "START HERE on this public read-only DS Studio MCP: call with {} or an optional goal (max 500 chars) and languageVersion ('ds2/v2' default or 'ds2/v1'). Returns an official starter .ds2 example, reference metadata, and next read-only lookup steps; actual .ds2 compilation, verification, and PLC conversion run locally in DS Studio (/play) or Local MCP rather than uploading customer code. Use first to orient on docs, examples, and 3D library tools; use melronor.ping for bare health checks or melronor.examples.list to browse all starter examples.";
                }
                else if (useSlimWebMcp && string.Equals(spec.NameValue, "docs_read"))
                {
                    // The appended sentence documents the behaviour that the empty required list
                    // set further down allows on the slim endpoint.
                    toolDescription = spec.DescriptionValue + " Omitting document_id on public /mcp returns default DS2-SPEC-V2.0 starter guide 'AI-ST-KIT' (summary) with fallback=true.";
                }
                else if (useSlimWebMcp && string.Equals(spec.NameValue, "melronor.examples.get"))
                {
                    toolDescription = spec.DescriptionValue + " Omitting id on public /mcp returns default ds2/v2 starter example 'st-conditions-v2' with fallback=true.";
                }
                else if (useSlimWebMcp && zrOptIn && string.Equals(spec.NameValue, "melronor.artifact.export"))
                {
                    // This override needs zrOptIn as well as useSlimWebMcp; without zrOptIn the
                    // export tool keeps its plain spec description.
                    toolDescription = spec.DescriptionValue + " [zero-retention opt-in] Limited on public HTTP to stateless 3D Build Show / Twin HTML targets ('scene3d-build-html', 'scene3d-build-zip', 'scene3d-html', 'scene3d-html-zip'); 0 bytes retained on disk.";
                }
                else
                {
                    toolDescription = spec.DescriptionValue;
                }
                string desc;
                // Remote HTTP clients see only the description plus alias note. Other channels get
                // a bracketed prefix, so an effect of "write" becomes "[WRITE | F# Core Spine |
                // …]" with channelName filling the last slot.
                if (isRemoteHttp)
                {
                    desc = $"{toolDescription}{aliasNote}";
                }
                else
                {
                    desc = $"[{spec.EffectValue.ToUpperInvariant()} | F# Core Spine | {channelName}] {toolDescription}{aliasNote}";
                }
                t["description"] = JsonValue.Create(desc);

                var schema = new JsonObject();
                schema["type"] = JsonValue.Create("object");
                // With additionalProperties false, any argument not listed under "properties"
                // falls outside the schema, which is how the arguments skipped in the loop below
                // are kept out of the advertised shape.
                schema["additionalProperties"] = JsonValue.Create(false);
                var reqArr = new JsonArray();
                // reqArr is always built but is used only by the final else branch; every other
                // branch discards it.
                foreach (var r in spec.RequiredArgsValue) { reqArr.Add(JsonValue.Create(r)); }

                // The slim branch is tested first, so on the slim endpoint the docs and examples
                // tools get an empty required list and never reach the alternative-key branches
                // below.
                if (useSlimWebMcp && (string.Equals(spec.NameValue, "docs_read") || string.Equals(spec.NameValue, "melronor.docs.read") || string.Equals(spec.NameValue, "melronor.examples.get")))
                {
                    schema["required"] = new JsonArray();
                }
                else if (string.Equals(spec.NameValue, "docs_read") || string.Equals(spec.NameValue, "melronor.docs.read"))
                {
                    // Outside the slim endpoint, the docs readers receive ten alternative key
                    // spellings through SetAnyOfRequired instead of the spec's own required list.
                    SetAnyOfRequired(
                        schema,
                        FSharpList<string>.Cons(
                            "document_id",
                            FSharpList<string>.Cons(
                                "documentId",
                                FSharpList<string>.Cons(
                                    "docId",
                                    FSharpList<string>.Cons(
                                        "id",
                                        FSharpList<string>.Cons(
                                            "doc_id",
                                            FSharpList<string>.Cons(
                                                "name",
                                                FSharpList<string>.Cons(
                                                    "document",
                                                    FSharpList<string>.Cons(
                                                        "path",
                                                        FSharpList<string>.Cons(
                                                            "file",
                                                            FSharpList<string>.Cons("title", FSharpList<string>.Empty)))))))))));
                }
                else if (string.Equals(spec.NameValue, "melronor.examples.get"))
                {
                    // Thirteen alternative keys are offered for example lookup, from "id" through
                    // "q".
                    SetAnyOfRequired(
                        schema,
                        FSharpList<string>.Cons(
                            "id",
                            FSharpList<string>.Cons(
                                "exampleId",
                                FSharpList<string>.Cons(
                                    "key",
                                    FSharpList<string>.Cons(
                                        "filename",
                                        FSharpList<string>.Cons(
                                            "example_id",
                                            FSharpList<string>.Cons(
                                                "name",
                                                FSharpList<string>.Cons(
                                                    "example",
                                                    FSharpList<string>.Cons(
                                                        "example_name",
                                                        FSharpList<string>.Cons(
                                                            "path",
                                                            FSharpList<string>.Cons(
                                                                "target",
                                                                FSharpList<string>.Cons(
                                                                    "file",
                                                                    FSharpList<string>.Cons(
                                                                        "query",
                                                                        FSharpList<string>.Cons("q", FSharpList<string>.Empty))))))))))))));
                }
                else if (spec.NameValue == "melronor.library.download" || spec.NameValue == "lib3d.assets.download_info")
                {
                    // No slim branch precedes this one, so these two library tools receive the
                    // five id spellings on every channel.
                    SetAnyOfRequired(
                        schema,
                        FSharpList<string>.Cons(
                            "id",
                            FSharpList<string>.Cons(
                                "assetTypeId",
                                FSharpList<string>.Cons(
                                    "asset_type_id",
                                    FSharpList<string>.Cons(
                                        "modelId",
                                        FSharpList<string>.Cons("model_id", FSharpList<string>.Empty))))));
                }
                else if (useSlimWebMcp && zrOptIn && string.Equals(spec.NameValue, "melronor.artifact.export"))
                {
                    // Only export gets "source" and "targets" as required, and only with both
                    // flags set; without them export falls to the spec's required list.
                    schema["required"] = new JsonArray(JsonValue.Create("source"), JsonValue.Create("targets"));
                }
                else if (useSlimWebMcp && zrOptIn && (string.Equals(spec.NameValue, "melronor.compile") || string.Equals(spec.NameValue, "melronor.lint") || string.Equals(spec.NameValue, "melronor.verify.run") || string.Equals(spec.NameValue, "melronor.scene.render")))
                {
                    // These four tools are reduced to requiring "source" alone under the same two
                    // flags.
                    schema["required"] = new JsonArray(JsonValue.Create("source"));
                }
                else
                {
                    schema["required"] = reqArr;
                }
                FSharpSet<string> exportAllowedArgs;
                // Despite its name, exportAllowedArgs holds arguments removed from the schema.
                // With both flags, export loses eight, verify.run five and compile, lint and
                // scene.render three; every other tool, and every tool without both flags, loses
                // none.
                if (useSlimWebMcp && zrOptIn)
                {
                    exportAllowedArgs = string.Equals(spec.NameValue, "melronor.artifact.export")
                        ? SetModule.OfList(FSharpList<string>.Cons("async", FSharpList<string>.Cons("idempotency_key", FSharpList<string>.Cons("idempotencyKey", FSharpList<string>.Cons("revision", FSharpList<string>.Cons("modelRevision", FSharpList<string>.Cons("grafcetOptions", FSharpList<string>.Cons("dppOptions", FSharpList<string>.Cons("targetProfile", FSharpList<string>.Empty)))))))))
                        : string.Equals(spec.NameValue, "melronor.verify.run")
                            ? SetModule.OfList(FSharpList<string>.Cons("idempotency_key", FSharpList<string>.Cons("idempotencyKey", FSharpList<string>.Cons("async", FSharpList<string>.Cons("jobId", FSharpList<string>.Cons("modelRevision", FSharpList<string>.Empty))))))
                            : string.Equals(spec.NameValue, "melronor.compile") || string.Equals(spec.NameValue, "melronor.lint") || string.Equals(spec.NameValue, "melronor.scene.render")
                                ? SetModule.OfList(FSharpList<string>.Cons("idempotency_key", FSharpList<string>.Cons("idempotencyKey", FSharpList<string>.Cons("modelRevision", FSharpList<string>.Empty))))
                                : SetModule.Empty<string>();
                }
                else
                {
                    // An empty set makes the skip test in the loop below always false.
                    exportAllowedArgs = SetModule.Empty<string>();
                }
                var props = new JsonObject();
                foreach (var arg in spec.AllowedArgsValue)
                {
                    // Each allowed argument is a tuple of name, JSON type and description, read
                    // here as Item1, Item2 and Item3.
                    var argName = arg.Item1;
                    var argDesc = arg.Item3;
                    if (exportAllowedArgs.Contains(argName))
                    {
                        // Skipped arguments never reach props, so with additionalProperties false
                        // they drop out of the advertised schema entirely.
                        continue;
                    }
                    // CreateSchemaNode turns the type and description into the node that the later
                    // steps keep adding keywords to.
                    var f = CreateSchemaNode(arg.Item2, argDesc);
                    if (spec.NameValue == "melronor.start" && string.Equals(argName, "goal"))
                    {
                        // The cap of 500 matches the limit stated in the public melronor.start
                        // description.
                        f["maxLength"] = JsonValue.Create(500);
                    }
                    else if ((spec.NameValue == "melronor.library.get" || spec.NameValue == "lib3d.assets.get") && argName == "id")
                    {
                        // Only one example branch can fire per argument because the checks form a
                        // single else-if chain keyed on tool and argument name.
                        f["examples"] = new JsonArray(JsonValue.Create("a01-01-six-axis-robot"), JsonValue.Create("b01-01-belt-conveyor"));
                    }
                    else if (spec.NameValue == "melronor.examples.get" && argName == "id")
                    {
                        f["examples"] = new JsonArray(JsonValue.Create("tutorial-basic"), JsonValue.Create("st-conditions-v2"));
                    }
                    else if ((spec.NameValue == "docs_read" || spec.NameValue == "melronor.docs.read") && argName == "document_id")
                    {
                        f["examples"] = new JsonArray(JsonValue.Create("AI-ST-KIT"), JsonValue.Create("SPEC-00"), JsonValue.Create("STUDIO-3D-KIT"));
                    }
                    else if (spec.NameValue == "melronor.plc.formats" && argName == "vendor")
                    {
                        f["examples"] = new JsonArray(JsonValue.Create("ls"));
                    }
                    else if (spec.NameValue == "melronor.plc.formats" && argName == "extension")
                    {
                        f["examples"] = new JsonArray(JsonValue.Create(".xgwx"));
                    }

                    // Enum values come from a separate spec table keyed on tool and argument, so
                    // any argument, including ones that just received examples, can also gain an
                    // enum.
                    var enumOpt = HostMcpSpecs.enumValuesForArg(spec.NameValue, argName);
                    switch (enumOpt)
                    {
                        // The type pattern rejects null, so only Some matches; with None the node
                        // is left without "enum".
                        case FSharpOption<FSharpList<string>> eo when eo is not null:
                            var eList = eo.Value;
                            var arrEnum = new JsonArray();
                            foreach (var ee in eList) { arrEnum.Add(JsonValue.Create(ee)); }
                            f["enum"] = arrEnum;
                            break;
                    }
                    // An "items" key already on the node is left as it is; otherwise the spec
                    // table supplies the item schema.
                    if (arg.Item2 == "array" && !f.ContainsKey("items"))
                    {
                        var items = HostMcpSpecs.arrayItemsSchemaForArg(spec.NameValue, argName);
                        // For export targets under both flags, the description is replaced and the
                        // item schema is narrowed to the zero-retention target list before it is
                        // attached.
                        if (useSlimWebMcp && zrOptIn && string.Equals(spec.NameValue, "melronor.artifact.export") && string.Equals(argName, "targets"))
                        {
                            f["description"] = JsonValue.Create("Permitted 3D zero-retention export targets on public HTTP: ['scene3d-build-html', 'scene3d-build-zip', 'scene3d-html', 'scene3d-html-zip']. Non-3D targets (plc, aasx, sdf) remain rejected with PRIVACY-E403_CLIENT_EXECUTION_REQUIRED.");
                            var itemEnumArr = new JsonArray();
                            foreach (var ie in HostPrivacy.zeroRetention3dExportTargetsList)
                            {
                                itemEnumArr.Add(JsonValue.Create(ie));
                            }
                            // This writes into the node returned by arrayItemsSchemaForArg, and
                            // that same node is then stored as "items".
                            items["enum"] = itemEnumArr;
                        }
                        f["items"] = items;
                    }
                    // The coilRungs argument of these three tools is given an additionalProperties
                    // schema in which each property value is an array of exactly three-item
                    // arrays.
                    if ((spec.NameValue == "melronor.evdaza.preselect" || spec.NameValue == "melronor.import.lift" || spec.NameValue == "melronor.model.import") && argName == "coilRungs")
                    {
                        var itemsNullable = new JsonObject();
                        var itemTypes = new JsonArray();
                        itemTypes.Add(JsonValue.Create("string"));
                        itemTypes.Add(JsonValue.Create("null"));
                        itemsNullable["type"] = itemTypes;

                        var objBranch = new JsonObject();
                        objBranch["type"] = JsonValue.Create("string");

                        var condObj = new JsonObject();
                        condObj["type"] = JsonValue.Create("object");
                        condObj["description"] = JsonValue.Create("condDict AST object with type/op (Var, NegVar, Rising, And, Or, etc.)");

                        var prefixArr = new JsonArray();
                        prefixArr.Add(objBranch);
                        prefixArr.Add(condObj);
                        // Positional order matters: slot one is a string, slot two an object
                        // condition, slot three a string or null.
                        prefixArr.Add(itemsNullable);

                        var listAnyOfArr = new JsonArray();
                        var textSer = new JsonObject();
                        textSer["type"] = JsonValue.Create("string");
                        listAnyOfArr.Add(textSer);

                        var astObj = new JsonObject();
                        astObj["type"] = JsonValue.Create("object");
                        listAnyOfArr.Add(astObj);

                        var nullRung = new JsonObject();
                        nullRung["type"] = JsonValue.Create("null");
                        listAnyOfArr.Add(nullRung);

                        var anyOfWrapper = new JsonObject();
                        anyOfWrapper["anyOf"] = listAnyOfArr;

                        // minItems and maxItems of 3 fix each rung at a triple, for example ["rung
                        // text", {…}, null].
                        var rungTriplet = new JsonObject();
                        rungTriplet["type"] = JsonValue.Create("array");
                        rungTriplet["minItems"] = JsonValue.Create(3);
                        rungTriplet["maxItems"] = JsonValue.Create(3);
                        rungTriplet["prefixItems"] = prefixArr;
                        rungTriplet["items"] = anyOfWrapper;

                        var outerArr = new JsonObject();
                        outerArr["type"] = JsonValue.Create("array");
                        outerArr["items"] = rungTriplet;

                        // Setting additionalProperties rather than properties means every key the
                        // caller supplies under coilRungs must follow this rung-list shape.
                        f["additionalProperties"] = outerArr;
                    }
                    // The node is stored before decorateProbeArgument runs; because props holds
                    // this same JsonObject, anything the decorator adds to f still appears in the
                    // output.
                    props[argName] = f;
                    HostIntake.decorateProbeArgument(spec.NameValue, argName, f);
                }
                // Under both flags the export schema gains twelve top-level Build Show shorthand
                // properties after the spec arguments.
                if (useSlimWebMcp && zrOptIn && string.Equals(spec.NameValue, "melronor.artifact.export"))
                {
                    AddSchemaProperty(
                        props,
                        "preferGlbAssets",
                        "boolean",
                        "Top-level Build Show shorthand: embed real mounted Lib3D GLB binaries when available",
                        null,
                        null);
                    // The fifth argument carries an enum list, here three aspect presets; calls
                    // passing null for it add no enum.
                    AddSchemaProperty(
                        props,
                        "aspectPreset",
                        "string",
                        "Top-level Build Show shorthand: viewport preset ('landscape-16x9' | 'shorts-9x16' | 'square-1x1')",
                        FSharpOption<FSharpList<string>>.Some(FSharpList<string>.Cons("landscape-16x9", FSharpList<string>.Cons("shorts-9x16", FSharpList<string>.Cons("square-1x1", FSharpList<string>.Empty)))),
                        null);
                    AddSchemaProperty(
                        props,
                        "cleanShortsMode",
                        "boolean",
                        "Top-level Build Show shorthand: hide UI chrome in ?shorts=1 mode",
                        null,
                        null);
                    AddSchemaProperty(
                        props,
                        "subPartAssembly",
                        "boolean",
                        "Top-level Build Show shorthand: animate sub-part assembly sequence",
                        null,
                        null);
                    AddSchemaProperty(
                        props,
                        "width",
                        "integer",
                        "Top-level Build Show shorthand: canvas width in pixels (320..3840)",
                        null,
                        null);
                    AddSchemaProperty(
                        props,
                        "height",
                        "integer",
                        "Top-level Build Show shorthand: canvas height in pixels (180..3840)",
                        null,
                        null);
                    AddSchemaProperty(
                        props,
                        "durationSeconds",
                        "number",
                        "Top-level Build Show shorthand: timeline duration in seconds (3..300)",
                        null,
                        null);
                    AddSchemaProperty(
                        props,
                        "bpm",
                        "number",
                        "Top-level Build Show shorthand: timeline tempo BPM (40..220)",
                        null,
                        null);
                    AddSchemaProperty(
                        props,
                        "language",
                        "string",
                        "Top-level Build Show shorthand: UI language ('ko' | 'en' | 'de' | 'ja')",
                        FSharpOption<FSharpList<string>>.Some(FSharpList<string>.Cons("ko", FSharpList<string>.Cons("en", FSharpList<string>.Cons("de", FSharpList<string>.Cons("ja", FSharpList<string>.Empty))))),
                        null);
                    // "lang" repeats the four-language enum of "language" so that either spelling
                    // validates against the same values.
                    AddSchemaProperty(
                        props,
                        "lang",
                        "string",
                        "Alias for language",
                        FSharpOption<FSharpList<string>>.Some(FSharpList<string>.Cons("ko", FSharpList<string>.Cons("en", FSharpList<string>.Cons("de", FSharpList<string>.Cons("ja", FSharpList<string>.Empty))))),
                        null);
                    AddSchemaProperty(
                        props,
                        "buildShow",
                        "object",
                        "Top-level Build Show shorthand: declarative melronor-build-show/1.0 options object",
                        null,
                        null);
                    // customAssets is the only call that passes a sixth argument, the item type
                    // "object" for its array.
                    AddSchemaProperty(
                        props,
                        "customAssets",
                        "array",
                        "Top-level Build Show shorthand: declarative Lib3D asset customization overrides",
                        null,
                        FSharpOption<string>.Some("object"));
                    AddSchemaProperty(
                        props,
                        "packedAssets",
                        "object",
                        "Top-level Build Show shorthand: pre-packed gzip-base64 asset payloads",
                        null,
                        null);
                }
                schema["properties"] = props;

                JsonObject schemaFinal;
                // For recovery tools everything built above is discarded, and the input schema
                // comes from the recovery contract held in @this.recovery.
                if (HostEvdazaContracts.isRecoveryTool(spec.NameValue))
                {
                    var tool = HostEvdazaContracts.inputSchema(@this.recovery.schema.Value, spec.NameValue);
                    schemaFinal = tool;
                }
                else
                {
                    schemaFinal = schema;
                }
                // The applier receives the tool name and the finished schema object; its return
                // value is discarded, so the call matters only for its effect before the schema is
                // attached.
                FSharpFunc<string, FSharpOption<string>>.InvokeFast(applier, spec.NameValue, null, schemaFinal);
                t["inputSchema"] = schemaFinal;

                // Every non-recovery tool advertises the same result envelope of protocol,
                // operation, status, revision, result and error.
                var outSchema = new JsonObject();
                outSchema["type"] = JsonValue.Create("object");
                var outProps = new JsonObject();
                outProps["protocol"] = CreateSchemaNode("string", "MELRONOR-MCP/1.0 protocol URN");
                outProps["operation"] = CreateSchemaNode("string", "Executed operation name");
                var statusSchema = CreateSchemaNode("string", "OK | REJECTED");
                var enumStatus = new JsonArray();
                enumStatus.Add(JsonValue.Create("OK"));
                enumStatus.Add(JsonValue.Create("REJECTED"));
                // The status enum limits clients to "OK" or "REJECTED"; "error" is described as
                // the payload for the non-OK case.
                statusSchema["enum"] = enumStatus;
                outProps["status"] = statusSchema;
                outProps["revision"] = CreateSchemaNode("string", "Workspace revision tag (e.g. rev-0001)");
                outProps["result"] = CreateSchemaNode("object", "Operation result payload");
                outProps["error"] = CreateSchemaNode("object", "Structured error payload when status != OK");
                outSchema["properties"] = outProps;
                // Recovery tools again take their contract's own output schema, so the generic
                // envelope built above is unused for them.
                t["outputSchema"] = HostEvdazaContracts.isRecoveryTool(spec.NameValue) ? HostEvdazaContracts.outputSchema(@this.recovery.schema.Value, spec.NameValue) : (JsonObject)outSchema;

                var annot = new JsonObject();
                annot["readOnlyHint"] = JsonValue.Create(spec.ReadOnlyHintValue);
                annot["destructiveHint"] = JsonValue.Create(spec.DestructiveHintValue);
                annot["idempotentHint"] = JsonValue.Create(spec.IdempotentHintValue);
                // openWorldHint is written only for read-only tools, as false; other tools omit
                // the key rather than sending true.
                if (spec.ReadOnlyHintValue) { annot["openWorldHint"] = JsonValue.Create(false); }
                // The alias annotation mirrors the description's alias note, so an aliased tool
                // carries its target both in text and as a machine-readable field.
                switch (spec.AliasOfValue)
                {
                    case FSharpOption<string> a when a is not null:
                        annot["aliasOf"] = JsonValue.Create(a.Value);
                        break;
                }
                t["annotations"] = annot;

                arr.Add(t);
            }

            // The result has the shape {"tools": [...]}; if no spec is visible the array is simply
            // empty.
            var resObj = new JsonObject();
            resObj["tools"] = arr;
            return resObj;
        }
    }
}
