/*
 * Routes an HTTP read for one submodel, optionally narrowed to a dotted element path and a
 * modifier, to the response it should produce. HandleSubmodelRequest decodes the route id first.
 * It sends an empty path, or a path that is only a modifier token, to
 * aasRepoHandleGetSubmodelElements. Otherwise it splits off a trailing modifier, validates the
 * level and extent query options for that modifier, applies the sensitive-key check and the access
 * policy, and then looks up the element and shapes it per modifier. Every failure along the way
 * becomes a JSON error body from BuildErrorResponse written by WriteJsonResponse.
 * ParseIdentifierQuery and DecodeIdentifiers turn comma-separated query values into identifier
 * lists, decoding strictly or leniently.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostProgram {
  /// <summary>
  /// Each path through this method ends in exactly one call: WriteJsonResponse, WriteBinaryContent
  /// or aasRepoHandleGetSubmodelElements. The order is fixed: route id, then modifier split, then
  /// query options, then the sensitivity and policy checks, then the element lookup. Moving the
  /// policy checks after the lookup would let element data be fetched for a denied request.
  /// </summary>
  internal static Task
    HandleSubmodelRequest(
    string defaultChannel,
    HostStateModule.HostState state,
    FSharpSet<string> sensitiveAasSourceKeysLower,
    HttpContext ctx
  ) {
    // Stays null, so every JsonObject, JsonArray and JsonValue built below uses default node
    // options.
    JsonNodeOptions? nodeOptions = null;

    // A bad route id ends the request with 400, carrying the (code, message) pair from
    // GetDecodedRouteId, before the idShortPath route value is read.
    FSharpResult<string, Tuple<string, string>> idResult =
      GetDecodedRouteId(state, "submodelId", ctx);

    JsonObject errorBody;

    if (idResult.Tag == FSharpResult<string, Tuple<string, string>>.Tags.Error) {
      errorBody =
        BuildErrorResponse(idResult.ErrorValue.Item1, idResult.ErrorValue.Item2);

      return
        WriteJsonResponse(
          defaultChannel,
          state,
          400,
          errorBody.ToJsonString(HostSerializers.jsonOptions),
          ctx
        );
    }

    // Passed unchanged to the element and attachment lookups. The policy lookup and the $reference
    // submodel key pass it through decodeIdtaIdentifier first.
    string submodelId = idResult.ResultValue;

    // A missing or null route value becomes "", which the next check treats as a request for the
    // whole submodel.
    string idShortPath =
      ctx.Request.RouteValues.TryGetValue("idShortPath", out object? routeValue)
      && routeValue != null
        ? routeValue.ToString()
        : "";

    // With no element path there is no modifier, and the null option is passed as F# None.
    if (string.IsNullOrWhiteSpace(idShortPath))
      return
        aasRepoHandleGetSubmodelElements(defaultChannel, state, sensitiveAasSourceKeysLower, null, ctx);

    // A path made only of a modifier token, matched case-insensitively, applies to the submodel
    // itself. The handler always receives the lowercase canonical token. None of these four
    // branches reaches ParseQueryOptions here.
    if (idShortPath.Equals("$metadata", StringComparison.OrdinalIgnoreCase))
      return
        aasRepoHandleGetSubmodelElements(
          defaultChannel,
          state,
          sensitiveAasSourceKeysLower,
          FSharpOption<string>.Some("$metadata"),
          ctx
        );

    if (idShortPath.Equals("$value", StringComparison.OrdinalIgnoreCase))
      return
        aasRepoHandleGetSubmodelElements(
          defaultChannel,
          state,
          sensitiveAasSourceKeysLower,
          FSharpOption<string>.Some("$value"),
          ctx
        );

    if (idShortPath.Equals("$reference", StringComparison.OrdinalIgnoreCase))
      return
        aasRepoHandleGetSubmodelElements(
          defaultChannel,
          state,
          sensitiveAasSourceKeysLower,
          FSharpOption<string>.Some("$reference"),
          ctx
        );

    if (idShortPath.Equals("$path", StringComparison.OrdinalIgnoreCase))
      return
        aasRepoHandleGetSubmodelElements(
          defaultChannel,
          state,
          sensitiveAasSourceKeysLower,
          FSharpOption<string>.Some("$path"),
          ctx
        );

    // modifier and elementPath are always assigned together by the chain below. A null modifier is
    // F# None.
    FSharpOption<string>? modifier;

    string elementPath;

    // Each Substring drops exactly the suffix length, slash included. For example, "a.b/$value"
    // has 10 characters; removing the 7 characters of "/$value" leaves "a.b".
    if (idShortPath.EndsWith("/$value", StringComparison.OrdinalIgnoreCase)) {
      modifier = FSharpOption<string>.Some("$value");

      elementPath = idShortPath.Substring(0, idShortPath.Length - 7);
    }
    else if (
      idShortPath.EndsWith("/$metadata", StringComparison.OrdinalIgnoreCase)
    ) {
      modifier = FSharpOption<string>.Some("$metadata");

      elementPath = idShortPath.Substring(0, idShortPath.Length - 10);
    }
    else if (
      idShortPath.EndsWith("/$reference", StringComparison.OrdinalIgnoreCase)
    ) {
      modifier = FSharpOption<string>.Some("$reference");

      elementPath = idShortPath.Substring(0, idShortPath.Length - 11);
    }
    else if (
      idShortPath.EndsWith("/$path", StringComparison.OrdinalIgnoreCase)
    ) {
      modifier = FSharpOption<string>.Some("$path");

      elementPath = idShortPath.Substring(0, idShortPath.Length - 6);
    }
    else if (
      idShortPath.EndsWith("/attachment", StringComparison.OrdinalIgnoreCase)
    ) {
      // The attachment suffix has no "$". It is 11 characters long, the same as "/$reference".
      modifier = FSharpOption<string>.Some("attachment");

      elementPath = idShortPath.Substring(0, idShortPath.Length - 11);
    }
    else if (
      ctx.Request.Query.ContainsKey("content")
      && ctx.Request.Query["content"].ToString()
        .Equals("value", StringComparison.OrdinalIgnoreCase)
    ) {
      modifier = FSharpOption<string>.Some("$value");

      elementPath = idShortPath;
    }
    else {
      modifier = null;

      elementPath = idShortPath;
    }

    // Level is allowed for None, $value, $path and $metadata. It is refused for $reference and
    // attachment.
    bool levelAllowed;

    if (
      modifier == null
      || LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<
        FSharpOption<string>
      >(
        modifier,
        FSharpOption<string>.Some("$value")
      )
      || LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<
        FSharpOption<string>
      >(
        modifier,
        FSharpOption<string>.Some("$path")
      )
    )
      levelAllowed = true;

    else
      levelAllowed =
        LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<
          FSharpOption<string>
        >(
          modifier,
          FSharpOption<string>.Some("$metadata")
        );

    // Extent is allowed only for None and $value.
    bool extentAllowed;

    if (modifier == null)
      extentAllowed = true;

    else
      extentAllowed =
        LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<
          FSharpOption<string>
        >(
          modifier,
          FSharpOption<string>.Some("$value")
        );

    // Only Item3 (level) and Item4 (extent) of the parsed options are used in this method. A parse
    // error, including an option that is not allowed for this modifier, ends the request with 400.
    FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>> queryResult =
      ParseQueryOptions(state, ctx, levelAllowed, extentAllowed);

    if (queryResult.Tag == FSharpResult<Tuple<FSharpOption<int>, FSharpOption<string>, string, string>, Tuple<string, string>>.Tags.Error) {
      errorBody =
        BuildErrorResponse(
          queryResult.ErrorValue.Item1,
          queryResult.ErrorValue.Item2
        );

      return
        WriteJsonResponse(
          defaultChannel,
          state,
          400,
          errorBody.ToJsonString(HostSerializers.jsonOptions),
          ctx
        );
    }

    string level = queryResult.ResultValue.Item3;

    string extent = queryResult.ResultValue.Item4;

    // The path is checked one segment at a time. For example, "a.b.c" tests "a", "b" and "c"
    // against the lowercase key set. The loop stops at the first sensitive segment.
    string[] segments = elementPath.Split('.');

    bool touchesSensitiveKey = false;

    int index = 0;

    while (!touchesSensitiveKey && index < segments.Length) {
      touchesSensitiveKey =
        IsSensitiveAasSourceKey(sensitiveAasSourceKeysLower, segments[index]);

      index = index + 1;
    }

    FSharpOption<Tuple<int, string, string>>? denial;

    // A sensitive segment without delegated-read authorization gives 403 before the submodel is
    // fetched. Otherwise the submodel is loaded only to run CheckAccessPolicy on it. If the
    // submodel is missing there is no denial, and the later element lookup reports 404 instead.
    if (touchesSensitiveKey && !IsDelegatedReadAuthorized(ctx))
      denial =
        FSharpOption<Tuple<int, string, string>>.Some(
          new Tuple<int, string, string>(
            403,
            "AAS-E403_POLICY_DENIED",
            "Source reconstruction elements require verified owner credentials."
          )
        );

    else {
      string decodedId = state.decodeIdtaIdentifier(submodelId);

      FSharpOption<Tuple<JsonObject, string>>? submodel =
        state.aasRepo.TryGetSubmodelIdtaWithEtag(decodedId, true);

      denial =
        submodel == null
          ? null
          : CheckAccessPolicy(submodel.Value.Item1, ctx);
    }

    // denial carries (status, error code, message) in that order.
    if (denial != null) {
      errorBody = BuildErrorResponse(denial.Value.Item2, denial.Value.Item3);

      return
        WriteJsonResponse(
          defaultChannel,
          state,
          denial.Value.Item1,
          errorBody.ToJsonString(HostSerializers.jsonOptions),
          ctx
        );
    }

    // These locals are shared by the modifier branches below. Each branch assigns them before use
    // and always returns.
    FSharpOption<JsonNode?>? match;

    FSharpFunc<string, FSharpFunc<string, string>> notFoundFormat;

    string message;

    // The attachment bytes are read by path directly, with no JSON element lookup. On success, the
    // Ok tuple's items are passed to WriteBinaryContent in the order Item3, Item2, Item1. On
    // failure, the Error tuple supplies its own status, code and message.
    if (modifier != null && string.Equals(modifier.Value, "attachment")) {
      FSharpResult<Tuple<byte[], string, string>, Tuple<int, string, string>> attachment =
        state.aasRepo.TryReadAttachmentBytes(submodelId, elementPath);

      if (attachment.Tag == FSharpResult<Tuple<byte[], string, string>, Tuple<int, string, string>>.Tags.Ok)
        return
          WriteBinaryContent(
            defaultChannel,
            state,
            true,
            attachment.ResultValue.Item3,
            attachment.ResultValue.Item2,
            attachment.ResultValue.Item1,
            ctx
          );

      errorBody =
        BuildErrorResponse(
          attachment.ErrorValue.Item2,
          attachment.ErrorValue.Item3
        );

      return
        WriteJsonResponse(
          defaultChannel,
          state,
          attachment.ErrorValue.Item1,
          errorBody.ToJsonString(HostSerializers.jsonOptions),
          ctx
        );
    }

    // The lookup runs with false as its third argument. Only a JSON object counts as a match, so a
    // scalar or array result gets the same 404 as a missing element.
    if (modifier != null && string.Equals(modifier.Value, "$metadata")) {
      match =
        state.TryGetSubmodelElementByPathJson(submodelId, elementPath, false);

      if (match != null && match.Value is JsonObject element) {
        JsonObject redacted =
          RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, element);

        string modelType = GetStringValue(redacted, "modelType");

        // The element exists, but these two model types reject $metadata with 400 instead of
        // returning data.
        if (
          string.Equals(modelType, "Capability")
          || string.Equals(modelType, "Operation")
        ) {
          message =
            PrintfModule.PrintFormatToStringThen(
              (PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("$metadata is not supported on %s.")
            ).Invoke(modelType);

          errorBody = BuildErrorResponse("AAS-E400_UNSUPPORTED_MODIFIER", message);

          return
            WriteJsonResponse(
              defaultChannel,
              state,
              400,
              errorBody.ToJsonString(HostSerializers.jsonOptions),
              ctx
            );
        }

        // The metadata body is the redacted element passed through ToValueOnlyElement.
        return
          WriteJsonResponse(
            defaultChannel,
            state,
            200,
            ToValueOnlyElement(redacted).ToJsonString(HostSerializers.jsonOptions),
            ctx
          );
      }

      // The two %s placeholders receive elementPath and submodelId. The same not-found message and
      // 404 are repeated at the end of every modifier branch.
      notFoundFormat =
        PrintfModule.PrintFormatToStringThen(
          (PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("AAS SubmodelElement '%s' not found in Submodel '%s'.")
        );

      message =
        FSharpFunc<string, string>.InvokeFast<string>(
          new CurriedStringComposer(
            notFoundFormat
          ),
          elementPath,
          submodelId
        );

      errorBody = BuildErrorResponse("AAS-E404_ELEMENT_NOT_FOUND", message);

      return
        WriteJsonResponse(
          defaultChannel,
          state,
          404,
          errorBody.ToJsonString(HostSerializers.jsonOptions),
          ctx
        );
    }

    // Builds a ModelReference with two keys: the decoded submodel id, then the element's modelType
    // and idShort. Only the final element's idShort appears, so for "a.b" the second key names b
    // and nothing names a.
    if (modifier != null && string.Equals(modifier.Value, "$reference")) {
      match =
        state.TryGetSubmodelElementByPathJson(submodelId, elementPath, false);

      if (match != null && match.Value is JsonObject element) {
        JsonObject reference =
          new JsonObject(
            nodeOptions
          );

        ((JsonNode) reference)["type"] =
          JsonValue.Create(
            "ModelReference",
            nodeOptions
          );

        JsonArray keys =
          new JsonArray(
            nodeOptions
          );

        JsonObject submodelKey =
          new JsonObject(
            nodeOptions
          );

        ((JsonNode) submodelKey)["type"] =
          JsonValue.Create(
            "Submodel",
            nodeOptions
          );

        ((JsonNode) submodelKey)["value"] =
          JsonValue.Create(
            state.decodeIdtaIdentifier(submodelId),
            nodeOptions
          );

        keys.Add((JsonNode) submodelKey);

        JsonObject elementKey =
          new JsonObject(
            nodeOptions
          );

        ((JsonNode) elementKey)["type"] =
          JsonValue.Create(
            GetStringValue(element, "modelType"),
            nodeOptions
          );

        ((JsonNode) elementKey)["value"] =
          JsonValue.Create(
            GetStringValue(element, "idShort"),
            nodeOptions
          );

        keys.Add((JsonNode) elementKey);

        ((JsonNode) reference)["keys"] = (JsonNode) keys;

        return
          WriteJsonResponse(
            defaultChannel,
            state,
            200,
            ((JsonNode) reference).ToJsonString(HostSerializers.jsonOptions),
            ctx
          );
      }

      notFoundFormat =
        PrintfModule.PrintFormatToStringThen(
          (PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("AAS SubmodelElement '%s' not found in Submodel '%s'.")
        );

      message =
        FSharpFunc<string, string>.InvokeFast<string>(
          new CurriedStringFunction3(
            notFoundFormat
          ),
          elementPath,
          submodelId
        );

      errorBody = BuildErrorResponse("AAS-E404_ELEMENT_NOT_FOUND", message);

      return
        WriteJsonResponse(
          defaultChannel,
          state,
          404,
          errorBody.ToJsonString(HostSerializers.jsonOptions),
          ctx
        );
    }

    // $path lists the paths inside a container element. The element is redacted before its
    // modelType and children are read, so only the children that survive redaction contribute
    // paths.
    if (modifier != null && string.Equals(modifier.Value, "$path")) {
      match =
        state.TryGetSubmodelElementByPathJson(submodelId, elementPath, false);

      if (match != null && match.Value is JsonObject element) {
        JsonObject redacted =
          RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, element);

        string modelType = GetStringValue(redacted, "modelType");

        // Any type outside these four containers gets 400, even though the element was found.
        if (
          !string.Equals(modelType, "SubmodelElementCollection")
          && !string.Equals(modelType, "SubmodelElementList")
          && !string.Equals(modelType, "Entity")
          && !string.Equals(modelType, "AnnotatedRelationshipElement")
        ) {
          message =
            PrintfModule.PrintFormatToStringThen(
              (PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("$path is only supported on container SubmodelElements (got %s).")
            ).Invoke(modelType);

          errorBody = BuildErrorResponse("AAS-E400_UNSUPPORTED_MODIFIER", message);

          return
            WriteJsonResponse(
              defaultChannel,
              state,
              400,
              errorBody.ToJsonString(HostSerializers.jsonOptions),
              ctx
            );
        }

        // Children come from the first of value, statements or annotations that holds an array.
        // Otherwise an empty array is used, which yields only the element's own path.
        JsonArray children;

        if (redacted.ContainsKey("value")
          && ((JsonNode) redacted)["value"] is JsonArray)
          children = ((JsonNode) redacted)["value"]!.AsArray();

        else if (redacted.ContainsKey("statements")
          && ((JsonNode) redacted)["statements"] is JsonArray)
          children = ((JsonNode) redacted)["statements"]!.AsArray();

        else if (redacted.ContainsKey("annotations")
          && ((JsonNode) redacted)["annotations"] is JsonArray)
          children = ((JsonNode) redacted)["annotations"]!.AsArray();

        else
          children =
            new JsonArray(
              nodeOptions
            );

        // The element's own path is always first, followed by the descendant paths from CollectElementPaths for
        // the requested level.
        FSharpList<string> paths =
          FSharpList<string>.Cons(
            elementPath,
            CollectElementPaths(elementPath, level, children)
          );

        JsonArray pathArray =
          new JsonArray(
            nodeOptions
          );

        // An F# list ends in an empty node whose TailOrNull is null. Looping while next is
        // non-null therefore visits every real item, including the head, in order.
        FSharpList<string> current = paths;

        FSharpList<string> next = current.TailOrNull;

        while (next != null) {
          string path = current.HeadOrDefault;

          pathArray.Add(
            JsonValue.Create(
              path,
              nodeOptions
            )
          );

          current = next;

          next = current.TailOrNull;
        }

        return
          WriteJsonResponse(
            defaultChannel,
            state,
            200,
            ((JsonNode) pathArray).ToJsonString(HostSerializers.jsonOptions),
            ctx
          );
      }

      notFoundFormat =
        PrintfModule.PrintFormatToStringThen(
          (PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("AAS SubmodelElement '%s' not found in Submodel '%s'.")
        );

      message =
        FSharpFunc<string, string>.InvokeFast<string>(
          new CurriedStringPairClosure1(
            notFoundFormat
          ),
          elementPath,
          submodelId
        );

      errorBody = BuildErrorResponse("AAS-E404_ELEMENT_NOT_FOUND", message);

      return
        WriteJsonResponse(
          defaultChannel,
          state,
          404,
          errorBody.ToJsonString(HostSerializers.jsonOptions),
          ctx
        );
    }

    // This is the only lookup in the method that passes true as the third argument. Any non-null
    // match is accepted, scalars included.
    if (modifier != null && string.Equals(modifier.Value, "$value")) {
      match =
        state.TryGetSubmodelElementByPathJson(
          submodelId,
          elementPath,
          true
        );

      if (match != null) {
        JsonNode? redactedValue =
          RedactSensitiveNode(sensitiveAasSourceKeysLower, ctx, match.Value);

        // Only scalar results can be wrapped. Objects and arrays are written exactly as redacted.
        if (
          !(redactedValue is JsonObject) && !(redactedValue is JsonArray)
        ) {
          // Wrapping happens when level or extent appears in the query, or otherwise when
          // IsStrictIdRequest holds.
          bool wrapValue =
            ctx.Request.Query.ContainsKey("level")
            || ctx.Request.Query.ContainsKey("extent")
              ? true
              : IsStrictIdRequest(ctx);

          if (wrapValue) {
            // The wrapper key is the last dotted segment. For example, "a.b.temp" with the value
            // 21 yields {"temp":21}. A path ending in a dot gives an empty segment, and the key
            // falls back to "value".
            int lastDot = elementPath.LastIndexOf('.');

            string lastSegment =
              lastDot >= 0
                ? elementPath.Substring(lastDot + 1)
                : elementPath;

            // The value is deep-cloned before it is stored, so the new object never shares a node
            // that may already have a parent.
            JsonObject wrapped =
              new JsonObject(
                nodeOptions
              );

            ((JsonNode) wrapped)[string.IsNullOrEmpty(lastSegment)
              ? "value"
              : lastSegment] = redactedValue?.DeepClone();

            return
              WriteJsonResponse(
                defaultChannel,
                state,
                200,
                ((JsonNode) wrapped).ToJsonString(
                  HostSerializers.jsonOptions
                ),
                ctx
              );
          }
        }

        // Reached for objects, arrays and unwrapped scalars alike.
        return
          WriteJsonResponse(
            defaultChannel,
            state,
            200,
            redactedValue!.ToJsonString(HostSerializers.jsonOptions),
            ctx
          );
      }

      notFoundFormat =
        PrintfModule.PrintFormatToStringThen(
          (PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("AAS SubmodelElement '%s' not found in Submodel '%s'.")
        );

      message =
        FSharpFunc<string, string>.InvokeFast<string>(
          new CurriedStringPairClosure1(
            notFoundFormat
          ),
          elementPath,
          submodelId
        );

      errorBody = BuildErrorResponse("AAS-E404_ELEMENT_NOT_FOUND", message);

      return
        WriteJsonResponse(
          defaultChannel,
          state,
          404,
          errorBody.ToJsonString(HostSerializers.jsonOptions),
          ctx
        );
    }

    // With no modifier, objects are redacted and then shaped by level and extent starting at depth
    // 1. Non-object matches only go through RedactSensitiveNode.
    match =
      state.TryGetSubmodelElementByPathJson(submodelId, elementPath, false);

    if (match != null) {
      if (match.Value is JsonObject element) {
        JsonObject shaped =
          ShapeByLevelAndExtent(level, extent, 1, RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, element));

        return
          WriteJsonResponse(
            defaultChannel,
            state,
            200,
            ((JsonNode) shaped).ToJsonString(HostSerializers.jsonOptions),
            ctx
          );
      }

      // A non-object match, such as a scalar or an array, skips level and extent shaping and is
      // only run through RedactSensitiveNode.
      return
        WriteJsonResponse(
          defaultChannel,
          state,
          200,
          RedactSensitiveNode(sensitiveAasSourceKeysLower, ctx, match.Value)!.ToJsonString(HostSerializers.jsonOptions),
          ctx
        );
    }

    // Falls through to here when the plain lookup found nothing.
    notFoundFormat =
      PrintfModule.PrintFormatToStringThen(
        (PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("AAS SubmodelElement '%s' not found in Submodel '%s'.")
      );

    message =
      FSharpFunc<string, string>.InvokeFast<string>(
        new CurriedStringPairClosure1(
          notFoundFormat
        ),
        elementPath,
        submodelId
      );

    errorBody = BuildErrorResponse("AAS-E404_ELEMENT_NOT_FOUND", message);

    return
      WriteJsonResponse(
        defaultChannel,
        state,
        404,
        errorBody.ToJsonString(HostSerializers.jsonOptions),
        ctx
      );
  }

  /// <summary>
  /// Only builds the handler. The request handling itself happens inside ShellSubmodelGuardHandler,
  /// which receives the channel, the state and the inner handler.
  /// </summary>
  internal static FSharpFunc<HttpContext, Task>
    CreateHandler(
    string defaultChannel,
    HostStateModule.HostState state,
    FSharpFunc<
      HttpContext,
      Task
    > inner
  ) {
    return
      new ShellSubmodelGuardHandler(
        defaultChannel,
        state,
        inner
      );
  }

  /// <summary>
  /// Strictly decodes every identifier in rem. The first failure returns AAS-E400_INVALID_ID with
  /// the decoder's message, and any identifiers decoded so far are dropped.
  /// </summary>
  internal static FSharpResult<FSharpList<string>, Tuple<string, string>>
    DecodeIdentifiers(
    HostStateModule.HostState state,
    FSharpList<string> acc,
    FSharpList<string> rem
  ) {
    // An F# list is empty exactly when TailOrNull is null, so the loop runs once per item.
    while (rem.TailOrNull != null) {
      FSharpList<string> rest = rem.TailOrNull;

      string headOrDefault = rem.HeadOrDefault;

      FSharpResult<string, string> decoded =
        state.tryDecodeIdtaIdentifierStrict(headOrDefault);

      if (decoded.Tag == FSharpResult<string, string>.Tags.Error)
        return
          FSharpResult<FSharpList<string>, Tuple<string, string>>.NewError(
            new Tuple<string, string>(
              "AAS-E400_INVALID_ID",
              decoded.ErrorValue
            )
          );

      // Consing builds acc in reverse order, and the Reverse at the end restores it. For example,
      // [x; y] becomes acc [y'; x'] and is returned as [x'; y'].
      acc =
        FSharpList<string>.Cons(
          decoded.ResultValue,
          acc
        );

      rem = rest;
    }

    return
      FSharpResult<FSharpList<string>, Tuple<string, string>>.NewOk(
        ListModule.Reverse(acc)
      );
  }

  internal static FSharpResult<FSharpList<string>, Tuple<string, string>>
    ParseIdentifierQuery(
    HostStateModule.HostState state,
    HttpContext ctx,
    string key
  ) {
    // An absent key returns Ok with an empty list, not an error.
    if (!ctx.Request.Query.ContainsKey(key))
      return
        FSharpResult<FSharpList<string>, Tuple<string, string>>.NewOk(
          FSharpList<string>.Empty
        );

    // Every value given for the key is split by CommaSplitFunction, flattened into one sequence
    // and filtered by NonBlankPredicate before any decoding.
    FSharpList<string> identifiers =
      SeqModule.ToList(
        SeqModule.Filter<string>(
          NonBlankPredicate.Instance,
          SeqModule.Collect<string, IEnumerable<string>, string>(
            CommaSplitFunction.Instance,
            (IEnumerable<string>) ctx.Request.Query[key]
          )
        )
      );

    // Strict requests fail on the first undecodable identifier. Otherwise decodeIdtaIdentifier is
    // mapped over every item, and this path always returns Ok.
    if (IsStrictIdRequest(ctx))
      return DecodeIdentifiers(state, FSharpList<string>.Empty, identifiers);

    return
      FSharpResult<FSharpList<string>, Tuple<string, string>>.NewOk(
        ListModule.Map<string, string>(new DecodeIdtaIdentifierFunction(state), identifiers)
      );
  }
}
