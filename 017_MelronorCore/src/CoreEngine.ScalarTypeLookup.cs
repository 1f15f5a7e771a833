/*
 * Works out scalar types for declarations and references, and finds bounds problems in literal
 * expressions. literalBoundsProblem walks an expression tree and returns the first problem it
 * meets, calling duplicateSetValueProblem to catch repeated set members. expressionScalarType
 * turns a type name such as "int32", or an "=expr" text, into a ScalarType; the variable and
 * observe lookups end there. observeNamedScalarType picks a single observe and hands it to
 * observeScalarType. That method either reads the observe's declared type or follows its source
 * reference into resolveSegmentsType, carrying a seen set of visited observes and the
 * ambiguousProblemOpt cell along.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Core.GuardExpressions;

namespace Melronor.Core;

public static partial class CoreEngine
{

  /// <summary>
  /// Returns a Bounds problem for the first set item whose value, taken from dby, repeats an
  /// earlier one; items that give no value from dby are skipped. Keys carry a type prefix, so
  /// integer 1 ("I:1") and text "1" ("S:1") do not count as duplicates.
  /// </summary>
  internal static FSharpOption<Problem> duplicateSetValueProblem(FSharpList<Expr> items, Unit unitVar)
  {
    HashSet<string> seen = new HashSet<string>();
    FSharpOption<Problem> result = null;
    var current = items;
    var tail = current.TailOrNull;
    // Each list node except the empty terminator has a non-null tail, so this visits every item.
    // Once a problem is found, later items are still walked but no longer checked.
    while (tail is not null)
    {
      var item = current.HeadOrDefault;
      if (result is null)
      {
        var value = dby(item);
        if (value is not null)
        {
          Value found = value.Value;
          string key;
          if (found is Value.Boolean flag)
          {
            key = "B:" + (flag.Item ? "true" : "false");
          }
          else if (found is Value.Integer integer)
          {
            key = "I:" + integer.Item.ToString(CultureInfo.InvariantCulture);
          }
          else if (found is Value.Real real)
          {
            // Maps -0f to 0f so both zeros give the same bit pattern and thus the same key.
            float normalized = (real.Item == 0f) ? 0f : real.Item;
            key = "F:" + BitConverter.SingleToInt32Bits(normalized).ToString(CultureInfo.InvariantCulture);
          }
          else
          {
            key = "S:" + ((Value.Text)found).Item;
          }

          if (!seen.Add(key))
          {
            result = FSharpOption<Problem>.Some(new Problem(ProblemKind.Bounds, GuardExpressions.tokenOf(item), "Set values must not contain duplicates."));
          }
        }
      }
      current = tail;
      tail = current.TailOrNull;
    }

    return result;
  }

  /// <summary>
  /// Searches an expression tree for the first literal outside int32 range, a non-finite float32
  /// literal, an inverted range or a duplicated set value, and returns null when none is found.
  /// Unary and Edge nodes and the right side of Binary nodes are followed in the loop instead of by
  /// recursion.
  /// </summary>
  internal static FSharpOption<Problem> literalBoundsProblem(Expr expr)
  {
    var checkItem = CoreEngine.pt.eal;
    while (true)
    {
      switch (expr)
      {
        case Expr.Literal literal:
          {
            if (literal.Item2 is Value.Integer integer)
            {
              long number = integer.Item;
              if (number < -2147483648L || number > 2147483647L)
              {
                return FSharpOption<Problem>.Some(new Problem(ProblemKind.Bounds, literal.Item1, "Integer literal is outside the int32 range -2147483648..2147483647."));
              }
              return null;
            }
            if (literal.Item2 is Value.Real real && !float.IsFinite(real.Item))
            {
              return FSharpOption<Problem>.Some(new Problem(ProblemKind.Bounds, literal.Item1, "Float32 literal must be finite."));
            }
            return null;
          }
        case Expr.Unary unary:
          {
            // A minus applied directly to an integer literal is checked as the negated value, so
            // "-2147483648" passes even though 2147483648 alone would fail the plain literal
            // check.
            if (string.Equals(unary.Item2, "-") && unary.Item3 is Expr.Literal negated && negated.Item2 is Value.Integer negatedInteger)
            {
              if (negatedInteger.Item == 2147483648L)
              {
                return null;
              }
              long number = -negatedInteger.Item;
              if (number < -2147483648L || number > 2147483647L)
              {
                return FSharpOption<Problem>.Some(new Problem(ProblemKind.Bounds, negated.Item1, "Integer literal is outside the int32 range -2147483648..2147483647."));
              }
              return null;
            }
            // Any other unary operator only checks its operand.
            expr = unary.Item3;
            continue;
          }
        case Expr.Edge edge:
          {
            expr = edge.Item3;
            continue;
          }
        case Expr.Binary binary:
          {
            // For Binary nodes, Item3 is checked before Item4, so a problem on the left wins.
            FSharpOption<Problem> leftProblem = literalBoundsProblem(binary.Item3);
            if (leftProblem is not null)
            {
              return leftProblem;
            }
            expr = binary.Item4;
            continue;
          }
        case Expr.Range range:
          {
            Token token = range.Item1;
            Expr lower = range.Item3;
            Expr upper = range.Item4;
            // Item2 and both bounds are checked first, so an out-of-range bound is reported before
            // any ordering check.
            FSharpOption<Problem> result = literalBoundsProblem(range.Item2)
                ?? literalBoundsProblem(lower)
                ?? literalBoundsProblem(upper);
            if (result is not null)
            {
              return result;
            }

            // Both bounds must give integers from dbw for the ordering test to apply. For example,
            // 5..2 fails here, while 2..5 and ranges with a non-literal bound pass.
            var lowerInteger = dbw(lower);
            var upperInteger = dbw(upper);
            if (lowerInteger is not null && upperInteger is not null && lowerInteger.Value > upperInteger.Value)
            {
              return FSharpOption<Problem>.Some(new Problem(ProblemKind.Bounds, token, "Range lower bound exceeds upper bound."));
            }

            // The same test is repeated for float bounds through dbx.
            var lowerReal = dbx(lower);
            var upperReal = dbx(upper);
            if (lowerReal is not null && upperReal is not null && lowerReal.Value > upperReal.Value)
            {
              return FSharpOption<Problem>.Some(new Problem(ProblemKind.Bounds, token, "Range lower bound exceeds upper bound."));
            }
            return null;
          }
        case Expr.Set set:
          {
            FSharpList<Expr> values = set.Item3;
            // Item2 is checked first, then each member through TryPick, and duplicates only when
            // both of those find nothing.
            FSharpOption<Problem> result = literalBoundsProblem(set.Item2)
                ?? ListModule.TryPick<Expr, Problem>(checkItem, values);
            return result
                ?? duplicateSetValueProblem(values, null);
          }
        default:
          return null;
      }
    }
  }

  /// <summary>
  /// Returns the type named by the first word of the text, splitting on spaces and '='. For
  /// example, "int32 = 5" and "= int32" both give Int32. Otherwise, text starting with '=' is
  /// parsed and type-checked, and its checked type is returned. Anything else, a parse error or a
  /// failed type check gives null.
  /// </summary>
  internal static FSharpOption<ScalarType> expressionScalarType(string text)
  {
    FSharpOption<string> firstWord = ArrayModule.TryHead<string>(text.Trim().Split(new char[] { ' ', '=' }, StringSplitOptions.RemoveEmptyEntries));
    if (firstWord is not null)
    {
      switch (firstWord.Value)
      {
        case "bool":
          return FSharpOption<ScalarType>.Some(ScalarType.Bool);
        case "int32":
          return FSharpOption<ScalarType>.Some(ScalarType.Int32);
        case "float32":
          return FSharpOption<ScalarType>.Some(ScalarType.Float32);
        case "string":
          return FSharpOption<ScalarType>.Some(ScalarType.String);
      }
    }

    if (!text.TrimStart().StartsWith("=", StringComparison.Ordinal))
    {
      return null;
    }

    string expression = text.TrimStart().Substring(1).Trim();
    var parsed = GuardExpressions.parse(false, expression);
    // Tag 1 is the error case of the parse result.
    if (parsed.Tag == 1)
    {
      return null;
    }

    var checkedType = GuardExpressions.typeCheck(CoreEngine.pu.eam, parsed.ResultValue.Expression);
    if (checkedType.Tag != 0)
    {
      return null;
    }
    return FSharpOption<ScalarType>.Some(checkedType.ResultValue.Item1);
  }

  /// <summary>
  /// Gathers the fields from every product that the bav filter keeps for this name, and gives a
  /// type only if every match has a scalar type. If no field matches, the result is null. Matching
  /// fields that share one type collapse through Distinct before tryExactlyOne is applied.
  /// </summary>
  internal static FSharpOption<ScalarType> productFieldScalarType(ProjectDecl project, FSharpTypeFunc unique, string name)
  {
    FSharpList<ProductField> fields = ListModule.Filter<ProductField>(new CoreEngine.bav(name),
      ListModule.Collect<ProductDecl, ProductField>(CoreEngine.baw.egy, project.Products));
    FSharpList<FSharpOption<ScalarType>> fieldTypes = ListModule.Map<ProductField, FSharpOption<ScalarType>>(CoreEngine.FieldScalarTypeOf.Instance, fields);
    if (fieldTypes.TailOrNull is null)
    {
      return null;
    }
    if (ListModule.ForAll<FSharpOption<ScalarType>>(CoreEngine.HasScalarType.Instance, fieldTypes))
    {
      FSharpList<ScalarType> distinctTypes = ListModule.Distinct<ScalarType>(ListModule.Choose<FSharpOption<ScalarType>, ScalarType>(CoreEngine.ScalarTypeOf.Instance, fieldTypes));
      return tryExactlyOne<ScalarType>(distinctTypes);
    }
    return null;
  }

  /// <summary>
  /// Linear ordinal scan of the list; returns false for an empty list.
  /// </summary>
  internal static bool containsName<T>(string value, T e, FSharpList<string> xs1)
  {
    var rest = xs1;
    while (rest.TailOrNull is not null)
    {
      if (string.Equals(value, rest.HeadOrDefault))
      {
        return true;
      }
      rest = rest.TailOrNull;
    }

    return false;
  }

  /// <summary>
  /// An empty size list matches only a segment with no indices. Otherwise the counts must be equal,
  /// and each (index name, size) pair from Zip must pass qc. For example, indices [i; j] with sizes
  /// [3; 4] give pairs (i,3) and (j,4).
  /// </summary>
  internal static bool segmentMatchesSizes(FSharpList<string> boundNames, Segment segment, FSharpList<int> sizes)
  {
    if (sizes.TailOrNull is null)
    {
      return segment.Indices.TailOrNull is null;
    }

    if (sizes.Length != segment.Indices.Length)
    {
      return false;
    }
    return ListModule.ForAll<Tuple<string, int>>(new CoreEngine.qc(boundNames), ListModule.Zip<string, int>(segment.Indices, sizes));
  }

  /// <summary>
  /// Returns null unless tryExactlyOne yields a variable of this name in the owner; the type then
  /// comes from the variable's TypeName text.
  /// </summary>
  internal static FSharpOption<ScalarType> variableScalarType(FSharpTypeFunc unique, SystemDecl owner, string name)
  {
    var value = tryExactlyOne<VariableDecl>(ListModule.Filter<VariableDecl>(new CoreEngine.VariableHasName(name), owner.Variables));
    if (value is not null)
    {
      var vd = value.Value;
      return expressionScalarType(vd.TypeName);
    }
    else
    {
      return null;
    }
  }

  internal static FSharpOption<ScalarType> observeScalarType(bool allowBareLocalVariable, bool useObservedValueTypes, ProjectDecl project, FSharpList<string> boundNames, Reference reference, FSharpTypeFunc unique, SystemDecl owner, FSharpOption<int> currentFlow, FSharpSet<string> seen, FSharpRef<FSharpOption<Problem>> ambiguousProblemOpt, ObserveDecl decl)
  {
    // The unit-separator character keeps owner and observe names apart in the key. A key already
    // in seen ends a reference chain that has looped back to this observe.
    string key = string.Concat(owner.Name, "\u001f", decl.Name);
    if (SetModule.Contains<string>(key, seen))
    {
      return null;
    }

    FSharpOption<string> source = decl.SourceExprOpt;
    if (source is null)
    {
      // An observe with neither a source nor an address has no type; with an address alone, its
      // declared TypeName is used.
      if (decl.AddressOpt is null)
      {
        return null;
      }
      return expressionScalarType(decl.TypeName);
    }

    string text = source.Value;
    if (text.TrimStart().StartsWith("{", StringComparison.Ordinal))
    {
      // Quoted strings are emptied first, so operators or words inside string text cannot affect
      // the tests below.
      string res = Regex.Replace(text, "\"(?:\\\\.|[^\"\\\\])*\"", "\"\"");
      bool res2 = Regex.IsMatch(res, "(?:==|<>|<=|>=|<|>|\\bin\\b)");
      // A source containing a comparison or the word "in", or any source when
      // useObservedValueTypes is set, takes the declared TypeName.
      if (useObservedValueTypes || res2)
      {
        return expressionScalarType(decl.TypeName);
      }

      // Otherwise the type word after "input", as in "{ input float32 }", gives Float32.
      Match match = Regex.Match(res, "\\binput\\s+(bool|int32|float32|string)\\b");
      if (match.Success)
      {
        return expressionScalarType(match.Groups[1].Value);
      }
      return null;
    }

    var qualified = GuardExpressions.tryParseQualifiedReference(text);
    if (qualified is not null)
    {
      // The key is added to seen before the reference is followed, so a later observeScalarType
      // call given that set for the same observe returns null.
      return resolveSegmentsType(allowBareLocalVariable, useObservedValueTypes, project, boundNames, reference, unique, ambiguousProblemOpt, owner, currentFlow, seen.Add(key), qualified.Value.Segments);
    }

    // Falls back to the full expression parser, and only a bare Ref expression is followed.
    var parsed = GuardExpressions.parse(false, text);
    if (parsed.Tag != 1 && parsed.ResultValue.Expression is Expr.Ref referenced)
    {
      return resolveSegmentsType(allowBareLocalVariable, useObservedValueTypes, project, boundNames, reference, unique, ambiguousProblemOpt, owner, currentFlow, seen.Add(key), referenced.Item.Segments);
    }
    return null;
  }

  internal static FSharpOption<ScalarType> observeNamedScalarType(bool allowBareLocalVariable, bool useObservedValueTypes, ProjectDecl project, FSharpList<string> boundNames, Reference reference, FSharpTypeFunc unique, SystemDecl owner, FSharpOption<int> currentFlow, FSharpSet<string> seen, FSharpRef<FSharpOption<Problem>> ambiguousProblemOpt, string name)
  {
    // Zero or several observes with this name in the owner give null.
    var value = tryExactlyOne<ObserveDecl>(ListModule.Filter<ObserveDecl>(new CoreEngine.ObserveHasName(name), owner.Observes));
    if (value is not null)
    {
      var od = value.Value;
      return observeScalarType(allowBareLocalVariable, useObservedValueTypes, project, boundNames, reference, unique, owner, currentFlow, seen, ambiguousProblemOpt, od);
    }
    else
    {
      return null;
    }
  }

  /// <summary>
  /// Gives Bool only when exactly one work matches the path. A single segment is matched against
  /// the owner's works, or against the works of the flow at index currentFlow; an index past the
  /// end gives no candidates. A two-segment path names a flow, then a work within it.
  /// </summary>
  internal static FSharpOption<ScalarType> workScalarType(FSharpList<string> boundNames, FSharpTypeFunc unique, SystemDecl owner, FSharpOption<int> currentFlow, FSharpList<Segment> parts)
  {
    FSharpList<WorkDecl> workDecls;
    var rest = parts.TailOrNull;
    if (rest is null)
    {
      workDecls = FSharpList<WorkDecl>.Empty;
    }
    else if (rest.TailOrNull is null)
    {
      Segment segment = parts.HeadOrDefault;
      var matchesSegment = new CoreEngine.qh(boundNames, segment);
      FSharpList<WorkDecl> candidates;
      if (currentFlow is null)
      {
        candidates = owner.Works;
      }
      else
      {
        FSharpOption<FlowDecl> flow = ListModule.TryItem<FlowDecl>(currentFlow.Value, owner.Flows);
        candidates = flow is null ? FSharpList<WorkDecl>.Empty : flow.Value.Works;
      }
      workDecls = ListModule.Filter<WorkDecl>(matchesSegment, candidates);
    }
    else if (rest.TailOrNull.TailOrNull is not null || parts.HeadOrDefault.Indices.TailOrNull is not null)
    {
      workDecls = FSharpList<WorkDecl>.Empty;
    }
    else
    {
      Segment flowSegment = parts.HeadOrDefault;
      Segment workSegment = rest.HeadOrDefault;
      workDecls = ListModule.Filter<WorkDecl>(new CoreEngine.qh(boundNames, workSegment),
        ListModule.Collect<FlowDecl, WorkDecl>(CoreEngine.FlowWorksFunc.Instance,
        ListModule.Filter<FlowDecl>(new CoreEngine.FlowHasName(flowSegment.Name), owner.Flows)));
    }

    if (tryExactlyOne<WorkDecl>(workDecls) is not null)
      return FSharpOption<ScalarType>.Some(ScalarType.Bool);
    else
      return null;
  }

  /// <summary>
  /// Same linear ordinal scan as containsName; an empty list gives false.
  /// </summary>
  internal static bool containsBoundName<T>(string value, T e, FSharpList<string> xs1)
  {
    var rest = xs1;
    while (rest.TailOrNull is not null)
    {
      if (string.Equals(value, rest.HeadOrDefault))
      {
        return true;
      }
      rest = rest.TailOrNull;
    }

    return false;
  }
}
