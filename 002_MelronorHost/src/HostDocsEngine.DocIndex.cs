/*
 * Provides two small function wrappers for the host docs engine, plus a static index of document
 * names, document entries and lookup caches. BundleSummaryFormatter takes a curried function from
 * a string to an int-to-string function. Calling it with a string applies the wrapped function and
 * returns the partial result wrapped in IntToStringClosure, which then forwards the int. DocIndex
 * fills all of its readonly fields once, in its static constructor, before any member is first
 * read. Its two concurrent dictionaries start empty and compare keys by ordinal.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Melronor.Host
{
    public static partial class HostDocsEngine
    {
        /// <summary>
        /// Forwards each call unchanged to the wrapped function, so it behaves exactly like Inner
        /// while still being an FSharpFunc subtype usable wherever one is expected.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringClosure : Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            /// <summary>
            /// Public and mutable, so Invoke uses whatever this field holds at call time; if it is
            /// null, Invoke throws.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

            internal IntToStringClosure(Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Wraps a two-step function that takes a string first, then an int, and yields a string.
        /// </summary>
        [Serializable]
        internal sealed class BundleSummaryFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

            internal BundleSummaryFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string text)
            {
                // Applies only the string step here and defers the int step to the returned
                // closure.
                Microsoft.FSharp.Core.FSharpFunc<int, string> next = Inner.Invoke(text);
                // Wrapping keeps the second step inside this file's closure type; for example,
                // Invoke("a") followed by Invoke(3) calls Inner with "a" and then calls that
                // result with 3.
                return new IntToStringClosure(next);
            }
        }
    }
}

namespace Serialization
{
    internal static class DocIndex
    {
        /// <summary>
        /// Built from HostDocsEngine.PublishedDocIds, so it holds those ids with duplicates removed
        /// and in sorted set order.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<string> DocIdSet;

        /// <summary>
        /// Holds thirteen names in the order they are consed, starting with AGENTS and ending with
        /// the package catalog JSON.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> DocumentNames;

        /// <summary>
        /// Keys are compared by ordinal, so keys that differ only in case are separate entries; the
        /// dictionary type supports reads and writes from several threads at once.
        /// </summary>
        internal static readonly ConcurrentDictionary<string, Tuple<long, string, Microsoft.FSharp.Collections.FSharpList<Tuple<int, string, string, int, int, string>>, string[]>> ParsedDocCache;

        internal static readonly ConcurrentDictionary<string, JsonObject> JsonDocCache;

        internal static readonly Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>> DocEntries;

        /// <summary>
        /// Mutable and given no initial value, so it starts at zero until other code changes it.
        /// </summary>
        internal static int CacheVersion;

        /// <summary>
        /// Runs once, before the first access to any DocIndex member. The assignment order matters
        /// only for DocIdSet, because reading PublishedDocIds triggers HostDocsEngine's own static
        /// initialization.
        /// </summary>
        static DocIndex()
        {
            // The list is built innermost-first by consing onto Empty, so the outermost Cons
            // becomes the head and reading left to right gives the list order.
            DocumentNames = Microsoft.FSharp.Collections.FSharpList<string>.Cons("AGENTS", Microsoft.FSharp.Collections.FSharpList<string>.Cons("DS2-CHARTER", Microsoft.FSharp.Collections.FSharpList<string>.Cons("SPEC-01", Microsoft.FSharp.Collections.FSharpList<string>.Cons("SPEC-02", Microsoft.FSharp.Collections.FSharpList<string>.Cons("SPEC-03", Microsoft.FSharp.Collections.FSharpList<string>.Cons("SPEC-05", Microsoft.FSharp.Collections.FSharpList<string>.Cons("STUDIO-LOCAL-FILES", Microsoft.FSharp.Collections.FSharpList<string>.Cons("STUDIO-MODEL-VIEWERS", Microsoft.FSharp.Collections.FSharpList<string>.Cons("STUDIO-SURFACE-STABILITY", Microsoft.FSharp.Collections.FSharpList<string>.Cons("contracts/sdf.schema.json", Microsoft.FSharp.Collections.FSharpList<string>.Cons("contracts/host.schema.json", Microsoft.FSharp.Collections.FSharpList<string>.Cons("contracts/3d-provider-contract.schema.json", Microsoft.FSharp.Collections.FSharpList<string>.Cons("contracts/lib3d-package-catalog.json", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))))));
            DocIdSet = new Microsoft.FSharp.Collections.FSharpSet<string>(Melronor.Host.HostDocsEngine.PublishedDocIds);
            ParsedDocCache = new ConcurrentDictionary<string, Tuple<long, string, Microsoft.FSharp.Collections.FSharpList<Tuple<int, string, string, int, int, string>>, string[]>>(StringComparer.Ordinal);
            JsonDocCache = new ConcurrentDictionary<string, JsonObject>(StringComparer.Ordinal);
            // Each entry holds an id, a description and a repository-relative path, fifteen
            // entries in all. For several entries the id equals the path, and SPEC-02 and SPEC-03
            // also appear in DocumentNames.
            DocEntries = Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("ST-EXPR-SPEC", "통합 XILS·PLC·HMI·RT 및 ST 조건식 정본 명세", "docs/08_SPEC-XILS_통합실행_PLC_HMI_RT_정본.md"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("AI-ST-KIT", "새 ST 조건식 생성 지침", "docs/AI-ST-EXPRESSION-GUIDE.md"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("AI-IMAGE-KIT", "이미지·도면 기반 DSL 및 3D 조립 셀 생성 지침", "docs/07_이미지_기반_DSL_생성지침.md"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("grammar/ds2-v2.ebnf", "정식 ds2 v2 ST 식 부분집합", "grammar/ds2-v2.ebnf"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("examples/st-expression/st-conditions-v2.ds2", "새 ST 조건식 정본 예제", "examples/st-expression/st-conditions-v2.ds2"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("examples/st-expression/robot-assembly-cell-v2.ds2", "완결형 2대 로봇 조립 셀 ds2 v2 예제", "examples/st-expression/robot-assembly-cell-v2.ds2"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("examples/st-expression/robot-assembly-cell-v2.twin.binding.json", "2대 로봇 조립 셀 3D Twin Binding 예제", "examples/st-expression/robot-assembly-cell-v2.twin.binding.json"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("grammar/ds2-v1.ebnf", "정식 ds2 v1 문법", "grammar/ds2-v1.ebnf"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("SPEC-04", "공식 작성 가이드와 골든 패턴", "docs/04_SPEC-04_생성형AI_표준패턴_골든예제.md"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("examples/01_chain.ds2", "정확한 정본 직렬 예제", "examples/01_chain.ds2"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("examples/05_mutex.ds2", "정확한 정본 상호배제 예제", "examples/05_mutex.ds2"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("contracts/diagnostics.json", "공식 진단 코드 원문", "contracts/diagnostics.json"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("MCP-START", "연결형 MCP 사용과 검증 증거의 경계", "wiki/mcp-entry-quickstart.md"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("SPEC-02", "3D 투영·실행과 물리 연결의 경계", "docs/02_SPEC-02_실행IR_5Zone_PLC코드젠_투영_증거.md"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("SPEC-03", "실제 도구와 3D 라이브러리 계약", "docs/03_SPEC-03_도구_API_에이전트_IDE_웹_운영계약.md"), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Empty)))))))))))))));
        }
    }
}
