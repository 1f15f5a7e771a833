/*
 * Small function objects, each a subclass of FSharpFunc, that the package engine hands to F#
 * collection functions to filter, project, compare and rewrite package parts, relationship triples
 * and AAS JSON elements. Part names are checked against the fixed package layout
 * ([Content_Types].xml, _rels/.rels, aasx/aasx-origin, aasx/data.xml, aasx/data.json) so that only
 * content parts go on. Relationship triples hold a first item, a relationship type and a target,
 * and these objects filter them, reduce them to pairs or re-tag them. Stateless objects expose one
 * shared Instance, while stateful ones hold captured values. Those holding FSharpRef cells read or
 * write the cell on every call, so a single instance observes the state of a whole pass, and
 * ThumbnailRelationshipFilter changes its cell, so each pass needs a fresh cell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        internal sealed partial class AssignedSysRefsFilter : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Captures the engine environment tuple and the set of references already assigned to
            /// a system; Invoke uses both unchanged.
            /// </summary>
            [DebuggerNonUserCode]
            internal AssignedSysRefsFilter(
              bno<FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpMap<string, JsonObject>, FSharpMap<string, JsonArray>, FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpList<Tuple<string, string, string>>, Dictionary<string, JsonObject>, FSharpList<string>, Dictionary<string, XElement>, FSharpList<Tuple<string, byte[]>>, Dictionary<string, JsonObject>, FSharpList<string>, Dictionary<string, XElement>, Dictionary<string, JsonObject>, FSharpList<string>, FSharpMap<string, FSharpList<string>>, Dictionary<string, XElement>, bool, FSharpList<string>> env, FSharpSet<string> assignedSysRefs)
            {
                this.env = env;
                this.assignedSysRefs = assignedSysRefs;
            }

            /// <summary>
            /// Keeps a reference only when no system claims it yet and the environment identifies
            /// it as a nameplate submodel reference.
            /// </summary>
            public override bool Invoke(string r)
            {
                // The set test runs first, so a reference already in assignedSysRefs returns false
                // without the nameplate lookup being made.
                return !SetModule.Contains(r, this.assignedSysRefs) && AasxPackageEngine.IsNameplateSubmodelReference(this.env, r);
            }
        }

        /// <summary>
        /// Predicate that keeps references absent from a mutable HashSet of references bound to the
        /// system shell.
        /// </summary>
        [Serializable]
        internal sealed class NotAssignedToShellPredicate : FSharpFunc<string, bool>
        {
            /// <summary>
            /// The set is held, not copied, so additions made to it after construction change what
            /// later calls return.
            /// </summary>
            public HashSet<string> assignedToSystemShell;

            [DebuggerNonUserCode]
            internal NotAssignedToShellPredicate(HashSet<string> assignedToSystemShell)
            {
                this.assignedToSystemShell = assignedToSystemShell;
            }

            public override bool Invoke(string r)
            {
                // Example: with {"a"} assigned, "a" gives false and "b" gives true.
                return !this.assignedToSystemShell.Contains(r);
            }
        }

        /// <summary>
        /// Projects a relationship triple to its third item, the target value, discarding the first
        /// two.
        /// </summary>
        [Serializable]
        internal sealed class SelectThirdItem : FSharpFunc<Tuple<string, string, string>, string>
        {
            /// <summary>
            /// Stateless, so one shared instance serves every call site.
            /// </summary>
            internal static readonly AasxPackageEngine.SelectThirdItem Instance = new AasxPackageEngine.SelectThirdItem();

            [DebuggerNonUserCode]
            internal SelectThirdItem()
            {
            }

            public override string Invoke(Tuple<string, string, string> tupledArg)
            {
                string index1 = tupledArg.Item1;
                string scheme = tupledArg.Item2;
                string value = tupledArg.Item3;
                return value;
            }
        }

        /// <summary>
        /// Part filter that drops the fixed package parts, relationship parts and root-relationship
        /// targets, but keeps anything under aasx/files/.
        /// </summary>
        [Serializable]
        internal sealed class RootRelTargetPartFilter : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Targets of the root relationships; parts named here are excluded unless they live
            /// under aasx/files/.
            /// </summary>
            public FSharpSet<string> rootRelTargets;

            [DebuggerNonUserCode]
            internal RootRelTargetPartFilter(FSharpSet<string> rootRelTargets)
            {
                this.rootRelTargets = rootRelTargets;
            }

            public override bool Invoke(string p)
            {
                // Trace: "aasx/files/a.pdf" in rootRelTargets passes through the aasx/files/
                // exemption; "aasx/x.png" in rootRelTargets fails; "aasx/_rels/data.xml.rels"
                // fails as a relationship part; "notes.rels" outside any _rels/ folder passes.
                // Fixed names compare ordinally and are case-sensitive.
                return !string.Equals(p, "[Content_Types].xml") && !string.Equals(p, "_rels/.rels") && !string.Equals(p, "aasx/aasx-origin") && !string.Equals(p, "aasx/data.xml") && !string.Equals(p, "aasx/data.json") && (!p.EndsWith(".rels", StringComparison.OrdinalIgnoreCase) || !p.Contains("_rels/", StringComparison.Ordinal)) && (!SetModule.Contains(p, this.rootRelTargets) || p.StartsWith("aasx/files/", StringComparison.Ordinal));
            }
        }

        /// <summary>
        /// Projects a (name, bytes) entry to its name.
        /// </summary>
        [Serializable]
        internal sealed class EntryNameSelector3 : FSharpFunc<Tuple<string, byte[]>, string>
        {
            internal static readonly AasxPackageEngine.EntryNameSelector3 Instance = new AasxPackageEngine.EntryNameSelector3();

            [DebuggerNonUserCode]
            internal EntryNameSelector3()
            {
            }

            public override string Invoke(Tuple<string, byte[]> tupledArg)
            {
                return tupledArg.Item1;
            }
        }

        /// <summary>
        /// Relationship filter that lets every non-thumbnail relationship through and keeps only
        /// the first thumbnail relationship it sees.
        /// </summary>
        [Serializable]
        internal sealed class ThumbnailRelationshipFilter : FSharpFunc<Tuple<string, string, string>, bool>
        {
            /// <summary>
            /// Shared mutable flag that stays true once set, so each pass over a relationship list
            /// needs a new cell holding false.
            /// </summary>
            public FSharpRef<bool> thumbnailSeen;

            [DebuggerNonUserCode]
            internal ThumbnailRelationshipFilter(FSharpRef<bool> thumbnailSeen)
            {
                this.thumbnailSeen = thumbnailSeen;
            }

            public override bool Invoke(Tuple<string, string, string> tupledArg)
            {
                string index1 = tupledArg.Item1;
                string scheme = tupledArg.Item2;
                string value = tupledArg.Item3;
                // Scheme is the relationship type; any type other than the package thumbnail type
                // passes without touching the flag.
                if (!string.Equals(scheme, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail"))
                    return true;
                // A second thumbnail relationship is dropped, so at most one survives. Example:
                // the types [thumb, other, thumb] yield [true, true, false].
                if (this.thumbnailSeen.contents)
                    return false;
                this.thumbnailSeen.contents = true;
                return true;
            }
        }

        /// <summary>
        /// Reduces a relationship triple to a (type, target) pair.
        /// </summary>
        [Serializable]
        internal sealed class RelationshipToPairMapper : FSharpFunc<Tuple<string, string, string>, Tuple<string, string>>
        {
            internal static readonly AasxPackageEngine.RelationshipToPairMapper Instance = new AasxPackageEngine.RelationshipToPairMapper();

            [DebuggerNonUserCode]
            internal RelationshipToPairMapper()
            {
            }

            public override Tuple<string, string> Invoke(Tuple<string, string, string> tupledArg)
            {
                string index1 = tupledArg.Item1;
                string scheme = tupledArg.Item2;
                string r = tupledArg.Item3;
                return new Tuple<string, string>(scheme, r);
            }
        }

        /// <summary>
        /// Keeps relationships whose target names a file that is currently present in the working
        /// file map.
        /// </summary>
        [Serializable]
        internal sealed class WorkingFileExistsPredicate : FSharpFunc<Tuple<string, string, string>, bool>
        {
            /// <summary>
            /// The map is read through the ref on every call, so if the cell is replaced between
            /// calls the newest map is the one consulted.
            /// </summary>
            public FSharpRef<FSharpMap<string, byte[]>> workingFiles;

            [DebuggerNonUserCode]
            internal WorkingFileExistsPredicate(FSharpRef<FSharpMap<string, byte[]>> workingFiles)
            {
                this.workingFiles = workingFiles;
            }

            public override bool Invoke(Tuple<string, string, string> tupledArg)
            {
                string index1 = tupledArg.Item1;
                string scheme = tupledArg.Item2;
                string r = tupledArg.Item3;
                // Exact key match only: "/aasx/x" and "aasx/x" are different keys.
                return MapModule.ContainsKey(r, this.workingFiles.contents);
            }
        }

        /// <summary>
        /// Re-tags a relationship triple: the first item becomes the "IMPORTED_ROOT" marker, and
        /// type and target carry over unchanged.
        /// </summary>
        [Serializable]
        internal sealed class ImportedRootRelationshipMapper : FSharpFunc<Tuple<string, string, string>, Tuple<string, string, string>>
        {
            internal static readonly AasxPackageEngine.ImportedRootRelationshipMapper Instance = new AasxPackageEngine.ImportedRootRelationshipMapper();

            [DebuggerNonUserCode]
            internal ImportedRootRelationshipMapper()
            {
            }

            public override Tuple<string, string, string> Invoke(Tuple<string, string, string> tupledArg)
            {
                string index1 = tupledArg.Item1;
                string scheme = tupledArg.Item2;
                string r = tupledArg.Item3;
                return new Tuple<string, string, string>("IMPORTED_ROOT", scheme, r);
            }
        }

        /// <summary>
        /// Another name projection over (name, bytes) entries, with the same effect as
        /// EntryNameSelector3.
        /// </summary>
        [Serializable]
        internal sealed class PartNameSelector : FSharpFunc<Tuple<string, byte[]>, string>
        {
            internal static readonly AasxPackageEngine.PartNameSelector Instance = new AasxPackageEngine.PartNameSelector();

            [DebuggerNonUserCode]
            internal PartNameSelector()
            {
            }

            public override string Invoke(Tuple<string, byte[]> tupledArg)
            {
                return tupledArg.Item1;
            }
        }

        /// <summary>
        /// Part filter over (name, bytes) entries that drops the fixed package parts and every name
        /// ending in .rels, in any folder and any case.
        /// </summary>
        [Serializable]
        internal sealed class NonRelsPartFilter : FSharpFunc<Tuple<string, byte[]>, bool>
        {
            internal static readonly AasxPackageEngine.NonRelsPartFilter Instance = new AasxPackageEngine.NonRelsPartFilter();

            [DebuggerNonUserCode]
            internal NonRelsPartFilter()
            {
            }

            public override bool Invoke(Tuple<string, byte[]> tupledArg)
            {
                string p = tupledArg.Item1;
                byte[] bytes = tupledArg.Item2;
                // Unlike RootRelTargetPartFilter, no "_rels/" folder is required here, so
                // "notes.rels" and "a/B.RELS" are both excluded. The bytes are not examined.
                return !string.Equals(p, "[Content_Types].xml") && !string.Equals(p, "_rels/.rels") && !string.Equals(p, "aasx/aasx-origin") && !string.Equals(p, "aasx/data.xml") && !string.Equals(p, "aasx/data.json") && !p.EndsWith(".rels", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Reads the "CanonicalDslSource" value out of a submodel JSON object, giving None when the
        /// helper finds nothing.
        /// </summary>
        [Serializable]
        internal sealed class CanonicalDslSourceExtractor2 : FSharpFunc<JsonObject, FSharpOption<string>>
        {
            internal static readonly AasxPackageEngine.CanonicalDslSourceExtractor2 Instance = new AasxPackageEngine.CanonicalDslSourceExtractor2();

            [DebuggerNonUserCode]
            internal CanonicalDslSourceExtractor2()
            {
            }

            public override FSharpOption<string> Invoke(JsonObject sm)
            {
                return AasxPackageEngine.tryExtractPropFromSmJson(sm, "CanonicalDslSource");
            }
        }

        /// <summary>
        /// Same extraction, for the "UiSessionJson" property.
        /// </summary>
        [Serializable]
        internal sealed class UiSessionJsonExtractor : FSharpFunc<JsonObject, FSharpOption<string>>
        {
            internal static readonly AasxPackageEngine.UiSessionJsonExtractor Instance = new AasxPackageEngine.UiSessionJsonExtractor();

            [DebuggerNonUserCode]
            internal UiSessionJsonExtractor()
            {
            }

            public override FSharpOption<string> Invoke(JsonObject sm)
            {
                return AasxPackageEngine.tryExtractPropFromSmJson(sm, "UiSessionJson");
            }
        }

        /// <summary>
        /// Same extraction, for the "TwinBindingJson" property.
        /// </summary>
        [Serializable]
        internal sealed class TwinBindingJsonExtractor : FSharpFunc<JsonObject, FSharpOption<string>>
        {
            internal static readonly AasxPackageEngine.TwinBindingJsonExtractor Instance = new AasxPackageEngine.TwinBindingJsonExtractor();

            [DebuggerNonUserCode]
            internal TwinBindingJsonExtractor()
            {
            }

            public override FSharpOption<string> Invoke(JsonObject sm)
            {
                return AasxPackageEngine.tryExtractPropFromSmJson(sm, "TwinBindingJson");
            }
        }

        /// <summary>
        /// Detects parts whose content differs between an existing entry and the freshly built map;
        /// the thumbnail is left out.
        /// </summary>
        [Serializable]
        internal sealed class ChangedPartPredicate : FSharpFunc<Tuple<string, byte[]>, bool>
        {
            /// <summary>
            /// Name-to-bytes map of the newly built package that each entry is compared against.
            /// </summary>
            public FSharpMap<string, byte[]> built;

            [DebuggerNonUserCode]
            internal ChangedPartPredicate(FSharpMap<string, byte[]> built)
            {
                this.built = built;
            }

            public override bool Invoke(Tuple<string, byte[]> tupledArg)
            {
                string index1 = tupledArg.Item1;
                byte[] r = tupledArg.Item2;
                // FSharpOption None is represented by null, so a null here means the name is
                // absent from built; such a part counts as new, not as changed.
                FSharpOption<byte[]> fsharpOption = MapModule.TryFind(index1, this.built);
                if (fsharpOption == null)
                    return false;
                FSharpOption<byte[]> transformedBytesOpt = fsharpOption;
                byte[] bytes1 = transformedBytesOpt.Value;
                // F# generic equality compares arrays element by element, so identical content in
                // two different array instances counts as unchanged. Example: with built {"a.xml":
                // [1,2]}, the entry ("a.xml", [1,3]) gives true and ("a.xml", [1,2]) gives false.
                // The thumbnail is never reported as changed.
                return !string.Equals(index1, "aasx/ds_aasx_thumbnail_icon.png") && !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(bytes1, r);
            }
        }

        /// <summary>
        /// Detects parts absent from the built map; the thumbnail counts as new whatever built
        /// holds, which complements ChangedPartPredicate, where it is never reported.
        /// </summary>
        [Serializable]
        internal sealed class NewPartPredicate : FSharpFunc<Tuple<string, byte[]>, bool>
        {
            public FSharpMap<string, byte[]> built;

            [DebuggerNonUserCode]
            internal NewPartPredicate(FSharpMap<string, byte[]> built)
            {
                this.built = built;
            }

            public override bool Invoke(Tuple<string, byte[]> tupledArg)
            {
                string index1 = tupledArg.Item1;
                // Example: with built holding only "a.xml", the entries "b.xml" and
                // "aasx/ds_aasx_thumbnail_icon.png" are new, while "a.xml" is not.
                return string.Equals(index1, "aasx/ds_aasx_thumbnail_icon.png") || !MapModule.ContainsKey(index1, this.built);
            }
        }

        /// <summary>
        /// Projects an (id, object) pair to its id, matching the pairs that IdentifiedObjectMapper
        /// produces.
        /// </summary>
        [Serializable]
        internal sealed class EntryIdSelector : FSharpFunc<Tuple<string, JsonObject>, string>
        {
            internal static readonly AasxPackageEngine.EntryIdSelector Instance = new AasxPackageEngine.EntryIdSelector();

            [DebuggerNonUserCode]
            internal EntryIdSelector()
            {
            }

            public override string Invoke(Tuple<string, JsonObject> tupledArg)
            {
                return tupledArg.Item1;
            }
        }

        /// <summary>
        /// Pairs a JSON object with its "id" so that a collection can be chosen or keyed by id;
        /// objects without a usable id are dropped by returning None.
        /// </summary>
        [Serializable]
        internal sealed class IdentifiedObjectMapper : FSharpFunc<JsonObject, FSharpOption<Tuple<string, JsonObject>>>
        {
            internal static readonly AasxPackageEngine.IdentifiedObjectMapper Instance = new AasxPackageEngine.IdentifiedObjectMapper();

            [DebuggerNonUserCode]
            internal IdentifiedObjectMapper()
            {
            }

            public override FSharpOption<Tuple<string, JsonObject>> Invoke(JsonObject sm)
            {
                if (sm != null)
                {
                    // A missing key and a JSON null both become "", so the blank test below
                    // handles them; a non-string id value makes GetValue throw rather than be
                    // skipped.
                    string str = !sm.ContainsKey("id") || ((JsonNode)sm)["id"] == null ? "" : ((JsonNode)sm)["id"].GetValue<string>();
                    string id = str;
                    // Whitespace-only ids such as " " are rejected as well. Example:
                    // {"id":"urn:x"} yields Some(("urn:x", obj)).
                    return !string.IsNullOrWhiteSpace(id) ? FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>(id, sm)) : (FSharpOption<Tuple<string, JsonObject>>)null;
                }
                return (FSharpOption<Tuple<string, JsonObject>>)null;
            }
        }

        /// <summary>
        /// Chooses the shell JSON object whose system name, derived from its id and idShort, equals
        /// targetSys when case is ignored.
        /// </summary>
        [Serializable]
        internal sealed class TargetSystemShellMatcher : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            public string targetSys;

            [DebuggerNonUserCode]
            internal TargetSystemShellMatcher(string targetSys)
            {
                this.targetSys = targetSys;
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                // Arrays, plain values and null nodes yield None without being inspected.
                if (n != null && n is JsonObject asObject)
                {
                    string str1;
                    if (!asObject.ContainsKey("id") || ((JsonNode)asObject)["id"] == null)
                        str1 = "";
                    else
                        str1 = ((JsonNode)asObject)["id"].GetValue<string>();
                    string id = str1;
                    string str2;
                    if (!asObject.ContainsKey("idShort") || ((JsonNode)asObject)["idShort"] == null)
                        str2 = "";
                    else
                        str2 = ((JsonNode)asObject)["idShort"].GetValue<string>();
                    string ids = str2;
                    // The system name comes from tryExtractSystemNameFromShell, and a None result
                    // skips the shell. Example: a derived name "Line1" matches the targetSys
                    // "LINE1".
                    FSharpOption<string> fsharpOption = AasxPackageEngine.tryExtractSystemNameFromShell(id, ids);
                    if (fsharpOption != null)
                    {
                        FSharpOption<string> fsharpOption1 = fsharpOption;
                        if (fsharpOption1.Value.Equals(this.targetSys, StringComparison.OrdinalIgnoreCase))
                        {
                            string str3 = fsharpOption1.Value;
                            return FSharpOption<JsonObject>.Some(asObject);
                        }
                    }
                    return (FSharpOption<JsonObject>)null;
                }
                return (FSharpOption<JsonObject>)null;
            }
        }

        /// <summary>
        /// Matches an XML element whose "id" child value, as read by xChildVal, equals sid.
        /// </summary>
        [Serializable]
        internal sealed class XElementIdMatcher : FSharpFunc<XElement, bool>
        {
            public string sid;

            [DebuggerNonUserCode]
            internal XElementIdMatcher(string sid)
            {
                this.sid = sid;
            }

            public override bool Invoke(XElement el)
            {
                // Option equality is structural: an element with no id child yields None, which
                // never equals Some(sid). The strings themselves compare ordinally and are
                // case-sensitive.
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(AasxPackageEngine.xChildVal(el, "id"), FSharpOption<string>.Some(this.sid));
            }
        }

        /// <summary>
        /// Maps a relationship JSON node to the key that FindSequenceControlDataKey finds;
        /// non-object nodes give None.
        /// </summary>
        [Serializable]
        internal sealed class JsonNodeExtractor : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            internal static readonly AasxPackageEngine.JsonNodeExtractor Instance = new AasxPackageEngine.JsonNodeExtractor();

            [DebuggerNonUserCode]
            internal JsonNodeExtractor()
            {
            }

            public override FSharpOption<string> Invoke(JsonNode rNode)
            {
                // null is passed as the helper's second argument.
                return rNode == null || !(rNode is JsonObject) ? (FSharpOption<string>)null : AasxPackageEngine.FindSequenceControlDataKey(rNode, null);
            }
        }

        [Serializable]
        internal sealed class NameplateSubmodelPredicate : FSharpFunc<JsonObject, bool>
        {
            internal static readonly AasxPackageEngine.NameplateSubmodelPredicate Instance = new AasxPackageEngine.NameplateSubmodelPredicate();

            [DebuggerNonUserCode]
            internal NameplateSubmodelPredicate()
            {
            }

            /// <summary>
            /// A submodel is a nameplate when its id carries the "urn:melronor:aas:nameplate:"
            /// prefix (ordinal, case-sensitive) or its idShort is "Nameplate" or "DigitalNameplate"
            /// in any case. Null submodels are not nameplates.
            /// </summary>
            public override bool Invoke(JsonObject sm)
            {
                // A missing or null id or idShort reads as "", which matches none of the three
                // rules.
                if (sm == null)
                    return false;
                string str1;
                if (!sm.ContainsKey("id") || ((JsonNode)sm)["id"] == null)
                    str1 = "";
                else
                    str1 = ((JsonNode)sm)["id"].GetValue<string>();
                string str2 = str1;
                string str3;
                if (!sm.ContainsKey("idShort") || ((JsonNode)sm)["idShort"] == null)
                    str3 = "";
                else
                    str3 = ((JsonNode)sm)["idShort"].GetValue<string>();
                string ids = str3;
                // Example: the id "urn:melronor:aas:nameplate:m1" or the idShort "NAMEPLATE" gives
                // true. The id "URN:MELRONOR:AAS:NAMEPLATE:m1" with any other idShort gives false,
                // because the prefix test is case-sensitive.
                return str2.StartsWith("urn:melronor:aas:nameplate:", StringComparison.Ordinal) || ids.Equals("Nameplate", StringComparison.OrdinalIgnoreCase) || ids.Equals("DigitalNameplate", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Rewrites one identifier string by handing it, together with the captured target and old
        /// identifiers, to RemapTargetIdentifier.
        /// </summary>
        [Serializable]
        internal sealed class ShellReferenceRewriter : FSharpFunc<string, string>
        {
            public string targetSmPrefix;
            public string targetShellId;
            /// <summary>
            /// The four old-id fields are FSharpRef cells shared with the creator and read on every
            /// call, not fixed at construction, so the rewriter follows their current contents.
            /// </summary>
            public FSharpRef<string> oldPrimaryShellId;
            public FSharpRef<FSharpOption<string>> oldPrimarySeqIdOpt;
            public FSharpRef<FSharpOption<string>> oldAidIdOpt;
            public FSharpRef<FSharpOption<string>> oldSmPrefixOpt;
            public bool isPeerSystemShell;
            public string targetPrimarySeqId;

            [DebuggerNonUserCode]
            internal ShellReferenceRewriter(
              string targetSmPrefix,
              string targetShellId,
              FSharpRef<string> oldPrimaryShellId,
              FSharpRef<FSharpOption<string>> oldPrimarySeqIdOpt,
              FSharpRef<FSharpOption<string>> oldAidIdOpt,
              FSharpRef<FSharpOption<string>> oldSmPrefixOpt,
              bool isPeerSystemShell,
              string targetPrimarySeqId)
            {
                this.targetSmPrefix = targetSmPrefix;
                this.targetShellId = targetShellId;
                this.oldPrimaryShellId = oldPrimaryShellId;
                this.oldPrimarySeqIdOpt = oldPrimarySeqIdOpt;
                this.oldAidIdOpt = oldAidIdOpt;
                this.oldSmPrefixOpt = oldSmPrefixOpt;
                this.isPeerSystemShell = isPeerSystemShell;
                this.targetPrimarySeqId = targetPrimarySeqId;
            }

            public override string Invoke(string value)
            {
                // Arguments are reordered to match RemapTargetIdentifier's parameter list: targets
                // and flags come first, then the old-id cells, then the value.
                return AasxPackageEngine.RemapTargetIdentifier(this.targetSmPrefix, this.targetShellId, this.isPeerSystemShell, this.targetPrimarySeqId, this.oldPrimaryShellId, this.oldPrimarySeqIdOpt, this.oldAidIdOpt, this.oldSmPrefixOpt, value);
            }
        }

        /// <summary>
        /// Wraps a string-to-string function and forwards each call to it.
        /// </summary>
        [Serializable]
        internal sealed class ClosureStringFunc2 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ClosureStringFunc2(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Wraps a curried two-string function: applying the first string gives a
        /// ClosureStringFunc2 around the partial application, and the second string completes the
        /// call. Example: Invoke("a").Invoke("b") equals Inner.Invoke("a").Invoke("b").
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunc7 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringFunc7(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                return new AasxPackageEngine.ClosureStringFunc2(this.Inner.Invoke(arg10));
            }
        }

        /// <summary>
        /// Compares a fixed name with an entry's name in ordinal (code point) order; the bytes are
        /// ignored.
        /// </summary>
        [Serializable]
        internal sealed class OrdinalNameComparer : FSharpFunc<Tuple<string, byte[]>, int>
        {
            public string ComparisonKey;

            [DebuggerNonUserCode]
            internal OrdinalNameComparer(string comparisonKey)
            {
                this.ComparisonKey = comparisonKey;
            }

            public override int Invoke(Tuple<string, byte[]> tupledArg)
            {
                string index1 = tupledArg.Item1;
                // The result is negative when ComparisonKey sorts first. Example: key "B" against
                // "a" is negative, because 'B' (66) comes before 'a' (97) ordinally.
                return StringComparer.Ordinal.Compare(this.ComparisonKey, index1);
            }
        }

        /// <summary>
        /// Curried comparison over (name, bytes) entries: the first entry's name becomes the key of
        /// an OrdinalNameComparer, which is then applied to the second entry.
        /// </summary>
        [Serializable]
        internal sealed class OrdinalNameComparerFactory : FSharpFunc<Tuple<string, byte[]>, FSharpFunc<Tuple<string, byte[]>, int>>
        {
            internal static readonly AasxPackageEngine.OrdinalNameComparerFactory Instance = new AasxPackageEngine.OrdinalNameComparerFactory();

            [DebuggerNonUserCode]
            internal OrdinalNameComparerFactory()
            {
            }

            public override FSharpFunc<Tuple<string, byte[]>, int> Invoke(Tuple<string, byte[]> tupledArg)
            {
                string index1 = tupledArg.Item1;
                return new AasxPackageEngine.OrdinalNameComparer(index1);
            }
        }

        [Serializable]
        internal sealed class SupplementalPartFilter : FSharpFunc<Tuple<string, byte[]>, bool>
        {
            internal static readonly AasxPackageEngine.SupplementalPartFilter Instance = new AasxPackageEngine.SupplementalPartFilter();

            [DebuggerNonUserCode]
            internal SupplementalPartFilter()
            {
            }

            public override bool Invoke(Tuple<string, byte[]> tupledArg)
            {
                string index1 = tupledArg.Item1;
                // Leaves only supplemental parts: every fixed package part, their own relationship
                // parts, the DS thumbnail, paths claimed by isMelronorManagedSupplPath and every
                // "_rels/" relationship part are excluded, so the caller can carry over the
                // remaining files unchanged.
                return !string.Equals(index1, "[Content_Types].xml") && !string.Equals(index1, "_rels/.rels") && !string.Equals(index1, "aasx/aasx-origin") && !string.Equals(index1, "aasx/_rels/aasx-origin.rels") && !string.Equals(index1, "aasx/data.xml") && !string.Equals(index1, "aasx/data.json") && !string.Equals(index1, "aasx/_rels/data.xml.rels") && !string.Equals(index1, "aasx/_rels/data.json.rels") && !string.Equals(index1, "aasx/ds_aasx_thumbnail_icon.png") && !AasxPackageEngine.isMelronorManagedSupplPath(index1) && !(index1.EndsWith(".rels", StringComparison.OrdinalIgnoreCase) && index1.Contains("_rels/", StringComparison.Ordinal));
            }
        }

        /// <summary>
        /// Part filter like RootRelTargetPartFilter but without root targets; it keeps the DS
        /// thumbnail only when its flag allows.
        /// </summary>
        [Serializable]
        internal sealed class ThumbnailAwarePartFilter : FSharpFunc<string, bool>
        {
            /// <summary>
            /// When false, "aasx/ds_aasx_thumbnail_icon.png" is excluded; when true, it passes like
            /// any content part.
            /// </summary>
            public bool dataJsonRefsDsThumb;

            [DebuggerNonUserCode]
            internal ThumbnailAwarePartFilter(bool dataJsonRefsDsThumb)
            {
                this.dataJsonRefsDsThumb = dataJsonRefsDsThumb;
            }

            public override bool Invoke(string p)
            {
                // Example: with the flag false, "aasx/ds_aasx_thumbnail_icon.png" fails while
                // "aasx/files/a.png" passes. A relationship part is excluded only when it both
                // ends in .rels and lies in a "_rels/" folder.
                return !string.Equals(p, "[Content_Types].xml") && !string.Equals(p, "_rels/.rels") && !string.Equals(p, "aasx/aasx-origin") && !string.Equals(p, "aasx/data.xml") && !string.Equals(p, "aasx/data.json") && (!string.Equals(p, "aasx/ds_aasx_thumbnail_icon.png") || this.dataJsonRefsDsThumb) && (!p.EndsWith(".rels", StringComparison.OrdinalIgnoreCase) || !p.Contains("_rels/", StringComparison.Ordinal));
            }
        }

        /// <summary>
        /// Another (name, bytes) name projection.
        /// </summary>
        [Serializable]
        internal sealed class PartKeySelector : FSharpFunc<Tuple<string, byte[]>, string>
        {
            internal static readonly AasxPackageEngine.PartKeySelector Instance = new AasxPackageEngine.PartKeySelector();

            [DebuggerNonUserCode]
            internal PartKeySelector()
            {
            }

            public override string Invoke(Tuple<string, byte[]> tupledArg)
            {
                return tupledArg.Item1;
            }
        }

        /// <summary>
        /// Same effect as PartKeySelector.
        /// </summary>
        [Serializable]
        internal sealed class PartKeyProjector : FSharpFunc<Tuple<string, byte[]>, string>
        {
            internal static readonly AasxPackageEngine.PartKeyProjector Instance = new AasxPackageEngine.PartKeyProjector();

            [DebuggerNonUserCode]
            internal PartKeyProjector()
            {
            }

            public override string Invoke(Tuple<string, byte[]> tupledArg)
            {
                return tupledArg.Item1;
            }
        }

        [Serializable]
        internal sealed partial class SubmodelIdHolder : FSharpFunc<JsonNode, bool>
        {
            /// <summary>
            /// Id to match; it is compared ordinally, so case must agree exactly.
            /// </summary>
            public string SubmodelId;
            /// <summary>True for the submodel JSON object whose id is SubmodelId.</summary>
            public override bool Invoke(JsonNode n)
            {
                // Null nodes and non-object nodes fail the type pattern and yield false before any
                // id is read.
                return n is JsonObject o && string.Equals(GetJsonStringValue(o, "id"), this.SubmodelId, StringComparison.Ordinal);
            }
        }
    }
}
