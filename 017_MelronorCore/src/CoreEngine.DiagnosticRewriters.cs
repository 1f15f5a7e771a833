/*
 * Rewrites DS2 compiler diagnostics by swapping their final hint text for more specific guidance,
 * and adds an informational diagnostic for flows that have no reset arrow. Every rewriter builds a
 * new Diagnostic that copies the code, spec code, severity, position and message from the input,
 * and replaces only the last constructor argument. The rewriters are matched on the diagnostic
 * code, on regular expressions over the message and on the source line text. dsa and dsb are
 * helpers reached from inside the chain. drx is separate: it reports through addDiag rather than
 * returning a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Reports a one-shot flow as an "info" diagnostic when links is non-empty and no link
        /// satisfies bcm.Instance. An F# list's TailOrNull is null only for the empty list, so each
        /// "TailOrNull != null" test here means "has at least one element". Worked names: works
        /// [A;B;C] gives first A, last C and wName B. Works [A] gives A for all three. Empty works
        /// gives "Step1", "StepN" and "Step1".
        /// </summary>
        internal static void drx(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, SystemDecl s, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string scopePath, string scopeNeedle, FSharpOption<string> flowNameOpt, FSharpList<WorkDecl> works, FSharpList<CausalLink> links) {
            // The flag is computed before the empty check, but Exists on an empty list is false
            // and the next line returns anyway, so the order has no effect.
            bool aFlag = ListModule.Exists(bcm.Instance, links);
            if (links.TailOrNull == null) return;
            if (!aFlag) {
                string first;
                if (works.TailOrNull != null) {
                    FSharpList<WorkDecl> nonEmptyWorks = works;
                    first = nonEmptyWorks.HeadOrDefault.Name;
                } else first = "Step1";
                
                string firstName = first;
                // Reversing puts the last work at the head, so its name comes from HeadOrDefault
                // in the same way as the first name above.
                FSharpList<WorkDecl> reversed = ListModule.Reverse(works);
                string last;
                if (reversed.TailOrNull != null) {
                    FSharpList<WorkDecl> nonEmptyReversed = reversed;
                    last = nonEmptyReversed.HeadOrDefault.Name;
                } else last = "StepN";
                
                string lastName = last;
                FSharpList<WorkDecl> reversedAgain = ListModule.Reverse(works);
                string wb1;
                if (reversedAgain.TailOrNull != null) {
                    FSharpList<WorkDecl> nonEmptyReversedAgain = reversedAgain;
                    // A second node after the head means at least two works. That second node of
                    // the reversed list is the second-to-last work. Otherwise wName falls back to
                    // the first name.
                    if (nonEmptyReversedAgain.TailOrNull.TailOrNull != null) {
                        WorkDecl wb = nonEmptyReversedAgain.TailOrNull.HeadOrDefault;
                        wb1 = wb.Name;
                    } else wb1 = firstName;
                } else wb1 = firstName;
                
                string wName = wb1;
                // Chooses between the two hint templates: true when any entry in s.Apis satisfies
                // ApiTargetsFlow built from this flow's name and works.
                bool hasApi = ListModule.Exists(new ApiTargetsFlow(flowNameOpt, works), s.Apis);
                // Placeholders: {0}=first, {1}=second-to-last, {2}={3}=last, {4}=first, {5}=last,
                // {6}=first. The other template reuses last, first and wName as {0}, {1} and {2}.
                string hint = hasApi 
                    ? string.Format("외부 명령마다 1사이클을 돌리려면 마지막 화살표 하나만 '=|>' 로 쓴다(예: '{0} => … {1} =|> {2};', 2-Work 는 '{0} =|> {2};'). 말단에서 선두로 되감는 '{3} =|> {4};' 는 요구가 명령 없는 자체 발진일 때만 쓰고, '{5} |> {6};' 는 다음 회차를 교착시키므로 쓰지 않는다.", firstName, wName, lastName, lastName, firstName, lastName, firstName)
                    : string.Format("명령 없이 연속 반복(자체 발진)이 요구일 때만 말단에서 선두로 '{0} =|> {1};' 를 연결한다. 외부 명령마다 1사이클이면 api 를 두고 마지막 화살표 하나만 '=|>' 로 쓴다('{2} =|> {0};').", lastName, firstName, wName);
                
                // The message names scopePath as the flow. The shared ref flag and the keyword set
                // are passed through unchanged to addDiag.
                addDiag(
                    diags, msgIsDuplicate, declarationKeywords, ctxOpt,
                    "DS2-I001_ONE_SHOT_FLOW_HINT", FSharpOption<string>.Some("DS2-I001"), "info", scopePath, scopeNeedle,
                    string.Format("단발(One-Shot) 공정 안내: '{0}' 흐름에 리셋 연산자('=|>' 또는 '|>')가 없어 1회 사이클 완료 후 말단 Work가 Finish 상태를 유지하여 1회 실행 후 멈춥니다 (불량은 아니며 단발 실행에 적합).", scopePath),
                    hint
                );
                
            }
        }

        /// <summary>
        /// Returns d unchanged unless the dotted reference names a declared observe or variable in
        /// the wrong form. refStr is the text as quoted in the message; cleanRef is the same text
        /// with bracketed indices removed.
        /// </summary>
        internal static Diagnostic dsa(Diagnostic d, FSharpSet<string> declaredObserves, FSharpSet<string> declaredVariables, string refStr, string cleanRef, Unit unitVar) {
            string observeName;
            // The name tested against both sets is the segment after the last dot, e.g.
            // "Line.Door" gives "Door".
            switch (cleanRef.Split('.')) {
                case null:
                    throw new ArgumentNullException("array");
                case { Length: 0 }:
                    throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
                default:
                    observeName = cleanRef.Split('.').Last();
                    break;
            }
            
            // References starting with "token." are exempt. Because this test comes first, a name
            // present in both sets gets the observe guidance.
            if (!cleanRef.StartsWith("token.", StringComparison.Ordinal) && declaredObserves.Contains(observeName)) {
                return new Diagnostic(
                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    string.Format("Declared 'observe {0}' in the same system must be referenced by bare name '{0}' without any prefix ('{1}' is invalid; write '{0}' directly, e.g. 'when ({0} = true);').", observeName, refStr)
                );
            }
            
            // Fires only when the reference does not already start with "variable.". So
            // "variable.Floor" falls through and d is returned as is.
            if (!cleanRef.StartsWith("token.", StringComparison.Ordinal) && declaredVariables.Contains(observeName) && !cleanRef.StartsWith("variable.", StringComparison.Ordinal)) {
                return new Diagnostic(
                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    string.Format("Declared variable '{0}' must be referenced with the 'variable.' prefix ('variable.{0}'), not '{1}'.", observeName, refStr)
                );
            }
            
            return d;
        }

        /// <summary>
        /// Handles an int32 initialized with a literal like "3.00". The regex splits it into "3"
        /// (group 1) and ".00" (group 2). dsc reaches this only after a stricter match on the same
        /// phrase, so both groups are filled.
        /// </summary>
        internal static Diagnostic dsb(Diagnostic d, string lineText, string msg, Unit unitVar) {
            var lm = Regex.Match(msg, "cannot be initialized with '(\\d+)(\\.0+)");
            string sentence;
            // Looks near the diagnostic column for the full literal "3.00". A null option means it
            // was not found, and the hint then has no appended sentence.
            FSharpOption<Tuple<int, string>> findOpt = initializerNear(lineText, d.Column, lm.Groups[1].Value + lm.Groups[2].Value);
            if (findOpt != null) {
                var v = findOpt.Value;
                string i0 = v.Item2;
                int i1 = v.Item1;
                string lit = i0;
                int c = i1;
                // The suggested replacement drops as many trailing characters as group 2 has, so
                // "3.00" becomes "3". The column passed is the found position plus one.
                Tuple<string, string> repaired = repairForToken(lineText, c + 1, lit, lit.Substring(0, lit.Length - lm.Groups[2].Value.Length));
                // The leading space separates this sentence from the main Korean sentence it is
                // appended to.
                sentence = " " + repairSentence(d.Line, repaired.Item1, repaired.Item2);
            } else sentence = "";
            
            string hint = sentence;
            return new Diagnostic(
                d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                string.Format("int32 초기값은 정수 리터럴이어야 한다('{0}{1}' 는 float32; v2 는 암묵 변환이 없다).{2}", lm.Groups[1].Value, lm.Groups[2].Value, hint)
            );
        }

        /// <summary>
        /// Last link of the chain: handles DS2-E020 literal type mismatches and one DS2-E010 case,
        /// and returns d unchanged for everything else.
        /// </summary>
        internal static Diagnostic dsc(Diagnostic d, string lineText, string msg, Unit unitVar) {
            // The digits must be followed by whitespace or the closing quote. So "'5'" matches,
            // but "'5.5'" does not, because a period follows the digits.
            if (string.Equals(d.Code, "DS2-E020", StringComparison.Ordinal) && Regex.IsMatch(msg, "of type 'float32' cannot be initialized with '\\d+(?:\\s|')")) {
                string numPart = Regex.Match(msg, "cannot be initialized with '(\\d+)").Groups[1].Value;
                string sentence;
                FSharpOption<Tuple<int, string>> findOpt = initializerNear(lineText, d.Column, numPart);
                if (findOpt != null) {
                    var v = findOpt.Value;
                    string i0 = v.Item2;
                    int i1 = v.Item1;
                    string lit = i0;
                    int c = i1;
                    // Suggests the same literal with ".0" appended, e.g. "5" becomes "5.0".
                    Tuple<string, string> repaired = repairForToken(lineText, c + 1, lit, lit + ".0");
                    sentence = " " + repairSentence(d.Line, repaired.Item1, repaired.Item2);
                } else sentence = "";
                
                string hint = sentence;
                return new Diagnostic(
                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    string.Format("float32 초기값은 소수점을 포함한 실수 리터럴이어야 한다('{0}' 는 int32; v2 는 암묵 변환이 없다).{1}", numPart, hint)
                );
            } else if (string.Equals(d.Code, "DS2-E020", StringComparison.Ordinal) && Regex.IsMatch(msg, "of type 'int32' cannot be initialized with '\\d+\\.0+(?:\\s|')")) {
                // The int32-with-".0" case is delegated, so its hint is built by the shared logic
                // in dsb.
                return dsb(d, lineText, msg, null);
            } else if (string.Equals(d.Code, "DS2-E010", StringComparison.Ordinal) && msg.StartsWith("Cyclic API alias", StringComparison.Ordinal) && !d.FixHint.Contains("<FlowName>.<WorkName>", StringComparison.Ordinal)) {
                // Applies only when the existing hint does not already mention
                // '<FlowName>.<WorkName>'; a hint that does is left in place.
                return new Diagnostic(
                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    "Inside a 'system', an API target must reference '<FlowName>.<WorkName>' (e.g. 'api Clamp = Motion.Clamp;'), never '<SystemName>.<ApiName>'."
                );
            } else return d;
        }

        /// <summary>
        /// Handles array-chain syntax errors and misreferenced observes or variables, and passes
        /// every other code on to dsc.
        /// </summary>
        internal static Diagnostic evdaza(Diagnostic d, string lineText, FSharpSet<string> declaredObserves, FSharpSet<string> declaredVariables, string msg, Unit unitVar) {
            // Needs a bracket containing "=>" and more than one arrow token on the line. The
            // alternation tries "=|>" before shorter forms, so "Start => Arr[1 => N];" counts 2.
            // Any lone ">" also counts.
            if (string.Equals(d.Code, "DS2-E001", StringComparison.Ordinal) && Regex.IsMatch(lineText, "\\[[^\\]]*=>[^\\]]*\\]") && Regex.Matches(lineText, "=\\|>|=>|\\|>|>").Count > 1) {
                return new Diagnostic(
                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    "Adjacent 1D array chains 'Arr[1 => N];' and 'Arr[N => 1];' must be standalone statements, never embedded inside another '=>' chain (write 'Start => Arr[1]; Arr[1 => N]; Arr[N] =|> End;')."
                );
            } else if (string.Equals(d.Code, "DS2-E005", StringComparison.Ordinal) || string.Equals(d.Code, "DS2-E019", StringComparison.Ordinal)) {
                // Messages about the unified token struct, in English or Korean, are returned
                // unchanged before any reference analysis.
                if (msg.Contains("unified token struct", StringComparison.Ordinal) || msg.Contains("공용 단일 토큰 구조체", StringComparison.Ordinal)) {
                    return d;
                } else {
                    // Only the first single-quoted text in the message is examined.
                    Match qm = Regex.Match(msg, "'([^']+)'");
                    if (qm.Success) {
                        string inner = qm.Groups[1].Value;
                        // Strips bracketed indices, so "Arr[3].Done" becomes "Arr.Done" before
                        // testing for a dot.
                        string cleanRef = Regex.Replace(inner, "\\[[^\\]]*\\]", "");
                        if (cleanRef.Contains(".")) {
                            // The original quoted text is passed along so that the hint quotes
                            // what the user actually wrote.
                            return dsa(d, declaredObserves, declaredVariables, inner, cleanRef, null);
                        } else {
                            // An undotted name is checked only against declared variables; a bare
                            // observe name is valid, and d is returned for it.
                            if (declaredVariables.Contains(cleanRef)) {
                                return new Diagnostic(
                                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                                    string.Format("Declared variable '{0}' cannot be referenced as a bare identifier in expressions; prefix it with 'variable.' (write 'variable.{1}').", cleanRef, cleanRef)
                                );
                            } else return d;
                        }
                    } else return d;
                }
            } else return dsc(d, lineText, msg, null);
        }

        /// <summary>
        /// Maps two DS2-E001 parser errors to specific guidance, and passes everything else to
        /// evdaza.
        /// </summary>
        internal static Diagnostic dse(Diagnostic d, string lineText, FSharpSet<string> declaredObserves, FSharpSet<string> declaredVariables, string msg, Unit unitVar) {
            // Matches lines such as "sensor Door {" that use a data keyword DS2 lacks. "sensors"
            // still matches through backtracking after "sensor" fails at "\s+".
            if (string.Equals(d.Code, "DS2-E001", StringComparison.Ordinal) && msg.StartsWith("Expected ';', got", StringComparison.Ordinal) && Regex.IsMatch(lineText, "^\\s*(?:sensor|sensors|input|di|status)\\s+[^\\s{;=]+\\s*\\{")) {
                // The "\b" forces the longer alternative for "sensors", so the whole word is
                // captured and replaced.
                string dataKw = Regex.Match(lineText, "^\\s*(sensor|sensors|input|di|status)\\b").Groups[1].Value;
                // The column is the 0-based IndexOf plus one. repairForToken then swaps the
                // keyword for "observe".
                int col = lineText.IndexOf(dataKw, StringComparison.Ordinal) + 1;
                Tuple<string, string> repaired = repairForToken(lineText, col, dataKw, "observe");
                string sentence = repairSentence(d.Line, repaired.Item1, repaired.Item2);
                // The doubled braces are literal braces in string.Format, so the example observe
                // block prints with single braces.
                return new Diagnostic(
                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    string.Format("DS2 에는 '{0}' 선언이 없다. 물리 입력은 'observe 이름 {{ input bool at \"%IX0.0.0\" == true; contact no; sensing normal 20ms; }}' 로 선언한다. {1}", dataKw, sentence)
                );
            } else if (string.Equals(d.Code, "DS2-E001", StringComparison.Ordinal) && Regex.IsMatch(msg, "Expected identifier, got '\\d+")) {
                // Triggered when the parser wanted an identifier but the quoted token begins with
                // a digit.
                return new Diagnostic(
                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    "Identifiers in DS2 cannot start with a digit (e.g. 'project 20층설비' is invalid). Start every project/system/flow/work/variable/api/product name with a letter or Korean character (e.g. 'project 설비20층' or 'project Line20F')."
                );
            } else return evdaza(d, lineText, declaredObserves, declaredVariables, msg, null);
        }

        /// <summary>
        /// This is the entry of a chain in which each rewriter tries its own cases and hands off to
        /// the next: dsf, then dse, then evdaza, then dsc. The first match wins, and if nothing
        /// matches, d is returned unchanged.
        /// </summary>
        internal static Diagnostic dsf(Diagnostic d, string lineText, FSharpSet<string> declaredObserves, FSharpSet<string> declaredVariables, string msg, Unit unitVar) {
            // Checked first, so a variable line missing its initializer gets this guidance even
            // when a banned type name is also present.
            if (string.Equals(d.Code, "DS2-E001", StringComparison.Ordinal)
                && (msg.Contains("requires an explicit '= <ValueLit>'", StringComparison.Ordinal)
                    || (Regex.IsMatch(lineText, "^\\s*variable\\b") && Regex.IsMatch(msg, "Expected '=', got '(?:\\{|;)'")))) {
                return new Diagnostic(
                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    "Every 'variable' declaration requires an explicit '= <ValueLit>' literal initializer (e.g. 'variable int32 Floor = 1 { min 1; max 20; };'). Only unmeasured 'product' fields omit '= <ValueLit>' (e.g. 'product Part { bool ok; }')."
                );
            } else if ((string.Equals(d.Code, "DS2-E001", StringComparison.Ordinal) || string.Equals(d.Code, "DS2-E020", StringComparison.Ordinal)) && Regex.IsMatch(lineText, "\\b(?:variable|product|input|output)\\b") && Regex.IsMatch(msg + " " + lineText, "\\b(?:int|float|double|float64|int64)\\b")) {
                // Word boundaries keep canonical types out: in "int32", "int" is followed by the
                // word character "3", so it does not match. The message and line are joined so
                // that a banned type name found in either triggers the hint.
                return new Diagnostic(
                    d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    "DS2 supports ONLY the 4 canonical scalar types: 'bool', 'int32', 'float32', and 'string' ('int', 'float', 'double', 'float64', 'int64' are prohibited)."
                );
            } else return dse(d, lineText, declaredObserves, declaredVariables, msg, null);
        }
    }
}
