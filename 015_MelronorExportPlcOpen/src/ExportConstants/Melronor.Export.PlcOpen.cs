/*
 * Holds the fixed configuration for the GRAFCET export: service tags, the accepted format names as
 * lists and as sets, the schema of options a caller may pass, one shared provider instance and a
 * counter. Every member is static and set by a field initializer, and the runtime runs these in
 * the order written when the class is first used. Both sets are filled from members of
 * GrafcetExportProvider, not from the name lists beside them. A change to a list therefore does
 * not carry over to its set, or the other way round.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Melronor.Export.Abstractions;

namespace ExportConstants
{
    /// <summary>
    /// Internal members mean only code in the same assembly reads these values, and each field's
    /// attribute hides it from debugger variable views.
    /// </summary>
    internal static class GrafcetExportSettings
    {
        /// <summary>
        /// Two tags, kept in the order written, because Cons puts each item at the head and the
        /// nesting is read from the outside in.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> ServiceTags = FSharpList<string>.Cons("SVC-10-PLC", FSharpList<string>.Cons("SVC-14-TIMING", FSharpList<string>.Empty));

        /// <summary>
        /// Fourteen names: the bare "grafcet", seven hyphenated forms from "grafcet-zip" to
        /// "grafcet-agrafe", and six dotted file names such as "grafcet.json" or
        /// "grafcet.agrafe.xmi". The dotted group has no counterpart for the zip form.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> AllFormatNames = FSharpList<string>.Cons("grafcet", FSharpList<string>.Cons("grafcet-zip", FSharpList<string>.Cons("grafcet-json", FSharpList<string>.Cons("grafcet-svg", FSharpList<string>.Cons("grafcet-html", FSharpList<string>.Cons("grafcet-pdf", FSharpList<string>.Cons("grafcet-dxf", FSharpList<string>.Cons("grafcet-agrafe", FSharpList<string>.Cons("grafcet.json", FSharpList<string>.Cons("grafcet.svg", FSharpList<string>.Cons("grafcet.html", FSharpList<string>.Cons("grafcet.pdf", FSharpList<string>.Cons("grafcet.dxf", FSharpList<string>.Cons("grafcet.agrafe.xmi", FSharpList<string>.Empty))))))))))))));

        /// <summary>
        /// Built from GrafcetExportProvider.TargetAliases rather than from AllFormatNames. An F#
        /// set keeps its items sorted and drops duplicates, so its order need not match any list
        /// here, and a repeated alias counts once.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpSet<string> AllFormatSet = new FSharpSet<string>(Melronor.Export.PlcOpen.GrafcetExportProvider.TargetAliases);

        /// <summary>
        /// Seven names, the hyphenated entries of AllFormatNames without the bare "grafcet",
        /// starting with "grafcet-zip".
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> BundleFormatNames = FSharpList<string>.Cons("grafcet-zip", FSharpList<string>.Cons("grafcet-json", FSharpList<string>.Cons("grafcet-svg", FSharpList<string>.Cons("grafcet-html", FSharpList<string>.Cons("grafcet-pdf", FSharpList<string>.Cons("grafcet-dxf", FSharpList<string>.Cons("grafcet-agrafe", FSharpList<string>.Empty)))))));

        /// <summary>
        /// Filled from GrafcetExportProvider.FallbackTargets, not from BundleFormatNames; as with
        /// AllFormatSet, items end up sorted and deduplicated.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpSet<string> BundleFormatSet = new FSharpSet<string>(Melronor.Export.PlcOpen.GrafcetExportProvider.FallbackTargets);

        /// <summary>
        /// Thirteen option specs in the order written. language is limited to ko, en, de or ja, and
        /// paper_size to A4, A3 or A1. Three boolean include flags follow. Then come seven
        /// free-text title-block fields, from document_type to approved_by; their null option is
        /// F#'s None, so they carry no list of allowed values. issue_date is of the ISO date kind.
        /// The third constructor argument is false for every entry. Several descriptions name a
        /// default, such as A3 for paper_size or 'DRAFT' for revision, but nothing here applies
        /// those defaults.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec> ExportOptionSpecs = FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("language", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(FSharpList<string>.Cons("ko", FSharpList<string>.Cons("en", FSharpList<string>.Cons("de", FSharpList<string>.Cons("ja", FSharpList<string>.Empty)))))), false, "Normative title-block & viewer language: ko (KS C IEC 60848), en (IEC 60848:2013), de (DIN EN 60848:2014-12), ja."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("paper_size", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(FSharpList<string>.Cons("A4", FSharpList<string>.Cons("A3", FSharpList<string>.Cons("A1", FSharpList<string>.Empty))))), false, "Unified ISO 5457 sheet format across all emitted formats (default A3)."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("include_gemma_notes", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.KBool, false, "true (default) includes GEMMA (ADEPA) operating-mode reference codes inside quoted G_Mode step comments."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("include_agrafe_xmi", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.KBool, false, "true also emits Project AGRAFE Ecore XMI 2.0 (04_exchange/grafcet.agrafe.xmi) in bundle exports."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("include_macro_expansions", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.KBool, false, "true renders dedicated IEC 60848 E_m..S_m Macrostep expansion sheets for all Call MacroSteps (multi-stage Call Works expand automatically)."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("document_type", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString((FSharpOption<FSharpList<string>>)null), false, "ISO 7200 document type field (clamped to <= 30 characters; defaults to localized normative GRAFCET title)."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("drawing_no", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString((FSharpOption<FSharpList<string>>)null), false, "ISO 7200 drawing identification number."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("revision", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString((FSharpOption<FSharpList<string>>)null), false, "ISO 7200 revision index (defaults to 'DRAFT')."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("owner", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString((FSharpOption<FSharpList<string>>)null), false, "ISO 7200 legal owner (defaults to 'UNSPECIFIED')."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("drawn_by", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString((FSharpOption<FSharpList<string>>)null), false, "ISO 7200 creator name (defaults to 'MELRONOR-AUTO')."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("checked_by", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString((FSharpOption<FSharpList<string>>)null), false, "ISO 7200 reviewer name (defaults to 'DRAFT'; never fabricated)."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("approved_by", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString((FSharpOption<FSharpList<string>>)null), false, "ISO 7200 approver name (defaults to 'DRAFT'; never fabricated)."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("issue_date", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.KIsoDate, false, "ISO 7200 issue date YYYY-MM-DD (defaults to 'UNSPECIFIED'; never wall-clock)."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Empty)))))))))))));

        /// <summary>
        /// One provider instance, created during class initialization and shared by every reader of
        /// this field; callers see it only through the IExportProvider interface.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly IExportProvider ExportProvider = new Melronor.Export.PlcOpen.GrafcetExportProvider.GrafcetExportProviderImpl();

        /// <summary>
        /// The only field that is not readonly. It starts at zero and nothing in this class changes
        /// it; as a static, it is one value shared by everything that reads or writes it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int PendingExportCount;
    }
}
