/*
 * Validates an output declaration's active, release and safe literals against the channel's
 * declared data type. It also renders input and output specs back to declaration text, groups
 * product names by key, and checks whether two names form a declared mutex pair. drr gathers the
 * output's expression tokens and calls drq once per role that is present. drq splits the literal
 * with doz, then reports a type mismatch or passes the value on to the magnitude or guard checks.
 * The diags list and the msgIsDuplicate ref are threaded through every call, so all diagnostics
 * gather in one place.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
	internal static void drq(SdfDocument sdf, List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, string path, string needleFallback, int systemIdx, FSharpOption<int> flowIdxOpt, FSharpList<string> boundNames, AstOutputSpec outp, bool isV2Lang, FSharpOption<Tok[]> exprToksOpt, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string roleLabel, string rawLit)
	{
		// This flag is set only for the active role and is handed to the mismatch diagnostic, so
		// release and safe mismatches are reported with it false.
		bool isActive = string.Equals(roleLabel, "active");
		FSharpOption<Tuple<string, string>> parsed = doz(rawLit);
		// A literal that doz cannot split is silent in non-v2 documents, while v2 documents send
		// it to the guard-literal check as an expression.
		if (parsed == null)
		{
			if (!isV2Lang)
			{
				return;
			}
			requireOutputRhsGuardLiterals(sdf, diags, msgIsDuplicate, declarationKeywords, path, needleFallback, systemIdx, flowIdxOpt, boundNames, outp, exprToksOpt, roleLabel, rawLit, ctxOpt, null);
			return;
		}
		string value = parsed.Value.Item2;
		string typeName = parsed.Value.Item1;
		// The comparison is ordinal. A literal whose parsed type differs from outp.DataType yields
		// DS2-E020 with DS2-E101 as the second code and skips the magnitude check.
		if (!string.Equals(typeName, outp.DataType))
		{
			string message = $"Output '{roleLabel}' value '{rawLit}' ({typeName}) does not match declared channel type '{outp.DataType}'";
			transitionDiagnosticMaybeExpr(diags, msgIsDuplicate, declarationKeywords, path, needleFallback, exprToksOpt, ctxOpt, "DS2-E020", FSharpOption<string>.Some("DS2-E101"), isActive, message, defaultFixHintFor("DS2-E020"));
			return;
		}
		requireOutputLiteralNumericMagnitudeMaybeExpr(diags, msgIsDuplicate, declarationKeywords, path, needleFallback, exprToksOpt, roleLabel, rawLit, isActive, value, typeName, ctxOpt, null);
	}

	internal static void drr(SdfDocument sdf, List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string path, string needleFallback, int systemIdx, FSharpOption<int> flowIdxOpt, FSharpList<string> boundNames, FSharpOption<IoAddressOwner> ioOwnerOpt, int outputOrdinal, AstOutputSpec outp)
	{
		bool isV2Lang = string.Equals(sdf.LanguageVersion, "ds2/v2");
		FSharpOption<Tok[]> exprToksOpt = null;
		// Tokens are looked up only for v2 documents that have both an owner and a source context.
		// The key is the pair of owner and outputOrdinal, and an empty token array is treated as
		// no tokens at all.
		if (isV2Lang && ioOwnerOpt != null)
		{
			IoAddressOwner owner = ioOwnerOpt.Value;
			FSharpOption<SdfSourceContext> ctx = ctxOpt.contents;
			if (ctx != null)
			{
				FSharpOption<Tok[]> found = MapModule.TryFind<Tuple<IoAddressOwner, int>, Tok[]>(new Tuple<IoAddressOwner, int>(owner, outputOrdinal), ctx.Value.OutputExprOrigins);
				if (found != null && found.Value.Length > 0)
				{
					exprToksOpt = FSharpOption<Tok[]>.Some(found.Value);
				}
			}
		}

		// The active value is always checked, while release and safe are checked only when
		// present.
		drq(sdf, diags, msgIsDuplicate, declarationKeywords, path, needleFallback, systemIdx, flowIdxOpt, boundNames, outp, isV2Lang, exprToksOpt, ctxOpt, "active", outp.ValueExpr);

		FSharpOption<string> releaseOpt = outp.ReleaseValueOpt;
		if (releaseOpt != null)
		{
			string releaseLit = releaseOpt.Value;
			// Release and safe literals that do not parse never reach drq. They get a direct error
			// that uses the literal itself as the search needle, so drq's unparsed path only ever
			// serves the active value.
			if (doz(releaseLit) != null)
			{
				drq(sdf, diags, msgIsDuplicate, declarationKeywords, path, needleFallback, systemIdx, flowIdxOpt, boundNames, outp, isV2Lang, exprToksOpt, ctxOpt, "release", releaseLit);
			}
			else
			{
				string message = $"Output 'release' value '{releaseLit}' must be a scalar literal of type '{outp.DataType}'";
				addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E020", FSharpOption<string>.Some("DS2-E101"), "error", path, releaseLit, message, defaultFixHintFor("DS2-E020"));
			}
		}

		FSharpOption<string> safeOpt = outp.SafeValueOpt;
		if (safeOpt == null)
		{
			return;
		}
		string safeLit = safeOpt.Value;
		// The safe value follows the same rule as release: a parsed literal goes to drq, and an
		// unparsed one gets a direct DS2-E020 error.
		if (doz(safeLit) != null)
		{
			drq(sdf, diags, msgIsDuplicate, declarationKeywords, path, needleFallback, systemIdx, flowIdxOpt, boundNames, outp, isV2Lang, exprToksOpt, ctxOpt, "safe", safeLit);
			return;
		}
		string safeMessage = $"Output 'safe' value '{safeLit}' must be a scalar literal of type '{outp.DataType}'";
		addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E020", FSharpOption<string>.Some("DS2-E101"), "error", path, safeLit, safeMessage, defaultFixHintFor("DS2-E020"));
	}

	/// <summary>
	/// Rebuilds input declaration text. For a range from 0 to 10 on an int channel "X", this
	/// yields: input int at "X" in [0, 10]; Any condition other than range or set is cast to
	/// InputCompare.
	/// </summary>
	internal static string drs(AstInputSpec inp, string ch)
	{
		AstInputCondition condition = inp.Condition;
		if (condition is AstInputCondition.InputRange range)
		{
			return $"input {inp.DataType} at \"{ch}\" in [{range._lo}, {range._hi}];";
		}
		if (condition is AstInputCondition.InputSet set)
		{
			string items = string.Join(", ", set._items);
			return $"input {inp.DataType} at \"{ch}\" in {{{items}}};";
		}
		AstInputCondition.InputCompare compare = (AstInputCondition.InputCompare)condition;
		return $"input {inp.DataType} at \"{ch}\" {compare._op} {compare._rhs};";
	}

	internal static string drt(AstOutputSpec outp, string ch)
	{
		// Optional parts are appended only when present. For example, a bool output at "Y" with
		// value true and release false gives: output bool at "Y" = true release false;
		string release = outp.ReleaseValueOpt != null ? " release " + outp.ReleaseValueOpt.Value : "";
		string safe = outp.SafeValueOpt != null ? " safe " + outp.SafeValueOpt.Value : "";
		return $"output {outp.DataType} at \"{ch}\" = {outp.ValueExpr}{release}{safe};";
	}

	/// <summary>
	/// Gets or creates the ordinal string set for the key, then adds the product; adding the same
	/// product twice leaves a single entry.
	/// </summary>
	internal static void dru(Dictionary<Tuple<string, FSharpOption<string>, string>, HashSet<string>> apiProductByTargetWork, Tuple<string, FSharpOption<string>, string> key, string prodName)
	{
		HashSet<string> existing;
		HashSet<string> products;
		if (apiProductByTargetWork.TryGetValue(key, out existing))
		{
			products = existing;
		}
		else
		{
			HashSet<string> hashSet = new HashSet<string>(StringComparer.Ordinal);
			apiProductByTargetWork[key] = hashSet;
			products = hashSet;
		}
		products.Add(prodName);
	}

	/// <summary>
	/// Returns false for identical names and for an unknown system or flow. When a flow is named,
	/// only that flow's mutexes are searched, not the system's.
	/// </summary>
	internal static bool drv(SdfDocument sdf, string sysName, FSharpOption<string> flowOpt, string wA, string wB)
	{
		if (string.Equals(wA, wB))
		{
			return false;
		}
		FSharpFunc<MutexPair, bool> isPair = new MutexPairOf(wA, wB);
		FSharpOption<SystemDecl> systemOpt = ListModule.TryFind<SystemDecl>(new SystemNamed(sysName), sdf.Project.Systems);
		FSharpList<MutexPair> pairs;
		if (systemOpt == null)
		{
			pairs = FSharpList<MutexPair>.Empty;
		}
		else if (flowOpt == null)
		{
			pairs = systemOpt.Value.Mutexes;
		}
		else
		{
			FSharpOption<FlowDecl> flowDeclOpt = ListModule.TryFind<FlowDecl>(new FlowNamed(flowOpt.Value), systemOpt.Value.Flows);
			pairs = flowDeclOpt != null ? flowDeclOpt.Value.Mutexes : FSharpList<MutexPair>.Empty;
		}
		return ListModule.Exists<MutexPair>(isPair, pairs);
	}
}
