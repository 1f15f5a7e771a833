using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using UploadedPlcFile = Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile;
using UploadedFiles = Microsoft.FSharp.Core.FSharpResult<System.Tuple<Microsoft.FSharp.Collections.FSharpList<Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor.UploadedPlcFile>, bool>, string>;

#nullable disable

namespace Melronor.Host;

public static partial class HostPlcReverse
{
    /// <summary>
    /// Parses each "files" entry {filename, contentText|contentBase64} into collected; the file
    /// name loses any directory part, and the decoded total may not exceed MaxHttpUploadBytes.
    /// </summary>
    internal static UploadedFiles ParseFilesArray(List<UploadedPlcFile> collected, JsonArray files, Unit unitVar)
    {
        long total = 0L;
        foreach (JsonNode node in files)
        {
            if (node is not JsonObject entry)
            {
                return UploadedFiles.NewError("Field 'files' must be a JSON array of {filename, contentText|contentBase64}.");
            }
            var entryOpt = FSharpOption<JsonObject>.Some(entry);
            FSharpOption<string> nameOpt = tryGetString(entryOpt, FSharpList<string>.Cons("filename", FSharpList<string>.Cons("fileName", FSharpList<string>.Cons("name", FSharpList<string>.Empty))));
            if (nameOpt == null)
            {
                return UploadedFiles.NewError("Every entry of 'files' needs a 'filename'.");
            }
            string name = Path.GetFileName(nameOpt.Value);
            byte[] bytes;
            FSharpOption<string> textOpt = tryGetString(entryOpt, FSharpList<string>.Cons("contentText", FSharpList<string>.Empty));
            FSharpOption<string> base64Opt = tryGetString(entryOpt, FSharpList<string>.Cons("contentBase64", FSharpList<string>.Empty));
            if (textOpt != null)
            {
                bytes = utf8NoBom.GetBytes(textOpt.Value);
            }
            else if (base64Opt != null)
            {
                try
                {
                    bytes = Convert.FromBase64String(base64Opt.Value);
                }
                catch (Exception ex)
                {
                    return UploadedFiles.NewError("Invalid base64 payload for '" + name + "': " + ex.Message);
                }
            }
            else
            {
                return UploadedFiles.NewError("File '" + name + "' needs 'contentText' or 'contentBase64'.");
            }
            total += bytes.Length;
            if (total > MaxHttpUploadBytes)
            {
                return UploadedFiles.NewError("Uploaded files exceed the maximum total of " + MaxHttpUploadBytes + " bytes.");
            }
            collected.Add(new UploadedPlcFile(name, bytes));
        }
        return UploadedFiles.NewOk(new Tuple<FSharpList<UploadedPlcFile>, bool>(ListModule.OfSeq(collected), true));
    }

