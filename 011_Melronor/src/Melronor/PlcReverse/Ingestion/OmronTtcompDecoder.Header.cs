namespace Melronor.PlcReverse.Ingestion;

using System;
using System.Collections.Generic;
using System.IO;

public static partial class OmronTtcompDecoder {
    /// <summary>
    /// True when the file starts with a TTComp header (isTtcompHeaderTest over its first four
    /// bytes); a file shorter than that is not one, and a read failure is recorded in warnings.
    /// </summary>
    internal static bool isTtcompCxpW(string path, List<string> warnings) {
        try {
            using FileStream fs = File.OpenRead(path);
            var head = new byte[4];
            int read = 0;
            while (read < 4) {
                int n = fs.Read(head, read, 4 - read);
                if (n <= 0) break;
                read += n;
            }
            return read == 4 && isTtcompHeaderTest(head[0], head[1], head[2], head[3]);
        } catch (Exception ex) {
            warnings.Add("[OmronTtcompDecoder] 헤더 읽기 실패 (" + Path.GetFileName(path) + "): " + ex.Message);
            return false;
        }
    }
}
