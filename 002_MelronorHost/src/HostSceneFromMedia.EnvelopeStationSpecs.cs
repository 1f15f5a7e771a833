/*
 * Holds immutable record types nested in HostSceneFromMedia for building a scene: an envelope spec
 * keyed by asset type with three sizes and default action, rearm and duration values; a resolved
 * station that keeps a final position and a raw position side by side; and a zone bounded by
 * minimum and maximum X and Z values. Each value is set once by a constructor into an internal
 * field and read back through a get-only property. Equality, hashing and the envelope spec's
 * ordering test a few fields inline, then pass the pair to static helpers on HostSceneFromMedia.
 * The overloads that take a comparer and the plain overloads call different helpers.
 */
namespace Melronor.Host;

using System;
using System.Collections;
using System.Diagnostics;

public static partial class HostSceneFromMedia {
    /// <summary>
    /// Immutable F# record of per-asset-type defaults. The constructor copies its eleven arguments
    /// one-to-one into internal fields with no validation, so zero or negative sizes, a negative
    /// duration and null strings are stored as given. It supports both equality and ordering, each
    /// partly delegated to static helpers of the enclosing class.
    /// </summary>
    [Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class Lib3dEnvelopeSpec : IEquatable<Lib3dEnvelopeSpec>, IStructuralEquatable, IComparable<Lib3dEnvelopeSpec>, IComparable, IStructuralComparable {
        /// <summary>
        /// DebuggerBrowsable Never hides each backing field in the debugger so that only the
        /// matching property shows. Because the fields are internal, code in this assembly can
        /// still read them directly, as the equality methods below do.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string assetTypeId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double sizeX;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double sizeY;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double sizeZ;

        /// <summary>
        /// An F# option, whose None is a null reference at runtime. Test IsSome or compare against
        /// null first, because reading Value on None fails with a NullReferenceException.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<double> transferY;

        /// <summary>
        /// The same None-as-null rule as transferY applies to this optional tool identifier.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<string> defaultTool;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isRobot;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isDoubleActuator;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string defaultActionKr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string defaultRearmKr;

        /// <summary>
        /// A millisecond count stored as an int with no range check, so zero or a negative value
        /// passes through unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int defaultDurationMs;

        /// <summary>
        /// The index in each CompilationMapping attribute fixes the field's position in the record,
        /// 0 to 10 here, matching the constructor's parameter order. F# reflection reads the fields
        /// in that order, so keep the numbers and the parameters aligned when adding a field.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string AssetTypeId => assetTypeId;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public double SizeX => sizeX;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public double SizeY => sizeY;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public double SizeZ => sizeZ;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public Microsoft.FSharp.Core.FSharpOption<double> TransferY => transferY;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public Microsoft.FSharp.Core.FSharpOption<string> DefaultTool => defaultTool;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public bool IsRobot => isRobot;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public bool IsDoubleActuator => isDoubleActuator;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public string DefaultActionKr => defaultActionKr;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public string DefaultRearmKr => defaultRearmKr;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
        public int DefaultDurationMs => defaultDurationMs;

        /// <summary>
        /// DynamicDependency keeps every field and property of this type through IL trimming
        /// whenever the constructor is kept. This lets reflection-based code, such as the %+A
        /// formatter, still find them in a trimmed build.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostSceneFromMedia.Lib3dEnvelopeSpec))]
        public Lib3dEnvelopeSpec(string assetTypeId, double sizeX, double sizeY, double sizeZ, Microsoft.FSharp.Core.FSharpOption<double> transferY, Microsoft.FSharp.Core.FSharpOption<string> defaultTool, bool isRobot, bool isDoubleActuator, string defaultActionKr, string defaultRearmKr, int defaultDurationMs) {
            this.assetTypeId = assetTypeId;
            this.sizeX = sizeX;
            this.sizeY = sizeY;
            this.sizeZ = sizeZ;
            this.transferY = transferY;
            this.defaultTool = defaultTool;
            this.isRobot = isRobot;
            this.isDoubleActuator = isDoubleActuator;
            this.defaultActionKr = defaultActionKr;
            this.defaultRearmKr = defaultRearmKr;
            this.defaultDurationMs = defaultDurationMs;
        }

        /// <summary>
        /// Formats the record through FSharp.Core's structured printer with the %+A specifier.
        /// FSharp.Core sets the layout, so treat the text as a debugging and logging dump, not a
        /// format to parse.
        /// </summary>
        public override string ToString() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostSceneFromMedia.Lib3dEnvelopeSpec, string>, Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Host.HostSceneFromMedia.Lib3dEnvelopeSpec>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders null before any instance: two nulls compare as 0, null against an instance gives
        /// -1, and an instance against null gives 1. Non-null pairs go to CompareEnvelopeMeasures
        /// with no comparer, so the field order and tie-breaks are decided there.
        /// </summary>
        public int CompareTo(Lib3dEnvelopeSpec obj) {
            if (this == null) {
                return obj == null ? 0 : -1;
            }
            return obj != null ? global::Melronor.Host.HostSceneFromMedia.CompareEnvelopeMeasures(this, obj, null) : 1;
        }

        /// <summary>
        /// The direct cast throws InvalidCastException when obj is some other type. A null obj
        /// casts to null, so the typed overload returns 1.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((Lib3dEnvelopeSpec)obj);
        }

        /// <summary>
        /// Applies the same null ordering and the same throwing cast as the overloads above. It
        /// then forwards the caller's IComparer to CompareEnvelopeMeasuresWith instead of the
        /// comparer-free helper used by CompareTo(Lib3dEnvelopeSpec).
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) {
            Lib3dEnvelopeSpec lib3dEnvelopeSpec = (Lib3dEnvelopeSpec)obj;
            if (this == null) {
                return lib3dEnvelopeSpec == null ? 0 : -1;
            }
            return lib3dEnvelopeSpec != null ? global::Melronor.Host.HostSceneFromMedia.CompareEnvelopeMeasuresWith(comp, this, lib3dEnvelopeSpec, null) : 1;
        }

