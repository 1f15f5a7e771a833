/*
 * Checks an external AAS Repository URL and sends shell and submodel writes to that repository.
 * validateExternalEndpointUrl handles empty and overlong input and then hands off to
 * ValidateAndNormalizeUrl. That method tests the scheme, credentials and host, resolves the host
 * through isBlockedIp and IsPrivateAddressBytes, and strips the API path suffix to leave a base
 * prefix. PostShell, PutShell and PutSubmodel send the payload through the backend and map HTTP
 * statuses to (status, code, message) error tuples. On success they return a JSON object and the
 * ETag option from the response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas {
public static partial class AasRepoEngine
{
  internal static bool IsPrivateAddressBytes(IPAddress v, byte[] bytes, Unit unitVar)
  {
    if (bytes.Length == 4)
    {
      if (bytes[0] == 0 || bytes[0] == 10 || bytes[0] == 127 || bytes[0] >= 224)
        return true;
      if (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31)
        return true;
      if (bytes[0] == 192 && bytes[1] == 168)
        return true;
      if (bytes[0] == 100 && bytes[1] >= 64)
        return bytes[1] <= 127;
      return false;
    }
    else if (v.IsIPv6SiteLocal || bytes[0] == 255)
      return true;
    else
      return (bytes[0] & 254) == 252;
  }

  internal static bool isBlockedIp(IPAddress ip, bool allowPrivate)
  {
    IPAddress a = ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip;
    byte[] bytes = a.GetAddressBytes();
    // Unspecified addresses and link-local ranges (169.254/16 and IPv6 link-local) are blocked
    // even when allowPrivate is true; only the checks after this point depend on the flag.
    if (a.Equals(IPAddress.Any) || a.Equals(IPAddress.IPv6Any)) return true;
    if (bytes.Length == 4 && bytes[0] == 169 && bytes[1] == 254) return true;
    if (bytes.Length == 16 && a.IsIPv6LinkLocal) return true;
    if (allowPrivate)
      return false;
    else
    {
      // IsLoopback covers both 127/8 and ::1, so IPv6 loopback is caught here rather than in
      // IsPrivateAddressBytes.
      if (IPAddress.IsLoopback(a))
        return true;
      else
        return IsPrivateAddressBytes(a, bytes, null);
    }
  }

  /// <summary>
  /// The checks run in a fixed order: parse, scheme, user info or fragment, the https requirement
  /// when allowPrivate is false, a named metadata host, then the address or DNS check. The first
  /// failure is returned. On success the result has no query, fragment, trailing slash or known
  /// endpoint suffix.
  /// </summary>
  internal static FSharpResult<string, Tuple<int, string, string>> ValidateAndNormalizeUrl(string rawUrl, bool allowPrivate, Unit unitVar)
  {
    Uri resultValue;
    if (!Uri.TryCreate(rawUrl.Trim(), UriKind.Absolute, out resultValue))
      return FSharpResult<string, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-REPO-E400_INVALID_URL", "올바른 http:// 또는 https:// AAS Repository URL을 입력해 주세요."));
    if (!(string.Equals(resultValue.Scheme, "http") || string.Equals(resultValue.Scheme, "https")))
      return FSharpResult<string, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-REPO-E400_UNSUPPORTED_SCHEME", "AAS Repository URL은 http:// 또는 https:// 프로토콜만 지원합니다."));
    // A URL with any user info or any fragment is rejected, and both cases use the
    // embedded-credentials code.
    if (!(string.IsNullOrEmpty(resultValue.UserInfo) && string.IsNullOrEmpty(resultValue.Fragment)))
      return FSharpResult<string, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-REPO-E400_EMBEDDED_CREDENTIALS", "URL 내부에 계정 정보를 포함하지 말고 인증 헤더 설정을 사용해 주세요."));
    if (!allowPrivate && !string.Equals(resultValue.Scheme, "https"))
      return FSharpResult<string, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(403, "AAS-REPO-E403_HTTPS_REQUIRED", "공용 웹 서버에서는 공개 https:// 표준 AAS Repository 주소만 연결할 수 있습니다. 로컬 BaSyx 서버는 로컬/데스크톱/VS Code Studio에서 연결해 주세요."));

    // DnsSafeHost gives the host without IPv6 brackets, so the IPAddress.TryParse call below can
    // read literal IPv6 hosts.
    string host = resultValue.DnsSafeHost;
    if (host.Equals("metadata.google.internal", StringComparison.OrdinalIgnoreCase))
      return FSharpResult<string, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(403, "AAS-REPO-E403_BLOCKED_HOST", "허용되지 않는 호스트 주소입니다."));

    FSharpResult<Unit, Tuple<int, string, string>> pilotVal;
    IPAddress resultValue0;
    if (IPAddress.TryParse(host, out resultValue0))
    {
      if (isBlockedIp(resultValue0, allowPrivate))
        pilotVal = FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(403, "AAS-REPO-E403_PRIVATE_NETWORK_BLOCKED", "공용 서버에서 사설망 또는 로컬 루프백 주소로의 연결은 차단됩니다."));
      else
        pilotVal = FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
    }
    else if (!allowPrivate
             && (host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                 || host.EndsWith(".local", StringComparison.OrdinalIgnoreCase)
                 || host.EndsWith(".localhost", StringComparison.OrdinalIgnoreCase)
                 || !host.Contains('.')))
    {
      pilotVal = FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(403, "AAS-REPO-E403_PRIVATE_NETWORK_BLOCKED", "공용 서버에서는 공개 도메인 표준 AAS Repository만 연결할 수 있습니다."));
    }
    else
    {
      try
      {
        // Every resolved address must pass. The loop stops at the first blocked one, so a name
        // that resolves to one public and one private address is refused. An empty answer and any
        // lookup exception both map to 502.
        IPAddress[] addrs = Dns.GetHostAddresses(host);
        if (addrs.Length == 0)
          pilotVal = FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_DNS_FAILED", $"호스트 '{host}'의 주소를 찾을 수 없습니다."));
        else
        {
          bool blocked = false;
          int i = 0;
          while (!blocked && i < addrs.Length)
          {
            blocked = isBlockedIp(addrs[i], allowPrivate);
            i++;
          }
          if (blocked)
            pilotVal = FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(403, "AAS-REPO-E403_PRIVATE_NETWORK_BLOCKED", "허용되지 않는 네트워크 대역으로 해석되는 주소입니다."));
          else
            pilotVal = FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
        }
      }
      catch (Exception)
      {
        pilotVal = FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_DNS_FAILED", $"호스트 '{host}'의 DNS 조회에 실패했습니다."));
      }
    }

    if (pilotVal.IsError)
      return FSharpResult<string, Tuple<int, string, string>>.NewError(pilotVal.ErrorValue);

    // GetLeftPart(UriPartial.Path) keeps only scheme, authority and path, dropping the query. For
    // example, a path ending in /api/shells/ trims to /api/shells and then loses /shells, leaving
    // /api as the base prefix.
    string normalized = resultValue.GetLeftPart(UriPartial.Path).TrimEnd('/');
    FSharpList<string> forbidden = ListModule.OfArray(new string[] { "/shells", "/submodels", "/concept-descriptions", "/description" });
    FSharpList<string> tmp0 = forbidden;
    // The loop walks the list until it reaches the empty tail. Each suffix is tried once, in list
    // order. So /x/submodels/shells loses both suffixes, but /x/shells/submodels keeps /shells
    // because /shells was checked before /submodels was removed.
    for (; tmp0.TailOrNull != null; tmp0 = tmp0.TailOrNull)
    {
      string suffix = tmp0.HeadOrDefault;
      if (normalized.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
        normalized = normalized.Substring(0, normalized.Length - suffix.Length).TrimEnd('/');
    }
    return FSharpResult<string, Tuple<int, string, string>>.NewOk(normalized);
  }

  public static FSharpResult<string, Tuple<int, string, string>> validateExternalEndpointUrl(string rawUrl, bool allowPrivate)
  {
    // The emptiness and 1024-character limits apply to the raw, untrimmed input before any
    // parsing.
    if (string.IsNullOrWhiteSpace(rawUrl))
      return FSharpResult<string, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-REPO-E400_EMPTY_URL", "외부 AAS Repository 서버 URL을 입력해 주세요."));
    else
    {
      if (rawUrl.Length <= 1024)
        return ValidateAndNormalizeUrl(rawUrl, allowPrivate, null);
      else
        return FSharpResult<string, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-REPO-E400_URL_TOO_LONG", "외부 AAS Repository URL 길이가 허용 한도(1024자)를 초과했습니다."));
    }
  }

  internal static FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> PutShell(HttpPart2Backend @this, JsonObject shObj, FSharpOption<string> ifMatchOpt, string prefix, string shId, string payload, Unit unitVar0)
  {
    // The shell id is put into the path with encodeIdtaBase64Url. The optional ifMatchOpt is
    // passed through, so a stale ETag can produce the 412 handled below.
    string puturl = prefix + "/shells/" + encodeIdtaBase64Url(shId);
    FSharpResult<Tuple<int, FSharpOption<string>, string>, Tuple<int, string, string>> upResult = @this.sendReq(HttpMethod.Put, puturl, FSharpOption<string>.Some(payload), ifMatchOpt);
    if (upResult.IsError)
      return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(upResult.ErrorValue);

    int tagCode = upResult.ResultValue.Item1;
    // 412 is checked before the general success test so that a concurrent change gets its own code
    // instead of the generic 502.
    if (tagCode == 412)
      return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(412, "AAS-E412_ETAG_MISMATCH", "다른 사용자가 먼저 이 Shell을 변경했습니다 (HTTP 412). 최신 상태를 다시 열어 확인해 주세요."));

    string upBody = upResult.ResultValue.Item3;
    if (!(tagCode == 200 || tagCode == 201 || tagCode == 204))
    {
      // Only the first 240 characters of the response body go into the error message.
      string shown = upBody.Length <= 240 ? upBody : upBody.Substring(0, 240);
      return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_PUT_SHELL_FAILED", $"외부 AAS Repository Shell 저장 실패 (HTTP {tagCode}): {shown}"));
    }

    FSharpOption<string> newEtagOpt = upResult.ResultValue.Item2;
    JsonObject cloned;
    // With 204 or a blank body there is nothing to parse, so a deep clone of the sent object is
    // returned. The caller gets a separate node rather than shObj itself.
    if (tagCode == 204 || string.IsNullOrWhiteSpace(upBody))
      cloned = shObj.DeepClone().AsObject();
    else
    {
      try
      {
        // If the body is not a JSON object, AsObject throws, or a literal null body gives a null
        // node. Both cases end in the catch, which falls back to the local clone.
        cloned = JsonNode.Parse(upBody, null, default(JsonDocumentOptions)).AsObject();
      }
      catch (Exception)
      {
        cloned = shObj.DeepClone().AsObject();
      }
    }

    return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(new Tuple<JsonObject, FSharpOption<string>>(cloned, newEtagOpt));
  }

  internal static FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> PostShell(HttpPart2Backend @this, JsonObject shObj, FSharpOption<string> ifMatchOpt, string prefix, string shId, string payload, Unit unitVar0)
  {
    // The create request carries no If-Match header, so ifMatchOpt is only used if the call falls
    // through to PUT.
    FSharpResult<Tuple<int, FSharpOption<string>, string>, Tuple<int, string, string>> createPath = @this.sendReq(HttpMethod.Post, prefix + "/shells", FSharpOption<string>.Some(payload), null);
    if (createPath.IsError)
      return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(createPath.ErrorValue);

    int tagCode = createPath.ResultValue.Item1;
    // 409 is taken to mean the shell already exists. The call becomes a PUT to the id-based URL,
    // and its result, including any 412 or failure, is returned unchanged.
    if (tagCode == 409)
      return PutShell(@this, shObj, ifMatchOpt, prefix, shId, payload, null);

    string postBody = createPath.ResultValue.Item3;
    if (!(tagCode == 200 || tagCode == 201 || tagCode == 204))
    {
      string shown = postBody.Length <= 240 ? postBody : postBody.Substring(0, 240);
      return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_POST_SHELL_FAILED", $"외부 AAS Repository Shell 생성 실패 (HTTP {tagCode}): {shown}"));
    }

    FSharpOption<string> newEtagOpt = createPath.ResultValue.Item2;
    JsonObject cloned;
    // The response handling matches PutShell: 200, 201 or 204 count as success, and the object
    // returned is the parsed server body or a clone of shObj.
    if (tagCode == 204 || string.IsNullOrWhiteSpace(postBody))
      cloned = shObj.DeepClone().AsObject();
    else
    {
      try
      {
        cloned = JsonNode.Parse(postBody, null, default(JsonDocumentOptions)).AsObject();
      }
      catch (Exception)
      {
        cloned = shObj.DeepClone().AsObject();
      }
    }

    return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(new Tuple<JsonObject, FSharpOption<string>>(cloned, newEtagOpt));
  }

  internal static FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> PutSubmodel(HttpPart2Backend @this, JsonObject smObj, FSharpOption<string> ifMatchOpt, string prefix, string smId, string payload, FSharpList<Tuple<string, string>> cwHeaders, Unit unitVar0)
  {
    // This follows PutShell, but the request goes through sendReqWithHeaders so the extra
    // cwHeaders pairs are sent along with the If-Match option.
    string puturl = prefix + "/submodels/" + encodeIdtaBase64Url(smId);
    FSharpResult<Tuple<int, FSharpOption<string>, string>, Tuple<int, string, string>> upResult = @this.sendReqWithHeaders(HttpMethod.Put, puturl, FSharpOption<string>.Some(payload), ifMatchOpt, cwHeaders);
    if (upResult.IsError)
      return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(upResult.ErrorValue);

    int tagCode = upResult.ResultValue.Item1;
    if (tagCode == 412)
      return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(412, "AAS-E412_ETAG_MISMATCH", "다른 도구가 먼저 이 Submodel을 변경했습니다 (HTTP 412)."));

    string upBody = upResult.ResultValue.Item3;
    if (!(tagCode == 200 || tagCode == 201 || tagCode == 204))
    {
      string shown = upBody.Length <= 240 ? upBody : upBody.Substring(0, 240);
      return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_PUT_SUBMODEL_FAILED", $"외부 AAS Repository Submodel 저장 실패 (HTTP {tagCode}): {shown}"));
    }

    FSharpOption<string> newEtagOpt = upResult.ResultValue.Item2;
    JsonObject cloned;
    // A 204 or blank body returns a clone of smObj. A body that does not parse as a JSON object
    // also falls back to that clone in the catch below, and the response ETag is paired with
    // whichever object is chosen.
    if (tagCode == 204 || string.IsNullOrWhiteSpace(upBody))
      cloned = smObj.DeepClone().AsObject();
    else
    {
      try
      {
        cloned = JsonNode.Parse(upBody, null, default(JsonDocumentOptions)).AsObject();
      }
      catch (Exception)
      {
        cloned = smObj.DeepClone().AsObject();
      }
    }

    return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(new Tuple<JsonObject, FSharpOption<string>>(cloned, newEtagOpt));
  }
}
}
