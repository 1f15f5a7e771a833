/*
 * Small function objects deriving from FSharpFunc are defined here and passed to F# Map, List, Set
 * and Option functions that look up, filter, convert and export a TriPlaneAasRepository's shells,
 * submodels and attached files. Stateless ones expose one shared Instance built in their static
 * constructor, while capturing ones hold their inputs in public fields. Some capturing ones (the
 * ones with a @this field) have no constructor of their own, so whoever creates them must assign
 * every field before calling Invoke. Submodel lookups try the repository's submodels map by key
 * first and fall back to a match on idShort over a given list. The staging classes at the end wrap
 * curried functions so that each partial application returns another wrapper until the last
 * argument yields a string.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AasRepositoryHelpers
{
    internal static partial class AasFunctions
    {
        /// <summary>
        /// Projects a submodel onto its idValue, for example as a key or identifier selector; it
        /// captures nothing, so the single Instance can be reused by every caller.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelIdProjection : FSharpFunc<AasSubmodelDoc, string>
        {
            [DebuggerNonUserCode]
            internal SubmodelIdProjection() : base()
            {

            }

            public override string Invoke(AasSubmodelDoc s)
            {
                return s.idValue;
            }

            /// <summary>
            /// Assigned once by the static constructor before any member of the class is first
            /// used, so readers never see null.
            /// </summary>
            [CompilerGenerated]
            internal static readonly SubmodelIdProjection Instance;

            static SubmodelIdProjection()
            {
                Instance = new SubmodelIdProjection();
            }
        }
        /// <summary>
        /// Predicate that matches a submodel by its idShortValue, not by its idValue, against the
        /// identifier captured at construction.
        /// </summary>
        [Serializable]
        internal sealed class IdentifierMatcher : FSharpFunc<AasSubmodelDoc, bool>
        {
            public string identifier;

            [DebuggerNonUserCode]
            internal IdentifierMatcher(string identifier)
                : base()
            {
                this.identifier = identifier;
            }

            public override bool Invoke(AasSubmodelDoc s)
            {
                // string.Equals(string, string) is ordinal and case-sensitive and is true when
                // both sides are null; for example "Nameplate" does not match "nameplate".
                return string.Equals(s.idShortValue, identifier);
            }
        }
        /// <summary>
        /// Resolves a query string to a submodel in two steps: an exact key lookup in the
        /// repository's submodels map, then a scan of allActiveSms by idShort. Both fields must be
        /// assigned before Invoke, because the class has no constructor that sets them.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelLookupWithFallback : FSharpFunc<string, FSharpOption<AasSubmodelDoc>>
        {
            public TriPlaneAasRepository @this;

            public FSharpList<AasSubmodelDoc> allActiveSms;

            public override FSharpOption<AasSubmodelDoc> Invoke(string q)
            {
                // MapModule.TryFind returns null for None, so the null test below is the not-found
                // branch.
                FSharpOption<AasSubmodelDoc> fSharpOption = MapModule.TryFind(q, @this.submodels);
                if (fSharpOption != null)
                {
                    FSharpOption<AasSubmodelDoc> fSharpOption2 = fSharpOption;
                    // Wraps the found value in a new Some; the result is equivalent to returning
                    // the option found in the map.
                    return FSharpOption<AasSubmodelDoc>.Some(fSharpOption2.Value);
                }
                // Fallback in list order: the first submodel in allActiveSms whose idShort equals
                // q wins, and None (null) comes back when none does. For example, a q of
                // "TechnicalData" that is not a map key still finds a submodel with that idShort.
                return ListModule.TryFind(new IdentifierMatcher(q), allActiveSms);
            }
        }
        [Serializable]
        internal sealed class SubmodelByRidLookup : FSharpFunc<string, FSharpOption<AasSubmodelDoc>>
        {
            public TriPlaneAasRepository @this;

            public override FSharpOption<AasSubmodelDoc> Invoke(string rid)
            {
                return MapModule.TryFind(rid, @this.submodels);
            }
        }
        /// <summary>
        /// Maps a shell to the list of submodel reference ids it holds, returning the stored F#
        /// list itself rather than building a new one.
        /// </summary>
        [Serializable]
        internal sealed class ShellSubmodelIds : FSharpFunc<AasShellDoc, FSharpList<string>>
        {
            [DebuggerNonUserCode]
            internal ShellSubmodelIds() : base()
            {

            }

            public override FSharpList<string> Invoke(AasShellDoc s)
            {
                return s.submodelRefsValue;
            }

            [CompilerGenerated]
            internal static readonly ShellSubmodelIds Instance;

            static ShellSubmodelIds()
            {
                Instance = new ShellSubmodelIds();
            }
        }
        /// <summary>
        /// Predicate on a submodel's idValue, shared through Instance; a null idValue would throw
        /// in StartsWith, so ids are expected to be present.
        /// </summary>
        [Serializable]
        internal sealed class IsAasSubmodelUrn : FSharpFunc<AasSubmodelDoc, bool>
        {
            [DebuggerNonUserCode]
            internal IsAasSubmodelUrn() : base()
            {

            }

            public override bool Invoke(AasSubmodelDoc s)
            {
                // The case-insensitive prefix "urn:melronor:aas:" also covers the narrower dpp
                // shell and dpp submodel prefixes tested below, so a dpp submodel passes this
                // check too.
                return s.idValue.StartsWith("urn:melronor:aas:", StringComparison.OrdinalIgnoreCase);
            }

            [CompilerGenerated]
            internal static readonly IsAasSubmodelUrn Instance;

            static IsAasSubmodelUrn()
            {
                Instance = new IsAasSubmodelUrn();
            }
        }
        /// <summary>
        /// Produces the JSON object for a submodel, preferring raw JSON text stored under its
        /// idValue in rawSubmodelJsonById and otherwise building one with
        /// AasType2Model.submodelToIdtaJson. All three return paths give Some, so a List.choose
        /// over this keeps every submodel.
        /// </summary>
        [Serializable]
        internal sealed class RawJsonOrIdtaConverter : FSharpFunc<AasSubmodelDoc, FSharpOption<JsonObject>>
        {
            public TriPlaneAasRepository @this;

            public override FSharpOption<JsonObject> Invoke(AasSubmodelDoc fs)
            {
                // The lookup key is the submodel's full idValue, not its idShort.
                FSharpOption<string> fSharpOption = MapModule.TryFind(fs.idValue, @this.rawSubmodelJsonById);
                if (fSharpOption != null)
                {
                    FSharpOption<string> fSharpOption2 = fSharpOption;
                    string value = fSharpOption2.Value;
                    try
                    {
                        // Each call parses a fresh JsonObject, so callers can change the result
                        // without touching the stored text. Default JsonDocumentOptions reject
                        // comments and trailing commas. Text that is valid JSON but not an object,
                        // such as an array, makes AsObject throw. The literal null makes Parse
                        // return null and the AsObject call throw.
                        return FSharpOption<JsonObject>.Some(JsonNode.Parse(value, null, default(JsonDocumentOptions)).AsObject());
                    }
                    catch (Exception)
                    {
                        // Any failure in parsing or in the object conversion falls back to
                        // building JSON from the submodel's fields instead of failing the export.
                        return FSharpOption<JsonObject>.Some(AasType2Model.submodelToIdtaJson(fs));
                    }
                }
                return FSharpOption<JsonObject>.Some(AasType2Model.submodelToIdtaJson(fs));
            }
        }
        /// <summary>
        /// Turns one map entry of the form (key, (text, number, optional bytes)) into a (path,
        /// bytes) pair. Only the outer key and the byte option are used; the inner string and int
        /// are ignored.
        /// </summary>
        [Serializable]
        internal sealed class NormalizeFileEntry : FSharpFunc<Tuple<string, Tuple<string, int, FSharpOption<byte[]>>>, FSharpOption<Tuple<string, byte[]>>>
        {
            [DebuggerNonUserCode]
            internal NormalizeFileEntry() : base()
            {

            }

            public override FSharpOption<Tuple<string, byte[]>> Invoke(Tuple<string, Tuple<string, int, FSharpOption<byte[]>>> tupledArg)
            {
                string item = tupledArg.Item1;
                Tuple<string, int, FSharpOption<byte[]>> item2 = tupledArg.Item2;
                FSharpOption<byte[]> item3 = item2.Item3;
                // An entry with no bytes yields None, so List.choose drops it from the output.
                if (item3 == null)
                {
                    return null;
                }

                FSharpOption<byte[]> fSharpOption = item3;
                byte[] value = fSharpOption.Value;
                // Backslashes become forward slashes first, then every leading slash is removed;
                // for example "\\files\\a.png" becomes "/files/a.png" and then "files/a.png".
                // ArrayModule.Copy returns a new array, so later writes to the output bytes do not
                // reach the stored ones.
                return FSharpOption<Tuple<string, byte[]>>.Some(new Tuple<string, byte[]>(item.Replace('\\', '/').TrimStart('/'), ArrayModule.Copy(value)));
            }

            [CompilerGenerated]
            internal static readonly NormalizeFileEntry Instance;

            static NormalizeFileEntry()
            {
                Instance = new NormalizeFileEntry();
            }
        }
        [Serializable]
        internal sealed class CollectShellForeignFiles : FSharpFunc<AasShellDoc, FSharpList<Tuple<string, byte[]>>>
        {
            public TriPlaneAasRepository @this;

            public override FSharpList<Tuple<string, byte[]>> Invoke(AasShellDoc sh)
            {
                NormalizeFileEntry normalize = NormalizeFileEntry.Instance;
                // A shell with no entry in studioForeignFiles is not an error; the empty map below
                // stands in and the result is an empty list.
                FSharpOption<FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>> fSharpOption = MapModule.TryFind(sh.idValue, @this.studioForeignFiles);
                FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>> fSharpMap = MapModule.Empty<string, Tuple<string, int, FSharpOption<byte[]>>>();
                FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>> fSharpMap2;
                if (fSharpOption != null)
                {
                    fSharpMap2 = fSharpOption.Value;
                }
                else
                {
                    fSharpMap2 = fSharpMap;
                }
                // MapModule.ToList yields entries in ascending key order. Entries without bytes
                // are dropped. Different keys can normalize to the same path, for example "a\\b"
                // and "/a/b" both become "a/b", and both pairs stay in the list.
                return ListModule.Choose<Tuple<string, Tuple<string, int, FSharpOption<byte[]>>>, Tuple<string, byte[]>>(normalize, MapModule.ToList(fSharpMap2));
            }
        }
        /// <summary>
        /// Another idValue selector with its own shared Instance; it gives the same result as
        /// SubmodelIdProjection.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelIdKey : FSharpFunc<AasSubmodelDoc, string>
        {
            [DebuggerNonUserCode]
            internal SubmodelIdKey() : base()
            {

            }

            public override string Invoke(AasSubmodelDoc s)
            {
                return s.idValue;
            }

            [CompilerGenerated]
            internal static readonly SubmodelIdKey Instance;

            static SubmodelIdKey()
            {
                Instance = new SubmodelIdKey();
            }
        }
        /// <summary>
        /// Membership test on the captured F# set, used to keep only submodel ids listed in
        /// includedSmSet; F# set comparison of strings is ordinal, so the case must match exactly.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelSetMembership : FSharpFunc<string, bool>
        {
            public FSharpSet<string> includedSmSet;

            [DebuggerNonUserCode]
            internal SubmodelSetMembership(FSharpSet<string> includedSmSet)
                : base()
            {
                this.includedSmSet = includedSmSet;
            }

            public override bool Invoke(string value)
            {
                return includedSmSet.Contains(value);
            }
        }
        /// <summary>
        /// Returns a copy of a shell whose submodel reference list keeps only the ids in
        /// includedSmSet; the input shell is not changed.
        /// </summary>
        [Serializable]
        internal sealed class FilterShellSubmodels : FSharpFunc<AasShellDoc, AasShellDoc>
        {
            public FSharpSet<string> includedSmSet;

            [DebuggerNonUserCode]
            internal FilterShellSubmodels(FSharpSet<string> includedSmSet)
                : base()
            {
                this.includedSmSet = includedSmSet;
            }

            public override AasShellDoc Invoke(AasShellDoc sh)
            {
                // The id, idShort, display name, asset type and global asset id are carried over
                // unchanged, and the filter keeps the original order of the references. For
                // example, refs [a; b; c] with the set {a; c} give [a; c], and an empty set gives
                // a shell with no refs.
                return new AasShellDoc(sh.idValue, sh.idShortValue, sh.displayNameValue, sh.assetTypeValue, sh.globalAssetIdValue, ListModule.Filter(new SubmodelSetMembership(includedSmSet), sh.submodelRefsValue));
            }
        }
        /// <summary>
        /// Applies AasType2Model.overlayHotSnapshotOnSubmodel to each submodel with the same
        /// captured optional ScanSnapshot, so a map over many submodels uses one snapshot for all
        /// of them.
        /// </summary>
        [Serializable]
        internal sealed class OverlayHotSnapshot : FSharpFunc<AasSubmodelDoc, AasSubmodelDoc>
        {
            public FSharpOption<ScanSnapshot> hotSnap;

            [DebuggerNonUserCode]
            internal OverlayHotSnapshot(FSharpOption<ScanSnapshot> hotSnap)
                : base()
            {
                this.hotSnap = hotSnap;
            }

            public override AasSubmodelDoc Invoke(AasSubmodelDoc sm)
            {
                return AasType2Model.overlayHotSnapshotOnSubmodel(hotSnap, sm);
            }
        }
        /// <summary>
        /// Two-argument predicate over (path, content) in OptimizedClosures form, so it can be
        /// called with both arguments at once. The content is ignored; only the path decides.
        /// </summary>
        [Serializable]
        internal sealed class IsSourceFileEntry : OptimizedClosures.FSharpFunc<string, byte[], bool>
        {
            [DebuggerNonUserCode]
            internal IsSourceFileEntry() : base()
            {

            }

            public override bool Invoke(string p, byte[] content)
            {
                // Paths must already use forward slashes with no leading slash, the form that
                // NormalizeFileEntry produces. A backslash path or one starting with "/" fails
                // this prefix test.
                if (p.StartsWith("aasx/files/00_source/", StringComparison.OrdinalIgnoreCase))
                {
                    // Under the source folder, only three file names qualify, each matched
                    // case-insensitively at the end of the path. For example
                    // "AASX/Files/00_source/x/Model.DS2" passes,
                    // "aasx/files/00_source/x/notes.txt" fails, and "aasx/files/x/model.ds2"
                    // already failed the prefix test.
                    if (!p.EndsWith("/model.ds2", StringComparison.OrdinalIgnoreCase) && !p.EndsWith("/ui-session.json", StringComparison.OrdinalIgnoreCase))
                    {
                        return p.EndsWith("/twin.binding.json", StringComparison.OrdinalIgnoreCase);
                    }
                    return true;
                }
                return false;
            }

            [CompilerGenerated]
            internal static readonly IsSourceFileEntry Instance;

            static IsSourceFileEntry()
            {
                Instance = new IsSourceFileEntry();
            }
        }
        /// <summary>
        /// Fold step that adds one (path, bytes) pair to an accumulating F# map. Map.Add replaces
        /// an existing key, so when paths repeat, the pair folded last wins. A new map is returned
        /// and acc itself is not changed.
        /// </summary>
        [Serializable]
        internal sealed class AddEntryToMap : OptimizedClosures.FSharpFunc<FSharpMap<string, byte[]>, Tuple<string, byte[]>, FSharpMap<string, byte[]>>
        {
            [DebuggerNonUserCode]
            internal AddEntryToMap() : base()
            {

            }

            public override FSharpMap<string, byte[]> Invoke(FSharpMap<string, byte[]> acc, Tuple<string, byte[]> tupledArg)
            {
                string item = tupledArg.Item1;
                byte[] item2 = tupledArg.Item2;
                return acc.Add(item, item2);
            }

            [CompilerGenerated]
            internal static readonly AddEntryToMap Instance;

            static AddEntryToMap()
            {
                Instance = new AddEntryToMap();
            }
        }
        /// <summary>
        /// Predicate on an AasxEntryDigest path against the captured normPath. Unlike the path
        /// tests in IsSourceFileEntry, this comparison is ordinal and case-sensitive, so the two
        /// paths must match exactly.
        /// </summary>
        [Serializable]
        internal sealed class MatchesNormalizedPath : FSharpFunc<AasxEntryDigest, bool>
        {
            public string normPath;

            [DebuggerNonUserCode]
            internal MatchesNormalizedPath(string normPath)
                : base()
            {
                this.normPath = normPath;
            }

            public override bool Invoke(AasxEntryDigest e)
            {
                return string.Equals(e.path, normPath);
            }
        }
        /// <summary>
        /// Wraps a string-to-string function and forwards each call to it unchanged; it is the last
        /// step of the two-argument wrapper below.
        /// </summary>
        [Serializable]
        internal sealed class ApplyStringStage : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> SecondStage;

            [DebuggerNonUserCode]
            internal ApplyStringStage(FSharpFunc<string, string> secondStage)
                : base()
            {
                this.SecondStage = secondStage;
            }

            public override string Invoke(string input)
            {
                return SecondStage.Invoke(input);
            }
        }
        /// <summary>
        /// Wraps a curried int-then-string function. Applying the int runs the first stage at once
        /// and returns a new ApplyStringStage around its result, so every partial application
        /// allocates one wrapper.
        /// </summary>
        [Serializable]
        internal sealed class ApplyFirstArgument : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> FirstStage;

            [DebuggerNonUserCode]
            internal ApplyFirstArgument(FSharpFunc<int, FSharpFunc<string, string>> firstStage)
                : base()
            {
                this.FirstStage = firstStage;
            }

            public override FSharpFunc<string, string> Invoke(int input)
            {
                FSharpFunc<string, string> stage = FirstStage.Invoke(input);
                return new ApplyStringStage(stage);
            }
        }
        /// <summary>
        /// Takes the first element of a string pair, for example "k" from ("k", "v").
        /// </summary>
        [Serializable]
        internal sealed class PairLeftSelector : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal PairLeftSelector() : base()
            {

            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item1;
            }

            [CompilerGenerated]
            internal static readonly PairLeftSelector Instance;

            static PairLeftSelector()
            {
                Instance = new PairLeftSelector();
            }
        }
        /// <summary>
        /// Same forwarding wrapper as ApplyStringStage, here ending the string-then-string pipeline
        /// below.
        /// </summary>
        [Serializable]
        internal sealed class ApplyStringStageTwo : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> SecondStage;

            [DebuggerNonUserCode]
            internal ApplyStringStageTwo(FSharpFunc<string, string> secondStage)
                : base()
            {
                this.SecondStage = secondStage;
            }

            public override string Invoke(string input)
            {
                return SecondStage.Invoke(input);
            }
        }
        /// <summary>
        /// Curried two-string wrapper: the first string is passed to FirstStage at once, and the
        /// function returned is wrapped so that the second string completes the call. The final
        /// string is exactly what the wrapped function returns.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringPipeline : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

            [DebuggerNonUserCode]
            internal CurriedStringPipeline(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
                : base()
            {
                this.FirstStage = firstStage;
            }

            public override FSharpFunc<string, string> Invoke(string input)
            {
                FSharpFunc<string, string> stage = FirstStage.Invoke(input);
                return new ApplyStringStageTwo(stage);
            }
        }
        /// <summary>
        /// Projects a shell onto its idValue and is shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class ShellIdSelector : FSharpFunc<AasShellDoc, string>
        {
            [DebuggerNonUserCode]
            internal ShellIdSelector() : base()
            {

            }

            public override string Invoke(AasShellDoc cs)
            {
                return cs.idValue;
            }

            [CompilerGenerated]
            internal static readonly ShellIdSelector Instance;

            static ShellIdSelector()
            {
                Instance = new ShellIdSelector();
            }
        }
        /// <summary>
        /// Projects a submodel onto its idValue, like the other idValue selectors here.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelIdOf : FSharpFunc<AasSubmodelDoc, string>
        {
            [DebuggerNonUserCode]
            internal SubmodelIdOf() : base()
            {

            }

            public override string Invoke(AasSubmodelDoc sm)
            {
                return sm.idValue;
            }

            [CompilerGenerated]
            internal static readonly SubmodelIdOf Instance;

            static SubmodelIdOf()
            {
                Instance = new SubmodelIdOf();
            }
        }
        /// <summary>
        /// Returns Item1 of a string pair, the same result as PairLeftSelector.
        /// </summary>
        [Serializable]
        internal sealed class PairKeySelector : FSharpFunc<Tuple<string, string>, string>
        {
            [DebuggerNonUserCode]
            internal PairKeySelector() : base()
            {

            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item1;
            }

            [CompilerGenerated]
            internal static readonly PairKeySelector Instance;

            static PairKeySelector()
            {
                Instance = new PairKeySelector();
            }
        }
        /// <summary>
        /// Predicate that picks out dpp shells by id prefix and is shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class IsDppShellUrn : FSharpFunc<AasShellDoc, bool>
        {
            [DebuggerNonUserCode]
            internal IsDppShellUrn() : base()
            {

            }

            public override bool Invoke(AasShellDoc sh)
            {
                // Prefix match is case-insensitive. Only shells whose id starts with
                // "urn:melronor:aas:shell:dpp:" count as dpp shells.
                return sh.idValue.StartsWith("urn:melronor:aas:shell:dpp:", StringComparison.OrdinalIgnoreCase);
            }

            [CompilerGenerated]
            internal static readonly IsDppShellUrn Instance;

            static IsDppShellUrn()
            {
                Instance = new IsDppShellUrn();
            }
        }
        /// <summary>
        /// Predicate that picks out dpp submodels by id prefix and is shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class IsDppSubmodelUrn : FSharpFunc<AasSubmodelDoc, bool>
        {
            [DebuggerNonUserCode]
            internal IsDppSubmodelUrn() : base()
            {

            }

            public override bool Invoke(AasSubmodelDoc sm)
            {
                // Prefix match is case-insensitive. Only submodels whose id starts with
                // "urn:melronor:aas:sm:dpp:" count as dpp submodels.
                return sm.idValue.StartsWith("urn:melronor:aas:sm:dpp:", StringComparison.OrdinalIgnoreCase);
            }

            [CompilerGenerated]
            internal static readonly IsDppSubmodelUrn Instance;

            static IsDppSubmodelUrn()
            {
                Instance = new IsDppSubmodelUrn();
            }
        }
        /// <summary>
        /// Innermost stage of a six-argument curried chain (int, int, int, string, double, int)
        /// that ends in a string. This one forwards the last int and returns the wrapped result
        /// unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntFormatStage : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> FormatStage;

            [DebuggerNonUserCode]
            internal IntFormatStage(FSharpFunc<int, string> formatStage)
                : base()
            {
                this.FormatStage = formatStage;
            }

            public override string Invoke(int input)
            {
                return FormatStage.Invoke(input);
            }
        }
        /// <summary>
        /// Takes the double argument, passes it to the wrapped stage at once, and wraps the
        /// function it gets back in an IntFormatStage that waits for the last int.
        /// </summary>
        [Serializable]
        internal sealed class DoubleFormatStage : FSharpFunc<double, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<int, string>> Stage;

            [DebuggerNonUserCode]
            internal DoubleFormatStage(FSharpFunc<double, FSharpFunc<int, string>> stage)
                : base()
            {
                this.Stage = stage;
            }

            public override FSharpFunc<int, string> Invoke(double input)
            {
                FSharpFunc<int, string> next = Stage.Invoke(input);
                return new IntFormatStage(next);
            }
        }
        /// <summary>
        /// Takes the string argument and wraps the stage that comes back in a DoubleFormatStage.
        /// </summary>
        [Serializable]
        internal sealed class StringToDoubleStage : FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>> Stage;

            [DebuggerNonUserCode]
            internal StringToDoubleStage(FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>> stage)
                : base()
            {
                this.Stage = stage;
            }

            public override FSharpFunc<double, FSharpFunc<int, string>> Invoke(string input)
            {
                FSharpFunc<double, FSharpFunc<int, string>> next = Stage.Invoke(input);
                return new DoubleFormatStage(next);
            }
        }
        /// <summary>
        /// Takes the third int argument and wraps the stage that comes back in a
        /// StringToDoubleStage.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringStage : FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>> Stage;

            [DebuggerNonUserCode]
            internal IntToStringStage(FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>> stage)
                : base()
            {
                this.Stage = stage;
            }

            public override FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>> Invoke(int input)
            {
                FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>> next = Stage.Invoke(input);
                return new StringToDoubleStage(next);
            }
        }
        /// <summary>
        /// Takes the second int argument and wraps the stage that comes back in an
        /// IntToStringStage.
        /// </summary>
        [Serializable]
        internal sealed class NestedIntStage : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>>> Stage;

            [DebuggerNonUserCode]
            internal NestedIntStage(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>>> stage)
                : base()
            {
                this.Stage = stage;
            }

            public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>> Invoke(int input)
            {
                FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>> next = Stage.Invoke(input);
                return new IntToStringStage(next);
            }
        }
        /// <summary>
        /// Outer entry of the six-argument chain. Applying 1, 2, 3, "x", 0.5 and 4 one at a time
        /// passes through TripleIntStage, NestedIntStage, IntToStringStage, StringToDoubleStage,
        /// DoubleFormatStage and IntFormatStage, in that order. The final string is exactly what
        /// the wrapped function returns for those six arguments.
        /// </summary>
        [Serializable]
        internal sealed class TripleIntStage : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>>>> Stage;

            [DebuggerNonUserCode]
            internal TripleIntStage(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>>>> stage)
                : base()
            {
                this.Stage = stage;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>>> Invoke(int input)
            {
                // The wrapped stage runs as soon as each argument arrives, not when the last one
                // does, so any work it does happens at each partial application.
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<double, FSharpFunc<int, string>>>>> next = Stage.Invoke(input);
                return new NestedIntStage(next);
            }
        }
    }
}
