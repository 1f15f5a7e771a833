/*
 * Holds the F# function objects that a safety report emitter uses to turn FMEA JSON records into
 * EnrichedSafetyRow values and render them as HTML table rows. FmeaRowBuilder is the entry point
 * per record: it resolves the owning work IDs and a binding text from the channel list, the
 * channel-by-id map and the work I/O map, with WorkIoLookup supplying the per-work part. The
 * renderers then format finished rows as HTML, encoding each text value and adding a
 * data-filter-row attribute that repeats the row's key text. The small selectors, predicates,
 * counters and max folders pick out status, kind, risk numbers and CPM values for summaries.
 */
using System;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Export.Abstractions;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class EngineeringReportsVisualEmitter
{
    internal partial class WorkIoLookup : FSharpFunc<string, FSharpList<string>>
    {
        /// <summary>
        /// Keyed by work ID; each entry holds two string lists, and Invoke returns them joined.
        /// </summary>
        public FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo;

        internal WorkIoLookup(FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo)
        {
            this.workIo = workIo;
        }

        /// <summary>
        /// An ID missing from the map yields an empty list, so collecting over many owners never
        /// fails. A hit returns Item2 followed by Item1; for example ([a], [b, c]) gives [b, c, a].
        /// </summary>
        public override FSharpList<string> Invoke(string wid)
        {
            var finding = MapModule.TryFind(wid, workIo);
            if (finding == null)
            {
                return FSharpList<string>.Empty;
            }
            else
            {
                var fo = finding;
                return Operators.op_Append(fo.Value.Item2, fo.Value.Item1);
            }
        }
    }


    /// <summary>
    /// Shares the channel list and both maps across every call, so one instance can be applied to
    /// each (index, record) pair in a list.
    /// </summary>
    internal class FmeaRowBuilder : OptimizedClosures.FSharpFunc<int, JsonObject, EnrichedSafetyRow>
    {
        public FSharpList<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> channels;
        public FSharpMap<string, Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> chById;
        public FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo;
        public FmeaRowBuilder(FSharpList<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> channels, FSharpMap<string, Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> chById, FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo)
        {
            this.channels = channels;
            this.chById = chById;
            this.workIo = workIo;
        }
        /// <summary>
        /// The index i is zero-based and becomes the row number i + 1. Missing text fields default
        /// to "", missing numbers to 0, and a missing verificationStatus to "NOT_RUN".
        /// </summary>
        public override EnrichedSafetyRow Invoke(int i, JsonObject r)
        {
            var safeItem = jStr(r, "construct", "");
            // The base is the text before the first colon, for example "INPUT" from "INPUT:X1"; a
            // construct with no colon is its own base.
            var safeItemBaseStr = safeItem.Split(':')[0];
            string safeItemClass;
            // The base is kept as the class only when ContainsPrefix accepts it against fatKinds;
            // any other construct is classed as "OTHER".
            if (ContainsPrefix<string>(safeItemBaseStr, safeItemBaseStr, SafetyFmeaAndFatEmitter.fatKinds))
            {
                safeItemClass = safeItemBaseStr;
            }
            else
            {
                safeItemClass = "OTHER";
            }
            // Blank entries are dropped, so a workIds array holding only blanks counts as empty
            // below.
            var wkAt = ListModule.Filter<string>(SafetyFmeaAndFatEmitter.NonBlankFilter.Instance, jStrings(r["workIds"]));
            FSharpOption<string> ownerChOpt;
            // The prefix lengths are 6 for "INPUT:" and 7 for "OUTPUT:", so "OUTPUT:Y3" yields
            // channel ID "Y3". Constructs with neither prefix carry no channel.
            if (safeItem.StartsWith("INPUT:", StringComparison.Ordinal))
            {
                ownerChOpt = FSharpOption<string>.Some(safeItem.Substring(6));
            }
            else
            {
                if (safeItem.StartsWith("OUTPUT:", StringComparison.Ordinal))
                {
                    ownerChOpt = FSharpOption<string>.Some(safeItem.Substring(7));
                }
                else
                {
                    ownerChOpt = null;
                }
            }
            FSharpList<string> owners;
            // A non-null TailOrNull means the list is non-empty, so the record's own work IDs take
            // priority over any channel ownership.
            if (wkAt.TailOrNull != null)
            {
                owners = wkAt;
            }
            else
            {
                FSharpOption<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> finding;
                if (ownerChOpt == null)
                {
                    finding = null;
                }
                else
                {
                    var ch = ownerChOpt;
                    finding = MapModule.TryFind(ch.Value, chById);
                }
                var channelOpt = finding;
                // The channel's owners are used only when the channel exists in chById and its
                // owner list is non-empty; otherwise the row has no owners and is later shown as
                // system scope.
                if (channelOpt != null && channelOpt.Value.Owners.TailOrNull != null)
                {
                    owners = channelOpt.Value.Owners;
                }
                else
                {
                    owners = FSharpList<string>.Empty;
                }
            }
            var device = jStr(r, "device", "");
            string bindingStatusStr;
            // INPUT and OUTPUT rows take their binding straight from the device field. Both
            // "UNBOUND" and a blank device map to the single marker "LOGICAL_UNBOUND".
            if (safeItemClass == "INPUT" || safeItemClass == "OUTPUT")
            {
                if (device == "UNBOUND" || string.IsNullOrWhiteSpace(device))
                {
                    bindingStatusStr = "LOGICAL_UNBOUND";
                }
                else
                {
                    bindingStatusStr = device;
                }
            }
            else
            {
                // For other classes the binding is built from the addresses of channels that
                // RowBoundToWorkIds matches against the owners, followed by each owner's work I/O
                // entries.
                var ioTags = ListModule.Map<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow, string>(SafetyFmeaAndFatEmitter.AddressSelector.Instance, ListModule.Filter<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow>(new SafetyFmeaAndFatEmitter.RowBoundToWorkIds(owners), channels));
                var workAssign = ListModule.Collect<string, string>(new WorkIoLookup(workIo), owners);
                // Duplicates are removed while first-seen order is kept, so ioTags [A1] and
                // workAssign [A1, B2] join to "A1; B2". With no owners both parts are empty and
                // the row falls back to "LOGICAL_UNBOUND".
                var allRes = ListModule.Distinct<string>(Operators.op_Append(ioTags, workAssign));
                if (allRes.TailOrNull == null)
                {
                    bindingStatusStr = "LOGICAL_UNBOUND";
                }
                else
                {
                    bindingStatusStr = String.Join("; ", allRes);
                }
            }
            return new EnrichedSafetyRow(i + 1, jStr(r, "failureModeId", ""), safeItemClass, safeItem, owners, bindingStatusStr, jStr(r, "failureMode", ""), jStr(r, "mitigationToVerify", ""), jStr(r, "acceptanceCriterion", ""), GetJsonInt(r, "severity", 0), GetJsonInt(r, "occurrence", 0), GetJsonInt(r, "detection", 0), GetJsonInt(r, "initialRpn", 0), jStr(r, "verificationStatus", "NOT_RUN"));
        }
    }


    /// <summary>
    /// Returns the larger of the two values, or e1 on a tie, which makes it usable as a fold step
    /// for a maximum.
    /// </summary>
    internal class MaxIntFirst : OptimizedClosures.FSharpFunc<int, int, int>
    {
        public override int Invoke(int e1, int e2)
        {
            if (e1 < e2)
            {
                return e2;
            }
            else
            {
                return e1;
            }
        }
        internal static readonly MaxIntFirst Instance = new MaxIntFirst();
    }

    /// <summary>
    /// Projects a row to its riskPriorityNumber, for sorting or for folding to a maximum.
    /// </summary>
    internal class InitialRpnSelector : FSharpFunc<EnrichedSafetyRow, int>
    {
        public override int Invoke(EnrichedSafetyRow r)
        {
            return r.riskPriorityNumber;
        }
        internal static readonly InitialRpnSelector Instance = new InitialRpnSelector();
    }

    internal class ReportedPassPredicate : FSharpFunc<EnrichedSafetyRow, bool>
    {
        public override bool Invoke(EnrichedSafetyRow r)
        {
            // Ordinal comparison, so only the exact upper-case "REPORTED_PASS" counts.
            return string.Equals(r.status, "REPORTED_PASS");
        }
        internal static readonly ReportedPassPredicate Instance = new ReportedPassPredicate();
    }

    /// <summary>
    /// Matches rows whose kind equals the captured category exactly, using an ordinal comparison.
    /// </summary>
    internal class CategoryMatcher : FSharpFunc<EnrichedSafetyRow, bool>
    {
        public string Category;
        public CategoryMatcher(string k)
        {
            this.Category = k;
        }
        public override bool Invoke(EnrichedSafetyRow r)
        {
            return string.Equals(r.kind, Category);
        }
    }

    internal class CategoryCountTuple : FSharpFunc<string, Tuple<string, int>>
    {
        public FSharpList<EnrichedSafetyRow> rows;
        public CategoryCountTuple(FSharpList<EnrichedSafetyRow> rows)
        {
            this.rows = rows;
        }
        /// <summary>
        /// Filters the whole row list once for each category it is given, so the count for a
        /// category with no matching rows is 0.
        /// </summary>
        public override Tuple<string, int> Invoke(string k)
        {
            return new Tuple<string, int>(k, ListModule.Filter<EnrichedSafetyRow>(new CategoryMatcher(k), rows).Length);
        }
    }

    /// <summary>
    /// Forwards a single int argument to the wrapped function unchanged.
    /// </summary>
    internal class CurriedStringFunc : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;
        public CurriedStringFunc(FSharpFunc<int, string> clo2)
        {
            this.Inner = clo2;
        }
        public override string Invoke(int arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    internal class CurriedFormatFactory : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Outer;
        public CurriedFormatFactory(FSharpFunc<int, FSharpFunc<int, string>> clo1)
        {
            this.Outer = clo1;
        }
        /// <summary>
        /// Applies the outer curried function to its first argument and wraps the resulting
        /// function, so a later second argument reaches the original closure unchanged.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            FSharpFunc<int, string> clo2 = Outer.Invoke(arg10);
            return new CurriedStringFunc(clo2);
        }
    }

    internal class KindSummaryFormatter : FSharpFunc<Tuple<string, int>, string>
    {
        public override string Invoke(Tuple<string, int> tupledArg)
        {
            var wid = tupledArg.Item1;
            var cnt = tupledArg.Item2;
            // The third cell text depends only on whether the count is positive, so a kind with
            // zero rows still gets a row with a different note.
            var unmarkedTail = cnt > 0 ? "FAT_Items 및 SISTEMA 초안에 반영됨" : "모델 내 해당 구문 없음";
            // The %P() slots are filled in order from the object array; the kind name and note are
            // HTML-encoded, while the count is inserted as a number.
            return PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string>("<tr><td><span class=\"pill info\">%P()</span></td><td class=\"mono\">%P()건</td><td>%P()</td></tr>", new object[] { WebUtility.HtmlEncode(wid), cnt, WebUtility.HtmlEncode(unmarkedTail) }, null));
        }
        internal static readonly KindSummaryFormatter Instance = new KindSummaryFormatter();
    }

    internal class FilterRowHtml : FSharpFunc<Tuple<string, string, string>, string>
    {
        public override string Invoke(Tuple<string, string, string> tupledArg)
        {
            var inBody = tupledArg.Item1;
            var a = tupledArg.Item2;
            var c = tupledArg.Item3;
            // The filter attribute encodes the three fields joined by spaces, so text search
            // matches any of them, while each visible cell encodes its own field.
            var substr = WebUtility.HtmlEncode(inBody + " " + a + " " + c);
            return PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string>("<tr data-filter-row=\"%P()\"><td><span class=\"pill warn\">%P()</span></td><td class=\"mono\">%P()</td><td>%P()</td></tr>", new object[] { (object)substr, WebUtility.HtmlEncode(inBody), WebUtility.HtmlEncode(a), WebUtility.HtmlEncode(c) }, null));
        }
        internal static readonly FilterRowHtml Instance = new FilterRowHtml();
    }

    internal class FmeaTableRenderer : FSharpFunc<EnrichedSafetyRow, string>
    {
        public override string Invoke(EnrichedSafetyRow r)
        {
            // Rows with no owning work IDs are labelled "(system scope)" instead of showing an
            // empty cell.
            var scopeStr = ((r.workIds.TailOrNull == null) ? "(system scope)" : String.Join(", ", r.workIds));
            // Maps status to badge style: "REPORTED_PASS" becomes good, "REPORTED_FAIL" becomes
            // bad, and anything else, including "NOT_RUN", becomes warn.
            var badgeClass = string.Equals(r.status, "REPORTED_PASS") ? "good" : (string.Equals(r.status, "REPORTED_FAIL") ? "bad" : "warn");
            var substr = WebUtility.HtmlEncode(r.testId + " " + r.kind + " " + scopeStr + " " + r.address + " " + r.failureMode);
            // The risk cell shows severity/occurrence/detection followed by the bold
            // riskPriorityNumber. The badge class is one of three fixed words, so it is the only
            // text value here left unencoded.
            return PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string>("<tr data-filter-row=\"%P()\"><td class=\"mono\">%P()</td><td class=\"mono\">%P()</td><td><span class=\"pill info\">%P()</span></td><td class=\"mono\">%P()</td><td class=\"mono\">%P()</td><td>%P()</td><td class=\"mono\">%P()/%P()/%P() · <strong>%P()</strong></td><td>%P()</td><td><span class=\"pill %P()\">%P()</span></td></tr>", new object[] { (object)substr, r.rowNumber, WebUtility.HtmlEncode(r.testId), WebUtility.HtmlEncode(r.kind), WebUtility.HtmlEncode(scopeStr), WebUtility.HtmlEncode(r.address), WebUtility.HtmlEncode(r.failureMode), r.severity, r.occurrence, r.detection, r.riskPriorityNumber, WebUtility.HtmlEncode(r.mitigation), badgeClass, WebUtility.HtmlEncode(r.status) }, null));
        }
        internal static readonly FmeaTableRenderer Instance = new FmeaTableRenderer();
    }

    internal class FatChecklistRenderer : OptimizedClosures.FSharpFunc<int, EnrichedSafetyRow, string>
    {
        /// <summary>
        /// The idx argument is written into the data-fat-verdict, data-fat-ms and data-fat-note
        /// attributes, tying the verdict select and both inputs to the same checklist row.
        /// </summary>
        public override string Invoke(int idx, EnrichedSafetyRow r)
        {
            var scopeStr = ((r.workIds.TailOrNull == null) ? "(system scope)" : String.Join(", ", r.workIds));
            var substr = WebUtility.HtmlEncode(r.testId + " " + scopeStr + " " + r.address);
            // The verdict select starts on NOT_RUN because it is listed first, and the number
            // input accepts only whole values of 0 or more.
            return PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string>("<tr data-filter-row=\"%P()\"><td class=\"mono\">%P()</td><td class=\"mono\">%P()<br><span class=\"pill\">%P()</span></td><td class=\"mono\">%P()<br>%P()</td><td>%P()</td><td><select data-fat-verdict=\"%P()\"><option>NOT_RUN</option><option>PASS</option><option>FAIL</option><option>HOLD</option><option>NOT_APPLICABLE</option></select></td><td><input type=\"number\" min=\"0\" step=\"1\" placeholder=\"ms\" style=\"width:78px\" data-fat-ms=\"%P()\"></td><td><input type=\"text\" placeholder=\"로그/파형 참조\" style=\"width:160px\" data-fat-note=\"%P()\"></td></tr>", new object[] { (object)substr, r.rowNumber, WebUtility.HtmlEncode(r.testId), WebUtility.HtmlEncode(r.kind), WebUtility.HtmlEncode(scopeStr), WebUtility.HtmlEncode(r.address), WebUtility.HtmlEncode(r.acceptance), idx, idx, idx }, null));
        }
        internal static readonly FatChecklistRenderer Instance = new FatChecklistRenderer();
    }

    internal class NotAssessedRowHtml : FSharpFunc<EnrichedSafetyRow, string>
    {
        public override string Invoke(EnrichedSafetyRow r)
        {
            // Any kind other than exact "INPUT" or "OUTPUT" is labelled as LOGIC.
            var itemLabel = string.Equals(r.kind, "INPUT") ? "INPUT (Sensor)" : (string.Equals(r.kind, "OUTPUT") ? "OUTPUT (Actuator)" : "LOGIC (Program)");
            var substr = WebUtility.HtmlEncode(r.testId + " " + itemLabel + " " + r.address);
            // The status pill and the REQUIRES_HW_DESIGN cell are fixed text, so every row
            // rendered here reads as not assessed, whatever the row's own status is.
            return PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string>("<tr data-filter-row=\"%P()\"><td class=\"mono\">%P()</td><td>%P()</td><td class=\"mono\">%P()</td><td class=\"mono\">%P()</td><td><span class=\"pill warn\">NOT_ASSESSED</span></td><td class=\"mono\">REQUIRES_HW_DESIGN</td><td>%P()</td></tr>", new object[] { (object)substr, WebUtility.HtmlEncode(r.testId), WebUtility.HtmlEncode(itemLabel), WebUtility.HtmlEncode(r.construct), WebUtility.HtmlEncode(r.address), WebUtility.HtmlEncode("SafeDemand (guard drop -> declared safe state) is kept separate from DiscrepancyFault (dual-channel mismatch -> fault lock, restart inhibited); SPEC-02 §6.2") }, null));
        }
        internal static readonly NotAssessedRowHtml Instance = new NotAssessedRowHtml();
    }

    /// <summary>
    /// Same maximum step as MaxIntFirst: the larger value wins and a tie returns e1.
    /// </summary>
    internal class MaxInitialRpnFolder : OptimizedClosures.FSharpFunc<int, int, int>
    {
        public override int Invoke(int e1, int e2)
        {
            if (e1 < e2)
            {
                return e2;
            }
            else
            {
                return e1;
            }
        }
        internal static readonly MaxInitialRpnFolder Instance = new MaxInitialRpnFolder();
    }

    /// <summary>
    /// Projects a row to its riskPriorityNumber as a sort or fold key.
    /// </summary>
    internal class InitialRpnKey : FSharpFunc<EnrichedSafetyRow, int>
    {
        public override int Invoke(EnrichedSafetyRow r)
        {
            return r.riskPriorityNumber;
        }
        internal static readonly InitialRpnKey Instance = new InitialRpnKey();
    }

    internal partial class LanguageTermsSelector : FSharpFunc<EnrichedSafetyRow, FSharpList<string>>
    {
        public string lang;
        public LanguageTermsSelector(string lang)
        {
            this.lang = lang;
        }
    }

    internal class IsBoundRow : FSharpFunc<EnrichedSafetyRow, bool>
    {
        public override bool Invoke(EnrichedSafetyRow r)
        {
            // A row counts as bound when its address is anything but the exact "LOGICAL_UNBOUND"
            // marker written by FmeaRowBuilder, so an empty address still counts as bound.
            return !string.Equals(r.address, "LOGICAL_UNBOUND");
        }
        internal static readonly IsBoundRow Instance = new IsBoundRow();
    }

    internal class CategoryFilterPredicate : FSharpFunc<EnrichedSafetyRow, bool>
    {
        public string Category;
        public CategoryFilterPredicate(string k)
        {
            this.Category = k;
        }
        public override bool Invoke(EnrichedSafetyRow r)
        {
            return string.Equals(r.kind, Category);
        }
    }

    /// <summary>
    /// Pairs a category with the number of rows of that kind. Like CategoryCountTuple, it scans all
    /// rows once for each category.
    /// </summary>
    internal class CategoryRowCounter : FSharpFunc<string, Tuple<string, int>>
    {
        public FSharpList<EnrichedSafetyRow> rows;
        public CategoryRowCounter(FSharpList<EnrichedSafetyRow> rows)
        {
            this.rows = rows;
        }
        public override Tuple<string, int> Invoke(string k)
        {
            return new Tuple<string, int>(k, ListModule.Filter<EnrichedSafetyRow>(new CategoryFilterPredicate(k), rows).Length);
        }
    }

    /// <summary>
    /// A third identical maximum step: the larger value wins and a tie returns e1.
    /// </summary>
    internal class MaxIntThird : OptimizedClosures.FSharpFunc<int, int, int>
    {
        public override int Invoke(int e1, int e2)
        {
            if (e1 < e2)
            {
                return e2;
            }
            else
            {
                return e1;
            }
        }
        internal static readonly MaxIntThird Instance = new MaxIntThird();
    }

    /// <summary>
    /// Takes the count from a (category, count) pair, for example to fold the largest count.
    /// </summary>
    internal class CountOfTupleSelector : FSharpFunc<Tuple<string, int>, int>
    {
        public override int Invoke(Tuple<string, int> tupledArg)
        {
            return tupledArg.Item2;
        }
        internal static readonly CountOfTupleSelector Instance = new CountOfTupleSelector();
    }

    /// <summary>
    /// Pairs each CPM row's work ID with its total float in milliseconds.
    /// </summary>
    internal class CpmFloatRowMapper : FSharpFunc<SharedCpmRow, Tuple<string, double>>
    {
        public override Tuple<string, double> Invoke(SharedCpmRow r)
        {
            return new Tuple<string, double>(r.WorkId, r.TotalFloatMs);
        }
        internal static readonly CpmFloatRowMapper Instance = new CpmFloatRowMapper();
    }

    /// <summary>
    /// Pairs each CPM row's work ID with its DurationMs value.
    /// </summary>
    internal class CpmP50RowMapper : FSharpFunc<SharedCpmRow, Tuple<string, double>>
    {
        public override Tuple<string, double> Invoke(SharedCpmRow r)
        {
            return new Tuple<string, double>(r.WorkId, r.DurationMs);
        }
        internal static readonly CpmP50RowMapper Instance = new CpmP50RowMapper();
    }

    /// <summary>
    /// Produces (Id, work) pairs that can be used to build a lookup keyed by work ID.
    /// </summary>
    internal class IrWorkKeyMapper : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }
        internal static readonly IrWorkKeyMapper Instance = new IrWorkKeyMapper();
    }

    internal partial class FaultStatusPredicate : FSharpFunc<JsonObject, bool>
    {
        internal FaultStatusPredicate()
        {
        }
    }
}
