/*
 * Adds explanations to scope diagnostics for guard expressions and works out the scalar type an
 * expression is expected to have. explainScopeDiagnostic is the entry point: for one diagnostic
 * code outside token origins, it finds the current system and the reference that raised the
 * diagnostic. explainQualifiedReference then splits that dotted reference and either adds a
 * cross-system repair note or hands off to explainProductReference, which rewrites the message and
 * fix hint toward a token.field form. Any path that cannot explain returns the input diagnostic
 * unchanged. expectedExpressionType gets a type from the origin or from product fields matching
 * the target name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

using static GuardExpressions;

public static partial class CoreEngine {
  internal static Diagnostic explainProductReference(string[] sourceLines, SdfDocument rawSdf, Diagnostic diagnostic, string refText, FSharpList<Segment> rest, Segment prodSeg, Unit unitVar) {
    // The second segment of the reference is looked up as a product name; when no product matches,
    // the diagnostic comes back untouched.
    FSharpOption<ProductDecl> productOpt = ListModule.TryFind(new ProductHasName(prodSeg.Name), rawSdf.Project.Products);
    if (productOpt != null) {
      ProductDecl product = productOpt.Value;
      // The field is the last remaining segment, so for Lexer.kind the field is kind and tokenRef
      // becomes "token.kind"; for a longer reference, any middle segments are dropped.
      string fieldName = ListModule.Last(rest).Name;
      string tokenRef = String.Concat("token.", fieldName);
      // repairForToken returns the text found at the diagnostic position and its proposed
      // replacement.
      Tuple<string, string> repair = repairForToken(sourceLineAt(sourceLines, diagnostic.Line), diagnostic.Column, refText, tokenRef);
      string replacement = repair.Item2;
      string original = repair.Item1;
      string repairNote;
      // A repair sentence is added only when there is found text and it differs from the
      // replacement, so a no-op rewrite is never suggested.
      if (!String.Equals(original, "") && !String.Equals(original, replacement)) {
        repairNote = String.Concat(" ", repairSentence(diagnostic.Line, original, replacement));
      }
      else {
        repairNote = "";
      }
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> noteFormat = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>(" (참고: '%s' 는 product 이름이며 모든 product는 프로젝트 전체 공용 단일 토큰 구조체(unified token struct)를 공유합니다. product 이름 없이 '%s' 로 참조하세요.%s)"));
      // The note names the product, the token.field form to use instead, and any repair sentence,
      // and is appended to the existing message.
      string message = String.Concat(diagnostic.Message, FSharpFunc<string, string>.InvokeFast(new Format3AltFirst(noteFormat), product.Name, tokenRef, repairNote));
      FSharpFunc<string, FSharpFunc<string, string>> hintFormat = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("'skip when' 및 토큰 가드에는 product 이름('%s') 대신 'token.%s' 를 사용하세요(프로젝트 공용 단일 토큰 구조체)."));
      // All position and code fields are copied, while the message gets the note and the fix hint
      // is replaced by the product and field form.
      return new Diagnostic(diagnostic.Code, diagnostic.SpecCode, diagnostic.Severity, diagnostic.Path, diagnostic.Line, diagnostic.Column, diagnostic.EndLine, diagnostic.EndColumn, message, FSharpFunc<string, string>.InvokeFast(new Format2First(hintFormat), product.Name, fieldName));
    }
    return diagnostic;
  }

  internal static Diagnostic explainQualifiedReference(string[] sourceLines, List<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>> systemHeaderSpans, SdfDocument rawSdf, Diagnostic diagnostic, SystemDecl curSys, FSharpOption<Reference> matchedRefOpt, Unit unitVar) {
    // Callers must pass Some; Value is read without a check.
    Reference matchedRef = matchedRefOpt.Value;
    string refText = GuardExpressions.referenceText(matchedRef);
    FSharpList<Segment> segments = matchedRef.Segments;
    // A reference needs at least two segments to be qualified, so a single name is left as it is.
    if (segments.IsEmpty || segments.Tail.IsEmpty) {
      return diagnostic;
    }
    Segment head = segments.Head;
    FSharpList<Segment> rest = segments.Tail;
    // Two segments: head.member. The cross-system note applies only when the head names a
    // different system from the current one.
    if (rest.Tail.IsEmpty) {
      if (!String.Equals(head.Name, curSys.Name) && ListModule.Exists(new SystemMatchesOwner(head), rawSdf.Project.Systems)) {
        FSharpOption<SystemDecl> targetOpt = ListModule.TryFind(new SystemMatchesOwner(head), rawSdf.Project.Systems);
        if (targetOpt != null) {
          string note = CrossSystemRepairHint(sourceLines, systemHeaderSpans, curSys.Name, targetOpt.Value, rest.Head.Name, null, refText, diagnostic.Line, diagnostic.Column);
          // CrossSystemRepairHint can return an empty note, and then the message is not changed.
          if (!String.Equals(note, "")) {
            return new Diagnostic(diagnostic.Code, diagnostic.SpecCode, diagnostic.Severity, diagnostic.Path, diagnostic.Line, diagnostic.Column, diagnostic.EndLine, diagnostic.EndColumn, String.Concat(diagnostic.Message, note), diagnostic.FixHint);
          }
        }
        return diagnostic;
      }
      // A head that names no system is treated as a possible product name.
      if (!ListModule.Exists(new SystemMatchesOwner(head), rawSdf.Project.Systems)) {
        return explainProductReference(sourceLines, rawSdf, diagnostic, refText, rest, head, null);
      }
      return diagnostic;
    }
    // Three segments: head.block.member. The middle segment is passed as the block name to the
    // cross-system hint.
    if (rest.Tail.Tail.IsEmpty) {
      if (!String.Equals(head.Name, curSys.Name) && ListModule.Exists(new SystemMatchesOwner(head), rawSdf.Project.Systems)) {
        Segment member = rest.Tail.Head;
        Segment block = rest.Head;
        FSharpOption<SystemDecl> targetOpt = ListModule.TryFind(new SystemMatchesOwner(head), rawSdf.Project.Systems);
        if (targetOpt != null) {
          string note = CrossSystemRepairHint(sourceLines, systemHeaderSpans, curSys.Name, targetOpt.Value, member.Name, FSharpOption<string>.Some(block.Name), refText, diagnostic.Line, diagnostic.Column);
          if (!String.Equals(note, "")) {
            return new Diagnostic(diagnostic.Code, diagnostic.SpecCode, diagnostic.Severity, diagnostic.Path, diagnostic.Line, diagnostic.Column, diagnostic.EndLine, diagnostic.EndColumn, String.Concat(diagnostic.Message, note), diagnostic.FixHint);
          }
        }
        return diagnostic;
      }
      if (!ListModule.Exists(new SystemMatchesOwner(head), rawSdf.Project.Systems)) {
        return explainProductReference(sourceLines, rawSdf, diagnostic, refText, rest, head, null);
      }
      return diagnostic;
    }
    // With four or more segments, only the product explanation is tried.
    if (!ListModule.Exists(new SystemMatchesOwner(head), rawSdf.Project.Systems)) {
      return explainProductReference(sourceLines, rawSdf, diagnostic, refText, rest, head, null);
    }
    return diagnostic;
  }

  internal static Diagnostic explainScopeDiagnostic(string[] sourceLines, List<Tuple<string, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>> systemHeaderSpans, SdfDocument rawSdf, ExpressionOrigin origin, Diagnostic diagnostic, Expr expression) {
    // Only this diagnostic code is explained, and only for non-token origins.
    if (string.Equals(diagnostic.Code, "DS2-E019") && !string.Equals(origin.Kind, "token")) {
      // TryItem returns None for an out-of-range system index, so a stale origin leaves the
      // diagnostic unchanged.
      FSharpOption<SystemDecl> systemOpt = ListModule.TryItem(origin.SystemIndex, rawSdf.Project.Systems);
      if (systemOpt != null) {
        // The first reference in the expression that ReferenceMatchesDiagnostic accepts is treated
        // as the cause.
        FSharpOption<Reference> matchedRefOpt = ListModule.TryFind(new ReferenceMatchesDiagnostic(diagnostic), GuardExpressions.references(expression));
        if (matchedRefOpt != null) {
          return explainQualifiedReference(sourceLines, systemHeaderSpans, rawSdf, diagnostic, systemOpt.Value, matchedRefOpt, null);
        }
      }
    }
    return diagnostic;
  }

  internal static FSharpList<ProductField> productFieldsNamed(SdfDocument rawSdf, string field) {
    // Gathers a list from every product through baw.egy and keeps the items that the bav built
    // from field accepts.
    return ListModule.Filter(new bav(field), ListModule.Collect(baw.egy, rawSdf.Project.Products));
  }

  /// <summary>
  /// Returns the expected type and a flag. The flag is true only when a target field is given and
  /// productFieldsNamed finds no match.
  /// </summary>
  internal static Tuple<FSharpOption<ScalarType>, bool> expectedExpressionType(SdfDocument rawSdf, ExpressionOrigin origin) {
    // An explicit expected type from the origin wins over any lookup.
    if (origin.ExpectedScalarType != null) {
      return new Tuple<FSharpOption<ScalarType>, bool>(FSharpOption<ScalarType>.Some(origin.ExpectedScalarType.Value), false);
    }
    if (origin.TargetField == null) {
      // With no target field, the expression is a condition, so Bool is expected.
      return new Tuple<FSharpOption<ScalarType>, bool>(FSharpOption<ScalarType>.Some(ScalarType.Bool), false);
    }
    FSharpList<ProductField> fields = productFieldsNamed(rawSdf, origin.TargetField.Value);
    FSharpList<FSharpOption<ScalarType>> fieldTypes = ListModule.Map(FieldScalarTypeOf.Instance, fields);
    // A type is inferred only if at least one field matched and every matched field has a scalar
    // type.
    if (!fieldTypes.IsEmpty && ListModule.ForAll(HasScalarType.Instance, fieldTypes)) {
      FSharpList<ScalarType> distinctTypes = ListModule.Distinct(ListModule.Choose(ScalarTypeOf.Instance, fieldTypes));
      FSharpOption<ScalarType> singleType;
      // Fields that disagree, such as one Int and one Bool, leave the type unknown rather than
      // picking one.
      if (!distinctTypes.IsEmpty && distinctTypes.Tail.IsEmpty) {
        singleType = FSharpOption<ScalarType>.Some(distinctTypes.Head);
      }
      else {
        singleType = null;
      }
      return new Tuple<FSharpOption<ScalarType>, bool>(singleType, false);
    }
    // This path is reached when no field matched (flag true) or when some matched field has no
    // scalar type (flag false).
    return new Tuple<FSharpOption<ScalarType>, bool>(null, fields.IsEmpty);
  }

  internal static bool containsValue<T>(string value, T context, FSharpList<string> xs1) {
    // Linear scan with ordinal string equality that stops at the first hit; an empty list gives
    // false.
    for (FSharpList<string> rest = xs1; !rest.IsEmpty; rest = rest.Tail) {
      if (String.Equals(value, rest.Head)) {
        return true;
      }
    }
    return false;
  }

  internal static bool sameLeftType(GuardArithmeticType left, GuardArithmeticType listElement) {
    // F# generic equality compares the two union values structurally.
    return left.Equals(listElement, LanguagePrimitives.GenericEqualityComparer);
  }

  internal static bool containsLeftType<T>(GuardArithmeticType left, T context, FSharpList<GuardArithmeticType> xs1) {
    // Stops at the first element that sameLeftType accepts.
    for (FSharpList<GuardArithmeticType> rest = xs1; !rest.IsEmpty; rest = rest.Tail) {
      if (sameLeftType(left, rest.Head)) {
        return true;
      }
    }
    return false;
  }

  internal static bool sameRightType(GuardArithmeticType right, GuardArithmeticType listElement) {
    // Same structural comparison as sameLeftType, applied to the right-hand operand type.
    return right.Equals(listElement, LanguagePrimitives.GenericEqualityComparer);
  }
}