        /// <summary>
        /// Hashes through GetEnvelopeSpecHashCode with the given comparer. Instances that Equals
        /// reports equal must hash alike, so a field added to the equality helpers needs adding to
        /// this hash helper as well.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            return this == null ? 0 : global::Melronor.Host.HostSceneFromMedia.GetEnvelopeSpecHashCode(comp, this, null);
        }

        /// <summary>
        /// The parameterless hash passes FSharp.Core's GenericEqualityComparer into the comparer
        /// overload, so Dictionary and HashSet keys go through the same helper as structural
        /// hashing.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer-based equality: a null argument is unequal to an instance. Next, assetTypeId is
        /// compared ordinally and case-sensitively, and sizeX numerically, before
        /// EnvelopeSpecEqualsWith gets the pair and the comparer. Checking these two fields first
        /// lets pairs that differ in them return without the helper call.
        /// </summary>
        public bool Equals(Lib3dEnvelopeSpec obj, System.Collections.IEqualityComparer comp) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            if (!string.Equals(assetTypeId, obj.assetTypeId)) {
                return false;
            }
            // The != operator treats NaN as unequal to itself, so two specs whose sizeX is NaN are
            // unequal on this path. Equals(Lib3dEnvelopeSpec) uses double.Equals instead, which
            // calls two NaNs equal.
            if (sizeX != obj.sizeX) {
                return false;
            }
            return global::Melronor.Host.HostSceneFromMedia.EnvelopeSpecEqualsWith(this, obj, comp, null);
        }

        /// <summary>
        /// The pattern match makes a null or any non-Lib3dEnvelopeSpec argument return false
        /// instead of throwing.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            return obj is Lib3dEnvelopeSpec other && Equals(other, comp);
        }

        /// <summary>
        /// Plain equality, reached from Equals(object) and IEquatable callers. It checks
        /// assetTypeId, sizeX and sizeY inline, in that order, then defers to
        /// EnvelopeSpecEqualsDefault, which takes no comparer.
        /// </summary>
        public bool Equals(Lib3dEnvelopeSpec obj) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            if (!string.Equals(assetTypeId, obj.assetTypeId)) {
                return false;
            }
            // double.Equals counts NaN equal to NaN and 0.0 equal to -0.0. So, for example, sizeX
            // of NaN on both sides passes this check.
            if (!sizeX.Equals(obj.sizeX)) {
                return false;
            }
            if (!sizeY.Equals(obj.sizeY)) {
                return false;
            }
            return global::Melronor.Host.HostSceneFromMedia.EnvelopeSpecEqualsDefault(this, obj, null);
        }

        /// <summary>
        /// The as cast turns a null or foreign-type argument into null, which the typed overload
        /// then reports as unequal to this instance.
        /// </summary>
        public sealed override bool Equals(object obj) {
            return Equals(obj as Lib3dEnvelopeSpec);
        }
    }

    /// <summary>
    /// An immutable record for one placed station in the scene. It keeps the resolved position next
    /// to the raw imported position, so the two can differ after rvelteria. This type supports
    /// equality only, with no ordering.
    /// </summary>
    [Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ResolvedStation : IEquatable<ResolvedStation>, IStructuralEquatable {
        /// <summary>
        /// Both equality overloads compare id first with ordinal string.Equals. Two stations with
        /// different ids are therefore never equal, whatever their other fields hold, while two
        /// null ids count as equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string rawTag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string label;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string systemId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string role;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string assetTypeId;

        /// <summary>
        /// Optional tool asset id. None is a null reference, so test it before reading Value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<string> toolAssetTypeId;

        /// <summary>
        /// position and rawPosition are separate three-double Tuple references. Nothing here checks
        /// them for null or ties one to the other, so they can differ by any amount.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tuple<double, double, double> position;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tuple<double, double, double> rawPosition;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double rotationDeg;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tuple<double, double, double> scale;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int durationMs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isDoubleActuator;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string actionName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string rearmName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double confidence;

        /// <summary>
        /// Holds a reference to a System.Text.Json JsonObject, which is a mutable node type.
        /// Changes made to that object later show through this record, even though the record's own
        /// fields never change.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> finishProfile;

        /// <summary>
        /// A two-double tuple stored as given. Nothing here derives it from scale or from an
        /// envelope size.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tuple<double, double> footprintSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string layer;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Id => id;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string RawTag => rawTag;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string Label => label;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string SystemId => systemId;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string Role => role;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public string AssetTypeId => assetTypeId;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public Microsoft.FSharp.Core.FSharpOption<string> ToolAssetTypeId => toolAssetTypeId;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public Tuple<double, double, double> Position => position;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public Tuple<double, double, double> RawPosition => rawPosition;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public double RotationDeg => rotationDeg;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
        public Tuple<double, double, double> Scale => scale;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
        public int DurationMs => durationMs;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
        public bool IsDoubleActuator => isDoubleActuator;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
        public string ActionName => actionName;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
        public string RearmName => rearmName;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
        public double Confidence => confidence;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
        public Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> FinishProfile => finishProfile;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
        public Tuple<double, double> FootprintSize => footprintSize;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
        public string Layer => layer;

        /// <summary>
        /// Takes all nineteen values in the order of the CompilationMapping indexes 0 to 18 and
        /// assigns each reference directly, with no checks. DynamicDependency keeps the fields and
        /// properties from being trimmed away.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostSceneFromMedia.ResolvedStation))]
        public ResolvedStation(string id, string rawTag, string label, string systemId, string role, string assetTypeId, Microsoft.FSharp.Core.FSharpOption<string> toolAssetTypeId, Tuple<double, double, double> position, Tuple<double, double, double> rawPosition, double rotationDeg, Tuple<double, double, double> scale, int durationMs, bool isDoubleActuator, string actionName, string rearmName, double confidence, Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> finishProfile, Tuple<double, double> footprintSize, string layer) {
            this.id = id;
            this.rawTag = rawTag;
            this.label = label;
            this.systemId = systemId;
            this.role = role;
            this.assetTypeId = assetTypeId;
            this.toolAssetTypeId = toolAssetTypeId;
            this.position = position;
            this.rawPosition = rawPosition;
            this.rotationDeg = rotationDeg;
            this.scale = scale;
            this.durationMs = durationMs;
            this.isDoubleActuator = isDoubleActuator;
            this.actionName = actionName;
            this.rearmName = rearmName;
            this.confidence = confidence;
            this.finishProfile = finishProfile;
            this.footprintSize = footprintSize;
            this.layer = layer;
        }

        /// <summary>
        /// Uses the same structured %+A formatting as the envelope spec. With tuples and an
        /// optional JsonObject among the fields, the text can run long.
        /// </summary>
        public override string ToString() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostSceneFromMedia.ResolvedStation, string>, Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Host.HostSceneFromMedia.ResolvedStation>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Hashes through GetResolvedStationHashCode with the given comparer. This hash has to stay
        /// in step with both equality helpers below.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            return this == null ? 0 : global::Melronor.Host.HostSceneFromMedia.GetResolvedStationHashCode(comp, this, null);
        }

        /// <summary>
        /// Passes FSharp.Core's GenericEqualityComparer, the same route the envelope spec's
        /// parameterless hash takes.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer-based equality tests id and then rawTag ordinally, and
        /// ResolvedStationEqualsGeometry decides the rest with the comparer. On this path label is
        /// not checked inline, unlike in Equals(ResolvedStation).
        /// </summary>
        public bool Equals(ResolvedStation obj, System.Collections.IEqualityComparer comp) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            if (!string.Equals(id, obj.id)) {
                return false;
            }
            if (!string.Equals(rawTag, obj.rawTag)) {
                return false;
            }
            return global::Melronor.Host.HostSceneFromMedia.ResolvedStationEqualsGeometry(this, obj, comp, null);
        }

        /// <summary>
        /// Returns false for null or any other type before the typed comparison runs.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            return obj is ResolvedStation other && Equals(other, comp);
        }

        /// <summary>
        /// Plain equality compares id, rawTag and label inline in that order, then calls
        /// ResolvedStationEqualsFast with no comparer. Equals(object) and generic IEquatable
        /// lookups end up here.
        /// </summary>
        public bool Equals(ResolvedStation obj) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            if (!string.Equals(id, obj.id)) {
                return false;
            }
            if (!string.Equals(rawTag, obj.rawTag)) {
                return false;
            }
            if (!string.Equals(label, obj.label)) {
                return false;
            }
            return global::Melronor.Host.HostSceneFromMedia.ResolvedStationEqualsFast(this, obj, null);
        }

        /// <summary>
        /// The as cast maps a null or foreign-type argument to null, which the typed overload
        /// treats as unequal.
        /// </summary>
        public sealed override bool Equals(object obj) {
            return Equals(obj as ResolvedStation);
        }
    }

    [Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class SafetyZoneSpec : IEquatable<SafetyZoneSpec>, IStructuralEquatable, IComparable<SafetyZoneSpec>, IComparable, IStructuralComparable {
        /// <summary>
        /// Record of an id, a label and four double bounds on X and Z. The backing field names
        /// differ from their property names: Id reads Id4, and Label reads Label2.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Id4;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Label2;

        /// <summary>
        /// The fields are declared in the order minimum X, minimum Z, maximum X, maximum Z, so the
        /// two bounds for one axis are not adjacent.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MinXValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MinZValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MaxXValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MaxZValue;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Id => Id4;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Label => Label2;

        /// <summary>
        /// Returns MinXValue unchanged. Its mapping index 2 places it third in the record, after Id
        /// and Label.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public double MinX => MinXValue;
    }
}
