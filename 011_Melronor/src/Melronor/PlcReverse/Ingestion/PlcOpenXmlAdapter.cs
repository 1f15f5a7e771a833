/*
 * Reads PLCopen XML projects and IEC Structured Text files into an LsplcParseResult. parseFile
 * sends .st and .iecst paths to the ST reader and size-checks everything else before ParseXmlFile.
 * XML elements are selected through small predicate classes that compare only the local name, so
 * namespaces do not matter. ST bodies are turned into IL instructions by scanning line by line
 * with a stack of open IF conditions. Each assignment is emitted under the AND of those
 * conditions, and the shared regex and keyword tables all come from StParsingTables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;
namespace Melronor.PlcReverse.Ingestion;
[RequireQualifiedAccess]
public static partial class PlcOpenXmlAdapter
{
    /// <summary>
    /// 104857600 bytes is 100 * 1024 * 1024, that is 100 MB.
    /// </summary>
    [Literal]
    internal const long MaxXmlBytes = 104857600L;
    /// <summary>
    /// These properties hand out the single compiled instances held in StParsingTables instead of
    /// building new regexes.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxAssign
    {
        get
        {
            return StParsingTables.AssignRegex;
        }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxInlineIf
    {
        get
        {
            return StParsingTables.InlineIfRegex;
        }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxIfOpen
    {
        get
        {
            return StParsingTables.IfOpenRegex;
        }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxEndIf
    {
        get
        {
            return StParsingTables.EndIfRegex;
        }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxElse
    {
        get
        {
            return StParsingTables.ElseRegex;
        }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxIdent
    {
        get
        {
            return StParsingTables.IdentRegex;
        }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpSet<string> s_keywords
    {
        get
        {
            return StParsingTables.Keywords;
        }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static char[] s_devApiSeps
    {
        get
        {
            return StParsingTables.DevApiSeparators;
        }
    }
    /// <summary>
    /// Touching StParsingTables.InitGuard runs that class's static constructor. All of its regexes
    /// and tables are therefore built as soon as this adapter is initialized.
    /// </summary>
    static PlcOpenXmlAdapter()
    {
        StParsingTables.InitGuard = 0;
        _ = StParsingTables.InitGuard;
    }

    /// <summary>
    /// The name test is ordinal and case-sensitive, so "Variable" does not match. IsVariableTag
    /// performs the same test.
    /// </summary>
    [Serializable]
    internal sealed class IsVariableElement : FSharpFunc<XElement, bool>
    {
        internal static readonly IsVariableElement Instance = new IsVariableElement();
        [DebuggerNonUserCode]
        internal IsVariableElement()
        {
        }
        public override bool Invoke(XElement x)
        {
            return string.Equals(x.Name.LocalName, "variable");
        }
    }
    [Serializable]
    internal sealed class RefLocalIdSelector : FSharpFunc<XElement, FSharpOption<string>>
    {
        internal static readonly RefLocalIdSelector Instance = new RefLocalIdSelector();
        [DebuggerNonUserCode]
        internal RefLocalIdSelector()
        {
        }
        /// <summary>
        /// Returns None when the refLocalId attribute is missing, otherwise its value with
        /// surrounding whitespace trimmed.
        /// </summary>
        public override FSharpOption<string> Invoke(XElement c)
        {
            XAttribute xAttribute = c.Attribute(XName.Get("refLocalId"));
            if ((object)xAttribute == null)
            {
                return null;
            }
            return FSharpOption<string>.Some(xAttribute.Value.Trim());
        }
    }
    [Serializable]
    internal sealed class IsConnectionElement : FSharpFunc<XElement, bool>
    {
        internal static readonly IsConnectionElement Instance = new IsConnectionElement();
        [DebuggerNonUserCode]
        internal IsConnectionElement()
        {
        }
        public override bool Invoke(XElement x)
        {
            return string.Equals(x.Name.LocalName, "connection");
        }
    }
    [Serializable]
    internal sealed class IsContentHeaderElement : FSharpFunc<XElement, bool>
    {
        internal static readonly IsContentHeaderElement Instance = new IsContentHeaderElement();
        [DebuggerNonUserCode]
        internal IsContentHeaderElement()
        {
        }
        public override bool Invoke(XElement x)
        {
            return string.Equals(x.Name.LocalName, "contentHeader");
        }
    }
    [Serializable]
    internal sealed class IsVariableTag : FSharpFunc<XElement, bool>
    {
        internal static readonly IsVariableTag Instance = new IsVariableTag();
        [DebuggerNonUserCode]
        internal IsVariableTag()
        {
        }
        public override bool Invoke(XElement x)
        {
            return string.Equals(x.Name.LocalName, "variable");
        }
    }
    [Serializable]
    internal sealed class IsDocumentationElement : FSharpFunc<XElement, bool>
    {
        internal static readonly IsDocumentationElement Instance = new IsDocumentationElement();
        [DebuggerNonUserCode]
        internal IsDocumentationElement()
        {
        }
        /// <summary>
        /// Both an xhtml element and a documentation element count as documentation text.
        /// </summary>
        public override bool Invoke(XElement d)
        {
            if (string.Equals(d.Name.LocalName, "xhtml"))
            {
                return true;
            }
            return string.Equals(d.Name.LocalName, "documentation");
        }
    }
    [Serializable]
    internal sealed class IsPouElement : FSharpFunc<XElement, bool>
    {
        internal static readonly IsPouElement Instance = new IsPouElement();
        [DebuggerNonUserCode]
        internal IsPouElement()
        {
        }
        public override bool Invoke(XElement x)
        {
            return string.Equals(x.Name.LocalName, "pou");
        }
    }
    [Serializable]
    internal sealed class IsLdElement : FSharpFunc<XElement, bool>
    {
        internal static readonly IsLdElement Instance = new IsLdElement();
        [DebuggerNonUserCode]
        internal IsLdElement()
        {
        }
        public override bool Invoke(XElement x)
        {
            return string.Equals(x.Name.LocalName, "LD");
        }
    }
    [Serializable]
    internal sealed class IsStElement : FSharpFunc<XElement, bool>
    {
        internal static readonly IsStElement Instance = new IsStElement();
        [DebuggerNonUserCode]
        internal IsStElement()
        {
        }
        public override bool Invoke(XElement x)
        {
            return string.Equals(x.Name.LocalName, "ST");
        }
    }

    /// <summary>
    /// Returns the text before and after idx, leaving out the character at idx: "A:B" with idx 1
    /// gives ("A", "B"). Out-of-range indexes are clamped. idx 5 on "A:B" gives ("A:B", ""), and
    /// idx -1 gives ("", "A:B").
    /// </summary>
    internal static Tuple<string, string> SplitAroundIndex(string trimmed, int idx, Unit unitVar)
    {
        int length = trimmed.Length;
        int beforeEnd = idx - 1 < length ? idx - 1 : length - 1;
        int beforeLength = beforeEnd + 1;
        string before = beforeLength <= 0 ? string.Empty : trimmed.Substring(0, beforeLength);
        int afterStart = idx + 1 >= 0 ? idx + 1 : 0;
        int afterLength = length - afterStart;
        string after = afterLength <= 0 ? string.Empty : trimmed.Substring(afterStart, afterLength);
        return new Tuple<string, string>(before, after);
    }

    /// <summary>
    /// Checks run in a fixed order: address prefix first, then declaration section, then name
    /// suffix. "%IX0.0" in outputVars is still In. With an empty address and a general section,
    /// "MOTOR_CMD" is Out and "START_FB" is In. The section names are compared with case
    /// sensitivity.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static IoKind inferIoKind(string section, string addr, string name)
    {
        if (addr.StartsWith("%I", StringComparison.OrdinalIgnoreCase) || addr.StartsWith("%IX", StringComparison.OrdinalIgnoreCase))
        {
            return IoKind.In;
        }
        if (addr.StartsWith("%Q", StringComparison.OrdinalIgnoreCase) || addr.StartsWith("%QX", StringComparison.OrdinalIgnoreCase))
        {
            return IoKind.Out;
        }
        if (string.Equals(section, "inputVars"))
        {
            return IoKind.In;
        }
        if (string.Equals(section, "outputVars"))
        {
            return IoKind.Out;
        }
        if (name.EndsWith("_I", StringComparison.OrdinalIgnoreCase) || name.EndsWith("_FB", StringComparison.OrdinalIgnoreCase))
        {
            return IoKind.In;
        }
        if (name.EndsWith("_O", StringComparison.OrdinalIgnoreCase) || name.EndsWith("_CMD", StringComparison.OrdinalIgnoreCase))
        {
            return IoKind.Out;
        }
        return IoKind.Memory;
    }

    /// <summary>
    /// The head of the list is the innermost IF, so ["b", "a"] gives "(b) AND (a)", while a single
    /// condition is returned without parentheses. The list must not be empty, because Tail on an
    /// empty F# list throws. Both callers check IsEmpty first.
    /// </summary>
    private static string CombineConditions(FSharpList<string> conditions)
    {
        if (conditions.Tail.IsEmpty)
        {
            return conditions.Head;
        }
        return string.Concat("(", string.Join(") AND (", conditions), ")");
    }

    /// <summary>
    /// Assignments go into insts in source order. rung is one ref cell shared by every
    /// EmitAssignment call, so any change made by one call carries into the next. Lines that match
    /// none of the patterns produce nothing.
    /// </summary>
    internal static void CollectStInstructions(string bodyText, int startRung, List<IlInstruction> insts, Unit unitVar)
    {
        // Block comments (* ... *) are removed first, even when they span lines, and then // line
        // comments. Each is replaced by a space so that the tokens on either side stay separate.
        string text = Regex.Replace(bodyText, "\\(\\*[\\s\\S]*?\\*\\)", " ");
        string input = Regex.Replace(text, "//[^\\r\\n]*", " ");
        FSharpRef<int> rung = new FSharpRef<int>(startRung);
        FSharpList<string> conditions = FSharpList<string>.Empty;
        // Splitting on both \r and \n with empty entries removed keeps CRLF endings from making
        // blank lines. Every physical line is matched on its own.
        string[] lines = input.Split(new char[]
        {
            '\r',
            '\n'
        }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string rawLine in lines)
        {
            string line = rawLine.Trim();
            // END_IF pops the innermost condition. An unmatched END_IF on an empty stack is
            // ignored.
            if (rxEndIf.IsMatch(line))
            {
                if (!conditions.IsEmpty)
                {
                    conditions = conditions.Tail;
                }
                continue;
            }
            // An ELSE line replaces the innermost condition with its negation, so assignments in an
            // ELSE branch are emitted under the negated IF condition.
            if (rxElse.IsMatch(line))
            {
                if (!conditions.IsEmpty)
                {
                    string head = conditions.Head;
                    // The negation flips back and forth: "a" becomes "NOT a" and "NOT a" becomes
                    // "a". A compound condition such as "x > 1" becomes "NOT x > 1" without
                    // parentheses.
                    conditions = FSharpList<string>.Cons(head.StartsWith("NOT ", StringComparison.OrdinalIgnoreCase) ? head.Substring(4).Trim() : "NOT " + head, conditions.Tail);
                }
                continue;
            }
            // The single-line IF is tried before the opening-IF pattern. The inline pattern also
            // matches "IF c THEN" with nothing after it, by splitting the condition at a later
            // whitespace, so a line is only taken as inline when it holds an assignment.
            Match match = rxInlineIf.Match(line);
            if (match.Success && line.Contains(":="))
            {
                // For "IF a THEN x := TRUE; y := b; END_IF;" the body is "x := TRUE; y := b;".
                // Splitting on ';' and adding the ';' back lets rxAssign match each piece. This
                // emits x under "a" and y under "a AND b".
                string condition = match.Groups[1].Value.Trim();
                string body = match.Groups[2].Value.Trim();
                string[] statements = body.Split(new char[]
                {
                    ';'
                }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string statement in statements)
                {
                    Match assign = rxAssign.Match(string.Concat(statement.Trim(), ";"));
                    if (!assign.Success)
                    {
                        continue;
                    }
                    string target = assign.Groups[1].Value.Trim();
                    string value = assign.Groups[2].Value.Trim();
                    // A TRUE value emits the condition alone, and a FALSE value emits nothing.
                    if (value.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                    {
                        EmitAssignment(insts, rung, target, condition);
                    }
                    else if (!value.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                    {
                        EmitAssignment(insts, rung, target, string.Concat(condition, " AND ", value));
                    }
                }
                continue;
            }
            match = rxIfOpen.Match(line);
            if (match.Success)
            {
                // The new condition is pushed onto the head, making it the innermost one.
                conditions = FSharpList<string>.Cons(match.Groups[1].Value.Trim(), conditions);
                continue;
            }
            Match assignment = rxAssign.Match(line);
            if (assignment.Success)
            {
                string target = assignment.Groups[1].Value.Trim();
                string value = assignment.Groups[2].Value.Trim();
                if (value.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    // All enclosing open conditions are combined.
                    if (conditions.IsEmpty)
                    {
                        EmitAssignment(insts, rung, target, "TRUE");
                    }
                    else
                    {
                        EmitAssignment(insts, rung, target, CombineConditions(conditions));
                    }
                }
                else if (!value.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                {
                    // With conditions ["b", "a"], the line "y := c;" emits "(b) AND (a) AND c".
                    // With no open IF it emits "c" alone.
                    EmitAssignment(insts, rung, target, conditions.IsEmpty ? value : string.Concat(CombineConditions(conditions), " AND ", value));
                }
            }
        }
    }

    /// <summary>
    /// A null, empty or whitespace-only body gives an empty list. Otherwise the collected
    /// instructions are copied into an F# list in the same order.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpList<IlInstruction> parseStBodyIntoIl(string bodyText, int startRung)
    {
        List<IlInstruction> list = new List<IlInstruction>();
        if (string.IsNullOrWhiteSpace(bodyText))
        {
            return SeqModule.ToList<IlInstruction>(list);
        }
        CollectStInstructions(bodyText, startRung, list, null);
        return SeqModule.ToList<IlInstruction>(list);
    }

    public static FSharpResult<LsplcParseResult, string> parseStFile(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
        {
            return FSharpResult<LsplcParseResult, string>.NewError("파일 없음: " + filePath);
        }
        return ParseStFileCore(filePath, null);
    }

    public static FSharpResult<LsplcParseResult, string> parseFile(string filePath)
    {
        bool flag = string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath);
        if (flag)
        {
            return FSharpResult<LsplcParseResult, string>.NewError("파일 없음: " + filePath);
        }
        // The extension test ignores case, so ".ST" also counts. ST files skip the size limit here
        // and go to parseStFile, which checks existence again.
        bool flag2 = filePath.EndsWith(".st", StringComparison.OrdinalIgnoreCase) || filePath.EndsWith(".iecst", StringComparison.OrdinalIgnoreCase);
        if (flag2)
        {
            return parseStFile(filePath);
        }
        long length = new FileInfo(filePath).Length;
        if (length > MaxXmlBytes)
        {
            // The size is reported in whole megabytes: 150,000,000 bytes / 1048576 gives 143.
            return FSharpResult<LsplcParseResult, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, long>("PLCopen XML 파일이 너무 큽니다 (%P() MB > 100 MB)", new object[]{length / 1048576L}, null)));
        }
        return ParseXmlFile(filePath, null);
    }
}
