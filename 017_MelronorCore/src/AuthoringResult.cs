/*
 * Holds the outcome of an authoring pass as an immutable record: a project name, a source hash, a
 * verification string, arrays of diagnostics, systems, works, edges, token fields and products,
 * and two string lists. Structural equality, ordering and hashing all walk the same eleven fields
 * through shared private helpers. Equality and comparison go field by field in declaration order
 * and stop at the first difference. Hashing folds the same fields in reverse order through
 * Combine.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    /// <summary>
    /// The CompilationMapping attribute marks this class as an F# record type, so F# code treats it
    /// like any other record.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AuthoringResult : IEquatable<AuthoringResult>, IStructuralEquatable, IComparable<AuthoringResult>, IComparable, IStructuralComparable
    {
        internal string _projectName;
        internal string _sourceHash;
        internal AuthoringDiagnostic[] _diagnostics;
        internal AuthoringSystem[] _systems;
        internal AuthoringWork[] _works;
        internal AuthoringEdge[] _edges;
        internal AuthoringTokenField[] _tokenFields;
        internal AuthoringProduct[] _products;
        internal string _verification;
        internal string[] _validationScope;
        internal string[] _simulationUnsupported;

        /// <summary>
        /// Arrays are stored by reference, not copied, so a caller that later mutates an array it
        /// passed in also changes this record's contents, equality and hash.
        /// </summary>
        public AuthoringResult(string projectName, string sourceHash, AuthoringDiagnostic[] diagnostics, AuthoringSystem[] systems, AuthoringWork[] works, AuthoringEdge[] edges, AuthoringTokenField[] tokenFields, AuthoringProduct[] products, string verification, string[] validationScope, string[] simulationUnsupported)
        {
            _projectName = projectName;
            _sourceHash = sourceHash;
            _diagnostics = diagnostics;
            _systems = systems;
            _works = works;
            _edges = edges;
            _tokenFields = tokenFields;
            _products = products;
            _verification = verification;
            _validationScope = validationScope;
            _simulationUnsupported = simulationUnsupported;
        }

        /// <summary>
        /// Each getter returns the stored array itself, so callers can change its elements through
        /// it.
        /// </summary>
        public string projectName => _projectName;
        public string sourceHash => _sourceHash;
        public AuthoringDiagnostic[] diagnostics => _diagnostics;
        public AuthoringSystem[] systems => _systems;
        public AuthoringWork[] works => _works;
        public AuthoringEdge[] edges => _edges;
        public AuthoringTokenField[] tokenFields => _tokenFields;
        public AuthoringProduct[] products => _products;
        public string verification => _verification;
        public string[] validationScope => _validationScope;
        public string[] simulationUnsupported => _simulationUnsupported;

        public override string ToString()
        {
            // "%+A" is F# structured formatting, which prints the record with all its fields,
            // including nested array contents.
            var format = new PrintfFormat<FSharpFunc<AuthoringResult, string>, Unit, string, string, AuthoringResult>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString(format).Invoke(this);
        }

        /// <summary>
        /// A null argument sorts before any instance, so this returns 1; otherwise it uses the F#
        /// generic comparer for array elements.
        /// </summary>
        public int CompareTo(AuthoringResult obj)
        {
            if (obj == null)
            {
                return 1;
            }
            return CompareFields(obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// A non-null argument that is not an AuthoringResult throws InvalidCastException from the
        /// cast; a null argument reaches the null check and returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((AuthoringResult)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (AuthoringResult)obj;
            if (other == null)
            {
                return 1;
            }
            return CompareFields(other, comp);
        }

        /// <summary>
        /// Fields are folded in reverse declaration order starting from 0; strings use their own
        /// GetHashCode, while array elements use comp.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = Combine(hash, HashArray(_simulationUnsupported, comp));
            hash = Combine(hash, HashArray(_validationScope, comp));
            hash = Combine(hash, HashString(_verification));
            hash = Combine(hash, HashArray(_products, comp));
            hash = Combine(hash, HashArray(_tokenFields, comp));
            hash = Combine(hash, HashArray(_edges, comp));
            hash = Combine(hash, HashArray(_works, comp));
            hash = Combine(hash, HashArray(_systems, comp));
            hash = Combine(hash, HashArray(_diagnostics, comp));
            hash = Combine(hash, HashString(_sourceHash));
            hash = Combine(hash, HashString(_projectName));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two records are equal only when EqualFields finds every field equal under comp.
        /// </summary>
        public bool Equals(AuthoringResult obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return EqualFields(obj, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as AuthoringResult;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// This overload uses the ER equality comparer, whereas GetHashCode() uses the plain
        /// generic equality comparer.
        /// </summary>
        public bool Equals(AuthoringResult obj)
        {
            if (obj == null)
            {
                return false;
            }
            return EqualFields(obj, LanguagePrimitives.GenericEqualityERComparer);
        }

        public override bool Equals(object obj)
        {
            var other = obj as AuthoringResult;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// The three string fields always use ordinal comparison and ignore comp; only array
        /// elements go through comp.
        /// </summary>
        private int CompareFields(AuthoringResult other, IComparer comp)
        {
            int result = string.CompareOrdinal(_projectName, other._projectName);
            if (result != 0) return result;
            result = string.CompareOrdinal(_sourceHash, other._sourceHash);
            if (result != 0) return result;
            result = CompareArrays(_diagnostics, other._diagnostics, comp);
            if (result != 0) return result;
            result = CompareArrays(_systems, other._systems, comp);
            if (result != 0) return result;
            result = CompareArrays(_works, other._works, comp);
            if (result != 0) return result;
            result = CompareArrays(_edges, other._edges, comp);
            if (result != 0) return result;
            result = CompareArrays(_tokenFields, other._tokenFields, comp);
            if (result != 0) return result;
            result = CompareArrays(_products, other._products, comp);
            if (result != 0) return result;
            result = string.CompareOrdinal(_verification, other._verification);
            if (result != 0) return result;
            result = CompareArrays(_validationScope, other._validationScope, comp);
            if (result != 0) return result;
            return CompareArrays(_simulationUnsupported, other._simulationUnsupported, comp);
        }

        /// <summary>
        /// String fields use ordinal string.Equals; null equals only null.
        /// </summary>
        private bool EqualFields(AuthoringResult other, IEqualityComparer comp)
        {
            return string.Equals(_projectName, other._projectName)
                && string.Equals(_sourceHash, other._sourceHash)
                && EqualArrays(_diagnostics, other._diagnostics, comp)
                && EqualArrays(_systems, other._systems, comp)
                && EqualArrays(_works, other._works, comp)
                && EqualArrays(_edges, other._edges, comp)
                && EqualArrays(_tokenFields, other._tokenFields, comp)
                && EqualArrays(_products, other._products, comp)
                && string.Equals(_verification, other._verification)
                && EqualArrays(_validationScope, other._validationScope, comp)
                && EqualArrays(_simulationUnsupported, other._simulationUnsupported, comp);
        }

        /// <summary>
        /// Null sorts before non-null, and a shorter array sorts before a longer one whatever its
        /// elements hold, e.g. ["z"] against ["a","b"] gives -1.
        /// </summary>
        private static int CompareArrays<T>(T[] left, T[] right, IComparer comp)
        {
            if (ReferenceEquals(left, right)) return 0;
            if (left == null) return -1;
            if (right == null) return 1;
            // Lengths are checked before any element, so elements are compared only between arrays
            // of the same length.
            if (left.Length != right.Length) return left.Length < right.Length ? -1 : 1;
            for (int i = 0; i < left.Length; i++)
            {
                // Elements are boxed and handed to comp, so any element type that comp cannot
                // compare throws from here.
                int result = comp.Compare(left[i], right[i]);
                if (result != 0) return result;
            }
            return 0;
        }

        /// <summary>
        /// Both null counts as equal through ReferenceEquals; exactly one null is unequal.
        /// </summary>
        private static bool EqualArrays<T>(T[] left, T[] right, IEqualityComparer comp)
        {
            if (ReferenceEquals(left, right)) return true;
            if (left == null || right == null) return false;
            if (left.Length != right.Length) return false;
            for (int i = 0; i < left.Length; i++)
            {
                if (!comp.Equals(left[i], right[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// A null array and an empty array both hash to 0, and a null element adds 0 before mixing.
        /// </summary>
        private static int HashArray<T>(T[] values, IEqualityComparer comp)
        {
            if (values == null) return 0;
            int hash = 0;
            for (int i = 0; i < values.Length; i++)
            {
                object value = values[i];
                hash = Combine(hash, value == null ? 0 : comp.GetHashCode(value));
            }
            return hash;
        }

        private static int HashString(string value)
        {
            // Null hashes to 0, and string.GetHashCode may differ between processes, so these
            // hashes should not be saved and reused later.
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Mixes acc by shifting and adds the constant. E.g. acc=4, hash=0:
        /// (4&lt;&lt;6)+(4&gt;&gt;2)=257, giving -1640531527+257 = -1640531270.
        /// </summary>
        private static int Combine(int acc, int hash)
        {
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }
    }
}
