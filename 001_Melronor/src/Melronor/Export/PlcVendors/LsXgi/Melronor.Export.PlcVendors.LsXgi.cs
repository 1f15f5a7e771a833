/*
 * Defines two immutable record types for the LsXgi export: LsXg5000CompactFiles carries eight
 * strings that together form one export result, and XgiChannelRow carries one row made of an
 * integer point and six strings. Each type takes all its values in the constructor, keeps them in
 * internal fields and exposes them through read-only properties, so an instance does not change
 * after it is built. Equality checks every field using ordinal, case-sensitive string rules.
 * Ordering and hashing check a few leading fields here and pass the rest to comparer helpers in
 * AddressValidation.
 */
namespace Melronor.Export.PlcVendors.LsXgi
{
    /// <summary>
    /// An F# record marker plus Serializable: the eight strings below are the whole state, and
    /// equality and ordering are defined over them rather than over reference identity.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [global::System.Serializable]
    public sealed class LsXg5000CompactFiles :
        global::System.IEquatable<global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles>,
        global::System.Collections.IStructuralEquatable,
        global::System.IComparable<global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles>,
        global::System.IComparable,
        global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The backing fields are hidden from the debugger so that only the matching properties
        /// show. No member assigns them after the constructor, which keeps the record immutable.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string programName;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string controllerSt;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string controllerDeclarationsSt;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string controllerBodySt;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string localVariablesTsv;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string declarationsCsv;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string setupGuideMd;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string profileJson;

        /// <summary>
        /// DynamicDependency tells the .NET trimmer to keep this type's public and non-public
        /// fields and properties, so reflection-driven code such as the %+A formatter in ToString
        /// can still find them after trimming.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles))]
        public LsXg5000CompactFiles(
            string programName,
            string controllerSt,
            string controllerDeclarationsSt,
            string controllerBodySt,
            string localVariablesTsv,
            string declarationsCsv,
            string setupGuideMd,
            string profileJson)
        {
            // The constructor stores the values exactly as passed, with no null check or
            // validation. A null string is therefore allowed, and the ordinal comparers below
            // treat null as equal only to null and as ordering before any non-null string.
            this.programName = programName;
            this.controllerSt = controllerSt;
            this.controllerDeclarationsSt = controllerDeclarationsSt;
            this.controllerBodySt = controllerBodySt;
            this.localVariablesTsv = localVariablesTsv;
            this.declarationsCsv = declarationsCsv;
            this.setupGuideMd = setupGuideMd;
            this.profileJson = profileJson;
        }

        /// <summary>
        /// The Field index (0 to 7) gives each property's position in the record, and F# reflection
        /// and printing list the fields in that order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string ProgramName => this.programName;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string ControllerSt => this.controllerSt;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string ControllerDeclarationsSt => this.controllerDeclarationsSt;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string ControllerBodySt => this.controllerBodySt;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string LocalVariablesTsv => this.localVariablesTsv;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public string DeclarationsCsv => this.declarationsCsv;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public string SetupGuideMd => this.setupGuideMd;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public string ProfileJson => this.profileJson;

