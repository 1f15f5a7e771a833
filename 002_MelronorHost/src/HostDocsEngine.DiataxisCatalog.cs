/*
 * Builds the fixed catalog of documentation descriptors for the host, with one F# list entry per
 * document, example model, grammar or JSON contract. Each entry pairs an id with a display title,
 * a category key and its Korean label, a repository-relative path, and a list of alternate lookup
 * names. The whole list is rebuilt as a literal on every call, and nothing is cached or shared
 * between calls. The caller's scope flag decides whether the list is returned unchanged or first
 * passed through a filter predicate.
 */
namespace Melronor.Host;

using System;
using Microsoft.FSharp.Collections;

public static partial class HostDocsEngine {
  /// <summary>
  /// Returns 6-tuples in this order: Item1 id, Item2 title, Item3 category key, Item4 category
  /// label, Item5 path, Item6 aliases. For example, the SPEC-04 entry has "SPEC-04" as its id and
  /// "guides" with "작업별 가이드" as its category. Its path is "docs/04_SPEC-04_생성형AI_표준패턴_골든예제.md", and
  /// its aliases include "spec04", "doc-04" and "04". The result is an immutable F# list, so
  /// callers cannot alter the catalog that later calls rebuild.
  /// </summary>
  public static FSharpList<Tuple<string, string, string, string, string, FSharpList<string>>>
      getDiataxisCatalogDescriptorsForScope(bool isPublicMcp) {
    // The list is built from nested Cons calls that end in Empty, so its order is exactly the
    // top-to-bottom order written here, with wiki/home at the head. The category keys always
    // appear with the same labels: getting-started with 시작하기, guides with 작업별 가이드, reference with
    // 기술 참조, explanation with 설계 설명, and verification with 검증·운영. Entries are not strictly
    // contiguous by category, because the st-conditions-v2 getting-started entry sits among the
    // guides. Adding an entry means wrapping one more Cons level and adding one closing
    // parenthesis at the end. The aliases are written in lower case, for instance "readme.md" for
    // README.md.
    var raw =
      FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
        Tuple.Create("wiki/home", "DS Platform (DSL & EVDAZA) Wiki — 홈 & 빠른 시작",
          "getting-started", "시작하기", "wiki/home.md",
          ListModule.OfArray(new[] { "home", "wiki-home", "wiki/home.md", "start" })),
        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
          Tuple.Create("SPEC-00", "SPEC-00: 플랫폼 개요, 아키텍처, DSL·EVDAZA 용어 및 불변식",
            "getting-started", "시작하기", "docs/00_SPEC-00_개요_아키텍처_용어_불변식.md",
            ListModule.OfArray(new[] { "00_spec-00", "00_spec-00_개요_아키텍처_용어_불변식",
              "docs/00_spec-00_개요_아키텍처_용어_불변식.md", "spec00", "doc-00", "doc00", "00",
              "spec-00", "overview", "index" })),
          FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
            Tuple.Create("README", "DS Platform 빠른 시작 및 실행 가이드 (README)",
              "getting-started", "시작하기", "README.md",
              ListModule.OfArray(new[] { "readme.md" })),
            FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
              Tuple.Create("docs/README", "DS Platform 정본 문서 인덱스 (docs/README)",
                "getting-started", "시작하기", "docs/README.md",
                ListModule.OfArray(new[] { "docs-readme", "docs/readme.md" })),
              FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                Tuple.Create("examples/01_chain.ds2", "첫 실행 예제 01: 직렬 체인 제어 (01_chain.ds2)",
                  "getting-started", "시작하기", "examples/01_chain.ds2",
                  ListModule.OfArray(new[] { "01_chain", "01_chain.ds2" })),
                FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                  Tuple.Create("examples/기본단어.ds2", "첫 실행 예제 02: 한국어 기본단어 제어 모델 (기본단어.ds2)",
                    "getting-started", "시작하기", "examples/기본단어.ds2",
                    ListModule.OfArray(new[] { "기본단어", "기본단어.ds2" })),
                  FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                    Tuple.Create("MCP-START", "MCP 빠른 시작: 실제 도구 한 번으로 정본 DSLText 예제 확인",
                      "getting-started", "시작하기", "wiki/mcp-entry-quickstart.md",
                      ListModule.OfArray(new[] { "mcp-start", "wiki/mcp-entry-quickstart",
                        "wiki/mcp-entry-quickstart.md", "mcp-entry-quickstart" })),
                    FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                      Tuple.Create("STUDIO-LOCAL-FILES", "Studio 로컬 파일: 열기 · 저장 · 복구 · .melronor 프로젝트 형식",
                        "guides", "작업별 가이드", "docs/STUDIO-LOCAL-FILES.md",
                        ListModule.OfArray(new[] { "studio-local-files", "docs/studio-local-files.md",
                          "local-files", "local-save" })),
                      FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                        Tuple.Create("SPEC-04", "SPEC-04: DSL 작성 가이드 · 생성형 AI 표준 패턴 및 골든 예제 (G-01..G-06)",
                          "guides", "작업별 가이드", "docs/04_SPEC-04_생성형AI_표준패턴_골든예제.md",
                          ListModule.OfArray(new[] { "04_spec-04", "04_spec-04_생성형ai_표준패턴_골든예제",
                            "docs/04_spec-04_생성형ai_표준패턴_골든예제.md", "spec04", "doc-04", "doc04", "04",
                            "spec-04" })),
                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                          Tuple.Create("AI-KIT", "AI DSL 생성 지침: 소형 모델도 한 번에 맞게 쓰는 ds2 v1 작성 키트 (06_AI_DSL_생성지침)",
                            "guides", "작업별 가이드", "docs/06_AI_DSL_생성지침.md",
                            ListModule.OfArray(new[] { "ai-kit", "ai-guide", "authoring-kit",
                              "06_ai_dsl_생성지침", "docs/06_ai_dsl_생성지침.md", "doc-06", "doc06" })),
                          FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                            Tuple.Create("AI-IMAGE-KIT", "이미지 기반 DSL 생성 지침: 사진·도면·차트·스캔·GIF·영상·PDF → 관찰표 melronor-intake/1 → ds2 v2 · 형식별 카드 · v1 부록 · 3D 조립 셀 (07_이미지_기반_DSL_생성지침)",
                              "guides", "작업별 가이드", "docs/07_이미지_기반_DSL_생성지침.md",
                              ListModule.OfArray(new[] { "ai-image-kit", "image-kit", "vision-kit",
                                "07_이미지_기반_dsl_생성지침", "docs/07_이미지_기반_dsl_생성지침.md", "doc-07", "doc07" })),
                            FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                              Tuple.Create("ENGINEERING-EXPORTS", "상세 엔지니어링 내보내기: 3D Film · Timing PDF · CPM · I/O BOM · Safety · Shadow",
                                "guides", "작업별 가이드", "docs/design/export-generation-contract.md",
                                ListModule.OfArray(new[] { "engineering-exports", "docs/design/export-generation-contract.md" })),
                              FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                Tuple.Create("STUDIO-3D-KIT", "3D Studio 작성 키트: 실제 라이브러리·Twin Binding·StudioFilm·표시 검증",
                                  "guides", "작업별 가이드", "docs/studio-3d-authoring-kit.md",
                                  ListModule.OfArray(new[] { "studio-3d-kit", "docs/studio-3d-authoring-kit.md" })),
                                FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                  Tuple.Create("examples/st-expression/equipment-film-studio.html", "Equipment Film Studio 외부 HTML 표시 템플릿",
                                    "guides", "작업별 가이드", "examples/st-expression/equipment-film-studio.html",
                                    ListModule.OfArray(new[] { "equipment-film-studio", "equipment-film-studio.html" })),
                                  FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                    Tuple.Create("wiki/week-002", "가이드 02: 현장 기록으로 설비 건강을 살피는 DSD와 센서 조건 규칙",
                                      "guides", "작업별 가이드", "wiki/week-002.md",
                                      ListModule.OfArray(new[] { "week-002", "w002", "wiki/week-002.md" })),
                                    FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                      Tuple.Create("wiki/example-basic", "기초 예제 1: 순서대로 움직이는 직렬 작업 흐름",
                                        "guides", "작업별 가이드", "wiki/example-basic.md",
                                        ListModule.OfArray(new[] { "example-basic", "wiki/example-basic.md" })),
                                      FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                        Tuple.Create("wiki/example-interlock", "기초 예제 2: 동시 동작을 막아주는 안전 약속 (<|>)",
                                          "guides", "작업별 가이드", "wiki/example-interlock.md",
                                          ListModule.OfArray(new[] { "example-interlock", "wiki/example-interlock.md" })),
                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                          Tuple.Create("SPEC-02", "SPEC-02: 5-Zone PLC 출력(ST/LD/XG5000/TIA) 및 3D 기구학/12대 투영 가이드",
                                            "guides", "작업별 가이드", "docs/02_SPEC-02_실행IR_5Zone_PLC코드젠_투영_증거.md",
                                            ListModule.OfArray(new[] { "02_spec-02", "02_spec-02_실행ir_5zone_plc코드젠_투영_증거",
                                              "docs/02_spec-02_실행ir_5zone_plc코드젠_투영_증거.md", "spec02", "doc-02", "doc02" })),
                                          FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                            Tuple.Create("examples/05_mutex.ds2", "작업 예제: 대칭 상호배제(A <|> B) 및 물리 인터록 (05_mutex.ds2)",
                                              "guides", "작업별 가이드", "examples/05_mutex.ds2",
                                              ListModule.OfArray(new[] { "05_mutex", "05_mutex.ds2" })),
                                            FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                              Tuple.Create("examples/02_rearm.ds2", "작업 예제: 자동 재장전 순환 루프 (02_rearm.ds2)",
                                                "guides", "작업별 가이드", "examples/02_rearm.ds2",
                                                ListModule.OfArray(new[] { "02_rearm", "02_rearm.ds2" })),
                                              FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                Tuple.Create("examples/03_initial_seed.ds2", "작업 예제: finished 초기 완료 시드 (03_initial_seed.ds2)",
                                                  "guides", "작업별 가이드", "examples/03_initial_seed.ds2",
                                                  ListModule.OfArray(new[] { "03_initial_seed", "03_initial_seed.ds2" })),
                                                FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                  Tuple.Create("examples/04_exit_rearm.ds2", "작업 예제: exit 배출 및 리턴 순환 (04_exit_rearm.ds2)",
                                                    "guides", "작업별 가이드", "examples/04_exit_rearm.ds2",
                                                    ListModule.OfArray(new[] { "04_exit_rearm", "04_exit_rearm.ds2" })),
                                                  FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                    Tuple.Create("examples/핵심단어.ds2", "작업 예제: 핵심 제어 단어 모델 (핵심단어.ds2)",
                                                      "guides", "작업별 가이드", "examples/핵심단어.ds2",
                                                      ListModule.OfArray(new[] { "핵심단어", "핵심단어.ds2" })),
                                                    FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                      Tuple.Create("examples/풀단어.ds2", "작업 예제: 전체 예약어 활용 모델 (풀단어.ds2)",
                                                        "guides", "작업별 가이드", "examples/풀단어.ds2",
                                                        ListModule.OfArray(new[] { "풀단어", "풀단어.ds2" })),
                                                      FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                        Tuple.Create("AI-ST-KIT", "ST 조건식 생성 지침 — ds2 v2 / DS2-SPEC-V2.0",
                                                          "guides", "작업별 가이드", "docs/AI-ST-EXPRESSION-GUIDE.md",
                                                          ListModule.OfArray(new[] { "ai-st-kit", "docs/ai-st-expression-guide.md", "ai-st", "st-guide", "st-kit", "st-expr" })),
                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                          Tuple.Create("examples/st-expression/st-conditions-v2.ds2", "ST 조건식 시작 예제 — ds2 v2",
                                                            "getting-started", "시작하기", "examples/st-expression/st-conditions-v2.ds2",
                                                            ListModule.OfArray(new[] { "st-conditions-v2" })),
                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                          Tuple.Create("examples/st-expression/fractal-cell-v2.ds2", "프랙탈 다중 시스템·내부 Call DAG 예제 — ds2 v2",
                                                            "guides", "작업별 가이드", "examples/st-expression/fractal-cell-v2.ds2",
                                                            ListModule.OfArray(new[] { "fractal-cell-v2" })),
                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                          Tuple.Create("examples/st-expression/robot-assembly-cell-v2.ds2", "완결형 2대 로봇 조립 셀 표준 예제 — ds2 v2",
                                                            "guides", "작업별 가이드", "examples/st-expression/robot-assembly-cell-v2.ds2",
                                                            ListModule.OfArray(new[] { "robot-assembly-cell-v2", "robot-cell-v2" })),
                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                          Tuple.Create("examples/st-expression/robot-assembly-cell-v2.twin.binding.json", "완결형 2대 로봇 조립 셀 3D Twin Binding 정본 예제 — melronor-twin-binding/1.1",
                                                            "guides", "작업별 가이드", "examples/st-expression/robot-assembly-cell-v2.twin.binding.json",
                                                            ListModule.OfArray(new[] { "robot-assembly-cell-v2.twin.binding", "robot-cell-twin-binding" })),
                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                          Tuple.Create("examples/st-expression/array-hoist-v2.ds2", "배열 Work·인접 사슬 수직리프트 예제 — ds2 v2",
                                                            "guides", "작업별 가이드", "examples/st-expression/array-hoist-v2.ds2",
                                                            ListModule.OfArray(new[] { "array-hoist-v2" })),
                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                          Tuple.Create("MCP-GEN-GUIDE", "MCP 생성형 AI 및 에이전트 통합 가이드 (docs/mcp-generative-guide.md)",
                                                            "guides", "작업별 가이드", "docs/mcp-generative-guide.md",
                                                            ListModule.OfArray(new[] { "mcp-generative-guide", "docs/mcp-generative-guide.md" })),
                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                          Tuple.Create("ST-EXPR-SPEC", "DS2 v2 통합 XILS·PLC·HMI·RT 및 ST 표현식 정본 명세 (08_SPEC-XILS)",
                                                            "reference", "기술 참조", "docs/08_SPEC-XILS_통합실행_PLC_HMI_RT_정본.md",
                                                            ListModule.OfArray(new[] { "st-expr-spec", "spec-xils", "spec08", "doc-08", "doc08",
                                                              "docs/08_spec-xils_통합실행_plc_hmi_rt_정본.md", "08", "spec-08", "xils", "rt" })),
                                                          FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                            Tuple.Create("grammar/ds2-v2.ebnf", "DS2 v2 ST 표현식 EBNF", "reference", "기술 참조", "grammar/ds2-v2.ebnf",
                                                              ListModule.OfArray(new[] { "ds2-v2.ebnf", "grammar-v2" })),
                                                            FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                              Tuple.Create("SPEC-01", "SPEC-01: DSL 코어 언어 명세, 단방향 봉인형 SDF 및 SCAN-1 실행 의미론",
                                                                "reference", "기술 참조", "docs/01_SPEC-01_코어언어_정본SDF_실행의미론.md",
                                                                ListModule.OfArray(new[] { "01_spec-01", "01_spec-01_코어언어_정본sdf_실행의미론",
                                                                  "docs/01_spec-01_코어언어_정본sdf_실행의미론.md", "spec01", "doc-01", "doc01" })),
                                                              FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                Tuple.Create("DS2-LANG-SPEC", "DS2 v1 상세 언어 명세 및 진단 카탈로그 (01_DS2_언어명세)",
                                                                  "reference", "기술 참조", "docs/01_DS2_언어명세.md",
                                                                  ListModule.OfArray(new[] { "01_ds2_언어명세", "docs/01_ds2_언어명세.md" })),
                                                                FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                  Tuple.Create("SPEC-03", "SPEC-03: 28종 MCP 도구 · HTTP API · 에이전트 · 웹 스튜디오 운영 계약",
                                                                    "reference", "기술 참조", "docs/03_SPEC-03_도구_API_에이전트_IDE_웹_운영계약.md",
                                                                    ListModule.OfArray(new[] { "03_spec-03", "03_spec-03_도구_api_에이전트_ide_웹_운영계약",
                                                                      "docs/03_spec-03_도구_api_에이전트_ide_웹_운영계약.md", "spec03", "doc-03", "doc03" })),
                                                                  FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                    Tuple.Create("grammar/ds2-v1.ebnf", "DSL (ds2 v1;) 공식 EBNF 문법 명세 (grammar/ds2-v1.ebnf)",
                                                                      "reference", "기술 참조", "grammar/ds2-v1.ebnf",
                                                                      ListModule.OfArray(new[] { "ebnf", "ds2-v1.ebnf", "grammar" })),
                                                                    FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                      Tuple.Create("contracts/diagnostics.json", "공식 정적·런타임 진단 오류/경고 코드 스키마 (diagnostics.json)",
                                                                        "reference", "기술 참조", "contracts/diagnostics.json",
                                                                        ListModule.OfArray(new[] { "diagnostics", "diagnostics.json" })),
                                                                      FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                        Tuple.Create("contracts/sdf.schema.json", "단방향 봉인형 SDF 1.1 JSON 스키마 (sdf.schema.json)",
                                                                          "reference", "기술 참조", "contracts/sdf.schema.json",
                                                                          ListModule.OfArray(new[] { "sdf-schema", "sdf.schema.json" })),
                                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                          Tuple.Create("contracts/host.schema.json", "MELRONOR-MCP/1.0 호스트 프로토콜 스키마 (host.schema.json)",
                                                                            "reference", "기술 참조", "contracts/host.schema.json",
                                                                            ListModule.OfArray(new[] { "host-schema", "host.schema.json" })),
                                                                          FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                            Tuple.Create("contracts/3d-provider-contract.schema.json", "3D 설비 라이브러리 공급자 계약 스키마 (3d-provider-contract.schema.json)",
                                                                              "reference", "기술 참조", "contracts/3d-provider-contract.schema.json",
                                                                              ListModule.OfArray(new[] { "3d-provider-contract", "3d-provider-contract.schema.json" })),
                                                                            FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                              Tuple.Create("contracts/ls-xg5000-profile.json", "LS Electric XG5000 XGI PLC 타깃 프로파일 (ls-xg5000-profile.json)",
                                                                                "reference", "기술 참조", "contracts/ls-xg5000-profile.json",
                                                                                ListModule.OfArray(new[] { "ls-xg5000-profile", "ls-xg5000-profile.json" })),
                                                                              FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                Tuple.Create("contracts/lib3d-package-catalog.json", "3D 기구학 패키지 카탈로그 (lib3d-package-catalog.json)",
                                                                                  "reference", "기술 참조", "contracts/lib3d-package-catalog.json",
                                                                                  ListModule.OfArray(new[] { "lib3d-package-catalog", "lib3d-package-catalog.json" })),
                                                                                FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                  Tuple.Create("contracts/intake.schema.json", "관찰표 melronor-intake/1 JSON 스키마 (intake.schema.json)",
                                                                                    "reference", "기술 참조", "contracts/intake.schema.json",
                                                                                    ListModule.OfArray(new[] { "intake-schema", "intake.schema.json", "intake", "contracts/intake" })),
                                                                                  FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                    Tuple.Create("contracts/intake-rules.json", "관찰표 표기·토큰·추정 규칙 (intake-rules.json)",
                                                                                      "reference", "기술 참조", "contracts/intake-rules.json",
                                                                                      ListModule.OfArray(new[] { "intake-rules", "intake-rules.json" })),
                                                                                    FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                      Tuple.Create("DS2-CHARTER", "DS2 헌장과 아키텍처: 4대 완전성 기준 및 수학적 설계 근거",
                                                                                        "explanation", "설계 설명", "docs/00_DS2_헌장과_아키텍처.md",
                                                                                        ListModule.OfArray(new[] { "00_ds2_헌장과_아키텍처", "docs/00_ds2_헌장과_아키텍처.md", "charter" })),
                                                                                      FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                        Tuple.Create("AGENTS", "AGENTS.md: DS Platform 정본 아키텍처 경계 및 AI 에이전트 수칙",
                                                                                          "explanation", "설계 설명", "AGENTS.md",
                                                                                          ListModule.OfArray(new[] { "agents.md" })),
                                                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                          Tuple.Create("wiki/week-001", "가이드 01: 설비 동작을 문장처럼 쉽게 쓰는 DSL 입문 (5대 인과 연산자)",
                                                                                            "explanation", "설계 설명", "wiki/week-001.md",
                                                                                            ListModule.OfArray(new[] { "week-001", "w001", "wiki/week-001.md" })),
                                                                                          FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                            Tuple.Create("wiki/week-003", "가이드 03: 웹 스튜디오(PLAY) 3D 확인과 현장 PLC 활용",
                                                                                              "explanation", "설계 설명", "wiki/week-003.md",
                                                                                              ListModule.OfArray(new[] { "week-003", "w003", "wiki/week-003.md" })),
                                                                                            FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                              Tuple.Create("wiki/week-004", "가이드 04: AI 도우미와 대화하며 빠르고 안전하게 설계하기",
                                                                                                "explanation", "설계 설명", "wiki/week-004.md",
                                                                                                ListModule.OfArray(new[] { "week-004", "w004", "wiki/week-004.md" })),
                                                                                              FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                                Tuple.Create("wiki/week-005", "가이드 05: 생산관리 · 설비종합효율(OEE)과 병목(UPH · WIP) 분석 가이드",
                                                                                                  "explanation", "설계 설명", "wiki/week-005.md",
                                                                                                  ListModule.OfArray(new[] { "week-005", "w005", "wiki/week-005.md", "oee" })),
                                                                                                FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                                  Tuple.Create("STUDIO-MODEL-VIEWERS", "Studio 5대 모델 뷰어 설계 명세 (docs/design/studio-model-viewers.md)",
                                                                                                    "explanation", "설계 설명", "docs/design/studio-model-viewers.md",
                                                                                                    ListModule.OfArray(new[] { "studio-model-viewers", "docs/design/studio-model-viewers.md" })),
                                                                                                  FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                                    Tuple.Create("STUDIO-SURFACE-STABILITY", "Studio 3D 화면 안정성 설계 명세 (docs/design/studio-surface-stability.md)",
                                                                                                      "explanation", "설계 설명", "docs/design/studio-surface-stability.md",
                                                                                                      ListModule.OfArray(new[] { "studio-surface-stability", "docs/design/studio-surface-stability.md" })),
                                                                                                    FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                                      Tuple.Create("SPEC-05", "SPEC-05: 인수검증 매트릭스, 8-변이 하네스, 적대적 검증 및 출시 기준",
                                                                                                        "verification", "검증·운영", "docs/05_SPEC-05_인수검증_매트릭스_출시기준.md",
                                                                                                        ListModule.OfArray(new[] { "05_spec-05", "05_spec-05_인수검증_매트릭스_출시기준",
                                                                                                          "docs/05_spec-05_인수검증_매트릭스_출시기준.md", "spec05", "doc-05", "doc05" })),
                                                                                                      FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                                        Tuple.Create("ISSUE-OPS-1", "MELRONOR-ISSUE-OPS-1: 장애 대응 · 3-Tier 이슈 제보 및 5단계 승격 게이트 운영 가이드",
                                                                                                          "verification", "검증·운영", "docs/02_MELRONOR_이슈_제보_및_대응_가이드.md",
                                                                                                          ListModule.OfArray(new[] { "02_melronor_이슈_제보_및_대응_가이드",
                                                                                                            "docs/02_melronor_이슈_제보_및_대응_가이드.md", "issue-guide" })),
                                                                                                        FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                                          Tuple.Create("wiki/milestone-1-overview", "1단계 로드맵: 직관적 제어 설계(DSL) · 웹 시뮬레이션(PLAY) · 기초 설비 진단(EVDAZA)",
                                                                                                            "verification", "검증·운영", "wiki/milestone-1-overview.md",
                                                                                                            ListModule.OfArray(new[] { "milestone-1-overview", "m1", "wiki/milestone-1-overview.md" })),
                                                                                                          FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                                            Tuple.Create("wiki/milestone-2-overview", "2단계 로드맵: 다양한 현장 제어기(PLC) 연동 및 3D 설비 검증 확대",
                                                                                                              "verification", "검증·운영", "wiki/milestone-2-overview.md",
                                                                                                              ListModule.OfArray(new[] { "milestone-2-overview", "m2", "wiki/milestone-2-overview.md" })),
                                                                                                            FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                                              Tuple.Create("wiki/milestone-3-overview", "3단계 로드맵: 지능형 운전 보조 및 안전한 설비 복구 가이드",
                                                                                                                "verification", "검증·운영", "wiki/milestone-3-overview.md",
                                                                                                                ListModule.OfArray(new[] { "milestone-3-overview", "m3", "wiki/milestone-3-overview.md" })),
                                                                                                              FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Cons(
                                                                                                                Tuple.Create("wiki/milestone-4-overview", "4단계 로드맵: 스마트 물류 · 유틸리티 · 일반 산업 설비로의 확장",
                                                                                                                  "verification", "검증·운영", "wiki/milestone-4-overview.md",
                                                                                                                  ListModule.OfArray(new[] { "milestone-4-overview", "m4", "wiki/milestone-4-overview.md" })),
                                                                                                                FSharpList<Tuple<string,string,string,string,string,FSharpList<string>>>.Empty)))))))))))))))))))))))))))))))))))))))))))))))))))))))))));
    // ListModule.Filter builds a new list holding only the entries for which
    // NotInternalOnlyInstance returns true, keeping their relative order, and it leaves raw itself
    // untouched. If the predicate rejected a single entry, a public MCP caller would get every
    // other entry in the original order. When isPublicMcp is false, the same unfiltered list
    // instance is returned.
    return isPublicMcp
      ? ListModule.Filter(NotInternalOnlyFilter.NotInternalOnlyInstance, raw)
      : raw;
  }
}
