/*
 * Holds one label row of seven strings: class, label name, data type, constant, device, initial
 * value and comment. It gives the row F# record equality, ordering and hashing. The constructor
 * sets the internal fields once, and read-only properties expose them. Ordering compares Class and
 * then Label with string.CompareOrdinal, and AddressValidation.RowComparers decides ties. Equality
 * compares all seven strings directly, so rows that differ only in Comment are unequal. The hash
 * comes entirely from RowComparers.GetLabelRowHash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Export.PlcVendors.MitsubishiGxw3
{
    /// <summary>
    /// The RecordType mapping, together with the Field indexes 0 to 6 on the properties, tells F#
    /// printing and structural code which members form the record and in what order. That order
    /// matches the constructor's parameter order.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Gxw3LabelRow : IEquatable<Gxw3LabelRow>, IStructuralEquatable, IComparable<Gxw3LabelRow>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// This backing field and those below are internal, not private, so code elsewhere in the
        /// assembly can read them. Only the constructor assigns them here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string labelClass;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string labelName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string dataType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string constant;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string device;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string initialValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string comment;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Class
        {
            [DebuggerNonUserCode]
            get
            {
                return labelClass;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Label
        {
            [DebuggerNonUserCode]
            get
            {
                return labelName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string DataType
        {
            [DebuggerNonUserCode]
            get
            {
                return dataType;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string Constant
        {
            [DebuggerNonUserCode]
            get
            {
                return constant;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string Device
        {
            [DebuggerNonUserCode]
            get
            {
                return device;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string InitialValue
        {
            [DebuggerNonUserCode]
            get
            {
                return initialValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string Comment
        {
            [DebuggerNonUserCode]
            get
            {
                return comment;
            }
        }

        /// <summary>
        /// DynamicDependency keeps every field and property of this type from being trimmed. That
        /// matters because the "%+A" formatting in ToString reads them by reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Gxw3LabelRow))]
        public Gxw3LabelRow(string @class, string label, string dataType, string constant, string device, string initialValue, string comment)
        {
            // Each argument is stored exactly as given, with no null, empty or format checks. Any
            // of the seven values may be null, and the equality and ordering code below accepts
            // that.
            labelClass = @class;
            labelName = label;
            this.dataType = dataType;
            this.constant = constant;
            this.device = device;
            this.initialValue = initialValue;
            this.comment = comment;
        }

        public override string ToString()
        {
            // "%+A" uses F# structured formatting and prints each record field with its name and
            // value.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Gxw3LabelRow, string>, Unit, string, string, Gxw3LabelRow>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by class, then by label name, both with ordinal (UTF-16 code unit) comparison.
        /// Uppercase "B" therefore sorts before lowercase "a". The raw CompareOrdinal value is
        /// returned, not one normalised to -1 or 1.
        /// </summary>
        public int CompareTo(Gxw3LabelRow obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a;
                    IComparer b = LanguagePrimitives.GenericComparer;
                    // Example: comparing a class of "VAR" with "VAR_GLOBAL" gives a negative value
                    // because the shorter string is a prefix of the longer one. The method returns
                    // that value before the label is looked at.
                    a = string.CompareOrdinal(labelClass, obj.labelClass);
                    if (a < 0)
                    {
                        return a;
                    }
                    if (a > 0)
                    {
                        return a;
                    }
                    b = LanguagePrimitives.GenericComparer;
                    int num = string.CompareOrdinal(labelName, obj.labelName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // Rows are tied only when both class and label match. CompareLabelRows, called
                    // with a null third argument, then gives the final order.
                    return AddressValidation.RowComparers.CompareLabelRows(this, obj, null);
                }
                // A null other row sorts before any row, so this row compares greater.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // The cast has no type check. A non-null object of another type throws
            // InvalidCastException, while null passes through and yields 1.
            return CompareTo((Gxw3LabelRow) obj);
        }

        /// <summary>
        /// Uses the same class-then-label ordinal order as the typed CompareTo. The tie-break here
        /// is CompareLabelRowsOrdinal, and the comp argument is not passed to it.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast runs before the type test. A non-null argument of another type throws here,
            // while null casts cleanly, fails the is test and returns 1.
            Gxw3LabelRow other = (Gxw3LabelRow) obj;
            if (this != null)
            {
                if (obj is Gxw3LabelRow)
                {
                    int a = string.CompareOrdinal(labelClass, other.labelClass);
                    if (a < 0)
                    {
                        return a;
                    }
                    if (a > 0)
                    {
                        return a;
                    }
                    int num = string.CompareOrdinal(labelName, other.labelName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    return AddressValidation.RowComparers.CompareLabelRowsOrdinal(this, other, null);
                }
                return 1;
            }
            if (obj is Gxw3LabelRow)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The hash is GetLabelRowHash with a null second argument. comp is never forwarded, so
        /// every comparer produces the same hash for a given row.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return AddressValidation.RowComparers.GetLabelRowHash(this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Passes F#'s generic equality comparer, but the overload above ignores it, so the
            // result equals GetLabelRowHash(this, null).
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the seven fields in declaration order with string.Equals, which is ordinal and
        /// case-sensitive, and stops at the first mismatch. Two nulls in the same field count as
        /// equal. comp is not used.
        /// </summary>
        public bool Equals(Gxw3LabelRow obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(labelClass, obj.labelClass))
                    {
                        if (string.Equals(labelName, obj.labelName))
                        {
                            if (string.Equals(dataType, obj.dataType))
                            {
                                if (string.Equals(constant, obj.constant))
                                {
                                    if (string.Equals(device, obj.device))
                                    {
                                        if (string.Equals(initialValue, obj.initialValue))
                                        {
                                            return string.Equals(comment, obj.comment);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Any argument that is not a Gxw3LabelRow, including null, gives false before the typed
        /// comparison is reached.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            Gxw3LabelRow r = this;
            if (obj is Gxw3LabelRow other)
            {
                return r.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses the same seven-field check as the comparer overload. This overload serves
        /// IEquatable and the object Equals override.
        /// </summary>
        public bool Equals(Gxw3LabelRow obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(labelClass, obj.labelClass))
                    {
                        if (string.Equals(labelName, obj.labelName))
                        {
                            if (string.Equals(dataType, obj.dataType))
                            {
                                if (string.Equals(constant, obj.constant))
                                {
                                    if (string.Equals(device, obj.device))
                                    {
                                        if (string.Equals(initialValue, obj.initialValue))
                                        {
                                            return string.Equals(comment, obj.comment);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// A null or a differently typed object returns false, and a row is handed to the typed
        /// Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is Gxw3LabelRow right)
            {
                return Equals(right);
            }
            return false;
        }
    }
}
