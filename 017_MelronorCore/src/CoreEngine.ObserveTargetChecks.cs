/*
 * Checks the target of an observe declaration inside one system and settles the observe's scalar
 * type name. Token predicates test reference shapes made of indexed segments, numeric and constant
 * literals, and membership in small string lists. diq parses the reference tokens, resolves them
 * through the expression resolver and passes a resolved scalar type to dip, while diu starts from
 * already matched systems and a member token and looks up the variable directly. Each reported
 * error adds a Diagnostic to the shared syntaxDiags list, with path project.system.observe and a
 * span from the first to the last reference token. Unless recoverOnError is set, it then throws
 * Ds2StaticValidationException with every diagnostic collected so far; on error the observe is
 * returned unchanged, and on success a new ObserveDecl carries the resolved type name.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Core;

public static partial class CoreEngine
{
  /// <summary>
  /// Accepts two reference shapes. The first is two bare segments where the first is the identifier
  /// `variable` and the second is a known name. The second is three segments with a bare `variable`
  /// in the middle, where both outer names must be known and the first segment's index tokens must
  /// all match. Tokens that fail to parse give false.
  /// </summary>
  internal static bool dij(CoreEngine.Tok[] tokens)
  {
    FSharpOption<FSharpList<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>> segmentsOption = parseIndexedSegments(tokens, null);
    // A null option means the tokens do not form indexed segments, so the reference is rejected
    // outright.
    if (segmentsOption == null)
      return false;
    FSharpList<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>> segments = segmentsOption.Value;
    if (segments.Length == 2)
    {
      Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>> first = segments.Head;
      Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>> second = segments.Tail.Head;
      CoreEngine.Tok head = first.Item1;
      if (first.Item2.IsEmpty && second.Item2.IsEmpty && head.duo == "IDENT" && head.dup == "variable")
        return isKnownNameToken(second.Item1);
    }
    else if (segments.Length == 3)
    {
      Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>> first = segments.Head;
      Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>> second = segments.Tail.Head;
      Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>> third = segments.Tail.Tail.Head;
      CoreEngine.Tok head = second.Item1;
      if (second.Item2.IsEmpty && third.Item2.IsEmpty && head.duo == "IDENT" && head.dup == "variable")
        return isKnownNameToken(first.Item1) && AllIndexTokensMatch(first.Item2) && isKnownNameToken(third.Item1);
    }
    // Also reached when a two- or three-segment list fails its guard, so such lists still pass if
    // every segment satisfies aeb.ecm.
    return ListModule.ForAll<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>(CoreEngine.aeb.ecm, segments);
  }

  /// <summary>
  /// A numeric literal is an INT token, or an OP token whose whole text is digits, a dot, then
  /// digits: "3.14" matches, while ".5" and "3." do not.
  /// </summary>
  internal static bool dik(CoreEngine.Tok token)
  {
    if (token.duo == "INT")
      return true;
    return token.duo == "OP" && new System.Text.RegularExpressions.Regex("^\\d+\\.\\d+$", System.Text.RegularExpressions.RegexOptions.None).IsMatch(token.dup);
  }

  /// <summary>
  /// Walks the F# list comparing with ordinal string equality; the empty list is the only node with
  /// a null tail, so the loop stops before reading its head. Example: "false" against ["true";
  /// "false"] matches on the second node, and any value against the empty list gives false.
  /// </summary>
  internal static bool dil<T>(string value, T e, FSharpList<string> xs1)
  {
    while (xs1.TailOrNull != null)
    {
      if (value == xs1.HeadOrDefault)
        return true;
      xs1 = xs1.TailOrNull;
    }
    return false;
  }

  /// <summary>
  /// The same membership walk as dil; din uses it for the sign check.
  /// </summary>
  internal static bool dim<T>(string value, T e, FSharpList<string> xs1)
  {
    while (xs1.TailOrNull != null)
    {
      if (value == xs1.HeadOrDefault)
        return true;
      xs1 = xs1.TailOrNull;
    }
    return false;
  }

  /// <summary>
  /// Accepts a constant literal. That is either one token that is numeric, a string, or the
  /// identifier true or false, or two tokens where a + or - sign is followed by a numeric token, as
  /// in "-" then "2.5". A null array or any other length gives false.
  /// </summary>
  internal static bool din(CoreEngine.Tok[] tokens)
  {
    if (tokens != null && tokens.Length == 1)
    {
      CoreEngine.Tok token1 = tokens[0];
      if (CoreEngine.dik(token1) || token1.duo == "STR")
        return true;
      if (token1.duo == "IDENT")
      {
        string dup = token1.dup;
        return CoreEngine.dil<string>(dup, dup, FSharpList<string>.Cons("true", FSharpList<string>.Cons("false", FSharpList<string>.Empty)));
      }
      return false;
    }
    if (tokens != null && tokens.Length == 2)
    {
      CoreEngine.Tok signToken = tokens[0];
      CoreEngine.Tok numberToken = tokens[1];
      string dup = signToken.dup;
      if (CoreEngine.dim<string>(dup, dup, FSharpList<string>.Cons("+", FSharpList<string>.Cons("-", FSharpList<string>.Empty))))
        return CoreEngine.dik(numberToken);
    }
    return false;
  }

  /// <summary>
  /// The same membership walk as dil.
  /// </summary>
  internal static bool dio<T>(string value, T e, FSharpList<string> xs1)
  {
    while (xs1.TailOrNull != null)
    {
      if (value == xs1.HeadOrDefault)
        return true;
      xs1 = xs1.TailOrNull;
    }
    return false;
  }

  /// <summary>
  /// Maps a resolved scalar type to its type name and checks it against the observe's own
  /// declaration.
  /// </summary>
  internal static ObserveDecl dip(
    bool recoverOnError,
    List<Diagnostic> syntaxDiags,
    string projName,
    SystemDecl system,
    ObserveDecl observe,
    CoreEngine.Tok[] referenceTokens,
    bool explicitType,
    GuardExpressions.ScalarType valueType,
    Unit unitVar)
  {
    string typeName;
    // Tags 1, 2 and 3 give int32, float32 and string; every other tag, including 0, gives bool.
    switch (valueType.Tag)
    {
      case 1:
        typeName = "int32";
        break;
      case 2:
        typeName = "float32";
        break;
      case 3:
        typeName = "string";
        break;
      default:
        typeName = "bool";
        break;
    }
    // Only an explicit declaration can conflict; an implicit one simply takes the resolved name.
    if (explicitType && observe.TypeName != typeName)
    {
      // The span runs from the start of the first token to the end of the last, so referenceTokens
      // must not be empty here.
      CoreEngine.Tok token1 = referenceTokens[0];
      CoreEngine.Tok token2 = referenceTokens[referenceTokens.Length - 1];
      string code = "DS2-E020";
      string specCode = CoreEngine.defaultSpecCodeFor(code);
      string level = "error";
      string path = FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s")), projName, system.Name, observe.Name);
      int spanStartLine = token1.duq;
      int spanStartCol = token1.dur;
      int spanEndLine = token2.dus;
      int spanEndCol = token2.dut;
      string message = FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("Observe '%s' explicitly declares '%s' but its target has scalar type '%s'")), observe.Name, observe.TypeName, typeName);
      string fix = "Preserve the resolved observation value type in its exact System scope.";
      Diagnostic diagnostic = new Diagnostic(code, specCode, level, path, spanStartLine, spanStartCol, spanEndLine, spanEndCol, message, fix);
      syntaxDiags.Add(diagnostic);
      // The diagnostic is added before the throw, so the exception's list includes it; in recovery
      // mode the observe keeps its declared type.
      if (!recoverOnError)
        throw new Ds2StaticValidationException(SeqModule.ToList<Diagnostic>(syntaxDiags));
      return observe;
    }
    // The declaration is rebuilt even when the explicit type already matches; address and source
    // expression are carried over.
    return new ObserveDecl(observe.Name, typeName, observe.AddressOpt, observe.SourceExprOpt);
  }

  /// <summary>
  /// Resolves the reference against the project through expressionResolveWithObserveTypes. It
  /// reports a DS2-E005 error only when the reference is unresolved, and hands a successful scalar
  /// type to dip.
  /// </summary>
  internal static ObserveDecl diq(
    bool recoverOnError,
    List<Diagnostic> syntaxDiags,
    string projName,
    SdfDocument rawSdf,
    int systemIndex,
    SystemDecl system,
    FSharpList<string> sysBoundNames,
    ObserveDecl observe,
    CoreEngine.Tok[] referenceTokens,
    bool explicitType,
    Unit unitVar)
  {
    // When the tokens do not parse into segments, the observe is returned untouched and no
    // diagnostic is added.
    FSharpOption<FSharpList<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>> segmentsOption = parseIndexedSegments(referenceTokens, null);
    FSharpOption<FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>> resolved;
    if (segmentsOption != null)
    {
      // Each parsed segment goes through aeg.ecq, and the first token supplies the reference's
      // source position.
      GuardExpressions.Reference reference = new GuardExpressions.Reference(ListModule.Map<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>, GuardExpressions.Segment>(CoreEngine.aeg.ecq, segmentsOption.Value), CoreEngine.expressionToken(referenceTokens[0]));
      resolved = FSharpOption<FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>>.Some(CoreEngine.expressionResolveWithObserveTypes(true, rawSdf.Project, systemIndex, null, sysBoundNames, reference));
    }
    else
      resolved = null;
    if (resolved == null)
      return observe;
    FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> result = resolved.Value;
    // FSharpResult tag 0 is Ok and 1 is Error, so any resolved type continues to the type check in
    // dip.
    if (result.Tag != 1)
      return CoreEngine.dip(recoverOnError, syntaxDiags, projName, system, observe, referenceTokens, explicitType, result.ResultValue, null);
    GuardExpressions.Problem problem = result.ErrorValue;
    // Other problem kinds return the observe unchanged and add nothing here.
    if (!problem.Kind.Equals(GuardExpressions.ProblemKind.Unresolved, LanguagePrimitives.GenericEqualityComparer))
      return observe;
    CoreEngine.Tok token1 = referenceTokens[0];
    CoreEngine.Tok token2 = referenceTokens[referenceTokens.Length - 1];
    string code = "DS2-E005";
    // The spec code is fixed here instead of being derived through defaultSpecCodeFor.
    string specCode = "DS2-E201";
    string level = "error";
    string path = FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s")), projName, system.Name, observe.Name);
    int spanStartLine = token1.duq;
    int spanStartCol = token1.dur;
    int spanEndLine = token2.dus;
    int spanEndCol = token2.dut;
    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> messageFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("Observe '%s' target '%s' does not resolve in System '%s'"));
    // The token texts are joined with no separator, so texts "a" and "b" show as "ab" in the
    // message.
    string[] tokenTexts = new string[referenceTokens.Length];
    for (int index = 0; index < tokenTexts.Length; index++)
      tokenTexts[index] = referenceTokens[index].dup;
    string message = FSharpFunc<string, string>.InvokeFast<string, string>(messageFormat, observe.Name, string.Concat(tokenTexts), system.Name);
    string fix = "Reference a declared variable, observe, Work, or API output in the active scope.";
    Diagnostic diagnostic = new Diagnostic(code, specCode, level, path, spanStartLine, spanStartCol, spanEndLine, spanEndCol, message, fix);
    syntaxDiags.Add(diagnostic);
    if (!recoverOnError)
      throw new Ds2StaticValidationException(SeqModule.ToList<Diagnostic>(syntaxDiags));
    return observe;
  }

  /// <summary>
  /// Common error reporter for diu. It derives the spec code from the given code and attaches a
  /// fixed fix hint. It adds the diagnostic, then throws with all collected diagnostics unless
  /// recoverOnError is set, so callers only reach their next line in recovery mode.
  /// </summary>
  internal static void dis(
    bool recoverOnError,
    List<Diagnostic> syntaxDiags,
    string projName,
    SystemDecl system,
    ObserveDecl observe,
    CoreEngine.Tok[] referenceTokens,
    string code,
    string message)
  {
    // referenceTokens must be non-empty; the span runs from the first token's start to the last
    // token's end.
    CoreEngine.Tok token1 = referenceTokens[0];
    CoreEngine.Tok token2 = referenceTokens[referenceTokens.Length - 1];
    string specCode = CoreEngine.defaultSpecCodeFor(code);
    string level = "error";
    string path = FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s")), projName, system.Name, observe.Name);
    int spanStartLine = token1.duq;
    int spanStartCol = token1.dur;
    int spanEndLine = token2.dus;
    int spanEndCol = token2.dut;
    string fix = "Reference one declared variable in its exact System scope and preserve its scalar type.";
    Diagnostic diagnostic = new Diagnostic(code, specCode, level, path, spanStartLine, spanStartCol, spanEndLine, spanEndCol, message, fix);
    syntaxDiags.Add(diagnostic);
    if (!recoverOnError)
      throw new Ds2StaticValidationException(SeqModule.ToList<Diagnostic>(syntaxDiags));
  }

  /// <summary>
  /// The same membership walk as dil; diu uses it to test the variable type against the supported
  /// scalar names.
  /// </summary>
  internal static bool dit<T>(string value, T e, FSharpList<string> xs1)
  {
    while (xs1.TailOrNull != null)
    {
      if (value == xs1.HeadOrDefault)
        return true;
      xs1 = xs1.TailOrNull;
    }
    return false;
  }

  /// <summary>
  /// Resolves the observe against variables declared directly in its target system. target must be
  /// Some: Item1 holds the matching systems and Item2 the member token that is matched by
  /// observeSegmentName.
  /// </summary>
  internal static ObserveDecl diu(
    bool recoverOnError,
    List<Diagnostic> syntaxDiags,
    string projName,
    SystemDecl system,
    ObserveDecl observe,
    CoreEngine.Tok[] referenceTokens,
    bool explicitType,
    FSharpOption<Tuple<FSharpList<SystemDecl>, CoreEngine.Tok>> target,
    Unit unitVar)
  {
    CoreEngine.Tok targetMemberToken = target.Value.Item2;
    FSharpList<SystemDecl> matches = target.Value.Item1;
    FSharpList<VariableDecl> variables;
    // Zero or several matching systems leave the variable list empty, which leads to the DS2-E005
    // report below.
    if (matches.Length == 1)
      variables = ListModule.Filter<VariableDecl>(new CoreEngine.VariableHasName(observeSegmentName(targetMemberToken)), matches.Head.Variables);
    else
      variables = FSharpList<VariableDecl>.Empty;
    // Two variables with the same name also fall through to DS2-E005, because only a single match
    // is accepted.
    if (variables.Length == 1)
    {
      VariableDecl variableDecl = variables.Head;
      string variableType = variableDecl.TypeName;
      FSharpList<string> supportedTypes = FSharpList<string>.Cons("bool", FSharpList<string>.Cons("int32", FSharpList<string>.Cons("float32", FSharpList<string>.Cons("string", FSharpList<string>.Empty))));
      // Only bool, int32, float32 and string are accepted; any other declared type is reported as
      // DS2-E020.
      if (CoreEngine.dit<string>(variableType, variableType, supportedTypes))
      {
        if (explicitType && observe.TypeName != variableDecl.TypeName)
        {
          FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> mismatchFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("Observe '%s' explicitly declares '%s' but its variable has type '%s'"));
          CoreEngine.dis(recoverOnError, syntaxDiags, projName, system, observe, referenceTokens, "DS2-E020", FSharpFunc<string, string>.InvokeFast<string, string>(mismatchFormat, observe.Name, observe.TypeName, variableDecl.TypeName));
          return observe;
        }
        // On success the observe takes the variable's type name, whether or not it was declared
        // explicitly.
        return new ObserveDecl(observe.Name, variableDecl.TypeName, observe.AddressOpt, observe.SourceExprOpt);
      }
      FSharpFunc<string, FSharpFunc<string, string>> unsupportedFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Observe '%s' references unsupported variable type '%s'"));
      CoreEngine.dis(recoverOnError, syntaxDiags, projName, system, observe, referenceTokens, "DS2-E020", FSharpFunc<string, string>.InvokeFast<string>(unsupportedFormat, observe.Name, variableDecl.TypeName));
      return observe;
    }
    FSharpFunc<string, string> unresolvedFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Observe '%s' does not resolve to one declared variable in its exact System scope"));
    CoreEngine.dis(recoverOnError, syntaxDiags, projName, system, observe, referenceTokens, "DS2-E005", unresolvedFormat.Invoke(observe.Name));
    return observe;
  }

  /// <summary>
  /// True for identifier and string tokens only.
  /// </summary>
  internal static bool div(CoreEngine.Tok token)
  {
    if (token.duo == "IDENT")
      return true;
    return token.duo == "STR";
  }

  /// <summary>
  /// For a STR token, Trim removes every leading and trailing double quote, so "\"a\"" becomes a
  /// and "\"\"" becomes empty. Other tokens keep their raw text, and the result is always Some.
  /// </summary>
  internal static FSharpOption<string> diw(CoreEngine.Tok token)
  {
    if (token.duo == "STR")
      return FSharpOption<string>.Some(token.dup.Trim('"'));
    return FSharpOption<string>.Some(token.dup);
  }
}