    /// <summary>
    /// Caches the download payloads of a conversion under a fresh artifact id (evicting by TTL,
    /// count and size) and returns the id.
    /// </summary>
    internal static string storeArtifact(Melronor.PlcReverse.PlcReversePipeline.PlcReverseResult res)
    {
        string id = Guid.NewGuid().ToString("N");
        char[] chars = (res.ProjectName ?? "").Trim().ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            if (!char.IsLetterOrDigit(chars[i]) && chars[i] != '-' && chars[i] != '_')
            {
                chars[i] = '_';
            }
        }
        string safeName = chars.Length == 0 ? "plc_project" : new string(chars);
        byte[] aasx = res.Aasx.AasxBytes;
        FSharpOption<byte[]> devices = res.Aasx.DeviceBundleZipBytes;
        byte[] ds2 = utf8NoBom.GetBytes(res.Ds2V2.Ds2Text ?? "");
        byte[] csv = utf8NoBom.GetBytes(res.CsvText ?? "");
        byte[] ioTags = utf8NoBom.GetBytes(res.IoTagJson ?? "");
        byte[] errorTags = utf8NoBom.GetBytes(res.ErrorTagsJson ?? "");
        byte[] quality = utf8NoBom.GetBytes(res.QualityJson ?? "");
        byte[] gap = utf8NoBom.GetBytes(res.GapJson ?? "");
        byte[] mapper = utf8NoBom.GetBytes(res.SuggestedMapperJson ?? "");
        long total = (long)aasx.Length + (devices == null ? 0 : devices.Value.Length) + ds2.Length + csv.Length + ioTags.Length + errorTags.Length + quality.Length + gap.Length + mapper.Length;
        DateTimeOffset now = DateTimeOffset.UtcNow;
        var entry = new CachedDownloadPayloads(id, now, safeName, aasx, devices, ds2, csv, ioTags, errorTags, quality, gap, mapper, total);
        lock (cacheGate)
        {
            artifactCache[id] = entry;
            cacheOrder.Enqueue(id);
            cachedTotalBytes += total;
            pruneCacheLocked(now);
        }
        return id;
    }

    // The fields after AasxBytes, in declaration order; a positive AasxBytes result decides first.
    internal static int CompareRemainingFields(CachedDownloadPayloads @this, CachedDownloadPayloads obj, int aasxResult, Unit unitVar) =>
        CompareRemainingFieldsWithComparer(LanguagePrimitives.GenericComparer, @this, obj, aasxResult, unitVar);

    internal static int CompareRemainingFieldsWithComparer(System.Collections.IComparer comp, CachedDownloadPayloads @this, CachedDownloadPayloads obj, int aasxResult, Unit unitVar)
    {
        if (aasxResult != 0)
        {
            return aasxResult;
        }
        int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.DeviceBundleZipBytes, obj.DeviceBundleZipBytes);
        if (c != 0) return c;
        foreach (var pair in RemainingByteFields(@this, obj))
        {
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, pair.Item1, pair.Item2);
            if (c != 0) return c;
        }
        return @this.TotalBytes.CompareTo(obj.TotalBytes);
    }

    internal static bool EqualsRemainingFields(CachedDownloadPayloads @this, CachedDownloadPayloads obj, Unit unitVar) =>
        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.AasxBytes, obj.AasxBytes)
        && EqualsRemainingFieldsWithComparer(@this, obj, LanguagePrimitives.GenericEqualityERComparer, unitVar);

    internal static bool EqualsRemainingFieldsWithComparer(CachedDownloadPayloads @this, CachedDownloadPayloads obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.DeviceBundleZipBytes, obj.DeviceBundleZipBytes))
        {
            return false;
        }
        foreach (var pair in RemainingByteFields(@this, obj))
        {
            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, pair.Item1, pair.Item2)) return false;
        }
        return @this.TotalBytes == obj.TotalBytes;
    }

    private static Tuple<byte[], byte[]>[] RemainingByteFields(CachedDownloadPayloads a, CachedDownloadPayloads b) => new[]
    {
        Tuple.Create(a.Ds2Bytes, b.Ds2Bytes),
        Tuple.Create(a.CsvBytes, b.CsvBytes),
        Tuple.Create(a.IoTagBytes, b.IoTagBytes),
        Tuple.Create(a.ErrorTagsBytes, b.ErrorTagsBytes),
        Tuple.Create(a.QualityBytes, b.QualityBytes),
        Tuple.Create(a.GapBytes, b.GapBytes),
        Tuple.Create(a.MapperBytes, b.MapperBytes)
    };
}

public static partial class HostPlcReverse
{
    /// <summary>
    /// The download behind /api/plc/artifact/{id}/{kind}: expired entries are pruned first (the
    /// 30-minute TTL), then the cached conversion of that id, if any, gives the payload of the kind.
    /// </summary>
    internal static FSharpOption<Tuple<string, string, byte[]>> resolveArtifactDownload(string id, string kind)
    {
        FSharpOption<CachedDownloadPayloads> entry;
        lock (cacheGate)
        {
            pruneCacheLocked(DateTimeOffset.UtcNow);
            entry = id != null && artifactCache.TryGetValue(id, out CachedDownloadPayloads found) ? FSharpOption<CachedDownloadPayloads>.Some(found) : null;
        }
        return entry == null ? null : SelectDownloadArtifact(kind, entry, null);
    }
}
