/*
 * Produces localized alarm message and recovery-guide pairs for a report, and sizes text and table
 * columns for a PDF. normalizeLang reduces any language input to one of four codes.
 * alarmMsgAndGuideFor dispatches on that code: English and Korean come straight from the entry's
 * fields, while German and Japanese are written per alarm kind. Every message path removes the
 * project name where it stands between spaces. FitTextToWidth and ComputeColumnWidths are separate
 * sizing helpers, one measuring text through a PdfDocument and one scaling a list of raw widths.
 */
using System;
using System.Linq;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada
{
    public static partial class ScadaAndHmiEngineeringReportEmitter
    {
        /// <summary>
        /// Trims and lowercases the input, so " EN " becomes "en"; null, whitespace and any other
        /// code such as "fr" all become "ko".
        /// </summary>
        internal static string normalizeLang(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return "ko";
            switch (raw.Trim().ToLowerInvariant())
            {
                case "en":
                case "de":
                case "ja":
                    return raw.Trim().ToLowerInvariant();
                default:
                    return "ko";
            }
        }

        /// <summary>
        /// Builds German text for the known alarm kinds; reasonSuffix appears only in the
        /// InterlockBlocked message. Any other kind falls back to the entry's English message and
        /// guide.
        /// </summary>
        private static Tuple<string, string> BuildGermanAlarmMessage(
            string projectName, AlarmEntry e, string reasonSuffix, Unit unitVar)
        {
            string s = e.qualifiedId;
            string msg;
            string act;
            switch (e.kind)
            {
                case "FaultSensorShort":
                    msg = $"[Unerw. Signal] {s} Endlagensensor ({e.diAddress}) ohne Ansteuerung EIN";
                    act = "Manuellen Eingriff, falsche Teilelage und Sensorkurzschluss prüfen";
                    break;
                case "FaultSensorInterlock":
                    msg = $"[Sensorkonflikt] {s} eigener ({e.diAddress}) und Gegensensor ({e.peerWorkId}, {e.peerDiAddress}) gleichzeitig EIN";
                    act = "Schaltnockenüberlappung oder Sensorkurzschluss prüfen";
                    break;
                case "FaultOnTimeOver":
                    msg = $"[Zeitüberschreitung] {s} Endlagensensor ({e.diAddress}) nicht in {e.watchdogMs} ms erkannt";
                    act = $"Energieversorgung, Ausgang ({e.doAddress}) sowie Position/Verdrahtung Sensor ({e.diAddress}) prüfen";
                    break;
                case "FaultOffTimeOver":
                    msg = $"[Rückhubfehler] {s} Gegensensor ({e.peerWorkId}, {e.peerDiAddress}) während Fahrt noch EIN ({e.watchdogMs} ms)";
                    act = "Mechanisches Klemmen, Restansteuerung Gegenausgang und verschweißten Sensor prüfen";
                    break;
                case "FaultSensorOpen":
                    msg = $"[Signalverlust] {s} Sensor ({e.diAddress}) während Haltephase abgefallen";
                    act = "Haltedruckabfall, Vibrationsversatz des Sensors und Kabelbruch prüfen";
                    break;
                case "HandshakeReentry":
                    msg = $"[Wiedereintritt] {s} erneut aufgerufen ohne Rückkehr (kein reuse completed)";
                    act = "Rückkehrpfad (<|> oder =|>) abschließen oder reuse completed prüfen";
                    break;
                case "InterlockBlocked":
                    msg = $"[Verriegelung] {s} Sicherheits-/Vorbedingung verletzt: {e.sourceExpr}{reasonSuffix}";
                    act = "Angegebene Verriegelungsbedingung wiederherstellen und neu starten";
                    break;
                case "WhileConditionReleased":
                    msg = $"[Haltebedingung] {s} while-Bedingung abgefallen: {e.sourceExpr}";
                    act = "while-Eingangsbedingung wiederherstellen und neu starten";
                    break;
                default:
                    msg = e.messageEn;
                    act = e.recoveryGuideEn;
                    break;
            }
            // Replaces " P1 " with a single space when projectName is "P1", so "x P1 y" becomes "x
            // y"; a name at the start or end of the message, or next to punctuation, is left in
            // place. With a null or empty projectName the search string is two spaces, so double
            // spaces collapse instead. The recovery guide is returned unchanged.
            return Tuple.Create($"{msg.Replace(" " + projectName + " ", " ")}", act);
        }

        /// <summary>
        /// Mirrors the German builder with Japanese text for the same alarm kinds and the same
        /// English fallback and project-name removal.
        /// </summary>
        private static Tuple<string, string> BuildJapaneseAlarmMessage(
            string projectName, AlarmEntry e, string reasonSuffix, Unit unitVar)
        {
            string s = e.qualifiedId;
            string msg;
            string act;
            switch (e.kind)
            {
                case "FaultSensorShort":
                    msg = $"[予期せぬ検知] {s} 非駆動中に完了センサ({e.diAddress})が点灯";
                    act = "作業者の手動干渉、ワーク誤投入、センサ信号線の短絡を確認";
                    break;
                case "FaultSensorInterlock":
                    msg = $"[センサ競合] {s} 自側センサ({e.diAddress})・反対側センサ({e.peerWorkId}, {e.peerDiAddress})同時検知";
                    act = "センサドグ干渉またはセンサ短絡を点検";
                    break;
                case "FaultOnTimeOver":
                    msg = $"[時間超過] {s} 動作完了センサ({e.diAddress})未検知 (監視 {e.watchdogMs}ms)";
                    act = $"駆動エネルギー供給、出力({e.doAddress})、完了センサ({e.diAddress})の位置および配線を確認";
                    break;
                case "FaultOffTimeOver":
                    msg = $"[復帰不良] {s} 駆動中に反対側センサ({e.peerWorkId}, {e.peerDiAddress})未解除 (監視 {e.watchdogMs}ms)";
                    act = "機構固着、反対側出力残留、反対側センサ溶着を確認";
                    break;
                case "FaultSensorOpen":
                    msg = $"[検知離脱] {s} 保持区間中にセンサ({e.diAddress})信号断";
                    act = "保持圧力低下、振動によるセンサずれ、ケーブル断線を点検";
                    break;
                case "HandshakeReentry":
                    msg = $"[再進入競合] {s} 未復帰完了状態で再呼出 (reuse completed 未宣言)";
                    act = "復帰経路(<|> または =|>)完了後に再呼出するか reuse completed 宣言を検討";
                    break;
                case "InterlockBlocked":
                    msg = $"[インターロック遮断] {s} 安全/先行条件未充足: {e.sourceExpr}{reasonSuffix}";
                    act = "表示されたインターロック入力条件を正常復旧後に再起動";
                    break;
                case "WhileConditionReleased":
                    msg = $"[保持条件解除] {s} while 条件解除: {e.sourceExpr}";
                    act = "while 条件入力を復旧後に再起動";
                    break;
                default:
                    msg = e.messageEn;
                    act = e.recoveryGuideEn;
                    break;
            }
            return Tuple.Create($"{msg.Replace(" " + projectName + " ", " ")}", act);
        }

        // The reason suffix ` (reason)` is added only when a reason text was captured.
        internal static Tuple<string, string> alarmMsgAndGuideFor(
            string lang, string projectName, AlarmEntry e)
        {
            string a = string.IsNullOrEmpty(e.reason)
                ? ""
                : $" ({e.reason})";
            // The match is case-sensitive against lowercase codes, so lang is expected to come
            // from normalizeLang; any other value, "EN" included, takes the Korean fields.
            switch (lang)
            {
                case "en":
                    return Tuple.Create(
                        e.messageEn.Replace(" " + projectName + " ", " "),
                        e.recoveryGuideEn);
                case "de":
                    return BuildGermanAlarmMessage(projectName, e, a, null);
                case "ja":
                    return BuildJapaneseAlarmMessage(projectName, e, a, null);
                default:
                    return Tuple.Create(
                        e.messageKo.Replace(" " + projectName + " ", " "),
                        e.recoveryGuideKo);
            }
        }

        // Picks the largest font size up to maxSize at which the text fits availPt.
        // If that size falls below minSize, the text is cut and ".." appended so it
        // fits at minSize.
        internal static Tuple<double, string> FitTextToWidth(
            PdfDocument doc, double maxSize, double minSize, double availPt,
            string raw)
        {
            var safe = raw ?? "";
            // Width at size 1 is the base for scaling, which treats measured width as proportional
            // to font size.
            var w1 = doc.MeasureText(1.0, safe);
            // Empty text or a non-positive available width returns maxSize and the text unchanged,
            // which also avoids dividing by zero below.
            if (w1 <= 0 || availPt <= 0) return Tuple.Create(maxSize, safe);
            // availPt / w1 is the size at which the text exactly fills the space: with w1 = 50 and
            // availPt = 400 this gives 8, so with maxSize 10 and minSize 6 the result is size 8
            // and the full text.
            var sz = Math.Min(maxSize, availPt / w1);
            if (sz >= minSize) return Tuple.Create(sz, safe);
            var s = safe;
            // Reached when the fitting size is below minSize, for example availPt = 200 giving 4.
            // The loop drops one trailing character at a time and measures at minSize with the
            // ".." suffix included. If even ".." alone is too wide, the loop ends with an empty
            // string and returns "..".
            while (s.Length > 0 &&
                   doc.MeasureText(minSize, s + "..") > availPt)
                s = s.Substring(0, s.Length - 1);
            return Tuple.Create(minSize, s + "..");
        }

        // Scales the raw column widths proportionally so that together they fill usableTableW.
        internal static double[] ComputeColumnWidths(double usableTableW, FSharpList<double> rawW)
        {
            // Math.Max(1.0, …) keeps the divisor positive for an empty list or a zero sum. When
            // the raw widths sum to less than 1, the result does not fill the table. Example:
            // usable width 500 and raw widths [2, 3, 5] give scale 50 and widths [100, 150, 250].
            var scale = usableTableW
                      / Math.Max(1.0, rawW.Sum());
            return rawW.Select(w => w * scale).ToArray();
        }
    }
}
