/*
 * Models a closed two-case union that says where a guard or effect variable is read: the finish
 * result of a work item named by a work id, or a field of the current message token. Each case is
 * a nested subclass carrying one string. Because the constructors are internal, code outside this
 * assembly creates cases through the static NewWorkFinishRef and NewTokenFieldRef factories. Tag
 * and the Is properties discriminate by runtime type. Equality, hashing and ordering first
 * separate the cases by tag (WorkFinishRef 0, TokenFieldRef 1) and then compare the string payload
 * ordinally, and the nested debug-view classes expose that payload to the debugger.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

#nullable disable

namespace Melronor.Ir;

/// <summary>
/// Where a guard/effect variable is read at runtime. WorkFinishRef: success of a
/// completed (or forkId-scoped) work item. TokenFieldRef: a field of the current
/// message token (per-path context).
/// </summary>
[CompilationMapping(SourceConstructFlags.SumType)]
[Serializable]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public abstract class GuardDynamicRef : IEquatable<GuardDynamicRef>, IStructuralEquatable, IComparable<GuardDynamicRef>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Tag 0 case; it holds only the work id string, which is stored without a null check.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(GuardDynamicRef.WorkFinishRefDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WorkFinishRef : GuardDynamicRef
    {
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public string workId
        {
            [DebuggerNonUserCode]
            get { return _workId; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _workId;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardDynamicRef))]
        [DebuggerNonUserCode]
        internal WorkFinishRef(string _workId) : base()
        {
            this._workId = _workId;
        }
    }
    /// <summary>
    /// Tag 1 case; it holds the token field name, stored without validation.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(GuardDynamicRef.TokenFieldRefDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class TokenFieldRef : GuardDynamicRef
    {
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public string field
        {
            [DebuggerNonUserCode]
            get { return _field; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _field;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardDynamicRef))]
        [DebuggerNonUserCode]
        internal TokenFieldRef(string _field) : base()
        {
            this._field = _field;
        }
    }

    /// <summary>
    /// The base is abstract and its constructor internal, so only types in this assembly, here the
    /// two nested cases, can derive from it.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardDynamicRef))]
    [DebuggerNonUserCode]
    internal GuardDynamicRef() : base()
    {

    }
    /// <summary>
    /// Builds the tag 0 case; each call allocates a new instance, so compare values with Equals
    /// rather than by reference.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [DebuggerNonUserCode]
    public static GuardDynamicRef NewWorkFinishRef(string _workId)
    {
        return new GuardDynamicRef.WorkFinishRef(_workId);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsWorkFinishRef
    {
        [DebuggerNonUserCode]
        get
        {
            return this is GuardDynamicRef.WorkFinishRef;
        }
    }

    /// <summary>
    /// Builds the tag 1 case, allocating a new instance on every call.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [DebuggerNonUserCode]
    public static GuardDynamicRef NewTokenFieldRef(string _field)
    {
        return new GuardDynamicRef.TokenFieldRef(_field);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsTokenFieldRef
    {
        [DebuggerNonUserCode]
        get
        {
            return this is GuardDynamicRef.TokenFieldRef;
        }
    }

    /// <summary>
    /// Derived from the runtime type rather than stored: TokenFieldRef gives 1 and any other
    /// instance gives 0, which with two cases means WorkFinishRef.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag
    {
        [DebuggerNonUserCode]
        get
        {
            return (this is GuardDynamicRef.TokenFieldRef) ? (1) : (0);
        }
    }

    /// <summary>
    /// Supplies the DebuggerDisplay text for the base and both cases, using a different %A format
    /// string from ToString.
    /// </summary>
    [DebuggerNonUserCode]
    [SpecialName]
    internal object __DebugDisplay()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GuardDynamicRef, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GuardDynamicRef, string>, Unit, string, string, GuardDynamicRef>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by tag first, so every WorkFinishRef sorts before every TokenFieldRef: WorkFinishRef
    /// "z" against TokenFieldRef "a" gives 0 - 1 = -1. Within one case, string.CompareOrdinal
    /// compares the payloads by UTF-16 code unit rather than by culture, and a null payload sorts
    /// before any non-null one. A null argument returns 1.
    /// </summary>
    public int CompareTo(GuardDynamicRef obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num = (this is GuardDynamicRef.TokenFieldRef) ? (1) : (0);
                int num2 = (obj is GuardDynamicRef.TokenFieldRef) ? (1) : (0);
                if (num == num2)
                {
                    // Equal tags mean obj is the same case as this, so the unchecked casts below
                    // cannot fail.
                    if (this is GuardDynamicRef.WorkFinishRef)
                    {
                        GuardDynamicRef.WorkFinishRef workFinishRef = (GuardDynamicRef.WorkFinishRef)this;
                        GuardDynamicRef.WorkFinishRef workFinishRef2 = (GuardDynamicRef.WorkFinishRef)obj;
                        return string.CompareOrdinal(workFinishRef._workId, workFinishRef2._workId);
                    }
                    GuardDynamicRef.TokenFieldRef tokenFieldRef = (GuardDynamicRef.TokenFieldRef)this;
                    GuardDynamicRef.TokenFieldRef tokenFieldRef2 = (GuardDynamicRef.TokenFieldRef)obj;
                    return string.CompareOrdinal(tokenFieldRef._field, tokenFieldRef2._field);
                }
                return num - num2;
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
    /// The cast throws InvalidCastException for other types, while null passes through and returns
    /// 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((GuardDynamicRef)obj);
    }

    /// <summary>
    /// Gives the same results as CompareTo(GuardDynamicRef): the tag decides first, then
    /// string.CompareOrdinal compares the payloads.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        GuardDynamicRef guardDynamicRef = (GuardDynamicRef)obj;
        if (this != null)
        {
            if ((GuardDynamicRef)obj != null)
            {
                int num = (this is GuardDynamicRef.TokenFieldRef) ? (1) : (0);
                int num2 = (guardDynamicRef is GuardDynamicRef.TokenFieldRef) ? (1) : (0);
                if (num == num2)
                {
                    if (this is GuardDynamicRef.WorkFinishRef)
                    {
                        GuardDynamicRef.WorkFinishRef workFinishRef = (GuardDynamicRef.WorkFinishRef)this;
                        GuardDynamicRef.WorkFinishRef workFinishRef2 = (GuardDynamicRef.WorkFinishRef)guardDynamicRef;
                        return string.CompareOrdinal(workFinishRef._workId, workFinishRef2._workId);
                    }
                    GuardDynamicRef.TokenFieldRef tokenFieldRef = (GuardDynamicRef.TokenFieldRef)this;
                    GuardDynamicRef.TokenFieldRef tokenFieldRef2 = (GuardDynamicRef.TokenFieldRef)guardDynamicRef;
                    return string.CompareOrdinal(tokenFieldRef._field, tokenFieldRef2._field);
                }
                return num - num2;
            }
            return 1;
        }
        if ((GuardDynamicRef)obj == null)
        {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// Seeds num with the case tag before mixing in the payload hash, so the same string in the two
    /// cases hashes differently. WorkFinishRef gives -1640531527 + h, and TokenFieldRef gives
    /// -1640531527 + h + 64, because (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64. A null payload
    /// contributes 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            string text;
            if (this is GuardDynamicRef.WorkFinishRef)
            {
                GuardDynamicRef.WorkFinishRef workFinishRef = (GuardDynamicRef.WorkFinishRef)this;
                num = 0;
                text = workFinishRef._workId;
                num = -1640531527 + ((text != null) ? text.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                return num;
            }
            // Any instance that is not a WorkFinishRef is treated as a TokenFieldRef here,
            // matching how Tag is derived.
            GuardDynamicRef.TokenFieldRef tokenFieldRef = (GuardDynamicRef.TokenFieldRef)this;
            num = 1;
            text = tokenFieldRef._field;
            num = -1640531527 + ((text != null) ? text.GetHashCode() : 0) + ((num << 6) + (num >> 2));
            return num;
        }
        return 0;
    }

    /// <summary>
    /// Delegates to the comparer overload with the F# generic equality comparer, so both hash
    /// methods return the same value for a given instance.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Different cases are never equal, even when they carry the same string. Within a case, the
    /// payloads are compared with ordinal string.Equals, under which two nulls are equal.
    /// </summary>
    public bool Equals(GuardDynamicRef obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num = (this is GuardDynamicRef.TokenFieldRef) ? (1) : (0);
                int num2 = (obj is GuardDynamicRef.TokenFieldRef) ? (1) : (0);
                if (num == num2)
                {
                    if (this is GuardDynamicRef.WorkFinishRef)
                    {
                        GuardDynamicRef.WorkFinishRef workFinishRef = (GuardDynamicRef.WorkFinishRef)this;
                        GuardDynamicRef.WorkFinishRef workFinishRef2 = (GuardDynamicRef.WorkFinishRef)obj;
                        return string.Equals(workFinishRef._workId, workFinishRef2._workId);
                    }
                    GuardDynamicRef.TokenFieldRef tokenFieldRef = (GuardDynamicRef.TokenFieldRef)this;
                    GuardDynamicRef.TokenFieldRef tokenFieldRef2 = (GuardDynamicRef.TokenFieldRef)obj;
                    return string.Equals(tokenFieldRef._field, tokenFieldRef2._field);
                }
                return false;
            }
            return false;
        }
        return !(obj != null);
    }

    /// <summary>
    /// Returns false for null or any object that is not a GuardDynamicRef, without touching comp.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        GuardDynamicRef guardDynamicRef = this;
        GuardDynamicRef guardDynamicRef2 = obj as GuardDynamicRef;
        if (guardDynamicRef2 != null)
        {
            return guardDynamicRef.Equals(guardDynamicRef2, comp);
        }
        return false;
    }

    /// <summary>
    /// Follows the same tag-then-payload logic as the comparer overload, so the two overloads agree
    /// for every pair.
    /// </summary>
    public bool Equals(GuardDynamicRef obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num = (this is GuardDynamicRef.TokenFieldRef) ? (1) : (0);
                int num2 = (obj is GuardDynamicRef.TokenFieldRef) ? (1) : (0);
                if (num == num2)
                {
                    if (this is GuardDynamicRef.WorkFinishRef)
                    {
                        GuardDynamicRef.WorkFinishRef workFinishRef = (GuardDynamicRef.WorkFinishRef)this;
                        GuardDynamicRef.WorkFinishRef workFinishRef2 = (GuardDynamicRef.WorkFinishRef)obj;
                        return string.Equals(workFinishRef._workId, workFinishRef2._workId);
                    }
                    GuardDynamicRef.TokenFieldRef tokenFieldRef = (GuardDynamicRef.TokenFieldRef)this;
                    GuardDynamicRef.TokenFieldRef tokenFieldRef2 = (GuardDynamicRef.TokenFieldRef)obj;
                    return string.Equals(tokenFieldRef._field, tokenFieldRef2._field);
                }
                return false;
            }
            return false;
        }
        return !(obj != null);
    }

    /// <summary>
    /// Sealed together with GetHashCode so equal values hash alike, since both reduce to the tag
    /// and the ordinal payload string.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        GuardDynamicRef guardDynamicRef = obj as GuardDynamicRef;
        if (guardDynamicRef != null)
        {
            return Equals(guardDynamicRef);
        }
        return false;
    }

    /// <summary>
    /// Named by DebuggerTypeProxy on WorkFinishRef, so the debugger shows workId in place of the
    /// internal field. It keeps a reference to the inspected case and reads the payload on each
    /// access.
    /// </summary>
    [SpecialName]
    internal class WorkFinishRefDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal GuardDynamicRef.WorkFinishRef _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardDynamicRef))]
        [DebuggerNonUserCode]
        public WorkFinishRefDebugView(GuardDynamicRef.WorkFinishRef obj)
        {
            _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public string workId
        {
            [DebuggerNonUserCode]
            get { return _obj._workId; }
        }
    }

    /// <summary>
    /// Plays the same role for TokenFieldRef, showing its field name through the stored reference.
    /// </summary>
    [SpecialName]
    internal class TokenFieldRefDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal GuardDynamicRef.TokenFieldRef _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardDynamicRef))]
        [DebuggerNonUserCode]
        public TokenFieldRefDebugView(GuardDynamicRef.TokenFieldRef obj)
        {
            _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public string field
        {
            [DebuggerNonUserCode]
            get { return _obj._field; }
        }
    }
}
