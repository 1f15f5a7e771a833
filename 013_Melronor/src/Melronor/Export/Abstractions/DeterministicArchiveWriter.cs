/*
 * Builds a ZIP package as a byte array from a list of entries, with a fixed entry order and
 * timestamp. build first checks every path and payload through findProblem and pathProblem. It
 * then rejects an empty list, a clash with the manifest name and the entry-count and size limits.
 * Next it sorts with comparePaths, optionally appends a JSON manifest built from manifestEntry for
 * each sorted entry, and passes the list to writeZip. Failures come back as an ExportDiagnostic
 * inside a Result, while buildOrFail and buildFromGeneratedFiles throw ArgumentException instead;
 * ArchiveEntry is the record that carries path, bytes, content type and provenance through these
 * steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

// Every ecosystem adapter shares this writer. Determinism is fixed once in this type and is never a
// per-adapter choice: entries are streamed in canonical path order ("[Content_Types].xml" first, then
// Ordinal), a manifest is written last, and every item carries a fixed DOS/FAT timestamp. One
// ArchiveEntry shape and one ordering routine serve every format; nothing here encodes TIA,
// Rockwell, codesys, or any other ecosystem package.
public static partial class DeterministicArchiveWriter {
    // 2020-01-01T00:00:00Z. DOS/FAT cannot represent times before 1980, and the whole point of the
    // constant is that nothing reads the wall clock, so "now" is not an option.
    public static DateTimeOffset fixedTimestamp =>
        new DateTimeOffset(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));

    // Device names the Win32 path parser silently remaps, with and without an extension.
    internal static HashSet<string> windowsReservedNames { get; } =
        new HashSet<string>(
            new[] { "CON", "PRN", "AUX", "NUL" }
                .Concat(Enumerable.Range(1, 9).SelectMany(number =>
                    new[] { "COM" + number, "LPT" + number }))
                .Concat(new[] { "COM¹", "COM²", "COM³", "LPT¹", "LPT²", "LPT³" }),
            StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Returns Some(reason) for the first rule the path breaks and null, which is F#'s None, when
    /// it passes. Rules run in the order written, so "/a\\b" reports the leading slash rather than
    /// the backslash.
    /// </summary>
    public static FSharpOption<string> pathProblem(string path) {
        if (string.IsNullOrEmpty(path)) return FSharpOption<string>.Some("Archive path is empty.");
        if (path[0] == '/')
            return FSharpOption<string>.Some("Archive path must not start with '/'.");
        if (path.IndexOf('\\') >= 0)
            return FSharpOption<string>.Some(
                "Archive path must use '/' separators; '\\' is not allowed.");
        // Any char below U+0020 covers NUL, tab, CR and LF; U+007F and everything above it pass
        // this check.
        if (path.Any(c => c < '\u0020'))
            return FSharpOption<string>.Some(
                "Archive path contains a control character (0x00..0x1F).");
        if (path.IndexOf(':') >= 0)
            return FSharpOption<string>.Some(
                "Archive path must not contain ':' (drive or scheme designator).");

        // Splitting on '/' exposes empty segments, so a trailing slash ("dir/") or a doubled one
        // ("a//b") is caught by the empty-segment check two steps below.
        var segments = path.Split('/');
        if (segments.Any(segment => segment == ".."))
            return FSharpOption<string>.Some("Archive path contains a '..' segment.");
        if (segments.Any(segment => segment == "" || segment == "."))
            return FSharpOption<string>.Some("Archive path contains an empty or '.' segment.");
        if (segments.Any(segment =>
            segment.EndsWith(" ", StringComparison.Ordinal) ||
            segment.EndsWith(".", StringComparison.Ordinal)))
            return FSharpOption<string>.Some(
                "Archive path segment must not end with a space or '.'.");
        // Only the text before the first dot is looked up, ignoring case: "docs/con.txt" yields
        // "con" and is rejected, while "docs/console.txt" yields "console" and passes.
        if (segments.Any(segment =>
            windowsReservedNames.Contains(segment.Split('.')[0])))
            return FSharpOption<string>.Some(
                "Archive path contains a Windows reserved device name.");
        // null is the None value, and callers test for null rather than IsNone.
        return null;
    }

    /// <summary>
    /// A path the archive refuses to hold (HTTP 400); the target is the path itself.
    /// </summary>
    internal static ExportDiagnostic unsafePath(string path, string reason) =>
        new ExportDiagnostic("EXPORT-E400_UNSAFE_ARCHIVE_PATH", 400, "deterministic-archive", path, reason);

    /// <summary>
    /// An archive over the entry-count or size limit (HTTP 413).
    /// </summary>
    internal static ExportDiagnostic limitExceeded(string target, string message) =>
        new ExportDiagnostic("EXPORT-E413_ARCHIVE_LIMIT", 413, "deterministic-archive", target, message);

    /// <summary>
    /// Reports problems in the order the caller supplied the entries, before any sorting. As a
    /// result, the first faulty entry in input order is the one named.
    /// </summary>
    internal static FSharpResult<Unit, ExportDiagnostic> validatePaths(FSharpList<ArchiveEntry> entries) {
        var problem = findProblem(ListModule.Map<ArchiveEntry, Tuple<string, byte[]>>(
            FSharpFunc<ArchiveEntry, Tuple<string, byte[]>>.FromConverter(entry => Tuple.Create(entry.Path, entry.Bytes)),
            entries));
        // Ok carries null because null is the Unit value.
        return problem == null
            ? FSharpResult<Unit, ExportDiagnostic>.NewOk(null)
            : FSharpResult<Unit, ExportDiagnostic>.NewError(problem.Value);
    }

    public static ArchiveEntry ofGeneratedFile(GeneratedFile file) =>
        new ArchiveEntry(file.RelativePath, file.Bytes, file.ContentType, file.Provenance);

    /// <summary>
    /// The manifest is one compact JSON object, {"entries":[...]}, with one manifestEntry per
    /// entry in archive order.
    /// </summary>
    internal static byte[] manifestBytes(FSharpList<ArchiveEntry> ordered) {
        using var stream = new MemoryStream();
        // The writer is disposed in its own block so that it flushes into the stream before
        // ToArray reads it; without this the array could be short.
        using (var writer = new Utf8JsonWriter(stream, ActiveJsonWriterOptions)) {
            writer.WriteStartObject();
            writer.WritePropertyName("entries");
            writer.WriteStartArray();
            // Iterating the already sorted list makes the manifest describe entries in archive
            // order; the manifest never lists itself.
            foreach (var entry in ordered) {
                manifestEntry(entry).WriteTo(writer);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }
        return stream.ToArray();
    }

    /// <summary>
    /// Writes the items in the given order, each with the fixed timestamp, so equal input gives
    /// equal bytes.
    /// </summary>
    internal static byte[] writeZip(FSharpList<Tuple<string, byte[]>> items) {
        using var stream = new MemoryStream();
        // leaveOpen is true so the memory stream outlives the archive, and disposing the archive
        // first writes the central directory that ToArray must include. Entry names are encoded as
        // UTF-8.
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true, Encoding.UTF8)) {
            foreach (var item in items) {
                var entry = archive.CreateEntry(item.Item1, CompressionLevel.Optimal);
                // Reading the clock instead would change the bytes on every build.
                entry.LastWriteTime = fixedTimestamp;
                // Disposed at the end of each iteration; in Create mode only one entry stream may
                // be open at once, so the next CreateEntry depends on this.
                using var entryStream = entry.Open();
                entryStream.Write(item.Item2, 0, item.Item2.Length);
            }
        }
        return stream.ToArray();
    }

    internal static FSharpOption<ExportDiagnostic> findProblem(
        FSharpList<Tuple<string, byte[]>> items) {
        // One set serves the whole call, so for "A.txt" followed by "a.txt" the second is reported
        // as a repeat.
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // TryPick stops at the first item whose function returns Some, so only the earliest
        // problem is ever reported.
        return ListModule.TryPick<Tuple<string, byte[]>, ExportDiagnostic>(
            FSharpFunc<Tuple<string, byte[]>, FSharpOption<ExportDiagnostic>>.FromConverter(tuple => {
                var path = tuple.Item1;
                var bytes = tuple.Item2;
                var pathProblemValue = pathProblem(path);
                if (pathProblemValue != null) {
                    var reason = pathProblemValue.Value;
                    return FSharpOption<ExportDiagnostic>.Some(
                        unsafePath(path ?? "", reason));
                }
                // A zero-length or null payload is reported with code 500 rather than 400, since
                // the path itself has passed.
                if (bytes == null || bytes.Length == 0) {
                    return FSharpOption<ExportDiagnostic>.Some(
                        new ExportDiagnostic(
                            "EXPORT-E500_EMPTY_ARTIFACT",
                            500,
                            "deterministic-archive",
                            path,
                            $"Archive entry has no bytes: {path}"));
                }
                // A path is recorded only after it passes the path and byte checks. Add returns
                // false when an equal path, ignoring case, is already present.
                if (!seen.Add(path)) {
                    return FSharpOption<ExportDiagnostic>.Some(
                        unsafePath(
                            path,
                            $"Archive path repeats an earlier entry (case-insensitive): {path}"));
                }
                return null;
            }),
            items);
    }

    internal static bool isContentTypes(string path) =>
        string.Equals(path, "[Content_Types].xml", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Puts "[Content_Types].xml" in any letter case before everything else and orders all other
    /// paths by ordinal char codes. For example, "[Content_Types].xml" against "Z.xml" gives -1,
    /// and "B.xml" sorts before "a.xml" because 'B' (0x42) is below 'a' (0x61). Two content-types
    /// names that differ only in case fall through to the ordinal comparison.
    /// </summary>
    internal static int comparePaths(string left, string right) {
        var leftIsTypes = string.Equals(left, "[Content_Types].xml", StringComparison.OrdinalIgnoreCase);
        var rightIsTypes = string.Equals(right, "[Content_Types].xml", StringComparison.OrdinalIgnoreCase);
        if (leftIsTypes && !rightIsTypes) return -1;
        if (!leftIsTypes && rightIsTypes) return 1;
        return StringComparer.Ordinal.Compare(left, right);
    }

    /// <summary>
    /// List.sortWith is stable, but build never passes equal paths here, because findProblem has
    /// already rejected case-insensitive repeats.
    /// </summary>
    public static FSharpList<ArchiveEntry> orderEntries(FSharpList<ArchiveEntry> entries) =>
        ListModule.SortWith<ArchiveEntry>(
            FSharpFunc<ArchiveEntry, FSharpFunc<ArchiveEntry, int>>.FromConverter(
                left => FSharpFunc<ArchiveEntry, int>.FromConverter(
                    right => comparePaths(left.Path, right.Path))),
            entries);

    // Compact JSON (no whitespace, no trailing line feed), no BOM. JSON string escaping is still
    // applied to keys and values, so paths, notes, and similar free text, including quotes,
    // backslashes, and non-ASCII or line-ending content, are escaped like any other character rather than written raw
    // into the manifest.
    internal static JsonWriterOptions writerOptions { get; } = new JsonWriterOptions {
        Encoder = JavaScriptEncoder.Default,
        Indented = false
    };

    /// <summary>
    /// Starts as writerOptions and can be reassigned. manifestBytes reads it on every call, so a
    /// change alters every later manifest's bytes.
    /// </summary>
    internal static JsonWriterOptions ActiveJsonWriterOptions { get; set; } = writerOptions;

    // Exact byte order of one manifest entry. Field order is fixed here and nowhere else, which is
    // the only guarantee a consumer can rely on about a manifest's layout.
    internal static JsonNode manifestEntry(ArchiveEntry entry) {
        // A null, empty or whitespace-only content type is recorded as application/octet-stream.
        var mimeType = string.IsNullOrWhiteSpace(entry.ContentType)
            ? "application/octet-stream"
            : entry.ContentType;
        // "bytes" is the uncompressed length, and "sha256" is the prefix "sha256:" followed by the
        // 64 lowercase hex digits of the hash of the entry's bytes.
        return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("path", (JsonNode)JsonValue.Create(entry.Path)),
            Tuple.Create("bytes", (JsonNode)JsonValue.Create(entry.Bytes.Length)),
            Tuple.Create(
                "sha256",
                (JsonNode)JsonValue.Create(
                    "sha256:" + System.Convert.ToHexString(
                        System.Security.Cryptography.SHA256.HashData(entry.Bytes)).ToLowerInvariant())),
            Tuple.Create("mimeType", (JsonNode)JsonValue.Create(mimeType)),
            Tuple.Create(
                "offlineValidation",
                (JsonNode)JsonValue.Create(
                    ExportProvenance.offlineValidationText(entry.Provenance.offlineValidation))),
            Tuple.Create(
                "vendorIdeImport",
                (JsonNode)JsonValue.Create(
                    ExportProvenance.vendorImportText(entry.Provenance.vendorIdeImport))),
            Tuple.Create(
                "physicalAcceptance",
                (JsonNode)JsonValue.Create(entry.Provenance.physicalAcceptance))
        }));
    }

    public static FSharpResult<byte[], ExportDiagnostic> build(
        FSharpList<ArchiveEntry> entries,
        bool includeManifest) {
        // Computed up front but reported only after path validation and the empty check, so a bad
        // path or an empty list takes precedence.
        var hasManifestCollision =
            includeManifest && ListModule.Exists<ArchiveEntry>(
                FSharpFunc<ArchiveEntry, bool>.FromConverter(
                    entry => string.Equals(
                        entry.Path, "package-manifest.json", StringComparison.OrdinalIgnoreCase)),
                entries);
        // The manifest counts as an entry: 512 entries plus a manifest gives 513 and is rejected,
        // while 512 entries without a manifest pass.
        var entryCount = entries.Length + (includeManifest ? 1 : 0);
        var pathError = validatePaths(entries);
        if (pathError.IsError) return FSharpResult<byte[], ExportDiagnostic>.NewError(pathError.ErrorValue);
        // TailOrNull is null only for the empty list.
        if (entries.TailOrNull == null)
            return FSharpResult<byte[], ExportDiagnostic>.NewError(
                new ExportDiagnostic(
                    "EXPORT-E500_EMPTY_ARTIFACT",
                    500,
                    "deterministic-archive",
                    "archive",
                    "Archive has no entries."));
        // The comparison ignores case, so "Package-Manifest.json" is refused as well; when
        // includeManifest is false this name is an ordinary path.
        if (hasManifestCollision)
            return FSharpResult<byte[], ExportDiagnostic>.NewError(
                unsafePath(
                    "package-manifest.json",
                    "Archive path is reserved for the generated manifest: " +
                    "package-manifest.json"));
        if (entryCount > 512)
            return FSharpResult<byte[], ExportDiagnostic>.NewError(
                limitExceeded(
                    "archive",
                    $"Archive would hold {entryCount} entries; the limit is 512."));
        var ordered = orderEntries(entries);
        var all = ListModule.Map<ArchiveEntry, Tuple<string, byte[]>>(
            FSharpFunc<ArchiveEntry, Tuple<string, byte[]>>.FromConverter(
                entry => Tuple.Create(entry.Path, entry.Bytes)),
            ordered);
        // When requested, the manifest is appended after the sorted entries and is therefore the
        // last item in the zip.
        var manifested = includeManifest
            ? Operators.op_Append<Tuple<string, byte[]>>(
                all,
                FSharpList<Tuple<string, byte[]>>.Cons(
                    Tuple.Create("package-manifest.json", manifestBytes(ordered)),
                    FSharpList<Tuple<string, byte[]>>.Empty))
            : all;
        // checked makes an overflowing sum throw OverflowException instead of wrapping, and the
        // total includes the manifest's bytes.
        var totalSize = manifested.TailOrNull == null
            ? 0L
            : manifested.Aggregate(0L, (long state, Tuple<string, byte[]> item) => checked(state + item.Item2.Length));
        // The limit applies to payload bytes before compression, not to the size of the resulting
        // zip.
        if (totalSize > 134217728)
            return FSharpResult<byte[], ExportDiagnostic>.NewError(
                limitExceeded(
                    "archive",
                    $"Archive would hold {totalSize} uncompressed bytes; the limit is 134217728."));
        return FSharpResult<byte[], ExportDiagnostic>.NewOk(writeZip(manifested));
    }

    /// <summary>
    /// Throws instead of returning a Result. The error code becomes ArgumentException's parameter
    /// name, so it shows up in the exception message next to the text.
    /// </summary>
    public static byte[] buildOrFail(FSharpList<ArchiveEntry> entries, bool includeManifest) {
        var result = build(entries, includeManifest);
        if (result.IsError) {
            var error = result.ErrorValue;
            throw new ArgumentException(error.messageText, error.errorCode);
        }
        return result.ResultValue;
    }

    // Adapter-facing convenience: a normal exchange package carries its own manifest, so the flag is
    // structural and never something a caller can switch off.
    public static GeneratedFile buildFromGeneratedFiles(
        string familyId,
        string archiveFileName,
        FSharpList<GeneratedFile> files) {
        var result = build(
            ListModule.Map<GeneratedFile, ArchiveEntry>(
                FSharpFunc<GeneratedFile, ArchiveEntry>.FromConverter(
                    file => ofGeneratedFile(file)),
                files),
            true);
        if (result.IsError) {
            var error = result.ErrorValue;
            // The familyId prefix tells which caller's files failed.
            throw new ArgumentException(familyId + ": " + error.messageText, error.errorCode);
        }
        // The finished zip is itself wrapped as a GeneratedFile with the application/zip content
        // type and structural provenance.
        return GeneratedFiles.ofBytes(
            archiveFileName,
            "application/zip",
            ExportProvenance.structural("DETERMINISTIC-ZIP-1"),
            result.ResultValue);
    }

    /// <summary>
    /// Its fields are set only by the constructor. Equality, hashing and comparison all use the
    /// four fields, with strings compared ordinally and byte arrays by content.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ArchiveEntry :
        IEquatable<ArchiveEntry>,
        IStructuralEquatable,
        IComparable<ArchiveEntry>,
        IComparable,
        IStructuralComparable {
        internal string EntryPath;
        internal byte[] EntryBytes;
        internal string EntryContentType;
        internal VerificationProvenance EntryProvenance;

        public ArchiveEntry(string path, byte[] bytes, string contentType, VerificationProvenance provenance) {
            EntryPath = path;
            EntryBytes = bytes;
            EntryContentType = contentType;
            EntryProvenance = provenance;
        }

        public string Path => EntryPath;

        public byte[] Bytes => EntryBytes;

        public string ContentType => EntryContentType;

        public VerificationProvenance Provenance => EntryProvenance;

        /// <summary>
        /// Formats the record with %+A, printing each field by name.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArchiveEntry, string>>(
                new PrintfFormat<FSharpFunc<ArchiveEntry, string>, Unit, string, string, ArchiveEntry>("%+A"))
                .Invoke(this);

        /// <summary>
        /// orderEntries sorts with comparePaths, not this method, so here "[Content_Types].xml"
        /// gets no priority.
        /// </summary>
        public int CompareTo(ArchiveEntry obj) =>
            CompareTo((object)obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((ArchiveEntry)obj);

        /// <summary>
        /// Compares path, then bytes, then content type, then provenance, stopping at the first
        /// difference; a null other makes this entry sort after it.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            var other = (ArchiveEntry)obj;
            if (other == null) return 1;
            var pathOrder = string.CompareOrdinal(EntryPath, other.EntryPath);
            if (pathOrder != 0) return pathOrder;
            var bytesOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(
                comp, EntryBytes, other.EntryBytes);
            if (bytesOrder != 0) return bytesOrder;
            var contentTypeOrder = string.CompareOrdinal(EntryContentType, other.EntryContentType);
            if (contentTypeOrder != 0) return contentTypeOrder;
            return EntryProvenance.CompareTo((object)other.EntryProvenance, comp);
        }

        public int GetHashCode(IEqualityComparer comp) {
            // Folds each field hash into the running value using shifts and a fixed additive
            // constant, so the order in which fields are mixed changes the result.
            static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

            var hash = 0;
            // Mixes provenance first and path last, and a null string contributes 0. Path and
            // content type use the default string hash, not comp.
            hash = Mix(hash, EntryProvenance.GetHashCode(comp));
            hash = Mix(hash, EntryContentType == null ? 0 : EntryContentType.GetHashCode());
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, EntryBytes));
            hash = Mix(hash, EntryPath == null ? 0 : EntryPath.GetHashCode());
            return hash;
        }

        public override int GetHashCode() =>
            GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Same field-by-field test as the unparameterized Equals, except that the byte arrays are
        /// compared through the supplied comparer.
        /// </summary>
        public bool Equals(ArchiveEntry obj, IEqualityComparer comp) =>
            obj != null &&
            string.Equals(EntryPath, obj.EntryPath) &&
            LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, EntryBytes, obj.EntryBytes) &&
            string.Equals(EntryContentType, obj.EntryContentType) &&
            EntryProvenance.Equals(obj.EntryProvenance, comp);

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is ArchiveEntry other && Equals(other, comp);

        /// <summary>
        /// Byte arrays are equal only if they have the same length and the same value at every
        /// index, not merely the same reference.
        /// </summary>
        public bool Equals(ArchiveEntry obj) =>
            obj != null &&
            string.Equals(EntryPath, obj.EntryPath) &&
            LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(EntryBytes, obj.EntryBytes) &&
            string.Equals(EntryContentType, obj.EntryContentType) &&
            EntryProvenance.Equals(obj.EntryProvenance);

        public override bool Equals(object obj) =>
            obj is ArchiveEntry other && Equals(other);
    }
}
