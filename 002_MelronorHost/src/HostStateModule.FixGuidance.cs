/*
 * Builds JSON payloads for a host's guide and repair responses. PopulateGuide copies document
 * metadata, and optionally the guide content, into a guide object. AddFixGuidance and
 * AddDiagnosticFixGuidance append entries to a caller-owned JsonArray. Each diagnostic entry gets
 * its source line text, an enriched fix hint, a quick fix and a guide reference. GuideForCode maps
 * a diagnostic code to a section and advice, and FormatGuide renders that reference in one of two
 * styles chosen by the guide language. ClampScanCount caps requested scans for public MCP calls.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
namespace Melronor.Host;
public static partial class HostStateModule{
    /// <summary>
    /// Reads ResultValue without checking the case, so callers must pass an Ok result. Each of the
    /// seven metadata keys is always written, as a deep clone or as null when the row lacks it or
    /// holds null. Cloning is needed because a JsonNode can belong to only one parent.
    /// </summary>
    internal static void PopulateGuide(bool includeGuide,bool wants3d,JsonObject guideObj,FSharpResult<JsonObject,Tuple<string,string>> matchValue_0,Unit unitVar)
{
    JsonObject row=matchValue_0.ResultValue;
    FSharpList<string> keys=(ListModule.OfArray(new[]
    {
        "document_id",
        "title",
        "specVersion",
        "languageVersion",
        "sourceSha256",
        "sourceUrl",
        "buildCommit"
    }));
    FSharpList<string> ks=keys;
    // Walks the F# list until it reaches the empty list, whose TailOrNull is null, so every key is
    // visited once.
    while(ks.TailOrNull is not null)
    {
        string key=ks.HeadOrDefault;
        guideObj[key]=(row.ContainsKey(key)&&row[key] is not null)?row[key]!.DeepClone():null;
        ks=ks.TailOrNull;
    }
    guideObj["available"]=JsonValue.Create(true);
    if(includeGuide)
{
    // A missing or null content field becomes the empty string, which has no marker and so falls
    // into the full-content branch with profile FULL.
    string content1=(row.ContainsKey("content")&&row["content"] is not null)?row["content"]!.GetValue<string>():"";
    int num=content1.IndexOf("<!-- dsl-authoring-profile-end -->",StringComparison.Ordinal);
    // The full text is kept when 3D content is wanted or there is nothing to cut.
    // FULL_WITH_APPENDIX then records that an appendix is included.
    if(wants3d||num<0)
{
    guideObj["content"]=JsonValue.Create(content1);
    string value3=(num>=0)?"FULL_WITH_APPENDIX":"FULL";
    guideObj["contentProfile"]=JsonValue.Create(value3);
    return;
}
    // Keeps only the text before the marker, with trailing whitespace replaced by one newline. For
    // example, "Intro\n\n<!-- dsl-authoring-profile-end -->Appendix" becomes "Intro\n".
    string value5=content1.Substring(0,num).TrimEnd()+"\n";
    guideObj["content"]=JsonValue.Create(value5);
    guideObj["contentProfile"]=JsonValue.Create("DSL_AUTHORING");
    // Tells the reader how to get the dropped appendix back, either by calling again with
    // include3d:true or by reading the full document through docs_read.
    guideObj["omittedSections"]=JsonValue.Create("부록(기존 소스 이전·3D·통계)은 include3d:true 로 다시 부르거나 docs_read {document_id:'AI-ST-KIT'} 전문으로 읽는다.");
    return;
}
}
    /// <summary>
    /// Adds a hand-built entry with the same shape as diagnostic entries. Line and quickFix are
    /// explicitly null, so consumers see every key present.
    /// </summary>
    internal static void AddFixGuidance(JsonArray fixGuidance,string code,string message,string hint,string guide)
{
    var o=new JsonObject{["code"]=JsonValue.Create(code),["line"]=null,["message"]=JsonValue.Create(message),["fixHint"]=JsonValue.Create(hint),["quickFix"]=null,["guide"]=JsonValue.Create(guide)};
    fixGuidance.Add(o);
}
    /// <summary>
    /// Returns true at the first element equal to k by ordinal string comparison, and false for an
    /// empty list.
    /// </summary>
    internal static bool ListContains<T>(string k,T e,FSharpList<string> xs1)
{
    while(xs1.TailOrNull is not null)
    {
        if(string.Equals(k,xs1.HeadOrDefault))
        {
            return true;
        }
        xs1=xs1.TailOrNull;
    }
    return false;
}
    internal static string FormatGuide(string guideLanguage,string v1Sec,string v2Heading,string body)
{
    // Only the exact language "ds2/v2" uses the AI-ST-KIT style, quoting the v2 heading. Any other
    // value, null included, cites the v1 section number with the AI-KIT prefix.
    if(string.Equals(guideLanguage,"ds2/v2"))
{
    FSharpFunc<string,FSharpFunc<string,string>> format=PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("AI-ST-KIT '%s': %s"));
    return FSharpFunc<string,string>.InvokeFast(new FirstArgBoundStringFunc(format),v2Heading,body);
}else
{
    FSharpFunc<string,FSharpFunc<string,string>> format1=PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("AI-KIT %s: %s"));
    return FSharpFunc<string,string>.InvokeFast(new FirstArgBoundStringFuncAlt(format1),v1Sec,body);
}
}
    internal static string GuideForCode(string guideLanguage,string code)
{
    // Matches on the first eight characters, so "DS2-E001-x" selects the DS2-E001 guidance. Null
    // or short codes are used whole and fall through to the default unless they match exactly.
    string a=code??"";
    string prefix=a.Length>=8?a.Substring(0,8):a;
    switch(prefix)
    {
        case "DS2-E001":
            return FormatGuide(guideLanguage,"§6 E001","오류 코드 → 고침","식별자는 숫자 시작·'-' 금지; 선언 초기값은 '='(':= ' 금지); 물리 input 문장은 비교식 필수('input bool at \"%IX0.0.0\" == true;', 아날로그 구간은 'input float32 at \"%IW0.0.0\" in [-0.05, 0.05];'); 조건식(when/while/skip when)은 '=', '<>', 'AND', 'OR', 'NOT (a < b)', 'MOD'만 사용('==', '!=', '%', '&&', '||', 'rise()' 금지); 배열 선언은 '[s: N]' 및 인접 사슬 'Arr[1 => N];'은 단독 문장; 초기 완료는 'work W finished'('origin work' 금지); 로컬 observe는 'observe.' 없이 이름만 참조.");
        case "DS2-E005":
        // DS2-E005 and DS2-E010 share the same guidance text.
        case "DS2-E010":
            return FormatGuide(guideLanguage,"§5","자주 틀리는 것 (v1 습관 → v2)","변수는 반드시 'variable.이름'으로 참조하고, 같은 시스템의 observe는 접두어 없이 '이름'만 사용. 가짜 키워드(call/initial/if/origin work) 제거, api 매핑은 '플로우이름.워크이름'('api Lock = Motion.Lock;'), 시드는 'work 이름 finished'로 작성.");
        case "DS2-E007":
            return FormatGuide(guideLanguage,"§3","간선 연산자 의미표","'A <|> B;'는 한 줄에 단독. 다른 연산자와 섞지 않는다.");
        case "DS2-E012":
            return FormatGuide(guideLanguage,"§3","간선 연산자 의미표","'>'만으로 고리 금지. 명령 1회당 1사이클 체인은 'A => B =|> C;', 연속 순환은 마지막 링크를 '=|>'로 바꾸거나 'finished' 시드 + '|>' 짝 사용.");
        case "DS2-E016":
            return FormatGuide(guideLanguage,"§1","Work/Call 디자인 패턴","passive 장치 work 안에서는 다른 시스템을 부르지 않는다. 호출문을 active 제어기 work로 옮긴다.");
        case "DS2-E017":
            return FormatGuide(guideLanguage,"§2","Work/Call 디자인 패턴","한 work 안에서 같은 api 중복 호출·순환 호출 금지. 순서는 'a.x > b.y > c.z;' 체인 한 줄로.");
        case "DS2-E018":
            return FormatGuide(guideLanguage,"§5","Work/Call 디자인 패턴","다른 시스템의 work를 직접 부르지 말고 그 시스템의 api 이름으로 부른다.");
        case "DS2-E019":
            return FormatGuide(guideLanguage,"§4","핵심 구문 카드","'skip when (...);'은 token.* 비교만 허용하며 합류·단독 우회 토폴로지 제약을 지켜야 한다. 일반 변수 조건은 'when (...);'으로 작성.");
        case "DS2-E022":
            return FormatGuide(guideLanguage,"§4","핵심 구문 카드","모든 product는 프로젝트 공용 단일 토큰 구조체(unified token struct)를 공유합니다. 같은 이름의 필드는 모든 product에서 동일한 스칼라 타입(bool/int32/float32/string)이어야 하며, 비-drop 합류(AND-join) 시 'exclude' 필드가 겹치지 않도록 한 분기에 'drop'을 쓰거나 필드 구성을 조정하세요.");
        case "DS2-E023":
            return FormatGuide(guideLanguage,"§4","핵심 구문 카드","token.필드는 최상위 'product 이름 { int32 model = 101; bool 필드 = false; }'에 선언하고 진입 active 시스템 api 블록에 'product 이름;'을 넣는다. 모든 product는 하나의 공용 단일 토큰 구조체를 공유하므로 'token.필드'에는 product 이름을 붙이지 않습니다.");
        case "DS2-I002":
            return FormatGuide(guideLanguage,"§4","핵심 구문 카드","해당 Work가 읽는 'token.<필드>'가 일부 도달 product에 선언되지 않았습니다. 공용 단일 토큰 구조체에서 그 product의 해당 슬롯은 '미적용(해당 없음)' 상태이므로, product에 필드를 선언하거나 합류 간선에서 'drop'으로 소거해 도달 경로를 분리하세요.");
        case "DS2-E024":
            return FormatGuide(guideLanguage,"§5","Active↔Active 협업 템플릿","when/while 가드에서 Active Work를 센서처럼 직접 읽지 말고, Passive 시스템의 'observe 상태 = 플로우.워크;' 또는 'variable.이름'을 참조한다.");
        case "DS2-E025":
            return FormatGuide(guideLanguage,"§3","Work/Call 디자인 패턴","반복 호출되는 Passive 장치 Work에는 명시적 재준비 경로가 필요하다: 상반 복동은 'Lock <|> Unlock;'([R-01])과 반대편 호출, 단동은 시간 없는 보조 Work를 추가해 'Weld =|> Rearm; work Rearm;'([R-03])으로 작성.");
        case "DS2-E026":
            return FormatGuide(guideLanguage,"§5","Work/Call 디자인 패턴","외부 시스템에서 호출되는 하위 시스템 Work 본체에는 직접 물리 I/O TAG(output/input ... at \"...\")를 선언하지 말고, 호출자의 Call { output ... = <값>; input ... <비교식/in 구간>; } 또는 observe { ... } 블록에 원래 비교식·출력값을 유지해 배선한다.");
        case "DS2-E027":
            return FormatGuide(guideLanguage,"§1","자주 틀리는 것 (v1 습관 → v2)","ds2 v2에서는 모든 system 선언에서 active/passive 수식어를 제거하고, project 블록 내부에 'active <시스템명>;'을 명시하며, 제어기당 'origin flow'는 최대 1개만 둔다.");
        case "DS2-E028":
            return FormatGuide(guideLanguage,"§3","간선 연산자 의미표","'origin flow'는 순수 단발(One-Shot) DAG여야 한다: '=>' 또는 '>'만 사용하고 '=|>', '|>', 순환 고리, 'finished' 시드, 'token.*' 대입을 제거한다.");
        case "DS2-E029":
            return FormatGuide(guideLanguage,"§4","핵심 구문 카드","'interlock' 문장은 'ds2 v2;' 전용이다. 헤더를 'ds2 v2;'로 작성하고 'interlock <BOOL식> \"사유\";' 형식을 사용한다('token.*' 참조 금지).");
        case "DS2-I001":
            return FormatGuide(guideLanguage,"§3","간선 연산자 의미표","외부 명령 1회당 1사이클 체인은 'A => B =|> C;'(2-Work는 'A =|> B;'), 자율 반복 사이클이 필요할 때만 마지막에서 첫 Work로 '=|>'를 연결한다.");
        case "DS2-W001":
            return FormatGuide(guideLanguage,"§6","오류 코드 → 고침","연결되지 않은 work. 관계문에 넣거나 api로 노출하거나 삭제.");
        case "DS2-W007":
            return FormatGuide(guideLanguage,"§6","Work/Call 디자인 패턴","시스템 간 Call 중첩 깊이(d >= 3) 또는 연속된 'skip when' 사슬(L >= 3)로 인한 스캔 홉 지연을 줄인다(단일 Work 내부의 '>' Call DAG는 권장 패턴임).");
        default:
            return FormatGuide(guideLanguage,"§6","오류 코드 → 고침","오류 코드 표를 참조하고 fixHint대로 수정.");
    }
}
    internal static void AddDiagnosticFixGuidance(string guideLanguage,string source,JsonArray fixGuidance,string[] sourceLines,JsonNode d,Unit unitVar)
{
    var o=new JsonObject();
    // Missing fields get fallbacks. Line falls back to 0 and column to 1, and the same happens
    // when their values cannot be read as int. A missing or unreadable path becomes "source".
    string code=d["code"]!=null?d["code"]!.GetValue<string>():"";
    int line;
    if(d["line"]!=null)
    {
        try
        {
            line=d["line"]!.GetValue<int>();
        }catch(Exception)
        {
            line=0;
        }
    }else
    {
        line=0;
    }
    int column;
    if(d["column"]!=null)
    {
        try
        {
            column=d["column"]!.GetValue<int>();
        }catch(Exception)
        {
            column=1;
        }
    }else
    {
        column=1;
    }
    string message=d["message"]!=null?d["message"]!.GetValue<string>():"";
    string hint=d["fixHint"]!=null?d["fixHint"]!.GetValue<string>():"";
    string specCode=Melronor.Core.CoreEngine.defaultSpecCodeFor(code);
    // Severity is always "error" here, whatever the input node says.
    string severity="error";
    string path;
    if(d["path"]!=null)
{
        try
        {
            path=d["path"]!.GetValue<string>();
        }catch(Exception)
        {
            path="source";
        }
}else
{
    path="source";
}
    int startLine=Math.Max(1,line);
    int startColumn=Math.Max(1,column);
    int endLine=Math.Max(1,line);
    int endColumn=Math.Max(1,column);
    // A blank or whitespace-only hint is replaced by the engine's default hint for the code before
    // enrichment. The entry's fixHint therefore comes from the enriched diagnostic, not from the
    // raw input.
    string hint1=string.IsNullOrWhiteSpace(hint)?Melronor.Core.CoreEngine.defaultFixHintFor(code):hint;
    Diagnostic diag=Melronor.Core.CoreEngine.enrichDiagnosticForRepair(source,new Diagnostic(code,specCode,severity,path,startLine,startColumn,endLine,endColumn,message,hint1));
    o["code"]=JsonValue.Create(code);
    // Unknown lines are emitted as null rather than 0.
    o["line"]=(line>0)?JsonValue.Create(line):null;
    if(line>=1&&line<=sourceLines.Length)
{
    o["lineText"]=JsonValue.Create(sourceLines[line-1].Trim());
}
    o["message"]=d["message"]?.DeepClone();
    o["fixHint"]=JsonValue.Create(diag.FixHint);
    // The quick fix is derived from the raw message joined with the enriched hint by a space.
    o["quickFix"]=HostSerializers.serializeQuickFix(message+" "+diag.FixHint);
    o["guide"]=JsonValue.Create(GuideForCode(guideLanguage,code));
    fixGuidance.Add(o);
}
    /// <summary>
    /// Only codes DS2-E001 and DS2-E007 count. A null node, a missing code or a value that cannot
    /// be read as a string yields false.
    /// </summary>
    internal static bool IsSpecDiagnostic(JsonNode d)
{
    if(d!=null&&d["code"]!=null)
{
    string c;
    try
    {
        c=d["code"]!.GetValue<string>();
    }catch(Exception)
    {
        c="";
    }
    if(string.Equals(c,"DS2-E001"))
{
    return true;
}else
{
    return string.Equals(c,"DS2-E007");
}
}else
{
    return false;
}
}
    internal static int ClampScanCount(HostState state,bool isPublicMcp,FSharpOption<ControlProjectIr> planIr,int scans)
{
    // A None option is null at runtime, so the cap applies only when a plan is present and the
    // call is a public MCP call.
    if(planIr!=null&&isPublicMcp)
{
    ControlProjectIr ir=planIr.Value;
    // The cap is the state's allowance for the work count, floored at 20, and never raises the
    // request. For example, an allowance of 10 with scans 50 gives 20, and scans 5 stays 5.
    return Math.Min(scans,Math.Max(20,state.publicScansFor(ir.Works.Length)));
}else
{
    return scans;
}
}
}
