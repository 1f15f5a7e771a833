/*
 * Holds static lookup data: a name pattern, a map from comparison operator names to their symbols,
 * and a shared mutable counter.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;

namespace Patterns;

internal static class OperatorTables
{
    /// <summary>
    /// The pattern is anchored at both ends, so "in12" matches, while "in", "in1a" and "xin1" do
    /// not.
    /// </summary>
    internal static readonly Regex IndexedNamePattern = new Regex("^in\\d+$", RegexOptions.Compiled);

    internal static readonly FSharpMap<string, string> OperatorSymbols = MapModule.OfArray(new Tuple<string, string>[]
    {
        new Tuple<string, string>("Eq", "="),
        new Tuple<string, string>("Ne", "<>"),
        new Tuple<string, string>("Lt", "<"),
        new Tuple<string, string>("Gt", ">"),
        new Tuple<string, string>("Le", "<="),
        new Tuple<string, string>("Ge", ">="),
    });

    /// <summary>
    /// This is a mutable static field that starts at zero.
    /// </summary>
    internal static int SequenceNumber;
}
