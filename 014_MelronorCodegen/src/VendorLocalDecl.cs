/*
 * Holds one vendor-local global declaration and gives it a fixed ordering and structural
 * comparison on top of the record's generated equality. CompareTo orders by Name, then DataType,
 * InitValue and Comment, each compared ordinally. The non-generic and structural overloads
 * delegate to it or to the record's own Equals and GetHashCode, ignoring any comparer passed in.
 */
using System;
using System.Collections;

namespace Melronor.Codegen
{
    /// <summary>A <c>DIM SHARED</c> global declaration local to one vendor.</summary>
    /// <param name="Name">Identifier.</param>
    /// <param name="DataType">QBasic data type, uppercase (e.g. <c>"DOUBLE"</c>).</param>
    /// <param name="InitValue">Default-initializer expression, or <c>null</c> when none.</param>
    /// <param name="Comment">Provenance comment, or <c>null</c> for none.</param>
    [Serializable]
    public sealed record VendorLocalDecl(
        string Name,
        string DataType,
        string? InitValue,
        string? Comment)
        : IComparable<VendorLocalDecl>, IComparable, IStructuralComparable, IStructuralEquatable
    {
        public override string ToString()
        {
            // Each field goes on its own line; a missing value prints as bare null, so it differs
            // from the quoted string "null".
            return "{ Name = " + Quote(Name) + Environment.NewLine
                + "  DataType = " + Quote(DataType) + Environment.NewLine
                + "  InitValue = " + Quote(InitValue) + Environment.NewLine
                + "  Comment = " + Quote(Comment) + " }";
        }

        private static string Quote(string? value)
        {
            return value is null ? "null" : "\"" + value + "\"";
        }

        public int CompareTo(VendorLocalDecl? other)
        {
            if (other is null)
            {
                // Any declaration sorts after null.
                return 1;
            }

            int result = string.CompareOrdinal(Name, other.Name);
            if (result != 0)
            {
                return result;
            }

            result = string.CompareOrdinal(DataType, other.DataType);
            if (result != 0)
            {
                return result;
            }

            // CompareOrdinal ranks null below any string, so with equal Name and DataType a
            // declaration with no initializer sorts first.
            result = string.CompareOrdinal(InitValue, other.InitValue);
            if (result != 0)
            {
                return result;
            }

            return string.CompareOrdinal(Comment, other.Comment);
        }

        public int CompareTo(object? other)
        {
            // A non-null argument of another type makes the cast throw InvalidCastException.
            return CompareTo((VendorLocalDecl?)other);
        }

        public int CompareTo(object? other, IComparer comparer)
        {
            return CompareTo((VendorLocalDecl?)other);
        }

        public bool Equals(VendorLocalDecl? other, IEqualityComparer comparer)
        {
            return Equals(other);
        }

        public bool Equals(object? other, IEqualityComparer comparer)
        {
            return other is VendorLocalDecl decl && Equals(decl, comparer);
        }

        public int GetHashCode(IEqualityComparer comparer)
        {
            // Matches Equals above, so structurally equal declarations always hash alike.
            return GetHashCode();
        }
    }
}
