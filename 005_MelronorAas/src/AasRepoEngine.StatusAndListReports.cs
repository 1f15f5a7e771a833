/*
 * Builds the JSON status and shell-list reports for the repository, and holds the helpers that
 * read tool arguments, compare etags, find earlier submodels by id and upsert shells. Both reports
 * index a submodel snapshot into a map, take the shell JSON out of each (shell, option) pair, and
 * pass both to collectLegacyChildSystemShellRefs to decide which shells to count or list. The
 * status report fetches its submodels from the backend, while the list report receives them
 * already fetched. Failures travel as F# Result errors carrying an (int, string, string) tuple,
 * and an absent F# option is null. UpsertShellsWithSubmodels walks a shell list in order, merges
 * each shell with any stored copy, writes it back, and stops at the first failed write.
 */
namespace Melronor.Aas
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.Json.Nodes;
	using Microsoft.FSharp.Collections;
	using Microsoft.FSharp.Control;
	using Microsoft.FSharp.Core;

	public static partial class AasRepoEngine
	{
		/// <summary>
		/// Returns the argument under name when it is a non-blank JSON string, else None.
		/// </summary>
		internal static FSharpOption<string> TryGetArgument(JsonObject args, string name)
		{
			if (args != null && args.TryGetPropertyValue(name, out JsonNode node) && node is JsonValue v
				&& v.TryGetValue<string>(out string s) && !string.IsNullOrWhiteSpace(s))
			{
				return FSharpOption<string>.Some(s);
			}
			// A null FSharpOption is F#'s None, so a missing, non-string or blank value, or null
			// args, all give None.
			return null;
		}

		/// <summary>
		/// Prefers the objName property. An object there is returned as its JSON text, serialized
		/// with compactJsonOpts, and a non-blank string is returned as is. Any other node, or a
		/// blank string, gives None without looking at strName. Only when objName is absent or
		/// holds JSON null does it fall back to TryGetArgument on strName.
		/// </summary>
		internal static FSharpOption<string> ReadStringArgument(JsonObject args, string objName, string strName)
		{
			if (args != null && args.ContainsKey(objName))
			{
				JsonNode jsonNode = args[objName];
				if (jsonNode != null)
				{
					if (jsonNode is JsonObject j)
					{
						string jsonString = j.ToJsonString(compactJsonOpts);
						return FSharpOption<string>.Some(jsonString);
					}
					if (jsonNode is JsonValue jsonValue)
					{
						string s = null;
						if (jsonValue.TryGetValue<string>(out s) && !string.IsNullOrWhiteSpace(s))
						{
							return FSharpOption<string>.Some(s);
						}
						return null;
					}
					return null;
				}
			}
			return TryGetArgument(args, strName);
		}

		/// <summary>
		/// Expects matchValue to be Ok holding the shell list, because its value is read without
		/// checking the case. The submodel list is fetched fresh from the backend, and if that call
		/// fails, its error is returned unchanged and no report is built.
		/// </summary>
		internal static FSharpResult<JsonObject, Tuple<int, string, string>> BuildStatusReport(string resolvedMode, FSharpOption<string> resolvedEndpointOpt, IAasPart2Backend backend, JsonObject desc, FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> matchValue, Unit unitVar)
		{

			FSharpList<Tuple<JsonObject, FSharpOption<string>>> shells = matchValue.ResultValue;
			FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> shellsList = backend.ListSubmodels();

			FSharpResult<JsonObject, Tuple<int, string, string>> response;
			if (shellsList.IsOk)
			{
				FSharpList<Tuple<JsonObject, FSharpOption<string>>> shellsSnap = shellsList.ResultValue;
				// Indexes the submodels by the key IdentifiedObjectSelector picks and leaves out
				// entries it skips. When two entries share a key, MapModule.OfList keeps the later
				// one.
				FSharpMap<string, JsonObject> shellStoreBySmId = MapModule.OfList<string, JsonObject>(ListModule.Choose<Tuple<JsonObject, FSharpOption<string>>, Tuple<string, JsonObject>>(IdentifiedObjectSelector.Instance, shellsSnap));
				FSharpList<JsonObject> shellJsons = ListModule.Map<Tuple<JsonObject, FSharpOption<string>>, JsonObject>(FirstItemSelector.Instance, shells);
				FSharpSet<string> legacyShellIds = collectLegacyChildSystemShellRefs(shellJsons, shellStoreBySmId);
				// shellCount counts only the shells LegacyShellMatcher accepts, while
				// totalShellCount counts every shell, so the two differ by the shells the matcher
				// rejects.
				int filteredShellCount = ListModule.Filter<JsonObject>(new LegacyShellMatcher(shellStoreBySmId, legacyShellIds, shellJsons), shellJsons).Length;
				JsonObject result = new JsonObject();
				result["schema"] = JsonValue.Create<string>("melronor-aas-repo-status/1");
				result["status"] = JsonValue.Create<string>("OK");
				result["mode"] = JsonValue.Create<string>(resolvedMode);
				// No resolved endpoint (None is null) means the built-in repository, which is
				// reported under a fixed builtin URI.
				switch (resolvedEndpointOpt)
				{
					case var _ when resolvedEndpointOpt == null:
						result["endpoint"] = JsonValue.Create<string>("builtin://triplane-aas-repo");
						break;
					default:
					{
						string value = resolvedEndpointOpt.Value;
						result["endpoint"] = JsonValue.Create<string>(value);
						break;
					}
				}

				result["shellCount"] = JsonValue.Create<int>(filteredShellCount);
				result["totalShellCount"] = JsonValue.Create<int>(shells.Length);
				result["submodelCount"] = JsonValue.Create<int>(shellsSnap.Length);
				result["description"] = desc;
				response = FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(result);
			}
			else
			{
				response = FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(shellsList.ErrorValue);
			}
			return response;
		}

		/// <summary>
		/// Here matchValue carries the already fetched submodel snapshot and shs carries the
		/// shells. The snapshot is read as Ok without checking, and the report is always returned
		/// as Ok.
		/// </summary>
		internal static FSharpResult<JsonObject, Tuple<int, string, string>> BuildShellListReport(string resolvedMode, FSharpOption<string> resolvedEndpointOpt, FSharpOption<TriPlaneAasRepository> builtinOpt, bool includeSystemShells, FSharpList<Tuple<JsonObject, FSharpOption<string>>> shs, FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> matchValue, Unit unitVar)
		{

			FSharpList<Tuple<JsonObject, FSharpOption<string>>> shellsSnap = matchValue.ResultValue;
			FSharpMap<string, JsonObject> shellStoreBySmId = MapModule.OfList<string, JsonObject>(ListModule.Choose<Tuple<JsonObject, FSharpOption<string>>, Tuple<string, JsonObject>>(IdentifiedObjectSelector.Instance, shellsSnap));
			FSharpList<JsonObject> shellJsons = ListModule.Map<Tuple<JsonObject, FSharpOption<string>>, JsonObject>(FirstItemSelector.Instance, shs);
			FSharpSet<string> legacyShellIds = collectLegacyChildSystemShellRefs(shellJsons, shellStoreBySmId);
			JsonArray items = new JsonArray();
			FSharpList<Tuple<JsonObject, FSharpOption<string>>> tupleList = shs;
			FSharpList<Tuple<JsonObject, FSharpOption<string>>> list;
			// Walks the F# list cell by cell. The terminating empty list has a null tail, so the
			// loop stops before reading its head, and items keep the order of shs.
			for (list = tupleList.TailOrNull; list != null; list = tupleList.TailOrNull)
			{
				Tuple<JsonObject, FSharpOption<string>> headOrDefault = tupleList.HeadOrDefault;
				JsonObject headOrDefault2 = headOrDefault.Item1;
				// With includeSystemShells every shell is listed; otherwise only shells that
				// isPrimaryOrActiveShellInRepo accepts against this shell set and legacy id set.
				if (includeSystemShells || isPrimaryOrActiveShellInRepo(shellJsons, shellStoreBySmId, legacyShellIds, headOrDefault2))
				{
					// builtinOpt == null tells studioProjectEtag that there is no built-in
					// repository. The computed etag is always wrapped as Some.
					FSharpOption<string> etagOpt = FSharpOption<string>.Some(studioProjectEtag(builtinOpt, builtinOpt == null, headOrDefault2, shellStoreBySmId));
					JsonArray jsonArray = items;
					jsonArray.Add(summarizeShellEntry(headOrDefault2, etagOpt, shellStoreBySmId));
				}
				tupleList = list;
			}
			JsonObject result = new JsonObject();
			result["schema"] = JsonValue.Create<string>("melronor-aas-repo-list/1");
			result["status"] = JsonValue.Create<string>("OK");
			result["mode"] = JsonValue.Create<string>(resolvedMode);
			switch (resolvedEndpointOpt)
			{
				case var _ when resolvedEndpointOpt == null:
					result["endpoint"] = JsonValue.Create<string>("builtin://triplane-aas-repo");
					break;
				default:
				{
					string value = resolvedEndpointOpt.Value;
					result["endpoint"] = JsonValue.Create<string>(value);
					break;
				}
			}

			result["items"] = items;
			return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(result);
		}

		/// <summary>
		/// Compares the caller's expected etag with the etag computed for the existing item. No
		/// expectation gives true whether or not an item exists, and an expectation with no
		/// existing item gives false. Otherwise the result is true only when the trimmed
		/// expectation equals the current etag ordinally: expected " e1 " against current "e1"
		/// gives true, and against "E1" gives false.
		/// </summary>
		internal static bool MatchesExpectedEtag<a>(FSharpOption<TriPlaneAasRepository> builtinOpt, FSharpOption<string> expectedEtagOpt, FSharpOption<Tuple<JsonObject, a>> existingPairOpt, FSharpMap<string, JsonObject> models)
		{

			FSharpOption<string> currentEtagOpt;
			if (existingPairOpt is null)
			{
				currentEtagOpt = null;
			}
			else
			{
				FSharpOption<Tuple<JsonObject, a>> matchValue = existingPairOpt;
				Tuple<JsonObject, a> kv = matchValue.Value;
				FSharpOption<string> value = FSharpOption<string>.Some(studioProjectEtag(builtinOpt, builtinOpt == null, kv.Item1, models));
				currentEtagOpt = value;
			}

			FSharpOption<string> matchValue1 = currentEtagOpt;
			int matchCase;
			switch (expectedEtagOpt)
			{
				case var _ when expectedEtagOpt == null && matchValue1 == null:
					matchCase = 0;
					break;
				case var _ when !(expectedEtagOpt == null):
				{
					FSharpOption<string> matchValue2 = expectedEtagOpt;
					switch (matchValue1)
					{
						case var _ when !(matchValue1 == null):
						{
							FSharpOption<string> matchValue3 = matchValue1;
							string as1 = matchValue2.Value;
							string strA = as1.Trim();
							string strB = matchValue3.Value;
							matchCase = string.Equals(strA, strB, StringComparison.Ordinal) ? 0 : 1;
							break;
						}
						default:
							matchCase = 1;
							break;
					}
					break;
				}
				default:
					matchCase = 2;
					break;
			}
			// Cases 0 (match) and 2 (no expectation) pass; only case 1 fails.
			return matchCase == 0 || matchCase != 1 && true;
		}

		/// <summary>
		/// Scans xs1 linearly and ordinally for sid, stopping at the first hit; an empty list gives
		/// false. The loop rebinds its parameters rather than recursing, so the stack does not grow
		/// with the list.
		/// </summary>
		internal static bool ContainsShellId<a>(string sid, a e, FSharpList<string> xs1)
		{
			bool flag;
			while (true)
			{
				if (xs1.TailOrNull is null)
				{
					flag = false;
					break;
				}
				FSharpList<string> list = xs1;
				FSharpList<string> tailOrNull = list.TailOrNull;
				string headOrDefault = list.HeadOrDefault;
				string id = headOrDefault;
				string strB = sid;
				if (string.Equals(id, strB, StringComparison.Ordinal))
				{
					flag = true;
					break;
				}
				else
				{
					string str = sid;
					a e2 = e;
					e = e2;
					sid = str;
					xs1 = tailOrNull;
				}
			}
			return flag;
		}

		/// <summary>
		/// Looks only among the previous references: first for the exact id
		/// "urn:melronor:aas:sm:{smPrefix}:{suffix}", then for the first one SuffixMatcher accepts.
		/// It gives None if neither is found, or if the found id has no entry in currentModels.
		/// </summary>
		internal static FSharpOption<JsonObject> FindExistingModel(FSharpMap<string, JsonObject> currentModels, FSharpList<string> prevMelronorRefs, string smPrefix, string suffix)
		{
			// Builds a curried F# sprintf for the format and applies it below to smPrefix and
			// suffix. With smPrefix "p" and suffix "s", the id is "urn:melronor:aas:sm:p:s".
			FSharpFunc<string, FSharpFunc<string, string>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:%s:%s"));
			string sid = FSharpFunc<string, string>.InvokeFast<string>(new CurriedFunctionA(formatter), smPrefix, suffix);
			string str = sid;
			// When the exact id is among the previous references, the result rests on
			// currentModels alone: if it lacks that id, the answer is None and SuffixMatcher2 is
			// never tried.
			if (ContainsShellId<string>(str, str, prevMelronorRefs))
			{
				return MapModule.TryFind<string, JsonObject>(str, currentModels);
			}
			else
			{
				FSharpOption<string> fallbackId = ListModule.TryFind<string>(new SuffixMatcher2(suffix), prevMelronorRefs);
				if (fallbackId is null)
				{
					return null;
				}
				else
				{
					string fallback = fallbackId.Value;
					return MapModule.TryFind<string, JsonObject>(fallback, currentModels);
				}
			}
		}

		/// <summary>
		/// Uses the same ordinal linear scan as ContainsShellId, this time over asset ids.
		/// </summary>
		internal static bool ContainsAssetId<a>(string aidId, a e, FSharpList<string> xs1)
		{
			bool flag;
			while (true)
			{
				if (xs1.TailOrNull is null)
				{
					flag = false;
					break;
				}
				FSharpList<string> list = xs1;
				FSharpList<string> tailOrNull = list.TailOrNull;
				string headOrDefault = list.HeadOrDefault;
				string id = headOrDefault;
				string strB = aidId;
				if (string.Equals(id, strB, StringComparison.Ordinal))
				{
					flag = true;
					break;
				}
				else
				{
					string str = aidId;
					a e2 = e;
					e = e2;
					aidId = str;
					xs1 = tailOrNull;
				}
			}
			return flag;
		}

		/// <summary>
		/// Handles the shells in order and skips any whose id is blank. Each id is recorded in
		/// nextChildShellIds before its write, so after a failure the set also holds the failing
		/// id, and shells written earlier stay written. Returns Ok of unit, which is null, once the
		/// list is exhausted.
		/// </summary>
		internal static FSharpResult<Unit, Tuple<int, string, string>> UpsertShellsWithSubmodels(IAasPart2Backend backend, HashSet<string> nextChildShellIds, FSharpList<JsonObject> remaining)
		{
			FSharpResult<Unit, Tuple<int, string, string>> result;
			while (true)
			{
				if (remaining.TailOrNull is null)
				{
					result = FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
					break;
				}
				else
				{
					FSharpList<JsonObject> list = remaining;
					FSharpList<JsonObject> tailOrNull = list.TailOrNull;
					JsonObject headOrDefault = list.HeadOrDefault;
					string id = jStr(headOrDefault, "id");
					if (string.IsNullOrWhiteSpace(id))
					{
						IAasPart2Backend part2Backend = backend;
						HashSet<string> strs = nextChildShellIds;
						remaining = tailOrNull;
						nextChildShellIds = strs;
						backend = part2Backend;
					}
					else
					{
						// The result of Add is ignored, so a repeated id is still looked up and
						// written again.
						bool flag = nextChildShellIds.Add(id);
						FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> tryGetResult = backend.TryGetShell(id);
						FSharpOption<Tuple<JsonObject, FSharpOption<string>>> existingShellOpt;
						// A lookup error is handled like a missing shell, so the shell is then
						// written as new with no etag.
						if (tryGetResult.IsOk && !(tryGetResult.ResultValue is null))
						{
							FSharpOption<Tuple<JsonObject, FSharpOption<string>>> matchValue = tryGetResult.ResultValue;
							FSharpOption<string> item2 = matchValue.Value.Item2;
							JsonObject item1 = matchValue.Value.Item1;
							existingShellOpt = FSharpOption<Tuple<JsonObject, FSharpOption<string>>>.Some(new Tuple<JsonObject, FSharpOption<string>>(item1, item2));
						}
						else
						{
							existingShellOpt = null;
						}
						FSharpOption<Tuple<JsonObject, FSharpOption<string>>> matchValue1 = existingShellOpt;
						JsonObject mergedShell;
						if (matchValue1 is null)
						{
							mergedShell = headOrDefault;
						}
						else
						{
							FSharpOption<Tuple<JsonObject, FSharpOption<string>>> existing = matchValue1;
							JsonObject itemA = existing.Value.Item1;
							// The merged list puts the incoming shell's references first, then the
							// stored references that IsNotMelronorOwnedSubmodel accepts, and
							// Distinct keeps each first occurrence. For example, incoming [B, X]
							// and stored [A, X], with A rejected, gives [B, X].
							FSharpList<string> strs = extractShellSubmodelRefs(itemA);
							FSharpList<string> strs2 = ListModule.Filter<string>(IsNotMelronorOwnedSubmodel.Instance, strs);
							FSharpList<string> strs3 = extractShellSubmodelRefs(headOrDefault);
							FSharpList<string> strs4 = ListModule.Distinct<string>(Operators.op_Append<string>(strs3, strs2));
							// Deep-cloned so that replacing submodels leaves the caller's shell
							// object unchanged; with no stored shell, the incoming object is
							// written as it stands.
							JsonObject jsonObject = headOrDefault.DeepClone().AsObject();
							JsonArray jsonArray = new JsonArray();
							FSharpList<string> strs5 = strs4;
							FSharpList<string> list2;
							for (list2 = strs5.TailOrNull; list2 != null; list2 = strs5.TailOrNull)
							{
								string str = strs5.HeadOrDefault;
								JsonObject jsonObject2 = buildSubmodelRefJson(str);
								jsonArray.Add(jsonObject2);
								strs5 = list2;
							}
							jsonObject["submodels"] = jsonArray;
							mergedShell = jsonObject;
						}
						JsonObject jsonObject1 = mergedShell;
						IAasPart2Backend shellBackend = backend;
						JsonObject shellJson = jsonObject1;
						// isNew is true and the etag is None when no stored shell was found;
						// otherwise the etag returned by TryGetShell is passed on to UpsertShell.
						bool isNew = matchValue1 is null;
						FSharpOption<string> etagOpt;
						if (matchValue1 is null)
						{
							etagOpt = null;
						}
						else
						{
							etagOpt = matchValue1.Value.Item2;
						}
						FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> upsertResult = shellBackend.UpsertShell(shellJson, isNew, etagOpt);
						if (upsertResult.IsOk)
						{
							IAasPart2Backend nextBackend = backend;
							HashSet<string> nextIds = nextChildShellIds;
							remaining = tailOrNull;
							nextChildShellIds = nextIds;
							backend = nextBackend;
						}
						else
						{
							// The first failed write ends the walk, and the remaining shells are
							// not attempted.
							result = FSharpResult<Unit, Tuple<int, string, string>>.NewError(upsertResult.ErrorValue);
							break;
						}
					}
				}
			}
			return result;
		}
	}
}
