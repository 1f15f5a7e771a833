/*
 * Holds an immutable F# record for one I/O entry: an integer slot, a module name, a head device
 * name, a points count, a used count and a list of label strings. Ordering compares Slot
 * numerically and Module ordinally, then hands the rest of the decision to
 * AddressValidation.RowComparers. Equality and hashing, by contrast, are worked out here over all
 * six fields. The plain IEquatable route uses F# ER equality for the label list, while the
 * IStructuralEquatable route passes a supplied comparer through to it. Nothing checks how Points,
 * Used and the number of labels relate.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcVendors.MitsubishiGxw3
{
    /// <summary>
    /// Marked as an F# record, so structural printing and helpers see the six fields in Field order
    /// 0 to 5.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class IqrIoModule : global::System.IEquatable<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Slot, the first and most significant sort key, compared as a plain integer.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int slotNumber;
        /// <summary>
        /// Module name, the second sort key. It is compared ordinally, and that comparison result
        /// is handed on to RowComparers.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string moduleName;
        /// <summary>
        /// Head device name. It takes part in equality and hashing, but CompareTo does not compare
        /// it directly before the hand-off to RowComparers.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string headDeviceName;
        /// <summary>
        /// Points and Used (next field) are plain integers with no range checks; negative values
        /// are stored as given.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int pointCount;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int usedCount;
        /// <summary>
        /// Label list. It is the last field checked in equality and the first one mixed into the
        /// hash.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<string> labelList;
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public int Slot
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.slotNumber;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Module
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.moduleName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string HeadDevice
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.headDeviceName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public int Points
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.pointCount;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public int Used
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.usedCount;
            }
        }

        /// <summary>
        /// Returns the stored F# list, which cannot be changed through this reference.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public global::Microsoft.FSharp.Collections.FSharpList<string> Labels
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.labelList;
            }
        }

        /// <summary>
        /// Stores the six arguments with no checks. The labels argument must not be null, because
        /// GetHashCode(comp) and Equals(obj, comp) call methods on it.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule))]
        public IqrIoModule(int slot, string module, string headDevice, int points, int used, global::Microsoft.FSharp.Collections.FSharpList<string> labels)
        {
            this.slotNumber = slot;
            this.moduleName = module;
            this.headDeviceName = headDevice;
            this.pointCount = points;
            this.usedCount = used;
            this.labelList = labels;
        }

        /// <summary>
        /// Prints the record with F# "%+A" formatting, which lists each field by name.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by Slot, then by Module. A negative Module result returns at once.
        /// Otherwise the Module result and both records go to RowComparers.CompareIoModules, and
        /// its answer is returned. A null argument gives 1.
        /// </summary>
        public int CompareTo(global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    global::System.Collections.IComparer instance = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int num2 = this.slotNumber;
                    int num3 = obj.slotNumber;
                    // Turns the integer comparison into -1, 0 or 1 without subtracting the slots,
                    // so extreme slot values cannot overflow. For example, slots 3 and 5 give 0 -
                    // 1 = -1, and slots 5 and 3 give 1 - 0 = 1.
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0) return num;
                    if (num > 0) return num;

                    instance = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // Ordinal comparison, so the result can be any negative or positive number,
                    // not just -1 or 1. For example, "X1" against "X2" gives a negative value.
                    int num4 = global::System.String.CompareOrdinal(this.moduleName, obj.moduleName);
                    // Only the negative case returns here. A zero and a positive result both reach
                    // the helper, with num4 passed as its third argument.
                    if (num4 < 0) return num4;

                    return global::AddressValidation.RowComparers.CompareIoModules(this, obj, num4, null);
                }

                return 1;
            }
            if (obj != null) return -1;
            return 0;
        }

        public int CompareTo(object obj)
        {
            // Casts without a type check; an argument of any other type throws
            // InvalidCastException.
            return this.CompareTo((global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule)obj);
        }

        /// <summary>
        /// Makes the same Slot and Module steps as the typed overload, then hands the supplied
        /// comparer, both records and the Module result to
        /// RowComparers.CompareIoModulesWithComparer.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            var obj2 = (global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule)obj;
            if (this != null)
            {
                if ((global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule)obj != null)
                {
                    int num;
                    int num2 = this.slotNumber;
                    int num3 = obj2.slotNumber;
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0) return num;
                    if (num > 0) return num;

                    int num4 = global::System.String.CompareOrdinal(this.moduleName, obj2.moduleName);
                    if (num4 < 0) return num4;

                    // This overload passes comp on, whereas the typed overload calls
                    // CompareIoModules with no comparer argument.
                    return global::AddressValidation.RowComparers.CompareIoModulesWithComparer(comp, this, obj2, num4, null);
                }

                return 1;
            }
            if ((global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule)obj != null) return -1;
            return 0;
        }

        /// <summary>
        /// Mixes fields in reverse declaration order: Labels, Used, Points, HeadDevice, Module,
        /// then Slot. Each step adds a fixed constant, the field's hash and (num &lt;&lt; 6) + (num
        /// &gt;&gt; 2) of the running value. Because of this running mix, moving a value to a
        /// different field changes the hash.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // The label list is hashed with the supplied comparer, so each label's hash feeds
                // in.
                num = -1640531527 + (this.labelList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // Integers enter as their own value. For example, Used = 4 adds 4, plus the
                // constant and the shift mix of the running total.
                num = -1640531527 + (this.usedCount + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.pointCount + ((num << 6) + (num >> 2)));
                // A null string adds 0 instead of throwing; the Module step on the next line
                // follows the same rule.
                num = -1640531527 + (((this.headDeviceName != null) ? this.headDeviceName.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((this.moduleName != null) ? this.moduleName.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.slotNumber + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so the parameterless hash agrees with the
        /// structural Equals.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares Slot, Module, HeadDevice, Points, Used and then Labels, returning false at the
        /// first mismatch. Strings compare ordinally through String.Equals, and the labels use the
        /// supplied comparer.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.slotNumber == obj.slotNumber)
                    {
                        if (global::System.String.Equals(this.moduleName, obj.moduleName))
                        {
                            if (global::System.String.Equals(this.headDeviceName, obj.headDeviceName))
                            {
                                if (this.pointCount == obj.pointCount)
                                {
                                    if (this.usedCount == obj.usedCount)
                                    {
                                        var x = this.labelList;
                                        var y = obj.labelList;
                                        // The F# list compares element by element in order, so
                                        // ["A"; "B"] and ["B"; "A"] are not equal.
                                        return x.Equals((object)y, comp);
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }

                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Any argument that is not an IqrIoModule, including null, gives false rather than an
        /// exception.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            var a = this;
            global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule b = obj as global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule;
            if (b != null)
            {
                return a.Equals(b, comp);
            }
            return false;
        }

        /// <summary>
        /// Makes the same field checks as the comparer overload, but compares the labels with F# ER
        /// equality instead of a supplied comparer.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.slotNumber == obj.slotNumber)
                    {
                        if (global::System.String.Equals(this.moduleName, obj.moduleName))
                        {
                            if (global::System.String.Equals(this.headDeviceName, obj.headDeviceName))
                            {
                                if (this.pointCount == obj.pointCount)
                                {
                                    if (this.usedCount == obj.usedCount)
                                    {
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(this.labelList, obj.labelList);
                                    }
                                }
                            }
                        }
                    }

                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Sends Object.Equals through the typed overload, so both give the same answer; null or
        /// another type gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule a = obj as global::Melronor.Export.PlcVendors.MitsubishiGxw3.IqrIoModule;
            if (a != null)
            {
                return this.Equals(a);
            }
            return false;
        }
    }
}
