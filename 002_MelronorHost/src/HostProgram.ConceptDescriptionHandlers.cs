/*
 * HTTP handlers for submodel-element posts and deletes and for reading and deleting concept
 * descriptions, plus a factory for a CORS-wrapped request handler. Each handler follows the same
 * pattern: it checks preconditions in order and returns early with a JSON error written by
 * WriteJsonResponse. Only when every check passes does it call the repository on the shared
 * HostState. Route ids come through GetDecodedRouteId, and every error body is built by
 * BuildErrorResponse and serialized with HostSerializers.jsonOptions.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostProgram
  {
    internal static Task HandleSubmodelElementRequest(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx)
    {
      // The authorization check runs before any route parsing, so a denied caller gets the denial
      // status even when the route is malformed. A non-null option carries the status code in
      // Item1 and the error code and message in Item2 and Item3.
      FSharpOption<Tuple<int, string, string>> denial = CheckMutationAuthorization(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx);
      if (denial != null)
      {
        JsonObject denialBody = BuildErrorResponse(denial.Value.Item2, denial.Value.Item3);
        return WriteJsonResponse(defaultChannel, state, denial.Value.Item1, denialBody.ToJsonString(HostSerializers.jsonOptions), ctx);
      }

      // A route-id error carries only an error code and a message, so the status is fixed at 400
      // here.
      FSharpResult<string, Tuple<string, string>> result = GetDecodedRouteId(state, "submodelId", ctx);
      if (result.IsError)
      {
        JsonObject errorBody = BuildErrorResponse(result.ErrorValue.Item1, result.ErrorValue.Item2);
        return WriteJsonResponse(defaultChannel, state, 400, errorBody.ToJsonString(HostSerializers.jsonOptions), ctx);
      }

      string submodelId = result.ResultValue;
      FSharpOption<string> idShortPath = null;
      // A missing, null or whitespace-only idShortPath leaves idShortPath as None rather than an
      // empty string.
      if (ctx.Request.RouteValues.TryGetValue("idShortPath", out object idShortPathObj)
          && idShortPathObj != null
          && !string.IsNullOrWhiteSpace(idShortPathObj.ToString()))
      {
        string rawPath = idShortPathObj.ToString();
        string decodedPath;
        try
        {
          // Percent-escapes in the path are turned back into text, for example "a%2Fb" becomes
          // "a/b". If unescaping throws, the raw route text is used unchanged.
          decodedPath = Uri.UnescapeDataString(rawPath);
        }
        catch (Exception)
        {
          decodedPath = rawPath;
        }
        idShortPath = FSharpOption<string>.Some(decodedPath);
      }

      // The mapper receives the state, context, submodel id and optional path. ApplyJsonMutation
      // is given 201 as the status for a successful mutation.
      return ApplyJsonMutation(defaultChannel, state, ctx, new PostElementJsonMapper(state, ctx, submodelId, idShortPath), 201);
    }

		/// <summary>
		/// Delete submodel element path request handler.
		/// </summary>
		/// <param name="defaultChannel">Default export channel.</param>
		/// <param name="state">Shared host state.</param>
		/// <param name="ctx">ASP.NET request context.</param>
		/// <param name="unitVar">Unit value capture.</param>
		internal static Task HandleDeleteSubmodelElement(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, Unit unitVar)
    {
      FSharpResult<string, Tuple<string, string>> result = GetDecodedRouteId(state, "submodelId", ctx);
      if (result.IsError)
      {
        JsonObject errorBody = BuildErrorResponse(result.ErrorValue.Item1, result.ErrorValue.Item2);
        return WriteJsonResponse(defaultChannel, state, 400, errorBody.ToJsonString(HostSerializers.jsonOptions), ctx);
      }

      string submodelId = result.ResultValue;
      // When no idShortPath route value is present, an empty string is unescaped and passed to the
      // repository instead of failing the request.
      string rawPath = ctx.Request.RouteValues.TryGetValue("idShortPath", out object idShortPathObj) && idShortPathObj != null
        ? idShortPathObj.ToString()
        : "";
      string idShortPath;
      try
      {
        idShortPath = Uri.UnescapeDataString(rawPath);
      }
      catch (Exception)
      {
        idShortPath = rawPath;
      }

      // The If-Match header value is passed to the repository for the delete. A failure carries
      // its own status code in Item1 along with the error code and message.
      FSharpResult<string, Tuple<int, string, string>> deleted = state.aasRepo.DeleteSubmodelElementJson(submodelId, idShortPath, ReadIfMatchHeader(ctx));
      if (deleted.IsError)
      {
        JsonObject errorBody = BuildErrorResponse(deleted.ErrorValue.Item2, deleted.ErrorValue.Item3);
        return WriteJsonResponse(defaultChannel, state, deleted.ErrorValue.Item1, errorBody.ToJsonString(HostSerializers.jsonOptions), ctx);
      }

      // The success value is written as the ETag header, so even a 204 response with no body
      // exposes the new tag.
      ctx.Response.Headers["ETag"] = deleted.ResultValue;
      ctx.Response.StatusCode = 204;
      SetBuildCommitHeader(state, ctx);
      return Task.CompletedTask;
    }

    /// <summary>
    /// The isPostCollection flag and the origin and token settings are captured by the returned
    /// handler object, which is later invoked once per HttpContext.
    /// </summary>
    internal static FSharpFunc<HttpContext, Task> CreateRequestHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection) => new CorsPolicyRequestHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, isPostCollection);

    internal static Task HandleGetConceptDescription(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
    {
      FSharpResult<string, Tuple<string, string>> result = GetDecodedRouteId(state, "cdId", ctx);
      if (result.IsError)
      {
        JsonObject errorBody = BuildErrorResponse(result.ErrorValue.Item1, result.ErrorValue.Item2);
        return WriteJsonResponse(defaultChannel, state, 400, errorBody.ToJsonString(HostSerializers.jsonOptions), ctx);
      }

      string rawId = result.ResultValue;
      // The route id is decoded a second time with decodeIdtaIdentifier before lookup. The
      // not-found message below still quotes the route-decoded rawId.
      string cdId = state.decodeIdtaIdentifier(rawId);
      FSharpOption<Tuple<JsonObject, string>> fsOption = state.aasRepo.TryGetConceptDescriptionIdtaWithEtag(cdId);
      if (fsOption != null)
      {
        // The ETag returned with the concept description is set as a header before the 200 body is
        // written.
        ctx.Response.Headers["ETag"] = fsOption.Value.Item2;
        return WriteJsonResponse(defaultChannel, state, 200, fsOption.Value.Item1.ToJsonString(HostSerializers.jsonOptions), ctx);
      }

      JsonObject notFound = BuildErrorResponse("AAS-E404_CD_NOT_FOUND", $"ConceptDescription '{rawId}' not found.");
      return WriteJsonResponse(defaultChannel, state, 404, notFound.ToJsonString(HostSerializers.jsonOptions), ctx);
    }

    internal static Task HandleDeleteConceptDescription(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx)
    {
      FSharpOption<Tuple<int, string, string>> fsOption = CheckMutationAuthorization(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx);
      if (fsOption != null)
      {
        JsonObject denialBody = BuildErrorResponse(fsOption.Value.Item2, fsOption.Value.Item3);
        return WriteJsonResponse(defaultChannel, state, fsOption.Value.Item1, denialBody.ToJsonString(HostSerializers.jsonOptions), ctx);
      }

      FSharpResult<string, Tuple<string, string>> result1 = GetDecodedRouteId(state, "cdId", ctx);
      if (result1.IsError)
      {
        JsonObject errorBody = BuildErrorResponse(result1.ErrorValue.Item1, result1.ErrorValue.Item2);
        return WriteJsonResponse(defaultChannel, state, 400, errorBody.ToJsonString(HostSerializers.jsonOptions), ctx);
      }

      string cdId = result1.ResultValue;
      // The delete reports only success or failure as a bool, so any false result is answered with
      // 404.
      if (!state.aasRepo.DeleteConceptDescriptionById(cdId))
      {
        JsonObject notFound = BuildErrorResponse("AAS-E404_CD_NOT_FOUND", $"ConceptDescription '{cdId}' not found.");
        return WriteJsonResponse(defaultChannel, state, 404, notFound.ToJsonString(HostSerializers.jsonOptions), ctx);
      }

      // A successful delete sends 204 with no body, and only the build-commit header is added.
      ctx.Response.StatusCode = 204;
      SetBuildCommitHeader(state, ctx);
      return Task.CompletedTask;
    }
  }
}
