namespace Melronor.PlcReverse.Exporters
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.IO.Compression;
  using System.Linq;
  using System.Xml.Linq;
  using Microsoft.FSharp.Collections;

  public static partial class PlcToAasxEngine {

    /// Writes a text entry (UTF-8 without BOM) stamped with the DOS epoch, so equal input gives
    /// equal bytes.
    internal static void createEntry(ZipArchive zip, string path, string text) {
      ZipArchiveEntry entry = zip.CreateEntry(path, CompressionLevel.Optimal);
      entry.LastWriteTime = Patterns.ZipDefaults.DosEpoch;
      using Stream s = entry.Open();
      byte[] bytes = Patterns.ZipDefaults.Utf8NoBom.GetBytes(text);
      s.Write(bytes, 0, bytes.Length);
    }

    /// Adds the evidence files to a built AASX package: an entry already under the same path is
    /// replaced, each new extension is declared in [Content_Types].xml. Returns the package and
    /// the number of evidence entries written.
    internal static Tuple<byte[], int> appendEvidenceToAasx(byte[] aasxBytes, FSharpList<Tuple<string, byte[]>> extraEntries) {
      if (extraEntries.IsEmpty) {
        return new Tuple<byte[], int>(aasxBytes, 0);
      }
      using MemoryStream ms = new MemoryStream();
      ms.Write(aasxBytes, 0, aasxBytes.Length);
      int written = 0;
      using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Update, true)) {
        foreach (Tuple<string, byte[]> e in extraEntries) {
          zip.GetEntry(e.Item1)?.Delete();
          ZipArchiveEntry entry = zip.CreateEntry(e.Item1, CompressionLevel.Optimal);
          entry.LastWriteTime = Patterns.ZipDefaults.DosEpoch;
          using (Stream s = entry.Open()) {
            s.Write(e.Item2, 0, e.Item2.Length);
          }
          written++;
        }
        ZipArchiveEntry ctEntry = zip.GetEntry("[Content_Types].xml");
        if (ctEntry != null) {
          XDocument xdoc;
          using (Stream s = ctEntry.Open()) {
            xdoc = XDocument.Load(s);
          }
          AddMissingContentTypeDefaults(zip, ListModule.Map<Tuple<string, byte[]>, string>(Microsoft.FSharp.Core.FSharpFunc<Tuple<string, byte[]>, string>.FromConverter(t => t.Item1), extraEntries), xdoc, xdoc.Root, ctEntry);
        }
      }
      return new Tuple<byte[], int>(ms.ToArray(), written);
    }
  }
}
