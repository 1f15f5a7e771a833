/*
 * Defines two immutable record types with structural equality, ordering and hashing: PlantSnapshot
 * holds one tick of plant state as identity strings, counters, options, maps and an event list,
 * and SilsInputTest pairs a channel with a value type and a predicate. Every field is set once in
 * the constructor and exposed read-only, so instances can be shared and used as map keys or set
 * elements. Comparison walks the fields in declaration order and returns the first nonzero result.
 * Equality checks the same fields and stops at the first mismatch, and hashing folds every field,
 * last to first, into one int. Overloads that take an IComparer or IEqualityComparer pass it on to
 * nested F# values, while the parameterless ones supply F# library comparers themselves.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir {
    /// <summary>
    /// The plant's complete observable state at one tick.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PlantSnapshot : IEquatable<PlantSnapshot>, IStructuralEquatable, IComparable<PlantSnapshot>, IComparable, IStructuralComparable {
        /// <summary>
        /// Compared ordinally in both ordering and equality: a null schema sorts before any string,
        /// two nulls are equal, and null hashes as 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _schema;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _runId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _plantIrSha256;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _instanceId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long _stateScan;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long _timeNs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long _sequence;

        /// <summary>
        /// None is the F# null representation and sorts before any Some under generic comparison,
        /// so when earlier keys tie, a snapshot with no applied scan orders before one that has a
        /// scan.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<long> _appliedOutputScan;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, PlantValue> _appliedOutputs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, PlantAxisState> _axes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, PlantJointState> _joints;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, bool> _sensors;

        /// <summary>
        /// Optional as a whole: None means no feature state was supplied, which differs from a
        /// supplied state; equality and hashing both go through the comparer passed in.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<PlantFeatureState> _features;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, PlantValue> _sensorOutputs;

        /// <summary>
        /// Immutable F# list compared element by element, so event order matters for equality,
        /// ordering and hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<PlantEvent> _events;

        /// <summary>
        /// Last key in every comparison and the first value folded into the hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long _eventWatermark;

        /// <summary>Schema identifier of the record.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Schema {
            [DebuggerNonUserCode]
            get {
                return _schema;
            }
        }

        /// <summary>Run identity of the orchestrating harness run.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string RunId {
            [DebuggerNonUserCode]
            get {
                return _runId;
            }
        }

        /// <summary>SHA-256 of the plant-IR artifact.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string PlantIrSha256 {
            [DebuggerNonUserCode]
            get {
                return _plantIrSha256;
            }
        }

        /// <summary>Per-model-instance id.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string InstanceId {
            [DebuggerNonUserCode]
            get {
                return _instanceId;
            }
        }

        /// <summary>Plant state-scan counter.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public long StateScan {
            [DebuggerNonUserCode]
            get {
                return _stateScan;
            }
        }

        /// <summary>
        /// Sixth ordering key; along with StateScan it is one of the cheap long checks Equals makes
        /// before it reaches any collection field.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public long TimeNs {
            [DebuggerNonUserCode]
            get {
                return _timeNs;
            }
        }

        /// <summary>Snapshot sequence.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public long Sequence {
            [DebuggerNonUserCode]
            get {
                return _sequence;
            }
        }

        /// <summary>Latest output scan applied (None before the first apply).</summary>
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpOption<long> AppliedOutputScan {
            [DebuggerNonUserCode]
            get {
                return _appliedOutputScan;
            }
        }

        /// <summary>
        /// F# maps compare by their key-sorted contents, so the order in which entries were added
        /// has no effect on equality or ordering.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpMap<string, PlantValue> AppliedOutputs {
            [DebuggerNonUserCode]
            get {
                return _appliedOutputs;
            }
        }

        /// <summary>Mechanical axis state.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpMap<string, PlantAxisState> Axes {
            [DebuggerNonUserCode]
            get {
                return _axes;
            }
        }

        /// <summary>Joints and their state.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public FSharpMap<string, PlantJointState> Joints {
            [DebuggerNonUserCode]
            get {
                return _joints;
            }
        }

        /// <summary>Current sensor values.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpMap<string, bool> Sensors {
            [DebuggerNonUserCode]
            get {
                return _sensors;
            }
        }

        /// <summary>Feature states, if any.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public FSharpOption<PlantFeatureState> Features {
            [DebuggerNonUserCode]
            get {
                return _features;
            }
        }

        /// <summary>Concrete sensor output values.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public FSharpMap<string, PlantValue> SensorOutputs {
            [DebuggerNonUserCode]
            get {
                return _sensorOutputs;
            }
        }

        /// <summary>Structured plant events carried by the record.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public FSharpList<PlantEvent> Events {
            [DebuggerNonUserCode]
            get {
                return _events;
            }
        }

        /// <summary>Sequence number of the newest plant event known when the record was built.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public long EventWatermark {
            [DebuggerNonUserCode]
            get {
                return _eventWatermark;
            }
        }

        /// <summary>
        /// Stores each argument as given, with no validation or copying; the F# maps, options and
        /// list are immutable, so the caller keeping a reference cannot change this record later.
        /// DynamicDependency keeps the fields and properties from being trimmed, since
        /// reflection-based code such as the %A printer reads them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantSnapshot))]
        public PlantSnapshot(string schema, string runId, string plantIrSha256, string instanceId, long stateScan, long timeNs, long sequence, FSharpOption<long> appliedOutputScan, FSharpMap<string, PlantValue> appliedOutputs, FSharpMap<string, PlantAxisState> axes, FSharpMap<string, PlantJointState> joints, FSharpMap<string, bool> sensors, FSharpOption<PlantFeatureState> features, FSharpMap<string, PlantValue> sensorOutputs, FSharpList<PlantEvent> events, long eventWatermark) {
            _schema = schema;
            _runId = runId;
            _plantIrSha256 = plantIrSha256;
            _instanceId = instanceId;
            _stateScan = stateScan;
            _timeNs = timeNs;
            _sequence = sequence;
            _appliedOutputScan = appliedOutputScan;
            _appliedOutputs = appliedOutputs;
            _axes = axes;
            _joints = joints;
            _sensors = sensors;
            _features = features;
            _sensorOutputs = sensorOutputs;
            _events = events;
            _eventWatermark = eventWatermark;
        }

        /// <summary>
        /// Renders the record with F#'s %+A structured format, which prints each field by name
        /// along with its nested values; the output grows with the size of the maps and the event
        /// list.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantSnapshot, string>, Unit, string, string, PlantSnapshot>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders two snapshots field by field in declaration order and returns the first nonzero
        /// result: the strings by ordinal comparison, then the longs, then the F# values through
        /// generic comparison. Example: with equal schemas and run ids "a" and "b", the result is
        /// negative and no later field is examined. A null argument sorts before this instance, so
        /// the method returns 1.
        /// </summary>
        public int CompareTo(PlantSnapshot obj) {
            if (this != null) {
                if (obj != null) {
                    // The generic comparer is only needed by CompareRemaining for the option, map
                    // and list fields; the string and long keys use their own comparisons.
                    IComparer comparer = LanguagePrimitives.GenericComparer;
                    int result = string.CompareOrdinal(_schema, obj._schema);
                    if (result != 0) {
                        return result;
                    }
                    result = string.CompareOrdinal(_runId, obj._runId);
                    if (result != 0) {
                        return result;
                    }
                    result = string.CompareOrdinal(_plantIrSha256, obj._plantIrSha256);
                    if (result != 0) {
                        return result;
                    }
                    // The three string checks are repeated in CompareTo(object, IComparer), and
                    // both overloads share CompareRemaining for the rest. Adding a field therefore
                    // means updating CompareRemaining once, plus EqualsRemaining, the inline
                    // Equals checks and GetHashCode.
                    return CompareRemaining(obj, comparer);
                }
                return 1;
            }
            if (obj != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Non-generic IComparable entry point: a null argument casts to null and yields 1, while
        /// an object of any other type makes the cast throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((PlantSnapshot)obj);
        }

        /// <summary>
        /// Structural comparison that F# generic comparison uses when a snapshot is nested inside
        /// another value. It forwards the caller's comparer to the nested fields instead of the
        /// default one, and keeps the same key order and null rules as CompareTo(PlantSnapshot).
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            PlantSnapshot other = (PlantSnapshot)obj;
            if (this != null) {
                if (other != null) {
                    int result = string.CompareOrdinal(_schema, other._schema);
                    if (result != 0) {
                        return result;
                    }
                    result = string.CompareOrdinal(_runId, other._runId);
                    if (result != 0) {
                        return result;
                    }
                    result = string.CompareOrdinal(_plantIrSha256, other._plantIrSha256);
                    if (result != 0) {
                        return result;
                    }
                    return CompareRemaining(other, comp);
                }
                return 1;
            }
            if (other != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Continues the key sequence after the first three strings: the instance id ordinally,
        /// then StateScan, TimeNs and Sequence as longs, then each F# value through comp, and
        /// EventWatermark last. Example: two snapshots identical up to Sequence 7 and 9 give a
        /// negative result and never compare their maps.
        /// </summary>
        private int CompareRemaining(PlantSnapshot other, IComparer comp) {
            int result = string.CompareOrdinal(_instanceId, other._instanceId);
            if (result != 0) {
                return result;
            }
            result = _stateScan.CompareTo(other._stateScan);
            if (result != 0) {
                return result;
            }
            result = _timeNs.CompareTo(other._timeNs);
            if (result != 0) {
                return result;
            }
            result = _sequence.CompareTo(other._sequence);
            if (result != 0) {
                return result;
            }
            // comp is dereferenced for every option, map and list key, so a null comparer throws
            // NullReferenceException once the scalar keys tie.
            result = comp.Compare(_appliedOutputScan, other._appliedOutputScan);
            if (result != 0) {
                return result;
            }
            result = comp.Compare(_appliedOutputs, other._appliedOutputs);
            if (result != 0) {
                return result;
            }
            result = comp.Compare(_axes, other._axes);
            if (result != 0) {
                return result;
            }
            result = comp.Compare(_joints, other._joints);
            if (result != 0) {
                return result;
            }
            result = comp.Compare(_sensors, other._sensors);
            if (result != 0) {
                return result;
            }
            result = comp.Compare(_features, other._features);
            if (result != 0) {
                return result;
            }
            result = comp.Compare(_sensorOutputs, other._sensorOutputs);
            if (result != 0) {
                return result;
            }
            result = comp.Compare(_events, other._events);
            if (result != 0) {
                return result;
            }
            return _eventWatermark.CompareTo(other._eventWatermark);
        }

        /// <summary>
        /// Folds all sixteen fields into one int, starting from 0 and going from the last declared
        /// field to the first. Strings use their own hash, with null mapped to 0, longs use
        /// long.GetHashCode, and the F# fields go through comp so that nested hashing follows that
        /// comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                int hash = 0;
                // The order of these calls changes the resulting numbers but not correctness:
                // equal snapshots still hash alike as long as every field that equality checks is
                // included.
                hash = Combine(hash, _eventWatermark.GetHashCode());
                hash = Combine(hash, comp.GetHashCode(_events));
                hash = Combine(hash, comp.GetHashCode(_sensorOutputs));
                hash = Combine(hash, comp.GetHashCode(_features));
                hash = Combine(hash, comp.GetHashCode(_sensors));
                hash = Combine(hash, comp.GetHashCode(_joints));
                hash = Combine(hash, comp.GetHashCode(_axes));
                hash = Combine(hash, comp.GetHashCode(_appliedOutputs));
                hash = Combine(hash, comp.GetHashCode(_appliedOutputScan));
                hash = Combine(hash, _sequence.GetHashCode());
                hash = Combine(hash, _timeNs.GetHashCode());
                hash = Combine(hash, _stateScan.GetHashCode());
                hash = Combine(hash, _instanceId == null ? 0 : _instanceId.GetHashCode());
                hash = Combine(hash, _plantIrSha256 == null ? 0 : _plantIrSha256.GetHashCode());
                hash = Combine(hash, _runId == null ? 0 : _runId.GetHashCode());
                hash = Combine(hash, _schema == null ? 0 : _schema.GetHashCode());
                return hash;
            }
            return 0;
        }

        /// <summary>
        /// Mixing step: shifts the running hash left by 6 and right by 2, adds both to the new
        /// value, then adds a fixed constant. Arithmetic wraps on overflow in the default unchecked
        /// context, and the right shift keeps the sign of a negative hash. Example: hash 0 and
        /// value 5 give 0 + 0 + 5 = 5, and adding -1640531527 gives -1640531522.
        /// </summary>
        private static int Combine(int hash, int value) {
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>
        /// Delegates to the comparer overload with the F# generic equality comparer, so Dictionary
        /// and HashSet hash the nested maps, options and lists by content rather than by reference.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the four strings ordinally and the first two longs inline, then hands off to
        /// EqualsRemaining, stopping at the first mismatch. The cheap scalar checks run before any
        /// collection field, so most unequal snapshots are rejected without walking maps or lists.
        /// A null argument yields false.
        /// </summary>
        public bool Equals(PlantSnapshot obj, IEqualityComparer comp) {
            if (this != null) {
                return obj != null
                    && string.Equals(_schema, obj._schema)
                    && string.Equals(_runId, obj._runId)
                    && string.Equals(_plantIrSha256, obj._plantIrSha256)
                    && string.Equals(_instanceId, obj._instanceId)
                    && _stateScan == obj._stateScan
                    && _timeNs == obj._timeNs
                    && EqualsRemaining(obj, comp);
            }
            return obj == null;
        }

        /// <summary>
        /// Returns false for null or for any object that is not a PlantSnapshot, so a foreign type
        /// never throws here, unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            PlantSnapshot self = this;
            PlantSnapshot plantSnapshot = obj as PlantSnapshot;
            if (plantSnapshot != null) {
                return self.Equals(plantSnapshot, comp);
            }
            return false;
        }

        /// <summary>
        /// IEquatable path used by default equality: same field order as the comparer overload, but
        /// nested values are compared with the F# ER equality comparer supplied here.
        /// </summary>
        public bool Equals(PlantSnapshot obj) {
            if (this != null) {
                return obj != null
                    && string.Equals(_schema, obj._schema)
                    && string.Equals(_runId, obj._runId)
                    && string.Equals(_plantIrSha256, obj._plantIrSha256)
                    && string.Equals(_instanceId, obj._instanceId)
                    && _stateScan == obj._stateScan
                    && _timeNs == obj._timeNs
                    && EqualsRemaining(obj, LanguagePrimitives.GenericEqualityERComparer);
            }
            return obj == null;
        }

        /// <summary>
        /// Second half of equality: Sequence as a long, then every F# field through comp in
        /// declaration order, and EventWatermark last. Both Equals overloads call it only after
        /// their inline checks pass, so other is already known to be non-null.
        /// </summary>
        private bool EqualsRemaining(PlantSnapshot other, IEqualityComparer comp) {
            return _sequence == other._sequence
                && comp.Equals(_appliedOutputScan, other._appliedOutputScan)
                && comp.Equals(_appliedOutputs, other._appliedOutputs)
                && comp.Equals(_axes, other._axes)
                && comp.Equals(_joints, other._joints)
                && comp.Equals(_sensors, other._sensors)
                && comp.Equals(_features, other._features)
                && comp.Equals(_sensorOutputs, other._sensorOutputs)
                && comp.Equals(_events, other._events)
                && _eventWatermark == other._eventWatermark;
        }

        /// <summary>
        /// Object.Equals override; routes to Equals(PlantSnapshot), so it uses the same ER comparer
        /// for nested fields.
        /// </summary>
        public sealed override bool Equals(object obj) {
            PlantSnapshot plantSnapshot = obj as PlantSnapshot;
            if (plantSnapshot != null) {
                return Equals(plantSnapshot);
            }
            return false;
        }
    }

    /// <summary>
    /// A signal test on a (virtual) control target: a channel, its value type,
    /// and a predicate evaluated against a plant snapshot.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsInputTest : IEquatable<SilsInputTest>, IStructuralEquatable, IComparable<SilsInputTest>, IComparable, IStructuralComparable {
        /// <summary>
        /// First key in ordering; compared ordinally in both ordering and equality, and hashed as 0
        /// when null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _channel;

        /// <summary>
        /// Compared, equated and hashed through its own structural methods, which are called
        /// directly on this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PlantPortType _valueType;

        /// <summary>
        /// Last ordering key; like _valueType, its own CompareTo, Equals and GetHashCode are
        /// invoked on it during those operations.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ScalarExpression _predicate;

        /// <summary>Control signal-map key the test drives (e.g. "cycle_start").</summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Channel {
            [DebuggerNonUserCode]
            get {
                return _channel;
            }
        }

        /// <summary>Boolean / Integer / Number / Enum.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public PlantPortType ValueType {
            [DebuggerNonUserCode]
            get {
                return _valueType;
            }
        }

        /// <summary>
        /// Takes part in equality, ordering and hashing, so two tests that differ only in their
        /// predicate are distinct values.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public ScalarExpression Predicate {
            [DebuggerNonUserCode]
            get {
                return _predicate;
            }
        }

        /// <summary>
        /// Stores the three values as given, with no checks.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsInputTest))]
        public SilsInputTest(string channel, PlantPortType valueType, ScalarExpression predicate) {
            _channel = channel;
            _valueType = valueType;
            _predicate = predicate;
        }

        /// <summary>
        /// Prints the channel, value type and predicate by field name using F#'s %+A formatting.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsInputTest, string>, Unit, string, string, SilsInputTest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by channel ordinally, then by value type, then by predicate, moving to the next
        /// step only on a tie; the nested types get the F# generic comparer. Example: channels "a"
        /// and "b" give a negative result whatever the predicates are. A null argument gives 1.
        /// </summary>
        public int CompareTo(SilsInputTest obj) {
            if (this != null) {
                if (obj != null) {
                    IComparer comparer = LanguagePrimitives.GenericComparer;
                    int result = string.CompareOrdinal(_channel, obj._channel);
                    if (result != 0) {
                        return result;
                    }
                    result = _valueType.CompareTo((object)obj._valueType, comparer);
                    if (result != 0) {
                        return result;
                    }
                    return _predicate.CompareTo((object)obj._predicate, comparer);
                }
                return 1;
            }
            if (obj != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// A null argument casts to null and returns 1, while another object type throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((SilsInputTest)obj);
        }

        /// <summary>
        /// Same order as CompareTo(SilsInputTest), but forwards the caller's comparer to the value
        /// type and the predicate.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            SilsInputTest other = (SilsInputTest)obj;
            if (this != null) {
                if (other != null) {
                    int result = string.CompareOrdinal(_channel, other._channel);
                    if (result != 0) {
                        return result;
                    }
                    result = _valueType.CompareTo((object)other._valueType, comp);
                    if (result != 0) {
                        return result;
                    }
                    return _predicate.CompareTo((object)other._predicate, comp);
                }
                return 1;
            }
            if (other != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Same mixing formula as PlantSnapshot.Combine, written inline and applied last field
        /// first: predicate, then value type, then channel with null mapped to 0. Example first
        /// step: a predicate hash of 10 gives -1640531527 + 10 = -1640531517.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                int hash = 0;
                hash = -1640531527 + (_predicate.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (_valueType.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                int channelHash = _channel == null ? 0 : _channel.GetHashCode();
                hash = -1640531527 + (channelHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        /// <summary>
        /// Default hash, computed with the F# generic equality comparer.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SilsInputTest obj, IEqualityComparer comp) {
            // Compares the channel ordinally first, then the value type and predicate with comp;
            // stops at the first difference and returns false for a null argument.
            return this != null ? obj != null && string.Equals(_channel, obj._channel) && _valueType.Equals(obj._valueType, comp) && _predicate.Equals(obj._predicate, comp) : obj == null;
        }

        /// <summary>
        /// Returns false for null or any object that is not a SilsInputTest.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            SilsInputTest self = this;
            SilsInputTest silsInputTest = obj as SilsInputTest;
            if (silsInputTest != null) {
                return self.Equals(silsInputTest, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses the value type's and predicate's own equality rather than a passed comparer.
        /// </summary>
        public bool Equals(SilsInputTest obj) {
            return this != null ? obj != null && string.Equals(_channel, obj._channel) && _valueType.Equals(obj._valueType) && _predicate.Equals(obj._predicate) : obj == null;
        }

        /// <summary>
        /// Routes to Equals(SilsInputTest), so object equality matches typed equality.
        /// </summary>
        public sealed override bool Equals(object obj) {
            SilsInputTest silsInputTest = obj as SilsInputTest;
            if (silsInputTest != null) {
                return Equals(silsInputTest);
            }
            return false;
        }
    }
}
