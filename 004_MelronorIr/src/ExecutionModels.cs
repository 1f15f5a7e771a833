/*
 * Defines an exception family rooted in GuardInputUnavailableException, which carries a fixed code
 * plus an optional reference and snapshot hint. Two sealed subclasses add detail: one holds a
 * fault code, an expression and a work id, the other names a token field and two competing works
 * with their values. Both subclasses expose a settable Scan that stays 0 until a caller assigns it
 * after construction. Since both derive from the base type, one catch of
 * GuardInputUnavailableException also handles them. ForkBranchWrite is an F#-style record pairing
 * a ScalarValue with a work id, with structural equality, hashing and ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

#pragma warning disable CS8981

namespace Melronor.Ir;

/// <summary>
/// Derives from InvalidOperationException, so handlers for that type also catch it; the message
/// goes to the base, and the reference and snapshot hint may be null.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public class GuardInputUnavailableException : InvalidOperationException
{
    internal string? snapshotHint;

    internal string? reference;

    public GuardInputUnavailableException(string message, string? reference, string? snapshotHint)
        : base(message)
    {
        this.reference = reference;
        this.snapshotHint = snapshotHint;
    }

    /// <summary>
    /// Shortcut that leaves Reference and SnapshotHint null.
    /// </summary>
    public GuardInputUnavailableException(string message)
        : this(message, null, null)
    {
    }

    /// <summary>
    /// Returns the same constant for every instance, including subclasses, since neither subclass
    /// overrides it.
    /// </summary>
    public string Code
    {
        get
        {
            return "GUARD-E422_UNSUPPORTED_OR_UNMEASURED";
        }
    }

    public string? Reference
    {
        get
        {
            return this.reference;
        }
    }

    public string? SnapshotHint
    {
        get
        {
            return this.snapshotHint;
        }
    }
}

[Serializable]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Sealed]
public sealed class GuardArithmeticFaultException : GuardInputUnavailableException
{
    internal string workId;

    internal string faultCode;

    internal string expression;

    internal int scan;

    /// <summary>
    /// Passes an empty snapshot hint rather than null. Scan is not a constructor argument and keeps
    /// its default of 0 until set.
    /// </summary>
    public GuardArithmeticFaultException(string message, string reference, string faultCode, string expression, string workId)
        : base(message, reference, "")
    {
        this.faultCode = faultCode;
        this.expression = expression;
        this.workId = workId;
    }

    public int Scan
    {
        [DebuggerNonUserCode]
        get
        {
            return this.scan;
        }
        [DebuggerNonUserCode]
        set
        {
            this.scan = value;
        }
    }
}

[Serializable]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Sealed]
public sealed class TokenWriteMaskConflictException : GuardInputUnavailableException
{
    internal string secondWork;

    internal string secondValue;

    internal string forkSource;

    internal string firstWork;

    internal string firstValue;

    internal string field;

    internal int scan;

    /// <summary>
    /// Builds Reference from the field name, so the field "mode" gives "token.mode"; the snapshot
    /// hint is passed empty.
    /// </summary>
    public TokenWriteMaskConflictException(string message, string field, string forkSource, string firstWork, string firstValue, string secondWork, string secondValue)
        : base(message, "token." + field, "")
    {
        this.field = field;
        this.forkSource = forkSource;
        this.firstWork = firstWork;
        this.firstValue = firstValue;
        this.secondWork = secondWork;
        this.secondValue = secondValue;
    }

    /// <summary>
    /// Static and separate from the inherited instance Code, which still returns the base class's
    /// code, so callers that need this code must read ReportCode.
    /// </summary>
    public static string ReportCode
    {
        get
        {
            return "DS2-R501_WRITE_MASK_CONFLICT";
        }
    }

    public string Field
    {
        get
        {
            return this.field;
        }
    }

    public string ForkSource
    {
        get
        {
            return this.forkSource;
        }
    }

    public string FirstWork
    {
        get
        {
            return this.firstWork;
        }
    }

    public string FirstValue
    {
        get
        {
            return this.firstValue;
        }
    }

    public string SecondWork
    {
        get
        {
            return this.secondWork;
        }
    }

    public string SecondValue
    {
        get
        {
            return this.secondValue;
        }
    }

    /// <summary>
    /// The constructor leaves Scan at 0; assign it after construction once the value is known.
    /// </summary>
    public int Scan
    {
        [DebuggerNonUserCode]
        get
        {
            return this.scan;
        }
        [DebuggerNonUserCode]
        set
        {
            this.scan = value;
        }
    }
}


/// <summary>
/// A record ordered by Value first and WorkId second. Value is dereferenced without a null check in
/// comparison, hashing and equality, so those need a non-null Value.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ForkBranchWrite : IEquatable<ForkBranchWrite>, IStructuralEquatable, IComparable<ForkBranchWrite>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScalarValue value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string workId;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public ScalarValue Value
    {
        [DebuggerNonUserCode]
        get
        {
            return this.value;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string WorkId
    {
        [DebuggerNonUserCode]
        get
        {
            return this.workId;
        }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ForkBranchWrite))]
    public ForkBranchWrite(ScalarValue value, string workId)
    {
        this.value = value;
        this.workId = workId;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ForkBranchWrite, string>>((PrintfFormat<FSharpFunc<ForkBranchWrite, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<ForkBranchWrite, string>, Unit, string, string, ForkBranchWrite>("%+A"))
          .Invoke(this);
    }

    public int CompareTo(ForkBranchWrite obj)
    {
        if (this == null)
        {
            return (obj == null) ? 0 : (-1);
        }

        if (obj == null)
        {
            return 1;
        }

        int num = default(int);
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        {
            // ScalarValue's own comparer-taking CompareTo decides first; WorkId breaks ties
            // ordinally, with null first.
            num = this.value.CompareTo((object)obj.value, genericComparer);
            if (num < 0)
            {
                return num;
            }

            if (num > 0)
            {
                return num;
            }
        }

        genericComparer = LanguagePrimitives.GenericComparer;
        return string.CompareOrdinal(this.workId, obj.workId);
    }

    public int CompareTo(object obj)
    {
        return this.CompareTo((ForkBranchWrite)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        ForkBranchWrite obj2 = (ForkBranchWrite)obj;
        if (this == null)
        {
            return ((ForkBranchWrite)obj == null) ? 0 : (-1);
        }

        if ((ForkBranchWrite)obj == null)
        {
            return 1;
        }

        int num = this.value.CompareTo((object)obj2.value, comp);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        return string.CompareOrdinal(this.workId, obj2.workId);
    }

    /// <summary>
    /// Hashes WorkId first, then folds in Value. With num at 0, the first step is -1640531527 +
    /// h(workId); that result's left-6 and right-2 shifts are then added to -1640531527 plus
    /// Value's hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this == null)
        {
            return 0;
        }
        int num = 0;
        num = -1640531527 + ((this.workId == null) ? (0) : (((object)this.workId).GetHashCode())) + (num << 6) + (num >> 2); 
        return -1640531527 + this.value.GetHashCode(comp) + ((num << 6) + (num >> 2));
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ForkBranchWrite obj, IEqualityComparer comp)
    {
        if (this == null)
        {
            return obj == null;
        }

        if (obj == null)
        {
            return false;
        }

        // Compares Value through comp and WorkId with ordinal, case-sensitive string.Equals.
        return this.value.Equals(obj.value, comp) && string.Equals(this.workId, obj.workId);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        ForkBranchWrite forkBranchWrite = this;
        ForkBranchWrite forkBranchWrite2 = obj as ForkBranchWrite;
        if (forkBranchWrite2 != null)
        {
            return forkBranchWrite.Equals(forkBranchWrite2, comp);
        }

        return false;
    }

    public bool Equals(ForkBranchWrite obj)
    {
        if (this == null)
        {
            return obj == null;
        }

        if (obj == null)
        {
            return false;
        }

        // Uses ScalarValue's own Equals, without a comparer.
        return this.value.Equals(obj.value) && string.Equals(this.workId, obj.workId);
    }

    /// <summary>
    /// Null or another type gives false.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        ForkBranchWrite forkBranchWrite = obj as ForkBranchWrite;
        if (forkBranchWrite != null)
        {
            return this.Equals(forkBranchWrite);
        }

        return false;
    }
}