        /// <summary>
        /// Formats the record with F#'s %+A pattern, which prints the type's fields by name with
        /// their values. This is meant for display and logging, not as a stable serialized format.
        /// </summary>
        public override string ToString() =>
            global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles, string>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles>("%+A")).Invoke(this);

        /// <summary>
        /// Orders records by programName, then controllerSt, then controllerDeclarationsSt,
        /// returning at the first difference. Only when all three match does the AddressValidation
        /// helper decide the result. A null argument sorts before this instance, so the method
        /// returns 1.
        /// </summary>
        public int CompareTo(global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles obj)
        {
            if (this == null) {
                return (object)obj == null ? 0 : -1;
            }
            if ((object)obj == null) {
                return 1;
            }
            // Ordinal comparison uses raw UTF-16 code units, so it is case-sensitive and
            // culture-independent. For example, "Z" (90) sorts before "a" (97), and "Main" versus
            // "main" gives a negative result.
            int result = global::System.StringComparer.Ordinal.Compare(this.programName, obj.programName);
            if (result != 0) return result;
            result = global::System.StringComparer.Ordinal.Compare(this.controllerSt, obj.controllerSt);
            if (result != 0) return result;
            result = global::System.StringComparer.Ordinal.Compare(this.controllerDeclarationsSt, obj.controllerDeclarationsSt);
            if (result != 0) return result;
            // The remaining fields are compared by the helper. Its sign is returned unchanged, so
            // whatever order it defines for those fields becomes this record's order whenever the
            // first three fields are equal.
            return global::AddressValidation.BundleComparers.CompareCompactFiles(this, obj, null);
        }

        /// <summary>
        /// Casts the argument directly: an object of another type throws InvalidCastException,
        /// while null casts to a null record and yields 1 through the typed overload.
        /// </summary>
        public int CompareTo(object obj) =>
            this.CompareTo((global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles)obj);

        /// <summary>
        /// Structural comparison uses the same three-field ordinal prefix as the typed CompareTo,
        /// but on a tie it delegates to CompareCompactFilesOrdinal rather than CompareCompactFiles.
        /// Records that match on the prefix are ordered by whichever helper the entry point
        /// reaches.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles other = (global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles)obj;
            if (this == null) {
                return (object)other == null ? 0 : -1;
            }
            if ((object)other == null) {
                return 1;
            }
            int result = global::System.StringComparer.Ordinal.Compare(this.programName, other.programName);
            if (result != 0) return result;
            result = global::System.StringComparer.Ordinal.Compare(this.controllerSt, other.controllerSt);
            if (result != 0) return result;
            result = global::System.StringComparer.Ordinal.Compare(this.controllerDeclarationsSt, other.controllerDeclarationsSt);
            if (result != 0) return result;
            return global::AddressValidation.BundleComparers.CompareCompactFilesOrdinal(this, other, null);
        }

        /// <summary>
        /// The hash comes entirely from HashCompactFiles. Code that puts these records in
        /// dictionaries or sets relies on that helper giving equal hashes for records that Equals
        /// below treats as equal.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp) =>
            this == null ? 0 : global::AddressValidation.BundleComparers.HashCompactFiles(this, null);

        /// <summary>
        /// Routes through the structural overload with F#'s generic equality comparer, so the plain
        /// and structural hash codes are the same value.
        /// </summary>
        public sealed override int GetHashCode() =>
            this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Two records are equal only when all eight strings match ordinally, checked in
        /// declaration order and stopping at the first mismatch. For example, records differing
        /// only in profileJson letter case are unequal.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null) {
                return (object)obj == null;
            }
            if ((object)obj == null) {
                return false;
            }
            return
                global::System.StringComparer.Ordinal.Equals(this.programName, obj.programName) &&
                global::System.StringComparer.Ordinal.Equals(this.controllerSt, obj.controllerSt) &&
                global::System.StringComparer.Ordinal.Equals(this.controllerDeclarationsSt, obj.controllerDeclarationsSt) &&
                global::System.StringComparer.Ordinal.Equals(this.controllerBodySt, obj.controllerBodySt) &&
                global::System.StringComparer.Ordinal.Equals(this.localVariablesTsv, obj.localVariablesTsv) &&
                global::System.StringComparer.Ordinal.Equals(this.declarationsCsv, obj.declarationsCsv) &&
                global::System.StringComparer.Ordinal.Equals(this.setupGuideMd, obj.setupGuideMd) &&
                global::System.StringComparer.Ordinal.Equals(this.profileJson, obj.profileJson);
        }

        /// <summary>
        /// The type pattern makes this overload return false for null or for any other type instead
        /// of throwing, unlike CompareTo(object), which casts.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) =>
            obj is global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles other && this.Equals(other, comp);

        /// <summary>
        /// The typed Equals and the override below both end in the eight-field check above, so
        /// every equality entry point agrees.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles obj) =>
            this.Equals(obj, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        public sealed override bool Equals(object obj) =>
            obj is global::Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles other && this.Equals(other);
    }

    /// <summary>
    /// A record for one channel row: an integer point followed by six strings. Like the type above,
    /// it is immutable and compared by value.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [global::System.Serializable]
    public sealed class XgiChannelRow :
        global::System.IEquatable<global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow>,
        global::System.Collections.IStructuralEquatable,
        global::System.IComparable<global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow>,
        global::System.IComparable,
        global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Point is the only numeric field. Ordering compares it before any string, so rows sort
        /// numerically by point first.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int point;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string address;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string logical;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string symbol;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string dataType;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string direction;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string slotBasis;

        /// <summary>
        /// Preserves this type's fields and properties from trimming, for the same reflection-based
        /// uses as the bundle record.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow))]
        public XgiChannelRow(
            int point,
            string address,
            string logical,
            string symbol,
            string dataType,
            string direction,
            string slotBasis)
        {
            // Values are stored as given, with no range check on point and no null check on the
            // strings. Any int, including negative values, is accepted.
            this.point = point;
            this.address = address;
            this.logical = logical;
            this.symbol = symbol;
            this.dataType = dataType;
            this.direction = direction;
            this.slotBasis = slotBasis;
        }

        /// <summary>
        /// Field positions 0 to 6 fix the order in which F# reflection and %+A printing list the
        /// row's fields.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public int Point => this.point;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Address => this.address;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string Logical => this.logical;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string Symbol => this.symbol;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string DataType => this.dataType;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public string Direction => this.direction;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public string SlotBasis => this.slotBasis;

        /// <summary>
        /// Prints the row in F#'s %+A layout, with field names and values, for display and
        /// diagnostics.
        /// </summary>
        public override string ToString() =>
            global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow, string>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow>("%+A")).Invoke(this);

        /// <summary>
        /// Orders rows by point, then address, and only on a tie in both passes the decision to
        /// CompareChannelRowsGeneric. A null argument sorts before this row.
        /// </summary>
        public int CompareTo(global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow obj)
        {
            if (this == null) {
                return (object)obj == null ? 0 : -1;
            }
            if ((object)obj == null) {
                return 1;
            }
            // An integer comparison: point 3 against point 10 gives a negative result, so row 3
            // sorts first regardless of the addresses.
            int num = global::Microsoft.FSharp.Core.Operators.Compare<int>(this.point, obj.point);
            if (num != 0) return num;
            // Addresses compare ordinally, character by character, not as numbers. For example,
            // "A10" sorts before "A9" because '1' (49) is less than '9' (57).
            num = global::System.StringComparer.Ordinal.Compare(this.address, obj.address);
            if (num != 0) return num;
            // The helper's result settles the order of rows that share both point and address, and
            // it is returned unchanged.
            return global::AddressValidation.XgiRowComparers.CompareChannelRowsGeneric(this, obj, null);
        }

        /// <summary>
        /// A direct cast, so a non-row argument throws InvalidCastException and null returns 1.
        /// </summary>
        public int CompareTo(object obj) =>
            this.CompareTo((global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow)obj);

        /// <summary>
        /// Uses the same point-then-address prefix as the typed CompareTo, but on a tie it calls
        /// CompareChannelRows instead of CompareChannelRowsGeneric.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow right = (global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow)obj;
            if (this == null) {
                return (object)right == null ? 0 : -1;
            }
            if ((object)right == null) {
                return 1;
            }
            int num = global::Microsoft.FSharp.Core.Operators.Compare<int>(this.point, right.point);
            if (num != 0) return num;
            num = global::System.StringComparer.Ordinal.Compare(this.address, right.address);
            if (num != 0) return num;
            return global::AddressValidation.XgiRowComparers.CompareChannelRows(this, right, null);
        }

        /// <summary>
        /// The hash is fully delegated to HashChannelRow. Hash-based collections depend on it
        /// agreeing with the seven-field equality below.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp) =>
            this == null ? 0 : global::AddressValidation.XgiRowComparers.HashChannelRow(this, null);

        /// <summary>
        /// The plain hash passes through the structural overload with F#'s generic equality
        /// comparer, so the two always return the same number.
        /// </summary>
        public sealed override int GetHashCode() =>
            this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Rows are equal only when point matches by integer equality and all six strings match
        /// ordinally, checked in declaration order. For example, dataType "Bool" and "BOOL" make
        /// two rows unequal.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null) {
                return (object)obj == null;
            }
            if ((object)obj == null) {
                return false;
            }
            return
                this.point == obj.point &&
                global::System.StringComparer.Ordinal.Equals(this.address, obj.address) &&
                global::System.StringComparer.Ordinal.Equals(this.logical, obj.logical) &&
                global::System.StringComparer.Ordinal.Equals(this.symbol, obj.symbol) &&
                global::System.StringComparer.Ordinal.Equals(this.dataType, obj.dataType) &&
                global::System.StringComparer.Ordinal.Equals(this.direction, obj.direction) &&
                global::System.StringComparer.Ordinal.Equals(this.slotBasis, obj.slotBasis);
        }

        /// <summary>
        /// Returns false for null or a non-row object instead of throwing.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) =>
            obj is global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow other && this.Equals(other, comp);

        /// <summary>
        /// The typed and object Equals overloads both end in the seven-field check, so every
        /// equality path gives the same answer.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow obj) =>
            this.Equals(obj, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        public sealed override bool Equals(object obj) =>
            obj is global::Melronor.Export.PlcVendors.LsXgi.XgiChannelRow other && this.Equals(other);
    }
}
