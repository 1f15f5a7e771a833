/*
 * Holds process-wide static text helpers: line separators, a whitespace-run pattern, abbreviation
 * codes and a mutable counter, all hidden from debugger views.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Patterns;

internal static class TextTokens
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly string[] LineBreaks = new string[2] { "\r\n", "\n" };
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly Regex WhitespacePattern = new Regex("\\s+", RegexOptions.Compiled);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly string[] AbbreviationCodes = new string[39]
  {
      "STS",
      "STC",
      "STN",
      "LTS",
      "LTC",
      "LTN",
      "ZR",
      "SB",
      "SD",
      "SM",
      "SW",
      "LB",
      "LW",
      "LT",
      "ST",
      "DX",
      "DY",
      "TS",
      "TC",
      "TN",
      "CS",
      "CC",
      "CN",
      "SN",
      "X",
      "Y",
      "M",
      "L",
      "B",
      "D",
      "R",
      "W",
      "T",
      "C",
      "S",
      "F",
      "V",
      "Z",
      "N"
  };
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static int Counter;
}
