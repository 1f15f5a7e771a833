using System;
using System.IO;
using System.Text;

namespace Melronor.PlcReverse.Ingestion;

public static partial class UnifiedPlcIngestor
{
  /// <summary>
  /// The first maxChars characters of a text file (encoding from its byte-order mark, else
  /// UTF-8); "" when the file cannot be read.
  /// </summary>
  internal static string readHeadText(string path, int maxChars)
  {
    try
    {
      using StreamReader reader = new StreamReader(path, Encoding.UTF8, true);
      char[] buffer = new char[maxChars];
      int read = reader.ReadBlock(buffer, 0, maxChars);
      return new string(buffer, 0, read);
    }
    catch (IOException)
    {
      return "";
    }
    catch (UnauthorizedAccessException)
    {
      return "";
    }
  }

  /// <summary>An LS XG5000 IL export: the ".lsplc" extension, in any case.</summary>
  internal static bool isLsLsplcFile(string f)
  {
    return string.Equals(Path.GetExtension(f), ".lsplc", StringComparison.OrdinalIgnoreCase);
  }
}
