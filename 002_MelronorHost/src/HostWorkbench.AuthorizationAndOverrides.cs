/*
 * Decides request admission from a configured bearer token or loopback access, and reads optional,
 * validated fields from a JSON request body. It also writes the JSON status of an attached virtual
 * run and deep-copies JSON nodes so they can be reused. The rest are small F# function objects
 * used elsewhere in HostWorkbench: a rooted path builder, a directory containment predicate,
 * stateless predicates and selectors with shared singleton instances, and chains of curried format
 * closures. In each chain, an outer closure applies its inner function to one argument and wraps
 * the partial result in the next closure type, down to a final closure that yields the string.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Text;
using System.Threading.Tasks;
#nullable enable
namespace Melronor.Host;
using System.Diagnostics;
using System.Text.Encodings.Web;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading.Channels;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Http;
using Melronor.Ir;
using Melronor.Rt;

public static partial class HostWorkbench
{
/// <summary>
/// Decides whether a request is admitted and which principal, if any, it acts as. When
/// MELRONOR_AUTH_TOKEN is set, only a matching bearer token admits, and the principal is a hash of that
/// token rather than the token itself. When it is unset or blank, only a tokenless request from the
/// direct loopback owner is admitted, with no principal.
/// </summary>
internal static Tuple<bool, FSharpOption<string>> ResolveAuthorization(HttpContext ctx)
{
FSharpOption<string> bearer;
// The bearer is read before the environment check because both branches need it: one to compare
// it, the other to require its absence.
bearer = HostPrivacy.ExtractHttpAuthTokenOpt(ctx, null);
string expectedRaw;
expectedRaw = Environment.GetEnvironmentVariable("MELRONOR_AUTH_TOKEN");
// A variable that is set but empty or whitespace-only is treated the same as unset, so
// loopback-only mode applies.
if (string.IsNullOrWhiteSpace(expectedRaw))
{
} else {
if ((object)bearer != null)
{
    var expect = (FSharpOption<string>)bearer;
    // Comparison is delegated to HostPrivacy, and the raw token is not stored or returned past
    // this point.
    if (HostPrivacy.fixedTimeEqualsAscii(expectedRaw, expect.Value))
    {
        var tok = expect.Value;
        return Tuple.Create(true, FSharpOption<string>.Some(HashPrincipalToken(tok)));
    }
}
    // Reached when a token is configured and the bearer is missing or does not match. Loopback
    // origin gives no exemption in this mode.
    return Tuple.Create(false, (FSharpOption<string>)null);
}
// With no token configured, a request that carries any bearer is refused, even from loopback. Only
// a bare loopback request passes.
if ((object)bearer == null && HostProduction.isDirectLoopback(ctx))
{
    return Tuple.Create(true, (FSharpOption<string>)null);
}
return Tuple.Create(false, (FSharpOption<string>)null);
}

/// <summary>
/// Parses the optional "addressOverrides" object into a map of property name to trimmed string. An
/// absent or JSON null field gives an empty map, and any other non-object kind is reported through
/// invalid.
/// </summary>
internal static FSharpMap<string,string> ReadAddressOverrides(JsonElement root)
{
FSharpOption<JsonElement> maybe;
maybe = optional(root, "addressOverrides");
if ((object)maybe == null)
{
return MapModule.Empty<string,string>();
}
var w = (FSharpOption<JsonElement>)maybe;
var jsonv = w.Value;
if (jsonv.ValueKind == JsonValueKind.Null)
{
return MapModule.Empty<string,string>();
}
if (!(jsonv.ValueKind == JsonValueKind.Object))
{
return invalid<FSharpMap<string,string>>("addressOverrides must be a JSON object.");
}
jsonv = w.Value;
// Because F# Map.Add replaces an existing binding, a JSON object that repeats a property name
// keeps the last value seen.
var acc = MapModule.Empty<string,string>();
var count = 0;
using (var it = jsonv.EnumerateObject().GetEnumerator())
{
while (it.MoveNext()) {
    var prop = it.Current;
    count = count + 1;
    // The count is raised before this test, so the 513th property is the first one to trip the
    // limit.
    if (count > 512)
    {
        invalid<Unit>("addressOverrides exceeds 512 entries.");
    }
    var jsonv0 = prop.Value;
    if (jsonv0.ValueKind == JsonValueKind.String)
    {
// Trimming happens before both checks, so "  x  " is stored as "x". A whitespace-only value trims
// to length 0 and is dropped without error.
var valStr = prop.Value.GetString().Trim();
        // The 128-character limit applies to the trimmed length. Surrounding spaces do not count
        // toward it.
        if (valStr.Length > 128)
        {
            invalid<Unit>("addressOverrides value exceeds 128 characters.");
        }
        if (valStr.Length > 0)
        {
var key = prop.Name;
acc = acc.Add(key, valStr);
        }
    } else  {
var jsonv1 = prop.Value;
        // Null values are skipped like empty strings. Numbers, booleans, arrays and objects are
        // reported through invalid.
        if (jsonv1.ValueKind != JsonValueKind.Null)
        {
            invalid<Unit>("addressOverrides values must be strings.");
        }
    }
}
}
return acc;
}

/// <summary>
/// Unlike ReadAddressOverrides, a value of the wrong kind is never an error here: it and a blank
/// string both give None, which is null in the F# option representation.
/// </summary>
internal static FSharpOption<string> ReadOptionalString(JsonElement root, string k)
{
FSharpOption<JsonElement> maybe;
maybe = optional(root, k);
if ((object)maybe != null)
{
    var w = (FSharpOption<JsonElement>)maybe;
    var jsonv = w.Value;
    if (jsonv.ValueKind == JsonValueKind.String)
    {
jsonv = w.Value;
var _str = jsonv.GetString();
        if (string.IsNullOrWhiteSpace(_str))
        {
            return null;
        }
        return FSharpOption<string>.Some(_str.Trim());
    }
}
return null;
}

/// <summary>
/// Gives None for non-numbers and for numbers that TryGetInt32 rejects, such as 1.5 or 3000000000,
/// so the caller cannot tell these apart from an absent key.
/// </summary>
internal static FSharpOption<int> ReadOptionalInt(JsonElement root, string k)
{
FSharpOption<JsonElement> maybe;
maybe = optional(root, k);
if ((object)maybe != null)
{
    var w = (FSharpOption<JsonElement>)maybe;
    var jsonv = w.Value;
    if (jsonv.ValueKind == JsonValueKind.Number)
    {
jsonv = w.Value;
        if (jsonv.TryGetInt32(out var intValue))
        {
return FSharpOption<int>.Some(intValue);
        }
        return null;
    }
}
return null;
}

/// <summary>
/// Only the JSON literals true and false are accepted. The string "true", or the number 1, gives
/// None.
/// </summary>
internal static FSharpOption<bool> ReadOptionalBool(JsonElement root, string k)
{
FSharpOption<JsonElement> bopt;
bopt = optional(root, k);
if ((object)bopt != null)
{
    var w = (FSharpOption<JsonElement>)bopt;
    var jsonv = w.Value;
    if (jsonv.ValueKind == JsonValueKind.True || jsonv.ValueKind == JsonValueKind.False)
    {
jsonv = w.Value;
    return FSharpOption<bool>.Some(jsonv.GetBoolean());
    }
}
return null;
}

/// <summary>
/// Attaches to the virtual session named by the runId query value and writes either an OK body with
/// the session snapshot or an ERROR body. All session collections and the gate are passed through
/// to AttachVirtualSession unchanged.
/// </summary>
internal static Task WriteVirtualRunStatus(TimeSpan virtualIdleTtl, object virtualGate, Dictionary<string,VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string,Tuple<FSharpOption<string>,JsonObject>> virtualReceipts, List<string> virtualReceiptOrder, HttpContext ctx)
{
string runParam;
Microsoft.Extensions.Primitives.StringValues runQv;
runQv = ctx.Request.Query["runId"];
// A missing runId yields an empty string rather than null, and AttachVirtualSession decides how to
// answer it.
runParam = runQv.ToString().Trim();
var attach = AttachVirtualSession(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder, virtualReceipts, virtualReceiptOrder, ctx, runParam);
// Tag 0 is the Ok case of the F# result. Any other tag is taken as the error case.
if (attach.Tag == 0)
{
var sess = attach.ResultValue;
return StudioTasks.WriteJson(ctx, 200, BuildJsonObject(FSharpList<Tuple<string,JsonNode>>.Cons(Tuple.Create("status", (JsonNode)System.Text.Json.Nodes.JsonValue.Create("OK")), FSharpList<Tuple<string,JsonNode>>.Cons(Tuple.Create("virtualKit", (JsonNode)System.Text.Json.Nodes.JsonValue.Create(true)), FSharpList<Tuple<string,JsonNode>>.Cons(Tuple.Create("runId", (JsonNode)System.Text.Json.Nodes.JsonValue.Create(runParam)), FSharpList<Tuple<string,JsonNode>>.Cons(Tuple.Create("snapshot", (JsonNode)sess.GetVirtualSnapshotJson()), FSharpList<Tuple<string,JsonNode>>.Empty))))));
}
else {
// The error tuple carries the HTTP status in Item1, the error code string in Item2 and the message
// in Item3. Item2 is placed into the body as error.code.
var code = attach.ErrorValue.Item1;
var msg = attach.ErrorValue.Item3;
return StudioTasks.WriteJson(ctx, code, BuildJsonObject(FSharpList<Tuple<string,JsonNode>>.Cons(Tuple.Create("status", (JsonNode)System.Text.Json.Nodes.JsonValue.Create("ERROR")), FSharpList<Tuple<string,JsonNode>>.Cons(Tuple.Create("error", (JsonNode)BuildJsonObject(FSharpList<Tuple<string,JsonNode>>.Cons(Tuple.Create("code", (JsonNode)System.Text.Json.Nodes.JsonValue.Create(attach.ErrorValue.Item2)), FSharpList<Tuple<string,JsonNode>>.Cons(Tuple.Create("message", (JsonNode)System.Text.Json.Nodes.JsonValue.Create(msg)), FSharpList<Tuple<string,JsonNode>>.Empty)))), FSharpList<Tuple<string,JsonNode>>.Empty))));
}
}

/// <summary>
/// Returns null when the object is null, the key is absent or its value is JSON null. Otherwise it
/// returns a deep copy, because a JsonNode that already has a parent cannot be added to another
/// parent.
/// </summary>
internal static JsonNode GetClonedNode(JsonObject o, string key)
{
if ((object)o != null)
{
if (o.ContainsKey(key))
{
var _san = o[key];
        if (!(_san == null))
        {
return o[key].DeepClone();
        }
    }
}
return null;
}

[Serializable]
internal sealed class FullPathBuilder : FSharpFunc<FSharpList<string>,string>
{
public string rootFull;
[System.Diagnostics.DebuggerNonUserCode]
internal FullPathBuilder(string rootFull) {
    this.rootFull = rootFull;
}
/// <summary>
/// Path.Combine drops every earlier segment when a later one is rooted, and GetFullPath resolves
/// "..". The result is therefore not held inside rootFull by this step alone.
/// </summary>
public override string Invoke(FSharpList<string> parts) => Path.GetFullPath(Path.Combine(ArrayModule.OfList<string>(FSharpList<string>.Cons(this.rootFull, parts))));
}

[Serializable]
internal sealed class CandidateMatcher : FSharpFunc<string,bool>
{
public string sep;
  public string candidate;
  [System.Diagnostics.DebuggerNonUserCode]
internal CandidateMatcher(string sep, string candidate) {
    this.sep = sep;
    this.candidate = candidate;
}
  public override bool Invoke(string d) => HostWorkbench.IsWithinDirectory(sep, d, candidate);
}

[Serializable]
internal sealed class IntFormatClosureA : FSharpFunc<int,string>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<int,string> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal IntFormatClosureA(FSharpFunc<int,string> inner) {
    this.Inner = inner;
}
public override string Invoke(int arg30) => this.Inner.Invoke(arg30);
}

[Serializable]
internal sealed class CurriedIntFormatClosureA : FSharpFunc<int,FSharpFunc<int,string>>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<int,FSharpFunc<int,string>> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal CurriedIntFormatClosureA(FSharpFunc<int,FSharpFunc<int,string>> inner) {
    this.Inner = inner;
}
public override FSharpFunc<int,string> Invoke(int arg20) {
FSharpFunc<int,string> clo3c;
clo3c = Inner.Invoke(arg20);
     return new IntFormatClosureA(clo3c);
}
}

[Serializable]
internal sealed class CurriedStringFormatClosureA : FSharpFunc<string,FSharpFunc<int,FSharpFunc<int,string>>>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<string,FSharpFunc<int,FSharpFunc<int,string>>> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal CurriedStringFormatClosureA(FSharpFunc<string,FSharpFunc<int,FSharpFunc<int,string>>> inner) {
    this.Inner = inner;
}
public override FSharpFunc<int,FSharpFunc<int,string>> Invoke(string arg10) {
FSharpFunc<int,FSharpFunc<int,string>> clo2c;
clo2c = Inner.Invoke(arg10);
     return new CurriedIntFormatClosureA(clo2c);
}
}

[Serializable]
internal sealed class IntFormatClosureB : FSharpFunc<int,string>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<int,string> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal IntFormatClosureB(FSharpFunc<int,string> inner) {
    this.Inner = inner;
}
public override string Invoke(int arg20) => this.Inner.Invoke(arg20);
}

[Serializable]
internal sealed class CurriedStringFormatClosureB : FSharpFunc<string,FSharpFunc<int,string>>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<string,FSharpFunc<int,string>> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal CurriedStringFormatClosureB(FSharpFunc<string,FSharpFunc<int,string>> inner) {
    this.Inner = inner;
}
public override FSharpFunc<int,string> Invoke(string arg10) {
FSharpFunc<int,string> clo2c;
clo2c = Inner.Invoke(arg10);
     return new IntFormatClosureB(clo2c);
}
}

[Serializable]
internal sealed class HexDigitPredicate : FSharpFunc<char,bool>
{
[System.Diagnostics.DebuggerNonUserCode]
internal HexDigitPredicate() {
}
public override bool Invoke(char character) => Uri.IsHexDigit(character);
internal static readonly HexDigitPredicate Instance = new HexDigitPredicate();
}

[Serializable]
internal sealed class ErrorDiagnosticFilter : FSharpFunc<Melronor.Core.Diagnostic,bool>
{
[System.Diagnostics.DebuggerNonUserCode]
internal ErrorDiagnosticFilter() {
}
/// <summary>
/// The match is exact but ignores case, so "Error" passes while "errors" or " error" do not.
/// </summary>
public override bool Invoke(Melronor.Core.Diagnostic d) => d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
internal static readonly ErrorDiagnosticFilter Instance = new ErrorDiagnosticFilter();
}

[Serializable]
internal sealed class IntFormatClosureC : FSharpFunc<int,string>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<int,string> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal IntFormatClosureC(FSharpFunc<int,string> inner) {
    this.Inner = inner;
}
public override string Invoke(int arg30) => this.Inner.Invoke(arg30);
}

[Serializable]
internal sealed class CurriedIntFormatClosureB : FSharpFunc<int,FSharpFunc<int,string>>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<int,FSharpFunc<int,string>> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal CurriedIntFormatClosureB(FSharpFunc<int,FSharpFunc<int,string>> inner) {
    this.Inner = inner;
}
public override FSharpFunc<int,string> Invoke(int arg20) {
FSharpFunc<int,string> clo3c;
clo3c = Inner.Invoke(arg20);
     return new IntFormatClosureC(clo3c);
}
}

[Serializable]
internal sealed class CurriedStringFormatClosureC : FSharpFunc<string,FSharpFunc<int,FSharpFunc<int,string>>>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<string,FSharpFunc<int,FSharpFunc<int,string>>> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal CurriedStringFormatClosureC(FSharpFunc<string,FSharpFunc<int,FSharpFunc<int,string>>> inner) {
    this.Inner = inner;
}
public override FSharpFunc<int,FSharpFunc<int,string>> Invoke(string arg10) {
FSharpFunc<int,FSharpFunc<int,string>> clo2c;
clo2c = Inner.Invoke(arg10);
     return new CurriedIntFormatClosureB(clo2c);
}
}

[Serializable]
internal sealed class IntFormatClosureD : FSharpFunc<int,string>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<int,string> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal IntFormatClosureD(FSharpFunc<int,string> inner) {
    this.Inner = inner;
}
public override string Invoke(int arg30) => this.Inner.Invoke(arg30);
}

[Serializable]
internal sealed class CurriedIntFormatClosureC : FSharpFunc<int,FSharpFunc<int,string>>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<int,FSharpFunc<int,string>> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal CurriedIntFormatClosureC(FSharpFunc<int,FSharpFunc<int,string>> inner) {
    this.Inner = inner;
}
public override FSharpFunc<int,string> Invoke(int arg20) {
FSharpFunc<int,string> clo3c;
clo3c = Inner.Invoke(arg20);
     return new IntFormatClosureD(clo3c);
}
}

[Serializable]
internal sealed class CurriedStringFormatClosureD : FSharpFunc<string,FSharpFunc<int,FSharpFunc<int,string>>>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<string,FSharpFunc<int,FSharpFunc<int,string>>> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal CurriedStringFormatClosureD(FSharpFunc<string,FSharpFunc<int,FSharpFunc<int,string>>> inner) {
    this.Inner = inner;
}
public override FSharpFunc<int,FSharpFunc<int,string>> Invoke(string arg10) {
FSharpFunc<int,FSharpFunc<int,string>> clo2c;
clo2c = Inner.Invoke(arg10);
     return new CurriedIntFormatClosureC(clo2c);
}
}

[Serializable]
internal sealed class DirectoryExistsPredicate : FSharpFunc<string,bool>
{
[System.Diagnostics.DebuggerNonUserCode]
internal DirectoryExistsPredicate() {
}
/// <summary>
/// Directory.Exists returns false, rather than throwing, for a missing path, a file path or a path
/// it cannot check.
/// </summary>
public override bool Invoke(string path) => Directory.Exists(path);
internal static readonly DirectoryExistsPredicate Instance = new DirectoryExistsPredicate();
}

[Serializable]
internal sealed class FirstItemSelector : FSharpFunc<Tuple<string,string>,string>
{
[System.Diagnostics.DebuggerNonUserCode]
internal FirstItemSelector() {
}
/// <summary>
/// Selects the first element of each string pair, for example to project keys out of (key, value)
/// tuples.
/// </summary>
public override string Invoke(Tuple<string,string> tupledArg) => tupledArg.Item1;
internal static readonly FirstItemSelector Instance = new FirstItemSelector();
}

[Serializable]
internal sealed class StringFormatClosure : FSharpFunc<string,string>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<string,string> Inner;
[System.Diagnostics.DebuggerNonUserCode]
internal StringFormatClosure(FSharpFunc<string,string> inner) {
    this.Inner = inner;
}
/// <summary>
/// Final link for a chain whose last argument is a string. It forwards that string unchanged to the
/// inner function.
/// </summary>
public override string Invoke(string arg30) => this.Inner.Invoke(arg30);
}

[Serializable]
internal sealed partial class CurriedStringFormatClosureE : FSharpFunc<int,FSharpFunc<string,string>>
{
/// <summary>
/// Holds the function this closure wraps: one that takes an int and returns a string-to-string
/// function.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<int,FSharpFunc<string,string>> Inner;
}
}
