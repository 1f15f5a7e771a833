/*
 * Holds one scan's output image as an immutable record: a run identifier, a hash string, a scan
 * number and a map from output names to PlantValue. Equality, ordering and hashing are all
 * structural and go field by field. The strings are compared ordinally, the scan number
 * numerically, and the map through F# generic comparison or equality. The hash folds the same four
 * fields through Combine, so values that are equal also hash equally.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// Output image for a scan.
    /// Semantic output name -> generic PlantValue.
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PlantOutputImage : IEquatable<PlantOutputImage>, IStructuralEquatable, IComparable<PlantOutputImage>, IComparable, IStructuralComparable
    {
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string RunId { get; }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string PlantIrSha256 { get; }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public long Scan { get; }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpMap<string, PlantValue> Values { get; }

        /// <summary>
        /// Stores the four values as given, with no checks, so any of them may be null.
        /// </summary>
        public PlantOutputImage(string runId, string plantIrSha256, long scan, FSharpMap<string, PlantValue> values)
        {
            RunId = runId;
            PlantIrSha256 = plantIrSha256;
            Scan = scan;
            Values = values;
        }

        public override string ToString()
        {
            // Uses F# structured "%+A" formatting, which prints the record's fields and the
            // contents of the map.
            var format = new PrintfFormat<FSharpFunc<PlantOutputImage, string>, Unit, string, string, PlantOutputImage>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantOutputImage, string>>(format).Invoke(this);
        }

        public int CompareTo(PlantOutputImage obj)
        {
            // Routes through the three-argument overload with the F# generic comparer, so every
            // CompareTo overload gives the same order.
            return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is not a PlantOutputImage.
            return CompareTo((PlantOutputImage)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (PlantOutputImage)obj;
            // A non-null image sorts after null.
            if (other == null)
            {
                return 1;
            }

            // Ordinal order goes by character code, not culture, so "B" sorts before "a".
            int result = string.CompareOrdinal(RunId, other.RunId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(PlantIrSha256, other.PlantIrSha256);
            if (result != 0)
            {
                return result;
            }
            // Gives -1, 0 or 1 without subtracting the longs, which could overflow; for Scan 5
            // against 9 this is 0 - 1 = -1.
            result = (Scan > other.Scan ? 1 : 0) - (Scan < other.Scan ? 1 : 0);
            if (result != 0)
            {
                return result;
            }
            // The map decides only when the run, hash and scan are all equal.
            return LanguagePrimitives.GenericComparisonWithComparer(comp, Values, other.Values);
        }

        private static int Combine(int acc, int hash)
        {
            // Mixes the accumulator, shifted left 6 and right 2, with the new hash and a fixed
            // constant, and int arithmetic wraps on overflow. For example, acc 0 and hash 5 give
            // -1640531522.
            return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Fields are folded in reverse declaration order, and changing that order changes
            // every hash.
            hash = Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, Values));
            // Folds 64 bits into 32 by XOR of the low and high halves: for (1L << 32) | 3, this
            // gives 3 ^ 1 = 2.
            hash = Combine(hash, (int)Scan ^ (int)(Scan >> 32));
            // Null strings hash as 0, matching string.Equals, which treats two nulls as equal.
            hash = Combine(hash, PlantIrSha256 == null ? 0 : PlantIrSha256.GetHashCode());
            hash = Combine(hash, RunId == null ? 0 : RunId.GetHashCode());
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(PlantOutputImage obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // The checks short-circuit, so the map is compared only when the cheaper fields match.
            return string.Equals(RunId, obj.RunId)
                && string.Equals(PlantIrSha256, obj.PlantIrSha256)
                && Scan == obj.Scan
                && LanguagePrimitives.GenericEqualityWithComparer(comp, Values, obj.Values);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as PlantOutputImage;
            // Unlike CompareTo(object), a value of another type gives false here instead of
            // throwing.
            return other != null && Equals(other, comp);
        }

        public bool Equals(PlantOutputImage obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Compares the map with the F# library's default equality rather than a supplied
            // comparer.
            return string.Equals(RunId, obj.RunId)
                && string.Equals(PlantIrSha256, obj.PlantIrSha256)
                && Scan == obj.Scan
                && LanguagePrimitives.GenericEqualityER(Values, obj.Values);
        }

        public override bool Equals(object obj)
        {
            var other = obj as PlantOutputImage;
            return other != null && Equals(other);
        }
    }
}
