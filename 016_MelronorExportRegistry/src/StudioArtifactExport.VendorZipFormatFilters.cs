/*
 * Supplies the small predicate and projection objects, each an FSharpFunc, that the
 * StudioArtifactExport partial class hands to F# collection functions to pick vendors, generated
 * files, engineering artifacts and diagnostics. Each filter either keeps one string captured by
 * its constructor or keeps nothing and exposes a shared static Instance. Its Invoke compares one
 * property of the item against that string or a fixed path or extension. The string-stage classes
 * wrap a curried string function: each applied argument returns the next wrapper, and the last
 * argument returns the string itself. EngineeringExportByFamily keeps the export context given at
 * construction and, for each family name, derives options and generates that family's export.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.HmiScada;
using Melronor.Export.PlcVendors;

namespace Melronor.Export.Registry;

public static partial class StudioArtifactExport
{
    /// <summary>
    /// Matches a vendor whose ZipFormatName equals the captured format; static string.Equals is
    /// ordinal and case-sensitive, so with zipFormat "Zip" a vendor reporting "zip" is rejected,
    /// and two null strings compare equal.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterOne : FSharpFunc<VendorDescriptor, bool>
    {
        /// <summary>
        /// Public and mutable; Invoke reads it on every call, so assigning it after construction
        /// changes which vendors match from then on.
        /// </summary>
        public string zipFormat;

        /// <summary>
        /// The debugger treats the constructor as non-user code, so Just My Code stepping passes
        /// over this plain field assignment.
        /// </summary>
        [DebuggerNonUserCode]
        internal VendorZipFormatFilterOne(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            // The static overload is used rather than ZipFormatName.Equals, so a null
            // ZipFormatName gives false (or true against a null zipFormat) instead of throwing.
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same exact, case-sensitive ZipFormatName match as VendorZipFormatFilterOne, as a separate
    /// type with its own captured format.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterTwo : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterTwo(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Tests a vendor the same way as VendorZipFormatFilterOne, using the format captured when this
    /// instance was built.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterThree : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterThree(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same ordinal ZipFormatName equality predicate; a vendor passes only when its name matches
    /// zipFormat character for character.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterFour : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterFour(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Identical vendor test to the classes above, kept as its own type with its own mutable
    /// zipFormat field.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterFive : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterFive(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Selects vendors whose ZipFormatName equals zipFormat under ordinal, case-sensitive
    /// comparison.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterSix : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterSix(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same vendor predicate; for example, with zipFormat "tar" a vendor named "tar " with a
    /// trailing space does not match.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterSeven : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterSeven(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same exact ZipFormatName comparison against the format passed to this constructor.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterEight : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterEight(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same ordinal vendor filter; each instance compares against the format it was built with.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterNine : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterNine(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same ZipFormatName predicate as VendorZipFormatFilterOne, as a separate type.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterTen : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterTen(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Selects vendors by exact ZipFormatName, case-sensitive, against the captured format.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterEleven : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterEleven(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same vendor test; differing letter case in the format name makes it return false.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterTwelve : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterTwelve(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same ordinal ZipFormatName equality against this instance's zipFormat.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterThirteen : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterThirteen(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same vendor predicate, its own captured format and type.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterFourteen : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterFourteen(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same exact, case-sensitive ZipFormatName match.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterFifteen : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterFifteen(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Same vendor filter as the classes above, with its own zipFormat.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterSixteen : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterSixteen(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Last of the vendor format predicates; same ordinal ZipFormatName equality.
    /// </summary>
    [Serializable]
    internal sealed class VendorZipFormatFilterSeventeen : FSharpFunc<VendorDescriptor, bool>
    {
        public string zipFormat;

        [DebuggerNonUserCode]
        internal VendorZipFormatFilterSeventeen(string zipFormat)
        {
            this.zipFormat = zipFormat;
        }

        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, this.zipFormat);
        }
    }

    /// <summary>
    /// Selects the single generated file at relative path "media/artifact.3d.build-show.html"; the
    /// whole path is compared ordinally, so the same name in another folder, with backslash
    /// separators or in different case does not match.
    /// </summary>
    [Serializable]
    internal sealed class BuildShowHtmlFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal BuildShowHtmlFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return string.Equals(file.RelativePath, string.Concat("media/", "artifact.3d.build-show.html"));
        }

        /// <summary>
        /// The filter holds no state, so one shared instance is built when the type initializes and
        /// reused by every caller.
        /// </summary>
        internal static readonly BuildShowHtmlFileFilter Instance = new BuildShowHtmlFileFilter();
    }

    /// <summary>
    /// Selects the generated file whose full RelativePath is exactly
    /// "media/scene3d-build-export.zip", compared ordinally and case-sensitively.
    /// </summary>
    [Serializable]
    internal sealed class Scene3dBuildZipFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal Scene3dBuildZipFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return string.Equals(file.RelativePath, string.Concat("media/", "scene3d-build-export.zip"));
        }

        internal static readonly Scene3dBuildZipFilter Instance = new Scene3dBuildZipFilter();
    }

    /// <summary>
    /// Matches engineering artifacts by exact FileName, ordinal and case-sensitive, unlike the
    /// GeneratedFile extension filters below that ignore case.
    /// </summary>
    [Serializable]
    internal sealed class ArtifactFileNameFilter : FSharpFunc<EngineeringArtifact, bool>
    {
        public string fileName;

        [DebuggerNonUserCode]
        internal ArtifactFileNameFilter(string fileName)
        {
            this.fileName = fileName;
        }

        public override bool Invoke(EngineeringArtifact artifact)
        {
            return string.Equals(artifact.FileName, this.fileName);
        }
    }

    /// <summary>
    /// Innermost wrapper of the three-argument chain: it forwards the final argument to Inner and
    /// returns Inner's string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringStage : FSharpFunc<string, string>
    {
        /// <summary>
        /// Hidden from debugger variable windows, so inspecting a stage shows the wrapper rather
        /// than the wrapped function.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringStage(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Middle layer: takes the second argument, applies it to Inner and wraps the resulting
    /// one-argument function in a StringStage.
    /// </summary>
    [Serializable]
    internal sealed class StringStageFactory : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringStageFactory(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            // Inner is applied at once, before the wrapper exists, so any work Inner does for this
            // argument happens on this call, not on the later one.
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringStage(next);
        }
    }

    /// <summary>
    /// Outer layer of a curried three-string function; outer.Invoke(a).Invoke(b).Invoke(c) returns
    /// what the wrapped function gives for a, b and c in that order, each step passing through one
    /// wrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringStageFactoryOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringStageFactoryOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
            // Wraps the partial result so the next argument goes through StringStageFactory and
            // then StringStage.
            return new StringStageFactory(next);
        }
    }

    /// <summary>
    /// Maps a family name to a pair of that name and its generated export, so mapping a list of
    /// families gives results keyed by family; every call shares the same captured context.
    /// </summary>
    [Serializable]
    internal sealed class EngineeringExportByFamily : FSharpFunc<string, Tuple<string, EngineeringExport>>
    {
        /// <summary>
        /// Given to optionsFor together with sourceHash for each family.
        /// </summary>
        public string codeCommit;

        /// <summary>
        /// The snapshot every family is generated from; the same object is passed on each call.
        /// </summary>
        public ExportSnapshot snapshot;

        public string sourceHash;

        /// <summary>
        /// The one format placed in the format set for every family.
        /// </summary>
        public string engineeringFormat;

        /// <summary>
        /// Base options; optionsFor derives each family's options from them.
        /// </summary>
        public JsonObject resolvedOptions;

        [DebuggerNonUserCode]
        internal EngineeringExportByFamily(string codeCommit, ExportSnapshot snapshot, string sourceHash, string engineeringFormat,
            JsonObject resolvedOptions)
        {
            this.codeCommit = codeCommit;
            this.snapshot = snapshot;
            this.sourceHash = sourceHash;
            this.engineeringFormat = engineeringFormat;
            this.resolvedOptions = resolvedOptions;
        }

        public override Tuple<string, EngineeringExport> Invoke(string family)
        {
            // Options are derived per family from the shared resolved options, the family name,
            // sourceHash and codeCommit, in that argument order.
            JsonObject jsonObject = EngineeringExports.optionsFor(resolvedOptions, family, sourceHash, "", codeCommit);
            // The family name comes first in the tuple so results can be matched back to their
            // family; generateFor receives a one-element set holding only engineeringFormat.
            return new Tuple<string, EngineeringExport>(family,
                EngineeringExports.generateFor(snapshot, family, jsonObject,
                    SetModule.Singleton<string>(engineeringFormat)));
        }
    }

    /// <summary>
    /// Keeps artifacts whose FileName ends with the captured extension, compared ordinally and
    /// case-sensitively; with extension ".st", "main.ST" is rejected.
    /// </summary>
    [Serializable]
    internal sealed class ArtifactExtensionFilter : FSharpFunc<EngineeringArtifact, bool>
    {
        public string extension;

        [DebuggerNonUserCode]
        internal ArtifactExtensionFilter(string extension)
        {
            this.extension = extension;
        }

        public override bool Invoke(EngineeringArtifact item)
        {
            // EndsWith throws ArgumentNullException when extension is null, and a null FileName
            // throws NullReferenceException.
            return item.FileName.EndsWith(extension, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Innermost wrapper of the four-argument chain that ErrorMessageFormatter starts; it returns
    /// Inner's result for the last argument unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringStageAlt : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringStageAlt(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Applies the third argument and wraps the one-argument remainder in a StringStageAlt.
    /// </summary>
    [Serializable]
    internal sealed class StringStageFactoryAlt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringStageFactoryAlt(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringStageAlt(next);
        }
    }

    /// <summary>
    /// Applies the second argument and wraps the remainder in a StringStageFactoryAlt.
    /// </summary>
    [Serializable]
    internal sealed class StringStageFactoryOuterAlt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringStageFactoryOuterAlt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
            return new StringStageFactoryAlt(next);
        }
    }

    /// <summary>
    /// Outermost layer of a curried four-string function; four successive Invoke calls pass through
    /// this class, StringStageFactoryOuterAlt, StringStageFactoryAlt and StringStageAlt before
    /// returning whatever the wrapped function yields for the four arguments.
    /// </summary>
    [Serializable]
    internal sealed class ErrorMessageFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal ErrorMessageFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(value);
            // Each layer applies its argument immediately, so the wrapped function sees the
            // arguments in call order.
            return new StringStageFactoryOuterAlt(next);
        }
    }

    /// <summary>
    /// True for a diagnostic whose Code is exactly one of two codes, compared ordinally and
    /// case-sensitively; any other code, including null, gives false.
    /// </summary>
    [Serializable]
    internal sealed class UnsupportedDiagnosticFilter : FSharpFunc<ExportDiagnostic, bool>
    {
        [DebuggerNonUserCode]
        internal UnsupportedDiagnosticFilter()
        {
        }

        public override bool Invoke(ExportDiagnostic d)
        {
            // The first code is tested first and returns at once; the second comparison runs only
            // when the first fails.
            if (string.Equals(d.Code, "PLC_NUMERIC_PROFILE_UNSUPPORTED"))
            {
                return true;
            }

            return string.Equals(d.Code, "EXPORT-E422_ADDRESS_COLLISION");
        }

        internal static readonly UnsupportedDiagnosticFilter Instance = new UnsupportedDiagnosticFilter();
    }

    /// <summary>
    /// Projects each diagnostic to its Message text as is, with no trimming or formatting.
    /// </summary>
    [Serializable]
    internal sealed class DiagnosticMessageSelector : FSharpFunc<ExportDiagnostic, string>
    {
        [DebuggerNonUserCode]
        internal DiagnosticMessageSelector()
        {
        }

        public override string Invoke(ExportDiagnostic d)
        {
            return d.Message;
        }

        /// <summary>
        /// Stateless, so one shared instance is reused.
        /// </summary>
        internal static readonly DiagnosticMessageSelector Instance = new DiagnosticMessageSelector();
    }

    /// <summary>
    /// Selects the generated file whose RelativePath is exactly "scada/scada_opcua_nodeset.xml";
    /// the folder is part of the comparison.
    /// </summary>
    [Serializable]
    internal sealed class ScadaNodesetFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal ScadaNodesetFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return string.Equals(file.RelativePath,
                "scada/scada_opcua_nodeset.xml");
        }

        internal static readonly ScadaNodesetFileFilter Instance = new ScadaNodesetFileFilter();
    }

    /// <summary>
    /// Selects the file at the exact relative path "hmi/hmi_vendors_bundle.zip", case-sensitive.
    /// </summary>
    [Serializable]
    internal sealed class HmiVendorsBundleFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal HmiVendorsBundleFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return string.Equals(file.RelativePath,
                "hmi/hmi_vendors_bundle.zip");
        }

        internal static readonly HmiVendorsBundleFileFilter Instance = new HmiVendorsBundleFileFilter();
    }

    /// <summary>
    /// Compares against HmiScadaExportProvider.scadaReportHtmlPath rather than a literal, so this
    /// filter follows that value wherever it points.
    /// </summary>
    [Serializable]
    internal sealed class ScadaReportHtmlFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal ScadaReportHtmlFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return string.Equals(file.RelativePath, HmiScadaExportProvider.scadaReportHtmlPath);
        }

        internal static readonly ScadaReportHtmlFileFilter Instance = new ScadaReportHtmlFileFilter();
    }

    /// <summary>
    /// Selects the file whose RelativePath equals HmiScadaExportProvider.scadaReportPdfPath,
    /// ordinally.
    /// </summary>
    [Serializable]
    internal sealed class ScadaReportPdfFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal ScadaReportPdfFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return string.Equals(file.RelativePath, HmiScadaExportProvider.scadaReportPdfPath);
        }

        internal static readonly ScadaReportPdfFileFilter Instance = new ScadaReportPdfFileFilter();
    }

    /// <summary>
    /// Tests FileName, not RelativePath, with a case-insensitive ordinal ending check: "Scene.USDA"
    /// matches, "scene.usda.bak" does not.
    /// </summary>
    [Serializable]
    internal sealed class UsdaFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal UsdaFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(".usda", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly UsdaFileFilter Instance = new UsdaFileFilter();
    }

    /// <summary>
    /// Case-insensitive ".dwg" ending test on FileName, whatever folder the file sits in.
    /// </summary>
    [Serializable]
    internal sealed class DwgFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal DwgFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly DwgFileFilter Instance = new DwgFileFilter();
    }

    /// <summary>
    /// Keeps files whose FileName ends in ".pdf" in any letter case, so it also matches the SCADA
    /// report PDF when its FileName has that ending.
    /// </summary>
    [Serializable]
    internal sealed class PdfFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal PdfFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly PdfFileFilter Instance = new PdfFileFilter();
    }

    /// <summary>
    /// Case-insensitive ".dxf" ending test on FileName.
    /// </summary>
    [Serializable]
    internal sealed class DxfFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal DxfFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(".dxf", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly DxfFileFilter Instance = new DxfFileFilter();
    }

    /// <summary>
    /// Same ".dwg" test as DwgFileFilter, with its own shared instance.
    /// </summary>
    [Serializable]
    internal sealed class DwgFileFilterAlt : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal DwgFileFilterAlt()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly DwgFileFilterAlt Instance = new DwgFileFilterAlt();
    }

    /// <summary>
    /// Same case-insensitive ".pdf" ending test as PdfFileFilter.
    /// </summary>
    [Serializable]
    internal sealed class PdfFileFilterAlt : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal PdfFileFilterAlt()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly PdfFileFilterAlt Instance = new PdfFileFilterAlt();
    }

    /// <summary>
    /// Same ".dxf" ending test as DxfFileFilter, a separate type and instance.
    /// </summary>
    [Serializable]
    internal sealed class DxfFileFilterAlt : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal DxfFileFilterAlt()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(".dxf", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly DxfFileFilterAlt Instance = new DxfFileFilterAlt();
    }

    /// <summary>
    /// Extension test with a captured suffix, ordinal but case-insensitive, unlike
    /// ArtifactExtensionFilter; with extension ".DXF", "plan.dxf" matches.
    /// </summary>
    [Serializable]
    internal sealed class GeneratedFileExtensionFilter : FSharpFunc<GeneratedFile, bool>
    {
        /// <summary>
        /// Public and mutable; read afresh on every Invoke.
        /// </summary>
        public string extension;

        [DebuggerNonUserCode]
        internal GeneratedFileExtensionFilter(string extension)
        {
            this.extension = extension;
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Passes any generated file whose FileName ends in ".zip", ignoring case; it checks only the
    /// name's ending, not the folder, so it is broader than the exact-path zip filters above.
    /// </summary>
    [Serializable]
    internal sealed class ZipFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal ZipFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly ZipFileFilter Instance = new ZipFileFilter();
    }

    /// <summary>
    /// Passes any generated file whose FileName ends in ".json", ignoring case; "Report.JSON"
    /// matches, "data.json5" does not.
    /// </summary>
    [Serializable]
    internal sealed class JsonFileFilter : FSharpFunc<GeneratedFile, bool>
    {
        [DebuggerNonUserCode]
        internal JsonFileFilter()
        {
        }

        public override bool Invoke(GeneratedFile file)
        {
            return file.FileName.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly JsonFileFilter Instance = new JsonFileFilter();
    }
}
