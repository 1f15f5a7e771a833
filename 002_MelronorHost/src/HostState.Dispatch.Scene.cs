using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Export.CadTwinMedia;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The catalog and scene tools that DispatchOperationUnsafe names, written from
    // their specs (HostMcpSpecs.2): melronor.catalog.lookup / catalog.list over the minted 4-ID
    // registry of the model, melronor.scene.catalog over the installed 3D library package,
    // melronor.scene.layout over a project-scoped layout workspace the host holds, and
    // melronor.scene.render / scene.inspect over the scene ledger of 009 and the MILS trace.
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>One 3D layout workspace: its revision, placed instances, undo/redo states and idempotency receipts.</summary>
            internal sealed class SceneLayoutWorkspace
            {
                internal int Revision;
                internal JsonArray Instances = new JsonArray();
                internal readonly Stack<JsonArray> Undo = new Stack<JsonArray>();
                internal readonly Stack<JsonArray> Redo = new Stack<JsonArray>();
                internal readonly Dictionary<string, JsonObject> Receipts = new Dictionary<string, JsonObject>(StringComparer.Ordinal);
            }

            /// <summary>Layout workspaces by "projectId/workspaceId".</summary>
            internal readonly ConcurrentDictionary<string, SceneLayoutWorkspace> sceneLayoutWorkspaces = new ConcurrentDictionary<string, SceneLayoutWorkspace>(StringComparer.Ordinal);

            private static string sceneText(JsonNode node, string key)
            {
                return node?[key] is JsonValue v && v.TryGetValue<string>(out string s) ? s : "";
            }

            private static string sceneSha256(string text) =>
                "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

            /// <summary>
            /// melronor.catalog.lookup / catalog.list: the minted Work/asset catalog of the model
            /// (provider melronor-core, category minted-work-asset): one entry per Work with its
            /// minted 4-ID bundle, filtered by filter/query text, provider, category and
            /// capability (DS2-3D-SYNC-1 for the Works bound to a scene node).
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> catalogLookupResult(FSharpOption<JsonObject> payloadOpt)
            {
                string filter = firstPayloadString(payloadOpt, "filter").ToLowerInvariant();
                string query = firstPayloadString(payloadOpt, "query").ToLowerInvariant();
                string provider = firstPayloadString(payloadOpt, "providerId");
                string category = firstPayloadString(payloadOpt, "category");
                string capability = firstPayloadString(payloadOpt, "capability");
                ControlProjectIr ir = this.resolveRequestSourceAndAnalyze(payloadOpt, false).Item5;
                bool providerMatches = provider.Length == 0 || string.Equals(provider, "melronor-core", StringComparison.Ordinal);
                bool categoryMatches = category.Length == 0 || string.Equals(category, "minted-work-asset", StringComparison.Ordinal);
                var items = new JsonArray();
                foreach (IrWork work in ir.Works)
                {
                    if (!providerMatches || !categoryMatches) break;
                    Minted4IdBundle bundle = work.MintedIds;
                    if (bundle == null) continue;
                    JsonObject item = ControlInspection.IdBundleJson.Instance.Invoke(bundle).AsObject();
                    item["workId"] = JsonValue.Create(work.QualifiedId);
                    item["system"] = JsonValue.Create(work.SystemName);
                    item["flow"] = JsonValue.Create(work.FlowName);
                    var capabilities = new JsonArray();
                    if (!string.IsNullOrWhiteSpace(bundle.SceneNodeId)) capabilities.Add(JsonValue.Create("DS2-3D-SYNC-1"));
                    if (capability.Length > 0 && !capabilities.Any(c => string.Equals(c.GetValue<string>(), capability, StringComparison.OrdinalIgnoreCase))) continue;
                    string hay = item.ToJsonString().ToLowerInvariant();
                    if ((filter.Length > 0 && !hay.Contains(filter, StringComparison.Ordinal)) || (query.Length > 0 && !hay.Contains(query, StringComparison.Ordinal))) continue;
                    item["providerId"] = JsonValue.Create("melronor-core");
                    item["category"] = JsonValue.Create("minted-work-asset");
                    item["capabilities"] = capabilities;
                    items.Add(item);
                }
                var result = new JsonObject();
                result["project"] = JsonValue.Create(ir.ProjectName);
                result["projectUid"] = JsonValue.Create(ir.ProjectUid);
                result["providerId"] = JsonValue.Create("melronor-core");
                result["category"] = JsonValue.Create("minted-work-asset");
                result["total"] = JsonValue.Create(items.Count);
                result["items"] = items;
                return Ok(result);
            }

            /// <summary>The pin fields of a library catalog item, as scene.catalog search and resolve give them.</summary>
            private static JsonObject scenePackagePins(JsonNode item)
            {
                var pins = new JsonObject();
                foreach (string key in new[] { "provider_id", "asset_type_id", "package_id", "release_version", "sdk_version", "source_sha256", "delivery_sha256", "label", "category", "role" })
                {
                    if (item[key] != null) pins[key] = item[key].DeepClone();
                }
                return pins;
            }

            /// <summary>
            /// melronor.scene.catalog: the 3D provider package catalog of the installed library.
            /// search/list (default) by query and category or role, providers, and manifest /
            /// resolve of one pinned package (providerId + assetTypeId + releaseVersion), checked
            /// against the expected package, source and delivery digests and SDK version.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> sceneCatalogResult(FSharpOption<JsonObject> payloadOpt)
            {
                string action = firstPayloadString(payloadOpt, "action").ToLowerInvariant();
                if (action.Length == 0) action = "search";
                if (!new[] { "search", "list", "providers", "manifest", "resolve" }.Contains(action))
                    return Fail("HOST-E422_INVALID_ARGUMENT", $"Unsupported action '{action}'. Choose one of: search, list, providers, manifest, resolve.");
                FSharpResult<HostLibrary.Bundle, string> bundleResult = HostLibrary.resolveCurrentBundle();
                if (bundleResult.IsError) return Fail("LIBRARY_PACKAGE_NOT_INSTALLED", bundleResult.ErrorValue);
                HostLibrary.Bundle release = bundleResult.ResultValue;
                string provider = firstPayloadString(payloadOpt, "providerId", "provider_id");
                string assetType = firstPayloadString(payloadOpt, "assetTypeId", "asset_type_id", "id");
                string version = firstPayloadString(payloadOpt, "releaseVersion", "release_version");
                var result = new JsonObject();
                result["action"] = JsonValue.Create(action);
                result["manifestSha256"] = JsonValue.Create(release.manifestSha256);
                if (string.Equals(action, "providers"))
                {
                    var providers = new JsonArray();
                    foreach (var group in release.catalogItems.GroupBy(item => sceneText(item, "provider_id")))
                    {
                        var provided = new JsonObject();
                        provided["providerId"] = JsonValue.Create(group.Key);
                        provided["releaseVersions"] = new JsonArray(group.Select(item => sceneText(item, "release_version")).Distinct().Select(v => (JsonNode)JsonValue.Create(v)).ToArray());
                        provided["models"] = JsonValue.Create(group.Count());
                        providers.Add(provided);
                    }
                    result["providers"] = providers;
                    return Ok(result);
                }
                if (string.Equals(action, "search") || string.Equals(action, "list"))
                {
                    string query = firstPayloadString(payloadOpt, "query", "q", "keyword").ToLowerInvariant();
                    string category = firstPayloadString(payloadOpt, "category").ToLowerInvariant();
                    int limit = Math.Max(1, Math.Min(200, payloadOpt == null ? 200 : ReadIntOrDefault(payloadOpt.Value, "limit", 200)));
                    var matches = new List<JsonNode>();
                    foreach (JsonNode item in release.catalogItems)
                    {
                        if (provider.Length > 0 && !string.Equals(sceneText(item, "provider_id"), provider, StringComparison.Ordinal)) continue;
                        if (assetType.Length > 0 && !string.Equals(sceneText(item, "asset_type_id"), assetType, StringComparison.Ordinal)) continue;
                        if (version.Length > 0 && !string.Equals(sceneText(item, "release_version"), version, StringComparison.Ordinal)) continue;
                        string itemCategory = sceneText(item, "category").ToLowerInvariant();
                        if (category.Length > 0 && !itemCategory.Contains(category, StringComparison.Ordinal) && !string.Equals(sceneText(item, "role").ToLowerInvariant(), category, StringComparison.Ordinal)) continue;
                        string aliases = item["aliases"] is JsonArray names ? string.Join(" ", names.Select(n => n?.ToString() ?? "")) : "";
                        string hay = string.Join(" ", sceneText(item, "asset_type_id"), sceneText(item, "label"), itemCategory, sceneText(item, "role"), aliases).ToLowerInvariant();
                        if (query.Length > 0 && !query.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => hay.Contains(w, StringComparison.Ordinal))) continue;
                        matches.Add(item);
                    }
                    var items = new JsonArray();
                    foreach (JsonNode item in matches.Take(limit)) items.Add(scenePackagePins(item));
                    result["query"] = JsonValue.Create(query);
                    result["total"] = JsonValue.Create(matches.Count);
                    result["returned"] = JsonValue.Create(items.Count);
                    result["items"] = items;
                    return Ok(result);
                }
                if (provider.Length == 0 || assetType.Length == 0 || version.Length == 0)
                    return Fail("HOST-E422_MISSING_ARGUMENT", $"melronor.scene.catalog action '{action}' requires providerId, assetTypeId and releaseVersion.");
                JsonNode found = release.catalogItems.FirstOrDefault(item => new StudioWeb.AssetReleaseMatcher(assetType, provider, version).Invoke(item));
                if (found == null)
                    return Fail("LIBRARY_ASSET_NOT_FOUND", $"No package '{assetType}' of provider '{provider}' at release '{version}'. Call melronor.scene.catalog with action search.");
                foreach (var (keys, field) in new[] { (new[] { "packageId", "package_id" }, "package_id"), (new[] { "expectedSourceSha256", "expected_source_sha256" }, "source_sha256"), (new[] { "expectedDeliverySha256", "expected_delivery_sha256" }, "delivery_sha256"), (new[] { "requiredSdkVersion", "required_sdk_version" }, "sdk_version") })
                {
                    string expected = firstPayloadString(payloadOpt, keys);
                    if (expected.Length > 0 && !string.Equals(expected, sceneText(found, field), StringComparison.Ordinal))
                        return Fail("SCENE-E409_PACKAGE_REVISION_MISMATCH", $"{keys[0]} '{expected}' does not match the package's {field} '{sceneText(found, field)}'.");
                }
                JsonObject pins = scenePackagePins(found);
                foreach (var pin in pins.ToList())
                {
                    pins.Remove(pin.Key);
                    result[pin.Key] = pin.Value;
                }
                result["resolved"] = JsonValue.Create(true);
                result["parameters_available"] = JsonValue.Create(found["parameters"] is JsonArray);
                result["parameters"] = found["parameters"]?.DeepClone();
                if (string.Equals(action, "manifest"))
                {
                    string id = sceneText(found, "id");
                    var files = new JsonArray();
                    foreach (string path in new[] { $"open-assets/{id}/model.glb", $"open-assets/{id}/asset.zip", $"open-assets/{id}/metadata.json", $"dsl/models/{id}.ds2", $"kit/models/{id}.mjs" })
                    {
                        FSharpOption<HostLibrary.Asset> asset = release.assetsByPath.TryFind(path);
                        if (asset == null) continue;
                        files.Add(new JsonObject { ["path"] = path, ["bytes"] = asset.Value.length, ["sha256"] = "sha256:" + asset.Value.sha256, ["contentType"] = asset.Value.contentType2 });
                    }
                    result["files"] = files;
                    FSharpOption<HostLibrary.Asset> metadata = release.assetsByPath.TryFind($"open-assets/{id}/metadata.json");
                    result["metadata"] = metadata == null ? null : JsonNode.Parse(HostLibrary.Utf8.GetString(metadata.Value.Bytes));
                }
                return Ok(result);
            }

            /// <summary>The footprint size (x, y, z in m) of a placed instance: its asset's sizeMeters times display_scale, else 1 m.</summary>
            private static double[] sceneInstanceSize(HostLibrary.Bundle release, JsonNode instance)
            {
                double scale = instance["display_scale"] is JsonValue s && s.TryGetValue<double>(out double d) ? d : 1.0;
                FSharpOption<HostLibrary.Asset> metadata = release.assetsByPath.TryFind($"open-assets/{sceneText(instance, "asset_type_id")}/metadata.json");
                if (metadata != null && JsonNode.Parse(HostLibrary.Utf8.GetString(metadata.Value.Bytes))?["sizeMeters"] is JsonArray size && size.Count == 3)
                    return size.Select(n => n.GetValue<double>() * scale).ToArray();
                return new[] { scale, scale, scale };
            }

            private static double[] sceneVector(JsonNode node, string path)
            {
                if (node is not JsonArray arr || arr.Count != 3 || arr.Any(n => n is not JsonValue v || v.GetValueKind() != JsonValueKind.Number || !double.IsFinite(v.GetValue<double>())))
                    throw new ArgumentException(path + " must be an array of three finite numbers.");
                return arr.Select(n => n.GetValue<double>()).ToArray();
            }

            private static double scenePositive(JsonNode node, string path)
            {
                if (node is not JsonValue v || v.GetValueKind() != JsonValueKind.Number || !(v.GetValue<double>() > 0.0) || !double.IsFinite(v.GetValue<double>()))
                    throw new ArgumentException(path + " must be a positive number.");
                return v.GetValue<double>();
            }

            /// <summary>
            /// Applies one layout operation (add, update, remove, params) to the instances; an add
            /// names a library asset whose given pins must match the catalog, and missing pins are
            /// filled from it.
            /// </summary>
            private static void applySceneLayoutOperation(HostLibrary.Bundle release, JsonArray instances, JsonNode operation, int index)
            {
                string path = $"operations[{index}]";
                string op = sceneText(operation, "op");
                if (string.Equals(op, "add"))
                {
                    if (operation["instance"] is not JsonObject given) throw new ArgumentException(path + ".instance must be an object.");
                    string instanceId = sceneText(given, "instance_id");
                    if (string.IsNullOrWhiteSpace(instanceId)) throw new ArgumentException(path + ".instance.instance_id is required.");
                    if (instances.Any(i => string.Equals(sceneText(i, "instance_id"), instanceId, StringComparison.Ordinal))) throw new ArgumentException($"{path}: instance '{instanceId}' already exists.");
                    string assetType = sceneText(given, "asset_type_id");
                    FSharpOption<JsonObject> item = release.catalogById.TryFind(assetType);
                    if (item == null) throw new ArgumentException($"{path}: asset_type_id '{assetType}' is not in the installed library; resolve pins via melronor.scene.catalog first.");
                    var instance = (JsonObject)given.DeepClone();
                    foreach (string pin in new[] { "provider_id", "package_id", "release_version", "source_sha256", "delivery_sha256" })
                    {
                        string value = sceneText(given, pin);
                        if (value.Length > 0 && !string.Equals(value, sceneText(item.Value, pin), StringComparison.Ordinal))
                            throw new ArgumentException($"{path}.instance.{pin} '{value}' does not match the library package ('{sceneText(item.Value, pin)}').");
                        if (value.Length == 0 && item.Value[pin] != null) instance[pin] = item.Value[pin].DeepClone();
                    }
                    instance["position"] = given["position"] == null ? new JsonArray(0.0, 0.0, 0.0) : new JsonArray(sceneVector(given["position"], path + ".instance.position").Select(v => (JsonNode)v).ToArray());
                    instance["display_scale"] = given["display_scale"] == null ? 1.0 : scenePositive(given["display_scale"], path + ".instance.display_scale");
                    if (instance["params"] == null) instance["params"] = new JsonObject();
                    instances.Add(instance);
                    return;
                }
                string id = sceneText(operation, "instance_id");
                JsonNode target = instances.FirstOrDefault(i => string.Equals(sceneText(i, "instance_id"), id, StringComparison.Ordinal));
                if (target == null) throw new ArgumentException($"{path}: no instance '{id}' in the workspace.");
                if (string.Equals(op, "remove"))
                {
                    instances.Remove(target);
                }
                else if (string.Equals(op, "update"))
                {
                    if (operation["position"] != null) target["position"] = new JsonArray(sceneVector(operation["position"], path + ".position").Select(v => (JsonNode)v).ToArray());
                    if (operation["display_scale"] != null) target["display_scale"] = scenePositive(operation["display_scale"], path + ".display_scale");
                    if (operation["rotation_deg"] != null)
                    {
                        if (operation["rotation_deg"] is not JsonValue r || r.GetValueKind() != JsonValueKind.Number || !double.IsFinite(r.GetValue<double>()))
                            throw new ArgumentException(path + ".rotation_deg must be a finite number.");
                        target["rotation_deg"] = r.GetValue<double>();
                    }
                }
                else if (string.Equals(op, "params"))
                {
                    if (operation["params"] is not JsonObject values) throw new ArgumentException(path + ".params must be an object.");
                    FSharpOption<JsonObject> item = release.catalogById.TryFind(sceneText(target, "asset_type_id"));
                    if (item == null || item.Value["parameters"] is not JsonArray declared)
                        throw new ArgumentException($"{path}: the package of '{id}' declares no parameters (parameters_available=false).");
                    var overrides = new JsonObject();
                    foreach (var entry in values)
                    {
                        JsonNode parameter = declared.FirstOrDefault(d => string.Equals(sceneText(d, "id"), entry.Key, StringComparison.Ordinal));
                        if (parameter == null) throw new ArgumentException($"{path}.params.{entry.Key} is not a declared parameter.");
                        if (entry.Value is not JsonValue v || v.GetValueKind() != JsonValueKind.Number) throw new ArgumentException($"{path}.params.{entry.Key} must be a number.");
                        double value = v.GetValue<double>();
                        if ((parameter["min"] is JsonValue min && value < min.GetValue<double>()) || (parameter["max"] is JsonValue max && value > max.GetValue<double>()))
                            throw new ArgumentException($"{path}.params.{entry.Key} is outside its declared range.");
                        overrides[entry.Key] = value;
                    }
                    target["params"] = overrides;
                }
                else
                {
                    throw new ArgumentException($"{path}.op must be add, update, remove or params.");
                }
            }

            /// <summary>The deterministic regex DEMO: one add per library asset whose label, role or alias the prompt names, placed in a row along X.</summary>
            private static JsonArray sceneDemoOperations(HostLibrary.Bundle release, string prompt)
            {
                var operations = new JsonArray();
                string text = prompt.ToLowerInvariant();
                double x = 0.0;
                foreach (JsonNode item in release.catalogItems)
                {
                    var words = new List<string> { sceneText(item, "label"), sceneText(item, "role") };
                    if (item["aliases"] is JsonArray aliases) words.AddRange(aliases.Select(a => a?.ToString() ?? ""));
                    if (!words.Any(w => w.Length > 1 && text.Contains(w.ToLowerInvariant(), StringComparison.Ordinal))) continue;
                    string assetType = sceneText(item, "asset_type_id");
                    var instance = new JsonObject { ["instance_id"] = assetType + "-1", ["asset_type_id"] = assetType, ["position"] = new JsonArray(x, 0.0, 0.0) };
                    operations.Add(new JsonObject { ["op"] = "add", ["instance"] = instance });
                    x += sceneInstanceSize(release, instance)[0] + 0.5;
                }
                return operations;
            }

            /// <summary>
            /// The layout check of a profile: footprints (XZ) that overlap, and for
            /// manufacturing-layout/v1 the product flow links that name no placed instance.
            /// </summary>
            private static JsonObject validateSceneLayout(HostLibrary.Bundle release, JsonArray instances, string profile, JsonNode flows)
            {
                var issues = new JsonArray();
                var placed = instances.Select(i => Tuple.Create(sceneText(i, "instance_id"), sceneVector(i["position"], "position"), sceneInstanceSize(release, i))).ToList();
                for (int a = 0; a < placed.Count; a++)
                {
                    for (int b = a + 1; b < placed.Count; b++)
                    {
                        bool overlapX = Math.Abs(placed[a].Item2[0] - placed[b].Item2[0]) * 2.0 < placed[a].Item3[0] + placed[b].Item3[0];
                        bool overlapZ = Math.Abs(placed[a].Item2[2] - placed[b].Item2[2]) * 2.0 < placed[a].Item3[2] + placed[b].Item3[2];
                        if (overlapX && overlapZ)
                            issues.Add(new JsonObject { ["code"] = "LAYOUT_OVERLAP", ["instances"] = new JsonArray(placed[a].Item1, placed[b].Item1) });
                    }
                }
                if (string.Equals(profile, "manufacturing-layout/v1") && flows is JsonArray links)
                {
                    foreach (JsonNode link in links)
                    {
                        foreach (string end in new[] { "from_instance_id", "to_instance_id" })
                        {
                            if (!placed.Any(p => string.Equals(p.Item1, sceneText(link, end), StringComparison.Ordinal)))
                                issues.Add(new JsonObject { ["code"] = "FLOW_UNKNOWN_INSTANCE", ["instance"] = sceneText(link, end) });
                        }
                    }
                }
                return new JsonObject { ["profile"] = profile, ["status"] = issues.Count == 0 ? "PASS" : "WARN", ["issues"] = issues };
            }

            /// <summary>Moves the union footprint of the instances so its XZ center is the world origin; Y is kept.</summary>
            private static void alignSceneLayoutToCenter(HostLibrary.Bundle release, JsonArray instances)
            {
                if (instances.Count == 0) return;
                double minX = double.MaxValue, maxX = double.MinValue, minZ = double.MaxValue, maxZ = double.MinValue;
                foreach (JsonNode instance in instances)
                {
                    double[] p = sceneVector(instance["position"], "position"), s = sceneInstanceSize(release, instance);
                    minX = Math.Min(minX, p[0] - s[0] / 2.0); maxX = Math.Max(maxX, p[0] + s[0] / 2.0);
                    minZ = Math.Min(minZ, p[2] - s[2] / 2.0); maxZ = Math.Max(maxZ, p[2] + s[2] / 2.0);
                }
                double dx = (minX + maxX) / 2.0, dz = (minZ + maxZ) / 2.0;
                foreach (JsonNode instance in instances)
                {
                    double[] p = sceneVector(instance["position"], "position");
                    instance["position"] = new JsonArray(p[0] - dx, p[1], p[2] - dz);
                }
            }

            /// <summary>
            /// melronor.scene.layout: the project-scoped 3D layout workspace. get (default without
            /// prompt/operations), propose (checks operations without committing), apply, undo and
            /// redo, with an expectedRevision CAS check and requestId replay. Operations come from
            /// operations, plan.operations, or, with regexDemo or mode, from the prompt's words.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> sceneLayoutResult(FSharpOption<JsonObject> payloadOpt)
            {
                JsonObject p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                JsonObject plan = p["plan"] as JsonObject;
                JsonArray operations = p["operations"] as JsonArray ?? plan?["operations"] as JsonArray;
                string prompt = firstPayloadString(payloadOpt, "prompt");
                string action = firstPayloadString(payloadOpt, "action").ToLowerInvariant();
                if (action.Length == 0 && plan != null && sceneText(plan, "operation").StartsWith("lib3d.workspace.", StringComparison.Ordinal))
                    action = sceneText(plan, "operation").Substring("lib3d.workspace.".Length);
                if (action.Length == 0) action = operations != null || prompt.Length > 0 ? "apply" : "get";
                if (!new[] { "get", "propose", "apply", "undo", "redo" }.Contains(action))
                    return Fail("HOST-E422_INVALID_ARGUMENT", $"Unsupported action '{action}'. Choose one of: get, propose, apply, undo, redo.");
                string profile = firstPayloadString(payloadOpt, "validationProfile");
                if (profile.Length == 0) profile = "display-only/v1";
                if (!string.Equals(profile, "display-only/v1") && !string.Equals(profile, "manufacturing-layout/v1"))
                    return Fail("HOST-E422_INVALID_ARGUMENT", "validationProfile must be display-only/v1 or manufacturing-layout/v1.");
                FSharpResult<HostLibrary.Bundle, string> bundleResult = HostLibrary.resolveCurrentBundle();
                if (bundleResult.IsError) return Fail("LIBRARY_PACKAGE_NOT_INSTALLED", bundleResult.ErrorValue);
                HostLibrary.Bundle release = bundleResult.ResultValue;
                string project = firstPayloadString(payloadOpt, "projectId");
                if (project.Length == 0) project = this.resolveRequestSourceAndAnalyze(null, false).Item5.ProjectUid;
                string workspaceId = firstPayloadString(payloadOpt, "workspaceId");
                if (workspaceId.Length == 0) workspaceId = "default";
                SceneLayoutWorkspace workspace = this.sceneLayoutWorkspaces.GetOrAdd(project + "/" + workspaceId, _ => new SceneLayoutWorkspace());
                JsonNode flows = p["product_flow"] ?? p["flows"];
                lock (workspace)
                {
                    string requestId = firstPayloadString(payloadOpt, "requestId", "request_id");
                    if (!string.Equals(action, "get") && requestId.Length > 0 && workspace.Receipts.TryGetValue(requestId, out JsonObject receipt))
                    {
                        var replayed = (JsonObject)receipt.DeepClone();
                        replayed["replayed"] = JsonValue.Create(true);
                        return Ok(replayed);
                    }
                    JsonNode expectedNode = p["expectedRevision"] ?? p["expected_revision"];
                    if (!string.Equals(action, "get") && expectedNode is JsonValue ev && ev.TryGetValue<int>(out int expected) && expected != workspace.Revision)
                        return Fail("SCENE-E409_LAYOUT_REVISION_CONFLICT", $"expectedRevision {expected} does not match the workspace revision {workspace.Revision}.");
                    JsonArray instances = workspace.Instances;
                    bool committed = false;
                    if (string.Equals(action, "undo") || string.Equals(action, "redo"))
                    {
                        Stack<JsonArray> from = string.Equals(action, "undo") ? workspace.Undo : workspace.Redo;
                        Stack<JsonArray> to = string.Equals(action, "undo") ? workspace.Redo : workspace.Undo;
                        if (from.Count == 0) return Fail("SCENE-E409_LAYOUT_HISTORY_EMPTY", $"There is nothing to {action} in workspace '{workspaceId}'.");
                        to.Push(workspace.Instances);
                        instances = from.Pop();
                        committed = true;
                    }
                    else if (string.Equals(action, "apply") || string.Equals(action, "propose"))
                    {
                        if (operations == null)
                        {
                            bool demo = (p["regexDemo"] is JsonValue rd && rd.TryGetValue<bool>(out bool b) && b) || firstPayloadString(payloadOpt, "mode").Length > 0;
                            if (prompt.Length == 0 || !demo)
                                return Fail("HOST-E422_MISSING_ARGUMENT", "melronor.scene.layout needs operations or plan (from the AI); a prompt alone runs only as the deterministic demo (regexDemo=true or mode).");
                            operations = sceneDemoOperations(release, prompt);
                        }
                        instances = (JsonArray)workspace.Instances.DeepClone();
                        try
                        {
                            for (int i = 0; i < operations.Count; i++) applySceneLayoutOperation(release, instances, operations[i], i);
                            if (p["alignToSceneCenter"] is JsonValue al && al.TryGetValue<bool>(out bool align) && align) alignSceneLayoutToCenter(release, instances);
                        }
                        catch (ArgumentException ex)
                        {
                            return Fail("SCENE-E422_LAYOUT_OPERATION", ex.Message);
                        }
                        if (string.Equals(action, "apply"))
                        {
                            workspace.Undo.Push(workspace.Instances);
                            workspace.Redo.Clear();
                            committed = true;
                        }
                    }
                    if (committed)
                    {
                        workspace.Instances = instances;
                        workspace.Revision++;
                    }
                    var result = new JsonObject();
                    result["action"] = JsonValue.Create(action);
                    result["projectId"] = JsonValue.Create(project);
                    result["workspaceId"] = JsonValue.Create(workspaceId);
                    result["revision"] = JsonValue.Create(workspace.Revision);
                    result["committed"] = JsonValue.Create(committed);
                    result["coordinateProfile"] = JsonValue.Create("lib3d-world/1");
                    result["units"] = new JsonObject { ["length"] = "m", ["angle"] = "deg" };
                    result["upAxis"] = JsonValue.Create("Y");
                    if (operations != null) result["operations"] = operations.DeepClone();
                    result["instances"] = instances.DeepClone();
                    result["validation"] = validateSceneLayout(release, instances, profile, flows);
                    result["canUndo"] = JsonValue.Create(workspace.Undo.Count > 0);
                    result["canRedo"] = JsonValue.Create(workspace.Redo.Count > 0);
                    if (committed && requestId.Length > 0) workspace.Receipts[requestId] = (JsonObject)result.DeepClone();
                    return Ok(result);
                }
            }

            /// <summary>
            /// melronor.scene.render / scene.inspect: the 3D scene of a source (the scene ledger's
            /// placed objects, 009) with its revision and platform seal, and the MILS frames of a
            /// run of scans (default 20) from the run inputs. Missing execution inputs give the
            /// static geometry, frameCount 0 and runtimeEvidence NOT_RUN_INPUTS_REQUIRED.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> sceneRenderResult(FSharpOption<JsonObject> payloadOpt)
            {
                string view = firstPayloadString(payloadOpt, "view", "resultView").ToLowerInvariant();
                if (view.Length == 0) view = "full";
                if (!new[] { "summary", "delta", "full" }.Contains(view))
                    return Fail("HOST-E422_INVALID_ARGUMENT", "view must be summary, delta or full.");
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                ControlProjectIr ir = analyzed.Item5;
                JsonObject sdfObj = HostSerializers.sdfToEnrichedJsonNode(analyzed.Item1, analyzed.Item2, ir);
                string seal = sdfObj["platformSeal"] is JsonObject platformSeal ? sceneText(platformSeal, "sealDigest") : "";
                string expectedSeal = firstPayloadString(payloadOpt, "expectedSealDigest");
                if (expectedSeal.Length > 0 && !string.Equals(expectedSeal, seal, StringComparison.Ordinal))
                    return Fail("SCENE-E409_PACKAGE_REVISION_MISMATCH", $"expectedSealDigest '{expectedSeal}' does not match the model's platformSeal.sealDigest '{seal}'.");
                JsonObject packet = OfflineThreeMediaEmitter.scenePacket(ir, payloadOpt == null ? new JsonObject() : payloadOpt.Value);
                string sceneRevision = sceneSha256(packet.ToJsonString());
                string targetRevision = firstPayloadString(payloadOpt, "sceneRevision");
                if (targetRevision.Length > 0 && !string.Equals(targetRevision, sceneRevision, StringComparison.Ordinal))
                    return Fail("SCENE-E409_PACKAGE_REVISION_MISMATCH", $"sceneRevision '{targetRevision}' does not match the scene of this model ('{sceneRevision}').");
                var evidence = new JsonObject();
                FSharpList<Melronor.Runtime.ScanSnapshot> trace = FSharpList<Melronor.Runtime.ScanSnapshot>.Empty;
                try
                {
                    var run = HostStateModule.ResolveVerificationContext(this, payloadOpt, false);
                    trace = run.Item5.IrTrace;
                    evidence["status"] = JsonValue.Create(run.Item5.EvidenceStatus);
                    evidence["scansVerified"] = JsonValue.Create(run.Item5.ScansVerified);
                }
                catch (GuardInputUnavailableException ex)
                {
                    evidence["status"] = JsonValue.Create("NOT_RUN_INPUTS_REQUIRED");
                    evidence["message"] = JsonValue.Create(ex.Message);
                    if (ex.SnapshotHint != null) evidence["inputSnapshotHint"] = JsonValue.Create(ex.SnapshotHint);
                }
                int fromScan = payloadOpt == null ? 0 : ReadIntOrDefault(payloadOpt.Value, "fromScan", 0);
                int toScan = payloadOpt == null ? int.MaxValue : ReadIntOrDefault(payloadOpt.Value, "toScan", int.MaxValue);
                var frames = new JsonArray();
                FSharpMap<string, string> previous = MapModule.Empty<string, string>();
                int frameCount = 0;
                foreach (Melronor.Runtime.ScanSnapshot snapshot in trace)
                {
                    if (snapshot.Scan < fromScan || snapshot.Scan > toScan) { previous = snapshot.Phases; continue; }
                    frameCount++;
                    var phases = new JsonObject();
                    foreach (KeyValuePair<string, string> phase in snapshot.Phases)
                    {
                        FSharpOption<string> before = previous.TryFind(phase.Key);
                        if (string.Equals(view, "full") || before == null || !string.Equals(before.Value, phase.Value, StringComparison.Ordinal))
                            phases[phase.Key] = JsonValue.Create(phase.Value);
                    }
                    previous = snapshot.Phases;
                    if (string.Equals(view, "summary")) continue;
                    var frame = new JsonObject { ["scan"] = snapshot.Scan, ["timeMs"] = snapshot.TimeMs };
                    frame[string.Equals(view, "delta") ? "changedPhases" : "phases"] = phases;
                    frame["completedWorks"] = new JsonArray(snapshot.CompletedWorks.Select(w => (JsonNode)JsonValue.Create(w)).ToArray());
                    frames.Add(frame);
                }
                JsonArray objects = packet["objects"] as JsonArray ?? new JsonArray();
                var result = new JsonObject();
                result["schema"] = JsonValue.Create("melronor.scene.render/1");
                result["project"] = JsonValue.Create(ir.ProjectName);
                result["projectUid"] = JsonValue.Create(ir.ProjectUid);
                result["view"] = JsonValue.Create(view);
                result["coordinateProfile"] = JsonValue.Create("lib3d-world/1");
                result["sceneRevision"] = JsonValue.Create(sceneRevision);
                result["sealDigest"] = JsonValue.Create(seal);
                result["objectCount"] = JsonValue.Create(objects.Count);
                if (!string.Equals(view, "summary")) result["objects"] = objects.DeepClone();
                result["scanPeriodMs"] = JsonValue.Create(ir.ScanPeriodMs);
                result["frameCount"] = JsonValue.Create(frameCount);
                if (!string.Equals(view, "summary")) result["frames"] = frames;
                result["runtimeEvidence"] = evidence;
                string baseRevision = firstPayloadString(payloadOpt, "baseRevision");
                if (baseRevision.Length > 0)
                    result["sceneDelta"] = new JsonObject { ["baseRevision"] = baseRevision, ["sceneRevision"] = sceneRevision, ["changed"] = !string.Equals(baseRevision, sceneRevision, StringComparison.Ordinal) };
                return Ok(result);
            }
        }
    }
}
