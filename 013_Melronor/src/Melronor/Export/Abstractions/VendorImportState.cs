/*
 * Models whether a vendor import check has run, as either a verified result carrying a
 * tool-and-version string or a NotRun case with no data. Tag numbers the cases, and equality,
 * hashing and ordering all split on Tag first, comparing the string only inside the verified case.
 * The IComparer and IEqualityComparer overloads ignore their comparer and reuse the plain
 * versions.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public abstract class VendorImportState : IEquatable<VendorImportState>, IStructuralEquatable, IComparable<VendorImportState>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Shared instance returned by NotRun. Equality compares tags, not references, so any other
    /// NotRunCase instance would still be equal to it.
    /// </summary>
    internal static readonly VendorImportState UniqueNotRun = new NotRunCase();

    internal VendorImportState()
    {
    }

    public static VendorImportState NewVendorCliVerified(string toolAndVersion)
    {
        return new VendorCliVerified(toolAndVersion);
    }

    public bool IsVendorCliVerified => this is VendorCliVerified;

    public static VendorImportState NotRun => UniqueNotRun;

    public bool IsNotRun => this is NotRunCase;

    /// <summary>
    /// Verified is 0 and NotRun is 1. CompareTo subtracts these, so a verified value sorts before
    /// NotRun (0 - 1 = -1).
    /// </summary>
    public int Tag => this is NotRunCase ? 1 : 0;

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VendorImportState, string>>(
            new PrintfFormat<FSharpFunc<VendorImportState, string>, Unit, string, string, VendorImportState>("%+A")).Invoke(this);
    }

    public int CompareTo(VendorImportState obj)
    {
        // Any value sorts after null.
        if (obj == null)
        {
            return 1;
        }

        int thisTag = Tag;
        int objTag = obj.Tag;
        if (thisTag != objTag)
        {
            return thisTag - objTag;
        }

        if (this is VendorCliVerified self)
        {
            // Both sides must be verified here, because their tags matched. Ordinal comparison
            // goes by character codes, so "B" (66) sorts before "a" (97).
            return string.CompareOrdinal(self._toolAndVersion, ((VendorCliVerified)obj)._toolAndVersion);
        }

        return 0;
    }

    public int CompareTo(object obj)
    {
        return CompareTo((VendorImportState)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((VendorImportState)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this is VendorCliVerified self)
        {
            // A null tool string hashes as 0, which leaves just the constant. NotRun always hashes
            // to 1.
            return -1640531527 + (self._toolAndVersion?.GetHashCode() ?? 0);
        }

        return 1;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(VendorImportState obj, IEqualityComparer comp)
    {
        return Equals(obj);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is VendorImportState other && Equals(other, comp);
    }

    public bool Equals(VendorImportState obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (Tag != obj.Tag)
        {
            return false;
        }

        if (this is VendorCliVerified self)
        {
            return string.Equals(self._toolAndVersion, ((VendorCliVerified)obj)._toolAndVersion);
        }

        return true;
    }

    public sealed override bool Equals(object obj)
    {
        return obj is VendorImportState other && Equals(other);
    }

    public class VendorCliVerified : VendorImportState
    {
        internal readonly string _toolAndVersion;

        internal VendorCliVerified(string toolAndVersion)
        {
            _toolAndVersion = toolAndVersion;
        }

        public string toolAndVersion => _toolAndVersion;
    }

    internal class NotRunCase : VendorImportState
    {
        internal NotRunCase()
        {
        }
    }
}
