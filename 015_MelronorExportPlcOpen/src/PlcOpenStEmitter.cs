/*
 * Turns the compiler's JSON result into the final Strategy .st text and a traceability block that
 * is appended to it. canonicalSt returns the program text only when the status is "OK". ds2MapRows
 * reads the "networks" and "sourceMap" arrays and builds one Ds2MapRow per source-map entry. Each
 * row is matched to an IR work by id, and inputAddresses and outputAddresses collect the channel
 * addresses that work reads and writes. ds2MapBlock renders those rows as ST comment lines, and
 * withDs2MapBlock appends that block after the program text. Every member is static and keeps no
 * state, so only the data passed between them links the calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Export.PlcOpen
{
    /// Renders the canonical Strategy .st artifact from the compiler's emitter result.
    public static partial class PlcOpenStEmitter
    {
        // ---- Minimal JSON helpers ------------------------------------------------------------

        internal static string valueText(JsonNode node)
        {
            // A missing property reads as "", the same as a JSON null, so callers never get a null
            // string back.
            if (node is null) return "";
            switch (node.GetValueKind())
            {
                case JsonValueKind.String:
                    return node.GetValue<string>();
                case JsonValueKind.Null:
                    return "";
                // Numbers, booleans, arrays and objects come back as their raw JSON text; for
                // example the number 42 gives "42".
                default:
                    return node.ToJsonString();
            }
        }

        internal static int valueInt(JsonNode node)
        {
            // A missing node, a non-number value, or a number that cannot be read as an int (such
            // as 3.5) all give 0, so line and column fields never throw here.
            if (node is null) return 0;
            switch (node.GetValueKind())
            {
                case JsonValueKind.Number:
                    try { return node.GetValue<int>(); }
                    catch (Exception) { return 0; }
                default:
                    return 0;
            }
        }

        /// CRLF and lone CR become LF; null reads as "".
        public static string normalizeLf(string text) =>
            (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n');

        /// Text placed inside an ST comment: comment delimiters and line breaks are neutralised so
        /// the text cannot close the comment or spill onto another line.
        internal static string commentSafe(string text) =>
            (text ?? "").Replace("(*", "( *").Replace("*)", "* )").Replace("\r", " ").Replace("\n", " ");

        /// Addresses joined with ","; "-" when there are none.
        internal static string addressList(FSharpList<string> addresses) =>
            addresses.IsEmpty ? "-" : string.Join(",", addresses);

        // ---- PLCopen helpers ----------------------------------------------------------------

        public static bool isCompiledOk(JsonObject compiled)
        {
            // The status must be exactly "OK" under an ordinal, case-sensitive match; a null
            // result counts as not compiled.
            return compiled != null && string.Equals(valueText(compiled["status"]), "OK");
        }

        /// Canonical Strategy `.st` text from the compiler contract (unchanged).
        public static FSharpOption<string> canonicalSt(JsonObject compiled)
        {
            // Returning null is the F# None, so callers see None both when compilation failed and
            // when "st.text" is absent.
            if (isCompiledOk(compiled))
            {
                // The text is line-ending normalised, so the byte counts later kept by
                // splitDeclarations and withDs2MapBlock rely on LF only.
                if (compiled["st"] is JsonObject stNode && stNode["text"] is not null)
                    return FSharpOption<string>.Some(normalizeLf(stNode["text"].GetValue<string>()));
                return null;
            }
            return null;
        }

        internal static string rangeText(JsonNode node)
        {
            if (node is JsonObject o)
            {
                // For example, {startLine:3,startColumn:5,endLine:4,endColumn:1} gives "3:5-4:1",
                // and any missing field prints as 0.
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}:{1}-{2}:{3}",
                    valueInt(o["startLine"]), valueInt(o["startColumn"]), valueInt(o["endLine"]), valueInt(o["endColumn"]));
            }
            // Anything that is not an object, including a missing range, prints as "-".
            return "-";
        }

        // ---- DSL-4: DS traceability map (per-exporter, DS2 first) ---------------------

        /// Parse the emitter's "net_NNNN" tag into its integer index (-1 on error).
        internal static int networkIndexOf(string networkId)
        {
            int parsed = 0;
            // The prefix match is ordinal, so "net_0007" gives 7, while "net_x" or "Net_3" fall
            // through to -1.
            if (networkId.StartsWith("net_", StringComparison.Ordinal) && int.TryParse(networkId.Substring("net_".Length), out parsed))
                return parsed;
            return -1;
        }

        /// One map row per emitted network: the plant addresses the network reads/writes and the source
        /// range of the DSL construct it implements, recorded next to the DS in the PLCopen artifact.
        public static string channelAddress(IoChannelBindingV2 channel)
        {
            // The PLC address takes precedence over the plant channel; null here is F# None on
            // both.
            FSharpOption<string> address = channel.PlcAddressOpt ?? channel.PlantChannel;
            // This literal matches the UNBOUND legend that ds2MapBlock writes in its header.
            if (address == null) return "UNBOUND";
            return address.Value;
        }

        /// <summary>
        /// Collects the declared input channels a work reads, as display addresses with duplicates
        /// removed.
        /// </summary>
        public static FSharpList<string> inputAddresses(FSharpList<IoChannelBindingV2> channels, IrWork work)
        {
            // A channel is also owned when its logical path is the id of one of this work's calls.
            var callIds = new HashSet<string>(work.CallBindings.Select(cb => cb.CallId));
            // Channel names referenced by the input specs of this work's calls; inputs with no
            // channel are dropped.
            var callInRefs = new HashSet<string>(
                work.CallBindings
                    .SelectMany(cb => Melronor.Core.StructuredIoSpec.parseSpecs(cb.IoSpecs).Inputs)
                    .Where(i => i.ChannelOpt != null)
                    .Select(i => i.ChannelOpt.Value));

            var addresses = channels
                .Where(c =>
                {
                    if (!c.Direction.Equals(IoDirectionV2.IoDirInput)) return false;
                    // The "." suffix keeps "Line1.Press.Clamp" under work "Line1.Press" while
                    // "Line1.Pressure" is excluded.
                    bool ownInput =
                        string.Equals(c.LogicalPath, work.QualifiedId)
                        || c.LogicalPath.StartsWith(work.QualifiedId + ".", StringComparison.Ordinal)
                        || callIds.Contains(c.LogicalPath)
                        || (c.PlcAddressOpt != null && callInRefs.Contains(c.PlcAddressOpt.Value));
                    // A channel referenced through its plant channel name counts even when none of
                    // the ownership tests above match.
                    return ownInput
                        || (c.PlantChannel != null && callInRefs.Contains(c.PlantChannel.Value));
                })
                .Select(channelAddress);
            // Distinct keeps the first occurrence, so the order follows the order of the channel
            // list.
            return ListModule.Distinct(ListModule.OfSeq(addresses));
        }

        /// <summary>
        /// Collects the declared output channels a work drives, as display addresses with
        /// duplicates removed.
        /// </summary>
        public static FSharpList<string> outputAddresses(FSharpList<IoChannelBindingV2> channels, IrWork work)
        {
            var callIds = new HashSet<string>(work.CallBindings.Select(cb => cb.CallId));

            var addresses = channels
                .Where(c =>
                {
                    if (!c.Direction.Equals(IoDirectionV2.IoDirOutput)) return false;
                    // Unlike inputs, there is no prefix match on the logical path; ownership comes
                    // from an exact path, a call id, or a writer entry.
                    return string.Equals(c.LogicalPath, work.QualifiedId)
                        || callIds.Contains(c.LogicalPath)
                        || c.Writers.Any(w =>
                            string.Equals(w.WriterWorkId, work.Id)
                            || (w.CallIdOpt != null && callIds.Contains(w.CallIdOpt.Value)));
                })
                .Select(channelAddress);
            return ListModule.Distinct(ListModule.OfSeq(addresses));
        }

        /// <summary>
        /// An immutable row of the traceability map with structural equality, hashing and ordering
        /// over all eleven fields, in the style of an F# record.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class Ds2MapRow : IEquatable<Ds2MapRow>, IStructuralEquatable, IComparable<Ds2MapRow>, IComparable, IStructuralComparable
        {
            internal string networkId;
            /// <summary>
            /// Numeric form of networkId, -1 when the tag does not parse.
            /// </summary>
            internal int networkIndex;
            internal string stageId;
            /// <summary>
            /// First .st line of the network, exposed as StStartLine.
            /// </summary>
            internal int stageStartLine;
            internal int stageEndLine;
            internal string workId;
            internal string workUid;
            internal string qualifiedId;
            internal string sourceRange;
            internal FSharpList<string> diAddresses;
            internal FSharpList<string> doAddresses;

            public string NetworkId => networkId;
            public int NetworkIndex => networkIndex;
            public string StageId => stageId;
            public int StStartLine => stageStartLine;
            public int StEndLine => stageEndLine;
            public string WorkId => workId;
            public string WorkUid => workUid;
            public string QualifiedId => qualifiedId;
            public string SourceRange => sourceRange;
            public FSharpList<string> DiAddresses => diAddresses;
            public FSharpList<string> DoAddresses => doAddresses;

            public Ds2MapRow(string networkId, int networkIndex, string stageId, int stStartLine, int stEndLine, string workId, string workUid, string qualifiedId, string sourceRange, FSharpList<string> diAddresses, FSharpList<string> doAddresses)
            {
                this.networkId = networkId;
                this.networkIndex = networkIndex;
                this.stageId = stageId;
                this.stageStartLine = stStartLine;
                this.stageEndLine = stEndLine;
                this.workId = workId;
                this.workUid = workUid;
                this.qualifiedId = qualifiedId;
                this.sourceRange = sourceRange;
                this.diAddresses = diAddresses;
                this.doAddresses = doAddresses;
            }

            /// <summary>
            /// Uses F# structured "%+A" formatting, which prints every field by name.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<Ds2MapRow, string>, Unit, string, string, Ds2MapRow>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Fields are compared in declaration order and the first difference decides, so rows
            /// sort by networkId text before networkIndex.
            /// </summary>
            private int CompareFields(Ds2MapRow other, IComparer comp)
            {
                // The comparison is ordinal, so "net_10" sorts before "net_9"; networkIndex only
                // breaks ties between identical ids.
                int result = string.CompareOrdinal(networkId, other.networkId);
                if (result != 0) return result;
                result = networkIndex.CompareTo(other.networkIndex);
                if (result != 0) return result;
                result = string.CompareOrdinal(stageId, other.stageId);
                if (result != 0) return result;
                result = stageStartLine.CompareTo(other.stageStartLine);
                if (result != 0) return result;
                result = stageEndLine.CompareTo(other.stageEndLine);
                if (result != 0) return result;
                result = string.CompareOrdinal(workId, other.workId);
                if (result != 0) return result;
                result = string.CompareOrdinal(workUid, other.workUid);
                if (result != 0) return result;
                result = string.CompareOrdinal(qualifiedId, other.qualifiedId);
                if (result != 0) return result;
                result = string.CompareOrdinal(sourceRange, other.sourceRange);
                if (result != 0) return result;
                // The address lists are compared element by element with the supplied comparer.
                result = diAddresses.CompareTo((object)other.diAddresses, comp);
                if (result != 0) return result;
                return doAddresses.CompareTo((object)other.doAddresses, comp);
            }

            public int CompareTo(Ds2MapRow obj)
            {
                // Any row sorts after null.
                if (obj == null) return 1;
                return CompareFields(obj, LanguagePrimitives.GenericComparer);
            }

            public int CompareTo(object obj)
            {
                // Passing an object that is not a Ds2MapRow throws InvalidCastException from the
                // cast.
                return CompareTo((Ds2MapRow)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                var other = (Ds2MapRow)obj;
                if (other == null) return 1;
                return CompareFields(other, comp);
            }

            /// <summary>
            /// Folds one field hash into the running value; unchecked lets the shifts and addition
            /// wrap instead of throwing.
            /// </summary>
            private static int Mix(int acc, int hash)
            {
                unchecked
                {
                    return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
                }
            }

            /// <summary>
            /// A null string hashes to 0, so rows with null fields can still be hashed.
            /// </summary>
            private static int StringHash(string value)
            {
                return value == null ? 0 : value.GetHashCode();
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Fields are folded in reverse declaration order, starting from 0; the hash uses
                // the same string equality as Equals, so equal rows hash equally.
                int hash = 0;
                hash = Mix(hash, doAddresses.GetHashCode(comp));
                hash = Mix(hash, diAddresses.GetHashCode(comp));
                hash = Mix(hash, StringHash(sourceRange));
                hash = Mix(hash, StringHash(qualifiedId));
                hash = Mix(hash, StringHash(workUid));
                hash = Mix(hash, StringHash(workId));
                hash = Mix(hash, stageEndLine);
                hash = Mix(hash, stageStartLine);
                hash = Mix(hash, StringHash(stageId));
                hash = Mix(hash, networkIndex);
                hash = Mix(hash, StringHash(networkId));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Uses ordinal string equality, with the list fields compared through the supplied
            /// comparer.
            /// </summary>
            public bool Equals(Ds2MapRow obj, IEqualityComparer comp)
            {
                if (obj == null) return false;
                return string.Equals(networkId, obj.networkId)
                    && networkIndex == obj.networkIndex
                    && string.Equals(stageId, obj.stageId)
                    && stageStartLine == obj.stageStartLine
                    && stageEndLine == obj.stageEndLine
                    && string.Equals(workId, obj.workId)
                    && string.Equals(workUid, obj.workUid)
                    && string.Equals(qualifiedId, obj.qualifiedId)
                    && string.Equals(sourceRange, obj.sourceRange)
                    && diAddresses.Equals((object)obj.diAddresses, comp)
                    && doAddresses.Equals((object)obj.doAddresses, comp);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is Ds2MapRow other && Equals(other, comp);
            }

            /// <summary>
            /// Same field test as above, but the lists use their own default equality.
            /// </summary>
            public bool Equals(Ds2MapRow obj)
            {
                if (obj == null) return false;
                return string.Equals(networkId, obj.networkId)
                    && networkIndex == obj.networkIndex
                    && string.Equals(stageId, obj.stageId)
                    && stageStartLine == obj.stageStartLine
                    && stageEndLine == obj.stageEndLine
                    && string.Equals(workId, obj.workId)
                    && string.Equals(workUid, obj.workUid)
                    && string.Equals(qualifiedId, obj.qualifiedId)
                    && string.Equals(sourceRange, obj.sourceRange)
                    && diAddresses.Equals(obj.diAddresses)
                    && doAddresses.Equals(obj.doAddresses);
            }

            public override bool Equals(object obj)
            {
                return obj is Ds2MapRow other && Equals(other);
            }
        }

        /// <summary>
        /// Builds one row per source-map entry in "sourceMap" order, resolving each network's stage
        /// and each work's identity and addresses.
        /// </summary>
        public static FSharpList<Ds2MapRow> ds2MapRows(ControlProjectIr ir, FSharpList<IoChannelBindingV2> channels, JsonObject compiled)
        {
            // A failed compile yields no rows, whatever arrays the JSON holds.
            if (!isCompiledOk(compiled)) return FSharpList<Ds2MapRow>.Empty;

            // Maps network id to stage id; if an id appears twice, the later entry wins, and
            // without a "networks" array every stage resolves to "".
            FSharpMap<string, string> stages =
                compiled["networks"] is JsonArray nets
                    ? MapModule.OfSeq(
                        nets.OfType<JsonObject>()
                            .Select(o => Tuple.Create(valueText(o["id"]), valueText(o["stageId"]))))
                    : MapModule.Empty<string, string>();
            // Works are keyed by Id, which is the field the source map's "workId" refers to; a
            // duplicate Id keeps the later work.
            FSharpMap<string, IrWork> works = MapModule.OfSeq(ir.Works.Select(w => Tuple.Create(w.Id, w)));

            if (compiled["sourceMap"] is JsonArray sourceMap)
            {
                var rows = new List<Ds2MapRow>();
                foreach (var map in sourceMap.OfType<JsonObject>())
                {
                    string workId = valueText(map["workId"]);
                    // Entries with no work, whether missing, JSON null or empty, are skipped, so
                    // they produce no row.
                    if (string.Equals(workId, "")) continue;

                    string networkId = valueText(map["networkId"]);
                    FSharpOption<IrWork> work = MapModule.TryFind(workId, works);
                    // A network absent from "networks" leaves the stage as "".
                    FSharpOption<string> stage = MapModule.TryFind(networkId, stages);
                    // An unknown work still yields a row, with workUid and qualifiedId set to "-"
                    // and empty address lists, which print as "-".
                    rows.Add(new Ds2MapRow(
                        networkId,
                        networkIndexOf(networkId),
                        stage != null ? stage.Value : "",
                        valueInt(map["stStartLine"]),
                        valueInt(map["stEndLine"]),
                        workId,
                        work != null ? work.Value.Uid : "-",
                        work != null ? work.Value.QualifiedId : "-",
                        rangeText(map["sourceRange"]),
                        work != null ? inputAddresses(channels, work.Value) : FSharpList<string>.Empty,
                        work != null ? outputAddresses(channels, work.Value) : FSharpList<string>.Empty));
                }
                // Non-object entries in the array were skipped by OfType.
                return ListModule.OfSeq(rows);
            }
            // Without a "sourceMap" array there are no rows, even when the status is OK.
            return FSharpList<Ds2MapRow>.Empty;
        }

        /// Render the DS map as comment lines, one per network, framed and followed by a count line.
        /// The text is the exact content appended after the program body.
        public static string ds2MapBlock(FSharpList<Ds2MapRow> rows, int unownedNetworkCount)
        {
            // Lines end with "\n" only, which matches the LF form that withDs2MapBlock gives the
            // program text.
            var sb = new StringBuilder();
            sb.Append("(* ======================================================================== *)").Append('\n');
            sb.Append("(* ")
              .Append("[DS2-MAP]")
              .Append(" network -> DSL traceability; appended after the program, body bytes unchanged *)\n");
            sb.Append("(* ")
              .Append("[DS2-MAP]")
              .Append(" columns: network stage=<B0..B6> st=<firstLine>-<lastLine> work workUid qualifiedId di do src=<line:col-line:col> *)\n");
            sb.Append("(* ")
              .Append("[DS2-MAP]")
              .Append(" addresses are declared channels only; UNBOUND marks a logical port without a PLC address *)\n");
            // One line per row in list order; every text field goes through commentSafe, so an id
            // holding "*)" or a newline cannot end the comment early.
            foreach (var row in rows)
            {
                // For example: "(* [DS2-MAP] net_0003 stage=B2 st=10-14 work=w1 workUid=u1
                // qualifiedId=A.w1 di=- do=%QX0.1 src=3:5-4:1 *)".
                sb.Append("(* ")
                  .Append("[DS2-MAP]")
                  .Append(' ')
                  .Append(commentSafe(row.NetworkId))
                  .Append(" stage=")
                  .Append(commentSafe(row.StageId))
                  .Append(" st=")
                  .Append(row.StStartLine)
                  .Append('-')
                  .Append(row.StEndLine)
                  .Append(" work=")
                  .Append(commentSafe(row.WorkId))
                  .Append(" workUid=")
                  .Append(commentSafe(row.WorkUid))
                  .Append(" qualifiedId=")
                  .Append(commentSafe(row.QualifiedId))
                  .Append(" di=")
                  .Append(commentSafe(addressList(row.DiAddresses)))
                  .Append(" do=")
                  .Append(commentSafe(addressList(row.DoAddresses)))
                  .Append(" src=")
                  .Append(commentSafe(row.SourceRange))
                  .Append(" *)\n");
            }
            // ownedNetworks is the row count; the unowned count is taken as given and not checked
            // against anything.
            sb.Append("(* ")
              .Append("[DS2-MAP]")
              .Append(string.Format(CultureInfo.InvariantCulture, " ownedNetworks={0} unownedNetworks={1} *)\n", rows.Length, unownedNetworkCount));
            sb.Append("(* ======================================================================== *)").Append('\n');
            return sb.ToString();
        }

        /// <summary>
        /// Appends the map after the program text so that the program bytes stay unchanged apart
        /// from line-ending normalisation.
        /// </summary>
        public static string withDs2MapBlock(string st, FSharpList<Ds2MapRow> rows, int unownedNetworkCount)
        {
            string normalized = normalizeLf(st);

            // A newline is added only when the text lacks one, so the frame always starts on its
            // own line; empty text gives "\n" before the block.
            string separator =
                normalized.EndsWith("\n", StringComparison.Ordinal) ? "" : "\n";

            return normalized + separator + ds2MapBlock(rows, unownedNetworkCount);
        }

        /// Split emitter output into header (everything up to and including the END_VAR line) and
        /// body. The header is what the assembler may declare; the body must remain byte-for-byte the
        /// emitted logic.
        public static Tuple<string, string> splitDeclarations(string st)
        {
            // Trailing newlines are trimmed before splitting, so each returned part ends with
            // exactly one "\n" and trailing blank lines are dropped.
            string[] lines = normalizeLf(st).TrimEnd('\n').Split('\n');
            // The last END_VAR wins, so every VAR block lands in the header; the surrounding
            // whitespace is ignored by Trim.
            int lastEnd = Array.FindLastIndex(lines, line => string.Equals(line.Trim(), "END_VAR"));
            if (lastEnd >= 0)
            {
                // For example, "VAR\n x:BOOL;\nEND_VAR\nx := TRUE;\n" gives the header "VAR\n
                // x:BOOL;\nEND_VAR\n".
                string header = string.Join("\n", lines, 0, lastEnd + 1) + "\n";
                // That example gives the body "x := TRUE;\n"; text that ends at END_VAR gives an
                // empty body.
                string body =
                    lastEnd + 1 < lines.Length
                        ? string.Join("\n", lines, lastEnd + 1, lines.Length - (lastEnd + 1)) + "\n"
                        : "";
                return Tuple.Create(header, body);
            }

            if (lines.Length == 0) return Tuple.Create("", "");

            // With no END_VAR line, the first line alone becomes the header and all later lines
            // form the body; empty input gives ("\n", "").
            string firstLine = lines[0] + "\n";
            string rest =
                lines.Length > 1
                    ? string.Join("\n", lines, 1, lines.Length - 1) + "\n"
                    : "";
            return Tuple.Create(firstLine, rest);
        }
    }
}
