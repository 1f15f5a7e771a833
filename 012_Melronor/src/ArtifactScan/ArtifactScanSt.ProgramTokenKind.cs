/*
 * Defines three immutable data types nested in ArtifactScanSt: a program made of a name, a list of
 * variable declarations and a list of instructions; an eight-case token kind; and a token that
 * pairs a kind with its text and position. The program and the token kind supply their own
 * ordering, equality and hashing. The program compares by name with ordinal string comparison,
 * then by variable list, then by instruction list, and its equality checks the same three members.
 * The token kind compares, tests equality and hashes on its integer tag alone. Text output and
 * list comparison go through the F# core library.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanSt
{
    internal sealed partial class StProgram : IEquatable<StProgram>, IStructuralEquatable, IComparable<StProgram>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Stores the three parts as given, with no copy or validation. The trimming attribute
        /// keeps this type's fields and properties when the assembly is trimmed, so
        /// reflection-based printing can still reach them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StProgram))]
        internal StProgram(string name, FSharpList<StVarDecl> variables, FSharpList<StInstruction> instructions)
        {
            // The name is the first sort key in both CompareTo overloads and is also part of
            // equality and the hash.
            this.ProgramName = name;
            this.VariableList = variables;
            this.InstructionList = instructions;
        }
        public override string ToString()
        {
            // F# "%A" structured formatting prints the whole value, including both lists, and the
            // "+" flag also prints non-public members.
            return PrintFormatToString(
                new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<StProgram, string>, global::Microsoft.FSharp.Core.Unit, string, string, StProgram>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Sorts by ProgramName, then VariableList, then InstructionList, and stops at the first
        /// member that differs. A null argument sorts before any instance, so the method returns 1
        /// for it.
        /// </summary>
        public int CompareTo(StProgram obj)
        {
            if (this == null)
            {
                return (obj != null) ? -1 : 0;
            }
            else if (obj != null)
            {
                // Ordinal comparison orders by UTF-16 code unit, so "Zeta" sorts before "alpha".
                // Its result can be any signed value, not just -1 or 1, and is passed on
                // unchanged.
                int inext = string.CompareOrdinal(this.ProgramName, obj.ProgramName);
                if (inext < 0)
                {
                    return inext;
                }
                else if (inext > 0)
                {
                    return inext;
                }
                else
                {
                    // This overload always uses F# generic comparison for the lists, whatever
                    // comparer a caller would have supplied. The other overload passes its
                    // comparer through.
                    IComparer gcomp = (IComparer)LanguagePrimitives.GenericComparer;
                    inext = ((IStructuralComparable)this.VariableList).CompareTo(obj.VariableList, gcomp);
                    if (inext < 0)
                    {
                        return inext;
                    }
                    else if (inext > 0)
                    {
                        return inext;
                    }
                    else
                    {
                        // Reached only when both name and variables compare equal, so the
                        // instruction lists decide the order.
                        gcomp = (IComparer)LanguagePrimitives.GenericComparer;
                        return ((IStructuralComparable)this.InstructionList).CompareTo(obj.InstructionList, gcomp);
                    }
                }
            }
            else
            {
                // A non-null instance always sorts after null.
                return 1;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if obj is not a StProgram. A null obj passes the
        /// cast and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((StProgram)obj);
        }

        /// <summary>
        /// Same ordering as CompareTo(StProgram), but the caller's comparer decides how list
        /// elements compare.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // Casting before the null check is harmless for null but throws for an object of
            // another type.
            StProgram objTyped = (StProgram)obj;
            if (this == null)
            {
                return (obj != null) ? -1 : 0;
            }
            else if (obj != null)
            {
                int inext = string.CompareOrdinal(this.ProgramName, objTyped.ProgramName);
                if (inext < 0)
                {
                    return inext;
                }
                else if (inext > 0)
                {
                    return inext;
                }
                else
                {
                    // FSharpList exposes its IStructuralComparable CompareTo directly, so comp is
                    // applied to each element pair in turn.
                    inext = this.VariableList.CompareTo(objTyped.VariableList, comp);
                    if (inext < 0)
                    {
                        return inext;
                    }
                    else if (inext > 0)
                    {
                        return inext;
                    }
                    else
                    {
                        return this.InstructionList.CompareTo(objTyped.InstructionList, comp);
                    }
                }
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Mixes the three members into one int, starting from 0. Each step adds a constant, the
        /// member's hash, and the running value shifted left by 6 plus shifted right by 2. The
        /// unchecked block lets the additions wrap instead of throwing on overflow.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            unchecked
            {
                if (this == null)
                {
                    return 0;
                }
                else
                {
                    int combinedHash = 0;
                    // Example step: with combinedHash = 0 and an instruction-list hash h, the
                    // result is h - 1640531527. The next step shifts that value, so the order
                    // instructions, variables, name changes the result.
                    combinedHash = -1640531527 + (this.InstructionList.GetHashCode(comp) + ((combinedHash << 6) + (combinedHash >> 2)));
                    combinedHash = -1640531527 + (this.VariableList.GetHashCode(comp) + ((combinedHash << 6) + (combinedHash >> 2)));
                    // A null name contributes 0. The name's hash uses string.GetHashCode, which
                    // can differ between process runs, so this hash must not be persisted.
                    combinedHash = -1640531527 + ((((object)this.ProgramName != null) ? (((object)this.ProgramName).GetHashCode()) : 0) + ((combinedHash << 6) + (combinedHash >> 2)));
                    return combinedHash;
                }
            }
        }

        /// <summary>
        /// Delegates to the comparer overload with F# generic equality, so the hash agrees with
        /// Equals(StProgram) for equal programs.
        /// </summary>
        public override sealed int GetHashCode()
        {
            return this.GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality over the same three members that CompareTo orders by. The lists are
        /// compared with the caller's comparer, and the names with ordinal string equality.
        /// </summary>
        internal bool Equals(StProgram obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            else if (obj != null)
            {
                StProgram objTyped = (StProgram)obj;
                // The && chain stops at the first mismatch, so the lists are not walked when the
                // names already differ.
                return (string.Equals(this.ProgramName, objTyped.ProgramName) && ((IStructuralEquatable)this.VariableList).Equals(objTyped.VariableList, comp) && ((IStructuralEquatable)this.InstructionList).Equals(objTyped.InstructionList, comp));
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Any obj that is not a StProgram, including null, gives false rather than an exception.
        /// This differs from CompareTo(object), which throws for a foreign type.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            StProgram objTyped = this;
            StProgram objTyped_ = obj as StProgram;
            if (objTyped_ != null)
            {
                return objTyped.Equals(objTyped_, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Typed equality used by Equals(object) and by generic collections through IEquatable.
        /// </summary>
        public bool Equals(StProgram obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            else if (obj != null)
            {
                // Both lists use F# generic structural equality, so element types are compared by
                // their own structural Equals.
                return (string.Equals(this.ProgramName, obj.ProgramName) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<StVarDecl>>(this.VariableList, obj.VariableList) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<StInstruction>>(this.InstructionList, obj.InstructionList));
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Null and objects of other types return false. A StProgram is routed to the typed Equals.
        /// </summary>
        public override sealed bool Equals(object obj)
        {
            StProgram objTyped = obj as StProgram;
            if (objTyped != null)
            {
                return this.Equals(objTyped);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// A union with eight cases and no case data, so each value is just a tag from 0 to 7. The
    /// shared static instances below are what the case properties return. Equality, ordering and
    /// hashing read only the tag, so two instances with the same tag are interchangeable even if
    /// one was built separately with the constructor.
    /// </summary>
    [global::System.Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal sealed class StTokenKind : IEquatable<StTokenKind>, IStructuralEquatable, IComparable<StTokenKind>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The case number, from 0 (TokWord) to 7 (TokEof). It is the only state, and every
        /// comparison member reads it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        /// <summary>
        /// One cached instance per case is created at type initialisation. The case properties
        /// return these instead of allocating.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly StTokenKind _unique_TokWord = new StTokenKind(0);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly StTokenKind _unique_TokInt = new StTokenKind(1);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly StTokenKind _unique_TokReal = new StTokenKind(2);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly StTokenKind _unique_TokTypedLit = new StTokenKind(3);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly StTokenKind _unique_TokString = new StTokenKind(4);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly StTokenKind _unique_TokAddress = new StTokenKind(5);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly StTokenKind _unique_TokOp = new StTokenKind(6);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly StTokenKind _unique_TokEof = new StTokenKind(7);

        /// <summary>
        /// Accepts any int. Only tags 0 through 7 match an Is property, and the comparison members
        /// rely on that range.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StTokenKind))]
        [DebuggerNonUserCode]
        internal StTokenKind(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Returns the shared instance, so repeated reads give the same reference. Equality still
        /// goes by tag rather than by reference.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static StTokenKind TokWord
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_TokWord;
            }
        }

        /// <summary>
        /// Each Is property tests Tag against its fixed case number. IsTokWord is true only for tag
        /// 0.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsTokWord
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 0;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static StTokenKind TokInt
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_TokInt;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsTokInt
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 1;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static StTokenKind TokReal
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_TokReal;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsTokReal
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 2;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static StTokenKind TokTypedLit
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_TokTypedLit;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsTokTypedLit
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 3;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static StTokenKind TokString
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_TokString;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsTokString
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 4;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static StTokenKind TokAddress
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_TokAddress;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsTokAddress
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 5;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static StTokenKind TokOp
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_TokOp;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsTokOp
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 6;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static StTokenKind TokEof
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_TokEof;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsTokEof
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 7;
            }
        }

        /// <summary>
        /// Exposes _tag for the Is properties and for callers that switch on the case number.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag;
            }
        }

        /// <summary>
        /// Used by the DebuggerDisplay attribute on the type. The "nq" option there shows the
        /// result without surrounding quotes.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return PrintFormatToString(
                new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<StTokenKind, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")
            ).Invoke(this);
        }
        /// <summary>
        /// Prints the case name through F# structured formatting. The "+" flag lets the non-public
        /// representation be printed.
        /// </summary>
        public override string ToString()
        {
            return PrintFormatToString(
                new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<StTokenKind, string>, global::Microsoft.FSharp.Core.Unit, string, string, StTokenKind>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Orders cases by declaration order: TokWord first, TokEof last. Null sorts before any
        /// instance.
        /// </summary>
        public int CompareTo(StTokenKind obj)
        {
            if (this == null)
            {
                return (obj != null) ? -1 : 0;
            }
            else if (obj != null)
            {
                int tagThis = this._tag;
                int tagObj = obj._tag;
                if (tagThis == tagObj)
                {
                    return 0;
                }
                else
                {
                    // The difference is the result. For example, TokInt (1) against TokOp (6)
                    // gives -5. With tags in 0..7 the subtraction cannot overflow.
                    return tagThis - tagObj;
                }
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Throws InvalidCastException for a non-StTokenKind argument. A null argument gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((StTokenKind)obj);
        }

        /// <summary>
        /// The comparer is ignored because cases carry no data to compare.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            StTokenKind objTyped = (StTokenKind)obj;
            if (this == null)
            {
                return (obj != null) ? -1 : 0;
            }
            else if (obj != null)
            {
                int tagThis = this._tag;
                int tagObj = objTyped._tag;
                if (tagThis == tagObj)
                {
                    return 0;
                }
                else
                {
                    return tagThis - tagObj;
                }
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// The hash is the tag itself, so TokEof hashes to 7 and equal cases always hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            else
            {
                // The comparer is not consulted, for the same reason CompareTo ignores it.
                return this._tag;
            }
        }

        public override sealed int GetHashCode()
        {
            return this.GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two kinds are equal exactly when their tags match.
        /// </summary>
        internal bool Equals(StTokenKind obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            else if (obj != null)
            {
                StTokenKind objTyped = (StTokenKind)obj;
                int tagThis = this._tag;
                int tagObj = objTyped._tag;
                return (tagThis == tagObj);
            }
            else
            {
                return false;
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            StTokenKind objTyped = this;
            StTokenKind objTyped_ = obj as StTokenKind;
            if (objTyped_ != null)
            {
                return objTyped.Equals(objTyped_, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Typed equality used by generic collections, with the same tag-only rule as the comparer
        /// overload.
        /// </summary>
        public bool Equals(StTokenKind obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            else if (obj != null)
            {
                StTokenKind objTyped = (StTokenKind)obj;
                int tagThis = this._tag;
                int tagObj = objTyped._tag;
                return (tagThis == tagObj);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Any object that is not a StTokenKind, including null, yields false.
        /// </summary>
        public override sealed bool Equals(object obj)
        {
            StTokenKind objTyped = obj as StTokenKind;
            if (objTyped != null)
            {
                return this.Equals(objTyped);
            }
            else
            {
                return false;
            }
        }
    }

    [global::System.Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class StToken : IEquatable<StToken>, IStructuralEquatable, IComparable<StToken>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields for a record of kind, text, line and offset. The property names differ
        /// from the field names: Line reads Line2 and Offset reads Column. Keep that mapping when
        /// renaming.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly StTokenKind Kind3;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Text3;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int Line2;

        /// <summary>
        /// Filled from the constructor's offset argument and read back through the Offset property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int Column;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal StTokenKind Kind
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Kind3;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal string Text
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Text3;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal int Line
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Line2;
            }
        }

        /// <summary>
        /// The mapping index 3 makes this the fourth record field, after Kind, Text and Line. That
        /// order matches the constructor's parameters and is the order F# formatting prints them
        /// in.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal int Offset
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Column;
            }
        }

        /// <summary>
        /// Stores all four values as given. A null kind or text is not rejected, and line and
        /// offset are not range-checked. The trimming attribute keeps fields and properties
        /// available to reflection-based printing.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StToken))]
        internal StToken(StTokenKind kind, string text, int line, int offset)
        {
            this.Kind3 = kind;
            this.Text3 = text;
            this.Line2 = line;
            this.Column = offset;
        }
        /// <summary>
        /// Prints the record with its four fields through F# "%A" formatting, including non-public
        /// members because of the "+" flag.
        /// </summary>
        public override string ToString()
        {
            return PrintFormatToString(
                new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<StToken, string>, global::Microsoft.FSharp.Core.Unit, string, string, StToken>("%+A")
            ).Invoke(this);
        }
    }
}
