/*
 * Holds process-wide settings for an intake step: JSON serializer options, embedded resources
 * (rules, schema, kit guide) that load only when first needed, and fixed word lists and regular
 * expressions for checking a text that starts with a "ds2 v1;" header and is split into named
 * sections. The static constructor sets every field except LoadCount once, before any member is
 * first read. The Lazy fields hand the actual loading to the loader instances in HostIntake, which
 * run when Value is first read. Other code reads the fields directly, and only PlainJsonOptions
 * and LoadCount are not readonly.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Serialization {
  /// <summary>
  /// Every field carries DebuggerBrowsable(Never), so debugger variable windows hide it. Reading
  /// any member runs the static constructor first.
  /// </summary>
  internal static class IntakeConstants {
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly JsonSerializerOptions CompactJsonOptions;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static JsonSerializerOptions PlainJsonOptions;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Lazy<byte[]> LazyRulesBytes;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Lazy<byte[]> LazySchemaBytes;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Lazy<JsonObject> LazyJsonDocument;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Lazy<global::Melronor.Host.HostIntake.IntakeRules> LazyIntakeRules;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> SectionKeys;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> TrailingSectionKeys;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> ReservedWords;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex IdentifierPattern;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly IDictionary<string, Regex> CodePatternsByPrefix;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> ColumnNames;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> ExtendedColumnNames;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex HeaderPattern;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex CommentOrStringPattern;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex UpperCaseCodePattern;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex NumericLiteralPattern;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex SeparatorPattern;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<Tuple<string, string>> ConversionExamples;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> FlowOperators;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> ReportFieldNames;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Lazy<byte[]> LazyTemplateBytes;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Lazy<string> LazyGuideText;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Lazy<string> LazyPromptText;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Lazy<Tuple<string[], int[]>> LazyLineIndex;
    /// <summary>
    /// Never set in the static constructor, so it starts at the int default of 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int LoadCount;
    static IntakeConstants() {
      // Uses default settings: indented output is off and the default encoder escapes non-ASCII
      // text.
      PlainJsonOptions = new JsonSerializerOptions();
      // System.Text.Json refuses changes to options after their first use in serialization, so
      // these setters only work if HostIntake.JsonOptions has not been used yet. The relaxed
      // encoder writes non-ASCII text such as Korean names unescaped.
      global::Melronor.Host.HostIntake.JsonOptions.WriteIndented = false;
      global::Melronor.Host.HostIntake.JsonOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
      CompactJsonOptions = global::Melronor.Host.HostIntake.JsonOptions;
      // Creating a Lazy does no loading. Each loader instance runs once, when its Value is first
      // read.
      LazyRulesBytes = LazyExtensions.Create<byte[]>(global::Melronor.Host.HostIntake.EmbeddedRulesJson.Instance);
      LazySchemaBytes = LazyExtensions.Create<byte[]>(global::Melronor.Host.HostIntake.EmbeddedSchemaJson.Instance);
      LazyJsonDocument = LazyExtensions.Create<JsonObject>(global::Melronor.Host.HostIntake.SchemaJsonParser.Instance);
      LazyIntakeRules = LazyExtensions.Create<global::Melronor.Host.HostIntake.IntakeRules>(global::Melronor.Host.HostIntake.RulesLoader.Instance);
      // Lists 19 section keys in a fixed order. Being an F# list, it keeps that order for anything
      // that walks the sections.
      SectionKeys = ListModule.OfArray(new string[] { "sources", "transcript", "visuals", "systems", "actions", "works", "order", "cycle", "mutex", "guards", "signals", "io", "apis", "products", "zones", "timeline", "assumptions", "unknowns", "ignored" });
      // Lists the 13 keys of SectionKeys from "systems" to "timeline" in the same order. It leaves
      // out the first three keys and the last three ("assumptions", "unknowns", "ignored").
      TrailingSectionKeys = ListModule.OfArray(new string[] { "systems", "actions", "works", "order", "cycle", "mutex", "guards", "signals", "io", "apis", "products", "zones", "timeline" });
      // The F# set compares strings ordinally, so lookups are case-sensitive: "flow" is reserved
      // but "Flow" is not.
      ReservedWords = SetModule.OfArray(new string[] { "ds2", "project", "system", "active", "flow", "work", "finished", "api", "command", "observe", "reset", "product", "exclude", "token", "variable", "writable", "min", "max", "when", "while", "skip", "reuse", "completed", "drop", "duration", "output", "input", "at", "contact", "no", "nc", "rise", "fall", "action", "sensing", "normal", "pulse", "latch", "virtual", "bool", "int32", "float32", "string", "true", "false", "and", "or", "not", "in", "origin" });
      // Matches a name whose first character is a letter or underscore, with word characters after
      // it. Unicode letters count, so "재준비" and "x1" match, while "1x" and "a-b" do not.
      IdentifierPattern = new Regex("^[^\\W\\d]\\w*$", RegexOptions.CultureInvariant);
      // Holds one code pattern for each of the first three section keys. The ranges are S1 to S16,
      // T1 to T1000 and V1 to V300. Leading zeros fail: "S01" and "V0" don't match, and neither
      // does "T1001".
      CodePatternsByPrefix = ExtraTopLevelOperators.CreateDictionary<string, Regex>(ListModule.OfArray(new Tuple<string, Regex>[] { new Tuple<string, Regex>("sources", new Regex("^S([1-9]|1[0-6])$")), new Tuple<string, Regex>("transcript", new Regex("^T([1-9][0-9]{0,2}|1000)$")), new Tuple<string, Regex>("visuals", new Regex("^V([1-9][0-9]?|[12][0-9]{2}|300)$")) }));
      ColumnNames = SetModule.OfArray(new string[] { "name", "time", "init", "calls", "addr" });
      // Adds "order" and "cycle" to the five names in ColumnNames.
      ExtendedColumnNames = SetModule.OfArray(new string[] { "name", "time", "init", "calls", "addr", "order", "cycle" });
      // Anchored at the start of the input, with optional leading whitespace. "  ds2 v1 ;"
      // matches, but "ds2v1;" and "DS2 v1;" do not, because the match is case-sensitive and needs
      // whitespace between the two words.
      HeaderPattern = new Regex("\\A\\s*ds2\\s+v1\\s*;", RegexOptions.CultureInvariant);
      CommentOrStringPattern = new Regex("\"(?:\\\\.|[^\"\\\\])*\"|/\\*[\\s\\S]*?\\*/|//[^\\n]*", RegexOptions.CultureInvariant);
      // Requires at least one "-" or "_" group. "CV-S1" and "R-ENTRY-WORK" match, while "ABC",
      // "CV-" and "cv-s1" do not.
      UpperCaseCodePattern = new Regex("^[A-Z][A-Z0-9]*(?:[-_][A-Z0-9]+)+$", RegexOptions.CultureInvariant);
      // Accepts either "." or "," as the decimal mark, so "1.5" and "1,5" both match. "-1", "1."
      // and ".5" do not.
      NumericLiteralPattern = new Regex("^\\d+(?:[.,]\\d+)?$", RegexOptions.CultureInvariant);
      // Matches a run of separator characters as one match. Splitting "X.a > (Y.b, Z.c)" on it
      // gives X, a, Y, b, Z, c and then an empty string, because the text ends with ")".
      SeparatorPattern = new Regex("[.\\s/(),>]+", RegexOptions.CultureInvariant);
      // Each pair is a rule code and its conversion text, and every code here matches
      // UpperCaseCodePattern. The list keeps its order, and the same code never appears twice.
      ConversionExamples = ListModule.OfArray(new Tuple<string, string>[] { new Tuple<string, string>("CV-S1", "복동 장치(동작 A·B, init=B) → work A { duration …; } work B finished { duration …; } A <|> B; api A = 동작.A; api B = 동작.B;"), new Tuple<string, string>("CV-S2", "단동 장치(동작 A) → work A { duration …; } work 재준비; A =|> 재준비; api A = 동작.A;"), new Tuple<string, string>("CV-S3", "다동작 장치(동작 A1·A2) → 동작마다 CV-S2, 재준비 이름 <A>재준비"), new Tuple<string, string>("CV-C1", "제어기 → project 안 active C;(여럿이면 active A, B;) + system C { … }"), new Tuple<string, string>("CV-AA", "제어기 둘 + 인계 → 공개 쪽 observe 준비됨 = 흐름.작업; 읽는 쪽 when (공급기.준비됨 = true);"), new Tuple<string, string>("CV-W1", "작업(calls 없음) → work W { duration t; }(시간 없으면 work W;)"), new Tuple<string, string>("CV-W2", "작업(calls) → work W { s1 > s2 > …; } 단계 하나는 X.a, 여럿은 (X.a, Y.b)"), new Tuple<string, string>("CV-O1", "순서 seq → A => B => C;"), new Tuple<string, string>("CV-O2", "fork / and_join / or_join → A => (B, C); / (B, C) => D; / B => D; C => D;"), new Tuple<string, string>("CY-1", "명령마다 1사이클, 작업 3개 이상 → A => B => … =|> Z; 첫 작업으로 되돌리는 간선 금지"), new Tuple<string, string>("CY-2", "명령마다 1사이클, 작업 2개 → A =|> B;"), new Tuple<string, string>("CY-3", "명령마다 1사이클, 작업 1개 → work 시작; 시작 =|> W; api 한사이클 { command 공정.시작; observe 공정.W; } (R-ENTRY-WORK, // 추정:)"), new Tuple<string, string>("CY-4", "자동 반복 → CY-1 + Z =|> A;"), new Tuple<string, string>("CY-5", "한 번 → => 만"), new Tuple<string, string>("CY-6", "갈래(한 작업 뒤 둘 이상·OR 합류) → 끝 작업(뒤 순서가 없는 작업)으로 들어가는 링크마다 =|>, 나머지 링크는 =>(예: A =|> B; A =|> C;), 첫 작업으로 되돌리는 간선 금지"), new Tuple<string, string>("CV-M1", "상호배타 → 장치 flow 안 A <|> B; 한 줄(다른 연산자와 섞지 않음)"), new Tuple<string, string>("CV-G1", "가드 when/while/interlock → 작업 안 when (식); / while (식); / interlock (식) \"사유\";"), new Tuple<string, string>("CV-G2", "가드 skip → skip when (token.f = v);"), new Tuple<string, string>("CV-V1", "신호 variable → variable <type> X = <init> { writable true; }, 가드는 variable.X"), new Tuple<string, string>("CV-V2", "신호 sensor + addr → 제어기 안 observe X { input bool at \"<addr>\" == true; contact no|nc; }"), new Tuple<string, string>("CV-V3", "신호 sensor, 주소 없음 → CV-V1 형태, 가정한 초기값은 // 추정:"), new Tuple<string, string>("CV-V4", "신호 lamp → 장치 안 observe 램프 = 동작.X;"), new Tuple<string, string>("CV-V5", "신호 token → product 필드 + token.f"), new Tuple<string, string>("CV-I1", "io + addr → 그 동작을 부르는 제어기 작업의 호출 블록 D.a { output bool at \"<out>\" = true; input bool at \"<in>\" == true; } (장치 work 안 주소는 DS2-E026)"), new Tuple<string, string>("CV-I2", "io, 심볼만 → I/O 문장 없음, 동작 줄 끝 // 근거: <심볼>"), new Tuple<string, string>("TL-1", "시간 글자가 없고 출처가 PRINTED·REAL_TIME 이면 readBack 의 'Nms(유도)' 값을 duration 으로 쓴다(직접 계산하지 않는다)"), new Tuple<string, string>("TL-3", "막대 끝 = 반대 동작 시작(R-RETURN-AT-BAR-END, 시간 없음)"), new Tuple<string, string>("CV-A1", "api, command ≠ observe → api N { command 공정.A; observe 공정.B; }"), new Tuple<string, string>("CV-A2", "수동 작업 → 관계문 없이 flow 수동 { … }, 버튼마다 api N = 수동.W;"), new Tuple<string, string>("CV-P1", "제품 → project 안 product P { <type> f = <init>; }, 진입 api 블록에 product P;, 퇴출 작업 W(exit) 뒤에 W => exit;"), new Tuple<string, string>("CV-Z1", "정원 → zone_mutex Z { capacity = k; members = [A, B]; }") });
      // SeparatorPattern also covers ">", so splitting with it removes a bare ">" operator but
      // leaves the "=" or "|" of the longer operators in the parts.
      FlowOperators = SetModule.OfArray(new string[] { ">", "=>", "|>", ">|", "=|>" });
      // Lists 22 report field names in a fixed order.
      ReportFieldNames = ListModule.OfArray(new string[] { "schema", "serverPerception", "rulesVersion", "rulesSha256", "kinds", "profile", "kit", "sheet", "fidelity", "nextAction", "findings", "findingsTotal", "findingsOmitted", "coverage", "readBack", "conversionCard", "audit", "behavior", "rt", "questions", "report", "budget" });
      // These four values also load only when first read. The LazyLineIndex pair has a string
      // array and an int array, filled by HeadingLevelParser.
      LazyTemplateBytes = LazyExtensions.Create<byte[]>(global::Melronor.Host.HostIntake.KitGuideResourceLoader.Instance);
      LazyGuideText = LazyExtensions.Create<string>(global::Melronor.Host.HostIntake.KitGuideHashComputer.Instance);
      LazyPromptText = LazyExtensions.Create<string>(global::Melronor.Host.HostIntake.KitGuideTextReader.Instance);
      LazyLineIndex = LazyExtensions.Create<Tuple<string[], int[]>>(global::Melronor.Host.HostIntake.HeadingLevelParser.Instance);
    }
  }
}
