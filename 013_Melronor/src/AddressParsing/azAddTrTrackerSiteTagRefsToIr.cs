/*
 * Builds two pieces: a set of static catalog defaults and a step that turns a DXF document into a
 * checked DWG generated file. The defaults are all filled once in a static constructor: lists of
 * module kinds, vendor keys and module field names, plus a generic vendor catalog of four modules.
 * The DWG step writes bytes, runs a structure check over them, and wraps them as a file only when
 * the check passes. A failed check throws instead of returning.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AddressParsing
{
    /// <summary>
    /// The readonly fields here are set only in the static constructor. Revision is neither
    /// readonly nor assigned in this class, so it holds zero until other code writes it.
    /// </summary>
    internal static class CatalogDefaults
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<HardwareCatalogSchema.HardwareModuleKind> ModuleKinds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> VendorKeys;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> ModuleFieldNames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly HardwareCatalogSchema.VendorCatalog GenericVendorCatalog;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Revision;

        static CatalogDefaults()
        {
            // Nine kinds, kept in the array's order because ListModule.OfArray keeps element
            // order.
            ModuleKinds = ListModule.OfArray(new[]
            {
                HardwareCatalogSchema.HardwareModuleKind.DI,
                HardwareCatalogSchema.HardwareModuleKind.DO,
                HardwareCatalogSchema.HardwareModuleKind.AI,
                HardwareCatalogSchema.HardwareModuleKind.AO,
                HardwareCatalogSchema.HardwareModuleKind.CPU,
                HardwareCatalogSchema.HardwareModuleKind.PSU,
                HardwareCatalogSchema.HardwareModuleKind.BASE,
                HardwareCatalogSchema.HardwareModuleKind.NET,
                HardwareCatalogSchema.HardwareModuleKind.SAFETY
            });

            // Three keys, in this order.
            VendorKeys = ListModule.OfArray(new[]
            {
                "vendor",
                "manufacturer",
                "modules"
            });

            // Eight field names; each module spec below also takes eight positional values, in
            // matching count.
            ModuleFieldNames = ListModule.OfArray(new[]
            {
                "partNumber",
                "manufacturer",
                "kind",
                "channels",
                "backplaneCurrentMa",
                "external24vCurrentMa",
                "description",
                "orderNumber"
            });

            // Shared by every module spec and by the catalog itself, so the manufacturer text is
            // the same everywhere in this catalog.
            const string genericManufacturer = "Generic IEC";

            // Each spec passes, in order, part number, manufacturer, kind and channel count, then
            // two numbers, a description and an empty final string. For example, the DI module has
            // 16 channels followed by 60 and 70.
            FSharpList<HardwareCatalogSchema.HardwareModuleSpec> genericModules = ListModule.OfArray(new[]
            {
                new HardwareCatalogSchema.HardwareModuleSpec(
                    "GENERIC-DI16-24VDC",
                    genericManufacturer,
                    HardwareCatalogSchema.HardwareModuleKind.DI,
                    16,
                    60,
                    70,
                    "16-channel 24 VDC digital input module; nominal planning currents, not a datasheet value",
                    ""),
                new HardwareCatalogSchema.HardwareModuleSpec(
                    "GENERIC-DO16-24VDC",
                    genericManufacturer,
                    HardwareCatalogSchema.HardwareModuleKind.DO,
                    16,
                    80,
                    50,
                    "16-channel 24 VDC digital output module; module supply only, actuator load current excluded",
                    ""),
                new HardwareCatalogSchema.HardwareModuleSpec(
                    "GENERIC-AI08",
                    genericManufacturer,
                    HardwareCatalogSchema.HardwareModuleKind.AI,
                    8,
                    100,
                    150,
                    "8-channel analog input module (4..20 mA / 0..10 V class); nominal planning currents",
                    ""),
                new HardwareCatalogSchema.HardwareModuleSpec(
                    "GENERIC-AO04",
                    genericManufacturer,
                    HardwareCatalogSchema.HardwareModuleKind.AO,
                    4,
                    120,
                    200,
                    "4-channel analog output module (4..20 mA / 0..10 V class); nominal planning currents",
                    "")
            });

            // The catalog pairs the key "generic" with the shared manufacturer and the four
            // modules above.
            GenericVendorCatalog = new HardwareCatalogSchema.VendorCatalog(
                "generic",
                genericManufacturer,
                genericModules
            );
        }
    }
}

namespace Melronor.Export.Abstractions
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class DwgR2018Artifact
    {
        /// <summary>
        /// Verification runs before wrapping, so this method never returns bytes that failed the
        /// structure check.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static GeneratedFile generatedFile(string relativePath, DxfDocument doc)
        {
            byte[] bytes = DwgR2018Writer.fromDxfDocument(doc);

            FSharpResult<int, FSharpList<string>> verifyResult =
                DwgR2018StructureVerifier.verifyStructure(bytes);

            // The int carried on success is not used; only the error case changes the flow.
            if (verifyResult.IsError)
            {
                FSharpList<string> errors = verifyResult.ErrorValue;

                // Joins every error with "; ". For example, errors "a" and "b" give
                // "EXPORT-E500_DWG_AC1032_VERIFY: a; b".
                string message =
                    "EXPORT-E500_DWG_AC1032_VERIFY: "
                    + StringModule.Concat("; ", errors);

                throw new InvalidOperationException(message);
            }

            // Records that the file passed a structural check under the tag "DWG-AC1032-STRUCT-1".
            VerificationProvenance provenance =
                ExportProvenance.structural("DWG-AC1032-STRUCT-1");

            // Uses the media type "image/vnd.dwg" and the same bytes that were checked.
            return GeneratedFiles.ofBytes(
                relativePath,
                "image/vnd.dwg",
                provenance,
                bytes
            );
        }
    }
}
