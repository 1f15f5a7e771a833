/*
 * Checks that an Omron Sysmac project file exists and is no larger than 200 MB before handing it
 * to ParseSysmacFile, and reports either failure as a Korean error message in an F# Result. Helper
 * functions map a usage string to an IoKind and pull an API name out of a tag comment, either from
 * a leading underscore or from the suffix after the last underscore. The nested
 * OmronSysmacPlcAdapter exposes parseFile through IPlcAdapter as a deferred async that runs the
 * parse on a thread-pool task. The small FSharpFunc classes are predicates and factories for F#
 * collection functions; two of them carry a HashSet that keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Melronor.PlcReverse.Classifier;
using IOFile = System.IO.File;
using IOFileInfo = System.IO.FileInfo;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Patterns;
namespace Melronor.PlcReverse.Ingestion;
[RequireQualifiedAccess]
public static partial class OmronSysmacAdapter
{
    /// <summary>
    /// 209715200 bytes is 200 * 1024 * 1024, that is 200 MB. parseFile writes the same number
    /// inline, so both must be changed together.
    /// </summary>
    [Literal]
    internal const int MaxBytes = 209715200;
    /// <summary>
    /// The match ignores case: "OUTPUT" gives Out and "input" gives In. Any other text, including
    /// an empty string, falls back to Memory.
    /// </summary>
    internal static IoKind ioKindOfUsage(string usage)
    {
        if (usage.Equals("Output", StringComparison.OrdinalIgnoreCase))
        {
            return IoKind.Out;
        }
        if (usage.Equals("Input", StringComparison.OrdinalIgnoreCase))
        {
            return IoKind.In;
        }
        return IoKind.Memory;
    }

    /// <summary>
    /// idx is the position of the separator in norm, and the suffix is everything after it. An
    /// all-digit suffix gives no API, so "VALVE_01" with idx 5 yields "". Any other suffix makes
    /// SuffixDictionary.tryMatch look at the whole of norm, not just the suffix. The result is ""
    /// when there is no match or the match is NoApi.
    /// </summary>
    internal static string ApiFromSuffix(string norm, int idx, Unit unitVar)
    {
        // The start is clamped at 0. When idx is the last character the suffix is empty, which
        // skips the digit test and goes straight to tryMatch.
        int start = idx + 1 >= 0 ? idx + 1 : 0;
        int length = norm.Length - start;
        string suffix = length <= 0 ? string.Empty : norm.Substring(start, length);
        if (suffix.Length > 0 && SeqModule.ForAll<char>(IsDigitCheck.Instance, suffix))
        {
            return "";
        }
        FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> fSharpOption = SuffixDictionary.tryMatch(norm);
        if ((object)fSharpOption != null)
        {
            SuffixDictionary.ApiKind item = fSharpOption.Value.Item1;
            SuffixDictionary.ApiKind noApi = SuffixDictionary.ApiKind.NoApi;
            if (!item.Equals(noApi, LanguagePrimitives.GenericEqualityComparer))
            {
                return SuffixDictionary.apiToString(item);
            }
        }
        return "";
    }

    /// <summary>
    /// A leading underscore means the rest of the comment is the API as written: "_PUMP" gives
    /// "PUMP" and "_12" gives "". Other comments are first segmented by
    /// AdapterCommon.segmentMelsecComment and then split at their last underscore.
    /// </summary>
    internal static string splitCommentApi(string comment)
    {
        if (string.Equals(comment, ""))
        {
            return "";
        }
        if (comment.StartsWith("_"))
        {
            int length = comment.Length - 1;
            string rest = length <= 0 ? string.Empty : comment.Substring(1, length);
            if (rest.Length > 0 && SeqModule.ForAll<char>(IsDigitPredicate.Instance, rest))
            {
                return "";
            }
            return rest;
        }
        string text = AdapterCommon.segmentMelsecComment(comment);
        int num = text.LastIndexOf('_');
        // The underscore must come after the first character. If it is at position 0 or missing,
        // the result is "".
        if (num > 0)
        {
            return ApiFromSuffix(text, num, null);
        }
        return "";
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    internal static HashSet<string> pouElementNames
    {
        get
        {
            return PlcServices.KnownPouKinds;
        }
    }
    /// <summary>
    /// The size error reports whole megabytes by integer division. For example, 300,000,000 bytes
    /// becomes 292,968 KB and then 286 MB.
    /// </summary>
    public static FSharpResult<LsplcParseResult, string> parseFile(string path)
    {
        bool flag = !IOFile.Exists(path);
        if (flag)
        {
            return FSharpResult<LsplcParseResult, string>.NewError("파일이 없습니다: " + path);
        }
        long length = new IOFileInfo(path).Length;
        // The test is strictly greater than, so a file of exactly 200 MB is accepted.
        bool flag2 = length > 209715200L;
        if (flag2)
        {
            return FSharpResult<LsplcParseResult, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, long>("Sysmac 파일이 너무 큽니다 (%P() MB > 200 MB)", new object[]{length / 1024L / 1024L}, null)));
        }
        return ParseSysmacFile(path, null);
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static IPlcAdapter adapter
    {
        get
        {
            return PlcServices.Adapter;
        }
    }
    /// <summary>
    /// Resets the shared PlcServices.SequenceNumber counter to 0 when this class is first
    /// initialized. The read that follows discards its value.
    /// </summary>
    static OmronSysmacAdapter()
    {
        PlcServices.SequenceNumber = 0;
        _ = PlcServices.SequenceNumber;
    }

    /// <summary>
    /// char.IsDigit accepts any Unicode decimal digit, not only ASCII 0 to 9. splitCommentApi uses
    /// this predicate and ApiFromSuffix uses the identical IsDigitCheck.
    /// </summary>
    [Serializable]
    internal sealed class IsDigitPredicate : FSharpFunc<char, bool>
    {
        internal static readonly IsDigitPredicate Instance = new IsDigitPredicate();
        [DebuggerNonUserCode]
        internal IsDigitPredicate()
        {
        }
        public override bool Invoke(char c)
        {
            return char.IsDigit(c);
        }
    }
    [Serializable]
    internal sealed class IsDigitCheck : FSharpFunc<char, bool>
    {
        internal static readonly IsDigitCheck Instance = new IsDigitCheck();
        [DebuggerNonUserCode]
        internal IsDigitCheck()
        {
        }
        public override bool Invoke(char c)
        {
            return char.IsDigit(c);
        }
    }
    /// <summary>
    /// HashSet.Add returns false for a symbol it already holds. As a filter, this keeps only the
    /// first tag for each originalSymbol, and the set stays shared across every call on the
    /// instance.
    /// </summary>
    [Serializable]
    internal sealed class SeenTagFilter : FSharpFunc<NormalizedTag, bool>
    {
        public HashSet<string> seen;

        [DebuggerNonUserCode]
        internal SeenTagFilter(HashSet<string> seen)
        {
            this.seen = seen;
        }
        public override bool Invoke(NormalizedTag t)
        {
            return seen.Add(t.originalSymbol);
        }
    }
    /// <summary>
    /// Same first-occurrence rule as SeenTagFilter, applied to POU names held in the supplied set.
    /// </summary>
    [Serializable]
    internal sealed class SeenPouFilter : FSharpFunc<string, bool>
    {
        public HashSet<string> seenPous;

        [DebuggerNonUserCode]
        internal SeenPouFilter(HashSet<string> seenPous)
        {
            this.seenPous = seenPous;
        }
        public override bool Invoke(string p)
        {
            return seenPous.Add(p);
        }
    }
    /// <summary>
    /// Builds a program unit with the given name and an empty instruction list.
    /// </summary>
    [Serializable]
    internal sealed class EmptyPouFactory : FSharpFunc<string, ProgramUnitDef>
    {
        internal static readonly EmptyPouFactory Instance = new EmptyPouFactory();
        [DebuggerNonUserCode]
        internal EmptyPouFactory()
        {
        }
        public override ProgramUnitDef Invoke(string p)
        {
            return new ProgramUnitDef(p, FSharpList<IlInstruction>.Empty);
        }
    }
    /// <summary>
    /// Captures the path so that parseFile can be passed to Task.Run as a parameterless delegate.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal sealed class ParseFileCall
    {
        public string path;
        public ParseFileCall(string path)
        {
            this.path = path;
        }
        internal FSharpResult<LsplcParseResult, string> Invoke()
        {
            return parseFile(path);
        }
    }
    [Serializable]
    internal sealed class ParseAsyncFunc : FSharpFunc<Unit, FSharpAsync<FSharpResult<LsplcParseResult, string>>>
    {
        public string path;
        [DebuggerNonUserCode]
        internal ParseAsyncFunc(string path)
        {
            this.path = path;
        }
        /// <summary>
        /// Each time the async is started, a new thread-pool task runs parseFile and is awaited. A
        /// failure comes back as an Error value, not as an exception.
        /// </summary>
        public override FSharpAsync<FSharpResult<LsplcParseResult, string>> Invoke(Unit unitVar)
        {
            return FSharpAsync.AwaitTask<FSharpResult<LsplcParseResult, string>>(Task.Run<FSharpResult<LsplcParseResult, string>>(new ParseFileCall(path).Invoke));
        }
    }
    [Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal sealed class OmronSysmacPlcAdapter : IPlcAdapter
    {
        string IPlcAdapter.Vendor
        {
            get
            {
                return "Omron-Sysmac";
            }
        }
        string[] IPlcAdapter.SupportedExtensions
        {
            get
            {
                return new []{".smc2", ".csm2", ".slr"};
            }
        }
        FSharpAsync<FSharpResult<LsplcParseResult, string>> IPlcAdapter.ParseAsync(string path)
        {
            // Delay wraps the work so that nothing is read from disk until the caller starts the
            // returned async.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpResult<LsplcParseResult, string>>(new ParseAsyncFunc(path));
        }
    }
}
