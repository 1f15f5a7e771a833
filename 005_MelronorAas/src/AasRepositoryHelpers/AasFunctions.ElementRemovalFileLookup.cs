/*
 * Removes submodel elements from a JSON element tree by walking a path of idShort and index steps,
 * looks up package file entries in a map under several spellings of a path, places a source node
 * into a list of artifact nodes, and checks integer strings against XSD integer type ranges.
 * RemoveElementAtPath descends through nested "value" or "statements" arrays one step at a time.
 * At the last step it either hands an idShort to RemoveElementByIdShort or removes by index. Every
 * removal mutates the JsonArray it was given, so callers see the change in their own document.
 * Failures come back as an Error holding a (status code, error code, message) tuple instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Aas;

namespace AasRepositoryHelpers {
  internal static partial class AasFunctions {
    /// <summary>
    /// Scans the whole array and records the index of the first object whose idShort equals
    /// leafShort under ordinal, case-sensitive comparison. It then removes that one entry. If
    /// nothing matches, it returns a 404 whose message names the whole idShortPath and the
    /// submodel, not just the leaf.
    /// </summary>
    internal static FSharpResult<Unit, Tuple<int, string, string>> RemoveElementByIdShort(string smIdOrShort, string idShortPath, JsonArray arr, string leafShort, Unit unitVar) {
      int foundIndex = -1;
      for (int idx = 0; idx < arr.Count; idx += 1) {
        // Once a match is found the guard skips the remaining items, so with duplicate idShorts
        // only the earliest one is removed.
        if (foundIndex < 0) {
          JsonNode item = arr[idx];
          if (item != null) {
            // AsObject throws if a non-null entry is not a JSON object, for example a bare string
            // or number in the array.
            JsonObject obj = arr[idx].AsObject();
            // A missing or null idShort is treated as the empty string, so such entries can only
            // match an empty leafShort.
            string idShort = obj.ContainsKey("idShort") && obj["idShort"] != null ? obj["idShort"].GetValue<string>() : "";
            if (string.Equals(idShort, leafShort, StringComparison.Ordinal)) {
              foundIndex = idx;
            }
          }
        }
      }
      if (foundIndex >= 0) {
        // RemoveAt shifts every later element down by one, so indexes held elsewhere for this
        // array become stale.
        arr.RemoveAt(foundIndex);
        return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
      } else {
        int statusCode = 404;
        string errorCode = "AAS-E404_ELEMENT_NOT_FOUND";
        FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("AAS SubmodelElement \'%s\' not found in Submodel \'%s\'."));
        string message = FSharpFunc<string, string>.InvokeFast(new CurriedStringPairA(format), idShortPath, smIdOrShort);
        return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(statusCode, errorCode, message));
      }
    }
    /// <summary>
    /// Walks the path iteratively, replacing arr and remSteps on each pass instead of recursing.
    /// Choice1Of2 steps select a child by idShort and Choice2Of2 steps select one by position.
    /// Example: steps [Coll; 2] first find the object with idShort "Coll", switch arr to its
    /// "value" array, and then remove element 2 of that array.
    /// </summary>
    internal static FSharpResult<Unit, Tuple<int, string, string>> RemoveElementAtPath(string smIdOrShort, string idShortPath, JsonArray arr, FSharpList<FSharpChoice<string, int>> remSteps) {
      while (true) {
        // An F# list whose TailOrNull is null is the empty list, so an empty path is rejected as a
        // 400 before any lookup.
        if (remSteps.TailOrNull == null) {
          return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_ELEMENT_PATH", "Empty idShortPath."));
        }
        FSharpList<FSharpChoice<string, int>> restSteps = remSteps.TailOrNull;
        FSharpChoice<string, int> step = remSteps.HeadOrDefault;
        if (step is FSharpChoice<string, int>.Choice1Of2 identStep) {
          string ident = identStep.Item;
          // An empty rest list means this idShort is the final step, so removal is delegated and
          // no descent happens.
          if (restSteps.TailOrNull == null) {
            return RemoveElementByIdShort(smIdOrShort, idShortPath, arr, ident, null);
          }
          // TryPick returns the first element for which IdShortMatcher yields an object, or null
          // (None) when none does.
          FSharpOption<JsonObject> picked = SeqModule.TryPick<JsonNode, JsonObject>(new IdShortMatcher(ident), (IEnumerable<JsonNode>)arr);
          if (picked == null) {
            string errorCode = "AAS-E404_ELEMENT_NOT_FOUND";
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("AAS SubmodelElement \'%s\' not found in Submodel \'%s\'."));
            string message = FSharpFunc<string, string>.InvokeFast(new CurriedStringPairB(format), idShortPath, smIdOrShort);
            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(404, errorCode, message));
          }
          JsonObject itObj = picked.Value;
          // "value" is checked before "statements": an element that has both arrays is descended
          // through "value". A non-array "value" falls through to the "statements" check.
          if (itObj.ContainsKey("value") && itObj["value"] != null && itObj["value"] is JsonArray) {
            arr = itObj["value"].AsArray();
            remSteps = restSteps;
            continue;
          }
          if (itObj.ContainsKey("statements") && itObj["statements"] != null && itObj["statements"] is JsonArray) {
            arr = itObj["statements"].AsArray();
            remSteps = restSteps;
            continue;
          }
          // The element exists but holds neither child array, so the remaining path steps cannot
          // be followed; this is reported as a 400, not a 404.
          return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_NOT_COLLECTION", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("SubmodelElement \'%s\' is not a collection/list.")).Invoke(ident)));
        } else {
          int idx = ((FSharpChoice<string, int>.Choice2Of2)step).Item;
          // For a final index step only the bounds are checked: an index of 3 on a 3-element array
          // fails, and an index of 2 removes the last item, even if that slot holds null.
          if (restSteps.TailOrNull == null) {
            if (idx < 0 || idx >= arr.Count) {
              return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(404, "AAS-E404_ELEMENT_NOT_FOUND", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string>("SubmodelElement index [%d] out of range.")).Invoke(idx)));
            }
            arr.RemoveAt(idx);
            return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
          }
          // Intermediate index steps also reject a null slot, because AsObject is called on the
          // entry next.
          if (idx < 0 || idx >= arr.Count || arr[idx] == null) {
            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(404, "AAS-E404_ELEMENT_NOT_FOUND", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string>("SubmodelElement index [%d] out of range.")).Invoke(idx)));
          }
          JsonObject itObj = arr[idx].AsObject();
          if (itObj.ContainsKey("value") && itObj["value"] != null && itObj["value"] is JsonArray) {
            arr = itObj["value"].AsArray();
            remSteps = restSteps;
            continue;
          }
          if (itObj.ContainsKey("statements") && itObj["statements"] != null && itObj["statements"] is JsonArray) {
            arr = itObj["statements"].AsArray();
            remSteps = restSteps;
            continue;
          }
          return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_NOT_COLLECTION", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string>("SubmodelElement [%d] is not a collection/list.")).Invoke(idx)));
        }
      }
    }
    /// <summary>
    /// Linear scan of an F# list using ordinal string equality. The walk stops at the empty tail,
    /// so an empty list returns false, and a null smId matches only a null entry.
    /// </summary>
    internal static bool ContainsSmIdInList<T>(string smId, T e, FSharpList<string> items) {
      while (items.TailOrNull != null) {
        if (string.Equals(smId, items.HeadOrDefault)) {
          return true;
        }
        items = items.TailOrNull;
      }
      return false;
    }
    /// <summary>
    /// Tries the path as given, then with a leading slash. Example: "aasx/doc.pdf" is looked up
    /// first as itself and then as "/aasx/doc.pdf". The result is null (None) when neither key
    /// exists.
    /// </summary>
    internal static FSharpOption<Tuple<string, int, FSharpOption<byte[]>>> FindFileByNormPath(string normPath, FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>> filesMap) {
      FSharpOption<Tuple<string, int, FSharpOption<byte[]>>> option = MapModule.TryFind<string, Tuple<string, int, FSharpOption<byte[]>>>(normPath, filesMap);
      return option != null ? option : MapModule.TryFind<string, Tuple<string, int, FSharpOption<byte[]>>>("/" + normPath, filesMap);
    }
    internal static int ResolveItemIndex(string targetNorm, JsonNode item) {
      // A null item counts as zero; any other node is delegated to ResolveItemIndexInNode.
      return item == null ? 0 : ResolveItemIndexInNode(targetNorm, item);
    }
    /// <summary>
    /// Same linear ordinal scan as ContainsSmIdInList.
    /// </summary>
    internal static bool ContainsIdentifierInList<T>(string smId, T e, FSharpList<string> items) {
      while (items.TailOrNull != null) {
        if (string.Equals(smId, items.HeadOrDefault)) {
          return true;
        }
        items = items.TailOrNull;
      }
      return false;
    }
    internal static FSharpOption<Tuple<string, int, FSharpOption<byte[]>>> FindFileByRawPath(FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>> filesMap, string rawPath) {
      // Backslashes become forward slashes and all leading slashes are trimmed. Example:
      // "\\docs\\m.pdf" normalizes to "docs/m.pdf".
      string normPath = rawPath.Replace('\\', '/').TrimStart('/');
      // The raw key is tried first, so an exact map entry wins over any normalized form. The
      // normalized key comes second and its slash-prefixed form last.
      FSharpOption<Tuple<string, int, FSharpOption<byte[]>>> option = MapModule.TryFind<string, Tuple<string, int, FSharpOption<byte[]>>>(rawPath, filesMap);
      FSharpOption<Tuple<string, int, FSharpOption<byte[]>>> found = option != null ? option : MapModule.TryFind<string, Tuple<string, int, FSharpOption<byte[]>>>(normPath, filesMap);
      return found != null ? found : MapModule.TryFind<string, Tuple<string, int, FSharpOption<byte[]>>>("/" + normPath, filesMap);
    }
    /// <summary>
    /// Same linear ordinal scan as ContainsSmIdInList.
    /// </summary>
    internal static bool ContainsValueInList<T>(string value, T e, FSharpList<string> items) {
      while (items.TailOrNull != null) {
        if (string.Equals(value, items.HeadOrDefault)) {
          return true;
        }
        items = items.TailOrNull;
      }
      return false;
    }
    /// <summary>
    /// Same linear ordinal scan as ContainsSmIdInList.
    /// </summary>
    internal static bool ContainsStringInList<T>(string value, T e, FSharpList<string> items) {
      while (items.TailOrNull != null) {
        if (string.Equals(value, items.HeadOrDefault)) {
          return true;
        }
        items = items.TailOrNull;
      }
      return false;
    }
    /// <summary>
    /// First drops the nodes rejected by ExcludeCanonicalSourceFilter. It then inserts srcNode just
    /// before the first remaining node that ArtifactNameMatcher accepts against the four group
    /// names, or appends srcNode at the end if none is accepted. Example: with the filtered list
    /// [A; G; B] and G accepted at index 1, SplitAt gives [A] and [G; B], and the result is [A;
    /// srcNode; G; B].
    /// </summary>
    internal static FSharpList<AasElementNode> InsertIntoArtifactGroup(AasElementNode srcNode, FSharpList<AasElementNode> caCh) {
      FSharpList<AasElementNode> caNext = ListModule.Filter<AasElementNode>(ExcludeCanonicalSourceFilter.Instance, caCh);
      FSharpList<string> groupNames = FSharpList<string>.Cons("TwinInstances", FSharpList<string>.Cons("SourceAndTwinArtifacts", FSharpList<string>.Cons("RuntimeIrAndProofs", FSharpList<string>.Cons("PlcAndHmiDeliverables", FSharpList<string>.Empty))));
      // The group names are put in a set so the matcher can test membership without scanning the
      // list.
      FSharpSet<string> groupSet = new FSharpSet<string>(groupNames);
      FSharpOption<int> index = ListModule.TryFindIndex<AasElementNode>(new ArtifactNameMatcher(groupSet), caNext);
      if (index != null) {
        Tuple<FSharpList<AasElementNode>, FSharpList<AasElementNode>> parts = ListModule.SplitAt<AasElementNode>(index.Value, caNext);
        return ListModule.Append<AasElementNode>(parts.Item1, ListModule.Append<AasElementNode>(FSharpList<AasElementNode>.Cons(srcNode, FSharpList<AasElementNode>.Empty), parts.Item2));
      }
      return ListModule.Append<AasElementNode>(caNext, FSharpList<AasElementNode>.Cons(srcNode, FSharpList<AasElementNode>.Empty));
    }
    internal static FSharpList<AasElementNode> AppendControlArtifactsCollection(AasElementNode srcNode, FSharpList<AasElementNode> nodes) {
      // The flag is shared by reference with ControlArtifactsInjector, and its value after the Map
      // pass decides which branch runs. Map must therefore run fully before found.contents is
      // read.
      FSharpRef<bool> found = new FSharpRef<bool>(false);
      FSharpList<AasElementNode> nodes2 = ListModule.Map<AasElementNode, AasElementNode>(new ControlArtifactsInjector(srcNode, found), nodes);
      // When the flag is set the mapped list is returned unchanged in length; no new group is
      // added.
      if (found.contents) {
        return nodes2;
      } else {
        Microsoft.FSharp.Core.FSharpOption<string> value = FSharpOption<string>.Some("Control Model, Twin & PLC Artifacts");
        FSharpList<AasElementNode> children = FSharpList<AasElementNode>.Cons(srcNode, FSharpList<AasElementNode>.Empty);
        // Otherwise a new collection holding only srcNode is built, with its scoped idShort and
        // display value. It is appended after all existing nodes.
        AasElementNode group = AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("ControlArtifacts", "ControlArtifacts"), value, AasType2Model.ensureUniqueSiblings(children));
        return ListModule.Append<AasElementNode>(nodes2, FSharpList<AasElementNode>.Cons(group, FSharpList<AasElementNode>.Empty));
      }
    }
    /// <summary>
    /// Parses s as an integer with only a leading sign allowed under the invariant culture.
    /// Whitespace, decimal points, exponents and thousands separators therefore make the parse
    /// fail. Bounded types check both ends inclusively, half-bounded types check one end, and any
    /// other valueType accepts every parsed integer.
    /// </summary>
    internal static bool IsValueInXsdRange(string valueType, string s, Unit unitVar) {
      System.Numerics.BigInteger bi = new System.Numerics.BigInteger();
      // BigInteger avoids overflow, so a value such as "99999999999999999999" parses and is then
      // compared, instead of failing to parse as a long.
      bool success = System.Numerics.BigInteger.TryParse(s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out bi);
      // A failed parse returns false for every valueType, including ones not listed below. For
      // example, "abc" with "xs:string" is rejected.
      if (!success) {
        return false;
      }
      if (string.Equals(valueType, "xs:byte")) {
        if (LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(-128))) {
          return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(127));
        } else {
          return false;
        }
      } else if (string.Equals(valueType, "xs:short")) {
        if (LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(-32768))) {
          return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(32767));
        } else {
          return false;
        }
      } else if (string.Equals(valueType, "xs:int")) {
        if (LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(-2147483648L))) {
          return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(2147483647L));
        } else {
          return false;
        }
      } else if (string.Equals(valueType, "xs:long")) {
        if (LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(long.MinValue))) {
          return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(long.MaxValue));
        } else {
          return false;
        }
      } else if (string.Equals(valueType, "xs:unsignedByte")) {
        // Example: "256" as xs:unsignedByte passes the lower bound of 0 but exceeds 255, so the
        // result is false. "-0" parses to zero and passes.
        if (LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, System.Numerics.BigInteger.Zero)) {
          return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(255));
        } else {
          return false;
        }
      } else if (string.Equals(valueType, "xs:unsignedShort")) {
        if (LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, System.Numerics.BigInteger.Zero)) {
          return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(65535));
        } else {
          return false;
        }
      } else if (string.Equals(valueType, "xs:unsignedInt")) {
        if (LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, System.Numerics.BigInteger.Zero)) {
          return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(4294967295UL));
        } else {
          return false;
        }
      } else if (string.Equals(valueType, "xs:unsignedLong")) {
        if (LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, System.Numerics.BigInteger.Zero)) {
          return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, new System.Numerics.BigInteger(ulong.MaxValue));
        } else {
          return false;
        }
      } else if (string.Equals(valueType, "xs:positiveInteger")) {
        // xs:positiveInteger has no upper bound, so only the lower bound of 1 is checked and 0 is
        // rejected.
        return LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, System.Numerics.BigInteger.One);
      } else if (string.Equals(valueType, "xs:nonNegativeInteger")) {
        return LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic<System.Numerics.BigInteger>(bi, System.Numerics.BigInteger.Zero);
      } else if (string.Equals(valueType, "xs:negativeInteger")) {
        // xs:negativeInteger requires a value of at most -1, so 0 is rejected, while
        // xs:nonPositiveInteger below accepts 0.
        return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, System.Numerics.BigInteger.MinusOne);
      } else if (string.Equals(valueType, "xs:nonPositiveInteger")) {
        return LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<System.Numerics.BigInteger>(bi, System.Numerics.BigInteger.Zero);
      } else {
        // Any valueType not named above, including differently cased spellings because the
        // comparison is ordinal, is accepted once s parses as an integer.
        return true;
      }
    }
  }
}
