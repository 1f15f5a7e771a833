using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Fixed entry timestamp, so equal entry lists always give equal zip bytes. Zip cannot hold
        /// times before 1980.
        /// </summary>
        internal static readonly DateTimeOffset zipEntryTimestamp = new DateTimeOffset(1980, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>Upper bounds for reading a package: entry count and total uncompressed size.</summary>
        internal const int maxZipEntries = 10000;

        internal const long maxZipUncompressedBytes = 512L * 1024L * 1024L;

        /// <summary>
        /// Writes the entries in the given order with the fixed timestamp. The caller fixes the
        /// order, so the same list always gives the same bytes.
        /// </summary>
        internal static byte[] createDeterministicZip(FSharpList<Tuple<string, byte[]>> entries)
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (var entry in entries)
                    {
                        var zipEntry = zip.CreateEntry(entry.Item1, CompressionLevel.Optimal);
                        zipEntry.LastWriteTime = zipEntryTimestamp;
                        using (var s = zipEntry.Open())
                        {
                            var data = entry.Item2 ?? Array.Empty<byte>();
                            s.Write(data, 0, data.Length);
                        }
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads every file entry of a package into a map keyed by its path. Directory entries are
        /// skipped. A package that is not a zip, holds an unsafe or repeated path, or goes past the
        /// entry or size bounds is refused.
        /// </summary>
        internal static FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>> readBoundedZipEntries(byte[] aasxBytes)
        {
            if (aasxBytes == null || aasxBytes.Length == 0)
            {
                return FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_AASX_PACKAGE", "AASX package is empty."));
            }
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(aasxBytes, false), ZipArchiveMode.Read))
                {
                    if (zip.Entries.Count > maxZipEntries)
                    {
                        return FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E413_AASX_TOO_LARGE", $"AASX package has more than {maxZipEntries} entries."));
                    }
                    var files = new Dictionary<string, byte[]>(StringComparer.Ordinal);
                    long total = 0L;
                    foreach (var entry in zip.Entries)
                    {
                        string name = entry.FullName;
                        if (name.EndsWith("/", StringComparison.Ordinal))
                        {
                            continue;
                        }
                        if (name.StartsWith("/", StringComparison.Ordinal) || name.Contains('\\') || Array.IndexOf(name.Split('/'), "..") >= 0)
                        {
                            return FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_AASX_PACKAGE", $"AASX entry path is not allowed: {name}"));
                        }
                        if (files.ContainsKey(name))
                        {
                            return FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_AASX_PACKAGE", $"AASX entry repeats: {name}"));
                        }
                        total += entry.Length;
                        if (total > maxZipUncompressedBytes)
                        {
                            return FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E413_AASX_TOO_LARGE", "AASX package is too large when uncompressed."));
                        }
                        using (var s = entry.Open())
                        using (var ms = new MemoryStream())
                        {
                            s.CopyTo(ms);
                            files[name] = ms.ToArray();
                        }
                    }
                    return FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>>.NewOk(MapModule.OfSeq(SeqModule.Map(FSharpFunc<KeyValuePair<string, byte[]>, Tuple<string, byte[]>>.FromConverter(kv => new Tuple<string, byte[]>(kv.Key, kv.Value)), files)));
                }
            }
            catch (InvalidDataException ex)
            {
                return FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_AASX_PACKAGE", "AASX package is not a readable zip archive: " + ex.Message));
            }
        }
    }
}
