/*
 * Two immutable record classes each hold a fixed set of string identifiers, among them work,
 * conveyor and sensor ids, plus an integer RootId, and give them value semantics. Each instance is
 * built once by its constructor, which copies the arguments into readonly fields that public
 * getters return unchanged. Equality checks the fields in constructor order with ordinal string
 * rules. Ordering walks the same order and stops at the first difference, and hashing folds the
 * fields in reverse order through a shared mixing step. The product binding also holds an F# list
 * of parent references, whose comparison, equality and hashing go to a supplied comparer or to the
 * list itself.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Immutable record of thirteen values, twelve strings and the int RootId, with value
    /// semantics. Two instances are equal, order alike and hash alike when every field matches, not
    /// only when they are the same object. It is marked as an F# record and as serializable. It is
    /// sealed, so no subclass can add fields that these equality and ordering members would ignore.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class SilsAssemblyComponentBinding : IEquatable<SilsAssemblyComponentBinding>, IStructuralEquatable, IComparable<SilsAssemblyComponentBinding>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are readonly and set only in the constructor, so an instance never
        /// changes afterwards and its hash code stays stable while it is a dictionary key.
        /// DebuggerBrowsable hides them so the debugger shows only the properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _instanceId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _physicalProductId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _productType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _role;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _lotId;

        /// <summary>
        /// The only non-string field. It is ordered with int.CompareTo and fed to the hash
        /// directly, without HashOf.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _rootId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _entryWorkId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _handoffWorkId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _stagingConveyorId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _infeedConveyorId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _entrySensorId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _handoffSensorId;
        /// <summary>
        /// The index in each CompilationMapping attribute gives the field's position for F#
        /// reflection and printing, and follows the constructor's parameter order. A new field
        /// needs a matching index and a matching place in the constructor, CompareTo, Equals and
        /// GetHashCode.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [DebuggerNonUserCode]
            get
            {
                return _id;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string InstanceId
        {
            [DebuggerNonUserCode]
            get
            {
                return _instanceId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string PhysicalProductId
        {
            [DebuggerNonUserCode]
            get
            {
                return _physicalProductId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string ProductType
        {
            [DebuggerNonUserCode]
            get
            {
                return _productType;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string Role
        {
            [DebuggerNonUserCode]
            get
            {
                return _role;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string LotId
        {
            [DebuggerNonUserCode]
            get
            {
                return _lotId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int RootId
        {
            [DebuggerNonUserCode]
            get
            {
                return _rootId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string EntryWorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return _entryWorkId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string HandoffWorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return _handoffWorkId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public string StagingConveyorId
        {
            [DebuggerNonUserCode]
            get
            {
                return _stagingConveyorId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public string InfeedConveyorId
        {
            [DebuggerNonUserCode]
            get
            {
                return _infeedConveyorId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public string EntrySensorId
        {
            [DebuggerNonUserCode]
            get
            {
                return _entrySensorId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public string HandoffSensorId
        {
            [DebuggerNonUserCode]
            get
            {
                return _handoffSensorId;
            }
        }

        /// <summary>
        /// Stores every argument unchanged with no null or format checks, so any field may be null;
        /// the members below treat null strings explicitly. DynamicDependency asks the trimmer to
        /// keep all fields and properties of the type, which the reflection-based formatting in
        /// ToString reads.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyComponentBinding))]
        public SilsAssemblyComponentBinding(string id, string instanceId, string physicalProductId, string productType, string role, string lotId, int rootId, string entryWorkId, string handoffWorkId, string stagingConveyorId, string infeedConveyorId, string entrySensorId, string handoffSensorId)
        {
            this._id = id;
            this._instanceId = instanceId;
            this._physicalProductId = physicalProductId;
            this._productType = productType;
            this._role = role;
            this._lotId = lotId;
            this._rootId = rootId;
            this._entryWorkId = entryWorkId;
            this._handoffWorkId = handoffWorkId;
            this._stagingConveyorId = stagingConveyorId;
            this._infeedConveyorId = infeedConveyorId;
            this._entrySensorId = entrySensorId;
            this._handoffSensorId = handoffSensorId;
        }

        /// <summary>
        /// Formats with the F# "%+A" pattern, which walks the record by reflection and prints each
        /// field name with its value. The text layout comes from FSharp.Core, not from this class.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyComponentBinding, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyComponentBinding, string>, Unit, string, string, SilsAssemblyComponentBinding>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Typed ordering routes through the three-argument overload with F#'s generic comparer, so
        /// both entry points give the same order.
        /// </summary>
        public int CompareTo(SilsAssemblyComponentBinding obj)
        {
            return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is another type. A null obj casts to null
        /// and then returns 1, sorting before this instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsAssemblyComponentBinding)obj);
        }

        /// <summary>
        /// Lexicographic order over the fields in constructor order: the first field that differs
        /// decides, and later fields are read only on a tie. Strings use CompareOrdinal, which
        /// compares UTF-16 code units with no culture rules and puts null before any string, with
        /// two nulls equal. Example: ids "A1" and "A2" give a negative result at the first step,
        /// whatever the other fields hold.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyComponentBinding other = (SilsAssemblyComponentBinding)obj;
            // A null other sorts before this instance.
            if (other == null)
                return 1;
            int num = string.CompareOrdinal(_id, other._id);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_instanceId, other._instanceId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_physicalProductId, other._physicalProductId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_productType, other._productType);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_role, other._role);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_lotId, other._lotId);
            if (num != 0)
                return num;
            // RootId sits between LotId and EntryWorkId in the order and compares numerically, so
            // 2 ranks before 10. The ordinal string fields differ here: "10" sorts before "2".
            num = _rootId.CompareTo(other._rootId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_entryWorkId, other._entryWorkId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_handoffWorkId, other._handoffWorkId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_stagingConveyorId, other._stagingConveyorId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_infeedConveyorId, other._infeedConveyorId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_entrySensorId, other._entrySensorId);
            if (num != 0)
                return num;
            // The last field's result is returned directly, so zero means all thirteen fields tie,
            // which agrees with Equals.
            return string.CompareOrdinal(_handoffSensorId, other._handoffSensorId);
        }

        /// <summary>
        /// Folds the field hashes into a running value that starts at 0, in reverse constructor
        /// order, HandoffSensorId first and Id last, through Combine. Null strings contribute 0.
        /// Instances that are equal under Equals therefore get equal hashes, as dictionary keys
        /// require.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = Combine(num, HashOf(_handoffSensorId));
            num = Combine(num, HashOf(_entrySensorId));
            num = Combine(num, HashOf(_infeedConveyorId));
            num = Combine(num, HashOf(_stagingConveyorId));
            num = Combine(num, HashOf(_handoffWorkId));
            num = Combine(num, HashOf(_entryWorkId));
            // RootId is used as its own hash value.
            num = Combine(num, _rootId);
            num = Combine(num, HashOf(_lotId));
            num = Combine(num, HashOf(_role));
            num = Combine(num, HashOf(_productType));
            num = Combine(num, HashOf(_physicalProductId));
            num = Combine(num, HashOf(_instanceId));
            return Combine(num, HashOf(_id));
        }

        /// <summary>
        /// Forwards to the structural overload with F#'s generic equality comparer, so GetHashCode
        /// and Equals(object) follow the same field-based rule.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Ignores the supplied comparer and uses the typed Equals. Every field is a string or an
        /// int, so structural and plain equality always agree for this class.
        /// </summary>
        public bool Equals(SilsAssemblyComponentBinding obj, IEqualityComparer comp)
        {
            return Equals(obj);
        }

        /// <summary>
        /// Structural equality entry point. A null obj or one of another type gives false before
        /// any field is read; otherwise it goes through the typed overload above.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsAssemblyComponentBinding other = this;
            SilsAssemblyComponentBinding silsAssemblyComponentBinding = obj as SilsAssemblyComponentBinding;
            if (silsAssemblyComponentBinding == null)
                return false;
            return other.Equals(silsAssemblyComponentBinding, comp);
        }

        /// <summary>
        /// Field-by-field equality in constructor order; the &amp;&amp; chain stops at the first
        /// mismatch. Static string.Equals is ordinal and null-aware, so two null fields count as
        /// equal and null never equals a non-null string.
        /// </summary>
        public bool Equals(SilsAssemblyComponentBinding obj)
        {
            if (obj == null)
                return false;
            return string.Equals(_id, obj._id)
                && string.Equals(_instanceId, obj._instanceId)
                && string.Equals(_physicalProductId, obj._physicalProductId)
                && string.Equals(_productType, obj._productType)
                && string.Equals(_role, obj._role)
                && string.Equals(_lotId, obj._lotId)
                && _rootId == obj._rootId
                && string.Equals(_entryWorkId, obj._entryWorkId)
                && string.Equals(_handoffWorkId, obj._handoffWorkId)
                && string.Equals(_stagingConveyorId, obj._stagingConveyorId)
                && string.Equals(_infeedConveyorId, obj._infeedConveyorId)
                && string.Equals(_entrySensorId, obj._entrySensorId)
                && string.Equals(_handoffSensorId, obj._handoffSensorId);
        }

        /// <summary>
        /// Equality used by collections. The as-cast turns both null and a different type into
        /// false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SilsAssemblyComponentBinding silsAssemblyComponentBinding = obj as SilsAssemblyComponentBinding;
            return silsAssemblyComponentBinding != null && Equals(silsAssemblyComponentBinding);
        }

        /// <summary>
        /// Null maps to 0, so a binding with missing ids can still be hashed. On .NET, string hash
        /// codes can differ between process runs, so these hashes hold only within one run and
        /// should not be stored.
        /// </summary>
        private static int HashOf(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Mixes one field hash into the running value. It adds the running hash shifted left 6 to
        /// the same hash shifted right 2 (arithmetic, keeping the sign), then the field hash, then
        /// -1640531527; in the default unchecked context overflow wraps. Example: Combine(0, 5) =
        /// -1640531527 + 5 = -1640531522, and Combine(1, 0) = -1640531527 + 64 = -1640531463.
        /// </summary>
        private static int Combine(int hash, int fieldHash)
        {
            return -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
        }
    }

    /// <summary>
    /// Immutable record of fourteen values with the same value semantics as the component binding.
    /// It adds the ParentComponents list, the one field whose comparison, hashing and structural
    /// equality go through the supplied IComparer or IEqualityComparer rather than fixed string
    /// rules.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class SilsAssemblyProductBinding : IEquatable<SilsAssemblyProductBinding>, IStructuralEquatable, IComparable<SilsAssemblyProductBinding>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Readonly backing fields hidden from the debugger, as in the component binding; their
        /// order matches the constructor and the field indexes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _instanceId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _physicalProductId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _productType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _lotId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _rootId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _marriageWorkId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _terminalWorkId;

        /// <summary>
        /// An F# list held by reference. F# lists cannot be changed in place, so the binding stays
        /// immutable even though the list is shared with whoever built it. The hash step maps a
        /// null list to 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<SilsAssemblyParentRef> _parentComponents;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _carrierStagingConveyorId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _entryConveyorId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _exitConveyorId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _marriageSensorId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _exitSensorId;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [DebuggerNonUserCode]
            get
            {
                return _id;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string InstanceId
        {
            [DebuggerNonUserCode]
            get
            {
                return _instanceId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string PhysicalProductId
        {
            [DebuggerNonUserCode]
            get
            {
                return _physicalProductId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string ProductType
        {
            [DebuggerNonUserCode]
            get
            {
                return _productType;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string LotId
        {
            [DebuggerNonUserCode]
            get
            {
                return _lotId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int RootId
        {
            [DebuggerNonUserCode]
            get
            {
                return _rootId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string MarriageWorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return _marriageWorkId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string TerminalWorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return _terminalWorkId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpList<SilsAssemblyParentRef> ParentComponents
        {
            [DebuggerNonUserCode]
            get
            {
                return _parentComponents;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public string CarrierStagingConveyorId
        {
            [DebuggerNonUserCode]
            get
            {
                return _carrierStagingConveyorId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public string EntryConveyorId
        {
            [DebuggerNonUserCode]
            get
            {
                return _entryConveyorId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public string ExitConveyorId
        {
            [DebuggerNonUserCode]
            get
            {
                return _exitConveyorId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public string MarriageSensorId
        {
            [DebuggerNonUserCode]
            get
            {
                return _marriageSensorId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public string ExitSensorId
        {
            [DebuggerNonUserCode]
            get
            {
                return _exitSensorId;
            }
        }

        /// <summary>
        /// Copies the fourteen arguments into readonly fields in parameter order, with no
        /// validation. The field indexes 0 to 13 on the properties follow this same order, and so
        /// do CompareTo and Equals. A reordered or added parameter must be mirrored in all of them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyProductBinding))]
        public SilsAssemblyProductBinding(string id, string instanceId, string physicalProductId, string productType, string lotId, int rootId, string marriageWorkId, string terminalWorkId, FSharpList<SilsAssemblyParentRef> parentComponents, string carrierStagingConveyorId, string entryConveyorId, string exitConveyorId, string marriageSensorId, string exitSensorId)
        {
            this._id = id;
            this._instanceId = instanceId;
            this._physicalProductId = physicalProductId;
            this._productType = productType;
            this._lotId = lotId;
            this._rootId = rootId;
            this._marriageWorkId = marriageWorkId;
            this._terminalWorkId = terminalWorkId;
            this._parentComponents = parentComponents;
            this._carrierStagingConveyorId = carrierStagingConveyorId;
            this._entryConveyorId = entryConveyorId;
            this._exitConveyorId = exitConveyorId;
            this._marriageSensorId = marriageSensorId;
            this._exitSensorId = exitSensorId;
        }

        /// <summary>
        /// Same "%+A" formatting as the component binding; the parent list is printed with F#
        /// structured formatting alongside the string fields.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyProductBinding, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyProductBinding, string>, Unit, string, string, SilsAssemblyProductBinding>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Routes to the three-argument overload with F#'s generic comparer, which is then the
        /// comparer applied to ParentComponents.
        /// </summary>
        public int CompareTo(SilsAssemblyProductBinding obj)
        {
            return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((SilsAssemblyProductBinding)obj);
        }

        /// <summary>
        /// Same lexicographic walk as the component binding, with CompareOrdinal for strings and
        /// int.CompareTo for RootId. ParentComponents, ninth in the order, is the only field
        /// compared by comp, so a caller-supplied IComparer changes only how parent lists rank. A
        /// non-null obj of another type makes the cast throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyProductBinding other = (SilsAssemblyProductBinding)obj;
            // Null sorts before any instance, as in the component binding.
            if (other == null)
                return 1;
            int num = string.CompareOrdinal(_id, other._id);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_instanceId, other._instanceId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_physicalProductId, other._physicalProductId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_productType, other._productType);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_lotId, other._lotId);
            if (num != 0)
                return num;
            num = _rootId.CompareTo(other._rootId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_marriageWorkId, other._marriageWorkId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_terminalWorkId, other._terminalWorkId);
            if (num != 0)
                return num;
            // Reached only when Id through TerminalWorkId all tie. With the generic comparer, two
            // F# lists compare element by element, and a list that is a prefix of the other sorts
            // first.
            num = comp.Compare(_parentComponents, other._parentComponents);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_carrierStagingConveyorId, other._carrierStagingConveyorId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_entryConveyorId, other._entryConveyorId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_exitConveyorId, other._exitConveyorId);
            if (num != 0)
                return num;
            num = string.CompareOrdinal(_marriageSensorId, other._marriageSensorId);
            if (num != 0)
                return num;
            return string.CompareOrdinal(_exitSensorId, other._exitSensorId);
        }

        /// <summary>
        /// Reverse-order fold as in the component binding, ExitSensorId first and Id last. The
        /// list's hash comes from the supplied comparer, and a null list counts as 0, like a null
        /// string.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = Combine(num, HashOf(_exitSensorId));
            num = Combine(num, HashOf(_marriageSensorId));
            num = Combine(num, HashOf(_exitConveyorId));
            num = Combine(num, HashOf(_entryConveyorId));
            num = Combine(num, HashOf(_carrierStagingConveyorId));
            num = Combine(num, _parentComponents == null ? 0 : comp.GetHashCode(_parentComponents));
            num = Combine(num, HashOf(_terminalWorkId));
            num = Combine(num, HashOf(_marriageWorkId));
            num = Combine(num, _rootId);
            num = Combine(num, HashOf(_lotId));
            num = Combine(num, HashOf(_productType));
            num = Combine(num, HashOf(_physicalProductId));
            num = Combine(num, HashOf(_instanceId));
            return Combine(num, HashOf(_id));
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so the parent list is hashed structurally from its
        /// elements rather than by reference.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Unlike the component binding, this overload does its own field walk instead of calling
        /// the typed Equals, because ParentComponents is checked with comp.Equals. The other fields
        /// still use ordinal, null-aware string.Equals and integer ==, and the chain stops at the
        /// first mismatch.
        /// </summary>
        public bool Equals(SilsAssemblyProductBinding obj, IEqualityComparer comp)
        {
            if (obj == null)
                return false;
            return string.Equals(_id, obj._id)
                && string.Equals(_instanceId, obj._instanceId)
                && string.Equals(_physicalProductId, obj._physicalProductId)
                && string.Equals(_productType, obj._productType)
                && string.Equals(_lotId, obj._lotId)
                && _rootId == obj._rootId
                && string.Equals(_marriageWorkId, obj._marriageWorkId)
                && string.Equals(_terminalWorkId, obj._terminalWorkId)
                && comp.Equals(_parentComponents, obj._parentComponents)
                && string.Equals(_carrierStagingConveyorId, obj._carrierStagingConveyorId)
                && string.Equals(_entryConveyorId, obj._entryConveyorId)
                && string.Equals(_exitConveyorId, obj._exitConveyorId)
                && string.Equals(_marriageSensorId, obj._marriageSensorId)
                && string.Equals(_exitSensorId, obj._exitSensorId);
        }

        /// <summary>
        /// Null or a different type gives false. Otherwise it defers to the comparer-aware overload
        /// above, so comp reaches the parent-list check.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsAssemblyProductBinding other = this;
            SilsAssemblyProductBinding silsAssemblyProductBinding = obj as SilsAssemblyProductBinding;
            if (silsAssemblyProductBinding == null)
                return false;
            return other.Equals(silsAssemblyProductBinding, comp);
        }

        /// <summary>
        /// Plain equality with the same field walk, except that the parent lists go through
        /// object.Equals. That treats two nulls as equal and a single null as unequal; otherwise it
        /// calls the list's own Equals, which compares elements in order.
        /// </summary>
        public bool Equals(SilsAssemblyProductBinding obj)
        {
            if (obj == null)
                return false;
            return string.Equals(_id, obj._id)
                && string.Equals(_instanceId, obj._instanceId)
                && string.Equals(_physicalProductId, obj._physicalProductId)
                && string.Equals(_productType, obj._productType)
                && string.Equals(_lotId, obj._lotId)
                && _rootId == obj._rootId
                && string.Equals(_marriageWorkId, obj._marriageWorkId)
                && string.Equals(_terminalWorkId, obj._terminalWorkId)
                && object.Equals(_parentComponents, obj._parentComponents)
                && string.Equals(_carrierStagingConveyorId, obj._carrierStagingConveyorId)
                && string.Equals(_entryConveyorId, obj._entryConveyorId)
                && string.Equals(_exitConveyorId, obj._exitConveyorId)
                && string.Equals(_marriageSensorId, obj._marriageSensorId)
                && string.Equals(_exitSensorId, obj._exitSensorId);
        }

        /// <summary>
        /// Equality used by collections. The as-cast maps null and other types to false before the
        /// typed Equals runs.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SilsAssemblyProductBinding silsAssemblyProductBinding = obj as SilsAssemblyProductBinding;
            return silsAssemblyProductBinding != null && Equals(silsAssemblyProductBinding);
        }

        /// <summary>
        /// Null strings hash to 0, matching the null-aware string equality above.
        /// </summary>
        private static int HashOf(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Same arithmetic as the component binding's Combine. Example: Combine(-4, 0) gives -4
        /// &lt;&lt; 6 = -256 and -4 &gt;&gt; 2 = -1, so the result is -1640531527 - 257 =
        /// -1640531784.
        /// </summary>
        private static int Combine(int hash, int fieldHash)
        {
            return -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
        }
    }
}
