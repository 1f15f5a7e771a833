using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class ZwtExtractor
    {
        /// <summary>
        /// Extracts a zip whose entry names are CP949 into destDir. Entries that would land
        /// outside destDir (validateEntryPath) or that exceed MaxZipEntryBytes are skipped with a
        /// message to warn.
        /// </summary>
        internal static void extractZipCp949(string zipPath, string destDir, FSharpFunc<string, Unit> warn)
        {
            Directory.CreateDirectory(destDir);
            using ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Read, Encoding.GetEncoding(949));
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                string dst = Path.Combine(destDir, entry.FullName.Replace('\\', '/'));
                if (!validateEntryPath(destDir, dst))
                {
                    warn.Invoke("[ZwtExtractor] 경로 이탈 엔트리 건너뜀: " + entry.FullName);
                    continue;
                }
                if (entry.Length > MaxZipEntryBytes)
                {
                    warn.Invoke("[ZwtExtractor] 크기 상한 초과 엔트리 건너뜀: " + entry.FullName);
                    continue;
                }
                if (entry.FullName.EndsWith("/", StringComparison.Ordinal) || entry.FullName.EndsWith("\\", StringComparison.Ordinal))
                {
                    Directory.CreateDirectory(dst);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(dst));
                entry.ExtractToFile(dst, true);
            }
        }
    }
}
