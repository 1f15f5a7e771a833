/*
 * Defines three record types: an admission (binding id, entry work id, root id, previous exec id),
 * a retirement (binding id, terminal work id, root id, terminal exec id), and a plan that groups a
 * list of admissions, a list of retirements and a set of requested start strings. Each type keeps
 * its constructor arguments in internal fields and exposes them through get-only properties. Each
 * type also implements equality, ordering and hashing that walk the fields in declaration order.
 * The plan delegates to the element types' own members through the F# list and set structural
 * interfaces, so the three types' comparison rules stack. ToString renders each record through F#
 * "%+A" formatting.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// Record of four values. Equality and ordering both consider every field, in the order
    /// BindingId, EntryWorkId, RootId, PreviousExecId, so two admissions are equal exactly when
    /// their CompareTo returns 0.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsProductionAdmission : IEquatable<SilsProductionAdmission>, global::System.Collections.IStructuralEquatable, IComparable<SilsProductionAdmission>, IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Backing field for BindingId. It is internal, so CompareTo, Equals and GetHashCode read
        /// it directly instead of going through the property. The attribute hides it from the
        /// debugger's variable view, so only the property shows there.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string admittedBindingId;

        /// <summary>
        /// The CompilationMapping index gives this property's position among the record fields (0
        /// here, up to 3 for PreviousExecId). F# reflection and printing rely on that position, so
        /// it must stay in step with the field order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string BindingId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return admittedBindingId;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string entryWorkIdValue;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string EntryWorkId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return entryWorkIdValue;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int rootIdValue;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public int RootId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return rootIdValue;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int previousExecIdValue;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public int PreviousExecId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return previousExecIdValue;
            }
        }

        /// <summary>
        /// DynamicDependency keeps every field and property of this type alive under trimming.
        /// Reflection-based printing such as ToString's "%+A" needs those members at run time.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(SilsProductionAdmission))]
        public SilsProductionAdmission(string bindingId, string entryWorkId, int rootId, int previousExecId)
        {
            // Arguments are stored exactly as given, with no validation. Null strings are
            // accepted; the comparison, equality and hash members below all handle a null string
            // field.
            this.admittedBindingId = bindingId;
            this.entryWorkIdValue = entryWorkId;
            this.rootIdValue = rootId;
            this.previousExecIdValue = previousExecId;
        }

        public override string ToString()
        {
            // "%+A" prints the record with its field names, using F# structured formatting on the
            // whole instance.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<SilsProductionAdmission, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SilsProductionAdmission, string>, global::Microsoft.FSharp.Core.Unit, string, string, SilsProductionAdmission>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsProductionAdmission obj)
        {
            if (this == null)
            {
                return obj == null ? 0 : -1;
            }
            // A null argument sorts before any instance, so this returns 1 and the instance is
            // greater.
            if (obj == null)
            {
                return 1;
            }
            // Ordinal comparison orders by UTF-16 code units and ignores culture. For example, "B"
            // sorts before "a" because 66 < 97. A null string sorts before any non-null string.
            int result = string.CompareOrdinal(this.admittedBindingId, obj.admittedBindingId);
            if (result != 0)
            {
                return result;
            }
            // EntryWorkId is consulted only when the binding ids are ordinally identical.
            result = string.CompareOrdinal(this.entryWorkIdValue, obj.entryWorkIdValue);
            if (result != 0)
            {
                return result;
            }
            // Int32.CompareTo returns only the sign and never subtracts, so int.MinValue against 1
            // gives -1 with no overflow.
            result = this.rootIdValue.CompareTo(obj.rootIdValue);
            if (result != 0)
            {
                return result;
            }
            // The last key decides only when all three earlier fields are equal. For example, (b,
            // w, 5, 2) sorts before (b, w, 5, 7).
            return this.previousExecIdValue.CompareTo(obj.previousExecIdValue);
        }
        
        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is some other type. A null obj casts
            // to null and then gets 1 from the typed overload.
            return this.CompareTo((SilsProductionAdmission)obj);
        }
        
        /// <summary>
        /// Produces the same ordering as the typed CompareTo, comparing the four fields directly in
        /// the same order.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast fails for non-admission objects before any comparison is made.
            var other = (SilsProductionAdmission)obj;
            if (this == null)
            {
                return other == null ? 0 : -1;
            }
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(this.admittedBindingId, other.admittedBindingId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(this.entryWorkIdValue, other.entryWorkIdValue);
            if (result != 0)
            {
                return result;
            }
            result = this.rootIdValue.CompareTo(other.rootIdValue);
            if (result != 0)
            {
                return result;
            }
            return this.previousExecIdValue.CompareTo(other.previousExecIdValue);
        }
        
        /// <summary>
        /// Folds the four fields into one int, starting from the last declared field. Each step
        /// computes hash = -1640531527 + (field + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)). Example:
        /// with PreviousExecId = 1, the first step turns 0 into -1640531526, and that result is
        /// shifted into the next step.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // The shifts mix the previous hash into the next field's contribution, so the same
                // values in different fields give different hashes.
                hash = -1640531527 + (this.previousExecIdValue + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (this.rootIdValue + ((hash << 6) + (hash >> 2)));
                // A null string field contributes 0. String hash codes are randomized per process
                // on .NET Core, so these hashes should not be stored or compared across runs.
                hash = -1640531527 + ((this.entryWorkIdValue != null ? this.entryWorkIdValue.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((this.admittedBindingId != null ? this.admittedBindingId.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }
        
        public override sealed int GetHashCode()
        {
            // The parameterless hash routes through the comparer overload with F#'s generic
            // equality comparer, so both hashes agree for the same instance.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        
        /// <summary>
        /// Equal records have equal hashes because the same four fields feed both this method and
        /// GetHashCode. string.Equals is ordinal, which matches the CompareOrdinal ordering used by
        /// CompareTo.
        /// </summary>
        public bool Equals(SilsProductionAdmission obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            return string.Equals(this.admittedBindingId, obj.admittedBindingId)
                && string.Equals(this.entryWorkIdValue, obj.entryWorkIdValue)
                && this.rootIdValue == obj.rootIdValue
                && this.previousExecIdValue == obj.previousExecIdValue;
        }
        
        /// <summary>
        /// Any object that is not an admission, including null, is reported as unequal.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is SilsProductionAdmission other)
            {
                return this.Equals(other, comp);
            }
            return false;
        }
        
        /// <summary>
        /// Same rules as the comparer overload: null only equals null, and all four fields must
        /// match. The fields are checked left to right and stop at the first mismatch.
        /// </summary>
        public bool Equals(SilsProductionAdmission obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            return string.Equals(this.admittedBindingId, obj.admittedBindingId)
                && string.Equals(this.entryWorkIdValue, obj.entryWorkIdValue)
                && this.rootIdValue == obj.rootIdValue
                && this.previousExecIdValue == obj.previousExecIdValue;
        }
        
        /// <summary>
        /// This override lets collections and object-typed callers reach the typed field-by-field
        /// equality.
        /// </summary>
        public override sealed bool Equals(object obj)
        {
            if (obj is SilsProductionAdmission other)
            {
                return this.Equals(other);
            }
            return false;
        }
    }
    
    /// <summary>
    /// Record of four values for a retirement, mirroring the admission layout. Ordering and
    /// equality use BindingId, TerminalWorkId, RootId and TerminalExecId in that order.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsProductionRetirement : IEquatable<SilsProductionRetirement>, global::System.Collections.IStructuralEquatable, IComparable<SilsProductionRetirement>, IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Backing field for BindingId, read directly by the comparison and hashing members below.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string retiredBindingId;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string BindingId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return retiredBindingId;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string terminalWorkIdValue;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string TerminalWorkId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return terminalWorkIdValue;
            }
        }

        /// <summary>
        /// Backing field for RootId; it is the third ordering key after the two ids.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int retiredRootIdValue;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public int RootId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return retiredRootIdValue;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int terminalExecIdValue;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public int TerminalExecId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return terminalExecIdValue;
            }
        }

        /// <summary>
        /// Keeps fields and properties alive under trimming so reflection-based "%+A" printing can
        /// find them.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(SilsProductionRetirement))]
        public SilsProductionRetirement(string bindingId, string terminalWorkId, int rootId, int terminalExecId)
        {
            // Stores the arguments unchanged. Null strings are allowed and are handled by the
            // comparison and hash code.
            this.retiredBindingId = bindingId;
            this.terminalWorkIdValue = terminalWorkId;
            this.retiredRootIdValue = rootId;
            this.terminalExecIdValue = terminalExecId;
        }

        public override string ToString()
        {
            // Prints the record with field names through F# "%+A" formatting.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<SilsProductionRetirement, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SilsProductionRetirement, string>, global::Microsoft.FSharp.Core.Unit, string, string, SilsProductionRetirement>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsProductionRetirement obj)
        {
            if (this == null)
            {
                return obj == null ? 0 : -1;
            }
            // A non-null retirement compares greater than null.
            if (obj == null)
            {
                return 1;
            }
            // Ordinal, culture-independent string comparison. A null binding id sorts before any
            // non-null one.
            int result = string.CompareOrdinal(this.retiredBindingId, obj.retiredBindingId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(this.terminalWorkIdValue, obj.terminalWorkIdValue);
            if (result != 0)
            {
                return result;
            }
            // RootId breaks ties only when both string fields match ordinally. Int32.CompareTo
            // avoids overflow at the extremes.
            result = this.retiredRootIdValue.CompareTo(obj.retiredRootIdValue);
            if (result != 0)
            {
                return result;
            }
            // TerminalExecId is the final tie-breaker. Equal results on all four keys mean the two
            // retirements are equal under Equals too.
            return this.terminalExecIdValue.CompareTo(obj.terminalExecIdValue);
        }
        
        public int CompareTo(object obj)
        {
            // Casting throws for objects of other types, while null becomes a null retirement and
            // yields 1.
            return this.CompareTo((SilsProductionRetirement)obj);
        }
        
        /// <summary>
        /// Applies the same field order as the typed overload, so sorting through either interface
        /// gives the same sequence.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            var other = (SilsProductionRetirement)obj;
            if (this == null)
            {
                return other == null ? 0 : -1;
            }
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(this.retiredBindingId, other.retiredBindingId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(this.terminalWorkIdValue, other.terminalWorkIdValue);
            if (result != 0)
            {
                return result;
            }
            result = this.retiredRootIdValue.CompareTo(other.retiredRootIdValue);
            if (result != 0)
            {
                return result;
            }
            return this.terminalExecIdValue.CompareTo(other.terminalExecIdValue);
        }
        
        /// <summary>
        /// Same fold as the admission hash, starting from TerminalExecId and ending with BindingId.
        /// A null string field contributes 0.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                hash = -1640531527 + (this.terminalExecIdValue + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (this.retiredRootIdValue + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((this.terminalWorkIdValue != null ? this.terminalWorkIdValue.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((this.retiredBindingId != null ? this.retiredBindingId.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }
        
        public override sealed int GetHashCode()
        {
            // Delegates to the comparer overload with the F# generic equality comparer.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        
        /// <summary>
        /// Field-by-field ordinal equality, consistent with the ordinal ordering in CompareTo.
        /// </summary>
        public bool Equals(SilsProductionRetirement obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            return string.Equals(this.retiredBindingId, obj.retiredBindingId)
                && string.Equals(this.terminalWorkIdValue, obj.terminalWorkIdValue)
                && this.retiredRootIdValue == obj.retiredRootIdValue
                && this.terminalExecIdValue == obj.terminalExecIdValue;
        }
        
        /// <summary>
        /// Null or a non-retirement object is never equal.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is SilsProductionRetirement other)
            {
                return this.Equals(other, comp);
            }
            return false;
        }
        
        public bool Equals(SilsProductionRetirement obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            return string.Equals(this.retiredBindingId, obj.retiredBindingId)
                && string.Equals(this.terminalWorkIdValue, obj.terminalWorkIdValue)
                && this.retiredRootIdValue == obj.retiredRootIdValue
                && this.terminalExecIdValue == obj.terminalExecIdValue;
        }
        
        /// <summary>
        /// Object-level equality for collections and untyped callers, routed to the typed overload.
        /// </summary>
        public override sealed bool Equals(object obj)
        {
            if (obj is SilsProductionRetirement other)
            {
                return this.Equals(other);
            }
            return false;
        }
    }
    
    /// <summary>
    /// Plan grouping admissions, retirements and requested starts. Equality, ordering and hashing
    /// combine the three members in order: admissions, then retirements, then starts.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsProductionB0Plan : IEquatable<SilsProductionB0Plan>, global::System.Collections.IStructuralEquatable, IComparable<SilsProductionB0Plan>, IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Ordered list of admissions. List order matters for equality and comparison, so the same
        /// admissions in a different order form a different plan.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<SilsProductionAdmission> admissionList;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public FSharpList<SilsProductionAdmission> Admissions
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return admissionList;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<SilsProductionRetirement> retirementList;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public FSharpList<SilsProductionRetirement> Retirements
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return retirementList;
            }
        }

        /// <summary>
        /// F# sets keep their elements sorted and unique. Two plans that request the same starts
        /// therefore match here however the sets were built, and duplicate names collapse to one.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(
            global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpSet<string> requestedStartSet;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public FSharpSet<string> RequestedStarts
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return requestedStartSet;
            }
        }

        /// <summary>
        /// Trimming hint that keeps the record's fields and properties for reflection-based
        /// printing.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(SilsProductionB0Plan))]
        public SilsProductionB0Plan(FSharpList<SilsProductionAdmission> admissions, FSharpList<SilsProductionRetirement> retirements, FSharpSet<string> requestedStarts)
        {
            // Stores the three collections as given. Comparison, equality and hashing cast them to
            // structural interfaces, so they need to be non-null when those members run.
            this.admissionList = admissions;
            this.retirementList = retirements;
            this.requestedStartSet = requestedStarts;
        }

        public override string ToString()
        {
            // "%+A" prints field names and the nested lists and set, including each admission and
            // retirement.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<SilsProductionB0Plan, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SilsProductionB0Plan, string>, global::Microsoft.FSharp.Core.Unit, string, string, SilsProductionB0Plan>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsProductionB0Plan obj)
        {
            if (this == null)
            {
                return obj == null ? 0 : -1;
            }
            if (obj == null)
            {
                return 1;
            }
            // GenericComparer makes list comparison call each element's own CompareTo, so
            // admissions and retirements sort by their four-field rules.
            global::System.Collections.IComparer comparer = LanguagePrimitives.GenericComparer;
            // F# lists compare lexicographically, element by element. A shorter list that is a
            // prefix of a longer one sorts first; for example, [a] is less than [a; b].
            int result = ((global::System.Collections.IStructuralComparable)this.admissionList).CompareTo(obj.admissionList, comparer);
            if (result != 0)
            {
                return result;
            }
            // Retirements are compared only when both admission lists are equal under that
            // ordering.
            result = ((global::System.Collections.IStructuralComparable)this.retirementList).CompareTo(obj.retirementList, comparer);
            if (result != 0)
            {
                return result;
            }
            // The requested-start sets are the last key. Strings inside them compare through the
            // generic comparer.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comparer, this.requestedStartSet, obj.requestedStartSet);
        }
        
        public int CompareTo(object obj)
        {
            // Casting throws for other types, and null goes through the typed overload's null
            // branch.
            return this.CompareTo((SilsProductionB0Plan)obj);
        }
        
        /// <summary>
        /// Same three-step ordering as the typed overload, but the caller's comparer is passed down
        /// to the lists and the set.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            var other = (SilsProductionB0Plan)obj;
            if (this == null)
            {
                return other == null ? 0 : -1;
            }
            if (other == null)
            {
                return 1;
            }
            int result = ((global::System.Collections.IStructuralComparable)this.admissionList).CompareTo(other.admissionList, comp);
            if (result != 0)
            {
                return result;
            }
            result = ((global::System.Collections.IStructuralComparable)this.retirementList).CompareTo(other.retirementList, comp);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, this.requestedStartSet, other.requestedStartSet);
        }
        
        /// <summary>
        /// Combines the three member hashes in reverse declaration order (starts, retirements,
        /// admissions) with the same shift-and-add step used by the element types.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // The set hash goes through F# generic hashing with the caller's comparer, so it
                // reflects the set's contents.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, this.requestedStartSet) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (((global::System.Collections.IStructuralEquatable)this.retirementList).GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                // The admission list hash comes last. Reordering admissions changes the plan's
                // hash, matching order-sensitive equality.
                hash = -1640531527 + (((global::System.Collections.IStructuralEquatable)this.admissionList).GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }
        
        public override sealed int GetHashCode()
        {
            // Uses the F# generic equality comparer, matching the comparer the structural equality
            // relies on.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        
        public bool Equals(SilsProductionB0Plan obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            // Admissions are checked first, and the comparison stops as soon as any member
            // differs.
            if (((global::System.Collections.IStructuralEquatable)this.admissionList).Equals(obj.admissionList, comp))
            {
                // The set comparison runs only after both lists match, and it compares the sets by
                // content.
                return ((global::System.Collections.IStructuralEquatable)this.retirementList).Equals(obj.retirementList, comp)
                    ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, this.requestedStartSet, obj.requestedStartSet)
                    : false;
            }
            return false;
        }
        
        /// <summary>
        /// Null or a non-plan object is never equal to a plan.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is SilsProductionB0Plan other)
            {
                return this.Equals(other, comp);
            }
            return false;
        }
        
        public bool Equals(SilsProductionB0Plan obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            // F# structural equality compares the lists element by element through each element's
            // Equals. Equal plans need the same admissions in the same order.
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SilsProductionAdmission>>(this.admissionList, obj.admissionList))
            {
                // The retirement lists must match element by element in order before the start
                // sets are compared.
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SilsProductionRetirement>>(this.retirementList, obj.retirementList)
                    ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(this.requestedStartSet, obj.requestedStartSet)
                    : false;
            }
            return false;
        }
        
        /// <summary>
        /// Object-level entry point that forwards plans to the typed structural equality.
        /// </summary>
        public override sealed bool Equals(object obj)
        {
            if (obj is SilsProductionB0Plan other)
            {
                return this.Equals(other);
            }
            return false;
        }
    }
}
