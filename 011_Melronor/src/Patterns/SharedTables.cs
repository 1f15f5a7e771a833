/*
 * Shared, process-wide tables for the exporters: default API keywords, the flow-prefix pattern and
 * the suffix cache.
 */
using Microsoft.FSharp.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Patterns
{
    internal static class SharedTables
    {
        /// <summary>
        /// Twenty default API keywords, used when the caller supplies none.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> ApiKeywords
          = FSharpList<string>.Cons("상하_상승", FSharpList<string>.Cons("상하_하강", FSharpList<string>.Cons("하강", FSharpList<string>.Cons("상승", FSharpList<string>.Cons("전진", FSharpList<string>.Cons("후진", FSharpList<string>.Cons("열림", FSharpList<string>.Cons("닫힘", FSharpList<string>.Cons("스톱퍼", FSharpList<string>.Cons("회전", FSharpList<string>.Cons("원점", FSharpList<string>.Cons("감지", FSharpList<string>.Cons("정지", FSharpList<string>.Cons("기동", FSharpList<string>.Cons("STOP", FSharpList<string>.Cons("START", FSharpList<string>.Cons("ADV", FSharpList<string>.Cons("RET", FSharpList<string>.Cons("ON", FSharpList<string>.Cons("OFF", FSharpList<string>.Empty))))))))))))))))))));

        /// <summary>
        /// Compiled once and reused; group 1 captures the 2 to 5 prefix digits without the '#'.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Regex FlowPrefixPattern
          = new Regex("^#?(\\d{2,5})_", RegexOptions.Compiled);

        /// <summary>
        /// Concurrency level 1 and initial capacity 128, matching the 128-entry cap that
        /// extractDevice enforces.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ConcurrentDictionary<string, string[]> SuffixCacheStore
          = new ConcurrentDictionary<string, string[]>(1, 128);
    }
}
