/*
 * Defines small closure objects that derive from FSharpFunc, so C# code in StudioArtifactExport
 * can hand predicates and mappers to F# code that expects function values. Each class keeps its
 * captured inputs in fields set by its constructor and applies them in Invoke, so a caller builds
 * an instance per use and passes it on. The classes with no inputs expose a shared Instance,
 * because they hold no state. ArtifactResultMapper links this closure layer to the export path by
 * turning a generator result into an export result. The remaining vendor classes each test a
 * VendorDescriptor's ZipFormatName against one captured format string.
 */
using System;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Registry;

public static partial class StudioArtifactExport
{
    internal sealed partial class DiagnosticToText : FSharpFunc<ExportDiagnostic, string>
    {
        /// <summary>
        /// Projects a diagnostic to its message text alone, so a list of ExportDiagnostic values
        /// can be mapped to plain strings; the severity and any other data on the diagnostic are
        /// dropped.
        /// </summary>
        public override string Invoke(ExportDiagnostic d)
        {
            return d.Message;
        }

        /// <summary>
        /// A single shared instance is enough because Invoke reads no fields; reusing it avoids
        /// allocating a closure each time diagnostics are turned into text.
        /// </summary>
        internal static readonly DiagnosticToText Instance = new DiagnosticToText();
    }

    /// <summary>
    /// Predicate that selects the vendor whose ZipFormatName equals the format captured at
    /// construction, for example when searching a vendor list for the requested output format.
    /// </summary>
    internal sealed class VendorFormatMatcher : FSharpFunc<VendorDescriptor, bool>
    {
        /// <summary>
        /// Public and mutable, so assigning it after construction changes what later Invoke calls
        /// match against.
        /// </summary>
        public string format;

        internal VendorFormatMatcher(string format)
        {
            this.format = format;
        }

        /// <summary>
        /// The static string.Equals compares ordinally and case-sensitively: with format "A", a
        /// vendor named "a" does not match; if both values are null the result is true rather than
        /// an exception.
        /// </summary>
        public override bool Invoke(VendorDescriptor vendor)
        {
            return string.Equals(vendor.ZipFormatName, format);
        }
    }

    /// <summary>
    /// Predicate over core diagnostics that keeps only those whose severity reads as error, so a
    /// caller can tell whether any blocking diagnostic is present.
    /// </summary>
    internal sealed class DiagnosticFilters : FSharpFunc<Melronor.Core.Diagnostic, bool>
    {
        internal DiagnosticFilters()
        {
        }

        /// <summary>
        /// The comparison ignores case but nothing else: "ERROR" and "Error" pass, "warning" fails,
        /// and "error " with a trailing space fails. A null Severity throws NullReferenceException,
        /// because Equals is called on it as an instance method.
        /// </summary>
        public override bool Invoke(Melronor.Core.Diagnostic d)
        {
            return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Shared because the filter captures no state.
        /// </summary>
        internal static readonly DiagnosticFilters Instance = new DiagnosticFilters();
    }

    /// <summary>
    /// Holds a one-argument string function and forwards each call to it unchanged;
    /// CurriedStringFunc uses it to wrap the function produced after the first argument is applied.
    /// </summary>
    internal sealed class StringFuncWrapper : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncWrapper(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Returns exactly what Inner returns, including null, and lets any exception from Inner
        /// pass up to the caller.
        /// </summary>
        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Wraps a curried two-argument string function. Supplying the first argument calls Outer right
    /// away, and the function that comes back is wrapped, so applying both arguments gives the same
    /// result as applying them to Outer directly.
    /// </summary>
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> outer)
        {
            Outer = outer;
        }

