/*
 * Derives grouping names for PLC symbols: a work name from a POU name, and a flow name from a
 * symbol through regex patterns. buildFlowPatternsWithWarnings compiles the pattern list once,
 * skipping bad entries, and detectFlowFromSymbol then tries that array against each symbol in
 * order.
 */
using System.Text.RegularExpressions;
using Melronor.Core;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Graph;

using Microsoft.FSharp.Core;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
[global::Microsoft.FSharp.Core.RequireQualifiedAccess]
public static class Grouping
{
	[global::Microsoft.FSharp.Core.LiteralAttribute]
	[System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public const string UnresolvedWork = "(unresolved)";

	/// <summary>
	/// Null or empty input gives the UnresolvedWork text. Other names are trimmed, and "Main" and
	/// "MainTask" both become "Main". A name of only spaces is not empty, so it trims to an empty
	/// string.
	/// </summary>
	public static string detectWork(string pouName)
	{
		if (string.IsNullOrEmpty(pouName))
		{
			return "(unresolved)";
		}
		string text = pouName.Trim();
		if (string.Equals(text, "Main") || string.Equals(text, "MainTask"))
		{
			return "Main";
		}
		return text;
	}

	/// <summary>
	/// Returns the first pattern, in array order, whose match captures both group 1 and group 2,
	/// joined as "g1_g2"; groups "L1" and "ST3" give "L1_ST3". A pattern that matches without both
	/// groups is passed over. An empty symbol or no usable match gives None.
	/// </summary>
	[CompilationArgumentCounts(new int[] { 1, 1 })]
	public static FSharpOption<string> detectFlowFromSymbol(string symbol, Regex[] compiledPatterns)
	{
		if (string.IsNullOrEmpty(symbol))
		{
			return null;
		}
		FSharpOption<string> fSharpOption = null;
		int num = 0;
		int num2 = compiledPatterns.Length;
		while (fSharpOption == null && num < num2)
		{
			Regex regex = compiledPatterns[num];
			Match match = regex.Match(symbol);
			GroupCollection groups = match.Groups;
			if (match.Success && groups.Count >= 3 && groups[1].Success && groups[2].Success)
			{
				fSharpOption = FSharpOption<string>.Some($"{groups[1].ValueSpan}_{groups[2].ValueSpan}");
			}
			num++;
		}
		return fSharpOption;
	}

	/// <summary>
	/// Compiles the flow patterns in order; a blank or invalid pattern is skipped with a warning,
	/// so one bad entry does not disable the others.
	/// </summary>
	public static Regex[] buildFlowPatternsWithWarnings(System.Collections.Generic.IEnumerable<string> patterns, System.Collections.Generic.List<string> warnings)
	{
		var list = new System.Collections.Generic.List<Regex>();
		foreach (string p in patterns)
		{
			if (string.IsNullOrWhiteSpace(p))
			{
				continue;
			}
			try
			{
				list.Add(new Regex(p, RegexOptions.CultureInvariant));
			}
			catch (System.ArgumentException ex)
			{
				// The result keeps input order, minus the skipped entries.
				warnings.Add($"[Grouping] flow pattern '{p}' ignored: {ex.Message}");
			}
		}
		return list.ToArray();
	}
}
