using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Ingestion
{
    /// <summary>
    /// Siemens TIA Portal / STEP 7 전용 입력 판별 정보.
    /// </summary>
    public static partial class SiemensVendor
    {
        /// <summary>TIA Portal 벤더 식별자.</summary>
        [Literal]
        public const string VendorTia = "Siemens-TIA";

        /// <summary>STEP 7 V5 Classic 벤더 식별자.</summary>
        [Literal]
        public const string VendorStep7V5 = "Siemens-STEP7-V5";

        /// <summary>
        /// .zap 입력 시 직접 파싱 대신 반환하는 안내 메시지.
        /// Siemens .zap 은 PLC 블록 코드가 독점 바이너리 (.pbb / .rdf / .cfs) 로
        /// 저장되어 있어 TIA Portal 없이 해석 불가능함을 명시하고 두 가지 실행 가능한 우회
        /// 옵션 (TIA Portal V16+ Openness XML / STEP 7 V5 텍스트 source) 을 제시한다.
        /// </summary>
        [Literal]
        public const string ZapRejectionMessage =
            "✗ Siemens .zap 프로젝트는 직접 파싱할 수 없습니다.\n\n" +
            ".zap 은 TIA Portal 압축 프로젝트로 PLC 블록 코드가 독점 바이너리 " +
            "(.pbb / .rdf / .cfs) 로 저장되어 있어 TIA Portal 없이 해석 불가능합니다.\n\n" +
            "**두 가지 변환 옵션:**\n\n" +
            "[A] TIA Portal V16+ 사용 (Openness XML — 완전):\n" +
            "\u00A0\u00A01. TIA Portal V18 에서 .zap 열기 (Project > Retrieve)\n" +
            "\u00A0\u00A02. PLC 디바이스 우클릭 → Export sources (Openness)\n" +
            "\u00A0\u00A03. 'PLC tags' + 'Program blocks' 폴더 포함된 export 결과를 zip 으로 압축 → 첨부\n\n" +
            "[B] STEP 7 V5 Classic 사용 (텍스트 source — 완전):\n" +
            "\u00A0\u00A01. STEP 7 Manager 에서 프로젝트 열기\n" +
            "\u00A0\u00A02. 블록 폴더 우클릭 → Generate Source → .awl 또는 .scl 생성\n" +
            "\u00A0\u00A03. 그 .awl/.scl 파일 (또는 폴더) 을 첨부";

        /// <summary>.zapN 확장자 정규식.</summary>
        internal static Regex rxZapExt => ZipPatterns.ZapExtensionRegex;

        /// <summary>TIA .apNN 확장자 정규식.</summary>
        internal static Regex rxApExt => ZipPatterns.ApExtensionRegex;

        /// <summary>.zap 압축 프로젝트 여부 판정.</summary>
        public static bool isZapArchive(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            // A plain ".zap" ending is checked first. The regex below only covers ".zap" followed
            // by digits.
            if (path.EndsWith(".zap", StringComparison.OrdinalIgnoreCase)) return true;
            return rxZapExt.IsMatch(path);
        }

        /// <summary>TIA .apNN 단일 프로젝트 파일 여부 판정.</summary>
        public static bool isTiaApFile(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            // Exactly two digits are required after ".ap", so ".ap1" and ".ap123" are not treated
            // as TIA project files.
            return rxApExt.IsMatch(path);
        }

        /// <summary>폴더에서 TIA Openness export 형식을 감지 (PLC tags + Program blocks).</summary>
        public static bool isTiaExportFolder(string folder)
        {
            // A null folder or an invalid path makes Path.Combine or Directory.Exists throw; the
            // catch turns that into a plain "no".
            try
            {
                return Directory.Exists(Path.Combine(folder, "PLC tags"))
                    && Directory.Exists(Path.Combine(folder, "Program blocks"));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>파일이 STEP 7 V5 Classic 소스 확장자(.awl/.scl/.src) 인지 판정.</summary>
        public static bool isStep7SourceFile(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            string ext = Path.GetExtension(path);
            return ext.Equals(".awl", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".scl", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".src", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>폴더 내 .awl/.scl/.src 파일 중 하나라도 있으면 STEP 7 source 폴더로 판정.</summary>
        public static bool folderHasStep7Source(string folder)
        {
            // A missing folder returns false before any enumeration, which would otherwise throw.
            if (!Directory.Exists(folder)) return false;
            bool found = false;
            foreach (string pat in new[] { "*.awl", "*.scl", "*.src" })
            {
                if (found) break;
                // This is true as soon as one file matches; MoveNext stops the whole-tree search
                // at the first hit. Later patterns are skipped once found is set.
                found = !Directory.EnumerateFiles(
                    folder, pat, SearchOption.AllDirectories).GetEnumerator().MoveNext() == false;
            }
            return found;
        }

        /// <summary>
        /// .zip 엔트리 이름 디코딩에 쓸 인코딩을 고른다.
        /// cp949, cp932, cp437, UTF-8 순으로 시도하고, 맞는 것이 없으면 UTF-8 을 반환한다.
        /// </summary>
        public static Encoding pickZipEntryEncoding(string zipPath)
        {
            // Code pages 949, 932 and 437 are not available in .NET without a registered encoding
            // provider, so this call must come before the probe.
            AdapterCommon.ensureProvider();
            // The order sets priority: Korean 949, then Japanese 932, then OEM 437, then UTF-8
            // 65001. TryPick keeps the first code page the probe returns Some for.
            FSharpOption<Encoding> picked = ListModule.TryPick(
                new EncodingProbe(zipPath),
                ListModule.OfArray(new[] { 949, 932, 437, 65001 }));
            // If no candidate is accepted, the result falls back to UTF-8.
            return picked != null ? picked.Value : Encoding.UTF8;
        }

        internal sealed partial class EncodingProbe : FSharpFunc<int, FSharpOption<Encoding>>
        {
            public string zipPath;

            internal EncodingProbe(string zipPath)
            {
                this.zipPath = zipPath;
            }

            /// <summary>Some(encoding) when every entry name of the zip decodes without a replacement character.</summary>
            public override FSharpOption<Encoding> Invoke(int codePage)
            {
                try
                {
                    Encoding enc = Encoding.GetEncoding(codePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
                    using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Read, enc))
                    {
                        foreach (ZipArchiveEntry e in zip.Entries)
                            if (e.FullName.IndexOf('\uFFFD') >= 0)
                                return null;
                    }
                    return FSharpOption<Encoding>.Some(Encoding.GetEncoding(codePage));
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        internal sealed class TiaExportFolderPredicate : FSharpFunc<string, bool>
        {
            internal TiaExportFolderPredicate()
            {
            }

            public override bool Invoke(string folder)
            {
                return SiemensVendor.isTiaExportFolder(folder);
            }

            /// <summary>
            /// This is a single shared instance. It holds no state, so it can be reused across
            /// calls.
            /// </summary>
            internal static readonly TiaExportFolderPredicate Instance = new();
        }
    }
}

namespace Patterns
{
    internal static class ZipPatterns
    {
        internal static readonly Regex ZapExtensionRegex;

        internal static readonly Regex ApExtensionRegex;

        static ZipPatterns()
        {
            ZipPatterns.ZapExtensionRegex = new Regex("\\.zap\\d+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            ZipPatterns.ApExtensionRegex = new Regex("\\.ap\\d{2}$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }
    }
}
