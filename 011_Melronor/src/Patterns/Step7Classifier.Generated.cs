/*
 * Builds every regex and the default Options for the Step7 classifier once, in a static
 * constructor, and keeps them in readonly static fields. All patterns use ECMAScript mode, so \d
 * matches only the ASCII digits 0-9, and all are compiled.
 */
using System.Text.RegularExpressions;

namespace Patterns;

internal static class ClassifierPatterns2 {
  internal static readonly global::System.Text.RegularExpressions.Regex Step7OutRegex;
  internal static readonly global::System.Text.RegularExpressions.Regex Step7InRegex;
  internal static readonly global::System.Text.RegularExpressions.Regex IecOutRegex;
  internal static readonly global::System.Text.RegularExpressions.Regex IecInRegex;
  internal static readonly global::System.Text.RegularExpressions.Regex DbOutRegex;
  internal static readonly global::System.Text.RegularExpressions.Regex DbInRegex;
  internal static readonly global::System.Text.RegularExpressions.Regex MemoryRegex;
  internal static readonly global::System.Text.RegularExpressions.Regex SfcStepRegex;
  internal static readonly global::System.Text.RegularExpressions.Regex SfcTransitionRegex;
  internal static readonly global::Melronor.PlcReverse.Classifier.Step7Classifier.Options DefaultOptions;
  static ClassifierPatterns2() {
    Step7OutRegex = new global::System.Text.RegularExpressions.Regex(@"^Q\d", RegexOptions.ECMAScript | RegexOptions.Compiled);
    Step7InRegex = new global::System.Text.RegularExpressions.Regex(@"^I\d", RegexOptions.ECMAScript | RegexOptions.Compiled);
    // Allows one optional size letter after %Q, so "%Q0.1", "%QX0.1" and "%QW4" match but "%QZ1"
    // does not.
    IecOutRegex = new global::System.Text.RegularExpressions.Regex(@"^%Q[XBWDL]?\d", RegexOptions.ECMAScript | RegexOptions.Compiled);
    IecInRegex = new global::System.Text.RegularExpressions.Regex(@"^%I[XBWDL]?\d", RegexOptions.ECMAScript | RegexOptions.Compiled);
    // This pattern has no anchor, so it matches .DQ. or .AQ. anywhere in the name.
    DbOutRegex = new global::System.Text.RegularExpressions.Regex(@"\.[DA]Q\.", RegexOptions.ECMAScript | RegexOptions.Compiled);
    DbInRegex = new global::System.Text.RegularExpressions.Regex(@"\.[DA]I\.", RegexOptions.ECMAScript | RegexOptions.Compiled);
    // Four alternatives: a whole name of M or L followed by digits ("M10" matches, "M10.1" does
    // not), %M with an optional size letter, or the word DB followed later by .MD., .MW. or .MX.
    MemoryRegex = new global::System.Text.RegularExpressions.Regex(@"^M\d+$|^L\d+$|^%M[BWDLX]?\d|\bDB\b.*\.(MD|MW|MX)\.", RegexOptions.ECMAScript | RegexOptions.Compiled);
    // The match ignores case, so "S3" and "graph_s12" match, while "S3a" fails at the end anchor.
    SfcStepRegex = new global::System.Text.RegularExpressions.Regex(@"^(GRAPH_)?S\d+$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase | RegexOptions.Compiled);
    SfcTransitionRegex = new global::System.Text.RegularExpressions.Regex(@"^(GRAPH_)?T\d+$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase | RegexOptions.Compiled);
    DefaultOptions = new global::Melronor.PlcReverse.Classifier.Step7Classifier.Options(0, global::System.Array.Empty<string>());
  }
}
