/*
 * Defines the statement tree and flat instruction records used by the scan. A Statement is either
 * an assignment of a scalar expression to a named target, or a branch holding (condition, body)
 * clauses plus an else body; both carry a source line. StInstruction records one instruction's
 * index, stage, target, expression, optional guard, kind and origin line, and StProgram groups a
 * name, variable declarations and an instruction list. Equality, hashing and ordering follow F#
 * structural rules: the code here checks case tags and cheap key fields first, then passes the
 * remaining fields to the ArtifactScanSt helpers named in each method. The nested proxy classes
 * only give a debugger named fields to show in place of the hidden backing fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using Op = Melronor.Ir.ScalarExpression;
using StBranchClauses = Microsoft.FSharp.Collections.FSharpList<System.Tuple<Melronor.Ir.ScalarExpression, Microsoft.FSharp.Collections.FSharpList<Melronor.ArtifactScan.ArtifactScanSt.Statement>>>;

namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanSt
    {
        internal abstract partial class Statement : IEquatable<Statement>, IStructuralEquatable, IComparable<Statement>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Untyped ordering entry point that casts and forwards to the typed overload. A
            /// non-Statement argument makes the cast throw InvalidCastException, while null passes
            /// the cast unchanged.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((ArtifactScanSt.Statement)obj);
            }

            /// <summary>
            /// Orders by case first. StAssign gets tag 0 and StBranch tag 1, so when the cases
            /// differ the result is tag1 - tag2: an assignment compared with a branch gives 0 - 1 =
            /// -1, and assignments sort before branches. Only same-case pairs reach
            /// CompareStatementsWith, which receives the caller's comparer for the field-by-field
            /// work.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                // The cast throws InvalidCastException for a non-Statement argument; null passes
                // through to the checks below.
                var objTyped = (ArtifactScanSt.Statement)(obj);
                if (this != null)
                {
                    if ((ArtifactScanSt.Statement)(obj) != null)
                    {
                        var tag1 = this is ArtifactScanSt.Statement.StBranch ? 1 : 0;
                        var tag2 = objTyped is ArtifactScanSt.Statement.StBranch ? 1 : 0;
                        return tag1 == tag2 ? ArtifactScanSt.CompareStatementsWith(comp, this, objTyped, null) : tag1 - tag2;
                    }

                    // A non-null instance sorts after a null argument.
                    return 1;
                }
                else
                {
                    return (ArtifactScanSt.Statement)(obj) != null ? -1 : 0;
                }
            }

            /// <summary>
            /// Structural hash under the given comparer. All the work is done in HashStatement, and
            /// it has to agree with StatementsEqual so that equal statements share a hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return ArtifactScanSt.HashStatement(comp, this, null);
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// Parameterless hash uses the F# generic equality comparer, so statements used as
            /// Dictionary or HashSet keys hash by structure rather than by reference. It is sealed,
            /// so both cases share this one implementation.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Comparer-aware equality. A null argument is never equal to this instance; otherwise
            /// StatementsEqual decides, using the supplied comparer.
            /// </summary>
            internal bool Equals(ArtifactScanSt.Statement obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    return obj != null ? ArtifactScanSt.StatementsEqual(this, obj, comp, null) : false;
                }
                else
                {
                    return !(obj != null);
                }
            }

            /// <summary>
            /// IStructuralEquatable entry point. Anything that is not a Statement, including null,
            /// compares unequal before the typed overload is reached.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                var objTyped = obj as ArtifactScanSt.Statement;
                return objTyped != null ? this.Equals(objTyped, comp) : false;
            }

            /// <summary>
            /// Comparer-free equality that does the case dispatch itself. Differing tags
            /// (assignment against branch) are unequal at once, and same-case pairs compare every
            /// field of that case in turn.
            /// </summary>
            public bool Equals(ArtifactScanSt.Statement obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        var tag1 = this is ArtifactScanSt.Statement.StBranch ? 1 : 0;
                        var tag2 = obj is ArtifactScanSt.Statement.StBranch ? 1 : 0;
                        if (tag1 == tag2)
                        {
                            // For assignments, target names use ordinal string.Equals (null equals
                            // null), and the value expression uses its own Equals(object). The
                            // source line must also match, so two identical assignments on
                            // different lines are not equal.
                            if (this is ArtifactScanSt.Statement.StAssign s1)
                            {
                                var s2 = (ArtifactScanSt.Statement.StAssign)(object)obj;
                                return string.Equals(s1._target, s2._target)
                                    && s1._value.Equals((object)s2._value)
                                    && s1._line == s2._line;
                            }
                            else
                            {
                                // The tags matched and this is not an StAssign, so both sides are
                                // treated as branches. The clause list (each condition paired with
                                // its body) and the else body are compared with F# structural
                                // equality over the lists and tuples, then the line numbers.
                                var b1 = (ArtifactScanSt.Statement.StBranch)(object)this;
                                var b2 = (ArtifactScanSt.Statement.StBranch)(object)obj;
                                return HashCompare.GenericEqualityERIntrinsic<StBranchClauses>(b1._clauses, b2._clauses)
                                    && HashCompare.GenericEqualityERIntrinsic<FSharpList<ArtifactScanSt.Statement>>(
                                        b1._elseBody, b2._elseBody)
                                    && b1._line == b2._line;
                            }
                        }
                        else
                        {
                            // Statements of different cases are never equal.
                            return false;
                        }
                    }
                    else
                    {
                        // A null argument is never equal to a live instance.
                        return false;
                    }
                }
                else
                {
                    return !(obj != null);
                }
            }

            /// <summary>
            /// Override used by collections and object.Equals. Non-Statement or null arguments give
            /// false; others go through the typed overload. It is sealed so both cases share it.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var objTyped = obj as ArtifactScanSt.Statement;
                return objTyped != null ? this.Equals(objTyped) : false;
            }

            /// <summary>
            /// Assignment case, case 0 in the CompilationMapping indices. It stores the target
            /// name, the assigned scalar expression and the source line. The debugger shows
            /// __DebugDisplay() as its summary and AssignStatementProxy for its members.
            /// </summary>
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [DebuggerTypeProxy(typeof(ArtifactScanSt.Statement.AssignStatementProxy))]
            [Serializable]
            internal class StAssign : ArtifactScanSt.Statement
            {
                /// <summary>
                /// Backing fields are hidden in the debugger; the lowercase properties and the
                /// proxy expose the same values.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string _target;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly Op _value;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int _line;

                /// <summary>
                /// Tells the trimmer to keep every field and property of Statement whenever this
                /// constructor is kept, so reflection over them, such as %A printing, still finds
                /// them.
                /// </summary>
                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
                    | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(ArtifactScanSt.Statement))]
                [DebuggerNonUserCode()]
                internal StAssign(string _target, Op _value, int _line)
                {
                    // No checks are made here: a null target or value is stored as given.
                    this._target = _target;
                    this._value = _value;
                    this._line = _line;
                }

                /// <summary>
                /// CompilationMapping(Field, 0, 0) marks this as field 0 of case 0. Value and line
                /// follow as fields 1 and 2, and the indices fix the field order seen by F#
                /// reflection and printing.
                /// </summary>
                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                internal string target
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _target;
                    }
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
                internal Op value
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _value;
                    }
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
                internal int line
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _line;
                    }
                }
            }

            /// <summary>
            /// Branch case, case 1. It holds an ordered list of (condition, body) clauses plus the
            /// else body and the line. Nothing here checks that the clause list or the else body is
            /// non-empty.
            /// </summary>
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [DebuggerTypeProxy(typeof(ArtifactScanSt.Statement.BranchStatementProxy))]
            [Serializable]
            internal class StBranch : ArtifactScanSt.Statement
            {
                /// <summary>
                /// Each clause pairs a ScalarExpression condition with the list of statements it
                /// guards. The bodies can themselves contain branches, so the tree nests to any
                /// depth.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly StBranchClauses _clauses;

                /// <summary>
                /// Statements for the else part; the empty F# list is also a valid value here.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly FSharpList<ArtifactScanSt.Statement> _elseBody;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int _line;

                /// <summary>
                /// Keeps Statement's fields and properties from being trimmed whenever this
                /// constructor survives.
                /// </summary>
                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
                    | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(ArtifactScanSt.Statement))]
                [DebuggerNonUserCode()]
                internal StBranch(
                    StBranchClauses _clauses,
                    FSharpList<ArtifactScanSt.Statement> _elseBody,
                    int _line)
                {
                    this._clauses = _clauses;
                    this._elseBody = _elseBody;
                    this._line = _line;
                }

                /// <summary>
                /// Case 1, field 0. The else body and line follow as fields 1 and 2, matching the
                /// order the constructor takes them in.
                /// </summary>
                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                internal StBranchClauses clauses
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _clauses;
                    }
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
                internal FSharpList<ArtifactScanSt.Statement> elseBody
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _elseBody;
                    }
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
                internal int line
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _line;
                    }
                }
            }

            /// <summary>
            /// Debugger view of an assignment. The debugger builds it with the StAssign being
            /// inspected and lists these three public properties in place of the hidden fields. It
            /// only holds the reference and reads through it on each access.
            /// </summary>
            internal class AssignStatementProxy
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal ArtifactScanSt.Statement.StAssign _obj;

                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
                    | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(ArtifactScanSt.Statement))]
                [DebuggerNonUserCode()]
                public AssignStatementProxy(ArtifactScanSt.Statement.StAssign obj)
                {
                    _obj = obj;
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                public string target
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _obj._target;
                    }
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
                public Op value
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _obj._value;
                    }
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
                public int line
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _obj._line;
                    }
                }
            }

            /// <summary>
            /// Debugger view of a branch. It works like the assignment proxy, exposing the clauses,
            /// else body and line of the wrapped StBranch by reading through the stored reference.
            /// </summary>
            internal class BranchStatementProxy
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal ArtifactScanSt.Statement.StBranch _obj;

                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
                    | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(ArtifactScanSt.Statement))]
                [DebuggerNonUserCode()]
                public BranchStatementProxy(ArtifactScanSt.Statement.StBranch obj)
                {
                    _obj = obj;
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                public StBranchClauses clauses
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _obj._clauses;
                    }
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
                public FSharpList<ArtifactScanSt.Statement> elseBody
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _obj._elseBody;
                    }
                }

                [DebuggerNonUserCode()]
                [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
                public int line
                {
                    [DebuggerNonUserCode()]
                    get
                    {
                        return _obj._line;
                    }
                }
            }
        }

        /// <summary>
        /// Record for one flattened instruction. The data lives in internal fields behind read-only
        /// properties that carry the F# field order 0 to 6. Equality, hashing and ordering cover
        /// all seven fields.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        [Serializable]
        internal sealed class StInstruction : IEquatable<StInstruction>, IStructuralEquatable, IComparable<StInstruction>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Instruction index, the primary sort key in both CompareTo overloads and the first
            /// field checked by equality.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Position;

            /// <summary>
            /// Second sort key, compared ordinally, so case and culture do not affect the order.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string StageName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string TargetName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Op ExpressionValue;

            /// <summary>
            /// None when the instruction has no guard; Some holds the guard expression. F#
            /// represents None as null, so this field can be null without the instruction being
            /// malformed.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<Op> GuardValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string KindName;

            /// <summary>
            /// Source line the instruction came from. It takes part in equality, so otherwise
            /// identical instructions from two lines differ.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int SourceLine;

            /// <summary>
            /// Index exposes Position under the record's field name. Property names differ from the
            /// backing fields, so reflection on properties sees Index, Stage, Target and so on.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal int Index
            {
                [DebuggerNonUserCode()]
                get
                {
                    return Position;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal string Stage
            {
                [DebuggerNonUserCode()]
                get
                {
                    return StageName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal string Target
            {
                [DebuggerNonUserCode()]
                get
                {
                    return TargetName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal Op Expression
            {
                [DebuggerNonUserCode()]
                get
                {
                    return ExpressionValue;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal FSharpOption<Op> Guard
            {
                [DebuggerNonUserCode()]
                get
                {
                    return GuardValue;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            internal string Kind
            {
                [DebuggerNonUserCode()]
                get
                {
                    return KindName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            internal int OriginLine
            {
                [DebuggerNonUserCode()]
                get
                {
                    return SourceLine;
                }
            }

            /// <summary>
            /// Stores every argument unchanged with no validation. DynamicDependency keeps the
            /// record's fields and properties from being trimmed.
            /// </summary>
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
                | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(ArtifactScanSt.StInstruction))]
            internal StInstruction(
                int index,
                string stage,
                string target,
                Op expression,
                FSharpOption<Op> guard,
                string kind,
                int originLine)
            {
                this.Position = index;
                this.StageName = stage;
                this.TargetName = target;
                this.ExpressionValue = expression;
                this.GuardValue = guard;
                this.KindName = kind;
                this.SourceLine = originLine;
            }

            /// <summary>
            /// Renders the record with F# %+A structured formatting, which prints every field by
            /// name, including non-public ones. The text is meant for display, not for parsing
            /// back.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactScanSt.StInstruction, string>>(
                    new PrintfFormat<FSharpFunc<ArtifactScanSt.StInstruction, string>, Unit, string, string, ArtifactScanSt.StInstruction>("%+A"))
                    .Invoke(this);
            }

            /// <summary>
            /// Lexicographic order: Position first, then StageName ordinally, then the remaining
            /// fields through CompareInstructions. Example: Position 3 against 5 returns -1 at
            /// once; equal positions fall through to the stage names.
            /// </summary>
            public int CompareTo(ArtifactScanSt.StInstruction obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int r;
                        IComparer c1 = LanguagePrimitives.GenericComparer;
                        var t1 = this.Position;
                        var t2 = obj.Position;
                        // Maps the int comparison to exactly -1, 0 or 1 without subtracting, so
                        // extreme values such as int.MinValue against 1 cannot overflow into the
                        // wrong sign.
                        r = (t1 > t2 ? 1 : 0) - (t1 < t2 ? 1 : 0);
                        if (r < 0)
                        {
                            return r;
                        }

                        if (r > 0)
                        {
                            return r;
                        }

                        c1 = LanguagePrimitives.GenericComparer;
                        // t1 now holds the ordinal result. Only its sign is meaningful ("A"
                        // against "B" is negative), and it is returned as is. A null stage sorts
                        // before any non-null one.
                        t1 = string.CompareOrdinal(this.StageName, obj.StageName);
                        if (t1 < 0)
                        {
                            return t1;
                        }

                        if (t1 > 0)
                        {
                            return t1;
                        }

                        // Position and stage tie, so the remaining fields decide.
                        return ArtifactScanSt.CompareInstructions(this, obj, null);
                    }
                    else
                    {
                        // A non-null instance sorts after null.
                        return 1;
                    }
                }
                else if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// Forwards to the typed overload; the cast throws InvalidCastException for any other
            /// type.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((ArtifactScanSt.StInstruction)obj);
            }

            /// <summary>
            /// Same order as the typed overload, but the remaining fields are compared with the
            /// caller's comparer through CompareInstructionsWith. Position and stage always use the
            /// fixed int and ordinal rules, whatever comp is.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var objTyped = (ArtifactScanSt.StInstruction)(obj);
                if (this != null)
                {
                    if ((ArtifactScanSt.StInstruction)(obj) != null)
                    {
                        int r;
                        var t1 = this.Position;
                        var t2 = objTyped.Position;
                        r = (t1 > t2 ? 1 : 0) - (t1 < t2 ? 1 : 0);
                        if (r < 0)
                        {
                            return r;
                        }

                        if (r > 0)
                        {
                            return r;
                        }

                        t1 = string.CompareOrdinal(this.StageName, objTyped.StageName);
                        if (t1 < 0)
                        {
                            return t1;
                        }

                        if (t1 > 0)
                        {
                            return t1;
                        }

                        return ArtifactScanSt.CompareInstructionsWith(comp, this, objTyped, null);
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if ((ArtifactScanSt.StInstruction)(obj) != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// Delegates to HashInstruction with the supplied comparer, which has to agree with the
            /// comparer-aware Equals.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return ArtifactScanSt.HashInstruction(comp, this, null);
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// Uses the F# generic equality comparer; it is sealed like the other overrides.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Field-by-field equality in declaration order, stopping at the first mismatch:
            /// position, stage, target, expression, guard, kind, then line. Strings use ordinal
            /// string.Equals; the expression and guard are compared with comp.
            /// </summary>
            internal bool Equals(ArtifactScanSt.StInstruction obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (this.Position == obj.Position)
                        {
                            if (string.Equals(this.StageName, obj.StageName))
                            {
                                if (string.Equals(this.TargetName, obj.TargetName))
                                {
                                    var p1 = this.ExpressionValue;
                                    var p2 = obj.ExpressionValue;
                                    // Calls the expression's structural Equals with the same
                                    // comparer, so nested expressions are compared under it too.
                                    if (p1.Equals(p2, comp))
                                    {
                                        // Compares the optional guards: None with None is equal,
                                        // None with Some is not, and two Some values compare their
                                        // contents under comp.
                                        if (HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<Op>>(
                                                comp,
                                                this.GuardValue,
                                                obj.GuardValue))
                                        {
                                            if (string.Equals(this.KindName, obj.KindName))
                                            {
                                                return this.SourceLine == obj.SourceLine;
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return !(obj != null);
                }
            }

            /// <summary>
            /// Non-StInstruction or null arguments give false before the typed comparison runs.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                var objTyped = obj as ArtifactScanSt.StInstruction;
                return objTyped != null ? this.Equals(objTyped, comp) : false;
            }

            /// <summary>
            /// Same field order as the comparer overload, but the expression uses its own Equals
            /// and the guard uses F#'s default structural equality, with no caller comparer.
            /// </summary>
            public bool Equals(ArtifactScanSt.StInstruction obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (this.Position == obj.Position)
                        {
                            if (string.Equals(this.StageName, obj.StageName))
                            {
                                if (string.Equals(this.TargetName, obj.TargetName))
                                {
                                    if (this.ExpressionValue.Equals(obj.ExpressionValue))
                                    {
                                        if (HashCompare.GenericEqualityERIntrinsic<FSharpOption<Op>>(
                                                this.GuardValue,
                                                obj.GuardValue))
                                        {
                                            if (string.Equals(this.KindName, obj.KindName))
                                            {
                                                return this.SourceLine == obj.SourceLine;
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return !(obj != null);
                }
            }

            /// <summary>
            /// Sealed override used by collections and object.Equals; it routes through the typed
            /// Equals after the type check.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var objTyped = obj as ArtifactScanSt.StInstruction;
                return objTyped != null ? this.Equals(objTyped) : false;
            }
        }

        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        [Serializable]
        internal sealed partial class StProgram : IEquatable<ArtifactScanSt.StProgram>, IStructuralEquatable, IComparable<ArtifactScanSt.StProgram>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Program name, the first of the three record fields alongside the variable
            /// declarations and the instruction list.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string ProgramName;

            /// <summary>
            /// Variable declarations as an F# list, kept in the order they were built.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<ArtifactScanSt.StVarDecl> VariableList;

            /// <summary>
            /// The flattened instruction list. Each element also carries its own Position, which
            /// the instruction ordering sorts on.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<ArtifactScanSt.StInstruction> InstructionList;

            /// <summary>
            /// Name, Variables and Instructions are the read-only record fields 0, 1 and 2 over the
            /// backing fields.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string Name
            {
                [DebuggerNonUserCode()]
                get
                {
                    return ProgramName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal FSharpList<ArtifactScanSt.StVarDecl> Variables
            {
                [DebuggerNonUserCode()]
                get
                {
                    return VariableList;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpList<ArtifactScanSt.StInstruction> Instructions
            {
                [DebuggerNonUserCode()]
                get
                {
                    return InstructionList;
                }
            }
        }
    }
}
