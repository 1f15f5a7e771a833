/*
 * Renders the operator-interface section of the SCADA/HMI engineering report as HTML and appends
 * it to a shared StringBuilder. The output is a two-column block. The left table lists twelve
 * fixed line command mailbox entries whose PLC symbols come from an HmiInterfacePlan. The right
 * table lists writable operating parameters followed by observe sensor mirrors. Rows are built
 * with F# curried printf formats, and most inserted text is passed through htmlEncode first.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Export.HmiScada;

public static partial class ScadaAndHmiEngineeringReportEmitter
{
    /// <summary>
    /// matchValue must hold a plan, because its Value is read before anything is appended. Either
    /// list may be empty, and when both are, a single placeholder row is written instead of data
    /// rows.
    /// </summary>
    internal static void AppendInterfaceHtml(FSharpList<HmiWritableParamBinding> writableParams, FSharpList<Tuple<IrScopedObserve, IoChannelBindingV2>> observeMirrors, StringBuilder sb, FSharpOption<HmiInterfacePlan> matchValue, Unit unitVar)
    {
        HmiInterfacePlan iface = matchValue.Value;
        sb.Append("      <div class=\"two-col\">\n");
        sb.Append("        <div>\n          <h3 style=\"font-size:14px;margin:0 0 8px;\">Line CommandMailbox (AccessLevel=3, ARC-I3 메일박스 전용)</h3>\n");
        sb.Append("          <div class=\"table-scroll\"><table><thead><tr><th>OPC UA BrowseName</th><th>PLC 메일박스 심볼</th><th>타입</th><th>권한</th></tr></thead><tbody>\n");
        // Each tuple is (BrowseName, PLC symbol from the plan, data type), and the list order is
        // the table's row order. Every entry is Boolean except the heartbeat input, which is
        // Int32.
        FSharpList<Tuple<string, string, string>> tuple = ListModule.OfArray<Tuple<string, string, string>>(new Tuple<string, string, string>[]
        {
              new Tuple<string, string, string>("CMD_ESTOP", iface.EstopSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_MODE_AUTO", iface.ModeAutoPbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_MODE_MANUAL", iface.ModeManualPbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_MODE_ORIGIN", iface.HomingPbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_START", iface.StartPbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_STOP_HOLD", iface.StopPbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_HOLD", iface.HoldPbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_STEP", iface.StepPbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_SINGLE_CYCLE", iface.SingleCyclePbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_ALARM_RESET", iface.AlarmResetPbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_BUZZER_STOP", iface.BuzzerStopPbSymbol, "Boolean"),
              new Tuple<string, string, string>("CMD_HEARTBEAT_IN", iface.HeartbeatInSymbol, "Int32")
        });
        // This is the usual F# list walk: a non-null TailOrNull means the current node holds an
        // item, so its head is rendered before advancing. For [a; b], a is rendered while the tail
        // is [b] and b while the tail is the empty list. The loop stops once the empty list's tail
        // is null.
        FSharpList<Tuple<string, string, string>> tailOrNull = tuple.TailOrNull;
        while (tailOrNull != null)
        {
            Tuple<string, string, string> tuple2 = tuple.HeadOrDefault;
            string symbol = tuple2.Item2;
            string typ = tuple2.Item3;
            string name = tuple2.Item1;
            PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>> printfFormat = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("            <tr><td class=\"mono\">%s</td><td class=\"mono\">%s</td><td class=\"mono\">%s</td><td><span class=\"pill pill-cmd\">RW (3)</span></td></tr>\n");
            // Name and symbol are HTML-encoded, while the type is one of the literals above and
            // goes in as is. Each command row carries the same RW (3) pill.
            sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(printfFormat).Invoke(htmlEncode(name)).Invoke(htmlEncode(symbol)).Invoke(typ));
            tuple = tailOrNull;
            tailOrNull = tuple.TailOrNull;
        }
        sb.Append("          </tbody></table></div>\n        </div>\n");
        sb.Append("        <div>\n          <h3 style=\"font-size:14px;margin:0 0 8px;\">쓰기 허용 운전 파라미터 (WritableParams) 및 Observe 센서 미러</h3>\n");
        sb.Append("          <div class=\"table-scroll\"><table><thead><tr><th>구분 / 명칭</th><th>PLC 심볼 (Val / Req / Ack)</th><th>타입 · 허용범위</th><th>권한</th></tr></thead><tbody>\n");
        // The placeholder row is written only when both lists are empty. If either list has
        // entries, the loops below fill the table instead.
        if (writableParams.IsEmpty)
        {
            bool isEmpty = observeMirrors.IsEmpty;
            if (isEmpty)
            {
                sb.Append("            <tr><td colspan=\"4\" style=\"color:#64748b;\">선언된 writable 변수 또는 시스템 observe 입력 채널이 없습니다.</td></tr>\n");
            }
        }
        // Writable parameter rows come first, then observe mirror rows, each in list order, all
        // inside one tbody.
        FSharpList<HmiWritableParamBinding> fSharpList = writableParams;
        FSharpList<HmiWritableParamBinding> tailOrNull2 = fSharpList.TailOrNull;
        while (tailOrNull2 != null)
        {
            HmiWritableParamBinding head = fSharpList.HeadOrDefault;
            PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>, Unit, string, string> printfFormat2 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string, string>>("            <tr><td><strong>%s</strong><br/><span class=\"mono\" style=\"color:#64748b;\">%s</span></td><td class=\"mono\">%s<br/>%s / %s</td><td class=\"mono\">%s (%s)</td><td><span class=\"pill pill-cmd\">Mailbox RW</span></td></tr>\n");
            // The seven-argument formatter is wrapped in WritableParamRowFormatter and fed
            // arguments in format order. That order is display name, qualified name, write-value
            // symbol, then request and applied symbols on a second line, then data type, then
            // bounds in parentheses.
            ScadaAndHmiEngineeringReportEmitter.WritableParamRowFormatter rowFormatter = new ScadaAndHmiEngineeringReportEmitter.WritableParamRowFormatter(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>(printfFormat2));
            string lbl_ = htmlEncode(head.DisplayName);
            string lbl_2 = htmlEncode(head.QualifiedName);
            string lbl_3 = htmlEncode(head.WriteValSymbol);
            string lbl_4 = htmlEncode(head.WriteReqSymbol);
            string lbl_5 = htmlEncode(head.AppliedSymbol);
            string t = HmiScadaCommon.scalarKindName(head.DataType);
            // The bounds text from formatParamBounds is encoded, but the scalar kind name is
            // inserted without encoding.
            string t2 = htmlEncode(ScadaAndHmiEngineeringReportEmitter.formatParamBounds(head));
            sb.Append(rowFormatter.Invoke(lbl_).Invoke(lbl_2).Invoke(lbl_3).Invoke(lbl_4).Invoke(lbl_5).Invoke(t).Invoke(t2));
            fSharpList = tailOrNull2;
            tailOrNull2 = fSharpList.TailOrNull;
        }
        FSharpList<Tuple<IrScopedObserve, IoChannelBindingV2>> fSharpList2 = observeMirrors;
        FSharpList<Tuple<IrScopedObserve, IoChannelBindingV2>> tailOrNull3 = fSharpList2.TailOrNull;
        while (tailOrNull3 != null)
        {
            Tuple<IrScopedObserve, IoChannelBindingV2> head2 = fSharpList2.HeadOrDefault;
            IrScopedObserve scoped = head2.Item1;
            IoChannelBindingV2 b = head2.Item2;
            PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, string, string, string, string>> printfFormat3 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, string, string, string, string>>("            <tr><td><strong>[Observe] %s</strong><br/><span class=\"mono\" style=\"color:#64748b;\">%s</span></td><td class=\"mono\">%s</td><td class=\"mono\">%s (%s)</td><td><span class=\"pill pill-na\">Mirror RO (1)</span></td></tr>\n");
            // An observe row shows the declaration name prefixed with [Observe], its qualified
            // name, the bound PLC symbol, and the scalar kind with the channel address in
            // parentheses. It is marked with a read-only Mirror RO (1) pill.
            sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>(printfFormat3).Invoke(htmlEncode(scoped.Declaration.Name)).Invoke(htmlEncode(scoped.QualifiedName)).Invoke(htmlEncode(b.PlcSymbol)).Invoke(HmiScadaCommon.scalarKindName(b.DataType)).Invoke(htmlEncode(HmiScadaCommon.channelAddress(b))));
            fSharpList2 = tailOrNull3;
            tailOrNull3 = fSharpList2.TailOrNull;
        }
        // Closes the right table, its column div and the two-col wrapper opened at the start, so
        // the whole section ends up as one contiguous fragment.
        sb.Append("          </tbody></table></div>\n        </div>\n      </div>\n");
    }
}
