/*
 * Holds one ladder-rung cell as an immutable record of five values, set once in the constructor
 * and read back through matching properties. Equality, hashing and ordering all use the same five
 * fields, so two cells are interchangeable when column, operation, operand, direction and usage
 * match. Ordering compares the fields in declaration order, with strings compared ordinally, which
 * lets lists of cells sort and compare element by element inside FujiRung.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse;

/// One cell of a ladder rung: its column, the ladder operation, the
/// operand it acts on, the signal direction and the usage text.
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class FujiLadderCell : IEquatable<FujiLadderCell>, IStructuralEquatable, IComparable<FujiLadderCell>, IComparable, IStructuralComparable
{
    internal string ColumnText;
    internal LadderOp OpValue;
    internal string OperandText;
    internal string DirectionText;
    internal string UsageText;

    public FujiLadderCell(string column, LadderOp op, string operand, string direction, string usage)
    {
        ColumnText = column;
        OpValue = op;
        OperandText = operand;
        DirectionText = direction;
        UsageText = usage;
    }

    public string Column => ColumnText;

    public LadderOp Op => OpValue;

    public string Operand => OperandText;

    public string Direction => DirectionText;

    public string Usage => UsageText;

    public override string ToString()
    {
        // The %+A format prints the whole record with field names and values.
        var format = new PrintfFormat<FSharpFunc<FujiLadderCell, string>, Unit, string, string, FujiLadderCell>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FujiLadderCell, string>>(format).Invoke(this);
    }

    public int CompareTo(FujiLadderCell obj)
    {
        return CompareFields(obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object obj)
    {
        // The cast throws for an argument that is not a cell. A null argument casts to null, and
        // CompareFields then sorts this cell after it.
        return CompareTo((FujiLadderCell)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        return CompareFields((FujiLadderCell)obj, comp);
    }

    private int CompareFields(FujiLadderCell other, IComparer comp)
    {
        // Any cell sorts after null, so nulls come first in an ascending sort.
        if (other == null)
        {
            return 1;
        }
        // The first field that differs decides the result. Ordinal comparison uses character
        // codes, not culture rules, so "B" (66) sorts before "a" (97).
        int result = string.CompareOrdinal(ColumnText, other.ColumnText);
        if (result != 0)
        {
            return result;
        }
        result = OpValue.CompareTo((object)other.OpValue, comp);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(OperandText, other.OperandText);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(DirectionText, other.DirectionText);
        if (result != 0)
        {
            return result;
        }
        return string.CompareOrdinal(UsageText, other.UsageText);
    }

    /// <summary>
    /// Mixes one field hash into the running value. With accumulated 0 and value 5, the result is
    /// -1640531527 + 5 = -1640531522. Each later step shifts the previous result left by 6 and
    /// right by 2 before adding.
    /// </summary>
    private static int CombineHash(int accumulated, int value)
    {
        return -1640531527 + (value + ((accumulated << 6) + (accumulated >> 2)));
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        // Fields are folded from last to first, so Column is mixed in last. Null strings
        // contribute 0, and strings use their own hash whatever comp is, which matches the ordinal
        // string checks in Equals.
        hash = CombineHash(hash, UsageText?.GetHashCode() ?? 0);
        hash = CombineHash(hash, DirectionText?.GetHashCode() ?? 0);
        hash = CombineHash(hash, OperandText?.GetHashCode() ?? 0);
        hash = CombineHash(hash, OpValue.GetHashCode(comp));
        hash = CombineHash(hash, ColumnText?.GetHashCode() ?? 0);
        return hash;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the same fields as CompareFields, so equal cells compare as 0. Only the operation
    /// goes through comp; the strings are always compared ordinally.
    /// </summary>
    public bool Equals(FujiLadderCell obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }
        return string.Equals(ColumnText, obj.ColumnText)
            && OpValue.Equals(obj.OpValue, comp)
            && string.Equals(OperandText, obj.OperandText)
            && string.Equals(DirectionText, obj.DirectionText)
            && string.Equals(UsageText, obj.UsageText);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is FujiLadderCell other && Equals(other, comp);
    }

    /// <summary>
    /// Same checks as the comparer overload, but the operation uses LadderOp's own Equals.
    /// </summary>
    public bool Equals(FujiLadderCell obj)
    {
        if (obj == null)
        {
            return false;
        }
        return string.Equals(ColumnText, obj.ColumnText)
            && OpValue.Equals(obj.OpValue)
            && string.Equals(OperandText, obj.OperandText)
            && string.Equals(DirectionText, obj.DirectionText)
            && string.Equals(UsageText, obj.UsageText);
    }

    public sealed override bool Equals(object obj)
    {
        return obj is FujiLadderCell other && Equals(other);
    }
}
