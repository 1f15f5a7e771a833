/*
 * Holds the small function objects that HostLibrary passes to F# Seq, Set and Map operations as
 * predicates, projections and field lookups over System.Text.Json nodes and named assets.
 * JointMatchCounter builds a JointKeysFilter for each key index and counts the joints whose state
 * value changed between neighbouring keys. The path filters take a name and an Asset and decide
 * from the name, reading sets held in FSharpRef cells. The factories turn a JsonObject into a
 * string-keyed lookup by wrapping a helper's reader. Classes with no state share one static
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostLibrary
    {
        internal sealed partial class JointKeysFilter : FSharpFunc<JsonNode, bool>
        {
            /// <summary>
            /// Holds the shared key array and the index of the later key in the pair being
            /// compared; the earlier key is index - 1, so index must be at least 1.
            /// </summary>
            internal JointKeysFilter(JsonArray keys, int index)
            {
                this.keys = keys;
                this.index = index;
            }

            /// <summary>
            /// Returns true when this joint's value differs between keys[index - 1].state and
            /// keys[index].state. For example, with state elbow 0.5 then 0.7, joint "elbow" gives
            /// true. A joint whose id is missing from either state object makes GetValue run on
            /// null and throw. NaN values always count as changed, because NaN != NaN.
            /// </summary>
            public override bool Invoke(JsonNode joint)
            {
                string jointId = joint["id"].GetValue<string>();
                // The earlier key is read first, so index 0 asks for keys[-1] and the JsonArray
                // indexer throws.
                JsonNode state = keys[index - 1]["state"];
                double previous = state[jointId].GetValue<double>();
                state = keys[index]["state"];
                return previous != state[jointId].GetValue<double>();
            }
        }

        /// <summary>
        /// Predicate over key indices, used to find keys where several joints move at once.
        /// </summary>
        internal sealed class JointMatchCounter : FSharpFunc<int, bool>
        {
            public JsonArray joints;
            public JsonArray keys;

            internal JointMatchCounter(JsonArray joints, JsonArray keys)
            {
                this.joints = joints;
                this.keys = keys;
            }

            /// <summary>
            /// Filters every joint through a JointKeysFilter for this index and counts the matches.
            /// The test is strictly greater than one: with 3 joints of which 2 changed it returns
            /// true, and with exactly 1 changed it returns false. Seq.Length walks the whole
            /// filtered sequence, so every joint is checked even after two matches are found.
            /// </summary>
            public override bool Invoke(int index)
            {
                return SeqModule.Length<JsonNode>(SeqModule.Filter<JsonNode>(new JointKeysFilter(keys, index), (IEnumerable<JsonNode>)joints)) > 1;
            }
        }

        /// <summary>
        /// Selects names that the generated model lacks.
        /// </summary>
        internal sealed class MissingModelEntryPredicate : FSharpFunc<string, bool>
        {
            public JsonNode generatedModel;

            internal MissingModelEntryPredicate(JsonNode generatedModel)
            {
                this.generatedModel = generatedModel;
            }

            /// <summary>
            /// True when the key is absent or its value is JSON null, since System.Text.Json
            /// surfaces both as a null node.
            /// </summary>
            public override bool Invoke(string name)
            {
                return generatedModel[name] is null;
            }
        }

        /// <summary>
        /// Keeps numeric nodes whose value is neither NaN nor an infinity.
        /// </summary>
        internal sealed class NodeFiniteFilter : FSharpFunc<JsonNode, bool>
        {
            internal NodeFiniteFilter()
            {
            }

            /// <summary>
            /// A node holding a non-numeric value makes GetValue&lt;double&gt; throw instead of
            /// returning false.
            /// </summary>
            public override bool Invoke(JsonNode value)
            {
                return double.IsFinite(value.GetValue<double>());
            }

            /// <summary>
            /// The predicate holds no state, so one instance is shared by every caller.
            /// </summary>
            internal static readonly NodeFiniteFilter Instance = new NodeFiniteFilter();
        }

        /// <summary>
        /// Selects pose entries that belong to the captured joint.
        /// </summary>
        internal sealed class JointIdMatcher : FSharpFunc<JsonNode, bool>
        {
            public string jointId;

            internal JointIdMatcher(string jointId)
            {
                this.jointId = jointId;
            }

            /// <summary>
            /// Compares the pose's "jointId" property ordinally and case-sensitively. A pose
            /// without that property makes GetValue run on null and throw.
            /// </summary>
            public override bool Invoke(JsonNode pose)
            {
                return string.Equals(pose["jointId"].GetValue<string>(), jointId);
            }
        }

        /// <summary>
        /// Same test as JointIdMatcher, applied to range entries.
        /// </summary>
        internal sealed class RangeJointIdMatcher : FSharpFunc<JsonNode, bool>
        {
            public string jointId;

            internal RangeJointIdMatcher(string jointId)
            {
                this.jointId = jointId;
            }

            /// <summary>
            /// Reads "jointId" from the range and compares it ordinally. A missing property throws,
            /// as in JointIdMatcher.
            /// </summary>
            public override bool Invoke(JsonNode range)
            {
                return string.Equals(range["jointId"].GetValue<string>(), jointId);
            }
        }

        /// <summary>
        /// Turns set membership into a predicate over strings.
        /// </summary>
        internal sealed class SetMembershipPredicate2 : FSharpFunc<string, bool>
        {
            public FSharpSet<string> objectArg;

            internal SetMembershipPredicate2(FSharpSet<string> objectArg)
            {
                this.objectArg = objectArg;
            }

            /// <summary>
            /// FSharpSet compares strings with ordinal comparison, so membership is case-sensitive.
            /// </summary>
            public override bool Invoke(string value)
            {
                return objectArg.Contains(value);
            }
        }

        /// <summary>
        /// Filter over (name, Asset) pairs that keeps non-DSL entries and only the listed DSL
        /// entries.
        /// </summary>
        internal sealed class DslPathFilter : OptimizedClosures.FSharpFunc<string, Asset, bool>
        {
            /// <summary>
            /// Both cells are dereferenced on every call, so a set stored into either cell after
            /// construction takes effect for later calls.
            /// </summary>
            public FSharpRef<FSharpSet<string>> paths;
            public FSharpRef<FSharpSet<string>> dslExtraPaths;

            internal DslPathFilter(FSharpRef<FSharpSet<string>> paths, FSharpRef<FSharpSet<string>> dslExtraPaths)
            {
                this.paths = paths;
                this.dslExtraPaths = dslExtraPaths;
            }

            /// <summary>
            /// Decides from the name alone. A name outside "dsl/" is kept; "images/a.png" gives
            /// true. Under "dsl/", a name is kept only if either set contains it or it is one of
            /// the two fixed library manifest and validation names. So "dsl/foo.json" absent from
            /// both sets gives false.
            /// </summary>
            public override bool Invoke(string name, Asset asset)
            {
                if (!name.StartsWith("dsl/", StringComparison.Ordinal)
                    || paths.contents.Contains(name)
                    || dslExtraPaths.contents.Contains(name)
                    || string.Equals(name, "dsl/library-ds2-manifest.json"))
                {
                    return true;
                }
                return string.Equals(name, "dsl/library-ds2-validation.json");
            }
        }

        /// <summary>
        /// Keeps every asset outside the motion-profile folder and, inside it, only the profiles
        /// listed in the referenced set.
        /// </summary>
        internal sealed class MotionProfilePathFilter : OptimizedClosures.FSharpFunc<string, Asset, bool>
        {
            public FSharpRef<FSharpSet<string>> profilePaths;

            internal MotionProfilePathFilter(FSharpRef<FSharpSet<string>> profilePaths)
            {
                this.profilePaths = profilePaths;
            }

            /// <summary>
            /// For example, "presentation/motion-profiles/walk.json" passes only if the set holds
            /// that exact string. "presentation/other.json" passes because it is outside the
            /// prefix.
            /// </summary>
            public override bool Invoke(string name, Asset asset)
            {
                // The prefix match is ordinal, so a folder name that differs only in case counts
                // as outside the prefix and is kept.
                if (!name.StartsWith("presentation/motion-profiles/", StringComparison.Ordinal))
                {
                    return true;
                }
                return profilePaths.contents.Contains(name);
            }
        }

        /// <summary>
        /// Keeps only assets whose name starts with "open-assets/", matched ordinally and
        /// case-sensitively.
        /// </summary>
        internal sealed class OpenAssetsPrefixFilter : OptimizedClosures.FSharpFunc<string, Asset, bool>
        {
            internal OpenAssetsPrefixFilter()
            {
            }

            public override bool Invoke(string name, Asset asset)
            {
                return name.StartsWith("open-assets/", StringComparison.Ordinal);
            }

            internal static readonly OpenAssetsPrefixFilter Instance = new OpenAssetsPrefixFilter();
        }

        /// <summary>
        /// Selects items that declare an "openAsset" property.
        /// </summary>
        internal sealed class HasOpenAssetPredicate : FSharpFunc<JsonNode, bool>
        {
            internal HasOpenAssetPredicate()
            {
            }

            /// <summary>
            /// ContainsKey is true even when the value is JSON null, unlike HasThumbnailPredicate,
            /// which treats a null value as absent. AsObject throws if the item is not a JSON
            /// object.
            /// </summary>
            public override bool Invoke(JsonNode item)
            {
                return item.AsObject().ContainsKey("openAsset");
            }

            internal static readonly HasOpenAssetPredicate Instance = new HasOpenAssetPredicate();
        }

        /// <summary>
        /// Reads named string fields from one captured node.
        /// </summary>
        internal sealed class StringFieldReader : FSharpFunc<string, string>
        {
            public JsonNode node;

            internal StringFieldReader(JsonNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// A missing field makes GetValue run on null and throw. A non-string value makes
            /// GetValue&lt;string&gt; throw.
            /// </summary>
            public override string Invoke(string name)
            {
                return node[name].GetValue<string>();
            }
        }

        /// <summary>
        /// Reads named integer fields from one captured node.
        /// </summary>
        internal sealed class IntFieldLookup2 : FSharpFunc<string, int>
        {
            public JsonNode node;

            internal IntFieldLookup2(JsonNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// Throws when the field is missing or its number does not convert to int.
            /// </summary>
            public override int Invoke(string name)
            {
                return node[name].GetValue<int>();
            }
        }

        /// <summary>
        /// Reads named array fields from one captured node.
        /// </summary>
        internal sealed class ArrayFieldLookup2 : FSharpFunc<string, JsonArray>
        {
            public JsonNode node;

            internal ArrayFieldLookup2(JsonNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// Returns the live JsonArray inside the node, not a copy, so changes to it change the
            /// document. AsArray throws when the field holds something other than an array.
            /// </summary>
            public override JsonArray Invoke(string name)
            {
                return node[name].AsArray();
            }
        }

        /// <summary>
        /// Same finiteness test as NodeFiniteFilter, kept as a separate shared instance.
        /// </summary>
        internal sealed class NodeFiniteCheck : FSharpFunc<JsonNode, bool>
        {
            internal NodeFiniteCheck()
            {
            }

            public override bool Invoke(JsonNode value)
            {
                return double.IsFinite(value.GetValue<double>());
            }

            internal static readonly NodeFiniteCheck Instance = new NodeFiniteCheck();
        }

        /// <summary>
        /// Forwards each name to the lookup built for one object, so callers receive a plain
        /// string-to-int function.
        /// </summary>
        internal sealed class BoundIntLookup : FSharpFunc<string, int>
        {
            public FSharpFunc<string, int> Inner;

            internal BoundIntLookup(FSharpFunc<string, int> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Adds no caching or validation, so any exception from the inner lookup reaches the
            /// caller unchanged.
            /// </summary>
            public override int Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Curried factory: applying it to an object yields a lookup bound to that object, which
        /// can then be applied to many field names.
        /// </summary>
        internal sealed class IntLookupFactory : FSharpFunc<JsonObject, FSharpFunc<string, int>>
        {
            internal IntLookupFactory()
            {
            }

            /// <summary>
            /// Calls IntFieldLookup once per object; each later name lookup reuses that result
            /// through BoundIntLookup.
            /// </summary>
            public override FSharpFunc<string, int> Invoke(JsonObject node)
            {
                FSharpFunc<string, int> lookup = IntFieldLookup(node);
                return new BoundIntLookup(lookup);
            }

            internal static readonly IntLookupFactory Instance = new IntLookupFactory();
        }

        /// <summary>
        /// Forwards each name to an array lookup built for one object.
        /// </summary>
        internal sealed class BoundArrayLookup : FSharpFunc<string, JsonArray>
        {
            public FSharpFunc<string, JsonArray> Inner;

            internal BoundArrayLookup(FSharpFunc<string, JsonArray> inner)
            {
                Inner = inner;
            }

            public override JsonArray Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Builds, for each object, an array lookup from ArrayFieldLookup wrapped in
        /// BoundArrayLookup.
        /// </summary>
        internal sealed class ArrayLookupFactory : FSharpFunc<JsonObject, FSharpFunc<string, JsonArray>>
        {
            internal ArrayLookupFactory()
            {
            }

            public override FSharpFunc<string, JsonArray> Invoke(JsonObject node)
            {
                FSharpFunc<string, JsonArray> lookup = ArrayFieldLookup(node);
                return new BoundArrayLookup(lookup);
            }

            internal static readonly ArrayLookupFactory Instance = new ArrayLookupFactory();
        }

        /// <summary>
        /// Forwards each name to the string reader built for one object.
        /// </summary>
        internal sealed class BoundStringLookupZero : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal BoundStringLookupZero(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Builds, for each object, the reader returned by CreateTrimmedStringReader and wraps it
        /// in BoundStringLookupZero.
        /// </summary>
        internal sealed class StringLookupFactoryZero : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal StringLookupFactoryZero()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject node)
            {
                FSharpFunc<string, string> lookup = CreateTrimmedStringReader(node);
                return new BoundStringLookupZero(lookup);
            }

            internal static readonly StringLookupFactoryZero Instance = new StringLookupFactoryZero();
        }

        /// <summary>
        /// Forwards to an integer lookup in the same way as BoundIntLookup.
        /// </summary>
        internal sealed class BoundIntLookupCopy : FSharpFunc<string, int>
        {
            public FSharpFunc<string, int> Inner;

            internal BoundIntLookupCopy(FSharpFunc<string, int> inner)
            {
                Inner = inner;
            }

            public override int Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Builds the same IntFieldLookup result as IntLookupFactory but wraps it in
        /// BoundIntLookupCopy.
        /// </summary>
        internal sealed class IntLookupFactoryAlt : FSharpFunc<JsonObject, FSharpFunc<string, int>>
        {
            internal IntLookupFactoryAlt()
            {
            }

            public override FSharpFunc<string, int> Invoke(JsonObject node)
            {
                FSharpFunc<string, int> lookup = IntFieldLookup(node);
                return new BoundIntLookupCopy(lookup);
            }

            internal static readonly IntLookupFactoryAlt Instance = new IntLookupFactoryAlt();
        }

        /// <summary>
        /// Forwards each name to the string reader built for one object.
        /// </summary>
        internal sealed class BoundStringLookupOne : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal BoundStringLookupOne(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Builds the CreateTrimmedStringReader result for an object and wraps it in
        /// BoundStringLookupOne.
        /// </summary>
        internal sealed class StringLookupFactoryOne : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal StringLookupFactoryOne()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject node)
            {
                FSharpFunc<string, string> lookup = CreateTrimmedStringReader(node);
                return new BoundStringLookupOne(lookup);
            }

            internal static readonly StringLookupFactoryOne Instance = new StringLookupFactoryOne();
        }

        /// <summary>
        /// Forwards each name to the string reader built for one object.
        /// </summary>
        internal sealed class BoundStringLookupTwo : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal BoundStringLookupTwo(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Builds the CreateTrimmedStringReader result for an object and wraps it in
        /// BoundStringLookupTwo.
        /// </summary>
        internal sealed class StringLookupFactoryTwo : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal StringLookupFactoryTwo()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject node)
            {
                FSharpFunc<string, string> lookup = CreateTrimmedStringReader(node);
                return new BoundStringLookupTwo(lookup);
            }

            internal static readonly StringLookupFactoryTwo Instance = new StringLookupFactoryTwo();
        }

        /// <summary>
        /// Forwards each name to the string reader built for one object.
        /// </summary>
        internal sealed class BoundStringLookupThree : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal BoundStringLookupThree(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Builds the CreateTrimmedStringReader result for an object and wraps it in
        /// BoundStringLookupThree.
        /// </summary>
        internal sealed class StringLookupFactoryThree : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal StringLookupFactoryThree()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject node)
            {
                FSharpFunc<string, string> lookup = CreateTrimmedStringReader(node);
                return new BoundStringLookupThree(lookup);
            }

            internal static readonly StringLookupFactoryThree Instance = new StringLookupFactoryThree();
        }

        /// <summary>
        /// Forwards each name to the string reader built for one object.
        /// </summary>
        internal sealed class BoundStringLookupFour : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal BoundStringLookupFour(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Builds the CreateTrimmedStringReader result for an object and wraps it in
        /// BoundStringLookupFour.
        /// </summary>
        internal sealed class StringLookupFactoryFour : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal StringLookupFactoryFour()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject node)
            {
                FSharpFunc<string, string> lookup = CreateTrimmedStringReader(node);
                return new BoundStringLookupFour(lookup);
            }

            internal static readonly StringLookupFactoryFour Instance = new StringLookupFactoryFour();
        }

        /// <summary>
        /// Forwards each name to the string reader built for one object.
        /// </summary>
        internal sealed class BoundStringLookupFive : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal BoundStringLookupFive(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Builds the CreateTrimmedStringReader result for an object and wraps it in
        /// BoundStringLookupFive.
        /// </summary>
        internal sealed class StringLookupFactoryFive : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal StringLookupFactoryFive()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject node)
            {
                FSharpFunc<string, string> lookup = CreateTrimmedStringReader(node);
                return new BoundStringLookupFive(lookup);
            }

            internal static readonly StringLookupFactoryFive Instance = new StringLookupFactoryFive();
        }

        /// <summary>
        /// Forwards each name to the string reader built for one object.
        /// </summary>
        internal sealed class BoundStringLookupSix : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal BoundStringLookupSix(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string name)
            {
                return Inner.Invoke(name);
            }
        }

        /// <summary>
        /// Builds the CreateTrimmedStringReader result for an object and wraps it in
        /// BoundStringLookupSix.
        /// </summary>
        internal sealed class StringLookupFactorySix : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal StringLookupFactorySix()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject node)
            {
                FSharpFunc<string, string> lookup = CreateTrimmedStringReader(node);
                return new BoundStringLookupSix(lookup);
            }

            internal static readonly StringLookupFactorySix Instance = new StringLookupFactorySix();
        }

        /// <summary>
        /// Finiteness test on plain doubles, for values already read out of JSON.
        /// </summary>
        internal sealed class FiniteDoublePredicate2 : FSharpFunc<double, bool>
        {
            internal FiniteDoublePredicate2()
            {
            }

            /// <summary>
            /// Rejects NaN, positive infinity and negative infinity; every other double, including
            /// zero and negatives, passes.
            /// </summary>
            public override bool Invoke(double d)
            {
                return double.IsFinite(d);
            }

            internal static readonly FiniteDoublePredicate2 Instance = new FiniteDoublePredicate2();
        }

        /// <summary>
        /// Projects a joint node to its "id" string, for example to collect joint ids.
        /// </summary>
        internal sealed class JointIdReader : FSharpFunc<JsonNode, string>
        {
            internal JointIdReader()
            {
            }

            /// <summary>
            /// A joint without "id" makes GetValue run on null and throw.
            /// </summary>
            public override string Invoke(JsonNode node)
            {
                return node["id"].GetValue<string>();
            }

            internal static readonly JointIdReader Instance = new JointIdReader();
        }

        /// <summary>
        /// Third shared instance of the numeric-node finiteness test.
        /// </summary>
        internal sealed class NodeFinitePredicate : FSharpFunc<JsonNode, bool>
        {
            internal NodeFinitePredicate()
            {
            }

            public override bool Invoke(JsonNode value)
            {
                return double.IsFinite(value.GetValue<double>());
            }

            internal static readonly NodeFinitePredicate Instance = new NodeFinitePredicate();
        }

        /// <summary>
        /// Selects bindings whose "id" matches the captured joint id. It reads "id", not "jointId"
        /// as the pose and range matchers do.
        /// </summary>
        internal sealed class BindingIdMatcher : FSharpFunc<JsonNode, bool>
        {
            public string jointId;

            internal BindingIdMatcher(string jointId)
            {
                this.jointId = jointId;
            }

            /// <summary>
            /// Ordinal, case-sensitive comparison. A binding without "id" throws.
            /// </summary>
            public override bool Invoke(JsonNode binding)
            {
                return string.Equals(binding["id"].GetValue<string>(), jointId);
            }
        }

        /// <summary>
        /// Selects frames whose "id" equals the captured frame id.
        /// </summary>
        internal sealed class FrameIdMatcher : FSharpFunc<JsonNode, bool>
        {
            public string frameId;

            internal FrameIdMatcher(string frameId)
            {
                this.frameId = frameId;
            }

            /// <summary>
            /// Frames without an "id" are skipped instead of throwing, so lists with anonymous
            /// frames can be searched.
            /// </summary>
            public override bool Invoke(JsonNode frame)
            {
                // The indexer also returns null when "id" holds JSON null, so those frames are
                // skipped too.
                if (frame["id"] is null)
                {
                    return false;
                }
                return string.Equals(frame["id"].GetValue<string>(), frameId);
            }
        }

        /// <summary>
        /// Keeps every asset outside "open-assets/" and, inside it, only names present in the
        /// referenced set.
        /// </summary>
        internal sealed class ExpectedPathFilter : OptimizedClosures.FSharpFunc<string, Asset, bool>
        {
            public FSharpRef<FSharpSet<string>> expectedPaths;

            internal ExpectedPathFilter(FSharpRef<FSharpSet<string>> expectedPaths)
            {
                this.expectedPaths = expectedPaths;
            }

            /// <summary>
            /// The set is read from the cell on each call. For example, "open-assets/a.png" is
            /// dropped unless the current set holds it, while "thumbnails/a.png" is always kept.
            /// </summary>
            public override bool Invoke(string name, Asset asset)
            {
                if (!name.StartsWith("open-assets/", StringComparison.Ordinal))
                {
                    return true;
                }
                return expectedPaths.contents.Contains(name);
            }
        }

        /// <summary>
        /// Name-only predicate that picks thumbnail entries by their "thumbnails/" prefix, matched
        /// ordinally.
        /// </summary>
        internal sealed class ThumbnailPathFilter : FSharpFunc<string, bool>
        {
            internal ThumbnailPathFilter()
            {
            }

            public override bool Invoke(string name)
            {
                return name.StartsWith("thumbnails/", StringComparison.Ordinal);
            }

            internal static readonly ThumbnailPathFilter Instance = new ThumbnailPathFilter();
        }

        /// <summary>
        /// Uses the name in a (name, Asset) pair as the key, so pairs can be sorted or grouped by
        /// name.
        /// </summary>
        internal sealed class AssetTupleKeySelector : FSharpFunc<Tuple<string, Asset>, string>
        {
            internal AssetTupleKeySelector()
            {
            }

            public override string Invoke(Tuple<string, Asset> entry)
            {
                return entry.Item1;
            }

            internal static readonly AssetTupleKeySelector Instance = new AssetTupleKeySelector();
        }

        /// <summary>
        /// Selects items that carry a non-null "thumbnail" value.
        /// </summary>
        internal sealed class HasThumbnailPredicate : FSharpFunc<JsonNode, bool>
        {
            internal HasThumbnailPredicate()
            {
            }

            /// <summary>
            /// A "thumbnail" property set to JSON null counts as absent, because the indexer
            /// returns null for it.
            /// </summary>
            public override bool Invoke(JsonNode item)
            {
                return item["thumbnail"] is not null;
            }

            internal static readonly HasThumbnailPredicate Instance = new HasThumbnailPredicate();
        }

        internal sealed partial class ManifestHasKeyFunc : FSharpFunc<string, bool>
        {
            /// <summary>
            /// The manifest object that this function object's name test checks against.
            /// </summary>
            public JsonObject manifest;
        }
    }
}
