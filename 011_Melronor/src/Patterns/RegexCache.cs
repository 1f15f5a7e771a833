/*
 * Holds process-wide regex state created once in the static constructor: three concurrent
 * string-keyed Regex caches, a compiled underscore-run pattern, a pair table taken from mapper
 * configuration, and a mutable counter that starts at zero.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Mapper;
using Microsoft.FSharp.Collections;

namespace Patterns
{
  internal static class RegexCache
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ConcurrentDictionary<string, Regex> PatternRegexCache;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ConcurrentDictionary<string, Regex> LookupRegexCache;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ConcurrentDictionary<string, Regex> SubstitutionRegexCache;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex UnderscoreRunRegex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Tuple<string, string>[] KoreanNormalizePairs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int SequenceCounter;

    static RegexCache()
    {
      // Concurrency level 1 sizes locking for a single updating thread, with room for 32 entries
      // before growth.
      RegexCache.PatternRegexCache = new ConcurrentDictionary<string, Regex>(1, 32);
      RegexCache.LookupRegexCache = new ConcurrentDictionary<string, Regex>(1, 32);
      RegexCache.SubstitutionRegexCache = new ConcurrentDictionary<string, Regex>(1, 32);
      // Matches each run of consecutive underscores, e.g. "a___b" gives one match "___".
      RegexCache.UnderscoreRunRegex = new Regex("_+", RegexOptions.Compiled);
      // Copies the F# list into an array for plain .NET indexing and iteration.
      RegexCache.KoreanNormalizePairs = ArrayModule.OfList<Tuple<string, string>>(MapperConfigModule.defaultXgkKoreanNormalizePairs);
    }
  }
}
