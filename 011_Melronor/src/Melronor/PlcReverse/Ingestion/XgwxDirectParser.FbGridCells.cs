using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Ingestion;

public static partial class XgwxDirectParser
{
    /// <summary>
    /// One cell at a column/row position with its pins and names, set once in the constructor and
    /// read back through properties. Equals, GetHashCode and CompareTo all work on field values, so
    /// two cells with the same column, row, flag, pins and strings count as the same cell in lists,
    /// sets or sorted output.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    [Serializable]
    internal sealed class Fb67Cell : global::System.IEquatable<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Field 0 in the CompilationMapping order that F# reflection and %+A printing follow; the
        /// column value behind it is also the first key CompareTo uses.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        internal int Col
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.CellColumn;
            }
        }

        /// <summary>
        /// Field 1; the row takes part in equality and hashing but not in the first step of
        /// CompareTo, which looks only at the column.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        internal int Row
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.CellRow;
            }
        }

        /// <summary>
        /// Field 2; compared as a plain bool in Equals and hashed as 1 for true and 0 for false.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        internal bool HasName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.CellHasName;
            }
        }

        /// <summary>
        /// Field 3; the pin list is compared element by element in Equals, so pin order matters:
        /// the same pins in a different order make two cells unequal.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc> Pins
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.CellPins;
            }
        }

        /// <summary>
        /// Field 4; compared with String.Equals, which is ordinal and case-sensitive, and treats
        /// two nulls as equal.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        internal string FbType
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.CellFbType;
            }
        }

        /// <summary>
        /// Field 5, the last field, compared the same ordinal way as FbType and checked last in
        /// Equals.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        internal string InstName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.CellInstName;
            }
        }

        /// <summary>
        /// Stores the six values exactly as given, with no checks. Pins should be a list object
        /// rather than null, because GetHashCode calls a method on it without a null test.
        /// DynamicDependency keeps this type's fields and properties when the app is trimmed, since
        /// F# reflection and %+A printing reach them indirectly.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell))]
        internal Fb67Cell(int col, int row, bool hasName, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc> pins, string fbType, string instName)
        {
            this.CellColumn = col;
            this.CellRow = row;
            this.CellHasName = hasName;
            this.CellPins = pins;
            this.CellFbType = fbType;
            this.CellInstName = instName;
        }

        /// <summary>
        /// Formats with the F# "%+A" pattern, which prints each field by name, nesting the pin
        /// list, for use in logs and debugging.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by column first; only when columns are equal does the rest of the ordering come
        /// from CompareFbCellGeneric. A null argument sorts before any cell.
        /// </summary>
        public int CompareTo(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int result;
                    int col = this.CellColumn;
                    int col2 = obj.CellColumn;
                    // Three-way compare without subtraction, so extreme column values cannot
                    // overflow. Example: columns 5 and 2 give 1 and return at once; 2 and 2 give 0
                    // and fall through to the tie-breaker.
                    result = ((col > col2) ? 1 : ((col >= col2) ? 0 : (-1)));
                    if (result >= 0)
                    {
                        if (result > 0)
                        {
                            return result;
                        }

                        // Ties on column are resolved by the shared helper; the null third
                        // argument is passed as is.
                        return global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.CompareFbCellGeneric(this, obj, null);
                    }

                    return result;
                }

                // A non-null cell is greater than null.
                return 1;
            }

            // Reached only when this is null, so null equals null and is less than any cell.
            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is some other type; a null obj passes
        /// through and compares as null.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell)obj);
        }

        /// <summary>
        /// Same column-first ordering as the typed CompareTo, but ties go to
        /// CompareFbCellWithComparer with the caller's comparer, so nested structural comparisons
        /// can use that comparer.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell fb67Cell = (global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell)obj;
            if (this != null)
            {
                // The repeated cast is a null test on the argument after the up-front cast has
                // already rejected wrong types.
                if ((global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell)obj != null)
                {
                    int col = this.CellColumn;
                    int col2 = fb67Cell.CellColumn;
                    int num = ((col > col2) ? 1 : ((col >= col2) ? 0 : (-1)));
                    if (num >= 0)
                    {
                        if (num > 0)
                        {
                            return num;
                        }
                        // The caller's comparer is passed on only for the tie case; the column
                        // step above ignores it.
                        return global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.CompareFbCellWithComparer(comp, this, fb67Cell, null);
                    }

                    return num;
                }

                return 1;
            }

            if ((global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Mixes each field into a running int, starting from InstName and ending with the column,
        /// so every field affects the result. Null strings add 0 rather than throwing. Fields equal
        /// under Equals give equal hashes, which keeps dictionary and set lookups consistent.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Each round adds the field hash to the constant plus num shifted left by 6 and
                // right by 2; with num starting at 0, the first round is just the constant plus
                // InstName's hash.
                num = -1640531527 + ((((this.CellInstName != null) ? this.CellInstName.GetHashCode() : 0) + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((((this.CellFbType != null) ? this.CellFbType.GetHashCode() : 0) + ((num << 6) + (num >> 2))));
                // The comparer goes down into the list so each FbPinDesc is hashed through it; a
                // null Pins list would throw here.
                num = -1640531527 + ((this.CellPins.GetHashCode(comp) + ((num << 6) + (num >> 2))));
                // The bool adds 1 or 0, so cells differing only in HasName still get different
                // inputs to the later rounds.
                num = -1640531527 + (((this.CellHasName ? 1 : 0) + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((this.CellRow + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((this.CellColumn + ((num << 6) + (num >> 2))));
                return num;
            }

            return 0;
        }

        /// <summary>
        /// Uses F# generic equality as the comparer, matching what the typed Equals uses for the
        /// pin list.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality under a given comparer: cheap int and bool fields first, then the
        /// pin list, then the two strings. Because &amp;&amp; short-circuits, the list is only
        /// walked when position and flag already match.
        /// </summary>
        internal bool Equals(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.CellColumn == obj.CellColumn && (this.CellRow == obj.CellRow && this.CellHasName == obj.CellHasName))
                    {
                        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc> fSharpList = this.CellPins;
                        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc> pins = obj.CellPins;
                        // The list is compared with the caller's comparer, while the strings
                        // always use ordinal String.Equals whatever comparer is passed.
                        if (fSharpList.Equals(pins, comp) && global::System.String.Equals(this.CellFbType, obj.CellFbType))
                        {
                            return global::System.String.Equals(this.CellInstName, obj.CellInstName);
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            // Two nulls are equal; null and a cell are not.
            return obj == null;
        }

        /// <summary>
        /// Returns false for null or any object that is not a Fb67Cell, without throwing, since the
        /// as-cast yields null in both cases.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell fb67Cell = this;
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell fb67Cell2 = obj as global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell;
            if (fb67Cell2 != null)
            {
                return fb67Cell.Equals(fb67Cell2, comp);
            }

            return false;
        }

        /// <summary>
        /// Same field order and rules as the comparer overload, but the pin lists are compared with
        /// F# generic equality instead of a supplied comparer.
        /// </summary>
        public bool Equals(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.CellColumn == obj.CellColumn && (this.CellRow == obj.CellRow && this.CellHasName == obj.CellHasName))
                    {
                        // Walks both pin lists pair by pair using FbPinDesc equality; lists of
                        // different lengths are unequal.
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc>>(this.CellPins, obj.CellPins))
                        {
                            if (global::System.String.Equals(this.CellFbType, obj.CellFbType))
                            {
                                return global::System.String.Equals(this.CellInstName, obj.CellInstName);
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
        /// Non-cell objects and null give false, so mixing types in one collection does not throw.
        /// </summary>
        public override bool Equals(object obj)
        {
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell fb67Cell = obj as global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell;
            if (fb67Cell != null)
            {
                return this.Equals(fb67Cell);
            }

            return false;
        }

        /// <summary>
        /// Backing field for Col; DebuggerBrowsable Never hides it so the debugger shows only the
        /// property. The other backing fields below follow the same pattern.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int CellColumn;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int CellRow;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool CellHasName;

        /// <summary>
        /// Pin list shared by Pins, Equals, GetHashCode and printing; nothing in this type copies
        /// or changes it after construction.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc> CellPins;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string CellFbType;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string CellInstName;
    }

    internal sealed partial class FbPinDesc : global::System.IEquatable<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Pin name, the first key in CompareTo and the last field mixed into the hash.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string PinName;

        /// <summary>
        /// Pin type, the second ordering key, compared ordinally after the name.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string PinType;

        /// <summary>Pin direction code as stored in the cell: 1 = input, 3 = output.</summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal byte PinDirection;

        /// <summary>
        /// Stores the three values as given, with no checks; null strings are allowed, since every
        /// comparison and hash here tests for or tolerates null.
        /// </summary>
        internal FbPinDesc(string pinName, string pinType, byte pinDirection)
        {
            PinName = pinName;
            PinType = pinType;
            PinDirection = pinDirection;
        }

        /// <summary>
        /// Prints the pin with field names through the F# "%+A" pattern.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by PinName, then PinType, then PinDirection, all within this method with no
        /// shared helper. A null argument sorts first.
        /// </summary>
        public int CompareTo(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // CompareOrdinal compares UTF-16 code units, so "IN" sorts before "in" and
                    // culture plays no part; it also returns any negative or positive value, not
                    // just -1 or 1, and treats null as less than any string.
                    int num = global::System.String.CompareOrdinal(this.PinName, obj.PinName);
                    if (num >= 0)
                    {
                        if (num > 0)
                        {
                            return num;
                        }

                        // Reached only when names are equal; the type decides next.
                        int num2 = global::System.String.CompareOrdinal(this.PinType, obj.PinType);
                        if (num2 >= 0)
                        {
                            if (num2 > 0)
                            {
                                return num2;
                            }

                            // Last tie-breaker on the direction byte. Example: equal name and type
                            // with directions 1 and 3 give -1, so the pin with code 1 sorts before
                            // the one with code 3.
                            byte own = this.PinDirection;
                            byte value = obj.PinDirection;
                            return ((own > value) ? 1 : ((own >= value) ? 0 : (-1)));
                        }

                        return num2;
                    }

                    return num;
                }

                // A non-null pin is greater than null.
                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Throws InvalidCastException for a non-FbPinDesc argument; null compares as null.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc)obj);
        }

        /// <summary>
        /// Same three-key ordering as the typed CompareTo; the comparer argument is not consulted,
        /// since every key is a string or a byte.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc fbPinDesc = (global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc)obj;
            if (this != null)
            {
                if ((global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc)obj != null)
                {
                    int num = global::System.String.CompareOrdinal(this.PinName, fbPinDesc.PinName);
                    if (num >= 0)
                    {
                        if (num > 0)
                        {
                            return num;
                        }

                        int num2 = global::System.String.CompareOrdinal(this.PinType, fbPinDesc.PinType);
                        if (num2 >= 0)
                        {
                            if (num2 > 0)
                            {
                                return num2;
                            }

                            byte b = this.PinDirection;
                            byte b2 = fbPinDesc.PinDirection;
                            return ((b > b2) ? 1 : ((b >= b2) ? 0 : (-1)));
                        }

                        return num2;
                    }

                    return num;
                }

                return 1;
            }

            // Reached only when this is null: equal to a null argument, less than a pin.
            if ((global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Mixes direction, then type, then name; the comparer argument is not used, because
        /// strings hash with their own GetHashCode. Example: PinDirection 3 with both strings null
        /// gives -1640531524 after the first round, and each null string then adds 0 plus the
        /// shifted running value.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (((this.PinDirection + ((num << 6) + (num >> 2)))));
                num = -1640531527 + ((((this.PinType != null) ? this.PinType.GetHashCode() : 0) + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((((this.PinName != null) ? this.PinName.GetHashCode() : 0) + ((num << 6) + (num >> 2))));
                return num;
            }

            return 0;
        }

        /// <summary>
        /// Delegates to the comparer overload, which gives the same result for any comparer.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Name, then type, both ordinal and case-sensitive, then the direction byte; the comparer
        /// is not needed, since no field is a collection.
        /// </summary>
        internal bool Equals(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (global::System.String.Equals(this.PinName, obj.PinName))
                    {
                        if (global::System.String.Equals(this.PinType, obj.PinType))
                        {
                            return this.PinDirection == obj.PinDirection;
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
        /// False for null or a non-FbPinDesc object; otherwise the same field checks as the typed
        /// Equals.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc fbPinDesc = this;
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc fbPinDesc2 = obj as global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc;
            if (fbPinDesc2 != null)
            {
                return fbPinDesc.Equals(fbPinDesc2, comp);
            }

            return false;
        }

        /// <summary>
        /// Same checks as the comparer overload: "IN" and "in" are different pins, and two null
        /// names count as equal.
        /// </summary>
        public bool Equals(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (global::System.String.Equals(this.PinName, obj.PinName))
                    {
                        if (global::System.String.Equals(this.PinType, obj.PinType))
                        {
                            return this.PinDirection == obj.PinDirection;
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
        /// Non-pin objects and null give false rather than throwing.
        /// </summary>
        public override bool Equals(object obj)
        {
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc fbPinDesc = obj as global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FbPinDesc;
            if (fbPinDesc != null)
            {
                return this.Equals(fbPinDesc);
            }

            return false;
        }
    }

    /// <summary>
    /// A box spanning a range of columns, with an EnRow, FbType and InstName, and the list of
    /// Fb67Cell that belong to it. Like Fb67Cell, it is compared, hashed and printed by value, with
    /// the cell list included, so two boxes are equal only when their cells match one for one, in
    /// order.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    [Serializable]
    internal sealed class Fb67Box : global::System.IEquatable<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Field 0 and the first ordering key: boxes sort left to right by starting column before
        /// the shared helper breaks ties.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        internal int ColStart
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.BoxColStart;
            }
        }

        /// <summary>
        /// Field 1; the end column, which joins ColStart in equality and hashing but not in the
        /// first step of CompareTo.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        internal int ColEnd
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.BoxColEnd;
            }
        }

        /// <summary>
        /// Field 2; an int row index kept beside the column span and compared as a plain int.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        internal int EnRow
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.BoxEnRow;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        internal string FbType
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.BoxFbType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        internal string InstName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.BoxInstName;
            }
        }

        /// <summary>
        /// Field 5; the cell list is the costliest field, so Equals reaches it last, while
        /// GetHashCode mixes it in first.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell> Cells
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.BoxCells;
            }
        }

        /// <summary>
        /// Stores the six values as given; cells should be a list object rather than null, because
        /// GetHashCode calls a method on it without a null test. DynamicDependency keeps the
        /// members for F# reflection under trimming.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box))]
        internal Fb67Box(int colStart, int colEnd, int enRow, string fbType, string instName, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell> cells)
        {
            this.BoxColStart = colStart;
            this.BoxColEnd = colEnd;
            this.BoxEnRow = enRow;
            this.BoxFbType = fbType;
            this.BoxInstName = instName;
            this.BoxCells = cells;
        }

        /// <summary>
        /// Prints every field by name with the F# "%+A" pattern, including each nested cell and its
        /// pins, so the output can be long for wide boxes.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box>("%+A")).Invoke(this);
        }

        /// <summary>
        /// ColStart decides first; equal starts go to CompareFbBoxGeneric. Example: starts 0 and 4
        /// return -1 without ever touching the cell lists.
        /// </summary>
        public int CompareTo(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int result;
                    int colStart = this.BoxColStart;
                    int colStart2 = obj.BoxColStart;
                    result = ((colStart > colStart2) ? 1 : ((colStart >= colStart2) ? 0 : (-1)));
                    if (result >= 0)
                    {
                        if (result > 0)
                        {
                            return result;
                        }

                        // Only boxes with the same ColStart reach the shared tie-breaker.
                        return global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.CompareFbBoxGeneric(this, obj, null);
                    }

                    return result;
                }

                // A non-null box is greater than null.
                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Throws InvalidCastException for a non-Fb67Box argument.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box)obj);
        }

        /// <summary>
        /// Same ColStart-first ordering; ties use CompareFbBoxWithComparer so nested comparisons
        /// can follow the caller's comparer.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box fb67Box = (global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box)obj;
            if (this != null)
            {
                if ((global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box)obj != null)
                {
                    int colStart = this.BoxColStart;
                    int colStart2 = fb67Box.BoxColStart;
                    int num = ((colStart > colStart2) ? 1 : ((colStart >= colStart2) ? 0 : (-1)));
                    if (num >= 0)
                    {
                        if (num > 0)
                        {
                            return num;
                        }

                        // Comparer-aware tie-breaker for boxes that share a starting column.
                        return global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.CompareFbBoxWithComparer(comp, this, fb67Box, null);
                    }

                    return num;
                }

                return 1;
            }

            // Reached only when this is null: null equals null and is less than any box.
            if ((global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Mixes the cell list first and ColStart last, so every field affects the result; null
        /// strings add 0, but a null cell list would throw.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // The comparer goes down through the list into each Fb67Cell and from there into
                // each pin list.
                num = -1640531527 + ((this.BoxCells.GetHashCode(comp) + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((((this.BoxInstName != null) ? this.BoxInstName.GetHashCode() : 0) + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((((this.BoxFbType != null) ? this.BoxFbType.GetHashCode() : 0) + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((this.BoxEnRow + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((this.BoxColEnd + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((this.BoxColStart + ((num << 6) + (num >> 2))));
                return num;
            }

            return 0;
        }

        /// <summary>
        /// Uses F# generic equality so the result matches the typed Equals path.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the three ints and two strings first; because &amp;&amp; short-circuits, the cell
        /// list, the costly part, is compared only when all of them match.
        /// </summary>
        internal bool Equals(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // The grouping is uneven, but since every term is joined by && the result is
                    // simply all five fields being equal.
                    if (this.BoxColStart == obj.BoxColStart && (this.BoxColEnd == obj.BoxColEnd && (this.BoxEnRow == obj.BoxEnRow && global::System.String.Equals(this.BoxFbType, obj.BoxFbType))) && global::System.String.Equals(this.BoxInstName, obj.BoxInstName))
                    {
                        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell> fSharpList = this.BoxCells;
                        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell> cells = obj.BoxCells;
                        // The list comparison uses the caller's comparer, which reaches each
                        // Fb67Cell's comparer-aware Equals.
                        return fSharpList.Equals(cells, comp);
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// False for null or any non-Fb67Box object, without throwing.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box fb67Box = this;
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box fb67Box2 = obj as global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box;
            if (fb67Box2 != null)
            {
                return fb67Box.Equals(fb67Box2, comp);
            }

            return false;
        }

        /// <summary>
        /// Same field checks as the comparer overload, with the cell lists compared by F# generic
        /// equality.
        /// </summary>
        public bool Equals(global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.BoxColStart == obj.BoxColStart && (this.BoxColEnd == obj.BoxColEnd && (this.BoxEnRow == obj.BoxEnRow && global::System.String.Equals(this.BoxFbType, obj.BoxFbType))) && global::System.String.Equals(this.BoxInstName, obj.BoxInstName))
                    {
                        // Lists of different length, or with any unequal cell at the same index,
                        // make the boxes unequal.
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell>>(this.BoxCells, obj.BoxCells);
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Non-box objects and null give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box fb67Box = obj as global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Box;
            if (fb67Box != null)
            {
                return this.Equals(fb67Box);
            }

            return false;
        }

        /// <summary>
        /// Backing field for ColStart, hidden from the debugger like the other Box* fields so only
        /// the properties show.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int BoxColStart;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int BoxColEnd;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int BoxEnRow;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string BoxFbType;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string BoxInstName;

        /// <summary>
        /// Cell list shared by Cells, Equals, GetHashCode and printing; this type never changes it
        /// after construction.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.Fb67Cell> BoxCells;
    }

    /// <summary>
    /// Function that returns its CoilCondition argument unchanged, usable wherever F# code expects
    /// a mapping function.
    /// </summary>
    [Serializable]
    internal sealed class IdentityMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ir.CoilCondition, global::Melronor.PlcReverse.Ir.CoilCondition>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IdentityMapper()
        {
        }

        /// <summary>
        /// Returns the same object it receives, so a null input comes back as null.
        /// </summary>
        public override global::Melronor.PlcReverse.Ir.CoilCondition Invoke(global::Melronor.PlcReverse.Ir.CoilCondition x)
        {
            return x;
        }

        /// <summary>
        /// Single shared instance; the type keeps no state, so one object serves every caller.
        /// </summary>
        internal static readonly global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.IdentityMapper Instance = new global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.IdentityMapper();
    }

    /// <summary>
    /// Function that wraps its input in Not and passes the result through
    /// CoilConditionModule.simplify.
    /// </summary>
    [Serializable]
    internal sealed class NegateMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ir.CoilCondition, global::Melronor.PlcReverse.Ir.CoilCondition>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NegateMapper()
        {
        }

        public override global::Melronor.PlcReverse.Ir.CoilCondition Invoke(global::Melronor.PlcReverse.Ir.CoilCondition inC)
        {
            // Negation is applied before simplify, so whatever simplify does to a Not node decides
            // the final shape.
            return global::Melronor.PlcReverse.Ir.CoilConditionModule.simplify(global::Melronor.PlcReverse.Ir.CoilCondition.NewNot(inC));
        }

        /// <summary>
        /// Shared stateless instance.
        /// </summary>
        internal static readonly global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.NegateMapper Instance = new global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.NegateMapper();
    }

    /// <summary>
    /// Function that turns a bare variable condition into a rising-edge condition on the same name
    /// and leaves every other shape alone.
    /// </summary>
    [Serializable]
    internal sealed class RisingEdgeMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ir.CoilCondition, global::Melronor.PlcReverse.Ir.CoilCondition>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RisingEdgeMapper()
        {
        }

        /// <summary>
        /// Example: Var with name "X1" becomes Rising "X1", while an And or Not node is returned
        /// unchanged, so an edge is never pushed into nested terms.
        /// </summary>
        public override global::Melronor.PlcReverse.Ir.CoilCondition Invoke(global::Melronor.PlcReverse.Ir.CoilCondition inC)
        {
            // Only the Var case is rewritten; the type test also sends null to the unchanged
            // branch.
            if (inC is global::Melronor.PlcReverse.Ir.CoilCondition.Var)
            {
                global::Melronor.PlcReverse.Ir.CoilCondition.Var var = (global::Melronor.PlcReverse.Ir.CoilCondition.Var)inC;
                return global::Melronor.PlcReverse.Ir.CoilCondition.NewRising(var._name);
            }

            // Non-variable conditions pass through untouched.
            return inC;
        }

        /// <summary>
        /// Shared stateless instance.
        /// </summary>
        internal static readonly global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.RisingEdgeMapper Instance = new global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.RisingEdgeMapper();
    }

    /// <summary>
    /// Mirror of RisingEdgeMapper that produces Falling instead of Rising for a bare variable.
    /// </summary>
    [Serializable]
    internal sealed class FallingEdgeMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ir.CoilCondition, global::Melronor.PlcReverse.Ir.CoilCondition>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal FallingEdgeMapper()
        {
        }

        /// <summary>
        /// Var "X1" becomes Falling "X1"; any other shape, including null, is returned as is.
        /// </summary>
        public override global::Melronor.PlcReverse.Ir.CoilCondition Invoke(global::Melronor.PlcReverse.Ir.CoilCondition inC)
        {
            if (inC is global::Melronor.PlcReverse.Ir.CoilCondition.Var)
            {
                global::Melronor.PlcReverse.Ir.CoilCondition.Var var = (global::Melronor.PlcReverse.Ir.CoilCondition.Var)inC;
                return global::Melronor.PlcReverse.Ir.CoilCondition.NewFalling(var._name);
            }

            return inC;
        }

        /// <summary>
        /// Shared stateless instance.
        /// </summary>
        internal static readonly global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FallingEdgeMapper Instance = new global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.FallingEdgeMapper();
    }

    /// <summary>
    /// Second function that returns its argument unchanged; it behaves the same as IdentityMapper
    /// but is a separate type with its own instance.
    /// </summary>
    [Serializable]
    internal sealed class PassThroughMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Ir.CoilCondition, global::Melronor.PlcReverse.Ir.CoilCondition>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PassThroughMapper()
        {
        }

        /// <summary>
        /// Returns the input object itself.
        /// </summary>
        public override global::Melronor.PlcReverse.Ir.CoilCondition Invoke(global::Melronor.PlcReverse.Ir.CoilCondition x)
        {
            return x;
        }

        /// <summary>
        /// Shared stateless instance.
        /// </summary>
        internal static readonly global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.PassThroughMapper Instance = new global::Melronor.PlcReverse.Ingestion.XgwxDirectParser.PassThroughMapper();
    }
}
