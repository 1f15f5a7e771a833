using System;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // Part 017 (second helper): quick-fix sentences, guard constant folding, record equality.
    public class CoreRecordsAndGuardsTests
    {
        static GuardExpressions.Token Tok(string kind, string text) => new GuardExpressions.Token(kind, text, 1, 1, 1, 1 + text.Length);

        static GuardExpressions.Expr Int(long n) => GuardExpressions.Expr.NewLiteral(Tok("INT", n.ToString()), GuardExpressions.Value.NewInteger(n));

        static readonly FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>> NoRefs =
            FuncConvert.FromFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>>(r =>
                FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Unresolved, r.Token, "unresolved")));

        [Fact]
        public void RepairSentenceInADiagnosticReadsBackAsOneReplace()
        {
            string message = "Unknown type. " + CoreEngine.repairSentence(3, "itn", "int32");
            FSharpOption<Tuple<int, string, string>> fix = CoreEngine.tryParseQuickFix(message);
            Assert.NotNull(fix);
            Assert.Equal(Tuple.Create(3, "itn", "int32"), fix.Value);
        }

        [Fact]
        public void MessageWithInsertAndReplaceGivesBothEditsInOrderButNoSingleFix()
        {
            string message = CoreEngine.insertAfterSentence(2, "observe X;") + " " + CoreEngine.repairSentence(5, "a", "b");
            FSharpList<CoreEngine.QuickFixEdit> edits = CoreEngine.tryParseQuickFixEdits(message);
            Assert.Equal(2, edits.Length);
            Assert.True(edits.Head.IsQuickFixInsertAfter);
            Assert.True(edits.Tail.Head.IsQuickFixReplace);
            Assert.Null(CoreEngine.tryParseQuickFix(message));
        }

        [Fact]
        public void ConstantIntegerSumIsFoldedToInt32()
        {
            var sum = GuardExpressions.Expr.NewBinary(Tok("OP", "+"), "+", Int(40), Int(2));
            var result = GuardExpressions.typeCheck(NoRefs, sum);
            Assert.True(result.IsOk);
            Assert.True(result.ResultValue.Item1.IsInt32);
            Assert.Equal(GuardExpressions.Value.NewInteger(42), result.ResultValue.Item2.Value);
        }

        [Fact]
        public void ConstantSumPastInt32IsABoundsProblem()
        {
            var sum = GuardExpressions.Expr.NewBinary(Tok("OP", "+"), "+", Int(2147483647), Int(1));
            var result = GuardExpressions.typeCheck(NoRefs, sum);
            Assert.True(result.IsError);
            Assert.True(result.ErrorValue.Kind.IsBounds);
        }

        [Fact]
        public void DivisionByConstantZeroIsATypeProblem()
        {
            var div = GuardExpressions.Expr.NewBinary(Tok("OP", "/"), "/", Int(1), Int(0));
            var result = GuardExpressions.typeCheck(NoRefs, div);
            Assert.True(result.IsError);
            Assert.True(result.ErrorValue.Kind.IsType);
        }

        [Fact]
        public void RegexInputCheckRejectsAnUnclosedSetAndANestedRepeat()
        {
            Assert.True(SecurityUtils.validateRegexInput(@"^[a-z]+\d*$"));
            Assert.False(SecurityUtils.validateRegexInput("[a-z"));
            // Words with optional spaces, repeated: a slow match on a long word that does not end the line.
            Assert.False(SecurityUtils.validateRegexInput(@"^(\w+\s?)+$"));
        }

    }
}
