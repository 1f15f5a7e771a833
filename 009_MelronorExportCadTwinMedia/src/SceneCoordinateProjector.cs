/*
 * Builds a scene ledger from a control project IR and an optional twin-binding JSON object, and
 * serializes that ledger as JSON. `build` drives the flow: `twinInstances` validates each binding
 * row through the `read*`, `textOf` and `boolOf` helpers. Those helpers throw ArgumentException
 * with "EXPORT-E400_TWIN_BINDING" as the parameter name, which aborts the whole build on the first
 * bad value. Rows link to Works through an unambiguous candidate-name map, and non-fatal problems
 * go to a diagnostics list that `build` shares with `twinInstances`. Works left unplaced get
 * logical fallback instances. The combined list then feeds `sceneId`, `aabbOf` and the physical
 * totals, and `ledgerJson`/`instanceJson` render the result. `selectScale` and `workIoFacts` are
 * separate helpers for sheet scaling and per-Work I/O addressing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using App.Lookup;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

// Deterministic: no clocks, no random inputs — equal IR and equal declared
// bindings produce an equal ledger and an equal sha256 sceneId.
public static partial class SceneCoordinateProjector
{
    /// <summary>
    /// The list order matters: `selectScale` takes the first denominator that fits, so smaller
    /// denominators listed earlier win.
    /// </summary>
    public static FSharpList<int> standardScales => SceneOrdering.PresetScales;

    /// <summary>
    /// Invariant culture keeps '.' as the decimal separator, so formatted numbers and the sceneId
    /// hash input do not vary with the host locale.
    /// </summary>
    public static CultureInfo inv => SceneOrdering.InvariantFormat;

    internal static SceneQuaternion identity => SceneOrdering.IdentityRotation;

    internal static SceneVector3 unitScale => SceneOrdering.UnitScale;

    /// <summary>Formats a value with at most three decimals, culture-invariant.</summary>
    public static string fmt(double value)
    {
        // "0.###" rounds to at most three decimals and drops trailing zeros. For example, 1.23456
        // becomes "1.235" and 2.0 becomes "2".
        return value.ToString("0.###", inv);
    }

    /// <summary>
    /// Picks the first standard scale denominator at which the extent fits the
    /// available area, or the last listed one when none fits.
    /// </summary>
    public static SheetScale selectScale(double extentWmm, double extentHmm, double availWmm, double availHmm)
    {
        // A denominator d fits when both extents divided by d stay within the available area. For
        // example, with d = 20, a 5000 × 3000 mm extent becomes 250 × 150 mm, which fits a 400 ×
        // 280 mm area.
        var fits = FSharpFunc<int, bool>.FromConverter(d => extentWmm / d <= availWmm && extentHmm / d <= availHmm);
        var found = ListModule.TryFind(fits, standardScales);
        // TryFind yields a null option when no denominator fits; the last listed scale is then
        // used even though the drawing overflows the area.
        var denominator = found != null ? found.Value : ListModule.Last(standardScales);
        // The label is built from the same denominator, e.g. "1 : 20".
        return new SheetScale(denominator, $"1 : {denominator}");
    }

    // ---- explicit instances from a twin-binding JSON object ---------------

    internal static double readNumber(string path, JsonNode? node)
    {
        // A null node covers both an absent key and a JSON null, because `pick` returns null in
        // either case.
        if (node == null)
            throw new ArgumentException($"{path} is missing.", "EXPORT-E400_TWIN_BINDING");
        double v = 0.0;
        // Only JSON number tokens pass; a quoted "1.5" is rejected. The raw token text is parsed
        // invariantly, and a literal too large for a double, such as 1e400, parses to infinity and
        // fails the IsFinite check.
        if (node.GetValueKind() != JsonValueKind.Number || !double.TryParse(node.ToJsonString(null), NumberStyles.Float, inv, out v) || !double.IsFinite(v))
            throw new ArgumentException($"{path} must be a finite number.", "EXPORT-E400_TWIN_BINDING");
        return v;
    }

    /// <summary>
    /// Requires an array of exactly `count` elements. A wrong length, a non-array or a missing node
    /// all produce the same "requires N finite numbers" error.
    /// </summary>
    internal static FSharpList<double> readVector(string path, int count, JsonNode? node)
    {
        if (node is JsonArray arr && arr.Count == count)
            return SeqModule.ToList(SeqModule.MapIndexed(FuncConvert.FromFunc<int, JsonNode, double>((i, item) =>
            {
                // Each element gets an indexed path such as "…position[1]", so a non-numeric
                // element is reported at its exact position.
                var value = readNumber($"{path}[{i}]", item);
                // The magnitude cap of 100000 applies to every vector, quaternion, Euler and
                // envelope component read here. The bounds message names the array path without
                // the index.
                if (Math.Abs(value) > 100000.0)
                    throw new ArgumentException(path + " is out of bounds.", "EXPORT-E400_TWIN_BINDING");
                return value;
            }), (IEnumerable<JsonNode>)arr));
        else throw new ArgumentException($"{path} requires {count} finite numbers.", "EXPORT-E400_TWIN_BINDING");
    }

    internal static SceneVector3 readVector3(string path, JsonNode? node)
    {
        var v = readVector(path, 3, node);
        // `readVector` has already enforced three elements, so this match only unpacks x, y, z in
        // list order.
        if (v.TailOrNull != null && v.TailOrNull.TailOrNull != null && v.TailOrNull.TailOrNull.TailOrNull != null && v.TailOrNull.TailOrNull.TailOrNull.TailOrNull == null) { double z = v.TailOrNull.TailOrNull.HeadOrDefault; double y = v.TailOrNull.HeadOrDefault; double x = v.HeadOrDefault; return new SceneVector3(x, y, z); }
        else throw new ArgumentException($"{path} requires three numbers.", "EXPORT-E400_TWIN_BINDING");
    }

    internal static SceneQuaternion readQuaternion(string path, JsonNode? node)
    {
        var v = readVector(path, 4, node);
        // Components are read in [x, y, z, w] order and the length must be within 0.01 of 1. For
        // example, [0, 0, 0, 1.005] is accepted and stored as given, without normalization, while
        // [0, 0, 0, 1.02] is rejected.
        if (v.TailOrNull != null && v.TailOrNull.TailOrNull != null && v.TailOrNull.TailOrNull.TailOrNull != null && v.TailOrNull.TailOrNull.TailOrNull.TailOrNull != null && v.TailOrNull.TailOrNull.TailOrNull.TailOrNull.TailOrNull == null) { double w = v.TailOrNull.TailOrNull.TailOrNull.HeadOrDefault; double z = v.TailOrNull.TailOrNull.HeadOrDefault; double y = v.TailOrNull.HeadOrDefault; double x = v.HeadOrDefault; var len = System.Math.Sqrt(x * x + y * y + z * z + w * w); if (System.Math.Abs(len - 1.0) > 0.01) throw new ArgumentException($"{path} must be a unit quaternion [x, y, z, w].", "EXPORT-E400_TWIN_BINDING"); return new SceneQuaternion(x, y, z, w); }
        else throw new ArgumentException($"{path} requires four numbers.", "EXPORT-E400_TWIN_BINDING");
    }

    internal static SceneQuaternion eulerDegToQuaternion(string path, JsonNode? node)
    {
        var v = readVector(path, 3, node);
        // The input is [rxDeg, ryDeg, rzDeg], but the angles are handed to `quaternionFromAngles`
        // in reversed order (rz, ry, rx), with null as the fourth argument.
        if (v.TailOrNull != null && v.TailOrNull.TailOrNull != null && v.TailOrNull.TailOrNull.TailOrNull != null && v.TailOrNull.TailOrNull.TailOrNull.TailOrNull == null) { double rz = v.TailOrNull.TailOrNull.HeadOrDefault; double ry = v.TailOrNull.HeadOrDefault; double rx = v.HeadOrDefault; return SceneCoordinateProjector.quaternionFromAngles(rz, ry, rx, null); }
        else throw new ArgumentException($"{path} requires three numbers [rxDeg, ryDeg, rzDeg].", "EXPORT-E400_TWIN_BINDING");
    }

    internal static SceneVector3 readScale(string path, JsonNode? node)
    {
        // Reading through `readVector3` first means the ±100000 cap and finiteness checks run
        // before the tighter scale range below.
        var s = readVector3(path, node);
        foreach (var v in ListModule.OfArray<double>(new double[] { s.X, s.Y, s.Z }).AsEnumerable())
            if (v < 0.05 || v > 20.0) throw new ArgumentException($"{path} components must stay within 0.05 .. 20.0.", "EXPORT-E400_TWIN_BINDING");
        return s;
    }

    internal static JsonNode? pick(JsonObject row, FSharpList<string> keys)
    {
        // Keys are tried in list order and the first one holding a non-null value wins. A key set
        // to JSON null therefore falls through to the next alias.
        var found = ListModule.TryPick(FSharpFunc<string, FSharpOption<JsonNode>>.FromConverter(key =>
            ((JsonNode)row)[key] is JsonNode n ? FSharpOption<JsonNode>.Some(n) : null), keys);
        return found != null ? found.Value : null;
    }

    internal static string textOf(string path, JsonNode? node, string fallback)
    {
        // Absent or null gives the fallback; any non-string kind, such as a number id, is an error
        // rather than being converted.
        if (node == null) return fallback;
        else if (node.GetValueKind() == System.Text.Json.JsonValueKind.String) return node.GetValue<string>();
        else throw new ArgumentException($"{path} must be a string.", "EXPORT-E400_TWIN_BINDING");
    }

    internal static bool boolOf(string path, JsonNode? node, bool fallback)
    {
        // Only JSON true/false are accepted; strings like "true" or numbers like 1 throw.
        if (node == null) return fallback;
        else switch (node.GetValueKind()) { case System.Text.Json.JsonValueKind.True: return true; case System.Text.Json.JsonValueKind.False: return false; default: throw new ArgumentException($"{path} must be a boolean.", "EXPORT-E400_TWIN_BINDING"); }
    }

    // A binding row may name a Work by its id, its qualified id,
    // "system.flow.id" or "system.id".
    internal static FSharpList<string> workCandidates(IrWork w)
    {
        // Candidate forms, e.g. for system "S", flow "F", id "W": "W", the qualified id, "S.F.W"
        // and "S.W".
        var c = w.Id;
        var d = w.QualifiedId;
        var e = (w.SystemName + "." + w.FlowName + "." + w.Id);
        var f = (w.SystemName + "." + w.Id);
        // Distinct drops repeats, for example when the qualified id equals one of the dotted
        // forms, so a Work never lists the same candidate twice.
        return ListModule.Distinct<string>(ListModule.OfArray(new string[]{
            c,
            d,
            e,
            f
        }));
    }

    /// <summary>
    /// twinBinding payload instances: each entry may bind one Work of the IR and
    /// carries an explicit right-handed metre position/quaternion, optional
    /// display scale, asset link and physical-placement context.
    /// </summary>
    internal static FSharpList<SceneInstance> twinInstances(ControlProjectIr ir, JsonObject binding, System.Collections.Generic.List<string> diagnostics)
    {
        // The array key differs between the binding forms ("instances" or
        // "deviceInstances"): either key is accepted, but never both.
        var schema = textOf("twinBinding.schema", pick(binding, FSharpList<string>.Cons("schema", FSharpList<string>.Empty)), "");
        // A missing schema becomes "" and fails this ordinal prefix check, so every binding must
        // declare a melronor-twin-binding/ schema.
        if (!schema.StartsWith("melronor-twin-binding/", System.StringComparison.Ordinal)) throw new ArgumentException("twinBinding.schema must start with melronor-twin-binding/.", "EXPORT-E400_TWIN_BINDING");
        var declared = textOf("twinBinding.coordinate_profile", pick(binding, FSharpList<string>.Cons("coordinate_profile", FSharpList<string>.Cons("coordinateProfile", FSharpList<string>.Empty))), "");
        var profile = declared.Trim();
        // The profile may be omitted or blank; otherwise it must be exactly "lib3d-world/1" after
        // trimming, and case matters.
        if (!string.Equals(profile, "") && !string.Equals(profile, "lib3d-world/1")) throw new ArgumentException($"twinBinding coordinate profile must be {"lib3d-world/1"}.", "EXPORT-E400_TWIN_BINDING");
        var i = ((JsonNode)binding)["instances"];
        var d = ((JsonNode)binding)["deviceInstances"];
        if (i != null && d != null) throw new ArgumentException("Specify either twinBinding.instances or twinBinding.deviceInstances, not both.", "EXPORT-E400_TWIN_BINDING");
        // The chosen key also changes defaults: only deviceInstances rows may omit a position.
        bool isDeviceInstances = d != null;
        string listKey;
        if (isDeviceInstances) { listKey = "deviceInstances"; } else { listKey = "instances"; }
        var rows = (isDeviceInstances) ? (d) : (i);
        FSharpList<JsonNode> rowList;
        // An absent list key yields an empty list and thus no explicit instances, while a present
        // non-array value is an error.
        if (rows is JsonArray arr) rowList = SeqModule.ToList<JsonNode>((IEnumerable<JsonNode>)arr);
        else if (rows == null) rowList = FSharpList<JsonNode>.Empty;
        else throw new ArgumentException($"twinBinding.{listKey} must be an array.", "EXPORT-E400_TWIN_BINDING");
        // The entity budget guards against oversized binding inputs.
        if (rowList.Length > 2000) throw new ArgumentException($"twinBinding.{listKey} holds more than 2000 instances.", "EXPORT-E400_TWIN_BINDING");
        // Every Work contributes a (candidate, Work) pair for each of its candidate names. Pairs
        // are grouped by candidate, and a candidate is kept only if its group holds exactly one
        // distinct Work by Uid. For example, two Works with Id "Pump" in systems A and B drop
        // "Pump" but keep "A.Pump" and "B.Pump".
        var byCandidate = MapModule.OfList(ListModule.Choose(
            FSharpFunc<Tuple<string, FSharpList<Tuple<string, IrWork>>>, FSharpOption<Tuple<string, IrWork>>>.FromConverter(tupledArg =>
            {
                var candidate = tupledArg.Item1;
                var variants = tupledArg.Item2;
                var works = ListModule.DistinctBy(FSharpFunc<IrWork, string>.FromConverter(w => w.Uid),
                    ListModule.Map(FSharpFunc<Tuple<string, IrWork>, IrWork>.FromConverter(pair => pair.Item2), variants));
                return works.TailOrNull != null && works.TailOrNull.TailOrNull == null
                    ? FSharpOption<Tuple<string, IrWork>>.Some(new Tuple<string, IrWork>(candidate, works.HeadOrDefault))
                    : null;
            }),
            ListModule.GroupBy(FSharpFunc<Tuple<string, IrWork>, string>.FromConverter(pair => pair.Item1),
                ListModule.Collect(FSharpFunc<IrWork, FSharpList<Tuple<string, IrWork>>>.FromConverter(w =>
                    ListModule.Map(FSharpFunc<string, Tuple<string, IrWork>>.FromConverter(candidate => new Tuple<string, IrWork>(candidate, w)), workCandidates(w))),
                    ir.Works))));
        // Ordinal comparison makes "Tank1" and "tank1" distinct ids. Ids are compared after
        // trimming, so " T1" repeats "T1".
        var seen = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
        // Rows map one-to-one to instances in input order. Any exception inside a row aborts the
        // whole binding, not just that row.
        return ListModule.MapIndexed(FuncConvert.FromFunc<int, JsonNode, SceneInstance>((index, node) => {
    if (!(node is JsonObject o)) throw new ArgumentException($"twinBinding.{listKey}[{index}] must be an object.", "EXPORT-E400_TWIN_BINDING");
    var p = $"twinBinding.{listKey}[{index}]";
    // Accepts instanceId, instance_id or id. A whitespace-only value trims to "" and counts as
    // missing.
    var instanceId = textOf(p + ".instanceId", pick(o, FSharpList<string>.Cons("instanceId", FSharpList<string>.Cons("instance_id", FSharpList<string>.Cons("id", FSharpList<string>.Empty)))), "").Trim();
    if (string.Equals(instanceId, "")) throw new ArgumentException(p + ".instanceId is required.", "EXPORT-E400_TWIN_BINDING");
    else if (!seen.Add(instanceId)) throw new ArgumentException(p + ".instanceId repeats " + instanceId + ".", "EXPORT-E400_TWIN_BINDING");
    // boundWorks: array form, a first string element is taken; workId
    // selects explicitly. An unresolvable link is a diagnostic, never an
    // invented Work.
    var boundWorks = pick(o, FSharpList<string>.Cons("boundWorks", FSharpList<string>.Cons("bound_works", FSharpList<string>.Empty))) as JsonArray;
    string legacy;
    // Only the first boundWorks element is used, and only when it is a string; later elements are
    // ignored.
    if (boundWorks != null && boundWorks.Count > 0 && ((JsonNode)boundWorks)[0] is JsonNode first && first.GetValueKind() == JsonValueKind.String)
        legacy = first.GetValue<string>();
    else legacy = "";
    var workField = textOf(p + ".workId", pick(o, FSharpList<string>.Cons("workId", FSharpList<string>.Cons("work_id", FSharpList<string>.Cons("workRef", FSharpList<string>.Cons("work_ref", FSharpList<string>.Empty))))), "").Trim();
    // An explicit workId/workRef wins over boundWorks; when both are blank the row is bound to no
    // Work and no diagnostic is raised.
    var requested = !string.Equals(workField, "")
                    ? workField
                    : legacy.Trim();
    // "Unresolved because ambiguous" must not masquerade as "no such work":
    // byCandidate keeps only candidates that map to exactly one Work, so
    // both failures collapse into a single diagnostic that names the candidate.
    var resolved = string.Equals(requested, "") ? null : MapModule.TryFind(requested, byCandidate);
    // An unresolved link only adds a diagnostic. The instance is still produced, with empty work,
    // qualified and flow fields.
    if (!string.Equals(requested, "") && resolved == null)
        diagnostics.Add($"{p}.workId '{requested}' matches no Work of the IR.");

    var posNode = pick(o, FSharpList<string>.Cons("position", FSharpList<string>.Cons("positionM", FSharpList<string>.Cons("position_m", FSharpList<string>.Empty))));
    SceneVector3 pos;
    // For deviceInstances a missing position defaults to a row along X at 2.5 m spacing; index 3
    // lands at (7.5, 0, 0). For instances a missing position reaches `readVector3` with null and
    // throws.
    if (posNode != null) pos = readVector3(p + ".position", posNode);
    else if (isDeviceInstances) pos = new SceneVector3((double)index * 2.5, 0.0, 0.0);
    else pos = readVector3(p + ".position", posNode);
    var q0 = pick(o, FSharpList<string>.Cons("quaternion", FSharpList<string>.Cons("orientation", FSharpList<string>.Empty)));
    SceneQuaternion q;
    // A quaternion/orientation value takes precedence over rotationDeg. With neither present, the
    // identity rotation is used.
    if (q0 == null)
    {
        var rot = pick(o, FSharpList<string>.Cons("rotationDeg", FSharpList<string>.Cons("rotation_deg", FSharpList<string>.Empty)));
        if (rot == null) q = SceneCoordinateProjector.identity; else q = eulerDegToQuaternion(p + ".rotationDeg", rot);
    }
    else q = readQuaternion(p + ".quaternion", q0);
    var sc = pick(o, FSharpList<string>.Cons("scale", FSharpList<string>.Cons("display_scale", FSharpList<string>.Cons("displayScale", FSharpList<string>.Empty))));
    SceneVector3 scale;
    // Scale defaults to the shared unit scale when absent.
    if (sc == null) scale = SceneCoordinateProjector.unitScale; else scale = readScale(p + ".scale", sc);
    var env = pick(o, FSharpList<string>.Cons("envelope_bbox_m", FSharpList<string>.Cons("envelopeBboxM", FSharpList<string>.Cons("size", FSharpList<string>.Cons("size_m", FSharpList<string>.Empty)))));
    FSharpOption<SceneVector3> env1;
    SceneVector3 e;
    FSharpOption<SceneVector3> env_;
    // The envelope is a full box size that must be positive on every axis. It is stored as scaled
    // half-extents; size [2, 1, 4] with scale [1, 2, 0.5] becomes half-extents [1, 1, 1].
    if (env == null) env_ = null; else { e = readVector3(p + ".envelope_bbox_m", env); if (e.X <= 0.0 || e.Y <= 0.0 || e.Z <= 0.0) { var cs = p + ".envelope_bbox_m must be positive."; throw new ArgumentException(cs, "EXPORT-E400_TWIN_BINDING"); } else env_ = FSharpOption<SceneVector3>.Some(new SceneVector3(e.X * scale.X / 2.0, e.Y * scale.Y / 2.0, e.Z * scale.Z / 2.0)); } env1 = env_;
    var assetId = textOf(p + ".assetId", pick(o, FSharpList<string>.Cons("assetId", FSharpList<string>.Cons("asset_id", FSharpList<string>.Empty))), "").Trim();
    var assetType = textOf(p + ".assetTypeId", pick(o, FSharpList<string>.Cons("assetTypeId", FSharpList<string>.Cons("asset_type_id", FSharpList<string>.Cons("libraryAssetId", FSharpList<string>.Cons("library_asset_id", FSharpList<string>.Empty))))), "").Trim();
    // sourceBindingVerified defaults to false, so an omitted flag never yields a physical grade.
    var verified = boolOf(p + ".sourceBindingVerified", pick(o, FSharpList<string>.Cons("sourceBindingVerified", FSharpList<string>.Cons("source_binding_verified", FSharpList<string>.Empty))), false);
    // Kind is trimmed and upper-cased, so "physical" and " Physical " are accepted; the alias
    // "kind" is also read.
    var kindText = (textOf(p + ".assetKind", pick(o, FSharpList<string>.Cons("assetKind", FSharpList<string>.Cons("asset_kind", FSharpList<string>.Cons("kind", FSharpList<string>.Empty)))), "").Trim()).ToUpperInvariant();
    SceneAssetGrade grade;
    // LOGICAL is kept as declared. PHYSICAL needs the verified flag and a non-empty assetId, or it
    // is downgraded to display preview with a diagnostic. A blank kind or DISPLAY_PREVIEW is
    // silently promoted to physical when both conditions hold. Any other kind is an error.
    if (string.Equals((System.String)kindText, (System.String)"LOGICAL")) { grade = SceneAssetGrade.LogicalAsset; }
    else if (string.Equals((System.String)kindText, (System.String)"PHYSICAL")) { if (verified && !System.StringComparer.Ordinal.Equals((System.String)assetId, (System.String)"")) { grade = SceneAssetGrade.PhysicalAsset; } else { diagnostics.Add(p + " declares PHYSICAL without a verified source binding and asset id; treated as DISPLAY_PREVIEW."); grade = SceneAssetGrade.DisplayPreviewAsset; } }
    else if (string.Equals((System.String)kindText, (System.String)"") || string.Equals((System.String)kindText, (System.String)"DISPLAY_PREVIEW")) { if (verified && !System.StringComparer.Ordinal.Equals((System.String)assetId, (System.String)"")) { grade = SceneAssetGrade.PhysicalAsset; } else grade = SceneAssetGrade.DisplayPreviewAsset; }
    else { throw new ArgumentException($"{p}.assetKind '{kindText}' is not PHYSICAL, LOGICAL or DISPLAY_PREVIEW.", "EXPORT-E400_TWIN_BINDING"); }
    var m = pick(o, FSharpList<string>.Cons("massKg", FSharpList<string>.Cons("mass_kg", FSharpList<string>.Empty)));
    FSharpOption<double> mass;
    double mass0;
    FSharpOption<double> mass_;
    // Mass may be zero but not negative; it is optional and stays None when the key is absent.
    if (m == null) mass_ = null; else { mass0 = readNumber(p + ".massKg", m); if (mass0 < 0.0) { var cs = p + ".massKg must not be negative."; throw new ArgumentException(cs, "EXPORT-E400_TWIN_BINDING"); } else mass_ = FSharpOption<double>.Some(mass0); } mass = mass_;
    var a_ = pick(o, FSharpList<string>.Cons("anchorBolts", FSharpList<string>.Cons("anchor_bolts", FSharpList<string>.Empty)));
    FSharpOption<int> env2;
    double n1;
    FSharpOption<int> env_1;
    // anchorBolts must be a whole number from 0 to 100000, so 2.5 or -1 is rejected. The cap keeps
    // the cast to int within range.
    if (a_ == null) env_1 = null; else { n1 = readNumber(p + ".anchorBolts", a_); if (n1 < 0.0 || n1 != System.Math.Floor(n1) || n1 > 100000.0) { var cs = p + ".anchorBolts must be a non-negative integer."; throw new ArgumentException(cs, "EXPORT-E400_TWIN_BINDING"); } else env_1 = FSharpOption<int>.Some((int)n1); } env2 = env_1;
    // The unit id falls back to the instance id when absent or blank.
    var unitField = textOf(p + ".unitId", pick(o, FSharpList<string>.Cons("unitId", FSharpList<string>.Cons("unit_id", FSharpList<string>.Empty))), instanceId).Trim();
    var unitId = string.Equals(unitField, "") ? instanceId : unitField;
    // Work identity fields come only from a resolved Work; unresolved rows carry empty strings.
    var idCandidate = (resolved != null) ? resolved.Value.Id : "";
    var qualified = (resolved != null) ? resolved.Value.QualifiedId : "";
    // The row's own system/systemName is read only when no Work resolved; a resolved Work's system
    // name overrides it.
    var systemName = (resolved != null) ? resolved.Value.SystemName : textOf(p + ".system", pick(o, FSharpList<string>.Cons("system", FSharpList<string>.Cons("systemName", FSharpList<string>.Empty))), "").Trim();
    var flowName = (resolved != null) ? resolved.Value.FlowName : "";
    FSharpOption<string> assetId_;
    // An empty assetId becomes None, so blank ids are never counted as physical asset links.
    if (System.StringComparer.Ordinal.Equals((System.String)assetId, (System.String)"")) { assetId_ = null; } else { assetId_ = FSharpOption<string>.Some(assetId); }
    var asset = assetId_;
    // Every instance built here is tagged with placement basis "TWIN_BINDING_INSTANCE".
    return new SceneInstance(instanceId, unitId, idCandidate, qualified, systemName, flowName, assetType, asset, grade, pos, q, scale, env1, mass, env2, verified, "TWIN_BINDING_INSTANCE");
}), rowList);
    }

    /// <summary>Deterministic scene identity: sha256 over the canonical instance records sorted by instance id.</summary>
    internal static string sceneId(FSharpList<SceneInstance> instances)
    {
        var b = new StringBuilder();
        // Sorting by instance id makes the hash independent of row order and of whether fallback
        // instances come before or after explicit ones.
        foreach (var i in ListModule.SortBy(FSharpFunc<SceneInstance, string>.FromConverter(s => s.instanceIdValue), instances))
        {
            b.Append(i.instanceIdValue).Append('|');
            // The grade label uses the same mapping as `instanceJson`; any grade other than
            // logical or display preview is written as PHYSICAL.
            string lifecycle = i.gradeValue.Equals(SceneAssetGrade.LogicalAsset) ? "LOGICAL"
                : i.gradeValue.Equals(SceneAssetGrade.DisplayPreviewAsset) ? "DISPLAY_PREVIEW"
                : "PHYSICAL";
            b.Append(lifecycle).Append('|');
            // Rounding to three decimals means changes below half a millimetre or 0.0005 in a
            // quaternion component do not alter the id; 1.0004 and 1.0 both write "1".
            b.Append(i.positionValue.X.ToString("0.###", inv)).Append(',');
            b.Append(i.positionValue.Y.ToString("0.###", inv)).Append(',');
            b.Append(i.positionValue.Z.ToString("0.###", inv)).Append('|');
            b.Append(i.orientationValue.QX.ToString("0.###", inv)).Append(',');
            b.Append(i.orientationValue.QY.ToString("0.###", inv)).Append(',');
            b.Append(i.orientationValue.QZ.ToString("0.###", inv)).Append(',');
            b.Append(i.orientationValue.QW.ToString("0.###", inv)).Append('|');
            b.Append(i.scaleValue.X.ToString("0.###", inv)).Append(',');
            b.Append(i.scaleValue.Y.ToString("0.###", inv)).Append(',');
            b.Append(i.scaleValue.Z.ToString("0.###", inv)).Append('|');
            // Only id, grade, position, orientation, scale and asset id enter the hash. Changing
            // unit, work link, envelope, mass or bolts leaves the sceneId unchanged.
            b.Append(Operators.DefaultArg<string>(i.assetIdOptValue, "")).Append('\n');
        }
        // The result is "sha256:" followed by 64 lowercase hex digits of the UTF-8 record text.
        return "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(b.ToString()))).ToLowerInvariant();
    }

    /// <summary>Instances that are not logical assets.</summary>
    public static FSharpList<SceneInstance> placed(SceneLedger ledger)
    {
        // Keeps both physical and display-preview instances, matching the filter `build` uses for
        // the placed bounding box.
        return ListModule.Filter(FSharpFunc<SceneInstance, bool>.FromConverter(i => !i.gradeValue.Equals(SceneAssetGrade.LogicalAsset)), ledger.InstancesValue);
    }

    /// <summary>
    /// Corner of an instance's yawed footprint on the given side (sign -1 or +1);
    /// an instance without envelope yields its position.
    /// </summary>
    internal static FSharpFunc<SceneInstance, SceneVector3> CornerOffsetSelector(double sign)
    {
        return FSharpFunc<SceneInstance, SceneVector3>.FromConverter(i =>
        {
            // Without an envelope the instance contributes its position only, so it acts as a
            // point in the bounding box.
            if (i.halfExtentsOptValue == null) return i.positionValue;
            var half = i.halfExtentsOptValue.Value;
            // Only yaw is taken from the orientation; pitch and roll do not widen the box.
            var yaw = yawRadiansOf(i.orientationValue);
            var cos = Math.Abs(Math.Cos(yaw));
            var sin = Math.Abs(Math.Sin(yaw));
            // These terms are the world-axis half-widths of a rectangle turned by yaw. With
            // half-extents (2, 1, 1) and a yaw of 90°, halfX = 0·2 + 1·1 = 1 and halfZ = 1·2 + 0·1
            // = 2.
            var halfX = cos * half.X + sin * half.Z;
            var halfZ = sin * half.X + cos * half.Z;
            // The position is treated as the box centre on every axis, including Y.
            return new SceneVector3(i.positionValue.X + sign * halfX, i.positionValue.Y + sign * half.Y, i.positionValue.Z + sign * halfZ);
        });
    }

    /// <summary>
    /// World-space bounding box of the given instances. A yawed envelope widens
    /// its footprint; an instance without envelope counts as a point.
    /// </summary>
    internal static FSharpOption<SceneAabb> aabbOf(FSharpList<SceneInstance> instances)
    {
        // An empty list yields None, which `ledgerJson` writes as a null placedAabbM.
        if (instances.TailOrNull == null) return null;
        // Minimum corners come from the −1 side and maximum corners from the +1 side of each
        // instance; each axis is then reduced independently.
        var corners = ListModule.Map(CornerOffsetSelector(-1.0), instances);
        var largest = ListModule.Map(CornerOffsetSelector(1.0), instances);
        var min = new SceneVector3(corners.Min(v => v.X), corners.Min(v => v.Y), corners.Min(v => v.Z));
        var max = new SceneVector3(largest.Max(v => v.X), largest.Max(v => v.Y), largest.Max(v => v.Z));
        return FSharpOption<SceneAabb>.Some(new SceneAabb(min, max));
    }

    /// <summary>
    /// Builds the ledger: explicit twin-binding instances plus logical fallback
    /// instances for every Work they do not place.
    /// </summary>
    public static SceneLedger build(ControlProjectIr ir, FSharpOption<JsonObject> twinBindingOpt)
    {
        // This list is filled by `twinInstances` while parsing and ends up as the ledger's
        // diagnostics in insertion order.
        var diagnostics = new System.Collections.Generic.List<string>();
        var explicitInstances = twinBindingOpt == null
            ? FSharpList<SceneInstance>.Empty
            : twinInstances(ir, twinBindingOpt.Value, diagnostics);
        // Placed Works are tracked by their plain Id. Rows that resolved no Work carry "" and are
        // filtered out so they suppress nothing.
        var placedWorkIds = new FSharpSet<string>(ListModule.Filter(
            FSharpFunc<string, bool>.FromConverter(id => !string.Equals(id, "")),
            ListModule.Map(FSharpFunc<SceneInstance, string>.FromConverter(i => i.workIdValue), explicitInstances)));
        var remainingFallback = ListModule.Map(
            FSharpFunc<Tuple<int, IrWork>, SceneInstance>.FromConverter(tupledArg => logicalInstance(tupledArg.Item1, tupledArg.Item2)),
            ListModule.Filter(
                FSharpFunc<Tuple<int, IrWork>, bool>.FromConverter(tupledArg => !placedWorkIds.Contains(tupledArg.Item2.Id)),
                ListModule.MapIndexed(FuncConvert.FromFunc<int, IrWork, Tuple<int, IrWork>>((index, w) => new Tuple<int, IrWork>(index, w)), ir.Works)));
        // Explicit instances come first, then the fallbacks, in Work order.
        var instances_ = Operators.op_Append<SceneInstance>(explicitInstances, remainingFallback);
        var physicalInstances = ListModule.Filter(FSharpFunc<SceneInstance, bool>.FromConverter(i => i.gradeValue.Equals(SceneAssetGrade.PhysicalAsset)), instances_);
        // Physical instances are reduced to one per asset id, keeping the first in list order. Two
        // rows sharing an assetId therefore count once in the asset list and in the mass and bolt
        // totals.
        var assetLinked = ListModule.DistinctBy(
            FSharpFunc<Tuple<string, SceneInstance>, string>.FromConverter(tupledArg => tupledArg.Item1),
            ListModule.Choose(FSharpFunc<SceneInstance, FSharpOption<Tuple<string, SceneInstance>>>.FromConverter(i =>
                i.assetIdOptValue != null
                    ? FSharpOption<Tuple<string, SceneInstance>>.Some(new Tuple<string, SceneInstance>(i.assetIdOptValue.Value, i))
                    : null), physicalInstances));
        // The id covers the full list, logical fallbacks included.
        var sceneId_ = sceneId(instances_);
        var coordinateProfile = "lib3d-world/1";
        string mode;
        // The mode is TWIN_BINDING whenever a binding object is supplied, even one with no
        // instances.
        if (twinBindingOpt != null)
            mode = "TWIN_BINDING";
        else
            mode = "LOGICAL_FALLBACK";
        return new SceneLedger(
            sceneId_,
            coordinateProfile,
            mode,
            instances_,
            aabbOf(ListModule.Filter(FSharpFunc<SceneInstance, bool>.FromConverter(i => !i.gradeValue.Equals(SceneAssetGrade.LogicalAsset)), instances_)),
            ListModule.Sort(ListModule.Map(FSharpFunc<Tuple<string, SceneInstance>, string>.FromConverter(tupledArg => tupledArg.Item1), assetLinked)),
            loopMetric<double>(assetLinked, FSharpFunc<SceneInstance, FSharpOption<double>>.FromConverter(i => i.massKgOptValue), FuncConvert.FromFunc<double, double, double>((x, y) => x + y), 0.0),
            loopMetric<int>(assetLinked, FSharpFunc<SceneInstance, FSharpOption<int>>.FromConverter(i => i.anchorBoltsOptValue), FuncConvert.FromFunc<int, int, int>((x, y) => x + y), 0),
            SeqModule.ToList<string>(diagnostics));
    }

    /// <summary>Three-number JSON array [x, y, z].</summary>
    internal static JsonNode vectorJson(SceneVector3 v)
    {
        // Components are written as raw doubles, without the three-decimal rounding used in the
        // sceneId.
        return EngineeringCommon.array(new JsonNode[]
        {
            JsonValue.Create(v.X),
            JsonValue.Create(v.Y),
            JsonValue.Create(v.Z)
        });
    }

    public static JsonNode instanceJson(SceneInstance i)
    {
        // The grade label uses the same mapping as `sceneId`, so the exported kind and the hashed
        // lifecycle always agree.
        var kind = i.gradeValue.Equals(SceneAssetGrade.LogicalAsset) ? "LOGICAL"
            : i.gradeValue.Equals(SceneAssetGrade.DisplayPreviewAsset) ? "DISPLAY_PREVIEW"
            : "PHYSICAL";
        return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, JsonNode>[] {
            new Tuple<string, JsonNode>("instanceId", JsonValue.Create(i.instanceIdValue)),
            new Tuple<string, JsonNode>("unitId", JsonValue.Create(i.unitIdValue)),
            new Tuple<string, JsonNode>("workId", JsonValue.Create(i.workIdValue)),
            new Tuple<string, JsonNode>("workQualifiedId", JsonValue.Create(i.workQualifiedIdValue)),
            new Tuple<string, JsonNode>("system", JsonValue.Create(i.systemNameValue)),
            new Tuple<string, JsonNode>("flow", JsonValue.Create(i.flowNameValue)),
            new Tuple<string, JsonNode>("assetTypeId", JsonValue.Create(i.assetTypeIdValue)),
            new Tuple<string, JsonNode>("assetId",
                (i.assetIdOptValue == null)
                    ? null
                    : JsonValue.Create(i.assetIdOptValue.Value)),
            new Tuple<string, JsonNode>("kind", JsonValue.Create(kind)),
            new Tuple<string, JsonNode>("position", vectorJson(i.positionValue)),
            new Tuple<string, JsonNode>("quaternion",
                EngineeringCommon.array(new JsonNode[]
                {
                    JsonValue.Create(i.orientationValue.QX),
                    JsonValue.Create(i.orientationValue.QY),
                    JsonValue.Create(i.orientationValue.QZ),
                    JsonValue.Create(i.orientationValue.QW)
                })),
            new Tuple<string, JsonNode>("scale", vectorJson(i.scaleValue)),
            new Tuple<string, JsonNode>("halfExtentsM",
                (i.halfExtentsOptValue == null) ? null : vectorJson(i.halfExtentsOptValue.Value)),
            new Tuple<string, JsonNode>("massKg",
                (i.massKgOptValue == null)
                    ? null
                    : JsonValue.Create(i.massKgOptValue.Value)),
            new Tuple<string, JsonNode>("anchorBolts",
                (i.anchorBoltsOptValue == null)
                    ? null
                    : JsonValue.Create(i.anchorBoltsOptValue.Value)),
            new Tuple<string, JsonNode>("sourceBindingVerified", JsonValue.Create(i.sourceBindingVerifiedValue)),
            new Tuple<string, JsonNode>("physicalExecutionEligible",
                JsonValue.Create(i.gradeValue.Equals(SceneAssetGrade.PhysicalAsset))),
            new Tuple<string, JsonNode>("placementBasis", JsonValue.Create(i.placementBasisValue))
        }));
    }

    internal static int CountByGrade(SceneLedger ledger, SceneAssetGrade grade)
    {
        // Counts every instance of the grade, explicit and fallback alike, across the whole
        // ledger.
        return ListModule.Filter(FSharpFunc<SceneInstance, bool>.FromConverter(i => i.gradeValue.Equals(grade)), ledger.InstancesValue).Length;
    }

    /// <summary>
    /// Scene ledger JSON: schema melronor-scene-ledger/1, Y-up right-handed,
    /// m/rad units, quaternion xyzw.
    /// </summary>
    public static JsonObject ledgerJson(SceneLedger ledger)
    {
        // The axis, handedness, unit and quaternion-order fields are constant. Every ledger from
        // this builder declares the same frame, whatever the binding contained.
        return EngineeringCommon.CreateJsonObject(ListModule.OfArray(
            new Tuple<string, JsonNode>[]
            {
                new Tuple<string, JsonNode>("schema", JsonValue.Create("melronor-scene-ledger/1")),
                new Tuple<string, JsonNode>("sceneId", JsonValue.Create(ledger.SceneIdValue)),
                new Tuple<string, JsonNode>("coordinateProfile", JsonValue.Create(ledger.CoordinateProfileValue)),
                new Tuple<string, JsonNode>("upAxis", JsonValue.Create("+Y")),
                new Tuple<string, JsonNode>("handedness", JsonValue.Create("RIGHT_HANDED")),
                new Tuple<string, JsonNode>("units", JsonValue.Create("m/rad")),
                new Tuple<string, JsonNode>("quaternionOrder", JsonValue.Create("xyzw")),
                new Tuple<string, JsonNode>("mode", JsonValue.Create(ledger.ModeValue)),
                new Tuple<string, JsonNode>("counts",
                    EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, JsonNode>[]
                    {
                        new Tuple<string, JsonNode>("physical",
                            JsonValue.Create(SceneCoordinateProjector.CountByGrade(ledger, SceneAssetGrade.PhysicalAsset))),
                        new Tuple<string, JsonNode>("logical",
                            JsonValue.Create(SceneCoordinateProjector.CountByGrade(ledger, SceneAssetGrade.LogicalAsset))),
                        new Tuple<string, JsonNode>("displayPreview",
                            JsonValue.Create(SceneCoordinateProjector.CountByGrade(ledger, SceneAssetGrade.DisplayPreviewAsset)))
                    }))),
                new Tuple<string, JsonNode>("placedAabbM",
                    (ledger.PlacedAabbValue == null)
                        ? null
                        : EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, JsonNode>[]
                        {
                            new Tuple<string, JsonNode>("min", vectorJson(ledger.PlacedAabbValue.Value.MinCorner)),
                            new Tuple<string, JsonNode>("max", vectorJson(ledger.PlacedAabbValue.Value.MaxCorner))
                        }))),
                new Tuple<string, JsonNode>("physicalAssetIds",
                    EngineeringCommon.array(ledger.PhysicalAssetIdsValue.Select(value => (JsonNode)JsonValue.Create(value)))),
                new Tuple<string, JsonNode>("physicalMassKgTotal", (ledger.PhysicalMassKgValue == null)
                    ? JsonValue.Create("NOT_PROVIDED")
                    : JsonValue.Create(ledger.PhysicalMassKgValue.Value)),
                new Tuple<string, JsonNode>("physicalAnchorBoltsTotal",
                    (ledger.PhysicalAnchorBoltsValue == null)
                        ? JsonValue.Create("NOT_PROVIDED")
                        : JsonValue.Create(ledger.PhysicalAnchorBoltsValue.Value)),
                new Tuple<string, JsonNode>("instances",
                    EngineeringCommon.array(ledger.InstancesValue.Select(i => SceneCoordinateProjector.instanceJson(i)))),
                new Tuple<string, JsonNode>("diagnostics",
                    EngineeringCommon.array(ledger.DiagnosticsValue.Select(value => (JsonNode)JsonValue.Create(value)))),
                new Tuple<string, JsonNode>("physicalAcceptance", JsonValue.Create("NOT_RUN"))
            }));
    }

    internal static bool SpecMentionsAddress(string specText, string address)
    {
        // An empty address never matches, so a Work with no bound address is not reported as
        // mentioned.
        if (!string.Equals(address, ""))
        {
            // Matching the quoted form avoids prefix hits: address I0.1 matches "I0.1" in the text
            // but not "I0.10".
            return specText.Contains("\"" + address + "\"");
        }
        return false;
    }

    internal static FSharpOption<string> ChannelAddressFor(
        FSharpList<IoChannelBindingV2> typedChannels, IrWork w, bool isInput)
    {
        var channel = ListModule.TryFind(FSharpFunc<IoChannelBindingV2, bool>.FromConverter(
            c =>
            {
                // For outputs (isInput false) any non-input direction matches. For inputs only the
                // input direction does.
                if (c.Direction.Equals(IoDirectionV2.IoDirInput) == isInput)
                {
                    // Channels with neither a PLC address nor a plant channel are skipped
                    // entirely.
                    if (c.PlcAddressOpt != null || c.PlantChannel != null)
                    {
                        // A channel matches a Work by its logical path equalling the qualified id
                        // or the plain id, or by listing the Work's Id among its writers.
                        if (string.Equals(c.LogicalPath, w.QualifiedId) ||
                            string.Equals(c.LogicalPath, w.Id))
                        {
                            return true;
                        }

                        return ListModule.Exists(
                            FSharpFunc<IoChannelWriterSpecV2, bool>.FromConverter(
                                x => string.Equals(x.WriterWorkId, w.Id)),
                            c.Writers);
                    }
                }

                return false;
            }), typedChannels);
        // The first matching channel in list order wins; with none, the result is None.
        if (channel == null) return null;
        var value = channel.Value;
        var address = value.PlcAddressOpt;
        var name = value.PlantChannel;
        // The PLC address is preferred, and the plant channel name is used only when the address
        // is absent.
        return (address != null) ? address : name;
    }

    public static WorkIoFacts workIoFacts(ControlProjectIr ir,
        FSharpList<IoChannelBindingV2> typedChannels, IrWork w)
    {
        // Only the first binding-plan entry for this Work Id is used. Without one, both addresses
        // are empty strings.
        var description = ListModule.TryFind(FSharpFunc<IoBindingEntry, bool>.FromConverter(b => string.Equals(b.WorkId, w.Id)), ir.IoBindingPlan);
        var inputAddress = (description == null) ? "" : description.Value.SensorInputAddress;
        var outputAddress = (description == null) ? "" : description.Value.ActuatorOutputAddress;
        // The search text joins the Work's own I/O specs and those of each call binding, one per
        // line.
        var body = StringModule.Concat("\n", Operators.op_Append<string>(w.IoSpecs,
            ListModule.Collect(FSharpFunc<IrCallSpec, FSharpList<string>>.FromConverter(c => c.IoSpecs), w.CallBindings)));
        // Item1 of each pair is used as the PLC channel and Item2 as the physical channel, for
        // both the input and the output direction.
        var inputChannels = SceneCoordinateProjector.channelPair(typedChannels, w, body, inputAddress, true);
        var physicalChannel = inputChannels.Item2;
        var plcInputChannel = inputChannels.Item1;
        var outputChannels = SceneCoordinateProjector.channelPair(typedChannels, w, body, outputAddress, false);
        // The constructor receives PLC input, PLC output, physical input and physical output
        // channels, then the input and output addresses from the binding plan.
        return new WorkIoFacts(plcInputChannel, outputChannels.Item1, physicalChannel, outputChannels.Item2, inputAddress, outputAddress);
    }
}
