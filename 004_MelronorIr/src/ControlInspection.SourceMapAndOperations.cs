/*
 * Builds JSON inspection records that tie control IR fields, expressions and operations back to
 * their authoring source text. Source positions are 1-based line and column pairs, turned into
 * character offsets through a table of line-start offsets. findRoleExpression scans the tokens
 * inside an owner's range to cut out the source text for one role. addExpression uses that text to
 * compile the execution text and build expression JSON, then appends to the caller-owned
 * expressions and sourceMap lists. addOperation records an operation whose returned id can serve
 * as a dependency of later operations.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using static Melronor.Core.CoreEngine;
using JsonFields = Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>;

namespace Melronor.Ir
{
  public static partial class ControlInspection
  {
    /// <summary>
    /// Builds one object with seven keys in a fixed order; a missing kind or default value becomes
    /// JSON null rather than being omitted.
    /// </summary>
    internal static JsonNode fieldJson(IrScalarField value)
    {
      JsonNodeOptions? jsonNodeOptions = null;
      var nameField = new Tuple<string, JsonNode>("name", s(value.Name));
      var kindKey = "kind";
      FSharpOption<ScalarKind> kindOption = value.Kind;
      JsonNode kindJson = null;
      if (kindOption != null)
      {
        kindJson = s(kind(kindOption.Value));
      }

      var kindField = new Tuple<string, JsonNode>(kindKey, kindJson);
      var defaultKey = "defaultValue";
      FSharpOption<ScalarValue> defaultOption = value.DefaultValue;
      JsonNode defaultJson = null;
      if (defaultOption != null)
      {
        ScalarValue defaultValue = defaultOption.Value;
        defaultJson = scalar(defaultValue);
      }

      var defaultField = new Tuple<string, JsonNode>(defaultKey, defaultJson);
      var statusKey = "defaultValueStatus";
      // Re-reads the same default so the status can be derived from its tag separately from the
      // serialized value.
      defaultOption = value.DefaultValue;
      string status;
      if (defaultOption != null)
      {
        int tag = defaultOption.Value.Tag;
        // Tag 5 maps to UNMEASURED and tag 6 to NOT_APPLICABLE; any other tag counts as DECLARED,
        // and no default at all is NOT_DECLARED.
        status = (tag == 5) ? "UNMEASURED" : ((tag == 6) ? "NOT_APPLICABLE" : "DECLARED");
      }
      else
      {
        status = "NOT_DECLARED";
      }

      var statusField = new Tuple<string, JsonNode>(statusKey, s(status));
      var excludedKey = "excludedFromMatch";
      bool excluded = value.ExcludedFromMatch;
      var excludedField = new Tuple<string, JsonNode>(excludedKey, JsonValue.Create(excluded, jsonNodeOptions));
      var rawTypeField = new Tuple<string, JsonNode>("rawType", s(value.RawTypeName));
      var errorsKey = "errors";
      FSharpList<JsonNode> errors = ListModule.Map(ControlInspection.ErrorToJson.Instance, value.Errors);
      return obj(JsonFields.Cons(nameField, JsonFields.Cons(kindField, JsonFields.Cons(defaultField, JsonFields.Cons(statusField, JsonFields.Cons(excludedField, JsonFields.Cons(rawTypeField, JsonFields.Cons(new Tuple<string, JsonNode>(errorsKey, new JsonArray(ListModule.ToArray(errors))), JsonFields.Empty))))))));
    }

    internal static int sourceOffset(string source, int[] starts, int line, int column)
    {
      if (line >= 1 && line <= starts.Length)
      {
        int length = source.Length;
        int lineStart = starts[line - 1];
        int columnOffset = column - 1;
        int offset = lineStart + ((0 < columnOffset) ? columnOffset : 0);
        if (length < offset)
        {
          return length;
        }

        return offset;
      }

      return source.Length;
    }

    internal static FSharpOption<Tuple<string, AuthoringRange>> findRoleExpression(string source, int[] starts, SourceToken[] sourceTokens, string role, FSharpOption<AuthoringRange> option, Unit unitVar)
    {
      // The owner range is read without a check, so callers must pass Some.
      AuthoringRange value = option.Value;
      int rangeStart = sourceOffset(source, starts, value.startLine, value.startColumn);
      int rangeEnd = sourceOffset(source, starts, value.endLine, value.endColumn);
      // Only tokens accepted by TokenInRange for the owner's start and end offsets take part in
      // the scan.
      SourceToken[] array = ArrayModule.Filter(new ControlInspection.TokenInRange(rangeStart, rangeEnd), sourceTokens);
      int depth = 0;
      FSharpOption<Tuple<string, AuthoringRange>> result = null;
      int i = 0;
      int interlockCount = 0;
      FSharpOption<int> interlockIndex;
      // For "interlock:N" the suffix after the 10-character prefix is the zero-based index of the
      // interlock keyword wanted; a non-numeric suffix leaves interlockIndex None, so no interlock
      // can match.
      if (role.StartsWith("interlock:", StringComparison.Ordinal))
      {
        if (int.TryParse(role.Substring(10), out var parsed))
        {
          interlockIndex = FSharpOption<int>.Some(parsed);
        }
        else
        {
          interlockIndex = null;
        }
      }
      else
      {
        interlockIndex = null;
      }

      // The scan stops at the first token that yields a result.
      while (i < array.Length && result == null)
      {
        SourceToken sourceToken = array[i];
        // Braces are counted before matching, so keywords are recognised only at depth 1, directly
        // inside the outermost block, and not inside nested blocks.
        if (string.Equals(sourceToken.Val, "{"))
        {
          depth++;
        }
        else if (string.Equals(sourceToken.Val, "}"))
        {
          depth--;
        }

        FSharpOption<int> start;
        if (depth != 1)
        {
          start = null;
        }
        else if (string.Equals(role, "skip-when") && string.Equals(sourceToken.Val, "skip") && i + 1 < array.Length && string.Equals(array[i + 1].Val, "when"))
        {
          start = FSharpOption<int>.Some(i + 2);
        }
        else if ((string.Equals(role, "when") || string.Equals(role, "while")) && string.Equals(sourceToken.Val, role) && (i == 0 || !string.Equals(array[i - 1].Val, "skip")))
        {
          start = FSharpOption<int>.Some(i + 1);
        }
        else if (interlockIndex != null && !string.Equals(sourceToken.Kind, "STR") && string.Equals(sourceToken.Val, "interlock"))
        {
          int current = interlockCount;
          interlockCount++;
          start = (current == interlockIndex.Value) ? FSharpOption<int>.Some(i + 1) : null;
        }
        else if (role.StartsWith("token:", StringComparison.Ordinal) && string.Equals(sourceToken.Val, "token") && i + 3 < array.Length && string.Equals(array[i + 1].Val, ".") && string.Equals(array[i + 2].Val, role.Substring(6)) && string.Equals(array[i + 3].Val, "="))
        {
          start = FSharpOption<int>.Some(i + 4);
        }
        else
        {
          start = null;
        }

        if (start != null && start.Value < array.Length)
        {
          int first = start.Value;
          int k;
          // The expression runs up to the next ";" token.
          for (k = first; k < array.Length && !string.Equals(array[k].Val, ";"); k++)
          {
          }

          int last;
          // For interlock roles a string token right before ";" is dropped from the expression
          // when at least one token would remain before it.
          if (interlockIndex != null && k - 1 > first && string.Equals(array[k - 1].Kind, "STR"))
          {
            last = k - 1;
          }
          else
          {
            last = k;
          }

          // No result is produced for an empty span or when no ";" follows; the loop then keeps
          // looking.
          if (last > first && k < array.Length)
          {
            SourceToken firstToken = array[first];
            SourceToken lastToken = array[last - 1];
            // Slicing the source from the first token's offset to the end of the last token keeps
            // the original spacing between tokens.
            string expr = source.Substring(firstToken.Offset, lastToken.Offset + lastToken.Length - firstToken.Offset);
            result = FSharpOption<Tuple<string, AuthoringRange>>.Some(new Tuple<string, AuthoringRange>(expr, new AuthoringRange(firstToken.Line, firstToken.Column, lastToken.EndLine, lastToken.EndColumn)));
          }
        }

        i++;
      }

      return result;
    }

    internal static void addSourceMapEntry(List<JsonNode> sourceMap, string id, string uid, string role, FSharpOption<AuthoringRange> rangeOpt)
    {
      // A missing range gives a null sourceRange and status SOURCE_NOT_BOUND; otherwise the status
      // is SOURCE_BOUND.
      sourceMap.Add(obj(JsonFields.Cons(new Tuple<string, JsonNode>("irNodeId", s(id)), JsonFields.Cons(new Tuple<string, JsonNode>("elementUid", s(uid)), JsonFields.Cons(new Tuple<string, JsonNode>("role", s(role)), JsonFields.Cons(new Tuple<string, JsonNode>("sourceRange", (rangeOpt != null) ? range(rangeOpt.Value) : null), JsonFields.Cons(new Tuple<string, JsonNode>("status", s((rangeOpt == null) ? "SOURCE_NOT_BOUND" : "SOURCE_BOUND")), JsonFields.Empty)))))));
    }

    internal static FSharpOption<AuthoringWork> findAuthoringWork(ControlProjectIr ir, AuthoringResult authoring, IrWork work)
    {
      // Only a single match counts; zero or several matching authoring works both give None.
      AuthoringWork[] array = ArrayModule.Filter(new ControlInspection.MatchesAuthoringWork(ir, work), authoring.works);
      if (array != null && array.Length == 1)
      {
        return FSharpOption<AuthoringWork>.Some(array[0]);
      }

      return null;
    }

    /// <summary>
    /// Maps upper-case operator spellings to source spellings: MOD to %, AND to and, OR to or, NOT
    /// to not, = to == and &lt;&gt; to !=; any other text is returned unchanged.
    /// </summary>
    internal static string sourceOperator(string other)
    {
      if (!string.Equals(other, "MOD"))
      {
        if (string.Equals(other, "AND"))
        {
          return "and";
        }

        if (string.Equals(other, "OR"))
        {
          return "or";
        }

        if (string.Equals(other, "NOT"))
        {
          return "not";
        }

        if (string.Equals(other, "="))
        {
          return "==";
        }

        if (!string.Equals(other, "<>"))
        {
          return other;
        }

        return "!=";
      }

      return "%";
    }

    /// <summary>
    /// No execution text (a work or call without this condition) registers nothing and gives None.
    /// </summary>
    internal static FSharpOption<string> addExpression(string source, ControlProjectIr ir, FSharpList<ScalarBinding> scalarBindings, int[] starts, SourceToken[] sourceTokens, List<JsonNode> expressions, List<JsonNode> sourceMap, string owner, string uid, string scope, string role, FSharpOption<string> authored, FSharpOption<string> execution, FSharpOption<AuthoringRange> ownerRange, Unit unitVar)
    {
      if (execution == null)
      {
        return null;
      }

      string value = execution.Value;
      string expressionId = ControlInspection.expressionId(owner, role);
      // A mutable cell holding the chosen range, handed to the ExpressionNodeToJson mapper along
      // with the source map.
      var rangeRef = new FSharpRef<FSharpOption<AuthoringRange>>(null);
      // ownerRange is passed straight to findRoleExpression, which reads its value unchecked, so
      // it must be Some here.
      FSharpOption<Tuple<string, AuthoringRange>> found = findRoleExpression(source, starts, sourceTokens, role, ownerRange, null);
      string sourceText;
      if (found != null)
      {
        sourceText = found.Value.Item1;
        rangeRef.contents = FSharpOption<AuthoringRange>.Some(found.Value.Item2);
      }
      else
      {
        // Without a role match the authored text, or the execution text if none was authored, is
        // searched for within the owner range.
        sourceText = Operators.DefaultArg(authored, value);
        rangeRef.contents = ControlInspection.findExpressionRange(source, starts, ownerRange, sourceText);
      }

      JsonObject jsonObject = CoreEngine.inspectSourceExpression(ir.LanguageVersion, sourceText);
      // Compiling against the scalar bindings decides BOUND; on failure the text is parsed without
      // bindings to tell a binding problem from an unparsable expression.
      FSharpResult<ScalarExpression, TypedInputError> compiled = TypedInput.compileExecution(ir.LanguageVersion, scope, scalarBindings, value);
      string status;
      FSharpOption<TypedInputError> errorOpt;
      FSharpList<ExpressionNode> nodes;
      FSharpOption<string> rootId;
      if (!compiled.IsError)
      {
        Tuple<string, FSharpList<ExpressionNode>> tuple = ControlInspection.scalarNodes(ir.LanguageVersion, expressionId, compiled.ResultValue);
        rootId = FSharpOption<string>.Some(tuple.Item1);
        nodes = tuple.Item2;
        status = "BOUND";
        errorOpt = null;
      }
      else
      {
        TypedInputError errorValue = compiled.ErrorValue;
        FSharpResult<ScalarExpression, TypedInputError> parsed = TypedInput.parseExecution(ir.LanguageVersion, value);
        // Parsing succeeds: nodes are still built but status is UNSUPPORTED_BINDING; parsing
        // fails: no nodes and UNSUPPORTED_EXPRESSION, and both keep the compile error.
        if (!parsed.IsError)
        {
          Tuple<string, FSharpList<ExpressionNode>> tuple2 = ControlInspection.scalarNodes(ir.LanguageVersion, expressionId, parsed.ResultValue);
          rootId = FSharpOption<string>.Some(tuple2.Item1);
          nodes = tuple2.Item2;
          status = "UNSUPPORTED_BINDING";
          errorOpt = FSharpOption<TypedInputError>.Some(errorValue);
        }
        else
        {
          rootId = null;
          nodes = FSharpList<ExpressionNode>.Empty;
          status = "UNSUPPORTED_EXPRESSION";
          errorOpt = FSharpOption<TypedInputError>.Some(errorValue);
        }
      }

      JsonArray jsonArray = ((JsonNode)jsonObject)["nodes"].AsArray();
      FSharpList<JsonNode> expectedIds = SeqModule.ToList(jsonArray);
      bool complete;
      FSharpFunc<ExpressionNode, bool> action = new ControlInspection.HasSourceNode(expressionId, expectedIds);
      // complete needs equal node counts and every IR node accepted by HasSourceNode; for example,
      // when parsing failed the node list is empty, so complete holds only if the source tree has
      // no nodes either.
      complete = (expectedIds.Length == nodes.Length) && ListModule.ForAll(action, nodes);
      FSharpList<JsonNode> nodeJsons = ListModule.Map(new ControlInspection.ExpressionNodeToJson(sourceMap, uid, expressionId, rangeRef, jsonObject, complete), nodes);
      // Roles starting with "token:" are assignments and all others are bool; valueStatus is
      // always NO_RUNTIME_RECORD here.
      JsonObject expressionJson = obj(JsonFields.Cons(new Tuple<string, JsonNode>("id", s(expressionId)), JsonFields.Cons(new Tuple<string, JsonNode>("ownerId", s(owner)), JsonFields.Cons(new Tuple<string, JsonNode>("role", s(role)), JsonFields.Cons(new Tuple<string, JsonNode>("sourceText", s(sourceText)), JsonFields.Cons(new Tuple<string, JsonNode>("executionText", s(value)), JsonFields.Cons(new Tuple<string, JsonNode>("kind", s(role.StartsWith("token:") ? "assignment" : "bool")), JsonFields.Cons(new Tuple<string, JsonNode>("status", s(status)), JsonFields.Cons(new Tuple<string, JsonNode>("rootId", optText(rootId)), JsonFields.Cons(new Tuple<string, JsonNode>("nodes", new JsonArray(ListModule.ToArray(nodeJsons))), JsonFields.Cons(new Tuple<string, JsonNode>("sourceTree", jsonObject), JsonFields.Cons(new Tuple<string, JsonNode>("sourceRange", (rangeRef.contents != null) ? range(rangeRef.contents.Value) : null), JsonFields.Cons(new Tuple<string, JsonNode>("error", (errorOpt != null) ? ControlInspection.error(errorOpt.Value) : null), JsonFields.Cons(new Tuple<string, JsonNode>("valueStatus", s("NO_RUNTIME_RECORD")), JsonFields.Empty))))))))))))));
      expressions.Add(expressionJson);
      // The expression is appended before its own source map entry, after any entries the node
      // mapper adds.
      addSourceMapEntry(sourceMap, expressionId, uid, role, rangeRef.contents);
      return FSharpOption<string>.Some(expressionId);
    }

    internal static string addOperation(List<Operation> operations, string owner, string role, string stage, string operationKind, FSharpList<string> reads, FSharpList<string> writes, FSharpOption<string> expression, FSharpList<string> deps)
    {
      // The id comes from owner and role, and the returned value is what later operations list in
      // their deps.
      string value = ControlInspection.operationId(owner, role);
      operations.Add(new Operation(value, owner, owner + ":" + role, stage, operationKind, reads, writes, expression, "REFERENCE_KERNEL_ROLE_MAPPING", deps));
      return value;
    }

    internal static FSharpList<string> selectOwners(ControlProjectIr ir, FSharpList<string> owners)
    {
      // Keeps only owners that IsProjectWork accepts for this IR, in their original order.
      return ListModule.Filter(new ControlInspection.IsProjectWork(ir), owners);
    }
  }
}
