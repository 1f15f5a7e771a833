/*
 * Defines a two-case statement tree and a program record, both with value-style equality, ordering
 * and hashing, plus a small token record. A Statement is either an Assign (a string, a scalar
 * expression and an int) or a Branch (an ordered list of condition/body pairs, a separate
 * statement list and an int). A zero/one case tag settles ordering and equality across the two
 * cases first. Work within one case goes to PlcProgram helpers or to FSharp.Core generic equality.
 * Program compares by ordinal name first and hashes its five fields in reverse order. Text output
 * for the debugger and for ToString goes through FSharp.Core sprintf-style formatting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    internal abstract partial class Statement : IEquatable<Statement>, System.Collections.IStructuralEquatable,
        IComparable<Statement>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The DebuggerDisplay attribute on Assign and Branch calls this with nq, so the debugger
        /// shows the formatted text without surrounding quotes.
        /// </summary>
        [DebuggerNonUserCode, SpecialName]
        internal object __DebugDisplay()
        {
            // Uses a precision-qualified variant of the structured %A specifier; the + flag
            // includes non-public parts of the value in the output.
            PrintfFormat<FSharpFunc<Statement, string>, Unit, string, string> printf = new PrintfFormat<FSharpFunc<Statement, string>, Unit, string, string, string>("%+0.8A");
            // PrintFormatToString builds a string-returning formatter from the format, and Invoke
            // applies it to this statement.
            return ExtraTopLevelOperators.PrintFormatToString(printf).Invoke(this);
        }

        /// <summary>
        /// Produces the same structured %+A text as the debugger view, without the precision
        /// qualifier.
        /// </summary>
        public override string ToString()
        {
            PrintfFormat<FSharpFunc<Statement, string>, Unit, string, string> printf = new PrintfFormat<FSharpFunc<Statement, string>, Unit, string, string, Statement>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString(printf).Invoke(this);
        }

        /// <summary>
        /// CompilationMapping on the Item properties gives Assign case index 0, which matches the 0
        /// tag used by CompareTo and Equals below.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(Statement.AssignDebugView))]
        internal class Assign : Statement
        {
            /// <summary>
            /// The raw fields are hidden from the debugger; AssignDebugView shows them through its
            /// Item properties instead.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item1;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Melronor.Ir.ScalarExpression item2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int item3;

            /// <summary>
            /// Keeps Statement's fields and properties for reflection when the assembly is trimmed,
            /// because the formatting and debug views read them that way.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields |
                               DynamicallyAccessedMemberTypes.NonPublicFields |
                               DynamicallyAccessedMemberTypes.PublicProperties |
                               DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(Statement))]
            [DebuggerNonUserCode]
            internal Assign(string item1, Melronor.Ir.ScalarExpression item2, int item3)
            {
                // Stores the arguments as given with no null checks; a null item2 throws later
                // when Equals calls item2.Equals.
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            internal string Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return item1;
                }
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            internal Melronor.Ir.ScalarExpression Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return item2;
                }
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            internal int Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return item3;
                }
            }
        }

        /// <summary>
        /// Case index 1, matching the tag of 1 that CompareTo and Equals give to Branch.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(Statement.BranchDebugView))]
        internal class Branch : Statement
        {
            /// <summary>
            /// Each tuple pairs a scalar expression with a statement list, and list order is kept,
            /// so two Branches with the same pairs in a different order are not equal.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<Melronor.Ir.ScalarExpression, FSharpList<Statement>>> item1;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Statement> item2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int item3;

            /// <summary>
            /// Same trimming guard as on Assign, so reflection-based formatting can still reach
            /// Branch's fields.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields |
                               DynamicallyAccessedMemberTypes.NonPublicFields |
                               DynamicallyAccessedMemberTypes.PublicProperties |
                               DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(Statement))]
            [DebuggerNonUserCode]
            internal Branch(FSharpList<Tuple<Melronor.Ir.ScalarExpression, FSharpList<Statement>>> item1,
                FSharpList<Statement> item2, int item3)
            {
                // The lists are stored by reference and not copied; FSharpList is immutable, so
                // sharing them is fine.
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            internal FSharpList<Tuple<Melronor.Ir.ScalarExpression, FSharpList<Statement>>> Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return item1;
                }
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            internal FSharpList<Statement> Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return item2;
                }
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            internal int Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return item3;
                }
            }
        }

        /// <summary>
        /// Orders statements by case first, then within a case through
        /// PlcProgram.CompareStatements.
        /// </summary>
        public int CompareTo(Statement obj)
        {
            // Null sorts before any instance, and two nulls compare equal.
            if (this == null)
                if (obj == null) return 0;
                else return -1;
            if (obj == null) return 1;
            // The tag is 1 for Branch and 0 otherwise. For example, comparing an Assign with a
            // Branch gives 0 - 1 = -1, so every Assign sorts before every Branch.
            int num1 = (object)this is Branch ? 1 : 0;
            int num2 = (object)obj is Branch ? 1 : 0;
            if (num1 != num2) return num1 - num2;
            // Only reached when both sides have the same case, so the helper compares fields of
            // one case only.
            return PlcProgram.CompareStatements(this, obj, null);
        }

        /// <summary>
        /// A non-Statement argument makes this cast throw InvalidCastException; null passes through
        /// and sorts as described above.
        /// </summary>
        public int CompareTo(object obj) => this.CompareTo((Statement)obj);

        /// <summary>
        /// Structural form used by FSharp.Core collections. The caller's comparer is passed on so
        /// nested values are compared with it.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            // The cast runs before the null checks, so a wrong type throws here even though null
            // would be accepted.
            Statement sumtypeObj = (Statement)obj;
            if (this == null)
                if (obj == null) return 0;
                else return -1;
            if (obj == null) return 1;
            // Uses the same tag rule as the plain CompareTo, so both overloads put Assign before
            // Branch.
            int num1 = (object)this is Branch ? 1 : 0;
            int num2 = (object)sumtypeObj is Branch ? 1 : 0;
            if (num1 != num2) return num1 - num2;
            return PlcProgram.CompareStatementsWithComparer(comp, this, sumtypeObj, null);
        }

        /// <summary>
        /// All hashing goes through PlcProgram.GetStatementHashCode with the given comparer. A null
        /// receiver yields 0.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this == null) return 0;
            return PlcProgram.GetStatementHashCode(comp, this, null);
        }

        /// <summary>
        /// Routes the parameterless hash through the structural overload with FSharp.Core's generic
        /// equality comparer, so both paths share one computation.
        /// </summary>
        public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Comparer-aware equality. It is reached through the object overload below and hands the
        /// field checks to PlcProgram.StatementsEqual.
        /// </summary>
        internal bool Equals(Statement obj, System.Collections.IEqualityComparer comp)
        {
            if (this == null)
                return obj == null;
            if (obj == null) return false;
            return PlcProgram.StatementsEqual(this, obj, comp, null);
        }

        /// <summary>
        /// A non-Statement argument, including null, yields false instead of throwing.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is Statement sumtypeObj &&
                                                                                     this.Equals(sumtypeObj, comp);

        /// <summary>
        /// Tag check first: an Assign never equals a Branch. Within a case, fields are compared in
        /// declaration order.
        /// </summary>
        public bool Equals(Statement obj)
        {
            if (this == null) return obj == null;
            if (obj == null) return false;
            int num1 = (object)this is Branch ? 1 : 0;
            int num2 = (object)obj is Branch ? 1 : 0;
            if (num1 != num2) return false;
            switch (this)
            {
                case Branch self when obj is Branch branch:
                    // For Branch, the condition/body list is compared element by element with
                    // FSharp.Core generic equality, tuples and nested statements included. The
                    // other list is compared next, then the int. The first mismatch returns false.
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.item1, branch.item1)
                        ? !LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.item2, branch.item2)
                            ? false
                            : self.item3 == branch.item3
                        : false;
                // Reaching here with matching tags means neither side is a Branch. The casts to
                // Assign throw if either side is some other Statement subclass.
                default:
                    Assign structuralEqualityObject2 = (Assign)this;
                    // Strings are compared ordinally, the expression by its own Equals and the int
                    // by value. For example, an assignment of the same expression to "X" and to
                    // "x" is unequal.
                    return string.Equals(structuralEqualityObject2.item1, ((Assign)obj).item1)
                        ? structuralEqualityObject2.item2.Equals(((Assign)obj).item2)
                          && structuralEqualityObject2.item3 == ((Assign)obj).item3
                        : false;
            }
        }

        /// <summary>
        /// The object override accepts only Statements, so equality never crosses to other types.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is Statement sumtypeObj && this.Equals(sumtypeObj);

        /// <summary>
        /// Debugger proxy for Assign. It exposes the three hidden fields as Item1 to Item3, in the
        /// same order as the constructor.
        /// </summary>
        [SpecialName]
        internal class AssignDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Statement.Assign _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                               DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(Statement))]
            [DebuggerNonUserCode]
            public AssignDebugView(Statement.Assign obj) => this._obj = obj;

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public string Item1
            {
                [DebuggerNonUserCode] get => this._obj.item1;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            public Melronor.Ir.ScalarExpression Item2
            {
                [DebuggerNonUserCode] get => this._obj.item2;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            public int Item3
            {
                [DebuggerNonUserCode] get => this._obj.item3;
            }
        }

        /// <summary>
        /// Debugger proxy for Branch. It mirrors the Branch fields in the same way AssignDebugView
        /// does for Assign.
        /// </summary>
        [SpecialName]
        internal class BranchDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Statement.Branch _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                               DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(Statement))]
            [DebuggerNonUserCode]
            public BranchDebugView(Statement.Branch obj) => this._obj = obj;

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public FSharpList<Tuple<Melronor.Ir.ScalarExpression, FSharpList<Statement>>> Item1
            {
                [DebuggerNonUserCode] get => this._obj.item1;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            public FSharpList<Statement> Item2
            {
                [DebuggerNonUserCode] get => this._obj.item2;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            public int Item3
            {
                [DebuggerNonUserCode] get => this._obj.item3;
            }
        }
    }

    /// <summary>
    /// Immutable record. The public getters below expose the fields, and their CompilationMapping
    /// indices 0 to 4 follow constructor order.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Program : IEquatable<Program>, System.Collections.IStructuralEquatable, IComparable<Program>, IComparable,
        System.Collections.IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ProgramName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Variable> VariableList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Instruction> InstructionList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string SourceOrigin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int ScanPeriod;

        /// <summary>
        /// Keeps Program's fields and properties for reflection-based formatting when the assembly
        /// is trimmed.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                           DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(Program))]
        public Program(
            string name,
            FSharpList<Variable> variables,
            FSharpList<Instruction> instructions,
            string origin,
            int scanPeriodMs)
        {
            // Arguments are stored unchanged with no null or range checks. A null list later makes
            // GetHashCode and Equals(obj, comp) throw NullReferenceException.
            this.ProgramName = name;
            this.VariableList = variables;
            this.InstructionList = instructions;
            this.SourceOrigin = origin;
            this.ScanPeriod = scanPeriodMs;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Name
        {
            [DebuggerNonUserCode] get => this.ProgramName;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<Variable> Variables
        {
            [DebuggerNonUserCode] get => this.VariableList;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpList<Instruction> Instructions
        {
            [DebuggerNonUserCode] get => this.InstructionList;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string Origin
        {
            [DebuggerNonUserCode] get => this.SourceOrigin;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int ScanPeriodMs
        {
            [DebuggerNonUserCode] get => this.ScanPeriod;
        }

        /// <summary>
        /// Formats the whole record, including the variable and instruction lists, with the
        /// structured %+A specifier.
        /// </summary>
        public override string ToString()
        {
            PrintfFormat<FSharpFunc<Program, string>, Unit, string, string> printf = new PrintfFormat<FSharpFunc<Program, string>, Unit, string, string, Program>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString(printf).Invoke(this);
        }

        /// <summary>
        /// Starts with an ordinal name comparison, then hands off to PlcProgram.ComparePrograms for
        /// the rest.
        /// </summary>
        public int CompareTo(Program obj)
        {
            if (this == null)
                if (obj == null) return 0;
                else return -1;
            if (obj == null) return 1;
            // CompareOrdinal compares UTF-16 code units. For example, "Alpha" against "Beta" is
            // negative because 'A' is below 'B'.
            int num1 = string.CompareOrdinal(this.ProgramName, obj.ProgramName);
            // A negative name result is returned at once. A zero or positive result goes to the
            // helper together with both programs, and the helper decides the final value.
            if (num1 < 0) return num1;
            return PlcProgram.ComparePrograms(this, obj, num1, null);
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-Program argument.
        /// </summary>
        public int CompareTo(object obj) => this.CompareTo((Program)obj);

        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            // The cast runs before the null checks, so an argument of the wrong type throws before
            // null is considered.
            Program structuralComparisonObject = (Program)obj;
            if (this == null)
                if (obj == null) return 0;
                else return -1;
            if (obj == null) return 1;
            int num1 = string.CompareOrdinal(this.ProgramName, structuralComparisonObject.ProgramName);
            if (num1 < 0) return num1;
            // Same name-first rule as the plain CompareTo, but the caller's comparer is passed on
            // for the remaining fields.
            return PlcProgram.CompareProgramsWithComparer(comp, this, structuralComparisonObject, num1, null);
        }

        /// <summary>
        /// Folds the fields from last to first. Each step computes field + (prev &lt;&lt; 6) +
        /// (prev &gt;&gt; 2) + the fixed constant, and the arithmetic wraps in the default
        /// unchecked context.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this == null) return 0;
            // The seed is 0, so both shift terms add nothing on the first step.
            int index1 = 0;
            // Example: with ScanPeriod 100, num1 = 100 + 0 + 0 - 1640531527 = -1640531427.
            int num1 = this.ScanPeriod + (index1 << 6) + (index1 >> 2) + -1640531527;
            string origin = this.SourceOrigin;
            // A null origin adds 0. string.GetHashCode is randomized per process on .NET Core, so
            // these hashes are not stable across runs and must not be persisted.
            int num2 = ((origin != null) ? origin.GetHashCode() : 0) + (num1 << 6) + (num1 >> 2) + -1640531527;
            // The lists hash structurally with the comparer, so equal contents give equal values,
            // and element order changes the result.
            int num3 = this.InstructionList.GetHashCode(comp) + (num2 << 6) + (num2 >> 2) + -1640531527;
            int num4 = this.VariableList.GetHashCode(comp) + (num3 << 6) + (num3 >> 2) + -1640531527;
            string name = this.ProgramName;
            // The name enters last, with the same null-to-0 rule as the origin.
            int num5 = (name != null ? name.GetHashCode() : 0) + (num4 << 6) + (num4 >> 2) + -1640531527;
            return num5;
        }

        /// <summary>
        /// The parameterless hash uses FSharp.Core's generic equality comparer, matching how the
        /// override below compares the lists.
        /// </summary>
        public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(Program obj, System.Collections.IEqualityComparer comp)
        {
            if (this == null)
                return obj == null;
            if (obj == null) return false;
            // Short-circuits on the first mismatch. Strings compare ordinally, and the lists
            // compare structurally with the given comparer.
            return string.Equals(this.ProgramName, obj.ProgramName) && this.VariableList.Equals((object)obj.VariableList, comp) &&
                   this.InstructionList.Equals((object)obj.InstructionList, comp) &&
                   string.Equals(this.SourceOrigin, obj.SourceOrigin) && this.ScanPeriod == obj.ScanPeriod;
        }

        /// <summary>
        /// Returns false for null or for any object that is not a Program.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is Program sumtypeObj &&
                                                                                     this.Equals(sumtypeObj, comp);

        /// <summary>
        /// Equality without a comparer: the lists are compared with FSharp.Core generic equality.
        /// </summary>
        public bool Equals(Program obj)
        {
            if (this == null)
                return obj == null;
            // A name mismatch makes the whole value 0. Otherwise the list results and the
            // origin/period result are combined as 0/1 bits with the non-short-circuiting &, so
            // both list comparisons always run, and the result is true only when every bit is 1.
            return !(obj == null) && (!string.Equals(this.ProgramName, obj.ProgramName) ? 0 : (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.VariableList, obj.VariableList) ? 1 : 0)
                                                                               & (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.InstructionList, obj.InstructionList) ? 1 : 0) &
                                                                               (!string.Equals(this.SourceOrigin, obj.SourceOrigin) ? 0 : (this.ScanPeriod == obj.ScanPeriod ? 1 : 0))) == 1;
        }

        /// <summary>
        /// The object override accepts only Programs and delegates to the typed Equals above.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is Program sumtypeObj && this.Equals(sumtypeObj);
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class Token : IEquatable<Token>, System.Collections.IStructuralEquatable, IComparable<Token>, IComparable,
        System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The three fields are exposed through the getter-only Text, Offset and Line properties
        /// below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string TokenText;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int TokenOffset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int TokenLine;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal string Text
        {
            [DebuggerNonUserCode] get => this.TokenText;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal int Offset
        {
            [DebuggerNonUserCode] get => this.TokenOffset;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal int Line
        {
            [DebuggerNonUserCode] get => this.TokenLine;
        }
    }
}
