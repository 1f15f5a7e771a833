/*
 * Provides ordering, hashing and equality for the validation and staged-transaction records,
 * formats optional numbers, and edits submodel element trees. The comparison, hash and equality
 * helpers each return as soon as one field differs. ApplyElementUpdates appends a property for
 * each update whose name is not already among a document's structured elements.
 * PatchSubmodelElement walks a JSON element array one path step at a time and changes that array
 * in place. It returns either a deep copy of the node it wrote or an error triple of HTTP status,
 * error code and message.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Globalization;
using System.Net.Http;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;

namespace AasRepositoryHelpers {
internal static partial class AasFunctions {
  /// <summary>
  /// Orders two validations by flag4, flag5, flag6 and flag7, then by the message lists. flag1 to
  /// flag3 take no part in the order. Each flag uses bool.CompareTo, so false sorts before true: a
  /// validation whose flag4 is false and another whose flag4 is true give a negative result,
  /// whatever the later fields hold.
  /// </summary>
  internal static int CompareValidations(global::Melronor.Aas.AasStagingValidation @this, global::Melronor.Aas.AasStagingValidation obj, Unit unitVar) {
    int num0;
    IComparer comp0 = LanguagePrimitives.GenericComparer;
    bool leftFlag = @this.flag4;
    bool rightFlag = obj.flag4;
    num0 = (leftFlag.CompareTo(rightFlag));
    if (num0 < 0) {
      return num0;
    }
    else {
      if (num0 > 0) {
        return num0;
      }
      else {
        // comp0 is reset to the generic comparer before each field, but only the final
        // message-list comparison reads it.
        comp0 = LanguagePrimitives.GenericComparer;
        leftFlag = @this.flag5;
        rightFlag = obj.flag5;
        int num1 = (leftFlag.CompareTo(rightFlag));
        if (num1 < 0) {
          return num1;
        }
        else {
          if (num1 > 0) {
            return num1;
          }
          else {
            comp0 = LanguagePrimitives.GenericComparer;
            leftFlag = @this.flag6;
            rightFlag = obj.flag6;
            int num2 = (leftFlag.CompareTo(rightFlag));
            if (num2 < 0) {
              return num2;
            }
            else {
              if (num2 > 0) {
                return num2;
              }
              else {
                comp0 = LanguagePrimitives.GenericComparer;
                leftFlag = @this.flag7;
                rightFlag = obj.flag7;
                int num3 = (leftFlag.CompareTo(rightFlag));
                if (num3 < 0) {
                  return num3;
                }
                else {
                  if (num3 > 0) {
                    return num3;
                  }
                  else {
                    comp0 = LanguagePrimitives.GenericComparer;
                    // All four flags are equal, so the result is the list comparison, which
                    // compares the messages element by element with comp0.
                    FSharpList<string> leftMessages = @this.messages;
                    FSharpList<string> rightMessages = obj.messages;
                    return leftMessages.CompareTo(rightMessages, comp0);
                  }
                }
              }
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Same field order and early exits as CompareValidations. The only difference is that the
  /// message lists are compared with the caller's comparer instead of the generic one.
  /// </summary>
  internal static int CompareValidationsWithComparer(IComparer comp0, global::Melronor.Aas.AasStagingValidation @this, global::Melronor.Aas.AasStagingValidation objTemp, Unit unitVar) {
    bool leftFlag = false;
    bool rightFlag = false;
    int num4;
    leftFlag = @this.flag4;
    rightFlag = objTemp.flag4;
    num4 = (leftFlag.CompareTo(rightFlag));
    if (num4 < 0) {
      return num4;
    }
    else {
      if (num4 > 0) {
        return num4;
      }
      else {
        leftFlag = @this.flag5;
        rightFlag = objTemp.flag5;
        int num5 = (leftFlag.CompareTo(rightFlag));
        if (num5 < 0) {
          return num5;
        }
        else {
          if (num5 > 0) {
            return num5;
          }
          else {
            leftFlag = @this.flag6;
            rightFlag = objTemp.flag6;
            int num6 = (leftFlag.CompareTo(rightFlag));
            if (num6 < 0) {
              return num6;
            }
            else {
              if (num6 > 0) {
                return num6;
              }
              else {
                leftFlag = @this.flag7;
                rightFlag = objTemp.flag7;
                int num7 = (leftFlag.CompareTo(rightFlag));
                if (num7 < 0) {
                  return num7;
                }
                else {
                  if (num7 > 0) {
                    return num7;
                  }
                  else {
                    FSharpList<string> leftMessages = @this.messages;
                    FSharpList<string> rightMessages = objTemp.messages;
                    return leftMessages.CompareTo(rightMessages, comp0);
                  }
                }
              }
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Folds the message list and then flag7 down to flag1 into one int. Each step adds the field's
  /// contribution to the running hash shifted left by 6 plus the hash shifted right by 2, then adds
  /// the fixed constant. A true flag contributes 1 and a false flag 0. All seven flags are
  /// included, matching the fields ValidationsEqual checks.
  /// </summary>
  internal static int GetValidationHash(IEqualityComparer comp0, global::Melronor.Aas.AasStagingValidation @this, Unit unitVar) {
    int hash = 0;
    // The first step starts from 0, so this leaves the constant plus the message list's hash under
    // comp0.
    hash = -1640531527 + (@this.messages.GetHashCode(comp0) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + ((@this.flag7 ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + ((@this.flag6 ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + ((@this.flag5 ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + ((@this.flag4 ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + ((@this.flag3 ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + ((@this.flag2 ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    // flag1 is folded last. Reordering these lines changes every hash value, though equal records
    // still hash alike.
    return -1640531527 + ((@this.flag1 ? 1 : 0) + ((hash << 6) + (hash >> 2)));
  }
  internal static bool ValidationsEqual(global::Melronor.Aas.AasStagingValidation @this, global::Melronor.Aas.AasStagingValidation obj, IEqualityComparer comp0, Unit unitVar) {
    if (obj != null) {
      if (@this.flag1 == obj.flag1) {
        if (@this.flag2 == obj.flag2) {
          if (@this.flag3 == obj.flag3) {
            if (@this.flag4 == obj.flag4) {
              if (@this.flag5 == obj.flag5) {
                if (@this.flag6 == obj.flag6) {
                  if (@this.flag7 == obj.flag7) {
                    FSharpList<string> leftMessages = @this.messages;
                    FSharpList<string> rightMessages = obj.messages;
                    return leftMessages.Equals(rightMessages, comp0);
                  }
                }
              }
            }
          }
        }
      }
    }
    return false;
  }
  /// <summary>
  /// Compares two staged entries field by field and stops at the first mismatch. The order is:
  /// parsed submodels, raw shell JSON pairs, raw submodel JSON pairs, concept description pairs,
  /// the environment JSON option, the archive SHA-256 option, and finally the archive bytes option.
  /// </summary>
  internal static bool StagedTxEntriesEqual(global::Melronor.Aas.StagedTxEntry @this, global::Melronor.Aas.StagedTxEntry obj, IEqualityComparer comp0, Unit unitVar) {
    FSharpList<global::Melronor.Aas.AasSubmodelDoc> leftSubmodels = @this.Submodels;
    FSharpList<global::Melronor.Aas.AasSubmodelDoc> rightSubmodels = obj.Submodels;
    if (leftSubmodels.Equals(rightSubmodels, comp0)) {
      FSharpList<Tuple<string, string>> leftShells = @this.RawShellJsons;
      FSharpList<Tuple<string, string>> rightShells = obj.RawShellJsons;
      if (leftShells.Equals(rightShells, comp0)) {
        FSharpList<Tuple<string, string>> leftRawSubmodels = @this.RawSubmodelJsons;
        FSharpList<Tuple<string, string>> rightRawSubmodels = obj.RawSubmodelJsons;
        if (leftRawSubmodels.Equals(rightRawSubmodels, comp0)) {
          FSharpList<Tuple<string, string>> leftConcepts = @this.ConceptDescJsons;
          FSharpList<Tuple<string, string>> rightConcepts = obj.ConceptDescJsons;
          if (leftConcepts.Equals(rightConcepts, comp0)) {
            FSharpOption<string> leftEnvironment = @this.EnvironmentV3JsonOpt;
            FSharpOption<string> rightEnvironment = obj.EnvironmentV3JsonOpt;
            // The optional fields go through F# generic equality with comp0, so two None values
            // count as equal.
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp0, leftEnvironment, rightEnvironment)) {
              FSharpOption<string> leftSha = @this.AasxSha256Opt;
              FSharpOption<string> rightSha = obj.AasxSha256Opt;
              if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp0, leftSha, rightSha)) {
                FSharpOption<byte[]> leftBytes = @this.AasxBytesOpt;
                FSharpOption<byte[]> rightBytes = obj.AasxBytesOpt;
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<byte[]>>(comp0, leftBytes, rightBytes);
              }
            }
          }
        }
      }
    }
    return false;
  }
  /// <summary>
  /// Rounds a present, finite value to `digits` places and prints it with the invariant culture.
  /// None, NaN or an infinity gives "NOT_APPLICABLE". The format has one '#' per digit, with at
  /// least one, so trailing zeros are dropped. For example, 3.14159 with digits 2 rounds to 3.14
  /// and prints "3.14", while 2.0 prints "2". Math.Round throws for digits outside 0 to 15.
  /// </summary>
  internal static string FormatRoundedOptional(FSharpOption<double> vOpt, int digits) {
    // An F# None is null at runtime, so this test separates Some from None.
    if (vOpt != null) {
      FSharpOption<double> someValue = vOpt;
      if (double.IsFinite(someValue.Value)) {
        double v = someValue.Value;
        return Math.Round(v, digits).ToString("0." + new string('#', digits < 1 ? 1 : digits), (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
      }
    }
    return "NOT_APPLICABLE";
  }
  /// <summary>
  /// Adds a new node to the structured elements for each update key that the builder does not find
  /// among the existing names. Updates to elements that already exist produce no node here.
  /// </summary>
  internal static global::Melronor.Aas.AasSubmodelDoc ApplyElementUpdates(FSharpMap<string, string> updatedElements, global::Melronor.Aas.AasSubmodelDoc doc) {
    // Works on the synced document, so even when nothing is added the returned document is the
    // synced one, not the input.
    global::Melronor.Aas.AasSubmodelDoc doc1 = global::Melronor.Aas.AasType2Model.syncFlatPropsIntoStructured(doc);
    // The set holds one string per structured element, mapped through ElementNodeMapper, and
    // MissingPropertyBuilder checks update keys against it.
    FSharpSet<string> existing = new FSharpSet<string>(ListModule.Map<global::Melronor.Aas.AasElementNode, string>((FSharpFunc<global::Melronor.Aas.AasElementNode, string>)ElementNodeMapper.Instance, doc1.structuredElementsValue));
    // MapModule.ToList yields the pairs in ascending key order, so any appended nodes follow key
    // order. Choose keeps only the pairs for which the builder returns Some.
    FSharpList<global::Melronor.Aas.AasElementNode> newProps = ListModule.Choose<Tuple<string, string>, global::Melronor.Aas.AasElementNode>((FSharpFunc<Tuple<string, string>, FSharpOption<global::Melronor.Aas.AasElementNode>>)new MissingPropertyBuilder(existing), MapModule.ToList<string, string>(updatedElements));
    // An F# list is empty exactly when its tail is null.
    if (Operators.op_Equality(newProps.TailOrNull, null)) {
      return doc1;
    }
    else {
      // Copies every other field from doc1, including the flat elements, and puts the new nodes
      // after the existing structured elements.
      return new global::Melronor.Aas.AasSubmodelDoc(doc1.idValue, doc1.idShortValue, doc1.displayNameValue, doc1.semanticIdValue, doc1.summaryValue, doc1.elementsValue, Operators.op_Append<global::Melronor.Aas.AasElementNode>(doc1.structuredElementsValue, newProps));
    }
  }
  /// <summary>
  /// Linear ordinal search of xs1 for shId, written as a loop that steps down the list. An empty
  /// list, or reaching its end, gives false. The parameter e is passed along unchanged and is never
  /// read.
  /// </summary>
  internal static bool ContainsIdShort<T>(string shId, T e, FSharpList<string> xs1) {
    while (true) {
      if (Operators.op_Equality(xs1.TailOrNull, null)) {
        return false;
      }
      else {
        FSharpList<string> tlTemp = xs1;
        FSharpList<string> tempTail = tlTemp.TailOrNull;
        string head = tlTemp.HeadOrDefault;
        if (string.Equals(shId, head)) {
          return true;
        }
        else {
          string x = shId;
          T y = e;
          xs1 = tempTail;
          e = y;
          shId = x;
          continue;
        }
      }
    }
  }
  /// <summary>
  /// Same linear ordinal search as ContainsIdShort, here for smId. e is likewise carried and
  /// unused.
  /// </summary>
  internal static bool ContainsSubmodelId<T>(string smId, T e, FSharpList<string> xs1) {
    while (true) {
      if (Operators.op_Equality(xs1.TailOrNull, null)) {
        return false;
      }
      else {
        FSharpList<string> tlTemp = xs1;
        FSharpList<string> tempTail = tlTemp.TailOrNull;
        string head = tlTemp.HeadOrDefault;
        if (string.Equals(smId, head)) {
          return true;
        }
        else {
          string x = smId;
          T y = e;
          xs1 = tempTail;
          e = y;
          smId = x;
          continue;
        }
      }
    }
  }
  /// <summary>
  /// Walks remSteps through nested element arrays, starting at arr. A Choice1Of2 step names an
  /// element by idShort and a Choice2Of2 step selects one by position. The nodes along the path are
  /// changed in place. Each success returns a deep copy, so callers cannot change the tree through
  /// the result. Intermediate steps reassign arr and remSteps and loop again.
  /// </summary>
  internal static FSharpResult<JsonNode, Tuple<int, string, string>> PatchSubmodelElement(global::Melronor.Aas.TriPlaneAasRepository repository, JsonNode patchNode, bool valueOnlyPatch, bool rejectIfExists, JsonArray arr, FSharpList<FSharpChoice<string, int>> remSteps) {
    while (true) {
      // Only reached on the first pass, because each later pass begins with the non-empty rest of
      // the steps.
      if (Operators.op_Equality(remSteps.TailOrNull, null)) {
        return FSharpResult<JsonNode, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_ELEMENT_PATH", "Empty idShortPath."));
      }
      FSharpChoice<string, int> step = remSteps.HeadOrDefault;
      FSharpList<FSharpChoice<string, int>> rest = remSteps.TailOrNull;
      // isLast is true when no steps follow this one, that is, when rest is empty.
      bool isLast = Operators.op_Equality(rest.TailOrNull, null);
      if (step is FSharpChoice<string, int>.Choice2Of2) {
        int idx0 = ((FSharpChoice<string, int>.Choice2Of2)step).Item;
        // The index must fall within 0 to Count-1 and point at a non-null node. For example, index
        // 3 in a two-element array gives 404.
        if (!(idx0 >= 0 && idx0 < arr.Count && ((JsonNode)arr)[idx0] != null)) {
          return FSharpResult<JsonNode, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(404, "AAS-E404_SUBMODEL_ELEMENT_NOT_FOUND", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("SubmodelElement index [%d] out of range.")).Invoke(idx0)));
        }
        if (isLast) {
          // A value-only write sets "value" to a string. A JSON string patch is stored as its
          // text; any other JSON value, such as 42, is stored as its JSON text "42". Objects and
          // arrays are serialized with the repository's compact options. rejectIfExists is not
          // checked on index steps.
          if (valueOnlyPatch) {
            JsonObject w0 = ((JsonNode)arr)[idx0].AsObject();
            string valueJson;
            if (patchNode is JsonValue patchValue) {
              valueJson = patchValue.TryGetValue<string>(out string text) ? text : ((JsonNode)patchValue).ToJsonString();
            }
            else {
              valueJson = patchNode.ToJsonString(repository.compactJsonOpts);
            }
            ((JsonNode)w0)["value"] = (JsonNode)JsonValue.Create(valueJson);
            return FSharpResult<JsonNode, Tuple<int, string, string>>.NewOk(((JsonNode)w0).DeepClone());
          }
          // A full replacement stores a copy of the patch object, so later changes to the caller's
          // node do not reach the tree.
          if (patchNode is JsonObject replacement) {
            ((JsonNode)arr)[idx0] = ((JsonNode)replacement).DeepClone();
            return FSharpResult<JsonNode, Tuple<int, string, string>>.NewOk(((JsonNode)arr)[idx0].DeepClone());
          }
          return FSharpResult<JsonNode, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_PATCH_PAYLOAD", "SubmodelElement replacement requires a JSON object."));
        }
        // AsObject throws InvalidOperationException when the element is not a JSON object. An
        // intermediate index step can only descend into a "value" that is already an array.
        JsonObject obj0 = ((JsonNode)arr)[idx0].AsObject();
        if (obj0.ContainsKey("value") && ((JsonNode)obj0)["value"] != null && ((JsonNode)obj0)["value"] is JsonArray) {
          arr = ((JsonNode)obj0)["value"].AsArray();
          remSteps = rest;
          continue;
        }
        return FSharpResult<JsonNode, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_NOT_COLLECTION", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("SubmodelElement [%d] is not a collection/list.")).Invoke(idx0)));
      }
      // Any step that is not an index is a name step.
      string name = ((FSharpChoice<string, int>.Choice1Of2)step).Item;
      if (isLast) {
        int foundIndex = -1;
        // The scan does not stop at the first hit, so with duplicate idShorts the last match wins.
        // An element without idShort is read as "" and cannot match a non-empty name. GetValue
        // throws if idShort is not a string.
        for (int i0 = 0; i0 < arr.Count; i0++) {
          if (((JsonNode)arr)[i0] != null) {
            JsonObject node = ((JsonNode)arr)[i0].AsObject();
            string val;
            if (node.ContainsKey("idShort") && ((JsonNode)node)["idShort"] != null) {
              val = ((JsonNode)node)["idShort"].GetValue<string>();
            }
            else {
              val = "";
            }
            if (string.Equals(val, name, StringComparison.Ordinal)) {
              foundIndex = i0;
            }
          }
        }
        // 409 is returned only when the caller asked for creation-only semantics and a match
        // exists.
        if (rejectIfExists && foundIndex >= 0) {
          return FSharpResult<JsonNode, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(409, "AAS-E409_SUBMODEL_ELEMENT_EXISTS", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("SubmodelElement '%s' already exists.")).Invoke(name)));
        }
        if (valueOnlyPatch) {
          string valueJson;
          if (patchNode is JsonValue patchValue) {
            valueJson = patchValue.TryGetValue<string>(out string text) ? text : ((JsonNode)patchValue).ToJsonString();
          }
          else {
            valueJson = patchNode.ToJsonString(repository.compactJsonOpts);
          }
          // Updates the matched element's value. Otherwise a new string-typed Property named by
          // the step is appended to the end.
          if (foundIndex >= 0) {
            JsonObject w0 = ((JsonNode)arr)[foundIndex].AsObject();
            ((JsonNode)w0)["value"] = (JsonNode)JsonValue.Create(valueJson);
            return FSharpResult<JsonNode, Tuple<int, string, string>>.NewOk(((JsonNode)w0).DeepClone());
          }
          JsonObject prop = new JsonObject();
          ((JsonNode)prop)["modelType"] = (JsonNode)JsonValue.Create("Property");
          ((JsonNode)prop)["idShort"] = (JsonNode)JsonValue.Create(name);
          ((JsonNode)prop)["valueType"] = (JsonNode)JsonValue.Create("xs:string");
          ((JsonNode)prop)["value"] = (JsonNode)JsonValue.Create(valueJson);
          arr.Add((JsonNode)prop);
          return FSharpResult<JsonNode, Tuple<int, string, string>>.NewOk(((JsonNode)prop).DeepClone());
        }
        // Starts from a copy of the patch, so the tree never shares nodes with the caller.
        if (patchNode is JsonObject jo) {
          JsonObject merged = ((JsonNode)jo).DeepClone().AsObject();
          // A missing or null modelType defaults to Property.
          if (!merged.ContainsKey("modelType") || ((JsonNode)merged)["modelType"] == null) {
            ((JsonNode)merged)["modelType"] = (JsonNode)JsonValue.Create("Property");
          }
          // A collection whose value is null or an empty array has "value" removed. GetValue
          // throws here if modelType is not a string.
          if (string.Equals(((JsonNode)merged)["modelType"].GetValue<string>(), "SubmodelElementCollection") && merged.ContainsKey("value") && (((JsonNode)merged)["value"] == null || ((JsonNode)merged)["value"] is JsonArray && ((JsonNode)merged)["value"].AsArray().Count == 0)) {
            merged.Remove("value");
          }
          ((JsonNode)merged)["idShort"] = (JsonNode)JsonValue.Create(name);
          // The step name always overrides any idShort in the body. An existing match is replaced
          // in its position; otherwise the element is appended.
          if (foundIndex >= 0) {
            ((JsonNode)arr)[foundIndex] = (JsonNode)merged;
          }
          else {
            arr.Add((JsonNode)merged);
          }
          // The stored node is merged itself, so the result is a copy of it.
          return FSharpResult<JsonNode, Tuple<int, string, string>>.NewOk(((JsonNode)merged).DeepClone());
        }
        return FSharpResult<JsonNode, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_PATCH_PAYLOAD", "Full SubmodelElement PUT/PATCH requires a JSON object (or use /$value)."));
      }
      // As on the last step, duplicates resolve to the last match.
      FSharpOption<JsonObject> found = null;
      for (int i1 = 0; i1 < arr.Count; i1++) {
        if (((JsonNode)arr)[i1] != null) {
          JsonObject node = ((JsonNode)arr)[i1].AsObject();
          string val;
          if (node.ContainsKey("idShort") && ((JsonNode)node)["idShort"] != null) {
            val = ((JsonNode)node)["idShort"].GetValue<string>();
          }
          else {
            val = "";
          }
          if (string.Equals(val, name, StringComparison.Ordinal)) {
            found = FSharpOption<JsonObject>.Some(node);
          }
        }
      }
      JsonObject con1;
      // A missing intermediate name is created as an empty SubmodelElementCollection and appended,
      // so writing to a deep path builds its missing parents. This happens before any later step
      // can fail, so an error further down still leaves these new collections in the tree.
      if (found != null) {
        con1 = found.Value;
      }
      else {
        JsonObject con0 = new JsonObject();
        ((JsonNode)con0)["modelType"] = (JsonNode)JsonValue.Create("SubmodelElementCollection");
        ((JsonNode)con0)["idShort"] = (JsonNode)JsonValue.Create(name);
        ((JsonNode)con0)["value"] = (JsonNode)new JsonArray();
        arr.Add((JsonNode)con0);
        con1 = con0;
      }
      JsonArray childArray;
      // A matched element with a missing or null "value" gets an empty array there; any other
      // non-array value is reported as not a collection.
      if (con1.ContainsKey("value") && ((JsonNode)con1)["value"] != null && ((JsonNode)con1)["value"] is JsonArray) {
        childArray = ((JsonNode)con1)["value"].AsArray();
      }
      else if (con1.ContainsKey("value") && ((JsonNode)con1)["value"] != null) {
        return FSharpResult<JsonNode, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_NOT_COLLECTION", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("SubmodelElement '%s' is not a collection/list.")).Invoke(name)));
      }
      else {
        JsonArray ja0 = new JsonArray();
        ((JsonNode)con1)["value"] = (JsonNode)ja0;
        childArray = ja0;
      }
      // Move one level down and process the remaining steps against the child array.
      remSteps = rest;
      arr = childArray;
    }
  }
}
}