        /// <summary>
        /// The first argument is evaluated eagerly: any work or exception in Outer for that
        /// argument happens here, not when the second argument is supplied later.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> inner = Outer.Invoke(value);
            // A new wrapper is allocated on each partial application, so two calls with the same
            // first argument yield distinct function objects even if Outer returns the same one.
            return new StringFuncWrapper(inner);
        }
    }

    /// <summary>
    /// Same forwarding behaviour as StringFuncWrapper; CurriedStringForwarder builds these for its
    /// partially applied results.
    /// </summary>
    internal sealed class StringFuncForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncForwarder(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Same curried forwarding as CurriedStringFunc, except the inner result is wrapped in
    /// StringFuncForwarder.
    /// </summary>
    internal sealed class CurriedStringForwarder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal CurriedStringForwarder(FSharpFunc<string, FSharpFunc<string, string>> outer)
        {
            Outer = outer;
        }

        /// <summary>
        /// For a call f "a" "b", Outer is given "a", its result is wrapped, and that wrapper is
        /// then given "b", so the final string comes from Outer's inner function.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> inner = Outer.Invoke(value);
            return new StringFuncForwarder(inner);
        }
    }

    /// <summary>
    /// Predicate that reports whether a given key is present in the captured JSON object, letting a
    /// caller check candidate option names against a parsed options object.
    /// </summary>
    internal sealed class ContainsOptionKey : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Kept by reference, so keys added to or removed from the object after construction change
        /// later answers.
        /// </summary>
        public JsonObject Object;

        internal ContainsOptionKey(JsonObject obj)
        {
            Object = obj;
        }

        /// <summary>
        /// Only the presence of the key is checked: a key mapped to a JSON null still counts as
        /// present.
        /// </summary>
        public override bool Invoke(string k)
        {
            return Object.ContainsKey(k);
        }
    }

    /// <summary>
    /// Maps the outcome of generating one file to the outcome of the export, carrying the output
    /// format and file name that were captured when the export was requested.
    /// </summary>
    internal sealed class ArtifactResultMapper
        : FSharpFunc<FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>, FSharpResult<StudioArtifactExportResult, Tuple<string, string>>>
    {
        public string outFmt;
        public string fileName;

        internal ArtifactResultMapper(string outFmt, string fileName)
        {
            this.outFmt = outFmt;
            this.fileName = fileName;
        }

        /// <summary>
        /// Handles both branches of the generator result, so callers get one export result type
        /// whatever happened during generation.
        /// </summary>
        public override FSharpResult<StudioArtifactExportResult, Tuple<string, string>> Invoke(
            FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>> picked)
        {
            // On the error branch the diagnostics list goes to failed, which turns it into the
            // error result; nothing from the error branch reaches CreateExportResult.
            if (picked.IsError)
            {
                return failed(picked.ErrorValue);
            }
            // ResultValue is read only after IsError has been ruled out, so it holds the generated
            // file here.
            GeneratedFile file = picked.ResultValue;
            // The export result combines the captured format and file name with the content type
            // and bytes that the generator produced; none of the generated file's other data is
            // passed on.
            return CreateExportResult(outFmt, fileName, file.ContentType, file.Bytes);
        }
    }

    /// <summary>
    /// Matches vendors the same way as VendorFormatMatcher: an ordinal, case-sensitive comparison
    /// of ZipFormatName with the captured Format.
    /// </summary>
    internal sealed class VendorZipFormatChecker : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatChecker(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Behaves the same as VendorZipFormatChecker; the name does not change the test.
    /// </summary>
    internal sealed class VendorZipFormatTester : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatTester(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatComparer : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatComparer(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Despite the name it selects nothing itself; it only answers true or false for one vendor.
    /// </summary>
    internal sealed class VendorZipFormatSelector : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatSelector(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatVerifier : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatVerifier(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatFinder : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatFinder(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatLocator : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatLocator(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Ordinal equality on ZipFormatName against Format, the same as the classes above.
    /// </summary>
    internal sealed class VendorZipFormatRecognizer : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatRecognizer(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatIdentifier : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatIdentifier(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatResolver : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatResolver(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatProbe : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatProbe(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Checks one vendor per call; any scanning over several vendors is done by whatever function
    /// receives this predicate.
    /// </summary>
    internal sealed class VendorZipFormatScanner : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatScanner(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatExaminer : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatExaminer(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatInspector : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatInspector(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Uses the same case-sensitive match, so a format value that differs only in letter case is
    /// not detected.
    /// </summary>
    internal sealed class VendorZipFormatDetector : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatDetector(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatDiscriminator : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatDiscriminator(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatEvaluator : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatEvaluator(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatJudge : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatJudge(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatScreener : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatScreener(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Despite the name it orders nothing; it returns an equality result for one vendor.
    /// </summary>
    internal sealed class VendorZipFormatSorter : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatSorter(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatAuditor : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatAuditor(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatReviewer : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatReviewer(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Only equality is tested; the vendor descriptor is not otherwise validated.
    /// </summary>
    internal sealed class VendorZipFormatValidator : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatValidator(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatInterpreter : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatInterpreter(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatAnalyzer : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatAnalyzer(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatClassifier : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatClassifier(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatCataloger : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatCataloger(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatEnumerator : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatEnumerator(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Despite the name it returns bool rather than a mapped value, so it can only act as a filter
    /// or search predicate.
    /// </summary>
    internal sealed class VendorZipFormatMapper : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatMapper(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatGrouper : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatGrouper(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Returns a plain true or false with no ranking score.
    /// </summary>
    internal sealed class VendorZipFormatRanker : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatRanker(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatAssessor : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatAssessor(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatSurveyor : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatSurveyor(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatInquirer : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatInquirer(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatQualifier : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatQualifier(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatCalibrator : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatCalibrator(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatTranslator : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatTranslator(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// Decides membership solely by ZipFormatName, ignoring every other field on the descriptor.
    /// </summary>
    internal sealed class VendorZipFormatDecider : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatDecider(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatGauge : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatGauge(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatAppraiser : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatAppraiser(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatAdjudicator : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatAdjudicator(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    internal sealed class VendorZipFormatWeigher : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatWeigher(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }

    /// <summary>
    /// The last of these predicates, with the same ordinal comparison: null equals null, and
    /// otherwise the names must match exactly.
    /// </summary>
    internal sealed class VendorZipFormatScrutinizer : FSharpFunc<VendorDescriptor, bool>
    {
        public string Format;
        internal VendorZipFormatScrutinizer(string format) { Format = format; }
        public override bool Invoke(VendorDescriptor vendor) => string.Equals(vendor.ZipFormatName, Format);
    }
}
