/*
 * Holds an immutable triple of strings (kind, item, mapped steps) and gives it value semantics, so
 * rows with the same three strings are equal, hash alike and compare as zero. Ordering compares
 * the fields in declared order with ordinal string comparison. Hashing folds them in reverse order
 * through MixHash. The overloads that take an IComparer or IEqualityComparer route to the plain
 * CompareTo and Equals, so a comparer passed in has no effect on the result.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia
{
    /// <summary>
    /// The SOP coverage row: the per-coverage-kind mapped-step carrier of
    /// three strings. Carries value Equals/CompareTo/GetHashCode via
    /// structural equality, not reference identity.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SopCoverageRow : IEquatable<SopCoverageRow>, global::System.Collections.IStructuralEquatable, IComparable<SopCoverageRow>, IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// First key in CompareTo and the last value folded into the hash; null is allowed and
        /// sorts before any non-null string.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string kind;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string item;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string mappedSteps;
        /// <summary>
        /// Stores the three strings as given, with no null or empty checks; DynamicDependency keeps
        /// this type's fields and properties for trimming tools.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields, typeof(SopCoverageRow))]
        public SopCoverageRow(string kind, string item, string mappedSteps)
        {
            this.kind = kind;
            this.item = item;
            this.mappedSteps = mappedSteps;
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Kind
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return kind; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Item
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return item; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string MappedSteps
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return mappedSteps; }
        }

        public override string ToString()
        {
            // The F# %+A pattern prints the record with its field names and values.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SopCoverageRow, string>>(
                new PrintfFormat<FSharpFunc<SopCoverageRow, string>, Unit, string, string, SopCoverageRow>("%+A")).Invoke(this);
        }

        public int CompareTo(SopCoverageRow obj)
        {
            // Any row sorts after null.
            if (obj == null)
            {
                return 1;
            }
            // Ordinal comparison orders by UTF-16 code units, so "B" sorts before "a"; the next
            // field is consulted only on a tie.
            int result = string.CompareOrdinal(kind, obj.kind);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(item, obj.item);
            if (result != 0)
            {
                return result;
            }
            return string.CompareOrdinal(mappedSteps, obj.mappedSteps);
        }

        public int CompareTo(object obj)
        {
            // A null object casts to null and returns 1, while an object of another type makes the
            // cast throw InvalidCastException.
            return CompareTo((SopCoverageRow)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The comparer is unused; the result equals the typed CompareTo.
            return CompareTo((SopCoverageRow)obj);
        }

        private static int MixHash(int hash, string value)
        {
            // A null string contributes 0, and the result adds the constant, the value hash, hash
            // shifted left 6 and hash shifted right 2. Example: from hash 0 with a null value the
            // result is -1640531527.
            int valueHash = value == null ? 0 : value.GetHashCode();
            return -1640531527 + (valueHash + ((hash << 6) + (hash >> 2)));
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Each field hashed here also takes part in Equals with the same ordinal equality, so
            // equal rows always hash alike.
            hash = MixHash(hash, mappedSteps);
            hash = MixHash(hash, item);
            hash = MixHash(hash, kind);
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SopCoverageRow obj, IEqualityComparer comp)
        {
            return Equals(obj);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SopCoverageRow other = obj as SopCoverageRow;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(SopCoverageRow obj)
        {
            if (obj == null)
            {
                return false;
            }
            // string.Equals is ordinal and case-sensitive, and two null fields count as equal.
            return string.Equals(kind, obj.kind)
                && string.Equals(item, obj.item)
                && string.Equals(mappedSteps, obj.mappedSteps);
        }

        public override bool Equals(object obj)
        {
            SopCoverageRow other = obj as SopCoverageRow;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
