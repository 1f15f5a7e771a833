using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Reporting;
using Melronor.Export.Abstractions;
using static Melronor.Export.Abstractions.HardwareCatalogSchema;

namespace Melronor.Export.Electrical
{
    // E5xx read-only vendor hardware catalog.  It parses the packaged copy of
    // the SSoT data/config/hardware-catalog.json and exposes directly
    // auditable I/O modules to the rack builder.  A project may override only
    // part-number/manufacturer/capacity fields; unknown vendor, override keys
    // and modules fail rather than falling back or inventing silicon.
    public static partial class VendorHardwareCatalog
    {
        public static FSharpList<string> supportedVendors =>
            App.Reporting.ModuleOrdering.VendorNames;

        public static FSharpList<string> ioKinds =>
            App.Reporting.ModuleOrdering.ChannelTypes;

        public static FSharpList<string> overrideKeys =>
            App.Reporting.ModuleOrdering.ModuleAttributeNames;

        public static FSharpList<HardwareModuleKind> infrastructureRoles =>
            App.Reporting.ModuleOrdering.ModuleKinds;

        internal static bool ContainsText(string value, FSharpList<string> values)
        {
            foreach (var item in values)
            {
                if (string.Equals(value, item))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The packaged catalog JSON, embedded in this assembly under the name the report cites.
        /// </summary>
        internal static string readResourceText()
        {
            using var stream = typeof(VendorHardwareCatalog).Assembly.GetManifestResourceStream("Melronor.Export.Electrical.HardwareCatalog.json")
                ?? throw new InvalidOperationException("EXPORT-E500_CATALOG_INVALID: embedded resource Melronor.Export.Electrical.HardwareCatalog.json is missing");
            using var reader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8);
            return reader.ReadToEnd();
        }

        // Preset tables come only from the SSoT catalog.  Any parse,
        // validation or path failure is an engineering error.
        internal static FSharpList<VendorCatalog> LoadCatalogOnce()
        {
            var parsed = parseCatalogJson(readResourceText());
            if (parsed.IsError)
            {
                var message = String.Join("; ", parsed.ErrorValue);
                throw new InvalidOperationException($"EXPORT-E500_CATALOG_INVALID: {message}");
            }
            var catalogs = parsed.ResultValue;
            // Vendor coverage is checked only after parsing and schema validation pass, so the
            // error reports the first failing stage and never mixes them.
            var validated = validate(catalogs);
            if (validated.IsError)
            {
                var message = String.Join("; ", validated.ErrorValue);
                throw new InvalidOperationException($"EXPORT-E500_CATALOG_INVALID: {message}");
            }
            var embeddedVendors = ListModule.Map(FuncConvert.FromFunc<VendorCatalog, string>(c => c.Vendor), catalogs);
            var missingVendors = ListModule.Filter(FuncConvert.FromFunc<string, bool>(v => !ContainsText(v, embeddedVendors)), supportedVendors);
            // A non-null TailOrNull means the list is non-empty, so at least one supported vendor
            // is absent from the packaged JSON. All missing names go into one error.
            if (missingVendors.TailOrNull != null)
                throw new InvalidOperationException($"EXPORT-E500_CATALOG_INVALID: vendors missing from the embedded catalog: {String.Join(", ", missingVendors)}");
            return catalogs;
        }

        // Every vendor the embedded catalog ships.  Production builds this
        // once from the SSoT JSON and fails immediately when packaging drift
        // leaves the supported channel table incomplete.
        internal static Lazy<FSharpList<VendorCatalog>> loaded =>
            App.Reporting.ModuleOrdering.VendorCatalogs;

        /// <summary>Vendor key as matched: trimmed and lower case ("LS " and "ls" are one vendor).</summary>
        internal static string normalizeVendor(string vendor) => (vendor ?? "").Trim().ToLowerInvariant();

        /// <summary>The embedded catalogs, loaded and validated on first use.</summary>
        public static FSharpList<VendorCatalog> catalogs() => loaded.Value;

        public static FSharpOption<VendorCatalog> tryFindVendor(string vendor)
        {
            var key = normalizeVendor(vendor);
            return ListModule.TryFind(FuncConvert.FromFunc<VendorCatalog, bool>(c => normalizeVendor(c.Vendor) == key), catalogs());
        }

        public static VendorCatalog requireVendor(string vendor)
        {
            var c = tryFindVendor(vendor);
            return c != null ? c.Value : throw new ArgumentException(
                $"vendor must be one of {String.Join(", ", supportedVendors)}", nameof(vendor));
        }
        internal static HardwareModuleSpec presetFor(VendorCatalog catalog, string kind)
        {
            // A kind name that kindOfText cannot map is reported the same way as a vendor lacking
            // that module, since both mean the catalog cannot serve the channel type.
            var role = kindOfText(kind);
            var preset = role == null ? null : tryFindModule(catalog, role.Value);
            if (preset != null) return preset.Value;
            throw new InvalidOperationException(
                $"EXPORT-E500_CATALOG_INVALID: vendor {catalog.Vendor} declares no {kind} module");
        }

        // Bounded integer override: absent field keeps the preset; a present but
        // non-integer or out-of-range value is an engineering error, never a
        // silent default (the EXPORT-E530 invalid-parameter family).
        internal static int boundedInt(JsonObject part, string key, int fallback, int low, int high)
        {
            var resolved = ReportHelpers.getInt(part, key, fallback);
            EngineeringCommon.require(
                resolved >= low && resolved <= high, key, $"{key} must be {low}..{high}");
            return resolved;
        }

        // selectIoModules — one selection per E5xx kind. Absent parts_overrides
        // returns the vendor preset; recognized per-kind fields replace only
        // manufacturer/part/capacity; unknown keys and empty identities fail.
        public static FSharpList<SelectedIoModule> selectIoModules(string vendor, JsonObject partsOverrides)
        {
            // Fails with ArgumentException before any override is read, so an unknown vendor never
            // gets preset or override handling. Matching uses normalizeVendor on both sides, so
            // the caller's spelling need not match the catalog exactly.
            var catalog = requireVendor(vendor);
            var overrides = partsOverrides ?? new JsonObject();
            // Top-level keys must be channel kinds, and each kind's object may hold only the
            // attribute names. A misspelled key fails the export instead of being ignored.
            ReportHelpers.allowedKeys(overrides, ioKinds);
            // The result holds exactly one selection per channel kind, in ioKinds order, whether
            // or not that kind was overridden.
            return ListModule.Map(FuncConvert.FromFunc<string, SelectedIoModule>(kind =>
            {
                var preset = presetFor(catalog, kind);
                var part = ReportHelpers.getObj(overrides, kind);
                ReportHelpers.allowedKeys(part, overrideKeys);
                // Any key under a kind, even one that only repeats the preset value, marks the
                // whole module as USER_OVERRIDE. The description and order number are then dropped
                // rather than kept from the preset.
                var overridden = part.Count > 0;
                // Channel count must stay 1..1024, so a zero-channel module cannot reach the rack
                // builder. The current budgets allow 0..100000 mA because a module may draw
                // nothing from one supply.
                var channels = boundedInt(part, "channelsPerModule", preset.Channels, 1, 1024);
                var currentBudget = boundedInt(part, "backplaneCurrentMa", preset.BackplaneCurrentMa, 0, 100000);
                var external24vBudget = boundedInt(part, "external24vCurrentMa", preset.External24vCurrentMa, 0, 100000);
                var rawPart = ReportHelpers.getText(part, "partNumber", preset.PartNumber);
                EngineeringCommon.require(
                    !string.IsNullOrWhiteSpace(rawPart), "partNumber", "partNumber cannot be empty");
                var rawMaker = ReportHelpers.getText(part, "manufacturer", preset.Manufacturer);
                EngineeringCommon.require(
                    !string.IsNullOrWhiteSpace(rawMaker), "manufacturer", "manufacturer cannot be empty");
                // The stored part number and manufacturer are trimmed. The blank checks above run
                // on the untrimmed text, so padded whitespace alone is rejected.
                var maker = rawMaker.Trim();
                return new SelectedIoModule(
                    kind, rawPart.Trim(), maker,
                    channels, currentBudget, external24vBudget,
                    overridden ? "Caller-supplied module data (USER_OVERRIDE); not a catalog preset" : preset.Description,
                    overridden ? "" : preset.OrderNumber,
                    overridden ? "USER_OVERRIDE" : "CATALOG_PRESET");
            }), ioKinds);
        }

        // Neutral filler: a catalog vendor that does not ship a role simply
        // contributes an empty orderable set.
        public static FSharpList<InfrastructureModule> infrastructureModules(string vendor)
        {
            var catalog = requireVendor(vendor);
            // Output order follows infrastructureRoles, not the catalog order, so every vendor
            // lists its roles in the same sequence.
            return ListModule.Choose(FuncConvert.FromFunc<HardwareModuleKind, FSharpOption<InfrastructureModule>>(role =>
            {
                var preset = tryFindModule(catalog, role);
                // A vendor without this role is skipped rather than failing; Choose drops it from
                // the result.
                if (preset == null) return null;
                var p = preset.Value;
                return FSharpOption<InfrastructureModule>.Some(new InfrastructureModule(kindText(role), p.PartNumber, p.Manufacturer,
                    p.BackplaneCurrentMa, p.External24vCurrentMa, p.Description, p.OrderNumber));
            }), infrastructureRoles);
        }
    }
}
