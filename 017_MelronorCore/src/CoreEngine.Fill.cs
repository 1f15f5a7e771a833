using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

// Small helpers that Core files call and no file held; each written from its callers.
public static partial class CoreEngine
{
    /// <summary>Opening of a guard-operand message: where the token stands and the source line it is on.</summary>
    internal static string tokenMessage(string[] sourceLines, Tok token)
    {
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Line {0}, column {1}: invalid guard operand in '{2}'.", token.duq, token.dur, sourceLineAt(sourceLines, token.duq).Trim());
    }
    /// <summary>The name an SMT rule checks: blanks trimmed and one pair of enclosing DS2 quotes removed.</summary>
    internal static string dul(string rawName)
    {
        return StructuredIoSpec.unquote(rawName);
    }

    /// <summary>The data type as the product-field checks compare it (blanks trimmed).</summary>
    internal static string dun(string typeName)
    {
        return (typeName ?? "").Trim();
    }

    /// <summary>Tie-break of two tokens with equal Kind and Val: line, column, end line, end column in that order.</summary>
    internal static int cxz(Tok a, Tok b, object unused)
    {
        int c = a.duq.CompareTo(b.duq);
        if (c == 0) c = a.dur.CompareTo(b.dur);
        if (c == 0) c = a.dus.CompareTo(b.dus);
        if (c == 0) c = a.dut.CompareTo(b.dut);
        return c;
    }
}

public static partial class StructuredIoSpec
{
    /// <summary>A set member or value without surrounding blanks and without one pair of enclosing double quotes.</summary>
    internal static string unquote(string text)
    {
        string t = (text ?? "").Trim();
        return t.Length >= 2 && t[0] == '"' && t[t.Length - 1] == '"' ? t.Substring(1, t.Length - 2) : t;
    }
}
