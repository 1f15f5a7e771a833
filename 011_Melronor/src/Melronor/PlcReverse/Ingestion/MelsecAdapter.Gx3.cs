using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class MelsecAdapter
    {
        private static FSharpList<IlInstruction> UnsupportedBlock(int rungIdx, List<string> warnings, string what)
        {
            string w = $"CAPABILITY_UNSUPPORTED: MELSEC {what} 은(는) 해석되지 않았습니다 (렁 {rungIdx}).";
            if (!warnings.Contains(w))
                warnings.Add(w);
            return FSharpList<IlInstruction>.Cons(new IlInstruction(rungIdx, "SKIP_UNSUPPORTED", FSharpList<string>.Empty), FSharpList<IlInstruction>.Empty);
        }

        /// <summary>A comment cell as text: strings as they are, byte values as UTF-16LE (AdapterCommon.tryDecodeUtf16LE).</summary>
        internal static string DecodeCommentBody(object raw, List<string> warnings)
        {
            if (raw is string s)
                return s;
            if (raw is byte[] bytes)
                return AdapterCommon.tryDecodeUtf16LE(bytes) ?? "";
            return Convert.ToString(raw, System.Globalization.CultureInfo.InvariantCulture) ?? "";
        }

        /// <summary>
        /// The ladder text of a program block. Its grammar is not known here beyond the EMPTY and
        /// END cases decodeLadderBlock handles, so the block is reported as unsupported.
        /// </summary>
        internal static FSharpList<IlInstruction> DecodeLadderBlockText(int rungIdx, List<string> warnings, string data)
        {
            return UnsupportedBlock(rungIdx, warnings, "ladder block text");
        }

        /// <summary>The cell form of a ladder block; reported as unsupported like DecodeLadderBlockText.</summary>
        internal static FSharpList<IlInstruction> DecodeLadderCells(int rungIdx, string data, List<string> warnings, Dictionary<string, string> labelMap, Dictionary<(string, int), string> labelIdMap, MatchCollection cells)
        {
            return UnsupportedBlock(rungIdx, warnings, "ladder cells");
        }

        /// <summary>
        /// The rows of one query on a SQLite file opened read-only, each row as its column values
        /// (DBNull for NULL). A failure is recorded in warnings and gives no rows.
        /// </summary>
        internal static object[][] querySqlite(string dbPath, string sql, List<string> warnings, CancellationToken ct)
        {
            var rows = new List<object[]>();
            try
            {
                var cs = new SqliteConnectionStringBuilder { DataSource = dbPath, Mode = SqliteOpenMode.ReadOnly }.ToString();
                using var conn = new SqliteConnection(cs);
                conn.Open();
                using SqliteCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                using SqliteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    ct.ThrowIfCancellationRequested();
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                warnings.Add("[MelsecAdapter] SQLite 조회 실패 (" + Path.GetFileName(dbPath) + "): " + ex.Message);
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Label id assignments of DeviceAssignTbl. Its column meaning is not known here, so the
        /// map stays empty and the table is reported as unsupported.
        /// </summary>
        internal static void FillLabelIdMap(string dbPath, List<string> warnings, CancellationToken ct, Dictionary<(string, int), string> result, object[][] tableInfo)
        {
            warnings.Add("CAPABILITY_UNSUPPORTED: DeviceAssignTbl 라벨 할당은 해석되지 않았습니다 (" + Path.GetFileName(dbPath) + ").");
        }

        /// <summary>The CPU model of a Config.xml: the first element whose name mentions the CPU and holds text; "Melsec" otherwise.</summary>
        internal static string ReadCpuName(List<string> warnings, string configPath)
        {
            try
            {
                XElement cpu = XDocument.Load(configPath).Descendants()
                    .FirstOrDefault(e => e.Name.LocalName.IndexOf("cpu", StringComparison.OrdinalIgnoreCase) >= 0 && !e.HasElements && !string.IsNullOrWhiteSpace(e.Value));
                return cpu == null ? "Melsec" : cpu.Value.Trim();
            }
            catch (Exception ex)
            {
                warnings.Add("[MelsecAdapter] Config.xml 읽기 실패 (" + Path.GetFileName(configPath) + "): " + ex.Message);
                return "Melsec";
            }
        }

        /// <summary>
        /// The label databases of an extracted project. Their table layout is not known here, so
        /// the result is empty with a CAPABILITY_UNSUPPORTED warning, like the folder without a
        /// LabelData.db.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> ParseLabelDataFolder(string folder, string projectName, string[] dbPaths)
        {
            var warnings = new List<string>();
            string cpu = extractCpuName(folder, warnings);
            warnings.Add($"CAPABILITY_UNSUPPORTED: {projectName}: LabelData.db {dbPaths.Length}개의 태그·프로그램 표는 해석되지 않았습니다.");
            return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult("Mitsubishi-Melsec", projectName, FSharpList<ProgramUnitDef>.Empty, FSharpList<NormalizedTag>.Empty, FSharpList<FujiRung>.Empty, new Dictionary<string, string>(4), ListModule.OfSeq(warnings.Prepend("CPU: " + cpu)), 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>(0)));
        }

        private static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "melronor-plcrev-gx3-" + Guid.NewGuid().ToString("N").Substring(0, 12));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The .db files and Config.xml of a 7z archive (shouldExtractEntry) extracted into a new
        /// temp folder; entries that would land outside it are skipped with a warning.
        /// </summary>
        internal static FSharpResult<string, string> extract7zToTemp(string path, List<string> warnings)
        {
            string dir = NewTempDir();
            try
            {
                using var archive = SevenZipArchive.OpenArchive(path);
                foreach (var entry in archive.Entries.Where(e => !e.IsDirectory && shouldExtractEntry(e.Key)))
                {
                    string outPath = Path.Combine(dir, entry.Key.Replace('\\', '/'));
                    if (!isPathWithinBase(dir, outPath))
                    {
                        warnings.Add("[MelsecAdapter] 경로 이탈 엔트리 건너뜀: " + entry.Key);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(outPath));
                    using Stream src = entry.OpenEntryStream();
                    using FileStream dst = File.Create(outPath);
                    src.CopyTo(dst);
                }
                return FSharpResult<string, string>.NewOk(dir);
            }
            catch (Exception ex)
            {
                deleteTempDirSilent(dir);
                return FSharpResult<string, string>.NewError("7z 압축 해제 실패 (" + Path.GetFileName(path) + "): " + ex.Message);
            }
        }

        /// <summary>A GX Works3 zip archive: its .db files and Config.xml extracted to a temp folder and parsed there; the folder is removed afterwards.</summary>
        internal static FSharpResult<LsplcParseResult, string> parseGx3Zip(string path)
        {
            string dir = NewTempDir();
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(path))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.Length > 0 && shouldExtractEntry(e.FullName)))
                    {
                        string outPath = Path.Combine(dir, entry.FullName.Replace('\\', '/'));
                        if (!isPathWithinBase(dir, outPath))
                            continue;
                        Directory.CreateDirectory(Path.GetDirectoryName(outPath));
                        entry.ExtractToFile(outPath, true);
                    }
                }
                return parseExtractedFolder(dir, Path.GetFileNameWithoutExtension(path));
            }
            catch (InvalidDataException ex)
            {
                return FSharpResult<LsplcParseResult, string>.NewError("GX Works3 zip 읽기 실패 (" + Path.GetFileName(path) + "): " + ex.Message);
            }
            finally
            {
                deleteTempDirSilent(dir);
            }
        }

        private static readonly Regex s_devicePrefix = new Regex("(?<![A-Za-z0-9])([A-Z]{1,2})(?=[0-9A-F]*[0-9][0-9A-F]*(?![A-Za-z0-9]))", RegexOptions.Compiled);

        /// <summary>The distinct device prefixes (one or two capitals before an address) in a text, in order of appearance.</summary>
        internal static string[] extractDevicePrefixes(string data)
        {
            return s_devicePrefix.Matches(data ?? "").Select(m => m.Groups[1].Value).Distinct().ToArray();
        }
    }

    /// <summary>
    /// MELSEC program CSV files. Their column layout is not known here, so every call is refused
    /// with a CAPABILITY_UNSUPPORTED reason.
    /// </summary>
    public static class MelsecCsvAdapter
    {
        public static FSharpResult<LsplcParseResult, string> parseFiles(string[] files)
        {
            return FSharpResult<LsplcParseResult, string>.NewError($"CAPABILITY_UNSUPPORTED: MELSEC CSV 프로그램 목록 {files.Length}개는 해석되지 않았습니다.");
        }
    }
}
