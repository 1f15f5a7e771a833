/*
 * Supplies the ordering, equality and hashing routines for the program model's variables,
 * instructions, statements, programs, address spans and address-collision exceptions, plus helpers
 * that turn data type names and address size codes into bit widths and raise unsupported-construct
 * errors. Each comparison walks its fields in a fixed order, compares strings ordinally, and
 * returns at the first non-zero result, so the field order is the sort order. Every hash routine
 * folds its fields one at a time into a running int with the same shift-and-add mixing step. The
 * WithComparer variants differ from the plain ones only in handing the caller's comparer to nested
 * comparisons instead of the F# generic comparer.
 */
namespace Melronor.Codegen
{
    using Melronor.Core;
    using Melronor.Ir;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class PlcProgram
    {
        /// <summary>
        /// Orders two variables by name, then data type, then initial value, then direction, and
        /// finally the optional address. A later field is consulted only when every earlier field
        /// is equal, so two variables with different names never reach the data type check.
        /// </summary>
        internal static int CompareVariables(PlcProgram.Variable @this, PlcProgram.Variable obj, Unit unitVar)
        {
            // Ordinal comparison goes by character code, not culture, so "Zeta" sorts before
            // "alpha" because 'Z' (90) is below 'a' (97). The result's magnitude is not limited to
            // -1 or 1, so callers must test only its sign.
            int num = string.CompareOrdinal(@this.variableName, obj.variableName);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.variableDataType, obj.variableDataType);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.initialValue, obj.initialValue);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.directionValue, obj.directionValue);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            // The address option is compared with F# structural comparison, under which None sorts
            // before any Some, and two Some values are ordered by their strings.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.addressOption, obj.addressOption);
        }

        /// <summary>
        /// Same field order as CompareVariables, but the supplied comparer is used for the optional
        /// address, so a custom comparer changes only that last step.
        /// </summary>
        internal static int CompareVariablesWithComparer(IComparer comp, PlcProgram.Variable @this, PlcProgram.Variable objTemp, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.variableName, objTemp.variableName);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.variableDataType, objTemp.variableDataType);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.initialValue, objTemp.initialValue);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.directionValue, objTemp.directionValue);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.addressOption, objTemp.addressOption);
        }

        /// <summary>
        /// Orders instructions by target name, then expression, then optional guard, then kind
        /// name, and finally the origin line number.
        /// </summary>
        internal static int CompareInstructions(PlcProgram.Instruction @this, PlcProgram.Instruction obj, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.targetName, obj.targetName);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            // The expression comparison is delegated to ScalarExpression's own structural
            // CompareTo with the generic comparer, so its ordering rules decide ties between
            // instructions that share a target.
            int num2 = @this.expressionValue.CompareTo(obj.expressionValue, genericComparer);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // An instruction without a guard (None) sorts ahead of any guarded instruction that
            // matches on target and expression.
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarExpression>>(LanguagePrimitives.GenericComparer, @this.guardValue, obj.guardValue);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.kindName, obj.kindName);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            int num5 = @this.originLineNumber;
            int other = obj.originLineNumber;
            // Unlike the string steps, this final integer step yields exactly -1, 0 or 1; for
            // example, line numbers 12 and 7 give 1.
            if (num5 > other) return 1; if (num5 < other) return -1; return 0;
        }

        /// <summary>
        /// Mirrors CompareInstructions field for field, passing the caller's comparer into both the
        /// expression comparison and the guard comparison.
        /// </summary>
        internal static int CompareInstructionsWithComparer(IComparer comp, PlcProgram.Instruction @this, PlcProgram.Instruction objTemp, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.targetName, objTemp.targetName);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = @this.expressionValue.CompareTo(objTemp.expressionValue, comp);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, @this.guardValue, objTemp.guardValue);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.kindName, objTemp.kindName);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            int num5 = @this.originLineNumber;
            int other = objTemp.originLineNumber;
            if (num5 > other) return 1; if (num5 < other) return -1; return 0;
        }

        /// <summary>
        /// Builds the instruction hash by folding fields in the order origin line, kind, guard,
        /// expression, target, stage, index. Because each step shifts the running value, swapping
        /// two fields' values normally changes the result.
        /// </summary>
        internal static int GetInstructionHashCode(IEqualityComparer comp, PlcProgram.Instruction @this, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + (@this.originLineNumber + ((num << 6) + (num >> 2)));
            string text = @this.kindName;
            int textHash;
            // A null string contributes 0 instead of calling GetHashCode on it, so a null kind and
            // a kind whose string hash happens to be 0 mix identically.
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, @this.guardValue) + ((num << 6) + (num >> 2)));
            // The expression hash goes through ScalarExpression's structural GetHashCode with the
            // same comparer, so it tracks the comparer the caller supplies.
            num = -1640531527 + (@this.expressionValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            text = @this.targetName;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            // The stage name and instruction index are mixed in here even though neither
            // comparison in this file reads them.
            text = @this.stageName;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.instructionIndex + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Orders two statements of the same case. An assignment is ordered by its name, then its
        /// expression, then its integer item; a branch by its first, then its second structured
        /// item, then its integer item.
        /// </summary>
        internal static int CompareStatements(PlcProgram.Statement @this, PlcProgram.Statement obj, Unit unitVar)
        {
            if (@this is Statement.Assign)
            {
                // Both operands are cast to the Assign case, so the caller must ensure the other
                // statement is also an assignment; otherwise the cast raises InvalidCastException.
                Statement.Assign assign = (Statement.Assign)@this;
                Statement.Assign assign2 = (Statement.Assign)obj;
                int num = string.CompareOrdinal(assign.item1, assign2.item1);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                int num2 = assign.item2.CompareTo(assign2.item2, genericComparer);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int item = assign.item3;
                int item2 = assign2.item3;
                if (item > item2) return 1; if (item < item2) return -1; return 0;
            }
            else
            {
                // Any statement that is not an Assign is treated as a Branch here, and the other
                // statement must be a Branch for the cast to succeed.
                Statement.Branch branch = (Statement.Branch)@this;
                Statement.Branch branch2 = (Statement.Branch)obj;
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                int num3 = branch.item1.CompareTo(branch2.item1, genericComparer);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                int num4 = branch.item2.CompareTo(branch2.item2, genericComparer);
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                int item3 = branch.item3;
                int item4 = branch2.item3;
                if (item3 > item4) return 1; if (item3 < item4) return -1; return 0;
            }
        }

        /// <summary>
        /// Same case split and field order as CompareStatements, but nested expression comparisons
        /// use the supplied comparer.
        /// </summary>
        internal static int CompareStatementsWithComparer(IComparer comp, PlcProgram.Statement @this, PlcProgram.Statement objTemp, Unit unitVar)
        {
            if (@this is Statement.Assign)
            {
                Statement.Assign assign = (Statement.Assign)@this;
                Statement.Assign assign2 = (Statement.Assign)objTemp;
                int num = string.CompareOrdinal(assign.item1, assign2.item1);
                if (num < 0)
                {
                    return num;
                }
                if (num > 0)
                {
                    return num;
                }
                int num2 = assign.item2.CompareTo(assign2.item2, comp);
                if (num2 < 0)
                {
                    return num2;
                }
                if (num2 > 0)
                {
                    return num2;
                }
                int item = assign.item3;
                int item2 = assign2.item3;
                if (item > item2) return 1; if (item < item2) return -1; return 0;
            }
            else
            {
                Statement.Branch branch = (Statement.Branch)@this;
                Statement.Branch branch2 = (Statement.Branch)objTemp;
                int num3 = branch.item1.CompareTo(branch2.item1, comp);
                if (num3 < 0)
                {
                    return num3;
                }
                if (num3 > 0)
                {
                    return num3;
                }
                int num4 = branch.item2.CompareTo(branch2.item2, comp);
                if (num4 < 0)
                {
                    return num4;
                }
                if (num4 > 0)
                {
                    return num4;
                }
                int item3 = branch.item3;
                int item4 = branch2.item3;
                if (item3 > item4) return 1; if (item3 < item4) return -1; return 0;
            }
        }

        /// <summary>
        /// Hashes a statement by case, folding the integer item first and the name or leading
        /// structured item last.
        /// </summary>
        internal static int GetStatementHashCode(IEqualityComparer comp, PlcProgram.Statement @this, Unit unitVar)
        {
            int num = 0;
            if (@this is Statement.Assign)
            {
                Statement.Assign assign = (Statement.Assign)@this;
                // Assignments start their mix from 0 while branches start from 1, so the two cases
                // begin from different seeds.
                num = 0;
                num = -1640531527 + (assign.item3 + ((num << 6) + (num >> 2)));
                num = -1640531527 + (assign.item2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                string text = assign.item1;
                int textHash;
                if (text != null)
                {
                    textHash = ((object)text).GetHashCode();
                }
                else
                {
                    textHash = 0;
                }
                num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            }
            else
            {
                Statement.Branch branch = (Statement.Branch)@this;
                // With seed 1 the first step adds (1 << 6) + (1 >> 2) = 64 + 0 = 64 to the mix,
                // which the assignment seed of 0 does not.
                num = 1;
                num = -1640531527 + (branch.item3 + ((num << 6) + (num >> 2)));
                num = -1640531527 + (branch.item2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (branch.item1.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            }
            return num;
        }

        /// <summary>
        /// Tests structural equality of two statements: different cases are never equal, and within
        /// a case every field must match, with nested values compared through the supplied equality
        /// comparer.
        /// </summary>
        internal static bool StatementsEqual(PlcProgram.Statement @this, PlcProgram.Statement obj, IEqualityComparer comp, Unit unitVar)
        {
            // Checking both tags first means the casts below run only when both statements are the
            // same case.
            bool flag = @this is Statement.Branch;
            bool otherIsBranch = obj is Statement.Branch;
            if (flag == otherIsBranch)
            {
                if (@this is Statement.Assign)
                {
                    Statement.Assign assign = (Statement.Assign)@this;
                    Statement.Assign assign2 = (Statement.Assign)obj;
                    // String.Equals here is ordinal and case-sensitive; when the names differ,
                    // control falls through to the final return of false.
                    if (string.Equals(assign.item1, assign2.item1))
                    {
                        if (!assign.item2.Equals(assign2.item2, comp))
                        {
                            return false;
                        }
                        int item = assign.item3;
                        int item2 = assign2.item3;
                        return item == item2;
                    }
                }
                else
                {
                    Statement.Branch branch = (Statement.Branch)@this;
                    Statement.Branch branch2 = (Statement.Branch)obj;
                    // For branches the first item must match before the second and the integer
                    // item are examined; a mismatch on the first also falls through to false.
                    if (branch.item1.Equals(branch2.item1, comp))
                    {
                        if (!branch.item2.Equals(branch2.item2, comp))
                        {
                            return false;
                        }
                        int item3 = branch.item3;
                        int item4 = branch2.item3;
                        return item3 == item4;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Orders programs by variable list, then instruction list, then source origin, then scan
        /// period. A positive n that the caller has already computed is returned at once, skipping
        /// the field walk; zero or negative n goes on to compare fields.
        /// </summary>
        internal static int ComparePrograms(PlcProgram.Program @this, PlcProgram.Program obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            // F# lists compare element by element with each element's own ordering, so the
            // variable and instruction orderings above decide list order, and a list that is a
            // prefix of another sorts first.
            int num = @this.VariableList.CompareTo(obj.VariableList, genericComparer);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = @this.InstructionList.CompareTo(obj.InstructionList, genericComparer);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // The source origin is compared ordinally, so it breaks ties only between programs
            // whose variable and instruction lists are equal.
            int num3 = string.CompareOrdinal(@this.SourceOrigin, obj.SourceOrigin);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // The scan period is the last tie-breaker and yields exactly -1, 0 or 1.
            int num4 = @this.ScanPeriod;
            int other = obj.ScanPeriod;
            if (num4 > other) return 1; if (num4 < other) return -1; return 0;
        }

        /// <summary>
        /// Same short-circuit on a positive n and the same field order as ComparePrograms, with the
        /// supplied comparer used for both lists.
        /// </summary>
        internal static int CompareProgramsWithComparer(IComparer comp, PlcProgram.Program @this, PlcProgram.Program objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            int num = @this.VariableList.CompareTo(objTemp.VariableList, comp);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = @this.InstructionList.CompareTo(objTemp.InstructionList, comp);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.SourceOrigin, objTemp.SourceOrigin);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = @this.ScanPeriod;
            int other = objTemp.ScanPeriod;
            if (num4 > other) return 1; if (num4 < other) return -1; return 0;
        }

        /// <summary>
        /// Hashes an address-collision exception from its message, address, symbol, finding code
        /// and target, in that order, with null strings contributing 0.
        /// </summary>
        internal static int GetCollisionExceptionHashCode(Exception @this, Unit unitVar)
        {
            // The argument must be an AddressCollisionException; any other exception type makes
            // this cast throw InvalidCastException.
            PlcProgram.AddressCollisionException collision = (PlcProgram.AddressCollisionException)@this;
            int num = 0;
            string text = collision.message;
            int textHash;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            text = collision.address;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            text = collision.symbol;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            text = collision.findingCode;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            text = collision.target;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Always throws, so it never returns a value. The generic return type lets a call stand in
        /// an expression position of any type, such as one arm of a match.
        /// </summary>
        internal static T ThrowUnsupported<T>(string message)
        {
            // The fixed prefix is placed before the caller's text, so "REAL array" becomes
            // "PLC_PROGRAM_UNSUPPORTED: REAL array".
            string message2 = "PLC_PROGRAM_UNSUPPORTED: " + message;
            throw new InvalidOperationException(message2);
        }

        /// <summary>
        /// Orders address spans by symbol, then address, then start bit, then length in bits; the
        /// area field is not consulted here. Like ComparePrograms, a positive n is returned as is,
        /// without comparing fields.
        /// </summary>
        internal static int CompareAddrSpans(PlcProgram.AddrSpan @this, PlcProgram.AddrSpan obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            int num = string.CompareOrdinal(@this.symbol2, obj.symbol2);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.address2, obj.address2);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // Start bits are 64-bit values compared directly, so large bit offsets are ordered
            // exactly without narrowing to int.
            long left = @this.startBit;
            long right = obj.startBit;
            int num3;
            if (left > right) num3 = 1; else if (left < right) num3 = -1; else num3 = 0;
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            left = @this.lengthBits;
            right = obj.lengthBits;
            if (left > right) return 1; if (left < right) return -1; return 0;
        }

        /// <summary>
        /// Unlike CompareAddrSpans, this ordering puts the area first, then symbol, address, start
        /// bit and length, so spans in different areas separate before any other field is read.
        /// </summary>
        internal static int CompareAddrSpansOrdinal(PlcProgram.AddrSpan @this, PlcProgram.AddrSpan objTemp, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.area, objTemp.area);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.symbol2, objTemp.symbol2);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.address2, objTemp.address2);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            long left = @this.startBit;
            long right = objTemp.startBit;
            int num4;
            if (left > right) num4 = 1; else if (left < right) num4 = -1; else num4 = 0;
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            left = @this.lengthBits;
            right = objTemp.lengthBits;
            if (left > right) return 1; if (left < right) return -1; return 0;
        }

        /// <summary>
        /// Hashes an address span by length, start bit, address, symbol and area, folding the
        /// numeric fields first.
        /// </summary>
        internal static int GetAddrSpanHashCode(PlcProgram.AddrSpan @this, Unit unitVar)
        {
            int num = 0;
            long bits = @this.lengthBits;
            // The long is folded to an int by XORing its high half into its low half; a start bit
            // of 4294967296 gives 4294967296 ^ 1 = 4294967297, which truncates to 1.
            num = -1640531527 + ((int)(bits ^ bits >> 32) + ((num << 6) + (num >> 2)));
            bits = @this.startBit;
            num = -1640531527 + ((int)(bits ^ bits >> 32) + ((num << 6) + (num >> 2)));
            string text = @this.address2;
            int textHash;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            text = @this.symbol2;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            text = @this.area;
            if (text != null)
            {
                textHash = ((object)text).GetHashCode();
            }
            else
            {
                textHash = 0;
            }
            num = -1640531527 + (textHash + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Maps a data type name to its width in bits after passing it through normaliseDataType.
        /// Names are matched exactly against the listed elementary types, for example "DINT" gives
        /// 32 and "LREAL" gives 64.
        /// </summary>
        internal static long GetTypeBitWidth(string dt)
        {
            string a = PlcProgram.normaliseDataType(dt);
            if (string.Equals(a, "BOOL"))
            {
                return 1L;
            }
            if (string.Equals(a, "BYTE") || string.Equals(a, "SINT") || string.Equals(a, "USINT"))
            {
                return 8L;
            }
            if (string.Equals(a, "INT") || string.Equals(a, "UINT") || string.Equals(a, "WORD"))
            {
                return 16L;
            }
            if (string.Equals(a, "DINT") || string.Equals(a, "UDINT") || string.Equals(a, "DWORD") || string.Equals(a, "REAL") || string.Equals(a, "TIME"))
            {
                return 32L;
            }
            if (string.Equals(a, "LINT") || string.Equals(a, "ULINT") || string.Equals(a, "LWORD") || string.Equals(a, "LREAL") || string.Equals(a, "LTIME"))
            {
                return 64L;
            }
            if (string.Equals(a, "STRING"))
            {
                // STRING is sized at a fixed 256 bits regardless of any declared length.
                return 256L;
            }
            // Any name not listed above falls back to 32 bits instead of failing, so an unknown
            // type is laid out as a 32-bit value.
            return 32L;
        }

        /// <summary>
        /// Maps a single address size code to its width: X is 1 bit, B 8, W 16, D 32 and L 64.
        /// Matching is ordinal and case-sensitive, so "b" does not match B.
        /// </summary>
        internal static long GetSizeCodeBitWidth(string code)
        {
            if (string.Equals(code, "X"))
            {
                return 1L;
            }
            if (string.Equals(code, "B"))
            {
                return 8L;
            }
            if (string.Equals(code, "W"))
            {
                return 16L;
            }
            if (string.Equals(code, "D"))
            {
                return 32L;
            }
            if (string.Equals(code, "L"))
            {
                return 64L;
            }
            // Any other code, including null or lowercase letters, is treated as a single bit.
            return 1L;
        }
    }
}
