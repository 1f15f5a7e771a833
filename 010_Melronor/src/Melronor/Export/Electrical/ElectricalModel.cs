/*
 * Defines three immutable, serializable record types for electrical export data: a selected I/O
 * module with its channel count and current figures, an infrastructure module with a role and
 * current figures, and a diagnostic describing one address-layout finding. Each type is marked as
 * an FSharp.Core record, so field order comes from the CompilationMapping indices, and text output
 * uses the "%+A" structured format. Equality, hashing and ordering follow the same pattern in all
 * three types: the typed overloads are the entry points and the object and comparer overloads
 * route back to them. InfrastructureModule compares its fields inline. The other two types
 * delegate their comparisons to ModuleOrdering and ElectricalModelComparers.
 */
namespace Melronor.Export.Electrical
{
    using System;
    using System.Collections;
    using Microsoft.FSharp.Core;
    using App.Reporting;

    /// <summary>
    /// Immutable record for one chosen I/O module: kind, part, manufacturer, channels per module,
    /// two current figures, description, order number and selection basis. Every value is fixed at
    /// construction, and none of the members here has a setter. Ordering, equality and hashing come
    /// from ModuleOrdering rather than from this class, so changing the field list means updating
    /// those helpers as well.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SelectedIoModule : IEquatable<SelectedIoModule>, IComparable<SelectedIoModule>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are written only by the constructor. DebuggerBrowsable Never hides
        /// them in the debugger, so the debugger shows the public properties instead of showing
        /// each value twice.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string kindValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string partNumberValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string manufacturerValue;

        /// <summary>
        /// The constructor stores this count as given and does no checks, so zero, negative or very
        /// large values can reach consumers unchanged.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int channelsPerModuleValue;

        /// <summary>
        /// Like the 24 V figure below, this is an int whose name marks it as milliamps. No unit
        /// conversion happens anywhere in this type.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int backplaneCurrentMaValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int external24vCurrentMaValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string descriptionValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string orderNumberValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string selectionBasisValue;

