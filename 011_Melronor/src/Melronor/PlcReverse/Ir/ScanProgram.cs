/*
 * Describes one program as a record of a name, an ordered list of Rung entries and a set of
 * referenced variable names. Comparison goes name first by ordinal order, then rungs, then the
 * name set. Equality checks the same three values in that order and stops at the first mismatch,
 * and hashing folds them in reverse. These operations let ScanProgram values sit inside
 * IrProject's program list and take part in that record's comparison, equality and hashing.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ir
{
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [SerializableAttribute]
    public sealed class ScanProgram : IEquatable<ScanProgram>, IComparable<ScanProgram>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string programName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Rung> rungList;

        /// <summary>
        /// An FSharpSet keeps names unique and sorted, so comparing or equating two programs by
        /// this field does not depend on the order names were added.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpSet<string> referencedVars;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Name
        {
            [DebuggerNonUserCode]
            get
            {
                return this.programName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<Rung> Rungs
        {
            [DebuggerNonUserCode]
            get
            {
                return this.rungList;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpSet<string> ReferencedVarNames
        {
            [DebuggerNonUserCode]
            get
            {
                return this.referencedVars;
            }
        }

        /// <summary>
        /// Keeps the three values as passed, with no check between them. A null rung list makes
        /// CompareTo, GetHashCode and the comp overload of Equals throw NullReferenceException.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScanProgram))]
        public ScanProgram(string name, FSharpList<Rung> rungs, FSharpSet<string> referencedVarNames)
        {
            this.programName = name;
            this.rungList = rungs;
            this.referencedVars = referencedVarNames;
        }

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ScanProgram, string>>(
                new PrintfFormat<FSharpFunc<ScanProgram, string>, Unit, string, string, ScanProgram>("%+A")).Invoke(this);

        /// <summary>
        /// Names that differ only by case, such as "Main" and "main", order by name alone, since
        /// ordinal comparison puts "M" (77) before "m" (109). Rungs and then the name set break
        /// ties only when names match exactly.
        /// </summary>
        public int CompareTo(ScanProgram obj)
        {
            if (this == null)
            {
                return obj == null ? 0 : -1;
            }
            if (obj == null)
            {
                return 1;
            }
            IComparer comparer = LanguagePrimitives.GenericComparer;
            int nameOrder = string.CompareOrdinal(this.programName, obj.programName);
            if (nameOrder < 0)
            {
                return nameOrder;
            }
            if (nameOrder > 0)
            {
                return nameOrder;
            }
            comparer = LanguagePrimitives.GenericComparer;
            int rungOrder = this.rungList.CompareTo(obj.rungList, comparer);
            if (rungOrder < 0)
            {
                return rungOrder;
            }
            if (rungOrder > 0)
            {
                return rungOrder;
            }
            // The name set decides last, through F#'s generic comparer, so programs with equal
            // names and rungs order by their referenced names.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, this.referencedVars, obj.referencedVars);
        }

        public int CompareTo(object obj) => this.CompareTo((ScanProgram)obj);

        /// <summary>
        /// Mirrors CompareTo(ScanProgram) but hands comp to the rung list and name set, so a
        /// caller's comparer reaches nested Rung values. Throws InvalidCastException when obj is
        /// not a ScanProgram.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ScanProgram other = (ScanProgram)obj;
            if (this == null)
            {
                return other == null ? 0 : -1;
            }
            if (other == null)
            {
                return 1;
            }
            int nameOrder = string.CompareOrdinal(this.programName, other.programName);
            if (nameOrder < 0)
            {
                return nameOrder;
            }
            if (nameOrder > 0)
            {
                return nameOrder;
            }
            int rungOrder = this.rungList.CompareTo(other.rungList, comp);
            if (rungOrder < 0)
            {
                return rungOrder;
            }
            if (rungOrder > 0)
            {
                return rungOrder;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, this.referencedVars, other.referencedVars);
        }

        public override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Folds the name set, then the rung list, then the name into one value, using the same
        /// shift-and-add step as IrProject. The set and rungs hash through comp; the name uses its
        /// own string hash and contributes 0 when null. Programs equal under Equals feed the same
        /// three fields here, so they produce equal hashes.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            int hash = 0;
            hash = -1640531527 + (((hash << 6) + (hash >> 2)) + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, this.referencedVars));
            hash = -1640531527 + (((hash << 6) + (hash >> 2)) + this.rungList.GetHashCode(comp));
            string name = this.programName;
            int nameHash = name == null ? 0 : name.GetHashCode();
            hash = -1640531527 + (((hash << 6) + (hash >> 2)) + nameHash);
            return hash;
        }

        public override bool Equals(object obj) => this.Equals(obj as ScanProgram);

        public bool Equals(ScanProgram obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            // string.Equals here is ordinal and case-sensitive, so "Main" and "main" are different
            // programs even when rungs and names match.
            if (!string.Equals(this.programName, obj.programName))
            {
                return false;
            }
            if (!this.rungList.Equals((object)obj.rungList, comp))
            {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, this.referencedVars, obj.referencedVars);
        }

        public bool Equals(object obj, IEqualityComparer comp) => this.Equals(obj as ScanProgram, comp);

        /// <summary>
        /// Backs IEquatable and Equals(object). Nested values use F#'s equivalence-relation generic
        /// equality instead of a supplied comparer, still checking name, rungs and name set in that
        /// order.
        /// </summary>
        public bool Equals(ScanProgram obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            if (!string.Equals(this.programName, obj.programName))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Rung>>(this.rungList, obj.rungList))
            {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(this.referencedVars, obj.referencedVars);
        }
    }
}
