/*
 * Holds function wrappers and a record used to build a documentation start bundle from JSON rows
 * and document triples. Most wrapper classes derive from FSharpFunc and keep an Inner function.
 * Invoking one with a single argument calls Inner and wraps the partial result in the next
 * wrapper, so every stage of a curried string or int chain stays wrapped until the final call
 * returns a string. LanguageRanker and LanguageFilter read languageVersion and repoPath from each
 * row to order and select rows against an optional wanted version. AiStartBundle carries plain
 * bytes, HTML and two hash strings, and compares, hashes and tests equality field by field in
 * declaration order.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostDocsEngine
{
    internal sealed partial class Int2ToStringAdapter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        /// <summary>
        /// Takes the two-int curried function whose stages Invoke forwards to.
        /// </summary>
        [DebuggerNonUserCode]
        internal Int2ToStringAdapter(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first int to Inner and returns the remaining int-to-string stage wrapped in
        /// IntStringShell. Callers therefore get a wrapper rather than Inner's own stage.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntStringShell(next);
        }
    }

    /// <summary>
    /// Adapts a string-then-int-then-int function so that each partial application stays inside
    /// this family of wrappers.
    /// </summary>
    [Serializable]
    internal sealed class StringToInt2Adapter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringToInt2Adapter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Feeds the string to Inner, then wraps the two-int remainder in Int2ToStringAdapter. A
        /// full call s, a, b therefore passes through three wrapper layers before Inner produces
        /// the string.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg);
            return new Int2ToStringAdapter(next);
        }
    }

    /// <summary>
    /// Projects a six-item tuple down to its second item, for use where a function over those
    /// tuples is needed.
    /// </summary>
    [Serializable]
    internal sealed class TupleSecondSelector : FSharpFunc<Tuple<int, string, string, int, int, string>, string>
    {
        [DebuggerNonUserCode]
        internal TupleSecondSelector()
        {
        }

        /// <summary>
        /// Returns Item2 and ignores the other five items. If Item2 is null, null is returned.
        /// </summary>
        public override string Invoke(Tuple<int, string, string, int, int, string> tupledArg)
        {
            return tupledArg.Item2;
        }

        /// <summary>
        /// The selector holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly TupleSecondSelector Instance = new TupleSecondSelector();
    }

    /// <summary>
    /// Final stage of a two-string chain. It holds no logic of its own beyond calling Inner.
    /// </summary>
    [Serializable]
    internal sealed class StringPassthrough : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringPassthrough(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Returns Inner's result unchanged. Any exception from Inner propagates to the caller.
        /// </summary>
        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// First stage of a two-string chain, produced by StringCurry3Adapter.
    /// </summary>
    [Serializable]
    internal sealed class StringPairAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringPairAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first string and wraps the one-string remainder in StringPassthrough, so the
        /// second argument still goes through a wrapper.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringPassthrough(next);
        }
    }

    /// <summary>
    /// Outer stage of a three-string chain. The layers are StringCurry3Adapter, then
    /// StringPairAdapter, then StringPassthrough.
    /// </summary>
    [Serializable]
    internal sealed class StringCurry3Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringCurry3Adapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first string and hands the two-string remainder to StringPairAdapter.
        /// Example: with Inner as a, b, c joined by "/", Invoke("x") then "y" then "z" returns
        /// "x/y/z".
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new StringPairAdapter(next);
        }
    }

    /// <summary>
    /// Last stage under StringCurry2Adapter. It forwards the single string to Inner.
    /// </summary>
    [Serializable]
    internal sealed class StringIdentityFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringIdentityFunc(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Pure delegation: the output is whatever Inner returns for arg.
        /// </summary>
        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-string chain that ends in StringIdentityFunc rather than StringPassthrough. The
    /// behaviour is the same, but the wrapper types differ.
    /// </summary>
    [Serializable]
    internal sealed class StringCurry2Adapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurry2Adapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first string to Inner and wraps the one-argument remainder so the second
        /// string is also routed through a wrapper.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringIdentityFunc(next);
        }
    }

    /// <summary>
    /// Final int stage under IntCurry2Adapter.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringFunc : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntToStringFunc(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Returns Inner's string for the given int, with no change to the value.
        /// </summary>
        public override string Invoke(int arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-int chain: the first int is applied here and the second by IntToStringFunc.
    /// </summary>
    [Serializable]
    internal sealed class IntCurry2Adapter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal IntCurry2Adapter(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Partially applies Inner with the first int. Example: if Inner formats a, b as "a-b",
        /// Invoke(2) returns a wrapper that maps 5 to "2-5".
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntToStringFunc(next);
        }
    }

    /// <summary>
    /// Produces a sort key for JSON rows, where a lower value ranks first.
    /// </summary>
    [Serializable]
    internal sealed class LanguageRanker : FSharpFunc<JsonNode, int>
    {
        /// <summary>
        /// An F# option, where None is null at runtime. The null test in Invoke relies on that.
        /// </summary>
        public FSharpOption<string> wanted;

        [DebuggerNonUserCode]
        internal LanguageRanker(FSharpOption<string> wanted)
        {
            this.wanted = wanted;
        }

        /// <summary>
        /// When a wanted version is given, every row gets 0, so sorting by this key leaves that set
        /// unranked. With no wanted version, rows whose languageVersion is exactly "ds2/v2" get 0
        /// and all others get 1, which puts them first. The row must have a string languageVersion,
        /// because a missing key yields null and the GetValue call then fails.
        /// </summary>
        public override int Invoke(JsonNode row)
        {
            if (wanted != null)
            {
                return 0;
            }
            if (string.Equals(row["languageVersion"].GetValue<string>(), "ds2/v2"))
            {
                return 0;
            }
            return 1;
        }
    }

    /// <summary>
    /// Predicate that decides whether a JSON row belongs to the requested language version.
    /// </summary>
    [Serializable]
    internal sealed class LanguageFilter : FSharpFunc<JsonNode, bool>
    {
        public FSharpOption<string> wanted;

        [DebuggerNonUserCode]
        internal LanguageFilter(FSharpOption<string> wanted)
        {
            this.wanted = wanted;
        }

        public override bool Invoke(JsonNode row)
        {
            // repoPath defaults to the empty string when the key is absent or holds JSON null.
            // This gives isCrossVersionBridgeDoc a non-null argument.
            string repoPath = "";
            // AsObject requires the row to be a JSON object. It runs before the None check, so
            // even an unfiltered call needs an object row.
            if (row.AsObject().ContainsKey("repoPath") && row["repoPath"] != null)
            {
                repoPath = row["repoPath"].GetValue<string>();
            }
            // With no wanted version (None, which is null at runtime), every row passes.
            if (wanted == null)
            {
                return true;
            }
            string wantedVersion = wanted.Value;
            // An exact ordinal match on languageVersion always passes. Example: wanted "ds2/v2"
            // with a row version "ds2/v2" returns true here.
            if (string.Equals(row["languageVersion"].GetValue<string>(), wantedVersion))
            {
                return true;
            }
            // Only a request for "ds2/v2" admits rows of other versions, and only those accepted
            // by isCrossVersionBridgeDoc. Example: wanted "ds2/v2", a row version "other/v1" and
            // repoPath "a/b" give isCrossVersionBridgeDoc("a/b"). Any other wanted value with a
            // mismatched row returns false.
            if (string.Equals(wantedVersion, "ds2/v2"))
            {
                return isCrossVersionBridgeDoc(repoPath);
            }
            return false;
        }
    }

    /// <summary>
    /// Innermost stage of the four-string chain built through DocHeadingFormatter.
    /// </summary>
    [Serializable]
    internal sealed class StringPassthroughWrapper : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringPassthroughWrapper(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Returns Inner's string unchanged.
        /// </summary>
        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Third stage of the four-string chain. It is created by StringCurry2Wrapper and produces
    /// StringPassthroughWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringCurry3Wrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurry3Wrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the third string and wraps the last one-string stage.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringPassthroughWrapper(next);
        }
    }

    /// <summary>
    /// Second stage of the four-string chain, created by DocHeadingFormatter.
    /// </summary>
    [Serializable]
    internal sealed class StringCurry2Wrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringCurry2Wrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the second string and passes the remaining two-string function to
        /// StringCurry3Wrapper.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new StringCurry3Wrapper(next);
        }
    }

    /// <summary>
    /// Outer stage of a four-string function. The layers are DocHeadingFormatter,
    /// StringCurry2Wrapper, StringCurry3Wrapper and StringPassthroughWrapper, one per argument.
    /// </summary>
    [Serializable]
    internal sealed class DocHeadingFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal DocHeadingFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first string and returns the three-string remainder wrapped in
        /// StringCurry2Wrapper. Four successive Invoke calls reach Inner's final string.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new StringCurry2Wrapper(next);
        }
    }

    /// <summary>
    /// Innermost stage under SectionLineFormatter's chain.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntToStringWrapper(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Returns Inner's string for the int with no change.
        /// </summary>
        public override string Invoke(int arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle stage of the string-int-int chain started by SectionLineFormatter.
    /// </summary>
    [Serializable]
    internal sealed class IntCurry2Wrapper : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal IntCurry2Wrapper(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first int and wraps the final int stage in IntToStringWrapper.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntToStringWrapper(next);
        }
    }

    /// <summary>
    /// Outer stage of a string, int, int function. Its layers are SectionLineFormatter,
    /// IntCurry2Wrapper and IntToStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class SectionLineFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [DebuggerNonUserCode]
        internal SectionLineFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the string and wraps the two-int remainder. Example: if Inner formats s, a, b as
        /// "s a-b", then Invoke("Intro"), then 1, then 3 returns "Intro 1-3".
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg);
            return new IntCurry2Wrapper(next);
        }
    }

    /// <summary>
    /// Immutable record of a bundle's plain bytes, HTML and the two hash strings stored beside
    /// them. Equality, hashing and ordering all consider the four fields in declaration order.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class AiStartBundle : IEquatable<AiStartBundle>, IStructuralEquatable, IComparable<AiStartBundle>, IComparable, IStructuralComparable
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal byte[] plainBytes;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string html;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string plainSha256;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string htmlSha256;

        /// <summary>
        /// Stores the arguments as given. The array reference is kept, not copied, so later writes
        /// to the caller's array show through PlainBytes. The hash strings are not checked against
        /// the content.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.AllFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.AllProperties, typeof(global::Melronor.Host.HostDocsEngine.AiStartBundle))]
        public AiStartBundle(byte[] plainBytes, string html, string plainSHA256, string htmlSHA256)
        {
            this.plainBytes = plainBytes;
            this.html = html;
            plainSha256 = plainSHA256;
            htmlSha256 = htmlSHA256;
        }

        /// <summary>
        /// Exposes the stored array itself, so callers who write into it change this bundle's
        /// equality, hash and ordering.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public byte[] PlainBytes
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return plainBytes;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Html
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return html;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string PlainSHA256
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return plainSha256;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string HtmlSHA256
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return htmlSha256;
            }
        }

        public override string ToString()
        {
            // Formats the record with F#'s %+A structured printing, which lists each field by
            // name.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<AiStartBundle, string>, Unit, string, string, AiStartBundle>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by plainBytes first, then html, then plainSha256, then htmlSha256, and stops at
        /// the first field that differs. A null argument sorts before this instance, giving 1.
        /// </summary>
        public int CompareTo(AiStartBundle obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Byte arrays use F# generic comparison with the shared GenericComparer rather
                    // than reference order.
                    int bytesOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, plainBytes, obj.plainBytes);
                    if (bytesOrder < 0)
                    {
                        return bytesOrder;
                    }
                    else if (bytesOrder > 0)
                    {
                        return bytesOrder;
                    }
                    else
                    {
                        // Ordinal, culture-free comparison. Example: with equal bytes, html "a"
                        // against "b" returns a negative value, so this bundle sorts first.
                        int htmlOrder = string.CompareOrdinal(html, obj.html);
                        if (htmlOrder < 0)
                        {
                            return htmlOrder;
                        }
                        else if (htmlOrder > 0)
                        {
                            return htmlOrder;
                        }
                        else
                        {
                            int plainHashOrder = string.CompareOrdinal(plainSha256, obj.plainSha256);
                            if (plainHashOrder < 0)
                            {
                                return plainHashOrder;
                            }
                            else if (plainHashOrder > 0)
                            {
                                return plainHashOrder;
                            }
                            else
                            {
                                // Last tiebreak. Zero here means all four fields compare equal.
                                return string.CompareOrdinal(htmlSha256, obj.htmlSha256);
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // Reached only when this is null. That state returns -1 against a non-null
                // argument and 0 against null.
                if (((AiStartBundle)obj) != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is not an AiStartBundle. A null obj
            // casts to null and gets 1 from the typed overload.
            return CompareTo((AiStartBundle)obj);
        }

        /// <summary>
        /// Same field order as the typed CompareTo, but the caller's comparer is used for the byte
        /// arrays. The strings are always compared ordinally.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            AiStartBundle other = (AiStartBundle)obj;
            if (this != null)
            {
                if (((AiStartBundle)obj) != null)
                {
                    // Only this step honours comp. The html and hash fields ignore it.
                    int bytesOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, plainBytes, other.plainBytes);
                    if (bytesOrder < 0)
                    {
                        return bytesOrder;
                    }
                    else if (bytesOrder > 0)
                    {
                        return bytesOrder;
                    }
                    else
                    {
                        int htmlOrder = string.CompareOrdinal(html, other.html);
                        if (htmlOrder < 0)
                        {
                            return htmlOrder;
                        }
                        else if (htmlOrder > 0)
                        {
                            return htmlOrder;
                        }
                        else
                        {
                            int plainHashOrder = string.CompareOrdinal(plainSha256, other.plainSha256);
                            if (plainHashOrder < 0)
                            {
                                return plainHashOrder;
                            }
                            else if (plainHashOrder > 0)
                            {
                                return plainHashOrder;
                            }
                            else
                            {
                                return string.CompareOrdinal(htmlSha256, other.htmlSha256);
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (((AiStartBundle)obj) != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Folds the four field hashes into one int, starting from 0 and in reverse field order:
        /// htmlSha256, plainSha256, html, then plainBytes.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // Each step adds a fixed constant, the field hash, and the running hash shifted
                // left by 6 plus the running hash shifted right by 2. A null string contributes 0.
                // Example: on the first step, hash is 0, so the result is the constant plus
                // htmlSha256's hash.
                hash = -1640531527 + ((htmlSha256 == null ? 0 : htmlSha256.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((plainSha256 == null ? 0 : plainSha256.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((html == null ? 0 : html.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                // The byte array hashes through comp, so its contribution follows the comparer's
                // rules rather than the array reference.
                hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, plainBytes) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, matching the structural Equals(AiStartBundle).
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Field-by-field equality in declaration order that returns false at the first mismatch.
        /// Only the byte arrays use comp, and the strings use ordinal equality.
        /// </summary>
        public bool Equals(AiStartBundle obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Byte arrays are tested through comp, so two distinct arrays with the same
                    // contents can count as equal.
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, plainBytes, obj.plainBytes))
                    {
                        if (string.Equals(html, obj.html))
                        {
                            if (string.Equals(plainSha256, obj.plainSha256))
                            {
                                return string.Equals(htmlSha256, obj.htmlSha256);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Reached only when this is null, where equality holds only against null.
                return ((AiStartBundle)obj) == null;
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as cast turns null or any other type into false instead of throwing.
            AiStartBundle other = obj as AiStartBundle;
            if (other != null)
            {
                return Equals(other, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as above, delegating to the typed structural Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            AiStartBundle other = obj as AiStartBundle;
            if (other != null)
            {
                return Equals(other);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Structural equality without an external comparer. A null argument gives false.
        /// </summary>
        public bool Equals(AiStartBundle obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Arrays are compared by contents with F# ER equality semantics, not by
                    // reference.
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(plainBytes, obj.plainBytes))
                    {
                        if (string.Equals(html, obj.html))
                        {
                            if (string.Equals(plainSha256, obj.plainSha256))
                            {
                                return string.Equals(htmlSha256, obj.htmlSha256);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return ((AiStartBundle)obj) == null;
            }
        }
    }

    /// <summary>
    /// Predicate over string triples that drops documents whose first item is listed in
    /// internalOnlyDocIds.
    /// </summary>
    [Serializable]
    internal sealed class InternalDocIdFilter : FSharpFunc<Tuple<string, string, string>, bool>
    {
        [DebuggerNonUserCode]
        internal InternalDocIdFilter()
        {
        }

        /// <summary>
        /// Only Item1 is examined. The second and third strings do not affect the result.
        /// </summary>
        public override bool Invoke(Tuple<string, string, string> tupledArg)
        {
            string docId = tupledArg.Item1;
            // Returns true when the id is absent from internalOnlyDocIds, so listed ids are
            // filtered out.
            return !internalOnlyDocIds.Contains(docId);
        }

        /// <summary>
        /// Stateless, so a single shared instance is reused.
        /// </summary>
        internal static readonly InternalDocIdFilter Instance = new InternalDocIdFilter();
    }

    internal sealed partial class BundleConverter : FSharpFunc<Tuple<string, string, string>, Tuple<string, string, string, byte[], string, string>>
    {
        /// <summary>
        /// A string-to-string function held for the converter, which maps a string triple to a
        /// six-item tuple containing a byte array.
        /// </summary>
        public FSharpFunc<string, string> resolveRepoAssetPath;

        /// <summary>
        /// Encoding instance kept alongside the converter for turning text into bytes.
        /// </summary>
        public UTF8Encoding encoding;

        /// <summary>
        /// Mutable reference cell holding a string. Being a shared ref, any writes through it are
        /// visible to every holder of the same cell.
        /// </summary>
        public FSharpRef<string> readingId;
    }
}
