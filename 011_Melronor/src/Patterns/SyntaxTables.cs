/*
 * Holds the static patterns and name sets used to recognise PLC program text: IEC and device-style
 * addresses, data types, storage classes, instruction and block names, comments, and Structured
 * Text statements. Every field is readonly and built once when the class is first used. Patterns
 * anchored with ^ and $ test a whole token or line rather than search inside it.
 */
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace Patterns
{
    internal static class SyntaxTables
    {
        /// <summary>
        /// Requires at least one digit after the two letters, so "%IX0.1.2" matches but "%IX" does
        /// not.
        /// </summary>
        internal static readonly Regex IecAddressPattern = new Regex("^%[IQMLKFRDCNS][XBWLD]\\d+(?:\\.\\d+)*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// The first character after the letter must be a decimal digit, so "P0010A" and "M100.5"
        /// match while "PA1" fails.
        /// </summary>
        internal static readonly Regex SymbolicAddressPattern = new Regex("^[PMKLFSTCZD]\\d+[0-9A-Fa-f]*(?:\\.\\d+)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// FSharpSet lookup compares strings ordinally, so membership is case-sensitive and "bool"
        /// is not found.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<string> DataTypeNames = new Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "BOOL", "BYTE", "WORD", "DWORD", "LWORD", "SINT", "INT", "DINT", "LINT", "USINT", "UINT", "UDINT", "ULINT", "REAL", "LREAL", "TIME", "STRING", "DATE", "TOD", "DT" });
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<string> StorageClassNames = new Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "Direct", "Auto", "Global", "Flag", "Const", "Temp", "In", "Out", "InOut" });
        internal static readonly char[] IdentifierSeparators = new char[3] { '_', '.', '\\' };
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<string> InstructionNames = new Microsoft.FSharp.Collections.FSharpSet<string>(new[]
        {
            "MOV", "MOVP", "DMOV", "DMOVP", "EMOV", "BMOV",
            "BMOVP",
            "FMOV",
            "FMOVP",
            "GMOV",
            "ADD",
            "ADDP",
            "DADD",
            "SUB",
            "SUBP",
            "DSUB",
            "MUL",
            "MULP",
            "DIV",
            "DIVP",
            "INC",
            "INCP",
            "DEC",
            "DECP",
            "BCD",
            "BCDP",
            "BIN",
            "BINP",
            "ANDW",
            "ORW",
            "XORW",
            "WAND",
            "WOR",
            "WXOR",
            "SHL",
            "SHR",
            "ROL",
            "ROR",
            "FROM",
            "FROMP",
            "TO",
            "TOP",
            "GET",
            "GETP",
            "PUT",
            "PUTP",
            "SWRD",
            "SWWR",
            "RDST",
            "PIDRUN",
            "CMP",
            "DCMP",
            "LOAD",
            "CALL",
            "JMP",
            "FOR",
            "NEXT"
        });
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<string> TimerBlockNames = new Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "TON", "TOF", "TMR", "TRTG", "RTO", "TP" });
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<string> CounterBlockNames = new Microsoft.FSharp.Collections.FSharpSet<string>(new[] { "CTU", "CTD", "CTUD", "CTR", "CTUP", "CTDP" });
        /// <summary>
        /// Accepts forms like "D&gt;=", "&lt;&gt;", "==" and suffixed words like "GT_INT".
        /// </summary>
        internal static readonly Regex ComparisonOperatorPattern = new Regex("^(?:[DL]?[=<>]=?|[DL]?<>|(?:EQ|NE|GT|GE|LT|LE)(?:_[A-Z0-9]+)?)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Lazy matching keeps "(* a *) x (* b *)" as two comments instead of one span, and [\s\S]
        /// lets a comment cross lines.
        /// </summary>
        internal static readonly Regex BlockCommentPattern = new Regex("\\(\\*[\\s\\S]*?\\*\\)", RegexOptions.Compiled);
        /// <summary>
        /// Stops before the line break, so the break itself is left in place.
        /// </summary>
        internal static readonly Regex LineCommentPattern = new Regex("//[^\\r\\n]*", RegexOptions.Compiled);
        /// <summary>
        /// Group 1 is the condition up to the first THEN and group 2 is the trailing body, e.g. "IF
        /// a THEN b := 1;" gives "a" and "b := 1;".
        /// </summary>
        internal static readonly Regex IfStatementPattern = new Regex("^IF\\s+(.+?)\\s+THEN\\s*(.*)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        internal static readonly Regex ElsifStatementPattern = new Regex("^ELSIF\\s+(.+?)\\s+THEN\\s*(.*)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Group 2 drops surrounding spaces and the semicolon: "x := y + 1 ;" gives "x" and "y +
        /// 1".
        /// </summary>
        internal static readonly Regex AssignmentPattern = new Regex("^([A-Za-z_가-힣%][A-Za-z0-9_가-힣\\.%]*)\\s*:=\\s*(.+?)\\s*;$", RegexOptions.Compiled);
        internal static readonly Regex OperandPattern = new Regex("^(?:%[IQM][XBWDL]?\\d[\\d.]*|[PMKLTCSDFZRU]\\d[\\dA-Fa-f.]*|[XY][0-9A-Fa-f.]+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Groups 1 to 5 hold days, hours, minutes, seconds and milliseconds; (?!S) stops "M" from
        /// taking the start of "MS". "T#1h_30m" gives 1 and 30; "T#" alone also matches with every
        /// group empty.
        /// </summary>
        internal static readonly Regex TimeLiteralPattern = new Regex("^(?:TIME|T)#(?:(\\d+(?:\\.\\d+)?)D)?_?(?:(\\d+(?:\\.\\d+)?)H)?_?(?:(\\d+(?:\\.\\d+)?)M(?!S))?_?(?:(\\d+(?:\\.\\d+)?)S)?_?(?:(\\d+(?:\\.\\d+)?)MS)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// \b rejects words like "FORMAT"; only the start of the line is checked.
        /// </summary>
        internal static readonly Regex BlockKeywordPattern = new Regex("^(?:WHILE\\b|FOR\\b|REPEAT\\b|CASE\\b|UNTIL\\b|END_WHILE\\b|END_FOR\\b|END_REPEAT\\b|END_CASE\\b)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// The lookaheads also count Hangul letters as word characters. "IF a THEN b := 1;" gives
        /// group 1 "IF a THEN" and group 2 "b := 1;".
        /// </summary>
        internal static readonly Regex StatementPattern = new Regex("^(END_IF(?![A-Za-z0-9_가-힣])|END_WHILE(?![A-Za-z0-9_가-힣])|END_FOR(?![A-Za-z0-9_가-힣])|END_REPEAT(?![A-Za-z0-9_가-힣])|END_CASE(?![A-Za-z0-9_가-힣])|ELSIF\\s+[\\s\\S]+?\\bTHEN(?![A-Za-z0-9_가-힣])|IF\\s+[\\s\\S]+?\\bTHEN(?![A-Za-z0-9_가-힣])|ELSE(?![A-Za-z0-9_가-힣])|WHILE\\s+[\\s\\S]+?\\bDO(?![A-Za-z0-9_가-힣])|FOR\\s+[\\s\\S]+?\\bDO(?![A-Za-z0-9_가-힣])|CASE\\s+[\\s\\S]+?\\bOF(?![A-Za-z0-9_가-힣])|REPEAT(?![A-Za-z0-9_가-힣]))(?:\\s+([\\s\\S]*))?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// The greedy argument group runs to the last ")", so "f(a, g(b))" gives "f" and "a, g(b)".
        /// </summary>
        internal static readonly Regex CallPattern = new Regex("^([A-Za-z_가-힣][A-Za-z0-9_가-힣\\.]*)\\s*\\(([\\s\\S]*)\\)$", RegexOptions.Compiled);
        internal static readonly Regex IdentifierPattern = new Regex("^[A-Za-z_가-힣%][A-Za-z0-9_가-힣\\.%]*$", RegexOptions.Compiled);
    }
}
