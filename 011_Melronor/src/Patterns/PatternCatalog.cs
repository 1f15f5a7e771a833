/*
 * Holds compiled regular expressions for a brace-delimited record text, plus device-code tables;
 * the static constructor fills the shared adapter token set from its array and exposes that same
 * set as MelsecDeviceSet.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Ingestion;

namespace Patterns;
internal static class PatternCatalog
{
    internal static readonly Regex OperatorPattern = new Regex("op=(c[tl]|s[nf]|pl|nl)", RegexOptions.Compiled);
    internal static readonly Regex AddressValuePattern = new Regex("a=(\\d+):vt=", RegexOptions.Compiled);
    /// <summary>
    /// Lazy groups stop at the first closing match: "e{s=ce{op=add{x}:args=[1,2]}:pos=3,4}" yields
    /// op "add", body "x", args "1,2", col 3, row 4.
    /// </summary>
    internal static readonly Regex ExpressionPattern = new Regex("e\\{s=ce\\{op=(?<op>[a-z]+)\\{(?<body>.*?)\\}:args=\\[(?<args>.*?)\\]\\}:pos=(?<col>\\d+),(?<row>\\d+)\\}", RegexOptions.Compiled);
    internal static readonly Regex ConstTypePattern = new Regex("ct=([a-z])", RegexOptions.Compiled);
    internal static readonly Regex NullAddressPattern = new Regex("d\\{s=#:a=([0-9]+):vt=nn\\}", RegexOptions.Compiled);
    /// <summary>
    /// Also matches the null-address entries above, capturing section, address and value type.
    /// </summary>
    internal static readonly Regex DataEntryPattern = new Regex("d\\{s=([^:]+):a=([0-9]+):vt=([^}]+)\\}", RegexOptions.Compiled);
    internal static readonly Regex IdentifierNullPattern = new Regex("l\\{id=#\\}", RegexOptions.Compiled);
    /// <summary>
    /// "_lid/foo/-3" captures "foo" and "-3"; the name stops at any slash or colon.
    /// </summary>
    internal static readonly Regex LogicalIdPattern = new Regex("_lid/([^/:]+)/(-?\\d+)", RegexOptions.Compiled);
    internal static readonly HashSet<string> MelsecDeviceSet;
    internal static readonly HashSet<string> CaseInsensitiveKeywords;
    internal static readonly string[] DeviceCodes;
    internal static int ParseCount;

    static PatternCatalog()
    {
        CaseInsensitiveKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        DeviceCodes = new string[]
        {
            "X", "Y", "M", "L", "S", "F", "B", "SB", "V", "T", "ST", "C", "LT", "D", "W", "SW", "Z", "R", "ZR", "SD",
            "SM", "LB", "LW", "LC", "LST", "LZ", "DX", "DY", "G", "N"
        };
        foreach (string token in MelsecAdapter.KnownTokenArray)
        {
            MelsecAdapter.KnownTokens.Add(token);
        }
        // Assigns the same set object, so later additions to the adapter set appear here;
        // duplicate array tokens collapse to one.
        MelsecDeviceSet = MelsecAdapter.KnownTokens;
    }
}