        /// <summary>
        /// The CompilationMapping index gives this property's position among the record fields.
        /// FSharp.Core reflection and the "%+A" printer list fields by this index, so indices 0 to
        /// 8 must stay unique and in order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Kind
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return kindValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string PartNumber
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return partNumberValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Manufacturer
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return manufacturerValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int ChannelsPerModule
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return channelsPerModuleValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int BackplaneCurrentMa
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return backplaneCurrentMaValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int External24vCurrentMa
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return external24vCurrentMaValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string Description
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return descriptionValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string OrderNumber
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return orderNumberValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string SelectionBasis
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return selectionBasisValue;
            }
        }

        /// <summary>
        /// DynamicDependency keeps all public and non-public fields and properties of this type
        /// when the assembly is trimmed. Reflection-based consumers such as the "%+A" printer in
        /// ToString can then still find them.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Electrical.SelectedIoModule))]
        public SelectedIoModule(string kind, string partNumber, string manufacturer, int channelsPerModule, int backplaneCurrentMa, int external24vCurrentMa, string description, string orderNumber, string selectionBasis)
        {
            kindValue = kind;
            partNumberValue = partNumber;
            manufacturerValue = manufacturer;
            channelsPerModuleValue = channelsPerModule;
            backplaneCurrentMaValue = backplaneCurrentMa;
            external24vCurrentMaValue = external24vCurrentMa;
            descriptionValue = description;
            orderNumberValue = orderNumber;
            selectionBasisValue = selectionBasis;
        }

        /// <summary>
        /// Formats the record with FSharp.Core's "%+A" structured printer. The result lists each
        /// field by name, so its layout depends on the field order and names rather than on a
        /// hand-written format.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SelectedIoModule, string>>(new PrintfFormat<FSharpFunc<SelectedIoModule, string>, Unit, string, string, SelectedIoModule>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument returns 1, so null sorts before any instance. A non-null argument goes
        /// through IStructuralComparable with LanguagePrimitives.GenericComparer, which lands in
        /// the CompareTo(object, IComparer) overload below.
        /// </summary>
        public int CompareTo(SelectedIoModule obj)
        {
            return this == null ? object.ReferenceEquals(obj, null) ? 0 : -1 : object.ReferenceEquals(obj, null) ? 1 : ((IStructuralComparable)this).CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type. A null object casts
        /// to null and yields 1 through the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SelectedIoModule)obj);
        }

        /// <summary>
        /// The passed comparer is not used; ModuleOrdering.CompareSelectedWithObject receives null
        /// for it. That helper is given both the raw object and its cast form, and it decides the
        /// actual field ordering.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SelectedIoModule the = (SelectedIoModule)obj;
            return this == null ? object.ReferenceEquals((SelectedIoModule)obj, null) ? 0 : -1 : ModuleOrdering.CompareSelectedWithObject(this, obj, the, null);
        }

        /// <summary>
        /// The comparer argument is ignored and null is passed on, so every hash for this type
        /// comes from ModuleOrdering.HashSelectedModule. That hash must agree with
        /// SelectedModulesEqual: equal modules have to produce equal hashes for dictionaries and
        /// sets to work.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return this == null ? 0 : ModuleOrdering.HashSelectedModule(this, null);
        }

        /// <summary>
        /// Routes through the comparer overload, so the plain and structural hash codes are always
        /// the same value.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// A null argument returns false here before the helper runs, so
        /// ModuleOrdering.SelectedModulesEqual only ever receives two non-null modules.
        /// </summary>
        public bool Equals(SelectedIoModule obj, IEqualityComparer comp)
        {
            return this == null ? object.ReferenceEquals(obj, null) : !object.ReferenceEquals(obj, null) && ModuleOrdering.SelectedModulesEqual(this, obj, null);
        }

        /// <summary>
        /// A null or differently typed object fails the pattern match and returns false. The
        /// comparer is passed along to the typed overload, which then ignores it.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SelectedIoModule the = this;
            if (obj is SelectedIoModule singleton)
            {
                return the.Equals(singleton, comp);
            }
        
            return false;
        }

        /// <summary>
        /// Unlike the comparer overload, this one does no null check of its own. A null argument is
        /// handed straight to ModuleOrdering.SelectedModulesEqualNullSafe, which must deal with it.
        /// </summary>
        public bool Equals(SelectedIoModule obj)
        {
            return this == null ? object.ReferenceEquals(obj, null) : ModuleOrdering.SelectedModulesEqualNullSafe(this, obj, null);
        }

        /// <summary>
        /// IEquatable and object equality meet here. Any SelectedIoModule argument goes to the
        /// typed Equals, so both paths give the same answer.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is SelectedIoModule singleton)
            {
                return Equals(singleton);
            }
        
            return false;
        }
    }

    /// <summary>
    /// Immutable record for a module that carries a role instead of a channel count: role, part
    /// number, manufacturer, two current figures, description and order number. Its comparison and
    /// equality logic is written out in the class itself, while its hash comes from
    /// ModuleOrdering.HashInfrastructureModule.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class InfrastructureModule : IEquatable<InfrastructureModule>, IComparable<InfrastructureModule>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Seven backing fields, set once by the constructor and hidden from the debugger in favour
        /// of the properties. Their declaration order is also the order in which CompareTo and
        /// Equals check them.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string roleValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string partNumberValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string manufacturerValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int backplaneCurrentMaValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int external24vCurrentMaValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string descriptionValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string orderNumberValue;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Role
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return roleValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string PartNumber
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return partNumberValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Manufacturer
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return manufacturerValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int BackplaneCurrentMa
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return backplaneCurrentMaValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int External24vCurrentMa
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return external24vCurrentMaValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string Description
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return descriptionValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string OrderNumber
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return orderNumberValue;
            }
        }

        /// <summary>
        /// Keeps the fields and properties of this type from being removed by trimming, so
        /// reflection-based printing in ToString still sees them.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Electrical.InfrastructureModule))]
        public InfrastructureModule(string role, string partNumber, string manufacturer, int backplaneCurrentMa, int external24vCurrentMa, string description, string orderNumber)
        {
            roleValue = role;
            partNumberValue = partNumber;
            manufacturerValue = manufacturer;
            backplaneCurrentMaValue = backplaneCurrentMa;
            external24vCurrentMaValue = external24vCurrentMa;
            descriptionValue = description;
            orderNumberValue = orderNumber;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<InfrastructureModule, string>>(new PrintfFormat<FSharpFunc<InfrastructureModule, string>, Unit, string, string, InfrastructureModule>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders lexicographically by field: Role, PartNumber, Manufacturer, BackplaneCurrentMa,
        /// External24vCurrentMa, Description, then OrderNumber. The first field that differs
        /// decides the result. For example, two modules with role "IO" and part numbers "A1" and
        /// "B2" compare negative at the second field, and the later fields are never read.
        /// </summary>
        public int CompareTo(InfrastructureModule obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // string.CompareOrdinal compares by character code, so upper case sorts before
                    // lower case and the comparison ignores culture. A null string sorts before
                    // any non-null string, and two nulls compare equal.
                    int num = string.CompareOrdinal(roleValue, obj.roleValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    num = string.CompareOrdinal(partNumberValue, obj.partNumberValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    num = string.CompareOrdinal(manufacturerValue, obj.manufacturerValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    // The integer fields compare numerically, so 100 mA sorts before 250 mA. They
                    // are checked only after the three identifying strings are equal.
                    num = backplaneCurrentMaValue.CompareTo(obj.backplaneCurrentMaValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    num = external24vCurrentMaValue.CompareTo(obj.external24vCurrentMaValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    num = string.CompareOrdinal(descriptionValue, obj.descriptionValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    // The last field's result is returned as it is, so two modules that match in
                    // every field return 0.
                    return string.CompareOrdinal(orderNumberValue, obj.orderNumberValue);
                }
        
                // A non-null instance compared with null returns 1, which places null first when
                // sorting.
                return 1;
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
        
                return 0;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type. Null passes through
        /// and returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((InfrastructureModule)obj);
        }

        /// <summary>
        /// The comparer is never consulted, and this body repeats the typed CompareTo field by
        /// field. Any change to the field order has to be made in both methods, or sorting and
        /// structural comparison will disagree.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            InfrastructureModule a = (InfrastructureModule)obj;
            if (this != null)
            {
                if ((InfrastructureModule)obj != null)
                {
                    int num = string.CompareOrdinal(roleValue, a.roleValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    num = string.CompareOrdinal(partNumberValue, a.partNumberValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    num = string.CompareOrdinal(manufacturerValue, a.manufacturerValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    num = backplaneCurrentMaValue.CompareTo(a.backplaneCurrentMaValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    num = external24vCurrentMaValue.CompareTo(a.external24vCurrentMaValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    num = string.CompareOrdinal(descriptionValue, a.descriptionValue);
                    if (num < 0)
                    {
                        return num;
                    }
        
                    if (num > 0)
                    {
                        return num;
                    }
        
                    return string.CompareOrdinal(orderNumberValue, a.orderNumberValue);
                }
        
                return 1;
            }
            else
            {
                if ((InfrastructureModule)obj != null)
                {
                    return -1;
                }
        
                return 0;
            }
        }

        /// <summary>
        /// Hashing is delegated to ModuleOrdering.HashInfrastructureModule with a null comparer.
        /// That helper must cover the same fields as the inline Equals, or equal modules could hash
        /// differently.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return this == null ? 0 : ModuleOrdering.HashInfrastructureModule(this, null);
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The comparer argument plays no part in the check. The result matches the parameterless
        /// typed Equals below.
        /// </summary>
        public bool Equals(InfrastructureModule obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // string.Equals here is ordinal and case-sensitive, so "IO" and "io" count as
                    // different. The integer currents must match exactly, and all seven fields
                    // must match for true.
                    return string.Equals(roleValue, obj.roleValue) && string.Equals(partNumberValue, obj.partNumberValue) && string.Equals(manufacturerValue, obj.manufacturerValue) && backplaneCurrentMaValue == obj.backplaneCurrentMaValue && external24vCurrentMaValue == obj.external24vCurrentMaValue && string.Equals(descriptionValue, obj.descriptionValue) && string.Equals(orderNumberValue, obj.orderNumberValue);
                }
        
                return false;
            }
            else
            {
                // This branch only gives true when both sides are null.
                return !(obj != null);
            }
        }

        /// <summary>
        /// Any object that is not an InfrastructureModule, including null, returns false without
        /// reaching the field comparison.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            InfrastructureModule the = this;
            if (obj is InfrastructureModule singleton)
            {
                return the.Equals(singleton, comp);
            }
        
            return false;
        }

        /// <summary>
        /// Repeats the field checks of the comparer overload. The two bodies must change together
        /// to keep IEquatable and structural equality the same.
        /// </summary>
        public bool Equals(InfrastructureModule obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return string.Equals(roleValue, obj.roleValue) && string.Equals(partNumberValue, obj.partNumberValue) && string.Equals(manufacturerValue, obj.manufacturerValue) && backplaneCurrentMaValue == obj.backplaneCurrentMaValue && external24vCurrentMaValue == obj.external24vCurrentMaValue && string.Equals(descriptionValue, obj.descriptionValue) && string.Equals(orderNumberValue, obj.orderNumberValue);
                }
        
                return false;
            }
            else
            {
                return !(obj != null);
            }
        }

        /// <summary>
        /// Routes object equality to the typed Equals. Mismatched types and null give false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is InfrastructureModule singleton)
            {
                return Equals(singleton);
            }
        
            return false;
        }
    }

    /// <summary>
    /// Immutable record of nine string fields for one address-layout finding: code, subcode,
    /// severity, channel id, logical path, symbol, kind, address and message. Its ordering, hashing
    /// and equality all come from ElectricalModelComparers, in the same pattern SelectedIoModule
    /// uses with ModuleOrdering.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AddressLayoutDiagnostic : IEquatable<AddressLayoutDiagnostic>, IComparable<AddressLayoutDiagnostic>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// All backing fields are strings set once in the constructor. No field is checked, so null
        /// or empty text is stored exactly as passed.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string codeValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string subcodeValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string severityValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string channelIdValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string logicalPathValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string symbolValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string kindValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string addressValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string messageValue;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Code
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return codeValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Subcode
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return subcodeValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Severity
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return severityValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string ChannelId
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return channelIdValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string LogicalPath
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return logicalPathValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string Symbol
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return symbolValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string Kind
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return kindValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string Address
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return addressValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string Message
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return messageValue;
            }
        }

        /// <summary>
        /// Keeps this record's fields and properties when the assembly is trimmed, so the "%+A"
        /// printer used by ToString can still read them.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Electrical.AddressLayoutDiagnostic))]
        public AddressLayoutDiagnostic(string code, string subcode, string severity, string channelId, string logicalPath, string symbol, string kind, string address, string message)
        {
            codeValue = code;
            subcodeValue = subcode;
            severityValue = severity;
            channelIdValue = channelId;
            logicalPathValue = logicalPath;
            symbolValue = symbol;
            kindValue = kind;
            addressValue = address;
            messageValue = message;
        }

        public override string ToString()
        {
            // Renders the record with every field named through FSharp.Core structured formatting.
            // The output follows the CompilationMapping order, Code through Message.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AddressLayoutDiagnostic, string>>(new PrintfFormat<FSharpFunc<AddressLayoutDiagnostic, string>, Unit, string, string, AddressLayoutDiagnostic>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument sorts first by returning 1. Otherwise the call passes through
        /// IStructuralComparable with the generic comparer into the overload below.
        /// </summary>
        public int CompareTo(AddressLayoutDiagnostic obj)
        {
            return this == null ? object.ReferenceEquals(obj, null) ? 0 : -1 : object.ReferenceEquals(obj, null) ? 1 : ((IStructuralComparable)this).CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((AddressLayoutDiagnostic)obj);
        }

        /// <summary>
        /// Ignores the passed comparer and gives null to
        /// ElectricalModelComparers.CompareAddressLayoutsFromObject, along with both the raw and
        /// the cast argument. Casting an object of another type throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            AddressLayoutDiagnostic the = (AddressLayoutDiagnostic)obj;
            return this == null ? object.ReferenceEquals((AddressLayoutDiagnostic)obj, null) ? 0 : -1 : ElectricalModelComparers.CompareAddressLayoutsFromObject(this, obj, the, null);
        }

        /// <summary>
        /// The hash always comes from ElectricalModelComparers.HashAddressLayout with a null
        /// comparer. It must stay consistent with AddressLayoutEquals for these records to work as
        /// dictionary keys.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return this == null ? 0 : ElectricalModelComparers.HashAddressLayout(this, null);
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks for a null argument first and returns false, so AddressLayoutEquals only sees two
        /// non-null diagnostics.
        /// </summary>
        public bool Equals(AddressLayoutDiagnostic obj, IEqualityComparer comp)
        {
            return this == null ? object.ReferenceEquals(obj, null) : !object.ReferenceEquals(obj, null) && ElectricalModelComparers.AddressLayoutEquals(this, obj, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            AddressLayoutDiagnostic the = this;
            // Only AddressLayoutDiagnostic instances reach the typed comparison. Null and other
            // types return false.
            if (obj is AddressLayoutDiagnostic singleton)
            {
                return the.Equals(singleton, comp);
            }
        
            return false;
        }

        /// <summary>
        /// This path passes the argument to AddressLayoutEqualsChecked without a local null check,
        /// unlike the comparer overload above.
        /// </summary>
        public bool Equals(AddressLayoutDiagnostic obj)
        {
            return this == null ? object.ReferenceEquals(obj, null) : ElectricalModelComparers.AddressLayoutEqualsChecked(this, obj, null);
        }

        public sealed override bool Equals(object obj)
        {
            // Object equality goes to the typed Equals, so both routes share
            // AddressLayoutEqualsChecked.
            if (obj is AddressLayoutDiagnostic singleton)
            {
                return Equals(singleton);
            }
        
            return false;
        }
    }
}
