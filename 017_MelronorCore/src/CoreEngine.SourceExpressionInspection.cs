/*
 * Helpers of CoreEngine that check, rewrite and project DS2 source expressions by language
 * version, plus token tests for dotted and indexed references and utilities for source size and
 * source lines. expressionForExecution and inspectSourceExpression both branch on the version
 * string and accept only "ds2/v1" and "ds2/v2". An unsupported version makes the first throw and
 * the second return an UNSUPPORTED JSON object. projectExpressionNode walks a parsed expression
 * tree recursively, sharing one mutable ordinal counter and one output node list across the whole
 * walk, and builds every JSON object through jsonObject. parseIndexedSegments reads token arrays
 * with the small predicates isSegmentNameToken, isSymbol and isIndexToken. sourceLineAt and
 * contentLineCount treat lines as 1-based entries of a split source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Core
{
  public static partial class CoreEngine
  {
    /// <summary>
    /// Picks a hint for a reference to an Active Work. The cross-system message is chosen only when
    /// there is a current system, the reference has at least two segments, its first segment name
    /// differs from the current system's name, and some project system satisfies the
    /// SystemMatchesOwner predicate built from that first segment. In every other case, including a
    /// single-segment reference or no current system, the fixed text is returned.
    /// </summary>
    internal static string activeJobReadHint(string languageVersion, ProjectDecl project, FSharpOption<SystemDecl> current, GuardExpressions.Reference reference, Unit unitVar) {
      FSharpList<GuardExpressions.Segment> segments = reference.Segments;
      if (current != null) {
        FSharpOption<SystemDecl> system = current;
        if (segments.TailOrNull != null) {
          FSharpList<GuardExpressions.Segment> tail_ = segments;
          FSharpList<GuardExpressions.Segment> tail = tail_.TailOrNull;
          SystemDecl systemDecl = system.Value;
          GuardExpressions.Segment head_ = tail_.HeadOrDefault;
          if (tail.TailOrNull != null && !string.Equals(head_.Name, systemDecl.Name) && ListModule.Exists<SystemDecl>((FSharpFunc<SystemDecl, bool>) new CoreEngine.SystemMatchesOwner(head_), project.Systems))
          {
            tail = tail_.TailOrNull;
            systemDecl = system.Value;
            head_ = tail_.HeadOrDefault;
            // The remaining segments after the first, and the first segment itself, are passed on
            // separately so the message can name the owning system apart from the path inside it.
            return crossSystemWorkReadMessage(languageVersion, project, reference, tail, head_, null);
          }
        }
      }
      // Fixed hint: an Active Work's state cannot be read like a sensor. Ordering belongs in
      // causal edges, and a completion signal comes from an observe declaration on a Passive
      // device or from a 'variable.' value.
      return " Active Work 의 상태는 센서처럼 읽을 수 없다. 순서는 인과 간선('A => B;' / 'A > B;')으로 두고, 완료 신호가 필요하면 Passive 장치의 'observe 이름 = 흐름.작업;' 이나 'variable.' 값을 읽는다.";
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
    internal static FSharpOption<Diagnostic> expressionScopeProblem(
      string languageVersion, 
      ProjectDecl project, 
      int systemIndex, 
      FSharpOption<int> flowIndex, 
      FSharpSet<string> boundNames, 
      string kind, 
      GuardExpressions.Expr expression) {
      // References are gathered once from the whole expression, in the order
      // GuardExpressions.references returns them.
      FSharpList<GuardExpressions.Reference> references = GuardExpressions.references(expression);
      // TryItem yields None for an out-of-range systemIndex instead of throwing, so the
      // per-reference check receives no current system in that case.
      FSharpOption<SystemDecl> currentSystem = ListModule.TryItem<SystemDecl>(systemIndex, project.Systems);
      // TryPick stops at the first reference for which the ru closure returns Some, so at most one
      // diagnostic is reported per expression even when several references would produce one. None
      // means no reference produced a problem.
      return ListModule.TryPick<GuardExpressions.Reference, Diagnostic>((FSharpFunc<GuardExpressions.Reference, FSharpOption<Diagnostic>>) new CoreEngine.ru(languageVersion, project, flowIndex, boundNames, kind, currentSystem), references);
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
    public static string expressionForExecution(string languageVersion, string expression) {
      // "ds2/v1" text is returned unchanged, without parsing or validation.
      if (string.Equals(languageVersion, "ds2/v1"))
      {
        return expression;
      }
      if (string.Equals(languageVersion, "ds2/v2"))
      {
        // In v2 the text must parse; a parse problem becomes a single-diagnostic
        // Ds2StaticValidationException with kind "expression" rather than a partial result.
        FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> parsed = GuardExpressions.parse(false, expression);
        if (parsed.IsError)
        {
          GuardExpressions.Problem error = parsed.ErrorValue;
          throw new Ds2StaticValidationException(FSharpList<Diagnostic>.Cons(expressionDiagnosticFor(
            languageVersion, 
            "expression", 
            error), FSharpList<Diagnostic>.Empty));
        }
        GuardExpressions.Parsed parsedExpression = parsed.ResultValue;
        // The parsed tree is re-rendered by GuardExpressions.format, so the returned string is the
        // formatter's output and not the caller's original spelling.
        return GuardExpressions.format(true, parsedExpression.Expression);
      }
      throw new Ds2StaticValidationException(FSharpList<Diagnostic>.Cons(
        new Diagnostic("DS2-E001", "DS2-E001", "error", "header", 1, 1, 1, 1, "Unsupported expression language version.", "Select an explicitly supported source language version."), 
      FSharpList<Diagnostic>.Empty));
    }

    /// <summary>
    /// Builds a JsonObject from key/value pairs in list order. Assignment goes through the indexer,
    /// so a repeated key keeps its last value, for example [("a",1),("a",2)] gives {"a":2}. A null
    /// JsonNode is stored as a JSON null field and not skipped.
    /// </summary>
    internal static JsonObject jsonObject(FSharpList<Tuple<string, JsonNode>> fields) {
      JsonObject value_ = new JsonObject(default(JsonNodeOptions?));
      FSharpList<Tuple<string, JsonNode>> remaining = fields;
      // An empty F# list has a null TailOrNull, so the loop body runs exactly once per element and
      // never for an empty list.
      for (FSharpList<Tuple<string, JsonNode>> tail = remaining.TailOrNull; tail != null; tail = remaining.TailOrNull)
      {
        Tuple<string, JsonNode> field = remaining.HeadOrDefault;
        value_[field.Item1] = field.Item2;
        remaining = tail;
      }
      return value_;
    }

    /// <summary>
    /// Appends one JSON node per expression to nodes and returns this node's id with its source
    /// span. The id is taken from ordinal before the children are visited, but the node is added
    /// after them. For "a + b" starting at ordinal 0, the root is n0, a is n1 and b is n2, while
    /// nodes ends up in the order n1, n2, n0, so children always precede their parent.
    /// </summary>
    internal static Tuple<string, Tuple<int, int, int, int>> projectExpressionNode(List<JsonNode> nodes, FSharpRef<int> ordinal, GuardExpressions.Expr expr) {
      FSharpFunc<GuardExpressions.Expr, Tuple<string, Tuple<int, int, int, int>>> projectChild =
        FuncConvert.FromFunc<GuardExpressions.Expr, Tuple<string, Tuple<int, int, int, int>>>(child => CoreEngine.projectExpressionNode(nodes, ordinal, child));
      string id = "n" + ordinal.contents.ToString(null, CultureInfo.InvariantCulture);
      ordinal.contents = ordinal.contents + 1;
      GuardExpressions.Token location;
      // A reference with more than one segment spans from its own token to the end of its last
      // segment's token; a single-segment reference and every other expression use tokenOf.
      if (expr.IsRef && ((GuardExpressions.Expr.Ref) expr).item.Segments.TailOrNull != null) {
        GuardExpressions.Reference reference = ((GuardExpressions.Expr.Ref) expr).item;
        GuardExpressions.Token token = reference.Token;
        GuardExpressions.Token lastToken = ListModule.Last<GuardExpressions.Segment>(reference.Segments).Token;
        location = new GuardExpressions.Token(token.Kind, token.Text, token.Line, token.Column, lastToken.EndLine, lastToken.EndColumn);
      } else {
        location = GuardExpressions.tokenOf(expr);
      }
      JsonNodeOptions? options = null;
      string op;
      JsonNode reference_1;
      JsonNode literal;
      FSharpList<GuardExpressions.Expr> children;
      // Exactly one of reference and literal is set, and only for the matching kind. Every other
      // kind writes both as JSON null and carries its operands in children.
      if (expr.IsLiteral)
      {
        GuardExpressions.Value item = ((GuardExpressions.Expr.Literal) expr).item2;
        JsonNode jsonValue;
        if (item.IsBoolean)
        {
          bool boolean = ((GuardExpressions.Value.Boolean) item).item;
          jsonValue = JsonValue.Create(boolean, options);
        }
        else if (item.IsInteger)
        {
          long integer = ((GuardExpressions.Value.Integer) item).item;
          jsonValue = JsonValue.Create(integer, options);
        }
        else if (item.IsReal)
        {
          // Real literals are held as float here, so the JSON number is created from a
          // single-precision value.
          float real = ((GuardExpressions.Value.Real) item).item;
          jsonValue = JsonValue.Create(real, options);
        }
        else
        {
          string text = ((GuardExpressions.Value.Text) item).item;
          jsonValue = JsonValue.Create(text, options);
        }
        op = "literal";
        reference_1 = null;
        literal = jsonValue;
        children = FSharpList<GuardExpressions.Expr>.Empty;
      } else if (expr.IsRef) {
        GuardExpressions.Reference reference1 = ((GuardExpressions.Expr.Ref) expr).item;
        op = "reference";
        string text = GuardExpressions.referenceText(reference1);
        reference_1 = JsonValue.Create(text, options);
        literal = null;
        children = FSharpList<GuardExpressions.Expr>.Empty;
      } else if (expr.IsUnary) {
        GuardExpressions.Expr.Unary unary = (GuardExpressions.Expr.Unary) expr;
        // Unary, edge and binary nodes use their own operator text as op, while range and set
        // nodes get the fixed names "in-range" and "in-set".
        op = unary.item2;
        reference_1 = null;
        literal = null;
        children = FSharpList<GuardExpressions.Expr>.Cons(unary.item3, FSharpList<GuardExpressions.Expr>.Empty);
      } else if (expr.IsEdge) {
        GuardExpressions.Expr.Edge edge = (GuardExpressions.Expr.Edge) expr;
        op = edge.item2;
        reference_1 = null;
        literal = null;
        children = FSharpList<GuardExpressions.Expr>.Cons(edge.item3, FSharpList<GuardExpressions.Expr>.Empty);
      } else if (expr.IsBinary) {
        GuardExpressions.Expr.Binary binary = (GuardExpressions.Expr.Binary) expr;
        op = binary.item2;
        reference_1 = null;
        literal = null;
        children = FSharpList<GuardExpressions.Expr>.Cons(binary.item3, FSharpList<GuardExpressions.Expr>.Cons(binary.item4, FSharpList<GuardExpressions.Expr>.Empty));
      } else if (expr.IsRange) {
        GuardExpressions.Expr.Range range = (GuardExpressions.Expr.Range) expr;
        op = "in-range";
        reference_1 = null;
        literal = null;
        // A range node has three children in the order item2, item3, item4.
        children = FSharpList<GuardExpressions.Expr>.Cons(range.item2, FSharpList<GuardExpressions.Expr>.Cons(range.item3, FSharpList<GuardExpressions.Expr>.Cons(range.item4, FSharpList<GuardExpressions.Expr>.Empty)));
      } else {
        GuardExpressions.Expr.Set set = (GuardExpressions.Expr.Set) expr;
        op = "in-set";
        reference_1 = null;
        literal = null;
        // A set node puts item2 first and then every element of item3, so its child count is one
        // plus the length of item3.
        children = FSharpList<GuardExpressions.Expr>.Cons(set.item2, set.item3);
      }
      // Children are projected before this node's range is finalised, because each child's
      // returned span takes part in the min/max below.
      FSharpList<Tuple<string, Tuple<int, int, int, int>>> projectedChildren = ListModule.Map<GuardExpressions.Expr, Tuple<string, Tuple<int, int, int, int>>>(projectChild, children);
      // The candidate list always holds this node's own location first, so it is never empty and
      // HeadOrDefault is safe.
      FSharpList<Tuple<int, int, int, int>> ranges = FSharpList<Tuple<int, int, int, int>>.Cons(
        new Tuple<int, int, int, int>(location.Line, location.Column, location.EndLine, location.EndColumn),
        ListModule.Map<Tuple<string, Tuple<int, int, int, int>>, Tuple<int, int, int, int>>((FSharpFunc<Tuple<string, Tuple<int, int, int, int>>, Tuple<int, int, int, int>>) CoreEngine.ry.eaz, 
         projectedChildren));

      // Finds the earliest start by comparing (line, column) tuples lexicographically. A strict
      // less-than keeps the earlier candidate on ties.
      Tuple<int, int, int, int> startRange = ranges.HeadOrDefault;
      Tuple<int, int> startKey = new Tuple<int, int>(startRange.Item1, startRange.Item2);
      // The loop condition tests the tail of rest, so it visits every element after the head and
      // stops once rest is the empty list.
      for (FSharpList<Tuple<int, int, int, int>> rest = ranges.TailOrNull; rest.TailOrNull != null; rest = rest.TailOrNull)
      {
        Tuple<int, int, int, int> candidate = rest.HeadOrDefault;
        Tuple<int, int> candidateStart = new Tuple<int, int>(candidate.Item1, candidate.Item2);
        if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<Tuple<int, int>>(candidateStart, startKey))
        {
          startRange = candidate;
          startKey = candidateStart;
        }
      }

      // The latest end is chosen independently of the start, so the two may come from different
      // candidates. Own span (2,5)-(2,9) with children (2,3)-(2,4) and (2,11)-(2,14) gives
      // (2,3)-(2,14).
      Tuple<int, int, int, int> endRange = ranges.HeadOrDefault;
      Tuple<int, int> endKey = new Tuple<int, int>(endRange.Item3, endRange.Item4);
      for (FSharpList<Tuple<int, int, int, int>> rest = ranges.TailOrNull; rest.TailOrNull != null; rest = rest.TailOrNull)
      {
        Tuple<int, int, int, int> candidate = rest.HeadOrDefault;
        Tuple<int, int> candidateEnd = new Tuple<int, int>(candidate.Item3, candidate.Item4);
        if (LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic<Tuple<int, int>>(candidateEnd, endKey))
        {
          endRange = candidate;
          endKey = candidateEnd;
        }
      }

      int startLine = startRange.Item1;
      int startColumn = startRange.Item2;
      int endLine = endRange.Item3;
      int endColumn = endRange.Item4;
      JsonObject sourceRange = CoreEngine.jsonObject(
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("startLine", JsonValue.Create(startLine, options)),
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("startColumn", JsonValue.Create(startColumn, options)),
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("endLine", JsonValue.Create(endLine, options)),
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("endColumn", JsonValue.Create(endColumn, options)),
        FSharpList<Tuple<string, JsonNode>>.Empty)))));
      // Child ids are listed in the same order as children, so the array order follows the operand
      // order chosen above.
      FSharpList<JsonNode> childIds = ListModule.Map<Tuple<string, Tuple<int, int, int, int>>, JsonNode>((FSharpFunc<Tuple<string, Tuple<int, int, int, int>>, JsonNode>) CoreEngine.rz.eba, 
       projectedChildren);
      JsonObject json = CoreEngine.jsonObject(
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", JsonValue.Create(id, options)),
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("op", JsonValue.Create(op, options)),
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("reference", reference_1),
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("literal", literal),
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("children", new JsonArray(ListModule.ToArray<JsonNode>(childIds))),
        FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sourceRange", sourceRange),
        FSharpList<Tuple<string, JsonNode>>.Empty)))))));
      nodes.Add(json);
      // The widened span is returned rather than the raw token span, which lets each parent cover
      // everything beneath it.
      return new Tuple<string, Tuple<int, int, int, int>>(id, new Tuple<int, int, int, int>(startLine, startColumn, endLine, endColumn));
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
    public static JsonObject inspectSourceExpression(string languageVersion, string expression) {
      // The flag is true only for "ds2/v1"; it is passed to dcu so that one path serves both
      // supported versions.
      bool supportedExpression = string.Equals(languageVersion, "ds2/v1");
      if (!supportedExpression && !string.Equals(languageVersion, "ds2/v2")) {
        JsonNodeOptions? nullable = null;
        Tuple<string, JsonNode> status = new Tuple<string, JsonNode>("status", JsonValue.Create("UNSUPPORTED", nullable));
        Tuple<string, JsonNode> code = new Tuple<string, JsonNode>("code", JsonValue.Create("EXPRESSION_LANGUAGE_UNSUPPORTED", nullable));
        FSharpList<JsonNode> emptyNodes = FSharpList<JsonNode>.Empty;
        // The unsupported reply still carries an empty nodes array, so it has the same nodes field
        // as the other replies.
        return CoreEngine.jsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(status, FSharpList<Tuple<string, JsonNode>>.Cons(code, FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("nodes", new JsonArray(ListModule.ToArray<JsonNode>(emptyNodes))), FSharpList<Tuple<string, JsonNode>>.Empty))));
      }
      return CoreEngine.dcu(languageVersion, expression, supportedExpression, null);
    }

    /// <summary>
    /// Accepts only tokens whose duo tag is exactly "IDENT" or "STR".
    /// </summary>
    internal static bool isObserveNameToken(CoreEngine.Tok token) {
      string tag = token.duo;
      if (string.Equals(tag, "IDENT")) {
        return true;
      }
      return string.Equals(tag, "STR");
    }

    internal static FSharpOption<FSharpList<CoreEngine.Tok>> observeReferenceSegments(CoreEngine.Tok[] tokens) {
      // An empty array or one of even length cannot alternate name, separator, name, so it is
      // rejected before any per-token check.
      if (tokens.Length == 0 || tokens.Length % 2 == 0) {
        return null;
      }
      // Segments are kept only when ArrayModule.ForAll with sa.ebb holds over the per-index
      // results of sd.ebc.
      bool flag = ArrayModule.ForAll<bool>((FSharpFunc<bool, bool>) CoreEngine.sa.ebb, 
       ArrayModule.MapIndexed<CoreEngine.Tok, bool>((FSharpFunc<int, FSharpFunc<CoreEngine.Tok, bool>>) CoreEngine.sd.ebc, tokens));
      if (flag) {
        ListCollector<CoreEngine.Tok> ret = new ListCollector<CoreEngine.Tok>();
        // Only even positions are kept; five tokens give the tokens at 0, 2 and 4 as three
        // segments.
        for (int index = 0; index < tokens.Length; index = index + 2) {
          ret.Add(tokens[index]);
        }
        return FSharpOption<FSharpList<CoreEngine.Tok>>.Some(ret.Close());
      }
      return null;
    }

    /// <summary>
    /// Segment names follow the same rule as observe names, identifier or string tokens only.
    /// </summary>
    internal static bool isSegmentNameToken(CoreEngine.Tok token) {
      string tag = token.duo;
      if (string.Equals(tag, "IDENT")) {
        return true;
      }
      return string.Equals(tag, "STR");
    }

    internal static bool isSymbol(string v, CoreEngine.Tok token) {
      // A STR token never counts as a symbol, so a quoted "[" or "." is never read as punctuation.
      if (!string.Equals(token.duo, "STR")) {
        return string.Equals(token.dup, v);
      }
      return false;
    }

    /// <summary>
    /// An index is either an integer literal or an identifier; any other tag fails the bracket
    /// parse.
    /// </summary>
    internal static bool isIndexToken(CoreEngine.Tok token) {
      string tag = token.duo;
      if (string.Equals(tag, "INT")) {
        return true;
      }
      return string.Equals(tag, "IDENT");
    }

    /// <summary>
    /// Parses name, optionally followed by "[" index ("," index)* "]", with further segments joined
    /// by ".". "A [ 1 , i ] . B" gives [(A,[1,i]), (B,[])]. An empty array, empty brackets, a
    /// trailing ".", or any other token after a segment yields None.
    /// </summary>
    internal static FSharpOption<FSharpList<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>> parseIndexedSegments(
      CoreEngine.Tok[] tokens, 
      Unit unitVar) {
      List<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>> out_ = new List<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>();
      int index = 0;
      bool ok = true;
      bool expectName = true;
      // The loop stops as soon as ok turns false or a segment ends exactly at the end of the
      // array, which clears expectName.
      while (ok && expectName && index < tokens.Length)
      {
        CoreEngine.Tok name = tokens[index];
        if (!CoreEngine.isSegmentNameToken(name))
        {
          ok = false;
          // The continue re-tests the loop condition, and with ok false the loop ends at once.
          continue;
        }
        index = index + 1;
        List<CoreEngine.Tok> indices = new List<CoreEngine.Tok>();
        if (index < tokens.Length && CoreEngine.isSymbol("[", tokens[index])) {
          index = index + 1;
          if (index >= tokens.Length || !CoreEngine.isIndexToken(tokens[index]))
          {
            ok = false;
          } else {
            indices.Add(tokens[index]);
            index = index + 1;
            while (ok && index < tokens.Length && CoreEngine.isSymbol(",", tokens[index]))
            {
              index = index + 1;
              if (index >= tokens.Length || !CoreEngine.isIndexToken(tokens[index]))
              {
                ok = false;
              } else {
                indices.Add(tokens[index]);
                index = index + 1;
              }
            }
            if (ok) {
              if (index >= tokens.Length || !CoreEngine.isSymbol("]", tokens[index]))
              {
                ok = false;
              } else {
                index = index + 1;
              }
            }
          }
        }
        if (ok)
        {
          out_.Add(new Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>(name, SeqModule.ToList<CoreEngine.Tok>((IEnumerable<CoreEngine.Tok>) indices)));
          // Reaching the end right after a segment is the only successful way out of the loop.
          if (index >= tokens.Length)
          {
            expectName = false;
          } else if (CoreEngine.isSymbol(".", tokens[index])) {
            index = index + 1;
            // A "." with nothing after it is rejected here so that "A ." cannot pass as a single
            // segment.
            if (index >= tokens.Length)
            {
              ok = false;
            }
          } else {
            ok = false;
          }
        }
      }
      // All four conditions must hold; an empty token array never enters the loop, so expectName
      // stays true and the result is None.
      if (ok && !expectName && index == tokens.Length && out_.Count > 0) {
        return FSharpOption<FSharpList<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>>.Some(SeqModule.ToList<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>((IEnumerable<Tuple<CoreEngine.Tok, FSharpList<CoreEngine.Tok>>>) out_));
      }
      return null;
    }

    internal static string observeSegmentName(CoreEngine.Tok token) {
      // A STR token of at least two characters loses its first and last characters. Shorter STR
      // tokens and all other tokens return their text unchanged.
      if (string.Equals(token.duo, "STR") && token.dup.Length >= 2) {
        return token.dup.Substring(1, token.dup.Length - 2);
      }
      return token.dup;
    }

    /// <summary>
    /// A null source is accepted without a check. The limit is measured in UTF-8 bytes, not
    /// characters, so a Hangul syllable counts as three bytes. A size exactly equal to
    /// MaxDs2SourceUtf8Bytes still passes.
    /// </summary>
    public static void enforceSourceSizeBudget(string source) {
      if (source != null)
      {
        int length = System.Text.Encoding.UTF8.GetByteCount(source);
        if (length > MaxDs2SourceUtf8Bytes) {
          string code = "DS2-E001";
          string message = string.Format(CultureInfo.InvariantCulture, "DS2 source size {0} UTF-8 bytes exceeds the 1 MiB ({1} byte) specification limit (SPEC-00 §8.1).", length, MaxDs2SourceUtf8Bytes);
          throw new Ds2SyntaxException(code, message);
        }
        return;
      }
    }

    /// <summary>
    /// Line numbers are 1-based. Zero, negative numbers and lines past the end give an empty string
    /// instead of throwing.
    /// </summary>
    internal static string sourceLineAt(string[] sourceLines, int line) {
      if (line >= 1) {
        if (line <= sourceLines.Length) {
          return sourceLines[line - 1];
        }
      }
      return "";
    }

    /// <summary>
    /// Counts lines up to the last one that is not blank, trimming trailing whitespace-only lines
    /// but never going below one. ["a","","  "] gives 1, ["",""] also gives 1, and an empty array
    /// gives 0.
    /// </summary>
    internal static int contentLineCount(string[] sourceLines, Unit unitVar0) {
      int lastIndex = sourceLines.Length;
      for (; lastIndex > 1 && string.IsNullOrWhiteSpace(sourceLines[lastIndex - 1]); )
      {
        lastIndex = lastIndex - 1;
      }
      return lastIndex;
    }
  }
}
