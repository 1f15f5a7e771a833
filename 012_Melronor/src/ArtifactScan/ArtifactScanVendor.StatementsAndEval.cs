/*
 * Turns a Structured Text token array into statement and expression trees, then evaluates those
 * expressions against variable and function-block tables. Parsing is recursive descent.
 * ParseStatements reads identifier-led statements. Conditions, right-hand sides and call arguments
 * go through ParseOrExpr, whose leaves come from ParsePrimaryExpression. Every parser shares one
 * mutable `pos` reference: PeekToken reads at it and NextToken advances it, so each routine
 * consumes exactly its own construct and leaves `pos` on the next token. evalVStExpr walks a
 * finished expression tree, returning an Ok value or the first MissingSymbolFault met.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PrintfModule = Microsoft.FSharp.Core.PrintfModule;

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanVendor
  {
    /// <summary>
    /// Parses one primary: an identifier form, a number, a string or a parenthesised group,
    /// advancing `pos` past it. It throws InvalidOperationException at end of input or on any other
    /// token tag.
    /// </summary>
    internal static Melronor.ArtifactScan.ArtifactScanVendor.VStExpr ParsePrimaryExpression(FSharpMap<string, int> enumMap, Melronor.ArtifactScan.ArtifactScanVendor.StToken2[] toks, FSharpRef<int> pos, Microsoft.FSharp.Core.Unit unitVar0)
    {
      FSharpOption<ArtifactScanVendor.StToken2> fsharpOption = PeekToken(toks, pos, null);
      if (fsharpOption != null)
      {
        switch (fsharpOption.Value.Tag)
        {
          case 0:
          {
            // The identifier is consumed before any lookahead, so the PeekToken further down sees
            // the token after it. TRUE and FALSE, in any case, become boolean constants at once
            // and never reach the call or member checks.
            string item2 = ((ArtifactScanVendor.StToken2.TIdent)fsharpOption.Value).Text2;
            ArtifactScanVendor.StToken2 stTok4 = NextToken(toks, pos, null);
            if (item2.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
            {
              return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEConst(ScalarValue.NewBooleanValue(true));
            }
            if (item2.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
            {
              return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEConst(ScalarValue.NewBooleanValue(false));
            }
            FSharpOption<ArtifactScanVendor.StToken2> fsharpOption5 = PeekToken(toks, pos, null);
            if (fsharpOption5 != null)
            {
              switch (fsharpOption5.Value.Tag)
              {
                // An identifier followed by '(' is a one-argument operator application, with the
                // identifier text as the operator name. For example, "NOT(a)" gives EUnary("NOT",
                // EVar "a"). Only a single expression is parsed before ')' is required.
                case 5:
                {
                  ArtifactScanVendor.StToken2 stTok5 = NextToken(toks, pos, null);
                  Melronor.ArtifactScan.ArtifactScanVendor.VStExpr inner = ParseOrExpr(enumMap, toks, pos, null);
                  ExpectToken(toks, pos, ArtifactScanVendor.TagSixCheck.Instance, "')'");
                  return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEUnary(item2, inner);
                }
                // A tag-10 token joins a qualifier and a member name, and only one such level is
                // read. A self qualifier yields a plain variable. If the member is in enumMap and
                // the qualifier starts with "E_" (any case), the result is the enum constant: with
                // enumMap {Running→2}, "E_State.Running" gives EConst 2. With the same map,
                // "Motor.Running" gives EMember("Motor","Running").
                case 10:
                {
                  ArtifactScanVendor.StToken2 stTok6 = NextToken(toks, pos, null);
                  string name = ExpectIdentifier(toks, pos, null);
                  if (IsSelfQualifier(item2))
                  {
                    return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEVar(name);
                  }
                  FSharpOption<int> fsharpOption7 = MapModule.TryFind<string, int>(name, enumMap);
                  if (fsharpOption7 != null)
                  {
                    FSharpOption<int> fsharpOption8 = fsharpOption7;
                    if (item2.StartsWith("E_", StringComparison.OrdinalIgnoreCase))
                    {
                      int num = fsharpOption8.Value;
                      return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEConst(ScalarValue.NewIntegerValue(num));
                    }
                  }
                  return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEMember(item2, name);
                }
              }
            }
            // A bare identifier found in enumMap becomes an integer constant before the variable
            // case is tried. A variable sharing an enum member's name therefore parses as that
            // constant.
            FSharpOption<int> fsharpOption9 = MapModule.TryFind<string, int>(item2, enumMap);
            if (fsharpOption9 != null)
            {
              FSharpOption<int> fsharpOption10 = fsharpOption9;
              int num2 = fsharpOption10.Value;
              return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEConst(ScalarValue.NewIntegerValue(num2));
            }
            return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEVar(item2);
          }
          case 1:
          {
            // The literal text is typed by parseTypedLiteral, which also receives enumMap. A None
            // result aborts the parse with the literal in the message.
            string text = ((ArtifactScanVendor.StToken2.TNumber)fsharpOption.Value).Literal;
            ArtifactScanVendor.StToken2 stTok3 = NextToken(toks, pos, null);
            FSharpOption<ScalarValue> fsharpOption3 = parseTypedLiteral(null, enumMap, text);
            if (fsharpOption3 == null)
            {
              throw new global::System.InvalidOperationException(global::System.String.Concat("Invalid numeric literal in ST: ", text));
            }
            return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEConst(fsharpOption3.Value);
          }
          case 2:
          {
            string item = ((ArtifactScanVendor.StToken2.TString)fsharpOption.Value).Content;
            ArtifactScanVendor.StToken2 stTok2 = NextToken(toks, pos, null);
            return Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.NewEConst(ScalarValue.NewStringValue(item));
          }
          // A parenthesised group returns its inner tree unwrapped, so grouping affects only the
          // tree shape and adds no node.
          case 5:
          {
            ArtifactScanVendor.StToken2 stTok = NextToken(toks, pos, null);
            Melronor.ArtifactScan.ArtifactScanVendor.VStExpr inner = ParseOrExpr(enumMap, toks, pos, null);
            ExpectToken(toks, pos, ArtifactScanVendor.TagSixTest.Instance, "')'");
            return inner;
          }
        }
      }
      // Reached when no token is left (the option prints as None) or when the tag matches no case.
      // The message carries the current position.
      string arg3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<FSharpOption<ArtifactScanVendor.StToken2>, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<FSharpOption<ArtifactScanVendor.StToken2>, string>>, Unit, string, string, Tuple<int, FSharpOption<ArtifactScanVendor.StToken2>>>("Unexpected token in ST expression at %d: %A")).Invoke(pos.contents).Invoke(fsharpOption);
      throw new global::System.InvalidOperationException(arg3);
    }

    /// <summary>
    /// Reads an identifier and at most one tag-10 member, dropping a self qualifier. For example,
    /// "Fb1.Q" returns "Fb1.Q", while a self-qualified "x" returns just "x". Any further tag-10
    /// token stays unconsumed for the caller.
    /// </summary>
    internal static string ParseQualifiedName(Melronor.ArtifactScan.ArtifactScanVendor.StToken2[] toks, FSharpRef<int> pos, Microsoft.FSharp.Core.Unit unitVar0)
    {
      string text = ExpectIdentifier(toks, pos, null);
      FSharpOption<ArtifactScanVendor.StToken2> fsharpOption = PeekToken(toks, pos, null);
      if (fsharpOption != null)
      {
        FSharpOption<ArtifactScanVendor.StToken2> fsharpOption2 = fsharpOption;
        if (fsharpOption2.Value.Tag == 10)
        {
          ArtifactScanVendor.StToken2 stTok = NextToken(toks, pos, null);
          string arg = ExpectIdentifier(toks, pos, null);
          if (IsSelfQualifier(text))
          {
            return arg;
          }
          return global::System.String.Concat(text, ".", arg);
        }
      }
      return text;
    }

    /// <summary>
    /// Collects statements in source order until tokens run out or an identifier in stopWords
    /// appears. The stop word is left unconsumed so the caller can match it; the IF branch relies
    /// on this to see ELSIF, ELSE and END_IF. Identifiers are upper-cased before the lookup, so
    /// stopWords entries must be uppercase to match.
    /// </summary>
    internal static FSharpList<ArtifactScanVendor.StructuredTextStatement> ParseStatements(FSharpMap<string, int> enumMap, Melronor.ArtifactScan.ArtifactScanVendor.StToken2[] toks, FSharpRef<int> pos, FSharpSet<string> stopWords)
    {
      List<ArtifactScanVendor.StructuredTextStatement> list = new List<ArtifactScanVendor.StructuredTextStatement>();
      var flag = true;
      // `flag` ends the loop early, either at a stop word or when no token can be peeked.
      while (pos.contents < toks.Length && flag)
      {
        FSharpOption<ArtifactScanVendor.StToken2> fsharpOption = PeekToken(toks, pos, null);
        if (fsharpOption == null)
        {
          flag = false;
          continue;
        }
        switch (fsharpOption.Value.Tag)
        {
          case 0:
            break;
          // A tag-8 token (';') at statement start is skipped, so empty statements such as ";;"
          // add nothing to the list.
          case 8:
          {
            ArtifactScanVendor.StToken2 stTok = NextToken(toks, pos, null);
            continue;
          }
          // Every statement must begin with an identifier; any other leading tag is an error.
          default:
          {
            string arg14 = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<FSharpOption<ArtifactScanVendor.StToken2>, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<FSharpOption<ArtifactScanVendor.StToken2>, string>>, Unit, string, string, Tuple<int, FSharpOption<ArtifactScanVendor.StToken2>>>("Unexpected statement token at %d: %A")).Invoke(pos.contents).Invoke(fsharpOption);
            throw new global::System.InvalidOperationException(arg14);
          }
        }
        var tIdent = (ArtifactScanVendor.StToken2.TIdent)fsharpOption.Value;
        var item = tIdent.Text2;
        var flag3 = stopWords.Contains(item.ToUpperInvariant());
        if (flag3)
        {
          flag = false;
          continue;
        }
        // The IF body is parsed recursively with ELSIF/ELSE/END_IF as stop words. A nested IF
        // inside the body consumes its own END_IF before this level resumes, which is what makes
        // nesting work.
        var flag4 = tIdent.Text2.Equals("IF", StringComparison.OrdinalIgnoreCase);
        if (flag4)
        {
          ArtifactScanVendor.StToken2 stTok2 = NextToken(toks, pos, null);
          Melronor.ArtifactScan.ArtifactScanVendor.VStExpr aCondition = ParseOrExpr(enumMap, toks, pos, null);
          ExpectToken(toks, pos, ArtifactScanVendor.IsThenKeyword.ThenKeywordMatcher, "THEN");
          FSharpList<ArtifactScanVendor.StructuredTextStatement> aBody = ParseStatements(enumMap, toks, pos, new FSharpSet<string>(FSharpList<string>.Cons("ELSIF", FSharpList<string>.Cons("ELSE", FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty)))));
          var list2 = new List<Tuple<Melronor.ArtifactScan.ArtifactScanVendor.VStExpr, FSharpList<ArtifactScanVendor.StructuredTextStatement>>>();
          list2.Add(new Tuple<Melronor.ArtifactScan.ArtifactScanVendor.VStExpr, FSharpList<ArtifactScanVendor.StructuredTextStatement>>(aCondition, aBody));
          // Each ELSIF appends a (condition, body) pair after the IF pair, so the list order
          // matches the source and the first entry is the IF branch.
          while (MatchKeyword(toks, pos, "ELSIF"))
          {
            ArtifactScanVendor.StToken2 stTok3 = NextToken(toks, pos, null);
            Melronor.ArtifactScan.ArtifactScanVendor.VStExpr aCondition2 = ParseOrExpr(enumMap, toks, pos, null);
            ExpectToken(toks, pos, ArtifactScanVendor.IsThenKeywordBinding.ThenKeywordBindingMatcher, "THEN");
            FSharpList<ArtifactScanVendor.StructuredTextStatement> aBody2 = ParseStatements(enumMap, toks, pos, new FSharpSet<string>(FSharpList<string>.Cons("ELSIF", FSharpList<string>.Cons("ELSE", FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty)))));
            list2.Add(new Tuple<Melronor.ArtifactScan.ArtifactScanVendor.VStExpr, FSharpList<ArtifactScanVendor.StructuredTextStatement>>(aCondition2, aBody2));
          }
          FSharpList<ArtifactScanVendor.StructuredTextStatement> source;
          // The ELSE body stops only at END_IF. Without an ELSE, the else part is an empty list
          // rather than absent.
          if (MatchKeyword(toks, pos, "ELSE"))
          {
            ArtifactScanVendor.StToken2 stTok4 = NextToken(toks, pos, null);
            source = ParseStatements(enumMap, toks, pos, new FSharpSet<string>(FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty)));
          }
          else
          {
            source = FSharpList<ArtifactScanVendor.StructuredTextStatement>.Empty;
          }
          FSharpList<ArtifactScanVendor.StructuredTextStatement> aElse = source;
          ExpectToken(toks, pos, ArtifactScanVendor.IsEndIfKeyword.EndIfKeywordMatcher, "END_IF");
          // A ';' after END_IF is optional and is consumed when present, so "END_IF;" and "END_IF"
          // both end the statement.
          FSharpOption<ArtifactScanVendor.StToken2> fsharpOption5 = PeekToken(toks, pos, null);
          FSharpOption<ArtifactScanVendor.StToken2> fsharpOption6 = fsharpOption5;
          int num;
          if (fsharpOption6 != null && fsharpOption6.Value.Tag == 8)
          {
            num = 1;
          }
          else
          {
            num = 0;
          }
          if (num != 0)
          {
            ArtifactScanVendor.StToken2 stTok5 = NextToken(toks, pos, null);
          }
          list.Add(ArtifactScanVendor.StructuredTextStatement.NewSIf(SeqModule.ToList<Tuple<Melronor.ArtifactScan.ArtifactScanVendor.VStExpr, FSharpList<ArtifactScanVendor.StructuredTextStatement>>>(list2), aElse));
          continue;
        }
        // Any other statement starts with a possibly qualified name. It is then either an
        // assignment (tag 3, ':=') ending in ';', or a function-block call opened by '('.
        string aName = ParseQualifiedName(toks, pos, null);
        FSharpOption<ArtifactScanVendor.StToken2> fsharpOption7 = PeekToken(toks, pos, null);
        if (fsharpOption7 != null && fsharpOption7.Value.Tag == 3)
        {
          ArtifactScanVendor.StToken2 stTok6 = NextToken(toks, pos, null);
          // The right-hand side is parsed by ParseOrExpr, and a ';' is then required.
          ArtifactScanVendor.VStExpr aRhs = ParseOrExpr(enumMap, toks, pos, null);
          ExpectToken(toks, pos, ArtifactScanVendor.IsTokenKindEight.TokenKindEightMatcher, "';'");
          list.Add(ArtifactScanVendor.StructuredTextStatement.NewSAssign(aName, aRhs));
          continue;
        }
        if (fsharpOption7 != null && fsharpOption7.Value.Tag == 5)
        {
          ArtifactScanVendor.StToken2 stTok7 = NextToken(toks, pos, null);
          // list3 holds input bindings (pin := expression). list4 holds output bindings (pin =>
          // qualified target name).
          List<Tuple<string, Melronor.ArtifactScan.ArtifactScanVendor.VStExpr>> list3 = new List<Tuple<string, Melronor.ArtifactScan.ArtifactScanVendor.VStExpr>>();
          List<Tuple<string, string>> list4 = new List<Tuple<string, string>>();
          FSharpOption<ArtifactScanVendor.StToken2> fsharpOption9 = PeekToken(toks, pos, null);
          // Binds pins until ')' is peeked. If tokens run out, the loop stops and the following
          // ExpectToken for ')' reports the problem.
          while (fsharpOption9 != null && fsharpOption9.Value.Tag != 6)
          {
            string aPin = ExpectIdentifier(toks, pos, null);
            FSharpOption<ArtifactScanVendor.StToken2> fsharpOption10 = PeekToken(toks, pos, null);
            if (fsharpOption10 != null && fsharpOption10.Value.Tag == 3)
            {
              ArtifactScanVendor.StToken2 stTok8 = NextToken(toks, pos, null);
              Melronor.ArtifactScan.ArtifactScanVendor.VStExpr item3 = ParseOrExpr(enumMap, toks, pos, null);
              list3.Add(new Tuple<string, Melronor.ArtifactScan.ArtifactScanVendor.VStExpr>(aPin, item3));
            }
            else if (fsharpOption10 != null && fsharpOption10.Value.Tag == 4)
            {
              ArtifactScanVendor.StToken2 stTok9 = NextToken(toks, pos, null);
              string item4 = ParseQualifiedName(toks, pos, null);
              list4.Add(new Tuple<string, string>(aPin, item4));
            }
            else
            {
              string arg10 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<FSharpOption<ArtifactScanVendor.StToken2>, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<FSharpOption<ArtifactScanVendor.StToken2>, string>>, Unit, string, string, Tuple<string, FSharpOption<ArtifactScanVendor.StToken2>>>("Expected := or => in FB call %s, got %A")).Invoke(aName).Invoke(fsharpOption10);
              throw new global::System.InvalidOperationException(arg10);
            }
            fsharpOption9 = PeekToken(toks, pos, null);
            // The tag-7 separator between bindings is optional, so bindings without it are
            // accepted too.
            if (fsharpOption9 != null && fsharpOption9.Value.Tag == 7)
            {
              ArtifactScanVendor.StToken2 stTok10 = NextToken(toks, pos, null);
            }
            fsharpOption9 = PeekToken(toks, pos, null);
          }
          ExpectToken(toks, pos, ArtifactScanVendor.IsTokenKindSix.TokenKindSixMatcher, "')'");
          ExpectToken(toks, pos, ArtifactScanVendor.IsTokenKindEightCheck.TokenKindEightCheckMatcher, "';'");
          // For example, "T1(IN := x, PT := 5, Q => done);" gives SFbCall("T1",
          // [("IN",x),("PT",5)], [("Q","done")]).
          list.Add(ArtifactScanVendor.StructuredTextStatement.NewSFbCall(aName, SeqModule.ToList<Tuple<string, Melronor.ArtifactScan.ArtifactScanVendor.VStExpr>>(list3), SeqModule.ToList<Tuple<string, string>>(list4)));
          continue;
        }
        // The name was followed by something other than ':=' or '(', or by nothing at all.
        string arg7 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<FSharpOption<ArtifactScanVendor.StToken2>, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<FSharpOption<ArtifactScanVendor.StToken2>, string>>>, Unit, string, string, Tuple<string, int, FSharpOption<ArtifactScanVendor.StToken2>>>("Unexpected token after %s at %d: %A")).Invoke(aName).Invoke(pos.contents).Invoke(fsharpOption7);
        throw new global::System.InvalidOperationException(arg7);
      }
      return SeqModule.ToList<ArtifactScanVendor.StructuredTextStatement>(list);
    }

    /// <summary>
    /// Evaluates an expression tree. `env` holds plain variables by name, and `subInsts` maps an
    /// instance name to that instance's pin values. Name matching follows the dictionaries' own
    /// comparers. Operator meaning comes from applyUnaryOp and applyBinaryOp; this method only
    /// resolves operands and passes faults upward.
    /// </summary>
    internal static FSharpResult<ScalarValue, ArtifactScanFault> evalVStExpr(Dictionary<string, ScalarValue> env, Dictionary<string, Dictionary<string, ScalarValue>> subInsts, Melronor.ArtifactScan.ArtifactScanVendor.VStExpr expr)
    {
      switch (expr.Tag)
      {
        // Tags 1–4 are handled here; any other tag falls through to the EConst cast after the
        // switch.
        case 1:
        {
          var eVar = (Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.EVar)expr;
          var name = eVar.Name2;
          ScalarValue value = null;
          if (env.TryGetValue(name, out value))
          {
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(value);
          }
          return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault("Undefined ST/SCL symbol: " + name));
        }
        case 2:
        {
          var eMember = (Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.EMember)expr;
          var name = eMember._memberName;
          string baseName = eMember._baseName;
          global::System.Collections.Generic.Dictionary<string, ScalarValue> dictionary = null;
          // The instance is looked up before the pin, so the two faults differ. For example, an
          // unknown instance "M" gives "Undefined FB instance: M", while a missing pin gives
          // "Undefined FB pin M.x".
          if (subInsts.TryGetValue(baseName, out dictionary))
          {
            ScalarValue value = null;
            if (dictionary.TryGetValue(name, out value))
            {
              return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(value);
            }
            FSharpFunc<string, FSharpFunc<string, string>> arg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Undefined FB pin %s.%s"));
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault(arg.Invoke(baseName).Invoke(name)));
          }
          return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault("Undefined FB instance: " + baseName));
        }
        case 3:
        {
          var eUnary = (Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.EUnary)expr;
          var name = eUnary.Op;
          var inner = eUnary._inner;
          // A fault in the operand is returned as is, and the operator is never applied.
          var fsharpResult = evalVStExpr(env, subInsts, inner);
          FSharpResult<ScalarValue, ArtifactScanFault> fsharpResult2 = fsharpResult;
          if (!fsharpResult2.IsOk)
          {
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(fsharpResult2.ErrorValue);
          }
          return applyUnaryOp(name, fsharpResult.ResultValue);
        }
        case 4:
        {
          var eBinary = (Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.EBinary)expr;
          var inner = eBinary.Right2;
          var name = eBinary.Op;
          var lhs = eBinary.Left2;
          // Both operands are evaluated before either result is checked, so nothing
          // short-circuits. When both fail, the left fault is the one returned.
          var fsharpResult = evalVStExpr(env, subInsts, lhs);
          var fsharpResult3 = evalVStExpr(env, subInsts, inner);
          FSharpResult<ScalarValue, ArtifactScanFault> fsharpResult4 = fsharpResult;
          if (!fsharpResult4.IsOk)
          {
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(fsharpResult4.ErrorValue);
          }
          FSharpResult<ScalarValue, ArtifactScanFault> fsharpResult5 = fsharpResult3;
          if (!fsharpResult5.IsOk)
          {
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(fsharpResult3.ErrorValue);
          }
          return applyBinaryOp(name, fsharpResult.ResultValue, fsharpResult3.ResultValue);
        }
      }
      // The constant's stored value is returned unchanged as Ok.
      var eConst = (Melronor.ArtifactScan.ArtifactScanVendor.VStExpr.EConst)expr;
      var item = eConst.Value;
      return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(item);
    }

    /// <summary>
    /// Returns the identifier declaration pattern from PlantFeatures.VariableDeclarationPatterns on
    /// each access.
    /// </summary>
    internal static global::System.Text.RegularExpressions.Regex varDeclLineRegex
    {
      get
      {
        var r = PlantFeatures.VariableDeclarationPatterns.IdentifierDeclarationPattern;
        return r;
      }
    }
  }
}
