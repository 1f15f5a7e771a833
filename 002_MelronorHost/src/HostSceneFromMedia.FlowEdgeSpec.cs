/*
 * Defines immutable value types for a host scene: safety-zone rectangles in X/Z, flow edges that
 * lead from one id to an ordered list of ids with a kind, and DXF block inserts. Each type gets
 * structural equality, hashing, ordering and F# %+A printing, so instances can be compared, sorted
 * and used as keys. Alongside them are small function objects, each holding a JsonObject, that
 * read one typed optional value by key. They return F# None (a null reference) whenever the key is
 * missing, JSON null, the wrong kind, blank or non-finite. A stateless function pairs each
 * Lib3dEnvelopeSpec with its assetTypeId.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSceneFromMedia
    {
        public sealed partial class SafetyZoneSpec : IEquatable<SafetyZoneSpec>, IStructuralEquatable, IComparable<SafetyZoneSpec>, IComparable, IStructuralComparable
        {
            public double MinZ {
                get { return MinZValue; }
            }

            public double MaxX {
                get { return MaxXValue; }
            }

            public double MaxZ {
                get { return MaxZValue; }
            }

            /// <summary>
            /// Stores the six arguments exactly as given, with no check that a min is below its
            /// max, so a zone with minX greater than maxX is kept as is.
            /// </summary>
            public SafetyZoneSpec(string id, string label, double minX, double minZ, double maxX, double maxZ) {
                Id4 = id;
                Label2 = label;
                MinXValue = minX;
                MinZValue = minZ;
                MaxXValue = maxX;
                MaxZValue = maxZ;
            }

            /// <summary>
            /// Renders this value with F#'s %+A structured formatter, which shows the fields of the
            /// value rather than just the type name.
            /// </summary>
            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SafetyZoneSpec, string>>(
                    new PrintfFormat<FSharpFunc<SafetyZoneSpec, string>, Unit, string, string, SafetyZoneSpec>("%+A")).Invoke(this);
            }

            public int CompareTo(SafetyZoneSpec obj) {
                return CompareSafetyZone(this, obj, null);
            }

            /// <summary>
            /// The cast throws InvalidCastException for an argument that is not a SafetyZoneSpec; a
            /// null argument casts to null and goes to the typed overload.
            /// </summary>
            public int CompareTo(object obj) {
                return CompareTo((SafetyZoneSpec)obj);
            }

            public int CompareTo(object obj, IComparer comp) {
                var other = (SafetyZoneSpec)obj;
                return CompareSafetyZoneWith(comp, this, obj, other, null);
            }

            public int GetHashCode(IEqualityComparer comp) {
                var hash = 0;
                // Each step adds a field hash to a shifted mix of the running hash, so field order
                // matters: MaxZ is folded in first and Id last. From hash 0, the first step yields
                // -1640531527 plus the hash of MaxZ.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, MaxZValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, MaxXValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, MinZValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, MinXValue) + ((hash << 6) + (hash >> 2)));
                // Label and id are hashed with string.GetHashCode rather than through comp, so
                // they hash the same under any comparer.
                var labelHash = Label2 == null ? 0 : Label2.GetHashCode();
                hash = -1640531527 + (labelHash + ((hash << 6) + (hash >> 2)));
                var idHash = Id4 == null ? 0 : Id4.GetHashCode();
                hash = -1640531527 + (idHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode() {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Coordinates are compared with ==, so a NaN in any coordinate makes two otherwise
            /// identical zones unequal under this overload. The comparer argument is not consulted.
            /// </summary>
            public bool Equals(SafetyZoneSpec obj, IEqualityComparer comp) {
                if (obj == null) {
                    return false;
                }
                return string.Equals(Id4, obj.Id4)
                    && string.Equals(Label2, obj.Label2)
                    && MinXValue == obj.MinXValue
                    && MinZValue == obj.MinZValue
                    && MaxXValue == obj.MaxXValue
                    && MaxZValue == obj.MaxZValue;
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                var other = obj as SafetyZoneSpec;
                if (other != null) {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Ids and labels are compared ordinally, two nulls counting as equal; the coordinates
            /// are left to SafetyZoneCoordinatesEqual.
            /// </summary>
            public bool Equals(SafetyZoneSpec obj) {
                if (obj == null) {
                    return false;
                }
                return string.Equals(Id4, obj.Id4)
                    && string.Equals(Label2, obj.Label2)
                    && SafetyZoneCoordinatesEqual(this, obj, null);
            }

            /// <summary>
            /// A null or any object that is not a SafetyZoneSpec gives false before any field is
            /// read.
            /// </summary>
            public sealed override bool Equals(object obj) {
                var other = obj as SafetyZoneSpec;
                if (other != null) {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// A directed edge from one id to an ordered list of target ids, tagged with a kind string;
        /// the fields are set only by the constructor.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class FlowEdgeSpec : IEquatable<FlowEdgeSpec>, IStructuralEquatable, IComparable<FlowEdgeSpec>, IComparable, IStructuralComparable
        {
            internal string FromIdValue;
            internal FSharpList<string> ToIdsValue;
            internal string KindValue;

            public string FromId {
                get { return FromIdValue; }
            }

            public FSharpList<string> ToIds {
                get { return ToIdsValue; }
            }

            public string Kind {
                get { return KindValue; }
            }

            public FlowEdgeSpec(string fromId, FSharpList<string> toIds, string kind) {
                FromIdValue = fromId;
                ToIdsValue = toIds;
                KindValue = kind;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FlowEdgeSpec, string>>(
                    new PrintfFormat<FSharpFunc<FlowEdgeSpec, string>, Unit, string, string, FlowEdgeSpec>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by FromId ordinally, then by the target list, then by Kind ordinally,
            /// stopping at the first difference. For example, an edge from "a" sorts before one
            /// from "b" whatever their targets are. A null argument sorts below this edge.
            /// </summary>
            public int CompareTo(FlowEdgeSpec obj) {
                if (obj == null) {
                    return 1;
                }
                var result = string.CompareOrdinal(FromIdValue, obj.FromIdValue);
                if (result != 0) {
                    return result;
                }
                // F# lists compare element by element, and a shorter list that is a prefix of the
                // other sorts first, so [x] comes before [x; y].
                result = ToIdsValue.CompareTo((object)obj.ToIdsValue, LanguagePrimitives.GenericComparer);
                if (result != 0) {
                    return result;
                }
                return string.CompareOrdinal(KindValue, obj.KindValue);
            }

            /// <summary>
            /// Throws InvalidCastException for an argument of another type.
            /// </summary>
            public int CompareTo(object obj) {
                return CompareTo((FlowEdgeSpec)obj);
            }

            /// <summary>
            /// Same three-step order as the typed CompareTo, except that the target lists are
            /// compared with the comparer passed in.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
                var other = (FlowEdgeSpec)obj;
                if (other == null) {
                    return 1;
                }
                var result = string.CompareOrdinal(FromIdValue, other.FromIdValue);
                if (result != 0) {
                    return result;
                }
                result = ToIdsValue.CompareTo((object)other.ToIdsValue, comp);
                if (result != 0) {
                    return result;
                }
                return string.CompareOrdinal(KindValue, other.KindValue);
            }

            /// <summary>
            /// Folds in Kind first, then the target list under comp, then FromId, using the same
            /// mixing step as SafetyZoneSpec.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                var hash = 0;
                var kindHash = KindValue == null ? 0 : KindValue.GetHashCode();
                hash = -1640531527 + (kindHash + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (ToIdsValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                var fromHash = FromIdValue == null ? 0 : FromIdValue.GetHashCode();
                hash = -1640531527 + (fromHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode() {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// The lists are compared with the caller's comparer, while the ids and the kind use
            /// ordinal string equality.
            /// </summary>
            public bool Equals(FlowEdgeSpec obj, IEqualityComparer comp) {
                if (obj == null) {
                    return false;
                }
                return string.Equals(FromIdValue, obj.FromIdValue)
                    && ToIdsValue.Equals((object)obj.ToIdsValue, comp)
                    && string.Equals(KindValue, obj.KindValue);
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                var other = obj as FlowEdgeSpec;
                if (other != null) {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// The target lists are compared with F#'s ER equality. For lists of strings this is
            /// equality element by element, so two separately built lists with the same ids in the
            /// same order are equal.
            /// </summary>
            public bool Equals(FlowEdgeSpec obj) {
                if (obj == null) {
                    return false;
                }
                return string.Equals(FromIdValue, obj.FromIdValue)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(ToIdsValue, obj.ToIdsValue)
                    && string.Equals(KindValue, obj.KindValue);
            }

            public sealed override bool Equals(object obj) {
                var other = obj as FlowEdgeSpec;
                if (other != null) {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the raw node under a key as Some, or None when the key is absent or holds JSON
        /// null; JsonObject's indexer yields a null reference for a JSON null value.
        /// </summary>
        [Serializable]
        internal sealed class JsonNodeLookup : FSharpFunc<string, FSharpOption<JsonNode>>
        {
            public JsonObject Json;

            internal JsonNodeLookup(JsonObject json) {
                Json = json;
            }

            public override FSharpOption<JsonNode> Invoke(string k) {
                if (Json.ContainsKey(k) && Json[k] is not null) {
                    return FSharpOption<JsonNode>.Some(Json[k]);
                }
                // A null reference is F#'s representation of None for FSharpOption.
                return null;
            }
        }

        [Serializable]
        internal sealed class StringLookup : FSharpFunc<string, FSharpOption<string>>
        {
            public JsonObject Json;

            internal StringLookup(JsonObject json) {
                Json = json;
            }

            public override FSharpOption<string> Invoke(string k) {
                // Only JSON strings qualify; a number or boolean under the key gives None rather
                // than being turned into text.
                if (Json.ContainsKey(k) && Json[k] is not null && Json[k].GetValueKind() == JsonValueKind.String) {
                    // Surrounding whitespace is trimmed, so "  pump " gives Some "pump". A value
                    // of only spaces trims to empty and gives None, the same as a missing key.
                    var value = Json[k].GetValue<string>().Trim();
                    if (string.IsNullOrEmpty(value)) {
                        return null;
                    }
                    return FSharpOption<string>.Some(value);
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class BoolLookup : FSharpFunc<string, FSharpOption<bool>>
        {
            public JsonObject Json;

            internal BoolLookup(JsonObject json) {
                Json = json;
            }

            /// <summary>
            /// Accepts only the literal JSON true and false; the string "true" or the number 1
            /// gives None.
            /// </summary>
            public override FSharpOption<bool> Invoke(string k) {
                if (Json.ContainsKey(k) && Json[k] is not null) {
                    switch (Json[k].GetValueKind()) {
                    case JsonValueKind.True:
                        return FSharpOption<bool>.Some(true);
                    case JsonValueKind.False:
                        return FSharpOption<bool>.Some(false);
                    default:
                        return null;
                    }
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class DoubleLookup : FSharpFunc<string, FSharpOption<double>>
        {
            public JsonObject Json;

            internal DoubleLookup(JsonObject json) {
                Json = json;
            }

            public override FSharpOption<double> Invoke(string k) {
                // The value is re-parsed from its raw JSON text with invariant culture, so the
                // decimal point is always read as "." whatever the process culture.
                if (Json.ContainsKey(k) && Json[k] is not null && Json[k].GetValueKind() == JsonValueKind.Number) {
                    double value;
                    // Rejects non-finite results: "2.5" gives Some 2.5, while a literal such as
                    // 1e400 parses to infinity and gives None.
                    if (double.TryParse(Json[k].ToJsonString(null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) && double.IsFinite(value)) {
                        return FSharpOption<double>.Some(value);
                    }
                    return null;
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class EnvelopeWithKey : FSharpFunc<Lib3dEnvelopeSpec, Tuple<string, Lib3dEnvelopeSpec>>
        {
            internal EnvelopeWithKey() {
            }

            /// <summary>
            /// Pairs the envelope with its own assetTypeId as the first item of the tuple, leaving
            /// the envelope unchanged as the second.
            /// </summary>
            public override Tuple<string, Lib3dEnvelopeSpec> Invoke(Lib3dEnvelopeSpec s) {
                return new Tuple<string, Lib3dEnvelopeSpec>(s.assetTypeId, s);
            }

            /// <summary>
            /// The function has no state, so this one shared instance serves every caller.
            /// </summary>
            internal static readonly EnvelopeWithKey Instance = new EnvelopeWithKey();
        }

        /// @summary DXF INSERT (block reference) entity.
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed partial class DxfBlockInsert : IEquatable<DxfBlockInsert>, IStructuralEquatable, IComparable<DxfBlockInsert>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The constructor stores the layer in BlockName2 (read as Layer) and the label in
            /// Handle (read as Label). A change to one field name must keep that mapping.
            /// </summary>
            internal string BlockNameValue;
            internal string BlockName2;
            internal double InsertX;
            internal double InsertY;
            internal double ScaleX2;
            internal double ScaleY2;
            internal double RotDegValue;
            internal string Handle;

            internal string BlockName {
                get { return BlockNameValue; }
            }

            internal string Layer {
                get { return BlockName2; }
            }

            internal double X {
                get { return InsertX; }
            }

            internal double Y {
                get { return InsertY; }
            }

            internal double ScaleX {
                get { return ScaleX2; }
            }

            internal double ScaleY {
                get { return ScaleY2; }
            }

            internal double RotDeg {
                get { return RotDegValue; }
            }

            internal string Label {
                get { return Handle; }
            }

            internal DxfBlockInsert(string blockName, string layer, double x, double y, double scaleX, double scaleY, double rotDeg, string label) {
                BlockNameValue = blockName;
                BlockName2 = layer;
                InsertX = x;
                InsertY = y;
                ScaleX2 = scaleX;
                ScaleY2 = scaleY;
                RotDegValue = rotDeg;
                Handle = label;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DxfBlockInsert, string>>(
                    new PrintfFormat<FSharpFunc<DxfBlockInsert, string>, Unit, string, string, DxfBlockInsert>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by block name, then by layer, both ordinally, then by X. A null argument
            /// sorts below this insert.
            /// </summary>
            public int CompareTo(DxfBlockInsert obj) {
                if (obj == null) {
                    return 1;
                }
                var result = string.CompareOrdinal(BlockNameValue, obj.BlockNameValue);
                if (result != 0) {
                    return result;
                }
                result = string.CompareOrdinal(BlockName2, obj.BlockName2);
                if (result != 0) {
                    return result;
                }
                var x = InsertX;
                var otherX = obj.InsertX;
                int xCompare;
                // The three direct tests cover all ordinary numbers. Only a NaN on either side
                // fails all three and reaches the generic F# comparison.
                if (x < otherX) {
                    xCompare = -1;
                } else if (x > otherX) {
                    xCompare = 1;
                } else if (x == otherX) {
                    xCompare = 0;
                } else {
                    xCompare = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(LanguagePrimitives.GenericComparer, x, otherX);
                }
                // A negative X result is returned at once. Zero or a positive result is handed on,
                // with both inserts, to CompareBlockInsertRest.
                if (xCompare < 0) {
                    return xCompare;
                }
                return CompareBlockInsertRest(this, obj, xCompare, null);
            }

            /// <summary>
            /// Throws InvalidCastException for an argument that is not a DxfBlockInsert; a null
            /// argument sorts below this one through the typed overload.
            /// </summary>
            public int CompareTo(object obj) {
                return CompareTo((DxfBlockInsert)obj);
            }
        }
    }
}
