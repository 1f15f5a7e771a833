/*
 * Wraps small pieces of C# logic as F# function values (FSharpFunc subclasses), so HostStateModule
 * can pass them to F# collection functions such as ListModule.Map. The main path runs from
 * ArtifactListMapper, which turns each (family, export) pair into (family, artifact) tuples
 * through FamilyTagger, to ArtifactKeyComputer, which hashes each artifact's bytes into a
 * "sha256:" digest and a "<hex>_<FileName>" storage key. GeneratedFileDescriber builds the same
 * key shape from a digest the file already carries. The other closures select fields, read trimmed
 * strings from JSON objects, match work ids, or filter internal artifact names, and closures that
 * capture values keep them in public fields.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// Pairs an artifact with the family it was exported under.
        internal sealed class FamilyTagger : FSharpFunc<EngineeringArtifact, Tuple<string, EngineeringArtifact>>
        {
            /// <summary>
            /// Family string placed as Item1 in every tuple this closure builds; the field is
            /// public and mutable, so Invoke uses whatever value it holds at call time.
            /// </summary>
            public string family;

            internal FamilyTagger(string family)
            {
                this.family = family;
            }

            /// <summary>
            /// Builds a new (family, artifact) tuple per call, e.g. family "plc" with artifact A
            /// gives ("plc", A).
            /// </summary>
            public override Tuple<string, EngineeringArtifact> Invoke(EngineeringArtifact artifact)
            {
                return new Tuple<string, EngineeringArtifact>(family, artifact);
            }
        }

        /// Expands a (family, export) pair into its family-tagged artifacts.
        internal sealed class ArtifactListMapper : FSharpFunc<Tuple<string, EngineeringExport>, FSharpList<Tuple<string, EngineeringArtifact>>>
        {
            internal ArtifactListMapper()
            {
            }

            /// <summary>
            /// Unpacks the pair and maps a fresh FamilyTagger over export.Artifacts, so the result
            /// has the same length and order as Artifacts, and an export without artifacts yields
            /// an empty list; returning a list per pair lets a collect-style call flatten several
            /// exports into one list.
            /// </summary>
            public override FSharpList<Tuple<string, EngineeringArtifact>> Invoke(Tuple<string, EngineeringExport> tupledArg)
            {
                string family = tupledArg.Item1;
                EngineeringExport export = tupledArg.Item2;
                return ListModule.Map<EngineeringArtifact, Tuple<string, EngineeringArtifact>>(new FamilyTagger(family), export.Artifacts);
            }

            /// <summary>
            /// The mapper captures nothing, so this single shared object serves every call.
            /// </summary>
            internal static readonly ArtifactListMapper Instance = new ArtifactListMapper();
        }

        /// Computes the content digest of an artifact and its storage key.
        internal sealed class ArtifactKeyComputer : FSharpFunc<Tuple<string, EngineeringArtifact>, Tuple<string, EngineeringArtifact, string, string>>
        {
            internal ArtifactKeyComputer()
            {
            }

            /// <summary>
            /// Turns a (family, artifact) pair into (family, artifact, storage key, digest); the
            /// digest depends only on the artifact's bytes, so identical content under different
            /// file names gives the same digest but different keys.
            /// </summary>
            public override Tuple<string, EngineeringArtifact, string, string> Invoke(Tuple<string, EngineeringArtifact> tupledArg)
            {
                string family = tupledArg.Item1;
                EngineeringArtifact artifact = tupledArg.Item2;
                string prefix = "sha256:";
                byte[] bytes = artifact.Bytes;
                // SHA256 gives 32 bytes, which Convert.ToHexString renders as 64 uppercase hex
                // characters; lowering them and adding the 7-character "sha256:" prefix yields a
                // 71-character digest.
                string digest = string.Concat(prefix, Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant());
                // Substring(7) removes exactly the "sha256:" prefix added above, so for hex h and
                // file "cell.step" the key is h + "_cell.step" while Item4 keeps the prefixed
                // digest.
                return new Tuple<string, EngineeringArtifact, string, string>(family, artifact, string.Concat(digest.Substring(7), "_", artifact.FileName), digest);
            }

            internal static readonly ArtifactKeyComputer Instance = new ArtifactKeyComputer();
        }

        /// <summary>
        /// Second half of a curried two-string function: holds the function already applied to the
        /// first string and forwards the second string to it unchanged.
        /// </summary>
        internal sealed class StringSecondStage : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringSecondStage(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Wraps a curried string -&gt; string -&gt; string function so that f.Invoke(a).Invoke(b)
        /// returns the same value as Inner applied to a and then b.
        /// </summary>
        internal sealed class StringFirstStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringFirstStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                // Inner runs as soon as the first string arrives, so any work or exception it
                // raises happens here, before the second string is supplied.
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringSecondStage(next);
            }
        }

        /// <summary>
        /// Same forwarding as StringSecondStage, paired with StringFirstStageB.
        /// </summary>
        internal sealed class StringSecondStageB : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringSecondStageB(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Same two-step application as StringFirstStage, wrapping the partial result in
        /// StringSecondStageB.
        /// </summary>
        internal sealed class StringFirstStageB : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringFirstStageB(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringSecondStageB(next);
            }
        }

        /// <summary>
        /// Projects a diagnostic to its Message text, for mapping lists of ExportDiagnostic values
        /// to strings.
        /// </summary>
        internal sealed class DiagnosticMessageSelector : FSharpFunc<ExportDiagnostic, string>
        {
            internal DiagnosticMessageSelector()
            {
            }

            public override string Invoke(ExportDiagnostic d)
            {
                return d.Message;
            }

            internal static readonly DiagnosticMessageSelector Instance = new DiagnosticMessageSelector();
        }

        /// <summary>
        /// Returns the diagnostic's Message as well, the same projection as
        /// DiagnosticMessageSelector.
        /// </summary>
        internal sealed class DiagnosticTextSelector : FSharpFunc<ExportDiagnostic, string>
        {
            internal DiagnosticTextSelector()
            {
            }

            public override string Invoke(ExportDiagnostic d)
            {
                return d.Message;
            }

            internal static readonly DiagnosticTextSelector Instance = new DiagnosticTextSelector();
        }

        /// Describes a generated file: storage key, display name, digest and whether it is a document bundle.
        internal sealed class GeneratedFileDescriber : FSharpFunc<GeneratedFile, Tuple<GeneratedFile, string, string, string, bool>>
        {
            internal GeneratedFileDescriber()
            {
            }

            /// <summary>
            /// Produces (file, key, display name, digest, is-document) in one pass over a
            /// GeneratedFile, reusing the digest stored on the file rather than hashing again.
            /// </summary>
            public override Tuple<GeneratedFile, string, string, string, bool> Invoke(GeneratedFile file)
            {
                string sha256 = file.Sha256;
                // Substring(7) drops the first seven characters of Sha256, which for a
                // "sha256:"-prefixed digest leaves only the hex; a value of exactly seven
                // characters gives an empty hex part, and a shorter one makes Substring throw
                // ArgumentOutOfRangeException.
                string key = string.Concat(sha256.Substring(7), "_", file.FileName);
                string displayName;
                // The suffix test ignores case, so both "line1.grafcet.zip" and
                // "LINE1.GRAFCET.ZIP" display as "grafcet.zip", while "line1.zip" keeps its full
                // name.
                if (file.FileName.EndsWith(".grafcet.zip", StringComparison.OrdinalIgnoreCase))
                {
                    displayName = "grafcet.zip";
                }
                else
                {
                    displayName = file.FileName;
                }
                // A ".grafcet.zip" file also ends in ".zip", so it is flagged as a document too;
                // "report.PDF" is true and "model.glb" is false.
                bool isDocument =
                    file.FileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                    || file.FileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);
                return new Tuple<GeneratedFile, string, string, string, bool>(file, key, displayName, sha256, isDocument);
            }

            internal static readonly GeneratedFileDescriber Instance = new GeneratedFileDescriber();
        }

        /// <summary>
        /// Forwarding second stage paired with StringFirstStageC.
        /// </summary>
        internal sealed class StringSecondStageC : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringSecondStageC(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Same two-step application as StringFirstStage, wrapping the partial result in
        /// StringSecondStageC.
        /// </summary>
        internal sealed class StringFirstStageC : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringFirstStageC(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringSecondStageC(next);
            }
        }

        /// <summary>
        /// Forwarding second stage paired with StringFirstStageD.
        /// </summary>
        internal sealed class StringSecondStageD : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringSecondStageD(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Same two-step application as StringFirstStage, wrapping the partial result in
        /// StringSecondStageD.
        /// </summary>
        internal sealed class StringFirstStageD : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringFirstStageD(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringSecondStageD(next);
            }
        }

        /// <summary>
        /// Forwarding second stage paired with StringFirstStageE.
        /// </summary>
        internal sealed class StringSecondStageE : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringSecondStageE(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Same two-step application as StringFirstStage, wrapping the partial result in
        /// StringSecondStageE.
        /// </summary>
        internal sealed class StringFirstStageE : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringFirstStageE(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringSecondStageE(next);
            }
        }

        /// <summary>
        /// Forwarding second stage paired with StringFirstStageF.
        /// </summary>
        internal sealed class StringSecondStageF : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringSecondStageF(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Same two-step application as StringFirstStage, wrapping the partial result in
        /// StringSecondStageF.
        /// </summary>
        internal sealed class StringFirstStageF : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringFirstStageF(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringSecondStageF(next);
            }
        }

        /// <summary>
        /// Returns the property name from a JsonObject entry and ignores the value, which may be
        /// null for JSON null properties.
        /// </summary>
        internal sealed class JsonKeySelector : FSharpFunc<KeyValuePair<string, JsonNode>, string>
        {
            internal JsonKeySelector()
            {
            }

            public override string Invoke(KeyValuePair<string, JsonNode> kv)
            {
                return kv.Key;
            }

            internal static readonly JsonKeySelector Instance = new JsonKeySelector();
        }

        /// <summary>
        /// Same key projection as JsonKeySelector.
        /// </summary>
        internal sealed class JsonKeySelectorB : FSharpFunc<KeyValuePair<string, JsonNode>, string>
        {
            internal JsonKeySelectorB()
            {
            }

            public override string Invoke(KeyValuePair<string, JsonNode> kv)
            {
                return kv.Key;
            }

            internal static readonly JsonKeySelectorB Instance = new JsonKeySelectorB();
        }

        internal sealed partial class PackedKeyLookup : FSharpFunc<string, FSharpOption<Tuple<string, string, JsonObject>>>
        {
            public FSharpSet<string> packedKeys;
            public bool preferGlb;

            /// <summary>
            /// Captures the key set and flag for later calls; FSharpSet is immutable, so adding
            /// keys elsewhere produces new sets and leaves this captured one unchanged.
            /// </summary>
            internal PackedKeyLookup(FSharpSet<string> packedKeys, bool preferGlb)
            {
                this.packedKeys = packedKeys;
                this.preferGlb = preferGlb;
            }
        }

        /// <summary>
        /// Another projection of a diagnostic to its Message text.
        /// </summary>
        internal sealed class DiagnosticMessageSelectorC : FSharpFunc<ExportDiagnostic, string>
        {
            internal DiagnosticMessageSelectorC()
            {
            }

            public override string Invoke(ExportDiagnostic d)
            {
                return d.Message;
            }

            internal static readonly DiagnosticMessageSelectorC Instance = new DiagnosticMessageSelectorC();
        }

        internal sealed class WorkIdSelector2 : FSharpFunc<IrWork, string>
        {
            internal WorkIdSelector2()
            {
            }

            /// <summary>
            /// Returns the work's short Id, in contrast to QualifiedWorkIdSelector.
            /// </summary>
            public override string Invoke(IrWork w)
            {
                return w.Id;
            }

            internal static readonly WorkIdSelector2 Instance = new WorkIdSelector2();
        }

        internal sealed class QualifiedWorkIdSelector : FSharpFunc<IrWork, string>
        {
            internal QualifiedWorkIdSelector()
            {
            }

            /// <summary>
            /// Returns the work's QualifiedId, in contrast to the short Id from WorkIdSelector2.
            /// </summary>
            public override string Invoke(IrWork w)
            {
                return w.QualifiedId;
            }

            internal static readonly QualifiedWorkIdSelector Instance = new QualifiedWorkIdSelector();
        }

        internal sealed class SystemNameSelector : FSharpFunc<SystemDecl, string>
        {
            internal SystemNameSelector()
            {
            }

            /// <summary>
            /// Projects a system declaration to its Name, for mapping SystemDecl lists to strings.
            /// </summary>
            public override string Invoke(SystemDecl s)
            {
                return s.Name;
            }

            internal static readonly SystemNameSelector Instance = new SystemNameSelector();
        }

        /// Reads a non-empty, trimmed string value for the given key.
        internal sealed class JsonKeyLookup : FSharpFunc<string, FSharpOption<string>>
        {
            /// <summary>
            /// JSON object read on every Invoke; it is dereferenced without a check, so it must be
            /// non-null.
            /// </summary>
            public JsonObject Json;

            internal JsonKeyLookup(JsonObject json)
            {
                Json = json;
            }

            public override FSharpOption<string> Invoke(string k)
            {
                // The JsonNode indexer returns null for a missing property, and null fails the
                // pattern test below, so a missing key ends as None without throwing.
                JsonNode node = ((JsonNode)Json)[k];
                // Only JSON strings count; numbers, booleans, objects, arrays and JSON null all
                // fall through to None instead of being converted.
                if (node is JsonValue value && value.GetValueKind() == JsonValueKind.String)
                {
                    string text = value.GetValue<string>().Trim();
                    // Trimming first means a whitespace-only value counts as empty, e.g. "  "
                    // gives None while "  PLC1 " gives Some "PLC1".
                    if (string.IsNullOrEmpty(text))
                    {
                        // A null FSharpOption is how F# represents None.
                        return null;
                    }
                    return FSharpOption<string>.Some(text);
                }
                return null;
            }
        }

        internal sealed class WorkIdMatcher2 : FSharpFunc<IrWork, bool>
        {
            public string WorkId;

            internal WorkIdMatcher2(string workId)
            {
                WorkId = workId;
            }

            public override bool Invoke(IrWork w)
            {
                // Ordinal comparison is case-sensitive, so the id "Conveyor" matches a work whose
                // Id or QualifiedId is exactly "Conveyor" but not "conveyor"; the short Id is
                // checked before the qualified one.
                if (w.Id.Equals(WorkId, StringComparison.Ordinal))
                {
                    return true;
                }
                return w.QualifiedId.Equals(WorkId, StringComparison.Ordinal);
            }
        }

        internal sealed class StringSecondStageG : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringSecondStageG(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        internal sealed class StringFirstStageG : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringFirstStageG(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringSecondStageG(next);
            }
        }

        internal sealed class StringSecondStageH : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringSecondStageH(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        internal sealed class StringFirstStageH : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringFirstStageH(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringSecondStageH(next);
            }
        }

        /// Reads an optional, non-blank, trimmed string from the payload; any failure yields None.
        internal sealed class JsonOptionalStringLookup : FSharpFunc<string, FSharpOption<string>>
        {
            /// <summary>
            /// Null here is F# None, meaning no payload, and every lookup then returns None.
            /// </summary>
            public FSharpOption<JsonObject> payloadOpt;

            internal JsonOptionalStringLookup(FSharpOption<JsonObject> payloadOpt)
            {
                this.payloadOpt = payloadOpt;
            }

            public override FSharpOption<string> Invoke(string key)
            {
                // The catch turns any read failure into None, e.g. a number or nested object under
                // the key makes GetValue<string> throw, so callers never see an exception from a
                // badly typed field.
                try
                {
                    if (payloadOpt == null)
                    {
                        return null;
                    }
                    JsonNode node = ((JsonNode)payloadOpt.Value)[key];
                    if (node == null)
                    {
                        return null;
                    }
                    // Unlike JsonKeyLookup, which checks the value kind first, this path relies on
                    // GetValue<string> throwing for non-string values and on the catch below.
                    string text = node.GetValue<string>().Trim();
                    // After Trim, whitespace-only and empty strings both return None, e.g. "\t"
                    // gives None and " main " gives Some "main".
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        return null;
                    }
                    return FSharpOption<string>.Some(text);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// True when the requested name, or the name it resolves to, is an internal compiler artifact.
        internal sealed class InternalArtifactFilter : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Host state that supplies resolveArtifactAlias; it is dereferenced on the second
            /// check, so it must be assigned before Invoke whenever the first check fails.
            /// </summary>
            public HostState @this;

            public override bool Invoke(string rn)
            {
                // The name is checked as given first, so an internal name is filtered even if
                // alias rvelteria would map it elsewhere.
                if (HostMcpSpecs.isInternalCompilerArtifactName(rn))
                {
                    return true;
                }
                // Also filters names that only resolve to an internal artifact through an alias,
                // so the two checks together cover both the raw and the resolved name.
                return HostMcpSpecs.isInternalCompilerArtifactName(@this.resolveArtifactAlias(rn));
            }
        }

        internal sealed class FirstItemSelector : FSharpFunc<Tuple<string, string, string>, string>
        {
            internal FirstItemSelector()
            {
            }

            /// <summary>
            /// Returns Item1 of a string triple, e.g. ("a", "b", "c") gives "a".
            /// </summary>
            public override string Invoke(Tuple<string, string, string> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly FirstItemSelector Instance = new FirstItemSelector();
        }

        internal sealed class BuildShowTargetPredicate : FSharpFunc<JsonNode, bool>
        {
            internal BuildShowTargetPredicate()
            {
            }

            /// <summary>
            /// Delegates to the module's isBuildShowTargetNode so that test can be passed where an
            /// F# predicate over JsonNode is expected.
            /// </summary>
            public override bool Invoke(JsonNode node)
            {
                return isBuildShowTargetNode(node);
            }

            internal static readonly BuildShowTargetPredicate Instance = new BuildShowTargetPredicate();
        }

        internal sealed partial class PackedKeySetAdder : OptimizedClosures.FSharpFunc<FSharpSet<string>, string, FSharpSet<string>>
        {
            /// <summary>
            /// Two-argument closure taking a set and a key and returning a set; the
            /// OptimizedClosures base lets F# folds pass both arguments in one call instead of
            /// building an intermediate closure per element.
            /// </summary>
            internal PackedKeySetAdder()
            {
            }
        }
    }
}
