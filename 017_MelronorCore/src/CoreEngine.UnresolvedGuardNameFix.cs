/*
 * Turns an unresolved-name guard problem into an optional diagnostic with a suggested rewrite of
 * the offending reference. The method takes the first single-quoted name in the problem message,
 * removes bracketed segments and splits it on dots. It then branches on how many segments there
 * are (one, two, or three or more). Each branch tries its cases in a fixed order and returns the
 * first match. A null return (F# None) means no diagnostic is produced. Cross-system references
 * are handed to CrossSystemReferenceDiagnostic through the local ResolveInProduct.
 */
using System;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        internal static FSharpOption<Diagnostic> dlz(String[] sourceLines, List<Tuple<String, SystemKind, FSharpOption<Tok>, FSharpOption<Tok>, Tok>> systemHeaderSpans, SdfDocument rawSdf, FSharpRef<String> sourceLanguageVersion, ExpressionOrigin origin, GuardExpressions.Problem problem)
        {
            // Only unresolved problems are handled. Messages that report ambiguity are excluded
            // even when their kind is Unresolved.
            if (!problem.Kind.Equals(GuardExpressions.ProblemKind.Unresolved, LanguagePrimitives.GenericEqualityComparer) || problem.Message.StartsWith("Ambiguous", StringComparison.Ordinal) || problem.Message.Contains("is ambiguous", StringComparison.Ordinal))
            {
                return null;
            }
            // This captures the first quoted run of one or more non-quote characters. For example,
            // "unknown 'Foo.Bar[0].baz'" yields "Foo.Bar[0].baz".
            Match m = Regex.Match(problem.Message, @"'([^']+)'");
            // TryItem gives None when the origin's system index is out of range. In that case the
            // method returns null below.
            FSharpOption<SystemDecl> systemOption = ListModule.TryItem<SystemDecl>(origin.SystemIndex, rawSdf.Project.Systems);
            if (systemOption == null || !m.Success)
            {
                return null;
            }
            SystemDecl item = systemOption.Value;
            String value = m.Groups[1].Value;
            // Bracketed parts are stripped before splitting, so "Foo.Bar[0].baz" becomes ["Foo",
            // "Bar", "baz"]. StringSplitOptions.None keeps empty segments, so "a..b" yields ["a",
            // "", "b"].
            FSharpList<String> parts = ArrayModule.ToList<String>(Regex.Replace(value, @"\[[^\]]*\]", "").Split('.', StringSplitOptions.None));
            GuardExpressions.Token token = problem.Token;
            String line = sourceLineAt(sourceLines, token.Line);
            // TailOrNull is null only for an empty F# list. This check guards against a name with
            // no segments.
            if (parts.TailOrNull == null)
            {
                return null;
            }

            // This is true when the name differs from the current system's name and TryFindSystem
            // finds a system by that name.
            bool IsOtherProduct(String name)
            {
                return !string.Equals(name, item.Name) && TryFindSystem(rawSdf, name) != null;
            }

            // This matches "variable" or "token" when only the letter case is wrong. "Variable"
            // matches, but the exact "variable" does not.
            bool IsMiscasedPrefix(String name)
            {
                return (string.Equals(name, "variable", StringComparison.OrdinalIgnoreCase) && !string.Equals(name, "variable"))
                    || (string.Equals(name, "token", StringComparison.OrdinalIgnoreCase) && !string.Equals(name, "token"));
            }

            // A name that resolves to a system is rejected first, so a system shadows a product
            // with the same name. Otherwise the product must exist and have the field.
            bool IsProductField(String name, String field)
            {
                if (TryFindSystem(rawSdf, name) != null)
                {
                    return false;
                }
                FSharpOption<ProductDecl> product = TryFindProduct(rawSdf, name);
                return product != null && HasProductField(product.Value, field);
            }

            // This returns an empty string when the repair has nothing to replace or would leave
            // the text unchanged. Otherwise it returns a space followed by the repair sentence.
            String RepairSuffix(Tuple<String, String> repair)
            {
                String before = repair.Item1;
                String after = repair.Item2;
                if (before != "" && before != after)
                {
                    return " " + repairSentence(token.Line, before, after);
                }
                return "";
            }

            FSharpOption<Diagnostic> ResolveInProduct()
            {
                return CrossSystemReferenceDiagnostic(sourceLines, systemHeaderSpans, rawSdf, origin, item, value, token, line, parts.TailOrNull, parts.HeadOrDefault, sourceLanguageVersion, null);
            }

            String head = parts.HeadOrDefault;
            // When the tail's own tail is empty, the path has exactly one segment.
            if (parts.TailOrNull.TailOrNull == null)
            {
                if (HasVariable(item, head))
                {
                    Tuple<String, String> repair = repairForToken(line, token.Column, head, "variable." + head);
                    return dlo(origin, token, $"변수 '{head}' 는 'variable.{head}' 로 참조한다(접두어 없는 이름은 Work·observe 로 해석된다). {repairSentence(token.Line, repair.Item1, repair.Item2)}", "가드의 변수 참조에는 'variable.' 접두어를 붙인다: 'when (variable.준비 = true);'. 같은 시스템의 observe 만 접두어 없이 쓴다.");
                }
                // A bare name that is not a variable of the current system gets a diagnostic only
                // if it names another system.
                return IsOtherProduct(head) ? ResolveInProduct() : null;
            }

            FSharpList<String> rest = parts.TailOrNull;
            // At this point the path has exactly two segments, head.field.
            if (rest.TailOrNull.TailOrNull == null)
            {
                String field = rest.HeadOrDefault;
                if (IsProductField(head, field))
                {
                    String tokenPath = "token." + field;
                    // For while and interlock conditions, no repair text is offered, only advice
                    // to move the condition.
                    if (string.Equals(origin.Kind, "while") || string.Equals(origin.Kind, "interlock"))
                    {
                        return dlo(origin, token, $"'{head}' 는 product 이름이고 '{field}' 는 공용 단일 토큰 구조체의 토큰 필드이며 '{origin.Kind}' 에서는 'token.' 필드를 읽을 수 없다(DS2-E019). 조건을 'when' 또는 'skip when' 으로 옮긴 뒤 '{tokenPath}' 로 참조한다.", $"'{origin.Kind}' 조건에서는 토큰 필드를 읽을 수 없습니다. 조건을 'when' 또는 'skip when' 으로 옮기고 'token.{field}' 로 참조하세요.");
                    }
                    String fieldSuffix = RepairSuffix(repairForToken(line, token.Column, value, tokenPath));
                    return dlo(origin, token, $"'{head}' 는 product 이름이고 '{field}' 는 토큰 필드다. 프로젝트의 모든 product는 하나의 공용 단일 토큰 구조체(unified token struct)를 공유하므로 '{value}' 대신 '{tokenPath}' 로 참조한다.{fieldSuffix}", $"모든 product는 공용 단일 토큰 구조체를 공유합니다. product 이름 대신 'token.{field}' 로 참조하세요.");
                }
                if (IsMiscasedPrefix(head))
                {
                    // For example, "Token.id" becomes "token.id".
                    String prefix = head.ToLowerInvariant();
                    String fixedPath = prefix + "." + field;
                    String caseSuffix = RepairSuffix(repairForToken(line, token.Column, value, fixedPath));
                    return dlo(origin, token, $"구조 접두어 '{prefix}.' 는 소문자 전용이다. '{value}' 대신 '{fixedPath}' 로 참조한다.{caseSuffix}", $"구조 접두어 'variable.' 와 'token.' 는 소문자로 작성한다('{fixedPath}').");
                }
                // An exact "variable." reference to a field that the current system does not
                // declare. Systems are filtered with aif built from item and field. A diagnostic
                // follows only when exactly one system remains. Zero or several matches return
                // null.
                if (string.Equals(head, "variable") && !HasVariable(item, field))
                {
                    FSharpList<SystemDecl> owners = ListModule.Filter<SystemDecl>(new aif(item, field), rawSdf.Project.Systems);
                    if (owners.TailOrNull != null && owners.TailOrNull.TailOrNull == null)
                    {
                        SystemDecl owner = owners.HeadOrDefault;
                        Tuple<String, String> repair = repairForToken(line, token.Column, "variable." + field, owner.Name + ".variable." + field);
                        return dlo(origin, token, $"변수 '{field}' 는 시스템 '{owner.Name}' 에 선언되어 있다. 다른 시스템의 변수는 '{owner.Name}.variable.{field}' 로 읽는다. {repairSentence(token.Line, repair.Item1, repair.Item2)}", "'observe 이름 = 흐름.작업;' 은 그 Work 의 완료를 다른 시스템에 공개하고, 공개한 이름은 '<시스템>.이름' 으로 읽는다. 다른 시스템의 변수는 '<시스템>.variable.<이름>' 으로 읽는다.");
                    }
                    return null;
                }
                if (IsOtherProduct(head))
                {
                    return ResolveInProduct();
                }
                // A variable qualified with the current system's own name is rewritten to
                // "variable.field". If that fails, the next check tries it as an observe.
                if (string.Equals(head, item.Name) && HasVariable(item, field))
                {
                    Tuple<String, String> repair = repairForToken(line, token.Column, head + "." + field, "variable." + field);
                    return dlo(origin, token, $"같은 시스템의 변수는 시스템 이름 없이 'variable.{field}' 로 참조한다. {repairSentence(token.Line, repair.Item1, repair.Item2)}", "가드의 변수 참조에는 'variable.' 접두어를 붙인다: 'when (variable.준비 = true);'.");
                }
                if (string.Equals(head, item.Name) && HasObserve(item, field))
                {
                    Tuple<String, String> repair = repairForToken(line, token.Column, head + "." + field, field);
                    return dlo(origin, token, $"같은 시스템의 observe 는 접두어 없이 '{field}' 로 참조한다. {repairSentence(token.Line, repair.Item1, repair.Item2)}", "같은 시스템의 observe 센서는 이름만 쓴다: 'when (센서 = true);'.");
                }
                return null;
            }

            // The path now has three or more segments. For example, "token.Widget.id" gives
            // productName "Widget" and tokenPath "token.id". For "token.a.b.c", every middle
            // segment is dropped and only "c" is kept.
            if (string.Equals(head, "token"))
            {
                String productName = rest.HeadOrDefault;
                String lastField = ListModule.Last<String>(rest.TailOrNull);
                String tokenPath = "token." + lastField;
                String suffix = RepairSuffix(repairForToken(line, token.Column, value, tokenPath));
                // The wording depends on whether the second segment names a known product. Both
                // cases suggest the same tokenPath.
                if (TryFindProduct(rawSdf, productName) != null)
                {
                    return dlo(origin, token, $"토큰 참조 '{value}' 에 product 이름 '{productName}' 을 적지 않는다. 프로젝트의 모든 product는 하나의 공용 단일 토큰 구조체(unified token struct)를 공유하므로 '{tokenPath}' 로 참조한다.{suffix}", $"모든 product는 공용 단일 토큰 구조체를 공유합니다. '{value}' 대신 'token.{lastField}' 로 참조하세요.");
                }
                return dlo(origin, token, $"토큰 참조 '{value}' 는 중첩 경로를 지원하지 않는다(단일 공용 토큰 구조체). '{tokenPath}' 로 참조한다.{suffix}", $"모든 product는 공용 단일 토큰 구조체를 공유합니다. 'token.<필드>' 형태로 '{tokenPath}' 만 적습니다.");
            }
            // Any other head with three or more segments is resolved across systems or produces no
            // diagnostic.
            return IsOtherProduct(head) ? ResolveInProduct() : null;
        }
    }
}
