using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using AddressParsing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    /// <summary>
    /// Checks the options a caller hands to an export family against that family's option specs,
    /// merges the shared ISO 7200 title-block envelope into family sections, and injects the
    /// engine-owned provenance keys. The option tables live in AddressParsing.ExportOptionTables.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ExportOptionsValidator
    {
        /// <summary>
        /// The value kind of one option. KString carries an optional list of accepted literals,
        /// KInt and KReal carry inclusive bounds.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract class OptionKind
        {
            public static class Tags
            {
                public const int KString = 0;
                public const int KInt = 1;
                public const int KReal = 2;
                public const int KBool = 3;
                public const int KObject = 4;
                public const int KArray = 5;
                public const int KIsoDate = 6;
            }

            internal readonly int _tag;

            internal OptionKind(int tag) { _tag = tag; }

            public int Tag => _tag;

            public static OptionKind NewKString(FSharpOption<FSharpList<string>> item) => new KString(item);
            public static OptionKind NewKInt(long item1, long item2) => new KInt(item1, item2);
            public static OptionKind NewKReal(double item1, double item2) => new KReal(item1, item2);
            public static OptionKind KBool { get; } = new _Plain(Tags.KBool);
            public static OptionKind KObject { get; } = new _Plain(Tags.KObject);
            public static OptionKind KArray { get; } = new _Plain(Tags.KArray);
            public static OptionKind KIsoDate { get; } = new _Plain(Tags.KIsoDate);

            public sealed class KString : OptionKind
            {
                internal readonly FSharpOption<FSharpList<string>> item;
                internal KString(FSharpOption<FSharpList<string>> item) : base(Tags.KString) { this.item = item; }
                public FSharpOption<FSharpList<string>> Item => item;
            }

            public sealed class KInt : OptionKind
            {
                internal readonly long item1;
                internal readonly long item2;
                internal KInt(long item1, long item2) : base(Tags.KInt) { this.item1 = item1; this.item2 = item2; }
                public long Item1 => item1;
                public long Item2 => item2;
            }

            public sealed class KReal : OptionKind
            {
                internal readonly double item1;
                internal readonly double item2;
                internal KReal(double item1, double item2) : base(Tags.KReal) { this.item1 = item1; this.item2 = item2; }
                public double Item1 => item1;
                public double Item2 => item2;
            }

            internal sealed class _Plain : OptionKind
            {
                internal _Plain(int tag) : base(tag) { }
            }
        }

        /// <summary>
        /// One accepted option: its key, value kind, whether it must be given, and its help text.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class OptionSpec
        {
            internal string name;
            internal OptionKind kind;
            internal bool required;
            internal string description;

            public OptionSpec(string name, OptionKind kind, bool required, string description)
            {
                this.name = name;
                this.kind = kind;
                this.required = required;
                this.description = description;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string Name => name;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public OptionKind Kind => kind;

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public bool Required => required;

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public string Description => description;
        }

        /// <summary>
        /// Turns a (name, help) pair into an optional free-text spec.
        /// </summary>
        [Serializable]
        internal sealed class OptionSpecFactory : FSharpFunc<Tuple<string, string>, OptionSpec>
        {
            internal static readonly OptionSpecFactory Instance = new OptionSpecFactory();

            public override OptionSpec Invoke(Tuple<string, string> tupledArg) =>
                new OptionSpec(tupledArg.Item1, OptionKind.NewKString(null), false, tupledArg.Item2);
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        public static FSharpList<string> engineOwnedKeys => ExportOptionTables.EngineInjectedKeys;

        internal static FSharpList<string> TitleBlockKeysOne => ExportOptionTables.AllOptionNames;
        internal static FSharpList<string> TitleBlockKeysTwo => ExportOptionTables.SharedOptionNames;
        internal static FSharpList<string> TitleBlockKeysThree => ExportOptionTables.OrderedSharedOptionNames;
        internal static FSharpList<string> TitleBlockKeysFour => ExportOptionTables.TitleBlockOptionNames;
        internal static FSharpList<string> TitleBlockKeysFive => ExportOptionTables.MediaOptionNames;

        internal static bool isIsoDate(string text) =>
            string.Equals(text, "DETERMINISTIC", StringComparison.Ordinal)
            || string.Equals(text, "UNSPECIFIED", StringComparison.Ordinal)
            || DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);

        /// <summary>
        /// Checks one value against its kind; returns None when it fits, else the reason.
        /// </summary>
        internal static FSharpOption<string> checkKind(string key, OptionKind kind, JsonNode value)
        {
            var culture = ExportOptionTables.InvariantCulture;
            switch (kind)
            {
                case OptionKind.KString s:
                {
                    if (value is not JsonValue sv || sv.GetValueKind() != JsonValueKind.String)
                        return FSharpOption<string>.Some($"Option '{key}' must be a string.");
                    var text = sv.GetValue<string>();
                    if (s.item != null && !ListModule.Contains(text, s.item.Value))
                        return FSharpOption<string>.Some($"Option '{key}' must be one of {string.Join(", ", s.item.Value)}; received '{text}'.");
                    return null;
                }
                case OptionKind.KInt i:
                {
                    if (value is JsonValue iv && iv.GetValueKind() == JsonValueKind.Number && long.TryParse(iv.ToJsonString(), System.Globalization.NumberStyles.Integer, culture, out long n) && n >= i.item1 && n <= i.item2)
                        return null;
                    return FSharpOption<string>.Some($"Option '{key}' must be an integer from {i.item1.ToString(culture)} to {i.item2.ToString(culture)}.");
                }
                case OptionKind.KReal r:
                {
                    if (value is JsonValue rv && rv.GetValueKind() == JsonValueKind.Number && double.TryParse(rv.ToJsonString(), System.Globalization.NumberStyles.Float, culture, out double d) && double.IsFinite(d) && d >= r.item1 && d <= r.item2)
                        return null;
                    return FSharpOption<string>.Some($"Option '{key}' must be a number from {r.item1.ToString(culture)} to {r.item2.ToString(culture)}.");
                }
            }
            switch (kind.Tag)
            {
                case OptionKind.Tags.KBool:
                    return value is JsonValue bv && (bv.GetValueKind() == JsonValueKind.True || bv.GetValueKind() == JsonValueKind.False)
                        ? null : FSharpOption<string>.Some($"Option '{key}' must be true or false.");
                case OptionKind.Tags.KObject:
                    return value is JsonObject ? null : FSharpOption<string>.Some($"Option '{key}' must be a JSON object.");
                case OptionKind.Tags.KArray:
                    return value is JsonArray ? null : FSharpOption<string>.Some($"Option '{key}' must be a JSON array.");
                default:
                    return value is JsonValue dv && dv.GetValueKind() == JsonValueKind.String && isIsoDate(dv.GetValue<string>())
                        ? null : FSharpOption<string>.Some($"Option '{key}' must be a date YYYY-MM-DD, DETERMINISTIC or UNSPECIFIED.");
            }
        }

        /// <summary>
        /// Accepts only the keys the specs name (plus the engine-owned provenance keys, which must
        /// be strings), each with a value of its kind, and every required key. JSON null counts as
        /// absent. On success a deep copy of the options is returned; otherwise one diagnostic per
        /// offending key.
        /// </summary>
        public static FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> validate(string family, FSharpList<OptionSpec> specs, JsonObject options)
        {
            var source = options ?? new JsonObject();
            var errors = new System.Collections.Generic.List<ExportDiagnostic>();
            foreach (var pair in source)
            {
                var key = pair.Key;
                if (ListModule.Contains(key, engineOwnedKeys))
                {
                    if (pair.Value != null && !(pair.Value is JsonValue pv && pv.GetValueKind() == JsonValueKind.String))
                        errors.Add(ExportDiagnostics.invalidOptions(family, key, $"Option '{key}' must be a string."));
                    continue;
                }
                var spec = ListModule.TryFind(FSharpFunc<OptionSpec, bool>.FromConverter(s => string.Equals(s.name, key, StringComparison.Ordinal)), specs);
                if (spec == null)
                {
                    errors.Add(ExportDiagnostics.invalidOptions(family, key, $"Unknown option '{key}' for {family}; accepted: {string.Join(", ", ListModule.Map(FSharpFunc<OptionSpec, string>.FromConverter(s => s.name), specs))}."));
                    continue;
                }
                if (pair.Value == null)
                    continue;
                var problem = checkKind(key, spec.Value.kind, pair.Value);
                if (problem != null)
                    errors.Add(ExportDiagnostics.invalidOptions(family, key, problem.Value));
            }
            foreach (var spec in specs)
            {
                if (spec.required && source[spec.name] == null)
                    errors.Add(ExportDiagnostics.invalidOptions(family, spec.name, $"Option '{spec.name}' is required for {family}."));
            }
            return errors.Count == 0
                ? FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewOk(source.DeepClone().AsObject())
                : FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewError(SeqModule.ToList(errors));
        }

        /// <summary>
        /// Returns a copy of the options with the engine-owned provenance keys set. A key that the
        /// options already carry with another value is read-only and is refused.
        /// </summary>
        public static JsonObject withProvenance(JsonObject options, string sourceHash, string sourceSha, string buildCommit)
        {
            var result = (options ?? new JsonObject()).DeepClone().AsObject();
            foreach (var (key, value) in new[] { ("sourceHash", sourceHash ?? ""), ("sourceSha", sourceSha ?? ""), ("buildCommit", buildCommit ?? "") })
            {
                var given = result[key];
                if (given != null && !(given is JsonValue gv && gv.GetValueKind() == JsonValueKind.String && string.Equals(gv.GetValue<string>(), value, StringComparison.Ordinal)))
                    throw new ArgumentException($"Option '{key}' is injected by the engine and cannot be set.", "ENGINEERING_PROVENANCE_READONLY");
                result[key] = JsonValue.Create(value);
            }
            return result;
        }

        /// <summary>
        /// Resolves the shared title-block envelope: top-level title-block keys of the engineering
        /// options are checked against the shared specs and copied into the section of every
        /// target family whose profile accepts them. When no target family has a section, the
        /// first one gets a new section. A section value that differs from the shared value is a
        /// title-block mismatch; engine-owned keys in the envelope or a section are read-only.
        /// </summary>
        public static FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> resolveTitleBlockEnvelope(FSharpList<string> targetFamilies, JsonObject engineeringOptions)
        {
            var resolved = (engineeringOptions ?? new JsonObject()).DeepClone().AsObject();
            var errors = new System.Collections.Generic.List<ExportDiagnostic>();
            var shared = new JsonObject();
            foreach (var pair in resolved)
            {
                if (ListModule.Contains(pair.Key, ExportOptionTables.AllOptionNames) && pair.Value != null)
                    shared[pair.Key] = pair.Value.DeepClone();
            }
            var sharedCheck = validate("engineering", ExportOptionTables.SharedOptionSpecs, shared);
            if (sharedCheck.IsError)
                errors.AddRange(sharedCheck.ErrorValue);
            var sections = new System.Collections.Generic.List<Tuple<string, JsonObject>>();
            foreach (var family in targetFamilies)
            {
                if (resolved[family] is JsonObject section)
                    sections.Add(Tuple.Create(family, section));
            }
            if (sections.Count == 0 && !targetFamilies.IsEmpty && shared.Count > 0)
            {
                var created = new JsonObject();
                resolved[targetFamilies.Head] = created;
                sections.Add(Tuple.Create(targetFamilies.Head, created));
            }
            foreach (var key in engineOwnedKeys)
            {
                if (resolved[key] != null)
                    errors.Add(new ExportDiagnostic("EXPORT-E400_PROVENANCE_READONLY", 400, "engineering", key, $"Option '{key}' is injected by the engine and cannot be set."));
            }
            foreach (var (family, section) in sections)
            {
                foreach (var key in engineOwnedKeys)
                {
                    if (section[key] != null)
                        errors.Add(new ExportDiagnostic("EXPORT-E400_PROVENANCE_READONLY", 400, family, key, $"Option '{key}' is injected by the engine and cannot be set."));
                }
                var accepted = MapModule.TryFind(family, ExportOptionTables.OptionNamesByProfile);
                if (accepted == null)
                    continue;
                foreach (var pair in shared)
                {
                    if (!ListModule.Contains(pair.Key, accepted.Value))
                        continue;
                    var own = section[pair.Key];
                    if (own == null)
                        section[pair.Key] = pair.Value.DeepClone();
                    else if (!JsonNode.DeepEquals(own, pair.Value))
                        errors.Add(new ExportDiagnostic("EXPORT-E400_TITLEBLOCK_MISMATCH", 400, family, pair.Key, $"Title-block option '{pair.Key}' of {family} differs from the shared value."));
                }
            }
            return errors.Count == 0
                ? FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewOk(resolved)
                : FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewError(SeqModule.ToList(errors));
        }
    }
}
