/*
 * Turns JSON requests into PLC reverse-engineering runs and shapes the results as JSON, with an
 * in-memory cache that holds generated artifacts for later HTTP download. executeMcpOperation is
 * the entry point: a "formats" request goes to buildFormatsJson, and every other name goes to
 * RunConvertOperation. RunConvertOperation reads options through the tryGet* helpers, which use
 * the small FSharpFunc reader classes. It then converts either a local path or uploaded files
 * parsed by ParseUploadedFilesFromJson, and resultToJsonObject builds the response. The cache
 * properties only forward to state held in Serialization.DownloadCache, so all instances and
 * callers share one cache, one byte counter and one set of JSON options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

#nullable disable

namespace Melronor.Host;

/// <summary>
/// Content-first PLC-to-DS2/AASX reverse engineering host surface.
/// </summary>
public static partial class HostPlcReverse
{
    // Payload limits
    public const long MaxHttpUploadBytes = 100L * 1024L * 1024L; // 100 MB
    /// <summary>
    /// Upper bound on the length of a 'files' array, checked in ParseFilesArrayOrContent before any
    /// entry is parsed; 257 entries are rejected outright.
    /// </summary>
    public const int MaxTotalUploadedFileCount = 256;
    /// <summary>
    /// Limit on the raw AASX byte length before base64 encoding; the base64 text in the response is
    /// about a third longer than this figure.
    /// </summary>
    public const int MaxInlineBase64AasxBytes = 8 * 1024 * 1024; // 8 MB cap for inline base64 AASX

    // Artifact cache limits
    internal const int MaxCachedArtifacts = 3;
    /// <summary>
    /// Byte budget for the whole artifact cache, compared against cachedTotalBytes in
    /// pruneCacheLocked; a single entry larger than this is still kept.
    /// </summary>
    internal const long MaxCachedTotalBytes = 16L * 1024L * 1024L; // 16 MB
    /// <summary>
    /// Character limit for each inline detail JSON string in SetDetailJsonField; longer strings are
    /// replaced by null plus an "...OmittedInline" flag.
    /// </summary>
    internal const int MaxInlineDetailJsonChars = 128 * 1024;      // 128 KB inline per detail node

    /// <summary>
    /// Shared UTF-8 encoding without a byte-order mark, used to turn inline contentText into file
    /// bytes so that no BOM is prepended to the PLC source.
    /// </summary>
    internal static UTF8Encoding utf8NoBom
    {
        get { return global::Serialization.DownloadCache.Utf8NoBom; }
    }

    /// <summary>
    /// Shared serializer options used by JsonValueTextReader when a mapper config arrives as a
    /// nested JSON object and has to be re-serialized to text.
    /// </summary>
    internal static JsonSerializerOptions compactJsonOpts
    {
        get { return global::Serialization.DownloadCache.JsonOptions; }
    }

    /// <summary>
    /// The setter writes through to DownloadCache.DefaultJsonOptions, so a change here affects
    /// every user of that shared value, not just this class.
    /// </summary>
    internal static JsonSerializerOptions ActiveJsonOptions
    {
        get { return global::Serialization.DownloadCache.DefaultJsonOptions; }
        set { global::Serialization.DownloadCache.DefaultJsonOptions = value; }
    }

    /// <summary>
    /// Maximum age of a cache entry; pruneCacheLocked drops entries whose CreatedUtc is older than
    /// now minus this window.
    /// </summary>
    internal static TimeSpan artifactTtl
    {
        get { return global::Serialization.DownloadCache.ExpiryWindow; }
    }

    /// <summary>
    /// Returns a null JsonNode for a null string, so assigning the result to a property writes JSON
    /// null instead of throwing or writing the text "null".
    /// </summary>
    internal static JsonNode? jStr(string? s) => s == null ? null : JsonValue.Create(s);

    /// <summary>
    /// Folds every record field into one int with the given structural comparer, starting from
    /// totalBytes and ending with id. Byte arrays and the option go through the F# generic hash,
    /// while the two strings use their own GetHashCode and ignore comp. The trailing Unit parameter
    /// is unused.
    /// </summary>
    internal static int HashCachedPayloads(System.Collections.IEqualityComparer comp, CachedDownloadPayloads payloads, Unit unitVar)
    {
        // Mixes the running hash with shifted copies of itself before adding the next field hash,
        // so the same field values in a different order give different results.
        static int Combine(int acc, int fieldHash) => -1640531527 + (fieldHash + ((acc << 6) + (acc >> 2)));

        int hash = 0;
        // Folds the 64-bit total into 32 bits by XOR-ing its low and high halves; for example
        // 0x1_0000_0005 gives 5 ^ 1 = 4.
        hash = Combine(hash, (int)payloads.totalBytes ^ (int)(payloads.totalBytes >> 32));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, payloads.mapperBytes));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, payloads.gapBytes));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, payloads.qualityBytes));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, payloads.errorTagsBytes));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, payloads.ioTagBytes));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, payloads.csvBytes));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, payloads.ds2Bytes));
        // The optional device bundle is hashed as an FSharpOption, so a missing bundle (null
        // option) and an empty byte array hash differently.
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<byte[]>>(comp, payloads.deviceBundleZipBytes));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, payloads.aasxBytes));
        // Null strings contribute 0 instead of throwing, which keeps records that have no SafeName
        // or Id hashable.
        hash = Combine(hash, payloads.safeName == null ? 0 : payloads.safeName.GetHashCode());
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTimeOffset>(comp, payloads.createdUtc));
        hash = Combine(hash, payloads.id == null ? 0 : payloads.id.GetHashCode());
        return hash;
    }

    /// <summary>
    /// Immutable record of every download blob produced by one conversion run, plus its cache id,
    /// creation time, base file name and precomputed total size. Equality, ordering and hashing are
    /// structural over the fields and are shared with HostPlcReverse helpers.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class CachedDownloadPayloads : System.IEquatable<CachedDownloadPayloads>, System.Collections.IStructuralEquatable, System.IComparable<CachedDownloadPayloads>, System.IComparable, System.Collections.IStructuralComparable
    {
        internal string id;
        internal DateTimeOffset createdUtc;
        internal string safeName;
        internal byte[] aasxBytes;
        internal FSharpOption<byte[]> deviceBundleZipBytes;
        internal byte[] ds2Bytes;
        internal byte[] csvBytes;
        internal byte[] ioTagBytes;
        internal byte[] errorTagsBytes;
        internal byte[] qualityBytes;
        internal byte[] gapBytes;
        internal byte[] mapperBytes;
        /// <summary>
        /// Size figure supplied by the creator of the record; removeCachedKeyLocked subtracts
        /// exactly this value from cachedTotalBytes, so it has to match what was added when the
        /// record was stored.
        /// </summary>
        internal long totalBytes;

        public string Id
        {
            get
            {
                return this.id;
            }
        }

        public DateTimeOffset CreatedUtc
        {
            get
            {
                return this.createdUtc;
            }
        }

        public string SafeName
        {
            get
            {
                return this.safeName;
            }
        }

        public byte[] AasxBytes
        {
            get
            {
                return this.aasxBytes;
            }
        }

        public FSharpOption<byte[]> DeviceBundleZipBytes
        {
            get
            {
                return this.deviceBundleZipBytes;
            }
        }

        public byte[] Ds2Bytes
        {
            get
            {
                return this.ds2Bytes;
            }
        }

        public byte[] CsvBytes
        {
            get
            {
                return this.csvBytes;
            }
        }

        public byte[] IoTagBytes
        {
            get
            {
                return this.ioTagBytes;
            }
        }

        public byte[] ErrorTagsBytes
        {
            get
            {
                return this.errorTagsBytes;
            }
        }

        public byte[] QualityBytes
        {
            get
            {
                return this.qualityBytes;
            }
        }

        public byte[] GapBytes
        {
            get
            {
                return this.gapBytes;
            }
        }

        public byte[] MapperBytes
        {
            get
            {
                return this.mapperBytes;
            }
        }

        public long TotalBytes
        {
            get
            {
                return this.totalBytes;
            }
        }

        /// <summary>
        /// Stores each argument as given, with array references kept and no copy made, so later
        /// changes to a caller's array are visible through the record and affect its hash and
        /// equality.
        /// </summary>
        public CachedDownloadPayloads(string id, DateTimeOffset createdUtc, string safeName, byte[] aasxBytes, FSharpOption<byte[]> deviceBundleZipBytes, byte[] ds2Bytes, byte[] csvBytes, byte[] ioTagBytes, byte[] errorTagsBytes, byte[] qualityBytes, byte[] gapBytes, byte[] mapperBytes, long totalBytes)
        {
            this.id = id;
            this.createdUtc = createdUtc;
            this.safeName = safeName;
            this.aasxBytes = aasxBytes;
            this.deviceBundleZipBytes = deviceBundleZipBytes;
            this.ds2Bytes = ds2Bytes;
            this.csvBytes = csvBytes;
            this.ioTagBytes = ioTagBytes;
            this.errorTagsBytes = errorTagsBytes;
            this.qualityBytes = qualityBytes;
            this.gapBytes = gapBytes;
            this.mapperBytes = mapperBytes;
            this.totalBytes = totalBytes;
        }

        /// <summary>
        /// Renders the record with F# "%+A" structured formatting, which prints field names and,
        /// for large arrays, a shortened view of their contents.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CachedDownloadPayloads, string>>(new PrintfFormat<FSharpFunc<CachedDownloadPayloads, string>, Unit, string, string, CachedDownloadPayloads>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders records by Id (ordinal), then CreatedUtc, then SafeName (ordinal), then
        /// AasxBytes, and returns at the first field that differs. When the AASX comparison is zero
        /// or positive, that result and both records go to CompareRemainingFields to finish the
        /// ordering.
        /// </summary>
        public int CompareTo(CachedDownloadPayloads obj)
        {
            if (obj != null)
            {
                int num = string.CompareOrdinal(this.Id, obj.Id);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                // DateTimeOffset comparison through F# GenericComparer; this overload always uses
                // the default comparer, while the IComparer overload below uses the one passed in.
                int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTimeOffset>(LanguagePrimitives.GenericComparer, this.CreatedUtc, obj.CreatedUtc);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int num3 = string.CompareOrdinal(this.SafeName, obj.SafeName);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(LanguagePrimitives.GenericComparer, this.AasxBytes, obj.AasxBytes);
                if (num4 < 0)
                {
                    return num4;
                }
                return HostPlcReverse.CompareRemainingFields(this, obj, num4, null);
            }
            // A null argument sorts before this instance, so any non-null record compares greater
            // than null.
            return 1;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the argument is not a CachedDownloadPayloads;
        /// a null argument casts to null and reaches the null branch, which returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((CachedDownloadPayloads)obj);
        }

        /// <summary>
        /// Same field order as CompareTo(CachedDownloadPayloads), but CreatedUtc, AasxBytes and the
        /// remaining fields are compared through the supplied comparer; the two strings are still
        /// compared ordinally.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            CachedDownloadPayloads cachedDownloadPayloads = (CachedDownloadPayloads)obj;
            if (cachedDownloadPayloads != null)
            {
                int num = string.CompareOrdinal(this.Id, cachedDownloadPayloads.Id);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTimeOffset>(comp, this.CreatedUtc, cachedDownloadPayloads.CreatedUtc);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int num3 = string.CompareOrdinal(this.SafeName, cachedDownloadPayloads.SafeName);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, this.AasxBytes, cachedDownloadPayloads.AasxBytes);
                if (num4 < 0)
                {
                    return num4;
                }
                return HostPlcReverse.CompareRemainingFieldsWithComparer(comp, this, cachedDownloadPayloads, num4, null);
            }
            return 1;
        }

        /// <summary>
        /// Structural hash for F# collections and IStructuralEquatable users, delegated to
        /// HashCachedPayloads with the caller's comparer.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            return HostPlcReverse.HashCachedPayloads(comp, this, null);
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so byte arrays are hashed by content and two
        /// records with equal blobs give equal hashes.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks Id, CreatedUtc, SafeName and AasxBytes in turn and returns false at the first
        /// mismatch. Only when all four match does it hand the other fields to
        /// EqualsRemainingFieldsWithComparer. A null argument is never equal.
        /// </summary>
        public bool Equals(CachedDownloadPayloads obj, System.Collections.IEqualityComparer comp)
        {
            if (obj != null)
            {
                if (this.Id == obj.Id)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTimeOffset>(comp, this.CreatedUtc, obj.CreatedUtc))
                    {
                        if (this.SafeName == obj.SafeName)
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, this.AasxBytes, obj.AasxBytes))
                            {
                                return HostPlcReverse.EqualsRemainingFieldsWithComparer(this, obj, comp, null);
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
        /// Any object that is not a CachedDownloadPayloads, including null, is unequal.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            CachedDownloadPayloads cachedDownloadPayloads = obj as CachedDownloadPayloads;
            if (cachedDownloadPayloads != null)
            {
                return this.Equals(cachedDownloadPayloads, comp);
            }
            return false;
        }

        /// <summary>
        /// Compares Id, CreatedUtc and SafeName here, then leaves the decision on the remaining
        /// fields to EqualsRemainingFields; null is never equal.
        /// </summary>
        public bool Equals(CachedDownloadPayloads obj)
        {
            if (obj != null)
            {
                if (this.Id == obj.Id)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<DateTimeOffset>(this.CreatedUtc, obj.CreatedUtc))
                    {
                        if (this.SafeName == obj.SafeName)
                        {
                            return HostPlcReverse.EqualsRemainingFields(this, obj, null);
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
        /// Routes object equality to the typed overload so that Dictionary and HashSet lookups use
        /// the same structural rules as GetHashCode().
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            CachedDownloadPayloads cachedDownloadPayloads = obj as CachedDownloadPayloads;
            if (cachedDownloadPayloads != null)
            {
                return this.Equals(cachedDownloadPayloads);
            }
            return false;
        }
    }

    // Artifact cache mapping ArtifactId -> stored byte blobs (evicted by capacity/TTL)
    internal static object cacheGate
    {
        // Lock object shared through DownloadCache; the ...Locked helpers below take no lock
        // themselves and mutate artifactCache, cacheOrder and cachedTotalBytes, so their callers
        // have to serialize access.
        get { return global::Serialization.DownloadCache.SyncLock; }
    }

    /// <summary>
    /// Insertion-order queue of cache keys used for eviction. TTL pruning removes entries without
    /// touching this queue, so it can still hold keys that are no longer in artifactCache.
    /// </summary>
    internal static Queue<string> cacheOrder
    {
        get { return global::Serialization.DownloadCache.PendingKeys; }
    }

    /// <summary>
    /// Artifact id to payload map served by the download endpoints; entries leave it through
    /// removeCachedKeyLocked.
    /// </summary>
    internal static Dictionary<string, CachedDownloadPayloads> artifactCache
    {
        get { return global::Serialization.DownloadCache.Entries; }
    }

    /// <summary>
    /// Running byte total of cached entries; this class reads and writes it through
    /// DownloadCache.Sequence.
    /// </summary>
    internal static long cachedTotalBytes
    {
        get { return global::Serialization.DownloadCache.Sequence; }
        set { global::Serialization.DownloadCache.Sequence = value; }
    }

    /// <summary>
    /// Removes one entry and subtracts its TotalBytes from the running total. A key that is absent,
    /// for example one already expired and later dequeued from cacheOrder, changes nothing.
    /// </summary>
    internal static void removeCachedKeyLocked(string key)
    {
        CachedDownloadPayloads cachedDownloadPayloads = null;
        if (HostPlcReverse.artifactCache.TryGetValue(key, out cachedDownloadPayloads))
        {
            HostPlcReverse.artifactCache.Remove(key);
            // Clamps the new total at zero so that accounting drift can never drive it negative;
            // for example, a total of 10 minus an entry of 15 becomes 0, not -5.
            long num = HostPlcReverse.cachedTotalBytes - cachedDownloadPayloads.TotalBytes;
            long num2;
            if (0L < num)
            {
                num2 = num;
            }
            else
            {
                num2 = 0L;
            }
            HostPlcReverse.cachedTotalBytes = num2;
        }
    }

    /// <summary>
    /// Evicts in two passes: first every entry older than artifactTtl, then the oldest keys from
    /// cacheOrder until the count and byte limits are met.
    /// </summary>
    internal static void pruneCacheLocked(DateTimeOffset now)
    {
        List<string> expired = new List<string>();
        foreach (KeyValuePair<string, CachedDownloadPayloads> entry in HostPlcReverse.artifactCache)
        {
            // Expired keys are collected first and removed afterwards, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException.
            if (now - entry.Value.CreatedUtc > HostPlcReverse.artifactTtl)
            {
                expired.Add(entry.Key);
            }
        }
        foreach (string key in expired)
        {
            HostPlcReverse.removeCachedKeyLocked(key);
        }
        // Evicts while there are more than MaxCachedArtifacts entries, or more than one entry with
        // the total above MaxCachedTotalBytes. The Count > 1 term lets a single oversized artifact
        // stay cached. The loop also ends when the queue runs empty, and a dequeued stale key uses
        // up an iteration without freeing anything.
        while ((HostPlcReverse.artifactCache.Count > MaxCachedArtifacts || (HostPlcReverse.artifactCache.Count > 1 && HostPlcReverse.cachedTotalBytes > MaxCachedTotalBytes)) && HostPlcReverse.cacheOrder.Count > 0)
        {
            HostPlcReverse.removeCachedKeyLocked(HostPlcReverse.cacheOrder.Dequeue());
        }
    }

    /// <summary>
    /// Maps a requested artifact kind to a (file name, MIME type, bytes) tuple, or to None for an
    /// unknown kind. matchValue is dereferenced at once, so the caller must pass Some; the Unit
    /// parameter is unused.
    /// </summary>
    internal static FSharpOption<Tuple<string, string, byte[]>> SelectDownloadArtifact(string kind, FSharpOption<CachedDownloadPayloads> matchValue, Unit unitVar)
    {
        CachedDownloadPayloads value = matchValue.Value;
        string safeName = value.SafeName;
        // The kind is trimmed and lower-cased, so " DS2 " and "ds2" select the same artifact; a
        // null kind becomes "" and falls to the default case.
        string text = kind == null ? "" : kind.Trim().ToLowerInvariant();
        switch (text)
        {
            case "aasx":
            case "project.aasx":
                return FSharpOption<Tuple<string, string, byte[]>>.Some(new Tuple<string, string, byte[]>(safeName + ".aasx", "application/asset-administration-shell-package+zip", value.AasxBytes));
            case "devices.zip":
            case "devices":
            case "bundle.zip":
                FSharpOption<byte[]> deviceBundleZipBytes = value.DeviceBundleZipBytes;
                // A run that produced no device bundle has a null option here, and the request
                // returns None just as an unknown kind would.
                if (deviceBundleZipBytes == null)
                {
                    return null;
                }
                return FSharpOption<Tuple<string, string, byte[]>>.Some(new Tuple<string, string, byte[]>(safeName + "-devices.zip", "application/zip", deviceBundleZipBytes.Value));
            case "ds2":
            case "ds2v2":
            case "source.ds2":
            case "dsl":
                // Several aliases map to one artifact; for example "dsl", "ds2v2" and "source.ds2"
                // all return SafeName + ".ds2" as UTF-8 plain text.
                return FSharpOption<Tuple<string, string, byte[]>>.Some(new Tuple<string, string, byte[]>(safeName + ".ds2", "text/plain; charset=utf-8", value.Ds2Bytes));
            case "csv":
            case "ds2-table.csv":
            case "table.csv":
                return FSharpOption<Tuple<string, string, byte[]>>.Some(new Tuple<string, string, byte[]>(safeName + "-ds2-table.csv", "text/csv; charset=utf-8", value.CsvBytes));
            case "iotag":
            case "io-tags":
            case "iotag.json":
            case "io-tags.json":
                return FSharpOption<Tuple<string, string, byte[]>>.Some(new Tuple<string, string, byte[]>(safeName + "-io-tags.json", "application/json; charset=utf-8", value.IoTagBytes));
            case "error-tags":
            case "error-tags.json":
            case "error_usertags.json":
            case "error-usertags.json":
                return FSharpOption<Tuple<string, string, byte[]>>.Some(new Tuple<string, string, byte[]>(safeName + "-error-tags.json", "application/json; charset=utf-8", value.ErrorTagsBytes));
            case "quality":
            case "quality.json":
            case "quality-report.json":
                return FSharpOption<Tuple<string, string, byte[]>>.Some(new Tuple<string, string, byte[]>(safeName + "-quality-report.json", "application/json; charset=utf-8", value.QualityBytes));
            case "gap":
            case "gap.json":
            case "gap-report.json":
                return FSharpOption<Tuple<string, string, byte[]>>.Some(new Tuple<string, string, byte[]>(safeName + "-gap-report.json", "application/json; charset=utf-8", value.GapBytes));
            case "mapper":
            case "mapper.json":
            case "mapper-config.json":
                return FSharpOption<Tuple<string, string, byte[]>>.Some(new Tuple<string, string, byte[]>(safeName + "-mapper-config.json", "application/json; charset=utf-8", value.MapperBytes));
            default:
                return null;
        }
    }

    /// <summary>
    /// Tries the keys in list order and returns the first non-blank string value, trimmed, so
    /// earlier keys take priority; for example, with ["vendorHint"; "vendor"], a blank vendorHint
    /// falls through to vendor. A missing payload gives None.
    /// </summary>
    internal static FSharpOption<string> tryGetString(FSharpOption<JsonObject> objOpt, FSharpList<string> keys)
    {
        if (objOpt == null)
        {
            return null;
        }
        return ListModule.TryPick<string, string>(new StringValueReader(objOpt.Value), keys);
    }

    /// <summary>
    /// Returns the first key that parses as a boolean; when there is no payload, no key matches or
    /// every value fails to parse, it returns defaultVal.
    /// </summary>
    internal static bool tryGetBool(FSharpOption<JsonObject> objOpt, FSharpList<string> keys, bool defaultVal)
    {
        if (objOpt == null)
        {
            return defaultVal;
        }
        FSharpOption<bool> found = ListModule.TryPick<string, bool>(new BoolValueReader(objOpt.Value), keys);
        if (found == null)
        {
            return defaultVal;
        }
        return found.Value;
    }

    /// <summary>
    /// Picks the first parseable int, or defaultVal, and then clamps the result to [minVal,
    /// maxVal], default included; with a range of 1..64, a request of 500 becomes 64 and 0 becomes
    /// 1.
    /// </summary>
    internal static int tryGetInt(FSharpOption<JsonObject> objOpt, FSharpList<string> keys, int defaultVal, int minVal, int maxVal)
    {
        int value = defaultVal;
        if (objOpt != null)
        {
            FSharpOption<int> found = ListModule.TryPick<string, int>(new IntValueReader(objOpt.Value), keys);
            if (found != null)
            {
                value = found.Value;
            }
        }
        return Math.Max(minVal, Math.Min(maxVal, value));
    }

    /// <summary>
    /// Maps free text to an extraction mode, ignoring case and surrounding whitespace; "min" and
    /// "exhaustive" are accepted aliases, and a missing or unrecognized value gives Standard.
    /// </summary>
    public static Melronor.PlcReverse.Graph.ExtractionMode parseExtractionMode(FSharpOption<string> rawOpt)
    {
        if (rawOpt == null)
        {
            return Melronor.PlcReverse.Graph.ExtractionMode.Standard;
        }
        string text = rawOpt.Value.Trim().ToLowerInvariant();
        if (string.Equals(text, "minimal") || string.Equals(text, "min"))
        {
            return Melronor.PlcReverse.Graph.ExtractionMode.Minimal;
        }
        if (string.Equals(text, "full") || string.Equals(text, "exhaustive"))
        {
            return Melronor.PlcReverse.Graph.ExtractionMode.Full;
        }
        return Melronor.PlcReverse.Graph.ExtractionMode.Standard;
    }

    /// <summary>
    /// Reads the mapper configuration from mapperConfigJson, then mapperConfig, then mapper. A
    /// string is passed through untrimmed, and a nested object is serialized back to compact JSON
    /// text.
    /// </summary>
    internal static FSharpOption<string> parseMapperJsonOpt(FSharpOption<JsonObject> payloadOpt)
    {
        if (payloadOpt == null)
        {
            return null;
        }
        return ListModule.TryPick<string, string>(new JsonValueTextReader(payloadOpt.Value), FSharpList<string>.Cons("mapperConfigJson", FSharpList<string>.Cons("mapperConfig", FSharpList<string>.Cons("mapper", FSharpList<string>.Empty))));
    }

    /// <summary>
    /// Resolves uploaded files from a 'files'/'inputs' array, or else from inline contentText. The
    /// bool in the result says whether input was actually supplied, which lets RunConvertOperation
    /// tell "nothing sent" (usage help) apart from "empty upload" (error). The collected list is
    /// only passed on to ParseFilesArray.
    /// </summary>
    internal static FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string> ParseFilesArrayOrContent(FSharpOption<JsonObject> payloadOpt, JsonObject p, List<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile> collected, Unit unitVar)
    {
        // A key that is present takes this branch even when its value is not an array, and that
        // case returns an error; it does not fall back to contentText.
        FSharpOption<JsonNode> filesNode = ListModule.TryPick<string, JsonNode>(new JsonNodeLookup(p), FSharpList<string>.Cons("files", FSharpList<string>.Cons("inputs", FSharpList<string>.Empty)));
        if (filesNode != null)
        {
            JsonArray jsonArray = filesNode.Value as JsonArray;
            if (jsonArray != null)
            {
                // The count is checked before any entry is decoded, so oversized requests are
                // rejected without spending work on base64 decoding.
                if (jsonArray.Count > MaxTotalUploadedFileCount)
                {
                    return FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<int, int>>("Too many files uploaded (%P()); maximum allowed is %P().", new object[] { jsonArray.Count, MaxTotalUploadedFileCount }, null)));
                }
                return ParseFilesArray(collected, jsonArray, null);
            }
            return FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string>.NewError("Field 'files' must be a JSON array of {filename, contentText|contentBase64}.");
        }
        // Inline source is read from contentText, plcSource or source, in that order; a blank or
        // whitespace-only value is treated as absent and leads to the empty, not-supplied result
        // below.
        FSharpOption<string> contentOpt = HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("contentText", FSharpList<string>.Cons("plcSource", FSharpList<string>.Cons("source", FSharpList<string>.Empty))));
        if (contentOpt != null)
        {
            string value = contentOpt.Value;
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Path.GetFileName keeps only the last path segment, so a supplied name
                // "dir/sub/line1.xgwx" becomes "line1.xgwx"; with no name, the default
                // "plc_input.xgwx" is used.
                string text = Operators.DefaultArg<string>(HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("fileName", FSharpList<string>.Cons("filename", FSharpList<string>.Empty))), "plc_input.xgwx");
                return FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string>.NewOk(new Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>(FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>.Cons(new Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile(Path.GetFileName(text), HostPlcReverse.utf8NoBom.GetBytes(value)), FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>.Empty), true));
            }
        }
        // Neither files nor content was found: an empty list with false, which callers read as "no
        // input given" rather than as a failure.
        return FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string>.NewOk(new Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>(FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>.Empty, false));
    }

    // ─────────────────────────────────────────────────
    // Payload parsers (multi-file list support)
    // ─────────────────────────────────────────────────

    internal static FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string> ParseUploadedFilesFromJson(FSharpOption<JsonObject> payloadOpt, Unit unitVar)
    {
        // Dereferences the payload before any check, so callers must pass Some; a None payload
        // throws NullReferenceException here.
        JsonObject value = payloadOpt.Value;
        List<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile> list = new List<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>();
        // The archive path takes precedence over 'files' and contentText. Because contentBase64 is
        // an alias here, a top-level contentBase64 is always treated as one whole archive.
        FSharpOption<string> archiveOpt = HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("archiveBase64", FSharpList<string>.Cons("contentBase64", FSharpList<string>.Empty)));
        if (archiveOpt != null)
        {
            string archiveBase64 = archiveOpt.Value;
            string text = Operators.DefaultArg<string>(HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("archiveFileName", FSharpList<string>.Cons("fileName", FSharpList<string>.Cons("filename", FSharpList<string>.Empty)))), "plc_upload.xgwx");
            byte[] bytes;
            // Malformed base64 is turned into an error result that carries the exception message,
            // instead of propagating the FormatException.
            try
            {
                bytes = Convert.FromBase64String(archiveBase64);
            }
            catch (Exception ex)
            {
                return FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string>.NewError("Invalid base64 payload for '" + text + "': " + ex.Message);
            }
            // The size limit is applied to the decoded bytes, so a payload of about 134 MB of
            // base64 text that decodes to just over 100 MiB is rejected at this point.
            if (bytes.Length > MaxHttpUploadBytes)
            {
                return FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, long>("Decoded archive exceeds maximum limit (%P() bytes).", new object[] { MaxHttpUploadBytes }, null)));
            }
            // An empty decoded payload, for example from an empty base64 string, is rejected so
            // that ingestion never receives a zero-length file.
            if (bytes.Length == 0)
            {
                return FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string>.NewError("Decoded payload for '" + text + "' is empty.");
            }
            return FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string>.NewOk(new Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>(FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>.Cons(new Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile(Path.GetFileName(text), bytes), FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>.Empty), true));
        }
        // With no archive given, the payload is resolved by ParseFilesArrayOrContent, which
        // receives the same object as both the option and the unwrapped value.
        return HostPlcReverse.ParseFilesArrayOrContent(payloadOpt, value, list, null);
    }

    /// <summary>
    /// Builds the capability document: fixed protocol and version identifiers, the supported format
    /// list after optional vendor and extension filters, and the fixed lists of extraction modes
    /// and outputs. Filters are trimmed and lower-cased, and blank filters count as absent.
    /// </summary>
    public static JsonObject buildFormatsJson(FSharpOption<string> vendorFilterOpt, FSharpOption<string> extFilterOpt)
    {
        JsonObject jsonObject = new JsonObject();
        jsonObject["status"] = HostPlcReverse.jStr("OK");
        jsonObject["protocol"] = HostPlcReverse.jStr("MELRONOR-PLC-REVERSE-2");
        jsonObject["targetLanguageVersion"] = HostPlcReverse.jStr("ds2/v2");
        jsonObject["targetSpecVersion"] = HostPlcReverse.jStr("DS2-SPEC-V2.0");
        jsonObject["aasxProfile"] = HostPlcReverse.jStr("IDTA-01005-V3.0.1");

        FSharpOption<string> vendorFilter = null;
        if (vendorFilterOpt != null)
        {
            string value = vendorFilterOpt.Value.Trim().ToLowerInvariant();
            if (value.Length > 0)
            {
                vendorFilter = FSharpOption<string>.Some(value);
            }
        }
        FSharpOption<string> extFilter = null;
        if (extFilterOpt != null)
        {
            string value = extFilterOpt.Value.Trim().ToLowerInvariant();
            if (value.Length > 0)
            {
                extFilter = FSharpOption<string>.Some(value);
            }
        }

        JsonArray jsonArray = new JsonArray();
        foreach (Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.VendorFormatSpec spec in Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.supportedFormats)
        {
            bool vendorMatches;
            if (vendorFilter == null)
            {
                vendorMatches = true;
            }
            else
            {
                string text = vendorFilter.Value;
                // The "auto" entry is listed only when the filter asks for it: either exactly
                // "auto" or a substring of "auto-detect". For example, "det" shows it, while
                // "siemens" hides it even if other text fields happen to match.
                bool wantsAuto = string.Equals(text, "auto") || "auto-detect".Contains(text);
                if (string.Equals(spec.Key, "auto") && !wantsAuto)
                {
                    vendorMatches = false;
                }
                else
                {
                    // Case-insensitive substring match on vendor, key or display name; for
                    // example, the filter "mel" matches any spec whose vendor contains "mel".
                    vendorMatches = spec.Vendor.ToLowerInvariant().Contains(text) || spec.Key.ToLowerInvariant().Contains(text) || spec.DisplayName.ToLowerInvariant().Contains(text);
                }
            }
            bool extMatches;
            if (extFilter == null)
            {
                extMatches = true;
            }
            else
            {
                // The extension filter is also a substring test, so "xg" matches an extension such
                // as ".xgwx", and "." matches every extension that contains a dot.
                extMatches = SeqModule.Exists<string>(new ExtensionMatcher(extFilter.Value), spec.Extensions);
            }
            if (vendorMatches && extMatches)
            {
                JsonObject jsonObject2 = new JsonObject();
                jsonObject2["key"] = HostPlcReverse.jStr(spec.Key);
                jsonObject2["vendor"] = HostPlcReverse.jStr(spec.Vendor);
                jsonObject2["displayName"] = HostPlcReverse.jStr(spec.DisplayName);
                JsonArray jsonArray2 = new JsonArray();
                foreach (string extension in spec.Extensions)
                {
                    JsonNode extensionNode = JsonValue.Create(extension);
                    jsonArray2.Add(extensionNode);
                }
                jsonObject2["extensions"] = jsonArray2;
                jsonObject2["description"] = HostPlcReverse.jStr(spec.Description);
                JsonNode entryNode = jsonObject2;
                jsonArray.Add(entryNode);
            }
        }
        jsonObject["formats"] = jsonArray;
        // formatCount is the number of entries left after filtering, not the size of the whole
        // supported list.
        jsonObject["formatCount"] = JsonValue.Create(jsonArray.Count);
        if (vendorFilter != null)
        {
            jsonObject["vendorFilter"] = HostPlcReverse.jStr(vendorFilter.Value);
        }
        if (extFilter != null)
        {
            jsonObject["extensionFilter"] = HostPlcReverse.jStr(extFilter.Value);
        }
        // These names are the values parseExtractionMode recognizes (besides its aliases min and
        // exhaustive).
        jsonObject["extractionModes"] = new JsonArray(
            JsonValue.Create("minimal"),
            JsonValue.Create("standard"),
            JsonValue.Create("full"));
        jsonObject["outputs"] = new JsonArray(
            JsonValue.Create("ds2 v2; (DS2-SPEC-V2.0)"),
            JsonValue.Create("IDTA v3.0.1 .aasx (with 05_plc_reverse sidecars)"),
            JsonValue.Create("Per-device .aasx bundle (.zip)"),
            JsonValue.Create("DS2 Table CSV"),
            JsonValue.Create("Interactive SVG Ladder (Name / Address / Comment)"),
            JsonValue.Create("Causal Graph & Passive Mutex Report"),
            JsonValue.Create("7-Gate Quality & Gap Report"),
            JsonValue.Create("Auto-Discovered Mapper Rules JSON"));
        return jsonObject;
    }

    /// <summary>
    /// Inlines a detail JSON string only up to MaxInlineDetailJsonChars. A 200,000-character string
    /// exceeds 131,072, so it becomes null and omittedName is set to true. A null raw value writes
    /// JSON null and no flag.
    /// </summary>
    internal static void SetDetailJsonField(JsonObject rootNode, string propName, string omittedName, string raw)
    {
        if (raw == null)
        {
            rootNode[propName] = null;
            return;
        }
        if (raw.Length <= MaxInlineDetailJsonChars)
        {
            rootNode[propName] = HostPlcReverse.jStr(raw);
            return;
        }
        rootNode[propName] = null;
        rootNode[omittedName] = JsonValue.Create(true);
    }

    /// <summary>
    /// Starts from the pipeline's summary node and adds download URLs when an artifact id exists,
    /// inline base64 blobs when requested and oversized-detail handling. The shape of the response
    /// depends on those three inputs.
    /// </summary>
    public static JsonObject resultToJsonObject(FSharpOption<string> artifactIdOpt, FSharpOption<string> publicOriginOpt, Melronor.PlcReverse.PlcReversePipeline.PlcReverseResult res, bool includeDetails, bool includeSvg, bool includeAasxBase64)
    {
        JsonObject jsonObject = Melronor.PlcReverse.PlcReversePipeline.toSummaryJsonNode(artifactIdOpt, res, includeDetails, includeSvg);
        jsonObject["svgIncluded"] = JsonValue.Create(includeSvg);
        if (artifactIdOpt != null && !string.IsNullOrWhiteSpace(artifactIdOpt.Value))
        {
            string value = artifactIdOpt.Value;
            string text = "";
            if (publicOriginOpt != null && !string.IsNullOrWhiteSpace(publicOriginOpt.Value))
            {
                text = publicOriginOpt.Value.TrimEnd('/');
            }
            JsonObject jsonObject2 = new JsonObject();
            jsonObject2["aasx"] = HostPlcReverse.jStr(text + "/api/plc/artifact/" + value + "/aasx");
            jsonObject2["ds2"] = HostPlcReverse.jStr(text + "/api/plc/artifact/" + value + "/ds2");
            jsonObject2["csv"] = HostPlcReverse.jStr(text + "/api/plc/artifact/" + value + "/csv");
            jsonObject2["ioTagJson"] = HostPlcReverse.jStr(text + "/api/plc/artifact/" + value + "/io-tags.json");
            jsonObject2["errorTagsJson"] = HostPlcReverse.jStr(text + "/api/plc/artifact/" + value + "/error-tags.json");
            jsonObject2["qualityJson"] = HostPlcReverse.jStr(text + "/api/plc/artifact/" + value + "/quality.json");
            jsonObject2["gapJson"] = HostPlcReverse.jStr(text + "/api/plc/artifact/" + value + "/gap.json");
            jsonObject2["mapperJson"] = HostPlcReverse.jStr(text + "/api/plc/artifact/" + value + "/mapper.json");
            // The devices.zip link is added only when the run produced a device bundle, which
            // matches SelectDownloadArtifact returning None for that kind otherwise.
            if (res.Aasx.DeviceBundleZipBytes != null)
            {
                jsonObject2["devicesZip"] = HostPlcReverse.jStr(text + "/api/plc/artifact/" + value + "/devices.zip");
            }
            jsonObject["downloadUrls"] = jsonObject2;
        }
        if (includeAasxBase64)
        {
            // An AASX within the 8 MiB limit is inlined; a larger one is left out, with a reason
            // that points the client to downloadUrls.aasx.
            if (res.Aasx.AasxBytes.Length <= MaxInlineBase64AasxBytes)
            {
                jsonObject["aasxBase64"] = HostPlcReverse.jStr(Convert.ToBase64String(res.Aasx.AasxBytes));
                jsonObject["aasxBase64Included"] = JsonValue.Create(true);
            }
            else
            {
                jsonObject["aasxBase64Included"] = JsonValue.Create(false);
                jsonObject["aasxBase64OmittedReason"] = HostPlcReverse.jStr(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<int, int>>("AASX package (%P() bytes) exceeds inline JSON limit (%P() bytes); use downloadUrls.aasx.", new object[] { res.Aasx.AasxBytes.Length, MaxInlineBase64AasxBytes }, null)));
            }
            FSharpOption<byte[]> deviceBundleZipBytes = res.Aasx.DeviceBundleZipBytes;
            if (deviceBundleZipBytes != null)
            {
                byte[] value2 = deviceBundleZipBytes.Value;
                // The device bundle is inlined only at or below 512 KiB. A larger bundle is
                // dropped with no flag or reason field, so clients must look for the key itself.
                if ((long)value2.Length <= 512L * 1024L)
                {
                    jsonObject["deviceBundleZipBase64"] = HostPlcReverse.jStr(Convert.ToBase64String(value2));
                }
            }
        }
        else
        {
            // The inclusion flag is written whether or not base64 was requested, so clients can
            // always read aasxBase64Included.
            jsonObject["aasxBase64Included"] = JsonValue.Create(false);
        }
        // These three fields are set after the summary node is built and replace whatever values
        // it holds under the same names.
        if (includeDetails)
        {
            HostPlcReverse.SetDetailJsonField(jsonObject, "ioTagJson", "ioTagJsonOmittedInline", res.IoTagJson);
            HostPlcReverse.SetDetailJsonField(jsonObject, "errorTagsJson", "errorTagsJsonOmittedInline", res.ErrorTagsJson);
            HostPlcReverse.SetDetailJsonField(jsonObject, "gapJson", "gapJsonOmittedInline", res.GapJson);
        }
        return jsonObject;
    }

    // ─────────────────────────────────────────────────
    // JSON conversion helpers for MCP / HTTP endpoints
    // ─────────────────────────────────────────────────

    internal static FSharpResult<JsonObject, Tuple<string, string>> ConvertUploadedFilesToJson(FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile> files, string vendorHint, FSharpOption<string> projectNameOpt, Melronor.PlcReverse.Graph.ExtractionMode extractionMode, FSharpOption<string> mapperJsonOpt, bool splitDevices, int maxSvgPous, int maxSvgRungsPerPou, bool includeDetails, bool includeSvg, bool includeAasxBase64, FSharpOption<string> publicOriginOpt, bool cacheForHttpDownload, Unit unitVar)
    {
        // A blank vendor hint becomes "auto". The SVG limits are clamped again here because this
        // method may be called without tryGetInt, and svgPous is forced to 0 when SVG output is
        // off.
        string text;
        if (string.IsNullOrWhiteSpace(vendorHint))
        {
            text = "auto";
        }
        else
        {
            text = vendorHint.Trim();
        }
        int svgPous = includeSvg ? Math.Max(1, Math.Min(64, maxSvgPous)) : 0;
        int svgRungs = Math.Max(1, Math.Min(100, maxSvgRungsPerPou));
        Melronor.PlcReverse.PlcReversePipeline.PlcReverseOptions plcReverseOptions = new Melronor.PlcReverse.PlcReversePipeline.PlcReverseOptions(text, projectNameOpt, extractionMode, mapperJsonOpt, splitDevices, svgPous, svgRungs);
        FSharpResult<Melronor.PlcReverse.PlcReversePipeline.PlcReverseResult, string> fSharpResult = Melronor.PlcReverse.PlcReversePipeline.convertUploadedFiles(files, plcReverseOptions);
        // Tag 0 is Ok in FSharpResult; any other tag is an error string, which is sorted into a
        // coded error below.
        if (fSharpResult.Tag != 0)
        {
            string errorValue = fSharpResult.ErrorValue;
            // The capability prefix is matched ordinally and case-sensitively, and is checked
            // before the case-insensitive "is not open yet" test; every other message becomes
            // PLC-E422_INGEST_FAILED.
            if (errorValue.StartsWith("CAPABILITY_UNSUPPORTED:", StringComparison.Ordinal))
            {
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E422_CAPABILITY_UNSUPPORTED", errorValue));
            }
            if (errorValue.Contains("is not open yet", StringComparison.OrdinalIgnoreCase))
            {
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E422_VENDOR_NOT_OPENED", errorValue));
            }
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E422_INGEST_FAILED", errorValue));
        }
        Melronor.PlcReverse.PlcReversePipeline.PlcReverseResult resultValue = fSharpResult.ResultValue;
        FSharpOption<string> artifactIdOpt;
        // Caching is what produces an artifact id; without it, resultToJsonObject adds no
        // downloadUrls.
        if (cacheForHttpDownload)
        {
            artifactIdOpt = FSharpOption<string>.Some(HostPlcReverse.storeArtifact(resultValue));
        }
        else
        {
            artifactIdOpt = null;
        }
        return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(HostPlcReverse.resultToJsonObject(artifactIdOpt, publicOriginOpt, resultValue, includeDetails, includeSvg, includeAasxBase64));
    }

    /// <summary>
    /// Runs a conversion request: it reads all options first, then takes the local-path route when
    /// a path is given, and otherwise the uploaded-files route. The op name is used for the
    /// includeAasxBase64 default and in the usage message.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<string, string>> RunConvertOperation(bool allowLocalPath, FSharpOption<string> publicOriginOpt, FSharpOption<JsonObject> payloadOpt, string op, Unit unitVar)
    {
        // op arrives lower-cased from executeMcpOperation, so this exact, case-sensitive match
        // makes "melronor.plc.convert" default includeAasxBase64 to true, while any other name
        // defaults it to false.
        bool flag = string.Equals(op, "melronor.plc.convert");
        string text = Operators.DefaultArg<string>(HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("vendorHint", FSharpList<string>.Cons("vendor", FSharpList<string>.Cons("format", FSharpList<string>.Empty)))), "auto");
        FSharpOption<string> fSharpOption = HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("projectName", FSharpList<string>.Cons("name", FSharpList<string>.Empty)));
        Melronor.PlcReverse.Graph.ExtractionMode extractionMode = HostPlcReverse.parseExtractionMode(HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("extractionMode", FSharpList<string>.Cons("mode", FSharpList<string>.Empty))));
        FSharpOption<string> fSharpOption2 = HostPlcReverse.parseMapperJsonOpt(payloadOpt);
        // Defaults: device splitting on, 16 SVG POUs (range 1–64), 25 rungs per POU (range 1–100),
        // details on, SVG off.
        bool flag2 = HostPlcReverse.tryGetBool(payloadOpt, FSharpList<string>.Cons("splitDevices", FSharpList<string>.Empty), true);
        int num = HostPlcReverse.tryGetInt(payloadOpt, FSharpList<string>.Cons("maxSvgPous", FSharpList<string>.Empty), 16, 1, 64);
        int num2 = HostPlcReverse.tryGetInt(payloadOpt, FSharpList<string>.Cons("maxSvgRungsPerPou", FSharpList<string>.Empty), 25, 1, 100);
        bool flag3 = HostPlcReverse.tryGetBool(payloadOpt, FSharpList<string>.Cons("includeDetails", FSharpList<string>.Empty), true);
        bool flag4 = HostPlcReverse.tryGetBool(payloadOpt, FSharpList<string>.Cons("includeSvg", FSharpList<string>.Empty), false);
        bool flag5 = HostPlcReverse.tryGetBool(payloadOpt, FSharpList<string>.Cons("includeAasxBase64", FSharpList<string>.Empty), flag);
        FSharpOption<string> fSharpOption3 = HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("inputPath", FSharpList<string>.Cons("localPath", FSharpList<string>.Cons("filePath", FSharpList<string>.Empty))));
        // Any of inputPath, localPath or filePath selects the local route, even when files are
        // also present in the payload.
        if (fSharpOption3 != null)
        {
            // Remote callers set allowLocalPath to false and get a 403-style error here, before
            // the path is used at all.
            if (!allowLocalPath)
            {
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E403_LOCAL_PATH_FORBIDDEN_REMOTE", "Local filesystem 'inputPath' is restricted on remote HTTP MCP calls. Upload file contents via 'files' ([{filename, contentText|contentBase64}]) or 'archiveBase64'."));
            }
            string inputPath = fSharpOption3.Value;
            // SVG POUs are zeroed when SVG output is off; num is already clamped by tryGetInt, so
            // no further clamp is applied here.
            Melronor.PlcReverse.PlcReversePipeline.PlcReverseOptions plcReverseOptions = new Melronor.PlcReverse.PlcReversePipeline.PlcReverseOptions(text, fSharpOption, extractionMode, fSharpOption2, flag2, flag4 ? num : 0, num2);
            FSharpResult<Melronor.PlcReverse.PlcReversePipeline.PlcReverseResult, string> fSharpResult = Melronor.PlcReverse.PlcReversePipeline.convertLocalPath(inputPath, plcReverseOptions);
            if (fSharpResult.Tag != 0)
            {
                string errorValue = fSharpResult.ErrorValue;
                if (errorValue.StartsWith("CAPABILITY_UNSUPPORTED:", StringComparison.Ordinal))
                {
                    return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E422_CAPABILITY_UNSUPPORTED", errorValue));
                }
                if (errorValue.Contains("is not open yet", StringComparison.OrdinalIgnoreCase))
                {
                    return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E422_VENDOR_NOT_OPENED", errorValue));
                }
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E422_INGEST_FAILED", errorValue));
            }
            Melronor.PlcReverse.PlcReversePipeline.PlcReverseResult resultValue = fSharpResult.ResultValue;
            FSharpOption<string> fSharpOption5;
            // Results converted from a local path are not cached, so their response carries no
            // downloadUrls.
            if (allowLocalPath)
            {
                fSharpOption5 = null;
            }
            else
            {
                fSharpOption5 = FSharpOption<string>.Some(HostPlcReverse.storeArtifact(resultValue));
            }
            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(HostPlcReverse.resultToJsonObject(fSharpOption5, publicOriginOpt, resultValue, flag3, flag4, flag5));
        }
        // Errors from parsing uploads are reported as PLC-E400_INVALID_FILES, wrapping the
        // parser's message.
        FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string> fSharpResult2 = HostPlcReverse.ParseUploadedFilesFromJson(payloadOpt, null);
        if (fSharpResult2.Tag != 0)
        {
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E400_INVALID_FILES", fSharpResult2.ErrorValue));
        }
        if (!fSharpResult2.ResultValue.Item1.IsEmpty)
        {
            // Uploaded conversions are cached only for remote callers (allowLocalPath false), who
            // need the download endpoints to fetch the artifacts.
            return HostPlcReverse.ConvertUploadedFilesToJson(fSharpResult2.ResultValue.Item1, text, fSharpOption, extractionMode, fSharpOption2, flag2, num, num2, flag3, flag4, flag5, publicOriginOpt, !allowLocalPath, null);
        }
        // No input of any kind: the formats document comes back marked as usage help, as a success
        // rather than an error.
        if (!fSharpResult2.ResultValue.Item2)
        {
            JsonObject jsonObject = HostPlcReverse.buildFormatsJson(null, null);
            jsonObject["mode"] = HostPlcReverse.jStr("usage_help");
            jsonObject["message"] = HostPlcReverse.jStr("Pass files=[{filename, contentText|contentBase64}] or archiveBase64 to run " + op + ". Over local stdio, inputPath is also accepted.");
            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(jsonObject);
        }
        // Reached when input was flagged as supplied but yielded no files, for example a 'files'
        // array that parsed to nothing.
        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E400_EMPTY_FILES", "The 'files' array was empty. Provide at least one PLC source/export file."));
    }

    /// <summary>
    /// Normalizes the op name by trimming and lower-casing it. Only "melronor.plc.formats" is
    /// handled separately; every other name, unknown or null ones included, runs a conversion.
    /// </summary>
    public static FSharpResult<JsonObject, Tuple<string, string>> executeMcpOperation(string opName, bool allowLocalPath, FSharpOption<string> publicOriginOpt, FSharpOption<JsonObject> payloadOpt)
    {
        string text;
        if (opName == null)
        {
            text = "";
        }
        else
        {
            text = opName.Trim().ToLowerInvariant();
        }
        string text2 = text;
        // The vendor filter is looked up under vendor, vendorHint, filter, query or q, and the
        // extension filter under extension or ext.
        if (string.Equals(text2, "melronor.plc.formats"))
        {
            FSharpOption<string> fSharpOption = HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("vendor", FSharpList<string>.Cons("vendorHint", FSharpList<string>.Cons("filter", FSharpList<string>.Cons("query", FSharpList<string>.Cons("q", FSharpList<string>.Empty))))));
            FSharpOption<string> fSharpOption2 = HostPlcReverse.tryGetString(payloadOpt, FSharpList<string>.Cons("extension", FSharpList<string>.Cons("ext", FSharpList<string>.Empty)));
            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(HostPlcReverse.buildFormatsJson(fSharpOption, fSharpOption2));
        }
        return HostPlcReverse.RunConvertOperation(allowLocalPath, publicOriginOpt, payloadOpt, text2, null);
    }

    /// <summary>
    /// HTTP-upload conversion: it reads options from pOpt, parses the files, clears payloadObj and
    /// then converts, always caching the result for download. The option defaults differ from
    /// RunConvertOperation: SVG is on and inline AASX is off.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<string, string>> ConvertUploadedPayload(FSharpOption<string> publicOriginOpt, JsonObject payloadObj, FSharpOption<JsonObject> pOpt, Unit unitVar)
    {
        string text = Operators.DefaultArg<string>(HostPlcReverse.tryGetString(pOpt, FSharpList<string>.Cons("vendorHint", FSharpList<string>.Cons("vendor", FSharpList<string>.Cons("format", FSharpList<string>.Empty)))), "auto");
        FSharpOption<string> fSharpOption = HostPlcReverse.tryGetString(pOpt, FSharpList<string>.Cons("projectName", FSharpList<string>.Cons("name", FSharpList<string>.Empty)));
        Melronor.PlcReverse.Graph.ExtractionMode extractionMode = HostPlcReverse.parseExtractionMode(HostPlcReverse.tryGetString(pOpt, FSharpList<string>.Cons("extractionMode", FSharpList<string>.Cons("mode", FSharpList<string>.Empty))));
        FSharpOption<string> fSharpOption2 = HostPlcReverse.parseMapperJsonOpt(pOpt);
        bool flag = HostPlcReverse.tryGetBool(pOpt, FSharpList<string>.Cons("splitDevices", FSharpList<string>.Empty), true);
        int num = HostPlcReverse.tryGetInt(pOpt, FSharpList<string>.Cons("maxSvgPous", FSharpList<string>.Empty), 16, 1, 64);
        int num2 = HostPlcReverse.tryGetInt(pOpt, FSharpList<string>.Cons("maxSvgRungsPerPou", FSharpList<string>.Empty), 25, 1, 100);
        bool flag2 = HostPlcReverse.tryGetBool(pOpt, FSharpList<string>.Cons("includeDetails", FSharpList<string>.Empty), true);
        bool flag3 = HostPlcReverse.tryGetBool(pOpt, FSharpList<string>.Cons("includeSvg", FSharpList<string>.Empty), true);
        bool flag4 = HostPlcReverse.tryGetBool(pOpt, FSharpList<string>.Cons("includeAasxBase64", FSharpList<string>.Empty), false);
        FSharpResult<Tuple<FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string> fSharpResult = HostPlcReverse.ParseUploadedFilesFromJson(pOpt, null);
        // Runs after every option and file has been read. If pOpt wraps this same object, any
        // later read would see an empty object. The decoded file bytes are already held separately
        // at this point.
        payloadObj.Clear();
        if (fSharpResult.Tag != 0)
        {
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E400_INVALID_FILES", fSharpResult.ErrorValue));
        }
        // Unlike RunConvertOperation, an empty result here is always an error, with no usage-help
        // fallback.
        if (fSharpResult.ResultValue.Item1.IsEmpty)
        {
            return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("PLC-E400_NO_FILES", "Provide at least one PLC file in 'files' ([{filename, contentText|contentBase64}]), 'archiveBase64', or 'contentText'."));
        }
        return HostPlcReverse.ConvertUploadedFilesToJson(fSharpResult.ResultValue.Item1, text, fSharpOption, extractionMode, fSharpOption2, flag, num, num2, flag2, flag3, flag4, publicOriginOpt, true, null);
    }

    /// <summary>
    /// Key-to-string reader that ListModule.TryPick uses. A missing key, JSON null, a non-scalar
    /// node, a non-string value such as a number, and a blank string all give None.
    /// </summary>
    internal sealed class StringValueReader : FSharpFunc<string, FSharpOption<string>>
    {
        public JsonObject Source;

        internal StringValueReader(JsonObject source)
        {
            this.Source = source;
        }

        public override FSharpOption<string> Invoke(string key)
        {
            // A key that is present with a JSON null value is indexed as a null node, so both
            // checks are needed for it to read as absent.
            if (!this.Source.ContainsKey(key) || this.Source[key] == null)
            {
                return null;
            }
            JsonValue jsonValue = this.Source[key] as JsonValue;
            if (jsonValue == null)
            {
                return null;
            }
            try
            {
                // GetValue<string> throws for numbers and booleans; the catch turns that into
                // None, so 42 is not read as "42".
                string text = jsonValue.GetValue<string>();
                if (string.IsNullOrWhiteSpace(text))
                {
                    return null;
                }
                // The value is trimmed before it is returned, so "  auto  " becomes "auto".
                return FSharpOption<string>.Some(text.Trim());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Reads a boolean from a JSON true/false, or from the strings true/1/yes and false/0/no in any
    /// case; a JSON number such as 1 fails both reads and gives None.
    /// </summary>
    internal sealed class BoolValueReader : FSharpFunc<string, FSharpOption<bool>>
    {
        public JsonObject Source;

        internal BoolValueReader(JsonObject source)
        {
            this.Source = source;
        }

        public override FSharpOption<bool> Invoke(string key)
        {
            if (!this.Source.ContainsKey(key) || this.Source[key] == null)
            {
                return null;
            }
            JsonValue jsonValue = this.Source[key] as JsonValue;
            if (jsonValue == null)
            {
                return null;
            }
            try
            {
                // The native boolean read is tried first; when it throws, the string form is
                // tried.
                return FSharpOption<bool>.Some(jsonValue.GetValue<bool>());
            }
            catch (Exception)
            {
                try
                {
                    string text = jsonValue.GetValue<string>().Trim().ToLowerInvariant();
                    if (string.Equals(text, "true") || string.Equals(text, "1") || string.Equals(text, "yes"))
                    {
                        return FSharpOption<bool>.Some(true);
                    }
                    if (string.Equals(text, "false") || string.Equals(text, "0") || string.Equals(text, "no"))
                    {
                        return FSharpOption<bool>.Some(false);
                    }
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Reads an int from a JSON number or from a numeric string. int.TryParse uses the current
    /// culture, and a value that fits neither form gives None, so the caller falls back to its
    /// default.
    /// </summary>
    internal sealed class IntValueReader : FSharpFunc<string, FSharpOption<int>>
    {
        public JsonObject Source;

        internal IntValueReader(JsonObject source)
        {
            this.Source = source;
        }

        public override FSharpOption<int> Invoke(string key)
        {
            if (!this.Source.ContainsKey(key) || this.Source[key] == null)
            {
                return null;
            }
            JsonValue jsonValue = this.Source[key] as JsonValue;
            if (jsonValue == null)
            {
                return null;
            }
            try
            {
                // A JSON number that does not fit in an int makes this throw, and the string
                // attempt that follows also fails, so such a value reads as None.
                return FSharpOption<int>.Some(jsonValue.GetValue<int>());
            }
            catch (Exception)
            {
                try
                {
                    string text = jsonValue.GetValue<string>().Trim();
                    int parsed;
                    if (int.TryParse(text, out parsed))
                    {
                        return FSharpOption<int>.Some(parsed);
                    }
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Mapper-config reader: a non-blank string is returned untrimmed, and a nested object is
    /// serialized to compact JSON; arrays and other node kinds give None.
    /// </summary>
    internal sealed class JsonValueTextReader : FSharpFunc<string, FSharpOption<string>>
    {
        public JsonObject Source;

        internal JsonValueTextReader(JsonObject source)
        {
            this.Source = source;
        }

        public override FSharpOption<string> Invoke(string key)
        {
            if (!this.Source.ContainsKey(key) || this.Source[key] == null)
            {
                return null;
            }
            JsonNode node = this.Source[key];
            // A non-string scalar such as a number makes GetValue<string> throw, and it reads as
            // None rather than as text.
            if (node is JsonValue jsonValue)
            {
                try
                {
                    string text = jsonValue.GetValue<string>();
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        return null;
                    }
                    return FSharpOption<string>.Some(text);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            // An object value lets callers send the mapper config as structured JSON; it is turned
            // back into text with compactJsonOpts.
            if (node is JsonObject jsonObject)
            {
                return FSharpOption<string>.Some(jsonObject.ToJsonString(HostPlcReverse.compactJsonOpts));
            }
            return null;
        }
    }

    /// <summary>
    /// Returns the raw node for a key of any JSON kind; ParseFilesArrayOrContent inspects its type
    /// afterwards. A JSON null reads as absent.
    /// </summary>
    internal sealed class JsonNodeLookup : FSharpFunc<string, FSharpOption<JsonNode>>
    {
        public JsonObject Source;

        internal JsonNodeLookup(JsonObject source)
        {
            this.Source = source;
        }

        public override FSharpOption<JsonNode> Invoke(string key)
        {
            if (this.Source.ContainsKey(key) && this.Source[key] != null)
            {
                return FSharpOption<JsonNode>.Some(this.Source[key]);
            }
            return null;
        }
    }

    /// <summary>
    /// Predicate for SeqModule.Exists over a spec's extensions. The needle is expected already
    /// lower-cased by buildFormatsJson, and only the extension is lower-cased here.
    /// </summary>
    internal sealed class ExtensionMatcher : FSharpFunc<string, bool>
    {
        public string Needle;

        internal ExtensionMatcher(string needle)
        {
            this.Needle = needle;
        }

        public override bool Invoke(string extension)
        {
            // Substring test, not equality: the needle "x" matches both ".xgwx" and ".xml".
            return extension.ToLowerInvariant().Contains(this.Needle);
        }
    }
}
