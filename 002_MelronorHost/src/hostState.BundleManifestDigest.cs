/*
 * Builds and reads the identity data of sealed PLC bundles, then supplies small F# function
 * objects for other host code. computeLockstepDigest hashes the ST and LD XML bytes joined by one
 * newline byte, and computeSilsBundleManifestSha hashes a versioned, pipe-joined list of the
 * bundle's digests and scan period. safeBundleDirName turns a bundle id into a directory name, and
 * readSealedBundleManifestFromDir reads a bundle directory's manifest and model text back into a
 * SealedPlcBundle, using the host's artifactStoreDir for the shared export directory.
 * bundleMatchesLookupPair tests one bundle against a key/value query. The FSharpFunc classes
 * either return constants, match AAS documents or strings, or forward calls to an inner function
 * or a HostState method.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Channels;
using Melronor.Aas;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
    public partial class HostState
    {
        internal string computeLockstepDigest(byte[] stBytes, byte[] ldXmlBytes)
        {
            // The buffer holds both inputs plus one separator byte. For example, a 5-byte ST and a
            // 3-byte LD XML give a 9-byte buffer: ST fills indexes 0–4, the separator is at 5, and
            // LD XML fills 6–8.
            var bytes = ArrayModule.ZeroCreate<byte>(stBytes.Length + 1 + ldXmlBytes.Length);
            Buffer.BlockCopy(stBytes, 0, bytes, 0, stBytes.Length);
            // Byte 10 is the ASCII line feed. Without it, the buffers for ST "ab" + LD "c" and ST
            // "a" + LD "bc" would be the same and so would their hashes.
            bytes[stBytes.Length] = (byte)10;
            Buffer.BlockCopy(ldXmlBytes, 0, bytes, stBytes.Length + 1, ldXmlBytes.Length);
            return sha256BytesHexPrefixed(bytes);
        }

        internal string computeSilsBundleManifestSha(string bundleId, string srcSha, string sealDigest, string stSha,
            string ldXmlSha, string lockstepSha, int scanPeriodMs)
        {
            // Fields are joined in a fixed order after a format tag, so changing the order or the
            // tag changes every manifest hash. Empty inputs still take a slot. For example, an
            // empty sealDigest gives "…|srcSha||stSha…".
            var @this = string.Join("|",
                new List<string>(new[]
                {
                    "melronor-sils-plc-bundle/1",
                    bundleId,
                    srcSha,
                    sealDigest,
                    stSha,
                    ldXmlSha,
                    lockstepSha,
                    scanPeriodMs.ToString(CultureInfo.InvariantCulture)
                }));
            return HostSerializers.computeSha256Hex(@this);
        }

        /// <summary>
        /// Returns the id unchanged only if it is 1 to 96 characters of letters, digits, '.', '_'
        /// or '-' and is not "." or "..". Any other id gets a hashed name. For example, "line/1"
        /// contains '/', so it becomes "b_" plus 24 characters of its digest, 26 characters in all.
        /// </summary>
        internal string safeBundleDirName(string bundleId)
        {
            HostState @this = this;
            return Regex.IsMatch(bundleId, "^[A-Za-z0-9._-]{1,96}$") &&
                   !string.Equals(bundleId, ".") &&
                   !string.Equals(bundleId, "..")
                ? bundleId
                : "b_" + HostSerializers.computeSha256Hex(bundleId).Substring(7, 24);
        }

        /// <summary>
        /// Returns null (None) if the directory has no sils_bundle_manifest.json, if reading or
        /// parsing throws, or if the manifest's bundleId is blank. Otherwise it rebuilds the bundle
        /// from the manifest's string fields.
        /// </summary>
        internal FSharpOption<SealedPlcBundle> readSealedBundleManifestFromDir(string bundleDir)
        {
            FSharpOption<SealedPlcBundle> result;
            var manifestPath = Path.Combine(bundleDir, "sils_bundle_manifest.json");
            if (!File.Exists(manifestPath))
                result = null;
            else
                try
                {
                    // Any failure from here to the end of the try block becomes None. This
                    // includes invalid JSON, a root that is not an object (AsObject throws), and
                    // file access errors.
                    var rawDoc = File.ReadAllText(manifestPath, Encoding.UTF8);
                    JsonObject root = JsonNode.Parse(rawDoc).AsObject();
                    var bundleId = ReadStringOrEmpty(root, "bundleId");
                    var sourceSha = ReadStringOrEmpty(root, "sourceSha256");
                    var canonDs2Path = Path.Combine(bundleDir, "model.ds2");
                    // A missing model.ds2 gives empty canonical text instead of failing the load.
                    var canonText = File.Exists(canonDs2Path) ? File.ReadAllText(canonDs2Path, Encoding.UTF8) : "";
                    var exportShaDirBool = ReadBoolOrFalse(root, "hasExportShaDir");
                    FSharpOption<string> sharedExportDir;
                    // The shared export directory is set only when the manifest flag is true and
                    // sourceSha256 is "sha256:" (any letter case) plus 64 more characters, 7 + 64
                    // = 71 in all. The directory under artifactStoreDir is named by those 64
                    // characters. The characters are not checked to be hex.
                    if (exportShaDirBool &&
                        sourceSha.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase) &&
                        sourceSha.Length == 71)
                        sharedExportDir = FSharpOption<string>.Some(Path.Combine(artifactStoreDir, sourceSha[7..]));
                    else
                        sharedExportDir = null;

                    var exportShaDir = sharedExportDir;
                    // A manifest without a usable bundleId gives None even if every other field
                    // parsed. scanPeriodMs falls back to 10 when absent.
                    result = string.IsNullOrWhiteSpace(bundleId)
                        ? null
                        : FSharpOption<SealedPlcBundle>.Some(
                            new SealedPlcBundle(bundleId, ReadStringOrEmpty(root, "executionId"),
                                ReadStringOrEmpty(root, "artifactRevision"),
                                sourceSha, ReadStringOrEmpty(root, "canonicalDs2Sha256"),
                                ReadStringOrEmpty(root, "sealDigest"),
                                ReadStringOrEmpty(root, "manifestSha256"), ReadIntOrDefault(root, "scanPeriodMs", 10),
                                ReadStringOrEmpty(root, "programHash"),
                                canonText, Array.Empty<byte>(), ReadStringOrEmpty(root, "stSha256"),
                                Array.Empty<byte>(),
                                ReadStringOrEmpty(root, "ldXmlSha256"), ReadStringOrEmpty(root, "lockstepSha256"),
                                FSharpOption<string>.Some(bundleDir), exportShaDir));
                }
                catch (Exception)
                {
                    // Any exception is swallowed, so callers cannot tell a corrupt manifest from a
                    // missing one.
                    result = null;
                }

            return result;
        }

        /// <summary>
        /// Keys are compared exactly (ordinal, case-sensitive), but some fields accept several key
        /// spellings. Id-like fields are compared ignoring case. Hash fields use
        /// EqualsNormalizedSha256. An unknown key returns false.
        /// </summary>
        internal bool bundleMatchesLookupPair(SealedPlcBundle b, string key, string value)
        {
            // "any" matches if any one of seven fields matches: bundleId, executionId2,
            // artifactRevision, and the manifest, source, canonical DS2 and seal hashes. It does
            // not test stSha256 or ldXmlSha256, which can be matched only by their own keys.
            if (string.Equals(key, "any"))
                return HostStateModule.EqualsIgnoreCase(b.bundleId, value) ||
                       HostStateModule.EqualsIgnoreCase(b.executionId2, value) ||
                       HostStateModule.EqualsIgnoreCase(b.artifactRevision, value) ||
                       HostStateModule.EqualsNormalizedSha256(b.manifestSha256, value) ||
                       HostStateModule.EqualsNormalizedSha256(b.sourceSha256, value) ||
                       HostStateModule.EqualsNormalizedSha256(b.canonicalDs2Sha256, value) ||
                       HostStateModule.EqualsNormalizedSha256(b.sealDigest, value);
            // The tests below are written as negations. A key outside a group of aliases goes into
            // the next nested block, and a key inside a group falls through to the return after
            // that block. "bundleId", "id" and "bundle_id" reach the final return.
            if (!string.Equals(key, "bundleId") && !string.Equals(key, "id") && !string.Equals(key, "bundle_id"))
            {
                if (!string.Equals(key, "executionId") && !string.Equals(key, "execution_id"))
                {
                    if (!string.Equals(key, "artifactRevision") && !string.Equals(key, "artifact_revision"))
                    {
                        if (string.Equals(key, "manifestSha256"))
                            return HostStateModule.EqualsNormalizedSha256(b.manifestSha256, value);
                        // "sourceSha256" and "sourceHash" both compare against the source hash.
                        if (!string.Equals(key, "sourceSha256") && !string.Equals(key, "sourceHash"))
                        {
                            if (string.Equals(key, "canonicalDs2Sha256"))
                                return HostStateModule.EqualsNormalizedSha256(b.canonicalDs2Sha256, value);
                            if (string.Equals(key, "sealDigest"))
                                return HostStateModule.EqualsNormalizedSha256(b.sealDigest, value);
                            if (string.Equals(key, "stSha256"))
                                return HostStateModule.EqualsNormalizedSha256(b.stSha256, value);
                            // This is the last test. Only "ldXmlSha256" can return true here, and
                            // any other key returns false.
                            return string.Equals(key, "ldXmlSha256") &&
                                   HostStateModule.EqualsNormalizedSha256(b.ldXmlSha256, value);
                        }

                        return HostStateModule.EqualsNormalizedSha256(b.sourceSha256, value);
                    }

                    return HostStateModule.EqualsIgnoreCase(b.artifactRevision, value);
                }

                return HostStateModule.EqualsIgnoreCase(b.executionId2, value);
            }

            return HostStateModule.EqualsIgnoreCase(b.bundleId, value);
        }
    }

    /// <summary>
    /// A function that always returns false.
    /// </summary>
    [Serializable]
    internal static class ConstantFalseProvider
    {
        internal static bool Invoke()
        {
            return false;
        }
    }

    /// <summary>
    /// ZeroDoubleOne through ZeroDoubleFour each return 0.0 and are otherwise identical.
    /// </summary>
    [Serializable]
    internal static class ZeroDoubleOne
    {
        internal static double Invoke()
        {
            return 0d;
        }
    }

    [Serializable]
    internal static class ZeroDoubleTwo
    {
        internal static double Invoke()
        {
            return 0d;
        }
    }

    [Serializable]
    internal static class ZeroDoubleThree
    {
        internal static double Invoke()
        {
            return 0d;
        }
    }

    [Serializable]
    internal static class ZeroDoubleFour
    {
        internal static double Invoke()
        {
            return 0d;
        }
    }

    /// <summary>
    /// Returns the fixed result for a case with no earlier metadata: the flag false, the code
    /// "NO_PRIOR_META", an empty list and None for the JSON object.
    /// </summary>
    [Serializable]
    internal static class NoPriorMetaProvider
    {
        internal static Tuple<bool, string, FSharpList<string>, FSharpOption<JsonObject>> Invoke()
        {
            return new Tuple<bool, string, FSharpList<string>, FSharpOption<JsonObject>>(false, "NO_PRIOR_META",
                FSharpList<string>.Empty, null);
        }
    }

    /// <summary>
    /// Forwards its one int argument to Inner. This is the last stage of the curried chain built by
    /// the wrappers below.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringThunk : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntToStringThunk(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int arg30)
        {
            return Inner.Invoke(arg30);
        }
    }

    [Serializable]
    internal sealed class IntToIntStringCurried : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToIntStringCurried(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applying the first int gets Inner's partial function and wraps it, so a later call gives
        /// Inner's result for both arguments. Each call creates a new wrapper.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg20)
        {
            var clo = Inner.Invoke(arg20);
            return new IntToStringThunk(clo);
        }
    }

    /// <summary>
    /// Three-stage version of the chain. f.Invoke(a).Invoke(b).Invoke(c) returns
    /// Inner.Invoke(a).Invoke(b).Invoke(c), passing through IntToIntStringCurried and
    /// IntToStringThunk.
    /// </summary>
    [Serializable]
    internal sealed class IntToIntToIntStringCurried : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [DebuggerNonUserCode]
        internal IntToIntToIntStringCurried(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg10)
        {
            var clo = Inner.Invoke(arg10);
            return new IntToIntStringCurried(clo);
        }
    }

    /// <summary>
    /// Uri.IsHexDigit is true only for 0–9, a–f and A–F. Instance is a shared object because the
    /// predicate has no state.
    /// </summary>
    [Serializable]
    internal sealed class HexDigitPredicate : FSharpFunc<char, bool>
    {
        [DebuggerNonUserCode]
        internal HexDigitPredicate()
        {
        }

        public override bool Invoke(char character)
        {
            return Uri.IsHexDigit(character);
        }

        internal static readonly HexDigitPredicate Instance = new();
    }

    [Serializable]
    internal sealed class StringToStringThunk : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringToStringThunk(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curried string-to-string-to-string wrapper. Applying the first string wraps Inner's partial
    /// function in StringToStringThunk, which forwards the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringCurried : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringToStringCurried(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            var clo = Inner.Invoke(arg10);
            return new StringToStringThunk(clo);
        }
    }

    /// <summary>
    /// Matches a shell whose IdShort equals targetId, ignoring case.
    /// </summary>
    [Serializable]
    internal sealed class AasShellIdMatcher : FSharpFunc<AasShellDoc, bool>
    {
        public string targetId;

        [DebuggerNonUserCode]
        internal AasShellIdMatcher(string targetId)
        {
            this.targetId = targetId;
        }

        public override bool Invoke(AasShellDoc s)
        {
            return s.IdShort.Equals(targetId, StringComparison.OrdinalIgnoreCase);
        }
    }

    [Serializable]
    internal sealed class AasSubmodelIdShortMatcher : FSharpFunc<AasSubmodelDoc, bool>
    {
        public string targetId;

        [DebuggerNonUserCode]
        internal AasSubmodelIdShortMatcher(string targetId)
        {
            this.targetId = targetId;
        }

        public override bool Invoke(AasSubmodelDoc sm)
        {
            return sm.IdShort.Equals(targetId, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// A submodel matches when its Id equals targetId exactly, or its IdShort equals targetId
    /// ignoring case. This is wider than AasSubmodelIdShortMatcher, which checks IdShort only.
    /// </summary>
    [Serializable]
    internal sealed class AasSubmodelIdMatcher : FSharpFunc<AasSubmodelDoc, bool>
    {
        public string targetId;

        [DebuggerNonUserCode]
        internal AasSubmodelIdMatcher(string targetId)
        {
            this.targetId = targetId;
        }

        public override bool Invoke(AasSubmodelDoc sm)
        {
            return string.Equals(sm.Id, targetId) || sm.IdShort.Equals(targetId, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Sends each raw id to the host's decodeIdtaIdentifier using the HostState given at
    /// construction.
    /// </summary>
    [Serializable]
    internal sealed class AasIdDecoder : FSharpFunc<string, string>
    {
        public HostState Host;

        [DebuggerNonUserCode]
        internal AasIdDecoder(HostState host)
        {
            this.Host = host;
        }

        public override string Invoke(string rawId)
        {
            return Host.decodeIdtaIdentifier(rawId);
        }
    }

    /// <summary>
    /// Keeps strings that are not null, empty or whitespace only.
    /// </summary>
    [Serializable]
    internal sealed class AasIdFilterHolder : FSharpFunc<string, bool>
    {
        [DebuggerNonUserCode]
        internal AasIdFilterHolder()
        {
        }

        public override bool Invoke(string s)
        {
            return !string.IsNullOrWhiteSpace(s);
        }

        internal static readonly AasIdFilterHolder Instance = new();
    }

    /// <summary>
    /// Does the same forwarding as AasIdDecoder, to decodeIdtaIdentifier on the stored host.
    /// </summary>
    [Serializable]
    internal sealed class IdtaIdentifierDecoderB : FSharpFunc<string, string>
    {
        public HostState Host;

        [DebuggerNonUserCode]
        internal IdtaIdentifierDecoderB(HostState host)
        {
            this.Host = host;
        }

        public override string Invoke(string rawId)
        {
            return Host.decodeIdtaIdentifier(rawId);
        }
    }

    [Serializable]
    internal sealed class NonBlankStringPredicateB : FSharpFunc<string, bool>
    {
        [DebuggerNonUserCode]
        internal NonBlankStringPredicateB()
        {
        }

        public override bool Invoke(string s)
        {
            return !string.IsNullOrWhiteSpace(s);
        }

        internal static readonly NonBlankStringPredicateB Instance = new();
    }

    /// <summary>
    /// Removes (key, message) pairs whose message contains the missing SequenceControlData submodel
    /// text, and keeps all others. The search is ordinal, so a change of letter case in that
    /// message would stop it being removed.
    /// </summary>
    [Serializable]
    internal sealed class NoSequenceControlMissingFilter : FSharpFunc<Tuple<string, string>, bool>
    {
        [DebuggerNonUserCode]
        internal NoSequenceControlMissingFilter()
        {
        }

        public override bool Invoke(Tuple<string, string> tupledArg)
        {
            var message = tupledArg.Item2;
            return !message.Contains("No SequenceControlData instance submodel found", StringComparison.Ordinal);
        }

        internal static readonly NoSequenceControlMissingFilter Instance = new();
    }

    [Serializable]
    internal sealed class StringToStringThunkB : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringToStringThunkB(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applying the int returns Inner's partial string function wrapped in StringToStringThunkB.
    /// The C, D and E pairs below follow the same pattern with their own thunk types.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringCurriedB : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringCurriedB(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg10)
        {
            var clo = Inner.Invoke(arg10);
            return new StringToStringThunkB(clo);
        }
    }

    [Serializable]
    internal sealed class StringToStringThunkC : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringToStringThunkC(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    [Serializable]
    internal sealed class IntToStringCurriedC : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringCurriedC(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg10)
        {
            var clo = Inner.Invoke(arg10);
            return new StringToStringThunkC(clo);
        }
    }

    [Serializable]
    internal sealed class StringToStringThunkD : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringToStringThunkD(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg30)
        {
            return Inner.Invoke(arg30);
        }
    }

    [Serializable]
    internal sealed class IntToStringCurriedD : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringCurriedD(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg20)
        {
            var clo = Inner.Invoke(arg20);
            return new StringToStringThunkD(clo);
        }
    }

    /// <summary>
    /// Three-stage chain of string, then int, then string. Applying the first string wraps Inner's
    /// result in IntToStringCurriedD, which then wraps the next stage in StringToStringThunkD.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntCurried : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringToIntCurried(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
        {
            var clo = Inner.Invoke(arg10);
            return new IntToStringCurriedD(clo);
        }
    }

    [Serializable]
    internal sealed class StringToStringThunkE : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringToStringThunkE(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    [Serializable]
    internal sealed class IntToStringCurriedE : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringCurriedE(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg10)
        {
            var clo = Inner.Invoke(arg10);
            return new StringToStringThunkE(clo);
        }
    }

    /// <summary>
    /// Resolves each relative path through the host's resolveRepoAssetPath.
    /// </summary>
    [Serializable]
    internal sealed class RepoAssetPathResolver : FSharpFunc<string, string>
    {
        public HostState Host;

        [DebuggerNonUserCode]
        internal RepoAssetPathResolver(HostState host)
        {
            this.Host = host;
        }

        public override string Invoke(string relPath)
        {
            return Host.resolveRepoAssetPath(relPath);
        }
    }

    [Serializable]
    internal sealed partial class HostStateBinding : FSharpFunc<string, string>
    {
        /// <summary>
        /// The HostState instance this function was created with.
        /// </summary>
        public HostState Host;

        [DebuggerNonUserCode]
        internal HostStateBinding(HostState host)
        {
            this.Host = host;
        }
    }
}
