/*
 * Validates the expression origins gathered from a DS2 source and reports their problems,
 * alongside helpers for list lookups, diagnostic retagging, budget-failure reporting and link
 * expansion. validateExpressionOrigins runs each origin through a fixed chain: skip it when empty
 * or when its span already matches a diagnostic, then parse its tokens, skip it when a reference
 * satisfies akl, check scope, type-check, and finally compare with the expected type. Every stage
 * that reports a problem moves straight on to the next origin. Each report goes to
 * reportSyntaxDiagnostic together with syntaxDiags, the same list the span check at the start of
 * each origin searches. raiseWorkBudgetFailure anchors a budget diagnostic on its recorded token
 * and throws with all diagnostics collected, while expandPendingUnaryScopes splices links from dfc
 * into a link list at recorded positions.
 */
#pragma warning disable 1182, 3180, 52, 62, 77, 79, 1002, 3183
namespace Melronor.Core
{
  using System;
  using System.Collections.Generic;
  using System.Text.RegularExpressions;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;

  public static partial class CoreEngine
  {
    /// <summary>
    /// Walks the list from the head and returns true at the first element for which sameRightType(right,
    /// element) holds. An empty list returns false. The middle argument is never read.
    /// </summary>
    internal static bool existsArithmeticType<T>(CoreEngine.GuardArithmeticType right, T ignored, FSharpList<CoreEngine.GuardArithmeticType> xs1)
    {
      while (true)
      {
        // A null TailOrNull marks the empty list node, so reaching it ends the walk without a
        // match.
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<CoreEngine.GuardArithmeticType> fSharpList = xs1.TailOrNull;
        CoreEngine.GuardArithmeticType headOrDefault = xs1.HeadOrDefault;
        bool value = sameRightType(right, headOrDefault);
        if (value)
        {
          return true;
        }
        xs1 = fSharpList;
      }
    }

    /// <summary>
    /// Returns true when some element equals guardKind under ordinal string.Equals, which also
    /// pairs a null guardKind with a null element; the middle argument is never read and an empty
    /// list gives false.
    /// </summary>
    internal static bool containsGuardKind<T>(string guardKind, T ignored, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<string> fSharpList = xs1.TailOrNull;
        string headOrDefault = xs1.HeadOrDefault;
        bool value = string.Equals(guardKind, headOrDefault);
        if (value)
        {
          return true;
        }
        xs1 = fSharpList;
      }
    }

