/*
 * Provides small F# function objects for the AasxPackageEngine pipelines, which hand them to F#
 * list functions. Some turn raw entries (path, content type, bytes) or text entries into
 * AasxEntryDigest records paired with their bytes. Others pull names, digests or bytes out of
 * those pairs, map digests to four-string part tuples, or compare entries by path in ordinal
 * order. Each stateless class exposes one shared static readonly instance, and each comparer
 * captures a first entry's name so that factory(a)(b) compares a with b. All hashes use the same
 * "sha256:" plus lowercase hex form.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        internal sealed partial class NonEmptyStringPredicate : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Single shared instance; the predicate carries no state, so one object serves every
            /// call.
            /// </summary>
            internal static readonly NonEmptyStringPredicate Predicate = new NonEmptyStringPredicate();
        }

        /// <summary>
        /// Turns a raw (path, content type, bytes) entry into a digest while keeping the bytes
        /// beside it, so later steps can write the same bytes whose hash was recorded.
        /// </summary>
        internal sealed class CreateEntryDigest : FSharpFunc<Tuple<string, string, byte[]>, Tuple<AasxEntryDigest, byte[]>>
        {
            internal static readonly CreateEntryDigest Digester = new CreateEntryDigest();

            public override Tuple<AasxEntryDigest, byte[]> Invoke(Tuple<string, string, byte[]> entry)
            {
                string path = entry.Item1;
                string contentType = entry.Item2;
                byte[] bytes = entry.Item3;
                // SHA-256 yields 32 bytes, which ToHexString renders as 64 uppercase hex
                // characters; lowering them and adding the 7-character prefix gives a 71-character
                // string such as "sha256:e3b0…".
                string hash = string.Concat("sha256:", Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant());
                // Size is the byte count of the entry. Unlike CreateTextEntryDigest, the fifth
                // argument is always the fixed text "SequenceControlData" rather than a value
                // taken from the entry.
                var digest = new AasxEntryDigest(path, contentType, bytes.Length, hash, "SequenceControlData");
                return new Tuple<AasxEntryDigest, byte[]>(digest, bytes);
            }
        }

        /// <summary>
        /// Second stage of a curried comparer. It holds the first entry's path and compares it
        /// ordinally with the path of the entry it is given.
        /// </summary>
        internal sealed class NameOrdinalComparer : FSharpFunc<Tuple<string, string, byte[]>, int>
        {
            public string name;

            internal NameOrdinalComparer(string name)
            {
                this.name = name;
            }

            public override int Invoke(Tuple<string, string, byte[]> entry)
            {
                // The result is negative when the captured name sorts first. Ordinal compares
                // UTF-16 code units, so "Z" sorts before "a" and no culture rules apply.
                return StringComparer.Ordinal.Compare(name, entry.Item1);
            }
        }

        /// <summary>
        /// Curried comparer factory: Invoke(a) returns a function f, and f(b) compares a.Item1 with
        /// b.Item1. This curried two-argument shape is the one F# sortWith takes.
        /// </summary>
        internal sealed class CreateNameComparer : FSharpFunc<Tuple<string, string, byte[]>, FSharpFunc<Tuple<string, string, byte[]>, int>>
        {
            internal static readonly CreateNameComparer NameComparerFactory = new CreateNameComparer();

            public override FSharpFunc<Tuple<string, string, byte[]>, int> Invoke(Tuple<string, string, byte[]> entry)
            {
                return new NameOrdinalComparer(entry.Item1);
            }
        }

        /// <summary>
        /// Drops the bytes from a (digest, bytes) pair, keeping only the digest.
        /// </summary>
        internal sealed class GetDigestFromPair : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, AasxEntryDigest>
        {
            internal static readonly GetDigestFromPair DigestSelector = new GetDigestFromPair();

            public override AasxEntryDigest Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return pair.Item1;
            }
        }

        /// <summary>
        /// Maps a digest to a four-string tuple: the ClassifyEntryPath result, the content type, a
        /// rooted part path and the hash string.
        /// </summary>
        internal sealed class DigestToPartTuple : FSharpFunc<AasxEntryDigest, Tuple<string, string, string, string>>
        {
            internal static readonly DigestToPartTuple PartTupleMapper = new DigestToPartTuple();

            public override Tuple<string, string, string, string> Invoke(AasxEntryDigest digest)
            {
                return new Tuple<string, string, string, string>(
                    ClassifyEntryPath(digest.path),
                    digest.contentType,
                    "/" + digest.path.TrimStart('/'),
                    digest.sha256);
            }
        }

        /// <summary>
        /// Projects a digest to its path, for example as a key for sorting or grouping.
        /// </summary>
        internal sealed class GetDigestName : FSharpFunc<AasxEntryDigest, string>
        {
            internal static readonly GetDigestName NameSelector = new GetDigestName();

            public override string Invoke(AasxEntryDigest digest)
            {
                return digest.path;
            }
        }

        /// <summary>
        /// Reduces a (digest, bytes) pair to (path, bytes), dropping content type and hash.
        /// </summary>
        internal sealed class ToNameAndBytes : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, Tuple<string, byte[]>>
        {
            internal static readonly ToNameAndBytes NameBytesMapper = new ToNameAndBytes();

            public override Tuple<string, byte[]> Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return new Tuple<string, byte[]>(pair.Item1.path, pair.Item2);
            }
        }

        /// <summary>
        /// Returns the same (path, bytes) result as ToNameAndBytes through its own shared instance.
        /// </summary>
        internal sealed class ToNameAndBytesAlt : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, Tuple<string, byte[]>>
        {
            internal static readonly ToNameAndBytesAlt NameBytesMapperAlt = new ToNameAndBytesAlt();

            public override Tuple<string, byte[]> Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return new Tuple<string, byte[]>(pair.Item1.path, pair.Item2);
            }
        }

        /// <summary>
        /// Forwards a one-argument string function unchanged; StringCurriedAdapter uses it to wrap
        /// the result of its first application.
        /// </summary>
        internal sealed class StringFuncAdapter : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> inner;

            internal StringFuncAdapter(FSharpFunc<string, string> inner)
            {
                this.inner = inner;
            }

            public override string Invoke(string value)
            {
                return inner.Invoke(value);
            }
        }

        /// <summary>
        /// Wraps a curried two-string function so that Invoke(a) returns a StringFuncAdapter around
        /// outer(a). Calling that adapter with b yields outer(a)(b).
        /// </summary>
        internal sealed class StringCurriedAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> outer;

            internal StringCurriedAdapter(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.outer = outer;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                // outer runs as soon as the first argument arrives, not when the second one does.
                return new StringFuncAdapter(outer.Invoke(value));
            }
        }

        /// <summary>
        /// Only the third item passes through normalizeLf; the first, second and fourth items are
        /// copied unchanged into a new tuple.
        /// </summary>
        internal sealed class NormalizeLineEndingsTuple : FSharpFunc<Tuple<string, string, string, string>, Tuple<string, string, string, string>>
        {
            internal static readonly NormalizeLineEndingsTuple LineEndingNormalizer = new NormalizeLineEndingsTuple();

            public override Tuple<string, string, string, string> Invoke(Tuple<string, string, string, string> entry)
            {
                return new Tuple<string, string, string, string>(entry.Item1, entry.Item2, normalizeLf(entry.Item3), entry.Item4);
            }
        }

        /// <summary>
        /// True only when the first item equals the fixed HMI tags path exactly. string.Equals is
        /// ordinal and case-sensitive, so a leading slash or different casing gives false.
        /// </summary>
        internal sealed class IsHmiTagsJson : FSharpFunc<Tuple<string, string, string, string>, bool>
        {
            internal static readonly IsHmiTagsJson HmiTagsCheck = new IsHmiTagsJson();

            public override bool Invoke(Tuple<string, string, string, string> entry)
            {
                return string.Equals(entry.Item1, "aasx/files/03_hmi_scada/hmi-tags.json");
            }
        }

        /// <summary>
        /// Same captured-name ordinal comparison as NameOrdinalComparer, applied to four-string
        /// tuples.
        /// </summary>
        internal sealed class OrdinalPartNameComparer : FSharpFunc<Tuple<string, string, string, string>, int>
        {
            public string name;

            internal OrdinalPartNameComparer(string name)
            {
                this.name = name;
            }

            public override int Invoke(Tuple<string, string, string, string> entry)
            {
                return StringComparer.Ordinal.Compare(name, entry.Item1);
            }
        }

        /// <summary>
        /// Curried comparer factory for four-string tuples; Invoke(a)(b) compares a.Item1 with
        /// b.Item1.
        /// </summary>
        internal sealed class CreatePartNameComparer : FSharpFunc<Tuple<string, string, string, string>, FSharpFunc<Tuple<string, string, string, string>, int>>
        {
            internal static readonly CreatePartNameComparer PartComparerFactory = new CreatePartNameComparer();

            public override FSharpFunc<Tuple<string, string, string, string>, int> Invoke(Tuple<string, string, string, string> entry)
            {
                return new OrdinalPartNameComparer(entry.Item1);
            }
        }

        /// <summary>
        /// Builds a digest from a text entry (path, content type, text, binding). It encodes the
        /// text, then hashes exactly the bytes it returns, so the recorded hash matches what is
        /// stored.
        /// </summary>
        internal sealed class CreateTextEntryDigest : FSharpFunc<Tuple<string, string, string, string>, Tuple<AasxEntryDigest, byte[]>>
        {
            internal static readonly CreateTextEntryDigest TextDigester = new CreateTextEntryDigest();

            public override Tuple<AasxEntryDigest, byte[]> Invoke(Tuple<string, string, string, string> entry)
            {
                string path = entry.Item1;
                string contentType = entry.Item2;
                string text = entry.Item3;
                string binding = entry.Item4;
                // The length recorded below counts encoded bytes, not characters: "한" is one char
                // but three UTF-8 bytes.
                byte[] bytes = utf8NoBom.GetBytes(text);
                string hash = string.Concat("sha256:", Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant());
                // Unlike CreateEntryDigest, the fifth argument comes from the entry's fourth item.
                var digest = new AasxEntryDigest(path, contentType, bytes.Length, hash, binding);
                return new Tuple<AasxEntryDigest, byte[]>(digest, bytes);
            }
        }

        /// <summary>
        /// Holds a reference digest and compares its path ordinally with the digest path in each
        /// (digest, bytes) pair.
        /// </summary>
        internal sealed class DigestNameComparer : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, int>
        {
            public AasxEntryDigest digest;

            internal DigestNameComparer(AasxEntryDigest digest)
            {
                this.digest = digest;
            }

            public override int Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return StringComparer.Ordinal.Compare(digest.path, pair.Item1.path);
            }
        }

        /// <summary>
        /// Curried comparer factory over (digest, bytes) pairs: Invoke(a)(b) compares a's digest
        /// path with b's.
        /// </summary>
        internal sealed class CreateDigestComparer : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, FSharpFunc<Tuple<AasxEntryDigest, byte[]>, int>>
        {
            internal static readonly CreateDigestComparer DigestComparerFactory = new CreateDigestComparer();

            public override FSharpFunc<Tuple<AasxEntryDigest, byte[]>, int> Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return new DigestNameComparer(pair.Item1);
            }
        }

        /// <summary>
        /// Two-argument form of the path comparison. Through OptimizedClosures, callers can pass
        /// both digests in one call without creating an intermediate closure.
        /// </summary>
        internal sealed class CompareDigestNames : OptimizedClosures.FSharpFunc<AasxEntryDigest, AasxEntryDigest, int>
        {
            internal static readonly CompareDigestNames DigestNameComparer = new CompareDigestNames();

            public override int Invoke(AasxEntryDigest first, AasxEntryDigest second)
            {
                return StringComparer.Ordinal.Compare(first.path, second.path);
            }
        }

        /// <summary>
        /// Another selector that returns the digest from a (digest, bytes) pair, exposed as its own
        /// shared instance.
        /// </summary>
        internal sealed class ExtractDigest : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, AasxEntryDigest>
        {
            internal static readonly ExtractDigest DigestSelectorAlt = new ExtractDigest();

            public override AasxEntryDigest Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return pair.Item1;
            }
        }

        /// <summary>
        /// Same four-string mapping as DigestToPartTuple: a classified path, content type, a path
        /// with one leading slash, and the hash.
        /// </summary>
        internal sealed class DigestToPartEntry : FSharpFunc<AasxEntryDigest, Tuple<string, string, string, string>>
        {
            internal static readonly DigestToPartEntry DigestPartMapper = new DigestToPartEntry();

            public override Tuple<string, string, string, string> Invoke(AasxEntryDigest digest)
            {
                return new Tuple<string, string, string, string>(
                    ClassifyEntryPath(digest.path),
                    digest.contentType,
                    "/" + digest.path.TrimStart('/'),
                    digest.sha256);
            }
        }

        /// <summary>
        /// Keeps each group's key and maps every digest in the group to a part tuple.
        /// ListModule.Map keeps list order, and an empty group yields an empty list.
        /// </summary>
        internal sealed class MapDigestGroups : FSharpFunc<Tuple<string, FSharpList<AasxEntryDigest>>, Tuple<string, FSharpList<Tuple<string, string, string, string>>>>
        {
            internal static readonly MapDigestGroups GroupMapper = new MapDigestGroups();

            public override Tuple<string, FSharpList<Tuple<string, string, string, string>>> Invoke(Tuple<string, FSharpList<AasxEntryDigest>> group)
            {
                // The result list has the same length and order as group.Item2.
                var parts = ListModule.Map<AasxEntryDigest, Tuple<string, string, string, string>>(DigestToPartEntry.DigestPartMapper, group.Item2);
                return new Tuple<string, FSharpList<Tuple<string, string, string, string>>>(group.Item1, parts);
            }
        }

        /// <summary>
        /// Projects a digest to its submodelBinding, which can serve as a grouping key.
        /// </summary>
        internal sealed class GetDigestSecondaryKey : FSharpFunc<AasxEntryDigest, string>
        {
            internal static readonly GetDigestSecondaryKey SecondaryKeySelector = new GetDigestSecondaryKey();

            public override string Invoke(AasxEntryDigest digest)
            {
                return digest.submodelBinding;
            }
        }

        internal sealed class HasDigestSecondaryKey : FSharpFunc<AasxEntryDigest, bool>
        {
            internal static readonly HasDigestSecondaryKey SecondaryKeyCheck = new HasDigestSecondaryKey();

            /// <summary>
            /// False for null, empty or whitespace-only bindings, so digests with blank bindings
            /// can be filtered out before grouping.
            /// </summary>
            public override bool Invoke(AasxEntryDigest digest)
            {
                return !string.IsNullOrWhiteSpace(digest.submodelBinding);
            }
        }

        /// <summary>
        /// Matches the single LS XG5000 project entry by exact ordinal equality of its path.
        /// </summary>
        internal sealed class IsLsXgProjectXml : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, bool>
        {
            internal static readonly IsLsXgProjectXml LsXgProjectCheck = new IsLsXgProjectXml();

            public override bool Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return string.Equals(pair.Item1.path, "aasx/files/02_plc_bundle/target_ls_xgi/ls_xg5000_project.xml");
            }
        }

        /// <summary>
        /// Holds a reference digest and compares its path ordinally with each pair's digest path.
        /// </summary>
        internal sealed class DigestNameComparerTo : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, int>
        {
            public AasxEntryDigest reference;

            internal DigestNameComparerTo(AasxEntryDigest reference)
            {
                this.reference = reference;
            }

            public override int Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return StringComparer.Ordinal.Compare(reference.path, pair.Item1.path);
            }
        }

        /// <summary>
        /// Curried comparer factory that captures the first pair's digest in a
        /// DigestNameComparerTo.
        /// </summary>
        internal sealed class CreateDigestNameComparer : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, FSharpFunc<Tuple<AasxEntryDigest, byte[]>, int>>
        {
            internal static readonly CreateDigestNameComparer DigestNameComparerFactory = new CreateDigestNameComparer();

            public override FSharpFunc<Tuple<AasxEntryDigest, byte[]>, int> Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return new DigestNameComparerTo(pair.Item1);
            }
        }

        /// <summary>
        /// Selects the digest from a (digest, bytes) pair.
        /// </summary>
        internal sealed class GetDigestItem : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, AasxEntryDigest>
        {
            internal static readonly GetDigestItem DigestSelectorSecond = new GetDigestItem();

            public override AasxEntryDigest Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return pair.Item1;
            }
        }

        /// <summary>
        /// Projects a digest to its path.
        /// </summary>
        internal sealed class GetDigestPartName : FSharpFunc<AasxEntryDigest, string>
        {
            internal static readonly GetDigestPartName DigestNameSelector = new GetDigestPartName();

            public override string Invoke(AasxEntryDigest digest)
            {
                return digest.path;
            }
        }

        /// <summary>
        /// Reduces a (digest, bytes) pair to (path, bytes).
        /// </summary>
        internal sealed class ToNameAndBytesThird : FSharpFunc<Tuple<AasxEntryDigest, byte[]>, Tuple<string, byte[]>>
        {
            internal static readonly ToNameAndBytesThird NameBytesMapperThird = new ToNameAndBytesThird();

            public override Tuple<string, byte[]> Invoke(Tuple<AasxEntryDigest, byte[]> pair)
            {
                return new Tuple<string, byte[]>(pair.Item1.path, pair.Item2);
            }
        }

        /// <summary>
        /// Compares a captured name ordinally with the first item of (path, content type, bytes,
        /// text) tuples.
        /// </summary>
        internal sealed class OrdinalNameBytesComparer : FSharpFunc<Tuple<string, string, byte[], string>, int>
        {
            public string name;

            internal OrdinalNameBytesComparer(string name)
            {
                this.name = name;
            }

            public override int Invoke(Tuple<string, string, byte[], string> entry)
            {
                return StringComparer.Ordinal.Compare(name, entry.Item1);
            }
        }

        /// <summary>
        /// Curried comparer factory: Invoke(a)(b) compares a.Item1 with b.Item1 for four-item byte
        /// entries.
        /// </summary>
        internal sealed class CreateNameBytesComparer : FSharpFunc<Tuple<string, string, byte[], string>, FSharpFunc<Tuple<string, string, byte[], string>, int>>
        {
            internal static readonly CreateNameBytesComparer NameBytesComparerFactory = new CreateNameBytesComparer();

            public override FSharpFunc<Tuple<string, string, byte[], string>, int> Invoke(Tuple<string, string, byte[], string> entry)
            {
                return new OrdinalNameBytesComparer(entry.Item1);
            }
        }

        internal sealed class IsHangulCharacter : FSharpFunc<char, bool>
        {
            internal static readonly IsHangulCharacter HangulCheck = new IsHangulCharacter();

            public override bool Invoke(char c)
            {
                // Precomposed Hangul syllables block, U+AC00 to U+D7A3.
                if (c >= '\uAC00' && c <= '\uD7A3')
                {
                    return true;
                }
                // Otherwise true only within the Hangul compatibility jamo range U+3131 to U+318E;
                // Latin letters, digits and punctuation return false.
                return c >= '\u3131' && c <= '\u318E';
            }
        }

        /// <summary>
        /// Builds an artifact file node only for entries under a "/00_source/" folder; every other
        /// entry yields None, so a choose step drops it.
        /// </summary>
        internal sealed class ArtifactNodeMapper : FSharpFunc<Tuple<string, string, byte[], string>, FSharpOption<AasElementNode>>
        {
            internal static readonly ArtifactNodeMapper SourceNodeBuilder = new ArtifactNodeMapper();

            public override FSharpOption<AasElementNode> Invoke(Tuple<string, string, byte[], string> entry)
            {
                string path = entry.Item1;
                string contentType = entry.Item2;
                byte[] bytes = entry.Item3;
                // The match needs the slash before "00_source", so a path that starts with
                // "00_source/" with no leading slash returns None.
                if (!path.Contains("/00_source/", StringComparison.Ordinal))
                {
                    return FSharpOption<AasElementNode>.None;
                }
                string role;
                if (path.EndsWith("model.ds2", StringComparison.Ordinal))
                {
                    role = "ModelDs2";
                }
                else if (path.EndsWith("twin.binding.json", StringComparison.Ordinal))
                {
                    role = "TwinBindingJson";
                }
                else
                {
                    // Fallback role: any other file under 00_source, whatever its name, is
                    // labelled UiSessionJson. For example, "aasx/files/00_source/model.ds2" gets
                    // ModelDs2, while "aasx/files/00_source/notes.txt" gets UiSessionJson.
                    role = "UiSessionJson";
                }
                // Ensures the part path starts with exactly one slash, matching the form used by
                // the digest-to-part mappers.
                string partPath = string.Concat("/", path.TrimStart('/'));
                // Hashes the raw entry bytes in the same "sha256:" plus lowercase hex form used by
                // the digesters.
                string hash = string.Concat("sha256:", Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant());
                return FSharpOption<AasElementNode>.Some(AasType2Model.artifactFileNode(role, contentType, partPath, hash));
            }
        }

        /// <summary>
        /// Projects a four-item entry to its path.
        /// </summary>
        internal sealed class EntryNameMapper : FSharpFunc<Tuple<string, string, byte[], string>, string>
        {
            internal static readonly EntryNameMapper FirstItemSelector = new EntryNameMapper();

            public override string Invoke(Tuple<string, string, byte[], string> entry)
            {
                return entry.Item1;
            }
        }

        /// <summary>
        /// Keeps the path and bytes of a four-item entry, dropping the second and fourth items.
        /// </summary>
        internal sealed class EntryTupleMapper : FSharpFunc<Tuple<string, string, byte[], string>, Tuple<string, byte[]>>
        {
            internal static readonly EntryTupleMapper PartBytesMapper = new EntryTupleMapper();

            public override Tuple<string, byte[]> Invoke(Tuple<string, string, byte[], string> entry)
            {
                return new Tuple<string, byte[]>(entry.Item1, entry.Item3);
            }
        }

        /// <summary>
        /// Holds a qualifier type string and, applied to a qualifier node, returns Some of the
        /// qualifier's "value" when its "type" equals it, otherwise None. Used with a choose or
        /// pick step, it finds a qualifier value by type.
        /// </summary>
        internal sealed class MatchJsonValueByType : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            public string qType;

            internal MatchJsonValueByType(string qType)
            {
                this.qType = qType;
            }

            public override FSharpOption<string> Invoke(JsonNode qualifier)
            {
                // AsObject throws InvalidOperationException when the node is not a JSON object, so
                // every qualifier must be an object.
                JsonObject obj = qualifier.AsObject();
                // Static string.Equals is ordinal and case-sensitive, so "Unit" does not match
                // "unit".
                if (string.Equals(ReadStringProperty(obj, "type"), qType))
                {
                    return FSharpOption<string>.Some(ReadStringProperty(obj, "value"));
                }
                return FSharpOption<string>.None;
            }
        }

        /// <summary>
        /// Forwards a one-argument string function; StringCurriedForwarder wraps its
        /// first-application result in one.
        /// </summary>
        internal sealed class StringFuncForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> inner;

            internal StringFuncForwarder(FSharpFunc<string, string> inner)
            {
                this.inner = inner;
            }

            public override string Invoke(string value)
            {
                return inner.Invoke(value);
            }
        }

        /// <summary>
        /// Same wrapping as StringCurriedAdapter: Invoke(a) returns a forwarder around outer(a), so
        /// the second call yields outer(a)(b).
        /// </summary>
        internal sealed class StringCurriedForwarder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> outer;

            internal StringCurriedForwarder(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.outer = outer;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new StringFuncForwarder(outer.Invoke(value));
            }
        }

        /// <summary>
        /// Holds a one-argument string function and forwards each call to it unchanged.
        /// </summary>
        internal sealed class StringFuncHolder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> inner;

            internal StringFuncHolder(FSharpFunc<string, string> inner)
            {
                this.inner = inner;
            }

            public override string Invoke(string value)
            {
                return inner.Invoke(value);
            }
        }

        internal sealed partial class CurriedStringAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Curried string function held by this adapter.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> innerCurry;
        }
    }
}
