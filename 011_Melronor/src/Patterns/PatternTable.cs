/*
 * Holds the compiled regexes, separator arrays and regex cache that the ingestion parser reads
 * through its properties. Apart from SharedCounter, every field is static readonly, built once at
 * type initialisation and shared by all callers. Line-shaped patterns use Multiline so ^ and $
 * mark each line, and the block patterns use Singleline so . crosses lines.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Patterns
{
  internal static class PatternTable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex BeginLineRx = new Regex("^[ \\t]*BEGIN[ \\t]*$", RegexOptions.Multiline | RegexOptions.Compiled);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex ProjectNameRx = new Regex("^[ \\t]*Name:=\"((?:[^\"]|\"\")*)\";", RegexOptions.Multiline | RegexOptions.Compiled);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly char[] IlLineSeparators = new char[2] { ' ', '\t' };

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly char[] NewlineChars = new char[1] { '\n' };

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly char[] CrLfChars = new char[3] { '\r', ' ', '\t' };

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ConcurrentDictionary<string, Regex> StringValueRxCache = new ConcurrentDictionary<string, Regex>(1, 32);

    /// <summary>
    /// The list ends only at an END_LIST marker with the same number as its BEGIN_LIST, through the
    /// backreference. The lazy body stops at the first line that starts an END_LIST marker with that number.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex VarListRx = new Regex("VariableList:=\\s*\\n\\s*BEGIN_LIST_\\$#\\[(?<n>\\d+)\\]\\s*\\n(?<body>(?:(?![ \\t]*END_LIST_\\$#\\[\\k<n>\\])[^\\n]*\\n)*?)[ \\t]*END_LIST_\\$#\\[\\k<n>\\]", RegexOptions.Compiled);

    /// <summary>
    /// Group 1 is the marker line, and a backreference requires it to appear again followed by ';'.
    /// Group 2 is the body, matched lazily so it stops at the first repeat.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex MlCommentRx = new Regex("\\n(\\$\\?St\\$Bk\\?_#\\[\\d+\\])\\n(.*?)\\1;", RegexOptions.Singleline | RegexOptions.Compiled);

    /// <summary>
    /// The il group runs lazily to the first repeat of the opening marker, and the \s* before that
    /// marker keeps trailing whitespace out of the group.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex SlBlockRx = new Regex("SL:=\\s*\\n\\s*(\\$\\?St\\$Bk\\?_#\\[\\d+\\])\\s*\\n(?<il>.*?)\\s*\\1", RegexOptions.Singleline | RegexOptions.Compiled);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex EmptySlRx = new Regex("SL:=\"\"\\s*;", RegexOptions.Compiled);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex ProgramsRx = new Regex("^[ \\t]*Programs:=[ \\t]*$", RegexOptions.Multiline | RegexOptions.Compiled);

    /// <summary>
    /// Group 1 holds the index digits; the Sec and R patterns below have the same shape.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex ProgramRx = new Regex("^[ \\t]*Program\\[(\\d+)\\]:=[ \\t]*$", RegexOptions.Multiline | RegexOptions.Compiled);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex SecRx = new Regex("^[ \\t]*Sec\\[(\\d+)\\]:=[ \\t]*$", RegexOptions.Multiline | RegexOptions.Compiled);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex RungRx = new Regex("^[ \\t]*R\\[(\\d+)\\]:=[ \\t]*$", RegexOptions.Multiline | RegexOptions.Compiled);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex GlobalsRx = new Regex("^[ \\t]*GlobalVariables:=[ \\t]*$", RegexOptions.Multiline | RegexOptions.Compiled);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex LocalsRx = new Regex("^[ \\t]*LocalVariables:=[ \\t]*$", RegexOptions.Multiline | RegexOptions.Compiled);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex VarCountRx = new Regex("VariableCount:=(\\d+);", RegexOptions.Compiled);

    /// <summary>
    /// A mutable static, unlike the readonly fields above.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int SharedCounter;
  }
}
