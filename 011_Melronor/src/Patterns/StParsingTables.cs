/*
 * Holds the compiled regexes, the keyword set and the separator characters that the Structured
 * Text and PLCopen parsing uses. The static constructor builds every one of them once, on first
 * access to any member. InitGuard exists so that another class can force that construction.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
namespace Patterns;
internal static class StParsingTables
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex AssignRegex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex InlineIfRegex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex IfOpenRegex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex EndIfRegex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex ElseRegex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex IdentRegex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> Keywords;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly char[] DevApiSeparators;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int InitGuard;
    static StParsingTables()
    {
        // Captures the target and the value of "Y.0 := a AND b;" as "Y.0" and "a AND b". The line
        // must end with ';'.
        AssignRegex = new Regex("^\\s*([%A-Za-z_][A-Za-z0-9_.\\[\\]]*)\\s*:=\\s*(.+?)\\s*;\\s*$", RegexOptions.Compiled);
        // The optional ELS prefix also accepts ELSIF, and a trailing "END_IF;" is allowed but not
        // captured.
        InlineIfRegex = new Regex("^\\s*(?:ELS)?IF\\s+(.+?)\\s+THEN\\s+(.+?)(?:\\s*END_IF\\s*;)?\\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        IfOpenRegex = new Regex("^\\s*(?:ELS)?IF\\s+(.+?)\\s+THEN\\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        EndIfRegex = new Regex("^\\s*END_IF\\s*;?\\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        ElseRegex = new Regex("^\\s*ELSE\\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        // Group 1 holds an optional NOT and group 2 holds the identifier. The lookbehind stops a
        // match from starting in the middle of a word.
        IdentRegex = new Regex("(?<!\\w)(NOT\\s+)?([%A-Za-z_][A-Za-z0-9_.]*)\\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        // Eleven upper-case ST keywords that are never treated as variable names.
        Keywords = new FSharpSet<string>(FSharpList<string>.Cons("AND", FSharpList<string>.Cons("OR", FSharpList<string>.Cons("NOT", FSharpList<string>.Cons("XOR", FSharpList<string>.Cons("TRUE", FSharpList<string>.Cons("FALSE", FSharpList<string>.Cons("IF", FSharpList<string>.Cons("THEN", FSharpList<string>.Cons("ELSE", FSharpList<string>.Cons("ELSIF", FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty))))))))))));
        DevApiSeparators = new char[]
        {
            '_',
            '.',
            ':'
        };
    }
}
