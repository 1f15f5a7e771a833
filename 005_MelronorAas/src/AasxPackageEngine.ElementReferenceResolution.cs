/*
 * Reads values and names out of submodel element JSON (objects carrying modelType, idShort and
 * value) and turns reference key chains into dotted path strings. Small getters at the top (string
 * or scalar reads, trimmed values, int and bool reads with defaults, value arrays) feed the
 * resolvers lower down. Each resolver looks up a submodel in a scdBySmId dictionary that maps a
 * submodel id to a system name and that submodel's element array. It then indexes into the Flows,
 * Works or Apis lists with indexes taken from SubmodelElementList key pairs. A missing piece
 * usually yields an F# None, which is a null FSharpOption here, rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Depth-first search for the value of the first Property whose idShort matches
        /// targetIdShort, ignoring case. It descends into the value arrays of
        /// SubmodelElementCollection and SubmodelElementList nodes in document order, so a match
        /// inside an earlier collection wins over a later top-level Property.
        /// </summary>
        internal static FSharpOption<string> FindPropertyValueInElements(string targetIdShort, JsonArray arr)
        {
            FSharpOption<string> result = (FSharpOption<string>)null;
            // The `result == null` test ends the scan at the first hit, including one returned by
            // a recursive call.
            for (int index = 0; index < arr.Count && result == null; ++index)
            {
                var node = arr[index];
                if (node != null && node is JsonObject obj)
                {
                    // A missing or null modelType or idShort becomes "", which matches no branch
                    // below, so such nodes are skipped.
                    string str = obj.ContainsKey("modelType") && obj["modelType"] != null ? obj["modelType"].GetValue<string>() : "";
                    string idShort = obj.ContainsKey("idShort") && obj["idShort"] != null ? obj["idShort"].GetValue<string>() : "";
                    if (string.Equals(str, "Property") && idShort.Equals(targetIdShort, StringComparison.OrdinalIgnoreCase) && obj.ContainsKey("value") && obj["value"] != null)
                    {
                        // A non-string scalar is returned as its JSON text, so 42 gives "42" and
                        // true gives "true". An object or array value leaves result as None, and
                        // the scan continues with the next node.
                        if (obj["value"] is JsonValue jsonValue)
                        {
                            string text;
                            result = jsonValue.TryGetValue<string>(out text) ? FSharpOption<string>.Some(text) : FSharpOption<string>.Some(jsonValue.ToJsonString());
                        }
                    }
                    else if ((string.Equals(str, "SubmodelElementCollection") || string.Equals(str, "SubmodelElementList")) && obj.ContainsKey("value") && obj["value"] != null && obj["value"] is JsonArray arr1)
                        result = AasxPackageEngine.FindPropertyValueInElements(targetIdShort, arr1);
                }
            }
            return result;
        }

        /// <summary>
        /// Entry point over a whole submodel object. It returns None when the object is null or has
        /// no submodelElements array, and otherwise searches that array.
        /// </summary>
        [CompilationArgumentCounts(new int[] {1, 1})]
        internal static FSharpOption<string> tryExtractPropFromSmJson(JsonObject smObj, string targetIdShort) => smObj == null || !smObj.ContainsKey("submodelElements") || smObj["submodelElements"] == null || !(smObj["submodelElements"] is JsonArray arr) ? (FSharpOption<string>) null : AasxPackageEngine.FindPropertyValueInElements(targetIdShort, arr);

        /// <summary>
        /// Yields the value only when it is a JSON string; numbers, booleans, nulls and containers
        /// all give "".
        /// </summary>
        internal static string GetJsonStringValue(JsonObject o, string k) => o != null && o.ContainsKey(k) && o[k] != null && o[k] is JsonValue jsonValue && jsonValue.TryGetValue<string>(out var text) ? text : "";

        /// <summary>
        /// Cuts everything from the first '[' and trims, so "  Line2 [3]" gives "Line2". A string
        /// without '[' is only trimmed.
        /// </summary>
        internal static string StripIndexSuffix(string s)
        {
            int num = s.IndexOf('[');
            return num >= 0 ? s.Substring(0, num).Trim() : s.Trim();
        }

        /// <summary>
        /// Records shId under the bracket-free system name in a map held in a mutable ref cell. The
        /// map and sets are immutable, so the cell's contents are replaced on each call. A blank
        /// key or id is ignored, and adding the same id twice leaves one entry.
        /// </summary>
        internal static void AddShellIdToSystem(FSharpRef<FSharpMap<string, FSharpSet<string>>> shellIdsBySys, string sysName, string shId)
        {
            string key = AasxPackageEngine.StripIndexSuffix(sysName);
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(shId))
                return;
            // An unseen system starts from an empty set, so the first id creates the map entry.
            FSharpOption<FSharpSet<string>> existing = MapModule.TryFind<string, FSharpSet<string>>(key, shellIdsBySys.contents);
            FSharpSet<string> fsharpSetOrDefault = existing != null ? existing.Value : SetModule.Empty<string>();
            shellIdsBySys.contents = shellIdsBySys.contents.Add(key, fsharpSetOrDefault.Add(shId));
        }

        /// <summary>
        /// Public wrapper: a null environment counts as success (Ok) and is not checked. Otherwise
        /// the work goes to VerifyCallTargetShellRefsCore with null as its third argument. An Error
        /// carries a pair of strings.
        /// </summary>
        [CompilationArgumentCounts(new int[] {1, 1})]
        public static FSharpResult<Unit, Tuple<string, string>> verifyCallTargetShellRefsInJson(FSharpMap<string, FSharpSet<string>> extraKnownSystemShellIds, JsonObject jEnv) => jEnv == null ? FSharpResult<Unit, Tuple<string, string>>.NewOk((Unit)null) : AasxPackageEngine.VerifyCallTargetShellRefsCore(extraKnownSystemShellIds, jEnv, null);

        /// <summary>
        /// Renders a scalar value as text using the invariant culture. It tries string, int, long,
        /// double and bool in that order and falls back to "" for anything else or for a missing
        /// key.
        /// </summary>
        internal static string GetJsonScalarAsString(JsonObject o, string k)
        {
            if (o == null || !o.ContainsKey(k) || o[k] == null || !(o[k] is JsonValue jsonValue))
                return "";
            string text;
            if (jsonValue.TryGetValue<string>(out text))
                return text;
            int intValue;
            if (jsonValue.TryGetValue<int>(out intValue))
                return intValue.ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            long longValue;
            if (jsonValue.TryGetValue<long>(out longValue))
                return longValue.ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            double doubleValue;
            // The "0.####" format keeps at most four decimals and drops trailing zeros, so 3.14159
            // gives "3.1416" and 2.5 gives "2.5".
            if (jsonValue.TryGetValue<double>(out doubleValue))
                return doubleValue.ToString("0.####", (IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            bool boolValue;
            // Booleans come out in lowercase; a value matching none of the tried types gives "".
            return jsonValue.TryGetValue<bool>(out boolValue) ? !boolValue ? "false" : "true" : "";
        }

        /// <summary>
        /// Uses the displayName array only. The entry is the first one TextNodeReader picks, and a
        /// missing or non-array displayName gives None.
        /// </summary>
        internal static FSharpOption<string> TryGetDisplayName(JsonObject o)
        {
            if (o == null || !o.ContainsKey("displayName") || o["displayName"] == null || !(o["displayName"] is JsonArray arr))
                return (FSharpOption<string>) null;
            return SeqModule.TryPick<JsonNode, string>(AasxPackageEngine.TextNodeReader.Instance, arr);
        }

        /// <summary>
        /// First element accepted by IdShortMatcher for idShort; a null array gives None instead of
        /// throwing.
        /// </summary>
        internal static FSharpOption<JsonObject> FindElementByIdShort(JsonArray elems, string idShort)
        {
            return elems == null ? (FSharpOption<JsonObject>) null : SeqModule.TryPick<JsonNode, JsonObject>(new AasxPackageEngine.IdShortMatcher(idShort), elems);
        }

        /// <summary>
        /// Some only when the found element's value is a scalar. The string may be "" (for example
        /// a value of a type GetJsonScalarAsString does not handle). Container values and missing
        /// elements give None.
        /// </summary>
        internal static FSharpOption<string> FindElementValue(JsonArray elems, string idShort)
        {
            FSharpOption<JsonObject> elementOpt = AasxPackageEngine.FindElementByIdShort(elems, idShort);
            if (elementOpt == null)
                return (FSharpOption<string>) null;
            JsonObject json = elementOpt.Value;
            return json.ContainsKey("value") && json["value"] != null && json["value"] is JsonValue ? FSharpOption<string>.Some(AasxPackageEngine.GetJsonScalarAsString(json, "value")) : (FSharpOption<string>) null;
        }

        /// <summary>
        /// Like FindElementValue, but blank text is treated as absent, and the result is trimmed: "
        /// 7 " gives "7".
        /// </summary>
        internal static FSharpOption<string> FindTrimmedElementValue(JsonArray elems, string idShort)
        {
            FSharpOption<string> valueOpt = AasxPackageEngine.FindElementValue(elems, idShort);
            if (valueOpt == null)
                return (FSharpOption<string>) null;
            string str = valueOpt.Value;
            return string.IsNullOrWhiteSpace(str) ? (FSharpOption<string>) null : FSharpOption<string>.Some(str.Trim());
        }

        internal static int FindIntValueOr(JsonArray elems, string idShort, int defVal)
        {
            FSharpOption<string> valueOpt = AasxPackageEngine.FindTrimmedElementValue(elems, idShort);
            if (valueOpt != null)
            {
                string s = valueOpt.Value;
                int result;
                // Invariant parse that allows only a sign and surrounding spaces. "+3" gives 3,
                // while "1.5", "1,000" and values beyond the int range fall back to defVal.
                return int.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingWhite, (IFormatProvider)System.Globalization.CultureInfo.InvariantCulture, out result) ? result : defVal;
            }
            return defVal;
        }

        /// <summary>
        /// Reads a flag. "true" in any case or "1" gives true, "false" in any case or "0" gives
        /// false, and anything else, such as "yes", gives defVal.
        /// </summary>
        internal static bool FindBoolValueOr(JsonArray elems, string idShort, bool defVal)
        {
            FSharpOption<string> valueOpt = AasxPackageEngine.FindTrimmedElementValue(elems, idShort);
            if (valueOpt != null)
            {
                string strA = valueOpt.Value;
                if (strA.Equals("true", StringComparison.OrdinalIgnoreCase) || string.Equals(strA, "1"))
                    return true;
                return strA.Equals("false", StringComparison.OrdinalIgnoreCase) || string.Equals(strA, "0") ? false : defVal;
            }
            return defVal;
        }

        /// <summary>
        /// Returns the element's own value array, the same node and not a copy, when present.
        /// Otherwise it returns a new detached empty array, so callers can always read Count and
        /// index safely.
        /// </summary>
        internal static JsonArray GetValueArrayOrEmpty(FSharpOption<JsonObject> eoOpt)
        {
            if (eoOpt != null)
            {
                JsonObject json = eoOpt.Value;
                if (json.ContainsKey("value") && json["value"] != null && json["value"] is JsonArray)
                    return json["value"].AsArray();
            }
            return new JsonArray();
        }

        /// <summary>
        /// Finds the index that follows a list key in a reference key chain. Keys are (type, value)
        /// pairs. For example, [("Submodel", id), ("SubmodelElementList", "Flows"),
        /// ("SubmodelElementCollection", "2")] with listIdShort "Flows" gives Some 2.
        /// </summary>
        internal static FSharpOption<int> FindListIndex(string listIdShort, FSharpList<Tuple<string, string>> keys)
        {
            Tuple<string, string>[] array = ((IEnumerable<Tuple<string, string>>)keys).ToArray<Tuple<string, string>>();
            FSharpOption<int> fsharpOption = (FSharpOption<int>)null;
            // The bound stops one short of the end because a list key needs a following key to
            // read the index from.
            for (int index = 0; index < array.Length - 1; ++index)
            {
                // Only the first list key with a usable index counts. If an earlier matching key
                // is followed by text that does not parse or by a negative number, later matches
                // are still tried. The idShort comparison is case-sensitive.
                if (fsharpOption == null && string.Equals(array[index].Item1, "SubmodelElementList") && string.Equals(array[index].Item2, listIdShort))
                {
                    int result;
                    if (int.TryParse(array[index + 1].Item2, NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingWhite, (IFormatProvider) System.Globalization.CultureInfo.InvariantCulture, out result))
                    {
                        int num = result;
                        if (num >= 0)
                        {
                            int value = num;
                            fsharpOption = FSharpOption<int>.Some(value);
                        }
                    }
                }
            }
            return fsharpOption;
        }

        /// <summary>
        /// Names work wIdx of a flow's Works array relative to where the reference sits. The name
        /// comes from the WorkName value, then displayName, then idShort, and a blank name gives
        /// None. The caller has already checked that wArr[wIdx] is an object, which AsObject relies
        /// on.
        /// </summary>
        internal static FSharpOption<string> BuildWorkPath(string currentSys, FSharpOption<string> currentFlowOpt, int wIdx, string targetSys, string flName, JsonArray wArr, Unit unitVar)
        {
            JsonObject o = ((JsonNode)wArr)[wIdx].AsObject();
            JsonArray arr = AasxPackageEngine.GetValueArrayOrEmpty(FSharpOption<JsonObject>.Some(o));
            FSharpOption<string> fsharpOption1 = AasxPackageEngine.FindTrimmedElementValue(arr, "WorkName");
            FSharpOption<string> fsharpOption2 = fsharpOption1 != null ? fsharpOption1 : AasxPackageEngine.TryGetDisplayName(o);
            FSharpOption<string> fsharpOption3 = fsharpOption2;
            string str = fsharpOption3 != null ? fsharpOption3.Value : AasxPackageEngine.GetJsonScalarAsString(o, "idShort");
            string name = str;
            if (string.IsNullOrWhiteSpace(name))
                return (FSharpOption<string>) null;
            // The SystemScope flow adds no flow segment: the work name is qualified only when the
            // target system differs.
            if (string.Equals(flName, "SystemScope"))
                return !string.Equals(targetSys, currentSys) ? FSharpOption<string>.Some(targetSys + "." + name) : FSharpOption<string>.Some(name);
            // For a named flow: same system and same current flow gives "W"; another system gives
            // "B.F2.W"; same system but another flow gives "F2.W". An absent currentFlowOpt never
            // equals Some(flName).
            return string.Equals(targetSys, currentSys) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(currentFlowOpt, FSharpOption<string>.Some(flName)) ? FSharpOption<string>.Some(name) : (!string.Equals(targetSys, currentSys) ? FSharpOption<string>.Some(targetSys + "." + flName + "." + name) : FSharpOption<string>.Some(flName + "." + name));
        }

        /// <summary>
        /// Looks up submodel smId and walks Flows[fIdx], then Works[wIdx]. Any unknown id,
        /// out-of-range index or non-object entry gives None. Indexes come from FindListIndex, so
        /// they are never negative.
        /// </summary>
        internal static FSharpOption<string> ResolveWorkReference(Dictionary<string, Tuple<string, JsonArray>> scdBySmId, string currentSys, FSharpOption<string> currentFlowOpt, int wIdx, string smId, int fIdx, Unit unitVar)
        {
            Tuple<string, JsonArray> tuple;
            if (!scdBySmId.TryGetValue(smId, out tuple))
                return (FSharpOption<string>) null;
            string key = tuple.Item1;
            JsonArray arr1 = AasxPackageEngine.GetValueArrayOrEmpty(AasxPackageEngine.FindElementByIdShort(tuple.Item2, "Flows"));
            // This bound check is needed because the JsonArray indexer throws for an out-of-range
            // index.
            if (fIdx >= ((JsonArray) arr1).Count)
                return (FSharpOption<string>) null;
            switch (((JsonNode)arr1)[fIdx])
            {
                case null:
                    return (FSharpOption<string>) null;
                case JsonObject _:
                    JsonObject o = ((JsonNode)arr1)[fIdx].AsObject();
                    JsonArray arr2 = AasxPackageEngine.GetValueArrayOrEmpty(FSharpOption<JsonObject>.Some(o));
                    FSharpOption<string> fsharpOption1 = AasxPackageEngine.FindTrimmedElementValue(arr2, "FlowName");
                    FSharpOption<string> fsharpOption2 = fsharpOption1 != null ? fsharpOption1 : AasxPackageEngine.TryGetDisplayName(o);
                    FSharpOption<string> fsharpOption3 = fsharpOption2;
                    // The flow name falls back from FlowName to displayName to idShort, and
                    // BuildWorkPath receives it as it is, even if blank.
                    string str = fsharpOption3 != null ? fsharpOption3.Value : AasxPackageEngine.GetJsonScalarAsString(o, "idShort");
                    JsonArray arr3 = AasxPackageEngine.GetValueArrayOrEmpty(AasxPackageEngine.FindElementByIdShort(arr2, "Works"));
                    if (wIdx >= ((JsonArray) arr3).Count)
                        return (FSharpOption<string>) null;
                    switch (((JsonNode)arr3)[wIdx])
                    {
                        case null:
                            return (FSharpOption<string>) null;
                        case JsonObject _:
                            return AasxPackageEngine.BuildWorkPath(currentSys, currentFlowOpt, wIdx, key, str, arr3, (Unit)null);
                        default:
                            return (FSharpOption<string>) null;
                    }
                default:
                    return (FSharpOption<string>) null;
            }
        }

        internal static FSharpOption<string> ResolveWorkFromKeys(Dictionary<string, Tuple<string, JsonArray>> scdBySmId, string currentSys, FSharpOption<string> currentFlowOpt, FSharpList<Tuple<string, string>> keys)
        {
            // Needs all three parts, the submodel id picked by SubmodelRefSelector plus the Flows
            // and Works indexes, or returns None.
            FSharpOption<string> fsharpOption = ListModule.TryPick<Tuple<string, string>, string>(AasxPackageEngine.SubmodelRefSelector.Instance, keys);
            FSharpOption<int> idx2Opt = AasxPackageEngine.FindListIndex("Flows", keys);
            FSharpOption<int> idx3Opt = AasxPackageEngine.FindListIndex("Works", keys);
            // ResolveWorkReference takes the work index before smId and the flow index last, so
            // the arguments here are not in key order.
            return fsharpOption == null || idx2Opt == null || idx3Opt == null ? (FSharpOption<string>) null : AasxPackageEngine.ResolveWorkReference(scdBySmId, currentSys, currentFlowOpt, idx3Opt.Value, fsharpOption.Value, idx2Opt.Value, (Unit)null);
        }

        /// <summary>
        /// Names API apiIdx of submodel smId as "System.ApiName", with the name falling back from
        /// ApiName to displayName to idShort. A blank name, unknown id, out-of-range index or
        /// non-object entry gives None.
        /// </summary>
        internal static FSharpOption<string> ResolveApiPath(Dictionary<string, Tuple<string, JsonArray>> scdBySmId, string smId, int apiIdx, Unit unitVar)
        {
            Tuple<string, JsonArray> tuple;
            if (!scdBySmId.TryGetValue(smId, out tuple))
                return (FSharpOption<string>) null;
            string item1 = tuple.Item1;
            JsonArray arr1 = AasxPackageEngine.GetValueArrayOrEmpty(AasxPackageEngine.FindElementByIdShort(tuple.Item2, "Apis"));
            if (apiIdx >= ((JsonArray) arr1).Count)
                return (FSharpOption<string>) null;
            switch (((JsonNode)arr1)[apiIdx])
            {
                case null:
                    return (FSharpOption<string>) null;
                case JsonObject _:
                    JsonObject o = ((JsonNode)arr1)[apiIdx].AsObject();
                    JsonArray arr2 = AasxPackageEngine.GetValueArrayOrEmpty(FSharpOption<JsonObject>.Some(o));
                    FSharpOption<string> fsharpOption1 = AasxPackageEngine.FindTrimmedElementValue(arr2, "ApiName");
                    FSharpOption<string> fsharpOption2 = fsharpOption1 != null ? fsharpOption1 : AasxPackageEngine.TryGetDisplayName(o);
                    FSharpOption<string> fsharpOption3 = fsharpOption2;
                    string str = fsharpOption3 != null ? fsharpOption3.Value : AasxPackageEngine.GetJsonScalarAsString(o, "idShort");
                    if (string.IsNullOrWhiteSpace(str))
                        return (FSharpOption<string>) null;
                    return FSharpOption<string>.Some(item1 + "." + str);
                default:
                    return (FSharpOption<string>) null;
            }
        }

        internal static FSharpOption<string> ResolveApiFromKeys(Dictionary<string, Tuple<string, JsonArray>> scdBySmId, FSharpList<Tuple<string, string>> keys)
        {
            // This resolver picks the submodel id with SubmodelKeySelector, which is not the
            // selector used for works. A missing id or missing Apis index gives None.
            FSharpOption<string> fsharpOption = ListModule.TryPick<Tuple<string, string>, string>(AasxPackageEngine.SubmodelKeySelector.Instance, keys);
            FSharpOption<int> idx2Opt = AasxPackageEngine.FindListIndex("Apis", keys);
            return fsharpOption == null || idx2Opt == null ? (FSharpOption<string>) null : AasxPackageEngine.ResolveApiPath(scdBySmId, fsharpOption.Value, idx2Opt.Value, (Unit)null);
        }

        /// <summary>
        /// Turns the index after the "Calls" list key into a suffix such as "#3" through F# printf
        /// "#%d". It gives None when the chain has no usable Calls index.
        /// </summary>
        internal static FSharpOption<string> FormatCallSuffix(FSharpList<Tuple<string, string>> keys)
        {
            FSharpOption<int> idxOpt = AasxPackageEngine.FindListIndex("Calls", keys);
            var printf = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>((PrintfFormat<FSharpFunc<int, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("#%d"));
            var formatter = (FSharpFunc<int, string>) new AasxPackageEngine.IntToStringForwarder(printf);
            return idxOpt == null ? (FSharpOption<string>) null : FSharpOption<string>.Some(formatter.Invoke(idxOpt.Value));
        }

        /// <summary>
        /// Gives the system, or the system plus flow, that a flow index points at. The caller must
        /// pass Some, because .Value on None throws. Any lookup failure degrades to the bare system
        /// name rather than None.
        /// </summary>
        internal static FSharpOption<string> ResolveFlowSystem(string targetSys, JsonArray smElems, FSharpOption<int> matchValue, Unit unitVar)
        {
            FSharpOption<int> fsharpOption = matchValue;
            int num = fsharpOption.Value;
            JsonArray arr1 = AasxPackageEngine.GetValueArrayOrEmpty(AasxPackageEngine.FindElementByIdShort(smElems, "Flows"));
            // An index past the end of Flows still yields the target system and not None.
            if (num >= ((JsonArray) arr1).Count)
                return FSharpOption<string>.Some(targetSys);
            switch (((JsonNode)arr1)[num])
            {
                case JsonObject _:
                    JsonObject o = ((JsonNode)arr1)[num].AsObject();
                    JsonArray arr2 = AasxPackageEngine.GetValueArrayOrEmpty(FSharpOption<JsonObject>.Some(o));
                    FSharpOption<string> fsharpOption1 = AasxPackageEngine.FindTrimmedElementValue(arr2, "FlowName");
                    FSharpOption<string> fsharpOption2 = fsharpOption1 != null ? fsharpOption1 : AasxPackageEngine.TryGetDisplayName(o);
                    FSharpOption<string> fsharpOption3 = fsharpOption2;
                    string str = fsharpOption3 != null ? fsharpOption3.Value : AasxPackageEngine.GetJsonScalarAsString(o, "idShort");
                    // The SystemScope flow or a blank name stays at system level; otherwise the
                    // result is "Sys.FlowName".
                    return string.Equals(str, "SystemScope") || string.IsNullOrWhiteSpace(str) ? FSharpOption<string>.Some(targetSys) : FSharpOption<string>.Some(targetSys + "." + str);
                default:
                    return FSharpOption<string>.Some(targetSys);
            }
        }

        /// <summary>
        /// Resolves the system a key chain refers to, using the submodel id picked by
        /// SubmodelPairSelector. It returns None only when no id is picked. An id not found in
        /// scdBySmId gives defaultSys.
        /// </summary>
        internal static FSharpOption<string> ResolveSystemFromKeys(Dictionary<string, Tuple<string, JsonArray>> scdBySmId, string defaultSys, FSharpList<Tuple<string, string>> keys)
        {
            FSharpOption<string> fsharpOption = ListModule.TryPick<Tuple<string, string>, string>(AasxPackageEngine.SubmodelPairSelector.Instance, keys);
            if (fsharpOption == null)
                return (FSharpOption<string>) null;
            string key = fsharpOption.Value;
            Tuple<string, JsonArray> tuple;
            if (!scdBySmId.TryGetValue(key, out tuple))
                return FSharpOption<string>.Some(defaultSys);
            string item1 = tuple.Item1;
            JsonArray item2 = tuple.Item2;
            FSharpOption<int> fsharpOption1 = AasxPackageEngine.FindListIndex("Flows", keys);
            // Without a Flows index the reference is to the submodel's system itself; with one,
            // ResolveFlowSystem may append the flow name.
            if (fsharpOption1 == null)
                return FSharpOption<string>.Some(item1);
            return AasxPackageEngine.ResolveFlowSystem(item1, item2, fsharpOption1, (Unit)null);
        }
    }
}
