/*
 * Holds one immutable record of a write made under a Fork-branch environment: the Fork edge index,
 * the source and field names, a map from branch URI to edge index, and the list of join edge
 * indices. The constructor sets all values once, and properties read them. Equality and hashing
 * compare all five values structurally, including the contents of the F# map and list, so records
 * built from equal parts work as matching keys in hashed collections. Ordering is handed to
 * comparison routines in Melronor.Ir.Internal.ProjectStartup.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

#nullable disable

namespace Melronor.Ir;

/// <summary>
/// A token-record (or other) write under a Fork-branch environment.
/// ForkEdgeIndex is the EdgeIndex of the Fork edge itself. Field is the record
/// field; for token-record model, the ForkSource IS the field name, so Field is
/// usually the same string. BranchOf maps each BranchExpr URI to its edge
/// EdgeIndex. JoinEdgeIndices contains edges leaving a Join node that
/// belong to this Fork. Empty JoinEdgeIndices = no join declared = InvalidStructure
/// if the field is later read.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ForkWriteTrack : IEquatable<ForkWriteTrack>, IStructuralEquatable, IComparable<ForkWriteTrack>, IComparable, IStructuralComparable
{
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int ForkEdgeIndex
    {
        [DebuggerNonUserCode]
        get { return _forkEdgeIndex; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string ForkSource
    {
        [DebuggerNonUserCode]
        get { return _forkSource; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Field
    {
        [DebuggerNonUserCode]
        get { return _field; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpMap<string, int> BranchOf
    {
        [DebuggerNonUserCode]
        get { return _branchOf; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpList<int> JoinEdgeIndices
    {
        [DebuggerNonUserCode]
        get { return _joinEdgeIndices; }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _forkEdgeIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string _forkSource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string _field;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpMap<string, int> _branchOf;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<int> _joinEdgeIndices;

    /// <summary>
    /// Stores the arguments as given, with no null or range checks; a null joinEdgeIndices is
    /// accepted here but makes GetHashCode(IEqualityComparer) throw NullReferenceException when it
    /// calls the list's GetHashCode.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ForkWriteTrack))]
    public ForkWriteTrack(int forkEdgeIndex, string forkSource, string field, FSharpMap<string, int> branchOf, FSharpList<int> joinEdgeIndices)
    {
        _forkEdgeIndex = forkEdgeIndex;
        _forkSource = forkSource;
        _field = field;
        _branchOf = branchOf;
        _joinEdgeIndices = joinEdgeIndices;
    }

    /// <summary>
    /// Formats the whole record with the F# library's %A structured printing, so the text follows
    /// the current field values rather than a hand-written layout.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ForkWriteTrack, string>, Unit, string, string, ForkWriteTrack>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null argument returns 1, which places null before any record. Non-null pairs go to
    /// CompareForkWriteTrack, and its third argument is passed as null.
    /// </summary>
    public int CompareTo(ForkWriteTrack obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                return Melronor.Ir.Internal.ProjectStartup.CompareForkWriteTrack(this, obj, null);
            }
            return 1;
        }
        if (!(obj != null))
        {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// The cast throws InvalidCastException for an argument that is not a ForkWriteTrack, while
    /// null passes through and returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((ForkWriteTrack)obj);
    }

    /// <summary>
    /// Orders nulls the same way as CompareTo(ForkWriteTrack), but forwards comp to
    /// CompareForkWriteTrackWith.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        ForkWriteTrack other = (ForkWriteTrack)obj;
        if (this != null)
        {
            if ((ForkWriteTrack)obj != null)
            {
                return Melronor.Ir.Internal.ProjectStartup.CompareForkWriteTrackWith(comp, this, other, null);
            }
            return 1;
        }
        if (!((ForkWriteTrack)obj != null))
        {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// Folds the fields in reverse declaration order, starting from 0 and mixing each one as num =
    /// -1640531527 + fieldHash + ((num &lt;&lt; 6) + (num &gt;&gt; 2)). The first step therefore
    /// gives -1640531527 + the list hash, because the shift term of 0 is 0. Strings use their own
    /// GetHashCode, with null giving 0; the list and the map receive comp; the fork edge index is
    /// added as its plain int value.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            num = -1640531527 + _joinEdgeIndices.GetHashCode(comp) + ((num << 6) + (num >> 2));
            num = -1640531527 + HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, _branchOf) + ((num << 6) + (num >> 2));
            string text = _field;
            num = -1640531527 + ((text != null) ? text.GetHashCode() : 0) + ((num << 6) + (num >> 2));
            text = _forkSource;
            num = -1640531527 + ((text != null) ? text.GetHashCode() : 0) + ((num << 6) + (num >> 2));
            num = -1640531527 + _forkEdgeIndex + ((num << 6) + (num >> 2));
            return num;
        }
        return 0;
    }

    /// <summary>
    /// Uses the F# generic equality comparer, so this hash stays consistent with
    /// Equals(ForkWriteTrack).
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares the cheap fields first (the int, then two ordinal string compares, then the map and
    /// the list) and returns false at the first mismatch; comp reaches only the map and the list.
    /// </summary>
    public bool Equals(ForkWriteTrack obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (_forkEdgeIndex == obj._forkEdgeIndex)
                {
                    if (string.Equals(_forkSource, obj._forkSource))
                    {
                        if (string.Equals(_field, obj._field))
                        {
                            if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, _branchOf, obj._branchOf))
                            {
                                FSharpList<int> fSharpList = _joinEdgeIndices;
                                FSharpList<int> other = obj._joinEdgeIndices;
                                return fSharpList.Equals(other, comp);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return !(obj != null);
    }

    /// <summary>
    /// An argument that is null or not a ForkWriteTrack yields false before any field is compared.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        ForkWriteTrack forkWriteTrack = this;
        ForkWriteTrack forkWriteTrack2 = obj as ForkWriteTrack;
        if (forkWriteTrack2 != null)
        {
            return forkWriteTrack.Equals(forkWriteTrack2, comp);
        }
        return false;
    }

    /// <summary>
    /// Uses the same field order as the comparer overload, but applies the F# library's generic
    /// equality to the map and the list instead of a passed comparer.
    /// </summary>
    public bool Equals(ForkWriteTrack obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (_forkEdgeIndex == obj._forkEdgeIndex)
                {
                    if (string.Equals(_forkSource, obj._forkSource))
                    {
                        if (string.Equals(_field, obj._field))
                        {
                            if (HashCompare.GenericEqualityERIntrinsic(_branchOf, obj._branchOf))
                            {
                                return HashCompare.GenericEqualityERIntrinsic(_joinEdgeIndices, obj._joinEdgeIndices);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return !(obj != null);
    }

    /// <summary>
    /// Routes through Equals(ForkWriteTrack); it is sealed together with GetHashCode so hashed
    /// collections see matching results.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        ForkWriteTrack forkWriteTrack = obj as ForkWriteTrack;
        if (forkWriteTrack != null)
        {
            return Equals(forkWriteTrack);
        }
        return false;
    }
}