    /// <summary>
    /// Same head-first walk and ordinal comparison as containsGuardKind: false on an empty list,
    /// true at the first equal element, middle argument unread.
    /// </summary>
    internal static bool containsGuardKindInList<T>(string guardKind, T ignored, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<string> fSharpList = xs1.TailOrNull;
        string headOrDefault = xs1.HeadOrDefault;
        bool value = string.Equals(guardKind, headOrDefault);
        if (value)
        {
          return true;
        }
        xs1 = fSharpList;
      }
    }

    /// <summary>
    /// Groups names by the key from ake&lt;T&gt;.edj, lets akd&lt;T&gt;.edi pick or drop a value
    /// for each (key, members) group, and returns the picked values as a set, so equal picks
    /// collapse into one entry; an empty list gives an empty set.
    /// </summary>
    internal static FSharpSet<T> duplicateNameSet<T>(FSharpList<T> names)
    {
      FSharpList<T> fSharpList = ListModule.Choose<Tuple<T, FSharpList<T>>, T>(akd<T>.edi, ListModule.GroupBy<T, T>(ake<T>.edj, names));
      return new FSharpSet<T>(fSharpList);
    }

    /// <summary>
    /// Only an origin with a TargetField is retagged: when the diagnostic's Code is "DS2-E005", a
    /// copy comes back with the second constructor slot, the spec code slot as rebuilt in
    /// validateExpressionOrigins, set to "DS2-E102" and every other field kept; any other input is
    /// returned as the same instance.
    /// </summary>
    internal static Diagnostic retagTokenAssignmentDiagnostic(CoreEngine.ExpressionOrigin origin, Diagnostic d)
    {
      bool value;
      if (origin.TargetField == null)
      {
        value = false;
      }
      else
      {
        value = string.Equals(d.Code, "DS2-E005");
      }
      bool flag = value;
      if (flag)
      {
        return new Diagnostic(d.Code, "DS2-E102", d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message, d.FixHint);
      }

      return d;
    }

    /// <summary>
    /// Origins are handled in list order, and each reports at most one diagnostic before the loop
    /// moves on; the method returns nothing, so its results show only through
    /// reportSyntaxDiagnostic.
    /// </summary>
    internal static void validateExpressionOrigins(bool recoverOnError, List<Diagnostic> syntaxDiags, string[] sourceLines, List<CoreEngine.ExpressionOrigin> expressionOrigins, List<Tuple<string, SystemKind, FSharpOption<CoreEngine.Tok>, FSharpOption<CoreEngine.Tok>, CoreEngine.Tok>> systemHeaderSpans, SdfDocument rawSdf, FSharpRef<string> sourceLanguageVersion, Microsoft.FSharp.Core.Unit unitVar)
    {
      List<CoreEngine.ExpressionOrigin>.Enumerator enumerator = expressionOrigins.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          CoreEngine.ExpressionOrigin current = enumerator.Current;
          CoreEngine.Tok[] tokens = current.Tokens;
          bool value_;
          // forall is true only when the origin has neither tokens nor a FallbackToken, and such
          // an origin is not checked at all.
          if (tokens.Length != 0)
          {
            value_ = false;
          }
          else
          {
            value_ = current.FallbackToken == null;
          }
          bool forall = value_;
          FSharpOption<Tuple<CoreEngine.Tok, CoreEngine.Tok>> fSharpOption;
          // The span runs from the first to the last token; a token-less origin with a
          // FallbackToken uses that token as both ends.
          if (tokens.Length > 0)
          {
            fSharpOption = FSharpOption<Tuple<CoreEngine.Tok, CoreEngine.Tok>>.Some(new Tuple<CoreEngine.Tok, CoreEngine.Tok>(tokens[0], tokens[tokens.Length - 1]));
          }
          else
          {
            FSharpOption<CoreEngine.Tok> fSharpOption1 = current.FallbackToken;
            if (fSharpOption1 == null)
            {
              fSharpOption = null;
            }
            else
            {
              CoreEngine.Tok value2 = fSharpOption1.Value;
              fSharpOption = FSharpOption<Tuple<CoreEngine.Tok, CoreEngine.Tok>>.Some(new Tuple<CoreEngine.Tok, CoreEngine.Tok>(value2, value2));
            }
          }
          bool value;
          if (fSharpOption == null)
          {
            value = false;
          }
          else
          {
            FSharpOption<Tuple<CoreEngine.Tok, CoreEngine.Tok>> value3 = fSharpOption;
            CoreEngine.Tok value1 = value3.Value.Item2;
            CoreEngine.Tok item = value3.Value.Item1;
            // Start is the first token's duq and dur and end is the last token's dus and dut, the
            // fields that fill Line, Column, EndLine and EndColumn when raiseWorkBudgetFailure
            // moves a diagnostic onto a token.
            int line = item.duq;
            int column = item.dur;
            Tuple<int, int> tuple = new Tuple<int, int>(line, column);
            int num = value1.dus;
            int num1 = value1.dut;
            Tuple<int, int> tuple1 = new Tuple<int, int>(num, num1);
            // An origin whose start and end make akc true for any diagnostic already in
            // syntaxDiags is not checked further.
            value = SeqModule.Exists<Diagnostic>(new akc(tuple, tuple1), syntaxDiags);
          }
          bool flag1 = value;
          if (!forall && !flag1)
          {
            // An out-of-range SystemIndex gives None from TryItem, which leaves all three name
            // sets empty instead of throwing.
            FSharpOption<SystemDecl> fSharpOption2 = ListModule.TryItem<SystemDecl>(current.SystemIndex, rawSdf.Project.Systems);
            FSharpRef<FSharpSet<string>> fSharpRef = new(null);
            FSharpRef<FSharpSet<string>> fSharpRef1 = new(null);
            FSharpRef<FSharpSet<string>> fSharpRef2 = new(null);
            if (fSharpOption2 == null)
            {
              fSharpRef.contents = SetModule.Empty<string>();
              fSharpRef1.contents = SetModule.Empty<string>();
              fSharpRef2.contents = SetModule.Empty<string>();
            }
            else
            {
              SystemDecl value4 = fSharpOption2.Value;
              FSharpOption<int> fSharpOption3 = current.FlowIndex;
              FSharpList<string> fSharpList;
              // With a FlowIndex the works come from that flow, and an out-of-range flow index
              // gives an empty work list rather than the system's works; without one the
              // system-level works are used.
              if (fSharpOption3 != null)
              {
                int value5 = fSharpOption3.Value;
                FSharpOption<FlowDecl> fSharpOption4 = ListModule.TryItem<FlowDecl>(value5, value4.Flows);
                FSharpOption<FSharpList<string>> fSharpOption5;
                if (fSharpOption4 != null)
                {
                  FlowDecl value6 = fSharpOption4.Value;
                  fSharpOption5 = FSharpOption<FSharpList<string>>.Some(ListModule.Map<WorkDecl, string>(WorkNameSelector.Instance, value6.Works));
                }
                else
                {
                  fSharpOption5 = null;
                }
                FSharpOption<FSharpList<string>> fSharpOption6 = fSharpOption5;
                FSharpList<string> fSharpList1 = FSharpList<string>.Empty;
                if (fSharpOption6 == null)
                {
                  fSharpList = fSharpList1;
                }
                else
                {
                  fSharpList = fSharpOption6.Value;
                }
              }
              else
              {
                fSharpList = ListModule.Map<WorkDecl, string>(WorkNameSelector.Instance, value4.Works);
              }
              FSharpList<string> fSharpList2 = fSharpList;
              // The three sets come from variable names, observe names and the chosen work names
              // through duplicateNameSet, and only akl reads them in the reference check below.
              fSharpRef.contents = CoreEngine.duplicateNameSet<string>(ListModule.Map<VariableDecl, string>(akh.edm, value4.Variables));
              fSharpRef1.contents = CoreEngine.duplicateNameSet<string>(ListModule.Map<ObserveDecl, string>(aki.edn, value4.Observes));
              fSharpRef2.contents = CoreEngine.duplicateNameSet<string>(fSharpList2);
            }
            bool value7 = false;
            // Each source token is converted with expressionToken; an origin that has only a
            // FallbackToken parses an empty token array.
            GuardExpressions.Token[] tokenArray = new GuardExpressions.Token[tokens.Length];
            bool flag4 = value7;
            int num2 = 0;
            while (num2 < tokenArray.Length)
            {
              tokenArray[num2] = expressionToken(tokens[num2]);
              num2 = num2 + 1;
            }
            // The guard grammar of the DS2 parse (dgf), not the legacy one.
            FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> fSharpResult = GuardExpressions.parseTokens(flag4, tokenArray);
            // A parse failure is reported at once, with dmu moving it onto the FallbackToken when
            // there are no tokens, and the origin then gets no scope or type check.
            if (fSharpResult.IsError)
            {
              GuardExpressions.Problem errorValue = fSharpResult.ErrorValue;
              CoreEngine.reportSyntaxDiagnostic(recoverOnError, syntaxDiags, CoreEngine.problemToDiagnostic(sourceLanguageVersion, current.Path, CoreEngine.dmu(current, tokens, errorValue)));
              continue;
            }

            GuardExpressions.Parsed resultValue = fSharpResult.ResultValue;
            // When any reference in the parsed expression satisfies akl, built from the document
            // and the three name sets, the origin is left without further checks.
            if (ListModule.Exists<GuardExpressions.Reference>(new akl(rawSdf, fSharpRef, fSharpRef1, fSharpRef2), GuardExpressions.references(resultValue.Expression)))
            {
              continue;
            }

            string value8 = current.Kind;
            FSharpOption<Diagnostic> fSharpOption7;
            // Kind "output" skips the scope check; other kinds are checked with BoundNames turned
            // into a set, so repeated bound names count once.
            if (string.Equals(value8, "output"))
            {
              fSharpOption7 = null;
            }
            else
            {
              string value9 = rawSdf.LanguageVersion;
              ProjectDecl value10 = rawSdf.Project;
              int value11 = current.SystemIndex;
              FSharpOption<int> fSharpOption8 = current.FlowIndex;
              FSharpList<string> value12 = current.BoundNames;
              fSharpOption7 = CoreEngine.expressionScopeProblem(value9, value10, value11, fSharpOption8, new FSharpSet<string>(value12), current.Kind, resultValue.Expression);
            }
            FSharpOption<Diagnostic> fSharpOption9 = fSharpOption7;
            if (fSharpOption9 != null)
            {
              Diagnostic value13 = fSharpOption9.Value;
              // explainScopeDiagnostic rewrites the scope problem, and the rebuild below keeps all
              // of its fields except Path, which is set to the origin's path.
              Diagnostic diagnostic = CoreEngine.explainScopeDiagnostic(sourceLines, systemHeaderSpans, rawSdf, current, value13, resultValue.Expression);
              CoreEngine.reportSyntaxDiagnostic(recoverOnError, syntaxDiags, new Diagnostic(diagnostic.Code, diagnostic.SpecCode, diagnostic.Severity, current.Path, diagnostic.Line, diagnostic.Column, diagnostic.EndLine, diagnostic.EndColumn, diagnostic.Message, diagnostic.FixHint));
              continue;
            }

            // typeCheck resolves each reference against this origin's project, system, optional
            // flow and bound names.
            FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>> fSharpFunc = new ResolveReference(rawSdf.Project, current.SystemIndex, current.FlowIndex, current.BoundNames);
            FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem> fSharpResult1 = GuardExpressions.typeCheck(fSharpFunc, resultValue.Expression);
            if (fSharpResult1.IsError)
            {
              GuardExpressions.Problem errorValue1 = fSharpResult1.ErrorValue;
              // Type errors go through three tiers: the diagnostic from dlz when it yields one,
              // then an Unresolved problem whose message contains "token." (case-sensitive) or
              // "product field" (case-insensitive) reported through dmg, and otherwise the plain
              // problem diagnostic; the first and last tiers pass through
              // retagTokenAssignmentDiagnostic, the dmg tier does not.
              FSharpOption<Diagnostic> fSharpOption11 = CoreEngine.dlz(sourceLines, systemHeaderSpans, rawSdf, sourceLanguageVersion, current, errorValue1);
              if (fSharpOption11 != null)
              {
                Diagnostic value22 = fSharpOption11.Value;
                CoreEngine.reportSyntaxDiagnostic(recoverOnError, syntaxDiags, CoreEngine.retagTokenAssignmentDiagnostic(current, value22));
                continue;
              }
              GuardExpressions.ProblemKind problemKind = errorValue1.Kind;
              GuardExpressions.ProblemKind problemKind1 = GuardExpressions.ProblemKind.Unresolved;
              bool flag9 = problemKind.Equals(problemKind1, LanguagePrimitives.GenericEqualityComparer);
              if (flag9)
              {
                bool flag12 = errorValue1.Message.Contains("token.", StringComparison.Ordinal);
                if (!flag12)
                {
                  flag12 = errorValue1.Message.Contains("product field", StringComparison.OrdinalIgnoreCase);
                }
                if (flag12)
                {
                  CoreEngine.reportSyntaxDiagnostic(recoverOnError, syntaxDiags, CoreEngine.dmg(sourceLanguageVersion, current.Path, errorValue1.Token, errorValue1.Message));
                  continue;
                }
              }
              CoreEngine.reportSyntaxDiagnostic(recoverOnError, syntaxDiags, CoreEngine.retagTokenAssignmentDiagnostic(current, CoreEngine.problemToDiagnostic(sourceLanguageVersion, current.Path, errorValue1)));
              continue;
            }

            GuardExpressions.ScalarType resultValue1 = fSharpResult1.ResultValue.Item1;
            // expectedExpressionType gives the expected scalar type, when there is one, and a flag
            // that, with no expected type, selects the undeclared-token-field message.
            Tuple<FSharpOption<GuardExpressions.ScalarType>, bool> fSharpOption12 = CoreEngine.expectedExpressionType(rawSdf, current);
            bool flag6 = fSharpOption12.Item2;
            FSharpOption<GuardExpressions.ScalarType> item1 = fSharpOption12.Item1;
            GuardExpressions.Token tok2;
            // The anchor token for the remaining messages is the first source token, else the
            // FallbackToken, else the parser's FirstToken.
            if (tokens.Length > 0)
            {
              tok2 = expressionToken(tokens[0]);
            }
            else
            {
              FSharpOption<CoreEngine.Tok> fSharpOption14 = current.FallbackToken;
              if (fSharpOption14 == null)
              {
                tok2 = resultValue.FirstToken;
              }
              else
              {
                CoreEngine.Tok value15 = fSharpOption14.Value;
                tok2 = expressionToken(value15);
              }
            }
            GuardExpressions.Token token = tok2;
            // With no expected type and the flag set, the message names TargetField, using empty
            // text when it is None; without the flag only an origin with a TargetField is
            // reported, and any other origin passes silently.
            if (item1 == null)
            {
              if (flag6)
              {
                string str1 = Operators.DefaultArg<string>(current.TargetField, "");
                string str2 = $"Undeclared token field 'token.{str1}' in assignment; field is not declared in any 'product' block";
                CoreEngine.reportSyntaxDiagnostic(recoverOnError, syntaxDiags, CoreEngine.dmg(sourceLanguageVersion, current.Path, token, str2));
              }
              else
              {
                if (current.TargetField != null)
                {
                  CoreEngine.reportSyntaxDiagnostic(recoverOnError, syntaxDiags, CoreEngine.retagTokenAssignmentDiagnostic(current, CoreEngine.problemToDiagnostic(sourceLanguageVersion, current.Path, new GuardExpressions.Problem(GuardExpressions.ProblemKind.Unresolved, token, "Token assignment target must resolve to one declared scalar product field."))));
                }
              }
            }
            else
            {
              GuardExpressions.ScalarType value16 = item1.Value;
              // Types must be exactly equal and no coercion is tried; a mismatch picks its message
              // by TargetField first, then by Kind "output", and otherwise treats the origin as a
              // guard that must yield BOOL.
              bool flag5 = resultValue1.Equals(value16, LanguagePrimitives.GenericEqualityComparer);
              if (!flag5)
              {
                bool flag8 = recoverOnError;
                List<Diagnostic> diagnostics = syntaxDiags;
                FSharpRef<string> value_1 = sourceLanguageVersion;
                string value17 = current.Path;
                GuardExpressions.ProblemKind problemKind2 = GuardExpressions.ProblemKind.Type;
                GuardExpressions.Token token1 = token;
                string value19;
                if (current.TargetField != null)
                {
                  value19 = "Token assignment value must match the declared field type without coercion.";
                }
                else
                {
                  string value20 = current.Kind;
                  if (string.Equals(value20, "output"))
                  {
                    value19 = "Output value expression must match declared channel scalar type.";
                  }
                  else
                  {
                    value19 = "A guard expression must produce BOOL.";
                  }
                }
                string value21 = value19;
                CoreEngine.reportSyntaxDiagnostic(flag8, diagnostics, CoreEngine.problemToDiagnostic(value_1, value17, new GuardExpressions.Problem(problemKind2, token1, value21)));
              }
            }
          }
        }
      }
      finally
      {
        enumerator.Dispose();
      }
    }

    /// <summary>
    /// Never returns normally: it throws Ds2StaticValidationException carrying every diagnostic in
    /// syntaxDiags followed by the budget diagnostic last. matchValue must be Some, because its
    /// Value is read without a check.
    /// </summary>
    internal static void raiseWorkBudgetFailure(List<Diagnostic> syntaxDiags, Dictionary<Tuple<int, FSharpOption<int>, int>, CoreEngine.Tok> workBudgetOrigins, Dictionary<int, CoreEngine.Tok> systemBudgetOrigins, Dictionary<Tuple<int, int>, CoreEngine.Tok> flowBudgetOrigins, Dictionary<Tuple<int, int>, CoreEngine.Tok> apiBudgetOrigins, FSharpOption<CoreEngine.WorkBudgetFailure> matchValue, Microsoft.FSharp.Core.Unit unitVar)
    {
      FSharpOption<CoreEngine.WorkBudgetFailure> fSharpOption = matchValue;
      CoreEngine.WorkBudgetFailure value = fSharpOption.Value;
      FSharpOption<CoreEngine.Tok> fSharpOption1;

      FSharpOption<int> fSharpOption2 = value.WorkIndex;
      int value1;
      CoreEngine.Tok value2;
      // The anchor token comes from the most specific index present: WorkIndex first, then
      // ApiIndex, then FlowIndex, else the system. For example WorkIndex None, ApiIndex Some 2,
      // FlowIndex Some 1 and SystemIndex 0 look up key (0, 2) in apiBudgetOrigins and ignore the
      // flow.
      if (fSharpOption2 == null)
      {
        FSharpOption<int> fSharpOption3 = value.ApiIndex;
        fSharpOption2 = value.FlowIndex;
        if (fSharpOption3 == null)
        {
          if (fSharpOption2 == null)
          {
            if (systemBudgetOrigins.TryGetValue(value.SystemIndex, out value2))
            {
              fSharpOption1 = FSharpOption<CoreEngine.Tok>.Some(value2);
            }
            else
            {
              fSharpOption1 = null;
            }
          }
          else
          {
            FSharpOption<int> fSharpOption4 = fSharpOption2;
            value1 = fSharpOption4.Value;
            if (flowBudgetOrigins.TryGetValue(new Tuple<int, int>(value.SystemIndex, value1), out value2))
            {
              fSharpOption1 = FSharpOption<CoreEngine.Tok>.Some(value2);
            }
            else
            {
              fSharpOption1 = null;
            }
          }
        }
        else
        {
          FSharpOption<int> fSharpOption5 = fSharpOption3;
          value1 = fSharpOption5.Value;
          if (apiBudgetOrigins.TryGetValue(new Tuple<int, int>(value.SystemIndex, value1), out value2))
          {
            fSharpOption1 = FSharpOption<CoreEngine.Tok>.Some(value2);
          }
          else
          {
            fSharpOption1 = null;
          }
        }
      }
      else
      {
        FSharpOption<int> fSharpOption6 = fSharpOption2;
        value1 = fSharpOption6.Value;
        // The work key includes the optional FlowIndex, so a recorded work token is found only
        // when the failure's FlowIndex equals the one it was stored under.
        if (workBudgetOrigins.TryGetValue(new Tuple<int, FSharpOption<int>, int>(value.SystemIndex, value.FlowIndex, value1), out CoreEngine.Tok tok))
        {
          fSharpOption1 = FSharpOption<CoreEngine.Tok>.Some(tok);
        }
        else
        {
          fSharpOption1 = null;
        }
      }

      FSharpOption<CoreEngine.Tok> fSharpOption7 = fSharpOption1;
      Diagnostic diagnostic3;
      // Without a recorded token the diagnostic keeps its own position; with one, only Line,
      // Column, EndLine and EndColumn are replaced by the token's duq, dur, dus and dut.
      if (fSharpOption7 == null)
      {
        diagnostic3 = value.Diagnostic;
      }
      else
      {
        CoreEngine.Tok value3 = fSharpOption7.Value;
        Diagnostic diagnostic4 = value.Diagnostic;
        diagnostic3 = new Diagnostic(diagnostic4.Code, diagnostic4.SpecCode, diagnostic4.Severity, diagnostic4.Path, value3.duq, value3.dur, value3.dus, value3.dut, diagnostic4.Message, diagnostic4.FixHint);
      }
      Diagnostic diagnostic5 = diagnostic3;
      throw new Ds2StaticValidationException(Operators.op_Append<Diagnostic>(SeqModule.ToList<Diagnostic>(syntaxDiags), FSharpList<Diagnostic>.Cons(diagnostic5, FSharpList<Diagnostic>.Empty)));
    }

    /// <summary>
    /// Returns links itself when scopeKey has no pending entry or an empty entry list; otherwise it
    /// returns a new list with the links from dfc spliced in.
    /// </summary>
    internal static FSharpList<CausalLink> expandPendingUnaryScopes(bool recoverOnError, List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, Dictionary<Tuple<int, FSharpOption<int>>, Tuple<string, FSharpList<Tuple<int, int, Endpoint, int>>>> pendingUnaryScopes, FSharpRef<string> sourceLanguageVersion, Tuple<int, FSharpOption<int>> scopeKey, FSharpList<WorkDecl> works, FSharpList<CausalLink> links)
    {
      Tuple<string, FSharpList<Tuple<int, int, Endpoint, int>>> tuple;
      Tuple<string, FSharpList<Tuple<int, int, Endpoint, int>>> tuple1;

      FSharpList<Tuple<int, int, Endpoint, int>> value;
      FSharpList<Tuple<int, int, Endpoint, int>> fSharpList;

      Tuple<int, int, Endpoint, int> item;
      FSharpList<Tuple<int, int, Endpoint, int>> fSharpList1;
      if (pendingUnaryScopes.TryGetValue(scopeKey, out tuple))
      {
        tuple1 = tuple;
        value = tuple1.Item2;
        if (value.TailOrNull != null)
        {
          string value1 = tuple1.Item1;
          FSharpList<Tuple<int, int, Endpoint, int>> fSharpList2 = tuple1.Item2;
          List<CausalLink> causalLinks = new List<CausalLink>(links);
          // Entries are handled in reverse of the stored order, each inserted at its Item4 index
          // in the list as it has grown so far, so every insertion shifts later positions. For
          // example links [A, B] with reversed entries (index 1 giving [X]) and then (index 0
          // giving [Y]) become [A, X, B] and then [Y, A, X, B]. An Item4 above the current count
          // makes InsertRange throw ArgumentOutOfRangeException.
          FSharpList<Tuple<int, int, Endpoint, int>> fSharpList3 = ListModule.Reverse<Tuple<int, int, Endpoint, int>>(fSharpList2);
          fSharpList = fSharpList3;
          fSharpList1 = fSharpList.TailOrNull;
          if (fSharpList1 != null)
          {
            do
            {
              item = fSharpList.HeadOrDefault;
              int item1 = item.Item1;
              int item2 = item.Item4;
              Endpoint endpoint = item.Item3;
              int item3 = item.Item2;
              // dfc receives the scope's shared string from Item1 of the pending entry, the works,
              // and this entry's first two integers and its endpoint.
              FSharpList<CausalLink> fSharpList4 = dfc(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, value1, works, item1, item3, endpoint);
              int num = item2;
              causalLinks.InsertRange(num, fSharpList4);
              fSharpList = fSharpList1;
              fSharpList1 = fSharpList.TailOrNull;
            }
            while (fSharpList1 != null);
          }

          return SeqModule.ToList<CausalLink>(causalLinks);
        }
        else
        {
          return links;
        }
      }
      else
      {
        return links;
      }
    }

    /// <summary>An unresolved token-field reference reported at token with message.</summary>
    internal static Diagnostic dmg(FSharpRef<string> sourceLanguageVersion, string path, GuardExpressions.Token token, string message)
    {
      // Wraps message in an Unresolved problem at token and converts it for path through
      // problemToDiagnostic.
      return CoreEngine.problemToDiagnostic(sourceLanguageVersion, path, new GuardExpressions.Problem(GuardExpressions.ProblemKind.Unresolved, token, message));
    }

    /// <summary>A parse problem of an origin without tokens is moved onto the origin's target token.</summary>
    internal static GuardExpressions.Problem dmu(CoreEngine.ExpressionOrigin origin, CoreEngine.Tok[] tokens, GuardExpressions.Problem problem)
    {
      if (tokens.Length == 0 && origin.FallbackToken != null)
        return new GuardExpressions.Problem(problem.Kind, expressionToken(origin.FallbackToken.Value), problem.Message);
      return problem;
    }

    /// <summary>
    /// An empty list gives the empty string rather than "[]"; otherwise each value is rendered by
    /// akr&lt;T&gt;.edo and joined with commas and no spaces, so three values come out as
    /// "[a,b,c]", where a, b and c are the texts from edo.
    /// </summary>
    internal static string formatBracketList<T>(FSharpList<T> values)
    {
      if (values.TailOrNull == null)
      {
        return "";
      }
      FSharpList<string> strs = ListModule.Map<T, string>(akr<T>.edo, values);
      return $"[{string.Join(",", strs)}]";
    }

    /// <summary>
    /// An exact work name wins. A reference with a bracket is returned as is. Otherwise the text is
    /// compared after any bracketed groups are removed, which yields every work that CleanWorkNameMatches matches.
    /// When there is no match, the raw reference comes back alone.
    /// </summary>
    internal static FSharpList<string> resolveWorkEndpointNames(FSharpList<WorkDecl> wList, string rawRef)
    {
      // Any work accepted by WorkNameMatches for the raw reference makes the raw reference the
      // sole result, before any other rule is tried.
      bool flag = ListModule.Exists<WorkDecl>(new WorkNameMatches(rawRef), wList);
      if (flag)
      {
        return FSharpList<string>.Cons(rawRef, FSharpList<string>.Empty);
      }
      // A reference containing a bracket that matched no work exactly falls through to the raw
      // reference alone.
      bool flag1 = rawRef.Contains("[");
      if (!flag1)
      {
        string value = Regex.Replace(rawRef, "\\[[^\\]]*\\]", "");
        // Every work accepted by CleanWorkNameMatches is returned by name in wList order; when
        // none is accepted the raw reference comes back alone.
        FSharpList<WorkDecl> arg00002 = ListModule.Filter<WorkDecl>(new CleanWorkNameMatches(value), wList);
        FSharpList<string> fSharpList = ListModule.Map<WorkDecl, string>(WorkNameSelector.Instance, arg00002);
        if (fSharpList.TailOrNull == null)
        {
          return FSharpList<string>.Cons(rawRef, FSharpList<string>.Empty);
        }
        else
        {
          return fSharpList;
        }
      }
      return FSharpList<string>.Cons(rawRef, FSharpList<string>.Empty);
    }
  }
}
