/*
 * Checks the literals and expressions in input and output channel specs of an SDF document and
 * appends an error diagnostic to a shared list for each problem found. Input conditions are
 * checked for ordering used on bool or string channels, for each literal, and for a range whose
 * lower bound sorts above its upper bound. Output values are checked for int32 range, float32
 * finiteness, and whether a guard expression parses, type-checks and matches the declared channel
 * type. Most reports go through addDiag, which locates the error by a text needle and shares the
 * duplicate flag, keyword set and source context. Reports that have expression tokens go through
 * transitionDiagnosticMaybeExpr and get an exact span instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    internal static void requireInputAllowsOrdering(SdfDocument sdf, List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string path, AstInputSpec inp)
    {
        // Computed once and passed to every literal check below, so all of them use the same
        // language-version rule.
        var ds2v2 = string.Equals(sdf.LanguageVersion, "ds2/v2");
        var condition = inp.Condition;
        if (condition is AstInputCondition.InputRange ir)
        {
            var lo = ir._lo;
            var hi = ir._hi;
            // Bool and string inputs reject a numeric range outright, and their bounds are then
            // not checked as literals.
            if (string.Equals(inp.DataType, "bool") || string.Equals(inp.DataType, "string"))
                addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E020", FSharpOption<string>.Some("DS2-E101"), "error", path, inp.DataType, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Numeric range condition 'in [...]' is not valid on '%s' input channel")).Invoke(inp.DataType), defaultFixHintFor("DS2-E020"));
            else
            {
                // The same literal check as the other cases. It returns None when the bound does
                // not match, and then the order check is skipped, since there is no key to
                // compare.
                var resLo = inputScalarLiteralMatchFromRaw(diags, msgIsDuplicate, declarationKeywords, path, inp, ds2v2, ctxOpt, false, false, lo);
                var resHi = inputScalarLiteralMatchFromRaw(diags, msgIsDuplicate, declarationKeywords, path, inp, ds2v2, ctxOpt, false, false, hi);
                if (resLo != null && resHi != null)
                {
                    var loKey = resLo.Value.Item2;
                    var hiKey = resHi.Value.Item2;
                    // A positive result means the lower key sorts after the upper key. For
                    // example, range [10, 2] gives keys 10 and 2, the result is above zero and
                    // DS2-E009 is reported. Equal bounds pass.
                    if (compareNumericLiterals(loKey, hiKey) > 0)
                        addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E009", FSharpOption<string>.Some("DS2-E103"), "error", path, lo, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Input range lower bound '%s' exceeds upper bound '%s'")), lo, hi), defaultFixHintFor("DS2-E009"));
                }
            }
        }
        else if (condition is AstInputCondition.InputCompare ic)
        {
            var rhs = ic._rhs;
            var op = ic._op;
            // Equality operators stay allowed on bool and string channels. Only the four ordering
            // operators are rejected there.
            if ((string.Equals(op, "<") || string.Equals(op, "<=") || string.Equals(op, ">") || string.Equals(op, ">=")) && (string.Equals(inp.DataType, "bool") || string.Equals(inp.DataType, "string")))
                addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E020", FSharpOption<string>.Some("DS2-E101"), "error", path, op, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Ordering comparison '%s' is not valid on '%s' input channel")), op, inp.DataType), defaultFixHintFor("DS2-E020"));
            else
                inputScalarLiteralMatchFromRaw(diags, msgIsDuplicate, declarationKeywords, path, inp, ds2v2, ctxOpt, false, true, rhs);
        }
        else
        {
            // Any condition that is neither a range nor a compare is taken to be a set. The cast
            // throws for any other case.
            var vals = ((AstInputCondition.InputSet)condition)._items;
            var vs = vals;
            var tail = vs.TailOrNull;
            // An F# list ends in a node whose TailOrNull is null, so the loop visits each item
            // once, and an empty set checks nothing.
            while (tail != null)
            {
                var val = vs.HeadOrDefault;
                inputScalarLiteralMatchFromRaw(diags, msgIsDuplicate, declarationKeywords, path, inp, ds2v2, ctxOpt, false, false, val);
                vs = tail;
                tail = vs.TailOrNull;
            }
        }
    }

    internal static void transitionDiagnosticMaybeExpr(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, string path, string needleFallback, FSharpOption<Tok[]> exprToksOpt, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string code, FSharpOption<string> specCodeOpt, bool useExprSpan, string msg, string hint)
    {
        // The exact token span is used only when the caller asks for it and tokens exist.
        // Otherwise the error falls back to locating needleFallback in the source.
        if (useExprSpan)
        {
            if (exprToksOpt is { } ts)
            {
                // The span runs from the start of the first token to the end of the last, so the
                // tokens array must not be empty. This path adds the diagnostic directly, not
                // through addDiag.
                var first = ts.Value[0];
                var last = ts.Value[ts.Value.Length - 1];
                // When no spec code is given, the default for this code is used.
                diags.Add(new Diagnostic(code, Operators.DefaultArg(specCodeOpt, defaultSpecCodeFor(code)), "error", path, first.Line, first.Column, last.EndLine, last.EndColumn, msg, hint));
            }
            else
                addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, code, specCodeOpt, "error", path, needleFallback, msg, hint);
        }
        else
            addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, code, specCodeOpt, "error", path, needleFallback, msg, hint);
    }

    internal static void requireOutputLiteralNumericMagnitudeMaybeExpr(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, string path, string needleFallback, FSharpOption<Tok[]> exprToksOpt, string roleLabel, string rawLit, bool isActiveRole, string normVal, string litTy, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, Unit unitVar)
    {
        if (string.Equals(litTy, "int32"))
        {
            // The bounds are compared as literal strings on the normalized value, so a value like
            // 2147483648 is caught even if it does not fit in a machine int. The message shows
            // rawLit, not normVal, so the user sees what they wrote.
            if (compareNumericLiterals(normVal, "-2147483648") < 0 || compareNumericLiterals(normVal, "2147483647") > 0)
            {
                // An active role with expression tokens gets a token span. Any other case is
                // located by the raw literal text.
                if (isActiveRole && exprToksOpt != null)
                    transitionDiagnosticMaybeExpr(diags, msgIsDuplicate, declarationKeywords, path, needleFallback, exprToksOpt, ctxOpt, "DS2-E009", FSharpOption<string>.Some("DS2-E103"), true, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Output '%s' integer value '%s' is outside the int32 range -2147483648..2147483647")), roleLabel, rawLit), defaultFixHintFor("DS2-E009"));
                else
                    addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E009", FSharpOption<string>.Some("DS2-E103"), "error", path, rawLit, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Output '%s' integer value '%s' is outside the int32 range -2147483648..2147483647")), roleLabel, rawLit), defaultFixHintFor("DS2-E009"));
            }
        }
        else if (string.Equals(litTy, "float32") && !isFiniteFloat32Literal(normVal))
        {
            if (isActiveRole && exprToksOpt != null)
                transitionDiagnosticMaybeExpr(diags, msgIsDuplicate, declarationKeywords, path, needleFallback, exprToksOpt, ctxOpt, "DS2-E009", FSharpOption<string>.Some("DS2-E103"), true, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Output '%s' float32 value '%s' is not finite")), roleLabel, rawLit), defaultFixHintFor("DS2-E009"));
            else
                addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E009", FSharpOption<string>.Some("DS2-E103"), "error", path, rawLit, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Output '%s' float32 value '%s' is not finite")), roleLabel, rawLit), defaultFixHintFor("DS2-E009"));
        }
    }

    internal static string expressionTypeToChannelSpecToken(GuardExpressions.ScalarType scalarType)
    {
        // The tags for int32, float32 and string map to their own names. Any other tag maps to
        // bool.
        switch (scalarType.Tag)
        {
            case GuardExpressions.ScalarType.Tags.Int32:
                return "int32";
            case GuardExpressions.ScalarType.Tags.Float32:
                return "float32";
            case GuardExpressions.ScalarType.Tags.String:
                return "string";
            default:
                return "bool";
        }
    }

    internal static FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> ds2v3FilterCheckTypeOutcomeToDominantSystemDeclaration(SdfDocument sdf, GuardExpressions.Reference reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> baseRes, GuardExpressions.Segment varSeg, GuardExpressions.Segment sysSeg, Unit unitVar)
    {
        // An empty index list leaves just the name. With indices the name becomes, for example,
        // name S with indices 1 and 2 gives S[1,2], which is the form looked up among the project
        // systems.
        var domFullName = sysSeg.indices.TailOrNull == null
            ? sysSeg.name
            : FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s[%s]")), sysSeg.name, string.Join(",", sysSeg.indices));
        var matchesOnDominant = ListModule.Filter(new SystemNamed(domFullName), sdf.Project.Systems);
        // This pattern holds only for a list with exactly one element. Zero or several matching
        // systems return baseRes unchanged.
        if (matchesOnDominant.TailOrNull is { } xs1 && xs1.TailOrNull == null)
        {
            var sys = matchesOnDominant.HeadOrDefault;
            var fromVar = ListModule.Filter(new VariableHasName(varSeg.name), sys.Variables);
            // Likewise, exactly one variable with that name must exist in the system, or the base
            // outcome stands.
            if (fromVar.TailOrNull is { } xsv && xsv.TailOrNull == null)
            {
                var vdecl = fromVar.HeadOrDefault;
                var fromDecl = expressionScalarType(vdecl.TypeName);
                // A declared type name that does not map to a scalar type leaves the base outcome
                // in place.
                if (fromDecl == null)
                    return baseRes;
                else if (baseRes.Tag == 1)
                {
                    var smat = fromDecl.Value;
                    return FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>.NewOk(smat);
                }
                else
                {
                    // The base resolution succeeded and the variable also resolves, so the
                    // reference is reported as ambiguous instead of one meaning being picked.
                    var pk = GuardExpressions.ProblemKind.Unresolved;
                    var rloc = reference.Token;
                    var msgPref = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Expression reference '%s' is ambiguous between a variable and another declaration in '%s'."));
                    return FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(pk, rloc, FSharpFunc<string, string>.InvokeFast(msgPref, GuardExpressions.referenceText(reference), sys.Name)));
                }
            }
            else
                return baseRes;
        }
        else
            return baseRes;
    }

    internal static void requireOutputRhsGuardLiterals(SdfDocument sdf, List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, string path, string needleFallback, int systemIdx, FSharpOption<int> flowIdxOpt, FSharpList<string> boundNames, AstOutputSpec outp, FSharpOption<Tok[]> exprToksOpt, string roleLabel, string rawLit, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, Unit unitVar)
    {
        FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> parsedOutcome;
        // Tokens are parsed when present. Otherwise the raw literal text is parsed, so both paths
        // yield the same Parsed or Problem result.
        if (exprToksOpt != null)
            parsedOutcome = GuardExpressions.parseTokens(false, Array.ConvertAll(exprToksOpt.Value, expressionToken));
        else
            parsedOutcome = GuardExpressions.parse(false, rawLit);
        // Tag 0 is Ok. Any other tag is a parse problem.
        if (parsedOutcome.Tag != 0)
        {
            var prob = parsedOutcome.ErrorValue;
            var diag = expressionDiagnosticFor(sdf.LanguageVersion, path, prob);
            // With tokens, the diagnostic built from the problem is added directly. Without
            // tokens, only its code, spec code, message and hint are kept, and the error is
            // located by needleFallback through addDiag.
            if (exprToksOpt != null)
                diags.Add(diag);
            else
                addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, diag.Code, FSharpOption<string>.Some(diag.SpecCode), "error", path, needleFallback, diag.Message, diag.FixHint);
        }
        else
        {
            var parsedSpan = parsedOutcome.ResultValue;
            // References are resolved using the system index, the optional flow index and the
            // names already bound.
            FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>> resolveReferenceDominantConsultingVarBlocks = new bmo(sdf, systemIdx, flowIdxOpt, boundNames);
            var typechecked = GuardExpressions.typeCheck(resolveReferenceDominantConsultingVarBlocks, parsedSpan.Expression);
            // A type-check failure is reported the same way as a parse failure, by the same
            // token-or-needle rule.
            if (typechecked.Tag != 0)
            {
                var prob = typechecked.ErrorValue;
                var diag = expressionDiagnosticFor(sdf.LanguageVersion, path, prob);
                if (exprToksOpt != null)
                    diags.Add(diag);
                else
                    addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, diag.Code, FSharpOption<string>.Some(diag.SpecCode), "error", path, needleFallback, diag.Message, diag.FixHint);
            }
            else
            {
                var ty = typechecked.ResultValue.Item1;
                var tyStr = expressionTypeToChannelSpecToken(ty);
                // The expression's type is turned into a channel token and compared as a string
                // with the declared type. For example, an int32 expression on a float32 output is
                // reported. useExprSpan is true, so the span is used whenever tokens exist and the
                // needle otherwise.
                if (!string.Equals(tyStr, outp.DataType))
                    transitionDiagnosticMaybeExpr(diags, msgIsDuplicate, declarationKeywords, path, needleFallback, exprToksOpt, ctxOpt, "DS2-E020", FSharpOption<string>.Some("DS2-E101"), true, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("Output '%s' expression '%s' (%s) does not match declared channel type '%s'")), roleLabel, rawLit, tyStr, outp.DataType), defaultFixHintFor("DS2-E020"));
            }
        }
    }
}
