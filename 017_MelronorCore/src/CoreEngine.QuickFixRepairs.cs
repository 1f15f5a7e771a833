/*
 * Supports quick fixes for DS2 diagnostics. It maps a diagnostic code to a spec code and a default
 * fix hint, and renders edits as Korean sentences. It also turns a message into a list of
 * QuickFixEdit values, each a Replace on one line or an InsertAfter a line, and applies such a
 * list to source text. applyEdits checks every edit first, performs the replacements in list
 * order, then inserts lines from the bottom up so that earlier line numbers stay valid.
 * repairForToken widens a token into a fragment that occurs once in its line, matching the
 * exactly-once rule applyEdits enforces for replacements.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  public static partial class CoreEngine
  {
    /// <summary>
    /// Maps a diagnostic code to the spec code it is reported under. The static string.Equals used
    /// here is ordinal and case-sensitive, so "ds2-e002" falls through unchanged. Several codes
    /// collapse onto one target; for example, "DS2-E002", "DS2-E005" and "DS2-E010" all yield
    /// "DS2-E201".
    /// </summary>
    public static string defaultSpecCodeFor(string code)
    {
      // Checks run top to bottom and the first match wins. Each code appears in only one test, so
      // the order of the tests does not change any result.
      if (string.Equals(code, "DS2-E001")) { return "DS2-E001"; }
      if (string.Equals(code, "DS2-E002")) { return "DS2-E201"; }
      if (string.Equals(code, "DS2-E003")) { return "DS2-E003"; }
      if (string.Equals(code, "DS2-E004")) { return "DS2-E301"; }
      if (string.Equals(code, "DS2-E005")) { return "DS2-E201"; }
      if (string.Equals(code, "DS2-E006")) { return "DS2-E101"; }
      if (string.Equals(code, "DS2-E007")) { return "DS2-E002"; }
      if (string.Equals(code, "DS2-E008")) { return "DS2-E203"; }
      if (string.Equals(code, "DS2-E009")) { return "DS2-E103"; }
      if (string.Equals(code, "DS2-E010")) { return "DS2-E201"; }
      if (string.Equals(code, "DS2-E011")) { return "DS2-E304"; }
      if (string.Equals(code, "DS2-E012")) { return "DS2-E401"; }
      if (string.Equals(code, "DS2-E013")) { return "DS2-E114"; }
      if (string.Equals(code, "DS2-E014")) { return "DS2-E114"; }
      if (string.Equals(code, "DS2-E015")) { return "DS2-E304"; }
      if (string.Equals(code, "DS2-E016")) { return "DS2-E302"; }
      if (string.Equals(code, "DS2-E017")) { return "DS2-E301"; }
      if (string.Equals(code, "DS2-E018")) { return "DS2-E303"; }
      if (string.Equals(code, "DS2-E019")) { return "DS2-E401"; }
      if (string.Equals(code, "DS2-E020")) { return "DS2-E101"; }
      if (string.Equals(code, "DS2-E021")) { return "DS2-E501"; }
      if (string.Equals(code, "DS2-E022")) { return "DS2-E501"; }
      if (string.Equals(code, "DS2-E023")) { return "DS2-E502"; }
      if (string.Equals(code, "DS2-E024")) { return "DS2-E302"; }
      if (string.Equals(code, "DS2-E025")) { return "DS2-E305"; }
      if (string.Equals(code, "DS2-E026")) { return "DS2-E114"; }
      if (string.Equals(code, "DS2-E027")) { return "DS2-E115"; }
      if (string.Equals(code, "DS2-E028")) { return "DS2-E403"; }
      if (string.Equals(code, "DS2-E029")) { return "DS2-E401"; }
      // Six of the seven warning codes share one target, so "DS2-W003" yields "DS2-W101".
      // "DS2-W005" is the one warning kept as itself, on the next line.
      if ((((((string.Equals(code, "DS2-W001") || string.Equals(code, "DS2-W002")) || string.Equals(code, "DS2-W003")) || string.Equals(code, "DS2-W004")) || string.Equals(code, "DS2-W006")) || string.Equals(code, "DS2-W007"))) { return "DS2-W101"; }
      if (string.Equals(code, "DS2-W005")) { return "DS2-W005"; }
      // Long suffixed forms and their bare prefixes are accepted alike and both normalise to the
      // short code.
      if ((string.Equals(code, "DS2-I001_ONE_SHOT_FLOW_HINT") || string.Equals(code, "DS2-I001"))) { return "DS2-I001"; }
      if ((string.Equals(code, "DS2-I002_PRODUCT_FIELD_NOT_APPLICABLE") || string.Equals(code, "DS2-I002"))) { return "DS2-I002"; }
      if ((string.Equals(code, "DS2-R501") || string.Equals(code, "DS2-R501_WRITE_MASK_CONFLICT"))) { return "DS2-R501"; }
      if (string.Equals(code, "DS2-R502")) { return "DS2-R502"; }
      if (string.Equals(code, "DS2-R504")) { return "DS2-R504"; }
      if ((string.Equals(code, "DS2-R505") || string.Equals(code, "DS2-R505_ARITHMETIC_FAULT"))) { return "DS2-R505"; }
      if (string.Equals(code, "DS2-HS01")) { return "DS2-HS01"; }
      if (string.Equals(code, "DS2-HS02")) { return "DS2-HS02"; }
      if (string.Equals(code, "DS2-HS03")) { return "DS2-HS03"; }
      if (string.Equals(code, "DS2-HS04")) { return "DS2-HS04"; }
      if (string.Equals(code, "DS2-HS05")) { return "DS2-HS05"; }
      // Host- and call-level "unsupported" codes are folded into DS2 spec codes, so callers only
      // ever see the DS2 namespace for these.
      if ((((string.Equals(code, "HOST-E422_CALL_EXECUTION_UNSUPPORTED") || string.Equals(code, "HOST-E422_CALL_BINDING_UNSUPPORTED")) || string.Equals(code, "CALL-E422_UNSUPPORTED")))) { return "DS2-E301"; }
      if (string.Equals(code, "HOST-E422_INVALID_SDF_META")) { return "DS2-E001"; }
      // Any unrecognised code, including null, is returned as given rather than being rejected.
      return code;
    }

    /// <summary>
    /// Returns a fixed, human-readable repair hint for a diagnostic code, using the same ordinal
    /// matching as defaultSpecCodeFor. It keys on the raw code rather than the mapped spec code, so
    /// each source code keeps its own hint even where several share one spec code.
    /// </summary>
    public static string defaultFixHintFor(string code)
    {
      // The syntax hint covers both language versions in one sentence, because this code alone
      // does not tell which header the source uses.
      if (string.Equals(code, "DS2-E001")) { return "Check DS2 EBNF syntax: identifiers must not start with digits or contain '-'; 'input' statements require explicit comparison ('input bool at \"%IX0.0.0\" == true;'); in 'ds2 v2;' declare 'active Main;' inside 'project', omit 'active'/'passive' on 'system', use '='/'<>'/'AND'/'OR'/'NOT'/'MOD' in guards, and keep array chains 'Arr[1 => N];' as standalone statements (in 'ds2 v1;' use '==', '!=', 'and', 'or', 'not' and 'system Main active')."; }
      if (string.Equals(code, "DS2-E002")) { return "Rename or merge the duplicate declaration."; }
      if (string.Equals(code, "DS2-E003")) { return "Keep at most one declaration per single-slot property, and include an 'input' statement in block-form 'observe'."; }
      if (string.Equals(code, "DS2-E004")) { return "Specify an explicit positive DurationLit T (e.g. 50ms) after 'sensing latch', and omit duration from 'action latch;'."; }
      if (string.Equals(code, "DS2-E005")) { return "Declare the target 'work', 'system', 'variable', 'product', or 'product' field before referencing it."; }
      if (string.Equals(code, "DS2-E006")) { return "Move direct work declarations into a flow block or remove the flow block."; }
      if (string.Equals(code, "DS2-E007")) { return "Replace reverse arrows ('<', '<|') or legacy '>|' with forward operators ('>', '=>', '|>', '=|>'), and keep '<|>' in its own mutex statement."; }
      if (string.Equals(code, "DS2-E008")) { return "Use 'api' calls across system boundaries instead of direct cross-system causal arrows."; }
      if (string.Equals(code, "DS2-E009")) { return "Use unique API names, keep variable initial values within declared bounds and variable/product int32 integer defaults within -2147483648..2147483647, use finite float32 real defaults, order range endpoints, and remove duplicate set values."; }
      if (string.Equals(code, "DS2-E010")) { return "Declare the referenced API or passive work in the target system before invoking it."; }
      if (string.Equals(code, "DS2-E011")) { return "Remove the self-mutex or reference two distinct works."; }
      if (string.Equals(code, "DS2-E012")) { return "Mark at least one work in the cycle 'finished' and use a reset operator ('|>' or '=|>')."; }
      if (string.Equals(code, "DS2-E013")) { return "Specify positive integer array dimension sizes, match dimension rank, and keep the project within 1024 logical System instances, 1000 expanded Work instances, 10000 causal Relations (excluding '<|>' mutex pairs), 1024 authored Flow declarations, and 4096 authored API declarations (SPEC-00 section 8.1); reduce declarations without truncating their meaning."; }
      if (string.Equals(code, "DS2-E014")) { return "Keep all array indices within declared 1..N_k bounds."; }
      if (string.Equals(code, "DS2-E015")) { return "Declare an explicit integer 'capacity = <IntLit >= 1>;' once and list at least 2 distinct declared Work members without duplicates."; }
      if (string.Equals(code, "DS2-E016")) { return "Keep external API/Work calls in an Active Work, and in 'ds2 v1;' keep each Passive System to a single active Work at a time (at most one 'finished' seed and no parallel tuple fork 'X > (Y, Z)' / 'X => (Y, Z)')."; }
      if (string.Equals(code, "DS2-E017")) { return "Avoid duplicate API invocations within one Work and keep every DurationLit (duration, action, sensing) within 0..2,147,480,000ms."; }
      if (string.Equals(code, "DS2-E018")) { return "Use an allowed API/passive target and remove cycles from the explicit Call precedence graph."; }
      if (string.Equals(code, "DS2-E019")) { return "Restrict 'skip when' to 'token.<field>' and constants, avoid 'token.*' in 'while'/'interlock', and reference 'observe' or 'variable.*' in 'when'/'while'/'interlock'."; }
      if (string.Equals(code, "DS2-E020")) { return "Match operand and initializer scalar types ('bool', 'int32', 'float32', 'string') without implicit coercion, keep each 'at \"<channel>\"' bound to a single scalar type and direction ('input' vs 'output'), and bind '%I*' only to inputs and '%Q*' only to outputs."; }
      if (string.Equals(code, "DS2-E021")) { return "Join all forked branches in product flows at a multi-source '=>' / '=|>' join before exit, retain at least one non-drop source input in '=>' / '=|>' joins, and declare pairwise '<|>' mutual exclusion or assign each output channel to a single Work."; }
      if (string.Equals(code, "DS2-E022")) { return "Use an identical scalar type ('bool', 'int32', 'float32', 'string') for same-named fields across all products (all products share a single unified project token struct)."; }
      if (string.Equals(code, "DS2-E023")) { return "Declare the referenced token field in at least one 'product' block in the project."; }
      if (string.Equals(code, "DS2-E024")) { return "Use only the '>' precedence operator between Call endpoints inside a Work body."; }
      if (string.Equals(code, "DS2-E025")) { return "Re-arm every called passive work in its own flow: a single-action device uses 'A =|> R;' with an empty 'work R;', a two-action device uses 'A <|> B;' with both APIs called by the controller, and a device api observes the work it commands in 'ds2 v1;' ('api A = flow.A;') or a work reachable along W_c ->+ W_o in 'ds2 v2;' ('api A = flow.Start..flow.End;')."; }
      if (string.Equals(code, "DS2-E026")) { return "In 'ds2 v2;', keep Passive device systems free of 'at \"...\"' TAG addresses and bind 'output'/'input'/'contact'/'action'/'sensing' inside the Active controller system's 'Call { ... }' block or Active 'observe'."; }
      if (string.Equals(code, "DS2-E027")) { return "Declare target controller systems inside 'project { active <Name>; ... }', keep 'system <Name> { ... }' headers free of 'active'/'passive' modifiers, and declare at most one 'origin flow' per controller system."; }
      if (string.Equals(code, "DS2-E028")) { return "Keep 'origin flow' a strict one-shot DAG without OR choice branches: use 'A => (B, C);' for parallel homing or 'A => B => C;' for sequential homing, and remove causal cycles, reset operators ('=|>', '|>'), 'finished' seed modifiers, '=> exit' sinks, and 'token.*' assignments."; }
      if (string.Equals(code, "DS2-E029")) { return "Upgrade source header to 'ds2 v2;' and write 'interlock (<BOOL Expr>) \"<block reason>\";' inside Work or Call blocks."; }
      if (string.Equals(code, "DS2-W001")) { return "Connect the isolated work via a causal operator or remove it."; }
      if (string.Equals(code, "DS2-W002")) { return "Reference the declared variable or remove the unused declaration."; }
      if (string.Equals(code, "DS2-W003")) { return "Review the authored Work duration against the documented timing limits while preserving the intended process behavior."; }
      if (string.Equals(code, "DS2-W004")) { return "Use explicit self-reset 'W |> W;' instead of token self-reset 'W =|> W;'."; }
      if (string.Equals(code, "DS2-W005")) { return "Mark one work 'finished' or connect the mutex pair to a causal link or API."; }
      if (string.Equals(code, "DS2-W006")) { return "Replace legacy 'skip_when', 'status', or 'out'/'in'/'io' with canonical 'skip when', 'observe', and 'output'/'input'."; }
      if (string.Equals(code, "DS2-W007")) { return "Review cross-system Call nesting depth (d >= 3) or consecutive 'skip when' chains (L >= 3) to reduce scan hop latency."; }
      // The two info hints are written in Korean while the others are English, and each accepts
      // both the suffixed and the bare code.
      if ((string.Equals(code, "DS2-I001_ONE_SHOT_FLOW_HINT") || string.Equals(code, "DS2-I001"))) { return "단발(One-Shot) 공정은 1회 사이클 완료 후 Finish 상태를 유지합니다. 외부 명령마다 1사이클이면 마지막 화살표 하나만 '=|>' 로 쓰고(예: Load => Weld =|> Unload;), 말단에서 선두로 되감는 'Unload =|> Load;' 는 명령 없는 자체 발진이 요구일 때만 씁니다."; }
      if ((string.Equals(code, "DS2-I002_PRODUCT_FIELD_NOT_APPLICABLE") || string.Equals(code, "DS2-I002"))) { return "해당 Work가 읽는 'token.<필드>' 는 도달 가능한 일부 product에 선언되지 않았습니다. 공용 단일 토큰 구조체에서 그 product의 슬롯은 '미적용(해당 없음)' 상태가 되므로, 해당 product에도 필드를 선언하거나 합류 간선에서 'drop'으로 소거해 도달 경로를 분리하세요."; }
      // Every code without its own hint, including null, gets this single generic sentence.
      return "Consult docs/01_DS2_언어명세.md §10 for diagnostic rvelteria.";
    }

    internal static int compareEditsStructural(CoreEngine.QuickFixEdit @this, CoreEngine.QuickFixEdit obj, Unit unitVar) { if (@this is CoreEngine.QuickFixEdit.QuickFixReplace) { CoreEngine.QuickFixEdit.QuickFixReplace lhs = (CoreEngine.QuickFixEdit.QuickFixReplace)@this; CoreEngine.QuickFixEdit.QuickFixReplace rhs = (CoreEngine.QuickFixEdit.QuickFixReplace)obj; int lhsLine = lhs._line; int rhsLine = rhs._line; int cmpLine = (lhsLine > rhsLine ? 1 : 0) - (lhsLine < rhsLine ? 1 : 0); if ((cmpLine < 0)) { return cmpLine; } else { if ((cmpLine > 0)) { return cmpLine; } else { int cmpFrom = string.CompareOrdinal(lhs._fromText, rhs._fromText); if ((cmpFrom < 0)) { return cmpFrom; } else { if ((cmpFrom > 0)) { return cmpFrom; } else { return string.CompareOrdinal(lhs._toText, rhs._toText); }}}}} { CoreEngine.QuickFixEdit.QuickFixInsertAfter lhsIns = (CoreEngine.QuickFixEdit.QuickFixInsertAfter)@this; CoreEngine.QuickFixEdit.QuickFixInsertAfter rhsIns = (CoreEngine.QuickFixEdit.QuickFixInsertAfter)obj; int lhsInsLine = lhsIns._line; int rhsInsLine = rhsIns._line; int cmpInsLine = (lhsInsLine > rhsInsLine ? 1 : 0) - (lhsInsLine < rhsInsLine ? 1 : 0); if ((cmpInsLine < 0)) { return cmpInsLine; } else { if ((cmpInsLine > 0)) { return cmpInsLine; } else { return string.CompareOrdinal(lhsIns._text, rhsIns._text); } } } }

    /// <summary>
    /// Uses the same ordering as compareEditsStructural: line, then fromText, then toText for
    /// replaces, or line, then text for inserts. The result is likewise negative, zero or positive
    /// rather than strictly -1, 0 or 1.
    /// </summary>
    internal static int compareEdits(CoreEngine.QuickFixEdit @this, CoreEngine.QuickFixEdit objTemp, Unit unitVar) { if (@this is CoreEngine.QuickFixEdit.QuickFixReplace) { CoreEngine.QuickFixEdit.QuickFixReplace lhs1 = (CoreEngine.QuickFixEdit.QuickFixReplace)@this; CoreEngine.QuickFixEdit.QuickFixReplace rhs1 = (CoreEngine.QuickFixEdit.QuickFixReplace)objTemp; int compare11 = lhs1._line; int compare12 = rhs1._line; int cmp1 = (compare11 > compare12 ? 1 : 0) - (compare11 < compare12 ? 1 : 0); if ((cmp1 < 0)) { return cmp1; } else { if ((cmp1 > 0)) { return cmp1; } else { int cmp2 = string.CompareOrdinal(lhs1._fromText, rhs1._fromText); if ((cmp2 < 0)) { return cmp2; } else { if ((cmp2 > 0)) { return cmp2; } else { return string.CompareOrdinal(lhs1._toText, rhs1._toText); } } } } } { CoreEngine.QuickFixEdit.QuickFixInsertAfter lhs2 = (CoreEngine.QuickFixEdit.QuickFixInsertAfter)@this; CoreEngine.QuickFixEdit.QuickFixInsertAfter rhs2 = (CoreEngine.QuickFixEdit.QuickFixInsertAfter)objTemp; int compare21 = lhs2._line; int compare22 = rhs2._line; int cmp12 = (compare21 > compare22 ? 1 : 0) - (compare21 < compare22 ? 1 : 0); if ((cmp12 < 0)) { return cmp12; } else { if ((cmp12 > 0)) { return cmp12; } else { return string.CompareOrdinal(lhs2._text, rhs2._text); } } } }

    /// <summary>
    /// Builds the Korean description of a replace edit through F# printf formatting.
    /// </summary>
    public static string repairSentence(int line, string fromText, string toText)
    {
      // The format is curried: the int is supplied first, then the two strings, in the order of
      // the placeholders.
      FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> fmt = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>(
        new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<int, string, string>>(
          "%d행 '%s' 를 '%s' 로 고친다."));
      // For example, (3, "a", "b") renders as "3행 'a' 를 'b' 로 고친다.".
      return fmt.Invoke(line).Invoke(fromText).Invoke(toText);
    }

    /// <summary>
    /// Same pattern as repairSentence, but for an insert edit, taking the line number and then the
    /// inserted text.
    /// </summary>
    public static string insertAfterSentence(int line, string text)
    {
      FSharpFunc<int, FSharpFunc<string, string>> fmt = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(
        new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>(
          "%d행 뒤에 '%s' 를 넣는다."));
      return fmt.Invoke(line).Invoke(text);
    }

    /// <summary>
    /// Read-only pass-through to a Regex held on g.cgg; nothing in this getter builds or caches it.
    /// </summary>
    internal static Regex quickFixPattern
    {
      get
      {
        return g.cgg.enl;
      }
    }

    /// <summary>
    /// Same pass-through as quickFixPattern, returning the other stored Regex.
    /// </summary>
    internal static Regex insertAfterPattern
    {
      get
      {
        return g.cgg.enm;
      }
    }

    /// <summary>
    /// Returns all edits found in a diagnostic message, or the empty list when nothing is found.
    /// </summary>
    public static FSharpList<CoreEngine.QuickFixEdit> tryParseQuickFixEdits(string message)
    {
      // Null and empty messages short-circuit to the empty list, so the helper below always
      // receives a non-empty string.
      if (string.IsNullOrEmpty(message))
      {
        return FSharpList<CoreEngine.QuickFixEdit>.Empty;
      }

      // The non-empty message is handed on with a null second argument, and its result is returned
      // as is.
      return cyx(message, null);
    }

    /// <summary>
    /// Narrows the edit list to the single-replace case and returns (line, fromText, toText). It
    /// yields None (null) for an empty list, for a list whose first edit is an insert, and for any
    /// list with two or more edits.
    /// </summary>
    public static FSharpOption<Tuple<int, string, string>> tryParseQuickFix(string message)
    {
      FSharpList<CoreEngine.QuickFixEdit> edits = CoreEngine.tryParseQuickFixEdits(message);
      // A non-null TailOrNull means the F# list is non-empty, so HeadOrDefault below holds a real
      // edit.
      if (edits.TailOrNull != null)
      {
        FSharpList<CoreEngine.QuickFixEdit> _tmp = edits;
        if (_tmp.HeadOrDefault is CoreEngine.QuickFixEdit.QuickFixReplace single)
        {
          // A null tail after the head means exactly one element, so a replace followed by any
          // other edit is rejected.
          if (_tmp.TailOrNull.TailOrNull == null)
          {
            string toText = single._toText;
            int value = single._line;
            string fromText = single._fromText;
            return FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(value, fromText, toText));
          }
        }
      }
      // A null FSharpOption is None in F#.
      return null;
    }

    /// <summary>
    /// Applies edits to source and returns the new text, or None when any edit fails or nothing
    /// changes. The line ending is CRLF if the source contains any CRLF, otherwise LF; lines are
    /// split after normalising, so mixed input comes back with CRLF throughout. Validation stops at
    /// the first failure. A replace needs a line in 1..Count, a non-empty fromText that differs
    /// from toText, and exactly one ordinal occurrence of fromText in that line; it is applied
    /// immediately, so later replaces on the same line see its result. An insert needs a line in
    /// range and non-blank text, and is only checked here.
    /// </summary>
    internal static FSharpOption<string> applyEdits(string source, FSharpList<CoreEngine.QuickFixEdit> edits, Unit unitVar) { string nl; if (source.Contains("\r\n")) { nl = "\r\n"; } else { nl = "\n"; } string nlLocal = nl; List<string> lines = new List<string>(source.Replace("\r\n", "\n").Split('\n')); bool allValid = true; FSharpList<CoreEngine.QuickFixEdit> _tmp = edits; while (_tmp.TailOrNull != null) { CoreEngine.QuickFixEdit e = _tmp.HeadOrDefault; if (allValid) { if (!(e is CoreEngine.QuickFixEdit.QuickFixInsertAfter)) { CoreEngine.QuickFixEdit.QuickFixReplace r = (CoreEngine.QuickFixEdit.QuickFixReplace)e; string toText = r._toText; int line = r._line; string fromText = r._fromText; if (((line < 1) || ((line > lines.Count) || (string.IsNullOrEmpty(fromText) || string.Equals(fromText, toText))))) { allValid = false; } else { string current = lines[line - 1]; int loc = current.IndexOf(fromText, StringComparison.Ordinal); if (((loc < 0) || (current.IndexOf(fromText, loc + 1, StringComparison.Ordinal) >= 0))) { allValid = false; } else { lines[line - 1] = String.Concat(current.Substring(0, loc), toText, current.Substring(loc + fromText.Length)); } } } else { CoreEngine.QuickFixEdit.QuickFixInsertAfter ins = (CoreEngine.QuickFixEdit.QuickFixInsertAfter)e; string toText = ins._text; int line = ins._line; if (((line < 1) || ((line > lines.Count) || string.IsNullOrWhiteSpace(toText)))) { allValid = false; } } } _tmp = _tmp.TailOrNull; } if (!allValid) { return null; } FSharpList<Tuple<int, string>> ordered = ListModule.SortWith<Tuple<int, string>>(
      FuncConvert.FromFunc<Tuple<int, string>, Tuple<int, string>, int>((Tuple<int, string> pair1, Tuple<int, string> pair2) => {
      // Inserts are deduplicated and then sorted by line descending, then text descending, so that
      // inserting bottom-up leaves lower line numbers unshifted. Index `line` in the 0-based list
      // means "after 1-based line `line`". For lines a, b, c with inserts (1, "x") and (2, "y"),
      // the result is a, x, b, y, c. Two texts for one line end up in ascending order, because
      // each later insert pushes the previous one down. An insert is skipped when the following
      // line already equals it after trimming, so reapplying an edit does not duplicate it.
      int compare1 = pair2.Item1; int compare2 = pair1.Item1; int cmp = (compare1 > compare2 ? 1 : 0) - (compare1 < compare2 ? 1 : 0); int cmp1 = cmp; if ((cmp1 < 0)) { return cmp1; } else { if ((cmp1 > 0)) { return cmp1; } else { int cmp2 = string.CompareOrdinal(pair2.Item2, pair1.Item2); if ((cmp2 < 0)) { return cmp2; } else { if ((cmp2 > 0)) { return cmp2; } else { return 0; } } } } }), ListModule.Distinct<Tuple<int, string>>(
      ListModule.Choose<CoreEngine.QuickFixEdit, Tuple<int, string>>(FuncConvert.FromFunc<CoreEngine.QuickFixEdit, FSharpOption<Tuple<int, string>>>((CoreEngine.QuickFixEdit e) => { if ((e is CoreEngine.QuickFixEdit.QuickFixReplace)) { return null; } { CoreEngine.QuickFixEdit.QuickFixInsertAfter ins = (CoreEngine.QuickFixEdit.QuickFixInsertAfter)e; return FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(ins._line, ins._text)); } }), edits))); FSharpList<Tuple<int, string>> _tmp1 = ordered; while (_tmp1.TailOrNull != null) { Tuple<int, string> t = _tmp1.HeadOrDefault; string toText = t.Item2; int line = t.Item1; string indent = toText.Trim(); if ((line < lines.Count)) { if (string.Equals(lines[line].Trim(), indent)) { } else { lines.Insert(line, toText); } } else { lines.Insert(line, toText); } _tmp1 = _tmp1.TailOrNull; } string joined = string.Join(nlLocal, lines); if (string.Equals(joined, source)) { return null; } return FSharpOption<string>.Some(joined); }

    /// <summary>
    /// Counts ordinal occurrences of fragment in text, overlapping ones included, because the
    /// search resumes at idx + 1; "aa" occurs twice in "aaa".
    /// </summary>
    internal static int countOccurrences(string text, string fragment) { int count = 0; int idx = text.IndexOf(fragment, StringComparison.Ordinal); while ((idx >= 0)) { count = (count + 1); idx = text.IndexOf(fragment, idx + 1, StringComparison.Ordinal); } return count; }

    /// <summary>
    /// The 1-based column is trusted only if tokenText really starts there; otherwise the first
    /// occurrence is used, and an absent token returns the inputs unchanged. The window then grows
    /// by one character on each side while its text repeats in the line, stopping at the line
    /// edges. For text "a = a;", token "a", column 5 and replacement "b": the window "a" repeats,
    /// grows to " a;", which is unique, and the result is (" a;", " b;"). The replacement is
    /// spliced at the token's offset within the window.
    /// </summary>
    internal static Tuple<string, string> uniqueRepairFor(int column, string tokenText, string replacement, string text, Unit unitVar) { int startIdx; if (((column >= 1) && ((column - 1 + tokenText.Length <= text.Length) && (String.CompareOrdinal(text, column - 1, tokenText, 0, tokenText.Length) == 0)))) { startIdx = column - 1; } else { startIdx = text.IndexOf(tokenText, StringComparison.Ordinal); } int globalIdx = startIdx; if ((globalIdx < 0)) { return new Tuple<string, string>(tokenText, replacement); } int lo = globalIdx; int hi = globalIdx + tokenText.Length; while (true) { bool matchValue; if ((countOccurrences(text, text.Substring(lo, hi - lo)) > 1)) { if ((lo > 0)) { matchValue = true; } else { matchValue = hi < text.Length; } } else { matchValue = false; } if (matchValue) { if ((lo > 0)) { lo = (lo - 1); } if ((hi < text.Length)) { hi = (hi + 1); } } else { break; } } string uniqueFrom = text.Substring(lo, hi - lo); return new Tuple<string, string>(uniqueFrom, String.Concat(uniqueFrom.Substring(0, globalIdx - lo), replacement, uniqueFrom.Substring(globalIdx - lo + tokenText.Length))); }

    /// <summary>
    /// Produces a (from, to) pair for a token replacement that applyEdits can use, since the from
    /// text occurs once in lineText.
    /// </summary>
    public static Tuple<string, string> repairForToken(string lineText, int column, string tokenText, string replacement)
    {
      // A null line is treated as empty so that the length check below cannot throw.
      string text = (lineText == null) ? "" : lineText;
      // With no token or no line text there is nothing to widen, so the pair is returned
      // unchanged.
      if (String.IsNullOrEmpty(tokenText) || (text.Length == 0))
      {
        return new Tuple<string, string>(tokenText, replacement);
      }
      return uniqueRepairFor(column, tokenText, replacement, text, null);
    }

    /// <summary>
    /// Returns the offset of each line start, beginning with 0 and adding idx + 1 after every '\n'.
    /// "ab\ncd\n" gives [0, 3, 6], where the trailing newline yields a start equal to the length.
    /// An empty string gives [0]. Only '\n' is counted, so a '\r' stays part of its line.
    /// </summary>
    internal static int[] computeLineStarts(string normSrc) { List<int> starts = new List<int>(ListModule.OfArray<int>(new[] { 0 })); long hi = (normSrc.Length - 1); long idx = 0L; while (true) { if ((idx == hi + 1L)) { break; } else { if ((normSrc[(int)idx] == '\n')) { starts.Add((int)idx + 1); } } idx = (idx + 1L); } return starts.ToArray(); }
  }}
