/*
 * Turns an enriched safety row into a language-specific triple of location label, failure
 * description and mitigation text, and formats item counts with a per-language suffix.
 * DescribeSafetyRow builds a location from the row's work ids, then routes on the language code to
 * a per-language describer. The German and Japanese describers pick fixed or rewritten texts by
 * the row's kind. Mitigation rewrites work by substituting exact English phrases, so any wording
 * outside those phrases passes through unchanged.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag
{
  public static partial class EngineeringReportsVisualEmitter
  {
    /// <summary>
    /// Returns (location, failure, mitigation). An empty workIds list, detected by its null tail,
    /// gets the German system label; otherwise the caller's already joined label is kept as is.
    /// </summary>
    internal static Tuple<string,string,string> DescribeSafetyRowDe(EngineeringReportsVisualEmitter.EnrichedSafetyRow r, string wDefault, Unit unitVar)
    {
      string wLocKey;
      if (r.workIds.TailOrNull == null)
      {
        wLocKey = "(System)";
      }
      else
      {
        wLocKey = wDefault;
      }
      string hazDescDataFail;
      string hazDescDataMit;
      // Kinds compare ordinally and case-sensitively, so a kind such as "input" falls through to
      // the last branch and keeps the row's own English texts.
      string fDataPlc = r.kind;
      if (string.Equals(fDataPlc, "INPUT"))
      {
        hazDescDataFail = "Eingang klemmt, Drahtbruch oder ungültiger Wert verfälscht Endlage/Schutz";
        hazDescDataMit = "Drahtbruch, Stuck-High/Low und Bereichsfehler gegen Bedingung sowie Diagnosepfad prüfen";
      }
      else if (string.Equals(fDataPlc, "OUTPUT"))
      {
        hazDescDataFail = "Ausgang bleibt angesteuert oder falscher Analogsollwert liegt an";
        // Drops the safe-value prefix and keeps only the text before the first semicolon; e.g.
        // "Declared safe value: 0; hold" yields "0", giving "Sicherer Wert: 0; Ausgangsfreigabe…".
        // With no semicolon the whole remainder is kept.
        hazDescDataMit = string.Concat("Sicherer Wert: ", r.mitigation.Replace("Declared safe value: ", "").Split(';', StringSplitOptions.None)[0], "; Ausgangsfreigabe, Drahtbruch, Baugruppenfehler und Sicherheitskreis prüfen");
      }
      else if (string.Equals(fDataPlc, "WATCHDOG"))
      {
        hazDescDataFail = "Endlagemeldung fehlt oder Ausführung überschreitet Watchdog";
        // The Replace chain runs left to right and matches only exact, case-sensitive English
        // phrases; a mitigation worded any other way stays partly or fully English.
        hazDescDataMit = r.mitigation.Replace("Declared duration ", "Dekl. Dauer ").Replace("; resolved watchdog ", "; Watchdog ").Replace("; validate real stop/timeout response", "; Stopp-/Timeout-Reaktion prüfen");
      }
      else if (string.Equals(fDataPlc, "INTERLOCK"))
      {
        hazDescDataFail = "Verriegelung fällt während aktiver Ausführung ab (FALSE)";
        hazDescDataMit = r.mitigation.Replace("Declared guard: ", "Schutzbedingung: ").Replace("no hazard rationale supplied", "keine Gefährdungsbegründung angegeben");
      }
      else if (string.Equals(fDataPlc, "WHILE"))
      {
        hazDescDataFail = "Dauerfreigabe (while) fällt während Ausführung ab";
        hazDescDataMit = r.mitigation.Replace("Continuous guard: ", "Dauerfreigabe: ");
      }
      else if (string.Equals(fDataPlc, "MUTEX"))
      {
        hazDescDataFail = "Gegenseitig ausschließende Aktionen gleichzeitig angefordert";
        // MUTEX ignores the row's mitigation entirely and always emits this fixed text.
        hazDescDataMit = "Deklarierter Ausschluss (<|>); Gleichzeitanforderung, Vorrang, Freigabe und Störungsrückkehr prüfen";
      }
      else if (string.Equals(fDataPlc, "ZONE"))
      {
        hazDescDataFail = "Zonenkapazität überschritten oder nach Fehler nicht freigegeben";
        hazDescDataMit = r.mitigation.Replace("Declared capacity ", "Deklarierte Kapazität ").Replace(", members: ", ", Teilnehmer: ");
      }
      else
      {
        // Unknown kinds pass failureMode and mitigation through untranslated.
        hazDescDataFail = r.failureMode;
        hazDescDataMit = r.mitigation;
      }
      return new Tuple<string, string, string>(wLocKey, hazDescDataFail, hazDescDataMit);
    }

    /// <summary>
    /// Mirrors the German describer with Japanese texts. Branch order, kinds and phrase rewrites
    /// match it one for one, so a new kind or a reworded English phrase needs adding to both to
    /// keep them in step.
    /// </summary>
    internal static Tuple<string,string,string> DescribeSafetyRowJa(EngineeringReportsVisualEmitter.EnrichedSafetyRow r, string wDefault, Unit unitVar)
    {
      string wLocKey;
      if (r.workIds.TailOrNull == null)
      {
        wLocKey = "(システム)";
      }
      else
      {
        wLocKey = wDefault;
      }
      string hazDescDataFail;
      string hazDescDataMit;
      string fDataPlc = r.kind;
      if (string.Equals(fDataPlc, "INPUT"))
      {
        hazDescDataFail = "入力固着・断線・範囲外値により完了/ガード状態を誤認";
        hazDescDataMit = "断線・ON/OFF固着・範囲外入力時の挙動および故障検出経路を検証";
      }
      else if (string.Equals(fDataPlc, "OUTPUT"))
      {
        hazDescDataFail = "出力の残留励磁または誤ったアナログ指令値の印加";
        // Same safe-value extraction as the German branch: prefix removed, first ';'-separated
        // segment kept.
        hazDescDataMit = string.Concat("宣言安全値: ", r.mitigation.Replace("Declared safe value: ", "").Split(';', StringSplitOptions.None)[0], "; 出力ゲート遮断・断線・モジュール故障・安全状態回路を個別検証");
      }
      else if (string.Equals(fDataPlc, "WATCHDOG"))
      {
        hazDescDataFail = "完了信号欠落または実行時間のウォッチドッグ超過";
        hazDescDataMit = r.mitigation.Replace("Declared duration ", "宣言時間 ").Replace("; resolved watchdog ", "; 監視時間 ").Replace("; validate real stop/timeout response", "; 停止/タイムアウト応答を検証");
      }
      else if (string.Equals(fDataPlc, "INTERLOCK"))
      {
        hazDescDataFail = "実行中にインターロック条件が不成立(FALSE)/無効化";
        hazDescDataMit = r.mitigation.Replace("Declared guard: ", "宣言ガード: ").Replace("no hazard rationale supplied", "危険源根拠の記載なし");
      }
      else if (string.Equals(fDataPlc, "WHILE"))
      {
        hazDescDataFail = "実行中に連続運転許可条件(while)が喪失";
        hazDescDataMit = r.mitigation.Replace("Continuous guard: ", "連続許可ガード: ");
      }
      else if (string.Equals(fDataPlc, "MUTEX"))
      {
        hazDescDataFail = "相互排他アクション(<|>)への同時起動要求";
        hazDescDataMit = "相互排他宣言; 同時要求・優先順位・解除・故障復旧挙動を検証";
      }
      else if (string.Equals(fDataPlc, "ZONE"))
      {
        hazDescDataFail = "干渉区域の定員超過または故障後の定員未解放";
        hazDescDataMit = r.mitigation.Replace("Declared capacity ", "宣言定員 ").Replace(", members: ", ", 対象: ");
      }
      else
      {
        hazDescDataFail = r.failureMode;
        hazDescDataMit = r.mitigation;
      }
      return new Tuple<string, string, string>(wLocKey, hazDescDataFail, hazDescDataMit);
    }

    /// <summary>
    /// Entry point for row descriptions: computes the default location label once, then dispatches
    /// on the language code, compared exactly.
    /// </summary>
    internal static Tuple<string,string,string> DescribeSafetyRow(string lang, EngineeringReportsVisualEmitter.EnrichedSafetyRow r)
    {
      string wLocKey;
      if (r.workIds.TailOrNull == null)
      {
        wLocKey = "(system)";
      }
      else
      {
        // Joins the ids with ", "; e.g. ids A and B give "A, B". The German and Japanese
        // describers swap in their own label for the empty list, so for them "(system)" is never
        // returned.
        wLocKey = StringModule.Concat(", ", r.workIds);
      }
      if (string.Equals(lang, "ko"))
      {
        return EngineeringReportsVisualEmitter.BuildHazardDescription(r, wLocKey, null);
      }
      else if (string.Equals(lang, "de"))
      {
        return EngineeringReportsVisualEmitter.DescribeSafetyRowDe(r, wLocKey, null);
      }
      else if (string.Equals(lang, "ja"))
      {
        return EngineeringReportsVisualEmitter.DescribeSafetyRowJa(r, wLocKey, null);
      }
      else
      {
        // Any other code, including null or differently cased values such as "DE", returns the
        // row's English texts unchanged.
        return new Tuple<string, string, string>(wLocKey, r.failureMode, r.mitigation);
      }
    }

    /// <summary>
    /// Formats a count with a per-language suffix through F# printf; e.g. 3 gives "3건", "3 Pkt.",
    /// "3 件" or "3 items". Unknown codes fall back to the English form.
    /// </summary>
    internal static string FormatItemCount(string lang, int cnt)
    {
      if (string.Equals(lang, "ko"))
      {
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d건")).Invoke(cnt);
      }
      else if (string.Equals(lang, "de"))
      {
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d Pkt.")).Invoke(cnt);
      }
      else if (string.Equals(lang, "ja"))
      {
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d 件")).Invoke(cnt);
      }
      else
      {
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d items")).Invoke(cnt);
      }
    }
  }
}
