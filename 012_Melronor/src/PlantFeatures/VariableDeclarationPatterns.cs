/*
 * Holds regular expressions, built once in the static constructor, that parse variable declaration
 * lines and recognize Local slot I/O tag references.
 */
using System.Text.RegularExpressions;

namespace PlantFeatures {
  internal static class VariableDeclarationPatterns {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex IdentifierDeclarationPattern;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex LocalSlotDataPattern;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex LocalSlotArrayPattern;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex LocalSlotIndexPattern;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int MatchCount;
    static VariableDeclarationPatterns() {
      // Matches a whole line case-insensitively. Groups 1 or 2 hold a quoted or bare name, 3 an AT
      // address, 4 or 5 a quoted or plain type (STRING[20] is kept whole), and 6 the lazy initial
      // value. For example, "Valve AT %QX0.1 : BOOL := TRUE;" gives Valve, %QX0.1, BOOL and TRUE.
      IdentifierDeclarationPattern = new Regex("^\\s*(?:\"([^\"]+)\"|([A-Za-z_\\u0080-\\uFFFF][A-Za-z0-9_\\u0080-\\uFFFF]*))\\s*(?:AT\\s+(%[^\\s:]+))?\\s*:\\s*(?:\"([^\"]+)\"|((?:STRING|WSTRING)(?:\\s*(?:\\[\\s*\\d+\\s*\\]|\\(\\s*\\d+\\s*\\)))?|[A-Za-z_][A-Za-z0-9_]*))(?:\\s*:=\\s*(.+?))?\\s*;\\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
      LocalSlotDataPattern = new Regex("\\bLocal:\\d+:[IO]\\.(?:Data\\.\\d+|Ch\\d+Data)\\b", RegexOptions.Compiled);
      LocalSlotArrayPattern = new Regex("\\bLocal:\\d+:[IO]\\.Data\\[\\d+\\](?:\\.\\d+)?(?!\\w)", RegexOptions.Compiled);
      // Group 1 captures the element number, so "Local:2:I.Data.7" yields "7".
      LocalSlotIndexPattern = new Regex("\\bLocal:\\d+:[IO]\\.Data\\.(\\d+)\\b", RegexOptions.Compiled);
    }
  }
}
