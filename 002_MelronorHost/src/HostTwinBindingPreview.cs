/*
 * Validates an externally supplied Twin Binding JSON document against a control project and turns
 * it into an immutable preview Plan of placed instances, keyframed motions, per-asset joint
 * limits, adapter rows and works. prepare is the only public entry. It passes the raw text to
 * BuildPlan and turns every InvalidBinding or JsonException thrown on the way into a REJECTED
 * diagnostic object. The parsing helpers (stringValue, optionalString, number, vector, asObject)
 * throw InvalidBinding with the JSON path of the offending node, so each error aborts the whole
 * binding. Joint limits are fetched lazily through the caller's resolveAsset function and cached
 * in a shared FSharpRef map, so each asset is resolved at most once per build. interpolate later
 * samples a validated motion at any alpha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class HostTwinBindingPreview
    {
        /// <summary>
        /// Immutable result of a successful binding validation, handed back inside prepare's Ok
        /// result. Equality and hashing are structural over all five fields, so two plans built
        /// from equivalent input compare equal even when they are distinct objects.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        public sealed class Plan : IEquatable<Plan>, IStructuralEquatable
        {
            /// <summary>
            /// Placed instances from the binding, including logical controller stages, which motion
            /// validation later refuses to animate.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<Instance> instanceList;

            /// <summary>
            /// Keyframe motions that passed every check in BuildKeyframeMotion; declarative
            /// shorthand motions never add an entry here.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<Motion> motionList;

            /// <summary>
            /// Asset id to (joint id to JointLimit), filled by ResolveJointLimits only for assets
            /// whose motions were actually checked.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, FSharpMap<string, JointLimit>> limitTable;

            /// <summary>
            /// Adapter rows kept as raw JSON nodes; they take part in structural equality and
            /// hashing like the typed fields.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal JsonArray adapterArray;

            /// <summary>
            /// Works keyed by string, the same IrWork values that motions and instances refer to.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, IrWork> workTable;

            /// <summary>
            /// Stores the five values as given, without copying or checking; all validation happens
            /// before construction.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Plan))]
            internal Plan(FSharpList<Instance> instances, FSharpList<Motion> motions,
                FSharpMap<string, FSharpMap<string, JointLimit>> limits, JsonArray adapters,
                FSharpMap<string, IrWork> works)
            {
                instanceList = instances;
                motionList = motions;
                limitTable = limits;
                adapterArray = adapters;
                workTable = works;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal FSharpList<Instance> Instances
            {
                [DebuggerNonUserCode]
                get
                {
                    return instanceList;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal FSharpList<Motion> Motions
            {
                [DebuggerNonUserCode]
                get
                {
                    return motionList;
                }
            }

            // The finite joint metadata of every asset actually declared by the
            // Twin Binding. Controller staging Systems deliberately have no row.
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpMap<string, FSharpMap<string, JointLimit>> Limits
            {
                [DebuggerNonUserCode]
                get
                {
                    return limitTable;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal JsonArray Adapters
            {
                [DebuggerNonUserCode]
                get
                {
                    return adapterArray;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal FSharpMap<string, IrWork> Works
            {
                [DebuggerNonUserCode]
                get
                {
                    return workTable;
                }
            }

            public override string ToString()
            {
                // Uses structured "%+A" formatting, which prints every field by name; large plans
                // produce long strings.
                return ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<Plan, string>, Unit, string, string>("%+A")).Invoke(this);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Folds each field's hash into a running value in the fixed order works, adapters,
                // limits, motions, instances. Each step adds the field hash to a shift-and-add mix
                // of the previous value, so changing the order would change every hash produced.
                // Arithmetic wraps on overflow in the default unchecked context.
                var hash = 0;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, workTable)
                    + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, adapterArray)
                    + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, limitTable)
                    + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (motionList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (instanceList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode()
            {
                // Uses the library's generic equality comparer, so the result agrees with the
                // comparer-based overload of Equals.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(Plan obj, IEqualityComparer comp)
            {
                // A null argument is unequal rather than an error, as IStructuralEquatable
                // expects.
                if (obj is null)
                {
                    return false;
                }

                // Compares fields in declaration order and stops at the first difference. Nested
                // values use the supplied comparer, so NaN handling inside joint limits and
                // keyframes follows that comparer.
                return instanceList.Equals((object)obj.instanceList, comp)
                    && motionList.Equals((object)obj.motionList, comp)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, limitTable, obj.limitTable)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, adapterArray, obj.adapterArray)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, workTable, obj.workTable);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // Any non-Plan argument, including null, is simply unequal.
                if (!(obj is Plan plan))
                {
                    return false;
                }

                return Equals(plan, comp);
            }

            public bool Equals(Plan obj)
            {
                if (obj is null)
                {
                    return false;
                }

                // Uses the library's ER equality, under which nested NaN values compare equal to
                // themselves, unlike the comparer overload when given a PER comparer.
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(instanceList, obj.instanceList)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(motionList, obj.motionList)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(limitTable, obj.limitTable)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(adapterArray, obj.adapterArray)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(workTable, obj.workTable);
            }

            public sealed override bool Equals(object obj)
            {
                if (!(obj is Plan plan))
                {
                    return false;
                }

                return Equals(plan);
            }
        }

        /// <summary>
        /// Structural hash for an Instance over all eleven fields, folded in reverse declaration
        /// order (raw node first, instance key last). Instance.GetHashCode delegates here, so any
        /// field added to Instance must be added here and in both equality helpers to keep hash and
        /// equality consistent.
        /// </summary>
        internal static int ComputeInstanceHash(IEqualityComparer comp, Instance @this, Unit unitVar)
        {
            var hash = 0;
            // Optional fields hash as None when absent; the comparer decides how nested lists and
            // JSON nodes contribute.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.rawNode)
                + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.scaleValues)
                + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.quaternionValues)
                + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.positionValues)
                + ((hash << 6) + (hash >> 2)));
            // Strings hash through string.GetHashCode with null mapped to 0, independent of the
            // comparer.
            hash = -1640531527 + ((@this.canonicalId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.sharedOf)
                + ((hash << 6) + (hash >> 2)));
            // The flag contributes 1 or 0, so two instances differing only in Logical get
            // different hashes.
            hash = -1640531527 + ((@this.isLogical ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.assetId)
                + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.linkedWork)
                + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.systemName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.instanceKey?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Compares every field except the instance key and system name. Instance.Equals(Instance,
        /// comp) checks those two first and calls this only when both already match.
        /// </summary>
        internal static bool InstanceEqualsWithComparer(Instance @this, Instance obj, IEqualityComparer comp, Unit unitVar)
        {
            // Order puts the cheap discriminators (work, asset, logical flag) before the transform
            // lists and the raw JSON node, which cost more to compare.
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.linkedWork, obj.linkedWork)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.assetId, obj.assetId)
                && @this.isLogical == obj.isLogical
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.sharedOf, obj.sharedOf)
                && string.Equals(@this.canonicalId, obj.canonicalId)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.positionValues, obj.positionValues)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.quaternionValues, obj.quaternionValues)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.scaleValues, obj.scaleValues)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.rawNode, obj.rawNode);
        }

        /// <summary>
        /// Full comparison for the ER overload. Unlike the comparer helper, it rechecks the system
        /// name, because Instance.Equals(Instance) compares only the instance key before calling
        /// here.
        /// </summary>
        internal static bool InstanceEqualsStructural(Instance @this, Instance obj, Unit unitVar)
        {
            return string.Equals(@this.systemName, obj.systemName)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.linkedWork, obj.linkedWork)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.assetId, obj.assetId)
                && @this.isLogical == obj.isLogical
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.sharedOf, obj.sharedOf)
                && string.Equals(@this.canonicalId, obj.canonicalId)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.positionValues, obj.positionValues)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.quaternionValues, obj.quaternionValues)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.scaleValues, obj.scaleValues)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.rawNode, obj.rawNode);
        }

        /// Validates only the explicit external Twin Binding; an absent or blank
        /// binding yields no plan.
        public static FSharpResult<FSharpOption<Plan>, JsonObject> prepare(
            ControlProjectIr ir, FSharpOption<string> rawTwin,
            FSharpFunc<string, FSharpOption<JsonObject>> resolveAsset)
        {
            try
            {
                // A None option is null here, so both an absent binding and text such as "   "
                // take this path and return Ok None.
                if (rawTwin == null || string.IsNullOrWhiteSpace(rawTwin.Value))
                    return FSharpResult<FSharpOption<Plan>, JsonObject>.NewOk(null);
                // Whatever BuildPlan returns is passed through unchanged, so a non-exceptional
                // rejection it produces keeps its own shape.
                return BuildPlan(ir, resolveAsset, rawTwin.Value, null);
            }
            catch (InvalidBinding ex)
            {
                // Data0, Data1 and Data2 are the code, path and message the helper recorded when
                // it threw.
                return FSharpResult<FSharpOption<Plan>, JsonObject>.NewError(
                    diagnostic(ex.Data0, ex.Data1, ex.Data2));
            }
            catch (JsonException)
            {
                // Malformed JSON carries no node path, so the whole binding is reported at the
                // fixed path "twinBinding".
                return FSharpResult<FSharpOption<Plan>, JsonObject>.NewError(diagnostic(
                    "TWIN_BINDING_INVALID_JSON", "twinBinding",
                    "Twin Binding JSON cannot be decoded."));
            }
        }

        /// <summary>
        /// Thin wrappers that lift .NET primitives into JsonNode values for the diagnostic and
        /// preview builders.
        /// </summary>
        internal static JsonNode text(string s) => JsonValue.Create(s);
        internal static JsonNode num(double n) => JsonValue.Create(n);
        internal static JsonNode boolean(bool b) => JsonValue.Create(b);
        /// <summary>
        /// Builds a JsonObject from key/value pairs in list order; JsonObject keeps insertion
        /// order, so serialised output follows the list. A repeated key is overwritten by its later
        /// pair because the indexer assigns rather than adds.
        /// </summary>
        internal static JsonObject BuildJsonObject(FSharpList<Tuple<string, JsonNode>> pairs)
        {
            var result = new JsonObject();
            foreach (var pair in pairs) result[pair.Item1] = pair.Item2;
            return result;
        }
        internal static JsonArray array(FSharpList<double> values)
        {
            // Produces a fresh JSON array of numbers in list order; an empty list yields [].
            var result = new JsonArray();
            foreach (var value in values) result.Add(JsonValue.Create(value));
            return result;
        }
        /// <summary>
        /// Rejection payload with six fixed keys in this order: status, code, path, message,
        /// validationProfile and physicalExecution. The last two repeat the preview markers that
        /// markPreview stamps onto accepted output, so consumers can read both kinds of result the
        /// same way.
        /// </summary>
        internal static JsonObject diagnostic(string code, string path, string message) =>
            BuildJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("status", (JsonNode)text("REJECTED")),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("code", (JsonNode)text(code)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("path", (JsonNode)text(path)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("message", (JsonNode)text(message)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("validationProfile", (JsonNode)text("DISPLAY_PREVIEW")),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("physicalExecution", (JsonNode)text("NOT_RUN")),
                FSharpList<Tuple<string, JsonNode>>.Empty)))))));

        /// <summary>
        /// Returns null both when the property is missing and when it holds a JSON null, because
        /// System.Text.Json.Nodes represents a JSON null as a null node. Callers therefore treat
        /// {"amplitude": null} exactly like an omitted amplitude.
        /// </summary>
        internal static JsonNode memberNode(JsonObject o, string name) =>
            o.TryGetPropertyValue(name, out var value) ? value : null;

        /// <summary>
        /// Accepts only a JSON string with at least one non-whitespace character. A number such as
        /// 5 is rejected rather than converted, and so are "" and " ". Each failure uses the code
        /// TWIN_BINDING_INVALID at the given path.
        /// </summary>
        internal static string stringValue(string path, JsonNode n)
        {
            if (n == null || n.GetValueKind() != JsonValueKind.String)
                throw new InvalidBinding("TWIN_BINDING_INVALID", path, "Expected a nonempty string.");
            var value = n.GetValue<string>();
            // GetValue is reached only after the kind check, so it cannot fail on a non-string
            // here.
            if (string.IsNullOrWhiteSpace(value))
                throw new InvalidBinding("TWIN_BINDING_INVALID", path, "Expected a nonempty string.");
            return value;
        }

        /// <summary>
        /// Reads one identifier that may be spelled under several alias keys, such as instanceId
        /// and instance_id. If none is present, the result is None. If the aliases are present and
        /// agree, their shared value is returned. If any two disagree, an alias conflict is thrown
        /// at the parent path.
        /// </summary>
        internal static FSharpOption<string> optionalString(string path, JsonObject o,
            FSharpList<string> names)
        {
            // Each present alias is validated on its own path first, so a blank alias value fails
            // as an invalid string before any conflict check. A key present with JSON null counts
            // as absent.
            var values = ListModule.Choose(FuncConvert.FromFunc<string, FSharpOption<string>>(name =>
            {
                var n = memberNode(o, name);
                return n == null ? null : FSharpOption<string>.Some(stringValue($"{path}.{name}", n));
            }), names);
            // Duplicates are removed first, so {"instanceId":"a","instance_id":"a"} collapses to
            // the single value "a".
            var distinct = ListModule.Distinct(values);
            // An empty list has a null tail; a list of exactly one item has an empty tail whose
            // own tail is null. Any longer distinct list, such as ["a","b"], falls through to the
            // conflict error.
            if (distinct.TailOrNull == null) return null;
            if (distinct.TailOrNull.TailOrNull == null) return FSharpOption<string>.Some(distinct.HeadOrDefault);
            throw new InvalidBinding("TWIN_BINDING_ALIAS_CONFLICT", path,
                "Identifier aliases have different values.");
        }

        /// <summary>
        /// Accepts only a JSON number that parses to a finite double and returns it. Strings such
        /// as "1.5" are rejected by the kind check.
        /// </summary>
        internal static double number(string path, JsonNode n)
        {
            if (n == null || n.GetValueKind() != JsonValueKind.Number)
                throw new InvalidBinding("TWIN_BINDING_INVALID_NUMBER", path, "Expected a finite JSON number.");
            // Parses the node's raw JSON text with the invariant culture, so the host locale's
            // decimal separator never matters. A literal too large for a double, such as 1e400,
            // parses to infinity and is then rejected by the finiteness check.
            if (!double.TryParse(n.ToJsonString(), NumberStyles.Float,
                    CultureInfo.InvariantCulture, out var result) || !double.IsFinite(result))
                throw new InvalidBinding("TWIN_BINDING_INVALID_NUMBER", path, "Expected a finite JSON number.");
            return result;
        }

        /// <summary>
        /// Reads an optional fixed-length numeric array, used for transform components. An absent
        /// or JSON-null key yields None. A present value must be an array of exactly length
        /// numbers, otherwise TWIN_BINDING_INVALID_TRANSFORM is thrown at path.key.
        /// </summary>
        internal static FSharpOption<FSharpList<double>> vector(string path, int length,
            JsonObject o, string key)
        {
            var value = memberNode(o, key);
            if (value == null) return null;
            // A wrong-length array, such as two items where length is 3, fails here before any
            // element is parsed.
            if (!(value is JsonArray a) || a.Count != length)
                throw new InvalidBinding("TWIN_BINDING_INVALID_TRANSFORM", $"{path}.{key}",
                    $"Expected {length} finite components.");
            // Each element is parsed by number with its own indexed path, like path.key[2], so an
            // error points at the exact bad component.
            return FSharpOption<FSharpList<double>>.Some(SeqModule.ToList(SeqModule.MapIndexed(
                FuncConvert.FromFunc<int, JsonNode, double>((index, item) => number($"{path}.{key}[{index}]", item)), a)));
        }

        /// <summary>
        /// Casts to an object or throws at path; null, arrays and scalar values all fail the same
        /// way.
        /// </summary>
        internal static JsonObject asObject(string path, JsonNode n)
        {
            if (n is JsonObject o) return o;
            throw new InvalidBinding("TWIN_BINDING_INVALID", path, "Expected an object.");
        }

        /// <summary>
        /// Compares two optional transform vectors component by component with an absolute
        /// tolerance of 1e-9. For example, [1,2,3] and [1,2,3.0000000005] are equal, but [1,2,3]
        /// and [1,2,3.00001] are not.
        /// </summary>
        internal static bool transformEqual(FSharpOption<FSharpList<double>> left,
            FSharpOption<FSharpList<double>> right)
        {
            // Two None values match, and None against Some never matches.
            if (left == null || right == null) return left == null && right == null;
            var a = left.Value; var b = right.Value;
            // The length check runs first because ForAll2 requires lists of equal length.
            return a.Length == b.Length && ListModule.ForAll2(
                FuncConvert.FromFunc<double, double, bool>((x, y) => Math.Abs(x - y) <= 0.000000001), a, b);
        }

        /// <summary>
        /// Resolves a Work reference through a lookup of reference strings to candidate works. It
        /// throws when the reference is unknown, and also when the candidates carry more than one
        /// distinct Uid.
        /// </summary>
        internal static IrWork ResolveWorkByReference(Dictionary<string, List<IrWork>> workByReference,
            string path, string reference)
        {
            if (!workByReference.TryGetValue(reference, out var candidates))
                throw new InvalidBinding("TWIN_BINDING_UNKNOWN_WORK", path,
                    "Work reference must be an exact UID or qualified Work identifier.");
            // Candidates are de-duplicated by Uid, so a work reachable under the same key more
            // than once still resolves cleanly. Only truly different works make the reference
            // ambiguous. An empty candidate list also gives a length other than one and is
            // reported as ambiguous.
            var unique = SeqModule.ToList(SeqModule.DistinctBy(
                FuncConvert.FromFunc<IrWork, string>(work => work.Uid), candidates));
            if (unique.Length != 1) throw new InvalidBinding("TWIN_BINDING_AMBIGUOUS_WORK", path,
                "Work reference is ambiguous; use its exact UID.");
            return unique.Head;
        }

        /// <summary>
        /// Linear ordinal search of the system names; it returns true on the first exact,
        /// case-sensitive match.
        /// </summary>
        internal static bool ContainsSystem<T>(string system, T unused, FSharpList<string> systems)
        {
            foreach (var candidate in systems)
                if (string.Equals(system, candidate)) return true;
            return false;
        }

        /// <summary>
        /// Follows an instance's chain of Shared references to the first instance that shares
        /// nothing and returns it. For A→B→C, where C has no Shared value, starting at A returns C.
        /// A chain A→B→A throws TWIN_BINDING_SHARED_CYCLE when A is met again.
        /// </summary>
        internal static Instance ResolveSharedRoot(Dictionary<string, Instance> byId,
            FSharpSet<string> visited, string id)
        {
            while (true)
            {
                // The visited check runs before the lookup, so a cycle is reported even when every
                // id in the chain exists.
                if (visited.Contains(id)) throw new InvalidBinding("TWIN_BINDING_SHARED_CYCLE", id,
                    "Shared physical device references form a cycle.");
                // A dangling target anywhere along the chain, not only the starting id, fails with
                // the unknown-instance code at that id.
                if (!byId.TryGetValue(id, out var instance)) throw new InvalidBinding("TWIN_BINDING_UNKNOWN_INSTANCE", id,
                    "Shared physical device target does not exist.");
                if (instance.Shared == null) return instance;
                // FSharpSet is immutable, so the grown set is reassigned; the caller's set is left
                // untouched.
                visited = visited.Add(id);
                id = instance.Shared.Value;
            }
        }

        /// <summary>
        /// Returns the joint limits of one asset and fills a cache shared through limitsByAsset,
        /// the same map that later becomes Plan.Limits. A cached asset returns at once without
        /// calling resolveAsset. A failure throws before the cache is written, so only fully
        /// validated tables are ever stored.
        /// </summary>
        internal static FSharpMap<string, JointLimit> ResolveJointLimits(
            FSharpFunc<string, FSharpOption<JsonObject>> resolveAsset,
            FSharpRef<FSharpMap<string, FSharpMap<string, JointLimit>>> limitsByAsset, string asset)
        {
            var cached = MapModule.TryFind(asset, limitsByAsset.contents);
            if (cached != null) return cached.Value;
            // Assets are resolved only here, on demand for keyframe motions; instances used only
            // for static layout never trigger a lookup.
            var resolved = resolveAsset.Invoke(asset);
            if (resolved == null) throw new InvalidBinding("TWIN_BINDING_ASSET_METADATA_UNAVAILABLE", asset,
                "Declared motion requires actual library joint limits; static layout needs no lookup.");
            var metadata = resolved.Value;
            // The metadata must carry a "joints" array; a missing key, a JSON null or a non-array
            // value all fail.
            if (!(memberNode(metadata, "joints") is JsonArray joints))
                throw new InvalidBinding("TWIN_BINDING_INVALID_JOINT_METADATA", asset,
                    "Library metadata has no joint list.");
            // Each row must be an object with an id and finite min, max and initial numbers. Paths
            // take the form assets.<asset>.joints[i] so that errors name the row.
            var values = SeqModule.ToList(SeqModule.MapIndexed(
                FuncConvert.FromFunc<int, JsonNode, Tuple<string, JointLimit>>((index, row) =>
            {
                var path = $"assets.{asset}.joints[{index}]";
                var o = asObject(path, row);
                var id = requiredString(path, o, FSharpList<string>.Cons("id", FSharpList<string>.Empty));
                var min = number($"{path}.min", memberNode(o, "min"));
                var max = number($"{path}.max", memberNode(o, "max"));
                var initial = number($"{path}.initial", memberNode(o, "initial"));
                // Requires min ≤ initial ≤ max. For example, min -90, max 90 and initial 0 pass;
                // initial 120 or min 10 with max 5 fail. Equal bounds with a matching initial are
                // allowed.
                if (min > max || initial < min || initial > max)
                    throw new InvalidBinding("TWIN_BINDING_INVALID_JOINT_METADATA", path,
                        "Joint limits or initial value are inconsistent.");
                return Tuple.Create(id, new JointLimit(min, max, initial));
            }), joints));
            // Counting distinct ids against rows catches duplicates, which MapModule.OfList would
            // otherwise merge silently with the last row winning.
            var distinctIds = ListModule.Distinct(ListModule.Map(
                FuncConvert.FromFunc<Tuple<string, JointLimit>, string>(it => it.Item1), values));
            if (distinctIds.Length != values.Length) throw new InvalidBinding(
                "TWIN_BINDING_INVALID_JOINT_METADATA", asset, "Library joint IDs are duplicated.");
            // With ids proven unique, the map holds exactly one limit per joint row.
            var result = MapModule.OfList(values);
            limitsByAsset.contents = limitsByAsset.contents.Add(asset, result);
            return result;
        }

        /// <summary>
        /// Validates the shorthand form {"motion":"auto"} with an optional amplitude and instance
        /// id. It never creates a Motion: on success it returns None, so the shorthand adds nothing
        /// to Plan.Motions.
        /// </summary>
        internal static FSharpOption<Motion> BuildDeclarativeMotion(FSharpMap<string, Instance> byFinalId,
            string path, IrWork work, JsonObject motion, JsonNode motionKindNode, Unit unitVar)
        {
            // Only the listed keys may appear on a shorthand motion object.
            checkFields(path, motion, new FSharpSet<string>(FSharpList<string>.Cons("motion", FSharpList<string>.Cons("amplitude", FSharpList<string>.Cons("instanceId", FSharpList<string>.Cons("instance_id", FSharpList<string>.Empty))))));
            var kind = stringValue($"{path}.motion", motionKindNode);
            // The comparison ignores case, so "AUTO" and "Auto" pass; any other kind is sent to
            // the explicit keyframe form.
            if (!kind.Equals("auto", StringComparison.OrdinalIgnoreCase))
                throw new InvalidBinding("TWIN_BINDING_INVALID", $"{path}.motion",
                    "Declarative shorthand motion only supports 'auto'; use explicit keyframes otherwise.");
            // Amplitude is optional and, when present, only range-checked; its value is not kept.
            var amplitudeNode = memberNode(motion, "amplitude");
            if (amplitudeNode != null)
            {
                var amplitude = number($"{path}.amplitude", amplitudeNode);
                // Both bounds are inclusive: 0 and 1 pass, while -0.1 and 1.5 fail.
                if (amplitude < 0 || amplitude > 1)
                    throw new InvalidBinding("TWIN_BINDING_INVALID_NUMBER", $"{path}.amplitude",
                        "Motion amplitude must be within 0..1.");
            }

            // No timing, duration or keyframe is synthesized for the
            // controller's declared system.
            var instanceId = optionalString(path, motion, FSharpList<string>.Cons("instanceId",
                FSharpList<string>.Cons("instance_id", FSharpList<string>.Empty)));
            // The shorthand instance id is optional. When it is given, it gets the same existence,
            // non-logical and work/system checks as a keyframe motion.
            if (instanceId != null)
            {
                var selectedId = instanceId.Value;
                var found = MapModule.TryFind(selectedId, byFinalId);
                if (found == null)
                    throw new InvalidBinding("TWIN_BINDING_UNKNOWN_INSTANCE", $"{path}.instanceId",
                        "Motion instance does not exist.");
                var instance = found.Value;
                if (instance.Logical)
                    throw new InvalidBinding("TWIN_BINDING_LOGICAL_MOTION", path,
                        "A logical controller stage has no physical joints.");
                // The instance must belong to this work's system. If it is also bound to a
                // specific Work, that Work's Id must equal this one. An instance with no Work
                // passes on the system match alone.
                if (!string.Equals(instance.System, work.SystemName) || instance.Work != null &&
                    !string.Equals(instance.Work.Value.Id, work.Id))
                    throw new InvalidBinding("TWIN_BINDING_MOTION_WORK_MISMATCH", path,
                        "Motion must identify the instance bound to this Work/system.");
            }
            // Every path that does not throw ends here with None.
            return null;
        }

        /// <summary>
        /// Validates an explicit keyframe motion for one Work and returns it as Some Motion. Checks
        /// run in this order: allowed keys, instance id, instance existence, non-logical,
        /// work/system match, joint limits of the asset, keyframe count, each frame, endpoints,
        /// equal key sets and strictly increasing alpha. The first failure aborts the build.
        /// </summary>
        internal static FSharpOption<Motion> BuildKeyframeMotion(
            FSharpFunc<string, FSharpOption<JsonObject>> resolveAsset,
            FSharpMap<string, Instance> byFinalId, string path, IrWork work, JsonObject motion,
            FSharpRef<FSharpMap<string, FSharpMap<string, JointLimit>>> limitsByAsset, Unit unitVar)
        {
            checkFields(path, motion, new FSharpSet<string>(FSharpList<string>.Cons("instanceId", FSharpList<string>.Cons("instance_id", FSharpList<string>.Cons("keyframes", FSharpList<string>.Empty)))));
            // Unlike the shorthand, the instance id is mandatory here, under either alias
            // spelling.
            var instanceId = requiredString(path, motion, FSharpList<string>.Cons("instanceId",
                FSharpList<string>.Cons("instance_id", FSharpList<string>.Empty)));
            var found = MapModule.TryFind(instanceId, byFinalId);
            if (found == null)
                throw new InvalidBinding("TWIN_BINDING_UNKNOWN_INSTANCE", $"{path}.instanceId",
                    "Motion instance does not exist.");
            var instance = found.Value;
            // A logical controller stage has no joints to animate, so it is rejected before any
            // asset lookup.
            if (instance.Logical)
                throw new InvalidBinding("TWIN_BINDING_LOGICAL_MOTION", path,
                    "A logical controller stage has no physical joints.");
            if (!string.Equals(instance.System, work.SystemName) || instance.Work != null &&
                !string.Equals(instance.Work.Value.Id, work.Id))
                throw new InvalidBinding("TWIN_BINDING_MOTION_WORK_MISMATCH", path,
                    "Motion must identify the instance bound to this Work/system.");
            // Limits are resolved before the keyframe array is inspected. Asset metadata must
            // therefore be obtainable even when the keyframes are malformed, and a lookup failure
            // is reported ahead of any keyframe error.
            var jointLimits = ResolveJointLimits(resolveAsset, limitsByAsset, instance.Asset.Value);
            // Inclusive bounds: 2 keyframes are the minimum needed to span the endpoints, and 256
            // is the maximum. A missing or non-array value fails with the same message.
            if (!(memberNode(motion, "keyframes") is JsonArray keyframes) || keyframes.Count < 2 || keyframes.Count > 256)
                throw new InvalidBinding("TWIN_BINDING_INVALID_KEYFRAME", path,
                    "Motion requires 2..256 keyframes.");
            // Each frame is parsed in array order; the frames are not sorted, so later checks see
            // them as declared.
            var frames = SeqModule.ToList(SeqModule.MapIndexed(
                FuncConvert.FromFunc<int, JsonNode, Keyframe>((index, row) =>
            {
                var framePath = $"{path}.keyframes[{index}]";
                var o = asObject(framePath, row);
                // A frame may contain only alpha and joints; any extra key is rejected.
                checkFields(framePath, o, new FSharpSet<string>(FSharpList<string>.Cons("alpha", FSharpList<string>.Cons("joints", FSharpList<string>.Empty))));
                var alpha = number(framePath + ".alpha", memberNode(o, "alpha"));
                // Each alpha is checked for the inclusive range 0..1 here; the exact endpoints and
                // their order are checked later over the whole list.
                if (alpha < 0 || alpha > 1)
                    throw new InvalidBinding("TWIN_BINDING_INVALID_KEYFRAME", framePath,
                        "Keyframe alpha must be in 0..1.");
                var jointsObject = asObject(framePath + ".joints", memberNode(o, "joints"));
                // An empty joints object is rejected, so every frame moves at least one joint.
                if (jointsObject.Count == 0)
                    throw new InvalidBinding("TWIN_BINDING_INVALID_KEYFRAME", framePath,
                        "Keyframe joint map must not be empty.");
                // Each joint value must be a finite number that names a joint in the asset's
                // metadata and lies within that joint's min and max.
                var values = SeqModule.Map(FuncConvert.FromFunc<KeyValuePair<string, JsonNode>, Tuple<string, double>>(pair =>
                {
                    var value = number($"{framePath}.joints.{pair.Key}", pair.Value);
                    var limitFound = MapModule.TryFind(pair.Key, jointLimits);
                    if (limitFound == null)
                        throw new InvalidBinding("TWIN_BINDING_UNKNOWN_JOINT",
                            $"{framePath}.joints.{pair.Key}", "Joint ID is absent from actual asset metadata.");
                    var limit = limitFound.Value;
                    // Bounds are inclusive, and only min and max apply. For limits -90..90, a
                    // value of 90 passes and 90.5 fails. The initial value plays no part here.
                    if (value < limit.Minimum || value > limit.Maximum)
                        throw new InvalidBinding("TWIN_BINDING_JOINT_LIMIT",
                            $"{framePath}.joints.{pair.Key}",
                            "Declared joint value exceeds actual library limits.");
                    return Tuple.Create(pair.Key, value);
                }), jointsObject);
                // A frame's joint values are stored in a map keyed by joint id. Ids are unique
                // because they come from one JSON object.
                return new Keyframe(alpha, MapModule.OfSeq(values));
            }), keyframes));
            // The first frame must have alpha exactly 0 and the last exactly 1, with no tolerance.
            // For example, [0.1, 1] fails here, and so does [0, 0.999999].
            if (frames.Head.Alpha != 0 || ListModule.Last(frames).Alpha != 1)
                throw new InvalidBinding("TWIN_BINDING_INVALID_KEYFRAME", path,
                    "Motion keyframes must cover exact endpoints 0 and 1.");
            // The first frame's joint ids set the key set that every other frame must match.
            var keys = new FSharpSet<string>(SeqModule.Map(
                FuncConvert.FromFunc<Tuple<string, double>, string>(it => it.Item1),
                MapModule.ToSeq(frames.Head.Joints)));
            // Every frame must name the same joints. A frame that adds or omits even one joint id
            // is rejected, which lets interpolate index the right frame by the left frame's keys.
            if (ListModule.Exists(FuncConvert.FromFunc<Keyframe, bool>(frame => !new FSharpSet<string>(
                        SeqModule.Map(FuncConvert.FromFunc<Tuple<string, double>, string>(it => it.Item1),
                            MapModule.ToSeq(frame.Joints))).Equals(keys)),
                frames))
                throw new InvalidBinding("TWIN_BINDING_INVALID_KEYFRAME", path,
                    "Every keyframe must have the same joint key set.");
            // Consecutive alphas must rise strictly. For example, [0, 0.4, 1] passes, while [0,
            // 0.4, 0.4, 1] or [0, 0.7, 0.3, 1] fail. This also rules out a zero-width span that
            // would divide by zero in interpolate.
            if (ListModule.Exists(FuncConvert.FromFunc<Tuple<Keyframe, Keyframe>, bool>(it => it.Item1.Alpha >= it.Item2.Alpha),
                    ListModule.Pairwise(frames)))
                throw new InvalidBinding("TWIN_BINDING_INVALID_KEYFRAME", path,
                    "Keyframe alpha values must strictly increase.");
            // Keeps the resolved work and instance together with the validated frames.
            return FSharpOption<Motion>.Some(new Motion(work, instance, frames));
        }

        /// <summary>
        /// Samples a validated keyframe list at alpha by linear blending between the two frames
        /// that bracket it. It relies on BuildKeyframeMotion's rules: endpoints 0 and 1, strictly
        /// increasing alpha, and the same joint keys in every frame.
        /// </summary>
        internal static FSharpMap<string, double> interpolate(FSharpList<Keyframe> frames, double alpha)
        {
            // Out-of-range input is clamped first, so -2 samples alpha 0 and 3 samples alpha 1.
            var clamped = Math.Max(0, Math.Min(1, alpha));
            // Takes the first adjacent pair whose closed range holds the alpha. At a shared
            // boundary such as 0.5 in frames [0, 0.5, 1], the earlier pair (0, 0.5) wins with
            // fraction 1, which gives the same values as the later pair would at fraction 0.
            var span = ListModule.TryFind(FuncConvert.FromFunc<Tuple<Keyframe, Keyframe>, bool>(
                    candidate => clamped >= candidate.Item1.Alpha && clamped <= candidate.Item2.Alpha),
                ListModule.Pairwise(frames));
            // If no pair matches, the first and last frames are used as bounds. Given endpoints 0
            // and 1 and a clamped alpha, a matching pair is always found for valid frames.
            var bounds = span != null ? span.Value : Tuple.Create(frames.Head, ListModule.Last(frames));
            var left = bounds.Item1; var right = bounds.Item2;
            // Worked example: frames at alpha 0 {j:0}, 0.5 {j:10} and 1 {j:20}, sampled at 0.75.
            // The pair is (0.5, 1), so the fraction is (0.75 - 0.5) / 0.5 = 0.5.
            var fraction = (clamped - left.Alpha) / (right.Alpha - left.Alpha);
            // Continuing the example, j becomes 10 + (20 - 10) * 0.5 = 15. The map follows the
            // left frame's keys, and right.Joints[key] is safe because every frame shares the same
            // key set.
            return MapModule.Map(FuncConvert.FromFunc<string, double, double>(
                (key, value) => value + (right.Joints[key] - value) * fraction), left.Joints);
        }

        /// <summary>
        /// Stamps the three preview markers onto an existing JSON object, overwriting any values
        /// already held under those keys. The object is changed in place.
        /// </summary>
        internal static void markPreview(JsonObject value)
        {
            value["poseAuthority"] = text("DECLARED_TWIN_TRANSFORM");
            value["validationProfile"] = text("DISPLAY_PREVIEW");
            value["physicalExecution"] = text("NOT_RUN");
        }

        /// <summary>
        /// Exception that carries a binding error as code, path and message. Only prepare catches
        /// it and turns it into a diagnostic object; it never escapes the public entry point.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Exception)]
        internal class InvalidBinding : Exception, IStructuralEquatable
        {
            /// <summary>
            /// Fields exposed as Data0, Data1 and Data2, which prepare reads in that order as code,
            /// path and message.
            /// </summary>
            internal string errorCode;
            internal string errorPath;
            internal string errorMessage;
            internal InvalidBinding(string data0, string data1, string data2)
            {
                this.errorCode = data0;
                this.errorPath = data1;
                this.errorMessage = data2;
            }

            internal InvalidBinding()
            {
            }

            protected InvalidBinding(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string Data0 => this.errorCode;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal string Data1 => this.errorPath;

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal string Data2 => this.errorMessage;

            /// <summary>
            /// The exception message is the structured "%+A" rendering of the exception, so it
            /// includes the code, path and message fields by name.
            /// </summary>
            public override string Message =>
                ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<InvalidBinding, string>, Unit, string, string>("%+A")).Invoke(this);

            /// <summary>
            /// Hashes the message, the path and then the code, so exceptions with the same triple
            /// hash alike.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                var hash = 0;
                hash = -1640531527 + ((Data2?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((Data1?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((Data0?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Any Exception argument is accepted, but only an InvalidBinding with the same code,
            /// path and message compares equal. Base-class state such as the stack trace is
            /// ignored.
            /// </summary>
            internal bool Equals(Exception obj, IEqualityComparer comp)
            {
                if (obj is InvalidBinding invalidBinding)
                {
                    return string.Equals(Data0, invalidBinding.Data0)
                        && string.Equals(Data1, invalidBinding.Data1)
                        && string.Equals(Data2, invalidBinding.Data2);
                }

                return false;
            }

            /// <summary>
            /// A non-Exception argument, including null, is unequal.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is Exception exception))
                {
                    return false;
                }

                return Equals(exception, comp);
            }

            /// <summary>
            /// The plain overload compares the same three strings with ordinal string equality as
            /// the comparer overload.
            /// </summary>
            internal bool Equals(Exception obj)
            {
                if (obj is InvalidBinding invalidBinding)
                {
                    return string.Equals(Data0, invalidBinding.Data0)
                        && string.Equals(Data1, invalidBinding.Data1)
                        && string.Equals(Data2, invalidBinding.Data2);
                }

                return false;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Exception exception))
                {
                    return false;
                }

                return Equals(exception);
            }
        }

        /// <summary>
        /// Inclusive range and initial value of one joint, built only by ResolveJointLimits after
        /// it checks min ≤ initial ≤ max. It is compared structurally and can be ordered.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class JointLimit :
            IEquatable<JointLimit>, IStructuralEquatable, IComparable<JointLimit>, IComparable,
            IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double minimumValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double maximumValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double initialValue;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal double Minimum
            {
                [DebuggerNonUserCode]
                get
                {
                    return minimumValue;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal double Maximum
            {
                [DebuggerNonUserCode]
                get
                {
                    return maximumValue;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal double Initial
            {
                [DebuggerNonUserCode]
                get
                {
                    return initialValue;
                }
            }

            /// <summary>
            /// Stores the three numbers as given; the min ≤ initial ≤ max rule is checked by the
            /// caller, not here.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(JointLimit))]
            internal JointLimit(double minimum, double maximum, double initial)
            {
                minimumValue = minimum;
                maximumValue = maximum;
                initialValue = initial;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<JointLimit, string>, Unit, string, string>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A null argument sorts before this instance, giving 1; otherwise the comparison is
            /// delegated to CompareJointLimits.
            /// </summary>
            public int CompareTo(JointLimit obj)
            {
                if (obj is null)
                {
                    return 1;
                }

                return CompareJointLimits(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException for an argument of another type.
                return CompareTo((JointLimit)obj);
            }

            /// <summary>
            /// Uses the supplied IComparer through CompareJointLimitsWithComparer; a null argument
            /// again gives 1.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var other = (JointLimit)obj;
                if (other is null)
                {
                    return 1;
                }

                return CompareJointLimitsWithComparer(comp, this, other, null);
            }

            /// <summary>
            /// Hashes initial, maximum and then minimum through the comparer, so limits with equal
            /// components hash alike.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                var hash = 0;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, initialValue)
                    + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, maximumValue)
                    + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, minimumValue)
                    + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Uses ==, under which a NaN bound never equals itself. The plain Equals uses
            /// double.Equals, which treats NaN as equal to NaN. ResolveJointLimits only stores
            /// finite numbers, so the two agree for validated limits.
            /// </summary>
            internal bool Equals(JointLimit obj, IEqualityComparer comp)
            {
                if (obj is null)
                {
                    return false;
                }

                return minimumValue == obj.minimumValue
                    && maximumValue == obj.maximumValue
                    && initialValue == obj.initialValue;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is JointLimit jointLimit))
                {
                    return false;
                }

                return Equals(jointLimit, comp);
            }

            /// <summary>
            /// Uses double.Equals, so NaN components count as equal here, unlike in the comparer
            /// overload.
            /// </summary>
            public bool Equals(JointLimit obj)
            {
                if (obj is null)
                {
                    return false;
                }

                return minimumValue.Equals(obj.minimumValue)
                    && maximumValue.Equals(obj.maximumValue)
                    && initialValue.Equals(obj.initialValue);
            }

            public sealed override bool Equals(object obj)
            {
                if (!(obj is JointLimit jointLimit))
                {
                    return false;
                }

                return Equals(jointLimit);
            }
        }

        /// <summary>
        /// One placed object from the binding: its key, owning system, optional bound Work and
        /// asset, logical flag, optional shared target, canonical id, optional transform vectors
        /// and the raw JSON node it was read from. Equality and hashing use all eleven fields
        /// through the shared helpers above.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class Instance :
            IEquatable<Instance>, IStructuralEquatable
        {
            /// <summary>
            /// Key under which motions look the instance up through the byFinalId map.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string instanceKey;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string systemName;

            /// <summary>
            /// None when the instance is bound only to a system. The motion checks then accept any
            /// work of that system.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<IrWork> linkedWork;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<string> assetId;

            /// <summary>
            /// True for a controller stage with no physical joints; motions targeting it are
            /// rejected.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool isLogical;

            /// <summary>
            /// Id of another instance whose physical device this one reuses; ResolveSharedRoot
            /// follows these links to the first instance with no Shared value.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<string> sharedOf;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string canonicalId;

            /// <summary>
            /// Optional transform vectors, each None when the key was absent. Their lengths are
            /// fixed by the vector calls that read them.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<FSharpList<double>> positionValues;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<FSharpList<double>> quaternionValues;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<FSharpList<double>> scaleValues;

            /// <summary>
            /// Original JSON node, kept so later stages can read fields that are not parsed here.
            /// It takes part in equality and hashing.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal JsonObject rawNode;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string Id
            {
                [DebuggerNonUserCode]
                get
                {
                    return instanceKey;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal string System
            {
                [DebuggerNonUserCode]
                get
                {
                    return systemName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpOption<IrWork> Work
            {
                [DebuggerNonUserCode]
                get
                {
                    return linkedWork;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal FSharpOption<string> Asset
            {
                [DebuggerNonUserCode]
                get
                {
                    return assetId;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal bool Logical
            {
                [DebuggerNonUserCode]
                get
                {
                    return isLogical;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            internal FSharpOption<string> Shared
            {
                [DebuggerNonUserCode]
                get
                {
                    return sharedOf;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            internal string Canonical
            {
                [DebuggerNonUserCode]
                get
                {
                    return canonicalId;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            internal FSharpOption<FSharpList<double>> Position
            {
                [DebuggerNonUserCode]
                get
                {
                    return positionValues;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8)]
            internal FSharpOption<FSharpList<double>> Quaternion
            {
                [DebuggerNonUserCode]
                get
                {
                    return quaternionValues;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9)]
            internal FSharpOption<FSharpList<double>> Scale
            {
                [DebuggerNonUserCode]
                get
                {
                    return scaleValues;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 10)]
            internal JsonObject Raw
            {
                [DebuggerNonUserCode]
                get
                {
                    return rawNode;
                }
            }

            /// <summary>
            /// Stores all eleven values without checks; consistency between them is enforced where
            /// instances are built.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Instance))]
            internal Instance(string id, string system, FSharpOption<IrWork> work, FSharpOption<string> asset,
                bool logical, FSharpOption<string> shared, string canonical,
                FSharpOption<FSharpList<double>> position, FSharpOption<FSharpList<double>> quaternion,
                FSharpOption<FSharpList<double>> scale, JsonObject raw)
            {
                instanceKey = id;
                systemName = system;
                linkedWork = work;
                assetId = asset;
                isLogical = logical;
                sharedOf = shared;
                canonicalId = canonical;
                positionValues = position;
                quaternionValues = quaternion;
                scaleValues = scale;
                rawNode = raw;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<Instance, string>, Unit, string, string>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Delegates to ComputeInstanceHash so that the hash stays consistent with both
            /// equality helpers.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return ComputeInstanceHash(comp, this, null);
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the instance key and system name directly, then defers the remaining nine
            /// fields to InstanceEqualsWithComparer.
            /// </summary>
            internal bool Equals(Instance obj, IEqualityComparer comp)
            {
                if (obj is null)
                {
                    return false;
                }

                if (!string.Equals(instanceKey, obj.instanceKey))
                {
                    return false;
                }

                if (!string.Equals(systemName, obj.systemName))
                {
                    return false;
                }

                return InstanceEqualsWithComparer(this, obj, comp, null);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is Instance instance))
                {
                    return false;
                }

                return Equals(instance, comp);
            }

            /// <summary>
            /// Checks the instance key first as a cheap early exit; InstanceEqualsStructural then
            /// compares the other ten fields, including the system name.
            /// </summary>
            public bool Equals(Instance obj)
            {
                if (obj is null)
                {
                    return false;
                }

                if (string.Equals(instanceKey, obj.instanceKey))
                {
                    return InstanceEqualsStructural(this, obj, null);
                }

                return false;
            }

            public sealed override bool Equals(object obj)
            {
                if (!(obj is Instance instance))
                {
                    return false;
                }

                return Equals(instance);
            }
        }

        /// <summary>
        /// One sample of a motion: an alpha in 0..1 and the target value of each listed joint.
        /// Keyframes sort by alpha, then by joint map.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class Keyframe :
            IEquatable<Keyframe>, IStructuralEquatable, IComparable<Keyframe>, IComparable,
            IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double alphaValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, double> jointValues;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal double Alpha
            {
                [DebuggerNonUserCode]
                get
                {
                    return alphaValue;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal FSharpMap<string, double> Joints
            {
                [DebuggerNonUserCode]
                get
                {
                    return jointValues;
                }
            }

            /// <summary>
            /// Stores alpha and joint map unchecked; BuildKeyframeMotion validates both before it
            /// constructs a Keyframe.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Keyframe))]
            internal Keyframe(double alpha, FSharpMap<string, double> joints)
            {
                alphaValue = alpha;
                jointValues = joints;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<Keyframe, string>, Unit, string, string>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by alpha and uses the joint map only to break ties. For example, alpha 0.2
            /// sorts before 0.6 regardless of joints. A null argument gives 1.
            /// </summary>
            public int CompareTo(Keyframe obj)
            {
                if (obj is null)
                {
                    return 1;
                }

                var comp = LanguagePrimitives.GenericComparer;
                int order;
                if (alphaValue < obj.alphaValue)
                {
                    order = -1;
                }
                else if (alphaValue > obj.alphaValue)
                {
                    order = 1;
                }
                else if (alphaValue == obj.alphaValue)
                {
                    order = 0;
                }
                else
                {
                    order = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, alphaValue, obj.alphaValue);
                }

                if (order != 0)
                {
                    return order;
                }

                // Equal alphas fall back to comparing the joint maps with the library's generic
                // comparer.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
                    LanguagePrimitives.GenericComparer, jointValues, obj.jointValues);
            }

            public int CompareTo(object obj)
            {
                return CompareTo((Keyframe)obj);
            }

            /// <summary>
            /// Same ordering as CompareTo(Keyframe), except that both the NaN fallback and the
            /// joint-map tie-break use the supplied comparer.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var other = (Keyframe)obj;
                if (other is null)
                {
                    return 1;
                }

                int order;
                if (alphaValue < other.alphaValue)
                {
                    order = -1;
                }
                else if (alphaValue > other.alphaValue)
                {
                    order = 1;
                }
                else if (alphaValue == other.alphaValue)
                {
                    order = 0;
                }
                else
                {
                    order = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, alphaValue, other.alphaValue);
                }

                if (order != 0)
                {
                    return order;
                }

                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, jointValues,
                    other.jointValues);
            }

            /// <summary>
            /// Hashes the joint map and then alpha through the comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                var hash = 0;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, jointValues)
                    + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, alphaValue)
                    + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false at once when the alphas differ under ==, so a NaN alpha never equals
            /// itself here, before the joint maps are compared.
            /// </summary>
            internal bool Equals(Keyframe obj, IEqualityComparer comp)
            {
                if (obj is null || !(alphaValue == obj.alphaValue))
                {
                    return false;
                }

                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, jointValues, obj.jointValues);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is Keyframe keyframe))
                {
                    return false;
                }

                return Equals(keyframe, comp);
            }

            /// <summary>
            /// Uses double.Equals for alpha, under which NaN equals NaN, then compares the joint
            /// maps with ER equality.
            /// </summary>
            public bool Equals(Keyframe obj)
            {
                if (obj is null || !alphaValue.Equals(obj.alphaValue))
                {
                    return false;
                }

                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(jointValues, obj.jointValues);
            }

            public sealed override bool Equals(object obj)
            {
                if (!(obj is Keyframe keyframe))
                {
                    return false;
                }

                return Equals(keyframe);
            }
        }

        /// <summary>
        /// A validated animation: the Work it belongs to, the non-logical instance it moves and at
        /// least two keyframes from alpha 0 to 1 with the same joint keys. interpolate turns the
        /// frames into joint values for any alpha.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class Motion :
            IEquatable<Motion>, IStructuralEquatable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal IrWork motionWork;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Instance motionInstance;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<Keyframe> motionFrames;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal IrWork Work
            {
                [DebuggerNonUserCode]
                get
                {
                    return motionWork;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal Instance Instance
            {
                [DebuggerNonUserCode]
                get
                {
                    return motionInstance;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpList<Keyframe> Frames
            {
                [DebuggerNonUserCode]
                get
                {
                    return motionFrames;
                }
            }

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Motion))]
            internal Motion(IrWork work, Instance instance, FSharpList<Keyframe> frames)
            {
                motionWork = work;
                motionInstance = instance;
                motionFrames = frames;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<Motion, string>, Unit, string, string>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Hashes the frames, the instance and then the work, each through its own structural
            /// GetHashCode with the comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                var hash = 0;
                hash = -1640531527 + (motionFrames.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (motionInstance.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (motionWork.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the work, then the instance, then the frames, and stops at the first
            /// difference.
            /// </summary>
            internal bool Equals(Motion obj, IEqualityComparer comp)
            {
                if (obj is null)
                {
                    return false;
                }

                if (!motionWork.Equals((object)obj.motionWork, comp))
                {
                    return false;
                }

                if (!motionInstance.Equals(obj.motionInstance, comp))
                {
                    return false;
                }

                return motionFrames.Equals((object)obj.motionFrames, comp);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is Motion motion))
                {
                    return false;
                }

                return Equals(motion, comp);
            }

            /// <summary>
            /// Same field order as the comparer overload, using each field's plain Equals and ER
            /// equality for the frame list.
            /// </summary>
            public bool Equals(Motion obj)
            {
                if (obj is null)
                {
                    return false;
                }

                if (!motionWork.Equals(obj.motionWork))
                {
                    return false;
                }

                if (!motionInstance.Equals(obj.motionInstance))
                {
                    return false;
                }

                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(motionFrames, obj.motionFrames);
            }

            public sealed override bool Equals(object obj)
            {
                if (!(obj is Motion motion))
                {
                    return false;
                }

                return Equals(motion);
            }
        }
    }
}
