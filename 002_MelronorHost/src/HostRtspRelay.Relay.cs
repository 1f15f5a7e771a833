using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// The camera relay: POST {url: "rtsp://[user:pass@]host[:port]/path", maxSeconds?} connects to
/// the configured camera over RTSP (interleaved TCP), takes its H.264 video track and streams it
/// to the caller as fragmented MP4 (one fragment per access unit). The camera address always
/// comes from the request; loopback, link-local and other forbidden targets are refused.
/// </summary>
public static partial class HostRtspRelay
{
    internal static int CompareDigestChallenges(System.Collections.IComparer comp, DigestChallenge @this, DigestChallenge obj, Unit unitVar)
    {
        int r = string.CompareOrdinal(@this.RealmValue, obj.RealmValue);
        if (r != 0) return r;
        r = string.CompareOrdinal(@this.NonceValue, obj.NonceValue);
        if (r != 0) return r;
        r = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.QopValue, obj.QopValue);
        if (r != 0) return r;
        r = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.OpaqueValue, obj.OpaqueValue);
        if (r != 0) return r;
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.AlgorithmValue, obj.AlgorithmValue);
    }

    static Task WriteRelayError(HttpContext ctx, int status, string code, string message)
    {
        var body = new JsonObject { ["status"] = "ERROR", ["error"] = new JsonObject { ["code"] = code, ["message"] = message } };
        return StudioTasks.WriteJson(ctx, status, body);
    }

    /// <summary>Parses a WWW-Authenticate header: Digest (realm, nonce, qop, opaque, algorithm) or Basic.</summary>
    internal static RtspAuthScheme parseAuthChallenge(IEnumerable<string> headers)
    {
        RtspAuthScheme result = RtspAuthScheme.NoAuth;
        foreach (string h in headers)
        {
            string t = h.Trim();
            if (t.StartsWith("Digest", StringComparison.OrdinalIgnoreCase))
            {
                var p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(t.Substring(6), "(\\w+)\\s*=\\s*(?:\"([^\"]*)\"|([^,\\s]+))"))
                    p[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                FSharpOption<string> Opt(string k) => p.TryGetValue(k, out string v) ? FSharpOption<string>.Some(v) : null;
                return RtspAuthScheme.NewDigestAuth(new DigestChallenge(p.GetValueOrDefault("realm", ""), p.GetValueOrDefault("nonce", ""), Opt("qop"), Opt("opaque"), Opt("algorithm")));
            }
            if (t.StartsWith("Basic", StringComparison.OrdinalIgnoreCase)) result = RtspAuthScheme.BasicAuth;
        }
        return result;
    }

    /// <summary>The Authorization header for one request (RFC 2617 digest with MD5, qop=auth when offered).</summary>
    internal static string authorizationHeader(RtspAuthScheme scheme, string user, string pass, string method, string uri, int nc)
    {
        if (scheme is RtspAuthScheme.DigestAuth digest)
        {
            DigestChallenge c = digest.item;
            string ha1 = md5HexLower(user + ":" + c.RealmValue + ":" + pass);
            string ha2 = md5HexLower(method + ":" + uri);
            bool qopAuth = c.QopValue != null && c.QopValue.Value.Split(',').Any(q => q.Trim() == "auth");
            string ncText = nc.ToString("x8");
            string cnonce = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
            string response = qopAuth ? md5HexLower(ha1 + ":" + c.NonceValue + ":" + ncText + ":" + cnonce + ":auth:" + ha2) : md5HexLower(ha1 + ":" + c.NonceValue + ":" + ha2);
            var sb = new StringBuilder($"Digest username=\"{user}\", realm=\"{c.RealmValue}\", nonce=\"{c.NonceValue}\", uri=\"{uri}\", response=\"{response}\"");
            if (qopAuth) sb.Append($", qop=auth, nc={ncText}, cnonce=\"{cnonce}\"");
            if (c.OpaqueValue != null) sb.Append($", opaque=\"{c.OpaqueValue.Value}\"");
            return sb.ToString();
        }
        if (scheme.Equals(RtspAuthScheme.BasicAuth))
            return "Basic " + Convert.ToBase64String(Utf8Encoding.GetBytes(user + ":" + pass));
        return null;
    }

    /// <summary>One RTSP client connection: CSeq numbering, authentication retry, response reading.</summary>
    internal sealed class RtspClient
    {
        readonly Stream stream;
        readonly RtspStreamReader reader;
        readonly string user, pass;
        int cseq;
        int nonceCount;
        RtspAuthScheme auth = RtspAuthScheme.NoAuth;
        internal string Session = "";

        internal RtspClient(Stream stream, string user, string pass)
        {
            this.stream = stream;
            reader = new RtspStreamReader(stream, new MemoryStream());
            this.user = user;
            this.pass = pass;
        }

        internal RtspStreamReader Reader => reader;

        internal async Task<RtspResponse> Request(string method, string uri, IEnumerable<string> extraHeaders, CancellationToken ct)
        {
            for (int attempt = 0; ; attempt++)
            {
                var sb = new StringBuilder();
                sb.Append(method).Append(' ').Append(uri).Append(" RTSP/1.0\r\n");
                sb.Append("CSeq: ").Append(++cseq).Append("\r\n");
                sb.Append("User-Agent: Melronor-Relay\r\n");
                if (Session != "") sb.Append("Session: ").Append(Session).Append("\r\n");
                string authValue = authorizationHeader(auth, user, pass, method, uri, ++nonceCount);
                if (authValue != null) sb.Append("Authorization: ").Append(authValue).Append("\r\n");
                foreach (string h in extraHeaders) sb.Append(h).Append("\r\n");
                sb.Append("\r\n");
                byte[] bytes = AsciiEncoding.GetBytes(sb.ToString());
                await stream.WriteAsync(bytes, 0, bytes.Length, ct);
                RtspResponse response = await ReadResponse(ct);
                if (response.StatusCode == 401 && attempt == 0 && user != "" && response.Headers.TryGetValue("www-authenticate", out List<string> challenges))
                {
                    auth = parseAuthChallenge(challenges);
                    if (!auth.Equals(RtspAuthScheme.NoAuth)) continue;
                }
                return response;
            }
        }

        async Task<RtspResponse> ReadResponse(CancellationToken ct)
        {
            FSharpOption<string> statusLine = await reader.readLineAsync(4096, ct);
            // Interleaved data may precede the reply of a late request; RTSP replies start with "RTSP/".
            while (statusLine != null && !statusLine.Value.StartsWith("RTSP/", StringComparison.Ordinal))
                statusLine = await reader.readLineAsync(4096, ct);
            if (statusLine == null) Fail<Unit>(502, "RTSP-E502_CLOSED", "The camera closed the RTSP connection.");
            string[] parts = statusLine.Value.Split(' ', 3);
            int status = parts.Length > 1 && int.TryParse(parts[1], out int s) ? s : 0;
            var headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            while (true)
            {
                FSharpOption<string> line = await reader.readLineAsync(8192, ct);
                if (line == null || line.Value == "") break;
                int colon = line.Value.IndexOf(':');
                if (colon <= 0) continue;
                string key = line.Value.Substring(0, colon).Trim().ToLowerInvariant();
                if (!headers.TryGetValue(key, out List<string> values)) headers[key] = values = new List<string>();
                values.Add(line.Value.Substring(colon + 1).Trim());
            }
            string body = "";
            if (headers.TryGetValue("content-length", out List<string> lengths) && int.TryParse(lengths[0], out int length) && length > 0)
            {
                if (length > 65536) Fail<Unit>(502, "RTSP-E502_BAD_REPLY", "RTSP reply body is too large.");
                byte[] buf = new byte[length];
                await reader.readBlockAsync(buf, 0, length, ct);
                body = Utf8Encoding.GetString(buf);
            }
            if (headers.TryGetValue("session", out List<string> sessions)) Session = sessions[0].Split(';')[0].Trim();
            return new RtspResponse(status, headers, body);
        }
    }

    static string ResolveControl(string baseUri, string control)
    {
        if (string.IsNullOrEmpty(control) || control == "*") return baseUri;
        if (control.StartsWith("rtsp://", StringComparison.OrdinalIgnoreCase)) return control;
        return baseUri.TrimEnd('/') + "/" + control.TrimStart('/');
    }

    static byte[] Avcc(List<byte[]> nals)
    {
        var ms = new MemoryStream();
        foreach (byte[] nal in nals)
        {
            writeU32BE(ms, (uint)nal.Length);
            writeBytes(ms, nal);
        }
        return ms.ToArray();
    }

    /// <summary>POST /api/rtsp/stream: see the class summary. Refusals answer JSON with a RELAY-/RTSP- code.</summary>
    internal static async Task handleRtspStream(bool allowed, HttpContext ctx)
    {
        if (!applyCorsAndPnaHeaders(ctx)) { await WriteRelayError(ctx, 403, "RELAY-E403_ORIGIN", "Origin is not allowed."); return; }
        if (HttpMethods.IsOptions(ctx.Request.Method)) { ctx.Response.StatusCode = 204; return; }
        if (!allowed && !hasValidHilsOwnerToken(ctx)) { await WriteRelayError(ctx, 403, "RELAY-E403_FORBIDDEN", "Camera relay is limited to the local owner or a valid token."); return; }
        if (!HttpMethods.IsPost(ctx.Request.Method)) { await WriteRelayError(ctx, 405, "RELAY-E405_METHOD", "Use POST."); return; }
        if (!await relaySlots.WaitAsync(0)) { await WriteRelayError(ctx, 429, "RELAY-E429_BUSY", "All camera relay slots are in use."); return; }
        bool streaming = false;
        try
        {
            JsonObject req;
            try { req = (await JsonNode.ParseAsync(ctx.Request.Body, cancellationToken: ctx.RequestAborted)) as JsonObject; }
            catch (System.Text.Json.JsonException) { req = null; }
            string url = req?["url"] is JsonValue uv && uv.TryGetValue<string>(out string us) ? us.Trim() : "";
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !string.Equals(uri.Scheme, "rtsp", StringComparison.OrdinalIgnoreCase) || uri.Host == "")
                Fail<Unit>(400, "RELAY-E400_URL", "Pass the camera as url: rtsp://host[:port]/path.");
            int maxSeconds = req?["maxSeconds"] is JsonValue mv && mv.TryGetValue<int>(out int m) ? Math.Clamp(m, 1, 3600) : 600;
            string user = "", pass = "";
            if (uri.UserInfo != "")
            {
                string[] up = uri.UserInfo.Split(':', 2);
                user = Uri.UnescapeDataString(up[0]);
                pass = up.Length > 1 ? Uri.UnescapeDataString(up[1]) : "";
            }
            IPAddress[] addresses = IPAddress.TryParse(uri.Host.Trim('[', ']'), out IPAddress literal) ? new[] { literal } : await Dns.GetHostAddressesAsync(uri.Host, ctx.RequestAborted);
            // Every resolved address must pass the guard, so a name cannot smuggle a forbidden target.
            if (addresses.Length == 0 || addresses.Any(a => classifyIpAddress(a).Equals(IpClassification.ForbiddenIp)))
                Fail<Unit>(403, "RELAY-E403_TARGET", "The camera address is not allowed.");
            string baseUri = new UriBuilder(uri) { UserName = "", Password = "" }.Uri.ToString();
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ctx.RequestAborted);
            timeout.CancelAfter(TimeSpan.FromSeconds(maxSeconds));
            CancellationToken ct = timeout.Token;
            using var tcp = new TcpClient(addresses[0].AddressFamily);
            using (var connectTimeout = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                connectTimeout.CancelAfter(TimeSpan.FromSeconds(8));
                await tcp.ConnectAsync(addresses[0], uri.Port > 0 ? uri.Port : 554, connectTimeout.Token);
            }
            using NetworkStream net = tcp.GetStream();
            var client = new RtspClient(net, user, pass);
            RtspResponse describe = await client.Request("DESCRIBE", baseUri, new[] { "Accept: application/sdp" }, ct);
            if (describe.StatusCode != 200) Fail<Unit>(502, "RTSP-E502_DESCRIBE", $"The camera answered DESCRIBE with {describe.StatusCode}.");
            // The first H.264 video track: its control URL and the parameter sets from sprop-parameter-sets.
            string[] sdp = describe.Body.Replace("\r", "").Split('\n');
            int video = Array.FindIndex(sdp, l => l.StartsWith("m=video", StringComparison.Ordinal));
            if (video < 0) Fail<Unit>(415, "RTSP-E415_NO_VIDEO", "The camera offers no video track.");
            string[] media = sdp.Skip(video + 1).TakeWhile(l => !l.StartsWith("m=", StringComparison.Ordinal)).ToArray();
            if (!media.Any(l => l.StartsWith("a=rtpmap:", StringComparison.Ordinal) && l.IndexOf("H264", StringComparison.OrdinalIgnoreCase) >= 0))
                Fail<Unit>(415, "RTSP-E415_CODEC", "Only H.264 video can be relayed.");
            string control = media.Where(l => l.StartsWith("a=control:", StringComparison.Ordinal)).Select(l => l.Substring(10).Trim()).FirstOrDefault() ?? "";
            string contentBase = describe.Headers.TryGetValue("content-base", out List<string> cb) ? cb[0] : baseUri;
            byte[] sps = null, pps = null;
            string fmtp = media.FirstOrDefault(l => l.StartsWith("a=fmtp:", StringComparison.Ordinal)) ?? "";
            int sprop = fmtp.IndexOf("sprop-parameter-sets=", StringComparison.OrdinalIgnoreCase);
            if (sprop >= 0)
            {
                string[] sets = fmtp.Substring(sprop + 21).Split(';')[0].Trim().Split(',');
                try
                {
                    if (sets.Length > 0 && sets[0] != "") sps = Convert.FromBase64String(sets[0]);
                    if (sets.Length > 1 && sets[1] != "") pps = Convert.FromBase64String(sets[1]);
                }
                catch (FormatException) { sps = null; pps = null; }
            }
            RtspResponse setup = await client.Request("SETUP", ResolveControl(contentBase, control), new[] { "Transport: RTP/AVP/TCP;unicast;interleaved=0-1" }, ct);
            if (setup.StatusCode != 200) Fail<Unit>(502, "RTSP-E502_SETUP", $"The camera answered SETUP with {setup.StatusCode}.");
            RtspResponse play = await client.Request("PLAY", ResolveControl(contentBase, "*"), new[] { "Range: npt=0.000-" }, ct);
            if (play.StatusCode != 200) Fail<Unit>(502, "RTSP-E502_PLAY", $"The camera answered PLAY with {play.StatusCode}.");

            var accessUnit = new List<byte[]>();
            byte[] fuBuffer = null;
            bool keyFrame = false;
            uint sequence = 1;
            ulong decodeTime = 0;
            uint? lastTimestamp = null;
            byte[] header = new byte[4];
            byte[] rtp = new byte[65536];
            while (!ct.IsCancellationRequested)
            {
                int magic = await client.Reader.readByteAsync(ct);
                if (magic < 0) break;
                if (magic != '$') continue;
                if (!await client.Reader.readBlockAsync(header, 0, 3, ct)) break;
                int channel = header[0];
                int length = (header[1] << 8) | header[2];
                if (!await client.Reader.readBlockAsync(rtp, 0, length, ct)) break;
                if (channel != 0 || length < 12) continue;
                int csrc = rtp[0] & 0x0F;
                bool extension = (rtp[0] & 0x10) != 0;
                bool marker = (rtp[1] & 0x80) != 0;
                uint timestamp = (uint)((rtp[4] << 24) | (rtp[5] << 16) | (rtp[6] << 8) | rtp[7]);
                int offset = 12 + 4 * csrc;
                if (extension && offset + 4 <= length) offset += 4 + 4 * ((rtp[offset + 2] << 8) | rtp[offset + 3]);
                int end = length;
                if ((rtp[0] & 0x20) != 0 && length > 0) end -= rtp[length - 1];
                if (offset >= end) continue;
                int nalType = rtp[offset] & 0x1F;
                void AddNal(byte[] nal)
                {
                    int type = nal[0] & 0x1F;
                    if (type == 7) sps = nal;
                    else if (type == 8) pps = nal;
                    else if (type == 5) keyFrame = true;
                    if (type != 9) accessUnit.Add(nal);
                }
                if (nalType >= 1 && nalType <= 23) AddNal(rtp.AsSpan(offset, end - offset).ToArray());
                else if (nalType == 24)
                {
                    for (int p = offset + 1; p + 2 <= end;)
                    {
                        int size = (rtp[p] << 8) | rtp[p + 1];
                        p += 2;
                        if (size == 0 || p + size > end) break;
                        AddNal(rtp.AsSpan(p, size).ToArray());
                        p += size;
                    }
                }
                else if (nalType == 28 && offset + 2 <= end)
                {
                    byte fuHeader = rtp[offset + 1];
                    if ((fuHeader & 0x80) != 0)
                        fuBuffer = new[] { (byte)((rtp[offset] & 0xE0) | (fuHeader & 0x1F)) };
                    if (fuBuffer != null)
                    {
                        byte[] joined = new byte[fuBuffer.Length + end - offset - 2];
                        Buffer.BlockCopy(fuBuffer, 0, joined, 0, fuBuffer.Length);
                        Buffer.BlockCopy(rtp, offset + 2, joined, fuBuffer.Length, end - offset - 2);
                        fuBuffer = joined;
                        if ((fuHeader & 0x40) != 0) { AddNal(fuBuffer); fuBuffer = null; }
                    }
                }
                if (!marker || accessUnit.Count == 0) continue;
                // The access unit is complete. Nothing is sent before the parameter sets and the first key frame.
                if (!streaming)
                {
                    if (sps == null || pps == null || !keyFrame) { accessUnit.Clear(); keyFrame = false; continue; }
                    Tuple<int, int> size = parseSpsDimensions(removeEmulationPreventionBytes(sps));
                    Tuple<byte[], string> init = buildFmp4InitSegment(sps, pps, size.Item1, size.Item2);
                    ctx.Response.StatusCode = 200;
                    ctx.Response.ContentType = "video/mp4";
                    ctx.Response.Headers["Cache-Control"] = "no-store";
                    ctx.Response.Headers["X-Melronor-Video-Codec"] = init.Item2;
                    await ctx.Response.Body.WriteAsync(init.Item1, ct);
                    streaming = true;
                }
                uint duration = lastTimestamp == null ? 3000u : timestamp - lastTimestamp.Value;
                if (duration == 0 || duration > 900000u) duration = 3000u;
                byte[] fragment = buildFmp4MediaSegment(sequence++, decodeTime, duration, keyFrame, Avcc(accessUnit));
                await ctx.Response.Body.WriteAsync(fragment, ct);
                await ctx.Response.Body.FlushAsync(ct);
                decodeTime += duration;
                lastTimestamp = timestamp;
                accessUnit.Clear();
                keyFrame = false;
            }
            try { await client.Request("TEARDOWN", ResolveControl(contentBase, "*"), Array.Empty<string>(), CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(2)); }
            catch (Exception) { }
        }
        catch (RelayError e)
        {
            if (!streaming) await WriteRelayError(ctx, e.status, e.code, e.Message);
        }
        catch (OperationCanceledException)
        {
            if (!streaming && !ctx.RequestAborted.IsCancellationRequested) await WriteRelayError(ctx, 504, "RTSP-E504_TIMEOUT", "The camera did not answer in time.");
        }
        catch (Exception e) when (e is SocketException || e is IOException)
        {
            if (!streaming) await WriteRelayError(ctx, 502, "RTSP-E502_CONNECT", "The camera could not be reached: " + e.Message);
        }
        finally
        {
            relaySlots.Release();
        }
    }
}
