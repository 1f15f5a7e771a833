/*
 * Provides structural ordering, hashing and equality for export diagnostics, minted ID rows and
 * export snapshots, plus small JSON, text and HTML helpers used to build engineering artifacts.
 * Each comparer walks a record's fields in a fixed order and returns at the first field that
 * differs. The hashers fold the fields into a single int with the same shift-and-add step. The
 * JSON helpers wrap primitives as nodes, build objects from F# lists, read typed fields with
 * fallbacks, and serialize nodes to LF-terminated UTF-8 artifacts. Shared encodings and the
 * not-run provenance record are static values, each set once in a static constructor.
 */
using AddressParsing;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Melronor.Codegen;
using Melronor.Ir;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AddressParsing {
    /// <summary>
    /// Holds static comparison, hash and equality functions over export records. The trailing Unit
    /// parameter on each function is never read, and callers pass null for it.
    /// </summary>
    internal static class ExportComparison {
        /// <summary>
        /// Set once in the static constructor to a record that marks offline validation as not
        /// applicable and vendor import as not run.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VerificationProvenance Provenance;
        /// <summary>
        /// UTF-8 encoding created with its byte-order-mark flag off, so its preamble is empty.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly UTF8Encoding Utf8NoBom;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Sequence;
        /// <summary>
        /// Orders two diagnostics by errorCode, then httpStatusCode, then familyName, then
        /// targetName, then messageText. String keys are compared ordinally and the status code
        /// numerically, so for the same inputs this gives the same result as CompareDiagnostics.
        /// </summary>
        internal static int CompareDiagnosticsWithComparer(ExportDiagnostic mt, ExportDiagnostic obj, Unit unitVar) {
            int a;
            IComparer b = LanguagePrimitives.GenericComparer;
            // Ordinal comparison works on UTF-16 code units and ignores culture, so "a" (97) sorts
            // after "B" (66). A null string sorts before any non-null string.
            a = string.CompareOrdinal(mt.errorCode, obj.errorCode);
            if (a < 0) {
                return a;
            }
            if (a > 0) {
                return a;
            }
            b = LanguagePrimitives.GenericComparer;
            int c;
            int d = mt.httpStatusCode;
            int e = obj.httpStatusCode;
            // Gives a three-way sign without subtracting, so extreme values such as int.MinValue
            // against 1 cannot overflow. For example, 404 against 500 gives 0 - 1 = -1.
            c = (d > e ? 1 : 0) - (d < e ? 1 : 0);
            if (c < 0) {
                return c;
            }
            if (c > 0) {
                return c;
            }
            b = LanguagePrimitives.GenericComparer;
            d = string.CompareOrdinal(mt.familyName, obj.familyName);
            if (d < 0) {
                return d;
            }
            if (d > 0) {
                return d;
            }
            b = LanguagePrimitives.GenericComparer;
            e = string.CompareOrdinal(mt.targetName, obj.targetName);
            if (e < 0) {
                return e;
            }
            if (e > 0) {
                return e;
            }
            b = LanguagePrimitives.GenericComparer;
            // This last key returns the raw ordinal result, which can be any magnitude. Callers
            // should test only its sign.
            return string.CompareOrdinal(mt.messageText, obj.messageText);
        }
        /// <summary>
        /// Uses the same key order and ordinal and numeric rules as CompareDiagnosticsWithComparer,
        /// and returns at the first non-zero result.
        /// </summary>
        internal static int CompareDiagnostics(ExportDiagnostic a, ExportDiagnostic objTemp, Unit unitVar) {
            int c = string.CompareOrdinal(a.errorCode, objTemp.errorCode);
            if (c < 0) {
                return c;
            }
            if (c > 0) {
                return c;
            }
            int d;
            int f = a.httpStatusCode;
            int g = objTemp.httpStatusCode;
            d = (f > g ? 1 : 0) - (f < g ? 1 : 0);
            if (d < 0) {
                return d;
            }
            if (d > 0) {
                return d;
            }
            f = string.CompareOrdinal(a.familyName, objTemp.familyName);
            if (f < 0) {
                return f;
            }
            if (f > 0) {
                return f;
            }
            g = string.CompareOrdinal(a.targetName, objTemp.targetName);
            if (g < 0) {
                return g;
            }
            if (g > 0) {
                return g;
            }
            return string.CompareOrdinal(a.messageText, objTemp.messageText);
        }
        /// <summary>
        /// Orders minted rows by workQualifiedKey, then assetIdOption, then assetKindName, then
        /// inputAddressList, then outputAddressList. unitKey takes no part in this ordering. Every
        /// non-string key uses the default F# generic comparer.
        /// </summary>
        internal static int CompareMinted4IdRowsWithComparer(Minted4IdRow mt, Minted4IdRow obj, Unit unitVar) {
            int a;
            IComparer b = LanguagePrimitives.GenericComparer;
            a = string.CompareOrdinal(mt.workQualifiedKey, obj.workQualifiedKey);
            if (a < 0) {
                return a;
            }
            if (a > 0) {
                return a;
            }
            // The optional asset id is compared by F# structural comparison rather than ordinal
            // string comparison.
            int d = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, mt.assetIdOption, obj.assetIdOption);
            if (d < 0) {
                return d;
            }
            if (d > 0) {
                return d;
            }
            b = LanguagePrimitives.GenericComparer;
            int e = string.CompareOrdinal(mt.assetKindName, obj.assetKindName);
            if (e < 0) {
                return e;
            }
            if (e > 0) {
                return e;
            }
            b = LanguagePrimitives.GenericComparer;
            int f;
            FSharpList<string> g = mt.inputAddressList;
            FSharpList<string> h = obj.inputAddressList;
            // Lists are compared element by element with the comparer, and the first unequal
            // element decides. When one list is a prefix of the other, the shorter list sorts
            // first.
            f = g.CompareTo(h, b);
            if (f < 0) {
                return f;
            }
            if (f > 0) {
                return f;
            }
            b = LanguagePrimitives.GenericComparer;
            g = mt.outputAddressList;
            h = obj.outputAddressList;
            return g.CompareTo(h, b);
        }
        /// <summary>
        /// Uses the same key order as CompareMinted4IdRowsWithComparer, but the caller's comparer
        /// is applied to the option and both lists. The string keys stay ordinal whatever comparer
        /// is passed.
        /// </summary>
        internal static int CompareMinted4IdRows(IComparer comp, Minted4IdRow a, Minted4IdRow objTemp, Unit unitVar) {
            int c = string.CompareOrdinal(a.workQualifiedKey, objTemp.workQualifiedKey);
            if (c < 0) {
                return c;
            }
            if (c > 0) {
                return c;
            }
            int d = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, a.assetIdOption, objTemp.assetIdOption);
            if (d < 0) {
                return d;
            }
            if (d > 0) {
                return d;
            }
            int e = string.CompareOrdinal(a.assetKindName, objTemp.assetKindName);
            if (e < 0) {
                return e;
            }
            if (e > 0) {
                return e;
            }
            int f;
            FSharpList<string> g = a.inputAddressList;
            FSharpList<string> h = objTemp.inputAddressList;
            f = g.CompareTo(h, comp);
            if (f < 0) {
                return f;
            }
            if (f > 0) {
                return f;
            }
            g = a.outputAddressList;
            h = objTemp.outputAddressList;
            return g.CompareTo(h, comp);
        }
        /// <summary>
        /// Folds the fields from last to first: outputAddressList, inputAddressList, assetKindName,
        /// assetIdOption, workQualifiedKey, then unitKey. Each step sets c to the fixed constant
        /// plus the field hash plus (c &lt;&lt; 6) plus (c &gt;&gt; 2), so the order of the steps
        /// changes the result.
        /// </summary>
        internal static int HashMinted4IdRow(IEqualityComparer comp, Minted4IdRow a, Unit unitVar) {
            int c = 0;
            // c starts at 0, so both shift terms are 0 here and c becomes the constant plus the
            // hash of outputAddressList.
            c = -1640531527 + (a.outputAddressList.GetHashCode(comp) + ((c << 6) + (c >> 2)));
            c = -1640531527 + (a.inputAddressList.GetHashCode(comp) + ((c << 6) + (c >> 2)));
            int e = -1640531527;
            string b = a.assetKindName;
            int d;
            // A null string adds 0 to the hash instead of throwing.
            if (b == null) {
                d = 0;
            }
            else {
                // In .NET, string hashes are randomized per process, so this value can differ
                // between runs and should not be stored or compared across processes.
                d = b.GetHashCode();
            }
            c = e + (d + ((c << 6) + (c >> 2)));
            // The optional asset id is hashed with the caller's comparer, which matches how the
            // two address lists are hashed.
            c = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, a.assetIdOption) + ((c << 6) + (c >> 2)));
            int g = -1640531527;
            b = a.workQualifiedKey;
            int f;
            if (b == null) {
                f = 0;
            }
            else {
                f = b.GetHashCode();
            }
            c = g + (f + ((c << 6) + (c >> 2)));
            int i = -1640531527;
            b = a.unitKey;
            int h;
            if (b == null) {
                h = 0;
            }
            else {
                h = b.GetHashCode();
            }
            c = i + (h + ((c << 6) + (c >> 2)));
            return c;
        }
        /// <summary>
        /// Folds every snapshot field into one int with the same step as HashMinted4IdRow. The
        /// lazies and JSON nodes come first, then the lists, the IR and the documents, then each
        /// string ending with rawSource. A null string contributes 0.
        /// </summary>
        internal static int HashExportSnapshot(IEqualityComparer comp, ExportSnapshot a, Unit unitVar) {
            int c = 0;
            // Hashing a Lazy does not force its value, because Lazy has no structural hash, so the
            // instance's own hash is used. Two separately built lazies therefore usually hash
            // differently.
            c = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Lazy<JsonObject>>(comp, a.canonicalPlcCompiledLazyValue) + ((c << 6) + (c >> 2)));
            c = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Lazy<VendorUserFbProgram>>(comp, a.vendorUserFbProgramLazyValue) + ((c << 6) + (c >> 2)));
            // scanPeriodMsValue is an int and is folded in directly as its own hash.
            c = -1640531527 + (a.scanPeriodMsValue + ((c << 6) + (c >> 2)));
            int e = -1640531527;
            string b = a.documentStemValue;
            int d;
            if (b == null) {
                d = 0;
            }
            else {
                d = b.GetHashCode();
            }
            c = e + (d + ((c << 6) + (c >> 2)));
            c = -1640531527 + (a.minted4IdRowList.GetHashCode(comp) + ((c << 6) + (c >> 2)));
            c = -1640531527 + (a.typedChannelList.GetHashCode(comp) + ((c << 6) + (c >> 2)));
            c = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<IoBindingPlanV2>>(comp, a.ioPlanV2Option) + ((c << 6) + (c >> 2)));
            c = -1640531527 + (a.controlProjectIr.GetHashCode(comp) + ((c << 6) + (c >> 2)));
            // JsonObject defines no structural hash either, so this term depends on the node
            // instance rather than its JSON content.
            c = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, a.enrichedSdfJsonNode) + ((c << 6) + (c >> 2)));
            c = -1640531527 + (a.sdfDocument.GetHashCode(comp) + ((c << 6) + (c >> 2)));
            int g = -1640531527;
            b = a.sealDigestValue;
            int f;
            if (b == null) {
                f = 0;
            }
            else {
                f = b.GetHashCode();
            }
            c = g + (f + ((c << 6) + (c >> 2)));
            int i = -1640531527;
            b = a.buildCommitValue;
            int h;
            if (b == null) {
                h = 0;
            }
            else {
                h = b.GetHashCode();
            }
            c = i + (h + ((c << 6) + (c >> 2)));
            int k = -1640531527;
            b = a.sourceCommitShaValue;
            int j;
            if (b == null) {
                j = 0;
            }
            else {
                j = b.GetHashCode();
            }
            c = k + (j + ((c << 6) + (c >> 2)));
            int m = -1640531527;
            b = a.normalizedSourceHashValue;
            int l;
            if (b == null) {
                l = 0;
            }
            else {
                l = b.GetHashCode();
            }
            c = m + (l + ((c << 6) + (c >> 2)));
            int o = -1640531527;
            b = a.exactRequestSha256Value;
            int n;
            if (b == null) {
                n = 0;
            }
            else {
                n = b.GetHashCode();
            }
            c = o + (n + ((c << 6) + (c >> 2)));
            int q = -1640531527;
            b = a.canonicalSource;
            int p;
            if (b == null) {
                p = 0;
            }
            else {
                p = b.GetHashCode();
            }
            c = q + (p + ((c << 6) + (c >> 2)));
            int s = -1640531527;
            b = a.normalizedSource;
            int r;
            if (b == null) {
                r = 0;
            }
            else {
                r = b.GetHashCode();
            }
            c = s + (r + ((c << 6) + (c >> 2)));
            int u = -1640531527;
            b = a.rawSource;
            int t;
            if (b == null) {
                t = 0;
            }
            else {
                t = b.GetHashCode();
            }
            c = u + (t + ((c << 6) + (c >> 2)));
            return c;
        }
        /// <summary>
        /// Compares controlProjectIr, the I/O plan option, the typed channel list, the minted rows,
        /// documentStemValue, scanPeriodMsValue and the two lazies in that order, and returns false
        /// at the first mismatch. It does not look at the source strings, digests, sdfDocument or
        /// enriched node. ExportSnapshotFieldsEqual checks those before it delegates here.
        /// </summary>
        internal static bool ExportSnapshotEqualsWithComparer(ExportSnapshot a, ExportSnapshot obj, IEqualityComparer comp, Unit unitVar) {
            ControlProjectIr ct = a.controlProjectIr;
            ControlProjectIr u = obj.controlProjectIr;
            if (ct.Equals(u, comp)) {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<IoBindingPlanV2>>(comp, a.ioPlanV2Option, obj.ioPlanV2Option)) {
                    FSharpList<IoChannelBindingV2> ct2 = a.typedChannelList;
                    FSharpList<IoChannelBindingV2> u2 = obj.typedChannelList;
                    if (ct2.Equals(u2, comp)) {
                        FSharpList<Minted4IdRow> ct3 = a.minted4IdRowList;
                        FSharpList<Minted4IdRow> u3 = obj.minted4IdRowList;
                        if (ct3.Equals(u3, comp)) {
                            // string.Equals is ordinal, and it treats two nulls as equal.
                            if (string.Equals(a.documentStemValue, obj.documentStemValue)) {
                                if (a.scanPeriodMsValue == obj.scanPeriodMsValue) {
                                    // The lazies are compared by instance, so their values are
                                    // never forced. Two lazies built separately are unequal even
                                    // if they would yield the same value.
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Lazy<VendorUserFbProgram>>(comp, a.vendorUserFbProgramLazyValue, obj.vendorUserFbProgramLazyValue)) {
                                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Lazy<JsonObject>>(comp, a.canonicalPlcCompiledLazyValue, obj.canonicalPlcCompiledLazyValue);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Checks canonicalSource, exactRequestSha256Value, normalizedSourceHashValue,
        /// sourceCommitShaValue, buildCommitValue and sealDigestValue first, because these string
        /// checks are cheap. Then it checks sdfDocument and the enriched JSON node, and finally
        /// hands the remaining fields to ExportSnapshotEqualsWithComparer.
        /// </summary>
        internal static bool ExportSnapshotFieldsEqual(ExportSnapshot a, ExportSnapshot obj, IEqualityComparer comp, Unit unitVar) {
            if (string.Equals(a.canonicalSource, obj.canonicalSource)) {
                if (string.Equals(a.exactRequestSha256Value, obj.exactRequestSha256Value)) {
                    if (string.Equals(a.normalizedSourceHashValue, obj.normalizedSourceHashValue)) {
                        if (string.Equals(a.sourceCommitShaValue, obj.sourceCommitShaValue)) {
                            if (string.Equals(a.buildCommitValue, obj.buildCommitValue)) {
                                if (string.Equals(a.sealDigestValue, obj.sealDigestValue)) {
                                    SdfDocument ct = a.sdfDocument;
                                    SdfDocument u = obj.sdfDocument;
                                    if (ct.Equals(u, comp)) {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, a.enrichedSdfJsonNode, obj.enrichedSdfJsonNode)) {
                                            // null stands for the unit value of the unused Unit
                                            // parameter.
                                            return ExportSnapshotEqualsWithComparer(a, obj, comp, null);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Starts at sdfDocument and uses F# equivalence-relation equality, under which NaN equals
        /// NaN, instead of a caller-supplied comparer. The source, hash, commit and digest strings
        /// are not compared here.
        /// </summary>
        internal static bool ExportSnapshotEquals(ExportSnapshot a, ExportSnapshot obj, Unit unitVar) {
            if (a.sdfDocument.Equals(obj.sdfDocument)) {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(a.enrichedSdfJsonNode, obj.enrichedSdfJsonNode)) {
                    if (a.controlProjectIr.Equals(obj.controlProjectIr)) {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<IoBindingPlanV2>>(a.ioPlanV2Option, obj.ioPlanV2Option)) {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<IoChannelBindingV2>>(a.typedChannelList, obj.typedChannelList)) {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Minted4IdRow>>(a.minted4IdRowList, obj.minted4IdRowList)) {
                                    if (string.Equals(a.documentStemValue, obj.documentStemValue)) {
                                        if (a.scanPeriodMsValue == obj.scanPeriodMsValue) {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Lazy<VendorUserFbProgram>>(a.vendorUserFbProgramLazyValue, obj.vendorUserFbProgramLazyValue)) {
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Lazy<JsonObject>>(a.canonicalPlcCompiledLazyValue, obj.canonicalPlcCompiledLazyValue);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Runs once before the first use of either field.
        /// </summary>
        static ExportComparison() {
            Provenance = new VerificationProvenance(OfflineValidationState.NotApplicable, "NOT_RUN", VendorImportState.NotRun, "NOT_RUN");
            Utf8NoBom = new UTF8Encoding(false);
        }
    }
}
namespace Melronor.Export.Abstractions {
    /// <summary>
    /// Module of helpers that build JSON nodes, read fields from JSON objects, serialize artifacts
    /// and wrap HTML pages.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class EngineeringCommon {
        /// <summary>
        /// Returns the single shared encoder from EncodingDefaults, which writes UTF-8 without a
        /// byte-order mark.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static UTF8Encoding utf8 => EncodingDefaults.Utf8Encoding;
        /// <summary>
        /// JsonValue.Create returns null for a null string, so the result can be null rather than a
        /// JSON null node.
        /// </summary>
        public static JsonNode text(string value) {
            JsonNodeOptions? jntn = default;
            return JsonValue.Create(value, jntn);
        }
        /// <summary>
        /// Wraps the int as a JSON number node created with default node options.
        /// </summary>
        public static JsonNode number(int value) {
            JsonNodeOptions? jntn = default;
            return JsonValue.Create(value, jntn);
        }
        public static JsonNode real(double value) {
            JsonNodeOptions? jntn = default;
            return JsonValue.Create(value, jntn);
        }
        public static JsonNode boolean(bool value) {
            JsonNodeOptions? jntn = default;
            return JsonValue.Create(value, jntn);
        }
        /// <summary>
        /// Builds an object from an F# list of name and node pairs, inserting them in list order.
        /// The object is created with default options, so later key lookups are case-sensitive.
        /// </summary>
        public static JsonObject CreateJsonObject(FSharpList<Tuple<string, JsonNode>> fields) {
            JsonObject jotn;
            JsonNodeOptions? jntn = default;
            jotn = new JsonObject(jntn);
            FSharpList<Tuple<string, JsonNode>> mt = fields;
            // An F# list ends in an empty node whose tail is null, so the loop visits each pair
            // once and stops there. An empty list yields {}.
            FSharpList<Tuple<string, JsonNode>> u = mt.TailOrNull;
            while (u != null) {
                Tuple<string, JsonNode> tuple = mt.HeadOrDefault;
                // Setting a key that already exists replaces its value, so [("a",1);("a",2)] gives
                // {"a":2}. A node that already has a parent makes the indexer throw.
                jotn[tuple.Item1] = tuple.Item2;
                mt = u;
                u = mt.TailOrNull;
            }
            return jotn;
        }
        /// <summary>
        /// Throws ArgumentException with the code as its parameter name when the condition fails.
        /// </summary>
        public static void require(bool condition, string code, string message) {
            if (!condition) {
                throw new ArgumentException(message, code);
            }
        }
        /// <summary>
        /// Copies the items into an array before building the JsonArray. As with objects, an item
        /// that already belongs to another parent makes the constructor throw.
        /// </summary>
        public static JsonNode array(IEnumerable<JsonNode> items) {
            return new JsonArray(System.Linq.Enumerable.ToArray(items));
        }
        /// <summary>
        /// Returns a detached deep copy, so the copy can be added to a new parent. A null input
        /// returns null.
        /// </summary>
        public static JsonNode clone(JsonNode node) {
            return node == null ? null : node.DeepClone();
        }
        /// <summary>
        /// An indented UTF-8 JSON artifact with LF line endings and one trailing newline.
        /// </summary>
        public static EngineeringArtifact jsonArtifact(string fileName, JsonNode node) {
            string text = node.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }).Replace("\r\n", "\n") + "\n";
            return new EngineeringArtifact(fileName, "application/json", utf8.GetBytes(text));
        }
        /// <summary>
        /// Decides whether a media type is textual, ignoring case and any parameters after ';'. A
        /// null contentType throws.
        /// </summary>
        public static bool isTextContentType(string contentType) {
            // For example, "Application/JSON; charset=utf-8" becomes "application/json" and
            // returns true, and "image/svg+xml" is accepted through the "+xml" suffix check.
            string str = contentType.Split(';', StringSplitOptions.None)[0].Trim().ToLowerInvariant();
            if (str.StartsWith("text/", StringComparison.Ordinal) || string.Equals(str, "application/json") || str.EndsWith("+json", StringComparison.Ordinal) || string.Equals(str, "application/xml")) {
                return true;
            }
            return str.EndsWith("+xml", StringComparison.Ordinal);
        }
        /// <summary>
        /// Returns the fallback when the key is missing or its value is JSON null. Otherwise it
        /// reads the value as a string.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static string getText(JsonObject value, string key, string fallback) {
            JsonNode jn;
            if (value.TryGetPropertyValue(key, out jn)) {
                JsonNode a = jn;
                bool b;
                if ((object)a == null) {
                    b = true;
                }
                else {
                    b = false;
                }
                if (!b) {
                    // GetValue throws when the stored value is not a JSON string, so a number here
                    // does not fall back.
                    return jn.GetValue<string>();
                }
            }
            return fallback;
        }
        /// <summary>
        /// Uses the same rules as getText. It returns the fallback only for a missing key or a JSON
        /// null, and it throws when the value cannot be read as an int.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static int getInt(JsonObject value, string key, int fallback) {
            JsonNode jn;
            if (value.TryGetPropertyValue(key, out jn)) {
                JsonNode a = jn;
                bool b;
                if ((object)a == null) {
                    b = true;
                }
                else {
                    b = false;
                }
                if (!b) {
                    return jn.GetValue<int>();
                }
            }
            return fallback;
        }
        /// <summary>
        /// Uses the same missing-or-null fallback rule as getText. It reads the value as a double
        /// and throws when it is not a number.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static double getReal(JsonObject value, string key, double fallback) {
            JsonNode jn;
            if (value.TryGetPropertyValue(key, out jn)) {
                JsonNode a = jn;
                bool b;
                if ((object)a == null) {
                    b = true;
                }
                else {
                    b = false;
                }
                if (!b) {
                    return jn.GetValue<double>();
                }
            }
            return fallback;
        }
        /// <summary>
        /// Builds a complete standalone HTML page around the given body. The script element is
        /// emitted only when script is non-empty.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static string htmlDocument(string title, string body, string script) {
            // The title is HTML-encoded in both the title tag and the heading. The body and script
            // are inserted as given, so callers must pass finished markup. The
            // Content-Security-Policy blocks network connections, forms and external sources, and
            // allows inline scripts and styles plus blob: and data: resources. The print media
            // rules hide controls and drop width limits.
            string[] strArray = new string[] { "<!doctype html>\n<html lang=\"ko\"><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">", "<meta http-equiv=\"Content-Security-Policy\" content=\"default-src 'none'; script-src 'unsafe-inline' blob:; style-src 'unsafe-inline'; img-src data: blob:; media-src blob:; worker-src blob:; connect-src 'none'; base-uri 'none'; form-action 'none'\">", "<title>", WebUtility.HtmlEncode(title), "</title><style>", "*{box-sizing:border-box}body{margin:0;background:#f3f6f8;color:#21384e;font:14px/1.7 'Segoe UI','Malgun Gothic',Arial,sans-serif}header,main{max-width:1320px;margin:auto;padding:24px}header{border-bottom:1px solid #dce5eb}h1{font-size:26px;margin:0 0 8px}h2{font-size:20px;margin:26px 0 12px}h3{font-size:16px}p{margin:8px 0}.meta,.muted{font-size:12px;color:#6e8496}.panel{background:white;border:1px solid #dce5eb;border-radius:10px;padding:20px;margin:16px 0;overflow:auto}table{width:100%;border-collapse:collapse;text-align:left;font-size:12px}th,td{padding:9px 12px;border-bottom:1px solid #e5edf2;vertical-align:top}th{background:#edf3f7}button,select,input{font:inherit}button{background:#087b69;color:#fff;border:0;padding:9px 14px;border-radius:6px;cursor:pointer;margin:4px}button:disabled{opacity:.45;cursor:not-allowed}button:focus-visible,input:focus-visible,select:focus-visible{outline:3px solid #4a92d1;outline-offset:2px}a{color:#087b69}code,pre{font-family:Consolas,monospace}pre{white-space:pre-wrap;overflow-wrap:anywhere;background:#152d40;color:#d3e4ee;padding:18px;border-radius:7px}.good{color:#087b69}.bad{color:#bd3d4c}.grid{display:grid;grid-template-columns:repeat(auto-fit,minmax(250px,1fr));gap:16px}.badge{display:inline-block;border:1px solid #ccdce5;border-radius:5px;padding:3px 7px;font-size:11px}svg{max-width:100%;height:auto}.toolbar{display:flex;align-items:center;gap:8px;flex-wrap:wrap}@media print{body{background:white}button,select,input{display:none}.panel{break-inside:avoid;border-radius:0}header,main{max-width:none;padding:10px}}", "</style></head><body><header><h1>", WebUtility.HtmlEncode(title), "</h1><p class=\"meta\">DS Studio · source-bound engineering export · physical execution NOT_RUN</p></header><main>", body, "</main>", string.IsNullOrEmpty(script) ? "" : ("<script>" + script + "</script>"), "</body></html>\n" };
            return string.Concat(strArray);
        }
    }
}
namespace AddressParsing {
    /// <summary>
    /// Holds the process-wide UTF-8 encoder that EngineeringCommon.utf8 returns.
    /// </summary>
    internal static class EncodingDefaults {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly UTF8Encoding Utf8Encoding;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Counter;
        static EncodingDefaults() {
            // Passing false leaves the byte-order mark out of the preamble. Invalid surrogates are
            // replaced rather than thrown on, because error throwing is off in this constructor.
            Utf8Encoding = new UTF8Encoding(false);
        }
    }
}
