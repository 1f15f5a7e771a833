/*
 * Maps each ExtractionMode tag to a pair of limits and a tag name: 1 is Standard (1500, 3000), 2
 * is Full, and any other tag is Minimal (500, 800).
 */
using System;
using Melronor.Core;
using Melronor.PlcReverse.Classifier;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Graph;

using Microsoft.FSharp.Core;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
[global::Microsoft.FSharp.Core.RequireQualifiedAccess]
public static class ExtractionModeModule
{
	public static Tuple<int, int> limits(ExtractionMode m)
	{
		switch (m.Tag)
		{
		case 1:
			return new Tuple<int, int>(1500, 3000);
		case 2:
			// int.MaxValue for both limits means no count can exceed them.
			return new Tuple<int, int>(int.MaxValue, int.MaxValue);
		}
		return new Tuple<int, int>(500, 800);
	}

	public static string toTag(ExtractionMode m)
	{
		switch (m.Tag)
		{
		case 1:
			return "Standard";
		case 2:
			return "Full";
		}
		return "Minimal";
	}
}
