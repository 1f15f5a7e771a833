using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Patterns;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class AdapterCommon
    {
        /// <summary>Registers the code-page encodings (949, 932, 437) once per process.</summary>
        internal static void ensureProvider()
        {
            _ = _providerInit.Value;
        }

        /// <summary>
        /// The first count bytes of a file (fewer when it is shorter); a read failure is recorded
        /// in warnings and gives an empty array.
        /// </summary>
        internal static byte[] readFileMagicW(string path, int count, List<string> warnings)
        {
            try
            {
                using FileStream fs = File.OpenRead(path);
                byte[] buf = new byte[count];
                int read = 0;
                while (read < count)
                {
                    int n = fs.Read(buf, read, count - read);
                    if (n <= 0) break;
                    read += n;
                }
                if (read < count) Array.Resize(ref buf, read);
                return buf;
            }
            catch (Exception ex)
            {
                warnings.Add("[AdapterCommon] 파일 헤더 읽기 실패 (" + Path.GetFileName(path) + "): " + ex.Message);
                return Array.Empty<byte>();
            }
        }

        /// <summary>
        /// A device comment as a symbol: the text is cut where the script changes (Korean, Latin,
        /// Kana, Han, other), Korean runs are split on the Korean keyword list and Han/Kana runs
        /// on the Japanese one (dictSplit), other characters become separators; the pieces are
        /// joined with '_', a number stays joined to its counter word (numUnitRx) and runs of
        /// '_' collapse.
        /// </summary>
        internal static string segmentMelsecComment(string cmt)
        {
            if (string.IsNullOrWhiteSpace(cmt))
                return "";
            var parts = new List<string>();
            var seg = new StringBuilder();
            MelsecScript cur = MelsecScript.SOther;
            void Flush()
            {
                if (seg.Length == 0) return;
                string s = seg.ToString();
                if (cur.IsKorean) s = dictSplit(hangulWordList, s);
                else if (cur.IsCjkHan || cur.IsKana) s = dictSplit(hanWordList, s);
                parts.Add(s);
                seg.Clear();
            }
            foreach (char c in cmt.Trim())
            {
                MelsecScript sc = charMelsecScript(c);
                if (sc.IsSOther)
                {
                    Flush();
                    cur = sc;
                    continue;
                }
                // Kana and Han belong to one Japanese run, so the keyword split sees them together.
                bool sameRun = sc.Tag == cur.Tag || ((sc.IsKana || sc.IsCjkHan) && (cur.IsKana || cur.IsCjkHan));
                if (!sameRun)
                    Flush();
                cur = sc;
                seg.Append(c);
            }
            Flush();
            string joined = string.Join("_", parts);
            joined = numUnitRx.Replace(joined, m => GroupJoinEvaluator.Invoke(m));
            joined = multiUsRx.Replace(joined, "_");
            return joined.Trim('_');
        }
    }
}
