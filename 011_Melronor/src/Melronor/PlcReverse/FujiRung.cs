/*
 * Holds one ladder rung as an immutable record of its program unit name, its line number and its
 * ordered list of FujiLadderCell values. Equality, hashing and ordering all use these three
 * fields, and the cell list is compared element by element, so two rungs are equal only when every
 * cell matches in the same order. Sorting rungs groups them by unit name, then by line number.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse;

/// One ladder rung: the program unit it belongs to, its line number and
/// its cells in order.
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class FujiRung : IEquatable<FujiRung>, IStructuralEquatable, IComparable<FujiRung>, IComparable, IStructuralComparable
{
    internal string PouText;
    internal int LineNumber;
    internal FSharpList<FujiLadderCell> CellList;

    /// <summary>
    /// The list reference is stored as given. F# lists are immutable, so the sequence of cells
    /// cannot change after construction.
    /// </summary>
    public FujiRung(string pou, int lineNo, FSharpList<FujiLadderCell> cells)
    {
        PouText = pou;
        LineNumber = lineNo;
        CellList = cells;
    }

    public string Pou => PouText;

    public int LineNo => LineNumber;

    public FSharpList<FujiLadderCell> Cells => CellList;

    public override string ToString()
    {
        var format = new PrintfFormat<FSharpFunc<FujiRung, string>, Unit, string, string, FujiRung>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FujiRung, string>>(format).Invoke(this);
    }

    public int CompareTo(FujiRung obj)
    {
        return CompareFields(obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((FujiRung)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        return CompareFields((FujiRung)obj, comp);
    }

    private int CompareFields(FujiRung other, IComparer comp)
    {
        if (other == null)
        {
            return 1;
        }
        // The unit name is compared ordinally first, then the line number. The cell list is
        // compared only when both tie, and a list that is a prefix of a longer one sorts first.
        int result = string.CompareOrdinal(PouText, other.PouText);
        if (result != 0)
        {
            return result;
        }
        result = LineNumber.CompareTo(other.LineNumber);
        if (result != 0)
        {
            return result;
        }
        // The list comparison passes comp along to each pair of cells.
        return CellList.CompareTo((object)other.CellList, comp);
    }

    private static int CombineHash(int accumulated, int value)
    {
        return -1640531527 + (value + ((accumulated << 6) + (accumulated >> 2)));
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        hash = CombineHash(hash, CellList.GetHashCode(comp));
        hash = CombineHash(hash, LineNumber);
        hash = CombineHash(hash, PouText?.GetHashCode() ?? 0);
        return hash;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(FujiRung obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }
        return string.Equals(PouText, obj.PouText)
            && LineNumber == obj.LineNumber
            && CellList.Equals((object)obj.CellList, comp);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is FujiRung other && Equals(other, comp);
    }

    public bool Equals(FujiRung obj)
    {
        if (obj == null)
        {
            return false;
        }
        return string.Equals(PouText, obj.PouText)
            && LineNumber == obj.LineNumber
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(CellList, obj.CellList);
    }

    public sealed override bool Equals(object obj)
    {
        return obj is FujiRung other && Equals(other);
    }
}
