/*
 * Parses Structured Text statement bodies from a token array into trees of IF branches and
 * assignments, then lowers those trees into a flat list of guarded instructions. ParseExpression
 * and ParseStatements share a cursor held in the int ref pos, and each call leaves the token that
 * ended it unconsumed for the caller. EmitStatements walks the parsed trees and turns every IF
 * clause into a PLC_BRANCH_n boolean local, through NewBranchVariable and a counter shared across
 * the whole recursion. It emits a reset and a capture for that local and passes the combined guard
 * down to nested bodies. EmitInstruction numbers each instruction and labels it with a stage name
 * from FindStageName. The other helpers normalize scalar values, map lower-case operator names to
 * small integer codes, and order FBinary nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanSt
  {
    // val ParseExpression : tokens: StToken [] -> varsByName: System.Collections.Generic.Dictionary<string,StVarDecl> -> pos: int ref -> stopTexts: string list -> TypedExpr
    internal static TypedExpr ParseExpression(StToken[] tokens, Dictionary<string, StVarDecl> varsByName, FSharpRef<int> pos, FSharpList<string> stopTexts)
    {
      // Leaves the parse to the five-argument overload, which advances pos. This wrapper only
      // checks the token that ends the expression.
      TypedExpr expr = ParseExpression(tokens, varsByName, pos, 1, 0);
      // This token is not consumed, so the caller still has to take it, for example with
      // ExpectWord "THEN". The parse must leave pos inside the array.
      StToken tok = tokens[pos.contents];
      bool endsExpr = ListModule.Exists<string>((FSharpFunc<string, bool>) new TokenTextMatcher(tok), stopTexts);
      if (endsExpr)
      {
      }
      else
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> thunk = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string, int>>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("Expected %s after ST expression, got '%s' at line %d"));
        ArtifactScanSt.failLoad<Unit>(FSharpFunc<string, string>.InvokeFast<int, string>(new CurryStringStringToIntLink(thunk), StringModule.Concat("/", (System.Collections.Generic.IEnumerable<string>) stopTexts), tok.Text, tok.Line));
      }
      return expr;
    }

    // val ParseStatements : tokens: StToken [] -> varsByName: System.Collections.Generic.Dictionary<string,StVarDecl> -> pos: int ref -> stops: string list -> Statement list
    internal static FSharpList<Statement> ParseStatements(StToken[] tokens, Dictionary<string, StVarDecl> varsByName, FSharpRef<int> pos, FSharpList<string> stops)
    {
      List<Statement> stmts = new System.Collections.Generic.List<Statement>(){};
      // The stop check runs before the EOF check. Reaching TokEof returns the statements collected
      // so far without an error, so a missing END_IF is left to the caller's next ExpectWord.
      while (
        !(
          global::Microsoft.FSharp.Collections.ListModule.Exists<string>((Microsoft.FSharp.Core.FSharpFunc<string, bool>) new CurrentTokenMatcher(tokens, pos), stops) || object.Equals(tokens[(int) pos.contents].Kind, (StTokenKind.TokEof) as object)))
      {
        // The keyword is compared after ToUpperInvariant, so "if" and "If" also open a branch. Any
        // other token is parsed as an assignment.
        if (string.Equals(tokens[(int) pos.contents].Text.ToUpperInvariant(), "IF"))
        {
          StToken ifTok = NextToken(tokens, pos, null);
          List<System.Tuple<ScalarExpression, FSharpList<Statement>>> clauses = new System.Collections.Generic.List<System.Tuple<ScalarExpression, FSharpList<Statement>>>(){};
          // The condition must be followed by THEN. ParseExpression reports any other following
          // token.
          TypedExpr cond = ParseExpression(tokens, varsByName, pos, FSharpList<string>.Cons("THEN", FSharpList<string>.Empty));
          StType condType = cond.Type;
          StType boolType = ArtifactScanSt.StType.TyBool;
          // Only an expression typed exactly TyBool passes. Any other type is reported by its
          // Name, together with the line of the IF keyword.
          if (!object.Equals(condType, (boolType) as object))
          {
            FSharpFunc<string, FSharpFunc<int, string>> thunk = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int>>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("IF condition requires BOOL, got %s at line %d"));
            ArtifactScanSt.failLoad<Unit>(FSharpFunc<string, int>.InvokeFast<string>(new CurryStringToIntBridge(thunk), cond.Type.Name, ifTok.Line));
          }
          else
          {
          }
          ExpectWord(tokens, pos, "THEN");
          // The body is parsed by a recursive call that stops at ELSIF, ELSE or END_IF without
          // consuming it. A nested IF consumes its own END_IF inside that call, so it does not end
          // the outer body.
          clauses.Add(new System.Tuple<ScalarExpression, FSharpList<Statement>>(cond.Expr, ArtifactScanSt.ParseStatements(tokens, varsByName, pos, FSharpList<string>.Cons("ELSIF", FSharpList<string>.Cons("ELSE", FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty))))));
          // Each ELSIF appends a clause in source order. The order matters, because EmitStatements
          // guards each clause by the captures of the clauses before it.
          while (string.Equals(tokens[(int) pos.contents].Text.ToUpperInvariant(), "ELSIF"))
          {
            StToken elsifTok = NextToken(tokens, pos, null);
            cond = ParseExpression(tokens, varsByName, pos, FSharpList<string>.Cons("THEN", FSharpList<string>.Empty));
            StType elsifCondType = cond.Type;
            StType elsifBoolType = ArtifactScanSt.StType.TyBool;
            if (!object.Equals(elsifCondType, (elsifBoolType) as object))
            {
              FSharpFunc<string, FSharpFunc<int, string>> thunk = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int>>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("ELSIF condition requires BOOL, got %s at line %d"));
              ArtifactScanSt.failLoad<Unit>(FSharpFunc<string, int>.InvokeFast<string>(new CurryStringToIntRouter(thunk), cond.Type.Name, elsifTok.Line));
            }
            else
            {
            }
            ExpectWord(tokens, pos, "THEN");
            clauses.Add(new System.Tuple<ScalarExpression, FSharpList<Statement>>(cond.Expr, ArtifactScanSt.ParseStatements(tokens, varsByName, pos, FSharpList<string>.Cons("ELSIF", FSharpList<string>.Cons("ELSE", FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty))))));
          }
          FSharpList<Statement> elseBody;
          // ELSE is optional. Without it the branch gets an empty else list, which emits nothing
          // later.
          if (string.Equals(tokens[(int) pos.contents].Text.ToUpperInvariant(), "ELSE"))
          {
            StToken elseTok = NextToken(tokens, pos, null);
            elseBody = ArtifactScanSt.ParseStatements(tokens, varsByName, pos, FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty));
          }
          else
          {
            elseBody = FSharpList<Statement>.Empty;
          }
          // Both END_IF and the following ";" are required. Either one missing goes to ExpectWord.
          ExpectWord(tokens, pos, "END_IF");
          ExpectWord(tokens, pos, ";");
          // The branch keeps the line of the IF token, and every reset and capture instruction
          // emitted for it uses that line.
          stmts.Add(ArtifactScanSt.Statement.NewStBranch(SeqModule.ToList<System.Tuple<ScalarExpression, FSharpList<Statement>>>(clauses), elseBody, ifTok.Line));
        }
        else
        {
          // The target token is consumed before it is checked, so the error messages below refer
          // to this token.
          StToken target = NextToken(tokens, pos, null);
          StTokenKind targetKind = target.Kind;
          StTokenKind wordKind = StTokenKind.TokWord;
          if (!object.Equals(targetKind, (wordKind) as object))
          {
            FSharpFunc<string, FSharpFunc<int, string>> thunk = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int>>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Expected assignment target or IF/END_PROGRAM, got '%s' at line %d"));
            ArtifactScanSt.failLoad<Unit>(FSharpFunc<string, int>.InvokeFast<string>(new CurryStringToIntAdapter(thunk), target.Text, target.Line));
          }
          else
          {
          }
          // The target text goes through validateIecIdent before it is looked up.
          ArtifactScanSt.validateIecIdent("assignment target", target.Text);
          StVarDecl decl;
          StVarDecl found;
          // The lookup uses the token text exactly as written. Whether case matters depends on the
          // comparer of the dictionary that was passed in.
          if (varsByName.TryGetValue(target.Text, out found))
          {
            decl = found;
          }
          else
          {
            FSharpFunc<string, FSharpFunc<int, string>> thunk = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int>>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Assignment to undeclared variable '%s' at line %d"));
            decl = ArtifactScanSt.failLoad<StVarDecl>(FSharpFunc<string, int>.InvokeFast<string>(new CurryStringToIntDelegate(thunk), target.Text, target.Line));
          }
          StVarDecl declared = decl;
          // A declaration whose Direction is exactly "input" cannot be written. The comparison is
          // ordinal.
          if (string.Equals(declared.Direction, "input"))
          {
            FSharpFunc<string, FSharpFunc<int, string>> thunk = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int>>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Cannot write external VAR_INPUT symbol '%s' at line %d"));
            ArtifactScanSt.failLoad<Unit>(FSharpFunc<string, int>.InvokeFast<string>(new CurryStringToIntRelayB(thunk), declared.Name, target.Line));
          }
          else
          {
          }
          // Constants are rejected as well. Both checks run before ":=" is read, so their errors
          // carry the target's line.
          if (declared.IsConstant)
          {
            FSharpFunc<string, FSharpFunc<int, string>> thunk = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int>>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Cannot write CONSTANT symbol '%s' at line %d"));
            ArtifactScanSt.failLoad<Unit>(FSharpFunc<string, int>.InvokeFast<string>(new CurryStringToIntHandler(thunk), declared.Name, target.Line));
          }
          else
          {
          }
          ExpectWord(tokens, pos, ":=");
          // The right-hand side ends at ";", which the next ExpectWord consumes.
          TypedExpr rhs = ParseExpression(tokens, varsByName, pos, FSharpList<string>.Cons(";", FSharpList<string>.Empty));
          ExpectWord(tokens, pos, ";");
          StType targetType = declared.Type;
          TypedExpr valueExpr = rhs;
          FSharpFunc<string, FSharpFunc<int, string>> contextThunk = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int>>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("assignment to %s at line %d"));
          ScalarExpression coerced = ArtifactScanSt.coerceExpr(targetType, valueExpr, FSharpFunc<string, int>.InvokeFast<string>(new CurryStringToIntInvoker(contextThunk), declared.Name, target.Line));
          // The statement stores declared.Name, the name from the declaration, rather than the
          // token text.
          stmts.Add(ArtifactScanSt.Statement.NewStAssign(declared.Name, coerced, target.Line));
        }
      }
      // Statements are returned in source order as an F# list.
      return SeqModule.ToList<Statement>(stmts);
    }

    // val FindStageName : stages: Microsoft.FSharp.Collections.FSharpList<Tuple<int,string>> -> lineOffsets: int [] -> line: int -> string
    internal static string FindStageName(FSharpList<Tuple<int, string>> stages, int[] lineOffsets, int line)
    {
      int lineStart = (line > 0 ? line <= lineOffsets.Length : false) ? lineOffsets[line - 1] : 0;
      // Stages are filtered to those OffsetAtOrBeforeMatcher accepts for the line start, and the last
      // one left is taken, so the list must be in ascending offset order for the nearest stage to
      // win.
      FSharpOption<Tuple<int, string>> lastStage = ListModule.TryLast<Tuple<int, string>>(ListModule.Filter<Tuple<int, string>>(new OffsetAtOrBeforeMatcher(lineStart), stages));
      FSharpOption<string> structured = (!object.ReferenceEquals(lastStage, null) ? FSharpOption<string>.Some(lastStage.Value.Item2) : null);
      // When no stage passes the filter, or stages is empty, the name falls back to "B0".
      return (!object.ReferenceEquals(structured, null) ? structured.Value : "B0");
    }

    // val EmitStatements : vars: System.Collections.Generic.List<StVarDecl> -> varsByName: System.Collections.Generic.Dictionary<string,StVarDecl> -> stages: Microsoft.FSharp.Collections.FSharpList<Tuple<int,string>> -> lineOffsets: int [] -> instructions: System.Collections.Generic.List<StInstruction> -> branchOrd: int ref -> parent: Microsoft.FSharp.Core.FSharpOption<ScalarExpression> -> stmts: Microsoft.FSharp.Collections.FSharpList<Statement> -> unit
    internal static void EmitStatements(List<StVarDecl> vars, Dictionary<string, StVarDecl> varsByName, FSharpList<Tuple<int, string>> stages, int[] lineOffsets, List<StInstruction> instructions, FSharpRef<int> branchOrd, FSharpOption<ScalarExpression> parent, FSharpList<Statement> stmts)
    {
      // Walks stmts in order and appends to the shared instructions list. parent is the guard
      // carried by every instruction emitted for this list, and it is None at the top level.
      for (var xStmts = stmts; !xStmts.IsEmpty; xStmts = xStmts.TailOrNull)
      {
        var matchValue = xStmts.HeadOrDefault;
        if (matchValue is Statement.StBranch)
        {
          Statement.StBranch branch = (Statement.StBranch) matchValue;
          int _line = branch._line;
          FSharpList<Statement> _elseBody = branch._elseBody;
          FSharpList<Tuple<ScalarExpression, FSharpList<Statement>>> _clauses = branch._clauses;
          // Holds the capture locals of the clauses already emitted for this IF. Later clauses and
          // the ELSE body build their guards from them.
          List<ScalarExpression> conditionVars = new System.Collections.Generic.List<ScalarExpression>(){};
          FSharpList<Tuple<ScalarExpression, FSharpList<Statement>>> clauses = _clauses;
          for (var xClauses = clauses; !xClauses.IsEmpty; xClauses = xClauses.TailOrNull)
          {
            var clause = xClauses.HeadOrDefault;
            ScalarExpression cond = clause.Item1;
            FSharpList<Statement> body = clause.Item2;
            // Folds the earlier captures into the parent guard with NegatedConjunctionFold. For
            // the first clause the list is empty, so condParent is just parent.
            FSharpOption<ScalarExpression> condParent = global::Microsoft.FSharp.Collections.SeqModule.Fold<ScalarExpression, FSharpOption<ScalarExpression>>((FSharpFunc<FSharpOption<ScalarExpression>, FSharpFunc<ScalarExpression, FSharpOption<ScalarExpression>>>) NegatedConjunctionFold.Instance, parent, (System.Collections.Generic.IEnumerable<ScalarExpression>) conditionVars);
            // branchOrd is shared by the whole recursion, so nested IFs get distinct names. At the
            // top level, IF a … ELSIF b … END_IF starting from 0 uses PLC_BRANCH_0 and then
            // PLC_BRANCH_1.
            ScalarExpression conditionVar = ArtifactScanSt.NewBranchVariable(vars, varsByName, branchOrd, null);
            string var;
            if (conditionVar is ScalarExpression.ScalarBoundReference)
            {
              var = ((ScalarExpression.ScalarBoundReference) conditionVar).Item1;
            }
            else
            {
              var = ArtifactScanSt.failLoad<string>("Invalid branch capture");
            }
            string conditionName = var;
            // The reset has no guard, so the local is set to false on every pass even when the
            // capture's guard does not hold.
            ArtifactScanSt.EmitInstruction(stages, lineOffsets, instructions, conditionName, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), null, "BRANCH_RESET", _line);
            // The capture stores the condition only under condParent. If an earlier clause or the
            // parent guard rules it out, the local stays false from the reset.
            ArtifactScanSt.EmitInstruction(stages, lineOffsets, instructions, conditionName, cond, condParent, "BRANCH_CAPTURE", _line);
            // The body is guarded by the captured local, not by cond itself, so assignments inside
            // the body to variables read by cond do not change which statements in it are guarded.
            // Example: parent None gives the guard PLC_BRANCH_0, and parent p gives p and
            // PLC_BRANCH_0.
            ArtifactScanSt.EmitStatements(vars, varsByName, stages, lineOffsets, instructions, branchOrd, FSharpOption<ScalarExpression>.Some(ArtifactScanSt.CombineConditions(parent, conditionVar)), body);
            // The capture is added only after its own body, so it appears in the guards of later
            // clauses but not in its own.
            conditionVars.Add(conditionVar);
          }
          // The ELSE body, which may be empty, is guarded by the parent and by every clause
          // capture through NegatedConjunctionFoldAlt. With no ELSE, this call emits nothing.
          ArtifactScanSt.EmitStatements(vars, varsByName, stages, lineOffsets, instructions, branchOrd, global::Microsoft.FSharp.Collections.SeqModule.Fold<ScalarExpression, FSharpOption<ScalarExpression>>((FSharpFunc<FSharpOption<ScalarExpression>, FSharpFunc<ScalarExpression, FSharpOption<ScalarExpression>>>) NegatedConjunctionFoldAlt.Instance, parent, (System.Collections.Generic.IEnumerable<ScalarExpression>) conditionVars), _elseBody);
        }
        else
        {
          Statement.StAssign x = (Statement.StAssign) matchValue;
          // An assignment carries the enclosing guard unchanged. At the top level that guard is
          // None.
          ArtifactScanSt.EmitInstruction(stages, lineOffsets, instructions, x._target, x._value, parent, "ASSIGN", x._line);
        }
      }
    }

    /// <summary>
    /// Converts a typed expression to the declared type of its target. Widening (INT to DINT,
    /// REAL to LREAL) and integer literals that fit the target are accepted; anything else fails
    /// the load, naming the context.
    /// </summary>
    internal static ScalarExpression coerceExpr(StType target, TypedExpr e, string context)
    {
      StType src = e.Type;
      // Equal types pass the expression through untouched. The conversions below are reached only
      // when the types differ.
      if (src.Equals(target)) return e.Expr;
      // Tag 2 from tag 1 is passed through with no conversion node added.
      if (target.Tag == 2 && src.Tag == 1) return e.Expr;
      // Only an expression with a FlexibleInt value may narrow to tag 1. A plain tag-2 expression
      // without one falls through to the final failure.
      if (target.Tag == 1 && src.Tag == 2 && e.FlexibleInt != null)
      {
        long v = e.FlexibleInt.Value;
        // Example: the literal 40000 assigned to an INT fails with "Integer literal 40000 out of
        // INT range in assignment to X at line N". The bounds -32768 and 32767 are themselves
        // accepted.
        if (v < -32768L || v > 32767L)
          return failLoad<ScalarExpression>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Integer literal {0} out of INT range in {1}", v, context));
        return e.Expr;
      }
      // REAL into LREAL is wrapped in a REAL_TO_LREAL unary node rather than being passed through.
      if (target.Tag == 4 && src.Tag == 3) return ScalarExpression.NewScalarUnary("REAL_TO_LREAL", e.Expr);
      // Any FlexibleInt literal becomes a float literal, so 5 becomes 5.0f. Above 2^24, values are
      // rounded to the nearest float, so 16777217 becomes 16777216.
      if (target.Tag == 3 && e.FlexibleInt != null) return ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue((float)e.FlexibleInt.Value));
      // The same integer-literal case for tag 4 builds a double literal. These two literal checks
      // only run when src differs from the target and the earlier rules did not apply.
      if (target.Tag == 4 && e.FlexibleInt != null) return ScalarExpression.NewScalarLiteral(ScalarValue.NewLRealValue((double)e.FlexibleInt.Value));
      // Every other pairing fails and names both types, for example "Cannot assign BOOL to INT in
      // assignment to X at line N".
      return failLoad<ScalarExpression>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Cannot assign {0} to {1} in {2}", src.Name, target.Name, context));
    }

    /// <summary>
    /// Declares the next PLC_BRANCH_n BOOL local that captures one IF clause and returns a
    /// reference to it.
    /// </summary>
    internal static ScalarExpression NewBranchVariable(List<StVarDecl> vars, Dictionary<string, StVarDecl> varsByName, FSharpRef<int> branchOrd, Unit unitVar0)
    {
      // The number comes from the shared counter and the counter is then incremented, so
      // successive calls yield PLC_BRANCH_0, PLC_BRANCH_1, and so on.
      string name = "PLC_BRANCH_" + branchOrd.contents.ToString(System.Globalization.CultureInfo.InvariantCulture);
      branchOrd.contents = branchOrd.contents + 1;
      // The new local is a BOOL with direction "local" and initial value false.
      StVarDecl decl = new StVarDecl(name, StType.TyBool, "local", ScalarValue.NewBooleanValue(false), false);
      vars.Add(decl);
      // The indexer overwrites any existing entry with the same name instead of throwing. A
      // declaration already named PLC_BRANCH_0 would be replaced in the dictionary while both stay
      // in vars.
      varsByName[name] = decl;
      return ScalarExpression.NewScalarBoundReference(name, ScalarKind.BooleanKind, StType.TyBool.Name);
    }

    /// <summary>
    /// The guard of a nested body: the parent guard AND this clause's capture.
    /// </summary>
    internal static ScalarExpression CombineConditions(FSharpOption<ScalarExpression> parent, ScalarExpression condition)
    {
      // None means there is no enclosing guard, so the condition stands alone. Otherwise the
      // result is a binary "and" with the parent on the left, for example p and PLC_BRANCH_1.
      return parent == null ? condition : ScalarExpression.NewScalarBinary("and", parent.Value, condition);
    }

    /// <summary>
    /// Appends one instruction, numbered by its position and labelled with the stage its line
    /// falls in.
    /// </summary>
    internal static void EmitInstruction(FSharpList<Tuple<int, string>> stages, int[] lineOffsets, List<StInstruction> instructions, string target, ScalarExpression expr, FSharpOption<ScalarExpression> guard, string kind, int line)
    {
      // The id is the list's Count before the add, so ids run 0, 1, 2 … in emission order. The
      // stage name is looked up again for every instruction.
      instructions.Add(new StInstruction(instructions.Count, FindStageName(stages, lineOffsets, line), target, expr, guard, kind, line));
    }

    // val boolTrue : ScalarValue (direct static member access)
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static ScalarValue boolTrue
    {
      get
      {
        // Each access reads the value from PlantFeatures.StructuredTextLexicon. normalizeScalar
        // uses this property and the three below it.
        return PlantFeatures.StructuredTextLexicon.TrueValue;
      }
    }

    // val boolFalse : ScalarValue (direct static member access)
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static ScalarValue boolFalse
    {
      get
      {
        return PlantFeatures.StructuredTextLexicon.FalseValue;
      }
    }

    // val intZero : ScalarValue (direct static member access)
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static ScalarValue intZero
    {
      get
      {
        return PlantFeatures.StructuredTextLexicon.ZeroValue;
      }
    }

    // val intOne : ScalarValue (direct static member access)
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static ScalarValue intOne
    {
      get
      {
        return PlantFeatures.StructuredTextLexicon.OneValue;
      }
    }

    // val normalizeScalar : v: ScalarValue -> ScalarValue
    internal static ScalarValue normalizeScalar(ScalarValue v)
    {
      ScalarValue matchValue = v;
      // Booleans map to boolTrue or boolFalse according to their payload.
      if (matchValue.Tag == ScalarValue.Tags.BooleanValue)
      {
        return ((ScalarValue.BooleanValue) matchValue).Item ? ArtifactScanSt.boolTrue : ArtifactScanSt.boolFalse;
      }
      else
      {
        // Integers 0 and 1 map to intZero and intOne. Any other integer is rebuilt with
        // NewIntegerValue, keeping the same number.
        if (matchValue.Tag == ScalarValue.Tags.IntegerValue)
        {
          int intValue = ((ScalarValue.IntegerValue) matchValue).Item;
          if (intValue == 0)
          {
            return ArtifactScanSt.intZero;
          }
          else
          {
            if (intValue == 1)
            {
              return ArtifactScanSt.intOne;
            }
            else
            {
              int i = intValue;
              return ScalarValue.NewIntegerValue(i);
            }
          }
        }
        else
        {
          // Values of every other kind are returned as given.
          ScalarValue other = matchValue;
          return other;
        }
      }
    }

    // val fastUnaryOpCode : opLower: string -> int
    internal static int fastUnaryOpCode(string opLower)
    {
      // Matching is ordinal and case-sensitive, so the caller must pass lower case. "NOT" yields
      // -1, and the REAL_TO_LREAL built by coerceExpr maps to 3 only after it is lower-cased.
      string matchValue = opLower;
      if (string.Equals(matchValue, "not"))
      {
        return 0;
      }
      else
      {
        if (string.Equals(matchValue, "+"))
        {
          return 1;
        }
        else
        {
          if (string.Equals(matchValue, "-"))
          {
            return 2;
          }
          else
          {
            if (string.Equals(matchValue, "real_to_lreal"))
            {
              return 3;
            }
            else
            {
              if (string.Equals(matchValue, "abs"))
              {
                return 4;
              }
              else
              {
                // -1 marks a name outside the five known unary operators.
                return -1;
              }
            }
          }
        }
      }
    }

    // val fastBinaryOpCode : opLower: string -> int
    internal static int fastBinaryOpCode(string opLower)
    {
      // Codes 0 to 13 follow the order of the checks below, and unknown names give -1. The "and"
      // produced by CombineConditions maps to 0.
      string matchValue = opLower;
      if (string.Equals(matchValue, "and"))
      {
        return 0;
      }
      else
      {
        if (string.Equals(matchValue, "or"))
        {
          return 1;
        }
        else
        {
          if (string.Equals(matchValue, "xor"))
          {
            return 2;
          }
          else
          {
            // Equality is matched only as "==" and "!=". The spellings "=" and "<>" return -1
            // here.
            if (string.Equals(matchValue, "=="))
            {
              return 3;
            }
            else
            {
              if (string.Equals(matchValue, "!="))
              {
                return 4;
              }
              else
              {
                if (string.Equals(matchValue, "<"))
                {
                  return 5;
                }
                else
                {
                  if (string.Equals(matchValue, "<="))
                  {
                    return 6;
                  }
                  else
                  {
                    if (string.Equals(matchValue, ">"))
                    {
                      return 7;
                    }
                    else
                    {
                      if (string.Equals(matchValue, ">="))
                      {
                        return 8;
                      }
                      else
                      {
                        // "+" and "-" also appear in fastUnaryOpCode, where they get different
                        // codes (1 and 2 instead of 9 and 10). The caller must pick the table by
                        // arity.
                        if (string.Equals(matchValue, "+"))
                        {
                          return 9;
                        }
                        else
                        {
                          if (string.Equals(matchValue, "-"))
                          {
                            return 10;
                          }
                          else
                          {
                            if (string.Equals(matchValue, "*"))
                            {
                              return 11;
                            }
                            else
                            {
                              if (string.Equals(matchValue, "/"))
                              {
                                return 12;
                              }
                              else
                              {
                                if (string.Equals(matchValue, "%"))
                                {
                                  return 13;
                                }
                                else
                                {
                                  return -1;
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    // val CompareBinary : x: FastExpr -> obj: FastExpr -> unitVar: unit -> int
    internal static int CompareBinary(FastExpr @this, FastExpr obj, Unit unitVar)
    {
      // Both arguments are cast to FBinary, so passing any other FastExpr case throws
      // InvalidCastException.
      FastExpr.FBinary y = (FastExpr.FBinary) @this;
      FastExpr.FBinary yobj = (FastExpr.FBinary) obj;
      int matchValue;
      int opCode = y._opCode;
      int otherOpCode = yobj._opCode;
      // Reduces the operator codes to a sign. Codes 9 and 11 give 0 - 1 = -1.
      matchValue = (opCode > otherOpCode ? 1 : 0) - (opCode < otherOpCode ? 1 : 0);
      if (matchValue < 0)
      {
        return matchValue;
      }
      else
      {
        if (matchValue > 0)
        {
          return matchValue;
        }
        else
        {
          // Ties on the code are broken by the ordinal comparison of the operator text. The value
          // returned can be any negative or positive number, not just -1 or 1.
          int opLowerOrder = string.CompareOrdinal(y._opLower, yobj._opLower);
          if (opLowerOrder < 0)
          {
            return opLowerOrder;
          }
          else
          {
            if (opLowerOrder > 0)
            {
              return opLowerOrder;
            }
            else
            {
              IComparer lhsComparer = LanguagePrimitives.GenericComparer;
              FastExpr lhs = y._lhs;
              FastExpr otherLhs = yobj._lhs;
              // Next the left operands are compared structurally with the generic comparer, which
              // recurses into their subtrees.
              int lhsOrder = ((IStructuralComparable) lhs).CompareTo(otherLhs, lhsComparer);
              if (lhsOrder < 0)
              {
                return lhsOrder;
              }
              else
              {
                if (lhsOrder > 0)
                {
                  return lhsOrder;
                }
                else
                {
                  IComparer rhsComparer = LanguagePrimitives.GenericComparer;
                  FastExpr rhs = y._rhs;
                  FastExpr otherRhs = yobj._rhs;
                  // The right operands decide only when the code, the text and the left operand
                  // are all equal. This gives a lexicographic order over the four fields.
                  return ((IStructuralComparable) rhs).CompareTo(otherRhs, rhsComparer);
                }
              }
            }
          }
        }
      }
    }
  }
}
