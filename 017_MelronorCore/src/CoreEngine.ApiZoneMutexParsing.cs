/*
 * Parses two kinds of declarations from a token array: `api` declarations and `zone_mutex`
 * declarations. All methods share a single cursor (`pos`), which each read moves forward. Problems
 * are added to `syntaxDiags`. Some paths throw `Ds2SyntaxException` when `recoverOnError` is
 * false. `ReadApiReferenceOrigin` and `ReadObserveReference` pair each parsed reference with the
 * exact tokens it consumed; `ParseApiDecl` gathers these into an `ApiDeclarationOrigin` that it
 * appends to `apiDeclarationOrigins`. `ParseZoneMutexDecl` reads `capacity` and `members`
 * properties and calls `ReportZoneMutexMissingEquals` when a value follows its keyword with no
 * '='.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core {
public static partial class CoreEngine {
/// <summary>
/// Saves `pos` before calling `dew`, then copies the tokens `dew` consumed, from `start` to `pos -
/// 1`, into the origin, clamped to the array bounds. Example: `start` = 5 and `dew` moves `pos` to
/// 8, so `end` = 7 and tokens 5, 6 and 7 are copied (count 3). If `dew` consumes nothing, `end` is
/// `start - 1` and the slice is empty.
/// </summary>
static internal ApiReferenceOrigin ReadApiReferenceOrigin(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, List<Tuple<Tuple<Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<Tuple<string, FSharpOption<string>>> referenceOwner, ApiReferenceRole role) {
var start = pos.contents;
var refRole = role;
var name = CoreEngine.dew(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null);
var end = pos.contents - 1;
int start2;
// Clamps the first copied index at 0 so the copy never reads before the array.
if ((start >= 0)) {
start2 = start;
} else {
start2 = 0;
}
var from = start2;
int end2;
// Clamps the last copied index to the final token, so a cursor that ran past the end still yields
// a valid slice.
if ((end < (0 + toks.Length))) {
end2 = end;
} else {
end2 = (0 + toks.Length) - 1;
}
var to = end2;
var nCount = (to - from) + 1;
int clampedCount;
// A negative count arises when nothing was consumed (`end` < `start`); it becomes an empty slice
// instead of an invalid array size.
if ((nCount < 0)) {
clampedCount = 0;
} else {
clampedCount = nCount;
}
var count = clampedCount;
var slice = new Tok[count];
var originName = name;
var originRole = refRole;
var start_1 = 0;
var nEnd = count - 1;
if ((nEnd >= start_1)) {
// Copies `count` tokens so that `slice[0]` is `toks[from]`.
foreach (var idx in Enumerable.Range(0, (nEnd + 1) - start_1)) {
var i = idx + start_1;
slice[i] = toks[from + i];
}
}
return new ApiReferenceOrigin(originRole, originName, slice);
}

/// <summary>
/// Reads an observe target with `parseRawExpression` (last argument `true`) and appends an
/// observe-role origin to `apiReferences`, which `ParseApiDecl` passes as its own `myRefs`. The
/// recorded slice leaves out a trailing ';'. Example: `start` = 10 and `pos` ends at 13 with
/// `toks[12]` = ";", so the slice is tokens 10 and 11.
/// </summary>
static internal string ReadObserveReference(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, List<Tuple<bool, Tok[]>> rawNameProofSources, List<ApiReferenceOrigin> apiReferences, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, Microsoft.FSharp.Core.Unit unitVar0) {
var start = pos.contents;
var name = CoreEngine.parseRawExpression(recoverOnError, syntaxDiags, toks, sourceLines, rawNameProofSources, sourceLanguageVersion, pos, true);
int end;
// The `pos.contents > start` test keeps `toks[start - 1]` from being read when the expression
// consumed nothing.
if (((pos.contents > start) && string.Equals(toks[pos.contents - 1].dup, ";"))) {
end = pos.contents - 1;
} else {
end = pos.contents;
}
var next = end;
// `Math.Max(0, ...)` makes the slice length zero rather than negative.
apiReferences.Add(new ApiReferenceOrigin(ApiReferenceRole.ApiObserveRole, name, ArrayModule.GetSubArray(toks, start, Math.Max(0, next - start))));
return name;
}

/// <summary>
/// Parses the text after the api name in one of three shapes: `= [reset] ref [.. ref];` (shortcut
/// or range form), `{ ... }` (block form), or a bare `;`. `refKind` tracks which shape was seen and
/// stays `ApiOtherForm` for the bare one. Each form fills the optional fields it supports; the rest
/// stay null.
/// </summary>
static internal ApiDecl ParseApiDecl(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, List<Tuple<bool, Tok[]>> rawNameProofSources, List<Tuple<Tuple<Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins, List<ApiDeclarationOrigin> apiDeclarationOrigins, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<Tuple<string, FSharpOption<string>>> referenceOwner, string sysPath) {
var name = CoreEngine.parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null);
// Formats `sysPath` and the name as "%s.%s", e.g. "Sys" and "Api1" give "Sys.Api1". Api
// diagnostics use this as their scope.
string stableScopeRef = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>("%s.%s")), sysPath, name);
FSharpOption<string> product = null;
FSharpOption<string> shortcut = null;
var resetCommand = false;
FSharpOption<string> command = null;
FSharpOption<string> observe = null;
var haveCommand = false;
var haveObserve = false;
var haveProduct = false;
var refKind = ApiSourceForm.ApiOtherForm;
var myRefs = new List<ApiReferenceOrigin>();
// An optional ": token" right after the name sets `product` from that token's `dup` text.
if (CoreEngine.tryExpectQuiet(toks, pos, ":")) {
product = FSharpOption<string>.Some(CoreEngine.readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup);
}
if (CoreEngine.tryExpectQuiet(toks, pos, "=")) {
// `reset` is recognised only right after '=', so it can set `resetCommand` only in the shortcut
// and range forms.
if (CoreEngine.tryExpectQuiet(toks, pos, "reset")) {
resetCommand = true;
}
var shortcutOrigin = CoreEngine.ReadApiReferenceOrigin(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, ApiReferenceRole.ApiShortcutRole);
// The range form applies only when `sourceLanguageVersion` is exactly "ds2/v2" and ".." follows
// the first reference. The first reference is then recorded again under the command role with the
// same tokens, and `shortcut` stays null.
if ((string.Equals(sourceLanguageVersion.contents, "ds2/v2") && CoreEngine.tryExpectQuiet(toks, pos, ".."))) {
refKind = ApiSourceForm.ApiRangeForm;
myRefs.Add(new ApiReferenceOrigin(ApiReferenceRole.ApiCommandRole, shortcutOrigin.Reference, shortcutOrigin.Tokens));
var observeOrigin = CoreEngine.ReadApiReferenceOrigin(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, ApiReferenceRole.ApiObserveRole);
myRefs.Add(observeOrigin);
command = FSharpOption<string>.Some(shortcutOrigin.Reference);
observe = FSharpOption<string>.Some(observeOrigin.Reference);
} else {
// Any other single reference after '=' is a shortcut; it keeps its shortcut-role origin.
refKind = ApiSourceForm.ApiShortcutForm;
myRefs.Add(shortcutOrigin);
shortcut = FSharpOption<string>.Some(shortcutOrigin.Reference);
}
// Both '=' forms must end with ';'.
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
} else if (CoreEngine.tryExpectQuiet(toks, pos, "{")) {
// The '{' token is kept so an empty-block error can point at it.
var lbrace = toks[pos.contents - 1];
refKind = ApiSourceForm.ApiBlockForm;
var firstTok = CoreEngine.tryPeekToken(toks, pos, null);
if (FSharpOption<Tok>.get_IsSome(firstTok)) {
var tokenOption = firstTok;
var tokenAfter = tokenOption.Value;
// "{}" reports DS2-E001 at the '{'. With recovery on, the loop below then consumes the '}' at
// once, so the declaration has no command or observe.
if (string.Equals(tokenAfter.dup, "}")) {
syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", stableScopeRef, lbrace.duq, lbrace.dur, lbrace.dus, lbrace.dut, "Empty 'api' block is not allowed", "Declare at least one 'command' or 'observe' inside the api block."));
if (!recoverOnError) {
throw new Ds2SyntaxException("DS2-E001", "Empty 'api' block is not allowed");
}
}
}
// The '}' check runs first and consumes the brace; the length check stops the loop on an unclosed
// block at end of input.
while ((!CoreEngine.tryExpectQuiet(toks, pos, "}") && (pos.contents < toks.Length))) {
if (CoreEngine.tryExpectQuiet(toks, pos, "command")) {
// A repeated `command` is reported as DS2-E003 but still parsed; the later reference overwrites
// `command` and both origins stay in `myRefs`.
if (haveCommand) {
var ref4 = CoreEngine.currentTokenRange(toks, pos, null);
syntaxDiags.Add(new Diagnostic("DS2-E003", defaultSpecCodeFor("DS2-E003"), "error", stableScopeRef, ref4.Item1, ref4.Item2, ref4.Item3, ref4.Item4, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>("Duplicate 'command' in api '%s'")).Invoke(name), CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-E003")));
}
haveCommand = true;
// The '=' before the reference is optional and consumed if present.
var hasExplicitMapping = CoreEngine.tryExpectQuiet(toks, pos, "=");
var origin = CoreEngine.ReadApiReferenceOrigin(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, ApiReferenceRole.ApiCommandRole);
myRefs.Add(origin);
command = FSharpOption<string>.Some(origin.Reference);
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
} else if (CoreEngine.tryExpectQuiet(toks, pos, "status")) {
var ref6 = CoreEngine.currentTokenRange(toks, pos, null);
var item = ref6.Item1;
var item2 = ref6.Item2;
var item3 = ref6.Item3;
var item4 = ref6.Item4;
// `status` produces the DS2-W006 warning and is then handled exactly like `observe`. Because both
// keywords set the same `haveObserve` flag, mixing them is reported as a duplicate.
syntaxDiags.Add(new Diagnostic("DS2-W006", defaultSpecCodeFor("DS2-W006"), "warning", stableScopeRef, item, item2, item3, item4, "Legacy keyword 'status' in api block is deprecated; canonical EBNF requires 'observe'", CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-W006")));
if (haveObserve) {
syntaxDiags.Add(new Diagnostic("DS2-E003", defaultSpecCodeFor("DS2-E003"), "error", stableScopeRef, item, item2, item3, item4, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>("Duplicate 'observe' in api '%s'")).Invoke(name), CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-E003")));
}
haveObserve = true;
var hasExplicitMapping1 = CoreEngine.tryExpectQuiet(toks, pos, "=");
// No separate ';' check follows an observe member, unlike command and product.
// `ReadObserveReference` adds its origin to `myRefs` itself.
observe = FSharpOption<string>.Some(CoreEngine.ReadObserveReference(recoverOnError, syntaxDiags, toks, sourceLines, rawNameProofSources, myRefs, sourceLanguageVersion, pos, null));
} else if (CoreEngine.tryExpectQuiet(toks, pos, "observe")) {
if (haveObserve) {
var ref7 = CoreEngine.currentTokenRange(toks, pos, null);
var item5 = ref7.Item1;
var item6 = ref7.Item2;
var item7 = ref7.Item3;
var item8 = ref7.Item4;
syntaxDiags.Add(new Diagnostic("DS2-E003", defaultSpecCodeFor("DS2-E003"), "error", stableScopeRef, item5, item6, item7, item8, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>("Duplicate 'observe' in api '%s'")).Invoke(name), CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-E003")));
}
haveObserve = true;
var hasExplicitMapping2 = CoreEngine.tryExpectQuiet(toks, pos, "=");
observe = FSharpOption<string>.Some(CoreEngine.ReadObserveReference(recoverOnError, syntaxDiags, toks, sourceLines, rawNameProofSources, myRefs, sourceLanguageVersion, pos, null));
} else if (CoreEngine.tryExpectQuiet(toks, pos, "product")) {
// `haveProduct` is set only inside the block, so a product given with ':' and then again in the
// block produces no duplicate report; the block value replaces it.
if (haveProduct) {
var ref8 = CoreEngine.currentTokenRange(toks, pos, null);
syntaxDiags.Add(new Diagnostic("DS2-E003", defaultSpecCodeFor("DS2-E003"), "error", stableScopeRef, ref8.Item1, ref8.Item2, ref8.Item3, ref8.Item4, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>("Duplicate 'product' in api '%s'")).Invoke(name), CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-E003")));
}
haveProduct = true;
var hasExplicitMapping3 = CoreEngine.tryExpectQuiet(toks, pos, "=");
// A block product is read with `dew` but is not added to `myRefs`, so it has no recorded token
// origin.
product = FSharpOption<string>.Some(CoreEngine.dew(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null));
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
} else {
// Any other token is an error. Its location comes from the peeked token, or from
// `currentTokenRange` when no token remains.
var firstTok1 = CoreEngine.tryPeekToken(toks, pos, null);
Tuple<int, int, int, int> span;
if (FSharpOption<Tok>.get_IsSome(firstTok1)) {
var tokenOption1 = firstTok1;
var tokenAfter2 = tokenOption1.Value;
span = new Tuple<int, int, int, int>(tokenAfter2.duq, tokenAfter2.dur, tokenAfter2.dus, tokenAfter2.dut);
} else {
span = CoreEngine.currentTokenRange(toks, pos, null);
}
var span1 = span;
var item12 = span1.Item1;
var item13 = span1.Item2;
var item14 = span1.Item3;
var item15 = span1.Item4;
FSharpOption<string> tok;
if (FSharpOption<Tok>.get_IsSome(firstTok1)) {
var tokenOption2 = firstTok1;
var tokenAfter3 = tokenOption2.Value;
tok = FSharpOption<string>.Some(tokenAfter3.dup);
} else {
tok = null;
}
string text;
if (tok != null) {
text = tok.Value;
} else {
// At end of input the message names "<eof>" instead of a token.
text = "<eof>";
}
var got = text;
string message;
// A stray ';' gets its own wording because "Unexpected ';'" would be unclear.
if (string.Equals(got, ";")) {
message = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>("Unexpected empty statement ';' in api '%s'; only 'command', 'observe', and 'product' members are allowed")).Invoke(name);
} else {
message = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>("Unexpected '%s' in api '%s'; only 'command', 'observe', and 'product' members are allowed")), got, name);
}
var msg = message;
syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", stableScopeRef, item12, item13, item14, item15, msg, "Use only 'command <Work>;', 'observe <Work>;', and optional 'product <Product>;' inside an 'api { ... }' block."));
if (!recoverOnError) {
throw new Ds2SyntaxException("DS2-E001", msg);
}
// With recovery on, `dev` is called before the loop tries the next member.
CoreEngine.dev(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
}
}
} else {
// Bare form: nothing but ';' may follow the name and optional product.
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
}
var decl = new ApiDecl(name, product, shortcut, resetCommand, command, observe);
// The origin record stores the current `referenceOwner` together with a list made from `myRefs` in
// the order the references were read.
apiDeclarationOrigins.Add(new ApiDeclarationOrigin(referenceOwner.contents, decl, refKind, SeqModule.ToList(myRefs)));
return decl;
}

/// <summary>
/// Builds a repair that replaces the value token's text with "= " plus that text, using the source
/// line at `valueTok.duq` and column `valueTok.dur`, turns it into a sentence for the message, and
/// reports DS2-E001 through `dib`. It does not move `pos`, so the caller goes on reading the value
/// as though '=' had been present.
/// </summary>
static internal void ReportZoneMutexMissingEquals(bool recoverOnError, List<Diagnostic> syntaxDiags, string[] sourceLines, string zmName, Tok valueTok) {
var repair = repairForToken(CoreEngine.sourceLineAt(sourceLines, valueTok.duq), valueTok.dur, valueTok.dup, "= " + valueTok.dup);
var actual = repairSentence(valueTok.duq, repair.Item1, repair.Item2);
CoreEngine.dib(recoverOnError, syntaxDiags, zmName, "DS2-E001", valueTok, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>("zone_mutex 속성은 \'capacity = N;\' 과 \'members = [A, B];\' 로 쓴다(\'=\' 누락). %s")).Invoke(actual), "예: zone_mutex 가공존 { capacity = 1; members = [가공, 검사]; }");
}

/// <summary>
/// Peeks the token before the name so a missing `capacity` can be reported there. `capacity` starts
/// at 1 and keeps that value if no valid integer is parsed. Properties may come in any order; a
/// repeated property is reported and the later one wins.
/// </summary>
static internal ZoneMutexDecl ParseZoneMutexDecl(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, List<Tuple<Tuple<Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<Tuple<string, FSharpOption<string>>> referenceOwner, Microsoft.FSharp.Core.Unit unitVar0) {
var openTok = CoreEngine.tryPeekToken(toks, pos, null);
var name = CoreEngine.parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null);
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "{");
var capacity = 1;
var capacitySeen = false;
var membersSeen = false;
var memberNames = new List<string>();
while ((!CoreEngine.tryExpectQuiet(toks, pos, "}") && (pos.contents < toks.Length))) {
if (CoreEngine.tryExpectQuiet(toks, pos, "capacity")) {
var otherTok = toks[pos.contents - 1];
// A second `capacity` is reported as DS2-E003; the value is still parsed and overwrites the first.
if (capacitySeen) {
CoreEngine.dib(recoverOnError, syntaxDiags, name, "DS2-E003", otherTok, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>("Duplicate single-slot property \'capacity\' in zone_mutex \'%s\'")).Invoke(name), CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-E003"));
}
capacitySeen = true;
var firstTok = CoreEngine.tryPeekToken(toks, pos, null);
if (FSharpOption<Tok>.get_IsSome(firstTok)) {
var tokenOption = firstTok;
var tokenAfter = tokenOption.Value;
// An INT or a sign right after `capacity` means '=' was left out. That is reported without
// consuming anything, and the value is still parsed. Any other token goes through `tryExpect` for
// '='.
if (((string.Equals(tokenAfter.duo, "INT") || string.Equals(tokenAfter.dup, "-")) || string.Equals(tokenAfter.dup, "+"))) {
CoreEngine.ReportZoneMutexMissingEquals(recoverOnError, syntaxDiags, sourceLines, name, tokenAfter);
} else {
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "=");
}
} else {
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "=");
}
string sign;
// An optional leading '-' or '+' is consumed separately; `shown` puts it back in front of the
// digits for messages.
if (CoreEngine.tryExpectQuiet(toks, pos, "-")) {
sign = "-";
} else if (CoreEngine.tryExpectQuiet(toks, pos, "+")) {
sign = "+";
} else {
sign = "";
}
var sign1 = sign;
var negate = string.Equals(sign1, "-");
var dtok = CoreEngine.readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
var shown = sign1 + dtok.dup;
// A non-integer value is reported as DS2-E015 and `capacity` keeps its previous value.
if (!string.Equals(dtok.duo, "INT")) {
CoreEngine.dib(recoverOnError, syntaxDiags, name, "DS2-E015", dtok, FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>("zone_mutex \'%s\' capacity must be an integer >= 1, got \'%s\'")), name, shown), CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-E015"));
} else {
var magnitude = 0;
// Only the digits are parsed and the sign is applied afterwards. For example, "- 3" gives
// magnitude 3 and capacity -3. Digits beyond the int range fail `TryParse` and give the
// out-of-range message. Zero and negative values are stored as they are in this method.
if (int.TryParse(dtok.dup, out magnitude)) {
int signedValue;
if (negate) {
signedValue = -magnitude;
} else {
signedValue = magnitude;
}
capacity = signedValue;
} else {
CoreEngine.dib(recoverOnError, syntaxDiags, name, "DS2-E015", dtok, FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>("zone_mutex \'%s\' capacity integer out of range: \'%s\'")), name, shown), CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-E015"));
}
}
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
} else if (CoreEngine.tryExpectQuiet(toks, pos, "members")) {
var otherTok1 = toks[pos.contents - 1];
if (membersSeen) {
CoreEngine.dib(recoverOnError, syntaxDiags, name, "DS2-E003", otherTok1, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>("Duplicate single-slot property \'members\' in zone_mutex \'%s\'")).Invoke(name), CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-E003"));
}
membersSeen = true;
var firstTok1 = CoreEngine.tryPeekToken(toks, pos, null);
if (FSharpOption<Tok>.get_IsSome(firstTok1)) {
var tokenOption1 = firstTok1;
var tokenAfter2 = tokenOption1.Value;
// '[' right after `members` means '=' was left out; the list is still read.
if (string.Equals(tokenAfter2.dup, "[")) {
CoreEngine.ReportZoneMutexMissingEquals(recoverOnError, syntaxDiags, sourceLines, name, tokenAfter2);
} else {
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "=");
}
} else {
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "=");
}
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "[");
// "[]" gives no member names; otherwise names are read with `dew`, separated by commas, until a
// name is not followed by ',', and then ']' is required.
if (!CoreEngine.tryExpectQuiet(toks, pos, "]")) {
// The length check ends the list at end of input even if a comma was just consumed.
while ((true && (pos.contents < toks.Length))) {
memberNames.Add(CoreEngine.dew(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null));
if (!CoreEngine.tryExpectQuiet(toks, pos, ",")) {
break;
}
}
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, "]");
}
CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
} else {
var value = CoreEngine.tryPeekToken(toks, pos, null);
// An unknown member is reported only when a token exists; `dev` is called either way before the
// loop retries.
if (FSharpOption<Tok>.get_IsSome(value)) {
var tokenOption2 = value;
var token = tokenOption2.Value;
CoreEngine.dib(recoverOnError, syntaxDiags, name, "DS2-E001", token, FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>("Unexpected member \'%s\' in zone_mutex \'%s\'; only \'capacity\' and \'members\' are allowed")), token.dup, name), "Use only \'capacity = <IntLit>;\' and \'members = [WorkA, WorkB];\' inside a zone_mutex block.");
}
CoreEngine.dev(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
}
}
// A missing `capacity` is reported at the token peeked before the name, and only if that token
// existed. The returned capacity is then the default 1.
if (!capacitySeen && FSharpOption<Tok>.get_IsSome(openTok)) {
CoreEngine.dib(recoverOnError, syntaxDiags, name, "DS2-E015", openTok.Value, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>("zone_mutex \'%s\' requires explicit \'capacity = <IntLit >= 1>;\'")).Invoke(name), CoreEngine.recoveryHintFor(sourceLanguageVersion, "DS2-E015"));
}
// Member names keep their source order; duplicates are not removed here.
return new ZoneMutexDecl(name, capacity, SeqModule.ToList(memberNames));
}
}
}
